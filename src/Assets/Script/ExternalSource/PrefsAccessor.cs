/*
 * Wraps PlayerPrefs with typed getters and setters for on-device settings and one-off flags. Every
 * setter goes through SetInt or SetString, which write the key and then call PlayerPrefs.Save, so
 * each value persists at once. Booleans are stored as 0 or 1 ints, and each getter carries its own
 * default for keys never written.
 */
using UnityEngine;

/// <summary>
/// 端末に保存する設定とフラグ (PlayerPrefs のキー)。書いたらすぐ保存する。
/// </summary>
public static class PrefsAccessor
{
	/// <summary>
	/// The stored key strings; renaming one makes its getter return the default again, since the
	/// old key is no longer read.
	/// </summary>
	private const string USE_BGM = "UseBGM";
	private const string USE_SE = "UseSE";
	private const string USE_PUSH = "UsePush";
	private const string USE_SECURITY = "UseSecurity";
	private const string USE_STOPPER = "UseStopper";
	private const string EASY_DRAW = "EasyDraw";
	private const string ADVANCED = "Advanced";
	private const string FIRST_ACTIVE = "FirstActive";
	private const string USER_CREATE_SUCCESS = "UserCreateSuccess";
	private const string MOVE_BREAD_FINISH = "MoveBreadFinish";
	private const string MOVE_PANCAKE_FINISH = "MovePancakeFinish";
	private const string BUTTERFLY_TERM = "ButterflyTerm";
	private const string BUTTERFLY_COUNT = "ButterflyCount";
	private const string FUNASSYI_MOLE_TERM = "FunassyiMoleTerm";
	private const string FUNASSYI_MOLE_COUNT = "FunassyiMoleCount";
	private const string SNOOPY_BADGE_SHOWN = "SnoopyBadgeShown";
	private const string FUNASSYI_BADGE_SHOWN = "FunassyiBadgeShown";
	private const string SNOOPY_DECOPARTS_RECOMMENDED = "SnoopyDecoPartsRecommended";
	private const string FUNASSYI_DECOPARTS_RECOMMENDED = "FunassyiDecoPartsRecommended";
	private const string SHOP_DECOPARTS_LIST = "ShopDecoPartsList";

	/// <summary>
	/// Sound and push default to on when never written; security and stopper default to off.
	/// </summary>
	public static bool GetUseBGM() { return GetBool(USE_BGM, true); }
	public static void SetUseBGM(bool value) { SetBool(USE_BGM, value); }
	public static bool GetUseSE() { return GetBool(USE_SE, true); }
	public static void SetUseSE(bool value) { SetBool(USE_SE, value); }
	public static bool GetUsePush() { return GetBool(USE_PUSH, true); }
	public static void SetUsePush(bool value) { SetBool(USE_PUSH, value); }
	public static bool GetUseSecurity() { return GetBool(USE_SECURITY, false); }
	public static void SetUseSecurity(bool value) { SetBool(USE_SECURITY, value); }
	public static bool GetUseStopper() { return GetBool(USE_STOPPER, false); }
	public static void SetUseStopper(bool value) { SetBool(USE_STOPPER, value); }

	// 軽い描画 (パーティクルを減らす)
	public static bool GetEasyDraw() { return GetBool(EASY_DRAW, false); }
	public static void SetAdvanced(bool value) { SetBool(ADVANCED, value); }

	// 初めての起動 (まだ島ができていない)。SetFirstActive(true) は最初の起動を済ませた印 (GameController.Start, Restore)
	public static bool GetFirstActive() { return !GetBool(FIRST_ACTIVE, false); }
	/// <summary>
	/// Stores the raw flag while GetFirstActive returns its negation: before any write
	/// GetFirstActive reads true, after SetFirstActive(true) it reads false.
	/// </summary>
	public static void SetFirstActive(bool value) { SetBool(FIRST_ACTIVE, value); }
	public static bool GetUserCreateSccess() { return GetBool(USER_CREATE_SUCCESS, false); }
	public static void SetUserCreateSccess(bool value) { SetBool(USER_CREATE_SUCCESS, value); }

