/*
 * Makes a character sit on the bench and then either sleep or rest for a random time before
 * getting up and walking back to where it entered. Every position is an offset from the bench's
 * local position. The sit-down and stand-up are slides between a middle point and the sit point,
 * timed by sitTime. OnFinished calls Finish on the bench with the stored param's useMask, so it
 * relies on DecopartsRoutine having stored routineParam.
 */
using System.Collections;

public class CharacterState_Decoparts_WhiteBench : CharacterState_DecopartsBase
{
	private WhiteBench.RoutineParam routineParam;

    public CharacterState_Decoparts_WhiteBench(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_WhiteBench)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		if (decoparts != null)
	    {
	        (decoparts as WhiteBench).Finish(routineParam.useMask);
	    }
	}

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = param_ as WhiteBench.RoutineParam;

	    UnityEngine.Vector3 basePosition  = decoparts.transform.localPosition;
		UnityEngine.Vector3 fromPosition  = basePosition + routineParam.entryPoint;
		UnityEngine.Vector3 toPosition    = basePosition + routineParam.sitPoint;
	    // The slide into the seat starts part-way along entry to sit. For example, entry (0,0,0),
	    // sit (2,0,0) and sitStartTiming 0.25 give a middle point of (0.5,0,0) from the bench.
	    UnityEngine.Vector3 middlePosition= UnityEngine.Vector3.Lerp(fromPosition, toPosition, routineParam.sitStartTiming);

		KeepGotoNoNormalize(middlePosition); yield return null;
		SetDirection(false);
		
	    animeManager.Play(CharaAnime.Sitdown);
		// Slides from the middle point to the seat over sitTime seconds while Sitdown plays. If
		// sitTime is 0 or less the loop never runs, and the following SetPosition places the
		// character directly.
		for (float t=0.0F, time=routineParam.sitTime; t<time; )
		{
			t+=UnityEngine.Time.deltaTime;
			SetPosition(UnityEngine.Vector3.Lerp( middlePosition, toPosition, t/time));
			yield return null;
		}
		SetPosition(toPosition);

		// While sleeping, playing is true, the facing is flipped and the character sits at
		// sleepPoint. Both are undone before standing up.
		if (routineParam.sleep)
		{
            this.playing = true;
			this.SetDirection(true);
			this.SetPosition(basePosition + routineParam.sleepPoint);
			PlayAnimeAsync(CharaAnime.SleepChairBegin);             yield return null;
		    // The sleep length is drawn at random between minActionTime and maxActionTime; the
		    // resting branch uses the same range.
		    PlaySleepingAnimeWithRequestingAbort(UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime));
			yield return null;
		    PlayAnimeAsync(CharaAnime.SleepChairEnd);               yield return null;
		    this.SetDirection(false);
            this.playing = false;
		}
		else
		{
		    animeManager.PlayLoop(CharaAnime.Sit);
		    WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime));
		    yield return null;
		}

		animeManager.Play(CharaAnime.Situp);
		// Reverses the sit-down slide back to the middle point, then snaps there in case the loop
		// did not run.
		for (float t=0.0F, time=routineParam.sitTime; t<time; )
		{
			t+=UnityEngine.Time.deltaTime;
			SetPosition(UnityEngine.Vector3.Lerp(toPosition, middlePosition, t/time));
			yield return null;
		}
		SetPosition(middlePosition);

		// Walks from the middle point back out to the entry point.
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
