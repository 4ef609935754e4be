// The farm part, played from the start's scene: seeds planted on the fields from the harvest popup, grown and harvested, the
// experience of a harvest leveling up into DialogLevelUp, a rock struck with the PICKAX and the island extended at a signboard.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

[Collection("Engine")]
public class FarmTests
{
	// The fields of the first play: map 102 is under (360, 120), map 72 under (300, 100).
	const int Field102 = 2, Field72 = 0;

	// Edits the game's save between two launches of a device.
	static void Edit(GameRun run, Action<JsonObject> change)
	{
		JsonObject prefs = run.Prefs();
		JsonObject save = run.SaveData();
		change(save);
		prefs["savedata"] = save.ToJsonString();
		File.WriteAllText(Path.Combine(run.Data, "PlayerPrefs.json"), prefs.ToJsonString());
	}

	static void Empty(JsonObject save, int field)
	{
		save["field"]["item"][field] = -1;
		save["field"]["time"][field] = "0";
	}

	static string[] Play(params string[] lines)
	{
		return GameRun.NextPlay.Concat(lines).Append("pause").ToArray();
	}

	// A seed the player has none of is refused with a caution; a field still growing takes no seed; the seed planted grows
	// (its planted time lies in the past) and is harvested twofold; a second crop goes on a second field.
	[Fact]
	public void SeedsArePlantedGrownAndHarvestedOnTwoFields()
	{
		using (GameRun run = GameRun.Saved(save => {
			Empty(save, Field102);
			save["user"]["itemcount"][0] = 1;
		})) {
			string log = run.Play(Play("tap 360 120", "wait 1", "tap 135 260", "wait 2", "tap 780 520", "wait 2",
				"tap 360 120", "wait 1", "drag 260 360 360 120", "wait 2", "tap 360 120", "wait 1", "tap 260 360", "wait 1"));
			Assert.Contains("[start] the point is on UI/HarvestPopUp/CORN", log);
			Assert.Contains("[start] window in front: DialogCaution", log);
			Assert.Single(log.Split('\n'), l => l.StartsWith("[start] WHEAT: 1 -> 0"));
			JsonObject save = run.SaveData();
			Assert.Equal(0, (int)save["field"]["item"][Field102]);
			Assert.NotEqual("0", (string)save["field"]["time"][Field102]);

			Edit(run, s => {
				s["field"]["time"][Field102] = "1";
				Empty(s, Field72);
				s["user"]["itemcount"][1] = 1;
			});
			log = run.Play(Play("tap 360 120", "wait 1", "tap 300 100", "wait 1", "drag 75 240 300 100", "wait 2"));
			Assert.Contains("[start] WHEAT: 0 -> 2", log);
			Assert.Contains("[start] CORN: 1 -> 0", log);
			save = run.SaveData();
			Assert.Equal(-1, (int)save["field"]["item"][Field102]);
			Assert.Equal(1, (int)save["field"]["item"][Field72]);
		}
	}

	// The harvest's experience reaches the next level: the star flies to the gauge and DialogLevelUp shows the level's items.
	[Fact]
	public void HarvestExperienceLevelsUpIntoItsDialog()
	{
		using (GameRun run = GameRun.Saved(save => {
			save["user"]["exp"] = 39;
			save["field"]["item"][Field72] = 1;
			save["field"]["time"][Field72] = "1";
		})) {
			string log = run.Play(Play("tap 300 100", "wait 5", "tap 910 620", "wait 2"));
			Assert.Contains("[start] CORN: 0 -> 2", log);
			Assert.Contains("[start] level: 1 -> 2", log);
			Assert.Contains("[start] window in front: DialogLevelUp (ニンジン | 畑 | 2", log);
			Assert.Contains("[start] the point is on UI/DialogLevelUp/CloseButton", log);
			JsonObject save = run.SaveData();
			Assert.Equal(2, (int)save["user"]["lv"]);
			// The level's items are unlocked in the shop: the carrot and a field.
			Assert.Contains(2, save["akindoshop"]["unlocked_shop_item_list"].AsArray().Select(i => (int)i));
		}
	}

	// The rock by the fields takes a PICKAX: without one a caution offers it, with one it is spent on the rock.
	[Fact]
	public void RockIsStruckWithAPickax()
	{
		using (GameRun run = GameRun.Saved()) {
			string[] rock = { "drag 800 100 300 300", "wait 2", "tap 740 240", "wait 1" };
			string log = run.Play(Play(rock.Concat(new[] { "tap 550 390", "wait 2" }).ToArray()));
			Assert.Contains("[start] the point is on UI/PickaxPopUp/PICKAX", log);
			Assert.Contains("[start] window in front: DialogCaution", log);

			Edit(run, s => s["user"]["itemcount"][75] = 2);
			log = run.Play(Play(rock.Concat(new[] { "drag 550 390 690 220", "wait 5" }).ToArray()));
			Assert.Contains("[start] PICKAX: 2 -> 1", log);
		}
	}

	// Signboard 0 opens at level 10; its DialogExtendField takes the price, and once the work's time is over the area is extended.
	[Fact]
	public void IslandIsExtendedAtASignboard()
	{
		using (GameRun run = GameRun.Saved(save => save["user"]["lv"] = 9)) {
			string log = run.Play(Play("tap 360 440", "wait 1"));
			Assert.Contains("[start] the island says: ", log);
			Assert.DoesNotContain("DialogExtendField", log);

			Edit(run, s => {
				s["user"]["lv"] = 10;
				s["user"]["money"] = 3000;
			});
			log = run.Play(Play("tap 360 440", "wait 2", "tap 360 170", "wait 3"));
			Assert.Contains("[start] window in front: DialogExtendField", log);
			Assert.Contains("[start] money: 3000 -> 2000", log);
			Assert.NotEqual("0", (string)run.SaveData()["map"]["extend_time"][0]);

			Edit(run, s => s["map"]["extend_time"][0] = "1");
			run.Play(Play("wait 3"));
			Assert.Equal(0, (int)run.SaveData()["map"]["extend_area"][0]);
		}
	}
}
