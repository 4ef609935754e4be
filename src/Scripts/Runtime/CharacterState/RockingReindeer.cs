/*
 * Offers the rocking reindeer's seats. IsUsable takes a free seat and randomly chooses riding or
 * only jumping over. It passes that seat's points, adjusted by RevisionTurn, to the routine. GetOn
 * and GetOff mark the seat's rider on the child RockingReindeerManager, GetCatTransform reads the
 * rider's pose from it, and Finish frees the seat bit.
 */
using UnityEngine;

/// <summary>
/// 揺れるトナカイ（飛び乗って揺られる）
/// </summary>
public class RockingReindeer : SeatDecoparts
{
	public enum ActionType
	{
		RIDING,		// 乗って揺られる
		JUMP,		// 飛び越えるだけ
	}

	public class RoutineParam
	{
		public Vector3		entryPoint;		// 以下すべて相対位置
		public Vector3		jumpPoint;
		public Vector3		actionPoint;
		public Vector3		exitPoint;
		public ActionType	actionType;
		public int			index;
		public float		minSitTime;
		public float		maxSitTime;
	}

	[SerializeField] Vector3[]	jumpPoints;
	[SerializeField] Vector3[]	actionPoints;
	[SerializeField] Vector3[]	exitPoints;
	[SerializeField] float		ridingParsent = 0.8f;
	[SerializeField] float		minSitTime = 10f;
	[SerializeField] float		maxSitTime = 20f;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_RockingReindeer;

	RockingReindeerManager body;

	protected override void Awake()
	{
		base.Awake();
		// Looked up once; GetOn, GetOff and GetCatTransform throw if no child has a
		// RockingReindeerManager.
		body = GetComponentInChildren<RockingReindeerManager>();
	}

	public void GetOn(CharacterState_Decoparts_RockingReindeer chara, RoutineParam param)
	{
		body.SetRider(param.index, true);
	}

	public void GetOff(RoutineParam param)
	{
		body.SetRider(param.index, false);
	}

	public RockingReindeerManager.CharaTransform GetCatTransform(RoutineParam param)
	{
		return body.GetCharaTransform(param.index);
	}

	public void Finish(RoutineParam param)
	{
		// Frees the seat by its bit, e.g. seat 2 is mask 4.
		Finish(1 << param.index);
	}

	protected override Param IsUsable(Character chara)
	{
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		param.index			= i;
		// Random.value lies in 0..1, so the default 0.8 gives about 80% riding and 20% jumping.
		param.actionType	= Random.value < ridingParsent ? ActionType.RIDING : ActionType.JUMP;
		// Every point array is indexed by seat, so each needs an entry for every seat index
		// TakeSeat can return.
		param.entryPoint	= RevisionTurn(entryPoints[i]);
		param.jumpPoint		= RevisionTurn(jumpPoints[i]);
		param.actionPoint	= RevisionTurn(actionPoints[i]);
		param.exitPoint		= RevisionTurn(exitPoints[i]);
		param.minSitTime	= minSitTime;
		param.maxSitTime	= maxSitTime;
		return CreateParam(changeState, param);
	}
}
