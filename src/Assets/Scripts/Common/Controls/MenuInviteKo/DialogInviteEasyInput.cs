/*
 * A dialog where the player enters an invite code and sends it to the server. When the dialog
 * starts opening, it loads the localized labels and resets the code input. The OK button sends the
 * typed code through WebRequest.FriendInvite, and a successful call fetches the present list
 * again. Close and Back both close the dialog, and Back then reopens the invite-mode selection. A
 * callback registered through SetAction runs after the dialog has finished closing and has been
 * deactivated.
 */
using UnityEngine;
public class DialogInviteEasyInput : DialogBase
{
    //友達申請、最大申請数
    private const int FriendMaxCount = 10;

    //申請済みシリアルコードを入力しているUI
    public GameObject m_AlreadyInputSerialGameObject;

    public TextMeshHelper m_AlreadyInputText;	//申請済み文字

    public TextMeshHelper m_FriendTitle;         //フレンドタイトル
    public TextMeshHelper m_FriendSubTitle;          //招待者数文字

    public NumberCode m_InputButton;          //入力するボタン
    public TextMeshHelper m_InputSubTitle;        //入力を促す
    public TextMeshHelper m_InputAttentionText;   //注意文
    public TextMeshHelper m_FailureText;          //入力失敗メッセージ

    //inputcode
    string m_InviteCode = string.Empty;
	//切りかえるアクション
	System.Action action = null;

	/// <summary>
	/// Stores the callback that FinishClose invokes after deactivation. A later call replaces the
	/// earlier action, and null means nothing runs on close.
	/// </summary>
	public void SetAction(System.Action act){
		action = act;
	}

    //ボタン
    public override void ButtonReleased(ButtonManager iButton)
    {
        // Dispatches on the GameObject name of the released button, so these case strings must
        // match the button object names in the scene. Any other name is ignored.
        switch (iButton.name)
        {
			case "CloseButton":
                UIController.CloseDialog(name);
				break;
            case "BackButton":
                // The reopen runs inside the close callback, so the mode-selection dialog opens
                // only after this one has finished closing.
                UIController.CloseDialog(name,()=>{
                    UIController.OpenDialog("DialogCheckInviteMode",null);
                });
                break;
            case "OkButton":InputCheck();
                break;
            default:	break;
        }
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }

    //開く前処理
    protected override void StartOpen()
    {
        // Runs before the dialog opens, so the labels and a blank code are in place when it
        // appears.
        TextSet();
		m_InputButton.initCode();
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
		//InputfieldにFocusさせない
		m_InputButton.GetComponent<NumberCode> ().Clear();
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
		// Deactivates first and then runs the stored action, so the action sees this dialog
		// already inactive.
		gameObject.SetActive(false);
		if(action!=null){
			action();
			Debug.Log("Action");
		}
    }

    //テキスト設定
    private void TextSet()
    {
        m_FriendTitle.SetTextByKeyString("NEW_FRIEND_INVITE_TITLE");
        if (m_FriendTitle != null)
        {
            m_FriendSubTitle.SetTextByKeyString("NEW_FRIEND_NUMBERINVITED_TEXT");
        }

        m_FailureText.SetTextByKeyString("INPUT_FAILURE");

        m_AlreadyInputText.SetTextByKeyString("ALREADY_INPUT_FRIEND_SERIAL");
    }

    //コードチェック
    private void InputCheck()
    {
        // Sends the current text of the code input. On success, the present list is fetched again
        // with no callbacks. On failure, only a log line is written and the entered code stays as
        // it is.
        WebRequest.sInstance.FriendInvite(m_InputButton.GetText(),()=>{
			WebRequest.sInstance.GetPresentList (null,null);
            Debug.Log("invite!!!");
        },()=>{
            Debug.Log("failer");
        });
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
