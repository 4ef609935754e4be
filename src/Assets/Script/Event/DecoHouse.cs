/*
 * Runs a walk-in decoration house that characters enter, stay in and leave. Every live house is
 * kept in a static list so that a random usable one can be picked. A character near the turned
 * entry point claims one of a limited number of places through IsUsable and receives the house's
 * turned points and timings; each successful claim must later be balanced by one Finish call. The
 * door shows open while any OpenDoor call still lacks a matching CloseDoor, and the windows show
 * lit while anyone is inside. Decoration animations are suppressed while a lock request is
 * outstanding.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DecoHouse : DecopartsManager{

	//プレイヤーが入ってくる座標
	[SerializeField]
	protected Vector3 m_EntryPoint;

	//プレイヤーが戸口で待機するまでの時間
	[SerializeField]
	protected float m_ThresholdPointReachTime = 0.8f;
	
	//プレイヤーが戸口で待機する座標
	[SerializeField]
	protected Vector3 m_ThresholdPoint;
	
	//プレイヤーが留まる座標まで到達する時間
	[SerializeField]
	protected float m_StayPointReachTime = 0.8f;
	
	//プレイヤーが留まる座標
	[SerializeField]
	protected Vector3 m_StayPoint;
	
	//プレイヤーが留まるアニメーションをする時間
	[SerializeField]
	protected float m_StayAnimTime = 0.8f;
	
	//留まるキャラの最大数（プレイヤー以外）
	[SerializeField]
	protected int m_MaxEnteringCount = 2;
	
	//留まる時間の最小数
	[SerializeField]
	protected int m_MinStayCount = 3;
	
	//留まる時間の最大数
	[SerializeField]
	protected int m_MaxStayCount = 5;
	
	[SerializeField]
	protected GameObject m_CloseDoorObject;

	[SerializeField]
	protected GameObject m_OpenDoorObject;

	//点灯する窓
	[SerializeField]
	protected GameObject m_LightUpWindow;

	//消灯する窓
	[SerializeField]
	protected GameObject m_LightDownWindow;


	//留まっている数
	protected int m_EnteringCount;

	/// <summary>
	/// Counts OpenDoor calls not yet matched by CloseDoor; the closed door is only shown again when
	/// this returns to zero, and ResetDoor forces it back to zero.
	/// </summary>
	private int m_OpenDoorRequestCount;
	/// <summary>
	/// Each RequestLockAnimation(true) adds one and each false removes one; animations stay blocked
	/// while the count is above zero, so the calls must be paired.
	/// </summary>
	private int m_LockRequestCount;

	/// <summary>
	/// Time.time of the last granted exit, starting at zero, so the first exit is only granted once
	/// game time passes m_ExitRoomInterval.
	/// </summary>
	private float m_LastExitTime;
	// 部屋から出るインターバル
	[SerializeField]
	protected float m_ExitRoomInterval = 1f;
	
	
	[SerializeField]
	protected CharacterState changeState = CharacterState.Decoparts_DecoHouseRunning;
	
	
	public override Vector3[] GetEntryPoints()
	{
		// The house has a single entry point, passed through RevisionTurn like every point this
		// class hands out.
		return RevisionTurn(new Vector3[]{ m_EntryPoint});
	}

	public override bool IsBusy()
	{
		// Busy with any occupant; with m_MaxEnteringCount 2, one occupant makes IsBusy true while
		// IsAllBusy stays false.
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}
	/// <summary>
	/// The index is ignored because there is only one entry point.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// Snapshot of already-turned house points and timings, handed to the entering character
	/// through CreateParam.
	/// </summary>
	public class RoutineParam{
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;

		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;

		public int minStayCount;
		public int maxStayCount;
	}

	/// <summary>
	/// Releases the place taken by one successful IsUsable call.
	/// </summary>
	public void Finish()
	{
		m_EnteringCount--;
	}

	protected override void Awake ()
	{
		base.Awake ();

		m_EnteringCount = 0;
		
		// Registered here and removed in OnDestroy, so the static list follows the houses'
		// lifetimes.
		decoHouses.Add(this);
	}
	
	
	private void OnDestroy () {
		decoHouses.Remove(this);
	}

	private static List<DecoHouse> decoHouses = new List<DecoHouse>();
	
	public static DecoHouse GetRandomDecoHouse()
	{
		if(decoHouses.Count == 0)
			return null;
		
		// Keeps houses that exist, whose objManager reports fixed and that still have a free
		// place; for example, with three registered houses of which one is not fixed,
		// Random.Range(0, 2) picks between the other two.
		DecoHouse[] decoHouseUsables = decoHouses.Where(house =>
		{
			if(house == null || house.objManager == null)
				return false;
			if(!house.objManager.IsFixed())
				return false;
			if(house.IsAllBusy())
				return false;
			return true;
		}).ToArray();
		
		if(decoHouseUsables.Length <= 0)
			return null;
		
		int i = Random.Range(0, decoHouseUsables.Length);

		return decoHouseUsables[i];
	}

	/// <summary>
	/// Returns null when full or when the character is too far from the entry point; otherwise it
	/// claims a place and builds the parameters. The loop body returns on its first pass, so it is
	/// a single check.
	/// </summary>
	protected override DecopartsManager.Param IsUsable (Character chara)
	{
		if(IsAllBusy()){
			return null;
		}
		
		// 座標が近い？
		Vector3 charaPoint = chara.transform.localPosition - transform.localPosition;

		Vector3 entryPoint = RevisionTurn(m_EntryPoint);
		
		for (int i = 0; i < m_MaxEnteringCount; i++) {
			// Comparing squared lengths with the squared limit avoids a square root.
			if ((entryPoint - charaPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				return null;
			}
			// 決定
			m_EnteringCount ++;
			
			DecoHouse.RoutineParam param = new DecoHouse.RoutineParam();
			
			param.entryPoint = entryPoint;
			param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
			param.stayPoint = RevisionTurn(m_StayPoint);
			param.thresholdPointReachTime = m_ThresholdPointReachTime;
			param.stayPointReachTime = m_StayPointReachTime;
			param.stayAnimTime = m_StayAnimTime;
			param.minStayCount = m_MinStayCount;
			param.maxStayCount = m_MaxStayCount;
			
			return CreateParam (changeState, param);
		}
		return null;
	}

	
	
	public void RequestLockAnimation(bool isLock)
	{
		if(isLock)
			m_LockRequestCount += 1;
		else
			m_LockRequestCount -= 1;
	}

	
	/// <summary>
	/// Shows the open door at once and counts this request.
	/// </summary>
	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);
		
		m_OpenDoorRequestCount++;
    }
	
	public void CloseDoor()
	{
        m_OpenDoorRequestCount--;
		
		// For example, two OpenDoor calls followed by one CloseDoor leave the door open; the
		// window lights are refreshed on every call regardless.
		if(m_OpenDoorRequestCount == 0){
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
		
		ToggleLightUp();
	}
	
	public void ResetDoor()
	{
        m_OpenDoorRequestCount = 0;
        m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
		
		if(m_LightDownWindow != null && m_LightUpWindow != null){
			m_LightUpWindow.SetActive(false);
			m_LightDownWindow.SetActive(true);
		}
	}

	
	public bool CanExitRoom(){
		// Rate limit that records the time only on success; with an interval of 1, calls at 2.0,
		// 2.5 and 3.1 seconds return true, false and true.
		if( Time.time - m_LastExitTime > m_ExitRoomInterval){
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}
	
	public void PlayTapAnimation()
	{
		if(IsAnimating() || IsLockingAnimation())
			return;
		
		if(animation.GetClip("DecopartsTap") != null)
			animation.Play ("DecopartsTap");
		
		// When both clips exist, this second Play stops the first, because Animation.Play by
		// default stops other clips in the same layer.
		if(animation.GetClip("DecopartsTap2") != null)
			animation.Play ("DecopartsTap2");
	}
	
	public virtual void PlayAnimation()
	{
        if(IsAnimating() || IsLockingAnimation())
			return;
		
		// The integer Random.Range excludes its upper bound, so with three clips this plays
		// DecoHouse0 or DecoHouse1.
		int randomClipIndex = Random.Range(0, this.animation.GetClipCount() -1);
		this.animation.Play("DecoHouse" + randomClipIndex);
	}
	
	public virtual void ToggleLightUp()
	{
		// Lights are only toggled when both window objects are assigned.
		if(m_LightDownWindow != null && m_LightUpWindow != null){
			m_LightUpWindow.SetActive(IsBusy());
			m_LightDownWindow.SetActive(!IsBusy());
		}
	}
	
	public bool IsAnimating() {
		return animation.isPlaying;
	}

    private bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }
}
