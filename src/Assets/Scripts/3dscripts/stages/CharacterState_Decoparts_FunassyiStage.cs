/*
 * Runs a spectator at a stage decoration. The character takes a visitor slot from FunassyiStage
 * and runs to that slot's position. While there it plays queued reactions, cheers when a performer
 * enters, or shows periodic gladness during a show. Other code can queue a reaction with a
 * deadline through Action, or end the watching through Quit; the loop also ends on an abort
 * request or when the stage reports the performer aborted. On leaving, the character may sulk,
 * then runs to the nearest point on a fixed exit outline around the stage, and OnFinished releases
 * the slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_FunassyiStage : CharacterState_DecopartsBase
{
    private FunassyiStage stage;

    private FunassyiStage.RoutineParam param;

    private FunassyiStage.Visitor visitor;

    /// <summary>
    /// This is the pending reaction, and period is the GameController time until which it may still
    /// play. DecopartsRoutine clears the action whether or not it ran.
    /// </summary>
    private FunassyiStage.VisitorAction action;

    private long period;

    private bool quit;

    public CharacterState_Decoparts_FunassyiStage(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_FunassyiStage)
    {
    }

    public override void OnFinished()
    {
        this.playing = false;
        if (this.stage != null)
        {
            this.stage.ReleaseVisitor(this.visitor);
        }
        this.SetNormalizePosition();
        base.OnFinished();
    }

    /// <summary>
    /// Queues a reaction. Without a deadline argument, the deadline is
    /// GameController.GetAfterTime(0.5f). A later call replaces an earlier reaction that has not
    /// played yet.
    /// </summary>
    public void Action(FunassyiStage.VisitorAction action_, long period_ = -1L)
    {
        if (period_ == -1L)
        {
            period_ = GameController.GetAfterTime(0.5f);
        }
        this.action = action_;
        this.period = period_;
    }

    private Vector3 _TransformPoint(Vector3 p)
    {
        return this.stage.TransformPoint(p);
    }

    public void Quit()
    {
        this.quit = true;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.stage = (this.decoparts as FunassyiStage);
        this.param = (param_ as FunassyiStage.RoutineParam);
        this.visitor = this.stage.AssignVisitor(this.character, this);
        // With no free slot, the character shows anger and asks to quit this state.
        if (this.visitor == null)
        {
            this.PlayAnimeAsync(CharaAnime.Angry, false);
            yield return null;
            this.QuitCurrentState();
            yield return null;
        }
        // Seconds until the next idle cheer during a performance. It is redrawn from the stage's
        // min..max range each time the cheer fires.
        float actionInterval = Random.Range(this.stage.minVisitorActionInterval, this.stage.maxVisitorActionInterval);
        this.playing = true;
        while (!this.RequestingAbort() && !this.stage.IsPerformerAbort() && !this.quit)
        {
            Vector3 target = this.stage.GetVisitorPosition(this.visitor);
            // An sqrMagnitude below 0.001 means the character is within about 0.03 units of the
            // slot; otherwise it runs there first.
            if ((target - this.GetPosition()).sqrMagnitude < 0.001f)
            {
                if (this.action != FunassyiStage.VisitorAction.None)
                {
                    // An action that is only reached after its deadline is dropped without
                    // playing.
                    if (GameController.GetNowTime() < this.period)
                    {
                        this.RunAsyncAndBlockedResume(this._Action(), null, null);
                        yield return null;
                    }
                    this.action = FunassyiStage.VisitorAction.None;
                }
                else if (this.stage.EntryPerformer)
                {
                    this.stage.PlayCheerSE();
                    // Random.Range(1, 4) gives 1 to 3 repeats of the cheer animation.
                    this.PlayAnimeAsync(CharaAnime.GladMute2, Random.Range(1, 4), false);
                    yield return null;
                    this.WaitAsync(Random.Range(0.1f, 0.4f), true);
                    yield return null;
                }
                else
                {
                    // The countdown runs even when no performance is on, so it may already be
                    // below zero when a performance starts, and the first cheer then fires at
                    // once.
                    actionInterval -= Time.deltaTime;
                    if (this.stage.NowPerformance && actionInterval < 0f)
                    {
                        actionInterval = Random.Range(this.stage.minVisitorActionInterval, this.stage.maxVisitorActionInterval);
                        this.PlayAnimeAsync(CharaAnime.GladMute2, false);
                        yield return null;
                        this.PlayLoop(CharaAnime.Wait);
                    }
                }
                this.WaitAsync(Random.Range(0.1f, 0.4f), false);
                yield return null;
            }
            else
            {
                this.GotoRunningLinerNoNormalize(target, false, 1f);
                yield return null;
                this.SetLookDirection(this.stage.GetLookPoint());
                this.animeManager.PlayLoop(CharaAnime.Wait, false);
            }
        }
        this.playing = false;
        if (this.stage.IsPerformerAbort())
        {
            // The roll is 0 to 99. A roll of 0 to 79 sulks with eight heartbroken plays, 80 to 89
            // gets angry, and 90 to 99 leaves with no reaction.
            int random = Random.Range(0, 100);
            if (random < 80)
            {
                this.PlayAnimeAsync(CharaAnime.Heartbroken, 8, false);
                yield return null;
            }
            else if (random < 90)
            {
                this.PlayAnimeAsync(CharaAnime.Angry, false);
                yield return null;
            }
        }
        this.RunAsyncAndBlockedResume(this._Exit(), null, null);
        yield return null;
        yield break;
    }

    private IEnumerator _Action()
    {
        switch (this.action)
        {
            case FunassyiStage.VisitorAction.Glad:
                this.PlayAnimeAsync(CharaAnime.GladMute2, Random.Range(2, 4), false);
                yield return null;
                break;
            case FunassyiStage.VisitorAction.AngryOrHeartBroken:
                this.PlayAngryOrHeartBrokenAnimeAsync();
                yield return null;
                break;
        }
        this.PlayLoop(CharaAnime.Wait);
        yield break;
    }

    private IEnumerator _Exit()
    {
        Vector3 decoBasePosition = this.decoparts.transform.localPosition;
        // The position is taken relative to the decoration and passed through stage.RevisionTurn,
        // so the exit outline below is written in unturned stage coordinates.
        Vector2 charaPosition = this.stage.RevisionTurn(this.GetPosition() - decoBasePosition);
        // These are three candidate segments of the form y = c0 * x + c1 over a range of x: y =
        // 0.5x for x 0..2.5, y = -0.5x for x -6..0, and y = 0.5x + 6 for x -6..-4.5. The arrays d
        // and t give the x used on each segment, and eps widens each range slightly.
        Vector2[] d = new Vector2[]
        {
            new Vector2(0.5f, 1f),
            new Vector2(0.5f, -1f),
            new Vector2(0.5f, 1f)
        };
        float[] t = new float[]
        {
            0f,
            0f,
            6f
        };
        float eps = 0.001f;
        float[,] limit = new float[,]
        {
            {
                -0f - eps,
                2.5f + eps
            },
            {
                -6f - eps,
                0f + eps
            },
            {
                -6f - eps,
                -4.5f + eps
            }
        };
        float[,] c = new float[,]
        {
            {
                0.5f,
                0f
            },
            {
                -0.5f,
                0f
            },
            {
                0.5f,
                6f
            }
        };
        Vector2 nearExitPoint = Vector2.zero;
        float distance = 3.40282347E+38f;
        // Each segment whose x is in range yields a point, and the closest by squared distance
        // wins, with ties going to the later segment. For a character at (2, 1), segment one gives
        // (2, 1) at distance 0, segment two gives (0, 0) at distance 5, and segment three's x of 8
        // is out of range. If no segment is in range, the point stays at the decoration's origin.
        for (int i = 0; i < d.Length; i++)
        {
            float ax = Vector2.Dot(d[i], charaPosition) + t[i];
            if (ax >= limit[i, 0] && limit[i, 1] >= ax)
            {
                float ay = c[i, 0] * ax + c[i, 1];
                Vector2 a = new Vector2(ax, ay);
                float newDistance = (a - charaPosition).sqrMagnitude;
                if (newDistance <= distance)
                {
                    nearExitPoint = a;
                    distance = newDistance;
                }
            }
        }
        Vector3 exitPoint = this.stage.RevisionTurn(nearExitPoint);
        exitPoint += decoBasePosition;
        // After mapping back to stage space, z is derived from the final y, offset by 0.2, rather
        // than taken from RevisionTurn.
        exitPoint.z = exitPoint.y - 0.2f;
        this.GotoRunningOrWalkNoNormalizeIfAbort(exitPoint);
        yield return null;
        yield break;
    }
}
