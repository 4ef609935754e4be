/*
 * Keeps a counter per achievement name in static save data, compares it with target rows loaded
 * from a serialized list, and reports a floored percentage to the game service. When the service
 * reports an achievement as complete, it queues a reward deposit on the server. Awake fills the
 * static name-to-row dictionary before SetSaveData runs, so loaded save data gets zeroed records
 * for every listed name. CountUp adds to a counter, while Overwrite keeps the larger of the old
 * and new values. Both report only for rows with IsSupportsUnlock set whose record flag u is still
 * false. Update sends one queued deposit at a time, and a successful deposit sets u, which stops
 * further reports and skips later queue entries for that name.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class AchievementController : MonoBehaviour
{
	/// <summary>
	/// Set by Awake, so the most recently awakened instance is the one other code reaches.
	/// </summary>
	public static AchievementController sInstance = null;

	/// <summary>
	/// Web通信中か.
	/// </summary>
	/// <value><c>true</c> if is web requesting; otherwise, <c>false</c>.</value>
	private bool m_IsWebRequesting = false;

	/// <summary>
	/// セーブデータ.
	/// </summary>
	private static AchievementSaveData m_SaveData = new AchievementSaveData();

	/// <summary>
	/// CSVファイルのデータ.
	/// </summary>
	/// <value>CSVファイルのデータのプロパティ.</value>
	private static Dictionary<string, AchievementList.InnerClass> m_CSVDataList = new Dictionary<string, AchievementList.InnerClass>();
	/// <summary>
	/// Exposes the static dictionary, so every instance shares the same rows.
	/// </summary>
	public Dictionary<string, AchievementList.InnerClass> CSVDataList { get{ return m_CSVDataList; } }

	/// <summary>
	/// 実績リスト.
	/// </summary>
	[SerializeField]
	private AchievementList m_AchievementList;
	/// <summary>
	/// Holds (name, row ID) pairs added by the report callbacks; Update removes at most one per
	/// frame, and only while no request is in flight.
	/// </summary>
	private Queue<KeyValuePair<string, int>> m_WebRequestQueue = new Queue<KeyValuePair<string, int>>();

	private void Awake()
	{
		sInstance = this;

		// If two rows share an AchievementName, the first one kept wins; rows already in the
		// static dictionary from an earlier Awake also stay.
		foreach(var csvData in m_AchievementList.Param)
		{
			if(! m_CSVDataList.ContainsKey(csvData.AchievementName) )
			{
				m_CSVDataList.Add(csvData.AchievementName, csvData);
			}
		}
	}


	private void Update()
	{
		// m_IsWebRequesting is cleared only by the early returns in DequeueWebRequest or by one of
		// the request callbacks; until then the queue waits.
		if(m_WebRequestQueue == null || m_WebRequestQueue.Count == 0 || m_IsWebRequesting)
		{
			return;
		}

		DequeueWebRequest();
	}

	private void DequeueWebRequest()
	{
		m_IsWebRequesting = true;
		// The entry is removed before the checks below, so an entry skipped for being done or for
		// having no network is dropped, not retried.
		KeyValuePair<string, int> pair = m_WebRequestQueue.Dequeue();
		string achievementName = pair.Key;
		int achievementIndex = pair.Value;
		Debug.Log("Dequeue " + achievementIndex + " " + achievementName + " fCount:" + Time.frameCount);

		// Needs a record for the name; SetSaveData adds one for every listed name. If the same
		// name was queued twice and the first deposit succeeded, the second entry ends here.
		if(m_SaveData.records[achievementName].u) //< 同じ実績を2回通信してしまう対策
		{
			Debug.Log("Already sended request.");	
			m_IsWebRequesting = false;
			return;
		}

		// Only this path rechecks reachability for entries from OnReportAchievementIOS, which does
		// not check it before queueing.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("InternetReachability : " + Application.internetReachability);
			m_IsWebRequesting = false;
			return;
		}

		// On success, setting u makes HasUnlocked true, so CountUp and Overwrite stop reporting
		// this name. On failure only the busy flag is cleared and the entry is gone.
		WebRequest.sInstance.DepositAchievemntReward(achievementIndex, ( DepositAchievementModel depositAchievementModel ) =>
		{
			Debug.Log("WebRequest DepositAchievementReward. Success");
			m_SaveData.records[achievementName].u = true;
			GameController.sInstance.CheckPresentBox();
			m_IsWebRequesting = false;
		}, () =>
		{
			Debug.Log("WebRequest DepositAchievementReward. False");
			m_IsWebRequesting = false;
		});
	}

	public static AchievementSaveData GetSaveData()
	{
		return m_SaveData;
	}

	/// <summary>
	/// Replaces the static data wholesale, then adds c=0, u=false records for listed names the
	/// loaded data lacks. Loaded records for unlisted names are kept as they are.
	/// </summary>
	public static void SetSaveData( AchievementSaveData model )
	{
		m_SaveData = model;

		//< CSVとセーブデータの足りない分を補う.
		foreach(var achievementDataName in m_CSVDataList.Keys)
		{
			if(! m_SaveData.records.ContainsKey(achievementDataName) )
			{
				AddNewRecord(achievementDataName);
			}
		}
	}

	/// <summary>
	/// 起動時に常に解除を試みる実績の更新.
	/// </summary>
	public void ResentUnlockAchievements()
	{
        // Nothing is tracked while FriendIslandController.In() is true; CountUp, Overwrite and
        // UnlockPermanentAchievements use the same guard.
        if(FriendIslandController.In())
        {
            return;
        }
        
		if(!Singleton<GameService>.I.IsAutoLoginEnable())
		{
			return;
		}

		// The coroutine waits 1s, then polls authentication every 10s, so counts are pushed only
		// after sign-in succeeds.
		StartCoroutine(_ResentUnlockAchievements());
	}

	private System.Collections.IEnumerator _ResentUnlockAchievements()
	{
		yield return new WaitForSeconds(1f); //< 初回認証から立ち上がるアプリを想定して少し待つ
		while(! Singleton<GameService>.I.IsUserAuthenticated())
		{
			Debug.Log("Wait authenticate...");
			yield return new WaitForSeconds(10f);
		}
		Debug.Log("Request unlock...");
		UnlockPermanentAchievements();
	}

	private void UnlockPermanentAchievements()
	{
        if(FriendIslandController.In())
        {
            return;
        }
        
		// Overwrite keeps the maximum, so a lower current value never lowers a saved count: with
		// 12 saved and 10 current cats, 12 stays.
		Overwrite("TOTAL_WORK_NYANKO", (int) PlayerController.GetAllCatCount());
		Overwrite("EXTEND_SHOP_HOUSE", ShopLevelController.GetShopLevel());
		Overwrite("EXTEND_ISLAND_GROUND", ExtendFieldManager.m_ExtendedFieldIds.Count);
		Overwrite("EXTEND_CLIFF_TOP", ExtendFieldManager.GetExtendedCliffTop());
	}

	/// <summary>
	/// 施設を使ったことを登録する.
	/// </summary>
	/// <param name="facilityName">Facility name.</param>
	/// <param name="count">Count.</param>
	public void CountUpFacility(string facilityName, int count)
	{
		CountUp(facilityName, count);
	}

	/// <summary>
	/// ものを栽培や生産したことを登録する.
	/// </summary>
	/// <param name="itemKind">Item kind.</param>
	/// <param name="count">Count.</param>
	public void CountUpItem(ItemList itemKind, int count)
	{
		// Crops, fruits and animal goods also count toward a group total. Every item, listed or
		// not, then counts under its own enum name: CountUpItem(CORN, 3) adds 3 to "FARM" and 3 to
		// "CORN".
		switch(itemKind)
		{
		case ItemList.WHEAT:
		case ItemList.CORN:
		case ItemList.ASTRAGALUS:
		case ItemList.CARROT:
		case ItemList.POTATO:
		case ItemList.TOMATO:
		case ItemList.STRAWBERRY:
		case ItemList.CABBAGE:
		case ItemList.RICE:
		case ItemList.ADZUKI:
		case ItemList.SOYBEAN:
			CountUp("FARM", count);
			break;

		case ItemList.BANANA:
		case ItemList.APPLE:
		case ItemList.CACAO:
		case ItemList.COCONUT:
		case ItemList.PEAR:
			CountUp("FRUIT", count);
			break;

		case ItemList.EGG:
		case ItemList.HONEY:
		case ItemList.MILK:
		case ItemList.PORK:
			CountUp("ANIMAL", count);
			break;
		}
		
		CountUp(itemKind.ToString(), count);
	}

	/// <summary>
	/// カウントアップする.
	/// </summary>
	/// <param name="achievementName">Achievement name.</param>
	/// <param name="count">増やす数.</param>
	public void CountUp(string achievementName, int count = 1)
	{
        if(FriendIslandController.In())
        {
            return;
        }
        
		// A record is created for any name, even one with no row, so counting works for it, but
		// IsSupporsUnlock below stops it from being reported.
		if(! m_SaveData.records.ContainsKey(achievementName))
		{
			AddNewRecord(achievementName);
		}

		m_SaveData.records[achievementName].c += count;

		//< ここから先はCSVファイルで管理してる実績のみ.
		if(! IsSupporsUnlock(achievementName) )
		{
			return;
		}

		// u is set only after the reward deposit succeeds, so reports keep being sent for a
		// completed achievement until then.
		if(HasUnlocked(achievementName))
		{
			Debug.Log("CountUp. " + achievementName + " has already unlocked.");
			return;
		}

		// The percentage uses the count after the increment above.
		ReportAchievement(achievementName, CalculateParcent(achievementName) );
	}

	/// <summary>
	/// Sets the count.
	/// </summary>
	/// <param name="achievementName">Achievement name.</param>
	/// <param name="count">数を置き換える.</param>
	public void Overwrite(string achievementName, int count)
	{
		Debug.Log("Achievement::Overwrite " + achievementName + " +" + count);
        if(FriendIslandController.In())
        {
            return;
        }
        
		if(! m_SaveData.records.ContainsKey(achievementName))
		{
			AddNewRecord(achievementName);
		}

		//< 前回の記録よりも大きければ上書きする
		if(count > m_SaveData.records[achievementName].c)
		{
			m_SaveData.records[achievementName].c = count;
		}

		//< ここから先はCSVファイルで管理してる実績のみ.
		if(!IsSupporsUnlock(achievementName))
		{
			return;
		}

		if(HasUnlocked(achievementName))
		{
			Debug.Log("Overwrite. " + achievementName + " has already unlocked.");
			return;
		}

		ReportAchievement(achievementName, CalculateParcent(achievementName));
	}


	/// <summary>
	/// Receives a float percentage and ignores anything below 100. It then finds the row whose
	/// AchievementID matches and queues its name and ID for a reward deposit.
	/// </summary>
	public void OnReportAchievementIOS(string achievementID, float percent)
    {
		Debug.Log("AC::OnReportAchievementIOS(" + percent + "). Success. " + achievementID + " fCount:" + Time.frameCount);

		//< 完了してなかったらリターン
        if (percent < 100.0)
        {
			return;
		}

		int achievementIndex = -1;
		string achievementName = string.Empty;
		// A linear search that stops at the first matching row in dictionary order; ID -1 marks no
		// match.
		foreach(var csvName in m_CSVDataList.Keys)
		{
			if(m_CSVDataList[csvName].AchievementID == achievementID)
			{
				achievementIndex = m_CSVDataList[csvName].ID;
				achievementName = csvName;
				break;
			}
		}

		//< 該当する実績のIDが見つからなかったら
		if(achievementIndex == -1)
		{
			Debug.Log("Not Found Index.");
			return;
		}

		m_WebRequestQueue.Enqueue(new KeyValuePair<string, int>(achievementName, achievementIndex));
	}

	/// <summary>
	/// Like OnReportAchievementIOS, but it also drops the completion when there is no network,
	/// before anything is queued.
	/// </summary>
	public void OnReportAchievement(string achievementID, int statusCode, int percent)
	{
		Debug.Log("AC::OnReportAchievement(" + percent + "). Success. " + achievementID + " fCount:" + Time.frameCount);

		//< 完了してなかったらリターン
		if(percent < 100.0)
		{
			return;
		}

        if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("InternetReachability : " + Application.internetReachability);
			return;
		}

		int achievementIndex = -1;
		string achievementName = string.Empty;
		foreach(var csvName in m_CSVDataList.Keys)
		{
			if(m_CSVDataList[csvName].AchievementID == achievementID)
			{
				achievementIndex = m_CSVDataList[csvName].ID;
				achievementName = csvName;
				break;
			}
		}

		//< 該当する実績のIDが見つからなかったら
		if(achievementIndex == -1)
		{
			return;
		}

		m_WebRequestQueue.Enqueue(new KeyValuePair<string, int>(achievementName, achievementIndex));
	}

	/// <summary>
	/// CSVファイルで解除をサポートしている実績か.
	/// </summary>
	/// <param name="achievementName">Achievement name.</param>
	private bool IsSupporsUnlock(string achievementName)
	{
		// Names with no row return false, so only listed rows flagged IsSupportsUnlock are ever
		// reported.
		if(m_CSVDataList.ContainsKey(achievementName))
		{
			return m_CSVDataList[achievementName].IsSupportsUnlock;
		}

		return false;
	}

	/// <summary>
	/// 解除済みか.
	/// </summary>
	/// <returns><c>true</c> if has unlock the specified achievementName; otherwise, <c>false</c>.</returns>
	/// <param name="achievementName">Achievement name.</param>
	private bool HasUnlocked(string achievementName)
	{
		// Creating the record here means the indexer below never meets a missing key.
		if(! m_SaveData.records.ContainsKey(achievementName))
		{
			AddNewRecord(achievementName);
		}

		return m_SaveData.records[achievementName].u;
	}

	/// <summary>
	/// New records start at c=0 and u=false. Dictionary.Add throws on an existing key, so every
	/// caller checks ContainsKey first.
	/// </summary>
	private static void AddNewRecord(string achievementName)
	{
		AchievementSaveData.AchievementRecord newData = new AchievementSaveData.AchievementRecord();
		newData.c = 0;
		newData.u = false;

		m_SaveData.records.Add(achievementName, newData);
	}

	private void ReportAchievement(string achievementName, float percent)
	{
		// The percentage is floored before sending: 34.9 becomes 34.
		Singleton<GameService>.I.ReportAchievement(m_CSVDataList[achievementName].AchievementID, Mathf.FloorToInt(percent), null);
	}


	/// <summary>
	/// Returns c / target * 100 clamped to 0..100, and 0 when the count is 0. With c=7 and Count=20
	/// it returns 35; with c=25 it returns 125, clamped to 100. The caller must make sure the name
	/// has a row.
	/// </summary>
	private float CalculateParcent(string achievementName)
	{
		if( m_SaveData.records[achievementName].c == 0 )
		{
			return 0.0f;
		}

		AchievementList.InnerClass csv = m_CSVDataList[achievementName];

		StringBuilder builder = new StringBuilder();
		builder.Append(achievementName); 
		builder.Append(" " + m_SaveData.records[achievementName].c);
		builder.Append("/" + csv.Count);
		builder.Append("(" + (float) m_SaveData.records[achievementName].c / (float) csv.Count * 100.0f + "%)");

		return Mathf.Clamp((float) m_SaveData.records[achievementName].c / (float) csv.Count * 100.0f, 0.0f, 100.0f);
	}
}
