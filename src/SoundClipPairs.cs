/*
 * Three parallel record types pair a clip enum member with a fallback member of the same enum, a
 * built-in flag and a version number. Each type exposes a static TABLE of preset rows. In every
 * table the built-in rows come first and name themselves as fallback, and the rows after them have
 * is_builtin false. The fallback rule for those later rows differs per type, as noted at each
 * fall_back field. The constructors take no version and start it at 0, so any other version comes
 * from later assignment to the public field.
 */
using ex2D;
using UnityEngine;

/// <summary>
/// One row of the background music table, built only through the constructor below with plain
/// public fields.
/// </summary>
public class BGMClipPair
{
	/// <summary>
	/// The clip this row describes; TABLE lists each member at most once in either column as main.
	/// </summary>
	public BGMClips main;
	/// <summary>
	/// Alternative clip from the same enum. Built-in rows repeat main here, so choosing the
	/// fallback yields the same clip. Among the later rows, BGM_Fishing_DL, BGM_FishFight_DL and
	/// BGM_FishDictionary_DL fall back to BGM_Dummy, while BGM_FriendIsland_DL and BGM_Game_DL fall
	/// back to their plain counterparts.
	/// </summary>
	public BGMClips fall_back;
	/// <summary>
	/// True for the first eight rows of TABLE and false for the five rows after them.
	/// </summary>
	public bool is_builtin;
	/// <summary>
	/// Starts at 0 for every row. TABLE holds shared instances, so an assignment here is seen by
	/// every reader of that row for the rest of the process.
	/// </summary>
	public int version;

	/// <summary>
	/// Arguments are main, fallback, builtin in that order. Both clip arguments have the same enum
	/// type, so swapping them still compiles and quietly makes the fallback the main clip.
	/// </summary>
	public BGMClipPair(BGMClips _main, BGMClips _fallback, bool builtin)
	{
		// Stored without checks; main and fallback may be equal, and every built-in row relies on
		// that.
		main = _main;
		fall_back = _fallback;
		is_builtin = builtin;
		// Not taken as a parameter, so every row in TABLE begins with version 0.
		version = 0;
	}

	/// <summary>
	/// Built once by the static initializer when the type is first used. It is public and not
	/// readonly, so both the array reference and its elements can be replaced at runtime. Row
	/// position follows declaration order: BGM_Game is index 0, BGM_FishDictionary index 7,
	/// BGM_Fishing_DL index 8 and BGM_Game_DL index 12.
	/// </summary>
	public static BGMClipPair[] TABLE = new BGMClipPair[]
	{
		new BGMClipPair (
			BGMClips.BGM_Game,
			BGMClips.BGM_Game,
			true
		),
		new BGMClipPair (
			BGMClips.BGM_Opening,
			BGMClips.BGM_Opening,
			true
		),
		new BGMClipPair (
			BGMClips.BGM_MainTitle,
			BGMClips.BGM_MainTitle,
			true
		),
		new BGMClipPair (
			BGMClips.BGM_FriendIsland,
			BGMClips.BGM_FriendIsland,
			true
		),
		new BGMClipPair (
			BGMClips.BGM_Dummy,
			BGMClips.BGM_Dummy,
			true
		),
		new BGMClipPair (
			BGMClips.BGM_Fishing,
			BGMClips.BGM_Fishing,
			true
		),
		new BGMClipPair (
			BGMClips.BGM_FishFight,
			BGMClips.BGM_FishFight,
			true
		),
		new BGMClipPair (
			BGMClips.BGM_FishDictionary,
			BGMClips.BGM_FishDictionary,
			true
		),

		// STREAMINGBGMCLIPS

		new BGMClipPair(
			BGMClips.BGM_Fishing_DL,
			BGMClips.BGM_Dummy,
			false
		),
		new BGMClipPair(
			BGMClips.BGM_FishFight_DL,
			BGMClips.BGM_Dummy,
			false
		),
		new BGMClipPair(
			BGMClips.BGM_FishDictionary_DL,
			BGMClips.BGM_Dummy,
			false
		),
		new BGMClipPair (
			BGMClips.BGM_FriendIsland_DL,
			BGMClips.BGM_FriendIsland,
			false
		),
		new BGMClipPair (
			BGMClips.BGM_Game_DL,
			BGMClips.BGM_Game,
			false
		),
	};

}

/// <summary>
/// One row of the jingle table, with the same shape and constructor rules as BGMClipPair but over
/// JingleClips.
/// </summary>
public class JingleClipPair
{
	/// <summary>
	/// The jingle this row describes; rows JIN000 to JIN002 and their _DL members each appear once.
	/// </summary>
	public JingleClips main;
	/// <summary>
	/// Every row here names its own main as fallback, including the later rows, for example
	/// JIN000_DL falls back to JIN000_DL. Unlike the SE and most BGM rows, falling back on a
	/// non-built-in jingle returns the same member, not a built-in one.
	/// </summary>
	public JingleClips fall_back;
	/// <summary>
	/// True for JIN000, JIN001 and JIN002 at indices 0 to 2, and false for the three _DL rows at
	/// indices 3 to 5.
	/// </summary>
	public bool is_builtin;
	/// <summary>
	/// Always 0 after construction; being public on a shared instance, a later assignment affects
	/// every reader of the row.
	/// </summary>
	public int version;

