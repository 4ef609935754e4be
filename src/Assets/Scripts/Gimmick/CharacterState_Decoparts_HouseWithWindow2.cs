/*
 * Plays one of three house visits for a character, chosen by actionType: looking out of the
 * window, staying inside, or sleeping on the roof. The window and inside visits share _Enter and
 * _Exit, which hold the house's animation lock while the door opens and closes. Every visit ends
 * by walking back to entryPoint. OnFinished returns the use mask through Finish, and
 * OnDecopartsMoving puts the character back at its starting position and resets the door and
 * window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 家バージョン2（扉までの経路を通って入り、窓から眺める・中で過ごす・屋根で昼寝する）
/// </summary>
public class CharacterState_Decoparts_HouseWithWindow2 : CharacterState_DecopartsBase
{
	private HouseWithWindow2.RoutineParam m_Param;
	/// <summary>
	/// The position when the routine began; OnDecopartsMoving returns the character here.
	/// </summary>
	private Vector3 m_DefaultPosition;

	public CharacterState_Decoparts_HouseWithWindow2(Character chara, CharacterAnimeManager anime)
		: base(chara, anime, CharacterState.Decoparts_HouseWithWindow2) {
	}

	public override void OnFinished() {
		base.OnFinished();
		if(decoparts != null && m_Param != null) {
			((HouseWithWindow2)decoparts).Finish(m_Param.useMask);
		}
	}

	protected override IEnumerator OnDecopartsMoving() {
		//元の位置に戻し、扉と窓を閉じる
		SetPosition(m_DefaultPosition);
		((HouseWithWindow2)decoparts).ResetDoor();
		((HouseWithWindow2)decoparts).CloseWindow();
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed) {
		m_Param = (HouseWithWindow2.RoutineParam)param_;
		HouseWithWindow2 house = (HouseWithWindow2)decoparts;
		m_DefaultPosition = GetPosition();
		playing = true;

		switch(m_Param.actionType) {
		//窓辺へ行き、窓を開けて外を眺める（寝そべることもある）
		case HouseWithWindow2.ActionType.WINDOW:
			HouseWithWindow2.EnteringAndWindow w = m_Param.enteringAndWindowParams;
			RunAsyncAndBlockedResume(_Enter(house, w.toDoorPoints, w.thresholdPoints, w.stayPoint));
			yield return null;
			GotoWalkLinerNoNormalize(new[] { w.windowFromPoint, w.windowThresholdPoint });
			yield return null;
			house.OpenWindow();
			GotoWalkLinerNoNormalize(w.windowToPoint);
			yield return null;
			character.SetFront();
			animeManager.Play(w.isLieProne ? CharaAnime.LieProne : CharaAnime.Sit);
			WaitForSecondWithRequestingAbort(Random.Range(w.minViewSec, w.maxViewSec));
			yield return null;
			// Retraces the window path back to the stay point before the window closes and the
			// exit starts.
			GotoWalkLinerNoNormalize(new[] { w.windowThresholdPoint, w.windowFromPoint, w.stayPoint });
			yield return null;
			house.CloseWindow();
			RunAsyncAndBlockedResume(_Exit(house, w.toDoorPoints, w.thresholdPoints));
			yield return null;
			break;

		//入室して過ごす
		case HouseWithWindow2.ActionType.ENTERING:
			HouseWithWindow2.Entering e = m_Param.enteringParams;
			RunAsyncAndBlockedResume(_Enter(house, e.toDoorPoints, e.thresholdPoints, e.stayPoint));
			yield return null;
			character.SetFront();
			animeManager.Play(CharaAnime.Sit);
			house.PlayTapAnimation();
			WaitForSecondWithRequestingAbort(Random.Range(e.minStaySec, e.maxStaySec));
			yield return null;
			RunAsyncAndBlockedResume(_Exit(house, e.toDoorPoints, e.thresholdPoints));
			yield return null;
			break;

		//屋根に跳び乗って昼寝する
		case HouseWithWindow2.ActionType.RIDE:
			HouseWithWindow2.Riding r = m_Param.ridingParams;
			// Roof visits skip the door entirely and need at least one landing point.
			PlayJumpMotionAsync(r.landingPoints[0]);
			yield return null;
			GotoWalkLinerNoNormalize(r.sleepPoint);
			yield return null;
			PlaySleepingAnimeWithRequestingAbort(Random.Range(r.minSleepSec, r.maxSleepSec));
			yield return null;
			GotoWalkLinerNoNormalize(r.landingPoints[0]);
			yield return null;
			PlayJumpMotionAsync(m_Param.entryPoint);
			yield return null;
			break;
		}

		playing = false;
		GotoWalkLiner(m_Param.entryPoint);
		yield return null;
	}

	//扉まで行き、扉を開けて入って明かりと煙突を点ける
	private IEnumerator _Enter(HouseWithWindow2 house, List<Vector3> toDoorPoints, List<Vector3> thresholdPoints, Vector3 stayPoint) {
		if(toDoorPoints.Count > 0) {
			GotoWalkLinerNoNormalize(toDoorPoints.ToArray());
			yield return null;
		}
		character.SetBack();
		house.RequestLockAnimation(true);
		// Waits for any running house animation to end before opening the door.
		while(house.IsAnimating()) {
			yield return null;
		}
		house.OpenDoor();
		// Copied so that adding the stay point here, and reversing in _Exit, leave the param's
		// lists unchanged.
		List<Vector3> route = new List<Vector3>(thresholdPoints);
		route.Add(stayPoint);
		GotoRunningLinerNoNormalize(route.ToArray());
		yield return null;
		house.CloseDoor();
		house.RequestLockAnimation(false);
		house.SetLight(true);
		house.SetSmog(true);
	}

	//退室できるまで待ち、来た経路を戻って出る
	private IEnumerator _Exit(HouseWithWindow2 house, List<Vector3> toDoorPoints, List<Vector3> thresholdPoints) {
		house.RequestLockAnimation(true);
		// Also waits until CanExitRoom allows leaving.
		while(house.IsAnimating() || !house.CanExitRoom()) {
			yield return null;
		}
		house.OpenDoor();
		List<Vector3> route = new List<Vector3>(thresholdPoints);
		route.Reverse();
		GotoRunningLinerNoNormalize(route.ToArray());
		yield return null;
		house.CloseDoor();
		house.RequestLockAnimation(false);
		List<Vector3> back = new List<Vector3>(toDoorPoints);
		back.Reverse();
		back.Add(m_Param.entryPoint);
		GotoWalkLinerNoNormalize(back.ToArray());
		yield return null;
	}
}
