// The core part: a cat's walk and sleep on the engine's frames; from the start, the debug menu, a tapped cat, pinch zoom, music, sounds and
// achievements; GameController saves on pause.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using ex2D;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the "Engine" collection never run at the same time, because they share the engine's
/// static state, the console and environment variables.
/// </summary>
[Collection("Engine")]
public class CoreTests : IDisposable
{
	/// <summary>
	/// Everything the game writes to the console during a test lands here. Dispose fails the test
	/// if it holds "Exception".
	/// </summary>
	readonly StringWriter m_Log = new StringWriter();
	/// <summary>
	/// The console's writer before the test, put back in Dispose.
	/// </summary>
	readonly TextWriter m_Out = Console.Out;
	readonly MapController m_Map;

	public CoreTests()
	{
		Console.SetOut(m_Log);
		UnityEngine.Engine.Reset();
		// A tenth of a second of game time for each frame, so forty frames are four seconds.
		UnityEngine.Engine.FrameTime = 0.1f;
		// The island of the scene, its land opened.
		GameObject map = new GameObject("MapController");
		// Kept inactive while the component is added, so the component wakes only after m_GameObj
		// is set.
		map.SetActive(false);
		m_Map = map.AddComponent<MapController>();
		m_Map.m_GameObj = map;
		map.SetActive(true);
		foreach (MapGridController grid in MapController.m_MapGrid) grid.m_IsExtended = true;
	}

	// No exception in the game's code while the frames ran.
	public void Dispose()
	{
		// Dispose undoes the static state a test may leave (server, engine, resources path, load
		// flag) before the next test in the collection runs.
		GameServer.Stop();
		UnityEngine.Engine.Reset();
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
		// GameControllerSavesOnPause sets this flag to true.
		SaveDataManager.LoadFinishFlag = false;
		Console.SetOut(m_Out);
		Assert.DoesNotContain("Exception", m_Log.ToString());
	}

