/*
 * Plays a character's visit to a house decoration in one of two modes chosen by
 * m_Param.actionType. In ENTERING mode the character walks through the door, sits inside with
 * lights and smoke on for a random number of stay animations, then walks out. In RIDE mode it
 * jumps onto the building, sleeps or sits, and jumps back to the entry point. Both modes run as
 * nested coroutines through RunAsyncAndBlockedResume. OnFinished and OnDecopartsMoving restore the
 * shadow and release or reset the decoration.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_TallHouse : CharacterState_DecopartsBase
{
    private TallHouse m_Decoparts;
    private TallHouse.RoutineParam m_Param;

    /// <summary>
    /// Copied from m_Param.entryPoint when the routine starts; OnDecopartsMoving snaps the
    /// character back here, and it stays Vector3.zero if the routine never ran.
    /// </summary>
    private Vector3 m_EntryPos = Vector3.zero;

    public CharacterState_Decoparts_TallHouse(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_TallHouse)
    {
    }

    public override void OnFinished()
    {
        // Base cleanup runs first, then the shadow hidden by the ride mode is restored and the
        // decoration is released with m_Param.useMask.
        base.OnFinished();
        RestoreShadow();
        if (m_Decoparts != null)
        {
            m_Decoparts.Finish(m_Param.useMask);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        // The character is put back at the entry point, and the decoration's scale, rotation and
        // door are reset before the base moving routine runs, so the house is not left
        // mid-animation when it is moved.
        SetPosition(m_EntryPos);
        // 親コンポーネントがスケーリングされていたら戻す
        if (m_Decoparts != null)
        {
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            m_Decoparts.ResetDoor();
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (TallHouse)decoparts;
        m_Param = (TallHouse.RoutineParam)param_;

        m_EntryPos = m_Param.entryPoint;

        // An actionType matching neither case ends the routine with nothing played.
        switch (m_Param.actionType)
        {
            case TallHouse.ActionType.ENTERING:
                // 滞在モード
                RunAsyncAndBlockedResume(this._StayMode(), null, null);
                yield return null;
                break;
            case TallHouse.ActionType.RIDE:
                // 乗り物モード
                RunAsyncAndBlockedResume(this._RideMode(), null, null);
                yield return null;
                break;
        }
    }

    /// <summary>
    /// 初回タップ時の滞在アニメーションを再生
    /// </summary>
    /// <param name="animTime">アニメーション全体にかかる時間</param>
    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        TallHouse decoHouse = (TallHouse)this.decoparts;

        // Adds frame time until animTime is reached; at 60 frames per second an animTime of 2
        // takes about 120 frames. A fixed 1 second pause follows.
        float now = 0.0f;
        float limit = animTime;

        decoHouse.PlayTapAnimation();
        while (now < limit)
        {
            now += Time.deltaTime;
            yield return null; // wait for next frame
        }

        yield return new WaitForSeconds(1.0f); // この間何も表示はしないてぃー
    }

    /// <summary>
    /// 滞在アニメーションを再生
    /// </summary>
    /// <param name="animTime">アニメーション全体にかかる時間</param>
    protected IEnumerator _StayAnimation(float animTime)
    {
        TallHouse decoHouse = (TallHouse)this.decoparts;

        float now = 0.0f;
        float limit = animTime;

        decoHouse.PlayAnimation();
        while (now < limit)
        {
            now += Time.deltaTime;
            yield return null; // wait for next frame
        }

        // Unlike the first play, the pause after each repeat is random, 0.1 to 0.5 seconds.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f)); // この間何も表示はしないてぃー
    }

    /// <summary>
    /// 分割スプライトの方向更新
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        // Entering shows the back view and leaving shows the front view; TurnFlag mirrors the
        // side, so entering faces left when it is set and leaving faces right, and the reverse
        // when it is clear.
        if(IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.TurnFlag)
            {
                character.SetLeft();
            }
            else {
                character.SetRight();
            }
        }
        else
        {
            character.SetFront();
            if (objManager.TurnFlag)
            {
                character.SetRight();
            }
            else {
                character.SetLeft();
            }
        }
    }

    /// <summary>
    /// モード動作：滞在
    /// </summary>
    private IEnumerator _StayMode()
    {
        // Three positions from m_Param: the outside entry point, the door threshold and the spot
        // inside the building.
        Vector3 entryPosition = m_Param.entryPoint;
        Vector3 thresholdPosition = m_Param.thresholdPoint;
        Vector3 stayPosition = m_Param.stayPoint;

        // 立ち絵ベース
        this.UpdateCharacterDivision(true);

        // 立ち止まる
        base.animeManager.Play(CharaAnime.Wait);
        yield return new WaitForSeconds(0.5f);

        // 操作ロック
        m_Decoparts.RequestLockAnimation(true);
        // After the lock request above, waits until IsAnimating clears before the door opens.
        while (m_Decoparts.IsAnimating())
        {
            yield return null; // 次フレーム待機用
        }

        m_Decoparts.OpenDoor(); // ドアを開ける

        // しきいまで移動
        this.GotoRunningLinerNoNormalize(thresholdPosition, false, 1.0f);
        yield return null;

        // 建物内に移動する
        this.GotoRunningLinerNoNormalize(stayPosition, false, 1.0f);
        yield return null;

        m_Decoparts.CloseDoor(); // ドアを閉める

        // 操作ロック_解除
        m_Decoparts.RequestLockAnimation(false);

        // 状態遷移：滞在中
        this.playing = true;

        // ライト＆煙点灯
        m_Decoparts.SetLight(true);
        m_Decoparts.SetSmog(true);

        // 座る
        base.animeManager.Play(CharaAnime.Sit);
        // The seated position is nudged 0.1 along Vector3.forward, and the matching Vector3.back
        // nudge before standing cancels it, so the character ends where it sat down.
        Vector3 sitDownPosition = this.character.transform.localPosition;
        sitDownPosition += (Vector3.forward * 0.1f); // 重ならないようにオフセット
        base.SetPosition(sitDownPosition);

        // 対面で座る
        this.UpdateCharacterDivision(false);

        this.RunAsyncAndBlockedResume(this._FirstStayAnimation(m_Param.stayAnimTime), null, null);
        yield return null;

        // 滞在アニメーションを２度づつ再生する
        int stayCount = UnityEngine.Random.Range(m_Param.minStayCount, m_Param.maxStayCount);
        // Integer Random.Range excludes maxStayCount, so a minStayCount of 2 and a maxStayCount of
        // 4 give 2 or 3 repeats; an abort request stops further repeats, but the exit sequence
        // still plays.
        while (stayCount > 0 && !this.RequestingAbort())
        {
            this.RunAsyncAndBlockedResume(this._StayAnimation(m_Param.stayAnimTime), null, null);
            yield return null;

            --stayCount;
        }

        // 操作ロック
        m_Decoparts.RequestLockAnimation(true);
        // Before leaving, waits under a fresh animation lock until the decoration is idle and
        // CanExitRoom reports true.
        while (m_Decoparts.IsAnimating() || m_Decoparts.CanExitRoom() == false)
        {
            yield return null; // 次フレーム待機用
        }

        // 立つ
        Vector3 sitUpPosition = this.character.transform.localPosition;
        sitUpPosition += (Vector3.back * 0.1f); // 位置を元に戻す
        base.SetPosition(sitUpPosition);

        // 状態遷移：滞在終了
        this.playing = false;

        // ライト＆煙消灯
        m_Decoparts.SetLight(false);
        m_Decoparts.SetSmog(false);

        m_Decoparts.OpenDoor(); // ドアを開ける

        // しきいに移動
        this.GotoRunningLinerNoNormalize(thresholdPosition, false, 1.0f);
        yield return null;

        // 外に移動
        this.GotoRunningLinerNoNormalize(entryPosition, false, 1.0f);
        yield return null;

        // 正規化
        this.SetNormalizePosition();

        m_Decoparts.CloseDoor(); // ドアを閉める

        // 操作ロック_解除
        m_Decoparts.RequestLockAnimation(false);

        // 幸せアニメ
        int randomResult = Random.Range(0, 4);
        // Range(0, 4) yields 0 to 3, and 3 falls to default, so about one exit in four plays no
        // extra animation; case 2 chains Tumble into Surprise.
        switch (randomResult)
        {
            case 0:
                this.PlayAnimeAsync(CharaAnime.Glad,false);
                yield return null;
                break;
            case 1:
                this.PlayAnimeAsync(CharaAnime.FarmCare,false);
                yield return null;
                break;
            case 2:
                this.PlayAnimeAsync(CharaAnime.Tumble,false);
                yield return null;

                this.PlayAnimeAsync(CharaAnime.Surprise,false);
                yield return null;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// モード動作：乗り物
    /// </summary>
    private IEnumerator _RideMode()
    {
        Vector3 entryPosition = m_Param.entryPoint;

        Vector3 landingPosition = m_Param.landingPoint;
        Vector3 sleepPosition = m_Param.sleepPoint;
        Vector3 sitPosition = m_Param.sitPoint;
        // Point on the line from landing to seat at the fraction sitStartTiming; with 0.5 it lies
        // halfway, and the sit-down slides from here onto sitPosition.
        Vector3 middlePosition = Vector3.Lerp(landingPosition, sitPosition, m_Param.sitStartTiming);

        // 影カット
        this.HideShadow();

        // しきいに移動
        base.SetLookDirection(landingPosition);
        // The shadow hidden above stays off for the whole ride; only RestoreShadow in OnFinished
        // or OnDecopartsMoving brings it back.
        this.PlayJumpMotionAsync(landingPosition);
        yield return null;

        // ドアまで歩く
        base.SetLookDirection(sleepPosition);
        this.GotoWalkLinerNoNormalize(sleepPosition);
        yield return null;

        // Range(0, 2) returns 0 or 1, an even choice between sleeping and sitting.
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:
                // いびきなし
                this.SetDirection(true);
                this.PlayAnimeAsync(CharaAnime.SleepBegin);
                yield return null;

                animeManager.PlayLoop(CharaAnime.Sleeping);

                {
                    float now = 0.0f;
                    float limit = UnityEngine.Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec);

                    // Sleep lasts a random minSleepSec to maxSleepSec seconds and is cut short
                    // when an abort is requested.
                    while (now < limit)
                    {
                        if (this.RequestingAbort())
                        {
                            break;
                        }

                        now += Time.deltaTime;

                        yield return null; // wait for next frame
                    }
                }

                this.PlayAnimeAsync(CharaAnime.SleepEnd);
                yield return null;
                break;
            case 1:
                // 座る
                if (landingPosition.y < sleepPosition.y)
                {
                    // Facing depends on whether the landing point lies below the sleep point in y.
                    this.SetDirection(true);
                }
                else
                {
                    this.SetDirection(false);
                }

                base.animeManager.Play(CharaAnime.Sitdown);
                {
                    float now = 0.0f;
                    float limit = m_Param.sitTime;

                    while (now < limit)
                    {
                        now += Time.deltaTime;

                        // now / limit goes past 1 on the last frame, but Vector3.Lerp clamps it,
                        // so the slide stops on sitPosition; a sitTime of 0 skips the slide.
                        this.SetPosition(Vector3.Lerp(middlePosition, sitPosition, now / limit));

                        yield return null; // wait for next frame
                    }
                }

                base.animeManager.PlayLoop(CharaAnime.Sit);
                base.WaitForSecondWithRequestingAbort( UnityEngine.Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec));
                yield return null;

                // 座るやめ
                base.animeManager.Play(CharaAnime.Situp);
                {
                    float now = 0.0f;
                    float limit = m_Param.sitTime;

                    while (now < limit)
                    {
                        now += Time.deltaTime;

                        this.SetPosition(Vector3.Lerp(sitPosition, middlePosition, now / limit));

                        yield return null; // wait for next frame
                    }
                }

                this.SetPosition(middlePosition);
                break;
            default:
                break;
        }

        // しきいに移動
        base.SetLookDirection(landingPosition);
        // The way back mirrors the way in: the character walks to the landing point, then jumps to
        // the entry point.
        this.GotoWalkLinerNoNormalize(landingPosition);
        yield return null;

        // ドアに移動
        base.SetLookDirection(entryPosition);
        this.PlayJumpMotionAsync(entryPosition);
        yield return null;

        yield return null;
    }
}
