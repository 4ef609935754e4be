/*
 * Runs the invite-sharing dialog. On Start it plays the opening clip, shows the LINE and WhatsApp
 * buttons only when those apps are installed, and gets the player's user id from local storage or
 * the server. Touch input stays locked until that id is known or the request fails; success shows
 * the share buttons, failure the retry button. Each share button builds the same invite text from
 * the user id and hands it to a native share call. Closing plays CloseDialog, and Update destroys
 * the dialog once that clip stops.
 */
using UnityEngine;

public class SpeechCaptainLine : MonoBehaviour {
	public GameObject LineObjects;			// Lineボタンが有効になっている状態
	public GameObject RetryObjects;			// Retryボタンが有効になっている状態
    //アニメーション中
    private bool m_IsPlayingCloseAnim = false;

    /// <summary>
    /// window上のタッチ座標を記録
    /// </summary>
    private Vector3 m_PrevInputPosition;

	// LineのUserId
	private int m_UserId;

	public GameObject m_LineButton;
	public GameObject m_WhatsappButton;

	// ボタンに触れていいかどうかのフラグ
	// LineのIDの取得が成功していればtrueにする
	private bool m_TouchOKFlag = false;

	// Use this for initialization
	void Start () {
		animation.Play ("OpenDialog");

		// Line,WhatsApp インストール状況確認
		CheckInstallLine ();
		CheckInstallWhatsApp ();

		// プラグインからLineのUserIdを貰う
		m_UserId = PlayerController.GetUserId ();

		// UserIDが無ければ引っ張ってくる
		if (m_UserId <= 0) {
			GetUserId ();
		} else {	// 有ったらUIを初期化するだけ
			m_TouchOKFlag = true;
			LineObjectsUISet ();
		}
		Debug.Log(m_UserId);
	}

	// Update is called once per frame
	void Update ()
    {
		// Input is read only once the id lookup has finished, whether it succeeded or failed.
		if(m_TouchOKFlag==true)
        {
			CheckTouch ();
		}

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
        }

