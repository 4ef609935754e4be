/*
 * Lets a cat either enter the hall, up to m_MaxEnteringCount at once, or sit on a free veranda
 * seat tracked as bits in m_Used. IsUsable takes the first entry point close enough, picks the
 * mode and reserves the place; Finish releases it by useMask, where 0 means the cat was inside.
 * The door is reference-counted: OpenDoor plays only for the first opener and CloseDoor only when
 * the last one closes. CanExitRoom spaces exits by m_ExitRoomInterval.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 神社（お堂に入ってお参りする・縁側に座る）
/// </summary>
public class Shrine : DecopartsManager
{
	public class RoutineParam
	{
		public bool			isEnteringMode;		// true:お堂に入る false:縁側に座る
		public Vector3		entryPoint;			// 以下すべて相対位置
		public Vector3[]	toStayPoints;
		public Vector3		stayPoint;
		public Vector3[]	toExitPoints;
		public Vector3		exitPoint;
		public float		soundLength;
		public Vector3[]	sitThreasholdPoint;
		public Vector3		sitPoint;
		public float		minSitTimeSec;
		public float		maxSitTimeSec;
		public int			useMask;
	}

	[SerializeField] Vector3[]	m_EntryPoints;
	[SerializeField] Vector3[]	m_ToStayPoints;
	[SerializeField] Vector3	m_StayPoint;
	[SerializeField] Vector3[]	m_ToExitPoints;
	[SerializeField] Vector3	m_ExitPoint;
	[SerializeField] Vector3[]	m_SitThreasholdPoints;	// 縁側ごとに一つ
	[SerializeField] Vector3[]	m_SitPoints;			// 縁側
	[SerializeField] int		m_MaxEnteringCount = 2;
	[SerializeField] float		m_EnteringPercent = 0.5f;
	[SerializeField] float		m_SoundLength = 5f;
	[SerializeField] float		m_MinSitTimeSec = 10f;
	[SerializeField] float		m_MaxSitTimeSec = 20f;
	[SerializeField] float		m_ExitRoomInterval = 1f;
	[SerializeField] Animation	m_DoorAnimation;
	[SerializeField] string		m_OpenDoorClip = "ShrineDoorOpen";
	[SerializeField] string		m_CloseDoorClip = "ShrineDoorClose";
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_Shrine;

	int m_Used;				// 縁側
	int m_EnteringCount;	// お堂の中
	int m_OpenDoorCount;
	float m_LastExitTime;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(m_EntryPoints); }
	public override bool IsBusy() { return m_Used != 0 || m_EnteringCount > 0; }
	public override bool IsAllBusy()
	{
		// e.g. 3 sit points give mask 7; fully busy only when every seat bit is set and the hall
		// is full.
		int mask = (1 << m_SitPoints.Length) - 1;
		return (m_Used & mask) == mask && m_EnteringCount >= m_MaxEnteringCount;
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return IsAllBusy(); }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	public IEnumerator OpenDoor()
	{
		// Post-increment: only the call that finds the count at 0 plays the clip; later callers
		// return at once.
		if (m_OpenDoorCount++ > 0)
			yield break;
		m_DoorAnimation.Play(m_OpenDoorClip);
		while (m_DoorAnimation.isPlaying)
			yield return null;
	}

	public IEnumerator CloseDoor()
	{
		// Pre-decrement: the door closes only when the count drops to 0 or below, and resetting to
		// 0 absorbs extra closes.
		if (--m_OpenDoorCount > 0)
			yield break;
		m_OpenDoorCount = 0;
		m_DoorAnimation.Play(m_CloseDoorClip);
		while (m_DoorAnimation.isPlaying)
			yield return null;
	}

	public void ResetDoor()
	{
		// Plays the close clip without waiting and forgets every open count.
		m_OpenDoorCount = 0;
		m_DoorAnimation.Play(m_CloseDoorClip);
	}

	public void RequestLockAnimation(bool isLock)
	{
	}

	public bool IsAnimating()
	{
		return m_DoorAnimation.isPlaying;
	}

	public bool CanExitRoom()
	{
		// Records the time when it answers true, so cats asking within the interval leave one at a
		// time.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	public void ReqPlayBGM()
	{
		PlayBGM();
	}

	public void ReqStopBGM()
	{
		StopBGM();
	}

	/// <summary>
	/// 終了（useMask が 0 ならお堂の中）
	/// </summary>
	public void Finish(int useMask)
	{
		// Each entering cat added one to m_EnteringCount in IsUsable; a sitting cat's mask clears
		// only its own bit.
		if (useMask == 0)
			--m_EnteringCount;
		m_Used &= ~useMask;
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Length; i++) {
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			if ((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPoint;
			// Finds the lowest free seat bit; -1 when every seat is taken.
			int sit = 0;
			while (sit < m_SitPoints.Length && (m_Used & (1 << sit)) != 0) ++sit;
			if (sit == m_SitPoints.Length) sit = -1;
			// Enters when the hall has room and either no seat is free or the roll is below
			// m_EnteringPercent, e.g. 0.5 enters about half the time when both are possible.
			param.isEnteringMode = m_EnteringCount < m_MaxEnteringCount && (sit < 0 || Random.value < m_EnteringPercent);
			if (param.isEnteringMode) {
				++m_EnteringCount;
				param.toStayPoints	= RevisionTurn(m_ToStayPoints);
				param.stayPoint		= RevisionTurn(m_StayPoint);
				param.toExitPoints	= RevisionTurn(m_ToExitPoints);
				param.exitPoint		= RevisionTurn(m_ExitPoint);
				param.soundLength	= m_SoundLength;
			} else if (sit >= 0) {
				param.useMask		= 1 << sit;
				m_Used |= param.useMask;
				// The seat's threshold is turned as a one-element array, matching the array type
				// of sitThreasholdPoint.
				param.sitThreasholdPoint = RevisionTurn(new Vector3[] { m_SitThreasholdPoints[sit] });
				param.sitPoint		= RevisionTurn(m_SitPoints[sit]);
				param.minSitTimeSec	= m_MinSitTimeSec;
				param.maxSitTimeSec	= m_MaxSitTimeSec;
			} else {
				// Hall full and no seat free: returns null at once without trying the remaining
				// entry points.
				return null;
			}
			return CreateParam(changeState, param);
		}
		return null;
	}
}
