/*
 * Lets one character at a time use an egg-shaped decoration along one of the routes in
 * actionRoute. Occupancy is all-or-nothing: IsUsable sets enteringCount to the route count and
 * marks every isEntry flag. The object then reads as busy on all entry points until either Finish
 * overload clears them. The chosen route's action points and exit point are turned with
 * RevisionTurn and passed, with the sleep time range, to CreateParam.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 卵に包まれている感じのオブジェクト制御クラス
/// </summary>
public class EasterEggInTheBag : DecopartsManager
{
	[System.Serializable]
	public class ActionRoute
	{
		public Vector3 entryPoint;
		public List<Vector3> actionPoint;
		public Vector3 exitPoint;
	}

	public class RoutineParam
	{
		public int					entryIndex;
		public Vector3				entryPoint;
		public List<Vector3>		actionPoint;
		public Vector3				exitPoint;
		public float				sleepMaxTime;
		public float				sleepMinTime;
	}

	public enum ActionType
	{
		SLEEP,
		END,
	}



	[SerializeField]
	private List<ActionRoute>	actionRoute;
	/// <summary>
	/// Is either 0 or actionRoute.Count, because IsUsable fills every slot at once.
	/// </summary>
	private int					enteringCount;
	public float				m_SleepMinTime = 10.0f;
	public float				m_SleepMaxTime = 20.0f;

	/// <summary>
	/// Holds one flag per route, filled in Awake, so IsBusyByEntryPoint needs Awake to have run.
	/// </summary>
	List<bool> isEntry = new List<bool>();

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_EasterEggInTheBag;



	/// <summary>
	/// 開始位置を取得
	/// </summary>
	/// <returns>開始位置群</returns>
	public override Vector3[] GetEntryPoints()
	{
		List<Vector3> list = new List<Vector3>();

		foreach (ActionRoute route in actionRoute)
		{
			list.Add(route.entryPoint);
		}

		// Returns the route entry points, in route order, after RevisionTurn.
		return RevisionTurn(list.ToArray());
	}

	/// <summary>
	/// 混雑確認
	/// </summary>
	/// <returns>true:混雑中</returns>
	public override bool IsBusy()
	{
		return enteringCount > 0;
	}

	/// <summary>
	/// 全力確認
	/// </summary>
	/// <returns>true:全力</returns>
	public override bool IsAllBusy()
	{
		return enteringCount >= actionRoute.Count;
	}

	/// <summary>
	/// 個別に混雑しているかどうか
	/// </summary>
	/// <param name="entryPointIndex">setting.EntryPointsのIndex</param>
	/// <returns>true:対象が混雑中</returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return isEntry[entryPointIndex];
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public void Finish()
	{
		// Frees every route at once.
		enteringCount = 0;
		
		for( int i = 0; i < actionRoute.Count; ++i ) {
			isEntry[ i ] = false;
		}
	}

	/// <summary>
	/// The index does not affect the result; this clears every route like Finish().
	/// </summary>
	public void Finish( int index )
	{
		enteringCount = 0;
		
		for( int i = 0; i < actionRoute.Count; ++i ) {
			isEntry[ i ] = false;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		enteringCount = 0;
		
		// 初期化
		for( int i = 0; i < actionRoute.Count; ++i ) {
			// Appends without clearing first, so isEntry grows only in Awake.
			isEntry.Add( false );
		}
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		//	利用できるかで分ける
		if (IsBusy()) {
			return null;
		}
		Vector3 toObject = chara.transform.localPosition - this.transform.localPosition;

		// The integer Random.Range(0, 2) yields 0 or 1, so only the first two routes can be
		// picked, and actionRoute needs at least two.
		int entryPointIndex = UnityEngine.Random.Range( 0, 2 );
		if( entryPointIndex != 0 ) { entryPointIndex = 1; }
		// GetEntryPoints is already turned, so entryPoint needs no further RevisionTurn.
		Vector3 entryPoint = GetEntryPoints()[entryPointIndex];

		List<Vector3>	actionPoint = actionRoute[entryPointIndex].actionPoint;
		Vector3			exitPoint = actionRoute[entryPointIndex].exitPoint;

		// The route is claimed only after this distance check passes, so a failed attempt leaves
		// the object free.
		if ((entryPoint - toObject).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
			return null;
		}

		// Marks the whole object as full, whichever route was chosen.
		enteringCount = actionRoute.Count;

		for( int i = 0; i < actionRoute.Count; ++i ) {
			isEntry[ i ] = true;
		}

		//	ルートパラメータ
		var routine = new RoutineParam();
		routine.entryIndex = entryPointIndex;
		routine.entryPoint = entryPoint;

		List<Vector3> actionPointOffset = new List<Vector3>();

		for( int i = 0; i < actionPoint.Count; ++i ) {
			actionPointOffset.Add( RevisionTurn( actionPoint[i] ) );
		}

		routine.actionPoint = actionPointOffset;
		routine.exitPoint = RevisionTurn( exitPoint );
		routine.sleepMaxTime = m_SleepMaxTime;
		routine.sleepMinTime = m_SleepMinTime;
		return CreateParam( changeState, routine );
	}

	public bool IsAnimating() {
		return animation.isPlaying;
	}
}
