/*
 * Manages a fountain deco whose entry points are tracked as bits in used. IsUsable finds the first
 * free entry point within range of the character and sets its bit. It then packs that entry's
 * middle and action points, action type, sit time and start timing, together with settings shared
 * by all entries, into a RoutineParam. Finish clears the bit that comes back as useFlag. Without
 * simultaneousUse, any set bit blocks the whole fountain; with it, each entry point is reserved on
 * its own.
 */
using UnityEngine;

/// <summary>
/// チョコレートファウンテンデコ。
/// </summary>
public class ChocolateFountain : DecopartsManager
{
	/// <summary>
	/// 同時使用できる？
	/// </summary>
	[SerializeField] private bool simultaneousUse;

	/// <summary>
	/// 入場 / 退場ポイント。
	/// </summary>
	[SerializeField] public Vector3[] entryPoints;

	/// <summary>
	/// 中間地点。
	/// </summary>
	[SerializeField] public Vector3[] middlePoints;

	/// <summary>
	/// アクションするポイント。
	/// </summary>
	[SerializeField] public Vector3[] actionPoints;

	/// <summary>
	/// どういうアクションをするか。
	/// </summary>
	[SerializeField] private ActionType[] ActionTypes;

	/// <summary>
	/// 座る長さ。
	/// </summary>
	[SerializeField] private float[] sitTimes;

	/// <summary>
	/// 何秒後に噴水から降りるか。.
	/// </summary>
	[SerializeField] private float[] sitStartTimings;

	/// <summary>
	/// 噴水から降りた時に使用する波紋.
	/// </summary>
	[SerializeField] private GameObject m_Ripple;


	/// <summary>
	/// 何分の1の確率で握手コンボ発生.
	/// </summary>
	[SerializeField] private float shakeHandParsent = 0.5f;

	/// <summary>
	/// 1分以内に同一噴水に二度目が発生する時、時間が短い座り、長い座りに置き換わる時間
	/// </summary>
	[SerializeField] private float minSitTime = 5.0f;
	[SerializeField] private float maxSitTime = 10.0f;

	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_ChocolateFountain;

	public enum ActionType
	{
		SitAround,
		SitSide,
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public float shakeHandParsent;
		public float actionTime;
		public float actionStartTiming;
		public GameObject ripple;
		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
	}

	/// <summary>
	/// 使われているポイント。
	/// </summary>
	private int used;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	//************************************

	/// <summary>
	/// 一つでも使われてる？
	/// </summary>
	public override bool IsBusy()
	{
		return (used != 0);
	}

	/// <summary>
	/// 全て使われてる？
	/// </summary>
	public override bool IsAllBusy()
	{
		// With three entry points and simultaneousUse, the fountain is all busy only when used
		// equals 0b111 (7). Without simultaneousUse, any nonzero value counts as all busy.
		return (!simultaneousUse && used != 0 || simultaneousUse && used == (1 << entryPoints.Length) - 1);
	}

	/// <summary>
	/// うんこってる人が居る？
	/// うんこってる人が居なくても入場したマンドラがまだつっこんでくることがあるので思いとどまる。
	/// </summary>
	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	/// <summary>
	/// ポイントに対して忙しい？
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Tests the bit for this index; index 2 checks the value 4.
		if (simultaneousUse) return (((1 << entryPointIndex) & used) != 0);
		return (used != 0);
	}


	//************************************

	protected override void Awake()
	{
		base.Awake();

		used = 0;
	}

	/// <summary>
	/// 終わった人。
	/// </summary>
	public void Finish(int useFlag)
	{
		// Clears only the given bits, so other characters' reservations stay in place.
		used &= ~useFlag;
	}

	/// <summary>
	/// 入場できる？
	/// </summary>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (!simultaneousUse && used != 0) return null;

		// The position is taken relative to the fountain's local position, so entry points are
		// compared as offsets from the fountain in the same parent space.
		Vector3 charaLPos = chara.transform.localPosition - this.transform.localPosition;
		// ここから見た pivot ってことね

		for (int iEntry = 0; iEntry < entryPoints.Length; ++iEntry)
		{
			// この入場ポイント。
			Vector3 curEntry = RevisionTurn(entryPoints[iEntry]);

			// ※このエントリーポイントのエントリー地点が誰かに使われてたら次
			int curUsed = 1 << iEntry;
			// Each entry point owns bit 1 << iEntry; a reserved entry is skipped.
			if ((curUsed & used) != 0) continue;

			if ((curEntry - charaLPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
			// 使用するには遠すぎる次。

			used |= curUsed;
			// 使った。

			// お使い。
			ChocolateFountain.RoutineParam param	= new ChocolateFountain.RoutineParam();

			// The stored points go through TransformPoint, while the distance test used
			// RevisionTurn. All the per-entry arrays are indexed by iEntry, so each needs at least
			// as many elements as entryPoints.
			param.entryPoint			= TransformPoint(		entryPoints	[iEntry]);
			param.middlePoint			= TransformPoint(		middlePoints[iEntry]);
			param.actionPoint			= TransformPoint(		actionPoints[iEntry]);
			param.actionType			=						ActionTypes	[iEntry];
			param.shakeHandParsent		= shakeHandParsent;
			param.actionTime			=						sitTimes	[iEntry];
			param.actionStartTiming		=						sitStartTimings[iEntry];
			param.ripple				= m_Ripple;
			param.useFlag				=						curUsed;
			param.minSitTime			= minSitTime;
			param.maxSitTime			= maxSitTime;
			return CreateParam(changeState, param);
		}

		// When no free entry point is in range, the result is null and used is unchanged.
		return null;
	}
}
