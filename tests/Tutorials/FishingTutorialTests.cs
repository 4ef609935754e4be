// The fishing tutorial's lines and the Funassyi line as a player goes through them from the start: LetsFishing from the broken point
// to the first cast, its progress kept across a restart; the lost bait's line, which waits for LetsFishing, to the bait factory's
// first bait; the Funassyi line, locked below its level, through its speeches to its end; the golden fish line to the golden fish caught;
// the fish order line from a catch to its customer's order filled.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>
/// In the "Engine" collection: never run alongside the other engine tests.
/// </summary>
[Collection("Engine")]
public class FishingTutorialTests
{
	// GameString reads the resources that TutorialTests points at.
	static FishingTutorialTests()
	{
		// Runs TutorialTests' static constructor even if that class has not been touched yet, so
		// GameString is set up before the first Says or Window. The constructor runs at most once.
		RuntimeHelpers.RunClassConstructor(typeof(TutorialTests).TypeHandle);
	}

	static string Says(string key)
	{
		return TutorialTests.Says(key);
	}

	static string Window(string title)
	{
		// The bracket is left open so that the title alone matches, whatever follows it in the
		// log.
		return "[start] window in front: TutorialPaper (" + GameString.GetString(title);
	}

	static JsonNode Progress(GameRun run, string line)
	{
		return run.SaveData()["tutorial"]["progress"][line];
	}

	// A save past the tutorial (GameRun.PastTutorial) but for the line given: it starts when its level comes.
	static void Open(JsonObject save, string line)
	{
		// Nothing is removed if the save has no entry for the line.
		save["tutorial"]["progress"].AsObject().Remove(line);
	}

	// A device at level 30 whose first area is extended, its save changed further.
	static GameRun Level30(Action<JsonObject> change)
	{
		return GameRun.Saved(save => {
			save["user"]["lv"] = 30;
			save["map"]["extend_area"] = new JsonArray(0, 1, 2, 3, 4);
			change(save);
		});
	}

	// The fishing point rebuilt, FISHROD1 equipped with five uses left.
	static void Rebuilt(JsonObject save)
	{
		save["fishing"]["brokenInfo"]["hasExtended"] = true;
		save["fishing"]["useRod"] = "FISHROD1";
		save["fishing"]["rod"]["FISHROD1"] = new JsonObject { ["isBuy"] = true, ["count"] = 5, ["hasTapped"] = true, ["time"] = "" };
	}

	static void Expect(string log, params string[] order)
	{
		TutorialTests.InOrder(log, order);
		Assert.DoesNotContain("Exception: System.NullReferenceException", log);
	}

