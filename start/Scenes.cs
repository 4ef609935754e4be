// The objects of the game's two scenes, "Boot" and "game", made as the scene files would make them: the project's
// components, their references, the cameras, and the buttons and places that the player touches.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// The 2D interface lies at this point of the world, away from the island, seen by the title and UI cameras.
	public static readonly Vector3 UIOrigin = new Vector3(5000f, 0f, 0f);
	const float UIHalfHeight = 320f;

	static Camera Cam(SceneBuilder b, string name, Vector3 position, float size, params Type[] more)
	{
		GameObject go = b.Obj(name, null, typeof(Camera));
		foreach (Type t in more) go.AddComponent(t);
		Camera cam = go.GetComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = size;
		go.transform.position = position;
		return cam;
	}

	// Animation clips of the given names: the scene's animations are art that is not here, so each lasts seconds and shows nothing.
	static void Clips(GameObject go, float seconds, params string[] names)
	{
		foreach (string name in names) go.GetComponent<Animation>().AddClip(new AnimationClip { name = name, length = seconds }, name);
	}

	// A cat's ex2D clip of frames of the given seconds: as the clip's art does, each frame sends AnimeEvent with its number.
	static exSpriteAnimClip EventClip(string name, int frames, float seconds)
	{
		exSpriteAnimClip clip = new exSpriteAnimClip { name = name };
		for (int frame = 0; frame < frames; frame++) {
			clip.frameInfos.Add(new ex2D.exFrameInfo { length = seconds });
			clip.eventInfos.Add(new ex2D.exEventInfo { time = frame * seconds, methodName = "AnimeEvent", param = frame });
		}
		return clip;
	}

	// The item prefabs (Resources/<ItemList name>) are blank, but touched as the game's objects are: tagged, with a collider of a tile's size,
	// and holding the classes of their kind only, as SceneBuilder.Kind keeps them (a field its FieldManager, a bench no ProcessingFacilityManager).
	static void ItemPrefabs()
	{
		foreach (string name in Enum.GetNames(typeof(ItemList))) {
			GameObject prefab = Resources.Load(name) as GameObject;
			if (prefab == null || prefab.tag == "GameObject") continue;
			prefab.tag = "GameObject";
			// The objects whose MeshCollider the game turns off while their place is not extended are touched through it alone (a tile's
			// box), where their touch mask (DecoPrefab) is opaque.
			if (Array.IndexOf(MeshTouched.Split(' '), name) >= 0) prefab.GetComponent<MeshCollider>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(3f, 1.5f, 1f)) };
			else prefab.GetComponent<BoxCollider>().size = new Vector3(3f, 1.5f, 1f);
			foreach (Type kind in ItemKind(name)) prefab.GetComponent(kind);
			DecoPrefab(name, prefab);
			prefab.GetComponent<ObjectManager>();
		}
		FarmPrefabs();
	}

	// The rocks, the star rocks, the trees, the pink flower and the goddess statues (GameController.CreateItemObject, FirstObjectSet; MapController.OpenAreaCheck).
	const string MeshTouched = "ROCK ROCKSTAR TREE1 TREE2 TREE3 FLOWERPINK GODDESSSTATUES";

	// The facilities, by the names SaveDataManager restores them under.
	const string Facilities = "BAKERY DAIRY FRYER SMOKING GRILL BLENDER POT ICECREAMMAKER KITCHEN CAKEOVEN TOFUFACTORY STEAMER HAMBURGERSHOP "
		+ "PANCAKESHOP SMOOTHIE FISHBAITFACTORY BREADFACTORY BBQGRILL SUSHISHOP SANDWICHFACTORY ODENSTAND CHOCOLATEFACTORY FLORIST SCOOPFACTORY JEWELRYSTUDIO";

	// The class that tells what an item placed on the island is, as the game asks it of the island's objects.
	static Type[] ItemKind(string name)
	{
		switch (name) {
		case "FIELD": return new[] { typeof(FieldManager) };
		case "FLOWERBED": return new[] { typeof(FlowerBedManager) };
		case "CHICKENCOOP": case "APIARY": case "COWPASTURE": case "PIGPEN": return new[] { typeof(DomesticAnimalManager) };
		case "APPLETREE": case "BANANATREE": case "CACAOTREE": case "COCONUTTREE": case "PEARTREE": return new[] { typeof(TreeManager) };
		case "ROCK": case "ROCKSTAR": return new[] { typeof(RockManager) };
		case "TREE1": case "TREE2": case "TREE3": return new[] { typeof(ObstacleTreeManager) };
		case "FISHROD1": case "FISHROD2": return new[] { typeof(FishingRod), typeof(RodAnimeSprite) };
		// The goddess statues stand in the island itself (Game/GODDESSSTATUES), where their tutorial step and their tap find them.
		case "GODDESSSTATUES": return new[] { typeof(RockStarGenerator) };
		// So do the pink flowers (Game/FLOWERPINK) and the slope (Game/SLOPE): their parts, no DecoPartConnect, which would move them.
		case "FLOWERPINK": return new[] { typeof(Rafflesia) };
		case "SLOPE": return new[] { typeof(Slope) };
		}
		if (Array.IndexOf(Facilities.Split(' '), name) >= 0) return new[] { typeof(ProcessingFacilityManager) };
		if (name.Contains("TILE") && !name.Contains("FENCE")) return new[] { typeof(DecoPartTile) };
		return new[] { typeof(DecoPartConnect) };
	}

	// The windows the code opens by name, each "DialogX" holding its class (XDialog, or as named below), closed until opened.
	const string DialogNames = "Achievement AchievementComplete AddMoney AddRuby Advanced Birth BuildingExtend Caution ChargeProtection "
		+ "CheckInviteMode Config ConnectMethodLINE ConnectMethodMeowing ConnectMethodSelect Copy ErrorMessage EventNews "
		+ "ExplorerItem ExplorerPointEvent ExtendField FishDictionary FishDictionaryDetail FishingAchieveAccept FishingBaitShop FishingBroken "
		+ "FishingLevelUp FlowerPointEvent Friend FriendIslandMenu GetFishingRod HardProtection Input IslandDecoShop IslandName LevelUp "
		+ "LineMatchingMenu LoginBonus LoginBonusPopup MoveFriendIsland MyIslandMenu Nekocan NetworkError NetworkNoConnection NewFlower News Ok "
		+ "OrderLine OutputSimple Password PresentBox PresentGet PreviewIslandDeco RockStarItem RodHint SHOP ScreenShot SearchMeowing "
		+ "SerialInput ShopLevel ShopOrder SuccessionBuy TextureDownloadError TimeoutRetry UseRuby WebView YesBack YesNo";
	static readonly string[] DialogClasses = { "LevelUp:LvUpDialog", "FishingLevelUp:LvUpFishingDialog", "BuildingExtend:ExtendBuildingDialog",
		"ExtendCave:ExtendBuildingDialog", "FlowerPointEvent:ClearFlowerPointEventDialog",
		"Nekocan:NekocanItemDialog", "IslandName:UpdateIslandNameDialog", "CheckInviteMode:DialogInvite",
		"OutputSimple:FriendNormalOutput", "Input:FriendNormalInput", "ErrorMessage:DialogTimeoutRetry" };

	static List<GameObject> Dialogs(SceneBuilder b, Transform ui, string names = DialogNames)
	{
		var classes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
		foreach (Type t in typeof(DialogBase).Assembly.GetTypes())
			if (typeof(DialogBase).IsAssignableFrom(t) && !t.IsAbstract) classes[t.Name] = t;
		foreach (string pair in DialogClasses) classes[pair.Split(':')[0] + "Dialog"] = classes[pair.Split(':')[1]];
		var dialogs = new List<GameObject>();
		foreach (string x in names.Split(' ')) {
			Type t;
			if (!classes.TryGetValue(x + "Dialog", out t) && !classes.TryGetValue("Dialog" + x, out t) && !classes.TryGetValue(x, out t)) continue;
			GameObject dialog;
			if (ui != null) {
				dialog = b.Obj("Dialog" + x, ui, t, typeof(Animation));
			} else {
				// A window that UIController loads from Resources/Dialog when the scene has none: a prefab, made once.
				dialog = b.Prefab((GameObject)Resources.Load("Dialog/Dialog" + x));
				if (dialog.transform.Find("CloseButton") != null) continue;
				dialog.GetComponent<Animation>();
				dialog.GetComponent(t);
			}
			dialog.transform.localPosition = Vector3.zero;
			// Each window closes by its close button, at the same point.
			b.Button("CloseButton", dialog.transform, dialog, UI(300f, 200f), new Vector2(80f, 80f)).transform.localPosition = new Vector3(300f, 200f, 0f);
			// Its backdrop, behind its parts and before the windows and the interface behind it, takes the taps that fall on the window.
			GameObject backdrop = b.Obj("Backdrop", dialog.transform, typeof(BoxCollider));
			backdrop.tag = "UI";
			backdrop.transform.localPosition = new Vector3(0f, 0f, 20f);
			backdrop.GetComponent<BoxCollider>().size = new Vector3(960f, 640f, 1f);
			dialog.SetActive(false);
			dialogs.Add(dialog);
		}
		return dialogs;
	}

	// The inner objects that the code finds by path.
	static void Paths(SceneBuilder b, Transform root, params string[] paths)
	{
		foreach (string path in paths) {
			Transform at = root;
			foreach (string name in path.Split('/')) at = at.Find(name) ?? b.Obj(name, at).transform;
		}
	}

	// Children named as given, "Name:Component" with that project component.
	static void Parts(SceneBuilder b, Transform parent, params string[] parts)
	{
		foreach (string part in parts) {
			string[] p = part.Split(':');
			Type t = p.Length > 1 ? typeof(GameController).Assembly.GetType(p[1]) : null;
			if (p.Length > 1 && t == null) Console.WriteLine("[start] no class " + p[1]);
			if (t != null) b.Obj(p[0], parent, t);
			else b.Obj(p[0], parent);
		}
	}

	// A point of the interface, in pixels from the screen's centre.
	static Vector3 UI(float x, float y) { return UIOrigin + new Vector3(x, y, 0f); }

	public static void Game()
	{
		SceneBuilder b = new SceneBuilder();
		Camera game = Cam(b, "GameCamera", GameCamera.POSITION_DEFAULT, GameCamera.DEFAULT_SIZE, typeof(GameCamera));
		game.tag = "MainCamera";
		Camera assist = Cam(b, "TouchAssistCamera", GameCamera.POSITION_DEFAULT, GameCamera.DEFAULT_SIZE);
		Camera uiCamera = Cam(b, "UICamera", UIOrigin + new Vector3(0f, 0f, -1000f), UIHalfHeight, typeof(UICamera));

		// The boot scene's windows end with it: the game's UI takes their place.
		GameObject bootUI = GameObject.Find("UI");
		if (bootUI != null) UnityEngine.Object.DestroyImmediate(bootUI);
		GameObject island = b.Obj("Game", null);
		GameObject ui = b.Obj("UI", null, typeof(UIController));
		ui.transform.position = UIOrigin;
		// The popups are placed through the camera that draws the interface.
		ui.GetComponent<UIController>().m_UICamera = uiCamera;
		// The interface's parts by the names the code finds them, with their managers (the windows' dark back, found by its sInstance, by
		// its class's name, its sprite on its own object: "BackGround" is the island's, Farm's).
		Parts(b, ui.transform, "Ruby", "Money:MoneyCounterManager", "EventCurrency:EventCurrencyCounterManager", "Experience", "CatCount",
			"PresentBox", "OrderLine", "ShutterParent:ShutterParentManager", "ShutterNormal:ShutterNormalManager",
			"ShutterSpecial:ShutterSpecialManager", "AssistButtons:AssistButtons", "BackGroundAnimation:BackGroundAnimation",
			"ProcessedGoodsPopup:ProcessedGoodsPopup", "OrderAddMoney:OrderAddMoney",
			"FishingPopUp:FishingPopup", "FishingCollider:ButtonManager", "UIFishingFight:FishingFightUI", "UIFishingResult:FishingResultUI");
		GameObject back = ui.transform.Find("BackGroundAnimation").gameObject;
		SceneBuilder.Set(back.GetComponent<BackGroundAnimation>(), "m_BackGround", back.AddComponent<exSpriteBorder>());
		Parts(b, island.transform, "AnimalController:AnimalController", "CatController:CatController", "ExplorerController:ExplorerController",
			"OrderShop:OrderShopPositionManager", "Ship:ShipController");
		GameObject managers = b.Obj("Managers", null);
		// The sound manager made at boot stays (DontDestroyOnLoad): a second one would load the sounds again.
		Parts(b, managers.transform, "ServerStatusController:ServerStatusController",
			"AchievementController:AchievementController", "TutorialController:TutorialController",
			"FriendIslandController:FriendIslandController", "AddPointManager:AddPointManager", "ShopOrderManager:ShopOrderManager",
			"ShopLineManager:ShopLineManager", "ShopLevelController:ShopLevelController", "EventController:EventController",
			"LogController:LogController");
		SceneBuilder.Set(ui.GetComponent<UIController>(), "m_DialogList", Dialogs(b, ui.transform));
		Paths(b, ui.transform, "ShutterNormal/Clip/ItemList/ADZUKI");
		// Each part of the game builds its objects, buttons and window parts (Scenes.<Part>.cs).
		Farm(b, island, ui);
		Shop(b, island, ui);
		Deco(b, island, ui);
		Fishing(b, island, ui);
		Explorer(b, island, ui);
		Friends(b, island, ui);
		Settings(b, island, ui);
		Core(b, island, ui);

		GameObject bg = b.Obj("BgParent", null);
		b.Obj("Bg", bg.transform, typeof(exSpriteBorder));

		ItemPrefabs();
		GameObject controllers = b.Obj("GameController", null, typeof(GameController), typeof(PlayerController), typeof(MapController),
			typeof(TouchController), typeof(FishingController));
		GameController gc = controllers.GetComponent<GameController>();
		gc.m_MainCamera = game;
		gc.m_Game = island;
		gc.m_UI = ui;
		gc.m_CatFood = CatFoodPrefab();
		// The boxes that hold the island's objects stand in the island.
		foreach (System.Reflection.FieldInfo f in typeof(GameController).GetFields())
			if (f.FieldType == typeof(GameObject) && f.Name.EndsWith("Box")) f.SetValue(gc, b.Obj(f.Name.Substring(2), island.transform));
		TouchController tc = controllers.GetComponent<TouchController>();
		tc.m_GameCamera = game;
		tc.m_UICamera = uiCamera;
		tc.m_TouchAssistCamera = assist;
		// The icon of a used item (a seed, a tool, feed, bait) is a prefab holding its UseItemAnimation, copied at each use.
		tc.m_UseItemSprite = (GameObject)Resources.Load("start/UseItemSprite");
		tc.m_UseItemSprite.GetComponent<UseItemAnimation>();
		Butterfly(b, island);
		b.WireAll();
		// What the wiring made, each part completes.
		FarmWired(b, island, ui);
		ShopWired(b, island, ui);
		DecoWired(b, island, ui);
		FishingWired(b, island, ui);
		ExplorerWired(b, island, ui);
		FriendsWired(b, island, ui);
		SettingsWired(b, island, ui);
		CoreWired(b, island, ui);
		b.Activate();
		CoreAwake(ui);
	}

	// Inner objects found by path in the popups that UIController holds, "m_Field:path:path".
	static void PopupPaths(SceneBuilder b, UIController uic, params string[] popups)
	{
		foreach (string popup in popups) {
			string[] p = popup.Split(':');
			object part = SceneBuilder.Get<object>(uic, p[0]);
			Transform at = part is Component ? ((Component)part).transform : ((GameObject)part).transform;
			Paths(b, at, p[1..]);
		}
	}
}
