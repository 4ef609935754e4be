/*
 * Walks a character to a rock, swings a pickaxe twice, creating particles and then starting the
 * rock's destruction, and returns it to where it stood next to the rock. The rock is reserved
 * first; if that fails the state stops before any movement.
 */
using System;
using System.Collections;

using UnityEngine;

public class CharacterState_RockDestroy : CharacterStateBase
{
	public CharacterState_RockDestroy(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.RockDestroy, CharacterStateType.Work)
	{
	}

	/// <summary>
	/// Returns false for a missing rock or when DestroyReserve throws, so a failed reservation just
	/// ends the routine.
	/// </summary>
	bool _RockDestroyReserve(RockManager rock)
	{
		if (rock == null)
		{
			return false;
		}

		bool result = true;
		try
		{
			rock.DestroyReserve();
		}
		catch (Exception)
		{
			result = false;
		}

		return result;
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		GameObject obj = (GameObject)param;
		RockManager rock = obj.GetComponent<RockManager>();
		ObjectManager objManager = obj.GetComponent<ObjectManager>();

		if (!_RockDestroyReserve(rock))
		{
			yield break;
		}

		GotoRunning(objManager, new Vector2Int[] { new Vector2Int(0, 0), new Vector2Int(1, 1) }, false);
		yield return null;

		// The spot reached beside the rock is stored so the character walks back there after
		// working.
		Vector3 resumePosition = GetPosition();
		// The character works from the side it approached from: if the rock's x is less than the
		// character's, it stands 1.2 to the right, otherwise 1.2 to the left.
		Vector3 resumePointAndOffset = new Vector3((obj.transform.localPosition.x < GetPosition().x) ? 1.2f : -1.2f, 1f, 1f);
		resumePointAndOffset = CharacterStateBase.NormalizePosition(resumePointAndOffset);
		GotoRunningLiner(objManager.transform.localPosition + resumePointAndOffset, false, true);
		yield return null;

		// The first six swings only create particles; the second six start the rock's destruction
		// through the callback.
		PlayAnimeAsync(CharaAnime.Pickaxe, 6, delegate ()
		{
			rock.CreateParticle();
			return;
		});
		yield return null;

		PlayAnimeAsync(CharaAnime.Pickaxe, 6, delegate ()
		{
			rock.DestroyStart();
			return;
		});
		yield return null;

		RunAsyncAndBlockedResume(this.GladOrFarmCare());
		yield return null;

		GotoWalkLiner(resumePosition, null);
		yield return null;
	}
}
