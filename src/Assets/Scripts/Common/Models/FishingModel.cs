/*
 * Records fishing progress: level starting at 1 and exp, the chosen rod key, per-rod state and
 * per-fish records keyed by strings, a broken-state extension record and event counters.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FishingModel
{
	[Serializable]
	public class RodInfo
	{
		public bool isBuy;
		public int count;
		public bool hasTapped;
		public string time = string.Empty;
	}
	
	[Serializable]
	public class BrokenInfo
	{
		public bool hasExtended;
		/// <summary>
		/// Starts as the string "0", not as an empty string.
		/// </summary>
		public string extendStartTime = "0";
	}
	
	[Serializable]
	public class FishRecord
	{
		public int count;
		public float size;
		public int achieve1_state;
		public int achieve2_state;
		public int achieve3_state;
		public bool isNew;
		/// <summary>
		/// The achieve fields are ints; this enum is declared beside them with two values.
		/// </summary>
		public enum AchievementState { NON, COMPLATE }
	}
	
	[Serializable]
	public class Event
	{		
		public float length;
		public int count;
		public int getPresentNum;
		public bool finishTutorialCameraMove;
		public bool finishTutorialTouch;
		/// <summary>
		/// Starts at 1, while every other counter in Event starts at 0.
		/// </summary>
		public int number = 1;
	}

	public int level = 1;
	public int exp;
	public long rareFishLastTime;
	public string useRod = string.Empty;
	public Dictionary<string, RodInfo> rod = new Dictionary<string, RodInfo>();
	public BrokenInfo brokenInfo = new BrokenInfo();
	public Event fishevent = new Event();
	public Dictionary<string, FishRecord> record = new Dictionary<string, FishRecord>();
}
