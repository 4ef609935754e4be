/*
 * Lets characters use a house decoration through a fixed set of slots. Each slot is tied to an
 * entry point and tracked as one bit in m_UseMask. IsUsable claims the first free slot near a
 * character, picks the action from the slot index, and returns a RoutineParam whose template
 * points have been transformed. The routine later passes the same mask to Finish to release the
 * slot. Door, light and smoke visuals are shared by every occupant, so door opening is counted,
 * and lights and smoke switch off only once m_EnteringCount is back to zero. A static list of live
 * houses lets other code pick a random usable one.
 */
using UnityEngine;

using System.Collections.Generic;

using System;
using System.Linq;

public class HouseWithWindow2 : DecopartsManager
{
	public enum ActionType {
		RIDE,
		WINDOW,
		ENTERING,
	}
	
	[System.Serializable]
	public class EnteringAndWindow : System.ICloneable {
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;
		public Vector3 windowFromPoint;
		public Vector3 windowThresholdPoint;
		public Vector3 windowToPoint;
		public bool isLieProne;
		
		public int minViewSec = 10;
		public int maxViewSec = 30;
		
		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the lists start out as the template's own
		/// objects. IsUsable then assigns new values to the clone's fields, which leaves the
		/// serialized template's fields unchanged.
		/// </summary>
		public object Clone() {
			return MemberwiseClone();
		}
	}
	
	[System.Serializable]
	public class Entering : System.ICloneable {
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;
		public int minStaySec = 3;
		public int maxStaySec = 5;
		
		public object Clone() {
			return MemberwiseClone();
		}
	}
	
	[System.Serializable]
	public class Riding : System.ICloneable {
		public Vector3[] landingPoints;
		public Vector3 sleepPoint;
		public int minSleepSec = 10;
		public int maxSleepSec = 30;
		
		public object Clone() {
			return MemberwiseClone();
		}
	}
	
	/// <summary>
	/// Per-use data handed to CreateParam. useMask holds the single bit of the claimed slot and
	/// must be given back to Finish.
	/// </summary>
	public class RoutineParam {
		public int index;
		public int useMask;
		public Vector3 entryPoint;
		
		public ActionType actionType;
		public EnteringAndWindow enteringAndWindowParams;
		public Entering enteringParams;
		public Riding ridingParams;
	}
	
	[SerializeField] private List<Vector3> m_EntryPoints;
	[SerializeField] private EnteringAndWindow m_EnteringAndWindowParam;
	[SerializeField] private Entering m_EnteringParam;
	[SerializeField] private Riding m_RidingParam;
	[SerializeField] private List<GameObject> m_CloseDoorObjects;
	[SerializeField] private List<GameObject> m_OpenDoorObjects;
	[SerializeField] private List<GameObject> m_LightOnObjects;
	[SerializeField] private List<GameObject> m_LightOffObjects;
	[SerializeField] private List<ParticleEmitter> m_SmokeParticles;
	[SerializeField] private List<GameObject> m_CloseWindowObjects;
	[SerializeField] private List<GameObject> m_OpenWindowObjects;
	[SerializeField] private float m_ExitRoomInterval = 1.0f;

	/// <summary>
	/// Number of OpenDoor calls not yet matched by CloseDoor; the door visuals close only when it
	/// falls back to zero.
	/// </summary>
	private int m_OpenDoorRequestCount;
	/// <summary>
	/// Occupants counted up by IsUsable and down by Finish; SetLight(false) and SetSmog(false) do
	/// nothing while it is above zero.
	/// </summary>
	private int m_EnteringCount;
	private int m_LockRequestCount;
	private float m_LastExitTime;
	/// <summary>
	/// Bit i set means entry slot i is taken.
	/// </summary>
	private int m_UseMask;

	/// <summary>
	/// These counts split slot indices into ranges. With 1, 2 and 0, slot 0 is the window action
	/// and slots 1 and 2 are the entering action.
	/// </summary>
	[SerializeField] private static int MAX_ENTERING_AND_WINDOW_COUNT = 1;
	[SerializeField] private static int MAX_ENTERING_COUNT = 2;
	[SerializeField] private static int MAX_RIDING_COUNT = 0;

	/// <summary>
	/// Evaluated once from the counts above when the class is initialised: 1 + 2 + 0 = 3, the
	/// number of slots IsUsable scans. m_EntryPoints needs at least this many entries.
	/// </summary>
	static private int MAX_ACTION_COUNT
		= MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;
	
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy() {
		return m_UseMask != 0;
	}

