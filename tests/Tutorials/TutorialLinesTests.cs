// The tutorial's other lines as a player reaches them from the start: each line started at the level its first step needs (the other
// lines past), a step advanced by the player's action, and the line's progress in the save.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>
/// In the "Engine" collection: these tests run one at a time with the other engine tests.
/// </summary>
[Collection("Engine")]
public class TutorialLinesTests
{
	// GameString reads the resources that TutorialTests points at.
	static TutorialLinesTests()
	{
		// Runs TutorialTests' static constructor (at most once) before GameString is first used
		// here.
		RuntimeHelpers.RunClassConstructor(typeof(TutorialTests).TypeHandle);
	}

	static string Says(string key)
	{
		return TutorialTests.Says(key);
	}

	// A saved island at the level given, where only the line named runs, from its first step: the other lines are past, as the main line is.
	static GameRun Only(string line, int level, Action<JsonObject> change = null)
	{
		return GameRun.Saved(save => {
			// Removing the line's progress lets it start from its first step; a change may put it
			// back at a given step.
			save["tutorial"]["progress"].AsObject().Remove(line);
			save["user"]["lv"] = level;
			// The change runs after the level is set, so it can override the level too.
			change?.Invoke(save);
		});
	}

	// An item placed on the island at a map id, in the save's placed items (kept in the order of their map ids).
	internal static void Place(JsonObject save, int map, ItemList item)
	{
		JsonObject grid = save["map"]["grid2"].AsObject();
		JsonArray ids = grid["mapIdAndExtended"].AsArray();
		int at = 0;
		while (at < ids.Count && Math.Abs((int)ids[at]) < map) at++;
		// The type goes in at the same index, so mapIdAndExtended and type stay parallel. Example:
		// ids 100, -200, 300 and map 220 give at = 2, before 300.
		ids.Insert(at, map);
		grid["type"].AsArray().Insert(at, (int)item);
	}

	static string Step(GameRun run, string line)
	{
		JsonNode step = run.SaveData()["tutorial"]["progress"][line];
		// A string JsonValue prints without quotes, so this reads as, for example,
		// "RestoreBridge/0".
		return step["name"] + "/" + step["subState"];
	}

	static string[] Play(params string[] steps)
	{
		return GameRun.NextPlay.Concat(steps).ToArray();
	}

	// The SHOP opened, scrolled up to the second building shelf (after the flower bed), the building at x bought and placed where the
	// assist's first place is taken: moved, then its DecideButton.
	static string[] BuyOnBuildingShelf(int x)
	{
		// Eleven scrolls up, each stopped by two taps on the shelves before its drag, reach the
		// second building shelf.
		return new[] { "tap 880 570", "wait 3" }.Concat(Enumerable.Repeat(new[] { "tap 120 420", "tap 120 120", "wait 1", "drag 480 450 480 100", "wait 1" }, 11)
			.SelectMany(scroll => scroll)).Concat(new[] { "tap 780 520", "wait 1", "tap " + x + " 170", "wait 1", "tap 630 115", "wait 2",
			"drag 520 280 600 380", "wait 1", "tap 500 270", "wait 3" }).ToArray();
	}

	// Below the bridge's level the island line waits; at level 20 the clerk asks for the broken bridge, the camera goes to it and the
	// bridge's tap (its extension window) ends the step: the line goes on with the next one.
	[Fact]
	public void TheBridgesStepEndsWhenTheBridgeIsTapped()
	{
		using (GameRun run = Only("IslandLine", 10, save => {
			save["map"]["extend_area"] = new JsonArray(0, 1, 2, 3);
			save["tutorial"]["progress"]["IslandLine"] = new JsonObject { ["name"] = "RestoreBridge", ["subState"] = 0 };
		})) {
			// At level 10 the bridge's step must say nothing and stay at RestoreBridge/0.
			Assert.DoesNotContain("[start] the tutorial says", run.Play(Play("wait 3")));
			Assert.Equal("RestoreBridge/0", Step(run, "IslandLine"));
			run.Edit(save => save["user"]["lv"] = 20);
			string log = run.Play(Play("wait 3", "tap 480 320", "wait 4", "tap 480 400", "wait 2"));
			Assert.Contains(Says("AKINDOSPEECH14"), log);
			Assert.Contains("[start] window in front: DialogExtendField", log);
			Assert.DoesNotContain("Exception", log);
			Assert.Equal("ExtendShopAfter/0", Step(run, "IslandLine"));
		}
	}

