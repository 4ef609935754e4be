/*
 * Helpers for a crop object. SetUICrops spawns a UI crop icon under the shutter icon, at the
 * screen point that matches this crop's world position, when m_IsSetCrops is true.
 * StartAlphaAnimation starts a fade-out on this object's own sprite.
 */
using System;
using UnityEngine;

public class CropsAnimationManager : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	private void StartAlphaAnimation()
	{
		exSprite component = base.GetComponent<exSprite>();
		this.m_AlphaScript = base.GetComponent<EX2D_AlphaAnimation>();
		this.m_AlphaScript.SetAnimation(component, EX2D_AlphaAnimation.AnimationType.FADE_OUT, 0.2f);
	}

	public void SetUICrops(ItemList item)
	{
		if (!this.m_IsSetCrops)
		{
			return;
		}
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this.m_UICropObj);
		gameObject.transform.parent = UIController.sInstance.m_ShutterIcon;
		// The world position is projected to the screen with the main camera, then back into the
		// world with the UI camera at z 0, and finally the local z is set to 1.
		Vector3 v = GameController.sInstance.m_MainCamera.WorldToScreenPoint(base.transform.position);
		gameObject.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(v.x, v.y, 0f));
		gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 1f);
		gameObject.GetComponent<UICropAnimation>().SetCropItemSprite(item);
	}

	public Transform m_Harvest;

	private EX2D_AlphaAnimation m_AlphaScript;

	public GameObject m_UICropObj;

	public ItemList m_GrowItem;

	/// <summary>
	/// When this is false, SetUICrops returns without spawning anything.
	/// </summary>
	public bool m_IsSetCrops = true;
}
