/*
 * Seats a character on the cushion, choosing at random between sitting and diving.
 */
using UnityEngine;

/// <summary>
/// パンケーキクッション（座る・ダイブ）
/// </summary>
public class PancakeCushion : CushionDecoparts
{
	public enum ActionType
	{
		Sit,
		Dive,
	}

	public new class RoutineParam : CushionDecoparts.RoutineParam
	{
		public	int			actionType;		// ActionType
	}

	[SerializeField] CharacterState changeState = CharacterState.Decoparts_PancakeCushion;

	protected override Param IsUsable(Character chara)
	{
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		// Dives with probability about diveParsent, so 0.3 gives roughly three dives in ten.
		bool dive = Random.value < diveParsent;
		var param = new RoutineParam();
		param.actionType = (int)(dive ? ActionType.Dive : ActionType.Sit);
		return CreateParam(changeState, FillParam(param, i, dive));
	}
}
