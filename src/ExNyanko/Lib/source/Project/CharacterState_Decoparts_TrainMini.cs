/*
 * Lets a character ride a mini train. It asks the decoration for a seat, follows a path to the
 * train and jumps aboard scaled down. Each frame it copies the seat position and animation until
 * GetOff is called or an abort is requested. After a normal ride it jumps off, sometimes tumbling,
 * and walks the exit path; after an abort it jumps straight to the nearest exit point. The seat
 * parameter from Assign is the key for every Train and TrainMini call.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_TrainMini : CharacterState_DecopartsBase
{
    private TrainMini.RoutineParam param;

    // 担当電車
    private TrainMini trainmini;

    // 電車の情報
    private Train train;

    // 電車から降りようとしているかのフラグ
    private bool getoff;

    // 電車に乗車したかのフラグ
    public bool DoesGetOn { get; private set; }

    public CharacterState_Decoparts_TrainMini(Character chara, CharacterAnimeManager anime)
    : base(chara, anime, CharacterState.Decoparts_TrainMini)
    {
        // nop
    }

    public override void OnFinished()
    {
        base.OnFinished();
        this.playing = false;
        _ResetCharaSize();
        // Releases and leaves whenever the references are set, so a ride ended from outside the
        // routine is also handed back. trainmini is set before Assign, but train only after Assign
        // succeeds.
        if (this.trainmini != null)
        {
            this.trainmini.Release(this.param);
        }
        if (this.train != null)
        {
            this.train.Leave(this.param);
        }

        // 影を戻します
        RestoreShadow();
    }

    /// <summary>
    /// キャラのサイズを元に戻す
    /// </summary>
    private void _ResetCharaSize()
    {
        this.character.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// 電車に乗って色々するための処理
    /// </summary>
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // DoesGetOn stays false until the boarding jump in _GetOn finishes.
        this.DoesGetOn = false;

        // 自身を目的の位置に動かす
        this.trainmini = (TrainMini)this.decoparts;
        this.param = this.trainmini.Assign(this);
        // A null seat means none was assigned, so the character reacts and leaves this state
        // without riding.
        if (this.param == null)
        {
            this.PlayAngryOrHeartBrokenAnimeAsync();
            yield return null;

            this.QuitCurrentState();
            yield break;
        }
        this.train = this.param.train;

        this.playing = true;

        // 走り始めの処理
        RunAsyncAndBlockedResume(this._GetOn());
        yield return null;

        // 走ってる間の処理
        RunAsyncAndBlockedResume(this._Sit());
        yield return null;

        if (!RequestingAbort())
        {
            // 降りる時の処理
            RunAsyncAndBlockedResume(this._GetOff());
            yield return null;

            this.trainmini.Release(this.param);
        }
        else
        {
            this.trainmini.Release(this.param);
            this._ResetCharaSize();
            // The exit point and seat position are passed as method groups rather than positions
            // computed here.
            PlayJumpMotionToGroundAsync(this._GetExitPoint, this._GetPositionOnTrain, new Vector3(0.0f, 0.5f, 0.0f), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
            yield return null;
        }
    }

    /// <summary>
    /// getoffフラグをオンにするための関数
    /// </summary>
    public void GetOff()
    {
        this.getoff = true;
    }

    // ミニ電車に乗車する前の演出
    private IEnumerator _GetOn()
    {
        // 乗車位置まで移動する
        this.MovePathAsync(this.trainmini.GetGetOnPath(this.param), 0.7f);
        yield return null;

        // After reaching the boarding spot at speed factor 0.7, the character registers with the
        // train and shrinks by charaScaleInTrain before jumping.
        this.train.Enter(this.param);
        this.character.transform.localScale = Vector3.one * trainmini.charaScaleInTrain;
        Train.CharaInfo info = this.train.GetCharaInfo(this.param);
        this.SetLookDirection(info.position);

        // ジャンプで乗車する
        Vector3 to = info.position;
        // Aims 0.3 units above a point nudged toward the train centre, with a jump height of 1.5.
        to = this._RevisionToTrainCenter(to) + new Vector3(0.0f, 0.3f, 0.0f);
        PlayJumpMotionAsync(to, DEFAULT_JUMP_SPEED, 1.5f);
        yield return null;

        this.DoesGetOn = true;
    }

    /// <summary>
    /// 画面奥方向にずれない移動を行う
    /// </summary>
    private Vector3 _RevisionToTrainCenter(Vector3 p)
    {
        // Moves p 0.2 units toward the train centre in the x-y plane only. For p (0,0,5) and
        // centre (1,0,9), the direction is (1,0,0) and the result is (0.2,0,5). If p already
        // matches the centre in x and y, the zero vector normalizes to zero and p is unchanged.
        Vector3 factor = train.GetTrainCenter() - p;
        factor.z = 0.0f;
        p = p + factor.normalized * 0.2f;
        return p;
    }

    // ときどき起きる降りる時の演出
    private IEnumerator _Tumble()
    {
        // ひっくり返る
        animeManager.Play(CharaAnime.Tumble1);

        // 少し待って
        this.WaitForSecond(Random.Range(1.0f, 2.0f));
        yield return null;

        // 復帰
        this.PlayAnimeAsync(CharaAnime.Tumble2, false);
        yield return null;
    }

    private IEnumerator _GetOff()
    {
        MovePath path = trainmini.GetGetOffPath(this.param);
        // Waits a random 0 to 1 seconds before leaving the seat.
        this.WaitForSecond(Random.Range(0.0f, 1.0f));
        yield return null;

        this.SetLookDirection(path.points[0].position);

        // 大きさを元に戻す
        this._ResetCharaSize();

        // 乗車してる座席の位置を算出して、ジャンプで飛び上がる
        Vector3 position = this._RevisionToTrainCenter(this.GetPosition()) + new Vector3(0.0f, 0.3f, 0.0f);
        // The character is restored to full size and lifted 0.3 above its centred seat before
        // jumping to the first path point.
        SetPosition(position);

        PlayJumpMotionAsync(path.points[0].position, DEFAULT_JUMP_SPEED, 1.5f);
        yield return null;

        // trainに降りることを伝える
        this.train.Leave(this.param);
        // A train speed of 120 or more in either direction marks a fast exit. Without it, only the
        // Util.Percent(20) check can start the tumble here.
        bool tumble = Mathf.Abs(this.train.velocity) >= 120.0f;
        if ((tumble && Util.Percent(70)) || Util.Percent(20))
        {
            // ひっくり返りつつ飛ぶ
            RunAsyncAndBlockedResume(this._Tumble());
            yield return null;
        }

        // 降りた時の喜びアニメ再生
        if (!this.RequestingAbort())
        {
            this.PlayAnimeAsync(CharaAnime.GladMute, Random.Range(3, 5), false);
            yield return null;
        }


        // A slow exit always follows the set path. A fast one follows it only when
        // Util.Percent(10) passes; otherwise it crosses the points in steps with possible tumbles.
        if (!tumble || Util.Percent(10))
        {
            // 設定されてる通りのルートを動く
            MovePathAsync(path, 0.7f);
            yield return null;
        }
        else
        {
            // アニメする距離がけっこういってるから、ひっくり返りながらのコース
            foreach (var point in path.points)
            {
                Vector3 to = point.position;
                while (true)
                {
                    Vector3 current = GetPosition();
                    Vector3 move = to - current;
                    float length = move.magnitude;
                    if (length < 0.01f)
                    {
                        break;
                    }
                    // Each step covers at most one unit. With 2.5 units left the factor is 1/2.5 =
                    // 0.4; with 0.5 left it caps at 1 and reaches the point. The loop ends once
                    // within 0.01.
                    Vector3 next = current + move * Mathf.Min(1.0f, 1.0f / length);
                    GotoRunningLinerNoNormalize(next);
                    yield return null;

                    // それっぽくひっくり返る
                    if (Util.Percent(30))
                    {
                        RunAsyncAndBlockedResume(this._Tumble());
                        yield return null;
                    }
                }
            }
        }
    }

    private IEnumerator _Sit()
    {
        //握手判定
        bool handshake = this.train.HandshakeEnable;
        //握手するかどうかの判定を行ったか？
        bool judgedChangeAnime = false;

        // 乗車してる間はその場でループモーションしてる
        while (!RequestingAbort() && !this.getoff)
        {
            // Seat position and animation are read fresh every frame, so the character follows the
            // moving seat.
            Train.CharaInfo info = this.train.GetCharaInfo(this.param);
            Vector3 p = info.position;
            CharaAnime anime = info.anime;

            CharaAnime current = this.animeManager.CurrentAnime;

            // The handshake permission is read once when the ride starts. A roll happens only
            // while it is allowed, the seat animation is SitSide_WithoutTail and the decoration is
            // working. There is one roll per such stretch, and the flag resets when the conditions
            // lapse, so a later stretch rolls again.
            if (handshake
                && (anime == CharaAnime.SitSide_WithoutTail)
                && (this.decoparts.Working))
            {
                // 握手判定が未の場合条件をクリアしていれば、握手中アニメ判定へ
                if (!judgedChangeAnime)
                {
                    // handShakePersent2 is compared against 0 to 99, so a value of 30 chooses the
                    // handshake 30 times in 100.
                    if (UnityEngine.Random.Range(0, 100) < this.trainmini.handShakePersent2)
                    {
                        current = CharaAnime.SitSide_ShakeHandWithoutTail;
                    }

                    //判定完了
                    judgedChangeAnime = true;
                }

                // 握手が選ばれた場合はAnimeNameを置き換え
                if (current == CharaAnime.SitSide_ShakeHandWithoutTail)
                {
                    // Once the handshake animation is playing, it keeps replacing the seat
                    // animation on later frames of the same stretch.
                    anime = CharaAnime.SitSide_ShakeHandWithoutTail;
                }
            }
            else
            {
                judgedChangeAnime = false;
            }

            this.PlayLoop(anime);
            this.SetPosition(p);
            this.SetLookDirection(this.train.GetTrainCenter());
            animeManager.UpdateImage();

            yield return null;
        }
    }

    /// <summary>
    /// 一つ前に訪問したポイント周辺の降車ポイントをローカル座標で返す
    /// </summary>
    private Vector3 _GetExitPoint()
    {
        // Converts the current position through InverseTransformPoint, passes it with exitPoints
        // to Util.GetNearPoint, and converts the result back through TransformPoint.
        return this.TransformPoint(Util.GetNearPoint(this.InverseTransformPoint(this.GetPosition()), trainmini.exitPoints));
    }

    private Vector3 _GetPositionOnTrain()
    {
        return this.train.GetCharaInfo(this.param).position;
    }
}
