/*
 * Drives a production facility's popup. It builds the grid of craftable items, shows the chosen
 * item's materials and time, manages the reservation slots and starts production through the
 * facility manager. OpenUI must run first, because it stores m_FacilityManager, which Update,
 * SetReserveSpace, SetTargetItem and StartMakeItem all read. A menu tap goes to SetTargetItem,
 * which fills one of four Informations panels and opens the material shutter; the cook button goes
 * to StartMakeItem. Update refreshes the countdown each frame, and CloseUI tears everything down
 * and collapses the panels so the next open can animate them again.
 */
using UnityEngine;
using System.Collections.Generic;
using DynamicAtlas;

public class ProcessingFacilityUI2 : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake, so the most recently awakened instance is the one other code reaches;
	/// ButtonReleased also hands its gameObject to the ruby dialog.
	/// </summary>
	public static ProcessingFacilityUI2 sInstance;
	public FacilityReserveAnimation m_ReserveAnimation;

	/// <summary>
	/// The three background sprites get fixed scales in OpenUI and are squeezed horizontally by
	/// TurnUI when its animated branch runs.
	/// </summary>
	public exSpriteBorder m_BgWaku;
	public exSpriteBorder m_BgBase;
	public exSprite m_BgTile;
	public exSprite m_ArrowSprite;
	/// <summary>
	/// Hidden on every OpenUI and shown again only for a bait factory, where SetTargetItem fills it
	/// with the target item's "_TIPS" string.
	/// </summary>
	public TextMesh m_AccountText;

	public GameObject m_FrontPage;
	/// <summary>
	/// Button i stands for m_FacilityManager.m_ItemMenuList[i]; ButtonPressed finds the index by
	/// matching GameObject names, so button names must be unique.
	/// </summary>
	public GameObject[] m_MenuItemButton;
	/// <summary>
	/// The highlighted menu button, or null when none is selected. Tapping the same button twice
	/// clears it, and CloseUI also resets it.
	/// </summary>
	private GameObject m_SelectButton;
	/// <summary>
	/// Four panel variants. Index 1 serves facility id 23 and flower goods, 2 serves id 25 and
	/// jewellery, 3 serves id 24 and explorer tools, and 0 serves everything else.
	/// </summary>
	public List<Informations> m_Infos;
	public GameObject m_UseItemUISprite;

	/// <summary>
	/// Parallel to m_ReserveItemList: frame i shows wait-list item i. Frames beyond the facility's
	/// unlocked count are hidden, except the one holding the add-space button.
	/// </summary>
	public GameObject[] m_ReserveFrameList;
	public exSprite[] m_ReserveItemList;
	public exSpriteBorder m_ReserveGrowMeter;
	public TextMeshHelper m_ReserveGrowTimerFont;
	public GameObject m_ReserveShortTimeBtn;
	public TextMeshHelper m_ReserveShortTimeRubyFont;
	public GameObject m_ReserveEffect;
	public GameObject m_ReserveAddSpace;
	public TextMeshHelper m_ReserveAddSpaceRubyFont;
	public GameObject m_ReserveTopLine;
	public GameObject m_ReserveBottomLine;

	public ProcessingFacilityManager m_FacilityManager;
	/// <summary>
	/// As an unassigned enum field it starts at 0, which is STARTOPEN, not NONE.
	/// </summary>
	private UIState m_UIState;
	private FacilityUIBoardState m_UIBoardState;
	private float m_TurnDeltaTime;
	private bool m_TurnAnimFlag;
	/// <summary>
	/// Counter advanced by 0.1 per CloseUIDelay call, regardless of frame time; only CloseUI resets
	/// it.
	/// </summary>
	private float m_CloseDelayDeltaTime;
	/// <summary>
	/// Reallocated on every SetTargetItem; an empty material slot keeps 0.
	/// </summary>
	private int[] m_NeedItemCount = new int[4];	// 必要素材量
	/// <summary>
	/// Every object in this list is destroyed when CloseUI runs.
	/// </summary>
	private List<GameObject> m_UseItemObjList = new List<GameObject>();
	/// <summary>
	/// With the 0.1 step in CloseUIDelay, this threshold is reached after about fifty calls.
	/// </summary>
	private float m_CloseDelayEndTime = 5.0f;
	/// <summary>
	/// Ruby prices cached for the ruby dialogs: the add-space price is set by SetReserveSpace, and
	/// the skip-time price is rewritten every frame by SetTimer.
	/// </summary>
	private int m_ReserveAddSpaceRubyCount;
	private int m_ReserveShortTimeRubyCount;
	public ItemList m_TargetItem;
	/// <summary>
	/// Sprites whose renderers OpenUI turned off while their dynamic images load; Update turns each
	/// back on once loading completes.
	/// </summary>
	private List<exSprite> updateSprites = new List<exSprite>();

	/// <summary>
	/// Tile colours by layout slot index. The last three repeat the first three, so eight slots are
	/// covered.
	/// </summary>
	Color[] bgColors = new Color[]{
		new Color(1.0f,0.57f,0.55f,1.0f),
		new Color(1.0f, 0.78f, 0.24f, 1.0f),
		new Color(0.38f, 0.8f, 1.0f, 1.0f),
		new Color(0.86f, 1.0f, 0.38f, 1.0f),
		new Color(0.93f, 0.72f, 1.0f, 1.0f),
		new Color(1.0f,0.57f,0.55f,1.0f),
		new Color(1.0f, 0.78f, 0.24f, 1.0f),
		new Color(0.38f, 0.8f, 1.0f, 1.0f),
	};

	/// <summary>
	/// While this is true, TurnUI jumps straight to TURNEND and skips the scaling animation.
	/// </summary>
	private bool debug_flag = true;

	/// <summary>
	/// Matches the four Material_n / MaterialCount_n columns read from the item table.
	/// </summary>
	private static readonly int MAX_MATERIAL_NUMBER = 4;

	/// <summary>
	/// Selects the item for the pressed menu button, then stops the cook button animation when the
	/// cook button itself is pressed. ButtonMoved and ButtonReleased restart that animation.
	/// </summary>
	public void ButtonPressed( ButtonManager iButton ) {
		for( int i = 0; i < this.m_MenuItemButton.Length; ++i ){
			// Stops at the first name match, so only one item is selected per press.
			if(iButton.name == m_MenuItemButton[i].name){
				SetTargetItem(m_FacilityManager.m_ItemMenuList[i], i, m_FacilityManager.m_ProcessingFacilityId);
				TutorialController.OnTapPopupItem(iButton.name);
				break;
			}
		}
		switch(iButton.name){
		case "CookButton":
			CookButtonAnimationManager.sInstance.StopAnimate();
			break;
		}
	}

	public void ButtonMoved( ButtonManager iButton ) {
		switch(iButton.name){
		case "CookButton":
			CookButtonAnimationManager.sInstance.StartAnimate();
			break;
		}
	}

	/// <summary>
	/// Release handler: it closes the popup, opens ruby purchase dialogs, backs out of the material
	/// view, or tries to start cooking, depending on the button name.
	/// </summary>
	public void ButtonReleased( ButtonManager iButton ) {
		switch(iButton.name){
		case "CloseButton":
			OnEscape();
			break;

		case "AddSpace":
			// The dialog receives the price cached by SetReserveSpace and the tag "extend", which
			// tells it apart from the "skiptime" request below.
			UIController.OpenUseRubyDialog(this.m_ReserveAddSpaceRubyCount, sInstance.gameObject, "extend", 0);
			break;

		case "ShortTimeBtn":
			UIController.OpenUseRubyDialog(this.m_ReserveShortTimeRubyCount, sInstance.gameObject, "skiptime", 0);
			break;

		case "ReturnButton":
			// Sort frames and the inner shutter are cleared only while the state is OPEN; the
			// tutorial is notified in every state.
			if( this.m_UIState == UIState.OPEN){
				foreach( Transform child in ShutterParentManager.sInstance.m_SortFrames ){
					child.gameObject.SetActive(false);
				}
				ShutterNormalManager.sInstance.SetInnerShutter(null,null);
			}
			TutorialController.OnTapButton(Tutorial.ButtonType.FACILITY_RETURN);
			break;

		case "CookButton":
			// 完成品がある場合は、ここで回収
			if( this.m_FacilityManager.GetCompletionItemCount() == this.m_FacilityManager.m_CompletionItem.Length ){
				CloseUI();
				return;
			}

			// StartMakeItem may open a caution dialog instead of starting production; the
			// animation restarts either way.
			this.StartMakeItem();
			CookButtonAnimationManager.sInstance.StartAnimate ();

			break;
		}
	}

	void Awake(){
		sInstance = this;
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// The countdown is drawn only while the facility has waiting items, so SetTimer never runs
		// for an idle facility.
		if( m_FacilityManager.m_WaitTimeList.Count >0 )SetTimer();
		SpriteUtility.RendererEnabledIfLoadCompleted(updateSprites);

		// Escape goes through OnEscape, which ignores the key while a dialog panel is in front.
		if( Input.GetKeyDown(KeyCode.Escape) ){
			OnEscape();
		}
	}

	/// <summary>
	/// Rebuilds the popup for the given facility: it unlocks and lays out the menu buttons, fills
	/// the reservation frames and starts the open animation. The object is activated only at the
	/// end of this method.
	/// </summary>
	public void OpenUI(ProcessingFacilityManager facility){
		// Cleared first so sprites from the previous facility are no longer polled by Update.
		updateSprites.Clear();
		m_FacilityManager = facility;
		if(this.m_AccountText != null){
			this.m_AccountText.gameObject.SetActive(false);
		}

		// A bait factory shows the account text and switches the fishing UI on; CloseUI switches
		// it off again.
		if(m_FacilityManager.IsBaitFactory()){
			if(this.m_AccountText != null){
				this.m_AccountText.gameObject.SetActive(true);
			}
			UIController.SetFishingUI(true, true);
		}

		// 必須アイテムのロード
		ItemListParam itemParam = GameController.sInstance.m_ItemList;
		// 背景のスケールを調整
		this.m_BgWaku.scale = Vector2.one;
		this.m_BgBase.scale = new Vector2(2.0f, 2.0f);
		this.m_BgTile.scale = new Vector2(12, 8);

		// ロック中のメニューは最初の1つだけロック枠を表示する
		bool flag = false;
		// Counts the shown buttons: unlocked items plus at most one locked item. It drives the
		// layout choice and the layout loop.
		int number = 0;
		for( int i = 0; i < m_MenuItemButton.Length; ++i){
			if(i < m_FacilityManager.m_ItemMenuList.Count ){
				ItemList item = m_FacilityManager.m_ItemMenuList[i];
				GetFacilityInfoInFacilityId fac = new GetFacilityInfoInFacilityId(m_FacilityManager.m_ProcessingFacilityId);
				// A bait factory unlocks items through FishingController.IsUnlockBait; every other
				// facility compares the player level with the item's UnLockLevel.
				if( (fac.GetItemList() != ItemList.FISHBAITFACTORY && PlayerController.GetLevel() >= itemParam.Param[(int)item].UnLockLevel)
					|| (fac.GetItemList() == ItemList.FISHBAITFACTORY && FishingController.IsUnlockBait(item)) ){
					m_MenuItemButton[i].SetActive(true);
					m_MenuItemButton[i].GetComponent<BoxCollider>().enabled = true;
					m_MenuItemButton[i].GetComponent<exSpriteBorder>().color = Color.white;
					foreach(Transform child in m_MenuItemButton[i].transform){
						switch( child.name ){
						case "Item":
							exSprite sprite = child.GetComponent<exSprite>();
							// Any pending load is cancelled before the new dynamic sprite is
							// assigned. The renderer stays off until Update sees the load
							// complete, which avoids showing a stale or empty image.
							sprite.CancelLoad();
							SpriteUtility.SetItemDynamicSprite(sprite, item, ResourceLoader.PRIORITY.High);
							sprite.LoadDynamicSprite(ResourceLoader.PRIORITY.Low2);
							sprite.renderer.enabled = false;
							updateSprites.Add(sprite);
							sprite.color = Color.white;
							break;
						case "Key":
							child.gameObject.SetActive(false);
							break;
						case "ItemCount":
							int itemcount = itemParam.Param[(int)item].FacilityItemCount;
							// The stock count badge appears only when one production yields more
							// than one unit. For example, a FacilityItemCount of 3 formats
							// SHOP_HOLD_TEXT with "3".
							if( itemcount > 1 ){
								child.gameObject.SetActive(true);
								child.GetComponent<TextMeshHelper>().SetText(string.Format(GameString.GetString("SHOP_HOLD_TEXT", false, true),itemcount.ToString() ));
							}else{
								child.gameObject.SetActive(false);
							}
							break;
						}
					}

					m_MenuItemButton[i].transform.FindChild("Key").gameObject.SetActive(false);
					number++;
				}else if(flag == false){
					flag = true;
					m_MenuItemButton[i].SetActive(true);
					m_MenuItemButton[i].GetComponent<BoxCollider>().enabled = false;
					m_MenuItemButton[i].GetComponent<exSpriteBorder>().color = Color.gray;
					foreach(Transform child in m_MenuItemButton[i].transform){
						switch( child.name ){
						case "Item":
							exSprite sprite = child.GetComponent<exSprite>();
							sprite.CancelLoad();
							SpriteUtility.SetItemDynamicSprite(sprite, item, ResourceLoader.PRIORITY.High);
							sprite.LoadDynamicSprite(ResourceLoader.PRIORITY.Low2);
							sprite.renderer.enabled = false;
							updateSprites.Add(sprite);
							sprite.color = Color.gray;
							break;
						case "Key":
							child.gameObject.SetActive(true);
							// A normal facility shows a star with the player level required; a
							// bait factory shows a fish with the bait's UnlockLevel instead.
							if( fac.GetItemList() != ItemList.FISHBAITFACTORY ){
								child.FindChild("Star").gameObject.SetActive(true);
								TextMeshHelper text = child.FindChild("Star/Level").GetComponent<TextMeshHelper>();
								int lv = itemParam.Param[(int)item].UnLockLevel;
								text.SetText(lv.ToString());
								child.FindChild("Fish").gameObject.SetActive(false);
							}else{
								child.FindChild("Fish").gameObject.SetActive(true);
								child.FindChild("Fish/Level").GetComponent<TextMeshHelper>().SetText(FishingController.GetBaitParam(item.ToString()).UnlockLevel.ToString());
								child.FindChild("Star").gameObject.SetActive(false);
							}
							break;
						case "ItemCount":
							child.gameObject.SetActive(false);
							break;
						}
					}
					number++;

				}else{
					// ロックマークは１つのみ表示
					m_MenuItemButton[i].SetActive(false);
					m_MenuItemButton[i].GetComponent<BoxCollider>().enabled = false;
				}
			}else{
				// 解放されていないメニューは表示しない
				m_MenuItemButton[i].SetActive(false);
				m_MenuItemButton[i].GetComponent<BoxCollider>().enabled = false;
			}
		}

		// Default layout: 1.5 scale in two rows of four, at y 300 and y 140. Counts of 1 and 5 to
		// 8 keep this layout.
		Vector2 spriteScale = new Vector2(1.5f, 1.5f);
		Vector3 starPos = new Vector3(-25, 52, -2);
		Vector3 starChildPos = new Vector3(57, -95, -1);
		Vector3 childPos = new Vector3(40, -50, -3);
		Vector3 itemScale = Vector3.one;
		// Eight positions, so the layout loop expects no more than eight shown buttons.
		Vector3[] poss = new Vector3[] {
			new Vector3(-200, 300, 0), new Vector3(-70, 300, 0), new Vector3(60, 300, 0), new Vector3(190, 300, 0),
			new Vector3(-200, 140, 0), new Vector3(-70, 140, 0), new Vector3(60, 140, 0), new Vector3(190, 140, 0)};

		// With two or three buttons, the tiles grow to 2.0 and their badges move outward, centred
		// in one row at y 215. For example, three buttons sit at x -175, 0 and 175. Four buttons
		// keep the 1.5 scale and move up to the single row at y 215.
		switch (number) {
		case 2:
			starPos = new Vector3(-40, 80, -2);
			starChildPos = new Vector3(80, -140, -1);
			itemScale = new Vector3(1.5f, 1.5f, 1.0f);
			childPos = new Vector3(55, -60, -3);
			spriteScale = new Vector2(2.0f, 2.0f);
			poss [0] = new Vector3(-125, 215, 0);
			poss [1] = new Vector3(125, 215, 0);
			break;
		case 3:
			starPos = new Vector3(-40, 80, -2);
			starChildPos = new Vector3(80, -140, -1);
			itemScale = new Vector3(1.5f, 1.5f, 1.0f);
			childPos = new Vector3(55, -60, -3);
			spriteScale = new Vector2(2.0f, 2.0f);
			poss [0] = new Vector3(-175, 215, 0);
			poss [1] = new Vector3(0, 215, 0);
			poss [2] = new Vector3(175, 215, 0);
			break;
		case 4:
			spriteScale = new Vector2(1.5f, 1.5f);
			poss [0] = new Vector3(-200, 215, 0);
			poss [1] = new Vector3(-70, 215, 0);
			poss [2] = new Vector3(60, 215, 0);
			poss [3] = new Vector3(190, 215, 0);
			break;
		}
			
		// アイテムメニューの座標を設定
		for( int i = 0;  i < number; ++i){
			m_MenuItemButton[i].transform.localPosition = poss[i];
			m_MenuItemButton[i].transform.localScale = Vector3.one;
			m_MenuItemButton[i].transform.localEulerAngles = Vector3.zero;
			m_MenuItemButton[i].GetComponent<exSpriteBorder>().scale = spriteScale;
			// Called after the position and scale are reset, so the button records its final
			// resting position.
			m_MenuItemButton[i].GetComponent<FacilityButton>().SetDefaultPos();
			ItemList item = m_FacilityManager.m_ItemMenuList[i];
			ItemListParam.InnerClass param = GameController.sInstance.m_ItemList.Param[(int)item];
			foreach(Transform child in m_MenuItemButton[i].transform){
				switch( child.name ){
				case "Bg":
					exSpriteBorder bgSprite = child.GetComponent<exSpriteBorder>();
					bgSprite.scale = spriteScale;
					// When a locked entry was shown, the last laid-out slot gets a grey tile
					// instead of its palette colour.
					if(i == number-1 && flag){
						bgSprite.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
					}else{
						bgSprite.color = bgColors[i];
					}
					break;
				case "Item":
					child.GetComponent<exSprite>().scale = spriteScale;
					break;
				case "Key":
					child.localPosition = starPos;
					child.FindChild("Star").localPosition = starChildPos;
					child.FindChild("Fish").localPosition = starChildPos;
					break;
				case "ItemCount":
					child.localPosition = childPos;
					child.localScale = itemScale;
					break;
				}
			}

		}

		// 準備開始
		SetReserveSpace(m_FacilityManager.GetWaitItemList());
		m_ReserveAnimation.StartOpen();
		this.gameObject.SetActive(true);

		// チュートリアル
		bool isKitchenTutorialEnd = TutorialController.IsTutorialEnd("Florist");
		// The florist tutorial learns the menu was opened only when that tutorial is unfinished
		// and this is facility id 23.
		if (!isKitchenTutorialEnd && m_FacilityManager.m_ProcessingFacilityId == 23/*  FacilityData.FACILITY_ID_FLORIST */)
			Tutorial_Florist.HasOpenFloristMenu = true;

		// The ruby price labels and the time labels are put back to fixed local positions on every
		// open.
		m_ReserveShortTimeRubyFont.GetComponent<Transform>().localPosition = new Vector3(12.03516f,2.180169f,-1);
		m_ReserveAddSpaceRubyFont.GetComponent<Transform>().localPosition = new Vector3(37,1.471191f,-1);
		m_Infos[0].m_TargetTime.GetComponent<Transform>().localPosition=new Vector3(20,-0.9785156f,0);
		m_Infos[1].m_TargetTime.GetComponent<Transform>().localPosition=new Vector3(20,-0.9785156f,0);
	}

	/// <summary>
	/// Ruby price of the next reservation slot, based on the current slot count. For example, 3
	/// slots cost 5 and 7 slots cost 150. Any count outside 1 to 9 also returns 999.
	/// </summary>
	public static int NeedRubyCountAtAddSpace(int count){
		switch(count){
		case 1: return 2;
		case 2: return 3;
		case 3: return 5;
		case 4: return 20;
		case 5: return 50;
		case 6: return 100;
		case 7: return 150;
		case 8: return 200;				
		case 9: return 999;
		}
		return 999;
	}

	/// <summary>
	/// Refreshes the reservation area from the wait list. It sets the cook/reserve label, shows the
	/// unlocked frames, places the priced add-space button, and shows each waiting item's icon.
	/// </summary>
	public void SetReserveSpace (List<ItemList> items) {
		// With anything already waiting, the button reads as reserve rather than cook; all four
		// panels get the same label.
		m_Infos[0].m_CookButtonText.SetTextByKeyString(items.Count > 0 ? "FACILITY_BUTTON_RESERVE" : "FACILITY_BUTTON_COOK", true, string.Empty);
		m_Infos[1].m_CookButtonText.SetTextByKeyString(items.Count > 0 ? "FACILITY_BUTTON_RESERVE" : "FACILITY_BUTTON_COOK", true, string.Empty);
		m_Infos[2].m_CookButtonText.SetTextByKeyString(items.Count > 0 ? "FACILITY_BUTTON_RESERVE" : "FACILITY_BUTTON_COOK", true, string.Empty);
		m_Infos[3].m_CookButtonText.SetTextByKeyString(items.Count > 0 ? "FACILITY_BUTTON_RESERVE" : "FACILITY_BUTTON_COOK", true, string.Empty);

		// The labels above are set even without a facility manager; everything below needs one.
		if(this.m_FacilityManager == null) return;

		int count = this.m_FacilityManager.GetFacilityCount();

		// Below 5 slots a single row is used and add-space always shows. From 5 slots on, the
		// second row appears and add-space hides once every frame is unlocked.
		if(count < 5){
			this.m_ReserveBottomLine.SetActive(false);
			this.m_ReserveTopLine.transform.localPosition = new Vector3(55, 5, 0);
			this.m_ReserveAddSpace.SetActive(true);
		}else{
			this.m_ReserveBottomLine.SetActive(true);
			this.m_ReserveTopLine.transform.localPosition = new Vector3(55, 81, 0);
			this.m_ReserveAddSpace.SetActive(count != this.m_ReserveFrameList.Length);
		}

		// Example: with 3 slots, frames 0 to 2 are shown, frame 3 receives the add-space button
		// priced at NeedRubyCountAtAddSpace(3) = 5, and the remaining frames are hidden.
		for( int i = 0; i < this.m_ReserveFrameList.Length; ++i){
			if(i < count){
				m_ReserveFrameList[i].SetActive(true);
			}else if(i == count){
				this.m_ReserveAddSpace.transform.parent = m_ReserveFrameList[i].transform;
				this.m_ReserveAddSpace.transform.localPosition = new Vector3(0, 35, -3);
				this.m_ReserveAddSpaceRubyCount = NeedRubyCountAtAddSpace(count);
				this.m_ReserveAddSpaceRubyFont.SetText(this.m_ReserveAddSpaceRubyCount.ToString());
				// The price badge widens from 90 to 110 once the price reaches 100, which makes
				// room for three digits.
				this.m_ReserveAddSpaceRubyFont.transform.parent.GetComponent<exSpriteBorder>().width = (m_ReserveAddSpaceRubyCount<100) ? 90 : 110;
				this.m_ReserveAddSpace.GetComponent<BoxCollider>().enabled = true;
				m_ReserveFrameList[i].SetActive(true);
			}else{
				m_ReserveFrameList[i].SetActive(false);
			}
		}

		// The timer meter and the skip button are shown only while something is waiting.
		if(items.Count == 0){
			m_ReserveShortTimeBtn.SetActive(false);
			this.m_ReserveGrowMeter.transform.parent.gameObject.SetActive(false);
		}else{
			m_ReserveShortTimeBtn.SetActive(true);
			this.m_ReserveGrowMeter.transform.parent.gameObject.SetActive(true);
		}

		exAtlas atlas = m_ReserveItemList[0].atlas;
		// Slot 0 draws its icon higher, at y 70, than the later slots at y 35. NONE entries and
		// positions past the list end are hidden.
		for(int i = 0; i < m_ReserveFrameList.Length; ++i ){
			if( items.Count > i && items[i] != ItemList.NONE ){
				SpriteUtility.SetItemSprite(m_ReserveItemList[i], items[i], ItemMaterialType.Default);
				m_ReserveItemList[i].transform.localPosition = (i == 0) ? new Vector3(0,70,-2) : new Vector3(0,35,-2);
				m_ReserveItemList[i].gameObject.SetActive(true);
			}else{
				m_ReserveItemList[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Selects an item from the menu, or deselects it when its button is tapped again. It fills the
	/// target name, wait time and material slots in the Informations panels, then opens the
	/// material shutter with the required and held counts.
	/// </summary>
	public void SetTargetItem(ItemList item, int num, int facilityId){
		m_TargetItem = item;
		ItemListParam itemParam = GameController.sInstance.m_ItemList;
		m_NeedItemCount = new int[MAX_MATERIAL_NUMBER];

		// The previous selection always loses its highlight first, before the toggle check below.
		if( m_SelectButton != null ){
			m_SelectButton.GetComponent<FacilityButton>().ButtonUnSelect();
		}
		// A second tap on the selected button closes the open panel and shutter, clears the
		// selection and returns without rebuilding anything.
		if(m_SelectButton != null &&  m_SelectButton == m_MenuItemButton[num]){
			m_MenuItemButton[num].GetComponent<FacilityButton>().ButtonUnSelect();
			if(this.m_FacilityManager.m_ProcessingFacilityId == 23/*  FacilityData.FACILITY_ID_FLORIST */)
			{
				m_Infos[1].m_GoodsInfromation.animation.Play("CloseDialog");
			}	
			else if(this.m_FacilityManager.m_ProcessingFacilityId == 25/*  FacilityData.FACILITY_ID_JEWELRYSTUDIO */)
			{
				m_Infos[2].m_GoodsInfromation.animation.Play("CloseDialog");
			}
			else if(this.m_FacilityManager.m_ProcessingFacilityId == 24/* FacilityData.FACILITY_ID_DKZ */)
			{
				m_Infos[3].m_GoodsInfromation.animation.Play("CloseDialog");
			}
			else
			{
				m_Infos[0].m_GoodsInfromation.animation.Play("CloseDialog");
			}

			foreach(Transform child in ShutterParentManager.sInstance.m_SortFrames){
				child.gameObject.SetActive(false);
			}
			ShutterNormalManager.sInstance.SetInnerShutter(null, null);
			m_SelectButton = null;
			return;
		}else{
			m_MenuItemButton[num].GetComponent<FacilityButton>().ButtonSelect();
			m_SelectButton = m_MenuItemButton[num];
		}

		
		// 目的物名とかかる時間
		int itemCount_t = itemParam.Param[(int)m_TargetItem].FacilityItemCount;
		// An item that yields several units gets the formatted hold text appended after a space;
		// single-unit items get no suffix.
		m_Infos[0].m_TargetName.SetTextByKeyString(m_TargetItem.ToString(), true,
		                                           itemCount_t > 1 ? " " + string.Format(GameString.GetString("SHOP_HOLD_TEXT", false, true),itemCount_t.ToString()): string.Empty);
		m_Infos[1].m_TargetName.SetTextByKeyString(m_TargetItem.ToString(), true,
		                                           itemCount_t > 1 ? " " + string.Format(GameString.GetString("SHOP_HOLD_TEXT", false, true),itemCount_t.ToString()): string.Empty);
		m_Infos[2].m_TargetName.SetTextByKeyString(m_TargetItem.ToString(), true,
		                                           itemCount_t > 1 ? " " + string.Format(GameString.GetString("SHOP_HOLD_TEXT", false, true),itemCount_t.ToString()): string.Empty);
		m_Infos[3].m_TargetName.SetTextByKeyString(m_TargetItem.ToString(), true,
		                                           itemCount_t > 1 ? " " + string.Format(GameString.GetString("SHOP_HOLD_TEXT", false, true),itemCount_t.ToString()): string.Empty);
		
		// An item whose NewFacilityId equals this facility shows NewWaitTime; otherwise it shows
		// WaitTime.
		if(itemParam.Param[(int)m_TargetItem].NewFacilityId == facilityId)
		{
			m_Infos[0].m_TargetTime.SetText(UIUtility.ConvertTime((int)itemParam.Param[(int)m_TargetItem].NewWaitTime, true));
			m_Infos[1].m_TargetTime.SetText(UIUtility.ConvertTime((int)itemParam.Param[(int)m_TargetItem].NewWaitTime, true));
			m_Infos[2].m_TargetTime.SetText(UIUtility.ConvertTime((int)itemParam.Param[(int)m_TargetItem].NewWaitTime, true));
			m_Infos[3].m_TargetTime.SetText(UIUtility.ConvertTime((int)itemParam.Param[(int)m_TargetItem].NewWaitTime, true));
		}
		else
		{
			m_Infos[0].m_TargetTime.SetText(UIUtility.ConvertTime((int)itemParam.Param[(int)m_TargetItem].WaitTime, true));
			m_Infos[1].m_TargetTime.SetText(UIUtility.ConvertTime((int)itemParam.Param[(int)m_TargetItem].WaitTime, true));
			m_Infos[2].m_TargetTime.SetText(UIUtility.ConvertTime((int)itemParam.Param[(int)m_TargetItem].WaitTime, true));
			m_Infos[3].m_TargetTime.SetText(UIUtility.ConvertTime((int)itemParam.Param[(int)m_TargetItem].WaitTime, true));
		}

		// 素材の表示
		Dictionary<ItemList, int> materialList = new Dictionary<ItemList, int>();
		// Held counts of the menu items, passed to the shutter alongside the required materials.
		Dictionary<ItemList, int> itemList = new Dictionary<ItemList, int>();
		
		// Plain items choose a panel by ShopType. Flower goods use panel 1 with a random lot. Any
		// other AnyThingShopType leaves materialList empty and redraws no slots.
		if( itemParam.Param[(int)m_TargetItem].AnyThingShopType == ShopType.NONE ){
			switch( itemParam.Param[(int)m_TargetItem].ShopType ){
			case ShopType.JEWELLERY:
				//ジュエリーショップ
				for( int i = 0; i < MAX_MATERIAL_NUMBER; ++i ){
					// Slot i reads Material_i and MaterialCount_i. An empty slot is marked with
					// NONE, which hides that slot and records 0.
					ItemList need = (i == 0) ? itemParam.Param[(int)m_TargetItem].Material_0 : (i == 1) ? itemParam.Param[(int)m_TargetItem].Material_1 : (i == 2) ? itemParam.Param[(int)m_TargetItem].Material_2 : itemParam.Param[(int)m_TargetItem].Material_3;
					int count = (i == 0) ? itemParam.Param[(int)m_TargetItem].MaterialCount_0 : (i == 1) ? itemParam.Param[(int)m_TargetItem].MaterialCount_1 : (i == 2) ? itemParam.Param[(int)m_TargetItem].MaterialCount_2 : itemParam.Param[(int)m_TargetItem].MaterialCount_3;
				
					if( need != ItemList.NONE ){
						foreach( Transform child in m_Infos[2].m_Material[i].transform ){
							switch( child.name ){
							case "Number":
								child.GetComponent<TextMeshHelper>().SetText(count.ToString());
								break;
							}
						}			
						// Dictionary.Add throws if one material appears in two slots of the same
						// item.
						materialList.Add(need, count);
						m_NeedItemCount[i] = count;
						m_Infos[2].m_Material[i].SetSprite(need);
						m_Infos[2].m_Material[i].gameObject.SetActive(true);
						m_Infos[2].m_Material[i].renderer.enabled = false;
					}else {
						m_NeedItemCount[i] = 0;
						m_Infos[2].m_Material[i].gameObject.SetActive(false);
					}
				}
				break;
			// Explorer-tool items use panel 3; any other ShopType falls to the cooking panel, 0.
			case ShopType.EXPLORERTOOL:
				// 探索ツール工房
				for (int i = 0; i < MAX_MATERIAL_NUMBER; ++i)
				{
					ItemList need = (i == 0) ? itemParam.Param[(int)m_TargetItem].Material_0 :
									(i == 1) ? itemParam.Param[(int)m_TargetItem].Material_1 :
									(i == 2) ? itemParam.Param[(int)m_TargetItem].Material_2 :
											   itemParam.Param[(int)m_TargetItem].Material_3;
					int count = (i == 0) ? itemParam.Param[(int)m_TargetItem].MaterialCount_0 :
								(i == 1) ? itemParam.Param[(int)m_TargetItem].MaterialCount_1 :
								(i == 2) ? itemParam.Param[(int)m_TargetItem].MaterialCount_2 :
										   itemParam.Param[(int)m_TargetItem].MaterialCount_3;

					if (need != ItemList.NONE)
					{
						foreach (Transform child in m_Infos[3].m_Material[i].transform)
						{
							switch (child.name)
							{
							case "Number":
								child.GetComponent<TextMeshHelper>().SetText(count.ToString());
								break;
							}
						}
						materialList.Add(need, count);
						m_NeedItemCount[i] = count;
						m_Infos[3].m_Material[i].SetSprite(need);
						m_Infos[3].m_Material[i].gameObject.SetActive(true);
						m_Infos[3].m_Material[i].renderer.enabled = false;
					}
					else
					{
						m_NeedItemCount[i] = 0;
						m_Infos[3].m_Material[i].gameObject.SetActive(false);
					}
				}
				break;
			default:
				// 料理施設
				for (int i = 0; i < MAX_MATERIAL_NUMBER; ++i)
				{
					ItemList need = (i == 0) ? itemParam.Param[(int)m_TargetItem].Material_0 :
									(i == 1) ? itemParam.Param[(int)m_TargetItem].Material_1 :
									(i == 2) ? itemParam.Param[(int)m_TargetItem].Material_2 :
											   itemParam.Param[(int)m_TargetItem].Material_3;
					int count = (i == 0) ? itemParam.Param[(int)m_TargetItem].MaterialCount_0 :
								(i == 1) ? itemParam.Param[(int)m_TargetItem].MaterialCount_1 :
								(i == 2) ? itemParam.Param[(int)m_TargetItem].MaterialCount_2 :
										   itemParam.Param[(int)m_TargetItem].MaterialCount_3;

					if (need != ItemList.NONE)
					{
						foreach (Transform child in m_Infos[0].m_Material[i].transform)
						{
							switch (child.name)
							{
							case "Number":
								child.GetComponent<TextMeshHelper>().SetText(count.ToString());
								break;
							}
						}
						materialList.Add(need, count);
						m_NeedItemCount[i] = count;
						m_Infos[0].m_Material[i].SetSprite(need);
						m_Infos[0].m_Material[i].gameObject.SetActive(true);
						m_Infos[0].m_Material[i].renderer.enabled = false;
					}
					else
					{
						m_NeedItemCount[i] = 0;
						m_Infos[0].m_Material[i].gameObject.SetActive(false);
					}
				}
				break;
			}
		}else if(itemParam.Param[(int)m_TargetItem].AnyThingShopType == ShopType.FLOWER) 
		{
			//  フラワーショップ
			Dictionary<ItemList, int> floristMaterials = FlowerBedSettingsUtil.I.LotFloristGoods(m_TargetItem);
			// A lot of materials is drawn for the flower item and saved, so StartMakeItem can load
			// the same lot to check for shortages.
			FlowerBedSettingsUtil.I.SaveLotFloristGoods(m_TargetItem, floristMaterials);

			// The visible slots come from the item's configured varieties, not from the drawn lot.
			// Index n reads entry n, so each list is expected to hold at least four entries.
			List<FlowerBedSettingsBase.GoodsMaterial> materialListOfFlorist = FlowerBedSettings.FLORIST_GOODS_MATERIAL[m_TargetItem];
			for (int n = 0; n < MAX_MATERIAL_NUMBER; n++)
			{
				FlowerBedSettingsBase.VARIETY v = materialListOfFlorist[n].Variety;
				int count = materialListOfFlorist[n].Count;
				if (v == FlowerBedSettingsBase.VARIETY.NONE)
				{
					m_NeedItemCount[n] = 0;
					m_Infos[1].m_Material[n].gameObject.SetActive(false);
					continue;
				}
				foreach( Transform child in m_Infos[1].m_Material[n].transform ){
					switch( child.name ){
					case "Number":
						child.GetComponent<TextMeshHelper>().SetText(count.ToString());
						break;
					}
				}
				this.m_Infos[1].m_Material[n].SetImage(FlowerBedUtil.I.GetFacilitySprite(v));
				this.m_NeedItemCount[n] = count;
				m_Infos[1].m_Material[n].gameObject.SetActive(true);

			}

			// Only the drawn lot reaches the shutter, with NONE keys skipped.
			foreach (KeyValuePair<ItemList, int> pair in floristMaterials)
			{
				if (pair.Key != ItemList.NONE)
				{
					materialList.Add (pair.Key, pair.Value);
				}
			}
		}
		

		// 所持アイテム数リストする
		for( int i = 0; i < m_FacilityManager.m_ItemMenuList.Count; ++i){
			// An item's held count is listed only when it passes both the level check and the bait
			// unlock check.
			if(itemParam.Param[(int)m_FacilityManager.m_ItemMenuList[i]].UnLockLevel <= PlayerController.GetLevel() && FishingController.IsUnlockBait(m_FacilityManager.m_ItemMenuList[i])){
				itemList.Add(m_FacilityManager.m_ItemMenuList[i], PlayerController.GetItemCount(m_FacilityManager.m_ItemMenuList[i]));
			}
		}

		// After the shutter opens, the info panel animates in.
		ShutterParentManager.sInstance.AutoOpen(false, ShutterParentManager.ShutterType.NORMAL, materialList, itemList);
		OpenGoodsInformation();

		// 餌製造機の場合は必要餌
		if(m_FacilityManager.IsBaitFactory() && this.m_AccountText != null){
			this.m_AccountText.text = GameString.GetString(m_TargetItem.ToString()+"_TIPS", false, true);
		}
	}

	/// <summary>
	/// Plays the panel's open animation only when its scale is not exactly one. CloseUI collapses
	/// every panel to (0,0,1), so the first selection after an open animates, while switching items
	/// on an already open panel does not replay it.
	/// </summary>
	private void OpenGoodsInformation()
	{
		if(this.m_FacilityManager.m_ProcessingFacilityId == 23/*  FacilityData.FACILITY_ID_FLORIST */)
		{
			if( Vector3.Distance(m_Infos[1].m_GoodsInfromation.transform.localScale, Vector3.one) > 0){
				m_Infos[1].m_GoodsInfromation.animation.Play("OpenDialog");
			}	
		}	
		else if(this.m_FacilityManager.m_ProcessingFacilityId == 25/*  FacilityData.FACILITY_ID_JEWELRYSTUDIO */)
		{
			if( Vector3.Distance(m_Infos[2].m_GoodsInfromation.transform.localScale, Vector3.one) > 0){
				m_Infos[2].m_GoodsInfromation.animation.Play("OpenDialog");
			}
		}
		else if(this.m_FacilityManager.m_ProcessingFacilityId == 24/* FacilityData.FACILITY_ID_DKZ */)
		{
			if( Vector3.Distance(m_Infos[3].m_GoodsInfromation.transform.localScale, Vector3.one) > 0){
				m_Infos[3].m_GoodsInfromation.animation.Play("OpenDialog");
			}
		}
		else
		{
			if( Vector3.Distance(m_Infos[0].m_GoodsInfromation.transform.localScale, Vector3.one) > 0){
				m_Infos[0].m_GoodsInfromation.animation.Play("OpenDialog");
			}
		}
	}

	/// <summary>
	/// Tries to queue the target item. It first gathers the material shortages, then checks for a
	/// free reservation slot, then for a free or already working cat. Depending on the outcome it
	/// starts production, shows the shortage dialog, shows the no-cat dialog, or shows the
	/// facility-full dialog.
	/// </summary>
	public void StartMakeItem(){
		ItemListParam itemParam = GameController.sInstance.m_ItemList;
		Dictionary<ItemList, int> shortageList = new Dictionary<ItemList, int>();
		// Flower goods are checked against the lot saved by SetTargetItem, so the check matches
		// what the player was shown.
		if (itemParam.Param[(int)this.m_TargetItem].AnyThingShopType == ShopType.FLOWER)
		{
			// FloristCheckである
			Dictionary<ItemList, int> materialList = FlowerBedSettingsUtil.I.LoadLotFloristGoods(m_TargetItem);
			foreach (KeyValuePair<ItemList, int> pair in materialList)
			{
				ItemList need = pair.Key;
				int count = pair.Value;
				if (need != ItemList.NONE && PlayerController.GetItemCount(need) < count)
				{
					shortageList.Add(need, count - PlayerController.GetItemCount(need));
				}
			}
		}
		else
		{
			// Example: a material needing 5 while the player holds 2 records a shortage of 3.
			for(int i = 0; i < MAX_MATERIAL_NUMBER; ++ i ){
				ItemList need = (i == 0)?itemParam.Param[(int)this.m_TargetItem].Material_0:(i == 1)?itemParam.Param[(int)this.m_TargetItem].Material_1:(i == 2)?itemParam.Param[(int)this.m_TargetItem].Material_2:itemParam.Param[(int)this.m_TargetItem].Material_3;
				int count = (i == 0)?itemParam.Param[(int)this.m_TargetItem].MaterialCount_0:(i == 1)?itemParam.Param[(int)this.m_TargetItem].MaterialCount_1:(i == 2)?itemParam.Param[(int)this.m_TargetItem].MaterialCount_2:itemParam.Param[(int)this.m_TargetItem].MaterialCount_3;
				if(need != ItemList.NONE && PlayerController.GetItemCount(need) < count){
					shortageList.Add(need, count - PlayerController.GetItemCount(need));
				}
			}
		}

		// A free slot exists only while the unlocked slot count is greater than the number of wait
		// times already queued.
		if( this.m_FacilityManager.GetFacilityCount() > this.m_FacilityManager.m_WaitTimeList.Count ){
			bool working = false;
			working = CatController.IsAlreadyWorking(this.m_FacilityManager.gameObject);
			// A cat already working at this facility lets production continue even when no cat is
			// free.
			if( PlayerController.GetFreeCatCount() > 0 || working == true){				
				// 不足素材がないか
				if(shortageList.Count == 0){
					// Only when the manager accepts the item does a cat walk over and the new
					// reservation get its effect and animation; the tutorial is notified either
					// way.
					if (this.m_FacilityManager.SetItem((int)this.m_TargetItem))
					{
						// 作製スタート
						TouchController.sInstance.GoCat(this.m_FacilityManager.name);
						
						List<ItemList> list = m_FacilityManager.GetWaitItemList();
						// The effect goes into the frame of the item just appended, the last index
						// of the wait list.
						GameObject obj = (GameObject)GameObject.Instantiate(m_ReserveEffect);
						obj.transform.parent = m_ReserveFrameList[list.Count-1].transform;
						obj.transform.localPosition = new Vector3(0,35,-5);
						
						// The first reservation plays the main crop animation; later ones play the
						// child variant.
						string name = (list.Count == 1)?"ReserveCropAnimation":"ReserveCropChildAnimation";					
						m_ReserveItemList[list.Count-1].animation.Play(name);
					}
		
					//チュートリアル。クッキングボタンが押された
					TutorialController.OnTapButton(Tutorial.ButtonType.FACILITY_COOK);
				}else{
					// 不足アイテム
					
					Dictionary<string, int> hash = new Dictionary<string, int>();
					
					// Dialog keys are numbered in dictionary enumeration order, as in Item_0 and
					// ShortageCountItem_0, then Item_1, and so on.
					int i = 0;
					foreach(ItemList key in shortageList.Keys ){
						hash.Add("Item_"+i,(int)key);
						hash.Add("ShortageCountItem_"+i, shortageList[key]);
						i++;
					}
					
					UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_FACILITY_ITEM, hash, null);
				}
			}else if( PlayerController.GetFreeCatCount() < 1 && !working){
				UIController.OpenCatEmptyDialog();
			}
		}else{
			// When every slot is busy the UI moves to CLOSE and a full-facility dialog opens.
			// isFullExtend is 1 when every frame is already unlocked, so no further extension
			// exists.
			SetUIState(UIState.CLOSE);

			Dictionary<string, int> dic = new Dictionary<string, int>();
			dic.Add("FacilityId", this.m_FacilityManager.m_ProcessingFacilityId);
			dic.Add("isFullExtend", (this.m_ReserveFrameList.Length == this.m_FacilityManager.GetFacilityCount()) ? 1 : 0);

			UIController.OpenCautionDialog(CautionDialog.CautionType.FULL_FACILITY, dic, null);
		}
	}

	/// <summary>
	/// Draws the remaining time of the current item and converts it into a ruby price for skipping.
	/// </summary>
	private void SetTimer(){
		float time = m_FacilityManager.m_WaitTime-m_FacilityManager.m_DeltaTime;
		m_ReserveGrowTimerFont.SetText(UIUtility.ConvertTime((int)time, false));
		// The meter fills as time passes. For example, a wait of 100 with 25 elapsed leaves 75,
		// and the scale is 1 - 75/100 = 0.25.
		this.m_ReserveGrowMeter.scale = new Vector2(1.0f - time/m_FacilityManager.m_WaitTime, 1);

		m_ReserveShortTimeRubyCount = GameController.getShortageRubyCount((long)time);
		m_ReserveShortTimeRubyFont.SetText(m_ReserveShortTimeRubyCount.ToString());
	}

	/// <summary>
	/// Called repeatedly to flip the board. While debug_flag is set, it ends the turn at once.
	/// </summary>
	public void TurnUI(){
		if( debug_flag ){
			SetUIState(UIState.TURNEND);
		}else{
			// The step is 0.2 per call. It rises until it reaches 1, then falls back, and at 0 it
			// is clamped and TURNEND is set. Vector2.Lerp clamps the factor, so overshoot does not
			// distort the scales.
			m_TurnDeltaTime += (m_TurnAnimFlag) ? -0.2f : 0.2f;
			
			this.m_BgWaku.scale = Vector2.Lerp(Vector2.one, new Vector2(0,1), m_TurnDeltaTime);
			this.m_BgBase.scale = Vector2.Lerp(new Vector2(2.0f, 2.0f), new Vector2(0,2), m_TurnDeltaTime);
			this.m_BgTile.scale = Vector2.Lerp(new Vector2(15.0f, 7.5f), new Vector2(0,7.5f), m_TurnDeltaTime);
			this.m_ArrowSprite.scale = Vector2.Lerp(Vector2.one, new Vector2(0,1), m_TurnDeltaTime);
			
			if(m_TurnDeltaTime >= 1.0f && m_TurnAnimFlag==false){
				m_TurnAnimFlag = true;
			}else if( m_TurnDeltaTime <= 0 && m_TurnAnimFlag==true){
				m_TurnDeltaTime = 0;
				m_TurnAnimFlag = false;
				SetUIState(UIState.TURNEND);
			}
		}
	}

	/// <summary>
	/// Tears the popup down: it hides the sort frames, destroys the used-item objects, clears the
	/// selection and delay counter, closes the reserve animation and deactivates the object.
	/// </summary>
	public void CloseUI(){


		foreach(Transform child in ShutterParentManager.sInstance.m_SortFrames){
			child.gameObject.SetActive(false);
		}
		
		foreach(GameObject obj in m_UseItemObjList){
			Destroy(obj);
		}
		m_UseItemObjList.Clear();
		m_CloseDelayDeltaTime = 0;
		this.m_SelectButton = null;
		m_ReserveAnimation.Close();
		// The panels are collapsed to zero scale so that OpenGoodsInformation sees a scale other
		// than one and plays the open animation next time.
		m_Infos[0].m_GoodsInfromation.transform.localScale = new Vector3(0,0,1);
		m_Infos[1].m_GoodsInfromation.transform.localScale = new Vector3(0,0,1);
		m_Infos[2].m_GoodsInfromation.transform.localScale = new Vector3(0,0,1);
		m_Infos[3].m_GoodsInfromation.transform.localScale = new Vector3(0,0,1);
		this.gameObject.SetActive(false);
		UIController.CloseShutter(true);
		// The fishing UI is switched off only for a bait factory when no fishing point is active.
		if(this.m_FacilityManager != null && m_FacilityManager.IsBaitFactory() && FishingPoint.IsActive == false){
			UIController.SetFishingUI(false, true);
		}
		TutorialController.OnPopUpClose(Tutorial.PopupType.FACILITY);

	}

	/// <summary>
	/// Advances the close counter by 0.1 per call and moves to CLOSE at m_CloseDelayEndTime. The
	/// overload below uses a caller-given threshold on the same counter.
	/// </summary>
	public void CloseUIDelay(){
		m_CloseDelayDeltaTime += 0.1f;
		if(m_CloseDelayDeltaTime >= m_CloseDelayEndTime ){
			SetUIState(UIState.CLOSE);
		}
	}

	public void CloseUIDelay(float delay){
		m_CloseDelayDeltaTime += 0.1f;
		if(m_CloseDelayDeltaTime >= delay ){
			SetUIState(UIState.CLOSE);
		}
	}


	/// <summary>
	/// Stores the new state after its side effects: TURNBOARD hides the front page, and CLOSE hides
	/// the sort frames.
	/// </summary>
	public void SetUIState(UIState state){
		if(state == UIState.TURNBOARD){
			this.m_FrontPage.SetActive(false);
		}else if( state == UIState.CLOSE ){
			foreach(Transform child in ShutterParentManager.sInstance.m_SortFrames){
				child.gameObject.SetActive(false);
			}
		}
		this.m_UIState = state;
	}

	public UIState GetUIState(){
		return m_UIState;
	}
	public FacilityUIBoardState GetUIBoardState(){
		return m_UIBoardState;
	}

	/// <summary>
	/// The facility count is raised first, so the rebuilt frames show the next slot's price.
	/// </summary>
	public void AddSpace(){
		this.m_FacilityManager.AddFacilityCount();
		SetReserveSpace(m_FacilityManager.GetWaitItemList());
	}
	public void SendAddSpaceActionLog( string useRuby ){
		this.m_FacilityManager.SendAddFacilityCountActionLog(useRuby);
	}


	/// <summary>
	/// Both skip methods only raise flags on the facility manager; this class changes no display
	/// itself.
	/// </summary>
	public void SkipTime(){
		this.m_FacilityManager.SetShortTimeFlag();
	}
	public void SkipTimeAll(){
		this.m_FacilityManager.SetShortTimeAllFlag();
	}
	/// <summary>
	/// Null guard, so the log call is safe before any facility has been opened.
	/// </summary>
	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby, UseRubyType useRubyType ){
		if(this.m_FacilityManager != null) 
			this.m_FacilityManager.SendSkipTimeActionLog( isSkipAll, useRuby, useRubyType );
	}

	/// <summary>
	/// Formats seconds. Without languageFlag the result is zero-padded, with hours only when
	/// non-zero: 3725 becomes "01:02:05" and 65 becomes "01:05". With languageFlag each non-zero
	/// part gets a localized unit, so 0 gives an empty string.
	/// </summary>
	public static string ConvertTimer(int time, bool languageFlag=false){
		int hour = time/3600;
		int min = (time-(hour*3600))/60;
		int sec = (time-(hour*3600)-(min*60));
		string timer = string.Empty;
		
		if(languageFlag){
			if(hour > 0){
				timer = timer+hour.ToString()+GameString.GetString("HOUR", false, true);
			}
			if(min > 0){
				timer = timer +min.ToString()+GetMinutesType(min);
			}
			if(sec > 0){
				timer = timer +sec.ToString()+GameString.GetString("SECOND", false, true);
			}
		}else{
			if(hour > 0){
				timer = timer+ZeroCheck(hour) +":";
			}
			timer = timer +ZeroCheck(min) +":";
			timer =  timer + ZeroCheck(sec);
		}
		
		return timer;
	}
	
	/// <summary>
	/// Pads a single digit, so 5 becomes "05"; values of 10 and up, and negative values, are
	/// returned as is.
	/// </summary>
	private static string ZeroCheck(int num){
		if(num < 10){
			return "0"+num.ToString();
		}else{
			return num.ToString();
		}
	}
	
	/// <summary>
	/// Picks the minute word from the last digit: 12 ends in 2 and takes MINUTES1, while 10 ends in
	/// 0 and takes MINUTES2.
	/// </summary>
	private static string GetMinutesType(int m){
		int targetNum = m-((m/10)*10);
		switch(targetNum){
		case 2:
		case 5:
		case 7:
		case 9:
			return GameString.GetString("MINUTES1", false, true);
		default:
			return GameString.GetString("MINUTES2", false, true);
		}
	}

	/// <summary>
	/// ReturnButton acts only in OPEN; SetUIState adds side effects for TURNBOARD and CLOSE.
	/// </summary>
	public enum UIState{
		NONE = -1,
		STARTOPEN,
		OPEN,
		OPENED,
		TURNBOARD,
		TURNEND,
		CLOSE,
	}

	public enum FacilityUIBoardState{
		NONE = -1,
		FRONT,
		BACK,
	}

	[System.Serializable]
	public class Informations{
		public GameObject m_GoodsInfromation;
		public ItemIconSprite[] m_Material;
		public FlowerColorPalette[] m_ColorPalettes;
		public TextMeshHelper m_TargetName;
		public TextMeshHelper m_TargetTime;
		public TextMeshHelper m_CookButtonText;
	}


	/// <summary>
	/// Does nothing while a dialog panel is in front, so Escape and the close button never close
	/// the popup underneath a dialog.
	/// </summary>
	public void OnEscape(){
		if (Singleton<DialogManager>.I.ForefrontPanel == null)
		{
			//チュートリアル。施設での調理を終わろうとした
			TutorialController.OnTapButton(Tutorial.ButtonType.FACILITY_CLOSE);

			CloseUI();

			// 探索チュートリアル中なら、ジュエリースタジオを閉じたことを通知し、アイテムがあればチュートリアルをスキップ
			if (!TutorialController.IsTutorialEnd("LetsExplorer"))
			{
				Tutorial_LetsExplorer.OnColseJewelryStudio();
				if (Tutorial_LetsExplorer.IsExistJewelryItem())
				{
					Tutorial_LetsExplorer.OnTutorialSkip();
				}
			}
		}
	}
}
