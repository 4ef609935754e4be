/*
 * Runs one participant of the wedding scene (groom, bride, priest or guest) as a character state.
 * DecopartsRoutine stores the WeddingPlace and its RoutineParam, then starts the coroutine for the
 * role given in the param. Each role coroutine registers itself on the shared WeddingPlace, moves
 * through that role's layout points, and then polls the WeddingPlace's m_State, waiting while it
 * stays in each phase before taking the next step. The public m_Has... flags record how far this
 * character has got, so other code can read them. OnFinished and OnDecopartsMoving undo the
 * registration and call Finish; only OnFinished, and only for the groom, also stops the BGM.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WeddingPlace : CharacterState_DecopartsBase
{
    /// <summary>
    /// Both fields are assigned together in DecopartsRoutine; the cleanup methods test only
    /// m_Decoparts and then read m_Param, so the two are expected to be set as a pair.
    /// </summary>
    private WeddingPlace      m_Decoparts     = null;
    private WeddingPlace.RoutineParam m_Param = null;
    /// <summary>
    /// Progress flags. Groom and bride set every flag except m_HasSitDown; the priest sets start,
    /// ready and finish at once after reaching its main point; a guest sets only m_HasSitDown.
    /// </summary>
    public  bool     m_HasArrivedStartPoint   = false;
    public  bool     m_HasArrivedTurnPoint    = false;
    public  bool     m_HasArrivedMainPoint    = false;
    public  bool     m_HasReadyToPlayBGM      = false;
    public  bool     m_HasFinishBGM           = false;
    public  bool     m_HasArrivedExitPoint    = false;
    public  bool     m_HasSitDown             = false;

    public CharacterState_Decoparts_WeddingPlace(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_WeddingPlace)
    {
    }
    /// <summary>
    /// Turns the shadow back on before releasing the role, then lets the base state finish last.
    /// </summary>
    public override void OnFinished()
    {
        animeManager.SetActiveShadow(true);
        RestoreShadow();

        if (m_Decoparts != null)
        {
            // Clears this character's slot so the groom and bride waiting loops see the role as
            // empty again.
            UnregistRoleType();
            m_Decoparts.Finish(m_Param.useMask);
            // The groom requests the BGM, so it is also the role that stops it when leaving early.
            if (m_Param.roleType == WeddingPlace.RoleType.GROOM)
            {
                // グルームだったら曲を止める
                m_Decoparts.RequestStopBGM();
            }
        }
        base.OnFinished();
    }
    /// <summary>
    /// Does the same cleanup as OnFinished when the decoration is moved, except that it does not
    /// stop the BGM, then hands over to the base routine.
    /// </summary>
    protected override IEnumerator OnDecopartsMoving()
    {
        animeManager.SetActiveShadow(true);
        RestoreShadow();

        if (m_Decoparts != null)
        {
            UnregistRoleType();
            m_Decoparts.Finish(m_Param.useMask);
        }
        return base.OnDecopartsMoving();
    }
    /// <summary>
    /// Groom, bride and priest each hold a single slot that is nulled; guests are removed from the
    /// list by reference. Any other role is ignored.
    /// </summary>
    private void UnregistRoleType()
    {
        switch (m_Param.roleType)
        {
            case WeddingPlace.RoleType.GROOM:
                m_Decoparts.m_GroomChara = null;
                break;
            case WeddingPlace.RoleType.BRIDE:
                m_Decoparts.m_BrideChara = null;
                break;
            case WeddingPlace.RoleType.PRIEST:
                m_Decoparts.m_PriestChara = null;
                break;
            case WeddingPlace.RoleType.GUEST:
                m_Decoparts.m_GuestCharas.Remove(this);
                break;
            default:
                // 例外なので何もしない
                break;
        }
    }
    /// <summary>
    /// Both casts use 'as', so an object of another type gives null rather than throwing here. The
    /// role coroutine is started through RunAsyncAndBlockedResume, and an unknown role starts
    /// nothing.
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = decoparts as WeddingPlace;
        m_Param = param_ as WeddingPlace.RoutineParam;
        switch (m_Param.roleType)
        {
            case WeddingPlace.RoleType.GROOM:
                RunAsyncAndBlockedResume(_GroomMainRoutine());
                yield return null;
                break;
            case WeddingPlace.RoleType.BRIDE:
                RunAsyncAndBlockedResume(_BrideMainRoutine());
                yield return null;
                break;
            case WeddingPlace.RoleType.PRIEST:
                RunAsyncAndBlockedResume(_PRIEST());
                yield return null;
                break;
            case WeddingPlace.RoleType.GUEST:
                RunAsyncAndBlockedResume(_GUEST());
                yield return null;
                break;
            default:
                // 例外なので何もしない
                break;
        }

        yield return null;
    }
    /// <summary>
    /// The groom registers, runs to the start point, waits for the scene to gather, then follows
    /// the shared phases: turn point, main point, BGM, vows pose, then exit. If the gathering wait
    /// times out, the groom leaves heartbroken instead.
    /// </summary>
    private IEnumerator _GroomMainRoutine()
    {
        WeddingPlace.Groom decoGroom = m_Decoparts.m_GroomParam;
        // 登録する
        m_Decoparts.m_GroomChara              = this;
        // 始点に移動
        GotoRunningLinerNoNormalize(TransPoint(decoGroom.startPoint));
        yield return null;
        m_HasArrivedStartPoint = true;

        // 待つ
        bool isCancel   = false;
        // time counts the whole wait against m_WaitSitDownTime; oneSecAction is a one-second
        // ticker. At 60 fps it passes 1 after about 61 frames and is reset to 0, dropping the
        // remainder, so each tick is slightly over a second.
        float time      = 0;
        float oneSecAction = 0;
        animeManager.PlayLoop(CharaAnime.Wait);
        while (m_Decoparts.m_State == WeddingPlace.State.GO_TO_STARTPOINT)
        {
            time += UnityEngine.Time.deltaTime;
            oneSecAction += UnityEngine.Time.deltaTime;
            // 花子を呼ぼうか
            if (1 < oneSecAction)
            {
                oneSecAction = 0;
                // Asks for more cats on each tick while the bride or priest slot is empty or fewer
                // than 12 guests are registered.
                if (m_Decoparts.m_BrideChara == null || m_Decoparts.m_PriestChara   == null || m_Decoparts.m_GuestCharas.Count < 12)
                {
                   CatController.GotoFreeCatToDecoparts(this.objManager, false, 10);
                }
                // Random.Range with int bounds excludes the upper bound, so each facing is 0 or 1
                // with equal odds.
                this.character.SetLeftOrRight(Random.Range(0, 2) == 0);
                this.character.SetFrontOrBack(Random.Range(0, 2) == 0);
            }

            // The timeout is checked only while the state is still GO_TO_STARTPOINT. Once the
            // scene moves on, the loop exits without cancelling.
            if (m_Decoparts.m_WaitSitDownTime < time)
            {
                isCancel = true;
                break;
            }
            yield return null;
        }
        if (isCancel)
        {
            // Faces the exit before the heartbroken animation, so the character looks the way it
            // is about to run.
            SetLookDirection(TransPoint(decoGroom.endPoint)); 
            PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);   yield return null;
            this.GotoRunningLinerNoNormalize(TransPoint(decoGroom.endPoint));
            yield return null;
        }
        else
        {
            while (m_Decoparts.m_State == WeddingPlace.State.WAIT_SITDOWN)
            {
                // 花子が来るまで待つ
                yield return null;
            }
            this.GotoWalkLinerNoNormalize(TransPoint(decoGroom.turnPoint));
            yield return null;
            animeManager.PlayLoop(CharaAnime.Wait);
            m_HasArrivedTurnPoint = true;
            while (m_Decoparts.m_State == WeddingPlace.State.TO_TURN_POINT_GROOM_BRIDE)
            {
                yield return null;
            }
            // あとは...出よう BGMを流そう
            m_Decoparts.RequestPlayBGM();
            GotoWalkLinerNoNormalize(TransPoint(decoGroom.mainPoint), null, 1.5f);
            yield return null;
            animeManager.PlayLoop(CharaAnime.Wait);
            m_HasArrivedMainPoint = true;
            while (m_Decoparts.m_State == WeddingPlace.State.ENTERING_GROOM_BRIDE)
            {
                yield return null;
            }
            // bgmの時間分待つ
            yield return new WaitForSeconds(m_Decoparts.m_BGMTime); m_HasReadyToPlayBGM = true;
            while (m_Decoparts.m_State == WeddingPlace.State.READY_BGM)
            {
                yield return null;
            }
            // Turns toward the bride's current local position, read from the registered bride
            // character.
            SetLookDirection(m_Decoparts.m_BrideChara.character.transform.localPosition);                       yield return new WaitForSeconds(1.0f);
            m_HasFinishBGM = true;
            while (m_Decoparts.m_State == WeddingPlace.State.PLAYING_BGM)
            {
                yield return null;
            }
            // みんな終わったら音楽を止める
            m_Decoparts.RequestStopBGM();

            SetLookDirection(TransPoint(m_Decoparts.m_LookTargetBackDownPoint));                                yield return null;
            WaitForSecondWithRequestingAbort(2);                    yield return null;
            PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false); yield return null;
            // The heart animation is requested only by the groom, while the sign pose loops.
            animeManager.PlayLoop(CharaAnime.SigPose);              m_Decoparts.RequestHeartAnimation();
            WaitForSecondWithRequestingAbort(2);                    yield return null;
            PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false); yield return null;
            animeManager.PlayLoop(CharaAnime.Wait);              
            yield return new WaitForSeconds(3);
            // 場からただちに出る
            GotoRunningLinerNoNormalize(TransPoint(decoGroom.endPoint));
            yield return null;
            animeManager.PlayLoop(CharaAnime.Wait);
            // Reports arrival at the exit, then lingers one more second before the coroutine ends.
            m_HasArrivedExitPoint = true;

            yield return new WaitForSeconds(1.0f);
        }
    }
    /// <summary>
    /// Mirrors the groom's flow with these differences: it faces the front-down target instead of
    /// turning randomly while waiting, never requests or stops the BGM, bows to the groom and waits
    /// 3 s before setting m_HasFinishBGM, and requests no heart animation.
    /// </summary>
    private IEnumerator _BrideMainRoutine()
    {
        WeddingPlace.Bride decoBride = m_Decoparts.m_BrideParam;
        m_Decoparts.m_BrideChara    = this;
        GotoRunningLinerNoNormalize(TransPoint(decoBride.startPoint));
        yield return null;
        m_HasArrivedStartPoint = true;

        bool isCancel   = false;
        float time      = 0;
        float oneSecAction = 0;
        // 座ったならここで少し待って入場
        animeManager.PlayLoop(CharaAnime.Wait);
        SetLookDirection(TransPoint(m_Decoparts.m_LookTargetFrontDownPoint));
        while (m_Decoparts.m_State == WeddingPlace.State.GO_TO_STARTPOINT)
        {
            time += UnityEngine.Time.deltaTime;
            oneSecAction += UnityEngine.Time.deltaTime;
            // 花子を呼ぼうか
            if (1 < oneSecAction)
            {
                oneSecAction = 0;
                // Asks for more cats while the groom or priest slot is empty or fewer than 12
                // guests are registered; the bride never changes facing here.
                if (m_Decoparts.m_GroomChara == null || m_Decoparts.m_PriestChara == null || m_Decoparts.m_GuestCharas.Count < 12)
                {
                    CatController.GotoFreeCatToDecoparts(this.objManager, false, 10);
                }
            }

            if (m_Decoparts.m_WaitSitDownTime < time)
            {
                isCancel = true;
                break;
            }
            yield return null;
        }
        if (isCancel)
        {
            SetLookDirection(TransPoint(decoBride.endPoint));
            PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);   yield return null;
            this.GotoRunningLinerNoNormalize(TransPoint(decoBride.endPoint));
            yield return null;
        }
        else
        {
            while (m_Decoparts.m_State == WeddingPlace.State.WAIT_SITDOWN)
            {
                // 花子が来るまで待つ
                yield return null;
            }
            this.GotoWalkLinerNoNormalize(TransPoint(decoBride.turnPoint));
            yield return null;
            animeManager.PlayLoop(CharaAnime.Wait);
            m_HasArrivedTurnPoint = true;
            while (m_Decoparts.m_State == WeddingPlace.State.TO_TURN_POINT_GROOM_BRIDE)
            {
                yield return null;
            }
            // あとは...出よう
            GotoWalkLinerNoNormalize(TransPoint(decoBride.mainPoint), null, 1.5f);
            yield return null;
            animeManager.PlayLoop(CharaAnime.Wait);
            m_HasArrivedMainPoint = true;
            while (m_Decoparts.m_State == WeddingPlace.State.ENTERING_GROOM_BRIDE)
            {
                yield return null;
            }
            
            // bgmの時間分待つ
            yield return new WaitForSeconds(m_Decoparts.m_BGMTime); m_HasReadyToPlayBGM = true;
            while (m_Decoparts.m_State == WeddingPlace.State.READY_BGM)
            {
                yield return null;
            }
            // Turns toward the groom's current position, then bows; m_HasFinishBGM is set only
            // after the bow and a 3 s wait.
            SetLookDirection(m_Decoparts.m_GroomChara.character.transform.localPosition);                           yield return new WaitForSeconds(1.0f);
            PlayAnimeAsync(CharaAnime.BrideBow, false);                         yield return null;
            animeManager.PlayLoop(CharaAnime.Wait);                             yield return new WaitForSeconds(3);
            m_HasFinishBGM = true;
            while (m_Decoparts.m_State == WeddingPlace.State.PLAYING_BGM)
            {
                yield return null;
            }
            SetLookDirection(TransPoint(m_Decoparts.m_LookTargetBackDownPoint));                                yield return null;
            WaitForSecondWithRequestingAbort(2);                    yield return null;
            PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false); yield return null;
            animeManager.PlayLoop(CharaAnime.SigPose);              
            WaitForSecondWithRequestingAbort(2);                                yield return null;
            PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);             yield return null;
            animeManager.PlayLoop(CharaAnime.Wait);                             yield return new WaitForSeconds(3);
            // 場からただちに出る
            GotoRunningLinerNoNormalize(TransPoint(decoBride.endPoint));    yield return null;
            animeManager.PlayLoop(CharaAnime.Wait);
            m_HasArrivedExitPoint = true;

            yield return new WaitForSeconds(1.0f);
        }
    }
    /// <summary>
    /// The priest runs to the start point, through every threshold point in order, then to the main
    /// point. It sets its three flags at once and then only waits for each phase up to
    /// OUT_GROOM_BRIDE before walking to the end point.
    /// </summary>
    private IEnumerator _PRIEST()
    {
        WeddingPlace.Priest decoPriest = m_Decoparts.m_PriestParam;
        m_Decoparts.m_PriestChara   = this;
        this.GotoRunningLinerNoNormalize(TransPoint(decoPriest.startPoint));
        yield return null;

        foreach (Vector3 p in decoPriest.thresholdPoints)
        {
            this.GotoRunningLinerNoNormalize(TransPoint(p));
            yield return null;
        }
        this.GotoRunningLinerNoNormalize(TransPoint(decoPriest.mainPoint));
        yield return null;
        this.character.PlayLoopAnime(CharaAnime.Wait);

        // Setting these at once means the priest never holds back the start, ready or finish
        // checks.
        m_HasArrivedStartPoint      = true;
        m_HasReadyToPlayBGM         = true;
        m_HasFinishBGM              = true;

        // 司祭は黙って聞いているだけ
        while (m_Decoparts.m_State == WeddingPlace.State.GO_TO_STARTPOINT)
        {
            yield return null;
        }
        while (m_Decoparts.m_State == WeddingPlace.State.WAIT_SITDOWN)
        {
            yield return null;
        }
        while (m_Decoparts.m_State == WeddingPlace.State.TO_TURN_POINT_GROOM_BRIDE)
        {
            yield return null;
        }
        while (m_Decoparts.m_State == WeddingPlace.State.ENTERING_GROOM_BRIDE)
        {
            yield return null;
        }
        while (m_Decoparts.m_State == WeddingPlace.State.READY_BGM)
        {
            yield return null;
        }
        while (m_Decoparts.m_State == WeddingPlace.State.PLAYING_BGM)
        {
            yield return null;
        }
        // GroomとBrideが退場を始めたら出る
        while (m_Decoparts.m_State == WeddingPlace.State.OUT_GROOM_BRIDE)
        {
            yield return null;
        }
        this.GotoWalkLinerNoNormalize(TransPoint(decoPriest.endPoint));
        yield return null;
    }
    /// <summary>
    /// A guest registers, runs to the entry for its side, then to its row's turn point and the
    /// front of its seat, and eases into the seat. It sits through the ceremony, stands and cheers
    /// during OUT_GROOM_BRIDE, then runs back to its row's turn point.
    /// </summary>
    private IEnumerator _GUEST()
    {
        WeddingPlace.Guest decoGuest = m_Decoparts.m_GuestParam;
        m_Decoparts.m_GuestCharas.Add(this);

        int index = m_Param.guestIndex;
        // Right-side guests use guestIndex directly, and left-side guests subtract 6. For example,
        // a left guest with guestIndex 9 gets seatNumber 3 and seatLine 3 / 2 = 1, so it uses
        // turnPointsLeft[1] and seatFrontLeft[3], but m_SitPoints[9], which is indexed by the raw
        // guestIndex.
        int seatNumber = m_Param.isRight ? m_Param.guestIndex : (m_Param.guestIndex - 6); // 入口から見て左奥から数えて――(いちいち背景のレイアウト変えるな!!)
        int seatLine   = seatNumber / 2;                                                      // 何列目か
        if (m_Param.isRight)
        {
            GotoRunningLinerNoNormalize(TransPoint(decoGuest.startPointRight),   false, 1);            yield return null;
            GotoRunningLinerNoNormalize(TransPoint(decoGuest.turnPointsRight[seatLine]), false, 1);     yield return null;
            GotoRunningLinerNoNormalize(TransPoint(decoGuest.seatFrontRight[seatNumber]), false, 1);    yield return null;
        }
        else
        {
            GotoRunningLinerNoNormalize(TransPoint(decoGuest.startPointLeft), false, 1);                yield return null;
            GotoRunningLinerNoNormalize(TransPoint(decoGuest.turnPointsLeft[seatLine]), false, 1);      yield return null;
            GotoRunningLinerNoNormalize(TransPoint(decoGuest.seatFrontLeft[seatNumber]), false, 1);     yield return null;
        }

        this.character.SetBack();

        SetLookDirectionLR(TransPoint(m_Decoparts.m_LookTargetFrontUpPoint), false);
        animeManager.Play(CharaAnime.Sitdown2);
        {
            // 座るアニメーションを再生しつつ、実座席位置までイージングで移動
            float actionTime = animeManager.GetAnimeLength(CharaAnime.Sitdown2);
            Vector3 fromPosition = this.GetPosition();
            Vector3 toPosition   = TransPoint(m_Decoparts.m_SitPoints[index]);
            for (float elapsed=0.0F; elapsed<actionTime; )
            {
                elapsed += Time.deltaTime;
                SetPosition(Vector3.Lerp(fromPosition, toPosition, elapsed / actionTime));
                yield return null;
            }
        }
        animeManager.PlayLoop(CharaAnime.Sit2);
        // Set only after the ease-in finishes and the sitting loop has started.
        m_HasSitDown = true;
        yield return null;
        // Stays seated through every phase up to the end of PLAYING_BGM.
        while (m_Decoparts.m_State == WeddingPlace.State.GO_TO_STARTPOINT)
        {
            yield return null;
        }
        while (m_Decoparts.m_State == WeddingPlace.State.WAIT_SITDOWN)
        {
            yield return null;
        }
        while (m_Decoparts.m_State == WeddingPlace.State.TO_TURN_POINT_GROOM_BRIDE)
        {
            yield return null;
        }
        while (m_Decoparts.m_State == WeddingPlace.State.ENTERING_GROOM_BRIDE)
        {
            yield return null;
        }
        while (m_Decoparts.m_State == WeddingPlace.State.READY_BGM)
        {
            yield return null;
        }
        while (m_Decoparts.m_State == WeddingPlace.State.PLAYING_BGM)
        {
            yield return null;
        }
        animeManager.Play(CharaAnime.Situp);
        {
            // 立ち上がるアニメーションを再生しつつ、座席前までイージングで移動
            float actionTime = animeManager.GetAnimeLength(CharaAnime.Situp);
            Vector3 fromPosition = this.GetPosition();
            // Stands up by easing back to the same seat-front point it arrived at, timed to the
            // stand-up animation.
            Vector3 toPosition   = TransPoint(m_Param.isRight ? decoGuest.seatFrontRight[seatNumber] : decoGuest.seatFrontLeft[seatNumber]);
            for (float elapsed=0.0F; elapsed<actionTime; )
            {
                elapsed += Time.deltaTime;
                SetPosition(Vector3.Lerp(fromPosition, toPosition, elapsed / actionTime));
                yield return null;
            }            
        }
        character.PlayLoopAnime(CharaAnime.Wait);
        // Right-side guests face the back-up target, and left-side guests face the front-down
        // target.
        if (m_Param.isRight) { SetLookDirection(TransPoint(m_Decoparts.m_LookTargetBackUpPoint));   }
        else                 { SetLookDirection(TransPoint(m_Decoparts.m_LookTargetFrontDownPoint));}
        while (m_Decoparts.m_State == WeddingPlace.State.OUT_GROOM_BRIDE)
        {
            //　拍手しようか
            if (0.6f < Random.value)
            {
                m_Decoparts.RequestEffect(RevTurn(m_Param.isRight ? decoGuest.seatFrontRight[seatNumber] : decoGuest.seatFrontLeft[seatNumber]));
            }
            // Random.Range(1, 4) with int bounds gives 1, 2 or 3.
            PlayAnimeAsync(CharaAnime.Glad, Random.Range(1, 4));
            yield return null;
        }
        // 帰る
        if (m_Param.isRight) { GotoRunningLinerNoNormalize(TransPoint(decoGuest.turnPointsRight[seatLine])); yield return null; }
        else                 { GotoRunningLinerNoNormalize(TransPoint(decoGuest.turnPointsLeft[seatLine] )); yield return null; }
        yield return null;
    }

    /// <summary>
    /// Every layout point of the role params goes through the WeddingPlace's TransformPoint before
    /// use as a position or look target.
    /// </summary>
    private Vector3 TransPoint(Vector3 p)
    {
        return m_Decoparts.TransformPoint(p);
    }
    /// <summary>
    /// Used only for the guest effect position.
    /// </summary>
    private Vector3 RevTurn(Vector3 p)
    {
        return m_Decoparts.RevisionTurn(p);
    }
}
