/*
 * Drives one required-item slot of a shop order: it shows how many of the item the player still
 * holds, hides or shows background icons by stock, and moves units into the order. SetItemParam
 * loads the item, the needed count and the order number. Units then go in one at a time through
 * AddItemSingle, or in a timed run when the bag collider touches the slot. Each unit goes through
 * AddItem, which needs ShopOrderManager to accept it before DecrementCount moves it from held to
 * set and refreshes the counter and icons. When stock runs out short of the need, SetBgItems shows
 * a sold-out board with a hint; AddShortageItem tops up the inventory, and ResetItemParam clears
 * and hides the slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrderUserItem : MonoBehaviour
{
	public ItemList m_Item = ItemList.NONE;
	public ShopOrderDialog m_ShopOrderDialog;
	public TextMeshHelper m_Counter;
	public exSprite m_ThisSprite;
	public GameObject[] m_BgItem;
	public GameObject m_SoldOut;
	public GameObject m_HintButton;
	public GameObject m_AddItemPrefab;
	public exSprite m_HatenaIconSprite;
	public exSprite m_HintIconSprite;
	public Transform m_BagCollider;
	public exAtlas m_UIAtlas;

	private int m_OrderNum;
	/// <summary>
	/// Units the player can still put in. DecrementCount moves them into m_SetItemCount.
	/// </summary>
	private int m_ItemCount;
	private int m_SetItemCount;
	private int m_ItemNeedCount;
	/// <summary>
	/// Set when the bag collider starts an automatic fill. While it is set, AddItemSingle and later
	/// trigger hits do nothing. SetItemParam, ResetItemParam and AddShortageItem clear it.
	/// </summary>
	private bool m_SetAutoItemFlag;
	
	// Use this for initialization
	private void Start()
	{

	}
	
	// Update is called once per frame
	private void Update()
	{

	}

	private void OnTriggerEnter(Collider hitObj)
	{
		if (hitObj.transform == m_BagCollider && !m_SetAutoItemFlag)
		{
			// The run gets the player's whole inventory count, and AddItemAuto subtracts the units
			// already set.
			StartCoroutine(this.AddItemAuto(PlayerController.GetItemCount(m_Item)));
			m_SetAutoItemFlag = true;
		}
	}

	public void ButtonReleased(ButtonManager iButton)
	{
		switch(iButton.name)
		{
			case "HintButton"	:
			case "HatenaButton"	:
				// The caution dialog opens only while the order dialog's clear delay is off. It
				// gets the item id and the total needed count.
				if (!m_ShopOrderDialog.m_ClearDelayFlag)
				{
					Dictionary<string, int> p = new Dictionary<string, int>()
					{
						{"ItemId"	, (int)m_Item},
						{"NeedCount", m_ItemNeedCount}
					};
					UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_ORDER_ITEM, p, null);
				}

				break;
		}
	}

	public void SetVisiblity(bool flag)
	{
		m_ThisSprite.color = new Color(1.0f, 1.0f, 1.0f, flag ? 1.0f : 0.0f);
	}
	
	private void AddItem()
	{
		if (m_SetItemCount < m_ItemNeedCount)
		{
			// The order manager must accept the unit before anything changes. If it refuses, no
			// animation plays and no count moves.
			if (m_ItemCount > 0 && ShopOrderManager.sInstance.AddItem(m_OrderNum, m_Item, 1))
			{
				OrderItemAddAnimation anime;
				anime = (OrderItemAddAnimation)OrderItemAddAnimation.Instantiate(m_AddItemPrefab.GetComponent<OrderItemAddAnimation>(), this.m_Item);
				anime.transform.parent = m_BagCollider;
				anime.transform.position = transform.parent.position;

				DecrementCount();
			}
		}
	}

	public void AddShortageItem()
	{
		 // Adds only the missing amount. For example, need 5 and set 2 adds 3 to the inventory,
		 // and the held count becomes the inventory minus those 2 set units.
		 PlayerController.AddItemCount(m_Item, m_ItemNeedCount - m_SetItemCount);
		 m_ItemCount = PlayerController.GetItemCount(m_Item) - m_SetItemCount;
		SetBgItems();
		m_Counter.Color = Color.black;
		m_Counter.SetText(m_ItemCount.ToString());
		m_SetAutoItemFlag = false;
	}

	public void AddItemSingle()
	{
		if (!m_SetAutoItemFlag)
		{
			AddItem();
		}
	}

	private IEnumerator AddItemAuto(int itemCount)
	{
		float randomWait = 0.1f;
		// Example: holding 5 with 2 set and 6 needed gives 3 tries for i = 2..5, and the fourth
		// pass breaks. Each try waits 0.05–0.1 s.
		itemCount -= m_SetItemCount;
		for (int i = m_SetItemCount; i < m_ItemNeedCount; i++)
		{
			if (itemCount-- > 0)
			{
				AddItem();
				randomWait = UnityEngine.Random.Range(0.05f, 0.1f);
				yield return new WaitForSeconds(randomWait);
			}
			else
			{
				break;
			}
		}
	}
	
	public void SetItemParam(ItemList item, int needCount, int orderNum)
	{
		m_Item = item;
		m_OrderNum = orderNum;
		m_ItemNeedCount = needCount;
		m_ItemCount = PlayerController.GetItemCount(item);
		m_SetItemCount = 0;
		m_SetAutoItemFlag = false;
		SetBgItems();
		// Red marks a slot whose stock cannot cover the need.
		m_Counter.Color = (m_ItemNeedCount > m_ItemCount) ? Color.red : Color.black;
		m_Counter.SetText(m_ItemCount.ToString());
	}
	
	public void ResetItemParam()
	{
		m_Item = ItemList.NONE;
		m_ItemCount = 0;
		m_SetItemCount = 0;
		m_SetAutoItemFlag = false;
		ResetPosition();
	}

	public void ResetPosition()
	{
		transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
		SetVisiblity(false);
	}
	
	public bool DecrementCount(int count = 1)
	{
		if (m_ItemCount < count)
		{
			return false;
		}
		
		m_ItemCount -= count;
		m_SetItemCount += count;
		SetBgItems();
		// Once red, the counter stays red. It also turns red when stock hits 0 before the need is
		// met, e.g. need 4, set 2, held 0.
		m_Counter.Color = ((m_ItemCount == 0 && m_SetItemCount != m_ItemNeedCount) || m_Counter.Color == Color.red) ? Color.red : Color.black;
		m_Counter.SetText(m_ItemCount.ToString());
		return true;
	}
	
	private void SetBgItems()
	{
		int bgCount = 0;
		if (m_ItemCount > 0)
		{
			// One icon per ten held, kept between 1 and 5. So 7 gives 1, 37 gives 3 and 80 gives
			// 5.
			bgCount = m_ItemCount / 10;
			if (bgCount <= 0)
			{
				bgCount = 1;
			}
			else if (bgCount >= 5)
			{
				bgCount = 5;
			}
			GetComponent<BoxCollider>().enabled = true;
			m_SoldOut.SetActive(false);
			m_HintButton.SetActive(false);
		}
		else if (m_SetItemCount == m_ItemNeedCount)
		{
			// The need is met, so the slot takes no more touches and shows no sold-out board.
			GetComponent<BoxCollider>().enabled = false;
			m_SoldOut.SetActive(false);
			m_HintButton.SetActive(false);
		}
		else
		{
			GetComponent<BoxCollider>().enabled = false;
			m_SoldOut.SetActive(true);
			m_HintButton.SetActive(true);
			m_SoldOut.animation.Play("SoldoutBoardAnimation");
			// For fish, a bait icon replaces the question-mark icon when a bait is found.
			if (GameController.sInstance.m_ItemList.Param[(int)m_Item].ShopType == ShopType.FISH)
			{
				ItemList bait = GetBait(m_Item);
				if (bait != ItemList.NONE)
				{
					m_HatenaIconSprite.gameObject.SetActive(false);
					m_HintIconSprite.gameObject.SetActive(true);
					m_HintIconSprite.scale = new Vector3(1.0f, 1.0f, 1.0f);
					m_HintIconSprite.GetComponent<ItemIconSprite>().SetSprite(bait);
				}
				else
				{
					m_HatenaIconSprite.gameObject.SetActive(true);
					m_HintIconSprite.gameObject.SetActive(false);
				}
			}
			else
			{
				m_HatenaIconSprite.gameObject.SetActive(true);
				m_HintIconSprite.gameObject.SetActive(false);
			}
		}
		for (int i = 0; i < m_BgItem.Length; i++)
		{
			m_BgItem[i].GetComponent<ItemIconSprite>().SetSprite(m_Item);
			m_BgItem[i].gameObject.SetActive(i < bgCount);
		}
	}

	public static ItemList GetBait(ItemList target)
	{
		ItemList item = ItemList.NONE;
		FishListParam.InnerClass fish = FishingController.GetFishParam(target);
		if (fish == null)
		{
			return ItemList.NONE;
		}

		// Each pass overwrites item, so the result comes from the final Bait entry. It is NONE
		// when the list is empty.
		for (int i = 0; i < fish.Bait.Length; i++)
		{
			item = FishingController.sInstance.fishBaitParam.GetItemList(fish.Bait[i]);
		}
		return item;
	}
}
