/*
 * Shows the local time on one or more clock faces and chimes on the hour, with no character
 * interaction. Every fifth frame, Update reads DateTime.Now and sets each hand's local rotation
 * from the hour and minute. When the minute rolls from 59 to 0, it starts a coroutine that plays
 * timeSignalSE once per hour, twelve times at noon and midnight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClockTower : DecopartsManager
{
	[Serializable]
	private class Clock
	{
		public exSprite minuteHand;

		public exSprite hourHand;
	}

	[SerializeField]
	private SoundManager.SE timeSignalSE;

	[SerializeField]
	private float timeSignalInterval;

	[SerializeField]
	private Clock[] clocks;

	private Quaternion eyeRotateLeft;

	private Quaternion eyeRotateRight;

	/// <summary>
	/// Starts at -1 so the first sample never chimes.
	/// </summary>
	private int beforeMinute = -1;

	private void Start()
	{
		eyeRotateLeft = Quaternion.Euler(30f, 0f, 0f) * Quaternion.Euler(0f, -45f, 0f);
		eyeRotateRight = Quaternion.Euler(30f, 0f, 0f) * Quaternion.Euler(0f, 45f, 0f);
	}

	private Quaternion _CalculateHandRotate(float angle, bool left)
	{
		return (left ? eyeRotateLeft : eyeRotateRight) * Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1f));
	}

	private void _UpdateClock(float hAngle, float mAngle, Clock clock)
	{
		bool flag = clock.hourHand.transform.parent.localPosition.x < 0f;
		clock.hourHand.transform.localPosition = Vector3.zero;
		clock.hourHand.transform.localRotation = _CalculateHandRotate(0f - hAngle, flag);
		clock.minuteHand.transform.localPosition = Vector3.zero;
		clock.minuteHand.transform.localRotation = _CalculateHandRotate(0f - mAngle, flag);
	}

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
		// 15:30 gives (900 + 30) / 2 = 465 degrees; integer division drops any half degree.
		float hAngle = (hour * 60 + minute) / 2;
		// Six degrees per minute plus 0.1 degree per second.
		float mAngle = minute * 6 + second / 10f;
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
		if (Time.frameCount % 5 == 0)
		{
			_UpdateClock();
		}
	}
}
