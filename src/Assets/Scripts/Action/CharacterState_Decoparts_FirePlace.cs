/*
 * Sends a character to the fireplace's sitting point. It either crouches facing away or sleeps
 * there for a random time, and then walks back to the entry point. The positions are offsets from
 * the part's local position. The parameter's mask flag is passed back to the fireplace when the
 * state finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 暖炉差し込み専用
/// </summary>
public class CharacterState_Decoparts_FirePlace : CharacterState_DecopartsBase
{
    /// <summary>
    /// Kept in a field so OnFinished can read useMask.
    /// </summary>
    private FirePlace.RoutineParam param;

    public CharacterState_Decoparts_FirePlace(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_FirePlace)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        if (decoparts != null)
        {
            ((FirePlace)decoparts).Finish(param.useMask);
        }
    }

    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        param = (FirePlace.RoutineParam)_param;

        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPoint = basePosition + param.entryPoint;
        Vector3 sitEndPoint = basePosition + param.sitPoint;

        character.SetFront();
        SetDirection(false);

        GotoWalkLinerNoNormalize(sitEndPoint);
        yield return null;

        // sleepPro is the sleep chance in percent. For example, with 30 the roll 0–30 sleeps (31%)
        // and 31–99 crouches.
        int random = param.sleepPro;
        if (UnityEngine.Random.Range(0, 100) > random)
        {
            // Crouches facing BACK on an even roll and BACK_LEFT on an odd one.
            character.Direction = UnityEngine.Random.Range(0, 100) % 2 == 0 ? Character.DIRECTION.BACK : Character.DIRECTION.BACK_LEFT;
            animeManager.PlayLoop(CharaAnime.Crouch, false);
            // Waits a random time between minActionTime and maxActionTime, which an abort request
            // can cut short.
            WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minActionTime, param.maxActionTime));

            yield return null;
        }
        else
        {
            Vector3 pos = GetPosition();

            SetLookDirectionLR(decoparts.transform.localPosition);
            PlayAnimeAsync(CharaAnime.SleepBegin, false);
            yield return null;

            animeManager.PlayLoop(CharaAnime.SleepingOpenEye, false);
            WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(param.minActionTime, param.maxActionTime));
            yield return null;
        }

        // Both branches end by walking back to the entry point.
        base.GotoWalkLiner(entryPoint);
        yield return null;
    }
}
