/*
 * This friend-invite dialog has two tabs: one shows the player's invite code with copy and
 * social-share buttons, the other lets the player enter a friend's code. StartOpen requests the
 * incentive count and picks the Japanese or non-Japanese share-button group by LanguageIndex. It
 * then binds the button fields to that group's children and opens on the invite tab. The invite
 * tab's GetFriendInviteInfo reply supplies the invite code and the flag that decides which
 * code-entry panel the second tab shows. Submitting a code goes through InputCheck, which blocks
 * repeat submissions until the server answers.
 */
using UnityEngine;

public class FriendDialog : DialogBase
{
	private const int FriendMaxCount = 10;

	public GameObject m_InviteGameObject;
	public GameObject m_InputSerialGameObject;
	public GameObject m_AlreadyInputSerialGameObject;
	public GameObject m_CopyButton;

	public exSpriteBorder m_InviteButton;
	public exSpriteBorder m_InputSerialButton;

	// テキスト
	public TextMeshHelper m_InviteButtonText;
	public TextMeshHelper m_InputSerialButtonText;
	public TextMeshHelper m_FriendTitle;
	public TextMeshHelper m_FriendSubTitle;
	public TextMeshHelper m_FriendCountText;
	public TextMeshHelper m_FiendCodeTitle;
	public TextMeshHelper m_FiendCodeText;

	public TextMeshHelper m_CopyText;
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

	public GameObject m_RubyCountBg;

	// InputSerial
	private Keyboard m_CurrentKeyboard;
	// 配置
	public Keyboard m_InputButton;
	public TextMeshHelper m_InputSubTitle;
	public TextMeshHelper m_InputAttentionText;
	public TextMeshHelper m_FailureText;
	public TextMeshHelper m_InputText;

	public TextMeshHelper m_FriendCode;
	public TextMeshHelper m_AlreadyInputText;
	public TextMeshHelper m_RubyCountText;

	/// <summary>
	/// This stays empty until the GetFriendInviteInfo reply sets it, so copying or sharing before
	/// then sends an empty code.
	/// </summary>
	private string m_InviteCode = string.Empty;

	/// <summary>
	/// This flag is set while a FriendInvite request is in flight, so that further OK presses are
	/// ignored until either callback clears it.
	/// </summary>
	private bool m_PushOkButtonFlag;
	/// <summary>
	/// This comes from the server's alreadyInvite and decides whether the code-entry tab opens the
	/// input panel or the already-entered panel.
	/// </summary>
	private bool m_AlreadyInputSerialFlag;

	/// <summary>
	/// The active tab uses an orange border with white text; the inactive tab uses a white border
	/// with dark brown text.
	/// </summary>
	private Color m_ActiveBgBorderColor = new Color( 0.9f, 0.435f, 0.06f, 1.0f );
	private Color m_NonActiveBgBorderColor = Color.white;

	private Color m_ActiveTextColor = Color.white;
	private Color m_NonActiveTextColor = new Color( 0.230f, 0.114f, 0.0f, 1.0f );

