/*
 * Gives a character a free seat around the campfire and passes that seat's entry, middle and
 * action points as absolute positions. It also passes the seat's action type (sit, cook or wait),
 * the sit-time range and a one-bit seat mask. The two percentages are public for the campfire
 * state to read.
 */
using UnityEngine;

/// <summary>
/// スヌーピーのキャンプファイヤー（囲んで座る・料理する・待つ）
/// </summary>
public class SnoopyCampfire : SeatDecoparts
{
	public enum ActionType
	{
		Sitting,
		Cooking,
		Waiting,
	}

	public class RoutineParam
	{
		public Vector3		entryPoint;		// 以下すべて絶対位置
		public Vector3		middlePoint;
		public Vector3		actionPoint;
		public ActionType	actionType;
		public float		minSitTime;
		public float		maxSitTime;
		public int			useFlag;
	}

	[SerializeField] Vector3[]		middlePoints;
	[SerializeField] Vector3[]		actionPoints;
	/// <summary>
	/// Indexed per seat, so each seat fixes its own activity.
	/// </summary>
	[SerializeField] ActionType[]	actionTypes;	// 座席ごとの行動
	[SerializeField] float			minSitTime = 10f;
	[SerializeField] float			maxSitTime = 20f;
	[SerializeField] public int		SURPRISE_PERCENT = 10;	// 座っている間に驚く確率
	[SerializeField] public int		WAIT_PERCENT = 70;		// 待つ時に歌わずに休む確率
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_SnoopyCampfire;

	protected override Param IsUsable(Character chara)
	{
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		// Unlike the other seat parts, the points are made absolute with TransformPoint.
		param.entryPoint	= TransformPoint(entryPoints[i]);
		param.middlePoint	= TransformPoint(middlePoints[i]);
		param.actionPoint	= TransformPoint(actionPoints[i]);
		param.actionType	= actionTypes[i];
		param.minSitTime	= minSitTime;
		param.maxSitTime	= maxSitTime;
		// Seat 2 gives 4.
		param.useFlag		= 1 << i;
		return CreateParam(changeState, param);
	}
}
