/*
 * Tracks progress in the flower point event in a lazily created instance whose m_SaveData holds
 * the event key, pick count and point total. Callers check IsNewEvent and reset with Initialize
 * when the key changes. They add each flower with AddFlowerPoint and then ask IsReachToAchievement
 * whether that flower crossed a target.
 */
using UnityEngine;

public class FlowerPointEventController
{
	public FlowerPointEventSaveModel m_SaveData = new FlowerPointEventSaveModel();

	private FlowerPointEventController() { }
	private static FlowerPointEventController m_Instance = null;
	public static FlowerPointEventController I { get { return GetInstance(); } }

	private const int NORMAL_POINT = 1;
	private const int HIGH_NORMAL_POINT = 3;
	private const int RARE_POINT = 6;

	/// <summary>
	/// インスタンスを取得
	/// </summary>
	/// <returns></returns>
	private static FlowerPointEventController GetInstance()
	{
		if (m_Instance == null)
		{
			m_Instance = new FlowerPointEventController();

		}
		return m_Instance;
	}

	/// <summary>
	/// keyが変わっているか確認する
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public bool IsNewEvent(string key)
	{
		// A null or empty key is never reported as new; any other key that differs from the saved
		// one is.
		if (string.IsNullOrEmpty(key))
		{
			return false;
		}
		return (m_SaveData.key != key);
	}

	/// <summary>
	/// 保存データを初期化する
	/// </summary>
	/// <param name="key"></param>
	public void Initialize(string key)
	{
		m_SaveData.key = key;
		m_SaveData.count = 0;
		m_SaveData.point = 0;
		m_SaveData.presentNum = 0;
		
		//新規イベントが始まるので前回表示させていた土にけんケアを再度表示
		EventObjectsController.I.EnableBoardAction();
		EventObjectsController.I.ShowBalloon();	
	}

	/// <summary>
	/// ポイントを加算する
	/// </summary>
	/// <param name="key"></param>
	/// <param name="flower"></param>
	public void AddFlowerPoint(string key, ItemList flower)
	{
		if (string.IsNullOrEmpty(key))
		{
			return;
		}

		m_SaveData.count++;
		m_SaveData.point += ChangeToPoint(flower);
	}

	/// <summary>
	/// 回数の達成になったかをチェックする
	/// </summary>
	/// <param name="flower"></param>
	/// <returns></returns>
	public bool IsReachToAchievement(ItemList flower)
	{
		int nowPoint = m_SaveData.point;
		// The previous total is rebuilt by subtracting this flower's points, so this must run
		// right after AddFlowerPoint for the same flower. Example: with targets {10, 20} and a
		// total of 11 after a rare flower worth 6, before is 5, and 5 < 10 <= 11 returns true. A
		// flower worth 0 can never cross a target.
		int beforePoint = m_SaveData.point - ChangeToPoint(flower);
		int[] targets = EventController.FLOWER_POINT_EVENT.targets;
		for(int i = 0; i < targets.Length; ++i)
		{
			if(beforePoint < targets[i] && targets[i] <= nowPoint)
			{
				return true;				
			}
		}

		return false;
	}

	/// <summary>
	/// アイテムをイベントで規定しているpointに変換する
	/// </summary>
	/// <param name="flower"></param>
	/// <returns></returns>
	private int ChangeToPoint(ItemList flower)
	{
		// Flowers missing from FlowerBedSettingsUtil's list, or with any other rank, are worth 0
		// points.
		if(FlowerBedSettingsUtil.I.FlowerList.Contains(flower))
		{
			switch(FlowerBedSettings.FLOWER_MATERIAL[flower].Rank)
			{
				case FlowerBedSettingsBase.RANK.NORMAL:
					return NORMAL_POINT; 
				case FlowerBedSettingsBase.RANK.HIGH_NORMAL:
					return HIGH_NORMAL_POINT; 
				case FlowerBedSettingsBase.RANK.RARE:
					return RARE_POINT; 
				default: return 0;
			}
		}
		return 0;
	}
}