	/// <summary>
	/// Same argument order as the other pair types: main, fallback, builtin. Swapping the first two
	/// compiles because they share a type.
	/// </summary>
	public JingleClipPair(JingleClips _main, JingleClips _fallback, bool builtin)
	{
		main = _main;
		fall_back = _fallback;
		is_builtin = builtin;
		// Version is not a constructor argument, so all six rows start at 0.
		version = 0;
	}

	/// <summary>
	/// Six rows built by the static initializer on first use. The array is public and not readonly,
	/// so its contents can be changed at runtime.
	/// </summary>
	public static JingleClipPair[] TABLE = new JingleClipPair[]
	{
		new JingleClipPair (
			JingleClips.JIN000,
			JingleClips.JIN000,
			true
		),
		new JingleClipPair (
			JingleClips.JIN001,
			JingleClips.JIN001,
			true
		),
		new JingleClipPair (
			JingleClips.JIN002,
			JingleClips.JIN002,
			true
		),

		// STREAMINGBGMCLIPS

		new JingleClipPair (
			JingleClips.JIN000_DL,
			JingleClips.JIN000_DL,
			false
		),
		new JingleClipPair (
			JingleClips.JIN001_DL,
			JingleClips.JIN001_DL,
			false
		),
		new JingleClipPair (
			JingleClips.JIN002_DL,
			JingleClips.JIN002_DL,
			false
		),

	};

}

/// <summary>
/// One row of the sound effect table, with the same shape and constructor rules as the BGM and
/// jingle pair types but over SEClips.
/// </summary>
public class SEClipPair
{
	/// <summary>
	/// The effect this row describes. The numbering has gaps, with SE005 to SE007 absent, so a
	/// member's number is not its table index: SE008 sits at index 5.
	/// </summary>
	public SEClips main; 
	/// <summary>
	/// Built-in rows repeat main here. Each later row maps an _DL member to the plain member with
	/// the same number, for example SE000_DL to SE000 and SE171_DL to SE171. Unlike the jingle
	/// table, falling back always lands on a built-in row.
	/// </summary>
	public SEClips fall_back;
	/// <summary>
	/// True for the plain SE rows and false for the _DL rows that follow them; the two groups cover
	/// the same numbers in the same order.
	/// </summary>
	public bool is_builtin;
	/// <summary>
	/// Starts at 0 and can be reassigned. TABLE shares the instance, so the change is visible to
	/// every later reader of that row.
	/// </summary>
	public int version;
	
	/// <summary>
	/// Takes main, fallback, builtin in that order. A swap of the first two compiles because both
	/// are SEClips.
	/// </summary>
	public SEClipPair(SEClips _main, SEClips _fallback, bool builtin)
	{
		main = _main;
		fall_back = _fallback;
		is_builtin = builtin;
		// Version is not a constructor argument, so every SE row begins at 0.
		version = 0;
	}
	
