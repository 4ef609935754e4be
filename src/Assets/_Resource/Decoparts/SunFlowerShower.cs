/*
 * Runs a shower with one pour point per entry, each tracked as a bit of `m_PourPointFlag`.
 * `IsUsable` claims the first free entry within reach and records its bit as `useMask` in a
 * `RoutineParam` with the nozzle point, shower times and surprise percent. `Finish` clears the
 * bits handed back. `StartParticle` and `SlowlyStopParticle` run iTween value tweens from 0 to 1
 * whose update callbacks blend emitter velocity and emission between start and full values, with x
 * mirrored when the ObjectManager's `TurnFlag` is set. `StopParticle` cuts emission at once.
 */
using UnityEngine;

// 向日葵シャワー
public class SunFlowerShower : DecopartsManager
{
	//-----------------------------------------------
	// シリアライズ
    //-----------------------------------------------
	[SerializeField]							private Vector3[]					m_EntryPoints				= default(Vector3[]);		// 入口
	/// <summary>
	/// Pour point i goes with entry i and bit i; `IsAllBusy` sizes its mask from this array's
	/// length.
	/// </summary>
	[SerializeField]							private Vector3[]					m_PourPoints				= default(Vector3[]);		// 水のノズル位置
	[SerializeField]							private ParticleEmitter[]			m_ParticleEmitters			= default(ParticleEmitter[]);// パーティクル
	[SerializeField]							private CharacterState				m_ChangeState				= CharacterState.Decoparts_Shower;	// 変化
	[SerializeField]							private float						m_MinActionTime				= 5f;		// 最小シャワー時間
	[SerializeField]							private float						m_MaxActionTime				= 10f;		// 最大シャワー時間
	[SerializeField]							private int							m_SurprisePercent			= 20;		// 驚く確率
	[SerializeField]							private float 						m_StartbeginTime			= 0.5f;		// チャラ侵入時
	
	//-----------------------------------------------
	// プライベート変数
    //-----------------------------------------------
	private int									m_PourPointFlag;
	private int									m_StartBeginMinEmission		= 1;						// 最小侵入
	private int									m_StartBeginMaxEmission		= 2;						// 最大侵入
	private int									m_MinEmission				= 4;						// 最小
	private int									m_MaxEmission				= 8;						// 最大
	/// <summary>
	/// The default velocities differ only in the sign of x, one per facing.
	/// </summary>
	private Vector3								m_DefaultParticleVel	= new Vector3( 0.7f, -2f, 0);			// 奥
	private Vector3								m_DefaultRevParticleVel	= new Vector3( -0.7f, -2f, 0);			// 手前
	/// <summary>
	/// One target velocity per emitter index, five entries each, so the blend callbacks rely on no
	/// more than five emitters.
	/// </summary>
	private System.Collections.Generic.List<Vector3>				m_ParticleVels			= new System.Collections.Generic.List<Vector3>()
	{
		new Vector3( -0.8f, -2f, 0),
		new Vector3( -0.3f, -2f, 0),
		new Vector3( -0.7f, -2f, 0),
		new Vector3( 0.1f, -2f, 0),
		new Vector3( 0.2f, -2f, 0),
	};

