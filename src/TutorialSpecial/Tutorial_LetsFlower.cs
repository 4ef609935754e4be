/*
 * Guides the player to buy a flowerbed, gives ten seeds, then runs a tap step and a planting step.
 * Update polls the FlowerBedBox children for the current Progress, which follows StateList order:
 * the shop steps end when a second flowerbed appears, the tap step points at the first bed, and
 * the plant step checks the cached FlowerBedManager states.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_LetsFlower : TutorialBase2<Tutorial_LetsFlower>
{
	public enum StateList
	{
		SPEECH27,
		SHOP0,
		SHOP1,
		WAIT_PURCHASE,
		PRESENT_SEED,
		SPEECH28,
		WAIT_TAP_FLOWERBED,
		WAIT_PLANT,
		IMAGE
	}

	private int m_SetUppedFlowerBedCount;

	private Transform m_TargetFlowerBed;

	private bool m_HasArrowedTargetFlowerBed;

	/// <summary>
	/// A cache of flowerbed components, rebuilt only when the child count changes.
	/// </summary>
	private List<FlowerBedManager> m_Flowerbeds = new List<FlowerBedManager>();

	public static bool HasTappedFlowerBed
	{
		get;
		set;
	}

	public void SPEECH27()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 27);
	}

	public void SHOP0()
	{
		SetArrowOnShopButtonAndWait(ShopType.BUILDING);
	}

	public void SHOP1()
	{
		SetArrowOnShopItemAndWait("FLOWERBED");
	}

	public void WAIT_PURCHASE()
	{
		WaitPurchaseObjectIfEndForceDisposition("FLOWERBED");
	}

	public void PRESENT_SEED()
	{
		PlayerController.AddItemCount(ItemList.FLORISTSEEDSPRINGNORMAL, 10);
		NextTutorial(0f);
	}

	public void SPEECH28()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 28);
	}

	public void WAIT_TAP_FLOWERBED()
	{
		SaveProgress();
	}

	public void WAIT_PLANT()
	{
		SaveProgress();
	}

	public void IMAGE()
	{
		OpenDialog("FLOWERSEEDTUTORIALTITLE2", "FLOWERSEEDTUTORIALCOMMENT2", line.Controller.m_FlowerBedPrefab);
	}

	protected override void Update()
	{
		base.Update();
		if (Progress == 1 || Progress == 2 || Progress == 3)
		{
			// Needs two or more children: with 1 bed nothing happens, and once a purchase makes 2
			// it advances.
			if (1 < GameController.sInstance.m_FlowerBedBox.transform.childCount)
			{
				NextTutorial(0f);
			}
		}
		else if (Progress == 6)
		{
			if (m_TargetFlowerBed == null)
			{
				m_TargetFlowerBed = GameController.sInstance.m_FlowerBedBox.transform.GetChild(0);
			}
			// The arrow is placed once; the flag keeps it from being re-created every frame.
			if (m_TargetFlowerBed != null && !m_HasArrowedTargetFlowerBed)
			{
				m_HasArrowedTargetFlowerBed = true;
				line.ActiveGameArrow(new Vector3(0f, 3f, -3f), m_TargetFlowerBed);
			}
			if (m_TargetFlowerBed != null && m_HasArrowedTargetFlowerBed && HasTappedFlowerBed)
			{
				NextTutorial(0f);
			}
		}
		else if (Progress == 7)
		{
			if (m_Flowerbeds.Count != GameController.sInstance.m_FlowerBedBox.transform.childCount)
			{
				UpdateCachedFlowerbed();
			}
			// Advances as soon as any cached bed is in the NONE or FINISH state.
			foreach (FlowerBedManager flowerbed in m_Flowerbeds)
			{
				if (flowerbed.m_GrowState == FlowerBedManager.GrowState.NONE || flowerbed.m_GrowState == FlowerBedManager.GrowState.FINISH)
				{
					NextTutorial(0f);
					break;
				}
			}
		}
	}

	private void UpdateCachedFlowerbed()
	{
		m_Flowerbeds = new List<FlowerBedManager>();
		foreach (Transform item in GameController.sInstance.m_FlowerBedBox.transform)
		{
			FlowerBedManager component = item.GetComponent<FlowerBedManager>();
			// Children without a FlowerBedManager are left out.
			if (!(component == null))
			{
				m_Flowerbeds.Add(component);
			}
		}
	}
}
