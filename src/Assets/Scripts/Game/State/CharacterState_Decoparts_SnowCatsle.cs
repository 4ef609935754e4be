/*
 * Walks a character to a SnowCatsle's action point, plays one of three behaviours, then walks back
 * to the entry point. Both points are relative to the decoration. The behaviours are a fixed
 * series of Pickup and Put animations, crouching, or sleeping with open eyes. Finish receives the
 * parameter's useMask when the state finishes or the decoration is moved. OnDecopartsMoving needs
 * DecopartsRoutine to have set snowCatsle first.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SnowCatsle : CharacterState_DecopartsBase
{
	private SnowCatsle snowCatsle;

	private SnowCatsle.RoutineParam param;

	public CharacterState_Decoparts_SnowCatsle(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_SnowCatsle)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if ((bool)decoparts)
		{
			((SnowCatsle)decoparts).Finish(param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		snowCatsle.Finish(param.useMask);
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		param = (SnowCatsle.RoutineParam)_param;
		snowCatsle = (SnowCatsle)decoparts;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + param.entryPoint;
		Vector3 actionPosition = basePosition + param.actionPoint;
		character.SetFront();
		SetDirection(false);
		GotoWalkLinerNoNormalize(actionPosition);
		yield return null;
		int random = param.sleepPro;
		// Each of a random number of terms plays one Pickup, then a random number of Puts facing
		// the center. Random.Range excludes the maximum, and an abort stops both loops.
		if (param.fixedFlag)
		{
			int term_count = Random.Range(param.minTermCount, param.maxTermCount);
			int term_playCount = 0;
			while (term_playCount < term_count && !RequestingAbort())
			{
				SetLookDirection(decoparts.GetCenter());
				PlayAnimeAsync(CharaAnime.Pickup);
				yield return null;
				int action_count = Random.Range(param.minActionCount, param.maxActionCount);
				int action_playCount = 0;
				while (action_playCount < action_count && !RequestingAbort())
				{
					SetLookDirection(decoparts.GetCenter());
					PlayAnimeAsync(CharaAnime.Put);
					yield return null;
					action_playCount++;
				}
				term_playCount++;
			}
		}
		else if (Random.Range(0, 100) > random)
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
		GotoWalkLiner(entryPosition);
		yield return null;
	}
}
