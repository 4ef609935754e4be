// Stands in for the game's server: what each API path answers, in the shape of the game's *Model classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

public static partial class GameServer
{
	// ErrorCode values the game reads from error[0].
	const int ERR_UNKNOWN = 1, ERR_USER_ALREADY_REGISTRY = 100, ERR_USERAGE_INVALID_BIRTH = 110, ERR_GOLD_LACK_GOLD = 200,
		ERR_FRIEND_ALREADY_FOLLOW = 300, ERR_FRIENDISLAND_ALREADY_LIKE = 402, ERR_SNS_TWITTER_ALREADY_DEPOSIT = 500;

	static readonly object Ok = new { };

	static readonly Dictionary<string, Func<Call, object>> s_Apis = new Dictionary<string, Func<Call, object>>
	{
		{ "/server/status", c => Ok },
		{ "/user/create", CreateUser },
		{ "/user/my", U((c, u) => My(u)) },
		{ "/debug/errorcookie", U((c, u) => My(u)) },
		{ "/user/assetlist", c => new { downloadSoundList = new object[0] } },
		{ "/user/assettexturelist", c => new { downloadTextureList = new object[0] } },
		{ "/save/param", U((c, u) => { u.Level = c.Int("lv"); u.Exp = c.Int("exp"); u.Money = c.Int("money"); return My(u); }) },
		{ "/save/field", U((c, u) => { u.Field = c["field"]; return My(u); }) },
		{ "/save/backuppre", U((c, u) => new { seed = u.Seed = Guid.NewGuid().ToString("N") }) },
		{ "/save/backup", U(Backup) },
		{ "/save/errorbackuplog", c => Ok },
		{ "/friendisland/getisland", Island },
		{ "/friendisland/getfriendisland", Island },
		{ "/friendisland/myisland", U((c, u) => new { myIsland = Info(u) }) },
		{ "/friendisland/create", U((c, u) => { u.IslandName = c["name"]; return new { success = true }; }) },
		{ "/friendisland/changename", U((c, u) => { u.IslandName = c["name"]; return Ok; }) },
		{ "/friendisland/setislanddeco", U(SetIslandDeco) },
		{ "/friendisland/addlike", U(AddLike) },
		{ "/friendisland/getfriendislandinformation", U((c, u) => Other(c, "friendUserId", f => new { friendIsland = Info(f) })) },
		{ "/present/list", U((c, u) => PresentList(u, null)) },
		{ "/present/accept", U(AcceptPresents) },
		{ "/serial/enabledbutton", c => new { isEnabled = false } },
		{ "/serial/input", c => Err(ERR_UNKNOWN, "invalid serial code") },
		{ "/loginBonus/list", U((c, u) => new { itemList = new object[0], mark = 0, isAdd = false, my = Me(u), latestNewsId = 0 }) },
		{ "/gold/check", U((c, u) => { object used = new { my = Me(u), useRubyCount = c.Int("amount") }; return u.Gold < c.Int("amount") ? Err(ERR_GOLD_LACK_GOLD, "not enough ruby", used) : used; }) },
		{ "/gold/use", U(UseGold) },
		{ "/gold/add", U((c, u) => { u.Gold += c.Int("amount"); return My(u); }) },
		// The ruby packs offered (yen); buying one goes through the store, which answers unpaid.
		{ "/gold/purchaseitemlist", c => new { goldItems = new[] { 10, 30, 60, 120, 250, 500 }.Select((n, i) => new { productId = "com.example.catisland.ruby" + (i + 1), goldCount = n, price = n * 12, priceTaxInclude = n * 12, exchangeRate = 1 }).ToList() } },
		{ "/rockstar/getparameter", c => new { maxStarNum = 3, interval = 3600, itemList = new[] { new { id = 1, count = 1, weight = 10 }, new { id = 2, count = 100, weight = 90 } } } },
		{ "/rockstar/getitem", U(Reward("rock")) },
		{ "/catfood/getitem", U(Reward("targetUser")) },
		{ "/flower/getitem", U(Reward("targetUser")) },
		{ "/event/getfunassyiitem", U(Reward("targetUser")) },
		{ "/explorer/rubylottery", U((c, u) => new { IS_WIN = false, RUBY_COUNT = 0 }) },
		{ "/event/eventcurrencystatus", c => new { eventId = c.Int("eventId"), itemId = c.Int("itemId"), count = c.Int("count"), totalCount = c.Int("totalCount") } },
		{ "/fishing/seteventparam", c => new { versionId = c.Int("version"), alreadyGotPresentNum = 0 } },
		{ "/flower/seteventparam", U(EventPoints) },
		{ "/explorer/seteventparam", U(EventPoints) },
		{ "/fishing/getachieve", c => new { acceptCount = 0, achieve1 = c.Int("achieve1"), achieve2 = c.Int("achieve2"), achieve3 = c.Int("achieve3") } },
		{ "/achievement/deposit", U((c, u) => new { addRubyNum = 0, isDeposit = u.Achievements.Add(c.Int("id")), alreadyDeposit = false }) },
		{ "/function/getfunctionnote", c => new { elements = new object[0] } },
		{ "/tutorialskip/getskipnote", c => new { elements = new object[0] } },
		{ "/friend/follow", U((c, u) => Other(c, "targetUserId", f => u.Follows.Add(f.Id) ? new { alreadyFriend = f.Follows.Contains(u.Id) } : Err(ERR_FRIEND_ALREADY_FOLLOW, "already followed"))) },
		{ "/friend/forcefollow", U((c, u) => Other(c, "targetUserId", f => { u.Follows.Add(f.Id); return new { alreadyFriend = f.Follows.Contains(u.Id) }; })) },
		{ "/friend/unfollow", U((c, u) => Other(c, "targetUserId", f => { u.Follows.Remove(f.Id); return new { alreadyFriend = false }; })) },
		{ "/friend/remove", U((c, u) => Other(c, "targetUserId", f => { f.Follows.Remove(u.Id); return Ok; })) },
		{ "/friend/quickpermit", U((c, u) => Other(c, "targetUserId", f => { u.Follows.Add(f.Id); return Ok; })) },
		{ "/friend/followlist", U((c, u) => new { friends = s_Users.Where(f => u.Follows.Contains(f.Id)).Select(Info).ToList(), myIsland = Info(u) }) },
		{ "/friend/followerlist", U(Followers) },
		{ "/friend/invite", U(Invite) },
		{ "/friend/easyinvite", U(Invite) },
		{ "/friend/getinviteincentive", U(InviteInfo) },
		{ "/invite/status", U(InviteInfo) },
		{ "/invite/caninvite", c => new { canInvite = true } },
		{ "/invite/getonetimepass", U((c, u) => new { inviteCode = u.Id.ToString(), lifeTime = 3600, expiredTime = DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss") }) },
		{ "/recommenduser/list", U((c, u) => new { randomUsers = s_Users.Where(f => f != u).Select(Info).ToList(), topUsers = s_Users.OrderByDescending(f => f.LikeCount).Select(Info).ToList() }) },
		{ "/geo/createfriend", U((c, u) => new { success = true }) },
		{ "/geo/searchfriend", U((c, u) => new { userList = s_Users.Where(f => f != u).Select(Info).ToList() }) },
		{ "/register/createnyankoaccount", U(CreateAccount) },
		{ "/register/authnyanko", AuthAccount },
		{ "/advanced/checkstatus", U((c, u) => new { isNotOpen = false, result = u.Email == null ? "guest" : "account" }) },
		{ "/advanced/checkrecommendstatus", U((c, u) => new { result = "ok", userId = u.Id, isRecommendedAdvancedUser = false }) },
		{ "/advanced/changepassword", U((c, u) => c["currentPassword"] != u.Password ? Err(ERR_UNKNOWN, "wrong password") : Set(() => u.Password = c["newPassword"], new { result = "ok" })) },
		{ "/usersetting/my", U((c, u) => new { setting = new { stopper = u.Stopper, safety = "0" }, password = u.SettingPassword != null, result = "OK" }) },
		{ "/usersetting/checkpassword", U((c, u) => new { status = c["nowpassword"] == u.SettingPassword ? "OK" : "NG" }) },
		{ "/usersetting/setpassword", U((c, u) => Set(() => u.SettingPassword = c["newpassword"], Ok)) },
		{ "/usersetting/resetpassword", U((c, u) => c["nowpassword"] != u.SettingPassword ? Err(ERR_UNKNOWN, "wrong password") : Set(() => u.SettingPassword = null, Ok)) },
		{ "/usersetting/setstopper", U((c, u) => Set(() => u.Stopper = "1", Ok)) },
		{ "/usersetting/resetstopper", U((c, u) => Set(() => u.Stopper = "0", Ok)) },
		{ "/userage/my", U((c, u) => new { userAge = Age(u), noPayment = false, thisMonthYen = 0, unlockLimit = false, unlockLimitYen = 0 }) },
		{ "/userage/updatebirthday", U(UpdateBirthday) },
		{ "/userage/unlocklimit", U((c, u) => Ok) },
		{ "/sns/twitterdeposit", U((c, u) => u.TwitterDeposited ? Err(ERR_SNS_TWITTER_ALREADY_DEPOSIT, "already deposited") : Set(() => u.TwitterDeposited = true, new { type = 2, itemId = 0, count = 100 })) },
		{ "/facebook/facebookreward", c => Ok },
		{ "/pushnotification/device/post", c => Ok },
		{ "/log/save", c => Ok },
	};

	static GameServer()
	{
		foreach (string log in new[] { "addfacilitycount", "explorerpointevent", "fishinglevelup", "geteventcurrency", "getitembyorder", "getmoney",
			"gobackground", "playexploring", "playfishing", "pushstart", "rockstardeposit", "seedcounts", "skiptimeitem", "tapbigcrab", "tapbigmole",
			"tapbutterfly", "tapcrab", "tapmole", "useeventcurrency", "usemoney", "userlevelup", "viewfriendisland" })
			s_Apis.Add("/actionlog/" + log, c => Ok);
	}

	// The answers of a path that needs the user of the session.
	static Func<Call, object> U(Func<Call, ServerUser, object> api)
	{
		return c => c.User == null ? Err(ERR_UNKNOWN, "no session") : api(c, c.User);
	}

	static object Set(Action change, object answer)
	{
		change();
		return answer;
	}

	// An error answer; with: the fields the caller's error path reads beside it.
	static object Err(int code, string message, object with = null)
	{
		JsonObject answer = with == null ? new JsonObject() : JsonSerializer.SerializeToNode(with, s_Json).AsObject();
		answer["error"] = new JsonArray(code.ToString(), message);
		return answer;
	}

	static object Me(ServerUser u) { return new { id = u.Id, gold = u.Gold }; }

	static object My(ServerUser u) { return new { my = Me(u) }; }

	static object Info(ServerUser u)
	{
		return new
		{
			friendDetail = new { userId = u.Id, name = u.IslandName, likeCount = u.LikeCount, lv = u.Level, shopLv = 1, extendFieldLv = 1, address = "" },
			fireworks = new { typeId = u.DecoType, on = u.DecoEnd > DateTime.Now, limit = Math.Max(0, (int)(u.DecoEnd - DateTime.Now).TotalSeconds) },
		};
	}

	// An island deco lasts the minutes of its row in the deco list that the server shares with the game (IslandDecoShopList).
	static object SetIslandDeco(Call c, ServerUser u)
	{
		string list = Path.Combine(Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") ?? "", "IslandDecoShopList.param.json");
		JsonArray rows = File.Exists(list) ? JsonNode.Parse(File.ReadAllText(list))["m_Param"].AsArray() : new JsonArray();
		int type = c.Int("islandDecoType");
		if (type < 0 || type >= rows.Count) return Err(ERR_UNKNOWN, "no such island deco");
		u.DecoType = type;
		u.DecoEnd = DateTime.Now.AddMinutes((int)rows[type]["m_TimeMin"]);
		return new { my = Me(u) };
	}

	static object Other(Call c, string field, Func<ServerUser, object> api)
	{
		ServerUser other = FindById(c[field]);
		return other == null ? Err(ERR_UNKNOWN, "no such user") : api(other);
	}

	static object CreateUser(Call c)
	{
		ServerUser user = s_Users.Find(u => u.DeviceId == c["d"]);
		if (user != null)
		{
			c.User = user;
			return Err(ERR_USER_ALREADY_REGISTRY, "already registered");
		}
		user = new ServerUser { Id = s_Users.Count + 1, DeviceId = c["d"], Token = Guid.NewGuid().ToString("N") };
		user.Presents.Add(new ServerPresent { id = 1, text = "welcome", type = "gold", nm = "Ruby", count = "10", createdAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
		s_Users.Add(user);
		c.User = user;
		return My(user);
	}

	// A backup with a seed (isAdvancedBackup 0) must carry SHA512(seed:data), as SaveDataManager makes it.
	static object Backup(Call c, ServerUser u)
	{
		if (c["isAdvancedBackup"] == "0")
		{
			byte[] hash = SHA512.HashData(Encoding.UTF8.GetBytes(u.Seed + ":" + c["data"]));
			if (u.Seed == null || Convert.ToHexString(hash).ToLowerInvariant() != c["s"]) return Err(ERR_UNKNOWN, "bad backup hash");
		}
		u.SaveData = c["data"];
		return new { seed = u.Seed };
	}

	static object Island(Call c)
	{
		ServerUser owner = FindById(c["id"]);
		if (owner == null || owner.SaveData == null) return Err(ERR_UNKNOWN, "no island");
		bool friend = c.User != null && c.User.Follows.Contains(owner.Id);
		return new { saveData = owner.SaveData, alreadyLike = c.User != null && c.User.Liked.Contains(owner.Id), alreadyFriend = friend, isCatfood = true, isButterfly = false, isFunassyi = false };
	}

	static object AddLike(Call c, ServerUser u)
	{
		return Other(c, "friendUserId", f =>
		{
			if (!u.Liked.Add(f.Id)) return Err(ERR_FRIENDISLAND_ALREADY_LIKE, "already liked");
			f.LikeCount++;
			return new { friendIsland = Info(f) };
		});
	}

	static object PresentList(ServerUser u, object acceptList)
	{
		return new { pageNum = 1, hasNext = false, list = u.Presents, acceptList = acceptList, my = Me(u) };
	}

	static object AcceptPresents(Call c, ServerUser u)
	{
		List<int> ids = c["ids"].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
		List<ServerPresent> taken = u.Presents.Where(p => ids.Contains(p.id)).ToList();
		u.Presents.RemoveAll(taken.Contains);
		List<ServerPresent> gold = taken.Where(p => p.type == "gold").ToList();
		List<ServerPresent> client = taken.Where(p => p.type != "gold").ToList();
		u.Gold += gold.Sum(p => int.Parse(p.count));
		return PresentList(u, new
		{
			acceptedIds = gold.Select(p => p.id).ToList(),
			typeAcceptedNumMap = gold.Count == 0 ? new object[0] : new object[] { new { type = 1, num = gold.Sum(p => int.Parse(p.count)) } },
			acceptClientIds = client.Select(p => p.id).ToList(),
			typeAcceptClientNumMap = client.Select(p => new { type = PresentType(p.type), num = int.Parse(p.count) }).ToList(),
			errorMap = new string[0],
			nextPresents = new object[0],
			hasNext = false,
		});
	}

	static int PresentType(string type)
	{
		return type == "money" ? 2 : type == "product" ? 3 : 4;
	}

	static object UseGold(Call c, ServerUser u)
	{
		int amount = c.Int("amount");
		bool lack = u.Gold < amount;
		if (!lack) u.Gold -= amount;
		var used = new { my = Me(u), useRubyCount = amount };
		var answer = new { useRuby = used, used.my, used.useRubyCount };
		return lack ? Err(ERR_GOLD_LACK_GOLD, "not enough ruby", answer) : answer;
	}

	// Rock stars, cat food, seeds and the pear give coins; every tenth one a ruby (type 1: ruby, 2: coin).
	static Func<Call, ServerUser, object> Reward(string field)
	{
		return (c, u) =>
		{
			if (c.Int(field) % 10 == 0)
			{
				u.Gold++;
				return new { type = 1, itemId = 0, count = 1 };
			}
			return new { type = 2, itemId = 0, count = 100 };
		};
	}

	// The point events running: their key, and the points at which each of their presents is given.
	public static readonly Dictionary<string, int[]> EventTargets = new Dictionary<string, int[]>();

	// The points of an event sent: each target reached puts a present of 10 rubies into the box, once.
	static object EventPoints(Call c, ServerUser u)
	{
		int[] targets;
		int reached = EventTargets.TryGetValue(c["key"], out targets) ? targets.Count(t => t <= c.Int("point")) : 0;
		int got;
		u.EventPresents.TryGetValue(c["key"], out got);
		for (; got < reached; got++)
			u.Presents.Add(new ServerPresent { id = u.Presents.Select(p => p.id).DefaultIfEmpty(1).Max() + 1, text = c["key"], type = "gold", nm = "Ruby", count = "10", createdAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
		u.EventPresents[c["key"]] = got;
		return new { key = c["key"], alreadyGotPresentNum = got };
	}

	static object Followers(Call c, ServerUser u)
	{
		List<ServerUser> followers = s_Users.Where(f => f.Follows.Contains(u.Id)).ToList();
		int limit = c.Int("limit") > 0 ? c.Int("limit") : followers.Count;
		return new { friends = followers.Skip(c.Int("offset")).Take(limit).Select(Info).ToList(), hasNext = c.Int("offset") + limit < followers.Count, followerCount = followers.Count };
	}

	// An invite code is the inviting user's id (as /invite/getonetimepass gives it): the two follow each other.
	static object Invite(Call c, ServerUser u)
	{
		return Other(c, "inviteCode", f =>
		{
			u.Follows.Add(f.Id);
			f.Follows.Add(u.Id);
			return new { FriendUserId = f.Id };
		});
	}

	static object InviteInfo(Call c, ServerUser u)
	{
		return new { existUserIsland = u.SaveData != null, inviteCode = u.Id.ToString(), inviteCount = s_Users.Count(f => f.Follows.Contains(u.Id)), maxInviteCount = 10, alreadyInvite = false, inviteRubyCount = 0 };
	}

	static object CreateAccount(Call c, ServerUser u)
	{
		if (c["email"] == "" || c["password"] != c["confirmPassword"]) return Err(ERR_UNKNOWN, "bad account");
		u.Email = c["email"];
		u.Password = c["password"];
		return new { result = "ok", userId = u.Id, isRecommendedAdvancedUser = false };
	}

	// Signing in moves the account to this device.
	static object AuthAccount(Call c)
	{
		ServerUser user = s_Users.Find(u => u.Email != null && u.Email == c["email"] && u.Password == c["password"]);
		if (user == null) return Err(ERR_UNKNOWN, "wrong email or password");
		user.DeviceId = c["uniqueId"];
		c.User = user;
		return new { result = "ok", userId = user.Id, isRecommendedAdvancedUser = false };
	}

	static object Age(ServerUser u)
	{
		return new { agreement = 1, birthday = u.Birthday == null ? null : new { date = u.Birthday, timezone_type = 3, timezone = "UTC" } };
	}

	static object UpdateBirthday(Call c, ServerUser u)
	{
		DateTime birthday;
		if (!DateTime.TryParse(c["birthday"], out birthday) || birthday > DateTime.Now) return Err(ERR_USERAGE_INVALID_BIRTH, "invalid birthday");
		u.Birthday = birthday.ToString("yyyy-MM-dd HH:mm:ss");
		return new { userAge = Age(u) };
	}
}
