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

	public FishingTests()
	{
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(SrcDir(), "Resources"));
		UnityEngine.Engine.Reset();
		UnityEngine.Engine.FrameTime = 0.1f;
		FishingFightUI._sInstance = null;
		FishingController.m_TargetFish = null;

		GameObject map = new GameObject("MapController");
		map.SetActive(false);
		map.AddComponent<MapController>().m_GameObj = map;
		map.SetActive(true);
		foreach (MapGridController grid in MapController.m_MapGrid) grid.m_IsExtended = true;

		ItemListParam items = DataClassBase.Load<ItemListParam>("ItemListParam.param");
		GameObject holder = new GameObject("GameController");
		holder.SetActive(false);
		GameController.sInstance = holder.AddComponent<GameController>();
		GameController.sInstance.m_ItemList = items;
		GameController.sInstance.m_MainCamera = new GameObject("MainCamera").AddComponent<Camera>();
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
		UIController.sInstance.m_CatCountBg = Child(ui.transform, "CatCountBg").AddComponent<exSpriteBorder>();
		UIController.sInstance.CatCount = Child(ui.transform, "CatCount").AddComponent<TextMeshHelper>();
		UIController.sInstance.CatCount.gameObject.AddComponent<TextMesh>();

		Transform uiRoot = new GameObject("UI").transform;
		foreach (string name in new[] { "Ruby", "Money", "EventCurrency" }) Child(uiRoot, name);
		FishingFightUI fightUI = Child(uiRoot, "UIFishingFight").AddComponent<FishingFightUI>();
		Transform gauge = Child(fightUI.transform, "FishGauge").transform;
		m_Gauge = Child(gauge, "MeterInner").AddComponent<exSpriteBorder>();
		Child(gauge, "FishIcon");
		Child(fightUI.transform, "FishingExp");
		Wire(fightUI, "closeButton", Child(fightUI.transform, "CloseButton"));
		m_Collider = Child(uiRoot, "FishingCollider").AddComponent<ButtonManager>();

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
		FishingController.BuyRod("FISHROD1");
		FishingController.sInstance.m_UsingRod = ItemList.FISHROD1;

		GameObject cats = new GameObject("CatController");
		cats.SetActive(false);
		CatController catController = cats.AddComponent<CatController>();
		m_FreeBox = Child(cats.transform, "FreeBox").transform;
		Wire(catController, "freeBox", m_FreeBox);
		Wire(catController, "workingBox", Child(cats.transform, "WorkingBox").transform);
		cats.SetActive(true);
		NewCat(850);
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
		Wire(circle, "difficults", Array.CreateInstance(typeof(FishingCircleController).GetNestedType("FishDifficult", BindingFlags.NonPublic), 1));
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
		foreach (string name in new[] { "walk", "backwalk", "waitflont", "waitback", "glad" })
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

	[Fact]
	public void Explore()
	{
		StringWriter log = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(log);
		try {
			UnityEngine.Engine.RunFrames(2);
			Character cat = CatController.Fishing(m_Point);
			m_Point.AbortFishing();
			UnityEngine.Engine.RunFrames(5);
			m_FishManager.Summon("FISHBAIT1");
			UnityEngine.Engine.RunFrames(5);
			Fish fish = m_FishManager.GetComponentInChildren<Fish>();
			Assert.NotNull(fish);
			FishingRod rod = NewRod(cat);
			UnityEngine.Engine.RunFrames(1);
			fish.StopMove();
			m_FishManager.OtherFishEscape(fish, true);
			fish.SetCenterToHead();
			m_Fight.Setup(fish, cat, cat.GetStateClass<CharacterState_Fishing2>(), m_Collider, m_Circle, rod);
			for (int i = 0; i < 6 && m_Fight.IsFighting(); i++) {
				m_Collider.OnTouchBeganCallBack();
				UnityEngine.Engine.RunFrames(1);
				File.AppendAllText("/tmp/fishing-trace.log", i + " gauge " + m_Gauge.scale.x + " miss " + fish.m_MissCount + "\n");
				UnityEngine.Engine.RunFrames(20);
				File.AppendAllText("/tmp/fishing-trace.log", i + " gauge " + m_Gauge.scale.x + " miss " + fish.m_MissCount + "\n");
			}
			Assert.True(m_Fight.IsWin());
		} finally {
			Console.SetOut(stdout);
			File.WriteAllText("/tmp/fishing-explore.log", log.ToString());
		}
	}
}
