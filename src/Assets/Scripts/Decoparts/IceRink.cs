/*
 * Runs an ice-rink decoration that hands characters either a skating route or a wandering route,
 * and tracks which entry points are taken in one bitmask. MapUtil reads MapController.m_MapGrid as
 * rows of 30 cells to decide which sides of the rink cell are open and how far an open run of
 * object-free tile-type-910 cells extends. IsUsable reserves a mask bit and returns a RoutineParam
 * for CreateParam. Finish must later clear that same bit. Update registers the rink with
 * TileDecopartsManager under its current map id, and OnDestroy unregisters it.
 */
using UnityEngine;
using System.Collections.Generic;

public class IceRink : DecopartsManager
{
	/// <summary>
	/// SKATE is chosen for the twelve skating entry points, and PANIC for the four wandering entry
	/// points.
	/// </summary>
	public enum Action
	{
		SKATE = 0,
		PANIC,
	}

	/// <summary>
	/// Each value indexes m_EntryPoints and m_ExitPoints and is also a bit in m_UseMask. MAX (12)
	/// is the offset at which the walk entry bits start.
	/// </summary>
	private enum GotoEntryPos
	{
		RIGHT_TOP1,
		RIGHT_TOP2,
		RIGHT_TOP3,
		RIGHT_DOWN1,
		RIGHT_DOWN2,
		RIGHT_DOWN3,
		LEFT_DOWN1,
		LEFT_DOWN2,
		LEFT_DOWN3,
		LEFT_TOP1,
		LEFT_TOP2,
		LEFT_TOP3,
		MAX,
	}

	/// <summary>
	/// The order is a cycle, so each point's two neighbours are the entries just before and after
	/// it. IsUsable picks one of these neighbours as the walk target.
	/// </summary>
	private enum WalkEntryPos
	{
		DOWN = 0,
		LEFT,
		TOP,
		RIGHT,
		MAX
	}

	/// <summary>
	/// Each IsEntryEnable method returns false only when the neighbouring cell on that side has no
	/// object and tile type 910. A cell on the grid edge for that side always returns true.
	/// </summary>
	public static class MapUtil
	{
		/*
		 * スケートリンクへ入場可能かどうか
		 */
		public static bool IsEntryEnableRightTop(int mapId)
		{
			// 1710 - mapId <= 30 holds for mapId 1680 and above, which is the last row, where
			// mapId + 30 would fall outside the grid.
			if(1710 - mapId <= 30){
				return true;
			}
			//右上に入場不可のマスがあったら入場可能
			int idx = mapId + 30;
			if(MapController.m_MapGrid[idx].m_ObjectType == -1
			&& MapController.m_MapGrid[idx].m_TileType == 910){
				return false;
			}
			return true;
		}
		public static bool IsEntryEnableRightDown(int mapId)
		{
			// Column 29 is the last in its row, so mapId + 1 would wrap onto the next row.
			if(mapId%30 == 30 -1){
				return true;
			}
			//右下に入場不可のマスがあったら入場可能
			int idx = mapId + 1;
			if(MapController.m_MapGrid[idx].m_ObjectType == -1
			&& MapController.m_MapGrid[idx].m_TileType == 910){
				return false;
			}
			return true;
		}
		public static bool IsEntryEnableLeftTop(int mapId)
		{
			if(mapId%30 == 0){
				return true;
			}
			//左上
			int idx = mapId - 1;
			if(MapController.m_MapGrid[idx].m_ObjectType == -1
			&& MapController.m_MapGrid[idx].m_TileType == 910){
				return false;
			}
			return true;
		}
		public static bool IsEntryEnableLeftDown(int mapId)
		{
			if(mapId < 30){
				return true;
			}
			//左下
			int idx = mapId - 30;
			if(MapController.m_MapGrid[idx].m_ObjectType == -1
			&& MapController.m_MapGrid[idx].m_TileType == 910){
				return false;
			}
			return true;
		}


