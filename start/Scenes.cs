// The objects of the game's two scenes, "Boot" and "game", made as the scene files would make them: the project's
// components, their references, the cameras, and the buttons and places that the player touches.
using System;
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
		Camera titleCamera = Cam(b, "TitleCamera", UIOrigin + new Vector3(0f, 0f, -100f), UIHalfHeight, typeof(TitleCamera));
		Camera openingCamera = Cam(b, "OpeningCamera", UIOrigin + new Vector3(0f, 0f, -100f), UIHalfHeight);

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
		Camera uiCamera = Cam(b, "UICamera", UIOrigin + new Vector3(0f, 0f, -100f), UIHalfHeight, typeof(UICamera));

		GameObject island = b.Obj("Game", null);
		GameObject locater = b.Obj("FishingPointLocater", island.transform);
		GameObject point = b.Obj("FishingPoint", locater.transform, typeof(FishingPoint), typeof(BoxCollider));
		b.Obj("FISHBAITFACTORY", point.transform, typeof(ProcessingFacilityManager), typeof(ObjectManager));
		GameObject cave = b.Obj("ExplorerCave", b.Obj("ExplorerLocater", island.transform).transform);
		b.Obj("SCOOPFACTORY", cave.transform, typeof(ProcessingFacilityManager), typeof(ObjectManager));
		b.Obj("BrokenFishingPoint", locater.transform, typeof(ExtendBuildingObject));

		GameObject ui = b.Obj("UI", null, typeof(UIController));
		ui.transform.position = UIOrigin;
		// The interface's parts by the names the code finds them, with their managers.
		Parts(b, ui.transform, "Ruby", "Money:MoneyCounterManager", "EventCurrency:EventCurrencyCounterManager", "Experience", "CatCount",
			"PresentBox", "OrderLine", "ShutterParent:ShutterParentManager", "ShutterNormal:ShutterNormalManager",
			"ShutterSpecial:ShutterSpecialManager", "AssistButtons:AssistButtons", "BackGround:BackGroundAnimation",
			"ProcessedGoodsPopup:ProcessedGoodsPopup", "OrderAddMoney:OrderAddMoney",
			"FishingPopUp:FishingPopup", "FishingCollider:ButtonManager", "UIFishingFight:FishingFightUI");
		Parts(b, island.transform, "AnimalController:AnimalController", "CatController:CatController", "ExplorerController:ExplorerController",
			"OrderShop:OrderShopPositionManager", "Signboard:SignboardController", "Ship:ShipController");
		GameObject managers = b.Obj("Managers", null);
		Parts(b, managers.transform, "SoundManager:SoundManager", "ServerStatusController:ServerStatusController",
			"AchievementController:AchievementController", "TutorialController:TutorialController",
			"FriendIslandController:FriendIslandController", "AddPointManager:AddPointManager", "ShopOrderManager:ShopOrderManager",
			"ShopLineManager:ShopLineManager", "ShopLevelController:ShopLevelController", "EventController:EventController",
			"LogController:LogController");

		GameObject facility = b.Obj("FacilityPopUp", ui.transform, typeof(ProcessingFacilityUI2));
		SceneBuilder.Set(ui.GetComponent<UIController>(), "m_FacilityPopUp", facility);

		GameObject bg = b.Obj("BgParent", null);
		b.Obj("Bg", bg.transform, typeof(exSpriteBorder));

		GameObject controllers = b.Obj("GameController", null, typeof(GameController), typeof(PlayerController), typeof(MapController),
			typeof(TouchController), typeof(FishingController));
		GameController gc = controllers.GetComponent<GameController>();
		gc.m_MainCamera = game;
		gc.m_Game = island;
		gc.m_UI = ui;
		TouchController tc = controllers.GetComponent<TouchController>();
		tc.m_GameCamera = game;
		tc.m_UICamera = uiCamera;
		tc.m_TouchAssistCamera = assist;
		b.WireAll();
		// The facility window shows four goods.
		var infos = new System.Collections.Generic.List<ProcessingFacilityUI2.Informations>();
		for (int i = 0; i < 4; i++) {
			infos.Add(new ProcessingFacilityUI2.Informations());
			b.Wire(infos[i], b.Obj("Info" + i, facility.transform).transform, 1);
		}
		facility.GetComponent<ProcessingFacilityUI2>().m_Infos = infos;
		b.Activate();
	}
}