	// At level 40 the goddess step waits for the staircase, whose builders work at it from the launch; restored (the debug menu's days),
	// the cat speaks of the statues, their window, then the camera and the arrow on them: a tap beside them leaves the step, theirs (below
	// the screen's middle, where the closed shutter leaves the island to the tap) ends it.
	[Fact]
	public void TheGoddessStepEndsWhenTheStatuesAreTappedOnceTheStaircaseIsRestored()
	{
		using (GameRun run = Only("IslandLine", 40, save => {
			save["map"]["extend_area"] = new JsonArray(0, 1, 2, 3, 20);
			// The staircase's work starts at launch; only the debug menu's +2d, in a development
			// build, finishes it within the test.
			save["map"]["extend_staircase_time"] = DateTime.Now.Ticks.ToString();
			save["tutorial"]["progress"]["IslandLine"] = new JsonObject { ["name"] = "HowToGoddess", ["subState"] = 0 };
		}).DevelopmentBuild()) {
			// The steps are added only when SPEECH26 is logged, so they start once the staircase
			// is restored.
			string log = run.Play(Play("wait 3", "press DebugMenu", "press Time/+2d", "wait 10"), line => line != Says("SPEECH26") ? null
				: new[] { "tap 480 320", "wait 3", "wait 8", "tap 780 520", "wait 5", "tap 300 180", "wait 2", "tap 480 180", "wait 3" });
			TutorialTests.InOrder(log, Says("SPEECH26"), "[start] window in front: TutorialPaper (" + GameString.GetString("STARDROPTUTORIALTITLE1"),
				"[start] the tutorial points at the island, at 480 420", "> tap 480 180", "[start] the point is on Game/GODDESSSTATUES", Says("SPEECH27"));
			Assert.DoesNotContain("Exception", log);
			Assert.Equal("FallOfMeteorite/1", Step(run, "IslandLine"));
		}
	}

	// At level 5 the ship comes into port and the captain asks the island's name: an empty name is refused, the window closed
	// without a name comes back at the ship's tap after a restart, and a name given goes to the server; the captain then points at
	// the ship, whose tap opens the islands' map, where the friends' line asks for the recommended islands.
	[Fact]
	public void TheIslandsNameIsAskedAndTheShipLeadsToTheIslandsMap()
	{
		using (GameRun run = Only("FriendLine", 5)) {
			// "type" with no text submits an empty name, which the DialogOk refuses.
			string log = run.Play(Play("wait 8", "tap 480 320", "wait 2", "tap 480 320", "wait 3", "tap 420 360", "type", "tap 480 260",
				"wait 2", "tap 780 520", "wait 2", "tap 780 520", "wait 2"));
			Assert.Contains(Says("SPEECH22"), log);
			Assert.Contains(Says("CAPTAINSPEECH1"), log);
			Assert.Contains("[start] window in front: DialogOk (" + GameString.GetString("ERROR_INPUT_EMPTY"), log);
			// The step stays at InputIslandName/4 across the restart, so the ship's tap brings the
			// name window back.
			Assert.Equal("InputIslandName/4", Step(run, "FriendLine"));

			log = run.Play(Play("drag 700 100 845 464", "wait 2", "tap 140 200", "wait 3", "tap 420 360", "type Neko", "tap 480 260", "wait 3",
				"tap 480 320", "wait 2", "tap 480 320", "wait 3"));
			Assert.Contains("[start] window in front: DialogIslandName", log);
			Assert.Contains(Says("CAPTAINSPEECH2"), log);
			Assert.Contains("[start] the tutorial points at Ship", log);
			// The server's single device record carries the name typed.
			Assert.Equal("Neko", (string)run.Server()[0]["IslandName"]);

			// Escape closes the islands' map; the ship's second tap opens it again with the
			// friends' line.
			log = run.Play(Play("drag 700 100 845 464", "wait 2", "tap 140 200", "wait 6", "key Escape", "wait 2", "tap 140 200", "wait 5",
				"tap 240 120", "wait 3"));
			Assert.Contains(Says("CAPTAINSPEECH3"), log);
			Assert.Contains("[start] the tutorial points at ConnectButton", log);
			Assert.DoesNotContain("Exception", log);
			Assert.Equal("InFriendIsland/0", Step(run, "FriendLine"));
		}
	}

