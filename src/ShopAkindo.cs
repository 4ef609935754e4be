using UnityEngine;

public class ShopAkindo : ShopIconHelper {

	public TextMeshHelper m_AkindoText;
    public TextMeshHelper m_PriceText;
    public TextMeshHelper m_NameText;

    public exSprite m_IconTexture;

    public GameObject m_BuyButton;
    public GameObject m_NotBuyButton;

    public TextMeshHelper m_BuyButtonText;
    public TextMeshHelper m_NotBuyButtonText;

    public exSprite m_PriceIcon;

    /// <summary>
    /// This is the price shown in the dialog; its digit count later picks the price icon's
    /// position.
    /// </summary>
    private int m_Price;

	public TextMeshHelper m_OptionInvolvedWithCatText;
	public GameObject m_OptionInvolvedWithCat;
	public exSpriteBorder m_OptionInvolvedWithCatBg;

	public GameObject m_OptionSoundDecoParts;
	public exSpriteBorder m_OptionSoundDecoPartsBg;

	public GameObject m_OptionTileDecoParts;
	public exSpriteBorder m_OptionTileDecoPartsBg;

	public GameObject m_OptionFunassyiDecoparts;
	public exSpriteBorder m_OptionFunassyiDecopartsBg ;

	[SerializeField]
	Vector3 m_FirstOptionPosition;
	[SerializeField]
	Vector3 m_FirstOptionDefaultPosition;
	[SerializeField]
	Vector3 m_SecondOptionPosition;
	[SerializeField]
	Vector3 m_SecondOptionDefaultPosition;
	[SerializeField]
	Vector3 m_ThirdOptionPosition;
	[SerializeField]
	Vector3 m_ThirdOptionDefaultPosition;
	
	[SerializeField]
	float m_OptionBgDefaultHeight;
	[SerializeField]
	float m_OptionBgHeight;

	[SerializeField]
	exSprite[] m_ItemOptions;

	public ExtendShopIconManager m_ExtendShopIcon;

	
	public TextMeshHelper m_CopyRightText;

    /// <summary>
    /// Indexed by the shop type cast to int to place the buy button.
    /// </summary>
    Vector3[] m_ButtonPosition = {
						          new Vector3(150,-205,-1),
						          new Vector3(0,-205,-1),
						    };

    Vector3[] m_ExtendShopIconPosition = {
						          new Vector3(-255,85,-1),
						          new Vector3(-255,85,-1),
						          new Vector3(-255,85,-1),
						          new Vector3(-255,85,-1)
						    };

	Vector3[] m_ExtendShopIconScale = {
						          new Vector3(0.75f,0.75f,1f),
						          new Vector3(0.65f,0.65f,1f),
						          new Vector3(0.65f,0.65f,1f),
						          new Vector3(0.6f,0.6f,1f)
						    };		
		    

    Vector3[] m_ShopBgPosition = {
						          new Vector3(50,-75.0f,1),
						    	  new Vector3(50,-75.0f,1),
						    	  new Vector3(50,-75.0f,1),
						    	  new Vector3(50,-75.0f,1)
						    };	
    
    /// <summary>
    /// One entry for each price length from 1 to 8 digits.
    /// </summary>
    Vector3[] m_PricePosition = {
						        new Vector3(60,-20,-1),
						        new Vector3(60,-20,-1),
						        new Vector3(60,-20,-1),
						        new Vector3(60,-20,-1),
						        new Vector3(60,-20,-1),
						        new Vector3(60,-20,-1),
						        new Vector3(60,-20,-1),
						        new Vector3(60,-20,-1),
						    };


	/// <summary>
	/// OptionCheck fills this with the badges it switches on, in the same order as m_OptionBgList,
	/// so equal indices belong together.
	/// </summary>
	public System.Collections.Generic.List<GameObject> m_OptionList;
	public System.Collections.Generic.List<exSpriteBorder> m_OptionBgList;

    public Color BLACK = Color.white;
	public Color BROWN = Color.white;
    public Color RED = Color.white;
    public Color BLUE = Color.white;
    public Color YELLOW = Color.white;

    void Start()
    {
    }

