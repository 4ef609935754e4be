/*
 * Runs a house decoration with four action slots. Slots 0 and 1 send a character inside, and slots
 * 2 and 3 let it ride on the building. IsUsable fills a RoutineParam for the first free, close
 * slot and sets that slot's bit in m_UseMask until Finish clears it. Every house adds itself to a
 * static list in Awake and removes itself in OnDestroy, so GetRandomDecoHouse can pick a fixed
 * house with a free slot. SetLight(true) and SetSmog(true) switch lights and smoke on at any time,
 * but switching them off waits until m_EnteringCount is zero. Doors and animation locking work as
 * reference counts.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
public class TallHouse : DecopartsManager
{
    /// <summary>
    /// Slot i reads m_EntryPoints[i] and owns bit i of m_UseMask.
    /// </summary>
    [SerializeField]
    private List<Vector3> m_EntryPoints;
    [SerializeField]
    private EnteringParams m_EnteringParams;
    [SerializeField]
    private RideParams m_RideParams;
    [SerializeField]
    private List<GameObject> m_CloseDoorObjects;
    [SerializeField]
    private List<GameObject> m_OpenDoorObjects;
    [SerializeField]
    private List<GameObject> m_LightOnObjects;
    [SerializeField]
    private List<GameObject> m_LightOffObjects;
    [SerializeField]
    private List<ParticleEmitter> m_SmokeParticles;
    [SerializeField]
    private float m_ExitRoomInterval = 1.0f;

    /// <summary>
    /// OpenDoor raises it and CloseDoor lowers it; the door objects flip back to closed only when
    /// it returns to zero.
    /// </summary>
    private int m_OpenDoorRequestCount;
    /// <summary>
    /// Number of characters holding the two entering slots; while it is above zero, SetLight(false)
    /// and SetSmog(false) change nothing.
    /// </summary>
    private int m_EnteringCount;
    /// <summary>
    /// While above zero, PlayTapAnimation and PlayAnimation do nothing.
    /// </summary>
    private int m_LockRequestCount;
    /// <summary>
    /// Time.time of the last exit that CanExitRoom allowed.
    /// </summary>
    private float m_LastExitTime;
    /// <summary>
    /// Bit i is set while slot i is in use.
    /// </summary>
    private int m_UseMask;

    [Serializable]
    public class EnteringParams
    {
        public Vector3 m_ThresholdPoint;
        public Vector3 m_StayPoint;
        public int m_MinStayCount = 3;
        public int m_MaxStayCount = 5;
        public float stayAnimTime = 0.8f;
    }
    [Serializable]
    public class RideParams
    {
        /// <summary>
        /// These lists are indexed by slot minus MAX_ENTERING_COUNT, so index 0 serves slot 2 and
        /// index 1 serves slot 3.
        /// </summary>
        public List<Vector3> m_LandingPoints;
        public List<Vector3> m_SleepPoints;
        public List<Vector3> m_SitPoints;
        public int m_MinSleepSec= 10 ;
        public int m_MaxSleepSec= 30 ;
        public float m_SitTime= 0.5f ;
        public float m_SitStartTiming = 0.5f;
    }

    public enum ActionType
    {
        RIDE,
        ENTERING
    }

    public class RoutineParam
    {
        public ActionType actionType;
        public int useMask;
        public Vector3 entryPoint;
        //立ち入り減少設定
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;
        public int minStayCount;
        public int maxStayCount;
        public float stayAnimTime;
        //乗る動作設定
        public Vector3 landingPoint;
        public Vector3 sleepPoint;
        public Vector3 sitPoint;
        public int minSleepSec = 10;
        public int maxSleepSec = 30;
        public float sitTime = 0.5f;
        public float sitStartTiming = 0.5f;
    }

    //生成されているデコハウスを保持しておく
    static List<TallHouse> decoHouses = new List<TallHouse>();
    static readonly int MAX_ENTERING_COUNT = 2;
    static readonly int MAX_RIDE_COUNT = 2;
    /// <summary>
    /// Four slots in total, which IsUsable loops over.
    /// </summary>
    static readonly int MAX_ACTION_COUNT = (MAX_ENTERING_COUNT + MAX_RIDE_COUNT);
    
    override public Vector3[] GetEntryPoints() { return RevisionTurn(m_EntryPoints.ToArray()); }

	override public bool IsBusy() { return m_UseMask != 0; }

    override public bool IsAllBusy()
    {
        // With four entry points AllMask is 15, so the house is full only when all four bits are
        // set.
        int AllMask = (1 << m_EntryPoints.Count) - 1;
        return (m_UseMask & AllMask) == AllMask;
    }

	override public bool IsBusyByEntryPoint(int entryPointIndex)
	{
        return ((m_UseMask & (1 << entryPointIndex)) != 0);
	}

	/// <summary>
	/// Reports playing while every slot is taken.
	/// </summary>
	override public bool IsPlayingAnimation()
	{
        return IsAllBusy();
	}

    /// <summary>
    /// Clears only the given bits, so other characters keep their slots.
    /// </summary>
    public void Finish(int useMask)
    {
        //抜けた所を埋める
        m_UseMask &= ~useMask;
        // (1 << 2) - 1 = 3 covers slots 0 and 1, so only releasing an entering slot lowers the
        // inside count; a useMask of 4 (a ride slot) leaves it alone.
        if ((useMask & ((1 << MAX_ENTERING_COUNT) - 1)) != 0)
            m_EnteringCount--;
        // Runs after the count update, so the last entering character to leave turns the lights
        // and smoke off.
        SetLight(false);
        SetSmog(false);
    }

    protected override void Awake()
    {
        base.Awake();
        m_UseMask = 0;
        m_EnteringCount = 0;
        // Adds this house to the static list shared by all houses; OnDestroy removes it again.
        decoHouses.Add(this);
    }

    void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    public static TallHouse GetRandomDecoHouse()
    {
        if (decoHouses.Count == 0)
            return null;
        var usableTallHouses = decoHouses.Where(house =>
        {
            // Skips destroyed entries, houses with no manager, houses that are not fixed, and full
            // houses.
            if (house == null || house.objManager == null)
                return false;
            if (house.objManager.IsFixed() == false)
                return false;
            return house.IsAllBusy() == false;
        }).ToArray();
        if (usableTallHouses.Length <= 0)
            return null;
        // The integer Random.Range excludes its upper bound, so each usable house has an equal
        // chance.
        return usableTallHouses[UnityEngine.Random.Range(0, usableTallHouses.Length)];
    }

    override protected Param IsUsable(Character chara)
    {
        // Returns early when full, before any distance work.
        if (IsAllBusy())
            return null;
        // Here the entry point is turned rather than the character offset.
        var charaVector = chara.transform.localPosition - this.transform.localPosition;
        // Reads m_EntryPoints[0] to [3], so the list needs at least four points.
        for(int i=0;i<MAX_ACTION_COUNT;i++)
        {
            if (IsBusyByEntryPoint(i))
                continue;

            var point = RevisionTurn(m_EntryPoints[i]);
            if ((point - charaVector).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                continue;
            
            var routineParam = new RoutineParam();
            routineParam.entryPoint = TransformPoint(m_EntryPoints[i]);

            switch(i)
            {
                case 0://enter
                case 1://enter
                    // Counted when the slot is handed out, before the character is inside; Finish
                    // undoes it.
                    m_EnteringCount++;
                    routineParam.actionType = ActionType.ENTERING;
                    routineParam.thresholdPoint = TransformPoint(m_EnteringParams.m_ThresholdPoint);
                    routineParam.stayPoint = TransformPoint(m_EnteringParams.m_StayPoint);
                    routineParam.stayAnimTime = m_EnteringParams.stayAnimTime;
                    routineParam.minStayCount = m_EnteringParams.m_MinStayCount;
                    routineParam.maxStayCount = m_EnteringParams.m_MaxStayCount;
                    break;
                case 2://ride2階建て
                case 3://ride
                    routineParam.actionType = ActionType.RIDE;
                    routineParam.landingPoint = TransformPoint(m_RideParams.m_LandingPoints[i - MAX_ENTERING_COUNT]);
                    routineParam.sleepPoint = TransformPoint(m_RideParams.m_SleepPoints[i - MAX_ENTERING_COUNT]);
                    routineParam.sitPoint = TransformPoint(m_RideParams.m_SitPoints[i - MAX_ENTERING_COUNT]);
                    routineParam.minSleepSec = m_RideParams.m_MinSleepSec;
                    routineParam.maxSleepSec = m_RideParams.m_MaxSleepSec;
                    routineParam.sitTime = m_RideParams.m_SitTime;
                    routineParam.sitStartTiming = m_RideParams.m_SitStartTiming;
                    break;
            }
            // Bit i marks the slot, and the same mask must be passed back to Finish.
            routineParam.useMask = (1 << i);
            m_UseMask |= routineParam.useMask;
            return CreateParam(CharacterState.Decoparts_TallHouse, routineParam);
        }
        return null;
    }

    /// <summary>
    /// Each lock must be paired with an unlock, because the count, not a flag, decides whether
    /// animations are locked.
    /// </summary>
    public void RequestLockAnimation(bool isLock)
    {
        if (isLock)
            m_LockRequestCount++;
        else
            m_LockRequestCount--;
    }

    public void SetLight(bool isEnable)
    {
        if(isEnable)
        {
            m_LightOnObjects.ForEach(o =>
            {
                o.SetActive(true);
            });
            m_LightOffObjects.ForEach(o =>
            {
                o.SetActive(false);
            });
        }
        else if(!isEnable && m_EnteringCount == 0)
        {
            // Lights go off only when nobody holds an entering slot.
            m_LightOnObjects.ForEach(o => 
            {
                o.SetActive(false);
            });
            m_LightOffObjects.ForEach(o =>
            {
                o.SetActive(true);
            });
        }
    }
    /// <summary>
    /// Ignores m_EnteringCount; ResetDoor uses it.
    /// </summary>
    void SetLightForce(bool isEnable)
    {
        m_LightOnObjects.ForEach(o => 
        {
            o.SetActive(isEnable);
        });
        m_LightOffObjects.ForEach(o =>
        {
            o.SetActive(!isEnable);
        });
    }
    public void SetSmog(bool isEnable)
    {
        m_SmokeParticles.ForEach(smoke =>
        {
            // Turning emission on always applies; turning it off waits until m_EnteringCount is
            // zero.
            if (isEnable)
                smoke.emit = isEnable;
            else if (!isEnable && m_EnteringCount == 0)
                smoke.emit = isEnable;
        });
    }
    void SetSmogForce(bool isEnable)
    {
        m_SmokeParticles.ForEach(smoke =>
        {
            smoke.emit = isEnable;
        });
    }

    /// <summary>
    /// 部屋を出ていいかの判定を行う.
    /// </summary>
    /// <returns></returns>
    public bool CanExitRoom()
    {
        // Rate limit: with an interval of 1.0 and the last exit at 5.0, a call at 5.8 returns
        // false, and a call at 6.1 returns true and stores 6.1.
        if (Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = Time.time;
            return true;
        }
        return false;
    }

    public void PlayTapAnimation()
    {
        if (IsAnimating() || IsLockingAnimation())
            return;
        // If both clips exist, the second Play in its default stop-same-layer mode stops the
        // first, leaving DecopartsTap2 playing.
        if(animation.GetClip("DecopartsTap") != null)
            animation.Play("DecopartsTap");    
        if(animation.GetClip("DecopartsTap2") != null)
            animation.Play("DecopartsTap2");
    }

    public void PlayAnimation()
    {
        if (IsAnimating() || IsLockingAnimation())
            return;
        // The integer Random.Range excludes its maximum, so with three clips the index is 0 or 1.
        var index = UnityEngine.Random.Range(0, animation.GetClipCount() - 1);
        animation.Play("DecoTallHouse" + index);
    }

    public void OpenDoor()
    {
        // Opening always applies, and the count keeps the door open while several users overlap.
        m_CloseDoorObjects.ForEach(o => { o.SetActive(false); });
        m_OpenDoorObjects.ForEach(o => { o.SetActive(true); });
        m_OpenDoorRequestCount++;
    }
    public void CloseDoor()
    {
        m_OpenDoorRequestCount--;
        if(m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObjects.ForEach(o => { o.SetActive(true); });
            m_OpenDoorObjects.ForEach(o => { o.SetActive(false); });
        }
    }
    /// <summary>
    /// Zeroes the door count and forces lights and smoke off whatever m_EnteringCount is.
    /// </summary>
    public void ResetDoor()
    {
        m_OpenDoorRequestCount = 0;
        m_CloseDoorObjects.ForEach(o => { o.SetActive(true); });
        m_OpenDoorObjects.ForEach(o => { o.SetActive(false); });
        SetLightForce(false);
        SetSmogForce(false);
    }

    public bool IsAnimating() { return animation.isPlaying; }

    private bool IsLockingAnimation() { return m_LockRequestCount > 0; }
}
