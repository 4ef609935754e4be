/// <summary>
/// UI 共通処理。
/// </summary>
public static class UIUtility
{
	// 秒を時間表示にする (languageFlag: true で「1時間2分」のような言語表示、false で 01:02:03)
	public static string ConvertTime(int time, bool languageFlag)
	{
		return ProcessingFacilityUI2.ConvertTimer(time, languageFlag);
	}
}
