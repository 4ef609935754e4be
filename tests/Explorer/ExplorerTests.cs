// The explorers and events: the explorer cave and its finds, the point events, the quiz and the ship, played from the start (GameRun);
// the cat food of a friend's island (whose visit the start does not reach yet) through the game's own classes.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ExplorerTests
{
	// From the first screen, two pans up and one to the right bring the explorer cave to the middle (it stands at 420 360).
	static readonly string[] ToTheCave = { "drag 700 500 100 100", "drag 700 500 100 100", "drag 700 300 100 300", "wait 3" };
	// Once the cave is touched, the camera centres it: the scoop's icon of its popup is then at 320 368.
	const string Cave = "tap 420 360", Scoop = "tap 320 368", Close = "tap 780 520";
	// Six finds worth 17 points for the explorer point event (a silver 1, a gold 2, a diamond 10).
	static readonly string[] Finds = { "EXPLORERGOLD", "EXPLORERGOLD", "EXPLORERDIAMOND", "EXPLORERSILVER", "EXPLORERSILVER", "EXPLORERSILVER" };
	const long Hour = 3601L * TimeSpan.TicksPerSecond;

	static string[] Play(params string[] steps)
	{
		return GameRun.NextPlay.Concat(steps).ToArray();
	}

	// The device's save edited between two launches, as time passing or an earlier play would leave it.
	static void Edit(GameRun run, Action<JsonObject> change)
	{
		JsonObject prefs = run.Prefs();
		JsonObject save = run.SaveData();
		change(save);
		prefs["savedata"] = save.ToJsonString();
		File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.json"), prefs.ToJsonString());
	}

	// An explorer came back an hour ago with the finds given.
	static void Explored(JsonObject save, params string[] finds)
	{
		JsonObject exploring = save["explorer"]["exploringInfo"].AsObject();
		exploring["item"] = "EXPLORERSCOOP";
		exploring["time"] = (DateTime.Now.Ticks - Hour).ToString();
		exploring["deliverables"] = new JsonArray(finds.Select(f => (JsonNode)f).ToArray());
	}

	static int Item(JsonObject save, string item)
	{
		return (int)save["user"]["itemcount"][(int)Enum.Parse<ItemList>(item)];
	}

	// The broken cave opens to a player of level 35 whose bridge is built, for its price and an hour's work; then an explorer
	// sent with a scoop brings back finds, and the server's lottery gives rubies every second time. Without a scoop, none goes.
	[Fact]
	public void ExplorerCaveRebuiltAtLevel35SendsExplorersThatBringFinds()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 34;
			save["user"]["money"] = 20000;
			save["map"]["extend_area"] = new JsonArray(20);
		})) {
			string log = run.Play(Play(ToTheCave.Append(Cave).Append("wait 1").ToArray()));
			Assert.Contains("[start] the point is on Game/ExplorerLocater/BrokenCave", log);
			Assert.Matches(@"\[start\] the island says: \D*35", log);
			Assert.DoesNotContain("DialogExtendCave", log);

			Edit(run, save => save["user"]["lv"] = 35);
			log = run.Play(Play(ToTheCave.Concat(new[] { Cave, "wait 1", "tap 480 170", "wait 2" }).ToArray()));
			Assert.Contains("[start] window in front: DialogExtendCave", log);
			Assert.Contains("[start] money: 20000 -> 10000", log);
			Assert.NotEqual("0", (string)run.SaveData()["explorer"]["brokenInfo"]["extendStartTime"]);

			// An hour later the cave is open, and its first explorer is back.
			Edit(run, save => {
				JsonNode broken = save["explorer"]["brokenInfo"];
				broken["extendStartTime"] = (long.Parse((string)broken["extendStartTime"]) - Hour).ToString();
				Explored(save, Finds);
			});
			log = run.Play(Play(ToTheCave.Concat(new[] { Cave, "wait 2", Close, "wait 2", Close, "wait 2", Cave, "wait 1", Scoop, "wait 1" }).ToArray()));
			Assert.Contains("[start] the point is on Game/ExplorerLocater/ExplorerCave", log);
			Assert.Contains("[start] EXPLORERGOLD: 0 -> 2", log);
			Assert.Contains("[start] EXPLORERDIAMOND: 0 -> 1", log);
			Assert.Contains("[start] window in front: DialogExplorerItem (0)", log);
			Assert.Contains("[start] window in front: DialogCaution", log);
			Assert.False((bool)run.SaveData()["explorer"]["exploringInfo"]["isExploring"]);

			// The second explorer wins the lottery; with a scoop, the next one sets off.
			Edit(run, save => {
				Explored(save, Finds.Take(2).ToArray());
				save["user"]["itemcount"][(int)ItemList.EXPLORERSCOOP] = 1;
			});
			log = run.Play(Play(ToTheCave.Concat(new[] { Cave, "wait 2", Close, "wait 2", Cave, "wait 1", Scoop, "wait 1" }).ToArray()));
			Assert.Contains("[start] window in front: DialogExplorerItem (5)", log);
			Assert.Contains("[start] EXPLORERSCOOP: 1 -> 0", log);
			JsonObject saved = run.SaveData();
			Assert.True((bool)saved["explorer"]["exploringInfo"]["isExploring"]);
			Assert.Equal(4, Item(saved, "EXPLORERGOLD"));
			Assert.Equal(5, (int)run.Server()[0]["Gold"]);
		}
	}

	// The events of the server's settings run from the start; finds worth 17 points pass the explorer point event's first target
	// (10): its window opens, and the board touched sends the points, for which the server puts the target's present in the box.
	[Fact]
	public void ExplorerPointEventCountsTheFindsAndTheBoardPaysItsPresent()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 35;
			save["explorer"]["brokenInfo"]["hasExtended"] = true;
			Explored(save, Finds);
		})) {
			string log = run.Play(Play(ToTheCave.Concat(new[] { Cave, "wait 2", Close, "wait 2", Close, "wait 2",
				"drag 100 100 700 500", "drag 100 100 700 500", "drag 100 300 700 300", "wait 3", "tap 240 520", "wait 3" }).ToArray()));
			Assert.Contains("IS_SNOOPY_COIN_CAMPAIGN:True", log);
			Assert.Matches(@"\[Coin Order Event\]Time Remaining:[1-9]", log);
			Assert.Contains("[start] window in front: DialogExplorerPointEvent", log);
			Assert.Contains("[start] the point is on Game/EventBoard/Collider", log);
			Assert.Contains("[start] window in front: DialogEventNews", log);
			JsonObject saved = run.SaveData();
			Assert.Equal("EXPLORERPOINT1", (string)saved["explorerPointEvent"]["key"]);
			Assert.Equal(17, (int)saved["explorerPointEvent"]["point"]);
			Assert.Equal("FLOWERPOINT1", (string)saved["flowerPointEvent"]["key"]);
			Assert.Single(run.Server()[0]["Presents"].AsArray(), p => (string)p["text"] == "EXPLORERPOINT1");
		}
	}

	// A question comes to the house's window: its panel offers four answers and the question, the right answer among them (at level 1, the apple tree's
	// apple or the egg's chicken); once one is chosen, the panel closes from its background and the window waits for the next question.
	// The first question comes 5 to 20 s of the clock after the island is up: the frames of a test run outrun the clock, so the window is
	// tapped each second until its panel opens.
	[Fact]
	public void QuizComesToTheWindowAndIsAnswered()
	{
		using (GameRun run = GameRun.Saved()) {
			int taps = 0;
			string log = run.Play(Play(), line => line.StartsWith("[start] window in front: QuizPanel")
				? new[] { "wait 1", "tap 330 370", "wait 1", "tap 480 320", "wait 2", "tap 600 480", "wait 1" }
				: line == "> wait 0" && ++taps < 600 ? new[] { "tap 600 480", "wait 1", "wait 0" } : null);
			string panel = log.Split('\n').Single(l => l.StartsWith("[start] window in front: QuizPanel"));
			string[] answers = panel.Substring(panel.IndexOf('(') + 1).TrimEnd(')', '\r').Split(" | ");
			Assert.Equal(5, answers.Length);
			Assert.Contains(answers, a => a == "リンゴ" || a == "ニワトリ");
			Assert.Contains("[start] the point is on UI/QuizPanel/Select0", log);
			Assert.Contains("[start] window in front: none", log);
		}
	}

	// A level reached while the window holds a question queues no second one: once answered, the next question is half an hour away.
	[Fact]
	public void QuizAskedAcrossALevelUpComesOnce()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["exp"] = 39;
			save["field"]["item"][0] = 1;
			save["field"]["time"][0] = "1";
		})) {
			string log = run.Play(Play("wait 60", "tap 300 100", "wait 5", "tap 910 620", "wait 2", "tap 600 480", "wait 1", "tap 330 370", "wait 1",
				"tap 480 320", "wait 2", "tap 600 480", "wait 60", "tap 600 480", "wait 1"));
			Assert.Contains("[start] level: 1 -> 2", log);
			Assert.Single(log.Split('\n'), l => l.StartsWith("[start] window in front: QuizPanel"));
		}
	}

	// The ship anchors at the seaside: touched, it sets sail and the island map opens.
	[Fact]
	public void ShipTouchedSetsSailToTheIslandMap()
	{
		using (GameRun run = GameRun.Saved()) {
			string log = run.Play(Play("drag 700 100 845 464", "wait 2", "tap 140 200", "wait 4"));
			Assert.Contains("[start] the point is on Game/Ship", log);
			Assert.Contains("[start] window in front: DialogMoveFriendIsland", log);
		}
	}

	// A crab comes up on the beach once the launch has run 180 s, which the debug menu's time scale brings ten times sooner; the seaside
	// zoomed out shows the beach, and the crab, tapped where it stops (at the clock's pace again), turns over and counts (DESTROY_CRAB).
	// (Where the fishing point's sea lies over the beach, the start names the sea under the tap: the crab takes it all the same.)
	[Fact]
	public void ACrabComesUpOnTheBeachAndATapTurnsItOver()
	{
		using (GameRun run = GameRun.Saved(save => save["user"]["lv"] = 5).DevelopmentBuild()) {
			bool sooner = true, paced = false;
			string stop = null;
			int waits = 0;
			string log = run.Play(Play("drag 700 100 845 464", "wait 2", "pinch 480 320 400 20", "press DebugMenu", "press TimeScale/x10"), line => {
				Match at = Regex.Match(line, @"^\[start\] Crab\(Clone\) stops at (\d+) (\d+)$");
				paced |= line == "[start] pressed TimeScale/x1";
				// Once the clock's pace is back, one away from the interface's icons.
				if (at.Success && (sooner || paced && Math.Abs(int.Parse(at.Groups[1].Value) - 480) < 360 && Math.Abs(int.Parse(at.Groups[2].Value) - 320) < 250))
					stop = "tap " + at.Groups[1].Value + " " + at.Groups[2].Value;
				if (line != "> wait 0") return null;
				if (stop != null && sooner) {
					sooner = false;
					stop = null;
					return new[] { "press DebugMenu", "press TimeScale/x1", "wait 0" };
				}
				if (stop != null) return new[] { stop, "wait 5", "pause" };
				return ++waits < 1000 ? new[] { "wait 0.2", "wait 0" } : new[] { "pause" };
			});
			Assert.Equal(1, (int)run.SaveData()["achievement"]["records"]["DESTROY_CRAB"]["c"]);
			Assert.DoesNotContain("Exception", log);
		}
	}

	// While the pear event runs (the server's settings), Funassyi moles come up from level 5, 180 s into a launch, at random empty places:
	// brought to the middle of the screen from where the start says it is, one tapped drops a pear, whose icon flies to the event counter.
	[Fact]
	public void FunassyiMoleTappedDropsAPearThatFliesToTheEventCounter()
	{
		using (GameRun run = GameRun.Saved(save => save["user"]["lv"] = 5)) {
			int waits = 0, still = 0;
			string seen = null;
			string log = run.Play(Play("wait 150"), line => {
				System.Text.RegularExpressions.Match at = System.Text.RegularExpressions.Regex.Match(line, @"^\[start\] the FunassyiMole is at (-?\d+) (-?\d+)$");
				if (at.Success) {
					int x = int.Parse(at.Groups[1].Value), y = int.Parse(at.Groups[2].Value);
					if (Math.Abs(x - 480) < 300 && Math.Abs(y - 320) < 200) return new[] { $"tap {x} {y}", "wait 8" };
					// A drag moves the island by seven eighths of its length; the mole is told again where the camera comes to rest.
					int dx = Math.Clamp((int)((480 - x) / 0.88f), -700, 700), dy = Math.Clamp((int)((320 - y) / 0.88f), -400, 400);
					seen = x > 40 && x < 920 && y > 40 && y < 600 ? $"tap {x} {y}" : null;
					still = 0;
					return new[] { $"drag {480 - dx / 2} {320 - dy / 2} {480 + dx / 2} {320 + dy / 2}", "wait 0" };
				}
				// A camera at the island's edge does not move: the mole, told on the screen and not again after a drag, is tapped there.
				if (line == "> wait 0" && seen != null && ++still > 2) return new[] { seen, "wait 8" };
				return line != "> wait 0" ? null : ++waits < 100 ? new[] { "wait 2", "wait 0" } : new string[0];
			});
			Assert.Contains("[start] the point is on Game/AnimalController/FunassyiMoleBox/FunassyiMole(Clone)", log);
			Assert.Contains("[start] PEARFUNASSYI: 0 -> 1", log);
			Assert.DoesNotContain("at PearFunassyi.", log);
		}
	}

	// The cat food touched asks the server what it holds (on a friend's island whose id is not a tenth one: 100 coins), and the
	// island can't be touched until DialogNekocan shows it.
	[Fact]
	public void CatFoodTouchedOnceShowsWhatTheServerGives()
	{
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(Repo(), "src", "Resources"));
		UnityEngine.Engine.Reset();
		GameServer.Start();
		try {
			Singleton<HTTP>.I.HttpHostType = HTTP_HOST.LOCALHOST;
			Singleton<HTTP>.I.Start();
			new GameObject("WebRequest").AddComponent<WebRequest>();
			WebRequest.sInstance.CreateUserData();
			RunUntil(() => WebRequest.sInstance.m_CreateFlag);
			GameObject dialog = new GameObject("DialogNekocan");
			dialog.SetActive(false);
			dialog.AddComponent<Animation>();
			NekocanItemDialog nekocan = dialog.AddComponent<NekocanItemDialog>();
			nekocan.m_usedMaterial = new Material[0];
			// The item's icon, hidden when coins are given.
			nekocan.m_ItemSprite = new GameObject("Item", typeof(exSprite)).AddComponent<ItemIconSprite>();
			nekocan.m_ItemSprite.gameObject.SetActive(false);
			nekocan.m_ItemCountFont = new GameObject("Count", typeof(TextMesh)).AddComponent<TextMeshHelper>();
			nekocan.m_ItemCountBg = new GameObject("CountBg").AddComponent<exSpriteBorder>();
			nekocan.m_CloseButton = dialog.AddComponent<BoxCollider>();
			GameObject can = new GameObject("NekocanBase", typeof(Animation));
			can.transform.parent = dialog.transform;
			Transform item = new GameObject("Item").transform;
			item.parent = can.transform;
			new GameObject("Coin").transform.parent = item;
			UIController.AddDialog(dialog);
			CatFood food = new GameObject("CATFOOD").AddComponent<CatFood>();
			// On the island of the friend of id 2.
			FriendIslandController.MoveIslandUserId = "2";

			food.Tap();
			Assert.False(TouchController.m_TouchableFlag);
			RunUntil(() => dialog.activeSelf);
			Assert.True(TouchController.m_TouchableFlag);
			Assert.Equal("100", nekocan.m_ItemCountFont.GetComponent<TextMesh>().text);
			Assert.True(can.transform.Find("Item/Coin").gameObject.activeSelf);
			Assert.Equal(0, GameServer.Users.Single().Gold);
		} finally {
			FriendIslandController.MoveIslandUserId = null;
			GameServer.Stop();
			UnityEngine.Engine.Reset();
		}
	}

	static void RunUntil(Func<bool> done)
	{
		for (int i = 0; i < 500 && !done(); i++) {
			UnityEngine.Engine.RunFrames(1);
			System.Threading.Thread.Sleep(5);
		}
		Assert.True(done());
	}

	static string Repo([CallerFilePath] string path = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", ".."));
	}
}
