// The objects of the game's two scenes, "Boot" and "game", made as the scene files would make them: the project's
// components, their references, the cameras, and the buttons and places that the player touches.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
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

	// The item prefabs (Resources/<ItemList name>) are blank, but touched as the game's objects are: tagged, with a collider of a tile's size.
	// A decoration part's prefab holds the class of its name (SLOPE: Slope).
	static void ItemPrefabs()
	{
		var parts = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
		foreach (Type t in typeof(DecopartsManager).Assembly.GetTypes())
			if (typeof(DecopartsManager).IsAssignableFrom(t) && !t.IsAbstract) parts[t.Name] = t;
		foreach (string name in Enum.GetNames(typeof(ItemList))) {
			GameObject prefab = Resources.Load(name) as GameObject;
			if (prefab == null || prefab.tag == "GameObject") continue;
			prefab.tag = "GameObject";
			prefab.GetComponent<BoxCollider>().size = new Vector3(3f, 1.5f, 1f);
			Type part;
			if (parts.TryGetValue(name, out part)) prefab.GetComponent(part);
			// The pink flowers that the island starts with are rafflesias: their class holds their entry points.
			if (name == "FLOWERPINK") prefab.GetComponent<Rafflesia>();
		}
		// A field shows four experience stars when harvested.
		GameObject field = (GameObject)Resources.Load("FIELD");
		GameObject[] stars = new GameObject[4];
		for (int i = 0; i < stars.Length; i++) {
			stars[i] = new GameObject("ExpStar" + i, typeof(ExperienceStar));
			stars[i].SetActive(false);
			stars[i].transform.parent = field.transform;
		}
		field.GetComponent<FieldManager>().m_ExpStarList = stars;
	}

	// The cats' sprite animations are art that is not here: each clip that a cat plays (CharacterAnimeManager's names) lasts a fifth of a second.
	static void CatClips(GameObject cat)
	{
		exSpriteAnimation anime = cat.GetComponent<exSpriteAnimation>();
		var names = (Dictionary<CharaAnime, string[]>)typeof(CharacterAnimeManager)
			.GetField("anime2names", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		foreach (string[] pair in names.Values)
			foreach (string name in pair) {
				exSpriteAnimClip clip = new exSpriteAnimClip { name = name };
				clip.frameInfos.Add(new ex2D.exFrameInfo { length = 0.2f });
				anime.animations.Add(clip);
			}
	}

	// The windows the code opens by name, each "DialogX" holding its class (XDialog, or as named below), closed until opened.
	const string DialogNames = "Achievement AchievementComplete AddMoney AddRuby Advanced Birth BuildingExtend Caution ChargeProtection "
		+ "CheckInviteMethod CheckInviteMode Config ConnectMethodLINE ConnectMethodMeowing ConnectMethodSelect Copy ErrorMessage EventNews "
		+ "ExplorerItem ExplorerPointEvent ExtendField FishDictionary FishDictionaryDetail FishingAchieveAccept FishingBaitShop FishingBroken "
		+ "FishingLevelUp FlowerPointEvent Friend FriendIslandMenu GetFishingRod HardProtection Input Invite IslandDecoShop IslandName LevelUp "
		+ "LineMatchingMenu LoginBonus LoginBonusPopup MoveFriendIsland MyIslandMenu Nekocan NetworkError NetworkNoConnection NewFlower News Ok "
		+ "OrderLine OutputSimple Password PresentBox PresentGet PreviewIslandDeco RockStarItem RodHint SHOP ScreenShot SearchMeowing "
		+ "SerialInput ShopLevel ShopOrder SuccessionBuy TextureDownloadError TimeoutRetry UseRuby WebView YesBack YesNo";
	static readonly string[] DialogClasses = { "LevelUp:LvUpDialog", "FishingLevelUp:LvUpFishingDialog", "BuildingExtend:ExtendBuildingDialog",
		"Nekocan:NekocanItemDialog", "IslandName:UpdateIslandNameDialog", "CheckInviteMode:DialogCheckInvite", "CheckInviteMethod:DialogCheckInvite",
		"OutputSimple:SimpleDialog", "Input:FriendNormalInput" };

	static List<GameObject> Dialogs(SceneBuilder b, Transform ui)
	{
		var classes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
		foreach (Type t in typeof(DialogBase).Assembly.GetTypes())
			if (typeof(DialogBase).IsAssignableFrom(t) && !t.IsAbstract) classes[t.Name] = t;
		foreach (string pair in DialogClasses) classes[pair.Split(':')[0] + "Dialog"] = classes[pair.Split(':')[1]];
		var dialogs = new List<GameObject>();
		foreach (string x in DialogNames.Split(' ')) {
			Type t;
			if (!classes.TryGetValue(x + "Dialog", out t) && !classes.TryGetValue("Dialog" + x, out t) && !classes.TryGetValue(x, out t)) continue;
			GameObject dialog = b.Obj("Dialog" + x, ui, t, typeof(Animation));
			dialog.transform.position = UI(0f, 0f);
			// Each window closes by its close button, at the same point.
			b.Button("CloseButton", dialog.transform, dialog, UI(300f, 200f), new Vector2(80f, 80f));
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

	public static void Boot()
	{
		SceneBuilder b = new SceneBuilder();
		b.Obj("WebRequest", null, typeof(WebRequest));
		Camera titleCamera = Cam(b, "TitleCamera", UIOrigin + new Vector3(0f, 0f, -1000f), UIHalfHeight, typeof(TitleCamera));
		Camera openingCamera = Cam(b, "OpeningCamera", UIOrigin + new Vector3(0f, 0f, -1000f), UIHalfHeight);

		GameObject title = b.Obj("Title", null, typeof(Title));
		GameObject titleUI = b.Obj("TitleUI", title.transform);
		GameObject anchor = b.Obj("RightBottomAnchor", titleUI.transform);
		b.Button("PlayMovie", anchor.transform, title, UI(380f, -260f), new Vector2(80f, 60f));
		b.Button("Config", anchor.transform, title, UI(300f, -260f), new Vector2(80f, 60f));
		b.Button("Start", titleUI.transform, title, UI(0f, -200f), new Vector2(300f, 80f));
		SceneBuilder.Set(title.GetComponent<Title>(), "startupObjects", new[] { titleUI });

		GameObject opening = b.Obj("Opening", null, typeof(Opening), typeof(Animation));
		Opening op = opening.GetComponent<Opening>();
		Clips(opening, 3f, "Fall", "Fall2");
		SceneBuilder.Set(op, "openingCamera", openingCamera);
		GameObject storyBox = b.Obj("StoryBox", opening.transform);
		SceneBuilder.Set(op, "storyBox", storyBox.transform);
		Transform[] stories = new Transform[3];
		for (int i = 0; i < stories.Length; i++) stories[i] = b.Obj("Story" + i, storyBox.transform, typeof(exSprite)).transform;
		SceneBuilder.Set(op, "stories", stories);
		SceneBuilder.Set(op, "colorTable", new Color32[2 * stories.Length]);
		SceneBuilder.Set(op, "textKeys", new[] { "GAME_TITLE", "GAME_TITLE", "GAME_TITLE" });
		MeshFilter sky = b.Obj("Bg", opening.transform, typeof(MeshFilter)).GetComponent<MeshFilter>();
		sky.sharedMesh = new Mesh { vertices = new Vector3[4] };
		SceneBuilder.Set(op, "bgMeshFilter", sky);
		GameObject star = b.Obj("Star", opening.transform, typeof(Animation), typeof(Star));
		b.Obj("starDustParticle", star.transform, typeof(ParticleEmitter));
		SceneBuilder.Set(op, "star", star.transform);
		GameObject loading = b.Obj("Loading", null);

		GameObject agreement = b.Obj("DialogAgreement", null, typeof(AgreementDialog), typeof(Animation));
		agreement.transform.position = UI(0f, 0f);
		AgreementDialog ad = agreement.GetComponent<AgreementDialog>();
		b.Button("CheckBox", agreement.transform, agreement, UI(0f, -60f), new Vector2(300f, 60f));
		ButtonManager agree = b.Button("AgreeButton", agreement.transform, agreement, UI(0f, -140f), new Vector2(300f, 60f));
		ad.AgreeButton = agree.gameObject.AddComponent<exSpriteBorder>();
		ad.AgreeButtonBoxCollider = agree.GetComponent<BoxCollider>();

		GameObject boot = b.Obj("BootController", null, typeof(BootController));
		BootController bc = boot.GetComponent<BootController>();
		SceneBuilder.Set(bc, "m_Title", title.GetComponent<Title>());
		SceneBuilder.Set(bc, "titleCamera", titleCamera);
		bc.openingCamera = openingCamera;
		bc.m_opening = opening.GetComponent<Opening>();
		bc.Opening = opening;
		bc.Loading = loading;
		bc.m_AgreementDialog = ad;
		b.WireAll();
		b.Activate();
	}

	public static void Game()
	{
		SceneBuilder b = new SceneBuilder();
		Camera game = Cam(b, "GameCamera", GameCamera.POSITION_DEFAULT, GameCamera.DEFAULT_SIZE, typeof(GameCamera));
		game.tag = "MainCamera";
		Camera assist = Cam(b, "TouchAssistCamera", GameCamera.POSITION_DEFAULT, GameCamera.DEFAULT_SIZE);
		Camera uiCamera = Cam(b, "UICamera", UIOrigin + new Vector3(0f, 0f, -1000f), UIHalfHeight, typeof(UICamera));

		GameObject island = b.Obj("Game", null);
		GameObject locater = b.Obj("FishingPointLocater", island.transform);
		// The fishing point stands at the sea to the left of the fields.
		locater.transform.position = new Vector3(-37f, -8f, -17f);
		GameObject point = b.Obj("FishingPoint", locater.transform, typeof(FishingPoint));
		b.Obj("Signboard", point.transform, typeof(SignboardController));
		b.Obj("SeaCollider", point.transform);
		b.Obj("RodBox", point.transform, typeof(FishingRodBox));
		// The bait bucket of the fishing point: touching it opens the bait popup.
		GameObject bucket = b.Obj("Bucket", point.transform, typeof(BoxCollider), typeof(ButtonOnGame));
		bucket.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		SceneBuilder.Set(bucket.GetComponent<ButtonOnGame>(), "callbackObject", point);
		SceneBuilder.Set(bucket.GetComponent<ButtonOnGame>(), "method", "TapBucket");
		bucket.GetComponent<ButtonOnGame>().touchType = ButtonOnGame.TouchType.Begin;
		b.Obj("FISHBAITFACTORY", point.transform, typeof(ProcessingFacilityManager), typeof(ObjectManager));
		GameObject cave = b.Obj("ExplorerCave", b.Obj("ExplorerLocater", island.transform).transform);
		b.Obj("SCOOPFACTORY", cave.transform, typeof(ProcessingFacilityManager), typeof(ObjectManager));
		// Until it is rebuilt, the broken fishing point stands there instead: touching it calls its OnTap.
		GameObject broken = b.Obj("BrokenFishingPoint", locater.transform, typeof(ExtendBuildingObject), typeof(BrokenFishingObject),
			typeof(BoxCollider), typeof(ButtonOnGame));
		broken.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		SceneBuilder.Set(broken.GetComponent<ButtonOnGame>(), "callbackObject", broken);
		SceneBuilder.Set(broken.GetComponent<ButtonOnGame>(), "method", "OnTap");
		broken.GetComponent<ButtonOnGame>().touchType = ButtonOnGame.TouchType.Begin;

		GameObject ui = b.Obj("UI", null, typeof(UIController));
		ui.transform.position = UIOrigin;
		// The interface's parts by the names the code finds them, with their managers.
		Parts(b, ui.transform, "Ruby", "Money:MoneyCounterManager", "EventCurrency:EventCurrencyCounterManager", "Experience", "CatCount",
			"PresentBox", "OrderLine", "ShutterParent:ShutterParentManager", "ShutterNormal:ShutterNormalManager",
			"ShutterSpecial:ShutterSpecialManager", "AssistButtons:AssistButtons", "BackGround:BackGroundAnimation",
			"ProcessedGoodsPopup:ProcessedGoodsPopup", "OrderAddMoney:OrderAddMoney",
			"FishingPopUp:FishingPopup", "FishingCollider:ButtonManager", "UIFishingFight:FishingFightUI", "UIFishingResult:FishingResultUI");
		Parts(b, island.transform, "AnimalController:AnimalController", "CatController:CatController", "ExplorerController:ExplorerController",
			"OrderShop:OrderShopPositionManager", "Ship:ShipController");
		GameObject managers = b.Obj("Managers", null);
		// The sound manager made at boot stays (DontDestroyOnLoad): a second one would load the sounds again.
		Parts(b, managers.transform, "ServerStatusController:ServerStatusController",
			"AchievementController:AchievementController", "TutorialController:TutorialController",
			"FriendIslandController:FriendIslandController", "AddPointManager:AddPointManager", "ShopOrderManager:ShopOrderManager",
			"ShopLineManager:ShopLineManager", "ShopLevelController:ShopLevelController", "EventController:EventController",
			"LogController:LogController");

		// The shop's icon opens the shop window (UIController.Open opens "Dialog" + the button's name).
		b.Button("SHOP", ui.transform, ui, UI(400f, 250f), new Vector2(100f, 100f)).MethodToEnded = "Open";
		SceneBuilder.Set(ui.GetComponent<UIController>(), "m_DialogList", Dialogs(b, ui.transform));
		Paths(b, ui.transform, "ShutterNormal/Clip/ItemList/ADZUKI", "UIFishingFight/FishGauge/CatIcon", "UIFishingFight/FishGauge/MeterInner",
			"UIFishingFight/FishingExp/FishIcon", "UIFishingResult/Achieve_1", "UIFishingResult/Achieve_2", "UIFishingResult/Achieve_3",
			"UIFishingResult/AchieveDetail_1", "UIFishingResult/AchieveDetail_2", "UIFishingResult/AchieveDetail_3", "UIFishingResult/AchieveText",
			"UIFishingResult/AnimIcon", "UIFishingResult/Bg", "UIFishingResult/ClearText", "UIFishingResult/ClearText_us",
			"UIFishingResult/DetailContents/FishName", "UIFishingResult/DetailContents/Stars", "UIFishingResult/Light", "UIFishingResult/PhotoContents/Get",
			"UIFishingResult/PhotoContents/New", "UIFishingResult/PhotoContents/Photo/Fish", "UIFishingResult/RareLight",
			"UIFishingResult/RecordSizeBaseText/RecordSizeText", "UIFishingResult/ShutterEntryPoint");
		Transform fishingFloat = b.Obj("Float", point.transform, typeof(Float)).transform;
		Paths(b, fishingFloat, "image", "water");
		SceneBuilder.Set(point.GetComponent<FishingPoint>(), "fishingFloat", fishingFloat.GetComponent<Float>());
		GameObject rods = b.Obj("FishingRodPopUp", ui.transform, typeof(FishingRodDialog));
		Paths(b, rods.transform, "Menu/FrontPage", "Menu/DegPage", "Menu/AddPage", "Info/BrokenText", "Info/Count/CounterFont", "Info/EquipButton/Text",
			"Info/RepairButton", "Info/RepairTime/CounterFont", "Info/Status", "Info/TimeMeter/MeterBtm/Count", "Info/TimeMeter/MeterBtm/MeterMid",
			"Info/TimeMeter/ShortTimeBtn/RubyBase/Number");
		GameObject facility = b.Obj("FacilityPopUp", ui.transform, typeof(ProcessingFacilityUI2));
		SceneBuilder.Set(ui.GetComponent<UIController>(), "m_FacilityPopUp", facility);

		GameObject bg = b.Obj("BgParent", null);
		b.Obj("Bg", bg.transform, typeof(exSpriteBorder));

		ItemPrefabs();
		GameObject controllers = b.Obj("GameController", null, typeof(GameController), typeof(PlayerController), typeof(MapController),
			typeof(TouchController), typeof(FishingController));
		GameController gc = controllers.GetComponent<GameController>();
		gc.m_MainCamera = game;
		gc.m_Game = island;
		gc.m_UI = ui;
		// The boxes that hold the island's objects stand in the island.
		foreach (System.Reflection.FieldInfo f in typeof(GameController).GetFields())
			if (f.FieldType == typeof(GameObject) && f.Name.EndsWith("Box")) f.SetValue(gc, b.Obj(f.Name.Substring(2), island.transform));
		TouchController tc = controllers.GetComponent<TouchController>();
		tc.m_GameCamera = game;
		tc.m_UICamera = uiCamera;
		tc.m_TouchAssistCamera = assist;
		// The butterfly that appears on the island is a prefab: it flies between twelve points.
		ButterflyAnimationManager butterfly = (ButterflyAnimationManager)Resources.Load("start/Butterfly", typeof(ButterflyAnimationManager));
		var points = new List<Transform>();
		for (int i = 0; i < 12; i++) points.Add(b.Obj("Point" + i, butterfly.transform).transform);
		SceneBuilder.Set(butterfly, "m_EntryPoints", points);
		SceneBuilder.Set(butterfly, "m_TurnPoints", points);
		SceneBuilder.Set(butterfly, "m_WingColorSamples", new List<Color> { Color.white });
		island.transform.Find("AnimalController").GetComponent<AnimalController>().m_Butterfly = butterfly;
		b.WireAll();
		CatClips(SceneBuilder.Get<GameObject>(island.transform.Find("CatController").GetComponent<CatController>(), "characterPrefab"));
		// The popups' inner objects that UIController finds by path.
		UIController uic = ui.GetComponent<UIController>();
		foreach (string popup in new[] { "m_AXPopUp:AX/Counter/Count", "m_PickaxPopUp:PICKAX/Counter/Count", "m_TreePopUp:WateringCan",
			"m_AnimalPopUp:UI/Counter/Count", "m_FavoriteButton:Friend_After_Icon:Friend_Before_Icon",
			"m_ExperienceGauge:Experience:FriendIslandBG/FriendName", "m_ObjectMoveAssistButtons:ButtonsParent",
			"m_LikeButton:Bg:Like_After_Icon:Like_Before_Icon" }) {
			string[] p = popup.Split(':');
			object part = SceneBuilder.Get<object>(uic, p[0]);
			Transform at = part is Component ? ((Component)part).transform : ((GameObject)part).transform;
			Paths(b, at, p[1..]);
		}
		// The facility window shows four goods.
		var infos = new List<ProcessingFacilityUI2.Informations>();
		for (int i = 0; i < 4; i++) {
			infos.Add(new ProcessingFacilityUI2.Informations());
			b.Wire(infos[i], b.Obj("Info" + i, facility.transform).transform, 1);
		}
		facility.GetComponent<ProcessingFacilityUI2>().m_Infos = infos;
		b.Activate();
	}
}
