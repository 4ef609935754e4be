/*
 * Offers a bed decoration to nearby characters, with one slot per entry point up to
 * m_MaxEnteringCount, and gives each accepted character a RoutineParam for either a dive onto the
 * bed or a sleep routine. IsUsable claims a free slot near the character, raises m_EnteringCount
 * and marks m_isEntering, and a later Finish call releases it. Awake must fill m_isEntering from
 * m_EntryPoint before IsUsable or Finish index into it. While a sleeper is present, m_isSleeping
 * blocks all new entries. The door, dust, sound and animation helpers are called from outside to
 * drive the bed's visuals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CinderellaBed : DecopartsManager
{
	/// <summary>
	/// Per-character routine settings; only the dive group or the sleep group of fields is filled,
	/// chosen by actionType. Points go through RevisionTurn, except sleepPoint, jumpPointHigh and
	/// diveLandingOffset, which are copied as stored.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 jumpPoint;

		public Vector3 stayPoint;

		public Vector3 exitPoint;

		public Vector3 sleepPoint;

		public float thresholdPointReachTime;

		public float sitTime;

		public float stayPointReachTime;

		public float stayAnimTime;

		public Vector3 jumpPointHigh;

		public int jumpCountMax;

		public int jumpCountMin;

		public int termCountMin;

		public int termCountMax;

		public float actionStartTiming;

		public float action2StartTiming;

		public float diveJumpHeight;

		public Vector3 diveLandingOffset;

		public ActionType actionType;

		public float actionTime;

		public Vector3 actionPoint;

		public float situpTime;

		public float minPlayTime;

		public float maxPlayTime;

		public int index;
	}

	public enum ActionType
	{
		Sleep,
		Dive
	}

	[SerializeField]
	private List<Vector3> m_EntryPoint;

	[SerializeField]
	private List<Vector3> m_JumpPoint;

	[SerializeField]
	private List<Vector3> m_JumpPositionHigh;

	[SerializeField]
	private List<Vector3> m_SleepPoint;

	[SerializeField]
	private List<Vector3> diveLandingOffset;

	[SerializeField]
	public List<Vector3> divePoint;

	[SerializeField]
	private List<Vector3> m_ExitPoint;

	/// <summary>
	/// Percent chance, compared with Random.Range(0, 100), that the first character to enter dives
	/// rather than sleeps.
	/// </summary>
	[SerializeField]
	private float diveParsent;

	[SerializeField]
	private float diveTime;

	[SerializeField]
	private float diveStartTiming;

	[SerializeField]
	private float diveJumpHeight;

	[SerializeField]
	private float diveAnimeSwitchTiming;

	[SerializeField]
	private float diveSitupTime;

	[SerializeField]
	private int m_MaxEnteringCount = 1;

	[SerializeField]
	private float m_ThresholdPointReachTime = 0.05f;

	[SerializeField]
	private float m_SitTime = 0.05f;

	[SerializeField]
	private int m_JumpCountMAX = 3;

	[SerializeField]
	private int m_JumpCountMIN = 3;

	[SerializeField]
	private int m_TermCountMIN = 1;

	[SerializeField]
	private int m_TermCountMAX = 4;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_CinderellaBed;

	[SerializeField]
	private float minPlayTime = 5f;

	[SerializeField]
	private float maxPlayTime = 10f;

	[SerializeField]
	private List<GameObject> m_CloseDoorObjects;

	[SerializeField]
	private List<GameObject> m_OpenDoorObjects;

	[SerializeField]
	private List<ParticleSystem> m_dustParticle;

	/// <summary>
	/// Set when the current routine is a sleep; IsUsable refuses everyone while it is true, and
	/// either Finish overload clears it.
	/// </summary>
	private bool m_isSleeping;

	private int m_EnteringCount;

	private int m_LockRequestCount;

	/// <summary>
	/// One flag per entry point, filled in Awake, marking slots that are already claimed.
	/// </summary>
	private List<bool> m_isEntering = new List<bool>();

	private float m_LastExitTime;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoint.ToArray());
	}

	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	/// <summary>
	/// Also clamps m_EnteringCount down to m_MaxEnteringCount when it has gone over, so the count
	/// never reports more users than slots.
	/// </summary>
	public override bool IsAllBusy()
	{
		if (m_EnteringCount >= m_MaxEnteringCount)
		{
			m_EnteringCount = m_MaxEnteringCount;
			return true;
		}
		return false;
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
	/// Releases every slot at once; relies on m_isEntering having been filled in Awake.
	/// </summary>
	public void Finish()
	{
		m_EnteringCount = 0;
		for (int i = 0; i < m_EntryPoint.Count; i++)
		{
			m_isEntering[i] = false;
		}
		m_isSleeping = false;
	}

	/// <summary>
	/// Releases one slot; index is the RoutineParam.index handed out by IsUsable, and each call
	/// decrements the count, so it pairs with one successful IsUsable call.
	/// </summary>
	public void Finish(int index)
	{
		m_EnteringCount--;
		m_isEntering[index] = false;
		m_isSleeping = false;
	}

	protected override void Awake()
	{
		base.Awake();
		m_EnteringCount = 0;
		for (int i = 0; i < m_EntryPoint.Count; i++)
		{
			m_isEntering.Add(false);
		}
		m_isSleeping = false;
	}

	/// <summary>
	/// The null checks cover the list and the element, but index must still lie inside
	/// m_dustParticle.
	/// </summary>
	public void EmmitDustParticle(int index)
	{
		if (m_dustParticle != null && m_dustParticle[index] != null)
		{
			m_dustParticle[index].Play();
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		if (m_isSleeping)
		{
			return null;
		}
		// Character offset in the bed's local frame, checked against each entry point after
		// RevisionTurn using ENTRY_DISTANCE_LIMIT_SQR.
		Vector3 lhs = chara.transform.localPosition - base.transform.localPosition;
		// Only the first m_MaxEnteringCount entry points are considered, so every per-point list
		// must have at least that many items.
		for (int i = 0; i < m_MaxEnteringCount; i++)
		{
			if (m_isEntering[i])
			{
				continue;
			}
			Vector3 vector = RevisionTurn(m_EntryPoint[i]);
			if ((vector - lhs).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			bool flag = true;
			// Only the first entrant rolls; with diveParsent 30, a roll of 12.5 gives a dive and a
			// roll of 75 gives sleep. Any later entrant always dives, so a sleep can only start on
			// an empty bed.
			if (m_EnteringCount == 0)
			{
				flag = (UnityEngine.Random.Range(0f, 100f) < diveParsent);
			}
			else
			{
				flag = true;
			}
			m_EnteringCount++;
			m_isEntering[i] = true;
			// A sleeping first entrant then makes IsUsable return null for everyone else until
			// Finish is called.
			m_isSleeping = !flag;
			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = vector;
			routineParam.jumpPoint = RevisionTurn(m_JumpPoint[i]);
			routineParam.exitPoint = RevisionTurn(m_ExitPoint[i]);
			routineParam.minPlayTime = minPlayTime;
			routineParam.maxPlayTime = maxPlayTime;
			if (flag)
			{
				routineParam.actionStartTiming = diveStartTiming;
				routineParam.actionTime = diveTime;
				routineParam.actionPoint = RevisionTurn(divePoint[i]);
				routineParam.situpTime = diveSitupTime;
				routineParam.action2StartTiming = diveAnimeSwitchTiming;
				routineParam.diveJumpHeight = diveJumpHeight;
				routineParam.diveLandingOffset = diveLandingOffset[i];
				routineParam.actionType = ActionType.Dive;
			}
			else
			{
				routineParam.sleepPoint = m_SleepPoint[i];
				routineParam.thresholdPointReachTime = m_ThresholdPointReachTime;
				routineParam.sitTime = m_SitTime;
				routineParam.jumpPointHigh = m_JumpPositionHigh[i];
				routineParam.jumpCountMax = m_JumpCountMAX;
				routineParam.jumpCountMin = m_JumpCountMIN;
				routineParam.termCountMax = m_TermCountMAX;
				routineParam.termCountMin = m_TermCountMIN;
				routineParam.actionType = ActionType.Sleep;
			}
			// Stored so the state can hand it back to Finish(int).
			routineParam.index = i;
			return CreateParam(changeState, routineParam);
		}
		return null;
	}

	public void OpenDoor()
	{
		m_CloseDoorObjects.ForEach(delegate(GameObject o)
		{
			o.SetActive(false);
		});
		m_OpenDoorObjects.ForEach(delegate(GameObject o)
		{
			o.SetActive(true);
		});
	}

	/// <summary>
	/// Leaves the doors open while any slot is still claimed.
	/// </summary>
	public void CloseDoor()
	{
		if (!IsBusy())
		{
			m_CloseDoorObjects.ForEach(delegate(GameObject o)
			{
				o.SetActive(true);
			});
			m_OpenDoorObjects.ForEach(delegate(GameObject o)
			{
				o.SetActive(false);
			});
		}
	}

	public bool IsAnimating()
	{
		return base.animation.isPlaying;
	}

	/// <summary>
	/// The sound plays only while the bed's renderer is visible.
	/// </summary>
	public void PlaySE()
	{
		if (base.renderer.isVisible)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BallPool, -1);
		}
	}
}
