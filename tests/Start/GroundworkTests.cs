// The start's groundwork: a second launch of a device continues its island, from the game's save and the server stand-in's data.
using System.Linq;
using Xunit;

/// <summary>
/// Tests in the "Engine" collection never run in parallel with each other, since they share one
/// engine.
/// </summary>
[Collection("Engine")]
public class GroundworkTests
{
	// The second run skips the opening (its commands have no story taps) and has the first run's harvest; the server knows the device.
	[Fact]
	public void ASecondRunContinuesTheIsland()
	{
		using (GameRun run = GameRun.NewDevice()) {
			// The extra tap on the first run's harvest moves WHEAT from 0 to 2, the count the
			// second run must still find.
			Assert.Contains("[start] WHEAT: 0 -> 2", run.Play(GameRun.FirstPlay.Concat(GameRun.TutorialStart).Concat(new[] { "tap 480 320", "wait 1" }).ToArray()));
			string log = run.Play(GameRun.NextPlay);
			Assert.Contains("[start] loading scene game", log);
			Assert.DoesNotContain("no session", log);
			Assert.DoesNotContain("DialogNetworkError", log);
			Assert.Equal(2, (int)run.SaveData()["user"]["itemcount"][0]);
			// One record means the second launch was not registered as a new device.
			Assert.Single(run.Server());
		}
	}
}
