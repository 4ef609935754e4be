/*
 * Drives a character through a tea-room decoration in one of two scripted modes chosen by the
 * routine parameter. In the first it sits briefly at a seat point. In the second it enters through
 * a door, sits to drink, and leaves again. DecopartsRoutine caches the TeaRoom, its parameter and
 * the entry point in fields. OnFinished and OnDecopartsMoving reuse those fields to finish the
 * decoration, restore the shadow and put the character back at the entry point. Door sequences are
 * bracketed by lock requests on the decoration, and the entering mode waits on IsAnimating and
 * CanExitRoom before passing the door.
 */
using UnityEngine;

public class CharacterState_Decoparts_TeaRoom : CharacterState_DecopartsBase
{
    public CharacterState_Decoparts_TeaRoom(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_TeaRoom)
    {
        // nop
    }

    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();
        // m_Decoparts is set only once DecopartsRoutine has run, so finishing before that skips
        // Finish. The mask flag comes from the same cached parameter.
        if (m_Decoparts != null)
        {
            m_Decoparts.Finish(m_Param.useMask);
        }
    }

    protected override System.Collections.IEnumerator OnDecopartsMoving()
    {
        // Puts the character back at the cached entry point and resets the decoration's scale,
        // rotation, door and window before the base handling runs.
        RestoreShadow();
        SetPosition(m_EntryPos);

        if (m_Decoparts != null)
        {
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            m_Decoparts.ResetDoor();
            m_Decoparts.CloseWindow();
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);

        yield return null;
    }

    /// <summary>
    /// Cached by DecopartsRoutine and null until the first routine starts.
    /// </summary>
    TeaRoom m_Decoparts;
    TeaRoom.RoutineParam m_Param;
    /// <summary>
    /// Entry point from the routine parameter. It is used as given, with no offset from the
    /// decoration's position, and is reused as the return target in both modes and in
    /// OnDecopartsMoving.
    /// </summary>
    Vector3 m_EntryPos = Vector3.zero;
    protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (TeaRoom)decoparts;
        m_Param     = (TeaRoom.RoutineParam)param_;
        m_EntryPos  = m_Param.entryPoint;

        // Any action type other than SIT or ENTERING leaves the routine with nothing to do.
        switch (m_Param.actionType)
        {
            case TeaRoom.ActionType.SIT:
                RunAsyncAndBlockedResume(_SitMode(), null, null);
                yield return null;
                break;
            case TeaRoom.ActionType.ENTERING:               
                RunAsyncAndBlockedResume(_StayMode(), null, null);
                yield return null;
                break;
        }
    }

    // 入室判定にまつわるものが変な挙動見せるから直す
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        // Entering sets the back view and exiting the front view. TurnFlag picks the side,
        // mirrored between the cases: entering with TurnFlag gives left, exiting with TurnFlag
        // gives right.
        if (IsEnteringRoom)
        {
            // 入室時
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
            // 退室時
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

    #region // 椅子に座る処理
    System.Collections.IEnumerator _SitMode()
    {
        var param          = m_Param.sittingParams;

        var fromPosition   = m_Param.entryPoint;
        var toPosition     = param.sitPoint;

        // Faces LEFT when the seat lies at a larger x than the entry point, otherwise RIGHT. For
        // example, entry x 2 and seat x 5 gives LEFT.
        var sitDirection   = (Character.DIRECTION)(fromPosition.x < toPosition.x ? Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT);
        character.Direction = sitDirection;

        // 椅子に座る
        animeManager.Play(CharaAnime.Sitdown, null, false);

        float t = 0.0f;
        float time = 0.5f;
        // Slides from entry to seat over 0.5 seconds. t / time can pass 1 on the last frame, which
        // Vector3.Lerp clamps, and the SetPosition after the loop pins the exact seat.
        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(fromPosition, toPosition, t / time));
            yield return null;
        }

        // 座る
        animeManager.PlayLoop(CharaAnime.Sit, false);
        // Sits at the seat, then waits a random 10 to 20 seconds through the abort-aware wait
        // helper before turning back toward the entry point.
        SetPosition(toPosition);

        // 待つ
        WaitForSecondWithRequestingAbort(Random.Range(10.0f, 20.0f));
        yield return null;

        SetLookDirectionLR(fromPosition, false);
               
        // 立ち上がる
        animeManager.Play(CharaAnime.Situp, null, false);
        t = 0.0f;
        // Standing up takes half as long as sitting down, 0.25 seconds, moving from seat back to
        // entry.
        time = 0.25f;
        while (t < time)
        {
            t += Time.deltaTime;
            SetPosition(Vector3.Lerp(toPosition, fromPosition, t / time));
            yield return null;
        }

        SetPosition(fromPosition);

        // 歩いて戻る
        GotoWalkLinerNoNormalize(fromPosition);
        yield return null;
    }


    #endregion

    #region // 入室処理
    System.Collections.IEnumerator _StayMode()
    {
        var param = m_Param.enteringParams;

        // 入室 →　紅茶を飲む　→　退室　のながれで行う
        var thresholdPosition = param.thresholdPoint;
        var stayPosition      = param.stayPoint;

        var teaPosition = param.teaPoint;
        // Point 80 percent of the way from the stay point to the tea point. With stay x 0 and tea
        // x 10 it lies at x 8, and the character walks there before sliding into the seat.
        var middlePosition = Vector3.Lerp(stayPosition, teaPosition, 0.8f);
        {
            //演出をOPに被らせない対応
            UpdateCharacterDivision(true);

            // ドアの前で立ち止まって待つ
            animeManager.Play(CharaAnime.Wait, null, false);
            yield return new WaitForSeconds(0.5f);

            // ドアを開ける
            m_Decoparts.RequestLockAnimation(true);

            // The lock taken just before is held until after the door closes again, and this loop
            // waits for any running decoration animation to end before the door opens.
            while(m_Decoparts.IsAnimating()){
                yield return null;
            }
            RunAsyncAndBlockedResume(m_Decoparts.OpenDoor(), null, null);
            yield return null;

            // 入り口へ
            GotoRunningLinerNoNormalize(thresholdPosition);
            yield return null;

            // 走りで到達
            GotoRunningLinerNoNormalize(stayPosition);
            yield return null;

            // ドアを閉める
            RunAsyncAndBlockedResume(m_Decoparts.CloseDoor(), null, null);
            yield return null;
            m_Decoparts.RequestLockAnimation(false);

            // playing is true only from the closed door on entry until the walk back to the stay
            // point.
            playing = true;

            // ライトをつける
            m_Decoparts.SetLight(true);           

            // スモッグをつける
            m_Decoparts.SetSmog(true);

            // 向き補正
            character.Direction = stayPosition.x < teaPosition.x ? 
            Character.DIRECTION.RIGHT : Character.DIRECTION.LEFT;


            // 椅子を歩いて通り過ぎる演出の不具合を対応
            GotoWalkLinerNoNormalize(middlePosition);
            yield return null;

            // 座る方向
            SetDirection(true);    

            animeManager.Play(CharaAnime.Sitdown, null, false);
            float t = 0.0f;
            // Sitting down and standing up both take sitTime. If it is zero or less the sitting
            // loop is skipped and the character sits at the middle point.
            float time = param.sitTime;
            while (t < time)
            {
                t += Time.deltaTime;
                SetPosition(Vector3.Lerp(middlePosition, teaPosition, t / time));
                yield return null;
            }

            // 座る
            animeManager.PlayLoop(CharaAnime.Sit, false);
                   
            // 紅茶を飲んでいるようなアニメーション
            WaitForSecondWithRequestingAbort(Random.Range(param.minStaySec, param.maxStaySec));
            yield return null;

            // 立ち上がる
            animeManager.Play(CharaAnime.Situp, null, false);
            // After the random stay between minStaySec and maxStaySec, stands up over sitTime from
            // the tea point back to the middle point.
            t = 0.0f;
            time = param.sitTime;
            while (t < time)
            {
                t += Time.deltaTime;
                SetPosition(Vector3.Lerp(teaPosition, middlePosition, t / time));
                yield return null;
            }

            // かしこまり
            SetPosition(middlePosition);

            // 出口に向かって歩き出す
            m_Decoparts.RequestLockAnimation(true);
            // Leaving waits until the decoration is not animating and reports that exiting is
            // allowed, with the animation lock taken again for the exit door sequence.
            while(m_Decoparts.IsAnimating() || ! m_Decoparts.CanExitRoom())
            {
                yield return null;
            }
            // Faces LEFT when the tea point lies at a larger x than the stay point, the reverse of
            // the turn made before walking in.
            character.Direction = stayPosition.x < teaPosition.x ? 
                                  Character.DIRECTION.LEFT : Character.DIRECTION.RIGHT;
            GotoWalkLinerNoNormalize(stayPosition);
            yield return null;

            playing = false;

            // ライトを消す
            m_Decoparts.SetLight(false);
            // スモッグを消す
            m_Decoparts.SetSmog(false);

            // ドアを開ける
            RunAsyncAndBlockedResume(m_Decoparts.OpenDoor(), null, null);
            yield return null;

            // 入り口へ
            GotoRunningLinerNoNormalize(thresholdPosition);
            yield return null;

            // 初期位置まで戻る
            GotoRunningLinerNoNormalize(m_EntryPos);
            yield return null;

            // Position normalization is applied only once the character is back at the entry
            // point, after the NoNormalize moves.
            SetNormalizePosition();

            // ドアを閉める
            RunAsyncAndBlockedResume(m_Decoparts.CloseDoor(), null, null);
            yield return null;
            m_Decoparts.RequestLockAnimation(false);

            // ランダムアニメーションイベントを1つ再生する

            switch(Random.Range(0, 4))
            {
                // Random.Range with integer bounds excludes the upper bound, giving 0 to 3. Each
                // of the three reactions has a one-in-four chance, and the remaining quarter plays
                // nothing.
                case 0:
                    PlayAnimeAsync(CharaAnime.Glad, false);
                    yield return null;
                    break;
                case 1:
                    PlayAnimeAsync(CharaAnime.FarmCare, false);
                    yield return null;
                    break;
                case 2:
                    PlayAnimeAsync(CharaAnime.Tumble, false);
                    yield return null;
                    PlayAnimeAsync(CharaAnime.Surprise, false);
                    yield return null;
                    break;
                default:
                    break;
            }
            
        }
    }
    #endregion
}
