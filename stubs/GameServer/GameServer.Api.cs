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
		{ "/server/status", Status },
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
		{ "/serial/enabledbutton", c => new { isEnabled = s_SerialCodes.Count > 0 } },
		{ "/serial/input", U(SerialInput) },
		{ "/loginBonus/list", U(LoginBonus) },
		{ "/gold/check", U((c, u) => { object used = new { my = Me(u), useRubyCount = c.Int("amount") }; return u.Gold < c.Int("amount") ? Err(ERR_GOLD_LACK_GOLD, "not enough ruby", used) : used; }) },
		{ "/gold/use", U(UseGold) },
		{ "/gold/add", U((c, u) => { u.Gold += c.Int("amount"); return My(u); }) },
		// The ruby packs offered (yen); buying one goes through the store, which answers unpaid.
		{ "/gold/purchaseitemlist", c => new { goldItems = new[] { 10, 30, 60, 120, 250, 500 }.Select((n, i) => new { productId = "com.example.catisland.ruby" + (i + 1), goldCount = n, price = n * 12, priceTaxInclude = n * 12, exchangeRate = 1 }).ToList() } },
		{ "/rockstar/getparameter", c => RockStarSettings() },
		{ "/rockstar/getitem", U(Reward("rock")) },
		{ "/catfood/getitem", U(Reward("targetUser")) },
		{ "/flower/getitem", U(Reward("targetUser")) },
		{ "/event/getfunassyiitem", U(Reward("targetUser")) },
		{ "/explorer/rubylottery", U(RubyLottery) },
		{ "/event/eventcurrencystatus", U(EventCurrencyStatus) },
		{ "/fishing/seteventparam", U((c, u) => new { versionId = c.Int("version"), alreadyGotPresentNum = EventPresents(u, "FISHING", "FISHING" + c.Int("version"), c.Int("length")) }) },
		{ "/flower/seteventparam", U(EventPoints) },
		{ "/explorer/seteventparam", U(EventPoints) },
		{ "/fishing/getachieve", U(FishingAchieve) },
		{ "/achievement/deposit", U((c, u) => new { addRubyNum = 0, isDeposit = u.Achievements.Add(c.Int("id")), alreadyDeposit = false }) },
		{ "/function/getfunctionnote", c => new { elements = new object[0] } },
		// The tutorial steps that the server says to skip: the note in TutorialSkipNote.json beside the server's data file, or none.
		{ "/tutorialskip/getskipnote", c => SkipNote() },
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
		{ "/invite/getonetimepass", U((c, u) => new { inviteCode = Code(u), lifeTime = 3600, expiredTime = DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss") }) },
		{ "/recommenduser/list", U(Recommended) },
		{ "/geo/createfriend", U((c, u) => new { success = true }) },
		{ "/geo/searchfriend", U((c, u) => new { userList = s_Users.Where(f => f != u).Select(Info).ToList() }) },
		{ "/register/createnyankoaccount", U(CreateAccount) },
		{ "/register/authnyanko", AuthAccount },
		{ "/advanced/checkstatus", U(AdvancedStatus) },
		{ "/advanced/checkrecommendstatus", U((c, u) => new { result = "ok", userId = u.Id, isRecommendedAdvancedUser = false }) },
		{ "/advanced/changepassword", U((c, u) => c["currentPassword"] != u.Password ? Err(ERR_UNKNOWN, "wrong password") : Set(() => u.Password = c["newPassword"], new { result = "ok" })) },
		{ "/usersetting/my", U((c, u) => new { setting = new { stopper = u.Stopper, safety = u.SettingPassword != null ? "on" : "off" }, password = u.SettingPassword != null, result = "OK" }) },
		{ "/usersetting/checkpassword", U((c, u) => new { status = c["nowpassword"] == u.SettingPassword ? "OK" : "NG" }) },
		{ "/usersetting/setpassword", U((c, u) => c["newpassword"] == "" || c["newpassword"] != c["confirmpassword"] ? Err(ERR_UNKNOWN, "the passwords differ") : Set(() => u.SettingPassword = c["newpassword"], Ok)) },
		{ "/usersetting/resetpassword", U((c, u) => c["nowpassword"] != u.SettingPassword ? Err(ERR_UNKNOWN, "wrong password") : Set(() => u.SettingPassword = null, Ok)) },
		{ "/usersetting/setstopper", U((c, u) => Set(() => u.Stopper = "1", Ok)) },
		{ "/usersetting/resetstopper", U((c, u) => Set(() => u.Stopper = "0", Ok)) },
		{ "/userage/my", U((c, u) => new { userAge = Age(u), ageLimit = AgeLimit(u), noPayment = false, thisMonthYen = 0, unlockLimit = false, unlockLimitYen = 0 }) },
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

	static object SkipNote()
	{
		string file = string.IsNullOrEmpty(DataFile) ? null : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(DataFile)), "TutorialSkipNote.json");
		return file != null && File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : new { elements = new object[0] };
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
		Give(user, Presents.welcome);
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
			typeAcceptClientNumMap = client.Select(p => new { type = PresentType(p), num = int.Parse(p.count) }).ToList(),
			errorMap = new string[0],
			nextPresents = new object[0],
			hasNext = false,
		});
	}

	// A coin present is type 2; an item's (product or decoration) is 1000 + its ObjectId, which the present's nm holds.
	static int PresentType(ServerPresent p)
	{
		return p.type == "money" ? 2 : 1000 + int.Parse(p.nm);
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

	// The point events running (as the settings give them): their key, and the points at which each of their presents is given.
	public static readonly Dictionary<string, int[]> EventTargets = new Dictionary<string, int[]>();

	// The points of an event sent: each target reached puts a present of 10 rubies into the box, once.
	static object EventPoints(Call c, ServerUser u)
	{
		return new { key = c["key"], alreadyGotPresentNum = EventPresents(u, c["key"], c["key"], c.Int("point")) };
	}

	// The presents of the event's targets (EventTargets[targetsKey]) that the points reach, given once a key; how many were given.
	static int EventPresents(ServerUser u, string targetsKey, string key, int point)
	{
		int[] targets;
		int reached = EventTargets.TryGetValue(targetsKey, out targets) ? targets.Count(t => t <= point) : 0;
		int got;
		u.EventPresents.TryGetValue(key, out got);
		for (; got < reached; got++) Present(u, key, 10);
		u.EventPresents[key] = got;
		return got;
	}

	static void Present(ServerUser u, string text, int rubies)
	{
		Give(u, new List<ServerPresent> { new ServerPresent { text = text, type = "gold", nm = "Ruby", count = rubies.ToString() } });
	}

	// A fish's achievements sent: each one reached (1) or shown (2) and not yet rewarded puts a present of a ruby into the box; all the
	// reached ones come back accepted (3).
	static object FishingAchieve(Call c, ServerUser u)
	{
		int accepted = 0;
		int[] states = new int[3];
		for (int i = 0; i < 3; i++) {
			states[i] = c.Int("achieve" + (i + 1));
			if (states[i] != 1 && states[i] != 2) continue;
			if (u.FishAchievements.Add(c["fishId"] + ":" + (i + 1))) {
				Present(u, "FISHING_ACHIEVE", 1);
				accepted++;
			}
			states[i] = 3;
		}
		return new { acceptCount = accepted, achieve1 = states[0], achieve2 = states[1], achieve3 = states[2] };
	}

	static object Followers(Call c, ServerUser u)
	{
		List<ServerUser> followers = s_Users.Where(f => f.Follows.Contains(u.Id)).ToList();
		int limit = c.Int("limit") > 0 ? c.Int("limit") : followers.Count;
		return new { friends = followers.Skip(c.Int("offset")).Take(limit).Select(Info).ToList(), hasNext = c.Int("offset") + limit < followers.Count, followerCount = followers.Count };
	}

	// The islands to visit, other than the user's own: up to half the limit of the most liked, then others at random.
	static object Recommended(Call c, ServerUser u)
	{
		List<ServerUser> others = s_Users.Where(f => f != u && f.SaveData != null).ToList();
		List<ServerUser> top = others.OrderByDescending(f => f.LikeCount).Take(Math.Max(c.Int("limit") / 2, 1)).ToList();
		List<ServerUser> random = others.Except(top).OrderBy(f => Guid.NewGuid()).Take(c.Int("limit") - top.Count).ToList();
		return new { randomUsers = random.Select(Info).ToList(), topUsers = top.Select(Info).ToList() };
	}

	// A user's invite code: eight letters and digits, made when first asked for (/invite/status, /invite/getonetimepass).
	static string Code(ServerUser u)
	{
		return u.InviteCode ??= Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
	}

	// A user may enter one invite code, of another user who has invited fewer than MaxInvites: the two follow each other,
	// and each gets the invite's presents.
	static object Invite(Call c, ServerUser u)
	{
		ServerUser f = s_Users.Find(o => o.InviteCode != null && o.InviteCode == c["inviteCode"].Trim().ToUpperInvariant());
		if (f == null || f == u) return Err(ERR_UNKNOWN, "This invite code is wrong.");
		if (u.InvitedBy != 0) return Err(ERR_UNKNOWN, "You have already entered an invite code.");
		if (s_Users.Count(o => o.InvitedBy == f.Id) >= MaxInvites) return Err(ERR_UNKNOWN, "This invite code has been used up.");
		u.InvitedBy = f.Id;
		u.Follows.Add(f.Id);
		f.Follows.Add(u.Id);
		Give(u, Presents.invite);
		Give(f, Presents.invite);
		return new { FriendUserId = f.Id, message = "Invite accepted! You are friends now, and a present is in your box." };
	}

	const int MaxInvites = 10;

	static object InviteInfo(Call c, ServerUser u)
	{
		return new { existUserIsland = u.SaveData != null, inviteCode = Code(u), inviteCount = s_Users.Count(f => f.InvitedBy == u.Id), maxInviteCount = MaxInvites,
			alreadyInvite = u.InvitedBy != 0, inviteRubyCount = Presents.invite.Where(p => p.type == "gold").Sum(p => int.Parse(p.count)) };
	}

	// What the stand-in gives (Presents.json): the presents of a new user, and of each side of an invite.
	class PresentSet
	{
		public List<ServerPresent> welcome = new List<ServerPresent>();
		public List<ServerPresent> invite = new List<ServerPresent>();
	}

	static readonly PresentSet Presents = Load<PresentSet>("Presents.json");

	// The latest news (News.json): the game opens the news when it has not shown it yet.
	class NewsSet
	{
		public int latestNewsId;
	}

	static readonly NewsSet News = Load<NewsSet>("News.json");

	static T Load<T>(string file, [System.Runtime.CompilerServices.CallerFilePath] string here = "") where T : new()
	{
		string path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(here), file);
		return System.IO.File.Exists(path) ? JsonSerializer.Deserialize<T>(System.IO.File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip }) : new T();
	}

	// Puts copies of presents into a user's box, each with an id of its own.
	static void Give(ServerUser u, List<ServerPresent> presents)
	{
		foreach (ServerPresent p in presents)
			u.Presents.Add(new ServerPresent { id = ++u.LastPresentId, text = p.text, type = p.type, nm = p.nm, count = p.count, createdAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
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
		return new { userAge = Age(u), ageLimit = AgeLimit(u) };
	}
}
