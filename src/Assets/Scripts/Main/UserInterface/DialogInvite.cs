/*
 * This friend-invite dialog offers an invite path and an enter-a-code path, and it fetches the
 * player's invite data from the server. StartOpen first draws a placeholder state: the code-entry
 * button is locked, the invite button is forced on, and the remaining count shows 0. It then
 * starts a GetFriendInviteInfo request. That request's callback fills in the real count, hands the
 * invite code and model to the parent InviteDialogManager, and locks or unlocks the code-entry
 * button. Both buttons are drawn with exSpriteBorder colours and BoxCollider toggles. Each button
 * release closes this dialog and names the next one to open.
 */
using UnityEngine;
using System;

public class DialogInvite : DialogBase
{
	// 必要ユーザーレベルの設定
	public const int USER_LEVEL_CREATE_FRIEND_ISLAND_INFORMATION = 11; 
	
	[SerializeField] private bool DisableButton = false;

	/// <summary>
	/// CheckUserLevel writes this flag and the server callback reads it. The callback only ever
	/// calls CheckUserLevel to turn the invite button on, never off.
	/// </summary>
	[SerializeField] private bool InviteButtonEnabled = false;
	
    // ボタン
    public GameObject m_InviteButton;
	public GameObject m_IsInvitedButton;

	// テキスト
	public TextMeshHelper m_FriendTitle;
	public TextMeshHelper m_FriendCountText;
	public TextMeshHelper m_FriendCountSubText;
	public TextMeshHelper m_FriendSubTitle;
	public GameObject m_InputText;
	public GameObject m_InputSubText;
	public TextMeshHelper m_InviteButtonText;
	public TextMeshHelper m_InviteButtonSubText;
	public TextMeshHelper m_InvitedButtonText;
	public TextMeshHelper m_InvitedButtonSubText;
	public TextMeshHelper m_RubyCountText;

	public GameObject m_NotInvitedIcon;
	public GameObject m_AlreadyInvitedIcon; 

	/// <summary>
	/// This stays unset until the GetFriendInviteInfo callback runs, and is then shared with the
	/// parent InviteDialogManager.
	/// </summary>
	private FriendInviteInfoModel m_InviteInfo;

	/// <summary>
	/// ボタンを押下不能にするキレイ目な色。
	/// </summary>
	public readonly Color DISABLED_COLOR = new Color(230.0f/255.0f, 230.0f/255.0f, 230.0f/255.0f, 1);
	
	/// <summary>
	/// ボタンを押下可能にする(通常表示)にするキレイ目な色
	/// </summary>
	public readonly Color ENABLED_COLOR = new Color(255.0f/255.0f, 207.0f/255.0f, 0.0f/255.0f, 1);


	/// <summary>
	/// This text colour goes on the labels of a greyed-out button, replacing the white used on an
	/// enabled one.
	/// </summary>
	public readonly Color TEXT_COLOR = new Color( 98f/255f, 81f/255f, 58f/255f, 1f );

	/// <summary>
	/// レンダリングで使用するカメラを取得する
	/// </summary>
	private Camera m_UICamera
	{
		// UICamera is preferred, and TitleCamera is used when UICamera.Get() returns null, so the
		// dialog can render in either scene.
		get { return UICamera.Get() == null ? TitleCamera.Get() : UICamera.Get(); }
	}

	public override bool IsMoneyEnable() 
	{
		return false;
	}

	/// <summary>
	/// Each navigation case passes the next dialog's OpenDialog call to CloseDialog as its callback
	/// rather than opening it at once. A button name with no case does nothing.
	/// </summary>
	public override void ButtonReleased( ButtonManager iButton )
	{
		switch( iButton.name )
		{
			// 閉じるボタン
			case "CloseButton":
				UIController.CloseDialog( name, null );
				break;

			// 友達を招待するボタン
			case "InviteButton":
				System.Action act1 = () => {
					UIController.OpenDialog("DialogOutputSimple");
				};
				UIController.CloseDialog( name, act1 );
			break;

			// 招待を受けるボタン
			case "BeInvitedButton":
				System.Action act2 = () => {
					UIController.OpenDialog("DialogInput");
				};
				UIController.CloseDialog( name, act2 );
			break;

			// 戻るボタン
			case "BackButton":
                UIController.CloseDialog(name, () => { 
					UIController.OpenDialog("DialogCheckInviteMode");
				});
				break;
		}
		return;
	}

