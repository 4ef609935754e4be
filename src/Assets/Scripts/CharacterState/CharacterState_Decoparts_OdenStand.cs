/*
 * Walks a character to an oden stand seat and sits down. It stays while the stand's facility is
 * still cooking and has waiting items, up to a random time, then gets up and walks back to the
 * entry point. If the stand is flagged closed, the character plays an angry reaction instead,
 * clears the flag and ends without moving.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_OdenStand : CharacterState_DecopartsBase
{
	private OdenStand.RoutineParam routineParam;

	private OdenStand odenStand;

	public CharacterState_Decoparts_OdenStand(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_OdenStand)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null)
		{
			((OdenStand)decoparts).Finish(routineParam.useMask);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (OdenStand.RoutineParam)param_;
		odenStand = (OdenStand)decoparts;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.sitPoint;
		// Splits the entry-to-seat line at sitStartTiming: 0.5 gives the halfway point, where
		// walking stops and the sit-down slide starts.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.sitStartTiming);
		if (odenStand.closeOdenStand)
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
			odenStand.closeOdenStand = false;
			yield break;
		}
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		SetLookDirection(fromPosition);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, toPosition, routineParam.sitTime);
		yield return null;
		SetPosition(toPosition);
		SetLookDirection(decoparts.GetCenter());
		animeManager.PlayLoop(CharaAnime.Sit2);
		float t = UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime);
		float deltaTime = 0f;
		// Leaves as soon as an abort is requested, cooking has not started (m_CookingStartTime is
		// 0 or less), the wait list is empty or the random time has passed.
		while (!RequestingAbort() && routineParam.facility.m_CookingStartTime > 0 && routineParam.facility.GetWaitItemList().Count > 0 && t > deltaTime)
		{
			deltaTime += Time.deltaTime;
			yield return null;
		}
		SetLookDirection(fromPosition);
		PlayAnimeAndMoveAsync(CharaAnime.Situp2, middlePosition, routineParam.sitTime);
		yield return null;
		SetPosition(middlePosition);
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
