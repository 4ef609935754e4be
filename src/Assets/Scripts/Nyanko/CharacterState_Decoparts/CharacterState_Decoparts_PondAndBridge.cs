/*
 * Sends the character to a pond-with-bridge deco part. Its entry and middle points are used as
 * given, not offset from the part. It then runs one of three sub-coroutines chosen by actionType:
 * sleeping by the pond, walking a bridge route with random stops, or crouching to watch fish with
 * a chance of tumbling in. Each sub-coroutine fetches the PondAndBridge component into a field and
 * ends by walking back to the entry point, except the bridge walk, which ends on its route.
 * playing brackets the chosen action, and routineParam is kept so OnFinished can pass useFlag to
 * Finish.
 */
using UnityEngine;

public class CharacterState_Decoparts_PondAndBridge : CharacterState_DecopartsBase
{
    /// <summary>
    /// This field has the same name as its type, so inside the class PondAndBridge refers to the
    /// field. The switch below therefore uses global:: to reach the type's ActionType enum.
    /// </summary>
    private PondAndBridge PondAndBridge;
    private PondAndBridge.RoutineParam routineParam;
    
    public CharacterState_Decoparts_PondAndBridge (Character chara, CharacterAnimeManager anime) 
        : base(chara, anime, CharacterState.Decoparts_PondAndBridge) 
    {
    }

    public override void OnFinished() 
    {
        RestoreShadow();
        base.OnFinished();
        if (decoparts != null) ((PondAndBridge)decoparts).Finish(routineParam.useFlag);
    }

    protected override System.Collections.IEnumerator OnDecopartsMoving() 
    {
        RestoreShadow();
        if (decoparts != null) {
            // Moving the part resets its scale and rotation to identity before the base move
            // handling runs.
            decoparts.transform.localScale = Vector3.one;    
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);    
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override System.Collections.IEnumerator DecopartsRoutine(System.Object param_, bool resumed) 
    {
        routineParam = (PondAndBridge.RoutineParam)param_;
        
        Vector3 fromPosition   = routineParam.entryPoint;
        Vector3 middlePosition = routineParam.middlePoint;

        KeepGotoNoNormalize(fromPosition);
        yield return null;

        KeepGotoNoNormalize(middlePosition);
        yield return null;
        
        playing = true;

        // An actionType matching no case runs nothing, and the routine simply clears playing.
        switch(routineParam.actionType) {
            case global::PondAndBridge.ActionType.SleepNearbyPond:
                RunAsyncAndBlockedResume(SleepNearByPond(routineParam, resumed));
                break;
            case global::PondAndBridge.ActionType.WalkThroughBridge:
                RunAsyncAndBlockedResume(WalkThroughBridge(routineParam, resumed));
                break;
            case global::PondAndBridge.ActionType.WatchFishes:
                RunAsyncAndBlockedResume(WatchFishes(routineParam, resumed));
                break;
        }
        yield return null;
        playing = false;
    }
    
    private System.Collections.IEnumerator SleepNearByPond(PondAndBridge.RoutineParam param, bool resumed) 
    {
        this.PondAndBridge = decoparts.GetComponent<PondAndBridge>();
        KeepGotoNoNormalize(param.actionPoint);
        yield return null;

        PlayAnimeAsync(CharaAnime.SleepBegin);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Sleeping);
        float t = 0;
        while(t < UnityEngine.Random.Range(param.minActionTime, param.maxActionTime) && !RequestingAbort()) {
            yield return null;
            t += Time.deltaTime;
        }
        
        PlayAnimeAsync(CharaAnime.SleepEnd);
        yield return null;
        
        GotoWalkLinerNoNormalize(param.entryPoint);
        yield return null;
    }
    
