/*
 * Serves one character at a time through the single `m_IsUsing` flag, so every busy query returns
 * the same answer. `IsUsable` picks the first entry point within reach. It packs that entry, the
 * first step and sit points and the look-around and sit settings into a `RoutineParam`, then marks
 * the ladder used. `Finish` clears the flag.
 */
using UnityEngine;

// お梯子
public class StepLadder : DecopartsManager
{
	//-----------------------------------------------
	// SerializeField
    //-----------------------------------------------

	[SerializeField]						private Vector3[]				m_EntryPoints;							// 入り口
	[SerializeField]						private Vector3[]				m_StepPoints;							// 登るはしご
	[SerializeField]						private Vector3[]				m_SitPoints;							// 座る場所
	[SerializeField]						private float 					m_LookAroundMinTime		= 1.5f;			// 見まわし秒数
	[SerializeField]						private float					m_LookAroundMaxTime		= 5f;			// 見まわし秒数
	[SerializeField]						private float					m_SitParsent			= 0.5f;			// 座る確率
	[SerializeField]						private float					m_MinSitTime			= 5f;			// 座る最小時間
	/// <summary>
	/// No initializer, so this stays 0 unless set in the Inspector.
	/// </summary>
	[SerializeField]						private float					m_MaxSitTime;							// 座る最大時間


	//-----------------------------------------------
	// プライベート変数
    //-----------------------------------------------

	private bool							m_IsUsing;								// 使用中フラグ


	// entryPointをワールドへ変換
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints );
	}

	// どれか一つが使用中である
	public override bool IsBusy()
	{
		return m_IsUsing;
	}
	
	// すべて使用中である
	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	// 使用中か
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return IsAllBusy();
	}

	// アニメーション中
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}


	// Awake時初期化
	protected override void Awake()
	{
		base.Awake();

		m_IsUsing = false;
	}


	// 終了通知(チャラが使用)
	public void Finish()
	{
		m_IsUsing = false;
	}


	// チャラが使用するかどうかのチェック
	protected override Param IsUsable(Character chara)
	{
		// エントリーポイント
		Vector3 basePos = chara.transform.localPosition - transform.localPosition;

		// While the ladder is in use every pass continues, so the loop falls through to null.
		for( int i = 0; i < m_EntryPoints.Length; i++ )
		{
			// エントリー
			if( m_IsUsing )
				continue;

			// 距離
			Vector3 entryPoint = RevisionTurn( m_EntryPoints[i] );			
			if ( (entryPoint - basePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
				continue;

			// 物理パラメータ作成
			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint			= entryPoint;
			// Step and sit points always come from index 0, whichever entry matched.
			routineParam.stepPoint			= RevisionTurn( m_StepPoints[0] );
			routineParam.sitPoint			= RevisionTurn( m_SitPoints[0] );
			routineParam.lookAroundMinTime	= m_LookAroundMinTime;
			routineParam.lookAroundMaxTime	= m_LookAroundMaxTime;
			routineParam.sitParsent			= m_SitParsent;
			routineParam.minSitTime			= m_MinSitTime;
			routineParam.maxSitTime			= m_MaxSitTime;

			// Set only after the parameters are built; cleared again by `Finish`.
			m_IsUsing = true;
			
			return CreateParam(CharacterState.Decoparts_StepLadder, routineParam);
		}

		// Reached when the ladder is in use or no entry is within reach.
		return null;
	}

	// 物理パラメータ
	public class RoutineParam
	{
		public Vector3	entryPoint;							// 登り始め
		public Vector3	stepPoint;							// 登る階段場所
		public Vector3	sitPoint;							// 座る場所
		public float	lookAroundMinTime;					// 見まわし複数
		public float	lookAroundMaxTime;					// 見まわし複数
		public float	sitParsent;							// 座り確率
		public float	minSitTime;							// 最小座り時間
		public float	maxSitTime;							// 最大座り時間
	}

}
