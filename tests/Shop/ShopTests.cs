// The shop's jobs, played from the start as a player plays them: the animals, buying in the SHOP window, the bread factory, the
// order shop and its level, and the coins and rubies.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// One at a time with the other engine tests, since each run starts its own game process.
/// </summary>
[Collection("Engine")]
public class ShopTests
{
	// The SHOP window: opened, the clerk's speech put away; the purchase button of the clerk's offer.
	static readonly string[] OpenShop = { "tap 880 570", "wait 2", "tap 780 520", "wait 1" };
	/// <summary>
	/// The same tap buys whatever offer the SHOP window shows.
	/// </summary>
	const string Purchase = "tap 630 115";
	// The bread factory bought: dragged to a free place, then placed.
	static readonly string[] BuyBreadFactory = OpenShop.Concat(new[] { "tap 360 470", "wait 1", Purchase, "wait 2",
		"drag 520 280 600 380", "wait 1", "tap 500 270", "wait 3" }).ToArray();

	static string[] Play(params string[] lines)
	{
		return GameRun.NextPlay.Concat(lines).ToArray();
	}

	/// <summary>
	/// Ticks of the local clock, in the form the save keeps its times. For example, Ago(300) is
	/// five minutes back.
	/// </summary>
	internal static string Ago(int seconds)
	{
		return DateTime.Now.AddSeconds(-seconds).Ticks.ToString();
	}

	// The log from a line on.
	static string From(string log, string line)
	{
		// The search is ordinal. A line missing from the log makes Substring throw.
		return log.Substring(log.IndexOf(line, StringComparison.Ordinal));
	}

	internal static void Server(GameRun run, Action<JsonObject> change)
	{
		JsonArray users = run.Server();
		change(users[0].AsObject());
		File.WriteAllText(Path.Combine(run.Data, "GameServer.json"), users.ToJsonString());
	}

