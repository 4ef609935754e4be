/*
 * Coordinates two cats making rice cakes: one uses the mallet and one works at the mortar. A
 * two-bit mask in used marks which roles are taken. IsUsable sets a bit when a nearby cat is given
 * that role, and Finish clears it. Each cat's state registers itself with Assign, finds the other
 * cat through GetPartner and unregisters with Release.
 */
using UnityEngine;

/// <summary>
/// 臼と杵（二匹でもちつき：杵でつく係と臼でこねる係）
/// </summary>
public class MortarAndMallet : DecopartsManager
{
	public enum ActionType
	{
		/// <summary>
		/// Each enum value doubles as the bit index in used and the slot index in charas.
		/// </summary>
		Mallet,		// 杵
		Motar,		// 臼（こねる）
	}

	public class RoutineParam
	{
		public ActionType	type;
		public Vector3		entryPoint;		// 絶対位置
		public Vector3		actionPoint;	// 絶対位置
	}

	[SerializeField] Vector3[]	entryPoints;	// [0]杵 [1]臼
	[SerializeField] Vector3[]	actionPoints;
	[SerializeField] Vector3	centerPoint;
	[SerializeField] GameObject	mallet;			// 置いてある杵
	[SerializeField] Animation	mochiAnimation;
	[SerializeField] public float	maxWaitTime = 20f;
	[SerializeField] public float	waitActionInterval = 3f;
	[SerializeField] public int		minActionCount = 5;
	[SerializeField] public int		maxActionCount = 8;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_MortarAndMallet;

	CharacterState_Decoparts_MortarAndMallet[] charas = new CharacterState_Decoparts_MortarAndMallet[2];
	int used;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return used != 0; }
	/// <summary>
	/// 3 means both bits are set, so both roles are taken.
	/// </summary>
	public override bool IsAllBusy() { return used == 3; }
	/// <summary>
	/// Example: used 2 (mortar taken) makes entry 0 free and entry 1 busy.
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (used & (1 << entryPointIndex)) != 0; }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }
	public override bool IsAnimationEnable() { return !IsBusy(); }

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	public void Assign(CharacterState_Decoparts_MortarAndMallet chara, RoutineParam param)
	{
		charas[(int)param.type] = chara;
	}

	public void Release(CharacterState_Decoparts_MortarAndMallet chara, RoutineParam param)
	{
		// Clears the slot only if it still holds this cat, so a late Release cannot remove a newer
		// occupant.
		if (charas[(int)param.type] == chara)
			charas[(int)param.type] = null;
	}

	public CharacterState_Decoparts_MortarAndMallet GetPartner(RoutineParam param)
	{
		// 1 - type maps 0 to 1 and 1 to 0.
		return charas[1 - (int)param.type];
	}

	public void Finish(RoutineParam param)
	{
		used &= ~(1 << (int)param.type);
	}

	public Vector3 GetCenter()
	{
		return TransformPoint(centerPoint);
	}

	public void SetMalletActive(bool active)
	{
		mallet.SetActive(active);
	}

	public void PlayAnimeMochiReset() { mochiAnimation.Play("MochiReset"); }
	public void PlayAnimeMochi0() { mochiAnimation.Play("Mochi0"); }
	public void PlayAnimeMochi1() { mochiAnimation.Play("Mochi1"); }
	public void PlayAnimeMochi2() { mochiAnimation.Play("Mochi2"); }

	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < 2; i++) {
			if ((used & (1 << i)) != 0) continue;
			if ((RevisionTurn(entryPoints[i]) - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

			// The role is reserved before the cat's state begins, so a second cat cannot claim it.
			used |= 1 << i;
			RoutineParam param = new RoutineParam();
			param.type			= (ActionType)i;
			// Unlike the offsets used elsewhere, these points are stored already converted to map
			// space.
			param.entryPoint	= TransformPoint(entryPoints[i]);
			param.actionPoint	= TransformPoint(actionPoints[i]);
			return CreateParam(changeState, param);
		}
		return null;
	}
}
