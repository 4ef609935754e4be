/*
 * Runs a seesaw prop with two end seats and a shared center entry. IsUsable reserves a seat by
 * setting a bit in the used mask and returns a RoutineParam. The rider's routine registers with
 * GetOn and GetOff, and releases the bit with Finish. Update integrates the board angle each frame
 * from who is seated, who is jumping and which side rowed last, pausing at each limit, and passes
 * the angle to the child SeesawBoard. Queries such as OnTop, ExistPartner and GetPartnerMode let
 * each rider react to the board and to the other rider.
 */
using System;
using UnityEngine;

/**
 * Seesaw offset data
 *
 *                   C
 *                  / \
 *                 /   \
 *                |<-B->|
 *               /       \
 *              /         \
 *             /           \
 *            /             \
 *           D               D
 *          |                 |
 *   |<-E->|                  |<-F-->|
 *   |     |                  |      |
 * ==|     |==================|      |==
 *   |     |         A        |      |
 *           |<-------L------->|
 *
 *   A : Center    B : standOffset[1]  C : sitOffset[1]
 *   D : Line      E : standOffset[0]  F : sitOffset[0]
 *
 */
public class Seesaw : DecopartsManager
{
	[SerializeField]    // 数値を直接触ると破綻する
	private float RowInterval = 0.5f;
	[SerializeField]
	private float maxBoardAngle = 16;
	[SerializeField]
	private float speedDownAngular = 11;
	[SerializeField]
	private float speedDownDt = 0.5f;
	[SerializeField]
	private float forceOnOneSide = 5;
	[SerializeField]
	private float forceRowed = 4;
	[SerializeField]
	private float maxBoardAngularSpeed = 30;
	[SerializeField]
	private float minStopTime = 0.3f;
	[SerializeField]
	private float maxStopTime = 0.5f;

	public float minWaitTime = 5;
	public float maxWaitTime = 15;

	public float minPlayTime = 10;
	public float maxPlayTime = 15;

	[SerializeField]
	public Vector3 getonOffset = new Vector3(0, 0.15f, 0);
	[SerializeField]
	public float getOnJumpHeight = 1;
	public int centerCharaAsyncParsent = 30;

	public Vector3[] entryPoints;		// 各端の着座点ローカル座標(Y:Z 平面)
	public Vector3[] sitStartPoints;	// 各端の着座アニメーション開始位置
	public float sitTime;

	public float minSpeedByCenterChara = 0.9f;
	public float maxSpeedByCenterChara = 1.2f;

	public float minJumpSpeed = 10f;
	public float maxJumpSpeed = 15f;
	public float firstJumpSpeed = 4.0f;
	public float gravity = -5f;
	public float landingAccele = 5f;
	public float jumpEndHeight = 0.1f;
	public int jumpModeParsent = 20;

