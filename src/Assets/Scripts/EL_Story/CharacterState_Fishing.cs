/*
 * Runs a pier fishing session for the character in step with outside code. Routine walks to the
 * pier point and then waits on flags set by the public methods. StartFishing ends the idle wait,
 * StartFight and Pull drive the struggle, and CatchFish or EscapeFish end it. StartCatchFish and
 * CatchFishComplete time the landing, and NotifyCloseResultUI releases the result pose. The
 * Pier.Notify calls tell the pier which step has been reached before the character walks back and
 * releases the point.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Fishing : CharacterStateBase
{
    public FishingRod   Rod;

    private bool        finish;
    private bool        catchFish;
    private bool        pull;
    private bool        finishPull;
    private bool        fight;

    private bool        catchFishStart;
    private float       catchFishTime;
    private bool        catchFishComplete;
    private bool        closeResultUI;

    CatState            catState;

    public CharacterState_Fishing(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.TreeDestroy, CharacterStateType.Work)
    {

    }

    public override IEnumerator Routine(System.Object param, bool resumed)
    {
        catState = CatState.OnTheWay;
        var point = (Pier.Position)param;

        GotoRunning(point.EntryGrid, false);
        yield return null;
        GotoRunningLiner(point.Routes, false, true);
        yield return null;

        catState = CatState.Waiting;

        character.SetFront();
        animeManager.PlayLoop(CharaAnime.Wait);

        // notify arrival pier point
        point.Pier.NotifyArrival(point, character);

        GameCamera.StartTrackingWithDetail(point.Pier.Circle.transform, new Vector2(4, 1), 10, size: 6.5f);

        // The character stays idle here until StartFishing changes catState.
        while (catState == CatState.Waiting)
        {
            yield return null;
        }

        
        point.Pier.NotifyPreStartFishingFromCat(character, point);

        PlayAnimeAsync(CharaAnime.FishingStart);
        yield return null;

        Rod.Mode = FishingRod.MODE.Fixed;
        Rod.FixedBend = 0;

        point.Pier.NotifyStartFishingFromCat(character, point);

        animeManager.PlayLoop(CharaAnime.Fishing);
        // CatchFish or EscapeFish sets finish; StartFight sets fight.
        while (!finish && !fight)
        {
            yield return null;
        }

        if (fight)
        {
            Rod.Mode = FishingRod.MODE.SyncLineLength;
            animeManager.PlayLoop(CharaAnime.FishingCatching);
            // Each Pull plays one catch animation. Its completion callback sets finishPull, which
            // brings back the looping struggle animation.
            while (fight && !finish)
            {
                if (pull)
                {

                    animeManager.Play(CharaAnime.FishingCatch, () => finishPull = true);
                    pull = false;
                }

                if (finishPull)
                {
                    animeManager.PlayLoop(CharaAnime.FishingCatching);
                    finishPull = false;
                }
                yield return null;
            }
            Rod.Mode = FishingRod.MODE.SyncTransform;
        }

        if(catchFish)
        {
            Rod.Mode = FishingRod.MODE.SyncObjectAnimation;

            PlayAnimeAsync(CharaAnime.FishingCatch);

            yield return null;

            // Jumps to the last frame of the catch animation so the pose holds while waiting for
            // StartCatchFish.
            animeManager.SetFrame(CharaAnime.FishingCatch, animeManager.GetFrameCount(CharaAnime.FishingCatch) - 1);

            while(!catchFishStart)
            {
                yield return null;
            }

            Rod.Mode = FishingRod.MODE.Fixed;

            var bend = Rod.GetBend();
            Rod.FixedBend = bend;
            
            // The bend drops linearly to zero over catchFishTime seconds. For example, a bend of
            // 0.6 and a time of 1.5 give 0.4 per second. The loop itself keeps running until
            // CatchFishComplete.
            var speed = bend / catchFishTime;

            while(!catchFishComplete)
            {
                if(bend > 0)
                {
                    bend = Mathf.Max(0, bend - Time.deltaTime * speed);
                    Rod.FixedBend = bend;
                }
                yield return null;
            }

            Rod.Mode = FishingRod.MODE.Fixed;
            Rod.FixedBend = 0;

            PlayAnimeAsync(CharaAnime.FishingSuccess);
            yield return null;

            animeManager.PlayLoop(CharaAnime.FishingSuccessWait);

            while(!closeResultUI)
            {
                yield return null;
            }
        }
        else
        {
            PlayAnimeAsync(CharaAnime.FishingFailed);
            yield return null;
        }

        point.Pier.NotifyEndFishingFromCat(character, point);

        // A caught fish adds a glad animation, with 2 as the second argument.
        if (catchFish)
        {
            PlayAnimeAsync(CharaAnime.Glad, 2);
            yield return null;
        }

        // Reverses the point's own Routes array in place so the run out retraces the approach.
        System.Array.Reverse(point.Routes);
        GotoRunningLiner(point.Routes, false, true);
        yield return null;
        // The last stop is two units left of the entry grid position.
        GotoRunningLiner(MapController.GetPositionByMapID(point.EntryGrid) + new Vector3(-2f, 0f, 0f), false, true);
        yield return null;

        point.Pier.ReleasePoint(point);
        yield break;
    }

    public void StartFishing()
    {
        catState = CatState.StartFishing;
    }

    public bool IsFishing()
    {
        return catState == CatState.StartFishing;
    }

    public bool IsWaiting()
    {
        return catState == CatState.Waiting;
    }


    public void NotifyCloseResultUI()
    {
        closeResultUI = true;
    }

    public void StartCatchFish(float time)
    {
        catchFishStart = true;
        catchFishTime = time;
    }

    public void CatchFishComplete()
    {
        catchFishComplete = true;
    }

    public void StartFight()
    {
        fight = true;
    }

    /// <summary>
    /// Drops any pending completion from an earlier pull, so the next frame starts a fresh catch
    /// animation instead of switching back to the struggle loop.
    /// </summary>
    public void Pull()
    {
        finishPull = false;
        pull = true;
    }

    /// <summary>
    /// Length of the animation that each Pull plays.
    /// </summary>
    public float GetPullTime()
    {
        return animeManager.GetAnimeLength(CharaAnime.FishingCatch);
    }

    public void CatchFish()
    {
        catchFish = true;
        finish = true;
    }

    public void EscapeFish()
    {
        finish = true;
    }

    /// <summary>
    /// A point beside the character on its facing side: 0.65 left or right, 1.3 up and -1 in z from
    /// its position.
    /// </summary>
    public Vector3 GetCatchupPosition()
    {
        var offset = Character.IsLeft(character.Direction) ? new Vector3(-0.65f, 1.3f, -1f) : new Vector3(0.65f, 1.3f, -1f);
        return character.transform.position + offset;
    }

    enum CatState
    {
        OnTheWay = 0,
        Waiting,
        StartFishing,
    }
}
