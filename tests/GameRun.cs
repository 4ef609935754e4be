// The tests' helper that starts the game as the start does: the start program itself (the server stand-in, its boot and game scenes),
// on a device's data folder of its own, fed the player's typed commands, unpaced (START_UNPACED); each run is a new process, as a
// new launch of the application is. A test reads what the run printed, and the game's save and the server stand-in's data it left.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// Each device owns a data folder of its own, deleted on Dispose. Each Play starts a new process on
/// that folder, so what a run leaves in it is what the next launch finds.
/// </summary>
public sealed class GameRun : IDisposable
{
	// The first play of a new device: the agreement, the title, the opening story and the fall, up to the island.
	public static readonly string[] FirstPlay = { "tap 480 260", "tap 480 180", "wait 4", "tap 480 120", "wait 3",
		"tap 480 400", "wait 3", "tap 480 400", "wait 3", "tap 480 400", "wait 3", "tap 480 400", "wait 3", "wait 25" };
	// After the first play, the tutorial's first steps as a new player goes through them: the welcome speech, the sowing speech and its two
	// windows (the fields are grown: the step leaves the sowing out and has moved the camera onto the first field), and the shop clerk's
	// speech; then the island is the player's, the tutorial's arrow on the shop.
	public static readonly string[] TutorialStart = { "wait 2", "tap 480 320", "wait 3", "tap 480 320", "wait 5", "tap 780 520", "wait 3",
		"tap 780 520", "wait 3", "tap 480 320", "wait 1" };
	// A device that played before: the title's Start, up to the island.
	public static readonly string[] NextPlay = { "wait 4", "tap 480 120", "wait 20" };
	/// <summary>
	/// The folder of the one first play, shared by every Saved device in this test process. Dispose
	/// never deletes it, because each device works on a copy of it.
	/// </summary>
	static string s_Saved;

	/// <summary>
	/// A new Guid for each device, so two devices never share their files, even when they live at
	/// the same time.
	/// </summary>
	public readonly string Data = Path.Combine(Path.GetTempPath(), "game-run-" + Guid.NewGuid().ToString("N"));
	string m_Server;
	bool m_Development;

