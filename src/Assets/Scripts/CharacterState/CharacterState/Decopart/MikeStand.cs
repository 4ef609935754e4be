/*
 * Takes a seat through SeatDecoparts.TakeSeat with OneAtATime forced true, then sends the cat to
 * changeState with that seat's turned entry and action points and its bit, e.g. seat 1 gives
 * useFlag 2.
 */
using UnityEngine;

/// <summary>
/// マイクスタンド（前に立って歌う。歌うのは一匹ずつ）
/// </summary>
public class MikeStand : SeatDecoparts
{
	public class RoutineParam
	{
		public Vector3	entryPoint;
		public Vector3	actionPoint;
		public int		useFlag;
	}

	[SerializeField] Vector3[]	actionPoints;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_Sing;

	protected override bool OneAtATime { get { return true; } }

	protected override Param IsUsable(Character chara)
	{
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		param.entryPoint	= RevisionTurn(entryPoints[i]);
		param.actionPoint	= RevisionTurn(actionPoints[i]);
		param.useFlag		= 1 << i;
		return CreateParam(changeState, param);
	}
}
