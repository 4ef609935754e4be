/*
 * Sends a character on a round trip from the seat's entry point to a sleeping spot and back. All
 * three points are offsets from the decoration part's local position. The character walks to a
 * middle point and then to the sleep point, faces a random way and sleeps for a random time. It
 * then walks back the same way. The seat index it was given is kept so the finish step can report
 * it.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_ExtendedPicnicseat : CharacterState_DecopartsBase
{
    /// <summary>
    /// Set from the routine parameter when the routine starts. Until then it stays -1, so a finish
    /// before the routine runs passes -1 to Finish.
    /// </summary>
    private int sleepIndex = -1;

    public CharacterState_Decoparts_ExtendedPicnicseat(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_ExtendedPicnicseat)
    {
    }

    /// <summary>
    /// Tells the seat which index is being released, after the base state has finished.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();
        ((ExtendedPicnicseat)decoparts).Finish(sleepIndex);
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        ExtendedPicnicseat.RoutineParam param = (ExtendedPicnicseat.RoutineParam)param_;
        Vector3 basePosition = decoparts.transform.localPosition;
        sleepIndex = param.index;

        // 調整値
        Vector3 revision = new Vector3(0, 0, -0.5f);

        Vector3 fromPosition = basePosition + param.entryPoint;
        Vector3 middlePosition = basePosition + param.middlePoint;
        // The same revision is added to the sleep point as to the current position, so both lie on
        // the same shifted depth.
        Vector3 toPosition = basePosition + param.sleepPoint + revision;

        SetPosition(NormalizePosition(GetPosition()) + revision);  // 子犬専用がこっちに振り向いたときに前のオブジェクトと被らないように調整

        KeepGotoNoNormalize(middlePosition);
        yield return null;

        KeepGotoNoNormalize(toPosition);
        yield return null;

        // Random.value is in [0, 1), so each facing is picked about half the time.
        SetDirection(Random.value < 0.5f);
        playing = true;
        PlayAnimeAsync(CharaAnime.SleepBegin, false);
        yield return null;

        // Sleeps for a random time between minSleepTime and maxSleepTime; an abort request can end
        // this step early.
        PlaySleepingAnimeWithRequestingAbort(Random.Range(param.minSleepTime, param.maxSleepTime));
        yield return null;

        PlayAnimeAsync(CharaAnime.SleepEnd, false);
        yield return null;

        playing = false;
        // Leaves through the middle point before the entry point, walking the entry path in
        // reverse.
        GotoWalkLinerNoNormalize(middlePosition);
        yield return null;

        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }
}
