/*
 * Walks a character to a snow dome's sit point, then crouches or sleeps with open eyes for a
 * random time before walking back to the entry point. Both points are relative to the dome.
 * Random.Range(0, 100) above sleepPro crouches, so sleepPro 0 sleeps only on a roll of 0.
 * OnFinished passes useMask to the dome's Finish after the base handler runs.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SnowDome : CharacterState_DecopartsBase
{
	private SnowDome.RoutineParam param;

	public CharacterState_Decoparts_SnowDome(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_SnowDome)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if ((bool)decoparts)
		{
			((SnowDome)decoparts).Finish(param.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		param = (SnowDome.RoutineParam)_param;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPoint = basePosition + param.entryPoint;
		Vector3 sitEndPoint = basePosition + param.sitPoint;
		character.SetFront();
		SetDirection(false);
		GotoWalkLinerNoNormalize(sitEndPoint);
		yield return null;
		int random = param.sleepPro;
		if (Random.Range(0, 100) > random)
		{
			animeManager.PlayLoop(CharaAnime.Crouch);
			WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime, param.maxActionTime));
			yield return null;
		}
		else
		{
			Vector3 pos = GetPosition();
			SetLookDirectionLR(decoparts.transform.localPosition, true);
			PlayAnimeAsync(CharaAnime.SleepBegin);
			yield return null;
			animeManager.PlayLoop(CharaAnime.SleepingOpenEye);
			WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime, param.maxActionTime));
			yield return null;
		}
		GotoWalkLiner(entryPoint);
		yield return null;
	}
}