	// The hens' first egg is laid: collected from the coop; the feed dragged from the coop's popup without wheat is refused, with
	// wheat from a field it feeds the hen that laid.
	[Fact]
	public void HensFedFromTheCoopsPopupLayEggsThatAreCollected()
	{
		// Taken before the launch, so any hen time written by the run must be later than it.
		long before = DateTime.Now.Ticks;
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["itemcount"][(int)ItemList.WHEAT] = 0;
			save["animal"]["time"][0] = "0,0,0,1," + Ago(3000);
			// The four fields' times are 300 s back, so their wheat can be harvested during the
			// run.
			save["field"]["time"] = new JsonArray(Ago(300), Ago(300), Ago(300), Ago(300));
		})) {
			string log = run.Play(Play("drag 480 400 480 230", "wait 2", "tap 760 113", "wait 1",
				"tap 760 113", "wait 1", "drag 650 483 760 140", "wait 1", "tap 780 520", "wait 1",
				"drag 480 230 480 400", "wait 2", "tap 360 120", "wait 1",
				"drag 480 400 480 230", "wait 2", "tap 760 113", "wait 1", "drag 650 483 760 140", "wait 1"));
			Assert.Contains("[start] EGG: 0 -> 1", log);
			Assert.Contains("[start] experience: 0 -> 2", log);
			// The refused feed is the first drag from the popup, made while there is still no
			// wheat.
			Assert.Contains("[start] window in front: DialogCaution", From(log, "> drag 650 483 760 140"));
			Assert.Contains("[start] WHEAT: 0 -> 2", log);
			// Only the second feed, made after the harvest, uses a wheat.
			Assert.Contains("[start] WHEAT: 2 -> 1", log.Substring(log.LastIndexOf("> drag 480 400 480 230", StringComparison.Ordinal)));
			string hen = run.SaveData()["animal"]["time"].AsArray().Select(t => (string)t).Single(t => t.StartsWith("0,0,0,"));
			// The hen's fifth field holds its new time from the feed, which is later than before.
			Assert.True(long.Parse(hen.Split(',')[4]) > before, hen);
		}
	}

	// Two cow pastures, the first bought (its own id 0) at map 221 and the second at map 19, below it: a cow bought goes into the first,
	// where it is after a relaunch, and there only: the first pasture's popup takes its corn, and the save has the one cow in it.
	[Fact]
	public void CowBoughtIntoOneOfTwoPasturesIsInItAfterARelaunch()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 3;
			save["user"]["itemcount"][(int)ItemList.CORN] = 3;
			TutorialLinesTests.Place(save, 19, ItemList.COWPASTURE);
			TutorialLinesTests.Place(save, 221, ItemList.COWPASTURE);
			// The pastures as the game saves them, with their kind (2) and own ids.
			JsonNode shed = save["animalShed"];
			// Map 221 is listed first, so its pasture has own id 0, even though it was placed
			// second.
			foreach (int[] house in new[] { new[] { 221, 0 }, new[] { 19, 1 } }) {
				shed["map_id"].AsArray().Add(house[0]);
				shed["id"].AsArray().Add(2);
				shed["proper_id"].AsArray().Add(house[1]);
			}
		})) {
			// The first launch buys the cow. The second launch is the relaunch that finds it.
			Assert.Contains("[start] money: 500 -> 350", run.Play(Play("tap 880 570", "wait 2", "tap 780 520", "wait 1", "tap 840 120", "wait 1", "tap 630 115", "wait 5")));
			Assert.Contains("[start] CORN: 3 -> 2", run.Play(Play("drag 480 400 480 230", "wait 2", "tap 600 130", "wait 1", "drag 490 563 600 140", "wait 2")));
			JsonNode shed = run.SaveData()["animalShed"];
			// Single fails when there is no such cow or more than one.
			string cow = run.SaveData()["animal"]["time"].AsArray().Select(t => (string)t).Single(t => t.StartsWith("2,") && t.Split(',')[3] == "1");
			// The cow's second field must equal the own id of the pasture at map 221.
			Assert.Equal((int)shed["proper_id"][shed["map_id"].AsArray().Select(m => (int)m).ToList().IndexOf(221)], int.Parse(cow.Split(',')[1]));
		}
	}

	// A building chosen in the SHOP window is placed with the move-assist buttons and paid then; with too few coins the next purchase
	// shows the caution with the coins missing on its counter.
	[Fact]
	public void ShopSellsABuildingPlacedWithTheAssistButtonsAndCautionsWithTooFewCoins()
	{
		using (GameRun run = GameRun.Saved(save => save["user"]["money"] = 250)) {
			string log = run.Play(Play(BuyBreadFactory.Concat(OpenShop).Concat(new[] { "tap 360 150", "wait 1", Purchase, "wait 1" }).ToArray()));
			// 200 coins for the factory: 250 - 200 = 50. The next building then lacks 30, so it
			// costs 80.
			Assert.Contains("[start] money: 250 -> 50", log);
			string caution = From(log, "> tap 360 150");
			Assert.Contains("[start] window in front: DialogCaution (30 | ", caution);
			Assert.DoesNotContain("Exception", caution);
			Assert.Contains(run.SaveData()["facility"]["time"].AsArray(), t => ((string)t).StartsWith("17,1,False,"));
			Assert.Equal(50, (int)run.SaveData()["user"]["money"]);
		}
	}

	// The bread factory, built, opens its popup: bread is chosen and made from three wheat, the next one lacks wheat; made, it is
	// collected with its experience.
	[Fact]
	public void BreadFactoryMakesBreadChosenInItsPopup()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["money"] = 250;
			save["user"]["itemcount"][(int)ItemList.WHEAT] = 5;
		})) {
			run.Play(Play(BuyBreadFactory));
			// The edit goes between launches. The factory's time is set 120 s back.
			run.Edit(save => Facility(save, "17,1,False," + Ago(120)));
			// The popup's first opening brings the clerk's speech about bread: a tap puts it away.
			string log = run.Play(Play("tap 600 320", "wait 8", "tap 480 180", "wait 2", "tap 355 535", "wait 1", "tap 355 535", "wait 1", "tap 480 170", "wait 1",
				"tap 480 170", "wait 1"));
			Assert.Contains("[start] experience: 0 -> 60", log);
			// One bread takes three wheat: 5 - 3 = 2. The second bread then lacks one, as the
			// caution's "1" shows.
			Assert.Contains("[start] WHEAT: 5 -> 2", log);
			Assert.Contains("[start] window in front: DialogCaution (1 | ", From(log, "[start] WHEAT: 5 -> 2"));
			// 400 s back, so the bread's making time has passed and it is collected on tap.
			run.Edit(save => Facility(save, "17,0,False," + Ago(400)));
			log = run.Play(Play("tap 600 320", "wait 1"));
			Assert.Contains("[start] BREAD: 0 -> 1", log);
			Assert.Contains("[start] experience: 60 -> 63", log);
		}
	}

	// Bread lacking two wheat: the caution's ruby button offers them at a ruby each (ItemListParam's m_Ruby), its OK pays the server
	// and the bread is made, collected once its time has passed.
	[Fact]
	public void BreadMadeAfterItsMissingWheatIsBoughtWithRubies()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["itemcount"][(int)ItemList.WHEAT] = 1;
			TutorialLinesTests.Place(save, 221, ItemList.BREADFACTORY);
			// A time of 0 has long passed, so the factory is already built.
			save["facility"]["time"].AsArray().Add("17,0,False,0");
		})) {
			Server(run, user => user["Gold"] = 5);
			string log = run.Play(Play("tap 600 350", "wait 3", "tap 355 535", "wait 1", "tap 355 535", "wait 1", "tap 480 170", "wait 1",
				"tap 480 170", "wait 1", "tap 480 170", "wait 2"));
			// One wheat held against the bread's three leaves two lacking. At a ruby each, that is
			// 5 - 2 = 3 rubies left.
			Assert.Contains("[start] window in front: DialogCaution (2 | 材料が足りません | 畑で小麦を育てよう | 2)", log);
			Assert.Contains("[start] window in front: DialogUseRuby (ルビー2個で足りない材料を買いますか？", log);
			Assert.Contains("[start] ruby: 5 -> 3", log);
			Assert.Contains("[start] WHEAT: 1 -> 0", log);
			run.Edit(save => Facility(save, "17,0,False," + Ago(400)));
			log = run.Play(Play("tap 600 350", "wait 1"));
			Assert.Contains("[start] BREAD: 0 -> 1", log);
			Assert.Equal(3, (int)run.Server()[0]["Gold"]);
		}
	}

	// The sushi shop (map 221), whose worker jumps to its work and home again: egg sushi cooked, and collected on a launch after its
	// ten minutes, with no exception.
	[Fact]
	public void SushiShopWhoseWorkerJumpsMakesEggSushi()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 30;
			TutorialLinesTests.Place(save, 221, ItemList.SUSHISHOP);
			save["facility"]["time"].AsArray().Add("19,0,False,0");
			save["user"]["itemcount"][(int)ItemList.RICE] = 2;
			save["user"]["itemcount"][(int)ItemList.EGG] = 2;
		})) {
			string log = run.Play(Play("tap 600 350", "wait 3", "tap 670 535", "wait 1", "tap 480 170", "wait 10"));
			// Both eggs go into the sushi.
			Assert.Contains("[start] EGG: 2 -> 0", log);
			// 700 s back is past the sushi's ten minutes (600 s).
			run.Edit(save => Facility(save, "19,0,False," + Ago(700)));
			// The logs are joined, so the exception check covers both launches.
			log += run.Play(Play("tap 600 350", "wait 1"));
			Assert.Contains("[start] SUSHITAMAGO: 0 -> 1", log);
			Assert.DoesNotContain("Exception", log);
		}
	}

	// The pancake shop's first opening: the cat's speech SPEECH23 names the shop and its good by the item names the code builds.
	[Fact]
	public void PancakeShopsFirstOpeningNamesTheShopAndItsGood()
	{
		using (GameRun run = GameRun.Saved(save => {
			TutorialLinesTests.Place(save, 221, ItemList.PANCAKESHOP);
			save["facility"]["time"].AsArray().Add("14,0,False,0");
		})) {
			Assert.Contains("[start] the tutorial says: パンケーキ屋ができたよ！ パンケーキをつくってみよう。", run.Play(Play("tap 600 350", "wait 3")));
		}
	}

	// A facility's times (the bread factory's: 17, the sushi shop's: 19, the first number): built or making from then on.
	internal static void Facility(JsonObject save, string time)
	{
		JsonArray times = save["facility"]["time"].AsArray();
		// A time is found by its first number and comma, for example "17," for "17,0,False,123".
		// The first match is replaced. With no match, the index is -1 and the setter throws.
		int i = times.Select(t => (string)t).ToList().FindIndex(t => t.StartsWith(time.Substring(0, time.IndexOf(',') + 1)));
		times[i] = time;
	}

	// A visitor cat at the order shop: an order lacking carrots shows the hint of where they come from; the order at the counter is
	// filled from the player's goods, one at a touch and no more than it asks, for its coins and experience.
	[Fact]
	public void ShopOrderFilledForCoinsAndExperience()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 5;
			save["user"]["itemcount"][(int)ItemList.WHEAT] = 3;
			save["user"]["itemcount"][(int)ItemList.CORN] = 2;
			save["ordershop"]["opened"] = true;
			save["ordershop"]["visitor_data"] = new JsonArray(Visitor(0), Visitor(1));
		})) {
			string log = run.Play(Play("wait 5", "tap 590 130", "wait 2", "tap 180 120", "wait 1", "tap 780 520", "wait 1", "tap 780 520", "wait 1",
				"tap 680 240", "wait 2", "tap 180 120", "tap 180 120", "tap 180 120", "tap 180 120", "tap 380 120", "tap 380 120", "wait 6"));
			Assert.Contains("[start] window in front: DialogShopOrder (2 | 0 | 2 | 3 | 40 | 6", log);
			Assert.Contains("[start] window in front: DialogCaution", From(log, "> tap 180 120"));
			Assert.Contains("[start] window in front: DialogShopOrder (3 | 3 | 2 | 2 | 30 | 5", log);
			Assert.Contains("[start] WHEAT: 3 -> 0", log);
			Assert.Contains("[start] CORN: 2 -> 0", log);
			// The order pays 30 coins (500 -> 530) and 5 experience.
			Assert.Contains("[start] money: 500 -> 530", log);
			Assert.Contains("[start] experience: 0 -> 5", log);
		}
	}

	internal static JsonObject Visitor(int order)
	{
		// Every field is set as a saved visitor has it. OrderId is the row of the order list.
		return new JsonObject { ["OrderId"] = order, ["x"] = -29f, ["y"] = -12f, ["z"] = -22f, ["CatColor"] = new JsonArray(1f, 0.9f, 0f, 1f),
			["OptionList"] = new JsonArray(), ["FlowerColor"] = new JsonArray(1f, 0.3f, 0.3f, 1f),
			["SpecialItems"] = new JsonArray(new JsonObject { ["ItemId"] = -1, ["ItemCount"] = 0, ["HideIcon"] = false }) };
	}

	// The order list shows the visitor's order and the waiting visitors' times; a waiting visitor's ShortageButton calls it now for
	// rubies, which the server stand-in keeps.
	[Fact]
	public void WaitingVisitorCalledWithRubiesFromTheOrderList()
	{
		string[] times;
		using (GameRun run = WaitingVisitors(out times)) {
			string log = run.Play(Play("wait 3", "tap 880 100", "wait 2", "tap 480 150", "wait 2", "tap 330 170", "wait 3", "pause"));
			// The waits lie between 150 and 350 seconds ahead, so they show as 02:30 to 05:50,
			// always under ten minutes.
			Assert.Matches(new Regex(@"\[start\] window in front: DialogOrderLine \(注文メモ \| 3 \| 2 \| 5 \| 30 \| 0\d:\d\d \| 0\d:\d\d \| 0\d:\d\d \| 0\d:\d\d\)"), log);
			Assert.Contains("[start] window in front: DialogUseRuby (ルビー1個ですぐにお客さんが来ます", log);
			Assert.Contains("[start] ruby: 5 -> 4", log);
			Assert.Equal(4, (int)run.Server()[0]["Gold"]);
			// The first waiting visitor's time is now: it comes (or is on its way), the others wait on.
			Assert.Equal(times.Skip(2), run.SaveData()["ordershop"]["wait_time_list"].AsArray().Select(t => (string)t).TakeLast(3));
			Assert.DoesNotContain(times[1], run.SaveData()["ordershop"]["wait_time_list"].ToJsonString());
		}
	}

	// A save at level 5 with a visitor and the times of the waiting ones; 5 rubies on the server stand-in.
	static GameRun WaitingVisitors(out string[] times)
	{
		// The visitor that the save restores takes the first time; four wait behind it (the shop's five places at level 5).
		string[] waits = times = Enumerable.Range(0, 5).Select(i => DateTime.Now.AddSeconds(150 + 50 * i).Ticks.ToString()).ToArray();
		GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 5;
			save["ordershop"]["opened"] = true;
			save["ordershop"]["visitor_data"] = new JsonArray(Visitor(0));
			save["ordershop"]["wait_time_list"] = new JsonArray(waits.Select(t => (JsonNode)t).ToArray());
		});
		Server(run, user => user["Gold"] = 5);
		return run;
	}

	// The visitor's memo opens its order, which shrinks the order list to nothing; the list opened again once the order is closed takes
	// its taps: a waiting visitor's ShortageButton opens DialogUseRuby.
	[Fact]
	public void OrderListOpenedAgainAfterAMemoTakesATap()
	{
		using (GameRun run = WaitingVisitors(out _)) {
			string log = run.Play(Play("wait 3", "tap 880 100", "wait 2", "tap 100 300", "wait 2", "tap 780 520", "wait 2", "tap 880 100", "wait 2",
				"tap 480 150", "wait 2"));
			Assert.Contains("[start] window in front: DialogShopOrder (3 | 0 | 2 | 0 | 30", log);
			string again = From(log, "> tap 780 520");
			Assert.Contains("[start] the point is on UI/DialogOrderLine/StartPoint/ScrollObj/LineMenu/Timer/ShortageButton", again);
			Assert.Contains("[start] window in front: DialogUseRuby (ルビー1個ですぐにお客さんが来ます", again);
		}
	}

	// While the Funassyi order event runs (level 27 and over), the Funassyi whose wait is over comes to its place before the shop; a touch
	// opens its order (one of the event's, OrderList rows 9-11), which filled pays and sends it away, and the order list shows its next wait.
	[Fact]
	public void FunassyiComesDuringItsEventAndItsOrderIsFilled()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 30;
			save["ordershop"]["opened"] = true;
			// A time of "0" means the Funassyi's wait is long over when the launch starts.
			save["ordershop"]["wft"] = new JsonArray("0");
			save["ordershop"]["wfm"] = new JsonArray("3600");
			foreach (ItemList item in new[] { ItemList.TOMATO, ItemList.CABBAGE, ItemList.EGG }) save["user"]["itemcount"][(int)item] = 3;
			foreach (ItemList item in new[] { ItemList.POTATO, ItemList.STRAWBERRY, ItemList.MILK }) save["user"]["itemcount"][(int)item] = 2;
		})) {
			// Touched where it stands, its order is filled with the goods of the first two places; once the order window has closed, the
			// order list is opened. (The launch's own last wait, seen after the Funassyi came, waits on for the window.)
			bool came = false, paid = false;
			// Only the title's Start is typed. Everything after it depends on what the game
			// prints.
			string log = run.Play(Play(), line => {
				// The game prints the screen point where the Funassyi stands, and that point is
				// tapped.
				Match at = Regex.Match(line, @"^\[start\] the Funassyi stands at (\d+) (\d+)$");
				if (at.Success) {
					came = true;
					return new[] { "tap " + at.Groups[1] + " " + at.Groups[2], "wait 2", "tap 180 120", "tap 180 120", "tap 180 120",
						"tap 380 120", "tap 380 120", "wait 20", "wait 0" };
				}
				if (line == "> wait 0" && came) {
					// The flag is cleared so this extra wait is given only once.
					came = false;
					return new[] { "wait 0" };
				}
				// Once paid, the first moment with no window in front opens the order list. That
				// reply does not end in "wait 0", so the launch quits after it.
				paid |= line.StartsWith("[start] money: 500 -> ");
				return paid && line == "[start] window in front: none" ? new[] { "tap 880 100", "wait 2", "pause" } : null;
			});
			Assert.Contains("[start] the point is on Managers/ShopLineManager/Event_0", log);
			Assert.Contains("[start] window in front: DialogShopOrder (3 | 3 | 2 | 2 | 60 | 8 |", log);
			// The pay lies between 70 and 99 coins.
			Assert.Matches(new Regex(@"\[start\] money: 500 -> 5[7-9]\d"), log);
			Assert.Contains("[start] experience: 0 -> 8", log);
			Assert.Matches(new Regex(@"\[start\] window in front: DialogOrderLine \(.* \| 59:\d\d\)"), From(log, "> tap 880 100"));
			JsonNode shop = run.SaveData()["ordershop"];
			Assert.Empty(shop["funa"].AsArray());
			// The next wait is about an hour ahead. The range leaves room for the time the run
			// itself took.
			Assert.InRange(new DateTime(long.Parse((string)shop["wft"][0])), DateTime.Now.AddMinutes(55), DateTime.Now.AddMinutes(61));
		}
	}

	// The order window's hurt button shows the shop's level with the experience it lacks; extending the shop in the SHOP window
	// raises it.
	[Fact]
	public void ShopLevelShownAndRaisedByExtendingTheShop()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["lv"] = 5;
			save["user"]["money"] = 2000;
			save["ordershop"]["opened"] = true;
			save["ordershop"]["visitor_data"] = new JsonArray(Visitor(0));
		})) {
			string log = run.Play(Play(new[] { "wait 5", "tap 650 175", "wait 2", "tap 180 520", "wait 2", "tap 780 520", "wait 1", "tap 780 520", "wait 1" }
				.Concat(OpenShop).Concat(new[] { "tap 840 470", "wait 1", Purchase, "wait 9" }).ToArray()));
			Assert.Matches(new Regex(@"\[start\] window in front: DialogShopLevel \(ランク1 .*\| 50\)"), log);
			// Extending the shop costs 1000 coins.
			Assert.Contains("[start] money: 2000 -> 1000", log);
			JsonNode shop = run.SaveData()["ordershop"];
			Assert.Equal(1, (int)shop["max_shop_lv"]);
			Assert.Equal(50, (int)shop["shop_exp"]);
		}
	}

	// The coin shop sells coins for rubies, which the server stand-in keeps; with too few rubies it shows how many are missing.
	[Fact]
	public void RubiesBuyCoinsInTheCoinShop()
	{
		using (GameRun run = GameRun.Saved()) {
			Server(run, user => user["Gold"] = 15);
			string[] buy = { "tap 230 380", "wait 1", "tap 480 170", "wait 2" };
			// Bought twice: the first purchase takes 10 of the 15 rubies, and the second finds
			// only 5.
			string log = run.Play(Play(new[] { "tap 450 600", "wait 1" }.Concat(buy).Concat(buy).ToArray()));
			Assert.Contains("[start] window in front: DialogAddMoney", log);
			Assert.Contains("[start] money: 500 -> 10500", log);
			Assert.Contains("[start] ruby: 15 -> 5", log);
			Assert.Contains("[start] window in front: DialogCaution (ルビーショップ | 5 | ", log);
			Assert.Equal(5, (int)run.Server()[0]["Gold"]);
		}
	}

	// The ruby counter's shop opens behind the parental gate, which a wrong answer does not pass; its item goes to the store,
	// which leaves it unpaid.
	[Fact]
	public void RubyPurchasePassesTheParentalGateAndStaysUnpaid()
	{
		using (GameRun run = GameRun.Saved()) {
			Server(run, user => user["Birthday"] = "1990-01-01 00:00:00");
			string question = null;
			// The first answer, "0", is wrong. The gate is closed, and the ruby counter is tapped
			// again.
			string log = run.Play(Play("tap 350 600", "wait 2", "tap 480 270", "type 0", "tap 480 150", "wait 1", "tap 780 520", "wait 1",
				"tap 350 600", "wait 2"), line => {
				// The gate's question is read from the log, and its product is kept for the
				// answer. For example, "3 x 4=" gives "12".
				Match m = Regex.Match(line, @"(\d) x (\d)=");
				if (m.Success) question = (int.Parse(m.Groups[1].Value) * int.Parse(m.Groups[2].Value)).ToString();
				// At the final wait, the right answer and the ruby item are typed. The reply does
				// not end in "wait 0", so quit follows.
				return line != "> wait 0" ? null : new[] { "tap 480 270", "type " + question, "tap 480 150", "wait 3", "tap 230 380", "wait 3" };
			});
			// The gate comes before the ruby shop each time the ruby counter is tapped.
			string[] taps = log.Split("> tap 350 600");
			// Three pieces: before the first tap on the counter, after it, and after the second.
			Assert.Equal(3, taps.Length);
			Assert.Contains("window in front: DialogChargeProtection (", taps[1]);
			Assert.Contains("window in front: DialogChargeProtection (", taps[2]);
			Assert.Contains("[start] window in front: DialogAddRuby (", taps[2].Substring(taps[2].IndexOf("DialogChargeProtection (", StringComparison.Ordinal)));
			Assert.Contains("jp.brarovik.nyankoprivatechannel/purchase", From(log, "> tap 230 380"));
			Assert.DoesNotContain("[start] ruby:", log);
			Assert.Equal(0, (int)run.Server()[0]["Gold"]);
		}
	}
}
