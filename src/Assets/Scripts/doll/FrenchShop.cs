/*
 * House decoration that characters enter or ride, with door, window, light and smoke props toggled
 * by the character routines. Every instance registers in a static list in Awake, so
 * GetRandomDecoHouse can pick a fixed house that is not fully busy. IsUsable reserves an entry bit
 * in m_UseMask, increments m_EnteringCount and returns a RoutineParam whose action and path points
 * depend on the entry index. Finish undoes both and asks for lights and smoke to turn off, which
 * takes effect only once the entering count is back to zero. Door opening is counted through
 * OpenDoor and CloseDoor. Tap and idle animations are skipped while a lock request is held or a
 * clip is already playing.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class FrenchShop : DecopartsManager
{
    // 入ってきて右へ移動するパラメータ
    [System.Serializable]
    public class EnteringAndToRight : System.ICloneable
    {
        // 入り口からドアまでの動作座標
        public List<UnityEngine.Vector3> toDoorPoints;
        // ドアから閾値更新までの動作座標
        public List<UnityEngine.Vector3> thresholdPoints;
        // 閾値更新から思考への動作座標
        public List<UnityEngine.Vector3> toStayPoints;
        // 行動回数
        public int  minActionCount  = 3;
        public int  maxActionCount  = 5;

        /// <summary>
        /// Shallow copy: the point lists are shared with the template until their fields are
        /// reassigned on the copy.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    // 入ってきて左へ移動するパラメータ
    [System.Serializable]
    public class EnteringAndToLeft : System.ICloneable
    {
        // 入り口からドアまでの動作座標
        public List<UnityEngine.Vector3> toDoorPoints;
        // ドアから閾値更新までの動作座標
        public List<UnityEngine.Vector3> thresholdPoints;
        // 閾値更新から思考への動作座標
        public List<UnityEngine.Vector3> toStayPoints;
        // 行動回数
        public int  minActionCount  = 3;
        public int  maxActionCount  = 5;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    [System.Serializable]
    public class Riding : System.ICloneable
    {
        public List<UnityEngine.Vector3> landingPoints;
        public List<UnityEngine.Vector3> runPoints;
        // 行動回数
        public int  minActionCount  = 2;
        public int  maxActionCount  = 5;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }


    public enum ActionType
    {
        ENTERING_RIGHT,     // ドアを開けて入ってきて右へ移動
        ENTERING_LEFT,      // ドアを開けて入ってきて左へ移動
        RIDE_RIGHT,         // 右へ搭乗
        RIDE_LEFT,          // 左へ搭乗
    }

    public class RoutineParam
    {
        public int  index;
        public int  useMask;
        public Vector3  entryPoint;
        public ActionType   actionType;
        // 入ってきて右へ移動パラメータ
        public EnteringAndToRight    enteringRightParams;
        // 入ってきて左へ移動パラメータ
        public EnteringAndToLeft     enteringLeftParams;
        // 搭乗パラメータ
        public Riding    ridingParams;
    }

    /// <summary>
    /// Shared by all instances. Awake adds each instance and OnDestroy removes it.
    /// </summary>
    private static readonly List<FrenchShop> decoHouses = new List<FrenchShop>();
    
    [SerializeField]
    private float   m_ExitRoomInterval  = 1.0f;

    [SerializeField]
    private List<Vector3>   m_EntryPoints;
    // 入ってきて右へ移動アクションパラメータ
    [SerializeField]
    private EnteringAndToRight   m_EnteringAndToRightParam;
    // 入ってきて左へ移動アクションパラメータ
    [SerializeField]
    private EnteringAndToLeft    m_EnteringAndToLeftParam;
    // 搭乗パラメータ
    [SerializeField]
    private Riding   m_RidingParam;

    [SerializeField]
    private List<GameObject>    m_CloseDoorObjects;
    [SerializeField]
    private List<GameObject>    m_OpenDoorObjects;
    [SerializeField]
    private List<GameObject>    m_LightOnObjects;
    [SerializeField]
    private List<GameObject>    m_LightOffObjects;
    [SerializeField]
    private List<ParticleEmitter>   m_SmokeParticles;
    [SerializeField]
    private List<GameObject>    m_CloseWindowObjects;
    [SerializeField]
    private List<GameObject>    m_OpenWindowObjects;

    /// <summary>
    /// Number of OpenDoor calls not yet matched by CloseDoor.
    /// </summary>
    private int m_OpenDoorRequestCount  = 0;

    /// <summary>
    /// Characters currently inside, incremented by IsUsable and decremented by Finish. Lights and
    /// smoke are switched off only while this is zero.
    /// </summary>
    private int m_EnteringCount = 0;

    /// <summary>
    /// Held lock requests. Tap and idle animations are skipped while this is above zero.
    /// </summary>
    private int m_LockRequestCount  = 0;

    private float   m_LastExitTime  = 0.0f;

    /// <summary>
    /// Bit i is set while entry point i is reserved.
    /// </summary>
    private int m_UseMask;

    // 上から行動可能になる入り口のインデックス
    // 右へ移動開始 噴水のとなりにあった家（入射と退出の位置が違う）
    private static readonly int MAX_ENTERING_RIGHT_COUNT = 1;
    // 左へ移動開始 噴水のお向かいにあった家
    private static readonly int MAX_ENTERING_LEFT_COUNT = 1;
    // 搭乗
    private static readonly int MAX_RIDING_COUNT = 3;

    /// <summary>
    /// Five entry slots in all: index 0 enters right, index 1 enters left, and indices 2 to 4 ride.
    /// </summary>
    private static readonly int MAX_ACTION_COUNT = MAX_ENTERING_RIGHT_COUNT + MAX_ENTERING_LEFT_COUNT + MAX_RIDING_COUNT;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints.ToArray());
    }

    public override bool IsBusy()
    {
        return m_UseMask != 0;
    }

    public override bool IsAllBusy()
    {
        // Mask covering every entry point; for example, five points give 31. Only bits for
        // existing points count.
        int requestBit = (1 << m_EntryPoints.Count) - 1;
        return (m_UseMask & requestBit) == requestBit;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (m_UseMask & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish(int useMask)
    {
        // Decrementing before the light and smoke calls lets the last character out turn them off.
        m_UseMask &= ~useMask;
        m_EnteringCount--;
        SetLight(false);
        SetSmog(false);
    }

    protected override void Awake()
    {
        base.Awake();
        m_UseMask = 0;
        m_EnteringCount = 0;
        decoHouses.Add(this);
    }

    private void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    public static FrenchShop GetRandomDecoHouse()
    {
        if (decoHouses.Count == 0)
        {
            return null;
        }

        // Null entries are skipped. The only candidates are houses whose objManager exists and
        // reports fixed, and that still have a free entry.
        var usableDecoHouses = (from house in decoHouses
                                where house != null && house.objManager != null && house.objManager.IsFixed()
                                where !house.IsAllBusy()
                                select house).ToArray();

        if (usableDecoHouses.Length <= 0)
        {
            return null;
        }

        // Uniform pick; the integer overload of Random.Range excludes its upper bound.
        return usableDecoHouses[UnityEngine.Random.Range(0, usableDecoHouses.Length)];
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        Vector3 characterPosition = chara.transform.localPosition - transform.localPosition;

        // Reads m_EntryPoints at indices up to MAX_ACTION_COUNT - 1 unless an index is skipped as
        // busy, so the list needs that many points for any index reached.
        for (int i = 0; i < MAX_ACTION_COUNT; ++i)
        {
            if (IsBusyByEntryPoint(i))
            {
                continue;
            }

            // The entry point is turned for the distance test, while the returned point is built
            // from the untouched one.
            Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
            if ((entryPoint - characterPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            RoutineParam result = new RoutineParam();
            result.useMask    = (1 << i);
            result.entryPoint = TransformPoint(m_EntryPoints[i]);

            // The slot index picks the action: i = 0 enters right, i = 1 enters left, and i = 2 to
            // 4 ride.
            if (i < MAX_ENTERING_RIGHT_COUNT)
            {
                result.actionType           = ActionType.ENTERING_RIGHT;
                // Cloning first means the list fields reassigned below land on the copy. The
                // serialized template's own fields stay as they were, so each reservation starts
                // from the same local points.
                result.enteringRightParams  = (EnteringAndToRight)m_EnteringAndToRightParam.Clone();
                result.enteringRightParams.toDoorPoints     = TransformPointList(result.enteringRightParams.toDoorPoints);
                result.enteringRightParams.thresholdPoints  = TransformPointList(result.enteringRightParams.thresholdPoints);
                result.enteringRightParams.toStayPoints     = TransformPointList(result.enteringRightParams.toStayPoints);
            }
            else if (i < (MAX_ENTERING_RIGHT_COUNT + MAX_ENTERING_LEFT_COUNT))
            {
                result.actionType           = ActionType.ENTERING_LEFT;
                result.enteringLeftParams   = (EnteringAndToLeft)m_EnteringAndToLeftParam.Clone();
                result.enteringLeftParams.toDoorPoints      = TransformPointList(result.enteringLeftParams.toDoorPoints);
                result.enteringLeftParams.thresholdPoints   = TransformPointList(result.enteringLeftParams.thresholdPoints);
                result.enteringLeftParams.toStayPoints      = TransformPointList(result.enteringLeftParams.toStayPoints);
            }
            else if (i < (MAX_ENTERING_RIGHT_COUNT + MAX_ENTERING_LEFT_COUNT + MAX_RIDING_COUNT))
            {
                result.actionType   = ActionType.RIDE_RIGHT;
                // Every riding slot gets RIDE_RIGHT and the same riding template.
                result.ridingParams = (Riding)m_RidingParam.Clone();
                result.ridingParams.landingPoints   = TransformPointList(result.ridingParams.landingPoints);
                result.ridingParams.runPoints       = TransformPointList(result.ridingParams.runPoints);
            }

            // The reservation bit and the entering count are updated together, and Finish reverses
            // both.
            m_UseMask |= result.useMask;
            m_EnteringCount++;
            return CreateParam(CharacterState.Decoparts_FrenchShop, result);
        }

        return null;
    }

    // アニメーションするかどうか判定用
    public override bool IsAnimationEnable()
    {
        return !IsBusy();
    }

    public void RequestLockAnimation(bool isLock)
    {
        if(isLock)
        {
            // Counted rather than flagged, so two lock calls need two unlock calls before
            // animations resume.
            m_LockRequestCount++;
        }
        else
        {
            m_LockRequestCount--;
        }
    }

    // ドアを開ける
    public void OpenDoor()
    {
        m_CloseDoorObjects.ForEach(delegate (GameObject o)
        {
            o.SetActive(false);
        });
        m_OpenDoorObjects.ForEach(delegate (GameObject o)
        {
            o.SetActive(true);
        });
        // Each call must be paired with CloseDoor; the open-door objects stay shown while the
        // count is above zero.
        m_OpenDoorRequestCount++;
    }

    // ドアを閉める
    public void CloseDoor()
    {
        // For example, two characters open the door (count 2). The first CloseDoor leaves it open
        // at 1, and the second closes it at 0.
        m_OpenDoorRequestCount--;
        if(m_OpenDoorRequestCount == 0)     // ドアを開けるリクエストが0でドアを閉める
        {
            m_CloseDoorObjects.ForEach(delegate (GameObject o)
            {
                o.SetActive(true);
            });
            m_OpenDoorObjects.ForEach(delegate (GameObject o)
            {
                o.SetActive(false);
            });
        }
    }
    
    public void ResetDoor()
    {
        // Clears the request count and forces door, light and smoke off without checking
        // m_EnteringCount.
        m_OpenDoorRequestCount = 0;
        m_CloseDoorObjects.ForEach(delegate (GameObject o)
        {
            o.SetActive(true);
        });
        m_OpenDoorObjects.ForEach(delegate (GameObject o)
        {
            o.SetActive(false);
        });
        SetLightForce(false);
        SetSmogForce(false);
    }

    // 窓を開ける
    public void OpenWindow()
    {
        m_CloseWindowObjects.ForEach(delegate (GameObject o)
        {
            o.SetActive(false);
        });
        m_OpenWindowObjects.ForEach(delegate (GameObject o)
        {
            o.SetActive(true);
        });
    }

    // 窓を閉める
    public void CloseWindow()
    {
        m_CloseWindowObjects.ForEach(delegate (GameObject o)
        {
            o.SetActive(true);
        });
        m_OpenWindowObjects.ForEach(delegate (GameObject o)
        {
            o.SetActive(false);
        });
    }

    public void SetLight(bool isEnable)
    {
        // Turning the light on ignores the entering count.
        if(isEnable)
        {
            m_LightOnObjects.ForEach(delegate (GameObject o)
            {
                o.SetActive(true);
            });
            m_LightOffObjects.ForEach(delegate (GameObject o)
            {
                o.SetActive(false);
            });
        }
        else if(!isEnable && m_EnteringCount == 0)  // 入ってきた数が0じゃなければ消さない
        {
            m_LightOnObjects.ForEach(delegate (GameObject o)
            {
                o.SetActive(false);
            });
            m_LightOffObjects.ForEach(delegate (GameObject o)
            {
                o.SetActive(true);
            });
        }
    }

    /// <summary>
    /// Bypasses the entering count; ResetDoor uses this.
    /// </summary>
    private void SetLightForce(bool isEnable)
    {
        m_LightOnObjects.ForEach(delegate (GameObject o)
        {
            o.SetActive(isEnable);
        });
        m_LightOffObjects.ForEach(delegate (GameObject o)
        {
            o.SetActive(!isEnable);
        });
    }

    // 煙をつける
    public void SetSmog(bool isEnable)
    {
        m_SmokeParticles.ForEach(delegate (ParticleEmitter smoke)
        {
            if (isEnable)
            {
                // Emission follows the same rule as SetLight: it starts at once but stops only
                // when nobody is inside.
                smoke.emit = true;
            }
            else if (!isEnable && m_EnteringCount == 0)
            {
                smoke.emit = false;
            }
        });
    }

    private void SetSmogForce(bool isEnable)
    {
        m_SmokeParticles.ForEach(delegate (ParticleEmitter smoke)
        {
            smoke.emit = isEnable;
        });
    }

    public bool CanExitRoom()
    {
        // Checking uses up the slot: a true result records the time, so callers get at most one
        // true per m_ExitRoomInterval seconds. For example, with an interval of 1, calls at 3.0
        // and 3.5 give true and then false.
        if (Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = Time.time;
            return true;
        }
        return false;
    }

    public void PlayTapAnimation()
    {
        // Skipped while any clip is playing or a lock request is held.
        if (!IsAnimating() && !IsLockingAnimation())
        {
            if(animation.GetClip("DecopartsTap") != null)
            {
                animation.Play("DecopartsTap");
            }

            if(animation.GetClip("DecopartsTap2") != null)
            {
                // If both tap clips exist, this second Play is the one left running, because Play
                // stops other clips on the same layer by default.
                animation.Play("DecopartsTap2");
            }
        }
    }

    public void PlayAnimation()
    {
        if(!IsAnimating() && !IsLockingAnimation())
        {
            // Integer Random.Range excludes its maximum. With 4 clips, animNum runs from 0 to 2,
            // so DecoHouse0 to DecoHouse2 can be played.
            int animNum = UnityEngine.Random.Range(0, animation.GetClipCount() - 1);
            animation.Play("DecoHouse" + animNum);
        }
    }

    public bool IsAnimating()
    {
        // Uses the legacy Animation component on this object.
        return animation.isPlaying;
    }

    private bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }
}
