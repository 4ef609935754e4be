/*
 * Drives a cat through a baby carriage. It walks to a point partway along the entry-to-seat line,
 * sits down the rest of the way, closes the blind and sleeps for a random time, then opens the
 * blind and walks back out. Each async call is followed by a yield before the next step starts.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ベビーカー（乗り込んで幌を閉じ、眠って降りる）
/// </summary>
public class CharacterState_Decoparts_BabyCarriage : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_BabyCarriage(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_BabyCarriage)
	{
	}

	public override void OnFinished()
	{
		// The blind is opened here as well, so it is not left closed when the state ends before
		// the routine reaches its own OpenBlind step.
		base.OnFinished();
		((BabyCarriage)decoparts).OpenBlind();
		((BabyCarriage)decoparts).Finish();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		BabyCarriage.RoutineParam routineParam = (BabyCarriage.RoutineParam)param_;
		BabyCarriage carriage = (BabyCarriage)decoparts;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.sitPoint;
		// sitStartTiming is a fraction of the way from entry to seat. For example, 0.25 puts the
		// cat a quarter of the way toward the seat, where the sit-down animation takes over.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, carriage.sitStartTiming);

		//乗り込む
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		SetDirection(false);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, toPosition, carriage.sitTime);
		yield return null;

		//幌を閉じて眠る
		playing = true;
		SetDirection(true);
		SetPosition(basePosition + routineParam.sleepPoint);
		PlayAnimeAsync(CharaAnime.SleepChairBegin);
		yield return null;
		carriage.CloseBlind();
		PlaySleepingAnimeWithRequestingAbort(Random.Range(carriage.minSleepTime, carriage.maxSleepTime));
		yield return null;
		carriage.OpenBlind();
		PlayAnimeAsync(CharaAnime.SleepChairEnd);
		yield return null;
		playing = false;

		//降りる
		SetDirection(false);
		PlayAnimeAndMoveAsync(CharaAnime.Situp, middlePosition, carriage.sitTime);
		yield return null;
		// The walk out ends at the entry point the cat came in from.
		GotoWalkLiner(fromPosition);
		yield return null;
	}
}
