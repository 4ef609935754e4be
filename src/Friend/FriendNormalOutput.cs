/*
 * Shows the player's friend invite code and lets it be copied or shared through mail and several
 * social services. StartOpen picks the Japanese or the other-language button row, rebinds the
 * button fields to children of that row, and moves some elements for other languages. It then
 * fills the texts and sets button visibility. The invite code comes from an InviteDialogManager on
 * the parent object and goes into every share message built in ButtonReleased. A separate path
 * fetches a one-time code from the server, counts down its lifetime on a label and a meter, and
 * opens a retry dialog when time runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FriendNormalOutput : DialogBase
{

	//=========================================================
	#region fields

	/// <summary>
	/// フレンド数上限
	/// </summary>
	private const int FriendMaxCount = 10;

	//==================================================
	#region 公開
    
	public GameObject m_CopyButton;
	public TextMeshHelper m_FriendInviteTitle;
	public TextMeshHelper m_FriendMainText;
	public TextMeshHelper m_FriendSubText;
	public TextMeshHelper m_FriendNoticeText;
	public TextMeshHelper m_CopyText;
	public TextMeshHelper m_FriendInviteCode8char;
	public TextMeshHelper m_FriendInviteCode5char;
	public TextMeshHelper m_MailText;
	public TextMeshHelper m_TwitterText;
	public TextMeshHelper m_LineText;
	public TextMeshHelper m_FaceBookText;
	public GameObject m_SNSJP;
	public GameObject m_SNSUS;
	public GameObject m_FaceBookButton;
	public GameObject m_MailButton;
	public GameObject m_LineButton;
	public GameObject m_TwitterButton;
	public GameObject m_WhatsappButton;
    
    public TextMeshHelper m_TimerText;
    public GameObject m_Meter;

	#endregion
	//==================================================
	#region 非公開

	//==================================================
    bool m_PushOkButtonFlag;
	/// <summary>
	/// TextSet fills this from the parent manager. The copy button and every share message use it.
	/// </summary>
	string m_InviteCode = string.Empty;

    /// <summary>
    /// Seconds elapsed for the one-time code. ActiveTimer advances it and stops once it passes
    /// m_LifeTime.
    /// </summary>
    float m_TimeCounter = 0f;
    /// <summary>
    /// Gates ActiveTimer: the coroutine waits one frame at a time until the GetOneTimePass response
    /// sets this to true.
    /// </summary>
    bool m_StartTimer = false;
    /// <summary>
    /// RGB components written on a 0-255 scale divided by 255, with alpha 1. The Vector4 converts
    /// implicitly to Color.
    /// </summary>
    readonly Color CODE_COLOR = new Vector4( 219.0f/255.0f, 22.0f/255.0f, 40.0f/255.0f, 1f );

    /// <summary>
    /// Defaults to 180 seconds. GetOneTimePass replaces it with the lifetime from the server.
    /// </summary>
    float m_LifeTime = 3 * 60;

	#endregion

	#endregion
	//=========================================================
	#region methods
	/// <summary>
	/// マネー制御(現状OFF)
	/// </summary>
	/// <returns><c>false</c>, if money enabled was ised, <c>true</c> otherwise.</returns>
	public override bool IsMoneyEnable()
	{   
		return false;
	}

	/// <summary>
	/// ボタンが離された時呼ばれる
	/// </summary>
	/// <param name="iButton">I button.</param>
	public override void ButtonReleased( ButtonManager iButton )
	{ 
        string subject_jp = string.Empty;
        string text = string.Empty;
        string url_jp = string.Empty;
        string subject_us = string.Empty;

        // All three messages are formatted on every button press, even for buttons that do not use
        // them. Each one takes the invite code as its only format argument.
        subject_jp = string.Format( GameString.GetString("LINETEXT", false, true), m_InviteCode);
        text = string.Format(GameString.GetString("FACEBOOK_TEXT_1",false,true),m_InviteCode);
        url_jp = string.Format(GameString.GetString("FACEBOOK_TEXT_2", false, true), m_InviteCode);

        switch (iButton.name)
		{
      		case "CloseButton":
                UIController.CloseDialog(transform.name, null);
      	  		break;

			case "BackButton":
				// Reopens the mode selection dialog only after this one has finished closing.
				UIController.CloseDialog(transform.name, () => { UIController.OpenDialog("DialogCheckInviteMode", null); });
				break;

      		case "CopyButton":
				Debug.Log( m_InviteCode );
                // The code is copied to the clipboard before the copy notice dialog opens.
                Native.CopyText( m_InviteCode );
                UIController.OpenInviteDialogStartCoroutine("DialogCopy");	
      	  		break;

			case "MailButton":
                // Mail, Twitter, LINE and WhatsApp all send subject_jp as their message, and the
                // Twitter post appends a hashtag string.
                Native.OpenMail(GameString.GetString("MAIL_INVITE_SUBJECT",false,true), subject_jp);
				break;

			case "TwitterButton":
                Native.PostTwitter(subject_jp + " "+ GameString.GetString("HASH_TAG",false,true));
				break;
			
			case "LineButton":
                Native.PostLine(subject_jp);
				break;
			
			case "FaceBookButton":
                Native.postFacebook("http://s.game.example/r/h/e/", GameString.GetString("GAME_TITLE", false, true), text, url_jp, GameString.GetString("SHARE_ICON_URL", false, true));
				break;

			case "WhatsappButton":
                Native.PostWhatsApp(subject_jp);
				break;

        }
	}

	/// <summary>
	/// ダイアログ開くとき一度だけ呼ばれる
	/// 呼ばれたのち遷移アニメーションに移行するのでここで
	/// 文字列を設定したり、ダイアログを開いて取得した
	/// 情報を反映させたりする
	/// </summary>
	protected override void StartOpen()
	{ 
		// Buttons are found by child name under the visible row, so the prefab's child names must
		// match these strings. A missing child leaves the object assigned in the inspector in
		// place.
		if( Property.LanguageIndex != Property.LANGUAGES.JP )
		{
			m_SNSJP.SetActive( false );
			m_SNSUS.SetActive( true );
			Transform tr = null;
			tr = m_SNSUS.transform.FindChild( "FaceBookButton" );
			if( tr != null ) m_FaceBookButton = tr.gameObject;
			tr = m_SNSUS.transform.FindChild( "LineButton" );
			if( tr != null ) m_LineButton = tr.gameObject;
			tr = m_SNSUS.transform.FindChild( "MailButton" );
			if( tr != null ) m_MailButton = tr.gameObject;
			tr = m_SNSUS.transform.FindChild( "TwitterButton" );
			if( tr != null ) m_TwitterButton = tr.gameObject;
			tr = m_SNSUS.transform.FindChild( "WhatsappButton" );
			if( tr != null ) m_WhatsappButton = tr.gameObject;

			// Fixed local positions for the non-Japanese layout. The Japanese branch keeps the
			// prefab's own positions.
			m_FriendMainText.transform.localPosition = new Vector3( -7f, 160f, -1f );
			transform.Find( "Invite/FriendCode" ).gameObject.transform.localPosition = new Vector3( -75f, 75f, 0f );
			m_CopyButton.transform.localPosition = new Vector3( 250f, -15f, -2f);
			m_SNSUS.transform.localPosition = new Vector3(-50f, -150f, 0f);
		}
		else
		{
			m_SNSJP.SetActive( true );
			m_SNSUS.SetActive( false );
			Transform tr = null;
			tr = m_SNSJP.transform.FindChild( "FaceBookButton" );
			if( tr != null ) m_FaceBookButton = tr.gameObject;
			tr = m_SNSJP.transform.FindChild( "LineButton" );
			if( tr != null ) m_LineButton = tr.gameObject;
			tr = m_SNSJP.transform.FindChild( "MailButton" );
			if( tr != null ) m_MailButton = tr.gameObject;
			tr = m_SNSJP.transform.FindChild( "TwitterButton" );
			if( tr != null ) m_TwitterButton = tr.gameObject;
			tr = m_SNSUS.transform.FindChild( "WhatsappButton" );
			if( tr != null ) m_WhatsappButton = tr.gameObject;
		}
        
        // These run after the rebinding because SNSCheck toggles the rebound button objects.
        TextSet();

		SNSCheck();
	}

    public void initComplete()
    {
    }

	/// <summary>
	/// ダイアログ開く直前に呼ばれる
	/// 初回でPreloadDialog()が呼ばれている場合はここで
	/// Resourceのロードが走る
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
		// Clears the partner token held by LINEMatching on every close, then hides the object.
		LINEMatching.ClearPartnerLineToken();
		this.gameObject.SetActive (false);
	}


    private IEnumerator ActiveTimer()
    {
        while (!m_StartTimer)
        {
            yield return null;
        }
            
        while (m_TimeCounter <= m_LifeTime)
        {
			// The meter fills from 0 to 1 as time passes. The value is clamped because the last
			// frame can overshoot the lifetime.
			float scale = Mathf.Clamp01(m_TimeCounter / m_LifeTime);

            // The remaining seconds are truncated to an int and then split. For example, 180 -
            // 47.6 = 132.4 becomes 132 and is shown as 02:12.
            var minite = ((int)(m_LifeTime - m_TimeCounter)) / 60;
            var second = ((int)(m_LifeTime - m_TimeCounter) % 60);

            m_TimerText.SetText(string.Format("{0:D2}", minite) + ":" + string.Format("{0:D2}", second));
            m_Meter.transform.localScale = new Vector3(scale, 1, 1);

            // Uses scaled frame time, so the countdown pauses when the time scale is 0.
            m_TimeCounter += Time.deltaTime;

            yield return null;
        }

		Debug.Log( "timeout" );
		// Reached once the counter passes the lifetime. The retry dialog opens through the same
		// UIController helper that the copy button uses.
		UIController.OpenInviteDialogStartCoroutine ("DialogTimeoutRetry"); 
    }

    public void GetOneTimePass()
    {
        // Holds ActiveTimer back until the new code arrives. The response then restarts the
        // counter from zero using the server's lifetime.
        m_StartTimer = false;
		WebRequest.sInstance.GetOneTimePassInfo(
			( OneTimePassInfoModel result ) =>
			{
				m_FriendInviteCode5char.SetText( result.inviteCode );
                m_FriendInviteCode5char.Color = CODE_COLOR;
				m_LifeTime = result.lifeTime;
                m_TimeCounter = 0f;
                m_StartTimer = true;
			}
		);
    }

	#region メソッド

	/// <summary>
	/// テキストの設定
	/// </summary>
	private void TextSet()
	{
        m_FriendInviteTitle.SetTextByKeyString("NEW_FRIEND_INVITE_TITLE");
        m_FriendMainText.SetTextByKeyString("NEW_FRIEND_CODEINVITE_TEXT");
        m_FriendSubText.SetTextByKeyString("NEW_FRIEND_CODEINVITE_TITLE");
        m_FriendNoticeText.SetTextByKeyString("NEW_FRIEND_NUMBERINVITE_NOTICE_TEXT");
        m_CopyText.SetTextByKeyString("NEW_FRIEND_CODEINVITE_COPY");
        m_MailText.SetTextByKeyString("MAIL");
        m_TwitterText.SetTextByKeyString("TWITTER");
        m_LineText.SetTextByKeyString("LINE");
        m_FaceBookText.SetTextByKeyString("FACEBOOK");

        // Requires an InviteDialogManager on the parent object. The code it returns feeds both the
        // label and every share message.
        var str = gameObject.transform.parent.gameObject.GetComponent<InviteDialogManager>().getInviteCode();
        m_InviteCode = str;
        m_FriendInviteCode8char.SetText(str);
        m_FriendInviteCode8char.Color = CODE_COLOR;
	}

    /// <summary>
    /// 入力成功時のポップアップ
    /// </summary>
	private void InputSccess()
	{
	}

	#endregion

	#region SNS導線

	/// <summary>
	/// SNSに飛ばすボタン制御
	/// </summary>
	public void SNSCheck()
	{
		// For Japanese, mail, Twitter, Facebook and WhatsApp are hidden and only LINE may show.
		// For other languages, WhatsApp depends on the package check and Facebook always shows.
		if( Property.LanguageIndex == Property.LANGUAGES.JP )
		{
			m_MailButton.SetActive(false);
			m_TwitterButton.SetActive(false);
			m_FaceBookButton.SetActive(false);
			m_WhatsappButton.SetActive(false);
		}

		// Shown only when Native reports the given package as installed on the device.
		m_LineButton.SetActive(Native.checkInstallPackage("jp.naver.line.android"));

		// FaceBookは端末チェックしない。
		if( Property.LanguageIndex != Property.LANGUAGES.JP )
		{
			m_WhatsappButton.SetActive( Native.checkInstallPackage( "com.whatsapp" ) );
			m_FaceBookButton.SetActive( true );
		}
	}
	#endregion

	#endregion
}