	// At level 25 with two flower beds: the clerk's flower speech, ten spring seeds given, the arrow on a bed; the bed's seed popup and
	// a seed sown show the seeds' window, whose close ends the step. With a red rose, the next launch brings the rose's visitor (order
	// 6004) and the florist's speech; the florist bought on the SHOP's building shelf, its popup opened goes on to the butterfly's, and the butterfly tapped on its bed
	// gives seeds and ends the line.
	[Fact]
	public void TheFlowerLineGivesSeedsAndEndsWhenTheButterflyIsTapped()
	{
		using (GameRun run = Only("FlowerLine", 25, save => {
			// Two beds, at map ids 220 and 280; the florist bought later lands at 221, between
			// them.
			Place(save, 220, ItemList.FLOWERBED);
			Place(save, 280, ItemList.FLOWERBED);
		})) {
			string log = run.Play(Play("wait 3", "tap 480 320", "wait 3", "tap 480 320", "wait 3", "tap 520 360", "wait 2",
				"drag 420 491 520 176", "wait 8", "tap 780 520", "wait 3"));
			Assert.Contains(Says("AKINDOSPEECH27"), log);
			Assert.Contains("[start] FLORISTSEEDSPRINGNORMAL: 0 -> 10", log);
			Assert.Contains("[start] the tutorial points at FLOWERBED", log);
			Assert.Contains("[start] window in front: TutorialPaper (" + GameString.GetString("FLOWERSEEDTUTORIALTITLE2"), log);
			Assert.Equal("FlowerOrder/0", Step(run, "FlowerLine"));

			run.Edit(save => {
				save["user"]["money"] = 3000;
				save["user"]["itemcount"][(int)ItemList.FLORISTROSERED] = 1;
				// The rose's visitor waits for a free place at the counter: the first launch's visitors are gone.
				save["ordershop"]["visitor_data"] = new JsonArray();
			});
			log = run.Play(Play(new[] { "wait 3", "tap 480 320", "wait 15", "tap 480 320", "wait 2" }.Concat(BuyOnBuildingShelf(360)).ToArray()));
			Assert.Contains(Says("SPEECH28"), log);
			Assert.Contains(Says("AKINDOSPEECH33"), log);
			// The florist costs all 3000 set in the save.
			Assert.Contains("[start] money: 3000 -> 0", log);
			Assert.Equal("Florist/1", Step(run, "FlowerLine"));

			// The bought florist (map 221) is built at its first tap; its popup opened goes on to the butterfly's step.
			log = run.Play(Play("wait 3", "tap 600 350", "wait 8", "tap 470 180", "wait 2", "tap 480 320", "wait 4",
				"tap 480 320", "wait 8", "tap 780 520", "wait 4", "tap 400 300", "wait 6", "tap 480 320", "wait 2"));
			Assert.Contains(Says("SPEECH29"), log);
			Assert.Contains("[start] the point is on Game/AnimalController/ButterflyBox/Butterfly(Clone)", log);
			Assert.Contains(Says("AKINDOSPEECH31"), log);
			Assert.DoesNotContain("Exception", log);
			Assert.StartsWith("[Quit]/", Step(run, "FlowerLine"));
		}
	}

