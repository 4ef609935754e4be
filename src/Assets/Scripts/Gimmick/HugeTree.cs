/*
 * Lets characters use a tree decoration along a set of routes, each with an entry point, a list of
 * action points and an exit point. A per-route flag in isEntry, together with enteringCount,
 * tracks which routes are taken. IsUsable claims the first free route near a character and passes
 * its points, run through RevisionTurn, to the routine. Finish(index) releases one route, and
 * Finish() releases all of them.
 */
using UnityEngine;

using System.Collections.Generic;

public class HugeTree : DecopartsManager {
	public enum ActionType {
		SIT_UNDER_TREE,
		SIT_TOP_TREE,
		JUMP_TOP_TREE,
		RUNNING,
		SING,
		END,
	}
	
	[System.Serializable]
	public class ActionRoute {
		public Vector3 entryPoint;
		public List<Vector3> actionPoint;
		public Vector3 exitPoint;
	}
	
	public class RoutineParam {
		public int entryIndex;
		public Vector3 entryPoint;
		public List<Vector3> actionPoint;
		public Vector3 exitPoint;
	}
	[SerializeField] public float m_BGMTimeLength = 0.0f;

	[SerializeField] private List<ActionRoute> actionRoute;
	public float m_ActionTimeJumpStone = 1.0f;

	private int enteringCount = 0;
	/// <summary>
	/// One flag per route, created in Awake. It must have as many entries as actionRoute before
	/// IsUsable or Finish index it.
	/// </summary>
	private List<bool> isEntry = new List<bool>();
	
	public override Vector3[] GetEntryPoints()
	{
		List<Vector3> Points = new List<Vector3>();
		foreach (ActionRoute route in actionRoute)
		{
			Points.Add(route.entryPoint);
		}
		return RevisionTurn(Points.ToArray());
	}
	
	public List<Vector3>[] GetActionPoints()
	{
		List<List<Vector3>> Points = new List<List<Vector3>>();
		foreach (ActionRoute route in actionRoute)
		{
			Points.Add(RevisionTurn(route.actionPoint));
		}
		return Points.ToArray();
	}
	
	public override bool IsBusy()
	{
		return enteringCount > 0;
	}

	public override bool IsAllBusy() {
		// Full once the count reaches the number of routes.
		return enteringCount >= actionRoute.Count;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return isEntry[entryPointIndex];
	}

	/// <summary>
	/// Clears every route at once, unlike Finish(int), which frees one route and lowers the count
	/// by one.
	/// </summary>
	public void Finish() {
		enteringCount = 0;
		for (int cnt = 0; cnt < actionRoute.Count; cnt++) {
			isEntry[cnt] = false;
		}
	}

	public void Finish(int index) {
		enteringCount--;
		isEntry[index] = false;
	}
	protected override void Awake() {
		base.Awake();
		
		enteringCount = 0;
		for (int cnt = 0; cnt < actionRoute.Count; cnt++) {
			isEntry.Add(false);
		}
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		Vector3 playerToMe = chara.transform.localPosition - this.transform.localPosition;
		for (int cnt = 0; cnt < actionRoute.Count; cnt++)
		{
			if(isEntry[cnt])
				continue;
			
			Vector3 entryPoint = GetEntryPoints()[cnt];
			List<Vector3> actionPoint = actionRoute[cnt].actionPoint;
			Vector3 exitPoint = RevisionTurn(actionRoute[cnt].exitPoint);

			if ((entryPoint - playerToMe).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			
			// The route is marked taken before the param is built; the caller must pass entryIndex
			// back to Finish(int).
			isEntry[cnt] = true;
			enteringCount++;
			
			RoutineParam changeParams = new RoutineParam();
			changeParams.entryIndex = cnt;
			changeParams.entryPoint = entryPoint;

			// A fresh list is built, so the serialized route's actionPoint list stays unchanged.
			List<Vector3> actionPointList = new List<Vector3>();
			for(int i = 0; i < actionPoint.Count; i++)
				actionPointList.Add(RevisionTurn(actionPoint[i]));

			changeParams.actionPoint = actionPointList;
			changeParams.exitPoint = exitPoint;
			
			return CreateParam(CharacterState.Decoparts_HugeTree, changeParams);
		}
		
		return null;
	}

	public bool IsAnimating() {
		return animation.isPlaying;
	}
    /// <summary>
    /// Public wrappers around the base class's PlayBGM and StopBGM.
    /// </summary>
    public void ReqPlayBGM()
    {
        PlayBGM();
    }

    public void ReqStopBGM()
    {
        StopBGM();
    }
}
