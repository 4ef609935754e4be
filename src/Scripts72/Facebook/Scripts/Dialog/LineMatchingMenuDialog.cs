/*
 * Shows the island of a friend reached through a LINE invite and lets the player travel there. On
 * open it clears earlier results and takes the friend's user id, either by decrypting the partner
 * LINE token or, when forceSetUserId is set, from the invite dialog. It then requests that user's
 * island and switches between a success panel with the island icon and a failure panel with an
 * error message. Closing clears the partner token and resets the flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class LineMatchingMenuDialog : DialogBase {
    [SerializeField]
	public TextMeshHelper m_IslandNameText;
    [SerializeField]
	public TextMeshHelper m_LikeCountText;

    [SerializeField]
    private Transform m_IslandIconLocater;
    [SerializeField]
    private FriendIslandIcon m_FriendIslandIcon_Prefab;
    [SerializeField]
    private GameObject SuccessObject;
    [SerializeField]
    private GameObject FailureObject;
    [SerializeField]
    private TextMeshHelper m_ErrorText;

    [SerializeField]
	private exAtlas m_FriendAtlas;
    [SerializeField]
    private exSprite m_LineSprite;

	private FriendIslandIcon m_FriendIslandIcon;

    private bool m_SuccessFlag = false;
    private int m_UserId = 0;

	private FriendIslandFromUserIdModel m_FriendIslandFromUserIdModel;

	/// <summary>
	/// MYSELF gets its own message in GetFriendListInfoModelFailed; the other two share one text.
	/// </summary>
	public enum ErrorType : int {
		MYSELF					=	0,
		GETFAIL					=	1,
		ENCRYPTIONERROR			=	2
	}

	static Dictionary<string, int> blm;

    /// <summary>
    /// When true at open, the id comes from the invite dialog instead of the token; FinishClose
    /// resets it, so the next open reads the token again.
    /// </summary>
    public static bool forceSetUserId = false;

    protected override void StartOpen() {
        ParamReset();

        if (!forceSetUserId) {
		    GetFriendInfo ();
        } else {
            ForceSetUserId();
        }
		GetFriendListInfoModel ();

        // For a non-zero language index the line sprite is swapped for another sprite from the
        // friend atlas, but only if both references are assigned.
        if (Property.LanguageIndex != 0 && m_LineSprite != null && m_FriendAtlas != null) {
            m_LineSprite.SetSprite(m_FriendAtlas, m_FriendAtlas.GetIndexByName("like_text_yoko_en"), true);
        }
    }

    protected override void Open() {}
    protected override void FinishOpen() {}
    protected override void Opened() {
        CheckTouch();
    }

    protected override void StartClose() {
        LINEMatching.ClearPartnerLineToken();
    }
    protected override void Close() {}

    protected override void FinishClose() {
        gameObject.SetActive(false);
        forceSetUserId = false;
    }

	public override void ButtonReleased( ButtonManager iButton ) {
		switch(iButton.name) {
		case "CloseButton":
            UIController.CloseDialog( name );
			break;
		case "FriendOKButton":
			Debug.Log ("FriendOK");
			// The OK button is ignored until a request has succeeded, so
			// m_FriendIslandFromUserIdModel is set by the time the close callback reads it.
			if(m_SuccessFlag) {
                // Without a UIController instance, travel goes through BootController's LINE
                // matching start instead of FriendIslandController.
                if (UIController.sInstance != null) {
                    UIController.CloseDialog(name, () => { 
						FriendIslandController.MoveIsland(
							m_UserId.ToString(),
							m_FriendIslandFromUserIdModel.friendIsland.friendDetail
						);
                    });
                } else {
                    UIController.CloseDialog(name, () => { 
						BootController.sInstance.GameStartLineMatching(
							m_UserId.ToString(),
							m_FriendIslandFromUserIdModel.friendIsland.friendDetail
						);
					});
                }
			}
			break;
		case "RetryButton":
			// Retries with the id already held; the token isn't decrypted again.
			GetFriendListInfoModel();
			break;
		}
	}

	void SetUpFriendIslandIcon () {
		m_FriendIslandIcon = (FriendIslandIcon)Instantiate(m_FriendIslandIcon_Prefab); 
		// Local position and scale are reset after reparenting so the icon sits at the locator
		// whatever the prefab's values. Each success instantiates a new icon.
		m_FriendIslandIcon.transform.parent = m_IslandIconLocater;
        m_FriendIslandIcon.transform.localPosition = Vector3.zero;
		m_FriendIslandIcon.transform.localScale = Vector3.one;
		
		m_FriendIslandIcon.SetupIconOnly(m_FriendIslandFromUserIdModel.friendIsland, true);
		m_FriendIslandIcon.gameObject.SetActive(true);

		m_IslandNameText.SetText( m_FriendIslandFromUserIdModel.friendIsland.friendDetail.name );
		m_LikeCountText.SetText( m_FriendIslandFromUserIdModel.friendIsland.friendDetail.likeCount.ToString() );
	}

	public void GetFriendInfo() {
		string val = LINEMatching.GetPartnerLineToken();

		Debug.Log("value_in_game:"+val);
		
		string userid = "0";
		// If decryption throws, the failure panel shows right away and userid keeps "0", so
		// m_UserId becomes 0 and the following request reports GETFAIL.
		try {
			userid = Encryption.DecryptRJ256(val);
		} catch (System.Exception) {
			GetFriendListInfoModelFailed ( ErrorType.ENCRYPTIONERROR );
		}
		
		Debug.Log("userId_in_game:"+userid);
		
		int iFriendId = int.Parse(userid);
		m_UserId = iFriendId;
	}
	
	public void GetFriendListInfoModelSuccessd( FriendIslandFromUserIdModel result ) {
		Debug.Log ("Success");
		m_FriendIslandFromUserIdModel = result;

		m_SuccessFlag = true;
		
		SuccessObject.SetActive(true);
		FailureObject.SetActive(false);
		
		SetUpFriendIslandIcon();
	}

	public void GetFriendListInfoModelFailed( ErrorType error ) {
		Debug.Log ("Failed");
		m_SuccessFlag = false;

		SuccessObject.SetActive(false);
		FailureObject.SetActive(true);

		switch( error ) {
		case ErrorType.ENCRYPTIONERROR:
			m_ErrorText.SetText( GameString.GetString( "INVITE_MYISLAND_ERROR_TEXT3" ) ); // 招待にエラーテキスト
			break;
		case ErrorType.GETFAIL:
			m_ErrorText.SetText( GameString.GetString( "INVITE_MYISLAND_ERROR_TEXT3" ) ); // 招待にエラーテキスト
			break;
		case ErrorType.MYSELF:
			m_ErrorText.SetText( GameString.GetString( "INVITE_MYISLAND_ERROR_TEXT2" ) ); // 招待先が自分エラーテキスト
			break;
		}
	}

	public void GetFriendListInfoModel() {
		Debug.Log ("Request");

		// The player's own id is checked first. Any other id of 0 or below, including the -1 from
		// ForceSetUserId, reports GETFAIL, and a failed web request is reported as
		// ENCRYPTIONERROR, which shows the same text.
		if( m_UserId == PlayerController.GetUserId() ) {
			GetFriendListInfoModelFailed( ErrorType.MYSELF );
		} else if( m_UserId > 0 ) {
			Debug.Log ("Send Request");
			WebRequest.sInstance.GetFriendIslandData( m_UserId , (result) => {
				GetFriendListInfoModelSuccessd( result );
			}, () => {
				GetFriendListInfoModelFailed( ErrorType.ENCRYPTIONERROR );
			});
		} else {
			Debug.Log ("UserIdError");
			GetFriendListInfoModelFailed( ErrorType.GETFAIL );
		}
	}

	void ParamReset() {
		Debug.Log ("Reset Params");
		m_FriendIslandFromUserIdModel = null;
		m_SuccessFlag = false;

        // With forceSetUserId set, the previous id isn't cleared here; StartOpen then replaces it
        // through ForceSetUserId.
        if (!forceSetUserId) {
            m_UserId = 0;
        }
	}

	void UIReset () {
		SuccessObject.SetActive(false);
		FailureObject.SetActive(false);
	}

	public override bool IsMoneyEnable() {
		return false;
	}

    /// <summary>
    /// Finds the invite dialog by its object name and reads its friend id. The id is -1 when the
    /// object or its InviteDialogManager component is missing.
    /// </summary>
    void ForceSetUserId() {
        var inviteDialogGo = GameObject.Find("DialogInvite");
        if (inviteDialogGo != null) {
            var inviteDialog = inviteDialogGo.GetComponent<InviteDialogManager>();
            this.m_UserId = inviteDialog != null ? inviteDialog.GetFriendUserId() : -1; 
        } else {
            this.m_UserId = -1;
        }
        Debug.Log("UserId@LineMatchingMenu:" + this.m_UserId);
    }
}
