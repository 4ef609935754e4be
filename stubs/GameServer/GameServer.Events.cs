// Stands in for the game's server: the events it runs, from its settings file ServerStatus.json (which events run, until when, and
// their parameter tables), the explorer's ruby lottery and the event currency each user has reported.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

public static partial class GameServer
{
	static string StatusFile([CallerFilePath] string source = "")
	{
		return Path.Combine(Path.GetDirectoryName(source), "ServerStatus.json");
	}

	static JsonObject Settings()
	{
		return JsonNode.Parse(File.ReadAllText(StatusFile())).AsObject();
	}

	// The events running now: the settings' status, each end date turned into the seconds left until it; the point events' targets are kept.
	static object Status(Call c)
	{
		JsonObject status = Settings()["status"].AsObject();
		Remaining(status);
		foreach (string pointEvent in new[] { "FLOWER_POINT_EVENT", "EXPLORER_POINT_EVENT" })
			if (status[pointEvent] is JsonObject e && e["key"] != null)
				EventTargets[e["key"].GetValue<string>()] = e["targets"].AsArray().Select(t => t.GetValue<int>()).ToArray();
		return status;
	}

	static void Remaining(JsonObject fields)
	{
		foreach (var field in fields.ToList())
		{
			DateTime until;
			if (field.Value is JsonObject inner) Remaining(inner);
			else if (field.Key.EndsWith("remaining", StringComparison.OrdinalIgnoreCase) && field.Value is JsonValue value && value.TryGetValue(out string date)
				&& DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out until))
				fields[field.Key] = Math.Max(0, (until - DateTime.Now).TotalSeconds);
		}
	}

	// Every Nth exploring of a user finds rubies, which the server adds to the user's.
	static object RubyLottery(Call c, ServerUser u)
	{
		JsonNode lottery = Settings()["rubyLottery"];
		bool win = ++u.Explorings % lottery["every"].GetValue<int>() == 0;
		int rubies = win ? lottery["rubyCount"].GetValue<int>() : 0;
		u.Gold += rubies;
		return new { IS_WIN = win, RUBY_COUNT = rubies };
	}

	// The event currency a user holds and has had in all, as the game last reported it.
	static object EventCurrencyStatus(Call c, ServerUser u)
	{
		int[] kept = u.EventCurrency[c.Int("eventId")] = new[] { c.Int("count"), c.Int("totalCount") };
		return new { eventId = c.Int("eventId"), itemId = c.Int("itemId"), count = kept[0], totalCount = kept[1] };
	}
}
