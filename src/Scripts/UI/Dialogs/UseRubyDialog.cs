/*
 * Drives a dialog where the player spends rubies to skip a timer, buy coins, refill missing tools
 * or materials, or add facility space. One of the two SetDialog overloads fills the dialog's
 * state: the stored manager reference, m_UseRubyType, m_TargetItemList, m_RubyCount and the active
 * button list. The second overload chooses its kind from the components found on the passed
 * GameObject, then picks a layout from the type string. While the dialog is open, Opened calls
 * SetTimer every frame in gauge modes to redraw the meter and lower the price. OK presses send
 * CheckRuby requests; UseRubyResult applies the effect for the stored type, and ResetAllManager
 * clears the references before each setup and after closing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The DialogBase lifecycle overrides below (StartOpen, Open, FinishOpen, Opened, FinishClose) set
/// up sprites and layout, position the ruby icon, and clear per-use state around each showing.
/// </summary>
public class UseRubyDialog : DialogBase {

	/// <summary>
	/// Holds the formatted description; its renderer bounds also anchor m_TextRubyIcon in Open,
	/// FinishOpen and SetTimer.
	/// </summary>
	public TextMeshHelper m_DescriptionFont;
	/// <summary>
	/// The price of one skip on the two-button layout; set from m_RubyCount by SetDialog and
	/// SetTimer.
	/// </summary>
	public TextMeshHelper	m_SkipTimeCountSingleFont;
	/// <summary>
	/// The price for skipping every matching timer, taken from GetSkiptimeAllRubyCount on each
	/// SetTimer pass.
	/// </summary>
	public TextMeshHelper	m_SkipTimeCountAllFont;
	public TextMeshHelper	m_SkipTimeTitleSingleFont;
	public TextMeshHelper	m_SkipTimeTitleAllFont;
	/// <summary>
	/// The price shown on the single-button skip layout; SetDialog writes it, but SetTimer's price
	/// cut does not.
	/// </summary>
	public TextMeshHelper	m_SkipTimeSingleCountFont;
	public TextMeshHelper	m_SkipTimeSingleTitleFont;
	public TextMeshHelper	m_NormalCountFont;
	/// <summary>
	/// Moved to the lower-left-back corner (bounds.min) of the description text.
	/// </summary>
	public Transform m_TextRubyIcon;

	public TextMeshHelper m_CoinCountText;

	/// <summary>
	/// Three button layouts: normal, two-button skip (one and all), and single-button skip.
	/// SetDialog activates one and turns the others off.
	/// </summary>
	public GameObject m_NormalButtonList;
	[SerializeField]
	private GameObject m_SkipTimeButtonList;
	[SerializeField]
	private GameObject m_SkipTimeSingleButtonList;

	/// <summary>
	/// The central icon. SetDialog resets it to scale 2.5 at the origin; BuyCoin shrinks it to 2
	/// and moves it left.
	/// </summary>
	public exSprite m_UISprite;
	/// <summary>
	/// Atlas for iconName lookups; m_MainAtlas replaces it as spriteAtlas for the kanban, event
	/// visitor and fishing rod cases.
	/// </summary>
	public exAtlas m_UIAtlas;
	public exAtlas m_MainAtlas;

	// counter
	public Transform m_MoneyCounter;
	public Transform m_RubyCounter;

	private Vector3 m_MoneyCounterDefPos;
	private Vector3 m_RubyCounterDefPos;

	// 二重タップフラグ.
	public bool m_IsPushOkButton;

	// func.
	private string m_DescriptionKeyString = "USE_RUBY_TEXT_0";

	// ゲージ
	public GameObject m_GrowMeter;
	/// <summary>
	/// Its x scale is set to the elapsed fraction, 0 to 1, of the current timer.
	/// </summary>
	public exSpriteBorder m_Meter;
	public TextMeshHelper	m_Timer;
	public exSprite m_GrowItemSprite;

	/// <summary>
	/// Price of the single action. SetTimer only ever lowers it, toward the cost of the remaining
	/// time.
	/// </summary>
	private int m_RubyCount;

	/// <summary>
	/// True only for the skiptime and skiptime_single layouts; it makes Opened refresh the gauge
	/// each frame.
	/// </summary>
	private bool m_GrowMeterFlag ;	// skiptime表示flag

	// 売り切れアイテム表示
	public GameObject m_ShortageItemSprites;
	
	/// <summary>
	/// Items involved in the current action. Index 0 supplies the icon, the name in TEXT_5, the
	/// rod, or the tool; for shortage_material the entries line up with the material counts used in
	/// UseRubyResult.
	/// </summary>
	public List<ItemList> m_TargetItemList;

	/// <summary>
	/// Its enum name is sent to the server in CheckRuby and selects the branch in UseRubyResult and
	/// the logging methods.
	/// </summary>
	public UseRubyType m_UseRubyType;

	/// <summary>
	/// Number of tools granted by a shortage purchase; set to 1 for every tool case.
	/// </summary>
	public int m_ToolCount;

	/// <summary>
	/// For the animal, tree and facility-UI gauges, this flag, rather than a negative remaining
	/// time, makes SetTimer close the dialog. StartOpen, SetDialog and FinishClose clear it.
	/// </summary>
	public bool m_FinishTimerFlag;

	/// <summary>
	/// Coin amount stored by the BuyCoin setup and granted in the buy_money result.
	/// </summary>
	private int m_AddCoinCount = 0;

	/// <summary>
	/// Manager references filled by SetDialog. SetTimer takes the first non-null one in its else-if
	/// order, so only the current one may be set; ResetAllManager enforces this.
	/// </summary>
	public FieldManager Field = null;
	public FlowerBedManager m_FlowerBed = null;
	public ExplorerManager m_Explorer = null;
	public AnimalManager Animal = null;
	public TreeManager Tree = null;
	public ProcessingFacilityManager Facility = null;
	public ProcessingFacilityUI2 FacilityUI = null;

	public OrderLineMenuCat m_OrderLineMenuCat = null;
	public OrderLineMenuFunassyi m_OrderLineMenuFunassyi = null;

	public OrderUserItem OrderUserItem = null;
	public ExtendFieldManager ExtendField = null;
	public ExtendBuildingObject ExtendBuilding = null;
	public FishingRodDialog FishingRodDialog = null;


	
	/// <summary>
	/// Both icons load asynchronously. Once a load completes, the dynamic atlas manager is
	/// notified; the grow item's renderer, hidden in StartOpen, is shown only now.
	/// </summary>
	private void FixedUpdate() {
		if( m_UISprite != null && m_UISprite.IsLoadComplete() ) {
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( m_UISprite, m_UISprite.textureName );	
		}
		if( m_GrowItemSprite != null && m_GrowItemSprite.IsLoadComplete() ) {
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( m_GrowItemSprite, m_GrowItemSprite.textureName );	
			m_GrowItemSprite.renderer.enabled = true;
		}
	}

	//ダイアログを開く際の１フレーム目に呼ばれるメソッド
	protected override void StartOpen () {
		// Auto-loading is turned off so loads start only when SetDialog calls LoadDynamicSprite.
		if( m_UISprite != null ) {
			m_UISprite.dynamicAtlasAutoLoad = false;
			m_UISprite.loadAsync = true;
		}

		if( m_GrowItemSprite != null ) {
			m_GrowItemSprite.dynamicAtlasAutoLoad = false;
			m_GrowItemSprite.loadAsync = true;
			m_GrowItemSprite.renderer.enabled = false;
		}

		// For English the description text is moved to y = 165.
		if( Property.LanguageIndex == Property.LANGUAGES.EN ) {
			Vector3 fontPos = m_DescriptionFont.transform.localPosition;
			fontPos.y = 165;
			m_DescriptionFont.transform.localPosition = fontPos;
		}

		m_FinishTimerFlag = false;
	}

	//開いている間に１フレーム目に呼ばれるメソッド
	protected override void Open () {
		// Places the ruby icon at the text's minimum bounds corner; FinishOpen repeats this with
		// the bounds as they are then.
		Bounds minBound = m_DescriptionFont.renderer.bounds;
		m_TextRubyIcon.position = minBound.min;
	}

	//開く終わる直前に呼ばれるメソッド
	protected override void FinishOpen () {
		Bounds minBound = m_DescriptionFont.renderer.bounds;
		m_TextRubyIcon.position = minBound.min;
		// Each opening starts with the OK button usable again.
		m_IsPushOkButton = false;
	}

	//開いている間毎フレーム呼ばれるメソッド
	protected override void Opened () {
		CheckTouch();
		// Only the gauge layouts chosen by SetDialog refresh the timer and price here.
		if( m_GrowMeterFlag ) {
			SetTimer();
		}
	}

	//閉じ始めの1フレーム目に呼ばれるメソッド
	protected override void StartClose () {
	}

	//閉じている間毎フレーム呼ばれるメソッド
	protected override void Close () {
	}
	
	//閉じ終わる直前に呼ばれるメソッド
	protected override void FinishClose () {
		// Dropping the manager references keeps a later use of the dialog from acting on the
		// previous target.
		ResetAllManager();
		m_GrowMeterFlag = false;
		m_FinishTimerFlag = false;
		this.gameObject.SetActive(false);
	}

	//ダイアログが開いている間に働くコールバック処理
	public override void ButtonReleased( ButtonManager iButton ) {
		// Dispatches on the pressed GameObject's name. Both OK paths skip the request when the
		// type is NONE or the cost is 0, but still notify the tutorial and close the facility.
		// CloseButton closes the dialog without spending.
		switch( iButton.name ) {
		case "ButtonOK":
			if( !m_IsPushOkButton ) {
				m_IsPushOkButton = true;
						// Single action: the current m_RubyCount is sent with isAll false.
						if( m_UseRubyType != UseRubyType.NONE && m_RubyCount > 0 ){
						    WebRequest.sInstance.CheckRuby(m_UseRubyType.ToString(),m_RubyCount.ToString(),ItemList.NONE,false);
					    }
						TutorialController.OnPushOkRubyDialog();
						UIController.CloseFacility();
			}
			break;
		case "ButtonOKAll":
			if(!m_IsPushOkButton) {
				m_IsPushOkButton = true;
				// The total is recomputed at press time from the live timers, not read from the
				// label.
				int cost = GetSkiptimeAllRubyCount();
				if(m_UseRubyType != UseRubyType.NONE && cost > 0) {
					WebRequest.sInstance.CheckRuby(m_UseRubyType.ToString(),cost.ToString(),ItemList.NONE,true);
				}
				TutorialController.OnPushOkRubyDialog();
				UIController.CloseFacility();
			}
			break;
		case "CloseButton":
					UIController.CloseDialog( this.name, null );
			break;
		}
	}

	/// <summary>
	/// Clears the double-tap guard so the next OK press sends a request again.
	/// </summary>
	public void ResetDoubleTouch() {
		m_IsPushOkButton = false;
	}

	// 分類に応じてダイアログの内容表示変更.
	public void SetDialog( int count, string type, int coin_count = 0 ) {
		m_FinishTimerFlag = false;
		m_TargetItemList.Clear();
		m_ToolCount = 0;
		ResetAllManager();

		// Set Parameter.
		m_RubyCount = count;
		m_NormalCountFont.SetText( m_RubyCount.ToString() );

		// comonents off.
		m_CoinCountText.gameObject.SetActive( false );

		// Default icon placement; the BuyCoin case overrides both values.
		m_UISprite.scale = new Vector2( 2.5f, 2.5f );
		m_UISprite.transform.localPosition = new Vector3( 0f, 0f, -3f );
		m_NormalButtonList.SetActive( true );
		m_SkipTimeButtonList.SetActive( false );
		m_SkipTimeSingleButtonList.SetActive( false );

		switch( type ) {
			// Each tool case adds one item with count 1. Axes map to shortage_tools and scoops to
			// shortage_explorertools; UseRubyResult handles both the same way, with AddItemCount.
			case "ShortageAx":
				m_DescriptionKeyString = "USE_RUBY_TEXT_5";
				m_TargetItemList.Add( ItemList.AX );
				m_ToolCount = 1;
				m_UseRubyType = UseRubyType.shortage_tools;
				m_GrowMeterFlag = false;
				m_GrowMeter.SetActive( false );
				m_UISprite.gameObject.SetActive( true );
				m_ShortageItemSprites.SetActive( false );
				SpriteUtility.SetItemSprite( m_UISprite, m_TargetItemList[ 0 ] );
				break;
			case "ShortagePickAx":
				m_DescriptionKeyString = "USE_RUBY_TEXT_5";
				m_TargetItemList.Add( ItemList.PICKAX );
				m_ToolCount = 1;
				m_UseRubyType = UseRubyType.shortage_tools;
				m_GrowMeterFlag = false;
				m_GrowMeter.SetActive( false );
				m_UISprite.gameObject.SetActive( true );
				m_ShortageItemSprites.SetActive( false );
				SpriteUtility.SetItemSprite( m_UISprite, m_TargetItemList[ 0 ] );
				break;
			case "ShortageScoop":
				m_DescriptionKeyString = "USE_RUBY_TEXT_5";
				m_TargetItemList.Add( ItemList.EXPLORERSCOOP );
				m_ToolCount = 1;
				m_UseRubyType = UseRubyType.shortage_explorertools;
				m_GrowMeterFlag = false;
				m_GrowMeter.SetActive( false );
				m_UISprite.gameObject.SetActive( true );
				m_ShortageItemSprites.SetActive( false );
				SpriteUtility.SetItemSprite( m_UISprite, m_TargetItemList[ 0 ] );
				break;
			case "ShortageScoopGood":
				m_DescriptionKeyString = "USE_RUBY_TEXT_5";
				m_TargetItemList.Add( ItemList.EXPLORERSCOOPGOOD );
				m_ToolCount = 1;
				m_UseRubyType = UseRubyType.shortage_explorertools;
				m_GrowMeterFlag = false;
				m_GrowMeter.SetActive( false );
				m_UISprite.gameObject.SetActive( true );
				m_ShortageItemSprites.SetActive( false );
				SpriteUtility.SetItemSprite( m_UISprite, m_TargetItemList[ 0 ] );
				break;
			case "ShortageScoopBest":
				m_DescriptionKeyString = "USE_RUBY_TEXT_5";
				m_TargetItemList.Add( ItemList.EXPLORERSCOOPBEST );
				m_ToolCount = 1;
				m_UseRubyType = UseRubyType.shortage_explorertools;
				m_GrowMeterFlag = false;
				m_GrowMeter.SetActive( false );
				m_UISprite.gameObject.SetActive( true );
				m_ShortageItemSprites.SetActive( false );
				SpriteUtility.SetItemSprite( m_UISprite, m_TargetItemList[ 0 ] );
				break;
			// The coin count is shown, for example 500 as "500 " followed by the localized
			// COIN_COUNT word, and kept in m_AddCoinCount.
			case "BuyCoin":
				m_DescriptionKeyString = "USE_RUBY_TEXT_6";
				m_TargetItemList.Add( ItemList.COIN );
				m_UseRubyType = UseRubyType.buy_money;
				m_GrowMeterFlag = false;
				m_GrowMeter.SetActive( false );
				m_UISprite.gameObject.SetActive( true );
				m_ShortageItemSprites.SetActive( false );

				m_CoinCountText.gameObject.SetActive( true );
				m_CoinCountText.SetText( coin_count.ToString() + " " + GameString.GetString( "COIN_COUNT" ) );
				SpriteUtility.SetItemSprite( m_UISprite, m_TargetItemList[ 0 ] );
				m_UISprite.scale = new Vector2( 2f, 2f );
				m_UISprite.transform.localPosition = new Vector3( -200f, 0f, -3f );

				Debug.Log( "coin_count:" + coin_count );
				m_AddCoinCount = coin_count;
				break;
		}

		// Only TEXT_5 gets a second argument: the enum name of item 0, for example "AX", localized
		// through GetStringInSentence.
		if( m_DescriptionKeyString == "USE_RUBY_TEXT_5" ) {
			m_DescriptionFont.SetText( string.Format( GameString.GetString( m_DescriptionKeyString ), m_RubyCount.ToString(),GameString.GetStringInSentence(m_TargetItemList[0].ToString()) ) );
		} else {
			m_DescriptionFont.SetText( string.Format( GameString.GetString( m_DescriptionKeyString ), m_RubyCount.ToString() ) );
		}
	}

	// 分類に応じてダイアログの内容表示変更.
	public void SetDialog( int count, GameObject mngObj, string type ) {
		m_FinishTimerFlag = false;
		m_TargetItemList.Clear();
		m_ToolCount = 0;
		ResetAllManager();
		// Setup ui.
		m_CoinCountText.gameObject.SetActive( false );

		m_UISprite.scale = new Vector2( 2.5f, 2.5f );
		m_UISprite.transform.localPosition = new Vector3( 0f, 0f, -3f );
		m_NormalButtonList.SetActive( false );
		m_SkipTimeButtonList.SetActive( false );
		m_SkipTimeSingleButtonList.SetActive( false );

		// Setup parameter.
		string iconName = string.Empty;
		exAtlas spriteAtlas = m_UIAtlas;

		// field?
		var fieldMng = mngObj.GetComponent<FieldManager>();
		if( fieldMng != null ) {
			this.Field = fieldMng;
			m_DescriptionKeyString = "USE_RUBY_ALLITEM1";
			m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLITEM2", true);
			m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLITEM3", true);
			m_TargetItemList.Add( Field.m_GrowItem );
			m_UseRubyType = UseRubyType.skiptime_crops;
		}

		// flowerfield?
		var flowerBedMng = mngObj.GetComponent<FlowerBedManager>();
		// Flower bed: same setup as a field, with the flower type.
		if( flowerBedMng != null ) {
			m_FlowerBed = flowerBedMng;
			m_DescriptionKeyString = "USE_RUBY_ALLITEM1";
			m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLITEM2", true);
			m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLITEM3", true);
			m_TargetItemList.Add( m_FlowerBed.m_GrowItem );
			m_UseRubyType = UseRubyType.skiptime_flowers;
		}

		// explorer?
		var explorerMng = mngObj.GetComponent<ExplorerManager>();
		// Explorer: its item is the target; skiptime_explorer is not an all-type, so only one skip
		// is offered.
		if( explorerMng != null ) {
			m_Explorer = explorerMng;
			m_DescriptionKeyString = "USE_RUBY_TEXT_11";
			m_TargetItemList.Add( m_Explorer.m_ExplorerItem );
			m_UseRubyType = UseRubyType.skiptime_explorer;
		}

		// animal?
		var animalMng = mngObj.GetComponent<AnimalManager>();
		if( animalMng != null ) {
			this.Animal = animalMng;
			m_DescriptionKeyString = "USE_RUBY_ALLITEM1";
			m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLITEM2", true);
			m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLITEM3", true);
			// Animal and tree grow items are cast to ItemList before use.
			m_TargetItemList.Add( (ItemList)Animal.m_GrowItem );
			m_UseRubyType = UseRubyType.skiptime_animal;

		}
	
		// tree?
		var treeMng = mngObj.GetComponent<TreeManager>();
		if( treeMng != null ) {
			this.Tree = treeMng;
			m_DescriptionKeyString = "USE_RUBY_ALLITEM1";
			m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLITEM2", true);
			m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLITEM3", true);
			m_TargetItemList.Add( (ItemList)Tree.m_GrowItem );
			m_UseRubyType = UseRubyType.skiptime_fruit;
		}

		// facility?
		var facilityMng = mngObj.GetComponent<ProcessingFacilityManager>();
		if( facilityMng != null ) {
			this.Facility = facilityMng;
			m_DescriptionKeyString = "USE_RUBY_TEXT_0";
			// The facility's item is read from the item table at FacilityItemListId.
			m_TargetItemList.Add( GameController.sInstance.m_ItemList.Param[ this.Facility.FacilityItemListId ].ObjectName );
			m_UseRubyType = UseRubyType.skiptime_building;
		}

		// facilityui?
		var facilityUI = mngObj.GetComponent<ProcessingFacilityUI2>();
		if( facilityUI != null ) {
			this.FacilityUI = facilityUI;
			// skiptime.
			if( type == "skiptime" ) {
				m_DescriptionKeyString = "USE_RUBY_ALLITEM1";
				m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLITEM2", true);
				m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLITEM3", true);
				
				m_TargetItemList.Add( this.FacilityUI.m_FacilityManager.GetWaitItemList()[0] );
				m_UseRubyType = UseRubyType.skiptime_goods;
				if( this.FacilityUI.m_FacilityManager != null ) {
					GetFacilityInfoInFacilityId gifi = new GetFacilityInfoInFacilityId(this.FacilityUI.m_FacilityManager.m_ProcessingFacilityId );
					string facilityName = gifi.GetName();
					if( facilityName == "FISHBAITFACTORY" ) {
						m_UseRubyType = UseRubyType.skiptime_fishingbait;
					}
				}
			}
			// extend.
			else if( type == "extend" ) {
				// Buying more facility space: a FULL_FACILITY icon with no target item.
				iconName = "FULL_FACILITY";
				m_DescriptionKeyString = "USE_RUBY_TEXT_1";
				m_UseRubyType = UseRubyType.extend_facilitybox;
			}
			// shortage.
			else if( type == "shortage" ) {
				iconName = "box";
				m_DescriptionKeyString = "USE_RUBY_TEXT_4";
				m_UseRubyType = UseRubyType.shortage_material;
				ItemListParam param = GameController.sInstance.m_ItemList;
				var SpriteList = m_ShortageItemSprites.GetComponentsInChildren<ItemIconSprite>(true)
					.Where( c => c.name == "ItemSprite" );

				// shop type none.
				if( param.Param[ (int)this.FacilityUI.m_TargetItem ].AnyThingShopType == ShopType.NONE ) {
					m_TargetItemList.Add( param.Param[ (int)this.FacilityUI.m_TargetItem ].Material_0 );
					m_TargetItemList.Add( param.Param[ (int)this.FacilityUI.m_TargetItem ].Material_1 );
					m_TargetItemList.Add( param.Param[ (int)this.FacilityUI.m_TargetItem ].Material_2 );
					m_TargetItemList.Add( param.Param[ (int)this.FacilityUI.m_TargetItem ].Material_3 );
				} 
				// shop type flower.
				else if( param.Param[ (int)this.FacilityUI.m_TargetItem ].AnyThingShopType == ShopType.FLOWER ) {
					// Florist goods come from the lot table, in dictionary order; the counts in
					// UseRubyResult are read in the same order.
					ItemList item = this.FacilityUI.m_TargetItem;
					Dictionary<ItemList,int> GoodsList = FlowerBedSettingsUtil.I.LoadLotFloristGoods( item );
					foreach( KeyValuePair<ItemList,int> pair in GoodsList ) {
						m_TargetItemList.Add( pair.Key );
					}

					// NONEでパディング.
					for( int i = GoodsList.Count - 1; i < SpriteList.Count(); ++i ) {
						m_TargetItemList.Add( ItemList.NONE );
					}
				}

				// ItemSprite setup.
				int j = 0;
				// Sprite j shows m_TargetItemList[j]; NONE slots are hidden.
				foreach( var sp in SpriteList ) {
					if( m_TargetItemList[j] != ItemList.NONE ) {
						sp.gameObject.SetActive( true );
						sp.SetSprite( m_TargetItemList[ j ] );
					} else {
						sp.gameObject.SetActive( false );
					}
					j++;
				}
			}
		}

		// visitor?
		var orderCatMng = mngObj.GetComponent<OrderLineMenuCat>();
		// Cat visitor: basket icon from the UI atlas and visitor title texts; no target item.
		if( orderCatMng != null ) {
			m_OrderLineMenuCat = orderCatMng;
			iconName = "kago";

			m_DescriptionKeyString = "USE_RUBY_ALLNYANKO1";
			m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLNYANKO2", true);
			m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLNYANKO3", true);
			m_UseRubyType = UseRubyType.skiptime_visitor;
		}

		// event visitor?
		var orderEventVisitor = mngObj.GetComponent<OrderLineMenuFunassyi>();
		if( orderEventVisitor != null ) {
			// Event visitor: icon from the main atlas and title on the single layout; not an
			// all-type.
			m_OrderLineMenuFunassyi = orderEventVisitor;
			iconName = "IconAtlasFunassy";
			spriteAtlas = m_MainAtlas;

			m_DescriptionKeyString = "USE_RUBY_FUNASSYI1";
			m_SkipTimeSingleTitleFont.SetTextByKeyString("USE_RUBY_FUNASSYI2", true);
			m_UseRubyType = UseRubyType.skiptime_visitor_event;
		}

		// orderitem?
		var orderItem = mngObj.GetComponent<OrderUserItem>();
		if( orderItem != null ) {
			// Ordered item shortage: every ItemSprite shows the same ordered item.
			this.OrderUserItem = orderItem;
			m_DescriptionKeyString = "USE_RUBY_TEXT_5";
			m_TargetItemList.Add( this.OrderUserItem.m_Item );
			m_UseRubyType = UseRubyType.shortage_orderitem;
			var SpriteList = m_ShortageItemSprites.GetComponentsInChildren<ItemIconSprite>(true)
				.Where( c => c.name == "ItemSprite" );
			foreach( var sp in SpriteList ) {
				sp.gameObject.SetActive( true );
				sp.SetSprite( m_TargetItemList[ 0 ] );
			}

		}

		// extend?
		var extendFieldMng =  mngObj.GetComponent<ExtendFieldManager>();
		if( extendFieldMng != null ) {
			this.ExtendField = extendFieldMng;
			iconName = "kanban";
			spriteAtlas = m_MainAtlas;
			// Field extension: bridges and other extensions get different texts, both with a
			// kanban icon.
			if( this.ExtendField.IsBridge() ) {
				m_DescriptionKeyString = "USE_RUBY_TEXT_7";
			} else {
				m_DescriptionKeyString = "USE_RUBY_TEXT_3";
			}
			m_UseRubyType = UseRubyType.skiptime_extendfield;
		}

		// extend building.
		var extendBuilding = mngObj.GetComponent<ExtendBuildingObject>();
		if( extendBuilding != null ) {
			this.ExtendBuilding = extendBuilding;
			iconName = "kanban";
			spriteAtlas = m_MainAtlas;
			// Building extension takes its text key from the object and shares skiptime_building
			// with Facility; UseRubyResult calls SkipTime on whichever of the two is set.
			m_DescriptionKeyString = extendBuilding.UseRubyTextKey;
			m_UseRubyType = UseRubyType.skiptime_building;
		}

		// fishing rod dialog?
		var fishingRodDialog = mngObj.GetComponent<FishingRodDialog>();
		if( fishingRodDialog != null ) {
			this.FishingRodDialog = fishingRodDialog;
			// The selected rod is stored so SkipTime and the action log get the same rod later.
			m_TargetItemList.Add( this.FishingRodDialog.GetSelectedRod() );
			spriteAtlas = m_MainAtlas;
			m_DescriptionKeyString = "USE_RUBY_TEXT_9";
			m_UseRubyType = UseRubyType.skiptime_fishingrod;
		}


		// The price is written to three labels only after the branches above, so a gauge layout's
		// SetTimer can lower it.
		m_RubyCount = count;
		m_NormalCountFont.SetText( m_RubyCount.ToString() );
		m_SkipTimeCountSingleFont.SetText(m_RubyCount.ToString());
		m_SkipTimeSingleCountFont.SetText(m_RubyCount.ToString());

		// skiptime.
		if( type == "skiptime" ) {
			// Skip mode: gauge shown, central icon hidden.
			m_GrowMeterFlag = true;
			m_GrowMeter.SetActive( true );
			m_UISprite.gameObject.SetActive( false );	// icon sprite.
			m_ShortageItemSprites.SetActive( false );

			if( iconName != string.Empty ) {
				// A named icon is found by GUID and auto-scaled to 75; an item icon is loaded
				// dynamically and stays hidden until FixedUpdate sees the load finish.
				string id = spriteAtlas.GetGUIDByName( iconName );
				// Cancels any load still pending on this sprite before it gets a new image.
				m_GrowItemSprite.CancelLoad();

				UIController.sInstance.SetSpriteAutoScale( m_GrowItemSprite, id, 75, spriteAtlas );
				m_GrowItemSprite.renderer.enabled = true;
			} else {
				m_GrowItemSprite.CancelLoad();
				SpriteUtility.SetItemSprite( m_GrowItemSprite, m_TargetItemList[ 0 ] );
				UIController.sInstance.SetSpriteAutoScale( m_GrowItemSprite, m_GrowItemSprite.textureGUID, 75, m_GrowItemSprite.atlas );
				m_GrowItemSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.通常);
				
				m_GrowItemSprite.renderer.enabled = false;	// ロード完了時にtrueにされます.
			}

			// Runs once now so the meter, time and price are correct before the first Opened
			// frame.
			SetTimer();
			
			// All-types show the two-button layout with the total price; the others get the normal
			// list.
			if( IsSkiptimeAllType( m_UseRubyType ) ) {
				m_SkipTimeCountAllFont.SetText( GetSkiptimeAllRubyCount().ToString() );
				m_NormalButtonList.SetActive( false );
				m_SkipTimeButtonList.SetActive( true );
				m_SkipTimeSingleButtonList.SetActive( false );
			} else {
				m_NormalButtonList.SetActive( true );
				m_SkipTimeButtonList.SetActive( false );
				m_SkipTimeSingleButtonList.SetActive( false );
			}
		}
		// skiptime single.
		else if( type == DialogType.skiptime_single.ToString() ) {
			m_GrowMeterFlag = true;
			m_GrowMeter.SetActive( true );
			m_UISprite.gameObject.SetActive( false );	// icon sprite.
			m_ShortageItemSprites.SetActive( false );

			if( iconName != string.Empty ) {
				Debug.LogError( "AAAAAAAAA" );
				int index = spriteAtlas.GetIndexByName( iconName );
				UIController.sInstance.SetSpriteAutoScale( m_GrowItemSprite, index, 75 ,spriteAtlas);
			} else {
				Debug.LogError( "EEEEEEEEE" );
				
				SpriteUtility.SetItemSprite( m_GrowItemSprite, m_TargetItemList[ 0 ] );
				UIController.sInstance.SetSpriteAutoScale( 
					m_GrowItemSprite,
					m_GrowItemSprite.atlas.GetIndexByName( m_GrowItemSprite.textureName ),
					75,
					m_GrowItemSprite.atlas
				);
			}

			SetTimer();
			m_NormalButtonList.SetActive( false );
			m_SkipTimeButtonList.SetActive( false );
			m_SkipTimeSingleButtonList.SetActive( true );
		}
		// extend
		else if( type == "extend" ) {
			m_GrowMeterFlag = false;
			m_GrowMeter.SetActive( false );
			// extend で 「kanban」を出すならこうする.
			m_UISprite.OnPreRender();
			m_UISprite.gameObject.SetActive( true );	// icon sprite.
			m_ShortageItemSprites.SetActive( false );
			m_UISprite.SetSprite( m_UIAtlas, m_UIAtlas.GetIndexByName( iconName ), false );

			m_NormalButtonList.SetActive( true );
			m_SkipTimeButtonList.SetActive( false );
		}
		// shortage
		else if( type == "shortage" ) {
			// Shortage mode shows the material sprite panel prepared above instead of the central
			// icon.
			m_GrowMeterFlag = false;
			m_GrowMeter.SetActive( false );
			m_UISprite.gameObject.SetActive( false );	// icon sprite.
			m_ShortageItemSprites.SetActive( true );

			m_NormalButtonList.SetActive( true );
			m_SkipTimeButtonList.SetActive( false );
		}
		else {
			// Any other type string: no gauge and no icon, only the normal buttons.
			m_GrowMeterFlag = false;
			m_GrowMeter.SetActive( false );
			m_UISprite.gameObject.SetActive( false );	// icon sprite.
			m_ShortageItemSprites.SetActive( false );

			m_NormalButtonList.SetActive( true );
			m_SkipTimeButtonList.SetActive( false );
		}

		// Same description formatting as the first overload.
		if( m_DescriptionKeyString == "USE_RUBY_TEXT_5" ) {
			m_DescriptionFont.SetText( string.Format( GameString.GetString( m_DescriptionKeyString ), m_RubyCount.ToString(), GameString.GetStringInSentence(m_TargetItemList[0].ToString()) ) );
		} else {
			m_DescriptionFont.SetText( string.Format( GameString.GetString( m_DescriptionKeyString ), m_RubyCount.ToString() ) );
		}
	}
	
	// skiptimeの際にゲージ更新.
	private void SetTimer() {
		int time = 0;
		if( this.Field != null ) {
			// Field, flower bed, explorer, animal, tree and building times are read from the
			// GrowMeter.sInstans singleton, not from the stored manager.
			time = (int)(GrowMeter.sInstans.Farm.m_GrowTime - GrowMeter.sInstans.Farm.m_FixedTime);
			if( time < 0 ) {
				UIController.CloseDialog( this.name, null );
				return;
			}

			m_Timer.SetText( GameController.sInstance.ConvertTimer( time ) );
			float fixedTime = GrowMeter.sInstans.Farm.m_FixedTime / GrowMeter.sInstans.Farm.m_GrowTime;
			m_Meter.scale = new Vector2( fixedTime, 1 );
		}

		else if( this.m_FlowerBed != null ) {
			time = (int)(GrowMeter.sInstans.m_FlowerBed.m_GrowTime - GrowMeter.sInstans.m_FlowerBed.m_ElapsedTime);
			if( time < 0 ) {
				UIController.CloseDialog( this.name, null );
				return;
			}

			m_Timer.SetText( GameController.sInstance.ConvertTimer( time ) );

			// The cast to float keeps the ratio from truncating to 0 if these fields are integers.
			float fixedTime = (float)GrowMeter.sInstans.m_FlowerBed.m_ElapsedTime / GrowMeter.sInstans.m_FlowerBed.m_GrowTime;
			m_Meter.scale = new Vector2( fixedTime, 1 );
		}

		else if( this.m_Explorer != null ) {
			time = (int)(GrowMeter.sInstans.m_Explorer.m_ExplorerTime - GrowMeter.sInstans.m_Explorer.m_ElapsedTime);
			if( time < 0 ) {
				UIController.CloseDialog( this.name, null );
				return;
			}

			m_Timer.SetText( GameController.sInstance.ConvertTimer( time ) );

			float fixedTime = (float)GrowMeter.sInstans.m_Explorer.m_ElapsedTime / GrowMeter.sInstans.m_Explorer.m_ExplorerTime;
			m_Meter.scale = new Vector2( fixedTime, 1 );
		}


		else if( this.Animal != null ) {
			time = (int)(GrowMeter.sInstans.Animal.GrowTime - GrowMeter.sInstans.Animal.m_FixedTime);
			// Here the close depends on m_FinishTimerFlag, not on time < 0.
			if( m_FinishTimerFlag ) {
				UIController.CloseDialog( this.name, null );
				return;
			}

			m_Timer.SetText( GameController.sInstance.ConvertTimer( time ) );

			float fixedTime = GrowMeter.sInstans.Animal.m_FixedTime / GrowMeter.sInstans.Animal.GrowTime;
			m_Meter.scale = new Vector2( fixedTime, 1 );

		}

		else if( this.Tree != null ) {
			time = (int)(GrowMeter.sInstans.Tree.m_GrowTime - GrowMeter.sInstans.Tree.m_FixedTime);
			if( m_FinishTimerFlag ) {
				UIController.CloseDialog( this.name, null );
				return;
			}

			m_Timer.SetText( GameController.sInstance.ConvertTimer( time ) );

			float fixedTime = GrowMeter.sInstans.Tree.m_FixedTime / GrowMeter.sInstans.Tree.m_GrowTime;
			m_Meter.scale = new Vector2( fixedTime, 1 );
		}
		
		else if( this.FacilityUI != null ) {
			// Both values are truncated to int before subtracting; the meter uses the untruncated
			// ratio.
			time = (int)this.FacilityUI.m_FacilityManager.m_WaitTime - (int)this.FacilityUI.m_FacilityManager.m_DeltaTime;
			if( m_FinishTimerFlag ) {
				UIController.CloseDialog( this.name, null );
				return;
			}

			m_Timer.SetText( GameController.sInstance.ConvertTimer( time ) );

			float fixedTime = this.FacilityUI.m_FacilityManager.m_DeltaTime / this.FacilityUI.m_FacilityManager.m_WaitTime;
			m_Meter.scale = new Vector2( fixedTime, 1 );
		}

		else if( this.Facility != null ) {
			time = (int)(GrowMeter.sInstans.Facility.m_BuildingTime - GrowMeter.sInstans.Facility.m_BuildingFixedTime);
			if( time < 0 ) {
				UIController.CloseDialog( this.name, null );
				return;
			}

			m_Timer.SetText( GameController.sInstance.ConvertTimer( time ) );

			float fixedTime = GrowMeter.sInstans.Facility.m_BuildingFixedTime / GrowMeter.sInstans.Facility.m_BuildingTime;
			m_Meter.scale = new Vector2( fixedTime, 1 );
		}

		// visitor.
		else if( this.m_OrderLineMenuCat != null ) {
			// GetDiffTime is treated as the seconds left. With a maximum of 1800 and 600 left, the
			// meter is (1800 - 600) / 1800 = 0.667.
			time = (int)m_OrderLineMenuCat.GetDiffTime();
			if( time < 0 ) {
				UIController.CloseDialog( this.name, null );
				return;
			}

			m_Timer.SetText( GameController.sInstance.ConvertTimer( time ) );

			float fixedTime = ((float)m_OrderLineMenuCat.m_RevisitMaxTime - (float)m_OrderLineMenuCat.GetDiffTime()) / m_OrderLineMenuCat.m_RevisitMaxTime;
			m_Meter.scale = new Vector2( fixedTime, 1 );
		}

		// event visitor.
		else if( this.m_OrderLineMenuFunassyi != null ) {
			time = (int)m_OrderLineMenuFunassyi.GetDiffTime();
			if( time < 0 ) {
				UIController.CloseDialog( this.name, null );
				return;
			}

			m_Timer.SetText( GameController.sInstance.ConvertTimer( time ) );

			float fixedTime = ((float)m_OrderLineMenuFunassyi.m_RevisitMaxTime - (float)m_OrderLineMenuFunassyi.GetDiffTime())/ m_OrderLineMenuFunassyi.m_RevisitMaxTime;
			m_Meter.scale = new Vector2( fixedTime, 1 );
		}

		// extendfield.
		else if( ExtendField != null ) {
			time = ExtendField.GetDiffTime();
			if( time < 0 ) {
				UIController.CloseDialog( this.name, null );
				return;
			}

			m_Timer.SetText( GameController.sInstance.ConvertTimer( time ) );

			// Same remaining-to-progress conversion, against the extension's total time.
			float fixedTime = ((float)ExtendField.GetExtendTime() - (float)time)/ ExtendField.GetExtendTime();
			m_Meter.scale = new Vector2( fixedTime, 1 );
		}
		// extend building.
		else if( ExtendBuilding != null ) {
			time = ExtendBuilding.GetDiffTime();
			if( time < 0 ) {
				UIController.CloseDialog( this.name, null );
				return;
			}
			m_Timer.SetText( GameController.sInstance.ConvertTimer( time ) );

			float fixedTime = ((float)ExtendBuilding.GetExtendTime() - (float)time)/ ExtendBuilding.GetExtendTime();
			m_Meter.scale = new Vector2( fixedTime, 1 );
		}

		// fishingrod?
		else if( this.FishingRodDialog != null ) {
			time = (int)this.FishingRodDialog.GetDiffTime();
			if( time < 0 ) {
				UIController.CloseDialog( this.name, null );
				return;
			}

			m_Timer.SetText( GameController.sInstance.ConvertTimer( time ) );

			float fullTime = this.FishingRodDialog.GetRepairFullTime();
			// Progress of the rod repair is (full - remaining) / full.
			float fixedTime = (fullTime - time)/ fullTime;
			m_Meter.scale = new Vector2( fixedTime, 1 );
		}

		// The price is only lowered. If m_RubyCount is 10 and the cost of the remaining time is 7,
		// it becomes 7, the text and labels are redrawn, and the ruby icon is re-anchored to the
		// new text bounds.
		int cost = GameController.getShortageRubyCount( time );
		if( m_RubyCount > cost ) {
			m_RubyCount = cost;
			m_DescriptionFont.SetText( string.Format( GameString.GetString( m_DescriptionKeyString ), m_RubyCount.ToString() ) );

			m_NormalCountFont.SetText( m_RubyCount.ToString() );
			m_SkipTimeCountSingleFont.SetText(m_RubyCount.ToString());
			Bounds b = m_DescriptionFont.renderer.bounds;
			m_TextRubyIcon.position = b.min;
		}
		
		// Refreshed on every call; GetSkiptimeAllRubyCount also refreshes the button item sprites.
		m_SkipTimeCountAllFont.SetText( GetSkiptimeAllRubyCount().ToString() );
	}
	
	// ruby.
	public void UseRubyResult( bool isSkipAll = false ) {
		if( isSkipAll ) {
			switch( m_UseRubyType ) {
			case UseRubyType.skiptime_crops:
				if( this.Field != null ) {
					Field.SkipTimeAll();
				}
				break;
			case UseRubyType.skiptime_flowers:
				if( this.m_FlowerBed != null ) {
					m_FlowerBed.SkipTimeAll();
				}
				break;
			case UseRubyType.skiptime_fruit:
				if( this.Tree != null ) {
					Tree.SkipTimeAll();
				}
				break;
			case UseRubyType.skiptime_animal:
				if( this.Animal != null ) {
					Animal.SkipTimeAll();
				}
				break;
			case UseRubyType.skiptime_goods:
			case UseRubyType.skiptime_fishingbait:
				if( this.FacilityUI != null ) {
					FacilityUI.SkipTimeAll();
				}
				break;
			case UseRubyType.skiptime_visitor:
				if( this.m_OrderLineMenuCat != null ) {
					m_OrderLineMenuCat.SkipTimeAll();
				}
				break;
			case UseRubyType.skiptime_visitor_event:
				if( this.m_OrderLineMenuFunassyi != null ) {
					m_OrderLineMenuFunassyi.SkipTimeAll();
				}
				break;
			}
			
			
		}
		// single.
		else {
			switch( m_UseRubyType ) {
				case UseRubyType.skiptime_crops:
					if( Field != null ) {
						Field.SkipTime();
					}
					break;
				case UseRubyType.skiptime_flowers:
					if( m_FlowerBed != null ) {
						m_FlowerBed.SkipTime();
					}
					break;
				case UseRubyType.skiptime_explorer:
					if( m_Explorer != null ) {
						m_Explorer.SkipTime();
					}
					break;
				case UseRubyType.skiptime_animal:
					if( Animal != null ) {
						Animal.SkipTime();
					}
					break;
				case UseRubyType.skiptime_fruit:
					if( Tree != null ) {
						Tree.SkipTime();
					}
					break;
				case UseRubyType.skiptime_goods:
				case UseRubyType.skiptime_fishingbait:
					if( FacilityUI != null ) {
						FacilityUI.SkipTime();
					}
					break;
				case UseRubyType.skiptime_building:
					if( Facility != null ) {
						Facility.SkipTime();
					}
					
					if( this.ExtendBuilding != null ) {
						this.ExtendBuilding.SkipTime();
					}
					break;
				case UseRubyType.skiptime_fishingrod:
					if( this.FishingRodDialog != null ) {
						// The rod stored during setup is passed, not the rod selected now.
						this.FishingRodDialog.SkipTime( this.m_TargetItemList[ 0 ] );
					}
					break;
				case UseRubyType.extend_facilitybox:
					if( FacilityUI != null ) {
						FacilityUI.AddSpace();
					}
					break;
				case UseRubyType.skiptime_visitor:
					if( m_OrderLineMenuCat != null ) {
						m_OrderLineMenuCat.SkipTime();
					}
					break;
				case UseRubyType.skiptime_visitor_event:
					if( m_OrderLineMenuFunassyi != null ) {
						m_OrderLineMenuFunassyi.SkipTime();
					}
					break;
				case UseRubyType.skiptime_extendfield:
					if( ExtendField != null ) {
						ExtendField.SkipTime();
					}
					break;
				case UseRubyType.shortage_orderitem:
					if( this.OrderUserItem != null ) {
						this.OrderUserItem.AddShortageItem();
					}
					break;
				case UseRubyType.shortage_tools:
				case UseRubyType.shortage_explorertools:
					// Adds m_ToolCount (1) of the tool in slot 0.
					PlayerController.AddItemCount( this.m_TargetItemList[ 0 ], this.m_ToolCount );
					break;
				case UseRubyType.buy_money:
					// The same amount goes to dummy money and real money; the action log is sent
					// only for a nonzero amount.
					PlayerController.AddDummyMoney( m_AddCoinCount, true );
					PlayerController.AddMoney( m_AddCoinCount );
					if( m_AddCoinCount != 0 ) {
						WebRequest.sInstance.sendGetMoneyActionLog( m_AddCoinCount, "CoinShop", "none" );
					}
					break;
				// Rebuilds the required counts in the same order as m_TargetItemList and tops up
				// only the deficit. For example, needing 5 with 2 owned adds 3, while owning 6
				// adds nothing; NONE padding slots are skipped. Production then starts.
				case UseRubyType.shortage_material:
					if( FacilityUI != null ) {
						ItemListParam param = GameController.sInstance.m_ItemList;
						
						List<int> items = new List<int>();
						if( param.Param[ (int)this.FacilityUI.m_TargetItem ].AnyThingShopType == ShopType.NONE ) {
							items.Add( param.Param[ (int)this.FacilityUI.m_TargetItem ].MaterialCount_0 );
							items.Add( param.Param[ (int)this.FacilityUI.m_TargetItem ].MaterialCount_1 );
							items.Add( param.Param[ (int)this.FacilityUI.m_TargetItem ].MaterialCount_2 );
							items.Add( param.Param[ (int)this.FacilityUI.m_TargetItem ].MaterialCount_3 );
						} else if( param.Param[ (int)this.FacilityUI.m_TargetItem ].AnyThingShopType == ShopType.FLOWER ) {
							Dictionary<ItemList, int> GoodsList = FlowerBedSettingsUtil.I.LoadLotFloristGoods( this.FacilityUI.m_TargetItem );
							foreach( KeyValuePair<ItemList, int> pair in GoodsList ) {
								items.Add( pair.Value );
							}
						}
						
						for( int i = 0; i < m_TargetItemList.Count; ++i ) {
							if( m_TargetItemList[ i ] != ItemList.NONE ) {
								int addCnt = items[ i ] - PlayerController.GetItemCount( m_TargetItemList[ i ] );
								if( addCnt > 0	) {
									PlayerController.AddItemCount( m_TargetItemList[i] , addCnt );
								}
							}
						}

						FacilityUI.StartMakeItem();
					}
					break;
			}
		}

		if( DialogManager.I.ForefrontPanel != null && DialogManager.I.ForefrontPanel.name == "DialogSHOP" ) {
			UIController.CloseDialog( DialogManager.I.ForefrontPanel.name, null );
		} else {
			UIController.CloseDialog( this.name, null );
		}
	}

	/// <summary>
	/// Forwards the skip action log to the stored manager; some receivers also take the type, and
	/// the rod receiver takes the stored rod. Types without a case here log nothing.
	/// </summary>
	public void SendSkipTImeActionLog(bool isSkipAll,string useRuby){
		switch( m_UseRubyType ) {
			case UseRubyType.skiptime_crops:
				if( Field != null ) {
					Field.SendSkipTimeActionLog(isSkipAll, useRuby);
				}
				break;
			case UseRubyType.skiptime_flowers:
				if( m_FlowerBed != null ) {
					m_FlowerBed.SendSkipTimeActionLog( isSkipAll, useRuby );
				}
				break;
			case UseRubyType.skiptime_explorer:
				if(m_Explorer != null)
				{
					m_Explorer.SendSkipTimeActionLog( isSkipAll, useRuby, m_UseRubyType );
				}
				break;
			case UseRubyType.skiptime_fruit:
				if( Tree != null ) {
					Tree.SendSkipTimeActionLog( isSkipAll, useRuby );
				}
				break;
			case UseRubyType.skiptime_animal:
				if( Animal != null ) {
					Animal.SendSkipTimeActionLog( isSkipAll, useRuby );
				}
				break;
			case UseRubyType.skiptime_goods:
			case UseRubyType.skiptime_fishingbait:
				if( FacilityUI != null ) {
					FacilityUI.SendSkipTimeActionLog( isSkipAll, useRuby, m_UseRubyType );
				}
				break;
			case UseRubyType.skiptime_visitor:
				if( m_OrderLineMenuCat != null ) {
					m_OrderLineMenuCat.SendSkipTimeActionLog( isSkipAll, useRuby );
				}
				break;
			case UseRubyType.skiptime_visitor_event:
				if( m_OrderLineMenuFunassyi != null ) {
					m_OrderLineMenuFunassyi.SendSkipTimeActionLog( isSkipAll, useRuby );
				}
				break;
			case UseRubyType.skiptime_building:
				if( Facility != null ) {
					Facility.SendSkipTimeActionLog( isSkipAll, useRuby, m_UseRubyType );
				}
				break;
			case UseRubyType.skiptime_extendfield:
				if( ExtendField != null ) {
					ExtendField.SendSkipTimeActionLog( isSkipAll, useRuby );
				}
				break;
			case UseRubyType.skiptime_fishingrod:
				if( this.FishingRodDialog != null ) {
					this.FishingRodDialog.SendSkipTimeActionLog( isSkipAll, useRuby, m_TargetItemList[ 0 ] );
				}
				break;
		}
	}

	/// <summary>
	/// Logs space purchases only; extend_facilitybox is the one type handled.
	/// </summary>
	public void SendAddFacilityCountActionLog(string useRuby)
	{
		switch( m_UseRubyType ) {
			case UseRubyType.extend_facilitybox:
				if( FacilityUI != null ) {
					FacilityUI.SendAddSpaceActionLog(useRuby);
				}
				break;
		}
	}

	/// <summary>
	/// True for the seven types whose timers can all be skipped at once; those types get the
	/// two-button layout and an all-total.
	/// </summary>
	public bool IsSkiptimeAllType( UseRubyType type ) {
		bool ret = false;
		switch( type ) {
			case UseRubyType.skiptime_crops:
			case UseRubyType.skiptime_fruit:
			case UseRubyType.skiptime_animal:
			case UseRubyType.skiptime_goods:
			case UseRubyType.skiptime_visitor:
			case UseRubyType.skiptime_fishingbait:
			case UseRubyType.skiptime_flowers:
				ret = true;
				break;
		}

		return ret;
	}
	
	// ボタンダイアログと構造が違うので、配置.
	public int GetSkiptimeAllRubyCount() {
		int rubyCount = 0;
		// 装飾用.
		List<ItemList> items = new List<ItemList>();
		switch( m_UseRubyType ) {
		case UseRubyType.skiptime_crops:
			if( Field != null ) {
				foreach( Transform t in GameController.sInstance.m_FieldBox.transform ) {
					FieldManager f = t.GetComponent<FieldManager>();
					if( f != null ) {
						// Fields match the selected one when their crops have the same enum name.
						if( Field.m_GrowItem.ToString() == f.m_GrowItem.ToString() ) {
							int cnt = f.GetRemainingTime();
							if( cnt > 0 ) {
								rubyCount += GameController.getShortageRubyCount( cnt );
								items.Add( f.m_GrowItem );
							}
						}
					}
				}
				SetButtonItemSprite( items );
			}
			break;
		case UseRubyType.skiptime_flowers:
			if( m_FlowerBed != null ) {
				foreach( Transform t in GameController.sInstance.m_FlowerBedBox.transform ) {
					FlowerBedManager f = t.GetComponent<FlowerBedManager>();
					if( f != null ) {
						if( m_FlowerBed.m_GrowItem.ToString() == f.m_GrowItem.ToString() ) {
							int cnt = f.GetRemainingTime();
							if( cnt > 0 ) {
								rubyCount += GameController.getShortageRubyCount( cnt );
								items.Add( f.m_GrowItem );
							}
						}
					}
				}
				SetButtonItemSprite( items );
			}
			break;
		case UseRubyType.skiptime_fruit:
			if( Tree != null ) {
				foreach( Transform t in GameController.sInstance.m_ValuableTreeBox.transform ) {
					TreeManager f = t.GetComponent<TreeManager>();
					if( f != null ) {
						if( f.m_GrowItem.ToString() == Tree.m_GrowItem.ToString() ) {
							int cnt = f.GetRemainingTime();
							if( cnt > 0 ) {
								rubyCount += GameController.getShortageRubyCount( cnt );
								items.Add( (ItemList)f.m_GrowItem );
							}
						}
					}
				}
				SetButtonItemSprite( items );
			}
			break;
		case UseRubyType.skiptime_animal:
			if( Animal != null ) {
				Transform animalList = null;
				// The animal container is chosen by animal type; in each pen, the child named
				// GameObject holds the animal managers.
				switch( Animal.m_AnimalType ) {
					case AnimalManager.AnimalType.CHICKEN:
						animalList = GameController.sInstance.m_ChickenCoopBox.transform;
						break;
					case AnimalManager.AnimalType.BEE:
						animalList = GameController.sInstance.m_ApiaryBox.transform;
						break;
					case AnimalManager.AnimalType.COW:
						animalList = GameController.sInstance.m_CowPastureBox.transform;
						break;
					case AnimalManager.AnimalType.PIG:
						animalList = GameController.sInstance.m_PigPenBox.transform;
						break;
				}

				foreach( Transform g in animalList ) {
					var go = g.FindChild( "GameObject" );
					if( go != null ) {
						foreach( Transform t in go ) {
							AnimalManager f = t.GetComponent<AnimalManager>();
							if( f != null ) {
								if( f.m_AnimalType == Animal.m_AnimalType ) {
									int cnt = f.GetRemainingTime();
									if( cnt > 0 ) {
										rubyCount += GameController.getShortageRubyCount( cnt );
										items.Add( (ItemList)f.m_GrowItem );
									}
								}
							}
						}
					}
				}

				SetButtonItemSprite( items );
			}
			break;
		case UseRubyType.skiptime_goods:
		case UseRubyType.skiptime_fishingbait:
			if( FacilityUI != null && FacilityUI.m_FacilityManager != null ) {
				bool flag = true;
				// The first queued entry uses the live m_WaitTime - m_DeltaTime; later entries use
				// their stored wait and count only when above 0. With waits [120, 60, 0] and delta
				// 30, the total is cost(90) + cost(60).
				foreach( float time in FacilityUI.m_FacilityManager.m_WaitTimeList ) {
					if( flag ) {
						rubyCount += GameController.getShortageRubyCount( (long)FacilityUI.m_FacilityManager.m_WaitTime - (long)FacilityUI.m_FacilityManager.m_DeltaTime );
						flag = false;
					}
					else {
						if( (int)time > 0 ) {
							rubyCount += GameController.getShortageRubyCount( (long)time );
						}
					}
				}
				
				SetButtonItemSprite( FacilityUI.m_FacilityManager.GetWaitItemList() );
			}
			break;
		case UseRubyType.skiptime_visitor:
			if( m_OrderLineMenuCat != null ) {
				List<OrderLineMenuCat> normalOrders = UIController.GetDialog<OrderLineDialog>( "DialogOrderLine" ).m_NormalOrder;
				normalOrders.ForEach( delegate( OrderLineMenuCat menu ) {
					if( menu.m_TimeCountFlag ) {
						// Every normal visitor with a running countdown adds the cost of its time
						// to revisit, with GetDiffTime negated; each adds a cat icon.
						rubyCount += GameController.getShortageRubyCount( -1 * GameController.GetDiffTime( menu.m_RevisitTime ) );
						items.Add( ItemList.NYANKO );
					}
				} );

				SetButtonItemSprite( items );
			}
			break;
		case UseRubyType.skiptime_visitor_event:
			if( m_OrderLineMenuFunassyi != null ) {
				// The single event visitor is wrapped in a list; its NONE placeholder clears the
				// icon colour.
				List<OrderLineMenuFunassyi> orders = new List<OrderLineMenuFunassyi>(){ UIController.GetDialog<OrderLineDialog>( "DialogOrderLine" ).m_FunaOrder };
				orders.ForEach( delegate( OrderLineMenuFunassyi menu ) {
					if( menu.m_TimeCountFlag ) {
						rubyCount += GameController.getShortageRubyCount( -1 * GameController.GetDiffTime( menu.m_RevisitTime ) );
						items.Add( ItemList.NONE );
					}
				} );
	
				SetButtonItemSprite( items );
			}
			break;
		case UseRubyType.skiptime_explorer:
			break;
		default:
			return 0;
		}
		
		return rubyCount;
	}
	
	// 節約;.
	private void SetButtonItemSprite( List<ItemList> itemlist ) {
		if( itemlist.Count <= 0 )
			return;
		
		var sprite = m_SkipTimeButtonList.transform.FindChild( "ButtonOK/ItemSprite" ).GetComponent<ItemIconSprite>();
		var exSprite = sprite.GetComponent<exSprite>();
		if( itemlist[ 0 ] == ItemList.NONE ) {
			exSprite.color = Color.clear;
		}
		else if( itemlist[ 0 ] == ItemList.NYANKO ) {
			if( exSprite.color == Color.white ) {
				exSprite.color = CatLooks.GetRandomCatColor();
			}
			sprite.SetSprite( itemlist[ 0 ] );
		}
		else {
			exSprite.color = Color.white;
			sprite.SetSprite( itemlist[ 0 ] );
		}
		
		
		// Each slot is hidden first, so slots beyond the list length stay hidden.
		List<ItemIconSprite> ItemSprites = new List<ItemIconSprite>();
		foreach( Transform t in m_SkipTimeButtonList.transform.FindChild( "ButtonOKAll/Items" ) ) {
			ItemIconSprite child = t.GetComponent<ItemIconSprite>();
			if( child != null ) {
				ItemSprites.Add( child );
				child.gameObject.SetActive( false );
			}
		}
		
		// Slots fill in order of their GameObject names, not hierarchy order.
		ItemSprites.Sort(delegate(ItemIconSprite a,ItemIconSprite b) {
			return string.Compare( a.name, b.name );
		});
		
		for( int i = 0; i < itemlist.Count; ++i ) {
            if (i >= ItemSprites.Count)
            {
                break;	// 表示するアイテム数をここで制限する.
            }

			var child = ItemSprites[ i ].GetComponent<exSprite>();
			if( itemlist[ i ] == ItemList.NYANKO ) {
				if( child.color == Color.white ) {
					child.color = CatLooks.GetRandomCatColor();
				}
			}
			else {
				child.color = Color.white;
			}
			ItemSprites[ i ].SetSprite( itemlist[ i ] );
			ItemSprites[ i ].gameObject.SetActive( true );
		}

		
		var sprite2 = m_SkipTimeSingleButtonList.transform.FindChild( "ButtonOK/ItemSprite" ).GetComponent<ItemIconSprite>();
		var exSprite2 = sprite2.GetComponent<exSprite>();
		if( itemlist[ 0 ] == ItemList.NONE ) {
			exSprite2.color = Color.clear;
		}
		else if( itemlist[ 0 ] == ItemList.NYANKO ) {
			if( exSprite2.color == Color.white ) {
				exSprite2.color = CatLooks.GetRandomCatColor();
			}
			sprite2.SetSprite( itemlist[ 0 ] );
		}
		else {
			exSprite2.color = Color.white;
			sprite2.SetSprite( itemlist[ 0 ] );
		}
	}
	
	/// <summary>
	/// Clears all thirteen manager references. SetTimer's else-if chain and UseRubyResult depend on
	/// only the current target being non-null.
	/// </summary>
	private void ResetAllManager() {
		Field = null;
		m_FlowerBed = null;
		m_Explorer = null;
		Animal = null;
		Tree = null;
		Facility = null;
		FacilityUI = null;
		m_OrderLineMenuCat = null;
		m_OrderLineMenuFunassyi = null;
		OrderUserItem = null;
		ExtendField = null;
		ExtendBuilding = null;
		FishingRodDialog = null;
	}

	public override bool IsMoneyEnable() {
		return true;
	}
}