    public void SetUI(ItemList item, AkindoShopType type)
    {
        // The icon position is reset first because the in-box case below moves it, and SetUI can
        // run again for another item.
        m_IconTexture.transform.localPosition = new Vector3(-120, -20, -1);
        
        ItemListParam itemList = GameController.sInstance.m_ItemList;

        if (type == AkindoShopType.TYPE_BUYING)
        {
            if (itemList.Param[(int)item].IsSiloItem)
            {
                m_AkindoText.SetTextByKeyString("AKINDO_LOST_PURCHASE_TEXT");
            }
            else
            {
                m_AkindoText.SetTextByKeyString("AKINDO_PURCHASE_TEXT");
            }

            m_NotBuyButtonText.SetTextByKeyString("SHOP_NOTBUY");
            m_BuyButtonText.SetTextByKeyString("SHOP_BUY");

            m_BuyButton.SetActive(true);
            m_BuyButton.transform.localPosition = m_ButtonPosition[(int)type];
            m_NotBuyButton.SetActive(true);

            m_PriceIcon.gameObject.SetActive(true);
            m_PriceText.gameObject.SetActive(true);
            
			int coinPrice = GameController.GetCoinPrice(item);
			int rubyPrice = GameController.GetRubyPrice(item);
			int eventLimitId = GameController.GetEventId(item);
			int eventLimitCurrencyPrice = GameController.GetEventCurrencyPrice(item);
			
			// An event price wins over coin and ruby, and a coin price of -1 means the item is
			// bought with rubies. Event ids other than 1 and 2 keep whatever sprite the price icon
			// already had.
			if (eventLimitId > 0)
			{
				m_Price = eventLimitCurrencyPrice;
				switch(eventLimitId)
				{
				case 1:
					SpriteUtility.SetSpriteFromName(m_PriceIcon, "IconAtlasSnoopyCoin", ItemMaterialType.Default);
					break;
				case 2:
					SpriteUtility.SetSpriteFromName(m_PriceIcon, "Item1908", ItemMaterialType.Default);
					break;
				}
				m_PriceIcon.scale = new Vector2(0.6f,0.6f);
			}
			else if (coinPrice == -1)
			{
				m_Price = rubyPrice;

				SpriteUtility.SetSpriteFromName(m_PriceIcon, "IconAtlasRuby", ItemMaterialType.Default);
				m_PriceIcon.scale = new Vector2(1.0f,1.0f);
			}
			else
			{
				m_Price = coinPrice;

				SpriteUtility.SetSpriteFromName(m_PriceIcon, "IconAtlasCoin", ItemMaterialType.Default);

				m_PriceIcon.scale = new Vector2(1.0f,1.0f);
			}
            m_PriceText.SetText(m_Price.ToString());

            m_NameText.SetTextByKeyString(itemList.Param[(int)item].ObjectName.ToString());

            m_NameText.transform.localPosition = new Vector3(0, 115, -2);


			ItemList _CheckItemList;
			if(item == ItemList.AX10)//アックス10個バラはタイムセールやってるときだけ表れるので、ファイル名だけアックスにすり変え
			{
				_CheckItemList = ItemList.AX;
			}
			else if(item == ItemList.PICKAX10)//ピッケルも
			{
				_CheckItemList = ItemList.PICKAX;
			}
			else
			{
				_CheckItemList = item;
			}
			
			// Any load still running is cancelled before the new sprite is set. Both the sprite
			// and its renderer stay off until Update sees the load complete, so no stale or
			// half-loaded image shows. ColorVariationDeco and the option check still receive the
			// original item, not the swapped one.
			m_IconTexture.dynamicAtlasAutoLoad = false;
			m_IconTexture.loadAsync = true;
			m_IconTexture.CancelLoad();
			SpriteUtility.SetItemSprite(m_IconTexture, _CheckItemList, ItemMaterialType.Default);
			m_IconTexture.enabled = false;
			
			m_IconTexture.color = Color.white;
			
			GameController.ColorVariationDeco(item, m_IconTexture);
			
			m_IconTexture.LoadDynamicSprite();
			m_IconTexture.SetDynamicSpritePriority();
			m_IconTexture.renderer.enabled = false;

			float maxReduction = 0f;
			float scale = 0f;
			// Scales the longest side to 180 units. A 120 by 240 sprite uses 240 and gets 0.75; a
			// square one uses its width.
			if ((float)m_IconTexture.width - (float)m_IconTexture.height < 0)
			{
				maxReduction = m_IconTexture.height;
			}
			else
			{
				maxReduction = m_IconTexture.width;
			}
			scale = 180 / maxReduction;
			m_IconTexture.scale = new Vector2(scale,scale);
			
			// These items replace the fitted scale with fixed values. HINADOLL's negative x
			// mirrors its icon horizontally.
			switch(item)
			{
			case ItemList.REDLEAVESPOND:
				m_IconTexture.scale = new Vector2(0.8f, 0.8f);
				break;
				
			case ItemList.FOOTBALLBLUE:
			case ItemList.FOOTBALLYELLOW:
				m_IconTexture.scale = new Vector2(1.3f, 1.3f);
				break;
				
			case ItemList.ROCKSTARDECO:
			case ItemList.HOSSHI:
				m_IconTexture.scale = new Vector2(1.2f, 1.2f);
				break;
				
			case ItemList.PUBCHAIR:
				m_IconTexture.scale = new Vector2(1.4f, 1.4f);
				break;

			case ItemList.ILLUMINATIONCHRISTMASTREE:
				m_IconTexture.scale = new Vector2(1.5f, 1.5f);
				break;

			case ItemList.CHRISTMASPRESENTBOX:
				m_IconTexture.scale = new Vector2(1.7f, 1.7f);
				break;
				
			case ItemList.BIGROCKSTARDECO:
			case ItemList.WEDDINGCHAIRBACK:
				m_IconTexture.scale = new Vector2(1.8f, 1.8f);
				break;				
				
			case ItemList.BIGPOND:
			case ItemList.TURRET:
			case ItemList.CINDERELLACASTLE:
				m_IconTexture.scale = new Vector2(2.2f, 2.2f);
				break;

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
			case ItemList.MERRYGOROUNDCHRISTMAS:
			case ItemList.SALARDEUYUNI:
				m_IconTexture.scale = new Vector2(2f, 2f);
				break;

			case ItemList.HINADOLL:
				m_IconTexture.scale = new Vector2(-1.6f, 1.6f);
				break;
			case ItemList.SCHOOLPIPECHAIRBACK:
				m_IconTexture.scale = new Vector2(2.0f, 2.0f);
				break;
			}
            m_IconTexture.gameObject.SetActive(true);
            m_ExtendShopIcon.gameObject.SetActive(false);

			// Cancelling first stops loads started for a previous item. Option sprites load only
			// if the check left them active in the hierarchy, and each stays disabled until Update
			// finds its load complete.
			ItemIconOptionCheck(m_ItemOptions, m_IconTexture, item, this);
			
			for (int i=0; i<m_ItemOptions.Length; i++)
			{
				m_ItemOptions[i].CancelLoad();
				
				if (m_ItemOptions[i].gameObject.activeInHierarchy)
				{
					m_ItemOptions[i].LoadDynamicSprite();
					m_ItemOptions[i].SetDynamicSpritePriority();
					m_ItemOptions[i].enabled = false;
				}
			}


			// These cases run after the generic setup and overwrite its texts and price. Both use
			// the coin price even if an event or ruby price was chosen above.
			if (item == ItemList.NYANKO)
			{
				m_Price = GameController.GetCoinPrice(item);
				m_PriceText.SetText(m_Price.ToString());
				m_AkindoText.SetTextByKeyString("AKINDO_PURCHASE_TEXT2");
				m_NotBuyButtonText.SetTextByKeyString("SHOP_NOTMOVE");
				m_BuyButtonText.SetTextByKeyString("SHOP_MOVE");
				m_NameText.SetTextByKeyString("SHOP_MOVE_NAME");
				
			}
			else if(item == ItemList.EXTENDSHOP)
			{
				m_ExtendShopIcon.gameObject.SetActive(true);
				
				m_Price = GameController.GetCoinPrice(item);
				m_PriceText.SetText(m_Price.ToString());
				m_AkindoText.SetTextByKeyString("AKINDO_EXTEND_SHOP_TEXT");
				m_NotBuyButtonText.SetTextByKeyString("SHOP_NOTEXTEND");
				m_BuyButtonText.SetTextByKeyString("SHOP_EXTEND");
				m_NameText.SetTextByKeyString("EXTENDTITLE");
				
				// The item icon hides, and the extend-shop icon set up by UISet takes its place.
				m_IconTexture.gameObject.SetActive(false);

				m_ExtendShopIcon.UISet();
			}
			else if (itemList.Param[(int)item].ShopType == ShopType.DECORATION || itemList.Param[(int)item].ShopType == ShopType.SEASON || itemList.Param[(int)item].ShopType == ShopType.NONSEASON
			         || itemList.Param[(int)item].ObjectName == ItemList.FIELD || itemList.Param[(int)item].ObjectName == ItemList.FLOWERBED)
			{
				// When InBox reports the item as held, the dialog turns into a placing dialog. The
				// icon moves to the centre, the price icon hides and the texts change, but the
				// price text stays visible.
				if (PlayerController.InBox(itemList.Param[(int)item].ObjectName))
				{
					m_IconTexture.transform.localPosition = new Vector3(0, -20, -1);
				
				
					m_PriceIcon.gameObject.SetActive(false);
					m_AkindoText.SetTextByKeyString("AKINDO_REPOSIT");
					m_NotBuyButtonText.SetTextByKeyString("SHOP_NOTPUT");
					m_BuyButtonText.SetTextByKeyString("SHOP_PUT");
				}
				
				
			}

        }
        else
        {

            // This path has only one button and always a coin price and coin icon. It has no
            // per-item scale overrides and no special cases.
            m_AkindoText.SetTextByKeyString("AKINDO_LOST_PRESENT_TEXT");
            m_BuyButtonText.SetTextByKeyString("SHOP_GET");
            m_BuyButton.SetActive(true);
            m_BuyButton.transform.localPosition = m_ButtonPosition[(int)type];
            m_NotBuyButton.SetActive(false);
            m_PriceText.gameObject.SetActive(true);
            m_Price = GameController.GetCoinPrice(item);
            m_PriceText.SetText(m_Price.ToString());

            m_NameText.SetTextByKeyString(itemList.Param[(int)item].ObjectName.ToString());
            m_NameText.transform.localPosition = new Vector3(0, 115, -2);
            
			// Same load-then-reveal order as the buying path, but without the AX10 and PICKAX10
			// sprite swap.
			m_IconTexture.dynamicAtlasAutoLoad = false;
			m_IconTexture.loadAsync = true;
			m_IconTexture.gameObject.SetActive(true);
			m_IconTexture.color = Color.white;
			SpriteUtility.SetSpriteFromName(m_PriceIcon, "IconAtlasCoin", ItemMaterialType.Default);
			m_PriceIcon.scale = new Vector2(1.0f,1.0f);

            m_ExtendShopIcon.gameObject.SetActive(false);

			m_IconTexture.CancelLoad();
			SpriteUtility.SetItemSprite(m_IconTexture, item, ItemMaterialType.Default);
			m_IconTexture.LoadDynamicSprite();
			m_IconTexture.SetDynamicSpritePriority();
			m_IconTexture.renderer.enabled = false;
			float maxReduction = 0f;
			float scale = 0f;
				if ((float)m_IconTexture.width - (float)m_IconTexture.height < 0)
			{
				maxReduction = m_IconTexture.height;

			}
			else
			{
				maxReduction = m_IconTexture.width;
			}
				scale = 180 / maxReduction;
			m_IconTexture.scale = new Vector2(scale,scale);

			ItemIconOptionCheck(m_ItemOptions, m_IconTexture, item, this);

			for (int i=0; i<m_ItemOptions.Length; i++)
			{
				m_ItemOptions[i].CancelLoad();
				
				if (m_ItemOptions[i].gameObject.activeInHierarchy)
				{
					m_ItemOptions[i].LoadDynamicSprite();
					m_ItemOptions[i].SetDynamicSpritePriority();
					m_ItemOptions[i].enabled = false;
				}
			}
				
        }

		// For example, 1500 has 4 digits and uses entry 3. A price of -1 counts as 2 characters,
		// and a length outside 1 to 8 matches no case, so the icon stays where it was.
		int priceNum = m_Price.ToString().Length;
		switch (priceNum)
		{
		case 1:
			m_PriceIcon.transform.localPosition = m_PricePosition[priceNum-1];
			break;
		case 2:
			m_PriceIcon.transform.localPosition = m_PricePosition[priceNum-1];
			break;
		case 3:
			m_PriceIcon.transform.localPosition = m_PricePosition[priceNum-1];
			break;
		case 4:
			m_PriceIcon.transform.localPosition = m_PricePosition[priceNum-1];
			break;
		case 5:
			m_PriceIcon.transform.localPosition = m_PricePosition[priceNum-1];
			break;
		case 6:
			m_PriceIcon.transform.localPosition = m_PricePosition[priceNum-1];
			break;
		case 7:
			m_PriceIcon.transform.localPosition = m_PricePosition[priceNum-1];
			break;
		case 8:
			m_PriceIcon.transform.localPosition = m_PricePosition[priceNum-1];
			break;
		}
		
		// Option badges are rebuilt on every call, whichever path ran.
		OptionCheck(item);

		var param = GameController.sInstance.m_ItemList.Param[(int)item];
		switch (param.CopyRightType)
		{
		case CopyRightType.SNOOPY:
			m_CopyRightText.gameObject.SetActive(true);
			m_CopyRightText.SetTextByKeyString("COPYRIGHT_PEANUTS");
			m_AkindoText.SetText(string.Format(GameString.GetString("AKINDO_PURCHASE_TEXT3", false, true), EventController.SNOOPY_DECOPARTS_END_DATE));
			break;
		case CopyRightType.FUNASSYI:
			m_CopyRightText.gameObject.SetActive(true);
			m_CopyRightText.SetTextByKeyString("COPYRIGHT_FUNASSYI");
			m_AkindoText.SetTextByKeyString("AKINDO_PURCHASE_TEXT4");
			break;
		default:
			m_CopyRightText.gameObject.SetActive(false);
			break;
		}
    }