	GameRun(string from, Action<JsonObject> change)
	{
		// Only the top-level files of from are copied. A change needs PlayerPrefs.json among them,
		// because Edit reads it before anything can be changed.
		Directory.CreateDirectory(Data);
		if (from != null)
			foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(Data, Path.GetFileName(file)));
		if (change != null) Edit(change);
	}

	// Edits the game's save, as the next launch finds it.
	public void Edit(Action<JsonObject> change)
	{
		// The save is a JSON document stored as a string inside the prefs JSON. It is parsed,
		// changed, then written back as a string.
		JsonObject prefs = Prefs();
		JsonObject save = SaveData();
		change(save);
		prefs["savedata"] = save.ToJsonString();
		File.WriteAllText(Path.Combine(Data, "PlayerPrefs.json"), prefs.ToJsonString());
	}

	// A new device, before its first boot.
	public static GameRun NewDevice()
	{
		return new GameRun(null, null);
	}

	// A device whose first play (made once) is saved and backed up, past the tutorial unless inTutorial (the tutorial's welcome is then
	// where the first play left it); change edits its saved data first.
	public static GameRun Saved(Action<JsonObject> change = null, bool inTutorial = false)
	{
		// Only the first call pays for a whole first play. Later calls copy its result.
		if (s_Saved == null) {
			using (GameRun first = NewDevice()) {
				first.Play(FirstPlay.Append("pause").ToArray());
				// The process id in the name keeps concurrent test processes apart. The copy
				// overwrites, so a folder left by an earlier process with the same id does no
				// harm.
				string saved = Path.Combine(Path.GetTempPath(), "game-run-saved-" + Environment.ProcessId);
				Directory.CreateDirectory(saved);
				foreach (string file in Directory.GetFiles(first.Data)) File.Copy(file, Path.Combine(saved, Path.GetFileName(file)), true);
				// This is set only after the copy is complete. A first play that throws leaves it
				// null, and the next call plays again.
				s_Saved = saved;
			}
			// A device that played before has seen the news that the server has (News.json).
			using (GameRun seen = new GameRun(s_Saved, save => save["news"]["latestNewsId"] = JsonNode.Parse(File.ReadAllText(Path.Combine(Repo(), "stubs", "GameServer", "News.json")),
				null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip })["latestNewsId"].GetValue<int>())) {
				// Only the edited prefs go back into the shared folder. The seen device's own
				// folder is deleted when it is disposed.
				File.Copy(Path.Combine(seen.Data, "PlayerPrefs.json"), Path.Combine(s_Saved, "PlayerPrefs.json"), true);
			}
		}
		// PastTutorial runs before change, so a test's change can still put a tutorial line back.
		return new GameRun(s_Saved, save => {
			if (!inTutorial) PastTutorial(save);
			change?.Invoke(save);
		});
	}

	// A player's save past the tutorial: every line's progress (src/Resources/Tutorial) is done ("[Quit]"), as TutorialLine keeps it in
	// the save.
	public static void PastTutorial(JsonObject save)
	{
		// Each JSON file's name becomes a progress key. The save must already hold
		// tutorial.progress.
		foreach (string line in Directory.GetFiles(Path.Combine(Repo(), "src", "Resources", "Tutorial"), "*.json"))
			save["tutorial"]["progress"][Path.GetFileNameWithoutExtension(line)] = new JsonObject { ["name"] = "[Quit]", ["subState"] = -1 };
	}

	// A second device on the first one's server stand-in (its data file).
	public GameRun OnServerOf(GameRun first)
	{
		// Both devices then write one file. The first device must not be disposed while this one
		// still plays, because its Dispose deletes that file.
		m_Server = Path.Combine(first.Data, "GameServer.json");
		return this;
	}

	// The launches are of a development build (START_DEVELOPMENT_BUILD): the game has its debug menu.
	public GameRun DevelopmentBuild()
	{
		m_Development = true;
		return this;
	}

	// One launch of the application on this device: the typed commands, then quit; what it printed.
	public string Play(params string[] lines)
	{
		return Play(lines, null);
	}

	// A launch where the player answers what the game shows: after the commands, answer sees each printed line until it returns the
	// commands that answer it (a window's question, say); they are typed, then quit. The commands end with "wait 0", whose echo
	// answer sees last: unanswered then, the launch quits. Commands that end with "wait 0" themselves are typed without the quit, and
	// answer goes on seeing the lines (a player who waits for what comes at a time of its own).
	public string Play(string[] lines, Func<string, string[]> answer)
	{
		// The tests' own build folder name is reused for the start program. For example, a base
		// directory of ".../bin/Debug/net10.0/" loses its trailing separator, its parent is
		// "Debug", and the program is looked for in "start/bin/Debug/net10.0".
		string start = Path.Combine(Repo(), "start", "bin", new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name, "net10.0", "Start.dll");
		ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
		info.ArgumentList.Add(start);
		info.ArgumentList.Add(Data);
		info.Environment["UNITY_RESOURCES_PATH"] = Path.Combine(Repo(), "src", "Resources");
		info.Environment["START_UNPACED"] = "1";
		// The variable is removed first, so a value from the test process's own environment never
		// reaches a run that did not ask for it.
		info.Environment.Remove("GAME_SERVER_DATA");
		if (m_Server != null) info.Environment["GAME_SERVER_DATA"] = m_Server;
		// This is removed for the same reason: only DevelopmentBuild turns it on.
		info.Environment.Remove("START_DEVELOPMENT_BUILD");
		if (m_Development) info.Environment["START_DEVELOPMENT_BUILD"] = "1";
		using (Process process = Process.Start(info)) {
			// A test whose answer throws ends the launch too: it would keep the server stand-in's port from the next one.
			try {
				// Standard error is drained alongside standard output, so a full error pipe cannot
				// stall the game while its output is read. It ends up after the output in the
				// returned text.
				var error = process.StandardError.ReadToEndAsync();
				// Without answer, everything is typed at once, ending in quit, and the input is
				// closed. With answer, the input ends in "wait 0" and stays open.
				process.StandardInput.Write(string.Join("\n", lines.Append(answer == null ? "quit" : "wait 0")) + "\n");
				if (answer == null) process.StandardInput.Close();
				var log = new System.Text.StringBuilder();
				string line;
				while ((line = process.StandardOutput.ReadLine()) != null) {
					log.AppendLine(line);
					// When answer gives nothing for the echo of the final "wait 0", the empty
					// reply becomes a bare quit.
					string[] reply = answer == null ? null : answer(line) ?? (line == "> wait 0" ? new string[0] : null);
					if (reply == null) continue;
					// A reply that ends in "wait 0" keeps the input open. Any other reply gets
					// quit appended, the input is closed, and answer is dropped, so later lines
					// are only logged.
					bool more = reply.LastOrDefault() == "wait 0";
					process.StandardInput.Write(string.Join("\n", more ? reply : reply.Append("quit")) + "\n");
					if (more) continue;
					process.StandardInput.Close();
					answer = null;
				}
				// Ten minutes at most (600000 ms). The process is then killed along with its
				// children.
				if (!process.WaitForExit(600000)) process.Kill(true);
				return log + error.Result;
			} finally {
				if (!process.HasExited) process.Kill(true);
			}
		}
	}

	// The game's save (PlayerPrefs "savedata"), as the last run left it.
	public JsonObject SaveData()
	{
		// This is parsed twice: once for the prefs file, and once for the string held in its
		// "savedata".
		return JsonNode.Parse(Prefs()["savedata"].GetValue<string>()).AsObject();
	}

	public JsonObject Prefs()
	{
		return JsonNode.Parse(File.ReadAllText(Path.Combine(Data, "PlayerPrefs.json"))).AsObject();
	}

	// The users that the server stand-in keeps.
	public JsonArray Server()
	{
		return JsonNode.Parse(File.ReadAllText(Path.Combine(Data, "GameServer.json"))).AsArray();
	}

	/// <summary>
	/// CallerFilePath is filled in at build time with this source file's path. Its folder's parent
	/// is the repository, so the tests need the source tree where it was built.
	/// </summary>
	static string Repo([CallerFilePath] string path = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), ".."));
	}

	public void Dispose()
	{
		// Only this device's folder is deleted. The shared first-play folder stays.
		Directory.Delete(Data, true);
	}
}
