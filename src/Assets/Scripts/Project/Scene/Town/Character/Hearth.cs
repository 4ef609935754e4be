/*
 * Gives a character a free seat in front of the hearth and passes that seat's entry, middle and
 * sitting points, turn-corrected, with the sit-time range and a one-bit seat mask.
 */
using UnityEngine;

/// <summary>
/// 暖炉（前に座る）
/// </summary>
public class Hearth : SeatDecoparts
{
	public class RoutineParam
	{
		public Vector3	entryPoint;		//!< 入口（相対位置）
		public Vector3	middlePoint;	//!< 中間（相対位置）
		public Vector3	actionPoint;	//!< 座る位置（相対位置）
		public float	minSitTime;
		public float	maxSitTime;
		public int		useFlag;
	}

	[SerializeField] private Vector3[]	middlePoints;
	[SerializeField] private Vector3[]	actionPoints;
	[SerializeField] private float		minSitTime = 10.0f;
	[SerializeField] private float		maxSitTime = 20.0f;
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_Hearth;

	protected override Param IsUsable(Character chara)
	{
		// A negative index means every seat is taken.
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		param.entryPoint	= RevisionTurn(entryPoints[i]);
		// middlePoints and actionPoints are indexed per seat, parallel to entryPoints.
		param.middlePoint	= RevisionTurn(middlePoints[i]);
		param.actionPoint	= RevisionTurn(actionPoints[i]);
		param.minSitTime	= minSitTime;
		param.maxSitTime	= maxSitTime;
		// Seat i gives bit 1 << i, so seat 1 gives 2.
		param.useFlag		= 1 << i;
		return CreateParam(changeState, param);
	}
}
