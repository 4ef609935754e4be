// The boot and settings part: the config window on the title and in the game, advanced settings, serial codes, the login bonus,
// and the network errors at boot, played from the start as a player plays them.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel, so no two of them hold port 8110 or play
/// the game at once.
/// </summary>
[Collection("Engine")]
public class BootTests
{
	// The title's config window at its corner, and the game's menu Config button.
	static readonly string[] TitleConfig = { "wait 4", "tap 850 120", "wait 1" };
	const string GameConfig = "tap 50 30";

	/// <summary>
	/// Builds a new array with first's steps before the others, so the shared TitleConfig array is
	/// never changed.
	/// </summary>
	static string[] Then(string[] first, params string[] more)
	{
		return first.Concat(more).ToArray();
	}

	// Another program answering at the game server's port, with an error to every request: the start finds the port taken.
	static HttpListener Broken()
	{
		HttpListener listener = new HttpListener();
		// Start throws if another listener already holds this prefix, so each Broken must be
		// disposed before the next one.
		listener.Prefixes.Add("http://localhost:8110/");
		listener.Start();
		Task.Run(async () => {
			while (true) {
				HttpListenerContext context;
				// Disposing the listener makes the pending GetContextAsync throw, and that ends
				// this loop and the task.
				try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
				context.Response.StatusCode = 501;
				context.Response.Close();
			}
		});
		return listener;
	}

	// The switches set on the title stay set in the game; the stopper and the password go to the server; two passwords that differ are refused.
	[Fact]
	public void ConfigSwitchesAreSetOnTheTitleAndInTheGameAndKept()
	{
		using (GameRun run = GameRun.Saved()) {
			string log = run.Play(Then(TitleConfig, "tap 240 440", "tap 780 520", "tap 480 120", "wait 20", GameConfig, "wait 1",
				"tap 380 440", "tap 240 370", "wait 1", "tap 180 520",
				"tap 380 370", "wait 1", "tap 380 420", "type 1234", "tap 380 350", "type 1235", "tap 630 350", "wait 1", "tap 780 520", "wait 1",
				"tap 380 350", "type 1234", "tap 630 350", "wait 1", "tap 180 520", "tap 780 520", "wait 1", GameConfig));
			Assert.Contains("window in front: DialogConfig (BGM on | SE on | PUSH on | STOPPER off | SECURITY off)", log);
			Assert.Contains("the point is on UI/ShutterParent/Config", log);
			Assert.Contains("[start] window in front: DialogConfig (BGM off | SE on | PUSH on | STOPPER off | SECURITY off)", log);
			Assert.Contains("window in front: DialogOk (パスワードが正しくありません)", log);
			// Only the log before quitting counts here, so the last window shown before quitting
			// must be the config with every change.
			Assert.EndsWith("window in front: DialogConfig (BGM off | SE off | PUSH on | STOPPER on | SECURITY on)", log.Split("\n> quit")[0]);
			JsonObject prefs = run.Prefs();
			// A key missing from the prefs counts as "1", meaning on. Here BGM and SE end off,
			// Push stays on, and Stopper and Security are turned on.
			Assert.Equal(new[] { "0", "0", "1", "1", "1" }, new[] { "UseBGM", "UseSE", "UsePush", "UseStopper", "UseSecurity" }.Select(k => (string)prefs[k] ?? "1"));
			Assert.Equal("1", (string)run.Server()[0]["Stopper"]);
			Assert.Equal("1234", (string)run.Server()[0]["SettingPassword"]);
		}
	}

	// A code that the server knows puts its present into the box, once; a wrong code and a used one show the server's error.
	[Fact]
	public void ASerialCodeGivesItsPresentOnceAndAWrongOneShowsTheError()
	{
		using (GameRun run = GameRun.Saved()) {
			string log = run.Play(Then(TitleConfig, "tap 520 370", "wait 1", "tap 420 360", "type WRONG-CODE", "tap 630 360", "wait 1", "tap 780 520", "wait 1",
				"tap 420 360", "type NEKO-RUBY-50", "tap 630 360", "wait 1", "tap 780 520", "wait 1", "tap 630 360", "wait 1"));
			Assert.Contains("window in front: DialogSerialInput (ふっかつのじゅもん | じゅもんを入力してください | 入力 | じゅもんは1人1回まで使えます)", log);
			Assert.Contains("window in front: DialogNetworkError (invalid serial code | エラーコード：1)", log);
			Assert.Contains("window in front: DialogOk (50 rubies", log);
			Assert.Contains("window in front: DialogNetworkError (this serial code has already been used | エラーコード：1)", log);
			// Single fails if the used code added a second present. The string casts need JSON
			// strings; a number stored there throws.
			JsonNode present = run.Server()[0]["Presents"].AsArray().Single(p => (string)p["text"] == "serial");
			Assert.Equal(new[] { "gold", "50" }, new[] { (string)present["type"], (string)present["count"] });
		}
	}

