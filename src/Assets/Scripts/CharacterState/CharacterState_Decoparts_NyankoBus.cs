/*
 * Drives a character through a ride on a bus decoration: it walks to the door, jumps in, rides
 * standing or seated for a random number of stay cycles, then jumps out and walks back to its
 * entry point. DecopartsRoutine gets its waypoints from the bus's Assign result, kept in
 * routineParam, and adds each offset to the bus's local position. Around each jump the bus's door
 * is opened and closed and its animation lock is set, and the character waits while the bus is
 * still animating. OnFinished passes routineParam.useFlag back to the bus's Finish, so it relies
 * on Assign having been called by DecopartsRoutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_NyankoBus : CharacterState_DecopartsBase
{
	private NyankoBus.RoutineParam routineParam;

	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_NyankoBus(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_NyankoBus)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null)
		{
			((NyankoBus)decoparts).Finish(routineParam.useFlag);
			animeManager.SetActiveShadow(true);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (decoparts != null)
		{
			// Puts the bus back to unit scale and zero rotation and resets its door and parameters
			// before the base move step runs.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			((NyankoBus)decoparts).ResetDoor();
			((NyankoBus)decoparts).ResetParam();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		// Turns the shadow back on after the base move, because DecopartsRoutine hides it around
		// each jump.
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		NyankoBus nyankoBus = (NyankoBus)decoparts;
		// The parameters come from Assign, not from param_, which this routine does not read.
		routineParam = nyankoBus.Assign(character);
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + routineParam.entryPoint;
		Vector3 middlePosition = basePosition + routineParam.middlePoint;
		Vector3 jumpPosition = basePosition + routineParam.jumpPoint;
		Vector3 actionPosition = basePosition + routineParam.actionPoint;
		// Entering turns the character to face the back, and left or right depending on
		// objManager.TurnFlag.
		UpdateCharacterDivision(IsEnteringRoom: true);
		animeManager.Play(CharaAnime.Wait, null);
		yield return new WaitForSeconds(0.5f);
		// After a half-second pause, locks the bus's animation and waits until the bus is idle
		// before the door opens.
		nyankoBus.RequestLockAnimation(true);
		while (nyankoBus.IsAnimating())
		{
			yield return null;
		}
		nyankoBus.OpenDoor();
		SetLookDirection(middlePosition);
		GotoWalkLinerNoNormalize(middlePosition);
		yield return null;
		SetLookDirection(jumpPosition);
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, 0.01f);
		yield return null;
		animeManager.SetActiveShadow(true);
		nyankoBus.CloseDoor();
		nyankoBus.RequestLockAnimation(false);
		// Stays true only while the character is aboard, between the jump in and the walk back to
		// the door.
		playing = true;
		if (routineParam.standing)
		{
			GotoWalkLinerNoNormalize(actionPosition);
			yield return null;
			// A standing rider faces away from the jump side: for example, jump.x 0 and action.x 1
			// give Left. Seated riders at the sitDirection line get the opposite direction.
			Character.DIRECTION standDirection = ((jumpPosition.x < actionPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
			character.Direction = standDirection;
			animeManager.Play(CharaAnime.Wait, null);
		}
		else
		{
			// Splits the jump-to-action line at actionStartTiming: 0.3 gives a point 30% of the
			// way from jumpPosition.
			Vector3 sitMiddlePosition = Vector3.Lerp(jumpPosition, actionPosition, routineParam.actionStartTiming);
			KeepGotoNoNormalize(sitMiddlePosition);
			Character.DIRECTION sitDirection = ((jumpPosition.x < actionPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown, null);
			float t = 0f;
			float time = routineParam.actionTime;
			// Slides from jumpPosition to actionPosition over actionTime. On the last frame t /
			// time can pass 1, and Vector3.Lerp clamps it to the end point.
			while (t < time)
			{
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(jumpPosition, actionPosition, t / time));
				yield return null;
			}
			character.Direction = sitDirection;
			// The integer Range excludes its upper bound, so the result is 0 or 1: 1 loops Sit and
			// 0 loops SitSide_ShakeHand.
			switch (UnityEngine.Random.Range(0, 2))
			{
			case 1:
				animeManager.PlayLoop(CharaAnime.Sit);
				break;
			default:
				animeManager.PlayLoop(CharaAnime.SitSide_ShakeHand);
				break;
			}
		}
		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime), null, null);
		yield return null;
		// The integer upper bound is exclusive: min 2 and max 5 give 2 to 4 stay cycles. An abort
		// request ends the loop early.
		int stayCount = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
		while (stayCount > 0 && !RequestingAbort())
		{
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime), null, null);
			yield return null;
			stayCount--;
		}
		nyankoBus.RequestLockAnimation(true);
		// The rider leaves only when the bus has stopped animating and CanExitRoom allows it.
		while (nyankoBus.IsAnimating() || !nyankoBus.CanExitRoom())
		{
			yield return null;
		}
		if (routineParam.standing)
		{
			GotoWalkLinerNoNormalize(jumpPosition);
			yield return null;
		}
		else
		{
			Vector3 sitUpPosition = character.transform.localPosition;
			// A seated rider is first nudged 0.1 along Vector3.back (negative z) before walking to
			// the jump point.
			sitUpPosition += Vector3.back * 0.1f;
			SetPosition(sitUpPosition);
			GotoWalkLinerNoNormalize(jumpPosition);
			yield return null;
		}
		playing = false;
		nyankoBus.OpenDoor();
		animeManager.SetActiveShadow(false);
		SetLookDirection(middlePosition);
		PlayJumpMotionAsync(middlePosition, DEFAULT_JUMP_SPEED, 0.1f);
		yield return null;
		animeManager.SetActiveShadow(true);
		nyankoBus.CloseDoor();
		nyankoBus.RequestLockAnimation(false);
		// Range(0, 4) yields 0 to 3. Value 3 has no case, so the character plays no reaction.
		switch (UnityEngine.Random.Range(0, 4))
		{
		case 0:
			PlayAnimeAsync(CharaAnime.GladMute, 3, false);
			yield return null;
			break;
		case 1:
			PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
			break;
		case 2:
			PlayAnimeAsync(CharaAnime.Tumble);
			yield return null;
			PlayAnimeAsync(CharaAnime.Surprise);
			yield return null;
			break;
		}
		GotoWalkLinerNoNormalize(entryPosition);
		yield return null;
		nyankoBus.CatCount(true);
	}

	/// <summary>
	/// Starts the bus's tap animation, then waits animTime seconds plus one more second.
	/// </summary>
	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		NyankoBus decoHouse = (NyankoBus)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayTapAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// Plays the bus animation, then waits animTime plus a random 0.1 to 0.5 seconds.
	/// </summary>
	protected IEnumerator _StayAnimation(float animTime)
	{
		NyankoBus decoHouse = (NyankoBus)decoparts;
		float now = 0f;
		float limit = animTime;
		decoHouse.PlayAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			character.SetBack();
			if (objManager.TurnFlag)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}
		else
		{
			character.SetFront();
			if (objManager.TurnFlag)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}
}
