/*
 * Coordinates the tutorial flow by collecting the TutorialLine components on this GameObject and
 * relaying game events to them. Awake publishes the instance through sInstance and hides the
 * dialog paper. Start then starts each line, hides the shop or order-line buttons that are not yet
 * unlocked, and enables the ship once the island-name tutorial has ended. The static On* methods
 * forward each event to the current tutorial of every line, but only while that tutorial is
 * RUNNING. Tutorials call back into the instance to move the game camera, which Update
 * interpolates frame by frame, or to show speech, dialogs and the guiding hand.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

//チュートリアル.コントローラとしてあらかじめ設定しておいてくさい
public class TutorialController : MonoBehaviour
{
	/// <summary>
	/// Clip names handed to the paper's DialogBase: the open clip in SetDialog and the close clip
	/// when the close button is released.
	/// </summary>
	private string m_OpenAnimation = "OpenDialog";//ダイアログ表示時のアニメーション
	private string m_CloseAnimation = "CloseDialog";//ダイアログ閉じる時のアニメーション
	/// <summary>
	/// Coefficient used by SetMoveCamera. Progress grows by deltaTime times this value until it
	/// reaches 1, so 1.0 gives about a one-second move and 2.0 about half a second.
	/// </summary>
	private float m_DefCoefficient = 1.0f;//カメラのデフォルト補正値
	
	public int m_AdvertiseLimitLevel = 5;	// チュートリアル中にお店の宣伝が出るレベルの上限
	public float m_AdvertiseZoomTime = 1.0f;	// 入り口拡大演出の所用時間
	public float m_AdvertiseZoomInterval = 1.0f;	// 宣伝が何秒おきに出るか
	public float m_AdvertiseZoomPixel = 10.0f;	// 入り口のstartOffsetが何pixel変わったら宣伝を出すか
	public int m_ShopScrollLvMax = 8;	// ショップの買い物を止めたときにスクロールする上限レベル

	/// <summary>
	/// Handed to every SpeechManager created by SetSpeech.
	/// </summary>
	public Camera m_UICamera;//スピーチマネージャー用のカメラ

	/// <summary>
	/// Signature of the callback that SetSpeech passes unchanged to SpeechManager.SetParam.
	/// </summary>
	public delegate void SpeechCallBack(GameObject obj);

	/// <summary>
	/// ActiveGhostHand moves this parent rather than the sprite, and both are switched on or off
	/// together.
	/// </summary>
	public Transform m_TutoGhostHandParent;//手誘導
	public exSprite m_TutoGhostHand;//手誘導
	/// <summary>
	/// Shown with its "NextBtnAnimation" clip by ActiveCloseButton. Releasing it is handled in
	/// ButtonReleased under the name "CloseButton".
	/// </summary>
	public exSprite m_CloseButton;//チュートリアル閉じるボタン
	/// <summary>
	/// Hidden in Awake and activated by SetDialog. Its optional DialogBase component plays the open
	/// and close animations.
	/// </summary>
	public exSpriteBorder m_BgPaper;//メッセージ表示用の紙
	/// <summary>
	/// Opened in SetDialog and closed on the close button, in step with the paper.
	/// </summary>
	public TutorialBlackBackGround m_BgBlack;//メッセージ表示用の黒背景
	public GameObject m_ShopButton;//ショップボタン
	public GameObject m_CatHouse;//猫ハウスのボタン
	public GameObject m_OrderLineButton;//オーダーラインボタン
	public TextMeshHelper m_TutoDialogTitle;//ダイアログ上のテキストタイトル
	public TextMeshHelper m_TutoDialogComment;//ダイアログ本文
	public GameObject m_LikeButton;
	public GameObject m_FriendButton;
	
	//カメラの移動を行うフラグ
	private bool m_MoveCameraFlag = false;

	//カメラの移動の経過時間
	private float m_MoveCameraDeltaTime = 0.0f;	
	
	/// <summary>
	/// Per-move speed factor copied from the caller in SetMoveCameraWithCoefficient and read each
	/// frame by Update.
	/// </summary>
	private float m_Coefficient;

	/// <summary>
	/// Snapshot of the move taken when it is requested; MoveCamera interpolates between the From
	/// and To values using progress from 0 to 1.
	/// </summary>
	private Vector3 m_GameCameraNowPosition;
	private Vector3 m_GameCameraFromPosition;
	private Vector3 m_GameCameraToPosition;
	private float m_GameCameraFromSize;
	private float m_GameCameraToSize;

	private GameObject m_TargetArrowPrefab;

	// ショップのチュートリアル用のボタン
	private GameObject m_RecommendButton;
	/// <summary>
	/// Cached the first time GetConnectButton finds it inside the friend-island dialog.
	/// </summary>
	private GameObject m_ConnectButton;
	private GameObject m_FavoriteButton;
	private GameObject m_FireworksIcon;
	private GameObject m_FireworksBuyButton;

	private bool m_VisitorRunningFlag;
	private bool m_MoveToVisiterSetPointFlag;
	
	/// <summary>
	/// Filled once in _TutorialStart and shrunk by QuitTutorialLine. Every query and notification
	/// iterates this list, so a removed line stops receiving events and no longer counts toward the
	/// end checks.
	/// </summary>
	private List<TutorialLine> m_tutorialLines = new List<TutorialLine>();	// チュートリアルの流れを管理する

	/// <summary>
	/// Assigned in Awake. Most static helpers return early while it is null, and IsTutorialEnd
	/// returns true in that case.
	/// </summary>
	public static TutorialController sInstance = null;
	
	/// <summary>
	/// Returns true only when every remaining line reports ended, and also when the list is empty.
	/// It reads sInstance without a guard, so it needs Awake to have run.
	/// </summary>
	public static bool IsEnded() {
		foreach( var line in sInstance.m_tutorialLines ) {
			if( !line.IsEnded() ) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Hides the message paper until SetDialog shows it. Only the children named in the ignores
	/// array keep their active state.
	/// </summary>
	void Awake()
	{
		// Set first so that the static helpers, and other objects reaching this controller during
		// their own Start, find it.
		sInstance = this;
		m_BgPaper.gameObject.SetActive( false );

		// Example: a child named "CommentText" is left as it is, while a child with any other name
		// is deactivated.
		string[] ignores = {"TitleBg", "CommentText"};

		foreach( Transform child in m_BgPaper.gameObject.transform ) {
			GameObject obj = child.gameObject;
			
			string name = obj.name;
			// Array.IndexOf returns -1 when the name is not in the array.
			if (Array.IndexOf(ignores, name) == -1) {
				obj.SetActive(false);
			}
		}
		
		// 単体でデバッグ起動した時に自動的にデバッグメニューが出るように
		if( Property.debugMenu ) {
			// Adds the component only when the debug-menu property is on.
			gameObject.AddComponent<DebugMenu>();
		}
	}
	
	// Use this for initialization
	void Start()
	{
		// Runs after Awake, so sInstance and the paper setup already exist before any line starts.
		_TutorialStart();
	}

	// 各チュートリアルの開始判定
	private void _TutorialStart()
	{
		// Every TutorialLine on this GameObject, in component order.
		m_tutorialLines.AddRange(GetComponents<TutorialLine>());	// 自分にアタッチされているチュートリアルを読み込む
		bool do_shop_teach = false;
		// Iterates a copy so that a line removing itself through QuitTutorialLine during
		// TutorialStart does not change the list being enumerated, which would throw.
		var copy = new List<TutorialLine>(m_tutorialLines);
		foreach( var line in copy ) {
			// On a friend's island only lines flagged IsEnableInFriendIsland are started; the
			// others stay in the list without TutorialStart being called.
			if( FriendIslandController.In() ) {
				if( line.IsEnableInFriendIsland ) {
					// The non-short-circuit |= still calls TutorialStart on every line, and the
					// flag becomes true if any single line returns true.
					do_shop_teach |= line.TutorialStart(this);
				}
			}
			else {
				do_shop_teach |= line.TutorialStart(this);
			}
		}

		// Example: if no line reported shop teaching and the level is 2, the shop button is hidden
		// and ButtonFlag1 is set; at level 3 the button is left as it is.
		if( !do_shop_teach && PlayerController.GetLevel() <= 2 ) {
			ButtonFlag1 = true;		// バナー類の解放が、先にレベルアップしてから来たときのフォロー
			m_ShopButton.SetActive( false );
		}
		
		// IsTutorialEnd combines all lines with AND, so the order-line button stays hidden unless
		// every line reports UnlockOrderFormButton as ended.
		if( !IsTutorialEnd("UnlockOrderFormButton") ) {
			ButtonFlag2 = true;
			m_OrderLineButton.SetActive( false );
		}
		
		bool is_end_island = IsTutorialEnd("InputIslandName");		// コレ終わらないと船から降りられない(そのコントローラが争わないだけで、船から降りている間もチュートリアルは動く)
		// The ship is enabled only when every line has finished InputIslandName.
		Singleton<ShipController>.I.SetEnableShip( is_end_island );	// チュートリアルが終わったら船を有効化
	}

	/// <summary>
	/// Advances a pending camera move, lets a tap cancel it, and each frame recomputes whether the
	/// arrow on the shop button may show: it is hidden while any dialog or the facility popup is
	/// open.
	/// </summary>
	void Update()
	{
		//カメラ移動イベントが発生している場合
		if( m_MoveCameraFlag )
		{
			// Example: with coefficient 1 at 60 frames per second, each frame adds about 0.0167,
			// so the move finishes after roughly 60 frames.
			m_MoveCameraDeltaTime += UnityEngine.Time.deltaTime * m_Coefficient;
			
			//m_MoveCameraDeltaTimeがoverっていた時は、強制的に=1にする
			if( m_MoveCameraDeltaTime >= 1.0f ) 
			{
				// Clamping makes the last Lerp land exactly on the target and lets the exact
				// equality test below succeed.
				m_MoveCameraDeltaTime=1.0f;
			}
			
			MoveCamera();
			
			// Exact comparison is reliable here because the clamp assigned the literal 1.0.
			if( m_MoveCameraDeltaTime==1.0f ) //カメラ移動終了
			{
				m_MoveCameraFlag=false;
				m_MoveCameraDeltaTime=0.0f;
			}
			
			//カメラ移動途中にタップをすると、ゲッターがtrueを返し、カメラ移動処理が終わる
			//ユーザーはカメラ移動をキャンセルする事ができます
			if( TouchController.m_TouchableFlag && TouchController.GetTouchingFlag() )
			{					
				// A cancelled move stops where it is; the camera is not snapped to the target.
				m_MoveCameraFlag=false;
				m_MoveCameraDeltaTime=0.0f;
			}
		}

		// ショップボタンに重なった方のスピーチコントローラを有効にするフラグの設定
		TutorialArrowObject.ShowOnShopButton = !( Singleton<DialogManager>.I.IsShowingDialog() || UIController.sInstance.m_FacilityPopUp.activeSelf );
	}
	
	//カメラを移動する
	private void MoveCamera()
	{
		// Each frame interpolates position and orthographic size from the snapshot taken by
		// SetMoveCameraWithCoefficient.
		TouchController.sInstance.m_GameCamera.transform.position = Vector3.Lerp( m_GameCameraFromPosition, m_GameCameraToPosition, m_MoveCameraDeltaTime );
		TouchController.sInstance.m_GameCamera.orthographicSize = Mathf.Lerp( m_GameCameraFromSize, m_GameCameraToSize, m_MoveCameraDeltaTime );
		// Keeps the touch-assist camera's size equal to the game camera's so that the two cameras'
		// views stay the same size.
		TouchController.sInstance.m_TouchAssistCamera.orthographicSize = TouchController.sInstance.m_GameCamera.orthographicSize;
	}
	
	//どこのボタンからボタンを押された呼ばれる
	public void ButtonReleased( ButtonManager iButton )
	{
		// Only "CloseButton" is handled; any other button name does nothing.
		switch( iButton.name )
		{
		case "CloseButton": // チュートリアルのダイアログ閉じるボタン
			// DialogBase.Closing()を利用すると、DialogBase.OnClosed()が発火してしまい、修行僧とチュートリアル失敗する。
			DialogBase db=m_BgPaper.GetComponent<DialogBase>();
			if( db != null ) {
				// Plays only the animation, with no completion callback.
				db.PlayCloseAnimation( m_CloseAnimation, null );
			}
			m_BgBlack.SetCloseAnima();
			// チュートリアルのダイアログ閉じるを通知
			foreach( var line in m_tutorialLines ) {
				// Unlike the static notifiers, this passes the close event to each current
				// tutorial whatever its state.
				TutorialBase tutorial = line.CurrentTutorial;
				if( tutorial != null ) {
					tutorial.OnCloseButtonOnPanel();
				}
			}
			break;
		}
	}

	public void ActiveShopButton()
	{
		m_ShopButton.SetActive( true );
	}
	public bool IsActivedShopButton()
	{
		// activeSelf reflects only this object's own flag, not whether its parents are active.
		return m_ShopButton.activeSelf;
	}
	
	public void ActiveOrderLineButton()
	{
		m_OrderLineButton.SetActive( true );
	}

	//この関数を使うときは、最初にタップ可能な状態なのかチェックを入れる事。
	public void SetMoveCamera( Vector3 position, float cameraSize = -1 )
	{
		// Closes all popups first, then moves at the default speed.
		UIController.AllPopUpClose();
		SetMoveCameraWithCoefficient( position, m_DefCoefficient, cameraSize );
	}

	//補正値つきで、カメラを移動する
	public void SetMoveCameraWithCoefficient( Vector3 position, float coefficient, float cameraSize = -1 )
	{
		// Snapshots the current camera so that the move starts from wherever the camera is now; a
		// call during a running move restarts from the current position.
		Camera gameCam = TouchController.sInstance.m_GameCamera;
		
		//カメラの位置を更新する
		m_GameCameraNowPosition = gameCam.transform.position;
		//SetMoveCameraWithCoefficientの呼び出し元の、現在のカメラの位置を代入
		m_GameCameraFromPosition=m_GameCameraNowPosition;
		
		//座標のｚ値は、方向のx、y値が変わると、どこにいるかわからなくなるので現在のcamera_nowpositionのｚ値と同じにする
		position.z=m_GameCameraNowPosition.z;
		//現在の orthographicSize を保持する
		m_GameCameraFromSize = m_GameCameraToSize = gameCam.orthographicSize;
		// Example: cameraSize -1 leaves the target size equal to the current size, so only the
		// position changes.
		if( cameraSize > 0 ) { m_GameCameraToSize = cameraSize; }
		//移動先の位置
		m_GameCameraToPosition=position;
		
		//補正値を登録しておく
		m_Coefficient=coefficient;

		//カメラ移動フラグをオンにする
		m_MoveCameraFlag=true;
	}

	//スピーチを表示する
	public void SetSpeech(GameObject prefab,SpeechCallBack callback,string SpeechId,float delay=0,string key0="",string key1="",string key2="")
	{
		
		//初期位置をどこにするか
		Vector3 cam_pos = transform.localPosition;
		
		GameObject speech_obj=(GameObject)Instantiate(prefab);
		// Placed at this controller's local position with z reduced by one, with no parent
		// assigned after instantiation.
		speech_obj.transform.localPosition = new Vector3(cam_pos.x, cam_pos.y, cam_pos.z-1.0f);
		
		// The prefab must carry a SpeechManager; GetComponent returns null otherwise and the call
		// throws.
		speech_obj.GetComponent<SpeechManager>().SetParam(callback, SpeechId, m_UICamera, delay, key0, key1, key2);
	}

	public void DeactiveGhostHand()
	{
		m_TutoGhostHandParent.gameObject.SetActive(false);
		m_TutoGhostHand.gameObject.SetActive(false);
	}

	public void ActiveGhostHand(Vector3 pos, string animation_name)
	{
		// The position is set before activation, so the hand appears directly at the target.
		m_TutoGhostHandParent.transform.position = pos;
		
		m_TutoGhostHandParent.gameObject.SetActive(true);
		m_TutoGhostHand.gameObject.SetActive(true);
		// Plays the named clip on the sprite's legacy Animation component.
		m_TutoGhostHand.animation.Play( animation_name );
	}

	/*--------------------------------------

dialog
------------------*/
	//チュートリアルの説明を行う、テキストダイアログを表示する
	public void SetDialog( string title, string text )
	{
		// Text is set through TextMeshHelper.SetTextByKeyString on both labels while the paper is
		// active.
		m_BgBlack.SetOpenAnima();
		m_BgPaper.gameObject.SetActive( true );
		m_TutoDialogTitle.SetTextByKeyString( title, true, string.Empty );
		m_TutoDialogComment.SetTextByKeyString( text, true, string.Empty );
		
		// ダイアログ表示の音を鳴らす
		DialogBase db=m_BgPaper.GetComponent<DialogBase>();
		if( db != null )
		{
			// The DialogBase is passed as the second argument of its own PlayOpenAnimation.
			db.PlayOpenAnimation( m_OpenAnimation, db );
		}
	}

	//チュートリアルの説明パネル閉じるボタンの表示
	public static void ActiveCloseButton()
	{
		// Silently does nothing when no controller exists.
		if( sInstance == null ) {return;}
		GameObject cb=sInstance.m_CloseButton.gameObject;
		cb.SetActive(true);
		cb.animation.Play("NextBtnAnimation");
	}

