/*
 * Lets several characters use a kotatsu, tracking occupancy by seat rather than by entry point.
 * Each entry point's Route names a seat, and bit n of busyBit marks seat n as taken. IsUsable
 * claims the seat behind the first in-range entry point and fills a RoutineParam with that seat's
 * points and a randomly chosen sit, lay or sleep action. Finish releases the seat and, once every
 * seat is free, puts both sides back to their off objects. IsIntoKotatsu switches one side's
 * on/off objects.
 */
using UnityEngine;

/// <summary>
/// コタツ
/// </summary>
public class Kotatsu : DecopartsManager {

    public enum ActionType
    {
        Sit,
        Lay,
        Sleep,
    }

    /// <summary>
    /// Maps an entry point to the seat it leads to. If two entry points name the same seat, both
    /// report busy once either one claims it.
    /// </summary>
    [System.Serializable]
    public class Route {
		public Vector3 sitStartPoint;
		public int sitPointIndex;
	}

    [System.Serializable]
    public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public Vector3 sitPoint;
		public Vector3 sitEndPoint;
		public Vector3 lookPoint;
		public Vector3 layPoint;
		public Vector3 sleepPoint;
		public int	   index;
        public ActionType actionType;
    }

	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Route[] routes;
	[SerializeField] public Vector3[] sitPoints;
	[SerializeField] public Vector3[] sitEndPoints;
	[SerializeField] public Vector3[] sitLookPoints;
	[SerializeField] public Vector3[] sleepPoints;
	[SerializeField] public Vector3[] layPoints;
	[SerializeField] public GameObject onObjectR;
	[SerializeField] public GameObject onObjectL;
	[SerializeField] public GameObject offObjectR;
	[SerializeField] public GameObject offObjectL;
	int busyBit;
	/// <summary>
	/// One bit per seat, set in Awake. IsAllBusy compares busyBit against it exactly.
	/// </summary>
	int allBusy;

	[SerializeField] public float sittingTime = 0.6f; // "あり"などの"りりっか"の会話開始のタイミング
	[SerializeField] public float minSitTime = 20f;
	[SerializeField] public float maxSitTime = 40f;
    [SerializeField]
    public float layParsent = 0.2f;
    [SerializeField]
    public float sleepParsent = 0.2f;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}
	
	public override bool IsBusy()
	{
		return busyBit != 0;
	}
	
	public override bool IsAllBusy()
	{
		return busyBit == allBusy;
	}
	
	public override bool IsPlayingAnimation()
	{
		return false;
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (busyBit & (1 << routes[entryPointIndex].sitPointIndex)) != 0;
	}

	/// <summary>
	/// 通常行動可能か.
	/// </summary>
	/// <returns>true/false.</returns>
	public override bool IsAnimationEnable()
	{	
		return !IsBusy();
	}

	public void IsIntoKotatsu(bool isOn, bool isRight){
		if (isOn) {
			if ( isRight ) {
				onObjectR.SetActive(true);
				offObjectR.SetActive(false);
			} else {
				onObjectL.SetActive(true);
				offObjectL.SetActive(false);
			}
		} else {
			if ( isRight ) {
				onObjectR.SetActive(false);
				offObjectR.SetActive(true);
			} else {
				onObjectL.SetActive(false);
				offObjectL.SetActive(true);
			}
		}
	}

	public void AllResetKotatsu () {
		onObjectR.SetActive(false);
		onObjectL.SetActive(false);
		offObjectR.SetActive(true);
		offObjectL.SetActive(true);
	}

	protected override void Awake()
	{
		base.Awake();
		// For four sit points this is (1 << 4) - 1 = 15.
		allBusy = (1 << sitPoints.Length) - 1;
	}

	public void Finish( RoutineParam param )
	{
		// The & 31 keeps the shift count within an int's 32 bits.
		busyBit &= ~(1 << (param.index & 31));
		int busyCheck = 0;
		// Counts entry points whose seat is now free. Both sides are reset only when that count
		// covers every entry point.
		for(int i = 0; i < entryPoints.Length; ++i)  {
			if (!IsBusyByEntryPoint(i)){
				++busyCheck;
			}
		}
		if (busyCheck == entryPoints.Length) {
			AllResetKotatsu();
		}
	}

	/// <summary>
	/// すでに使用されているか判定.
	/// </summary>
	/// <param name="chara">調査キャラ</param>
	/// <returns>使用可能ならばパラメータがはいる。使用不可なら、null.</returns>
	protected override Param IsUsable(Character chara)
	{
		Vector3 p = RevisionTurn( chara.transform.localPosition - transform.localPosition );

		for (int i = 0; i < entryPoints.Length; i++)
		{
			// 範囲チェック
			Vector3 pos = entryPoints[i];
			if ((pos - p).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;
			
			// 使用中か.
			Route route = routes[i];
			// The bit comes from the route's seat, not from i.
			int bit = 1 << route.sitPointIndex;
			if ( (busyBit & bit) != 0 )
				continue;
			
			busyBit |= bit;
			
			// 行動を行う。
			{
				RoutineParam param = new RoutineParam();
				param.entryPoint = TransformPoint(pos);
				param.sitStartPoint = TransformPoint(route.sitStartPoint);
				// Every per-seat array is read at sitPointIndex, so each needs an element for
				// every seat a route names.
				param.sitPoint = TransformPoint(sitPoints[route.sitPointIndex]);
				param.lookPoint = TransformPoint(sitLookPoints[route.sitPointIndex]);
				param.sitEndPoint = TransformPoint(sitEndPoints[route.sitPointIndex]);
				param.layPoint = TransformPoint(layPoints[route.sitPointIndex]);
				param.sleepPoint = TransformPoint(sleepPoints[route.sitPointIndex]);
				param.index = route.sitPointIndex;

                float rate = Random.value;
                // Only seats 0 and 3 can lie down or sleep. With layParsent and sleepParsent both
                // 0.2, a roll of 0.1 gives Lay, 0.3 gives Sleep and 0.7 gives Sit. The other seats
                // always Sit.
                if (rate < layParsent && (param.index == 0 || param.index == 3))
                {
                    param.actionType = ActionType.Lay;
                }
                else if ((layParsent <= rate && rate < layParsent + sleepParsent) && (param.index == 0 || param.index == 3))
                {
                    param.actionType = ActionType.Sleep;
                }
                else
                {
                    param.actionType = ActionType.Sit;
                }


				return CreateParam(CharacterState.Decoparts_Kotatsu, param);
			}
		}
		return null;
	}
}
