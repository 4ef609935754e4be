/*
 * Runs a repeatable fishing session at a FishingPoint, driven by catState, which outside code sets
 * through the public methods. Routine walks in along the point's routes and then cycles through
 * these steps: wait for ThrowBait, wait for StartFishing, cast, wait for a bite, and play out a
 * fight. The fight ends in a win sequence or a loss, and then the routine waits for the next bait.
 * CancelFishing returns to the post-bait wait instead. EndFishing makes the next state check fall
 * through to the walk out. Stored callbacks let the caller carry on when each animation step
 * finishes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Fishing2 : CharacterStateBase
{
    public FishingRod   Rod;

    private Vector3[]   paths;
    private bool        pulling;
    private bool        startPull;
    private Action      onFinishThrowBait;
    private Action      onFinishCancel;
    private Action      onFinishLoseAnimation;
    private Action      throwFloat;
    private Action      onFinishGlad;
    private bool        superGlad;

    CatState            catState;

    public CharacterState_Fishing2(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Fishing2, CharacterStateType.Work)
    {

    }

    public override IEnumerator Routine(System.Object param, bool resumed)
    {
        FishingPoint point = (FishingPoint)param;

        GotoRunningWithWarpOnInvisible(point.EntryGrid, false);
        yield return null;

        var basePoint = point.GetPosition();
        // Route points are relative to the fishing point; ConvertAll builds a new array, so
        // reversing paths later leaves point.Routes as it is.
        paths = Array.ConvertAll(point.Routes, (p) => p + basePoint);

        GotoRunningLiner(paths, false, true);
        yield return null;

        point.NotifyArrival();

// Start of each cycle; wins, losses and casts that end without a fight all jump back here.
GOTO_NEXT1:
        character.SetFront();
        character.SetLeft();
        animeManager.PlayLoop(CharaAnime.FishingWait);
        // A ThrowBait or EndFishing call that came earlier is not overwritten, so this wait is
        // skipped.
        if (catState != CatState.ThrowBait && catState != CatState.Finish)
        {
            catState = CatState.WaitingByThrowBait;
            while (catState == CatState.WaitingByThrowBait)
            {
                yield return null;
            }
        }

        if (catState != CatState.Finish)
        {
            if (onFinishThrowBait != null)
            {
                // Cleared before invoking, so a callback that calls ThrowBait again keeps its new
                // action.
                var tmp = onFinishThrowBait;
                onFinishThrowBait = null;
                tmp();
            }

        // Cancel jumps back here, so the next cast needs only StartFishing and not another bait
        // throw.
        GOTO_NEXT2:

            catState = CatState.Waiting;

            Rod.Mode = FishingRod.MODE.Fixed;
            Rod.FixedBend = 0;
            animeManager.PlayLoop(CharaAnime.FishWait);
            // Left by StartFishing, CancelFishing or EndFishing.
            while (catState == CatState.Waiting)
            {
                yield return null;
            }

            if (catState != CatState.Finish)
            {
                // The cast animation calls _ThrowFloat through this callback, which runs the
                // action passed to StartFishing.
                var callback = new CharacterAnimeManager.CALLBACK_INFO(5, _ThrowFloat);

                Rod.Mode = FishingRod.MODE.SyncObjectAnimation;
                PlayAnimeAsync(CharaAnime.FishingStart, new[] { callback });
                yield return null;

                point.NotifyFinishStartAnimation();

                Rod.Mode = FishingRod.MODE.Fixed;
                Rod.FixedBend = 0;
                animeManager.PlayLoop(CharaAnime.Fishing);
                // A cancel that arrives during Waiting still plays the cast, then skips this loop.
                while (catState == CatState.Fishing)
                {
                    yield return null;
                }

                bool finishedPull;

                if (catState == CatState.Fighting)
                {
                    Rod.Mode = FishingRod.MODE.SyncLineLength;
                    animeManager.PlayLoop(CharaAnime.FishingCatching);
                    finishedPull = false;
                    pulling = false;
                    float pullTimer = 0f;

                    // The fight lasts until StartCatch or FightLose changes the state.
                    while (catState == CatState.Fighting)
                    {
                        pullTimer += Time.deltaTime;
                        // About once per second there is a 50% chance of a pull. Subtracting 1
                        // keeps the remainder: 0.4-second frames give timers of 0.4, 0.8, 1.2
                        // (roll), then 0.2.
                        if (pullTimer > 1f)
                        {
                            startPull = (UnityEngine.Random.Range(0, 100) < 50) ? true : false;
                            pullTimer -= 1f;
                        }

                        // Requests from PullFishingRod arrive here too; one that comes while a
                        // pull animation is still playing is dropped.
                        if (startPull)
                        {
                            startPull = false;

                            if(!pulling)
                            {
                                animeManager.Play(CharaAnime.FishingCatch2, () => finishedPull = true);
                                pulling = true;
                            }
                        }

                        if (finishedPull)
                        {
                            animeManager.PlayLoop(CharaAnime.FishingCatching);
                            finishedPull = false;
                            pulling = false;
                        }
                        yield return null;
                    }

                    if (catState == CatState.FightWin_StartCatch)
                    {
                        Rod.Mode = FishingRod.MODE.SyncObjectAnimation;

                        animeManager.Play(CharaAnime.FishingCatch);

                        yield return null;

                        // Waits here until WaitCatch is called.
                        while (catState == CatState.FightWin_StartCatch)
                        {
                            yield return null;
                        }

                        Rod.Mode = FishingRod.MODE.Fixed;

                        var bend = Rod.GetBend();
                        Rod.FixedBend = bend;
                        float startBend = bend;

                        // The bend follows the fish's jump progress: a start bend of 0.8 at
                        // progress 0.25 gives 0.6.
                        while (catState == CatState.FightWin_WaitCatch)
                        {
                            if (bend > 0)
                            {
                                bend = Mathf.Lerp(startBend, 0f, point.targetFish.GetJumpProgress());
                                Rod.FixedBend = bend;
                            }
                            yield return null;
                        }

                        Rod.Mode = FishingRod.MODE.Fixed;
                        Rod.FixedBend = 0;

                        PlayAnimeAsync(CharaAnime.FishingSuccess);
                        yield return null;

                        animeManager.PlayLoop(CharaAnime.FishingSuccessWait);

                        // The result pose holds until the state moves on from the UI wait.
                        while (catState == CatState.FightWin_WaitForCloseUI)
                        {
                            yield return null;
                        }

                        // The flag from GladForWin chooses between the plain cheer and a longer
                        // sequence. The longer one plays the rare-fish sound, a drum to each side
                        // in random order, a turn and a silent cheer.
                        if (!superGlad)
                        {
                            PlayAnimeAsync(CharaAnime.Glad, 2);
                            yield return null;
                        }
                        else
                        {
                            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RareFishGet, -1);

                            var turn = UnityEngine.Random.Range(0, 2) == 0;
                            character.SetLeftOrRight(turn);
                            PlayAnimeAsync(CharaAnime.FastDrumNoTool, 1);
                            yield return null;

                            character.SetLeftOrRight(!turn);
                            PlayAnimeAsync(CharaAnime.FastDrumNoTool, 1);
                            yield return null;

                            PlayAnimeAsync(CharaAnime.FastTurn, 3);
                            yield return null;

                            PlayAnimeAsync(CharaAnime.GladMute);
                            yield return null;
                        }

                        // Cleared before invoking, as with the bait callback.
                        if (onFinishGlad != null)
                        {
                            var tmp = onFinishGlad;
                            onFinishGlad = null;
                            tmp();
                        }
                    }
                    else if (catState == CatState.FightLose)
                    {
                        PlayAnimeAsync(CharaAnime.FishingFailed);
                        yield return null;

                        PlayAnimeAsync(CharaAnime.Angry);
                        yield return null;

                        // The extra yield runs only when a callback was given.
                        if (onFinishLoseAnimation != null)
                        {
                            onFinishLoseAnimation();
                            yield return null;
                        }
                    }
                }
                else if (catState == CatState.Cancel)
                {
                    // Blocks until _CancelFishing has played its reel-in and run the cancel
                    // callback.
                    RunAsyncAndBlockedResume(_CancelFishing());
                    yield return null;
                    goto GOTO_NEXT2;
                }
                // Every other outcome returns to the cycle start. When catState is Finish, the
                // checks there fall through to the walk out.
                goto GOTO_NEXT1;
            }
        }

        // Walks back along the approach in reverse and ends two units left of the entry grid
        // position before telling the point the cat has quit.
        Array.Reverse(paths);
        GotoRunningLiner(paths, false, true);
        yield return null;
        GotoRunningLiner(MapController.GetPositionByMapID(point.EntryGrid) + new Vector3(-2f, 0f, 0f), false, true);
        yield return null;

        point.QuitFishingFromCat();
        yield break;
    }

    /// <summary>
    /// Resets the rod to an unbent fixed mode and plays the catch animation. Then it runs and
    /// clears the action from CancelFishing.
    /// </summary>
    private IEnumerator _CancelFishing()
    {
        Rod.Mode = FishingRod.MODE.Fixed;
        Rod.FixedBend = 0;
        PlayAnimeAsync(CharaAnime.FishingCatch);
        yield return null;
        var tmp = onFinishCancel;
        onFinishCancel = null;

        if (tmp != null) tmp();
    }

    /// <summary>
    /// Routine acts on this only at the cycle start; if it is set before that point, the bait wait
    /// is skipped.
    /// </summary>
    public void ThrowBait(System.Action action)
    {
        catState = CatState.ThrowBait;
        onFinishThrowBait = action;
    }

    public void PullFishingRod()
    {
        startPull = true;
    }

    /// <summary>
    /// True from the start of a FishingCatch2 animation until Routine handles its completion.
    /// </summary>
    public bool IsPulling()
    {
        return pulling;
    }

    public void CancelFishing(Action onFinish)
    {
        catState = CatState.Cancel;
        onFinishCancel = onFinish;
    }

    public void StartFishing(Action throwFloat)
    {
        catState = CatState.Fishing;
        this.throwFloat = throwFloat;
    }

    public void StartFight()
    {
        catState = CatState.Fighting;
    }

    public void StartCatch()
    {
        catState = CatState.FightWin_StartCatch;
    }

    public void WaitCatch()
    {
        catState = CatState.FightWin_WaitCatch;
    }

    public void WaitUIClose()
    {
        catState = CatState.FightWin_WaitForCloseUI;
    }

    /// <summary>
    /// Stores the callback before switching state, so it is already in place when Routine reaches
    /// the loss branch.
    /// </summary>
    public void FightLose(Action onFinish)
    {
        onFinishLoseAnimation = onFinish;
        catState = CatState.FightLose;
    }

    /// <summary>
    /// Same offset as the pier fishing state: 0.65 to the facing side, 1.3 up, -1 in z.
    /// </summary>
    public Vector3 GetCatchupPosition()
    {
        var offset = Character.IsLeft(character.Direction) ? new Vector3(-0.65f, 1.3f, -1f) : new Vector3(0.65f, 1.3f, -1f);
        return character.transform.position + offset;
    }

    /// <summary>
    /// Runs the stored action at most once per StartFishing call.
    /// </summary>
    private void _ThrowFloat()
    {
        var tmp = throwFloat;
        if(tmp != null)
        {
            throwFloat = null;
            tmp();
        }
    }

    public void GladForWin(bool super, Action onFinishGlad)
    {
        superGlad = super;
        this.onFinishGlad = onFinishGlad;
        catState = CatState.FightWin_Glad;
    }

    public void EndFishing()
    {
        catState = CatState.Finish;
    }

    enum CatState
    {
        WaitingByThrowBait = 0,
        ThrowBait,
        Waiting,
        Fishing,
        Fighting,
        Cancel,
        
        FightWin_StartCatch,
        FightWin_WaitCatch,
        FightWin_WaitForCloseUI,
        FightWin_Glad,
        FightLose,
        Finish,
    }
}
