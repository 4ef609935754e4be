/*
 * Lets characters sit on a bench with several seats, or sometimes lie down across it. Entry point
 * i pairs with sit point i and with bit i of the sits mask. IsUsable takes the first free,
 * reachable entry, sets its bit and returns a RoutineParam carrying that bit so Finish can clear
 * it. When the bench is empty a character may sleep instead, which claims every bit at once, so
 * nobody else joins until Finish releases them.
 */
using System;
using UnityEngine;

/// <summary>
/// 玄関にあるベンチ.
/// </summary>
public class WhiteBench : DecopartsManager {
    /// <summary>
    /// 玄関ポイントに入場が可能なポイント一覧.
    /// </summary>
    [SerializeField]
    private Vector3[] entryPoints;

    /// <summary>
    /// 椅子に座るポイント一覧.
    /// </summary>
    [SerializeField]
    private Vector3[] sitPoints;

    /// <summary>
    /// 寝るときのポイント.
    /// </summary>
    [SerializeField]
    private Vector3 sleepPoint;

    /// <summary>
    /// 椅子に座っているか否かのビット.
    /// </summary>
    private int sits;

    /// <summary>
    /// Character state requested for every accepted character.
    /// </summary>
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_WhiteBench;

    /// <summary>
    /// 座る時間.
    /// </summary>
    [SerializeField]
    private float sitTime = 0.8f;

    /// <summary>
    /// 座るタイミング.
    /// </summary>
    [SerializeField]
    private float sitStartTimiing = 0.7f;

    /// <summary>
    /// 端に座る時間.
    /// </summary>
    [SerializeField]
    private float sideSitTime = 0.8f;

    /// <summary>
    /// 端に座るタイミング.
    /// </summary>
    [SerializeField]
    private float sideSitStartTiming = 0.7f;

    /// <summary>
    /// 座る過程で使用する最小時間.
    /// </summary>
    [SerializeField]
    private float minSitTime = 5.0f;

    /// <summary>
    /// 座る過程で使用する最大時間.
    /// </summary>
    [SerializeField]
    private float maxSitTime = 10.0f;

    /// <summary>
    /// 寝る過程で使用する最小時間.
    /// </summary>
    [SerializeField]
    private float minSleepTime = 10.0f;

    /// <summary>
    /// 寝る過程で使用する最大時間.
    /// </summary>
    [SerializeField]
    private float maxSleepTime = 15.0f;

    /// <summary>
    /// 寝るかの可否.
    /// </summary>
    [SerializeField]
    private bool isSleep = true;

    /// <summary>
    /// ルーチン用パラメータ.
    /// </summary>
    public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3 sitPoint;
        public Vector3 sleepPoint;
        public float sitTime;
        public float sitStartTiming;
        public bool sleep;
        /// <summary>
        /// Bit mask that Finish releases: one seat bit when sitting, -1 (all bits) when sleeping.
        /// </summary>
        public int useMask;
        public float minActionTime;
        public float maxActionTime;
    };

    /// <summary>
    /// エントリーポイントの取得.
    /// </summary>
    /// <returns>エントリーポイント一覧</returns>
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
    }

    /// <summary>
    /// 使用されているか.
    /// </summary>
    /// <returns>使用中</returns>
    public override bool IsBusy() {
        return sits != 0;
    }

    public override bool IsAllBusy() {
        // One bit per sit point; for example, 3 sit points give 0b111. A sleeper's -1 covers this
        // mask too, so the bench reads as full.
        int mask = (1 << sitPoints.Length) - 1;
        return (sits & mask) == mask;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        // Bit test by entry index. A sleeper sets all bits, so every entry point reads as busy.
        return (sits & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation() {
        return IsAllBusy();
    }

    protected override void Awake() {
        base.Awake();
        sits = 0;
    }

    /// <summary>
    /// 使用中でないことを明示.
    /// </summary>
    public void Finish(int useMask) {
        // Clears just the given bits, so a sleeper's -1 frees the whole bench.
        sits &= ~useMask;
    }

    /// <summary>
    /// 開始できるか.
    /// </summary>
    /// <param name="chara">調査キャラ</param>
    /// <returns>開始パラメータ</returns>
    protected override Param IsUsable(Character chara) {
        // Character position relative to the bench, in the same local space as the entry points.
        var scale = chara.transform.localPosition - this.transform.localPosition;

        // Entry points are tried in order, so the lowest free, reachable one wins.
        for (int i = 0; i < entryPoints.Length; i++) {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);

            int use = 1 << i;

            // 座る場所が埋まっているのでパス.
            if ((sits & use) != 0) {
                continue;
            }

            // 入場可能な距離にいない場合.
            if ((entryPoint - scale).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }

            RoutineParam routineParam = new RoutineParam();
            routineParam.entryPoint = entryPoint;

            // 誰も座っていなければ、キャラクターの確率で寝る.
            if (sits == 0 && UnityEngine.Random.Range(0, 100) < chara.Param.CenterSleepOnWhiteBench && isSleep) {
                //中央なら寝る
                var cent = sitPoints.Length / 2 == i;
                // Sleeping requires an empty bench, isSleep enabled, and a Random.Range(0, 100)
                // roll (0–99) below the character's CenterSleepOnWhiteBench; a value of 30 sleeps
                // on 30% of empty-bench visits. Entering by the middle index (sitPoints.Length /
                // 2, which is 1 for 3 seats) uses the normal sit timings, and any other entry uses
                // the side timings.
                routineParam.sitStartTiming = cent ? sitStartTimiing : sideSitStartTiming;
                routineParam.sitTime = cent ? sitTime : sideSitTime;
                // The sleeper always sits at the middle sit point, whichever entry it came
                // through.
                routineParam.sitPoint = RevisionTurn(sitPoints[sitPoints.Length / 2]);
                routineParam.useMask = -1;
                routineParam.sleep = true;
                routineParam.sleepPoint = RevisionTurn(sleepPoint);
                routineParam.minActionTime = minSleepTime;
                routineParam.maxActionTime = maxSleepTime;
            }
            else {
                routineParam.sitStartTiming = sitStartTimiing;
                routineParam.sitTime = sitTime;
                // Indexed by the entry index, so sitPoints needs at least as many entries as
                // entryPoints.
                routineParam.sitPoint = RevisionTurn(sitPoints[i]);
                routineParam.useMask = use;
                routineParam.sleep = false;
                routineParam.minActionTime = minSitTime;
                routineParam.maxActionTime = maxSitTime;
            }

            //椅子使用にフラグを立てる
            sits |= routineParam.useMask;

            return CreateParam(changeState, routineParam);
        }

        // Reached when every entry is taken or too far away.
        return null;
    }
}
