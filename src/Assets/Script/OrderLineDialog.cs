/*
 * Order-line dialog that lays out the characters visiting a shop and those waiting in line in a
 * horizontal row of 380-unit slots inside a scroll area. StartOpen rebuilds the row from
 * ShopLineManager.sInstance, resets the scroll and turns on the child particle emitters.
 * FinishClose turns the emitters off and, if a shop order dialog is open with a selected cat,
 * gives focus back to it. The m_FunaOrder entry appears only while its event is enabled, and its
 * slots shift the cat entries to the right.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrderLineSettings
{
    public const string NORMAL_LINE_NAME = "LineMenu";
    public const string FUNASSYI_LINE_NAME = "FunassyiMenu";
}

public class OrderLineDialog : DialogBase
{
    /// <summary>
    /// Number of slots visible without scrolling; the scroll limit counts only the entries beyond
    /// it.
    /// </summary>
    private const int ORDER_MENU_IN = 3;

    private const float CHILD_POSITION = 380.0f;

    public GameObject m_OrderLineMenuObj;
    private ParticleEmitter[] m_ParticleEmitters;

    public List<OrderLineMenuCat> m_NormalOrder;
    public OrderLineMenuFunassyi m_FunaOrder;

    /// <summary>
    /// Emitters are collected once here, so children added later are not switched on or off.
    /// </summary>
    void Awake()
    {
        m_ParticleEmitters = transform.GetComponentsInChildren<ParticleEmitter>();
    }

	public void TextureRelease()
	{
		_UnloadTexture();
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog( this.name, null);
				break;

			default:
				break;
		}
	}

	protected override void StartOpen()
	{
		Debug.Log("StartOpen SwitchEmmitter");
        SetOrderLineDialog(ShopLineManager.sInstance);
		this.m_ScrollObj.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
        SwitchEmmitter(true);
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
        
        UpdateReverb();
        OverLimitCheck();
    }

    protected override void StartClose()
    {
    }

    protected override void Close()
    {
    }

	protected override void FinishClose()
    {
		ShopOrderDialog shopOrderDialog = UIController.GetDialog<ShopOrderDialog>("DialogShopOrder");

		// Focus returns to the order dialog only when it is still active and has a selected cat
		// name.
		if(shopOrderDialog.gameObject.activeSelf && shopOrderDialog.m_SelectCatName != string.Empty)
		{
			Singleton<DialogManager>.I.ForefrontPanel = shopOrderDialog;
		}

        SwitchEmmitter(false);
		gameObject.SetActive(false);
	}

	private void SwitchEmmitter(bool visible)
    {
        foreach(ParticleEmitter emitter in m_ParticleEmitters)
        {
            emitter.emit = visible;
        }
    }

    public void SetOrderLineDialog(ShopLineManager lineMng)
    {
        // Inside a friend island the row keeps whatever state it already had.
        if(FriendIslandController.In())
        {
            return;
        }

        bool EnableOrderFunassyi = EventController.IsFunassyiOrderEventEnable();
        int catVisitCount = lineMng.m_VisitCats.Count;
        int catWaitCount = lineMng.m_CatWaitTimeList.Count;
        // These counts are zero when the event is off, so they add no offset below.
        int funassyiVisitCount = (EnableOrderFunassyi) ? lineMng.m_VisitFunas.Count : 0;
        int funassyiWaitCount = (EnableOrderFunassyi) ? lineMng.m_FunaWaitTimeList.Count : 0;

        //--- フナッシーの表示
        if(EnableOrderFunassyi)
        {
            m_FunaOrder.gameObject.SetActive(true);
            m_FunaOrder.transform.localScale = Vector3.one;

            // With exactly one visiting, the entry takes the first slot and shows its menu if
            // waiting at the shop, or a moving state otherwise. Otherwise it sits after all
            // visiting cats and shows the head of its wait list with the skip count.
            if(lineMng.m_VisitFunas.Count == 1)
            {
                m_FunaOrder.transform.localPosition = Vector3.zero;

                OrderShopCharaManager orderFuna = lineMng.m_VisitFunas[0].GetComponent<OrderShopCharaManager>();
                if(orderFuna.m_CharaState == OrderShopCharaManager.State.WAITSHOP)
                {
                    m_FunaOrder.SetOrderLineMenu(orderFuna);
                }
                else
                {
                    m_FunaOrder.SetOrderLineMove();
                }
            }
            else
            {
                m_FunaOrder.transform.localPosition = new Vector3(catVisitCount * CHILD_POSITION, 0.0f, 0.0f);

                //　並んでる最初の子をキー情報から取りだし。
                m_FunaOrder.SetOrderLineWait(0, lineMng.m_FunaWaitTimeList[0].Key, lineMng.m_FunaWaitTimeList[0].Value, FunassyiSettings.I.GetEnableSkipCount());
            }
        }
        else
        {
            m_FunaOrder.gameObject.SetActive(false);
        }

        //--- キャットの表示
        for(int i = 0; i < m_NormalOrder.Count; i++)
        {
            // Pool entries beyond the visiting and waiting cats are hidden.
            if(i < catWaitCount + catVisitCount)
            {
                m_NormalOrder[i].gameObject.SetActive(true);
                m_NormalOrder[i].transform.localScale = Vector3.one;

                //　通常のキャット表示
                if(i < catVisitCount)
                {
                    // With one visiting m_FunaOrder, visiting cat i moves to slot i + 1; for
                    // example i = 2 lands at 1140.
                    m_NormalOrder[i].transform.localPosition = new Vector3((i + funassyiVisitCount) * CHILD_POSITION, 0.0f, 0.0f);

                    OrderShopCharaManager orderCat = lineMng.m_VisitCats[i].GetComponent<OrderShopCharaManager>();
                    if(orderCat.m_CharaState == OrderShopCharaManager.State.WAITSHOP)
                    {
                        m_NormalOrder[i].SetOrderLineMenu(orderCat);
                    }
                    else
                    {
                        m_NormalOrder[i].SetOrderLineMove();
                    }
                }
                //　キャット待ち行列表示位置の調整
                else
                {
                    // Waiting cats also skip the waiting m_FunaOrder slots. waitIndex is the
                    // position in the wait list, counted after the visiting cats.
                    m_NormalOrder[i].transform.localPosition = new Vector3((i + funassyiVisitCount + funassyiWaitCount) * CHILD_POSITION, 0.0f, 0.0f);


                    int waitIndex = i - lineMng.m_VisitCats.Count;
                    if(waitIndex <= lineMng.m_CatWaitTimeList.Count)
                    {
                        m_NormalOrder[i].SetOrderLineWait(waitIndex, lineMng.m_CatWaitTimeList[waitIndex], 300L);
                    }
                }
            }
            else
            {
                m_NormalOrder[i].gameObject.SetActive(false);
            }
        }
        
        // Example: 2 visiting cats, 3 waiting cats and 1 visiting m_FunaOrder give 6 - 3 = 3, so
        // the limit is -1140. Three or fewer entries leave the limit at 0.
        int limit = catVisitCount + catWaitCount + funassyiVisitCount + funassyiWaitCount - ORDER_MENU_IN;
        
        if(0 < limit)
        {
            this.SetLimit(limit * CHILD_POSITION * -1.0f);
        }
        else
        {
            this.SetLimit(0.0f);
        }
    }

    public override bool IsMoneyEnable()
    {
		return false;
	}
}
