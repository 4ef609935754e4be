// The friends' part, played from the start: invites between two devices on one server stand-in, a friend's island visited
// from the islands' map, the present box, the news, and the ways to connect (Meowing's search, LINE).
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

[Collection("Engine")]
public class FriendsTests
{
	// The interface's icons (start/Scenes.Friends.cs): friends, presents, the map; on a friend's island: home, like, favourite.
	const string Friend = "tap 80 570", Presents = "tap 180 570", Map = "tap 280 570", Home = "tap 80 470", Like = "tap 180 470", Favourite = "tap 280 470";
	// A window's buttons, left to right, its close button, and the first island of the map.
	const string First = "tap 240 120", Second = "tap 400 120", Fourth = "tap 720 120", Close = "tap 780 520", Island = "tap 240 420";

	static string[] Then(string[] start, params string[] lines)
	{
		return start.Concat(lines).ToArray();
	}

	static int Count(string log, string text)
	{
		// The text is escaped so its brackets and dots match as written. Matches do not overlap.
		return Regex.Matches(log, Regex.Escape(text)).Count;
	}

	// One device shows its code and copies it; another enters a wrong code, then the right one, is sent to the inviter's island
	// (LINE matching), comes home (where the tutorial's clerk speaks again), and finds the invite's rubies in its box; the inviter gets them too.
	[Fact]
	public void AFriendInvitedByCodeVisitsTheInviter()
	{
		using (GameRun inviter = GameRun.Saved())
		using (GameRun invited = GameRun.NewDevice().OnServerOf(inviter)) {
			string log = inviter.Play(Then(GameRun.NextPlay, Friend, "wait 2", First, "wait 2", First, "wait 2"));
			string code = (string)inviter.Server()[0]["InviteCode"];
			Assert.Matches("window in front: DialogOutputSimple \\(.*" + code, log);
			Assert.Contains("window in front: DialogCopy (招待コードをコピーしました)", log);

			// The invited device is new: its first play with the tutorial's start. The right code
			// is typed in lower case.
			log = invited.Play(Then(GameRun.FirstPlay.Concat(GameRun.TutorialStart).ToArray(), Friend, "wait 2", Second, "wait 2", First, "type WRONG123", Second, "wait 2", Close, "wait 2",
				First, "type " + code.ToLowerInvariant(), Second, "wait 3", First, "wait 3", First, "wait 10", Home, "wait 10", Close, "wait 2",
				"tap 480 320", "wait 1", Presents, "wait 3", First, "wait 3"));
			Assert.Contains("window in front: DialogNetworkError (This invite code is wrong.", log);
			Assert.Contains("window in front: DialogErrorMessage (Invite", log);
			Assert.Contains("window in front: DialogLineMatchingMenu", log);
			// The scene is loaded twice: once going to the island and once coming home.
			Assert.Equal(2, Count(log, "loading scene SwitchFriendIsland"));
			Assert.Contains("[start] ruby: 0 -> 15", log);

			JsonArray users = inviter.Server();
			// The second user is the invited device. It names the inviter, user 1.
			Assert.Equal(1, (int)users[1]["InvitedBy"]);
			Assert.Contains(2, users[0]["Follows"].AsArray().Select(f => (int)f));
			Assert.Contains(1, users[1]["Follows"].AsArray().Select(f => (int)f));
			Assert.Contains(users[0]["Presents"].AsArray(), p => (string)p["text"] == "invite");
		}
	}

	// The copy window's OK closes it alone: back on the code, then on the invite's mode, the code's input closes with no other window.
	[Fact]
	public void TheCopiedCodesWindowClosesAloneAndTheInputAfterIt()
	{
		using (GameRun player = GameRun.Saved()) {
			string log = player.Play(Then(GameRun.NextPlay, Friend, "wait 2", First, "wait 2", First, "wait 1", First, "wait 1", Second, "wait 1",
				Second, "wait 1", Close, "wait 3"));
			Assert.Contains("window in front: DialogCopy (招待コードをコピーしました)", log);
			Assert.Contains("window in front: DialogInput", log);
			// Only the part after the last close is searched, so the window left in front is the
			// one after it.
			Assert.Contains("[start] window in front: none", log.Substring(log.LastIndexOf("> " + Close)));
			Assert.DoesNotContain("DialogLineMatchingMenu", log);
		}
	}

	// From the map's recommended islands to a friend's island: liked (a second like is refused), made a favourite, and left for home,
	// where the map opens again and the player's own island opens its menu; the player's own island is kept through the visit.
	[Fact]
	public void AFriendsIslandIsVisitedLikedAndFavoured()
	{
		using (GameRun player = GameRun.Saved(save => save["user"]["money"] = 1234))
		using (GameRun friend = GameRun.NewDevice().OnServerOf(player)) {
			// The friend plays once so that the server has a second island to show.
			friend.Play(Then(GameRun.FirstPlay, "pause"));
			string log = player.Play(Then(GameRun.NextPlay, Map, "wait 4", First, "wait 3", Island, "wait 10", Like, "wait 2", Like, "wait 2",
				Favourite, "wait 2", First, "wait 2", Home, "wait 10", "tap 560 120", "wait 3", Island, "wait 2", Close, "wait 2", Close, "wait 2"));
			Assert.Equal(2, Count(log, "loading scene SwitchFriendIsland"));
			Assert.Contains("the interface says: いいね！済みです", log);
			Assert.Contains("window in front: SailorSpeechYesNo(Clone) (この島をお気に入りにする？", log);
			Assert.Contains("window in front: DialogMyIslandMenu", log);
			Assert.Contains("window in front: DialogMoveFriendIsland (1人", log);

			JsonArray users = player.Server();
			// The refused second like leaves the count at 1.
			Assert.Equal(1, (int)users[1]["LikeCount"]);
			Assert.Contains(2, users[0]["Follows"].AsArray().Select(f => (int)f));
			// The visit does not change the player's coins.
			Assert.Equal(1234, (int)player.SaveData()["user"]["money"]);
		}
	}

