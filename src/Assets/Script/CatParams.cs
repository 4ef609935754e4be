/*
 * Holds per-cat tuning values: a set of integer parameters named after cat behaviours, and a float
 * sleep-time range. The class has no logic of its own.
 */
using UnityEngine;

public class CatParam : DataClassBase
{
	public int TumbleInWalking;
	public int SleepInWalking;
	public int WaitInWalking;
	public int GladInWalkingTap;
	public int TumbleInWalkingTap;
	public int AngryInWalkingTap;
	public int AngryInTapTumble;
	public int TumbleAfterJump;
	public int AngryAfterTapTumble;
	public int WipeAfterDestroy;
	public int Feed1;
	public int Feed2;
	public int WipeAfterFeed;
	public int AngryInContainDecoparts;
	public int AngryInNouseDecoparts;
	public int SleepInNouseDecoparts;
	public int AngryInSleeping;
	public int ReSleep;
    public int CenterSleepOnWhiteBench;

	/// <summary>
	/// These bound the sleep duration; nothing here checks that the minimum is at most the maximum.
	/// </summary>
	public float MinSleepTime;
	public float MaxSleepTime;
}