        //しまうアニメーションを再生していたら、しまい終わった後NGUIを削除
        if (m_IsPlayingCloseAnim == true)
        {
            // Once the CloseDialog clip stops playing, the whole dialog object is destroyed.
            if (animation.IsPlaying("CloseDialog") == false)
            {
                Destroy(gameObject);
            }
        }
	}

	// Lineの UserId を取りに行く
	public void GetUserId(){
		// The reply arrives through one of the two callbacks, which unlock input and pick the
		// button set.
		WebRequest.sInstance.GetUserData( 
			( result ) => SuccessAction( result ), 
			() => FailedActtion(), false
		);
	}

	// LineのUserID取得 成功
	public void SuccessAction( UserMyModel result ){

		m_UserId = result.my.id;
		// Lineのユーザid取得

		//lineからのIDを保存しておく
		//端末からUserIDが消せるため
		if(PlayerController.GetUserId() <= 0){
			// The server id is stored only when no local id exists, so a valid stored id is never
			// replaced.
			PlayerController.SetUserId(m_UserId);
		}
		// ユーザーid拾得完了　リトライボタンとライン選択して良いよ
		m_TouchOKFlag = true;
		LineObjectsUISet ();
	}

	// LineのUserID取得 失敗
	public void FailedActtion(){
		// ボタンのタッチを許可に
		m_TouchOKFlag = true;
		RetryObjectsUISet ();
	}

	// ボタンを押した時にボタン名でswitch
	public void ButtonReleased( ButtonManager iButton )
    {

		// Buttons are matched by GameObject name, so a renamed button falls to the default case
		// and does nothing.
		switch( iButton.name )
        {
		case "LINEButton":
			PostLine ();
			break;

		case "FBButton":
			PostFaceBook ();
			break;

		case "MailButton":
			PostMail ();
			break;

		case "TwitterButton":
			PostTwitter ();
			break;

		case "WhatsAppButton":
			PostWhatsApp ();
			break;

		case "CopyButton":
			Debug.Log ("copy");

			// The copy text uses the same format and arguments as the share buttons, and an OK
			// dialog confirms the copy.
			string inviteTextCopy = string.Format(
				GameString.GetString ( "FRIEND_ISLAND_LINE_INVITE_TEXT", false, true )
				, LINEMatching.GetInvitationUrl ( m_UserId.ToString() )
				, "http://invite.example/r/h/e/"
				);
			Native.CopyText (inviteTextCopy);
			UIController.OpenOkDialogStartCoroutine ( string.Empty, GameString.GetString("FRIEND_INVITE_COPY_TEXT", false, true));

			break;

		case "CloseButton":
			Close ();
			break;

		case "RetryButton":
			// User id を再度 取得を試みる
			m_TouchOKFlag = false;
			// Input was locked just before this call, so repeated taps cannot start overlapping
			// requests while the retry is pending.
			GetUserId();
			break;

		default:
			break;
		}
	}

	/**
	 * ボタンタッチ取得
	 */
	public void CheckTouch(){
		// ボタンへの入力か判定する
		Ray ray = TouchController.sInstance.m_UICamera.ScreenPointToRay( Input.mousePosition );
		RaycastHit hitInfo;
		
		// Only input over a collider seen by the UI camera counts; the ray always uses the mouse
		// position, even for touches.
		if( Physics.Raycast( ray, out hitInfo ) ){
			TouchPhase phase = TouchPhase.Canceled;
			Vector3 updatePosition = Vector3.zero;
			// タッチされた時
			if( Input.touchCount > 0 ){
				// A real touch takes priority; otherwise the mouse button state is turned into a
				// touch phase.
				phase = Input.GetTouch( 0 ).phase;
				updatePosition = Input.GetTouch( 0 ).position;
			}else if( Input.GetMouseButtonDown( 0 ) ){
				phase = TouchPhase.Began;
				// The press position is recorded only here. Once the held mouse leaves that spot,
				// later frames report Moved, and returning to it reports Stationary.
				m_PrevInputPosition = Input.mousePosition;
			}else if( m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton(0) ){
				phase = TouchPhase.Stationary;
				updatePosition = Input.mousePosition;
			}else if( m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0) ){
				phase = TouchPhase.Moved;
				updatePosition = Input.mousePosition;
			}else if( Input.GetMouseButtonUp( 0 ) ){
				phase = TouchPhase.Ended;
			}

			// Only Began, Moved and Ended reach ButtonCheck; Stationary and Canceled are not
			// forwarded.
			if( phase == TouchPhase.Began ){
				this.ButtonCheck( hitInfo, "Began" );
			}else if( phase == TouchPhase.Stationary ){
			}else if( phase == TouchPhase.Moved ){
				this.ButtonCheck( hitInfo, "Moved" );
			}else if( phase == TouchPhase.Ended ){
				this.ButtonCheck( hitInfo, "Ended" );
			}
		}
	}
	
	/**
	 * ボタンチェック
	 * 呼ばれた時のタッチ操作で処理を分岐
	 */
	public void ButtonCheck( RaycastHit hitObj, string touchType )
    {
		// タッチの移動ボタンを分岐させる
		ButtonManager iButton = hitObj.transform.GetComponent< ButtonManager >();
		// ボタンだった時
		if( iButton != null ){
			// Each phase runs its callback only when the button has the matching target set; Began
			// checks MethodToInvoke.
			switch( touchType ){
			case "Began":
				if( iButton.MethodToInvoke != null ){
					iButton.OnTouchBeganCallBack();
				}
				break;
				
			case "Moved":
				if( iButton.MethodToMoved != null ){
					iButton.OnTouchMoveCallBack();
				}
				break;
				
			case "Ended":
				if( iButton.MethodToEnded != null ){
					iButton.OnTouchEndCallBack();
				}
				break;
				
			default:
				break;
			}
		}
	}

	// 配置するボタンを切り替える
	public void LineObjectsUISet(){

		Debug.Log("userId:" + m_UserId);
		LineObjects.SetActive (true);
		RetryObjects.SetActive (false);
	}

	// 配置するボタンを切り替える
	public void RetryObjectsUISet(){
		LineObjects.SetActive (false);
		RetryObjects.SetActive (true);
	}

	// Lineに投稿
	public void PostLine(){

		// The invite text takes the invitation URL for m_UserId and a fixed second URL as format
		// arguments; every share method builds the same text.
		string inviteTextLine = string.Format( 
			GameString.GetString ( "FRIEND_ISLAND_LINE_INVITE_TEXT", false, true ),
			LINEMatching.GetInvitationUrl ( m_UserId.ToString() ),
			"http://invite.example/r/h/e/"
			);

		Native.PostLine (inviteTextLine, null);
	}

	// メール
	public void PostMail(){

		string inviteTextLine = string.Format( 
			GameString.GetString ( "FRIEND_ISLAND_LINE_INVITE_TEXT", false, true ),
			LINEMatching.GetInvitationUrl ( m_UserId.ToString() ),
			"http://invite.example/r/h/e/"
			);

		// Mail also passes a localized invite title.
		Native.OpenMail ( GameString.GetString("FRIEND_ISLAND_INVATE_LINE_TITLE", false, true), inviteTextLine, string.Empty);
	}

	// ツイッター
	public void PostTwitter(){

		string inviteTextLine = string.Format( 
			GameString.GetString ( "FRIEND_ISLAND_LINE_INVITE_TEXT", false, true ),
			LINEMatching.GetInvitationUrl ( m_UserId.ToString() ),
			"http://invite.example/r/h/e/"
			);

		Native.PostTwitter (inviteTextLine, null);
	}

	// フェイスブック
	public void PostFaceBook(){

		string inviteTextLine = string.Format( 
			GameString.GetString ( "FRIEND_ISLAND_LINE_INVITE_TEXT", false, true ),
			LINEMatching.GetInvitationUrl ( m_UserId.ToString() ),
			"http://invite.example/r/h/e/"
			);

		// Facebook gets a localized redirect URL, title and icon URL alongside the invite text.
		Native.postFacebook ( GameString.GetString("REDIRECT_URL", false, true), GameString.GetString("GAME_TITLE", false, true), inviteTextLine, string.Empty, GameString.GetString("SHARE_ICON_URL", false, true));
	}

	// ワッツアップ
	public void PostWhatsApp(){

		string inviteTextLine = string.Format( 
			GameString.GetString ( "FRIEND_ISLAND_LINE_INVITE_TEXT", false, true ),
			LINEMatching.GetInvitationUrl ( m_UserId.ToString() ),
			"http://invite.example/r/h/e/"
			);

		Native.PostWhatsApp (inviteTextLine, null);
	}

	// ダイアログを閉じる
	void Close()
    {
        // Only the flag and the clip are set here; Update destroys the object later, when the clip
        // finishes.
        m_IsPlayingCloseAnim = true;
        animation.Play("CloseDialog");
    }

	/** アプリのインストール確認 **/
	// ライン
	void CheckInstallLine ()
    {
		// The button is shown only when the package check reports the app as installed.
		m_LineButton.SetActive( Native.checkInstallPackage ("jp.naver.line.android"));
	}

	// ワッツアップ
	void CheckInstallWhatsApp ()
    {
		m_WhatsappButton.SetActive( Native.checkInstallPackage ("com.whatsapp" ));
	}

}
