/*
 * Takes a character through a sit on a LoveObjet decoration. It jumps onto a point near the
 * decoration, slides down into a sitting pose and sits for a random time. Then it slides back up
 * and jumps back to the entry point. All target points are offsets from the decoration's local
 * position, and a set TurnFlag shifts the jump and sit points by offsetPoint. DecopartsRoutine
 * stores its parameters in routineParam, which OnFinished and OnDecopartsMoving later read to pass
 * useMask to LoveObjet.Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_LoveObjet : CharacterState_DecopartsBase
{
    /// <summary>
    /// Assigned at the start of DecopartsRoutine; it carries the offsets, the timings and the mask
    /// handed to Finish.
    /// </summary>
    LoveObjet.RoutineParam routineParam;

    public CharacterState_Decoparts_LoveObjet(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_LoveObjet)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null)
        {
            ((LoveObjet)decoparts).Finish(routineParam.useMask);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // Releases the decoration and turns back on the shadow that was hidden for the jump,
        // before the base moving routine runs.
        if (decoparts != null)
        {
            ((LoveObjet)decoparts).Finish(routineParam.useMask);
        }

        RestoreShadow();

        return base.OnDecopartsMoving();
    }
    
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (LoveObjet.RoutineParam)param_;

        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 jumpPosition = basePosition + routineParam.jumpPoint;
        Vector3 toPosition = basePosition + routineParam.sitPoint;
        Vector3 offset = routineParam.offsetPoint;

        // Only the jump and sit points move by offset; the entry point stays put, so the return
        // jump lands where the character came from.
        if (objManager.TurnFlag)
        {
            jumpPosition += offset;
            toPosition += offset;
        }

        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.sitStartTiming);

        // ジャンプ
        this.animeManager.SetActiveShadow(false);
        SetLookDirection(jumpPosition);
        PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

        yield return null;

        // Facing follows TurnFlag: left when it is set, right otherwise.
        if (objManager.TurnFlag)
        {
            this.character.Direction = Character.DIRECTION.Left;
        }
        else
        {
            this.character.Direction = Character.DIRECTION.Right;
        }

        this.animeManager.Play(CharaAnime.Sitdown);

        {
            float t = 0.0f;
            float time = routineParam.sitTime;

            // Vector3.Lerp clamps its fraction, so an overshoot on the last frame stays at the end
            // point. For example, sitTime 0.5 with 0.2 s frames gives t = 0.4, 0.8, 1.2. The
            // position is then snapped to the sit point below.
            while (t < time)
            {
                t += Time.deltaTime;
                this.SetPosition(Vector3.Lerp(jumpPosition, toPosition, t / time));
                yield return null;
            }
        }

        this.SetPosition(toPosition);
        this.animeManager.PlayLoop(CharaAnime.Sit);

        // Sitting lasts a random float between minActionTime and maxActionTime, and it can end
        // early when an abort is requested.
        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime));

        yield return null;

        // もぞもぞ
        this.animeManager.Play(CharaAnime.Situp);

        {
            float t = 0.0f;
            float time = routineParam.sitTime;

            while (t < time)
            {
                t += Time.deltaTime;
                this.SetPosition(Vector3.Lerp(toPosition, jumpPosition, t / time));
                yield return null;
            }
        }

        this.SetPosition(jumpPosition);

        // ジャンプで戻る
        SetLookDirection(fromPosition);
        PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        // The shadow comes back only after the return jump; on the moving path, OnDecopartsMoving
        // restores it instead.
        this.animeManager.SetActiveShadow(true);
    }
}
