/*
 * Puts a character to sleep for a random time and wakes it, with a tap reaction that may wake it
 * or let it fall asleep again. The tap reaction sets backToSleeping, which both stops the current
 * sleep wait through the predicate and makes Routine loop into another sleep. When the character
 * can no longer move it is sent to JumpToSpaceRoutine.
 */
using System.Collections;

using UnityEngine;

public class CharacterState_Sleep : CharacterStateBase
{
	public CharacterState_Sleep(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Sleep, CharacterStateType.Play)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;

		DefaultTapReaction = TapReactionContext.CreateRoutine(_TapReaction);

		RegisterInterrupt(IsNotMovableLight, JumpToSpaceRoutine);
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;

		do
		{
			// Cleared before each sleep, so only a tap during that sleep can request another one.
			backToSleeping = false;
			// The predicate returns backToSleeping, so a tap that chooses to sleep again ends the
			// current wait early.
			PlaySleepingAnimeWithRequestingAbort(UnityEngine.Random.Range(Param.MinSleepTime, Param.MaxSleepTime),
				delegate () { return backToSleeping; });
			yield return null;
		}
		while (backToSleeping && !RequestingAbort());

		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;

		QuitCurrentState();
	}

	private IEnumerator _TapReaction()
	{
		CharaAnime currentAnime = animeManager.CurrentAnime;

		// A tap while already waking up is ignored.
		if(currentAnime == CharaAnime.SleepEnd)
		{
			yield break;
		}

		// AngryInSleeping and ReSleep are percentage chances rolled against 0 to 99.
		if (UnityEngine.Random.Range(0, 100) < Param.AngryInSleeping)
		{
			PlayAnimeAsync(CharaAnime.Angry, true);
			yield return null;
		}
		else
		{
			PlayAnimeAsync(CharaAnime.Surprise, true);
			yield return null;
		}

		if (RequestingAbort())
		{
			QuitCurrentState();
			yield break;
		}

		if (UnityEngine.Random.Range(0, 100) < Param.ReSleep)
		{
			// Setting backToSleeping makes Routine's loop run another sleep instead of waking.
			PlayAnimeAsync(CharaAnime.SleepBegin);
			backToSleeping = true;
			yield return null;
		}
		else
		{
			QuitCurrentState();
			yield return null;
		}
	}

	private bool backToSleeping;
}
