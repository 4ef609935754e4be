/*
 * Base class for character behaviour states. Subclasses override Routine, Update and OnFinished
 * and build their behaviour from the protected helpers here, which wrap an IEnumerator and hand it
 * to character.PushRoutine. Callers usually follow each helper call with one yield return null.
 * Movement turns a target (a grid id, an object with offsets, or a position) into waypoints
 * through the A* search in CalculatePath. _GetNextMovePosition merges straight runs of those
 * waypoints, and _MoveLiner, Jump or _MoveSlope then moves the transform frame by frame.
 * Per-instance flags such as resetMoved, continueMoved, moved and the moveLinear values let tap
 * reactions and the target-object interrupt steer a move that is already running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterStateBase
{
    public readonly CharacterState State;
    protected Character character;
    protected CharacterAnimeManager animeManager;
    public readonly CharacterStateType StateType;

    public TapReactionContext DefaultTapReaction;
    public Character.ROUTINE_TRAITS RoutineTraits;

    /// <summary>
    /// Factor applied to a frame's deltaTime while a warp-enabled linear move has an invisible
    /// renderer; _MoveLiner halves it back down, at most four times, while the next point would
    /// still be inside the camera viewport.
    /// </summary>
    private const float WARP_SPEED_MULTIPLIER_ON_INVISIBLE = 32f;

    #region override function
    /// <summary>
    /// Caches the character's transform for the position and rotation helpers below; chara is
    /// dereferenced immediately, so it must not be null.
    /// </summary>
    public CharacterStateBase(Character chara, CharacterAnimeManager anime, CharacterState state, CharacterStateType stateType)
    {
        characterTransform = chara.transform;

        character = chara;
        animeManager = anime;

        State = state;
        StateType = stateType;
    }

    /// <summary>
    /// 始めて状態に入る時とる動作
    /// Call state.
    /// </summary>
    /// <param name="param">State's invoke param.</param>
    /// <param name="resume">Resume a state.</param>
    public virtual IEnumerator Routine(object param, bool resume) {
        // The default routine ends at once; subclasses supply the state's real sequence, using
        // resume to tell a continued run from a first entry.
        yield break;
    }

    /// <summary>
    /// 状態エンド前に呼ばれる処理
    /// </summary>
    public virtual void OnFinished() {}

    /// <summary>
    /// The base does nothing per frame; a subclass that registers interrupts must call
    /// CheckInterrupt from its override, since nothing else evaluates them.
    /// </summary>
    public virtual void Update() {}
    #endregion

    /// <summary>
    /// Both checks only compare the StateType fixed at construction.
    /// </summary>
    public bool IsWorkState() { return StateType == CharacterStateType.Work; }
    public bool IsPlayState() { return StateType == CharacterStateType.Play; }

    /// <summary>
    /// Shortcut to the character's CatParam, which supplies the percentage rolls in the tap, jump
    /// and glad reactions.
    /// </summary>
    protected CatParam Param
    {
        get {return character.Param;}
    }

    /// <summary>
    /// Delegates to the character with an optional payload; TryUseDecoparts, for example, passes
    /// the chosen decoparts entry as param.
    /// </summary>
    protected void ChangeState(CharacterState state, object param = null)
    {
        character.ChangeState(state, param);
    }

    /// <summary>
    /// Hands routine to character.PushRoutine with no special traits; every async helper in the
    /// class goes through this or the overload below. Escape and Shudder use onCompleted to undo
    /// changes they made before the routine started.
    /// </summary>
    protected void RunAsyncAndBlockedResume(IEnumerator routine, TapReactionContext tapReaction=null, System.Action onCompleted = null)
    {
        character.PushRoutine(routine, Character.ROUTINE_TRAITS.None, tapReaction, onCompleted);
    }

    /// <summary>
    /// Same as above with explicit traits; Jump and _MoveSlope pass ROUTINE_TRAITS.AllState.
    /// </summary>
    protected void RunAsyncAndBlockedResume(IEnumerator routine, Character.ROUTINE_TRAITS traits, TapReactionContext tapReaction=null, System.Action onCompleted = null)
    {
        character.PushRoutine(routine, traits, tapReaction, onCompleted);
    }

    #region interrupt
    public delegate IEnumerator CharacterRoutine();
    public delegate bool ConditionDelegate();

    /// <summary>
    /// One registration: a condition plus either a routine to push or an action to run at once. The
    /// instance itself is the handle returned to callers.
    /// </summary>
    private class INTERRUPT_INFO {
        public ConditionDelegate condition;
        public CharacterRoutine routine;
        public System.Action immediateAction;

        public INTERRUPT_INFO(ConditionDelegate condition_, CharacterRoutine routine_)
        {
            condition = condition_;
            routine = routine_;
            immediateAction = null;
        }

        public INTERRUPT_INFO(ConditionDelegate condition_, System.Action action)
        {
            condition = condition_;
            routine = null;
            immediateAction = action;
        }
    }

    /// <summary>
    /// Checked in registration order by CheckInterrupt; the first entry whose condition holds is
    /// the only one handled in that call.
    /// </summary>
    private List<INTERRUPT_INFO> interruptList = new List<INTERRUPT_INFO>();
    /// <summary>
    /// Count of interrupts still running. While it is above zero CheckInterrupt does nothing, so an
    /// interrupt whose condition stays true is not started again on top of itself. A pushed routine
    /// keeps the count raised until its completion callback runs.
    /// </summary>
    private int interrupting;

    /// <summary>
    /// 割り込み条件と割り込んだ時に実行する処理を登録
    /// </summary>
    /// <returns>割り込み解除に使うハンドル</returns>
    protected object RegisterInterrupt(ConditionDelegate condition, CharacterRoutine routine)
    {
        // The returned object is the INTERRUPT_INFO itself; keep it and pass it to
        // UnregisterInterrupt.
        var info = new INTERRUPT_INFO(condition, routine);
        interruptList.Add(info);
        return info;
    }

    protected object RegisterInterruptImmediateAction(ConditionDelegate condition, System.Action action)
    {
        // Same handle scheme, but the action runs synchronously inside CheckInterrupt instead of
        // being pushed as a routine.
        var info = new INTERRUPT_INFO(condition, action);
        interruptList.Add(info);
        return info;
    }

    protected void UnregisterInterrupt(object handle)
    {
        // The cast requires a handle from one of the Register methods; any other non-null object
        // throws InvalidCastException, and a handle already removed is simply not found.
        interruptList.Remove((INTERRUPT_INFO)handle);
    }

    /// <summary>
    /// 割り込みチェック
    /// 状態のUpdate内に呼び出すこと
    /// </summary>
    public void CheckInterrupt()
    {
        // Re-entry guard: while an earlier interrupt's action or routine is still active, no new
        // interrupt starts.
        if (interrupting > 0) {return;}

        foreach (var i in interruptList) {
            if (!i.condition()) {continue;}
            // The immediate action is bracketed by the counter, so a CheckInterrupt call triggered
            // from inside the action returns early.
            if (i.immediateAction != null) {
                ++interrupting;
                i.immediateAction();
                --interrupting;
            }
            // The routine is pushed only when the character is not stopped. The counter drops
            // again in the completion callback, so all interrupts stay suppressed until that
            // routine has finished.
            if (!character.IsStop() && i.routine != null) {
                ++interrupting;
                character.PushRoutine(i.routine(), Character.ROUTINE_TRAITS.None, null, ()=>{
                    --interrupting;
                });
            }
            // Only the first matching entry is handled per call, even when its action ran and no
            // routine was pushed.
            break;
        }
    }
    #endregion

    protected bool RequestingAbort()
    {
        return character.RequestingAbort();
    }

    protected bool IsNextStateWorking()
    {
        return character.IsNextStateWorking();
    }

    /// <summary>
    /// Exit the current state.
    /// 現在の状態から抜ける
    /// </summary>
    public void Exit()
    {
        // Passes this state to character.Exit; QuitCurrentState and BackToHomeOrEscape call it
        // before starting another state.
        character.Exit(this);
    }

    /// <summary>
    /// Set in the constructor; every position and rotation helper works in this transform's local
    /// space.
    /// </summary>
    private Transform characterTransform;
    protected Vector3 GetPosition()
    {
        return characterTransform.localPosition;
    }

    protected void SetPosition(Vector3 v)
    {
        characterTransform.localPosition = v;
    }

    /// <summary>
    /// Writes v with z replaced by y plus NORMALIZE_POSITION_REVISION; for example, (1, 3, 0)
    /// becomes (1, 3, 2.99).
    /// </summary>
    protected void SetNormalizePosition(Vector3 v)
    {
        characterTransform.localPosition = NormalizePosition(v);
    }


    /// <summary>
    /// Rotation is treated as a single z angle in degrees; eulerAngles reports it in 0..360, so a
    /// rotation set to -30 reads back as 330.
    /// </summary>
    protected float GetRotate()
    {
        return characterTransform.localRotation.eulerAngles.z;
    }

    protected void SetRotate(float z)
    {
        characterTransform.localRotation = Quaternion.Euler(0f, 0f, z);
    }

    /// <summary>
    /// Wraps GladAndQuit so it can be pushed or registered as a CharacterRoutine; the state change
    /// happens on the routine's first step.
    /// </summary>
    protected IEnumerator GladAndQuitRoutine()
    {
        GladAndQuit();
        yield break;
    }

    protected void GladAndQuit()
    {
        ChangeState(CharacterState.Glad);
    }

    /// <summary>
    /// Pushes a plain timer; unlike WaitAsync it leaves the current animation alone.
    /// </summary>
    protected void WaitForSecond(float s)
    {
        RunAsyncAndBlockedResume(_WaitForSecond(s));
    }

    private IEnumerator _WaitForSecond(float s)
    {
        // Counts down by frame time and ends on the first frame where the remainder is no longer
        // positive; s <= 0 ends without yielding.
        while (s > 0f) {
            s -= Time.deltaTime;
            yield return null;
        }
    }

    protected void SetLookDirectionLR(MonoBehaviour target, bool reverse=false)
    {
        SetLookDirectionLR(target.transform.localPosition, reverse);
    }

    /// <summary>
    /// Only x is compared against the character. A target to the right faces right, and anything
    /// else, including an equal x, faces left. reverse swaps the two, for example to face away.
    /// </summary>
    protected void SetLookDirectionLR(Vector3 target, bool reverse=false)
    {
        if (target.x > GetPosition().x) {
            if (reverse) {character.SetLeft();}
            else {character.SetRight();}
        } else {
            if (reverse) {character.SetRight();}
            else {character.SetLeft();}
        }
    }

    protected void SetLookDirectionUB(Vector3 target)
    {
        // A target with a larger y than the character calls SetBack; an equal or lower y calls
        // SetFront.
        if (target.y > GetPosition().y) {
            character.SetBack();
        } else {
            character.SetFront();
        }
    }

    /// <summary>
    /// Sets both axes independently, so a target up and to the left gives left plus back.
    /// </summary>
    protected void SetLookDirection(Vector3 target)
    {
        SetLookDirectionLR(target);
        SetLookDirectionUB(target);
    }

    /// <summary>
    /// Pushes a timed wait that loops the Wait animation first by default. Pass playAnime false to
    /// keep whatever is playing, as the tumble slide does during its down time.
    /// </summary>
    protected void WaitAsync(float t, bool playAnime = true)
    {
        RunAsyncAndBlockedResume(_WaitReady(t, playAnime));
    }

    IEnumerator _WaitReady(float t, bool playAnime)
    {
        if (playAnime) { animeManager.PlayLoop(CharaAnime.Wait); }
        while (t > 0f) {
            t -= Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Faces the target and plays one WateringRepeat cycle. Then, unless the target object moved or
    /// an abort is requested, it plays one follow-up chosen by a 0..99 roll: 0..19 plays FarmCare,
    /// 20..59 plays WateringLong and 60..99 plays Watering.
    /// </summary>
    protected IEnumerator Watering(MonoBehaviour target)
    {
        SetLookDirectionLR(target);
        PlayAnimeAsync(CharaAnime.WateringRepeat);
        yield return null;

        // IsObjectMoved is raised by the move-target interrupt, so a registered target that starts
        // moving cancels the follow-up animation.
        if (IsObjectMoved() || RequestingAbort()) {yield break;}
        var per = Random.Range(0, 100);
        if (per < 20) {
            PlayAnimeAsync(CharaAnime.FarmCare);
        } else if (per < 60) {
            PlayAnimeAsync(CharaAnime.WateringLong);
        } else {
            PlayAnimeAsync(CharaAnime.Watering);
        }
        yield return null;
    }

    /// <summary>
    /// タップ時のリアクションコルーチン(走行中)
    /// </summary>
    protected IEnumerator RunningTapReaction()
    {
        // Reacts only while the Run animation is playing; a tap during any other animation is
        // ignored.
        if (animeManager.CurrentAnime != CharaAnime.Run) {yield break;}

        // With no linear move recorded since the last move reset there is no segment to slide
        // along, so a plain Tumble plays in place.
        if (!inMoveLinear) {
            PlayAnimeAsync(CharaAnime.Tumble);
            yield return null;
        } else {
            // Distance still left on the current linear segment, from the progress fraction and
            // length that _MoveLiner records each frame; for example, 40% done on a 5-unit segment
            // leaves 3.
            float remainLength = (1f - moveLinearParsent) * moveLinearLength;
            if (remainLength > 0.1f) {
                float airLength = moveLinearSpeed * character.slipAirParam2;
                float slipLength = moveLinearSpeed * character.slipParam1;
                float length = airLength + slipLength;
                float height = character.slipAirParam1;

                // If the nominal slide (air arc plus ground slip) is longer than what remains,
                // every part is scaled so the slide ends at the segment end. Example: speed 4,
                // slipAirParam2 0.2 and slipParam1 0.3 give air 0.8 and slip 1.2, total 2.0. With
                // 1.0 remaining, d is 0.5, giving air 0.4, slip 0.6 and half the arc height.
                float d = length > remainLength ? remainLength / length : 1f;

                airLength *= d;
                slipLength *= d;
                length *= d;
                height *= d;

                // Direction of the segment per unit of its XY length, used to lay the slide along
                // the same line the character was running on.
                var deltaPosition = (moveLinearToPosition - moveLinearFromPosition) / moveLinearLength;

                var first = GetPosition();
                var middle = first + deltaPosition * airLength;
                var last = first + deltaPosition * length;
                animeManager.Play(CharaAnime.Tumble1);

                // The arc's middle point sits halfway along the air part, raised along
                // Character.JumpVector by the scaled height.
                var bezier = new Bezier2(first, (first + middle) * 0.5f + Character.JumpVector * height, middle);
                // The air time keeps the running speed; for example, 0.4 units at speed 4 takes
                // 0.1 s.
                var time = airLength / moveLinearSpeed;
                for (float t = 0f; t < time; ) {
                    var dt=  Time.deltaTime;
                    t += dt;
                    var currentParam = Mathf.Clamp01(t / time);

                    SetPosition(bezier.GetPointAtTime(currentParam));
                    yield return null;
                }
                SetPosition(middle);
                // よろめきslip on the ground
                {
                    // The ground slip lasts slipParam1 seconds whether or not it was scaled, so a
                    // shortened slide moves more slowly rather than more briefly.
                    time = character.slipParam1;
                    for (float t = 0f; t < time; ) {
                        var dt = Time.deltaTime;
                        t += dt;
                        var currentParam = Mathf.Clamp01(t / time);
                        // The second half eases out. For p over 0.5, p maps to -2p² + 4p - 1,
                        // which is 0.5 at p = 0.5 and 1 at p = 1, with the slope falling to zero
                        // at the end; for example, p = 0.75 gives 0.875. The first half stays
                        // linear.
                        if (currentParam > 0.5f) {
                            currentParam = ((-currentParam-currentParam) * (currentParam -2.0f) - 1.0f);
                        }

                        SetPosition(Vector3.Lerp(middle, last, currentParam));
                        yield return null;
                    }
                    SetPosition(last);
                }

                // Lies down for a random time between the character's minimum and maximum down
                // times without changing the animation.
                WaitAsync(Random.Range(character.slipMinDownTime, character.slipMaxDownTime), false);
                yield return null;

                // The character gets up with Tumble2, then the continue flag is raised. _MoveLiner
                // sees that flag and rebuilds its segment from the slid-to position toward the
                // same target instead of continuing its old interpolation.
                PlayAnimeAsync(CharaAnime.Tumble2);
                yield return null;

                // 目標位置に再指定する
                SetContinueMoved();
            } else {
                PlayAnimeAsync(CharaAnime.Tumble);
                yield return null;
            }
        }

        // A fleeing character (Escape sets Escaping) skips the angry reaction.
        if (!character.Escaping) {
            PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
        }
    }

    /// <summary>
    /// タップ時のリアクションコルーチン(歩行中)
    /// </summary>
    protected IEnumerator WalkTapReaction()
    {
        // The reaction depends on the current animation. A tumble ignores the tap and an angry
        // character stays angry; otherwise a 0..99 roll is matched against cumulative CatParam
        // percentages.
        CharaAnime currentAnime = animeManager.CurrentAnime;
        CharaAnime nextAnime = CharaAnime.None;
        // 今こけてる時は無反応
        if (currentAnime == CharaAnime.Tumble) {
            yield break;
        }
        // 今怒っていたら怒ったまま
        else if (currentAnime == CharaAnime.Angry) {
            nextAnime = CharaAnime.Angry;
        } else {
            // Example with GladInWalkingTap 30, TumbleInWalkingTap 20 and AngryInWalkingTap 10:
            // 0..29 gives Glad, 30..49 Tumble, 50..59 Angry and 60..99 Surprise. If the three add
            // up to 100 or more, Surprise never occurs.
            var per = UnityEngine.Random.Range(0, 100);
            if (per < Param.GladInWalkingTap) {
                nextAnime = CharaAnime.Glad;
            } else if (per < Param.GladInWalkingTap + Param.TumbleInWalkingTap) {
                nextAnime = CharaAnime.Tumble;
            } else if (per < Param.GladInWalkingTap + Param.TumbleInWalkingTap + Param.AngryInWalkingTap) {
                nextAnime = CharaAnime.Angry;
            } else {
                nextAnime = CharaAnime.Surprise;
            }
        }

        PlayAnimeAsync(nextAnime, true);
        yield return null;

        // 確率でコケた後怒る
        if (nextAnime == CharaAnime.Tumble && UnityEngine.Random.Range(0, 100) < Param.AngryInTapTumble) {
            PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
        }
    }

    protected void TryUseDecoparts()
    {
        // Cooldown: nothing happens while GameController.GetDiffTime of LastUseDecopartsTime is
        // below UseDecopartsInterval.
        if (GameController.GetDiffTime(character.LastUseDecopartsTime) < character.UseDecopartsInterval) {return;}

        // When a usable decoparts entry exists, the character switches to the state that entry
        // names and receives the entry as its state parameter.
        var decopartsParam = DecopartsManager.GetUsableDecoparts(character);
        if (decopartsParam == null) {return;}

        ChangeState(decopartsParam.state, decopartsParam);
    }

    protected void KeepGotoNoNormalize(Vector3 position)
    {
        // Keeps the current gait: running continues as a run and anything else walks, both without
        // z normalization.
        if (animeManager.CurrentAnime == CharaAnime.Run) {
            GotoRunningLinerNoNormalize(position);
        } else {
            GotoWalkLinerNoNormalize(position);
        }
    }

    protected void PlayAngryOrHeartBrokenAnimeAsync()
    {
        // An even 50/50 choice; the heartbroken animation is repeated five times.
        if ((UnityEngine.Random.Range(0, 2) == 0)) {
            PlayAnimeAsync(CharaAnime.Angry);
        } else {
            PlayAnimeAsync(CharaAnime.Heartbroken, 5);
        }
    }

    /// <summary>
    /// The middle point is halfway horizontally and jumpHeight above the higher of the two ends;
    /// for example, a jump from y 0 to y 2 with the default 3.4 puts it at y 5.4. The speed sets
    /// the flight duration in _PlayJumpMotion.
    /// </summary>
    protected void PlayJumpMotionAsync(Vector3 toPosition, float moveSpeed = DEFAULT_JUMP_SPEED, float jumpHeight = DEFAULT_JUMP_HEIGHT)
    {
        var fromPosition = GetPosition();
        var middle = (fromPosition + toPosition) * 0.5f;
        middle.y = Mathf.Max(fromPosition.y, toPosition.y) + jumpHeight;

        RunAsyncAndBlockedResume(_PlayJumpMotion(fromPosition, middle, toPosition, moveSpeed));
    }

    /// <summary>
    /// Makes the shadow fully transparent without deactivating it; RestoreShadow undoes this and
    /// also resets its offset.
    /// </summary>
    protected void HideShadow()
    {
        var shadowTransform = animeManager.shadow.transform;
        var sprite = shadowTransform.GetComponent<exSprite>();
        sprite.color = new Color(1f, 1f, 1f, 0f);
    }

    protected void RestoreShadow()
    {
        var shadowTransform = animeManager.shadow.transform;
        var sprite = shadowTransform.GetComponent<exSprite>();
        sprite.color = new Color(1f, 1f, 1f, 1f);
        shadowTransform.localPosition = DEFAULT_SHADOW_LOCALPOSITION;
    }

    /// <summary>
    /// Shadow offset under the character, restored whenever a jump ends or RestoreShadow runs.
    /// </summary>
    public static readonly Vector3 DEFAULT_SHADOW_LOCALPOSITION = new Vector3(0f, -0.25f, 0.01f);

    /// <summary>
    /// Plays Jump1, then moves along a Bezier2 path through the three points with Jump2 looping
    /// while the shadow slides along the ground and fades, then lands with Jump3.
    /// </summary>
    private IEnumerator _PlayJumpMotion(Vector3 fromPosition, Vector3 middlePosition, Vector3 toPosition, float moveSpeed)
    {
        var path = new Bezier2(fromPosition, middlePosition, toPosition);

        PlayAnimeAsync(CharaAnime.Jump1);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Jump2);

        // Duration from path length and speed; for example, a 7.2-unit path at the default speed
        // takes 1 s.
        var time = path.GetLength() / moveSpeed;
        var invTime = 1f / time;
        var t = 0f;

        var shadowTransform = animeManager.shadow.transform;
        var sprite = shadowTransform.GetComponent<exSprite>();
        // Records whether the shadow started active; a shadow that was already inactive before the
        // jump is never switched on by the fade logic.
        var shadowActived = shadowTransform.gameObject.activeSelf;
        var beginShadowActived = shadowActived;

        // The shadow moves in world space from under the start to the same offset under the
        // landing point, keeping it on the ground while the character arcs.
        var beginShadow = character.transform.position + DEFAULT_SHADOW_LOCALPOSITION;
        var endShadow = beginShadow + (toPosition - fromPosition);

        const float shadowFadeTimeRate = 0.2f;

        while (t < time) {
            var currentParam = Mathf.Clamp01(t * invTime);

            var active = false;
            // The shadow fades out over the first 20% of the jump, back in over the last 20%, and
            // is hidden in between. For example, alpha is 0.5 at p = 0.1 and again at p = 0.9, and
            // at p = 0.5 the shadow object is deactivated.
            if (currentParam < shadowFadeTimeRate) {
                active = true;
                sprite.color = new Color(1f, 1f, 1f, 1f-(currentParam / shadowFadeTimeRate));
            } else if (currentParam > 1f-shadowFadeTimeRate) {
                active = true;
                sprite.color = new Color(1f, 1f, 1f, (currentParam-1f+shadowFadeTimeRate) / shadowFadeTimeRate);
            } else {
                active = false;
            }

            // SetActive is called only when the wanted state changes, not every frame.
            if (beginShadowActived && shadowActived != active) {
                shadowActived = active;
                shadowTransform.gameObject.SetActive(active);
            }

            shadowTransform.position = Vector3.Lerp(beginShadow, endShadow, currentParam);

            var charaPosition = path.GetPointAtTime(currentParam);
            SetPosition(charaPosition);

            t += Time.deltaTime;
            yield return null;
        }
        // After landing, the shadow is forced opaque and returned to its default local offset,
        // undoing the world-space positioning.
        sprite.color = new Color(1f, 1f, 1f, 1f);
        shadowTransform.localPosition = DEFAULT_SHADOW_LOCALPOSITION;
        SetPosition(toPosition);

        PlayAnimeAsync(CharaAnime.Jump3);
        yield return null;
    }

    #region なめらか直線移動
    /// <summary>
    /// Moves in exactly time seconds whatever the distance; ShudderRoutine uses it for each shake
    /// step.
    /// </summary>
    public void MoveLinearAsyncWithTime(Vector3 toPosition, float time)
    {
        RunAsyncAndBlockedResume(_MoveLinearAsync(toPosition, time));
    }

    public void MoveLinearAsync(Vector3 toPosition, float speed)
    {
        // Duration from XY distance only, so z differences do not slow the move; for example, 3
        // units at speed 1.5 take 2 s.
        float time = ((Vector2)(GetPosition() - toPosition)).magnitude / speed;
        RunAsyncAndBlockedResume(_MoveLinearAsync(toPosition, time));
    }

    protected IEnumerator _MoveLinearAsync(Vector3 toPosition, float time)
    {
        var t = 0f;
        var invTime = 1f / time;
        var fromPosition = GetPosition();
        // Interpolates from the position at the routine's first step, not at the call, and
        // advances once per frame until time has elapsed.
        while (t < time) {
            SetPosition(Vector3.Lerp(fromPosition, toPosition, Mathf.Clamp01(t*invTime)));
            t += Time.deltaTime;
            yield return null;
        }
    }
    #endregion

    #region なめらか座標回転移動
    public void MoveRotateLinearAsync(Vector3 toPosition, float toRotate, float speed)
    {
        // Same timing as MoveLinearAsync; the rotation is spread over the same duration as the
        // move.
        float time = ((Vector2)(GetPosition() - toPosition)).magnitude / speed;
        RunAsyncAndBlockedResume(_MoveRotateLinearAsync(toPosition, toRotate, time));
    }

    protected IEnumerator _MoveRotateLinearAsync(Vector3 toPosition, float toRotate, float time)
    {
        var t = 0f;
        var invTime = 1f / time;
        var fromPosition = GetPosition();
        var fromRotate = GetRotate();
        while (t < time) {
            var currentParam = Mathf.Clamp01(t*invTime);

            SetPosition(Vector3.Lerp(fromPosition, toPosition, currentParam));
            // LerpAngle takes the short way round, so 350 to 10 turns through 0 rather than back
            // through 180.
            SetRotate(Mathf.LerpAngle(fromRotate, toRotate, currentParam));
            t += Time.deltaTime;
            yield return null;
        }
    }

    #endregion

    #region なめらか移動(帰巣本能付き)
    /// <summary>
    /// なめらか移動(帰巣本能付き)
    /// </summary>
    public void GotoRunningOrWalkNoNormalizeIfAbort(Vector3 p)
    {
        // Walks normally, but runs when the character has been asked to abort.
        if (!RequestingAbort()) {
            GotoWalkLinerNoNormalize(p);
        } else {
            GotoRunningLinerNoNormalize(p);
        }
    }

    /// <summary>
    /// なめらか移動(帰巣本能付き)
    /// </summary>
    public void GotoRunningOrWalkNoNormalizeIfAbort(Vector3[] p)
    {
        // Array form of the same choice; the whole list of points is walked or run.
        if (!RequestingAbort()) {
            GotoWalkLinerNoNormalize(p);
        } else {
            GotoRunningLinerNoNormalize(p);
        }
    }
    #endregion

    #region 脱出

    /// <summary>
    /// 指定地点より離れるように移動してね
    /// </summary>
    /// <param name="escapePoint">逃げ出す座標</param>
    /// <param name="escapeLength">逃走距離</param>
    public void Escape(Vector3 escapePoint, int escapeLength = 3)
    {
        // Escaping is raised before the routine is pushed and lowered in its completion callback;
        // RunningTapReaction reads it to skip the angry reaction.
        character.Escaping = true;
        RunAsyncAndBlockedResume(_EscapeRoutine(escapePoint, escapeLength), null, ()=>{
            // The null check on character covers the case where the character is gone by the time
            // the callback runs.
            if (character!=null) {character.Escaping = false;}
        });
    }

    /// <summary>
    /// 指定地点より離れるように家を探して、なければ逃げる
    /// </summary>
    /// <param name="escapePoint">逃げ出す座標</param>
    /// <param name="escapeLength">逃走距離</param>
    public void BackToHomeOrEscape(Vector3 escapePoint, int escapeLength = 3)
    {
        character.Escaping = true;
        // Only when no abort is pending is a random house tried first: the current state is exited
        // and the character heads to that house's ObjectManager. With an abort pending, or with no
        // house, it escapes instead.
        if (!RequestingAbort()) {
            DecoHouse decopart = DecoHouse.GetRandomDecoHouse();
            if (decopart != null) {
                Exit();
                character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.aa(decopart.GetComponent<ObjectManager>()));
                return;
            }
        }
        Escape(escapePoint, escapeLength);
    }

    /// <summary>
    /// Searches grid cells around the character's nearest cell for a movable one on the far side
    /// from escapePoint and runs there.
    /// </summary>
    IEnumerator _EscapeRoutine(Vector3 escapePoint, int escapeLength)
    {
        var charaPosition = (Vector2)GetPosition();
        var escapePoint2 = (Vector2)escapePoint;
        // Unit direction from the character toward the danger; cells accepted in the first pass
        // must lie roughly opposite it.
        var escapeDeltaPosition = ((Vector2)escapePoint - charaPosition).normalized;

        var mapId = MapController.GetNearMapId(charaPosition);
        var position = MapController.GetCoordinateByMapId(mapId);
        int retry = 0;
        // Two passes. The first accepts only a cell whose direction from the character has a dot
        // product below -0.85 with the danger direction, within about 32 degrees of straight away.
        // The second accepts any movable cell. If both passes fail, the routine ends without
        // moving.
        while (retry < 2) {
            // Tries ring sizes from escapeLength down to max(escapeLength - 2, 1), so farther
            // cells are preferred; the default 3 tries 3, 2 and 1.
            for (int length=escapeLength, last=Mathf.Max(escapeLength-2, 1); length >= last; --length) {
                // For each ring, every offset (x, length - x) with x up to length/2 is rotated
                // four times by 90 degrees. For length 3 this gives (0,3), (-3,0), (0,-3) and
                // (3,0), then (1,2), (-2,1), (-1,-2) and (2,-1).
                for (int x=0; x<=((length)>>1); ++x) {
                    var offset = new Vector2Int(x, length-x);
                    for (var rotate=0; rotate<4; ++rotate) {
                        var p = position + offset;
                        if (MapController.Inside(p)) {
                            var gridPosition = (Vector2)MapController.GetPosition(p);
                            if (IsMovable(gridPosition)) {
                                if (retry!=0 || Vector2.Dot((gridPosition-charaPosition).normalized, escapeDeltaPosition) < -0.85f) {
                                    // Takes the first acceptable cell and hands off to a normal
                                    // grid run; the yield lets that move run before this routine
                                    // ends.
                                    GotoRunning(MapController.GetMapId(p));
                                    yield return null;
                                    yield break;
                                }
                            }
                        }
                        // Rotates the offset by 90 degrees: (x, y) becomes (-y, x).
                        var tmp = offset.x;
                        offset.x = -offset.y;
                        offset.y = tmp;
                    }
                }
            }
            // Waits one frame between the strict pass and the relaxed pass.
            yield return null;
            ++retry;
        }
    }

    /// <summary>
    /// First shows the Surprise animation frames 0 to 2 for 0.16 s each, then shakes around the
    /// starting position.
    /// </summary>
    private IEnumerator ShudderRoutine(float time = 1.6f, float shakeLength = 0.07f, float shakeInterval = 0.08f)
    {
        float t = 0f;
        var current = GetPosition();
        for (int frame=0; frame<3; ++frame) {
            animeManager.SetFrame(CharaAnime.Surprise, frame);
            WaitForSecond(0.16f);
            yield return null;
        }

        float rad = 0;
        while (t < time) {
            // Each step turns the angle by 0.85 to 1.15 half-turns, so consecutive shake points
            // land roughly on opposite sides of the start.
            rad += Random.Range(0.85f, 1.15f) * Mathf.PI;
            // Every shake point is shakeLength from the original position, not from the previous
            // point, so the character does not drift.
            var to = current + new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0f) * shakeLength;
            MoveLinearAsyncWithTime(to, shakeInterval);
            yield return null;

            // Time advances by shakeInterval per step rather than by frame time, so the defaults
            // give about 1.6 / 0.08 = 20 shake steps.
            t += shakeInterval;
        }
    }

    public void Shudder(float time = 1.6f, float shakeLength = 0.07f, float shakeInterval = 0.08f)
    {
        // The shadow offset is saved, moved to a fixed position for the shudder, and restored from
        // the saved value in the completion callback.
        var shaodowPosition = animeManager.shadow.transform.localPosition;
        animeManager.shadow.transform.localPosition = new Vector3(0f, -0.16f, 0.01f);
        RunAsyncAndBlockedResume(ShudderRoutine(time, shakeLength, shakeInterval), null, ()=>{
            animeManager.shadow.transform.localPosition = shaodowPosition;
        });
    }
    #endregion

    #region Async Animation
    /// <summary>
    /// Jumps onto something that may move: toOffset is relative to getBasePosition(), which is
    /// sampled again every frame.
    /// </summary>
    protected void PlayJumpMotionToDynamicObjectAsync(GetBasePositionDelegate getBasePosition, Vector3 toOffset, float moveSpeed = DEFAULT_JUMP_SPEED, float jumpHeight = DEFAULT_JUMP_HEIGHT)
    {
        RunAsyncAndBlockedResume(PlayJumpMotionToDynamicObject(getBasePosition, toOffset, moveSpeed, jumpHeight));
    }

    IEnumerator PlayJumpMotionToDynamicObject(GetBasePositionDelegate getBasePosition, Vector3 toPosition, float moveSpeed, float jumpHeight)
    {
        PlayAnimeAsync(CharaAnime.Jump1);
        yield return null;

        // The path is built in coordinates relative to the base as it was after Jump1, so any base
        // movement during the flight carries the whole arc along.
        var basePosition = getBasePosition();
        var fromPosition = GetPosition() - basePosition;
        var middle = (fromPosition + toPosition) * 0.5f;
        middle.y = Mathf.Max(fromPosition.y, toPosition.y) + jumpHeight;
        var path = new Bezier2(fromPosition, middle, toPosition);

        animeManager.PlayLoop(CharaAnime.Jump2);

        var time = path.GetLength() / moveSpeed;
        var invTime = 1f / time;
        var t = 0f;

        var shadowTransform = animeManager.shadow.transform;
        var sprite = shadowTransform.GetComponent<exSprite>();
        var shadowActived = shadowTransform.gameObject.activeSelf;
        var beginShadowActived = shadowActived;

        // The shadow endpoints are also relative to the base, one default shadow offset below each
        // end of the path.
        var beginShadow = fromPosition + DEFAULT_SHADOW_LOCALPOSITION;
        var endShadow = toPosition + DEFAULT_SHADOW_LOCALPOSITION;

        const float shadowFadeTimeRate = 0.2f;

        while (t < time) {
            var currentParam = Mathf.Clamp01(t * invTime);

            var active = false;
            if (currentParam < shadowFadeTimeRate) {
                active = true;
                sprite.color = new Color(1f, 1f, 1f, 1f-(currentParam / shadowFadeTimeRate));
            } else if (currentParam > 1f-shadowFadeTimeRate) {
                active = true;
                sprite.color = new Color(1f, 1f, 1f, (currentParam-1f+shadowFadeTimeRate) / shadowFadeTimeRate);
            } else {
                active = false;
            }

            if (beginShadowActived && shadowActived != active) {
                shadowActived = active;
                shadowTransform.gameObject.SetActive(active);
            }

            basePosition = getBasePosition();
            var charaPosition = basePosition + path.GetPointAtTime(currentParam);
            // The shadow's local position is its base-relative ground point minus the character's
            // base-relative offset, which keeps it on the ground line while the character arcs
            // above it.
            shadowTransform.localPosition = Vector3.Lerp(beginShadow, endShadow, currentParam) - (charaPosition - basePosition);
            SetPosition(charaPosition);

            t += Time.deltaTime;
            yield return null;
        }
        sprite.color = new Color(1f, 1f, 1f, 1f);
        shadowTransform.localPosition = DEFAULT_SHADOW_LOCALPOSITION;
        SetPosition(basePosition + toPosition);

        // The landing animation plays while the character stays pinned to base plus toPosition; a
        // time of -1 means the animation's own length.
        PlayAnimeAndMoveAsync(CharaAnime.Jump3, getBasePosition, toPosition, -1f);
        yield return null;

    }

    /// <summary>
    /// Pushes a timed idle that loops Wait and turns the character at random intervals of turnTime.
    /// </summary>
    protected void LookAround(float time, bool enableFrontBack = true, float turnTime = 0.5f)
    {
        RunAsyncAndBlockedResume(_LookAround(time, enableFrontBack, turnTime));
    }

    IEnumerator _LookAround(float time, bool enableFrontBack, float turnTime)
    {
        animeManager.PlayLoop(CharaAnime.Wait);

        if (!enableFrontBack) {
            character.SetFront();
        }

        float action = 0f;
        // Ends when time runs out or an abort is requested.
        while (time > 0f && !RequestingAbort()) {
            // Every turnTime seconds the facing is rerolled: left or right at 50/50 and, when
            // enabled, front or back too. Subtracting turnTime instead of zeroing keeps the rhythm
            // even when a frame overshoots.
            if (action > turnTime) {
                character.SetLeftOrRight(0==Random.Range(0, 2));
                if (enableFrontBack) {
                    character.SetFrontOrBack(0==Random.Range(0, 2));
                }
                action -= turnTime;
            }
            var dt = Time.deltaTime;
            time -= dt;
            action += dt;
            yield return null;
        }
    }

    /// <summary>
    /// ジャンプ移動
    /// zで高さを調整
    /// </summary>
    /// <param name="toPosition">移動目標座標</param>
    /// <param name="moveSpeed">移動速度</param>
    /// <param name="jumpHeight">ジャンプ最高地点</param>
    protected void PlayJumpMotionToGroundAsync(Vector3 toPosition, GetBasePositionDelegate getBasePosition, Vector3 fromOffset, float moveSpeed = DEFAULT_JUMP_SPEED, float jumpHeight = DEFAULT_JUMP_HEIGHT)
    {
        // The fixed target is wrapped in a lambda so both overloads share the getter-based
        // routine.
        RunAsyncAndBlockedResume(PlayJumpMotionToGround(()=>toPosition, getBasePosition, fromOffset, moveSpeed, jumpHeight));
    }

    /// <summary>
    /// ジャンプ移動
    /// zで高さを調整
    /// </summary>
    /// <param name="toPosition">移動目標座標</param>
    /// <param name="moveSpeed">移動速度</param>
    /// <param name="jumpHeight">ジャンプ最高地点</param>
    protected void PlayJumpMotionToGroundAsync(GetBasePositionDelegate toPositionGetter, GetBasePositionDelegate getBasePosition, Vector3 fromOffset, float moveSpeed = DEFAULT_JUMP_SPEED, float jumpHeight = DEFAULT_JUMP_HEIGHT)
    {
        RunAsyncAndBlockedResume(PlayJumpMotionToGround(toPositionGetter, getBasePosition, fromOffset, moveSpeed, jumpHeight));
    }

    IEnumerator PlayJumpMotionToGround(GetBasePositionDelegate toPositionGetter, GetBasePositionDelegate getBasePosition, Vector3 fromOffset, float moveSpeed, float jumpHeight)
    {
        // Jump1 plays while the character is moved to base plus fromOffset, so the take-off starts
        // from the object's current position.
        PlayAnimeAndMoveAsync(CharaAnime.Jump1, getBasePosition, fromOffset, -1f);
        yield return null;

        // Both ends are sampled once after the take-off animation; unlike the jump onto a moving
        // object, the flight itself does not follow the base.
        var basePosition = getBasePosition() + fromOffset;
        var toPosition = toPositionGetter();
        var fromPosition = basePosition;
        var middle = (fromPosition + toPosition) * 0.5f;
        middle.y = Mathf.Max(fromPosition.y, toPosition.y) + jumpHeight;
        var path = new Bezier2(fromPosition, middle, toPosition);

        animeManager.PlayLoop(CharaAnime.Jump2);

        var time = path.GetLength() / moveSpeed;
        var invTime = 1f / time;
        var t = 0f;

        var shadowTransform = animeManager.shadow.transform;
        var sprite = shadowTransform.GetComponent<exSprite>();
        var shadowActived = shadowTransform.gameObject.activeSelf;
        var beginShadowActived = shadowActived;

        var beginShadow = fromPosition + DEFAULT_SHADOW_LOCALPOSITION;
        var endShadow = toPosition + DEFAULT_SHADOW_LOCALPOSITION;

        const float shadowFadeTimeRate = 0.2f;

        while (t < time) {
            var currentParam = Mathf.Clamp01(t * invTime);

            var active = false;
            if (currentParam < shadowFadeTimeRate) {
                active = true;
                sprite.color = new Color(1f, 1f, 1f, 1f-(currentParam / shadowFadeTimeRate));
            } else if (currentParam > 1f-shadowFadeTimeRate) {
                active = true;
                sprite.color = new Color(1f, 1f, 1f, (currentParam-1f+shadowFadeTimeRate) / shadowFadeTimeRate);
            } else {
                active = false;
            }

            if (beginShadowActived && shadowActived != active) {
                shadowActived = active;
                shadowTransform.gameObject.SetActive(active);
            }

            var charaPosition = path.GetPointAtTime(currentParam);
            // The shadow endpoints are in the same space as the character position; subtracting
            // that position yields the shadow's offset local to the character.
            shadowTransform.localPosition = Vector3.Lerp(beginShadow, endShadow, currentParam) - charaPosition;
            SetPosition(charaPosition);

            t += Time.deltaTime;
            yield return null;
        }
        sprite.color = new Color(1f, 1f, 1f, 1f);
        shadowTransform.localPosition = DEFAULT_SHADOW_LOCALPOSITION;
        SetPosition(toPosition);

        PlayAnimeAsync(CharaAnime.Jump3);
        yield return null;
    }

    /// <summary>
    /// ジャンプ移動
    /// </summary>
    protected void Jump(Vector3 target, float height, bool tumble = true, bool normalizePosition = true)
    {
        // tapJumping is reset for this jump. JumpTap, installed as an immediate tap reaction, sets
        // it when the player taps mid-jump, which forces the tumble branch on landing.
        tapJumping = false;
        RunAsyncAndBlockedResume(_Jump(target, height, tumble, normalizePosition), Character.ROUTINE_TRAITS.AllState, TapReactionContext.CreateImmediate(JumpTap));
    }

    /// <summary>
    /// Defaults for the Bezier2 jump helpers: speed in units per second along the path, and height
    /// added above the higher end.
    /// </summary>
    public const float DEFAULT_JUMP_SPEED  = 7.2f;
    public const float DEFAULT_JUMP_HEIGHT = 3.4f;

    private bool tapJumping;

    protected void Jump(Vector3 target)
    {
        // Uses the character's own JumpHeight, raised by 1.5 when the midpoint is flanked on both
        // sides by high fences.
        var height = character.JumpHeight;

        var fromPosition = GetPosition();
        var toPosition = target;
        var direction = (toPosition - fromPosition).normalized;
        var middle = (fromPosition + toPosition) * 0.5f;

        // Rotates the unit direction by 90 degrees into a sideways vector; the grids one unit
        // either side of the midpoint are then checked.
        var swap = direction.x;
        direction.x = -direction.y;
        direction.y = swap;

        if (MapController.IsHighFenceObject(MapController.GetGrid(middle + direction)) &&
            MapController.IsHighFenceObject(MapController.GetGrid(middle - direction))) {
            height   += 1.5f;
        }

        Jump(target, height);
    }

    void JumpTap()
    {
        tapJumping = true;
    }

    /// <summary>
    /// Jumps along a Bezier2 arc raised by height along Character.JumpVector, gliding the shadow
    /// underneath, then lands with Jump3 or tumbles.
    /// </summary>
    IEnumerator _Jump(Vector3 target, float height, bool tumble = true, bool normalizePosition = true)
    {
        var charaTransform = character.transform;
        if (normalizePosition) {target = NormalizePosition(target);}
        var fromPosition = charaTransform.localPosition;
        var direction = character.GetDirectionByVector(target - fromPosition);
        // The shadow is found by child name; its world start and end points differ by the whole
        // jump offset, so it glides along the ground.
        var shadow = character.transform.FindChild("Shadow");
        var shadowLocalPosition = shadow.localPosition;
        var shadowBeginPositon = character.transform.position + shadowLocalPosition;
        var shadowEndPosition = character.transform.position + (target - fromPosition) + shadow.localPosition;

        var bezier = new Bezier2(fromPosition, (fromPosition + target) * 0.5f + Character.JumpVector * height, target);

        character.Direction = direction;
        PlayAnimeAsync(CharaAnime.Jump1, true);
        yield return null;

        character.Direction = direction;
        animeManager.Play(CharaAnime.Jump2);

        var speed = 9.748491f;

        // Flight time comes from path length at a fixed speed, independent of the character's run
        // or walk speed.
        var time = bezier.GetLength() / speed;

        // The loop runs while t <= time; the position is snapped to the target afterwards.
        for (var t=0f; t <= time; t += Time.deltaTime) {
            var r = Mathf.Clamp01(t / time);
            charaTransform.localPosition = bezier.GetPointAtTime(r);

            shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, r);

            yield return null;
        }

        shadow.localPosition = shadowLocalPosition;
        charaTransform.localPosition = target;
        // A landing tumble needs both the tumble argument and a roll under TumbleAfterJump; a tap
        // during the flight forces the tumble branch regardless.
        tumble &= UnityEngine.Random.Range(0, 100) < Param.TumbleAfterJump;

        character.Direction = direction;
        if (!tumble && !tapJumping) {
            PlayAnimeAsync(CharaAnime.Jump3, true);
            yield return null;
        } else {
            PlayAnimeAsync(CharaAnime.Tumble, true);
            yield return null;

            // Only a tap-caused tumble can turn into anger, by a roll under AngryAfterTapTumble.
            if (tapJumping && UnityEngine.Random.Range(0, 100) < Param.AngryAfterTapTumble) {
                PlayAnimeAsync(CharaAnime.Angry);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Looks for the nearest cell the character can stand on, ring by ring around its nearest grid,
    /// and jumps there. Returns false if none of the 25 candidates qualifies.
    /// </summary>
    protected bool JumpToSpace()
    {
        var mapGrid = MapController.m_MapGrid;
        var currentPosition = GetPosition();
        var currentMapId = MapController.Position2NearMapId(currentPosition);
        var basePosition = MapController.GetCoordinateByMapId(currentMapId);
        // groupCount splits moveProposed into rings: the centre and its 8 neighbours, the 4 cells
        // two steps straight out, the 8 cells a knight's move away, and the 4 cells two steps
        // diagonally. The first ring with any candidate is used, and within it the candidate
        // nearest by squared distance.
        for (int l=0, i=0; l<groupCount.Length; ++l) {
            var distance = float.MaxValue;
            var position = currentPosition;
            for (int j=0; j<groupCount[l]; ++j) {
                // i advances before the Inside check, so a skipped candidate still keeps i aligned
                // with the next group.
                var p = basePosition + moveProposed[i++];
                if (!MapController.Inside(p)) {continue;}
                // A candidate qualifies if any two consecutive cells among p and the cells at
                // (0,-1), (-1,-1) and (-1,0) from it, with wrap-around, together let the character
                // through.
                for (int k=0; k<adjustGrids.Length; ++k) {
                    var g1 = MapController.GetGrid(p + adjustGrids[k]);
                    var g2 = MapController.GetGrid(p + adjustGrids[(k+1) % adjustGrids.Length]);
                    bool c1, c2;
                    if (!MapController.IsThroughObject(g1, g2, out c1, out c2)) {continue;}

                    var tp = GetPositionByMapId(MapController.GetMapId(p));
                    var d = (currentPosition - tp).sqrMagnitude;
                    if (distance > d) {
                        distance = d;
                        position = tp;
                    }
                }
            }

            if (distance == float.MaxValue) {continue;}

            Jump(position);
            // The move is marked reset so any linear move still running stops at its next check.
            ResetMove();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Candidate offsets in the order JumpToSpace visits them, grouped by groupCount.
    /// </summary>
    private static readonly Vector2Int[] moveProposed = new Vector2Int[] {
        /*  0 */ new Vector2Int( 0, 0),
        /*  1 */ new Vector2Int( 1, 0),
        /*  2 */ new Vector2Int( 0, 1),
        /*  3 */ new Vector2Int(-1, 0),
        /*  4 */ new Vector2Int( 0,-1),
        /*  5 */ new Vector2Int( 1, 1),
        /*  6 */ new Vector2Int( 1,-1),
        /*  7 */ new Vector2Int(-1,-1),
        /*  8 */ new Vector2Int(-1, 1),
        /*  9 */ new Vector2Int(-2, 0),
        /* 10 */ new Vector2Int( 2, 0),
        /* 11 */ new Vector2Int( 0, 2),
        /* 12 */ new Vector2Int( 0,-2),
        /* 13 */ new Vector2Int(-2, 1),
        /* 14 */ new Vector2Int( 2,-1),
        /* 15 */ new Vector2Int( 1, 2),
        /* 16 */ new Vector2Int(-1,-2),
        /* 17 */ new Vector2Int(-2,-1),
        /* 18 */ new Vector2Int( 2, 1),
        /* 19 */ new Vector2Int(-1, 2),
        /* 20 */ new Vector2Int( 1,-2),
        /* 21 */ new Vector2Int(-2,-2),
        /* 22 */ new Vector2Int( 2,-2),
        /* 23 */ new Vector2Int(-2, 2),
        /* 24 */ new Vector2Int( 2, 2)
    };

    private static readonly int[] groupCount = new int[] {9, 4, 8, 4};

    /// <summary>
    /// The four cells around a grid corner, listed in order around it so consecutive entries are
    /// adjacent.
    /// </summary>
    private static readonly Vector2Int[] adjustGrids = new Vector2Int[]{
        new Vector2Int(0,  0),
        new Vector2Int(0, -1),
        new Vector2Int(-1,-1),
        new Vector2Int(-1, 0)
    };
    #endregion

    #region 通常の移動
    /// <summary>
    /// グリッドを指定して移動開始
    /// タップリアクションは走り
    /// </summary>
    /// <param name="grid">移動目標グリッド番号</param>
    protected void GotoRunning(int grid, bool disableTapReaction = false)
    {
        // _ResetMoveState runs first, so flags left from an earlier move (reset, continue,
        // last-linear) cannot end or restart the new one.
        _ResetMoveState();

        // A running move gets the stumble reaction on tap unless it is disabled.
        RunAsyncAndBlockedResume(_Goto(grid, character.RunningSpeed, false), _GetRunningTapReaction(disableTapReaction));
    }

    protected void GotoRunningWithWarpOnInvisible(int grid, bool disableTapReaction = false)
    {
        _ResetMoveState();

        // Same route, but segments may speed up while the character is off screen.
        RunAsyncAndBlockedResume(_Goto(grid, character.RunningSpeed, true), _GetRunningTapReaction(disableTapReaction));
    }

    /// <summary>
    /// グリッドを指定して移動開始
    /// </summary>
    /// <param name="grid">移動目標グリッド番号</param>
    protected void GotoWalk(int grid, TapReactionContext tapReaction = null)
    {
        _ResetMoveState();

        RunAsyncAndBlockedResume(_Goto(grid, character.WalkSpeed, false), tapReaction);
    }
    /// <summary>
    /// 動的な対象への移動開始
    /// 歩き
    /// </summary>
    /// <param name="obj">移動目標オブジェクト</param>
    /// <param name="offsets">移動目標からの移動可能オフセット</param>
    /// <param name="tapReaction">タップ時のリアクション</param>
    protected void GotoWalk(ObjectManager obj, Vector2Int[] offsets, TapReactionContext tapReaction = null)
    {
        _ResetMoveState();

        // Grid-based approach to an object; the caller's offsets array is flipped in place when
        // the object turns.
        RunAsyncAndBlockedResume(_GotoObject(obj, offsets, character.WalkSpeed), tapReaction);
    }
    #endregion

    #region なめらか移動
    protected void GotoWalkLiner(Vector3 target, TapReactionContext tapReaction = null)
    {
        _ResetMoveState();

        RunAsyncAndBlockedResume(_MoveLiner(target, character.WalkSpeed), tapReaction);
    }

    protected void GotoRunningLiner(Vector3 target, bool disableTapReaction = false, bool normalizePosition = true)
    {
        _ResetMoveState();

        RunAsyncAndBlockedResume(_MoveLiner(target, character.RunningSpeed, normalizePosition), _GetRunningTapReaction(disableTapReaction));
    }

    protected void GotoWalkLiner(Vector3[] targets, TapReactionContext tapReaction = null)
    {
        _ResetMoveState();

        RunAsyncAndBlockedResume(_MoveLiner(targets, character.WalkSpeed), tapReaction);
    }

    protected void GotoRunningLiner(Vector3[] targets, bool disableTapReaction = false, bool normalizePosition = true)
    {
        _ResetMoveState();

        RunAsyncAndBlockedResume(_MoveLiner(targets, character.RunningSpeed, normalizePosition), _GetRunningTapReaction(disableTapReaction));
    }

    protected void GotoWalkLinerNoNormalize(Vector3 target, TapReactionContext tapReaction = null, float speedCoff = 1f)
    {
        _ResetMoveState();

        RunAsyncAndBlockedResume(_MoveLiner(target, character.WalkSpeed * speedCoff, false), tapReaction);
    }

    protected void GotoWalkLinerNoNormalize(Vector3[] targets, TapReactionContext tapReaction = null)
    {
        _ResetMoveState();

        RunAsyncAndBlockedResume(_MoveLiner(targets, character.WalkSpeed, false), tapReaction);
    }

    protected void GotoRunningLinerNoNormalize(Vector3 target, bool disableTapReaction = false, float speedCoff = 1f)
    {
        _ResetMoveState();

        RunAsyncAndBlockedResume(_MoveLiner(target, character.RunningSpeed * speedCoff, false), _GetRunningTapReaction(disableTapReaction));
    }

    protected void GotoRunningLinerNoNormalize(Vector3[] targets, bool disableTapReaction = false)
    {
        _ResetMoveState();

        RunAsyncAndBlockedResume(_MoveLiner(targets, character.RunningSpeed, false), _GetRunningTapReaction(disableTapReaction));
    }

    protected void GotoTumbleLiner(Vector3 target, bool normalizePosition = true)
    {
        // Wraps the single target in an array for the shared routine.
        GotoTumbleLiner(new Vector3[1]{target}, normalizePosition);
    }

    protected void GotoTumbleLiner(Vector3[] target, bool normalizePosition = true)
    {
        _ResetMoveState();

        // Uses the stumbling slide for every target instead of a normal run.
        RunAsyncAndBlockedResume(_MoveLinerZusaa(target, character.RunningSpeed, normalizePosition));
    }

    protected void GotoWalkReflectionLiner(Vector3 target, bool front = false, bool normalizePosition = true)
    {
        GoToWalkReflectionLiner(new Vector3[1]{target}, front, normalizePosition);
    }

    protected void GoToWalkReflectionLiner(Vector3[] target, bool front = false, bool normalizePosition = true)
    {
        _ResetMoveState();

        // Walk speed with the RunningReflection animations; warp on invisible is never enabled
        // here.
        RunAsyncAndBlockedResume(_MoveLinerWithReflection(target, character.WalkSpeed, front, normalizePosition));
    }
    #endregion
    #region 通常の移動
    protected void GotoRunning(ObjectManager obj, Vector2Int[] offsets, bool disableTapReaction = false)
    {
        _ResetMoveState();

        RunAsyncAndBlockedResume(_GotoObject(obj, offsets, character.RunningSpeed), _GetRunningTapReaction(disableTapReaction));
    }

    protected void GotoRunning(ObjectManager obj, Vector3 offset, bool disableTapReaction = false)
    {
        _ResetMoveState();

        RunAsyncAndBlockedResume(_GotoObject(obj, new Vector3[]{offset}, character.RunningSpeed), _GetRunningTapReaction(disableTapReaction));
    }

    protected void GotoRunning(ObjectManager obj, Vector3[] offsets, bool disableTapReaction = false)
    {
        _ResetMoveState();

        RunAsyncAndBlockedResume(_GotoObject(obj, offsets, character.RunningSpeed), _GetRunningTapReaction(disableTapReaction));
    }

    protected void GotoWalk(ObjectManager obj, Vector3[] offsets, TapReactionContext tapReaction = null)
    {
        _ResetMoveState();

        RunAsyncAndBlockedResume(_GotoObject(obj, offsets, character.WalkSpeed), tapReaction);
    }
    #endregion

    /// <summary>
    /// Returns null when disabled, so no tap reaction is passed to PushRoutine.
    /// </summary>
    private TapReactionContext _GetRunningTapReaction(bool disable)
    {
        return disable? null: TapReactionContext.CreateRoutine(RunningTapReaction);
    }

    IEnumerator _Goto(int targetGrid, float speed, bool warpOnInvisible = false)
    {
        // Already in the target grid: the character just slides to that grid's exact position and
        // the path search is skipped.
        int currentGrid = MapController.Position2NearMapId(GetPosition());
        if (targetGrid == currentGrid) {
            var toPosition = GetPositionByMapId(targetGrid);
            if (toPosition != GetPosition()) {
                RunAsyncAndBlockedResume(_MoveLiner(toPosition, speed));
                yield return null;
            }
            yield break;
        }

        // Fills paths with the A* route in travel order.
        CalculatePath(currentGrid, targetGrid);
        CharaAnime anim = _GetMoveAnime(speed);

        // currentGrid tracks the grid reached by the last segment; each segment may skip several
        // waypoints when the straight line is clear.
        while (currentGrid != targetGrid) {
            animeManager.PlayLoop(anim);

            Vector3 targetPosition;
            var next = _GetNextMovePosition(out targetPosition);
            // Slope steps use the dedicated slope routine; other steps move linearly or jump,
            // depending on the waypoint's flag.
            if (!next.slope) {
                _Move(targetPosition, speed, next.jump, warpOnInvisible);
                yield return null;
            } else {
                _MoveSlope(targetPosition);
                yield return null;
            }
            currentGrid = next.grid;
        }
    }

    #region なめらか直線移動
    /// <summary>
    /// Position-based approach to an object. It picks the in-map offset point nearest the
    /// character, paths there, and replans whenever the object moves. Offsets are negated on x in
    /// the caller's array whenever the object has turned.
    /// </summary>
    IEnumerator _GotoObject(ObjectManager obj, Vector3[] offsets, float speed)
    {
        ResetObjectMoved();

        // A present but not-ready object ends the approach at once; a null object skips the loop
        // entirely.
        if (obj!=null && !obj.IsReady()) {
            yield break;
        }

        while (obj!=null) {
            var currentPosition = GetPosition();

            if (IsTurn()) {
                for (int i=0; i<offsets.Length; ++i) {
                    offsets[i].x = -offsets[i].x;
                }
            }

            var objPosition = obj.transform.localPosition;

            var lastTargetPosition = currentPosition;
            float nearDistance = float.MaxValue;
            foreach (var off in offsets) {
                var p = off + objPosition;
                // Offset points outside the map are ignored; if none is inside, the target becomes
                // the current position with z normalized.
                if (!MapController.Inside((Vector2)p)) {continue;}

                float distance = (currentPosition - p).sqrMagnitude;
                if (nearDistance <= distance) {continue;}

                nearDistance = distance;
                lastTargetPosition = p;
            }

            lastTargetPosition = NormalizePosition(lastTargetPosition);

            int currentGrid = MapController.Position2NearMapId(currentPosition);
            int lastTargetGrid = MapController.Position2NearMapId(lastTargetPosition);
            CalculatePath(currentGrid, lastTargetGrid);
            var anim = _GetMoveAnime(speed);

            ResetObjectMoved();
            while (GetPosition()!=lastTargetPosition && !IsObjectMoved()) {
                if (IsObjectDestroyed() || IsResetMoved()) {yield break;}
                animeManager.PlayLoop(anim);

                currentPosition = GetPosition();
                Vector3 targetPosition;
                int nextGrid;
                bool jump;
                bool slope;
                // When no waypoints remain or the straight line to the final point is clear, the
                // path is discarded and the character heads straight there, marking
                // MoveOnLastLinear.
                if (PathEmpty() || IsLinearMovable(currentPosition, lastTargetPosition)) {
                    PathClear();
                    targetPosition = lastTargetPosition;
                    nextGrid = lastTargetGrid;
                    jump = false;
                    slope = false;
                    MoveOnLastLinear = true;
                } else {
                    var path = _GetNextMovePosition(out targetPosition);
                    nextGrid = path.grid;
                    jump     = path.jump;
                    slope    = path.slope;
                }

                if (!slope) {
                    _Move(targetPosition, speed, jump, false);
                    yield return null;
                } else {
                    _MoveSlope(targetPosition);
                    yield return null;
                }
                currentGrid = nextGrid;
            }

            // The approach finishes only when the final point was reached without the object
            // moving; otherwise the outer loop recomputes the target.
            if (GetPosition()==lastTargetPosition && !IsObjectMoved()) {
                yield break;
            }
        }
    }

    /// <summary>
    /// Jump waypoints use Jump(position), which picks its own height; others use a normalized
    /// linear move.
    /// </summary>
    void _Move(Vector3 position, float speed, bool jump, bool warpOnInvisible_)
    {
        if (!jump) {
            RunAsyncAndBlockedResume(_MoveLiner(position, speed, true, warpOnInvisible_));
        } else {
            Jump(position);
        }
    }
    #endregion

    /// <summary>
    /// True while the current segment heads to the final destination; set by both object approaches
    /// and cleared by _ResetMoveState.
    /// </summary>
    protected bool MoveOnLastLinear     {get; private set;}

    /// <summary>
    /// Runs at the start of every Goto helper; clearing resetMoved here means a ResetMove issued
    /// before the new move is forgotten.
    /// </summary>
    private void _ResetMoveState()
    {
        MoveOnLastLinear = false;
        inMoveLinear = false;
        resetMoved = false;
        continueMoved = false;
    }

    #region 動的な到着目的への若干の回避ができる移動
    /// <summary>
    /// Grid-based approach. It picks the offset cell nearest by Chebyshev distance from the
    /// object's map cell, follows the A* route, and replans when the object moves.
    /// </summary>
    IEnumerator _GotoObject(ObjectManager obj, Vector2Int[] offsets, float speed)
    {
        ResetObjectMoved();

        while (obj != null) {
            if (IsTurn()) {
                for (int i=0; i<offsets.Length; ++i) {
                    offsets[i].x = -offsets[i].x;
                }
            }

            int currentGrid = MapController.Position2NearMapId(GetPosition());
            var basePosition = MapController.GetCoordinateByMapId(obj.m_MapId);
            var currentPosition = MapController.GetCoordinateByMapId(currentGrid);
            var position = currentPosition;
            int nearDistance = int.MaxValue;
            foreach (var offset in offsets) {
                var p = basePosition + offset;
                if (!MapController.Inside(p)) {continue;}

                var d = p - currentPosition;
                // Chebyshev distance: from (1,2) to (3,5) the difference (2,3) gives 3. Ties keep
                // the earlier offset, because only a strictly smaller distance replaces it.
                int distance = Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y));
                if (nearDistance <= distance) {continue;}

                nearDistance = distance;
                position = p;
            }

            // No offset cell is inside the map: the character waits a frame in the Wait animation
            // and tries again, for as long as obj is not null.
            if (nearDistance == int.MaxValue) {
                animeManager.PlayLoop(CharaAnime.Wait);
                yield return null;
                continue;
            }

            int targetGrid = MapController.GetMapId(position);
            var lastPosition = GetPositionByMapId(targetGrid);
            // The character is already standing on the target cell's position, so there is nothing
            // to do.
            if (GetPosition()==lastPosition) {
                yield break;
            }

            CalculatePath(currentGrid, targetGrid);
            var anim = _GetMoveAnime(speed);

            ResetObjectMoved();
            while (!IsObjectMoved()) {
                if (IsObjectDestroyed() || IsResetMoved()) {yield break;}
                animeManager.PlayLoop(anim);

                Vector3 nextPosition;
                var next = _GetNextMovePosition(out nextPosition);
                MoveOnLastLinear = (next.grid == targetGrid);
                if (!next.slope) {
                    _Move(nextPosition, speed, next.jump, false);
                    yield return null;
                } else {
                    _MoveSlope(nextPosition);
                    yield return null;
                }

                // Reaching the target position ends the approach; an object move instead leaves
                // the inner loop and replans.
                if (GetPosition()==lastPosition) {
                    yield break;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// MAXの速度の何％かでアニメーションを変更する
    /// </summary>
    private CharaAnime _GetMoveAnime(float speed)
    {
        // Chooses Run when speed exceeds the midpoint of walk and run speeds. With walk 1 and run
        // 3 the cut-off is 2, so 2.5 runs and exactly 2 walks.
        return speed > (character.WalkSpeed + character.RunningSpeed) * 0.5f ? CharaAnime.Run : CharaAnime.Walk;
    }

    #region なめらかに直線で移動する
    IEnumerator _MoveLiner(Vector3 target, float speed, bool normalizePosition = true, bool warpOnInvisible = false)
    {
        return _MoveLiner(new Vector3[]{target}, speed, normalizePosition, warpOnInvisible);
    }

    protected bool IsResetMoved()
    {
        return resetMoved;
    }

    /// <summary>
    /// Sets a flag that the linear and object moves check every frame; they end at the next check.
    /// </summary>
    protected void ResetMove()
    {
        resetMoved = true;
    }

    /// <summary>
    /// Makes _MoveLiner recompute its current segment from where the character now stands, keeping
    /// the same target.
    /// </summary>
    protected void SetContinueMoved()
    {
        continueMoved = true;
    }

    bool   resetMoved;
    bool   continueMoved;
    bool   inMoveLinear;
    /// <summary>
    /// Segment endpoints, progress, speed and XY length of the current linear move;
    /// RunningTapReaction reads them to size its slide.
    /// </summary>
    Vector3 moveLinearToPosition;
    Vector3 moveLinearFromPosition;
    float  moveLinearParsent;
    float  moveLinearSpeed;
    float  moveLinearLength;

    /// <summary>
    /// Moves through targets one by one in straight lines at speed, writing the transform each
    /// frame and recording segment data in the moveLinear fields for tap reactions.
    /// </summary>
    IEnumerator _MoveLiner(Vector3[] targets, float speed, bool normalizePosition = true, bool warpOnInvisible = false)
    {
        // Clears any stale continue or reset request before the first segment.
        continueMoved = false;

        resetMoved = false;
        var charaTransform = character.transform;

        inMoveLinear = true;
        moveLinearParsent = 0f;
        moveLinearSpeed = speed;

        Renderer renderer = null;
        Camera   camera   = null;
        // Warping needs the renderer and the game camera; without warpOnInvisible both stay null
        // and the visibility check is skipped.
        if (warpOnInvisible) {
            renderer = character.renderer;
            camera   = GameCamera.Get();
        }

        for (int targetIndex=0; targetIndex<targets.Length;) {
            var target = targets[targetIndex];
            if (normalizePosition) {target = NormalizePosition(target);}

            while (true) {
                var fromPosition = charaTransform.localPosition;
                moveLinearFromPosition = fromPosition;
                var move = target - fromPosition;
                var direction = character.GetDirectionByVector(move);
                // Segment length uses XY only, so the z set by normalization does not count.
                moveLinearLength = ((Vector2)move).magnitude;
                bool restart = false;
                // Segments of 0.0001 or less are not animated; the character is snapped to the
                // target.
                if (moveLinearLength > 0.0001f) {
                    moveLinearToPosition = target;
                    var time = moveLinearLength / speed;
                    var rtime = 1f / time;

                    float t = 0f;
                    var anim = _GetMoveAnime(speed);
                    while (true) {
                        // Checked every frame: a moved target object, a ResetMove or a destroyed
                        // target ends the whole routine without reaching the target.
                        if (IsObjectMoved() || IsResetMoved() || IsObjectDestroyed()) {
                            yield break;
                        }
                        // Continue request: leave the segment and rebuild it from the current
                        // position, keeping the same target index.
                        if (continueMoved) {
                            continueMoved = false;
                            restart = true;
                            break;
                        }
                        float dt = Time.deltaTime;
                        // Off screen, time runs 32 times faster. dt is then halved up to four
                        // times while the resulting point would still be inside the viewport (0..1
                        // on both axes), so the factor can fall back to 16, 8, 4 or 2.
                        if (renderer!=null && !renderer.isVisible) {
                            dt *= WARP_SPEED_MULTIPLIER_ON_INVISIBLE;

                            int retry=0;
                            while (retry<4) {
                                var next = Vector3.Lerp(fromPosition, target, Mathf.Clamp01((t+dt)*rtime));
                                var pos = camera.WorldToViewportPoint(next);
                                var x = pos.x;
                                var y = pos.y;
                                if (x<0 || 1<x || y<0 || 1<y)
                                {
                                    break;
                                }
                                dt *= 0.5f;

                                ++retry;
                            }
                        }

                        t += dt;
                        // The final frame does not interpolate; the loop breaks and the position
                        // is snapped to the target below.
                        if (t >= time) {
                            break;
                        }

                        character.Direction = direction;
                        animeManager.PlayLoop(anim);

                        var currentParam = Mathf.Clamp01(t * rtime);

                        moveLinearParsent = currentParam;

                        var cur = Vector3.Lerp(fromPosition, target, currentParam);
                        // Normalizing each frame keeps z tied to y throughout the move.
                        if (normalizePosition) {cur = NormalizePosition(cur);}
                        charaTransform.localPosition = cur;

                        yield return null;
                    }
                }
                if (restart) {continue;}

                fromPosition = target;
                charaTransform.localPosition = target;

                ++targetIndex;
                break;
            }
        }
    }
    #endregion

    #region 走り慣れていない雰囲気を出す直線で移動する
    /// <summary>
    /// For each target, performs the stumbling slide: an arc in the air, a slip along the ground
    /// that ends exactly at the target, a random down time and the Tumble2 get-up, then a snap to
    /// the target.
    /// </summary>
    IEnumerator _MoveLinerZusaa(Vector3[] targets, float speed, bool isEnableNormalizePosition = true)
    {
        continueMoved = false;

        resetMoved = false;
        var charaTransform = character.transform;

        inMoveLinear = true;
        moveLinearParsent = 0f;
        moveLinearSpeed = speed;

        foreach (var target in targets) {
            var fromPosition = charaTransform.localPosition;
            moveLinearFromPosition = fromPosition;
            var move = target - fromPosition;
            var direction = character.GetDirectionByVector(move);
            moveLinearLength = move.magnitude;
            if (moveLinearLength > 0.0001f) {
                moveLinearToPosition = target;
                var remainLength = moveLinearLength;
                // A target 0.1 or closer skips the slide and is just snapped to.
                if (remainLength > 0.1f) {
                    float airLength = moveLinearSpeed * character.slipAirParam2;
                    float slipLength = moveLinearSpeed * character.slipParam1;
                    float length = airLength + slipLength;
                    float height = character.slipAirParam1;

                    // Same scaling as RunningTapReaction, with the whole distance as the remaining
                    // length; for example, a nominal slide of 2.0 toward a target 1.0 away halves
                    // every part.
                    float d = length > remainLength ? remainLength / length : 1f;

                    airLength *= d;
                    slipLength *= d;
                    length *= d;
                    height *= d;

                    var deltaPosition = (moveLinearToPosition - moveLinearFromPosition) / moveLinearLength;

                    var first = GetPosition();
                    var middle = first + deltaPosition * airLength;
                    // Unlike the tap reaction, the slip always ends at the target itself.
                    var last = target;
                    animeManager.Play(CharaAnime.Tumble1);

                    var bezier = new Bezier2(first, (first + middle) * 0.5f + Character.JumpVector * height, middle);
                    var time = airLength / moveLinearSpeed;
                    for (float t = 0f; t < time; ) {
                        var dt =  Time.deltaTime;
                        t += dt;
                        var currentParam = Mathf.Clamp01(t / time);

                        if (isEnableNormalizePosition) {
                            SetPosition(NormalizePosition(bezier.GetPointAtTime(currentParam)));
                        } else {
                            SetPosition(bezier.GetPointAtTime(currentParam));
                        }

                        yield return null;
                    }
                    if (isEnableNormalizePosition) {
                        SetPosition(NormalizePosition(middle));
                    } else {
                        SetPosition(middle);
                    }
                    // よろめきslip on the ground
                    {
                        time = character.slipParam1;
                        for (float t = 0f; t < time; ) {
                            var dt = Time.deltaTime;
                            t += dt;
                            var currentParam = Mathf.Clamp01(t / time);
                            if (currentParam > 0.5f) {
                                currentParam = ((-currentParam-currentParam) * (currentParam -2.0f) - 1.0f);
                            }

                            if (isEnableNormalizePosition) {
                                SetPosition(NormalizePosition(Vector3.Lerp(middle, last, currentParam)));
                            } else {
                                SetPosition(Vector3.Lerp(middle, last, currentParam));
                            }
                            yield return null;
                        }

                        if (isEnableNormalizePosition) {
                            SetPosition(NormalizePosition(last));
                        } else {
                            SetPosition(last);
                        }
                    }

                    WaitAsync(Random.Range(character.slipMinDownTime, character.slipMaxDownTime), false);
                    yield return null;

                    PlayAnimeAsync(CharaAnime.Tumble2);
                    yield return null;

                    SetContinueMoved();
                }
            }


            fromPosition = target;
            charaTransform.localPosition = target;
        }
    }
    #endregion
    #region 直線移動(斜めの向きを倒れてない時は近づいて欲しくない人に分かってもらうための向き変更移動)

    /// <summary>
    /// Same loop as _MoveLiner, but plays a fixed RunningReflectionFront or RunningReflectionBack
    /// animation chosen by front, instead of picking walk or run by speed.
    /// </summary>
    IEnumerator _MoveLinerWithReflection(Vector3[] targets, float speed, bool front = false, bool normalizePosition = true, bool warpOnInvisible = false)
    {
        continueMoved = false;

        resetMoved = false;
        var charaTransform = character.transform;

        inMoveLinear = true;
        moveLinearParsent = 0f;
        moveLinearSpeed = speed;

        Renderer renderer = null;
        Camera   camera   = null;
        if (warpOnInvisible) {
            renderer = character.renderer;
            camera   = GameCamera.Get();
        }

        for (int targetIndex=0; targetIndex<targets.Length;) {
            var target = targets[targetIndex];
            if (normalizePosition) {target = NormalizePosition(target);}

            while (true) {
                var fromPosition = charaTransform.localPosition;
                moveLinearFromPosition = fromPosition;
                var move = target - fromPosition;
                var direction = character.GetDirectionByVector(move);
                moveLinearLength = ((Vector2)move).magnitude;
                bool restart = false;
                if (moveLinearLength > 0.0001f) {
                    moveLinearToPosition = target;
                    var time = moveLinearLength / speed;
                    var rtime = 1f / time;

                    float t = 0f;
                    CharaAnime anim = front ? CharaAnime.RunningReflectionFront : CharaAnime.RunningReflectionBack;

                    while (true) {
                        if (IsObjectMoved() || IsResetMoved() || IsObjectDestroyed()) {
                            yield break;
                        }
                        if (continueMoved) {
                            continueMoved = false;
                            restart = true;
                            break;
                        }
                        float dt = Time.deltaTime;
                        if (renderer!=null && !renderer.isVisible) {
                            dt *= WARP_SPEED_MULTIPLIER_ON_INVISIBLE;

                            int retry=0;
                            while (retry<4) {
                                var next = Vector3.Lerp(fromPosition, target, Mathf.Clamp01((t+dt)*rtime));
                                var pos = camera.WorldToViewportPoint(next);
                                var x = pos.x;
                                var y = pos.y;
                                if (x<0 || 1<x || y<0 || 1<y)
                                {
                                    break;
                                }
                                dt *= 0.5f;

                                ++retry;
                            }
                        }

                        t += dt;
                        if (t >= time) {
                            break;
                        }

                        character.Direction = direction;
                        animeManager.PlayLoop(anim);

                        var currentParam = Mathf.Clamp01(t * rtime);

                        moveLinearParsent = currentParam;

                        var cur = Vector3.Lerp(fromPosition, target, currentParam);
                        if (normalizePosition) {cur = NormalizePosition(cur);}
                        charaTransform.localPosition = cur;

                        yield return null;
                    }
                }
                if (restart) {continue;}

                fromPosition = target;
                charaTransform.localPosition = target;

                ++targetIndex;
                break;
            }
        }
    }

    #endregion

    /// <summary>
    /// moved is set by _WaitFixedObject when the registered target starts moving. turn is the
    /// target's TurnFlag seen at the last reset. setMoveTargetObject records that a target was
    /// registered, so a destroyed target can be told apart from none.
    /// </summary>
    bool moved;
    bool turn;
    bool setMoveTargetObject;

    protected bool IsObjectMoved()
    {
        return moved;
    }

    protected bool IsObjectDestroyed()
    {
        // With no registered target nothing counts as destroyed; with one, Unity's null comparison
        // reports a destroyed object.
        if (!setMoveTargetObject) {return false;}
        return moveTargetObjectManager == null;
    }

    protected void ResetObjectMoved()
    {
        // moved is cleared only once the target has stopped moving, so a pending move keeps
        // blocking; the current TurnFlag is captured for IsTurn.
        if (!_IsMoving()) {moved = false;}
        if (moveTargetObjectManager != null) {
            turn = moveTargetObjectManager.TurnFlag;
        }

        _ResetMoveState();
    }

    bool IsTurn()
    {
        // A TurnFlag that differs from the one seen at the last reset means the object has
        // flipped.
        if (moveTargetObjectManager == null) {return false;}
        return turn != moveTargetObjectManager.TurnFlag;
    }

    bool _IsMoving()
    {
        if (moveTargetObjectManager == null) {return false;}
        // The target counts as moving when it is not fixed, or is fixed at a different map cell
        // from the one last recorded.
        return !moveTargetObjectManager.IsFixed() || moveTargetMapId!=moveTargetObjectManager.m_MapId;
    }

    protected void RegisterMoveTarget(ObjectManager obj)
    {
        moveTargetObjectManager = obj;
        moveTargetMapId = obj.m_MapId;
        // Registers _IsMoving as an interrupt condition with _WaitFixedObject as its routine; it
        // fires only while the state's Update calls CheckInterrupt. Call UnregisterMoveTarget when
        // done to remove it.
        interruptHandle = RegisterInterrupt(_IsMoving, _WaitFixedObject);
        moved = false;

        if (obj != null) {
            setMoveTargetObject = true;
        }
    }

    protected void UnregisterMoveTarget()
    {
        if (interruptHandle != null) {
            UnregisterInterrupt(interruptHandle);
            interruptHandle = null;
        }
        moved = false;
        moveTargetObjectManager = null;
        setMoveTargetObject     = false;
    }

    IEnumerator _WaitFixedObject()
    {
        if (moveTargetObjectManager == null) {yield break;}

        // Marks moved so running moves stop at their next check, then faces front and loops Wait
        // until the object is fixed. Recording its new map cell makes _IsMoving false again, so
        // the interrupt stops firing.
        moved = true;
        character.SetFront();
        animeManager.PlayLoop(CharaAnime.Wait);
        while (!moveTargetObjectManager.IsFixed()) {
            yield return null;
        }
        moveTargetMapId = moveTargetObjectManager.m_MapId;
    }

    ObjectManager moveTargetObjectManager;
    int           moveTargetMapId = -1;
    object        interruptHandle;

    /// <summary>
    /// Converts a world position to a grid coordinate by flooring, then clamps both axes into
    /// 0..MapColumn - 1.
    /// </summary>
    private static Vector2Int _Position2Corrdinate(Vector2 pos)
    {
        var g = MapController.WorldPosition2GridPosition(pos);
        var col = Mathf.FloorToInt(g.x);
        var row = Mathf.FloorToInt(g.y);
        var mapColumn = MapColumn;

        return new Vector2Int(Mathf.Clamp(col, 0, mapColumn-1), Mathf.Clamp(row, 0, mapColumn-1));
    }

    /// <summary>
    /// Waypoints from CalculatePath in travel order; pathIndex is the next one to take, and entries
    /// before it are already consumed.
    /// </summary>
    List<PATH> paths = new List<PATH>();
    int pathIndex;

    /// <summary>
    /// Takes the next waypoint and returns jump and slope waypoints unchanged. Otherwise it also
    /// takes later waypoints while IsLinearMovable says the straight line from the current position
    /// is clear, stopping once the entry just taken is flagged jump or slope. Example: for
    /// waypoints A, B, C in a clear straight corridor it returns C with all three consumed.
    /// </summary>
    PATH _GetNextMovePosition(out Vector3 outPosition)
    {
        var current = GetPosition();
        var next = PathPop();
        var nextPosition = GetPositionByMapId(next.grid);
        if (next.jump || next.slope) {
            outPosition = nextPosition;
            return next;
        }

        while (!PathEmpty()) {
            var tmp = PathPeek();
            if (next.jump || next.slope) {break;}

            var tmpPosition = GetPositionByMapId(tmp.grid);
            if (!IsLinearMovable(current, tmpPosition)) {break;}

            nextPosition = tmpPosition;
            next         = tmp;
            PathPop();
        }

        outPosition = nextPosition;
        return next;
    }

    static bool IsLinearMovable(Vector2 fromPosition, Vector2 toPosition)
    {
        var diff = toPosition - fromPosition;
        var length = diff.magnitude;
        // A zero-length move only asks whether the point itself is movable.
        if (length < 0.0001f)
        {// もはや一点
            return IsMovable(fromPosition);
        }

        diff /= length;
        var adjust = diff * 0.1f;
        fromPosition += adjust;
        toPosition   -= adjust;

        var normal = new Vector2(-diff.y, diff.x) * 0.1f;

        var g1 = MapController.GetGrid(toPosition + normal);
        var g2 = MapController.GetGrid(toPosition - normal);
        if (!MapController.IsThroughObject(g1, g2)) {return false;}

        Vector2[]           pts   = new Vector2[2]{fromPosition + normal, fromPosition - normal};
        MapGridController[] grids = new MapGridController[2];
        MapGridController[] prevs = new MapGridController[2];

        diff *= 0.5f;
        // Sample count example: a 1.3-unit segment runs the loop for lengths 1.3 and 0.8, sampling
        // at the shortened start and 0.5 further along.
        while (length > 0.5f) {
            length -= 0.5f;

            int stopGrids = 0;
            for (int size=pts.Length, i=0; i<size; ++i) {
                grids[i] = MapController.GetGrid(pts[i]);
                pts[i]  += diff;

                if (grids[i] == prevs[i]) {
                    ++stopGrids;
                }
                prevs[i] = grids[i];
            }
            // The check is skipped when both lines are still in the same grids as at the previous
            // sample.
            if (stopGrids == 2) {continue;}

            bool c1, c2;
            // The pair must be passable, and a set c1 from IsThroughObject also rejects the line.
            if (!MapController.IsThroughObject(grids[0], grids[1], out c1, out c2) || c1) {return false;}
        }
        return true;
    }

    bool PathEmpty()
    {
        // True once every waypoint has been taken.
        return paths.Count <= pathIndex;
    }

    void PathClear()
    {
        paths.Clear();
        pathIndex = 0;
    }

    PATH PathPeek()
    {
        return paths[pathIndex];
    }

    void PathAdd(PATH path)
    {
        paths.Add(path);
    }

    PATH PathPop()
    {
        return paths[pathIndex++];
    }

    /// <summary>
    /// True when b lies beyond lastPosition as seen from a, in almost the same direction (cosine
    /// over 0.99, about 8 degrees). For example, lastPosition 1 unit east of a and b 2 units east
    /// gives true.
    /// </summary>
    bool AvaiableShortCut(int a, Vector2 lastPosition, int b)
    {
        var point1 = (Vector2)GetPositionByMapId(a);
        var point2 = (Vector2)GetPositionByMapId(b);
        var lastDirection = lastPosition - point1;
        var nextDirection = point2 - point1;

        var m1 = lastDirection.magnitude;
        var m2 = nextDirection.magnitude;

        return m2 > m1 && Vector2.Dot(lastDirection, nextDirection) > 0.99f*m1*m2;
    }

    /// <summary>
    /// Map ids are row * MapColumn + column, as _CalculateHCost decodes them, so adding 1 moves one
    /// column and adding MapColumn moves one row.
    /// </summary>
    protected static readonly int MapColumn    = 30;
    /// <summary>
    /// Indices 0..3 are the four straight steps (-row, +column, +row, -column); the eight-way table
    /// adds the diagonals at 4..7.
    /// </summary>
    protected static readonly int[] DirectionGridIdOffset4 = new int[4] {-MapColumn, 1, MapColumn, -1};
    protected static readonly int[] DirectionGridIdOffset8 = new int[8] {
        -MapColumn, 1, MapColumn, -1, (-MapColumn+1), (MapColumn+1), (MapColumn-1), (-MapColumn-1)
    };
    /// <summary>
    /// Opposite of each direction index in DirectionGridIdOffset8: 0 and 2, 1 and 3, 4 and 6, 5 and
    /// 7.
    /// </summary>
    protected static readonly int[] OppsiteDirectionIndex = new int[8] {2, 3, 0, 1, 6,7,4,5};
    /// <summary>
    /// Squared step length for each direction, decoded from the id offset with integer division.
    /// -30 gives y -1 and x 0, cost 1; -29 gives y -1 and x 1, cost 2. The table ends up 1 for
    /// straight steps and 2 for diagonals.
    /// </summary>
    protected static readonly int[] MoveCostTable = System.Array.ConvertAll(DirectionGridIdOffset8, gridOffset =>
    {
        int y = gridOffset / (MapColumn-1);
        int x = gridOffset- y * MapColumn;
        return x*x + y*y;
    });

    /// <summary>
    /// A pair of map cells joined directly by a slope, with the cost of crossing it.
    /// </summary>
    public class SlopeDef {
        public int[] grids;
        public int cost;
    }

    protected static readonly SlopeDef[] Slopes;

    /// <summary>
    /// Builds the slope list once per type. The cost is the squared distance between the two grid
    /// coordinates, here a difference of (1, -3) giving 10.
    /// </summary>
    static CharacterStateBase()
    {
        var slopeList = new List<SlopeDef>();
        foreach (var gridsPosition in new Vector2Int[][]{
            new Vector2Int[] {new Vector2Int(15, 29), new Vector2Int(14, 32)},
        }) {
            var grids = new SlopeDef();
            grids.grids = new int[]{MapController.GetMapId(gridsPosition[0]), MapController.GetMapId(gridsPosition[1])};
            var diff = gridsPosition[0] - gridsPosition[1];
            grids.cost = Vector2Int.Dot(diff, diff);
            slopeList.Add(grids);
        }
        Slopes = slopeList.ToArray();
    }

    /// <summary>
    /// Pooled objects are reused, so every field, including next, is reset here.
    /// </summary>
    private static NODE _AcquireNode(int mapId, int cost, int corner, int fromDirection)
    {
        var node = nodePool.Acquire();
        node.mapId        = mapId;
        node.cost         = cost;
        node.corner       = corner;
        node.fromDirection = fromDirection;
        node.next         = null;
        return node;
    }

    private static void _ReleaseNode(NODE node)
    {
        nodePool.Release(node);
    }

    private static VISITED _AcquireVisited(int cost, int prevId, int corner, bool jump, bool slope)
    {
        var visited = visitedPool.Acquire();
        visited.cost   = cost;
        visited.prevId = prevId;
        visited.corner = corner;
        visited.jump   = jump;
        visited.slope  = slope;
        return visited;
    }

    private static void _ReleaseVisited(VISITED visited)
    {
        visitedPool.Release(visited);
    }

    /// <summary>
    /// One waypoint: a map cell, plus whether it is reached by a jump or across a slope.
    /// </summary>
    private struct PATH {
        public int grid;
        public bool jump;
        public bool slope;
        public PATH(int grid_, bool jump_, bool slope_)
        {
            grid = grid_;
            jump = jump_;
            slope = slope_;
        }
    }

    /// <summary>
    /// Open list keyed by f-cost (cost plus heuristic); nodes with the same key are chained through
    /// NODE.next. This table and visitedList are static, so all states share them, and
    /// CalculatePath empties both before returning.
    /// </summary>
    static SortedDictionary<int, NODE> nodes = new SortedDictionary<int, NODE>();
    /// <summary>
    /// Best known cost, turn count, predecessor and step flags for each map cell reached by the
    /// search.
    /// </summary>
    static Dictionary<int, VISITED> visitedList = new Dictionary<int, VISITED>();
    static ObjectCacheManager<NODE>   nodePool    = new ObjectCacheManager<NODE>();
    static ObjectCacheManager<VISITED> visitedPool = new ObjectCacheManager<VISITED>();

    class NODE {
        public int mapId;
        public int cost;
        public int corner;
        public int fromDirection;
        public NODE next;

        public NODE()
        {
            mapId = -1;
            cost = int.MaxValue;
            corner = int.MaxValue;
            fromDirection = -1;
            next = null;
        }

        public NODE(int mapId, int cost, int corner, int fromDirection)
        {
            this.mapId = mapId;
            this.cost = cost;
            this.corner = corner;
            this.fromDirection = fromDirection;
            next = null;
        }
    }

    class VISITED {
        public int cost;
        public int prevId;
        public int corner;
        public bool jump;
        public bool slope;

        public VISITED()
        {
            cost   = 1073741823;
            prevId = -1;
            corner = 0;
        }

        public VISITED(int cost, int prevId, int corner)
        {
            this.cost   = cost;
            this.prevId = prevId;
            this.corner = corner;
        }
    }

    /// <summary>
    /// Removes and returns the entry with the smallest key, which is the first in a
    /// SortedDictionary's order; it is only called while the dictionary is not empty.
    /// </summary>
    static KeyValuePair<Key, Value> _Dequeue<Key, Value>(SortedDictionary<Key, Value> list)
    {
        var node = new KeyValuePair<Key, Value>();
        foreach (var kv in list) {
            node = kv;
            break;
        }
        list.Remove(node.Key);
        return node;
    }

    /// <summary>
    /// Heuristic: squared straight-line distance in grid cells, matching MoveCostTable's squared
    /// step costs. Cells 0 and 33 (column 3, row 1) give 9 + 1 = 10.
    /// </summary>
    static int _CalculateHCost(int a, int b)
    {
        int MapColumn = CharacterStateBase.MapColumn;
        int x1 = a % MapColumn;
        int y1 = a / MapColumn;
        int x2 = b % MapColumn;
        int y2 = b / MapColumn;

        int dx = Mathf.Abs(x1-x2);
        int dy = Mathf.Abs(y1-y2);

        return dx*dx + dy*dy;
    }

    /// <summary>
    /// A* search from currentMapId to targetMapId over the eight neighbours plus slope links. The
    /// route is written into paths from the first step to the target, excluding the start cell; if
    /// the target is never reached, paths holds only the target.
    /// </summary>
    void CalculatePath(int currentMapId, int targetMapId)
    {
        // a*

        var offsets = DirectionGridIdOffset8;

        // Seeds the search with the start cell at cost 0 and no incoming direction (-1), so the
        // first step always counts as a turn.
        visitedList.Add(currentMapId, _AcquireVisited(0, -1, 0, false, false));

        nodes.Add(0, _AcquireNode(currentMapId, 0, 0, -1));

        PathClear();

        // find path
        var stop = false;
        while (nodes.Count > 0 && !stop) {
            // Takes the lowest f-cost bucket and expands every node chained in it.
            var firstNode = _Dequeue(nodes).Value;
            for(var node=firstNode; node!=null; ) {
                var mapId = node.mapId;
                // Target reached: the predecessor links are followed back to the start, adding
                // waypoints in reverse, and the search stops.
                if (mapId == targetMapId) {
                    _ReleaseNode(node);
                    stop = true;
                    while (mapId != currentMapId) {
                        var path = visitedList[mapId];
                        PathAdd(new PATH(mapId, path.jump, path.slope));
                        mapId = path.prevId;
                    }
                    break;
                }

                SlopeDef targetSlope = null;

                // The loop runs one pass past the eight directions. That last pass follows a slope
                // link if the current cell is one end of a slope, and stops otherwise.
                for (var i=0; i<=offsets.Length; ++i) {
                    int nextMapId = 0;
                    bool outerSlope = i==offsets.Length;
                    if (!outerSlope) {
                        nextMapId = mapId + offsets[i];
                    } else {
                        foreach (var slope in Slopes) {
                            for (int go=0; go<2; ++go)
                            {
                                if (slope.grids[go] == mapId) {
                                    targetSlope = slope;
                                    nextMapId = targetSlope.grids[1-go];
                                    break;
                                }
                            }
                            if (targetSlope != null) {break;}
                        }
                        if (targetSlope == null) {break;}
                    }

                    bool jump, penalty;
                    if (!outerSlope) {
                        // The neighbour must be enterable from this cell; MapController also
                        // reports whether the step needs a jump and whether it is penalised.
                        if (!MapController.IsMovable(mapId, nextMapId, out jump, out penalty)) {continue;}
                    } else {
                        jump    = false;
                        penalty = false;
                    }

                    int nextCost;
                    int corner;
                    if (i!=offsets.Length) {
                        if (penalty) {
                            // A penalised step costs 10000 times the normal squared step, so it is
                            // avoided unless the alternative is far longer.
                            nextCost  = node.cost + MoveCostTable[i]*10000;
                        } else {
                            nextCost  = node.cost + MoveCostTable[i];
                        }
                        // A step in a different direction from the incoming one adds a turn; a
                        // slope crossing always adds one.
                        corner = node.corner + (node.fromDirection==i ? 0 : 1);
                    } else {
                        nextCost = node.cost + targetSlope.cost;
                        corner   = node.corner + 1;
                    }

                    VISITED v;
                    if (visitedList.TryGetValue(nextMapId, out v)) {
                        // The existing record is kept if it is cheaper, or equally cheap with
                        // fewer turns. When both tie, it is replaced, so the later route wins.
                        if (v.cost < nextCost || (v.cost==nextCost && v.corner < corner)) {continue;}
                        v.cost   = nextCost;
                        v.corner = corner;
                        v.prevId = mapId;
                        v.jump   = jump;
                        v.slope  = outerSlope;
                    } else {
                        v = _AcquireVisited(nextCost, mapId, corner, jump, outerSlope);
                        visitedList.Add(nextMapId, v);
                    }

                    var nextNode = _AcquireNode(nextMapId, nextCost, corner, i);
                    // Priority key is cost so far plus heuristic; a node whose key already exists
                    // is inserted right after that bucket's head.
                    int hCost = nextCost + _CalculateHCost(nextMapId, targetMapId);
                    NODE chainNode;
                    if (nodes.TryGetValue(hCost, out chainNode)) {
                        nextNode.next = chainNode.next;
                        chainNode.next = nextNode;
                    } else {
                        nodes.Add(hCost, nextNode);
                    }
                }
                var toReleaseNode = node;
                node = node.next;
                _ReleaseNode(toReleaseNode);
            }
        }

        // cleanup
        foreach (var chains in nodes.Values) {
            // Returns queued nodes and all visited records to their pools and empties both static
            // tables for the next search.
            for (var node=chains; node!=null;) {
                var next = node.next;
                _ReleaseNode(node);
                node = next;
            }
        }
        foreach (var visited in visitedList.Values) {
            _ReleaseVisited(visited);
        }
        nodes.Clear();
        visitedList.Clear();

        // No route found: falls back to a single waypoint at the target.
        if (PathEmpty()) {
            PathAdd(new PATH(targetMapId, false, false));
        }

        // Waypoints were added from the target backwards, so reversing puts them in travel order.
        paths.Reverse();
    }

    /// <summary>
    /// Plays the animation once and waits for the anime manager's completion callback.
    /// </summary>
    protected void PlayAnimeAsync(CharaAnime anime, bool force = false)
    {
        RunAsyncAndBlockedResume(_PlayAnimeAndWait(anime, 1, force));
    }

    protected void PlayAnimeAsync(CharaAnime anime, CharacterAnimeManager.CALLBACK_INFO[] callbacks, bool force = false)
    {
        RunAsyncAndBlockedResume(_PlayAnimeAndWait(anime, 1, callbacks, force));
    }

    protected void PlayAnimeAsync(CharaAnime anime, int callbackFrame, System.Action callback, bool force = false)
    {
        var callbacks = new CharacterAnimeManager.CALLBACK_INFO[]{new CharacterAnimeManager.CALLBACK_INFO(callbackFrame, callback)};
        RunAsyncAndBlockedResume(_PlayAnimeAndWait(anime, 1, callbacks, force));
    }

    protected void PlayAnimeAsync(CharaAnime anime, int repeat, bool force = false)
    {
        RunAsyncAndBlockedResume(_PlayAnimeAndWait(anime, repeat, force));
    }

    /// <summary>
    /// If Play reports false, the routine ends at once without waiting.
    /// </summary>
    IEnumerator _PlayAnimeAndWait(CharaAnime anime, int repeat, bool force)
    {
        bool completed = false;
        System.Action onCompleted = ()=>{completed = true;};
        if (animeManager.Play(anime, repeat, onCompleted, force)) {
            while (!completed) {
                yield return null;
            }
        }
    }

    protected void PlayAnimeAndWaitTime(CharaAnime anime, bool force = false, System.Action<float> onUpdate = null)
    {
        var time = animeManager.GetAnimeLength(anime);
        RunAsyncAndBlockedResume(_PlayAnimeAndWaitTime(anime, time, force, onUpdate));
    }

    protected void PlayAnimeAndWaitTime(CharaAnime anime, float time, bool force = false, System.Action<float> onUpdate = null)
    {
        RunAsyncAndBlockedResume(_PlayAnimeAndWaitTime(anime, time, force, onUpdate));
    }

    /// <summary>
    /// Waits a fixed time instead of a completion callback, calling onUpdate each frame with
    /// progress t/limit from 0 up to just below 1.
    /// </summary>
    IEnumerator _PlayAnimeAndWaitTime(CharaAnime anime, float limit, bool force, System.Action<float> onUpdate)
    {
        if (animeManager.Play(anime, null, force)) {
            float t = 0f;
            while (t < limit) {
                if (onUpdate != null) {
                    onUpdate(t/limit);
                }
                t += Time.deltaTime;
                yield return null;
            }
        }
    }

    IEnumerator _PlayAnimeAndWait(CharaAnime anime, int repeat, CharacterAnimeManager.CALLBACK_INFO[] infos, bool force)
    {
        bool completed = false;
        System.Action onCompleted = ()=>{completed = true;};
        if (animeManager.PlayWithCallbacks(anime, onCompleted, infos, force)) {
            while (!completed) {
                yield return null;
            }
        }
    }

    protected void PlayAnimeAndMoveAsync(CharaAnime anime, Vector3 toPosition, float time = -1)
    {
        RunAsyncAndBlockedResume(_PlayAnimeAndTransformAsync(anime, toPosition, 0f, time));
    }

    protected void PlayAnimeAndTransformAsync(CharaAnime anime, Vector3 toPosition, float toRotate, float time = -1)
    {
        RunAsyncAndBlockedResume(_PlayAnimeAndTransformAsync(anime, toPosition, toRotate, time));
    }

    /// <summary>
    /// A time of -1 means the animation's own length is used.
    /// </summary>
    IEnumerator _PlayAnimeAndTransformAsync(CharaAnime anime, Vector3 toPosition, float toRotate, float time)
    {
        if (time == -1f) {
            time = animeManager.GetAnimeLength(anime);
        }

        var fromPosition = GetPosition();
        var fromRotate = GetRotate();

        animeManager.Play(anime);

        float t = 0f;
        while (t < time) {
            t += Time.deltaTime;

            // The parameter can pass 1 on the last frame; Vector3.Lerp and Mathf.LerpAngle clamp
            // it, and the position is snapped afterwards.
            var currentParam = t / time;
            SetPosition(Vector3.Lerp(fromPosition, toPosition, currentParam));
            SetRotate(Mathf.LerpAngle(fromRotate, toRotate, currentParam));
            yield return null;
        }
        SetPosition(toPosition);
    }

    protected void PlaySitupAnimeAsync()
    {
        RunAsyncAndBlockedResume(_PlaySitupAnimeAsync());
    }

    IEnumerator _PlaySitupAnimeAsync()
    {
        float t = 0f;
        float time = animeManager.GetAnimeLength(CharaAnime.Situp);
        animeManager.Play(CharaAnime.Situp);
        while (t < time) {
            t += Time.deltaTime;
            yield return null;
        }
    }

    protected void PlayAnimeAndMoveAsync(CharaAnime anime, GetBasePositionDelegate getBasePosition, Vector3 toOffset, float time = -1)
    {
        RunAsyncAndBlockedResume(_PlayAnimeAndTransformAsync(anime, getBasePosition, toOffset, 0f, time));
    }

    protected void PlayAnimeAndMoveAsync(CharaAnime anime, GetBasePositionDelegate getBasePosition, Vector3 toOffset, iTween.EaseType easeType, float time = -1)
    {
        RunAsyncAndBlockedResume(_PlayAnimeAndTransformAsync(anime, getBasePosition, toOffset, 0f, time, easeType));
    }

    protected void PlayAnimeAndTransformAsync(CharaAnime anime, GetBasePositionDelegate getBasePosition, Vector3 toOffset, float toRotate, float time = -1)
    {
        RunAsyncAndBlockedResume(_PlayAnimeAndTransformAsync(anime, getBasePosition, toOffset, toRotate, time));
    }

    IEnumerator _PlayAnimeAndTransformAsync(CharaAnime anime, GetBasePositionDelegate getBasePosition, Vector3 toOffset, float toRotate, float time)
    {
        if (time == -1f) {
            time = animeManager.GetAnimeLength(anime);
        }

        // The start position is kept relative to the base, so the move follows a moving base.
        var fromPosition = GetPosition() - getBasePosition();
        var fromRotate = GetRotate();

        animeManager.Play(anime);

        float t = 0f;
        while (t < time) {
            t += Time.deltaTime;

            var currentParam = t / time;
            SetPosition(getBasePosition() + Vector3.Lerp(fromPosition, toOffset, currentParam));
            SetRotate(Mathf.LerpAngle(fromRotate, toRotate, currentParam));
            yield return null;
        }
        SetPosition(getBasePosition() + toOffset);
    }

    IEnumerator _PlayAnimeAndTransformAsync(CharaAnime anime, GetBasePositionDelegate getBasePosition, Vector3 toOffset, float toRotate, float time, iTween.EaseType easeType)
    {
        if (time == -1f) {
            time = animeManager.GetAnimeLength(anime);
        }

        var fromPosition = GetPosition() - getBasePosition();
        var fromRotate = GetRotate();

        animeManager.Play(anime);

        // Position is eased from the start offset to toOffset by an iTween easing curve, while
        // rotation still interpolates linearly.
        var easeFunc = Tween.GetEasingFunctionVector3(easeType);

        float t = 0f;
        while (t < time) {
            t += Time.deltaTime;

            var currentParam = t / time;
            SetPosition(getBasePosition() + easeFunc(fromPosition, toOffset, currentParam));
            SetRotate(Mathf.LerpAngle(fromRotate, toRotate, currentParam));
            yield return null;
        }
        SetPosition(getBasePosition() + toOffset);
    }

    protected delegate Vector3 GetBasePositionDelegate();

    protected void PlayAnimeDynamicAsync(CharaAnime anime, GetBasePositionDelegate getBasePosition, bool force = false)
    {
        RunAsyncAndBlockedResume(_PlayAnimeAndWaitDynamic(anime, getBasePosition, 1, force));
    }

    protected void PlayAnimeDynamicAsync(CharaAnime anime, GetBasePositionDelegate getBasePosition, int repeat, bool force = false)
    {
        RunAsyncAndBlockedResume(_PlayAnimeAndWaitDynamic(anime, getBasePosition, repeat, force));
    }

    IEnumerator _PlayAnimeAndWaitDynamic(CharaAnime anime, GetBasePositionDelegate getBasePosition, int repeat, bool force)
    {
        bool completed = false;
        System.Action onCompleted = ()=>{completed = true;};
        // The offset from the base at the start is held for the whole animation, so the character
        // rides along with a moving object.
        var offset = GetPosition() - getBasePosition();
        if (animeManager.Play(anime, repeat, onCompleted, force)) {
            while (!completed) {
                SetPosition(getBasePosition() + offset);
                yield return null;
            }
            SetPosition(getBasePosition() + offset);
        }
    }

    protected void PlayLoop(CharaAnime anime)
    {
        animeManager.PlayLoop(anime);
    }

    #region move slope
    private void _MoveSlope(Vector3 target, bool normalizePosition = true)
    {
        // Pushed with ROUTINE_TRAITS.AllState, as Jump is.
        RunAsyncAndBlockedResume(_MoveSlopeRoutine(target, normalizePosition), Character.ROUTINE_TRAITS.AllState);
    }

    /// <summary>
    /// Crosses a slope link in a straight line at running speed with the Run animation; unlike
    /// _MoveLiner it does not check the reset, continue or target-object flags.
    /// </summary>
    private IEnumerator _MoveSlopeRoutine(Vector3 toPosition, bool normalizePosition)
    {
        var charaTransform = character.transform;
        var fromPosition = charaTransform.localPosition;
        if (normalizePosition) {toPosition = NormalizePosition(toPosition);}

        var move = toPosition - fromPosition;
        var direction = character.GetDirectionByVector(move);
        CharaAnime anim = CharaAnime.Run;
        float speed = character.RunningSpeed;
        float length = ((Vector2)move).magnitude;
        if (length > 0.0001f) {
            var time = length / speed;
            var rtime = 1f / time;

            float t = 0f;
            animeManager.PlayLoop(anim);
            while (true) {
                float dt = Time.deltaTime;
                t += dt;
                if (t >= time) {
                    break;
                }

                character.Direction = direction;

                var currentParam = Mathf.Clamp01(t * rtime);
                // Progress is still recorded, so a tap reaction reads this crossing's progress.
                moveLinearParsent = currentParam;

                var cur = Vector3.Lerp(fromPosition, toPosition, currentParam);
                if (normalizePosition) {cur = NormalizePosition(cur);}
                charaTransform.localPosition = cur;

                yield return null;
            }
        }

        charaTransform.localPosition = toPosition;
    }

    #endregion

    #region move path
    protected void SetTransform(CharaTransform trans)
    {
        SetPosition(trans.position);
        SetRotate(trans.rotate);

        // Direction is only changed when the CharaTransform carries one.
        if (trans.direction.HasValue) {
            character.Direction = trans.direction.Value;
        }
    }
    #endregion

    #region move static
    public static Vector3 GetPositionByMapId(int mapId)
    {
        // The map cell's position shifted by -2 on x, then with z set from y.
        var v = MapController.GetPositionByMapID(mapId) + new Vector3(-2f, 0f, 0f);
        return NormalizePosition(v);
    }

    public const float NORMALIZE_POSITION_REVISION = -0.01f;
    public static Vector3 NormalizePosition(Vector3 p)
    {
        // z follows y: y 3 gives z 2.99, so a lower position always gets a smaller z.
        p.z = p.y + NORMALIZE_POSITION_REVISION;
        return p;
    }

    public void SetNormalizePosition()
    {
        SetPosition(NormalizePosition(GetPosition()));
    }

    public static Vector3 NormalizePosition(float x, float y)
    {
        return new Vector3(x, y, y + NORMALIZE_POSITION_REVISION);
    }

    /// <summary>
    /// 周囲に移動可能箇所があるかどうか
    /// </summary>
    public static bool IsMovable(Vector3 p)
    {
        // Grid ids around the point; -1 means there is no grid there.
        var around = MapController.GetAdjustGrid(p);
        MapGridController[] mapGrid = MapController.m_MapGrid;
        for (int i=0; i<around.Length; ++i)
        {
            var gridNum = around[i];
            if(gridNum == -1){ continue; }
            // Any single passable grid is enough. Failing that, any pair passable together counts,
            // with a missing grid passed as null.
            if(MapController.IsThroughObject(mapGrid[gridNum])) {return true;}
        }

        for (int i=0; i<around.Length-1; ++i)
        {
            for (int j=i+1; j<around.Length; ++j)
            {
                var g1 = around[i]!=-1 ? mapGrid[around[i]]: null;
                var g2 = around[j]!=-1 ? mapGrid[around[j]]: null;
                if (MapController.IsThroughObject(g1, g2)) {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsMovable()
    {
        return IsMovable(GetPosition());
    }

    public bool IsNotMovable()
    {
        return !IsMovable();
    }

    public bool IsNotMovableLight()
    {
        // Checks on only one frame in eight, staggered by character Id, and returns false on all
        // other frames. With Id 3 the check runs on frames 5, 13, 21 and so on.
        return ((Time.frameCount + character.Id) % 8 == 0) && !IsMovable();
    }
    #endregion

    protected IEnumerator GladOrFarmCare()
    {
        character.SetFront();
        // A roll above WipeAfterDestroy waits and then plays Glad; otherwise FarmCare plays. With
        // WipeAfterDestroy 70, rolls 71..99 (29 of 100) choose Glad.
        if (UnityEngine.Random.Range(0, 100) > Param.WipeAfterDestroy) {
            PlayAnimeAsync(CharaAnime.Wait);
            yield return null;

            PlayAnimeAsync(CharaAnime.Glad, UnityEngine.Random.Range(2, 3));
            yield return null;
        } else {
            PlayAnimeAsync(CharaAnime.FarmCare);
            yield return null;
        }
    }

    protected void QuitCurrentState()
    {
        // Both branches exit; without an abort request the character then starts walking.
        if (RequestingAbort()) {
            Exit();
        } else {
            Exit();
            character.ChangeState(CharacterState.Walk);
        }
    }

    public delegate bool SleepAbortConditionDelegate();
    protected void PlaySleepingAnimeWithRequestingAbort(float time, SleepAbortConditionDelegate abortCondition = null)
    {
        RunAsyncAndBlockedResume(_PlaySleepingAnimeWithRequestingAbort(time, abortCondition));
    }

    private IEnumerator _PlaySleepingAnimeWithRequestingAbort(float time, SleepAbortConditionDelegate abortCondition)
    {
        animeManager.PlayLoop(CharaAnime.Sleeping);
        // Sleeps until time runs out, an abort is requested or the optional condition becomes
        // true.
        while (time > 0f &&
               !RequestingAbort() &&
               (abortCondition == null || !abortCondition())) {
            time -= Time.deltaTime;
            yield return null;
        }
    }

    protected IEnumerator JumpToSpaceRoutine()
    {
        // If no nearby cell qualifies, the character is placed at the shop position instead.
        if (!JumpToSpace()) {
            SetPosition(CatController.GetShopPosition());
        }
        yield return null;
    }

    /// <summary>
    /// Points above, left and right of the character that the sleep check samples.
    /// </summary>
    private static readonly Vector3[] sleepAreaOffset = new Vector3[]{
        new Vector3(0f, 0.5f), new Vector3(-0.5f, 0f), new Vector3(0.5f, 0f)
    };
    public bool DoesPossiableSleep()
    {
        // Any sampled grid that is a catwalk or bridge, or that is not passable, forbids sleeping;
        // negative ids (no grid) are ignored.
        foreach (var id in MapController.GetUniqueGrid(GetPosition(), sleepAreaOffset)) {
            if (id < 0) {continue;}

            MapGridController grid = MapController.m_MapGrid[id];
            {
                if (grid.m_ObjectType == MAP_ID.CATWALK || grid.m_ObjectType == MAP_ID.BRIDGE) {
                    return false;
                }
                if (!MapController.IsThroughObject(grid)) { return false;}
            }
        }

        return true;
    }

    protected void ResetUseDecoparsTime()
    {
        // Zeroes the last-use time that TryUseDecoparts measures its cooldown from.
        character.LastUseDecopartsTime = 0L;
    }

    public bool IsAdjusted(Vector2 p)
    {
        // True within 0.05 units on XY (squared 0.0025).
        return ((Vector2)GetPosition() - p).sqrMagnitude < 0.0025f;
    }

    #region move path
    public void MovePathAsync(MovePath path, float speedCoff = 1f)
    {
        RunAsyncAndBlockedResume(_MovePath(path, speedCoff));
    }

    /// <summary>
    /// Each point pushes its own move, and the yield lets that move run before the next point.
    /// </summary>
    IEnumerator _MovePath(MovePath path, float speedCoff)
    {
        foreach (var point in path.points) {
            MovePointAsync(point.position, point.type, speedCoff);
            yield return null;
        }
    }

    public void MovePointAsync(Vector3 p, MovePath.Type type, float speedCoff = 1f)
    {
        RunAsyncAndBlockedResume(_MovePoint(p, type, speedCoff));
    }

    /// <summary>
    /// Walk and run apply the coefficient to the character's speed; a jump faces the point and uses
    /// the default jump speed and height.
    /// </summary>
    IEnumerator _MovePoint(Vector3 p, MovePath.Type type, float speedCoff)
    {
        var oldWalkSpeed = character.WalkSpeed;
        var oldRunSpeed  = character.RunningSpeed;

        switch (type)
        {
        case MovePath.Type.Walk: {
            var sc = speedCoff;
            GotoWalkLinerNoNormalize(p, null, sc);
            yield return null;
        }
            break;
        case MovePath.Type.Running: {
            var sc = speedCoff;
            GotoRunningLinerNoNormalize(p, false, sc);
            yield return null;
        }
            break;
        case MovePath.Type.Jump: {
            SetLookDirection(p);
            PlayJumpMotionAsync(p);
            yield return null;
        }
            break;
        }
    }
    #endregion
}
