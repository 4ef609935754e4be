/*
 * Manages a cushion that characters always dive onto. IsUsable claims the first free entry point
 * in reach through the used bitmask and fills a RoutineParam from the dive arrays at that index.
 * Finish clears the returned useFlag. The busy checks share the same mask, and the per-entry
 * arrays must be at least as long as entryPoints.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// ふなっしークッション.
/// </summary>
public class FunassyiCushion : DecopartsManager
{
	[SerializeField]
	bool simultaneousUse = true;
	// 各配列は entryPoints の配列数以上あること
	[SerializeField]
	public	Vector3[]	entryPoints;
	[SerializeField]
	public	Vector3[]	sitPoints;
	[SerializeField]
	public	Vector3[]	divePoints;
	[SerializeField]
	// 座る挙動の時間をランダムにするかどうか
	float minSitTime = 5.0f;
	[SerializeField]
	float maxSitTime = 10.0f;
	[SerializeField]
	float[]	sitTimes;
	[SerializeField]
	float[]	sitStartTimings;

	[SerializeField]
	float 	diveParsent;
	[SerializeField]
	float[]	diveTimes;
	[SerializeField]
	float[]	diveStartTimings;
	[SerializeField]
	float[]	diveJumpHeight;
	[SerializeField]
	float[]	diveAnimeSwitchTimings;
	[SerializeField]
	float[]	diveSitupTimes;
	[SerializeField]
	Vector3[] diveLandingOffset;
	[SerializeField]
	Vector3[] diveLookPoints;

	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_FunassyiCushion;


	[SerializeField]
	protected List<SoundManager.SE> tapSE;
	[SerializeField]
	protected List<SoundManager.SE> actionSE;
	[SerializeField]
	private Renderer objectRenderer;
	/// <summary>
	/// Bit i set means entry i is taken.
	/// </summary>
	int		used;
	[SerializeField]
	ParticleSystem dustParticle;

	public class RoutineParam
	{
		public	Vector3		entryPoint;
		public	Vector3		jumpPoint;
		public	Vector3		actionPoint;
		public	float		actionTime;
		public	float		situpTime;	// 座る挙動に至るまでの起き上がり時間
		public	float		actionStartTiming;	// 動作開始のタイミング
		public	float		action2StartTiming;	// 次の動作開始のタイミング
		public	float		diveJumpHeight;
		public	Vector3		diveLandingOffset;
		public	Vector3		diveLookPoint;
		public	int			useFlag;
		public	float		minSitTime;
		public	float		maxSitTime;
	};


	public void EmmitDustParticle()
	{
		if (dustParticle != null) {
			dustParticle.Play();
		}
	}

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
		// The full mask is sized by sitPoints, not entryPoints. For example, two sit points give
		// 3, so the part counts as all busy once bits 0 and 1 are set, whatever other bits hold.
		int mask = (1 << sitPoints.Length) - 1;
		return (used & mask) == mask;
	}

	public override bool	IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	
	public override bool	IsBusyByEntryPoint( int entryPointIndex )
	{
		// simultaneousUse defaults to true here, so normally only the asked entry's bit is
		// checked.
		if( simultaneousUse ) {
			return !((used & (1 << entryPointIndex)) == 0);
		}
		return !( used == 0 );
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	public override void TapAction() {
		int idx = Random.Range(0, tapSE.Count);
		SoundManager.GetInstance().Play(tapSE[idx]);
		return;
	}
	public void PlaySE() {
		// Sound plays only while objectRenderer is visible; idx is drawn first, so actionSE must
		// not be empty.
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
	}


	/// <summary>
	/// 使用可能かどうか.
	/// </summary>
	protected override Param IsUsable( Character chara )
	{

		// There is no simultaneous-use check here, so each free entry in reach can be claimed even
		// when simultaneousUse is false. That flag only affects IsBusyByEntryPoint.
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		for( int i=0 ; i<entryPoints.Length ; i++) {
			Vector3 queue = RevisionTurn(entryPoints[i]);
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

			var param = new FunassyiCushion.RoutineParam();

			// Every use takes the dive path, with timings, height and offsets read at the same
			// index i.
			param.actionStartTiming	= diveStartTimings[i];
			param.actionTime		= diveTimes[i];
			param.actionPoint		= RevisionTurn(divePoints[i]);
			param.situpTime			= diveSitupTimes[i];
			param.action2StartTiming= diveAnimeSwitchTimings[i];
			param.diveJumpHeight	= diveJumpHeight[i];
			param.diveLandingOffset = diveLandingOffset [i];
			param.entryPoint		= queue;
			// The look point is copied as stored, without the turn adjustment applied to the entry
			// and action points.
			param.diveLookPoint 	= diveLookPoints[i];
			param.useFlag			= newUseFlag;
			param.minSitTime		= minSitTime;
			param.maxSitTime		= maxSitTime;
			return CreateParam( changeState, param );
		}

		return null;
	}
}
