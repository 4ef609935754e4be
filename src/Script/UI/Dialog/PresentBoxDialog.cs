/*
 * Shows the player's pending presents as pages of buttons, accepts one present or all of them
 * through WebRequest, and applies the accepted rewards to local player state. ButtonReleased sends
 * the accept requests. Each callback first runs SetPresentData, which credits rubies, coins,
 * products and decorations and can open the received-items popup. It then runs SetPresentInfo,
 * which stores the response as m_PresentList and redraws the current page. m_PresentList and
 * m_NowPageNum are shared by both paths, so the ids sent by accept-all come from the last stored
 * response. Presents whose ids PlayerController already holds are filtered out only when drawing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PresentBoxDialog : DialogBase {
	/// <summary>
	/// Type codes read from the response's count maps; PRODUCT and DECO are also written into
	/// AcceptedItem.type to separate product rewards from decoration rewards.
	/// </summary>
	public const int PRESENT_TYPE_GOLD = 1;
	public const int PRESENT_TYPE_MONEY = 2;
	public const int PRESENT_TYPE_PRODUCT = 3;
	public const int PRESENT_TYPE_DECO = 4;
	public PresentListModel m_PresentList;
	public GameObject[] m_ButtonList;
	public GameObject m_AcceptAllButton;
	public GameObject m_PageNextButton;
	public GameObject m_PagePrevButton;
	public TextMeshHelper m_TitleText;
	public TextMeshHelper m_AcceptAllText;
	public TextMeshHelper m_EmptyText;
	public TextMeshHelper m_PageText;
	/// <summary>
	/// Zero-based page index; SetPresentInfo clamps it to m_MaxPageNum and the page buttons wrap it
	/// around.
	/// </summary>
	private int m_NowPageNum;
	private int m_MaxPageNum;
	public override void ButtonReleased(ButtonManager iButton)
	{
		//受け取りボタン
		foreach(var button in this.m_ButtonList.Where(c => c.name == iButton.name))
		{
			// The id comes from the PresentDetailModel that SetPresentInfo attached to this button
			// when the page was drawn.
			string id = button.GetComponent<PresentDetail>().m_PresentDetail.id.ToString();
			// Order in the callback matters: SetPresentData records the accepted ids in
			// PlayerController before SetPresentInfo filters the redrawn list against them.
			WebRequest.sInstance.AcceptPresent(id,(result) => {
				this.SetPresentData(result,true);
				this.SetPresentInfo(result);
				WebRequest.sInstance.GetPresentList((resultDummy) => {
					return;
				});
			});
			// Only the first button whose name matches is used.
			break;
		}
		switch(iButton.name)
		{
		//全てを受け取るボタン
		case "AcceptMultiple":
			string ids = string.Empty;
			List<PresentDetailModel> list = null;
			
			// Uses the plain list if there is one, otherwise the nextPresents of a stored accept
			// response; with neither, a present-list request is sent and nothing is accepted.
			if(this.m_PresentList.list != null)
			{
				list = this.m_PresentList.list;
			}
			else if(this.m_PresentList.acceptList.nextPresents != null)
			{
				list = this.m_PresentList.acceptList.nextPresents;
			}
			else
			{
				WebRequest.sInstance.GetPresentList((result) => {
					return;
				});
				return;
			}


			// Builds a comma-separated id string, e.g. ids 5, 8, 9 give "5,8,9," and TrimEnd turns
			// that into "5,8,9"; an empty list yields an empty string.
			foreach(PresentDetailModel data in list)
			{
				ids = ids + data.id + ",";
			}
			ids = ids.TrimEnd(',');
			

			WebRequest.sInstance.AcceptPresent(ids,(result) => {
				this.SetPresentData(result,true);
				this.SetPresentInfo(result);
				WebRequest.sInstance.GetPresentList((resultDummy) => {
					return;
				});
			});
			break;
		//次のページへ進む
		case "PageNext":
			// Wraps forward: with m_MaxPageNum 2, moving on from page 2 returns to page 0.
			m_NowPageNum += 1;
			if(this.m_NowPageNum > m_MaxPageNum)
			{
				m_NowPageNum = 0;
			}
			this.SetPresentInfo();
			break;
		//前のページに戻る
		case "PagePrev":
			// Wraps backward: moving back from page 0 goes to m_MaxPageNum.
			m_NowPageNum -= 1;
			if(this.m_NowPageNum < 0)
			{
				m_NowPageNum = this.m_MaxPageNum;
			}
			this.SetPresentInfo();
			break;
		case "CloseButton":
			UIController.CloseDialog(this.name);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Applies an accept response to local state and gathers what was received for the popup;
	/// nothing happens when acceptList is null.
	/// </summary>
	public void SetPresentData(PresentListModel result, bool showAcceptDialog = false)
	{
		List<AcceptedItem> acceptedItemList = new List<AcceptedItem>();

		if(result.acceptList != null)
		{
			// Server-side counts: only the gold type is handled, and only when the response
			// carries the user's data, whose gold total replaces the local ruby count instead of
			// adding num.
			foreach(var data in result.acceptList.typeAcceptedNumMap)
			{
				switch(data.type)
				{
				case PRESENT_TYPE_GOLD://ジェム
					if(result.my != null)
					{
						acceptedItemList.Add(new AcceptedItem(){ type = data.type, item = ItemList.RUBY, count = data.num });
						PlayerController.UpdateRuby(result.my.gold);
					}
					break;
				}
			}

			foreach(int id in result.acceptList.acceptedIds)
			{
				PlayerController.RemovePresentId(id);
			}

			var itemList = GameController.sInstance.m_ItemList;
			ShopType shopType;
			// Client-side counts: money is added to both money counters and logged; types above
			// 1000 encode an item ObjectId.
			foreach(var data in result.acceptList.typeAcceptClientNumMap)
			{
				switch(data.type)
				{
				case PRESENT_TYPE_MONEY://シルバー
					acceptedItemList.Add(new AcceptedItem(){ type = data.type, item = ItemList.COIN, count = data.num });
					PlayerController.AddMoney(data.num);
					PlayerController.AddDummyMoney(data.num, true);
					WebRequest.sInstance.sendGetMoneyActionLog(data.num, "Present", "none");
					break;
				}

				//商品
				if(data.type > 1000)
				{
					// E.g. type 1023 looks up ObjectId 23; if several rows match, the last wins,
					// and no match leaves NONE so the entry is skipped.
					int itemId = data.type - 1000;
					ItemList item = ItemList.NONE;
					foreach(var i in itemList.Param.Where(c => c.ObjectId == itemId).Select(c => c.ObjectName))
					{
						item = i;
					}
					if(item != ItemList.NONE)
					{
						// Param is indexed by the ItemList value here, so each enum value must
						// equal its row position.
						shopType = itemList.Param[(int)item].ShopType;
						// Decoration, season and non-season shop types are added as one box entry
						// per unit; every other type is added as a product by count.
						if((shopType == ShopType.DECORATION) || (shopType == ShopType.SEASON) || (shopType == ShopType.NONSEASON))
						{
							//デコ
							acceptedItemList.Add(new AcceptedItem() { type = PRESENT_TYPE_DECO, item = item, count = data.num });
							
							for(int i = 0; i < data.num; ++i)
							{
								PlayerController.AddBoxItemList(item);
								ShopLevelController.AddYetCountItem(item);
							}
						}
						else
						{
							//商品
							acceptedItemList.Add(new AcceptedItem(){ type = PRESENT_TYPE_PRODUCT, item = item, count = data.num });
							PlayerController.AddItemCount(item, data.num);
							// This item also raises a separate total counter and, while its event
							// is enabled, refreshes the event currency text.
							if(item == ItemList.PEARFUNASSYI)
							{
								PlayerController.AddItemCount(ItemList.PEARFUNASSYITOTAL, data.num);
								if(EventController.IsFunassyiPearEventEnable())
								{
									EventCurrencyCounterManager.sInstance.SetEventCurrencyText(PlayerController.GetItemCount(ItemList.PEARFUNASSYI).ToString());
								}
							}
						}
					}
				}
			}
			
			// Recording these ids makes SetPresentInfo hide the same presents from later lists.
			foreach(var id in result.acceptList.acceptClientIds)
			{
				Debug.LogError("acceptedId = " + id);
				PlayerController.AddPresentId(id);
			}
			
			// The popup lists items in the order gathered: gold first, then money and items.
			if(showAcceptDialog)
			{
				UIController.OpenPresentGetDialog(acceptedItemList);
			}
		}
	}
	
	/// <summary>
	/// Resets to the first page on every open.
	/// </summary>
	protected override void StartOpen()
	{
		m_TitleText.SetTextByKeyString("PRESENT_TITLE");
		m_AcceptAllText.SetTextByKeyString("PRESENT_ACCEPT_ALL");
		m_EmptyText.SetTextByKeyString("PRESENT_EMPTY");
		this.m_NowPageNum = 0;
	}
	
	protected override void Open()
	{	
	}
	protected override void FinishOpen()
	{	
	}
	protected override void Opened()
	{
		this.CheckTouch();
	}
	protected override void StartClose()
	{
		
	}
	
	protected override void Close()
	{
	}
	
	protected override void FinishClose()
	{
		gameObject.SetActive(false);
		return;
		
	}

	/// <summary>
	/// One received reward for PresentGetDialog; type is a PRESENT_TYPE code and count is the
	/// number of units.
	/// </summary>
	public class AcceptedItem
	{
		public int type { get; set; }
		public ItemList item { get; set; }
		public int count { get; set; }
	}

	/// <summary>
	/// Redraws the current page. A non-null result replaces the stored list, while null re-renders
	/// the stored one, as the page buttons do. All buttons are hidden first so that slots past the
	/// end stay hidden.
	/// </summary>
	public void SetPresentInfo(PresentListModel result = null)
	{
		if(result != null)
		{
			this.m_PresentList = result;
		}
		foreach(var button in this.m_ButtonList)
		{
			button.SetActive(false);
		}

		List<PresentDetailModel> infoList = null;

		if(this.m_PresentList.list != null)
		{
			infoList = this.m_PresentList.list;
		}
		else if(this.m_PresentList.acceptList != null)
		{
			infoList = this.m_PresentList.acceptList.nextPresents;
		}

		if((infoList != null) && (infoList.Count > 0))
		{
			var acceptedItems = PlayerController.GetPresentIds();
			// Drops presents whose ids PlayerController already holds.
			infoList = infoList.Where(c => acceptedItems.Contains(c.id) == false).ToList();
			// Last page index: with 4 buttons, 9 presents give floor(8/4)=2, so pages 0 to 2; 0
			// presents left after filtering give floor(-1/4)=-1, which is clamped to 0.
			this.m_MaxPageNum = Mathf.Max(0, Mathf.FloorToInt((float)(infoList.Count - 1) / (float)this.m_ButtonList.Length));
			// Keeps the page valid when the list has shrunk after an accept.
			if(this.m_NowPageNum > this.m_MaxPageNum)
			{
				this.m_NowPageNum = this.m_MaxPageNum;
			}

			for(int i = 0; i < this.m_ButtonList.Length; ++i)
			{
				// Slot i on page p shows entry p*buttons+i; the loop stops at the first slot past
				// the end.
				int index = (m_NowPageNum * this.m_ButtonList.Length) + i;
				//info の数 1で配列添字0から数
				if(index >= infoList.Count)
				{
					break;
				}
				PresentDetailModel presentInfo = infoList[index];
				
				ItemList item = ItemList.NONE;
				int presentNum = -1;
				// nm may hold a numeric ObjectId, whose item then supplies the icon and the name
				// of deco and product entries; isInt guards the lookup.
				bool isInt = int.TryParse(presentInfo.nm,out presentNum);
				
				if(isInt)
				{
					var itemList = GameController.sInstance.m_ItemList;
					
					foreach(var objectName in itemList.Param.Where(c => c.ObjectId == presentNum).Select(c => c.ObjectName))
					{
						item = objectName;
					}
				}

				string showText = string.Empty;

				switch(presentInfo.type)
				{
				// Gold and money override any looked-up item with the fixed ruby or coin icon.
				case "gold":
					item = ItemList.RUBY;
					showText = presentInfo.nm + " x" + presentInfo.count;
					break;
				case "money":
					item = ItemList.COIN;
					showText = presentInfo.count + " " + presentInfo.nm;
					break;
				case "deco":
				case "product":
					// The count suffix appears only when count parses above 1; an unparsable count
					// gives 0 and no suffix.
					int convertCount = -1;
					int.TryParse(presentInfo.count,out convertCount);
					string countText = convertCount > 1 ? " x" + presentInfo.count : string.Empty;
					showText = GameString.GetString(item.ToString()) + countText;
					break;
				default:
					showText = presentInfo.nm;
					break;
				}

				foreach(Transform child in m_ButtonList[i].transform) 
				{
					switch(child.name)
					{
					case "PresentName":
						// Texts longer than 8 characters get the smaller size, and texts longer
						// than 14 are cut to 14.
						if(showText != null && showText.Length > 8 )
						{
							child.GetComponent<TextMesh>().characterSize = 7f;
						}
						else
						{
							child.GetComponent<TextMesh>().characterSize = 9f;
						}

						if(showText.Length > 14)
						{
							showText = showText.Substring(0,14);
						}
						child.GetComponent<TextMeshHelper>().SetText(showText);
						break;
					case "PresentDetail":
						child.GetComponent<TextMeshHelper>().SetText(this.AutoLineFeed(presentInfo.text));
						break;
					case "PresentIcon":
						if(item != ItemList.NONE)
						{
							child.gameObject.SetActive(true);
							// Ruby and coin icons are drawn at 70x70, other items at 90x90.
							if(item == ItemList.RUBY || item == ItemList.COIN)
							{
								child.GetComponent<exSprite>().color = Color.white;
								child.GetComponent<ItemIconSprite>().SetSprite(item, new Vector2(70,70));
							}
							else
							{
								child.GetComponent<exSprite>().color = Color.white;
								child.GetComponent<ItemIconSprite>().SetSprite(item, new Vector2(90,90));
							}
						}
						else
						{
							child.gameObject.SetActive(false);
						}
						break;
					default:
						break;
					}
				}
				// Stores the model on the button so ButtonReleased can read its id.
				m_ButtonList[i].GetComponent<PresentDetail>().m_PresentDetail = presentInfo;
				m_ButtonList[i].SetActive(true);
			}

			// infoList can still be empty after filtering, in which case accept-all is hidden and
			// the empty text is shown.
			m_AcceptAllButton.SetActive(infoList.Count > 0);
			m_EmptyText.gameObject.SetActive(infoList.Count <= 0);
			UIController.SetPresentIconVisibility(infoList.Count > 0);

			this.m_PageText.SetText(GameString.GetString("PAGE") + " " + (m_NowPageNum + 1).ToString());
		}
		else
		{
			m_AcceptAllButton.SetActive(false);
			m_EmptyText.gameObject.SetActive(true);
			UIController.SetPresentIconVisibility(false);
			
			this.m_PageText.SetText(GameString.GetString("PAGE") + " 1");
		}

	}

	/// <summary>
	/// Inserts a line feed after every run of smallFontMaxLength characters: 12 for LanguageIndex
	/// 0, otherwise 24. Each insert position counts the feeds already added, so a 30-character text
	/// with a limit of 12 gets breaks at 12 and 25 and splits into lines of 12, 12 and 6. A text of
	/// exactly 12 characters gets a trailing feed.
	/// </summary>
	private string AutoLineFeed(string text)
	{
		int smallFontMaxLength = 12;
		int feedNum = 1;

		string feed = "\n";
		if(Property.LanguageIndex != 0)
		{
			smallFontMaxLength = smallFontMaxLength * 2;
		}

		while(true)
		{
			int checkTextLength = smallFontMaxLength * feedNum + (feedNum - 1) * feed.Length;
			if(text.Length >= checkTextLength)
			{
				text = text.Insert(checkTextLength,feed);
				feedNum++;
			}
			else
			{
				break;
			}
		}

		return text;
	}

	public override bool IsMoneyEnable ()
	{
		return false;
	}
}
