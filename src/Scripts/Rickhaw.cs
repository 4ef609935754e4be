/*
 * Runs the rickshaw that three characters share: slot 0 pulls, slots 1 and 2 ride. IsUsable hands
 * out slots through the bit mask used, puller first, and builds a RoutineParam with positions for
 * that slot. Assign and Release put a character state in its slot or take it out, and GetPartner
 * and GetPartnerCount look at the others. Finish clears the used bit while Release clears the
 * charas entry, so a slot is fully free only after both. IsOnRickhaw swaps the parked and pulled
 * models.
 */
using UnityEngine;

/// <summary>
/// 人力車（一匹が引き、二匹が乗る）
/// </summary>
public class Rickhaw : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3	entryPoint;		// 以下すべて絶対位置
		public Vector3	jumpPoint;
		public Vector3	ridePoint;
		public Vector3	lookPoint;
		public int		characterIndex;	// 0:引く係 1,2:乗る係
		public int		minTurm;
		public int		maxTurm;
		public float	minSitTime;
		public float	maxSitTime;
	}

	[SerializeField] Vector3[]	entryPoints;
	[SerializeField] Vector3[]	jumpPoints;
	[SerializeField] Vector3[]	ridePoints;
	[SerializeField] Vector3	lookPoint;
	[SerializeField] GameObject	onObject;		// 引いている時の人力車
	[SerializeField] GameObject	offObject;		// 置いてある時の人力車
	[SerializeField] public float	maxWaitTime = 20f;
	[SerializeField] public float	waitActionInterval = 3f;
	[SerializeField] int		minTurm = 1;
	[SerializeField] int		maxTurm = 3;
	[SerializeField] float		minSitTime = 5f;
	[SerializeField] float		maxSitTime = 10f;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_Rickhaw;

	[HideInInspector] public bool	m_IsRiderAssign;	// 引く係が来ているか
	[HideInInspector] public bool	m_IsPlaying;		// 走っている最中か

	/// <summary>
	/// One state per slot, indexed by RoutineParam.characterIndex.
	/// </summary>
	CharacterState_Decoparts_Rickhaw[] charas = new CharacterState_Decoparts_Rickhaw[3];
	/// <summary>
	/// Bit n set means slot n is taken; 7 (binary 111) means all three are.
	/// </summary>
	int used;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used == 7; }
	/// <summary>
	/// Tests the slot bit for the given index.
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (used & (1 << entryPointIndex)) != 0; }
	public override bool IsPlayingAnimation() { return m_IsPlaying; }
	/// <summary>
	/// Animations may start only while no slot is taken.
	/// </summary>
	public override bool IsAnimationEnable() { return !IsBusy(); }

	protected override void Awake()
	{
		base.Awake();
		used = 0;
		// Starts with the parked model shown.
		IsOnRickhaw(false);
	}

	public void IsOnRickhaw(bool isOn)
	{
		onObject.SetActive(isOn);
		offObject.SetActive(!isOn);
	}

	public void Assign(CharacterState_Decoparts_Rickhaw chara, RoutineParam param)
	{
		charas[param.characterIndex] = chara;
		if (param.characterIndex == 0)
			m_IsRiderAssign = true;
	}

	public void Release(CharacterState_Decoparts_Rickhaw chara, RoutineParam param)
	{
		// A state that no longer owns this slot is ignored, so it cannot clear the slot's new
		// owner.
		if (charas[param.characterIndex] != chara)
			return;
		charas[param.characterIndex] = null;
		if (param.characterIndex == 0)
			m_IsRiderAssign = false;
	}

	/// <summary>
	/// 自分以外で来ている一匹
	/// </summary>
	public CharacterState_Decoparts_Rickhaw GetPartner(RoutineParam param)
	{
		// Returns the first other occupied slot in index order; for a rider that is the puller if
		// present.
		for (int i = 0; i < charas.Length; i++) {
			if (i != param.characterIndex && charas[i] != null)
				return charas[i];
		}
		return null;
	}

	/// <summary>
	/// 来ている数（自分を含む）
	/// </summary>
	public int GetPartnerCount(RoutineParam param)
	{
		// Counts every registered state, including the caller's own slot once it has called
		// Assign.
		int count = 0;
		foreach (var chara in charas) {
			if (chara != null) ++count;
		}
		return count;
	}

	public void Finish(RoutineParam param)
	{
		used &= ~(1 << param.characterIndex);
	}

	protected override Param IsUsable(Character chara)
	{
		// Both positions share a parent, so the difference places the character in the rickshaw's
		// own space, where entryPoints are.
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++) {
			// Entry points out of reach are skipped; the first one in reach is used.
			if ((RevisionTurn(entryPoints[i]) - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
			// 引く係から埋める
			int index = System.Array.FindIndex(new[] { 0, 1, 2 }, n => (used & (1 << n)) == 0);
			if (index < 0) return null;

			// The bit is claimed now, before the character arrives, so the next caller gets a
			// different slot.
			used |= 1 << index;
			RoutineParam param = new RoutineParam();
			param.characterIndex	= index;
			param.entryPoint		= TransformPoint(entryPoints[i]);
			// Jump and ride points follow the slot, while the entry point follows where the
			// character stood.
			param.jumpPoint			= TransformPoint(jumpPoints[index]);
			param.ridePoint			= TransformPoint(ridePoints[index]);
			param.lookPoint			= TransformPoint(lookPoint);
			param.minTurm			= minTurm;
			param.maxTurm			= maxTurm;
			param.minSitTime		= minSitTime;
			param.maxSitTime		= maxSitTime;
			return CreateParam(changeState, param);
		}
		return null;
	}
}
