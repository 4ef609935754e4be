/*
 * Guards an action behind a random arithmetic question and reports success to a one-shot callback
 * once the dialog has fully closed. StartOpen clears the input, builds the question, fills the
 * texts and sets which labels show. The OK button compares the typed text with the stored answer.
 * A wrong answer swaps in a new question and logs the failure. A right one sets m_HasSucceeded and
 * closes the dialog, in one case after a server call chosen by m_NextPanel's name. FinishClose
 * then runs the registered callback, so SetCautionMessage, SetChargeLimit and RegisterOnSuccess
 * must be called before the dialog opens.
 */
using System;
using UnityEngine;

public class HardProtectionDialog : DialogBase
{
    public TextMeshHelper m_TitleText; // ペアレンタルゲート

    public TextMeshHelper m_Title2Text; // 問題を解いて

    public TextMeshHelper m_CautionText; //注意文

    public TextMeshHelper m_CorrectText; // 正解しました！

    public TextMeshHelper m_IncorrectText; // 残念・・・。もう一度

    public TextMeshHelper m_QuestionText; //計算文

    public Keyboard m_InputAnswer; //入力した回答

    Keyboard m_CurrentKeyboard;
    /// <summary>
    /// The five operands of the shown expression q0 x q1 + q2 x q3 ± q4. CreateQuestion fills each
    /// one with a value from 1 to 9.
    /// </summary>
    int q0 = 0;
    int q1 = 0;
    int q2 = 0;
    int q3 = 0;
    int q4 = 0;
    /// <summary>
    /// Chooses + or - for the last term. CreateQuestion and QuestionTextSet both read it, so the
    /// printed sign always matches the computed answer.
    /// </summary>
    bool isAdd = false;
    /// <summary>
    /// The expected result. AnswerCheck compares it as text against the typed input.
    /// </summary>
    int answer = 0;
    public PurchaseItemModel m_PurchaseItemModel;
    //次に開くダイアログ
    public DialogBase m_NextPanel;
    /// <summary>
    /// Only Success sets this and only FinishClose reads it. FinishClose resets it, so a later
    /// close without a correct answer does not fire the callback.
    /// </summary>
    bool m_HasSucceeded = false;
    Action m_OnSuccess = null;

    string cautionMessage = null;
    /// <summary>
    /// TextSet passes this as the format argument of HARD_PROTECTION_QUESTION, so it must be set
    /// before StartOpen runs; if it is never set, 0 is shown.
    /// </summary>
    int chargeLimit = 0;

    #region 公開メソッド

    /// <summary>
    /// Replaces any earlier callback, because only one is held. FinishClose clears it after each
    /// close.
    /// </summary>
    public void RegisterOnSuccess(Action callback)
    {
        m_OnSuccess = callback;
    }

    #endregion

    #region DialogBaseのメソッド

    /// <summary>
    /// ダイアログ開くとき一度だけ呼ばれる
    /// </summary>
    protected override void StartOpen()
    {
        // Order matters here. The question must exist before QuestionTextSet prints it, and
        // FirstTextActiveSet runs last to hide the correct and incorrect labels a previous attempt
        // may have left visible.
        m_InputAnswer.Clear();
        CreateQuestion();
        QuestionTextSet();
        TextSet();
        FirstTextActiveSet();
    }

    /// <summary>
    /// ダイアログ開く直前に呼ばれる
    /// 
    /// PreloadDialog()から呼ばれた場合は復帰時間の調整がされて
    /// DialogBaseのUpdateではIsWaitingMinimumOpenDuration
    /// の値により遷移時間を待ってから本処理に移行する
    /// </summary>
    protected override void Open()
    {
    }

    /// <summary>
    /// ダイアログを開く遷移が終わったあとに呼ばれる
    /// </summary>
    protected override void FinishOpen()
    {
    }