	// At level 9 the clerk asks for a banana tree: the SHOP's tree shelf (two scrolls down) holds it under the arrow; bought and placed, the
	// watering's window and the arrow on the tree, kept across a restart; its popup's watering can dragged onto it ends the line.
	[Fact]
	public void TheBananaLineEndsWhenTheBoughtTreeIsWatered()
	{
		// 2000 covers the banana tree, which costs 100.
		using (GameRun run = Only("BananaLine", 9, save => save["user"]["money"] = 2000)) {
			string log = run.Play(Play("wait 3", "tap 480 320", "wait 2", "tap 880 570", "wait 4", "drag 480 100 480 450", "wait 2",
				"drag 480 100 480 450", "wait 2", "tap 120 190", "wait 1", "tap 630 115", "wait 2", "drag 520 280 600 380", "wait 1", "tap 500 270",
				"wait 14", "tap 780 520", "wait 3"));
			Assert.Contains(Says("AKINDOSPEECHTREE1"), log);
			Assert.Contains("[start] the point is on UI/DialogSHOP/Shelves/ScrollObj/TreeShelf/BANANATREE/ShopItemIcon", log);
			Assert.Contains("[start] money: 2000 -> 1900", log);
			Assert.Contains("[start] window in front: TutorialPaper (" + GameString.GetString("WATERINGTUTORIALTITLE1"), log);
			// BananaWatering/2 is the step the restart must keep.
			Assert.Equal("BananaWatering/2", Step(run, "BananaLine"));

			// The drag runs from the popup's watering can onto the tree.
			log = run.Play(Play("wait 3", "tap 600 350", "wait 1.5", "drag 450 508 600 330", "wait 5"));
			Assert.Contains("[start] the tutorial points at WateringCan", log);
			Assert.DoesNotContain("Exception", log);
			Assert.StartsWith("[Quit]/", Step(run, "BananaLine"));
		}
	}

	// At level 35 with the bridge the clerk sends the player to the broken cave: its window pays the rebuilding; an hour later the scoop
	// given, the camera on the cave, the scoop sent exploring and, an hour on (the debug menu's clock), the finds taken bring the
	// jewelry studio's speech and the arrow on the SHOP, where the line waits for a JEWELRYSTUDIO bought: bought, built and its popup closed, the
	// timber given, the scoop factory's first item ends the line.
	[Fact]
	public void TheExplorerLineRebuildsTheCaveAndSendsTheScoop()
	{
		using (GameRun run = Only("ExplorerLine", 35, save => {
			save["user"]["money"] = 20000;
			// Area 20 is the bridge's area; the cave's rebuilding pays 10000 of the 20000.
			save["map"]["extend_area"] = new JsonArray(20);
		}).DevelopmentBuild()) {
			string log = run.Play(Play("wait 3", "tap 480 320", "wait 4", "drag 700 500 100 100", "wait 1", "drag 700 500 100 100", "wait 3",
				"tap 340 40", "wait 2", "tap 480 170", "wait 3"));
			Assert.Contains(Says("AKINDOSPEECH34"), log);
			Assert.Contains("[start] money: 20000 -> 10000", log);
			Assert.Equal("LetsExplorer/3", Step(run, "ExplorerLine"));

			// Two hours back is more than the hour of rebuilding, so the cave is ready at the next
			// launch.
			run.Edit(save => save["explorer"]["brokenInfo"]["extendStartTime"] = (DateTime.Now.Ticks - TimeSpan.FromHours(2).Ticks).ToString());
			log = run.Play(Play("wait 3", "tap 480 320", "wait 4"));
			Assert.Contains("[start] EXPLORERSCOOP: 0 -> 1", log);
			Assert.Equal("LetsExplorer/6", Step(run, "ExplorerLine"));

			// The debug menu's +1h, in a development build, brings the explorer back with the
			// finds.
			log = run.Play(Play("wait 3", "tap 480 355", "wait 2", "tap 380 368", "wait 10", "press DebugMenu", "wait 1", "press Time/+1h", "wait 5",
				"tap 480 355", "wait 3", "tap 780 520", "wait 4", "tap 480 320", "wait 4"));
			Assert.Contains("[start] EXPLORERSCOOP: 1 -> 0", log);
			Assert.Contains("[start] window in front: DialogExplorerItem", log);
			Assert.Contains(Says("AKINDOSPEECH36"), log);
			Assert.Contains("[start] the tutorial points at SHOP", log);
			Assert.DoesNotContain("Exception", log);
			Assert.Equal("LetsExplorer/11", Step(run, "ExplorerLine"));

			// The next launch's jewelry studio bought on the building shelf moves the step on to its popup's closing.
			log = run.Play(Play(BuyOnBuildingShelf(600)));
			// The jewelry studio costs 5000 of the 10000 left after the rebuilding.
			Assert.Contains("[start] money: 10000 -> 5000", log);
			Assert.Equal("LetsExplorer/13", Step(run, "ExplorerLine"));

			// Built, its popup closed: the explorer's timber, the arrow on the scoop factory, its popup's first item (the scoop), the
			// jewelry studio's speech and the line's end.
			log = run.Play(Play("tap 600 350", "wait 8", "tap 470 180", "wait 2", "key Escape", "wait 3", "tap 480 320", "wait 3", "tap 480 320",
				"wait 4"));
			Assert.Contains("[start] EXPLORERTIMBER: 0 -> 2", log);
			Assert.Contains("[start] the tutorial points at SCOOPFACTORY", log);
			Assert.Equal("LetsExplorer/17", Step(run, "ExplorerLine"));
			log = run.Play(Play("wait 3", "tap 480 320", "wait 3", "tap 355 535", "wait 3", "tap 480 320", "wait 3"));
			Assert.Contains("[start] the tutorial points at Button_0", log);
			Assert.DoesNotContain("Exception", log);
			Assert.StartsWith("[Quit]/", Step(run, "ExplorerLine"));
		}
	}

