/*
 * Runs one explorer cave trip from start to pickup. StartExploring consumes a scoop and moves the
 * state from NONE to EXPLORING. While m_ExplorerFlag is set, Update calls Exploring each frame;
 * once the elapsed time passes the tool's duration, Exploring draws the minerals and calls
 * FinishExploring. In FINISH a tap starts the GetDeliverables coroutine, which grants the items
 * and, after the tutorial, waits for the ruby lottery. It then clears the list so that
 * SetDeverables returns the state to NONE. ExplorerController writes the public fields directly
 * when restoring a save.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ExplorerManager : MonoBehaviour
{
	/// <summary>
	/// Its count drives SetDeverables: a count of zero resets the cave to NONE.
	/// </summary>
	public List<ItemList> m_DeliverableItems;		// NONE以外確定
	public exSprite[] m_Deliverables;
	public float m_ExplorerTime;
	public long m_StartExplorerTime;
	public float m_ElapsedTime;
	public long m_FinishExplorerTime;


	public ItemList m_ExplorerItem = ItemList.NONE;
	public GameObject m_GetItem;
	public GameObject m_SandbagParent;

	public int m_EntryGrid = 822;

	public enum ExplorerState
	{
		NONE = -1,
		EXPLORING,
		FINISH,
		/// <summary>
		/// An alias of EXPLORING with the same value 0, so a check against either name matches
		/// both.
		/// </summary>
		TRUCK_MOVE = EXPLORING,
	}
	public ExplorerState m_ExplorerState = ExplorerState.NONE;

	private CharacterState_Explorer m_ExplorerCat;
	[HideInInspector] public Character m_Cat;

	private bool m_ExplorerFlag;

	[SerializeField]
	public TruckParam m_TruckParam;

	bool m_IsWorkingCat = false;
	public bool IsWorkingCat
	{
		get { return m_IsWorkingCat; }
		set { m_IsWorkingCat = value; }
	}

	private bool m_GetItemEnable;

	private float m_DeltaTime;

	private void Start()
	{
		m_IsWorkingCat = false;
		// A start time and tool that are already set when Start runs resume the trip instead of
		// waiting for StartExploring.
		if((m_StartExplorerTime != 0) && (m_ExplorerItem != ItemList.NONE))
		{
			m_ExplorerTime = ExplorerParameterSettingsUtil.I.SetExploringTime(m_ExplorerItem);
			m_ExplorerFlag = true;
			m_ExplorerState = ExplorerState.EXPLORING;
		}
	}

	private void Update()
	{
		if(m_ExplorerFlag)
		{
			Exploring();
		}

		// Replayed every frame while the trip is finished, keeping the sandbag visible with its
		// finish animation.
		if(m_ExplorerState == ExplorerState.FINISH)
		{
			PlaySandbagAnimation(false);
		}
	}

	public int GetSideDiamond()
	{
		return GameController.GetDiamondSide(ItemList.EXPLORERCAVE);
	}

	public void OnTap()
	{
		// Pickup needs the finished state, no dialog in front and m_GetItemEnable; GetDeliverables
		// clears that flag at once, so repeated taps start only one pickup.
		if(m_ExplorerState == ExplorerState.FINISH && Singleton<DialogManager>.I.ForefrontPanel == null)
		{
			if(m_GetItemEnable)
			{
				StartCoroutine(GetDeliverables());
			}
		}
	}

	public bool IsGetItemEnable()
	{
		return m_GetItemEnable;
	}

	public void StartExploring(string toolName)
	{
		// Ignored unless the cave is idle, so a running or unclaimed trip cannot be replaced.
		if(m_ExplorerState == ExplorerState.NONE)
		{
			ItemListParam ItemListParam = GameController.sInstance.m_ItemList;

			m_ExplorerState = ExplorerState.EXPLORING;
			// Enum.Parse throws if toolName is not an ItemList name.
			m_ExplorerItem = (ItemList)System.Enum.Parse(typeof(ItemList), toolName);

			// One scoop is consumed before the trip starts.
			PlayerController.AddItemCount( m_ExplorerItem, -1 );
			UIController.SetExplorerToolItemCount(m_ExplorerItem);


			m_ExplorerTime = ExplorerParameterSettingsUtil.I.SetExploringTime(m_ExplorerItem);
			m_ExplorerFlag = true;
			m_StartExplorerTime = GameController.GetNowTime();
			m_FinishExplorerTime = 0;
			m_Cat = CatController.Explorer(this);
			IsWorkingCat = true;
			if(!TutorialController.IsTutorialEnd("LetsExplorer"))
			{
				Tutorial_LetsExplorer.OnTapUseScoop();
			}
		}
	}

	public void FinishExploring()
	{
		m_ExplorerFlag = false;
		m_ExplorerState = ExplorerState.FINISH;
		m_GetItemEnable = true;
		m_DeltaTime = 0f;
		// The start time is zeroed so that Start will not resume this trip, and the finish time is
		// stamped instead.
		m_StartExplorerTime = 0;
		m_FinishExplorerTime = GameController.GetNowTime();

		// Shows the sandbag, or resets straight to NONE if the list is empty.
		SetDeverables();
		m_Cat = null;
		if(!TutorialController.IsTutorialEnd("LetsExplorer"))
		{
			Tutorial_LetsExplorer.OnFinishExploring();
		}
	}

	public void Exploring()
	{
		if(!m_ExplorerFlag){ m_ExplorerFlag = true;}
		// Both fields get the same value: m_DeltaTime drives the finish check, while m_ElapsedTime
		// exposes the elapsed time publicly.
		m_DeltaTime = GameController.GetDiffTime(m_StartExplorerTime);
		m_ElapsedTime = GameController.GetDiffTime(m_StartExplorerTime);
		// A negative difference means the clock reads earlier than the saved start, so the start
		// is reset to now and the trip counts again from zero.
		if(m_DeltaTime < 0f){ m_StartExplorerTime = GameController.GetNowTime(); }

		if(m_DeltaTime > m_ExplorerTime)
		{
			if(!TutorialController.IsTutorialEnd("LetsExplorer") && !Tutorial_LetsExplorer.IsFinishExploring())
			{
				// During the tutorial the haul is fixed at four silver and two gold.
				m_DeliverableItems.Add(ItemList.EXPLORERSILVER);
				m_DeliverableItems.Add(ItemList.EXPLORERSILVER);
				m_DeliverableItems.Add(ItemList.EXPLORERSILVER);
				m_DeliverableItems.Add(ItemList.EXPLORERSILVER);
				m_DeliverableItems.Add(ItemList.EXPLORERGOLD);
				m_DeliverableItems.Add(ItemList.EXPLORERGOLD);
			}
			else
			{
				// Random.Range's integer upper bound is exclusive, hence the +1 so the max can be
				// drawn; with the default tables min equals max and the count is fixed.
				int			max	= Random.Range(ExplorerParameterSettingsUtil.I.SetExploringMinDeliverablesAtOneTime(m_ExplorerItem), ExplorerParameterSettingsUtil.I.SetExploringMaxDeliverablesAtOneTime(m_ExplorerItem)+1);
				Debug.LogError("Count: " + max);

				for(int i = 0; i<max; ++i)
				{
					m_DeliverableItems.Add(ExplorerParameterSettingsUtil.I.LotMineral(m_ExplorerItem));
				}
			}
			// Runs in the same frame and clears m_ExplorerFlag, so Update stops calling Exploring.
			FinishExploring();
		}
	}

	public IEnumerator GetDeliverables()
	{
		// Cleared first so that OnTap cannot start a second grant while this coroutine runs.
		m_GetItemEnable = false;

		var getItems	= new Dictionary<ItemList, int>();

		foreach(var getItem in m_DeliverableItems)
		{
			// The item parameter table is indexed by the enum's integer value.
			ItemListParam.InnerClass					itemParam		= GameController.sInstance.m_ItemList.Param[(int)getItem];
			// A FacilityItemCount of 0 or 1 still grants one item; a value of 3 grants three for
			// each listed item.
			int											itemCount		= itemParam.FacilityItemCount > 1 ? itemParam.FacilityItemCount : 1;
			// Decoration and seasonal shop types go to the box list; every other type goes to the
			// plain item count.
			switch(itemParam.ShopType)
			{
				case ShopType.DECORATION:
				case ShopType.SEASON:
				case ShopType.NONSEASON:
					PlayerController.AddBoxItemList(getItem, itemCount);
					break;
				default:
					PlayerController.AddItemCount(getItem, itemCount);
					break;
			}
			if(getItems.ContainsKey(getItem))
			{
				getItems[getItem] += itemCount;
			}
			else
			{
				getItems.Add(getItem, itemCount);
			}
		}
		yield return null;

		// The ruby lottery runs only after the LetsExplorer tutorial is done.
		if(TutorialController.IsTutorialEnd("LetsExplorer"))
		{
			ExplorerController.sInstance.sendExploringRubyRequest();
		}
		yield return null;

		// The dialog is started as its own coroutine, so this one keeps running while the dialog
		// is open.
		StartCoroutine(UIController.OpenExplorerItemDialog(this));

		if(TutorialController.IsTutorialEnd("LetsExplorer"))
		{
			// Waits frame by frame until either lottery callback marks the request finished.
			while (!ExplorerController.GetRequestFinished())
			{
				yield return null;
			}
		}

		// Emptying the list makes the following SetDeverables move the cave back to NONE with the
		// sandbag hidden.
		m_DeliverableItems.Clear();
		m_SandbagParent.SetActive(false);
		yield return null;

		SetDeverables();
	}

	public void SetDeverables()
	{
		// Every deliverable sprite is hidden, so the sandbag alone stands for the haul.
		for(int i=0; i<m_Deliverables.Length; ++i)
		{
			m_Deliverables[i].gameObject.SetActive(false);
		}
		m_SandbagParent.SetActive(true);
		if(GetDeverabelsCount() == 0)
		{
			m_ExplorerState = ExplorerState.NONE;
			m_ExplorerItem = ItemList.NONE;
			m_SandbagParent.SetActive(false);
		}
	}

	public void PlaySandbagAnimation(bool working)
	{
		m_SandbagParent.SetActive(true);
		if(working)
		{
			m_SandbagParent.animation.Play(m_SandbagParent.name + "_Working");
		}
		else
		{
			m_SandbagParent.animation.Play(m_SandbagParent.name + "_Finish");
		}
	}

	/// <summary>
	/// Spawns count pickup icons half a second apart, placed on the UI camera at the screen
	/// position of the first deliverable sprite; it needs m_Deliverables to have at least one
	/// element.
	/// </summary>
	private IEnumerator CreateGetItem(ItemList itemName, int count)
	{
		for(int i = 0; i < count; i++)
		{
			var item = (GameObject)Instantiate(m_GetItem);
			item.transform.parent = UIController.sInstance.m_ShutterIcon;
			Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(m_Deliverables[0].transform.position);
			item.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
			// After the world-space placement, z is forced to 1 in local space.
			item.transform.localPosition = new Vector3(item.transform.localPosition.x, item.transform.localPosition.y, 1);
			item.GetComponent<UIGetItemAnimation>().SetItemSprite(itemName);
			yield return new WaitForSeconds(0.5f);
		}
	}

	public int GetDeverabelsCount()
	{
		return m_DeliverableItems.Count;
	}

	public void SkipTime()
	{
		if(!m_ExplorerFlag) { return; }
		// Moves the start back by the trip length times 10,000,000 in GetNowTime's units (3600
		// becomes 36,000,000,000), so the next Exploring call can finish the trip.
		m_StartExplorerTime = GameController.GetNowTime() - ((long)m_ExplorerTime * 10000000);
	}

	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby, UseRubyType useRubyType)
	{
		// No log is sent while no trip is running.
		if(!m_ExplorerFlag)
		{
			return;
		}
		SendLog(m_ExplorerItem, useRuby, 1, useRubyType);
	}

	private void SendLog(ItemList itemList, string useRuby, int count, UseRubyType useRubyType)
	{
		var type = useRubyType;
		var objectId = string.Empty;
		var positionId = string.Empty;

		// With a tool, the log names the tool and the parent object; without one, it names this
		// object and leaves the position empty.
		if(itemList != ItemList.NONE)
		{
			objectId = itemList.ToString();
			positionId = transform.parent.name.ToString();
		}
		else
		{
			objectId = this.name;
		}
		WebRequest.sInstance.sendSkiptimeActionLog(type.ToString(), objectId, positionId, count, useRuby);
		
	}

	[System.Serializable]
	public class TruckParam
	{
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 ridePoint;
		public Vector3 middlePoint;
		public Vector3 throwPoint;
		public Vector3 offset;
	}
}
