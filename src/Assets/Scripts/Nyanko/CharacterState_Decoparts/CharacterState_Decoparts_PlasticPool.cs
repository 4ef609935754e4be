/*
 * Plays a plastic pool visit. The character arcs in from the entry point, then bounces in place
 * for a random number of rounds, each a random number of jumps. It then arcs out to the exit point
 * and walks on. Timing follows the animations themselves, by waiting while IsPlaying is true,
 * rather than fixed durations. Each landing and bounce spawns a pair of ripple effects parented to
 * the pool, along with a ripple sound. defaultPosition records where the character started so
 * OnFinished can walk it back.
 */
using UnityEngine;

public class CharacterState_Decoparts_PlasticPool : CharacterState_DecopartsBase
{
    /// <summary>
    /// Set to the character's position when DecopartsRoutine starts; OnFinished walks back to it.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_PlasticPool(Character chara, CharacterAnimeManager anime) 
        : base(chara, anime, CharacterState.Decoparts_PlasticPool) 
    {
    }
    
    public override void OnFinished() 
    {
        base.GotoWalkLiner(this.defaultPosition);
        base.OnFinished();
    }

    /// <summary>
    /// The base move handling is started first, then playing is cleared and the pool is released if
    /// it still exists.
    /// </summary>
    protected override System.Collections.IEnumerator OnDecopartsMoving() 
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        playing = false;
        