	// At level 2 the animals' line shows the harvest's window; once closed, its arrow goes from one grown field of the first four to the
	// next as each is harvested, and the fourth ends the step: the line goes on to the chickens' feed.
	[Fact]
	public void TheHarvestStepFollowsTheFieldsUntilTheLastIsHarvested()
	{
		using (GameRun run = Only("AnimalLine", 2, save => {
			// The first four fields' times are set to "1", which this test counts on as grown at
			// launch.
			for (int i = 0; i < 4; i++) save["field"]["time"][i] = "1";
		})) {
			string log = run.Play(Play("wait 9", "tap 780 520", "wait 3", "tap 480 344", "wait 2", "tap 560 304", "wait 2", "tap 480 264",
				"wait 2", "tap 400 304", "wait 2"));
			Assert.Contains("[start] window in front: TutorialPaper (" + GameString.GetString("CUTTUTORIALTITLE1"), log);
			Assert.Contains("[start] the tutorial points at FIELD, at 560 400", log);
			// Each field gives two wheat, so the fourth takes the count from 6 to 8.
			Assert.Contains("[start] WHEAT: 6 -> 8", log);
			Assert.DoesNotContain("Exception", log);
			Assert.StartsWith("Feedstuff/", Step(run, "AnimalLine"));
		}
	}

	// The feed's step, with the first play's hen laying and two hungry: the cat's speech, the feed's window, the arrow on the coop, then
	// on its popup's wheat, then on a hungry hen; the wheat dragged to the hens feeds them one by one, the last ends the step: the egg's
	// window, then the cat's egg speech and the line goes on.
	[Fact]
	public void TheFeedStepEndsWhenTheHungryHensAreFedOneByOne()
	{
		using (GameRun run = Only("AnimalLine", 2, save => {
			// Starts AnimalLine at the feed's step, past the harvest.
			save["tutorial"]["progress"]["AnimalLine"] = new JsonObject { ["name"] = "Feedstuff", ["subState"] = 0 };
			save["animal"]["time"][0] = "0,0,0,1," + DateTime.Now.Ticks;
			// Two wheat, one for each hungry hen: 2 -> 1 -> 0.
			save["user"]["itemcount"][(int)ItemList.WHEAT] = 2;
		})) {
			string log = run.Play(Play("wait 3"), line => line != Says("SPEECH3") ? null : new[] { "tap 480 320", "wait 8", "tap 780 520",
				"wait 8", "tap 480 200", "wait 2", "drag 370 550 480 200", "wait 2", "drag 370 550 480 200", "wait 2", "tap 800 300", "wait 8",
				"tap 780 520", "wait 4", "tap 480 320", "wait 2" });
			TutorialTests.InOrder(log, "[start] window in front: TutorialPaper (" + GameString.GetString("FEEDTUTORIALTITLE1"),
				"[start] the tutorial points at CHICKENCOOP", "[start] the tutorial points at UI", "[start] the tutorial points at the island",
				"[start] WHEAT: 2 -> 1", "[start] WHEAT: 1 -> 0", "[start] window in front: TutorialPaper (" + GameString.GetString("EGGTUTORIALTITLE1"),
				Says("SPEECH4"));
			Assert.DoesNotContain("Exception", log);
			Assert.Equal("EggComplete/0", Step(run, "AnimalLine"));
		}
	}

