/*
 * Fountain decoration whose routine involves no moving between points. Each entry point maps to a
 * middle point, an action point, an action type and timings. IsUsable bundles these into a
 * RoutineParam for changeState. Occupancy is a bitmask in used, which Finish clears. With
 * simultaneousUse off, any set bit makes the whole fountain busy; with it on, each entry point is
 * reserved on its own.
 */
using UnityEngine;

// 噴水型デコパーツ３
// 移動する行動がない
public class Fountain3 : DecopartsManager {

	// 行動の種類
	public enum ActionType {
		SitAround	= 0,	// 噴水の周りに座る
		PlayInPool	= 1,	// 噴水の中で遊ぶ
	}

	public class RoutineParam {
		// 入り口
		public Vector3 entryPoint;
		// 開始地点
		public Vector3 middlePoint;
		// 行動開始地点
		public Vector3 actionPoint;
		// 行動の種類
		public ActionType	actionType;
		// 座っているときの処理時間
		public float		actionTime;
		// 行動のタイミング（何秒目に動くか）
		public float		actionStartTiming;
		// 波紋のobj
		public GameObject	ripple;
		// 利用
		public int	useFlag;
		// 座る時間の下限
		public float	minSitTime;
		// 座る時間の上限
		public float	maxSitTime;
	}

	[SerializeField]
	private bool	simultaneousUse;	// 複数人が同時に利用できるか

	// 入り口（キャラが主にいるべき座標）
	[SerializeField]
	public Vector3[] entryPoints;
	// 行動開始地点（キャラが最初に歩く目標となる座標）
	[SerializeField]
	public Vector3[] middlePoints;
	// 行動地点（キャラが行動を開始する座標）
	[SerializeField]
	public Vector3[] actionPoints;
	// 入り口ごとの行動の種類
	[SerializeField]
	ActionType[]	ActionTypes;
	// 入り口ごとの、行動の処理時間
	[SerializeField]
	float[]			sitTimes;
	// 入り口ごとの、行動のタイミング
	[SerializeField]
	float[]			sitStartTimings;
	// 波紋のobj
	[SerializeField]
	GameObject		m_Ripple;
	[SerializeField]
	float			minSitTime = 5f;
	[SerializeField]
	float			maxSitTime = 10f;
	
	int used = 0;

	// このデコポンが利用するステート
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Fountain3;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}
	
	public override bool IsAllBusy()
	{
		if (!simultaneousUse) {
			return used != 0;
		}
		// With simultaneous use, the fountain is fully busy only when every bit is set; for
		// example, three entries need 7.
		return used == ((1 << entryPoints.Length) - 1);
	}
	
	public override bool IsPlayingAnimation()
	{
		if (simultaneousUse) {
			return IsAllBusy();
		}
		return IsBusy();
	}
	
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
		if (simultaneousUse) {
			return (((1 << entryPointIndex) & used) != 0);
		}
		else {
			// Single-user mode treats any occupied entry as occupying all of them.
			return used != 0;
		}
    }
	
	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}
	
	public void Finish( int useFlag )
	{
		used &= ~useFlag;
	}
	
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// Single-user mode refuses a new character as soon as anyone is inside.
		if (!simultaneousUse && used != 0) {
			return null;
		}
		
		Vector3 characterPosition = chara.transform.localPosition - transform.localPosition;
		
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			// The turned point is used only for the distance test. The returned points are built
			// from the raw arrays through TransformPoint.
			Vector3 entryPoint = RevisionTurn( entryPoints[i] );
			int		useFlag = 1 << i;
			
			if ((used & useFlag) != 0) {
				continue;
			}
			if ((entryPoint - characterPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			used |= useFlag;
			RoutineParam result = new RoutineParam();
			result.entryPoint = TransformPoint(entryPoints[i]);
			result.middlePoint = TransformPoint(middlePoints[i]);
			result.actionPoint = TransformPoint(actionPoints[i]);
			// middlePoints, actionPoints, ActionTypes, sitTimes and sitStartTimings are all read
			// at index i, so each must be at least as long as entryPoints.
			result.actionType = ActionTypes[i];
			result.actionTime = sitTimes[i];
			result.actionStartTiming = sitStartTimings[i];
			result.ripple = m_Ripple;
			result.useFlag = useFlag;
			// The sit-time bounds are the same for every entry point.
			result.minSitTime = minSitTime;
			result.maxSitTime = maxSitTime;
			
			return CreateParam(changeState, result);
		}
		return null;
	}
}
