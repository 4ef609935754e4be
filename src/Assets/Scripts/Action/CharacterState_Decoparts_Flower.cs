/*
 * Walks a character to the flower's watering point and waters it two or three times. It then walks
 * back to the entry point. An interrupt registered at construction handles abort requests: the
 * character walks back to the entry point and the state ends.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Flower : CharacterState_DecopartsBase
{
    private Flower.RoutineParam routineParam;

    // 入場位置
    private Vector3? fromPosition = null;

    public CharacterState_Decoparts_Flower(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_Flower)
    {
        // Runs _Abort whenever RequestingAbort turns true during this state.
        RegisterInterrupt(new ConditionDelegate(RequestingAbort), _Abort);
    }

    private IEnumerator _Abort()
    {
        // fromPosition is null until the routine has started, so an abort before that does
        // nothing.
        if (fromPosition == null)
        {
            yield break;
        }

        GotoWalkLinerNoNormalize(fromPosition.Value);
        yield return null;

        QuitCurrentState();
        yield return null;
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null)
        {
            ((Flower)decoparts).Finish();
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (Flower.RoutineParam)param_;

        Vector3 basePosition = decoparts.transform.localPosition;
        fromPosition = basePosition + routineParam.entryPoint;
        Vector3 toPosition = basePosition + routineParam.wateringPoint;

        KeepGotoNoNormalize(toPosition);
        yield return null;

        int i = 0;
        // The integer Random.Range excludes the upper bound, so the count is 2 or 3.
        int loop = UnityEngine.Random.Range(2, 4);
        while (i < loop)
        {
            RunAsyncAndBlockedResume(Watering(objManager));
            yield return null;
            i++;
        }

        // The normal end, when no abort came.
        GotoWalkLinerNoNormalize(fromPosition.Value);
        yield return null;
    }
}
