/*
 * Runs the scripted visits a character makes to decoration parts: bouncing on a trampoline,
 * climbing into a tree house, drumming on two turret variants, and the two visitor states of
 * characters drawn in to drum alongside. Each deco state takes a routine parameter from the part,
 * turns its offsets into positions relative to the part's local position, and steps through
 * animations and coroutine segments in a fixed order. `playing` and `Finish` are how each state
 * tells the part it is in use and done. `OnFinished` and `OnDecopartsMoving` undo the position,
 * scale, shadow and part state when the visit ends or the part is moved mid-routine. A turret's
 * `SummonVisitor` and `LeaveVisitor` bracket the visitor states, which keep drumming only while
 * their turret reports `Playing`.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Bounces the character on a trampoline part: one arcing jump onto the pad, a random number of
/// spring-driven bounces, then an arcing jump off to a random entry point.
/// </summary>
public class CharacterState_Decoparts_Trampoline : CharacterState_DecopartsBase
{//'Trampoline'
    /// <summary>
    /// Kept in a field because both the landing spot and the exit points come from it across
    /// several coroutines.
    /// </summary>
    private Trampoline.RoutineParam routineParam;
    /// <summary>
    /// Spot on the pad, in the pad's parent space, where the first arc lands and the last arc
    /// starts.
    /// </summary>
    private Vector3 jumpPosition = Vector3.zero;
    /// <summary>
    /// Character position before the visit; `OnDecopartsMoving` puts the character back here.
    /// </summary>
    private Vector3 beginPosition = Vector3.zero;
    private Transform charaTransform;
    private Transform shadow;
    /// <summary>
    /// Resting local offset of the shadow; every jump writes shadow positions relative to it and
    /// restores it at the end.
    /// </summary>
    private Vector3 shadowLocalPosition;
    private Trampoline trampoline;
    /// <summary>
    /// Start and end world positions the shadow slides between during an arc jump, set by
    /// `_ResetShadowParam`.
    /// </summary>
    private Vector3 shadowBeginPositon;
    private Vector3 shadowEndPosition;
    /// <summary>
    /// Vertical bounce state shared by every `_Jump()` call, so each bounce continues from where
    /// the last one stopped.
    /// </summary>
    private float velocity;
    private float positionY;
    /// <summary>
    /// Pad position after the first jump; every bounce offset is added to this, not to the live
    /// position.
    /// </summary>
    private Vector3 basePositon = Vector3.zero;
    public CharacterState_Decoparts_Trampoline(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_Trampoline) { }
    /// <summary>
    /// Static, so it is shared by every character; it is set after a finished session outside the
    /// friend island, and nothing here clears it.
    /// </summary>
    public static bool Used = false;
    /// <summary>
    /// Lets the trampoline end its own in-use state once the character's state ends.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();
        if (decoparts != null)
        {
            ((Trampoline)decoparts).Finish();
        }
    }
    /// <summary>
    /// Runs when the pad is moved mid-visit: it puts the character back where it started and undoes
    /// the squash scale and shadow shift before the base handling runs.
    /// </summary>
    protected override System.Collections.IEnumerator OnDecopartsMoving()
    {
        SetPosition(beginPosition);
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
        }
        if (shadow != null)
        {
            shadow.localPosition = shadowLocalPosition;
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // The three casts assume the routine was started by a `Trampoline` with its own param
        // type; any other type throws `InvalidCastException`.
        routineParam = (Trampoline.RoutineParam)param_;
        Vector3 basePosition = decoparts.transform.localPosition;
        beginPosition = GetPosition();
        trampoline = (Trampoline)decoparts;
        charaTransform = character.transform;
        // The shadow child is looked up by name; `shadowLocalPosition` and every jump assume it
        // exists.
        shadow = character.transform.Find("Shadow");
        jumpPosition = basePosition + routineParam.jumpPosition;
        shadowLocalPosition = shadow.localPosition;
        // First arc from the character's current spot onto `jumpPosition`.
        RunAsyncAndBlockedResume(_FirstJump());
        yield return null;
        basePositon = GetPosition();
        positionY = 0;
        velocity = 0;
        character.SetFront();
        playing = true;
        trampoline.Jumping = true;
        // The integer `Range` excludes its upper bound, so this gives 4 to 9 bounces.
        int jumpCount = UnityEngine.Random.Range(4, 10);
        // An abort request is only checked between whole bounces, so the current bounce always
        // finishes.
        while (jumpCount > 0 && !RequestingAbort())
        {
            RunAsyncAndBlockedResume(_Jump());
            yield return null;
            --jumpCount;
        }
        playing = false;
        // Clears any squash left from the final bounce before the exit arc.
        decoparts.transform.localScale = new Vector3(1, 1, 1);
        // Exit target is one of the entry points, picked at random, relative to the pad position
        // read at routine start.
        RunAsyncAndBlockedResume(_LastJump(basePosition + routineParam.entryPoint[UnityEngine.Random.Range(0, routineParam.entryPoint.Length)]));
        yield return null;
        trampoline.Jumping = false;
        if (FriendIslandController.In() == false)
        {
            Used = true;
        }
        // On abort the glad animation is skipped and the routine just ends.
        if (RequestingAbort() == false)
        {
            GladAndQuit();
            yield return null;
        }
        yield break;
    }
    /// <summary>
    /// Simulates one bounce with a spring model on `positionY`. Each frame splits the delta time of
    /// the first frame into 16 sub-steps; for example, dt = 0.016 gives dt2 = 0.001. Above zero
    /// only `param1` acts. At or below zero while moving down or still, `param1` plus `positionY *
    /// param2` act as a spring; while moving up, `param3` pushes. The routine returns on the first
    /// sub-step above zero after the character has been airborne, dipped and started rising again.
    /// </summary>
    protected IEnumerator _Jump()
    {//Jump sequence
        bool quit1 = false;
        bool quit2 = false;
        // Each bounce scales the spring and push terms by a random 0.9 to 1.1, so bounces differ
        // slightly.
        float param2 = trampoline.param2 * UnityEngine.Random.Range(0.9f, 1.1f);
        float param3 = trampoline.param3 * UnityEngine.Random.Range(0.9f, 1.1f);
        // Sampled once, so every frame of this bounce uses the same step size whatever the real
        // frame time.
        float dt = Time.deltaTime;
        for (; ; )
        {
            Vector3 position = base.GetPosition();
            int partition = 16;
            float dt2 = dt / partition;
            for (int d = 0; d < partition; ++d)
            {
                if (positionY > 0)
                {
                    velocity += trampoline.param1 * dt2;
                    // Marks that the airborne phase has happened during this bounce.
                    quit1 = true;
                    if (quit2)
                    {
                        yield break;
                    }
                }
                else
                {
                    if (velocity <= 0)
                    {
                        velocity += (trampoline.param1 + positionY * param2) * dt2;
                    }
                    else
                    {
                        velocity += (param3) * dt2;
                        if (quit1)
                        {
                            // Marks the upward push after an airborne phase; the next sub-step
                            // above zero ends the bounce.
                            quit2 = true;
                        }
                    }
                }
                positionY += velocity * dt2;
            }
            Vector3 jump = Character.JumpVector;
            // Only while at or below zero is the pad squashed; in the air it keeps unit scale.
            if (positionY > 0)
            {
                decoparts.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
            else
            {
                // Squash ratio from the depth, capped at `param5`; width changes by `r * param6`
                // and height by `r`.
                float r = Mathf.Min(positionY / trampoline.param4, trampoline.param5);
                decoparts.transform.localScale = new Vector3(1.0f - r * trampoline.param6, 1.0f - r, 1.0f);
                // Below zero the depth component of the jump vector is dropped, so only the height
                // changes while the pad is pressed.
                jump.z = 0;
            }
            Vector3 pos = jump * positionY;
            SetPosition(pos + basePositon);
            // The character's offset is subtracted from the shadow so the shadow stays put on the
            // ground.
            shadow.localPosition = shadowLocalPosition - pos;
            yield return null;
        }
    }
    /// <summary>
    /// Start is the shadow's current world spot; end is that spot moved by the local-space
    /// displacement from the character to `target`.
    /// </summary>
    void _ResetShadowParam(Vector3 target)
    {
        shadowBeginPositon = character.transform.position + shadowLocalPosition;
        shadowEndPosition = character.transform.position + (target - charaTransform.localPosition) + shadowLocalPosition;
    }
    /// <summary>
    /// Places the shadow at fraction `a` (0 to 1) along the same start-to-end line that
    /// `_Jump(from, target)` uses.
    /// </summary>
    void _ShadowLeap(float a)
    {
        shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, a);
    }
    IEnumerator _FirstJump()
    {
        Vector3 fromPosition = charaTransform.localPosition;
        // Faces the character from its spot toward a point one unit above the pad before jumping
        // on.
        character.Direction = character.GetDirectionByVector(_GetCenter() - fromPosition);
        PlayAnimeAsync(CharaAnime.Jump1, true);
        yield return null;
        RunAsyncAndBlockedResume(_Jump(fromPosition, jumpPosition));
        yield return null;
    }
    /// <summary>
    /// Pad local position raised by `Vector3.up`; used only to pick the facing for the two arc
    /// jumps.
    /// </summary>
    Vector3 _GetCenter()
    {
        return decoparts.transform.localPosition + Vector3.up;
    }
    IEnumerator _LastJump(Vector3 target)
    {
        // Faces away from the pad center toward the exit target.
        character.Direction = character.GetDirectionByVector(target - _GetCenter());
        RunAsyncAndBlockedResume(_Jump(jumpPosition, target));
        yield return null;
        PlayAnimeAsync(CharaAnime.Jump3, true);
        yield return null;
    }
    /// <summary>
    /// Moves the character along a quadratic Bezier over one play of `Jump2`. The control point is
    /// the midpoint raised by `JumpVector * JumpHeight`, which sets the arc's height. The shadow
    /// slides in a straight line in step with it.
    /// </summary>
    IEnumerator _Jump(Vector3 from, Vector3 target)
    {
        _ResetShadowParam(target);
        animeManager.Play(CharaAnime.Jump2, null, false);
        float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
        Bezier2 bezier = new Bezier2(from, (from + target) * 0.5f + Character.JumpVector * character.JumpHeight, target);
        // `t` only grows by frame time, so the last frame can stop short of `a = 1`; the two lines
        // after the loop snap the character and shadow to the end.
        for (float t = 0; t <= time; t += Time.deltaTime)
        {
            float a = Mathf.Clamp01(t / time);
            charaTransform.localPosition = bezier.GetPointAtTime(a);
            shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, a);
            yield return null;
        }
        shadow.localPosition = shadowLocalPosition;
        charaTransform.localPosition = target;
    }
}

/// <summary>
/// Takes the character into a tree house: it waits for the door, climbs or jumps in, sits for a
/// random number of stay animations, then jumps back out and plays a random ending animation.
/// </summary>
public class CharacterState_Decoparts_TreeHouse : CharacterState_DecopartsBase
{
    private TreeHouse.RoutineParam routineParam;
    public CharacterState_Decoparts_TreeHouse(Character chara, CharacterAnimeManager anime) : base(chara, anime, CharacterState.Decoparts_TreeHouse) { }
    /// <summary>
    /// Character position at routine start, restored by `OnDecopartsMoving`.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;
    /// <summary>
    /// `useFlag` goes back to the house, and the shadow hidden during the visit is turned back on.
    /// </summary>
    public override void OnFinished()
    {
        base.OnFinished();
        if (decoparts != null)
        {
            ((TreeHouse)decoparts).Finish(routineParam.useFlag);
            animeManager.SetActiveShadow(true);
        }
    }
    /// <summary>
    /// Runs when the house is moved mid-visit: it returns the character, resets the house's scale,
    /// rotation and door, and turns the shadow back on.
    /// </summary>
    protected override System.Collections.IEnumerator OnDecopartsMoving()
    {
        SetPosition(defaultPosition);
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            ((TreeHouse)decoparts).ResetDoor();
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        animeManager.SetActiveShadow(true);
        yield return null;
    }
    protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (TreeHouse.RoutineParam)param_;
        TreeHouse decoHouse = (TreeHouse)decoparts;
        // Entry, threshold and stay points are offsets from the house position at routine start;
        // the threshold point is not used later.
        defaultPosition = GetPosition();
        Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
        Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
        Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
        UpdateCharacterDivision(true);
        animeManager.Play(CharaAnime.Wait, null, false);
        yield return new WaitForSeconds(0.5f);
        // 入室前の一旦待ち
        decoHouse.RequestLockAnimation(true);
        // Holds the character until the house stops animating, so opening the door is not lost in
        // a running animation.
        while (decoHouse.IsAnimating())
        {
            yield return null;
        }
        decoHouse.OpenDoor();
        animeManager.SetActiveShadow(false);
        UnityEngine.Vector3[] stairs = decoHouse.getStairsPos();
        // Two separate rolls: with more than one stair, 50% jump up every stair, 40% (0.5 × 0.8)
        // jump only to the last stair, and the other 10% jump straight to the landing spot; with
        // one stair or none, the landing jump is the only path.
        if (UnityEngine.Random.Range(0, 100) < 50 && stairs.Length > 1) { // 階段飛び
            for (int i = 0; i < stairs.Length; i++)
            {
                PlayJumpMotionAsync(stairs[i], 14.4f, 0.3f);
                yield return null;
            }
            GotoRunningLinerNoNormalize(decoHouse.getMiddlePosition());
            yield return null;
            GotoRunningLinerNoNormalize(stayPosition);
            yield return null;
        }
        else if (UnityEngine.Random.Range(0, 100) < 80 && stairs.Length > 1) { // 最後の階段のみ
            PlayJumpMotionAsync(stairs[stairs.Length - 1], 10.8f, 0.4f);
            yield return null;
            GotoRunningLinerNoNormalize(decoHouse.getMiddlePosition());
            yield return null;
            GotoRunningLinerNoNormalize(stayPosition);
            yield return null;
        }
        else { // ジャンプ飛び
            // 着地地点へ飛び移る
            PlayJumpMotionAsync(decoHouse.getLandingPosition(), 10.8f, 0.1f);
            yield return null;
            // 着地地点から真ん中へ
            GotoRunningLinerNoNormalize(decoHouse.getMiddlePosition());
            yield return null;
        }
        // ドアが入るのでドア部分までは出さない
        decoHouse.CloseDoor();
        decoHouse.RequestLockAnimation(false);
        // Snaps to the stay point when a movement path stopped short of it.
        if (character.transform.localPosition != stayPosition)
        {
            SetPosition(stayPosition);
        }
        playing = true;
        animeManager.Play(CharaAnime.Sit, null, false);
        // Moves the character 0.1 forward in depth for sitting; the exit step moves it 0.1 back,
        // which cancels out.
        Vector3 sitDownPosition = character.transform.localPosition;
        sitDownPosition += Vector3.forward * 0.1f;
        SetPosition(sitDownPosition);
        UpdateCharacterDivision(false);
        RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
        yield return null;
        // Integer `Range` excludes `maxStayCount`, so the count runs from `minStayCount` to
        // `maxStayCount - 1`; equal bounds give exactly that count.
        int stayCount = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount);
        while (stayCount > 0 && !RequestingAbort())
        {
            RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
            yield return null;
            --stayCount;
        }
        // 退室中はアニメーションを拾えなくなるので退室可能まで待つ
        decoHouse.RequestLockAnimation(true);
        // Also waits for `CanExitRoom`, so the character does not leave before the house allows
        // it.
        while (decoHouse.IsAnimating() || decoHouse.CanExitRoom() == false)
        {
            yield return null;
        }
        // ドアのキャラとの重なりのために腰を下ろすのはドアを出してから
        Vector3 sitUpPosition = character.transform.localPosition;
        sitUpPosition += Vector3.back * 0.1f;
        SetPosition(sitUpPosition);
        playing = false;
        decoHouse.OpenDoor();
        GotoWalkLinerNoNormalize(decoHouse.getMiddlePosition());
        yield return null;
        SetPosition(decoHouse.getMiddlePosition() + new UnityEngine.Vector3(0, 0, NORMALIZE_POSITION_REVISION));
        SetLookDirection(entryPosition);
        animeManager.SetActiveShadow(false);
        // The shadow is hidden for the jump from the door to the entry point and turned back on
        // after landing.
        PlayJumpMotionAsync(entryPosition, DEFAULT_JUMP_SPEED, 0.01f);
        yield return null;
        animeManager.SetActiveShadow(true);
        decoHouse.CloseDoor();
        decoHouse.RequestLockAnimation(false);
        // 70688
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0:
                PlayAnimeAsync(CharaAnime.Glad);
                yield return null;
                break;
            case 1:
                PlayAnimeAsync(CharaAnime.FarmCare);
                yield return null;
                break;
            case 2:
                PlayAnimeAsync(CharaAnime.Tumble);
                yield return null;
                PlayAnimeAsync(CharaAnime.Surprise);
                yield return null;
                break;
        }
        yield break;
    }
    /// <summary>
    /// First stay: plays the house's tap animation, waits `animTime` of frame time, then a further
    /// second; for example, `animTime` 2 gives about 3 s.
    /// </summary>
    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        TreeHouse decoHouse = (TreeHouse)decoparts;
        float now = 0.0f;
        float limit = animTime;
        decoHouse.PlayTapAnimation();
        while (now < limit)
        {
            now += Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(1.0f);
    }
    /// <summary>
    /// Later stays use the regular house animation and a shorter random 0.1 to 0.5 s pause.
    /// </summary>
    protected IEnumerator _StayAnimation(float animTime)
    {
        TreeHouse decoHouse = (TreeHouse)decoparts;
        float now = 0.0f;
        float limit = animTime;
        decoHouse.PlayAnimation();
        while (now < limit)
        {
            now += Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
    }
    /// <summary>
    /// Entering faces the character away with the side chosen by the part's `TurnFlag`; leaving
    /// faces front with the opposite side.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom == true)
        {
            character.SetBack();
            if (objManager.TurnFlag == true)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
        else
        {
            character.SetFront();
            if (objManager.TurnFlag == true)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
    }
}
/// <summary>
/// Drumming on a turret: an arc jump in to the drum point, a loop of drumming and turret motion for
/// a random time while visitors are invited, then an arc jump out and a walk to the exit point.
/// </summary>
public class CharacterState_Decoparts_Turret : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_Turret(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_Turret) { }
    /// <summary>
    /// Position before the visit; `OnFinished` walks the character back here before ending the
    /// state.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;
    public override void OnFinished()
    {
        base.GotoWalkLiner(defaultPosition, null); // 寄り道元から離れる用に復帰
        base.OnFinished();
    }
    /// <summary>
    /// Runs when the turret is moved: after the base handling it clears `playing` and tells the
    /// turret to finish.
    /// </summary>
    protected override System.Collections.IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        playing = false;
        if (decoparts != null)
        {
            ((Turret)decoparts).Finish();
        }
        yield return null;
    }
    protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
    {//Hit
        Turret.RoutineParam routineParam = (Turret.RoutineParam)param_;
        Turret turret = (Turret)decoparts;
        // Entry, drum and exit points are offsets from the turret position at routine start.
        defaultPosition = GetPosition();
        Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
        Vector3 drumPosition = decoparts.transform.localPosition + routineParam.drumPoint;
        Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
        // Set before any movement, so the turret counts as in use through the whole approach.
        playing = true;
        UpdateCharacterDivision(true);
        // start 88139
        Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + drumPosition) * 0.5f + Character.JumpVector * 2f, drumPosition);
        SetDirection(false);
        character.SetFront();
        animeManager.Play(CharaAnime.Jump1, null, false);
        // キャラ移動開始前に終わってしまうので、アニメが終了してから着手し始める
        while (animeManager.IsPlaying())
        {
            yield return null;
        }
        SetDirection(false);
        character.SetFront();
        animeManager.Play(CharaAnime.Jump2, null, false);
        // Progress is clamped to 1 because the frame-time sum can pass the animation length before
        // `IsPlaying` turns false.
        float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
        float t = 0f;
        while (animeManager.IsPlaying())
        {
            float a = Mathf.Clamp01(t / time);    // バグ修正(a > 1.0が画面上に反映されていた)
            SetPosition(bezier.GetPointAtTime(a));
            t += Time.deltaTime;
            yield return null;
        }
        // Puts the character at the curve's end in case the animation finished before progress
        // reached 1.
        SetPosition(bezier.GetPointAtTime(1.0f));
        SetDirection(false);
        character.SetFront();
        animeManager.Play(CharaAnime.Jump3, null, false);
        while (animeManager.IsPlaying())
        {
            yield return null;
        }
        SetDirection(false);
        character.SetFront();
        SetPosition(drumPosition);
        // Invites another character to join; `LeaveVisitor` below ends that.
        turret.SummonVisitor(character);
        // star waiting loop 
        animeManager.PlayLoop(CharaAnime.Drum, false);
        // 太鼓と同期できていなかったので修正
        EL_Singleton<SoundManager>.GetInstance().PlayLoop(SoundManager.SE.Drum, turret.GetComponent<ObjectManager>().m_MapId);
        EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1);
        // Float `Range` includes both bounds, so the drum time runs from `drumTimeMin` to
        // `drumTimeMax`.
        float sittime = UnityEngine.Random.Range(routineParam.drumTimeMin, routineParam.drumTimeMax);
        float now = 0f;
        float counter = 0f;
        while (now < sittime && !RequestingAbort())
        {
            // `counter` trails `now` by whole seconds, so "TurretMove" plays on the second frame
            // and then about once each second; for example, in a 3.5 s session it plays at about 0
            // s, 1 s, 2 s and 3 s.
            if (counter < now)
            {
                turret.transform.animation.Play("TurretMove");
                counter++;
            }
            now += Time.deltaTime;
            yield return null;
        }
        yield return null;
        // end waiting loop 
        turret.LeaveVisitor();
        // Exit arc, built the same way as the entry arc, from the drum point to the exit point.
        Bezier2 bezier2 = new Bezier2(drumPosition, (drumPosition + exitPosition) * 0.5f + Character.JumpVector * 2f, exitPosition);
        SetDirection(true);
        character.SetBack();
        animeManager.Play(CharaAnime.Jump1, null, false);
        while (animeManager.IsPlaying())
        {
            yield return null;
        }
        SetDirection(true);
        character.SetBack();
        animeManager.Play(CharaAnime.Jump2, null, false);
        time = animeManager.GetAnimeLength(CharaAnime.Jump2);
        t = 0f;
        while (animeManager.IsPlaying())
        {
            float a = Mathf.Clamp01(t / time);   // バグ修正(a > 1.0が画面上に反映されていた)
            SetPosition(bezier2.GetPointAtTime(a));
            t += Time.deltaTime;
            yield return null;
        }
        SetPosition(exitPosition);
        animeManager.Play(CharaAnime.Jump3, null, false);
        while (animeManager.IsPlaying())
        {
            yield return null;
        }
        // end 88139
        yield return null;
        playing = false;
        if (decoparts != null)
        {
            ((Turret)decoparts).Finish();
        }
        // After the turret is released the character walks on from the exit point.
        GotoWalkLinerNoNormalize(exitPosition);
        yield return null;
    }
    /// <summary>
    /// Same idea as in the tree house, but with the left and right choices swapped for each
    /// `TurnFlag` value.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom == true)
        {
            character.SetBack();
            if (objManager.TurnFlag == true)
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
            if (objManager.TurnFlag == true)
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
/// <summary>
/// Same visit as the turret state for the `Turret2` part, with its own loop sound and the shadow
/// hidden during each arc jump.
/// </summary>
public class CharacterState_Decoparts_Turret2 : CharacterState_DecopartsBase
{//Deco2
    public CharacterState_Decoparts_Turret2(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_Turret2) { }
    private Vector3 defaultPosition = Vector3.zero;
    public override void OnFinished()
    {
        base.GotoWalkLiner(defaultPosition, null); // 寄り道元から離れる用に復帰
        base.OnFinished();
    }
    protected override System.Collections.IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        playing = false;
        // 元に戻す
        RestoreShadow();
        if (decoparts != null)
        {
            ((Turret2)decoparts).Finish();
        }
        yield return null;
    }
    protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
    {//Hit
        Turret2.RoutineParam routineParam = (Turret2.RoutineParam)param_;
        Turret2 turret2 = (Turret2)decoparts;
        defaultPosition = GetPosition();
        Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
        Vector3 drumPosition = decoparts.transform.localPosition + routineParam.drumPoint;
        Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
        playing = true;
        UpdateCharacterDivision(true);
        // start 88139
        Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + drumPosition) * 0.5f + Character.JumpVector * 2f, drumPosition);
        SetDirection(false);
        character.SetFront();
        // Hidden for the whole entry jump; shown again once the character stands on the drum
        // point.
        animeManager.SetActiveShadow(false);    // 影を非表示
        animeManager.Play(CharaAnime.Jump1, null, false);
        // キャラ移動開始前に終わってしまうので、アニメが終了してから着手し始める
        while (animeManager.IsPlaying())
        {
            yield return null;
        }
        SetDirection(false);
        character.SetFront();
        animeManager.Play(CharaAnime.Jump2, null, false);
        float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
        float t = 0f;
        while (animeManager.IsPlaying())
        {
            float a = Mathf.Clamp01(t / time);   // バグ修正(a > 1.0が画面上に反映されていた)
            SetPosition(bezier.GetPointAtTime(a));
            t += Time.deltaTime;
            yield return null;
        }
        SetPosition(bezier.GetPointAtTime(1.0f));
        SetDirection(false);
        character.SetFront();
        animeManager.Play(CharaAnime.Jump3, null, false);
        while (animeManager.IsPlaying())
        {
            yield return null;
        }
        SetDirection(false);
        character.SetFront();
        SetPosition(drumPosition);
        animeManager.SetActiveShadow(true); // 影を再表示
        turret2.SummonVisitor(character);
        // star waiting loop 
        animeManager.PlayLoop(CharaAnime.Drum, false);
        EL_Singleton<SoundManager>.GetInstance().PlayLoop(SoundManager.SE.Torret2, turret2.GetComponent<ObjectManager>().m_MapId);
        EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1);
        float sittime = UnityEngine.Random.Range(routineParam.drumTimeMin, routineParam.drumTimeMax);
        float now = 0f;
        float counter = 0f;
        while (now < sittime && !RequestingAbort())
        {
            if (counter < now)
            {
                turret2.transform.animation.Play("TurretMove");
                counter++;
            }
            now += Time.deltaTime;
            yield return null;
        }
        yield return null;
        // end waiting loop 
        turret2.LeaveVisitor();
        Bezier2 bezier2 = new Bezier2(drumPosition, (drumPosition + exitPosition) * 0.5f + Character.JumpVector * 2f, exitPosition);
        SetDirection(true);
        character.SetBack();
        // Hidden again for the exit jump and shown after the final landing animation.
        animeManager.SetActiveShadow(false);    // 影を非表示
        animeManager.Play(CharaAnime.Jump1, null, false);
        while (animeManager.IsPlaying())
        {
            yield return null;
        }
        SetDirection(true);
        character.SetBack();
        animeManager.Play(CharaAnime.Jump2, null, false);
        time = animeManager.GetAnimeLength(CharaAnime.Jump2);
        t = 0f;
        while (animeManager.IsPlaying())
        {
            float a = Mathf.Clamp01(t / time);   // バグ修正(a > 1.0が画面上に反映されていた)
            SetPosition(bezier2.GetPointAtTime(a));
            t += Time.deltaTime;
            yield return null;
        }
        SetPosition(exitPosition);
        animeManager.Play(CharaAnime.Jump3, null, false);
        while (animeManager.IsPlaying())
        {
            yield return null;
        }
        // end 88139
        yield return null;
        // 元に戻す
        animeManager.SetActiveShadow(true);
        playing = false;
        if (decoparts != null)
        {
            ((Turret2)decoparts).Finish();
        }
        GotoWalkLinerNoNormalize(exitPosition);
        yield return null;
    }
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom == true)
        {
            character.SetBack();
            if (objManager.TurnFlag == true)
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
            if (objManager.TurnFlag == true)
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
/// <summary>
/// Joins a drumming turret as a visitor: runs to the turret, loops drumming or cheering animations
/// while the turret plays, and then cheers and records the use time or sometimes shows anger.
/// </summary>
public class CharacterState_Decoparts_TurretVisitor : CharacterStateBase
{
    private Turret turret;
    public CharacterState_Decoparts_TurretVisitor(Character chara, CharacterAnimeManager anime) :
        base(chara, anime, CharacterState.Decoparts_TurretVisitor, CharacterStateType.Play)
    {
        // Marks this state as delayed-move for the character's routine handling.
        RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
    }
    /// <summary>
    /// Continues only while the turret exists (a destroyed Unity object compares equal to null),
    /// still reports `Playing`, and no abort is requested.
    /// </summary>
    bool _IsContinued()
    {
        return turret != null && turret.Playing && RequestingAbort() == false;
    }
    public override IEnumerator Routine(object param_, bool resumed)
    {
        Turret.VisitorParam param = (Turret.VisitorParam)param_;
        turret = param.turret;
        // Runs to the turret's object at the given offset before any checks.
        GotoRunning(turret.GetComponent<ObjectManager>(), param.offset, false);
        yield return null;
        if (turret == null)
        { // なにかの事故でいなくなってしまったので離れる
            PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
            QuitCurrentState();
            yield return null;
        }
        bool played = false;
        while (_IsContinued())
        {
            // Values 0 to 99, so drumming plays 80% of the time and the glad animation 20%.
            int random = UnityEngine.Random.Range(0, 100);
            played = true;
            if (random < 80)
            {
                PlayAnimeAsync(CharaAnime.DrumNoTool);
            }
            else
            {
                PlayAnimeAsync(CharaAnime.GladMute);
            }
            yield return null;
            // After each animation the character faces front, randomly turned left or right.
            character.SetFront();
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
        // The ending counts as a success only when the loop ran at least once and no abort was
        // requested.
        bool abort = RequestingAbort() || !played;
        if (turret != null && !abort)
        {
            PlayAnimeAsync(CharaAnime.GladMute, 5); // glad mute1 and action reset to blink
            yield return null;
            // Recorded only on success, so a failed or aborted visit does not update the last-use
            // time.
            character.LastUseDecopartsTime = GameController.GetNowTime();
        }
        else if (UnityEngine.Random.Range(0, 100) < 70)
        {
            PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
        }
        QuitCurrentState();
        yield return null;
    }
}
/// <summary>
/// 青大会落葉ツボの踊る側。
/// </summary>
public class CharacterState_Decoparts_TurretVisitor2 : CharacterStateBase
{
    /// <summary>
    /// Target turret; the visitor ends its loop once this is destroyed or stops playing.
    /// </summary>
    private Turret2 turret2;
    public CharacterState_Decoparts_TurretVisitor2(Character chara, CharacterAnimeManager anime) :
        base(chara, anime, CharacterState.Decoparts_TurretVisitor2, CharacterStateType.Play)
    {
        RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
    }
    /// <summary>
    /// 継続可能であるかを報づる。
    /// </summary>
    /// <returns>continued</returns>
    bool _IsContinued()
    {
        return turret2 != null && turret2.Playing && RequestingAbort() == false;
    }
    public override IEnumerator Routine(object param_, bool resumed)
    {
        Turret2.VisitorParam param = (Turret2.VisitorParam)param_;
        turret2 = param.turret2;
        // Action and exit points are offsets from the turret position when the visit starts; the
        // entry point matches the run-to offset.
        Vector3 basePosition = turret2.transform.localPosition;
        Vector3 entryPosition = basePosition + param.offset;
        Vector3 actionPosition = basePosition + param.actionPoint;
        Vector3 exitPosition = basePosition + param.exitPoint;
        GotoRunning(turret2.GetComponent<ObjectManager>(), param.offset, false);
        yield return null;
        // drum point direction
        character.Direction = (entryPosition.x > actionPosition.x ? (Character.DIRECTION.RIGHT | Character.DIRECTION.DOWN) : (Character.DIRECTION.LEFT | Character.DIRECTION.DOWN));
        PlayJumpMotionAsync(actionPosition);
        yield return null;
        if (turret2 == null)
        { // なにかの事故でいなくなってしまったので離れる
            PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
            QuitCurrentState();
            yield return null;
        }
        // Same drum loop and ending rules as the first visitor state.
        bool played = false;
        while (_IsContinued())
        {
            int random = UnityEngine.Random.Range(0, 100);
            played = true;
            if (random < 80)
            {
                PlayAnimeAsync(CharaAnime.DrumNoTool);
            }
            else
            {
                PlayAnimeAsync(CharaAnime.GladMute);
            }
            yield return null;
            character.SetFront();
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
        bool abort = RequestingAbort() || !played;
        if (turret2 != null && !abort)
        {
            PlayAnimeAsync(CharaAnime.GladMute, 5); // glad mute1 and action reset to blink
            yield return null;
            // back to from
            character.Direction = (entryPosition.x > actionPosition.x ? (Character.DIRECTION.LEFT | Character.DIRECTION.UP) : (Character.DIRECTION.RIGHT | Character.DIRECTION.UP));
            PlayJumpMotionAsync(exitPosition);
            yield return null;
            character.LastUseDecopartsTime = GameController.GetNowTime();
        }
        else if (UnityEngine.Random.Range(0, 100) < 70)
        {
            PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
            // back to from
            character.Direction = (entryPosition.x > actionPosition.x ? (Character.DIRECTION.LEFT | Character.DIRECTION.UP) : (Character.DIRECTION.RIGHT | Character.DIRECTION.UP));
            PlayJumpMotionAsync(exitPosition);
            yield return null;
        }
        QuitCurrentState();
        yield return null;
    }
}
