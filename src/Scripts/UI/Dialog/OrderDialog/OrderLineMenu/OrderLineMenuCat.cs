/*
 * Fills in and runs one cat's entry in the order line list. SetOrderLineMenu copies the order's
 * non-empty item slots into m_OrderItem and m_OrderItemCount. The private overload then lays out
 * the entry's children: items, experience, money, special presents, title, paper colour and cat
 * looks. ButtonReleased sends a tap to one of three places: the ruby skip dialog while the cat is
 * still waiting, the shop order dialog for this cat, or the goodbye path. SkipTime and SkipTimeAll
 * end the wait by writing the current time into the entry and into ShopLineManager's cat wait
 * list, and SendSkipTimeActionLog reports how many entries a skip covered.
 */
using System;
using System.Linq;
using UnityEngine;
using Message;

public class OrderLineMenuCat : OrderLineMenu
{
	/// <summary>
	/// Title tint used when any ordered item belongs to the fish shop; FISH_PAPER_COLOR is the
	/// matching memo paper tint.
	/// </summary>
	private Color FISH_TITLE_COLOR = new Color(0.353f, 0.678f, 1f);
	private Color FISH_PAPER_COLOR = new Color(0.631f, 0.929f, 0.988f);


	public OrderLineMenuCat()
		: base()
	{
	}


	/// <summary>
	/// Hides the base Update and calls it first. When the cat animation object is active but
	/// nothing is playing, the idle clip restarts and each option sprite resyncs its animation, so
	/// the cat keeps looping.
	/// </summary>
	protected new void Update()
	{
		base.Update();
		if (m_CatAnimation.gameObject.activeSelf && !m_CatAnimation.IsPlaying(string.Empty))
		{
			m_CatAnimation.Play("waitflont");
			foreach (Transform i in m_CatOptionList)
			{
				i.GetComponent<CatOptionAnimationManager>().SetAnimation();
			}
		}
	}


	/// <summary>
	/// Handles taps on the entry itself or ButtonOK, on ButtonByeBye and on ShortageButton; any
	/// other button name does nothing.
	/// </summary>
	public void ButtonReleased(ButtonManager iButton)
	{
		if (iButton.GetComponent<OrderLineMenuCat>() != null || iButton.name == "ButtonOK")
		{
			if (OrderAddMoney.sInstance != null)
			{
				OrderAddMoney.sInstance.ResetAnimation();
			}

			// While the cat is still waiting, a tap opens the ruby dialog instead. GetDiffTime's
			// result is sign-flipped before getShortageRubyCount turns it into a ruby price.
			if (m_TimeCountFlag)
			{
				UIController.OpenUseRubyDialog(GameController.getShortageRubyCount(-1L * GameController.GetDiffTime(m_RevisitTime)), base.gameObject, "skiptime", 0);
				return;
			}
			if (m_MovingFlag)
			{
				return;
			}
			// If the shop order dialog already shows this cat, only the order line dialog is
			// closed and the open order is kept.
			if (m_Manager.transform.name == UIController.GetDialog<ShopOrderDialog>("DialogShopOrder").m_SelectCatName)
			{
				UIController.CloseDialog("DialogOrderLine", null);
				return;
			}
			// Otherwise the order line dialog is hidden by hand rather than closed: scale zero,
			// background off, touch re-enabled, shop order dialog made forefront. Then the dialog
			// stack is cleared and the shop order dialog opens for this cat, and the old dialog's
			// textures are released only after that.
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
			if (orderLineDialog != null)
			{
				orderLineDialog.TextureRelease();
			}
		}
		else if (iButton.name == "ButtonByeBye")
		{
			// Sends the cat away and removes it from the line. Once the order line dialog has
			// closed, the shop order dialog is closed too if it was showing this cat or money had
			// already been added.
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
			// Fishing orders also notify the fishing tutorial when cancelled.
			if (GameController.sInstance.m_OrderList.IsFishingOrder(m_Manager.m_OrderId))
			{
				Tutorial_FishingOrderComplete.OnFinishFishingOrder();
			}
		}
		else if (iButton.name == "ShortageButton" && m_TimeCountFlag)
		{
			UIController.OpenUseRubyDialog(GameController.getShortageRubyCount(-1L * GameController.GetDiffTime(m_RevisitTime)), base.gameObject, "skiptime", 0);
		}
	}