	public override bool IsAllBusy() {
		// Example: 3 entry points give (1 << 3) - 1 = 7, binary 111, so the house is full only
		// when all three bits are set.
		int maskAll = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & maskAll) == maskAll;
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return (m_UseMask & (1 << entryPointIndex)) != 0;
	}
	
	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}
	
	/// <summary>
	/// Clears the caller's slot bits and lowers the occupant count before asking for light and
	/// smoke off. Because of this order, the off request takes effect only for the last occupant to
	/// leave.
	/// </summary>
	public void Finish(int useMask) {
		m_UseMask &= ~useMask;
		m_EnteringCount--;
		
		SetLight(false);
		SetSmog(false);
	}

	protected override void Awake() {
		base.Awake();
		
		m_UseMask = 0;
		m_EnteringCount = 0;
		
		decoHouses.Add(this);
	}
	
	void OnDestroy() {
		decoHouses.Remove(this);
	}

	/// <summary>
	/// Registry of live houses, filled in Awake and emptied in OnDestroy; being static, it spans
	/// every house.
	/// </summary>
	static List<HouseWithWindow2> decoHouses = new List<HouseWithWindow2>();
	public static HouseWithWindow2 GetRandomDecoHouse() {
		if(decoHouses.Count == 0) {
			return null;
		}

		HouseWithWindow2[] usableDecoHouses = decoHouses.Where(house => {
			// The == null test also catches destroyed Unity objects. Houses whose objManager is
			// not fixed are skipped.
			if(house==null || house.objManager==null) {
				return false;
			}
			if(!house.objManager.IsFixed()) {
				return false;
			}

			return !house.IsAllBusy();
		}).ToArray();

		if(usableDecoHouses.Length <= 0) {
			return null;
		}

		// Random.Range with int arguments excludes the upper bound, so each usable house is
		// equally likely to be chosen.
		return usableDecoHouses[UnityEngine.Random.Range(0, usableDecoHouses.Length)];
	}
	

	protected override DecopartsManager.Param IsUsable(Character chara) {
		if(IsAllBusy()) {
			return null;
		}

		// Character position relative to the house. It is compared with each entry point after
		// RevisionTurn, and the squared distance is used to avoid a square root.
		Vector3 playerToMe = chara.transform.localPosition - this.transform.localPosition;
		// Takes the first free slot in range, in index order, so the window slot is preferred when
		// several slots qualify.
		for(int i=0; i<MAX_ACTION_COUNT; i++) {
			if(IsBusyByEntryPoint(i)) {
				continue;
			}

			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			if((entryPoint - playerToMe).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			RoutineParam changeParams = new RoutineParam();
			changeParams.useMask = 1 << i;
			// The distance test uses the RevisionTurn point, while the routine receives the
			// TransformPoint value.
			changeParams.entryPoint = TransformPoint(m_EntryPoints[i]);

			// The slot index picks the action: an index below 1 gives WINDOW, below 3 gives
			// ENTERING, and the riding range follows.
			if(i < MAX_ENTERING_AND_WINDOW_COUNT) {
				changeParams.actionType = ActionType.WINDOW;
				changeParams.enteringAndWindowParams = (EnteringAndWindow)m_EnteringAndWindowParam.Clone();
				
				changeParams.enteringAndWindowParams.toDoorPoints = TransformPointList(changeParams.enteringAndWindowParams.toDoorPoints);
				changeParams.enteringAndWindowParams.thresholdPoints = TransformPointList(changeParams.enteringAndWindowParams.thresholdPoints);
				changeParams.enteringAndWindowParams.stayPoint = TransformPoint(changeParams.enteringAndWindowParams.stayPoint);
				changeParams.enteringAndWindowParams.windowFromPoint = TransformPoint(changeParams.enteringAndWindowParams.windowFromPoint);
				changeParams.enteringAndWindowParams.windowThresholdPoint = TransformPoint(changeParams.enteringAndWindowParams.windowThresholdPoint);
				changeParams.enteringAndWindowParams.windowToPoint = TransformPoint(changeParams.enteringAndWindowParams.windowToPoint);
			}
			else if(i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT) {
				changeParams.actionType = ActionType.ENTERING;
				changeParams.enteringParams = (Entering)m_EnteringParam.Clone();
				
				changeParams.enteringParams.toDoorPoints = TransformPointList(changeParams.enteringParams.toDoorPoints);
				changeParams.enteringParams.thresholdPoints = TransformPointList(changeParams.enteringParams.thresholdPoints);
				changeParams.enteringParams.stayPoint = TransformPoint(changeParams.enteringParams.stayPoint);
			}
			else if(i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT) {
				changeParams.actionType = ActionType.RIDE;
				changeParams.ridingParams = (Riding)m_RidingParam.Clone();
				
				changeParams.ridingParams.landingPoints = TransformPoint(changeParams.ridingParams.landingPoints);
				changeParams.ridingParams.sleepPoint = TransformPoint(changeParams.ridingParams.sleepPoint);
			}

			// The slot is claimed only on success, so a null return leaves m_UseMask and
			// m_EnteringCount untouched.
			m_UseMask |= changeParams.useMask;
			m_EnteringCount++;
			
			return CreateParam(CharacterState.Decoparts_HouseWithWindow2, changeParams);
		}

		return null;
	}
	
	public override bool IsAnimationEnable() {
		return !IsBusy();
	}
	
	/// <summary>
	/// This is a counter, not a flag. Each true call needs a matching false call, and animations
	/// stay blocked while any lock is outstanding.
	/// </summary>
	public void RequestLockAnimation(bool isLock) {
		if(isLock) {
			m_LockRequestCount++;
		} else {
			m_LockRequestCount--;
		}
	}

	/// <summary>
	/// Shows the open door on every call and counts it. For example, two OpenDoor calls followed by
	/// one CloseDoor keep the door open until the second CloseDoor.
	/// </summary>
	public void OpenDoor() {
		m_CloseDoorObjects.ForEach((GameObject o) => {o.SetActive(false);});
		m_OpenDoorObjects.ForEach((GameObject o) => {o.SetActive(true);});

		m_OpenDoorRequestCount++;
	}

	public void CloseDoor() {
		m_OpenDoorRequestCount--;

		if(m_OpenDoorRequestCount == 0) {
			m_CloseDoorObjects.ForEach((GameObject o) => {o.SetActive(true);});
			m_OpenDoorObjects.ForEach((GameObject o) => {o.SetActive(false);});
		}
	}

	/// <summary>
	/// Forces the closed, dark, smokeless state whatever the counters hold, and zeroes the door
	/// count.
	/// </summary>
	public void ResetDoor() {
		m_OpenDoorRequestCount = 0;

		m_CloseDoorObjects.ForEach((GameObject o) => {o.SetActive(true);});
		m_OpenDoorObjects.ForEach((GameObject o) => {o.SetActive(false);});

		SetLightForce(false);
		SetSmogForce(false);
	}
 
	public void OpenWindow() {
		m_CloseWindowObjects.ForEach((GameObject o) => {o.SetActive(false);});
		m_OpenWindowObjects.ForEach((GameObject o) => {o.SetActive(true);});
	}
	
	public void CloseWindow() {
		m_CloseWindowObjects.ForEach((GameObject o) => {o.SetActive(true);});
		m_OpenWindowObjects.ForEach((GameObject o) => {o.SetActive(false);});
	}

	/// <summary>
	/// Turning the light on always applies; turning it off applies only when no occupant remains.
	/// </summary>
	public void SetLight(bool isEnable) {
		if(isEnable) {
			m_LightOnObjects.ForEach((GameObject o) => {o.SetActive(true);});
			m_LightOffObjects.ForEach((GameObject o) => {o.SetActive(false);});
		} else if(!isEnable && m_EnteringCount == 0) {
			m_LightOnObjects.ForEach((GameObject o) => {o.SetActive(false);});
			m_LightOffObjects.ForEach((GameObject o) => {o.SetActive(true);});
		}
	}

	private void SetLightForce(bool isEnable) {
		m_LightOnObjects.ForEach((GameObject o) => {o.SetActive(isEnable);});
		m_LightOffObjects.ForEach((GameObject o) => {o.SetActive(!isEnable);});
	}

	public void SetSmog(bool isEnable) {
		m_SmokeParticles.ForEach((ParticleEmitter smoke) => {
			if(isEnable) {
				smoke.emit = true;
			} else if(!isEnable && m_EnteringCount == 0) {
				smoke.emit = false;
			}
		});
	}

	private void SetSmogForce(bool isEnable) {
		m_SmokeParticles.ForEach((ParticleEmitter smoke) => {
			smoke.emit = isEnable;
		});
	}

	/// <summary>
	/// Succeeds at most once per m_ExitRoomInterval seconds and records the time only on success.
	/// With an interval of 1.0 and a last exit at 4.0, a call at 4.5 fails and a call at 5.2
	/// succeeds.
	/// </summary>
	public bool CanExitRoom() {
		if(Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		}

		return false;
	}

	/// <summary>
	/// With legacy Animation.Play's default mode, starting DecopartsTap2 stops DecopartsTap on the
	/// same layer. When both clips exist, the second one is what plays.
	/// </summary>
	public void PlayTapAnimation() {
		if(IsAnimating() == false && IsLockingAnimation() == false) {
			if(animation.GetClip("DecopartsTap") != null) {
				animation.Play("DecopartsTap");
			}

			if(animation.GetClip("DecopartsTap2") != null) {
				animation.Play("DecopartsTap2");
			}
		}
	}

	public void PlayAnimation() {
		if(IsAnimating() == false && IsLockingAnimation() == false) {
			// The int Random.Range excludes its maximum, so with 4 clips the index runs 0 to 2 and
			// DecoHouse3 is not chosen.
			int index = UnityEngine.Random.Range(0, animation.GetClipCount() - 1);
			animation.Play("DecoHouse" + index);
		}
	}

	public bool IsAnimating() {
		return animation.isPlaying;
	}
	
	private bool IsLockingAnimation() {
		return m_LockRequestCount > 0;
	}
}
