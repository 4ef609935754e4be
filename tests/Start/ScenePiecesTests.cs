// The start's pieces that the code finds, played from the start: prefabs built once however often the game scene is built, windows
// that take the taps falling on them, the order's special item box, the scoop factory's get-item effect and the explorer's truck.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// In the "Engine" collection, so these tests run one after another with the other engine tests.
/// </summary>
[Collection("Engine")]
public class ScenePiecesTests
{
	/// <summary>
	/// One second more than an hour (3601 × 10,000,000 ticks), so a time set back by Hour is always
	/// past a one-hour wait.
	/// </summary>
	const long Hour = 3601L * TimeSpan.TicksPerSecond;
	// From the first screen, two pans up and one to the right bring the explorer cave to the middle, the scoop factory beside it.
	static readonly string[] ToTheCave = { "drag 700 500 100 100", "drag 700 500 100 100", "drag 700 300 100 300", "wait 3" };

	/// <summary>
	/// Every run after the first starts from the saved island, so NextPlay comes before the steps.
	/// </summary>
	static string[] Play(params string[] steps)
	{
		return GameRun.NextPlay.Concat(steps).ToArray();
	}

	// After a visit the game scene is built again: the cat food on the friend's island, brought to the middle of the screen, is touched
	// (not a shop button left on the island by the second build) and gives what the server draws.
	[Fact]
	public void CatFoodIsTakenOnAFriendsIslandAfterAVisit()
	{
		using (GameRun player = GameRun.Saved())
		using (GameRun friend = GameRun.NewDevice().OnServerOf(player)) {
			// The friend plays the first play once, so that an island exists on the player's
			// server to be visited.
			friend.Play(GameRun.FirstPlay.Append("pause").ToArray());
			// Only the cat food's position line adds steps; every other line returns null and adds
			// none.
			string log = player.Play(Play("tap 280 570", "wait 4", "tap 240 120", "wait 3", "tap 240 420", "wait 10"), line => {
				Match at = Regex.Match(line, @"^\[start\] the cat food is at (\S+) (\S+)");
				if (!at.Success) return null;
				// A drag moves the island by seven eighths of its length.
				float dx = (480f - float.Parse(at.Groups[1].Value)) / 0.88f, dy = (320f - float.Parse(at.Groups[2].Value)) / 0.88f;
				// The drag is centred on 480 320, the screen's middle; in the example it runs from
				// 430 320 to 530 320.
				return new[] { $"drag {(int)(480 - dx / 2)} {(int)(320 - dy / 2)} {(int)(480 + dx / 2)} {(int)(320 + dy / 2)}", "wait 3",
					"tap 480 320", "wait 3", "tap 780 520", "wait 2" };
			});
			Assert.Contains("[start] window in front: DialogNekocan (100)", log);
			Assert.Contains("[start] window in front: DialogOk (ネコ缶をひろいました)", log);
		}
	}

