// The farm part, played from the start's scene: seeds planted on the fields from the harvest popup, grown and harvested, the
// experience of a harvest leveling up into DialogLevelUp, flower beds sown and picked, a fruit tree watered and picked, a tree cut
// with the AX, rocks and star rocks broken with the PICKAX, the island extended at a signboard, the broken bridge and the staircase
// restored, a growing field finished with rubies from its grow meter.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

[Collection("Engine")]
public class FarmTests
{
	// The fields of the first play: map 102 is under (360, 120), map 72 under (300, 100).
	const int Field102 = 2, Field72 = 0;

	// Edits the game's save between two launches of a device.
	static void Edit(GameRun run, Action<JsonObject> change)
	{
		JsonObject prefs = run.Prefs();
		JsonObject save = run.SaveData();
		change(save);
		prefs["savedata"] = save.ToJsonString();
		File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.json"), prefs.ToJsonString());
	}

	static void Empty(JsonObject save, int field)
	{
		save["field"]["item"][field] = -1;
		save["field"]["time"][field] = "0";
	}

	static string[] Play(params string[] lines)
	{
		return GameRun.NextPlay.Concat(lines).Append("pause").ToArray();
	}

	// A seed the player has none of is refused with a caution; a field still growing takes no seed; the seed planted grows
	// (its planted time lies in the past) and is harvested twofold; a second crop goes on a second field.
	[Fact]
	public void SeedsArePlantedGrownAndHarvestedOnTwoFields()
	{
		using (GameRun run = GameRun.Saved(save => {
			Empty(save, Field102);
			save["user"]["itemcount"][0] = 1;
		})) {
			string log = run.Play(Play("tap 360 120", "wait 1", "tap 135 260", "wait 2", "tap 780 520", "wait 2",
				"tap 360 120", "wait 1", "drag 260 360 360 120", "wait 2", "tap 360 120", "wait 1", "tap 260 360", "wait 1"));
			Assert.Contains("[start] the point is on UI/HarvestPopUp/CORN", log);
			Assert.Contains("[start] window in front: DialogCaution", log);
			Assert.Single(log.Split('\n'), l => l.StartsWith("[start] WHEAT: 1 -> 0"));
			JsonObject save = run.SaveData();
			Assert.Equal(0, (int)save["field"]["item"][Field102]);
			Assert.NotEqual("0", (string)save["field"]["time"][Field102]);

			Edit(run, s => {
				s["field"]["time"][Field102] = "1";
				Empty(s, Field72);
				s["user"]["itemcount"][1] = 1;
			});
			log = run.Play(Play("tap 360 120", "wait 1", "tap 300 100", "wait 1", "drag 75 240 300 100", "wait 2"));
			Assert.Contains("[start] WHEAT: 0 -> 2", log);
			Assert.Contains("[start] CORN: 1 -> 0", log);
			save = run.SaveData();
			Assert.Equal(-1, (int)save["field"]["item"][Field102]);
			Assert.Equal(1, (int)save["field"]["item"][Field72]);
		}
	}

	// Each sowing shows the seed's icon, a copy of TouchController's used item (it plays the sowing's sound as it comes up): two
	// sowings in one launch, one with wheat and one with corn, bring one icon each.
	[Fact]
	public void TwoSowingsInALaunchShowAnIconEach()
	{
		using (GameRun run = GameRun.Saved(save => {
			Empty(save, Field102);
			Empty(save, Field72);
			save["user"]["itemcount"][(int)ItemList.WHEAT] = 1;
			save["user"]["itemcount"][(int)ItemList.CORN] = 1;
		})) {
			string log = run.Play(Play("tap 360 120", "wait 1", "drag 260 360 360 120", "wait 3", "tap 300 100", "wait 1", "drag 75 240 300 100", "wait 3"));
			string first = log.Substring(log.IndexOf("> drag 260"), log.IndexOf("> tap 300 100") - log.IndexOf("> drag 260"));
			string second = log.Substring(log.IndexOf("> drag 75"));
			Assert.Contains("[start] WHEAT: 1 -> 0", first);
			Assert.Contains("[start] CORN: 1 -> 0", second);
			Assert.Equal(1, second.Split("plays SE018_DL").Length - 1);
			Assert.Equal(1, first.Split("plays SE018_DL").Length - 1);
		}
	}

