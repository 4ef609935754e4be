/*
 * Fills in and runs one Funassyi visitor's entry in the order line list, following the cat entry's
 * pattern but with fixed Funassyi colours, sound effects and cut-time markers. SetOrderLineMenu
 * packs the order's non-empty item slots, then the private overload lays out the entry's children.
 * ButtonReleased sends a tap to the ruby skip dialog, the shop order dialog or the goodbye path.
 * SetOrderLineWait shows cut-time markers that Update hides once the wait is over, and SkipTime
 * writes the current time into ShopLineManager's Funassyi wait list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Message;

public class OrderLineMenuFunassyi : OrderLineMenu
{
	/// <summary>
	/// Number of cut-time markers currently shown; 0 means Update has none to clear.
	/// m_CutTimeObjects holds the markers in display order.
	/// </summary>
	public int m_CutTimeCount;
	public List<GameObject> m_CutTimeObjects = new List<GameObject>();

	private Color32 FUNASSYI_TITLE_COLOR = new Color32(112, 181, 255, 255);
	private Color32 FUNASSYI_PAPER_COLOR = new Color32(255, 247, 161, 255);


	public OrderLineMenuFunassyi() : base()
	{
	}


	/// <summary>
	/// Like the cat entry, this restarts the idle clip when nothing is playing. It also hides all
	/// cut-time markers once GetDiffTime() is zero or less, then resets the count so this happens
	/// only once per wait.
	/// </summary>
	protected new void Update()
	{
		base.Update();
		if (m_CatAnimation.gameObject.activeSelf && !m_CatAnimation.IsPlaying(string.Empty))
		{
			m_CatAnimation.Play("FunassyiWaitFrontTurn");
			foreach (Transform transform in m_CatOptionList)
			{
				transform.GetComponent<CatOptionAnimationManager>().SetAnimation();
			}
		}
		if (m_CutTimeCount != 0 && GetDiffTime() <= 0L)
		{
			foreach (GameObject gameObject in m_CutTimeObjects)
			{
				gameObject.SetActive(false);
			}
			m_CutTimeCount = 0;
		}
	}


	public void ButtonReleased(ButtonManager iButton)
	{
		if (iButton.GetComponent<OrderLineMenuFunassyi>() != null || iButton.name == "ButtonOK")
		{
			if (OrderAddMoney.sInstance != null)
			{
				OrderAddMoney.sInstance.ResetAnimation();
			}

			// While the visitor is waiting, a tap opens the ruby dialog with the skiptime_single
			// action. The price comes from the sign-flipped GetDiffTime result.
			if (m_TimeCountFlag)
			{
				UIController.OpenUseRubyDialog(GameController.getShortageRubyCount(-1L * GameController.GetDiffTime(m_RevisitTime)), base.gameObject, "skiptime_single", 0);
				return;
			}
			if (m_MovingFlag)
			{
				return;
			}
			ShopOrderDialog dialog = UIController.GetDialog<ShopOrderDialog>("DialogShopOrder");
			// The order line dialog is only closed when the shop order dialog exists and already
			// shows this visitor with the same order id. Otherwise the shop order dialog is
			// reopened below.
			if (dialog != null && m_Manager.transform.name == dialog.m_SelectCatName && m_Manager.m_OrderId == dialog.m_LastSetOrderId)
			{
				UIController.CloseDialog("DialogOrderLine", null);
				return;
			}
			OrderLineDialog orderLineDialog = null;
			foreach (GameObject current in UIController.DialogList)
			{
				if (current.name == "DialogOrderLine")
				{
					current.transform.localScale = Vector3.zero;
					orderLineDialog = current.GetComponent<OrderLineDialog>();
					BackGroundAnimation.sInstance.SetBg(false);
					Singleton<DialogManager>.I.ForefrontPanel = ShopOrderDialog.sInstance;
					TouchController.m_TouchableFlag = true;
					current.SetActive(false);
				}
			}
			Singleton<DialogManager>.I.ClearStack();
			UIController.OpenShopOrderDialog(m_Manager);
			// The tap sound plays after the shop order dialog opens, and the old dialog's textures
			// are released last.
			SoundManager.GetInstance().Play(FunassyiSettings.I.GetTapSEInOrderDialog(), -1);
			if (orderLineDialog != null)
			{
				orderLineDialog.TextureRelease();
			}
		}
		else if (iButton.name == "ButtonByeBye")
		{
			// Same goodbye path as the cat entry, followed by the Funassyi goodbye sound.
			TutorialController.CatByebye();
			ShopLineManager.sInstance.ByeBye(m_Manager);
			UIController.CloseDialog("DialogOrderLine", delegate
			{
				ShopOrderDialog dialog = UIController.GetDialog<ShopOrderDialog>("DialogShopOrder");
				if (m_Manager.transform.name == dialog.m_SelectCatName || (OrderAddMoney.sInstance != null && OrderAddMoney.sInstance.m_AlreadyAddMoneyFlag))
				{
					UIController.CloseDialog("DialogShopOrder", null);
				}
			});
			TutorialController.OnCancelOrder(m_Manager);
			if (GameController.sInstance.m_OrderList.IsFishingOrder(m_Manager.m_OrderId))
			{
				Tutorial_FishingOrderComplete.OnFinishFishingOrder();
			}
			SoundManager.GetInstance().Play(FunassyiSettings.I.GetSEByeByeOrder(), -1);
		}
		else if (iButton.name == "ShortageButton" && m_TimeCountFlag)
		{
			UIController.OpenUseRubyDialog(GameController.getShortageRubyCount(-1L * GameController.GetDiffTime(m_RevisitTime)), base.gameObject, "skiptime_single", 0);
		}
	}


	/// <summary>
	/// Ends the wait now: stores a pair of the current time and 3900 in the Funassyi wait list at
	/// m_WaitId, then plays the skip sound. Nothing happens when the entry is not counting down.
	/// </summary>
	public void SkipTime()
	{
		if (!m_TimeCountFlag)
		{
			return;
		}
        m_RevisitTime = GameController.GetNowTime();
		ShopLineManager.sInstance.m_FunaWaitTimeList[m_WaitId] = new Pair<long, long>(GameController.GetNowTime(), 3900L);
        SoundManager.GetInstance().Play(FunassyiSettings.I.GetSESkipTime(), -1);
    }


	/// <summary>
	/// Sets the wait through the base class, then shows only the first cutTimeCount markers.
	/// cutTimeCount must not exceed m_CutTimeObjects.Count; for example, 2 shows markers 0 and 1
	/// and hides the rest.
	/// </summary>
	public void SetOrderLineWait(int id, long revisitTime, long maxRevisitTime, int cutTimeCount = 0)
	{
		base.SetOrderLineWait(id, revisitTime, maxRevisitTime);
		foreach (GameObject gameObject in m_CutTimeObjects)
		{
			gameObject.SetActive(false);
		}
		for (int i = 0; i < cutTimeCount; i++)
		{
			m_CutTimeObjects[i].SetActive(true);
		}
		m_CutTimeCount = cutTimeCount;
	}


	/// <summary>
	/// Counts skipped entries as the cat entry does (waiting entries with a positive max time for a
	/// skip-all, otherwise 1), but logs them under the visitor event ruby type.
	/// </summary>
	public override void SendSkipTimeActionLog(bool isSkipAll, string useRuby)
	{
		int skippedLineCount = 0;

		if (isSkipAll)
		{
			Transform scrollObj = UIController.GetDialog<OrderLineDialog>("DialogOrderLine").transform.FindChild("StartPoint/ScrollObj");
			if (scrollObj != null)
			{
				foreach (Transform orderLine in scrollObj)
				{
                    OrderLineMenu orderLineMenu = orderLine.GetComponent<OrderLineMenu>();
                    if((orderLineMenu != null) && (orderLineMenu.m_TimeCountFlag) && (orderLineMenu.m_RevisitMaxTime > 0))
                    {
						skippedLineCount += 1;
					}
				}
			}
		}
		else
		{
			skippedLineCount = 1;
		}

		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_visitor_event.ToString(),
							string.Empty,
							string.Empty,
							skippedLineCount,
							useRuby);
	}


	/// <summary>
	/// Rebuilds the packed item lists, skipping NONE slots, before the private overload reads
	/// m_OrderItem.Count for Item_1 to Item_3.
	/// </summary>
	public void SetOrderLineMenu(OrderShopCharaManager order)
	{
		m_Manager = order;
		m_OrderId = m_Manager.m_OrderId;
		m_MovingFlag = false;
		m_TimeCountFlag = false;
		OrderList sOrderList = GameController.sInstance.m_OrderList;
		m_OrderItem.Clear();
		m_OrderItemCount.Clear();
		if (sOrderList.Param[m_OrderId].Order_0 != ItemList.NONE)
		{
			m_OrderItem.Add(sOrderList.Param[m_OrderId].Order_0);
			m_OrderItemCount.Add(sOrderList.Param[m_OrderId].OrderCount_0);
		}
		if (sOrderList.Param[m_OrderId].Order_1 != ItemList.NONE)
		{
			m_OrderItem.Add(sOrderList.Param[m_OrderId].Order_1);
			m_OrderItemCount.Add(sOrderList.Param[m_OrderId].OrderCount_1);
		}
		if (sOrderList.Param[m_OrderId].Order_2 != ItemList.NONE)
		{
			m_OrderItem.Add(sOrderList.Param[m_OrderId].Order_2);
			m_OrderItemCount.Add(sOrderList.Param[m_OrderId].OrderCount_2);
		}
		if (sOrderList.Param[m_OrderId].Order_3 != ItemList.NONE)
		{
			m_OrderItem.Add(sOrderList.Param[m_OrderId].Order_3);
			m_OrderItemCount.Add(sOrderList.Param[m_OrderId].OrderCount_3);
		}
		OrderShopFunassyiManager component = order.GetComponent<OrderShopFunassyiManager>();
		SetOrderLineMenu(component);
	}


	/// <summary>
	/// Applies the Funassyi paper colour once, before walking the children. Each recognised child
	/// is set up, and unknown names fall through to default untouched.
	/// </summary>
	private void SetOrderLineMenu(OrderShopFunassyiManager order)
	{
		OrderList sOrderList = GameController.sInstance.m_OrderList;
		ItemListParam sItemList = GameController.sInstance.m_ItemList;
		exSpriteBorder memo = GetComponent<exSpriteBorder>();
		memo.color = FUNASSYI_PAPER_COLOR;
		memo.SetBorder(m_NormalMemoBorder, memo.atlas);

		foreach (Transform transform in base.transform)
		{
			switch (transform.name)
			{
			case "ButtonByeBye":
			case "ButtonOK":
			case "CatParent":
			case "Lines":
				transform.gameObject.SetActive(true);
				continue;

			case "Exp":
			{
				transform.gameObject.SetActive(true);
				TextMeshHelper expText = transform.FindChild("Text").GetComponent<TextMeshHelper>();
				expText.Color = NORMAL_TEXT_COLOR;
				expText.OutlineColor = NORMAL_OUTLINE_COLOR;
				expText.SetText(sOrderList.Param[m_OrderId].ExperiencePoint.ToString());
				continue;
			}

			case "Item_0":
				SetUpItem(transform, 0);
				continue;

			case "Item_1":
				if (1 < m_OrderItem.Count)
				{
					SetUpItem(transform, 1);
				}
				else
				{
					transform.gameObject.SetActive(false);
				}
				continue;

			case "Item_2":
				if (2 < m_OrderItem.Count)
				{
					SetUpItem(transform, 2);
				}
				else
				{
					transform.gameObject.SetActive(false);
				}
				continue;

			case "Item_3":
				if (3 < m_OrderItem.Count)
				{
					SetUpItem(transform, 3);
				}
				else
				{
					transform.gameObject.SetActive(false);
				}
				continue;

			case "Money":
			{
				transform.gameObject.SetActive(true);
				int orderMoney = ShopOrderManager.sInstance.GetOrderMoney(m_OrderId);
				string text = orderMoney.ToString();
				TextMeshHelper moneyText = transform.FindChild("Text").GetComponent<TextMeshHelper>();
				moneyText.GetComponent<TextMesh>().characterSize = ((text.Length < 6) ? 9f : 8f);
				// The money text is always highlighted here. It uses the same size rule as the cat
				// entry: five digits or fewer get 9, more get 8.
				moneyText.Color = INCREASE_TEXT_COLOR;
				moneyText.OutlineColor = NORMAL_OUTLINE_COLOR;
				moneyText.SetText(text);
				continue;
			}

			case "SpecialItems":
			{
				transform.gameObject.SetActive(true);
				int itemIndex = 0;
				foreach (Transform transform2 in transform)
				{
					// Special slots pair with m_SpecialItemList by index and are hidden when no
					// entry exists there or its ItemId is -1.
					if (m_Manager.m_SpecialItemList.Count <= itemIndex || m_Manager.m_SpecialItemList[itemIndex].ItemId == -1)
					{
						transform2.gameObject.SetActive(false);
					}
					else
					{
						transform2.gameObject.SetActive(true);
						OrderShopModel.SpecialPresent specialPresent = m_Manager.m_SpecialItemList[itemIndex];
						var                 itemList     = sItemList.Param[specialPresent.ItemId].ObjectName;
						var                 itemObject   = transform2.FindChild("Item");
						ItemIconSprite      itemIconSprite   = itemObject.GetComponent<ItemIconSprite>();

						if ( !specialPresent.HideIcon )
						{
							itemIconSprite.SetSprite( itemList, new Vector2(60f, 60f) );   
						}
						else
						{
							itemIconSprite.SetImage("PresentBoxRed", new Vector2(50f, 50f));
						}

						int eventId = GameController.sInstance.m_ItemList.Param[(int)itemList].EventId;

						// Event items are hidden once the pear event has timed up, while their
						// inner icon object is switched on.
						if ( eventId > 0 && EventController.IsFunassyiPearEventTimeUp() )
						{
							transform2.gameObject.SetActive(false);
							itemObject.gameObject.SetActive(true);	
						}

						// Label colour depends only on position, Item_0 blue and others red, and
						// the coin marker is always hidden.
						transform2.GetComponent<exSprite>().color = transform2.name == "Item_0"
						                                          ? DEFAULT_SHOP_LABEL_COLOR_BLUE
						                                          : DEFAULT_SHOP_LABEL_COLOR_RED;
						transform2.FindChild("Item_Coin").gameObject.SetActive(false);
					}
					itemIndex++;
				}
				continue;
			}

			case "Timer":
				transform.gameObject.SetActive(false);
				continue;

			case "Title":
				transform.gameObject.SetActive(true);
				TextMeshHelper titleText = transform.GetComponent<TextMeshHelper>();
				titleText.Color = FUNASSYI_TITLE_COLOR;
				titleText.SetTextByKeyString("NORMAL_MEMO_TITLE", true, string.Empty);
				continue;

			default:
				continue;
			}
		}
	}


	/// <summary>
	/// Calls SkipTime on every active Funassyi entry under the same parent; cat entries there are
	/// not touched.
	/// </summary>
	public override void SkipTimeAll()
	{
		foreach (Transform transform in base.transform.parent)
		{
			OrderLineMenuFunassyi component = transform.GetComponent<OrderLineMenuFunassyi>();
			if (component != null && transform.gameObject.activeSelf)
			{
				component.SkipTime();
			}
		}
	}
}