	[Serializable]
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public int index;
	}

	enum CharaState
	{
		Wait = 0,
		GoDown,				// 下がる時
	}

	/// <summary>
	/// Riders on the two ends, indexed by RoutineParam.index; the partner of slot i is slot 1 - i.
	/// </summary>
	CharacterState_Decoparts_Seesaw[] charas = new CharacterState_Decoparts_Seesaw[2];

	int used;		// 使用中の着座エントリーポイントリスト
	/// <summary>
	/// All bits for entryPoints, set in Awake; three entry points give 0b111, so IsAllBusy also
	/// needs the center reserved.
	/// </summary>
	int allUsedMask;
	SeesawBoard board;

	/// <summary>
	/// Number of filled charas slots, kept by GetOn and GetOff; Update stops after the redraw while
	/// it is zero.
	/// </summary>
	int assignCount;
	float boardAngularVelocity;
	float angle;
	/// <summary>
	/// Direction two rowing riders push: true gives -forceRowed. It is flipped at each angle limit
	/// and set on landing or by a lone rider.
	/// </summary>
	bool rowedTurn;
	/// <summary>
	/// Seconds left of the pause after the board hits a limit; while it is positive the angle does
	/// not move.
	/// </summary>
	float stopTime;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		return used == allUsedMask;
	}

	public override bool IsPlayingAnimation()
	{
		return (IsAllBusy());
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (entryPointIndex < 2) {
			return ((used & (1 << entryPointIndex)) != 0);
		} else {
			// 人間用のエントリーポイントが、誰かに使われている場合は譲る
			return _IsBusyCenter();
		}
	}

	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
		allUsedMask = (1 << entryPoints.Length) - 1;

		board = GetComponentInChildren<SeesawBoard>();
	}

	void Start()
	{
		// The board starts resting at the positive limit, where end 0 counts as raised by OnTop.
		board.SetAngle(angle = maxBoardAngle);
	}

	public void Finish(RoutineParam param)
	{
		// Clears only this reservation bit; & 31 keeps the shift inside an int.
		used &= ~(1 << (param.index & 31));
	}

	public Vector3 GetBoardCenter()
	{
		return TransformPoint(board.transform.localPosition);
	}

	/// <summary>
	/// Position of the first jumping rider in slot order, or null if no rider is jumping.
	/// </summary>
	public Vector3? GetJumpCharaPosition()
	{
		foreach (var charaState in charas) {
			if (null != charaState && charaState.Jumping) {
				return charaState.GetCharaPosition();
			}
		}

		return null;
	}

	public bool IsJumpeMode()
	{
		foreach (var charaState in charas) {
			if (null != charaState) {
				if (charaState.Jumped || charaState.Jumping || charaState.GetMode() == CharacterState_Decoparts_Seesaw.PlayMode.WaitJump) {
					return true;
				}
			}
		}
		return false;
	}


	public bool IsEdgeAngular()
	{
		// Limit checks use 95% of maxBoardAngle (16 gives 15.2), so the board counts as at an edge
		// slightly before Update clamps it.
		var a = maxBoardAngle * 0.95f;
		return (angle < -a || a < angle);
	}

	public bool OnTop(RoutineParam param)
	{
		var a = maxBoardAngle * 0.95f;
		// Positive angles raise end 0 and lower end 1; negative angles do the reverse.
		return ((param.index == 0 && angle > a) ||
				(param.index == 1 && angle < -a));
	}

	public bool OnBottom(RoutineParam param)
	{
		var a = maxBoardAngle * 0.95f;
		return ((param.index == 1 && angle > a) ||
				(param.index == 0 && angle < -a));
	}

	public Vector3 GetCenterCharaPosition(float t)
	{
		return board.GetCenterCharaPosition(t);
	}

	public void GetOn(CharacterState_Decoparts_Seesaw chara, RoutineParam param)
	{
		charas[param.index] = chara;
		++assignCount;
	}

	public void GetOff(RoutineParam param)
	{
		// Clearing an empty slot leaves assignCount unchanged, so a repeated GetOff does not
		// undercount.
		if (null != charas[param.index]) {
			charas[param.index] = null;
			--assignCount;
		}
	}

	public bool ExistPartner(RoutineParam param)
	{
		return (null != charas[1 - param.index]);
	}

	public int GetPartnerJumpCount(RoutineParam param)
	{
		var chara = charas[1 - param.index];
		return (null != chara) ? chara.GetJumpCount() : 0;
	}

	public CharacterState_Decoparts_Seesaw.PlayMode GetPartnerMode(RoutineParam param)
	{
		var chara = charas[1 - param.index];
		if ( null == chara )
		{
			return CharacterState_Decoparts_Seesaw.PlayMode.None;
		}
		return chara.GetMode();
	}

	public bool IsRowed()
	{
		return (null != charas[0]) && (null != charas[1]);
	}

	public SeesawBoard.CharaTransform GetCatTransform(RoutineParam param)
	{
		return board.GetCharaTransform(param.index);
	}

	public bool IsStoped()
	{
		return true;
	}

	public bool IsPlaying(RoutineParam param)
	{
		return true;
	}

	protected override void Update()
	{
		base.Update();

		// Keeps the drawn board in step even with no riders, unless objManager.IsFixed() is true.
		if (!objManager.IsFixed())
		{
			board.SetAngle(angle);
		}

		if (assignCount <= 0) {
			return;
		}

		var force = 0f;
		var jumped = false;
		// A lone rider pulls the board toward their own side: slot 0 gives negative force and slot
		// 1 positive. rowedTurn is set to match, so rowing continues in that direction once a
		// partner joins.
		if (assignCount == 1) {
			if (null != charas[0]) {
				force = -forceOnOneSide;
				rowedTurn = true;
			} else {
				force = forceOnOneSide;
				rowedTurn = false;
			}
		} else {
			// With two riders, a jumping rider's side overrides rowing: slot 0 jumping pushes
			// positive, slot 1 negative.
			if (charas[0].Jumping || charas[1].Jumping)
			{	// ジャンプ中
				force = (charas[0].Jumping ? forceOnOneSide : -forceOnOneSide);
			} else {
				force = (rowedTurn ? -forceRowed : forceRowed);
			}

			// On landing, the next rowing direction follows the lander (slot 0 landing gives
			// rowedTurn true) and any pause is cancelled, so the board reacts this frame.
			if (charas[0].Jumped || charas[1].Jumped)
			{	// 着地
				jumped = true;
				rowedTurn = charas[0].Jumped;
				stopTime = 0;
			}
		}

		var dt = Time.deltaTime;
		// dt is scaled rather than the force, so both the velocity and the angle updates slow near
		// the ends.
		if ( 0.0f >= stopTime )
		{
			// Slows time while the board is pushed past speedDownAngular toward the limit. With
			// max 16, speedDownAngular 11, speedDownDt 0.5 and angle 13.5, InverseLerp gives 0.5
			// and the factor is 0.5*0.5+0.5 = 0.75; at 11 it is 1, at 16 it is 0.5.
			if (angle > speedDownAngular && force > 0) {
				dt *= Mathf.InverseLerp(maxBoardAngle, speedDownAngular, angle) * speedDownDt + (1 - speedDownDt);
			} else if (angle < -speedDownAngular && force < 0) {
				dt *= Mathf.InverseLerp(-maxBoardAngle, -speedDownAngular, angle) * speedDownDt + (1 - speedDownDt);
			}

			// 着地チェック
			if ( jumped )
			{	// 乗り込み時は、より重量が掛かっているイメージ
				dt *= landingAccele;
			}
			// Velocity is updated before the angle, both with the same scaled dt, and velocity is
			// capped at ±maxBoardAngularSpeed.
			boardAngularVelocity += force * dt;
			boardAngularVelocity = Mathf.Clamp(boardAngularVelocity, -maxBoardAngularSpeed, maxBoardAngularSpeed);
			angle += boardAngularVelocity * dt;
			// At a limit the board stops dead, the rowing direction flips toward the other side,
			// and a random pause between minStopTime and maxStopTime begins.
			if (angle > maxBoardAngle) {
				angle = maxBoardAngle;
				boardAngularVelocity = 0;
				rowedTurn = true;
				stopTime = UnityEngine.Random.Range(minStopTime, maxStopTime);
			} else if (angle < -maxBoardAngle) {
				angle = -maxBoardAngle;
				boardAngularVelocity = 0;
				rowedTurn = false;
				stopTime = UnityEngine.Random.Range(minStopTime, maxStopTime);
			}
		} else {
			// Counts down with the unscaled frame time.
			stopTime -= dt;
		}

		board.SetAngle(angle);
	}

	/// <summary>
	/// SetAngle reads the seesaw's position and turn, so the board is redrawn when either changes.
	/// </summary>
	protected override void OnChangePosition()
	{
		board.SetAngle(angle);
	}

	protected override void OnChangeTurn()
	{
		board.SetAngle(angle);
	}

	/// <summary>
	/// Per-end offsets taken from the board and passed through RevisionTurn, like the entry points.
	/// </summary>
	public Vector3 GetStandOffset(RoutineParam param)
	{
		return RevisionTurn(board.standOffset[param.index]);
	}

	public Vector3 GetSitOffset(RoutineParam param)
	{
		return RevisionTurn(board.sitOffset[param.index]);
	}

	/// <summary>
	/// The center counts as busy unless both end bits are set and bit 2 is clear: used 0b011 is
	/// free, while 0b001 and 0b111 are busy.
	/// </summary>
	bool _IsBusyCenter()
	{
		// 共有しているので、両方が空いていなければ使用中とする
		if ( 0x03 != (used & 0x03) ) {
			return true;
		}
		// 人間の中央が空いていなければ、使用中とする
		return ( 0 != (used & 4) );
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		var charaPosition = chara.transform.localPosition;

		// Entries are tried in index order and the first free one in reach is reserved, so ends 0
		// and 1 are chosen before the center.
		for (var i = 0; i < entryPoints.Length; ++i) {
			if (0 != (used & (1 << i))) {
				// 使われている
				continue;
			}
			if (2 == i && _IsBusyCenter() ) {
				// 中央の座席が使われている
				// 中央が選択された場合は、この中央エントリーポイントは使われているものとする
				continue;
			}

			var entryPoint = TransformPoint(entryPoints[i]);
			// Compared against a squared limit, so no square root is taken.
			if ( ( entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{	// エントリー可能な距離を超えている
				continue;
			}

			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPoint;
			param.sitStartPoint = TransformPoint(sitStartPoints[i]);
			param.index = i;

			// Reserved at once, so a later IsUsable call skips this entry until Finish clears the
			// bit.
			used |= 1 << (i & 31);

			// The center entry gets a different character state from the ends.
			return CreateParam( (i != 2) ? CharacterState.Decoparts_Seesaw : CharacterState.Decoparts_Seesaw2, param);
		}

		// null means no free entry is within reach.
		return null;
	}


	/// <summary>
	/// Counter kept apart from the used seat mask; BeginUsed and EndUsed must be paired to keep it
	/// balanced.
	/// </summary>
	private int usedCount = 0;
	public void BeginUsed()
	{
		++usedCount;
	}

	public void EndUsed()
	{
		--usedCount;
	}

	public int GetUsedCount()
	{
		return usedCount;
	}
}
