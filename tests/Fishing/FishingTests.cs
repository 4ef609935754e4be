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

	public FishingTests()
	{
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(SrcDir(), "Resources"));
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
		GameController.sInstance.itemAtlasList = new[] { Atlas("rod") };
		typeof(GameController).GetMethod("_InitializeItemTable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(GameController.sInstance, null);
		GameObject player = new GameObject("PlayerController");
		player.SetActive(false);
		PlayerController controller = player.AddComponent<PlayerController>();
		controller.m_ItemList = items;
		controller.m_AcceptedPresentIds = new List<int>();
		player.SetActive(true);
		GameObject ui = new GameObject("UIController");
		ui.SetActive(false);
		UIController.sInstance = ui.AddComponent<UIController>();
		UIController.sInstance.m_UICamera = new GameObject("UICamera").AddComponent<Camera>();
		UIController.sInstance.m_UICamera.orthographic = true;
		UIController.sInstance.m_UICamera.orthographicSize = 480f;
		UIController.sInstance.m_UICamera.transform.position = new Vector3(0f, 0f, -1000f);
		UIController.sInstance.m_NetworkConnectPanel = Child(ui.transform, "NetworkConnectPanel");
		new GameObject("WebRequest").AddComponent<WebRequest>();
		UIController.sInstance.m_CatCountBg = Child(ui.transform, "CatCountBg").AddComponent<exSpriteBorder>();
		UIController.sInstance.CatCount = Child(ui.transform, "CatCount").AddComponent<TextMeshHelper>();
		UIController.sInstance.CatCount.gameObject.AddComponent<TextMesh>();

		Transform uiRoot = new GameObject("UI").transform;
		foreach (string name in new[] { "Ruby", "Money", "EventCurrency" }) Child(uiRoot, name);
		GameObject fightObject = Child(uiRoot, "UIFishingFight");
		fightObject.SetActive(false);
		Transform gauge = Child(fightObject.transform, "FishGauge").transform;
		m_Gauge = Child(gauge, "MeterInner").AddComponent<exSpriteBorder>();
		Child(gauge, "FishIcon");
		Child(fightObject.transform, "FishingExp");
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
		touch.SetActive(true);
		GameObject popup = Child(uiRoot, "FishingPopUp");
		popup.SetActive(false);
		popup.AddComponent<FishingPopup>();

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
		Wire(m_Point, "returnButton", Child(pointObject.transform, "ReturnButton"));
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
			new FishMoveParam.Param { Name = "normal", MinSpeed = 1f, MaxSpeed = 2f, MinMoveInterval = 1f, MaxMoveInterval = 2f, MinMoveLength = 1f, MaxMoveLength = 2f } }));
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
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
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
			MinSpeed = 1f, MaxSpeed = 2f, GaugeDec = 0.1f, TapA = 0.2f, TapB = 0.15f, TapC = 0.1f, TapBad = 0.2f,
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
		GameObject plate = Child(go.transform, "NamePlate");
		plate.AddComponent<TextMesh>();
		plate.AddComponent<TextMeshHelper>();
		go.AddComponent<FishMover2>();
		FishMover7 fight = go.AddComponent<FishMover7>();
		Wire(fight, "rippleParticle", ripple.AddComponent<ParticleEmitter>());
		fight.enabled = false;
		go.AddComponent<FishMover5>().enabled = false;
		go.AddComponent<LookToFront>();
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

	// The cat the point sends, waiting at the point with the rod in hand, and the fish the bait brings.
	// The point's own routine loads the rod prefab (a mesh with its tip) through Resources, which the engine stand-in
	// answers with text assets or blank placeholders: the point is told to stay idle when the cat arrives and the
	// test plays the point's fight steps, the taps going through TouchController to the fishing collider.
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
	public void FishIsCaughtByTapsInTheCircleAndCounted()
	{
		Character cat;
		FishingRod rod;
		Fish fish = CatAndFish(out cat, out rod);
		Bite(fish, cat, rod);
		Assert.True(m_Fight.IsFighting());
		Assert.Equal(0.5f, m_Gauge.scale.x, 3);

		// Each tap on the fishing collider while the fish swims in the circle fills the gauge, once the star reached it.
		for (int tap = 0; tap < 20 && m_Fight.IsFighting(); tap++) {
			UnityEngine.Engine.Tap(new Vector2(320f, 480f));
			UnityEngine.Engine.RunFrames(20);
		}
		Assert.False(m_Fight.IsFighting());
		Assert.True(m_Fight.IsWin());
		Assert.Equal(1f, m_Gauge.scale.x, 3);
		Assert.Null(m_Collider.CallBackClass);
		Assert.Equal(0, m_Fight.transform.childCount);

		// What the point does with a catch: the record and the fisher's experience.
		FishingController.sInstance.SetFishRecord(fish.m_FishInfo, fish.m_Size, fish.m_MissCount);
		FishingController.AddExp(fish.m_FishInfo.Exp);
		FishingModel.FishRecord record = FishingController.GetFishRecord(ItemList.FISHFISHAKAEI);
		Assert.Equal(1, record.count);
		Assert.True(record.isNew);
		Assert.Equal((int)FishingModel.FishRecord.AchievementState.COMPLATE, record.achieve1_state);
		Assert.Equal((int)FishingModel.FishRecord.AchievementState.NON, record.achieve2_state);
		Assert.Equal(5, FishingController.GetExp());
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
