/*
 * Runs a ski area shared by up to maxUser characters. IsUsable hands out one bit of used per
 * character together with the lift-boarding points, and Finish returns that bit. Characters queue
 * through WaitPoint, WaitCheck and FreeLiftWaitCharacter, which keep waitCharacters as a
 * front-to-back slot array that may contain gaps. Each frame, Update moves every SkiLift along the
 * same turned stop points and counts each ChangeClothInfo.time down toward zero.
 */
using UnityEngine;

/// <summary>
/// スキー場（列に並び、リフトで登って、コースを滑り降りる）
/// </summary>
public class Ski : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3	subridewaitPoint;	// 乗り場の手前（相対位置）
		public Vector3	ridewaitPoint;		// 乗り場（相対位置）
		public int		useFlag;
	}

	/// <summary>
	/// 着替え（ウェア）ごとのコース選び：最後に選ばれてからの時間が短いものは選ばれない
	/// </summary>
	[System.Serializable]
	public class ChangeClothInfo
	{
		public int		Index;
		public float	time;
	}

	/// <summary>
	/// 滑るコースの一点
	/// </summary>
	[System.Serializable]
	public class SpurRouteInfo
	{
		public Vector3		Point;
		public CharaAnime	AnimeKind;
		public float		TimeLength;
		public bool			Loop;
		public bool			Anger;		// 先頭に置くと、滑り終わりに怒る
	}

	[SerializeField] public Vector3[]	entryPoints;
	[SerializeField] Vector3[]			waitPoints;			// 並ぶ列（先頭が 0）
	[SerializeField] Vector3			subridewaitPoint;
	[SerializeField] Vector3			ridewaitPoint;
	[SerializeField] public Vector3		sitOffSet;			// リフトに座る位置
	[SerializeField] public SkiLift[]	skiLift;
	[SerializeField] Vector3[]			liftPoints;			// リフトが止まるポイント
	[SerializeField] int				liftArrivePointNum = 8;
	[SerializeField] public ChangeClothInfo[] changeClothes;
	[SerializeField] public SpurRouteInfo[] spurRoute01_01;
	[SerializeField] public SpurRouteInfo[] spurRoute01_02;
	[SerializeField] public SpurRouteInfo[] spurRoute01_03;
	[SerializeField] public SpurRouteInfo[] spurRoute01_04;
	[SerializeField] public SpurRouteInfo[] spurRoute02_01;
	[SerializeField] public SpurRouteInfo[] spurRoute02_02;
	[SerializeField] public SpurRouteInfo[] spurRoute02_03;
	[SerializeField] public SpurRouteInfo[] spurRoute02_04;
	[SerializeField] public SpurRouteInfo[] spurRoute03_01;
	[SerializeField] public SpurRouteInfo[] spurRoute03_02;
	[SerializeField] public SpurRouteInfo[] spurRoute03_03;
	[SerializeField] public SpurRouteInfo[] spurRoute03_04;
	[SerializeField] int				maxUser = 8;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_Ski;

	[HideInInspector] public Character	waitCharacter;	// 乗り場に向かってよいキャラ

	Character[] waitCharacters;		// 列のどこに誰がいるか
	int used;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy()
	{
		// Only the low maxUser bits count. With maxUser = 8 the mask is 255, so all eight flags
		// must be set.
		int mask = (1 << maxUser) - 1;
		return (used & mask) == mask;
	}
	/// <summary>
	/// The index is ignored: each entry point is busy exactly when every user flag is taken.
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return IsAllBusy(); }
	public override bool IsPlayingAnimation() { return false; }

	protected override void Awake()
	{
		base.Awake();
		used = 0;
		// One slot per wait point. The array must be created here before any queue call reads it.
		waitCharacters = new Character[waitPoints.Length];
	}

	protected override void Update()
	{
		base.Update();
		// Computed once per frame and shared by every lift.
		Vector3[] points = RevisionTurn(liftPoints);
		foreach (var lift in skiLift)
			lift.UpdateLift(points, liftArrivePointNum);
		// Clamped so the time stops at zero instead of going negative.
		foreach (var cloth in changeClothes)
			cloth.time = Mathf.Max(0f, cloth.time - Time.deltaTime);
	}

	/// <summary>
	/// 列の空いている一番前に並ぶ（並べなければ success は false）
	/// </summary>
	public Vector3 WaitPoint(Character chara, ref bool success)
	{
		// A character already in line keeps its slot, so repeated calls don't queue it twice.
		// Otherwise it takes the lowest empty slot, which is the one nearest the front.
		int index = WaitPointNumber(chara);
		if (index < 0)
			index = System.Array.IndexOf(waitCharacters, null);
		success = index >= 0;
		if (!success)
			return Vector3.zero;
		waitCharacters[index] = chara;
		return RevisionTurn(waitPoints[index]);
	}

	/// <summary>
	/// 列の何番目か（並んでいなければ -1）
	/// </summary>
	public int WaitPointNumber(Character chara)
	{
		return System.Array.IndexOf(waitCharacters, chara);
	}

	/// <summary>
	/// 前が空いたか
	/// </summary>
	public bool WaitCheck(Character chara)
	{
		int index = WaitPointNumber(chara);
		// Slot 0 is the front and always returns false. A character moves up only when the slot
		// directly ahead is empty; for example, the line [A, null, B] gives true for B.
		return index > 0 && waitCharacters[index - 1] == null;
	}

	/// <summary>
	/// 列から抜ける
	/// </summary>
	public void FreeLiftWaitCharacter(Character chara)
	{
		int index = WaitPointNumber(chara);
		if (index >= 0)
			waitCharacters[index] = null;
	}

	public void Finish(int useFlag)
	{
		// Clears only the given bits, so other users keep theirs.
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
			return null;

		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++) {
			if ((RevisionTurn(entryPoints[i]) - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

			// Takes the lowest clear bit; for example, used = 0b0101 gives n = 1 and useFlag 2.
			// The IsAllBusy guard above keeps n below maxUser, so the loop ends.
			int n = 0;
			while ((used & (1 << n)) != 0) ++n;
			RoutineParam param = new RoutineParam();
			param.useFlag			= 1 << n;
			param.subridewaitPoint	= RevisionTurn(subridewaitPoint);
			param.ridewaitPoint		= RevisionTurn(ridewaitPoint);
			used |= param.useFlag;
			return CreateParam(changeState, param);
		}
		return null;
	}
}
