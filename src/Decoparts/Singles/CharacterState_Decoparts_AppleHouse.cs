/*
 * Walks a cat through AppleHouse. The cat waits facing away and locks the house animations until
 * the house is idle. It opens the door, runs through the threshold to the stay point, closes the
 * door and releases the lock. It then sits facing front through a random number of house
 * animations. To leave, it locks again and waits until the house is idle and CanExitRoom allows.
 * It then goes back out through the threshold to the entry point. Every OpenDoor is paired with
 * CloseDoor and every RequestLockAnimation(true) with false.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// りんごの家（戸口から入って中で過ごし、出てくる）
/// </summary>
public class CharacterState_Decoparts_AppleHouse : CharacterState_DecopartsBase
{
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_AppleHouse(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_AppleHouse)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// decoparts can be null at this point, and Finish is skipped then.
		if (decoparts != null) {
			((AppleHouse)decoparts).Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		//元の位置に戻して扉を閉じる
		SetPosition(defaultPosition);
		((AppleHouse)decoparts).ResetDoor();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		AppleHouse.RoutineParam param = (AppleHouse.RoutineParam)param_;
		AppleHouse house = (AppleHouse)decoparts;
		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 thresholdPosition = basePosition + param.thresholdPoint;
		// The cat's starting position, which OnDecopartsMoving restores when the house is moved.
		defaultPosition = GetPosition();

		//扉が開くのを待って入る
		character.SetBack();
		SetDirection(false);
		animeManager.Play(CharaAnime.Wait);
		WaitForSecond(0.5f);
		yield return null;
		house.RequestLockAnimation(true);
		while (house.IsAnimating()) {
			yield return null;
		}
		house.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition);
		yield return null;
		GotoRunningLinerNoNormalize(basePosition + param.stayPoint);
		yield return null;
		house.CloseDoor();
		house.RequestLockAnimation(false);

		//中で過ごす
		playing = true;
		animeManager.Play(CharaAnime.Sit);
		character.SetFront();
		SetDirection(true);
		house.PlayTapAnimation();
		WaitForSecond(param.stayAnimTime);
		yield return null;
		// The int Range excludes its max, so a min of 3 and a max of 5 give 3 or 4 animations; an
		// abort request stops the loop early.
		for (int count = Random.Range(param.minStayCount, param.maxStayCount); count > 0 && !RequestingAbort(); --count) {
			house.PlayAnimation();
			WaitForSecond(param.stayAnimTime);
			yield return null;
		}

		//扉が開けられるまで待って出る
		house.RequestLockAnimation(true);
		// Polled each frame; because of the ||, CanExitRoom is only evaluated once the house has
		// stopped animating.
		while (house.IsAnimating() || !house.CanExitRoom()) {
			yield return null;
		}
		// Cleared before walking out, so the cat no longer counts as playing during the exit.
		playing = false;
		house.OpenDoor();
		GotoRunningLinerNoNormalize(thresholdPosition);
		yield return null;
		GotoRunningLinerNoNormalize(basePosition + param.entryPoint);
		yield return null;
		house.CloseDoor();
		house.RequestLockAnimation(false);
		PlayAnimeAsync(CharaAnime.Glad);
		yield return null;
	}
}
