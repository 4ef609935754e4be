/*
 * Lets characters claim one of the configured routes (entry point, action points, exit point) and
 * tracks which routes are taken. IsUsable picks the first free route whose entry point lies near
 * the character, marks it busy and hands CreateParam a RoutineParam with turn-corrected points.
 * Finish(int) releases one claim and Finish() releases all of them. Routes 0 and 1 are claimed and
 * released together and add two to enteringCount. Awake must fill isEntry before any other method
 * indexes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SakuraAndPond :DecopartsManager
{
    //ルート情報
    public class RoutineParam
    {
        /// <summary>
        /// Position of the claimed route in actionRoute; Finish(int) expects this value back.
        /// </summary>
        public int entryIndex;
        public Vector3 entryPoint;
        public List<Vector3> actionPoint;
        public Vector3 exitPoint;
    }

    /// <summary>
    /// The values double as route indices: route 0 is the bridge, route 1 the stepping stones.
    /// </summary>
    public enum ActionType
    {
        WALK_BRIDGE,	//橋
        JUMP_STONE,		//飛び石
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
    /// <summary>
    /// One busy flag per route, added in Awake in the same order as actionRoute.
    /// </summary>
    private List<bool> isEntry = new List<bool>();
    /// <summary>
    /// Sum of active claims; a bridge or stone claim adds 2, one for each locked route.
    /// </summary>
    private int enteringCount;
    [SerializeField] private CharacterState changeState = CharacterState.Decoparts_SakuraAndPond;
    public float m_ActionTimeJumpStone = 1f;

	//【オーバーライド設定】ロジック(DecopartsManager)
	//入り口を取得（オブジェクト管理側から優先度降順で呼ばれます）
	public override Vector3[] GetEntryPoints()
    {
		// Kept in route order so that array position equals the route index used by IsUsable and
		// IsBusyByEntryPoint.
		var entries = new List<Vector3>();
		foreach( var route in actionRoute ){
			entries.Add(route.entryPoint);
		}
        return RevisionTurn(entries.ToArray());
    }

	//【オーバーライド設定】ロジック(DecopartsManager)
	//ビジー状態取得（オブジェクト管理側から優先度降順で呼ばれます）
	public override bool IsBusy()
    {
        return (enteringCount > 0);
    }
   
	//【オーバーライド設定】ロジック(DecopartsManager)
	/// <summary>
	/// 全エントリー座標を使用しているかどうかチェック
	/// </summary>
	/// <returns>true:全面使用中 </returns>
	public override bool IsAllBusy()
    {
        // With 3 routes, a bridge claim sets the count to 2 (not all busy); a claim on route 2
        // then makes it 3, and every route is busy.
        return enteringCount >= actionRoute.Count;
    }

	//【オーバーライド設定】ロジック(DecopartsManager)
	/// <summary>
	/// エントリー座標のビジー状態を取得
	/// </summary>
	/// <param name="entryPointIndex">エントリー番号</param>
	/// <returns></returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return isEntry[entryPointIndex];
    }

    /// <summary>
    /// 使用を終了し初期状態にする
    /// </summary>
    public void Finish()
    {
        enteringCount = 0;
        for (var i = 0; i < actionRoute.Count; i++)
        {
            isEntry[i] = false;
        }
    }

    /// <summary>
    /// すべての行動の完了。
    /// </summary>
    /// <param name="index"></param>
    public void Finish(int index)
    {
        // This decrement and the extra one below undo the two increments IsUsable makes for a
        // bridge or stone claim.
        enteringCount--;
        if (index == (int)ActionType.WALK_BRIDGE ||
            index == (int)ActionType.JUMP_STONE)
        {//二連予約は行わない
            isEntry[(int)ActionType.WALK_BRIDGE] = false;
            isEntry[(int)ActionType.JUMP_STONE] = false;
            enteringCount--;
        }
        else
        {
            isEntry[index] = false;
        }
    }

	//【オーバーライド設定】ロジック(DecopartsManager)
	protected override void Awake()
	{
		base.Awake();
        //定数の初期化
        enteringCount = 0;
        for (var i = 0; i < actionRoute.Count; i++)
        {//ステージ側から見たビジー管理
            isEntry.Add(false);
        }
    }

	//【オーバーライド設定】ロジック(DecopartsManager)
	protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        //橋と飛び石の登録を行う
        var charPosition = chara.transform.localPosition - transform.localPosition;
        for (int index = 0; index < actionRoute.Count; index++)
        {
            if (isEntry[index])
            {
                continue;
            }
            var entryPoint = GetEntryPoints()[index];
            List<Vector3> actionPoints = actionRoute[index].actionPoint;
            var exitPoint = actionRoute[index].exitPoint;
            // Routes whose entry point is farther away than the shared distance limit are skipped.
            if ((entryPoint - charPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }
            // Taking either the bridge or the stones locks both routes.
            if (index == (int)ActionType.WALK_BRIDGE ||
                index == (int)ActionType.JUMP_STONE)
            {//二連予約は行わない
                isEntry[(int)ActionType.WALK_BRIDGE] = true;
                isEntry[(int)ActionType.JUMP_STONE] = true;
                enteringCount++;
            }
            else
            {
                isEntry[index] = true;
            }
            enteringCount++;
            //座標を変換してパラメータを作成
            var param = new RoutineParam();
            param.entryIndex = index;
			param.entryPoint =  entryPoint ;
			var paramActionPoint = new List<Vector3>();
			for (var i = 0; i < actionPoints.Count; i++)
			{
				// Action and exit points go through RevisionTurn here; entryPoint already came
				// corrected from GetEntryPoints.
				paramActionPoint.Add(RevisionTurn(actionPoints[i]));
			}
            param.actionPoint = paramActionPoint;
            param.exitPoint = RevisionTurn(exitPoint);
            return CreateParam(changeState, param);
        }

        return null;
    }

    /// <summary>
    /// アニメーション中かどうか
    /// </summary>
    /// <returns></returns>
    public bool IsAnimating()
    {
        return animation.isPlaying;
    }
}
