// Stands in for the game's server: the login bonus, the serial codes and the age limits, from its plain files beside this one
// (LoginBonus.json, SerialCodes.json, AgeLimits.json), and the player's account and settings as it keeps them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

public static partial class GameServer
{
	// The login bonus that the server adds itself (LoginBonusDialog.ItemType.RUBYID); the game adds the others when its window closes.
	const int BONUS_RUBY = 1;

	static readonly JsonArray s_LoginBonus = (JsonArray)Table("LoginBonus.json")["days"];
	static readonly JsonArray s_SerialCodes = (JsonArray)Table("SerialCodes.json")["codes"];
	static readonly JsonArray s_AgeLimits = (JsonArray)Table("AgeLimits.json")["limits"];

	static JsonNode Table(string name, [CallerFilePath] string here = "")
	{
		return JsonNode.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), name)));
	}

	// One bonus a day, the next day of the table each time (debug "1" asks for one again); mark is the day of the last one given.
	static object LoginBonus(Call c, ServerUser u)
	{
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		bool add = c["debug"] == "1" || u.LoginBonusDate != today;
		JsonNode item = null;
		if (add)
		{
			item = s_LoginBonus[u.LoginBonusDays % s_LoginBonus.Count];
			u.LoginBonusDays++;
			u.LoginBonusDate = today;
			if ((int)item["id"] == BONUS_RUBY) u.Gold += (int)item["count"];
		}
		return new { itemList = s_LoginBonus, addItem = item, mark = (u.LoginBonusDays + s_LoginBonus.Count - 1) % s_LoginBonus.Count + 1, isAdd = add, my = Me(u), latestNewsId = News.latestNewsId };
	}

	// A serial code known to the server puts its present into the box, once for each user.
	static object SerialInput(Call c, ServerUser u)
	{
		JsonNode code = s_SerialCodes.FirstOrDefault(s => (string)s["code"] == c["code"].Trim());
		if (code == null) return Err(ERR_UNKNOWN, "invalid serial code");
		if (!u.Serials.Add((string)code["code"])) return Err(ERR_UNKNOWN, "this serial code has already been used");
		Give(u, new List<ServerPresent> { new ServerPresent { text = "serial", type = (string)code["type"], nm = (string)code["nm"], count = (string)code["count"] } });
		return new { pageNum = 1, hasNext = false, list = u.Presents, my = Me(u), message = (string)code["message"] };
	}

	// The account of the advanced settings, once the player has made one (userType 3: an account of this game).
	static object AdvancedStatus(Call c, ServerUser u)
	{
		bool account = u.Email != null;
		return new { isNotOpen = false, result = account ? "account" : "guest", guestUser = account ? new { userId = u.Id, userType = 3 } : null,
			account = account ? new { email = u.Email, userId = u.Id } : null };
	}

	// The spending limit of the player's age, or "notset" before the player gave a birthday.
	static JsonNode AgeLimit(ServerUser u)
	{
		if (u.Birthday == null) return new JsonObject { ["name"] = "notset" };
		DateTime birthday = DateTime.Parse(u.Birthday, CultureInfo.InvariantCulture);
		int age = DateTime.Today.Year - birthday.Year - (DateTime.Today < birthday.AddYears(DateTime.Today.Year - birthday.Year) ? 1 : 0);
		return s_AgeLimits.First(l => (int)l["fromAge"] <= age && age <= (int)l["toAge"]);
	}
}
