// Stands in for the game's server: one user as the stand-in keeps it, in memory and in its data file.
using System;
using System.Collections.Generic;

public class ServerUser
{
	public int Id;
	public string DeviceId;
	public string Token;
	public int Gold;
	public int Level = 1;
	public int Exp;
	public int Money;
	public string Field;
	public string Seed;
	public string SaveData;
	public string IslandName = "";
	public int LikeCount;
	// The island deco set on the island, and when it ends.
	public int DecoType;
	public DateTime DecoEnd;
	public string Email;
	public string Password;
	public string SettingPassword;
	public string Stopper = "0";
	public string Birthday;
	public bool TwitterDeposited;
	public string InviteCode;
	public int InvitedBy;
	public int LastPresentId;
	// The day the last login bonus was given (a new user's first comes the next day), and how many were given.
	public string LoginBonusDate = System.DateTime.Now.ToString("yyyy-MM-dd");
	public int LoginBonusDays;
	public HashSet<int> Follows = new HashSet<int>();
	public HashSet<int> Liked = new HashSet<int>();
	public HashSet<int> Achievements = new HashSet<int>();
	public HashSet<string> Serials = new HashSet<string>();
	// The fish achievements rewarded, "fishId:number".
	public HashSet<string> FishAchievements = new HashSet<string>();
	public List<ServerPresent> Presents = new List<ServerPresent>();
	public Dictionary<string, int> EventPresents = new Dictionary<string, int>();
	public int Explorings;
	public Dictionary<int, int[]> EventCurrency = new Dictionary<int, int[]>();
}
