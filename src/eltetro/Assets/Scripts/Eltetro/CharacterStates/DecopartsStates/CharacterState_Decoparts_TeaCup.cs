/*
 * Has a character jump into a TeaCup decoration, either sleep or crouch there for a random time,
 * and jump back out to an exit point. DecopartsRoutine records the starting position and derives
 * the entry, sit, sleep and exit positions from the cup's local position plus param offsets.
 * _JumpTo and _JumpFrom fly curved arcs between the entry and sit positions. The shadow is
 * switched off for the visit and turned back on by OnFinished or OnDecopartsMoving.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_TeaCup : CharacterState_DecopartsBase
{
    /// <summary>
    /// _JumpTo and _JumpFrom read IsTurned from this to choose a facing.
    /// </summary>
    TeaCup      cup;
    TeaCup.RoutineParam routineParam;

	/// <summary>
	/// The position when the routine began; OnFinished walks back here, and it is Vector3.zero if
	/// the routine never ran.
	/// </summary>
	Vector3 defaultPosition = Vector3.zero;
	Vector3 entryPosition   = Vector3.zero;
	Vector3 sitPosition     = Vector3.zero;
	Vector3 sleepPosition   = Vector3.zero;
	Vector3 exitPosition    = Vector3.zero;

    public CharacterState_Decoparts_TeaCup (Character chara, CharacterAnimeManager anime)
        : base (chara, anime, CharacterState.Decoparts_TeaCup) {}
    public override void OnFinished () {
		GotoWalkLiner(defaultPosition);

        animeManager.SetActiveShadow (true);
        RestoreShadow ();
        base.OnFinished ();
    }
    /// <summary>
    /// When the cup is moved, this clears playing, restores the shadow and finishes the cup with
    /// useMask, the same as the routine's own ending.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving () {
        RunAsyncAndBlockedResume (base.OnDecopartsMoving ());
        playing = false;
        animeManager.SetActiveShadow (true);
        RestoreShadow ();
        if (decoparts != null) {
            ((TeaCup)decoparts).Finish (routineParam.useMask);
        }

        return base.OnDecopartsMoving ();
    }
	
	protected override IEnumerator DecopartsRoutine (object param_, bool resumed) {
		routineParam = (TeaCup.RoutineParam)param_;
		cup        = (TeaCup)decoparts;

        defaultPosition = GetPosition ();
        entryPosition   = decoparts.transform.localPosition + routineParam.entryPoint;
        sitPosition     = decoparts.transform.localPosition + routineParam.sitPoint;
        sleepPosition   = decoparts.transform.localPosition + routineParam.sleepPoint;
        exitPosition    = decoparts.transform.localPosition + routineParam.exitPoint;

		float sleepMinTime     = routineParam.sleepingMinTime;
		float sleepMaxTime     = routineParam.sleepingMaxTime;
		float sitMinTime       = routineParam.actionMinTime;
		float sitMaxTime       = routineParam.actionMaxTime;
		float closeMinTime     = routineParam.closeMinTime;
		float closeMaxTime     = routineParam.closeMaxTime;
		int   sleepCloseLibRate= routineParam.sleepLibCloseRate;
        int   jumpRate         = routineParam.jumpRate;

        // playing stays true until the jump out is done.
        playing = true;
		animeManager.SetActiveShadow (false);
        RunAsyncAndBlockedResume (_JumpTo ());
        yield return null;
		// Sleeps at sleepPosition facing front, polls IsPlaying to wait out SleepBegin and
		// SleepEnd, and sleeps for a random time between sleepingMinTime and sleepingMaxTime.
		if (routineParam.sleep) {
			// 寝る
	        SetPosition(sleepPosition);
            SetDirection(false);
            character.SetFront ();
			
			animeManager.Play (CharaAnime.SleepBegin);
			while (animeManager.IsPlaying ()) {
				yield return null;
			}
			
			animeManager.PlayLoop (CharaAnime.Sleeping);
			yield return null;
			
			float sleepTime = UnityEngine.Random.Range (sleepMinTime, sleepMaxTime);
			WaitForSecondWithRequestingAbort (sleepTime);
			yield return null;
			
			animeManager.Play (CharaAnime.SleepEnd);
			while (animeManager.IsPlaying ()) {
				yield return null;
			}
			
		} else {
			// 座る
	        Character.DIRECTION sitDirection = entryPosition.x < sitPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
			// Faces LEFT when the sit point lies right of the entry, otherwise RIGHT. It then
			// crouches onto sitPosition for a random time between actionMinTime and actionMaxTime.
			character.Direction = sitDirection;
			PlayAnimeAndMoveAsync (CharaAnime.Crouch, sitPosition);
			yield return null;
			
			float sitTime = UnityEngine.Random.Range (sitMinTime, sitMaxTime);
			WaitForSecondWithRequestingAbort(sitTime);
			yield return null;
		}

		yield return null;

		// コップから降りる
        RunAsyncAndBlockedResume (_JumpFrom ());
        yield return null;
        // After landing, the cup is finished with useMask before the walk to exitPosition.
        playing = false;
        if (decoparts != null) {
            ((TeaCup)decoparts).Finish (routineParam.useMask);
        }
		
		GotoWalkLinerNoNormalize(exitPosition, null);
		yield return null;
	}

    /// <summary>
    /// The arc's control point is the midpoint raised by twice Character.JumpVector. Both IsTurned
    /// branches give RIGHTBACK when the sit point is right of the entry and LEFTBACK when it is
    /// left. They differ only at equal x, where turned gives RIGHTBACK.
    /// </summary>
    IEnumerator _JumpTo () {
        Bezier2 bezier  = new Bezier2 (entryPosition
                                     , (entryPosition + sitPosition) * 0.5f + Character.JumpVector * 2
                                     , sitPosition);

        if (cup.IsTurned ()) {
            character.Direction = entryPosition.x > sitPosition.x ? Character.DIRECTION.LEFTBACK : Character.DIRECTION.RIGHTBACK;
        } else {
            character.Direction = entryPosition.x < sitPosition.x ? Character.DIRECTION.RIGHTBACK : Character.DIRECTION.LEFTBACK;
        }
        PlayAnimeAsync (CharaAnime.Jump1);
        yield return null;

        if (cup.IsTurned ()) {
            character.Direction = entryPosition.x > sitPosition.x ? Character.DIRECTION.LEFTBACK : Character.DIRECTION.RIGHTBACK;
        } else {
            character.Direction = entryPosition.x < sitPosition.x ? Character.DIRECTION.RIGHTBACK : Character.DIRECTION.LEFTBACK;
        }
        animeManager.Play (CharaAnime.Jump2);
        float limit = animeManager.GetAnimeLength (CharaAnime.Jump2);
        float now   = 0;
        while (now < limit) {
            // now advances after sampling, so the loop never reaches 1 and the next SetPosition
            // places sitPosition exactly.
            SetPosition (bezier.GetPointAtTime (now / limit));
            now += Time.deltaTime;
            yield return null;
        }

        SetPosition (bezier.GetPointAtTime (1f));
        yield return null;

        PlayAnimeAsync (CharaAnime.HalfSitting);
        yield return null;

        WaitForSecond (0.2f);
        yield return null;
    }

    /// <summary>
    /// Reverse arc back to entryPosition. RIGHTFRONT is used when the entry lies right of the sit
    /// point and LEFTFRONT when it lies left, and the branches differ only at equal x. It ends at
    /// entryPosition playing Jump3.
    /// </summary>
    IEnumerator _JumpFrom () {
        Bezier2 bezier  = new Bezier2 (sitPosition
                                     , (sitPosition + entryPosition) * 0.5f + Character.JumpVector * 2
                                     , entryPosition);

        if (cup.IsTurned ()) {
            character.Direction = entryPosition.x > sitPosition.x ? Character.DIRECTION.RIGHTFRONT : Character.DIRECTION.LEFTFRONT;
        } else {
            character.Direction = entryPosition.x < sitPosition.x ? Character.DIRECTION.LEFTFRONT : Character.DIRECTION.RIGHTFRONT;
        }
        PlayAnimeAsync (CharaAnime.Jump1);
        yield return null;

        if (cup.IsTurned ()) {
            character.Direction = entryPosition.x > sitPosition.x ? Character.DIRECTION.RIGHTFRONT : Character.DIRECTION.LEFTFRONT;
        } else {
            character.Direction = entryPosition.x < sitPosition.x ? Character.DIRECTION.LEFTFRONT : Character.DIRECTION.RIGHTFRONT;
        }
        animeManager.Play (CharaAnime.Jump2);
        float limit = animeManager.GetAnimeLength (CharaAnime.Jump2);
        float now   = 0;
        while (now < limit) {
            SetPosition (bezier.GetPointAtTime (now / limit));
            now += Time.deltaTime;
            yield return null;
        }

        SetPosition (entryPosition);
        PlayAnimeAsync (CharaAnime.Jump3);
        yield return null; 
    }
}
