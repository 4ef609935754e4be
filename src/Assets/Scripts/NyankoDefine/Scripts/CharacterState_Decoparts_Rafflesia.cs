/*
 * Plays a watering visit to a Rafflesia decoration as a coroutine. The character goes to the
 * watering point, waters 2 or 3 times, then walks back to the entry point. Both points are offsets
 * from the decoration's position. OnFinished runs the base cleanup and then tells the decoration
 * the visit is over.
 */
using System.Collections;
using System.Collections.Generic;
using ex2D;
using UnityEngine;

public class CharacterState_Decoparts_Rafflesia : CharacterState_DecopartsBase
{
	private Rafflesia.RoutineParam routineParam;

    /// <summary>
    /// Set at the start of the routine and read only for the walk back.
    /// </summary>
    private Vector3? fromPosition;

    public CharacterState_Decoparts_Rafflesia(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_Rafflesia)
    {
        // pass
    }

    public override void OnFinished()
    {
        base.OnFinished();
        if (decoparts != null)
        {
            ((Rafflesia)decoparts).Finish();
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (Rafflesia.RoutineParam) param_;
        var basePosition = decoparts.transform.localPosition;
        fromPosition = basePosition + routineParam.entryPoint;
        var toPosition = basePosition + routineParam.wateringPoint;
        KeepGotoNoNormalize(toPosition);
        yield return null;
        var i = 0;
        // The integer Random.Range excludes 4, so the watering repeats 2 or 3 times.
        var loop = Random.Range(2, 4);
        while (i < loop)
        {
            // Each watering runs as a nested routine and holds the resume until it ends.
            RunAsyncAndBlockedResume(Watering(objManager));
            yield return null;
            i++;
        }

        GotoWalkLinerNoNormalize(fromPosition.Value, null);
        yield return null;
    }
}