	/// <summary>
	/// Built once by the static initializer on first use of SEClipPair. The array is public and not
	/// readonly, so rows can be replaced or edited at runtime. Declaration order fixes indices: the
	/// plain rows come first from SE000, then the _DL rows in matching order starting with
	/// SE000_DL.
	/// </summary>
	public static SEClipPair[] TABLE = new SEClipPair[]
	{
				new SEClipPair (
					SEClips.SE000,
					SEClips.SE000,
					true
				),
				new SEClipPair (
					SEClips.SE001,
					SEClips.SE001,
					true
				),
				new SEClipPair (
					SEClips.SE002,
					SEClips.SE002,
					true
				),
				new SEClipPair (
					SEClips.SE003,
					SEClips.SE003,
					true
				),
				new SEClipPair (
					SEClips.SE004,
					SEClips.SE004,
					true
				),
				new SEClipPair (
					SEClips.SE008,
					SEClips.SE008,
					true
				),
				new SEClipPair (
					SEClips.SE009,
					SEClips.SE009,
					true
				),
				new SEClipPair (
					SEClips.SE010,
					SEClips.SE010,
					true
				),
				new SEClipPair (
					SEClips.SE011,
					SEClips.SE011,
					true
				),
				new SEClipPair (
					SEClips.SE012,
					SEClips.SE012,
					true
				),
				new SEClipPair (
					SEClips.SE013,
					SEClips.SE013,
					true
				),
				new SEClipPair (
					SEClips.SE016,
					SEClips.SE016,
					true
				),
				new SEClipPair (
					SEClips.SE017,
					SEClips.SE017,
					true
				),
				new SEClipPair (
					SEClips.SE018,
					SEClips.SE018,
					true
				),
				new SEClipPair (
					SEClips.SE019,
					SEClips.SE019,
					true
				),
				new SEClipPair (
					SEClips.SE020,
					SEClips.SE020,
					true
				),
				new SEClipPair (
					SEClips.SE021,
					SEClips.SE021,
					true
				),
				new SEClipPair (
					SEClips.SE023,
					SEClips.SE023,
					true
				),
				new SEClipPair (
					SEClips.SE024,
					SEClips.SE024,
					true
				),
				new SEClipPair (
					SEClips.SE025,
					SEClips.SE025,
					true
				),
				new SEClipPair (
					SEClips.SE026,
					SEClips.SE026,
					true
				),
				new SEClipPair (
					SEClips.SE031,
					SEClips.SE031,
					true
				),
				new SEClipPair (
					SEClips.SE033,
					SEClips.SE033,
					true
				),
				new SEClipPair (
					SEClips.SE038,
					SEClips.SE038,
					true
				),
				new SEClipPair (
					SEClips.SE042,
					SEClips.SE042,
					true
				),
				new SEClipPair (
					SEClips.SE043,
					SEClips.SE043,
					true
				),
				new SEClipPair (
					SEClips.SE044,
					SEClips.SE044,
					true
				),
				new SEClipPair (
					SEClips.SE045,
					SEClips.SE045,
					true
				),
				new SEClipPair (
					SEClips.SE046,
					SEClips.SE046,
					true
				),
				new SEClipPair (
					SEClips.SE048,
					SEClips.SE048,
					true
				),
				new SEClipPair (
					SEClips.SE049,
					SEClips.SE049,
					true
				),
				new SEClipPair (
					SEClips.SE050,
					SEClips.SE050,
					true
				),
				new SEClipPair (
					SEClips.SE051,
					SEClips.SE051,
					true
				),
				new SEClipPair (
					SEClips.SE052,
					SEClips.SE052,
					true
				),
				new SEClipPair (
					SEClips.SE053,
					SEClips.SE053,
					true
				),
				new SEClipPair (
					SEClips.SE054,
					SEClips.SE054,
					true
				),
				new SEClipPair (
					SEClips.SE055,
					SEClips.SE055,
					true
				),
				new SEClipPair (
					SEClips.SE056,
					SEClips.SE056,
					true
				),
				new SEClipPair (
					SEClips.SE057,
					SEClips.SE057,
					true
				),
				new SEClipPair (
					SEClips.SE058,
					SEClips.SE058,
					true
				),
				new SEClipPair (
					SEClips.SE059,
					SEClips.SE059,
					true
				),
				new SEClipPair (
					SEClips.SE060,
					SEClips.SE060,
					true
				),
				new SEClipPair (
					SEClips.SE061,
					SEClips.SE061,
					true
				),
				new SEClipPair (
					SEClips.SE062,
					SEClips.SE062,
					true
				),
				new SEClipPair (
					SEClips.SE063,
					SEClips.SE063,
					true
				),
				new SEClipPair (
					SEClips.SE065,
					SEClips.SE065,
					true
				),
				new SEClipPair (
					SEClips.SE066,
					SEClips.SE066,
					true
				),
				new SEClipPair (
					SEClips.SE067,
					SEClips.SE067,
					true
				),
				new SEClipPair (
					SEClips.SE068,
					SEClips.SE068,
					true
				),
				new SEClipPair (
					SEClips.SE069,
					SEClips.SE069,
					true
				),
				new SEClipPair (
					SEClips.SE070,
					SEClips.SE070,
					true
				),
				new SEClipPair (
					SEClips.SE071,
					SEClips.SE071,
					true
				),
				new SEClipPair (
					SEClips.SE072,
					SEClips.SE072,
					true
				),
				new SEClipPair (
					SEClips.SE073,
					SEClips.SE073,
					true
				),
				new SEClipPair (
					SEClips.SE074,
					SEClips.SE074,
					true
				),
				new SEClipPair (
					SEClips.SE075,
					SEClips.SE075,
					true
				),
				new SEClipPair (
					SEClips.SE076,
					SEClips.SE076,
					true
				),
				new SEClipPair (
					SEClips.SE077,
					SEClips.SE077,
					true
				),
				new SEClipPair (
					SEClips.SE078,
					SEClips.SE078,
					true
				),
				new SEClipPair (
					SEClips.SE079,
					SEClips.SE079,
					true
				),
				new SEClipPair (
					SEClips.SE080,
					SEClips.SE080,
					true
				),
				new SEClipPair (
					SEClips.SE081,
					SEClips.SE081,
					true
				),
				new SEClipPair (
					SEClips.SE082,
					SEClips.SE082,
					true
				),
				new SEClipPair (
					SEClips.SE083,
					SEClips.SE083,
					true
				),
				new SEClipPair (
					SEClips.SE084,
					SEClips.SE084,
					true
				),
				new SEClipPair (
					SEClips.SE085,
					SEClips.SE085,
					true
				),
				new SEClipPair (
					SEClips.SE086,
					SEClips.SE086,
					true
				),
				new SEClipPair (
					SEClips.SE087,
					SEClips.SE087,
					true
				),
				new SEClipPair (
					SEClips.SE088,
					SEClips.SE088,
					true
				),
				new SEClipPair (
					SEClips.SE089,
					SEClips.SE089,
					true
				),
				new SEClipPair (
					SEClips.SE090,
					SEClips.SE090,
					true
				),
				new SEClipPair (
					SEClips.SE091,
					SEClips.SE091,
					true
				),
				new SEClipPair (
					SEClips.SE092,
					SEClips.SE092,
					true
				),
				new SEClipPair (
					SEClips.SE093,
					SEClips.SE093,
					true
				),
				new SEClipPair (
					SEClips.SE094,
					SEClips.SE094,
					true
				),
				new SEClipPair (
					SEClips.SE095,
					SEClips.SE095,
					true
				),
				new SEClipPair (
					SEClips.SE096,
					SEClips.SE096,
					true
				),
				new SEClipPair (
					SEClips.SE097,
					SEClips.SE097,
					true
				),
				new SEClipPair (
					SEClips.SE098,
					SEClips.SE098,
					true
				),
				new SEClipPair (
					SEClips.SE099,
					SEClips.SE099,
					true
				),
				new SEClipPair (
					SEClips.SE100,
					SEClips.SE100,
					true
				),
				new SEClipPair (
					SEClips.SE101,
					SEClips.SE101,
					true
				),
				new SEClipPair (
					SEClips.SE102,
					SEClips.SE102,
					true
				),
				new SEClipPair (
					SEClips.SE103,
					SEClips.SE103,
					true
				),
				new SEClipPair (
					SEClips.SE104,
					SEClips.SE104,
					true
				),
				new SEClipPair (
					SEClips.SE105,
					SEClips.SE105,
					true
				),
				new SEClipPair (
					SEClips.SE106,
					SEClips.SE106,
					true
				),
				new SEClipPair (
					SEClips.SE107,
					SEClips.SE107,
					true
				),
				new SEClipPair (
					SEClips.SE108,
					SEClips.SE108,
					true
				),
				new SEClipPair (
					SEClips.SE109,
					SEClips.SE109,
					true
				),
				new SEClipPair (
					SEClips.SE110,
					SEClips.SE110,
					true
				),
				new SEClipPair (
					SEClips.SE111,
					SEClips.SE111,
					true
				),
				new SEClipPair (
					SEClips.SE112,
					SEClips.SE112,
					true
				),
				new SEClipPair (
					SEClips.SE113,
					SEClips.SE113,
					true
				),
				new SEClipPair (
					SEClips.SE114,
					SEClips.SE114,
					true
				),
				new SEClipPair (
					SEClips.SE115,
					SEClips.SE115,
					true
				),
				new SEClipPair (
					SEClips.SE116,
					SEClips.SE116,
					true
				),
				new SEClipPair (
					SEClips.SE117,
					SEClips.SE117,
					true
				),
				new SEClipPair (
					SEClips.SE118,
					SEClips.SE118,
					true
				),
				new SEClipPair (
					SEClips.SE119,
					SEClips.SE119,
					true
				),
				new SEClipPair (
					SEClips.SE120,
					SEClips.SE120,
					true
				),
				new SEClipPair (
					SEClips.SE121,
					SEClips.SE121,
					true
				),
				new SEClipPair (
					SEClips.SE122,
					SEClips.SE122,
					true
				),
				new SEClipPair (
					SEClips.SE123,
					SEClips.SE123,
					true
				),
				new SEClipPair (
					SEClips.SE124,
					SEClips.SE124,
					true
				),
				new SEClipPair (
					SEClips.SE125,
					SEClips.SE125,
					true
				),
				new SEClipPair (
					SEClips.SE126,
					SEClips.SE126,
					true
				),
				new SEClipPair (
					SEClips.SE127,
					SEClips.SE127,
					true
				),
				new SEClipPair (
					SEClips.SE128,
					SEClips.SE128,
					true
				),
				new SEClipPair (
					SEClips.SE129,
					SEClips.SE129,
					true
				),
				new SEClipPair (
					SEClips.SE130,
					SEClips.SE130,
					true
				),
				new SEClipPair (
					SEClips.SE131,
					SEClips.SE131,
					true
				),
				new SEClipPair (
					SEClips.SE132,
					SEClips.SE132,
					true
				),
				new SEClipPair (
					SEClips.SE133,
					SEClips.SE133,
					true
				),
				new SEClipPair (
					SEClips.SE134,
					SEClips.SE134,
					true
				),
				new SEClipPair (
					SEClips.SE135,
					SEClips.SE135,
					true
				),
				new SEClipPair (
					SEClips.SE136,
					SEClips.SE136,
					true
				),
				new SEClipPair (
					SEClips.SE137,
					SEClips.SE137,
					true
				),
				new SEClipPair (
					SEClips.SE138,
					SEClips.SE138,
					true
				),
				new SEClipPair (
					SEClips.SE139,
					SEClips.SE139,
					true
				),
				new SEClipPair (
					SEClips.SE140,
					SEClips.SE140,
					true
				),
				new SEClipPair (
					SEClips.SE141,
					SEClips.SE141,
					true
				),
				new SEClipPair (
					SEClips.SE142,
					SEClips.SE142,
					true
				),
				new SEClipPair (
					SEClips.SE143,
					SEClips.SE143,
					true
				),
				new SEClipPair (
					SEClips.SE144,
					SEClips.SE144,
					true
				),
				new SEClipPair (
					SEClips.SE145,
					SEClips.SE145,
					true
				),
				new SEClipPair (
					SEClips.SE146,
					SEClips.SE146,
					true
				),
				new SEClipPair (
					SEClips.SE147,
					SEClips.SE147,
					true
				),
				new SEClipPair (
					SEClips.SE148,
					SEClips.SE148,
					true
				),
				new SEClipPair (
					SEClips.SE149,
					SEClips.SE149,
					true
				),
				new SEClipPair (
					SEClips.SE150,
					SEClips.SE150,
					true
				),
				new SEClipPair (
					SEClips.SE151,
					SEClips.SE151,
					true
				),
				new SEClipPair (
					SEClips.SE152,
					SEClips.SE152,
					true
				),
				new SEClipPair (
					SEClips.SE153,
					SEClips.SE153,
					true
				),
				new SEClipPair (
					SEClips.SE154,
					SEClips.SE154,
					true
				),
				new SEClipPair (
					SEClips.SE155,
					SEClips.SE155,
					true
				),
				new SEClipPair (
					SEClips.SE156,
					SEClips.SE156,
					true
				),
				new SEClipPair (
					SEClips.SE157,
					SEClips.SE157,
					true
				),
				new SEClipPair (
					SEClips.SE158,
					SEClips.SE158,
					true
				),
				new SEClipPair (
					SEClips.SE159,
					SEClips.SE159,
					true
				),
				new SEClipPair (
					SEClips.SE160,
					SEClips.SE160,
					true
				),
				new SEClipPair (
					SEClips.SE161,
					SEClips.SE161,
					true
				),
				new SEClipPair (
					SEClips.SE162,
					SEClips.SE162,
					true
				),
				new SEClipPair (
					SEClips.SE163,
					SEClips.SE163,
					true
				),
				new SEClipPair (
					SEClips.SE164,
					SEClips.SE164,
					true
				),
				new SEClipPair (
					SEClips.SE165,
					SEClips.SE165,
					true
				),
				new SEClipPair (
					SEClips.SE166,
					SEClips.SE166,
					true
				),
				new SEClipPair (
					SEClips.SE167,
					SEClips.SE167,
					true
				),
				new SEClipPair (
					SEClips.SE168,
					SEClips.SE168,
					true
				),
				new SEClipPair (
					SEClips.SE169,
					SEClips.SE169,
					true
				),
				new SEClipPair (
					SEClips.SE170,
					SEClips.SE170,
					true
				),
				new SEClipPair (
					SEClips.SE171,
					SEClips.SE171,
					true
				),
				
				// STREAMINGBGMCLIPS
				
				new SEClipPair (
					SEClips.SE000_DL,
					SEClips.SE000,
					false
				),
				new SEClipPair (
					SEClips.SE001_DL,
					SEClips.SE001,
					false
				),
				new SEClipPair (
					SEClips.SE002_DL,
					SEClips.SE002,
					false
				),
				new SEClipPair (
					SEClips.SE003_DL,
					SEClips.SE003,
					false
				),
				new SEClipPair (
					SEClips.SE004_DL,
					SEClips.SE004,
					false
				),
				new SEClipPair (
					SEClips.SE008_DL,
					SEClips.SE008,
					false
				),
				new SEClipPair (
					SEClips.SE009_DL,
					SEClips.SE009,
					false
				),
				new SEClipPair (
					SEClips.SE010_DL,
					SEClips.SE010,
					false
				),
				new SEClipPair (
					SEClips.SE011_DL,
					SEClips.SE011,
					false
				),
				new SEClipPair (
					SEClips.SE012_DL,
					SEClips.SE012,
					false
				),
				new SEClipPair (
					SEClips.SE013_DL,
					SEClips.SE013,
					false
				),
				new SEClipPair (
					SEClips.SE016_DL,
					SEClips.SE016,
					false
				),
				new SEClipPair (
					SEClips.SE017_DL,
					SEClips.SE017,
					false
				),
				new SEClipPair (
					SEClips.SE018_DL,
					SEClips.SE018,
					false
				),
				new SEClipPair (
					SEClips.SE019_DL,
					SEClips.SE019,
					false
				),
				new SEClipPair (
					SEClips.SE020_DL,
					SEClips.SE020,
					false
				),
				new SEClipPair (
					SEClips.SE021_DL,
					SEClips.SE021,
					false
				),
				new SEClipPair (
					SEClips.SE023_DL,
					SEClips.SE023,
					false
				),
				new SEClipPair (
					SEClips.SE024_DL,
					SEClips.SE024,
					false
				),
				new SEClipPair (
					SEClips.SE025_DL,
					SEClips.SE025,
					false
				),
				new SEClipPair (
					SEClips.SE026_DL,
					SEClips.SE026,
					false
				),
				new SEClipPair (
					SEClips.SE031_DL,
					SEClips.SE031,
					false
				),
				new SEClipPair (
					SEClips.SE033_DL,
					SEClips.SE033,
					false
				),
				new SEClipPair (
					SEClips.SE038_DL,
					SEClips.SE038,
					false
				),
				new SEClipPair (
					SEClips.SE042_DL,
					SEClips.SE042,
					false
				),
				new SEClipPair (
					SEClips.SE043_DL,
					SEClips.SE043,
					false
				),
				new SEClipPair (
					SEClips.SE044_DL,
					SEClips.SE044,
					false
				),
				new SEClipPair (
					SEClips.SE045_DL,
					SEClips.SE045,
					false
				),
				new SEClipPair (
					SEClips.SE046_DL,
					SEClips.SE046,
					false
				),
				new SEClipPair (
					SEClips.SE048_DL,
					SEClips.SE048,
					false
				),
				new SEClipPair (
					SEClips.SE049_DL,
					SEClips.SE049,
					false
				),
				new SEClipPair (
					SEClips.SE050_DL,
					SEClips.SE050,
					false
				),
				new SEClipPair (
					SEClips.SE051_DL,
					SEClips.SE051,
					false
				),
				new SEClipPair (
					SEClips.SE052_DL,
					SEClips.SE052,
					false
				),
				new SEClipPair (
					SEClips.SE053_DL,
					SEClips.SE053,
					false
				),
				new SEClipPair (
					SEClips.SE054_DL,
					SEClips.SE054,
					false
				),
				new SEClipPair (
					SEClips.SE055_DL,
					SEClips.SE055,
					false
				),
				new SEClipPair (
					SEClips.SE056_DL,
					SEClips.SE056,
					false
				),
				new SEClipPair (
					SEClips.SE057_DL,
					SEClips.SE057,
					false
				),
				new SEClipPair (
					SEClips.SE058_DL,
					SEClips.SE058,
					false
				),
				new SEClipPair (
					SEClips.SE059_DL,
					SEClips.SE059,
					false
				),
				new SEClipPair (
					SEClips.SE060_DL,
					SEClips.SE060,
					false
				),
				new SEClipPair (
					SEClips.SE061_DL,
					SEClips.SE061,
					false
				),
				new SEClipPair (
					SEClips.SE062_DL,
					SEClips.SE062,
					false
				),
				new SEClipPair (
					SEClips.SE063_DL,
					SEClips.SE063,
					false
				),
				new SEClipPair (
					SEClips.SE065_DL,
					SEClips.SE065,
					false
				),
				new SEClipPair (
					SEClips.SE066_DL,
					SEClips.SE066,
					false
				),
				new SEClipPair (
					SEClips.SE067_DL,
					SEClips.SE067,
					false
				),
				new SEClipPair (
					SEClips.SE068_DL,
					SEClips.SE068,
					false
				),
				new SEClipPair (
					SEClips.SE069_DL,
					SEClips.SE069,
					false
				),
				new SEClipPair (
					SEClips.SE070_DL,
					SEClips.SE070,
					false
				),
				new SEClipPair (
					SEClips.SE071_DL,
					SEClips.SE071,
					false
				),
				new SEClipPair (
					SEClips.SE072_DL,
					SEClips.SE072,
					false
				),
				new SEClipPair (
					SEClips.SE073_DL,
					SEClips.SE073,
					false
				),
				new SEClipPair (
					SEClips.SE074_DL,
					SEClips.SE074,
					false
				),
				new SEClipPair (
					SEClips.SE075_DL,
					SEClips.SE075,
					false
				),
				new SEClipPair (
					SEClips.SE076_DL,
					SEClips.SE076,
					false
				),
				new SEClipPair (
					SEClips.SE077_DL,
					SEClips.SE077,
					false
				),
				new SEClipPair (
					SEClips.SE078_DL,
					SEClips.SE078,
					false
				),
				new SEClipPair (
					SEClips.SE079_DL,
					SEClips.SE079,
					false
				),
				new SEClipPair (
					SEClips.SE080_DL,
					SEClips.SE080,
					false
				),
				new SEClipPair (
					SEClips.SE081_DL,
					SEClips.SE081,
					false
				),
				new SEClipPair (
					SEClips.SE082_DL,
					SEClips.SE082,
					false
				),
				new SEClipPair (
					SEClips.SE083_DL,
					SEClips.SE083,
					false
				),
				new SEClipPair (
					SEClips.SE084_DL,
					SEClips.SE084,
					false
				),
				new SEClipPair (
					SEClips.SE085_DL,
					SEClips.SE085,
					false
				),
				new SEClipPair (
					SEClips.SE086_DL,
					SEClips.SE086,
					false
				),
				new SEClipPair (
					SEClips.SE087_DL,
					SEClips.SE087,
					false
				),
				new SEClipPair (
					SEClips.SE088_DL,
					SEClips.SE088,
					false
				),
				new SEClipPair (
					SEClips.SE089_DL,
					SEClips.SE089,
					false
				),
				new SEClipPair (
					SEClips.SE090_DL,
					SEClips.SE090,
					false
				),
				new SEClipPair (
					SEClips.SE091_DL,
					SEClips.SE091,
					false
				),
				new SEClipPair (
					SEClips.SE092_DL,
					SEClips.SE092,
					false
				),
				new SEClipPair (
					SEClips.SE093_DL,
					SEClips.SE093,
					false
				),
				new SEClipPair (
					SEClips.SE094_DL,
					SEClips.SE094,
					false
				),
				new SEClipPair (
					SEClips.SE095_DL,
					SEClips.SE095,
					false
				),
				new SEClipPair (
					SEClips.SE096_DL,
					SEClips.SE096,
					false
				),
				new SEClipPair (
					SEClips.SE097_DL,
					SEClips.SE097,
					false
				),
				new SEClipPair (
					SEClips.SE098_DL,
					SEClips.SE098,
					false
				),
				new SEClipPair (
					SEClips.SE099_DL,
					SEClips.SE099,
					false
				),
				new SEClipPair (
					SEClips.SE100_DL,
					SEClips.SE100,
					false
				),
				new SEClipPair (
					SEClips.SE101_DL,
					SEClips.SE101,
					false
				),
				new SEClipPair (
					SEClips.SE102_DL,
					SEClips.SE102,
					false
				),
				new SEClipPair (
					SEClips.SE103_DL,
					SEClips.SE103,
					false
				),
				new SEClipPair (
					SEClips.SE104_DL,
					SEClips.SE104,
					false
				),
				new SEClipPair (
					SEClips.SE105_DL,
					SEClips.SE105,
					false
				),
				new SEClipPair (
					SEClips.SE106_DL,
					SEClips.SE106,
					false
				),
				new SEClipPair (
					SEClips.SE107_DL,
					SEClips.SE107,
					false
				),
				new SEClipPair (
					SEClips.SE108_DL,
					SEClips.SE108,
					false
				),
				new SEClipPair (
					SEClips.SE109_DL,
					SEClips.SE109,
					false
				),
				new SEClipPair (
					SEClips.SE110_DL,
					SEClips.SE110,
					false
				),
				new SEClipPair (
					SEClips.SE111_DL,
					SEClips.SE111,
					false
				),
				new SEClipPair (
					SEClips.SE112_DL,
					SEClips.SE112,
					false
				),
				new SEClipPair (
					SEClips.SE113_DL,
					SEClips.SE113,
					false
				),
				new SEClipPair (
					SEClips.SE114_DL,
					SEClips.SE114,
					false
				),
				new SEClipPair (
					SEClips.SE115_DL,
					SEClips.SE115,
					false
				),
				new SEClipPair (
					SEClips.SE116_DL,
					SEClips.SE116,
					false
				),
				new SEClipPair (
					SEClips.SE117_DL,
					SEClips.SE117,
					false
				),
				new SEClipPair (
					SEClips.SE118_DL,
					SEClips.SE118,
					false
				),
				new SEClipPair (
					SEClips.SE119_DL,
					SEClips.SE119,
					false
				),
				new SEClipPair (
					SEClips.SE120_DL,
					SEClips.SE120,
					false
				),
				new SEClipPair (
					SEClips.SE121_DL,
					SEClips.SE121,
					false
				),
				new SEClipPair (
					SEClips.SE122_DL,
					SEClips.SE122,
					false
				),
				new SEClipPair (
					SEClips.SE123_DL,
					SEClips.SE123,
					false
				),
				new SEClipPair (
					SEClips.SE124_DL,
					SEClips.SE124,
					false
				),
				new SEClipPair (
					SEClips.SE125_DL,
					SEClips.SE125,
					false
				),
				new SEClipPair (
					SEClips.SE126_DL,
					SEClips.SE126,
					false
				),
				new SEClipPair (
					SEClips.SE127_DL,
					SEClips.SE127,
					false
				),
				new SEClipPair (
					SEClips.SE128_DL,
					SEClips.SE128,
					false
				),
				new SEClipPair (
					SEClips.SE129_DL,
					SEClips.SE129,
					false
				),
				new SEClipPair (
					SEClips.SE130_DL,
					SEClips.SE130,
					false
				),
				new SEClipPair (
					SEClips.SE131_DL,
					SEClips.SE131,
					false
				),
				new SEClipPair (
					SEClips.SE132_DL,
					SEClips.SE132,
					false
				),
				new SEClipPair (
					SEClips.SE133_DL,
					SEClips.SE133,
					false
				),
				new SEClipPair (
					SEClips.SE134_DL,
					SEClips.SE134,
					false
				),
				new SEClipPair (
					SEClips.SE135_DL,
					SEClips.SE135,
					false
				),
				new SEClipPair (
					SEClips.SE136_DL,
					SEClips.SE136,
					false
				),
				new SEClipPair (
					SEClips.SE137_DL,
					SEClips.SE137,
					false
				),
				new SEClipPair (
					SEClips.SE138_DL,
					SEClips.SE138,
					false
				),
				new SEClipPair (
					SEClips.SE139_DL,
					SEClips.SE139,
					false
				),
				new SEClipPair (
					SEClips.SE140_DL,
					SEClips.SE140,
					false
				),
				new SEClipPair (
					SEClips.SE141_DL,
					SEClips.SE141,
					false
				),
				new SEClipPair (
					SEClips.SE142_DL,
					SEClips.SE142,
					false
				),
				new SEClipPair (
					SEClips.SE143_DL,
					SEClips.SE143,
					false
				),
				new SEClipPair (
					SEClips.SE144_DL,
					SEClips.SE144,
					false
				),
				new SEClipPair (
					SEClips.SE145_DL,
					SEClips.SE145,
					false
				),
				new SEClipPair (
					SEClips.SE146_DL,
					SEClips.SE146,
					false
				),
				new SEClipPair (
					SEClips.SE147_DL,
					SEClips.SE147,
					false
				),
				new SEClipPair (
					SEClips.SE148_DL,
					SEClips.SE148,
					false
				),
				new SEClipPair (
					SEClips.SE149_DL,
					SEClips.SE149,
					false
				),
				new SEClipPair (
					SEClips.SE150_DL,
					SEClips.SE150,
					false
				),
				new SEClipPair (
					SEClips.SE151_DL,
					SEClips.SE151,
					false
				),
				new SEClipPair (
					SEClips.SE152_DL,
					SEClips.SE152,
					false
				),
				new SEClipPair (
					SEClips.SE153_DL,
					SEClips.SE153,
					false
				),
				new SEClipPair (
					SEClips.SE154_DL,
					SEClips.SE154,
					false
				),
				new SEClipPair (
					SEClips.SE155_DL,
					SEClips.SE155,
					false
				),
				new SEClipPair (
					SEClips.SE156_DL,
					SEClips.SE156,
					false
				),
				new SEClipPair (
					SEClips.SE157_DL,
					SEClips.SE157,
					false
				),
				new SEClipPair (
					SEClips.SE158_DL,
					SEClips.SE158,
					false
				),
				new SEClipPair (
					SEClips.SE159_DL,
					SEClips.SE159,
					false
				),
				new SEClipPair (
					SEClips.SE160_DL,
					SEClips.SE160,
					false
				),
				new SEClipPair (
					SEClips.SE161_DL,
					SEClips.SE161,
					false
				),
				new SEClipPair (
					SEClips.SE162_DL,
					SEClips.SE162,
					false
				),
				new SEClipPair (
					SEClips.SE163_DL,
					SEClips.SE163,
					false
				),
				new SEClipPair (
					SEClips.SE164_DL,
					SEClips.SE164,
					false
				),
				new SEClipPair (
					SEClips.SE165_DL,
					SEClips.SE165,
					false
				),
				new SEClipPair (
					SEClips.SE166_DL,
					SEClips.SE166,
					false
				),
				new SEClipPair (
					SEClips.SE167_DL,
					SEClips.SE167,
					false
				),
				new SEClipPair (
					SEClips.SE168_DL,
					SEClips.SE168,
					false
				),
				new SEClipPair (
					SEClips.SE169_DL,
					SEClips.SE169,
					false
				),
				new SEClipPair (
					SEClips.SE170_DL,
					SEClips.SE170,
					false
				),
				new SEClipPair (
					SEClips.SE171_DL,
					SEClips.SE171,
					false
				),
	};
	
}
