/*
 * Walks a character to a seat on a Merry decoration and starts the decoration's music and
 * animation. The character then either looks glad or sleeps for a random time before walking back
 * to the entry point. merry and param are stored at routine start. OnFinished and
 * OnDecopartsMoving pass param.useMask to merry.Finish, so they rely on DecopartsRoutine having
 * run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_Merry : CharacterState_DecopartsBase
{
    Merry merry;
    Merry.RoutineParam param;

    public CharacterState_Decoparts_Merry(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_Merry)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null)
        {
            merry.Finish(param.useMask);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        if (decoparts != null)
        {
            merry.Finish(param.useMask);
        }
        
        return base.OnDecopartsMoving();
    }

    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        merry = (Merry)decoparts;
        param = (Merry.RoutineParam)_param;

        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPoint = basePosition + param.entryPoint;
        Vector3 sitEndPoint = basePosition + param.sitPoint;

        // Faces front and walks straight to the seat before the music is requested.
        character.SetFront();
        SetDirection(false);
        GotoWalkLinerNoNormalize(sitEndPoint);
        yield return null;

        this.merry.RequestPlayBGM();

        yield return null;

        this.merry.PlayMerryAnimation(param.animName);

        yield return null;

        // sleepPro acts as a percentage. A roll of 0 to 99 above it plays glad, and a roll at or
        // below it sleeps. With 30, rolls 31 to 99 (69 of 100) look glad and rolls 0 to 30 sleep.
        int random = param.sleepPro;

        // Faces right when the seat has a larger x than the entry point.
        this.character.Direction = (entryPoint.x < sitEndPoint.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;

        if (UnityEngine.Random.Range(0, 100) > random)
        {
            this.animeManager.Play(CharaAnime.GladMute, 3);

            WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minActionTime, param.maxActionTime));

            yield return null;
        }
        else 
        {
            
            Vector3 pos = this.GetPosition();


            // Turns toward the decoration's own position before the SleepBegin animation.
            SetLookDirectionLR(this.decoparts.transform.localPosition, true);
            this.PlayAnimeAsync(CharaAnime.SleepBegin);
            yield return null;

            this.animeManager.PlayLoop(CharaAnime.Sleeping);

            // Both branches last a random float between minActionTime and maxActionTime, ended
            // early by an abort request.
            WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minActionTime, param.maxActionTime));

            yield return null;
        }

        // 元の位置に移動
        GotoWalkLiner(entryPoint);
        yield return null;
    }
}
