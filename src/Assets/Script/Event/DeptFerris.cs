/*
 * Runs a Ferris wheel decoration. A coroutine repeatedly picks a waiting layout by weighted
 * chance, accepts characters onto its wait points until they are full or a deadline passes, then
 * waits for an empty gondola inside the boarding angle window, sets one lap target for the group
 * and boards everyone before starting again. Update turns the wheel while objManager reports fixed
 * and gathers the gondolas' glad and rider flags. Entry goes through the attached QueueSystem,
 * which is offered characters only while acceptable is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class DeptFerris : DecopartsManager {

	private QueueSystem queue;

	[SerializeField]
	public Vector3[] pointsOnGondora;
	[SerializeField]
	public Character.DIRECTION[] sitDirection;
	[SerializeField]
	public Vector3 sitdownOffset;

	/// <summary>
	/// Local points, converted with TransformPoint in GetReturnPath.
	/// </summary>
	public Vector3[] returnPath;

	[System.Serializable]
	public class WaitInfo
	{
		public int ratio;
		public Vector3[] points;
	}

	/// <summary>
	/// Waiting layouts; ratio is the relative weight used when Routine picks one.
	/// </summary>
	public WaitInfo[] waitInfos;

	// 乗る直前にいるキャラ
	private List<CharacterState_Decoparts_DeptFerris> waitChara = new List<CharacterState_Decoparts_DeptFerris>();
	
	public float waitActionInterval = 1.5f;
	public int minWaitTime = 3;
	public int maxWaitTime = 5;

	public float actionIntervalOnGondola = 1f;
	/// <summary>
	/// Set by Routine, true only while waiters are being collected.
	/// </summary>
	public bool acceptable;


	[SerializeField]
	private float minGetOnAngle = -100;
	[SerializeField]
	private float maxGetOnAngle = -90;
	[SerializeField]
	private float minGetOffAngle = 260;
	[SerializeField]
	private float maxGetOffAngle = 265;
	[SerializeField]
	private float angularSpeed = 30;

	[SerializeField]
	public float minSitTime = 10;
	[SerializeField]
	public float maxSitTime = 20;

	/// <summary>
	/// Wheel rotation in degrees, kept below 360 by the modulo in Update.
	/// </summary>
	private float angle;

	public enum ActionType{
		Glad,Turn, Move, Sit
	}

	[System.Serializable]
	public class Action
	{
		public ActionType type;
		public int ratio;
	}

	[SerializeField]
	public Action[] actions;

	// ワールド座標に変換して返す
	public override Vector3[] GetEntryPoints ()
	{
		return queue.GetEntryPoints();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return queue.IsBusyByEntryPoint(entryPointIndex);
	}

	public override bool UsedQueueSystem ()
	{
		return true;
	}

	protected override Param IsUsable (Character chara)
	{
		return queue.IsUsable(chara);
	}

	public override bool AcceptableFromQueue ()
	{
		return acceptable;
	}

	/// <summary>
	/// Always false, because availability is governed by acceptable and the queue instead.
	/// </summary>
	public override bool IsBusy ()
	{
		return false;
	}

	public override bool IsAllBusy ()
	{
		return false;
	}

	public override bool IsPlayingAnimation ()
	{
		return false;
	}

	public override bool IsAnimationEnable ()
	{
		// Animation is allowed only while no gondola carries a rider.
		return !onChara;
	}

	[System.Serializable]
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;

		public int index;
	}

	public Vector3[] GetReturnPath()
	{
		return TransformPoint(returnPath);
	}

	protected override void Awake ()
	{
		base.Awake ();
		// Both components are looked up on this object in Awake, so they are ready before Start
		// reads the view's gondolas.
		queue = GetComponent<QueueSystem>();
		deptFerrisView = GetComponent<DeptFerrisView>();
	}

	// Use this for initialization
	void Start () {
		gondolas = deptFerrisView.GetGondolas();
		StartCoroutine(Routine());
	}

	public bool Accept(CharacterState_Decoparts_DeptFerris chara, out Vector3 waitPosition)
	{
		// Rejects when no layout has been chosen yet or every wait point of the current layout is
		// taken.
		if(currentWaitInfo == null || waitChara.Count >= currentWaitInfo.points.Length) {
			waitPosition = Vector3.zero;
			// 誰もいないか、全員受け付けた
			return false;
		}

		// Wait points are handed out in list order, and each acceptance moves the deadline to now
		// plus a whole number from minWaitTime up to but not including maxWaitTime, for example 3
		// or 4 with the defaults.
		waitPosition = TransformPoint(currentWaitInfo.points[waitChara.Count]);
		waitChara.Add(chara);
		waitLimitTime = GameController.GetAfterTime(Random.Range(minWaitTime, maxWaitTime));
		return true;
	}

	public void CancelGetOn(CharacterState_Decoparts_DeptFerris chara)
	{
		waitChara.Remove(chara);
	}

	public CharacterState_Decoparts_DeptFerris[] GetOtherWaitChara(CharacterState_Decoparts_DeptFerris chara)
	{
		return waitChara.Where(c=> c != chara).ToArray();
	}

	

	public bool EnabledGetOff(DeptFerrisGondola gondola)
	{
		// A null gondola counts as able to get off; otherwise the window is inclusive at both
		// ends.
		if(gondola == null) return true;
		float a = gondola.Angle;

		return (minGetOffAngle <= a) && (a <= maxGetOffAngle);
	}

	private long waitLimitTime;
	private DeptFerris.WaitInfo currentWaitInfo;
	private DeptFerrisView deptFerrisView;
	private DeptFerrisGondola[] gondolas;

	/// <summary>
	/// First empty gondola in array order whose angle lies inside the boarding window, or null.
	/// Gondola angles keep their sign under %, so the negative defaults match negative angles.
	/// </summary>
	private DeptFerrisGondola _GetEmptyGondola()
	{
		foreach(var gondola in gondolas){
			if(!gondola.IsEmpty())
				continue;

			float angle = gondola.Angle;
			if(angle < minGetOnAngle || maxGetOnAngle < angle)
				continue;
			return gondola;
		}
		return null;
	}

	private IEnumerator Routine()
	{
		while(true){
			int total = 0;
			foreach(var i in waitInfos){
				total += i.ratio;
			}
			// Weighted pick: with ratios {1, 3} the total is 4, a roll of 0 selects the first
			// layout and a roll of 2 fails the first (2 < 1), becomes 1 and selects the second.
			int random = Random.Range(0, total);
			for(int i = 0; i < waitInfos.Length; i++){
				if(random < waitInfos[i].ratio){
					currentWaitInfo = waitInfos[i];
					break;
				}
				random -= waitInfos[i].ratio;
			}

			acceptable = true;
			// Checked every frame: waits for at least one waiter, then for all wait points filled
			// or the deadline passed.
			while(waitChara.Count == 0 || (waitChara.Count < currentWaitInfo.points.Length && GameController.GetNowTime() < waitLimitTime)){
				yield return null;
			}
			acceptable = false;

			// 現在「入れる」ゴンドラを判定する
			DeptFerrisGondola gondola = null;
			// Waits for a boardable gondola, but gives up if every waiter has cancelled.
			while((gondola = _GetEmptyGondola()) == null){
				if(waitChara.Count == 0) break;
				yield return null;
			}
			if(waitChara.Count > 0){
				int finishedGetOn = 0;
				// The whole group shares one lap target.
				gondola.SetGetOffLaps(_GetRandomLaps());
				foreach(var chara in waitChara){
					// Each boarding character reports completion through the callback, and the
					// list is cleared only after all of them have reported.
					chara.GetOn(gondola, ()=>{ finishedGetOn++; });
				}
				
				while(finishedGetOn < waitChara.Count){
					yield return null;
				}
				waitChara.Clear();
			}
		}
	}

	public bool ExistGladChara {
		get;
		private set;
	}

	[System.Serializable]
	public class ExitInfo
	{
		public bool front;
		public bool left;
		public int minAngle;
		public int maxAngle;
		public Vector3[] exitPoints;
	}
	[SerializeField]
	public ExitInfo[] exitInfos;

	private bool onChara;

	protected override void Update ()
	{
		base.Update ();

		// While not fixed, the flags are cleared and the view is held at the current angle without
		// advancing it.
		if(!objManager.IsFixed()){
			ExistGladChara = false;
			this.onChara = false;
			deptFerrisView.SetRotate(angle);
			return;
		}


		// 喜び取ると表情を変えるもの
		bool glad = false;
		foreach(var g in gondolas){
			glad |= g.ExistGladChara;
			if(glad) break;
		}
		ExistGladChara = glad;

		bool onChara = false;
		foreach(var g in gondolas){
			onChara |= g.OnChara;
			if(onChara) break;
		}
		this.onChara = onChara;

		// For example, at 30 degrees per second a 0.5 s frame adds 15, and 350 + 15 wraps to 5.
		angle += angularSpeed * Time.deltaTime;
		angle %= 360f;
		deptFerrisView.SetRotate(angle);
	}

	public ExitInfo GetExitPoints(DeptFerrisGondola gondola)
	{
		// The angle is truncated to an integer before the modulo; the first ExitInfo whose
		// inclusive range contains it is returned, or null.
		int angle = (int)gondola.Angle % 360;
		foreach(var i in exitInfos){
			if(i.minAngle <= angle && angle <= i.maxAngle)
				return i;
		}
		return null;
	}

	[SerializeField]
	public int[] lapRatio;
	
	/// <summary>
	/// Weighted lap count where entry i has weight lapRatio[i] and means i + 1 laps; for {2, 1},
	/// rolls 0 and 1 give 1 lap and roll 2 gives 2 laps.
	/// </summary>
	private int _GetRandomLaps()
	{
		int total = 0;
		foreach(var i in lapRatio)
		{
			total += i;
		}

		int r = Random.Range(0, total);
		int laps = 0;
		for(; laps < lapRatio.Length; laps++)
		{
			if(r < lapRatio[laps])
				break;

			r -= lapRatio[laps];
		}

		return laps + 1;
	}
}
