/*
 * Runs a character's visit to a house decoration as a coroutine state. DecopartsRoutine stores its
 * parameter and the character's shadow sprite. With a chimney parameter in stay mode it hides the
 * shadow and jumps the character in along a curve, sits and jumps back out. Otherwise it opens the
 * door, walks in, sits for a random number of stay loops, walks out and may play a reaction.
 * OnDecopartsMoving and OnFinished read the fields that DecopartsRoutine set, so their
 * chimney-or-door choice depends on the routine having run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_NorthEuroHouse : CharacterState_DecopartsBase
{
    /// <summary>
    /// Last parameter given to DecopartsRoutine; its runtime type decides whether the later
    /// callbacks treat decoparts as a DecoHouseWithChimney or a NorthEuroHouse.
    /// </summary>
    private object m_Param;
    private exSprite m_Shadow;
    /// <summary>
    /// Recorded only on the door path in DecopartsRoutine; until then it stays Vector3.zero, and
    /// OnDecopartsMoving moves the character to it.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_NorthEuroHouse(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_NorthEuroHouse)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (decoparts != null)
        {
            // A chimney parameter finishes the seat given by sitIndex; anything else, null
            // included, casts decoparts to NorthEuroHouse.
            if (m_Param is DecoHouseWithChimney.RoutineParam)
            {
                DecoHouseWithChimney.RoutineParam param = (DecoHouseWithChimney.RoutineParam)m_Param;
                ((DecoHouseWithChimney)decoparts).Finish(param.sitIndex);
            }
            else
            {
                ((NorthEuroHouse)decoparts).Finish();
            }
        }

        if (m_Shadow != null)
        {
            // Full opacity undoes the alpha of 0 set for the chimney stay mode; it is applied
            // whichever path ran.
            m_Shadow.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        //発生したときの座標が異なっている可能性があるのでセットしなおす
        SetPosition(defaultPosition);

        if (decoparts != null)
        {
            // Scale and rotation are reset before the door reset so the house returns to its
            // neutral pose.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        if (decoparts is DecoHouseWithChimney)
        {
            ((DecoHouseWithChimney)decoparts).ResetDoor();

            //煙突穴く付きの場合、上に突っ込んでくることを考慮し、位置をセットしなおすが、発生したときの座標に戻るまでは行かずにその場にステートが残る
            if (m_Param != null && m_Param is DecoHouseWithChimney.RoutineParam)
            {
                Vector3 basePosition = decoparts.transform.localPosition;
                // For a chimney house this overrides the position set at the top; for example, a
                // house at (2,0,0) with entryPoint (0,1,0) puts the character at (2,1,0).
                SetPosition(basePosition + ((DecoHouseWithChimney.RoutineParam)m_Param).entryPoint);
            }
        }
        else if (decoparts != null)
        {
            ((NorthEuroHouse)decoparts).ResetDoor();
        }

        // The base movement runs only after the house and the character have been reset.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Param = param_;
        m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();

        // Only a chimney parameter with isStayMode set takes the chimney path; every other
        // parameter is cast to NorthEuroHouse.RoutineParam.
        if (param_ is DecoHouseWithChimney.RoutineParam && ((DecoHouseWithChimney.RoutineParam)param_).isStayMode)
        {
            // Alpha 0 hides the shadow while the character is up on the house; OnFinished restores
            // it.
            m_Shadow.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);

            RunAsyncAndBlockedResume(_WithChimneyStayAnimation((DecoHouseWithChimney.RoutineParam)param_));
            yield return null;
        }
        else
        {
            NorthEuroHouse.RoutineParam param = (NorthEuroHouse.RoutineParam)param_;
            NorthEuroHouse house = (NorthEuroHouse)decoparts;
            defaultPosition = GetPosition();
            // All three points are offsets from the house's local position, so the path moves with
            // the house.
            Vector3 entryPosition = decoparts.transform.localPosition + param.entryPoint;
            Vector3 thresholdPosition = decoparts.transform.localPosition + param.thresholdPoint;
            Vector3 stayPosition = decoparts.transform.localPosition + param.stayPoint;

            // Entering puts the character behind the house layers, with its side chosen by
            // objManager.TurnFlag.
            UpdateCharacterDivision(true);

            animeManager.Play(CharaAnime.Wait);

            yield return new WaitForSeconds(0.5f);

            // Locking the house animation and waiting until it is idle keeps the door from opening
            // during another animation.
            house.RequestLockAnimation(true);
            while (house.IsAnimating())
            {
                yield return null;
            }

            house.OpenDoor();
            // The walk has two straight legs, threshold first, so the path passes through the
            // doorway.
            GotoRunningLinerNoNormalize(thresholdPosition);
            yield return null;
            GotoRunningLinerNoNormalize(stayPosition);
            yield return null;

            house.CloseDoor();
            house.RequestLockAnimation(false);

            playing = true;
            animeManager.Play(CharaAnime.Sit);
            //家の真ん中なので、キャラを少し後ろに下げておく
            Vector3 sitDownPosition = character.transform.localPosition;
            sitDownPosition += Vector3.forward * (0.1f);
            SetPosition(sitDownPosition);
            UpdateCharacterDivision(false);

            RunAsyncAndBlockedResume(_FirstStayAnimation(param.stayAnimTime));
            yield return null;

            // The integer Random.Range excludes its maximum: min 2 and max 5 gives 2, 3 or 4
            // loops. An abort request ends the loop early, but the first stay animation always
            // plays.
            int stayCount = UnityEngine.Random.Range(param.minStayCount, param.maxStayCount);
            while (stayCount > 0 && !RequestingAbort())
            {
                RunAsyncAndBlockedResume(_StayAnimation(param.stayAnimTime));
                yield return null;

                stayCount--;
            }

            house.RequestLockAnimation(true);
            // Leaving waits until the house is idle and also until it allows exit.
            while (house.IsAnimating() || !house.CanExitRoom())
            {
                yield return null;
            }

            Vector3 sitUpPosition = character.transform.localPosition;
            sitUpPosition += Vector3.back * (0.1f);
            SetPosition(sitUpPosition);
            playing = false;

            house.OpenDoor();
            GotoRunningLinerNoNormalize(thresholdPosition);
            yield return null;

            GotoRunningLinerNoNormalize(entryPosition);
            yield return null;

            house.CloseDoor();
            house.RequestLockAnimation(false);

            // Range(0,4) yields 0 to 3; 3 falls to default, so about one visit in four ends
            // without a reaction, and case 2 plays Tumble and then Surprise.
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
                default:
                    //  何もしない
                    break;
            }
        }
    }

    /// <summary>
    /// The first stay plays the tap animation, waits animTime and then a further fixed second.
    /// </summary>
    protected IEnumerator _FirstStayAnimation(float animTime)
    {
        NorthEuroHouse house = (NorthEuroHouse)decoparts;
        //家に入った時の１回目は叩き状態
        float now = 0.0f;
        float limit = animTime;
        house.PlayTapAnimation();

        // Time builds from per-frame deltaTime, so the loop ends on the first frame where now
        // reaches animTime; an animTime of zero or less skips it.
        while (now < limit)
        {
            now += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(1.0f);
    }

    protected IEnumerator _StayAnimation(float animTime)
    {
        NorthEuroHouse house = (NorthEuroHouse)decoparts;
        float now = 0.0f;
        float limit = animTime;
        house.PlayAnimation();

        while (now < limit)
        {
            now += Time.deltaTime;
            yield return null;
        }

        // The random pause of 0.1 to 0.5 seconds keeps repeated stays from lining up.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f)); //ランダムに間をあける
    }

    /// <summary>
    /// Leaving is the reverse of entering: front layer and the opposite side for the same TurnFlag.
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        // 家への出入りの際、レイヤー階層を調整する
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.TurnFlag) character.SetLeft();
            else character.SetRight();
        }
        else
        {
            character.SetFront();
            if (objManager.TurnFlag) character.SetRight();
            else character.SetLeft();
        }
    }

    /// <summary>
    /// Chimney stay: jump to the landing point, half-sit while turning, slide onto the seat, sit
    /// for a random time, stand and jump back to the entry point.
    /// </summary>
    private IEnumerator _WithChimneyStayAnimation(DecoHouseWithChimney.RoutineParam m_Param)
    {
        //基準位置取得
        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPosition = basePosition + m_Param.entryPoint;
        Vector3 sitLandPosition = basePosition + m_Param.sitLandPoint;
        Vector3 sitRotatePosition = basePosition + m_Param.sitRotatePoint;
        Vector3 sitPosition = basePosition + m_Param.sitPoint;
        {
            //入場
            Bezier2 bezier = new Bezier2(
                 entryPosition,
                 (entryPosition + sitLandPosition) * 0.5f + Character.JumpVector * 2.0f, //ジャンプ感がほしいので、適当な高さで作る
                 sitLandPosition
                 );

            // The character faces horizontally toward the landing point, combined with Back; the
            // facing is set again after Jump1.
            this.character.Direction = ((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back;
            PlayAnimeAsync(CharaAnime.Jump1);
            yield return null;
            this.character.Direction = ((entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back;
            this.animeManager.Play(CharaAnime.Jump2);
            {
                // ジャンプアニメの時間に関係なく移動を終わらせたいので、取得する
                float limit = this.animeManager.GetAnimeLength(CharaAnime.Jump2);

                float t = 0.0f;
                while (t < limit)
                {
                    SetPosition(bezier.GetPointAtTime(t / limit));
                    t += Time.deltaTime;
                    yield return null;
                }
            }
            SetPosition(bezier.GetPointAtTime(1));
        }
        //半座り移行アニメ再生
        PlayAnimeAsync(CharaAnime.HalfSitting);
        yield return null;
        //ほんのちょっと待つ
        WaitForSecond(0.2f);
        yield return null;
        character.SetFront();
        //回転半座りアニメ再生しつつ回転
        PlayAnimeAsync(CharaAnime.HalfSitting, true);
        yield return null;
        //ほんのちょっと待つ
        WaitForSecond(0.2f);
        yield return null;
        //振り向いて座る
        this.character.Direction = (sitLandPosition.x < sitPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
        SetPosition(sitRotatePosition);
        //回りきるのが遅れがちなのでもうちょっと待つ
        WaitForSecond(0.4f);
        yield return null;

        //2軸補間がうまく動かないので、ブレンドにしました
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, this.animeManager.GetAnimeLength(CharaAnime.Sitdown));
        yield return null;
        //座るモーションになったら遷移
        this.animeManager.Play(CharaAnime.Sit);
        //座っている処理
        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minSitTime, m_Param.maxSitTime));
        yield return null;
        //座る途中の位置まで移動しつつ立ち上がるアニメ再生
        //2軸補間がうまく動かないので、ブレンドにしました
        PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, this.animeManager.GetAnimeLength(CharaAnime.Situp));
        yield return null;
        {
            //退場
            Bezier2 bezier = new Bezier2(
                 sitLandPosition,
                 (sitLandPosition + entryPosition) * 0.5f + Character.JumpVector * 2.0f, //ジャンプ感がほしいので、適当な高さで作る
                 entryPosition
                 );

            // Exit faces away from the landing side without the Back flag, and SetFront brings the
            // character in front for the jump out.
            this.character.Direction = (entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
            PlayAnimeAsync(CharaAnime.Jump1);
            yield return null;
            this.character.Direction = (entryPosition.x < sitLandPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
            this.character.SetFront();
            this.animeManager.Play(CharaAnime.Jump2);
            {
                // ジャンプアニメの時間に関係なく移動を終わらせたいので、取得する
                float limit = this.animeManager.GetAnimeLength(CharaAnime.Jump2);

                float t = 0.0f;
                while (t < limit)
                {
                    SetPosition(bezier.GetPointAtTime(t / limit));
                    t += Time.deltaTime;
                    yield return null;
                }
            }
        }
        // The loop stops short of the curve's end, so the character is placed exactly on
        // entryPosition before Jump3 plays.
        SetPosition(entryPosition);

        PlayAnimeAsync(CharaAnime.Jump3);
        yield return null;
    }
}
