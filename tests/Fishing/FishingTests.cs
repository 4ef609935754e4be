// The fishing part: a cat sent to the fishing point, a fish summoned by the bait, the fight won by taps on the fishing
// collider or lost when the gauge runs out, the catch counted, a broken rod repaired at the rod box.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using ex2D;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FishingTests : IDisposable
{
	FishingPoint m_Point;
	FightController m_Fight;
	FishManager m_FishManager;
	ButtonManager m_Collider;
	FishingCircleController m_Circle;
	exSpriteBorder m_Gauge;
	Transform m_FreeBox;
	Character m_Cat;
	FishingPopup m_Popup;
	Float m_Float;

	public FishingTests()
	{
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(SrcDir(), "Resources"));
		Environment.SetEnvironmentVariable("UNITY_PLACEHOLDER_PREFABS", "1");
		GameObject.PlaceholderAdded = BlankFields;
		UnityEngine.Engine.Reset();
		UnityEngine.Engine.FrameTime = 0.1f;
		UnityEngine.Engine.SetScreenSize(640, 960);
		TouchController.ResetStaticValues();
		FishingFightUI._sInstance = null;
		FishingController.m_TargetFish = null;

		GameObject map = new GameObject("MapController");
		map.SetActive(false);
		map.AddComponent<MapController>().m_GameObj = map;
		map.SetActive(true);
		foreach (MapGridController grid in MapController.m_MapGrid) grid.m_IsExtended = true;

		ItemListParam items = Resources.Load<ItemListParam>("ItemListParam.param");
		GameObject holder = new GameObject("GameController");
		holder.SetActive(false);
		GameController.sInstance = holder.AddComponent<GameController>();
		GameController.sInstance.m_ItemList = items;
		GameController.sInstance.m_MainCamera = new GameObject("MainCamera").AddComponent<Camera>();
		GameController.sInstance.m_MainCamera.orthographic = true;
		GameController.sInstance.m_MainCamera.gameObject.AddComponent<GameCamera>();
		GameController.sInstance.itemAtlasList = new[] { Atlas("rod") };
		typeof(GameController).GetMethod("_InitializeItemTable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(GameController.sInstance, null);
		GameObject player = new GameObject("PlayerController");
		player.SetActive(false);
		PlayerController controller = player.AddComponent<PlayerController>();
		controller.m_ItemList = items;
		controller.m_AcceptedPresentIds = new List<int>();
		player.SetActive(true);
		GameObject counter = new GameObject("AchievementController");
		counter.SetActive(false);
		Wire(counter.AddComponent<AchievementController>(), "m_AchievementList", Table<AchievementList>(t => Wire(t, "m_Param", new AchievementList.InnerClass[0])));
		counter.SetActive(true);
		GameObject ui = new GameObject("UIController");
		ui.SetActive(false);
		UIController.sInstance = ui.AddComponent<UIController>();
		UIController.sInstance.m_UICamera = new GameObject("UICamera").AddComponent<Camera>();
		UIController.sInstance.m_UICamera.orthographic = true;
		UIController.sInstance.m_UICamera.orthographicSize = 480f;
		UIController.sInstance.m_UICamera.transform.position = new Vector3(0f, 0f, -1000f);
		UIController.sInstance.m_UICamera.gameObject.AddComponent<UICamera>();
		UIController.sInstance.m_NetworkConnectPanel = Child(ui.transform, "NetworkConnectPanel");
		new GameObject("WebRequest").AddComponent<WebRequest>();
		UIController.sInstance.m_CatCountBg = Child(ui.transform, "CatCountBg").AddComponent<exSpriteBorder>();
		UIController.sInstance.CatCount = Child(ui.transform, "CatCount").AddComponent<TextMeshHelper>();
		UIController.sInstance.CatCount.gameObject.AddComponent<TextMesh>();

		Transform uiRoot = new GameObject("UI").transform;
		foreach (string name in new[] { "Ruby", "Money", "EventCurrency", "ShutterEntryPoint" }) Child(uiRoot, name);
		GameObject fightObject = Child(uiRoot, "UIFishingFight");
		fightObject.SetActive(false);
		Transform gauge = Child(fightObject.transform, "FishGauge").transform;
		m_Gauge = Child(gauge, "MeterInner").AddComponent<exSpriteBorder>();
		Child(gauge, "FishIcon");
		Child(Child(fightObject.transform, "FishingExp").transform, "FishIcon").AddComponent<Animation>();
		FishingFightUI fightUI = fightObject.AddComponent<FishingFightUI>();
		fightUI.m_usedMaterial = new Material[0];
		Wire(fightUI, "closeButton", Child(fightObject.transform, "CloseButton"));
		foreach (string text in new[] { "levelText", "expText", "rankText" }) {
			GameObject go = Child(fightObject.transform, text);
			go.AddComponent<TextMesh>();
			Wire(fightUI, text, go.AddComponent<TextMeshHelper>());
		}
		Wire(fightUI, "meterSprite", Child(fightObject.transform, "Meter").AddComponent<exSpriteBorder>());
		// The fishing collider covers the screen in front of the UI camera; TouchController sends it the taps.
		GameObject collider = Child(uiRoot, "FishingCollider");
		collider.tag = "Button";
		collider.AddComponent<BoxCollider>().size = new Vector3(640f, 960f, 1f);
		m_Collider = collider.AddComponent<ButtonManager>();
		GameObject touch = new GameObject("TouchController");
		touch.SetActive(false);
		TouchController toucher = touch.AddComponent<TouchController>();
		toucher.m_UICamera = UIController.sInstance.m_UICamera;
		toucher.m_GameCamera = GameController.sInstance.m_MainCamera;
		toucher.m_TouchAssistCamera = GameController.sInstance.m_MainCamera;
		toucher.m_UseItemSprite = (GameObject)Resources.Load("UseItemSprite");
		touch.SetActive(true);
		collider.SetActive(false);
		m_Popup = BaitPopup(uiRoot);
		ClosedPopups(ui, uiRoot);

		Transform game = new GameObject("Game").transform;
		Transform locater = Child(game, "FishingPointLocater").transform;
		locater.localPosition = MapController.GetPositionByMapID(855);
		GameObject pointObject = Child(locater, "FishingPoint");
		pointObject.SetActive(false);
		m_Point = pointObject.AddComponent<FishingPoint>();
		m_Point.Routes = new[] { Vector3.zero };
		m_Point.EntryGrid = 855;
		m_Fight = Child(pointObject.transform, "FightController").AddComponent<FightController>();
		m_FishManager = Child(pointObject.transform, "FishManager").AddComponent<FishManager>();
		m_FishManager.gameObject.AddComponent<FishPath>().Points = new[] { new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f) };
		Wire(m_FishManager, "point", m_Point);
		Wire(m_FishManager, "fishPrefab", FishPrefab());
		m_Circle = CirclePrefab();
		Wire(m_Point, "fightController", m_Fight);
		Wire(m_Point, "fishManager", m_FishManager);
		Wire(m_Point, "fishingCircle", m_Circle);
		GameObject returnButton = Child(pointObject.transform, "ReturnButton");
		returnButton.AddComponent<Animation>();
		Wire(m_Point, "returnButton", returnButton);
		Wire(m_Point, "bucket", GameButton(pointObject, "Bucket", Vector3.zero, "TapBucket", ButtonOnGame.TouchType.Ended));
		Child(m_Point.bucket.transform, "image");
		GameButton(pointObject, "SeaCollider", new Vector3(-4f, -1f, 0f), "TapSea", ButtonOnGame.TouchType.Begin);
		GameObject floatObject = Child(pointObject.transform, "Float");
		floatObject.SetActive(false);
		Child(floatObject.transform, "image").AddComponent<exSprite>();
		Child(floatObject.transform, "water").AddComponent<exSprite>();
		// The float's ring, where fish notice it, is a trigger as in the float prefab; deep, as the fish swim at z = y + 100.
		BoxCollider ring = floatObject.AddComponent<BoxCollider>();
		ring.isTrigger = true;
		ring.size = new Vector3(10f, 10f, 1000f);
		m_Float = floatObject.AddComponent<Float>();
		m_Float.floatList = new Float.FloatImage[0];
		Wire(m_Float, "throwSpeed", 10f);
		Wire(m_Float, "littleRipple", Resources.Load("littleRipple"));
		Wire(m_Point, "fishingFloat", m_Float);
		SignboardController signboard = Child(pointObject.transform, "Signboard").AddComponent<SignboardController>();
		foreach (string part in new[] { "m_Collider", "m_Signboard", "m_Particle", "m_Hand" }) Wire(signboard, part, Child(signboard.transform, part.Substring(2)));
		Wire(m_Point, "linePrefab", Resources.Load("linePrefab"));
		Wire(m_Point, "usedMaterial", new Material[0]);
		m_Point.watchPoint = new FishingPoint.WatchPoint[0];
		FishingRodBox rodBox = Child(pointObject.transform, "RodBox").AddComponent<FishingRodBox>();
		rodBox.ExtendGoPath = new[] { Vector3.zero };
		Wire(rodBox, "FishingPoint", m_Point);

		GameObject fishing = new GameObject("FishingController");
		fishing.SetActive(false);
		FishingController fc = fishing.AddComponent<FishingController>();
		fc.fishBaitParam = Table<FishingBaitParam>(t => t.Params = new[] {
			new FishingBaitParam.Param { Name = BaitName.FISHBAIT1, UnlockLevel = 1, Summon = 1, Ratio = new[] { 1 }, SumRatio = 1 } });
		fc.fishParams = Table<FishListParam>(t => Wire(t, "m_Param", new[] { Akaei() }));
		fc.fishRodParam = Table<FishingRodParam>(t => t.Params = new[] {
			new FishingRodParam.Param { Name = ItemList.FISHROD1, MaxCount = 2, Ratio = new int[4], MoveRadiusScale = 1f, TapA = 0.1f } });
		fc.fishingLevelParam = Table<FishingLevelParam>(t => t.Params = new[] {
			new FishingLevelParam.Param { Level = 1, Exp = 10, Rank = "FISHING_RANK1" },
			new FishingLevelParam.Param { Level = 2, Exp = 20, Rank = "FISHING_RANK2" } });
		Wire(fc, "fishMoveParam", Table<FishMoveParam>(t => t.Params = new[] {
			new FishMoveParam.Param { Name = "normal", MinSpeed = 1f, MaxSpeed = 2f, MinMoveInterval = 1f, MaxMoveInterval = 2f, MinMoveLength = 1f, MaxMoveLength = 2f, RotateLimit = 90f, RotateLimitTimeParam = 10f, Vision = 1f } }));
		// The fish keeps in the inner ring: one ring level out, its moves scaled down.
		Wire(fc, "fishFightParam", Table<FishFightParam>(t => t.Params = new[] {
			new FishFightParam.Param { Name = "normal", Ratio = new[] { 0, 1, 0, 0 }, SumRatio = 1, MoveRadiusScale = 0.1f, QuickTurnFreq = 1f } }));
		Wire(fc, "m_RodRepairer", fishing.AddComponent<FishingRodRepairer>());
		fc.m_FishingLevel = 1;
		fishing.SetActive(true);
		pointObject.SetActive(true);
		FishingController.BuyRod("FISHROD1");
		FishingController.sInstance.m_UsingRod = ItemList.FISHROD1;

		GameObject cats = new GameObject("CatController");
		cats.SetActive(false);
		CatController catController = cats.AddComponent<CatController>();
		m_FreeBox = Child(cats.transform, "FreeBox").transform;
		Wire(catController, "freeBox", m_FreeBox);
		Wire(catController, "workingBox", Child(cats.transform, "WorkingBox").transform);
		cats.SetActive(true);
		m_Cat = NewCat(850);
		Wire(controller, "m_AllCatCount", 1);
	}

	public void Dispose()
	{
		UnityEngine.Engine.Reset();
		FishingFightUI._sInstance = null;
		GameObject.PlaceholderAdded = null;
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
		Environment.SetEnvironmentVariable("UNITY_PLACEHOLDER_PREFABS", null);
	}

	static string SrcDir([CallerFilePath] string path = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "..", "src"));
	}

	static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	// A serialized field, set as the scene file would.
	static void Wire(object target, string field, object value)
	{
		for (Type type = target.GetType(); type != null; type = type.BaseType) {
			FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (info != null) {
				info.SetValue(target, value);
				return;
			}
		}
		throw new ArgumentException(field);
	}

	// A prefab that is not here is a blank placeholder: the fields of the components asked of it are Unity's blanks,
	// empty strings and arrays, its art blank (an atlas that has no elements).
	static void BlankFields(Component c)
	{
		for (Type type = c.GetType(); c is MonoBehaviour && type != typeof(MonoBehaviour); type = type.BaseType) {
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)) {
				if (f.GetValue(c) != null || f.IsNotSerialized || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
				if (f.FieldType == typeof(string)) f.SetValue(c, "");
				else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType == typeof(exAtlas)) f.SetValue(c, new exAtlas());
			}
		}
	}

	// The popups that a moving camera closes, all closed: the island's, the facility's, its shutter, the rod dialog, the result.
	static void ClosedPopups(GameObject ui, Transform uiRoot)
	{
		UIController u = UIController.sInstance;
		u.m_HarvestPopUp = Child(ui.transform, "HarvestPopUp");
		u.m_FlowerBedPopUp = Child(ui.transform, "FlowerBedPopUp");
		u.m_ExplorerPopUp = Child(ui.transform, "ExplorerPopUp");
		u.m_AnimalPopUp = Child(ui.transform, "AnimalPopUp");
		u.m_TreePopUp = Child(ui.transform, "TreePopUp");
		u.m_AXPopUp = Child(ui.transform, "AXPopUp");
		u.m_PickaxPopUp = Child(ui.transform, "PickaxPopUp");
		u.m_GrowMeter = Child(ui.transform, "GrowMeter").AddComponent<GrowMeter>();
		u.m_FacilityPopUp = Child(ui.transform, "FacilityPopUp");
		u.m_FacilityPopUp.SetActive(false);
		ShutterParentManager.sInstance = Child(ui.transform, "ShutterParent").AddComponent<ShutterParentManager>();
		ShutterParentManager.sInstance.m_ItemInformation = Child(ui.transform, "ItemInformation").transform;
		ShutterParentManager.sInstance.m_ItemInformation.gameObject.SetActive(false);
		ShutterParentManager.sInstance.m_SortFrames = new Transform[0];
		ProcessingFacilityUI2 facility = u.m_FacilityPopUp.AddComponent<ProcessingFacilityUI2>();
		facility.m_ReserveAnimation = facility.gameObject.AddComponent<FacilityReserveAnimation>();
		facility.m_Infos = new List<ProcessingFacilityUI2.Informations>();
		for (int i = 0; i < 4; i++) facility.m_Infos.Add(new ProcessingFacilityUI2.Informations { m_GoodsInfromation = Child(ui.transform, "GoodsInformation") });
		GameObject rods = Child(uiRoot, "FishingRodPopUp");
		rods.SetActive(false);
		rods.AddComponent<FishingRodDialog>();
		FishingResultUI._sInstance = ResultUI(uiRoot);
	}

	// The nested objects of a path under root, the last one returned.
	static GameObject Nested(Transform root, string path)
	{
		foreach (string name in path.Split('/')) root = (root.Find(name) ?? Child(root, name).transform);
		return root.gameObject;
	}

	// The result dialog: the fish's photo, name, stars and size, the three achievements, and its close button.
	static FishingResultUI ResultUI(Transform uiRoot)
	{
		GameObject result = Child(uiRoot, "UIFishingResult");
		result.SetActive(false);
		result.AddComponent<Animation>();
		Nested(result.transform, "PhotoContents/Photo/Fish").AddComponent<exSprite>();
		Nested(result.transform, "PhotoContents/New");
		Nested(result.transform, "PhotoContents/Get");
		Nested(result.transform, "DetailContents").AddComponent<Animation>();
		for (int i = 0; i < 5; i++) Nested(result.transform, "DetailContents/Stars/star_" + i).AddComponent<exSprite>().atlas = new exAtlas();
		Nested(result.transform, "Bg").AddComponent<exSpriteBorder>();
		Nested(result.transform, "RareLight").AddComponent<ParticleEmitter>();
		foreach (string text in new[] { "DetailContents/FishName", "RecordSizeBaseText/RecordSizeText", "AccountText" }) {
			Nested(result.transform, text).AddComponent<TextMesh>();
			Nested(result.transform, text).AddComponent<TextMeshHelper>();
		}
		for (int i = 1; i <= 3; i++) {
			GameObject icon = Nested(result.transform, "Achieve_" + i);
			icon.AddComponent<exSprite>().atlas = new exAtlas();
			icon.AddComponent<Animation>();
			Nested(icon.transform, "AnimIcon");
			GameObject detail = Nested(result.transform, "AchieveDetail_" + i);
			detail.AddComponent<Animation>();
			foreach (string name in new[] { "Light", "ClearText", "ClearText_us" }) Nested(detail.transform, name);
			Nested(detail.transform, "AchieveText").AddComponent<TextMesh>();
			Nested(detail.transform, "AchieveText").AddComponent<TextMeshHelper>();
		}
		GameObject close = Nested(result.transform, "CloseButton");
		close.tag = "Button";
		close.transform.localPosition = new Vector3(200f, -300f, -10f);
		close.AddComponent<BoxCollider>().size = new Vector3(80f, 80f, 1f);
		ButtonManager button = close.AddComponent<ButtonManager>();
		button.CallBackClass = result;
		button.MethodToEnded = "ButtonReleased";
		FishingResultUI ui = result.AddComponent<FishingResultUI>();
		ui.m_usedMaterial = new Material[0];
		ui.m_AccountText = Nested(result.transform, "AccountText").GetComponent<TextMeshHelper>();
		Wire(ui, "m_EventParticle", Nested(result.transform, "EventParticle"));
		Wire(ui, "m_AcheivementDialog", Nested(result.transform, "AchievementDialog"));
		ui.m_UIFishPrefab = (GameObject)Resources.Load("UIFishPrefab");
		return ui;
	}

	// A thing on the island that sends method to the fishing point when touched (the bucket when the touch ends, as the island's objects).
	static GameObject GameButton(GameObject point, string name, Vector3 at, string method, ButtonOnGame.TouchType touch)
	{
		GameObject go = Child(point.transform, name);
		if (touch == ButtonOnGame.TouchType.Ended) go.tag = "NonColorChangGameObject";
		go.transform.localPosition = at;
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		ButtonOnGame button = go.AddComponent<ButtonOnGame>();
		Wire(button, "callbackObject", point);
		Wire(button, "method", method);
		button.touchType = touch;
		return go;
	}

	// The bait popup with its one bait, the icon a button sending TapStart and TapEnd to the popup.
	static FishingPopup BaitPopup(Transform uiRoot)
	{
		GameObject popup = Child(uiRoot, "FishingPopUp");
		popup.SetActive(false);
		popup.AddComponent<Animation>();
		Child(Child(popup.transform, "SizeLocater").transform, "Bg").AddComponent<exSprite>();
		GameObject icon = Child(popup.transform, "FISHBAIT1");
		icon.tag = "Button";
		icon.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
		ButtonManager button = icon.AddComponent<ButtonManager>();
		button.CallBackClass = popup;
		button.MethodToInvoke = "TapStart";
		button.MethodToEnded = "TapEnd";
		GameObject countBg = Child(icon.transform, "CountBg");
		countBg.AddComponent<exSpriteBorder>();
		GameObject count = Child(countBg.transform, "Count");
		count.AddComponent<TextMesh>();
		FishingPopup fishingPopup = popup.AddComponent<FishingPopup>();
		Type baitType = typeof(FishingPopup).GetNestedType("BaitObject", BindingFlags.NonPublic);
		object bait = Activator.CreateInstance(baitType, true);
		Wire(bait, "icon", icon);
		Wire(bait, "count", count.AddComponent<TextMeshHelper>());
		Array baits = Array.CreateInstance(baitType, 1);
		baits.SetValue(bait, 0);
		Wire(fishingPopup, "m_BaitObjects", baits);
		Wire(fishingPopup, "m_Icons", new[] { new FishingPopup.IconList {
			m_Styles = new[] { new FishingPopup.IconStyle { scale = Vector3.one } }, m_BgScale = Vector2.one } });
		return fishingPopup;
	}

	static void TapOn(Camera camera, Vector3 position)
	{
		UnityEngine.Engine.Tap(camera.WorldToScreenPoint(position));
	}

	// A parameter table as the scene holds it, its lookup built as on load.
	static T Table<T>(Action<T> fill) where T : DataClassBase
	{
		T table = ScriptableObject.CreateInstance<T>();
		fill(table);
		MethodInfo onEnable = typeof(T).GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		if (onEnable != null) onEnable.Invoke(table, null);
		return table;
	}

	static FishListParam.InnerClass Akaei()
	{
		return new FishListParam.InnerClass {
			Id = 1, Name = ItemList.FISHFISHAKAEI, X_Scale = 1, Y_Scale = 1, ImageScale = 20, Exp = 5, MinSize = 10, MaxSize = 40,
			Rare = FishRare.STAR1, MoveType = "normal", FightTypes = new[] { "normal" }, Bait = new[] { BaitName.FISHBAIT1 },
			MinSpeed = 1f, MaxSpeed = 2f, VisionDegree = 180f, GaugeDec = 0.1f, TapA = 0.2f, TapB = 0.15f, TapC = 0.1f, TapBad = 0.2f,
			Achieve1 = FishingAchievementType.COUNT, Achieve1Value = "1",
			Achieve2 = FishingAchievementType.SCALE, Achieve2Value = "1000",
			Achieve3 = FishingAchievementType.NOMISS,
		};
	}

	static exAtlas Atlas(string name)
	{
		exAtlas atlas = new exAtlas();
		atlas.elements.Add(new exAtlas.Element { name = name, coords = new Rect(0f, 0f, 1f, 1f) });
		return atlas;
	}

	// The fish prefab: shadow with its bones, body image, ripple, name plate and the movers.
	// Prefabs are kept under an inactive holder: not in the running scene, their copies active.
	static Transform Prefabs()
	{
		GameObject holder = GameObject.Find("Prefabs");
		if (holder == null) {
			holder = new GameObject("Prefabs");
			holder.SetActive(false);
		}
		return holder.transform;
	}

	static GameObject FishPrefab()
	{
		GameObject go = Child(Prefabs(), "Fish");
		GameObject shadow = Child(go.transform, "Shadow");
		shadow.AddComponent<MeshFilter>();
		FishShadowAnimeSprite sprite = shadow.AddComponent<FishShadowAnimeSprite>();
		Wire(sprite, "atlas", Atlas("shadow"));
		Wire(sprite, "textureName", "shadow");
		Wire(sprite, "widthPartition", 1);
		Wire(sprite, "heightPartition", 4);
		FishShadow fishShadow = shadow.AddComponent<FishShadow>();
		Child(go.transform, "Body").AddComponent<exSprite>();
		GameObject ripple = Child(go.transform, "Ripple");
		// The fish's icon that flies to the UI once caught.
		GameObject icon = Child(go.transform, "UIGetItem");
		icon.SetActive(false);
		icon.AddComponent<exSprite>();
		icon.AddComponent<ItemIconSprite>();
		Child(icon.transform, "UIGetItemOption").AddComponent<exSprite>();
		Child(icon.transform, "BackLight").AddComponent<exSprite>();
		Child(icon.transform, "Particle");
		GameObject plate = Child(go.transform, "NamePlate");
		plate.AddComponent<TextMesh>();
		plate.AddComponent<TextMeshHelper>();
		go.AddComponent<FishMover2>();
		FishMover7 fight = go.AddComponent<FishMover7>();
		Wire(fight, "rippleParticle", ripple.AddComponent<ParticleEmitter>());
		fight.enabled = false;
		FishMover5 bite = go.AddComponent<FishMover5>();
		bite.enabled = false;
		Wire(bite, "discoveryRadius", 100f);
		// The fish faces up, as FishMover2 moves it.
		Wire(go.AddComponent<LookToFront>(), "baseDirection", Vector2.up);
		Fish fish = go.AddComponent<Fish>();
		Wire(fish, "body", go.transform.Find("Body").GetComponent<exSprite>());
		Wire(fish, "shadow", fishShadow);
		Wire(fish, "jump", go.AddComponent<FishJump>());
		Wire(fish, "shake", go.AddComponent<FishShake>());
		Wire(fish, "ripple", ripple);
		Wire(fish, "anchorDefines", new Fish.AnchorDef[0]);
		return go;
	}

	// The hit circle prefab: rings, the star point in it and the star that flies to the gauge.
	static FishingCircleController CirclePrefab()
	{
		GameObject go = Child(Prefabs(), "FishingCircle");
		Child(go.transform, "CircleList").AddComponent<Animation>();
		Child(go.transform, "HitParticle").AddComponent<ParticleEmitter>();
		Child(go.transform, "Circle");
		GameObject points = Child(go.transform, "Points");
		Child(points.transform, "Point0");
		GameObject star = Child(Prefabs(), "Star");
		Child(star.transform, "StarParticle").AddComponent<ParticleEmitter>();
		Child(star.transform, "Point").AddComponent<exSprite>();
		PointAnimation anim = star.AddComponent<PointAnimation>();
		FishingCircleController circle = go.AddComponent<FishingCircleController>();
		Wire(circle, "Points", points.transform);
		Wire(circle, "PointObject", anim);
		Type difficult = typeof(FishingCircleController).GetNestedType("FishDifficult", BindingFlags.NonPublic);
		Array difficults = Array.CreateInstance(difficult, 1);
		difficults.SetValue(Activator.CreateInstance(difficult, true), 0);
		Wire(circle, "difficults", difficults);
		circle.extendPointArea = new Vector3[0];
		return circle;
	}

	// A cat as the cat prefab has it, on the grid given, with the hand that holds the rod.
	Character NewCat(int mapId)
	{
		GameObject go = new GameObject("cat");
		go.tag = "Chara";
		go.SetActive(false);
		go.transform.parent = m_FreeBox;
		exSpriteAnimation anime = go.AddComponent<exSpriteAnimation>();
		foreach (string name in new[] { "walk", "backwalk", "waitflont", "waitback", "glad", "glad_pose" })
		{
			exSpriteAnimClip clip = new exSpriteAnimClip { name = name };
			clip.frameInfos.Add(new exFrameInfo { length = 0.2f });
			anime.animations.Add(clip);
		}
		// The fishing clips; the cast sends its frames to the anime manager, which throws the float at the fifth.
		foreach (string name in new[] { "fishWait", "FishingStart", "Fishing", "FishingCatching", "FishingCatch", "FishingCatch2", "FishingSuccess",
			"FishingSuccessWait", "FishingFailed", "angry" })
		{
			exSpriteAnimClip clip = new exSpriteAnimClip { name = name };
			for (int frame = 0; frame < 6; frame++) {
				clip.frameInfos.Add(new exFrameInfo { length = 0.1f });
				clip.eventInfos.Add(new exEventInfo { time = frame * 0.1f, methodName = "AnimeEvent", param = frame });
			}
			anime.animations.Add(clip);
		}
		go.AddComponent<CharacterAnimeManager>();
		Character cat = go.GetComponent<Character>();
		cat.Param = new CatParam();
		cat.UseDecopartsInterval = int.MaxValue;
		cat.SetPositionByMapID(mapId);
		Child(go.transform, "FishingRod");
		go.SetActive(true);
		return cat;
	}

	// The rod as the rod prefab has it, put in the cat's hand.
	static FishingRod NewRod(Character cat)
	{
		GameObject go = new GameObject("FISHROD1");
		go.AddComponent<MeshFilter>();
		go.SetActive(false);
		RodAnimeSprite sprite = go.AddComponent<RodAnimeSprite>();
		Wire(sprite, "atlas", Atlas("rod"));
		Wire(sprite, "textureName", "rod");
		Wire(sprite, "widthPartition", 1);
		Wire(sprite, "heightPartition", 4);
		FishingRod rod = go.AddComponent<FishingRod>();
		go.SetActive(true);
		rod.Setup(cat);
		return rod;
	}

	// The cat the point sends, waiting at the point with the rod in hand, and the fish the bait brings: the point is
	// told to stay idle when the cat arrives and the test plays the point's fight steps (the catch test runs them all).
	Fish CatAndFish(out Character cat, out FishingRod rod)
	{
		UnityEngine.Engine.RunFrames(1);
		cat = CatController.Fishing(m_Point);
		m_Point.AbortFishing();
		UIController.OpenFishingFightUI();
		rod = NewRod(cat);
		m_FishManager.Summon("FISHBAIT1");
		UnityEngine.Engine.RunFrames(5);
		Fish fish = m_FishManager.GetComponentInChildren<Fish>();
		Assert.NotNull(fish);
		Assert.Equal(CharacterState.Fishing2, cat.State);
		return fish;
	}

	// FishingPoint's steps once the fish bites: the others flee, the fight starts.
	void Bite(Fish fish, Character cat, FishingRod rod)
	{
		fish.StopMove();
		m_FishManager.OtherFishEscape(fish, true);
		fish.SetCenterToHead();
		m_Fight.Setup(fish, cat, cat.GetStateClass<CharacterState_Fishing2>(), m_Collider, m_Circle, rod);
	}

	[Fact]
	public void FishIsCaughtFromATapOnThePointAndCounted()
	{
		PlayerController.sInstance.m_ItemCount[(int)ItemList.FISHBAIT1] = 1;
		UnityEngine.Engine.RunFrames(1);
		// The bucket opens the bait popup; its bait sends a cat to the point and brings a fish.
		TapOn(GameController.sInstance.m_MainCamera, m_Point.bucket.transform.position);
		UnityEngine.Engine.RunFrames(2);
		Assert.True(m_Popup.IsOpened());
		TapOn(UIController.sInstance.m_UICamera, m_Popup.transform.Find("FISHBAIT1").position);
		UnityEngine.Engine.RunFrames(2);
		Assert.False(m_Popup.IsOpened());
		Assert.True(m_Point.HasCatSummoned());
		for (int i = 0; i < 100 && !FishingPoint.IsActive; i++) UnityEngine.Engine.RunFrames(1);
		Assert.True(FishingPoint.IsActive);
		UnityEngine.Engine.RunFrames(60);
		// The cat holds the rod (the blank rod prefab, its mesh and bones built from a blank atlas); a tap on the sea throws the float there.
		Assert.True(FishingPoint.IsEnabledQuitButton());
		RodAnimeSprite rod = m_Cat.transform.Find("FishingRod").GetComponentInChildren<RodAnimeSprite>();
		Assert.Equal("FISHROD1", rod.name);
		Assert.NotNull(rod.GetTopPointTransform());
		TapOn(GameController.sInstance.m_MainCamera, m_Point.transform.Find("SeaCollider").position);
		for (int i = 0; i < 100 && !m_Float.gameObject.activeSelf; i++) UnityEngine.Engine.RunFrames(1);
		Assert.True(m_Point.IsFishing());
		Assert.True(m_Float.gameObject.activeSelf);

		// The fish's head (its Rigidbody on it) swims into the float's trigger ring, goes for the float and bites: the fight starts.
		Fish fish = m_FishManager.GetComponentInChildren<Fish>();
		for (int i = 0; i < 300 && !m_Fight.IsFighting(); i++) UnityEngine.Engine.RunFrames(1);
		Assert.True(m_Fight.IsFighting());
		Assert.Equal(fish, m_Point.targetFish);
		Assert.Equal(0.5f, m_Gauge.scale.x, 3);

		// Each tap on the fishing collider while the fish swims in the circle fills the gauge, once the star reached it.
		for (int tap = 0; tap < 20 && m_Fight.IsFighting(); tap++) {
			UnityEngine.Engine.Tap(new Vector2(320f, 480f));
			UnityEngine.Engine.RunFrames(20);
		}
		Assert.False(m_Fight.IsFighting());
		Assert.True(m_Fight.IsWin());

		// The fish jumps to the cat, the result shows it, counted: the record and the fisher's experience.
		FishingResultUI result = FishingResultUI.sInstance;
		for (int i = 0; i < 100 && !result.gameObject.activeSelf; i++) UnityEngine.Engine.RunFrames(1);
		Assert.True(result.gameObject.activeSelf);
		FishingModel.FishRecord record = FishingController.GetFishRecord(ItemList.FISHFISHAKAEI);
		Assert.Equal(1, record.count);
		Assert.True(record.isNew);
		// The first catch reaches its COUNT achievement, which the result shows (2: shown); SCALE 1000 is not reached.
		Assert.Equal(2, record.achieve1_state);
		Assert.Equal((int)FishingModel.FishRecord.AchievementState.NON, record.achieve2_state);
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.FISHFISHAKAEI));
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.FISHBAIT1));
		Assert.Equal(1, FishingController.GetRodCount("FISHROD1"));
		// The fish's star flies to the experience gauge and adds its experience.
		UnityEngine.Engine.RunFrames(40);
		Assert.Equal(5, FishingController.GetExp());

		// Its close button ends the catch: the cat is glad, and the point waits for the next bait.
		TapOn(UIController.sInstance.m_UICamera, result.transform.Find("CloseButton").position);
		UnityEngine.Engine.RunFrames(2);
		Assert.False(result.gameObject.activeSelf);
		for (int i = 0; i < 100 && !m_Popup.IsOpened(); i++) UnityEngine.Engine.RunFrames(1);
		Assert.True(m_Popup.IsOpened());
		Assert.True(fish == null);
		Assert.Null(m_Point.targetFish);
		Assert.Equal(CharacterState.Fishing2, m_Cat.State);
	}

	[Fact]
	public void FishGetsAwayWhenTheGaugeRunsOut()
	{
		Character cat;
		FishingRod rod;
		Fish fish = CatAndFish(out cat, out rod);
		FishingController.UseFishingRod(rod.name);
		Bite(fish, cat, rod);

		// No tap: the gauge drains at the fish's rate (0.1 a second) from half full.
		UnityEngine.Engine.RunFrames(30);
		Assert.True(m_Fight.IsFighting());
		UnityEngine.Engine.RunFrames(25);
		Assert.False(m_Fight.IsFighting());
		Assert.False(m_Fight.IsWin());
		Assert.Equal(0f, m_Gauge.scale.x, 3);

		// The point lets it flee; the escaped fish is gone, the rod used once.
		fish.Escape(cat.transform.position, true);
		UnityEngine.Engine.RunFrames(15);
		Assert.True(fish == null);
		Assert.Equal(1, FishingController.GetRodCount("FISHROD1"));
		Assert.Null(FishingController.GetFishRecord(ItemList.FISHFISHAKAEI));
	}

	[Fact]
	public void BrokenRodIsRepairedByACatAtTheRodBox()
	{
		UnityEngine.Engine.RunFrames(1);
		FishingController.UseFishingRod("FISHROD1");
		FishingController.UseFishingRod("FISHROD1");
		Assert.True(FishingController.IsCurrentRodBroken());
		ItemList repaired = ItemList.NONE;
		FishingController.sInstance.RegisterFinishRepairingRod("FishingTests", rod => repaired = rod);

		// The rod dialog's repair button: a cat goes to the rod box and the repair starts.
		Assert.True(FishingRodBox.SummonCat(false));
		FishingController.StartRepairRod(ItemList.FISHROD1);
		Assert.True(FishingController.IsRodRepairing("FISHROD1"));
		UnityEngine.Engine.RunFrames(2);
		Assert.Equal(CharacterState.RodBox, m_Cat.State);

		// Not done while its repair time (600 s in its item row) runs; the debug clock skips it, and the rod is whole again.
		UnityEngine.Engine.RunFrames(15);
		Assert.True(FishingController.IsCurrentRodBroken());
		Property.debugMenu = true;
		try {
			GameController.sInstance.m_DeltaTime = 600 * TimeSpan.TicksPerSecond;
			UnityEngine.Engine.RunFrames(15);
		} finally {
			Property.debugMenu = false;
		}
		Assert.Equal(ItemList.FISHROD1, repaired);
		Assert.False(FishingController.IsRepairingRodExist());
		Assert.False(FishingController.IsCurrentRodBroken());
		Assert.Equal(2, FishingController.GetRodCount("FISHROD1"));
		UnityEngine.Engine.RunFrames(50);
		Assert.NotEqual(CharacterState.RodBox, m_Cat.State);
	}

	[Fact]
	public void CatWatchesTheFishingAndLeavesWhenItEnds()
	{
		UnityEngine.Engine.RunFrames(1);
		Vector3 at = m_Point.GetPosition();
		CatController.WatchFishing(m_Cat, new CharacterState_WatchFishing.WatchFishingInitOffset_t {
			position = at + new Vector3(1f, -1f, 0f), route = at + new Vector3(1f, 0f, 0f), direction = Character.DIRECTION.Left, fishingPoint = m_Point });
		UnityEngine.Engine.RunFrames(60);
		CharacterState_WatchFishing watcher = m_Cat.GetStateClass<CharacterState_WatchFishing>();
		Assert.NotNull(watcher);
		Assert.Equal(at.x + 1f, m_Cat.transform.localPosition.x, 1);

		// A catch: the watcher is glad until the point ends it, then it goes off when the fishing ends.
		watcher.StartGlad(true);
		UnityEngine.Engine.RunFrames(10);
		watcher.EndGlad();
		watcher.Abort();
		UnityEngine.Engine.RunFrames(60);
		Assert.NotEqual(CharacterState.WatchFishing, m_Cat.State);
	}

	[Fact]
	public void AchievementsFollowTheirKind()
	{
		FishListParam.InnerClass info = Akaei();
		info.Achieve2 = FishingAchievementType.ROD;
		info.Achieve2Value = "FISHROD1";
		FishingModel.FishRecord record = new FishingModel.FishRecord { count = 1, size = 30f };
		FishingAchievement.CheckAchievement(record, info, ItemList.FISHROD2, 1);
		Assert.Equal(new[] { 1, 0, 0 }, new[] { record.achieve1_state, record.achieve2_state, record.achieve3_state });

		// Caught again with the rod named and no miss; SCALE (size 1000) is still not reached.
		info.Achieve1 = FishingAchievementType.SCALE;
		info.Achieve1Value = "1000";
		record.achieve1_state = 2;
		FishingAchievement.CheckAchievement(record, info, ItemList.FISHROD1, 0);
		Assert.Equal(new[] { 2, 1, 1 }, new[] { record.achieve1_state, record.achieve2_state, record.achieve3_state });
		record.achieve1_state = 0;
		FishingAchievement.CheckAchievement(record, info, ItemList.FISHROD1, 0);
		Assert.Equal(0, record.achieve1_state);
	}

	[Fact]
	public void ExperienceRaisesTheLevelAndStopsAtTheLast()
	{
		FishingController.AddExp(15);
		Assert.Equal(2, FishingController.GetLevel());
		Assert.Equal(5, FishingController.GetExp());
		Assert.True(FishingController.GetLvUpFlag());
		Assert.False(FishingController.IsExpCounterStop());

		FishingController.AddExp(100);
		Assert.Equal(2, FishingController.GetLevel());
		Assert.Equal(19, FishingController.GetExp());
		Assert.True(FishingController.IsExpCounterStop());
	}

	[Fact]
	public void UnknownBaitAndRodAreRefused()
	{
		Assert.Null(FishingController.GetBaitParam("FISHBAIT9"));
		Assert.Null(FishingController.sInstance.fishBaitParam.GetParamByName("FISHBAIT9"));
		Assert.Null(FishingController.GetRodParam(ItemList.FISHROD2));
		Assert.False(FishingController.GetRodBuyStatus("FISHROD2"));
		FishingController.UseFishingRod("FISHROD2");
		Assert.False(FishingController.sInstance.m_RodList.ContainsKey("FISHROD2"));
		Assert.Equal(ItemList.FISHBAIT1, FishingController.sInstance.fishBaitParam.GetItemList(BaitName.FISHBAIT1));
	}

	[Fact]
	public void BaitWithoutFishOfItsRarityBringsNone()
	{
		FishingBaitParam.Param bait = FishingController.GetBaitParam("FISHBAIT1");
		bait.Ratio = new[] { 0, 1 };
		UnityEngine.Engine.RunFrames(1);
		m_FishManager.Summon("FISHBAIT1");
		UnityEngine.Engine.RunFrames(5);
		Assert.Null(m_FishManager.GetComponentInChildren<Fish>());
	}
}
