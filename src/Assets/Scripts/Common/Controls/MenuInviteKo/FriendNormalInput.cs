/*
 * A code-entry dialog that takes input through a Keyboard component. StartOpen sets the failure
 * and already-entered texts, clears the input and resets the panel state. The input button opens
 * the keyboard. OK sends its text through FriendInvite, with a flag that blocks repeat sends until
 * a reply arrives. Back closes the dialog and then reopens the invite-mode selection, and every
 * finished close clears the stored LINE partner token.
 */
using UnityEngine;

public class FriendNormalInput : DialogBase
{
    //友達申請、最大申請数
    private const int FriendMaxCount = 10;

	//申請済みシリアルコードを入力しているUI
    public GameObject m_AlreadyInputSerialGameObject;

	public TextMeshHelper m_AlreadyInputText;	//申請済み文字

	public TextMeshHelper m_FiendCodeTitle;          //招待者数文字

    /// <summary>
    /// The Keyboard opened in the InputButton case. Its callback sets this field back to null.
    /// </summary>
    Keyboard m_CurrentKeyboard;
    public Keyboard m_InputButton;          //入力するボタン
    public TextMeshHelper m_InputSubTitle;        //入力を促す
    public TextMeshHelper m_InputAttentionText;   //注意文
    public TextMeshHelper m_FailureText;          //入力失敗メッセージ

    public TextMeshHelper m_InputText;        //入力文字
    public TextMeshHelper m_FriendCode;       //友達コード文字

    /// <summary>
    /// Set while a FriendInvite request is pending. Either callback clears it, and so does
    /// InviteUISet.
    /// </summary>
    private bool m_PushOkButtonFlag = false;    //OKボタンを押したフラグ

    private bool m_AlreadyInputSerialFlag = false;    //申請済みシリアルコードを入力しているフラグ


    string m_InviteCode = string.Empty;
    public override bool IsMoneyEnable()
    {
        return false;
    }


    //ボタン
    public override void ButtonReleased(ButtonManager iButton)
    {
		string lineMessage = string.Empty;
		string ogpMessage  = string.Empty;
		string ogpMessage2  = string.Empty;
		
        lineMessage = string.Format(GameString.GetString("LINETEXT"),m_InviteCode);
		ogpMessage =  string.Format(GameString.GetString("FACEBOOK_TEXT_1"),m_InviteCode);
		ogpMessage2 =  string.Format(GameString.GetString("FACEBOOK_TEXT_2"),m_InviteCode);
        // Dispatches on the GameObject name of the released button. Any other name does nothing.
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(name);
				break;
            case "InviteButton":
                InviteUISet();
                break;
            case "SerialInputButton":
                if(m_AlreadyInputSerialFlag)
                {
                    AlreadyInputSerialUISet();
                }
                else
                {
                    InputSerialUISet();
                }
                break;
            case "InputButton":
                // Gets the Keyboard component from the same object as m_InputButton and opens it.
                // The callback receives a result and the text, and it drops the reference whatever
                // the result.
                m_CurrentKeyboard = m_InputButton.GetComponent<Keyboard>();
                m_CurrentKeyboard.Open( ( Keyboard.RESULT result, string text ) =>
                {
                    if( result == Keyboard.RESULT.SUCCESS )
                    {
                    }
                    m_CurrentKeyboard = null;
                } );
                break;
            case "OkButton":InputCheck();
				break;
		case "BackButton":
						// The reopen runs inside the close callback, so the mode-selection dialog
						// appears only after this one has closed.
						UIController.CloseDialog(name,()=>{
							UIController.OpenDialog("DialogCheckInviteMode",null);
						});
				break;
            default:	break;
        }
    }


    //開く前処理
    protected override void StartOpen()
    {
        TextSet();
        // Clearing on every open means a reopened dialog does not show a previously typed code.
        m_InputButton.Clear();
        InviteUISet();
    }

    //リーダーボード等初期化
    public void initComplete()
    {
		
	}


    protected override void Open()
    {

    }

    //開き終わり
    protected override void FinishOpen()
    {

    }

    //開いた
    protected override void Opened()
    {
        //タッチフラグチェック
        CheckTouch();
    }


    //閉じる
    protected override void StartClose()
    {
    }


    protected override void Close()
    {
    }

    //閉じた
    protected override void FinishClose()
    {
        // Clears the LINE partner token before deactivating, on every finished close.
        LINEMatching.ClearPartnerLineToken ();
        gameObject.SetActive(false);
    }

    //テキスト設定
    private void TextSet()
    {
        // The code label is emptied, while the other two texts are loaded by key.
        m_FriendCode.SetText(string.Empty);
        m_FailureText.SetTextByKeyString("INPUT_FAILURE");

        m_AlreadyInputText.SetTextByKeyString("ALREADY_INPUT_FRIEND_SERIAL");

    }

    //招待UI設定
    private void InviteUISet()
    {
        // Hides the already-entered panel and re-enables OK by clearing the busy flag.
        m_AlreadyInputSerialGameObject.SetActive(false);
        //ボタンフラグ
        m_PushOkButtonFlag = false;
    }

    //シリアルコード入力
    private void InputSerialUISet()
    {
        m_AlreadyInputSerialGameObject.SetActive(false);
        //入力失敗ログ非表示
        m_FailureText.gameObject.SetActive(false);
    }

    //シリアルコード入力
    private void AlreadyInputSerialUISet()
    {
        // Shows the already-entered panel without touching the other panels.
        m_AlreadyInputSerialGameObject.SetActive(true);
    }

    //コードチェック
    private void InputCheck()
    {
        //ボタン未入力
        if(!m_PushOkButtonFlag)
        {
            m_PushOkButtonFlag = true;
            // Sends the text held by m_InputButton. Both callbacks clear the busy flag. Success
            // fetches the present list again with no callbacks, and failure only logs and keeps
            // the typed text.
            WebRequest.sInstance.FriendInvite(m_InputButton.GetText(),()=>{
                m_PushOkButtonFlag = false;
                //ルビー取得
				WebRequest.sInstance.GetPresentList (null,null);
                Debug.Log("invite!!!");
            },()=>{
                m_PushOkButtonFlag = false;
                Debug.Log("failer");
            });
        }
    }

    //コード登録成功
    private void InputSccess()
    {
    }

    //コード登録失敗
    private void InputFailure()
    {
        //入力をクリアする。
        m_InputButton.Clear();
        m_FailureText.gameObject.SetActive(false);
    }
}
