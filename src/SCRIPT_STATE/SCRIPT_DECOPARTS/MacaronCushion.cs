/*
 * Takes a seat for the cat, randomly chooses whether it sits, jumps onto the cushion or dives, and
 * passes the seat data on.
 */
using UnityEngine;

/// <summary>
/// マカロンクッション（座る・ジャンプして座る・ダイブ）
/// </summary>
public class MacaronCushion : CushionDecoparts
{
	public enum ActionType
	{
		Sit,
		Jump,
		Dive,
	}

	public new class RoutineParam : CushionDecoparts.RoutineParam
	{
		public	ActionType	actionType;
		public	Vector3		jumpPoint;
	}

	[SerializeField] Vector3[]	jumpPoints;
	[SerializeField] float		jumpParsent = 0.3f;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_MacaronCushion;

	protected override Param IsUsable(Character chara)
	{
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		float rate = Random.value;
		var param = new RoutineParam();
		// One roll is split into three bands: below diveParsent the cat dives, below diveParsent +
		// jumpParsent it jumps, otherwise it sits. With diveParsent 0.2 and jumpParsent 0.3, a
		// roll of 0.4 jumps.
		param.actionType = rate < diveParsent ? ActionType.Dive : rate < diveParsent + jumpParsent ? ActionType.Jump : ActionType.Sit;
		param.jumpPoint = RevisionTurn(jumpPoints[i]);
		return CreateParam(changeState, FillParam(param, i, param.actionType == ActionType.Dive));
	}
}
