/*
 * Gives a character a free sleigh seat and passes that seat's entry, threshold, landing and stay
 * points, turn-corrected, with the sit-time range and a one-bit seat mask.
 */
using UnityEngine;

/// <summary>
/// そりの椅子（飛び乗って座る）
/// </summary>
public class SleighChair : SeatDecoparts
{
	public class RoutineParam
	{
		public Vector3	entryPoint;		// 以下すべて相対位置
		public Vector3	thresholdPoint;
		public Vector3	landingPoint;
		public Vector3	stayPoint;
		public float	minSitTime;
		public float	maxSitTime;
		public int		useFlag;
	}

	[SerializeField] Vector3[]	thresholdPoints;
	[SerializeField] Vector3[]	landingPoints;
	[SerializeField] Vector3[]	stayPoints;
	[SerializeField] float		minSitTime = 10f;
	[SerializeField] float		maxSitTime = 20f;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_SleighChair;

	protected override Param IsUsable(Character chara)
	{
		// A negative value means no seat is free.
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		param.entryPoint		= RevisionTurn(entryPoints[i]);
		// thresholdPoints, landingPoints and stayPoints are parallel arrays indexed by seat.
		param.thresholdPoint	= RevisionTurn(thresholdPoints[i]);
		param.landingPoint		= RevisionTurn(landingPoints[i]);
		param.stayPoint			= RevisionTurn(stayPoints[i]);
		param.minSitTime		= minSitTime;
		param.maxSitTime		= maxSitTime;
		// Seat 3 gives 8.
		param.useFlag			= 1 << i;
		return CreateParam(changeState, param);
	}
}