	// Back home from a friend's island (the game scene built again), an empty field's popup stands above it, placed through the
	// interface's camera: the wheat dragged from it sows the field.
	[Fact]
	public void AFieldIsSownAfterAVisitToAFriendsIsland()
	{
		using (GameRun player = GameRun.Saved(save => {
			// The third field is emptied: no item and time "0".
			save["field"]["item"][2] = -1;
			save["field"]["time"][2] = "0";
			save["user"]["itemcount"][(int)ItemList.WHEAT] = 2;
		}))
		using (GameRun friend = GameRun.NewDevice().OnServerOf(player)) {
			friend.Play(Then(GameRun.FirstPlay, "pause"));
			string log = player.Play(Then(GameRun.NextPlay, Map, "wait 4", First, "wait 3", Island, "wait 10", Home, "wait 10", Close, "wait 2",
				"tap 360 120", "wait 1", "drag 260 360 360 120", "wait 2", "pause"));
			Assert.Equal(2, Count(log, "loading scene SwitchFriendIsland"));
			// Only the part after the drag is searched, so the wheat used is the drag's sowing.
			Assert.Contains("[start] WHEAT: 2 -> 1", log.Substring(log.IndexOf("> drag 260 360 360 120")));
		}
	}

	// A new player's box holds a ruby present and a product present (CORN, 1000 + its ObjectId): one taken alone, the rest all at once,
	// and the box is empty.
	[Fact]
	public void PresentsAreTakenFromTheBoxUntilItIsEmpty()
	{
		using (GameRun run = GameRun.Saved()) {
			string log = run.Play(Then(GameRun.NextPlay, Presents, "wait 3", "tap 240 370", "wait 3", Close, "wait 2", First, "wait 3", Close, "wait 2"));
			Assert.Contains("window in front: DialogPresentBox (Ruby x10 | welcome | トウモロコシ x5 | welcome", log);
			Assert.Contains("window in front: DialogPresentGet (ルビー x10", log);
			Assert.Contains("[start] ruby: 0 -> 10", log);
			Assert.Contains("[start] CORN: 0 -> 5", log);
			Assert.Contains("window in front: DialogPresentBox (プレゼントボックス | すべて受け取る | プレゼントはありません", log);
			Assert.Empty(run.Server()[0]["Presents"].AsArray());
			Assert.Equal(10, (int)run.Server()[0]["Gold"]);
		}
	}

	// Five presents: the one on the second page taken, the box goes back to the first page, which holds the four left.
	[Fact]
	public void TakingTheLastPageEmptyShowsThePageBefore()
	{
		using (GameRun run = GameRun.Saved()) {
			JsonArray users = run.Server();
			// Presents 3 to 5 follow the two welcome ones, making five. LastPresentId moves with
			// them.
			for (int id = 3; id <= 5; id++)
				users[0]["Presents"].AsArray().Add(new JsonObject { ["id"] = id, ["text"] = "event" + id, ["type"] = "gold", ["nm"] = "Ruby", ["count"] = "10" });
			users[0]["LastPresentId"] = 5;
			System.IO.File.WriteAllText(System.IO.Path.Combine(run.Data, "GameServer.json"), users.ToJsonString());
			string log = run.Play(Then(GameRun.NextPlay, Presents, "wait 3", "tap 560 120", "wait 1", "tap 240 370", "wait 3", Close, "wait 2"));
			Assert.Contains("window in front: DialogPresentGet (ルビー x10", log);
			// The box is read after the take, back on page 1 with the four left.
			Assert.Contains("window in front: DialogPresentBox (Ruby x10 | welcome | トウモロコシ x5 | welcome | Ruby x10 | event3 | Ruby x10 | event4 | プレゼントボックス | すべて受け取る | ページ 1)",
				log.Substring(log.IndexOf("window in front: DialogPresentGet")));
		}
	}

	// Past level 1, the news that the server names opens at the start, and the save keeps it as seen.
	[Fact]
	public void TheNewsOpensOnceSeen()
	{
		// The player is at level 2, and news 0 is marked as seen, so the server's news 1 is
		// unseen.
		using (GameRun run = GameRun.Saved(save => { save["user"]["lv"] = 2; save["news"]["latestNewsId"] = 0; })) {
			string log = run.Play(Then(GameRun.NextPlay, "wait 3", Close, "wait 2"));
			Assert.Contains("window in front: DialogNews", log);
			Assert.Equal(1, (int)run.SaveData()["news"]["latestNewsId"]);
		}
	}

	// Connecting from the map: Meowing's search finds no location on this device and shows its error; LINE is not on it, so only the
	// invitation's copy is offered.
	[Fact]
	public void ConnectingByVoiceOrLineShowsWhatTheDeviceLacks()
	{
		using (GameRun run = GameRun.Saved()) {
			string log = run.Play(Then(GameRun.NextPlay, Map, "wait 4", Fourth, "wait 2", First, "wait 2", First, "wait 2", First, "wait 3", First, "wait 2",
				Fourth, "wait 2", Second, "wait 2", "tap 240 220", "wait 1", "tap 400 220", "wait 2"));
			Assert.Contains("window in front: DialogSearchMeowing", log);
			Assert.Contains("the point is on UI/DialogSearchMeowing/LocationError/CloseButton", log);
			Assert.DoesNotContain("LINEButton", log);
			Assert.Contains("window in front: DialogOk (招待文をコピーしました)", log);
		}
	}
}
