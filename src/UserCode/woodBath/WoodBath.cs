/*
 * Lets characters bathe in a tub with several seats, all reached through a single entry point.
 * sits records which seats are taken. IsUsable claims the first free seat for a character close
 * enough to the entry and returns that seat's index in a RoutineParam, and Finish with the same
 * index frees it again. The busy queries read the same array. sits is sized in Awake from
 * sitPoints, so the seat list must be set before Awake runs.
 */
using UnityEngine;


/// <summary>
/// 木のバス.
/// </summary>
public class WoodBath : DecopartsManager {
    /// <summary>
    /// 開始地点.
    /// </summary>
    [SerializeField]
    private Vector3 m_EntryPoint;

    /// <summary>
    /// 階段ポイント.
    /// </summary>
    [SerializeField]
    private Vector3 m_StairPoint;

    /// <summary>
    /// ポイント.
    /// </summary>
    [SerializeField]
    private Vector3 m_StayPoint;

    /// <summary>
    /// 立ち止まっている時間.
    /// </summary>
    [SerializeField]
    private float m_ThresholdPointReachTime = 0.05f;

    /// <summary>
    /// 座る場所.
    /// </summary>
    [SerializeField]
    private Vector3[] sitPoints;

    /// <summary>
    /// 座っているか否か.
    /// </summary>
    private bool[] sits;

    /// <summary>
    /// 終了地点.
    /// </summary>
    [SerializeField]
    private Vector3 m_ExitPoint;

    /// <summary>
    /// 座る時間.
    /// </summary>
    [SerializeField]
    private float m_SitTime = 0.05f;

    /// <summary>
    /// 波紋.
    /// </summary>
    [SerializeField]
    private GameObject m_Ripple;

    [SerializeField]
    private Vector3 m_RipplePoint;

    [SerializeField]
    private Vector3 m_RipplePoint1;

    /// <summary>
    /// Character state requested for each accepted bather.
    /// </summary>
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_WoodBath;

    /// <summary>
    /// ルーチン用パラメータ.
    /// </summary>
    public class RoutineParam {
        /// <summary>
        /// Seat index to pass back to Finish.
        /// </summary>
        public int index;
        public Vector3 entryPoint;
        public Vector3 stairPoint;
        public Vector3 sitPoint;
        public Vector3 exitPoint;
        public float sitTime;
        public float stayPointReachTime;
        public float stayAnimTime;
        public GameObject ripple;
        /// <summary>
        /// The ripple points are passed without RevisionTurn, unlike the other points.
        /// </summary>
        public Vector3 ripplePoint;
        public Vector3 ripplePoint1;
    };

    /// <summary>
    /// エントリーポイントの取得.
    /// </summary>
    /// <returns>エントリーポイント一覧</returns>
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }

    /// <summary>
    /// 使用されているか.
    /// </summary>
    /// <returns>使用中</returns>
    public override bool IsBusy() {
        // 一つでも座っていれば使用中.
        for (int i = 0; i < sitPoints.Length; i++) {
            // Busy as soon as any seat is taken.
            if (sits[i]) {
                return true;
            }
        }
        return false;
    }
    public override bool IsAllBusy() {
        // 一つでも空いていれば満席ではない.
        for (int i = 0; i < sitPoints.Length; i++) {
            if (!sits[i]) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// There is only one entry point, so the index is ignored and the answer is whether every seat
    /// is taken.
    /// </summary>
    public override bool IsBusyByEntryPoint(int i) {
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation() {
        return IsAllBusy();
    }

    /// <summary>
    /// 使用中でないことを明示.
    /// </summary>
    public void Finish(int n) {
        // Frees seat n, where n is the index from RoutineParam.index.
        sits[n] = false;
    }

    protected override void Awake() {
        base.Awake();
        sits = new bool[sitPoints.Length];
    }

    /// <summary>
    /// 開始できるか.
    /// </summary>
    /// <param name="chara">調査キャラ</param>
    /// <returns>開始パラメータ</returns>
    protected override Param IsUsable(Character chara) {
        if (IsAllBusy()) {
            return null;
        }

        var scale = chara.transform.localPosition - this.transform.localPosition;
        Vector3 entryPoint = RevisionTurn(m_EntryPoint);

        for (int i = 0; i < sitPoints.Length; i++) {
            if (sits[i]) {
                continue;
            }

            // All seats share the entry point, so being too far rejects the character outright
            // instead of trying the next seat.
            if ((entryPoint - scale).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                return null;
            }
            // Marked before returning so the next check sees the seat as taken. Example: with
            // seats 0 and 1 of three taken, this claims seat 2.
            sits[i] = true;

            RoutineParam routineParam = new RoutineParam();
            routineParam.index = i;
            routineParam.entryPoint = entryPoint;
            routineParam.stairPoint = RevisionTurn(m_StairPoint);
            routineParam.sitPoint = RevisionTurn(sitPoints[i]);
            routineParam.exitPoint = RevisionTurn(m_ExitPoint);
            routineParam.sitTime = m_SitTime;
            routineParam.ripple = m_Ripple;
            routineParam.ripplePoint = m_RipplePoint;
            routineParam.ripplePoint1 = m_RipplePoint1;

            return CreateParam(changeState, routineParam);
        }

        return null;
    }

    /// <summary>
    /// Reports the legacy Animation component on the tub object itself.
    /// </summary>
    public bool IsAnimating() {
        return animation.isPlaying;
    }
}
