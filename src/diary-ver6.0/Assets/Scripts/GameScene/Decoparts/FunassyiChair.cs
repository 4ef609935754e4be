/*
 * Manages a chair where each arriving character either sits or dives onto it. IsUsable claims the
 * first free entry point in reach through the used bitmask and picks the action for that entry. It
 * returns a RoutineParam with that action's timings and points, and Finish clears the returned
 * useFlag again. The per-entry arrays are indexed by entry number. Each must have at least as many
 * elements as entryPoints for whichever actions that entry can take.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ふなっしーイス.
/// </summary>
public class FunassyiChair : DecopartsManager
{
	public enum ActionType
	{
		Sit,	// ガッツンバウンド
		Dive,	// 倒れ込みバウンド
	}

	/// <summary> 同時に複数の人が滑れるかどうか </summary>
	[SerializeField]
	bool	simultaneousUse;

	// 各配列は entryPoints の配列数以上あること
	[SerializeField]
	public	Vector3[]	entryPoints;
	[SerializeField]
	public	Vector3[]	sitPoints;
	[SerializeField]
	// 座る挙動の時間をランダムにするかどうか
	float minSitTime = 5.0f;
	[SerializeField]
	float maxSitTime = 10.0f;
	[SerializeField]
	float[]	sitTimes;
	[SerializeField]
	float[] sitStartTimings;

	/// <summary>
	/// Chance of diving as a 0 to 1 fraction. It is compared with Random.value when an entry has
	/// both a sit point and a dive point.
	/// </summary>
	[SerializeField]
	float diveParsent;
	[SerializeField]
	public	Vector3[]	divePoints;
	[SerializeField]
	float[]	diveTimes;
	[SerializeField]
	float[] diveStartTimings;
	[SerializeField]
	float[] diveJumpHeight;
	[SerializeField]
	float[] diveAnimeSwitchTimings;
	[SerializeField]
	float[] diveSitupTimes;
	[SerializeField]
	Vector3[] diveLandingOffset;

	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_FunassyiChair;

	[SerializeField]
	protected List<SoundManager.SE> tapSE;
	[SerializeField]
	protected List<SoundManager.SE> actionSE;
	[SerializeField]
	private Renderer objectRenderer;
	/// <summary>
	/// Bit i set means entry i is taken; with simultaneousUse off, any set bit blocks all entries.
	/// </summary>
	int		used;
	[SerializeField]
	ParticleSystem dustParticle;

	public class RoutineParam
	{
		public	Vector3		entryPoint;
		public	Vector3		actionPoint;
		public	ActionType	actionType;	// 動作
		public	float		actionTime;
		public	float		situpTime;	// 座る挙動に至るまでの起き上がり時間
		public	float		actionStartTiming;	// 動作開始のタイミング
		public	float		action2StartTiming;	// 次の動作開始のタイミング
		public	float		diveJumpHeight;
		public	Vector3		diveLandingOffset;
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
		// Without simultaneous use, one occupant fills the chair; with it, all entry bits must be
		// set, e.g. 3 for two entries.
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
	}

	public override void TapAction() {
		// Random.Range with ints excludes the upper bound, so idx runs from 0 to Count-1 and tapSE
		// must not be empty.
		int idx = Random.Range(0, tapSE.Count);
		SoundManager.GetInstance().Play(tapSE[idx]);
		return;
	}
	public void PlaySE() {
		int idx = Random.Range(0, actionSE.Count);
		// Sound plays only while objectRenderer is visible; idx is drawn first, so actionSE must
		// not be empty either way.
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
		// 同時に滑る事を許さない施設は、もう使ってたら駄目
		if (!simultaneousUse && used != 0) {
			return null;
		}

		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;

		for( int i=0 ; i<entryPoints.Length ; i++) {
			Vector3 entryPointBase = RevisionTurn( entryPoints[ i ] );
			int	newUseFlag = (1 << i);

			// 使用中
			if( (newUseFlag & used) != 0 ) {
				continue;
			}
			// 入口から
			if( (entryPointBase - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}

			// 使用中に
			used |= newUseFlag;

			var param = new FunassyiChair.RoutineParam();

			// わりとテキトー判定で決定しているので見通しがワルウ・・・
			// sitPointとdivePointのデータが揃っていれば乱数で遷移先を決めている
			bool useSit = true;
			// A zero vector, or a missing element, counts as no point for this entry.
			bool hasSitPoint = i < sitPoints.Length && sitPoints[i] != Vector3.zero;
			bool hasDivePoint = i < divePoints.Length && divePoints[i] != Vector3.zero;
			if (hasSitPoint && hasDivePoint)
			{
				// Sits when the roll is at or above diveParsent; e.g. diveParsent 0.3 makes about
				// 30% of such uses dive.
				useSit = Random.value >= diveParsent;
			}
			else
			{
				// With only one kind of point the choice is fixed. With neither, useSit is false
				// and the dive branch runs.
				useSit = hasSitPoint;
			}
			if (useSit)
			{
				param.actionStartTiming	= sitStartTimings[i];
				param.actionTime		= sitTimes[i];
				// Sitting has no separate get-up step, so situpTime reuses the sit time.
				param.situpTime			= sitTimes[i];
				// Action points are turn-adjusted here, like the entry point, rather than passed
				// through TransformPoint.
				param.actionPoint		= RevisionTurn(sitPoints[i]);
				param.entryPoint		= entryPointBase;
				param.actionType		= ActionType.Sit;
			}
			else
			{
				param.actionStartTiming	= diveStartTimings[i];
				param.actionTime		= diveTimes[i];
				param.actionPoint		= RevisionTurn(divePoints[i]);
				param.situpTime			= diveSitupTimes[i];
				param.action2StartTiming= diveAnimeSwitchTimings[i];
				param.diveJumpHeight	= diveJumpHeight[i];
				// The landing offset is copied as stored, without the turn adjustment.
				param.diveLandingOffset = diveLandingOffset [i];
				param.entryPoint		= entryPointBase;
				param.actionType		= ActionType.Dive;
			}
			param.useFlag				= newUseFlag;
			param.minSitTime			= minSitTime;
			param.maxSitTime			= maxSitTime;
			return CreateParam( changeState , param );
		}

		return null;
	}
}
