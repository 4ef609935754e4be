/*
 * Sends a character to one of three spots around a gramophone, chosen by a weighted roll, to
 * sleep, crouch or sing while music plays for up to 40 seconds. It then walks the character back
 * to the entry point. ReadyToListenning starts the music and the gramophone animation once the
 * character is in place, and GramoPhoneIsPlaying is the timed wait, cut short by an abort request.
 * OnDecopartsMoving and OnFinished pass routineParam.useFlag back to the gramophone.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_GramoPhone : CharacterState_DecopartsBase
{
	private GramoPhone gramoPhone;
	private GramoPhone.RoutineParam routineParam;

	public CharacterState_Decoparts_GramoPhone(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_GramoPhone)
	{
	}

	public override void OnFinished()
	{
		// After the base finish, the gramophone is released and told whether an abort was
		// requested.
		base.OnFinished();
		if (decoparts != null)
		{
			((GramoPhone)decoparts).Finish(routineParam.useFlag, RequestingAbort());
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Waits until the end of the frame before stopping play and telling the gramophone about
		// the move.
		yield return new WaitForEndOfFrame();
		playing = false;
		if (decoparts != null)
		{
			((GramoPhone)decoparts).OnMoving(routineParam.useFlag);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (GramoPhone.RoutineParam)param_;
		gramoPhone = (GramoPhone)decoparts;
		Vector3 entryPoint = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 sleepPoint = decoparts.transform.localPosition + routineParam.sleepPoint;
		Vector3 crouchPoint = decoparts.transform.localPosition + routineParam.crouchPoint;
		Vector3 listenPoint = decoparts.transform.localPosition + routineParam.listenPoint;
		float soundTime = 40f;
		int rate = UnityEngine.Random.Range(0, 100);
		playing = true;
		// Weighted pick on a 0 to 99 roll; for example, sleepRate 20 and crouchRate 30 give sleep
		// for 0-19, crouch for 20-49 and sing for 50-99.
		if (rate < routineParam.sleepRate)
		{
			KeepGotoNoNormalize(sleepPoint);
			yield return null;
			PlayAnimeAsync(CharaAnime.SleepBegin);
			yield return null;
			// The music starts only after the sleep-begin animation, so it plays over the sleeping
			// loop.
			ReadyToListenning();
			PlayAnimeAsync(CharaAnime.Sleeping);
			yield return null;
			RunAsyncAndBlockedResume(GramoPhoneIsPlaying(soundTime));
			yield return null;
			gramoPhone.StopGramoPhoneAnimation();
			PlayAnimeAsync(CharaAnime.SleepEnd);
			yield return null;
		}
		else if (rate < routineParam.sleepRate + routineParam.crouchRate)
		{
			KeepGotoNoNormalize(crouchPoint);
			yield return null;
			ReadyToListenning();
			animeManager.PlayLoop(CharaAnime.Crouch);
			RunAsyncAndBlockedResume(GramoPhoneIsPlaying(soundTime));
			yield return null;
			gramoPhone.StopGramoPhoneAnimation();
		}
		else
		{
			KeepGotoNoNormalize(listenPoint);
			yield return null;
			ReadyToListenning();
			animeManager.PlayLoop(CharaAnime.Sing);
			RunAsyncAndBlockedResume(GramoPhoneIsPlaying(soundTime));
			yield return null;
			gramoPhone.StopGramoPhoneAnimation();
		}
		playing = false;
		GotoWalkLinerNoNormalize(entryPoint, null, 1f);
		yield return null;
	}

	private void ReadyToListenning()
	{
		gramoPhone.PlayBGM();
		gramoPhone.PlayGramoPhoneAnimation();
	}

	private IEnumerator GramoPhoneIsPlaying(float soundTime)
	{
		float t = 0f;
		SoundManager manager = EL_Singleton<SoundManager>.GetInstance();
		// Ends after soundTime seconds of frame time or on an abort request, whichever comes
		// first.
		while (!RequestingAbort() && t < soundTime)
		{
			t += Time.deltaTime;
			yield return null;
		}
	}
}
