/*
 * Runs a tea cup decoration whose seats are tracked as bits in sits, one bit per entry point
 * index. IsUsable finds the first free entry within reach and takes one of two paths. Normally it
 * seats the character and claims only that seat's bit. When the cup is empty and a random roll
 * passes the character's CenterSleepOnWhiteBench rate, it instead sends the character to sleep in
 * the centre seat and claims every bit with a mask of -1. The chosen mask travels in
 * RoutineParam.useMask and must come back through Finish to free the seats.
 */
using UnityEngine;

/// <summary>
/// ティーカップ制御クラス
/// </summary>
public class TeaCup : DecopartsManager {

	/// <summary>
	/// ティーカップ制御パラメータクラス
	/// </summary>
	public class RoutineParam {
		/// <summary>入場地点</summary>
		public Vector3 entryPoint;
		/// <summary>着席地点</summary>
		public Vector3 sitPoint;
		/// <summary>睡眠地点(CenterSleepOnWhiteBench以下の抽選確率な場合のみ存在する)</summary>
		public Vector3 sleepPoint;
		/// <summary>退出地点</summary>
		public Vector3 exitPoint;
		/// <summary>睡眠モードフラグ</summary>
		public bool sleep;
		/// <summary>座り始めるタイミング</summary>
		public float sitStartTiming;
		/// <summary>座る速度</summary>
		public float sitTime;
		/// <summary>設置物の中で居れる最低時間</summary>
		public float actionMinTime;
		/// <summary>設置物の中で居れる最高時間</summary>
		public float actionMaxTime;
		/// <summary>睡眠中に居れる最低時間</summary>
		public float sleepingMinTime;
		/// <summary>睡眠中に居れる最高時間</summary>
		public float sleepingMaxTime;
		/// <summary>睡眠時の近くに他の種族がいたときに逃げる抽選確率(闇の精霊だけ)</summary>
		public int sleepLibCloseRate;
		/// <summary>睡眠時以外でジャンプする抽選確率</summary>
		public int jumpRate;
		/// <summary>睡眠時以外で他の種族が近くにいたときに逃げる抽選確率</summary>
		public float closeMinTime;
		/// <summary>睡眠時以外で他の種族がいなくなった事を再検知できるまでの時間</summary>
		public float closeMaxTime;
		/// <summary>座ったときのマスク</summary>
		public int useMask;
	}

	/// <summary>入場地点配列</summary>
	[SerializeField]
	private	Vector3[] m_EntryPoints;
	/// <summary>着席地点配列</summary>
	[SerializeField]
	private	Vector3[] m_SitPoints;
	/// <summary>睡眠地点</summary>
	[SerializeField]
	private	Vector3 m_SleepPoint;
	/// <summary>退出地点配列</summary>
	[SerializeField]
	private	Vector3[] m_ExitPoints;
	/// <summary>設置物の中で居れる最低時間</summary>
	[SerializeField]	
	private float m_ActionMinTime = 30;
	/// <summary>設置物の中で居れる最高時間</summary>
	[SerializeField]
	private float m_ActionMaxTime = 60;
	/// <summary>座る速度</summary>
	[SerializeField]
	private float m_SitTime = 0.8f;
	/// <summary>座り始めるタイミング</summary>
	[SerializeField]
	private float m_SitStartTiming = 0.7f;
	/// <summary>全員が座っていない状態で座る座席に座るときの速度</summary>
	[SerializeField]
	private float m_SideSitTime = 0.8f;
	/// <summary>全員が座っていない状態で座る座席に座るときの座り始めるタイミング</summary>
	[SerializeField]
	private float m_SideSitStartTiming = 0.7f;
	/// <summary>睡眠中に居れる最低時間</summary>
	[SerializeField]
	private float m_SleepingMinTime = 30;
	/// <summary>睡眠中に居れる最高時間</summary>
	[SerializeField]
	private float m_SleepingMaxTime = 60;
	/// <summary>睡眠時の近くに他の種族がいたときに逃げる抽選確率(闇の精霊だけ)</summary>
	[SerializeField]
	private int m_CloseMinTime = 10;
	/// <summary>睡眠時以外で他の種族がいなくなった事を再検知できるまでの時間</summary>
	[SerializeField]
	private int m_CloseMaxTime = 20;
	/// <summary>睡眠時以外でジャンプする抽選確率</summary>
	[SerializeField]
	private int m_JumpRate = 50;
	/// <summary>睡眠モード有効化フラグ</summary>
	[SerializeField]
	private	bool m_IsSleep = true;

	/// <summary>座席ビットフラグ</summary>
	private	int sits;

	/// <summary>
	/// 変化させたいステート
	/// </summary>
	private CharacterState changeState = CharacterState.Decoparts_TeaCup;

	/// <summary>
	/// 入場地点配列の取得
	/// </summary>
	public override Vector3[] GetEntryPoints() {
		// Uses the same RevisionTurn correction that IsUsable applies before its distance check.
		return RevisionTurn(m_EntryPoints);
	}

	/// <summary>
	/// 使用可能か
	/// </summary>
	public override bool IsBusy() {
		// True as soon as any seat bit is set, including the all-bits mask of a sleeper.
		return (sits == 0 ? false : true);
	}

