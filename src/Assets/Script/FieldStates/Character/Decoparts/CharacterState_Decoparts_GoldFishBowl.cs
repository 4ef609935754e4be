/*
 * Walks a character to the sit point of a fish-bowl decoration, has it crouch or sleep there for a
 * random time, then walks it back to the entry point. OnFinished releases the bowl with the stored
 * param.useMask.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_GoldFishBowl : CharacterState_DecopartsBase
{
	private GoldFishBowl.RoutineParam param;

	public CharacterState_Decoparts_GoldFishBowl(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_GoldFishBowl)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null)
		{
			((GoldFishBowl)decoparts).Finish(param.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		param = (GoldFishBowl.RoutineParam)_param;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPoint = basePosition + param.entryPoint;
		Vector3 sitEndPoint = basePosition + param.sitPoint;
		character.SetFront();
		SetDirection(false);
		GotoWalkLinerNoNormalize(sitEndPoint, null, 1f);
		yield return null;
		int random = param.sleepPro;
		// The roll is 0 to 99, and sleeping wins when it is at most sleepPro; for example,
		// sleepPro 30 gives 31 sleeping rolls out of 100.
		if (UnityEngine.Random.Range(0, 100) > random)
		{
			animeManager.PlayLoop(CharaAnime.Crouch);
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minActionTime, param.maxActionTime));
			yield return null;
		}
		else
		{
			Vector3 pos = GetPosition();
			// Faces the bowl before lying down.
			SetLookDirectionLR(decoparts.transform.localPosition, true);
			PlayAnimeAsync(CharaAnime.SleepBegin);
			yield return null;
			animeManager.PlayLoop(CharaAnime.SleepingOpenEye);
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minActionTime, param.maxActionTime));
			yield return null;
		}
		GotoWalkLiner(entryPoint, null);
		yield return null;
	}
}
