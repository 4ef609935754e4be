/*
 * Takes a character through a ball pool. It records where the character stood, then follows one of
 * two paths. With Jump it leaps in and bounces for a random number of rounds; with Dive it dives
 * along a short arc, sits and tumbles. Both paths end with a leap out along an arc from
 * jumpPosition to exitPosition. The pool is then told to finish and the character walks on from
 * the exit. Every point is a RoutineParam offset added to the pool's local position. OnFinished
 * walks back to the recorded start, and OnDecopartsMoving ends the show early by clearing playing
 * and finishing the pool.
 */
using System.Collections;
using UnityEngine;

/////////////////////////////////////////////////////////////////
//! @class     CharacterState_Decoparts_BallPool
//! @brief     ボールプール:キャラの動作
/////////////////////////////////////////////////////////////////
public class CharacterState_Decoparts_BallPool
    : CharacterState_DecopartsBase
{
    //----------------------------
    // メンバ変数
    //----------------------------
    /// <summary> 出現前の位置 </summary>
    private Vector3 defaultPosition = Vector3.zero;

    //----------------------------
    // 関数
    //----------------------------
    //! コンストラクタ
    public CharacterState_Decoparts_BallPool(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_BallPool)
    {
    }
    //! 終了処理
    public override void OnFinished()
    {
        // Walks back to the position recorded when DecopartsRoutine began; if the routine never
        // ran, this is still Vector3.zero.
        GotoWalkLiner(defaultPosition);
        base.OnFinished();
    }
    //! デコパーツ演出中状態の略場所
    override protected IEnumerator OnDecopartsMoving()
    {
        // Runs the base class's handling first, then clears playing, turns the shadow back on (the
        // routine hides it during the jumps) and finishes the pool.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        playing = false;
        if (null != decoparts)
        {
            animeManager.SetActiveShadow(true);
            ((BallPool)decoparts).Finish();
        }

        yield return null;
    }
    //! デコパーツ演出プロセス
    override protected IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        BallPool.RoutineParam routineParam = (BallPool.RoutineParam)param_;
        BallPool pool = (BallPool)decoparts;

        // Saved so OnFinished can walk the character back here.
        defaultPosition = GetPosition();
        // Every point below is an offset from this local position, so moving the pool moves the
        // whole path with it.
        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPosition = basePosition + routineParam.entryPoint;
        Vector3 jumpPosition = basePosition + routineParam.jumpPoint;
        Vector3 exitPosition = basePosition + routineParam.exitPoint;
        Vector3 particlePosition = basePosition + routineParam.particlePoint;
        Vector3 jumphigh = basePosition + routineParam.jumpPointHigh;

        //キャラとオブキャラの描画順の調整
        playing = true;
        // With true the character is drawn behind and faces right when objManager.TurnFlag is set,
        // left when it is not.
        UpdateCharacterDivision(true);
        //////////////////
        //動作処理
        //////////////////
        if (routineParam.actionType == BallPool.ActionType.Jump)
        {
            //動作のパラメータ算出
            int jumpCountMax = routineParam.jumpCountMax;
            int jumpCountMin = routineParam.jumpCountMin;
            int termCountMax = routineParam.termCountMax;
            int termCountMin = routineParam.termCountMin;

            //飛び込む
            Bezier2 bezier = new Bezier2(entryPosition, (entryPosition + jumpPosition) * 0.5f + Character.JumpVector * 2.0f, jumpPosition);
            SetLookDirection(jumpPosition);
            character.SetBack();
            animeManager.Play(CharaAnime.Jump1);
            // The shadow stays off until the exit leap is done; OnDecopartsMoving turns it back on
            // if the show is cut short.
            animeManager.SetActiveShadow(false);
            // The Jump1 take-off plays in place; the character only starts moving along the curve
            // once it ends.
            while (animeManager.IsPlaying())
                yield return null;
            {
                SetLookDirection(jumpPosition);
                animeManager.Play(CharaAnime.Jump2);
                // rate is elapsed time over the Jump2 clip length, clamped to 1, so the curve is
                // finished when the clip is; e.g. with a 0.5 s clip, 0.25 s elapsed gives rate
                // 0.5.
                float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
                float t = 0.0f;
                while (animeManager.IsPlaying())
                {
                    float rate = Mathf.Clamp01(t / time);
                    SetPosition(bezier.GetPointAtTime(rate));
                    t += Time.deltaTime;
                    yield return null;
                }
            }
            ((BallPool)decoparts).PlaySE();
            CreateParticle(routineParam.particle, particlePosition);
            SetDirection(false);
            character.SetFront();
            // Snaps exactly to jumpPosition in case the last frame stopped short of rate 1.
            SetPosition(jumpPosition);
            animeManager.Play(CharaAnime.Jump3);
            while (animeManager.IsPlaying())
                yield return null;

            character.SetFront();

            int term_count = 0;
            // Unity's integer Random.Range excludes its maximum, so termCountMin 2 and
            // termCountMax 5 give 2, 3 or 4 rounds; equal values give exactly that count.
            int term_playCount = UnityEngine.Random.Range(termCountMin, termCountMax);
            // Abort is checked before each round and each jump, so a request takes effect once the
            // current animation ends.
            while (term_count < term_playCount && !RequestingAbort())
            {
                int count = 0;

                // Remembers which jump already splashed; frame 6 can last several ticks, and
                // without this the sound and particle would repeat on each of them.
                int lastRippleCount = -1;
                // The number of jumps is drawn anew for every round, with the same exclusive
                // maximum.
                int playCount = UnityEngine.Random.Range(jumpCountMin, jumpCountMax);
                while (count < playCount && !RequestingAbort())
                {
                    SetDirection(false);
                    character.SetFront();
                    animeManager.Play(CharaAnime.GladMute);
                    exSpriteAnimation anime = animeManager.exSpriteAnime;
                    while (animeManager.IsPlaying())
                    {
                        // Frame 6 of GladMute triggers the splash, once per jump.
                        if (anime.GetCurFrameIndex() == 6 && lastRippleCount != count)
                        {
                            ((BallPool)decoparts).PlaySE();
                            CreateParticle(routineParam.particle, particlePosition);
                            lastRippleCount = count;
                        }
                        yield return null;
                    }
                    ++count;
                    yield return null;
                }
                // A Wait animation separates the rounds.
                animeManager.Play(CharaAnime.Wait);
                while (animeManager.IsPlaying())
                    yield return null;
                ++term_count;
                yield return null;
            }
            yield return null;

        }
        else if (routineParam.actionType == BallPool.ActionType.Dive)
        {
            //ダイヴの場合は、動作が短いので、シークエンスは別扱い
            Vector3 fromPosition = basePosition + routineParam.entryPoint;
            Vector3 toPosition = basePosition + routineParam.actionPoint;
            // The dive starts partway from entryPoint to actionPoint; e.g. actionStartTiming 0.25
            // starts a quarter of the way along.
            Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);
            SetLookDirection(toPosition);
            character.SetBack();
            Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);
            // Jump1 starts without waiting for it to end; Jump2 follows after one frame.
            PlayAnimeAsync(CharaAnime.Jump1);
            animeManager.SetActiveShadow(false);
            yield return null;
            animeManager.Play(CharaAnime.Jump2);
            float t = 0.0f;
            // Unlike the Jump branch, this arc is timed by actionTime rather than by a clip
            // length.
            float time = routineParam.actionTime;
            bool switchAnime = false;
            while (t < time)
            {
                t += Time.deltaTime;
                float rate = Mathf.Clamp01(t / time);
                // Switches to Dive once, when progress passes action2StartTiming; e.g. actionTime
                // 1 and action2StartTiming 0.6 switch after about 0.6 s.
                if (switchAnime == false && rate > routineParam.action2StartTiming)
                {
                    animeManager.Play(CharaAnime.Dive);
                    switchAnime = true;
                }
                SetPosition(bezier.GetPointAtTime(rate));
                yield return null;
            }
            ((BallPool)decoparts).PlaySE();
            CreateParticle(routineParam.particle, particlePosition);
            middlePosition = fromPosition + routineParam.diveLandingOffset;
            SetPosition(toPosition);

            // The float Random.Range includes both minSitTime and maxSitTime.
            WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime,routineParam.maxSitTime));
            yield return null;
            // Turns left or right toward the entry point before tumbling.
            SetLookDirectionLR(fromPosition, false);
            animeManager.Play(CharaAnime.Tumble2);
            yield return null;
            character.SetFront();
        }

        {
            //飛び出す
            Bezier2 bezier = new Bezier2(jumpPosition, (jumpPosition + exitPosition) * 0.5f + Character.JumpVector * 2.0f, exitPosition);
            animeManager.Play(CharaAnime.Jump1);
            while (animeManager.IsPlaying())
                yield return null;
            {
                animeManager.Play(CharaAnime.Jump2);
                float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
                float t = 0.0f;
                while (animeManager.IsPlaying())
                {
                    float rate = Mathf.Clamp01(t / time);
                    SetPosition(bezier.GetPointAtTime(rate));
                    t += Time.deltaTime;
                    yield return null;
                }
            }
        }
        // The shadow returns once the character is out of the pool.
        animeManager.SetActiveShadow(true);

        {
            // Same teardown as OnDecopartsMoving, followed by a walk that carries on from
            // exitPosition.
            playing = false;
            if (null != decoparts)
            {
                ((BallPool)decoparts).Finish();
            }
            GotoWalkLinerNoNormalize(exitPosition);
        }
        yield return null;
    }

    //! パーティクル発生
    private void CreateParticle(GameObject particle, Vector3 pos)
    {
        // Each call creates a new particle instance and parents it to the pool, so it lives in the
        // pool's space.
        GameObject mist = (GameObject)Object.Instantiate(particle);
        mist.SetParent(decoparts.transform);
        mist.transform.position = pos;
        Vector3 local = mist.transform.localPosition;
        // Keeps the x and y that came from the world position but forces local z to
        // NORMALIZE_POSITION_REVISION, which fixes its depth relative to the pool.
        mist.transform.localPosition = new Vector3(local.x, local.y, NORMALIZE_POSITION_REVISION);
        mist.SetActive(true);
    }

    //! キャラクターの前面表示かどうか
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        // true puts the character behind and sets its side from TurnFlag; false puts it in front
        // with the sides swapped.
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.TurnFlag)
                character.SetRight();
            else
                character.SetLeft();
        }
        else
        {
            character.SetFront();
            if (objManager.TurnFlag)
                character.SetLeft();
            else
                character.SetRight();
        }
    }
}
