/*
 * Lets one character at a time use the pool. The character gets the entry, jump, exit and ripple
 * points passed through RevisionTurn, plus the jump-count and term-count ranges set in the
 * inspector.
 */
using UnityEngine;

/// <summary>
/// ビニールプール（飛び込んで水遊び。一匹ずつ）
/// </summary>
public class PlasticPool : SeatDecoparts
{
	public class RoutineParam
	{
		public Vector3		entryPoint;		// 以下すべて相対位置
		public Vector3		jumpPoint;
		public Vector3		jumpPointHigh;
		public Vector3		exitPoint;
		public Vector3		ripplePoint;
		public Vector3		ripplePoint1;
		public GameObject	ripple;			// 波紋エフェクト
		public int			jumpCountMin;
		public int			jumpCountMax;
		public int			termCountMin;
		public int			termCountMax;
	}

	[SerializeField] Vector3	m_JumpPoint;
	[SerializeField] Vector3	m_JumpPointHigh;
	[SerializeField] Vector3	m_ExitPoint;
	[SerializeField] Vector3	m_RipplePoint;
	[SerializeField] Vector3	m_RipplePoint1;
	[SerializeField] GameObject	m_Ripple;
	[SerializeField] int		m_JumpCountMin = 2;
	[SerializeField] int		m_JumpCountMax = 5;
	[SerializeField] int		m_TermCountMin = 1;
	[SerializeField] int		m_TermCountMax = 3;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_PlasticPool;

	protected override bool OneAtATime { get { return true; } }

	protected override Param IsUsable(Character chara)
	{
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		// Only the entry point depends on the seat taken; all the other points are shared by every
		// seat.
		param.entryPoint	= RevisionTurn(entryPoints[i]);
		param.jumpPoint		= RevisionTurn(m_JumpPoint);
		param.jumpPointHigh	= RevisionTurn(m_JumpPointHigh);
		param.exitPoint		= RevisionTurn(m_ExitPoint);
		param.ripplePoint	= RevisionTurn(m_RipplePoint);
		param.ripplePoint1	= RevisionTurn(m_RipplePoint1);
		// The ripple object is passed by reference, so every param refers to the same m_Ripple
		// instance.
		param.ripple		= m_Ripple;
		// The counts are passed on as min/max pairs, which are 2 to 5 jumps and 1 to 3 terms by
		// default.
		param.jumpCountMin	= m_JumpCountMin;
		param.jumpCountMax	= m_JumpCountMax;
		param.termCountMin	= m_TermCountMin;
		param.termCountMax	= m_TermCountMax;
		return CreateParam(changeState, param);
	}
}
