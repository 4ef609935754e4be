/*
 * Moves the character onto a picnic seat, lets it sleep for a random time and walks it back to the
 * entry point. sleepIndex records which slot of the seat the routine was given, so OnFinished can
 * pass it to the seat's Finish.
 */
using UnityEngine;

 public class CharacterState_Decoparts_Picnicseat : CharacterState_DecopartsBase
{
    /// <summary>
    /// Stays -1 until DecopartsRoutine copies routineParam.index into it.
    /// </summary>
    private int sleepIndex = -1;

    public CharacterState_Decoparts_Picnicseat(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_Picnicseat) {
    }
    
    public override void OnFinished() {
        base.OnFinished();
        
        ((Picnicseat)decoparts).Finish(sleepIndex);
    }
    protected override System.Collections.IEnumerator DecopartsRoutine(System.Object param_, bool resumed) 
    {
        var routineParam = (Picnicseat.RoutineParam)param_;
        
        Vector3 basePosition = decoparts.transform.localPosition;
        sleepIndex = routineParam.index;
        
        // The -0.5 z offset is applied to both the sleep point and the character's starting
        // position, so the whole approach keeps the same depth shift.
        Vector3 revision = new Vector3(0, 0, -0.5f);
        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 toPosition   = basePosition + routineParam.sleepPoint + revision;
        
        // ピクニックシートと重なったときにキャラが後ろに描画されないよう奥行きを補正しています
        SetPosition(NormalizePosition(GetPosition()) + revision);
        
        KeepGotoNoNormalize(toPosition);
        yield return null;
        
        // and to sleep
        SetDirection(UnityEngine.Random.value < 0.5f);
        playing = true;
        
        PlayAnimeAsync(CharaAnime.SleepBegin);
        yield return null;

        // The sleep length is drawn once, between minSleepTime and maxSleepTime.
        PlaySleepingAnimeWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSleepTime, routineParam.maxSleepTime));
        yield return null;
        
        // wake up!!
        PlayAnimeAsync(CharaAnime.SleepEnd);
        yield return null;

        // playing is cleared before the walk back, so it covers only the sleep.
        playing = false;
        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }
}