	private System.Collections.Generic.List<Vector3>				m_RevParticleVels			= new System.Collections.Generic.List<Vector3>()
	{
		new Vector3( 0.8f, -2f, 0),
		new Vector3( 0.3f, -2f, 0),
		new Vector3( 0.7f, -2f, 0),
		new Vector3( -0.1f, -2f, 0),
		new Vector3( -0.2f, -2f, 0),
	};
	private ObjectManager 						m_ObjManager;
		
	
	// EntryPointをワールドに整形
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints );
	}


	// どれか１つ使用中である
	public override bool IsBusy()
	{
		return (m_PourPointFlag != 0);
	}


	// すべて使用中
	public override bool IsAllBusy()
	{
		// e.g. 4 pour points give mask 15; bits beyond the pour points are ignored.
		int ENTRANCE_MASK = (1 << m_PourPoints.Length) - 1;
		return ((m_PourPointFlag & ENTRANCE_MASK) == ENTRANCE_MASK);
	}


	// その入り口が使用中か
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ( ((m_PourPointFlag & (1 << entryPointIndex)) != 0) );
	}


	// アニメーション中
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}


	// 初期化
	protected override void Awake()
	{
		base.Awake();
		m_PourPointFlag = 0;

		// Taken from the same object; every particle method reads its `TurnFlag`, so they rely on
		// `Awake` having run.
		m_ObjManager = transform.GetComponent<ObjectManager>();
	}


	// パーティクルスタート
	public void StartParticle()
	{
		for( int i = 0; i < m_ParticleEmitters.Length; i++)
		{
			if(m_ObjManager.TurnFlag)//手前
			{
				m_ParticleEmitters[i].localVelocity = m_DefaultRevParticleVel;
			}else{//奥
				m_ParticleEmitters[i].localVelocity = m_DefaultParticleVel;
			}
			
			// Emission starts low at 1–2 before the tween ramps it up.
			m_ParticleEmitters[i].minEmission = m_StartBeginMinEmission;
			m_ParticleEmitters[i].maxEmission = m_StartBeginMaxEmission;
			m_ParticleEmitters[i].emit = true;
				
			// `ValueTo` calls `_StartParticle` with a value rising from 0 to 1 over
			// `m_StartbeginTime`; the tween is started inside the loop, once per emitter.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, 
								"time", m_StartbeginTime, "onupdate", "_StartParticle"));
		}

	}


	private void _StartParticle( float value )
	{
		for( int i = 0; i < m_ParticleEmitters.Length; i++)
		{
			if(m_ObjManager.TurnFlag)//手前
			{
				// At value 0.5, max emission is `Lerp(2, 8, 0.5)` = 5 and min is `Lerp(1, 4, 0.5)`
				// = 2.5, with velocity halfway to the emitter's target.
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp( m_DefaultRevParticleVel, m_RevParticleVels[i], value);
			}else{//奥
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp( m_DefaultParticleVel, m_ParticleVels[i], value );
			}
			m_ParticleEmitters[i].maxEmission = Mathf.Lerp( m_StartBeginMaxEmission, m_MaxEmission, value );
			m_ParticleEmitters[i].minEmission = Mathf.Lerp( m_StartBeginMinEmission, m_MinEmission, value );
		}
	}


	// パーティクル終了
	public void StopParticle()
	{
		// Stops every emitter at once with no ramp-down.
		foreach( ParticleEmitter pe in m_ParticleEmitters)
			pe.emit = false;
	}
		
	public void SlowlyStopParticle()
	{

		// Ramps back to the start values; `emit` stays on until `StopParticle` runs.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, 
							"time", m_StartbeginTime, "onupdate", "_SlowlyStopParticle"));
	}

	private void _SlowlyStopParticle( float value )
	{
		for( int i = 0; i < m_ParticleEmitters.Length; i++)
		{
			if(m_ObjManager.TurnFlag)//手前
			{
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp(m_RevParticleVels[i], m_DefaultRevParticleVel, value);
			}else{//奥
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp(m_ParticleVels[i], m_DefaultParticleVel, value);
			}
			// At value 1 the emission is back at 2 and 1, the entry levels.
			m_ParticleEmitters[i].maxEmission = Mathf.Lerp( m_MaxEmission, m_StartBeginMaxEmission, value );
			m_ParticleEmitters[i].minEmission = Mathf.Lerp( m_MinEmission, m_StartBeginMinEmission, value );
		}
	}


	// 終了通知
	public void Finish( int useMask )
	{
		// Clears only the given bits, so other showering characters keep their pour points.
		m_PourPointFlag &= ~useMask;
	}


	// 使用可否判定
	protected override Param IsUsable(Character chara)
	{
		// エントリーポイント
		Vector3 basePos = chara.transform.localPosition - transform.localPosition;

		// There is no whole-part busy check; each entry is free while its own bit is clear.
		for( int i = 0; i < m_EntryPoints.Length; i++ )
		{
			Vector3 entryPoint = RevisionTurn( m_EntryPoints[i] );
			
			int checkBit = 1 << i;
			if( (m_PourPointFlag & checkBit ) != 0 ) 
				continue;

			if ((entryPoint - basePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) 
				continue;

			RoutineParam routineParam = new RoutineParam();

			routineParam.entryPoint 		= entryPoint;
			routineParam.pourPoint			= RevisionTurn( m_PourPoints[i] );
			routineParam.useMask			= checkBit;
			routineParam.minActionTime		= m_MinActionTime;
			routineParam.maxActionTime		= m_MaxActionTime;
			routineParam.surprisePercent	= m_SurprisePercent;

			// Claimed once the parameters are built; `Finish` with the same mask releases it.
			m_PourPointFlag |= routineParam.useMask;

			return CreateParam( m_ChangeState, routineParam );

		}

		// Reached when every entry is taken or none is within reach.
		return null;
	}


	// ステートに渡すパラメータ
	public class RoutineParam
	{
		public Vector3	entryPoint;						// 登り始め
		public Vector3	pourPoint;						// 水のノズル位置
		public int		useMask;						// 使用マスク
		public float	minActionTime;					// 最小シャワー時間
		public float	maxActionTime;					// 最大シャワー時間
		public int		surprisePercent;				// 驚く確率
	}
}
