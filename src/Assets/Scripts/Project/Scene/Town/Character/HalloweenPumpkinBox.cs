/*
 * Lets one character at a time take the pumpkin box. Only the entry point depends on the seat. The
 * jump, sleep and exit points are shared by all seats and turn-corrected. The lid and whole-box
 * Animation components, the sleep and closed-lid time ranges and the two rates are passed
 * unchanged in the parameters for the box state.
 */
using UnityEngine;

/// <summary>
/// ハロウィンのかぼちゃ箱（中で眠る。一匹ずつ）
/// </summary>
public class HalloweenPumpkinBox : SeatDecoparts
{
	public class RoutineParam
	{
		public Vector3	entryPoint;		//!< 入場座標
		public Vector3	jumpPoint;		//!< ジャンプ座標
		public Vector3	sleepPoint;		//!< 寝る座標
		public Vector3	exitPoint;		//!< 退出座標

		public Animation pumpkinBox_LidAnimation;	//!< ふたのアニメ
		public Animation parentAnimation;			//!< 箱全体のアニメ

		public float	sleepingMinTime;
		public float	sleepingMaxTime;
		public float	closeMinTime;
		public float	closeMaxTime;
		/// <summary>
		/// Passed to the state as is; this class does not check its range.
		/// </summary>
		public int		sleepLibCloseRate;	//!< ふたを閉じて寝る確率
		public int		jumpRate;			//!< 飛び出す確率
	}

	[SerializeField] private Vector3	m_JumpPoint;
	[SerializeField] private Vector3	m_SleepPoint;
	[SerializeField] private Vector3	m_ExitPoint;
	[SerializeField] private Animation	LidAnimation;
	[SerializeField] private Animation	ParentAnimation;
	[SerializeField] private float		m_SleepingMinTime = 10.0f;
	[SerializeField] private float		m_SleepingMaxTime = 20.0f;
	[SerializeField] private float		m_CloseMinTime = 5.0f;
	[SerializeField] private float		m_CloseMaxTime = 10.0f;
	[SerializeField] private int		m_SleepLibCloseRate = 50;
	[SerializeField] private int		m_JumpRate = 30;
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_HalloweenPumpkinBox;

	/// <summary>
	/// Makes the seat logic admit only one character at a time.
	/// </summary>
	protected override bool OneAtATime { get { return true; } }

	protected override Param IsUsable(Character chara)
	{
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		// Only the entry point is chosen by seat.
		param.entryPoint = RevisionTurn(entryPoints[i]);
		param.jumpPoint = RevisionTurn(m_JumpPoint);
		param.sleepPoint = RevisionTurn(m_SleepPoint);
		param.exitPoint = RevisionTurn(m_ExitPoint);
		// Passed by reference, so the state drives this box's own lid and body animations.
		param.pumpkinBox_LidAnimation = LidAnimation;
		param.parentAnimation = ParentAnimation;
		param.sleepingMinTime = m_SleepingMinTime;
		param.sleepingMaxTime = m_SleepingMaxTime;
		param.closeMinTime = m_CloseMinTime;
		param.closeMaxTime = m_CloseMaxTime;
		param.sleepLibCloseRate = m_SleepLibCloseRate;
		param.jumpRate = m_JumpRate;
		return CreateParam(changeState, param);
	}
}
