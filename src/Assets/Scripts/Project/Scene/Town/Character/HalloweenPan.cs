/*
 * Gives a character a free seat at the pan and packs that seat's entry, landing and action points,
 * all turn-corrected, into the parameters for the pan state. SetActiveBox and SetActiveRod show or
 * hide the box and the spatula.
 */
using UnityEngine;

/// <summary>
/// ハロウィンなべ（いたずら用）
/// </summary>
public class HalloweenPan : SeatDecoparts
{
	public class RoutineParam
	{
		public Vector3	entryPoint;		//!< 入口（相対位置）
		public Vector3	LandingPoint;	//!< 着地位置（相対位置）
		public Vector3	actionPoint;	//!< アクション位置（相対位置）
		public float	minActionTime;
		public float	maxActionTime;
		public int		useFlag;
	}

	[SerializeField] private Vector3[]	landingPoints;
	[SerializeField] private Vector3[]	actionPoints;
	[SerializeField] private float		minActionTime = 5.0f;
	[SerializeField] private float		maxActionTime = 10.0f;
	[SerializeField] private GameObject	boxObject;		//!< なべの上の箱
	[SerializeField] private GameObject	rodObject;		//!< なべに立てかけたへら
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_HalloweenPan;

	public void SetActiveBox(bool active)
	{
		boxObject.SetActive(active);
	}

	public void SetActiveRod(bool active)
	{
		rodObject.SetActive(active);
	}

	protected override Param IsUsable(Character chara)
	{
		// TakeSeat returns the claimed seat index, or a negative value when every seat is taken.
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		// entryPoints, landingPoints and actionPoints are parallel arrays indexed by seat.
		param.entryPoint	= RevisionTurn(entryPoints[i]);
		param.LandingPoint	= RevisionTurn(landingPoints[i]);
		param.actionPoint	= RevisionTurn(actionPoints[i]);
		param.minActionTime	= minActionTime;
		param.maxActionTime	= maxActionTime;
		// One bit per seat: seat 0 gives 1 and seat 2 gives 4.
		param.useFlag		= 1 << i;
		return CreateParam(changeState, param);
	}
}