	protected override void StartOpen()
	{
		// SetDisableInvitedButton with its default true locks the code-entry button until the
		// server reply decides. CheckUserLevel(true) always takes the enabled branch here.
		SetDisableInvitedButton();
		m_InvitedButtonSubText.gameObject.SetActive(false);
		CheckUserLevel(true);

		// These are placeholders with a count of 0; the GetFriendInviteInfo callback replaces them
		// with the real remaining count.
		m_FriendCountText.SetText(string.Format(GameString.GetString( "NEW_FRIEND_INVITE_COUNT" ), 0 ));
		m_FriendCountSubText.SetText("0");

		m_FriendCountText.transform.localPosition = new Vector3(-141.5029f, 4.86377f, -2);
		m_FriendCountSubText.transform.localPosition = new Vector3(-132.1489f, 4.86377f, -3);

		// TextSet runs after this request is sent, so the localized button labels do not depend on
		// the reply.
		GetFriendInviteInfoModelByWebRequest();

		TextSet();
	}

	public void initComplete()
	{
		
	}

	override protected void Open()
	{
	}

	override protected void FinishOpen()
	{		
	}

	override protected void Opened()
	{
		CheckTouch();
	}

	override protected void StartClose(){}
	override protected void Close(){}
	override protected void FinishClose()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// With forceEnabled false, the button is disabled when the parent has no InviteDialogManager
	/// or the manager reports no user island. With forceEnabled true, the enabled branch always
	/// runs.
	/// </summary>
	private void CheckUserLevel(bool forceEnabled = false)
	{
		bool existUserIsland = false;
		var manager = this.transform.parent.gameObject.GetComponent<InviteDialogManager>();
		if (manager != null)
		{
			existUserIsland = manager.GetExistUserIsland();
		}
		// Disabling greys the sprite, turns off the collider so taps are ignored, shows the
		// explanatory sub text, and hides the label's child objects.
		if (!existUserIsland && !forceEnabled) // ユーザーの島が無くて、かつ、強制押下可能フラグがfalseの場合
		{
			// 押下できないように、色を変更する
			if (this.m_InviteButton.GetComponent<exSpriteBorder>().renderCamera == null)
			{
				this.m_InviteButton.GetComponent<exSpriteBorder>().renderCamera = m_UICamera;
			}
			this.m_InviteButton.GetComponent<exSpriteBorder>().color = DISABLED_COLOR;
			m_InviteButton.GetComponent<BoxCollider>().enabled = false;
			m_InviteButtonSubText.gameObject.SetActive(true);
			m_InviteButtonText.Color = TEXT_COLOR;
			m_InviteButtonText.GetComponent<TextMesh>().color = TEXT_COLOR;
			m_InviteButtonSubText.Color = TEXT_COLOR;
			m_InviteButtonSubText.GetComponent<TextMesh>().color = TEXT_COLOR;

			for(int i = 0; i < m_InviteButtonText.transform.childCount; i++ )
			{
				m_InviteButtonText.transform.GetChild(i).gameObject.SetActive(false);
				m_InviteButtonSubText.transform.GetChild(i).gameObject.SetActive(false);
			}
			// The flag is recorded so the later server callback knows whether the button still
			// needs enabling.
			InviteButtonEnabled = false;
		}
		else
		{
			// 押下できるように色を変更する
			if (this.m_InviteButton.GetComponent<exSpriteBorder>().renderCamera == null)
			{
				this.m_InviteButton.GetComponent<exSpriteBorder>().renderCamera = m_UICamera;
			}
			this.m_InviteButton.GetComponent<exSpriteBorder>().color = ENABLED_COLOR;
			m_InviteButton.GetComponent<BoxCollider>().enabled = true;
			m_InviteButtonText.Color = Color.white;
			m_InviteButtonText.GetComponent<TextMesh>().color = Color.white;

			for (int i = 0; i < m_InviteButtonText.transform.childCount; i++)
			{
				m_InviteButtonText.transform.GetChild(i).gameObject.SetActive(true);
			}
			m_InviteButtonSubText.gameObject.SetActive(false);
			InviteButtonEnabled = true;
		}
	}

	private void TextSet()
	{
		if( m_FriendTitle != null )
		{
			m_FriendTitle.SetTextByKeyString( "NEW_FRIEND_INVITE_TITLE" );
		}
		if( m_FriendSubTitle != null )
		{
			m_FriendSubTitle.SetTextByKeyString( "NEW_FRIEND_INVITE_TEXT" );
		}
		if( m_InviteButtonText != null )
		{
			m_InviteButtonText.SetTextByKeyString( "NEW_FRIEND_INVITE_BUTTON" );
		}
		if( m_InvitedButtonText != null )
		{
			m_InvitedButtonText.SetTextByKeyString( "NEW_FRIEND_INVITED_BUTTON" );
		}
		if( m_InvitedButtonSubText != null )
		{
			m_InvitedButtonSubText.SetTextByKeyString( "NEW_FRIEND_ALREADY_INPUT_SERIAL" );
		}
		if( m_InviteButtonSubText != null )
		{
			m_InviteButtonSubText.SetTextByKeyString( "NEW_FRIEND_INSUFFICIENT_USER_LEVEL" );
		}
	}
	
