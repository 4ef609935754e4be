/*
 * Gates a follow-on screen behind a randomly generated multiplication question. On opening, the
 * dialog clears the answer field, draws two factors, writes the question and the localized texts,
 * and resets which labels are visible. The player types an answer through a Keyboard, and OKButton
 * compares the typed text with the product. A correct answer sets m_HasSucceeded and closes the
 * dialog; the close callback then opens the screen named by m_NextPanel, and FinishClose runs the
 * callback given to RegisterOnSuccess. A wrong answer shows the incorrect label, draws a new
 * question and logs the failure.
 */
using UnityEngine;
using System;

public class ChargeProtectionDialog : DialogBase
{
    #region ui

    public TextMeshHelper m_TitleText;
    public TextMeshHelper m_Title2Text;
    public TextMeshHelper m_CorrectText;
    public TextMeshHelper m_IncorrectText;
    public TextMeshHelper m_QuestionText;

    public Keyboard m_InputAnswer;

    private Keyboard m_CurrentKeyboard;

    /// <summary>
    /// q0 and q1 are the factors shown in the question and answer is their product; CreateQuestion
    /// rewrites all of them each time it runs.
    /// </summary>
    private int q0, q1, q2, q3;
    private int answer;
    #endregion

    #region member
    // 外から参照するメンバ
    public PurchaseItemModel m_PurchaseItemModel;
    /// <summary>
    /// Screen to open after a correct answer; Success matches it by GameObject name and sets it
    /// back to null once the close callback has routed it.
    /// </summary>
    public DialogBase m_NextPanel = null;

    /// <summary>
    /// Set only by Success and reset by CreateQuestion and FinishClose, so closing through
    /// CloseButton never runs m_OnSuccess.
    /// </summary>
    private bool m_HasSucceeded;
    private Action m_OnSuccess;

    /// <summary>
    /// Closeが完了したタイミングでNativeのPopupを操作してもらう用
    /// </summary>
    public void RegisterOnSuccess(Action callback)
    {
        // Replaces any earlier callback; FinishClose runs it at most once and then drops it.
        m_OnSuccess = callback;
    }
    #endregion

    /// <summary>
    /// The input is cleared and the question drawn before the texts and visibility are set, so the
    /// dialog shows a fresh question and an empty field each time it opens.
    /// </summary>
    protected override void StartOpen(){
        // 入力欄をクリア
        this.m_InputAnswer.Clear();
        CreateQuestion ();
        QuestionTextSet ();
        TextSet ();
        FirstTextActiveSet ();
    }
    protected override void Open(){
    }
    protected override void FinishOpen(){
    }
    protected override void Opened(){
        CheckTouch();
    }
    protected override void StartClose(){
    }
    protected override void Close(){
    }
    protected override void FinishClose(){
        // The callback fires only after a successful answer, and both fields are reset afterwards
        // so a reopened dialog has no pending success left over.
        if (m_HasSucceeded && m_OnSuccess != null)
        {
            m_OnSuccess();
        }
        m_OnSuccess = null;
        m_HasSucceeded = false;

        this.gameObject.SetActive(false);
    }
    public override void ButtonReleased(ButtonManager iButton){
        switch(iButton.name){
        	case "CloseButton":
                UIController.CloseDialog(name, null as Action);
        	    break;

            case "InputAnswer":
                m_CurrentKeyboard = m_InputAnswer.GetComponent<Keyboard>();
                // On SUCCESS the typed text is copied into m_InputAnswer, which AnswerCheck reads
                // later; any other result leaves the field unchanged.
                m_CurrentKeyboard.Open((result, text) =>
                {
                    if (result == Keyboard.RESULT.SUCCESS)
                    {
                        m_InputAnswer.SetText(text);
                    }
                    m_CurrentKeyboard = null;
                });
                break;
            
            case "OKButton":
                AnswerCheck();
                break;
            	    
        }
    }
    
    // 問題文の生成
    private void CreateQuestion () {
        // 成功フラグをリセット
        m_HasSucceeded = false;
        q0 = 0;
        q1 = 0;
        q2 = 0;
        q3 = 0;
        answer = 0;
        do{
            // Random.Range with int bounds excludes the upper bound, so each factor is 1 to 9 and
            // the product 1 to 81; for example, 7 and 8 give answer 56.
            q0 = UnityEngine.Random.Range(1, 10);
            q1 = UnityEngine.Random.Range(1, 10);
        	answer = q0 * q1;
        } while (answer < 0);
    }
    
