/*
 * Keeps shared event-object state in one lazily created instance. The balloon and board-hand flags
 * live in m_SaveData, which EventBalloon and EventBoard read every frame, so changing a flag here
 * changes what they show on their next Update. The board methods forward directly to the board
 * held by GameController.
 */
using UnityEngine;

public class EventObjectsController
{
	public EventObjectsSaveModel m_SaveData = new EventObjectsSaveModel();

	private EventObjectsController() { }
	private static EventObjectsController m_Instance = null;
	public static EventObjectsController I { get { return GetInstance(); } }

	/// <summary>
	/// インスタンスを取得
	/// </summary>
	/// <returns></returns>
	private static EventObjectsController GetInstance()
	{
		if (m_Instance == null)
		{
			m_Instance = new EventObjectsController();
		}
		return m_Instance;
	}

	/// <summary>
	/// イベント用ボードの達成時処理を呼び出す
	/// </summary>
	public void EnableBoardAction()
	{
		// GameController.sInstance and its m_EventBoard must exist when this is called, as when
		// FlowerPointEventController.Initialize starts a new event.
		GameController.sInstance.m_EventBoard.EnableAchieveAction();
	}

	/// <summary>
	/// イベント用ボードの達成時処理をなかったことにする
	/// </summary>
	public void DisableBoardAction()
	{
		GameController.sInstance.m_EventBoard.DisableAchieveAction();
	}

	/// <summary>
	/// イベント用Balloonを表示する設定にする
	/// </summary>
	public void ShowBalloon()
	{
		m_SaveData.isBalloonEnable = true;
	}

	/// <summary>
	/// イベント用Balloonの表示設定を確認する
	/// </summary>
	/// <returns></returns>
	public bool IsBalloonEnable()
	{
		return m_SaveData.isBalloonEnable;
	}

	/// <summary>
	/// イベント用Balloonを非表示にする
	/// </summary>
	public void HideBalloon()
	{
		m_SaveData.isBalloonEnable = false;
	}

	/// <summary>
	/// イベント用Boardの表示設定をファルスにする
	/// </summary>
	public void DisableBoardHand()
	{
		m_SaveData.IsBoardHandEnable = false;
	}

	/// <summary>
	/// イベント用Boardの表示設定を確認する
	/// </summary>
	/// <returns></returns>
	public bool IsBoardHandEnable()
	{
		return m_SaveData.IsBoardHandEnable;
	}
}
