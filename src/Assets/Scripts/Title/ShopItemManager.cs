/*
 * Drives one entry in the shop list. SetUI, or one of the fishing or event variants, fills the
 * icon, price tag, currency sprite and badges from the item tables reached through GameController.
 * SoldOut, Hold and NextOpen then restyle the same objects into sold-out, owned-count or locked
 * states. All of these read m_ItemList, which SetUI sets and the variants expect to be set
 * already. Sprites are switched to manual async loading. Each OnEnable returns to INIT_WAIT, and
 * Update starts the loads once an item is known, then waits until every tracked sprite reports
 * complete before showing the renderers. m_Price, m_BoxCollider and the extend-shop references are
 * shared between these paths, so a later call sees what an earlier one left.
 */
using UnityEngine;
using DynamicAtlas;

public class ShopItemManager : ShopIconHelper
{
    /// <summary>
    /// Item shown by this entry. Update will not start loading sprites while it is NONE, so an
    /// entry stays in INIT_WAIT until SetUI or a caller assigns it.
    /// </summary>
    public ItemList m_ItemList = ItemList.NONE;
    public exSpriteBorder m_MoneyButton;   //コストボタン
    public TextMeshHelper m_PriceFont;     //価格表示　
    public TextMeshHelper m_SoldOutText;   //売り切れ表示      
    public TextMeshHelper m_FourText;      //４表示    
    public exSprite m_ItemIcon;            //商品アイコンスプライト        
    [SerializeField]
    private exSprite[] m_ItemIconOptions;  //商品アイコン付属スプライト
    public GameObject m_NewIcon;           //new表示　
    public GameObject m_HoldIcon;          //所持数アイコン
    public exSprite m_MoneyIcon;           //金アイコンスプライト
    public BoxCollider m_BoxCollider;      //コライダー
    /// <summary>
    /// Level shown on the lock panel when NextOpen gets no explicit level. SetUI copies it from the
    /// item table.
    /// </summary>
    public int m_UnLockLevel;              //アンロックレベル
    /// <summary>
    /// Amount written on the price tag. SetPriceView uses its digit count to pick the tag width and
    /// the currency icon offset.
    /// </summary>
    public int m_Price;                    //価格
    public GameObject m_Shadow;            //影オブジェクト
    public GameObject m_CatOptionIcon;
    public GameObject m_SoundOptionIcon;
    public GameObject m_TileOptionIcon;
    public GameObject m_CatSoundOptionIcon;
    public GameObject m_CatTileOptionIcon;
    /// <summary>
    /// Sold-out styling applied by SoldOut: a dimmed icon, a darker price tag and light text. SetUI
    /// resets the icon and tag to white when the entry is rebuilt.
    /// </summary>
    private readonly Color m_SoldOutColor = new Color(0.3f, 0.3f, 0.3f, 1);         //売り切れの場合の色         
    private readonly Color m_SoldOutPriceTagColor = new Color(0.34f, 0.29f, 0.29f, 1);  //売り切れの場合の価格タグの色         
    private readonly Color m_SoldOutTextColor = new Color(0.9f, 0.8f, 0.54f, 1);    //売り切れの場合の文書の色         
    /// <summary>
    /// Tag colour and icon scale used when the tag shows an owned count (Hold, and NextOpen with a
    /// count) instead of a price.
    /// </summary>
    private readonly Color m_HoldTagColor = new Color(1, 0.82f, 0.21f, 1);          //所持数価格タグ色
    private readonly Vector2 m_HoldScale = new Vector2(0.7f, 0.7f);                 //所持数アイコンスケール
    private readonly Vector2 m_CoinScale = new Vector2(0.3f, 0.3f);                 //金スケール
    /// <summary>
    /// Only the event-currency branch of SetFunassyiItem uses this scale; every other price path
    /// sets m_CoinScale.
    /// </summary>
    private readonly Vector2 m_EventCurrencyScale = new Vector2(0.5f, 0.5f);                 //イベント通貨スケール
    /// <summary>
    /// Currency icon offsets indexed by digit count minus one, so the icon moves left as the number
    /// widens. One digit uses -15 and five digits use -70. The eight entries cover up to eight
    /// digits, and the last two are equal.
    /// </summary>
    private readonly Vector3[] m_PricePosition = new Vector3[] { new Vector3(-15, 0, -1),
                                                               new Vector3(-25, 0, -1), 
                                                               new Vector3(-45, 0, -1), 
                                                               new Vector3(-60, 0, -1),
                                                               new Vector3(-70, 0, -1),
                                                               new Vector3(-85, 0, -1),
                                                               new Vector3(-100, 0, -1),
                                                               new Vector3(-100, 0, -1),
                                                               };
    /// <summary>
    /// Holds the prefab until ShopUISet first runs. That call replaces it with the component on the
    /// clone it creates under this entry, and SetVisible then shows or hides that clone.
    /// </summary>
    public ExtendShopIconManager m_ExtendShop;
    /// <summary>
    /// Set only by ShopUISet, so it is null for every item except EXTENDSHOP. That is why each
    /// loading and visibility pass checks it first.
    /// </summary>
    private exSprite m_ExtendShopIcon;
    public GameObject m_UnlockObject;      //アンロックオブジェクト
    public TextMeshHelper m_UnlockLevel;           //アンロックレベル表示テキスト
    public exSprite m_UnlockTexture;       //アンロックアイコンスプライト
    public exSprite NextUnlockLevelTexture;
    /// <summary>
    /// Prefab cloned as a badge for the AX10 and PICKAX10 packs. The two private fields below keep
    /// the clones, so repeated SetUI calls do not add a second badge.
    /// </summary>
    public ToolOption m_ToolOption;
    private ToolOption m_AxOption;
    private ToolOption m_PickaxOption;
    public STATE m_State;
    /// <summary>
    /// WAIT does nothing, INIT_WAIT waits for an item, LOADING polls the sprites and READY has no
    /// per-frame work. NUM has no case in Update.
    /// </summary>
    public enum STATE
    {
        WAIT,
        INIT_WAIT,
        LOADING,
        READY,
        NUM
    }

