/*
 * Drives a character through a snow brick house in one of two routines picked by the routine
 * parameter's state. In one, the character enters through the door, sits inside with the light on,
 * then leaves. In the other, it goes behind the house, jumps onto the roof and slides down a
 * route. DecopartsRoutine stores the parameter and house in fields that the nested coroutines
 * read. NyankoEnteringHouse records the start position, so OnDecopartsMoving can put the character
 * back and reset the door, light and slide before handing off to the base handler. OnFinished
 * restores the shadow, which the roof jump hides, and tells the house to finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SnowBrickHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set by DecopartsRoutine before either nested routine starts; supplies the entry, threshold
	/// and stay offsets, reach times and stay counts used below.
	/// </summary>
	private SnowBrickHouse.RoutineParam routineParam;

	private SnowBrickHouse decoHouse;

	/// <summary>
	/// Starts at zero and changes only when the entering routine begins; OnDecopartsMoving snaps
	/// the character back to it.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_SnowBrickHouse(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_DecoHouse)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		// Unity's bool conversion is false for a destroyed object, so Finish is skipped once the
		// decoration is gone.
		if ((bool)decoparts)
		{
			((SnowBrickHouse)decoparts).Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Undoes the position, scale, rotation, door, light and slide state that either routine
		// may leave. It passes false to SemaphoreForSlide, as LetsSliding does when its slide
		// ends.
		SetPosition(defaultPosition);
		RestoreShadow();
		if ((bool)decoparts)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		((SnowBrickHouse)decoparts).ResetDoor();
		((SnowBrickHouse)decoparts).SemaphoreForSlide(false);
		((SnowBrickHouse)decoparts).SetLight(on: false, effect: true);
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SnowBrickHouse.RoutineParam)param_;
		decoHouse = (SnowBrickHouse)decoparts;
		// A state other than Enter or Sliding starts no routine, and the coroutine ends after one
		// frame.
		if (routineParam.state == SnowBrickHouse.AnimeState.Enter)
		{
			RunAsyncAndBlockedResume(NyankoEnteringHouse(resumed));
		}
		else if (routineParam.state == SnowBrickHouse.AnimeState.Sliding)
		{
			RunAsyncAndBlockedResume(NyankoSlidingAtRoof(resumed));
		}
		yield return null;
	}

	private IEnumerator NyankoSlidingAtRoof(bool resumed)
	{
		Vector3 basePosition = decoHouse.transform.localPosition;
		Vector3 entryPosition = basePosition + routineParam.entryPoint;
		Vector3 thresholdPosition = basePosition + routineParam.thresholdPoint;
		Vector3 stayPosition = basePosition + routineParam.stayPoint;
		// playing stays true from here until the exit jump, covering the walk behind the house,
		// the roof jump and the slide.
		playing = true;
		RunAsyncAndBlockedResume(GoBehindTheHouse());
		yield return null;
		Vector3 jumpPos = decoHouse.GetRoofPoint();
		// Faces right when the character is left of the roof point, otherwise left; an equal x is
		// not less, so it faces left.
		character.Direction = ((!(character.transform.localPosition.x < jumpPos.x)) ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT);
		// The shadow is hidden only for the jump up, and shown again once the character is on the
		// roof.
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(jumpPos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		animeManager.SetActiveShadow(true);
		RunAsyncAndBlockedResume(LetsSliding());
		yield return null;
		Vector3 exitPosition = decoHouse.GetExitPoint();
		SetLookDirection(exitPosition);
		PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
		playing = false;
	}

	private IEnumerator GoBehindTheHouse()
	{
		// Runs to every route point in order; an empty route leads straight to the roof jump.
		Vector3[] route = decoHouse.GetRouteForBehindTheHouse();
		for (int i = 0; i < route.Length; i++)
		{
			GotoRunningLinerNoNormalize(route[i]);
			yield return null;
		}
	}

	private IEnumerator LetsSliding()
	{
		Vector3[] route = decoHouse.GetSLideRoute();
		float[] slideTime = decoHouse.GetSlideTime();
		KeepGotoNoNormalize(decoHouse.GetWaitPoint());
		yield return null;
		animeManager.PlayLoop(CharaAnime.Wait);
		// Asks the house with SemaphoreForSlide(true) every frame until it returns true,
		// reapplying the not-entering orientation meanwhile. The false calls after the slide and
		// in OnDecopartsMoving are the matching release.
		bool semaphore = false;
		while (!semaphore)
		{
			UpdateCharacterDivision(semaphore);
			semaphore = decoHouse.SemaphoreForSlide(true);
			yield return null;
		}
		// Segment i-1 to i takes slideTime[i-1] seconds, so slideTime needs at least route.Length
		// - 1 entries. E.g. three points with times {1, 2} slide 1 s to the middle point and then
		// 2 s to the end.
		SetPosition(route[0]);
		for (int i = 1; i < route.Length; i++)
		{
			float now = 0f;
			animeManager.PlayLoop(CharaAnime.Sit);
			SetLookDirection(route[i]);
			while (now < slideTime[i - 1])
			{
				// Time is added after positioning, so a segment's last frame stops just short of
				// route[i]. The next segment starts exactly at that point.
				Vector3 position = Vector3.Lerp(route[i - 1], route[i], now / slideTime[i - 1]);
				SetPosition(position);
				now += Time.deltaTime;
				yield return null;
			}
		}
		semaphore = decoHouse.SemaphoreForSlide(false);
	}

	private IEnumerator NyankoEnteringHouse(bool resumed)
	{
		// Saved so that OnDecopartsMoving can return the character to where entering began.
		defaultPosition = GetPosition();
		Vector3 basePosition = decoHouse.transform.localPosition;
		Vector3 entryPosition = basePosition + routineParam.entryPoint;
		Vector3 thresholdPosition = basePosition + routineParam.thresholdPoint;
		Vector3 stayPosition = basePosition + routineParam.stayPoint;
		UpdateCharacterDivision(true);
		animeManager.Play(CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		// The door opens only after the lock request and once the house no longer reports that it
		// is animating.
		decoHouse.RequestLockAnimation(enable: true);
		while (decoHouse.IsAnimating())
		{
			yield return null;
		}
		decoHouse.OpenDoor();
		animeManager.Play(CharaAnime.Run);
		float now = 0f;
		// Time is added before the Lerp, and Vector3.Lerp clamps t to 1, so the last frame lands
		// exactly on the target. E.g. 0.5 s at 0.2 s frames gives t = 0.4, 0.8, then 1.2 clamped
		// to 1.
		while (now < routineParam.thresholdPointReachTime)
		{
			now += Time.deltaTime;
			Vector3 position = Vector3.Lerp(entryPosition, thresholdPosition, now / routineParam.thresholdPointReachTime);
			SetPosition(position);
			yield return null;
		}
		yield return null;
		animeManager.Play(CharaAnime.Run);
		now = 0f;
		while (now < routineParam.stayPointReachTime)
		{
			now += Time.deltaTime;
			Vector3 position2 = Vector3.Lerp(thresholdPosition, stayPosition, now / routineParam.stayPointReachTime);
			SetPosition(position2);
			yield return null;
		}
		yield return null;
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(enable: false);
		// playing is true only while seated inside, from here until the character stands up.
		playing = true;
		decoHouse.SetLight(on: true, effect: false);
		animeManager.Play(CharaAnime.Sit);
		Vector3 sitDownPosition = character.transform.localPosition;
		// Moves 0.1 along +z while seated; the Vector3.back shift after the stay returns the
		// character to the same depth.
		sitDownPosition += Vector3.forward * 0.1f;
		SetPosition(sitDownPosition);
		UpdateCharacterDivision(false);
		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
		yield return null;
		// Unity's integer Random.Range excludes the maximum, so min 2 and max 5 give 2 to 4 extra
		// stays after the first. An abort request cuts the loop short.
		int stayCount = Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
		while (stayCount > 0 && !RequestingAbort())
		{
			RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
			yield return null;
			stayCount--;
		}
		decoHouse.RequestLockAnimation(enable: true);
		// Leaving waits until the house has stopped animating and also allows leaving the room.
		while (decoHouse.IsAnimating() || !decoHouse.CanExitRoom())
		{
			yield return null;
		}
		Vector3 sitUpPosition = character.transform.localPosition;
		sitUpPosition += Vector3.back * 0.1f;
		SetPosition(sitUpPosition);
		playing = false;
		decoHouse.SetLight(on: false, effect: false);
		decoHouse.OpenDoor();
		animeManager.Play(CharaAnime.Run);
		now = 0f;
		while (now < routineParam.stayPointReachTime)
		{
			now += Time.deltaTime;
			Vector3 position3 = Vector3.Lerp(stayPosition, thresholdPosition, now / routineParam.stayPointReachTime);
			SetPosition(position3);
			yield return null;
		}
		yield return null;
		SetNormalizePosition();
		animeManager.Play(CharaAnime.Run);
		now = 0f;
		while (now < routineParam.thresholdPointReachTime)
		{
			now += Time.deltaTime;
			Vector3 position4 = Vector3.Lerp(thresholdPosition, entryPosition, now / routineParam.thresholdPointReachTime);
			SetPosition(position4);
			yield return null;
		}
		yield return null;
		decoHouse.CloseDoor();
		decoHouse.RequestLockAnimation(enable: false);
		// Random.Range(0, 4) yields 0 to 3; a 3 matches no case, so the character simply stands
		// after leaving.
		switch (Random.Range(0, 4))
		{
		case 0:
			PlayAnimeAsync(CharaAnime.Glad);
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
	}

	protected IEnumerator _FirstStayAnimation(float animTime)
	{
		SnowBrickHouse decoHouse = (SnowBrickHouse)decoparts;
		decoHouse.PlayTapAnimation();
		for (float now = 0f; now < animTime; )
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(1f);
	}

	protected IEnumerator _StayAnimation(float animTime)
	{
		SnowBrickHouse decoHouse = (SnowBrickHouse)decoparts;
		decoHouse.PlayAnimation();
		for (float now = 0f; now < animTime; )
		{
			now += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
	}

	/// <summary>
	/// Entering faces the back and leaving faces the front. objManager.TurnFlag mirrors the side:
	/// when it is set, entering picks left and leaving picks right.
	/// </summary>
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
