/*
 * Holds a character in a looping wait animation indefinitely, while its traits still allow it to
 * be touched, moved and locked; the routine never ends on its own.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_ShopWait : CharacterStateBase
{
	public CharacterState_ShopWait(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.ShopWait, CharacterStateType.Play)
	{
		RoutineTraits =
			Character.ROUTINE_TRAITS.CanTouching |
			Character.ROUTINE_TRAITS.CanMoving |
			Character.ROUTINE_TRAITS.CanLocked;
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		PlayLoop(CharaAnime.Wait);
		while (true)
		{
			yield return null;
		}
	}
}
