/*
 * Shows a popup that tells the player what is missing, chosen from a set of cases (crops, cats,
 * money, rubies, facility materials, tools, bait, rods, event currency, scoops), together with a
 * hint line, a hint image and, for some cases, a price in rubies to cover the gap. A caller passes
 * SetDialogType a case, an optional string-keyed int dictionary and an optional callback. That
 * method logs the request, resets the shared widgets, then fills the target icon, caution text,
 * hint text, hint sprite and ruby cost for that case. The DialogBase hooks hide the material icons
 * and drive the shutter at open and close, except while the facility popup is showing.
 * ButtonReleased later reads the stored case, target item and ruby count to run the callback and
 * close, hand off to the ruby-use dialog, or open the ruby shop, so SetDialogType must run before
 * any button is pressed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CautionDialog : DialogBase
{
    /// <summary>
    /// Picks the branch SetDialogType runs. The integer value goes into the request log as
    /// (int)type, and the member name is used in text paths: it forms the "/Caution/&lt;name&gt;"
    /// page-view path in ButtonReleased and is the hint sprite name for SHORTAGE_MONEY and
    /// FULL_FACILITY. Renaming a member therefore changes logged data and sprite lookups. NONE is
    /// -1, so the real cases start at 0, and ButtonReleased resets the stored case to NONE on
    /// close.
    /// </summary>
    public enum CautionType{
        NONE = -1,
        EMPTY_CROPS,
        EMPTY_CATS_BUY,
        EMPTY_CATS_WAIT,
        EMPTY_MULTI_CATS_BUY,
        EMPTY_MULTI_CATS_WAIT,
        SHORTAGE_ORDER_ITEM,
        EMPTY_ANIMAL_HOUSE,
        SHORTAGE_MONEY,
        SHORTAGE_RUBY,
        SHORTAGE_FACILITY_ITEM,
        FULL_FACILITY,
        SHORTAGE_TOOL,
        EMPTY_BAIT,
        BROKEN_ROD,
        EXIST_REPAIR_ROD,
        HINT_BUYABLE_ROD,
        HINT_EQUIPABLE_ROD,
        HINT_LOSE_FISHING,
        EMPTY_FLOWER_SEED,
        SHORTAGE_EVENT_CURRENCY,
        EMPTY_EXPLORER_SCOOP,
    }
    
    private enum CurrencyType
    {
        NONE = -1,
        RUBY,
        MONEY,
    }

    private enum ItemType{
        NONE = -1,
        CROPS,
        EGG,
        MILK,
        HONEY,
        PORK,
        BANANA,
        APPLE,
        CACAO,
        FOOD,
        COCONUT,
    }

	/// <summary>
	/// Holds the same dictionary instance the caller gave SetDialogType; it is replaced on every
	/// call. Its keys depend on the case, for example "ItemId", "NeedCount", "CatCount",
	/// "LostMoney", "FacilityId" or per-material child names.
	/// </summary>
	private Dictionary<string, int> m_DataList;
	/// <summary>
	/// Set by SetDialogType and run at most once, when the close button is released, then cleared.
	/// The RubyButton and AddRuby paths close the dialog without running it.
	/// </summary>
	private System.Action m_Callback;

    /// <summary>
    /// Looked up again in StartOpen on every open; FinishClose and the RubyButton path use it, so
    /// both depend on StartOpen having run first.
    /// </summary>
    public ShutterParentManager m_Shutter=null;

	private Vector3 m_IconDefaultPosition = new Vector3(0f, 5f, -1f);
	private Vector3 m_IconLeftPosition = new Vector3(-110f, 5f, -1f);

    public Transform m_InformationMain;
    /// <summary>
    /// Written only by the EMPTY_EXPLORER_SCOOP, SHORTAGE_ORDER_ITEM and SHORTAGE_TOOL branches of
    /// SetDialogType, and read by the RubyButton handler for those same cases to pick which
    /// purchase to open. Other cases leave the value stored by an earlier call.
    /// </summary>
    private ItemList m_TargetItem;
    public ItemIconSprite m_TargetItemSprite;
    public TextMeshHelper m_TargetItemCount;
    /// <summary>
    /// SetTargetItem sets its width from the digit count of the number shown.
    /// </summary>
    public exSpriteBorder m_TargetItemCounterBorder;

    public TextMeshHelper m_CautionText;
    public TextMeshHelper m_HintText;
    public exSprite m_HintSprite;
    public GameObject m_HintIcon;
	private int m_AddSiloCount = 50;
	private int m_AddBarnCount = 50;

    private CautionType m_CautionType;
    public exAtlas m_MainAtlas;
    public exAtlas m_UIAtlas;
    public Transform m_FacilityMaterialItems;

    public GameObject m_UseRubyButton;
    public GameObject m_AddRubyButton;
    public TextMeshHelper m_RubyCountFont;
    /// <summary>
    /// Price offered on the use-ruby button and passed to UIController.OpenUseRubyDialog.
    /// SetDialogType resets it to 1 and then overwrites it only in the cases that offer a ruby
    /// purchase.
    /// </summary>
    private int m_RubyCount = 0;

    /// <summary>
    /// Runs at the start of opening: it grabs the shutter manager, closes the shutter unless the
    /// facility popup is up, and turns off the renderers of every material icon and of the target
    /// item sprite. Their GameObjects stay in whatever active state SetDialogType left them.
    /// </summary>
    protected override void StartOpen()
    {
        m_Shutter = UIController.sInstance.m_ShutterParent.GetComponent<ShutterParentManager>();
		// The same facility-popup check guards SetSlideParam in FinishClose and in the RubyButton
		// path, so the shutter is closed and restored only in the same situation.
		if (!UIController.sInstance.m_FacilityPopUp.activeSelf)
		{
			m_Shutter.AutoClose(true);
		}

        // Children without an ItemIconSprite component are skipped, so other objects under the
        // container are left alone.
        foreach (Transform item in m_FacilityMaterialItems)
        {
            ItemIconSprite sprite = item.GetComponent<ItemIconSprite>();
            if(sprite != null)
            {
                sprite.renderer.enabled = false;
            }
        }

        if (m_TargetItemSprite != null)
        {
            m_TargetItemSprite.renderer.enabled = false;
        }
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
    
    /// <summary>
    /// Hides the material icon group, restores the shutter slide unless the facility popup is
    /// active, and finally deactivates the dialog's own GameObject, so it must be reopened through
    /// the dialog system before it can be seen again.
    /// </summary>
    protected override void FinishClose()
    {
        m_FacilityMaterialItems.gameObject.SetActive(false);
		if (!UIController.sInstance.m_FacilityPopUp.activeSelf)
		{
			m_Shutter.SetSlideParam(true);
		}
        this.gameObject.SetActive(false);
    }

	public override bool IsPanelStackEnable	{ get { return false; } }

	public override bool IsMoneyEnable()
	{
		return false;
	}

	/// <summary>
	/// Dispatches on the GameObject name of the released button, so these strings must match the
	/// names of the button objects exactly. Any other name falls through to the default case and
	/// does nothing.
	/// </summary>
	public override void ButtonReleased(ButtonManager iButton)
	{
        switch (iButton.name)
        {
            case "CloseButton":
                // The fishing tutorials get notified only for their own case and only while that
                // tutorial is still unfinished. These checks read m_CautionType, so they have to
                // come before the reset to NONE below.
                if (m_CautionType == CautionType.EMPTY_BAIT && !TutorialController.IsTutorialEnd("FishingLostBait"))
                {
                    Tutorial_FishingLostBait.OnCloseCaution();
                }
                if (m_CautionType == CautionType.BROKEN_ROD && !TutorialController.IsTutorialEnd("FishingRepairRod"))
                {
                    Tutorial_FishingRepairRod.OnCloseCaution();
                }

                // The callback is cleared right after it runs, so a second close release cannot
                // fire it again.
                m_CautionType = CautionType.NONE;
                if (m_Callback != null)
                {
                    m_Callback();
                    m_Callback = null;
                }
                // Touch flags are reset before the close request so input is not left in the state
                // it had while the dialog was open.
                TouchController.sInstance.ResetUITouchFlags();
                UIController.CloseDialog(this.name);
                break;

            case "RubyButton":
                // Records the purchase tap both as a page view and as a log entry with code 7,
                // each tagged with the case name, for example "/Caution/SHORTAGE_TOOL".
                Native.TrackPageView("/Caution/" + m_CautionType.ToString());
                WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/Caution/" + m_CautionType.ToString()) + "]");

                // Repeats the FinishClose cleanup (hide the material icons, restore the shutter)
                // before handing over to another dialog.
                m_FacilityMaterialItems.gameObject.SetActive(false);
                if (!UIController.sInstance.m_FacilityPopUp.activeSelf)
                {
                    m_Shutter.SetSlideParam(true);
                }

                // SetDialogType turns the use-ruby button on only for these four cases. For any
                // other stored case nothing opens and this dialog stays up.
                switch (m_CautionType)
                {
                    case CautionType.SHORTAGE_ORDER_ITEM:
                        // Finds the order entry that matches the missing item among the shop order
                        // dialog's item sprites and passes its GameObject to the ruby dialog. The
                        // inner break leaves only the foreach. If no entry matches, no ruby dialog
                        // opens and this dialog is not closed.
                        exSprite[] order = UIController.GetDialog<ShopOrderDialog>("DialogShopOrder").m_ShopItemSprite;
                        foreach (exSprite sprite in order)
                        {
                            OrderUserItem item = sprite.GetComponent<OrderUserItem>();
                            if (item != null && m_TargetItem == item.m_Item)
                            {
                                UIController.OpenUseRubyDialog(m_RubyCount, item.gameObject, "shortage");
                                UIController.CloseDialog(this.name);
                                break;
                            }
                        }
                        break;

                    case CautionType.SHORTAGE_TOOL:
                        // The purchase key depends on which tool is missing. For any other target
                        // item no ruby dialog opens, but this dialog still closes.
                        if (m_TargetItem == ItemList.AX)
                        {
                            UIController.OpenUseRubyDialog(m_RubyCount, null, "ShortageAx");
                        }
                        else if (m_TargetItem == ItemList.PICKAX)
                        {
                            UIController.OpenUseRubyDialog(m_RubyCount, null, "ShortagePickAx");
                        }
                        UIController.CloseDialog(this.name);
                        break;

                    // One purchase key per scoop grade. A target outside these three closes the
                    // dialog without opening anything.
                    case CautionType.EMPTY_EXPLORER_SCOOP:
                        if (m_TargetItem == ItemList.EXPLORERSCOOP)
                        {
                            UIController.OpenUseRubyDialog(m_RubyCount, null, "ShortageScoop");
                        }
                        else if (m_TargetItem == ItemList.EXPLORERSCOOPGOOD)
                        {
                            UIController.OpenUseRubyDialog(m_RubyCount, null, "ShortageScoopGood");
                        }
                        else if (m_TargetItem == ItemList.EXPLORERSCOOPBEST)
                        {
                            UIController.OpenUseRubyDialog(m_RubyCount, null, "ShortageScoopBest");
                        }
                        UIController.CloseDialog(this.name);
                        break;

                    case CautionType.SHORTAGE_FACILITY_ITEM:
                        // The facility shortage purchase is tied to the processing facility UI
                        // instance, whose current target recipe also set m_RubyCount in
                        // SetDialogType.
                        UIController.OpenUseRubyDialog(m_RubyCount, ProcessingFacilityUI2.sInstance.gameObject, "shortage");
                        UIController.CloseDialog(this.name);
                        break;
                }
                break;

            case "AddRuby":
                // Opens the ruby shop instead of buying; the stored callback is not run on this
                // path.
                UIController.OpenDialog("DialogAddRuby");
                UIController.CloseDialog(this.name);
                break;

            default:
                break;
        }
	}

    /// <summary>
    /// Chooses how the hint image is loaded. When SearchAtlas finds the name, any load still in
    /// progress for this sprite is cancelled, the name is assigned and a dynamic load starts at
    /// default priority, which FixedUpdate then watches. Otherwise the sprite is taken straight
    /// from the static UI atlas by GUID.
    /// </summary>
    private void SetHintSprite(exSprite sprite, string name)
    {
        SpriteUtility.SpriteInfo result = SpriteUtility.SearchAtlas(name);
        if (result != null)
        {
            // 標準のUI画像にあったらそれを使用
            sprite.CancelLoad();
            SpriteUtility.SetSpriteFromName(sprite, name);
            sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.DEFAULT);
        }
        else
        {
            sprite.SetSprite(m_UIAtlas, m_UIAtlas.GetGUIDByName(name));
        }
    }

    /// <summary>
    /// Checks on every fixed step whether the dynamic load started in SetHintSprite has finished,
    /// and reports completion to the dynamic sprite manager.
    /// </summary>
    private void FixedUpdate()
    {
        // 読み込みUIの更新
        if (m_HintSprite.IsLoadComplete())
        {
            DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_HintSprite);
        }
    }

    /// <summary>
    /// Standard hint image scale. The fish and bait cases use 1.5 and the rod box image uses 1
    /// instead.
    /// </summary>
    private readonly Vector2 m_DefaultHintSpriteSize = new Vector2(2f, 2f);

    /// <summary>
    /// Fills the whole panel for one case. It logs the request, stores the case, data and callback,
    /// and resets the shared widgets to a common baseline. Each branch then changes only what
    /// differs from that baseline. Most branches need data; with null they log an error and leave
    /// the baseline panel. A missing key throws KeyNotFoundException from the Dictionary indexer.
    /// </summary>
    public void SetDialogType(CautionType type, Dictionary<string, int> data = null, System.Action callback = null)
    {
        string logValue = System.String.Empty;      
        // Builds the log text as key:value pairs in enumeration order. With more than one entry
        // every pair ends in "/", so {ItemId:5, NeedCount:3} gives "ItemId:5/NeedCount:3/". A
        // single entry gives "ItemId:5". Null or empty data gives an empty string.
        if(data != null && data.Count > 0)
        {
            foreach(KeyValuePair<string, int> entry in data)
            {
                if(data.Count > 1)
                {
                    logValue += System.String.Format("{0}:{1}/", entry.Key, entry.Value);
                }
                else
                {
                    logValue += System.String.Format("{0}:{1}", entry.Key, entry.Value);
                }
            }
        }
        // The log entry uses code 5 and the case's integer value.
        WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(5, (int)type, 0, logValue) + "]");

        // These three values, together with m_TargetItem and m_RubyCount, are what ButtonReleased
        // uses later.
        m_CautionType = type;
        m_DataList = data;
        m_Callback = callback;
        
        ItemListParam itemParam = GameController.sInstance.m_ItemList;

        // Only assigned in some branches and not read afterwards.
        int x = 0;
        // The dialog object is reused, so everything a previous case may have shown is hidden or
        // reset here: the information children, both ruby buttons, the ruby count, the hint
        // widgets, and the hint text spacing and position. The SHORTAGE_FACILITY_ITEM branch
        // relies on this position when it has fewer than four materials.
        foreach (Transform child in m_InformationMain)
        {
            child.gameObject.SetActive(false);
        }
        m_UseRubyButton.SetActive(false);
        m_AddRubyButton.SetActive(false);
        m_RubyCount = 1;

        m_HintSprite.gameObject.SetActive(true);
        m_HintText.gameObject.SetActive(true);
        m_HintIcon.gameObject.SetActive(true);
        m_HintText.GetComponent<TextMesh>().lineSpacing = 0.8f;
        m_HintText.transform.localPosition = new Vector3(-280f, 0f, -0.1f);

        switch (type)
        {
            // The two single-cat cases differ only in the hint: buy from the shop or wait. A count
            // of -1 hides the counter.
            case CautionType.EMPTY_CATS_BUY:
                SetTargetItem(true, ItemList.NYANKO, -1);
                m_CautionText.SetTextByKeyString("CAUTION2");
                m_HintText.SetTextByKeyString("HINT5");
                m_HintSprite.scale = m_DefaultHintSpriteSize;
                SetHintSprite(m_HintSprite, "COMMON_SHOP");
                break;

            case CautionType.EMPTY_CATS_WAIT:
                SetTargetItem(true, ItemList.NYANKO, -1);
                m_CautionText.SetTextByKeyString("CAUTION2");
                m_HintText.SetTextByKeyString("HINT4");
                m_HintSprite.scale = m_DefaultHintSpriteSize;
                SetHintSprite(m_HintSprite, "COMMON_TIME");
                break;

            // CatCount is used twice, as the red counter on the cat icon and as the number
            // formatted into the caution text.
            case CautionType.EMPTY_MULTI_CATS_BUY:
                if (data != null)
                {
                    SetTargetItem(true, ItemList.NYANKO, data["CatCount"]);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION8"), new string[] { data["CatCount"].ToString() });
                    m_HintText.SetTextByKeyString("HINT5");
                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    SetHintSprite(m_HintSprite, "COMMON_SHOP");
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
                
            case CautionType.EMPTY_MULTI_CATS_WAIT:
                if (data != null)
                {
                    SetTargetItem(true, ItemList.NYANKO, data["CatCount"]);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION8"), new string[] { data["CatCount"].ToString() });
                    m_HintText.SetTextByKeyString("HINT4");
                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    SetHintSprite(m_HintSprite, "COMMON_TIME");
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;

            // The hint depends on the field: if GetFieldItemCount reports the crop already planted
            // (count above 0), the player is told to wait, with the time icon. Otherwise the
            // player is pointed to the shop.
            case CautionType.EMPTY_CROPS:
                if (data != null)
                {
					// Data ids are indexes into the item parameter table, and ObjectName turns the
					// row into an ItemList value.
					ItemList item = itemParam.Param[data["ItemId"]].ObjectName;
                    SetTargetItem(true, item);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION0"), new string[] { item.ToString() });

					int count = GameController.GetFieldItemCount(item);
					if(count > 0)
					{
						SetFormatText(m_HintText, GameString.GetString("HINT12"), new string[] { item.ToString() });
						m_HintSprite.scale = m_DefaultHintSpriteSize;
						SetHintSprite(m_HintSprite, "COMMON_TIME");
					}
					else
					{
						m_HintText.SetTextByKeyString("HINT1");
						m_HintSprite.scale = m_DefaultHintSpriteSize;
						SetHintSprite(m_HintSprite, "COMMON_SHOP");
					}
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;

            // Flower seeds show no hint image; the hint text alone names the flower.
            case CautionType.EMPTY_FLOWER_SEED:
                if (data != null)
                {
                    ItemList item = itemParam.Param[data["ItemId"]].ObjectName;
                    SetTargetItem(true, item);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION14"), new string[] { item.ToString() });
                    SetFormatText(m_HintText, GameString.GetString("HINT_FLOWER"), new string[] { item.ToString() });
                    m_HintSprite.gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;

            // Besides the text, this stores the scoop in m_TargetItem for the RubyButton handler.
            // The price lookup casts the raw id straight to ItemList, so the table index and the
            // enum value are treated as the same. The use-ruby button is shown whatever the price
            // is.
            case CautionType.EMPTY_EXPLORER_SCOOP:
                if (data != null)
                {
                    m_TargetItem = itemParam.Param[data["ItemId"]].ObjectName;
                    SetTargetItem(true, m_TargetItem);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION14"), new string[] { m_TargetItem.ToString() });
                    SetFormatText(m_HintText, GameString.GetString("HINT_EXPLORERTOOL"), new string[] { m_TargetItem.ToString() });
                    m_HintSprite.gameObject.SetActive(false);
                    m_RubyCount = GameController.GetRubyPrice((ItemList)data["ItemId"]);
                    m_RubyCountFont.SetText(m_RubyCount.ToString());
                    m_UseRubyButton.SetActive(true);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;

            // The hint text comes from GetShortageItemHintText, then the switch below adjusts the
            // widgets by item kind. For fish, that helper has already hidden the hint sprite, so
            // the fish branch turns it back on.
            case CautionType.SHORTAGE_ORDER_ITEM:
                if (data != null)
                {
					m_TargetItem = itemParam.Param[data["ItemId"]].ObjectName;
					m_TargetItemSprite.SetSprite(m_TargetItem, null);
                    SetTargetItem(true, m_TargetItem);
					SetFormatText(m_CautionText, GameString.GetString("CAUTION0"), new string[] { m_TargetItem.ToString() });
                    m_HintText.SetText(GetShortageItemHintText(m_TargetItem));

                    // For animal products and fruits the hint text already names the animal or
                    // tree, so the hint image is hidden.
                    switch (m_TargetItem)
                    {
                        case ItemList.BANANA:
                        case ItemList.APPLE:
                        case ItemList.CACAO:
                        case ItemList.EGG:
                        case ItemList.HONEY:
                        case ItemList.MILK:
                        case ItemList.PORK:
                        case ItemList.COCONUT:
                        case ItemList.PEAR:
                            m_HintSprite.gameObject.SetActive(false);
                            break;

                        default:
                            // Fish orders change focus to the bait: the counter is hidden, the
                            // caution text is replaced with the fish and bait message, and the
                            // target icon is changed to the bait last, so it overwrites the fish
                            // sprite that SetTargetItem just set.
                            if (itemParam.Param[(int)m_TargetItem].ShopType == ShopType.FISH)
                            {
                                SetTargetItem(true, m_TargetItem, -1);
                                m_HintSprite.gameObject.SetActive(true);
                                ItemList bait = OrderUserItem.GetBait(m_TargetItem);
                                m_HintSprite.scale = new Vector2(1.5f, 1.5f);
                                SetHintSprite(m_HintSprite, "Item0930");
                                SetFormatText(m_CautionText, GameString.GetString("HINT_FISH"), new string[] { m_TargetItem.ToString(), bait.ToString() });
                                string text = string.Format(GameString.GetString("HINT_LURE"), GameString.GetString("FISHBAITFACTORY"));
                                m_HintText.SetText(text);
                                m_TargetItemSprite.SetSprite(bait, null);
                            }
                            else if (itemParam.Param[(int)m_TargetItem].ShopType == ShopType.CROPS)
                            {
                                // Crop and flower orders show no hint image; only the text from
                                // GetShortageItemHintText remains.
                                x = m_UIAtlas.GetIndexByName("COMMON_FIELD");
                                m_HintSprite.gameObject.SetActive(false);
                            }
                            else if (itemParam.Param[(int)m_TargetItem].ShopType == ShopType.FLOWER) 
                            {
                                x = m_UIAtlas.GetIndexByName("COMMON_FIELD");
                                m_HintSprite.gameObject.SetActive(false);
                            }
                            else if (itemParam.Param[(int)m_TargetItem].FacilityId > -1)
                            {
                                int facilityId = itemParam.Param[(int)m_TargetItem].FacilityId;
                                GetFacilityInfoInFacilityId getFacility = new GetFacilityInfoInFacilityId(facilityId);

                                ItemList product = getFacility.GetItemList();
                                m_HintSprite.gameObject.SetActive(false);
                            }
                            break;
                    }

                    // Cost equals the missing quantity times the unit ruby price. NeedCount 5 with
                    // 2 owned and a price of 3 gives 3 * 3 = 9 rubies. If the player already holds
                    // enough, the product is 0 or negative and the button stays hidden.
                    int count = data["NeedCount"] - PlayerController.GetItemCount(m_TargetItem);
                    m_RubyCount = count * GameController.GetRubyPrice((ItemList)data["ItemId"]);
                    m_RubyCountFont.SetText(m_RubyCount.ToString());
                    m_UseRubyButton.SetActive(m_RubyCount > 0);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;

            // The house is shown without a counter. The hint image is the animal's item sprite,
            // set directly through SpriteUtility and not through SetHintSprite, so no dynamic load
            // starts for it.
            case CautionType.EMPTY_ANIMAL_HOUSE:
                if (data != null)
                {
					ItemList house = itemParam.Param[data["HouseId"]].ObjectName;
                    ItemList animal = itemParam.Param[data["AnimalId"]].ObjectName;
                    SetTargetItem(true, house, -1);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION1"), new string[] { house.ToString() });
                    SetFormatText(m_HintText, GameString.GetString("HINT10"), new string[] { animal.ToString(), house.ToString() });
                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    SpriteUtility.SetItemSprite(m_HintSprite, animal);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;

            // The coin icon carries the missing amount as its counter. The hint image name is the
            // case name itself, so that sprite must exist under that exact name.
            case CautionType.SHORTAGE_MONEY:
                if (data != null)
                {
                    ItemList target = itemParam.Param[(int)ItemList.COIN].ObjectName;
                    SetTargetItem(true, target, data["LostMoney"]);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION5"), new string[] { data["LostMoney"].ToString() });
                    m_HintText.SetTextByKeyString("HINT3");
                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    SetHintSprite(m_HintSprite, type.ToString());
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;

            // The hint widgets are all hidden, and the add-ruby button is shown instead of the
            // use-ruby button, with its label set from the RUBYSHOP key. The button must have a
            // child named "RubyText". The hint text is still set, but on a hidden object.
            case CautionType.SHORTAGE_RUBY:
                if (data != null)
                {
                    m_HintSprite.gameObject.SetActive(false);
                    m_HintText.gameObject.SetActive(false);
                    m_HintIcon.gameObject.SetActive(false);
                    m_AddRubyButton.SetActive(true);
                    m_AddRubyButton.transform.FindChild("RubyText").GetComponent<TextMeshHelper>().SetTextByKeyString("RUBYSHOP");
                    ItemList target = itemParam.Param[(int)ItemList.RUBY].ObjectName;
                    SetTargetItem(true, target, data["LostRuby"]);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION6"), new string[] { data["LostRuby"].ToString() });
                    m_HintText.SetTextByKeyString("HINT9");
                    m_HintSprite.gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;

            // The data holds one entry per material, keyed by the name of a child under
            // m_FacilityMaterialItems with the item id as value, plus an optional
            // "ShortageCount"+name entry for the missing amount. Halving data.Count assumes both
            // entries exist for each material, for example 3 materials and 6 entries give 3.
            case CautionType.SHORTAGE_FACILITY_ITEM:
                if (data != null)
                {
                    SetTargetItem(false);

                    m_FacilityMaterialItems.gameObject.SetActive(true);
                    // Layout for four icons. The switch below re-centers the first slots for one
                    // to three materials, for example two materials sit at -85 and 85. At most
                    // four children may match a data key, or the slot index runs past this array.
                    Vector3[] materialPoses = new Vector3[4] {new Vector3(-250f, 130f, -1f),
                                                              new Vector3(-85f, 130f, -1f),
                                                              new Vector3(85f, 130f, -1f),
                                                              new Vector3(250f, 130f, -1f)};
                    int materialCount = data.Count / 2;

                    switch (materialCount)
                    {
                        case 1:
                            materialPoses[0] = new Vector3(0f, 130f, -1f);
                            break;

                        case 2:
                            materialPoses[0] = new Vector3(-85f, 130f, -1f);
                            materialPoses[1] = new Vector3(85f, 130f, -1f);
                            break;

                        case 3:
                            materialPoses[0] = new Vector3(-120f, 130f, -1f);
                            materialPoses[1] = new Vector3(0f, 130f, -1f);
                            materialPoses[2] = new Vector3(120f, 130f, -1f);
                            break;

                        default:
                            break;
                    }
                    int sortieItemCount = 0;
                    string hintItems = string.Empty;
                    // Slots are filled in hierarchy order of the children, not in dictionary
                    // order. Children with no matching key are hidden. Renderers are switched off
                    // just as StartOpen does.
                    foreach (Transform item in m_FacilityMaterialItems)
                    {
                        if (data.ContainsKey(item.name))
                        {
                            ItemList materialItem = itemParam.Param[data[item.name]].ObjectName;
                            item.GetComponent<ItemIconSprite>().SetSprite(materialItem);
                            item.localPosition = materialPoses[sortieItemCount];
                            item.gameObject.SetActive(true);
                            item.renderer.enabled = false;
                            // Each material adds one hint line in the facility wording of
                            // GetShortageItemHintText. A null result adds only the newline, since
                            // string concatenation treats null as empty.
                            hintItems += GetShortageItemHintText(materialItem, true) + "\n";
                            ++sortieItemCount;

                            if (data.ContainsKey("ShortageCount" + item.name))
                            {
                                TextMeshHelper counter = item.FindChild("CounterBorder/CounterText").GetComponent<TextMeshHelper>();
                                counter.SetText(data["ShortageCount" + item.name].ToString());
                            }
                        }
                        else
                        {
                            item.gameObject.SetActive(false);
                        }
                    }

                    // Four hint lines get a tighter spacing and move up slightly. Fewer lines keep
                    // the default spacing and the position set in the reset.
                    if (sortieItemCount == 4)
                    {
                        m_HintText.GetComponent<TextMesh>().lineSpacing = 0.6f;
                        m_HintText.transform.localPosition = new Vector3(-280f, 5f, -0.1f);
                    }
                    else
                    {
                        m_HintText.GetComponent<TextMesh>().lineSpacing = 0.8f;
                    }

                    // Drops the newline after the last line. At least one child must match a data
                    // key: with none, the string is empty, LastIndexOf returns -1 and Remove
                    // throws.
                    hintItems = hintItems.Remove(hintItems.LastIndexOf("\n"));
                    m_CautionText.SetTextByKeyString("CAUTION7");
                    m_HintText.SetText(hintItems);
                    m_HintSprite.gameObject.SetActive(false);

                    // The price is recomputed from the facility's current target recipe and the
                    // player's stock, not from the shortage counts in data. If the recipe type is
                    // neither of the two handled here, the price stays 0 and the use-ruby button
                    // is hidden.
                    m_RubyCount = 0;
                    ItemList target = ProcessingFacilityUI2.sInstance.m_TargetItem;
                    if(itemParam.Param[(int)target].AnyThingShopType == ShopType.NONE)
                    {
                        ItemList material = itemParam.Param[(int)target].Material_0;
                        int materialCountInt = 0;
                        // Walks the four fixed material slots; slots holding ItemList.NONE are
                        // skipped. Example: slot 0 needs 3 with 1 owned at price 2, giving 4, and
                        // slot 1 needs 2 with 2 owned, giving nothing, so the total is 4 rubies.
                        for (int i = 0; i < 4; i++)
                        {
                            material = (i == 0) ? itemParam.Param[(int)target].Material_0 :
                                       (i == 1) ? itemParam.Param[(int)target].Material_1 :
                                       (i == 2) ? itemParam.Param[(int)target].Material_2 : itemParam.Param[(int)target].Material_3;
                            materialCountInt = (i == 0) ? itemParam.Param[(int)target].MaterialCount_0 :
                                              (i == 1) ? itemParam.Param[(int)target].MaterialCount_1 :
                                              (i == 2) ? itemParam.Param[(int)target].MaterialCount_2 : itemParam.Param[(int)target].MaterialCount_3;
                            if (material != ItemList.NONE && PlayerController.GetItemCount(material) < materialCountInt)
                            {
                                m_RubyCount += GameController.GetRubyPrice(material) * (materialCountInt - PlayerController.GetItemCount(material));
                            }
                        }
                    }
                    else if(itemParam.Param[(int)target].AnyThingShopType == ShopType.FLOWER)
                    {
                        // Flower recipes get their materials from the flower bed settings as
                        // item-to-count pairs, priced the same way as the fixed slots.
                        Dictionary<ItemList, int> materialDictionary = FlowerBedSettingsUtil.I.LoadLotFloristGoods(target);
                        foreach(KeyValuePair<ItemList, int> entry in materialDictionary)
                        {
                            ItemList material = entry.Key;
                            int materialCountInt = entry.Value;
                            if (material != ItemList.NONE && PlayerController.GetItemCount(material) < materialCountInt)
                            {
                                m_RubyCount += GameController.GetRubyPrice(material) * (materialCountInt - PlayerController.GetItemCount(material));
                            }
                        }
                    }
                    m_RubyCountFont.SetText(m_RubyCount.ToString());
                    m_UseRubyButton.SetActive(m_RubyCount > 0);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;

            // Shows the facility's own item without a counter. An isFullExtend of 0 gives hint
            // HINT6 with a sprite named after the case; any other value gives HINT16 with no
            // image.
            case CautionType.FULL_FACILITY:
                if (data != null)
                {
                    int facilityId = data["FacilityId"];
                    GetFacilityInfoInFacilityId getFacility = new GetFacilityInfoInFacilityId(facilityId);
                    ItemList facilityItem = getFacility.GetItemList();
                    SetTargetItem(true, facilityItem, -1);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION3"), new string[] { facilityItem.ToString() });

                    if (data["isFullExtend"] == 0)
                    {
                        m_HintText.SetTextByKeyString("HINT6");
                        m_HintSprite.scale = m_DefaultHintSpriteSize;
                        SetHintSprite(m_HintSprite, type.ToString());
                    }
                    else
                    {
                        m_HintText.SetTextByKeyString("HINT16");
                        m_HintSprite.gameObject.SetActive(false);
                    }
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
                
            // Stores the tool for the RubyButton handler and prices one unit. The hint image
            // reuses the money shortage sprite, and the use-ruby button is always shown.
            case CautionType.SHORTAGE_TOOL:
                if (data != null)
                {
                    m_TargetItem = itemParam.Param[data["ItemId"]].ObjectName;
                    SetTargetItem(true, m_TargetItem);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION0"), new string[] { m_TargetItem.ToString() });
                    SetFormatText(m_HintText, GameString.GetString("HINT11"), new string[] { m_TargetItem.ToString() });
                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    SetHintSprite(m_HintSprite, "SHORTAGE_MONEY");
                    m_RubyCount = GameController.GetRubyPrice((ItemList)data["ItemId"]);
                    m_RubyCountFont.SetText(m_RubyCount.ToString());
                    m_UseRubyButton.SetActive(true);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
 
            // Bait reuses the image and 1.5 scale of the fish order case, and turns the hint
            // sprite back on in case an earlier helper call hid it.
            case CautionType.EMPTY_BAIT:
                if (data != null)
                {
                    ItemList target = itemParam.Param[(int)data["ItemId"]].ObjectName;
                    SetTargetItem(true, target);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION10"), new string[] { target.ToString() });
                    m_HintText.SetTextByKeyString("HINT18");
                    m_HintSprite.scale = new Vector2(1.5f, 1.5f);
                    SetHintSprite(m_HintSprite, "Item0930");
                    m_HintSprite.gameObject.SetActive(true);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;

            // The icon is the rod's broken image, set by key through SetTargetItemByName without a
            // counter. The box hint image is applied only when SearchAtlas finds it, and that also
            // means SetHintSprite takes its dynamic-load path.
            case CautionType.BROKEN_ROD:
                if (data != null)
                {
                    ItemList target = itemParam.Param[(int)data["ItemId"]].ObjectName;
                    SetTargetItemByName(true, FishingController.GetRodParam(target).BreakImageKey, -1);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION11"), new string[] { target.ToString() });
                    m_HintText.SetTextByKeyString("HINT19");

					SpriteUtility.SpriteInfo box = SpriteUtility.SearchAtlas ("poleBox");
					if (box != null) {
						m_HintSprite.scale = new Vector2(1f, 1f);
						SetHintSprite(m_HintSprite, "poleBox");
						m_HintSprite.gameObject.SetActive(true);
					}
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;

            // Shows the broken rod, and names the rod from RepairingItemId in the hint. The hint
            // sprite is hidden.
            case CautionType.EXIST_REPAIR_ROD:
                if (data != null)
                {
                    ItemList target = itemParam.Param[(int)data["ItemId"]].ObjectName;
                    ItemList equipping = itemParam.Param[(int)data["RepairingItemId"]].ObjectName;
                    SetTargetItemByName(true, FishingController.GetRodParam(target).BreakImageKey, -1);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION12"), new string[] { target.ToString() });
                    SetFormatText(m_HintText, GameString.GetString("HINT20"), new string[] { equipping.ToString() });
                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    m_HintSprite.gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
                
            // The fish is drawn as a black silhouette at a fixed size. SetColor must follow
            // SetTargetItem, because SetTargetItem resets the color to white.
            case CautionType.HINT_BUYABLE_ROD:
                if (data != null)
                {
                    ItemList rod = itemParam.Param[(int)data["ItemId"]].ObjectName;
                    ItemList fish = itemParam.Param[(int)data["FishId"]].ObjectName;
                    SetTargetItem(true, fish, -1);
                    m_TargetItemSprite.SetColor(Color.black);
					m_TargetItemSprite.SetScale(new Vector2(180f, 180f));
                    SetFormatText(m_CautionText, GameString.GetString("HINT_ROD_TITLE"), new string[] { fish.ToString() } );
                    m_HintText.SetTextByKeyString("HINT_ROD2_COMMENT");
                    m_HintSprite.scale = m_DefaultHintSpriteSize;
                    SetHintSprite(m_HintSprite, "COMMON_SHOP");
                    m_HintSprite.gameObject.SetActive(true);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
                
            // Same silhouette as the buyable-rod hint, but the hint points to the box image, which
            // is shown only when SearchAtlas finds it.
            case CautionType.HINT_EQUIPABLE_ROD:
                if (data != null)
                {
                    ItemList rod = itemParam.Param[(int)data["ItemId"]].ObjectName;
                    ItemList fish = itemParam.Param[(int)data["FishId"]].ObjectName;
                    SetTargetItem(true, fish, -1);
                    m_TargetItemSprite.SetColor(Color.black);
					m_TargetItemSprite.SetScale(new Vector2(180f, 180f));
                    SetFormatText(m_CautionText, GameString.GetString("HINT_ROD_TITLE"), new string[] { fish.ToString() } );
                    m_HintText.SetTextByKeyString("HINT_ROD1_COMMENT");

					SpriteUtility.SpriteInfo box = SpriteUtility.SearchAtlas ("poleBox");
					if (box != null) {
						m_HintSprite.scale = new Vector2(1f, 1f);
						SetHintSprite(m_HintSprite, "poleBox");
						m_HintSprite.gameObject.SetActive(true);
					}
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
                
            // Silhouette plus text only; the hint image is hidden.
            case CautionType.HINT_LOSE_FISHING:
                if (data != null)
                {
                    ItemList rod = itemParam.Param[(int)data["ItemId"]].ObjectName;
                    ItemList fish = itemParam.Param[(int)data["FishId"]].ObjectName;
                    SetTargetItem(true, fish, -1);
                    m_TargetItemSprite.SetColor(Color.black);
					m_TargetItemSprite.SetScale(new Vector2(180f, 180f));
                    SetFormatText(m_CautionText, GameString.GetString("HINT_ROD_TITLE"), new string[] { fish.ToString() } );
                    m_HintText.SetTextByKeyString("HINT_ROD3_COMMENT");
                    m_HintSprite.gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
            
            // The event currency amount is read from the same "LostMoney" key as the money case.
            case CautionType.SHORTAGE_EVENT_CURRENCY:
                if (data != null)
                {
                    ItemList target = itemParam.Param[(int)ItemList.PEARFUNASSYI].ObjectName;
                    SetTargetItem(true, target, data["LostMoney"]);
                    SetFormatText(m_CautionText, GameString.GetString("CAUTION15"), new string[] { data["LostMoney"].ToString() });
                    SetFormatText(m_HintText, GameString.GetString("HINT21"), new string[] { target.ToString() });
                    m_HintSprite.gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogError("[CautionType." + type + "] Dialog Data is not found!!");
                }
                break;
                
            default:
                break;
        }
    }

    /// <summary>
    /// Given one candidate panel and an item id, activates and fills the panel only when its name
    /// matches the item's category: ANIMAL for animal products, TREE for fruits, CROPS or FLOWERS
    /// by shop type, and FOOD for facility-made items. Any other panel is left untouched. A
    /// matching panel also rewrites the caution text through SetCautionText.
    /// </summary>
    private void SetOrderItemInnerDialog(Transform dialog, int itemId)
    {
        ItemListParam itemParam = GameController.sInstance.m_ItemList;
        ItemList item = itemParam.Param[itemId].ObjectName;

        switch (item)
        {
            // Each animal product maps to its source animal (egg to chicken, milk to cow, honey to
            // bee, pork to pig). That animal's sprite and name go on the "Animal" child, which
            // must have an "ItemName" child.
            case ItemList.EGG:
            case ItemList.HONEY:
            case ItemList.MILK:
            case ItemList.PORK: 
                if (dialog.name == "ANIMAL")
                {
                    dialog.gameObject.SetActive(true);
                    foreach (Transform child in dialog)
                    {
                        exSprite sprite = child.GetComponent<exSprite>();
                        if (sprite != null && child.name == "Animal")
                        {    
                            string animal = string.Empty;
                            if (item == ItemList.EGG)
                            {
                                SpriteUtility.SetItemSprite(sprite, ItemList.CHICKEN);
                                child.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemList.CHICKEN.ToString(), false);
                                animal = ItemList.CHICKEN.ToString();
                            }
                            else if (item == ItemList.MILK)
                            {
                                SpriteUtility.SetItemSprite(sprite, ItemList.COW);
                                child.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemList.COW.ToString(), false);
                                animal = ItemList.COW.ToString();
                            }
                            else if (item == ItemList.HONEY)
                            {
                                SpriteUtility.SetItemSprite(sprite, ItemList.BEE);
                                child.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemList.BEE.ToString(), false);
                                animal = ItemList.BEE.ToString();
                            }
                            else if (item == ItemList.PORK)
                            {
                                SpriteUtility.SetItemSprite(sprite, ItemList.PIG);
                                child.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemList.PIG.ToString(), false);
                                animal = ItemList.PIG.ToString();
                            }

                            // The text is built as: product name in a color tag, the CAUTION11_1
                            // connector, the source name in the same tag, then CAUTION11_2.
                            SetCautionText("<color='#fa4c65'>" + GameString.GetString(item.ToString()) + "</color>"
												+ GameString.GetString("CAUTION11_1") + "<color='#fa4c65'>" + GameString.GetString(animal) + "</color>"
												+ GameString.GetString("CAUTION11_2"));
                        }
                    }
                }
                break;

            // Fruits map to their trees in the same way, on the "TREE" panel's "Tree" child.
            case ItemList.BANANA:
            case ItemList.APPLE:
            case ItemList.CACAO:
            case ItemList.COCONUT:
            case ItemList.PEAR:
                if (dialog.name == "TREE")
                {
                    dialog.gameObject.SetActive(true);
                    foreach (Transform child in dialog)
                    {
                        exSprite sprite = child.GetComponent<exSprite>();
                        if (sprite != null && child.name == "Tree")
                        {    
                            string tree = string.Empty;
                            if (item == ItemList.BANANA)
                            {
                                SpriteUtility.SetItemSprite(sprite, ItemList.BANANATREE);
                                child.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemList.BANANATREE.ToString(), false);
                                tree = ItemList.BANANATREE.ToString();
                            }
                            else if (item == ItemList.APPLE)
                            {
                                SpriteUtility.SetItemSprite(sprite, ItemList.APPLETREE);
                                child.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemList.APPLETREE.ToString(), false);
                                tree = ItemList.APPLETREE.ToString();
                            }
                            else if (item == ItemList.CACAO)
                            {
                                SpriteUtility.SetItemSprite(sprite, ItemList.CACAOTREE);
                                child.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemList.CACAOTREE.ToString(), false);
                                tree = ItemList.CACAOTREE.ToString();
                            }
                            else if (item == ItemList.COCONUT)
                            {
                                SpriteUtility.SetItemSprite(sprite, ItemList.COCONUTTREE);
                                child.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemList.COCONUTTREE.ToString(), false);
                                tree = ItemList.COCONUTTREE.ToString();
                            }
                            else if (item == ItemList.PEAR)
                            {
                                SpriteUtility.SetItemSprite(sprite, ItemList.PEARTREE);
                                child.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(ItemList.PEARTREE.ToString(), false);
                                tree = ItemList.PEARTREE.ToString();
                            }

                            SetCautionText("<color='#fa4c65'>" + GameString.GetString(item.ToString()) + "</color>" 
                                                + GameString.GetString("CAUTION11_1") + "<color='#fa4c65'>" + GameString.GetString(tree) + "</color>" 
                                                + GameString.GetString("CAUTION11_2"));
                        }
                    }
                }
                break;
                
            default:
                // Items not listed above are routed by shop type first, then by FacilityId, so an
                // item that is both a crop and a facility product gets the CROPS panel.
                if(itemParam.Param[itemId].ShopType == ShopType.CROPS)
                {

                    if (dialog.name == "CROPS")
                    {
                        dialog.gameObject.SetActive(true);
                        foreach (Transform child in dialog)
                        {
                            if (child.name == "TargetItem")
                            {
                                exSprite sprite = child.GetComponent<exSprite>();
                                SpriteUtility.SetItemSprite(sprite, (ItemList)itemId);
                                child.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(item.ToString(), false);
                            }
                        }
                        SetCautionText("<color='#fa4c65'>" + GameString.GetString(item.ToString()) + "</color>" + GameString.GetString("CAUTION10"));
                    }
                }
                else if (itemParam.Param[itemId].ShopType == ShopType.FLOWER)
                {
                    if (dialog.name == "FLOWERS")
                    {
                        dialog.gameObject.SetActive(true);
                        foreach (Transform child in dialog)
                        {
                            if (child.name == "TargetItem")
                            {
                                exSprite sprite = child.GetComponent<exSprite>();
                                SpriteUtility.SetItemSprite(sprite, (ItemList)itemId);
                                child.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(item.ToString(), false);
                            }
                        }
                        SetCautionText("<color='#fa4c65'>" + GameString.GetString(item.ToString()) + "</color>" + GameString.GetString("CAUTION14"));
                    }
                }
                else if (itemParam.Param[itemId].FacilityId > -1)
                {
                    if (dialog.name == "FOOD")
                    {
                        int facilityId = itemParam.Param[itemId].FacilityId;

                        dialog.gameObject.SetActive(true);
                        foreach (Transform child in dialog)
                        {
                            exSprite sprite = child.GetComponent<exSprite>();

                            if (child.name == "Facility")
                            {
                                GetFacilityInfoInFacilityId getFacility = new GetFacilityInfoInFacilityId(facilityId);
                                ItemList facility = getFacility.GetItemList();
                                int index = (int)facility;
                                // The facility's ItemList integer value is used as the sprite
                                // index in the sprite's current atlas, so that atlas must be
                                // ordered to match the enum.
                                sprite.SetSprite(sprite.atlas, index);

								string facilityName = getFacility.GetName();
                                child.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(facilityName, false);
                                SetCautionText("<color='#fa4c65'>" + GameString.GetString(item.ToString()) + "</color>" 
													+ GameString.GetString("CAUTION11_1") 
													+ "<color='#fa4c65'>" + GameString.GetString(facilityName) + "</color>" 
													+ GameString.GetString("CAUTION11_3"));
                            }
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Sets the text, then places it by its line count: one line sits at y -150, while zero, two or
    /// three lines sit at -140. Four or more lines keep the current position.
    /// </summary>
    private void SetCautionText(string text)
    {
        m_CautionText.SetText(text);

        switch (m_CautionText.GetTextLineCount())
        {
            case 0:
                m_CautionText.transform.localPosition = new Vector3(0, -140f, -1f);
                break;

            case 1:
                m_CautionText.transform.localPosition = new Vector3(0, -150f, -1f);
                break;

            case 2:
                m_CautionText.transform.localPosition = new Vector3(0, -140f, -1f);
                break;

            case 3:
                m_CautionText.transform.localPosition = new Vector3(0, -140f, -1f);
                break;

            default:
                break;
        }
    }

    private void SetHintText(string text)
    {
        m_HintText.SetText(text);
    }

    /// <summary>
    /// 不足なアイテムの種類からヒントのテキストを取得
    /// </summary>
    /// <param name="targetItem">不足NG種類</param>
    private string GetShortageItemHintText(ItemList targetItem, bool isFacilityHintText = false)
    {
        // The fixed cases cover animal products and fruits, each with three outcomes. With
        // isFacilityHintText, HINT14 names the product and its source. If the source is on the
        // field, HINT15 says to wait for it. Otherwise HINT2 says to get the source. Item names
        // are run through GetStringInSentence before formatting.
        ItemListParam itemParam = GameController.sInstance.m_ItemList;

        switch (targetItem)
        {
            case ItemList.EGG:
                if (isFacilityHintText)
                {
                    return string.Format(GameString.GetString("HINT14"),
                                         GameString.GetStringInSentence(targetItem.ToString()),
                                         GameString.GetStringInSentence(ItemList.CHICKEN.ToString()));
                }
                // Animal products test the field count of the animal. The fruit cases below test
                // the fruit item itself.
                if (GameController.GetFieldItemCount(ItemList.CHICKEN) > 0)
                {
                    return string.Format(GameString.GetString("HINT15"),
                                         GameString.GetStringInSentence(ItemList.CHICKEN.ToString()),
                                         GameString.GetStringInSentence(targetItem.ToString()));
                }
                return string.Format(GameString.GetString("HINT2"), GameString.GetStringInSentence(ItemList.CHICKEN.ToString()));

            case ItemList.MILK:
                if (isFacilityHintText)
                {
                    return string.Format(GameString.GetString("HINT14"),
                                         GameString.GetStringInSentence(targetItem.ToString()),
                                         GameString.GetStringInSentence(ItemList.COW.ToString()));
                }
                if (GameController.GetFieldItemCount(ItemList.COW) > 0)
                {
                    return string.Format(GameString.GetString("HINT15"), 
                                         GameString.GetStringInSentence(ItemList.COW.ToString()),
                                         GameString.GetStringInSentence(targetItem.ToString()));
                }
                return string.Format(GameString.GetString("HINT2"), GameString.GetStringInSentence(ItemList.COW.ToString()));

            case ItemList.HONEY:
                if (isFacilityHintText)
                {
                    return string.Format(GameString.GetString("HINT14"),
                                         GameString.GetStringInSentence(targetItem.ToString()),
                                         GameString.GetStringInSentence(ItemList.BEE.ToString()));
                }
                if (GameController.GetFieldItemCount(ItemList.BEE) > 0)
                {
                    return string.Format(GameString.GetString("HINT15"), 
                                         GameString.GetStringInSentence(ItemList.BEE.ToString()),
                                         GameString.GetStringInSentence(targetItem.ToString()));
                }
                return string.Format(GameString.GetString("HINT2"), GameString.GetStringInSentence(ItemList.BEE.ToString()));

            case ItemList.PORK:
                if (isFacilityHintText)
                {
                    return string.Format(GameString.GetString("HINT14"),
                                         GameString.GetStringInSentence(targetItem.ToString()),
                                         GameString.GetStringInSentence(ItemList.PIG.ToString()));
                }
                if (GameController.GetFieldItemCount(ItemList.PIG) > 0)
                {
                    return string.Format(GameString.GetString("HINT15"), 
                                         GameString.GetStringInSentence(ItemList.PIG.ToString()),
                                         GameString.GetStringInSentence(targetItem.ToString()));
                }
                return string.Format(GameString.GetString("HINT2"), GameString.GetStringInSentence(ItemList.PIG.ToString()));

            case ItemList.BANANA:
                if (isFacilityHintText)
                {
                    return string.Format(GameString.GetString("HINT14"),
                                         GameString.GetStringInSentence(targetItem.ToString()), 
                                         GameString.GetStringInSentence(ItemList.BANANATREE.ToString()));
                }
                // Fruits check the field count of the fruit item rather than of its tree.
                if (GameController.GetFieldItemCount(targetItem) > 0)
                {
                    return string.Format(GameString.GetString("HINT15"),
                                         GameString.GetStringInSentence(ItemList.BANANATREE.ToString()),
                                         GameString.GetStringInSentence(targetItem.ToString()));
                }
                return string.Format(GameString.GetString("HINT2"), GameString.GetStringInSentence(ItemList.BANANATREE.ToString()));

            case ItemList.APPLE:
                if (isFacilityHintText)
                {
                    return string.Format(GameString.GetString("HINT14"),
                                         GameString.GetStringInSentence(targetItem.ToString()), 
                                         GameString.GetStringInSentence(ItemList.APPLETREE.ToString()));
                }
                if (GameController.GetFieldItemCount(targetItem) > 0)
                {
                    return string.Format(GameString.GetString("HINT15"), 
                                         GameString.GetStringInSentence(ItemList.APPLETREE.ToString()),
                                         GameString.GetStringInSentence(targetItem.ToString()));
                }
                return string.Format(GameString.GetString("HINT2"), GameString.GetStringInSentence(ItemList.APPLETREE.ToString()));

            case ItemList.CACAO:
                if (isFacilityHintText)
                {
                    return string.Format(GameString.GetString("HINT14"), 
                                         GameString.GetStringInSentence(targetItem.ToString()),
                                         GameString.GetStringInSentence(ItemList.CACAOTREE.ToString()));
                }
                if (GameController.GetFieldItemCount(targetItem) > 0)
                {
                    return string.Format(GameString.GetString("HINT15"), 
                                         GameString.GetStringInSentence(ItemList.CACAOTREE.ToString()),
                                         GameString.GetStringInSentence(targetItem.ToString()));
                }
                return string.Format(GameString.GetString("HINT2"), GameString.GetStringInSentence(ItemList.CACAOTREE.ToString()));

            case ItemList.COCONUT:
                if (isFacilityHintText)
                {
                    return string.Format(GameString.GetString("HINT14"), 
                                         GameString.GetStringInSentence(targetItem.ToString()),
                                         GameString.GetStringInSentence(ItemList.COCONUTTREE.ToString()));
                }
                if (GameController.GetFieldItemCount(targetItem) > 0)
                {
                    return string.Format(GameString.GetString("HINT15"), 
                                         GameString.GetStringInSentence(ItemList.COCONUTTREE.ToString()),
                                         GameString.GetStringInSentence(targetItem.ToString()));
                }
                return string.Format(GameString.GetString("HINT2"), GameString.GetStringInSentence(ItemList.COCONUTTREE.ToString()));

            case ItemList.PEAR:
                if (isFacilityHintText)
                {
                    return string.Format(GameString.GetString("HINT14"),
                                         GameString.GetStringInSentence(targetItem.ToString()), 
                                         GameString.GetStringInSentence(ItemList.PEARTREE.ToString()));
                }
                if (GameController.GetFieldItemCount(targetItem) > 0)
                {
                    return string.Format(GameString.GetString("HINT15"), 
                                         GameString.GetStringInSentence(ItemList.PEARTREE.ToString()),
                                         GameString.GetStringInSentence(targetItem.ToString()));
                }
                return string.Format(GameString.GetString("HINT2"), GameString.GetStringInSentence(ItemList.PEARTREE.ToString()));

            default:

                // Checked in this order, and the first match wins: crops, flowers, material,
                // mineral, facility product, fish. Because FacilityId is tested before fish, a
                // fish with a facility id gets the facility text.
                if(itemParam.Param[(int)targetItem].ShopType == ShopType.CROPS)
                {
                    if (isFacilityHintText)
                    {
                        return string.Format(GameString.GetString("HINT13"), GameString.GetStringInSentence(targetItem.ToString()));
                    }
                    return string.Format(GameString.GetString("HINT0"), GameString.GetStringInSentence(targetItem.ToString()));
                }
                if(itemParam.Param[(int)targetItem].ShopType == ShopType.FLOWER)
                {
                    // The flower hint names the variety and seed taken from the static flower
                    // material table entry for this item.
                    FlowerBedSettingsBase.FlowerMaterial flowerMaterial = FlowerBedSettingsBase.FLOWER_MATERIAL[targetItem];
                    return string.Format(GameString.GetString("HINT_FLOWER2"), GameString.GetStringInSentence(flowerMaterial.Variety.ToString()),
                                        GameString.GetStringInSentence(flowerMaterial.Seed.ToString()));
                }
                if(itemParam.Param[(int)targetItem].ShopType == ShopType.MATERIAL)
                {
                    return string.Format(GameString.GetString("HINT_SCOOP"), GameString.GetStringInSentence(targetItem.ToString()));
                }
                if (itemParam.Param[(int)targetItem].ShopType == ShopType.MINERAL)
                {
                    return string.Format(GameString.GetString("HINT_MINERAL"), GameString.GetStringInSentence(targetItem.ToString()));
                }
                else if (itemParam.Param[(int)targetItem].FacilityId > -1)
                {
                    int facilityId = itemParam.Param[(int)targetItem].FacilityId;
                    GetFacilityInfoInFacilityId getFacility = new GetFacilityInfoInFacilityId(facilityId);
                    ItemList facilityItem = getFacility.GetItemList();
                    return string.Format(GameString.GetString("HINT7"), GameString.GetStringInSentence(targetItem.ToString()), GameString.GetStringInSentence(facilityItem.ToString()));
                }
                else if (itemParam.Param[(int)targetItem].ShopType == ShopType.FISH)
                {
                    // This branch also hides the hint sprite as a side effect, which the
                    // SHORTAGE_ORDER_ITEM fish branch then undoes.
                    m_HintSprite.gameObject.SetActive(false);
                    ItemList bait = OrderUserItem.GetBait(targetItem);
                    return string.Format(GameString.GetString("HINT_FISH2"), GameString.GetStringInSentence(targetItem.ToString()), GameString.GetStringInSentence(bait.ToString()));
                }
                // Reached when no category matches. Callers either set the null directly as text
                // or concatenate it, where it acts as an empty string.
                return null;
        }
    }
    
    /// <summary>
    /// With visibility false, only the icon is hidden and the counter is left alone. A negative
    /// count hides the counter border. Any count of zero or more, including the default 0, shows a
    /// red counter whose border width is 90 plus 15 per digit, so 120 gives 90 + 3 * 15 = 135. The
    /// color is reset to white so an earlier black silhouette does not carry over.
    /// </summary>
    private void SetTargetItem(bool visibility, ItemList item = ItemList.NONE, int count = 0)
    {
        if (!visibility)
        {
            m_TargetItemSprite.gameObject.SetActive(false);
            return;
        }

        if(count < 0)
        {
            m_TargetItemCounterBorder.gameObject.SetActive(false);
        }
        else
        {
            m_TargetItemCount.Color = Color.red;
            m_TargetItemCount.SetText(count.ToString());
            m_TargetItemCount.transform.parent.gameObject.SetActive(true);
            m_TargetItemCounterBorder.width = 90 + count.ToString().Length * 15;
        }

        m_TargetItemSprite.SetColor(Color.white);
        m_TargetItemSprite.SetSprite(item);
        m_TargetItemSprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same counter and color rules as SetTargetItem, but the icon is set from an image key string
    /// instead of an ItemList value.
    /// </summary>
    private void SetTargetItemByName(bool visibility, string key, int count = 0)
    {
        if (!visibility)
        {
            m_TargetItemSprite.gameObject.SetActive(false);
            return;
        }

        if(count < 0)
        {
            m_TargetItemCounterBorder.gameObject.SetActive(false);
        }
        else
        {
            m_TargetItemCount.Color = Color.red;
            m_TargetItemCount.SetText(count.ToString());
            m_TargetItemCount.transform.parent.gameObject.SetActive(true);
            m_TargetItemCounterBorder.width = 90 + count.ToString().Length * 15;
        }

        m_TargetItemSprite.SetColor(Color.white);
		m_TargetItemSprite.SetImage(key);
        m_TargetItemSprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Localizes each argument in place with GetStringInSentence, keeping the raw string when the
    /// lookup returns null, then formats the template. The caller's array is modified, and the
    /// template's placeholders must not go past the number of arguments, or string.Format throws.
    /// </summary>
    private void SetFormatText(TextMeshHelper font,string text,string[] items)
    {
        for (int i = 0; i < items.Length; i++)
        {
            string word = GameString.GetStringInSentence(items[i]);
            if (word != null)
            {
                items[i] = word;
            }
        }       
        font.SetText(string.Format(text, items));
    }
}
