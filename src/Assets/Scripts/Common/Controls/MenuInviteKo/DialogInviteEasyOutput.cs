/*
 * Shows the player's own one-time invite code and opens a timeout-retry dialog once that code's
 * lifetime has passed. StartOpen shows a dash placeholder and asks the server for one-time pass
 * info. The reply fills in the code and replaces the default lifetime. FinishOpen then starts a
 * coroutine that adds up frame time until it reaches that lifetime, and at that point it opens
 * DialogTimeoutRetry.
 */
using UnityEngine;
public class DialogInviteEasyOutput : DialogBase
{
    /// <summary>
    /// Seconds that the shown code stays valid. The value 180 applies until the server reply
    /// overwrites it with result.lifeTime.
    /// </summary>
    private float m_LifeTime = 180.0f;

	//申請済みシリアルコードを入力しているUI
    public GameObject m_AlreadyInputSerialGameObject;

	public TextMeshHelper m_AlreadyInputText;	//申請済み文字

    public TextMeshHelper m_FriendTitle;         //フレンドタイトル
    public TextMeshHelper m_FriendSubTitle;          //招待者数文字

    public TextMeshHelper   m_FriendEasyCodeText;   //友達招待コード

	private InviteDialogManager m_Parent;

    private OneTimePassInfoModel m_OneTimePassInfo;

	//ボタン
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(name);
				break;
            case "BackButton":
                    UIController.CloseDialog(name,()=>{
                        UIController.OpenDialog("DialogCheckInviteMethod",null);
                    });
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
        // Placeholder that stays until the callback in GetOneTimePass sets the real code.
        m_FriendEasyCodeText.SetText("-----");
        GetOneTimePass();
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
        // Started by string name. SetTimer reads m_LifeTime on every loop pass, so a server reply
        // that arrives after the timer starts still changes the limit.
        StartCoroutine("SetTimer");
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
		gameObject.SetActive(false);
    }



    public void GetOneTimePass() {
        // The callback stores the whole result, shows its inviteCode and takes its lifeTime as the
        // new timeout. No failure callback is passed.
        WebRequest.sInstance.GetOneTimePassInfo(( result ) => {
            m_OneTimePassInfo = result;
            m_FriendEasyCodeText.SetText(result.inviteCode);
            m_LifeTime = result.lifeTime;
        });
    }


    /// <summary>
    /// Adds Time.deltaTime once per frame until the total reaches m_LifeTime. At 60 fps, a
    /// 180-second lifetime takes about 10,800 frames. Because deltaTime is scaled by
    /// Time.timeScale, a lower time scale stretches the wait.
    /// </summary>
    System.Collections.IEnumerator SetTimer() {
        float time = 0.0f;
        while(time<m_LifeTime)
        {
            time+=Time.deltaTime;
            yield return null;
        }
        Debug.Log("timeout");
        UIController.OpenInviteDialogStartCoroutine(
            "DialogTimeoutRetry", string.Empty ,null ,null ,false );
        yield break;
    }
}
