/*
 * Runs a visit to a play-house sheet using the Hearth component and its parameters. The character
 * walks from the entry point to a middle point, then to the action point, hides its shadow, and
 * sits. One pose is a Sit2 wait when the action point is higher in y; the other is a Sit with
 * random leg shakes and pauses. It then turns and returns through the middle point to the entry.
 * The shadow is switched back on both in OnFinished and when the part is moved. routineParam is
 * kept as a field so OnFinished can pass useFlag to Hearth.Finish.
 */
using UnityEngine;

public class CharacterState_Decoparts_PlayHouseSheet : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_PlayHouseSheet (Character chara, CharacterAnimeManager anime) 
        : base(chara, anime, CharacterState.Decoparts_PlayHouseSheet) 
    {
    }
    
    public override void OnFinished() 
    {
        base.OnFinished();
        animeManager.SetActiveShadow(true);
        RestoreShadow();
        if (decoparts != null) ((Hearth)decoparts).Finish(routineParam.useFlag);    
    }
    /// <summary>
    /// Re-enables the shadow first, since the routine may have hidden it, then returns the base
    /// enumerator unchanged.
    /// </summary>
    protected override System.Collections.IEnumerator OnDecopartsMoving() 
    {
        animeManager.SetActiveShadow(true);
        RestoreShadow();
        return base.OnDecopartsMoving();
    }    
    private Hearth.RoutineParam routineParam;

    protected override System.Collections.IEnumerator DecopartsRoutine(System.Object param_, bool resumed) 
    {
        routineParam = (Hearth.RoutineParam)param_;
        
        Vector3 basePosition = decoparts.transform.localPosition;
        Hearth hearth = decoparts.GetComponent<Hearth>();
        
        Vector3 fromPosition   = basePosition + routineParam.entryPoint;
        Vector3 middlePosition = basePosition + routineParam.middlePoint;
        Vector3 toPosition     = basePosition + routineParam.actionPoint;
        
        bool front = false;
        // front is true when the action point is higher in y than the middle point; the same test
        // chooses Up below.
        if(middlePosition.y < toPosition.y) {front = true;}
        
        KeepGotoNoNormalize(middlePosition);
        yield return null;

        KeepGotoNoNormalize(toPosition);
        yield return null;
        
        animeManager.SetActiveShadow(false);

        // Example: middle (0,0), action (1,2) gives Right combined with Up; action (-1,-2) gives
        // Left combined with Front.
        Character.DIRECTION sitDirection = ((middlePosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left ) 
                                         | ((middlePosition.y < toPosition.y) ? Character.DIRECTION.Up    : Character.DIRECTION.Front );
        character.Direction = sitDirection;
        
        if(front)
        {
            animeManager.PlayLoop(CharaAnime.Sit2);
            SetPosition(toPosition);
            
            WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
            yield return null;
            
            //振り返る
            SetLookDirectionLR(fromPosition, false);
        
        }
        else
        {
            animeManager.PlayLoop(CharaAnime.Sit);
            SetPosition(toPosition);
            
            do{
            
                // 約75%の確率で足をゆする
                // 約10%の確率でループを抜ける
                if(UnityEngine.Random.Range(0,100)>25)
                {
                    // Integer Range(1,5) gives 1 to 4 SitShake repeats.
                    int repeat = UnityEngine.Random.Range(1,5);
                    PlayAnimeAsync(CharaAnime.SitShake,repeat);
                    yield return null;
                }
                else
                {
                    PlayLoop(CharaAnime.Sit2);
                    // A float pause of 2 to 10 seconds, which an abort request can cut short.
                    float sitTime = UnityEngine.Random.Range(2f,10f);
                    WaitForSecondWithRequestingAbort(sitTime);
                    yield return null;
                }
            }
            while(UnityEngine.Random.Range(0,100)>10&&RequestingAbort()==false);
            
            PlayLoop(CharaAnime.Sit2);
            
            WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
            yield return null;
            //振り返る
            SetLookDirectionLR(fromPosition, false);
        
        }
        
        // The way back retraces the approach in reverse: middle point first, then entry.
        GotoWalkLinerNoNormalize(middlePosition);
        yield return null;
        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }
}
