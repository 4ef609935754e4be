// The tutorial's main line as a new player goes through it from the start: each step from its speech or window to the next one,
// the line's progress kept in the save across a restart, and a step that the server's skip note leaves out.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

[Collection("Engine")]
public class TutorialTests
{
	static TutorialTests()
	{
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(SrcDir(), "Resources"));
	}

	static string SrcDir([CallerFilePath] string path = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "..", "src"));
	}

	// What the tutorial's cat says, as the start prints it.
	static string Says(string key)
	{
		return "[start] the tutorial says: " + GameString.GetString(key, false, true).Replace("\n", " ");
	}

	static string Step(GameRun run)
	{
		return (string)run.SaveData()["tutorial"]["progress"]["MainLine"]["name"];
	}

	// The welcome (ended by the back key), the sowing speech and its window, then the harvest's window: the fields are grown, so the step
	// leaves the sowing out; then the shop clerk's speech and the arrow on the shop, where the line waits for the player. A restart goes on
	// from that step.
	[Fact]
	public void TheLineGoesOnFromTheOpeningAndKeepsItsProgress()
	{
		using (GameRun run = GameRun.NewDevice()) {
			string log = run.Play(GameRun.FirstPlay.Concat(new[] { "wait 2", "key Escape" }).Concat(GameRun.TutorialStart.Skip(2)).ToArray());
			string[] order = { Says("SPEECH1"), "> key Escape", Says("SPEECH2"),
				"[start] window in front: TutorialPaper (" + GameString.GetString("SEEDTUTORIALTITLE1") + " | " + GameString.GetString("SEEDTUTORIALCOMMENT1") + ")",
				"[start] window in front: TutorialPaper (" + GameString.GetString("TWICECROPTUTORIALTITLE1"), Says("AKINDOSPEECH1"),
				"[start] the tutorial points at SHOP" };
			int at = 0;
			foreach (string line in order) {
				at = log.IndexOf(line, at, StringComparison.Ordinal);
				Assert.True(at >= 0, "not in order: " + line);
			}
			Assert.DoesNotContain("Exception", log);
			Assert.Equal("PurchaseField", Step(run));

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
			File.WriteAllText(Path.Combine(run.Data, "TutorialSkipNote.json"), "{\"elements\":[{\"tutorialName\":\"Opening\",\"userIds\":[-99999]}]}");
			string log = run.Play(GameRun.FirstPlay.Append("wait 3").ToArray());
			Assert.DoesNotContain(Says("SPEECH1"), log);
			Assert.Contains(Says("SPEECH2"), log);
			Assert.Equal("Seed", Step(run));
		}
	}
}
