/*
 * Runs the school, where characters enter by one door, each takes a window route, acts at its
 * window and leaves. IsUsable claims the lowest free route bit in used and builds a RoutineParam
 * from that route's paths, and Finish(pointIndex) frees it. Door and window art are shared, so the
 * open calls count requests and the close calls hide them only when the count runs out. Finish()
 * resets all of it.
 */
using UnityEngine;

/// <summary>
/// 学校（入って窓辺でアクションして出てくる）
/// </summary>
public class School : DecopartsManager
{
	public class RoutineParam
	{
		public int			pointIndex;
		public Vector3		entryPoint;		// 以下すべて相対位置
		public Vector3[]	inPoints;		// 入る経路
		public Vector3[]	outPoints;		// 出る経路
		public Vector3		actionWaitPoint;
		public Vector3		actionPoint;	// 窓辺
		public Vector3		exitPoint;
		public CharaAnime	anime;			// 窓辺でのアクション
		public float		minActionTime;
		public float		maxActionTime;
	}

	[System.Serializable]
	public class ActionRoute
	{
		public Vector3[]	inPoints;
		public Vector3[]	outPoints;
		public Vector3		actionWaitPoint;
		public Vector3		actionPoint;
		public GameObject	openWindow;
		public GameObject	closeWindow;
	}

	[SerializeField] Vector3		entryPoint;
	[SerializeField] Vector3		exitPoint;
	[SerializeField] ActionRoute[]	routes;		// 窓ごと
	[SerializeField] CharaAnime[]	animes = { CharaAnime.Turn };
	[SerializeField] float			minActionTime = 5f;
	[SerializeField] float			maxActionTime = 10f;
	[SerializeField] GameObject		openDoorObject;
	[SerializeField] GameObject		closeDoorObject;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_School;

	int used;
	int openDoorCount;
	int openWindowCount;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(new Vector3[] { entryPoint }); }
	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy()
	{
		// One bit per route; e.g. three routes give mask 7, and the school is full when all three
		// bits are set.
		int mask = (1 << routes.Length) - 1;
		return (used & mask) == mask;
	}
	/// <summary>
	/// With only one entry, any entry is busy just when every route is taken.
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return IsAllBusy(); }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	protected override void Awake()
	{
		base.Awake();
		// Starts with no routes taken and the door and windows shown closed.
		Finish();
	}

	public void OpenDoor()
	{
		++openDoorCount;
		openDoorObject.SetActive(true);
		closeDoorObject.SetActive(false);
	}

	public void CloseDoor()
	{
		// Closes only when the count reaches zero; e.g. two opens and one close keep the door
		// open.
		if (--openDoorCount > 0)
			return;
		// Reset so extra closes do not leave the count negative.
		openDoorCount = 0;
		openDoorObject.SetActive(false);
		closeDoorObject.SetActive(true);
	}

	public void OpenWindow()
	{
		++openWindowCount;
		_SetWindow(true);
	}

	public void CloseWindow()
	{
		if (--openWindowCount > 0)
			return;
		openWindowCount = 0;
		_SetWindow(false);
	}

	/// <summary>
	/// All windows change together, not only the one in use.
	/// </summary>
	void _SetWindow(bool open)
	{
		foreach (var route in routes) {
			route.openWindow.SetActive(open);
			route.closeWindow.SetActive(!open);
		}
	}

	public void Finish(int pointIndex)
	{
		used &= ~(1 << pointIndex);
	}

	/// <summary>
	/// 全員分を解除して扉と窓を閉じる
	/// </summary>
	public void Finish()
	{
		used = 0;
		// Setting 1 first lets CloseDoor count down to zero and show the closed art.
		openDoorCount = 1;
		CloseDoor();
		openWindowCount = 1;
		CloseWindow();
	}

	protected override Param IsUsable(Character chara)
	{
		// Tested first so the search below is certain to find a free bit within routes.
		if (IsAllBusy())
			return null;
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		if ((RevisionTurn(entryPoint) - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			return null;

		int i = 0;
		while ((used & (1 << i)) != 0) ++i;
		used |= 1 << i;
		ActionRoute route = routes[i];
		RoutineParam param = new RoutineParam();
		param.pointIndex		= i;
		param.entryPoint		= RevisionTurn(entryPoint);
		param.inPoints			= RevisionTurn(route.inPoints);
		param.outPoints			= RevisionTurn(route.outPoints);
		param.actionWaitPoint	= RevisionTurn(route.actionWaitPoint);
		param.actionPoint		= RevisionTurn(route.actionPoint);
		param.exitPoint			= RevisionTurn(exitPoint);
		// Integer Range excludes the upper bound, so each entry of animes can be picked.
		param.anime				= animes[Random.Range(0, animes.Length)];
		param.minActionTime		= minActionTime;
		param.maxActionTime		= maxActionTime;
		return CreateParam(changeState, param);
	}
}
