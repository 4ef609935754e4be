/*
 * Lets characters enter a house decoration and tracks its occupancy, door and animations. Up to
 * m_MaxEnteringCount characters share one entry point. Each one gets a slot bit in used and the
 * stay point at that slot's index, and m_EnteringCount counts the occupants. IsUsable claims a
 * slot and Finish releases it. A static list of live instances lets GetRandomDecoHouse pick a
 * fixed house that is not full. Door objects are swapped by an open-request count, and animations
 * are skipped while locked or already playing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// イースター・エッグハウス用コンポーネント
/// </summary>
public class EasterEggHouse : DecopartsManager {
	//--------------------------------------------------
	//	クラス
	//--------------------------------------------------
	//	ルートパラメータ
	public class RoutineParam
	{
		public Vector3			entryPoint;			//	開始位置
		public Vector3			thresholdPoint;		//	しきい値
		public Vector3			stayPoint;			//	留まる場所
		public float			thresholdPointReachTime;	// しきい値に到着するまでの時間
		public float			stayPointReachTime;			// 留まる場所に到着するまでの時間
		public float			stayAnimTime;		//	のぞき込む時間
		public float			jumpSpeed;		// ジャンプ時の加速
		public float			jumpHeight;		// ジャンプ時の高さ
		public int				useFlag;	//	使用フラグ
		public int				minStayCount;		// 滞在数(最小)
		public int				maxStayCount;		// 滞在数(最大)
	};



	[SerializeField]
	private Vector3		m_EntryPoint;
	[SerializeField]
	private Vector3		m_ThresholdPoint;
	[SerializeField]
	private float		m_ThresholdPointReachTime = 0.8f;
	[SerializeField]
	private Vector3		m_LandingPoint;
	[SerializeField]
	private Vector3		m_JumpPoint;
	[SerializeField]
	private Vector3[]	m_StayPoints;		//	留まる場所
	[SerializeField]
	private float		m_StayPointReachTime = 0.8f;
	[SerializeField]
	private float		m_StayAnimTime = 0.8f;
	[SerializeField]
	private float		m_JumpSpeed = 0.8f;
	[SerializeField]
	private float		m_JumpHeight = 0.8f;
	[SerializeField]
	private int			m_MaxEnteringCount = 2;		// 滞在最大数
	[SerializeField]
	private int			m_MinStayCount = 3;
	[SerializeField]
	private int			m_MaxStayCount = 4;
	[SerializeField]
	private Vector3[]	m_Stairs;
	[SerializeField]
	private CharacterState	changeState = CharacterState.Decoparts_EasterEggHouse;

	[SerializeField]
	private GameObject			m_CloseDoorObject;
	/// <summary>
	/// Counts OpenDoor calls not yet matched by CloseDoor.
	/// </summary>
	private int					m_OpenDoorRequestCount;
	[SerializeField]
	private GameObject			m_OpenDoorObject;

	private int m_EnteringCount;
	/// <summary>
	/// The animation counts as locked while this is above 0.
	/// </summary>
	private int m_LockRequestCount;

	[SerializeField]
	private float m_ExitRoomInterval = 1.0f;
	/// <summary>
	/// Starts at 0, so the first exit can happen only once game time exceeds m_ExitRoomInterval.
	/// </summary>
	private float m_LastExitTime;

	/// <summary>
	/// Bit i is set while slot i, and so m_StayPoints[i], is occupied.
	/// </summary>
	private int used;



	/// <summary>
	/// 開始位置を取得
	/// </summary>
	/// <returns>開始位置群</returns>
	public override Vector3[] GetEntryPoints()
	{
		// Only one entry point exists, returned turned in a one-element array.
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	/// <summary>
	/// 混雑確認
	/// </summary>
	/// <returns>true:混雑中</returns>
	public override bool IsBusy()
	{
		return (m_EnteringCount > 0);
	}

	/// <summary>
	/// 全力確認
	/// </summary>
	/// <returns>true:全力</returns>
	public override bool IsAllBusy()
	{
		// Fullness is count-based, not read from the bits in used.
		return (m_EnteringCount >= m_MaxEnteringCount);
	}

	/// <summary>
	/// 個別に混雑しているかどうか
	/// </summary>
	/// <param name="i">setting.EntryPointsのIndex</param>
	/// <returns>true:対象が混雑中</returns>
	public override bool IsBusyByEntryPoint(int i)
	{
		// The index is ignored, because all slots share the entry point.
		return IsAllBusy();
	}
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public void Finish(int useFlag)
	{
		// The count and the bits stay in step only if each Finish matches one successful IsUsable.
		--m_EnteringCount;
		used &= ~useFlag;
	}

	protected override void Awake()
	{
		base.Awake();

		used = 0;
		m_EnteringCount = 0;

		// Removed again in OnDestroy.
		decoHouses.Add(this);
	}

	public Vector3[] getStairsPos()
	{
		var ret = new Vector3[m_Stairs.Length];
		for (int i = 0; i < ret.Length; i++) {
			ret[i] = TransformPoint(m_Stairs[i]);
		}
		return ret;
	}

	public Vector3 getLandingPosition()
	{
		return TransformPoint(m_LandingPoint);
	}

	public Vector3 getJumpPosition()
	{
		return TransformPoint(m_JumpPoint);
	}

	/// <summary>
	/// Shared by every instance.
	/// </summary>
	private static List<EasterEggHouse> decoHouses = new List<EasterEggHouse>();
	/// <summary>
	/// Destroyで配列から消去
	/// </summary>
	void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	public static EasterEggHouse GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0) {
			return null;
		}
		// Keeps houses that exist, have an objManager reporting IsFixed, and still have a free
		// slot.
		var decoHouseArray =
			(
				from house in decoHouses
				where house != null && house.objManager != null && house.objManager.IsFixed()
				where !house.IsAllBusy()
				select house
			)
			.ToArray();

		if (decoHouseArray.Length > 0) {
			// The integer Random.Range excludes the upper bound, so any index of the array can be
			// picked.
			return decoHouseArray[Random.Range(0, decoHouseArray.Length)];
		} else {
			return null;
		}
	}

	protected override DecopartsManager.Param IsUsable(Character chara) {
		//	利用できるかで分ける
		if (IsAllBusy()) {
			return null;
		}
		Vector3 toObject = chara.transform.localPosition - this.transform.localPosition;
		Vector3	entryPoint = RevisionTurn( m_EntryPoint);
		// m_StayPoints needs at least m_MaxEnteringCount elements.
		for( int i = 0; i < m_MaxEnteringCount; i++) {
			int useFlag = 1 << i;
			if ((useFlag & used) != 0) {
				continue;
			}
			// Every slot shares the entry point, so when it is too far no other slot can match,
			// and the method returns.
			if ((entryPoint - toObject).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				return null;
			}
			// The bit and the count are updated together and undone together in Finish.
			used |= useFlag;
			m_EnteringCount++;

			var param = new RoutineParam();
			param.entryPoint = entryPoint;
			param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
			param.stayPoint = RevisionTurn(m_StayPoints[i]);
			param.thresholdPointReachTime = m_ThresholdPointReachTime;
			param.stayPointReachTime = m_StayPointReachTime;
			param.stayAnimTime = m_StayAnimTime;
			param.jumpSpeed = m_JumpSpeed;
			param.jumpHeight = m_JumpHeight;
			param.useFlag = useFlag;
			param.minStayCount = m_MinStayCount;
			param.maxStayCount = m_MaxStayCount;
			return CreateParam( changeState, param);
		}
		return null;
	}

	public void RequestLockAnimation(bool isLock)
	{
		if (isLock) {
			m_LockRequestCount++;
		} else {
			m_LockRequestCount--;
		}
	}

	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);
		++m_OpenDoorRequestCount;
	}

	public void CloseDoor()
	{
		--m_OpenDoorRequestCount;
		// The closed door returns only when the count is back to exactly 0. ResetDoor forces it
		// there.
		if (m_OpenDoorRequestCount == 0) {
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
	}

	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
	}

	public bool CanExitRoom()
	{
		// Returns true at most once per interval and records that time. With an interval of 1.0,
		// calls at 5.0, 5.6 and 6.1 give true, false and true.
		if (Time.time - m_LastExitTime <= m_ExitRoomInterval) {
			return false;
		} else {
			m_LastExitTime = Time.time;
			return true;
		}
	}

	public void PlayTapAnimation()
	{
		if (IsAnimating()) {
			return;
		}
		if (IsLockingAnimation()) {
			return;
		}
		// Play in its default mode stops other clips in the same layer, so when both clips exist,
		// DecopartsTap2 is the one left playing.
		if (animation.GetClip("DecopartsTap") != null) {
			animation.Play("DecopartsTap");
		}
		if (animation.GetClip("DecopartsTap2") != null) {
			animation.Play("DecopartsTap2");
		}
	}

	public void PlayAnimation()
	{
		if (IsAnimating()) {
			return;
		}
		if (IsLockingAnimation()) {
			return;
		}
		// The integer Random.Range excludes its upper bound. With 4 clips, index is 0 to 2,
		// playing DecoTreeHouse0 to DecoTreeHouse2.
		int index = Random.Range(0, animation.GetClipCount() - 1);
		animation.Play("DecoTreeHouse" + index);
	}

	public bool IsAnimating()
	{
		return animation.isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