	// The harvest's experience reaches the next level: the star flies to the gauge and DialogLevelUp shows the level's items.
	[Fact]
	public void HarvestExperienceLevelsUpIntoItsDialog()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["exp"] = 39;
			save["field"]["item"][Field72] = 1;
			save["field"]["time"][Field72] = "1";
		})) {
			string log = run.Play(Play("tap 300 100", "wait 5", "tap 910 620", "wait 2"));
			Assert.Contains("[start] CORN: 0 -> 2", log);
			Assert.Contains("[start] level: 1 -> 2", log);
			Assert.Contains("[start] window in front: DialogLevelUp (ニンジン | 畑 | 2", log);
			Assert.Contains("[start] the point is on UI/DialogLevelUp/CloseButton", log);
			JsonObject save = run.SaveData();
			Assert.Equal(2, (int)save["user"]["lv"]);
			// The level's items are unlocked in the shop: the carrot and a field.
			Assert.Contains(2, save["akindoshop"]["unlocked_shop_item_list"].AsArray().Select(i => (int)i));
		}
	}

	// The rock by the fields (map 229) takes a PICKAX: without one a caution offers it; with one, a cat breaks the rock, which leaves the map.
	[Fact]
	public void RockIsBrokenWithAPickax()
	{
		using (GameRun run = GameRun.Saved()) {
			string log = Strike(run, new[] { "drag 800 100 300 300", "wait 2", "tap 740 240", "wait 1" }, "PickaxPopUp/PICKAX", "550 390", "690 220");
			Assert.Contains("[start] PICKAX: 2 -> 1", log);
			Assert.Contains("[start] experience: 0 -> 10", log);
			Assert.Null(Placed(run.SaveData(), 229));
		}
	}

	// With no cat free, the PICKAX dragged onto the rock opens the caution that no cat is free and the rock stays.
	[Fact]
	public void PickaxWithNoFreeCatOpensItsCaution()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["all_cat"] = 0;
			save["user"]["itemcount"][(int)ItemList.PICKAX] = 2;
		})) {
			string log = run.Play(Play("drag 800 100 300 300", "wait 2", "tap 740 240", "wait 1", "drag 550 390 690 220", "wait 3"));
			Assert.Contains("[start] window in front: DialogCaution (手の空いているネコがいません", log);
			Assert.DoesNotContain("Exception", log);
			Assert.DoesNotContain("[start] PICKAX", log);
		}
	}

	// A rock of an area still to extend (map 247, signboard 0's second extension) takes no tap: the PICKAX dragged from where its popup
	// would stand leaves it standing. Once the area is extended, in the same launch (the debug menu's hour ends the work), its tap
	// opens the popup and the PICKAX breaks it.
	[Fact]
	public void RockOfAClosedAreaIsBrokenOnlyOnceItsAreaIsExtended()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["map"]["extend_area"] = new JsonArray(0);
			save["user"]["lv"] = 10;
			save["user"]["money"] = 10000;
			save["user"]["itemcount"][(int)ItemList.PICKAX] = 3;
		}).DevelopmentBuild()) {
			string log = run.Play(Play("tap 360 520", "wait 1", "drag 219 538 360 520", "wait 1", "tap 200 520", "wait 2", "tap 360 170", "wait 3",
				"press DebugMenu", "press Time/+1h", "wait 3", "tap 360 520", "wait 1", "drag 219 538 360 520", "wait 15"));
			string closed = log.Substring(0, log.IndexOf("> press DebugMenu"));
			Assert.DoesNotContain("[start] PICKAX", closed);
			Assert.Contains("[start] money: 10000 -> 0", closed);
			Assert.Contains("[start] PICKAX: 3 -> 2", log.Substring(closed.Length));
			Assert.Contains("[start] experience: 0 -> 10", log);
			Assert.Null(Placed(run.SaveData(), 247));
		}
	}

	// Level 40, the bridge built and the staircase's work under way (its time now).
	static void StaircaseUnderWay(JsonObject save)
	{
		save["user"]["lv"] = 40;
		save["map"]["extend_area"] = new JsonArray(0, 1, 2, 3, 20);
		save["map"]["extend_staircase_time"] = DateTime.Now.Ticks.ToString();
	}

	// The staircase's builders go on working while a window is open: the SHOP's dark back is not the island's BackGround that they look at.
	[Fact]
	public void StaircaseBuildersWorkOnWhileTheShopIsOpen()
	{
		using (GameRun run = GameRun.Saved(StaircaseUnderWay)) {
			string log = run.Play(Play("tap 880 570", "wait 20"));
			Assert.Contains("[start] window in front: DialogSHOP", log);
			Assert.DoesNotContain("Exception", log);
		}
	}

	// The pink flowers on the cliff top stand in the island (Game/FLOWERPINK), where the staircase's end opens them: while the staircase
	// is being restored a flower takes no tap; once its work is over in the same launch (the debug menu's days), a tap calls a cat to it.
	// A tap calls only a cat that is free (CatController.GotoFreeCatToDecoparts), and one standing at the flower is in it within the frame,
	// unseen on its way: until a cat is seen going to it, it is tapped again.
	[Fact]
	public void PinkFlowerOnTheCliffTopTakesATapOnceTheStaircaseIsRestored()
	{
		using (GameRun run = GameRun.Saved(StaircaseUnderWay).DevelopmentBuild()) {
			string since = "";
			int taps = 0;
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "drag 900 500 100 100", "wait 2", "drag 900 500 100 100", "wait 2", "drag 900 300 200 300",
				"wait 2", "tap 550 360", "wait 2", "press DebugMenu", "press Time/+2d", "wait 5", "tap 550 360", "wait 2" }).ToArray(), line => {
				since = line == "> tap 550 360" ? line : since.Contains("> wait") ? since : since + "\n" + line;
				return line == "> wait 0" && !since.Contains(": GotoDecoparts") && ++taps < 30 ? new[] { "tap 550 360", "wait 2", "wait 0" } : null;
			});
			string closed = log.Substring(0, log.IndexOf("> press DebugMenu"));
			string tapped = log.Substring(log.LastIndexOf("> tap 550 360"));
			tapped = tapped.Substring(0, tapped.IndexOf("> wait"));
			Assert.DoesNotContain("the point is on Game/FLOWERPINK", closed);
			Assert.Contains("[start] the point is on Game/FLOWERPINK", tapped);
			Assert.Contains(": GotoDecoparts", tapped);
			Assert.Contains(21, run.SaveData()["map"]["extend_area"].AsArray().Select(a => (int)a));
		}
	}

	// An obstacle reached by its commands opens the popup of its tool: a tap on the tool with none of it opens the caution that offers it;
	// with two, the tool dragged onto the obstacle sends a cat. What the second launch printed.
	static string Strike(GameRun run, string[] reach, string tool, string at, string obstacle)
	{
		string log = run.Play(Play(reach.Concat(new[] { "tap " + at, "wait 2" }).ToArray()));
		Assert.Contains("[start] the point is on UI/" + tool, log);
		Assert.Contains("[start] window in front: DialogCaution", log);
		Edit(run, s => s["user"]["itemcount"][(int)Enum.Parse<ItemList>(tool.Split('/')[1])] = 2);
		return run.Play(Play(reach.Concat(new[] { "drag " + at + " " + obstacle, "wait 15" }).ToArray()));
	}

	// The type of what stands at a map id in the save (map.grid2), or null.
	static int? Placed(JsonObject save, int mapId)
	{
		JsonNode grid = save["map"]["grid2"];
		JsonArray ids = grid["mapIdAndExtended"].AsArray();
		for (int i = 0; i < ids.Count; i++)
			if (Math.Abs((int)ids[i]) == mapId) return (int)grid["type"][i];
		return null;
	}

	// Places an item at a map id of the first area, as the shop's purchase leaves it (the save keeps the map ids in order).
	static void Place(JsonObject save, int mapId, ItemList item)
	{
		JsonNode grid = save["map"]["grid2"];
		JsonArray ids = grid["mapIdAndExtended"].AsArray(), types = grid["type"].AsArray();
		int at = 0;
		while (at < ids.Count && Math.Abs((int)ids[at]) < mapId) at++;
		ids.Insert(at, mapId);
		types.Insert(at, (int)item);
	}

	// Two flower beds (map 220 under (520, 360), 280 under (680, 440)) at level 32, where the popup shows the three seeds: a seed the
	// player has none of is refused with a caution; the spring seed and the good one are sown on the two beds; a bed that grows takes
	// no seed. Once their time is over, each bed blooms into one of the florist's flowers, and a flower picked for the first time opens
	// DialogNewFlower.
	[Fact]
	public void FlowerSeedsAreSownOnTwoBedsAndTheirFlowersPicked()
	{
		using (GameRun run = GameRun.Saved(save => {
			Place(save, 220, ItemList.FLOWERBED);
			Place(save, 280, ItemList.FLOWERBED);
			save["user"]["lv"] = 32;
			save["user"]["itemcount"][(int)ItemList.FLORISTSEEDSPRINGNORMAL] = 2;
			save["user"]["itemcount"][(int)ItemList.FLORISTSEEDSPRINGGOOD] = 1;
		})) {
			string log = run.Play(Play("tap 520 360", "wait 1", "drag 190 306 520 176", "wait 2", "tap 780 520", "wait 2",
				"tap 520 176", "wait 1", "drag 420 491 520 176", "wait 2", "tap 680 256", "wait 1", "drag 450 416 680 176", "wait 2",
				"tap 520 96", "wait 1", "drag 420 411 520 96", "wait 1"));
			Assert.Contains("[start] window in front: DialogCaution", log);
			Assert.Single(log.Split('\n'), l => l.StartsWith("[start] FLORISTSEEDSPRINGNORMAL: 2 -> 1"));
			Assert.Contains("[start] FLORISTSEEDSPRINGGOOD: 1 -> 0", log);
			JsonNode beds = run.SaveData()["flowerBed"];
			Assert.Equal(new[] { (int)ItemList.FLORISTSEEDSPRINGNORMAL, (int)ItemList.FLORISTSEEDSPRINGGOOD }, beds["item"].AsArray().Select(i => (int)i));

			Edit(run, s => s["flowerBed"]["time"] = new JsonArray("1", "1"));
			log = run.Play(Play("tap 520 360", "wait 3", "tap 780 520", "wait 2", "tap 680 440", "wait 3"));
			Assert.Contains("[start] window in front: DialogNewFlower", log);
			JsonObject save = run.SaveData();
			Assert.All(save["flowerBed"]["item"].AsArray(), i => Assert.Equal(-1, (int)i));
			var picked = save["flowerBed"]["n_record"].AsObject();
			Assert.Equal(2, picked.Sum(f => (int)f.Value["count"]));
			Assert.All(picked, f => Assert.StartsWith("FLORIST", f.Key));
			Assert.Equal(2, picked.Sum(f => (int)save["user"]["itemcount"][(int)Enum.Parse<ItemList>(f.Key)]));
		}
	}

	// An apple tree (map 311, under (840, 440)) is watered from its popup's watering can and grows; a growing tree has no fruit to pick.
	// Once its time is over it bears fruit, picked by a tap each.
	[Fact]
	public void AppleTreeIsWateredAndItsFruitPicked()
	{
		using (GameRun run = GameRun.Saved(save => Place(save, 311, ItemList.APPLETREE))) {
			string log = run.Play(Play("tap 840 440", "wait 1", "drag 618 508 768 248", "wait 3", "tap 768 248", "wait 1"));
			Assert.Contains("[start] the point is on Game/ValuableTreeBox/APPLETREE", log);
			Assert.DoesNotContain("APPLE:", log);
			string[] tree = ((string)run.SaveData()["tree"]["tree_time"][0]).Split(',');
			Assert.Equal("311", tree[0]);
			Assert.NotEqual("0", tree[2]);

			Edit(run, s => s["tree"]["tree_time"][0] = "311,0,1,0,0,0,0,0,0,0,0,0");
			log = run.Play(Play("wait 2", "tap 840 440", "wait 2", "tap 840 440", "wait 2"));
			Assert.Contains("[start] APPLE: 0 -> 1", log);
			Assert.Contains("[start] APPLE: 1 -> 2", log);
			Assert.Contains("[start] experience: 2 -> 4", log);
		}
	}

	// The tree of the first area (map 226) is cut with the AX: without one a caution offers it; with one a cat fells the tree, which
	// drops its timber and leaves the map.
	[Fact]
	public void ObstacleTreeIsCutWithTheAx()
	{
		using (GameRun run = GameRun.Saved()) {
			string log = Strike(run, new[] { "drag 800 100 300 300", "wait 2", "tap 500 360", "wait 1" }, "AXPopUp/AX", "310 538", "450 340");
			Assert.Contains("[start] AX: 2 -> 1", log);
			Assert.Contains("[start] EXPLORERTIMBER: 0 -> 1", log);
			Assert.Contains("[start] experience: 0 -> 10", log);
			Assert.Null(Placed(run.SaveData(), 226));
		}
	}

	// The star rock past the river (map 764), reached once the bridge is built (extension 20): broken with a PICKAX, it shows the
	// item it holds (two white benches); its present tapped puts them in the box and opens DialogRockStarItem. When the server's
	// interval has passed, new star rocks come up to the server's most, each holding an item of the server's list (RockStar.json).
	[Fact]
	public void StarRockGivesItsItemAndNewOnesHoldTheServersItems()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["map"]["extend_area"] = new JsonArray(20);
			save["user"]["itemcount"][(int)ItemList.PICKAX] = 2;
			save["rockstar"]["rock_star_list"][0]["itemId"] = (int)ItemList.WHITEBENCH;
			save["rockstar"]["rock_star_list"][0]["itemCount"] = 2;
		})) {
			string log = run.Play(Play("drag 800 450 100 100", "drag 800 450 100 100", "drag 500 300 264 391", "wait 1", "tap 480 250", "wait 1",
				"drag 340 420 480 250", "wait 20", "tap 480 310", "wait 2", "tap 780 520", "wait 2"));
			Assert.Contains("[start] PICKAX: 2 -> 1", log);
			Assert.Contains("[start] window in front: DialogRockStarItem (2)", log);
			Assert.Contains("[start] window in front: none", log);
			JsonObject save = run.SaveData();
			Assert.Equal(2, (int)save["akindoshop"]["box_item_list3"]["WHITEBENCH"]);
			Assert.Empty(save["rockstar"]["rock_star_list"].AsArray());

			Edit(run, s => s["user"]["starrock_create_time"] = "1");
			run.Play(Play("wait 3"));
			JsonNode server = JsonNode.Parse(File.ReadAllText(Path.Combine(Repo(), "stubs", "GameServer", "RockStar.json")));
			JsonArray rocks = run.SaveData()["rockstar"]["rock_star_list"].AsArray();
			Assert.Equal((int)server["maxStarNum"], rocks.Count);
			Assert.All(rocks, r => Assert.Contains(server["itemList"].AsArray(), i => (int)i["id"] == (int)r["itemId"] && (int)i["count"] == (int)r["itemCount"]));
		}
	}

	static string Repo([System.Runtime.CompilerServices.CallerFilePath] string path = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", ".."));
	}

	// Signboard 0 opens at level 10; its DialogExtendField takes the price, and once the work's time is over the area is extended.
	[Fact]
	public void IslandIsExtendedAtASignboard()
	{
		using (GameRun run = GameRun.Saved(save => save["user"]["lv"] = 9)) {
			string log = run.Play(Play("tap 360 440", "wait 1"));
			Assert.Contains("[start] the island says: ", log);
			Assert.DoesNotContain("DialogExtendField", log);

			Edit(run, s => {
				s["user"]["lv"] = 10;
				s["user"]["money"] = 3000;
			});
			log = run.Play(Play("tap 360 440", "wait 2", "tap 360 170", "wait 3"));
			Assert.Contains("[start] window in front: DialogExtendField", log);
			Assert.Contains("[start] money: 3000 -> 2000", log);
			Assert.NotEqual("0", (string)run.SaveData()["map"]["extend_time"][0]);

			Edit(run, s => s["map"]["extend_time"][0] = "1");
			run.Play(Play("wait 3"));
			Assert.Equal(0, (int)run.SaveData()["map"]["extend_area"][0]);
		}
	}

	// The broken bridge (level 20) restored for its price: its builders, the game's cats, hammer at it with no exception, and once the
	// work's time is over (the debug menu's days) the area past the river is extended (20).
	[Fact]
	public void BridgeIsRestoredByItsBuilders()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 20;
			save["user"]["money"] = 509999;
		}).DevelopmentBuild()) {
			string log = run.Play(Play("drag 860 400 100 220", "wait 2", "tap 480 330", "wait 2", "tap 360 170", "wait 15", "press DebugMenu",
				"press Time/+2d", "wait 5"));
			Assert.Contains("[start] the point is on Game/BackGround/BrokenBridgeBase", log);
			Assert.Contains("[start] money: 509999 -> 9999", log);
			Assert.DoesNotContain("Exception", log);
			Assert.Contains(20, run.SaveData()["map"]["extend_area"].AsArray().Select(a => (int)a));
		}
	}

	// A growing field's grow meter: its ShortageButton offers to finish the wheat for the rubies of its time left (DialogUseRuby), whose
	// ButtonOK pays them to the server stand-in and ripens it, and the field is harvested. The field ripens once a second of the clock has
	// passed (GameController.GetDiffTime), which the frames of a test run outrun: it is tapped until its wheat comes.
	[Fact]
	public void GrowingFieldIsFinishedWithRubiesFromItsGrowMeter()
	{
		using (GameRun run = GameRun.Saved(save => save["field"]["time"][Field102] = DateTime.Now.Ticks.ToString())) {
			ShopTests.Server(run, user => user["Gold"] = 10);
			int waits = 0;
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "tap 360 120", "wait 1", "tap 360 195", "wait 1", "tap 330 170", "wait 3" }).ToArray(),
				line => line.StartsWith("[start] WHEAT: ") ? new[] { "pause" } : line == "> wait 0" && ++waits < 600 ? new[] { "tap 360 120", "wait 0.5", "wait 0" } : null);
			Assert.Contains("[start] window in front: DialogUseRuby (ルビー1個ですぐにできあがります", log);
			Assert.Contains("[start] ruby: 10 -> 9", log);
			Assert.Contains("[start] WHEAT: 0 -> 2", log);
			Assert.Equal(9, (int)run.Server()[0]["Gold"]);
		}
	}

	// The staircase restored (level 40, its work under way; the debug menu's days end it): its place on the cliff (map 915) keeps the
	// SLOPE, and on the next launch the slope stands there, no ROSE: its tap (a cat in front of it: once more) sends a cat that climbs it.
	[Fact]
	public void SlopeIsClimbedOnceTheStaircaseIsRestored()
	{
		using (GameRun run = GameRun.Saved(StaircaseUnderWay).DevelopmentBuild()) {
			run.Play(Play("press DebugMenu", "press Time/+2d", "wait 5"));
			string tap = "> tap 280 200", last = null;
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "drag 900 500 100 100", "wait 2", "drag 900 500 100 100", "wait 2",
				"drag 900 300 200 300", "wait 2", tap.Substring(2) }).ToArray(), line => {
					bool tapped = last == tap;
					last = line;
					return !tapped ? null : line.EndsWith("/SLOPE") ? new[] { "wait 20", "pause" } : new[] { "wait 3", tap.Substring(2), "wait 20", "pause" };
				});
			Assert.Contains(": Decoparts_Slope", log.Substring(log.IndexOf(tap)));
			Assert.DoesNotContain("/ROSE", log);
			Assert.Equal((int)ItemList.SLOPE, Placed(run.SaveData(), 915));
		}
	}
}
