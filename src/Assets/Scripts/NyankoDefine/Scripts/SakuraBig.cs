/*
 * Assigns each character one of the tree's action routes. isEntry marks the routes in use and
 * enteringCount counts them; IsUsable takes the first free route whose entry point is near, and
 * Finish(index) gives it back. Subclasses such as SchoolGate reuse this through the protected
 * changeState.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 大きな桜の木（木の下で座る・木の上で座る・木の上で跳ねる・走り回る）
/// </summary>
public class SakuraBig : DecopartsManager
{
	//ルート情報
	public class RoutineParam
	{
		public int entryIndex;
		public Vector3 entryPoint;
		public List<Vector3> actionPoint;
		public Vector3 exitPoint;
	}

	public enum ActionType
	{
		SIT_UNDER_TREE,	//木下に座る
		SIT_TOP_TREE,	//木上に座る
		JUMP_TOP_TREE,	//木上でジャンプ
		RUNNING,		//走り回る
		END,
	};

	[System.Serializable]
	public class ActionRoute
	{
		public Vector3 entryPoint;
		public List<Vector3> actionPoint;
		public Vector3 exitPoint;
	}

	[SerializeField] private List<ActionRoute> actionRoute;
	[SerializeField] protected CharacterState changeState = CharacterState.Decoparts_SakuraBig;
	protected bool[] isEntry;
	protected int enteringCount;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(actionRoute.ConvertAll(route => route.entryPoint).ToArray());
	}

	public override bool IsBusy() { return enteringCount > 0; }
	public override bool IsAllBusy() { return enteringCount >= actionRoute.Count; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return isEntry[entryPointIndex]; }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	protected override void Awake()
	{
		base.Awake();
		// Creates isEntry before any busy query reads it.
		Finish();
	}

	/// <summary>
	/// 使用を終了し初期状態にする
	/// </summary>
	public void Finish()
	{
		enteringCount = 0;
		isEntry = new bool[actionRoute.Count];
	}

	/// <summary>
	/// 行動の完了
	/// </summary>
	public void Finish(int index)
	{
		// Ignores an index that is already free, so repeated calls cannot drive enteringCount
		// below the number of routes in use.
		if (!isEntry[index])
			return;
		isEntry[index] = false;
		enteringCount--;
	}

	protected override Param IsUsable(Character chara)
	{
		// Returns early when every route is taken, before any distance is computed.
		if (IsAllBusy())
			return null;

		var charPosition = chara.transform.localPosition - transform.localPosition;
		for (int index = 0; index < actionRoute.Count; index++) {
			if (isEntry[index])
				continue;
			var entryPoint = RevisionTurn(actionRoute[index].entryPoint);
			if ((entryPoint - charPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

			isEntry[index] = true;
			enteringCount++;
			//座標を変換してパラメータを作成（ステート側で書き換えるので毎回作る）
			var param = new RoutineParam();
			param.entryIndex = index;
			param.entryPoint = entryPoint;
			// ConvertAll builds a new list, so the serialized actionRoute points stay untouched.
			param.actionPoint = actionRoute[index].actionPoint.ConvertAll(point => RevisionTurn(point));
			param.exitPoint = RevisionTurn(actionRoute[index].exitPoint);
			return CreateParam(changeState, param);
		}
		return null;
	}
}
