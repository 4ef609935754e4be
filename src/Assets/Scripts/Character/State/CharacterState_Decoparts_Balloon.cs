/*
 * Plays a balloon ride for a character. It goes to the jump point, attaches itself to the balloon
 * and waits for a partner. It then rides while the balloon's animation plays, its height following
 * the balloon, its facing randomised at intervals and perhaps one cheer. If the animation is
 * already playing when the routine starts, it sulks and walks back to entryPoint instead. bal and
 * param are kept in fields so OnFinished and OnDecopartsMoving can release the character and
 * finish the balloon, whichever way the routine ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
//! 風船遊び演出
public class CharacterState_Decoparts_Balloon
    : CharacterState_DecopartsBase
{
    /// <summary> 風船本体 </summary>
    private Balloon bal;
    /// <summary>
    /// The routine parameters, passed back to the balloon in Assign, Release, Finish and
    /// GetPartner.
    /// </summary>
    private Balloon.RoutineParam param;

    /// <summary> 出現前の位置 </summary>
    private Vector3 defaultPosition = Vector3.zero;

    //! コンストラクタ
    public CharacterState_Decoparts_Balloon(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_Balloon)
    {
    }
    //! 終了処理
    public override void OnFinished()
    {
        // The base teardown runs first; bal stays null if the routine never started, and then
        // nothing is released.
        base.OnFinished();

        if (bal != null) {
            bal.Release(this, param);
            bal.Finish(param);
        }
    }

    //////////////////////////////////////////
    //! '遊んでくれる相手'を取得 
    private CharacterState_Decoparts_Balloon _GetPartner()
    {
        // Needs bal and param, which DecopartsRoutine sets before _Wait is started.
        return bal.GetPartner(param);
    }

    //! '遊んでくれる相手'を待つ
    private IEnumerator _Wait()
    {
        animeManager.PlayLoop(CharaAnime.Wait);
        // Starts at 0, so the very first frame already issues an invite.
        float actionTimer = 0; // 定期的に外周猫をコールするためのタイマー
        float limit = bal.maxWaitTime;
        // Ends when a partner appears, when an abort is requested or when limit, starting at
        // maxWaitTime seconds, runs out.
        while (_GetPartner() == null && RequestingAbort() == false && limit > 0)
        {
            float dt = Time.deltaTime;
            actionTimer -= dt;
            // limit counts down with frame time. Each expiry while a character is already heading
            // here also adds actionTimer * 0.5; actionTimer is negative then, so e.g. -0.02 takes
            // another 0.01 off.
            limit -= dt;       // 待ちきれなくなるまでの時間
            if (actionTimer < 0)
            {
                // 外周の猫を誘う
                if(decoparts.GetGotoDecopartsChara() == 0){

                    // Asks one free cat to come only while no character is heading to the
                    // decoparts.
                    CatController.GotoFreeCatToDecoparts(objManager, false, 1);
                }else{
                    // 外周の猫はすでに登場済みなので誘わない
                    limit += actionTimer * 0.5f;
                }
                // actionTimer has not changed since the outer check, so this block runs on every
                // expiry as well. It repeats the invite check, randomises the facing and restarts
                // the timer at waitActionInterval.
                if (actionTimer < 0)
                {
                    //↓デバック用外周猫が出現しないと、機能が落ちるので暫定処置。
                    //↓登場出来る外周猫は一回限りなので、呼ぶ時間を延ばして、外周猫を呼ばないようにする
                    // 外周の猫を誘う
                    if (decoparts.GetGotoDecopartsChara() == 0)
                    {
                        CatController.GotoFreeCatToDecoparts(objManager, false, 1);
                    }
                    else
                    {
                        // 外周の猫はすでに登場済みなので誘わない
                        limit += actionTimer * 0.5f;
                    }

                    // 左右の向きを更新
                    character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);     // 左か右かランダムに
                    character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);     // 正面か背面かランダムに
                    actionTimer = bal.waitActionInterval;
                }
            }
            yield return null;
        }

        // 不成立の場合は残念がる
        if (_GetPartner() == null)
        {
            // Reached after a timeout or an abort with no partner.
            PlayAnimeAsync(CharaAnime.Heartbroken, 3);
            yield return null;
        }
    }

    //! デコパーツ演出プロセス
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // Stored in fields for the teardown methods.
        param = (Balloon.RoutineParam)param_;
        bal = (Balloon)decoparts;
        playing = true;

        // 基準座標、移動基準座標を記憶
        defaultPosition = GetPosition();

        ///////////////////////////////////
        // 風船遊びをしていなければ演出開始
        //風船のアニメーションオブジェクト
        Animation BalloonAnimation = param.balloonAnimation;
        //風船の本体オブジェクト
        Transform balloonObjects = param.balloonObjects;

        //絵本のアニメーションが再生中はじまらない。
        if (!BalloonAnimation.IsPlaying("BalloonAnimation")
            && RequestingAbort() == false)
        {
            //待つ
            KeepGotoNoNormalize(param.jumpPoint);
            yield return null;

            // キャラをバルーンに関係づける
            bal.Assign(this, param);

            // バルーン遊び開始
            RunAsyncAndBlockedResume(_Wait());
            // The ride goes ahead after _Wait even when no partner came, as long as no abort was
            // requested.
            yield return null;

            // バルーンが未登場の場合は演出開始
            if (RequestingAbort() == false)
            {
                //正面に向く
                character.SetFront();

                ////////////////////////////////////////
                //バルーン登場時間中バルーンの周り回る
                ////////////////////////////////////////
                SetLookDirection(decoparts.GetCenter());
                // Jumps to the ride point, is pinned there, and only then is the animation
                // started.
                PlayJumpMotionAsync(param.ridePoint);
                yield return null;

                //１回目の風船の位置のセット
                SetPosition(param.ridePoint);
                PlayLoop(CharaAnime.Wait);
                //絵本開始
                BalloonAnimation.Play("BalloonAnimation");

                ////////////////////////////////////////
                //キャラクターの初期座標群
                Vector3 charadefaultPosition = GetPosition();

                //ランダムタイマー
                float actionTimer = 0.0f;
                //成長時間タイマー
                float gladTimer = 10.0f;
                //成長する確率
                bool gladFlag = UnityEngine.Random.Range(0, 100) > 70;

                // May be null; the sprite offset below is only updated when the balloon has an
                // exSprite.
                exSprite BalSprite = bal.GetComponent<exSprite>();

                //絵本のアニメーションが終わるまで
                while (BalloonAnimation.IsPlaying("BalloonAnimation"))
                {
                    //風船の高さにあわせて、移動
                    Vector3 NewPosition = new Vector3(
                        charadefaultPosition.x,
                        Mathf.Clamp(
                            balloonObjects.position.y + param.charaOffset,
                            charadefaultPosition.y,
                            balloonObjects.position.y + 3.0f
                            ),
                        charadefaultPosition.z);

                    if (BalSprite != null)
                    {
                        // The sprite offset's y follows the balloon's local height plus 1.
                        BalSprite.offset = new Vector2(0, balloonObjects.localPosition.y + 1);
                    }

                    // NewPosition keeps the starting x and z. Its y is the balloon's world y plus
                    // charaOffset, clamped between the starting y and balloon y + 3. With a
                    // starting y of 1 and charaOffset 0.5, a balloon at y 2 gives 2.5 and a
                    // balloon at y 0 gives 1.
                    SetPosition(NewPosition);

                    //初期値
                    float dt = Time.deltaTime;
                    actionTimer -= dt;
                    gladTimer -= dt;

                    if (actionTimer < 0.0f)
                    {
                        // 左右の向きを更新
                        character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);     // 左か右かランダムに

                        // 前後の向きを更新
                        character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);     // 正面か背面かランダムに

                        // During the ride the interval is one second longer than while waiting.
                        actionTimer = bal.waitActionInterval + 1.0f;
                    }

                    // 一度だけ喜ぶ
                    if (gladFlag && gladTimer < 0.0f)
                    {
                        // gladFlag was set when Range(0, 100) gave 71..99, 29 of 100 values, so
                        // about 29 percent of rides cheer, once, after 10 seconds; the Wait loop
                        // resumes afterward.
                        PlayAnimeAsync(CharaAnime.GladMute, 5);
                        gladFlag = false;
                        yield return null;

                        PlayLoop(CharaAnime.Wait);
                    }

                    yield return null;
                }

                ////////////////////////////////////////
                //降りなさい
                SetLookDirection(param.jumpPoint);
                character.SetBack();
                // Jumps back down to the jump point, seen from behind.
                PlayJumpMotionAsync(param.jumpPoint);
                yield return null;
            }

            {
                // バルーン遊び終了
                playing = false;
                if (bal != null)
                {
                    // Resets the balloon's lid whether or not the ride took place.
                    bal.LidSetDefault();
                }

                // キャラの最初の座標まで歩いていく
                GotoWalkLinerNoNormalize(param.entryPoint);
                yield return null;
            }

        }
        else
        {
            //風船が上がっていると、がっかり
            playing = false;
            // The animation was already running, so there is no ride, only the disappointment and
            // the walk back.
            PlayAnimeAsync(CharaAnime.Heartbroken, 3);
            yield return null;

            // キャラの最初の座標まで歩いていく
            GotoWalkLinerNoNormalize(param.entryPoint);
            yield return null;
        }
    }
    //! デコパーツ演出中状態の場所
    override protected IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        playing = false;
        if (null != bal)
        {
            // Same release as OnFinished, plus the lid reset.
            bal.Release(this, param);
            bal.Finish(param);
            bal.LidSetDefault();
        }

        yield return null;
    }
}
