/*
 * Lets one character at a time take the dead tree. The entry point is the seat's own, while the
 * jump and exit points are shared and turn-corrected. The jump height and the names of both ivy
 * animations go in the parameters. IvyShakeAnimation plays the one that matches the tree's turn.
 */
using UnityEngine;

/// <summary>
/// ハロウィンの枯れ木（上から飛び降りる。一匹ずつ）
/// </summary>
public class HalloweenDeadTree : SeatDecoparts
{
	public class RoutineParam
	{
		public Vector3 entryPoint;		//!< 入場座標
		public Vector3 jumpPoint;		//!< ジャンプ座標
		public Vector3 exitPoint;		//!< 退出座標
		public string LeftAnimation;	//!< 左向きのアニメ名
		public string RightAnimation;	//!< 右向きのアニメ名
		public float jumpHeight;		//!< ジャンプの高さ
	}

	[SerializeField] private Vector3 m_JumpPoint;
	[SerializeField] private Vector3 m_ExitPoint;
	/// <summary>
	/// Name of the clip that IvyShakeAnimation plays on the animation component when the tree is
	/// not turned.
	/// </summary>
	[SerializeField] private string m_LeftAnimation = "IvyShakeL";
	[SerializeField] private string m_RightAnimation = "IvyShakeR";
	[SerializeField] private float m_JumpHeight = 1.5f;
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_HalloweenDeadTree;

	/// <summary>
	/// Makes the seat logic admit only one character at a time.
	/// </summary>
	protected override bool OneAtATime { get { return true; } }

	/// <summary>
	/// ツタを揺らす（向きに合わせたアニメ）
	/// </summary>
	public void IvyShakeAnimation()
	{
		// A turned tree plays the right-facing clip; otherwise the left-facing one.
		animation.Play(IsTurned() ? m_RightAnimation : m_LeftAnimation);
	}

	protected override Param IsUsable(Character chara)
	{
		// A negative index means the tree is already taken.
		int i = TakeSeat(chara);
		if (i < 0)
			return null;

		RoutineParam param = new RoutineParam();
		param.entryPoint = RevisionTurn(entryPoints[i]);
		// The jump and exit points are shared by every seat.
		param.jumpPoint = RevisionTurn(m_JumpPoint);
		param.exitPoint = RevisionTurn(m_ExitPoint);
		param.LeftAnimation = m_LeftAnimation;
		param.RightAnimation = m_RightAnimation;
		param.jumpHeight = m_JumpHeight;
		return CreateParam(changeState, param);
	}
}
