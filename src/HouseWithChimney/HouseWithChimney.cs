/*
 * Runs a house decoration that cats can walk into through a single entry point. IsUsable admits a
 * nearby character with a RoutineParam and counts it in m_EnteringCount, and Finish removes it
 * again. Up to m_MaxEnteringCount cats may be inside, and all of them share the same entry,
 * threshold and stay points. Door state is reference-counted, and lights and smoke switch off only
 * when m_EnteringCount is zero, so one cat leaving does not affect another still inside. A static
 * list of live instances lets GetRandomDecoHouse pick a fixed house that still has room.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HouseWithChimney : DecopartsManager
{
	/// <summary>
	/// Shared by every instance; each house adds itself in Awake and removes itself in OnDestroy.
	/// </summary>
	private static List<HouseWithChimney> decoHouses = new List<HouseWithChimney>();

	#region Tweakers
	[SerializeField]
	private float
		m_ThresholdPointReachTime = 0.8f,
		m_StayPointReachTime = 0.8f,
		m_StayAnimTime = 0.8f;

	[SerializeField]
	private int
		m_MaxEnteringCount = 2,
		m_MinStayCount = 3,
		m_MaxStayCount = 5;

	//退出するときの判定のラグ
	[SerializeField]
	private float m_ExitRoomInterval = 1.0f;
	#endregion

	#region Unityinspector
	[SerializeField]
	private Vector3 m_EntryPoint;

	[SerializeField]
	private Vector3 m_ThresholdPoint;

	[SerializeField]
	private Vector3 m_StayPoint;

	[SerializeField]
	private GameObject m_CloseDoorObject;

	[SerializeField]
	private GameObject m_OpenDoorObject;

	[SerializeField]
	private GameObject m_LightOnObject;

	[SerializeField]
	private GameObject m_LightOffObject;

	[SerializeField]
	private List<ParticleEmitter> m_SmokeParticles;
	#endregion

	/// <summary>
	/// Counts OpenDoor calls not yet matched by CloseDoor.
	/// </summary>
	private int m_OpenDoorRequestCount;
	private int m_EnteringCount;
	/// <summary>
	/// Any value above zero blocks PlayTapAnimation and PlayAnimation.
	/// </summary>
	private int m_LockRequestCount;
	/// <summary>
	/// Starts at 0, so the first CanExitRoom call succeeds once Time.time exceeds
	/// m_ExitRoomInterval.
	/// </summary>
	private float m_LastExitTime;

	#region PublicMethod
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public override bool IsBusy() {
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy() {
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	/// <summary>
	/// The index is ignored because there is one entry point; it reports busy only when the house
	/// is full.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i) {
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	public void Finish() {
		// Decrementing first matters: the off branches of SetLight and SetSmog act only when the
		// count has reached zero, so the last cat out turns them off.
		m_EnteringCount--;
		SetLight(false);
		SetSmog(false);
	}
	#endregion

	#region UnityMethod
	protected override void Awake() {
		base.Awake();

		m_EnteringCount = 0;
		decoHouses.Add(this);
	}

	private void OnDestroy() {
		decoHouses.Remove(this);
	}
	#endregion

	#region StaticMethod
	public static HouseWithChimney GetRandomDecoHouse() {
		if(decoHouses.Count == 0) {
			return null;
		}

		HouseWithChimney[] housesArray = decoHouses
			.Where(house => {
				// A destroyed Unity object still in the list compares equal to null here, so it is
				// filtered out.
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
		// The integer Random.Range excludes its maximum, so the index runs from 0 to Length-1.
		return housesArray[Random.Range(0, housesArray.Length)];
	}
	#endregion

	#region PrivateMethod
	protected override Param IsUsable(Character chara) {
		if(IsAllBusy()) {
			return null;
		}
		Vector3 vecPosToPos = chara.transform.localPosition - transform.localPosition;
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);

		// Each pass either breaks or returns, so at most one cat is admitted per call.
		for(int num = 0; num < m_MaxEnteringCount; num++) {
			if((entryPoint - vecPosToPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				break;
			}

			m_EnteringCount++;
			RoutineParam param = new RoutineParam();

			param.entryPoint = entryPoint;
			param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
			param.stayPoint = RevisionTurn(m_StayPoint);
			param.thresholdPointReachTime = m_ThresholdPointReachTime;
			param.stayPointReachTime = m_StayPointReachTime;
			param.stayAnimTime = m_StayAnimTime;
			param.minStayCount = m_MinStayCount;
			param.maxStayCount = m_MaxStayCount;

			return CreateParam(CharacterState.Decoparts_HouseWithChimney, param);
		}
		return null;
	}

	/// <summary>
	/// Lock and unlock requests are expected to come in pairs; animations stay blocked while the
	/// count is above zero.
	/// </summary>
	public void RequestLockAnimation(bool isLock) {
		if(isLock) {
			m_LockRequestCount++;
		} else {
			m_LockRequestCount--;
		}
	}

	public void OpenDoor() {
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);
		m_OpenDoorRequestCount++;
	}

	public void CloseDoor() {
		m_OpenDoorRequestCount--;

		// Only the release of the last open request shows the closed door again.
		if(m_OpenDoorRequestCount == 0) {
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
	}

	public void ResetDoor() {
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);

		// The forced variants ignore m_EnteringCount and switch everything off.
		SetLightForce(false);
		SetSmogForce(false);
	}

	public void SetLight(bool isEnable) {
		if(isEnable) {
			m_LightOnObject.SetActive(true);
			m_LightOffObject.SetActive(false);
		} else if(!isEnable && m_EnteringCount == 0) {
			m_LightOnObject.SetActive(false);
			m_LightOffObject.SetActive(true);
		}
	}

	private void SetLightForce(bool isEnable) {
		m_LightOnObject.SetActive(isEnable);
		m_LightOffObject.SetActive(!isEnable);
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
		// A rate limit on exits. With interval 1.0 and the last exit at 5.0, a call at 5.5 returns
		// false, and a call at 6.2 returns true and stores 6.2.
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
			// When both tap clips exist, both are played in turn and DecopartsTap2 is the one
			// requested last.
			if(animation.GetClip("DecopartsTap2") != null) {
				animation.Play("DecopartsTap2");
			}
		}
	}

	public void PlayAnimation() {
		if(!IsAnimating() && !IsLockingAnimation()) {
			// The integer Range excludes its maximum, so with 4 clips this picks DecoHouse0 to
			// DecoHouse2.
			int clipNumber = Random.Range(0, animation.GetClipCount() - 1);
			animation.Play("DecoHouse" + clipNumber);
		}
	}

	public bool IsAnimating() {
		return animation.isPlaying;
	}

	private bool IsLockingAnimation() {
		return m_LockRequestCount > 0;
	}
	#endregion

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public int minStayCount;
		public int maxStayCount;
	}
}
