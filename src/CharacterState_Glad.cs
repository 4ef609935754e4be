/*
 * Cheers for two loops, then, if the character cannot move from where it stands, walks it onto the
 * centre of the nearest map cell before handing over to the Walk state.
 */
using System.Collections;

public class CharacterState_Glad : CharacterStateBase
{
	public CharacterState_Glad(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Glad, CharacterStateType.Free)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		PlayAnimeAsync(CharaAnime.Glad, UnityEngine.Random.Range(2, 3));
		yield return null;

		if (IsNotMovable())
		{
			UnityEngine.Vector3 currentPosition = GetPosition();
			int currentGrid = MapController.Position2NearMapId(currentPosition);
			UnityEngine.Vector3 currentGridPosition = GetPositionByMapId(currentGrid);

			// A squared distance above 0.01 means the character is more than 0.1 units from the
			// cell centre; smaller gaps are left as they are.
			if ((currentGridPosition - currentPosition).sqrMagnitude > 0.01f)
			{
				GotoWalkLiner(currentGridPosition, null);
				yield return null;
			}
		}

		ChangeState(CharacterState.Walk, null);
	}
}
