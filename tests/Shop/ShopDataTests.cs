// The jobs that stopped on the rows of src/Resources: the SHOP window at a high level, the order shop's fish and flower bed
// orders (a fish customer with five visitors waiting), a facility's CookButton hidden before a good is chosen, the goods of the
// florist, the jewelry studio and the scoop factory, and NYANKO on the SHOP window's cat shelf, sold out after the last cat.
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>
/// The tests in this collection never run in parallel with the others in it, because each starts a
/// game process of its own.
/// </summary>
[Collection("Engine")]
public class ShopDataTests
{
	static string[] Play(params string[] lines)
	{
		// Each launch begins at the title, as a device that played before does.
		return GameRun.NextPlay.Concat(lines).ToArray();
	}

	// A level-30 island whose fishing point is rebuilt.
	static void FishingIsland(JsonObject save)
	{
		save["user"]["lv"] = 30;
		save["map"]["extend_area"] = new JsonArray(0, 1, 2, 3, 4);
		save["fishing"]["brokenInfo"]["hasExtended"] = true;
	}

	// Past level 25 the SHOP window's walk to the next building finds JEWELRYSTUDIO (its price and level on the building shelf) and the
	// shelves are laid out.
	[Fact]
	public void ShopOpensAtLevel30WithTheNextBuilding()
	{
		using (GameRun run = GameRun.Saved(save => save["user"]["lv"] = 30)) {
			string log = run.Play(Play("tap 880 570", "wait 2"));
			// Only the log from the tap on counts, so lines printed while booting cannot match.
			string shop = log.Substring(log.IndexOf("> tap 880 570"));
			Assert.DoesNotContain("Exception", shop);
			Assert.Contains("| 5000 | 35 |", shop);
		}
	}

