// The fishing part, played from the start: the broken point rebuilt, two catches with their fights and results, the fishing
// level-up, a broken rod, a fish that gets away and no bait with their cautions, the rod box's repair shortened with rubies and
// another rod equipped, the fish dictionary and its achievements paid by the server once; and the rules of a catch's achievements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FishingTests
{
	// The island's fishing point, in the start's scene and camera: the broken point, the bait bucket, the rod box, the dictionary;
	// the bait in its popup, the sea once the cat stands at the point; the result's and a window's close buttons.
	const string Broken = "tap 80 200", Bucket = "tap 160 160", RodBox = "tap 240 200", Book = "tap 240 280", Bait = "tap 480 380",
		Sea = "tap 234 222", ResultClose = "tap 680 70", Close = "tap 780 520";

	// A device at level 30 whose first area is extended, its save changed further.
	static GameRun Level30(Action<JsonObject> change)
	{
		return GameRun.Saved(save => {
			save["user"]["lv"] = 30;
			save["map"]["extend_area"] = new JsonArray(0, 1, 2, 3, 4);
			change(save);
		});
	}

	// Its point rebuilt, with its bait and rods (name, uses left), the first equipped.
	static GameRun Rebuilt(int bait, Action<JsonObject> change, params (string name, int count)[] rods)
	{
		return Level30(save => {
			save["fishing"]["brokenInfo"]["hasExtended"] = true;
			save["user"]["itemcount"][(int)ItemList.FISHBAIT1] = bait;
			save["fishing"]["useRod"] = rods[0].name;
			foreach (var rod in rods)
				save["fishing"]["rod"][rod.name] = new JsonObject { ["isBuy"] = true, ["count"] = rod.count, ["hasTapped"] = true, ["time"] = "" };
			change(save);
		});
	}

	// A cast: the bait from the popup (the cat comes to the point when none is there), the sea touched, the fish biting within seconds.
	static IEnumerable<string> Cast(bool catComes)
	{
		return new[] { Bait, catComes ? "wait 10" : "wait 3", Sea, "wait 5" };
	}

	// A launch's answer for a player who fishes, the bait chosen: the cat come to the point (the fishing music), the sea touched; the bite
	// (the bait used) starts the fight, a tap every 0.7 s until the catch (the fish's line), whose result is closed; then caught answers
	// with the catches so far (none: waits on). At most 300 waits.
	public static Func<string, string[]> Fight(Func<int, string[]> caught)
	{
		int bites = 0, catches = 0, answered = 0, waits = 0;
		bool came = false, cast = false;
		return line => {
			// The prefix "[start] FISHBAIT1: " is 19 characters long, so what is left is "before
			// -> after". For example, "2 -> 1" splits into ["2", "1"].
			string[] bait = line.StartsWith("[start] FISHBAIT1: ") ? line.Substring(19).Split(" -> ") : null;
			came |= line.EndsWith(" plays BGM_Fishing_DL");
			// A bite counts only when the bait count falls. The level-up's gift of bait (1 -> 21)
			// raises it, so it is not taken for a bite.
			bites += bait != null && int.Parse(bait[1]) < int.Parse(bait[0]) ? 1 : 0;
			// A FISHFISH line is a catch only while a bite is still open, so no more catches are
			// counted than there were bites.
			catches += line.StartsWith("[start] FISHFISH") && bites > catches ? 1 : 0;
			// Only the "> wait 0" that ends each answer is answered, so every answer ends in "wait
			// 0" to keep the loop going. An answer without it (as in the last catch's) ends the
			// play. The 301st wait gets no answer.
			if (line != "> wait 0" || ++waits > 300) return null;
			// This cast happens once, when the cat first reaches the point. Later casts come from
			// caught's answers.
			if (came && !cast) {
				cast = true;
				return new[] { "wait 3", Sea, "wait 0" };
			}
			// The result of a new catch is closed first. Then caught gets the catch's number,
			// counting from 1.
			if (catches > answered) return new[] { "wait 3", ResultClose }.Concat(caught(++answered)).ToArray();
			// While a bite has no catch yet, the fight is tapped. Otherwise the answer only waits
			// half a second.
			return bites > catches ? new[] { "tap 480 320", "wait 0.7", "wait 0" } : new[] { "wait 0.5", "wait 0" };
		};
	}

	static string Play(GameRun run, params IEnumerable<string>[] parts)
	{
		// The launch's NextPlay lines come first, then each part in the order given.
		return run.Play(parts.Aggregate(GameRun.NextPlay.AsEnumerable(), (all, part) => all.Concat(part)).ToArray());
	}

	static JsonNode Fishing(GameRun run) { return run.SaveData()["fishing"]; }

	// The server stand-in's user of the device, changed.
	static void ChangeServerUser(GameRun run, Action<JsonNode> change)
	{
		// The first user is the one of this device.
		JsonArray users = run.Server();
		change(users[0]);
		File.WriteAllText(Path.Combine(run.Data, "GameServer.json"), users.ToJsonString());
	}

	[Fact]
	public void TheBrokenPointIsRebuiltForItsPriceAfterItsTime()
	{
		// Short of coins: the rebuild's caution tells how many more.
		using (GameRun poor = Level30(save => save["user"]["money"] = 9000)) {
			// 9000 coins against the price of 10000 leaves 1000 short, and no money is taken.
			string log = Play(poor, new[] { Broken, "wait 2", "tap 480 170", "wait 2" });
			Assert.Contains("[start] window in front: DialogBuildingExtend (10000 | 拡張 | 釣り場を再建しますか？", log);
			Assert.Contains("コインが1000枚足りません", log);
			Assert.DoesNotContain("[start] money:", log);
		}
		using (GameRun run = Level30(save => save["user"]["money"] = 20000)) {
			string log = Play(run, new[] { Broken, "wait 2", "tap 480 170", "wait 10", "pause" });
			Assert.Contains("[start] money: 20000 -> 10000", log);
			JsonNode broken = Fishing(run)["brokenInfo"];
			Assert.False((bool)broken["hasExtended"]);
			long started = long.Parse((string)broken["extendStartTime"]);
			Assert.NotEqual(0, started);

			// Its minute gone by (the save's clock set back), the builder cats are done and the point stands: its bucket is touched.
			JsonObject prefs = run.Prefs();
			JsonObject save = run.SaveData();
			// The start is set back 61 s, one second past the minute: 61 × 10,000,000 ticks.
			save["fishing"]["brokenInfo"]["extendStartTime"] = (started - 61 * TimeSpan.TicksPerSecond).ToString();
			// The save is kept as a JSON string in the prefs' "savedata", and the prefs file is
			// rewritten for the next launch.
			prefs["savedata"] = save.ToJsonString();
			File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.json"), prefs.ToJsonString());
			log = Play(run, new[] { Bucket, "wait 2", "pause" });
			Assert.Contains("[start] the point is on Game/FishingPointLocater/FishingPoint/Bucket", log);
			Assert.True((bool)Fishing(run)["brokenInfo"]["hasExtended"]);
		}
	}

	// At fishing level 4 a catch reaches level 5; the rod has two uses. Each cast awaits what the start prints: the cat come to the point
	// (the fishing music), the bite (the bait used: the fight, tapped) and the catch.
	[Fact]
	public void TwoCatchesRaiseTheFishingLevelAndBreakTheRod()
	{
		// The bait is 2, one for each catch. The rod's 2 uses run out with the second catch.
		using (GameRun run = Rebuilt(2, save => { save["fishing"]["level"] = 4; save["fishing"]["exp"] = 79; }, ("FISHROD1", 2))) {
			// The level-up window gives the level's bait; closed, the popup is back for the next bait. The rod's last use: the broken rod's
			// window, then its caution at the next bait.
			string log = run.Play(GameRun.NextPlay.Concat(new[] { Bucket, "wait 2", Bait }).ToArray(), Fight(caught => caught == 1
				? new[] { "wait 5", Close, "wait 5", Bait, "wait 3", Sea, "wait 0" } : new[] { "wait 5", Close, "wait 5", Bait, "wait 2", Close, "wait 2" }));
			Assert.Contains("[start] FISHBAIT1: 2 -> 1", log);
			Assert.Contains("[start] window in front: DialogFishingLevelUp", log);
			// The level-up gives 20 bait (1 -> 21). The second cast then uses one of them.
			Assert.Contains("[start] FISHBAIT1: 1 -> 21", log);
			Assert.Contains("[start] FISHBAIT1: 21 -> 20", log);
			Assert.Equal(2, log.Split('\n').Count(line => line.StartsWith("[start] FISHFISH")));
			Assert.Contains("[start] window in front: DialogFishingBroken", log);
			Assert.Contains("[start] window in front: DialogCaution (竹の竿がこわれています | 竿箱で修理しよう)", log);

			JsonNode fishing = Fishing(run);
			Assert.Equal(5, (int)fishing["level"]);
			Assert.Equal(0, (int)fishing["rod"]["FISHROD1"]["count"]);
			JsonObject records = fishing["record"].AsObject();
			Assert.Equal(2, records.Sum(record => (int)record.Value["count"]));
			// The result shows the achievements that a catch reached: none is left unseen (1).
			Assert.DoesNotContain(records, record => new[] { "achieve1_state", "achieve2_state", "achieve3_state" }.Any(a => (int)record.Value[a] == 1));
		}
	}

	// At fishing level 6 a catch reaches level 7, which puts the sushi shop on the SHOP's building shelf at the next launch (the
	// window scrolled to its top); bought and placed, built, its popup makes yellowtail sushi from the fish and rice, and not egg
	// sushi from one egg.
	[Fact]
	public void FishingLevel7BringsTheSushiShopThatMakesSushi()
	{
		using (GameRun run = Rebuilt(1, save => {
			save["fishing"]["level"] = 6;
			save["fishing"]["exp"] = 319;
			save["user"]["money"] = 20000;
			save["user"]["itemcount"][(int)ItemList.RICE] = 5;
			save["user"]["itemcount"][(int)ItemList.FISHFISHBURI] = 1;
			save["user"]["itemcount"][(int)ItemList.EGG] = 1;
		}, ("FISHROD1", 5))) {
			// This answer has no "wait 0", so the play stops after the one catch.
			string log = run.Play(GameRun.NextPlay.Concat(new[] { Bucket, "wait 2", Bait }).ToArray(), Fight(caught => new[] { "wait 5", Close, "wait 2" }));
			Assert.Contains("[start] window in front: DialogFishingLevelUp (7 | 伝説の漁師)", log);
			Assert.Equal(7, (int)Fishing(run)["level"]);

			// Six drags scroll the shelf until the sushi shop shows.
			log = Play(run, new[] { "tap 880 570", "wait 3" }, Enumerable.Repeat(new[] { "drag 480 450 480 100", "wait 3" }, 6).SelectMany(drag => drag),
				new[] { "tap 600 170", "wait 1", "tap 630 115", "wait 2", "drag 520 280 600 380", "wait 1", "tap 500 270", "wait 3" });
			Assert.Contains("[start] the point is on UI/DialogSHOP/Shelves/ScrollObj/BuildingShelf1/SUSHISHOP/ShopItemIcon", log);
			// The sushi shop costs 5000: 20000 -> 15000.
			Assert.Contains("[start] money: 20000 -> 15000", log);

			run.Edit(save => ShopTests.Facility(save, "19,1,False," + ShopTests.Ago(120)));
			// The count is read after the catch rather than taken as the 1 set, since the catch
			// may have added to it.
			int buri = (int)run.SaveData()["user"]["itemcount"][(int)ItemList.FISHFISHBURI];
			log = Play(run, new[] { "tap 600 320", "wait 8", "tap 480 180", "wait 2", "tap 670 535", "wait 1", "tap 480 170", "wait 1", Close, "wait 1",
				"tap 280 535", "wait 1", "tap 480 170", "wait 1", "pause" });
			// One egg falls short, so the egg sushi is refused with this caution.
			Assert.Contains("[start] window in front: DialogCaution (1 | 材料が足りません", log);
			// The yellowtail sushi takes two rice (5 -> 3) and one yellowtail.
			Assert.Contains("[start] RICE: 5 -> 3", log);
			Assert.Contains("[start] FISHFISHBURI: " + buri + " -> " + (buri - 1), log);
			Assert.Contains("19,0," + (int)ItemList.SUSHIBURI, run.SaveData()["facility"]["item"].AsArray().Select(i => (string)i));
		}
	}

	// The bamboo rod broken, the other one whole: the repair shortened with the server's rubies, the other rod equipped, the one bait
	// cast without a tap of the fight, and no bait left.
	[Fact]
	public void TheRodBoxRepairsForRubiesAndEquipsAnotherRod()
	{
		// The bamboo rod has no uses left. The second rod has 20.
		using (GameRun run = Rebuilt(1, save => { }, ("FISHROD1", 0), ("FISHROD2", 20))) {
			// Five rubies on the server; the shortened repair takes 2, leaving 3.
			ChangeServerUser(run, user => user["Gold"] = 5);
			string log = Play(run,
				new[] { RodBox, "wait 2", "tap 355 535", "wait 1", "tap 480 170", "wait 3", "tap 630 90", "wait 2", "tap 480 170", "wait 4" },
				new[] { "tap 605 535", "wait 1", "tap 480 170", "wait 3" }, Cast(true),
				new[] { "wait 60", Close, "wait 3", Bait, "wait 2", Close, "wait 2", "pause" });
			Assert.Contains("[start] the point is on UI/FishingRodPopUp/Info/RepairButton", log);
			Assert.Contains("[start] window in front: DialogUseRuby (ルビー2個で竿の修理を終わらせますか？ | 2 |", log);
			Assert.Contains("[start] ruby: 5 -> 3", log);
			Assert.Contains("[start] FISHBAIT1: 1 -> 0", log);
			// No tap of the fight is made, so the fish gets away and nothing is caught.
			Assert.DoesNotContain("[start] FISHFISH", log);
			Assert.Contains("に逃げられた | もう一度チャレンジしよう)", log);
			Assert.Contains("[start] window in front: DialogCaution (0 | エサがありません | エサ工房でエサを作ろう)", log);

			JsonNode fishing = Fishing(run);
			Assert.Equal("FISHROD2", (string)fishing["useRod"]);
			// The repaired rod comes back with 10 uses and no repair time left.
			Assert.Equal(10, (int)fishing["rod"]["FISHROD1"]["count"]);
			Assert.Equal("", (string)fishing["rod"]["FISHROD1"]["time"]);
			// The one cast used a single use of the equipped rod: 20 -> 19.
			Assert.Equal(19, (int)fishing["rod"]["FISHROD2"]["count"]);
			Assert.Equal(3, (int)run.Server()[0]["Gold"]);
		}
	}

	// Two fish whose catches reached an achievement: the stingray's was paid before (on the server), the yellowtail's not.
	[Fact]
	public void TheDictionaryShowsAFishAndTheServerPaysItsAchievementOnce()
	{
		// Each record has one achievement at state 2 and the rest at 0.
		JsonObject Record(string achieve) => new JsonObject { ["count"] = 1, ["size"] = 25, ["achieve1_state"] = 0, ["achieve2_state"] = 0,
			["achieve3_state"] = 0, ["isNew"] = false, [achieve] = 2 };
		using (GameRun run = Level30(save => {
			save["fishing"]["brokenInfo"]["hasExtended"] = true;
			save["fishing"]["record"] = new JsonObject { ["FISHFISHAKAEI"] = Record("achieve3_state"), ["FISHFISHBURI"] = Record("achieve1_state") };
		})) {
			// The server already holds the stingray's third achievement as paid ("item:number").
			// The yellowtail's first is not held.
			ChangeServerUser(run, user => user["FishAchievements"] = new JsonArray((int)ItemList.FISHFISHAKAEI + ":3"));
			// The presents are counted first, so the test can check that exactly one is added.
			int presents = run.Server()[0]["Presents"].AsArray().Count;
			string log = Play(run, new[] { Book, "wait 3", "tap 160 470", "wait 3", Close, "wait 2", Close, "wait 2", "tap 320 470", "wait 3", Close, "wait 2", "pause" });
			Assert.Contains("[start] window in front: DialogFishDictionary", log);
			Assert.Contains("[start] window in front: DialogFishingAchieveAccept (この実績のごほうびは受け取り済みです)", log);
			Assert.Contains("[start] window in front: DialogFishDictionaryDetail (アカエイ |", log);
			Assert.Contains("25</color>cm", log);
			Assert.Contains("ミスなしで釣る", log);
			Assert.Contains("[start] window in front: DialogFishingAchieveAccept (実績達成！", log);

			JsonNode user = run.Server()[0];
			Assert.Equal(presents + 1, user["Presents"].AsArray().Count);
			Assert.Contains((int)ItemList.FISHFISHBURI + ":1", user["FishAchievements"].AsArray().Select(a => (string)a));
			JsonNode records = Fishing(run)["record"];
			// Both end at state 3, the paid one included.
			Assert.Equal(3, (int)records["FISHFISHAKAEI"]["achieve3_state"]);
			Assert.Equal(3, (int)records["FISHFISHBURI"]["achieve1_state"]);
		}
	}

	// The rules a catch's achievements follow, by their kind: the count, the size, the rod, no miss; one reached stays as it is.
	[Fact]
	public void AchievementsFollowTheirKind()
	{
		// Resources.Load reads from the source's Resources folder. The engine is reset before and
		// after, so other tests in the "Engine" collection start clean.
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(SrcDir(), "Resources"));
		UnityEngine.Engine.Reset();
		try {
			GameObject holder = new GameObject("GameController");
			holder.SetActive(false);
			GameController.sInstance = holder.AddComponent<GameController>();
			GameController.sInstance.m_ItemList = Resources.Load<ItemListParam>("ItemListParam.param");
			// The item table is built by a private method, reached through reflection.
			typeof(GameController).GetMethod("_InitializeItemTable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(GameController.sInstance, null);
			FishListParam.InnerClass info = new FishListParam.InnerClass {
				Name = ItemList.FISHFISHAKAEI, Achieve1 = FishingAchievementType.COUNT, Achieve1Value = "2",
				Achieve2 = FishingAchievementType.ROD, Achieve2Value = "FISHROD1", Achieve3 = FishingAchievementType.NOMISS };
			FishingModel.FishRecord record = new FishingModel.FishRecord { count = 1, size = 30f };
			// This catch has a count of 1 against the target of 2, another rod than FISHROD1, and
			// one miss, so none is reached.
			FishingAchievement.CheckAchievement(record, info, ItemList.FISHROD2, 1);
			Assert.Equal(new[] { 0, 0, 0 }, new[] { record.achieve1_state, record.achieve2_state, record.achieve3_state });

			// Caught again with the rod named and no miss.
			record.count = 2;
			FishingAchievement.CheckAchievement(record, info, ItemList.FISHROD1, 0);
			// A count of 2, the named rod and no miss reach all three, at state 1.
			Assert.Equal(new[] { 1, 1, 1 }, new[] { record.achieve1_state, record.achieve2_state, record.achieve3_state });

			// A size below the target is not reached; a state already reached (2: shown) is kept.
			info.Achieve1 = FishingAchievementType.SCALE;
			info.Achieve1Value = "35";
			record.achieve1_state = 0;
			record.achieve2_state = 2;
			FishingAchievement.CheckAchievement(record, info, ItemList.FISHROD2, 3);
			// Size 30 stays below 35. The rod's state 2 and the no-miss state 1 are kept although
			// neither holds for this catch.
			Assert.Equal(new[] { 0, 2, 1 }, new[] { record.achieve1_state, record.achieve2_state, record.achieve3_state });
		} finally {
			UnityEngine.Engine.Reset();
			Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
		}
	}

	static string SrcDir([CallerFilePath] string path = "")
	{
		// The source folder lies two levels above this file's folder.
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "..", "src"));
	}
}
