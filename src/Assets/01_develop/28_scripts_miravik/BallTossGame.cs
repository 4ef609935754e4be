/*
 * Runs one ball-toss booth. It admits up to two characters near its entry point and gives each a
 * RoutineParam holding turn-corrected path points and a ball color. Its own state follows
 * BallTossGameManager.I.m_State frame by frame. When the manager reaches GAMING, the booth creates
 * two child containers, one for scored balls and one for missed balls. The scored container's
 * child count is the score that the manager, BallTossGameBallCounter and BallTossGameTarget read.
 * Both containers are destroyed, with a clear particle, the next time the booth sits in
 * WAIT_READY, and sprite and ball colors come from color words in the GameObject's name.
 */
using UnityEngine;
using System.Collections.Generic;

/**
* COUNTDOWN:参加者全員が待機完了となり、ゲームが始まるまでのショートカウントダウン
* GAMING:ゲーム開始
*/
public class BallTossGame : DecopartsManager {

	/// <summary>
	/// Layer given to both ball containers and to every ball this class instantiates.
	/// </summary>
	private const int GAME_LAYER_ID = 8;

	/// <summary>
	/// Ball tint for each booth color; GetBallColor picks one of these by matching the GameObject
	/// name.
	/// </summary>
	[System.Serializable]
	public class Ball {
		public Color Red   = new Color32(230, 35, 35, 255);       //#E62323
		public Color White = new Color32(252, 246, 206, 255);     //#FCF6CE
		public Color Yellow = new Color32(254, 253, 245, 255);    //#FEFDF5
		public Color Blue = new Color32(80, 233, 255, 255);       //#50E9FF
	}
	[SerializeField]
	private Ball m_Ball = new Ball();

	/// <summary>
	/// Passed through RevisionTurn before every use, both in GetEntryPoints and in the distance
	/// check in IsUsable.
	/// </summary>
	[SerializeField]
	private Vector3 m_EntryPoint;		// マネージャから見たローカル座標

	[System.Serializable]
	public class GameParam {
		public float WaitEntryTime = 5f;
	}
	[SerializeField]
	private GameParam m_GameParam = new GameParam();

	[System.Serializable]
	public class DebugToggle {
		public bool ShowEntryPoint;
		public bool ShowThrowPoint;
		public bool ShowExitPoint;
	}
	[SerializeField]
	private DebugToggle m_DebugToggle;

	/// <summary>
	/// Throw points per side, in the same local space as m_EntryPoint; IsUsable hands out
	/// turn-corrected copies of them, while GetFailedPosition reads them as stored.
	/// </summary>
	[SerializeField]
	private List<Vector3> m_ThrowPointsL;
	[SerializeField]
	private List<Vector3> m_ThrowPointsR;
	[SerializeField]
	private List<Vector3> m_TurnPoint;
	[SerializeField]
	private Vector3 m_ExitPoint;

	[SerializeField]
	private exSprite m_BaseSprite;

	[SerializeField]
	private exSprite m_MaskSprite;

	private int m_PlayingBit;

	/// <summary>
	/// Number of characters currently admitted; IsUsable raises it and Finish lowers it. IsBusy is
	/// true at 1 or more and IsAllBusy at m_EnteringCountLimit, which is 2.
	/// </summary>
	public int m_EnteringCount = 0;

	private int m_EnteringCountLimit = 2;

	/// <summary>
	/// Per-booth state, advanced by Update from the manager's state and by OnCharacterReached,
	/// StartGame, EndGame and Finish; the manager, the counter and the target all read it.
	/// </summary>
	public BallTossGameState m_State = BallTossGameState.WAIT_READY;

	// パーティクル
	[SerializeField]
	private GameObject m_ClearParticle;

	[SerializeField]
	private TextMeshHelper m_Counter;

	private int m_GameCountIndex;

	/// <summary>
	/// Null until the booth enters GAMING, so every reader checks for null first; once it exists,
	/// its child count is the booth's score.
	/// </summary>
	public GameObject m_SuccessBallPool;
	public GameObject m_FailedBallPool;

	[SerializeField]
	private GameObject m_BallPrefab;

	public Transform m_BallTarget;

	public Vector3 m_HandOffsetPoint;

	public float m_BallSpeed;

	public Vector3 m_MaxBallHeight;
	
	[SerializeField]
	private Vector3 m_MinBallHeight;

