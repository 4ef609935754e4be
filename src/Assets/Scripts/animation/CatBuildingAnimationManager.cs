/*
 * A cat is moved from a lower to an upper local position over one second once SetAnimationFlag is
 * called, and is then switched to a looping build animation with an optional Hammer child. Turn
 * mirrors both positions on x, and Hit makes the cover animate its children.
 */
using UnityEngine;

public class CatBuildingAnimationManager : MonoBehaviour
{
	public BuildingCoverAnimationManager m_Cover;

	private exSpriteAnimation m_CatAnimation;

	private bool m_AnimationFlag;

	private float m_Timer;

	private Vector3 m_UpPosition = new Vector3(1.7f, 11.8f, -0.05f);

	private Vector3 m_DownPosition = new Vector3(1.7f, 9f, -0.05f);

	private void Awake()
	{
		this.m_CatAnimation = base.GetComponent<exSpriteAnimation>();
	}

	private void Update()
	{
		if (this.m_AnimationFlag)
		{
			this.CatStartAnimation();
		}
	}

	public void SetAnimationFlag()
	{
		this.m_AnimationFlag = true;
	}

	/// <summary>
	/// Flips the sign of x, so (1.7, 11.8) becomes (-1.7, 11.8). Call it before the climb starts,
	/// because both positions are read every frame during the climb.
	/// </summary>
	public void Turn()
	{
		Vector3 vector = new Vector3(-1f, 1f, 1f);
		this.m_UpPosition = Vector3.Scale(this.m_UpPosition, vector);
		this.m_DownPosition = Vector3.Scale(this.m_DownPosition, vector);
	}

	public void SetHammerAnimation()
	{
		base.transform.localPosition = this.m_UpPosition;
		this.m_Timer = 0f;
		this.m_AnimationFlag = false;
		this.HammerAnimation();
	}

	private void CatStartAnimation()
	{
		this.m_Timer += Time.deltaTime;
		// Clamp01 holds the cat at the upper position once a second has passed.
		base.transform.localPosition = Vector3.Lerp(this.m_DownPosition, this.m_UpPosition, Mathf.Clamp01(this.m_Timer));
		if (this.m_Timer > 1f)
		{
			this.SetHammerAnimation();
		}
	}

	private void HammerAnimation()
	{
		this.m_CatAnimation.Play("build_1");
		Transform transform = base.transform.FindChild("Hammer");
		if (transform != null)
		{
			transform.gameObject.SetActive(true);
			base.transform.FindChild("Hammer").GetComponent<exSpriteAnimation>().Play("hammeLoop");
			// HFlip is applied on every call, to both the hammer and the cat sprite, so a second
			// call turns them back the other way.
			transform.GetComponent<exSprite>().HFlip();
		}
		base.GetComponent<exSprite>().HFlip();
	}

	private void Hit()
	{
		this.m_Cover.AnimateChildren(this.m_Cover.transform);
	}
}