	// At level 5 the bee line's clerk sends the player to the SHOP: its arrow stands on the APIARY of the animals' shelf, the apiary bought
	// and placed brings the clerk's bee speech and the arrow on the BEE; the bee bought ends the purchases, and the line waits for honey.
	// The next launch, the ruby line's cat speaks of rubies and points at the bee; the bee fed and grown ends it, the bee line's arrow
	// goes to the apiary, and the honey taken there ends the bee line. The growing apiary tapped shows its grow meter, and the ruby
	// line's arrow stands on its ShortageButton.
	[Fact]
	public void TheBeeLineLeadsThroughTheApiaryAndTheBeesPurchaseToTheHoney()
	{
		using (GameRun run = Only("BeeLine", 5, save => {
			save["user"]["money"] = 2000;
			// RubyLine is cleared too, so it starts on the next launch, after the bee is bought.
			save["tutorial"]["progress"].AsObject().Remove("RubyLine");
			// Five ASTRAGALUS, of which feeding the bee takes one: 5 -> 4.
			save["user"]["itemcount"][(int)ItemList.ASTRAGALUS] = 5;
		})) {
			// Opens the SHOP and closes the window in front, the same steps for the apiary and for
			// the bee.
			string[] shop = { "tap 880 570", "wait 2", "tap 780 520", "wait 1" };
			string log = run.Play(Play(new[] { "wait 4", "tap 480 320", "wait 2" }.Concat(shop).Concat(new[] { "tap 120 510", "wait 1", "tap 630 115",
				"wait 2", "drag 520 280 600 380", "wait 1", "tap 500 270", "wait 5", "tap 480 320", "wait 3" }).Concat(shop)
				.Concat(new[] { "tap 360 510", "wait 1", "tap 630 115", "wait 3" }).ToArray()));
			Assert.Contains("[start] the tutorial points at the island, at 120 610", log);
			// The apiary costs 400 and the bee 200, from the 2000 set in the save.
			Assert.Contains("[start] money: 2000 -> 1600", log);
			Assert.Contains(Says("AKINDOSPEECH5"), log);
			Assert.Contains("[start] the tutorial points at the island, at 360 610", log);
			Assert.Contains("[start] money: 1600 -> 1400", log);
			Assert.DoesNotContain("Exception", log);
			Assert.Equal("BeeComplete2/0", Step(run, "BeeLine"));

			// Only this run needs the development build, for the debug menu's two +1h steps.
			log = run.DevelopmentBuild().Play(Play("wait 10", "tap 480 320", "wait 3", "tap 480 220", "wait 2", "drag 370 573 480 230",
				"wait 2", "tap 480 220", "wait 3", "tap 480 220", "wait 3", "press DebugMenu", "press Time/+1h", "wait 3", "press DebugMenu", "press Time/+1h", "wait 5", "tap 480 200", "wait 6"));
			Assert.Contains(Says("SPEECH19"), log);
			Assert.Contains("[start] the tutorial points at the island, at 431 340", log);
			Assert.Contains("[start] ASTRAGALUS: 5 -> 4", log);
			Assert.Contains("[start] the tutorial points at ShortageButton, at 480 334", log);
			Assert.Contains("[start] the tutorial points at the island, at 480 320", log);
			Assert.Contains("[start] HONEY: 0 -> 1", log);
			Assert.DoesNotContain("Exception", log);
			// Both lines must be over: the ruby line's and the bee line's.
			Assert.StartsWith("[Quit]/", Step(run, "RubyLine"));
			Assert.StartsWith("[Quit]/", Step(run, "BeeLine"));
		}
	}
}
