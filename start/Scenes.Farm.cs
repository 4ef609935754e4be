// The farm's part of the game scene: fields, flower beds, trees, rocks, the island's extension and the level-up.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static void Farm(SceneBuilder b, GameObject island, GameObject ui)
	{
		UIController uic = ui.GetComponent<UIController>();
		// The popups of the island's objects: their items are dragged onto the object tapped.
		ItemList[] crops = ItemsOf(ShopType.CROP), seeds = ItemsOf(ShopType.FLOWERSEED);
		uic.m_HarvestPopUp = Popup(b, ui, "HarvestPopUp", typeof(HarvestPopUpHelper), Array.ConvertAll(crops, c => c.ToString()));
		uic.m_FlowerBedPopUp = Popup(b, ui, "FlowerBedPopUp", typeof(FlowerBedPopUpHelper), Array.ConvertAll(seeds, c => c.ToString()));
		uic.m_TreePopUp = Popup(b, ui, "TreePopUp", null, "WateringCan");
		uic.m_AXPopUp = Popup(b, ui, "AXPopUp", null, "AX");
		uic.m_PickaxPopUp = Popup(b, ui, "PickaxPopUp", null, "PICKAX");
		// The shop icon's badges (UIController.BadgeType), which count the items a level-up unlocks.
		var badges = new UIController.BadgeContainer[Enum.GetNames(typeof(UIController.BadgeType)).Length];
		for (int i = 0; i < badges.Length; i++) {
			GameObject badge = b.Obj("ShopBadge" + (UIController.BadgeType)i, ui.transform, typeof(exSprite));
			badges[i] = new UIController.BadgeContainer { badge = badge.GetComponent<exSprite>(),
				text = b.Obj("Text", badge.transform, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>() };
			badge.SetActive(false);
		}
		uic.m_ShopBadges = badges;
		LevelUp(b, ui.transform.Find("DialogLevelUp").GetComponent<LvUpDialog>());
	}

	// The level-up window shows the items the new level unlocks: six icons, or the livestock box for a shed and its animals.
	static void LevelUp(SceneBuilder b, LvUpDialog dialog)
	{
		Transform icons = b.Obj("ItemIconBox", dialog.transform).transform;
		dialog.m_UnlockItemList = new Transform[6];
		for (int i = 0; i < dialog.m_UnlockItemList.Length; i++) {
			dialog.m_UnlockItemList[i] = b.Obj("Icon" + i, icons).transform;
			UnlockedItem(b, dialog.m_UnlockItemList[i], "Item:ItemIconSprite");
		}
		dialog.m_AnimalBox = b.Obj("AnimalBox", dialog.transform).transform;
		UnlockedItem(b, dialog.m_AnimalBox, "MainItem", "SubItem_0", "SubItem_1");
	}

	static void UnlockedItem(SceneBuilder b, Transform box, params string[] sprites)
	{
		foreach (string sprite in sprites) {
			GameObject item = b.Obj(sprite.Split(':')[0], box, typeof(exSprite));
			if (sprite.Contains(":")) item.AddComponent<ItemIconSprite>();
		}
		b.Obj("New", box);
		b.Obj("BackLight", box);
		b.Obj("Name", box, typeof(TextMesh), typeof(TextMeshHelper));
	}

	// The items of a kind, in the order of the item list (the order they unlock in).
	static ItemList[] ItemsOf(ShopType type)
	{
		var items = new List<ItemList>();
		foreach (ItemListParam.InnerClass item in Resources.Load<ItemListParam>("ItemListParam.param").Param)
			if (item.ShopType == type) items.Add(item.ObjectName);
		return items.ToArray();
	}

	// A popup of items to drag (tagged UIObject, with a collider and the clips TouchController plays), each with its count.
	static GameObject Popup(SceneBuilder b, GameObject ui, string name, Type helper, params string[] items)
	{
		GameObject popup = b.Obj(name, ui.transform, typeof(Animation));
		Clips(popup, 0.2f, "OpenPopUp");
		exSprite bg = b.Obj("Bg", popup.transform, typeof(exSprite)).GetComponent<exSprite>();
		foreach (string item in items) {
			GameObject icon = b.Obj(item, popup.transform, typeof(exSprite), typeof(BoxCollider), typeof(Animation));
			icon.tag = "UIObject";
			icon.GetComponent<BoxCollider>().size = new Vector3(80f, 80f, 1f);
			icon.transform.localPosition = new Vector3(-140f, 130f, -1f);
			Clips(icon, 0.2f, "SelectObjectAnimation", "ReleaseObjectAnimation");
			GameObject counter = b.Obj("Counter", icon.transform, typeof(exSpriteBorder));
			b.Obj("Count", counter.transform, typeof(TextMesh), typeof(TextMeshHelper));
		}
		// The helper shows the icons unlocked, on a background of their number's size.
		if (helper != null) {
			Component h = popup.AddComponent(helper);
			SceneBuilder.Set(h, "m_Icons", Icons(popup));
			SceneBuilder.Set(h, "m_Bg", bg);
		}
		popup.SetActive(false);
		return popup;
	}

	static exSprite[] Icons(GameObject popup)
	{
		var icons = new List<exSprite>();
		foreach (Transform child in popup.transform)
			if (child.tag == "UIObject") icons.Add(child.GetComponent<exSprite>());
		return icons.ToArray();
	}

	// An experience star: its clip's event starts the fade, after which a star flies to the experience gauge and adds its points.
	static GameObject Star(string name, Transform parent, GameObject uiStar, params string[] clips)
	{
		GameObject star = new GameObject(name, typeof(exSprite), typeof(EX2D_AlphaAnimation), typeof(Animation), typeof(ExperienceStar));
		star.transform.parent = parent;
		foreach (string clip in clips) {
			AnimationClip c = new AnimationClip { name = clip, length = 0.5f };
			c.AddEvent(new AnimationEvent { time = 0.3f, functionName = "StartAlphaAnimation" });
			star.GetComponent<Animation>().AddClip(c, clip);
			if (star.GetComponent<Animation>().clip == null) star.GetComponent<Animation>().clip = c;
		}
		star.GetComponent<ExperienceStar>().m_UIStarObj = uiStar;
		return star;
	}

	// A field shows one of its four experience stars when harvested.
	static void FarmPrefabs()
	{
		GameObject uiStar = (GameObject)Resources.Load("start/UIExpStar");
		uiStar.GetComponent<exSprite>();
		uiStar.GetComponent<UIExpStarAnimation>();
		GameObject field = (GameObject)Resources.Load("FIELD");
		GameObject[] stars = new GameObject[4];
		for (int i = 0; i < stars.Length; i++) {
			stars[i] = Star("ExpStar" + i, field.transform, uiStar, "ExpStar_" + i);
			stars[i].SetActive(false);
		}
		FieldManager fm = field.GetComponent<FieldManager>();
		fm.m_ExpStarList = stars;
		// A field is empty until the save says what grows on it.
		fm.m_State = FieldManager.FieldState.NONE;
		fm.m_GrowItem = ItemList.NONE;
	}

	// The signboards where the island is extended (MapController.m_KanbanList, by signboard id; the bridge's is 4), the broken bridge and
	// staircase, and the bushes of each extension (BushList<id>/BushCollider) that the signboards clear.
	static void Signboards(SceneBuilder b, GameObject island, MapController map)
	{
		map.m_BrokenBridge = Signboard(b, island, "BrokenBridgeBase", 4, new Vector2Int(14, 13));
		map.m_BrokenStaircase = Signboard(b, island, "BrokenStaircaseBase", 4, new Vector2Int(14, 29));
		Vector2Int[] at = { new Vector2Int(9, 6), new Vector2Int(21, 6), new Vector2Int(9, 20), new Vector2Int(21, 20), new Vector2Int(14, 13),
			new Vector2Int(9, 35), new Vector2Int(21, 35) };
		map.m_KanbanList = new ExtendFieldManager[at.Length];
		for (int i = 0; i < at.Length; i++)
			map.m_KanbanList[i] = i == 4 ? map.m_BrokenBridge : Signboard(b, island, "Signboard" + i, i, at[i]);
		Transform bushes = island.transform.Find("BushBox");
		for (int id = 0; id < 35; id++) {
			GameObject bush = b.Obj("BushCollider", b.Obj("BushList" + id, bushes).transform, typeof(BoxCollider));
			bush.tag = "GameObject";
			bush.transform.position = map.m_KanbanList[id / 5].transform.position + new Vector3(0f, 3f, 1f);
			bush.GetComponent<BoxCollider>().enabled = false;
		}
	}

	static ExtendFieldManager Signboard(SceneBuilder b, GameObject island, string name, int id, Vector2Int mapPoint)
	{
		GameObject board = b.Obj(name, island.transform, typeof(BoxCollider), typeof(ExtendFieldManager));
		board.tag = "GameObject";
		// MapController.MapPointCreate's point of the grid (x, y).
		board.transform.position = new Vector3((mapPoint.x + mapPoint.y) * 2f - 60f, mapPoint.y - mapPoint.x + 1f, mapPoint.y);
		board.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		ExtendFieldManager extend = board.GetComponent<ExtendFieldManager>();
		extend.m_SignboardId = id;
		b.Wire(extend, board.transform, 1);
		return extend;
	}

	static void FarmWired(SceneBuilder b, GameObject island, GameObject ui)
	{
		MapController map = SceneBuilder.Get<List<GameObject>>(b, "m_Roots").Find(r => r.name == "GameController").GetComponent<MapController>();
		Signboards(b, island, map);
		b.Button("ConsumeButton", ui.transform.Find("DialogExtendField"), ui.transform.Find("DialogExtendField").gameObject, UI(-120f, -150f), new Vector2(160f, 80f));
		// The level-up window's close button is touched once its clip has shown it.
		Transform close = ui.transform.Find("DialogLevelUp/CloseButton");
		SceneBuilder.Set(ui.transform.Find("DialogLevelUp").GetComponent<LvUpDialog>(), "m_CloseButton", close);
		AnimationClip shown = new AnimationClip { name = "CloseButtonAnimation", length = 0.5f };
		shown.AddEvent(new AnimationEvent { time = 0.5f, functionName = "SetEnableCollider" });
		close.gameObject.AddComponent<Animation>().AddClip(shown, shown.name);
	}
}
