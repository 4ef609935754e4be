/*
 * Tree house decopart with several rooms, each tracked as one bit of a mask. IsUsable gives a
 * character the lowest free room's stay point and bit; Finish(useFlag) clears that bit and
 * decrements the entrant count. Each instance joins a static list in Awake and leaves it in
 * OnDestroy, and GetRandomDecoHouse samples that list. Door and animation locks are counted, so
 * OpenDoor/CloseDoor and RequestLockAnimation(true/false) calls must come in pairs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TreeHouse : DecopartsManager
{

	// 出入り口
	/// <summary>
	/// エントリー地点
	/// </summary>
	[SerializeField] private Vector3 m_EntryPoint = new Vector3();
	
	// 動作部
	/// <summary>
	/// 扉を開ける直前までの地点
	/// </summary>
	[SerializeField] private Vector3 m_ThresholdPoint = new Vector3();
	[SerializeField] private float m_ThresholdPointReachTime = 0.8f;

	/// <summary>
	/// 止まり始める地点
	/// </summary>
	[SerializeField] private Vector3[] m_StayPoints;
	[SerializeField] private float m_StayPointReachTime = 0.8f;
	[SerializeField] private float m_StayAnimTime = 0.8f;

	/// <summary>
	/// 降りる先の部屋
	/// </summary>
	[SerializeField] private Vector3 m_LandingPoint = new Vector3();
	/// <summary>
	/// 二階到達からの移動用オフセット
	/// </summary>
	[SerializeField] private Vector3 m_MiddlePoint = new Vector3();
	/// <summary>
	/// 階段
	/// </summary>
	[SerializeField] private Vector3[] m_Stairs;

	// 閉じている入り口のオブジェクト
	[SerializeField] private GameObject m_CloseDoorObject;
	// 開いている入り口のオブジェクト
	[SerializeField] private GameObject m_OpenDoorObject;

	/// <summary>
	/// OpenDoor calls not yet matched by CloseDoor. The door is drawn closed only when this returns
	/// to zero.
	/// </summary>
	private int m_OpenDoorRequestCount;

	/// <summary>
	/// 部屋に入った数。衝突などでオブジェクトが壊れた場合、リセットされていない。
	/// </summary>
	private int m_EnteringCount;

	/// <summary>
	/// 最大部屋数
	/// </summary>
	[SerializeField] private int m_MaxEnteringCount = 2;

	/// <summary>
	/// 最小で止まるタップ回数
	/// </summary>
	[SerializeField] private int m_MinStayCount = 3;

	/// <summary>
	/// 最大で止まるタップ回数
	/// </summary>
	[SerializeField] private int m_MaxStayCount = 4;

	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_TreeHouse;

	private int m_LockRequestCount;
	private float m_LastExitTime;

	/// <summary>
	/// 使用可能かどうかを表す
	/// </summary>
	private int used = 0;

	/// <summary>
	/// Minimum seconds between two true results of CanExitRoom.
	/// </summary>
	[SerializeField] private float m_ExitRoomInterval = 1.0f;


	/// <summary>
	/// TreeHouseのパラメータ
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint			;	// エントリー地点
		public Vector3 thresholdPoint		;	// 扉を開ける直前までの地点
		public Vector3 stayPoint			;	// 滑り始める地点
		public float thresholdPointReachTime	;	// 扉を開ける直前地点までにかける時間
		public float stayPointReachTime			;	// 前半滑り終了部分までにかける時間
		public float stayAnimTime				;
		public int useFlag;
		public int minStayCount;
		public int maxStayCount;
	}
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( new Vector3[]{m_EntryPoint} );
	}

	public override bool IsBusy()
	{
		return 0 < this.m_EnteringCount;
	}

	/// <summary>
	/// 出入口が全てビジー状態か
	/// </summary>
	public override bool IsAllBusy()
	{
		return this.m_MaxEnteringCount <= this.m_EnteringCount;
	}
	
	public override bool IsBusyByEntryPoint(int i)
	{
		return this.IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return this.IsAllBusy();
	}

	/// <summary>
	/// Expects the bit handed out in RoutineParam.useFlag; a different bit would free the wrong
	/// room.
	/// </summary>
	public void Finish( int useFlag )
	{
		this.m_EnteringCount--;
		this.used &= ~useFlag;
	}

	protected override void Awake()
	{
		base.Awake();
		
		this.used = 0;
		this.m_EnteringCount = 0;
		
		decoHouses.Add( this );
	}
	
	
	/// <summary>
	/// 階段の三次元上での座標を計算して返す
	/// </summary>
	/// <returns>階段の三次元上での座標</returns>
	public Vector3[] getStairsPos()
	{
		Vector3[] poss = new Vector3[m_Stairs.Length];
		for( int i = 0; i < poss.Length; i++ )
		{
			poss[i] =  TransformPoint(m_Stairs[i]);
		}
		return poss;
	}
	
	/// <summary>
	/// 移動終了位置を三次元上で計算して返す
	/// </summary>
	/// <returns>移動終了位置のワールド座標</returns>
	public Vector3 getLandingPosition()
	{
		return TransformPoint(m_LandingPoint);
	}
	
	/// <summary>
	/// 移動中間位置を三次元上で計算して返す
	/// </summary>
	/// <returns>移動中間位置のワールド座標</returns>
	public Vector3 getMiddlePosition()
	{
		return TransformPoint(m_MiddlePoint);
	}

	private void OnDestroy()
	{
		decoHouses.Remove( this );
	}

	static List<TreeHouse> decoHouses = new List<TreeHouse>();

	/// <summary>
	/// デコハウスをランダムで取得
	/// ただし、attach直後は使わないこと
	/// </summary>
	public static TreeHouse GetRandomDecoHouse()
	{
		if( decoHouses.Count == 0 )
		{
			return null;
		}
		
		// Drops destroyed entries, houses without an object manager, houses whose objManager is
		// not fixed, and full houses, then picks one uniformly.
		TreeHouse[] candidates = decoHouses.Where(
			( TreeHouse house ) => {
				if( house == null || house.objManager == null )
				{
					return false;
				}
				
				if( !house.objManager.IsFixed() )
				{
					return false;
				}
				
				return !house.IsAllBusy();
			}
		).ToArray();
		
		if ( candidates.Length <= 0 )
		{
			// 空きがない
			return null;
		}
		
		return candidates[UnityEngine.Random.Range( 0, candidates.Length )];
	}

	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if ( this.IsAllBusy() )
		{
			return null;
		}

		Vector3 entryOffset = chara.transform.localPosition - this.transform.localPosition;
		Vector3 entryPoint = RevisionTurn( this.m_EntryPoint );
		// Rooms are bits of used. With two rooms, the first entrant gets bit 1 and
		// m_StayPoints[0], and the second gets bit 2 and m_StayPoints[1]. After Finish(1), used is
		// 2, so the next entrant gets room 0 again. m_StayPoints needs at least m_MaxEnteringCount
		// elements.
		for ( int i = 0; i < this.m_MaxEnteringCount; i++ )
		{
			int useFlag = 1 << i;
			if ((useFlag & this.used) != 0)
			{
				continue;
			}
			
			// The entry point is the same for every room, so a failed distance check ends the
			// search.
			if ( ( entryPoint - entryOffset ).sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR )
			{
				// 遠すぎる
				return null;
			}
			
			this.used |= useFlag;
			this.m_EnteringCount++;
			
			RoutineParam ap = new RoutineParam();
			ap.entryPoint				= entryPoint;
			ap.thresholdPoint			= RevisionTurn( this.m_ThresholdPoint );
			ap.stayPoint				= RevisionTurn( this.m_StayPoints[i] );
			ap.thresholdPointReachTime	= m_ThresholdPointReachTime;
			ap.stayPointReachTime		= m_StayPointReachTime;
			ap.stayAnimTime				= m_StayAnimTime;
			ap.useFlag = useFlag;
			ap.minStayCount				= this.m_MinStayCount;
			ap.maxStayCount				= this.m_MaxStayCount;
			return CreateParam( this.changeState, ap );
		}
		
		return null;
	}

	/// <summary>
	/// アニメーション再生をロックする
	/// </summary>
	public void RequestLockAnimation( bool isLock )
	{
		if ( isLock )
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive( false );		
		m_OpenDoorObject.SetActive( true );

		m_OpenDoorRequestCount++;
	}

	public void CloseDoor()
	{
		m_OpenDoorRequestCount--;
		// Closes only when the last open request is withdrawn: after two OpenDoor calls, the first
		// CloseDoor leaves it open.
		if( m_OpenDoorRequestCount == 0 )
		{
			m_CloseDoorObject.SetActive( true );		
			m_OpenDoorObject.SetActive( false );		
		}

	}

	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive( true );		
		m_OpenDoorObject.SetActive( false );		
	}

	/// <summary>
	/// 部屋から出ても良いかどうか
	/// </summary>
	public bool CanExitRoom()
	{
		// Shared by all occupants. With an interval of 1.0 and the last exit at 5.0, a call at 5.5
		// returns false and one at 6.2 returns true, moving the mark to 6.2.
		if ( Time.time - m_LastExitTime > m_ExitRoomInterval )
		{
			m_LastExitTime = Time.time;
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// タップされた時のアニメーションを取得して再生する
	/// </summary>
	public void PlayTapAnimation()
	{
		if( IsAnimating() == false && IsLockingAnimation() == false )
		{
			if( animation.GetClip( "DecopartsTap" ) != null )
			{
				animation.Play( "DecopartsTap" );
			}
			// Animation.Play by default stops other clips on the same layer, so when both tap
			// clips exist, the second is the one left playing.
			if( animation.GetClip( "DecopartsTap2" ) != null )
			{
				animation.Play( "DecopartsTap2" );
			}
		}
	}
	
	/// <summary>
	/// アニメーションを再生する
	/// </summary>
	public void PlayAnimation()
	{
		if( IsAnimating() == false && IsLockingAnimation() == false)
		{
			// Unity's integer Random.Range excludes the upper bound. With three clips the index is
			// 0 or 1, giving DecoTreeHouse0 or DecoTreeHouse1.
			int rval = UnityEngine.Random.Range( 0, animation.GetClipCount() - 1);
			animation.Play( "DecoTreeHouse" + rval);
		}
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
