/*
 * Runs the same four-slot castle scheme as JapaneseCastle: entry points 0 and 1 lead to entering
 * and 2 and 3 to riding, m_UseMask bits mark taken slots, and Finish releases them. Here the door
 * is shown by switching open and closed object sets instead of playing a clip. Entering gets a
 * list of threshold points, and each ride slot has its own RideParams entry with a list of landing
 * points. The tap and idle animation methods do nothing, and IsAnimating always returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class JapaneseCastle2 : DecopartsManager
{
    [SerializeField]
    List<Vector3> m_EntryPoints;
    [SerializeField]
    EnteringParams m_EnteringParam;
    /// <summary>
    /// Indexed with the entry index minus MAX_ENTERING_COUNT, so two entries are needed, one for
    /// slot 2 and one for slot 3.
    /// </summary>
    [SerializeField]
    List<RideParams> m_RideParams;
    [SerializeField]
    List<GameObject> m_CloseDoorObjects;
    [SerializeField]
    List<GameObject> m_OpenDoorObjects;
	[SerializeField]
	private	List<GameObject>	m_LightOnObjects;
	[SerializeField]
	private	List<GameObject>	m_LightOffObjects;
	[SerializeField]
	private	List<ParticleEmitter>	m_SmokeParticles;
	[SerializeField]
	private float				m_ExitRoomInterval	= 1.0f;		// 退場間隔

    /// <summary>
    /// Counts pending OpenDoor calls; the closed objects come back only when it returns to zero.
    /// </summary>
    int         m_OpenDoorRequestCount;                 // ドアを開けるリクエストのカウント
	private int	m_EnteringCount;						// 入場している人数
	private int	m_LockRequestCount;						// ロックリクエストのカウント
	private float	m_LastExitTime;							// 最後に退場した時間
	/// <summary>
	/// Bit i is set while entry point i is assigned; bits 0 and 1 are entering, bits 2 and 3 are
	/// riding.
	/// </summary>
	private int		m_UseMask;
	private readonly string DOOR_ANIME_NAME = "_door";
	private readonly string DOOR_OPEN = "_open";
	private readonly string DOOR_CLOSE = "_close";
	private readonly string DOOR_TURN = "___turn";
	
	private static readonly int	MAX_ENTERING_COUNT	= 2;
	private static readonly int MAX_RIDE_COUNT		= 2;
	private static readonly int MAX_ACTION_COUNT	= MAX_ENTERING_COUNT + MAX_RIDE_COUNT; 

	[Serializable]
	public class EnteringParams
	{
		public List<Vector3>	m_ThresholdPoints;					// しきい値
		public Vector3			m_StayPoint;							// 滞在位置
		public int				m_MinStayCount			= 3;			// 滞在アニメーションの最低回数
		public int				m_MaxStayCount			= 5;			// 滞在アニメーションの最高回数
		public float			stayAnimTime			= 0.8f;
	}

	[Serializable]
	public class RideParams
	{
		public List<Vector3>	m_LandingPoints;						// 着地位置
		public Vector3			m_SleepPoint;							// 睡眠位置
		public int				m_MinSleepSec			= 10;			// 睡眠する秒数の下限
		public int				m_MaxSleepSec			= 30;			// 睡眠する秒数の上限
	}

	public enum ActionType
	{
		RIDE,
		ENTERING,
	}

	public class RoutineParam
	{
		public ActionType	actionType;								// アクションの種類
		public int			useMask;								// 使用中になっているマスク
		public Vector3		entryPoint;								// 出入口
		/// <summary>
		/// Filled from the list overload of TransformPoint, one point for each configured
		/// threshold.
		/// </summary>
		public Vector3[]	thresholdPoints;						// しきい値
		public Vector3		stayPoint;								// 滞在位置
		public int			minStayCount;							// 滞在アニメーションの最低回数
		public int			maxStayCount;							// 滞在アニメーションの最高回数
		public float		stayAnimTime;		// 滞在アニメーションの何%でドアを閉めるか
		public Vector3[]	landingPoints;							// 着地位置
		public Vector3		sleepPoint;								// 睡眠位置
		public int			minSleepSec 			= 10;			// 睡眠する秒数の下限
		public int			maxSleepSec				= 30;			// 睡眠する秒数の上限
	}

	public override Vector3[] GetEntryPoints() { return RevisionTurn(m_EntryPoints.ToArray()); }
	public override bool IsBusy() { return (m_UseMask != 0); }
	public override bool IsAllBusy()
	{
		// With four entry points the mask is 15, and the castle is full only when all four bits
		// are set.
		int			mask = (1 << m_EntryPoints.Count) - 1;
		return ((m_UseMask & mask) == mask);
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((m_UseMask & (1 << entryPointIndex)) != 0);
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int useMask)
	{
		m_UseMask	&= ~useMask;
		// Mask 3 covers the two entering bits, so only an entering slot lowers the inside count.
		if ((useMask & ((1 << MAX_ENTERING_COUNT) - 1)) != 0)
			m_EnteringCount--;
		// Lights and smoke switch off only if nobody is left inside after the decrement.
		SetLight(false);
		SetSmog(false);
	}

	protected override void Awake()
	{
		base.Awake();
		m_UseMask			= 0;
		m_EnteringCount		= 0;

		// Registers with the shared list that GetRandomDecoHouse draws from; OnDestroy removes it.
		decoHouses.Add(this);
	}

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	private static List<JapaneseCastle2>	decoHouses = new List<JapaneseCastle2>();

	public static JapaneseCastle2 GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}

		// Keeps castles that still exist, have a fixed placement and have at least one free slot.
		var	housies =
			(from house in decoHouses
				where house != null && house.objManager != null && house.objManager.IsFixed() && house.IsAllBusy() == false
				select house).ToArray();

		return ((housies.Length <= 0) ? null : housies[UnityEngine.Random.Range(0, housies.Length)]);
	}

	protected override Param IsUsable(Character chara)
    {
		if (IsAllBusy())
		{
			return null;
		}

        // The offset is measured against entry points adjusted by RevisionTurn for the castle's
        // turn.
        Vector3	chPos	= chara.transform.localPosition - this.transform.localPosition;

        for (int i = 0; i < MAX_ACTION_COUNT; i++)
        {
			if (IsBusyByEntryPoint(i))
			{
				continue;
			}

			Vector3 enPos = RevisionTurn(m_EntryPoints[i]);

			// Entry points farther away than the squared limit are skipped, and the loop tries the
			// next slot.
			if ((enPos - chPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			var param = new RoutineParam();
			param.entryPoint = TransformPoint(m_EntryPoints[i]);

			switch (i)
			{
			case 0:
			case 1:
				{
					// 入場ロジック
					m_EnteringCount++;
                    param.actionType				= ActionType.ENTERING;
                    param.thresholdPoints	= TransformPoint(m_EnteringParam.m_ThresholdPoints);
					param.stayPoint				= TransformPoint(m_EnteringParam.m_StayPoint);
					param.stayAnimTime			= m_EnteringParam.stayAnimTime;
					param.minStayCount			= m_EnteringParam.m_MinStayCount;
					param.maxStayCount			= m_EnteringParam.m_MaxStayCount;
				}
				break;

			case 2:
			case 3:
				{
					// 離陸ロジック
                    param.actionType				= ActionType.RIDE;
                    // Slot 2 reads m_RideParams[0] and slot 3 reads m_RideParams[1]; every landing
                    // point of that entry is transformed.
                    param.landingPoints			= TransformPoint(m_RideParams[i - MAX_ENTERING_COUNT].m_LandingPoints);
					param.sleepPoint			= TransformPoint(m_RideParams[i - MAX_ENTERING_COUNT].m_SleepPoint);
					param.minSleepSec			= m_RideParams[i - MAX_ENTERING_COUNT].m_MinSleepSec;
					param.maxSleepSec			= m_RideParams[i - MAX_ENTERING_COUNT].m_MaxSleepSec;
				}
				break;
			}
			param.useMask		= (1 << i);
			// The first free slot in reach is claimed and returned, so lower indices are always
			// preferred.
			m_UseMask		|= param.useMask;
			return CreateParam(CharacterState.Decoparts_JapaneseCastle2, param);
        }

        return null;
    }

    /// <summary>
    /// Balanced counter: each lock request needs a matching unlock.
    /// </summary>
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

    /// <summary>
    /// Swaps to the open objects at once and counts the request, so overlapping users keep the door
    /// open.
    /// </summary>
    public void OpenDoor()
    {
        m_CloseDoorObjects.ForEach((GameObject o) => { o.SetActive(false); });
        m_OpenDoorObjects.ForEach((GameObject o) => { o.SetActive(true); });
        m_OpenDoorRequestCount++;
    }

    public void CloseDoor()
    {
        // For example, two OpenDoor calls give a count of 2, and only the second CloseDoor call
        // restores the closed objects.
        m_OpenDoorRequestCount--;
        if (m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObjects.ForEach((GameObject o) => { o.SetActive(true); });
            m_OpenDoorObjects.ForEach((GameObject o) => { o.SetActive(false); });
        }
    }

	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		// Forces the closed look and clears the counter, then switches lights and smoke off
		// whatever the inside count is.
		m_CloseDoorObjects.ForEach((GameObject o) => { o.SetActive(true); });
		m_OpenDoorObjects.ForEach((GameObject o) => { o.SetActive(false); });
		SetLightForce(false);
		SetSmogForce(false);
	}
	
	public void SetLight(bool isEnable)
	{
		if (isEnable)
		{
			m_LightOnObjects.ForEach((GameObject o) =>{ o.SetActive(true); });
			m_LightOffObjects.ForEach((GameObject o) =>{ o.SetActive(false); });
		}
		else if ((isEnable == false) && (m_EnteringCount == 0))
		{
			m_LightOnObjects.ForEach((GameObject o) =>{ o.SetActive(false); });
			m_LightOffObjects.ForEach((GameObject o) =>{ o.SetActive(true); });
		}
	}

	private void SetLightForce(bool isEnable)
	{
		m_LightOnObjects.ForEach((GameObject o) =>{ o.SetActive(isEnable); });
		m_LightOffObjects.ForEach((GameObject o) =>{ o.SetActive(!isEnable); });
	}
	
	public void SetSmog(bool isEnable)
	{
		m_SmokeParticles.ForEach((ParticleEmitter smoke) =>
		{
			if (isEnable)
			{
				smoke.emit = true;
			}
			else if ((isEnable == false) && (m_EnteringCount == 0))
			{
				smoke.emit = false;
			}
		});
	}
	
	private void SetSmogForce(bool isEnable)
	{
		m_SmokeParticles.ForEach((ParticleEmitter smoke) => { smoke.emit = isEnable; });
	}
	
	public bool CanExitRoom()
	{
		if ((Time.time - m_LastExitTime) > m_ExitRoomInterval)
		{
			// Stores the exit time, so at most one true result comes back in each interval.
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Left empty, so taps play no animation on this castle.
	/// </summary>
	public void PlayTapAnimation()
    {
	}

	public void PlayAnimation()
	{
	}
	
	/// <summary>
	/// Always false, so callers never have to wait for an animation here.
	/// </summary>
	public bool IsAnimating()
	{
        return false;
    }

	private bool IsLockingAnimation()
	{
		return (m_LockRequestCount > 0);
	}
}
