/*
 * Runs a character through a ferris wheel ride. It waits to be admitted and walks to a waiting
 * spot, then idles in the queue until the wheel hands it a gondola through GetOn. It jumps into a
 * seat, acts out random behaviour while riding, and jumps off along a return path. getOnCallback
 * links the states: GetOn sets it, its presence ends the queue loop, and _NotifyGetOnFinished
 * calls it once and clears it. An abort while queueing makes the character walk or run away. An
 * abort while riding makes it show an angry or sad animation and jump off at an exit point.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class CharacterState_Decoparts_Ferris : CharacterState_DecopartsBase
{
    /// <summary>
    /// 観覧車の上での喜びを表すフラグ
    /// </summary>
    public bool IsGlad { get; private set; }

    /// <summary>
    /// Set from decoparts when the routine starts. Before that it is null, which _CancelGetOn
    /// checks.
    /// </summary>
    private Ferris ferris;
    private Ferris.RoutineParam routineParam;
    private Vector3[] returnPath;

    /// <summary>
    /// Non-null only between GetOn and the moment the character is seated or the boarding is
    /// cancelled. While it is set, the queue loop in _Wait stops.
    /// </summary>
    private System.Action getOnCallback;

    // 中断された時に受け取る変数
    public bool Abort { get; private set; }

    /// <summary>
    /// A snapshot of the wheel's local position taken in GetOn. The gondola's own local position is
    /// read live in _GetGondolaPosition.
    /// </summary>
    private Vector3 ferrisPosition = Vector3.zero;
    private FerrisGondola gondola = null;
    private FerrisGondola.Seat seat = null;
    private Transform gondolaTransform = null;

    public CharacterState_Decoparts_Ferris(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_Ferris)
    {
    }

    /// <summary>
    /// Cleans up however the state ends. It clears the glad and playing flags and settles any
    /// pending boarding: the callback is fired, or the wheel is told to cancel. It then leaves the
    /// gondola if one was assigned and restores the shadow.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();
        IsGlad = false;
        playing = false;
        _CancelGetOn();
        if (gondola != null)
        {
            gondola.GetOff(this, seat);
        }
        RestoreShadow();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // DecopartChangerとのかみ合わせがよくなかったので同種以外の場合だけここで影の切り替えをしてもらう
        animeManager.SetActiveShadow(true);

        RestoreShadow();

        SetRotate(0f);

        if (routineParam != null)
        {
            // insideUnitCircle gives a random x/y offset within radius 1 with z = 0, so characters
            // coming back do not all land on the exact entry point.
            SetPosition(routineParam.entryPoint + (Vector3)UnityEngine.Random.insideUnitCircle);
        }

        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// 観覧車に入場許可を貰って、待機位置にトコトコ向かう
    /// </summary>
    private IEnumerator _Accept()
    {
        animeManager.PlayLoop(CharaAnime.Wait, false);

        Vector3 waitPosition;
        // Polls the wheel once per frame until it admits this character and hands back a waiting
        // position.
        while (!ferris.Accept(this, out waitPosition))
        {
            yield return null;
        }
        GotoWalkLinerNoNormalize(waitPosition);
        yield return null;
    }

    /// <summary>
    /// The stages run in sequence, each blocking the routine until it finishes: admission,
    /// queueing, boarding jump, riding, then jumping off and walking back along the return path.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (Ferris.RoutineParam)param_;
        ferris = (Ferris)decoparts;

        playing = true;

        // ---- 観覧車が「入場可」になるまでのそのそ待つ
        RunAsyncAndBlockedResume(_Accept());
        yield return null;

        // ---- 観覧車の中から入場可になるまで待ちつつ、ぴよぴよ喜んだりする
        RunAsyncAndBlockedResume(_Wait());
        yield return null;

        // ---- 観覧車の中から中断命令が出たとき
        if (RequestingAbort())
        {
            // Fires or cancels the pending boarding before leaving, so the wheel is not left
            // expecting this character.
            _CancelGetOn();
            RunAsyncAndBlockedResume(_GotoWorkFromBeforeGetOn());
            yield return null;
        }

        // ---◆ ここから観覧車が営業中で、乗り込む状態になる

        // 空いてる席を貰う
        seat = gondola.AcquireSeat();

        // _GetGondolaPosition is passed as a delegate, so the jump target follows the gondola
        // while it moves. The seat offset is added on top.
        SetLookDirection(_GetGondolaPosition());
        PlayJumpMotionToDynamicObjectAsync(_GetGondolaPosition, seat.offset, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        // ---- ふぇりすの中
        RunAsyncAndBlockedResume(_OnGondola());
        yield return null;

        // 復帰パス
        returnPath = ferris.GetReturnPath();

        // Faces front and mirrors the wheel's turned state before jumping off.
        character.SetFront();
        character.SetLeftOrRight(!decoparts.IsTurned());

        // 復帰パス冒頭の場所にジャンプ
        PlayJumpMotionAsync(returnPath[0] + seat.offset, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        // The first return-path point is reached by this jump, which is why the walk below skips
        // it.
        yield return null;

        PlayAnimeAsync(CharaAnime.GladMute, UnityEngine.Random.Range(3, 5));
        yield return null;

        // Walks the rest of the return path. The method name suggests it runs instead of walking
        // when an abort is pending.
        GotoRunningOrWalkNoNormalizeIfAbort(returnPath.Skip(1).ToArray());
        yield return null;

        yield return null;
    }

    // 観覧車の上で乗ってる間にする行為をランダムで決める
    // 観覧車は乗ってる時間が長いので色々な挙動を取ってくれないと退屈
    private Ferris.ActionType _GetRandomActionOnGondola()
    {
        // A weighted random pick over the wheel's configured actions.
        Ferris.Action[] actions = ferris.actions;
        int sum = 0;
        foreach (Ferris.Action action in actions)
        {
            sum += action.ratio;
        }

        // Example with ratios 2, 3 and 5 (sum 10). A rand of 4 passes the first action (4 → 2) and
        // stops at the second, because 3 > 2, so Glad has a 2/10, the second action a 3/10 and the
        // third a 5/10 chance.
        int rand = Random.Range(0, sum);
        Ferris.ActionType result = Ferris.ActionType.Glad;
        // If every ratio is zero, Random.Range(0, 0) gives 0 and each ratio satisfies ratio <=
        // rand. The default Glad is then returned, as it is for an empty list.
        for (int i = 0; i < actions.Length; i++)
        {
            int ratio = actions[i].ratio;
            if (ratio <= rand)
            {
                rand -= ratio;
            }
            else
            {
                result = actions[i].type;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Rides until the gondola allows getting off. Each frame it advances the action timer, handles
    /// an abort, may start a new action, and re-places the character relative to the moving
    /// gondola.
    /// </summary>
    private IEnumerator _OnGondola()
    {
        gondola.GetOn(this);
        _NotifyGetOnFinished();

        // With a 20% chance, the ride begins with a care animation that moves with the gondola.
        if (UnityEngine.Random.Range(0, 100) < 20)
        {
            PlayAnimeAndMoveAsync(CharaAnime.FarmCare, _GetGondolaPosition, seat.offset);
            yield return null;
        }

        bool playAnime = false;
        bool moving = false;
        animeManager.PlayLoop(CharaAnime.Wait, false);

        Vector3 toMove = Vector3.zero; // 目標座標
        Vector3 fromMove = Vector3.zero; // 始点座標
        float moveTimeCount = 0f; // 移動にかかった時間を数える
        float moveTime = 0f; // 移動終了時間
        bool escape = false; // 中断の演出をしたか（/中断する演出をする）
        bool playEscapeAnime = false; // 中断
        bool sit = false;
        float sitTime = 0f;
        // The first action comes after a random part of the interval, not a full one.
        float actionTimer = Random.Range(0f, ferris.actionIntervalOnGondola);

        Ferris.ActionType beforeAction = Ferris.ActionType.Turn;

        // Position is set every frame from the gondola's current position, so the character moves
        // with it.
        while (!gondola.EnabledGetOff())
        {
            float dt = Time.deltaTime;

            // アニメ再生中は経過時間を止める
            if (!playAnime)
            {
                // The timer is paused while an animation plays, so a new action waits until the
                // current one ends.
                actionTimer += dt;
            }

            // ---- 観覧車の上で中断命令が出たとき
            if (!sit && RequestingAbort())
            {
                // Abort is checked only when not sitting. An abort while sitting first ends the
                // sit in the block below, and the escape starts on a later frame.
                Abort = true;
                // ---- 観覧車に乗った後に中断命令が出たとき
                if (!escape)
                {
                    escape = true;
                    playAnime = true;
                    playEscapeAnime = true;

                    // 70% Angry, otherwise Heartbroken. Each completion callback returns to the
                    // wait loop and clears playEscapeAnime, which releases the exit step below.
                    if (UnityEngine.Random.Range(0, 100) < 70)
                    {
                        animeManager.Play(CharaAnime.Angry, () =>
                            {
                                if (playAnime)
                                {
                                    animeManager.PlayLoop(CharaAnime.Wait, false);
                                    playAnime = false;
                                    playEscapeAnime = false;
                                }
                            }
                        );
                    }
                    else
                    {
                        animeManager.Play(CharaAnime.Heartbroken, 5, () =>
                            {
                                if (playAnime)
                                {
                                    animeManager.PlayLoop(CharaAnime.Wait, false);
                                    playAnime = false;
                                    playEscapeAnime = false;
                                }
                            }
                        );
                    }
                }
            }

            // Once escaping, no new actions start. If the wheel has no exit points for this
            // gondola yet, the loop just keeps riding and retries next frame.
            if (escape)
            {
                // 中断のアニメーションが終わるまでは何もしない
                if (!playEscapeAnime)
                {
                    // Leaves the seat before jumping to a randomly chosen exit point, converted to
                    // the wheel's space.
                    Ferris.ExitInfo info = ferris.GetExitPoints(gondola);
                    if (info != null)
                    {
                        gondola.GetOff(this, seat);
                        Vector3 landingPoint = ferris.TransformPoint(info.exitPoints[UnityEngine.Random.Range(0, info.exitPoints.Length)]);

                        // XOR flips the exit side's left flag when the wheel is turned.
                        character.SetLeftOrRight(ferris.IsTurned() ^ info.left);
                        character.SetFrontOrBack(info.front);

                        PlayJumpMotionAsync(landingPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
                        yield return null;

                        SetLookDirection(decoparts.GetCenter());
                        WaitAsync(0.8f, true);
                        yield return null;
                        if (UnityEngine.Random.Range(0, 100) < 70)
                        {
                            PlayAnimeAsync(CharaAnime.Heartbroken, 5);
                            yield return null;
                        }

                        // Ends the state here, so the normal get-off after the loop is not reached
                        // on this path.
                        QuitCurrentState();
                        yield return null;
                    }
                }
            }
            else if (!sit && !moving && !playAnime && actionTimer > ferris.actionIntervalOnGondola)
            {
                // Subtracting the interval keeps the leftover time, so a late frame does not push
                // back the next action.
                actionTimer -= ferris.actionIntervalOnGondola;

                Ferris.ActionType actionType;
                // Re-rolls while the pick would be a second Sit in a row. Any other repeat is
                // allowed.
                do
                {
                    actionType = _GetRandomActionOnGondola();
                }
                // 観覧車の上でしゃがむのは１度までとしているので１回座っていたらしばらくすわらない
                while (actionType == Ferris.ActionType.Sit
                    && beforeAction == Ferris.ActionType.Sit);
                beforeAction = actionType;

                switch (actionType)
                {
                    case Ferris.ActionType.Glad:
                        // 前を向いているときだけ喜びのフラグをたてる
                        IsGlad = Character.IsFront(character.Direction);

                        playAnime = true;

                        // The glad flag is cleared when the animation ends. The wait loop is
                        // resumed only if no escape animation has taken over.
                        animeManager.Play(CharaAnime.GladMute, 3, () =>
                            {
                                IsGlad = false;
                                if (playAnime && !playEscapeAnime)
                                {
                                    animeManager.PlayLoop(CharaAnime.Wait, false);
                                    playAnime = false;
                                }
                            }
                        );
                        break;
                    case Ferris.ActionType.Move:
                        // A new seat is requested while the current one is still held. Only if one
                        // is available is the old seat released and the walk started.
                        FerrisGondola.Seat nextSeat = gondola.AcquireSeat();
                        if (nextSeat != null)
                        {
                            // 前の席をリリースして、移動の演出に移行
                            gondola.ReleaseSeat(seat);
                            fromMove = seat.offset;

                            seat = nextSeat;
                            toMove = seat.offset;
                            // Walking time is distance divided by walk speed. For example, offsets
                            // (0,0,0) to (0.6,0.8,0) give a distance of 1, so a speed of 2 takes
                            // 0.5 s.
                            moveTime = (toMove - fromMove).magnitude / character.WalkSpeed;
                            moveTimeCount = 0f;

                            character.SetDirectionByVector(toMove - fromMove);

                            animeManager.PlayLoop(CharaAnime.Walk, false);

                            moving = true;
                        }
                        break;
                    case Ferris.ActionType.Turn:
                        // 75% of Turn picks face a random one of four directions. The remaining
                        // 25% keep the current one.
                        if (UnityEngine.Random.Range(0, 100) < 75)
                        {
                            character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
                            character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
                        }
                        break;
                    case Ferris.ActionType.Sit:
                        character.SetLeftOrRight(seat.left);
                        character.SetFrontOrBack(seat.front);
                        // Sits facing the seat's configured direction, with the sitting offset
                        // added to the seat offset.
                        PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, _GetGondolaPosition, ferris.sitdownOffset + seat.offset);
                        yield return null;

                        // The sit lasts a random time between minSitTime and maxSitTime. It is
                        // counted down below each frame.
                        sitTime = Random.Range(ferris.minSitTime, ferris.maxSitTime);
                        sit = true;
                        break;
                }
            }

            if (sit)
            {
                sitTime -= dt;
                // While sitting, the sitting offset keeps the pose aligned with the moving
                // gondola.
                SetPosition(_GetGondolaPosition() + seat.offset + ferris.sitdownOffset);
                if (sitTime <= 0f || RequestingAbort())
                {
                    PlayAnimeAndMoveAsync(CharaAnime.Situp2, _GetGondolaPosition, seat.offset);
                    yield return null;

                    sitTime = 0;
                    sit = false;
                }
            }
            else if (!moving)
            {
                // Idle: pinned to the seat offset on the moving gondola.
                SetPosition(_GetGondolaPosition() + seat.offset);
            }
            else
            {
                moveTimeCount += dt;
                // t runs from 0 to 1 over moveTime. The walk is interpolated between the two seat
                // offsets around the gondola's current position.
                float t = Mathf.Clamp01(moveTimeCount / moveTime);
                SetPosition(_GetGondolaPosition() + Vector3.Lerp(fromMove, toMove, t));
                if (t >= 1f)
                {
                    animeManager.PlayLoop(CharaAnime.Wait, false);
                    moving = false;
                }
            }
            yield return null;
        }

        // Any pending animation callback will no longer hand control back to the loop.
        playAnime = false;
        if (sit)
        {
            PlayAnimeAndMoveAsync(CharaAnime.Situp2, _GetGondolaPosition, seat.offset);
            yield return null;
            sit = false;
        }
        // Leaves the seat once getting off is allowed.
        gondola.GetOff(this, seat);
    }

    /// <summary>
    /// Takes the gondola and boarding callback from outside. Setting the callback ends the queue
    /// loop in _Wait. The wheel position is captured now for _GetGondolaPosition.
    /// </summary>
    public void GetOn(FerrisGondola gondola, System.Action callback)
    {
        getOnCallback = callback;
        this.gondola = gondola;
        ferrisPosition = ferris.transform.localPosition;
        gondolaTransform = gondola.transform;
    }

    /// <summary>
    /// 観覧車の前のところで待ちます
    /// </summary>
    /// <returns></returns>
    private IEnumerator _Wait()
    {
        animeManager.PlayLoop(CharaAnime.Wait, false);

        // Runs until a gondola is assigned or an abort is requested.
        float actionTimer = 0f;
        float actionInterval = ferris.waitActionInterval;

        // Holds the number of other waiting characters from the last frame. A drop in that number
        // triggers a disappointed animation; for example, going from 3 others to 2 does.
        int beforeOtherCharas = 0;

        bool playAnime = false;

        while (getOnCallback == null && !RequestingAbort())
        {
            // Each one-shot animation sets playAnime, and its completion callback resets it. This
            // keeps one animation at a time.
            CharacterState_Decoparts_Ferris[] other = ferris.GetOtherWaitChara(this);

            // しょんぼり
            if (other.Length < beforeOtherCharas && !playAnime)
            {
                playAnime = true;
                animeManager.Play(CharaAnime.Heartbroken, 3, () =>
                {
                    if (playAnime)
                    {
                        animeManager.PlayLoop(CharaAnime.Wait, false);
                        playAnime = false;
                    }
                }
                );
            }
            beforeOtherCharas = other.Length;

            // Cheers with its back turned, toward the wheel, while another character is glad on a
            // gondola.
            if (!playAnime && ferris.ExistGladChara)
            {
                character.SetBack();
                character.SetLeftOrRight(decoparts.IsTurned());

                playAnime = true;

                animeManager.Play(CharaAnime.GladMute2, 3, () =>
                    {
                        if (playAnime)
                        {
                            animeManager.PlayLoop(CharaAnime.Wait, false);
                            playAnime = false;
                        }
                    }
                );
            }

            if (actionTimer > actionInterval && !playAnime)
            {
                // Every interval, 70% of the time it looks at a random other waiting character, or
                // turns toward the wheel if none waits. Otherwise it drums.
                int random = UnityEngine.Random.Range(0, 100);
                if (random < 70)
                {
                    if (other.Length > 0)
                    {
                        // 他のキャラの方を見る
                        SetLookDirection(other[UnityEngine.Random.Range(0, other.Length)].GetPosition());
                    }
                    else
                    {
                        character.SetBack();
                        character.SetLeftOrRight(decoparts.IsTurned());
                    }
                }
                else
                {
                    // どんどこどん。
                    playAnime = true;
                    character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
                    animeManager.Play(CharaAnime.DrumNoTool, 3, () =>
                        {
                            if (playAnime)
                            {
                                animeManager.PlayLoop(CharaAnime.Wait, false);
                                playAnime = false;
                            }
                        }
                    );
                }
                // Keeps the leftover time, so the timing follows the interval.
                actionTimer -= actionInterval;
            }
            actionTimer += Time.deltaTime;

            yield return null;
        }

        // Clears the flag so a leftover animation callback does not switch back to the wait loop.
        playAnime = false;
    }

    /// <summary>
    /// Leaves the queue without riding. It then ends the state.
    /// </summary>
    private IEnumerator _GotoWorkFromBeforeGetOn()
    {
        Vector3[] path = ferris.GetReturnPath();
        character.SetFront();

        // 60% walk away sadly point by point along the return path; otherwise run away, angry
        // first in 80% of those cases.
        if (UnityEngine.Random.Range(0, 100) < 60)
        {
            PlayAnimeAsync(CharaAnime.Heartbroken, 3);
            yield return null;
            animeManager.PlayLoop(CharaAnime.HeartbrokenWalk, false);
            foreach (Vector3 p in path)
            {
                SetLookDirection(p);
                MoveLinearAsync(p, character.WalkSpeed);
                yield return null;
            }
        }
        else
        {
            // うっきー
            if (UnityEngine.Random.Range(0, 100) < 80)
            {
                PlayAnimeAsync(CharaAnime.Angry);
                yield return null;
            }
            GotoRunningLinerNoNormalize(path, false);
            yield return null;
        }

        QuitCurrentState();
        yield return null;
    }

    /// <summary>
    /// A set callback means a gondola was already assigned, so it is fired to release the wheel's
    /// boarding process. Otherwise the wheel is asked to drop this character from its queue. Before
    /// the routine sets ferris, nothing happens.
    /// </summary>
    private void _CancelGetOn()
    {
        if (getOnCallback != null)
        {
            _NotifyGetOnFinished();
        }
        else if (ferris != null)
        {
            ferris.CancelGetOn(this);
        }
    }

    private void _NotifyGetOnFinished()
    {
        // The field is cleared before the call, so the callback runs at most once even if this is
        // re-entered.
        System.Action callback = getOnCallback;
        getOnCallback = null;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// ゴンドラの位置（観覧車の位置 + ゴンドラのローカル位置）
    /// </summary>
    /// <returns></returns>
    private Vector3 _GetGondolaPosition()
    {
        // Zero until GetOn assigns a gondola.
        if (gondola == null)
        {
            return Vector3.zero;
        }
        // Sum of the wheel position captured in GetOn and the gondola's current local position.
        return ferrisPosition + gondolaTransform.localPosition;
    }
}