	public override void ButtonReleased( ButtonManager iButton )
	{
		string sendLineText = string.Empty;
		string sendFacebookText = string.Empty;
		string sendFacebookText2 = string.Empty;
		// All share texts are formatted with the current invite code on every button release,
		// whichever button it was.
		sendLineText = string.Format( GameString.GetString( "LINETEXT", false, true ), m_InviteCode );
		sendFacebookText = string.Format(  GameString.GetString( "FACEBOOK_TEXT_1", false, true ), m_InviteCode );
		sendFacebookText2 = string.Format(  GameString.GetString( "FACEBOOK_TEXT_2", false, true ), m_InviteCode );
		switch( iButton.name )
		{
			case "CloseButton":
				UIController.CloseDialog( name, null );
				break;
			// Returning to the invite tab runs InviteUISet again, which sends a fresh
			// GetFriendInviteInfo request.
			case "InviteButton":
				InviteUISet();
				break;
			case "SerialInputButton":
				if( m_AlreadyInputSerialFlag )
				{
					AlreadyInputSerialUISet();
				}
				else
				{
					InputSerialUISet();
				}
				break;
			case "CopyButton":
				Native.CopyText( m_InviteCode );
				break;
			case "MailButton":	
				Native.TrackPageView( "FriendInvite/MAIL" );
				Native.OpenMail( GameString.GetString( "MAIL_INVITE_SUBJECT", false, true ) , sendLineText, string.Empty );
				break;
			case "TwitterButton":	
				Native.TrackPageView( "FriendInvite/TW" );
				Native.PostTwitter( sendLineText + " " + GameString.GetString( "HASH_TAG", false, true ) );
				break;
			case "LineButton":		
				Native.TrackPageView( "FriendInvite/LI" );
				Native.PostLine( sendLineText );
				break;
			case "FaceBookButton":	
				Native.TrackPageView( "FriendInvite/FB" );
				Native.postFacebook( GameString.GetString( "REDIRECT_URL", false, true ), GameString.GetString( "GAME_TITLE", false, true ), sendFacebookText, sendFacebookText2, GameString.GetString( "SHARE_ICON_URL", false, true ) );
				break;
			case "WhatsappButton":	
				Native.TrackPageView( "FriendInvite/WA" );
				Native.PostWhatsApp( sendLineText );
				break;
			case "InputButton":
				m_CurrentKeyboard = m_InputButton.GetComponent< Keyboard >();
				// The callback ignores the entered text and only drops the keyboard reference;
				// InputCheck later reads the code from m_InputButton.GetText().
				m_CurrentKeyboard.Open( ( Keyboard.RESULT result, string text ) => 
					{
						if( result == Keyboard.RESULT.SUCCESS )
						{
						}			
						m_CurrentKeyboard = null;
					} );
				break;
			case "OkButton":
				InputCheck();
				break;
		}
		return;
	}

	protected override void StartOpen()
	{
		// The ruby count is blank until the incentive reply arrives, and it is only filled when
		// m_RubyCountBg exists.
		m_RubyCountText.text = string.Empty;
		Native.TrackPageView( "FriendInvite" );
		WebRequest.sInstance.GetInviteIncentive( string.Empty, ( FriendInviteInfoModel info ) =>
			{
				if( m_RubyCountBg != null )
				{
					m_RubyCountBg.SetActive( true );
					m_RubyCountText.text = info.inviteRubyCount.ToString();
				}
			} );

		// LanguageIndex 0 selects the Japanese share group. The public button fields are then
		// rebound to the children of the active group, so SNSCheck acts on the visible buttons.
		bool isJapanese = Property.LanguageIndex == 0;
		// 実装がきれいでないためいったんこの方式を採用
		if( !isJapanese )
		{
			m_SNSJP.SetActive( isJapanese );
			m_SNSUS.SetActive( !isJapanese );
			Transform trans = null;
			trans = m_SNSUS.transform.FindChild( "FaceBookButton" );
			if( trans != null )
			{
				m_FaceBookButton = trans.gameObject;
			}
			trans = m_SNSUS.transform.FindChild( "LineButton" );
			if( trans != null )
			{
				m_LineButton = trans.gameObject;
			}
			trans = m_SNSUS.transform.FindChild( "MailButton" );
			if( trans != null )
			{
				m_MailButton = trans.gameObject;
			}
			trans = m_SNSUS.transform.FindChild( "TwitterButton" );
			if( trans != null )
			{
				m_TwitterButton = trans.gameObject;
			}
			trans = m_SNSUS.transform.FindChild( "WhatsappButton" );
			if( trans != null )
			{
				m_WhatsappButton = trans.gameObject;
			}
		}
		else
		{
			m_SNSJP.SetActive( isJapanese );
			m_SNSUS.SetActive( !isJapanese );
			Transform trans = null;
			trans = m_SNSJP.transform.FindChild( "FaceBookButton" );
			if( trans != null )
			{
				m_FaceBookButton = trans.gameObject;
			}
			trans = m_SNSJP.transform.FindChild( "LineButton" );
			if( trans != null )
			{
				m_LineButton = trans.gameObject;
			}
			trans = m_SNSJP.transform.FindChild( "MailButton" );
			if( trans != null )
			{
				m_MailButton = trans.gameObject;
			}
			trans = m_SNSJP.transform.FindChild( "TwitterButton" );
			if( trans != null )
			{
				m_TwitterButton = trans.gameObject;
			}
			trans = m_SNSUS.transform.FindChild( "WhatsappButton" );
			if( trans != null )
			{
				m_WhatsappButton = trans.gameObject;
			}			
		}
		// The order matters: texts and border cameras are set, the code input is cleared, and the
		// invite tab is shown. After that the code-entry tab is hidden; InviteUISet's reply
		// callback sets it active again once the server data has arrived.
		TextSet();
		BorderCameraSet();
		m_InputButton.Clear();
		InviteUISet();
		m_InputSerialButton.gameObject.SetActive( false );
	}

