/*
 * Lets one character at a time walk from its entry point to the shared playPoint. The param also
 * carries objManager and the sit timing values.
 */
using UnityEngine;

/// <summary>
/// ピアノ（座って弾く。弾くのは一匹ずつ）
/// </summary>
public class Piano : SeatDecoparts
{
	public class RoutineParam
	{
		public Vector3			entryPoint;
		public Vector3			playPoint;
		public ObjectManager	objectManager;
		public float			sitStartTimings;	// 座る動作を始める位置（入口→演奏位置の割合）
		public float			sitTime;
	}

	[SerializeField] Vector3	playPoint;
	[SerializeField] float		sitStartTiming = 0.7f;
	[SerializeField] float		sitTime = 0.8f;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_Piano;

	protected override bool OneAtATime { get { return true; } }

	protected override Param IsUsable(Character chara)
	{
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		// Only the entry point depends on the seat index taken; the play point is the same for
		// every seat.
		param.entryPoint		= RevisionTurn(entryPoints[i]);
		param.playPoint			= RevisionTurn(playPoint);
		param.objectManager		= objManager;
		param.sitStartTimings	= sitStartTiming;
		param.sitTime			= sitTime;
		return CreateParam(changeState, param);
	}
}
