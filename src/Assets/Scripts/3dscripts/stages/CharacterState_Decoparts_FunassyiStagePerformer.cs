/*
 * Runs a performer at the same stage decoration. The character claims a performer slot and waits
 * at its wait point until a performance is started for it. It then walks on stage and plays a
 * scripted sequence of animations in step with the other performers. FunassyiStage steers it from
 * outside through StartPerformance, Encore, NotifyLeave and the public AbortPerformance flag, and
 * can read back PerformerState and QuitState. DecopartsRoutine alternates _Wait and _Performance,
 * repeating while an encore is set, and _CheckFull sends the character elsewhere when the stage
 * reports the performers full. The mic stand and the slot are handed back through
 * _InactiveMicstand and _Release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_FunassyiStagePerfomer : CharacterState_DecopartsBase
{
    /// <summary>
    /// The values are distinct bits (StartPerformance is 2 by the implicit increment), but the code
    /// only assigns and compares them as single states.
    /// </summary>
    public enum ac
    {
        Wait = 1,
        StartPerformance,
        StandBy = 4,
        NowPerformance = 8,
        EndPerformance = 16,
        Move = 32,
        Abort = 64
    }

    private FunassyiStage stage;

    private FunassyiStage.RoutineParam param;

    private FunassyiStage.Performer performer;

    private FunassyiStage.Performance performance;

    /// <summary>
    /// Other code can set this to stop the show, and _Performance also sets it itself once it
    /// begins aborting.
    /// </summary>
    public bool AbortPerformance;

    /// <summary>
    /// Set by NotifyLeave. Any non-null value ends the performance, and the character faces this
    /// leaver while it sulks.
    /// </summary>
    private Character leaveChara;

    /// <summary>
    /// Set by Encore and cleared when _Performance starts, so only an encore requested during a
    /// performance triggers the repeat in DecopartsRoutine.
    /// </summary>
    private bool encore;

    /// <summary>
    /// Holds the object returned by stage.SetActiveMicstand while performing, and is null when none
    /// is out.
    /// </summary>
    private GameObject micstand;

    public CharacterState_Decoparts_FunassyiStagePerfomer.ac PerformerState
    {
        get;
        private set;
    }

    public bool QuitState
    {
        get;
        private set;
    }

    public CharacterState_Decoparts_FunassyiStagePerfomer(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_FunassyiStagePerfomer)
    {
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // If the decoration is moved, the music and mic stand are stopped and a reaction plays
        // before the base moving routine runs.
        if (this.stage != null)
        {
            this.stage.StopStageBGM();
        }
        this._InactiveMicstand();
        this.PlayAngryOrHeartBrokenAnimeAsync();
        yield return null;
        this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        yield return null;
        yield break;
    }

    public override void OnFinished()
    {
        this.QuitState = true;
        if (this.stage != null)
        {
            this._Release();
        }
        base.OnFinished();
    }

    public void StartPerformance(FunassyiStage.Performance performance)
    {
        this.performance = performance;
        // Switching PerformerState away from Wait is what ends the loop in _Wait.
        this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.ac.StartPerformance;
    }

    public void NotifyLeave(CharacterState_Decoparts_FunassyiStagePerfomer target)
    {
        this.leaveChara = target.character;
    }

    /// <summary>
    /// When stage.FullPerformer reports true for this performer, the character is sent to
    /// GotoDecoparts with a new CharacterState_GotoDecoparts.aa, unless an abort is already being
    /// requested.
    /// </summary>
    private void _CheckFull()
    {
        if (!this.stage.FullPerformer(this.performer))
        {
            return;
        }
        if (!this.RequestingAbort())
        {
            this.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(this.objManager, null));
            this.QuitCurrentState();
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.stage = (this.decoparts as FunassyiStage);
        this.param = (param_ as FunassyiStage.RoutineParam);
        this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.ac.Wait;
        this.performer = this.stage.AssignPerformer(this.character, this);
        // Without a slot, the character goes to GotoDecoparts (unless aborting) and quits this
        // state.
        if (this.performer == null)
        {
            if (!this.RequestingAbort())
            {
                this.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(this.objManager, null));
                yield return null;
            }
            this.QuitCurrentState();
            yield return null;
        }
        // One pass is a wait followed by a performance. An encore runs the repeat route back to
        // the wait point and loops while encore stays set and no abort is requested.
        do
        {
            this.RunAsyncAndBlockedResume(this._Wait(), null, null);
            yield return null;
            this.RunAsyncAndBlockedResume(this._Performance(), null, null);
            yield return null;
            if (this.encore)
            {
                this.GotoRunningLinerNoNormalize(this.TransformPoint(this.stage.perfomerRepeatRoute), false);
                yield return null;
                this.GotoRunningLinerNoNormalize(this.stage.GetPerformerWaitPoint(this.performer), false, 1f);
                yield return null;
                this.PlayAnimeAsync(CharaAnime.FarmCare, false);
                yield return null;
            }
            this._CheckFull();
            yield return null;
        }
        while (this.encore && !this.RequestingAbort());
        yield break;
    }

    public void Encore()
    {
        this.encore = true;
    }

    private IEnumerator _Performance()
    {
        this.encore = false;
        // The entry route is mapped through the decoration's transform, and the start point is
        // chosen by this performer's index.
        this.GotoRunningLinerNoNormalize(this.decoparts.TransformPoint(this.stage.perfomerInRoute), false);
        yield return null;
        int performerIndex = this.performer.index;
        this.GotoRunningLinerNoNormalize(this.TransformPoint(this.performance.startPoint[performerIndex]), false, 1f);
        yield return null;
        this.SetLookDirection(this.stage.GetVisitorCenter());
        // This records the side facing the visitors. Each action's left flag is XORed with it, so
        // left = true turns the character away from the visitor side.
        bool visitorIsLeft = Character.IsLeft(this.character.Direction);
        this.PlayLoop(CharaAnime.Wait);
        this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.ac.StandBy;
        this.stage.EntryPerformer = false;
        this._ActiveMicstand();
        // Every performer holds here until the stage reports all of them in StandBy, or until this
        // one is told to stop.
        while (!this.stage.IsAllStandby() && !this.RequestingAbort() && this.leaveChara == null && !this.AbortPerformance)
        {
            yield return null;
        }
        yield return null;
        this.WaitAsync(1f, false);
        yield return null;
        bool isSinger = this.stage.IsSinger(this.performer);
        int actionIndex = 0;
        int loopCount = -1;
        // The script order is driven by loopCount, which starts at -1 and is incremented by each
        // finished list. Below performance.loopCount the loop list follows, equal to it the last
        // list follows, and above it the show ends. For example, loopCount 2 plays first, loop,
        // loop, last, while 0 plays first then last.
        List<FunassyiStage.PerformerAction> actions = isSinger ? this.performance.singerFirstActions : this.performance.firstActions;
        this.stage.PlayStageBGM();
        this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.ac.NowPerformance;
        while (true)
        {
            // The stop conditions are checked before each action, and an action that is repeating
            // stops its remaining plays on the same conditions.
            if (this.leaveChara != null || this.AbortPerformance || this.RequestingAbort())
            {
                if (this.RequestingAbort())
                {
                    // Only a requested abort calls stage.NotifyLeave; a leaver or an external
                    // AbortPerformance skips that call.
                    this.stage.NotifyLeave(this);
                }
                this.stage.StopStageBGM();
                this.AbortPerformance = true;
                if (this.leaveChara != null)
                {
                    this.PlayLoop(CharaAnime.Heartbroken2);
                    // The character sulks for up to 5 seconds facing the leaving character, cut
                    // short by an abort request.
                    float time = 0f;
                    while (time < 5f && !this.RequestingAbort())
                    {
                        time += Time.deltaTime;
                        this.SetLookDirection(this.leaveChara.transform.localPosition);
                        yield return null;
                    }
                }
                this._InactiveMicstand();
                if (!this.RequestingAbort())
                {
                    // The heartbroken play count grows with the index (index 1 plays 6 times), so
                    // higher-index performers sulk longer before walking off.
                    this.PlayAnimeAsync(CharaAnime.Heartbroken, 5 + performerIndex, false);
                    yield return null;
                    foreach (Vector3 p in this.TransformPoint(this.stage.perfomerOutRoute))
                    {
                        this.SetLookDirection(p);
                        this.PlayLoop(CharaAnime.HeartbrokenWalk);
                        // The difference is converted to Vector2, so z is ignored. The duration is
                        // the step length over WalkSpeed; for example, 3 units at speed 1.5 takes
                        // 2 seconds.
                        Vector2 direction = p - this.GetPosition();
                        float time = direction.magnitude / this.character.WalkSpeed;
                        this.MoveLinearAsyncWithTime(p, time);
                        yield return null;
                    }
                }
                else
                {
                    // On an abort request, the character runs the exit route without sulking.
                    this.GotoRunningLinerNoNormalize(this.TransformPoint(this.stage.perfomerOutRoute), false);
                    yield return null;
                }
                this.QuitCurrentState();
                yield return null;
                break;
            }
            FunassyiStage.PerformerAction action = actions[actionIndex];
            this.character.SetLeftOrRight(visitorIsLeft ^ action.left);
            // An action loopCount of zero or less still plays the action once.
            int loop = Mathf.Max(1, action.loopCount);
            while (loop > 0 && !this.RequestingAbort() && this.leaveChara == null && !this.AbortPerformance)
            {
                this.PlayAnimeAsync(action.anime, false);
                yield return null;
                loop--;
            }
            if (++actionIndex == actions.Count)
            {
                loopCount++;
                actionIndex = 0;
                if (loopCount < this.performance.loopCount)
                {
                    actions = (isSinger ? this.performance.singerLoopActions : this.performance.loopActions);
                }
                else if (loopCount == this.performance.loopCount)
                {
                    actions = (isSinger ? this.performance.singerLastActions : this.performance.lastActions);
                }
                else
                {
                    this.stage.StopStageBGM();
                    this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.ac.EndPerformance;
                    this.PlayAnimeAsync(CharaAnime.Wait, false);
                    yield return null;
                    this._InactiveMicstand();
                    // With visitors present, the character holds a Wait pose 2 + index times. With
                    // none, it turns toward another performer and plays GladMute2 five times.
                    if (this.stage.GetVisitors() > 0)
                    {
                        this.PlayAnimeAsync(CharaAnime.Wait, 2 + performerIndex, false);
                        yield return null;
                    }
                    else
                    {
                        this._LookAtherPerformer();
                        this.PlayAnimeAsync(CharaAnime.GladMute2, 5, false);
                        yield return null;
                    }
                    this.GotoRunningLinerNoNormalize(this.TransformPoint(this.stage.perfomerOutRoute), false);
                    yield return null;
                    this.GotoRunningLinerNoNormalize(this.TransformPoint(this.stage.perfomerLastPoint[performerIndex]), false, 1f);
                    yield return null;
                    // The closing flourish is skipped when an encore is pending or nobody is
                    // watching. Otherwise rolls 0 to 49 of 0 to 99 pick FarmCare, and the rest
                    // pick three Glad plays.
                    if (!this.encore && this.stage.GetVisitors() > 0)
                    {
                        if (UnityEngine.Random.Range(0, 100) < 50)
                        {
                            this.PlayAnimeAsync(CharaAnime.FarmCare, false);
                            yield return null;
                        }
                        else
                        {
                            this.PlayAnimeAsync(CharaAnime.Glad, 3, false);
                            yield return null;
                        }
                    }
                    break;
                }
            }
            yield return null;
        }
        this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.ac.EndPerformance;
        yield break;
    }

    private IEnumerator _Wait()
    {
        this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.ac.Wait;
        this.SetLookDirection(this.stage.GetVisitorCenter());
        this.animeManager.PlayLoop(CharaAnime.Wait, false);
        // A SurpriseMute fidget plays every 5 seconds. The 30 second limit only ends the wait when
        // the stage has no visitors.
        float actionInterval = 5f;
        float actionTimer = 0f;
        float waitLimit = 30f;
        while (!this.RequestingAbort() && this.PerformerState == CharacterState_Decoparts_FunassyiStagePerfomer.ac.Wait && (waitLimit > 0f || this.stage.ExistVisitor()))
        {
            float dt = Time.deltaTime;
            actionTimer += dt;
            waitLimit -= dt;
            // Move marks this iteration as uninterrupted. If StartPerformance runs during the
            // yields below, it overwrites Move, the check further down leaves the new value in
            // place, and the loop exits.
            this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.ac.Move;
            if (actionTimer > actionInterval)
            {
                this.PlayAnimeAsync(CharaAnime.SurpriseMute, false);
                yield return null;
                this.PlayLoop(CharaAnime.Wait);
                // Subtracting rather than zeroing carries over any time past the 5 second
                // interval.
                actionTimer -= actionInterval;
            }
            Vector3 waitPoint = this.stage.GetPerformerWaitPoint(this.performer);
            // The wait point is re-read every frame, and the character walks back when it is more
            // than 0.1 units away (0.01 squared).
            if ((this.GetPosition() - waitPoint).sqrMagnitude > 0.01f)
            {
                this.GotoWalkLiner(waitPoint, null);
                yield return null;
                this.PlayLoop(CharaAnime.Wait);
            }
            if (this.PerformerState == CharacterState_Decoparts_FunassyiStagePerfomer.ac.Move)
            {
                this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.ac.Wait;
            }
            this._CheckFull();
            this.SetLookDirection(this.stage.GetVisitorCenter());
            yield return null;
        }
        // Timing out with an empty audience counts as an abort: the slot is released, and the
        // character sulks before quitting.
        if (this.RequestingAbort() || (waitLimit < 0f && !this.stage.ExistVisitor()))
        {
            this.PerformerState = CharacterState_Decoparts_FunassyiStagePerfomer.ac.Abort;
            this._Release();
            if (this.RequestingAbort())
            {
                this.PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
            }
            else
            {
                this.PlayAnimeAsync(CharaAnime.Heartbroken, 5, false);
                yield return null;
            }
            this.QuitCurrentState();
            yield return null;
        }
        yield break;
    }

    private void _Release()
    {
        // stage.ReleasePerformer is called only when both a slot and a stage are held. This is
        // reached from _Wait's abort path and from OnFinished.
        if (this.performer != null && this.stage != null)
        {
            this.stage.ReleasePerformer(this.performer);
        }
    }

    private void _ActiveMicstand()
    {
        this.micstand = this.stage.SetActiveMicstand(this.performer);
    }

    private void _InactiveMicstand()
    {
        // Because the field is cleared, calling this again after it has run does nothing, which
        // matters since it is called from several exits.
        if (this.micstand == null)
        {
            return;
        }
        this.stage.SetInactiveMicstand(this.micstand);
        this.micstand = null;
    }

    private void _LookAtherPerformer()
    {
        // Tries up to five random picks to find another performer, and stops at the first pick
        // that is not this performer, even if that one has no character. With two performers, all
        // five picks land on itself 1 time in 32, leaving the facing unchanged.
        List<FunassyiStage.Performer> performers = this.stage.GetPerformers();
        if (performers.Count <= 1)
        {
            return;
        }
        for (int i = 0; i < 5; i++)
        {
            FunassyiStage.Performer performer = performers[Random.Range(0, performers.Count)];
            if (performer != this.performer)
            {
                if (performer != null && performer.chara != null)
                {
                    this.SetLookDirection(performer.chara.transform.localPosition);
                }
                break;
            }
        }
    }

    private void _PlaySing()
    {
        // Starts the vocal sound only when it is not already playing, so repeated calls do not
        // stack it.
        SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
        if (!instance.IsPlayingSE(SoundManager.SE.Vocal))
        {
            instance.Play(SoundManager.SE.Vocal, -1);
        }
    }
}
