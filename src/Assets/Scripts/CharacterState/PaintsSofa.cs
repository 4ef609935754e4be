/*
 * Seats a character on the sofa as a Sit action built on the CushionDecoparts seat logic. The
 * state can start the cap animation and the paint particles through the two Play methods.
 */
using UnityEngine;

/// <summary>
/// 絵の具ソファ（座るとキャップが開いて絵の具が飛ぶ）
/// </summary>
public class PaintsSofa : CushionDecoparts
{
	public enum ActionType
	{
		Sit,
	}

	public new class RoutineParam : CushionDecoparts.RoutineParam
	{
		public	ActionType	actionType;
	}

	[SerializeField] Animation	capAnimation;
	[SerializeField] ParticleSystem paintsParticle;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_PaintsSofa;

	public void PlayOpenCapAnimation()
	{
		capAnimation.Play();
	}

	public void PlayPaintsParticle()
	{
		paintsParticle.Play();
	}

	protected override Param IsUsable(Character chara)
	{
		int i = TakeSeat(chara);
		// A negative seat index means no seat was taken.
		if (i < 0)
			return null;

		var param = new RoutineParam();
		param.actionType = ActionType.Sit;
		return CreateParam(changeState, FillParam(param, i, false));
	}
}
