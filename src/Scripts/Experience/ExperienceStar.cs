/*
 * Runs a world-space experience star that waits for its fade-out. It then creates a UI star under
 * the experience gauge at the same screen spot and hands it the item name and experience points to
 * add. Stars whose parent is a cloned animal get fixed points and an animal label instead. Update
 * runs SetUIStar once per fade because it clears the fade reference afterwards.
 */
using System;
using UnityEngine;


//経験値の星
public class ExperienceStar : MonoBehaviour
{


	//! UIのスター．経験値加算用
	public GameObject m_UIStarObj;

	//! 経験値を加算したら自身のオブジェクトを削除か
	public bool m_DestroySelfFlag;
	/// <summary>
	/// StartAlphaAnimation sets this and Update polls it. Null means no fade is pending.
	/// </summary>
	private EX2D_AlphaAnimation m_AlphaScript;
	[EnumPropertyAttribute("ItemList")]
	public ItemListProperty m_GrowItem = (ItemListProperty)ItemList.WHEAT;

	// Use this for initialization
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
		if (m_AlphaScript != null && !m_AlphaScript.IsAnimate())
		{
			SetUIStar();
			m_AlphaScript = null;
			// The UI star is spawned first, then the colour is reset to white and the object
			// deactivated.
			GetComponent<exSprite>().color = Color.white;
			base.gameObject.SetActive(false);
		}
	}

	private void StartAlphaAnimation()
	{
		exSprite component = GetComponent<exSprite>();
		m_AlphaScript = GetComponent<EX2D_AlphaAnimation>();
		m_AlphaScript.SetAnimation(component, EX2D_AlphaAnimation.AnimationType.FADE_OUT, 0.05f);
	}

	//! UIにスター作成
	public void SetUIStar()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(m_UIStarObj);
		gameObject.transform.parent = UIController.sInstance.m_ExperienceGauge.transform;
		// The position goes from world to screen through the main camera, then back to world
		// through the UI camera. Local z is then forced to -6.
		Vector3 vector = GameController.sInstance.m_MainCamera.WorldToScreenPoint(base.transform.position);
		gameObject.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(vector.x, vector.y, 0f));
		gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, -6f);
		// The enum value is used directly as an index into the item parameter table.
		gameObject.GetComponent<UIExpStarAnimation>().m_AddExpItem = GameController.sInstance.m_ItemList.Param[(int)m_GrowItem].ObjectName;
		gameObject.GetComponent<UIExpStarAnimation>().m_AddExpPoint = GameController.sInstance.m_ItemList.Param[(int)m_GrowItem].ExperiencePoint;
		if (base.transform.parent != null)
		{
			string parentName = ((UnityEngine.Object)base.transform.parent).name;
			switch (parentName)
			{
			// Mole parents give 1 point, crabs 2 and fish 3, with a label such as
			// "Animal_Crab(Clone)".
			case "Mole(Clone)":
			case "BigMole(Clone)":
				gameObject.GetComponent<UIExpStarAnimation>().m_AddExpPoint = 1;
				gameObject.GetComponent<UIExpStarAnimation>().m_AddExpItemSpecial = "Animal_" + parentName;
				break;
			case "Crab(Clone)":
			case "BigCrab(Clone)":
				gameObject.GetComponent<UIExpStarAnimation>().m_AddExpPoint = 2;
				gameObject.GetComponent<UIExpStarAnimation>().m_AddExpItemSpecial = "Animal_" + parentName;
				break;
			case "Fish(Clone)":
			case "BigFish(Clone)":
				gameObject.GetComponent<UIExpStarAnimation>().m_AddExpPoint = 3;
				gameObject.GetComponent<UIExpStarAnimation>().m_AddExpItemSpecial = "Animal_" + parentName;
				break;
			}
		}
		if (m_DestroySelfFlag)
		{
			// Unity destroys the object at the end of the frame, so Update's later deactivation in
			// the same frame still works.
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
