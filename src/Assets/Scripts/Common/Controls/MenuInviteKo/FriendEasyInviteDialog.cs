/*
 * A two-tab friend invite dialog. One tab shows the player's invite code and remaining invite
 * count, and the other takes a serial code typed by the player. A separate panel takes the input
 * tab's place once the server reports that a code was already entered. Each tab button is an
 * exSpriteBorder whose fill, text color and BoxCollider are switched together, so the selected tab
 * is highlighted and cannot be pressed again. InviteUISet requests invite info from the server on
 * every call; the reply fills in the code and count, records whether a code was already entered,
 * and shows the serial-input tab button. OK submits the typed code through FriendEasyInvite, with
 * a flag that blocks repeated sends.
 */
using UnityEngine;
public class FriendEasyInviteDialog : DialogBase
{
    //友達申請、最大申請数
    private const int FriendMaxCount = 10;

    /// <summary>
    /// Fill color for the selected tab button. The fields below give the fill for an unselected tab
    /// and the text color for each state.
    /// </summary>
    private UnityEngine.Color m_ActiveBgBorderColor = new UnityEngine.Color(0.9f,0.435f,0.06f,1.0f);
    private UnityEngine.Color m_NonActiveBgBorderColor = UnityEngine.Color.white;

    private UnityEngine.Color m_ActiveTextColor = UnityEngine.Color.white;
    private UnityEngine.Color m_NonActiveTextColor = new UnityEngine.Color(0.23f,0.114f,0.0f,1.0f);

    //招待UI
    public GameObject m_InviteGameObject;
    //シリアルコード入力UI
    public GameObject m_InputSerialGameObject;
    //申請済みシリアルコードを入力しているUI
    public GameObject m_AlreadyInputSerialGameObject;

    public exSpriteBorder m_InviteButton;       //招待ボタン
    public exSpriteBorder m_InputSerialButton;  //シリアルコード入力ボタン

    public TextMeshHelper m_InviteButtonText;   //招待ボタン文字
    public TextMeshHelper m_InputSerialButtonText;//シリアルコード入力ボタン文字

    public TextMeshHelper m_FriendTitle;         //フレンドタイトル
    public TextMeshHelper m_FriendSubTitle;          //招待者数文字
    public TextMeshHelper m_FriendCountText;    //招待数文字
    public TextMeshHelper m_FiendCodeText;      //フレンド招待コード
    public TextMeshHelper m_CopyText;           //コピー文字

    public GameObject m_RubyCountBg;            //招待ルビー数のbg

    public NumberCode m_InputButton;          //入力するボタン
    public TextMeshHelper m_InputSubTitle;        //入力を促す
    public TextMeshHelper m_InputAttentionText;   //注意文
    public TextMeshHelper m_FailureText;          //入力失敗メッセージ

    public TextMeshHelper m_InputText;        //入力文字
    public TextMeshHelper m_FriendCode;       //友達コード文字

    public TextMeshHelper m_AlreadyInputText;	//申請済み文字

    /// <summary>
    /// Set while a FriendEasyInvite request is pending. InputCheck ignores OK presses until a
    /// success or failure callback clears the flag, and InviteUISet also resets it.
    /// </summary>
    private bool m_PushOkButtonFlag = false;    //OKボタンを押したフラグ

    /// <summary>
    /// Copied from the server's alreadyInvite value and used to choose which panel the serial-input
    /// tab opens. It stays false until the first invite-info reply.
    /// </summary>
    private bool m_AlreadyInputSerialFlag = false;    //申請済みシリアルコードを入力しているフラグ

    string m_InviteCode = string.Empty;
    public override bool IsMoneyEnable()
    {
        return false;
    }

