/*
 * Runs one character's visit to a pancake cushion deco part as a coroutine. The character first
 * moves to a point partway between the entry and action points. It then either sits, sliding onto
 * the action point, or jumps along a Bezier arc and dives onto it. After a random wait it leaves
 * by standing up and walking, or by tumbling and jumping back to the entry point. The cast
 * parameters are kept in routineParam so that OnFinished can later hand useFlag to the cushion's
 * Finish.
 */
using UnityEngine;

public class CharacterState_Decoparts_PancakeCushion : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_PancakeCushion (Character chara, CharacterAnimeManager anime) 
        : base(chara, anime, CharacterState.Decoparts_PancakeCushion) 
    {
    }
    
    /// <summary>
    /// Ends the base state, restores the shadow, then releases the cushion with the useFlag from
    /// the parameters that DecopartsRoutine stored.
    /// </summary>
    public override void OnFinished() 
    {
        base.OnFinished();
        RestoreShadow();
        if (decoparts != null) ((PancakeCushion)decoparts).Finish(routineParam.useFlag);    
    }
    
    /// <summary>
    /// A field rather than a local, so OnFinished can still read useFlag after the coroutine has
    /// stopped.
    /// </summary>
    private PancakeCushion.RoutineParam routineParam;

    protected override System.Collections.IEnumerator DecopartsRoutine(System.Object param_, bool resumed) 
    {
        routineParam = (PancakeCushion.RoutineParam)param_;
        
        // Entry and action points are offsets from the deco part's local position, so moving the
        // part moves the whole path.
        Vector3 basePosition = decoparts.transform.localPosition;
        PancakeCushion cushion = decoparts.GetComponent<PancakeCushion>();
        
        Vector3 fromPosition   = basePosition + routineParam.entryPoint;
        Vector3 toPosition     = basePosition + routineParam.actionPoint;
        // Example: entry (0,0,0), action (4,0,0) and actionStartTiming 0.25 give a middle point of
        // (1,0,0).
        Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);
        
        KeepGotoNoNormalize(middlePosition);
        yield return null;
        
        if (routineParam.actionType == (int)PancakeCushion.ActionType.Sit) {
            // Direction is a flag value: when the cushion point lies to the right of the entry
            // (from.x < to.x), Left is combined with Front; otherwise Right is combined with
            // Front.
            Character.DIRECTION sitDirection = ((fromPosition.x < toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) 
                                             | Character.DIRECTION.Front;
            character.Direction = sitDirection;    

            animeManager.Play(CharaAnime.Sitdown);
            float t    = 0;
            float time = routineParam.actionTime;
            // t/time can pass 1 on the last frame, but Vector3.Lerp clamps it, so the slide stops
            // at toPosition; an actionTime of 0 skips the loop.
            while(t < time) {
                t += Time.deltaTime;
                SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
                yield return null;
            }
            animeManager.PlayLoop(CharaAnime.Sit); 
            
        } else {
            SetLookDirection(toPosition);

            // Quadratic curve whose control point is the midpoint of the jump, lifted by
            // JumpVector times diveJumpHeight.
            Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);

            PlayAnimeAsync(CharaAnime.Jump1);
            yield return null;
            
            animeManager.Play(CharaAnime.Jump2);
            float t    = 0;
            float time = routineParam.actionTime;
            bool switchAnime = false;
            while(t < time) {
                t += Time.deltaTime;
                float rate = Mathf.Clamp01(t / time);
                // switchAnime makes Dive start once, on the first frame whose rate passes
                // action2StartTiming, instead of restarting it every frame.
                if(!switchAnime && rate > routineParam.action2StartTiming) {
                    animeManager.Play(CharaAnime.Dive);
                    switchAnime = true;
                }
                SetPosition(bezier.GetPointAtTime(rate));
                yield return null;
            }
            if (cushion != null) {
                cushion.EmmitDustParticle();
            }
            
            middlePosition = fromPosition + routineParam.diveLandingOffset;
        }
        // Snaps to the exact target, because both loops end on whichever frame crossed the time
        // limit.
        SetPosition(toPosition);
        
        Debug.LogError("[pancake]minSitTime" + routineParam.minSitTime);
        Debug.LogError("[pancake]maxSitTime" + routineParam.maxSitTime);
        // The float Random.Range can return any value from minSitTime to maxSitTime, both ends
        // included.
        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
        yield return null;
        
        // The exit mirrors the entry: a sitting character slides back to the middle point over
        // situpTime and walks from there, while a diving one tumbles and jumps back to
        // fromPosition.
        if (routineParam.actionType == (int)PancakeCushion.ActionType.Sit) {
            animeManager.Play(CharaAnime.Situp);
            float t    = 0;
            float time = routineParam.situpTime;
            while(t < time) {
                t += Time.deltaTime;
                SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
                yield return null;
            }
            
            SetPosition(middlePosition);
            GotoWalkLinerNoNormalize(middlePosition);
        } else {
            PlayAnimeAsync(CharaAnime.Tumble2);
            yield return null;
            
            SetLookDirection(fromPosition);
            PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        }
        yield return null;
    }
}
