// The decoration part, played from the start: the island deco shop, a decoration bought in the SHOP and placed, turned, moved and
// tapped for a cat, and cats going to the island's parts; and every decoration part class taking a called cat on the start's scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DecoTests
{
	// The log from a line on.
	static string From(string log, string line)
	{
		// Ordinal, so the search does not depend on culture. A missing line makes Substring throw
		// and fails the test.
		return log.Substring(log.IndexOf(line, StringComparison.Ordinal));
	}

	// The islands' map's fireworks icon opens the island deco shop: a deco (Button0..5) previewed, then bought (ButtonOK).
	static string[] IslandDeco(string item)
	{
		return new[] { "tap 100 560", "wait 2", "tap " + item, "wait 1", "tap 360 120", "wait 2" };
	}

	// Two decos bought for coins (5, then 800), which the server keeps as the island's; the third (500) costs more than the 195 coins
	// left: the shortage caution, and nothing is paid or sent.
	[Fact]
	public void IslandDecoShopSellsDecosForCoinsAndRefusesOneTooDear()
	{
		using (GameRun run = GameRun.Saved(save => save["user"]["money"] = 1000)) {
			// Three purchases in a row: 1000 − 5 = 995, then 995 − 800 = 195. The third needs 500,
			// which is 305 more than is left.
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "tap 280 570", "wait 4" })
				.Concat(IslandDeco("480 380")).Concat(IslandDeco("730 380")).Concat(IslandDeco("230 380")).ToArray());
			Assert.Contains("[start] window in front: DialogPreviewIslandDeco (大玉花火", log);
			Assert.Contains("[start] money: 1000 -> 995", log);
			Assert.Contains("[start] money: 995 -> 195", log);
			Assert.Contains("[start] window in front: DialogCaution (305 | コインが305枚足りません", From(log, "> tap 230 380"));
			Assert.DoesNotContain("money: 195 ->", log);
			JsonNode user = run.Server()[0];
			Assert.Equal(2, (int)user["DecoType"]);
			// The bought deco lasts more than 100 minutes from now.
			Assert.True(DateTime.Parse((string)user["DecoEnd"]) > DateTime.Now.AddMinutes(100));
		}
	}

	// At level 10 the SHOP's decoration tab brings the decorations' shelves; a red bench bought there can't stand where it first comes
	// ("ここに置こう"); dragged to an open spot, turned and decided, it is paid (the next one offered is cancelled), and cats sit on it.
	// A tap on it calls a free cat, if one is left; a held press lifts it and it is put elsewhere, paid once, kept turned. A cat that
	// walks over the bench takes the held press: it is pressed again.
	[Fact]
	public void DecorationBoughtInTheShopIsPlacedTurnedAndMovedWithAHeldPress()
	{
		using (GameRun run = GameRun.Saved(save => { save["user"]["lv"] = 10; save["user"]["money"] = 1000; })) {
			// hold[0] is the held press on the bench. The rest are sent only after the lift is
			// confirmed.
			string[] hold = { "hold 400 280 1.5 480 380", "wait 1", "tap 330 320", "wait 2" };
			string last = null;
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "tap 880 570", "wait 3", "tap 260 610", "wait 2" })
				.Concat(Enumerable.Repeat("drag 480 100 480 450", 16)).Concat(new[] { "wait 1", "tap 360 470", "wait 1", "tap 630 115", "wait 2",
				"tap 420 230", "wait 1", "drag 520 280 600 380", "wait 1", "tap 700 270", "wait 1", "tap 500 270", "wait 2", "tap 480 270", "wait 1",
				"tap 400 280", "wait 20", hold[0] }).ToArray(), line => {
					// held is true only for the first line logged after the hold was echoed; that
					// line tells what took the press.
					bool held = last == "> " + hold[0];
					last = line;
					// If it is not the bench, a cat took the press, so five seconds pass and the
					// press is tried again.
					return !held ? null : line.EndsWith("/REDBENCH") ? hold.Skip(1).ToArray() : new[] { "wait 5" }.Concat(hold).ToArray();
				});
			Assert.Contains("the point is on UI/DialogSHOP/Shelves/ScrollObj/DecoPartShelfBase(Clone)/REDBENCH", log);
			Assert.Contains("[start] the island says: ここに置こう", From(log, "> tap 420 230"));
			// Only one money line in all: the bench is paid 300 once, and the move costs nothing.
			Assert.Equal(new[] { "[start] money: 1000 -> 700" }, log.Split('\n').Where(l => l.Contains("money:")).Select(l => l.Trim()));
			Assert.Contains(": Decoparts_Bench", From(log, "> tap 500 270"));
			string tapped = From(log, "> tap 400 280");
			Assert.Contains("the point is on GameController/ConnectDecoPart/REDBENCH", tapped);
			Assert.Contains("the point is on GameController/ConnectDecoPart/REDBENCH", log.Substring(log.LastIndexOf("> hold")));
			JsonObject save = run.SaveData();
			JsonArray grid = save["map"]["grid2"]["mapIdAndExtended"].AsArray(), types = save["map"]["grid2"]["type"].AsArray();
			// Exactly one red bench is on the grid, at 251 where it was moved.
			Assert.Equal(new[] { 251 }, Enumerable.Range(0, grid.Count).Where(i => (int)types[i] == (int)ItemList.REDBENCH).Select(i => (int)grid[i]));
			Assert.Contains(251, save["obj"]["object_turn"].AsArray().Select(n => (int)n));
		}
	}

	// A decoration the player has in the box (a bamboo fence): the SHOP's clerk offers to place it in words (GameString), not keys;
	// its place button puts it on the island with the move-assist buttons and the box is empty.
	[Fact]
	public void ClerkOffersTheBoxsDecorationInWordsAndPlacesIt()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 10;
			save["akindoshop"]["box_item_list3"] = new JsonObject { ["BAMBOOFENCE"] = 1 };
		})) {
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "tap 880 570", "wait 3", "tap 260 610", "wait 2", "tap 120 470", "wait 1",
				"tap 630 115", "wait 2", "drag 520 280 600 380", "wait 1", "tap 500 270", "wait 3" }).ToArray());
			Assert.Contains(" | 持っているのを島に置く？ | 20 | 竹の柵 | 置く | やめる | ", From(log, "> tap 120 470"));
			JsonObject save = run.SaveData();
			Assert.Empty(save["akindoshop"]["box_item_list3"].AsObject());
			Assert.Contains((int)ItemList.BAMBOOFENCE, save["map"]["grid2"]["type"].AsArray().Select(n => (int)n));
		}
	}

	// A Funassyi part (level 30: the window opens on the Funassyi shelves) bought with one pear of its 30: the event currency's caution
	// shows the pears missing, and nothing is spent or placed.
	[Fact]
	public void FunassyiPartBoughtWithTooFewPearsCautions()
	{
		// itemcount is indexed by the item's number. One pear of 30 leaves 29 missing.
		using (GameRun run = GameRun.Saved(save => { save["user"]["lv"] = 30; save["user"]["itemcount"][(int)ItemList.PEARFUNASSYI] = 1; })) {
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "tap 880 570", "wait 3", "tap 100 420", "wait 1", "tap 630 115", "wait 1" }).ToArray());
			string caution = From(log, "> tap 630 115");
			Assert.Contains("[start] window in front: DialogCaution (29 | あと29個足りません | 梨を集めよう)", caution);
			Assert.Contains("[start] the caution shows the item PEARFUNASSYI", caution);
			Assert.DoesNotContain("Exception", caution);
			JsonObject save = run.SaveData();
			Assert.Equal(1, (int)save["user"]["itemcount"][(int)ItemList.PEARFUNASSYI]);
			Assert.DoesNotContain((int)ItemList.FUNASSYICOOL, save["map"]["grid2"]["type"].AsArray().Select(n => (int)n));
		}
	}

	// A key the code keeps in a field before it looks it up (UseRubyDialog's m_DescriptionKeyString): a bread factory (map 221) with its
	// three reservations filled by the CookButton, its add-slot button asks for the rubies in words.
	[Fact]
	public void FullFacilitysAddSlotAsksInWords()
	{
		using (GameRun run = GameRun.Saved(save => {
			TutorialLinesTests.Place(save, 221, ItemList.BREADFACTORY);
			save["facility"]["time"].AsArray().Add("17,0,False,0");
			// Nine wheat, three per reservation, so the third reservation takes the count from 3
			// to 0.
			save["user"]["itemcount"][(int)ItemList.WHEAT] = 9;
		})) {
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "tap 600 350", "wait 3", "tap 355 535", "wait 1", "tap 355 535", "wait 1",
				"tap 480 170", "tap 480 170", "tap 480 170", "wait 1", "tap 400 355", "wait 1" }).ToArray());
			Assert.Contains("[start] WHEAT: 3 -> 0", log);
			Assert.Contains("[start] window in front: DialogUseRuby (ルビー5個で予約枠を増やしますか？ | 5 |", From(log, "> tap 400 355"));
		}
	}

	// Cats go to the island's parts by themselves (its pink flowers, rafflesias, and its slope), play there and leave.
	[Fact]
	public void CatsGoToPartsByThemselves()
	{
		using (GameRun run = GameRun.Saved()) {
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "wait 30" }).ToArray());
			Assert.Contains(": GotoDecoparts", log);
			Assert.Matches(": Decoparts_(Rafflesia|Slope)", log);
			Assert.Contains(": leaves the part, Walk", log);
		}
	}

	// A ball toss game (BALLTOSSGAMEWHITE at map 251, under (680, 380)) on an island with no cat: the scene runs past its referee's first,
	// empty countdown; the debug menu sends the free cats away and adds one, taps on the game call it (once it is free: a tap each 3 s
	// until it enters the game, which a tap would call it back to), and it plays the game to its end and leaves.
	[Fact]
	public void BallTossGameEndsWithACatThatComesAfterTheSceneHasRun()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["all_cat"] = 0;
			JsonArray ids = save["map"]["grid2"]["mapIdAndExtended"].AsArray();
			// The new id goes before the first whose absolute value reaches 251, keeping the list
			// in order. The type goes at the same index so both lists stay aligned.
			int at = ids.TakeWhile(id => Math.Abs((int)id) < 251).Count();
			ids.Insert(at, 251);
			save["map"]["grid2"]["type"].AsArray().Insert(at, (int)ItemList.BALLTOSSGAMEWHITE);
		}).DevelopmentBuild()) {
			// entered turns true once a cat is in the game's state, and stays true.
			bool entered = false;
			int waits = 0;
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "press DebugMenu", "press Cat Add/Neet Cat Leave", "press DebugMenu",
				"press Cat Add/+1" }).ToArray(), line => {
				entered |= line.EndsWith(": Decoparts_BallTossGame");
				// Once a cat has entered and some cat then leaves or heads for a part, no more
				// lines are sent.
				if ((line.EndsWith(": leaves the part, Walk") || line.EndsWith(": GotoDecoparts")) && entered) return new string[0];
				// A tap every 3 s until the cat enters, then only waits. After 120 rounds the
				// callback gives nothing more.
				return line != "> wait 0" || ++waits > 120 ? null : entered ? new[] { "wait 1", "wait 0" } : new[] { "tap 680 380", "wait 3", "wait 0" };
			});
			Assert.Contains("the point is on GameController/ConnectDecoPart/BALLTOSSGAMEWHITE", log);
			// The first cat that enters a part or leaves one after it is the player leaving the game: for a walk, or straight on to
			// another part (GotoDecoparts).
			Assert.Matches(": (leaves the part, Walk|GotoDecoparts)", From(log, ": Decoparts_BallTossGame").Split('\n').Skip(1)
				.FirstOrDefault(l => l.Contains("Decoparts") || l.Contains(": leaves the part")) ?? "");
		}
	}

	/// <summary>
	/// One log shared by the test, CatPlays and Failed, each reading it from a given offset.
	/// </summary>
	static readonly StringWriter s_Log = new StringWriter();

	// Every decoration part class, placed in turn on the start's island (its item's blank prefab, or one made as the start makes them):
	// a called cat enters the part's own state and leaves it. Runs in this process, on the scene the start program builds.
	[Fact]
	public void EveryPartTakesACalledCatThatPlaysItsRoutineAndLeaves()
	{
		var failed = new List<string>();
		StringWriter log = s_Log;
		using (GameRun run = GameRun.Saved())
			InStart(log, run.Data, () => {
				// A tenth of a second a frame: the parts keep a cat for a minute or two.
				Engine.FrameTime = 0.1f;
				// Every concrete part class, in a fixed order by name, with the Lasting ones after
				// all the others (false sorts before true).
				foreach (Type part in typeof(DecopartsManager).Assembly.GetTypes().Where(t => typeof(DecopartsManager).IsAssignableFrom(t) && !t.IsAbstract
					&& t != typeof(DecopartsManager)).OrderBy(t => Lasting.Contains(t.Name)).ThenBy(t => t.Name)) {
					// Where this part's output begins, so only its own exceptions count.
					int from = log.GetStringBuilder().Length;
					string fault;
					try {
						fault = CatPlays(part, 168);
					} catch (Exception e) {
						fault = e.GetType().Name + " " + e.StackTrace.Split('\n')[0].Trim();
					}
					string text = log.ToString().Substring(from);
					int exception = text.IndexOf("Exception:");
					// An exception logged by the game is added to the fault, together with the
					// line after it.
					if (exception >= 0) fault = (fault != null ? fault + " after " : "") + string.Join(" ", text.Substring(exception).Split('\n').Take(2).Select(l => l.Trim()));
					if (fault != null) failed.Add(part.Name + ": " + fault);
				}
			});
		Assert.True(failed.Count == 0, failed.Count + " parts fail:\n" + string.Join("\n", failed));
	}

	// The parts that leave a game running on the island when they are put away: tried last.
	static readonly string[] Lasting = { "BallTossGame", "CoffeeCup" };

	// The part placed on the grid, a free cat called to it; null when a cat entered the part's state and left it.
	static string CatPlays(Type part, int mapId)
	{
		int from = s_Log.GetStringBuilder().Length;
		// A cat that an earlier part kept gives its place to a new one.
		foreach (Character c in Cats())
			if (c.State == CharacterState.GotoDecoparts || c.State.ToString().StartsWith("Decoparts_")) {
				UnityEngine.Object.Destroy(c.gameObject);
				// One new cat for each one destroyed, so the number of cats stays the same.
				CatController.SetNewCatsRandomPosition(1);
			}
		// A Destroy takes effect only at the end of a frame.
		Engine.RunFrames(2);
		// The item whose part class is this one. Without such an item, a prefab named after the
		// class is loaded.
		string item = Enum.GetNames(typeof(ItemList)).FirstOrDefault(n => Scenes.PartClass(n) == part);
		GameObject prefab = (GameObject)UnityEngine.Resources.Load(item ?? "start/part-" + part.Name);
		// A prefab without an ObjectManager is first built up as a deco part.
		if (prefab.GetComponents<ObjectManager>().Length == 0) {
			Scenes.DecoPart(prefab, part);
			prefab.GetComponent<ObjectManager>();
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.transform.parent = GameController.sInstance.m_ConnectDecoPart.transform;
		ObjectManager om = go.GetComponent<ObjectManager>();
		DecopartsManager decoparts = (DecopartsManager)go.GetComponent(part);
		om.SpriteLoad(false);
		// With no item of its own, the part goes on the map as a white bench.
		om.SetOnMap(mapId, (int)(item != null ? Enum.Parse<ItemList>(item) : ItemList.WHITEBENCH));
		string fault = null;
		// A part whose class takes no cat (it has no IsUsable) only plays its own action when tapped.
		if (part.GetMethod("IsUsable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).DeclaringType == typeof(DecopartsManager)) {
			decoparts.TapAction();
			Engine.RunFrames(90);
		} else {
			Character cat = null;
			// Up to 300 frames, which is 30 s. A free cat is called every 20 frames, and faults
			// are looked for every 30.
			for (int frame = 0; cat == null && frame < 300; frame++) {
				if (frame % 20 == 0) CatController.GotoFreeCatToDecoparts(om, false, 1);
				Engine.RunFrames(1);
				cat = Cats().FirstOrDefault(c => c.LastUseDecoparts == decoparts && c.State.ToString().StartsWith("Decoparts_"));
				if (frame % 30 == 0 && Failed(from)) break;
			}
			if (cat == null) {
				fault = "no cat entered (" + string.Join(", ", Cats().Select(c => c.State)) + ")";
			} else {
				string state = cat.State.ToString();
				// Some parts count their waits on the device's clock (MerryGoround's seven seconds for more riders, GameController.GetAfterTime):
				// the frames run for at least 20 s of it.
				var clock = System.Diagnostics.Stopwatch.StartNew();
				// The cradle's swing comes to rest only in a frame's small steps (at a tenth of a second it may swing on for ever).
				Engine.FrameTime = part == typeof(BabyCradle) ? 1f / 30f : 0.1f;
				// Runs at least 2400 frames (240 s at a tenth of a second) and at least 20 s on
				// the clock. It stops early once the cat leaves the part or an exception is
				// logged.
				for (int frame = 0; (frame < 2400 || clock.Elapsed.TotalSeconds < 20) && Playing(cat, decoparts) && (frame % 30 > 0 || !Failed(from)); frame++)
					Engine.RunFrames(1);
				if (Playing(cat, decoparts)) fault = "the cat stays in " + cat.State + " (entered " + state + ")";
				Engine.FrameTime = 0.1f;
			}
		}
		// Put away, and frames run, so the next part starts on a clear island.
		om.ObjectPutAway();
		Engine.RunFrames(30);
		return fault;
	}

	// An exception was logged since the part was placed: the part's routine has stopped.
	static bool Failed(int from)
	{
		System.Text.StringBuilder log = s_Log.GetStringBuilder();
		return log.ToString(from, log.Length - from).Contains("Exception:");
	}

	static bool Playing(Character cat, DecopartsManager decoparts)
	{
		return cat != null && cat.LastUseDecoparts == decoparts && cat.State.ToString().StartsWith("Decoparts_");
	}

	static Character[] Cats()
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(Character)).Cast<Character>().ToArray();
	}

	// The start program in this process, on the device's data: its next play, then the check, then quit.
	static void InStart(StringWriter log, string data, Action check)
	{
		TextReader input = Console.In;
		TextWriter output = Console.Out;
		string[] settings = { "START_UNPACED", "UNITY_PERSISTENT_DATA_PATH", "UNITY_RESOURCES_PATH", "GAME_SERVER_DATA", "UNITY_PLACEHOLDER_PREFABS" };
		// The settings as they were, including nulls, put back in the finally.
		string[] before = settings.Select(Environment.GetEnvironmentVariable).ToArray();
		Environment.SetEnvironmentVariable("START_UNPACED", "1");
		Environment.SetEnvironmentVariable("GAME_SERVER_DATA", null);
		try {
			Engine.Reset();
			Console.SetIn(new Player(GameRun.NextPlay, check));
			Console.SetOut(log);
			// Main reads the typed lines from the console and returns once they run out.
			StartProgram.Main(new[] { data });
		} finally {
			Console.SetIn(input);
			Console.SetOut(output);
			GameServer.Stop();
			for (int i = 0; i < settings.Length; i++) Environment.SetEnvironmentVariable(settings[i], before[i]);
			Engine.Reset();
		}
	}

	// The typed lines, then the check run between them and the end of the input.
	sealed class Player : TextReader
	{
		readonly Queue<string> m_Lines;
		Action m_Then;

		public Player(IEnumerable<string> lines, Action then)
		{
			m_Lines = new Queue<string>(lines);
			m_Then = then;
		}

		public override string ReadLine()
		{
			if (m_Lines.Count > 0) return m_Lines.Dequeue();
			Action then = m_Then;
			// Cleared before the call, so the check runs only once, even if ReadLine is called
			// again.
			m_Then = null;
			then?.Invoke();
			// Null ends the input.
			return null;
		}
	}
}
