/*
 * Moves a fish along a curved jump with iTween and then hands control back. Setup splashes
 * ripples, builds a quadratic Bezier path from the current position to the target and starts a
 * 0-to-1 tween. The tween calls _JumpUpdate by name each frame and _OnComplete at the end.
 * _OnComplete needs LookToFront and Fish components on the same object.
 */
using System;
using UnityEngine;

public class FishJump : MonoBehaviour
{
	private CharacterState_Fishing2 fishingCat;

	[SerializeField]
	private Vector3 jumpOffset = new Vector3(0f, 3f, 0f);

	[SerializeField]
	public float jumpTime = 1f;

	[SerializeField]
	private iTween.EaseType easeType = iTween.EaseType.easeInOutQuint;

	[SerializeField]
	private float rippleRadius;

	[SerializeField]
	private int rippleCount;

	/// <summary>
	/// Set to 1 by Setup and then driven from 0 to 1 by the tween, so other code can read how far
	/// the jump has gone.
	/// </summary>
	public float JumpProgress = 1f;

	private Action onFinishJump;

	private Bezier2 pathController;

	private void _CreateRipple()
	{
		Vector3 position = base.transform.position;
		for (int i = 0; i < this.rippleCount; i++)
		{
			// insideUnitCircle is 2D, so the offset lies in the x-y plane with z of 0. Each ripple
			// also plays its own splash sound.
			Vector3 offset = UnityEngine.Random.insideUnitCircle * this.rippleRadius;
			TouchController.CreateRipple(position + offset, false);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.FishSplashUp, -1);
		}
	}

	public void Setup(Vector3 targetPosition, Action onFinishJump)
	{
		this._CreateRipple();
		this.onFinishJump = onFinishJump;
		Vector3 position = base.transform.position;
		Vector3 b = targetPosition;
		// The control point sits 70% of the way to the target, raised by jumpOffset. For example,
		// a start of (0,0,0), a target of (10,0,0) and an offset of (0,3,0) give (7,3,0).
		Vector3 p = Vector3.Lerp(position, b, 0.7f) + this.jumpOffset;
		this.pathController = new Bezier2(position, p, b);
		this.JumpProgress = 1f;
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			0f,
			"to",
			1f,
			"time",
			this.jumpTime,
			"easetype",
			this.easeType,
			"onupdate",
			"_JumpUpdate",
			"oncomplete",
			"_OnComplete"
		}));
	}

	private void _JumpUpdate(float t)
	{
		this.JumpProgress = t;
		Vector3 position = this.pathController.GetPointAtTime(t);
		base.transform.position = position;
	}

	private void _OnComplete()
	{
		// Look-at is switched off and rotation reset before shaking, so the fish settles level at
		// the target.
		base.GetComponent<LookToFront>().enabled = false;
		base.transform.localRotation = Quaternion.identity;
		base.GetComponent<Fish>().StartShake();
		if (this.onFinishJump != null)
		{
			this.onFinishJump();
		}
	}
}
