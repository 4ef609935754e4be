/*
 * Connects the explorer cave's scene objects with save data and with the server ruby lottery. One
 * instance registers itself in Awake as sInstance. Save code restores state through
 * SetSaveDataToBroken and SetSaveDataToExploring, and reads it back through GetBrokenInfo and
 * GetExploringInfo, which write the same string forms. Lock and unlock swap the broken and working
 * cave objects so that one is active and the other hidden. sendExploringRubyRequest resets three
 * static fields that its callbacks fill in, and ExplorerManager polls GetRequestFinished until
 * either callback has run.
 */
using System.Collections.Generic;

using UnityEngine;

public class ExplorerController : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake and null until then.
	/// </summary>
	public static ExplorerController sInstance = null;

	private const FunctionType m_MyFunctionType = FunctionType.EXPLORER;

	[SerializeField] private GameObject m_ExplorerLocater;
	[SerializeField] public GameObject m_ExplorerCave;
	[SerializeField] public ExtendBuildingObject m_BrokenExplorerCave;
	[SerializeField] public ExplorerManager m_ExplorerManager;

	/// <summary>
	/// Lottery state is static so the static getters can be polled without the instance; it is
	/// reset at the start of each request and written by whichever callback runs.
	/// </summary>
	private static bool m_GetRuby;
	private static int m_GetRubyCount;
	private static bool m_RequestFinished;

	private ExplorerController()
	{
	}

	private void Awake()
	{
		sInstance = this;
	}

	private void UnlockExplorer()
	{
		m_ExplorerLocater.SetActive(true);
	}

	/***** FunctionInfoEventの時に呼ばれるイベントハンドラ *****/
	public void OnFunctionInfoLoaded()
	{
		UnlockExplorer();
	}

	/***** 友人FunctionInfoEventの時に呼ばれるイベントハンドラ *****/
	public void OnFriendFunctionInfoLoaded()
	{
		UnlockExplorer();
	}

	public static void SetLetteryRubyResult(bool result)
	{
		m_GetRuby = result;
	}

	public static bool GetLotteryRubyResult()
	{
		return m_GetRuby;
	}

	public static int GetLotteryRubyCount()
	{
		return m_GetRubyCount;
	}
	
	public static bool GetRequestFinished()
	{
		return m_RequestFinished;
	}

	public static Transform GetScoopFactory()
	{
		// Looks the object up on every call by a fixed hierarchy path under the root object named
		// Game, so it depends on that path existing.
		return GameObject.Find("Game").transform.FindChild("ExplorerLocater/ExplorerCave/SCOOPFACTORY");
	}

	public void SetSaveDataToBroken(long startTime, bool hasExtended)
	{
		m_BrokenExplorerCave.SetSaveData(startTime, hasExtended);
		// The extended flag picks which cave is shown: extended shows the working cave, otherwise
		// the broken one stays active.
		if(hasExtended)
		{
			UnlockExploring();
		}
		else
		{
			LockExploring();
		}
	}

	public ExplorerModel.BrokenInfo GetBrokenInfo()
	{
		var info = new ExplorerModel.BrokenInfo();
		// The start time is stored as a string, matching the string-typed save model.
		info.extendStartTime = m_BrokenExplorerCave.GetExtendStartTime().ToString();
		info.hasExtended = m_BrokenExplorerCave.HasExtended();
		return info;
	}

	public void LockExploring()
	{
		m_BrokenExplorerCave.gameObject.SetActive(true);
		m_ExplorerCave.gameObject.SetActive(false);
	}

	public void UnlockExploring()
	{
		m_BrokenExplorerCave.gameObject.SetActive(false);
		m_ExplorerCave.gameObject.SetActive(true);
	}

	public bool HasExtended()
	{
		return m_BrokenExplorerCave.HasExtended();
	}

	public void SetSaveDataToExploring(string item, string time, List<string> deliverables, bool isExploring)
	{
		// An empty item, or the literal name of ItemList.NONE, means no trip was saved, so nothing
		// is restored.
		if(string.IsNullOrEmpty(item) || ItemList.NONE.ToString() == item)
		{
			return;
		}

		// item, time
		m_ExplorerManager.m_ExplorerItem = GameController.GetItemNameByName(item);
		// The duration comes from the current parameters rather than from the save, so a server
		// change to EXPLORING_TIME also applies to a restored trip.
		m_ExplorerManager.m_ExplorerTime = ExplorerParameterSettingsUtil.I.SetExploringTime(m_ExplorerManager.m_ExplorerItem);
		// Throws if the saved time is not a valid long.
		m_ExplorerManager.m_StartExplorerTime = long.Parse(time);

		// deliverables
		foreach(string d in deliverables)
		{
			// Items are appended rather than replacing the list, so anything already in it is
			// kept; a null deliverables list throws.
			m_ExplorerManager.m_DeliverableItems.Add(GameController.GetItemNameByName(d));
		}

		// Saved deliverables mean the trip had already ended, so the manager goes straight to
		// FINISH and shows the sandbag.
		if(m_ExplorerManager.m_DeliverableItems.Count != 0)
		{
			m_ExplorerManager.FinishExploring();
		}

		// isExploring
		if(isExploring)
		{
			// A trip that is still running gets its cat back; Exploring then checks the elapsed
			// time at once and may finish the trip within this same call.
			m_ExplorerManager.m_Cat = CatController.ResumeExplorer(m_ExplorerManager);
			m_ExplorerManager.Exploring();
		}
	}

	public ExplorerModel.ExploringInfo GetExploringInfo()
	{
		var info = new ExplorerModel.ExploringInfo();
		info.item = m_ExplorerManager.m_ExplorerItem.ToString();
		info.time = m_ExplorerManager.m_StartExplorerTime.ToString();

		foreach(ItemList il in m_ExplorerManager.m_DeliverableItems)
		{
			info.deliverables.Add(il.ToString());
		}

		// Only EXPLORING counts here, and TRUCK_MOVE shares its value; FINISH and NONE leave
		// isExploring unset.
		if(m_ExplorerManager.m_ExplorerState == ExplorerManager.ExplorerState.EXPLORING)
		{
			info.isExploring = true;
		}
		return info;
	}

	public void sendExploringRubyRequest()
	{
		// Reset before sending so that a poller never reads the result of an earlier request.
		SetLetteryRubyResult(false);
		m_RequestFinished = false;
		m_GetRubyCount = 0;

		Singleton<HTTPRequest2>.I.RequestAPI<ExplorerRubyLotteryModel>(
				"/explorer/rubylottery",
				delegate(ExplorerRubyLotteryModel result)
				{
					if(result != null)
					{
						Debug.Log("[exploringRuby]" + result.IS_WIN);
						Debug.Log("[exploringRubyCount]" + result.RUBY_COUNT);

						SetLetteryRubyResult(result.IS_WIN);
						m_RequestFinished = true;
						// The count is taken only on a win; a loss always reports zero rubies.
						if(result.IS_WIN)
						{
							m_GetRubyCount = result.RUBY_COUNT;
						}
						else
						{
							m_GetRubyCount = 0;
						}
					}
					else
					{
						// A null response is treated like a loss, but it still marks the request
						// finished so the waiting coroutine can continue.
						SetLetteryRubyResult(false);
						m_RequestFinished = true;
						m_GetRubyCount = 0;
					}
					SetConnectionIcon( true );
					return;
				},
				delegate()
				{
					Debug.Log("[exploringRuby]network error");

					// On a network error the same loss values are set and the request is marked
					// finished, so GetDeliverables does not wait forever.
					SetLetteryRubyResult(false);
					m_RequestFinished = true;
					m_GetRubyCount = 0;
					SetConnectionIcon( true );
					return;
				},
				null,
				true
				);
	}
	private void SetConnectionIcon( bool flag )
	{
		WebRequest.sInstance.m_VisibleConnectingPanel = flag;
	}
}
