/*
 * Manages a dome that characters crawl into, sit in and leave. IsUsable claims the first free
 * entry point in reach through the used bitmask and counts the entry in m_EnteringCount. It
 * returns a RoutineParam with that entry's turn-adjusted entry, middle, sit and exit points and
 * its timings. Finish clears the returned useFlag and lowers the count, so each successful
 * IsUsable must be matched by exactly one Finish. The per-entry arrays must be at least as long as
 * entryPoints.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ふなっしードーム.
/// </summary>
public class FunassyiDome : DecopartsManager
{
	/// <summary> 同時に複数の人が滑れるかどうか </summary>
	[SerializeField]
	bool	simultaneousUse;

	// 各配列は entryPoints の配列数以上あること
	[SerializeField]
	public	Vector3[]	entryPoints;
	[SerializeField]
	public	Vector3[]	middlePoints;
	[SerializeField]
	public	Vector3[]	sitPoints;
	[SerializeField]
	public	Vector3[]	exitPoints;
	[SerializeField]
	// 座る挙動の時間をランダムにするかどうか
	float minSitTime = 5.0f;
	[SerializeField]
	float maxSitTime = 10.0f;
	[SerializeField]
	float[]	sitTimes;
	[SerializeField]
	float[] sitStartTimings;
	[SerializeField]
	float[] crawlTimes;

	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_FunassyiDome;

	[SerializeField]
	protected List<SoundManager.SE> tapSE;
	[SerializeField]
	protected List<SoundManager.SE> actionSE;
	[SerializeField]
	private Renderer objectRenderer;
	int		used;
	/// <summary>
	/// Number of claimed uses not yet finished, raised in IsUsable and lowered in Finish.
	/// </summary>
	int		m_EnteringCount;
	[SerializeField]
	ParticleSystem dustParticle;

	public class RoutineParam
	{
		public	Vector3		entryPoint;
		public	Vector3		actionPoint;
		public	Vector3		middlePoint;
		public	Vector3		exitPoint;
		public	float		crawlTime;
		public	float		actionTime;
		public	float		situpTime;
		public	float		actionStartTiming;
		public	int			useFlag;
		public	float		minSitTime;
		public	float		maxSitTime;
	};

	/// <summary>
	/// エントリーポイントを取得する.
	/// </summary>
	public override Vector3[]	GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	/// <summary>
	/// 使用中かどうか取得する.
	/// </summary>
	public override bool	IsBusy()
	{
		return !( used == 0 );
	}

	/// <summary>
	/// 全部使用中かどうか取得する.
	/// </summary>
	public override bool IsAllBusy()
	{
		// Without simultaneous use, any occupant fills the dome; with it, all entry bits must be
		// set, e.g. 7 for three entries.
		return ( !simultaneousUse && used != 0 ) || ( simultaneousUse && used == ((1 << entryPoints.Length) - 1) );
	}

	public override bool	IsPlayingAnimation()
	{
		return (simultaneousUse) ? IsAllBusy() : IsBusy();
	}
	
	public override bool	IsBusyByEntryPoint( int entryPointIndex )
	{
		if (simultaneousUse) {
			return !((1 << entryPointIndex & used) == 0);
		}
		return !(used == 0);
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		used = 0;
		m_EnteringCount = 0;
	}
	public override void TapAction() {
		// Random.Range with ints excludes the upper bound, so tapSE must not be empty.
		int idx = Random.Range(0, tapSE.Count);
		SoundManager.GetInstance().Play(tapSE[idx]);
		return;
	}
	public void PlaySE() {
		int idx = Random.Range(0, actionSE.Count);
		if(objectRenderer.isVisible){
		SoundManager.GetInstance().Play(actionSE[idx]);
		}
		return;
	}
	/// <summary>
	/// 使用終了通知.
	/// </summary>
	public void Finish( int useFlag )
	{
		used &= ~useFlag;
		// Lowers the count by one on every call, whatever useFlag holds, so Finish must run
		// exactly once per claimed use.
		m_EnteringCount--;
	}


	/// <summary>
	/// 使用可能かどうか.
	/// </summary>
	protected override Param IsUsable( Character chara )
	{
		// 同時に滑る事を許さない施設は、もう使ってたら駄目
		if (!simultaneousUse && used != 0) {
			return null;
		}

		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;

		for( int i=0 ; i<entryPoints.Length ; i++) {
			Vector3 queue = RevisionTurn( entryPoints[ i ] );
			int	newUseFlag = (1 << i);

			// 使用中
			if( (newUseFlag & used) != 0 ) {
				continue;
			}
			// 入口から
			if( (queue - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}

			// 使用中に
			used |= newUseFlag;

			var param = new FunassyiDome.RoutineParam();

			// Counted only once the entry is claimed, just before the param is returned.
			m_EnteringCount++;
			param.crawlTime				= crawlTimes[i];
			param.actionStartTiming		= sitStartTimings[i];
			param.actionTime			= sitTimes[i];
			// situpTime reuses the sit time, as for the chair's sit action.
			param.situpTime				= sitTimes[i];
			param.actionPoint			= RevisionTurn(sitPoints[i]);
			param.entryPoint			= queue;
			param.middlePoint			= RevisionTurn(middlePoints[i]);
			param.exitPoint				= RevisionTurn(exitPoints[i]);
			param.useFlag				= newUseFlag;
			param.minSitTime			= minSitTime;
			param.maxSitTime			= maxSitTime;
			return CreateParam( changeState, param );
		}

		return null;
	}
}
