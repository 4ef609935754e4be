/*
 * Drives a character through a scripted visit to a TangledHouse decoration as a small state
 * machine. DecopartsRoutine starts at TO_ROPE and dispatches on m_ActionType each pass, and each
 * _Action step does its moves and animations and then writes the next step. The sequence is rope
 * approach, climb, door entry, wait, look-on, roof, sleep, exit point, then a jumping exit, after
 * which END breaks the loop. m_Decoparts and m_Param are set when the routine starts and are read
 * by the steps and by OnFinished and OnDecopartsMoving.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_TangledHouse : CharacterState_DecopartsBase
{
    /// <summary>
    /// Cast from the base decoparts when the routine starts and null before that, which is why
    /// OnFinished and OnDecopartsMoving test it.
    /// </summary>
    TangledHouse m_Decoparts;
    TangledHouse.RoutineParam m_Param;
    /// <summary>
    /// Current step; each step coroutine sets the next value before it ends, and the dispatch loop
    /// reads it on every pass.
    /// </summary>
    TangledHouse.ActionType m_ActionType;

    public CharacterState_Decoparts_TangledHouse (Character chara, CharacterAnimeManager anime)
        : base (chara, anime, CharacterState.Decoparts_TangledHouse) {}
    /// <summary>
    /// Undoes the shadow changes made for the climb and exit jump, then reports the end of the
    /// visit to the decoration with the visit's useMask flag.
    /// </summary>
    public override void OnFinished () {
        base.OnFinished ();
        RestoreShadow ();
        if (m_Decoparts != null) {
            m_Decoparts.Finish (m_Param.useMask);
        }
    }

    /// <summary>
    /// If the decoration is moved mid-visit, the character goes back to the entry point and the
    /// decoration's scale and rotation are reset to identity before the base handling runs.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving () {
        RestoreShadow ();
        SetPosition (m_Param.entryPoint);
        if (m_Decoparts != null) {
            m_Decoparts.transform.localScale    = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler (Vector3.zero);
        }

        RunAsyncAndBlockedResume (base.OnDecopartsMoving ());
        yield return null;
    }

    /// <summary>
    /// The resumed flag is not read, so every run begins again at TO_ROPE.
    /// </summary>
    protected override IEnumerator DecopartsRoutine (object param_, bool resumed) {
        m_Decoparts = (TangledHouse)decoparts;
        m_Param = (TangledHouse.RoutineParam)param_;
        m_ActionType = TangledHouse.ActionType.TO_ROPE;

        // END is the only exit from this loop; a value that matches no branch just yields a frame
        // and is tested again.
        while (true) {
            if (m_ActionType == TangledHouse.ActionType.TO_ROPE) {
                RunAsyncAndBlockedResume (_ActionToRope ());
            } else if (m_ActionType == TangledHouse.ActionType.RIDE) {
                RunAsyncAndBlockedResume (_ActionRide ());
            } else if (m_ActionType == TangledHouse.ActionType.TO_IN) {
                RunAsyncAndBlockedResume (_ActionToIn ());
            } else if (m_ActionType == TangledHouse.ActionType.WAIT) {
                RunAsyncAndBlockedResume (_ActionWait ());
            } else if (m_ActionType == TangledHouse.ActionType.LOOKON) {
                RunAsyncAndBlockedResume (_ActionLookOn ());
            } else if (m_ActionType == TangledHouse.ActionType.TO_ROOF) {
                RunAsyncAndBlockedResume (_ActionToRoof ());
            } else if (m_ActionType == TangledHouse.ActionType.SLEEP) {
                RunAsyncAndBlockedResume (_ActionSleep ());
            } else if (m_ActionType == TangledHouse.ActionType.TO_TOP) {
                RunAsyncAndBlockedResume (_ActionToTop ());
            } else if (m_ActionType == TangledHouse.ActionType.TO_EXIT_POINT) {
                RunAsyncAndBlockedResume (_ActionToExitPoint ());
            } else if (m_ActionType == TangledHouse.ActionType.TO_EXIT) {
                RunAsyncAndBlockedResume (_ActionToExit ());
            } else if (m_ActionType == TangledHouse.ActionType.END) {
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Runs to the foot of the rope, faces its top and idles for m_WaitTimeBeforeRope before moving
    /// on to RIDE.
    /// </summary>
    protected IEnumerator _ActionToRope () {
        GotoRunningLinerNoNormalize (m_Param.ropeStartPoint);
        yield return null;

        SetLookDirection (m_Param.ropeEndPoint);
        PlayLoop (CharaAnime.Wait);
        yield return new WaitForSeconds (m_Decoparts.m_WaitTimeBeforeRope);
        m_ActionType = TangledHouse.ActionType.RIDE;
    }
    protected IEnumerator _ActionRide () {
        // The shadow stays off from the climb until _ActionToRoof switches it back on.
        animeManager.SetActiveShadow (false);
        character.SetBack ();
        SetDirection (true);

        PlayAnimeAndMoveAsync (CharaAnime.RopeClimbing, m_Param.ropeEndPoint, 4.5f);
        yield return null;
        m_ActionType = TangledHouse.ActionType.TO_IN;
    }
    protected IEnumerator _ActionToIn () {
        character.SetBack ();
        SetDirection (false);

        // Jumps from the rope top to the door start using m_ToDoorJumpVector, waits
        // m_WaitTimeBeforeDoor, then runs through the threshold point to the door end point.
        PlayJumpMotionAsync (m_Param.doorStartPoint, DEFAULT_JUMP_SPEED, m_Decoparts.m_ToDoorJumpVector);
        yield return new WaitForSeconds (m_Decoparts.m_WaitTimeBeforeDoor);
        GotoRunningLinerNoNormalize (m_Param.doorThreshouldPoint);
        yield return null;
        GotoRunningLinerNoNormalize (m_Param.doorEndPoint);
        yield return null;
        m_ActionType = TangledHouse.ActionType.WAIT;
    }
    protected IEnumerator _ActionWait () {
        PlayLoop (CharaAnime.Wait);
        m_ActionType = TangledHouse.ActionType.LOOKON;
        yield return null;
    }
    /// <summary>
    /// Lies prone for a second, moves straight to lookOnStartPoint, and crawls out through the
    /// threshold to lookOnEndPoint. After m_WaitTimeLookOn it crawls back through the same two
    /// points and idles for m_WaitTimeAfterLookOn.
    /// </summary>
    protected IEnumerator _ActionLookOn () {
        character.SetFront ();
        SetDirection (false);

        PlayLoop (CharaAnime.LieProne);
        yield return null;
        yield return new WaitForSeconds (1.0f);
        SetPosition (m_Param.lookOnStartPoint);
        yield return null;

        PlayAnimeAndMoveAsync (CharaAnime.LieProne, m_Param.lookOnThreshouldPoint, 0.2f);
        yield return null;
        PlayAnimeAndMoveAsync (CharaAnime.LieProne, m_Param.lookOnEndPoint, 0.2f);
        yield return null;

        PlayLoop (CharaAnime.Lay);
        yield return null;
        WaitForSecondWithRequestingAbort (m_Decoparts.m_WaitTimeLookOn);
        yield return null;
        PlayAnimeAndMoveAsync (CharaAnime.Lay, m_Param.lookOnThreshouldPoint, 0.2f);
        yield return null;
        PlayAnimeAndMoveAsync (CharaAnime.Lay, m_Param.lookOnStartPoint, 0.2f);
        yield return null;

        PlayLoop (CharaAnime.Wait);
        yield return new WaitForSeconds (m_Decoparts.m_WaitTimeAfterLookOn);
        character.SetFront ();
        SetDirection (true);
        m_ActionType = TangledHouse.ActionType.TO_ROOF;
    }
    protected IEnumerator _ActionToRoof () {
        character.SetFront ();
        SetDirection (true);
        yield return null;

        PlayLoop (CharaAnime.Wait);
        SetPosition (m_Param.toRoofStartPoint);
        // Linear slide over m_ActionTimeToRoofThrethould seconds; with a limit of 2 and 0.5 s
        // elapsed the factor is 0.25. Lerp clamps the factor at 1, so an overshooting last frame
        // still lands on the threshold.
        float now = 0;
        float limit = m_Decoparts.m_ActionTimeToRoofThrethould;
        while (now < limit) {
            now += Time.deltaTime;
            SetPosition (Vector3.Lerp (m_Param.toRoofStartPoint, m_Param.toRoofThreshouldPoint, now / limit));
            yield return null;
        }
        animeManager.SetActiveShadow (true);
        PlayJumpMotionAsync (m_Param.toRoofEndPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        m_ActionType = TangledHouse.ActionType.SLEEP;
    }
    protected IEnumerator _ActionSleep () {
        // Visits each sleep threshold point in list order; an empty list goes straight to
        // sleepPoint.
        foreach (Vector3 point in m_Param.sleepThrethouldPoints) {
            GotoRunningLinerNoNormalize (point);
            yield return null;
        }

        GotoRunningLinerNoNormalize (m_Param.sleepPoint);
        yield return null;

        character.SetFront ();
        PlayAnimeAsync (CharaAnime.SleepBegin, false);
        yield return null;

        PlayLoop (CharaAnime.Sleeping);
        float now = 0.0f;
        // The sleep length is drawn between the min and max times. The loop stops early once
        // RequestingAbort is true, and SleepEnd still plays.
        float limit = UnityEngine.Random.Range (m_Decoparts.m_MinSleepTime, m_Decoparts.m_MaxSleepTime);
        while (now < limit) {
            if (RequestingAbort ()) {
                break;
            }

            now += Time.deltaTime;
            yield return null;
        }

        PlayAnimeAsync (CharaAnime.SleepEnd, false);
        yield return null;

        m_ActionType = TangledHouse.ActionType.TO_EXIT_POINT;
    }
    protected IEnumerator _ActionToTop () {

        yield return null;
    }
    protected IEnumerator _ActionToExitPoint () {
        GotoRunningLinerNoNormalize (m_Param.exitStartPoint);
        yield return null;

        character.SetFront ();
        yield return null;

        m_ActionType = TangledHouse.ActionType.TO_EXIT;
    }
    protected IEnumerator _ActionToExit () {
        HideShadow ();

        Vector3 fromPos = m_Param.exitStartPoint;
        Vector3 toPos   = m_Param.exitThrethouldPoint;
        // The control point is the midpoint raised along Character.JumpVector times
        // m_ToExitJumpVector. For example, from (0,0,0) to (4,0,0) with a JumpVector of (0,1,0)
        // and a factor of 3, it is (2,3,0).
        Bezier2 bezier  = new Bezier2 (fromPos
                                     , (fromPos + toPos) * 0.5f + Character.JumpVector * m_Decoparts.m_ToExitJumpVector
                                     , toPos);
        character.Direction = (fromPos.x < toPos.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT);
        PlayAnimeAsync (CharaAnime.Jump1);
        yield return null;

        character.Direction = (fromPos.x < toPos.x ? Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT);
        animeManager.Play (CharaAnime.Jump2);
        // Flight time is Jump2's length plus m_ToExitJumpTimeOffset. t advances after sampling, so
        // the last sample in the loop is below 1 and the SetPosition at 1.0 places toPos exactly.
        float limit = animeManager.GetAnimeLength (CharaAnime.Jump2) + m_Decoparts.m_ToExitJumpTimeOffset;
        float t     = 0;
        while (t < limit) {
            SetPosition (bezier.GetPointAtTime (t / limit));
            t += Time.deltaTime;
            yield return null;
        }

        SetPosition (bezier.GetPointAtTime (1.0f));
        // The integer Range excludes its upper bound, so poseNum is 0, 1 or 2. Case 1 half-sits
        // and waits, case 2 half-sits, tumbles and turns angry, and 0 takes the default sig pose.
        int poseNum = UnityEngine.Random.Range (0, 3);
        switch (poseNum) {
            case 1:
                RestoreShadow ();
                PlayAnimeAsync (CharaAnime.HalfSitting, false);
                yield return null;

                WaitForSecond (2.0f);
                yield return null;
                break;
            case 2:
                RestoreShadow ();
                PlayAnimeAsync (CharaAnime.HalfSitting, false);
                yield return null;

                PlayAnimeAndWaitTime (CharaAnime.Tumble1, false);
                yield return null;

                WaitForSecond (1.0f);
                yield return null;

                PlayAnimeAsync (CharaAnime.Angry, false);
                WaitForSecond (1.0f);
                yield return null;
                break;
            default:
                RestoreShadow ();
                PlayAnimeAsync (CharaAnime.HalfSitting, false);
                yield return null;

                WaitForSecond (UnityEngine.Random.Range (0.0f, 1.0f));
                yield return null;

                PlayAnimeAndWaitTime (CharaAnime.SigPoseReserve, false);
                yield return null;

                animeManager.PlayLoop (CharaAnime.SigPose, false);
                WaitForSecondWithRequestingAbort (2.0f);
                yield return null;

                PlayAnimeAndWaitTime (CharaAnime.SigPoseReserve, false);
                yield return null;
                break;
        }

        // Walks to exitEndPoint, and END then ends DecopartsRoutine's loop.
        GotoWalkLinerNoNormalize (m_Param.exitEndPoint);
        yield return null;

        m_ActionType = TangledHouse.ActionType.END;
    }
}