#region チュートリアルデータにアクセス
	/// <summary>
	/// With no controller everything counts as ended.
	/// </summary>
	public static bool IsTutorialEnd( string tutorialName )
	{
		if( sInstance == null ) {return true;}
		bool end = true;
		foreach( var line in sInstance.m_tutorialLines ) {
			// Combined with AND, so with two lines the result is false as soon as one of them
			// reports the named tutorial unfinished.
			end &= line.IsTutorialEnd( tutorialName );
		}
		return end;
	}
#endregion
	public static void QuitTutorialLine( TutorialLine line )
	{
		if( sInstance == null ) {return;}
		// After removal the line gets no further notifications and no longer affects IsEnded or
		// IsTutorialEnd.
		sInstance.m_tutorialLines.Remove( line );
	}

#region チュートリアルに通知
	// ショップを開いた
	public static void OnOpenShopDialog()
	{
		// Every notifier below follows the same pattern: it does nothing without a controller and
		// otherwise forwards to each line's CurrentTutorial if that tutorial exists and is
		// RUNNING.
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			// Tutorials that are not RUNNING never see the event, so it is not queued or replayed
			// later.
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnOpenShopDialog();
			}
		}
	}
	
	// ショップを閉じた
	public static void OnCloseShopDialog()
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnCloseShopDialog();
			}
		}
	}

	// 指定のタイプタブを開いた
	public static void OnOpenShopTab( ShopType type )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnOpenShopTab( type );
			}
		}
	}
	
	// ショップ内のボタンが押された時
	public static void OnShopButtonReleased( string buttonName, string name, bool purchase )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnShopButtonReleased( buttonName, name, purchase );
			}
		}
	}

	// オブジェクトの移動モードのキャンセルが押された
	public static void OnAssistButtonCancel( ObjectManager target )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnAssistButtonCancel( target );
			}
		}
	}
	
	// オブジェクト移動モードの了承が押された
	public static void OnAssistButtonDecide( ObjectManager target )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnAssistButtonDecide( target );
			}
		}
	}

	// レベルが上がった
	public static void OnLevelUp()
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			// Level-up goes to the TutorialLine itself, regardless of which tutorial is current or
			// its state.
			line.OnLevelUp();	// こっちはチュートリアルだけじゃなく、ラインの方へ送ります
		}
	}
	
	// バナーオープン演出が終わった
	public static void OnFinishBGOpen()
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnFinishBGOpen();
			}
		}
	}
	
	// 収穫した
	public static void OnHarvest( FieldManager field )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnHarvest( field );
			}
		}
	}

	// 畑をタップした
	public static void OnTapField( FieldManager field )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnTapField( field );
			}
		}
	}
	
	// ポップアップを開いた
	public static void OnPopUpOpen( Tutorial.PopupType type, string name )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnPopUpOpen( type, name );
			}
		}
	}
	
	// ポップアップを閉じた
	public static void OnPopUpClose( Tutorial.PopupType type )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnPopUpClose( type );
			}
		}
	}
	
	// 畑仕事(種を蒔いた)
	public static void OnSeed( FieldManager field, ItemList item )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnSeed( field, item );
			}
		}
	}

	// アイテム名を選択
	public static void OnTapPopupItem( string name )	
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnTapPopupItem( name );
			}
		}
	}
	
	// 露店ボタンが押された
	public static void OnOpenPlayerShop()
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnOpenPlayerShop();
			}
		}
	}
	
	// 露店ボタンが押される前になんかしたい時にメソッド追加して呼んでください
	public static void OnPreOpenPlayerShop()
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnPreOpenPlayerShop();
			}
		}
	}
	
	// 依頼を受けるキャラをタップした
	public static void OnTapOrderChara()
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnTapOrderChara();
			}
		}
	}

	// 依頼を達成した
	public static void OnClearOrder( OrderShopCharaManager orderCat )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnClearOrder( orderCat );
			}
		}
	}

	// 依頼を取りやめた
	public static void OnCancelOrder( OrderShopCharaManager orderCat )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnCancelOrder( orderCat );
			}
		}
	}

	// 依頼ダイヤログを閉じた
	public static void OnCloseShopOrderDialog()
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnCloseShopOrderDialog();
			}
		}
	}
	
	// 動物が大人になった
	public static void OnGrowth( AnimalManager animal )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnGrowth( animal );
			}
		}
	}
	
	// 木が大人になった
	public static void OnGrowth( TreeManager tree )
	{
		// Overload of OnGrowth chosen by argument type: a TreeManager routes to the tree variant
		// on the tutorial.
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnGrowth( tree );
			}
		}
	}
	
	// 動物の餌やり
	public static void OnFeed( AnimalManager animal )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnFeed( animal );
			}
		}
	}
	
	// 生物の完成
	public static void OnCompletionItem( ItemList item )
	{
		if (sInstance == null) { return; }
		foreach (var line in sInstance.m_tutorialLines) {
			TutorialBase tutorial = line.CurrentTutorial;
			if (tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING) {
				tutorial.OnCompletionItem(item);
			}
		}
	}
	
	// 建物の完成
	public static void OnBuildCompletion( Tutorial.BuildingType type )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnBuildCompletion( type );
			}
		}
	}
	
	// ボタンを押した
	public static void OnTapButton( Tutorial.ButtonType type )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnTapButton( type );
			}
		}
	}

	// 依頼受け付け画面を開き終え、ユーザの入力受付を始めた
	public static void OnOrderShopFinishOpen( OrderShopCharaManager cat )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnOrderShopFinishOpen(cat);
			}
		}
	}
	// 果物を切った
	public static void OnFruitCut( ItemList item )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnFruitCut(item);
			}
		}
	}
	
	// 果樹の成長開始
	public static void OnTreeGrowStart( TreeManager tree )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnTreeGrowStart( tree );
			}
		}
	}

	// 拡張地をタップ
	public static void OnTapExtendField( ExtendFieldManager extend )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnTapExtendField( extend );
			}
		}
	}
	
	// アイテムを取得
	public static void OnGetItem( ItemList itemType, int count )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnGetItem( itemType, count );
			}
		}
	}
	
	// 猫を訪ねた(アクティブダイアログ)
	public static void OnGoCat( string type )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnGoCat( type );
			}
		}
	}

	// ダイアログ演出完了
	public static void OnFinishOpenDialog( string name )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnFinishOpenDialog( name );
			}
		}
	}
	
	// 猫小屋で新しい猫を購入した
	public static void OnPurchaseNewCat( Character chara )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnPurchaseNewCat( chara );
			}
		}
	}

	// 新しいオブジェクトを購入した
	public static void OnPurchaseObject( ObjectManager obj )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnPurchaseObject( obj );
			}
		}
	}

	// ルビーで OK が押された
	public static void OnPushOkRubyDialog()
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnPushOkRubyDialog();
			}
		}
	}
	
	// エフェクト(MonoBehaviour)開始
	public static void OnStartEffect()
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnStartEffect();
			}
		}
	}
	// エフェクト(MonoBehaviour)終了
	public static void OnStopEffect()
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnStopEffect();
			}
		}
	}
	
	// オブジェクトの移動アシストを開いたら呼ばれます
	public static void OnOpenObjectMoveAssist( GameObject obj )
	{
		if( sInstance == null ) {return;}
		foreach( var line in sInstance.m_tutorialLines ) {
			TutorialBase tutorial = line.CurrentTutorial;
			if( tutorial != null && tutorial.CurrentState == TutorialBase.State.RUNNING ) {
				tutorial.OnOpenObjectMoveAssist( obj );
			}
		}
	}
	#endregion

	public static void CatByebye()
	{
		// Only delegates to TutorialSaveManager; no line is notified.
		TutorialSaveManager.SetCatByebye();
	}
	public static bool PlayingOrderTutorial() {
		// Returns false right away when both order tutorials have ended on every line.
		if(	IsTutorialEnd("Order")
			&& IsTutorialEnd("ExtendsOrder")
			) {return false;}
		// The first line whose current tutorial is Tutorial_Order or Tutorial_ExtendsOrder
		// decides; lines with neither are skipped.
		foreach( var line in sInstance.m_tutorialLines ) {
			Tutorial_Order order = line.CurrentTutorial as Tutorial_Order;
			// Example: a Tutorial_Order at Progress 8 gives true, at 9 false; a
			// Tutorial_ExtendsOrder gives true only at Progress 1.
			if( order != null ) {return order.Progress <= 8;}
			Tutorial_ExtendsOrder eOrder = line.CurrentTutorial as Tutorial_ExtendsOrder;
			if( eOrder != null ) {return eOrder.Progress == 1;}
		}
		return false;
	}

	/// <summary>
	/// Returns the first line's current tutorial that is of type T, whatever its state, or null
	/// when no controller or no match exists.
	/// </summary>
	public static T GetTutorial<T>() where T : class
	{
		if( sInstance == null ) {return null;}
		foreach( var line in sInstance.m_tutorialLines ) {
			T ret = line.CurrentTutorial as T;
			if( ret != null ) { return ret; }
		}
		return null;
	}
	
	// チュートリアル中に表示される猫たち
	public GameObject m_VisitorCat;
	public GameObject m_SpeechCat;
	public GameObject m_SpeechNoBgCat;
	public GameObject m_SpeechAkindoCat;
	public GameObject m_SpeechVisitorCat;
	public GameObject m_SpeechSailorCat;
	public GameObject m_SpeechSailorCatNoImg;
	public GameObject m_SpeechFunassyi;

	// 依頼のアニメーション
	public GameObject m_animeCutPrefab;
	public GameObject m_animeSeedPrefab;
	public GameObject m_animeSeed2Prefab;
	public GameObject m_animeFeedstuffPrefab;
	public GameObject m_animeBeekeepingPrefab;
	public GameObject m_animeOrderPrefab;
	public GameObject m_animeBananaPrefab;

	// 追加依頼のアニメーション
	public GameObject m_animeAddDecoPartsPrefab;
	public GameObject m_animeHowToFishingPrefab;
	public GameObject m_animeFightFishPrefab;
	public GameObject m_animeEquipRodPrefab;
	public GameObject m_animeHowToGoddessPrefab;
	public GameObject m_animeMeteorite;
	public GameObject m_animeHowToButterflyPrefab;
	
	// 再建築モードのアニメーション
	public GameObject m_twiceCropPrefab;
	public GameObject m_feedstuff2Prefab;
	public GameObject m_bee2Prefab;
	public GameObject m_bakeryPrefab;
	public GameObject m_orderFormPrefab;

	// 再建築モードとかで出てくる、宣伝用花火
	public GameObject m_FireworksPrefab;
	public GameObject m_FlowerBedPrefab;

	// .enableInspector を有効にすると
	// 普通に編集できないので、コード上から差し替える仕組みを作りました
	public Material m_HanabiTutorialMaterial;
	public Material m_QueTutorialMaterial;
	public Material m_HachimtsuKanseiMaterial;
	public Material m_KakouMaterial;
	public Material m_TamagoKanseiMaterial;
	public Material m_Tutorial_RodStatus1Material;
	public Material m_Tutorial_RodStatus2Material;
	/// <summary>
	/// Assigns a texture loaded from Resources to the matching shared material; any other key
	/// changes nothing.
	/// </summary>
	public void UpdateResource(string str) {
		if (str == "Feedstuff") {
			// Changing mainTexture on a material asset affects every renderer that uses that
			// material.
			m_TamagoKanseiMaterial.mainTexture = Resources.Load<Texture>("Tutorial/Tutorial_tamagoKansei");
		}
		if (str == "Bee") {
			m_HachimtsuKanseiMaterial.mainTexture = Resources.Load<Texture>("Tutorial/Tutorial_hachimtsuKansei");
		}

		if (str == "CreateBread") {
			m_KakouMaterial.mainTexture = Resources.Load<Texture>("Tutorial/Tutorial_kakou");
		}
		if (str == "OrderForm") {
			m_QueTutorialMaterial.mainTexture = Resources.Load<Texture>("Tutorial/queTutorial");
		}
		if (str == "SuggestDecoration") {
			m_HanabiTutorialMaterial.mainTexture = Resources.Load<Texture>("Tutorial/HanabiTutorial");
		}
	}
	
	public bool UnlockedOpenPlayerShop = false;

	//--------------------------------------------
	//ボタン非表示フラグ群
	public static bool ButtonFlag1 = false;
	/// <summary>
	/// Set to true in _TutorialStart when the matching button is hidden; this class only ever sets
	/// them to true.
	/// </summary>
	public static bool ButtonFlag2 = false;

	//------------------------------------------------
	// ショップのチュートリアル用のボタンを取得する
	public GameObject GetRecommendButton()
	{
		// Looks the button up lazily and caches it. If the dialog is not found, null is returned
		// and the lookup repeats on the next call.
		if( m_RecommendButton == null ) {
			GameObject obj = UIController._GetDialog( "DialogMoveFriendIsland" );
			if( obj != null ) {
				// Found by its path under the dialog's transform; Transform.Find returns null when
				// that path does not exist.
				m_RecommendButton = obj.transform.Find( "CenterTopAnchor/Title/Buttons/RecommendButton" ).gameObject;
			}
		}
		return m_RecommendButton;
	}
	public GameObject GetConnectButton()
	{
		if( m_ConnectButton == null ) {
			GameObject obj = UIController._GetDialog( "DialogMoveFriendIsland" );
			if( obj != null ) {
				m_ConnectButton = obj.transform.Find( "LeftBottomAnchor/ConnectButton" ).gameObject;
			}
		}
		return m_ConnectButton;
	}
	
	//------------------------------------------------
	// 各チュートリアルで共通して利用する変数・定数
	//------------------------------------------------
	// アイテムの攻撃値
	private static Dictionary<string,int> atk;
}