	// An account made in the advanced settings (a password too short first), shown when they open again, and its password changed.
	[Fact]
	public void AnAccountIsMadeInTheAdvancedSettingsAndItsPasswordChanged()
	{
		using (GameRun run = GameRun.Saved()) {
			string log = run.Play(GameRun.NextPlay.Concat(new[] { GameConfig, "wait 1", "tap 660 370", "wait 1", "tap 380 360",
				"tap 420 450", "type neko@example.com", "tap 420 390", "type abc", "tap 420 330", "type abc", "tap 420 270", "tap 660 390",
				"tap 420 210", "type tama", "tap 660 210", "wait 1", "tap 780 520", "wait 1",
				"tap 420 390", "type secret1", "tap 420 330", "type secret1", "tap 660 210", "wait 1", "tap 780 520", "wait 1", "tap 780 520", "wait 1",
				"tap 660 370", "wait 1", "tap 380 320", "tap 420 420", "type secret1", "tap 420 360", "type newpass1", "tap 420 300", "type newpass1",
				"tap 630 300", "wait 1" }).ToArray());
			Assert.Contains("window in front: DialogOk (パスワードは6文字以上にしてください)", log);
			Assert.Contains("window in front: DialogOk (アカウントを登録しました)", log);
			Assert.Contains("window in front: DialogAdvanced (neko@example.com)", log);
			Assert.Contains("window in front: DialogOk (パスワードを変更しました)", log);
			// The stored password must be the last one set, newpass1, not secret1.
			Assert.Equal(new[] { "neko@example.com", "newpass1" }, new[] { (string)run.Server()[0]["Email"], (string)run.Server()[0]["Password"] });
		}
	}

	// Opened again on a registered account, the change secret question button turns the page and registers nothing again.
	[Fact]
	public void TheChangeSecretQuestionButtonOfARegisteredAccountRegistersNothing()
	{
		using (GameRun run = GameRun.Saved()) {
			string log = run.Play(GameRun.NextPlay.Concat(new[] { GameConfig, "wait 1", "tap 660 370", "wait 1", "tap 380 360",
				"tap 420 450", "type neko@example.com", "tap 420 390", "type secret1", "tap 420 330", "type secret1", "tap 420 270", "tap 660 390",
				"tap 420 210", "type tama", "tap 660 210", "wait 1", "tap 780 520", "wait 1", "tap 780 520", "wait 1",
				"tap 660 370", "wait 1", "tap 580 320", "wait 1" }).ToArray());
			// Only what follows the change button's tap is checked, so the registration's earlier
			// DialogOk windows don't count. If that tap is missing, IndexOf gives -1 and Substring
			// throws.
			string change = log.Substring(log.IndexOf("> tap 580 320"));
			Assert.Contains("the point is on UI/DialogAdvanced/NyankoRegistered/ChangeSecretQuestionButton", change);
			Assert.DoesNotContain("DialogOk", change);
		}
	}

	// The day after the last bonus, the game opens the bonus window and its coins are given when it closes; the same day again, none.
	[Fact]
	public void TheLoginBonusIsGivenOnceADay()
	{
		using (GameRun run = GameRun.Saved()) {
			string server = Path.Combine(run.Data, "GameServer.json");
			JsonArray users = JsonNode.Parse(File.ReadAllText(server)).AsArray();
			// Yesterday, in local time as yyyy-MM-dd, so this launch counts as a new day for the
			// bonus.
			users[0]["LoginBonusDate"] = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
			File.WriteAllText(server, users.ToJsonString());
			int money = (int)run.SaveData()["user"]["money"];

			string log = run.Play(GameRun.NextPlay.Concat(new[] { "wait 5", "tap 780 520", "wait 1" }).ToArray());
			Assert.Contains("window in front: DialogLoginBonus (スタート | 毎日来てプレゼントをもらおう！ | 1 | 100 |", log);
			// With 500 saved, this line must read "[start] money: 500 -> 600".
			Assert.Contains("[start] money: " + money + " -> " + (money + 100), log);
			Assert.Equal(money + 100, (int)run.SaveData()["user"]["money"]);
			Assert.Equal(1, (int)run.Server()[0]["LoginBonusDays"]);

			Assert.DoesNotContain("DialogLoginBonus", run.Play(GameRun.NextPlay.Concat(new[] { "wait 5" }).ToArray()));
		}
	}

	// When the user can't be made, the network error says so and the agreement stays; agreeing again with the server there goes on.
	[Fact]
	public void AFailedAgreementShowsTheNetworkErrorAndAgreeingAgainGoesOn()
	{
		using (GameRun run = GameRun.NewDevice()) {
			string[] agree = { "tap 480 260", "tap 480 180", "wait 4" };
			using (Broken()) {
				string log = run.Play(Then(agree, "tap 780 520", "wait 1"));
				Assert.Contains("window in front: DialogNetworkError (通信エラーが発生しました。", log);
				Assert.Contains("エラーコード：1001)", log);
				Assert.Contains("the point is on UI/DialogNetworkError/CloseButton", log);
				Assert.Contains("[start] window in front: none", log);
			}
			// Broken is disposed by here, which frees the port, so agreeing again must go through.
			// Single shows the failed try made no user.
			Assert.DoesNotContain("DialogNetworkError", run.Play(Then(agree, "tap 480 120", "wait 3")));
			Assert.Single(run.Server());
		}
	}

	// Without the server, Start shows the download error and stays to be tapped again; once the island has loaded, a launch without
	// the server loads it from the device and says the login bonus waits for the connection.
	[Fact]
	public void WithoutTheServerStartShowsItsErrorAndTheGameSaysSo()
	{
		using (GameRun run = GameRun.Saved()) {
			using (Broken())
				Assert.Contains("window in front: DialogTextureDownloadError", run.Play(GameRun.NextPlay));
			// This middle launch, with the server, must load the island; otherwise the third
			// launch has nothing on the device to load.
			Assert.Contains("loading scene game", run.Play(GameRun.NextPlay));
			using (Broken())
				Assert.Contains("window in front: DialogNetworkNoConnection (通信できませんでした | ログインボーナスは次に通信できた時に受け取れます)", run.Play(GameRun.NextPlay));
		}
	}
}
