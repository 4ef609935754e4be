/*
 * Runs the shop dialog. On each open it creates a ShopItemManager entry for each unlocked
 * shop-line item that has none yet and lays the entries out four to a shelf. It marks entries as
 * sold out, held in the box, or locked previews, and on button release it buys an item with coins,
 * rubies or event currency, or places an item the player already has in the box. StartOpen fills
 * the sold-out set and removes stale entries, then runs the _SetShopLineItemList coroutine. That
 * coroutine's callback adds preview, campaign and rod entries and calls SetShelf to stack the
 * shelves and set the scroll limit. Entries persist across opens in m_CurrentShopItems and the
 * per-shelf lists, so each step skips items it already built. FinishOpen picks an item for the
 * Akindo speech, and FinishClose saves the scroll offset and hides renderers that the next
 * StartOpen re-enables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
public class ShopDialog : DialogBase
{
    /// <summary>
    /// Assigned in Awake. CreateShopItem and the second campaign set-up instantiate from
    /// sInstance.m_ShopItemObj, so both need Awake to have run on this instance first.
    /// </summary>
    public static ShopDialog sInstance;
    private Vector3 m_InitMousePos;
    private bool m_isButtonPressed;
    /// <summary>
    /// Nine fixed building shelves, each filled up to four entries through its matching
    /// m_BuildingShelfNList. Placement always tries shelf 0 first, so a shelf only receives entries
    /// once every lower-numbered shelf holds four.
    /// </summary>
    public GameObject m_BuildingShelf0;
    public GameObject m_BuildingShelf1;
    public GameObject m_BuildingShelf2;
    public GameObject m_BuildingShelf3;
    public GameObject m_BuildingShelf4;
    public GameObject m_BuildingShelf5;
    public GameObject m_BuildingShelf6;
    public GameObject m_BuildingShelf7;
    public GameObject m_BuildingShelf8;
    public GameObject m_AnimalShelf0;
    public GameObject m_AnimalShelf1;
    public GameObject m_NyankoShelf;
    public GameObject m_TreeShelf;
    public GameObject m_ToolShelf;
    public GameObject m_DecoPartShelf;
    public GameObject m_DecoPartShelfBase;
    public GameObject m_SeasonShelf;
    public GameObject m_SeasonShelfBase;
    public GameObject m_FishingShelf;
    public GameObject m_FishingShelfBase;
    public GameObject m_SnoopyShelf;
    public GameObject m_SnoopyShelfBase;
    public GameObject m_FunassyiShelf;
    public GameObject m_FunassyiShelfBase;
    /// <summary>
    /// Sets the vertical order in SetShelf: each active element gets y = -350 times its rank among
    /// the active elements. SetShelf reads activeSelf on every slot, so all seven slots need an
    /// object assigned.
    /// </summary>
    public GameObject[] m_Shelfs = new GameObject[7];
    /// <summary>
    /// A single centred slot, used only by the Nyanko shelf, which holds one entry.
    /// </summary>
    private Vector3[] m_ShelfPosition1 = new Vector3[]{new Vector3(0,0,-1.0f)};
    private Vector3[] m_ShelfPosition2 = new Vector3[]{new Vector3(-120,0,-1.0f),new Vector3(120,0,-1.0f)};
    private Vector3[] m_ShelfPosition3 = new Vector3[]{new Vector3(-300,0,-1.0f),new Vector3(0,0,-1.0f),new Vector3(300,0,-1.0f)};
    /// <summary>
    /// Four slots 240 units apart (x = -360, -120, 120, 360). Every four-wide shelf picks its slot
    /// from the current entry count or slot counter, so that index has to stay within 0..3.
    /// </summary>
    private Vector3[] m_ShelfPosition4 = new Vector3[]{new Vector3(-360,0,-1.0f),new Vector3(-120,0,-1.0f),new Vector3(120,0,-1.0f),new Vector3(360,0,-1.0f)};
    /// <summary>
    /// Entries placed on the fixed building shelves. SetShelf shows a shelf only while its list is
    /// non-empty, and NextObjectDestroy removes preview entries from whichever list holds them.
    /// </summary>
    private List<ShopItemManager> m_BuildingShelf0List = new List<ShopItemManager>();
    private List<ShopItemManager> m_BuildingShelf1List = new List<ShopItemManager>();
    private List<ShopItemManager> m_BuildingShelf2List = new List<ShopItemManager>();
    private List<ShopItemManager> m_BuildingShelf3List = new List<ShopItemManager>();
    private List<ShopItemManager> m_BuildingShelf4List = new List<ShopItemManager>();
    private List<ShopItemManager> m_BuildingShelf5List = new List<ShopItemManager>();
    private List<ShopItemManager> m_BuildingShelf6List = new List<ShopItemManager>();
    private List<ShopItemManager> m_BuildingShelf7List = new List<ShopItemManager>();
    private List<ShopItemManager> m_BuildingShelf8List = new List<ShopItemManager>();
    private List<ShopItemManager> m_AnimalShelf0List = new List<ShopItemManager>();
    private List<ShopItemManager> m_AnimalShelf1List = new List<ShopItemManager>();
    private List<ShopItemManager> m_NyankoShelfList = new List<ShopItemManager>();
    private List<ShopItemManager> m_TreeShelfList = new List<ShopItemManager>();
    private List<ShopItemManager> m_ToolShelfList = new List<ShopItemManager>();
    /// <summary>
    /// Every deco entry on any deco shelf. While its count is below four, DecoShelfSet still places
    /// into the fixed m_DecoPartShelf instead of a clone.
    /// </summary>
    private List<ShopItemManager> m_DecoPartShelfList = new List<ShopItemManager>();
    /// <summary>
    /// Deco shelf transforms in top-to-bottom order: the fixed shelf first, then clones of
    /// m_DecoPartShelfBase. StartOverDecoShelfSet indexes this list by shelf number, and SetShelf
    /// stacks it after the other shelves.
    /// </summary>
    private List<Transform> m_DecoShelfList = new List<Transform>();
    /// <summary>
    /// Every season entry plus non-season entries that are in the box. NonSeasonDecoDestroy removes
    /// entries whose item left the box, and StartOverSeasonShelfSet re-packs the rest.
    /// </summary>
    private List<ShopItemManager> m_SeasonPartShelfList = new List<ShopItemManager>();
    private List<Transform> m_SeasonShelfList = new List<Transform>();
    private List<ShopItemManager> m_FishingPartShelfList = new List<ShopItemManager>();
    private List<Transform> m_FishingShelfList = new List<Transform>();
    private List<ShopItemManager> m_SnoopyPartShelfList = new List<ShopItemManager>();
    private List<Transform> m_SnoopyShelfList = new List<Transform>();
    private List<ShopItemManager> m_FunassyiPartShelfList = new List<ShopItemManager>();
    private List<Transform> m_FunassyiShelfList = new List<Transform>();
    public TextMeshHelper m_BuildingLabelText;
    public TextMeshHelper m_AnimalLabelText;
    public TextMeshHelper m_NyankoLabelText;
    public TextMeshHelper m_TreeLabelText;
    public TextMeshHelper m_DecaPartLabelText;
    public TextMeshHelper m_ReccomendLabelText;
    public TextMeshHelper m_FishingRodLabelText;
    /// <summary>
    /// Next preview targets found by NextBuildingCheck, NextAnimalCheck and NextTreeCheck. NONE
    /// means there is nothing to preview, and SetNextUnlock reads these after NextCheck has run.
    /// </summary>
    private ItemList m_NextUnlockBuilding = ItemList.NONE;
    private ItemList m_SushiShopUnlockBuilding = ItemList.NONE;
    private ItemList m_NextUnlockAnimal = ItemList.NONE;
    private ItemList m_NextUnlockShack = ItemList.NONE;
    private ItemList m_NextUnlockTree = ItemList.NONE;
    /// <summary>
    /// The item currently shown as a preview in each category. SetNextUnlock creates a new preview
    /// only when the target differs from this value, so repeated opens do not stack duplicates. The
    /// matching ShopManager field below holds the entry that NextObjectDestroy removes.
    /// </summary>
    private ItemList m_NowDisplayNextBuilding = ItemList.NONE;
    private ItemList m_SushiShopNowDisplayNextBuilding = ItemList.NONE;
    private ItemList m_NowDisplayNextAnimal = ItemList.NONE;
    private ItemList m_NowDisplayNextShack = ItemList.NONE;
    private ItemList m_NowDisplayNextTree = ItemList.NONE;
    private ShopItemManager m_NowDisplayNextBuildingShopManager;
    private ShopItemManager m_SushiShopNowDisplayNextBuildingShopManager;
    private ShopItemManager m_NowDisplayNextAnimalShopManager;
    private ShopItemManager m_NowDisplayNextShackShopManager;
    private ShopItemManager m_NowDisplayNextTreeShopManager;
    /// <summary>
    /// All DECORATION items named anywhere in the level table, rebuilt by each UnlockDecoCreate
    /// call at level 10 or more.
    /// </summary>
    private List<ItemList> m_LockDecoList = new List<ItemList>();
    /// <summary>
    /// Items that already have a deco or season entry. UnlockDecoCreate and _SetShopLineItemList
    /// skip these, and DecoUISet removes an item once its preview becomes a real entry.
    /// </summary>
    private List<ItemList> m_DisplayDecoList = new List<ItemList>();
    /// <summary>
    /// Preview entries still waiting for their item to unlock. DecoUISet promotes unlocked ones
    /// into m_CurrentShopItems, and the re-pack methods place the remaining ones after all unlocked
    /// entries.
    /// </summary>
    private List<ShopItemManager> m_LockDecoShopManagerList = new List<ShopItemManager>();
    /// <summary>
    /// Slot counters (0..3) for the newest cloned shelf of each kind. A value of 0 once the fixed
    /// shelf is full means the next entry starts a new clone. Worked: after four deco entries the
    /// counter has gone 0, 1, 2, 3 and wrapped to 0, so the fifth entry instantiates a second shelf
    /// and takes slot 0.
    /// </summary>
    private int m_DecoPartCount;
    private int m_FishingCount;
    private int m_SeasonCount;
    private int m_ShelfCount;
    /// <summary>
    /// Renderers found under active children in FinishOpen. FinishClose disables them, and the next
    /// StartOpen callback re-enables them.
    /// </summary>
    private List<Renderer> m_EnableMeshRender = new List<Renderer>();
    /// <summary>
    /// The shelf that receives the next entry once the fixed shelf of that kind is full. It is set
    /// whenever a clone is created.
    /// </summary>
    private Transform m_TargetDecoShelf;
    private Transform m_TargetSeasonShelf;
    private Transform m_TargetFishingShelf;
    private Transform m_TargetSnoopyShelf;
    private Transform m_TargetFunassyiShelf;
    private List<ItemList> m_LockFishingList = new List<ItemList>();
    /// <summary>
    /// Rod items already on the fishing shelves. SetFishingItem skips these, so reopening the shop
    /// adds only rods that were newly unlocked.
    /// </summary>
    private List<ItemList> m_DisplayFishingList = new List<ItemList>();
    /// <summary>
    /// Campaign items that already have an entry. Together with the keyed dictionaries below, this
    /// lets the campaign set-up refresh existing entries instead of creating new ones on every
    /// open.
    /// </summary>
    private List<ItemList> m_RecommendSnoopyList = new List<ItemList>();
    private List<ItemList> m_RecommendFunassyiList = new List<ItemList>();
    /// <summary>
    /// Every entry made by CreateShopItem. SpriteLoad walks this list to hide sprites on close and
    /// show them again on open.
    /// </summary>
    private List<ShopItemManager> m_ShopSpriteList = new List<ShopItemManager>();
    public Transform m_ShopItemList;
    public ShopItemManager m_ShopItemObj;
    public GameObject[] m_ItemLists = new GameObject[22];
    /// <summary>
    /// Real (non-preview) shop entries. Every value added in this file is false, so only the keys
    /// matter. The re-pack methods use membership here to tell unlocked entries from locked
    /// previews, and NonSeasonDecoDestroy prunes this dictionary.
    /// </summary>
    public Dictionary<ShopItemManager, bool> m_CurrentShopItems = new Dictionary<ShopItemManager, bool>();
    /// <summary>
    /// Campaign entries keyed by item, so reopening the shop reuses the same ShopItemManager. The
    /// next dictionary does the same for the second campaign.
    /// </summary>
    public Dictionary<ItemList, ShopItemManager> m_SnoopyShopItems = new Dictionary<ItemList, ShopItemManager>();
    public Dictionary<ItemList, ShopItemManager> m_FunassyiShopItems = new Dictionary<ItemList, ShopItemManager>();
    public GameObject m_BoxLists;
    public exSpriteBorder[] m_Tabs = new exSpriteBorder[5];
    public exSpriteBorder m_BoxTab;
    public int m_NyankoPrice;
    /// <summary>
    /// Items to show as sold out. ShopLineItemCountCheck clears and refills this set at the start
    /// of every open, and DecoUISet then applies it to the entries.
    /// </summary>
    private HashSet<ItemList> m_soldOutItemList = new HashSet<ItemList>();
    /// <summary>
    /// Cleared in Open together with the shown flag, so both describe only the current opening.
    /// </summary>
    private Dictionary<int, int> m_SuccessionInfo = new Dictionary<int, int>();
    public Dictionary<int, int> SuccessionInfo { get { return this.m_SuccessionInfo; } }
    private bool m_HasSuccessionDialogShown = false;
    public bool HashSuccessionDialogShown
    {
        get { return this.m_HasSuccessionDialogShown; }
        set { this.m_HasSuccessionDialogShown = value; }
    }
    /// <summary>
    /// Resets the static m_BuyExtendShop flag, which outlives any one dialog instance.
    /// </summary>
    public static void ResetStaticValues()
    {
        ShopDialog.m_BuyExtendShop = false;
    }
    public TextMeshHelper[] m_TabsCountFont = new TextMeshHelper[5];
    public GameObject[] m_TabsBadge = new GameObject[5];
    public GameObject m_CloseButton;
    public ShopItemManager m_ShopItem;
    public Transform m_ShopItemBox;
    public GameObject m_GetItem;
    /// <summary>
    /// Cleared at the start of each ButtonReleased and set once a purchase goes through. It is
    /// passed to the tutorial together with the box-placement flag.
    /// </summary>
    private bool m_PurchaseFlag;
    /// <summary>
    /// The item whose speech panel is open. The purchase and fishing buttons act on it, and
    /// AkindoSpeechOff resets it to NONE.
    /// </summary>
    private ItemList m_SelectItem;
    /// <summary>
    /// Fixed reference items. NextCheck looks for the next building, animal or tree only while the
    /// player level is below the unlock level of the matching item here.
    /// </summary>
    private ItemList m_LastBuilding = ItemList.ODENSTAND;
    private ItemList m_LastAnimal = ItemList.PIG;
    private ItemList m_LastShack = ItemList.PIGPEN;
    private ItemList m_LastTree = ItemList.COCONUT;
    public ShopAkindo m_AkindoSpeech;
    [SerializeField]
    private DialogTabJumper m_SnoopyCampaignTabJumber;
    [SerializeField]
    private TextMeshHelper m_SnoopyCampaignEndDate;
    [SerializeField]
    private DialogTabJumper m_FunassyiCampaignTabJumber;
    [SerializeField]
    private TextMeshHelper m_FunassyiCampaignEndDate;
    /// <summary>
    /// True while the Akindo speech is shown. Opened skips its limit checks while this is set.
    /// </summary>
    private bool m_AkindoSpeechFlag;
    /// <summary>
    /// Scroll offset saved in FinishClose and restored in the StartOpen callback, so the list
    /// reopens where it was left. SetScrollPosition also writes it.
    /// </summary>
    private Vector3 scrollPosition = Vector3.zero;
    /// <summary>
    /// The item FinishOpen picked for the Akindo speech. The purchase button falls back to it when
    /// nothing is selected.
    /// </summary>
    private ItemList m_LostItem;
    /// <summary>
    /// Set after a successful EXTENDSHOP purchase. It is cleared in the StartOpen callback and by
    /// ResetStaticValues.
    /// </summary>
    public static bool m_BuyExtendShop;
    /// <summary>
    /// Guards against a second rod purchase while one is being handled. Every path through
    /// FishingBuyButton leaves it false again, and FishingBackButton also clears it.
    /// </summary>
    private bool m_BuyButtonTouchFlag;
    /// <summary>
    /// Registers the singleton and records each header tab's original local position. StartOpen
    /// offsets the tabs from these saved positions on every open, so the shifts never add up.
    /// </summary>
    private void Awake()
    {
        sInstance = this;
        Transform tabtop = base.transform.FindChild("Header/TabTop");
        if (tabtop != null)
        {
            this.m_TabtopPos = tabtop.localPosition;
        }
        tabtop = base.transform.FindChild("Header/TabNyanko");
        if (tabtop != null)
        {
            this.m_TabNyankoPos = tabtop.localPosition;
        }
        tabtop = base.transform.FindChild("Header/TabRecommend");
        if (tabtop != null)
        {
            this.m_TabRecommendPos = tabtop.localPosition;
        }
        tabtop = base.transform.FindChild("Header/TabDecopart");
        if (tabtop != null)
        {
            this.m_TabDecopartPos = tabtop.localPosition;
        }
    }
    private Vector3 m_TabtopPos;
    private Vector3 m_TabNyankoPos;
    private Vector3 m_TabRecommendPos;
    private Vector3 m_TabDecopartPos;
    /// <summary>
    /// The entry whose rod is being bought. It is marked SoldOut and cleared once the purchase
    /// completes, either by coins in ButtonReleased or by rubies in UseRubyResult.
    /// </summary>
    private ShopItemManager m_SelectedItemManager;
    public static void SetNextOpenTab(ShopType tab)
    {
        if (sInstance == null)
        {
            return;
        }
    }
    /// <summary>
    /// Prepares the shop before it is shown. The synchronous part restores sprites, stops fishing,
    /// refreshes campaign data and labels, removes stale preview and non-season entries, and
    /// refills the sold-out set. The rest runs in the callback after _SetShopLineItemList has
    /// created the entries, because that work places previews after the real entries and lays out
    /// the shelves.
    /// </summary>
    protected override void StartOpen()
    {
        System.Action onFinish = null;
        int index = 0;
        // Shows the entry sprites again that the previous FinishClose hid.
        this.SpriteLoad(false);
        FishingController.AbortFishing();
        TouchController.SetRubyRubyPurchaseFlag(false);
        CampaignDecoPartsController.CheckSnoopyDecoparts();
        CampaignDecoPartsController.CheckFunassyiDecoparts();
        this.UISet();
        // Previews whose item is now unlocked are destroyed before any new entries are created, so
        // the real entry does not appear next to its old preview.
        this.NextObjectDestroy();
        // The sold-out set has to be filled here, before the callback's DecoUISet applies it.
        this.ShopLineItemCountCheck();
        this.NonSeasonDecoDestroy();
        {
            // Order matters: the Next* checks choose preview targets, the campaign and preview
            // entries are added, SetShelf stacks the shelves, and DecoUISet promotes unlocked
            // previews, applies sold-out and held states and re-packs the deco and season shelves.
            onFinish = () =>
            {
                this.NextCheck();
                this.SetUpSnoopyDecoparts();
                this.SetUpFunassyiDecoparts();
                this.SetNextUnlock();
                this.SetShelf();
                this.DecoUISet();
                this.AkindoSpeechOff();
                TutorialController.OnOpenShopDialog();
                m_BuyExtendShop = false;
                UIController.ShopBadgeOff(UIController.BadgeType.NORMAL);
                this.m_ScrollObj.transform.localPosition = this.scrollPosition;
                // Renderers disabled by FinishClose are switched back on. Destroyed ones compare
                // equal to null and are skipped.
                for (int i = 0; i < this.m_EnableMeshRender.Count; i++)
                {
                    if (this.m_EnableMeshRender[i] != null)
                    {
                        this.m_EnableMeshRender[i].enabled = true;
                    }
                }
                // UI調整：ここから
                Vector2 scale =new Vector3(1.7f,1.3f);
                Vector3 pos = Vector3.zero;
                // Each tab moves right by 40 units per rank from its Awake position: TabTop +40,
                // TabNyanko +80, TabRecommend +120, TabDecopart +160. All four boards get the same
                // 1.7 by 1.3 scale.
                float intervalx = -40.0f;
                exSprite sprite = null;
                // Each tab starts from the position stored in Awake, not its current one, so
                // opening the shop again does not push the tabs further right.
                Transform tabtop = base.transform.FindChild("Header/TabTop");
                if (tabtop != null)
                {
                    pos = this.m_TabtopPos;
                    pos.x = pos.x-intervalx*1;
                    tabtop.localPosition = pos;
                    sprite = tabtop.FindChild("Board").GetComponent<exSprite>();
                    sprite.scale=scale;
                }
                tabtop = base.transform.FindChild("Header/TabNyanko");
                if (tabtop != null)
                {
                    pos = this.m_TabNyankoPos;
                    pos.x = pos.x-intervalx*2;
                    tabtop.localPosition = pos;
                    sprite = tabtop.FindChild("Board").GetComponent<exSprite>();
                    sprite.scale=scale;
                    if (tabtop != null)
                    {
                        TextMesh catNyankoText = tabtop.FindChild("Text").GetComponent<TextMesh>();
                        if (catNyankoText != null)
                        {
                            catNyankoText.text = GameString.GetString("SHOP_SHORTCUT_CAT");
                        }
                    }
                }
                tabtop = base.transform.FindChild("Header/TabRecommend");
                if (tabtop != null)
                {
                    pos = this.m_TabRecommendPos;
                    pos.x = pos.x-intervalx*3;
                    tabtop.localPosition = pos;
                    sprite = tabtop.FindChild("Board").GetComponent<exSprite>();
                    sprite.scale=scale;
                }
                tabtop = base.transform.FindChild("Header/TabDecopart");
                if (tabtop != null)
                {
                    pos = this.m_TabDecopartPos;
                    pos.x = pos.x-intervalx*4;
                    tabtop.localPosition = pos;
                    sprite = tabtop.FindChild("Board").GetComponent<exSprite>();
                    sprite.scale=scale;
                }
                // UI調整：ここまで
                if (EventController.IS_ACTIVE_SNOOPY_DECOPARTS && 10 <= PlayerController.GetLevel() && !PrefsAccessor.HasSnoopyDecoPartsRecommended())
                {
                    // The first time the campaign is active while the player is at level 10 or
                    // more, the preference is recorded and an auto-scroll is requested. Later
                    // opens only show the jumper.
                    PrefsAccessor.EnableSnoopyDecoPartsRecommended();
                    m_SnoopyCampaignTabJumber.RequestAutoScroll();
                }
                // The jumper is shown at a fixed header position only while the campaign runs and
                // the player is at level 10 or more; otherwise it is hidden.
                if (EventController.IS_ACTIVE_SNOOPY_DECOPARTS && 10 <= PlayerController.GetLevel())
                {
                    m_SnoopyCampaignTabJumber.gameObject.SetActive(true);
                    m_SnoopyCampaignTabJumber.transform.localPosition = new Vector3(230.0f, 20.0f, -0.1f);
                }
                else
                {
                    m_SnoopyCampaignTabJumber.gameObject.SetActive(false);
                }

                // The second campaign's jumper follows the same first-time auto-scroll and
                // visibility rules, at the same position.
                if (EventController.IS_ACTIVE_FUNASSYI_DECOPARTS && 10 <= PlayerController.GetLevel() && !PrefsAccessor.HasFunassyiDecoPartsRecommended())
                {
                    PrefsAccessor.EnableFunassyiDecoPartsRecommended();
                    m_FunassyiCampaignTabJumber.RequestAutoScroll();
                }
                if (EventController.IS_ACTIVE_FUNASSYI_DECOPARTS && 10 <= PlayerController.GetLevel())
                {
                    m_FunassyiCampaignTabJumber.gameObject.SetActive(true);
                    m_FunassyiCampaignTabJumber.transform.localPosition = new Vector3(230.0f, 20.0f, -0.1f);
                }
                else
                {
                    m_FunassyiCampaignTabJumber.gameObject.SetActive(false);
                }

            };
        }
        // Entry creation runs as a coroutine spread over frames, and onFinish runs after the last
        // entry. Nothing earlier in this method can depend on the callback's work.
        this.SetShopLineItemList(onFinish);
    }

    /// <summary>
    /// Clears the succession info and its shown flag every time the dialog opens.
    /// </summary>
    protected override void Open()
    {
        this.m_SuccessionInfo.Clear();
        this.m_HasSuccessionDialogShown = false;
    }
    /// <summary>
    /// Finds the silo item with the lowest unlock level that the player has neither on the field
    /// nor in inventory, and offers it through the Akindo speech. It then collects the renderers
    /// that are toggled on close and reopen.
    /// </summary>
    protected override void FinishOpen()
    {
        GameController.CameraFarOff();
        this.m_LostItem = ItemList.NONE;
        // A sentinel above any unlock level. The strict < below keeps the first table entry among
        // equal levels. Worked: candidates at levels 3, 1 and 1 in table order pick the first
        // level-1 item.
        int level = 10000;
        ItemListParam param = GameController.sInstance.m_ItemList;
        for (int i=0;i<param.Param.Length;i++)
        {
            // A candidate has none on the field, none in inventory, the DEFAULT shop type, the
            // silo flag, and an unlock level at or below the player's dummy level.
            if (GameController.GetFieldItemCount(param.Param[i].ObjectName) == 0
                && PlayerController.GetItemCount(param.Param[i].ObjectName) == 0
                && param.Param[i].ShopType == ShopType.DEFAULT
                && param.Param[i].IsSiloItem == true
                && param.Param[i].UnLockLevel <= PlayerController.GetDummyLevel()
                && param.Param[i].UnLockLevel < level)
            {
                this.m_LostItem = param.Param[i].ObjectName;
                level = param.Param[i].UnLockLevel;
            }
        }
        if (this.m_LostItem != ItemList.NONE)
        {
            this.m_AkindoSpeech.gameObject.SetActive(true);
            this.m_AkindoSpeechFlag = true;
            switch (this.m_LostItem)
            {
                // WHEAT and ASTRAGALUS use the speech's Present mode; any other lost item is
                // offered in Purchase mode.
                case ItemList.WHEAT:
                case ItemList.ASTRAGALUS:
                    this.m_AkindoSpeech.SetUI(this.m_LostItem, AkindoShopType.Present);
                    break;
                default:
                    this.m_AkindoSpeech.SetUI(this.m_LostItem, AkindoShopType.Purchase);
                    break;
            }
        }
        // Rebuilt from scratch, so renderers from an earlier opening are not kept.
        this.m_EnableMeshRender.Clear();
        this.UpdateMeshRender(base.transform);
    }
    /// <summary>
    /// The limit checks run only when FinishOpen did not open the Akindo speech.
    /// </summary>
    protected override void Opened()
    {
        this.CheckTouch();
        if (!this.m_AkindoSpeechFlag)
        {
            this.UpdateReverb();
            this.OverLimitCheck();
        }
    }
    /// <summary>
    /// Runs as the dialog starts closing: each unlocked shop-line item is removed from the new-item
    /// list, and the camera far setting is switched back on.
    /// </summary>
    protected override void StartClose()
    {
        GameController.CameraFarOn();
        foreach (ItemList item in PlayerController.GetUnlockedShopLineItemList())
        {
            PlayerController.RemoveNewShopItemList(item);
        }
    }
    protected override void Close()
    {
    }
    /// <summary>
    /// Saves the scroll offset for the next open, disables the renderers collected in FinishOpen,
    /// and hides entry sprites through SpriteLoad(true).
    /// </summary>
    protected override void FinishClose()
    {
        TutorialController.OnCloseShopDialog();
        this.scrollPosition = this.m_ScrollObj.transform.localPosition;
        for (int i = 0; i < this.m_EnableMeshRender.Count; i++)
        {
            if (this.m_EnableMeshRender[i] != null)
            {
                this.m_EnableMeshRender[i].enabled = false;
            }
        }
        int index = 0;
        this.SpriteLoad(true);
    }
    /// <summary>
    /// Dispatches on the released button's GameObject name. Named buttons handle closing,
    /// purchasing and the fishing panels. Any other name is treated as an item icon whose parent
    /// ShopItemManager supplies the selection. After the switch the button scale is reset and the
    /// tutorial is told the button, the item, and whether a purchase or box placement happened.
    /// </summary>
    public override void ButtonReleased(ButtonManager iButton)
    {
        ItemListParam param = GameController.sInstance.m_ItemList;
        ItemList itemName = ItemList.NONE;
        bool faunaBoxFlag = false;
        this.m_PurchaseFlag = false;
        // Fetched once for the tool and animal cases. Its m_IsPushOkButton flag blocks a second
        // ruby request while one is pending.
        UseRubyDialog useYubyDialog = UIController.GetDialog<UseRubyDialog>("DialogUseRuby");
        switch (iButton.name)
        {
            case "CatParent":
                Akindo cat = iButton.GetComponent<Akindo>();
                if (cat != null)
                {
                    cat.TapAction();
                }
                SoundManager.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
                break;
            case "CloseButton":
                // While the speech is open, the close button only dismisses it; a second press
                // closes the dialog.
                if (m_IsAkindoSpeechOpen())
                {
                    AkindoSpeechOff();
                }
                else
                {
                    UIController.CloseDialog(base.name);
                }
                break;
            case "PurchaseButton":
                // When nothing is selected but FinishOpen found a lost item, the purchase button
                // buys that item.
                itemName = this.m_SelectItem;
                if (this.m_SelectItem == ItemList.NONE && this.m_LostItem != ItemList.NONE)
                {
                    itemName = this.m_LostItem;
                }
                switch (itemName.ToString())
                {
                    case "NYANKO":
                        // AddMoney with a negative amount reports whether the charge succeeded. On
                        // success the dummy balance is charged the same amount, and a usage log is
                        // sent only for a non-zero price.
                        if (PlayerController.AddMoney(-1 * GameController.GetCoinPrice(ItemList.NYANKO)))
                        {
                            PlayerController.AddDummyMoney(-1 * GameController.GetCoinPrice(ItemList.NYANKO), true);
                            if (GameController.GetCoinPrice(ItemList.NYANKO) != 0)
                            {
                                WebRequest.sInstance.sendUseMoneyActionLog(GameController.GetCoinPrice(ItemList.NYANKO), itemName.ToString());
                            }
                            GameController.sInstance.NyankoPurchase();
                            UIController.CloseDialog(base.name);
                            this.m_PurchaseFlag = true;
                        }
                        else
                        {
                            // The shortage shown is the absolute difference. Worked: 300 coins
                            // against a price of 500 gives -200, shown as 200.
                            int lostMoney = PlayerController.GetMoney() - GameController.GetCoinPrice(ItemList.NYANKO);
                            Dictionary<string, int> arg = new Dictionary<string, int>();
                            arg.Add("LostMoney", Mathf.Abs(lostMoney));
                            UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, arg, null);
                        }
                        PlayerController.RemoveNewShopItemList(ItemList.NYANKO);
                        break;
                    case "EXTENDSHOP":
                        if (PlayerController.AddMoney(-1 * GameController.GetCoinPrice(ItemList.EXTENDSHOP)))
                        {
                            PlayerController.AddDummyMoney(-1 * GameController.GetCoinPrice(ItemList.EXTENDSHOP), true);
                            if (GameController.GetCoinPrice(ItemList.EXTENDSHOP) != 0)
                            {
                                WebRequest.sInstance.sendUseMoneyActionLog(GameController.GetCoinPrice(ItemList.EXTENDSHOP), itemName.ToString());
                            }
                            // Raises the shop level and sets the static m_BuyExtendShop flag. The
                            // flag stays set until the next StartOpen callback or
                            // ResetStaticValues.
                            ShopLevelController.AddShopLevel();
                            GameController.sInstance.ShopExtendPurchase();
                            UIController.CloseDialog(base.name);
                            m_BuyExtendShop = true;
                            this.m_PurchaseFlag = true;
                        }
                        else
                        {
                            int lostMoney = PlayerController.GetMoney() - GameController.GetCoinPrice(ItemList.EXTENDSHOP);
                            Dictionary<string, int> arg = new Dictionary<string, int>();
                            arg.Add("LostMoney", Mathf.Abs(lostMoney));
                            UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, arg, null);
                        }
                        break;

                        case "CHICKEN":
                    case "BEE":
                    case "COW":
                    case "PIG":
                        // If a ruby request is already pending, the method returns at once. This
                        // also skips RemoveNewShopItemList, the scale reset and the tutorial call
                        // at the end.
                        if (useYubyDialog.m_IsPushOkButton) { return; }
                        PurchaseAnimal(itemName.ToString());
                        break;
                    // Tools are paid with rubies. The ruby dialog is marked as pending and given
                    // the tool, the count and the use type, and then WebRequest.CheckRuby is sent
                    // with the item's ruby price.
                    case "AX":
                        if (useYubyDialog.m_IsPushOkButton) { return; }
                        if (useYubyDialog != null)
                        {
                            useYubyDialog.m_IsPushOkButton = true;
                            useYubyDialog.m_TargetItemList.Clear();
                            useYubyDialog.m_TargetItemList.Add(ItemList.AX);
                            useYubyDialog.m_ToolCount = 1;
                            useYubyDialog.m_UseRubyType = UseRubyType.shortage_tools;
                            int ruby = GameController.GetRubyPrice(itemName);
                            WebRequest.sInstance.CheckRuby(UseRubyType.shortage_tools.ToString(), ruby.ToString(), ItemList.AX);
                        }
                        break;
                    case "PICKAX":
                        if (useYubyDialog.m_IsPushOkButton) { return; }
                        if (useYubyDialog != null)
                        {
                            useYubyDialog.m_IsPushOkButton = true;
                            useYubyDialog.m_TargetItemList.Clear();
                            useYubyDialog.m_TargetItemList.Add(ItemList.PICKAX);
                            useYubyDialog.m_ToolCount = 1;
                            useYubyDialog.m_UseRubyType = UseRubyType.shortage_tools;
                            int ruby = GameController.GetRubyPrice(itemName);
                            WebRequest.sInstance.CheckRuby(UseRubyType.shortage_tools.ToString(), ruby.ToString(), ItemList.PICKAX);
                        }
                        break;
                    // The 10-pack cases store the base tool with a count of 10 in the ruby dialog,
                    // but pass the pack item (AX10, PICKAX10) to the price lookup and to
                    // CheckRuby.
                    case "AX10":
                        if (useYubyDialog.m_IsPushOkButton) { return; }
                        if (useYubyDialog != null)
                        {
                            useYubyDialog.m_IsPushOkButton = true;
                            useYubyDialog.m_TargetItemList.Clear();
                            useYubyDialog.m_TargetItemList.Add(ItemList.AX);
                            useYubyDialog.m_ToolCount = 10;
                            useYubyDialog.m_UseRubyType = UseRubyType.shortage_tools;
                            int ruby = GameController.GetRubyPrice(itemName);
                            WebRequest.sInstance.CheckRuby(UseRubyType.shortage_tools.ToString(), ruby.ToString(), ItemList.AX10);
                        }
                        break;
                    case "PICKAX10":
                        if (useYubyDialog.m_IsPushOkButton) { return; }
                        if (useYubyDialog != null)
                        {
                            useYubyDialog.m_IsPushOkButton = true;
                            useYubyDialog.m_TargetItemList.Clear();
                            useYubyDialog.m_TargetItemList.Add(ItemList.PICKAX);
                            useYubyDialog.m_ToolCount = 10;
                            useYubyDialog.m_UseRubyType = UseRubyType.shortage_tools;
                            int ruby = GameController.GetRubyPrice(itemName);
                            WebRequest.sInstance.CheckRuby(UseRubyType.shortage_tools.ToString(), ruby.ToString(), ItemList.PICKAX10);
                        }
                        break;
                    default:
                        // Every other item branches on its table row, indexed by the enum value:
                        // silo items, buildings, boxed items to place, event items, items priced
                        // -1, and plain coin items.
                        int money = GameController.GetCoinPrice(itemName);
                        Debug.Log("This Item's ShopType: " + param.Param[(int)itemName].ShopType);
                        // Silo items are charged once and add three to inventory. Each of the
                        // three pickup icons is spawned under the shutter icon at the UI camera's
                        // position.
                        if(param.Param[(int)itemName].IsSiloItem == true)
                        {
                            if (PlayerController.AddMoney(-1 * money))
                            {
                                PlayerController.AddDummyMoney(-1 * money, true);
                                if (money != 0)
                                {
                                    WebRequest.sInstance.sendUseMoneyActionLog(money, itemName.ToString());
                                }
                                PlayerController.AddItemCount(itemName, 3);
                                for (int j = 0; j < 3; j++)
                                {
                                    GameObject item = (GameObject)GameObject.Instantiate(this.m_GetItem);
                                    item.transform.parent = UIController.sInstance.m_ShutterIcon;
                                    item.transform.position = TouchController.sInstance.m_UICamera.transform.position;
                                    // Each icon is offset by up to 100 units in x and y and
                                    // stacked in z by its index (0, 1, 2), so the three do not sit
                                    // exactly on top of each other.
                                    float resa = UnityEngine.Random.Range(-100f, 100f);
                                    float resb = UnityEngine.Random.Range(-100f, 100f);
                                    item.transform.localPosition = new Vector3((float)(item.transform.localPosition.x + resa), (float)(item.transform.localPosition.y + resb), 1.0f * j);
                                    item.GetComponent<UIGetItemAnimation>().SetItemSprite(itemName);
                                    this.m_PurchaseFlag = true;

                                }
                                SoundManager.GetInstance().Play(SoundManager.SE.Casher);
                                UIController.CloseDialog(base.name);
                            }
                            else
                            {
                                int lostMoney = PlayerController.GetMoney() - money;
                                Dictionary<string, int> arg = new Dictionary<string, int>();
                                arg.Add("LostMoney", Mathf.Abs(lostMoney));
                                UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, arg, null);
                            }
                            
                        }else if (param.Param[(int)itemName].ShopType == ShopType.BUILDING &&
                            itemName.ToString() != "FIELD")
                        {
                            // Buildings other than FIELD are not charged here; ItemPurchase takes
                            // over once the player has enough money and a free cat. Money is
                            // checked first, so a player short of both money and cats sees the
                            // money shortage caution.
                            if (PlayerController.GetMoney() >= money &&
                                PlayerController.GetFreeCatCount() > 0)
                            {
                                GameController.sInstance.ItemPurchase(itemName);
                                UIController.CloseDialog(base.name);
                                this.m_PurchaseFlag = true;
                            }
                            else if (PlayerController.GetMoney() < money)
                            {
                                int lostMoney = PlayerController.GetMoney() - money;
                                Dictionary<string, int> arg = new Dictionary<string, int>();
                                arg.Add("LostMoney", Mathf.Abs(lostMoney));
                                UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, arg, null);
                            }
                            else if (PlayerController.GetFreeCatCount() < 1)
                            {
                                UIController.OpenCatEmptyDialog();
                            }
                        }
                        else
                        {
                            // A decoration, season or non-season item, or FIELD, that the player
                            // already has in the box is placed from the box instead of bought.
                            // faunaBoxFlag reports this to the tutorial.
                            if ((param.Param[(int)itemName].ShopType == ShopType.DECORATION || param.Param[(int)itemName].ShopType == ShopType.SEASON || param.Param[(int)itemName].ShopType == ShopType.NONSEASON || param.Param[(int)itemName].ObjectName == ItemList.FIELD) &&
                                PlayerController.InBox(param.Param[(int)itemName].ObjectName) == true)
                            {
                                GameController.sInstance.ItemReposit(itemName);
                                UIController.CloseDialog(base.name);
                                faunaBoxFlag = true;
                            }
                            else
                            {
                                // Season items with an event id are priced in event currency
                                // instead of coins. Only event ids 1 and 2 are handled; any other
                                // id does nothing.
                                if (param.Param[(int)itemName].ShopType == ShopType.SEASON && param.Param[(int)itemName].EventId > 0)
                                {
                                    // 何らかのイベント用アイテム
                                    int eventId = GameController.GetEventId(itemName);
                                    money = GameController.GetEventCurrencyPrice(itemName);
                                    switch (eventId)
                                    {
                                        // Event 1 checks the balance of that event's currency and
                                        // shows the event-currency shortage caution when it is too
                                        // low.
                                        case 1:
                                            // Campaign1
                                            if (EventController.GetEventCurrency(eventId) >= money)
                                            {
                                                GameController.sInstance.ItemPurchase(itemName);
                                                UIController.CloseDialog(base.name);
                                            }
                                            else
                                            {
                                                int lostMoney = EventController.GetEventCurrency(eventId) - money;
                                                Dictionary<string, int> arg = new Dictionary<string, int>();
                                                arg.Add("LostMoney", Mathf.Abs(lostMoney));
                                                UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_EVENT_CURRENCY, arg, null);
                                            }
                                            break;
                                        // Event 2 uses the player's inventory count of one
                                        // specific item as its currency.
                                        case 2:
                                            // Campaign2
                                            if ( PlayerController.GetItemCount(ItemList.PEARFUNASSYI) >= money)
                                            {
                                                GameController.sInstance.ItemPurchase(itemName);
                                                UIController.CloseDialog(base.name);
                                            }
                                            else
                                            {
                                                int lostMoney = PlayerController.GetItemCount(ItemList.PEARFUNASSYI) - money;
                                                Dictionary<string, int> arg = new Dictionary<string, int>();
                                                arg.Add("LostMoney", Mathf.Abs(lostMoney));
                                                UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_EVENT_CURRENCY, arg, null);
                                            }
                                            break;
                                    }
                                }
                                else if (money == -1)
                                {
                                    // 広告アイテム
                                    Debug.Log("item:" + itemName);
                                    // An item with a coin price of -1 takes this path:
                                    // ItemPurchase gets true as its second argument, and no
                                    // balance is checked.
                                    GameController.sInstance.ItemPurchase(itemName, true);
                                    this.m_PurchaseFlag = true;
                                    UIController.CloseDialog(base.name);
                                }
                                else if (PlayerController.GetMoney() >= money)
                                {
                                    // Plain coin items: ItemPurchase is called only after the
                                    // balance check, and this method deducts no money itself.
                                    GameController.sInstance.ItemPurchase(itemName);
                                    this.m_PurchaseFlag = true;
                                    UIController.CloseDialog(base.name);
                                }
                                else
                                {
                                    int lostMoney = PlayerController.GetMoney() - money;
                                    Dictionary<string, int> arg = new Dictionary<string, int>();
                                    arg.Add("LostMoney", Mathf.Abs(lostMoney));
                                    UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, arg, null);
                                }
                            }
                        }
                        break;
                }
                // Runs after every purchase-button outcome that does not return early, including
                // failed ones.
                PlayerController.RemoveNewShopItemList(itemName);
                break;
            case "NonPurchaseButton":
                AkindoSpeechOff();
                break;
            case "FishingBuyButton":
                if (!m_BuyButtonTouchFlag)
                {
                    // The rod is already owned: its entry is marked sold out and the panel closes
                    // without a charge.
                    if (FishingController.GetRodBuyStatus(this.m_SelectItem.ToString()))
                    {
                        if( m_SelectedItemManager != null ){
                            m_SelectedItemManager.SoldOut();
                            m_SelectedItemManager = null;
                        }
                        this.transform.Find("FishingShopSpeech").gameObject.SetActive(false);
                        return;
                    }
                    else
                    {
                        // Held true while this press is handled, so a repeated press cannot start
                        // a second purchase.
                        m_BuyButtonTouchFlag = true;

                        ItemListParam.PriceParam priceData = GameController.sInstance.m_ItemList.GetPrice(m_SelectItem);
                        // Ruby-priced rods are handed to CheckRuby and the panel closes.
                        // UseRubyResult completes the purchase and marks the entry sold out.
                        if( priceData.isRuby ){
                            WebRequest.sInstance.CheckRuby(
                                "buy_fishingrod",
                                priceData.count.ToString(),
                                m_SelectItem
                            );
                            m_BuyButtonTouchFlag = false;
                            this.transform.Find("FishingShopSpeech").gameObject.SetActive(false);

                        } else {
                            // Coin-priced rods are charged, bought, marked sold out and logged,
                            // and then the rod dialog opens. With too little money the shortage
                            // caution shows and the panel stays open.
                            if (PlayerController.AddMoney(-1 * priceData.count))
                            {
                                PlayerController.AddDummyMoney(-1 * priceData.count, true);

                                FishingController.BuyRod(this.m_SelectItem.ToString());
                                if( m_SelectedItemManager != null ){
                                    m_SelectedItemManager.SoldOut();
                                    m_SelectedItemManager = null;
                                }

                                WebRequest.sInstance.sendUseMoneyActionLog(priceData.count, this.m_SelectItem.ToString());
                                Native.TrackPageView("/USECOIN/" + this.m_SelectItem.ToString());
                                m_BuyButtonTouchFlag = false;
                                this.transform.Find("FishingShopSpeech").gameObject.SetActive(false);
                                UIController.OpenGetFishingRodDialog(this.m_SelectItem);

                            }
                            else
                            {
                                int lostMoney = PlayerController.GetMoney() - priceData.count;
                                Dictionary<string, int> arg = new Dictionary<string, int>();
                                arg.Add("LostMoney", Mathf.Abs(lostMoney));
                                UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, arg, null);
                            }
                            
                            m_BuyButtonTouchFlag = false;
                        }


                    }
                }
                break;
            case "FishingBackButton":
                this.transform.Find("FishingShopSpeech").gameObject.SetActive(false);
                m_BuyButtonTouchFlag = false;
                break;
            // Equips the selected rod and closes both the panel and the dialog. The non-equip
            // button closes both without equipping.
            case "FishingEquipButton":
                FishingController.EquipRod(this.m_SelectItem);
                this.transform.Find("FishingEquipSpeech").gameObject.SetActive(false);
                UIController.CloseDialog(base.name);
                break;
            case "FishingNonEquipButton":
                this.transform.Find("FishingEquipSpeech").gameObject.SetActive(false);
                UIController.CloseDialog(base.name);
                break;
            default:
                // Any other button is an item icon, and its parent must carry a ShopItemManager.
                // Rods open the fishing panel; every other item opens the Akindo speech in
                // Purchase mode. If the item name is not found in the table, only the selection is
                // stored.
                this.m_SelectItem = iButton.transform.parent.GetComponent<ShopItemManager>().m_ItemList;
                ItemListParam.InnerClass i;
                if (GameController.TryGetItemByName(m_SelectItem.ToString(),out i)) {
                    if (i.ShopType == ShopType.FISHINGROD) {
                        SetSpeechDialog(i,iButton.transform.parent.GetComponent<ShopItemManager>());
                        this.transform.Find("FishingShopSpeech").gameObject.SetActive(true);
                    }
                    else {
                        this.m_AkindoSpeech.gameObject.SetActive(true);
                        this.m_AkindoSpeech.SetUI(this.m_SelectItem, AkindoShopType.Purchase);
                        this.m_AkindoSpeechFlag = true;
                    }
                }

                break;
        }
        // Resets the pressed button's scale and reports the button, the selected item, and whether
        // a purchase or box placement happened.
        iButton.transform.localScale = Vector3.one;
        TutorialController.OnShopButtonReleased(iButton.name, this.m_SelectItem.ToString(), this.m_PurchaseFlag || faunaBoxFlag);
    }
    /// <summary>
    /// Buys one animal of the given kind into a house that still has room. The name maps to the
    /// animal, its house type, and the container holding the placed houses. A coin price of -1
    /// sends a ruby request through CheckRuby; otherwise coins are charged and the animal is
    /// activated. When no house has room, a caution names the animal and house ids.
    /// </summary>
    private void PurchaseAnimal(string itemString)
    {
        ItemList animalItem = ItemList.NONE;
        ItemList houseItem = ItemList.NONE;
        Transform AnimalTrans = null;
        switch (itemString)
        {
            case "CHICKEN":
                animalItem = ItemList.CHICKEN;
                houseItem = ItemList.CHICKENCOOP;
                AnimalTrans = GameController.sInstance.m_ChickenCoopBox.transform;
                break;
            case "BEE":
                animalItem = ItemList.BEE;
                houseItem = ItemList.APIARY;
                AnimalTrans = GameController.sInstance.m_ApiaryBox.transform;
                break;
            case "COW":
                animalItem = ItemList.COW;
                houseItem = ItemList.COWPASTURE;
                AnimalTrans = GameController.sInstance.m_CowPastureBox.transform;
                break;
            case "PIG":
                animalItem = ItemList.PIG;
                houseItem = ItemList.PIGPEN;
                AnimalTrans = GameController.sInstance.m_PigPenBox.transform;
                break;
            default:
                break;
        }
        bool shelfFullFlag = false;
        // shelfFullFlag becomes true as soon as any house reports that it is not full, so it means
        // a house has room. An empty or unknown container leaves it false.
        if (AnimalTrans != null && AnimalTrans.childCount != 0)
        {
            foreach (Transform trans in AnimalTrans)
            {
                DomesticAnimalManager trs = trans.GetComponent<DomesticAnimalManager>();
                if (trs != null)
                {
                    if (trs.IsActiveAnimalFull() == false)
                    {
                        shelfFullFlag = true;
                        break;
                    }
                }
            }
        }
        if (shelfFullFlag == true)
        {
            int animalPrice = GameController.GetCoinPrice(animalItem);
            int animalRubyPrice = GameController.GetRubyPrice(animalItem);
            // A coin price of -1 marks an animal that is sold for rubies only. The purchase is
            // finished later in UseRubyResult.
            if (animalPrice == -1)
            {
                WebRequest.sInstance.CheckRuby(UseRubyType.buy_animal.ToString(), animalRubyPrice.ToString(), animalItem);
            }
            else if (PlayerController.AddMoney(-1 * animalPrice))
            {
                PlayerController.AddDummyMoney(-1 * animalPrice, true);
                if (animalPrice != 0)
                {
                    WebRequest.sInstance.sendUseMoneyActionLog(animalPrice, animalItem.ToString());
                }
                GameController.sInstance.ActivateAnimal(animalItem);
                UIController.CloseDialog(base.name);

                this.m_PurchaseFlag = true;
            }
            else
            {
                int lostMoney = PlayerController.GetMoney() - animalPrice;
                Dictionary<string, int> arg = new Dictionary<string, int>();
                arg.Add("LostMoney", Mathf.Abs(lostMoney));
                UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, arg, null);
            }
        }
        else
        {
            // No house has room, so the caution is given the enum values of the animal and its
            // house.
            Dictionary<string, int> arg = new Dictionary<string, int>();
            arg.Add("AnimalId", (int)animalItem);
            arg.Add("HouseId", (int)houseItem);
            UIController.OpenCautionDialog(CautionDialog.CautionType.EMPTY_ANIMAL_HOUSE, arg, null);
        }
        // Runs for every outcome, including the caution paths.
        PlayerController.RemoveNewShopItemList(animalItem);
    }
    /// <summary>
    /// Finishes ruby-paid purchases for the item passed in. Animals are activated and the dialog
    /// closes. Fishing rods are bought, the selected entry is marked sold out, and the rod dialog
    /// opens. The rod path uses m_SelectedItemManager, so it still has to point at the entry chosen
    /// in the fishing panel.
    /// </summary>
    public void UseRubyResult(ItemList itemList)
    {
        switch (itemList)
        {
            case ItemList.CHICKEN:
            case ItemList.BEE:
            case ItemList.COW:
            case ItemList.PIG:
                GameController.sInstance.ActivateAnimal(itemList);
                UIController.CloseDialog(base.name);
                this.m_PurchaseFlag = true;
                break;
        }
        // Runs after the animal switch too; only a FISHINGROD item does anything here.
        ItemListParam.InnerClass i;
        if (GameController.TryGetItemByName(itemList.ToString(),out i)) {
            if (i.ShopType == ShopType.FISHINGROD) {
                FishingController.BuyRod(itemList.ToString());
                m_BuyButtonTouchFlag = false;
                this.m_SelectedItemManager.SoldOut();
                this.m_SelectedItemManager = null;
                UIController.OpenGetFishingRodDialog(itemList);
            }
        }
    }
    /// <summary>
    /// Rebuilds the sold-out set from scratch for each unlocked shop-line item. Fields and flower
    /// beds compare a cap with placed and boxed counts, animals with free room in houses, sheds
    /// with level-table caps, facilities with placed facilities, and Nyanko with the cat count.
    /// </summary>
    private void ShopLineItemCountCheck()
    {
        this.m_soldOutItemList.Clear();
        foreach (ItemList item in PlayerController.GetUnlockedShopLineItemList())
        {
            switch (item)
            {
                case ItemList.FIELD:
                    SetField(ItemList.FIELD);
                    break;
                case ItemList.FLOWERBED:
                    SetFlowerBed();
                    break;
                case ItemList.CHICKEN:
                case ItemList.BEE:
                case ItemList.COW:
                case ItemList.PIG:
                    SetSoldOutInfoAnimal(item);
                    break;
                case ItemList.CHICKENCOOP:
                case ItemList.APIARY:
                case ItemList.COWPASTURE:
                case ItemList.PIGPEN:
                    SetSoldOutInfoAnimalSheds();
                    break;
                case ItemList.FEEDMILL:
                case ItemList.BAKERY:
                case ItemList.DAIRY:
                case ItemList.FRYER:
                case ItemList.SMOKING:
                case ItemList.GRILL:
                case ItemList.BLENDER:
                case ItemList.POT:
                case ItemList.ICECREAMMAKER:
                case ItemList.KITCHEN:
                case ItemList.CAKEOVEN:
                case ItemList.TOFUFACTORY:
                case ItemList.STEAMER:
                case ItemList.HAMBURGERSHOP:
                case ItemList.PANCAKESHOP:
                case ItemList.SMOOTHIE:
                case ItemList.BREADFACTORY:
                case ItemList.BBQGRILL:
                case ItemList.SUSHISHOP:
                case ItemList.SANDWICHFACTORY:
                case ItemList.ODENSTAND:
                case ItemList.CHOCOLATEFACTORY:
                case ItemList.FLORIST:
                case ItemList.SCOOPFACTORY:
                case ItemList.JEWELRYSTUDIO:
                    SetFacility(item);
                    break;
                case ItemList.NYANKO:
                    // Sold out when the cap from NyankoCount is at or below the number of cats
                    // owned. Worked: the base of 3 plus two level-table unlocks gives 5, so owning
                    // 5 cats marks it sold out.
                    if (this.NyankoCount() <= PlayerController.GetAllCatCount())
                    {
                        this.m_soldOutItemList.Add(item);
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Shows each fixed shelf only while its entry list is non-empty. It then stacks the active
    /// shelves of m_Shelfs, followed by the fishing, campaign, season and deco shelves, 350 units
    /// apart, and sets the scroll limit from the total number of rows.
    /// </summary>
    public void SetShelf()
    {
        int index = 0;

        if (this.m_BuildingShelf0List.Count > 0)
        {
            this.m_BuildingShelf0.SetActive(true);
        }
        else
        {
            this.m_BuildingShelf0.SetActive(false);
        }
        if (this.m_BuildingShelf1List.Count > 0)
        {
            this.m_BuildingShelf1.SetActive(true);
        }
        else
        {
            this.m_BuildingShelf1.SetActive(false);
        }
        if (this.m_BuildingShelf2List.Count > 0)
        {
            this.m_BuildingShelf2.SetActive(true);
        }
        else
        {
            this.m_BuildingShelf2.SetActive(false);
        }
        if (this.m_BuildingShelf3List.Count > 0)
        {
            this.m_BuildingShelf3.SetActive(true);
        }
        else
        {
            this.m_BuildingShelf3.SetActive(false);
        }
        if (this.m_BuildingShelf4List.Count > 0)
        {
            this.m_BuildingShelf4.SetActive(true);
        }
        else
        {
            this.m_BuildingShelf4.SetActive(false);
        }
        if (this.m_BuildingShelf5List.Count > 0)
        {
            this.m_BuildingShelf5.SetActive(true);
        }
        else
        {
            this.m_BuildingShelf5.SetActive(false);
        }
        if (this.m_BuildingShelf6List.Count > 0)
        {
            this.m_BuildingShelf6.SetActive(true);
        }
        else
        {
            this.m_BuildingShelf6.SetActive(false);
        }
        if (this.m_BuildingShelf7List.Count > 0)
        {
            this.m_BuildingShelf7.SetActive(true);
        }
        else
        {
            this.m_BuildingShelf7.SetActive(false);
        }
        if (this.m_BuildingShelf8List.Count > 0)
        {
            this.m_BuildingShelf8.SetActive(true);
        }
        else
        {
            this.m_BuildingShelf8.SetActive(false);
        }
        if (this.m_AnimalShelf0List.Count > 0)
        {
            this.m_AnimalShelf0.SetActive(true);
        }
        else
        {
            this.m_AnimalShelf0.SetActive(false);
        }
        if (this.m_AnimalShelf1List.Count > 0)
        {
            this.m_AnimalShelf1.SetActive(true);
        }
        else
        {
            this.m_AnimalShelf1.SetActive(false);
        }
        if (this.m_TreeShelfList.Count > 0)
        {
            this.m_TreeShelf.SetActive(true);
        }
        else
        {
            this.m_TreeShelf.SetActive(false);
        }
        if (this.m_ToolShelfList.Count > 0)
        {
            this.m_ToolShelf.SetActive(true);
        }
        else
        {
            this.m_ToolShelf.SetActive(false);
        }
        if (this.m_NyankoShelfList.Count > 0)
        {
            this.m_NyankoShelf.SetActive(true);
        }
        else
        {
            this.m_NyankoShelf.SetActive(false);
        }
        if (this.m_DecoPartShelfList.Count > 0)
        {
            this.m_DecoPartShelf.SetActive(true);
        }
        else
        {
            this.m_DecoPartShelf.SetActive(false);
        }
        if (this.m_SeasonPartShelfList.Count > 0)
        {
            this.m_SeasonShelf.SetActive(true);
        }
        else
        {
            this.m_SeasonShelf.SetActive(false);
        }
        // A shelf's height comes from its rank among the active shelves, not from its array index,
        // so hidden shelves leave no gap. Worked: with slots 0, 2 and 5 active, they land at y 0,
        // -350 and -700.
        for (int i = 0; i < this.m_Shelfs.Length; i++)
        {
            if (this.m_Shelfs[i].activeSelf)
            {
                this.m_Shelfs[i].transform.localPosition = new Vector3(-100, -350 * index, -1.0f);
                index++;
            }
        }
        // The extra shelves continue the same index. Worked: the first fishing shelf after three
        // active fixed shelves sits at y -1050. Each shelf's scale is reset to one.
        for (int i = 0; i < this.m_FishingShelfList.Count; i++)
        {
            this.m_FishingShelfList[i].transform.localPosition = new Vector3(-100, -350 * index, -1.0f);
            this.m_FishingShelfList[i].transform.localScale = Vector3.one;
            index++;
        }
        for (int i = 0; i < this.m_SnoopyShelfList.Count; i++)
        {
            this.m_SnoopyShelfList[i].transform.localPosition = new Vector3(-100, -350 * index, -1.0f);
            this.m_SnoopyShelfList[i].transform.localScale = Vector3.one;
            index++;
        }
        for (int i = 0; i < this.m_FunassyiShelfList.Count; i++)
        {
            this.m_FunassyiShelfList[i].transform.localPosition = new Vector3(-100, -350 * index, -1.0f);
            this.m_FunassyiShelfList[i].transform.localScale = Vector3.one;
            index++;
        }
        for (int i = 0; i < this.m_SeasonShelfList.Count; i++)
        {
            this.m_SeasonShelfList[i].transform.localPosition = new Vector3(-100, -350 * index, -1.0f);
            this.m_SeasonShelfList[i].transform.localScale = Vector3.one;
            index++;
        }
        for (int i = 0; i < this.m_DecoShelfList.Count; i++)
        {
            this.m_DecoShelfList[i].transform.localPosition = new Vector3(-100, -350 * index, -1.0f);
            this.m_DecoShelfList[i].transform.localScale = Vector3.one;
            index++;
        }
        // The scroll limit grows by 350 per row past the second. Worked: 5 rows give (5 - 2) * 350
        // + 50 = 1100; 0 or 1 rows give 50.
        float sizeY = 0;
        if (index < 2)
        {
            sizeY = 50;
        }
        else
        {
            sizeY = (index - 2) * 350 + 50;
        }
        this.SetLimit(sizeY);
    }
    /// <summary>
    /// Sets the section label texts from their string keys on every open.
    /// </summary>
    private void UISet()
    {
        this.m_BuildingLabelText.SetTextByKeyString("SHOP_LABEL_BUILDING");
        this.m_AnimalLabelText.SetTextByKeyString("SHOP_LABEL_ANIMAL");
        this.m_NyankoLabelText.SetTextByKeyString("SHOP_LABEL_NYANKO");
        this.m_TreeLabelText.SetTextByKeyString("SHOP_LABEL_TREE");
        this.m_DecaPartLabelText.SetTextByKeyString("SHOP_LABEL_DECOPART");
        this.m_ReccomendLabelText.SetTextByKeyString("SHOP_LABEL_RECOMMEND");
        this.m_FishingRodLabelText.SetTextByKeyString("SHOP_LABEL_FISHINGROD");
    }
    /// <summary>
    /// Removes non-season entries whose item is no longer in the box. Each one is dropped from the
    /// locked, displayed and season lists and destroyed, and the season slot counter steps back. If
    /// anything was removed, the season shelves are re-packed.
    /// </summary>
    private void NonSeasonDecoDestroy()
    {
        bool flag = false;
        ItemListParam param = GameController.sInstance.m_ItemList;
        Dictionary<ShopItemManager, bool> localItem = new Dictionary<ShopItemManager, bool>();
        foreach (ShopItemManager item in this.m_CurrentShopItems.Keys)
        {
            if (item == null)
            {
                continue;
            }
            if (param.Param[(int)item.m_ItemList].ShopType == ShopType.NONSEASON)
            {
                if (PlayerController.InBox(item.m_ItemList) == false)
                {
                    m_LockDecoShopManagerList.Remove(item);
                    m_DisplayDecoList.Remove(item.m_ItemList);
                    // The entries are collected here and removed from m_CurrentShopItems after the
                    // loop, because changing a dictionary while enumerating it throws.
                    localItem.Add(item, false);
                    m_SeasonPartShelfList.Remove(item);
                    item.Destroy();
                    m_SeasonCount--;
                    // Steps the season slot counter back with wrap-around, so 0 becomes 3. Worked:
                    // five season entries leave the counter at 1; removing one makes it 0, so the
                    // next entry added starts a new shelf. This matches the re-pack, which leaves
                    // four entries on the first shelf.
                    if (m_SeasonCount == -1) { m_SeasonCount = 3; }
                    flag = true;
                }
            }
        }
        foreach (ShopItemManager item in localItem.Keys)
        {
            this.m_CurrentShopItems.Remove(item);
        }
        if (flag)
        {
            // Re-packs the remaining season entries four per shelf and removes a shelf that has
            // become empty.
            StartOverSeasonShelfSet();
        }
    }
    /// <summary>
    /// Turns locked deco previews whose item is now unlocked into real entries and updates box
    /// counts on the previews. It then refreshes every real entry's UI, sold-out and held state,
    /// and re-packs the deco and season shelves.
    /// </summary>
    private void DecoUISet()
    {
        List<ShopItemManager> localList = new List<ShopItemManager>();
        for (int i = 0; i < m_LockDecoShopManagerList.Count; i++)
        {
            // A preview whose item has unlocked becomes a real entry: its UI is refreshed, its
            // button is wired to this dialog, it is added to m_CurrentShopItems, its y is reset to
            // the shelf line, and it leaves the displayed list so it is no longer treated as a
            // preview.
            if (PlayerController.GetUnlockedShopLineItemList().Contains(m_LockDecoShopManagerList[i].m_ItemList))
            {
                if (m_LockDecoShopManagerList[i] == null)
                {
                    continue;
                }
                m_LockDecoShopManagerList[i].SetUI();
                m_LockDecoShopManagerList[i].transform.localScale = Vector3.one;
                ButtonManager btn = m_LockDecoShopManagerList[i].m_ItemIcon.GetComponent<ButtonManager>();
                if (btn != null)
                {
                    btn.CallBackClass = this.gameObject;
                }
                if (m_CurrentShopItems.ContainsKey(m_LockDecoShopManagerList[i]) == false)
                {
                    m_CurrentShopItems.Add(m_LockDecoShopManagerList[i], false);
                }
                m_LockDecoShopManagerList[i].transform.localPosition = new Vector3(m_LockDecoShopManagerList[i].transform.localPosition.x, 0, m_LockDecoShopManagerList[i].transform.localPosition.z);
                localList.Add(m_LockDecoShopManagerList[i]);
                this.m_DisplayDecoList.Remove(m_LockDecoShopManagerList[i].m_ItemList);
            }
            // Boxed items show their box count: unlocked ones as held, still-locked ones through
            // NextOpen with that count.
            if (PlayerController.InBox(m_LockDecoShopManagerList[i].m_ItemList) && PlayerController.GetUnlockedShopLineItemList().Contains(m_LockDecoShopManagerList[i].m_ItemList))
            {
                int boxNum = PlayerController.GetCountInBox(m_LockDecoShopManagerList[i].m_ItemList);
                m_LockDecoShopManagerList[i].Hold(boxNum);
            }
            else if (PlayerController.InBox(m_LockDecoShopManagerList[i].m_ItemList) && !PlayerController.GetUnlockedShopLineItemList().Contains(m_LockDecoShopManagerList[i].m_ItemList))
            {
                int boxNum = PlayerController.GetCountInBox(m_LockDecoShopManagerList[i].m_ItemList);
                m_LockDecoShopManagerList[i].NextOpen(boxNum, 0);
            }
        }

        // Promoted entries leave the preview list only after the loop, because removing them
        // inside it would shift the indexes being walked.
        for (int i = 0; i < localList.Count; i++)
        {
            m_LockDecoShopManagerList.Remove(localList[i]);
        }
        // Every real entry gets its UI refreshed, then the sold-out and held states from this
        // open's data.
        foreach (ShopItemManager item in m_CurrentShopItems.Keys)
        {
            if (item == null)
            {
                continue;
            }
            item.SetUI();
            if( this.m_soldOutItemList.Contains( item.m_ItemList ) ){
                item.SoldOut();
            }
            if (PlayerController.InBox(item.m_ItemList) == true)
            {
                int boxNum = PlayerController.GetCountInBox(item.m_ItemList);
                item.Hold(boxNum);
            }
        }
        StartOverDecoShelfSet();
    }
    /// <summary>
    /// Fills the fishing purchase panel for one rod. It stores the entry and item for
    /// FishingBuyButton, then sets the tips, icon, max-count line, name, price icon (ruby or coin),
    /// price, button labels and the rod status block from FishingController's rod data.
    /// </summary>
    private void SetSpeechDialog(ItemListParam.InnerClass param,ShopItemManager mng)
    {
        this.m_SelectedItemManager = mng;
        this.m_SelectItem = param.ObjectName;
        FishingRodParam.Param rodParam = FishingController.GetRodParam(param.ObjectName);
        Transform d = base.transform.FindChild("FishingShopSpeech/Info");
        d.FindChild("TipsText").GetComponent<TextMeshHelper>().SetTextByKeyString(param.ObjectName + "_TIPS");
        d.FindChild("ItemIcon").GetComponent<ItemIconSprite>().SetSprite(param.ObjectName);
        // The max count is wrapped in a red colour tag before it is inserted into the localized
        // counter format.
        d.FindChild("CounterText").GetComponent<TextMeshHelper>().SetText(
            string.Format(
                GameString.GetString("FISHINGROD_COUNTER") ,
                "<color='#ff0000'>" + rodParam.MaxCount + "</color>"
            )
        );
        d.FindChild("ItemName").GetComponent<TextMesh>().fontSize = 31;
        d.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(param.ObjectName.ToString());
        ItemListParam.PriceParam price = GameController.sInstance.m_ItemList.GetPrice(param.ObjectName);
        d.FindChild("PriceIcon").GetComponent<ItemIconSprite>().SetSprite( price.isRuby?ItemList.RUBY:ItemList.MONEY );
        d.FindChild("PriceIcon/PriceText").GetComponent<TextMeshHelper>().SetText(price.count.ToString());
        d.FindChild("FishingBuyButton/Text").GetComponent<TextMeshHelper>().SetTextByKeyString("SHOP_BUY");
        d.FindChild("FishingBackButton/Text").GetComponent<TextMeshHelper>().SetTextByKeyString("SHOP_NOTBUY");

        // --- Status ---
        d.FindChild("Status").GetComponent<RodStatus>().Init(rodParam);
    }
    /// <summary>
    /// Turns on automatic line feed for the item name, then shows the equip panel after a 0.5
    /// second delay.
    /// </summary>
    public void OpenEquipSpeechDialog()
    {
        Transform objInfo = base.transform.Find("FishingEquipSpeech");
        if (objInfo != null)
        {
            var name = objInfo.FindChild("Info/ItemName").GetComponent<TextMeshHelper>();
            if (name != null)
            {
                name.isAutoLineFeed = true;
            }
        }
        StartCoroutine(_OpenEquipSpeechDialog());
    }
    private IEnumerator _OpenEquipSpeechDialog()
    {
        yield return new WaitForSeconds(0.5f);
        SetEquipSpeechDialog();
        base.transform.Find("FishingEquipSpeech").gameObject.SetActive(true);
    }
    /// <summary>
    /// Fills the equip panel's icon and name from m_SelectItem, so the selection has to still be
    /// the bought rod when the delay ends.
    /// </summary>
    private void SetEquipSpeechDialog()
    {
        ItemListParam.InnerClass param = GameController.sInstance.m_ItemList.GetParamByName(this.m_SelectItem);
        Transform d = base.transform.FindChild("FishingEquipSpeech/Info");
        d.FindChild("ItemIcon").GetComponent<ItemIconSprite>().SetSprite(param.ObjectName);
        d.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(param.ObjectName.ToString());
    }
    /// <summary>
    /// Re-packs the deco shelves in display order. Unlocked entries with no deco type come first,
    /// sorted by unlock level and then item id. Unlocked entries grouped by deco type follow in
    /// enum order, keeping table order within a group. Locked previews, sorted the same way, come
    /// last. Entries fill m_DecoShelfList four per shelf, and then the season shelves are
    /// re-packed.
    /// </summary>
    private void StartOverDecoShelfSet()
    {
        ItemListParam param = GameController.sInstance.m_ItemList;
        List<ShopItemManager> decoItems = new List<ShopItemManager>();
        List<ShopItemManager> lockItems = new List<ShopItemManager>();
        List<List<ShopItemManager>> deco = new List<List<ShopItemManager>>();
        // One group list per deco type other than NONE. Entries are added at the index equal to
        // their type's integer value.
        foreach (DecoType t in System.Enum.GetValues(typeof(DecoType)))
        {
            if (t == DecoType.NONE) { continue; }
            deco.Add(new List<ShopItemManager>());
        }
        List<ShopItemManager> deletelist = new List<ShopItemManager>();
        // Entries found in neither m_CurrentShopItems nor the preview list are left out of the
        // re-pack and keep their current position.
        for (int i = 0; i < this.m_DecoPartShelfList.Count; i++)
        {
            if (this.m_CurrentShopItems.ContainsKey(this.m_DecoPartShelfList[i]))
            {

                decoItems.Add(this.m_DecoPartShelfList[i]);
                foreach (DecoType t in System.Enum.GetValues(typeof(DecoType)))
                {
                    if (param.Param[(int)this.m_DecoPartShelfList[i].m_ItemList].DecoType == t && t != DecoType.NONE)
                    {
                        deco[(int)t].Add(this.m_DecoPartShelfList[i]);
                        deletelist.Add(this.m_DecoPartShelfList[i]);
                    }
                }
            }
            else if (this.m_LockDecoShopManagerList.Contains(this.m_DecoPartShelfList[i]))
            {
                lockItems.Add(this.m_DecoPartShelfList[i]);
            }
        }
        for (int i = 0; i < deletelist.Count; i++)
        {
            decoItems.Remove(deletelist[i]);
        }
        // Both lists are sorted with ShopItemManagerCompare. The type groups added after them are
        // not sorted.
        decoItems.Sort(new ShopItemManagerCompare());
        lockItems.Sort(new ShopItemManagerCompare());

        for (int i = 0; i < deco.Count; i++)
        {
            decoItems.AddRange(deco[i]);
        }
        decoItems.AddRange(lockItems);
        int currentPosIndex = 0;
        int shelfIndex = 0;
        // Four entries per shelf: the slot index cycles 0..3 and the shelf index advances after
        // slot 3. Worked: six entries fill shelf 0 slots 0 to 3 and shelf 1 slots 0 and 1.
        for (int i = 0; i < decoItems.Count; i++)
        {
            if (currentPosIndex < 3)
            {
                decoItems[i].transform.parent = this.m_DecoShelfList[shelfIndex];
                decoItems[i].transform.localPosition = this.m_ShelfPosition4[currentPosIndex];
            }
            else if (currentPosIndex == 3)
            {
                decoItems[i].transform.parent = this.m_DecoShelfList[shelfIndex];
                decoItems[i].transform.localPosition = this.m_ShelfPosition4[currentPosIndex];
                shelfIndex++;
            }
            currentPosIndex++;
            if (currentPosIndex >= 4)
            {
                currentPosIndex = 0;
            }
            decoItems[i].transform.localScale = Vector3.one;
        }
        StartOverSeasonDecoShelfSet();
    }
    /// <summary>
    /// Applies the same re-pack to season entries. Entries whose type is in the deco-type set go
    /// into type groups, the rest are sorted and placed first, and locked previews go last, four
    /// per shelf in m_SeasonShelfList.
    /// </summary>
    private void StartOverSeasonDecoShelfSet()
    {
        List<ShopItemManager> shopDeco = new List<ShopItemManager>();
        HashSet<DecoType> sortDeco = new HashSet<DecoType>();
        foreach (DecoType t in System.Enum.GetValues(typeof(DecoType)))
        {
            if (t == DecoType.NONE) { continue; }
            sortDeco.Add(t);
        }
        List<ShopItemManager> lockItems = new List<ShopItemManager>();
        List<List<ShopItemManager>> deco = new List<List<ShopItemManager>>();
        foreach (DecoType t in System.Enum.GetValues(typeof(DecoType)))
        {
            if (t == DecoType.NONE) { continue; }
            deco.Add(new List<ShopItemManager>());
        }
        ItemListParam.InnerClass[] param = GameController.sInstance.m_ItemList.Param;
        for (int i = 0; i < this.m_SeasonPartShelfList.Count; i++)
        {
            if (this.m_CurrentShopItems.ContainsKey(this.m_SeasonPartShelfList[i]))
            {
               var decoType = param[(int)this.m_SeasonPartShelfList[i].m_ItemList].DecoType;
               if (sortDeco.Contains(decoType)) {
                   deco[(int)decoType].Add(this.m_SeasonPartShelfList[i]);
               }
               else {
                    shopDeco.Add(this.m_SeasonPartShelfList[i]);
               }
            }
            else if (this.m_LockDecoShopManagerList.Contains(this.m_SeasonPartShelfList[i]))
            {
                lockItems.Add(this.m_SeasonPartShelfList[i]);
            }
        }
        shopDeco.Sort(new ShopItemManagerCompare());
        lockItems.Sort(new ShopItemManagerCompare());

        // The type groups are appended in deco-type order after the sorted entries, and the locked
        // previews after them.
        deco.ForEach(obj => shopDeco.AddRange(obj));
        shopDeco.AddRange(lockItems);
        int currentPosIndex = 0;
        int shelfIndex = 0;
        for (int i = 0; i < shopDeco.Count; i++)
        {
            if (currentPosIndex < 3)
            {
                shopDeco[i].transform.parent = this.m_SeasonShelfList[shelfIndex];
                shopDeco[i].transform.localPosition = this.m_ShelfPosition4[currentPosIndex];
            }
            else if (currentPosIndex == 3)
            {
                shopDeco[i].transform.parent = this.m_SeasonShelfList[shelfIndex];
                shopDeco[i].transform.localPosition = this.m_ShelfPosition4[currentPosIndex];
                shelfIndex++;
            }
            currentPosIndex++;
            if (currentPosIndex >= 4)
            {
                currentPosIndex = 0;
            }
            shopDeco[i].transform.localScale = Vector3.one;
        }
    }
    /// <summary>
    /// Marks FIELD sold out when the level-table cap, minus placed fields, plus boxed fields, is
    /// zero or less; otherwise the mark is cleared. Worked: a cap of 6 with 6 placed and 0 boxed
    /// gives 0, so it is sold out; with one field boxed it gives 1.
    /// </summary>
    private void SetField(ItemList field)
    {

        if ((this.FieldCount() - GameController.sInstance.m_FieldBox.transform.childCount + PlayerController.GetCountInBox(field)) <= 0)
        {
            this.m_soldOutItemList.Add(field);
        }
        else
        {
            this.m_soldOutItemList.Remove(field);
        }
    }
    /// <summary>
    /// Flower beds are sold out once placed plus boxed beds reach the cap. Worked: a cap of 3 with
    /// 2 placed and 1 boxed gives 0, so they are sold out.
    /// </summary>
    private void SetFlowerBed()
    {
        if ((this.FlowerBedCount() - (GameController.sInstance.m_FlowerBedBox.transform.childCount + PlayerController.GetCountInBox(ItemList.FLOWERBED))) <= 0)
        {
            this.m_soldOutItemList.Add(ItemList.FLOWERBED);
        } else {
            this.m_soldOutItemList.Remove(ItemList.FLOWERBED);
        }
    }
    /// <summary>
    /// Sums each shed's cap over level rows 0 up to the player's level, starting the coop at 1 and
    /// the others at 0. A shed is marked sold out once that many are placed. Worked: the coop's
    /// base of 1 plus one level unlock gives 2, and two placed coops leave 0, so it is sold out.
    /// </summary>
    private void SetSoldOutInfoAnimalSheds()
    {
        int MaxCoop = 1;
        int MaxApiary = 0;
        int MaxCowPasture = 0;
        int MaxPigPen = 0;
        int level = PlayerController.GetLevel();
        // Rows 0 through the player's level inclusive, so the level table needs at least level + 1
        // rows.
        for (int i = 0; i < level + 1; i++)
        {
            Dictionary<ItemList, int> nextUnlockItem = this.GenerateUnlockItem(i);
            if (nextUnlockItem.ContainsKey(ItemList.CHICKENCOOP))
            {
                MaxCoop += nextUnlockItem[ItemList.CHICKENCOOP];
            }
            if (nextUnlockItem.ContainsKey(ItemList.APIARY))
            {
                MaxApiary += nextUnlockItem[ItemList.APIARY];
            }
            if (nextUnlockItem.ContainsKey(ItemList.COWPASTURE))
            {
                MaxCowPasture += nextUnlockItem[ItemList.COWPASTURE];
            }
            if (nextUnlockItem.ContainsKey(ItemList.PIGPEN))
            {
                MaxPigPen += nextUnlockItem[ItemList.PIGPEN];
            }
        }
        if ((MaxCoop - GameController.sInstance.m_ChickenCoopBox.transform.childCount) <= 0)
        {
            this.m_soldOutItemList.Add(ItemList.CHICKENCOOP);
        }
        if ((MaxApiary - GameController.sInstance.m_ApiaryBox.transform.childCount) <= 0)
        {
            this.m_soldOutItemList.Add(ItemList.APIARY);
        }
        if ((MaxCowPasture - GameController.sInstance.m_CowPastureBox.transform.childCount) <= 0)
        {
            this.m_soldOutItemList.Add(ItemList.COWPASTURE);
        }
        if ((MaxPigPen - GameController.sInstance.m_PigPenBox.transform.childCount) <= 0)
        {
            this.m_soldOutItemList.Add(ItemList.PIGPEN);
        }
    }
    /// <summary>
    /// Collects the items unlocked in one level row with their counts, keeping only slots whose
    /// item's function is unlocked. Each row has to name an item at most once, since Dictionary.Add
    /// throws on a repeated key.
    /// </summary>
    private Dictionary<ItemList, int> GenerateUnlockItem(int level)
    {
        Dictionary<ItemList, int> itemDic = new Dictionary<ItemList, int>();
        LevelController levelController = GameController.sInstance.m_LevelController;
        ItemListParam itemParam = GameController.sInstance.m_ItemList;
        if (levelController.Param[level].LevelUnLockItem_0 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)levelController.Param[level].LevelUnLockItem_0].FunctionType))
        {
            itemDic.Add(levelController.Param[level].LevelUnLockItem_0, levelController.Param[level].LevelUnLockItemCount_0);
        }
        if (levelController.Param[level].LevelUnLockItem_1 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)levelController.Param[level].LevelUnLockItem_1].FunctionType))
        {
            itemDic.Add(levelController.Param[level].LevelUnLockItem_1, levelController.Param[level].LevelUnLockItemCount_1);
        }
        if (levelController.Param[level].LevelUnLockItem_2 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)levelController.Param[level].LevelUnLockItem_2].FunctionType))
        {
            itemDic.Add(levelController.Param[level].LevelUnLockItem_2, levelController.Param[level].LevelUnLockItemCount_2);
        }
        if (levelController.Param[level].LevelUnLockItem_3 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)levelController.Param[level].LevelUnLockItem_3].FunctionType))
        {
            itemDic.Add(levelController.Param[level].LevelUnLockItem_3, levelController.Param[level].LevelUnLockItemCount_3);
        }
        if (levelController.Param[level].LevelUnLockItem_4 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)levelController.Param[level].LevelUnLockItem_4].FunctionType))
        {
            itemDic.Add(levelController.Param[level].LevelUnLockItem_4, levelController.Param[level].LevelUnLockItemCount_4);
        }
        if (levelController.Param[level].LevelUnLockItem_5 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)levelController.Param[level].LevelUnLockItem_5].FunctionType))
        {
            itemDic.Add(levelController.Param[level].LevelUnLockItem_5, levelController.Param[level].LevelUnLockItemCount_5);
        }
        return itemDic;
    }
    /// <summary>
    /// A facility is sold out as soon as any placed facility transform has the item's name.
    /// </summary>
    private void SetFacility(ItemList facility)
    {
        string facilityName = facility.ToString();
        foreach (Transform facilityTrans in GameController.GetFacilityTransforms())
        {
            if (facilityTrans.name == facilityName)
            {
                this.m_soldOutItemList.Add(facility);
            }
        }
    }
    /// <summary>
    /// Marks an animal sold out only when its container has houses and none of them has room. Room
    /// is max minus active count for chickens, bees and pigs, and IsActiveAnimalFull for cows.
    /// </summary>
    private void SetSoldOutInfoAnimal(ItemList animal)
    {
        bool isFull = true;
        switch (animal.ToString())
        {
            case "CHICKEN":
                // With no house placed, the animal stays available.
                if (GameController.sInstance.m_ChickenCoopBox.transform.childCount == 0)
                {
                    isFull = false;
                }
                else
                {
                    foreach (Transform trans in GameController.sInstance.m_ChickenCoopBox.transform)
                    {
                        DomesticAnimalManager trs = trans.GetComponent<DomesticAnimalManager>();
                        if (trs != null)
                        {
                            if ((trs.m_AnimalMax[(int)trs.m_AnimalType] - trs.GetActiveAnimalCount()) > 0)
                            {
                                isFull = false;
                            }
                        }
                    }
                }

                break;
            case "BEE":
                if (GameController.sInstance.m_ApiaryBox.transform.childCount == 0)
                {
                    isFull = false;
                }
                else
                {
                    foreach (Transform trans in GameController.sInstance.m_ApiaryBox.transform)
                    {
                        DomesticAnimalManager trs = trans.GetComponent<DomesticAnimalManager>();
                        if (trs != null)
                        {
                            if ((trs.m_AnimalMax[(int)trs.m_AnimalType] - trs.GetActiveAnimalCount()) > 0)
                            {
                                isFull = false;
                            }
                        }
                    }
                }

                break;
            case "COW":
                if (GameController.sInstance.m_CowPastureBox.transform.childCount == 0)
                {
                    isFull = false;
                }
                else
                {
                    foreach (Transform trans in GameController.sInstance.m_CowPastureBox.transform)
                    {
                        DomesticAnimalManager trs = trans.GetComponent<DomesticAnimalManager>();
                        if (trs != null)
                        {
                            if (trs.IsActiveAnimalFull() == false)
                            {
                                isFull = false;
                                break;
                            }
                        }
                    }
                }
                break;
            case "PIG":
                if (GameController.sInstance.m_PigPenBox.transform.childCount == 0)
                {
                    isFull = false;
                }
                else
                {
                    foreach (Transform trans in GameController.sInstance.m_PigPenBox.transform)
                    {
                        DomesticAnimalManager trs = trans.GetComponent<DomesticAnimalManager>();
                        if (trs != null)
                        {
                            if ((trs.m_AnimalMax[(int)trs.m_AnimalType] - trs.GetActiveAnimalCount()) > 0)
                            {
                                isFull = false;
                            }
                        }
                    }
                }
                break;
            default:
                break;
        }
        if (isFull == true)
        {
            this.m_soldOutItemList.Add(animal);
        }
    }
    /// <summary>
    /// The field cap is 4 plus every FIELD unlock count in level rows 0 up to the player's level.
    /// Worked: unlock counts of 2 and 1 in those rows give 7.
    /// </summary>
    private int FieldCount()
    {
        int fieldMax = 4;
        int level = PlayerController.GetLevel();
        LevelController levelController = GameController.sInstance.m_LevelController;
        for (int i = 0; i < level + 1; i++)
        {
            if (levelController.Param[i].LevelUnLockItem_0 == ItemList.FIELD)
            {
                fieldMax += levelController.Param[i].LevelUnLockItemCount_0;
            }
            if (levelController.Param[i].LevelUnLockItem_1 == ItemList.FIELD)
            {
                fieldMax += levelController.Param[i].LevelUnLockItemCount_1;
            }
            if (levelController.Param[i].LevelUnLockItem_2 == ItemList.FIELD)
            {
                fieldMax += levelController.Param[i].LevelUnLockItemCount_2;
            }
            if (levelController.Param[i].LevelUnLockItem_3 == ItemList.FIELD)
            {
                fieldMax += levelController.Param[i].LevelUnLockItemCount_3;
            }
            if (levelController.Param[i].LevelUnLockItem_4 == ItemList.FIELD)
            {
                fieldMax += levelController.Param[i].LevelUnLockItemCount_4;
            }
            if (levelController.Param[i].LevelUnLockItem_5 == ItemList.FIELD)
            {
                fieldMax += levelController.Param[i].LevelUnLockItemCount_5;
            }
        }
        return fieldMax;
    }
    /// <summary>
    /// The flower bed cap is the same sum for FLOWERBED, starting from 0.
    /// </summary>
    private int FlowerBedCount()
    {
        int flowerBedMax = 0;
        int level = PlayerController.GetLevel();
        LevelController levelController = GameController.sInstance.m_LevelController;
        for (int i = 0; i < level + 1; i++)
        {
            if (levelController.Param[i].LevelUnLockItem_0 == ItemList.FLOWERBED)
            {
                flowerBedMax += levelController.Param[i].LevelUnLockItemCount_0;
            }
            if (levelController.Param[i].LevelUnLockItem_1 == ItemList.FLOWERBED)
            {
                flowerBedMax += levelController.Param[i].LevelUnLockItemCount_1;
            }
            if (levelController.Param[i].LevelUnLockItem_2 == ItemList.FLOWERBED)
            {
                flowerBedMax += levelController.Param[i].LevelUnLockItemCount_2;
            }
            if (levelController.Param[i].LevelUnLockItem_3 == ItemList.FLOWERBED)
            {
                flowerBedMax += levelController.Param[i].LevelUnLockItemCount_3;
            }
            if (levelController.Param[i].LevelUnLockItem_4 == ItemList.FLOWERBED)
            {
                flowerBedMax += levelController.Param[i].LevelUnLockItemCount_4;
            }
            if (levelController.Param[i].LevelUnLockItem_5 == ItemList.FLOWERBED)
            {
                flowerBedMax += levelController.Param[i].LevelUnLockItemCount_5;
            }
        }
        return flowerBedMax;
    }
    /// <summary>
    /// The Nyanko cap is 3 plus one for each slot naming NYANKO in rows 0 up to the player's level.
    /// The slot's count value is not read.
    /// </summary>
    public int NyankoCount()
    {
        int nyankoMax = 3;
        int level = PlayerController.GetLevel();
        LevelController levelController = GameController.sInstance.m_LevelController;
        for (int i = 0; i < level + 1; i++)
        {
            if (levelController.Param[i].LevelUnLockItem_0 == ItemList.NYANKO)
            {
                nyankoMax++;
            }
            if (levelController.Param[i].LevelUnLockItem_1 == ItemList.NYANKO)
            {
                nyankoMax++;
            }
            if (levelController.Param[i].LevelUnLockItem_2 == ItemList.NYANKO)
            {
                nyankoMax++;
            }
            if (levelController.Param[i].LevelUnLockItem_3 == ItemList.NYANKO)
            {
                nyankoMax++;
            }
            if (levelController.Param[i].LevelUnLockItem_4 == ItemList.NYANKO)
            {
                nyankoMax++;
            }
            if (levelController.Param[i].LevelUnLockItem_5 == ItemList.NYANKO)
            {
                nyankoMax++;
            }
        }
        return nyankoMax;
    }

    /// <summary>
    /// Starts the entry-creation coroutine; _OnFinish is invoked when it ends.
    /// </summary>
    public void SetShopLineItemList( System.Action _OnFinish )
    {
        StartCoroutine( _SetShopLineItemList(_OnFinish) );
    }

    /// <summary>
    /// Creates an entry for each unlocked shop-line item that has none yet and places it on the
    /// shelf for its shop type, yielding a frame after every 50 entries to spread the work. Items
    /// of active campaigns, non-season items not in the box, decorations already displayed, and
    /// crop, bait, rod and accessory types are skipped.
    /// </summary>
    private IEnumerator _SetShopLineItemList( System.Action _OnFinish )
    {
        const int                   DELAY_COUNT = 50;       //!< 次フレームへ制御を渡す数

        ItemListParam                               itemParam = GameController.sInstance.m_ItemList;
        Dictionary<ItemList, bool>                  currentShopItemDic = new Dictionary<ItemList, bool>();

        // The items that already have a real entry, keyed by item so each check below is a lookup.
        foreach (ShopItemManager manager in m_CurrentShopItems.Keys)
        {
            currentShopItemDic.Add(manager.m_ItemList, false);
        }

        int workCount = 0;
        foreach (ItemList unlockedItem in PlayerController.GetUnlockedShopLineItemList())
        {
            // While a campaign runs, its items are built by the campaign set-up instead, so they
            // are skipped here.
            if (EventController.IS_ACTIVE_SNOOPY_DECOPARTS && CampaignDecoPartsController.SnoopyDecoPartsTable.Contains(unlockedItem))
            {
                continue;
            }
            if (EventController.IS_ACTIVE_FUNASSYI_DECOPARTS && CampaignDecoPartsController.FunassyiDecoPartsTable.Contains(unlockedItem))
            {
                continue;
            }
            if (currentShopItemDic.ContainsKey(unlockedItem))
            {
                continue;
            }
            // A continue inside this switch moves on to the next item; a break falls through to
            // creating the entry.
            switch (itemParam.Param[(int)unlockedItem].ShopType)
            {
                case ShopType.NONSEASON:
                    if (PlayerController.InBox(unlockedItem) == false || m_DisplayDecoList.Contains(unlockedItem))
                    {
                        continue;
                    }
                    break;
                case ShopType.DECORATION:
                    if (m_DisplayDecoList.Contains(unlockedItem))
                    {
                        continue;
                    }
                    break;
                case ShopType.CROP:
                case ShopType.FISHINGBAIT:
                case ShopType.FISHINGROD:
                case ShopType.ACCESSORIESSET:
                case ShopType.ACCESSORIES:
                    continue;
                case ShopType.FISH:
                    break;
            }
            ShopItemManager itemManager = this.CreateShopItem();
            itemManager.name = unlockedItem.ToString();
            itemManager.m_ItemList = unlockedItem;
            itemManager.SetUI();
            ShopType shopType = itemParam.Param[(int)itemManager.m_ItemList].ShopType;
            switch (shopType)
            {
                // Buildings fill nine shelves of four in order, so up to 36 building entries are
                // placed. The slot is the shelf's current count.
                case ShopType.BUILDING:
                    if (m_BuildingShelf0List.Count < 4)
                    {
                        itemManager.transform.parent = m_BuildingShelf0.transform;
                        itemManager.transform.localPosition = m_ShelfPosition4[m_BuildingShelf0List.Count];
                        m_BuildingShelf0List.Add(itemManager);
                    }
                    else if (m_BuildingShelf1List.Count < 4)
                    {
                        itemManager.transform.parent = m_BuildingShelf1.transform;
                        itemManager.transform.localPosition = m_ShelfPosition4[m_BuildingShelf1List.Count];
                        m_BuildingShelf1List.Add(itemManager);
                    }
                    else if (m_BuildingShelf2List.Count < 4)
                    {
                        itemManager.transform.parent = m_BuildingShelf2.transform;
                        itemManager.transform.localPosition = m_ShelfPosition4[m_BuildingShelf2List.Count];
                        m_BuildingShelf2List.Add(itemManager);
                    }
                    else if (m_BuildingShelf3List.Count < 4)
                    {
                        itemManager.transform.parent = m_BuildingShelf3.transform;
                        itemManager.transform.localPosition = m_ShelfPosition4[m_BuildingShelf3List.Count];
                        m_BuildingShelf3List.Add(itemManager);
                    }
                    else if (m_BuildingShelf4List.Count < 4)
                    {
                        itemManager.transform.parent = m_BuildingShelf4.transform;
                        itemManager.transform.localPosition = m_ShelfPosition4[m_BuildingShelf4List.Count];
                        m_BuildingShelf4List.Add(itemManager);
                    }
                    else if (m_BuildingShelf5List.Count < 4)
                    {
                        itemManager.transform.parent = m_BuildingShelf5.transform;
                        itemManager.transform.localPosition = m_ShelfPosition4[m_BuildingShelf5List.Count];
                        m_BuildingShelf5List.Add(itemManager);
                    }
                    else if (m_BuildingShelf6List.Count < 4)
                    {
                        itemManager.transform.parent = m_BuildingShelf6.transform;
                        itemManager.transform.localPosition = m_ShelfPosition4[m_BuildingShelf6List.Count];
                        m_BuildingShelf6List.Add(itemManager);
                    }
                    else if (m_BuildingShelf7List.Count < 4)
                    {
                        itemManager.transform.parent = m_BuildingShelf7.transform;
                        itemManager.transform.localPosition = m_ShelfPosition4[m_BuildingShelf7List.Count];
                        m_BuildingShelf7List.Add(itemManager);
                    }
                    else if (m_BuildingShelf8List.Count < 4)
                    {
                        itemManager.transform.parent = m_BuildingShelf8.transform;
                        itemManager.transform.localPosition = m_ShelfPosition4[m_BuildingShelf8List.Count];
                        m_BuildingShelf8List.Add(itemManager);
                    }
                    break;
                case ShopType.ANIMAL:
                    if (m_AnimalShelf0List.Count < 4)
                    {
                        itemManager.transform.parent = m_AnimalShelf0.transform;
                        itemManager.transform.localPosition = m_ShelfPosition4[m_AnimalShelf0List.Count];
                        m_AnimalShelf0List.Add(itemManager);
                    }
                    else if (m_AnimalShelf1List.Count < 4)
                    {
                        itemManager.transform.parent = m_AnimalShelf1.transform;
                        itemManager.transform.localPosition = m_ShelfPosition4[m_AnimalShelf1List.Count];
                        m_AnimalShelf1List.Add(itemManager);
                    }
                    break;
                case ShopType.TREE:
                    if (m_TreeShelfList.Count < 4)
                    {
                        itemManager.transform.parent = m_TreeShelf.transform;
                        itemManager.transform.localPosition = m_ShelfPosition4[m_TreeShelfList.Count];
                        m_TreeShelfList.Add(itemManager);
                    }
                    break;
                case ShopType.TOOL:
                    if (m_ToolShelfList.Count < 4)
                    {
                        itemManager.transform.parent = m_ToolShelf.transform;
                        itemManager.transform.localPosition = m_ShelfPosition4[m_ToolShelfList.Count];
                        m_ToolShelfList.Add(itemManager);
                    }
                    break;
                // The Nyanko shelf holds a single entry in the centred slot.
                case ShopType.NYANKO:
                    if (m_NyankoShelfList.Count < 1)
                    {
                        itemManager.transform.parent = m_NyankoShelf.transform;
                        itemManager.transform.localPosition = m_ShelfPosition1[m_NyankoShelfList.Count];
                        m_NyankoShelfList.Add(itemManager);
                    }
                    break;
                case ShopType.DECORATION:
                    DecoShelfSet(itemManager);
                    break;
                case ShopType.SEASON:
                    SeasonShelfSet(itemManager);
                    break;
                // Given the filter above, non-season items reach this point only when boxed, and
                // they go to the season shelves.
                case ShopType.NONSEASON:
                    if (PlayerController.InBox(itemParam.Param[(int)itemManager.m_ItemList].ObjectName))
                    {
                        SeasonShelfSet(itemManager);
                    }
                    break;
            }
            // Each created entry whose type is not DEFAULT gets scale one, has both its buttons
            // wired to this dialog, and is added to m_CurrentShopItems.
            if (itemManager != null && shopType != ShopType.DEFAULT)
            {
                itemManager.transform.localScale = Vector3.one;
                ButtonManager btn = itemManager.m_ItemIcon.GetComponent<ButtonManager>();
                ButtonManager btnExtend = itemManager.m_ExtendShop.GetComponent<ButtonManager>();
                if (btn != null)
                {
                    btn.CallBackClass = this.gameObject;
                }
                if (btnExtend != null)
                {
                    btnExtend.CallBackClass = this.gameObject;
                }
                if (m_CurrentShopItems.ContainsKey(itemManager) == false)
                {
                    m_CurrentShopItems.Add(itemManager, false);
                }
            }
            // The coroutine yields once every 50 entries. Worked: 120 new entries yield after the
            // 50th and the 100th, the last 20 follow in the next frame, and _OnFinish runs one
            // frame after that.
            workCount++;
            if (workCount == DELAY_COUNT)
            {
                workCount = 0;
                yield return null;
            }
        }

        yield return null;
        _OnFinish();
    }

    /// <summary>
    /// Creates a preview entry (NextOpen(0, 0)) for each next-unlock target that is set and not
    /// already shown. The building and sushi shop previews go on the first building shelf with
    /// room, the animal and its shed on the animal shelves, and the tree on the tree shelf.
    /// </summary>
    private void SetNextUnlock()
    {
        ShopItemManager building = null;
        ShopItemManager sushishopBuilding = null;
        ShopItemManager animal = null;
        ShopItemManager shack = null;
        ShopItemManager tree = null;
        ItemListParam itemParam = GameController.sInstance.m_ItemList;
        // The NowDisplay field records the target, so later opens do not add a second preview for
        // it.
        if (this.m_NextUnlockBuilding != ItemList.NONE && this.m_NowDisplayNextBuilding != this.m_NextUnlockBuilding)
        {
            building = this.CreateShopItem();
            building.name = this.m_NextUnlockBuilding.ToString();
            building.m_ItemList = this.m_NextUnlockBuilding;
            building.SetUI();
            building.NextOpen(0, 0);
            this.m_NowDisplayNextBuilding = this.m_NextUnlockBuilding;
            this.m_NowDisplayNextBuildingShopManager = building;
            ItemList itemName = building.m_ItemList;
            ShopType type = itemParam.Param[(int)itemName].ShopType;
            if (m_BuildingShelf0List.Count < 4)
            {
                building.transform.parent = m_BuildingShelf0.transform;
                building.transform.localPosition = m_ShelfPosition4[m_BuildingShelf0List.Count];
                m_BuildingShelf0List.Add(building);
            }
            else if (m_BuildingShelf1List.Count < 4)
            {
                building.transform.parent = m_BuildingShelf1.transform;
                building.transform.localPosition = m_ShelfPosition4[m_BuildingShelf1List.Count];
                m_BuildingShelf1List.Add(building);
            }
            else if (m_BuildingShelf2List.Count < 4)
            {
                building.transform.parent = m_BuildingShelf2.transform;
                building.transform.localPosition = m_ShelfPosition4[m_BuildingShelf2List.Count];
                m_BuildingShelf2List.Add(building);
            }
            else if (m_BuildingShelf3List.Count < 4)
            {
                building.transform.parent = m_BuildingShelf3.transform;
                building.transform.localPosition = m_ShelfPosition4[m_BuildingShelf3List.Count];
                m_BuildingShelf3List.Add(building);
            }
            else if (m_BuildingShelf4List.Count < 4)
            {
                building.transform.parent = m_BuildingShelf4.transform;
                building.transform.localPosition = m_ShelfPosition4[m_BuildingShelf4List.Count];
                m_BuildingShelf4List.Add(building);
            }
            else if (m_BuildingShelf5List.Count < 4)
            {
                building.transform.parent = m_BuildingShelf5.transform;
                building.transform.localPosition = m_ShelfPosition4[m_BuildingShelf5List.Count];
                m_BuildingShelf5List.Add(building);
            }
            else if (m_BuildingShelf6List.Count < 4)
            {
                building.transform.parent = m_BuildingShelf6.transform;
                building.transform.localPosition = m_ShelfPosition4[m_BuildingShelf6List.Count];
                m_BuildingShelf6List.Add(building);
            }
            else if (m_BuildingShelf7List.Count < 4)
            {
                building.transform.parent = m_BuildingShelf7.transform;
                building.transform.localPosition = m_ShelfPosition4[m_BuildingShelf7List.Count];
                m_BuildingShelf7List.Add(building);
            }
            else if (m_BuildingShelf8List.Count < 4)
            {
                building.transform.parent = m_BuildingShelf8.transform;
                building.transform.localPosition = m_ShelfPosition4[m_BuildingShelf8List.Count];
                m_BuildingShelf8List.Add(building);
            }
            building.transform.localScale = Vector3.one;
        }
        if (this.m_SushiShopUnlockBuilding != ItemList.NONE && this.m_SushiShopNowDisplayNextBuilding != this.m_SushiShopUnlockBuilding)
        {
            sushishopBuilding = this.CreateShopItem();
            sushishopBuilding.name = this.m_SushiShopUnlockBuilding.ToString();
            sushishopBuilding.m_ItemList = this.m_SushiShopUnlockBuilding;
            sushishopBuilding.SetUI();
            sushishopBuilding.NextOpen(0, 0);
            this.m_SushiShopNowDisplayNextBuilding = this.m_SushiShopUnlockBuilding;
            this.m_SushiShopNowDisplayNextBuildingShopManager = sushishopBuilding;
            ItemList itemName = sushishopBuilding.m_ItemList;
            ShopType type = itemParam.Param[(int)itemName].ShopType;
            if (m_BuildingShelf0List.Count < 4)
            {
                sushishopBuilding.transform.parent = m_BuildingShelf0.transform;
                sushishopBuilding.transform.localPosition = m_ShelfPosition4[m_BuildingShelf0List.Count];
                m_BuildingShelf0List.Add(sushishopBuilding);
            }
            else if (m_BuildingShelf1List.Count < 4)
            {
                sushishopBuilding.transform.parent = m_BuildingShelf1.transform;
                sushishopBuilding.transform.localPosition = m_ShelfPosition4[m_BuildingShelf1List.Count];
                m_BuildingShelf1List.Add(sushishopBuilding);
            }
            else if (m_BuildingShelf2List.Count < 4)
            {
                sushishopBuilding.transform.parent = m_BuildingShelf2.transform;
                sushishopBuilding.transform.localPosition = m_ShelfPosition4[m_BuildingShelf2List.Count];
                m_BuildingShelf2List.Add(sushishopBuilding);
            }
            else if (m_BuildingShelf3List.Count < 4)
            {
                sushishopBuilding.transform.parent = m_BuildingShelf3.transform;
                sushishopBuilding.transform.localPosition = m_ShelfPosition4[m_BuildingShelf3List.Count];
                m_BuildingShelf3List.Add(sushishopBuilding);
            }
            else if (m_BuildingShelf4List.Count < 4)
            {
                sushishopBuilding.transform.parent = m_BuildingShelf4.transform;
                sushishopBuilding.transform.localPosition = m_ShelfPosition4[m_BuildingShelf4List.Count];
                m_BuildingShelf4List.Add(sushishopBuilding);
            }
            else if (m_BuildingShelf5List.Count < 4)
            {
                sushishopBuilding.transform.parent = m_BuildingShelf5.transform;
                sushishopBuilding.transform.localPosition = m_ShelfPosition4[m_BuildingShelf5List.Count];
                m_BuildingShelf5List.Add(sushishopBuilding);
            }
            else if (m_BuildingShelf6List.Count < 4)
            {
                sushishopBuilding.transform.parent = m_BuildingShelf6.transform;
                sushishopBuilding.transform.localPosition = m_ShelfPosition4[m_BuildingShelf6List.Count];
                m_BuildingShelf6List.Add(sushishopBuilding);
            }
            else if (m_BuildingShelf7List.Count < 4)
            {
                sushishopBuilding.transform.parent = m_BuildingShelf7.transform;
                sushishopBuilding.transform.localPosition = m_ShelfPosition4[m_BuildingShelf7List.Count];
                m_BuildingShelf7List.Add(sushishopBuilding);
            }
            else if (m_BuildingShelf8List.Count < 4)
            {
                sushishopBuilding.transform.parent = m_BuildingShelf8.transform;
                sushishopBuilding.transform.localPosition = m_ShelfPosition4[m_BuildingShelf8List.Count];
                m_BuildingShelf8List.Add(sushishopBuilding);
            }
            sushishopBuilding.transform.localScale = Vector3.one;
        }
        // The animal and shed previews share the two animal shelves, with the animal placed first.
        if (this.m_NextUnlockAnimal != ItemList.NONE && this.m_NowDisplayNextAnimal != this.m_NextUnlockAnimal)
        {
            animal = this.CreateShopItem();
            animal.name = this.m_NextUnlockAnimal.ToString();
            animal.m_ItemList = this.m_NextUnlockAnimal;
            animal.SetUI();
            animal.NextOpen(0, 0);
            this.m_NowDisplayNextAnimal = this.m_NextUnlockAnimal;
            this.m_NowDisplayNextAnimalShopManager = animal;
            if (m_AnimalShelf0List.Count < 4)
            {
                animal.transform.parent = m_AnimalShelf0.transform;
                animal.transform.localPosition = m_ShelfPosition4[m_AnimalShelf0List.Count];
                m_AnimalShelf0List.Add(animal);
            }
            else if (m_AnimalShelf1List.Count < 4)
            {
                animal.transform.parent = m_AnimalShelf1.transform;
                animal.transform.localPosition = m_ShelfPosition4[m_AnimalShelf1List.Count];
                m_AnimalShelf1List.Add(animal);
            }
            animal.transform.localScale = Vector3.one;
        }
        if (this.m_NextUnlockShack != ItemList.NONE && this.m_NowDisplayNextShack != this.m_NextUnlockShack)
        {
            shack = this.CreateShopItem();
            shack.name = this.m_NextUnlockShack.ToString();
            shack.m_ItemList = this.m_NextUnlockShack;
            shack.SetUI();
            shack.NextOpen(0, 0);
            this.m_NowDisplayNextShack = this.m_NextUnlockShack;
            this.m_NowDisplayNextShackShopManager = shack;
            if (m_AnimalShelf0List.Count < 4)
            {
                shack.transform.parent = m_AnimalShelf0.transform;
                shack.transform.localPosition = m_ShelfPosition4[m_AnimalShelf0List.Count];
                m_AnimalShelf0List.Add(shack);
            }
            else if (m_AnimalShelf1List.Count < 4)
            {
                shack.transform.parent = m_AnimalShelf1.transform;
                shack.transform.localPosition = m_ShelfPosition4[m_AnimalShelf1List.Count];
                m_AnimalShelf1List.Add(shack);
            }
            shack.transform.localScale = Vector3.one;
        }
        if (this.m_NextUnlockTree != ItemList.NONE && this.m_NowDisplayNextTree != this.m_NextUnlockTree)
        {
            tree = this.CreateShopItem();
            tree.name = this.m_NextUnlockTree.ToString();
            tree.m_ItemList = this.m_NextUnlockTree;
            tree.SetUI();
            tree.NextOpen(0, 0);
            this.m_NowDisplayNextTree = this.m_NextUnlockTree;
            this.m_NowDisplayNextTreeShopManager = tree;
            if (m_TreeShelfList.Count < 4)
            {
                tree.transform.parent = m_TreeShelf.transform;
                tree.transform.localPosition = m_ShelfPosition4[m_TreeShelfList.Count];
                m_TreeShelfList.Add(tree);
            }
            tree.transform.localScale = Vector3.one;
        }
    }
    /// <summary>
    /// Places a deco entry. While the fixed shelf has fewer than four entries, the entry takes the
    /// slot equal to that count. After that, m_DecoPartCount picks the slot on the newest clone,
    /// and a count of 0 instantiates a new clone. The counter advances and wraps at 4 in every
    /// case, which keeps it in step with how full the fixed shelf is.
    /// </summary>
    private void DecoShelfSet(ShopItemManager item)
    {
        if (m_DecoPartShelfList.Count < 4)
        {
            item.transform.parent = m_DecoPartShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[m_DecoPartShelfList.Count];
            if (m_DecoPartShelfList.Count == 0)
            {
                m_DecoShelfList.Add(m_DecoPartShelf.transform);
            }
        }
        else if (m_DecoPartCount == 0)
        {
            GameObject obj = (GameObject)GameObject.Instantiate(m_DecoPartShelfBase);
            // New clones are parented to the scroll object, so SetShelf can stack them with the
            // fixed shelves.
            m_DecoShelfList.Add(obj.transform);
            obj.transform.parent = m_ScrollObj.transform;
            m_TargetDecoShelf = obj.transform;
            item.transform.parent = m_TargetDecoShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[m_DecoPartCount];
        }
        else if (m_DecoPartCount < 4)
        {
            item.transform.parent = m_TargetDecoShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[m_DecoPartCount];
        }
        m_DecoPartCount++;
        if (m_DecoPartCount >= 4)
        {
            m_DecoPartCount = 0;
        }
        // The Contains check stops an entry that is placed again from being listed twice.
        if (!m_DecoPartShelfList.Contains(item))
        {
            m_DecoPartShelfList.Add(item);
        }
        item.transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Places a season entry with the same fixed-shelf-then-counter scheme on the season shelves.
    /// </summary>
    private void SeasonShelfSet(ShopItemManager item)
    {
        if (m_SeasonPartShelfList.Count < 4)
        {
            item.transform.parent = m_SeasonShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[m_SeasonPartShelfList.Count];
            if (m_SeasonPartShelfList.Count == 0)
            {
                m_SeasonShelfList.Add(m_SeasonShelf.transform);
            }
        }
        else if (m_SeasonCount == 0)
        {
            GameObject obj = (GameObject)GameObject.Instantiate(m_SeasonShelfBase);
            m_SeasonShelfList.Add(obj.transform);
            obj.transform.parent = m_ScrollObj.transform;
            m_TargetSeasonShelf = obj.transform;
            item.transform.parent = m_TargetSeasonShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[m_SeasonCount];
        }
        else if (m_SeasonCount < 4)
        {
            // If no clone target has been set in this session, the last shelf in the list is used.
            if (m_TargetSeasonShelf == null)
            {
                m_TargetSeasonShelf = m_SeasonShelfList[m_SeasonShelfList.Count - 1];
            }
            item.transform.parent = m_TargetSeasonShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[m_SeasonCount];
        }
        m_SeasonCount++;
        if (m_SeasonCount >= 4)
        {
            m_SeasonCount = 0;
        }
        m_SeasonPartShelfList.Add(item);
        item.transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Re-packs the season entries four per shelf in list order, then removes the last shelf found
    /// with no children.
    /// </summary>
    private void StartOverSeasonShelfSet()
    {
        int currentPosIndex = 0;
        int shelfIndex = 0;
        for (int i = 0; i < this.m_SeasonPartShelfList.Count; i++)
        {
            if (currentPosIndex < 3)
            {
                this.m_SeasonPartShelfList[i].transform.parent = this.m_SeasonShelfList[shelfIndex];
                this.m_SeasonPartShelfList[i].transform.localPosition = this.m_ShelfPosition4[currentPosIndex];
            }
            else if (currentPosIndex == 3)
            {
                this.m_SeasonPartShelfList[i].transform.parent = this.m_SeasonShelfList[shelfIndex];
                this.m_SeasonPartShelfList[i].transform.localPosition = this.m_ShelfPosition4[currentPosIndex];
                shelfIndex++;
            }
            currentPosIndex++;
            if (currentPosIndex >= 4)
            {
                currentPosIndex = 0;
            }
            this.m_SeasonPartShelfList[i].transform.localScale = Vector3.one;
        }
        // Parenting is finished before the empty check, so a shelf counts as empty only after
        // every entry has been placed.
        Transform destroyth = null;
        for (int i = 0; i < this.m_SeasonShelfList.Count; i++)
        {
            if (this.m_SeasonShelfList[i].childCount == 0)
            {
                destroyth = this.m_SeasonShelfList[i];
            }
        }
        if (destroyth != null)
        {
            this.m_SeasonShelfList.Remove(destroyth);
            GameObject.Destroy(destroyth.gameObject);
        }
    }
    /// <summary>
    /// Places a rod entry on the fishing shelves with the same fixed-shelf-then-counter scheme as
    /// DecoShelfSet.
    /// </summary>
    private void FishingShelfSet(ShopItemManager item)
    {
        if (m_FishingPartShelfList.Count < 4)
        {
            item.transform.parent = m_FishingShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[m_FishingPartShelfList.Count];
            if (m_FishingPartShelfList.Count == 0)
            {
                m_FishingShelfList.Add(m_FishingShelf.transform);
            }
        }
        else if (m_FishingCount == 0)
        {
            GameObject obj = (GameObject)GameObject.Instantiate(m_FishingShelfBase);
            m_FishingShelfList.Add(obj.transform);
            obj.transform.parent = m_ScrollObj.transform;
            m_TargetFishingShelf = obj.transform;
            item.transform.parent = m_TargetFishingShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[m_FishingCount];
        }
        else if (m_FishingCount < 4)
        {
            item.transform.parent = m_TargetFishingShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[m_FishingCount];
        }
        m_FishingCount++;
        if (m_FishingCount >= 4)
        {
            m_FishingCount = 0;
        }
        if (!m_FishingPartShelfList.Contains(item))
        {
            m_FishingPartShelfList.Add(item);
        }
        item.transform.localScale = Vector3.one;
    }
    private void SnoopyShelfSet(ShopItemManager item)
    {
        // Places a campaign entry by its index in the list. Index 0 registers the fixed shelf,
        // every multiple of four instantiates a new shelf and uses slot 0, and other indexes use
        // index mod 4 on the current target. Worked: the 5th entry (index 4) starts a second
        // shelf, and the 6th goes to its slot 1.
        if (m_SnoopyPartShelfList.Count == 0)
        {
            m_SnoopyShelfList.Add(m_SnoopyShelf.transform);
            item.transform.parent = m_SnoopyShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[m_SnoopyPartShelfList.Count];
            m_TargetSnoopyShelf = m_SnoopyShelf.transform;
        }
        else if ((m_SnoopyPartShelfList.Count % 4) == 0)
        {
            GameObject obj = (GameObject)GameObject.Instantiate(m_SnoopyShelfBase);
            m_SnoopyShelfList.Add(obj.transform);
            obj.transform.parent = m_ScrollObj.transform;
            m_TargetSnoopyShelf = obj.transform;
            item.transform.parent = m_TargetSnoopyShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[0];
        }
        else
        {
            item.transform.parent = m_TargetSnoopyShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[m_SnoopyPartShelfList.Count % 4];
        }
        if (!m_SnoopyPartShelfList.Contains(item))
        {
            m_SnoopyPartShelfList.Add(item);
        }
        item.transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Places entries for the second campaign the same way.
    /// </summary>
    private void FunassyiShelfSet(ShopItemManager item)
    {
        if (m_FunassyiPartShelfList.Count == 0)
        {
            m_FunassyiShelfList.Add(m_FunassyiShelf.transform);
            item.transform.parent = m_FunassyiShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[m_FunassyiPartShelfList.Count];
            m_TargetFunassyiShelf = m_FunassyiShelf.transform;
        }
        else if ((m_FunassyiPartShelfList.Count % 4) == 0)
        {
            GameObject obj = (GameObject)GameObject.Instantiate(m_FunassyiShelfBase);
            m_FunassyiShelfList.Add(obj.transform);
            obj.transform.parent = m_ScrollObj.transform;
            m_TargetFunassyiShelf = obj.transform;
            item.transform.parent = m_TargetFunassyiShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[0];
        }
        else
        {
            item.transform.parent = m_TargetFunassyiShelf.transform;
            item.transform.localPosition = m_ShelfPosition4[m_FunassyiPartShelfList.Count % 4];
        }
        if (!m_FunassyiPartShelfList.Contains(item))
        {
            m_FunassyiPartShelfList.Add(item);
        }
        item.transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Closes the Akindo speech and clears the selection, so the next purchase press uses
    /// m_LostItem if one is set.
    /// </summary>
    private void AkindoSpeechOff()
    {
        this.m_SelectItem = ItemList.NONE;
        this.m_AkindoSpeech.gameObject.SetActive(false);
        this.m_AkindoSpeechFlag = false;
    }
    /// <summary>
    /// Scrolls to yPosition, clamped to the span of active children whose name contains "Shelf".
    /// The lower bound is raised by 300 but never past the top bound. The result is also stored for
    /// reopening.
    /// </summary>
    public void SetScrollPosition(float yPosition)
    {
        Transform scrollTrans = this.m_ScrollObj.transform;
        float min = float.MaxValue;
        float max = float.MinValue;
        foreach (Transform child in scrollTrans)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            if (child.name.IndexOf("Shelf") == -1)
            {
                continue;
            }
            float tmp = child.localPosition.y;
            min = Mathf.Min(tmp, min);
            max = Mathf.Max(tmp, max);
        }
        // Worked: shelves at y 0, -350 and -700 give a range of -400 to 0, so a request of -1000
        // clamps to -400 and sets y to 400.
        min = Mathf.Min(min + 300.0f, max);
        Vector3 position = scrollTrans.localPosition;
        // 下に倒すと座標がマイナス方向に増える
        position.y = -(Mathf.Clamp(yPosition, min, max));
        scrollTrans.localPosition = this.scrollPosition = position;
    }
    /// <summary>
    /// Chooses preview targets and adds locked entries. At level 10 or more it searches for the
    /// next building, animal and tree while the player is below the unlock level of the matching
    /// m_Last item. At any level it then builds deco previews and rod entries.
    /// </summary>
    public void NextCheck()
    {
        ItemListParam itemParam = GameController.sInstance.m_ItemList;
        if (PlayerController.GetLevel() >= 10)
        {
            // The building search also runs while the fishing level is 7 or less, even when the
            // player is past the reference building's unlock level.
            if (PlayerController.GetLevel() < itemParam.Param[(int)this.m_LastBuilding].UnLockLevel || FishingController.sInstance.m_FishingLevel <= 7)
            {
                this.NextBuildingCheck();
            }
            if (PlayerController.GetLevel() < itemParam.Param[(int)this.m_LastAnimal].UnLockLevel)
            {
                this.NextAnimalCheck();
            }
            if (PlayerController.GetLevel() < itemParam.Param[(int)this.m_LastTree].UnLockLevel)
            {
                this.NextTreeCheck();
            }
        }
        UnlockDecoCreate();
        SetFishingItem();
    }
    /// <summary>
    /// At level 10 or more while the campaign runs, shows the campaign shelf and its end date.
    /// Items that already have an entry get their UI and held count refreshed; others get a new
    /// entry placed by SnoopyShelfSet and recorded so later opens reuse it. Otherwise the fixed
    /// shelf and every clone are hidden.
    /// </summary>
    public void SetUpSnoopyDecoparts()
    {
        if (10 <= PlayerController.GetLevel() && EventController.IS_ACTIVE_SNOOPY_DECOPARTS)
        {
            m_SnoopyShelf.SetActive(true);
            m_SnoopyCampaignEndDate.SetText(string.Format(GameString.GetString("SHOPLIMITEDTIME"), EventController.SNOOPY_DECOPARTS_END_DATE));
            ItemListParam.InnerClass[] itemParam = GameController.sInstance.m_ItemList.Param;
            foreach (ItemList decoParts in CampaignDecoPartsController.SnoopyDecoPartsTable)
            {
                // An entry is reused only when the item is both in the recommend list and in the
                // keyed dictionary.
                if (this.m_RecommendSnoopyList.Contains(decoParts) && this.m_SnoopyShopItems.ContainsKey(decoParts))
                {
                    ShopItemManager manager = this.m_SnoopyShopItems[decoParts];
                    manager.SetSnoopyItem();
                    manager.SetUI();
                    if (PlayerController.InBox(manager.m_ItemList))
                    {
                        Debug.Log("@@ " + PlayerController.GetCountInBox(manager.m_ItemList));
                        manager.Hold(PlayerController.GetCountInBox(manager.m_ItemList));
                    }
                }
                else
                {
                    ShopItemManager manager = this.CreateShopItem();
                    manager.name = decoParts.ToString();
                    manager.m_ItemList = decoParts;
                    manager.SetSnoopyItem();
                    manager.SetUI();
                    if (PlayerController.InBox(manager.m_ItemList))
                    {
                        Debug.Log("@@ " + PlayerController.GetCountInBox(manager.m_ItemList));
                        manager.Hold(PlayerController.GetCountInBox(manager.m_ItemList));
                    }
                    this.SnoopyShelfSet(manager);
                    if (!this.m_RecommendSnoopyList.Contains(decoParts))
                    {
                        m_RecommendSnoopyList.Add(decoParts);
                    }
                    if (!this.m_SnoopyShopItems.ContainsKey(decoParts))
                    {
                        this.m_SnoopyShopItems.Add(decoParts, manager);
                    }
                    manager.transform.FindChild("ShopItemIcon").GetComponent<ButtonManager>().CallBackClass = this.gameObject;
                }
            }
        }
        else
        {
            // The clones are hidden too, because SetShelf still positions every shelf in this
            // list.
            this.m_SnoopyShelf.SetActive(false);
            foreach (Transform t in m_SnoopyShelfList)
            {
                t.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Runs the same set-up for the second campaign.
    /// </summary>
    public void SetUpFunassyiDecoparts()
    {
        if (10 <= PlayerController.GetLevel() && EventController.IS_ACTIVE_FUNASSYI_DECOPARTS)
        {
            m_FunassyiShelf.SetActive(true);
            m_FunassyiCampaignEndDate.SetText(string.Format(GameString.GetString("SHOPLIMITEDTIME"), EventController.FUNASSYI_DECOPARTS_END_DATE));
            ItemListParam.InnerClass[] itemParam = GameController.sInstance.m_ItemList.Param;
            foreach (ItemList decoParts in CampaignDecoPartsController.FunassyiDecoPartsTable)
            {
                if (this.m_RecommendFunassyiList.Contains(decoParts) && this.m_FunassyiShopItems.ContainsKey(decoParts))
                {
                    ShopItemManager manager = this.m_FunassyiShopItems[decoParts];
                    manager.SetFunassyiItem();
                    manager.SetUI();
                    if (PlayerController.InBox(manager.m_ItemList))
                    {
                        manager.Hold(PlayerController.GetCountInBox(manager.m_ItemList));
                    }
                }
                else
                {
                    // This entry is instantiated directly, not through CreateShopItem, so it is
                    // not in m_ShopSpriteList and SpriteLoad does not reach it.
                    ShopItemManager manager = (ShopItemManager)GameObject.Instantiate(sInstance.m_ShopItemObj);
                    manager.name = decoParts.ToString();
                    manager.m_ItemList = decoParts;
                    manager.SetFunassyiItem();
                    manager.SetUI();
                    if (PlayerController.InBox(manager.m_ItemList))
                    {
                        manager.Hold(PlayerController.GetCountInBox(manager.m_ItemList));
                    }
                    this.FunassyiShelfSet(manager);
                    if (!this.m_RecommendFunassyiList.Contains(decoParts))
                    {
                        m_RecommendFunassyiList.Add(decoParts);
                    }
                    if (!this.m_FunassyiShopItems.ContainsKey(decoParts))
                    {
                        this.m_FunassyiShopItems.Add(decoParts, manager);
                    }
                    manager.transform.FindChild("ShopItemIcon").GetComponent<ButtonManager>().CallBackClass = this.gameObject;
                }
            }
        }
        else
        {
            this.m_FunassyiShelf.SetActive(false);
            foreach (Transform t in m_FunassyiShelfList)
            {
                t.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Finds the next building to preview by scanning level rows from the player's level + 1
    /// upward, for at most 100 rows. Within a row all six slots are tested and the last qualifying
    /// slot wins. A slot qualifies when its function is unlocked and its item is a BUILDING other
    /// than FIELD.
    /// </summary>
    private void NextBuildingCheck()
    {
        int level = PlayerController.GetLevel();
        int j = 1;
        LevelController levelController = GameController.sInstance.m_LevelController;
        ItemListParam itemParam = GameController.sInstance.m_ItemList;
        bool flag = true;
        while (flag)
        {
            if (levelController.Param[level + j].LevelUnLockItem_0 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_0].FunctionType) &&
                    itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_0].ShopType == ShopType.BUILDING &&
                        itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_0].ObjectName != ItemList.FIELD)
            {
                // FLOWERBED stops qualifying once the player reaches
                // FlowerBedSettings.FLOWERBED_UNLOCK_LV.
                if (level < FlowerBedSettings.FLOWERBED_UNLOCK_LV || itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_0].ObjectName != ItemList.FLOWERBED)
                {
                    this.m_NextUnlockBuilding = levelController.Param[level + j].LevelUnLockItem_0;
                    flag = false;
                }

            }
            if (levelController.Param[level + j].LevelUnLockItem_1 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_1].FunctionType) &&
                    itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_1].ShopType == ShopType.BUILDING &&
                        itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_1].ObjectName != ItemList.FIELD)
            {
                if (level < FlowerBedSettings.FLOWERBED_UNLOCK_LV || itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_1].ObjectName != ItemList.FLOWERBED)
                {
                    this.m_NextUnlockBuilding = levelController.Param[level + j].LevelUnLockItem_1;
                    flag = false;
                }
            }
            if (levelController.Param[level + j].LevelUnLockItem_2 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_2].FunctionType) &&
                    itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_2].ShopType == ShopType.BUILDING &&
                        itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_2].ObjectName != ItemList.FIELD)
            {
                if (level < FlowerBedSettings.FLOWERBED_UNLOCK_LV || itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_2].ObjectName != ItemList.FLOWERBED)
                {
                    this.m_NextUnlockBuilding = levelController.Param[level + j].LevelUnLockItem_2;
                    flag = false;
                }
            }
            if (levelController.Param[level + j].LevelUnLockItem_3 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_3].FunctionType) &&
                    itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_3].ShopType == ShopType.BUILDING &&
                        itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_3].ObjectName != ItemList.FIELD)
            {
                if (level < FlowerBedSettings.FLOWERBED_UNLOCK_LV || itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_3].ObjectName != ItemList.FLOWERBED)
                {
                    this.m_NextUnlockBuilding = levelController.Param[level + j].LevelUnLockItem_3;
                    flag = false;
                }
            }
            if (levelController.Param[level + j].LevelUnLockItem_4 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_4].FunctionType) &&
                    itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_4].ShopType == ShopType.BUILDING &&
                        itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_4].ObjectName != ItemList.FIELD)
            {
                if (level < FlowerBedSettings.FLOWERBED_UNLOCK_LV || itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_4].ObjectName != ItemList.FLOWERBED)
                {
                    this.m_NextUnlockBuilding = levelController.Param[level + j].LevelUnLockItem_4;
                    flag = false;
                }
            }
            if (levelController.Param[level + j].LevelUnLockItem_5 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_5].FunctionType) &&
                    itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_5].ShopType == ShopType.BUILDING &&
                        itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_5].ObjectName != ItemList.FIELD)
            {
                if (level < FlowerBedSettings.FLOWERBED_UNLOCK_LV || itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_5].ObjectName != ItemList.FLOWERBED)
                {
                    this.m_NextUnlockBuilding = levelController.Param[level + j].LevelUnLockItem_5;
                    flag = false;
                }
            }
            // The row limit ends the search even if no building qualifies, leaving the previous
            // target in place.
            j++;
            if (j > 100)
            {
                flag = false;
            }
        }
        // Once fishing is extended, the sushi shop becomes the second building target for as long
        // as it is not yet a shop-line item.
        if (FishingController.sInstance.HasExtended())
        {
            if (PlayerController.CheckShopLineItem(ItemList.SUSHISHOP) == false)
            {
                this.m_SushiShopUnlockBuilding = ItemList.SUSHISHOP;
            }
        }

    }
    /// <summary>
    /// Finds the first row above the player's level that has an ANIMAL-type slot, and takes the
    /// first such slot in that row. The 100-row limit ends the search without a result.
    /// </summary>
    public void NextAnimalCheck()
    {
        int level = PlayerController.GetLevel();
        bool flag = true;
        int j = 1;
        ItemList targetAnimal = ItemList.NONE;
        LevelController levelController = GameController.sInstance.m_LevelController;
        ItemListParam itemParam = GameController.sInstance.m_ItemList;
        while (flag)
        {
            if (levelController.Param[level + j].LevelUnLockItem_0 != ItemList.NONE)
            {
                if (itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_0].ShopType == ShopType.ANIMAL)
                {
                    targetAnimal = levelController.Param[level + j].LevelUnLockItem_0;
                    flag = false;
                }
            }
            // Each later slot is tested only while nothing has been found, so the earliest slot in
            // the row wins.
            if (flag && levelController.Param[level + j].LevelUnLockItem_1 != ItemList.NONE)
            {
                if (itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_1].ShopType == ShopType.ANIMAL)
                {
                    targetAnimal = levelController.Param[level + j].LevelUnLockItem_1;
                    flag = false;
                }
            }
            if (flag && levelController.Param[level + j].LevelUnLockItem_2 != ItemList.NONE)
            {
                if (itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_2].ShopType == ShopType.ANIMAL)
                {
                    targetAnimal = levelController.Param[level + j].LevelUnLockItem_2;
                    flag = false;
                }
            }
            if (flag && levelController.Param[level + j].LevelUnLockItem_3 != ItemList.NONE)
            {
                if (itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_3].ShopType == ShopType.ANIMAL)
                {
                    targetAnimal = levelController.Param[level + j].LevelUnLockItem_3;
                    flag = false;
                }
            }
            if (flag && levelController.Param[level + j].LevelUnLockItem_4 != ItemList.NONE)
            {
                if (itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_4].ShopType == ShopType.ANIMAL)
                {
                    targetAnimal = levelController.Param[level + j].LevelUnLockItem_4;
                    flag = false;
                }
            }
            if (flag && levelController.Param[level + j].LevelUnLockItem_5 != ItemList.NONE)
            {
                if (itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_5].ShopType == ShopType.ANIMAL)
                {
                    targetAnimal = levelController.Param[level + j].LevelUnLockItem_5;
                    flag = false;
                }
            }
            j++;
            if (j > 100)
            {
                flag = false;
            }
        }
        // Either the animal or its shed maps to the same animal-and-shed pair of preview targets.
        if (targetAnimal != ItemList.NONE)
        {
            switch (targetAnimal)
            {
                case ItemList.CHICKENCOOP:
                case ItemList.CHICKEN:
                    this.m_NextUnlockAnimal = ItemList.CHICKEN;
                    this.m_NextUnlockShack = ItemList.CHICKENCOOP;
                    break;
                case ItemList.APIARY:
                case ItemList.BEE:
                    this.m_NextUnlockAnimal = ItemList.BEE;
                    this.m_NextUnlockShack = ItemList.APIARY;
                    break;
                case ItemList.COWPASTURE:
                case ItemList.COW:
                    this.m_NextUnlockAnimal = ItemList.COW;
                    this.m_NextUnlockShack = ItemList.COWPASTURE;
                    break;
                case ItemList.PIGPEN:
                case ItemList.PIG:
                    this.m_NextUnlockAnimal = ItemList.PIG;
                    this.m_NextUnlockShack = ItemList.PIGPEN;
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Finds the first TREE-type slot above the player's level. break leaves the loop at the first
    /// hit, and the 100-row limit ends a search that finds nothing.
    /// </summary>
    public void NextTreeCheck()
    {
        int level = PlayerController.GetLevel();
        bool flag = true;
        int j = 1;
        LevelController levelController = GameController.sInstance.m_LevelController;
        ItemListParam itemParam = GameController.sInstance.m_ItemList;
        while (flag)
        {
            if (levelController.Param[level + j].LevelUnLockItem_0 != ItemList.NONE && itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_0].ShopType == ShopType.TREE)
            {
                this.m_NextUnlockTree = levelController.Param[level + j].LevelUnLockItem_0;
                break;
            }
            else if (levelController.Param[level + j].LevelUnLockItem_1 != ItemList.NONE && itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_1].ShopType == ShopType.TREE)
            {
                this.m_NextUnlockTree = levelController.Param[level + j].LevelUnLockItem_1;
                break;
            }
            else if (levelController.Param[level + j].LevelUnLockItem_2 != ItemList.NONE && itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_2].ShopType == ShopType.TREE)
            {
                this.m_NextUnlockTree = levelController.Param[level + j].LevelUnLockItem_2;
                break;
            }
            else if (levelController.Param[level + j].LevelUnLockItem_3 != ItemList.NONE && itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_3].ShopType == ShopType.TREE)
            {
                this.m_NextUnlockTree = levelController.Param[level + j].LevelUnLockItem_3;
                break;
            }
            else if (levelController.Param[level + j].LevelUnLockItem_4 != ItemList.NONE && itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_4].ShopType == ShopType.TREE)
            {
                this.m_NextUnlockTree = levelController.Param[level + j].LevelUnLockItem_4;
                break;
            }
            else if (levelController.Param[level + j].LevelUnLockItem_5 != ItemList.NONE && itemParam.Param[(int)levelController.Param[level + j].LevelUnLockItem_5].ShopType == ShopType.TREE)
            {
                this.m_NextUnlockTree = levelController.Param[level + j].LevelUnLockItem_5;
                break;
            }
            j++;
            if (j > 100)
            {
                flag = false;
            }
        }
    }
    /// <summary>
    /// Destroys each preview whose item is now unlocked and removes it from its shelf list. The
    /// NowDisplay fields keep their value, so SetNextUnlock does not add another preview for that
    /// item.
    /// </summary>
    public void NextObjectDestroy()
    {
        if (PlayerController.GetUnlockedShopLineItemList().Contains(this.m_NowDisplayNextBuilding))
        {
            if (this.m_NowDisplayNextBuildingShopManager != null)
            {
                GameObject.Destroy(this.m_NowDisplayNextBuildingShopManager.gameObject);
                if (m_BuildingShelf0List.Contains(m_NowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf0List.Remove(m_NowDisplayNextBuildingShopManager);
                    // Only the building previews ask their shelf to force its children active
                    // again after removal.
                    m_BuildingShelf0.GetComponent<Shelf>().ForceSetChildActive();
                }
                else if (m_BuildingShelf1List.Contains(m_NowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf1List.Remove(m_NowDisplayNextBuildingShopManager);
                    m_BuildingShelf1.GetComponent<Shelf>().ForceSetChildActive();
                }
                else if (m_BuildingShelf2List.Contains(m_NowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf2List.Remove(m_NowDisplayNextBuildingShopManager);
                    m_BuildingShelf2.GetComponent<Shelf>().ForceSetChildActive();
                }
                else if (m_BuildingShelf3List.Contains(m_NowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf3List.Remove(m_NowDisplayNextBuildingShopManager);
                    m_BuildingShelf3.GetComponent<Shelf>().ForceSetChildActive();
                }
                else if (m_BuildingShelf4List.Contains(m_NowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf4List.Remove(m_NowDisplayNextBuildingShopManager);
                    m_BuildingShelf4.GetComponent<Shelf>().ForceSetChildActive();
                }
                else if (m_BuildingShelf5List.Contains(m_NowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf5List.Remove(m_NowDisplayNextBuildingShopManager);
                    m_BuildingShelf5.GetComponent<Shelf>().ForceSetChildActive();
                }
                else if (m_BuildingShelf6List.Contains(m_NowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf6List.Remove(m_NowDisplayNextBuildingShopManager);
                    m_BuildingShelf6.GetComponent<Shelf>().ForceSetChildActive();
                }
                else if (m_BuildingShelf7List.Contains(m_NowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf7List.Remove(m_NowDisplayNextBuildingShopManager);
                    m_BuildingShelf7.GetComponent<Shelf>().ForceSetChildActive();
                }
                else if (m_BuildingShelf8List.Contains(m_NowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf8List.Remove(m_NowDisplayNextBuildingShopManager);
                    m_BuildingShelf8.GetComponent<Shelf>().ForceSetChildActive();
                }
            }
        }
        if (PlayerController.GetUnlockedShopLineItemList().Contains(this.m_SushiShopNowDisplayNextBuilding))
        {
            if (this.m_SushiShopNowDisplayNextBuildingShopManager != null)
            {
                GameObject.Destroy(this.m_SushiShopNowDisplayNextBuildingShopManager.gameObject);
                if (m_BuildingShelf0List.Contains(m_SushiShopNowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf0List.Remove(m_SushiShopNowDisplayNextBuildingShopManager);
                }
                else if (m_BuildingShelf1List.Contains(m_SushiShopNowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf1List.Remove(m_SushiShopNowDisplayNextBuildingShopManager);
                }
                else if (m_BuildingShelf2List.Contains(m_SushiShopNowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf2List.Remove(m_SushiShopNowDisplayNextBuildingShopManager);
                }
                else if (m_BuildingShelf3List.Contains(m_SushiShopNowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf3List.Remove(m_SushiShopNowDisplayNextBuildingShopManager);
                }
                else if (m_BuildingShelf4List.Contains(m_SushiShopNowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf4List.Remove(m_SushiShopNowDisplayNextBuildingShopManager);
                }
                else if (m_BuildingShelf5List.Contains(m_SushiShopNowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf5List.Remove(m_SushiShopNowDisplayNextBuildingShopManager);
                }
                else if (m_BuildingShelf6List.Contains(m_SushiShopNowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf6List.Remove(m_SushiShopNowDisplayNextBuildingShopManager);
                }
                else if (m_BuildingShelf7List.Contains(m_SushiShopNowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf7List.Remove(m_SushiShopNowDisplayNextBuildingShopManager);
                }
                else if (m_BuildingShelf8List.Contains(m_SushiShopNowDisplayNextBuildingShopManager))
                {
                    m_BuildingShelf8List.Remove(m_SushiShopNowDisplayNextBuildingShopManager);
                }
            }
        }
        if (PlayerController.GetUnlockedShopLineItemList().Contains(this.m_NowDisplayNextAnimal))
        {
            if (this.m_NowDisplayNextAnimalShopManager != null)
            {
                GameObject.Destroy(this.m_NowDisplayNextAnimalShopManager.gameObject);
                if (m_AnimalShelf0List.Contains(m_NowDisplayNextAnimalShopManager))
                {
                    m_AnimalShelf0List.Remove(m_NowDisplayNextAnimalShopManager);
                }
                else if (m_AnimalShelf1List.Contains(m_NowDisplayNextAnimalShopManager))
                {
                    m_AnimalShelf1List.Remove(m_NowDisplayNextAnimalShopManager);
                }
            }
        }
        if (PlayerController.GetUnlockedShopLineItemList().Contains(this.m_NowDisplayNextShack))
        {
            if (this.m_NowDisplayNextShackShopManager != null)
            {
                GameObject.Destroy(this.m_NowDisplayNextShackShopManager.gameObject);
                if (m_AnimalShelf0List.Contains(m_NowDisplayNextShackShopManager))
                {
                    m_AnimalShelf0List.Remove(m_NowDisplayNextShackShopManager);
                }
                else if (m_AnimalShelf1List.Contains(m_NowDisplayNextShackShopManager))
                {
                    m_AnimalShelf1List.Remove(m_NowDisplayNextShackShopManager);
                }
            }
        }
        if (PlayerController.GetUnlockedShopLineItemList().Contains(this.m_NowDisplayNextTree))
        {
            if (this.m_NowDisplayNextTreeShopManager != null)
            {
                GameObject.Destroy(this.m_NowDisplayNextTreeShopManager.gameObject);
                if (m_TreeShelfList.Contains(m_NowDisplayNextTreeShopManager))
                {
                    m_TreeShelfList.Remove(m_NowDisplayNextTreeShopManager);
                }
            }
        }
    }
    /// <summary>
    /// Builds locked deco previews. At level 10 or more it lists every DECORATION slot in the whole
    /// level table and creates a preview for each item that has neither a preview nor a real entry.
    /// Below level 10 it instead creates previews for boxed items, showing the box count, and puts
    /// them on the deco or season shelves by type.
    /// </summary>
    public void UnlockDecoCreate()
    {
        this.m_LockDecoList = new List<ItemList>();
        int level = PlayerController.GetLevel();
        LevelController levelController = GameController.sInstance.m_LevelController;
        ItemListParam itemParam = GameController.sInstance.m_ItemList;
        ShopItemManager localManager;
        Dictionary<ItemList, bool> localItem = new Dictionary<ItemList, bool>();
        foreach (ShopItemManager manager in this.m_CurrentShopItems.Keys)
        {
            localItem.Add(manager.m_ItemList, false);
        }
        if (level >= 10)
        {
            // Every row of the table is read, not only the rows above the player's level, so
            // already-unlocked decorations are listed too and are then filtered out by the two
            // checks below.
            for (int i = 0; i < levelController.Param.Length; i++)
            {
                if (levelController.Param[i].LevelUnLockItem_0 != ItemList.NONE && itemParam.Param[(int)levelController.Param[i].LevelUnLockItem_0].ShopType == ShopType.DECORATION)
                {
                    this.m_LockDecoList.Add(levelController.Param[i].LevelUnLockItem_0);
                }
                if (levelController.Param[i].LevelUnLockItem_1 != ItemList.NONE && itemParam.Param[(int)levelController.Param[i].LevelUnLockItem_1].ShopType == ShopType.DECORATION)
                {
                    this.m_LockDecoList.Add(levelController.Param[i].LevelUnLockItem_1);
                }
                if (levelController.Param[i].LevelUnLockItem_2 != ItemList.NONE && itemParam.Param[(int)levelController.Param[i].LevelUnLockItem_2].ShopType == ShopType.DECORATION)
                {
                    this.m_LockDecoList.Add(levelController.Param[i].LevelUnLockItem_2);
                }
                if (levelController.Param[i].LevelUnLockItem_3 != ItemList.NONE && itemParam.Param[(int)levelController.Param[i].LevelUnLockItem_3].ShopType == ShopType.DECORATION)
                {
                    this.m_LockDecoList.Add(levelController.Param[i].LevelUnLockItem_3);
                }
                if (levelController.Param[i].LevelUnLockItem_4 != ItemList.NONE && itemParam.Param[(int)levelController.Param[i].LevelUnLockItem_4].ShopType == ShopType.DECORATION)
                {
                    this.m_LockDecoList.Add(levelController.Param[i].LevelUnLockItem_4);
                }
                if (levelController.Param[i].LevelUnLockItem_5 != ItemList.NONE && itemParam.Param[(int)levelController.Param[i].LevelUnLockItem_5].ShopType == ShopType.DECORATION)
                {
                    this.m_LockDecoList.Add(levelController.Param[i].LevelUnLockItem_5);
                }

            }
            // Items that already have a preview or a real entry are skipped.
            for (int i = 0; i < this.m_LockDecoList.Count; i++)
            {
                if (this.m_DisplayDecoList.Contains(this.m_LockDecoList[i]))
                {
                    continue;
                }
                if (localItem.ContainsKey(this.m_LockDecoList[i]))
                {
                    continue;
                }
                ShopItemManager manager = this.CreateShopItem();
                manager.name = this.m_LockDecoList[i].ToString();
                manager.m_ItemList = this.m_LockDecoList[i];
                manager.SetUI();
                manager.NextOpen(0, 0);
                if (!this.m_LockDecoShopManagerList.Contains(manager))
                {
                    this.m_LockDecoShopManagerList.Add(manager);
                }
                if (!this.m_DisplayDecoList.Contains(manager.m_ItemList))
                {
                    this.m_DisplayDecoList.Add(manager.m_ItemList);
                }
                this.DecoShelfSet(manager);
            }
        }
        else
        {
            // Below level 10, the previews come from the box contents instead of the level table.
            foreach (ItemList itemList in PlayerController.GetBox().Keys)
            {
                if (this.m_DisplayDecoList.Contains(itemList))
                {
                    continue;
                }
                if (localItem.ContainsKey(itemList))
                {
                    continue;
                }
                ShopItemManager manager = this.CreateShopItem();
                manager.name = itemList.ToString();
                manager.m_ItemList = itemList;
                int boxNum = PlayerController.GetCountInBox(itemList);
                manager.SetUI();
                manager.NextOpen(boxNum, 0);
                if (!this.m_LockDecoShopManagerList.Contains(manager))
                {
                    this.m_LockDecoShopManagerList.Add(manager);
                }
                if (!this.m_DisplayDecoList.Contains(manager.m_ItemList))
                {
                    this.m_DisplayDecoList.Add(manager.m_ItemList);
                }
                if (itemParam.Param[(int)itemList].ShopType == ShopType.DECORATION)
                {
                    this.DecoShelfSet(manager);
                }
                else if (itemParam.Param[(int)itemList].ShopType == ShopType.SEASON || itemParam.Param[(int)itemList].ShopType == ShopType.NONSEASON)
                {
                    this.SeasonShelfSet(manager);
                }
            }
        }
    }
    /// <summary>
    /// Shows the fishing shelf only when fishing is extended, then adds an entry for each rod whose
    /// unlock fishing level has been reached and that is not already displayed.
    /// </summary>
    public void SetFishingItem()
    {
        if (!FishingController.sInstance.HasExtended())
        {
            this.m_FishingShelf.SetActive(false);
            return;
        }
        this.m_FishingShelf.SetActive(true);
        ItemListParam.InnerClass[] param = GameController.sInstance.m_ItemList.Param;
        var items = param.Where(c=>(c.ShopType==ShopType.FISHINGROD));
        foreach (ItemListParam.InnerClass p in items)
        {
            ItemList itemName = p.ObjectName;
            // The unlock level is read from the fishing rod table, not from the item table.
            int unlockLevel = FishingController.sInstance.fishRodParam.GetParamByName(itemName).UnlockFishingLevel;
            if (FishingController.GetLevel() < unlockLevel)
            {
                continue;
            }
            if (this.m_DisplayFishingList.Contains(itemName))
            {
                continue;
            }
            ShopItemManager manager = this.CreateShopItem();
            manager.name = itemName.ToString();
            manager.m_ItemList = itemName;
            int boxNum = PlayerController.GetCountInBox(itemName);
            manager.SetFishingItem();
            this.FishingShelfSet(manager);
            this.m_DisplayFishingList.Add(itemName);
            manager.transform.FindChild("ShopItemIcon").GetComponent<ButtonManager>().CallBackClass = this.gameObject;
        }
    }
    /// <summary>
    /// True while the Akindo speech object is active. CloseButton uses it to choose between closing
    /// the speech and closing the dialog.
    /// </summary>
    public bool m_IsAkindoSpeechOpen()
    {
        return this.m_AkindoSpeech.gameObject.activeSelf;
    }
    /// <summary>
    /// Walks the hierarchy depth-first and collects the renderer of every active child. An inactive
    /// child's whole subtree is skipped, so renderers there are never toggled.
    /// </summary>
    private void UpdateMeshRender(Transform trans)
    {
        Renderer renderer = null;
        Transform target = null;
        if (trans == null)
        {
            return;
        }
        for (int i = 0; i < trans.childCount; i++)
        {
            target = trans.GetChild(i);
            if (!target.gameObject.activeInHierarchy)
            {
                continue;
            }
            renderer = target.renderer;
            if (renderer != null)
            {
                this.m_EnableMeshRender.Add(renderer);
            }
            this.UpdateMeshRender(target);
        }
    }
    public override bool IsMoneyEnable()
    {
        return true;
    }



    // Shop Sprite Setting
    public void SpriteLoad( bool cancel ){
        // With cancel true each entry's sprite is hidden; with false its OnEnable is called to
        // show it again. Destroyed entries compare equal to null and are skipped.
        foreach(var mng in m_ShopSpriteList )
        {
            if( mng != null )
            {
                if( cancel )
                {
                    mng.SetVisible(false);
                }else{
                    mng.OnEnable();
                }
            }
        }
    }

    /// <summary>
    /// Orders entries by unlock level, then by item enum value. Worked: levels 12 and 15 give -3,
    /// so the level-12 entry comes first; equal levels fall back to comparing the item values.
    /// </summary>
    private class ShopItemManagerCompare : Comparer<ShopItemManager>
    {
        public override int Compare(ShopItemManager x, ShopItemManager y)
        {
            if (x.m_UnLockLevel != y.m_UnLockLevel)
            {
                return x.m_UnLockLevel - y.m_UnLockLevel;
            }
            else
            {
                return (int)x.m_ItemList - (int)y.m_ItemList;
            }
        }
    }
    /// <summary>
    /// Instantiates the shop item prefab held by the singleton and records the new entry for
    /// SpriteLoad. Returns null when no prefab is assigned.
    /// </summary>
    private ShopItemManager CreateShopItem()
    {
        if( sInstance.m_ShopItemObj == null )
        {
            return null;
        }
        ShopItemManager itemManager = (ShopItemManager)GameObject.Instantiate(sInstance.m_ShopItemObj);
        if( itemManager == null )
        {
            return null;
        }
        m_ShopSpriteList.Add(itemManager);
        return itemManager;
    }
}
