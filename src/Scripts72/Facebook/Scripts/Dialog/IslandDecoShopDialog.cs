/*
 * Runs a paged shop of island decorations, six per page, from a parameter asset loaded on the
 * first open. Each open hides all slots and asks the server for the player's island, and page 0 is
 * filled only when the reply arrives; if the request fails, the dialog closes. The decoration in
 * use shows as "USING" with a countdown refreshed every frame and can't be clicked. Any other slot
 * opens a preview dialog, and that dialog's success callback closes this one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IslandDecoShopDialog : DialogBase {

	/// <summary>
	/// Slots per page; the slot arrays, the paging arithmetic and the button-name parsing all
	/// depend on this value.
	/// </summary>
	private const int MAX_BUTTON_COUNT = 6;

    public TextMeshHelper m_TitleText;
    private bool m_HasLoadedObjects = false;

	public TextMeshHelper m_PageText;
	public GameObject m_PageNextButton;
	public GameObject m_PagePrevButton;
	private IslandDecoShopList m_IslandDecoShopListMaster;
	private IslandDecoShopList m_IslandDecoShopList;
	private int m_PageIndex = 0;
	private int m_MaxPageIndex = 0;

	/// <summary>
	/// Grey tint applied to the icon of the decoration currently in use.
	/// </summary>
	private Color32 BLANK_COLOR = new Color32( 76, /* hex value 0x4c */
	                                          76,
	                                          76,
	                                          255);
	
	public GameObject[] m_ButtonObjects = new GameObject[MAX_BUTTON_COUNT];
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

	private bool m_IsButtonEnable = true;

	/// <summary>
	/// Indexed by the price's character count minus one, so the coin icon slides further left as
	/// the price text grows, up to seven characters.
	/// </summary>
	private Vector3[] m_CoinIconPosition = new Vector3[] { new Vector3 (-16.5f, 0.0f, -1f),
															new Vector3 (-26.5f, 0.0f, -1f),
															new Vector3 (-46.5f, 0.0f, -1f),
															new Vector3 (-55.0f, 0.0f, -1f),
															new Vector3 (-65.0f, 0.0f, -1f),
															new Vector3 (-75.0f, 0.0f, -1f),
															new Vector3 (-85.0f, 0.0f, -1f) };

	/// <summary>
	/// Price label widths, indexed the same way as m_CoinIconPosition.
	/// </summary>
	private int[] m_PriceLabelWidth = new int[] { 110,
												  110,
												  110,
												  110,
												  125,
												  140,
												  155 };

	protected override void StartOpen() {
		if ( m_IslandDecoShopListMaster == null ) {
			m_IslandDecoShopListMaster = (IslandDecoShopList)Resources.Load("IslandDecoShopList.param");
			// Worked example: 14 entries give 14/6 = 2, the remainder raises it to 3, and the
			// decrement leaves 2 as the last page index. 12 entries end at 1.
			m_MaxPageIndex = ( m_IslandDecoShopListMaster.Param.Length / MAX_BUTTON_COUNT );
			// 割り切れなかった場合は1多く掲示する
			if( m_IslandDecoShopListMaster.Param.Length % MAX_BUTTON_COUNT > 0 ) {
				m_MaxPageIndex++;
			}

			// 最大ページ数を0バリューに
			m_MaxPageIndex--;

			m_IslandDecoShopList = m_IslandDecoShopListMaster;
		}

        // Child component lookups run only on the first open and are reused afterwards.
        if (!m_HasLoadedObjects) {
            LoadItemObjects();
            m_HasLoadedObjects = true;
        }

		m_IsButtonEnable = true;

		// Slots stay hidden until the reply handled in FetchLatestIslandInfo calls SetUpItems, so
		// no slot shows decoration state from before the request.
		AllButtonDisable();

        FetchLatestIslandInfo();

		m_PageIndex = 0;
		m_PageText.text = GameString.GetString ("PAGE") + " " + ( m_PageIndex + 1 ) +"";
		SetUpPageButton( 0 );

		m_TitleText.SetTextByKeyString("FRIEND_ISLAND_DECOSHOP", true);
	}

	protected override void Open() {}
	protected override void FinishOpen() {}
	protected override void Opened() {
        CheckTouch();
	}

	protected override void StartClose() {}
	protected override void Close() {}
	protected override void FinishClose() {
		gameObject.SetActive(false);
	}

    protected override void Update() {
        base.Update();

        UpdateFireworksTimeText();
    }

    void UpdateFireworksTimeText() {
        // Maps the in-use decoration id to a slot on the current page, so id 8 on page 1 gives
        // slot 2. With no decoration the id is -1, the result is negative and nothing is updated.
        var buttonIndex = GetMyDecoratingId() - m_PageIndex * MAX_BUTTON_COUNT;
        if (0 <= buttonIndex && buttonIndex < m_SoldOutRemainTimeTexts.Length) {
            m_SoldOutRemainTimeTexts[buttonIndex].SetText(GameController.sInstance.ConvertTimer(GetMyDecoratingRemainTime()));
        }
    }

	public void ButtonPressed( ButtonManager iButton ) {
	}

	public override void ButtonReleased( ButtonManager iButton ) {
		// Cleared after a successful purchase, so no button acts during the short delay before
		// closing.
		if ( m_IsButtonEnable == true ) {
			switch(iButton.name) {
			case "CloseButton":
				UIController.CloseDialog( name );
				break;
			case "PagePrev":
				if( m_PageIndex != 0 ) {
					m_PageIndex--;
					m_PageText.text = GameString.GetString ("PAGE") + " " + ( m_PageIndex + 1 ) +"";
					SetUpItems( m_PageIndex );
					SetUpPageButton( m_PageIndex );
				}
				break;
			case "PageNext":
				if( m_PageIndex != m_MaxPageIndex ) {
					m_PageIndex++;
					m_PageText.text = GameString.GetString ("PAGE") + " " + ( m_PageIndex + 1 ) +"";
					SetUpItems( m_PageIndex );
					SetUpPageButton( m_PageIndex );
				}
				break;
			default:
				// Slot buttons are named "Button" plus the slot number, so "Button3" on page 2
				// resolves to entry 3 + 12 = 15.
				int num = int.Parse(iButton.name.Replace("Button", string.Empty)) + m_PageIndex * MAX_BUTTON_COUNT;
                // The decoration in use opens no preview; SetUpItems also disables its collider.
                if (GetMyDecoratingId() != num) {
					UIController.OpenPreviewIslandDecoDialog(num, m_IslandDecoShopList.Param[num], OnSuccessPurchaseDeco, OnFailedPurchaseDeco);
				}
				break;
			}
		}
	}

	IEnumerator _CloseDialog() {
		// Closes after a short delay instead of inside the callback that triggered it.
		yield return new WaitForSeconds (0.01f);
		UIController.CloseDialog( name );
	}

	private void OnSuccessPurchaseDeco() {
		m_IsButtonEnable = false;
		// 購入成功したらダイアログを即時に閉じる
		// 次の装飾したアイテムの、定時処理のアップデートを反映させないとダメだからそのため
		StartCoroutine( _CloseDialog() );
	}

	private void OnFailedPurchaseDeco() {
		// 購入失敗したらボタンを失効にする必要はない
	}

	/// <summary>
	/// For each slot, caches the collider and the child components found by fixed paths, so each of
	/// these paths must exist under every button object.
	/// </summary>
	private void LoadItemObjects() {
		for( int i = 0; i < MAX_BUTTON_COUNT; i++ ) {
			m_ButtonCollider[i] = m_ButtonObjects[i].transform.GetComponent<BoxCollider>();

			Transform nameSpaceTrans = m_ButtonObjects[i].transform.FindChild("Name");
			m_NameTexts[i] = nameSpaceTrans.GetComponent<TextMeshHelper>();

			Transform priceSpaceTrans = m_ButtonObjects[i].transform.FindChild("MoneySpace");
			m_PriceLabel[i] = priceSpaceTrans.gameObject;
			m_PriceLabelSprite[i] = priceSpaceTrans.gameObject.GetComponent<exSpriteBorder>();

			Transform priceTrans = m_ButtonObjects[i].transform.FindChild("MoneySpace/Price");
			m_PriceTexts[i] = priceTrans.GetComponent<TextMeshHelper>();

			Transform soldoutSpaceTrans = m_ButtonObjects[i].transform.FindChild("SoldOutSpace");
			m_SoldOutLabel[i] = soldoutSpaceTrans.gameObject;

			Transform soldoutTrans = m_ButtonObjects[i].transform.FindChild("SoldOutSpace/SoldOut");
			m_SoldOutTexts[i] = soldoutTrans.GetComponent<TextMeshHelper>();

			Transform soldoutRemainTimeTrans = m_ButtonObjects[i].transform.FindChild("SoldOutSpace/Remain");
			m_SoldOutRemainTimeTexts[i] = soldoutRemainTimeTrans.GetComponent<TextMeshHelper>();

			Transform iconTrans = m_ButtonObjects[i].transform.FindChild("Decoparts/Icon");
			m_Icon[i] = iconTrans.GetComponent<exSprite>();

			Transform coinIconTrans = m_ButtonObjects[i].transform.FindChild("MoneySpace/CoinIcon");
			m_CoinIcon[i] = coinIconTrans.gameObject;
		}
	}

	private void AllButtonDisable() {
		foreach( GameObject obj in m_ButtonObjects ) {
			obj.SetActive( false );
		}
	}

	private void SetUpItems ( int pageIndex ) {
		foreach( GameObject obj in m_ButtonObjects ) {
			obj.SetActive( false );
		}

		// ページによって項目数を変えたかったので追加
		int baseIndex = pageIndex * MAX_BUTTON_COUNT; 
		// Slots to fill: the entries left from this page's first index, capped at six and at least
		// one. With 14 entries, page 2 starts at 12 and fills 2 slots.
		int length = Mathf.Clamp(m_IslandDecoShopList.Param.Length - baseIndex, 1, MAX_BUTTON_COUNT);
		for( int i = 0 ; i < length ; i++ ) {
			// For any language index other than 0, the name label is hidden instead of filled.
			if( Property.LanguageIndex != 0 ) {
				m_NameTexts[i].gameObject.SetActive( false );
			} else {
				m_NameTexts[i].SetText( GameString.GetString( m_IslandDecoShopList.Param[i + baseIndex].NameKey ) );
			}
			m_Icon[i].SetSprite(m_Icon[i].atlas, m_Icon[i].atlas.GetIndexByName(m_IslandDecoShopList.Param[i + baseIndex].DecoSpriteName));
			m_PriceTexts[i].SetText(m_IslandDecoShopList.Param[i + baseIndex].Price.ToString());
			AdjustPriceLabelSize( i );

			// Slots are reused across pages, so both branches set the price label, the sold-out
			// label, the icon tint and the collider explicitly.
			if ( GetMyDecoratingId() == i + baseIndex ) {
				m_PriceLabel[i].SetActive( false );
				m_SoldOutLabel[i].SetActive( true );
				m_SoldOutTexts[i].SetText ( GameString.GetString ("USING") );
				m_SoldOutRemainTimeTexts[i].SetText ( GameController.sInstance.ConvertTimer( GetMyDecoratingRemainTime() ) );

				m_Icon[i].color = BLANK_COLOR;
				m_ButtonCollider[i].enabled = false;
			} else {
				m_PriceLabel[i].SetActive( true );
				m_SoldOutLabel[i].SetActive( false );
				m_SoldOutTexts[i].SetText ( string.Empty );
				m_Icon[i].color = Color.white;
				m_ButtonCollider[i].enabled = true;
			}	
			
			// The slot is shown only after all of its state is set; slots past length stay hidden
			// from the loop above.
			m_ButtonObjects[i].SetActive( true );
		}
	}

	/// <summary>
	/// Picks the label width and coin position from the price's character count. For example,
	/// "1500" has 4 characters, which gives width 110 and the coin at x -55.
	/// </summary>
	private void AdjustPriceLabelSize( int index ) {
		int length = m_PriceTexts[index].text.Length;
		m_PriceLabelSprite[index].width = m_PriceLabelWidth[length-1];
		m_CoinIcon[index].transform.localPosition = m_CoinIconPosition[length-1];
	}

	private void SetUpPageButton( int pageIndex ) {
		m_PagePrevButton.SetActive( true );
		m_PageNextButton.SetActive( true );
		// With a single page both buttons end up hidden, because page 0 is also the last page.
		if( pageIndex == 0 ) {
			m_PagePrevButton.SetActive( false );
		}
		if( pageIndex == m_MaxPageIndex ) {
			m_PageNextButton.SetActive( false );
		}
	}

    /// <summary>
    /// On success, copies fireworks and friend detail into the player's island info, which
    /// GetMyDecoratingId and the countdown read, then fills page 0. On failure, the dialog closes.
    /// </summary>
    void FetchLatestIslandInfo() {
        // Get My Island Info
        WebRequest.sInstance.GetMyIsland((friendMyIslandModel) => {
            PlayerController.sInstance.m_MyIslandInfo.fireworks = friendMyIslandModel.myIsland.fireworks;
            PlayerController.sInstance.m_MyIslandInfo.friendDetail = friendMyIslandModel.myIsland.friendDetail;
            SetUpItems( 0 );
        }, () => {
			StartCoroutine( _CloseDialog() );
        });
    }

	/// <summary>
	/// Returns the decoration type id while fireworks are on, otherwise -1, which matches no entry
	/// index.
	/// </summary>
	private int GetMyDecoratingId() {
		int WithoutDeco = -1;
		if (PlayerController.sInstance.m_MyIslandInfo.fireworks.on) {
			return PlayerController.sInstance.m_MyIslandInfo.fireworks.typeId;
		} else {
			return WithoutDeco;
		}
	}

	/// <summary>
	/// Returns 0 when the player controller, the island info or the fireworks data is absent.
	/// </summary>
	private int GetMyDecoratingRemainTime() {
        if (PlayerController.sInstance == null) {
            return 0;
        }
        var myIsland = PlayerController.sInstance.m_MyIslandInfo;
        if (myIsland == null || myIsland.fireworks == null) {
            return 0;
        }
		return myIsland.fireworks.limit;
	}

	public override bool IsMoneyEnable() {
		return false;
	}
}