	/// <summary>
	/// 全部が使用不可能か
	/// </summary>
	public override bool IsAllBusy() {
		// One bit per seat, e.g. three seats give (1 << 3) - 1 = 0b111; a sleeper's mask of -1
		// also covers these bits, so a sleeping character fills the cup.
		int allBits = (1 << (m_SitPoints.Length)) - 1;
		return ((sits & allBits) == allBits);
	}
	
	/// <summary>
	/// 指定した入り口の状態
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		// Entry index i maps to bit 1 << i, the same bit IsUsable claims.
		return ((sits & (1 << entryPointIndex)) == 0 ? false : true);
	}
	
	/// <summary>
	/// 何かのアニメーション中かを返す（暗転時などに警告を返すために利用、とりあえずillchanだけ)
	/// </summary>
	public override bool IsPlayingAnimation() {
		// Reports a busy animation only when every seat is taken.
		return IsAllBusy();
	}

	/// <summary>
	/// 終わったときに呼ばれる
	/// </summary>
	public void Finish(int useMask) {
		// Clears the mask handed out by IsUsable; after a sleep visit, a mask of -1 clears every
		// bit at once.
		sits &= ~useMask;
	}

	/// <summary>
	/// 起動時処理
	/// </summary>
	protected override void Awake() {
		base.Awake();
		// Starts with every seat free; after this, only IsUsable and Finish change the mask.
		sits = 0;
	}

	/// <summary>
	/// 使用可能なチェックと使用開始にともないパラメータを変更する
	/// </summary>
	protected override Param IsUsable(Character chara) {
		// A full cup, whether each seat is taken or one character is sleeping, skips the search.
		if (IsAllBusy() == true) {
			return null;
		}
		Vector3 chara2Local = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Length; ++i) {
			// Entry and exit points share index i, so m_ExitPoints needs at least as many items as
			// m_EntryPoints.
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			Vector3 exitPoint = RevisionTurn(m_ExitPoints[i]);
			int sitBits = (1 << i);
			if ((sits & sitBits) != 0) {
				continue;
			}
			if ((entryPoint - chara2Local).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			// In both branches below, the chosen useMask is OR-ed into sits before CreateParam, so
			// the seats stay claimed until Finish.
			RoutineParam param = new RoutineParam();
			// 入場地点
			param.entryPoint = entryPoint;
			// 退出地点
			param.exitPoint = exitPoint;
			// 誰もイスに座っていなくて且つ抽選確率以内で睡眠モードが有効のとき
			if (sits == 0 && Random.Range(0, 100) < chara.Param.CenterSleepOnWhiteBench && m_IsSleep == true) {
				// The centre is the middle index, e.g. with three seats 3 / 2 = 1, so entry 1 uses
				// the normal sit timing and the other entries use the side timing.
				bool isCenter = (m_SitPoints.Length / 2 == i);
				// 座っているときのアニメーションを制御する
				param.sitStartTiming	= (isCenter ? m_SitStartTiming	: m_SideSitStartTiming);
				param.sitTime			= (isCenter ? m_SitTime			: m_SideSitTime);
				// Whichever entry was used, the sleeper is placed on the centre seat.
				param.sitPoint	= RevisionTurn(m_SitPoints[m_SitPoints.Length / 2]);
				// 座るとき全て使用不可能にする
				param.useMask = -1;
				// 睡眠モード
				param.sleep = true;
				// 睡眠中の場所
				param.sleepPoint = RevisionTurn(m_SleepPoint);
				// 睡眠時に滞在できる最低時間
				param.sleepingMinTime = m_SleepingMinTime;
				// 睡眠時に滞在できる最高時間
				param.sleepingMaxTime = m_SleepingMaxTime;
				// ジャンプする確率
				param.jumpRate = m_JumpRate;
				// 睡眠時に他の種族の場所を検知できる距離に入るまでの時間
				param.closeMinTime = m_CloseMinTime;
				// 睡眠時に他の種族の場所を検知できる距離から退くまでの時間
				param.closeMaxTime = m_CloseMaxTime;
			}
			else {
				// 座り始めるタイミング
				param.sitStartTiming = m_SitStartTiming;
				// 座っているときのアニメーションを制御する
				param.sitTime = m_SitTime;
				// 座るときの場所
				param.sitPoint	= RevisionTurn(m_SitPoints[i]);

				// 使用不可能ビットフラグ
				param.useMask = sitBits;
				// 睡眠モードフラグ
				param.sleep = false;
				// 睡眠時以外で滞在できる最低時間
				param.actionMinTime = m_ActionMinTime;
				// 睡眠時以外で滞在できる最高時間
				param.actionMaxTime = m_ActionMaxTime;
				// ジャンプする確率
				param.jumpRate = m_JumpRate;
				// 睡眠時に他の種族の場所を検知できる距離に入るまでの時間
				param.closeMinTime = m_CloseMinTime;
				// 睡眠時に他の種族の場所を検知できる距離から退くまでの時間
				param.closeMaxTime = m_CloseMaxTime;
			}
			// 実際に使用できるビットフラグを立てる
			sits |= param.useMask;
			// パラメータボディに変更するパラメータをセット
			return CreateParam(changeState, param);
		}
		// 使用できなかった
		return null;
	}

	/// <summary>
	/// アニメーション中か
	/// </summary>
	public bool IsAnimating() {
		// Reads this object's own Animation component.
		return (animation.isPlaying);
	}

}
