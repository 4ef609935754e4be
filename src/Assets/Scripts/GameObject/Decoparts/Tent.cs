/*
 * Lets characters use a tent decopart, up to m_MaxEnteringCount at a time. IsUsable checks
 * capacity and distance, counts the character in, and packs the tent's route points and timings
 * into a RoutineParam for the configured state; Finish counts the character back out. The door is
 * only visual: two GameObjects are swapped active. Every busy query is derived from
 * m_EnteringCount, so each successful IsUsable must be matched by exactly one Finish or the tent
 * stays full.
 */
using UnityEngine;


/// <summary>
/// テント
/// </summary>
public class Tent : DecopartsManager
{
	// 出入り口
	/// <summary>
	/// エントリー地点
	/// </summary>
	[SerializeField]
	private Vector3 m_EntryPoint = new Vector3();
	
	// 動作部
	/// <summary>
	/// 扉を開ける直前までの地点
	/// </summary>
	[SerializeField]
	private Vector3 m_ThresholdPoint = new Vector3();
	[SerializeField]
	private float m_ThresholdPointReachTime = 0.05f;

	/// <summary>
	/// 滑り始める地点
	/// </summary>
	[SerializeField]
	private Vector3 m_SlidingEndPoint = new Vector3();

	[SerializeField] private Vector3 m_StayPoint = new Vector3();

	/// <summary>
	/// 前半滑りインテントから後半滑りスタートまで（テントの出入口）
	/// </summary>
	[SerializeField]
	private Vector3 m_TentExitPoint = new Vector3();

	[SerializeField]
	private Vector3 m_CrouchPoint = new Vector3();
	[SerializeField]
	private float m_CrouchTime = 0.05f;
	[SerializeField]
	private float m_CrouchWaitTime = 0.05f;

	/// <summary>
	/// 出口（外）
	/// </summary>
	[SerializeField]
	private Vector3 m_ExitPoint = new Vector3();

	[SerializeField] private float m_StayAnimTime = 2;

	[SerializeField] private int m_MaxEnteringCount = 1;

	[SerializeField]
	private GameObject m_CloseDoorObject;		// 閉じているドアのオブジェクト

	[SerializeField]
	private GameObject m_OpenDoorObject;		// 開けているドアのオブジェクト
	
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Tent;

	/// <summary>
	/// Characters currently using the tent. Only IsUsable raises it and only Finish lowers it;
	/// Finish decrements without a floor.
	/// </summary>
	private  int m_EnteringCount;

	/// <summary>
	/// Route handed to the character's state. Points are already RevisionTurn-adjusted, and timings
	/// are copied as set in the inspector.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint				;	// エントリー地点
		public Vector3 thresholdPoint			;	// 扉を開ける直前までの地点
		public Vector3 slidingEndPoint			;	// 滑り始める地点
		public Vector3 stayPoint				;	// 前半部滑り終了部分
		public Vector3 tentExitPoint			;	// 前半滑りインテントから後半滑りスタートまで（テントの出入口）
		public Vector3 exitPoint				;	// 出口（外）
		public Vector3 crouchPoint				;	// 出口（内側）
		public float thresholdPointReachTime	;	// 扉を開ける直前地点までにかける時間
		public float stayPointReachTime			;	// 前半滑り終了部分までにかける時間
		public float stayAnimTime;
		public float crouchTime					;
		public float crouchWaitTime				;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( new Vector3[]{m_EntryPoint} );
	}

	public override bool IsBusy()
	{
		return 0 < m_EnteringCount;
	}

	/// <summary>
	/// 出入口が全てビジー状態か
	/// </summary>
	public override bool IsAllBusy()
	{
		// With the default cap of 1, a single entrant makes the tent full.
		return m_MaxEnteringCount <= m_EnteringCount;
	}
	
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		m_EnteringCount--;
	}

	protected override void Awake()
	{
		base.Awake();
		
		m_EnteringCount = 0;
	}


	/// <summary>
	/// Returns null when the tent is full, or when the character's offset from the tent is farther
	/// from the turned entry point than ENTRY_DISTANCE_LIMIT_SQR (compared squared). Otherwise it
	/// reserves a place before returning, so the caller owes a later Finish.
	/// </summary>
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if ( IsAllBusy() )
		{
			return null;
		}
		
		Vector3 entryOffset = chara.transform.localPosition - transform.localPosition;
		Vector3 entryPoint = RevisionTurn( m_EntryPoint );
		// Every pass tests the same single entry point, so the first pass either rejects or
		// returns.
		for ( int i = 0; i < m_MaxEnteringCount; i++ )
		{
			if ( ( entryPoint - entryOffset ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				// 遠すぎる
				return null;
			}
			
			m_EnteringCount++;
			
			RoutineParam ap = new RoutineParam();
			ap.entryPoint				= entryPoint;
			ap.thresholdPoint			= RevisionTurn( m_ThresholdPoint );
			ap.slidingEndPoint			= RevisionTurn( m_SlidingEndPoint );
			ap.stayPoint				= RevisionTurn( m_StayPoint );
			ap.exitPoint				= RevisionTurn( m_ExitPoint );
			ap.tentExitPoint			= RevisionTurn( m_TentExitPoint );
			ap.crouchPoint				= RevisionTurn( m_CrouchPoint );
			ap.thresholdPointReachTime	= m_ThresholdPointReachTime;
			ap.stayAnimTime				= m_StayAnimTime;
			ap.crouchTime				= m_CrouchTime;
			ap.crouchWaitTime			= m_CrouchWaitTime;
			return CreateParam( changeState, ap );
		}
		
		return null;
	}
	

	public void OpenDoor()
	{
		// Exactly one of the two door objects is active at a time.
		m_CloseDoorObject.SetActive(false);		
		m_OpenDoorObject.SetActive(true);		

	}

	public void CloseDoor()
	{
		m_CloseDoorObject.SetActive(true);		
		m_OpenDoorObject.SetActive(false);		

	}

	/// <summary>
	/// Leaves the door in the open pose, the same objects OpenDoor sets.
	/// </summary>
	public void ResetDoor()
	{
		m_CloseDoorObject.SetActive(false);		
		m_OpenDoorObject.SetActive(true);		
	}

	public bool IsAnimating()
	{
		return animation.isPlaying;
	}
}