    private System.Collections.IEnumerator WalkThroughBridge(PondAndBridge.RoutineParam param, bool resumed)
    {
        this.PondAndBridge = decoparts.GetComponent<PondAndBridge>();
        KeepGotoNoNormalize(param.actionPoint);
        yield return null;

        Vector3[] myRoute;
        // useFlag below 32 walks route 0, and any other value walks route 1; for example, 40 picks
        // route 1.
        if (param.useFlag < 32)
        {
            myRoute = PondAndBridge.m_BridgeRoute[0].getRoute();
        }
        else
        {
            myRoute = PondAndBridge.m_BridgeRoute[1].getRoute();
        }

        for (int i = 0; i < myRoute.Length; i++)
        {
            // Range(0,100) yields 0–99, so StopCenterBridge acts as a percent: 30 means a 30%
            // chance of pausing, facing Left, before each waypoint.
            if (UnityEngine.Random.Range(0, 100) < PondAndBridge.StopCenterBridge)
            {
                character.Direction = Character.DIRECTION.Left;
                animeManager.PlayLoop(CharaAnime.Wait);

                float t = 0;
                while (t < UnityEngine.Random.Range(param.minActionTime, param.maxActionTime) && !RequestingAbort())
                {
                    yield return null;
                    t += Time.deltaTime;
                }
            }

            // An abort stops the walk at the current waypoint without walking back to the entry.
            if (RequestingAbort())
            {
                break;
            }

           // Route points are passed through TransformPoint before the walk, so each is converted
           // before it is used as a target.
           GotoWalkLinerNoNormalize(TransformPoint(myRoute[i]));
           yield return null;
        }
    }


    private System.Collections.IEnumerator WatchFishes(PondAndBridge.RoutineParam param, bool resumed)
    {
        this.PondAndBridge = decoparts.GetComponent<PondAndBridge>();

        KeepGotoNoNormalize(param.actionPoint);
        yield return null;

        // Prob_tumble is a percent chance, out of 0–99, that the watch starts with a tumble.
        if (UnityEngine.Random.Range(0, 100) < PondAndBridge.Prob_tumble)
        {
            animeManager.Play(CharaAnime.Tumble1);

            exSpriteAnimation anime = animeManager.exSpriteAnime;

            // The ripple spot sits 0.7 to the side and 0.5 below the character, mirrored in x when
            // the pond is turned.
            Vector3 offset = (PondAndBridge.IsTurned())?new Vector3(-0.7f, -0.5f, 0.0f):new Vector3(0.7f, -0.5f, 0.0f);
            bool rippleAppear = false;

            float t = 0;
            while (t < animeManager.GetAnimeLength(CharaAnime.Tumble1) && !RequestingAbort())
            {
                // rippleAppear limits the ripple to one spawn, on the first update that shows
                // frame 1 of Tumble1.
                if (!rippleAppear && anime.GetCurFrameIndex() == 1)
                {
                    InstantiateRippleBesideNyanko(param.ripple, character.transform.position + offset);
                    rippleAppear = true;
                }

                yield return null;
                t += Time.deltaTime;
            }
            
            PlayAnimeAsync(CharaAnime.Tumble2);
            yield return null;

            PlayAngryOrHeartBrokenAnimeAsync();
            yield return null;
        }
        
        animeManager.PlayLoop(CharaAnime.Crouch);
        float time = 0;
        while (RequestingAbort() == false && time < UnityEngine.Random.Range(param.minActionTime, param.maxActionTime))
        {
            yield return null;
            time += Time.deltaTime;
        }
        
        GotoWalkLinerNoNormalize(param.entryPoint);
        yield return null;
    }
    
    /// <summary>
    /// Spawns two copies of the given effect, parented to the pond, 0.5 left and 0.5 right of the
    /// given position, and plays the ripple sound once.
    /// </summary>
    private void InstantiateRippleBesideNyanko(GameObject rippleeffect, Vector3 nyankoPosition)
    {
        GameObject ripple = (GameObject)UnityEngine.Object.Instantiate(rippleeffect);
        GameObject ripple1 = (GameObject)UnityEngine.Object.Instantiate(rippleeffect);

        ripple.SetParent(decoparts.transform);
        ripple1.SetParent(decoparts.transform);
        ripple.transform.position = nyankoPosition + new Vector3(-0.5f, 0.0f, 0.0f);
        ripple1.transform.position = nyankoPosition + new Vector3(0.5f, 0.0f, 0.0f);

        SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
    }
}