	public void initComplete()
	{
		
	}

	override protected void Open(){}
	override protected void FinishOpen(){}
	override protected void Opened()
	{
		CheckTouch();
	}
	override protected void StartClose(){}
	override protected void Close(){}
	override protected void FinishClose()
	{
		// The partner's LINE token is cleared before the dialog deactivates, so it does not carry
		// over to the next opening.
		LINEMatching.ClearPartnerLineToken();
		this.gameObject.SetActive(false);
	}

	private void TextSet()
	{
		m_InputSerialButtonText.SetTextByKeyString( "INPUT_SERIALCODE" );
		m_InviteButtonText.SetTextByKeyString( "INVITE_FRIEND" );
		m_FriendTitle.SetTextByKeyString( "FRIEND_TITLE_NORMAL" );
		m_FriendSubTitle.SetTextByKeyString( "FRIEND_SUBTITLE" );
		m_FriendCode.SetTextByKeyString( "INVITE_CODE_TITLE" );
		m_CopyText.SetTextByKeyString( "COPY" );
		m_MailText.SetTextByKeyString( "MAIL" );
		m_TwitterText.SetTextByKeyString( "TWITTER" );
		m_LineText.SetTextByKeyString( "LINE" );
		m_FaceBookText.SetTextByKeyString( "FACEBOOK" );
		m_InputSubTitle.SetTextByKeyString( "FRIEND_SERIALCODE_SUBTITLE" );
		m_InputAttentionText.SetTextByKeyString( "INPUT_ATTENTION" );
		m_FailureText.SetTextByKeyString( "INPUT_FAILURE" );
		m_InputText.SetTextByKeyString( "INPUT" );
		m_AlreadyInputText.SetTextByKeyString( "ALREADY_INPUT_FRIEND_SERIAL" );
		m_FiendCodeTitle.SetTextByKeyString( "INVITE_CODE_TITLE" );
	}

	/// <summary>
	/// Shows the invite panel and highlights its tab. The tab's own collider is disabled so the
	/// active tab cannot be pressed again, and the other tab's collider is enabled.
	/// </summary>
	private void InviteUISet()
	{
		m_InviteGameObject.SetActive( true );
		m_InputSerialGameObject.SetActive( false );
		m_AlreadyInputSerialGameObject.SetActive( false );

		m_InviteButton.color = m_ActiveBgBorderColor;
		m_InviteButtonText.SetColor( m_ActiveTextColor );
		m_InputSerialButton.color = m_NonActiveBgBorderColor;
		m_InputSerialButtonText.SetColor( m_NonActiveTextColor );

		var boxCollider = m_InviteButton.GetComponent<BoxCollider>();
		if (boxCollider != null)
		{
			boxCollider.enabled = false;
		}
		var boxCollider2 = m_InputSerialButton.GetComponent<BoxCollider>();
		if (boxCollider2 != null)
		{
			boxCollider2.enabled = true;
		}
		WebRequest.sInstance.GetFriendInviteInfo( ( FriendInviteInfoModel result ) =>
		{
			// The remaining count is computed as maxInviteCount - inviteCount; for example, 5 and
			// 2 give 3.
			m_FriendCountText.SetText( string.Format( GameString.GetString( "FRIEND_COUNT", false, true ), result.maxInviteCount - result.inviteCount ) );
			m_InviteCode = result.inviteCode;
			m_FiendCodeText.SetText( m_InviteCode );
			m_AlreadyInputSerialFlag = result.alreadyInvite;
			m_InputSerialButton.gameObject.SetActive( true );
		});
		SNSCheck();
		// Switching tabs drops any pending OK-press state, so a later submission is allowed.
		m_PushOkButtonFlag = false;
	}

	/// <summary>
	/// The UIController's camera is preferred. Without a UIController, the camera is taken from the
	/// object named "TitleCamera", and that object must then exist.
	/// </summary>
	private void BorderCameraSet()
	{
		Camera uiCamera = null;
		if( UIController.sInstance != null )
		{
			uiCamera = UIController.sInstance.m_UICamera;
		}
		else
		{
			uiCamera = GameObject.Find( "TitleCamera" ).camera;
		}
		if( uiCamera != null )
		{
			m_InviteButton.renderCamera = uiCamera;
			m_InputSerialButton.renderCamera = uiCamera;
		}
	}