    /// <summary>
    /// ダイアログが完全に開いたあとに呼ばれる
    /// ちゃんと開いてから遷移確認メッセージ見たいなのを出すとき
    /// などに使われてる
    /// </summary>
    protected override void Opened()
    {
        CheckTouch();
    }

    /// <summary>
    /// ダイアログが閉じるとき一度だけ呼ばれる
    /// </summary>
    protected override void StartClose()
    {
    }

    /// <summary>
    /// ダイアログ閉じる直前に呼ばれる
    /// </summary>
    protected override void Close()
    {
    }

    /// <summary>
    /// ダイアログを開てる処理が終わって Resource ががアンロードされた後に呼ばれる
    /// </summary>
    protected override void FinishClose()
    {
        // The callback fires only after the close has finished, so any code it runs sees this
        // dialog already closed. Both fields are cleared afterwards, which makes the callback
        // one-shot per opening.
        if (m_HasSucceeded && m_OnSuccess != null)
        {
            m_OnSuccess();
        }
        m_OnSuccess = null;
        m_HasSucceeded = false;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// ボタンが離された時呼ばれる
    /// </summary>
    /// <param name="iButton">I button.</param>
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                {
                    UIController.CloseDialog(transform.name);
                    break;
                }
            case "InputAnswer":
                {
                    m_CurrentKeyboard = m_InputAnswer.GetComponent<Keyboard>();
                    // Only a SUCCESS result copies the keyboard text into the answer field; any
                    // other result keeps the previous text. The keyboard reference is dropped in
                    // both cases.
                    m_CurrentKeyboard.Open((Keyboard.RESULT result, string text) =>
                        {
                            if (result == Keyboard.RESULT.SUCCESS)
                            {
                                m_InputAnswer.SetText(text);
                            }
                            m_CurrentKeyboard = null;
                        });

                    break;
                }

            case "OKButton":
                {
                    AnswerCheck();
                    break;
                }
        }
    }

    /// <summary>
    /// マネー制御
    /// </summary>
    /// <returns><c>true</c>, if money enabled was ised, <c>false</c> otherwise.</returns>
    public override bool IsMoneyEnable()
    {
        return false;
    }

    #endregion

    #region 自分

    /// <summary>
    /// 問題文作成
    /// </summary>
    private void CreateQuestion()
    {
        m_HasSucceeded = false;
        q0 = 0;
        q1 = 0;
        q2 = 0;
        q3 = 0;
        q4 = 0;
        answer = 0;
        // Drawn once, before the loop, so the sign stays fixed across retries and only the
        // operands are redrawn.
        float iMinusPlus = UnityEngine.Random.value;
        do
        {

            // Range with int arguments excludes its upper bound, so each operand is 1 to 9.
            q0 = UnityEngine.Random.Range(1, 10);
            q1 = UnityEngine.Random.Range(1, 10);
            q2 = UnityEngine.Random.Range(1, 10);
            q3 = UnityEngine.Random.Range(1, 10);
            q4 = UnityEngine.Random.Range(1, 10);
            isAdd = iMinusPlus < 0.5f ? true : false;


            if (isAdd)
            {
                answer = q0 * q1 + q2 * q3 + q4;
            }
            else
            {
                // Subtraction can go below zero, e.g. 1 x 1 + 1 x 1 - 9 = -7, and the loop rejects
                // that. With addition the smallest result is 1 + 1 + 1 = 3, so the loop runs once.
                answer = q0 * q1 + q2 * q3 - q4;
            }
        }
        while (answer < 0); //表示される式{x*y+m*n-o}が負の値と出力される可能性があるので、負の値が出た場合は正の値が出るまで再度問題を作る

    }

    public void SetCautionMessage(string message)
    {
        cautionMessage = message;
    }

    public void SetChargeLimit(int limit)
    {
        chargeLimit = limit;
    }

    /// <summary>
    /// 問題文の設定
    /// </summary>
    public void QuestionTextSet()
    {
        string ss1 = q0.ToString();
        string ss2 = q1.ToString();
        string ss3 = q2.ToString();
        string ss4 = q3.ToString();
        string ss5 = q4.ToString();


        // Builds text such as "3 x 4 + 2 x 5 - 6 =". The expected answer for that example is 12 +
        // 10 - 6 = 16.
        string ss6 = ss1 + " x " + ss2 + " + " + ss3 + " x " + ss4;

        if (isAdd)
        {
            ss6 = ss6 + " + " + ss5;
        }
        else
        {
            ss6 = ss6 + " - " + ss5;
        }

        m_QuestionText.SetText(ss6 + " =");

    }

    /// <summary>
    /// 表示テキストの設定（注意文は上のメソッドで）
    /// </summary>
    private void TextSet()
    {
        m_TitleText.SetTextByKeyString("PROTECTION_TITLE");
        string text = string.Format(GameString.GetString("HARD_PROTECTION_QUESTION"), chargeLimit.ToString());
        m_Title2Text.SetText(text);
        m_IncorrectText.SetTextByKeyString("PROTECTION_INCORRECT");

        // A null or empty message leaves whatever the caution label already holds, and
        // FirstTextActiveSet still makes the label visible.
        if (!string.IsNullOrEmpty(cautionMessage))
        {
            m_CautionText.SetText(cautionMessage);
        }
    }

    /// <summary>
    /// 最初の段階で表示しない文字の制御
    /// </summary>
    private void FirstTextActiveSet()
    {
        m_TitleText.gameObject.SetActive(true);
        m_Title2Text.gameObject.SetActive(true);
        m_QuestionText.gameObject.SetActive(true);
        m_IncorrectText.gameObject.SetActive(false);
        m_CorrectText.gameObject.SetActive(false);
        m_CautionText.gameObject.SetActive(true);
    }

    /// <summary>
    /// 回答の正誤判定
    /// </summary>
    private void AnswerCheck()
    {
        // Plain string equality, so leading zeros, spaces or extra signs count as wrong: "016"
        // fails where "16" passes, and an empty field never matches.
        if (m_InputAnswer.GetText() == answer.ToString())
        {
            Success();
        }
        else
        {
            Failure();
        }
    }

    /// <summary>
    /// 正解時処理
    /// </summary>
    private void Success()
    {
        // Set before any close so that FinishClose fires the success callback. When m_NextPanel is
        // null, nothing in this method closes the dialog.
        m_HasSucceeded = true;
        if (m_NextPanel != null)
        {
            switch (m_NextPanel.name)
            {
                // For this panel, the server unlocks the purchase limit first, and the dialog
                // closes only if that request succeeds. On error the dialog stays open with
                // m_HasSucceeded already true.
                case "DialogAddRuby":
                    {
                        WebRequest.sInstance.UnlockPurchaseLimit(
                            () =>
                            {
                                UIController.CloseDialog(transform.name, () => m_NextPanel = null);
                            }, () =>
                            {

                            });
                        break;
                    }
                default:
                    {
                        // For any other panel, the close is requested at once and m_NextPanel is
                        // cleared right after the request.
                        UIController.CloseDialog(transform.name);
                        m_NextPanel = null;
                        break;
                    }
            }

        }

    }

    /// <summary>
    /// 不正解時処理
    /// </summary>
    private void Failure()
    {
        // Swaps the subtitle for the incorrect message and replaces the question, so typing the
        // same answer again does not pass. The failure is then recorded both as a page view and as
        // a server log entry.
        m_IncorrectText.gameObject.SetActive(true);
        m_Title2Text.gameObject.SetActive(false);
        m_InputAnswer.Clear();
        CreateQuestion();
        QuestionTextSet();
        Native.TrackPageView("/InputParentalGateFailure");
        WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/InputParentalGateFailure") + "]");
    }

    #endregion
}