	/// <summary>
	/// Before the reply arrives, the icons are reset to "not invited" and the input sub text is
	/// hidden. The reply then drives the count, the invite code and the lock state of the
	/// code-entry button.
	/// </summary>
	public void GetFriendInviteInfoModelByWebRequest()
	{
		m_AlreadyInvitedIcon.SetActive(false);
		m_NotInvitedIcon.SetActive(true);
		if( m_InputSubText != null )
		{
			m_InputSubText.SetActive(false);
		}
		

		WebRequest.sInstance.GetFriendInviteInfo( ( FriendInviteInfoModel result ) =>
		{
			m_InviteInfo = result;
			// The parent InviteDialogManager is looked up again here, not null-checked, so this
			// dialog must sit directly under it.
			this.transform.parent.gameObject.GetComponent<InviteDialogManager>().setInviteCode(result.inviteCode);
			this.transform.parent.gameObject.GetComponent<InviteDialogManager>().setFriendInviteInfoModel(m_InviteInfo);

			if( m_RubyCountText != null )
			{
				m_RubyCountText.SetText( result.inviteRubyCount.ToString() );
			}

			// Despite its name, this holds the invites left, not the maximum; for example,
			// maxInviteCount 10 and inviteCount 3 give 7.
			int maxInviteCount = m_InviteInfo.maxInviteCount - m_InviteInfo.inviteCount;
			if( m_FriendCountText != null )
			{
				m_FriendCountText.SetText( string.Format( GameString.GetString( "NEW_FRIEND_INVITE_COUNT" ), maxInviteCount ) );
			}
			if( m_FriendCountSubText != null )
			{
				m_FriendCountSubText.SetText(maxInviteCount.ToString());
			}
			// The island flag from the server can only raise the invite button to enabled; it
			// never disables one already enabled.
			if (!InviteButtonEnabled && result.existUserIsland)
			{
				CheckUserLevel(true);
			}
			// If the player has not yet entered a friend's code, the code-entry button is
			// unlocked. Otherwise it stays greyed, its sub text is shown, its label children are
			// hidden, and the icon switches to "already invited".
			if (!result.alreadyInvite && m_IsInvitedButton != null)
			{
				SetDisableInvitedButton(false);
			}
			else
			{
				this.m_IsInvitedButton.GetComponent<exSpriteBorder>().color = DISABLED_COLOR;
				m_InvitedButtonSubText.gameObject.SetActive(true);
				m_InputText.GetComponent<TextMesh>().color = TEXT_COLOR;
				m_InputSubText.GetComponent<TextMesh>().color = TEXT_COLOR;
				for(int i = 0; i < m_InputText.transform.childCount; i++ )
				{
				    m_InputText.transform.GetChild( i ).gameObject.SetActive( false );
				}
				m_AlreadyInvitedIcon.SetActive(true);
				m_NotInvitedIcon.SetActive(false);
			}
			Debug.Log("inviteCode->"+result.inviteCode);
		});
	}

	/// <summary>
	/// With flag true, the default, the collider is off, the input sub text and the already-invited
	/// icon are shown, and the sub text's children are hidden. With flag false, all of these are
	/// reversed. The sprite colour is ENABLED_COLOR in both cases.
	/// </summary>
	private void SetDisableInvitedButton(bool flag = true)
	{
		// The render camera is set every time, unlike CheckUserLevel, which only fills it in when
		// it is null.
		this.m_IsInvitedButton.GetComponent<exSpriteBorder>().renderCamera = this.m_UICamera;
		this.m_IsInvitedButton.GetComponent<exSpriteBorder>().color = ENABLED_COLOR;
		m_IsInvitedButton.GetComponent<BoxCollider>().enabled = (flag == false);

		m_InputSubText.SetActive(flag);

		m_InputSubText.GetComponent<TextMesh>().color = TEXT_COLOR;
		for(int i = 0; i < m_InputSubText.transform.childCount; i++ )
		{
			m_InputSubText.transform.GetChild(i).gameObject.SetActive(flag == false);
		}
		m_AlreadyInvitedIcon.SetActive(flag);
		m_NotInvitedIcon.SetActive(flag == false);
	}	
}