    public void SetUI()
    {
        // Finds the item row by this GameObject's name. The row supplies the item id, unlock level
        // and shop type used through the rest of the method.
        ItemListParam.InnerClass param;
        GameController.TryGetItemByName(name, out param);
        m_ItemList = param.ObjectName;
        m_UnlockObject.SetActive(false);
        m_MoneyButton.gameObject.SetActive(true);
        m_ItemIcon.gameObject.SetActive(true);

        // Both ten-packs display the single tool's sprite; the pack badge is attached further
        // down.
        SpriteUtility.SetItemSprite(m_ItemIcon, m_ItemList);
        if (m_ItemList == ItemList.AX10)
        {
            SpriteUtility.SetItemSprite(m_ItemIcon, ItemList.AX);
        }
        else if (m_ItemList == ItemList.PICKAX10)
        {
            SpriteUtility.SetItemSprite(m_ItemIcon, ItemList.PICKAX);
        }
        
        // Clears any sold-out tint left by an earlier SoldOut before the colour variation is
        // applied.
        m_ItemIcon.color = Color.white;
        GameController.ColorVariationDeco(m_ItemList, m_ItemIcon);

        // Fits the longer side of the sprite to 160 units. For an 80x40 sprite len is 80 and the
        // scale is 2. A zero-sized sprite is treated as length 1 so the scale stays finite.
        float len = 0;
        float iconScale = 0;
        if ((m_ItemIcon.width - m_ItemIcon.height) < 0)
        {
            len = m_ItemIcon.height;
        }
        else
        {
            len = m_ItemIcon.width;
        }
        
        if (len == 0)
        {
            len = 1;
        }
        
        iconScale = 160 / len;
        m_ItemIcon.scale = new Vector2(iconScale, iconScale);
        
        // Listed items replace the fitted scale with a fixed value regardless of sprite size.
        // Items not listed keep the fitted scale.
        switch (m_ItemList)
        {
            case ItemList.MACARONTOWER:
            case ItemList.CASTLE:
            case ItemList.EASTERSTAGE:
                m_ItemIcon.scale = new Vector2(0.8f, 0.8f);
                break;
            case ItemList.HUGETREE:
                m_ItemIcon.scale = new Vector2(0.47f, 0.47f);
                break;
            case ItemList.REDLEAVESPOND:
            case ItemList.MAIDENHAIRTREE:
            case ItemList.HUMANLOOKINGTREE:
            case ItemList.REDLEAVES2:
                m_ItemIcon.scale = new Vector2(0.8f, 0.8f);
                break;
            case ItemList.APPLECUSHION:
            case ItemList.NORTHEUROPICNICSEAT:
            case ItemList.LOVEOBJET:
            case ItemList.FLOWERGARDENTILE:
                m_ItemIcon.scale = new Vector2(1, 1);
                break;
            case ItemList.MUSHROOMSEAT:
            case ItemList.MUSHROOMTABLE:
            case ItemList.MUSHROOM:
            case ItemList.MORTARANDMALLET:
            case ItemList.ORANGESTOOL:
            case ItemList.SUNFLOWERCHAIR:
            case ItemList.WATERMELONSEAT:
            case ItemList.COFFEECUP:
                m_ItemIcon.scale = new Vector2(1.5f, 1.5f);
                break;
            case ItemList.WHITEGHOST:
            case ItemList.STARFISH:
            case ItemList.BIGPOND:
                m_ItemIcon.scale = new Vector2(1.4f, 1.4f);
                break;
            case ItemList.MOSQUITOCOIL:
            case ItemList.DEPTSPRINGPANDA:
            case ItemList.DEPTSPRINGNYANKO:
            case ItemList.SNOOPYSPRING:
            case ItemList.FOOTBALLBLUE:
            case ItemList.FOOTBALLYELLOW:
            case ItemList.TRAMPOLINEMUSHROOM:
                m_ItemIcon.scale = new Vector2(1.3f, 1.3f);
                break;
            case ItemList.CHRISTMASCLOCKTOWER:
            case ItemList.ICECASTLE:
                m_ItemIcon.scale = new Vector2(1.6f, 1.6f);
                break;
            case ItemList.EBISUNYANKO:
            case ItemList.EBISUNYANKOGOLD:
            case ItemList.ROCKSTARDECO:
            case ItemList.HOSSHI:
            case ItemList.WILLOWTREE:
            case ItemList.CLOVERTILE:
            case ItemList.PUBCHAIR:
            case ItemList.HINADAIKOCHAIR:
            case ItemList.WEDDINGCAKE2:
            case ItemList.BALLOONWAGON:
                m_ItemIcon.scale = new Vector2(1.2f, 1.2f);
                break;
            case ItemList.REDLEAVESSWING:
            case ItemList.SHISHIODOSHI:
            case ItemList.CINDERELLACLOCKTOWER:
            case ItemList.WEDDINGCHAIRBACK:
            case ItemList.BIGROCKSTARDECO:
            case ItemList.SWEETSCASTLE:
            case ItemList.HORSETILE:
            case ItemList.SHELL:
            case ItemList.CLOCKTOWER:
            case ItemList.SCHOOLCHAIRBACK:
            case ItemList.SPIRALSLIDE:
                m_ItemIcon.scale = new Vector2(1.8f, 1.8f);
                break;
            case ItemList.MAIDENHAIRCUSSION:
            case ItemList.WHITECHRISTMASTREE:
            case ItemList.SCHOOLPIPECHAIRBACK:
            case ItemList.ILLUMINATIONCHRISTMASTREE:
            case ItemList.CHRISTMASPRESENTBOX:
            case ItemList.SNOOPYFOUNTAIN:
                m_ItemIcon.scale = new Vector2(1.7f, 1.7f);
                break;
            case ItemList.TANGLEDHOUSE:
            case ItemList.WEDDINGPLACE:
            case ItemList.SNOWCASTLE2:
            case ItemList.CUSHIONSAKURAMOCHI:
            case ItemList.TURRET:
            case ItemList.CINDERELLACASTLE:
            case ItemList.FIVESTORIEDPAGODA:
                m_ItemIcon.scale = new Vector2(2.2f, 2.2f);
                break;
			case ItemList.MERRYGOROUND:
			case ItemList.FERRIS:
			case ItemList.TIRERED:
			case ItemList.TIREYELLOW:
			case ItemList.TIREBLUE:
			case ItemList.PINWHEELYELLOW:
			case ItemList.PINWHEELORANGE:
			case ItemList.PINWHEELRED:
			case ItemList.PINWHEELPINK:
			case ItemList.PINWHEELLIGHTPINK:
			case ItemList.PINWHEELPURPLE:
			case ItemList.PINWHEELBLUE:
			case ItemList.PINWHEELLIGHTBLUE:
			case ItemList.PINWHEELGREEN:
			case ItemList.PINWHEELWHITE:
            case ItemList.SNOOPYDOGHOUSE:
            case ItemList.SNOOPYSWING:
			case ItemList.DEPTFERRIS:
			case ItemList.DEPTMERRYGOROUND:
			case ItemList.CASTLEPLAYEQUIP2:
            case ItemList.TEMARI:
            case ItemList.WEDDINGGLASSTOWER:
            case ItemList.SALARDEUYUNI:
            case ItemList.TIREPINK:
            case ItemList.MERRYGOROUNDCHRISTMAS:
            case ItemList.NORTHEUROHOUSE1:
				m_ItemIcon.scale = new Vector2(2f, 2f);
                break;
            case ItemList.HINADOLL:
                // The negative x scale mirrors this icon horizontally at 1.5 size.
                m_ItemIcon.scale = new Vector2(-1.5f, 1.5f);
                break;
        }
        // Runs after the scale is final, so the helper, where present, is told to resize the
        // collision automatically.
        exCollisionHelper helper = m_ItemIcon.GetComponent<exCollisionHelper>();
        if(helper != null) 
        {
            helper.autoResizeCollision = true;
        }

        // The badge is parented under the icon at its origin and scaled to match it. An instance
        // that already exists is kept, so it is not rescaled on later calls.
        if (m_ItemList == ItemList.AX10)
        {
            if (m_AxOption == null)
            {
                ToolOption toolOption = Instantiate(m_ToolOption) as ToolOption;
                toolOption.transform.parent = m_ItemIcon.transform;
                toolOption.transform.localPosition = Vector3.zero;
                toolOption.ToolOptionSpriteSet(m_ItemList);
                toolOption.ToolOptionScale(m_ItemIcon.scale);
                m_AxOption = toolOption;
            }
        }
        else if (m_ItemList == ItemList.PICKAX10)
        {
            if (m_PickaxOption == null)
            {
                ToolOption toolOption = Instantiate(m_ToolOption) as ToolOption;
                toolOption.transform.parent = m_ItemIcon.transform;
                toolOption.transform.localPosition = Vector3.zero;
                toolOption.ToolOptionSpriteSet(m_ItemList);
                toolOption.ToolOptionScale(m_ItemIcon.scale);
                m_PickaxOption = toolOption;
            }
        }
        ItemIconOptionCheck(m_ItemIconOptions, m_ItemIcon, m_ItemList, this);        

        // The collider is fetched from the icon and re-enabled here because ShopUISet may have
        // pointed the field at another object and SoldOut disables it.
        m_BoxCollider = m_ItemIcon.GetComponent<BoxCollider>();
        m_BoxCollider.enabled = true;

        m_UnLockLevel = param.UnLockLevel;
        m_MoneyButton.color = Color.white;
        m_MoneyIcon.gameObject.SetActive(true);

        m_SoldOutText.gameObject.SetActive(false);

        // Event currency wins whenever its price is above zero. Otherwise a coin price of -1 marks
        // a ruby item. For example, coin 500, ruby 10 and event 0 shows 500 with the Coin sprite.
        int coinPrice = GameController.GetCoinPrice(m_ItemList);
        int rubyPrice = GameController.GetRubyPrice(m_ItemList);
        int eventCurrencyPrice = GameController.GetEventCurrencyPrice(m_ItemList);
        if ( eventCurrencyPrice > 0 )
        {
            m_Price = eventCurrencyPrice;
            int index = m_MoneyIcon.atlas.GetIndexByName("snoopy_coin");
            m_MoneyIcon.SetSprite(m_MoneyIcon.atlas, index);
        }
        else if (coinPrice == -1)
        {
            m_Price = rubyPrice;
            int index = m_MoneyIcon.atlas.GetIndexByName("Ruby");
            m_MoneyIcon.SetSprite(m_MoneyIcon.atlas, index);
        }
        else
        {
            m_Price = coinPrice;
            int index = m_MoneyIcon.atlas.GetIndexByName("Coin");
            m_MoneyIcon.SetSprite(m_MoneyIcon.atlas, index);
        }
        m_PriceFont.SetText(m_Price.ToString());

        m_HoldIcon.SetActive(false);

        // The count label is hidden by default and shown only for FIELD while
        // ForceDispositionManager.IsEnded is false.
        m_FourText.gameObject.SetActive(false);
        if (m_ItemList == ItemList.FIELD)
        {
            if ( !ForceDispositionManager.IsEnded )
            {
                m_FourText.gameObject.SetActive(true);
                m_FourText.SetText("4" + GameString.GetString("SHOP_THE_NUMBER"));
            }
        }

        // NYANKO and TREE entries raise the icon and lower the shadow. The livestock branches
        // below then apply their own shadow offset, and CHICKEN also overrides the earlier scale
        // with 1.2.
        if (param.ShopType == ShopType.NYANKO || param.ShopType == ShopType.TREE)
        {
            m_ItemIcon.transform.localPosition = new Vector3(0, 30, -1);
            m_Shadow.transform.localPosition = new Vector3(0, -30, 0.1f);
        }

        if (m_ItemList == ItemList.CHICKEN)
        {
            m_ItemIcon.transform.localPosition = new Vector3(0, 30, -1);
            m_Shadow.transform.localPosition = new Vector3(0, -20, 0.1f);
            m_ItemIcon.scale = new Vector2(1.2f, 1.2f);
        }
        else if (m_ItemList == ItemList.COW)
        {
            m_ItemIcon.transform.localPosition = new Vector3(0, 30, -1);
            m_Shadow.transform.localPosition = new Vector3(0, -20, 0.1f);
        }
        else if (m_ItemList == ItemList.PIG)
        {
            m_ItemIcon.transform.localPosition = new Vector3(0, 30, -1);
            m_Shadow.transform.localPosition = new Vector3(0, -20, 0.1f);
        }

        switch (m_ItemList)
        {
            case ItemList.WHITEGHOST:
                m_ItemIcon.transform.localPosition = new Vector3(0, 30, -1);
                break;
        }

        // Shadows are hidden for decoration and seasonal shop types and shown for every other
        // type.
        if (param.ShopType == ShopType.DECORATION || param.ShopType == ShopType.SEASON || param.ShopType == ShopType.NONSEASON)
        {
            m_Shadow.SetActive(false);
        }
        else
        {
            m_Shadow.SetActive(true);
        }

        // NYANKO always shows its coin price, replacing whatever amount the currency branch chose.
        // The currency sprite picked there is left unchanged.
        if (m_ItemList == ItemList.NYANKO)
        {
            m_Price = GameController.GetCoinPrice(m_ItemList);
            m_PriceFont.SetText(m_Price.ToString());
        }

        // For EXTENDSHOP, ShopUISet hides the item icon, switches m_BoxCollider to the extend-shop
        // object and may mark the entry sold out.
        if (m_ItemList == ItemList.EXTENDSHOP)
        {
            ShopUISet();
        }

        // OptionIconCheck runs after ShopUISet, so an extend-shop entry gets badges from its flags
        // even though ShopUISet turned them all off.
        SetPriceView();
        m_MoneyIcon.scale = m_CoinScale;
        OptionIconCheck(m_ItemList);
        NewChack();
    
        // Runs last, after every sprite has been assigned. Switching to async loading with
        // auto-load off leaves the loading to SpriteLoad, which Update calls.
        InitSprite();
    }
    
