/*
 * Lets several characters visit an apple house decoration at once and drives its door and
 * animations. A static list tracks every awake house, so GetRandomDecoHouse can pick one that is
 * placed and not full. IsUsable admits a nearby character by raising m_EnteringCount and building
 * a RoutineParam of rotated points, and Finish gives that slot back. Door open requests are
 * reference counted. Tap and idle animations are skipped while a clip plays or a lock request is
 * held, and CanExitRoom limits how often exits succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppleHouse : DecopartsManager
{
    /// <summary>
    /// Per-visit data passed to the character state through CreateParam; IsUsable fills the points
    /// after rotating them with RevisionTurn.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;
        public float thresholdPointReachTime;
        public float stayPointReachTime;
        public float stayAnimTime;
        public int minStayCount;
        public int maxStayCount;
    }

    [SerializeField]
    Vector3 m_EntryPoint;

    [SerializeField]
    Vector3 m_ThresholdPoint;

    [SerializeField]
    Vector3 m_StayPoint;

    [SerializeField]
    float m_ThresholdPointReachTime = 0.8f;

    [SerializeField]
    float m_StayPointReachTime = 0.8f;

    [SerializeField]
    float m_StayAnimTime = 0.8f;

    [SerializeField]
    int m_MaxEnteringCount = 2;

    [SerializeField]
    int m_MinStayCount = 3;

    [SerializeField]
    int m_MaxStayCount = 5;

    [SerializeField]
    GameObject m_CloseDoorObject;

    [SerializeField]
    GameObject m_OpenDoorObject;

    [SerializeField]
    float m_ExitRoomInterval = 1f;

    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_AppleHouse;

    /// <summary>
    /// Shared by all instances: each house adds itself in Awake and removes itself in OnDestroy.
    /// </summary>
    static List<AppleHouse> decoHouses = new List<AppleHouse>();

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new[] {
            m_EntryPoint
        });
    }

    public override bool IsBusy()
    {
        return m_EnteringCount > 0;
    }

    /// <summary>
    /// Full once m_EnteringCount reaches m_MaxEnteringCount; with the default of 2, a third
    /// character is refused until one calls Finish.
    /// </summary>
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

    /// <summary>
    /// Frees a slot counted by IsUsable; the count only goes down here, so an admitted character
    /// that never calls this keeps its slot.
    /// </summary>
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

    void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    public static AppleHouse GetRandomDecoHouse()
    {
        if(decoHouses.Count == 0)
        {
            return null;
        }

        // Drops destroyed houses (Unity's null check), houses whose objManager is missing or not
        // fixed, and full houses. The int Random.Range excludes its upper bound, so every index
        // from 0 to Length - 1 can be chosen.
        var parts = decoHouses.Where((AppleHouse house) =>
        {
            if(house == null || house.objManager == null)
            {
                return false;
            }

            if(!house.objManager.IsFixed())
            {
                return false;
            }

            return !house.IsAllBusy();
        }).ToArray();

        if(parts.Length <= 0)
        {
            return null;
        }

        return parts[UnityEngine.Random.Range(0, parts.Length)];
    }

    protected override Param IsUsable(Character chara)
    {
        if(IsAllBusy())
        {
            return null;
        }

        // Both positions are in the parent's local space, so this is the character's offset from
        // the house; it is compared with the rotated entry point by squared distance.
        var toChara = chara.transform.localPosition - this.transform.localPosition;
        var entry = RevisionTurn(m_EntryPoint);
        for(int i = 0; i < m_MaxEnteringCount; ++i)
        {
            if((entry - toChara).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                return null;
            }

            // The slot is counted when the param is created, before the character arrives, so a
            // second caller already sees the higher count.
            m_EnteringCount++;

            var param = new RoutineParam();
            param.entryPoint = entry;
            param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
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

    /// <summary>
    /// Number of OpenDoor calls not yet matched by CloseDoor; the closed graphic returns only when
    /// this drops back to zero.
    /// </summary>
    int m_OpenDoorRequestCount = 0;

    public void OpenDoor()
    {
        m_CloseDoorObject.SetActive(false);
        m_OpenDoorObject.SetActive(true);
        m_OpenDoorRequestCount++;
    }

    public void CloseDoor()
    {
        m_OpenDoorRequestCount--;
        if(m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObject.SetActive(true);
            m_OpenDoorObject.SetActive(false);
        }
    }

    /// <summary>
    /// Forces the closed state and throws away any open requests still outstanding.
    /// </summary>
    public void ResetDoor()
    {
        m_OpenDoorRequestCount = 0;
        m_CloseDoorObject.SetActive(true);
        m_OpenDoorObject.SetActive(false);
    }

    int m_EnteringCount;
    /// <summary>
    /// Above zero while any RequestLockAnimation(true) call is unmatched by a false call; tap and
    /// idle animations are blocked meanwhile.
    /// </summary>
    int m_LockRequestCount;
    float m_LastExitTime;

    public void RequestLockAnimation(bool isLock)
    {
        if(isLock)
        {
            m_LockRequestCount++;
        }
        else
        {
            m_LockRequestCount--;
        }
    }

    /// <summary>
    /// Succeeds at most once per m_ExitRoomInterval seconds and records the time only on success:
    /// with the default 1 second, calls at 5.0 s and 5.5 s return true and then false.
    /// </summary>
    public bool CanExitRoom()
    {
        if(Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = Time.time;
            return true;
        }
        return false;
    }

    public void PlayTapAnimation()
    {
        if(!IsAnimating() && !IsLockingAnimation())
        {
            // Each tap clip that exists on the component is played in turn.
            if(animation.GetClip("DecopartsTap") != null)
            {
                animation.Play("DecopartsTap");
            }
            if(animation.GetClip("DecopartsTap2") != null)
            {
                animation.Play("DecopartsTap2");
            }
        }
    }

    public void PlayAnimation()
    {
        if(!IsAnimating() && !IsLockingAnimation())
        {
            // The index runs from 0 to the clip count minus 2, because the int Random.Range
            // excludes its upper bound: with 4 clips, count is 3 and DecoHouse0, DecoHouse1 or
            // DecoHouse2 is played.
            int count = animation.GetClipCount() - 1;
            int value = UnityEngine.Random.Range(0, count);
            animation.Play("DecoHouse" + value);
        }
    }

    public bool IsAnimating()
    {
        return animation.isPlaying;
    }

    bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }
}