        if(decoparts != null) ((PlasticPool)decoparts).Finish();
        yield return null;
    }

    protected override System.Collections.IEnumerator DecopartsRoutine(System.Object param_, bool resumed) 
    {
        var routineParam = (PlasticPool.RoutineParam)param_;
        PlasticPool pool = (PlasticPool)decoparts;
        defaultPosition = GetPosition();
        
        Vector3 entryPosition   = decoparts.transform.localPosition + routineParam.entryPoint;
        Vector3 jumpPosition    = decoparts.transform.localPosition + routineParam.jumpPoint;
        Vector3 exitPosition    = decoparts.transform.localPosition + routineParam.exitPoint;
        Vector3 ripplePosition  = decoparts.transform.localPosition + routineParam.ripplePoint;
        Vector3 ripplePosition1 = decoparts.transform.localPosition + routineParam.ripplePoint1;
        GameObject rippleeffect = routineParam.ripple;
        Vector3 jumphigh = decoparts.transform.localPosition + routineParam.jumpPointHigh;

        int jumpCountMax = routineParam.jumpCountMax;
        int jumpCountMin = routineParam.jumpCountMin;
        int termCountMax = routineParam.termCountMax;
        int termCountMin = routineParam.termCountMin;
        
        playing = true;
        UpdateCharacterDivision(true);

        // Arc from entry to jump point, with the control point lifted by twice JumpVector above
        // the midpoint.
        Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + jumpPosition) * 0.5f + Character.JumpVector * 2f, jumpPosition);
        
        SetDirection(false);
        character.SetFront();
        animeManager.Play(CharaAnime.Jump1);
        // 準備モーション終わるの待つ
        while(animeManager.IsPlaying()) yield return null;
        
        SetDirection(false);
        character.SetFront();
        animeManager.Play(CharaAnime.Jump2);
        
        // Uses the Jump2 clip length to turn elapsed time into a 0–1 rate. The position is set
        // before t is advanced, so the first frame sits on the entry point. Frames after the clip
        // length clamp to jumpPosition.
        float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
        float t    = 0;
        // ジャンプモーションの終了を待つ
        while(animeManager.IsPlaying() )
        {
            float rate = Mathf.Clamp01(t / time);
            SetPosition(bezier.GetPointAtTime(rate));
            t += Time.deltaTime;
            yield return null;
        }
        
        // Two ripple copies are made from routineParam.ripple, parented to the pool, then moved to
        // their two world positions.
        GameObject ripple = (GameObject)UnityEngine.Object.Instantiate(rippleeffect);
        GameObject ripple1 = (GameObject)UnityEngine.Object.Instantiate(rippleeffect);

        ripple.SetParent(decoparts.transform);            
        ripple1.SetParent(decoparts.transform);            
        ripple.transform.position = ripplePosition;
        ripple1.transform.position = ripplePosition1;

        SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
        
        SetDirection(false);
        character.SetFront();
        // Snaps onto jumpPosition, because the arc loop stops on whichever frame the animation
        // ended.
        SetPosition(jumpPosition);
        
        animeManager.Play(CharaAnime.Jump3);
        // 準備モーションの終了を待つ
        while(animeManager.IsPlaying()) yield return null;
        
        int term_count = 0;
        // Integer Random.Range excludes the maximum: termCountMin 2 and termCountMax 4 give 2 or 3
        // rounds. The abort check ends the rounds early.
        int term_playCount = UnityEngine.Random.Range(termCountMin, termCountMax);
        while(term_count < term_playCount && RequestingAbort() == false)
        {
            int count = 0;
            int lastRippleCount = -1;
            // The jump count per round is drawn afresh for each round, also excluding
            // jumpCountMax.
            int playCount = UnityEngine.Random.Range(jumpCountMin, jumpCountMax);
            while(count<playCount && RequestingAbort() == false)
            {
                SetDirection(false);
                character.SetFront();
                animeManager.Play(CharaAnime.GladMute);
                
                exSpriteAnimation anime = animeManager.exSpriteAnime;
                
                while(animeManager.IsPlaying())
                {
                    // Frame 6 of GladMute can last several updates; lastRippleCount makes the
                    // ripple pair spawn once per jump.
                    if(anime.GetCurFrameIndex()==6 && lastRippleCount!=count)
                    {
                        
                        ripple = (GameObject)UnityEngine.Object.Instantiate(rippleeffect);
                        ripple1 = (GameObject)UnityEngine.Object.Instantiate(rippleeffect);
                        
                        ripple.SetParent(decoparts.transform);            
                        ripple1.SetParent(decoparts.transform);            
                        ripple.transform.position = ripplePosition;
                        ripple1.transform.position = ripplePosition1;
                        SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
                        lastRippleCount = count;
                    }
                    yield return null;
                }
                count = count + 1;
                yield return null;
            }
            // A Wait animation is played to the end between rounds.
            animeManager.Play(CharaAnime.Wait);
            while(animeManager.IsPlaying()) yield return null;
            
            term_count = term_count + 1;
            yield return null;
        }
        yield return null;
        
        // Exit arc from the jump point to the exit point, with the same fixed height of 2
        // JumpVectors.
        Bezier2 bezier_a = new Bezier2(jumpPosition, (jumpPosition + exitPosition) * 0.5f + Character.JumpVector * 2f, exitPosition);
        animeManager.Play(CharaAnime.Jump1);
        // 準備モーション終わるの待つ
        while(animeManager.IsPlaying()) yield return null;
        
        animeManager.Play(CharaAnime.Jump2);
        
        float time_a = animeManager.GetAnimeLength(CharaAnime.Jump2);
        float t_a    = 0;
        // ジャンプモーションの終了を待つ
        while(animeManager.IsPlaying() ) {
            float rate = Mathf.Clamp01(t_a / time_a);
            SetPosition(bezier_a.GetPointAtTime(rate));
            t_a += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact exit point after the arc.
        SetPosition(exitPosition);    
        
        animeManager.Play(CharaAnime.Jump3);
        // 準備モーションの終了を待つ
        while(animeManager.IsPlaying()) yield return null;
        
        yield return null;
        
        playing = false;
        // The pool is released and playing cleared before the character walks away from the exit
        // point.
        if(decoparts != null) ((PlasticPool)decoparts).Finish();
        GotoWalkLinerNoNormalize(exitPosition);
        yield return null;
    }
    
    /// <summary>
    /// Sets facing from objManager.TurnFlag: back and right or left when entering, front with the
    /// sides swapped when leaving. It is called only with true, before the jump-in, which then
    /// calls SetDirection and SetFront.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if(IsEnteringRoom)
        {
            character.SetBack();
            if(objManager.TurnFlag)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
        else
        {
            character.SetFront();
            if(objManager.TurnFlag)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
    }
}