	// An order whose visitor brings Snoopy coins: filled, it pays its coins and experience and the box gives the Snoopy coins.
	[Fact]
	public void ASnoopyCoinOrderPaysItsCoins()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 5;
			save["user"]["itemcount"][(int)ItemList.WHEAT] = 3;
			save["user"]["itemcount"][(int)ItemList.CORN] = 2;
			save["ordershop"]["opened"] = true;
			// The visitor of the first order (3 wheat, 2 corn) brings 3 Snoopy coins.
			save["ordershop"]["visitor_data"] = JsonNode.Parse("[{\"OrderId\":0,\"x\":-29,\"y\":-12,\"z\":-22,\"CatColor\":[1,0.9,0,1],\"OptionList\":[],"
				+ "\"FlowerColor\":[1,0.3,0.3,1],\"SpecialItems\":[{\"ItemId\":" + (int)ItemList.SNOOPYCOIN + ",\"ItemCount\":3,\"HideIcon\":false}]}]");
		})) {
			// Three taps on the first slot and two on the second hand over the order's 3 wheat and
			// 2 corn, the counts set in the save.
			string log = run.Play(Play("wait 5", "tap 680 240", "wait 2", "tap 180 120", "tap 180 120", "tap 180 120", "tap 380 120", "tap 380 120", "wait 6"));
			Assert.Contains("[start] SNOOPYCOIN: 0 -> 3", log);
			// The order pays 30 coins on top of the 500 the saved island starts with.
			Assert.Contains("[start] money: 500 -> 530", log);
			Assert.Contains("[start] experience: 0 -> 5", log);
			Assert.DoesNotContain("at UISpecialItemManager.", log);
		}
	}

	// A player of level 35 whose explorer cave is rebuilt.
	static void CaveOpen(JsonObject save)
	{
		save["user"]["lv"] = 35;
		// Replaces the extended areas with area 20 alone.
		save["map"]["extend_area"] = new JsonArray(20);
		save["explorer"]["brokenInfo"]["hasExtended"] = true;
	}

	// A scoop made two hours ago at the scoop factory is collected by a tap, its item flying to the storage.
	[Fact]
	public void AScoopIsCollectedFromTheScoopFactory()
	{
		using (GameRun run = GameRun.Saved(save => {
			CaveOpen(save);
			// 2 * Hour is 7202 seconds, so the scoop made at the second entry's time is ready.
			save["facility"]["time"] = new JsonArray("16,0,False,0", "24,0,False," + (DateTime.Now.Ticks - 2 * Hour));
			save["facility"]["item"] = new JsonArray("24,0,212");
		})) {
			string log = run.Play(Play(ToTheCave.Concat(new[] { "tap 620 320", "wait 2" }).ToArray()));
			Assert.Contains("[start] EXPLORERSCOOP: 0 -> 1", log);
			Assert.DoesNotContain("at UIGetItemAnimation.", log);
		}
	}

	// An explorer boards the truck into the cave, and an hour later comes out with the finds.
	[Fact]
	public void AnExplorerIsSentOutAndComesBack()
	{
		using (GameRun run = GameRun.Saved(save => {
			CaveOpen(save);
			// Two scoops, so sending the explorer leaves one: 2 -> 1.
			save["user"]["itemcount"][(int)ItemList.EXPLORERSCOOP] = 2;
		})) {
			string log = run.Play(Play(ToTheCave.Concat(new[] { "tap 420 360", "wait 1", "tap 320 368", "wait 10" }).ToArray()));
			Assert.Contains("[start] EXPLORERSCOOP: 2 -> 1", log);
			Assert.DoesNotContain("at ExplorerTruck.", log);
			run.Edit(save => {
				JsonNode exploring = save["explorer"]["exploringInfo"];
				// The time is a string of ticks: it is parsed and written back as a string,
				// keeping the save's form, one Hour earlier so the exploration is over.
				exploring["time"] = (long.Parse((string)exploring["time"]) - Hour).ToString();
			});
			log = run.Play(Play(ToTheCave.Concat(new[] { "tap 420 360", "wait 2", "tap 780 520", "wait 2" }).ToArray()));
			Assert.Contains("[start] window in front: DialogExplorerItem", log);
			Assert.DoesNotContain("at ExplorerTruck.", log);
			Assert.False((bool)run.SaveData()["explorer"]["exploringInfo"]["isExploring"]);
		}
	}

	// With the present box in front, a tap on the islands' map's icon behind it falls on the box's backdrop; once it is closed, the
	// icon opens the map.
	[Fact]
	public void AWindowInFrontTakesTheTapsOnIt()
	{
		using (GameRun run = GameRun.Saved()) {
			string log = run.Play(Play("tap 180 570", "wait 3", "tap 280 570", "wait 3", "tap 780 520", "wait 2", "tap 280 570", "wait 3"));
			Assert.Contains("[start] the point is on UI/DialogPresentBox/Backdrop", log);
			// IndexOf gives -1 for a missing line, so this holds only if both lines are logged and
			// the map opens after the close button is hit.
			Assert.True(log.IndexOf("window in front: DialogMoveFriendIsland", StringComparison.Ordinal)
				> log.IndexOf("the point is on UI/DialogPresentBox/CloseButton", StringComparison.Ordinal));
		}
	}

	// At level 30 with the point rebuilt, the SHOP opens on the Funassyi shelves; four scrolls up (each stopped by a tap on the shelves,
	// which makes the clerk offer an item) bring the fishing shelf above them. A rod tapped there opens its speech in front of the
	// clerk's: a tap on the clerk's NonPurchaseButton behind it falls on the rod's speech, and its buy button buys the rod.
	[Fact]
	public void ARodIsBoughtAtTheFishingCounterOverTheClerksSpeech()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 30;
			save["user"]["money"] = 1000;
			save["map"]["extend_area"] = new JsonArray(0, 1, 2, 3, 4);
			save["fishing"]["brokenInfo"]["hasExtended"] = true;
			save["fishing"]["level"] = 2;
		})) {
			// The two taps on the shelves come before the drag, so the drag starts on a stopped
			// list.
			string[] scroll = { "tap 120 420", "tap 120 120", "wait 1", "drag 480 450 480 100", "wait 1" };
			string log = run.Play(Play(new[] { "tap 880 570", "wait 3" }.Concat(scroll).Concat(scroll).Concat(scroll)
				.Concat(new[] { "drag 480 450 480 100", "wait 1", "tap 360 420", "wait 1", "tap 240 115", "wait 1", "tap 380 120", "wait 2" }).ToArray()));
			Assert.Contains("[start] the point is on UI/DialogSHOP/Shelves/ScrollObj/FishingShelf/FISHROD2/ShopItemIcon", log);
			Assert.Contains("[start] the point is on UI/DialogSHOP/FishingShopSpeech/Backdrop", log);
			Assert.Contains("[start] window in front: DialogGetFishingRod", log);
			// FISHROD2 costs 500 of the 1000 set in the save.
			Assert.Contains("[start] money: 1000 -> 500", log);
			Assert.DoesNotContain("KeyNotFoundException", log);
		}
	}
}
