/*
 * Shows what an exploration delivered. SetItemInfo tallies the explorer's deliverable items and
 * sends action logs. When the explorer point event is on, it also adds event points and may
 * request the achievement dialog. It then fills one icon slot per item, shows the lottery ruby
 * count in the special slot and starts every child animation. The close button stays disabled from
 * StartOpen until FinishEffects, and pressing it once enabled applies coin or ruby updates for the
 * items still in m_Items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class ExplorerItemDialog : DialogBase
{


	public GameObject m_OpenSandbag;
	public GameObject m_CloseSandbag;
	//ピック3つ用
	public List<ItemIconSprite> m_ItemSprites;
	public Transform m_Crackers;
	public BoxCollider m_CloseButton;
	public List<TextMeshHelper> m_ItemCountFonts;
	public List<exSpriteBorder> m_ItemCountBgs;
	//複数配置の特殊配信用
	public ItemIconSprite m_SpecialPresentSprite;
	public TextMeshHelper m_SpecialPresentCountFont;
	public exSpriteBorder m_SpecialPresentCountBg;
	/// <summary>
	/// This holds the same list object as explorer.m_DeliverableItems, so removals made here also
	/// change the explorer's list.
	/// </summary>
	private List<ItemList> m_Items;
	private int m_ItemCount;
	/// <summary>
	/// This is the number of deliverable items when SetItemInfo starts. It is the slot count and
	/// the Sandbag_Open clip suffix, so the slot lists need at least this many entries.
	/// </summary>
	private int m_KeyCount;
	/// <summary>
	/// Items are tallied per kind, for example COIN, COIN, RUBY gives COIN 2 and RUBY 1.
	/// </summary>
	private Dictionary<ItemList, int> m_PopItem;

	protected override void StartOpen()
	{
		m_CloseButton.enabled = false;
		CloseSandbag();
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		CloseSandbag();
		base.gameObject.SetActive(false);
		if (!TutorialController.IsTutorialEnd("LetsExplorer"))
		{
			Tutorial_LetsExplorer.OnTapSandbag();
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		string name;
		name = ((UnityEngine.Object)iButton).name;
		switch (name)
		{
		case "CloseButton":
			// The press is ignored until FinishEffects enables the collider.
			if (m_CloseButton.enabled)
			{
				foreach (ItemList item in m_Items)
				{
					switch (item)
					{
					case ItemList.COIN:
						PlayerController.AddDummyMoney(m_ItemCount, true);
						break;
					case ItemList.RUBY:
						WebRequest.sInstance.GetUserData(null, null, true);
						break;
					}
				}
				UIController.CloseDialog(base.name, (Action)null);
				HideClackerParticle();
			}
			break;
		}
	}

	public void SetItemInfo(ExplorerManager explorer)
	{
		ResetItem();
		m_Items = explorer.m_DeliverableItems;
		m_KeyCount = m_Items.Count;
		m_PopItem = new Dictionary<ItemList, int>();
		int point;
		int j;
		foreach (ItemList item in m_Items)
		{
			if (m_PopItem.ContainsKey(item))
			{
				m_PopItem[item] = m_PopItem[item] + 1;
			}
			else
			{
				m_PopItem.Add(item, 1);
			}
		}
		if (m_PopItem != null || explorer.m_ExplorerItem != ItemList.NONE)
		{
			WebRequest.sInstance.sendExplorerActionLog(m_PopItem, explorer.m_ExplorerItem, PlayerController.GetItemCount(explorer.m_ExplorerItem), ExplorerController.GetLotteryRubyCount());
			if (EventController.IsExplorerPointEventEnable())
			{
				if (ExplorerPointEventController.I.IsNewEvent(EventController.EXPLORER_POINT_EVENT.key))
				{
					ExplorerPointEventController.I.Initialize(EventController.EXPLORER_POINT_EVENT.key);
				}
				// Points come from the tallied items. They are logged, added to the saved total
				// and shown in the currency counter before the achievement check.
				point = ExplorerPointEventController.I.ChangeToPoint(m_PopItem);
				WebRequest.sInstance.sendExplorerPointEventActionLog(m_PopItem, point);
				ExplorerPointEventController.I.AddPoint(EventController.EXPLORER_POINT_EVENT.key, point);
				EventCurrencyCounterManager.sInstance.SetEventCurrencyText(ExplorerPointEventController.I.m_SaveData.point.ToString());
				if (ExplorerPointEventController.I.IsReachToAchievement(point))
				{
					UIController.sInstance.OpenExplorerPointEventDialogRequest();
					EventObjectsController.I.EnableBoardAction();
					EventObjectsController.I.ShowBalloon();
				}
			}
		}
		for (j = 0; j < m_KeyCount; j++)
		{
			// Each pass shows the first remaining item in slot j and removes it, so slot j gets
			// the j-th item and the list ends empty. The break stops the loop after that removal,
			// which is required because modifying a list while enumerating it throws.
			foreach (ItemList item2 in m_Items)
			{
				Debug.LogError(item2);
				// With m_ItemCount set to 1 here, every slot's count badge is hidden.
				m_ItemCount = 1;
				if (m_ItemCount <= 1)
				{
					m_ItemCountBgs[j].gameObject.SetActive(false);
				}
				else
				{
					m_ItemCountBgs[j].gameObject.SetActive(true);
					m_ItemCountFonts[j].SetText(m_ItemCount.ToString());
					m_ItemCountBgs[j].width = 120 + (m_ItemCount.ToString().Length - 2) * 20;
				}
				m_ItemSprites[j].GetComponent<exSprite>().color = Color.white;
				Vector2? size = new Vector2(200f, 200f);
				m_ItemSprites[j].SetSprite(item2, size);
				m_Items.Remove(item2);
				break;
			}
		}
		Debug.LogError("LotteryRubyResult:" + ExplorerController.GetLotteryRubyResult() + " RubyCount: " + ExplorerController.GetLotteryRubyCount());
		m_ItemCount = ExplorerController.GetLotteryRubyCount();
		m_SpecialPresentCountFont.SetText(m_ItemCount.ToString());
		// Badge width grows by 20 per digit beyond two. A count of 5 gives 100, and a count of 150
		// gives 140.
		m_SpecialPresentCountBg.width = 120 + (m_ItemCount.ToString().Length - 2) * 20;
		m_SpecialPresentSprite.GetComponent<exSprite>().color = Color.white;
		Vector2? specialSize = new Vector2(220f, 220f);
		m_SpecialPresentSprite.SetSprite(ItemList.RUBY, specialSize);
		StartAnimation(base.transform);
	}

	public void ResetItem()
	{
		foreach (ItemIconSprite item in m_ItemSprites)
		{
			// Zero scale hides every icon until something restores its scale.
			item.transform.localScale = new Vector3(0f, 0f, 1f);
		}
		m_SpecialPresentSprite.transform.localScale = new Vector3(0f, 0f, 1f);
	}

	public void FinishEffects()
	{
		m_CloseButton.enabled = true;
	}

	private void ShowClackerParticle()
	{
		UIController.sInstance.ShowClackerParticle(null);
	}

	private void HideClackerParticle()
	{
		UIController.sInstance.HideClackerParticle();
	}

	private void OpenSandbag()
	{
		m_OpenSandbag.SetActive(true);
		m_CloseSandbag.SetActive(false);
	}

	private void CloseSandbag()
	{
		m_CloseSandbag.SetActive(true);
		m_OpenSandbag.SetActive(false);
	}

	public void StartAnimation(Transform obj)
	{
		// This walks all descendants depth-first and starts each animation not already playing.
		// Sandbag_Open plays the clip name plus "_" plus m_KeyCount, so clip X with 3 items plays
		// X_3.
		foreach (Transform item in obj)
		{
			if (item.animation != null)
			{
				AnimationClip clip = item.animation.clip;
				if (!item.animation.isPlaying)
				{
					switch (((UnityEngine.Object)item).name)
					{
					case "Sandbag_Open":
						item.animation.Play(((UnityEngine.Object)clip).name + "_" + m_KeyCount);
						break;
					case "SpecialPresentParent":
						// The special present animates only when the ruby lottery won. The result
						// is then cleared so the animation plays only once.
						if (ExplorerController.GetLotteryRubyResult())
						{
							item.animation.Play(((UnityEngine.Object)clip).name);
							ExplorerController.SetLetteryRubyResult(false);
						}
						break;
					default:
						item.animation.Play(((UnityEngine.Object)clip).name);
						break;
					}
				}
			}
			StartAnimation(item);
		}
	}

	private void PlayDrumroll()
	{
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLLSHORT, -1);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
