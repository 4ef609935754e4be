/*
 * Offers spots in the sandbox. IsUsable takes a free seat and draws a random list of one to
 * maxActionCount actions for the routine. It also passes the seat's points and the shared jumping
 * points. EmitDustParticle plays the dust system chosen by DustMode, mirrored toward the side the
 * character faces.
 */
using UnityEngine;

/// <summary>
/// 砂場（飛び込んで遊ぶ・砂山を作る・眠る）
/// </summary>
public class SandBox : SeatDecoparts
{
	public enum ActionType
	{
		Glad,
		Look,
		Play,
		Build,
		Sleep,
		JumpMove,
	}

	/// <summary>
	/// The values index dustParticles in this order, with None as entry 0.
	/// </summary>
	public enum DustMode
	{
		None,
		Tumble,
		Build,
		Glad,
	}

	public class RoutineParam
	{
		public Vector3		entryPoint;		// 相対位置
		public Vector3		actionPoint;	// 相対位置
		public Vector3[]	JumpingPoints;	// 跳ね回る位置（相対位置）
		public ActionType[]	actionType;		// 順に行うアクション
		public bool			jumpMoveFlag;	// 跳ね回るアクションがあるか
		public int			ProbabilityWillTumble;	// 着地で転ぶ確率（%）
		public float		minActionTime;
		public float		maxActionTime;
		public int			useFlag;
	}

	[SerializeField] Vector3[]		actionPoints;
	[SerializeField] Vector3[]		jumpingPoints;
	[SerializeField] int			maxActionCount = 3;
	[SerializeField] int			probabilityWillTumble = 20;
	[SerializeField] float			minActionTime = 5f;
	[SerializeField] float			maxActionTime = 10f;
	[SerializeField] ParticleSystem[] dustParticles;	// DustMode の順
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_SandBox;

	/// <summary>
	/// 砂ぼこりを出す（キャラの向きに合わせて反転）
	/// </summary>
	public void EmitDustParticle(DustMode mode, bool right)
	{
		ParticleSystem dust = dustParticles[(int)mode];
		Vector3 scale = dust.transform.localScale;
		// Abs keeps the set size and only the sign changes, so repeated calls never compound the
		// mirroring.
		scale.x = Mathf.Abs(scale.x) * (right ? 1 : -1);
		dust.transform.localScale = scale;
		dust.Play();
	}

	protected override Param IsUsable(Character chara)
	{
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		// Integer Random.Range excludes the upper bound, so the +1 makes maxActionCount reachable;
		// the default 3 gives 1 to 3 actions.
		param.actionType = new ActionType[Random.Range(1, maxActionCount + 1)];
		for (int n = 0; n < param.actionType.Length; n++) {
			// Each of the six ActionType values is equally likely, and repeats are allowed.
			param.actionType[n] = (ActionType)Random.Range(0, (int)ActionType.JumpMove + 1);
			// Set if any drawn action is JumpMove, e.g. [Play, JumpMove].
			param.jumpMoveFlag |= param.actionType[n] == ActionType.JumpMove;
		}
		param.entryPoint			= RevisionTurn(entryPoints[i]);
		param.actionPoint			= RevisionTurn(actionPoints[i]);
		// Unlike the per-seat points, every seat gets the whole jumpingPoints list.
		param.JumpingPoints			= RevisionTurn(jumpingPoints);
		param.ProbabilityWillTumble	= probabilityWillTumble;
		param.minActionTime			= minActionTime;
		param.maxActionTime			= maxActionTime;
		param.useFlag				= 1 << i;
		return CreateParam(changeState, param);
	}
}