    /// <summary>
    /// Sets the same two flags on each tracked sprite that exists. Only the option array's elements
    /// are used without a null check.
    /// </summary>
    public void InitSprite()
    {
        if (m_ItemIcon != null) {
            m_ItemIcon.loadAsync = true;
            m_ItemIcon.dynamicAtlasAutoLoad = false;
        }
        if (m_ExtendShopIcon != null) {
            m_ExtendShopIcon.loadAsync = true;
            m_ExtendShopIcon.dynamicAtlasAutoLoad = false;
        }
        if (m_ItemIconOptions != null)
        {
            for (int i = 0; i < m_ItemIconOptions.Length; i++) {
                m_ItemIconOptions[i].loadAsync = true;
                m_ItemIconOptions[i].dynamicAtlasAutoLoad = false;
            }
        }
        if (m_UnlockTexture != null) {
            m_UnlockTexture.loadAsync = true;
            m_UnlockTexture.dynamicAtlasAutoLoad = false;
        }
    }

    /// <summary>
    /// Toggles the renderer of every tracked sprite. When showing, each sprite is also passed to
    /// DynamicSpriteManager.NotifyBlitComplete. The extend-shop clone is hidden through SetHide or
    /// rebuilt through UISet.
    /// </summary>
    public void SetVisible(bool visible)
    {
        if ( m_ItemIcon != null ) {
            m_ItemIcon.renderer.enabled = visible;
            if ( visible && !DynamicSpriteManager.NotifyBlitComplete( m_ItemIcon ) ) {
            }
        }
        if ( m_ExtendShopIcon != null ) {
            m_ExtendShopIcon.renderer.enabled = visible;
            if ( visible && !DynamicSpriteManager.NotifyBlitComplete( m_ExtendShopIcon ) ) {
            }
        }
        if (m_ItemIconOptions != null)
        {
            for (int i = 0; i < m_ItemIconOptions.Length; i++)
            {
                m_ItemIconOptions[i].renderer.enabled = visible;
                if ( visible && !DynamicSpriteManager.NotifyBlitComplete( m_ItemIconOptions[i] ) ) {
                }
            }
        }
        if ( m_UnlockTexture != null ) {
            m_UnlockTexture.renderer.enabled = visible;
            if ( visible && !DynamicSpriteManager.NotifyBlitComplete( m_UnlockTexture ) ) {
            }
        }
        if (m_ExtendShop != null) 
        {
            if (visible == false) 
            {
                m_ExtendShop.SetHide();
            }
            else 
            {
                m_ExtendShop.UISet();
            }
        }
    }

