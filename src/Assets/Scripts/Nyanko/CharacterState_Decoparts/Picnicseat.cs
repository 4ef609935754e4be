/*
 * Reserves one sleep spot per character on the sheet. sleeps holds one flag per sleep point,
 * IsUsable sets the first free flag whose entry point is near the character, and Finish clears it
 * by index.
 */
using UnityEngine;

/// <summary>
/// ピクニックシート（寝転んで昼寝）
/// </summary>
public class Picnicseat : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3	entryPoint;
		public Vector3	sleepPoint;
		public int		index;
		public float	minSleepTime;
		public float	maxSleepTime;
	}

	[SerializeField] Vector3[]	entryPoints;
	[SerializeField] Vector3[]	sleepPoints;
	[SerializeField] float		minSleepTime = 10f;	// 滞在時間下限
	[SerializeField] float		maxSleepTime = 20f;	// 滞在時間上限
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_Picnicseat;

	/// <summary>
	/// entryPoints is read with the same index, so it needs at least as many entries as
	/// sleepPoints.
	/// </summary>
	bool[] sleeps;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return System.Array.IndexOf(sleeps, true) >= 0; }
	/// <summary>
	/// With no sleep points this reports all busy, while IsBusy reports not busy.
	/// </summary>
	public override bool IsAllBusy() { return System.Array.IndexOf(sleeps, false) < 0; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return sleeps[entryPointIndex]; }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	protected override void Awake()
	{
		base.Awake();
		sleeps = new bool[sleepPoints.Length];
	}

	/// <summary>
	/// n is the index the param carried in rp.index.
	/// </summary>
	public void Finish(int n)
	{
		sleeps[n] = false;
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < sleepPoints.Length; ++i) {
			if (sleeps[i]) continue;
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			if ((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

			sleeps[i] = true;
			RoutineParam rp = new RoutineParam();
			rp.entryPoint	= entryPoint;
			rp.sleepPoint	= RevisionTurn(sleepPoints[i]);
			rp.index		= i;
			rp.minSleepTime	= minSleepTime;
			rp.maxSleepTime	= maxSleepTime;
			return CreateParam(changeState, rp);
		}
		return null;
	}
}
