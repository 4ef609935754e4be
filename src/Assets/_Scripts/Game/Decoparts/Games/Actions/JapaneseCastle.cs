/*
 * Runs a decorative castle that gives each arriving character one of four slots. Entry points 0
 * and 1 start an entering routine with threshold and stay points, and entry points 2 and 3 start a
 * ride routine with landing and sleep points. IsUsable picks the first free slot within reach,
 * sets its bit in m_UseMask and returns the routine parameters; Finish takes that same mask back
 * later. Separate counters track how many characters are inside, how many door-open requests are
 * pending and how many animation locks are held, and these decide when lights, smoke, the door and
 * idle animations may change. A static list of live instances lets GetRandomDecoHouse pick one.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class JapaneseCastle : DecopartsManager
{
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
	private List<GameObject>	m_LightOnObjects;
	[SerializeField]
	private List<GameObject>	m_LightOffObjects;
	[SerializeField]
	private List<ParticleEmitter>	m_SmokeParticles;
	[SerializeField]
	private Animation			m_OpenDoorAnimation;
	[SerializeField]
	private float				m_ExitRoomInterval	= 1.0f;		// 退場間隔

	private int				m_OpenDoorRequestCount;					// ドアを開けるリクエストのカウント
	private int				m_EnteringCount;						// 入場している人数
	private int				m_LockRequestCount;						// ロックリクエストのカウント
	private float			m_LastExitTime;							// 最後に退場した時間
	/// <summary>
	/// Bit i is set while entry point i is assigned: bits 0 and 1 are the entering slots, bits 2
	/// and 3 the ride slots.
	/// </summary>
	private int				m_UseMask;
	/// <summary>
	/// Door clip names are built from the object's name plus these parts, for example "Castle"
	/// gives "Castle_open_door", or "Castle_open_door___turn" when the part is turned.
	/// </summary>
	private readonly string DOOR_ANIME_NAME = "_door";
	private readonly string DOOR_OPEN = "_open";
	private readonly string DOOR_CLOSE = "_close";
	private readonly string DOOR_TURN = "___turn";

    private static readonly int	MAX_ENTERING_COUNT	= 2;
	private static readonly int MAX_RIDE_COUNT		= 2;
	/// <summary>
	/// IsUsable walks entry indices 0 to 3 and reads m_EntryPoints with each of them, so the
	/// inspector list is expected to hold four points.
	/// </summary>
	private static readonly int MAX_ACTION_COUNT	= MAX_ENTERING_COUNT + MAX_RIDE_COUNT; 

	[Serializable]
	public class EnteringParams
	{
		public Vector3  m_ThresholdPoint;						// しきい値
		public Vector3  m_StayPoint;							// 滞在位置
		public int      m_MinStayCount          = 3;			// 滞在アニメーションの最低回数
		public int      m_MaxStayCount          = 5;			// 滞在アニメーションの最高回数
		public float	stayAnimTime			= 0.8f;
	}

	[Serializable]
	public class RideParams
	{
		/// <summary>
		/// Both lists are read with the entry index minus MAX_ENTERING_COUNT, so slot 2 uses
		/// element 0 and slot 3 uses element 1.
		/// </summary>
		public List<Vector3>  m_LandingPoints;					// 着地位置
        public List<Vector3> m_SleepPoints;                     // 睡眠位置
		public int      	m_MinSleepSec       = 10;			// 睡眠する秒数の下限
		public int      	m_MaxSleepSec       = 30;			// 睡眠する秒数の上限
	}

	public enum ActionType
	{
		RIDE,
		ENTERING,
	}

	public class RoutineParam
	{
		public ActionType	actionType;							// アクションの種類
		public int			useMask;							// 使用中になっているマスク
		public Vector3	entryPoint;							// 出入口
		public Vector3  thresholdPoint;						// しきい値
		public Vector3  stayPoint;							// 滞在位置
		public int      minStayCount;						// 滞在アニメーションの最低回数
		public int      maxStayCount;						// 滞在アニメーションの最高回数
		public float	stayAnimTime;		// 滞在アニメーションの何%でドアを閉めるか
		public Vector3  landingPoint;						// 着地位置
        public Vector3  sleepPoint;                         // 睡眠位置
		public int      minSleepSec = 10;					// 睡眠する秒数の下限
		public int      maxSleepSec = 30;					// 睡眠する秒数の上限
	}

	public override Vector3[] GetEntryPoints() { return RevisionTurn(m_EntryPoints.ToArray()); }
	public override bool IsBusy() { return (m_UseMask != 0); }
	public override bool IsAllBusy()
	{
		// With four entry points the mask is (1 << 4) - 1 = 15, so the castle counts as full only
		// when all four bits are set.
		int			mask = (1 << m_EntryPoints.Count) - 1;
		return ((m_UseMask & mask) == mask);
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// For example, entry point 2 tests bit value 4.
		return ((m_UseMask & (1 << entryPointIndex)) != 0);
	}

	public override bool IsPlayingAnimation()
	{
		// A castle with every slot taken is reported as playing an animation.
		return IsAllBusy();
	}

	public void Finish(int useMask)
	{
		m_UseMask	&= ~useMask;
		// (1 << 2) - 1 = 3 covers bits 0 and 1, so the inside count drops only when the returned
		// mask includes an entering slot, matching the increment in IsUsable.
		if ((useMask & ((1 << MAX_ENTERING_COUNT) - 1)) != 0)
			m_EnteringCount--;
		// Because the inside count was lowered first, lights and smoke go off only once the last
		// character inside has finished.
		SetLight(false);
		SetSmog(false);
	}

	
	protected override void Awake()
	{
		base.Awake();
		m_UseMask			= 0;
		m_EnteringCount		= 0;

		// The instance joins the shared registry here and leaves it in OnDestroy.
		decoHouses.Add(this);
	}

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	private static List<JapaneseCastle>	decoHouses = new List<JapaneseCastle>();

	public static JapaneseCastle GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}

		// Skips destroyed entries, castles without a fixed placement and castles whose slots are
		// all taken.
		var	housies =
			(from house in decoHouses
				where house != null && house.objManager != null && house.objManager.IsFixed() && house.IsAllBusy() == false
				select house).ToArray();

		// Random.Range with int arguments excludes the upper bound, so any index from 0 to Length
		// - 1 can be chosen.
		return ((housies.Length <= 0) ? null : housies[UnityEngine.Random.Range(0, housies.Length)]);
	}

	
	protected override Param IsUsable(Character chara)
    {
		if (IsAllBusy())
		{
			return null;
		}
		
        // The character's offset from the castle is compared with each entry point after
        // RevisionTurn has applied the castle's turn.
        Vector3	chPos	= chara.transform.localPosition - this.transform.localPosition;

        for (int i = 0; i < MAX_ACTION_COUNT; i++)
        {
			if (IsBusyByEntryPoint(i))
			{
				continue;
			}

			Vector3	enPos	= RevisionTurn(m_EntryPoints[i]);

			// Squared distances are compared, so no square root is needed.
			if ((enPos - chPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			var	param	= new RoutineParam();
			param.entryPoint	= TransformPoint(m_EntryPoints[i]);

			switch (i)
			{
				case 0:
				case 1:
					{
						// 入場ロジック
						m_EnteringCount++;
						param.actionType		= ActionType.ENTERING;
						param.thresholdPoint	= TransformPoint(m_EnteringParams.m_ThresholdPoint);
						param.stayPoint			= TransformPoint(m_EnteringParams.m_StayPoint);
						param.stayAnimTime		= m_EnteringParams.stayAnimTime;
						param.minStayCount		= m_EnteringParams.m_MinStayCount;
						param.maxStayCount		= m_EnteringParams.m_MaxStayCount;
					}
					break;

				case 2:
				case 3:
					{
						// 離陸ロジック
						param.actionType	= ActionType.RIDE;
                        param.landingPoint = TransformPoint(m_RideParams.m_LandingPoints[i - MAX_ENTERING_COUNT]);
                        param.sleepPoint = TransformPoint(m_RideParams.m_SleepPoints[i - MAX_ENTERING_COUNT]);
						param.minSleepSec	= m_RideParams.m_MinSleepSec;
						param.maxSleepSec	= m_RideParams.m_MaxSleepSec;
					}
					break;
			}
			// The bit is claimed before returning, so the loop gives out one slot per call and
			// lower indices always win.
			param.useMask		= (1 << i);
			m_UseMask		|= param.useMask;
			return CreateParam(CharacterState.Decoparts_JapaneseCastle, param);
        }

        return null;
	}

	/// <summary>
	/// Locks are counted, so every true call must be matched by a false call before
	/// PlayTapAnimation and PlayAnimation run again.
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

	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		// Clears the open-request count and stops the door clip, then forces lights and smoke off
		// whatever the inside count is.
		m_OpenDoorAnimation.Stop();
		m_OpenDoorAnimation.transform.localPosition = Vector3.zero;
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
		// Each true result stores the current time, so with an interval of 1.0 an exit at 3.0 s
		// blocks the next one until Time.time passes 4.0 s.
		if ((Time.time - m_LastExitTime) > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	public void PlayTapAnimation()
	{
		if ((IsAnimating() == false) && (IsLockingAnimation() == false))
		{
			if (base.animation.GetClip("DecopartsTap") != null)
			{
				base.animation.Play("DecopartsTap");
			}

			if (base.animation.GetClip("DecopartsTap2") != null)
			{
				base.animation.Play("DecopartsTap2");
			}
		}
	}

	public void PlayAnimation()
	{
		if ((IsAnimating() == false) && (IsLockingAnimation() == false))
		{
			// The int overload excludes the upper bound, so with four clips this plays one of
			// "DecoHouse0" to "DecoHouse2".
			int	animationNumber	= UnityEngine.Random.Range(0, base.animation.GetClipCount() - 1);
			base.animation.Play("DecoHouse" + animationNumber);
		}
	}

	
	public IEnumerator PlayOpenDoorAnimation()
	{
		string	doorAnimationName = transform.name + DOOR_OPEN + DOOR_ANIME_NAME;

		if (objManager.TurnFlag)
		{
			doorAnimationName += DOOR_TURN;
		}

		// Every call counts as an open request, even when the clip is not restarted, so each call
		// must be paired with PlayCloseDoorAnimation.
		m_OpenDoorRequestCount++;
		// If any door clip is already running the open clip is not started, and the loop below
		// then waits only while the open clip itself is playing.
		if (m_OpenDoorAnimation.isPlaying == false)
		{
			m_OpenDoorAnimation.Play(doorAnimationName);
			// One frame passes after Play before the clip is polled.
			yield return null;
		}
		while (m_OpenDoorAnimation.IsPlaying(doorAnimationName))
		{
			yield return null;
		}
		yield return null;
	}

	public IEnumerator PlayCloseDoorAnimation()
	{
		m_OpenDoorRequestCount--;
		// The door closes only when the last request is released: two opens raise the count to 2,
		// the first close lowers it to 1 without a clip, and the second plays the close clip.
		if (m_OpenDoorRequestCount == 0)
		{
			string	doorAnimationName = transform.name  + DOOR_CLOSE + DOOR_ANIME_NAME;
			if (objManager.TurnFlag)
			{
				doorAnimationName += DOOR_TURN;
			}

			// The close clip is skipped if the door animation is still running at that moment.
			if (m_OpenDoorAnimation.isPlaying == false)
			{
				m_OpenDoorAnimation.Play(doorAnimationName);
				yield return null;
			}
		}
		yield return null;
	}
	
	public bool IsAnimating()
	{
		return base.animation.isPlaying;
	}

	
	private bool IsLockingAnimation()
	{
		return (m_LockRequestCount > 0);
	}
}
