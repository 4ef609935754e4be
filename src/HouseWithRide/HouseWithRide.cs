/*
 * Runs a house decoration with two kinds of slots. Bits 0 and 1 of m_UseMask are for cats entering
 * the house, and bits 2 and 3 are for cats riding on it. IsUsable claims the first free slot whose
 * entry point is in reach and returns a RoutineParam tagged ENTERING or RIDE, carrying that slot's
 * single-bit mask. Finish clears that bit. m_EnteringCount counts only entering cats, and it alone
 * decides whether SetLight(false) and SetSmog(false) switch anything off, so riders never keep the
 * lights on. Door requests and animation locks are counted, and a static list of live instances
 * backs GetRandomDecoHouse.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class HouseWithRide : DecopartsManager
{
	private static readonly int MAX_ENTERING_COUNT = 2;
	private static readonly int MAX_RIDE_COUNT = 2;
	/// <summary>
	/// 2 + 2 = 4 slots. IsUsable reads m_EntryPoints[0..3], so the list needs four points: two
	/// entering slots first, then two ride slots.
	/// </summary>
	private static readonly int MAX_ACTION_COUNT = MAX_ENTERING_COUNT + MAX_RIDE_COUNT;
	private static List<HouseWithRide> decoHouses = new List<HouseWithRide>();

	//退出するときの判定のラグ
	[SerializeField]
	private float m_ExitRoomInterval = 1.0f;

	#region Enum
	public enum ActionType {
		RIDE,
		ENTERING,
	}
	#endregion

	#region Class
	public class RoutineParam {
		public ActionType actionType;
		public int useMask;

		//入室用
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public int minStayCount;
		public int maxStayCount;
		public float stayAnimTime;

		//騎乗用
		public Vector3 landingPoint;
		public Vector3 sleepPoint;
		/// <summary>
		/// These defaults are replaced from m_RideParams whenever a ride slot is claimed.
		/// </summary>
		public int minSleepSec = 10;
		public int maxSleepSec = 30;
	}
	#endregion

	#region Class
	/// <summary>
	/// Serializable, so the inspector shows it as a nested group of fields.
	/// </summary>
	[System.Serializable]
	public class EnteringParams {
		public Vector3 m_ThresholdPoint;
		public Vector3 m_StayPoint;
		public int m_MinStayCount = 3;
		public int m_MaxStayCount = 5;

		public float stayAnimTime = 0.8f;
	}

	[System.Serializable]
	public class RideParams {
		/// <summary>
		/// Index 0 serves slot 2 and index 1 serves slot 3.
		/// </summary>
		public List<Vector3> m_LandingPoints;
		public List<Vector3> m_SleepPoints;
		public int m_MinSleepSec = 10;
		public int m_MaxSleepSec = 30;
	}
	#endregion

	#region Unityinspector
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
	#endregion

	private int m_OpenDoorRequestCount;
	private int m_EnteringCount;
	private int m_LockRequestCount;
	private float m_LastExitTime;
	/// <summary>
	/// Bit n set means slot n is in use; it is set in IsUsable and cleared in Finish.
	/// </summary>
	private int m_UseMask;

	#region PublicMethod
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy() {
		return m_UseMask != 0;
	}

	public override bool IsAllBusy() {
		// With four entry points targetFlag is 15 (binary 1111), so every slot must be taken.
		int targetFlag = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & targetFlag) == targetFlag;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return (m_UseMask & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	public void Finish(int useMask) {
		m_UseMask &= ~useMask;
		// (1<<2)-1 = 3 selects the entering bits. useMask 2 gives 2&3 = 2, so the count drops;
		// useMask 4 (a ride) gives 0, so it is unchanged.
		if((useMask & ((1 << MAX_ENTERING_COUNT) - 1)) != 0) {
			m_EnteringCount--;
		}
		SetLight(false);
		SetSmog(false);
	}
	#endregion

	#region UnityMethod
	protected override void Awake() {
		base.Awake();

		m_UseMask = 0;
		m_EnteringCount = 0;
		decoHouses.Add(this);
	}

	private void OnDestroy() {
		decoHouses.Remove(this);
	}
	#endregion

	#region StaticMethod
	public static HouseWithRide GetRandomDecoHouse() {
		if(decoHouses.Count == 0) {
			return null;
		}

		HouseWithRide[] housesArray = decoHouses
			.Where(house => {
				// Filters out destroyed instances, houses without an objManager, houses whose
				// objManager is not fixed, and full houses.
				if(house == null || house.objManager == null) {
					return false;
				}

				if(!house.objManager.IsFixed()) {
					return false;
				}

				return !house.IsAllBusy();
			})
			.ToArray();

		if(housesArray.Length <= 0) {
			return null;
		}
		return housesArray[Random.Range(0, housesArray.Length)];
	}
	#endregion

	#region PrivateMethod
	protected override Param IsUsable(Character chara) {
		if(IsAllBusy()) {
			return null;
		}
		Vector3 vecPosToPos = chara.transform.localPosition - transform.localPosition;

		// Slots are tried in order 0 to 3, so entering slots win over ride slots when both are in
		// reach.
		for(int num = 0; num < MAX_ACTION_COUNT; num++) {
			if(IsBusyByEntryPoint(num)) {
				continue;
			}

			// The distance test uses the RevisionTurn offset, in the same frame as vecPosToPos.
			// The points handed to the routine go through TransformPoint instead.
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[num]);
			if((entryPoint - vecPosToPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			RoutineParam param = new RoutineParam();
			param.entryPoint = TransformPoint(m_EntryPoints[num]);

			switch(num) {
				case 0:
				case 1:
					{
						// Only entering cats are counted here, which ties light and smoke to cats
						// inside the house.
						m_EnteringCount++;
						param.actionType = ActionType.ENTERING;
						param.thresholdPoint = TransformPoint(m_EnteringParams.m_ThresholdPoint);
						param.stayPoint = TransformPoint(m_EnteringParams.m_StayPoint);
						param.stayAnimTime = m_EnteringParams.stayAnimTime;
						param.minStayCount = m_EnteringParams.m_MinStayCount;
						param.maxStayCount = m_EnteringParams.m_MaxStayCount;
						break;
					}
				case 2:
				case 3:
					{
						param.actionType = ActionType.RIDE;
						// num - 2 maps slot 2 to list index 0 and slot 3 to index 1.
						param.landingPoint = TransformPoint(m_RideParams.m_LandingPoints[num - MAX_ENTERING_COUNT]);
						param.sleepPoint = TransformPoint(m_RideParams.m_SleepPoints[num - MAX_ENTERING_COUNT]);
						param.minSleepSec = m_RideParams.m_MinSleepSec;
						param.maxSleepSec = m_RideParams.m_MaxSleepSec;
						break;
					}
			}

			// For example, slot 3 gives mask 8 (binary 1000).
			param.useMask = 1 << num;
			m_UseMask |= param.useMask;

			return CreateParam(CharacterState.Decoparts_HouseWithRide, param);
		}
		return null;
	}

	public void RequestLockAnimation(bool isLock) {
		if(isLock) {
			m_LockRequestCount++;
		} else {
			m_LockRequestCount--;
		}
	}

	public void OpenDoor() {
		m_CloseDoorObjects.ForEach(o => { o.SetActive(false); });
		m_OpenDoorObjects.ForEach(o => { o.SetActive(true); });
		m_OpenDoorRequestCount++;
	}

	public void CloseDoor() {
		m_OpenDoorRequestCount--;

		// The closed door returns only when the last outstanding open request is released.
		if(m_OpenDoorRequestCount == 0) {
			m_CloseDoorObjects.ForEach(o => { o.SetActive(true); });
			m_OpenDoorObjects.ForEach(o => { o.SetActive(false); });
		}
	}

	public void ResetDoor() {
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach(o => { o.SetActive(true); });
		m_OpenDoorObjects.ForEach(o => { o.SetActive(false); });

		SetLightForce(false);
		SetSmogForce(false);
	}

	public void SetLight(bool isEnable) {
		if(isEnable) {
			m_LightOnObjects.ForEach(o => { o.SetActive(true); });
			m_LightOffObjects.ForEach(o => { o.SetActive(false); });
		} else if(!isEnable && m_EnteringCount == 0) {
			m_LightOnObjects.ForEach(o => { o.SetActive(false); });
			m_LightOffObjects.ForEach(o => { o.SetActive(true); });
		}
	}

	private void SetLightForce(bool isEnable) {
		m_LightOnObjects.ForEach(o => { o.SetActive(isEnable); });
		m_LightOffObjects.ForEach(o => { o.SetActive(!isEnable); });
	}

	public void SetSmog(bool isEnable) {
		m_SmokeParticles.ForEach(smoke => {
			if(isEnable) {
				smoke.emit = true;
			} else if(!isEnable && m_EnteringCount == 0) {
				smoke.emit = false;
			}
		});
	}

	private void SetSmogForce(bool isEnable) {
		m_SmokeParticles.ForEach(smoke => {
			smoke.emit = isEnable;
		});
	}

	public bool CanExitRoom() {
		// Allows at most one exit per m_ExitRoomInterval. A successful call stores the current
		// time, so a call 0.5 s later with interval 1.0 returns false.
		if(Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	public void PlayTapAnimation() {
		if(!IsAnimating() && !IsLockingAnimation()) {
			if(animation.GetClip("DecopartsTap") != null) {
				animation.Play("DecopartsTap");
			}
			// If both tap clips exist, DecopartsTap2 is requested after DecopartsTap.
			if(animation.GetClip("DecopartsTap2") != null) {
				animation.Play("DecopartsTap2");
			}
		}
	}

	public void PlayAnimation() {
		if(!IsAnimating() && !IsLockingAnimation()) {
			// The integer Range excludes its maximum, so with 3 clips only DecoHouse0 or
			// DecoHouse1 is chosen.
			int clipNumber = Random.Range(0, animation.GetClipCount() - 1);
			animation.Play("DecoHouse" + clipNumber);
		}
	}

	public bool IsAnimating() {
		return animation.isPlaying;
	}

	/// <summary>
	/// True while any lock request is outstanding.
	/// </summary>
	private bool IsLockingAnimation() {
		return m_LockRequestCount > 0;
	}
	#endregion
}
