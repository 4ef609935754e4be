/*
 * Offers the chair to one character at a time, which sits down from the back side via middlePoint
 * to sitPoint and then leaves by a randomly chosen entry point.
 */
using UnityEngine;

/// <summary>
/// 学校の椅子（背もたれ側から座る。一匹ずつ）
/// </summary>
public class SchoolChairBack : SeatDecoparts
{
	public class RoutineParam
	{
		public Vector3	entryPoint;		// 以下すべて相対位置
		public Vector3	middlePoint;
		public Vector3	actionPoint;
		public Vector3	exitPoint;
		public float	sitdownTime;
		public float	actionTime;
		public float	situpTime;
	}

	[SerializeField] Vector3	middlePoint;
	[SerializeField] Vector3	sitPoint;
	[SerializeField] float		sitdownTime = 0.8f;
	[SerializeField] float		situpTime = 0.8f;
	[SerializeField] float		minActionTime = 10f;
	[SerializeField] float		maxActionTime = 20f;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_SchoolChairBack;

	protected override bool OneAtATime { get { return true; } }

	protected override Param IsUsable(Character chara)
	{
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		param.entryPoint	= RevisionTurn(entryPoints[i]);
		// The exit is any entry point picked at random, so a character may leave by a different
		// side than it came in.
		param.exitPoint		= RevisionTurn(entryPoints[Random.Range(0, entryPoints.Length)]);
		param.middlePoint	= RevisionTurn(middlePoint);
		param.actionPoint	= RevisionTurn(sitPoint);
		param.sitdownTime	= sitdownTime;
		param.situpTime		= situpTime;
		// The float overload of Random.Range draws the stay between minActionTime and
		// maxActionTime, which is 10 to 20 seconds by default.
		param.actionTime	= Random.Range(minActionTime, maxActionTime);
		return CreateParam(changeState, param);
	}
}
