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

/// <summary>
/// xUnit runs the tests of one collection one after another. The engine, the singletons, the
/// statics and the environment variables here are shared by the whole process.
/// </summary>
[Collection("Engine")]
public class WorldTests : IDisposable
{
	GameController m_Game;
	UIController m_UI;
	GameObject m_Prefabs;

	static string SrcDir([CallerFilePath] string path = "")
	{
		// The src folder sits two levels above this file's folder.
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "..", "src"));
	}

	public WorldTests()
	{
		// Resources.Load reads the game's .param files from src/Resources.
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(SrcDir(), "Resources"));
		// The folder is named by process id, so another test process does not share its save
		// files. Tests within this process do share it.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "world-tests-" + Environment.ProcessId));
		// Reset comes before anything is added, so no object of an earlier test is left in the
		// scene.
		UnityEngine.Engine.Reset();
		UnityEngine.Engine.FrameTime = 0.1f;
		// The game's debug clock: GameController.m_DeltaTime moves GetNowTime() on.
		Property.debugMenu = true;
		// Each test starts with an empty record on the shared FlowerBedController instance.
		FlowerBedController.I.NEW_Recoard = new Dictionary<string, FlowerBedModel.FlowerRecord>();
		ItemListParam items = Resources.Load<ItemListParam>("ItemListParam.param");
		LevelController levels = Resources.Load<LevelController>("LevelController.param");
		// The boot (Start/Update of the game and the UI) is not run: the managers are driven by their own Update.
		m_Game = Add<GameController>("GameController", g => {
			// Disabled, its Start and Update never run. The debug clock works through m_DeltaTime
			// alone.
			g.enabled = false;
			g.m_ItemList = items;
			g.m_ItemPriceListParam = Resources.Load<ItemPriceList>("ItemPriceList.param");
			g.m_LevelController = levels;
			g.m_OrderList = Resources.Load<OrderList>("OrderList.param");
			// The island's boxes that hold the placed objects (fields, beds, coops, facilities, ...).
			foreach (FieldInfo box in typeof(GameController).GetFields()) {
				if (box.FieldType == typeof(GameObject) && box.Name.EndsWith("Box")) {
					// Substring(2) drops the "m_", so m_FlowerBedBox gets an object named
					// "FlowerBedBox". Only public GameObject fields ending in "Box" are filled.
					box.SetValue(g, new GameObject(box.Name.Substring(2)));
				}
			}
			g.m_MainCamera = new GameObject("MainCamera").AddComponent<Camera>();
			// Empty arrays rather than null, as a loaded scene gives them.
			g.itemAtlasList = new exAtlas[0];
			g.itemSimpleColorMaterialList = new Material[0];
		});
		Add<PlayerController>("PlayerController", p => {
			p.m_ItemList = items;
			p.m_LvController = levels;
			p.m_Level = p.m_DummyLevel = 1;
			// One count per facility, all zero.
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
			// DialogScene finds Ruby and Money by name. Without them FindChild returns null and
			// .gameObject throws.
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
		// The static would otherwise still point at this test's object in the next test.
		BackGroundAnimation.sInstance = null;
		Property.debugMenu = false;
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
		UnityEngine.Engine.Reset();
	}

	// The game server stand-in answers the requests.
	static void StartServer()
	{
		GameServer.Start();
		// The host is switched before HTTP starts, so its requests go to the server started above.
		Singleton<HTTP>.I.HttpHostType = HTTP_HOST.LOCALHOST;
		Singleton<HTTP>.I.Start();
	}

	// Runs frames until the answer has come back.
	static void RunUntil(Func<bool> done)
	{
		// This waits up to 500 frames with a 5 ms sleep each, at least 2.5 s of wall time. The
		// sleep gives the server's answer time to arrive.
		for (int i = 0; i < 500 && !done(); i++) {
			UnityEngine.Engine.RunFrames(1);
			System.Threading.Thread.Sleep(5);
		}
		// If the answer never came, the test fails here instead of asserting on stale state.
		Assert.True(done());
	}

	// A scene object: its inspector fields are set before it wakes up.
	static T Add<T>(string name, Action<T> setup) where T : MonoBehaviour
	{
		GameObject go = new GameObject(name);
		// The object stays inactive while the component is added, so Awake is held back until
		// SetActive(true), after setup has filled the inspector fields. Waking first would let
		// Awake read nulls.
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
		// The walk stops at MonoBehaviour, so c must derive from it. For any other object t
		// reaches null and GetFields throws.
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				// This is Unity's rule. Public fields are serialized unless marked
				// [NonSerialized], and private ones only with [SerializeField].
				bool serialized = f.IsPublic ? !f.IsNotSerialized : f.IsDefined(typeof(SerializeField), false);
				// Fields already holding a value, such as those set by an initializer, are left as
				// they are.
				if (!serialized || f.GetValue(c) != null) {
					continue;
				}
				// Only arrays and List<> get an empty value. Serialized fields of any other type
				// stay null.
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
		// The search climbs the base types because GetField with NonPublic does not return a base
		// class's private fields.
		for (Type t = target.GetType(); f == null && t != null; t = t.BaseType) {
			f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		}
		// A misspelled field name leaves f null and throws here, so the test fails rather than
		// running unwired.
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
		// An enum's ToString is its name, so the path is, for example,
		// FLORISTSEEDSPRINGNORMAL/Counter/Count, which matches CounterText.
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
		// The holder is made once per test instance and kept inactive. Children of an inactive
		// object never wake, while their copies made elsewhere do.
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
		// The dialog starts closed and inactive, so it wakes only when opened. AddDialog relies on
		// m_DialogList, which the constructor wires.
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
		// Ruby and Money are the children added in the constructor.
		m_UI.m_RubyIcon = Child(m_UI.transform.FindChild("Ruby").gameObject, "RubyIcon");
		m_UI.m_CoinIcon = Child(m_UI.transform.FindChild("Money").gameObject, "CoinIcon");
		m_UI.m_FbButton = Child(m_UI.gameObject, "FbButton");
		m_UI.m_EventCurrencyIcon = Child(m_UI.gameObject, "EventCurrencyIcon").AddComponent<exSprite>();
		// Both names are in the atlas, so the icon can take either sprite.
		m_UI.m_EventCurrencyIcon.atlas = Atlas("flower_event_ui_picon", "tansaku_event_ui_picon");
	}

	static exAtlas Atlas(params string[] names)
	{
		exAtlas atlas = new exAtlas();
		foreach (string name in names) {
			// The guid is the name itself, so a lookup by either one finds the element.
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
		// One second is 10,000,000 ticks, so PassSeconds(31) moves the clock by 310,000,000 ticks.
		m_Game.m_DeltaTime += (long)(seconds * TimeSpan.TicksPerSecond);
		// Three frames let the managers' Update see the new time.
		UnityEngine.Engine.RunFrames(3);
	}

	static ItemListParam.InnerClass Row(ItemList item)
	{
		// The param rows are indexed by the ItemList value, so the row order must follow the enum.
		return GameController.sInstance.m_ItemList.Param[(int)item];
	}

	// A free cat, for the work a field or a bed calls for.
	static void NewCat()
	{
		GameObject cat = Child(GameObject.Find("FreeBox"), "Cat");
		cat.AddComponent<exSprite>();
		cat.AddComponent<Character>();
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
		// The woken cat is taken out of the waiting line and put at the counter as the selected
		// visitor. Remove is harmless if it is not there.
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
		// There are four order slots, each with a check mark and an add counter holding a Count
		// text.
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
		// At the unlock level the bed can be planted.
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
		// The two steps add up to at least WaitTime + 1. With an integer WaitTime of 61, half is
		// 30 + 1 = 31, so the total is 62.
		float half = Row(ItemList.FLORISTSEEDSPRINGNORMAL).WaitTime / 2 + 1;
		PassSeconds(half);
		PassSeconds(half);
		Assert.Equal(FlowerBedManager.GrowState.FINISH, bed.m_GrowState);
		return bed;
	}

	[Fact]
	public void FlowerPointEventCountsTheFlowersPicked()
	{
		// The static event is put back in finally, so a failing assert does not carry it into
		// other tests.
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
		// This is the user made by CreateUserData just above, the newest one.
		return GameServer.Users.Last();
	}

	// An event's dialog, opened by the UI's check of its queue once a second, and closed.
	void EventDialogOpensAndCloses(DialogBase dialog)
	{
		dialog.animation.AddClip(new AnimationClip { length = 0.3f }, "OpenDialog");
		dialog.animation.AddClip(new AnimationClip { length = 0.3f }, "CloseDialog");
		m_UI.enabled = true;
		// At 0.1 per frame, 15 frames span 1.5. That passes the once-a-second queue check plus the
		// 0.3 opening clip.
		UnityEngine.Engine.RunFrames(15);
		Assert.Equal(PanelState.OPENED, dialog.GetState());
		dialog.ButtonReleased(Child(dialog.gameObject, "CloseButton").AddComponent<ButtonManager>());
		// At 0.1 per frame, 10 frames span 1.0, longer than the 0.3 closing clip.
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
		// The server pays a present for this key only while the target is registered. It is
		// removed in finally.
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
			// The wait covers both the saved count and the present icon the UI shows once the box
			// has the present.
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
			// The mole gets frames to come out of its hole before it is tapped.
			UnityEngine.Engine.RunFrames(10);
			mole.TouchAnimal();
			Assert.Equal(0, PlayerController.GetItemCount(ItemList.PEARFUNASSYI));

			// Back into its hole, it leaves its pear: counted at once, shown on the counter when it gets there.
			UnityEngine.Engine.RunFrames(30);
			Assert.Equal(1, PlayerController.GetItemCount(ItemList.PEARFUNASSYI));
			Assert.Equal(1, PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL));
			UnityEngine.Engine.RunFrames(60);
			Assert.Equal("1", EventCurrencyCounterManager.sInstance.GetComponent<TextMesh>().text);
			// Unity's overloaded == reports a destroyed object as null while the C# reference
			// still exists. Assert.Null would not see it as gone.
			Assert.True(mole == null);
		} finally {
			EventController.FUNASSYI_PEAR_EVENT = saved;
		}
	}
}
