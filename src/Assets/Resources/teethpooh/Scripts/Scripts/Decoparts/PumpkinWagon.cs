/*
 * Runs a wagon that up to m_MaxEnteringCount characters can enter at once, and tracks its door and
 * idle animations with request counters. IsUsable admits a character standing near the single
 * entry point and increments m_EnteringCount. It passes turn-corrected threshold, landing and stay
 * points plus timings to the Decoparts_PumpkinWagon state; Finish decrements the count. Each
 * instance registers itself in a static list so GetRandomDecoHouse can pick a fixed wagon that
 * still has room. OpenDoor/CloseDoor and RequestLockAnimation are counted, so each open or lock
 * must be matched by one close or unlock.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PumpkinWagon : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 thresholdPoint;
        public Vector3 landingPoint;
        public Vector3 stayPoint;

        public float thresholdPointReachTime;
        public float stayPointReachTime;

        public float stayAnimTime;

        public int minStayCount;
        public int maxStayCount;
    }

    [SerializeField]
    private Vector3 m_EntryPoint;

    [SerializeField]
    private Vector3 m_ThresholdPoint;

    [SerializeField]
    private Vector3 m_LandingPoint;

    [SerializeField]
    private Vector3 m_StayPoint;

    [SerializeField]
    private float m_ThresholdPointReachTime = 0.8f;

    [SerializeField]
    private float m_StayPointReachTime = 0.8f;

    [SerializeField]
    private float m_StayAnimTime = 0.8f;

    [SerializeField]
    private GameObject m_CloseDoorObject;

    [SerializeField]
    private GameObject m_OpenDoorObject;

    [SerializeField]
    private int m_MaxEnteringCount = 2;

    [SerializeField]
    private int m_MinStayCount = 3;

    [SerializeField]
    private int m_MaxStayCount = 5;

    [SerializeField]
    private float m_ExitRoomInterval = 1f;

    /// <summary>
    /// Number of OpenDoor calls not yet matched by CloseDoor. The door shows closed again only when
    /// this returns to zero.
    /// </summary>
    int m_OpenDoorRequestCount;
    int m_EnteringCount;
    /// <summary>
    /// While above zero, PlayTapAnimation and PlayAnimation do nothing.
    /// </summary>
    int m_LockRequestCount;

    /// <summary>
    /// Time.time of the last exit granted by CanExitRoom.
    /// </summary>
    float m_LastExitTime;

    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_PumpkinWagon;

    /// <summary>
    /// Shared by all wagons; Awake adds each instance and OnDestroy removes it.
    /// </summary>
    private static List<PumpkinWagon> decoHouses = new List<PumpkinWagon>();

#region Properties

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new Vector3[]{ m_EntryPoint });
    }

    public override bool IsBusy()
    {
        return m_EnteringCount > 0;
    }
    
    public override bool IsAllBusy()
    {
        return m_EnteringCount >= m_MaxEnteringCount;
    }
    
    public override bool IsBusyByEntryPoint(int i)
    {
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish()
    {
        m_EnteringCount--;
    }
    
    protected override void Awake()
    {
        base.Awake();

        m_EnteringCount = 0;

        decoHouses.Add(this);
    }

    private void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    public static PumpkinWagon GetRandomDecoHouse()
    {
        if (decoHouses.Count == 0)
        {
            return null;
        }

        // Keeps only wagons that still exist, have an ObjectManager reporting IsFixed, and are not
        // fully occupied.
        PumpkinWagon[] fixedHouses = decoHouses.Where(house => {
            if (house == null || house.objManager == null)
            {
                return false;
            }
            
            if (!house.objManager.IsFixed())
            {
                return false;
            }

            return !house.IsAllBusy();
        }).ToArray();
        

        if (fixedHouses.Length <= 0)
        {
            return null;
        }
        

        // The integer Random.Range excludes its upper bound, so every index from 0 to Length - 1
        // can be chosen.
        return fixedHouses[Random.Range(0, fixedHouses.Length)];
    }
    
#endregion

    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        Vector3 pos = chara.transform.localPosition - transform.localPosition;
        Vector3 entryPoint = RevisionTurn(m_EntryPoint);

        // The range check does not depend on i, so the first pass either breaks or returns. At
        // most one character is admitted per call.
        for (int i = 0; i < m_MaxEnteringCount; ++i)
        {
            if ((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                break;
            }

            m_EnteringCount++;

            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPoint;
            param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
            param.landingPoint = RevisionTurn(m_LandingPoint);
            param.stayPoint = RevisionTurn(m_StayPoint);
            param.thresholdPointReachTime = m_ThresholdPointReachTime;
            param.stayPointReachTime = m_StayPointReachTime;
            param.stayAnimTime = m_StayAnimTime;
            param.minStayCount = m_MinStayCount;
            param.maxStayCount = m_MaxStayCount;

            return CreateParam(changeState, param);
        }
        
        return null;
    }
    
    public void RequestLockAnimation(bool isLock)
    {
        if (isLock)
        {
            m_LockRequestCount++;
        }
        else
        {
            m_LockRequestCount--;
        }
    }

    public void OpenDoor()
    {
        m_CloseDoorObject.SetActive(false);
        m_OpenDoorObject.SetActive(true);
        m_OpenDoorRequestCount++;
    }

    public void CloseDoor()
    {
        // With two open requests, the first CloseDoor leaves the door open and the second one
        // closes it.
        m_OpenDoorRequestCount--;
        if (m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObject.SetActive(true);
            m_OpenDoorObject.SetActive(false);
        }
    }

    public void ResetDoor()
    {
        // Discards outstanding open requests and forces the closed look.
        m_OpenDoorRequestCount = 0;

        m_CloseDoorObject.SetActive(true);
        m_OpenDoorObject.SetActive(false);

    }

    public bool CanExitRoom()
    {
        // Rate limit example with an interval of 1: after a grant at 10.0, a call at 10.5 is
        // refused. A call at 11.2 is granted and becomes the new reference time.
        if (Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = Time.time;
            return true;
        }
        else
        {
            return false;
        }
    }

    public void PlayTapAnimation()
    {
        if (IsAnimating() || IsLockingAnimation())
        {
            return;
        }

        if (animation.GetClip("DecopartsTap") != null)
        {
            animation.Play("DecopartsTap");
        }

        // If both clips exist, this Play replaces the first one, since Animation.Play stops other
        // clips on the same layer by default.
        if (animation.GetClip("DecopartsTap2") != null)
        {
            animation.Play("DecopartsTap2");
        }
    }

    public void PlayAnimation()
    {
        if (IsAnimating() || IsLockingAnimation())
        {
            return;
        }

        // One clip is left out of the count, and the integer Random.Range excludes its maximum.
        // With 4 clips, this plays DecoHouse0, DecoHouse1 or DecoHouse2.
        int animTypeCount = animation.GetClipCount() - 1;
        int randomRange = Random.Range(0, animTypeCount);

        animation.Play("DecoHouse" + randomRange);

    }

    public bool IsAnimating()
    {
        return animation.isPlaying;
    }

    private bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }
}
