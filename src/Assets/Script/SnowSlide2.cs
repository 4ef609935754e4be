/*
 * Runs a slide decoration that allows up to maxUseCount characters at once, tracked by useCount.
 * IsUsable checks the count and the distance to the single entry point. It then deep-clones the
 * route template `param`, turns every route point into the space returned by TransformPoint, and
 * counts the use. Finish undoes the count. TrySetSemaphore is a simple start lock that is released
 * two seconds after it is given up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;


public class SnowSlide2 : DecopartsManager
{

    private bool busy;
    /// <summary>
    /// Raised by IsUsable and lowered by Finish; IsBusy compares it with maxUseCount.
    /// </summary>
    private int useCount;
    public Vector3 entryPoint;
    public Vector3 sitdownOffset;
    public float sitdownTime;
    public Vector3 tumbleOffset;
    public float tumbleTime;
    public int maxUseCount ;


    public float jumpSpeed   = 7.2f;
    public float slideSpeed = 4.2f;
    public float endParsent = 30;           //滑り台の終わりで止まる確率
    public float waitTimeOnTop = 0.5f;      //頂上で止まる時間
    public float reverseParsent = 100;      //上る時に下った分だけ戻る確率
    public float slideParsent = 85;         //滑る確率
    public float jumpPath1Parsent = 2.5f;      //ジャンプパターン１の確率
    public float jumpPath2Parsent = 2.5f;      //ジャンプパターン２の確率
    [SerializeField]
    public SnowSlide2.RoutineParam param;

    // 二重起動フラグ
    bool semaphore = false;

    public enum MoveType
    {
        Running,
        Walk,
        Jump,
        Slide,
        Tumble,
    }

    [Serializable]
    public class Route : System.ICloneable
    {
        public Vector3 p;
        public bool front;
        public MoveType moveType;
        public float slideSpeed;
        public float runningSpeed = 1f;
        public bool end;        //滑り台に入る瞬間のジェスチャ
        public bool reversePoint;       //下る時に滑る確率 / 上る時に上る時間を追加する場所

        //※trueの場合はリバース発動(１～２パーセント)
        public bool reverseSuccess;     //スライドを上る時に下った分だけ戻る確率を復活させる
        public bool reverseLR;      //リバースが成功したら左右入替え
        public float charaRotate;       //キャラクターの回転角度

        public object Clone()
        {
            // Every field of Route is a value type, so the memberwise copy is fully independent of
            // the source.
            return MemberwiseClone();
        }
    }

    [Serializable]
    public class RoutineParam : System.ICloneable
    {
        /// <summary>
        /// paramにRoutesを用意
        /// </summary>
        public Route[] routes;
        public Route[] slide;
        public Route[] jumpPath1;
        public Route[] jumpPath2;
        public Route[] reverse;
        public Route[] reverse2;

        /// <summary>
        /// ルートロット重複を防ぐためにルート情報クラスをIClonableにして
        /// クローンしたルート情報を使用する
        /// </summary>
        /// <param name="routes"></param>
        /// <returns></returns>
        private static Route[] RoutesClone(Route[] routes)
        {
            Route[] tmp = new Route[routes.Length];

            for (int i = 0; i < tmp.Length; ++i)
            {
                tmp[i] = (Route)routes[i].Clone();
            }

            return tmp;
        }

        /// <summary>
        /// ルートロット重複を防ぐためにルート情報クラスをIClonableにして
        /// クローンしたルート情報を使用する
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone copies only the array references, so each array is replaced with a
            // copy of its elements. This keeps the later in-place edits away from the template.
            var ret = (RoutineParam)MemberwiseClone();

            ret.routes = RoutesClone(routes);
            ret.slide = RoutesClone(slide);
            ret.jumpPath1 = RoutesClone(jumpPath1);
            ret.jumpPath2 = RoutesClone(jumpPath2);
            ret.reverse = RoutesClone(reverse);
            ret.reverse2 = RoutesClone(reverse2);

            return ret;
        }
    }

    public override Vector3[] GetEntryPoints()
    {
        return new Vector3[] { RevisionTurn(entryPoint) };
    }

    /// <summary>
    /// 何かやっているとき
    /// </summary>
    /// <returns></returns>
    public override bool IsBusy()
    {
        // With maxUseCount 2, two slides in progress make this true and any further character is
        // turned away until Finish runs.
        return (useCount >= maxUseCount);
    }

    /// <summary>
    /// 全部が忙しい状態になっているか
    /// </summary>
    /// <returns></returns>
    public override bool IsAllBusy()
    {
        return (IsBusy());
    }

    /// <summary>
    /// アニメーションが再生中か
    /// </summary>
    /// <returns></returns>
    public override bool IsPlayingAnimation()
    {
        return (IsBusy());
    }

    /// <summary>
    /// エントリーポイントごとの予約状態を取得
    /// </summary>
    /// <param name="entryPointIndex"></param>
    /// <returns></returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (IsBusy());
    }

    protected override void Awake()
    {
        base.Awake();

        semaphore = false;
    }

    public void Finish()
    {
        // Frees one use slot; each Finish should match one successful IsUsable.
        -- useCount;
        busy = false;
    }
    private void _NormalizeRoutes(Route[] routes)
    {
        for (int i = 0; i < routes.Length; ++i)
        {
            // The point is overwritten in place, which is why IsUsable works on a clone. On the
            // template itself, each call would transform points that were already transformed.
            routes[i].p = TransformPoint(routes[i].p);
        }
    }
    protected override Param IsUsable(Character chara)
    {
        if (IsBusy())
        {
            return null;
        }

        var position = chara.transform.localPosition - this.transform.localPosition;
        var entry = RevisionTurn(entryPoint);

        //invalid
        if ((entry - position).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
        {
            return null;
        }

        // Each character gets its own copy of the routes, so changes to one run do not affect
        // others or the serialized param.
        RoutineParam rp = (RoutineParam)param.Clone(); //Routeクローン（_ルートロット重複対策）

        //normalize
        _NormalizeRoutes(rp.routes);
        _NormalizeRoutes(rp.slide);
        _NormalizeRoutes(rp.jumpPath1);
        _NormalizeRoutes(rp.jumpPath2);
        _NormalizeRoutes(rp.reverse);
        _NormalizeRoutes(rp.reverse2);
        // The use is counted only after all checks pass, so rejected calls leave useCount
        // unchanged.
        ++useCount;

        return CreateParam(ChangeState, rp);
    }
    /// <summary>
    /// The resulting state comes from this property, so a derived class can reuse the slide logic
    /// with its own state.
    /// </summary>
    protected virtual CharacterState ChangeState { get { return CharacterState.Decoparts_SnowSlide2; }
    }

    /// <summary>
    /// 非同期的な起動に対応できる仕組みにしたい
    /// </summary>
    /// <param name="flag"></param>
    /// <returns></returns>
    public bool TrySetSemaphore(bool flag = true)
    {
        // Passing false does not release at once: it starts DelayReset by name and returns true
        // straight away.
        if (flag == false)
        {
            StartCoroutine("DelayReset");
            return true;
        }
        // Only the first caller gets true; later callers get false until the delayed reset clears
        // the flag.
        if (semaphore == false)
        {
            semaphore = true;
            return true;    // 起動OK
        }
        return false;       // 起動NG
    }

    // 数秒後にリセット
    private IEnumerator DelayReset()
    {
        // The lock stays held for two more seconds after release is asked for, then clears.
        yield return new WaitForSeconds(2.0f);
        semaphore = false;
    }
}
