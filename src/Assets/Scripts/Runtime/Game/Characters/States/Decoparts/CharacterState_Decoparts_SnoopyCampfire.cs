/*
 * Walks a character through a middle point to a campfire part, performs one of three actions set
 * by the parameter, then walks back out the same way. The points are taken from the parameter as
 * they are, not offset by the part's position. Sitting either crouches or waits with a possible
 * surprise. Cooking loops a grill animation for a whole number of its lengths. Waiting crouches,
 * sleeps or sings. The timed loops end early once an abort is requested. The part's Finish
 * receives the parameter's use flag both when the part moves and when the state finishes.
 */
using System.Collections;
using UnityEngine;
using ex2D.Math;


/// <summary>
/// スヌーピーの焚き火パーツステート制御.
/// </summary>
public class CharacterState_Decoparts_SnoopyCampfire : CharacterState_DecopartsBase
{
    /// <summary>
    /// Component fetched at routine start; its surprise and wait percentages drive the random
    /// choices.
    /// </summary>
    private SnoopyCampfire SnoopyCampfire;
    private SnoopyCampfire.RoutineParam routineParam;

    public CharacterState_Decoparts_SnoopyCampfire(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_SnoopyCampfire)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null)
        {
            (decoparts as SnoopyCampfire).Finish(this.routineParam.useFlag);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // Resets the part's scale and rotation and releases it before the base move handling runs.
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            (decoparts as SnoopyCampfire).Finish(this.routineParam.useFlag);
        }

        this.RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.routineParam = param_ as SnoopyCampfire.RoutineParam;
        this.SnoopyCampfire = decoparts.GetComponent<SnoopyCampfire>();

        Vector3 fromPosition = this.routineParam.entryPoint;
        Vector3 toPosition = this.routineParam.actionPoint;
        Vector3 middlePosition = this.routineParam.middlePoint;

        // 座席の手前に移動
        this.KeepGotoNoNormalize(middlePosition);
        yield return null;

        this.KeepGotoNoNormalize(toPosition);
        yield return null;
        // Marks the character as busy at the part until the action ends.
        this.playing = true;

        // Faces toward the entry point's side, the direction the character will leave by.
        if (fromPosition.x > this.character.transform.position.x)
        {
            this.character.SetRight();
        }
        else
        {
            this.character.SetLeft();
        }

        if (this.routineParam.actionType == global::SnoopyCampfire.ActionType.Sitting)
        {
            // Random.Range(0, 99) yields 0 to 98, so this passes for 50 of the 99 values.
            if (UnityEngine.Random.Range(0, 99) < 50)
            {
                this.animeManager.PlayLoop(CharaAnime.Crouch);

                for (float t = 0f;
                     t < UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime) && !this.RequestingAbort();
                     t += Time.deltaTime)
                {
                    yield return null;
                }
            }
            else
            {
                this.animeManager.PlayLoop(CharaAnime.Wait);
                bool surprised = false;

                for (float t = 0f;
                     t < UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime) && !this.RequestingAbort();
                     t += Time.deltaTime)
                {
                    // The surprise fires at most once. On each frame the percentage roll must pass
                    // and a random fraction of a random sit time must be below the elapsed time.
                    // For example, at t = 1 with a draw of 4 and a fraction of 0.2, 0.8 < 1
                    // passes. Early in the wait the second test seldom passes.
                    if (UnityEngine.Random.Range(0, 99) < this.SnoopyCampfire.SURPRISE_PERCENT
                     && UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime) * UnityEngine.Random.Range(0f, 1f) < t && !surprised)
                    {
                        this.PlayAnimeAsync(CharaAnime.SurpriseMute);
                        surprised = true;
                        yield return null;
                        // Goes back to the waiting loop after the surprise.
                        this.animeManager.PlayLoop(CharaAnime.Wait);
                    }
                    yield return null;
                }
            }
        }
        else if (this.routineParam.actionType == global::SnoopyCampfire.ActionType.Cooking)
        {
            this.animeManager.PlayLoop(CharaAnime.Facility_BBQGRILL);

            // Random.Range(1, 5) yields 1 to 4, so an animation 2 s long loops for 2, 4, 6 or 8 s.
            float maxPlayTime = this.animeManager.GetAnimeLength(CharaAnime.Facility_BBQGRILL) * Random.Range(1, 5);
            for (float t = 0f; t < maxPlayTime && !this.RequestingAbort(); t += Time.deltaTime)
            {
                yield return null;
            }
        }
        else if (this.routineParam.actionType == global::SnoopyCampfire.ActionType.Waiting)
        {
            // With WAIT_PERCENT chance the character rests; otherwise it sings.
            if (UnityEngine.Random.Range(0, 99) < this.SnoopyCampfire.WAIT_PERCENT)
            {
                if (UnityEngine.Random.Range(0, 99) < 50)
                {
                    this.animeManager.PlayLoop(CharaAnime.Crouch);
                    for (float t = 0f;
                         t < UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime) && !this.RequestingAbort();
                         t += Time.deltaTime)
                    {
                        yield return null;
                    }
                }
                else
                {
                    // The sleeping loop sits between SleepBegin and SleepEnd.
                    this.PlayAnimeAsync(CharaAnime.SleepBegin);
                    yield return null;
                    this.animeManager.PlayLoop(CharaAnime.Sleeping);

                    for (float t = 0f;
                         t < UnityEngine.Random.Range(this.routineParam.minSitTime, this.routineParam.maxSitTime) && !this.RequestingAbort();
                         t += Time.deltaTime)
                    {
                        yield return null;
                    }
                    this.PlayAnimeAsync(CharaAnime.SleepEnd);
                    yield return null;
                }
            }
            else
            {
                // Sings six times in a row; this branch has no abort check.
                for (int i = 0;
                     i < 6;
                     ++i)
                {
                    this.PlayAnimeAsync(CharaAnime.Sing);
                    yield return null;
                }
            }
        }

        // Cleared before the walk back through the middle point to the entry.
        this.playing = false;

        this.KeepGotoNoNormalize(middlePosition);
        yield return null;

        this.KeepGotoNoNormalize(fromPosition);
        yield return null;
    }
}
