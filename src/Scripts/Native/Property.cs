/// <summary>
/// ビルド設定: リリース/デバッグの切り替え、バンドルID、言語、セーブデータのバージョン。
/// </summary>
public static class Property
{
	// 言語 (値は言語別オブジェクトの並び JP, EN の番号)
	public enum LANGUAGES
	{
		JP = 0,
		EN = 1,
		/// <summary>
		/// JA and JAPAN are aliases carrying JP's value, so they compare equal to JP.
		/// </summary>
		JA = JP,
		JAPAN = JP,
	}

	public static bool release = false;
	public static bool debugMenu = false;
	public static bool debugRuntimeHierarchy = false;
	public static bool debugDaylyBonus = false;
	public static bool analytics = false;

	/// <summary>
	/// Also forms the Java helper class name used by GameService.
	/// </summary>
	public const string BundleIdentifier = "com.example.catisland";
	public const int SAVE_DATA_VERSION = 1;

	public static LANGUAGES LanguageIndex = LANGUAGES.JP;

	public static bool IsJP()
	{
		return LanguageIndex == LANGUAGES.JP;
	}

	public static string SaveVersion()
	{
		// The version as text, e.g. "1".
		return SAVE_DATA_VERSION.ToString();
	}
}