	/// <summary>
	/// Clears and hides all badges first. It then switches on each badge the item's flags ask for
	/// and appends it with its background. At most three are added, in the order cat, sound, tile.
	/// </summary>
	public void OptionCheck(ItemList item)
	{
		ResetOptionParam();

		if (GameController.sInstance.m_ItemList.Param[(int)item].InvolvedWithCatFalg)
		{
			m_OptionInvolvedWithCat.SetActive(true);
			m_OptionInvolvedWithCatText.SetTextByKeyString("SHOPADDCATTEXT");
			
			m_OptionList.Add(m_OptionInvolvedWithCat);
			m_OptionBgList.Add(m_OptionInvolvedWithCatBg);
		}
		if (GameController.sInstance.m_ItemList.Param[(int)item].SoundDecoPartsFalg)
		{
			m_OptionSoundDecoParts.SetActive(true);
			
			m_OptionList.Add(m_OptionSoundDecoParts);
			m_OptionBgList.Add(m_OptionSoundDecoPartsBg);
		}
		if (GameController.sInstance.m_ItemList.Param[(int)item].TileDecoPartsFlag)
		{
			m_OptionTileDecoParts.SetActive(true);
			
			m_OptionList.Add(m_OptionTileDecoParts);
			m_OptionBgList.Add(m_OptionTileDecoPartsBg);
		}
	}

