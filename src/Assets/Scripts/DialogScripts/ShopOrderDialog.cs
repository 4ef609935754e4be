/*
 * Shows a visitor's order memo in the order shop and drives its animations until the order is
 * cleared or the dialog is closed. SetOrder fills up to four order rows and the matching shop
 * slots from the order list, lays out the memo for the number of filled rows, shows the
 * special-present icons and the money and experience rewards, then plays the "start" animations.
 * While the dialog is open, Opened runs each frame: it advances the start delay and the clear
 * countdown, restarts idle animations, and dims the order list button while the bag holds
 * anything. SetClearAnimation arms the clear countdown; Opened, the CloseButton and
 * TouchShopOrderButton then finish the order through ShopOrderManager. FinishClose destroys the
 * spawned objects and resets the shared fields, so the next SetOrder starts from a clean dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamicAtlas;
using UnityEngine;

public class ShopOrderDialog : DialogBase
{
    /// <summary>
    /// UIAnimation builds clip names as "&lt;objectName&gt;_&lt;type&gt;Animation", so these names
    /// become part of clip names through ToString, e.g. tap on "Cat" plays "Cat_tapAnimation"; only
    /// tap and usual go through the enum here, while "start" and "clear" are passed as string
    /// literals.
    /// </summary>
    public enum AnimationType
    {
        start,
        clear,
        tap,
        usual,
    }

    /// <summary>
    /// Components are written as 0–255 values divided by 255 to fit Unity's 0–1 float range, e.g.
    /// 68/255 ≈ 0.27.
    /// </summary>
    private readonly Color COIN_CAMPAIGN_COLOR = new Color(255f / 255f, 68f / 255f, 114f / 255f, 255f / 255f);
    private readonly Color DEFAULT_SHOP_LABEL_COLOR_BLUE = new Color(77f / 255f, 196f / 255f, 255f / 255f, 255f / 255f);
    private readonly Color DEFAULT_SHOP_LABEL_COLOR_RED = new Color(255f / 255f, 98f / 255f, 146f / 255f, 255f / 255f);
    /// <summary>
    /// The three-argument constructor leaves alpha at 1, the same as the 255/255 alpha of the other
    /// colors.
    /// </summary>
    private readonly Color EVENT_SHOP_LABEL_COLOR = new Color(77f / 255f, 196f / 255f, 255f / 255f);

    /// <summary>
    /// Assigned in StartOpen so other components can reach the open dialog; nothing here sets it
    /// back to null on close.
    /// </summary>
    public static ShopOrderDialog sInstance;
    public exSprite[] m_CatBodySprite;
    public exSprite m_CatEye;
    public exSprite m_OrderItemSprite;
    public Transform[] m_OrderSpriteBase;
    public TextMeshHelper[] m_OrderCountFont;
    public Transform[] m_OrderAddCounter;
    public Transform m_VisitorCat;
    public Transform m_ClerkCat;
    public Transform m_VisitorFunassyi;
    public exSpriteBorder m_OrderMemoBorder;
    public Transform m_UnderLine;
    public TextMeshHelper m_MoneyCount;
    public TextMeshHelper m_ExpCount;
    public GameObject[] m_ItemCheckMark;

    public TextMeshHelper m_ClearMoneyAnimationFont;
    public TextMeshHelper m_ClearMoneyCampaignAnimationFont;
    /// <summary>
    /// Number of seconds Opened waits after a clear before it finishes the order and closes;
    /// ClearAnimation and ClearCampaignAnimation overwrite it on every clear.
    /// </summary>
    private float m_ClearDelayTime = 4.0F;
    /// <summary>
    /// Set by SetCatLooks from the CUTEEYE option and read by SetVisitorCatFace, so the normal and
    /// happy faces both use the matching eye variant.
    /// </summary>
    private bool m_CuteEyeFlag;

    public string m_SelectCatName;

    public TextMeshHelper m_MemoTitle;
    public exSprite[] m_ShopItemSprite;
    public exSprite[] m_SoldOutItemSprite;
    public OrderUserItem[] m_ShopItemCount;

    /// <summary>
    /// Four slots, one per Order_0..Order_3 column of an order list entry; SetOrder zeroes them for
    /// each new order.
    /// </summary>
    private readonly int[] m_ItemCount = new int[4];
    private List<OrderShopModel.SpecialPresent> m_SpecialItemList = new List<OrderShopModel.SpecialPresent>();
    /// <summary>
    /// Required count per order row, written by SetOrderItemSprite; when it is zero, AddItemCount
    /// hides both the counter and the check mark for that row.
    /// </summary>
    private readonly int[] m_NeedItemCount = new int[4];
    public List<GameObject> m_SpecialItems = new List<GameObject>();
    /// <summary>
    /// Sprites whose dynamic-atlas load is still pending; FixedUpdate polls them and shows each one
    /// once it has loaded. SetOrder and StartClose empty it.
    /// </summary>
    private readonly List<exSprite> m_LoadSprite = new List<exSprite>();

    public List<GameObject> m_UseItemObjList;

    public Transform m_KagoCollider;
    public Animation m_KagoAnimation;

    /// <summary>
    /// True for 1.5 seconds after SetOrder; Opened counts it down.
    /// </summary>
    public bool m_StartDelayFlag;
    /// <summary>
    /// Armed by SetClearAnimation; while it is set, AddItemCount ignores updates and Opened counts
    /// toward m_ClearDelayTime instead of playing idle animations.
    /// </summary>
    public bool m_ClearDelayFlag;
    public bool m_ByeByeDelayFlag;

    /// <summary>
    /// Shared by the start delay and the clear countdown; the start delay zeroes it when it ends,
    /// and after a clear it goes back to zero in FinishClose.
    /// </summary>
    private float m_DelayTimer;
    /// <summary>
    /// OrderListIconCheck counts the children of this transform; any child disables the order list
    /// button.
    /// </summary>
    public Transform m_BagPrefab;

    public GameObject m_SpecialItemInfo;
    public GameObject m_BonusMoney;
    public GameObject m_BonusExperience;

    public GameObject m_GetSpecialItemObj;
    public GameObject[] m_GetSpecialItemCounts;
    public GameObject[] m_SpecialItemIcon;

    public Transform m_OrderListButton;

    /// <summary>
    /// Character passed to the last SetOrder; the tap voice, the Funassyi check,
    /// ClearCampaignAnimation and the tutorial hook all read it, so SetOrder must run before them.
    /// </summary>
    private OrderShopCharaManager m_LastSetOrderCat;
    public int m_LastSetOrderId;

    /// <summary>
    /// Elapsed-time accumulators for the money and experience bonus fades.
    /// </summary>
    private float m_MoneyTimer;
    private float m_ExpTimer;

    private const float m_GetAxRate = 0.025f;
    private const float m_GetPickaxeRate = 0.025f;
    /// <summary>
    /// Updates one order row after its delivered count changes. Example: with a need of 3, a count
    /// of 2 shows the counter with "2", while a count of 3 or 5 shows the check mark instead.
    /// orderNum must be 0–3 to index the per-row arrays.
    /// </summary>
    public void AddItemCount(int orderNum, int count)
    {
        if (m_ClearDelayFlag)
        {
            return;
        }

        // A need of zero means the row is empty, so neither marker is shown whatever the count is.
        if (m_NeedItemCount[orderNum] != 0)
        {
            if (m_NeedItemCount[orderNum] > count)
            {
                m_ItemCheckMark[orderNum].gameObject.SetActive(false);
                m_OrderAddCounter[orderNum].gameObject.SetActive(true);
                m_OrderAddCounter[orderNum].FindChild("Count")
                    .GetComponent<TextMeshHelper>().SetText(count.ToString());
            }
            else
            {
                m_ItemCheckMark[orderNum].gameObject.SetActive(true);
                m_OrderAddCounter[orderNum].gameObject.SetActive(false);
            }
        }
        else
        {
            m_ItemCheckMark[orderNum].gameObject.SetActive(false);
            m_OrderAddCounter[orderNum].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Registers the singleton, takes over the UI order list button, clears any leftover basket
    /// children and resets the money animation before the dialog opens.
    /// </summary>
    protected override void StartOpen()
    {
        sInstance = this;
        m_OrderListButton = UIController.sInstance.m_OrderLineButton.transform;
        // Keeps the button's x and y and sets its z 5 units below the dialog's own z.
        m_OrderListButton.localPosition = new Vector3(m_OrderListButton.localPosition.x,
            m_OrderListButton.localPosition.y, transform.localPosition.z - 5.0f);
        m_MemoTitle.SetTextByKeyString("NORMAL_MEMO_TITLE");
        // Enumerating a Transform visits its direct children; Destroy takes effect at the end of
        // the frame, so the loop is not disturbed.
        foreach (var child in m_KagoCollider)
        {
            Destroy(((Transform)child).gameObject);
        }
        if (OrderAddMoney.sInstance != null)
        {
            OrderAddMoney.sInstance.ResetAnimation();
        }
    }

    protected override void Open()
    {
    }

    /// <summary>
    /// Notifies the tutorial with the current character and clears the money-added flag, so Opened
    /// resumes idle animations. The camera is switched off here and restored in StartClose.
    /// </summary>
    protected override void FinishOpen()
    {
        TutorialController.OnOrderShopFinishOpen(m_LastSetOrderCat);
        OrderAddMoney.sInstance.m_AlreadyAddMoneyFlag = false;
        GameController.CameraFarOff();
    }

    /// <summary>
    /// Runs each frame while the dialog is open: first touch handling, then the two countdowns,
    /// then the state of the order list button.
    /// </summary>
    protected override void Opened()
    {
        CheckTouch();

        if (m_StartDelayFlag)
        {
            m_DelayTimer += Time.deltaTime;
            // Example: with a frame time of about 0.016 s, this takes about 94 frames; the timer
            // is then zeroed so the clear countdown starts from 0.
            if (m_DelayTimer >= 1.5f)
            {
                m_DelayTimer = 0.0F;
                m_StartDelayFlag = false;
            }
        }

        if (m_ClearDelayFlag)
        {
            m_DelayTimer += Time.deltaTime;
            // When the countdown runs out, the order field is finished and the dialog is closed;
            // FinishClose then resets the timer and the flag.
            if (m_DelayTimer >= m_ClearDelayTime)
            {
                m_SelectCatName = string.Empty;
                ShopOrderManager.sInstance.ClearOrderFieldAction();
                UIController.CloseDialog(name);
            }
        }
        else if (!OrderAddMoney.sInstance.m_AlreadyAddMoneyFlag)
        {
            UsualAnimationCheck();
        }

        OrderListIconCheck();
    }

    /// <summary>
    /// Restores the far camera and drops pending sprite loads, so FixedUpdate stops showing
    /// renderers during the close.
    /// </summary>
    protected override void StartClose()
    {
        GameController.CameraFarOn();
        m_LoadSprite.Clear();
    }

    protected override void Close()
    {
    }

    /// <summary>
    /// Tears down everything the order created and resets the fields, so the next SetOrder starts
    /// clean. StopClearAnimation runs first and rewinds the clear clips to time 0 before the
    /// objects are hidden.
    /// </summary>
    protected override void FinishClose()
    {
        StopClearAnimation();
        foreach (var o in m_UseItemObjList)
        {
            Destroy(o);
        }
        foreach (var child in m_KagoCollider)
        {
            Destroy(((Transform)child).gameObject);
        }
        foreach (exSprite sprite in m_ShopItemSprite)
        {
            sprite.GetComponent<OrderUserItem>().ResetItemParam();
        }
        ShopOrderManager.sInstance.ResetItemCount();
        m_UseItemObjList.Clear();
        m_DelayTimer = 0.0F;
        m_StartDelayFlag = false;
        m_ClearDelayFlag = false;
        m_SelectCatName = string.Empty;
        OrderAddMoney.sInstance.ResetMoneyCounterPos();
        m_OrderListButton.position = m_OrderListButton.GetComponent<ScreenPlacement>().m_DefaultPosition;
        // A special item still holding money that it has not yet paid is credited as dummy money
        // before it is destroyed; m_AddDummyMoneyFlag keeps the same item from being credited
        // twice.
        foreach (var item in m_SpecialItems)
        {
            if (item != null)
            {
                if (item.GetComponent<UISpecialItemManager>().m_MoneyCount > 0)
                {
                    if (!item.GetComponent<UISpecialItemManager>().m_AddDummyMoneyFlag)
                    {
                        item.GetComponent<UISpecialItemManager>().m_AddDummyMoneyFlag = true;
                        PlayerController.AddDummyMoney(item.GetComponent<UISpecialItemManager>().m_MoneyCount);
                    }
                }
            }
            Destroy(item);
        }
        // Returns the order list button to full opacity with its collider enabled, the same state
        // as the empty-bag branch of OrderListIconCheck.
        m_OrderListButton.GetComponent<exSprite>().color = Color.white;
        m_OrderListButton.FindChild("Icon").GetComponent<exSprite>().color = Color.white;
        m_OrderListButton.GetComponent<BoxCollider>().enabled = true;
        SetVisitorCatFace("Normal");
        gameObject.SetActive(false);
        foreach (var child in m_BagPrefab)
        {
            Destroy(((Transform)child).gameObject);
        }
        if (OrderAddMoney.sInstance != null)
        {
            OrderAddMoney.sInstance.ResetAnimation();
        }
        TutorialController.OnCloseShopOrderDialog();
    }

    private void ResetDialog()
    {
    }

    /// <summary>
    /// Pressing the special-item collider shows the information popup and ButtonReleased hides it
    /// again, so the popup stays visible only while the collider is held.
    /// </summary>
    public void ButtonPressed(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "SpecialItemCollider":
                m_SpecialItemInfo.SetActive(true);
                m_SpecialItemInfo.animation.Play("PopSpecialPresentInformation");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Buttons are told apart by their GameObject name, so renaming an object in the scene silently
    /// disconnects its case here.
    /// </summary>
    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "SpecialItemCollider":
                m_SpecialItemInfo.SetActive(false);
                break;
            case "CloseButton":
                // Closing is ignored while the order tutorial is playing.
                if (!TutorialController.PlayingOrderTutorial())
                {
                    // If a clear is pending, the money counter and the order field are finished
                    // right away, so closing early still goes through the same completion steps
                    // that Opened would have run.
                    if (m_ClearDelayFlag)
                    {
                        OrderAddMoney.sInstance.AddMoneyCounter();
                        ShopOrderManager.sInstance.ClearOrderFieldAction();
                        m_ClearDelayFlag = false;
                    }
                    m_SelectCatName = string.Empty;
                    UIController.CloseDialog(name);
                    m_SpecialItemInfo.SetActive(false);
                }
                break;
            case "Casher":
                iButton.animation.Play("Casher_tapAnimation");
                SoundManager.GetInstance().Play(SoundManager.SE.Casher);
                break;
            case "KagoCollider":
                m_KagoAnimation.Play("Kago_tapAnimation");
                SoundManager.GetInstance().Play(SoundManager.SE.BasketTap);
                break;
            case "ClerkCat":
                // Passing true plays the button's own "<name>_tapAnimation" clip as well as the
                // matching clips on its descendants.
                UIAnimation(AnimationType.tap.ToString(), iButton.transform, true);
                SoundManager.GetInstance().Play(SoundManager.SE.CatVoice4);
                break;
            case "Cat":
                UIAnimation(AnimationType.tap.ToString(), iButton.transform, true);
                // Reads the voice from the character set by SetOrder, so this case needs an order
                // to have been set.
                SoundManager.GetInstance().Play(m_LastSetOrderCat.VoidId);
                break;
            case "Funassyi":
                UIAnimation(AnimationType.tap.ToString(), iButton.transform, true);
                SoundManager.GetInstance().Play(FunassyiSettings.I.GetSEOpenOrderDialog());
                break;
            case "HurtButton":
                UIController.OpenDialog("DialogShopLevel", null);
                break;
            default:
                break;
        }
    }

    public OrderShopCharaManager GetOrderCat()
    {
        return m_LastSetOrderCat;
    }

    /// <summary>
    /// True when the current order character has an OrderShopFunassyiManager component; this needs
    /// SetOrder to have run first.
    /// </summary>
    public bool IsOrderCharaFunassyi()
    {
        return m_LastSetOrderCat.GetComponent<OrderShopFunassyiManager>() != null;
    }

    /// <summary>
    /// Polls pending sprite loads; a finished sprite is reported to DynamicSpriteManager, made
    /// visible and removed from the list.
    /// </summary>
    private void FixedUpdate()
    {
        for (int i = 0; i < m_LoadSprite.Count; ++i)
        {
            if (m_LoadSprite[i].IsLoadComplete())
            {
                DynamicSpriteManager.NotifyBlitComplete(m_LoadSprite[i]);
                m_LoadSprite[i].renderer.enabled = true;
                m_LoadSprite.Remove(m_LoadSprite[i]);
                // Removal shifts the next element into index i, so i is stepped back to check it.
                // Example: with [A, B], if A has loaded, i becomes -1, the loop increments it to
                // 0, and B is checked at index 0.
                --i;
            }
        }
    }

    /// <summary>
    /// Fills the dialog for one visitor: it resets the previous order's shop state, applies the
    /// visitor's looks, fills the four order rows, lays out the memo, shows the rewards and
    /// special-present icons, and then starts the start animation and the start delay.
    /// </summary>
    public void SetOrder(OrderShopCharaManager cat)
    {
        m_LastSetOrderCat = cat;
        m_LastSetOrderId = cat.m_OrderId;
        Tutorial_ExtendsOrder.SetOrder(cat);

        m_SelectCatName = cat.transform.name;
        OrderAddMoney.sInstance.ResetMoneyCounterPos();
        foreach (exSprite sprite in m_ShopItemSprite)
        {
            sprite.GetComponent<OrderUserItem>().ResetItemParam();
        }
        ShopOrderManager.sInstance.ResetItemCount();
        m_UseItemObjList.Clear();

        // The body tint is applied even when the Funassyi visitor is shown, because the cat
        // objects are only hidden in that case.
        foreach (exSprite bSprite in m_CatBodySprite)
        {
            bSprite.color = cat.m_CatLooks.m_Color;
        }
        if (cat.gameObject.GetComponent<OrderShopFunassyiManager>() == null)
        {
            SetCatLooks(cat);
        }
        else
        {
            SetFunassyiLooks(cat);
        }

        // Stores a reference to the character's list, so later changes to that list show up here
        // too.
        m_SpecialItemList = cat.m_SpecialItemList;

        OrderList orderList = GameController.sInstance.m_OrderList;
        int orderId = cat.m_OrderId;
        int num = 0;

        // Each row adds 1 when it has an item, so num counts the filled rows. The rows are not
        // compacted, so the layout below only lines up when the filled rows are the leading ones.
        num += SetOrderItemSprite(0, orderList.Param[orderId].Order_0, orderList.Param[orderId].OrderCount_0) ? 1 : 0;
        num += SetOrderItemSprite(1, orderList.Param[orderId].Order_1, orderList.Param[orderId].OrderCount_1) ? 1 : 0;
        num += SetOrderItemSprite(2, orderList.Param[orderId].Order_2, orderList.Param[orderId].OrderCount_2) ? 1 : 0;
        num += SetOrderItemSprite(3, orderList.Param[orderId].Order_3, orderList.Param[orderId].OrderCount_3) ? 1 : 0;

        int presentCount = 0;
        // An ItemId of -1 marks an empty special-present slot.
        foreach (var specialItem in cat.m_SpecialItemList.Where(specialItem => specialItem.ItemId != -1))
        {
            presentCount++;
        }

        // Positions the filled row bases, the underline and the memo height for 1–4 rows. Example:
        // with 3 rows, the bases sit at y -130, -210 and -290, the underline at -375, and the memo
        // is 350 tall, or 390 with two or more presents. For a num of 0 no case matches and the
        // previous layout stays.
        switch (num)
        {
            case 1:
                m_OrderSpriteBase[0].localPosition = new Vector3(-100, -180, -2);
                m_UnderLine.localPosition = new Vector3(0, -300, -0.1f);
                m_OrderMemoBorder.height = presentCount >= 2 ? 340 : 300;
                break;
            case 2:
                m_OrderSpriteBase[0].localPosition = new Vector3(-100, -130, -2);
                m_OrderSpriteBase[1].localPosition = new Vector3(-100, -230, -2);
                m_UnderLine.localPosition = new Vector3(0, -300, -0.1f);
                m_OrderMemoBorder.height = presentCount >= 2 ? 340 : 300;
                break;
            case 3:
                m_OrderSpriteBase[0].localPosition = new Vector3(-100, -130, -2);
                m_OrderSpriteBase[1].localPosition = new Vector3(-100, -210, -2);
                m_OrderSpriteBase[2].localPosition = new Vector3(-100, -290, -2);
                m_UnderLine.localPosition = new Vector3(0, -375, -0.1f);
                m_OrderMemoBorder.height = presentCount >= 2 ? 390 : 350;
                break;
            case 4:
                m_OrderSpriteBase[0].localPosition = new Vector3(-100, -110, -2);
                m_OrderSpriteBase[1].localPosition = new Vector3(-100, -180, -2);
                m_OrderSpriteBase[2].localPosition = new Vector3(-100, -250, -2);
                m_OrderSpriteBase[3].localPosition = new Vector3(-100, -320, -2);
                m_UnderLine.localPosition = new Vector3(0, -375, -0.1f);
                m_OrderMemoBorder.height = presentCount >= 2 ? 390 : 350;
                break;
        }

        for (int i = 0; i < m_ItemCount.Length; ++i)
        {
            m_ItemCount[i] = 0;
        }

        // Money comes from ShopOrderManager, while experience is read directly from the order list
        // entry.
        int memoBaseMoney = ShopOrderManager.sInstance.GetOrderMoney();
        int memoBaseExp = orderList.Param[orderId].ExperiencePoint;
        SetMemoIncentiveCount(memoBaseMoney, memoBaseExp, cat);
        m_LoadSprite.Clear();

        for (int i = 0; i < m_SpecialItemIcon.Length; ++i)
        {
            // A slot shows an icon only when special items are not flagged as certainly obtained,
            // the slot index exists in the list, and its ItemId is not -1; every other slot is
            // hidden.
            if (!OrderShopCharaManager.m_certainlyGetSpecialItem && cat.m_SpecialItemList.Count > i && cat.m_SpecialItemList[i].ItemId != -1)
            {
                OrderShopModel.SpecialPresent preItem = cat.m_SpecialItemList[i];
                // ObjectName turns the item id into an ItemList value; the value is cast back to
                // int below to read that item's parameters.
                ItemList presentItem = GameController.sInstance.m_ItemList.Param[preItem.ItemId].ObjectName;
                m_SpecialItemIcon[i].gameObject.SetActive(true);
                Transform itemIcon = m_SpecialItemIcon[i].transform.FindChild("Item");
                Transform coinIcon = m_SpecialItemIcon[i].transform.FindChild("Item_Coin");
                coinIcon.gameObject.SetActive(false);
                ItemIconSprite itemSprite = itemIcon.GetComponent<ItemIconSprite>();
                exSprite exSprite = itemIcon.GetComponent<exSprite>();
                // HideIcon shows a red present box in place of the real item.
                if (!preItem.HideIcon)
                {
                    itemSprite.SetSprite(presentItem);
                    exSprite.CancelLoad();
                    if (exSprite != null)
                    {
                        SpriteUtility.SetItemSprite(exSprite, presentItem);
                    }
                }
                else
                {
                    itemSprite.SetImage("PresentBoxRed");
                    exSprite.CancelLoad();
                    if (exSprite != null)
                    {
                        SpriteUtility.SetSpriteFromName(exSprite, "PresentBoxRed");
                    }
                }
                // The sprite starts its dynamic load and its renderer stays hidden until
                // FixedUpdate sees the load complete. Contains keeps the same sprite from being
                // queued twice.
                if (exSprite != null)
                {
                    exSprite.LoadDynamicSprite();
                    if (exSprite.atlas != null && !exSprite.atlas.dynamic && exSprite.meshFilter.mesh == null)
                    {
                        exSprite.meshFilter.mesh = new Mesh();
                    }
                    exSprite.renderer.enabled = false;
                    if (!m_LoadSprite.Contains(exSprite))
                    {
                        m_LoadSprite.Add(exSprite);
                    }
                }
                ItemListParam.InnerClass item = GameController.sInstance.m_ItemList.Param[(int)presentItem];
                int eventId = item.EventId;
                var nowTime = DateTimeOffset.Now;
                var endTime = DateTimeOffset.Parse(EventController.SNOOPY_COIN_CAMPAIGN_END_DATE);
                Debug.LogError("Event ID: " + eventId);
                // Event items get the event label color, a 57×57 icon and a visible count, but the
                // icon is hidden again unless the coin campaign or the pear event is active.
                if (eventId > 0)
                {
                    Debug.LogError("Event Special Item: " + presentItem);
                    m_SpecialItemIcon[i].GetComponent<exSprite>().color = EVENT_SHOP_LABEL_COLOR;
                    itemSprite.SetScale(new Vector2(57, 57));
                    m_GetSpecialItemCounts[i].SetActive(true);
                    m_GetSpecialItemCounts[i].transform.FindChild("Count").GetComponent<TextMeshHelper>().SetText(preItem.ItemCount.ToString());
                    if (!EventController.IS_SNOOPY_COIN_CAMPAIGN &&
                        !EventController.IsFunassyiPearEventEnable())
                    {
                        m_SpecialItemIcon[i].SetActive(false);
                    }
                }
                else if (FlowerBedSettingsUtil.I.FlowerSeedList.Contains(presentItem))
                {
                    m_GetSpecialItemCounts[i].SetActive(true);
                    m_GetSpecialItemCounts[i].transform.FindChild("Count").GetComponent<TextMeshHelper>().SetText(preItem.ItemCount.ToString());
                }
                else
                {
                    // Other items show no count; slot 0 is labelled blue and the other slots red.
                    m_GetSpecialItemCounts[i].SetActive(false);
                    m_SpecialItemIcon[i].GetComponent<exSprite>().color = i == 0 ? DEFAULT_SHOP_LABEL_COLOR_BLUE : DEFAULT_SHOP_LABEL_COLOR_RED;
                }
                itemIcon.gameObject.SetActive(true);

                // Fills the information popup on each pass. Hurt shows the next shop level (the
                // current level + 1). Item_0 is set on slot 0 only, at x 60 when the list has
                // exactly one entry (entries with ItemId -1 included) and at x -30 otherwise.
                // Example: with two items, pass 0 places Item_0 at -30 and hides Item_1, and pass
                // 1 shows Item_1 at 140.
                foreach (Transform child in m_SpecialItemInfo.transform)
                {
                    switch (child.name)
                    {
                        case "Hurt":
                            TextMeshHelper levelText = child.FindChild("Count").GetComponent<TextMeshHelper>();
                            int nextLevel = ShopLevelController.GetShopLevel() + 1;
                            levelText.SetText(nextLevel.ToString());
                            break;
                        case "Item_0":
                            if (i != 0) break;
                            child.localPosition = m_SpecialItemList.Count == 1 ? new Vector3(60, 0, -1) : new Vector3(-30, 0, -1);
                            child.gameObject.SetActive(true);
                            Debug.LogError("Item_0:" + presentItem);
                            child.FindChild("ItemIcon").GetComponent<ItemIconSprite>().SetSprite(presentItem);
                            child.FindChild("ItemCount").GetComponent<TextMeshHelper>().SetText(preItem.ItemCount.ToString());

                            break;
                        case "Item_1":
                            if (i == 1)
                            {
                                child.localPosition = new Vector3(140, 0, -1);
                                child.gameObject.SetActive(true);
                                child.FindChild("ItemIcon").GetComponent<ItemIconSprite>().SetSprite(presentItem);
                                child.FindChild("ItemCount").GetComponent<TextMeshHelper>().SetText(preItem.ItemCount.ToString());
                            }
                            else
                            {
                                child.gameObject.SetActive(false);
                            }
                            break;
                        case "Title":
                            child.GetComponent<TextMeshHelper>().SetTextByKeyString("SPECIAL_PRESENT_BONUS");
                            break;
                    }
                }
            }
            else
            {
                m_SpecialItemIcon[i].gameObject.SetActive(false);
            }
        }
        // Plays each active object's "<name>_startAnimation" under the dialog; the dialog's own
        // clip is not played because parentanimation is false.
        UIAnimation("start", transform);
        m_StartDelayFlag = true;
    }

    /// <summary>
    /// Writes the base money and experience onto the memo and the money clear-animation texts. The
    /// money is drawn in the campaign color for a coin increase campaign, for an order in the
    /// reward bonus event, or for a Funassyi visitor, and in black otherwise. Both the Color
    /// property and SetColor are set.
    /// </summary>
    private void SetMemoIncentiveCount(int baseMoney, int baseExp, OrderShopCharaManager cat)
    {
        m_MoneyCount.SetText(baseMoney.ToString());
        m_ExpCount.SetText(baseExp.ToString());
        if (EventController.IS_COIN_INCREASE_CAMPAIGN)
        {
            m_MoneyCount.Color = COIN_CAMPAIGN_COLOR;
            m_MoneyCount.SetColor(COIN_CAMPAIGN_COLOR);
        }
        else if (EventController.IS_ORDER_REWARD_BONUS_EVENT &&
                 EventController.IsOrderRewardBonusEvent(cat.m_OrderId))
        {
            m_MoneyCount.Color = COIN_CAMPAIGN_COLOR;
            m_MoneyCount.SetColor(COIN_CAMPAIGN_COLOR);
        }
        else if (IsOrderCharaFunassyi())
        {
            m_MoneyCount.Color = COIN_CAMPAIGN_COLOR;
            m_MoneyCount.SetColor(COIN_CAMPAIGN_COLOR);
        }
        else
        {
            m_MoneyCount.Color = Color.black;
            m_MoneyCount.SetColor(Color.black);
        }

        m_ClearMoneyAnimationFont.GetComponent<TextMesh>().characterSize = (baseMoney > 99999 ? 16 : baseMoney > 9999 ? 16 : baseMoney > 999 ? 16 : 16);
        m_ClearMoneyAnimationFont.SetText(baseMoney.ToString());

        m_ClearMoneyCampaignAnimationFont.GetComponent<TextMesh>().characterSize = (baseMoney > 99999 ? 16 : baseMoney > 9999 ? 16 : baseMoney > 999 ? 16 : 16);
        m_ClearMoneyCampaignAnimationFont.SetText(baseMoney.ToString());
    }

    /// <summary>
    /// Makes every child of the money bonus group opaque and active before the fade starts.
    /// </summary>
    private void MoneyBonusOnStart()
    {
        foreach (Transform child in m_BonusMoney.transform)
        {
            TextMeshHelper textHelper = child.GetComponent<TextMeshHelper>();
            if (textHelper != null)
            {
                textHelper.SetAlpha(1.0f);
            }

            exSprite exSprite = child.GetComponent<exSprite>();
            if (exSprite != null)
            {
                exSprite.color = Color.white;
            }
            child.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The fade starts after 0.7 seconds, with alpha = (1 − t) / 0.3. Example: t = 0.7 gives 1, t =
    /// 0.85 gives 0.5 and t = 1.0 gives 0.
    /// </summary>
    private void MoneyBonusOnUpdate()
    {
        m_MoneyTimer += Time.deltaTime;
        float alpha = (1.0f - m_MoneyTimer) / 0.3f;

        if (m_MoneyTimer > 0.7f)
        {
            foreach (Transform child in m_BonusMoney.transform)
            {
                TextMeshHelper textHelper = child.GetComponent<TextMeshHelper>();
                if (textHelper != null)
                {
                    textHelper.SetAlpha(alpha);
                }

                exSprite exSprite = child.GetComponent<exSprite>();
                if (exSprite != null)
                {
                    exSprite.color = new Color(1, 1, 1, alpha);
                }
            }
        }
    }

    /// <summary>
    /// Updates the money text through UIController.SetCountText with 10 and the first two list
    /// entries, so the list needs at least two values; the bonus children are then hidden.
    /// </summary>
    private void MoneyBonusOnCompleate(List<float> moneyList)
    {
        UIController.SetCountText(m_MoneyCount, 10, moneyList[0], moneyList[1]);
        foreach (Transform child in m_BonusMoney.transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same as MoneyBonusOnStart, applied to the experience bonus group.
    /// </summary>
    private void ExpBonusOnStart()
    {
        foreach (Transform child in m_BonusExperience.transform)
        {
            TextMeshHelper textHelper = child.GetComponent<TextMeshHelper>();
            if (textHelper != null)
            {
                textHelper.SetAlpha(1.0f);
            }

            exSprite exSprite = child.GetComponent<exSprite>();
            if (exSprite != null)
            {
                exSprite.color = Color.white;
            }

            child.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Same timing as the money fade, applied to the experience group: fully opaque until 0.7
    /// seconds, then falling to alpha 0 at 1 second.
    /// </summary>
    private void ExpBonusOnUpdate()
    {
        m_ExpTimer += Time.deltaTime;
        float alpha = (1.0f - m_ExpTimer) / 0.3f;

        if (m_ExpTimer > 0.7f)
        {
            foreach (Transform child in m_BonusExperience.transform)
            {
                TextMeshHelper textHelper = child.GetComponent<TextMeshHelper>();
                if (textHelper != null)
                {
                    textHelper.SetAlpha(alpha);
                }

                exSprite exSprite = child.GetComponent<exSprite>();
                if (exSprite != null)
                {
                    exSprite.color = new Color(1, 1, 1, alpha);
                }
            }
        }
    }

    /// <summary>
    /// Updates the experience text with the first two list entries, then hides the experience bonus
    /// children.
    /// </summary>
    private void ExpBonusOnCompleate(List<float> expList)
    {
        UIController.SetCountText(m_ExpCount, 10, expList[0], expList[1]);
        foreach (Transform child in m_BonusExperience.transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the cat visitor in place of the Funassyi visitor. Each child of "Options" is enabled
    /// only when its name appears in the cat's option list; MABUTA takes the body color and
    /// FLOWER_BASE the flower color.
    /// </summary>
    private void SetCatLooks(OrderShopCharaManager cat)
    {
        m_VisitorCat.gameObject.SetActive(true);
        m_VisitorFunassyi.gameObject.SetActive(false);
        foreach (Transform child in m_VisitorCat)
        {
            if (child.name == "Options")
            {
                foreach (Transform opt in child)
                {
                    if (cat.m_CatLooks.m_OptionList.Contains(opt.name))
                    {
                        opt.gameObject.SetActive(true);
                        if (opt.name == "MABUTA")
                        {
                            opt.GetComponent<exSprite>().color = cat.m_CatLooks.m_Color;
                        }
                        else if (opt.name == "FLOWER_BASE")
                        {
                            opt.GetComponent<exSprite>().color = cat.m_CatLooks.m_FlowerColor;
                        }
                    }
                    else
                    {
                        opt.gameObject.SetActive(false);
                    }
                }
            }
            else if (child.name == "Head")
            {
                foreach (Transform h in child)
                {
                    // Only the first child named Eye is changed; break stops the search under Head
                    // once it is found.
                    if (h.name == "Eye")
                    {
                        m_CuteEyeFlag = cat.m_CatLooks.m_OptionList.Contains("CUTEEYE");
                        exSprite exSprite = h.GetComponent<exSprite>();
                        int index = m_CuteEyeFlag ? exSprite.atlas.GetIndexByName("order_catFaceNormalCatE") : exSprite.atlas.GetIndexByName("order_catFaceNormal");
                        exSprite.SetSprite(exSprite.atlas, index);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only swaps which visitor is visible; no looks are applied to the Funassyi object.
    /// </summary>
    public void SetFunassyiLooks(OrderShopCharaManager funassyi)
    {
        m_VisitorCat.gameObject.SetActive(false);
        m_VisitorFunassyi.gameObject.SetActive(true);
    }

    /// <summary>
    /// Walks the whole hierarchy under parent and plays each active object's
    /// "&lt;name&gt;_&lt;type&gt;Animation" clip where one exists. The parent's own clip plays only
    /// when parentanimation is true; recursive calls pass false, so each level handles only its
    /// children. The recursion continues into children that have no Animation component.
    /// </summary>
    private void UIAnimation(string type, Transform parent, bool parentanimation = false)
    {
        if (parentanimation && parent.animation != null)
        {
            string animeName = parent.name + "_" + type + "Animation";
            if (parent.animation[animeName] != null && parent.gameObject.activeSelf)
            {
                parent.animation.Play(animeName);
            }
        }
        foreach (Transform child in parent)
        {
            if (child.animation != null)
            {
                string animeName = child.name + "_" + type + "Animation";
                if (child.animation[animeName] != null && child.gameObject.activeSelf)
                {
                    child.animation.Play(animeName);
                }
                else if (type == "stop")
                {
                    child.animation.Stop();
                    if (child.animation[child.name + "_clearAnimation"] != null)
                    {
                        child.animation[child.name + "_clearAnimation"].time = 0f;
                    }
                    else if (child.animation[child.name + "_clearCampaignAnimation"] != null)
                    {
                        child.animation[child.name + "_clearCampaignAnimation"].time = 0f;
                    }
                }
            }
            UIAnimation(type, child);
        }
    }

    /// <summary>
    /// Stores the needed count and hides both markers for the row. Given a real item, it fills the
    /// memo row, the shop slot and the sold-out sprite and returns true; given ItemList.NONE, it
    /// hides the row and the slot and returns false, so the caller can count filled rows.
    /// </summary>
    private bool SetOrderItemSprite(int orderNum, ItemList item, int needCount)
    {
        m_NeedItemCount[orderNum] = needCount;
        m_OrderAddCounter[orderNum].gameObject.SetActive(false);
        m_ItemCheckMark[orderNum].gameObject.SetActive(false);
        if (item != ItemList.NONE)
        {
            m_OrderSpriteBase[orderNum].gameObject.SetActive(true);
            m_OrderSpriteBase[orderNum].GetComponent<ItemIconSprite>().SetSprite(item);
            m_OrderCountFont[orderNum].SetText(needCount.ToString());

            m_OrderAddCounter[orderNum].gameObject.SetActive(false);

            m_ShopItemCount[orderNum].SetItemParam(item, needCount, orderNum);
            m_ShopItemSprite[orderNum].GetComponent<ItemIconSprite>().SetSprite(item);
            m_ShopItemSprite[orderNum].transform.parent.gameObject.SetActive(true);
            //add Sold Out Label
            m_SoldOutItemSprite[orderNum].GetComponent<ItemIconSprite>().SetSprite(item);
            return true;
        }
        m_OrderSpriteBase[orderNum].gameObject.SetActive(false);
        m_ShopItemSprite[orderNum].transform.parent.gameObject.SetActive(false);
        return false;
    }

    /// <summary>
    /// Sets the happy face and picks the clip set. The campaign clips play for a coin increase
    /// campaign, for a reward bonus order, or when the Funassyi visitor is showing; the plain clear
    /// clips play for a visible cat.
    /// </summary>
    public void SetClearAnimation(float delay = 4.0F, int orderId = 1)
    {
        SetVisitorCatFace("clear");

        if (EventController.IS_COIN_INCREASE_CAMPAIGN == true)
        {
            ClearCampaignAnimation(delay, orderId);
        }
        else if (EventController.IS_ORDER_REWARD_BONUS_EVENT == true && EventController.IsOrderRewardBonusEvent(orderId) == true)
        {
            ClearCampaignAnimation(delay, orderId);
        }
        else if (m_VisitorCat.gameObject.activeSelf)
        {
            ClearAnimation(delay, orderId);
        }
        else if (m_VisitorFunassyi.gameObject.activeSelf)
        {
            ClearCampaignAnimation(delay, orderId);
        }
        else
        {
            Debug.LogError("Invalid visitor.");
        }
        // Armed in every branch, the invalid-visitor branch included; in that case Opened closes
        // the dialog after the m_ClearDelayTime left by the previous clear.
        m_ClearDelayFlag = true;
    }

    private void ClearAnimation(float delay, int orderId)
    {
        UIAnimation("clear", transform);
        m_ClearDelayTime = delay;
    }

    private void ClearCampaignAnimation(float delay, int orderId)
    {
        UIAnimation("clearCampaign", transform);

        // With one entry or none in the special list, 1.5 seconds are added, e.g. a delay of 4
        // becomes 5.5 seconds; with two or more entries, the delay is used unchanged.
        if (m_LastSetOrderCat.m_SpecialItemList.Count > 1)
        {
            m_ClearDelayTime = delay;
        }
        else
        {
            m_ClearDelayTime = delay + 1.5f;
        }
    }

    /// <summary>
    /// Rewinds the clear clips through the "stop" branch of UIAnimation; FinishClose calls it
    /// first.
    /// </summary>
    public void StopClearAnimation()
    {
        UIAnimation("stop", transform);
    }

    /// <summary>
    /// Any type other than "clear" gives the normal face; m_CuteEyeFlag chooses the variant, so
    /// SetCatLooks must have run for the right eye to appear.
    /// </summary>
    public void SetVisitorCatFace(string type)
    {
        int index = 0;
        switch (type)
        {
            case "clear":
                index = m_CatEye.atlas.GetIndexByName(m_CuteEyeFlag ? "order_catFaceHappyCatE" : "order_catFaceHappy");
                break;
            default:
                index = m_CatEye.atlas.GetIndexByName(m_CuteEyeFlag ? "order_catFaceNormalCatE" : "order_catFaceNormal");
                break;
        }
        m_CatEye.SetSprite(m_CatEye.atlas, index);
    }

    /// <summary>
    /// Called each frame from Opened; it restarts a visitor's "usual" clips whenever its own
    /// Animation is idle. All three transforms, including the hidden visitor, need an Animation
    /// component.
    /// </summary>
    public void UsualAnimationCheck()
    {
        if (!m_VisitorCat.animation.isPlaying)
        {
            UIAnimation(AnimationType.usual.ToString(), m_VisitorCat, true);
        }
        if (!m_VisitorFunassyi.animation.isPlaying)
        {
            UIAnimation(AnimationType.usual.ToString(), m_VisitorFunassyi, true);
        }
        if (!m_ClerkCat.animation.isPlaying)
        {
            UIAnimation(AnimationType.usual.ToString(), m_ClerkCat, true);
        }
    }

    /// <summary>
    /// Dims the order list button to half alpha and disables its collider while the bag has any
    /// child, and restores the button once the bag is empty.
    /// </summary>
    public void OrderListIconCheck()
    {
        if (m_BagPrefab.childCount > 0)
        {
            m_OrderListButton.GetComponent<exSprite>().color = new Color(1, 1, 1, 0.5f);
            m_OrderListButton.FindChild("Icon").GetComponent<exSprite>().color = new Color(1, 1, 1, 0.5f);
            m_OrderListButton.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            m_OrderListButton.GetComponent<exSprite>().color = Color.white;
            m_OrderListButton.FindChild("Icon").GetComponent<exSprite>().color = Color.white;
            m_OrderListButton.GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Lets the order button finish a pending clear at once, running the same steps as the
    /// CloseButton path but leaving the dialog open.
    /// </summary>
    public void TouchShopOrderButton()
    {
        if (m_ClearDelayFlag)
        {
            OrderAddMoney.sInstance.AddMoneyCounter();
            ShopOrderManager.sInstance.ClearOrderFieldAction();
            m_ClearDelayFlag = false;
        }
    }

    public override bool IsMoneyEnable()
    {
        // 左上のコインと宝石のパネルを透明度下げて非表示に出来ない場合True。
        return false;
    }
}
