// The tutorial's main line as a new player goes through it from the start: each step from its speech or window to the next one,
// the line's progress kept in the save across a restart, and a step that the server's skip note leaves out.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

[Collection("Engine")]
public class TutorialTests
{
	static TutorialTests()
	{
		// Set once for the class, before any test runs, so the resource lookups made through
		// GameString (the expected strings in every test) read the source tree's Resources.
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(SrcDir(), "Resources"));
	}

	static string SrcDir([CallerFilePath] string path = "")
	{
		// CallerFilePath is filled in at compile time with this file's path, so
		// tests/Tutorials/TutorialTests.cs resolves two folders up and then into src, wherever the
		// tests are run from.
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "..", "src"));
	}

	// What the tutorial's cat says, as the start prints it.
	internal static string Says(string key)
	{
		// The speech's newlines become spaces so that a speech of several lines matches the one
		// log line that holds it.
		return "[start] the tutorial says: " + GameString.GetString(key, false, true).Replace("\n", " ");
	}

	// The lines given, found in the log one after another.
	internal static void InOrder(string log, params string[] order)
	{
		// Each search starts at the previous match's start, not its end, so two equal entries in a
		// row are both met by one occurrence. An empty order always passes.
		int at = 0;
		foreach (string line in order) {
			at = log.IndexOf(line, at, StringComparison.Ordinal);
			Assert.True(at >= 0, "not in order: " + line);
		}
	}

	static string Step(GameRun run)
	{
		// A missing tutorial, progress or MainLine node throws here instead of giving null.
		return (string)run.SaveData()["tutorial"]["progress"]["MainLine"]["name"];
	}

	// The welcome (ended by the back key), the sowing speech and its window, then the harvest's window: the fields are grown, so the step
	// leaves the sowing out; then the shop clerk's speech and the arrow on the shop, where the line waits for the player. A restart goes on
	// from that step.
	[Fact]
	public void TheLineGoesOnFromTheOpeningAndKeepsItsProgress()
	{
		using (GameRun run = GameRun.NewDevice()) {
			// The back key ends the welcome. TutorialStart's first two entries are skipped because
			// the wait and the key take their place.
			string log = run.Play(GameRun.FirstPlay.Concat(new[] { "wait 2", "key Escape" }).Concat(GameRun.TutorialStart.Skip(2)).ToArray());
			string[] order = { Says("SPEECH1"), "> key Escape", Says("SPEECH2"),
				"[start] window in front: TutorialPaper (" + GameString.GetString("SEEDTUTORIALTITLE1") + " | " + GameString.GetString("SEEDTUTORIALCOMMENT1") + ")",
				"[start] window in front: TutorialPaper (" + GameString.GetString("TWICECROPTUTORIALTITLE1"), Says("AKINDOSPEECH1"),
				"[start] the tutorial points at SHOP" };
			InOrder(log, order);
			Assert.DoesNotContain("Exception", log);
			// The line stops at the shop's arrow, so the save holds PurchaseField, not a later
			// step.
			Assert.Equal("PurchaseField", Step(run));

			// A second play of the same run restarts from the save. The clerk's speech must come
			// back and the welcome must not.
			string next = run.Play(GameRun.NextPlay);
			Assert.Contains(Says("AKINDOSPEECH1"), next);
			Assert.DoesNotContain(Says("SPEECH1"), next);
			Assert.Equal("PurchaseField", Step(run));
		}
	}

	// The skip note that the boot asks the server for names the welcome for every user: the line starts with the sowing.
	[Fact]
	public void AStepOnTheServersSkipNoteIsLeftOut()
	{
		using (GameRun run = GameRun.NewDevice()) {
			// The note is written into the run's data folder before the play, so it is there when
			// the boot reads it.
			File.WriteAllText(Path.Combine(run.Data, "TutorialSkipNote.json"), "{\"elements\":[{\"tutorialName\":\"Opening\",\"userIds\":[-99999]}]}");
			string log = run.Play(GameRun.FirstPlay.Append("wait 3").ToArray());
			Assert.DoesNotContain(Says("SPEECH1"), log);
			Assert.Contains(Says("SPEECH2"), log);
			// With the welcome left out, the first step saved is the sowing.
			Assert.Equal("Seed", Step(run));
		}
	}
	// The clerk's field: the SHOP's FIELD bought in the tutorial goes to the first play's preset places (ForceDispositionManager), sold by
	// four, and the line goes on with the clerk's cat (AddCat comes before the astragalus).
	[Fact]
	public void TheFieldBoughtInTheTutorialGoesToItsPlaceAndTheClerkAsksForACat()
	{
		using (GameRun run = GameRun.NewDevice()) {
			string log = run.Play(GameRun.FirstPlay.Concat(GameRun.TutorialStart)
				.Concat(new[] { "tap 880 570", "wait 2", "tap 780 520", "tap 120 470", "tap 630 115", "wait 3" }).ToArray());
			// Money starts at 500 here, and the field takes 40 of it. The clerk's cat speech is
			// looked for only after that drop.
			int bought = log.IndexOf("[start] money: 500 -> 460", StringComparison.Ordinal);
			Assert.True(bought >= 0, "the field was not bought");
			Assert.True(log.IndexOf(Says("AKINDOSPEECH3"), bought, StringComparison.Ordinal) > 0, "no clerk's cat speech");
			Assert.DoesNotContain(Says("AKINDOSPEECH4"), log);
			Assert.DoesNotContain("Exception", log);
			JsonArray fields = run.SaveData()["field"]["map_id"].AsArray();
			// All four preset places must hold a field, one for each field of the four sold.
			foreach (int place in new[] { 12, 13, 42, 43 }) Assert.Contains(fields, f => (int)f == place);
			Assert.Equal("AddCat", Step(run));
		}
	}

	// The clerk's cat: bought on the SHOP's NYANKO shelf where the arrow points, it comes down under its balloon (a tap on it hastens it),
	// the cat says a new cat has come and, put away, the clerk asks for the astragalus.
	[Fact]
	public void TheCatBoughtInTheTutorialComesUnderItsBalloon()
	{
		using (GameRun run = AtStep("AddCat")) {
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "tap 480 320", "wait 3", "tap 880 570", "wait 3", "tap 480 470", "wait 1", "tap 630 115",
				"wait 15", "tap 480 320", "wait 5", "tap 480 320", "wait 5" }).ToArray());
			// The cat costs 100 of the 500 the saved run starts with.
			string[] order = { Says("AKINDOSPEECH3"), "[start] the point is on UI/DialogSHOP/Shelves/ScrollObj/NyankoShelf/NYANKO", "[start] money: 500 -> 400",
				Says("SPEECH9"), Says("AKINDOSPEECH4") };
			InOrder(log, order);
			Assert.Equal("PurchaseAstragalus", Step(run));
		}
	}

	// PurchaseAstragalus alone on the skip note: after the clerk's cat, Seed2 shows its window and points at the first of the clerk's
	// empty fields (its field ids are the fields that the force disposition placed).
	[Fact]
	public void Seed2FollowsTheClerksCatWhenTheAstragalusIsSkipped()
	{
		using (GameRun run = GameRun.NewDevice()) {
			File.WriteAllText(Path.Combine(run.Data, "TutorialSkipNote.json"), "{\"elements\":[{\"tutorialName\":\"PurchaseAstragalus\",\"userIds\":[-99999]}]}");
			// This replays the field and the cat from a new device, so the money is 460 after the
			// field when the cat is bought.
			string log = run.Play(GameRun.FirstPlay.Concat(GameRun.TutorialStart).Concat(new[] { "tap 880 570", "wait 2", "tap 780 520", "tap 120 470",
				"tap 630 115", "wait 3", "tap 480 320", "wait 3", "tap 880 570", "wait 3", "tap 480 470", "wait 1", "tap 630 115", "wait 15", "tap 480 320",
				"wait 5", "tap 480 320", "wait 11", "tap 780 520", "wait 3" }).ToArray());
			string[] order = { "[start] money: 460 -> 360", Says("SPEECH9"), "[start] window in front: TutorialPaper (" + GameString.GetString("ASTRAGALUSSEEDTUTORIALTITLE1"),
				"[start] the tutorial points at FIELD, at 480 440" };
			InOrder(log, order);
			Assert.DoesNotContain(Says("AKINDOSPEECH4"), log);
			Assert.DoesNotContain("Exception", log);
			Assert.Equal("Seed2", Step(run));
		}
	}

	// A saved main line at the given step, the order shop open.
	static GameRun AtStep(string step, Action<JsonObject> change = null)
	{
		return GameRun.Saved(save => {
			// subState 0 puts the step at its start. The order shop is opened for every saved run.
			save["tutorial"]["progress"]["MainLine"] = new JsonObject { ["name"] = step, ["subState"] = 0 };
			save["ordershop"]["opened"] = true;
			// The change runs last, so it can override the step and the order shop as well.
			change?.Invoke(save);
		}, true);
	}

	// The order step, played to its end: the cat's speech, a visitor walks to the counter and the arrow points at the order shop (the run
	// goes on until it does); the visitor tapped opens the order window under the visitor's speech, put away by a tap, then the window that
	// explains orders over it; closed, the player's three wheat and two corn (the harvest's) fill the order, which pays, and the line goes
	// on with the bakery.
	[Fact]
	public void TheOrderStepIsPlayedToItsEnd()
	{
		using (GameRun run = AtStep("Order", save => {
			// Five wheat, though the order takes three, so the order can be filled.
			save["user"]["itemcount"][(int)ItemList.WHEAT] = 5;
			save["user"]["itemcount"][(int)ItemList.CORN] = 2;
		})) {
			// The rest of the play is added only when the arrow's line shows up, because the
			// visitor's place is known only from that line.
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "tap 480 320", "wait 20" }).ToArray(), line => {
				Match arrow = Regex.Match(line, @"^\[start\] the tutorial points at the island, at (-?\d+) (-?\d+)");
				if (!arrow.Success) return null;
				// The visitor is tapped at a fixed offset from the arrow's point. For example, an
				// arrow at 300 600 gives a tap at 480 320.
				int x = int.Parse(arrow.Groups[1].Value) + 180, y = int.Parse(arrow.Groups[2].Value) - 280;
				// Three taps at 180 120 give the three wheat, and two at 445 120 give the two
				// corn.
				return new[] { "tap " + x + " " + y, "wait 3", "tap 480 320", "wait 8", "tap 780 520", "wait 3",
					"tap 180 120", "wait 1", "tap 180 120", "wait 1", "tap 180 120", "wait 1", "tap 445 120", "wait 1", "tap 445 120", "wait 8" };
			});
			string[] order = { Says("SPEECH7"), "[start] window in front: DialogShopOrder", Says("SPEECH8"),
				"[start] window in front: TutorialPaper (" + GameString.GetString("ORDERTUTORIALTITLE1"), "[start] money: 500 -> 530" };
			InOrder(log, order);
			Assert.Equal("Bakery", Step(run));
		}
	}

	// The bakery bought from the SHOP's building shelf where the clerk's arrow points goes to its preset place, and the clerk gives a
	// trampoline to put from the SHOP (refused where it can't stand, then put); the SHOP's next one comes on the move-assist, on which the
	// clerk tells how to move things and its window explains it; the cat's speech 10, the next one declined; the bakery's building done
	// (the debug menu's hour), the cat asks for bread, the arrow points at the bakery, its popup's window, the bread and the CookButton:
	// the bread bakes from three wheat and the cat says so.
	[Fact]
	public void TheBakeryBoughtInTheTutorialIsBuiltAndBakesBread()
	{
		// DevelopmentBuild makes the debug menu available, which the test uses to add an hour to
		// the building. Five wheat go in, and three are used by the bread.
		using (GameRun run = AtStep("Bakery", save => save["user"]["itemcount"][(int)ItemList.WHEAT] = 5).DevelopmentBuild()) {
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "tap 480 320", "wait 3", "tap 880 570", "wait 3", "tap 600 470", "wait 1", "tap 630 115",
				"wait 3", "tap 480 320", "wait 3", "tap 480 320", "wait 3", "tap 880 570", "wait 3", "tap 120 210", "wait 1", "tap 630 115", "wait 3",
				"drag 520 280 600 380", "wait 1", "tap 500 270", "wait 2", "drag 600 380 700 250", "wait 1", "tap 600 140", "wait 3", "tap 480 320", "wait 8",
				"tap 780 520", "wait 3", "tap 480 320", "wait 3", "tap 480 270", "wait 3", "press DebugMenu", "press Time/+1h", "wait 5", "tap 480 320", "wait 3",
				"tap 480 200", "wait 8", "tap 480 170", "wait 5", "tap 780 520", "wait 3", "tap 355 535", "wait 2", "tap 480 170", "wait 5", "tap 480 320", "wait 3" }).ToArray());
			// The bakery costs 200 of the 500. The wheat count going from 5 to 2 is the bread's
			// three wheat.
			string[] order = { Says("AKINDOSPEECH8"), "[start] the point is on UI/DialogSHOP/Shelves/ScrollObj/BuildingShelf0/BAKERY", "[start] money: 500 -> 300",
				Says("AKINDOSPEECH9"), "[start] the point is on UI/DialogSHOP/Shelves/ScrollObj/DecoPartShelf/TRAMPOLINE", "[start] the island says: ここに置こう",
				Says("AKINDOSPEECH10"), "[start] window in front: TutorialPaper (" + GameString.GetString("MOVETUTORIALTITLE1"), Says("SPEECH10"),
				"[start] the point is on UI/AssistButtons/ButtonsParent/CancelButton", Says("SPEECH12"), "[start] the tutorial points at BAKERY",
				"[start] window in front: TutorialPaper (" + GameString.GetString("PROCESSTUTORIALTITLE1"), "[start] the tutorial points at Button_0",
				"[start] the tutorial points at CookButton, at 480 280", "[start] WHEAT: 5 -> 2", Says("SPEECH11") };
			InOrder(log, order);
			Assert.Equal("Ax", Step(run));
		}
	}

	// The axe and the pickaxe (the debug menu's, as an order's visitor would bring them): the arrow on the first area's tree, its popup's AX
	// dragged onto it fells it; then the rock by the fields, broken by the PICKAX; two visitors come and the order form ends the main line.
	[Fact]
	public void TheAxFellsTheTreeAndTheMainLineEndsWithTheOrderForm()
	{
		// The axe and the pickaxe come from the debug menu, so a development build is needed.
		using (GameRun run = AtStep("Ax").DevelopmentBuild()) {
			string log = run.Play(GameRun.NextPlay.Concat(new[] { "press DebugMenu", "press Item/PICK&AX 999", "wait 5", "tap 480 320", "wait 5",
				"drag 340 530 480 320", "wait 5", "tap 480 320", "wait 3", "drag 340 490 480 320", "wait 20" }).ToArray(), line => line != Says("SPEECH14") ? null
				: new[] { "tap 480 320", "wait 2", "tap 880 100", "wait 3", "tap 480 320", "wait 3", "tap 780 520", "wait 3", "tap 780 520", "wait 3" });
			string[] order = { "[start] the tutorial points at TREE1", "[start] the tutorial points at AX", "[start] AX: 999 -> 998",
				"[start] the tutorial points at ROCK", "[start] the tutorial points at PICKAX", "[start] PICKAX: 999 -> 998", Says("SPEECH14"),
				"[start] window in front: DialogOrderLine", Says("SPEECH15"), "[start] window in front: TutorialPaper (" + GameString.GetString("PARTINGTUTORIALTITLE1") };
			InOrder(log, order);
			// The felled tree's timber is counted about when the arrow moves on to the rock: before it or, on a busy machine, after it.
			Assert.Contains("[start] EXPLORERTIMBER: 0 -> 1", log);
			// "[Quit]" is the name the save holds once the main line is over.
			Assert.Equal("[Quit]", Step(run));
		}
	}

	// The order form, the main line's last step: two visitors come, the cat's speech and the arrow on the order list's button; the list
	// opened, the next speech and, the list closed, the window that explains it; closed, the line is over, kept so in the save.
	[Fact]
	public void TheOrderFormEndsTheMainLine()
	{
		using (GameRun run = AtStep("UnlockOrderFormButton")) {
			string log = run.Play(GameRun.NextPlay, line => line != Says("SPEECH14") ? null : new[] { "tap 480 320", "wait 2", "tap 880 100",
				"wait 3", "tap 480 320", "wait 3", "tap 780 520", "wait 3", "tap 780 520", "wait 3" });
			string[] order = { Says("SPEECH14"), "[start] the tutorial points at OrderLine", "[start] window in front: DialogOrderLine", Says("SPEECH15"),
				"[start] window in front: TutorialPaper (" + GameString.GetString("PARTINGTUTORIALTITLE1") };
			InOrder(log, order);
			Assert.Equal("[Quit]", Step(run));
		}
	}
}
