/*
 * Lets a decoration house hand its entry points out to characters, recording each taken point as
 * one bit in m_UseMask, and switches its door, window, light and smoke objects as those characters
 * act. IsUsable reserves the first free point within reach and returns a RoutineParam whose
 * parameter points are copied and converted with TransformPoint; Finish with the same mask later
 * releases it. Opening the door is counted, so the door shows closed only after every OpenDoor has
 * a matching CloseDoor, and light and smoke stay on while m_EnteringCount is above zero. Awake and
 * OnDestroy keep a static list of houses for GetRandomDecoHouse.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
///  家バージョン1.
///  入り口3つ、窓が2つのオブジェクト
/// </summary>
public class HouseWithWindow : DecopartsManager
{
    /// <summary>
    ///  3Dモデルの回転から求められるPointの座標
    ///  窓  x 1
    ///  入り口 x 3
    ///  騎乗 x 1
    /// </summary>
    [SerializeField]
    private List<Vector3> m_EntryPoints;

    /// <summary>
    ///  窓パラメータ
    ///  入り口1
    ///  窓1
    /// </summary>
    #region EntryAndWindowParam
    [Serializable]
    public class EnteringAndWindow  : System.ICloneable
    {
        public Vector3 thresholdPoint;          // 入室から数歩先の待機位置
        public Vector3 stayPoint;               // 移動先
        public Vector3 windowFromPoint;         // 窓イベントの初期位置
        public Vector3 windowThresholdPoint;    // 窓イベントの待機位置
        public Vector3 windowToPoint;           // 窓イベントの移動先
        /// <summary>
        /// Viewing time range in seconds for the window event; this class only carries the values,
        /// and they reach the character through RoutineParam.
        /// </summary>
        public int     minViewSec = 10;
        public int     maxViewSec = 30;

        #region ICloneable メンバ

        /// <summary>
        /// MemberwiseClone is a shallow copy: the Vector3 and int fields are copied by value, so
        /// IsUsable can overwrite the copy's points with converted ones without changing the
        /// serialized parameters.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
    [SerializeField]
    private EnteringAndWindow m_EnteringAndWindowParam;
    #endregion


    /// <summary>
    ///  入室のみのパラメータ
    ///  入り口2
    /// </summary>
    #region EntryParam
    [Serializable]
    public class Entering : System.ICloneable
    {
        public Vector3 thresholdPoint;          // 入室から数歩先の待機位置
        public Vector3 stayPoint;               // 移動先
        public int minStaySec = 3;
        public int maxStaySec = 5;


        #region ICloneable メンバ

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
    [SerializeField]
    private Entering m_EnteringParam;
    #endregion

    /// <summary>
    ///  騎乗のパラメータ
    ///  入り口1
    /// </summary>
    #region RidingParam
    [Serializable]
    public class Riding : System.ICloneable
    {
        public Vector3[] landingPoints;         // 着地点/右手/左手
        public Vector3 sleepPoint;              // 昼寝の移動先
        public int minSleepSec = 10;
        public int maxSleepSec = 30;

        #region ICloneable メンバ

        /// <summary>
        /// Shallow copy: sleepPoint is copied by value, but landingPoints refers to the same array
        /// as the serialized field until IsUsable assigns the converted result to the copy's field.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
    [SerializeField]
    private Riding m_RidingParam;
    #endregion

    /// <summary>
    ///  扉が閉じているオブジェクト
    /// </summary>
    [SerializeField]
    private List<GameObject> m_CloseDoorObjects;

    /// <summary>
    ///  扉が開いているオブジェクト
    /// </summary>
    [SerializeField]
    private List<GameObject> m_OpenDoorObjects;

    /// <summary>
    ///  部屋の照明についているオブジェクト
    /// </summary>
    [SerializeField]
    private List<GameObject> m_LightOnObjects;

    /// <summary>
    ///  部屋の照明が消えているオブジェクト
    /// </summary>
    [SerializeField]
    private List<GameObject> m_LightOffObjects;

    /// <summary>
    ///  煙突のオブジェクト
    /// </summary>
    [SerializeField]
    private List<ParticleEmitter> m_SmokeParticles;

    /// <summary>
    ///  窓が閉じているオブジェクト
    /// </summary>
    [SerializeField]
    private List<GameObject> m_CloseWindowObjects;

    /// <summary>
    ///  窓が開いているオブジェクト
    /// </summary>
    [SerializeField]
    private List<GameObject> m_OpenWindowObjects;

    /// <summary>
    ///  扉をアニメーションによって開けるリクエスト数
    ///  0:閉じている
    ///  1...:開いている
    /// </summary>
    private int m_OpenDoorRequestCount;

    /// <summary>
    ///  入室リクエスト数。
    /// </summary>
    private int m_EnteringCount;

    /// <summary>
    ///  退室状態になったことのある時間
    /// </summary>
    private float m_LastExitTime;

    /// <summary>
    ///  使用マスク
    /// </summary>
    private int   m_UseMask;

    /// <summary>
    ///  アニメーションのロックをリクエストしているかどうか
    ///  0:してない
    ///  1...:リクエスト中
    /// </summary>
    private int m_LockRequestCount;

    /// <summary>
    ///  同時に実行できる窓アニメーションの最大数
    /// </summary>
    static int MAX_ENTERING_AND_WINDOW_COUNT = 1;

    /// <summary>
    ///  同時に実行できる入室アニメーションの最大数
    /// </summary>
    static int MAX_ENTERING_COUNT = 3;

    /// <summary>
    ///  同時に実行できる騎乗アニメーションの最大数
    /// </summary>
    static int MAX_RIDING_COUNT = 1;

    /// <summary>
    ///  同時に実行できるアニメーションの最大数
    /// </summary>
    static int MAX_ACTION_COUNT = MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;

    /// <summary>
    ///  シーン上の家の一覧
    /// </summary>
    private static List<HouseWithWindow> decoHouses = new List<HouseWithWindow>();


    /// <summary>
    ///  退室から入室できるまでの時間
    /// </summary>
    [SerializeField]
    private float m_ExitRoomInterval = 1.0f;

    /// <summary>
    ///  アニメーションタイプ
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// The declared order does not decide the type; IsUsable chooses it from the entry point
        /// index.
        /// </summary>
        RIDE,       // 騎乗
        WINDOW,     // 窓
        ENTERING,   // 入室　
    }

    /// <summary>
    ///  ルーティンパラメータ
    /// </summary>
    public class RoutineParam
    {
        public int index;
        /// <summary>
        /// The single bit this routine reserved in m_UseMask; Finish expects this same value to
        /// release the entry point.
        /// </summary>
        public int useMask;
        /// <summary>
        /// entryPoint is the chosen entry point converted with TransformPoint, and only the params
        /// field matching actionType is filled while the other two stay null.
        /// </summary>
        public Vector3 entryPoint;
        public ActionType actionType;
        public EnteringAndWindow enteringAndWindowParams;
        public Entering  enteringParams;
        public Riding ridingParams;
    }

    public override Vector3[] GetEntryPoints()
    {
        return this.RevisionTurn(m_EntryPoints.ToArray());
    }

    public override bool IsBusy()
    {
        return m_UseMask != 0;
    }

    public override bool IsAllBusy()
    {
        // 入り口の数のビットが全て立っていればIsAllBusy
        int max = (1 << m_EntryPoints.Count) - 1;

        // Builds a mask with one bit per entry point and checks that all of them are set; with
        // five points max is (1 << 5) - 1 = 31, so busy points 0 to 4 give 31 & 31 == 31.
        return (m_UseMask & max) == max;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Bit n stands for entry point n; for example, a mask of 0b00101 reports points 0 and 2 as
        // busy.
        return (m_UseMask & (1 << entryPointIndex)) == 0 ? false : true;
    }

    public override bool IsPlayingAnimation()
    {
        // Reports playing only when every entry point is taken, not when the Animation component
        // is running; that case is checked by IsAnimating.
        return IsAllBusy();
    }

    public void Finish(int useMask)
    {
        // Clears only the bits passed in, so the reservations of other characters stay set.
        m_UseMask &= (~useMask);

        // The decrement comes before the light and smoke calls so they see the count with this
        // character removed; their off state is applied only once the count reaches zero.
        m_EnteringCount--;

        SetLight(false);
        SetSmog(false);
    }

    protected override void Awake()
    {
        base.Awake();

        // Both counters start at zero before the house is registered, so GetRandomDecoHouse treats
        // it as free.
        m_UseMask       = 0;
        m_EnteringCount = 0;

        decoHouses.Add(this);
    }

    void OnDestroy()
    {
        // Without this removal the static list would keep a reference to a destroyed house.
        decoHouses.Remove(this);
    }

    public static HouseWithWindow GetRandomDecoHouse()
    {
        if (decoHouses.Count == 0) {
            return null;
        }

        // Keeps only houses that are not destroyed (Unity's == null is also true for destroyed
        // objects), whose objManager reports IsFixed, and that still have a free entry point.
        HouseWithWindow[] houses = decoHouses.Where(house =>
            {
                if (house == null || house.objManager == null) {
                    return false;
                }

                if (house.objManager.IsFixed() == false) {
                    return false;
                }

                return house.IsAllBusy() == false;
            }).ToArray();

        if (houses.Length <= 0) {
            return null;
        }

        // Random.Range with int arguments excludes the maximum, so any index from 0 to Length - 1
        // can be chosen.
        return houses[UnityEngine.Random.Range(0, houses.Length)];
    }

    /// <summary>
    /// Reserves a free entry point for chara and returns the routine parameters, or null when all
    /// points are busy or none lies within ENTRY_DISTANCE_LIMIT_SQR.
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy() == true) {
            return null;
        }

        // The character's offset from the house in local positions, compared below against each
        // entry point after RevisionTurn.
        Vector3 haveDistance = chara.transform.localPosition - this.transform.localPosition;

        // 空いている入り口を探す。
        for (int ei = 0; ei < MAX_ACTION_COUNT; ei++)
        {
            // The loop walks indexes 0 to MAX_ACTION_COUNT - 1 (0 to 4), so m_EntryPoints must
            // hold at least five points; the first free point in range wins, not the nearest one.
            if (IsBusyByEntryPoint(ei) == true) {
                continue;
            }

			// キャラクターからの距離を測る。
            Vector3 denti = this.RevisionTurn(m_EntryPoints[ei]);

            // Squared distances avoid a square root; a point exactly on the limit still counts as
            // reachable because only greater values are skipped.
            if ((denti - haveDistance).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }
            
            // 入室イベント発生の条件が揃った。
            RoutineParam routineParam = new RoutineParam();

            // Example: ei = 2 gives a useMask of 0b00100.
            routineParam.useMask = 1 << ei;
            routineParam.entryPoint = this.TransformPoint(m_EntryPoints[ei]);

            // 窓イベント
            if (ei < MAX_ENTERING_AND_WINDOW_COUNT) {
                // The index ranges follow the MAX constants: 0 is the window event, 1 to 3 are
                // entering, and 4 is riding.
                routineParam.actionType = ActionType.WINDOW;
                // Each point of the copy is converted with TransformPoint, which leaves the
                // serialized parameters in their local form for the next call.
                routineParam.enteringAndWindowParams = (EnteringAndWindow)m_EnteringAndWindowParam.Clone();
                routineParam.enteringAndWindowParams.thresholdPoint = this.TransformPoint(routineParam.enteringAndWindowParams.thresholdPoint);
                routineParam.enteringAndWindowParams.stayPoint = this.TransformPoint(routineParam.enteringAndWindowParams.stayPoint);
                routineParam.enteringAndWindowParams.windowFromPoint = this.TransformPoint(routineParam.enteringAndWindowParams.windowFromPoint);
                routineParam.enteringAndWindowParams.windowThresholdPoint = this.TransformPoint(routineParam.enteringAndWindowParams.windowThresholdPoint);
                routineParam.enteringAndWindowParams.windowToPoint = this.TransformPoint(routineParam.enteringAndWindowParams.windowToPoint);

            // 入室イベント
            } else if (ei < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT) {
                routineParam.actionType = ActionType.ENTERING;
                routineParam.enteringParams = (Entering)m_EnteringParam.Clone();
                routineParam.enteringParams.thresholdPoint = this.TransformPoint(routineParam.enteringParams.thresholdPoint);
                routineParam.enteringParams.stayPoint = this.TransformPoint(routineParam.enteringParams.stayPoint);

            // 騎乗
            } else if (ei < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT) {
                routineParam.actionType = ActionType.RIDE;
                routineParam.ridingParams = (Riding)m_RidingParam.Clone();
                routineParam.ridingParams.landingPoints = this.TransformPoint(routineParam.ridingParams.landingPoints);
                routineParam.ridingParams.sleepPoint = this.TransformPoint(routineParam.ridingParams.sleepPoint);
            }
            
            // The bit and the counter are set only on success, so a null return leaves the house
            // unchanged; Finish undoes both.
            m_UseMask |= routineParam.useMask;
            m_EnteringCount++;

            return CreateParam(CharacterState.Decoparts_HouseWithWindow, routineParam);
        }

        return null;
    }

    public override bool IsAnimationEnable()
    {
        // True only when no entry point is reserved.
        return (IsBusy() == false);
    }

    /// <summary>
    /// Calls are counted, so each true must be paired with a false; the lock holds while any
    /// request remains.
    /// </summary>
    public void RequestLockAnimation(bool isLock)
    {
        if (isLock == true) {
            m_LockRequestCount++;
        } else {
            m_LockRequestCount--;
        }
    }

    /// <summary>
    ///  扉を開ける
    /// </summary>
    public void OpenDoor()
    {
        m_CloseDoorObjects.ForEach(o => o.SetActive(false));
        m_OpenDoorObjects.ForEach(o => o.SetActive(true));

        // Each call adds one request, and the objects are switched even if the door is already
        // open.
        m_OpenDoorRequestCount++;
    }

    /// <summary>
    ///  扉を閉じる
    /// </summary>
    public void CloseDoor()
    {
        m_OpenDoorRequestCount--;

        // The closed objects come back only when the last request is closed; for example, two
        // OpenDoor calls followed by one CloseDoor leave the count at 1 and the door open.
        if (m_OpenDoorRequestCount == 0) {
            m_CloseDoorObjects.ForEach(o => o.SetActive(true));
            m_OpenDoorObjects.ForEach(o => o.SetActive(false));
        }
    }

    /// <summary>
    ///  扉の状態をリセットする
    /// </summary>
    public void ResetDoor()
    {
        // Drops all outstanding requests at once instead of waiting for CloseDoor calls, and the
        // forced variants below turn light and smoke off even while m_EnteringCount is above zero.
        m_OpenDoorRequestCount = 0;

        m_CloseDoorObjects.ForEach(o => o.SetActive(true));
        m_OpenDoorObjects.ForEach(o => o.SetActive(false));

        // ライトも消しておく。
        SetLightForce(false);

        // 煙も消しておく。
        SetSmogForce(false);
    }

    /// <summary>
    ///  窓を開ける
    /// </summary>
    public void OpenWindow()
    {
        // Window objects are not counted like the door; the last call decides the state.
        m_CloseWindowObjects.ForEach(o => o.SetActive(false));
        m_OpenWindowObjects.ForEach(o => o.SetActive(true));
    }

    /// <summary>
    ///  窓を閉じる
    /// </summary>
    public void CloseWindow()
    {
        m_CloseWindowObjects.ForEach(o => o.SetActive(true));
        m_OpenWindowObjects.ForEach(o => o.SetActive(false));
    }

    /// <summary>
    ///  照明の表示
    /// </summary>
    public void SetLight(bool isEnable)
    {
        // Turning on always applies; turning off is ignored while any entry is still counted in
        // m_EnteringCount.
        if (isEnable == true) {
            m_LightOnObjects.ForEach(o => o.SetActive(true));
            m_LightOffObjects.ForEach(o => o.SetActive(false));
        } else if (isEnable == false && m_EnteringCount == 0) {
            m_LightOnObjects.ForEach(o => o.SetActive(false));
            m_LightOffObjects.ForEach(o => o.SetActive(true));
        }
    }

    /// <summary>
    ///  強制的に照明の表示をする
    /// </summary>
    private void SetLightForce(bool isEnable)
    {
        // Ignores m_EnteringCount; only ResetDoor calls this.
        m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
        m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
    }

    /// <summary>
    ///  煙突の表示
    /// </summary>
    public void SetSmog(bool isEnable)
    {
        m_SmokeParticles.ForEach(smoke =>
            {
                // Follows the same rule as SetLight: emission starts at once but stops only when
                // m_EnteringCount is zero.
                if (isEnable == true) {
                    smoke.emit = true;
                } else if (isEnable == false && m_EnteringCount == 0) {
                    smoke.emit = false;
                }
            });
    }

    /// <summary>
    ///  強制的に煙突を表示する
    /// </summary>
    private void SetSmogForce(bool isEnable)
    {
        m_SmokeParticles.ForEach(smoke =>
            {
                smoke.emit = isEnable;
            });
    }

    /// <summary>
    ///  退室できる状態か確認する
    /// </summary>
    /// <returns></returns>
    public bool CanExitRoom()
    {
        // Acts as a rate limit: true at most once per m_ExitRoomInterval, and a true result stamps
        // the time. With an interval of 1.0 and the last exit at 5.0, a call at 5.8 returns false,
        // while one at 6.1 returns true and moves the stamp to 6.1.
        if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
            m_LastExitTime = Time.time;
            return true;
        }
        return false;
    }

    /// <summary>
    ///  指タップアニメーション
    /// </summary>
    public void PlayTapAnimation()
    {
        // The tap animation is skipped while any clip plays or while a lock request is held.
        if (IsAnimating() == false && IsLockingAnimation() == false) {

            if (animation.GetClip("DecopartsTap") != null) {
                animation.Play("DecopartsTap");
            }
            // When both clips exist both Play calls run, so DecopartsTap2 is the one started last.
            if (animation.GetClip("DecopartsTap2") != null) {
                animation.Play("DecopartsTap2");
            }
        }
    }

    public void PlayAnimation()
    {
        if (IsAnimating() == false && IsLockingAnimation() == false) {

            // Integer Random.Range excludes its maximum, so with 4 clips num is 0, 1 or 2 and the
            // clip played is named DecoHouse0 to DecoHouse2.
            int num = UnityEngine.Random.Range(0, animation.GetClipCount() - 1);

            animation.Play("DecoHouse" + num);
        }
    }

    /// <summary>
    ///  アニメーションしているかどうか
    /// </summary>
    public bool IsAnimating()
    {
        // Checks the Animation component's isPlaying, independent of entry point use.
        return (animation.isPlaying);
    }

    /// <summary>
    ///  アニメーションを中断できる状態かどうか
    /// </summary>
    private bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }
}