	/// <summary>
	/// The caller's source path is filled in at compile time. For tests/Core/CoreTests.cs this
	/// gives the src folder two levels up.
	/// </summary>
	static string SrcDir([CallerFilePath] string path = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "..", "src"));
	}

	// A serialized field, set as the scene file would.
	static void Set(object target, string field, object value)
	{
		// Finds public or non-public fields. If no field has this name, GetField returns null and
		// SetValue throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	/// <summary>
	/// Created inactive, so components added to it wake only when a caller activates it.
	/// </summary>
	static GameObject Inactive(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	// The main scene's GameController (item table from Resources) and the UI that a touch closes.
	static void MainScene()
	{
		// Resources.Load below reads from this folder. Dispose clears the variable.
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(SrcDir(), "Resources"));
		GameController.sInstance = Inactive("GameController").AddComponent<GameController>();
		GameController.sInstance.m_ItemList = Resources.Load<ItemListParam>("ItemListParam.param");
		GameObject ui = new GameObject("UI");
		UIController.sInstance = Inactive("UIController").AddComponent<UIController>();
		// Each popup object goes into the UIController field of the same name, parented under
		// "UI".
		foreach (string popup in new[] { "m_FacilityPopUp", "m_HarvestPopUp", "m_AnimalPopUp", "m_TreePopUp", "m_AXPopUp", "m_PickaxPopUp", "m_FlowerBedPopUp", "m_ExplorerPopUp" })
			Set(UIController.sInstance, popup, Inactive(popup, ui));
		UIController.sInstance.m_NetworkConnectPanel = Inactive("NetworkConnectPanel", ui);
		UIController.sInstance.m_GrowMeter = Inactive("GrowMeter", ui).AddComponent<GrowMeter>();
		// m_FacilityPopUp is the object that Set stored just above.
		ProcessingFacilityUI2 facility = UIController.sInstance.m_FacilityPopUp.AddComponent<ProcessingFacilityUI2>();
		facility.m_ReserveAnimation = facility.gameObject.AddComponent<FacilityReserveAnimation>();
		facility.m_Infos = new List<ProcessingFacilityUI2.Informations>();
		for (int i = 0; i < 4; i++)
			facility.m_Infos.Add(new ProcessingFacilityUI2.Informations { m_GoodsInfromation = new GameObject("GoodsInformation") });
		ShutterParentManager.sInstance = Inactive("Shutter", ui).AddComponent<ShutterParentManager>();
		ShutterParentManager.sInstance.m_ItemInformation = Inactive("ItemInformation").transform;
		ShutterParentManager.sInstance.m_SortFrames = new Transform[0];
		Inactive("UIFishingResult", ui).AddComponent<FishingResultUI>().gameObject.AddComponent<Animation>();
		Inactive("FishingRodPopUp", ui).AddComponent<FishingRodDialog>();
	}

	// Runs the player loop until the server's answer has been handled.
	static void RunUntil(Func<bool> done)
	{
		// At most 300 frames with a 5 ms sleep after each, so at least 1.5 s of wall time for the
		// server's thread. The assertion fails if done is still false.
		for (int i = 0; i < 300 && !done(); i++)
		{
			UnityEngine.Engine.RunFrames(1);
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	static Camera NewCamera(string name, Vector3 lookAt)
	{
		Camera camera = new GameObject(name).AddComponent<Camera>();
		camera.orthographic = true;
		camera.transform.position = new Vector3(lookAt.x, lookAt.y, -100f);
		return camera;
	}

	// A cat as the cat prefab has it: sprite, clips, CharacterAnimeManager and Character, on the grid given.
	static Character NewCat(CatParam param, int mapId)
	{
		GameObject go = new GameObject("cat");
		go.tag = "Chara";
		// Stays inactive until its clips, param and place are set.
		go.SetActive(false);
		exSpriteAnimation anime = go.AddComponent<exSpriteAnimation>();
		// One clip per animation name, each a single 0.2 s frame, which lasts two frames at 0.1 s.
		foreach (string name in new[] { "walk", "backwalk", "eyewalk", "waitflont", "waitback", "sleepBegin", "sleeping", "sleepEnd", "glad" })
		{
			exSpriteAnimClip clip = new exSpriteAnimClip { name = name };
			clip.frameInfos.Add(new exFrameInfo { length = 0.2f });
			anime.animations.Add(clip);
		}
		go.AddComponent<CharacterAnimeManager>();
		// No Character is added here; it comes with CharacterAnimeManager, and the next line fails
		// without it.
		Character cat = go.GetComponent<Character>();
		cat.Param = param;
		// The largest int, so this interval cannot run out within a test.
		cat.UseDecopartsInterval = int.MaxValue;
		cat.SetPositionByMapID(mapId);
		go.AddComponent<BoxCollider>();
		go.SetActive(true);
		return cat;
	}

	[Fact]
	public void CatWalksFallsAsleepAndWakesToWalkAgain()
	{
		// The sleep is fixed at 0.5 s, which is five frames. Forty frames give 4 s, enough for two
		// rounds of walking and sleeping.
		Character cat = NewCat(new CatParam { SleepInWalking = 100, MinSleepTime = 0.5f, MaxSleepTime = 0.5f }, 855);
		List<CharacterState> seen = new List<CharacterState>();
		for (int frame = 0; frame < 40; frame++)
		{
			UnityEngine.Engine.RunFrames(1);
			// Only changes of state are recorded, so the list reads as the order of states.
			if (seen.Count == 0 || seen[seen.Count - 1] != cat.State) seen.Add(cat.State);
		}
		// GetRange throws when fewer than four changes were seen.
		Assert.Equal(new[] { CharacterState.Walk, CharacterState.Sleep, CharacterState.Walk, CharacterState.Sleep }, seen.GetRange(0, 4));
	}

	// The debug menu of a development build, opened before each press (a press closes it): coins, rubies from the server, items, a cat
	// more, the free cats that jump to the middle of the screen, one of which reacts to a tap, and a level up; a closed menu has no buttons
	// to press.
	[Fact]
	public void DebugMenuOfADevelopmentBuildAndATappedCat()
	{
		using (GameRun run = GameRun.Saved().DevelopmentBuild())
		{
			// The player taps a cat where the start says that it came down (the game waits for the taps).
			string cat = null;
			// The first "press Money/10000" comes before any DebugMenu press, with no menu open,
			// so it finds no control.
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "press Money/10000", "press DebugMenu", "press Money/10000", "press DebugMenu",
				"press Ruby/1000", "press DebugMenu", "press Item/PICK&AX 999", "press DebugMenu", "press Cat Add/+1", "wait 3", "press DebugMenu",
				"press Cat Jump To Center/xAllFreeCat", "wait 4" }).ToArray(), line => {
					System.Text.RegularExpressions.Match down = System.Text.RegularExpressions.Regex.Match(line, "^\\[start\\] cat .*: comes down, at (-?\\d+) (-?\\d+)$");
					// Only the first cat that comes down is kept. The tap goes 20 past its
					// reported point on each axis.
					if (cat == null && down.Success) cat = (int.Parse(down.Groups[1].Value) + 20) + " " + (int.Parse(down.Groups[2].Value) + 20);
					// A cat that tumbles as it lands takes no tap until it stands: the taps go on for three seconds.
					return line == "> wait 0" && cat != null ? new[] { "tap " + cat, "wait 0.5", "tap " + cat, "wait 1", "tap " + cat, "wait 1", "tap " + cat, "wait 1", "press DebugMenu",
						"press Level/+3", "wait 1" } : null;
				});
			Assert.Contains("[start] no control Money/10000 on the screen", log);
			// 500 + 10000 = 10500. The level line below is 1 + 3.
			Assert.Contains("[start] money: 500 -> 10500", log);
			Assert.Contains("[start] level: 1 -> 4", log);
			Assert.Contains("[start] ruby: 0 -> 1000", log);
			Assert.Contains("[start] PICKAX: 0 -> 999", log);
			Assert.Equal(4, (int)run.SaveData()["user"]["all_cat"]);
			// A cat that came down in the middle (its grid square at the camera's centre) is under the taps and shows its mood.
			Assert.NotNull(cat);
			// The log from the first tap on the cat to the next DebugMenu press. Substring throws
			// if either line is missing.
			string tapped = log.Substring(log.IndexOf("> tap " + cat));
			tapped = tapped.Substring(0, tapped.IndexOf("> press DebugMenu"));
			Assert.Contains("[start] the point is on Game/CatController/", tapped);
			Assert.Matches(": (Glad|Angry|Surprise), at ", tapped);
		}
	}

	// Once the SearchSeed line is done, a butterfly comes over a flower bed placed on the island (at 10 seeds or fewer, each second from
	// 10 s into a launch); tapped where the start says it is, it gives a point of experience and flower seeds.
	[Fact]
	public void AButterflyComesOverAPlacedFlowerBedAndGivesSeedsWhenTapped()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 25;
			TutorialLinesTests.Place(save, 220, ItemList.FLOWERBED);
		}))
		{
			// The launch's title, then two seconds at a time until the butterfly comes; it is tapped until it gives its experience (the island
			// takes no tap in the launch's first seconds, and the butterfly may come before).
			string at = null;
			int waits = 0;
			string log = run.Play(new[] { "wait 4", "tap 480 120", "wait 2" }, line => {
				System.Text.RegularExpressions.Match told = System.Text.RegularExpressions.Regex.Match(line, @"^\[start\] the butterfly is at (\d+ \d+)$");
				if (told.Success) at = told.Groups[1].Value;
				if (line.StartsWith("[start] experience: ")) return new[] { "wait 3" };
				if (line != "> wait 0") return null;
				// Each round waits 2 s or taps. After 20 rounds no more lines are given, so the
				// butterfly has about 40 s to appear.
				return ++waits > 20 ? new string[0] : at == null ? new[] { "wait 2", "wait 0" } : new[] { "tap " + at, "wait 1", "wait 0" };
			});
			Assert.Contains("[start] the point is on Game/AnimalController/ButterflyBox/Butterfly(Clone)", log);
			Assert.Contains("[start] experience: 0 -> 1", log);
			Assert.Matches(@"\[start\] FLORISTSEED\w+: 0 -> [1-9]", log);
		}
	}

	// Two fingers apart zoom in, together zoom out; the camera goes back within its bounds (sizes 5 to 14) once the fingers are lifted.
	[Fact]
	public void PinchZoomsWithinTheCamerasBounds()
	{
		using (GameRun run = GameRun.Saved())
		{
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "pinch 480 320 100 300", "pinch 480 320 100 400", "pinch 480 320 100 400", "wait 2",
				"pinch 480 320 100 100", "pinch 480 320 400 20", "pinch 480 320 400 20", "pinch 480 320 400 20", "wait 2", "pinch 480 320 100 100" }).ToArray());
			// 21 is the length of "[start] camera size: ". The invariant culture reads the decimal
			// point whatever the machine's culture.
			float[] sizes = log.Split('\n').Where(l => l.StartsWith("[start] camera size: "))
				.Select(l => float.Parse(l.Substring(21), System.Globalization.CultureInfo.InvariantCulture)).ToArray();
			// One size per pinch, eight pinches in all. Sizes 0 to 2 spread the fingers; size 3,
			// after two seconds, is back at the lower bound 5. Sizes 4 to 6 bring the fingers
			// together, with 6 past 14; size 7 is back at 14.
			Assert.Equal(8, sizes.Length);
			Assert.InRange(sizes[0], 4f, 7.9f);
			Assert.InRange(sizes[3], 4.99f, 5.01f);
			Assert.True(sizes[5] > sizes[4] && sizes[6] > 14f);
			Assert.InRange(sizes[7], 13.99f, 14.01f);
		}
	}

	// The game's music of the island and a tap's sound reach a sound object; the harvest counts toward the achievements of the list,
	// the first harvest (two crops) reaches FARM, which stays unsent: nobody is signed in to Google Play. Without a development build
	// there is no debug menu.
	[Fact]
	public void MusicSoundsAndAchievementsOfAHarvest()
	{
		// The wheat of the field under the tap (map 102) is ripe: its planted time lies in the past.
		using (GameRun run = GameRun.Saved(save => save["field"]["time"][2] = "1"))
		{
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "tap 360 120", "wait 1", "press DebugMenu" }).ToArray());
			Assert.Contains("[sound] BGM(Clone) plays BGM_Game_DL", log);
			// Only the log from the tap on counts for the harvest and its sound.
			string harvest = log.Substring(log.IndexOf("> tap 360 120"));
			Assert.Contains("[start] WHEAT: 0 -> 2", harvest);
			Assert.Matches(@"\[sound\] SE\(Clone\) plays SE\d+", harvest);
			Assert.Contains("[start] no control DebugMenu on the screen", log);
			var records = run.SaveData()["achievement"]["records"];
			// Two wheat harvested, so FARM and WHEAT both count 2 while "u" stays false.
			Assert.Equal(2, (int)records["FARM"]["c"]);
			Assert.Equal(2, (int)records["WHEAT"]["c"]);
			Assert.False((bool)records["FARM"]["u"]);
			Assert.Empty(run.Server()[0]["Achievements"].AsArray());
		}
	}

	[Fact]
	public void GameControllerSavesOnPause()
	{
		MainScene();
		GameServer.Start();
		// The game's HTTP goes to the local server started above.
		Singleton<HTTP>.I.HttpHostType = HTTP_HOST.LOCALHOST;
		Singleton<HTTP>.I.Start();
		WebRequest web = new GameObject("WebRequest").AddComponent<WebRequest>();
		web.CreateUserData();
		// The user is created on the server's thread, so frames run until the answer is handled.
		RunUntil(() => web.m_CreateFlag);
		// The user just created is the last in the list.
		ServerUser user = GameServer.Users[GameServer.Users.Count - 1];

		// The rest of the main scene that the save reads, loaded; no frame runs before the pause.
		GameController.sInstance.m_ItemPriceListParam = Resources.Load<ItemPriceList>("ItemPriceList.param");
		foreach (string box in new[] { "m_FieldBox", "m_FlowerBedBox", "m_ChickenCoopBox", "m_ApiaryBox", "m_CowPastureBox", "m_PigPenBox", "m_FacilityBox", "m_ValuableTreeBox", "m_StarRockBox" })
			Set(GameController.sInstance, box, new GameObject(box));
		PlayerController player = Inactive("PlayerController").AddComponent<PlayerController>();
		player.m_ItemList = GameController.sInstance.m_ItemList;
		player.m_AcceptedPresentIds = new List<int>();
		// One LevelController object serves both the player and the GameController.
		player.m_LvController = GameController.sInstance.m_LevelController = Resources.Load<LevelController>("LevelController.param");
		player.gameObject.SetActive(true);
		PlayerController.SetFacilityCount(new int[0]);
		m_Map.m_KanbanList = new ExtendFieldManager[0];
		m_Map.m_BrokenBridge = Inactive("BrokenBridge").AddComponent<ExtendFieldManager>();
		m_Map.m_BrokenStaircase = Inactive("BrokenStaircase").AddComponent<ExtendFieldManager>();
		new GameObject("ShopLevel").AddComponent<ShopLevelController>();
		ShopLineManager line = Inactive("ShopLine").AddComponent<ShopLineManager>();
		line.m_VisitCats = new List<GameObject>();
		line.gameObject.SetActive(true);
		FishingController.sInstance = Inactive("Fishing").AddComponent<FishingController>();
		FishingController.sInstance.m_BrokenFishingPoint = Inactive("BrokenFishingPoint").AddComponent<ExtendBuildingObject>();
		ExplorerController explorer = new GameObject("Explorer").AddComponent<ExplorerController>();
		explorer.m_BrokenExplorerCave = Inactive("BrokenExplorerCave").AddComponent<ExtendBuildingObject>();
		explorer.m_ExplorerManager = Inactive("ExplorerManager").AddComponent<ExplorerManager>();
		explorer.m_ExplorerManager.m_DeliverableItems = new List<ItemList>();
		GameObject island = new GameObject("Game");
		// Each path becomes a chain of objects under "Game", each name a child of the one before.
		foreach (string path in new[] { "FishingPointLocater/FishingPoint/FISHBAITFACTORY", "ExplorerLocater/ExplorerCave/SCOOPFACTORY" })
		{
			Transform parent = island.transform;
			foreach (string name in path.Split('/'))
			{
				Transform child = new GameObject(name).transform;
				child.parent = parent;
				parent = child;
			}
		}
		EventController.GetInstance();
		// The GameController is activated only after everything it reads is in place.
		GameController.sInstance.gameObject.SetActive(true);
		PlayerController.AddMoney(1234);
		// Dispose sets this back to false for the next test.
		SaveDataManager.LoadFinishFlag = true;

		// The save is read straight after the pause, with no frame in between.
		UnityEngine.Engine.Pause(true);
		string saved = PlayerPrefs.GetString(SaveDataManager.SAVE_DATA_KEY);
		Assert.Contains("\"money\":1234", saved);
		// The backup reaches the server stand-in while the game is in the background.
		for (int i = 0; i < 300 && user.SaveData == null; i++) Thread.Sleep(10);
		// The server must hold the very same string as the local save.
		Assert.Equal(saved, user.SaveData);
	}
}