	/// <summary>
	/// Mirrors InviteUISet with the tabs swapped. It also hides the failure text and blanks
	/// m_FriendCode, whose text TextSet set earlier.
	/// </summary>
	private void InputSerialUISet()
	{
		m_InviteGameObject.SetActive( false );
		m_InputSerialGameObject.SetActive( true );
		m_AlreadyInputSerialGameObject.SetActive( false );
		m_InviteButton.color = m_NonActiveBgBorderColor;
		m_InviteButtonText.SetColor( m_NonActiveTextColor );
		m_InputSerialButton.color = m_ActiveBgBorderColor;
		m_InputSerialButtonText.SetColor( m_ActiveTextColor );
		var boxCollider = m_InviteButton.GetComponent<BoxCollider>();
		if (boxCollider != null) 
		{
			boxCollider.enabled = true;
		}
		var boxCollider2 = m_InputSerialButton.GetComponent<BoxCollider>();
		if (boxCollider2 != null)
		{
			boxCollider2.enabled = false;
		}
		m_FailureText.gameObject.SetActive( false );
		m_FriendCode.SetText( string.Empty );
	}

	/// <summary>
	/// This uses the same tab highlighting as InputSerialUISet but shows the already-entered panel
	/// in place of the input panel.
	/// </summary>
	private void AlreadyInputSerialUISet()
	{
		m_InviteGameObject.SetActive( false );
		m_InputSerialGameObject.SetActive( false );
		m_AlreadyInputSerialGameObject.SetActive( true );
		m_InviteButton.color = m_NonActiveBgBorderColor;
		m_InviteButtonText.SetColor( m_NonActiveTextColor );
		m_InputSerialButton.color = m_ActiveBgBorderColor;
		m_InputSerialButtonText.SetColor( m_ActiveTextColor );
		var boxCollider = m_InviteButton.GetComponent<BoxCollider>();
		if (boxCollider != null) 
		{
			boxCollider.enabled = true;
		}
		var boxCollider2 = m_InputSerialButton.GetComponent<BoxCollider>();
		if (boxCollider2 != null)
		{
			boxCollider2.enabled = false;
		}
	}

	/// <summary>
	/// Only one request runs at a time. Success and failure both clear the guard, and success also
	/// refreshes the present list.
	/// </summary>
	private void InputCheck()
	{
		if( !m_PushOkButtonFlag )
		{
			m_PushOkButtonFlag = true;
			WebRequest.sInstance.FriendInvite( m_InputButton.GetText(), () =>
											  {
													m_PushOkButtonFlag = false;
													WebRequest.sInstance.GetPresentList( null ,null );
													Debug.Log( "invite!!!");
											   }, () =>
												{
													m_PushOkButtonFlag = false;
													Debug.Log( "failer");
												} );
		}
	}

	private void InputSccess()
	{
			

	}

	/// <summary>
	/// Clears the typed code and hides the failure message.
	/// </summary>
	private void InputFailure()
	{
		m_InputButton.Clear();
		m_FailureText.gameObject.SetActive( false );
	}

	/// <summary>
	/// For Japanese, the mail, Twitter, Facebook and WhatsApp buttons are hidden. LINE is shown in
	/// every language only when its Android package is installed. For other languages, WhatsApp
	/// follows its package check and Facebook is always shown, while mail and Twitter keep their
	/// current state.
	/// </summary>
	public void SNSCheck()
	{
		if( Property.LanguageIndex == 0 )
        {
			m_MailButton.SetActive( false );
			m_TwitterButton.SetActive( false );
			m_FaceBookButton.SetActive( false );
			m_WhatsappButton.SetActive( false );
		}
		m_LineButton.SetActive( Native.checkInstallPackage( "jp.naver.line.android" ) );
		if( Property.LanguageIndex != 0 )
		{
			m_WhatsappButton.SetActive( Native.checkInstallPackage( "com.whatsapp" ) );
			m_FaceBookButton.SetActive( true );
		}
	}

	public override bool IsMoneyEnable() 
	{
		return false;
	}
}