	/// <summary>
	/// Ends this entry's wait by setting its revisit time to now, both locally and in
	/// ShopLineManager's cat wait list at m_WaitId. Does nothing when the entry is not counting
	/// down.
	/// </summary>
	public void SkipTime()
	{
		if (!m_TimeCountFlag)
		{
			return;
		}
		m_RevisitTime = GameController.GetNowTime();
		ShopLineManager.sInstance.m_CatWaitTimeList[m_WaitId] = GameController.GetNowTime();
	}


	/// <summary>
	/// Logs a ruby skip. A skip-all counts entries under StartPoint/ScrollObj that are counting
	/// down with a positive max revisit time, so three entries of which two are waiting logs 2. A
	/// missing ScrollObj logs 0, and a single skip always logs 1.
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
					if ((orderLineMenu != null) && (orderLineMenu.m_TimeCountFlag) && (orderLineMenu.m_RevisitMaxTime > 0))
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

		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_visitor.ToString(),
						   string.Empty,
						   string.Empty,
			skippedLineCount,
						   useRuby);
    }


	/// <summary>
	/// Resets the moving and waiting flags and rebuilds the item lists. It must run before the
	/// private overload, because that overload's Item_n cases read m_OrderItem.Count.
	/// </summary>
	public void SetOrderLineMenu(OrderShopCharaManager order)
	{
		m_Manager = order;
		m_OrderId = m_Manager.m_OrderId;
		m_MovingFlag = false;
		m_TimeCountFlag = false;
		global::OrderList sOrderList = GameController.sInstance.m_OrderList;
		m_OrderItem.Clear();
		m_OrderItemCount.Clear();
		// Slots equal to NONE are skipped, so the two lists stay parallel and packed. For example,
		// Order_0 = A, Order_1 = NONE, Order_2 = B gives [A, B], and the Item_1 child then shows
		// B.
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
		OrderShopCatManager component = order.GetComponent<OrderShopCatManager>();
		SetOrderLineMenu(component);
	}


	private void SetOrderLineMenu(OrderShopCatManager order)
	{
		OrderList sOrderList = GameController.sInstance.m_OrderList;
		// The memo counts as a fish order if any of the four raw slots is a fish shop item.
		bool isFish = IsFishOrder(sOrderList.Param[m_OrderId].Order_0)
				 || IsFishOrder(sOrderList.Param[m_OrderId].Order_1)
				 || IsFishOrder(sOrderList.Param[m_OrderId].Order_2)
				 || IsFishOrder(sOrderList.Param[m_OrderId].Order_3);
		// Each child is set up by its name; children whose names are not listed keep their current
		// state.
		foreach (Transform transform in base.transform)
		{
			switch (transform.name)
			{
			case "ButtonByeBye":
			case "ButtonOK":
			case "CatParent":
			case "Lines":
				transform.gameObject.SetActive(true);
				break;

			case "Exp":
			{
				transform.gameObject.SetActive(true);
				TextMeshHelper expText = transform.FindChild("Text").GetComponent<TextMeshHelper>();
				expText.Color = NORMAL_TEXT_COLOR;
				expText.OutlineColor = NORMAL_OUTLINE_COLOR;
				expText.SetText(sOrderList.Param[m_OrderId].ExperiencePoint.ToString());
				break;
			}

			// Item_0 is always set up. Item_1 to Item_3 are shown only when the packed list has
			// that many entries, so two items hide Item_2 and Item_3.
			case "Item_0":
				SetUpItem(transform, 0);
				break;

			case "Item_1":
				if (1 < m_OrderItem.Count)
				{
					SetUpItem(transform, 1);
				}
				else
				{
					transform.gameObject.SetActive(false);
				}
				break;

			case "Item_2":
				if (2 < m_OrderItem.Count)
				{
					SetUpItem(transform, 2);
				}
				else
				{
					transform.gameObject.SetActive(false);
				}
				break;

			case "Item_3":
				if (3 < m_OrderItem.Count)
				{
					SetUpItem(transform, 3);
				}
				else
				{
					transform.gameObject.SetActive(false);
				}
				break;

			case "Money":
			{
				transform.gameObject.SetActive(true);
				int orderMoney      = ShopOrderManager.sInstance.GetOrderMoney(m_OrderId);
				string text         = orderMoney.ToString();
				TextMeshHelper moneyText = transform.FindChild("Text").GetComponent<TextMeshHelper>();
				// Money of up to five digits uses character size 9 and longer amounts use 8: 12345
				// gets 9, 123456 gets 8.
				moneyText.GetComponent<TextMesh>().characterSize = (text.Length < 6)? 9: 8;

				// The money is highlighted during the coin increase campaign, or during the order
				// reward bonus event when that event covers this order.
				if (EventController.IS_COIN_INCREASE_CAMPAIGN)
				{
					moneyText.Color = INCREASE_TEXT_COLOR;
				}
				else if (EventController.IS_ORDER_REWARD_BONUS_EVENT
						 && EventController.IsOrderRewardBonusEvent(m_OrderId))
				{
					moneyText.Color = INCREASE_TEXT_COLOR;
				}
				else
				{
					moneyText.Color = NORMAL_TEXT_COLOR;
				}

				moneyText.OutlineColor = NORMAL_OUTLINE_COLOR;
				moneyText.SetText(text);
				break;
			}

			case "SpecialItems":
			{
				transform.gameObject.SetActive(true);
				int itemIndex = 0;
				ItemListParam sItemList = GameController.sInstance.m_ItemList;
				// Slot children are paired with m_SpecialItemList by position. A slot is hidden
				// when the list has no entry at that index or the entry's ItemId is -1.
				foreach (Transform transform2 in transform)
				{
					if (m_Manager.m_SpecialItemList.Count <= 0 + itemIndex || m_Manager.m_SpecialItemList[itemIndex].ItemId == -1)
					{
						transform2.gameObject.SetActive(false);
					}
					else
					{
						transform2.gameObject.SetActive(true);

						OrderShopModel.SpecialPresent specialPresentData = m_Manager.m_SpecialItemList[itemIndex];
						var iconType                   = sItemList.Param[specialPresentData.ItemId].ObjectName;
						var iconTypeObject             = transform2.FindChild("Item");
						ItemIconSprite itemIconSprite  = iconTypeObject.GetComponent<ItemIconSprite>();

						// HideIcon shows a generic present box instead of the real item icon.
						if ( !specialPresentData.HideIcon )
						{
							itemIconSprite.SetSprite(iconType, new Vector2(60f, 60f));   
						}
						else
						{
							itemIconSprite.SetImage("PresentBoxRed", new Vector2(50f, 50f));
						}

						// The icon's ObjectName is cast to int to index the item table and read
						// its EventId.
						ItemListParam.InnerClass item = GameController.sInstance.m_ItemList.Param[((int)iconType)];
						int eventId                   = item.EventId;
						var currentTime               = (DateTimeOffset)DateTime.Now;
						var eventEndTime              = DateTimeOffset.Parse( EventController.SNOOPY_COIN_CAMPAIGN_END_DATE );

						// checking event coin
						if (eventId > 0)
						{
							// change order shop color at event item
							transform2.GetComponent<exSprite>().color = EVENT_SHOP_LABEL_COLOR;

							// change event icon size
							itemIconSprite.SetScale( new Vector2(57f, 57f) );

							// hide special item
							// when event time is over or the campaign is not running
							if (currentTime > eventEndTime || !EventController.IS_SNOOPY_COIN_CAMPAIGN) {
								transform2.gameObject.SetActive(false);
							}

						}
						else
						{
							// Non-event slots are coloured by position: Item_0 blue, any other
							// red.
							transform2.GetComponent<exSprite>().color = transform2.name == "Item_0"
							                                          ? DEFAULT_SHOP_LABEL_COLOR_BLUE
							                                          : DEFAULT_SHOP_LABEL_COLOR_RED;
						}

						// After the campaign has ended or stopped, the inner icon is switched on
						// even though the slot itself was hidden above.
						if (eventId > 0) 
						{
							if (currentTime > eventEndTime || !EventController.IS_SNOOPY_COIN_CAMPAIGN)
							{
								iconTypeObject.gameObject.SetActive(true);
							}
						}

						// The coin marker is always hidden for shown slots.
						transform2.FindChild("Item_Coin").gameObject.SetActive(false);
					}
					itemIndex++;
				}
				break;
			}

			case "Timer":
				transform.gameObject.SetActive(false);
				break;

			case "Title":
				transform.gameObject.SetActive(true);
				TextMeshHelper titleText = transform.GetComponent<TextMeshHelper>();
				if (isFish)
				{
					titleText.Color = FISH_TITLE_COLOR;
				}
				else
				{
					titleText.Color = NORMAL_TITLE_COLOR;
				}
				titleText.SetTextByKeyString("NORMAL_MEMO_TITLE", true, string.Empty);
				break;
			}
			// Paper colour, border, cat tint and cat options are applied inside the child loop, so
			// they are set again for each child visited.
			exSpriteBorder memo = GetComponent<exSpriteBorder>();
			if (isFish)
			{
				memo.color = FISH_PAPER_COLOR;
			}
			else
			{
				memo.color = NORMAL_PAPER_COLOR;
			}
			memo.SetBorder(m_NormalMemoBorder, memo.atlas);
			m_CatAnimation.GetComponent<exSprite>().color = order.m_CatLooks.m_Color;
			Transform optionRoot = m_CatAnimation.transform.FindChild("Option");
			// An option sprite is shown only if the cat's looks list it. MABUTA takes the body
			// colour and FLOWER_BASE the flower colour; other listed options keep their own
			// colour.
			foreach (Transform option in optionRoot)
			{
				if (order.m_CatLooks.m_OptionList.Contains(option.name))
				{
					option.gameObject.SetActive(true);
					if (option.name == "MABUTA")
					{
						option.GetComponent<exSprite>().color = order.m_CatLooks.m_Color;
					}
					else if (option.name == "FLOWER_BASE")
					{
						option.GetComponent<exSprite>().color = order.m_CatLooks.m_FlowerColor;
					}
				}
				else
				{
					option.gameObject.SetActive(false);
				}
			}
		}
	}


	/// <summary>
	/// Looks up the item by its enum name; an item that cannot be found counts as not fish.
	/// </summary>
	private bool IsFishOrder(ItemList item)
	{
		ItemListParam.InnerClass value;
		if (GameController.TryGetItemByName(item.ToString(), out value))
		{
			return value.ShopType == ShopType.FISH;
		}
		return false;
	}


	/// <summary>
	/// Calls SkipTime on every active cat entry under the same parent. Entries that are not waiting
	/// are left unchanged by SkipTime itself.
	/// </summary>
	public override void SkipTimeAll()
	{
		foreach (Transform transform in base.transform.parent)
		{
			OrderLineMenuCat component = transform.GetComponent<OrderLineMenuCat>();
			if (component != null && transform.gameObject.activeSelf)
			{
				component.SkipTime();
			}
		}
	}
}
