/*
 * Lookups that locate scene objects for tutorial steps: animal housings and their active animals,
 * fields by id, banana trees and the most grown one, shop and facility UI items, and the rock and
 * tree tied to fixed map ids. Most search the children of GameController's container objects by
 * exact name. They return null, or an empty array, when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;


public static class TutorialUtility
{
	public static Transform GetChickenCoop()
	{
		Transform chickenObj = GameController.sInstance.m_ChickenCoopBox.transform;
		Transform chickenCoopTrans = chickenObj.FindChild("CHICKENCOOP");
		return chickenCoopTrans;
	}

	public static Transform[] GetChickensInCoop()
	{
		Transform chickenCoopTrans = GetChickenCoop();
		List<Transform> list = new List<Transform>();

		//鶏配置箱取得
		foreach (Transform child in chickenCoopTrans.FindChild("GameObject"))
		{
			// Only active direct children named exactly CHICKEN, under the coop's GameObject
			// child, are returned.
			if (child.name == ("CHICKEN") && child.gameObject.activeSelf)
			{
				list.Add(child);
			}
		}
		return list.ToArray();
	}

	public static Transform GetApiary()
	{
		Transform beeObj = GameController.sInstance.m_ApiaryBox.transform;
		Transform apiaryTrans = beeObj.FindChild("APIARY");
		return apiaryTrans;
	}

	public static Transform[] GetBee()
	{
		Transform apiaryTrans = GetApiary();
		List<Transform> list = new List<Transform>();

		if (apiaryTrans != null)
		{
			foreach (Transform child in apiaryTrans.FindChild("GameObject"))
			{
				if (child.name == ("BEE") && child.gameObject.activeSelf)
				{
					list.Add(child);
				}
			}
		}
		return list.ToArray();
	}

	public static FieldManager GetFieldByID(int id)
	{
		Transform fields = GameController.sInstance.m_FieldBox.transform;
		foreach (Transform box in fields)
		{
			FieldManager temp = box.GetComponent<FieldManager>();
			if (temp != null && temp.m_FieldId == id)
			{
				return temp;
			}
		}
		return null;
	}

	public static FieldManager[] GetFieldsByID(int[] idArray)
	{
		// Results line up with idArray: fields[j] holds the field with id idArray[j], and stays
		// null when no field has that id. When two fields share an id, the later child wins.
		FieldManager[] fields = new FieldManager[idArray.Length];

		Transform root = GameController.sInstance.m_FieldBox.transform;
		foreach (Transform box in root)
		{
			FieldManager temp = box.GetComponent<FieldManager>();
			if (temp == null)
			{
				continue;
			}

			for (int j = 0; j < idArray.Length; ++j)
			{
				if (temp.m_FieldId == idArray[j])
				{
					fields[j] = temp;
				}
			}
		}
		return fields;
	}

	public static TreeManager[] GetBananaTrees()
	{
		List<TreeManager> trees = new List<TreeManager>();

		// GetComponentsInChildren without the includeInactive flag skips inactive trees and also
		// checks the box itself.
		TreeManager[] all = GameController.sInstance.m_ValuableTreeBox.transform.GetComponentsInChildren<TreeManager>();
		foreach (TreeManager tree in all)
		{
			if (tree.name == ("BANANATREE"))
			{
				trees.Add(tree);
			}
		}

		return trees.ToArray();
	}

	public static bool IsAdjustShop(Transform cat)
	{
		//ネコがチュートリアル用の場合そのまま判定・ポップアップさせる
		OrderShopCharaManager charaManager = cat.GetComponent<OrderShopCharaManager>();
		if (charaManager != null && charaManager.m_CharaState == OrderShopCharaManager.State.WAITSHOP)
		{
			return true;
		}

		// 不細工で申し訳ないが。
		var dif = cat.position - ShopLineManager.sInstance.m_Mat.transform.position; // xy 比較です。ｚは無視
		// Otherwise a cat counts as arrived when its offset from the mat is under 0.1 units. An
		// offset of (0.05, 0.05) gives 0.005, which is below 0.01.
		return ((Vector2)dif).sqrMagnitude < 0.01f;
	}

	/// <summary>
	/// Strict order on growth states: WAIT ranks below every other state, and the rest compare by
	/// enum value.
	/// </summary>
	private static bool TreeStateLess(TreeManager.TreeState a, TreeManager.TreeState b)
	{
		if (a == b)
		{ //等しい
			return false;
		}
		if (a == TreeManager.TreeState.WAIT)
		{ // aが成長途中でない
			return true;
		}
		if (b == TreeManager.TreeState.WAIT)
		{
			return false;//b が成長中でない
		}

		return (int)a < (int)b;
	}

	public static TreeManager GetMostGrowthBananaTree()
	{
		TreeManager[] bananaTrees = GetBananaTrees();
		if (bananaTrees == null || bananaTrees.Length == 0)
		{
			return null;
		}

		TreeManager result = bananaTrees[0];

		for (int i = 1; i < bananaTrees.Length; ++i)
		{
			// A higher harvest count wins, and ties go to the later state. On a full tie the
			// earlier tree is kept, because both tests are strict.
			TreeManager candidate = bananaTrees[i];
			// 育成状況を比較して最大となるものを検索
			if (result.m_HarvestCount < candidate.m_HarvestCount ||
			   (result.m_HarvestCount == candidate.m_HarvestCount && TreeStateLess(result.m_State, candidate.m_State)))
			{
				result = candidate;
			}
		}

		return result;
	}

	public static Transform GetBakery()
	{
		return GameController.GetFacilityTransform("BAKERY");
	}

	public static Transform GetItemOnShop(string name)
	{
		GameObject scrollView = ShopDialog.sInstance.m_ScrollObj;
		foreach (Transform box in scrollView.transform)
		{
			// Searches two levels only: the scroll view's boxes and the items directly inside
			// them.
			foreach (Transform item in box.transform)
			{
				if (item.name == name)
				{
					return item;
				}
			}
		}
		return null;
	}

	public static Vector3 GetPositionByMapID(int mapid)
	{
		return MapController.m_MapGrid[mapid].m_MapPoint;
	}

	public static bool GetIsExtends(int mapid)
	{
		return MapController.m_MapGrid[mapid].m_IsExtended;
	}

	public static Transform GetShopOrderItem()
	{
		ShopOrderDialog shopOrderDialog = ShopOrderManager.sInstance.GetShopOrderDialog();
		// Takes the first entry of m_ShopItemCount as the target item.
		return shopOrderDialog.m_ShopItemCount[0].transform;
	}

	public static Transform GetFacilityItem(string name)
	{
		ProcessingFacilityUI2 procUI = UIController.sInstance.m_FacilityPopUp.GetComponent<ProcessingFacilityUI2>();
		return procUI.m_FrontPage.transform.FindChild(name);
	}

	private static bool _IsTutorialRock(ObjectManager obj)
	{
		// A tutorial rock must sit on an extended grid cell with map id 229 whose grid object type
		// is ROCK. _IsTutorialTree applies the same test with 226 and TREE1.
		int id = obj.m_MapId;

		if (!GetIsExtends(id)) return false;
		if (obj.m_MapId != 229) return false;
		if (MapController.m_MapGrid[id].m_ObjectType != (int)ItemList.ROCK) return false;

		return true;
	}

	public static Transform GetRock()
	{
		foreach (Transform box in GameController.sInstance.m_RockBox.transform)
		{
			ObjectManager temp = box.GetComponent<ObjectManager>();

			// GetRock returns the first active child named ROCK that passes this test.
			if (!_IsTutorialRock(temp)) continue;

			if (box.gameObject.activeSelf && box.name == ("ROCK"))
			{
				return box;
			}
		}
		return null;
	}

	private static bool _IsTutorialTree(ObjectManager obj)
	{
		int id = obj.m_MapId;

		if (!GetIsExtends(id)) return false;
		if (obj.m_MapId != 226) return false;
		if (MapController.m_MapGrid[id].m_ObjectType != (int)ItemList.TREE1) return false;

		return true;
	}

	public static Transform GetTree()
	{
		foreach (Transform box in GameController.sInstance.m_TreeBox.transform)
		{
			ObjectManager temp = box.GetComponent<ObjectManager>();

			if (!_IsTutorialTree(temp)) continue;

			if (box.gameObject.activeSelf && box.name == ("TREE1"))
			{
				return box;
			}
		}
		return null;
	}

	public static Transform GetCatBalloon()
	{
		// Looks among the game root's direct children for the name Unity gives an instantiated
		// copy, the prefab name plus (Clone).
		return GameController.sInstance.m_Game.transform.FindChild("CatBalloon(Clone)");
	}

	public static bool IsOpeningShopDialog()
	{
		// True only while the forefront dialog panel exists, is active and is named
		// DialogShopOrder.
		return Singleton<DialogManager>.I.ForefrontPanel != null && Singleton<DialogManager>.I.ForefrontPanel.gameObject.activeSelf && Singleton<DialogManager>.I.ForefrontPanel.name == "DialogShopOrder";
	}

}