    /// <summary>
    /// Per-frame state machine. A new item is loaded once per enable, and the renderers are
    /// switched on only after every sprite has finished loading.
    /// </summary>
    void Update()
    {
        switch (m_State)
        {
            case STATE.WAIT:
                break;

            case STATE.INIT_WAIT:
                if (m_ItemList != ItemList.NONE)
                {
                    SpriteLoad();
                    m_State = STATE.LOADING;
                }
                break;
            case STATE.LOADING:
                StateLoading();
                break;
            case STATE.READY:
                StateReady();
                break;
        }
    }

    /// <summary>
    /// Stays in LOADING until IsLoading returns true, meaning every present sprite has completed.
    /// It then shows them once and moves to READY.
    /// </summary>
    void StateLoading()
    {
        if (!IsLoading())
        {
            return;
        }
        SetVisible(true);
        m_State = STATE.READY;
    }

    public void StateReady()
    {
    }

    /// <summary>
    /// Returns true only when every non-null tracked sprite reports IsLoadComplete, and stops at
    /// the first one that has not. With no sprites present it returns true.
    /// </summary>
    public bool IsLoading()
    {
        if (m_ItemIcon != null && !m_ItemIcon.IsLoadComplete())
        {
            return false;
        }
        
        if (m_ExtendShopIcon != null && !m_ExtendShopIcon.IsLoadComplete())
        {
            return false;
        }
        if (m_ItemIconOptions != null)
        {
            for (int i = 0; i < m_ItemIconOptions.Length; i++)
            {
                if (!m_ItemIconOptions[i].IsLoadComplete())
                {
                    return false;
                }
            }
        }
        if (m_UnlockTexture != null && !m_UnlockTexture.IsLoadComplete())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Every enable restarts the cycle, so re-enabling an entry loads its sprites again through
    /// Update.
    /// </summary>
    public void OnEnable()
    {
        m_State = STATE.INIT_WAIT;
    }

    public void OnDisable()
    {
    }

    /// <summary>
    /// Pending loads are cancelled first so a sprite is not queued twice. All requests use low
    /// priority.
    /// </summary>
    public void SpriteLoad()
    {
        CancelLoad();

        if (m_ItemIcon != null)
        {
            m_ItemIcon.LoadDynamicSprite(ResourceLoader.PRIORITY.LOW);
        }
        if (m_ExtendShopIcon != null)
        {
            m_ExtendShopIcon.LoadDynamicSprite(ResourceLoader.PRIORITY.LOW);
        }
        if (m_ItemIconOptions != null)
        {
            for (int i = 0; i < m_ItemIconOptions.Length; i++)
            {
                m_ItemIconOptions[i].LoadDynamicSprite(ResourceLoader.PRIORITY.LOW);
            }
        }
        if (m_UnlockTexture != null)
        {
            m_UnlockTexture.LoadDynamicSprite(ResourceLoader.PRIORITY.LOW);
        }
    }

    /// <summary>
    /// Cancels in-flight loads on every tracked sprite that exists. SpriteLoad calls this before
    /// requesting new loads.
    /// </summary>
    public void CancelLoad()
    {
        if (m_ItemIcon != null)
        {
            m_ItemIcon.CancelLoad();
        }
        if (m_ExtendShopIcon != null)
        {
            m_ExtendShopIcon.CancelLoad();
        }
        if (m_ItemIconOptions != null)
        {
            for (int i = 0; i < m_ItemIconOptions.Length; i++)
            {
                m_ItemIconOptions[i].CancelLoad();
            }
        }
        if (m_UnlockTexture != null)
        {
            m_UnlockTexture.CancelLoad();
        }
    }

    /// <summary>
    /// Fishing-shop version of the setup. It expects m_ItemList to be set already and uses a fixed
    /// 1.6 icon scale. The price comes from GetPrice, with the Ruby or Coin sprite chosen by its
    /// isRuby flag.
    /// </summary>
    public void SetFishingItem()
    {
        m_UnlockObject.SetActive(false);
        m_MoneyButton.gameObject.SetActive(true);
        m_HoldIcon.SetActive(false);
        m_ItemIcon.gameObject.SetActive(true);
        SpriteUtility.SetItemSprite(m_ItemIcon, m_ItemList);
        m_ItemIcon.scale = new Vector2(1.6f, 1.6f);
        m_ItemIcon.color = Color.white;

        exCollisionHelper helper = m_ItemIcon.GetComponent<exCollisionHelper>();
        if (helper != null) 
        {
            helper.autoResizeCollision = true;
        }

        ItemListParam.PriceParam price = GameController.sInstance.m_ItemList.GetPrice(m_ItemList);
        int index = m_MoneyIcon.atlas.GetIndexByName(price.isRuby ? "Ruby" : "Coin");
        m_MoneyIcon.SetSprite(m_MoneyIcon.atlas, index);
        m_Price = price.count;
        m_PriceFont.SetText(m_Price.ToString());
        SetPriceView();

        // 購入済みだったら売り切れ表示にする
        bool bought = FishingController.GetRodBuyStatus(m_ItemList.ToString());
        if (bought)
        {
            SoldOut();
        }

        m_MoneyIcon.scale = m_CoinScale;

    }

    /// <summary>
    /// Same as the fishing setup, but an item whose table row has an EventId above zero is priced
    /// in event currency. There is no sold-out check.
    /// </summary>
    public void SetSnoopyItem()
    {
        m_UnlockObject.SetActive(false);
        m_MoneyButton.gameObject.SetActive(true);
        m_HoldIcon.SetActive(false);
        m_ItemIcon.gameObject.SetActive(true);
        SpriteUtility.SetItemSprite(m_ItemIcon, m_ItemList );
        m_ItemIcon.scale = new Vector2(1.6f, 1.6f);
        m_ItemIcon.color = Color.white;

        exCollisionHelper helper = m_ItemIcon.GetComponent<exCollisionHelper>();
        if (helper != null) 
        {
            helper.autoResizeCollision = true;
        }

        int index = -1;
        // The table is indexed by the enum's integer value.
        ItemListParam.InnerClass itemParam = GameController.sInstance.m_ItemList.Param[(int)m_ItemList];
        if( itemParam.EventId > 0 ) {          
            ItemListParam.EventCurrencyPriceParam priceParam = GameController.sInstance.m_ItemList.GetEventCurrencyPrice(m_ItemList);
            index = m_MoneyIcon.atlas.GetIndexByName("snoopy_coin");
            m_Price = priceParam.count;
        } else {
            ItemListParam.PriceParam price = GameController.sInstance.m_ItemList.GetPrice(m_ItemList);
            index = m_MoneyIcon.atlas.GetIndexByName(price.isRuby ? "Ruby" : "Coin");
            m_Price = price.count;
        }
        m_MoneyIcon.SetSprite(m_MoneyIcon.atlas, index);
        m_PriceFont.SetText(m_Price.ToString());
        SetPriceView();
        m_MoneyIcon.scale = m_CoinScale;
            
    }

    /// <summary>
    /// Like the previous setup, except event-priced items use a named sprite at the larger event
    /// scale, and the scale is set inside each branch.
    /// </summary>
    public void SetFunassyiItem()
    {
        m_UnlockObject.SetActive(false);
        m_MoneyButton.gameObject.SetActive(true);
        m_HoldIcon.SetActive(false);
        m_ItemIcon.gameObject.SetActive(true);
        SpriteUtility.SetItemSprite(m_ItemIcon, m_ItemList);
        m_ItemIcon.scale = new Vector2(1.6f, 1.6f);
        m_ItemIcon.color = Color.white;

        exCollisionHelper helper = m_ItemIcon.GetComponent<exCollisionHelper>();
        if (helper != null)
        {
            helper.autoResizeCollision = true;
        }
        
        int index = -1;
        ItemListParam.InnerClass itemParam = GameController.sInstance.m_ItemList.Param[(int)m_ItemList];
        if( itemParam.EventId > 0 ) {          
            ItemListParam.EventCurrencyPriceParam priceParam = GameController.sInstance.m_ItemList.GetEventCurrencyPrice(m_ItemList);
            SpriteUtility.SetSpriteFromName(m_MoneyIcon, "Item1908");
            m_Price = priceParam.count;
            m_MoneyIcon.scale = m_EventCurrencyScale;
        } else {
            ItemListParam.PriceParam price = GameController.sInstance.m_ItemList.GetPrice(m_ItemList);
            index = m_MoneyIcon.atlas.GetIndexByName(price.isRuby ? "Ruby" : "Coin");
            m_Price = price.count;
            m_MoneyIcon.SetSprite(m_MoneyIcon.atlas, index);
            m_MoneyIcon.scale = m_CoinScale;
        }

        m_PriceFont.SetText(m_Price.ToString());
        SetPriceView();
    }

    /// <summary>
    /// The font is reset to 35 on every call so an earlier eight-digit shrink does not stick. Up to
    /// five digits use width 200, six use 220, seven and eight use 240, and eight digits also drop
    /// the font to 30. For example, 12345 gives width 200 and offset -70.
    /// </summary>
    private void SetPriceView()
    {
        TextMesh textMesh = m_PriceFont.GetComponent<TextMesh>();
        if (textMesh != null)
        {
            textMesh.fontSize = 35;
        }

        int digits = m_Price.ToString().Length;
        // A price with more than eight digits matches no case, so the width and offset keep their
        // previous values.
        switch (digits)
        {
            case 1:
                m_MoneyButton.width = 200;
				m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                break;
            case 2:
                m_MoneyButton.width = 200;
				m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                break;
            case 3:
                m_MoneyButton.width = 200;
				m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                break;
            case 4:
                m_MoneyButton.width = 200;
				m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                break;
            case 5:
                m_MoneyButton.width = 200;
				m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                break;
            case 6:
                m_MoneyButton.width = 220;
				m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                break;
            case 7:
                m_MoneyButton.width = 240;
				m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                break;
            case 8:
                m_MoneyButton.width = 240;
				m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                if (textMesh != null)
                {
                    textMesh.fontSize = 30;
                }
                break;
        }
    }

    /// <summary>
    /// Pastures, pens and their animals show the lock panel through NextOpen while the player is
    /// below the listed level, instead of being marked sold out. Every other item goes straight to
    /// the sold-out styling.
    /// </summary>
    public void SoldOut()
    {
        switch (m_ItemList)
        {
            case ItemList.COWPASTURE:
                if (PlayerController.GetLevel() < 35)
                {
                    NextOpen(0, 35);
                    return;
                }
                break;
            case ItemList.COW:
                if (PlayerController.GetLevel() < 35)
                {
                    NextOpen(0, 35);
                    return;
                }
                // A cow is sold out only if the pasture holds at least two children and none of
                // their DomesticAnimalManager components has spare room. For example, max 3 with 2
                // active leaves 1 free, so SetUI restores the normal entry and returns.
                bool isCowSoldOut = true;
                if (GameController.sInstance.m_CowPastureBox.transform.childCount < 2)
                {
                    isCowSoldOut = false;
                }
                foreach (Transform animalBox in GameController.sInstance.m_CowPastureBox.transform)
                {
                    DomesticAnimalManager animal = animalBox.GetComponent<DomesticAnimalManager>();
                    if (animal != null && animal.m_AnimalMax[(int)animal.m_AnimalType] - animal.GetActiveAnimalCount() > 0)
                    {
                        isCowSoldOut = false;
                    }
                }
                if (isCowSoldOut == true)
                {
                }
                else
                {
                    SetUI();
                    return;
                }
                break;
            case ItemList.PIGPEN:
                if (PlayerController.GetLevel() < 42)
                {
                    NextOpen(0, 42);
                    return;
                }
                break;
            case ItemList.PIG:
                if (PlayerController.GetLevel() < 42)
                {
                    NextOpen(0, 42);
                    return;
                }
                // Same rule as the cows, applied to the pig pen's children.
                bool isPigSoldOut = true;
                if (GameController.sInstance.m_PigPenBox.transform.childCount < 2)
                {
                    isPigSoldOut = false;
                }
                foreach (Transform animalBox in GameController.sInstance.m_PigPenBox.transform)
                {
                    DomesticAnimalManager animal = animalBox.GetComponent<DomesticAnimalManager>();
                    if (animal != null && animal.m_AnimalMax[(int)animal.m_AnimalType] - animal.GetActiveAnimalCount() > 0)
                    {
                        isPigSoldOut = false;
                    }
                }
                if (isPigSoldOut == true)
                {
                }
                else
                {
                    SetUI();
                    return;
                }
                break;

        }
        // Dims the icon and tag, including the extend-shop clone when there is one, and replaces
        // the currency icon with the sold-out text.
        m_MoneyButton.color = m_SoldOutPriceTagColor;
        m_ItemIcon.color = m_SoldOutColor;
        if (m_ExtendShopIcon != null)
        {
            m_ExtendShopIcon.color = m_SoldOutColor;
        }
        m_MoneyIcon.gameObject.SetActive(false);

        m_SoldOutText.gameObject.SetActive(true);
        m_FourText.gameObject.SetActive(false);

        // NYANKO gets a wider tag and a different text key from the other sold-out items.
        m_MoneyButton.width = 200;
        m_SoldOutText.SetTextByKeyString("SHOP_SOLDOUT");
        if (m_ItemList == ItemList.NYANKO)
        {
            m_MoneyButton.width = 220;
            m_SoldOutText.SetTextByKeyString("SHOP_SEARCHFOR");
        }
        m_SoldOutText.Color = m_SoldOutTextColor;
        // The collider is disabled so the entry stops receiving hits. SetUI and Hold turn it back
        // on.
        if (m_BoxCollider != null) m_BoxCollider.enabled = false;

        // The item is removed from the player's new list first, so the NewChack call below hides
        // the badge.
        PlayerController.RemoveNewShopItemList(m_ItemList);

        OptionIconAllOFF();
        NewChack();
    }

    /// <summary>
    /// Shows an owned count on the tag with the hold icon and colour, and re-enables the collider.
    /// A count of one digit falls through to the two-to-five case.
    /// </summary>
    public void Hold(int count)
    {
        m_MoneyIcon.gameObject.SetActive(true);
        m_HoldIcon.SetActive(true);
        m_PriceFont.SetText(UIController.GetItemCountText(count));
        if (m_BoxCollider != null) m_BoxCollider.enabled = true;
        m_MoneyButton.color = m_HoldTagColor;

        int digits = count.ToString().Length;
        // Six and seven digits use width 240. Longer counts match no case and keep the previous
        // layout.
        switch (digits)
        {
            
            case 1:
                
            case 2:
            case 3:
            case 4:
            case 5:
                m_MoneyButton.width = 200;
                m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                break;
            case 6:
            case 7:
                m_MoneyButton.width = 240;
                m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                break;
        }

        m_MoneyIcon.SetSprite(m_MoneyIcon.atlas, m_MoneyIcon.atlas.GetIndexByName("shop_icon_5"));
        m_MoneyIcon.scale = m_HoldScale;

        OptionIconCheck(m_ItemList);
    }

    /// <summary>
    /// Shows the new badge only while the player's new-item list still contains this item.
    /// </summary>
    public void NewChack()
    {
        if (PlayerController.CheckNewShopItemList(m_ItemList))
        {
            m_NewIcon.SetActive(true);
        }
        else
        {
            m_NewIcon.SetActive(false);
        }
    }

    /// <summary>
    /// The first call clones the extend-shop prefab under this entry and points both fields at the
    /// clone. Later calls reuse it.
    /// </summary>
    public void ShopUISet()
    {
        if (m_ExtendShopIcon == null)
        {
            GameObject obj = (GameObject)Instantiate(m_ExtendShop.gameObject);
            obj.transform.parent = transform;
            obj.transform.localPosition = new Vector3(0, 0, -1);

            m_ExtendShop = obj.GetComponent<ExtendShopIconManager>();
            m_ExtendShopIcon = obj.GetComponent<exSprite>();
        }
        m_ExtendShopIcon.color = Color.white;
        // After this line m_BoxCollider refers to the clone's collider, so a following SoldOut
        // disables that one instead of the item icon's.
        m_BoxCollider = m_ExtendShop.GetComponent<BoxCollider>();

        m_ExtendShop.UISet();

        m_ItemIcon.gameObject.SetActive(false);
        m_Price = GameController.GetCoinPrice(ItemList.EXTENDSHOP);
        m_PriceFont.SetText(m_Price.ToString());


        // At shop level 4 the entry is shown as sold out. Otherwise it keeps the coin price set
        // above.
        int nowShopLevel = ShopLevelController.GetShopLevel();
        if (nowShopLevel == 4)
        {
            SoldOut();
        }
        OptionIconAllOFF();
    }

    /// <summary>
    /// Puts the entry into its locked state. A count of 0 hides the price tag; any other count
    /// shows it as an owned count, using width 220 for six digits and 240 for seven.
    /// </summary>
    public void NextOpen(int count = 0, int unlockLevel = 0)
    {
        m_ItemIcon.gameObject.SetActive(false);
        if (count == 0)
        {
            m_HoldIcon.SetActive(false);
            m_MoneyButton.gameObject.SetActive(false);
        }
        else
        {
            m_HoldIcon.SetActive(true);
            m_MoneyButton.gameObject.SetActive(true);
            m_PriceFont.SetText(UIController.GetItemCountText(count));
            m_MoneyIcon.SetSprite(m_MoneyIcon.atlas, m_MoneyIcon.atlas.GetIndexByName("shop_icon_5"));
            m_MoneyIcon.scale = m_HoldScale;
            m_MoneyButton.color = m_HoldTagColor;

            int digits = count.ToString().Length;
            switch (digits)
            {
                case 1:
                    m_MoneyButton.width = 200;
                    m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                    break;
                case 2:
                    m_MoneyButton.width = 200;
                    m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                    break;
                case 3:
                    m_MoneyButton.width = 200;
                    m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                    break;
                case 4:
                    m_MoneyButton.width = 200;
                    m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                    break;
                case 5:
                    m_MoneyButton.width = 200;
                    m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                    break;
                case 6:
                    m_MoneyButton.width = 220;
                    m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                    break;
                case 7:
                    m_MoneyButton.width = 240;
                    m_MoneyIcon.transform.localPosition = m_PricePosition[digits - 1];
                    break;
            }
        }
        m_UnlockObject.SetActive(true);

        // Pending loads on the lock sprite are cancelled before the new sprite is assigned. The
        // new load starts here directly rather than waiting for Update.
        m_UnlockTexture.CancelLoad();
        SpriteUtility.SetItemSprite(m_UnlockTexture, m_ItemList);
        if (m_ItemList == ItemList.SUSHISHOP)
        {
            NextUnlockLevelTexture.SetSprite(NextUnlockLevelTexture.atlas, NextUnlockLevelTexture.atlas.GetIndexByName("fishLevel"));
        }
        else
        {
            NextUnlockLevelTexture.SetSprite(NextUnlockLevelTexture.atlas, NextUnlockLevelTexture.atlas.GetIndexByName("iconStar"));
        }
        GameController.ColorVariationDeco(m_ItemList, m_UnlockTexture);

        m_UnlockTexture.LoadDynamicSprite(ResourceLoader.PRIORITY.LOW);

        // Fits the longer side to 120 units, so a 60x90 sprite gets a scale of 120/90, about 1.33.
        // Zero size is treated as 1.
        float len = 0;
        float iconScale = 0;
        if ((m_UnlockTexture.width - m_UnlockTexture.height) < 0)
        {
            len = m_UnlockTexture.height;
        }
        else
        {
            len = m_UnlockTexture.width;
        }
        if (len == 0)
        {
            len = 1;
        }
        iconScale = 120 / len;
        m_UnlockTexture.scale = new Vector2(iconScale, iconScale);

        // An unlockLevel of 0 falls back to the table's level, and SUSHISHOP always shows 7.
        // SoldOut passes 35 or 42 explicitly.
        if (unlockLevel == 0)
        {
            m_UnlockLevel.SetText(m_UnLockLevel.ToString());
            if (m_ItemList == ItemList.SUSHISHOP)
            {
                m_UnlockLevel.SetText("7");
            }
        }
        else
        {
            m_UnlockLevel.SetText(unlockLevel.ToString());
        }

        OptionIconAllOFF();
    }

    /// <summary>
    /// The inner call passes a GameObject, so it binds to UnityEngine.Object.Destroy rather than
    /// back to this method, and removes the whole entry.
    /// </summary>
    public void Destroy()
    {
        Destroy(gameObject);
    }

    public void OptionIconAllOFF()
    {
        m_CatOptionIcon.SetActive(false);
        m_SoundOptionIcon.SetActive(false);
        m_TileOptionIcon.SetActive(false);
        m_CatSoundOptionIcon.SetActive(false);
        m_CatTileOptionIcon.SetActive(false);
    }

    /// <summary>
    /// All five badges are cleared first, then at most one is shown. The cat, sound, tile,
    /// cat+sound and cat+tile flag combinations each map to their own badge. Sound+tile, all three
    /// flags, or no flags leave every badge hidden.
    /// </summary>
    public void OptionIconCheck(ItemList item)
    {
        m_CatOptionIcon.SetActive(false);
        m_SoundOptionIcon.SetActive(false);
        m_TileOptionIcon.SetActive(false);
        m_CatSoundOptionIcon.SetActive(false);
        m_CatTileOptionIcon.SetActive(false);

        if (GameController.sInstance.m_ItemList.Param[(int)item].InvolvedWithCatFalg && GameController.sInstance.m_ItemList.Param[(int)item].SoundDecoPartsFalg == false && GameController.sInstance.m_ItemList.Param[(int)item].TileDecoPartsFlag == false)
        {
            m_CatOptionIcon.SetActive(true);
        }
        else if (GameController.sInstance.m_ItemList.Param[(int)item].InvolvedWithCatFalg == false && GameController.sInstance.m_ItemList.Param[(int)item].SoundDecoPartsFalg && GameController.sInstance.m_ItemList.Param[(int)item].TileDecoPartsFlag == false)
        {
            m_SoundOptionIcon.SetActive(true);
        }
        else if (GameController.sInstance.m_ItemList.Param[(int)item].InvolvedWithCatFalg == false && GameController.sInstance.m_ItemList.Param[(int)item].SoundDecoPartsFalg == false && GameController.sInstance.m_ItemList.Param[(int)item].TileDecoPartsFlag)
        {
            m_TileOptionIcon.SetActive(true);
        }
        else if (GameController.sInstance.m_ItemList.Param[(int)item].InvolvedWithCatFalg && GameController.sInstance.m_ItemList.Param[(int)item].SoundDecoPartsFalg && GameController.sInstance.m_ItemList.Param[(int)item].TileDecoPartsFlag == false)
        {
            m_CatSoundOptionIcon.SetActive(true);
        }
        else if (GameController.sInstance.m_ItemList.Param[(int)item].InvolvedWithCatFalg && GameController.sInstance.m_ItemList.Param[(int)item].SoundDecoPartsFalg == false && GameController.sInstance.m_ItemList.Param[(int)item].TileDecoPartsFlag)
        {
            m_CatTileOptionIcon.SetActive(true);
        }
    }
}
