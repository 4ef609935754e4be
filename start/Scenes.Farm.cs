// The farm's part of the game scene: fields, flower beds, trees, rocks, the island's extension and the level-up.
using System;
using System.Collections.Generic;
using System.Linq;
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
		// The grow meter a tap on a growing field, bed, animal or tree shows (UIController.GrowMeterActiveOn), beside DialogUseRuby; its
		// ShortageButton, where Tutorial_Ruby points, offers to finish the object shown for rubies (GrowMeter.ButtonReleased: DialogUseRuby).
		GrowMeter meter = b.Obj("GrowMeter", ui.transform, typeof(GrowMeter)).GetComponent<GrowMeter>();
		meter.m_Meter = b.Obj("Meter", meter.transform, typeof(exSpriteBorder)).GetComponent<exSpriteBorder>();
		meter.m_CropImages = b.Obj("Crop", meter.transform, typeof(exSprite)).GetComponent<exSprite>();
		meter.m_Timer = b.Obj("Timer", meter.transform, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>();
		b.Button("ShortageButton", meter.transform, meter.gameObject, Vector3.zero, new Vector2(80f, 40f)).transform.localPosition = new Vector3(0f, -40f, -1f);
		meter.gameObject.SetActive(false);
		uic.m_GrowMeter = meter;
		LevelUp(b, ui.transform.Find("DialogLevelUp").GetComponent<LvUpDialog>());
		RockStarItem(b, ui.transform.Find("DialogRockStarItem").GetComponent<RockStarItemDialog>());
	}

	// DialogRockStarItem shows the item a star rock gave and its count, each part playing its own clip; its close button is enabled
	// when the window's opening clip is over (FinishEffects).
	static void RockStarItem(SceneBuilder b, RockStarItemDialog dialog)
	{
		dialog.m_CloseButton = dialog.transform.Find("CloseButton").GetComponent<BoxCollider>();
		AnimationClip open = new AnimationClip { name = "OpenRockStarItemDialog", length = 0.5f };
		open.AddEvent(new AnimationEvent { time = 0.5f, functionName = "FinishEffects" });
		dialog.GetComponent<Animation>().AddClip(open, open.name);
		dialog.m_ItemSprite = b.Obj("Item", dialog.transform, typeof(exSprite), typeof(ItemIconSprite)).GetComponent<ItemIconSprite>();
		dialog.m_ItemCountFont = b.Obj("Count", dialog.transform, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>();
		dialog.m_ItemCountBg = b.Obj("CountBg", dialog.transform, typeof(exSpriteBorder)).GetComponent<exSpriteBorder>();
		dialog.m_Crackers = b.Obj("Crackers", dialog.transform).transform;
	}

	// Each part of a window that plays its parts' clips (RockStarItemDialog.StartAnimation) has its own.
	static void PartClips(Transform window)
	{
		foreach (Transform part in window) {
			Animation clips = part.GetComponent<Animation>() ?? part.gameObject.AddComponent<Animation>();
			if (clips.clip == null) clips.clip = new AnimationClip { name = part.name + "Animation", length = 0.5f };
			PartClips(part);
		}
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

	// The items of a kind, in the order they unlock in (a popup shows as many of its first icons as the level has unlocked).
	static ItemList[] ItemsOf(ShopType type)
	{
		return Resources.Load<ItemListParam>("ItemListParam.param").Param.Where(item => item.ShopType == type)
			.OrderBy(item => item.UnLockLevel).Select(item => item.ObjectName).ToArray();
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

	// A field shows one of its first four experience stars when harvested, all five in the fountain of a lucky harvest.
	static void FarmPrefabs()
	{
		GameObject uiStar = (GameObject)Resources.Load("start/UIExpStar");
		uiStar.GetComponent<exSprite>();
		uiStar.GetComponent<UIExpStarAnimation>();
		GameObject field = (GameObject)Resources.Load("FIELD");
		FieldManager fm = field.GetComponent<FieldManager>();
		fm.m_ExpStarList = Stars(field.transform, uiStar, 5);
		// A field is empty until the save says what grows on it.
		fm.m_State = FieldManager.FieldState.NONE;
		fm.m_GrowItem = ItemList.NONE;
	}

	// The flower bed: the sprout's texture at each of its three growing steps, the harvest with the fountain of stars of a lucky harvest,
	// the five experience stars and the flower event's effect (a prefab of its own).
	static void FlowerBedPrefab(SceneBuilder b, GameObject uiStar)
	{
		GameObject prefab = (GameObject)Resources.Load("FLOWERBED");
		FlowerBedManager bed = prefab.GetComponent<FlowerBedManager>();
		SceneBuilder.Set(bed, "m_TextureOffsets", new Vector2[3]);
		SceneBuilder.Get<exSprite>(bed, "m_Texture").gameObject.AddComponent<MeshRenderer>();
		SceneBuilder.Set(bed, "m_ExpStarList", Stars(prefab.transform, uiStar, 5));
		Fountain(b, SceneBuilder.Get<GameObject>(bed, "m_Harvest"), typeof(FlowerSeedFountainManager));
		Unmade(prefab, SceneBuilder.Get<UIFlowerEventAnimation>(bed, "m_UIFlowerEvent"));
		SceneBuilder.Set(bed, "m_UIFlowerEvent", Resources.Load("start/UIFlowerEvent", typeof(UIFlowerEventAnimation)));
		bed.m_GrowState = FlowerBedManager.GrowState.NONE;
		bed.m_GrowItem = ItemList.NONE;
	}

	// The Funassyi pear that a Funassyi mole drops (the prefab of its field m_PearFunassyiPrefab) flies to the event counter as an icon of
	// its own, as the bed's flower event does.
	static void PearPrefab()
	{
		PearFunassyi pear = (PearFunassyi)Resources.Load("start/m_PearFunassyiPrefab", typeof(PearFunassyi));
		Unmade(pear.gameObject, SceneBuilder.Get<UIFlowerEventAnimation>(pear, "m_UIPearFunassyi"));
		SceneBuilder.Set(pear, "m_UIPearFunassyi", Resources.Load("start/UIPearFunassyi", typeof(UIFlowerEventAnimation)));
	}

	static GameObject[] Stars(Transform parent, GameObject uiStar, int count)
	{
		GameObject[] stars = new GameObject[count];
		for (int i = 0; i < count; i++) {
			stars[i] = Star("ExpStar" + i, parent, uiStar, "ExpStar_" + i);
			stars[i].SetActive(false);
		}
		return stars;
	}

	// The fountain of stars that a lucky harvest shows from level 10 on (the harvest's child "fountain"), hidden until then.
	static void Fountain(SceneBuilder b, GameObject harvest, Type manager)
	{
		GameObject fountain = b.Obj("fountain", harvest.transform, typeof(ParticleEmitter), typeof(ParticleAnimator), manager);
		SceneBuilder.Set(fountain.GetComponent(manager), "m_Emitter", fountain.GetComponent<ParticleEmitter>());
		fountain.SetActive(false);
	}

	// The fruit trees, by TreeManager.m_TreeId: each bears eight fruits (Fruit_0..7, shown when ripe), picked by a tap, each with the star
	// that adds its experience; the tree's own ObjectManager keeps its place in the save.
	static void FruitTrees(SceneBuilder b, GameObject uiStar)
	{
		string[] fruits = { "BANANA", "APPLE", "CACAO", "COCONUT", "PEAR" };
		for (int id = 0; id < fruits.Length; id++) {
			GameObject prefab = (GameObject)Resources.Load(fruits[id] + "TREE");
			TreeManager tree = prefab.GetComponent<TreeManager>();
			tree.m_TreeId = id;
			tree.m_GrowItem = (ItemListProperty)(ItemList)Enum.Parse(typeof(ItemList), fruits[id]);
			tree.m_ThisObjectManager = prefab.GetComponent<ObjectManager>();
			for (int i = 0; i < tree.m_Fruits.Length; i++) {
				Unmade(prefab, tree.m_Fruits[i]);
				GameObject fruit = b.Obj("Fruit_" + i, prefab.transform, typeof(exSprite), typeof(BoxCollider), typeof(FruitManager));
				fruit.tag = "GameObject";
				fruit.transform.localPosition = new Vector3(-1.2f + 0.8f * (i % 4), 2f + i / 4, -0.5f);
				tree.m_Fruits[i] = fruit.GetComponent<exSprite>();
				FruitManager picked = fruit.GetComponent<FruitManager>();
				picked.m_GrowItem = tree.m_GrowItem;
				picked.m_GetItem = (GameObject)Resources.Load("start/GetItem");
				Star("ExpStar_0", fruit.transform, uiStar).SetActive(false);
				fruit.SetActive(false);
			}
		}
		Paths(b, ((GameObject)Resources.Load("start/GetItem")).transform, "UIGetItemOption", "BackLight", "Particle");
	}

	// The rocks, each holding its own ObjectManager. A broken star rock shows its present, tapped to get it: LocalItem, the item the rock
	// holds, or NetworkItem; the star rocks that come later are copies of its prefab (GameController.m_RockStar).
	static void Rocks(SceneBuilder b, GameController gc)
	{
		foreach (string name in new[] { "ROCK", "ROCKSTAR" }) {
			GameObject prefab = (GameObject)Resources.Load(name);
			RockManager rock = prefab.GetComponent<RockManager>();
			rock.m_ObjectManager = prefab.GetComponent<ObjectManager>();
			Unmade(prefab, rock.m_LocalItem, rock.m_LocalPresent.transform, rock.m_NetworkPresent.transform);
			rock.m_LocalPresent = Present(b, prefab, "LocalItem", typeof(ItemIconSprite));
			rock.m_LocalItem = rock.m_LocalPresent.GetComponent<ItemIconSprite>();
			rock.m_NetworkPresent = Present(b, prefab, "NetworkItem");
		}
		gc.m_RockStar = (GameObject)Resources.Load("ROCKSTAR");
		gc.m_RockStar.GetComponent<RockManager>().m_RockType = RockManager.RockType.STAR;
		// The star rocks that the goddess statues call come on a random empty place: the start tells where.
		gc.m_RockStar.GetComponent<ScreenPlace>().m_What = "star rock";
	}

	// Removes the blank parts that the wiring gave a prefab where the start makes parts of its own.
	static void Unmade(GameObject prefab, params Component[] parts)
	{
		foreach (Component part in parts)
			if (part != null && part.transform.parent == prefab.transform) UnityEngine.Object.DestroyImmediate(part.gameObject);
	}

	static GameObject Present(SceneBuilder b, GameObject rock, string name, params Type[] more)
	{
		GameObject present = b.Obj(name, rock.transform, new[] { typeof(BoxCollider), typeof(exSprite) }.Concat(more).ToArray());
		present.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		present.transform.localPosition = new Vector3(0f, 1.5f, -1f);
		present.SetActive(false);
		return present;
	}

	// The timber that a felled tree drops flies to the storage as a crop does (UICrop).
	static void ObstacleTrees()
	{
		GameObject crop = (GameObject)Resources.Load("start/UICrop");
		crop.GetComponent<UICropAnimation>();
		foreach (string name in new[] { "TREE1", "TREE2", "TREE3" })
			((GameObject)Resources.Load(name)).GetComponent<ObstacleTreeManager>().m_ExplorerTimberPrefab.m_AnimeManager.m_UICropObj = crop;
	}

	// The cat's pickaxe clip ("destroy") strikes the rock at its sixth frame.
	static void PickaxClip(CatController cats)
	{
		SceneBuilder.Get<GameObject>(cats, "characterPrefab").GetComponent<exSpriteAnimation>().animations.Add(EventClip("destroy", 7, 0.1f));
	}

	// The signboards where the island is extended (MapController.m_KanbanList, by signboard id; the bridge's is 4), the broken bridge and
	// staircase in the island's BackGround (the staircase's builders face its BrokenStaircaseSprite), and the bushes of each extension
	// (BushList<id>/BushCollider) that the signboards clear.
	static void Signboards(SceneBuilder b, GameObject island, MapController map)
	{
		GameObject background = b.Obj("BackGround", island.transform);
		map.m_BrokenBridge = Signboard(b, background, "BrokenBridgeBase", 4, new Vector2Int(14, 13));
		map.m_BrokenStaircase = Signboard(b, background, "BrokenStaircaseBase", 4, new Vector2Int(14, 29));
		b.Obj("BrokenStaircaseSprite", map.m_BrokenStaircase.transform);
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
		// Its builders are the game's cat, CatController's characterPrefab (its nail, which the bridge's Hammer shows: DecoWired).
		extend.m_ExtendCharacter = (GameObject)Resources.Load("start/characterPrefab");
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
		GameObject uiStar = (GameObject)Resources.Load("start/UIExpStar");
		FlowerBedPrefab(b, uiStar);
		PearPrefab();
		Fountain(b, ((GameObject)Resources.Load("FIELD")).GetComponent<FieldManager>().m_Harvest, typeof(CropFountainManager));
		FruitTrees(b, uiStar);
		Rocks(b, map.GetComponent<GameController>());
		ObstacleTrees();
		PartClips(ui.transform.Find("DialogRockStarItem"));
		PickaxClip(island.transform.Find("CatController").GetComponent<CatController>());
	}
}
