/*
 * Plays a tent sequence: the character runs in through the opened door, slides onto the roof,
 * kneels there, drops to the tent exit and walks off. Every waypoint is the decoration's local
 * position plus an offset from the routine parameter. The start position is kept so OnFinished can
 * walk the character back there. The door is opened and closed around each passage, and the shadow
 * is hidden while the character is on the roof.
 */
using UnityEngine;

public class CharacterState_Decoparts_Tent : CharacterState_DecopartsBase
{
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_Tent(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_Tent)
    {
        // nop
    }

    /// <summary>
    /// Walks back to the position recorded when the routine started, or to the origin if no routine
    /// has run.
    /// </summary>
    public override void OnFinished()
    {
        this.GotoWalkLiner(this.defaultPosition);
        base.OnFinished();
    }

    protected override System.Collections.IEnumerator OnDecopartsMoving()
    {
        // Runs the base handling first, then clears playing, finishes the tent, restores the
        // shadow and resets its door.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);

        this.playing = false;
        if (this.decoparts != null)
        {
            (this.decoparts as Tent).Finish();
        }
        animeManager.SetActiveShadow(true);
        if (this.decoparts != null)
        {
            (this.decoparts as Tent).ResetDoor();
        }

        yield return null;
    }

    protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        Tent.RoutineParam routineParam = (Tent.RoutineParam)param_;
        Tent tent = (Tent)this.decoparts;

        this.defaultPosition = GetPosition();

        Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
        Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
        Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
        Vector3 slidingEndPosition = decoparts.transform.localPosition + routineParam.slidingEndPoint;
        Vector3 tentExitPosition = decoparts.transform.localPosition + routineParam.tentExitPoint;
        Vector3 crouchPosition = decoparts.transform.localPosition + routineParam.crouchPoint;
        Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

        this.playing = true;

        // 演出をOPに被らせない対応
        UpdateCharacterDivision(true);

        // ドアを開ける
        tent.OpenDoor();

        // Faces the slide end point already during the run, so the run and the slide share one
        // heading.
        SetLookDirection(slidingEndPosition);

        // 走る
        animeManager.Play(CharaAnime.Run);
        float now = 0.0f;
        float limit = routineParam.thresholdPointReachTime;
        // Runs from entry to threshold over thresholdPointReachTime seconds; Lerp clamps the
        // last-frame overshoot past 1.
        while (now < limit)
        {
            now += Time.deltaTime;
            Vector3 pos = Vector3.Lerp(entryPosition, thresholdPosition, now / limit);
            SetPosition(pos);
            yield return null;
        }
        yield return null;

        // テントの天井にひざまずき終わる場所までスライディングで行く
        this.GotoTumbleLiner(slidingEndPosition, false);
        yield return null;

        // ドアを閉める
        tent.CloseDoor();

        // The shadow stays hidden from the kneel on the roof until just before the final walk out.
        animeManager.SetActiveShadow(false);

        // 天井にひざまずく
        animeManager.PlayLoop(CharaAnime.Sit);
        this.SetPosition(stayPosition);

        // 演出をOOPに被らせない対応
        UpdateCharacterDivision(false);

        // Faces the exit point, then kneels for stayAnimTime seconds or until abort, plus one
        // fixed second, and then waits for the tent's own animation to end.
        this.SetLookDirection(exitPosition);

        // 暫く止まるアニメーション
        RunAsyncAndBlockedResume(this._FirstStayAnimation(routineParam.stayAnimTime));
        yield return null;
        while (tent.IsAnimating())
        {
            yield return null;
        }

        // 天井から落下する
        animeManager.PlayLoop(CharaAnime.Crouch);
        // Drops from the stay point to the tent exit point over crouchTime seconds, then pins the
        // exact exit point.
        now = 0.0f;
        limit = routineParam.crouchTime;
        while (now < limit)
        {
            now += Time.deltaTime;
            Vector3 pos = Vector3.Lerp(stayPosition, tentExitPosition, now / limit);
            SetPosition(pos);
            yield return null;
        }

        SetPosition(tentExitPosition);

        // ドアを開ける
        tent.OpenDoor();

        // ドア内で構える
        this.SetPosition(crouchPosition);
        // Having jumped straight to the crouch point, holds there for crouchWaitTime seconds
        // before finishing.
        now = 0.0f;
        limit = routineParam.crouchWaitTime;
        while (now < limit)
        {
            now += Time.deltaTime;
            yield return null;
        }

        yield return null;

        this.playing = false;
        if (this.decoparts != null)
        {
            tent.Finish();
        }

        animeManager.SetActiveShadow(true);

        this.GotoWalkLinerNoNormalize(exitPosition);
        yield return null;
    }

    // 入室判定にまつわるものが変な挙動見せるから直す
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        // Entering sets the back view, exiting the front view. With TurnFlag set, entering picks
        // right and exiting picks left, and the reverse without it.
        if (IsEnteringRoom)
        {
            // 入室時
            character.SetBack();

            if (objManager.TurnFlag)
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
            // 退室時
            character.SetFront();

            if (objManager.TurnFlag)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
    }

    protected System.Collections.IEnumerator _FirstStayAnimation(float animTime)
    {
        float now = 0.0f;
        float limit = animTime;
        // The loop ends early on an abort request, but the one-second wait after it always runs.
        while (now < limit && ! RequestingAbort())
        {
            now += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(1.0f);
    }
}