	/// <summary>
	/// Per-character data handed to the character state through CreateParam; the lists are new
	/// copies, so changing them does not touch the booth's serialized lists.
	/// </summary>
	public class RoutineParam {
		public int characterIndex;
		public Vector3 entryPoint;
		public List<Vector3> throwPointsL;
		public List<Vector3> throwPointsR;
		public List<Vector3> turnPoints;
		public Vector3 exitPoint;
		public Color ballColor;
	}

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public override bool IsBusy() {
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy() {
		return m_EnteringCount >= m_EnteringCountLimit;
	}

	/// <summary>
	/// Every entry index gets the same answer, because the booth has one shared entry point and a
	/// count limit rather than per-point slots.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i) {
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	/// <summary>
	/// Tints the base and mask sprites from GameController.sInstance.BALLTOSSGAMECOLOR, using index
	/// 0 to 3 for WHITE, RED, YELLOW and BLUE. The checks are not exclusive, so a name with two
	/// color words gets the later one in this order, with BLUE last. A name with no color word
	/// keeps the sprites' own color.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		m_PlayingBit = 0;

		if (IsWhite()) {
			m_BaseSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[0];
			m_MaskSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[0];
		}
		if (IsRed()) {
			m_BaseSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[1];
			m_MaskSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[1];
		}
		if (IsYellow()) {
			m_BaseSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[2];
			m_MaskSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[2];
		}
		if (IsBlue()) {
			m_BaseSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[3];
			m_MaskSprite.color = GameController.sInstance.BALLTOSSGAMECOLOR[3];
		}
	}

	/// <summary>
	/// These checks run one after another within a single frame, so several steps can happen at
	/// once. For example, if the manager is already GAMING while the booth is in WAIT_READY, the
	/// booth passes through COUNTDOWN and creates its pools in the same Update.
	/// </summary>
	protected override void Update() {
		base.Update();

		if (m_State == BallTossGameState.NONE) {
			m_State = BallTossGameState.NOT_ENTRY;
		}

		// 参加者待機中
		if (m_State == BallTossGameState.NOT_ENTRY) {
		}

		// カウントダウン待機
		if (m_State == BallTossGameState.WAIT_READY) {
			// Containers from the last round are removed only here, so a finished round's score
			// stays visible through RESULTING and NOT_ENTRY until a new character arrives.
			if(m_SuccessBallPool != null) {
				ClearParticle();
				Destroy(m_SuccessBallPool);
				Destroy(m_FailedBallPool);
			}
			if (BallTossGameManager.I.m_State == BallTossGameManagerState.COUNTDOWN || BallTossGameManager.I.m_State == BallTossGameManagerState.GAMING) {
				m_State = BallTossGameState.COUNTDOWN;
			}
		}

		// ゲーム中
		if (m_State == BallTossGameState.COUNTDOWN &&
			BallTossGameManager.I.m_State == BallTossGameManagerState.GAMING) {
			// Both containers sit at the booth's origin with unit scale, so balls placed in them
			// use booth-local coordinates.
			m_SuccessBallPool = new GameObject();
			m_SuccessBallPool.gameObject.layer = GAME_LAYER_ID;

			m_SuccessBallPool.transform.name = "BallPool";
			m_SuccessBallPool.transform.parent = this.transform;
			m_SuccessBallPool.transform.localPosition = Vector3.zero;
			m_SuccessBallPool.transform.localScale = Vector3.one;
			m_SuccessBallPool.SetActive(true);
			// 表示専用の失敗ボール
			m_FailedBallPool = new GameObject();
			m_FailedBallPool.gameObject.layer = GAME_LAYER_ID;

			m_FailedBallPool.transform.name = "BallPoolFailed";
			m_FailedBallPool.transform.parent = this.transform;
			m_FailedBallPool.transform.localPosition = Vector3.zero;
			m_FailedBallPool.transform.localScale = Vector3.one;
			m_FailedBallPool.SetActive(true);

			m_State = BallTossGameState.GAMING;
		}

	 	// ゲーム終了
		if (m_State == BallTossGameState.GAMING && BallTossGameManager.I.m_State == BallTossGameManagerState.RESULTING)
		{
			m_State = BallTossGameState.RESULTING;
		}

		// 何人でも入れる状態になった時
		if (m_State == BallTossGameState.RESULTING && BallTossGameManager.I.m_State == BallTossGameManagerState.ACCEPTING_NEVER)
		{
			m_State = BallTossGameState.NOT_ENTRY;
		}
	}