		//左上
		public static int RecursionLeftTop(int mapId)
		{
			int startMapId = mapId;
			int startY = startMapId/30;
			int index = startMapId-1;
			int y = index/30;
			while(index >= 0 && startY == y && MapController.m_MapGrid[index].m_ObjectType == -1
				&& MapController.m_MapGrid[index].m_TileType == 910){
				startMapId = index;
				startY = startMapId/30;
				index = startMapId-1;
				y = index/30;
			}
			return startMapId;
		}
		public static int RecursionRightDown(int mapId)
		{
			int startMapId = mapId;
			int startY = startMapId/30;
			int index = startMapId+1;
			int y = index/30;
			// The row test runs before indexing, so the step past cell 1709 (row 57) stops the
			// loop before m_MapGrid is read.
			while(startY == y && MapController.m_MapGrid[index].m_ObjectType == -1
				&& MapController.m_MapGrid[index].m_TileType == 910){
				startMapId = index;
				startY = startMapId/30;
				index = startMapId+1;
				y = index/30;
			}

			return startMapId;

		}
		//左下
		public static int RecursionLeftDown(int mapId)
		{
			int startMapId = mapId;
			int index = startMapId-30;
			while(index >= 0 && MapController.m_MapGrid[index].m_ObjectType == -1
				&& MapController.m_MapGrid[index].m_TileType == 910){
				startMapId = index;
				index = startMapId-30;
			}
			return startMapId;
		}
		//右上
		public static int RecursionRightTop(int mapId)
		{
			int startMapId = mapId;
			int index = startMapId+30;
			// 1710 is the exclusive upper bound of the grid index.
			while(index < 1710 && MapController.m_MapGrid[index].m_ObjectType == -1
				&& MapController.m_MapGrid[index].m_TileType == 910){
				startMapId = index;
				index = startMapId+30;
			}
			return startMapId;
		}
	}

	/// <summary>
	/// Carries one reservation from IsUsable to the character routine. useMask is the single bit
	/// that must be handed back to Finish.
	/// </summary>
	public class RoutineParam
	{
		public int index;
		public int useMask;
		public Action action;
		public Vector3 fromPoint;
		public Vector3 toPoint;
		public int toPointLength;
		public bool toPointIsEnd;
		public float minActionTime;
		public float maxActionTime;
		public int maxWalkIndex;

		public RoutineParam()
		{
		}
	}

	// Use this for initialization
	protected override void Awake ()
	{
		base.Awake();
		// Starts with every entry point free.
		m_UseMask = 0;
	}

	// Update is called once per frame
	protected override void Update ()
	{
		base.Update();
		// m_CachedMapId starts at -1, so the first frame after the object is fixed always
		// registers it. Later moves re-register it under the new id.
		if(objManager.IsFixed() && objManager.m_MapId != m_CachedMapId){
			m_CachedMapId = objManager.m_MapId;
			// update cache
			TileDecopartsManager.GetInstance().UpdateIceRink(objManager.m_MapId, this);
		}
	}

