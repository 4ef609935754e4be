/*
 * Drives a cat through one of three routines at a HouseWithWindow decoration, chosen by the
 * param's actionType: window watching, staying inside, or napping on the roof. DecopartsRoutine
 * stores the param and the cat's start position in fields. OnFinished passes the stored useMask to
 * the house's Finish. OnDecopartsMoving puts the cat back and shuts the door and window. _Enter
 * and _Exit share one door sequence: lock the house animation, wait while it animates, open the
 * door, run through the threshold, close the door and unlock.
 */
using UnityEngine;
using System.Collections;

/// <summary>
///  家バージョン1（窓から外を眺める・入室して過ごす・屋根に乗って昼寝する）
/// </summary>
public class CharacterState_Decoparts_HouseWithWindow : CharacterState_DecopartsBase
{
    /// <summary>
    /// Stays null until DecopartsRoutine runs, which is why OnFinished checks it before calling
    /// Finish.
    /// </summary>
    private HouseWithWindow.RoutineParam m_Param;
    /// <summary>
    /// Captured at routine start; OnDecopartsMoving snaps the cat back here.
    /// </summary>
    private Vector3 m_DefaultPosition;

    public CharacterState_Decoparts_HouseWithWindow(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_HouseWithWindow)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        // Skipped when no routine has started, since m_Param would still be null.
        if (decoparts != null && m_Param != null) {
            ((HouseWithWindow)decoparts).Finish(m_Param.useMask);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // 元の位置に戻し、扉と窓を閉じる
        SetPosition(m_DefaultPosition);
        ((HouseWithWindow)decoparts).ResetDoor();
        ((HouseWithWindow)decoparts).CloseWindow();
        // The reset happens first, so the base moving logic starts from the start position with
        // the door and window closed.
        return base.OnDecopartsMoving();
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // The cast assumes a HouseWithWindow.RoutineParam; any other type throws
        // InvalidCastException.
        m_Param = (HouseWithWindow.RoutineParam)param_;
        HouseWithWindow house = (HouseWithWindow)decoparts;
        m_DefaultPosition = GetPosition();
        // Stays true for the whole action and is cleared only before the final walk back.
        playing = true;

        switch (m_Param.actionType) {
        // 窓辺へ行き、窓を開けて外を眺める
        case HouseWithWindow.ActionType.WINDOW:
            HouseWithWindow.EnteringAndWindow w = m_Param.enteringAndWindowParams;
            RunAsyncAndBlockedResume(_Enter(house, w.thresholdPoint, w.stayPoint));
            yield return null;
            // The window opens only after this walk through windowFromPoint and
            // windowThresholdPoint.
            GotoWalkLinerNoNormalize(new[] { w.windowFromPoint, w.windowThresholdPoint });
            yield return null;
            house.OpenWindow();
            GotoWalkLinerNoNormalize(w.windowToPoint);
            yield return null;
            character.SetFront();
            animeManager.Play(CharaAnime.Sit);
            // The float Random.Range picks any time between the two bounds, e.g. 3 and 8 gives 3
            // to 8 seconds.
            WaitForSecondWithRequestingAbort(Random.Range(w.minViewSec, w.maxViewSec));
            yield return null;
            // Retraces the window path and continues to stayPoint, so _Exit starts from inside the
            // room.
            GotoWalkLinerNoNormalize(new[] { w.windowThresholdPoint, w.windowFromPoint, w.stayPoint });
            yield return null;
            house.CloseWindow();
            RunAsyncAndBlockedResume(_Exit(house, w.thresholdPoint));
            yield return null;
            break;

        // 入室して過ごす
        case HouseWithWindow.ActionType.ENTERING:
            HouseWithWindow.Entering e = m_Param.enteringParams;
            RunAsyncAndBlockedResume(_Enter(house, e.thresholdPoint, e.stayPoint));
            yield return null;
            character.SetFront();
            animeManager.Play(CharaAnime.Sit);
            house.PlayTapAnimation();
            WaitForSecondWithRequestingAbort(Random.Range(e.minStaySec, e.maxStaySec));
            yield return null;
            RunAsyncAndBlockedResume(_Exit(house, e.thresholdPoint));
            yield return null;
            break;

        // 屋根に跳び乗って昼寝する
        case HouseWithWindow.ActionType.RIDE:
            HouseWithWindow.Riding r = m_Param.ridingParams;
            // Only landingPoints[0] is used, for both the jump up and the walk back, so the array
            // needs at least one point.
            PlayJumpMotionAsync(r.landingPoints[0]);
            yield return null;
            GotoWalkLinerNoNormalize(r.sleepPoint);
            yield return null;
            PlaySleepingAnimeWithRequestingAbort(Random.Range(r.minSleepSec, r.maxSleepSec));
            yield return null;
            GotoWalkLinerNoNormalize(r.landingPoints[0]);
            yield return null;
            // Lands on the shared entryPoint that every action returns to.
            PlayJumpMotionAsync(m_Param.entryPoint);
            yield return null;
            break;
        }

        // An actionType outside the three cases skips straight here.
        playing = false;
        GotoWalkLiner(m_Param.entryPoint);
        yield return null;
    }

    /// <summary>
    ///  扉を開けて入り、明かりと煙突を点ける
    /// </summary>
    private IEnumerator _Enter(HouseWithWindow house, Vector3 thresholdPoint, Vector3 stayPoint)
    {
        character.SetBack();
        // Locks first, then waits until the house stops animating before the door opens.
        house.RequestLockAnimation(true);
        while (house.IsAnimating()) {
            yield return null;
        }
        house.OpenDoor();
        GotoRunningLinerNoNormalize(thresholdPoint);
        yield return null;
        GotoRunningLinerNoNormalize(stayPoint);
        yield return null;
        // The door closes and the lock is released only after the cat reaches stayPoint; light and
        // smoke come on last.
        house.CloseDoor();
        house.RequestLockAnimation(false);
        house.SetLight(true);
        house.SetSmog(true);
    }

    /// <summary>
    ///  退室できるまで待って扉から出る
    /// </summary>
    private IEnumerator _Exit(HouseWithWindow house, Vector3 thresholdPoint)
    {
        house.RequestLockAnimation(true);
        // Unlike entering, leaving also waits for CanExitRoom, which can hold the cat inside for
        // extra frames.
        while (house.IsAnimating() || !house.CanExitRoom()) {
            yield return null;
        }
        house.OpenDoor();
        GotoRunningLinerNoNormalize(thresholdPoint);
        yield return null;
        // Reads m_Param, so DecopartsRoutine must set it before _Exit runs.
        GotoRunningLinerNoNormalize(m_Param.entryPoint);
        yield return null;
        house.CloseDoor();
        house.RequestLockAnimation(false);
    }
}