	public static bool GetMoveBreadFinish() { return GetBool(MOVE_BREAD_FINISH, false); }
	public static void SetMoveBreadFinish(bool value) { SetBool(MOVE_BREAD_FINISH, value); }
	public static bool GetMovePancakeFinish() { return GetBool(MOVE_PANCAKE_FINISH, false); }
	public static void SetMovePancakeFinish(bool value) { SetBool(MOVE_PANCAKE_FINISH, value); }

	// 回数を数える期間 (日付 + 時間帯)
	public static string GetButterflyTerm() { return PlayerPrefs.GetString(BUTTERFLY_TERM, string.Empty); }
	/// <summary>
	/// Date and term are concatenated with no separator, and the getter returns that joined string,
	/// so a caller comparing terms must build the same concatenation.
	/// </summary>
	public static void SetButterflyTerm(string date, string term) { SetString(BUTTERFLY_TERM, date + term); }
	/// <summary>
	/// Counts default to 0 when never written.
	/// </summary>
	public static int GetButterflyCount() { return PlayerPrefs.GetInt(BUTTERFLY_COUNT, 0); }
	public static void SetButterflyCount(int count) { SetInt(BUTTERFLY_COUNT, count); }
	public static string GetFunassyiMoleTerm() { return PlayerPrefs.GetString(FUNASSYI_MOLE_TERM, string.Empty); }
	public static void SetFunassyiMoleTerm(string date, string term) { SetString(FUNASSYI_MOLE_TERM, date + term); }
	public static int GetFunassyiMoleCount() { return PlayerPrefs.GetInt(FUNASSYI_MOLE_COUNT, 0); }
	public static void SetFunassyiMoleCount(int count) { SetInt(FUNASSYI_MOLE_COUNT, count); }

	/// <summary>
	/// These flags can only be set to true here; no method in this class clears them.
	/// </summary>
	public static bool HasSnoopyBadgeShown() { return GetBool(SNOOPY_BADGE_SHOWN, false); }
	public static void EnableSnoopyBadgeShown() { SetBool(SNOOPY_BADGE_SHOWN, true); }
	public static bool HasFunassyiBadgeShown() { return GetBool(FUNASSYI_BADGE_SHOWN, false); }
	public static void EnableFunassyiBadgeShown() { SetBool(FUNASSYI_BADGE_SHOWN, true); }
	public static bool HasSnoopyDecoPartsRecommended() { return GetBool(SNOOPY_DECOPARTS_RECOMMENDED, false); }
	public static void EnableSnoopyDecoPartsRecommended() { SetBool(SNOOPY_DECOPARTS_RECOMMENDED, true); }
	public static bool HasFunassyiDecoPartsRecommended() { return GetBool(FUNASSYI_DECOPARTS_RECOMMENDED, false); }
	public static void EnableFunassyiDecoPartsRecommended() { SetBool(FUNASSYI_DECOPARTS_RECOMMENDED, true); }

	/// <summary>
	/// Stored and returned as given; an unwritten key reads as an empty string.
	/// </summary>
	public static string GetShopDecoPartsList() { return PlayerPrefs.GetString(SHOP_DECOPARTS_LIST, string.Empty); }
	public static void SetShopDecoPartsList(string value) { SetString(SHOP_DECOPARTS_LIST, value); }

	private static bool GetBool(string key, bool defaultValue)
	{
		// The default is mapped to 1 or 0 before reading, and any nonzero stored value reads as
		// true, so a stored 2 is true.
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}

	private static void SetBool(string key, bool value)
	{
		// Goes through SetInt so boolean writes are saved immediately as well.
		SetInt(key, value ? 1 : 0);
	}

	private static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		// PlayerPrefs.Save writes pending preferences to disk, so each setter call costs one disk
		// write.
		PlayerPrefs.Save();
	}

	private static void SetString(string key, string value)
	{
		// Strings get the same immediate save as ints.
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}
}
