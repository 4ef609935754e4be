/*
 * A new cat character is bought and frozen, then carried down from just above the top centre of
 * the camera view to a fixed map walk position. Start computes the start point, end point and fall
 * time. Update calls Animate each frame while the flag is set, and in the last four seconds of the
 * fall a shadow fades in and shrinks toward its landing spot. Once the timer passes the fall time,
 * Finish hides the cat sprite, touches every balloon child, plays a sound, restarts the character
 * and destroys this object one second later.
 */
using System;
using System.Collections;
using UnityEngine;

public class CatBalloonAnimationManager : MonoBehaviour
{
	public exSprite m_CatSprite;

	public exSprite m_Shadow;

	private float m_Timer;

	private bool m_AnimateFlag;

	private Vector3 END_POINT;

	private Character m_CatCharactor;

	/// <summary>
	/// Multiplies the per-frame time step. SpeedUp adds 0.5 per call, so two calls make the rest of
	/// the fall run twice as fast.
	/// </summary>
	public float m_SpeedRate = 1f;

	/// <summary>
	/// Timer length of the whole fall. Start multiplies it by the orthographic size divided by 8,
	/// so a size of 12 gives 15 × 1.5 = 22.5.
	/// </summary>
	private float FALL_TIME = 15f;

	private Vector3 START_POINT = new Vector3(-18f, 55f, -50f);

	private Vector2 SHADOW_START_SCALE = new Vector2(0.06f, 0.06f);

	private Vector2 SHADOW_END_SCALE = new Vector2(0.0154f, 0.0154f);

	private Vector3 SHADOW_START_POS = new Vector3(0f, -5f, 0.01f);

	private Vector3 SHADOW_END_POS = new Vector3(0f, -2.27f, 0.01f);

	private void Start()
	{
		this.m_CatCharactor = CatController.PurchaseNewCat();
		this.m_CatCharactor.Stop();
		// Replaces the inspector default. The top centre of the viewport is raised 5 units and
		// placed at z -50.
		this.START_POINT = GameController.sInstance.m_MainCamera.ViewportToWorldPoint(new Vector3(0.5f, 1f, 0f));
		this.START_POINT = new Vector3(this.START_POINT.x, this.START_POINT.y + 5f, -50f);
		this.END_POINT = MapController.GetCharaWalkPositionByMapID(193) + new Vector3(0f, 0f, -5f);
		this.FALL_TIME *= GameController.sInstance.m_MainCamera.orthographicSize / 8f;
		this.m_AnimateFlag = true;
	}

	private void Update()
	{
		if (this.m_AnimateFlag)
		{
			this.Animate();
		}
	}

	private void Animate()
	{
		this.m_Timer += Time.deltaTime * this.m_SpeedRate;
		base.transform.localPosition = Vector3.Lerp(this.START_POINT, this.END_POINT, this.m_Timer / this.FALL_TIME);
		// Shadow progress runs from 0 to 1 over the final four timer units. With a fall time of 15
		// it starts at 11, and at 13 it is 0.5.
		if (this.m_Timer > this.FALL_TIME - 4f)
		{
			float num = (this.m_Timer - (this.FALL_TIME - 4f)) / 4f;
			this.m_Shadow.scale = Vector2.Lerp(this.SHADOW_START_SCALE, this.SHADOW_END_SCALE, num);
			this.m_Shadow.color = Color.Lerp(Color.clear, Color.white, num);
			this.m_Shadow.transform.localPosition = Vector3.Lerp(this.SHADOW_START_POS, this.SHADOW_END_POS, num);
		}
		// Vector3.Lerp clamps, so the cat rests at END_POINT. Clearing the flag here stops
		// Animate, so Finish starts only once.
		if (this.m_Timer > this.FALL_TIME)
		{
			this.m_AnimateFlag = false;
			this.m_Shadow.gameObject.SetActive(false);
			base.StartCoroutine(this.Finish());
		}
	}

	public void SpeedUp()
	{
		this.m_SpeedRate += 0.5f;
	}

	private IEnumerator Finish()
	{
		this.m_CatSprite.enabled = false;
		Transform balloonList = base.transform.FindChild("Cat/BalloonList");
		foreach (Transform balloon in balloonList)
		{
			balloon.GetComponent<BalloonAnimationManager>().TouchBalloon(false);
		}
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BALLOON, -1);
		this.m_CatCharactor.Restart();
		yield return new WaitForSeconds(1f);
		UnityEngine.Object.Destroy(base.gameObject);
		yield break;
	}

	public enum CatState
	{
		NONE = -1
	}
}
