/*
 * Singleton component that keeps a ship hidden, anchored, or playing one of two opening
 * animations, and reacts when the player presses it. Update works out the state from which named
 * animation is playing: while not hidden, "ShipEnterPort" gives ENTER_PORT, "ShipStartVoyage"
 * gives START_VOYAGE, and neither gives ANCHORAGE with the position snapped back. StartEnterPort
 * and StartVoyage store callbacks that the public OnFinishEnterPort, OnReachRelayPointVoyage and
 * OnFinishStartVoyage methods each call once and then clear. A static dictionary of keyed
 * callbacks, rebuilt in Awake, is run on each press while anchored, and a ping-pong iTween makes
 * the child ship bob.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 船を制御する
/// </summary>
public class ShipController : Singleton<ShipController>
{
	/// <summary>
	/// ステータス
	/// </summary>
	private enum ShipState
	{
		/// <summary>
		/// 非表示
		/// </summary>
		HIDE,
		/// <summary>
		/// 投錨中
		/// </summary>
		ANCHORAGE,
		/// <summary>
		/// 入港オープニング中
		/// </summary>
		ENTER_PORT,
		/// <summary>
		/// 航海開始オープニング中
		/// </summary>
		START_VOYAGE
	}

	/// <summary>
	/// プッシュ時に実行する処理用のdelegate
	/// </summary>
	public delegate void OnPushShipCallback();

	/// <summary> プッシュ時に呼ぶ情報 </summary>
	private static Dictionary<string, OnPushShipCallback> sm_OnPushShips;

	/// <summary>
	/// 船のオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_ShipObject;

	/// <summary>
	/// 船の上の猫
	/// </summary>
	[SerializeField]
	private SailorCatLoopAnimation m_SailorCat;

	/// <summary>
	/// 航海時にカメラが追い掛けるアンカー
	/// </summary>
	[SerializeField]
	private Transform m_CameraAnchor;

	/// <summary>
	/// 非表示位置
	/// </summary>
	private Vector3 HIDE_POSITION = new Vector3(-4f, -44f, -30f);

	/// <summary>
	/// 投錨位置
	/// </summary>
	private Vector3 ANCHORAGE_POSITION = new Vector3(-43f, -19f, -30f);

	/// <summary>
	/// アニメーション名
	/// </summary>
	private string[] AnimationName = new string[]
	{
		string.Empty,
		string.Empty,
		"ShipEnterPort",
		"ShipStartVoyage"
	};

	/// <summary>
	/// 船の動き
	/// </summary>
	[SerializeField]
	private Vector3[] WaveMotion = new Vector3[]
	{
		new Vector3(0f, -0.25f, 0f),
		new Vector3(0f, -0.5f, 0f)
	};

	/// <summary> キャッシュ用_自分 </summary>
	private Transform m_CachedTrans;

	/// <summary> キャッシュ用_船アセット </summary>
	private Transform m_ShipCachedTrans;

	/// <summary> 現在の状態 </summary>
	private ShipState m_CurrentState;

	/// <summary> オープニング完了時に実行する処理 </summary>
	private System.Action m_OnFinishEnterPort;

	/// <summary> 航海オープニングで中継地点に到達したら実行する処理 </summary>
	private System.Action m_OnReachRelayPointVoyage;

	/// <summary> オープニング完了時に実行する処理 </summary>
	private System.Action m_OnFinishVoyage;

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize()
	{
		// 何もしない
	}

	/// <summary>
	/// オブジェクトの初期化
	/// </summary>
	private void Awake()
	{
		// 初期位置へ待機状態で移動
		this.transform.localPosition = this.HIDE_POSITION;

		// キャッシュ
		this.m_CachedTrans = this.transform;
		// Cached for _Bobbing, which moves only the child ship object and not this transform.
		this.m_ShipCachedTrans = this.m_ShipObject.transform;

		// The static dictionary is rebuilt on each Awake, so any registration made before this
		// instance's Awake is lost.
		sm_OnPushShips = new Dictionary<string, OnPushShipCallback>();
		sm_OnPushShips.Clear();
	}

	/// <summary>
	/// スタート
	/// </summary>
	private void Start()
	{
		// Bobbing starts whatever the state is and loops for as long as the object exists.
		this.StartBobbing();

		// The ship is anchored only when FriendIslandController.In() is true; otherwise it stays
		// hidden.
		this.SetEnableShip(FriendIslandController.In());
	}

	/// <summary>
	/// 自動更新
	/// </summary>
	private void Update()
	{
		// HIDE is not handled, so a hidden ship stays where it is; any other state falls back to
		// ANCHORAGE, with the position reset each frame, once neither opening animation is
		// playing.
		switch (this.m_CurrentState)
		{
		case ShipController.ShipState.ANCHORAGE:
		case ShipController.ShipState.ENTER_PORT:
		case ShipController.ShipState.START_VOYAGE:
			// Indexes 2 and 3 of AnimationName line up with the ENTER_PORT and START_VOYAGE enum
			// values.
			if (this.animation.IsPlaying(this.AnimationName[2]))
			{// オープニング(入港)
				this.m_CurrentState = ShipController.ShipState.ENTER_PORT;
			}
			else if (this.animation.IsPlaying(this.AnimationName[3]))
			{// オープニング(航海開始)
				this.m_CurrentState = ShipController.ShipState.START_VOYAGE;
			}
			else
			{// アニメーションが再生されていない場合は投錨中とみなす
				this.m_CurrentState = ShipController.ShipState.ANCHORAGE;
				this.m_CachedTrans.localPosition = this.ANCHORAGE_POSITION;
			}
			break;
		}
	}

	/// <summary>
	/// プッシュ時に呼ぶ情報を登録
	/// </summary>
	/// <param name="key"> 登録キー </param>
	/// <param name="callback"> 呼び出す情報 </param>
	public static void RegisterOnPushShip(string key, OnPushShipCallback callback)
	{
		// Dictionary.Add throws ArgumentException if the key is already registered.
		sm_OnPushShips.Add(key, callback);
	}

	/// <summary>
	/// プッシュ時に呼ぶ情報を破棄
	/// </summary>
	/// <param name="key"> 破棄キー </param>
	public static void UnregisterOnPushShip(string key)
	{
		// Removing a key that is not present returns false and does not throw.
		sm_OnPushShips.Remove(key);
	}

	/// <summary>
	/// 船を有効にする
	/// </summary>
	public void SetEnableShip(bool isEnable)
	{
		if (isEnable)
		{// 有効
			this.m_CurrentState = ShipController.ShipState.ANCHORAGE;
			this.m_CachedTrans.localPosition = this.ANCHORAGE_POSITION;

			this.m_SailorCat.StartWaitFront();
		}
		else
		{// 無効
			// Disabling does not move the ship; the hidden position comes only from Awake.
			this.m_CurrentState = ShipController.ShipState.HIDE;

			this.m_SailorCat.StartStayBack();
		}
	}

	/// <summary>
	/// 航海開始
	/// </summary>
	public void StartVoyage(System.Action onReachRelayPoint, System.Action onFinish)
	{
		// Ignored unless anchored, so stored callbacks are not replaced while an animation is
		// running.
		if (this.m_CurrentState == ShipController.ShipState.ANCHORAGE)
		{
			FishingController.AbortFishing();

			this.m_CurrentState = ShipController.ShipState.START_VOYAGE;
			this.m_OnReachRelayPointVoyage = onReachRelayPoint;
			this.m_OnFinishVoyage = onFinish;

			this.animation.Play(this.AnimationName[3]);

			this.m_SailorCat.StartGladBackLoop();
		}
	}

	/// <summary>
	/// 航海オープニングで中継地点に到達した時に実行する
	/// </summary>
	public void OnReachRelayPointVoyage()
	{
		// 通知
		if (this.m_OnReachRelayPointVoyage != null)
		{
			// Cleared after the call, so a repeated event does not notify the caller again.
			this.m_OnReachRelayPointVoyage();
			this.m_OnReachRelayPointVoyage = null;
		}
	}

	/// <summary>
	/// 航海開始オープニング終了
	/// </summary>
	public void OnFinishStartVoyage()
	{
		// 通知
		if (this.m_OnFinishVoyage != null)
		{
			this.m_OnFinishVoyage();
			this.m_OnFinishVoyage = null;
		}

		this.m_SailorCat.StartWaitFront();
	}

	/// <summary>
	/// 入港
	/// </summary>
	public void StartEnterPort(System.Action onFinish)
	{
		// Entering port is only allowed from HIDE.
		if (this.m_CurrentState == ShipController.ShipState.HIDE)
		{
			this.m_CurrentState = ShipController.ShipState.ENTER_PORT;
			this.m_OnFinishEnterPort = onFinish;

			this.animation.Play(this.AnimationName[2]);

			this.m_SailorCat.StartGladBack();
		}
	}

	/// <summary>
	/// 入港オープニング終了
	/// </summary>
	public void OnFinishEnterPort()
	{
		// 通知
		if (this.m_OnFinishEnterPort != null)
		{
			this.m_OnFinishEnterPort();
			this.m_OnFinishEnterPort = null;
		}

		this.m_SailorCat.StartWaitFront();
	}

	/// <summary>
	/// 船がプッシュされた
	/// </summary>
	public void OnPushShip()
	{
		// Presses are ignored unless anchored, and that includes the registered callbacks.
		if (this.m_CurrentState == ShipController.ShipState.ANCHORAGE)
		{

			bool inFriendIsland = FriendIslandController.In();
			Tutorial_InputIslandName tutorial_InputIslandName = null;
			// At home with island registration not finished: if no island-name tutorial exists,
			// registration is marked finished and saved; otherwise the tutorial is kept and
			// resumed below.
			if (!inFriendIsland && !FriendIslandController.HasRegisterFinished)
			{
				tutorial_InputIslandName = TutorialController.GetTutorial<Tutorial_InputIslandName>();
				if (tutorial_InputIslandName == null)
				{
					FriendIslandController.HasRegisterFinished = true;

					// セーブ
					AutoSave.SaveWhenNextFrame();
				}
			}
			// On a friend's island this opens the move dialog directly; at home after registration
			// it plays the voyage opening first.
			if (FriendIslandController.HasRegisterFinished || inFriendIsland)
			{
				// 確認ダイアログを開く
				if (inFriendIsland)
				{
					Tutorial_InFriendIsland.OnTapShip();
					UIController.OpenDialog("DialogMoveFriendIsland", null);
				}
				else
				{
					MoveFriendIslandDialog.ClearRecommendIsland();
					// 航海オープニングを開始 ＆ 航海オープニングで中継地点に到達時に通知
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.EnterPort);
					TouchController.m_TouchableFlag = false;
					GameCamera.StartTrackingHighSpeed(this.m_CameraAnchor, new Vector2(0f, 0f));
					// The relay-point callback opens the dialog and turns touch input back on,
					// after it was turned off above; the finish callback stops camera tracking and
					// jumps the camera to the seaside.
					this.StartVoyage(() =>
					{
						UIController.OpenDialog("DialogMoveFriendIsland", null);
						TouchController.m_TouchableFlag = true;
					}, () =>
					{
						GameCamera.StopTracking();
						GameCamera.InstantMove(GameCamera.POSITION_SEASIDE);
					});
				}
			}
			else
			{
				// チュートリアルを再開
				tutorial_InputIslandName.ResumeInputIslandName();
			}

			// プッシュ時に呼ぶ情報をプッシュ
			List<OnPushShipCallback> onPushShipsList = new List<OnPushShipCallback>(sm_OnPushShips.Values);
			// Iterates over a copy of the values, so a callback can register or unregister keys
			// without breaking the loop.
			for (int i = 0; i < onPushShipsList.Count; i++)
			{
				onPushShipsList[i]();
			}
		}
	}

	/// <summary>
	/// Waits 0.25 s and then calls FriendIslandController.BackToHome(false).
	/// </summary>
	private IEnumerator _BackToMyIsland()
	{
		yield return new WaitForSeconds(0.25f);
		FriendIslandController.BackToHome(false);
	}

	/// <summary>
	/// ゆらゆら
	/// </summary>
	private void StartBobbing()
	{
		// Tweens a value from 0 to 1 over 1.5 s with quadratic ease-in, ping-ponging forever and
		// calling _Bobbing by name on each update.
		iTween.ValueTo(this.gameObject, iTween.Hash(
			  "from", 0f
			, "to", 1f
			, "time", 1.5f
			, "easetype", "easeInQuad"
			, "looptype", iTween.LoopType.pingPong
			, "onupdate", "_Bobbing"
		));
	}

	/// <summary>
	/// ゆらゆら
	/// </summary>
	private void _Bobbing(float value)
	{
		// Maps the tween value onto the two wave offsets; for example, 0.5 gives y = −0.375
		// between −0.25 and −0.5.
		this.m_ShipCachedTrans.localPosition = Vector3.Lerp(
			  this.WaveMotion[0]
			, this.WaveMotion[1]
			, value
		);
	}
}