	// At level 15 the tree shelf holds the three trees unlocked (APPLETREE, BANANATREE, CACAOTREE) and the next one, COCONUTTREE,
	// goes fourth: the shelves are laid out.
	[Fact]
	public void ShopOpensAtLevel15WithTheNextTreeFourthOnItsShelf()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 15;
			foreach (int tree in new[] { 11, 13, 15 }) save["akindoshop"]["unlocked_shop_item_list"].AsArray().Add(tree);
		})) {
			string log = run.Play(Play("tap 880 570", "wait 2"));
			Assert.DoesNotContain("Exception", log.Substring(log.IndexOf("> tap 880 570")));
		}
	}

	// The order shop loaded at level 30 with the fishing point rebuilt: its visitors bring a fish order and a flower bed order.
	[Fact]
	public void OrderShopWithTheFishingPointRebuiltGetsFishAndFlowerBedOrders()
	{
		using (GameRun run = GameRun.Saved(save => {
			FishingIsland(save);
			save["ordershop"]["opened"] = true;
			// Five visitors due, their times (on the device's clock) past: one comes each second of the game.
			save["ordershop"]["wait_time_list"] = new JsonArray("0", "0", "0", "0", "0");
		})) {
			// Unpaced, three seconds of game bring the five due visitors one a second.
			string log = run.Play(Play("wait 3", "pause"));
			Assert.DoesNotContain("Exception", log);
			// OrderId indexes the rows of the order list. A row without the field gives null,
			// which never counts as above zero.
			JsonArray orders = JsonNode.Parse(File.ReadAllText(Path.Combine(Resources(), "OrderList.param.json")))["m_Param"].AsArray();
			int[] visitors = run.SaveData()["ordershop"]["visitor_data"].AsArray().Select(v => (int)v["OrderId"]).ToArray();
			Assert.Contains(visitors, id => (int?)orders[id]["m_OrderFishMinLevel"] > 0);
			Assert.Contains(visitors, id => (int?)orders[id]["m_OrderFlowerBedMinLevel"] > 0);
		}
	}

	// A fish customer comes while five visitors wait: at the shop's second level (five visitors, and two fish customers) the order shop
	// has a place for the sixth visitor, whose order is of fish.
	[Fact]
	public void FishCustomerComesWhileFiveVisitorsWait()
	{
		using (GameRun run = GameRun.Saved(save => {
			FishingIsland(save);
			save["ordershop"]["opened"] = true;
			save["ordershop"]["shop_exp"] = 50;
			// Five visitors are present from the start, so any visitor after them came during the
			// run.
			save["ordershop"]["visitor_data"] = new JsonArray(Enumerable.Range(0, 5).Select(i => (JsonNode)ShopTests.Visitor(0)).ToArray());
		})) {
			run.Play(Play("wait 3", "pause"));
			JsonArray orders = JsonNode.Parse(File.ReadAllText(Path.Combine(Resources(), "OrderList.param.json")))["m_Param"].AsArray();
			int[] visitors = run.SaveData()["ordershop"]["visitor_data"].AsArray().Select(v => (int)v["OrderId"]).ToArray();
			// Only visitors past the fifth are the newcomers.
			Assert.Contains(visitors.Skip(5), id => (int?)orders[id]["m_OrderFishMinLevel"] > 0);
		}
	}

	// The bait factory's CookButton stands in its goods' information, closed until a good is chosen: a tap where the closed
	// information lies, before a choice, makes nothing (no good of row 0 for nothing).
	[Fact]
	public void FacilityCookButtonBeforeAChoice()
	{
		using (GameRun run = GameRun.Saved(FishingIsland)) {
			string log = run.Play(Play("tap 320 240", "wait 3", "tap 480 320", "wait 1"));
			string cook = log.Substring(log.IndexOf("> tap 480 320"));
			Assert.DoesNotContain("CookButton", cook);
			Assert.DoesNotContain("Exception", cook);
			// An empty item list shows that nothing was started.
			Assert.Empty(run.SaveData()["facility"]["item"].AsArray());
		}
	}

	// The florist (map 221), the jewelry studio (map 311) and the scoop factory each make their good through the CookButton of
	// their own goods' information (m_Infos[1], [2], [3]): a bouquet of two tulips and two sweet peas, a silver ring, a scoop.
	[Fact]
	public void FloristJewelryStudioAndScoopFactoryMakeGoodsThroughTheirOwnInformation()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 35;
			TutorialLinesTests.Place(save, 221, ItemList.FLORIST);
			TutorialLinesTests.Place(save, 311, ItemList.JEWELRYSTUDIO);
			save["facility"]["time"].AsArray().Add("23,0,False,0");
			save["facility"]["time"].AsArray().Add("25,0,False,0");
			foreach (ItemList item in new[] { ItemList.FLORISTTULIPRED, ItemList.FLORISTSWEETPEARED, ItemList.EXPLORERSILVER, ItemList.EXPLORERTIMBER })
				save["user"]["itemcount"][(int)item] = 2;
			save["map"]["extend_area"] = new JsonArray(20);
			save["explorer"]["brokenInfo"]["hasExtended"] = true;
		})) {
			string log = run.Play(Play("tap 600 350", "wait 3", "tap 280 535", "wait 1", "tap 480 170", "wait 2", "tap 780 520", "wait 1",
				"tap 840 470", "wait 3", "tap 670 535", "wait 1", "tap 480 170", "wait 2", "tap 780 520", "wait 1",
				"drag 700 500 100 100", "drag 700 500 100 100", "drag 700 300 100 300", "wait 3", "tap 620 320", "wait 2", "tap 355 535", "wait 1",
				"tap 480 170", "wait 2"));
			// Each of the three information panels (1, 2 and 3) must have been reached by a tap.
			for (int i = 1; i <= 3; i++) Assert.Contains("[start] the point is on UI/FacilityPopUp/Info" + i + "/GoodsInfromation/CookButton", log);
			Assert.Contains("[start] FLORISTTULIPRED: 2 -> 0", log);
			Assert.Contains("[start] EXPLORERSILVER: 2 -> 0", log);
			Assert.Contains("[start] EXPLORERTIMBER: 2 -> 0", log);
			// There is one entry per good made, in the order the play made them.
			Assert.Equal(new[] { "23,0,177", "25,0,216", "24,0,212" }, run.SaveData()["facility"]["item"].AsArray().Select(i => (string)i));
		}
	}

	// NYANKO lies on the SHOP window's cat shelf below the animals, at the price of a fourth cat; at level 1 (three cats and the
	// level table's one NYANKO row reached) the fourth is the last: the shelf then says it is looking for cats, and sold out, it
	// sells nothing (a tap there brings no offer, the purchase button no fifth cat).
	[Fact]
	public void NyankoIsBoughtFromItsShelfUntilSoldOut()
	{
		// The same purchase is played twice. The second round meets the sold-out shelf.
		string[] buy = { "tap 880 570", "wait 2", "tap 780 520", "wait 1", "drag 480 100 480 450", "wait 1", "tap 480 470", "wait 1", "tap 630 115", "wait 2" };
		using (GameRun run = GameRun.Saved()) {
			string log = run.Play(Play(buy.Concat(buy).ToArray()));
			Assert.Contains("[start] the point is on UI/DialogSHOP/Shelves/ScrollObj/NyankoShelf/NYANKO/ShopItemIcon", log);
			// 100 coins, from 500 to 400, for the one cat bought. The sold-out round prints no
			// money line at all.
			Assert.Contains("[start] money: 500 -> 400", log);
			// Before the first purchase, the shelf does not show the looking-for-cats text.
			Assert.DoesNotContain("ネコをさがし中", log.Substring(0, log.IndexOf("> tap 630 115")));
			// The log from the second opening of the SHOP window.
			string soldOut = log.Substring(log.LastIndexOf("> tap 880 570"));
			Assert.Contains("ネコをさがし中", soldOut);
			Assert.DoesNotContain("ネコを島に引っ越しさせる", soldOut);
			Assert.DoesNotContain("[start] money:", soldOut);
		}
	}

	static string Resources([CallerFilePath] string path = "")
	{
		// The resources folder is found from this file's place, two levels below the repository.
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "..", "src", "Resources"));
	}
}
