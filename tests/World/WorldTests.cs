// The world part: fields, flower beds, trees, rocks, animals, shop orders, facilities, explorers, events, friends'
// islands and the quiz, run on the stand-in engine through the game's own managers, wired as the scene wires them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class WorldTests : IDisposable
{
	GameController m_Game;
	UIController m_UI;
	GameObject m_Prefabs;

	static string SrcDir([CallerFilePath] string path = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "..", "src"));
	}

	public WorldTests()
	{
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(SrcDir(), "Resources"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "world-tests-" + Environment.ProcessId));
		UnityEngine.Engine.Reset();
		UnityEngine.Engine.FrameTime = 0.1f;
		// The game's debug clock: GameController.m_DeltaTime moves GetNowTime() on.
		Property.debugMenu = true;
		FlowerBedController.I.NEW_Recoard = new Dictionary<string, FlowerBedModel.FlowerRecord>();
		ItemListParam items = Resources.Load<ItemListParam>("ItemListParam.param");
		LevelController levels = Resources.Load<LevelController>("LevelController.param");
		// The boot (Start/Update of the game and the UI) is not run: the managers are driven by their own Update.
		m_Game = Add<GameController>("GameController", g => {
			g.enabled = false;
			g.m_ItemList = items;
			g.m_ItemPriceListParam = Resources.Load<ItemPriceList>("ItemPriceList.param");
			g.m_LevelController = levels;
			g.m_OrderList = Resources.Load<OrderList>("OrderList.param");
			// The island's boxes that hold the placed objects (fields, beds, coops, facilities, ...).
			foreach (FieldInfo box in typeof(GameController).GetFields()) {
				if (box.FieldType == typeof(GameObject) && box.Name.EndsWith("Box")) {
					box.SetValue(g, new GameObject(box.Name.Substring(2)));
				}
			}
			g.m_MainCamera = new GameObject("MainCamera").AddComponent<Camera>();
			g.itemAtlasList = new exAtlas[0];
			g.itemSimpleColorMaterialList = new Material[0];
		});
		Add<PlayerController>("PlayerController", p => {
			p.m_ItemList = items;
			p.m_LvController = levels;
			p.m_Level = p.m_DummyLevel = 1;
			p.m_FacilityCount = new int[PlayerController.FACILITIES];
		});
		AchievementList achievements = ScriptableObject.CreateInstance<AchievementList>();
		Wire(achievements, "m_Param", new AchievementList.InnerClass[0]);
		Add<AchievementController>("AchievementController", a => Wire(a, "m_AchievementList", achievements));
		m_UI = Add<UIController>("UI", u => {
			u.enabled = false;
			Wire(u, "m_DialogList", new List<GameObject>());
			u.m_HarvestPopUp = Child(u.gameObject, "HarvestPopUp");
			u.m_AnimalPopUp = Child(u.gameObject, "AnimalPopUp");
			u.m_FlowerBedPopUp = Child(u.gameObject, "FlowerBedPopUp");
			u.m_ExplorerPopUp = Child(u.gameObject, "ExplorerPopUp");
			u.m_ShutterIcon = Child(u.gameObject, "ShutterIcon").transform;
			u.m_ShutterIcon.gameObject.AddComponent<Animation>();
			u.m_UICamera = Child(u.gameObject, "UICamera").AddComponent<Camera>();
			u.m_NetworkConnectPanel = Child(u.gameObject, "NetworkConnectPanel");
			Child(u.gameObject, "Ruby");
			Child(u.gameObject, "Money");
			u.m_EventCurrency = Child(u.gameObject, "EventCurrency").AddComponent<exSpriteBorder>();
			u.m_EventCurrency.gameObject.AddComponent<Animation>();
			u.m_CatCountBg = Child(u.gameObject, "CatCountBg").AddComponent<exSpriteBorder>();
			u.CatCount = Text(u.gameObject, "CatCount");
		});
		Add<ShopLevelController>("ShopLevelController", s => Wire(s, "param", Resources.Load<ShopLevelParam>("ShopLevelParam.param")));
		new GameObject("WebRequest").AddComponent<WebRequest>();
		CatController cats = Add<CatController>("Cats", c => {
			Wire(c, "freeBox", new GameObject("FreeBox").transform);
			Wire(c, "workingBox", new GameObject("WorkingBox").transform);
		});
	}

	public void Dispose()
	{
		GameServer.Stop();
		BackGroundAnimation.sInstance = null;
		Property.debugMenu = false;
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
		UnityEngine.Engine.Reset();
	}

	// The game server stand-in answers the requests.
	static void StartServer()
	{
		GameServer.Start();
		Singleton<HTTP>.I.HttpHostType = HTTP_HOST.LOCALHOST;
		Singleton<HTTP>.I.Start();
	}

	// Runs frames until the answer has come back.
	static void RunUntil(Func<bool> done)
	{
		for (int i = 0; i < 500 && !done(); i++) {
			UnityEngine.Engine.RunFrames(1);
			System.Threading.Thread.Sleep(5);
		}
		Assert.True(done());
	}

	// A scene object: its inspector fields are set before it wakes up.
	static T Add<T>(string name, Action<T> setup) where T : MonoBehaviour
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		Deserialized(c);
		setup(c);
		go.SetActive(true);
		return c;
	}

	// As a scene loads it: the serialized lists and arrays of a component are empty, never null.
	static void Deserialized(object c)
	{
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				bool serialized = f.IsPublic ? !f.IsNotSerialized : f.IsDefined(typeof(SerializeField), false);
				if (!serialized || f.GetValue(c) != null) {
					continue;
				}
				if (f.FieldType.IsArray) {
					f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				} else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) {
					f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
			}
		}
	}

	// A private [SerializeField] reference, set as the scene sets it.
	static void Wire(object target, string field, object value)
	{
		FieldInfo f = null;
		for (Type t = target.GetType(); f == null && t != null; t = t.BaseType) {
			f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}
		f.SetValue(target, value);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// The item counter of a pop-up (<item>/Counter/Count), as UIController.Set...ItemCount shows it.
	static void Counter(GameObject popUp, object item)
	{
		GameObject counter = Child(Child(popUp, item.ToString()), "Counter");
		counter.AddComponent<exSpriteBorder>();
		Text(counter, "Count");
	}

	static TextMeshHelper Text(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<TextMesh>();
		return go.AddComponent<TextMeshHelper>();
	}

	static ItemIconSprite Icon(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<exSprite>();
		return go.AddComponent<ItemIconSprite>();
	}

	static string CounterText(GameObject popUp, ItemList item)
	{
		return popUp.transform.FindChild(item + "/Counter/Count").GetComponent<TextMesh>().text;
	}

	// A prefab: kept under an inactive holder, so that only its copies wake up.
	GameObject Prefab(string name)
	{
		if (m_Prefabs == null) {
			m_Prefabs = new GameObject("Prefabs");
			m_Prefabs.SetActive(false);
		}
		return Child(m_Prefabs, name);
	}

	// The prefab of the "item got" effect flying to the storage.
	GameObject GetItemEffect()
	{
		GameObject go = Prefab("GetItem");
		go.AddComponent<exSprite>();
		go.AddComponent<ItemIconSprite>();
		Child(go, "UIGetItemOption").AddComponent<exSprite>();
		Child(go, "BackLight").AddComponent<exSprite>();
		Child(go, "Particle");
		go.AddComponent<UIGetItemAnimation>();
		return go;
	}

	// A dialog of the UI, closed.
	static T Dialog<T>(string name) where T : DialogBase
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.AddComponent<Animation>();
		T dialog = go.AddComponent<T>();
		Deserialized(dialog);
		UIController.AddDialog(go);
		return dialog;
	}

	// The dark back of the open dialogs (BackGroundAnimation), which DialogManager moves behind the front one.
	static void BackGround()
	{
		GameObject bg = new GameObject("BackGround");
		bg.AddComponent<MeshRenderer>();
		GameObject border = Child(bg, "Bg");
		border.AddComponent<BoxCollider>();
		Wire(bg.AddComponent<BackGroundAnimation>(), "m_BackGround", border.AddComponent<exSpriteBorder>());
	}

	// What the open dialogs of the island stand on: the dark back, the storage's shutter they close, the crackers,
	// the UI camera they are tapped through, and the island's UI as it starts (the event's icon among it).
	void DialogScene()
	{
		BackGround();
		m_UI.m_FacilityPopUp = Child(m_UI.gameObject, "FacilityPopUp");
		Add<ShutterParentManager>("Shutter", p => p.enabled = false);
		m_UI.m_Crackers = Child(m_UI.gameObject, "Crackers").transform;
		m_UI.m_UICamera.gameObject.AddComponent<UICamera>();
		m_UI.m_FriendAddress = Child(m_UI.gameObject, "FriendAddress");
		m_UI.m_RubyIcon = Child(m_UI.transform.FindChild("Ruby").gameObject, "RubyIcon");
		m_UI.m_CoinIcon = Child(m_UI.transform.FindChild("Money").gameObject, "CoinIcon");
		m_UI.m_FbButton = Child(m_UI.gameObject, "FbButton");
		m_UI.m_EventCurrencyIcon = Child(m_UI.gameObject, "EventCurrencyIcon").AddComponent<exSprite>();
		m_UI.m_EventCurrencyIcon.atlas = Atlas("flower_event_ui_picon", "tansaku_event_ui_picon");
	}

	static exAtlas Atlas(params string[] names)
	{
		exAtlas atlas = new exAtlas();
		foreach (string name in names) {
			atlas.elements.Add(new exAtlas.Element { name = name, guid = name });
		}
		return atlas;
	}

	static GameObject[] ExpStars(GameObject parent, int count = 4)
	{
		GameObject[] stars = new GameObject[count];
		for (int i = 0; i < stars.Length; i++) {
			stars[i] = Child(parent, "ExpStar" + i);
			stars[i].AddComponent<ExperienceStar>();
			stars[i].SetActive(false);
		}
		return stars;
	}

	// The prefab of the experience star the game makes (GameController.CreateExpStar).
	void ExpStarPrefab()
	{
		GameObject expStar = Prefab("ExpStar");
		expStar.AddComponent<Animation>();
		expStar.AddComponent<ExperienceStar>();
		m_Game.m_ExpStar = expStar;
	}

	// Time passes on the game's clock, frames run.
	void PassSeconds(float seconds)
	{
		m_Game.m_DeltaTime += (long)(seconds * TimeSpan.TicksPerSecond);
		UnityEngine.Engine.RunFrames(3);
	}

	static ItemListParam.InnerClass Row(ItemList item)
	{
		return GameController.sInstance.m_ItemList.Param[(int)item];
	}

	// A free cat, for the work a field or a bed calls for.
	static void NewCat()
	{
		GameObject cat = Child(GameObject.Find("FreeBox"), "Cat");
		cat.AddComponent<exSprite>();
		cat.AddComponent<Character>();
	}

	FieldManager NewField()
	{
		NewCat();
		return Add<FieldManager>("FIELD", f => {
			GameObject go = f.gameObject;
			go.transform.parent = m_Game.m_FieldBox.transform;
			GameObject texture = Child(go, "Texture");
			texture.AddComponent<Animation>();
			f.m_Texture = texture.AddComponent<exSprite>();
			f.m_Texture.atlas = Atlas("farm_WHEAT00", "farm_WHEAT01", "farm_WHEAT02", "farm_WHEAT03");
			texture.SetActive(false);
			f.m_Harvest = Child(go, "Harvest");
			f.m_ExpStarList = ExpStars(go);
			f.m_StarEmitter = Child(go, "Stars").AddComponent<ParticleEmitter>();
			f.m_State = FieldManager.FieldState.NONE;
			f.m_GrowItem = ItemList.NONE;
		});
	}

	[Fact]
	public void SeedPlantedOnFieldGrowsAndIsHarvestedIntoStorage()
	{
		FieldManager field = NewField();
		field.gameObject.AddComponent<ObjectManager>();
		Counter(m_UI.m_HarvestPopUp, ItemList.WHEAT);
		PlayerController.AddItemCount(ItemList.WHEAT, 1);
		UnityEngine.Engine.RunFrames(1);

		field.CheckType("WHEAT");
		Assert.Equal(FieldManager.FieldState.GROWING, field.m_State);
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.WHEAT));

		// A field already planted takes no other seed.
		PlayerController.AddItemCount(ItemList.CORN, 1);
		field.CheckType("CORN");
		Assert.Equal(ItemList.WHEAT, field.m_GrowItem);
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.CORN));

		UnityEngine.Engine.RunFrames(3);
		Assert.Equal(FieldManager.FieldState.GROWING, field.m_State);
		PassSeconds(Row(ItemList.WHEAT).WaitTime + 1);
		Assert.Equal(FieldManager.FieldState.FINISH, field.m_State);

		int exp = PlayerController.GetExperience();
		field.CheckType("HARVEST");
		Assert.Equal(FieldManager.FieldState.NONE, field.m_State);
		Assert.Equal(2, PlayerController.GetItemCount(ItemList.WHEAT));
		Assert.Equal(exp + Row(ItemList.WHEAT).ExperiencePoint, PlayerController.GetExperience());
	}

	// The shop: the line of visitors with one cat at the counter, the order dialog open on its order.
	ShopOrderManager NewShop(int orderId)
	{
		ShopLineManager line = Add<ShopLineManager>("ShopLine", l => {
			l.enabled = false;
			// Serialized lists are never null in a scene.
			l.m_VisitCats = new List<GameObject>();
			l.m_WaitCats = new List<GameObject>();
			l.m_AllCats = new List<OrderShopCatManager>();
			l.m_AllFunas = new List<OrderShopFunassyiManager>();
			GameObject cat = Child(l.gameObject, "Cat_0");
			cat.AddComponent<exSprite>();
			cat.AddComponent<OrderShopCatManager>().m_OrderId = orderId;
		});
		OrderShopCharaManager visitor = line.transform.FindChild("Cat_0").GetComponent<OrderShopCharaManager>();
		line.m_WaitCats.Remove(visitor.gameObject);
		line.m_VisitCats.Add(visitor.gameObject);
		line.m_SelectCat = visitor;
		ShopOrderManager shop = Add<ShopOrderManager>("CATHOUSE", m => m.m_ShopLineManager = line);

		ShopOrderDialog dialog = Dialog<ShopOrderDialog>("DialogShopOrder");
		dialog.m_CatEye = Child(dialog.gameObject, "CatEye").AddComponent<exSprite>();
		dialog.m_CatEye.atlas = Atlas("order_catFaceNormal", "order_catFaceHappy");
		dialog.m_VisitorCat = Child(dialog.gameObject, "VisitorCat").transform;
		dialog.m_VisitorFunassyi = Child(dialog.gameObject, "VisitorFunassyi").transform;
		dialog.m_VisitorFunassyi.gameObject.SetActive(false);
		dialog.m_ItemCheckMark = new GameObject[4];
		dialog.m_OrderAddCounter = new Transform[4];
		for (int i = 0; i < 4; i++) {
			dialog.m_ItemCheckMark[i] = Child(dialog.gameObject, "CheckMark" + i);
			dialog.m_OrderAddCounter[i] = Child(dialog.gameObject, "AddCounter" + i).transform;
			Text(dialog.m_OrderAddCounter[i].gameObject, "Count");
		}
		Wire(dialog, "m_LastSetOrderCat", visitor);
		ShopOrderDialog.sInstance = dialog;
		UnityEngine.Engine.RunFrames(1);
		shop.SelectOrder(orderId);
		return shop;
	}

	FlowerBedManager NewFlowerBed()
	{
		NewCat();
		return Add<FlowerBedManager>("FLOWERBED", b => {
			GameObject go = b.gameObject;
			go.transform.parent = m_Game.m_FlowerBedBox.transform;
			go.AddComponent<ObjectManager>();
			GameObject texture = Child(go, "Texture");
			texture.AddComponent<MeshRenderer>();
			Wire(b, "m_Texture", texture.AddComponent<exSprite>());
			GameObject harvest = Child(go, "Harvest");
			Wire(b, "m_Harvest", harvest);
			Wire(b, "m_ExpStarList", ExpStars(go, 5));
			// The fountain of stars of a lucky harvest (at level 10 and up).
			GameObject fountain = Child(harvest, "fountain");
			fountain.SetActive(false);
			fountain.AddComponent<ParticleAnimator>();
			fountain.AddComponent<FlowerSeedFountainManager>().m_Emitter = fountain.AddComponent<ParticleEmitter>();
			Wire(b, "m_TextureOffsets", new Vector2[3]);
			GameObject flowerEvent = Prefab("UIFlowerEvent");
			flowerEvent.AddComponent<exSprite>();
			Wire(b, "m_UIFlowerEvent", flowerEvent.AddComponent<UIFlowerEventAnimation>());
			b.m_GrowState = FlowerBedManager.GrowState.NONE;
			b.m_GrowItem = ItemList.NONE;
		});
	}

	[Fact]
	public void FlowerSeedSownOnBedBloomsAndIsPicked()
	{
		FlowerBedManager bed = NewFlowerBed();
		Counter(m_UI.m_FlowerBedPopUp, ItemList.FLORISTSEEDSPRINGNORMAL);
		PlayerController.AddItemCount(ItemList.FLORISTSEEDSPRINGNORMAL, 1);
		UnityEngine.Engine.RunFrames(1);

		bed.PlantFlowerSeed("FLORISTSEEDSPRINGNORMAL");
		Assert.Equal(FlowerBedManager.GrowState.GROWING, bed.m_GrowState);
		Assert.Equal(0, PlayerController.GetItemCount(ItemList.FLORISTSEEDSPRINGNORMAL));
		Assert.Equal("0", CounterText(m_UI.m_FlowerBedPopUp, ItemList.FLORISTSEEDSPRINGNORMAL));
		// A bed already sown takes no other seed.
		PlayerController.AddItemCount(ItemList.FLORISTSEEDSPRINGGOOD, 1);
		bed.PlantFlowerSeed("FLORISTSEEDSPRINGGOOD");
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.FLORISTSEEDSPRINGGOOD));

		// The leaves, then the flower: each after half the seed's time.
		float half = Row(ItemList.FLORISTSEEDSPRINGNORMAL).WaitTime / 2 + 1;
		PassSeconds(half);
		PassSeconds(half);
		Assert.Equal(FlowerBedManager.GrowState.FINISH, bed.m_GrowState);

		// The seed has bloomed into one of the florist's flowers.
		ItemList flower = bed.m_GrowItem;
		Assert.Contains(flower, FlowerBedSettingsUtil.I.FlowerList);
		Assert.True(FlowerBedController.I.IsFirstGet(flower));
		bed.HarvestFlower();
		Assert.Equal(FlowerBedManager.GrowState.NONE, bed.m_GrowState);
		Assert.Equal(1, PlayerController.GetItemCount(flower));
		Assert.False(FlowerBedController.I.IsFirstGet(flower));
	}

	[Fact]
	public void ExplorerSentOutComesBackWithItems()
	{
		StartServer();
		Add<ExplorerController>("ExplorerController", c => { });
		Counter(m_UI.m_ExplorerPopUp, ItemList.EXPLORERSCOOP);
		NewCat();
		ExplorerManager explorer = Add<ExplorerManager>("EXPLORERCAVE", e => {
			e.transform.parent = new GameObject("ExplorerCave").transform;
			e.m_DeliverableItems = new List<ItemList>();
			e.m_TruckParam = new ExplorerManager.TruckParam();
			Child(e.gameObject, "TruckParent").AddComponent<ExplorerTruck>();
			e.m_SandbagParent = Child(e.gameObject, "Sandbag");
			e.m_SandbagParent.AddComponent<Animation>();
			e.m_Deliverables = new exSprite[0];
			e.m_GetItem = GetItemEffect();
		});
		PlayerController.AddItemCount(ItemList.EXPLORERSCOOP, 2);
		UnityEngine.Engine.RunFrames(1);

		explorer.StartExploring("EXPLORERSCOOP");
		Assert.Equal(ExplorerManager.ExplorerState.EXPLORING, explorer.m_ExplorerState);
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.EXPLORERSCOOP));
		Assert.Equal("1", CounterText(m_UI.m_ExplorerPopUp, ItemList.EXPLORERSCOOP));
		// An explorer already out takes no other scoop.
		explorer.StartExploring("EXPLORERSCOOP");
		Assert.Equal(1, PlayerController.GetItemCount(ItemList.EXPLORERSCOOP));

		int time = ExplorerParameterSettings.EXPLORING_TIME[ItemList.EXPLORERSCOOP];
		PassSeconds(time - 60);
		Assert.Equal(ExplorerManager.ExplorerState.EXPLORING, explorer.m_ExplorerState);
		PassSeconds(61);
		Assert.Equal(ExplorerManager.ExplorerState.FINISH, explorer.m_ExplorerState);
		int found = explorer.GetDeverabelsCount();
		Assert.Equal(ExplorerParameterSettings.EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME[ItemList.EXPLORERSCOOP], found);

		int[] before = (int[])PlayerController.sInstance.m_ItemCount.Clone();
		explorer.OnTap();
		RunUntil(() => explorer.m_ExplorerState == ExplorerManager.ExplorerState.NONE);
		int got = 0;
		for (int i = 0; i < before.Length; i++) {
			got += PlayerController.sInstance.m_ItemCount[i] - before[i];
		}
		Assert.Equal(found, got);
	}

	// The island's map: its grid, with the broken bridge and staircase not yet mended.
	static MapController NewMap()
	{
		Add<AnimalController>("AnimalController", a => {
			a.enabled = false;
			a.m_MoleBox = Child(a.gameObject, "MoleBox").transform;
		});
		return Add<MapController>("Map", m => {
			m.enabled = false;
			m.m_GameObj = m.gameObject;
			m.m_KanbanList = new ExtendFieldManager[0];
			m.m_BrokenBridge = Child(m.gameObject, "BrokenBridge").AddComponent<ExtendFieldManager>();
			m.m_BrokenStaircase = Child(m.gameObject, "BrokenStaircase").AddComponent<ExtendFieldManager>();
		});
	}

	RockManager NewRock(RockManager.RockType type, int mapId)
	{
		ExpStarPrefab();
		return Add<RockManager>(type == RockManager.RockType.STAR ? "STARINSEKI" : "ROCK", r => {
			GameObject go = r.gameObject;
			r.m_ObjectManager = go.AddComponent<ObjectManager>();
			r.m_ObjectManager.m_MapId = mapId;
			r.m_RockType = type;
			r.m_ThisSprite = Child(go, "Sprite").AddComponent<exSprite>();
			r.m_ThisSprite.atlas = Atlas("bg_rock01", "bg_rock_break02", "field_starInseki01");
			r.m_Particle = Prefab("RockParticle");
			r.m_NetworkPresent = Child(go, "NetworkPresent");
			r.m_LocalPresent = Child(go, "LocalPresent");
			r.m_LocalItem = r.m_LocalPresent.AddComponent<ItemIconSprite>();
			r.m_LocalPresent.AddComponent<exSprite>();
		});
	}

	[Fact]
	public void RockBrokenWithPickaxeLeavesTheMap()
	{
		NewMap();
		int mapId = MapController.GetMapId(new Vector2Int(10, 10));
		RockManager rock = NewRock(RockManager.RockType.OBSTRACLE, mapId);
		UnityEngine.Engine.RunFrames(1);
		Assert.Equal(RockManager.RockState.NONE, rock.GetState());

		// The pickaxe dropped on the rock, then the cat's blows (CharacterState_RockDestroy).
		rock.SetDestroy();
		Assert.Equal(RockManager.RockState.DESTROING, rock.GetState());
		rock.DestroyReserve();
		Assert.Equal(-1004, MapController.m_MapGrid[mapId].m_ObjectType);
		rock.CreateParticle();
		rock.DestroyStart();
		Assert.Equal(-1, MapController.m_MapGrid[mapId].m_ObjectType);
		PassSeconds(1);
		UnityEngine.Engine.RunFrames(60);
		Assert.True(rock == null);
	}

	[Fact]
	public void RockStarBrokenShowsTheItemItGives()
	{
		NewMap();
		RockManager star = NewRock(RockManager.RockType.STAR, MapController.GetMapId(new Vector2Int(12, 12)));
		UnityEngine.Engine.RunFrames(1);
		RockstarMasterModel master = new RockstarMasterModel();
		master.itemList = new List<RockstarItemModel> {
			new RockstarItemModel { id = Row(ItemList.APPLE).ObjectId, count = 3, weight = 1 },
		};
		star.SetItem(master, 7);
		Assert.Equal(ItemList.APPLE, star.m_RockStarItem);
		Assert.Equal(3, star.m_RockStarItemCount);

		star.SetDestroy();
		star.DestroyReserve();
		Assert.True(star.m_IsBroken);
		star.DestroyStart();
		Assert.True(star.m_LocalPresent.activeSelf);
		Assert.False(star.m_NetworkPresent.activeSelf);
		UnityEngine.Engine.RunFrames(30);
		Assert.True(star != null);
	}

	[Fact]
	public void RockStarItemIsReceivedThroughItsDialog()
	{
		StartServer();
		NewMap();
		RockStarItemDialog dialog = Dialog<RockStarItemDialog>("DialogRockStarItem");
		dialog.animation.AddClip(new AnimationClip { length = 0.3f }, "OpenRockStarItemDialog");
		dialog.animation.AddClip(new AnimationClip { length = 0.3f }, "CloseDialog");
		dialog.m_ItemSprite = Icon(dialog.gameObject, "Item");
		dialog.m_ItemCountFont = Text(dialog.gameObject, "Count");
		dialog.m_ItemCountBg = Child(dialog.gameObject, "CountBg").AddComponent<exSpriteBorder>();
		dialog.m_CloseButton = Child(dialog.gameObject, "CloseButton").AddComponent<BoxCollider>();
		DialogScene();
		RockManager star = NewRock(RockManager.RockType.STAR, MapController.GetMapId(new Vector2Int(14, 14)));
		UnityEngine.Engine.RunFrames(1);
		RockstarMasterModel master = new RockstarMasterModel();
		master.itemList = new List<RockstarItemModel> {
			new RockstarItemModel { id = Row(ItemList.WHITEBENCH).ObjectId, count = 2, weight = 1 },
		};
		star.SetItem(master, 8);

		// The present on the broken star tapped (TouchController): the bench goes into the box, its dialog opens.
		star.GetRockStarItem();
		Assert.True(dialog.gameObject.activeSelf);
		Assert.Equal("2", dialog.m_ItemCountFont.GetComponent<TextMesh>().text);
		Assert.True(PlayerController.InBox(ItemList.WHITEBENCH));
		Assert.False(star.m_LocalPresent.activeSelf);
		UnityEngine.Engine.RunFrames(5);
		Assert.Equal(PanelState.OPENED, dialog.GetState());
		// Closed only once its effects are over.
		ButtonManager close = dialog.m_CloseButton.gameObject.AddComponent<ButtonManager>();
		dialog.ButtonReleased(close);
		Assert.True(dialog.gameObject.activeSelf);
		dialog.FinishEffects();
		dialog.ButtonReleased(close);
		UnityEngine.Engine.RunFrames(10);
		Assert.False(dialog.gameObject.activeSelf);
	}

	[Fact]
	public void ObstacleTreeCutWithAxeGivesTimber()
	{
		NewMap();
		int mapId = MapController.GetMapId(new Vector2Int(8, 8));
		GameObject timber = Prefab("ExplorerTimber");
		GameObject uiCrop = Prefab("UICrop");
		uiCrop.AddComponent<exSprite>();
		uiCrop.AddComponent<UICropAnimation>();
		FlowerSeedAnimationManager timberAnime = timber.AddComponent<FlowerSeedAnimationManager>();
		timberAnime.m_UICropObj = uiCrop;
		ExplorerTimber timberPrefab = timber.AddComponent<ExplorerTimber>();
		timberPrefab.m_AnimeManager = timberAnime;
		Wire(timberPrefab, "m_Sprites", new List<exSprite>());
		ObstacleTreeManager tree = Add<ObstacleTreeManager>("EXPLORERTREE", t => {
			GameObject go = t.gameObject;
			go.AddComponent<ObjectManager>().m_MapId = mapId;
			t.m_ThisSprite = Child(go, "Sprite").AddComponent<exSprite>();
			t.m_Root = Child(go, "Root").AddComponent<exSprite>();
			t.m_Shadow = Child(go, "Shadow").AddComponent<exSprite>();
			t.m_CloudOfDustForward = Child(go, "DustForward").AddComponent<ParticleEmitter>();
			t.m_CloudOfDustBack = Child(go, "DustBack").AddComponent<ParticleEmitter>();
			t.m_StarSpawnPoint = Child(go, "StarSpawnPoint");
			t.m_ExplorerTimberPrefab = timberPrefab;
		});
		ExpStarPrefab();
		UnityEngine.Engine.RunFrames(1);

		// The axe dropped on the tree, then the cat's chops (CharacterState_TreeDestroy).
		tree.DestroyReserve();
		Assert.Equal(ItemTable.ItemID.EXPLORERTREE, MapController.m_MapGrid[mapId].m_ObjectType);
		Assert.Equal(ExplorerParameterSettings.DROP_TIMBER_COUNT, PlayerController.GetItemCount(ItemList.EXPLORERTIMBER));
		tree.SetChopAction();
		UnityEngine.Engine.RunFrames(5);
		tree.SetFallsDownAction(false);
		UnityEngine.Engine.RunFrames(100);
		Assert.Equal(ItemTable.ItemID.REMOVED, MapController.m_MapGrid[mapId].m_ObjectType);
		Assert.True(tree == null);
	}

	[Fact]
	public void AppleTreeWateredBearsFruitThatIsPicked()
	{
		Dialog<UseRubyDialog>("DialogUseRuby");
		NewCat();
		GameObject getItem = GetItemEffect();
		TreeManager tree = Add<TreeManager>("APPLETREE", t => {
			GameObject go = t.gameObject;
			go.AddComponent<ObjectManager>();
			t.m_TreeId = 1;
			t.m_GrowItem = ItemList.APPLE;
			t.m_ThisSprite = Child(go, "Sprite").AddComponent<exSprite>();
			t.m_ThisSprite.gameObject.AddComponent<exCollisionHelper>();
			t.m_Texture1Name = "tree_apple01";
			t.m_Texture2Name = "tree_apple02";
			t.m_Texture3Name = "tree_apple03";
			t.m_RootDieTextureName = "tree_root_die";
			t.m_ThisSprite.atlas = Atlas("tree_apple01", "tree_apple02", "tree_apple03");
			t.m_Root = Child(go, "Root").AddComponent<exSprite>();
			t.m_Root.atlas = Atlas("tree_root_die");
			t.m_Shadow = Child(go, "Shadow").AddComponent<exSprite>();
			t.m_StarEmitter = Child(go, "Stars").AddComponent<ParticleEmitter>();
			for (int i = 0; i < t.m_Fruits.Length; i++) {
				GameObject fruit = Child(go, "Fruit" + i);
				fruit.AddComponent<BoxCollider>();
				t.m_Fruits[i] = fruit.AddComponent<exSprite>();
				FruitManager picker = fruit.AddComponent<FruitManager>();
				picker.m_GrowItem = ItemList.APPLE;
				picker.m_GetItem = getItem;
			}
		});
		UnityEngine.Engine.RunFrames(1);
		Assert.Equal(TreeManager.TreeState.WAIT, tree.m_State);

		// Watered: the tree grows in three steps, then bears its fruit.
		tree.SetGrowStart();
		Assert.Equal(TreeManager.TreeState.Step1, tree.m_State);
		PassSeconds(Row(ItemList.APPLE).WaitTime + 1);
		UnityEngine.Engine.RunFrames(3);
		Assert.Equal(TreeManager.TreeState.FINISH, tree.m_State);

		// Each fruit tapped is picked into the storage.
		foreach (exSprite fruit in tree.m_Fruits) {
			Assert.True(fruit.gameObject.activeSelf);
			fruit.GetComponent<FruitManager>().FruitCut();
			tree.CheckFruit();
		}
		Assert.Equal(tree.m_Fruits.Length, PlayerController.GetItemCount(ItemList.APPLE));
		Assert.Equal(1, tree.m_HarvestCount);
		Assert.Equal(TreeManager.TreeState.WAIT, tree.m_State);
	}

	[Fact]
	public void QuizAskedOnAWindowIsAnswered()
	{
		QuizPanel panel = Dialog<QuizPanel>("QuizPanel");
		Wire(panel, "QuestionItem", Icon(panel.gameObject, "QuestionItem"));
		Wire(panel, "QuestionText", Text(panel.gameObject, "QuestionText"));
		QuizSelectButton[] buttons = new QuizSelectButton[4];
		for (int i = 0; i < buttons.Length; i++) {
			GameObject select = Child(panel.gameObject, "Select" + i);
			select.AddComponent<ButtonManager>();
			buttons[i] = select.AddComponent<QuizSelectButton>();
			Wire(buttons[i], "icon", Icon(select, "Icon"));
			Wire(buttons[i], "name", Text(select, "Name"));
		}
		Wire(panel, "SelectButton4", buttons);
		foreach (string page in new[] { "questionPage", "correctPage", "incorrectPage", "incentivePage", "nextButton" }) {
			Wire(panel, page, Child(panel.gameObject, page));
		}
		QuizList quizzes = ScriptableObject.CreateInstance<QuizList>();
		quizzes.Difficulty = new[] { "EASY" };
		quizzes.QuizSetEachDifficulty = new[] { new QuizList.QuizSet { Quizzes = new[] { new QuizList.Quiz {
			UnlockLevel = 1, Type = QuizType.WhatParts, Question = ItemList.APPLE, Answer = ItemList.APPLETREE,
			Mistakes = new[] { ItemList.WHEAT, ItemList.CORN, ItemList.CARROT, ItemList.RICE } } } } };
		QuizDefine define = ScriptableObject.CreateInstance<QuizDefine>();
		Wire(define, "m_Param", new[] { new QuizDefine.Param {
			Difficulty = "EASY", StartLevel = 1, StopLevel = 99, Freq = 30, TotalRatio = 1, Ratio = new[] { 1 } } });
		QuizController.LoadSaveData(null);
		Add<QuizController>("QuizController", q => {
			Wire(q, "quizPanel", panel);
			Wire(q, "quizList", quizzes);
			Wire(q, "quizDefine", define);
		});
		GameObject balloon = null;
		QuizWindow window = Add<QuizWindow>("QuizWindow", w => {
			balloon = Child(w.gameObject, "Balloon");
			Wire(w, "balloon", balloon);
			Wire(w, "collider", w.gameObject.AddComponent<BoxCollider>());
		});
		UnityEngine.Engine.RunFrames(10);
		Assert.False(balloon.activeSelf);

		// A question comes to the window after a while, and is tapped open.
		PassSeconds(21);
		UnityEngine.Engine.RunFrames(15);
		Assert.True(balloon.activeSelf);
		Assert.Equal("EASY", window.QuizDifficuly);
		QuizWindow.CheckTap(window.gameObject);
		Assert.Equal(1, buttons.Count(b => b.Answer == QuizController.Answer.Correct));

		long now = GameController.GetNowTime();
		QuizSelectButton correct = buttons.First(b => b.Answer == QuizController.Answer.Correct);
		panel.ButtonReleased(correct.GetComponent<ButtonManager>());
		// Answered: the next question of this difficulty waits Freq minutes.
		QuizModel.QuestionDefine next = QuizController.GetSaveData().DefList.Single();
		Assert.True(next.NextQuestionTime >= now + 29 * 60 * TimeSpan.TicksPerSecond);
	}

	// The event board and the event counter of the UI, as the island has them.
	void EventObjects()
	{
		EventBoard board = Add<EventBoard>("EventBoard", e => {
			foreach (string part in new[] { "m_SignBoard", "m_Images", "m_Collider", "m_Particle", "m_Hand" }) {
				Wire(e, part, Child(e.gameObject, part.Substring(2)));
			}
		});
		board.gameObject.AddComponent<Animation>();
		m_Game.m_EventBoard = board;
		Add<EventCurrencyCounterManager>("EventCurrencyCounter", c => {
			c.gameObject.AddComponent<TextMesh>();
			c.gameObject.AddComponent<TextMeshHelper>();
		});
	}

	// A flower-point event running (the caller puts the event back), and a bed in bloom for it.
	FlowerBedManager BloomInFlowerEvent(string key, params int[] targets)
	{
		PlayerController.sInstance.m_Level = FlowerBedSettings.FLOWERBED_UNLOCK_LV;
		EventObjects();
		FlowerPointEventModel flowerEvent = new FlowerPointEventModel();
		flowerEvent.key = key;
		flowerEvent.e_remaining = 3600f;
		flowerEvent.targets = targets;
		EventController.FLOWER_POINT_EVENT = flowerEvent;
		FlowerPointEventController.I.m_SaveData = new FlowerPointEventSaveModel();
		Assert.True(EventController.IsFlowerPointEventEnable());
		FlowerBedManager bed = NewFlowerBed();
		Counter(m_UI.m_FlowerBedPopUp, ItemList.FLORISTSEEDSPRINGNORMAL);
		PlayerController.AddItemCount(ItemList.FLORISTSEEDSPRINGNORMAL, 1);
		UnityEngine.Engine.RunFrames(1);
		bed.PlantFlowerSeed("FLORISTSEEDSPRINGNORMAL");
		float half = Row(ItemList.FLORISTSEEDSPRINGNORMAL).WaitTime / 2 + 1;
		PassSeconds(half);
		PassSeconds(half);
		Assert.Equal(FlowerBedManager.GrowState.FINISH, bed.m_GrowState);
		return bed;
	}

	[Fact]
	public void FlowerPointEventCountsTheFlowersPicked()
	{
		FlowerPointEventModel saved = EventController.FLOWER_POINT_EVENT;
		try {
			FlowerBedManager bed = BloomInFlowerEvent("FLOWERPOINT1", 1, 10);

			// The flower picked flies to the event counter, and counts when it gets there.
			bed.HarvestFlower();
			Assert.Equal("FLOWERPOINT1", FlowerPointEventController.I.m_SaveData.key);
			Assert.Equal(0, FlowerPointEventController.I.m_SaveData.count);
			UnityEngine.Engine.RunFrames(60);
			Assert.Equal(1, FlowerPointEventController.I.m_SaveData.count);
		} finally {
			EventController.FLOWER_POINT_EVENT = saved;
		}
	}

	// A user of the server stand-in, with the present box that lists what the server holds for it.
	ServerUser OnlineWithPresentBox()
	{
		StartServer();
		WebRequest.sInstance.CreateUserData();
		RunUntil(() => WebRequest.sInstance.m_CreateFlag);
		m_UI.m_PresentIcon = Child(m_UI.gameObject, "PresentIcon");
		m_UI.m_PresentIcon.SetActive(false);
		PresentBoxDialog box = Dialog<PresentBoxDialog>("DialogPresentBox");
		box.m_AcceptAllButton = Child(box.gameObject, "AcceptMultiple");
		box.m_EmptyText = Text(box.gameObject, "EmptyText");
		box.m_PageText = Text(box.gameObject, "PageText");
		return GameServer.Users.Last();
	}

	// An event's dialog, opened by the UI's check of its queue once a second, and closed.
	void EventDialogOpensAndCloses(DialogBase dialog)
	{
		dialog.animation.AddClip(new AnimationClip { length = 0.3f }, "OpenDialog");
		dialog.animation.AddClip(new AnimationClip { length = 0.3f }, "CloseDialog");
		m_UI.enabled = true;
		UnityEngine.Engine.RunFrames(15);
		Assert.Equal(PanelState.OPENED, dialog.GetState());
		dialog.ButtonReleased(Child(dialog.gameObject, "CloseButton").AddComponent<ButtonManager>());
		UnityEngine.Engine.RunFrames(10);
		Assert.False(dialog.gameObject.activeSelf);
	}

	[Fact]
	public void FlowerPointEventReachedPaysOutItsPresent()
	{
		ServerUser user = OnlineWithPresentBox();
		DialogScene();
		ClearFlowerPointEventDialog clear = Dialog<ClearFlowerPointEventDialog>("DialogFlowerPointEvent");
		FlowerPointEventModel saved = EventController.FLOWER_POINT_EVENT;
		GameServer.EventTargets["FLOWERPOINT2"] = new[] { 1 };
		try {
			FlowerBedManager bed = BloomInFlowerEvent("FLOWERPOINT2", 1);
			// A flower picked before: no "new flower" dialog comes first.
			FlowerBedController.I.AddTotalCount(bed.m_GrowItem, 1);
			bed.HarvestFlower();
			UnityEngine.Engine.RunFrames(60);
			FlowerPointEventSaveModel points = FlowerPointEventController.I.m_SaveData;
			Assert.True(points.point >= 1);
			EventDialogOpensAndCloses(clear);

			// The board tapped: the points go to the server, whose present for the target comes into the box.
			WebRequest.sInstance.setFlowerPointEventParameters(clear, points.key, points.point, points.count, null, null);
			RunUntil(() => points.presentNum == 1 && m_UI.m_PresentIcon.activeSelf);
			Assert.Single(user.Presents, p => p.text == "FLOWERPOINT2");
			// Sent again, the target is not paid twice.
			FlowerPointEventRecvModel again = null;
			WebRequest.sInstance.setFlowerPointEventParameters(clear, points.key, points.point, points.count, r => again = r, null);
			RunUntil(() => again != null);
			Assert.Equal(1, again.alreadyGotPresentNum);
			Assert.Single(user.Presents, p => p.text == "FLOWERPOINT2");
		} finally {
			EventController.FLOWER_POINT_EVENT = saved;
			GameServer.EventTargets.Remove("FLOWERPOINT2");
		}
	}

	[Fact]
	public void ExplorerPointEventReachedPaysOutItsPresent()
	{
		ServerUser user = OnlineWithPresentBox();
		DialogScene();
		PlayerController.sInstance.m_Level = ExplorerParameterSettings.EXPLORER_UNLOCK_LV;
		EventObjects();
		ExplorerItemDialog items = Dialog<ExplorerItemDialog>("DialogExplorerItem");
		items.animation.AddClip(new AnimationClip { length = 0.3f }, "OpenExplorerItemDialog");
		items.animation.AddClip(new AnimationClip { length = 0.3f }, "CloseDialog");
		items.m_OpenSandbag = Child(items.gameObject, "Sandbag_Open");
		items.m_CloseSandbag = Child(items.gameObject, "Sandbag_Close");
		for (int i = 0; i < 2; i++) {
			items.m_ItemSprites.Add(Icon(items.gameObject, "Item" + i));
			items.m_ItemCountFonts.Add(Text(items.gameObject, "Count" + i));
			items.m_ItemCountBgs.Add(Child(items.gameObject, "CountBg" + i).AddComponent<exSpriteBorder>());
		}
		items.m_SpecialPresentSprite = Icon(items.gameObject, "SpecialPresent");
		items.m_SpecialPresentCountFont = Text(items.gameObject, "SpecialCount");
		items.m_SpecialPresentCountBg = Child(items.gameObject, "SpecialCountBg").AddComponent<exSpriteBorder>();
		items.m_CloseButton = Child(items.gameObject, "CloseButton").AddComponent<BoxCollider>();
		ExplorerPointEventDialog clear = Dialog<ExplorerPointEventDialog>("DialogExplorerPointEvent");
		Add<ExplorerController>("ExplorerController", c => { });
		// A gold (2 points) and a diamond (10 points) dug up.
		ExplorerManager explorer = Add<ExplorerManager>("EXPLORERCAVE", e => {
			e.enabled = false;
			e.m_ExplorerItem = ItemList.EXPLORERSCOOP;
			e.m_DeliverableItems = new List<ItemList> { ItemList.EXPLORERGOLD, ItemList.EXPLORERDIAMOND };
		});
		ExplorerPointEventModel explorerEvent = new ExplorerPointEventModel();
		explorerEvent.key = "EXPLORERPOINT1";
		explorerEvent.e_remaining = 3600f;
		explorerEvent.targets = new[] { 10, 100 };
		ExplorerPointEventModel saved = EventController.EXPLORER_POINT_EVENT;
		EventController.EXPLORER_POINT_EVENT = explorerEvent;
		ExplorerPointEventController.I.m_SaveData = new ExplorerPointEventSaveModel();
		GameServer.EventTargets["EXPLORERPOINT1"] = explorerEvent.targets;
		try {
			// The finds shown, as the explorer back home shows them: they count for the event.
			ExplorerController.sInstance.sendExploringRubyRequest();
			m_UI.StartCoroutine(UIController.OpenExplorerItemDialog(explorer));
			RunUntil(() => items.GetState() == PanelState.OPENED);
			ExplorerPointEventSaveModel points = ExplorerPointEventController.I.m_SaveData;
			Assert.Equal(12, points.point);
			Assert.Equal("12", EventCurrencyCounterManager.sInstance.GetComponent<TextMesh>().text);
			items.FinishEffects();
			items.ButtonReleased(items.m_CloseButton.gameObject.AddComponent<ButtonManager>());
			UnityEngine.Engine.RunFrames(10);
			Assert.False(items.gameObject.activeSelf);
			EventDialogOpensAndCloses(clear);

			// The board tapped: the points go to the server, whose present for the first target comes into the box.
			WebRequest.sInstance.setExplorerPointEventParameters(clear, points.key, points.point, points.count, null, null);
			RunUntil(() => points.presentNum == 1 && m_UI.m_PresentIcon.activeSelf);
			Assert.Single(user.Presents, p => p.text == "EXPLORERPOINT1");
		} finally {
			EventController.EXPLORER_POINT_EVENT = saved;
			GameServer.EventTargets.Remove("EXPLORERPOINT1");
		}
	}

	[Fact]
	public void FunassyiMoleTappedDropsAPearThatTheEventCounterCounts()
	{
		NewMap();
		EventObjects();
		ExpStarPrefab();
		// The pear that drops, and its copy that flies to the event counter.
		GameObject uiPear = Prefab("UIPearFunassyi");
		uiPear.AddComponent<exSprite>();
		GameObject pear = Prefab("PearFunassyi");
		Wire(pear.AddComponent<PearFunassyi>(), "m_UIPearFunassyi", uiPear.AddComponent<UIFlowerEventAnimation>());
		Wire(pear.GetComponent<PearFunassyi>(), "m_Sprites", new List<exSprite> { Child(pear, "Sprite").AddComponent<exSprite>() });
		FunassyiPearEventModel pearEvent = new FunassyiPearEventModel { eventId = 2, e_remaining = 3600f, t_remaining = 3600f };
		FunassyiPearEventModel saved = EventController.FUNASSYI_PEAR_EVENT;
		EventController.FUNASSYI_PEAR_EVENT = pearEvent;
		try {
			Assert.True(EventController.IsFunassyiPearEventEnable());
			// A Funassyi mole out of its hole (AnimalController.AppearFunassyiMole), tapped.
			FunassyiMoleAnimationManager mole = Add<FunassyiMoleAnimationManager>("FunassyiMole", m => {
				GameObject sprite = Child(m.gameObject, "Mole");
				m.m_MoleSprite = sprite.AddComponent<exSprite>();
				sprite.AddComponent<exSpriteAnimation>();
				m.m_PearFunassyiPrefab = pear.GetComponent<PearFunassyi>();
				m.m_MapId = MapController.GetMapId(new Vector2Int(16, 16));
			});
			UnityEngine.Engine.RunFrames(10);
			mole.TouchAnimal();
			Assert.Equal(0, PlayerController.GetItemCount(ItemList.PEARFUNASSYI));

			// Back into its hole, it leaves its pear: counted at once, shown on the counter when it gets there.
			UnityEngine.Engine.RunFrames(30);
			Assert.Equal(1, PlayerController.GetItemCount(ItemList.PEARFUNASSYI));
			Assert.Equal(1, PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL));
			UnityEngine.Engine.RunFrames(60);
			Assert.Equal("1", EventCurrencyCounterManager.sInstance.GetComponent<TextMesh>().text);
			Assert.True(mole == null);
		} finally {
			EventController.FUNASSYI_PEAR_EVENT = saved;
		}
	}

	[Fact]
	public void FriendsIslandVisitedAndBackHome()
	{
		NewMap();
		NewShop(0);
		GameObject game = new GameObject("Game");
		GameObject fishing = Child(Child(game, "FishingPointLocater"), "FishingPoint");
		Child(fishing, "FISHBAITFACTORY");
		Child(fishing.transform.parent.gameObject, "BrokenFishingPoint").AddComponent<ExtendBuildingObject>();
		GameObject cave = Child(Child(game, "ExplorerLocater"), "ExplorerCave");
		Child(cave, "SCOOPFACTORY");
		Add<FishingController>("FishingController", f => {
			f.enabled = false;
			f.fishBaitParam = Resources.Load<FishingBaitParam>("FishingBaitParam.param");
		});
		Add<ExplorerController>("ExplorerController", e => {
			e.m_BrokenExplorerCave = Child(cave, "BrokenExplorerCave").AddComponent<ExtendBuildingObject>();
			e.m_ExplorerManager = Child(cave, "EXPLORERCAVE").AddComponent<ExplorerManager>();
			e.m_ExplorerManager.m_DeliverableItems = new List<ItemList>();
		});
		EventController.GetInstance();
		// It lives across the scenes.
		Add<FriendIslandController>("FriendIslandController", f => f.gameObject.AddComponent<DontDestroy>());
		PlayerController.sInstance.m_Money = 100;
		string loaded = null;
		UnityEngine.Engine.SceneLoader = scene => loaded = scene;
		try {
			FriendListDetailModel detail = new FriendListDetailModel();
			detail.name = "Mike";
			FriendIslandController.MoveIsland("2", detail);
			Assert.Equal("Mike", FriendIslandController.GetFriendIslandName());
			UnityEngine.Engine.RunFrames(2);
			// My island is saved, the switch scene loads the friend's island.
			Assert.Equal("SwitchFriendIsland", loaded);
			FriendIslandController.OnStartLoadIsland();
			Assert.True(FriendIslandController.In());
			Assert.Equal(2, FriendIslandController.GetFriendUserId());

			// Coins got while visiting go to my island.
			Assert.True(PlayerController.AddMoney(50));
			Assert.Equal(150, PlayerController.GetMoney());
			Assert.False(PlayerController.AddMoney(-1000));

			FriendIslandController.BackToHome();
			FriendIslandController.OnStartLoadIsland();
			Assert.False(FriendIslandController.In());
			Assert.Null(FriendIslandController.MoveIslandUserId);
		} finally {
			UnityEngine.Engine.SceneLoader = null;
			FriendIslandController.CancelMoveIsland();
		}
	}
}