    private void OnDestroy() {
        try {
		    TileDecopartsManager.GetInstance().UnregisterIceRink(this.objManager.m_MapId, this);
        } catch(System.NullReferenceException e) {
            Debug.LogWarning(e.Message);
        }
	}
	/*
	 * エントリーポイントを取得する
	 */
	public override Vector3[] GetEntryPoints()
	{
		// This list is compacted, so its positions match GotoEntryPos only when all four sides are
		// open.
		return GetCheckedEntryPointsList().ToArray();
	}
	/* デコパーツ使用不可かどうか */
	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}
	public override bool IsAllBusy()
	{
		// With 12 entry points and 4 walk points, len is 16 and the mask is 0xFFFF. The rink
		// counts as all busy only when every bit is set.
		int len = m_EntryPoints.Count + m_WalkEntryPoints.Count;
		int useMask = (1 << len) - 1;
		return ((m_UseMask & useMask) == useMask);
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((m_UseMask & (1 << entryPointIndex)) != 0);
	}
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// Entry points are stored relative to the rink, so the character position is made relative
		// before the distance test.
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		if(chara.State == CharacterState.GotoDecoparts){
			// The positional array is used here, so i stays equal to the GotoEntryPos index and to
			// the bit index. Closed sides are left as Vector3.zero and skipped below.
			Vector3[] entryPoints = GetCheckedEntryPoints();
			for(int i = 0; i < entryPoints.Length; i++){
				if(IsBusyByEntryPoint(i)){
					continue;
				}
				if(entryPoints[i] == Vector3.zero){
					continue;
				}
				Vector3 point = entryPoints[i];
				//点
				if((point - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR){
					continue;
				}

				// The skate ends at the far cell of the open run opposite the entry side. The exit
				// point comes from the rink registered at that cell, using the same index i.
				int mapId = GetToIceRinkMapId(i, objManager.m_MapId);
				IceRink ir = TileDecopartsManager.I.GetIceRink(mapId);
				RoutineParam routineParam = new RoutineParam();
				routineParam.index = i;
				routineParam.useMask = (1<<routineParam.index);
				routineParam.fromPoint = point + this.transform.localPosition;
				routineParam.toPoint = ir.m_ExitPoints[i] + ir.transform.localPosition;
				// Counts cells inclusively. For a RIGHT_TOP entry from 95 to 5, the length is
				// (95-5)/30+1 = 4.
				routineParam.toPointLength = GetToIceRinkLength(i, objManager.m_MapId, mapId);
			    routineParam.toPointIsEnd = true;
				routineParam.action = Action.SKATE;
				routineParam.minActionTime = this.m_MinActionTime;
				routineParam.maxActionTime = this.m_MaxActionTime;


				// The bit is set before returning, so the same entry point cannot be handed out
				// twice until Finish clears it.
				m_UseMask |= routineParam.useMask;

				return CreateParam(CharacterState.Decoparts_IceRink, routineParam);
			}
		}
		if(chara.State == CharacterState.Walk){
			Vector3[] walkEntryPoints = m_WalkEntryPoints.ToArray();
			for(int i = 0; i < walkEntryPoints.Length; i++){
				// Wandering is offered only when the rink's own cell holds no object.
				if(MapController.m_MapGrid[objManager.m_MapId].m_ObjectType != -1){
					continue;
				}
				if(IsBusyByEntryPoint(i+(int)GotoEntryPos.MAX)){
					continue;
				}
				Vector3 point = walkEntryPoints[i];
				if((point - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR){
					continue;
				}

				Vector3 walkTargetPoint = Vector3.zero;
				switch(i){
					case (int)WalkEntryPos.DOWN:
						// Random.Range with int arguments excludes the maximum, so this is an even
						// choice between the two neighbouring walk points.
						walkTargetPoint = Random.Range(0, 2) == 0 ? walkEntryPoints[(int)WalkEntryPos.LEFT] : walkEntryPoints[(int)WalkEntryPos.RIGHT];
						break;
					case (int)WalkEntryPos.LEFT:
						walkTargetPoint = Random.Range(0, 2) == 0 ? walkEntryPoints[(int)WalkEntryPos.TOP] : walkEntryPoints[(int)WalkEntryPos.DOWN];
						break;
					case (int)WalkEntryPos.TOP:
						walkTargetPoint = Random.Range(0, 2) == 0 ? walkEntryPoints[(int)WalkEntryPos.RIGHT] : walkEntryPoints[(int)WalkEntryPos.LEFT];
						break;
					case (int)WalkEntryPos.RIGHT:
						walkTargetPoint = Random.Range(0, 2) == 0 ? walkEntryPoints[(int)WalkEntryPos.DOWN] : walkEntryPoints[(int)WalkEntryPos.TOP];
						break;
				}


				RoutineParam routineParam = new RoutineParam();
				// Walk bits sit above the 12 skating bits, so walk point i uses bit 12 + i.
				routineParam.index = i+(int)GotoEntryPos.MAX;
				routineParam.useMask = (1<<routineParam.index);
				routineParam.fromPoint = point + this.transform.localPosition;
				routineParam.toPoint = walkTargetPoint + this.transform.localPosition;
				routineParam.action = Action.PANIC;
				routineParam.maxWalkIndex = m_MaxWalkIndex;


				m_UseMask |= routineParam.useMask;
				return CreateParam(CharacterState.Decoparts_IceRink, routineParam);
			}
		}
		// Null means no free entry point was within ENTRY_DISTANCE_LIMIT_SQR, or the character is
		// in neither handled state.
		return null;
	}
	/* スケートルートのidを取得する */
	private int GetToIceRinkMapId(int index, int mapId)
	{
		// Each side is mapped to the opposite direction of travel: RIGHT_TOP moves by -30,
		// RIGHT_DOWN by -1, LEFT_DOWN by +30, and LEFT_TOP by +1. The search always starts from
		// objManager.m_MapId, not from the mapId parameter.
		switch(index){
		case (int)GotoEntryPos.RIGHT_TOP1:
		case (int)GotoEntryPos.RIGHT_TOP2:
		case (int)GotoEntryPos.RIGHT_TOP3:
			return MapUtil.RecursionLeftDown(objManager.m_MapId);
		case (int)GotoEntryPos.RIGHT_DOWN1:
		case (int)GotoEntryPos.RIGHT_DOWN2:
		case (int)GotoEntryPos.RIGHT_DOWN3:
			return MapUtil.RecursionLeftTop(objManager.m_MapId);
		case (int)GotoEntryPos.LEFT_DOWN1:
		case (int)GotoEntryPos.LEFT_DOWN2:
		case (int)GotoEntryPos.LEFT_DOWN3:
			return MapUtil.RecursionRightTop(objManager.m_MapId);
		case (int)GotoEntryPos.LEFT_TOP1:
		case (int)GotoEntryPos.LEFT_TOP2:
		case (int)GotoEntryPos.LEFT_TOP3:
			return MapUtil.RecursionRightDown(objManager.m_MapId);
		}
		return mapId;
	}
	private int GetToIceRinkLength(int index, int fromMapId, int toMapId)
	{
		// When the run has no further open cell, the route is one cell long.
		if(fromMapId == toMapId){
			return 1;
		}

		switch(index){
			case (int)GotoEntryPos.RIGHT_TOP1:
			case (int)GotoEntryPos.RIGHT_TOP2:
			case (int)GotoEntryPos.RIGHT_TOP3:
				return (fromMapId-toMapId)/30+1;
			case (int)GotoEntryPos.RIGHT_DOWN1:
			case (int)GotoEntryPos.RIGHT_DOWN2:
			case (int)GotoEntryPos.RIGHT_DOWN3:
				return (fromMapId-toMapId)+1;
			case (int)GotoEntryPos.LEFT_DOWN1:
			case (int)GotoEntryPos.LEFT_DOWN2:
			case (int)GotoEntryPos.LEFT_DOWN3:
				return (toMapId-fromMapId)/30+1;
			case (int)GotoEntryPos.LEFT_TOP1:
			case (int)GotoEntryPos.LEFT_TOP2:
			case (int)GotoEntryPos.LEFT_TOP3:
				return (toMapId-fromMapId)+1;
		}
		return 1;
	}

	public void Finish(int useMask)
	{
		// This clears only the bits passed in, so other characters' reservations stay in place.
		m_UseMask &= (~useMask);
	}


	/*
	 * スケートリンク入口座標とデコパーツの入場
	 */
	private List<Vector3> GetCheckedEntryPointsList()
	{
		List<Vector3> entryPoints = new List<Vector3>();
		// No side is offered when the rink cell itself holds an object, and an empty list is
		// returned.
		if(MapController.m_MapGrid[objManager.m_MapId].m_ObjectType == -1){
			if(MapUtil.IsEntryEnableRightTop(objManager.m_MapId)){
				entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.RIGHT_TOP1]);
				entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.RIGHT_TOP2]);
				entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.RIGHT_TOP3]);
			}
			if(MapUtil.IsEntryEnableRightDown(objManager.m_MapId)){
				entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.RIGHT_DOWN1]);
				entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.RIGHT_DOWN2]);
				entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.RIGHT_DOWN3]);
			}
			if(MapUtil.IsEntryEnableLeftDown(objManager.m_MapId)){
				entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.LEFT_DOWN1]);
				entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.LEFT_DOWN2]);
				entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.LEFT_DOWN3]);
			}
			if(MapUtil.IsEntryEnableLeftTop(objManager.m_MapId)){
				entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.LEFT_TOP1]);
				entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.LEFT_TOP2]);
				entryPoints.Add(m_EntryPoints[(int)GotoEntryPos.LEFT_TOP3]);
			}
		}

		return entryPoints;
	}

	/*
	 * スケートリンク入口座標とデコパーツの入場
	 */
	private Vector3[] GetCheckedEntryPoints()
	{
		// Unlike the list version, disabled slots stay at Vector3.zero, so the index keeps
		// matching GotoEntryPos.
		Vector3[] entryPoints = new Vector3[(int)GotoEntryPos.MAX];
		if(MapController.m_MapGrid[objManager.m_MapId].m_ObjectType == -1){
			if(MapUtil.IsEntryEnableRightTop(objManager.m_MapId)){
				entryPoints[(int)GotoEntryPos.RIGHT_TOP1] = m_EntryPoints[(int)GotoEntryPos.RIGHT_TOP1];
				entryPoints[(int)GotoEntryPos.RIGHT_TOP2] = m_EntryPoints[(int)GotoEntryPos.RIGHT_TOP2];
				entryPoints[(int)GotoEntryPos.RIGHT_TOP3] = m_EntryPoints[(int)GotoEntryPos.RIGHT_TOP3];
			}
			if(MapUtil.IsEntryEnableRightDown(objManager.m_MapId)){
				entryPoints[(int)GotoEntryPos.RIGHT_DOWN1] = m_EntryPoints[(int)GotoEntryPos.RIGHT_DOWN1];
				entryPoints[(int)GotoEntryPos.RIGHT_DOWN2] = m_EntryPoints[(int)GotoEntryPos.RIGHT_DOWN2];
				entryPoints[(int)GotoEntryPos.RIGHT_DOWN3] = m_EntryPoints[(int)GotoEntryPos.RIGHT_DOWN3];
			}
			if(MapUtil.IsEntryEnableLeftDown(objManager.m_MapId)){
				entryPoints[(int)GotoEntryPos.LEFT_DOWN1] = m_EntryPoints[(int)GotoEntryPos.LEFT_DOWN1];
				entryPoints[(int)GotoEntryPos.LEFT_DOWN2] = m_EntryPoints[(int)GotoEntryPos.LEFT_DOWN2];
				entryPoints[(int)GotoEntryPos.LEFT_DOWN3] = m_EntryPoints[(int)GotoEntryPos.LEFT_DOWN3];
			}
			if(MapUtil.IsEntryEnableLeftTop(objManager.m_MapId)){
				entryPoints[(int)GotoEntryPos.LEFT_TOP1] = m_EntryPoints[(int)GotoEntryPos.LEFT_TOP1];
				entryPoints[(int)GotoEntryPos.LEFT_TOP2] = m_EntryPoints[(int)GotoEntryPos.LEFT_TOP2];
				entryPoints[(int)GotoEntryPos.LEFT_TOP3] = m_EntryPoints[(int)GotoEntryPos.LEFT_TOP3];
			}
		}

		return entryPoints;
	}

    /* エディタ上でスケートリンクのエントリーポイントを表示するかどうか false を指定すると隠す。*/
	public bool m_EditorIsShowEntryPoints;
	/* スケートリンクの逆回りエントリーポイント */
	public List<Vector3> m_EntryPoints;
	
    /* エディタ上でスケートリンクのエグジットポイントを表示するかどうか false を指定すると隠す。*/
	public bool m_EditorIsShowExitPoints;
	/* スケートリンクの逆回りエントリーポイント */
	public List<Vector3> m_ExitPoints;

	/* エディタ上でスケートリンクのエントリーポイントを表示するかどうか false を指定すると隠す。*/
	public bool m_EditorIsShowWalkEntryPoints;
	/* スケートリンクの徘徊エントリー */
	public List<Vector3> m_WalkEntryPoints;
	/* スケートリンク上の滞在時間下限値(秒) */
	public float m_MinActionTime;
	/* スケートリンク上の滞在時間上限値(秒) */
	public float m_MaxActionTime;
	/* スケートリンク上の徘徊最大数 */
	public int m_MaxWalkIndex;


	/// <summary>
	/// Bits 0–11 reserve the skating entry points and bits 12 and up reserve the walk entry points.
	/// A set bit means the point is in use.
	/// </summary>
	private int m_UseMask;

    /// <summary>
    /// -1 never matches a map id read in Update, so registration is forced on the first fixed
    /// frame.
    /// </summary>
    private int m_CachedMapId = -1;
}
