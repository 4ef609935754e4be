/*
 * Reuses the SakuraBig routes and bookkeeping, changing only the character state and adding the
 * gate-opening animation.
 */
using UnityEngine;

/// <summary>
/// 校門（門を開けて通り抜ける。経路の持ち方は SakuraBig と同じ）
/// </summary>
public class SchoolGate : SakuraBig
{
	public new enum ActionType
	{
		WALK,	//歩いて通り抜ける
		END,
	};

	[SerializeField] private string gateOpenAnimation = "SchoolGateOpen";

	SchoolGate()
	{
		changeState = CharacterState.Decoparts_SchoolGate;
	}

	public void GateOpen()
	{
		animation.Play(gateOpenAnimation);
	}
}