    public void QuestionTextSet() {
        string operator0 = q0.ToString ();
        string operator1 = q1.ToString ();
        
        // For factors 7 and 8 this shows "7 x 8=".
        m_QuestionText.SetText (operator0 + " x " + operator1 + "=");
    }
    
    private void TextSet () {
        m_TitleText.SetTextByKeyString ("PROTECTION_TITLE");
        m_Title2Text.SetTextByKeyString ("PROTECTION_QUESTION");
        m_IncorrectText.SetTextByKeyString ("PROTECTION_INCORRECT");
    }
    
    private void FirstTextActiveSet () {
        m_TitleText.gameObject.SetActive (true);
        m_Title2Text.gameObject.SetActive (true);
        m_QuestionText.gameObject.SetActive (true);
        m_IncorrectText.gameObject.SetActive (false);
        m_CorrectText.gameObject.SetActive (false);
    }
    
    private void AnswerCheck () {
        // Compares the typed text as a string with answer.ToString(), so for answer 56 only text
        // equal to "56" passes.
        if (m_InputAnswer.GetText () == answer.ToString ()) {
            Success ();
        } else {
            Failure ();
        }
    }
    
    private void Success () {
        m_HasSucceeded = true;
        // The close callback routes on m_NextPanel's name: the ruby dialog is fetched, activated
        // and given its open animation directly; the config and connect-method dialogs are opened
        // through UIController; any other name opens nothing.
        UIController.CloseDialog(this.name, delegate() {

            if (m_NextPanel != null) {
                switch (m_NextPanel.name) {
                    case "DialogAddRuby":
                        Native.TrackPageView ("/InputParentalGateSccess/Ruby");
                        // The page view is tracked either way, but the server log is sent only
                        // when GameController.IsStartBoot() is false; the payload wraps a single
                        // JSON entry in brackets as an array.
                        if(!GameController.IsStartBoot()){
                            WebRequest.sInstance.sendLogData(
                                "[" + LogController.GenerateLogDataJson(
                                LogController.LogTableType.Click, LogController.LogFromType.None
                                , LogController.LogToType.None, "/InputParentalGateSccess/Ruby"
                                ) + "]");
                        }
                        AddRubyDialog addRubyDialog = UIController.GetDialog<AddRubyDialog> ("DialogAddRuby");
                        if (addRubyDialog != null) {
                            addRubyDialog.gameObject.SetActive (true);
                            addRubyDialog.PlayOpenAnimation ("OpenDialog", addRubyDialog);
                        }
                        break;
                    
                    case "DialogConfig":
                        Native.TrackPageView ("/InputParentalGateSccess/Config");
                        if(!GameController.IsStartBoot()){
                            WebRequest.sInstance.sendLogData(
                                "[" + LogController.GenerateLogDataJson(
                                LogController.LogTableType.Click, LogController.LogFromType.None
                                , LogController.LogToType.None, "/InputParentalGateSccess/Config"
                                ) + "]");
                        }
                        UIController.OpenDialog("DialogConfig", null);
                        break;
                    
                    case "DialogConnectMethodSelect":

                        UIController.OpenDialog("DialogConnectMethodSelect", null);
                        break;
                        
                    default:
                        break;
                }
                m_NextPanel = null;
            }
        });
    }
    
    /// <summary>
    /// Keeps the dialog open: the second title is swapped for the incorrect label, the input is
    /// cleared and a new pair of factors is drawn before the retry.
    /// </summary>
    private void Failure () {
        m_IncorrectText.gameObject.SetActive (true);
        m_Title2Text.gameObject.SetActive (false);
        
        this.m_InputAnswer.Clear();
        CreateQuestion ();
        QuestionTextSet ();
        Native.TrackPageView ("/InputParentalGateFailure");
        // Unlike the success path, this log is sent without the IsStartBoot check.
        WebRequest.sInstance.sendLogData(
            "[" + LogController.GenerateLogDataJson(
            LogController.LogTableType.Click, LogController.LogFromType.None
            , LogController.LogToType.None, "/InputParentalGateFailure"
            ) + "]");
    }
    
    public override bool IsMoneyEnable(){
        return false;        
    }
}
