/*
 * Runs a tower decoration that lets characters climb it and also shows the local time on its clock
 * faces. Claimed entry points are bits in used: IsUsable sets the bit for the first free entry
 * point near the character and stores it in RoutineParam.useFlag, and Finish clears it with that
 * same mask. With simultaneousUse off, any set bit blocks the whole tower. Every fifth frame,
 * Update reads DateTime.Now and turns every clock's hands. On the change from minute 59 to 0, it
 * starts a coroutine that chimes once per hour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CinderellaClockTower : DecopartsManager
{
	public class RoutineParam
	{
		public int useFlag;

		public Vector3 entryPoint;

		/// <summary>
		/// Route points after RevisionTurn, kept in the order stored in routePoints.
		/// </summary>
		public Vector3[] routes;

		public Vector3 actionPoint;

		public Vector3 landingPoint = default(Vector3);

		public Vector3 exitPoint;

		public float minActionTime;

		public float maxActionTime;

		/// <summary>
		/// True only for entry point 0.
		/// </summary>
		public bool isTop;

		/// <summary>
		/// Both door objects are shared by every routine handed out.
		/// </summary>
		public GameObject doorClose;

		public GameObject doorOpen;
	}

	[Serializable]
	private class Clock
	{
		public exSprite minuteHand;

		public exSprite hourHand;
	}

	[Serializable]
	private class CharacterRoutes
	{
		public Vector3[] route;
	}

	[SerializeField]
	private SoundManager.SE timeSignalSE;

	[SerializeField]
	private float timeSignalInterval;

	[SerializeField]
	private Clock[] clocks;

	[SerializeField]
	private GameObject door_close;

	[SerializeField]
	private GameObject door_open;

	[SerializeField]
	private bool simultaneousUse;

	[SerializeField]
	private Vector3[] entryPoint;

	[SerializeField]
	private CharacterRoutes[] routePoints;

	[SerializeField]
	private Vector3[] actionPoint;

	[SerializeField]
	private Vector3[] landingPoint;

	[SerializeField]
	private Vector3[] exitPoint;

	[SerializeField]
	private float minActionTime;

	[SerializeField]
	private float maxActionTime;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_CinderellaClockTower;

	/// <summary>
	/// Bit i set means entry point i is claimed, so the count of entry points is limited by the
	/// bits of an int.
	/// </summary>
	private int used;

	private List<bool> entry = new List<bool>();

	private Quaternion eyeRotateLeft;

	private Quaternion eyeRotateRight;

	/// <summary>
	/// Last minute seen by _UpdateClock; it starts at -1 so the first sample never chimes.
	/// </summary>
	private int beforeMinute = -1;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoint);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// In simultaneous mode every entry bit must be set; for example, 3 entry points need used
		// == 7 (binary 111).
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << entryPoint.Length) - 1);
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Without simultaneous use, a single user makes every entry point busy.
		return simultaneousUse ? ((1 << entryPointIndex & used) != 0) : (used != 0);
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	protected override Param IsUsable(Character chara)
	{
		if (!simultaneousUse && used != 0)
		{
			return null;
		}
		Vector3 charaOffset = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < entryPoint.Length; i++)
		{
			// GetEntryPoints runs on every pass of the loop, and only element i is used.
			Vector3 entryPos = GetEntryPoints()[i];
			Vector3 actionPos = RevisionTurn(actionPoint[i]);
			Vector3 landingPos = RevisionTurn(landingPoint[i]);
			Vector3 exitPos = RevisionTurn(exitPoint[i]);
			int useBit = 1 << i;
			if ((useBit & used) != 0)
			{
				continue;
			}
			if ((entryPos - charaOffset).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			// The bit is claimed before the param is built, so a second call skips this entry
			// until Finish clears it.
			used |= useBit;
			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = entryPos;
			routineParam.routes = new Vector3[routePoints[i].route.Length];
			for (int j = 0; j < routePoints[i].route.Length; j++)
			{
				routineParam.routes[j] = RevisionTurn(routePoints[i].route[j]);
			}
			routineParam.actionPoint = actionPos;
			routineParam.landingPoint = landingPos;
			routineParam.exitPoint = exitPos;
			routineParam.minActionTime = minActionTime;
			routineParam.maxActionTime = maxActionTime;
			routineParam.useFlag = useBit;
			routineParam.isTop = (i == 0);
			routineParam.doorClose = door_close;
			routineParam.doorOpen = door_open;
			return CreateParam(changeState, routineParam);
		}
		return null;
	}

	public bool IsAnimating()
	{
		return base.animation.isPlaying;
	}

	private void Start()
	{
		// Base orientations for the faces: tilted 30 degrees about X and yawed 45 degrees to one
		// side or the other.
		eyeRotateLeft = Quaternion.Euler(30f, 0f, 0f) * Quaternion.Euler(0f, -45f, 0f);
		eyeRotateRight = Quaternion.Euler(30f, 0f, 0f) * Quaternion.Euler(0f, 45f, 0f);
	}

	/// <summary>
	/// Applies the hand's angle as a spin about the face's local Z axis after the face orientation.
	/// </summary>
	private Quaternion _CalculateHandRotate(float angle, bool left)
	{
		return (left ? eyeRotateLeft : eyeRotateRight) * Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1f));
	}

	private void _UpdateClock(float hAngle, float mAngle, Clock clock)
	{
		// A face whose parent sits at negative local x uses the left-yawed orientation.
		bool flag = clock.hourHand.transform.parent.localPosition.x < 0f;
		clock.hourHand.transform.localPosition = Vector3.zero;
		// Angles are negated, so the hands turn the negative way round Z as time grows.
		clock.hourHand.transform.localRotation = _CalculateHandRotate(0f - hAngle, flag);
		clock.minuteHand.transform.localPosition = Vector3.zero;
		clock.minuteHand.transform.localRotation = _CalculateHandRotate(0f - mAngle, flag);
	}

	/// <summary>
	/// count is hour % 12, so 0 (midnight or noon) becomes 12 strikes; each strike then waits
	/// timeSignalInterval seconds.
	/// </summary>
	private IEnumerator _PlaySE(int count)
	{
		if (count == 0)
		{
			count = 12;
		}
		for (int i = 0; i < count; i++)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(timeSignalSE, 0.8f, Time.frameCount);
			yield return new WaitForSeconds(timeSignalInterval);
		}
	}

	private void _UpdateClock()
	{
		DateTime dateTime = DateTime.Now;
		int hour = dateTime.Hour;
		int minute = dateTime.Minute;
		int second = dateTime.Second;
		// Half a degree per minute of the day, with integer division dropping the half. For
		// example, 03:30 gives (180 + 30) / 2 = 105, and 15:30 gives 465, one full turn plus 105.
		float hAngle = (hour * 60 + minute) / 2;
		// Six degrees per minute plus a tenth of a degree per second; for example, 12:30:40 gives
		// 180 + 4 = 184.
		float mAngle = minute * 6 + second / 10f;
		// Sampling every fifth frame still sees the 59-to-0 change once; at 15:00, three strikes
		// are played.
		if (beforeMinute == 59 && minute == 0)
		{
			StartCoroutine(_PlaySE(hour % 12));
		}
		beforeMinute = minute;
		Clock[] array = clocks;
		foreach (Clock clock in array)
		{
			_UpdateClock(hAngle, mAngle, clock);
		}
	}

	protected override void Update()
	{
		base.Update();
		// The clock faces are refreshed only on every fifth frame.
		if (Time.frameCount % 5 == 0)
		{
			_UpdateClock();
		}
	}
}
