/*
 * Turret decopart that one character at a time enters to drum. The character receives entry, drum
 * and exit points plus a drum time range for the configured state. SummonVisitor gathers nearby
 * free cats around the turret, each at a distinct offset from a fixed ring, and sets Playing.
 * Finish removes this map id's sound effects, restarts the game BGM if none is playing, clears
 * Playing and releases the place.
 */
using UnityEngine;


public class Turret : DecopartsManager
{

	// 出入り口
	[SerializeField] private Vector3 m_EntryPoint = new Vector3();
	
	// ドラム地点
	[SerializeField] private Vector3 m_DrumPoint = new Vector3();
	[SerializeField] private float m_ThresholdPointReachTime = 0.05f;
	[SerializeField] private float m_DrumTimeMax = 10;
	[SerializeField] private float m_DrumTimeMin = 5;

	// 出口（外）
	[SerializeField] private Vector3 m_ExitPoint = new Vector3();

	[SerializeField] private int m_MaxEnteringCount = 1;
	
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Turret;

	private  int m_EnteringCount;
	private int m_LockRequestCount;
	private float m_LastExitTime;

	public class RoutineParam
	{
		public Vector3 entryPoint			;	// エントリー地点
		public Vector3 drumPoint			;	// ドラム地点
		public Vector3 stayPoint			;	// 止まる場所
		public Vector3 exitPoint			;	// 出口（外）
		
		public float thresholdPointReachTime;
		public float drumTimeMax;
		public float drumTimeMin;
		public float stayPointReachTime			;	// 前半滑り終了部分までにかける時間
		public float stayAnimTime				;
	}

	public class VisitorParam
	{
		public Turret turret;
		public Vector3 offset;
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
		foreach( AudioSource audioSource in SoundManager.GetInstance().GetComponentsInChildren<AudioSource>() )
		{
			// This turret's sound effect objects are found by name using the ObjectManager's
			// m_MapId, then destroyed together with their GameObject.
			if( audioSource.name == "SE(Clone)_" + this.GetComponent<ObjectManager>().m_MapId )
			{
				Destroy( audioSource.gameObject );
			}
		}
		SoundManager.GetInstance().StopSE( this.GetComponent<ObjectManager>().m_MapId );
		// Fades BGM_Game_DL in over one second, only when the sound manager reports no current
		// BGM.
		if( SoundManager.GetInstance().getCurrentBGM() == null )
		{
			SoundManager.GetInstance().FadeinBGM( 1.0f, BGMClips.BGM_Game_DL, null );
		}
		LeaveVisitor();
		m_EnteringCount--;
	}

	protected override void Awake()
	{
		base.Awake();
		
		m_EnteringCount = 0;
	}

	public bool Playing
	{
		get;
		private set;
	}

	public void SummonVisitor( Character player )
	{
		Playing = true;

		// Twelve offsets tracing a diamond-shaped ring, from (0,0) out to (±6,3) and up to (0,6).
		Vector3 [] visitorOPs = new []{
		new Vector3(0, 0),
		new Vector3(2, 1),
		new Vector3(4, 2),
		new Vector3(6, 3),
		new Vector3(4, 4),
		new Vector3(2, 5),
		new Vector3(0, 6),
		new Vector3(-2, 5),
		new Vector3(-4, 4),
		new Vector3(-6, 3),
		new Vector3(-4, 2),
		new Vector3(-2, 1),
		};

		int[] reorderIndex = new int[visitorOPs.Length];
		// Requests as many free cats near the turret as there are offsets, excluding the player;
		// the loop below places only the cats actually returned.
		Character[] visitors = CatController.GetNearFreeCat( base.transform.localPosition, reorderIndex.Length, new Character[]{player}, false);	// 引数にplayerを追加して除外。
		for( int i = 0; i < reorderIndex.Length; i++ )
		{
			reorderIndex[i] = i;
		}
		// Shuffling an index list instead of the offsets gives each visitor a random offset with
		// no repeats.
		ArrayUtility_.Shuffle(reorderIndex);

		for (int i = 0; i < visitors.Length; i++)
		{
			VisitorParam ap = new VisitorParam();
			ap.turret = this;
			ap.offset = visitorOPs[reorderIndex[i]];

			visitors[i].ChangeState(CharacterState.Decoparts_TurretVisitor, ap, false);
		}
	}

	public void LeaveVisitor()
	{
		Playing = false;
	}

	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if ( IsAllBusy() )
		{
			return null;
		}
		
		Vector3 entryOffset = chara.transform.localPosition - transform.localPosition;
		Vector3 entryPoint = RevisionTurn( m_EntryPoint );

			// There is a single entry point, so this only guards against a cap of zero.
			if ( 0 < m_MaxEnteringCount )
			{
				if ( ( entryPoint - entryOffset ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
				{
					// 遠すぎる
					return null;
				}
				
				m_EnteringCount++;
				
				RoutineParam ap = new RoutineParam();
				ap.entryPoint				= entryPoint;
				ap.drumPoint				= RevisionTurn( m_DrumPoint );
				ap.exitPoint				= RevisionTurn( m_ExitPoint );
				ap.thresholdPointReachTime	= m_ThresholdPointReachTime;
				ap.drumTimeMax				= m_DrumTimeMax;
				ap.drumTimeMin				= m_DrumTimeMin;
				return CreateParam( changeState, ap );
			}
		
		return null;
	}

	public bool IsAnimating()
	{
		return animation.isPlaying;
	}
}
