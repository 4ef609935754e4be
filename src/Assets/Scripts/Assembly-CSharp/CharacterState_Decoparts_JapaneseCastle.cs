/*
 * Runs a character's visit to the castle decoration in one of two ways, chosen by the routine
 * parameter. In ENTERING mode the character walks in through the door, sits and waits a random
 * number of stay cycles, then leaves. In RIDE mode it jumps along an arc onto the decoration,
 * sleeps a random time, and jumps back. The decoration's door animations are locked and unlocked
 * around each door use. OnFinished and OnDecopartsMoving put back the decoration's state and the
 * character's position when the character is taken out part way.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_JapaneseCastle : CharacterState_DecopartsBase
{
    private JapaneseCastle m_Decoparts;

    private JapaneseCastle.RoutineParam m_Param;

    /// <summary>
    /// Remains Vector3.zero until DecopartsRoutine has run; OnDecopartsMoving puts the character
    /// back here.
    /// </summary>
    private Vector3 m_EntryPos = Vector3.zero;

    public CharacterState_Decoparts_JapaneseCastle(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_JapaneseCastle)
    {
    }

    //独自のOnFinishedにすることでOn場Viewから出たされた時コントローラーをリリースさせられます。
    public override void OnFinished()
    {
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

        // Puts the character back at the entry point before the base move, so it does not stay
        // inside the castle or up on the ride spot.
        SetPosition(m_EntryPos);

        if (m_Decoparts != null)
        {
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            m_Decoparts.ResetDoor();
        }

        //移動中は移動前のキャラの子として移動するが、移動後はwolrdに戻す。
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (JapaneseCastle)decoparts;
        m_Param = (JapaneseCastle.RoutineParam)param_;

        m_EntryPos = m_Param.entryPoint;

        Vector3 thresholdPosition = decoparts.transform.localPosition + m_Param.thresholdPoint;
        Vector3 stayPosition = decoparts.transform.localPosition + m_Param.stayPoint;

        // Any action type other than ENTERING and RIDE ends the routine with no action.
        switch (m_Param.actionType)
        {
            case JapaneseCastle.ActionType.ENTERING:
                RunAsyncAndBlockedResume(_StayMode());
                yield return null;
                break;

            case JapaneseCastle.ActionType.RIDE:
                RunAsyncAndBlockedResume(_RideMode());
                yield return null;
                break;
        }
    }

    /// <summary>
    /// ベースとなるとになるおうちの滞在時間
    /// </summary>

    //最初の滞在アニメーション(タップモーション
    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        var decoHouse = (JapaneseCastle)this.decoparts;
        float now = 0;
        float limit = animTime;

        //タップモーションの再生
        decoHouse.PlayTapAnimation();
        while (now < limit)
        {
            now += Time.deltaTime;

            yield return null;
        }

        yield return new WaitForSeconds(1.0f);

    }
    //その後の滞在アニメーション(待機モーション)
    protected IEnumerator _StayAnimation(float animTime)
    {
        var decoHouse = (JapaneseCastle)this.decoparts;
        float now = 0;
        float limit = animTime;

        //待機モーションの再生
        decoHouse.PlayAnimation();

        while (now < limit)
        {
            now += Time.deltaTime;

            yield return null;
        }
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));

    }

    /// <summary>
    /// おうちの部屋入場時、退場時のカメラへのキャラの映りこみが不自然になるので
    /// 扉の位置によって前後左右を変えて対応する
    /// </summary>
    /// <param name="IsEnteringRoom"></param>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.TurnFlag)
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
            if (objManager.TurnFlag)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
    }

    /// <summary>
    /// 階段状態の処理
    /// </summary>
    private IEnumerator _StayMode()
    {
        //Paramの初期化
        Vector3 entryPosition = this.m_Param.entryPoint;
        Vector3 thresholdPosition = this.m_Param.thresholdPoint;
        Vector3 stayPosition = this.m_Param.stayPoint;

        //ドア開き時のキャラの描画が不自然になるので前後左右を扉の位置によって変えてやる
        UpdateCharacterDivision(true);

        //入場準備
        animeManager.Play(CharaAnime.Wait);
        yield return new WaitForSeconds(0.5f);

        //操作がロックされたりロックが解除されるまで
        m_Decoparts.RequestLockAnimation(true);
        while (m_Decoparts.IsAnimating())
        {
            yield return null;
        }

        //入り口での処理　入り扉オープン、キャラ入場退場、閉じるモーションopen...in...out...close          
        RunAsyncAndBlockedResume(m_Decoparts.PlayOpenDoorAnimation());
        yield return null;

        GotoRunningLinerNoNormalize(thresholdPosition);
        yield return null;

        GotoRunningLinerNoNormalize(stayPosition);
        yield return null;

        RunAsyncAndBlockedResume(m_Decoparts.PlayCloseDoorAnimation());
        yield return null;



        m_Decoparts.RequestLockAnimation(false);


        playing = true;
        m_Decoparts.SetLight(true);
        m_Decoparts.SetSmog(true);

        //ドア閉じ時のキャラの描画が不自然になるので前後左右を扉の位置によって変えてやる
        animeManager.Play(CharaAnime.Sit);

        Vector3 sitDownPosition = character.transform.localPosition;
        {
            // Moves the character 0.1 units along z while it sits; the same amount is taken back
            // when it stands up.
            sitDownPosition += Vector3.forward * 0.1f;
            this.SetPosition(sitDownPosition);
        }
        UpdateCharacterDivision(false);


        //滞在開始の処理
        RunAsyncAndBlockedResume(this._FirstStayAnimation(m_Param.stayAnimTime));
        yield return null;
        // Random.Range with ints leaves out the maximum, so the number of repeats runs from
        // minStayCount to maxStayCount - 1. An abort request stops the repeats early.
        int stayCount = UnityEngine.Random.Range(m_Param.minStayCount, m_Param.maxStayCount);
        while (stayCount > 0 && !this.RequestingAbort())
        {
            RunAsyncAndBlockedResume(this._StayAnimation(m_Param.stayAnimTime));
            yield return null;
            stayCount--;
        }


        //会話モード終了時、扉オープンモーション時にキャラの位置を修正
        m_Decoparts.RequestLockAnimation(true);
        
        // The character waits here until the decoration is not animating and CanExitRoom returns
        // true.
        while (m_Decoparts.IsAnimating() || m_Decoparts.CanExitRoom() == false)
        {
            yield return null;
        }

        Vector3 sitUpPosition = character.transform.localPosition;
        {
            sitUpPosition += Vector3.back * 0.1f;
            this.SetPosition(sitUpPosition);
        }
        
        //退場準備

        playing = false;
        m_Decoparts.SetLight(false);
        m_Decoparts.SetSmog(false);


        RunAsyncAndBlockedResume(m_Decoparts.PlayOpenDoorAnimation());
        yield return null;

        GotoRunningLinerNoNormalize(thresholdPosition);
        yield return null;
        GotoRunningLinerNoNormalize(entryPosition);
        yield return null;
        SetNormalizePosition();

        RunAsyncAndBlockedResume(m_Decoparts.PlayCloseDoorAnimation());
        yield return null;

        m_Decoparts.RequestLockAnimation(false);

        // The range gives 0 to 3; a 3 matches no case, so about one exit in four has no reaction
        // animation.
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
    }

    /// <summary>
    /// 煙突状態の処理
    /// </summary>
    private IEnumerator _RideMode()
    {
        HideShadow();
        Vector3 entryPosition = m_Param.entryPoint;
        Vector3 landingPosition = m_Param.landingPoint;
        Vector3 sleepPosition = m_Param.sleepPoint;

        var bezier = new Bezier2(entryPosition, (entryPosition + landingPosition) / 2 + Character.JumpVector * 2f, landingPosition);

        // Direction bit 1 is set when the target is further along x, and bit 2 when it is further
        // along y. The direction is set again after Jump1, as the wait for that animation may
        // change it.
        character.Direction = (Character.DIRECTION)((entryPosition.x < landingPosition.x ? 1 : 0) | (entryPosition.y < landingPosition.y ? 2 : 0));

        PlayAnimeAsync(CharaAnime.Jump1);
        yield return null;

        character.Direction = (Character.DIRECTION)((entryPosition.x < landingPosition.x ? 1 : 0) | (entryPosition.y < landingPosition.y ? 2 : 0));

        animeManager.Play(CharaAnime.Jump2);

        float endTime = animeManager.GetAnimeLength(CharaAnime.Jump2);
        // t / endTime runs from 0 toward 1 over the Jump2 animation. The SetPosition that follows
        // places the character exactly at the end of the curve, which the last frame may not have
        // reached.
        for (float t = 0f; t < endTime; )
        {
            SetPosition(bezier.GetPointAtTime(t / endTime));
            t += Time.deltaTime;

            yield return null;
        }

        SetPosition(bezier.GetPointAtTime(1f));

        PlayAnimeAsync(CharaAnime.HalfSitting);
        yield return null;

        yield return new WaitForSeconds(0.2f);

        SetLookDirection(sleepPosition);
        GotoWalkLinerNoNormalize(sleepPosition);
        yield return null;

        SetDirection(true);
        PlayAnimeAsync(CharaAnime.SleepBegin);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Sleeping);
        // Float Random.Range gives a sleep time between minSleepSec and maxSleepSec; an abort
        // request cuts the sleep short.
        float sleepTime = UnityEngine.Random.Range(m_Param.minSleepSec, m_Param.maxSleepSec);
        for (float t = 0f; t < sleepTime; )
        {
            if (RequestingAbort())
            {
                break;
            }

            t += Time.deltaTime;
            yield return null;
        }

        PlayAnimeAsync(CharaAnime.SleepEnd);
        yield return null;

        SetLookDirection(landingPosition);
        GotoWalkLinerNoNormalize(landingPosition);
        yield return null;

        bezier = new Bezier2(landingPosition, (landingPosition + entryPosition) / 2 + Character.JumpVector * 2f, entryPosition);

        // On the way back both direction bits are inverted, as the flight goes from landingPoint
        // to entryPoint.
        character.Direction = (Character.DIRECTION)((entryPosition.x < landingPosition.x ? 0 : 1) | (entryPosition.y < landingPosition.y ? 0 : 2));
        PlayAnimeAsync(CharaAnime.Jump1);
        yield return null;

        character.Direction = (Character.DIRECTION)((entryPosition.x < landingPosition.x ? 0 : 1) | (entryPosition.y < landingPosition.y ? 0 : 2));
        animeManager.Play(CharaAnime.Jump2);

        endTime = animeManager.GetAnimeLength(CharaAnime.Jump2);
        for (float t = 0f; t < endTime; )
        {
            SetPosition(bezier.GetPointAtTime(t / endTime));
            t += Time.deltaTime;
            yield return null;
        }

        SetPosition(entryPosition);
        PlayAnimeAsync(CharaAnime.Jump3);
        yield return null;

        yield return null;
    }
}
