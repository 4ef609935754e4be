/*
 * Tracks Google Play Games sign-in and sends achievement reports. Login requests go out through
 * Native, and the outcome arrives at OnSignInSucceeded or OnSignInFailed. These set
 * m_IsAuthenticated and store in PlayerPrefs whether auto login stays on, so a failed sign-in
 * turns auto login off until a later success. Reports are refused while signed out. Ids sent at
 * 100% are remembered in the save data so they are not sent twice.
 */
using UnityEngine;

/// <summary>
/// ゲームサービス (Google Play Games) へのサインインと実績。端末へは Native から頼み、結果は NativeReceiver から届く。
/// サインインの結果が届くまではサインインしていない。
/// </summary>
public class GameService : Singleton<GameService>
{
	private const string AUTO_LOGIN_KEY = "GameServiceAutoLogin";

	private bool m_IsAuthenticated = false;
	private GameServiceModel m_SaveData = new GameServiceModel();

	protected override void Initialize()
	{
	}

	public GameServiceModel GetSaveData()
	{
		return m_SaveData;
	}

	public void SetSaveData(GameServiceModel saveData)
	{
		// A null save is replaced with an empty model, so m_SaveData is never null.
		m_SaveData = (saveData != null) ? saveData : new GameServiceModel();
	}

	// 前回サインインを断られていなければ自動でサインインする
	public bool IsAutoLoginEnable()
	{
		// The default of 1 keeps auto login on until a sign-in has failed.
		return PlayerPrefs.GetInt(AUTO_LOGIN_KEY, 1) != 0;
	}

	public void AutoLogInGameService()
	{
		if (IsAutoLoginEnable() && !m_IsAuthenticated) {
			Native.googlePlusLogin();
		}
	}

	public bool IsUserAuthenticated()
	{
		return m_IsAuthenticated;
	}

	public void OnSignInSucceeded()
	{
		m_IsAuthenticated = true;
		PlayerPrefs.SetInt(AUTO_LOGIN_KEY, 1);
		PlayerPrefs.Save();
	}

	public void OnSignInFailed()
	{
		m_IsAuthenticated = false;
		PlayerPrefs.SetInt(AUTO_LOGIN_KEY, 0);
		PlayerPrefs.Save();
	}

	// 実績一覧。サインインしていなければ先にサインインする
	public void ShowAchievements()
	{
		if (m_IsAuthenticated) {
			Native.googlePlusShowAchievement();
		} else {
			Native.googlePlusLogin();
		}
	}

	// 実績の進み具合を送る。達成 (100%) を送った実績は覚えておき、二度は送らない
	public void ReportAchievement(string achievementId, int percent, System.Action<bool> onFinished)
	{
		bool tracked;
		// Calls back with false and sends nothing when signed out or when this id is already
		// recorded as complete.
		if (!m_IsAuthenticated || (m_SaveData.hasTracked.TryGetValue(achievementId, out tracked) && tracked)) {
			if (onFinished != null) {
				onFinished(false);
			}
			return;
		}
		// The report goes through a static Java method on the AppHelper class, whose name is built
		// from the bundle identifier.
		AndroidJavaClass ajc = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
		ajc.CallStatic("googlePlayGamesPluginReportAchievement", achievementId, percent);
		// Only 100 or more marks the id, so partial progress can be sent again.
		if (100 <= percent) {
			m_SaveData.hasTracked[achievementId] = true;
		}
		if (onFinished != null) {
			onFinished(true);
		}
	}
}