	/// <summary>
	/// Returns every badge to its default position and background height, then hides it. The cat
	/// badge uses the second default position, while the others use the first.
	/// </summary>
	public void ResetOptionParam()
	{
		if (m_OptionList.Count != 0)
		{
			m_OptionList.Clear();
		}
		if (m_OptionBgList.Count != 0)
		{
			m_OptionBgList.Clear();
		}
		
		m_OptionInvolvedWithCat.transform.localPosition = m_SecondOptionDefaultPosition;
		m_OptionInvolvedWithCatBg.height = m_OptionBgDefaultHeight;
		m_OptionInvolvedWithCat.SetActive(false);
		
		
		m_OptionSoundDecoParts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionSoundDecoPartsBg.height = m_OptionBgDefaultHeight;	
		m_OptionSoundDecoParts.SetActive(false);
		
		
		m_OptionTileDecoParts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionTileDecoPartsBg.height = m_OptionBgDefaultHeight;
		m_OptionTileDecoParts.SetActive(false);
		
		
		m_OptionFunassyiDecoparts.transform.localPosition = m_FirstOptionDefaultPosition;
		m_OptionFunassyiDecopartsBg.height = m_OptionBgDefaultHeight;
		m_OptionFunassyiDecoparts.SetActive(false);

	}
	
	void Update()
	{
		// This is checked every frame, so NotifyBlitComplete runs and the sprite is re-enabled for
		// as long as the load stays complete, not only once. Option sprites get only their
		// component enabled here, not their renderer.
		if (m_IconTexture != null && m_IconTexture.gameObject.activeInHierarchy && m_IconTexture.IsLoadComplete()) {
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_IconTexture);
			m_IconTexture.enabled = true;
			m_IconTexture.renderer.enabled = true;
		}

		if (m_ItemOptions != null) {
			for (int i = 0; i < m_ItemOptions.Length; i++) {
				if (m_ItemOptions[i].gameObject.activeInHierarchy && m_ItemOptions[i].IsLoadComplete()) {
					DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_ItemOptions[i]);
					m_ItemOptions[i].enabled = true;
				}
			}
		}
	}
}
