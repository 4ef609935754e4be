/*
 * Plays one character's part in a ball toss minigame by polling the game's m_State each frame and
 * reacting to it. Before the loop it records the start position and builds the throw points from
 * the left or right set, depending on characterIndex. It also colours the Tamaire ball, registers
 * with the game and runs to a random throw point. While the state is GAMING, each pass runs
 * _GamingMode, which throws one ball, reacts to the result and moves to another throw point.
 * RESULTING plays a win or loss reaction and ends the loop, after which the game is finished and
 * the character runs to the exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_BallTossGame
    : CharacterState_DecopartsBase
{
    //----------------------------
    // メンバ変数
    //----------------------------
    /// <summary> デコパーツパラメータ </summary>
    BallTossGame.RoutineParam m_Param;
    /// <summary> デコパーツ </summary>
    BallTossGame m_Decoparts;
    /// <summary> デコパーツセグメント番号 </summary>
    int m_Index;
    /// <summary> 出現前の位置 </summary>
    Vector3 m_DefaultPos = Vector3.zero;
    /// <summary> デコパーツの座標 </summary>
    Vector3 m_BasePos = Vector3.zero;
    /// <summary> エントリー位置 </summary>
    Vector3 m_EntryPos = Vector3.zero;
    /// <summary> 投球位置 </summary>
    List<Vector3> m_ThrowsPos = new List<Vector3>();
    /// <summary> 退出位置 </summary>
    Vector3 m_ExitPos = Vector3.zero;

    //----------------------------
    // 関数
    //----------------------------
    //! コンストラクタ
    public CharacterState_Decoparts_BallTossGame(Character chara, CharacterAnimeManager anime)
        : base(chara, anime, CharacterState.Decoparts_BallTossGame)
    {
    }
    //! 終了処理
    public override void OnFinished()
    {
        // The return point is the position recorded at routine start.
        GotoWalkLiner(m_DefaultPos);
        base.OnFinished();
    }
    //! デコパーツ演出中状態の略場所
    override protected IEnumerator OnDecopartsMoving()
    {
        // The base handling runs first; then playing is cleared, the shadow restored and the game
        // finished.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        playing = false;
        if (null != decoparts)
        {
            animeManager.SetActiveShadow(true);
            ((BallTossGame)decoparts).Finish();
        }

        yield return null;
    }
    //! デコパーツ演出プロセス
    override protected IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // _GamingMode and GetThrowPosition read m_Param, m_Decoparts, m_Index and m_BasePos, so
        // these must be set before the loop starts.
        m_Param = (BallTossGame.RoutineParam)param_;
        m_Decoparts = (BallTossGame)decoparts;

        // 基準座標、移動基準座標を記憶
        m_DefaultPos = GetPosition();

        // キャラクターのID記憶
        m_Index = m_Param.characterIndex;

        // デコパーツの基準座標を計算
        m_BasePos = decoparts.transform.localPosition;

        // ゲーム開始点
        m_EntryPos = m_BasePos + m_Param.entryPoint;

        // 投げ始位置
        m_ThrowsPos.Clear();
        // Index 0 uses throwPointsL and any other index uses throwPointsR; the list was just
        // cleared, so points from an earlier run do not carry over.
        if (m_Param.characterIndex == 0)
        {
            foreach (Vector3 p in m_Param.throwPointsL)
            {
                m_ThrowsPos.Add(m_BasePos + p);
            }

        }
        else
        {
            foreach (Vector3 p in m_Param.throwPointsR)
            {
                m_ThrowsPos.Add(m_BasePos + p);
            }
        }

        // 退出位置
        m_ExitPos = m_BasePos + m_Param.exitPoint;

        // ボールの色設定
        animeManager.SetToolColor(CharaAnime.Tamaire, "TamaireTama", m_Param.ballColor);

        // 演出中フラグオン
        playing = true;
        // Registers with the game before moving, so the game knows this character while it is
        // still running to its spot.
        m_Decoparts.EntryToManager();

        // ゲーム開始位置へ移動
        GotoRunningLiner(GetThrowPosition(), false, true);
        // Once the run to the first throw point is under way, OnCharacterReached tells the game
        // the character is in place.
        yield return null;

        // 到着処理を行う
        m_Decoparts.OnCharacterReached();

        // ミニゲーム進行ループ
        while (true)
        {
            // Abort is only seen at the top of each pass, so a pass already inside _GamingMode
            // finishes first.
            if (RequestingAbort())
                break;

            // A state not handled below only passes through the single yield at the end of the
            // loop.
            if (m_Decoparts.m_State == BallTossGameState.NOT_ENTRY)
            {
                // まだ登場許可が出ていないので待機
                yield return null;
            }
            else if (m_Decoparts.m_State == BallTossGameState.WAIT_READY)
            {
                // 定位置に移動したらループモーション再生
                PlayAnimeAsync(CharaAnime.Wait);
                // Faces the game, then turns to the front.
                SetLookDirection(decoparts.transform.localPosition);
                character.SetFront();
                yield return null;
            }
            else if (m_Decoparts.m_State == BallTossGameState.COUNTDOWN)
            {
                // カウントダウンが始まったらジャンプする。
                PlayJumpMotionAsync(GetPosition());
                yield return null;
            }
            else if (m_Decoparts.m_State == BallTossGameState.GAMING)
            {
                // ボールを投げるのでモーションを再生
                RunAsyncAndBlockedResume(_GamingMode());
                yield return null;
            }
            else if (m_Decoparts.m_State == BallTossGameState.RESULTING)
            {
                // IsMost picks the win reaction: GladMute, FishingSuccess facing each side,
                // FastTurn, then FishingSuccessWait held for 2 seconds. Any other result gets
                // Heartbroken2.
                if (m_Decoparts.IsMost())
                {
                    // 最高スコアならガッツポーズ
                    PlayAnimeAsync(CharaAnime.GladMute, 4);
                    yield return null;

                    character.SetLeftOrRight(true);
                    PlayAnimeAsync(CharaAnime.FishingSuccess, 2);
                    yield return null;

                    character.SetLeftOrRight(false);
                    PlayAnimeAsync(CharaAnime.FishingSuccess, 2);
                    yield return null;

                    PlayAnimeAsync(CharaAnime.FastTurn, 1);
                    yield return null;

                    character.SetLeftOrRight(true);
                    PlayAnimeAsync(CharaAnime.FishingSuccessWait);
                    float now = 0;
                    float limit = 2.0f;
                    // Adds frame time up to 2 seconds; at 60 fps that is about 120 frames.
                    while (now < limit)
                    {
                        now += Time.deltaTime;
                        yield return null;
                    }

                    yield return null;
                }
                else
                {
                    // 最高スコアでなかったらorz
                    PlayAnimeAsync(CharaAnime.Heartbroken2, 10);
                    yield return null;
                }

                // Apart from an abort, RESULTING is the only way out of the loop.
                break;
            }

            yield return null;
        }

        // 演出終了
        playing = false;
        // Finish runs whether the loop ended with a result or with an abort.
        if (null != decoparts)
        {
            ((BallTossGame)decoparts).Finish();
        }

        // 退出を開始する
        GotoRunningLiner(m_ExitPos, false, true);
        yield return null;
    }

    /// <summary>
    /// 投球領域から好きな座標を返す
    /// </summary>
    private Vector3 GetThrowPosition()
    {
        // Unity's integer Random.Range excludes its maximum, so any index 0..Count-1 can be drawn.
        // The list needs at least one point, because Range(0, 0) gives 0 and indexing an empty
        // list throws.
        int index = UnityEngine.Random.Range(0, m_ThrowsPos.Count);

        return m_ThrowsPos[index];
    }

    /// <summary>
    /// ゲーム中のアクションを実行する
    /// </summary>
    protected IEnumerator _GamingMode()
    {
        // Range(0, 100) yields 0..99, and 60 of those values are below 60, so 60 percent of throws
        // succeed.
        bool isSuccess = (UnityEngine.Random.Range(0, 100) < 60);   // 60%の確率で成功させる。

        // The throw is done inside an animation callback, so the ball appears during the Tamaire
        // motion rather than before it.
        var callbacks = new []
        {
            // タマイレモーション
            new CharacterAnimeManager.CALLBACK_INFO(0, () =>
            {
                if (isSuccess) {
                    // 成功させる
                    GameObject ball = m_Decoparts.GenerateSuccessBall();
                    if (ball != null) {
                        // The ball starts at the character's position made relative to the game's
                        // base position, lifted by the hand offset's y.
                        ball.transform.localPosition = character.transform.localPosition - m_BasePos;
                        ball.transform.localPosition += m_Decoparts.m_HandOffsetPoint.y * Vector3.up;

                        // The hand offset's x moves the ball toward the side the character faces:
                        // it is subtracted when facing left and added otherwise.
                        if (Character.IsLeft(character.Direction)) {
                            ball.transform.localPosition -= m_Decoparts.m_HandOffsetPoint.x * Vector3.right;
                        } else {
                            ball.transform.localPosition += m_Decoparts.m_HandOffsetPoint.x * Vector3.right;
                        }
                        
                        // ボールの座標 --> ボックスの座標
                        Vector3 p1 = ball.transform.localPosition;
                        // On a success the flight ends at the box transform m_BallTarget.
                        Vector3 p3 = m_Decoparts.m_BallTarget.localPosition;
                        
                        // p1 --> p3 へのベジェ曲線が折り返すように制御点を計算する
                        Vector3 p2 = (p1 + p3) * 0.5f + m_Decoparts.m_MaxBallHeight * 2.0f;
                        
                        // ボールにベジェ曲線を渡す
                        BallTossGameBall ballComponent = ball.GetComponent<BallTossGameBall>();
                        // The control point is the midpoint of start and target plus twice
                        // m_MaxBallHeight, which makes the flight an arc that comes down on the
                        // target.
                        ballComponent.SetBezier(new Bezier2(p1, p2, p3));
                        
                        // iTween drives a value from 0 to 1 over m_BallSpeed seconds and sends it
                        // to OnUpdateBallPos on the ball at each update, moving the ball along the
                        // curve set above.
                        iTween.ValueTo(
                            ball,
                            iTween.Hash(
                                "from", 0,
                                "to", 1,
                                "time", m_Decoparts.m_BallSpeed,
                                "onupdate", "OnUpdateBallPos"
                            )
                        );
                    }
                } else {
                    // 大外れ
                    GameObject ball = m_Decoparts.GenerateFailedBall();
                    if (ball != null) {
                        ball.transform.localPosition = character.transform.localPosition - m_BasePos;
                        ball.transform.localPosition += m_Decoparts.m_HandOffsetPoint.y * Vector3.up;
                        
                        if (Character.IsLeft(character.Direction)) {
                            ball.transform.localPosition -= m_Decoparts.m_HandOffsetPoint.x * Vector3.right;
                        } else {
                            ball.transform.localPosition += m_Decoparts.m_HandOffsetPoint.x * Vector3.right;
                        }

                        // ボールの座標 --> ボックスの座標
                        Vector3 p1 = ball.transform.localPosition;
                        // A miss aims at the spot GetFailedPosition gives for this character's
                        // index instead of the box.
                        Vector3 p3 = m_Decoparts.GetFailedPosition(m_Index);
                        
                        // p1 --> p3 へのベジェ曲線が折り返すように制御点を計算する
                        Vector3 p2 = (p1 + p3) * 0.5f + m_Decoparts.m_MaxBallHeight * 2.0f;
                        
                        // ボールにベジェ曲線を渡す
                        BallTossGameBall ballComponent = ball.GetComponent<BallTossGameBall>();
                        ballComponent.SetBezier(new Bezier2(p1, p2, p3));
                        
                        // Same tween as a success, plus OnCompleteBallPos on the ball when the
                        // tween ends.
                        iTween.ValueTo(
                            ball,
                            iTween.Hash(
                                "from", 0,
                                "to", 1,
                                "time", m_Decoparts.m_BallSpeed,
                                "onupdate", "OnUpdateBallPos",
                                "oncomplete", "OnCompleteBallPos"
                            )
                        );
                    }
                }
            }),
        };

        // 正面で向に向く
        character.SetFront();
        // Faces the game before throwing.
        SetLookDirection(decoparts.transform.localPosition);

        // タマイレをする。
        PlayAnimeAsync(CharaAnime.Tamaire, callbacks);
        yield return null;

        // ちょっと待機させる
        PlayLoop(CharaAnime.Wait);
        float now = 0.0f;
        // A pause of 0 to 1 second; the float overload includes both ends.
        float limit = UnityEngine.Random.Range(0f, 1f);
        while (now < limit)
        {
            now += Time.deltaTime;
            yield return null;
        }

        // 33 of the 100 values pass, so about 0.6 × 0.33 ≈ 20 percent of all throws end with
        // GladMute, while every miss plays ShortAngry.
        if (isSuccess && UnityEngine.Random.Range(0, 100) < 33)
        {
            // 成功させた場合は確率でガッツポーズ
            PlayAnimeAsync(CharaAnime.GladMute);
            yield return null;
        }
        else if (! isSuccess)
        {
            // 大外れさせたら悔しがってみる
            PlayAnimeAsync(CharaAnime.ShortAngry);
            yield return null;
        }

        // 別の投球位置へ移動する
        GotoRunningLiner(GetThrowPosition(), false, true);
        // Moves to a new random throw point, which may be the same one again.
        yield return null;

        // 待機させる
        PlayLoop(CharaAnime.Wait);
        // Faces the game again, so the next pass starts from the same pose.
        SetLookDirection(decoparts.transform.localPosition);
        character.SetFront();
        yield return null;
    }
}
