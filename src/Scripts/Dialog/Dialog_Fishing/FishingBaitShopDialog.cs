/*
 * Runs a paged shop dialog listing the fishing bait entries from the "FishingBaitParam.param"
 * resource, six per page. StartOpen loads the data and the per-slot child components once, then
 * rebuilds page 0. ButtonReleased moves between pages, and each page change goes through
 * SetUpItems and SetUpPageButton. The entry whose index equals the player's active fireworks type
 * id is drawn as sold out, with its icon tinted and its collider disabled. Update refreshes that
 * slot's remaining-time text every frame while it is on the current page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FishingBaitShopDialog : DialogBase
{

	/// <summary>
	/// Slot count per page: it sizes every per-slot array and is the divisor in all page
	/// arithmetic.
	/// </summary>
	private const int MAX_BUTTON_COUNT = 6;

	public TextMeshHelper m_TitleText;
	public TextMeshHelper m_PageText;

	public GameObject[] m_ButtonObjects = new GameObject[MAX_BUTTON_COUNT];
	public GameObject m_PageNextButton;
	public GameObject m_PagePrevButton;

	private BoxCollider[] m_ButtonCollider = new BoxCollider[MAX_BUTTON_COUNT];
	private TextMeshHelper[] m_NameTexts = new TextMeshHelper[MAX_BUTTON_COUNT];
	private GameObject[] m_PriceLabel = new GameObject[MAX_BUTTON_COUNT];
	private exSpriteBorder[] m_PriceLabelSprite = new exSpriteBorder[MAX_BUTTON_COUNT];
	private TextMeshHelper[] m_PriceTexts = new TextMeshHelper[MAX_BUTTON_COUNT];
	private GameObject[] m_SoldOutLabel = new GameObject[MAX_BUTTON_COUNT];
	private TextMeshHelper[] m_SoldOutTexts = new TextMeshHelper[MAX_BUTTON_COUNT];
	private TextMeshHelper[] m_SoldOutRemainTimeTexts = new TextMeshHelper[MAX_BUTTON_COUNT];
	private GameObject[] m_CoinIcon = new GameObject[MAX_BUTTON_COUNT];
	private exSprite[] m_Icon = new exSprite[MAX_BUTTON_COUNT];

	/// <summary>
	/// Guards LoadItemObjects so the child lookups run only on the first open.
	/// </summary>
	private bool m_HasLoadedObjects = false;
	private FishingBaitParam m_FishingBaitParamMaster;
	/// <summary>
	/// Items are read from this reference, while the page count is computed from the master;
	/// StartOpen points both at the same loaded object.
	/// </summary>
	private FishingBaitParam m_FishingBaitParam;
	private bool m_IsButtonEnable = true;
	/// <summary>
	/// Zero-based current page, kept between 0 and m_MaxPageIndex by the page buttons.
	/// </summary>
	private int m_PageIndex;
	private int m_MaxPageIndex;

	/// <summary>
	/// Gray tint applied to the icon of the sold-out entry; available entries are reset to white.
	/// </summary>
	private Color32 BLANK_COLOR = new Color32(76,76,76,255);

	/// <summary>
	/// Indexed by the price text length minus one, as is m_PriceLabelWidth; e.g. a price of "1500"
	/// (4 characters) uses index 3, giving a coin icon at x = -55 and a label width of 110.
	/// </summary>
	private Vector3[] m_CoinIconPosition = new Vector3[] {
		new Vector3(-16.5f, 0f, -1f),
		new Vector3(-26.5f, 0f, -1f),
		new Vector3(-46.5f, 0f, -1f),
		new Vector3(-55f, 0f, -1f),
		new Vector3(-65f, 0f, -1f),
		new Vector3(-75f, 0f, -1f),
		new Vector3(-85f, 0f, -1f)
	};

	/// <summary>
	/// Holds seven entries, so AdjustPriceLabelSize expects price text of 1 to 7 characters.
	/// </summary>
	private int[] m_PriceLabelWidth = {
		110,
		110,
		110,
		110,
		125,
		140,
		155
	};

	protected override void StartOpen()
	{

		// The parameter asset and page count are computed only once and reused on every later
		// open.
		if (m_FishingBaitParamMaster == null)
		{
			m_FishingBaitParamMaster = (FishingBaitParam)Resources.Load("FishingBaitParam.param");

			// ページ数を計算する
			m_MaxPageIndex = m_FishingBaitParamMaster.Params.Length / MAX_BUTTON_COUNT;
			if ((m_FishingBaitParamMaster.Params.Length % MAX_BUTTON_COUNT) > 0) m_MaxPageIndex++;
			m_MaxPageIndex--;

			m_FishingBaitParam = m_FishingBaitParamMaster;
		}

		if (!m_HasLoadedObjects)
		{
			LoadItemObjects();
			m_HasLoadedObjects = true;
		}

		// Each open starts again on page 0 with input enabled, whatever page was shown when the
		// dialog last closed.
		m_IsButtonEnable = true;
		m_PageIndex = 0;
		m_PageText.text = GameString.GetString("PAGE") + " " + (m_PageIndex + 1).ToString();

		AllButtonDisable();
		SetUpItems(m_PageIndex);
		SetUpPageButton(0);

		m_TitleText.SetTextByKeyString("FISHING_BAIT_SHOP_TITLE");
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
		gameObject.SetActive(false);
	}

	protected override void Update()
	{
		base.Update();

		UpdateFireworksTimeText();
	}

	void UpdateFireworksTimeText()
	{
		// Converts the global entry index into a slot index on the current page; when no fireworks
		// are active the id is -1, the result is negative and nothing is updated.
		int decoratingId = GetMyDecoratingId() - (m_PageIndex * MAX_BUTTON_COUNT);
		if(0 <= decoratingId && decoratingId < m_SoldOutRemainTimeTexts.Length)m_SoldOutRemainTimeTexts[decoratingId].SetText(GameController.sInstance.ConvertTimer(GetMyDecoratingRemainTime()));
	}

	/* ボタン操作 */
	public void ButtonPressed(ButtonManager iButton)
	{

	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		// Cleared by OnSuccessPurchaseDeco so that no input is handled during the delayed close.
		if (m_IsButtonEnable)
		{

			if (iButton.name == "CloseButton")
			{
				UIController.CloseDialog(this.name);
			}
			else if (iButton.name == "PagePrev")
			{
				if (m_PageIndex != 0)
				{
					m_PageIndex--;
					m_PageText.text = GameString.GetString("PAGE") + " " + (m_PageIndex + 1).ToString();
					SetUpItems(m_PageIndex);
					SetUpPageButton(m_PageIndex);
				}
			}
			else if (iButton.name == "PageNext")
			{
				if (m_PageIndex != m_MaxPageIndex)
				{
					m_PageIndex++;
					m_PageText.text = GameString.GetString("PAGE") + " " + (m_PageIndex + 1).ToString();
					SetUpItems(m_PageIndex);
					SetUpPageButton(m_PageIndex);
				}
			}
			else {
				// Item buttons are named "Button" followed by a number, and that number is
				// compared with the active fireworks id.
				int decoratingId = int.Parse(iButton.name.Replace("Button",string.Empty));

				if(GetMyDecoratingId() != decoratingId){
					
				}
			}
		}
	}

	IEnumerator _CloseDialog()
	{
		// Waits a short delay before closing, so the close request is not made inside the callback
		// that started it.
		yield return new WaitForSeconds(0.01f);
		UIController.CloseDialog(this.name);
	}

	void OnSuccessPurchaseDeco()
	{
		m_IsButtonEnable = false;
		StartCoroutine(_CloseDialog());
	}

	void OnFailedPurchaseDeco()
	{
	}

	// ボタンを読み込む
	void LoadItemObjects()
	{
		for (int i = 0; i < MAX_BUTTON_COUNT; i++)
		{
			// Caches each slot's child components by fixed child paths; SetUpItems indexes these
			// arrays by slot.
			m_ButtonCollider[i] = m_ButtonObjects[i].transform.GetComponent<BoxCollider>();

			Transform nameTransform = m_ButtonObjects[i].transform.FindChild("Name");
			m_NameTexts[i] = nameTransform.GetComponent<TextMeshHelper>();

			Transform priceLabelTransform = m_ButtonObjects[i].transform.FindChild("MoneySpace");
			m_PriceLabel[i] = priceLabelTransform.gameObject;
			m_PriceLabelSprite[i] = priceLabelTransform.gameObject.GetComponent<exSpriteBorder>();

			Transform priceTransform = m_ButtonObjects[i].transform.FindChild("MoneySpace/Price");
			m_PriceTexts[i] = priceTransform.GetComponent<TextMeshHelper>();

			Transform soldOutLabelTransform = m_ButtonObjects[i].transform.FindChild("SoldOutSpace");
			m_SoldOutLabel[i] = soldOutLabelTransform.gameObject;

			Transform soldOutTransform = m_ButtonObjects[i].transform.FindChild("SoldOutSpace/SoldOut");
			m_SoldOutTexts[i] = soldOutTransform.GetComponent<TextMeshHelper>();

			Transform remainTransform = m_ButtonObjects[i].transform.FindChild("SoldOutSpace/Remain");
			m_SoldOutRemainTimeTexts[i] = remainTransform.GetComponent<TextMeshHelper>();

			Transform imageTransform = m_ButtonObjects[i].transform.FindChild("Bait/Icon");
			m_Icon[i] = imageTransform.GetComponent<exSprite>();

			Transform coinIconsTransform = m_ButtonObjects[i].transform.FindChild("MoneySpace/CoinIcon");
			m_CoinIcon[i] = coinIconsTransform.gameObject;
		}
	}

	// すべてのボタンを無効にする
	void AllButtonDisable()
	{
		foreach (GameObject o in m_ButtonObjects)
		{
			o.SetActive(false);
		}
	}

	void SetUpItems(int pageIndex)
	{

		// Hides all slots first, so slots past the end of a short last page stay hidden.
		foreach (GameObject o in m_ButtonObjects)
		{
			o.SetActive(false);
		}

		int index = pageIndex * MAX_BUTTON_COUNT;
		// Number of slots to fill, clamped to 1..6; e.g. 14 entries on page 2 start at index 12
		// and fill 2 slots.
		int max = Mathf.Clamp(m_FishingBaitParam.Params.Length - index, 1, MAX_BUTTON_COUNT);

		for (int i = 0; i < max; i++)
		{
			string baitName = m_FishingBaitParam.Params[i + index].Name.ToString();
			m_NameTexts[i].SetText(GameString.GetString(baitName));
			// The bait's name is used both as a GameString key and as the sprite name in the
			// icon's atlas.
			m_Icon[i].SetSprite(m_Icon[i].atlas , m_Icon[i].atlas.GetIndexByName(baitName));
			m_PriceTexts[i].SetText(m_FishingBaitParam.Params[i + index].Coin.ToString());

			// Must run after the price text is set, because the label size is read from that
			// text's length.
			AdjustPriceLabelSize(i);

			// Only the entry whose index matches the active fireworks type id is shown as sold
			// out, with its remaining time.
			if(GetMyDecoratingId() == i + index){
				m_PriceLabel[i].SetActive(false);	
				m_SoldOutLabel[i].SetActive(true);	
				m_SoldOutTexts[i].SetText(GameString.GetString("SHOP_SOLDOUT"));
				m_SoldOutRemainTimeTexts[i].SetText(GameController.sInstance.ConvertTimer(GetMyDecoratingRemainTime()));
				m_Icon[i].color = BLANK_COLOR;
				m_ButtonCollider[i].enabled = false;
			}
			else {
				m_PriceLabel[i].SetActive(true);	
				m_SoldOutLabel[i].SetActive(false);	
				m_SoldOutTexts[i].SetText(string.Empty);
				m_Icon[i].color = Color.white;
				m_ButtonCollider[i].enabled = true;
			}

			m_ButtonObjects[i].SetActive(true);
		}
	}
	/// <summary>
	/// Resizes the price label and moves the coin icon to fit the price's digit count, using the
	/// two tables indexed by length minus one.
	/// </summary>
	void AdjustPriceLabelSize(int index)
	{
		int priceLenght = m_PriceTexts[index].text.Length;
		m_PriceLabelSprite[index].width = m_PriceLabelWidth[priceLenght - 1];
		m_CoinIcon[index].transform.localPosition = m_CoinIconPosition[priceLenght - 1];
	}

	/* ページの読み込み */
	void SetUpPageButton(int pageIndex)
	{
		m_PagePrevButton.SetActive(true);
		m_PageNextButton.SetActive(true);

		// With a single page (m_MaxPageIndex 0), both the previous and next buttons end up hidden.
		if (pageIndex == 0)
		{
			m_PagePrevButton.SetActive(false);
		}
		if (pageIndex == m_MaxPageIndex)
		{
			m_PageNextButton.SetActive(false);
		}
	}

	int GetMyDecoratingId()
	{
		// Returns -1 when fireworks are off, so no slot index can match it.
		int decoratingId = -1;

		if (PlayerController.sInstance.m_MyIslandInfo.fireworks.on)
		{
			decoratingId = PlayerController.sInstance.m_MyIslandInfo.fireworks.typeId;
		}

		return decoratingId;
	}

	int GetMyDecoratingRemainTime()
	{
		// Returns 0 when the player, island info or fireworks data is missing, and that value is
		// formatted as the timer text.
		if (PlayerController.sInstance == null) return 0;

		FriendListInfoModel model = PlayerController.sInstance.m_MyIslandInfo;
		if (model == null || model.fireworks == null) return 0;

		return model.fireworks.limit;
	}

	public override bool IsMoneyEnable()
	{
		return true;
	}

}
