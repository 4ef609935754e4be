/*
 * Drives a character through a pumpkin-box decoration. The character jumps into the box, then
 * either sleeps in it or crouches while the lid closes and springs out with the lid's jump
 * animation, and finally leaps out along a curve to an exit point and walks off. DecopartsRoutine
 * reads its offsets, timings and percent rates from FunassyiPear.RoutineParam. It also records the
 * starting position in defaultPosition, which OnFinished later walks back to. The pear's Finish is
 * called at the routine's end and also when the decoration is moved, and the playing flag is
 * cleared in both places.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_FunassyiPear : CharacterState_DecopartsBase
{
    /// <summary>
    /// Captured when DecopartsRoutine starts and used by OnFinished as the walk-back target, so it
    /// is still Vector3.zero if the state finishes before the routine has run.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_FunassyiPear(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_FunassyiPear)
    {
    }

    public override void OnFinished()
    {
        base.GotoWalkLiner(this.defaultPosition, null);
        // The shadow is turned back on here because the spring-out branch of DecopartsRoutine
        // hides it and never restores it itself.
        this.animeManager.SetActiveShadow(true);
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // The base moving routine runs to completion first. Only then is playing cleared and the
        // pear finished, matching what the end of DecopartsRoutine does.
        this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        this.playing = false;
        if (this.decoparts != null)
        {
            (this.decoparts as FunassyiPear).Finish();
        }
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        FunassyiPear.RoutineParam param = (FunassyiPear.RoutineParam)param_;
        FunassyiPear pear = this.decoparts as FunassyiPear;
        // The target points are offsets from the decoration's local position, so they follow the
        // box wherever it is placed.
        this.defaultPosition = this.GetPosition();
        Vector3 entryPos = this.decoparts.transform.localPosition + param.entryPoint;
        Vector3 jumpPos = this.decoparts.transform.localPosition + param.jumpPoint;
        Vector3 sleepPos = this.decoparts.transform.localPosition + param.sleepPoint;
        Vector3 exitPos = this.decoparts.transform.localPosition + param.exitPoint;
        Animation pumpkinBox_LidAnimation = param.pumpkinBox_LidAnimation;
        Animation parentAnimation = param.parentAnimation;
        float sleepMinTime = param.sleepingMinTime;
        float sleepMaxTime = param.sleepingMaxTime;
        float closeMinTime = param.closeMinTime;
        float closeMaxTime = param.closeMaxTime;
        int sleepCloseLibRate = param.sleepLibCloseRate;
        int jumpRate = param.jumpRate;
        this.playing = true;
        this.UpdateCharacterDivision(true);
        pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_open");
        yield return null;
        this.SetDirection(true);
        this.character.SetBack();
        this.PlayJumpMotionAsync(jumpPos, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
        // Random.Range(int, int) excludes its upper bound, so jumpRoll is 0 to 99. With jumpRate
        // 30, rolls 31 to 99 (69 in 100) take the sleep branch, and rolls 0 to 30 take the
        // spring-out branch.
        int jumpRoll = Random.Range(0, 100);
        if (jumpRoll > jumpRate)
        {
            this.SetPosition(sleepPos);
            this.SetDirection(false);
            this.character.SetFront();
            this.animeManager.Play(CharaAnime.SleepBegin, null, false);
            while (this.animeManager.IsPlaying())
            {
                yield return null;
            }
            // The total sleep length is drawn from closeMinTime..closeMaxTime, while the optional
            // lid-closed spell below is drawn from sleepMinTime..sleepMaxTime.
            float sleep_time = Random.Range(closeMinTime, closeMaxTime);
            float sleep_deltatime = 0f;
            this.animeManager.PlayLoop(CharaAnime.Sleeping, false);
            int closeRoll = Random.Range(0, 100);
            // With sleepCloseLibRate 40, rolls 0 to 39 close the lid and play the box's own
            // animation while the character sleeps.
            if (closeRoll < sleepCloseLibRate)
            {
                pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_close");
                parentAnimation.Play("HalloweenPumpkinBoxAnimation");
                float close_time = Random.Range(sleepMinTime, sleepMaxTime);
                float close_deltatime = 0f;
                while (close_deltatime < close_time)
                {
                    close_deltatime += Time.deltaTime;
                    yield return null;
                }
                parentAnimation.Stop();
                pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_open");
                if (pumpkinBox_LidAnimation.isPlaying)
                {
                    yield return null;
                }
            }
            // sleep_deltatime only advances in this loop, so any lid-closed spell above is added
            // on top of sleep_time rather than counted within it. For example, a 3 s close plus a
            // 5 s sleep_time keeps the character asleep about 8 s.
            while (sleep_deltatime < sleep_time)
            {
                sleep_deltatime += Time.deltaTime;
                yield return null;
            }
            this.animeManager.Play(CharaAnime.SleepEnd, null, false);
            while (this.animeManager.IsPlaying())
            {
                yield return null;
            }
        }
        else
        {
            this.animeManager.PlayLoop(CharaAnime.Crouch, false);
            pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_close");
            // The random 3 to 6 second wait only starts once the close clip has finished.
            while (pumpkinBox_LidAnimation.IsPlaying(pumpkinBox_LidAnimation.name + "_close"))
            {
                yield return null;
            }
            float mozomozotime = Random.Range(3f, 6f);
            float mozomozodeltatime = 0f;
            while (mozomozodeltatime < mozomozotime)
            {
                mozomozodeltatime += Time.deltaTime;
                yield return null;
            }
            // The shadow stays hidden through the spring-out and is only restored in OnFinished.
            this.animeManager.SetActiveShadow(false);
            pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_jump");
            this.SetDirection(false);
            this.character.SetFront();
            pear.PlaySE();
            this.animeManager.Play(CharaAnime.FunassyiJumpNyankoSequence, null, false);
            // The starting local height is used as the floor while the character rides up with the
            // lid.
            float nyankodefaultpos = this.character.transform.localPosition.y;
            float time_j = 0f;
            while (pumpkinBox_LidAnimation.IsPlaying(pumpkinBox_LidAnimation.name + "_jump"))
            {
                time_j += Time.deltaTime;
                float yj = 0f;
                // The height tracks the lid at 3.5 units below it, clamped between the starting
                // height and the lid's own height. With a starting height of 0, a lid at 2 gives
                // -1.5, clamped to 0, while a lid at 5 gives 1.5.
                yj = pumpkinBox_LidAnimation.transform.position.y - 3.5f;
                yj = Mathf.Clamp(yj, nyankodefaultpos, pumpkinBox_LidAnimation.transform.position.y);
                Vector3 pos = new Vector3(this.character.transform.localPosition.x, yj, this.character.transform.localPosition.z);
                this.SetPosition(pos);
                // Once the height is pinned at the floor and more than a second has passed, the
                // character is put on jumpPos in a crouch. This repeats each frame until the lid's
                // jump clip ends.
                if (yj == nyankodefaultpos && time_j > 1f)
                {
                    this.SetPosition(jumpPos);
                    this.animeManager.Play(CharaAnime.Crouch, null, false);
                }
                yield return null;
            }
            // The character lingers for a random 2 to 4 seconds before settling back on jumpPos.
            float yointime = Random.Range(2f, 4f);
            float yoindeltatime = 0f;
            while (yoindeltatime < yointime)
            {
                yoindeltatime += Time.deltaTime;
                yield return null;
            }
            this.SetPosition(jumpPos);
            this.animeManager.Play(CharaAnime.Crouch, null, false);
            while (this.animeManager.IsPlaying())
            {
                yield return null;
            }
            pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_open");
            while (pumpkinBox_LidAnimation.isPlaying)
            {
                yield return null;
            }
            yield return null;
        }
        yield return null;
        // This is a quadratic curve from the jump spot to the exit, with its control point at the
        // midpoint raised by twice Character.JumpVector to form the arc.
        Bezier2 bezier = new Bezier2(jumpPos, (jumpPos + exitPos) * 0.5f + Character.JumpVector * 2f, exitPos);
        this.SetDirection(false);
        this.character.SetFront();
        this.animeManager.Play(CharaAnime.Jump1, null, false);
        while (this.animeManager.IsPlaying())
        {
            yield return null;
        }
        this.SetDirection(false);
        this.character.SetFront();
        this.animeManager.Play(CharaAnime.Jump2, null, false);
        // Curve progress is elapsed time over the Jump2 clip length, clamped to 0..1, so the
        // character reaches exitPos when the clip ends and stays there if the clip runs long. For
        // example, 0.3 s into a 0.6 s clip gives v = 0.5.
        float time = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
        float t = 0f;
        while (this.animeManager.IsPlaying())
        {
            float v = Mathf.Clamp01(t / time);
            this.SetPosition(bezier.GetPointAtTime(v));
            t += Time.deltaTime;
            yield return null;
        }
        // The character is snapped to exitPos in case the last frame stopped short of v = 1.
        this.SetPosition(exitPos);
        this.SetDirection(false);
        this.character.SetFront();
        this.animeManager.Play(CharaAnime.Jump3, null, false);
        while (this.animeManager.IsPlaying())
        {
            yield return null;
        }
        yield return null;
        pumpkinBox_LidAnimation.Play(pumpkinBox_LidAnimation.name + "_close");
        // This mirrors OnDecopartsMoving, so both ways out leave playing cleared and the pear
        // finished.
        this.playing = false;
        if (this.decoparts != null)
        {
            (this.decoparts as FunassyiPear).Finish();
        }
        this.GotoWalkLinerNoNormalize(exitPos, null, 1f);
        yield return null;
        yield break;
    }

    /// <summary>
    /// Sets the facing for entering (back, and right when objManager.TurnFlag is set, else left) or
    /// for leaving (front, with left and right swapped), so a turned object mirrors the side.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            this.character.SetBack();
            if (this.objManager.TurnFlag)
            {
                this.character.SetRight();
                return;
            }
            this.character.SetLeft();
        }
        else
        {
            this.character.SetFront();
            if (this.objManager.TurnFlag)
            {
                this.character.SetLeft();
                return;
            }
            this.character.SetRight();
        }
    }
}
