/*
 * Seats characters on a palette and records, in the bitmask mixed, which paint colours they have
 * slid through. SetPaint records a colour and shows its trail. When the last user finishes, every
 * trail is hidden and the mix is cleared.
 */
using UnityEngine;

/// <summary>
/// パレットシート（座る・絵の具の上を滑ると色が混ざる）
/// </summary>
public class PaletteSeat : SeatDecoparts
{
	public class RoutineParam
	{
		public Vector3	entryPoint;		// 以下すべて絶対位置
		public Vector3	middlePoint;
		public Vector3	actionPoint;
		public Vector3	centerPoint;
		public Vector3	tumblePoint;
		public Vector3	slipPoint;
		public Vector3	exitPoint;
		public float	minSitTime;
		public float	maxSitTime;
		public int		useFlag;
	}

	[SerializeField] Vector3[]		middlePoints;
	[SerializeField] Vector3[]		sitPoints;
	[SerializeField] Vector3[]		slipPoints;
	[SerializeField] Vector3		centerPoint;
	[SerializeField] Vector3		tumblePoint;
	[SerializeField] Vector3		exitPoint;
	[SerializeField] float			minSitTime = 5f;
	[SerializeField] float			maxSitTime = 10f;
	[SerializeField] GameObject[]	paintObjects;	// 滑った絵の具の跡（色ごと）
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_PaletteSeat;

	/// <summary>
	/// Bit i set means paintObjects[i] has been shown; each index passed to SetPaint must be a
	/// valid paintObjects index.
	/// </summary>
	int mixed;

	protected override void Awake()
	{
		base.Awake();
		_ResetPaint();
	}

	void _ResetPaint()
	{
		mixed = 0;
		foreach (var paint in paintObjects)
			paint.SetActive(false);
	}

	/// <summary>
	/// 滑った色をパレットに混ぜる
	/// </summary>
	public void SetPaint(int index)
	{
		mixed |= 1 << index;
		paintObjects[index].SetActive(true);
	}

	public int GetMixedColorCount()
	{
		int count = 0;
		// Counts the set bits: mixed = 0b1011 gives 3.
		for (int bits = mixed; bits != 0; bits >>= 1)
			count += bits & 1;
		return count;
	}

	/// <summary>
	/// Declared with new, so only calls made through a PaletteSeat reference reach this reset.
	/// </summary>
	public new void Finish(int useFlag)
	{
		base.Finish(useFlag);
		if (used == 0)
			_ResetPaint();
	}

	protected override Param IsUsable(Character chara)
	{
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		// Entry, middle, sit and slip points come from seat i, while the centre, tumble and exit
		// points are shared by every seat.
		param.entryPoint	= TransformPoint(entryPoints[i]);
		param.middlePoint	= TransformPoint(middlePoints[i]);
		param.actionPoint	= TransformPoint(sitPoints[i]);
		param.slipPoint		= TransformPoint(slipPoints[i]);
		param.centerPoint	= TransformPoint(centerPoint);
		param.tumblePoint	= TransformPoint(tumblePoint);
		param.exitPoint		= TransformPoint(exitPoint);
		param.minSitTime	= minSitTime;
		param.maxSitTime	= maxSitTime;
		// This is seat i's flag (seat 2 gives 4), which the state later hands back to Finish.
		param.useFlag		= 1 << i;
		return CreateParam(changeState, param);
	}
}