	/// <summary>
	/// Admits a character only if fewer than two are inside and the squared distance from its
	/// local-position offset to the turned entry point is within ENTRY_DISTANCE_LIMIT_SQR. On
	/// success the character's index is the count before incrementing, so the first character gets
	/// 0 and the second gets 1. The count rises at admission, before the character has reached the
	/// booth.
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara) {
		if(IsAllBusy()) {
			return null;
		}

		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;
		if ((RevisionTurn(m_EntryPoint) - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
			return null;
		}

		var param = new RoutineParam();
		param.entryPoint = RevisionTurn(m_EntryPoint);
		param.characterIndex = m_EnteringCount;
		param.throwPointsL = new List<Vector3>(RevisionTurn(m_ThrowPointsL.ToArray()));
		param.throwPointsR = new List<Vector3>(RevisionTurn(m_ThrowPointsR.ToArray()));
		param.turnPoints = new List<Vector3>(RevisionTurn(m_TurnPoint.ToArray()));
		param.exitPoint = RevisionTurn(m_ExitPoint);
		param.ballColor = GetBallColor();

		m_EnteringCount++;

		return CreateParam(CharacterState.Decoparts_BallTossGame, param);
	}

	/// <summary>
	/// Precedence here is WHITE, RED, BLUE, YELLOW, with WHITE as the fallback; this order differs
	/// from the one Awake uses for sprite colors.
	/// </summary>
	private Color GetBallColor() {
		if (IsWhite()) {
			return m_Ball.White;
		}
		if (IsRed()) {
			return m_Ball.Red;
		}
		if(IsBlue()) {
			return m_Ball.Blue;
		}
		if (IsYellow()) {
			return m_Ball.Yellow;
		}
		return m_Ball.White;
	}

	/// <summary>
	/// The color is taken only from a case-sensitive substring match on the GameObject name.
	/// </summary>
	public bool IsRed() {
		return gameObject.name.Contains("RED");
	}

	public bool IsWhite() {
		return gameObject.name.Contains("WHITE");
	}

	public bool IsYellow() {
		return gameObject.name.Contains("YELLOW");
	}

	public bool IsBlue() {
		return gameObject.name.Contains("BLUE");
	}

	// マネージャに参加する
	public void EntryToManager() {
		BallTossGameManager.I.EntryToGame(this);
	}

	public void StartGame() {
		m_State = BallTossGameState.GAMING;
	}

	public void EndGame() {
		m_State = BallTossGameState.RESULTING;
	}

	public bool IsMost() {
		return BallTossGameManager.I.IsMost(this);
	}

	// 退席処理
	public void Finish() {
		// 誰も残っていないかどうか
		m_EnteringCount--;
		// Only the last character to leave withdraws the booth from the manager and resets it to
		// NOT_ENTRY; while one character is still inside, the booth stays entered.
		if(m_EnteringCount == 0) {
			// 何人でも入れる状態にする
			BallTossGameManager.I.AbstentionGame(this);
			m_State = BallTossGameState.NOT_ENTRY;
		}
	}

	public bool IsAnimating() {
		return animation.isPlaying;
	}

	// 成功したボールを生成
	public GameObject GenerateSuccessBall() {
		if (m_State == BallTossGameState.GAMING) {
			GameObject obj = (GameObject)Instantiate(m_BallPrefab) as GameObject;
			obj.gameObject.layer = GAME_LAYER_ID;

			// Strips the "(Clone)" suffix that Unity appends to instantiated objects.
			obj.transform.name = obj.transform.name.Replace("(Clone)", string.Empty);
			obj.transform.parent = m_SuccessBallPool.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.GetComponent<exSprite>().color = GetBallColor();

			return obj;
		}

		return null;
	}

	/// <summary>
	/// Same as GenerateSuccessBall, except the ball is parented to the failed container, which no
	/// score reader counts.
	/// </summary>
	public GameObject GenerateFailedBall() {
		if (m_State == BallTossGameState.GAMING) {
			GameObject obj = (GameObject)Instantiate(m_BallPrefab) as GameObject;
			obj.gameObject.layer = GAME_LAYER_ID;

			obj.transform.name = obj.transform.name.Replace("(Clone)", string.Empty);
			obj.transform.parent = m_FailedBallPool.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.GetComponent<exSprite>().color = GetBallColor();

			return obj;
		}

		return null;
	}

	/// <summary>
	/// Index 0 picks a random right-side throw point and any other index picks a left-side one. The
	/// integer form of Random.Range excludes its upper bound, so every entry can be chosen. The
	/// points are returned as stored, without RevisionTurn.
	/// </summary>
	public Vector3 GetFailedPosition(int index) {
		if (index == 0) {
			return m_ThrowPointsR[Random.Range(0, m_ThrowPointsR.Count)];
		} else {
			return m_ThrowPointsL[Random.Range(0, m_ThrowPointsL.Count)];
		}
	}

	private void ResetAllStatus() {
	}

	/// <summary>
	/// Only the first arrival changes the state; later arrivals find WAIT_READY or a later state
	/// and leave it unchanged.
	/// </summary>
	public void OnCharacterReached() {

		// 1人目がついたら待機状態にする
		if(m_State == BallTossGameState.NOT_ENTRY) {
			m_State = BallTossGameState.WAIT_READY;
		}
	}

	/// <summary>
	/// Spawns the clear effect 5 units above the booth at half scale, and calls SetOneShot(0.5f) on
	/// it if it carries a OneShot component.
	/// </summary>
	private void ClearParticle() {
		GameObject obj = (GameObject)Instantiate(m_ClearParticle) as GameObject;
		obj.transform.parent = transform;
		obj.transform.localPosition = new Vector3(0, 5, 0);
		obj.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
		OneShot one = obj.GetComponent<OneShot>();
		if(one != null) {
			one.SetOneShot(0.5f);
		}
	}
}