    //ボタン
    public override void ButtonReleased(ButtonManager iButton)
    {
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
                // The serial-input tab button is shown only in the invite-info callback, which
                // sets this flag first.
                if(m_AlreadyInputSerialFlag)
                {
                    AlreadyInputSerialUISet();
                }
                else
                {
                    InputSerialUISet();
                }
                break;
            case "OkButton":
                InputCheck();
                break;
            default:
                break;
        }
    }


    //開く前処理
    protected override void StartOpen()
    {
        // StartOpen hides the serial-input tab right after InviteUISet. The invite-info callback
        // inside InviteUISet is what shows it again.
        TextSet();
        BorderCameraSet();
        InviteUISet();
        m_InputSerialButton.gameObject.SetActive(false);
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
        // Clears the stored LINE partner token every time the dialog finishes closing, before
        // deactivation.
        LINEMatching.ClearPartnerLineToken ();
        gameObject.SetActive(false);
    }

    //テキスト設定
    private void TextSet()
    {
        //InputSerial
        m_InputSerialButtonText.SetTextByKeyString("INPUT_SERIALCODE_EASY");
        m_InviteButtonText.SetTextByKeyString("INVITE_FRIEND_EASY");

        m_FriendTitle.SetTextByKeyString("FRIEND_TITLE_EASY");

        m_FriendSubTitle.SetTextByKeyString("FRIEND_SUBTITLE_EASY");

        m_FriendCode.SetTextByKeyString("INVITE_CODE_TITLE");
        m_CopyText.SetTextByKeyString("COPY");

        m_InputSubTitle.SetTextByKeyString("FRIEND_SERIALCODE_SUBTITLE_EASY");

        m_InputAttentionText.SetTextByKeyString("INPUT_ATTENTION");

        m_FailureText.SetTextByKeyString("INPUT_FAILURE");

        m_InputText.SetTextByKeyString("INPUT");

        m_AlreadyInputText.SetTextByKeyString("ALREADY_INPUT_FRIEND_SERIAL");

    }

    //招待UI設定
    private void InviteUISet()
    {
        // Selecting the invite tab shows only its panel, highlights its button and disables that
        // button's collider. The other tab's collider is re-enabled, so only the unselected tab
        // responds to touch.
        m_InviteGameObject.SetActive(true);
        m_InputSerialGameObject.SetActive(false);
        m_AlreadyInputSerialGameObject.SetActive(false);

        m_InviteButton.color = m_ActiveBgBorderColor;
        m_InviteButtonText.SetColor(m_ActiveTextColor);
        m_InputSerialButton.color = m_NonActiveBgBorderColor;
        m_InputSerialButtonText.SetColor(m_NonActiveTextColor);
        // The BoxCollider checks allow a button without a collider; such a button is still
        // recolored.
        BoxCollider inviteButtonCol = m_InviteButton.GetComponent<BoxCollider>();
        if(inviteButtonCol!=null)
        {
            inviteButtonCol.enabled = false;
        }
        BoxCollider inputSerialButtonCol = m_InputSerialButton.GetComponent<BoxCollider>();
        if(inputSerialButtonCol!=null)
        {
            inputSerialButtonCol.enabled = true;
        }
        // Requested on every switch to this tab. The count shown is the number of invites left,
        // maxInviteCount minus inviteCount, formatted into the FRIEND_COUNT string. For example,
        // 10 and 3 give 7.
        WebRequest.sInstance.GetFriendInviteInfo((result) =>
        {
            m_FriendCountText.SetText(string.Format(GameString.GetString("FRIEND_COUNT"),(result.maxInviteCount-result.inviteCount)));
            m_InviteCode = result.inviteCode;
            m_FiendCodeText.SetText(m_InviteCode);
            m_AlreadyInputSerialFlag = result.alreadyInvite;
            // The serial-input tab button is made visible only here, after
            // m_AlreadyInputSerialFlag has been updated.
            m_InputSerialButton.gameObject.SetActive(true);
        });
        //ボタンフラグ
        m_PushOkButtonFlag = false;
    }

    //ボーダーカメラ設定
    private void BorderCameraSet()
    {
        // Uses the UI camera of UIController when an instance exists, otherwise the camera of the
        // object named TitleCamera. Both tab sprites keep their previous camera if the chosen
        // camera is null.
        Camera renderCamera = null;
        if(UIController.sInstance!=null)
        {
            renderCamera = UIController.sInstance.m_UICamera;
        }else{
            renderCamera = GameObject.Find("TitleCamera").camera;
        }
        if(renderCamera!=null)
        {
            m_InviteButton.renderCamera = renderCamera;
            m_InputSerialButton.renderCamera = renderCamera;
        }
    }

    //シリアルコード入力
    private void InputSerialUISet()
    {
        // The input-tab counterpart of InviteUISet. It also hides the failure message and empties
        // the code label and the typed input, so every visit starts blank.
        m_InviteGameObject.SetActive(false);
        m_InputSerialGameObject.SetActive(true);
        m_AlreadyInputSerialGameObject.SetActive(false);

        m_InviteButton.color = m_NonActiveBgBorderColor;
        m_InviteButtonText.SetColor(m_NonActiveTextColor);
        m_InputSerialButton.color = m_ActiveBgBorderColor;
        m_InputSerialButtonText.SetColor(m_ActiveTextColor);
        BoxCollider inviteButtonCol = m_InviteButton.GetComponent<BoxCollider>();
        if(inviteButtonCol!=null)
        {
            inviteButtonCol.enabled = true;
        }
        BoxCollider inputSerialButtonCol = m_InputSerialButton.GetComponent<BoxCollider>();
        if(inputSerialButtonCol!=null)
        {
            inputSerialButtonCol.enabled = false;
        }
        //入力失敗ログ非表示
        m_FailureText.gameObject.SetActive(false);
        m_FriendCode.SetText(string.Empty);
        m_InputButton.Clear();
    }

    //シリアルコード入力
    private void AlreadyInputSerialUISet()
    {
        // Shows the already-entered panel but styles the buttons as if the input tab were
        // selected, because this panel takes that tab's place.
        m_InviteGameObject.SetActive(false);
        m_InputSerialGameObject.SetActive(false);
        m_AlreadyInputSerialGameObject.SetActive(true);

        m_InviteButton.color = m_NonActiveBgBorderColor;
        m_InviteButtonText.SetColor(m_NonActiveTextColor);
        m_InputSerialButton.color = m_ActiveBgBorderColor;
        m_InputSerialButtonText.SetColor(m_ActiveTextColor);
        BoxCollider inviteButtonCol = m_InviteButton.GetComponent<BoxCollider>();
        if(inviteButtonCol!=null)
        {
            inviteButtonCol.enabled = true;
        }
        BoxCollider inputSerialButtonCol = m_InputSerialButton.GetComponent<BoxCollider>();
        if(inputSerialButtonCol!=null)
        {
            inputSerialButtonCol.enabled = false;
        }
    }

    //コードチェック
    private void InputCheck()
    {
        //ボタン未入力
        if(!m_PushOkButtonFlag)
        {
            m_PushOkButtonFlag = true;
            // Sends the typed code. Both callbacks clear the busy flag so OK works again. Success
            // fetches the present list again with no callbacks, and failure clears the typed code.
            WebRequest.sInstance.FriendEasyInvite(m_InputButton.GetText(),()=>{
                m_PushOkButtonFlag = false;
                //ルビー取得
				WebRequest.sInstance.GetPresentList (null,null);
                Debug.Log("invite!!!");
            },()=>{
                m_PushOkButtonFlag = false;
                m_InputButton.Clear();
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
