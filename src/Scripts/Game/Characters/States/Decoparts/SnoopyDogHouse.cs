/*
 * Offers the dog house roof to one character at a time. IsUsable asks the base class for a free
 * seat and, if there is one, converts the configured points with TransformPoint. It then hands
 * them with changeState to CreateParam.
 */
using UnityEngine;

/// <summary>
/// スヌーピーの犬小屋（屋根の上で寝そべる。一匹ずつ）
/// </summary>
public class SnoopyDogHouse : SeatDecoparts
{
	public class RoutineParam
	{
		public Vector3	entryPoint;		// 以下すべて絶対位置
		public Vector3	layStartPoint;
		public Vector3	layPoint;
		public Vector3	layEndPoint;
	}

	[SerializeField] Vector3		layStartPoint;
	[SerializeField] Vector3		layPoint;
	[SerializeField] Vector3		layEndPoint;
	[SerializeField] public float	sittingTime = 0.6f;
	[SerializeField] public float	minLayTime = 20f;
	[SerializeField] public float	maxLayTime = 40f;
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_SnoopyDogHouse;

	protected override bool OneAtATime { get { return true; } }

	protected override Param IsUsable(Character chara)
	{
		// A negative index from TakeSeat means no seat is free, so this character gets no routine.
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		param.entryPoint	= TransformPoint(entryPoints[i]);
		param.layStartPoint	= TransformPoint(layStartPoint);
		param.layPoint		= TransformPoint(layPoint);
		param.layEndPoint	= TransformPoint(layEndPoint);
		return CreateParam(changeState, param);
	}
}
