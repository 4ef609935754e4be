/*
 * Toy piano decopart. IsUsable admits characters up to m_MaxEnteringCount when they are near the
 * single entry point, and passes stand and sit play points, the exit, the play-time range and sit
 * timing to the configured state. Finish releases one place and stops the music by fading BGM back
 * to default volume and stopping the inherited bgm sound effect.
 */
using UnityEngine;


public class ToyPiano : DecopartsManager
{

	// 出入り口
	[SerializeField] private Vector3 m_EntryPoint = new Vector3();
	
	// 演奏
	[SerializeField] private Vector3 m_StandPlayPoint = new Vector3();
	[SerializeField] private Vector3 m_SitPlayPoint = new Vector3();
	[SerializeField] private float m_SitTime;
	[SerializeField] private float m_SitStartTiming;
	[SerializeField] private ObjectManager m_ObjectManager;

	// 出口（外）
	[SerializeField] private Vector3 m_ExitPoint = new Vector3();

	[SerializeField] private int m_MaxEnteringCount = 1;

	/// <summary>
	/// Range handed on as minPlayTime and maxPlayTime; the state that reads them chooses the actual
	/// duration.
	/// </summary>
	[SerializeField] private float m_MinPlayTime = 30;
	[SerializeField] private float m_MaxPlayTime = 60;
	
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_ToyPiano;

	private  int m_EnteringCount;

	public class RoutineParam
	{
		public Vector3 entryPoint				;	// エントリー地点
		public Vector3 middlePoint			;	// 立って演奏する地点
		public Vector3 playPoint			;	// 座って演奏する地点
		public Vector3 exitPoint				;	// 出口（外）
		public ObjectManager objectManager;
		
		public float minPlayTime;
		public float maxPlayTime;
		
		public float sitTime;
		public float sitStartTimings;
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
		// Clamped so an extra Finish cannot push the count below zero.
		m_EnteringCount = m_EnteringCount < 1 ? 0 : m_EnteringCount - 1;

		// BGM、SE停止
		SoundManager.GetInstance().FadeToDefaultVolumeBGM( 0.0F, false );
		SoundManager.GetInstance().StopSE( this.bgm );
	}

	protected override void Awake()
	{
		base.Awake();
		
		m_EnteringCount = 0;
	}


	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if ( IsAllBusy() )
		{
			return null;
		}
		
		Vector3 entryOffset = chara.transform.localPosition - transform.localPosition;
		Vector3 entryPoint = RevisionTurn( m_EntryPoint );

			// Always true here because IsAllBusy just returned false; it is a guard, not a loop
			// over places.
			if(m_EnteringCount < m_MaxEnteringCount)
			{
			
			if ( ( entryPoint - entryOffset ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				// 遠すぎる
				return null;
			}
			
			m_EnteringCount++;
			
			RoutineParam ap = new RoutineParam();
			ap.entryPoint				= entryPoint;
			ap.middlePoint				= RevisionTurn( m_StandPlayPoint );
			ap.playPoint				= RevisionTurn( m_SitPlayPoint );
			ap.exitPoint				= RevisionTurn( m_ExitPoint );
			ap.minPlayTime				= m_MinPlayTime;
			ap.maxPlayTime				= m_MaxPlayTime;
			ap.sitTime				= m_SitTime;
			ap.sitStartTimings				= m_SitStartTiming;
			// Passes the inspector-assigned ObjectManager through to the state.
			ap.objectManager = m_ObjectManager;
			return CreateParam( this.changeState, ap );
		}
		
		return null;
	}

	public bool IsAnimating()
	{
		return animation.isPlaying;
	}
	
	/// <summary>
	/// Exposes the same inherited bgm effect that Finish stops, so callers can control that clip.
	/// </summary>
	public SoundManager.SE GetSE()
	{
		return bgm;
	}
}