	// The clerk points at the broken point; the player rebuilds it (a restart while it is built goes on from there); built, the clerk
	// gives a rod and bait, the how-to window, the arrow on the point: its bucket, the bait, the fight's window, the sea: the line ends.
	[Fact]
	public void LetsFishingGoesFromTheBrokenPointToTheFirstCast()
	{
		using (GameRun run = Level30(save => {
			Open(save, "LetsFishing");
			save["user"]["money"] = 20000;
		})) {
			// The second tap pays for the rebuilding: money goes from 20000 to 10000.
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "wait 3", "tap 480 320", "wait 3", "tap 480 320", "wait 2", "tap 480 170", "wait 2" }).ToArray());
			Expect(log, Says("AKINDOSPEECH17"), "[start] the tutorial points at BrokenFishingPoint", "DialogBuildingExtend", "[start] money: 20000 -> 10000");
			Assert.Equal("LetsFishing", (string)Progress(run, "LetsFishing")["name"]);
			// The line stays in LetsFishing while the point is being built; the restart below must
			// go on from this step.
			Assert.Equal(2, (int)Progress(run, "LetsFishing")["subState"]);

			run.Edit(save => {
				JsonNode broken = save["fishing"]["brokenInfo"];
				// The build's start moves back 61 seconds, so the build is finished by the next
				// launch.
				broken["extendStartTime"] = (long.Parse((string)broken["extendStartTime"]) - 61 * TimeSpan.TicksPerSecond).ToString();
			});
			log = run.Play(GameRun.NextPlay.Concat(new[] { "wait 3", "tap 480 320", "wait 6", "tap 780 520", "wait 4", "tap 860 160", "wait 2",
				"tap 480 380", "wait 10", "tap 780 520", "wait 3", "tap 233 320", "wait 2" }).ToArray());
			Expect(log, Says("AKINDOSPEECH18"), Window("FISHINGTUTORIALTITLE1"), "> tap 860 160",
				"[start] the tutorial points at FISHBAIT1", Window("FISHINGBATTLETUTORIALTITLE1"), "[start] the tutorial points at SeaCollider");
			// The clerk's first speech does not come again after the restart.
			Assert.DoesNotContain(Says("AKINDOSPEECH17"), log);
			Assert.Equal("[Quit]", (string)Progress(run, "LetsFishing")["name"]);
			Assert.Equal("FISHROD1", (string)run.SaveData()["fishing"]["useRod"]);
		}
	}

	// Past LetsFishing, with no bait: the bait's caution closed brings the clerk's speech and the arrow on the bait factory; its popup's
	// first good and the cook button make bait and end the line.
	[Fact]
	public void TheLostBaitLineTeachesTheBaitFactoryAfterLetsFishing()
	{
		using (GameRun run = Level30(save => {
			Open(save, "FishingLostBait");
			Rebuilt(save);
			// No bait at all brings the bait's caution that opens the line.
			save["user"]["itemcount"][(int)ItemList.FISHBAIT1] = 0;
			// The first bait takes 2 of these 5 wheat: 5 -> 3.
			save["user"]["itemcount"][(int)ItemList.WHEAT] = 5;
		})) {
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "wait 3", "tap 160 160", "wait 2", "tap 480 380", "wait 2", "tap 780 520", "wait 4",
				"tap 480 320", "wait 6", "tap 480 250", "wait 3", "tap 280 600", "wait 2", "tap 480 170", "wait 3" }).ToArray());
			Expect(log, "[start] window in front: DialogCaution", Says("AKINDOSPEECH19"), "[start] the tutorial points at FISHBAITFACTORY",
				"[start] the tutorial points at Button_0", "[start] WHEAT: 5 -> 3");
			Assert.Equal("[Quit]", (string)Progress(run, "FishingLostBait")["name"]);
		}
	}

	// Below level 27 the Funassyi line waits; at 27, with the event on (ServerStatus.json) and the pears gathered, each speech put away
	// brings the next, Funa's then the pear's, to the line's end.
	[Fact]
	public void TheFunassyiLineWaitsForItsLevelThenSpeaksToItsEnd()
	{
		using (GameRun run = GameRun.Saved(save => {
			Open(save, "Funassyi");
			save["user"]["lv"] = 26;
			// The pears are set already at level 26, so only the level holds the line back there.
			save["user"]["itemcount"][(int)ItemList.PEARFUNASSYITOTAL] = 2740;
		})) {
			// 34 taps, 1.5 seconds apart, are enough to put away every speech up to the line's
			// end.
			string[] taps = Enumerable.Range(0, 34).SelectMany(i => new[] { "tap 480 320", "wait 1.5" }).ToArray();
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "wait 3", "tap 480 320", "wait 3" }).ToArray());
			// At level 26 the line must not start at all.
			Assert.DoesNotContain(Says("FUNASSYISPEECH1"), log);

			run.Edit(save => save["user"]["lv"] = 27);
			log = run.Play(GameRun.NextPlay.Concat(new[] { "wait 3" }).Concat(taps).ToArray());
			Expect(log, Says("FUNASSYISPEECH1"), Says("SPEECH37"), Says("FUNASSYISPEECH2"), Says("SPEECH38"), Says("FUNASSYISPEECH15"), Says("SPEECH53"));
			Assert.Equal("[Quit]", (string)Progress(run, "Funassyi")["name"]);
		}
	}

	// At fishing level 2 with 15 experience the line turns the sea golden: the bait brings golden fish, and the one caught ends it.
	[Fact]
	public void TheGoldenFishLineEndsWithTheGoldenFishCaught()
	{
		using (GameRun run = Level30(save => {
			Open(save, "FishingGoldenFish");
			Rebuilt(save);
			save["fishing"]["level"] = 2;
			save["fishing"]["exp"] = 15;
			save["user"]["itemcount"][(int)ItemList.FISHBAIT1] = 2;
		})) {
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "wait 3", "tap 160 160", "wait 2", "tap 480 380" }).ToArray(),
				FishingTests.Fight(caught => new[] { "wait 5" }));
			Expect(log, "[start] FISHBAIT1: 2 -> 1", "[start] FISHFISHGOLD1: 0 -> 1");
			Assert.Equal("[Quit]", (string)Progress(run, "FishingGoldenFish")["name"]);
		}
	}

	// With the fish of order 3750 kept, the next catch brings the clerk's speech and the customer; the order window's three fish fill the
	// order, which ends the line (FishingOrderComplete). The cat sent to the point may come from the far side of the island: the sea is
	// touched once it stands there (a touch before is lost).
	[Fact]
	public void TheFishOrderLineEndsWithTheCustomersOrderFilled()
	{
		using (GameRun run = Level30(save => {
			Open(save, "FishingOrder");
			Rebuilt(save);
			save["fishing"]["level"] = 2;
			// (A golden fish, caught just now, does not come again today: its 20 experience would bring the level-up window first.)
			save["fishing"]["rareFishLastTime"] = DateTime.Now.Ticks;
			// One bait for the single cast, and one of each of the order's three fish.
			foreach (ItemList item in new[] { ItemList.FISHBAIT1, ItemList.FISHFISHHAKOFUGU, ItemList.FISHFISHSABA, ItemList.FISHFISHKATAKUCHIIWASHI })
				save["user"]["itemcount"][(int)item] = 1;
		})) {
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "wait 3", "tap 160 160", "wait 2", "tap 480 380" }).ToArray(),
				FishingTests.Fight(caught => new[] { "wait 8", "tap 480 320", "wait 20", "tap 180 120", "wait 1", "tap 380 120", "wait 1", "tap 580 120", "wait 30" }));
			// (The catch may be one of the order's fish: the order takes one of them, from whatever count.)
			Expect(log, Says("SPEECH25"), "[start] window in front: DialogShopOrder", "[start] FISHFISHHAKOFUGU: ", "[start] money: 500 -> ");
			Assert.Equal("[Quit]", (string)Progress(run, "FishingOrder")["name"]);
		}
	}
}
