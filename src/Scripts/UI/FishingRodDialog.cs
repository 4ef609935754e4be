/*
 * Drives the fishing-rod popup: a paged grid of bought rods and an info panel for the selected
 * rod, with equip, repair and ruby time-skip actions. SetDialog(true) opens the popup, clears the
 * selection and rebuilds the grid. Tapping a rod button toggles m_SelectingButton, and
 * SetInfoDialog then picks one of three detail layouts: normal, broken or repairing. While the
 * popup is active, Update runs every frame: it reveals rod icons whose dynamic textures have
 * finished loading, ticks the repair countdown for the selected rod, and otherwise calls
 * SetDialog(false) to refresh the grid without disturbing the selection. Rod data is read from and
 * written to FishingController's shared rod list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DynamicAtlas;


public class FishingRodDialog : MonoBehaviour {

	/// <summary>
	/// Selects which controls the Info panel shows; see SetUpDetailInfo.
	/// </summary>
	enum DetailInfoMode{
		NORMAL,
		BROKEN,
		REPAIRING,
	}

	/// <summary>
	/// Filled lazily by sInstance on first access.
	/// </summary>
	static FishingRodDialog _sInstance;
	FacilityButton m_SelectingButton;
	FishingModel.RodInfo m_SelectingRod;
	exSpriteBorder m_TimerMeter;
	TextMeshHelper m_TimeCounter;
	/// <summary>
	/// Repair finish timestamp parsed from the rod's time string in SetTimer; UpdateRepairTime
	/// counts down against it.
	/// </summary>
	long m_FinishTime;
	/// <summary>
	/// Full repair duration from the item's WaitTime, used as the denominator for the meter fill.
	/// </summary>
	long m_RodRepairFullTime;
	/// <summary>
	/// Rubies needed to skip the remaining repair, handed to the use-ruby dialog by ShortTimeBtn.
	/// </summary>
	int m_ShortageRubyCount;
	TextMeshHelper m_ShortageRubyCountText;

	static float UPDATE_TIME_INTERVAL = 1f;
	/// <summary>
	/// Zero-based page index; each page holds up to m_AllButtonCount bought rods.
	/// </summary>
	int m_Page;
	/// <summary>
	/// Number of button slots under Menu/FrontPage, fixed in Awake and used as the page size.
	/// </summary>
	int m_AllButtonCount;
	/// <summary>
	/// Icons whose dynamic texture load is still pending; Update keeps them hidden until loaded,
	/// then shows them and drops them from the list.
	/// </summary>
	List<exSprite> m_SpriteList = new List<exSprite>();
	float m_IntervalCounter;

	/// <summary>
	/// Transform.Find on the UI root also finds the popup while it is inactive.
	/// </summary>
	public static FishingRodDialog sInstance{
		get{ 
			if(_sInstance == null){
				GameObject uiRoot = GameObject.Find("UI");
				_sInstance = uiRoot.transform.Find("FishingRodPopUp").GetComponent<FishingRodDialog>();
			}
			return _sInstance;
		}
	}

	void Awake() {
		m_TimerMeter = transform.FindChild("Info/TimeMeter/MeterBtm/MeterMid").GetComponent<exSpriteBorder> ();
		m_TimeCounter = transform.FindChild ("Info/TimeMeter/MeterBtm/Count").GetComponent<TextMeshHelper > ();
		m_ShortageRubyCountText = transform.FindChild ("Info/TimeMeter/ShortTimeBtn/RubyBase/Number").GetComponent<TextMeshHelper> ();

		// The page size equals the number of buttons authored under FrontPage; the paging
		// arithmetic in AddPage and DegPage divides by it.
		m_AllButtonCount= transform.FindChild("Menu/FrontPage").childCount;

	}

	void Update() {

		for(int i=0; i<m_SpriteList.Count; ++i)
		{
			exSprite targetSprite = m_SpriteList[i];
			// Renderers stay disabled until the load completes, so a sprite is shown only once its
			// texture is ready.
			if(targetSprite.IsLoadComplete())
			{
				DynamicSpriteManager.NotifyBlitComplete(targetSprite);
				targetSprite.renderer.enabled = true;
				// The index is stepped back after removal so the element that shifts into slot i
				// is not skipped.
				m_SpriteList.Remove(targetSprite);
				i--;
			}
			else
			{
				targetSprite.renderer.enabled = false;
			}
		}

		// For a repairing rod the countdown is ticked; otherwise the layout is recomputed from the
		// uses left, so the panel leaves the repairing layout on the first frame repair is no
		// longer reported.
		if (m_SelectingButton != null) {
			if(FishingController.IsRodRepairing(m_SelectingButton.GetItem().ToString())){
				UpdateRepairTime();
			}else{
				ItemList item = GetSelectedRod();
				if(FishingController.GetRodCount(item.ToString()) > 0)
					SetUpDetailInfo(DetailInfoMode.NORMAL);
				else
					SetUpDetailInfo(DetailInfoMode.BROKEN);
				// Refreshes badges and icons every frame without clearing the selection or
				// replaying the open animation.
				SetDialog ( false);
			}
		} else {
			SetDialog(false);
		}
		
	}
	
	public void ButtonPressed(ButtonManager iButton) {
		FacilityButton fishingRodButton = iButton.GetComponent<FacilityButton>();
		if(fishingRodButton != null){
			_TapRodButton (fishingRodButton);
		}
	}
	
	public void ButtonReleased(ButtonManager iButton) {		
		switch (iButton.name) {
		case "CloseButton":
			CloseUI();
			break;
		case "EquipButton":
			Tutorial_FishingEquipRod.OnTapEquipRod();
			_TapEquipButton();
			
			// Closing is deferred 0.5 s, so the popup stays visible while the Check animation
			// started by _TapEquipButton runs.
			StartCoroutine(WaitCloseUI());
			// With no cat summoned at the fishing point, bait selection opens next.
			if(!FishingController.sInstance.m_FishingPoint.HasCatSummoned())
			{
				FishingController.sInstance.m_FishingPoint.OpenBaitPopUp();
			}
			
			break;
		case "RepairButton":
			Tutorial_FishingRepairRod.OnTapRepairButton();
			Tutorial_FishingBuyRod.OnNeedAnotherRod();
			_TapRepairButton ();
			break;
		case "ShortTimeBtn":
			// Passes the latest rubies-to-skip figure computed by SetTimer or UpdateRepairTime.
			UIController.OpenUseRubyDialog(m_ShortageRubyCount, gameObject, "skiptime", 0);
			break;
		case "AddPage":
			AddPage();
			break;
		case "DegPage":
			DegPage();
			break;
        default:
            break;
		}

	}

	IEnumerator WaitCloseUI()
	{
		yield return new WaitForSeconds(0.5f);
		CloseUI();
	}

	public void CloseUI(){
		// Does nothing when the popup is already hidden.
		if (!gameObject.activeSelf)
			return;
		foreach (Transform child in sInstance.transform.FindChild("Menu/FrontPage")) {
			child.GetComponent<FacilityButton> ().ResetButtonStyle();
		}
		gameObject.SetActive(false);
		// The fishing HUD is hidden only when the fishing point itself is not active.
		if(!FishingPoint.IsActive)
			UIController.SetFishingUI(false, false);
	}

	void AddPage() {
		// Wraps to page 0 when the next page would start past the rod count. Example with 6 slots
		// and 10 rods: on page 0, 10 < 6 is false, so the page becomes 1; on page 1, 10 < 12, so
		// it wraps back to 0.
		if (FishingController.sInstance.m_RodList.Count < m_AllButtonCount * (m_Page + 1))
			m_Page = 0;
		else
			++m_Page;
		SetDialog();
	}
	
	void DegPage() {
		if (m_Page - 1 < 0)
			m_Page = FishingController.sInstance.m_RodList.Count % m_AllButtonCount - 1;
		else
			--m_Page;
		SetDialog();
	}

	/// <summary>
	/// resetUIStyle true is a full open: it clears the selection, collapses Info, reassigns button
	/// items and positions, and plays the open animation. false only refreshes the badges, colours
	/// and icons of the current page.
	/// </summary>
	public void SetDialog(bool resetUIStyle = true) {

		gameObject.SetActive(true);

		Transform infomation = sInstance.transform.FindChild("Info");
		if (resetUIStyle) {
			// A scale of (0,0,1) is what SetInfoDialog treats as a closed Info panel.
			infomation.localScale = new Vector3(0f, 0f, 1f);
			m_SelectingButton = null;
			m_SelectingRod = null;
		}

		Transform menu = sInstance.transform.FindChild("Menu");
		menu.FindChild("DegPage").gameObject.SetActive(m_Page > 0);
		// Stays hidden until the loop finds a bought rod beyond this page's last slot.
		menu.FindChild("AddPage").gameObject.SetActive(false);

		int count = 0;
		// Number of bought rods to skip before this page starts; for example, page 2 with 6 slots
		// skips 12.
		int page = m_Page * m_AllButtonCount;
		foreach (KeyValuePair <string, FishingModel.RodInfo> rod in FishingController.sInstance.m_RodListIndexSorted) {
			// Unbought rods neither occupy slots nor count toward the skip.
			if (rod.Value.isBuy) {
				if (page <= 0) {
					// A bought rod past the last slot means another page exists.
					if(count >= m_AllButtonCount){
						menu.FindChild("AddPage").gameObject.SetActive(true);
						break;
					}
					ItemList Item = GameController.GetItemNameByName(rod.Key);
					Transform child = menu.FindChild("FrontPage/Button_" + count);
					child.FindChild("Check").gameObject.SetActive(Item == FishingController.sInstance.m_UsingRod);

					// A rod with no uses left is drawn broken: the cross mark is shown and the
					// background turns gray.
					bool breaked = (rod.Value.count <= 0);
					Color defaultColor = child.GetComponent<FacilityButton>().DefaultColor;
					child.FindChild("Batsu").gameObject.SetActive (breaked);
					child.FindChild("Bg").GetComponent<exSpriteBorder>().color = (breaked) ? Color.gray : defaultColor;

					// With nothing equipped, the first entry of m_RodList is equipped, so the
					// Check marks on later buttons reflect it.
					if (FishingController.sInstance.m_UsingRod == ItemList.NONE && FishingController.sInstance.m_RodList.Count != 0)
                    {
						FishingController.EquipRod(GameController.GetItemNameByName(FishingController.sInstance.m_RodList.First().Key));
                    }

					// The New badge is hidden for tapped or equipped rods, and the equipped rod's
					// entry is marked as tapped.
					if(rod.Value.hasTapped || Item == FishingController.sInstance.m_UsingRod){
						child.FindChild("New").gameObject.SetActive(false);
						FishingController.sInstance.m_RodList[FishingController.sInstance.m_UsingRod.ToString()].hasTapped = true;
					}else{
						child.FindChild("New").gameObject.SetActive(true);
					}

					ItemIconSprite iconSprite = child.FindChild("Item").GetComponent<ItemIconSprite>();
					exSprite exsprite = iconSprite.GetComponent<exSprite>();
					FishingRodParam.Param rodParam = FishingController.GetRodParam(Item);
					ItemListParam.InnerClass itemParam = GameController.GetItemParam (Item);

					// Broken icons use a translucent tint and have the rod's break image set
					// directly, so any pending load for this sprite is dropped and the icon is
					// shown at once.
					if (breaked) {
						iconSprite.SetColor(new Color32(255, 255, 255, 155));
						iconSprite._SetupSprite2();

						if(exsprite != null){
							if(m_SpriteList.Contains(exsprite))
								m_SpriteList.Remove(exsprite);
							SpriteUtility.SetSpriteFromName(exsprite, rodParam.BreakImageKey , ItemMaterialType.Default);
							exsprite.renderer.enabled = true;
						}

					}
					else{
						iconSprite.SetColor(new Color32(255, 255, 255, 255));
						iconSprite._SetupSprite2();

						// Reloads only when the texture name differs from the item's; for example,
						// ObjectId 12 expects "Item0012". This keeps the per-frame refresh from
						// restarting loads.
						if(exsprite != null && !exsprite.textureName.Equals( "Item" + string.Format("{0:D4}",itemParam.ObjectId) ) ){
							// Any earlier load is cancelled before the new one starts at high
							// priority; the renderer stays off until Update sees the load
							// complete.
							exsprite.CancelLoad();
							SpriteUtility.SetItemSprite( exsprite,  Item , ItemMaterialType.Default);
							exsprite.LoadDynamicSprite( ResourceLoader.PRIORITY.HIGH );
							exsprite.renderer.enabled = false;
							if(!m_SpriteList.Contains(exsprite))
								m_SpriteList.Add( exsprite );
						}
					}

					// Button items are reassigned only on a full open, because SetDialog(false)
					// never changes m_Page.
					if(resetUIStyle)
						child.GetComponent<FacilityButton>().SetItem(Item);

					++count;
				} else {
					--page;
				}
			}

			// Runs once per rod in the sorted list, bought or not, whenever the fishing point is
			// inactive.
			if(!FishingPoint.IsActive)
				UIController.SetFishingUI(true, true);
		}

		if (resetUIStyle) {
			for (int i = 0; i < m_AllButtonCount; i++) {
				Transform child = menu.FindChild ("FrontPage/Button_" + i);
				if (child != null) {
					// Layout depends on how many slots this page fills, and unused slots are
					// hidden.
					child.GetComponent<FacilityButton> ().SetDefaultPos (count, i);
					SetButtonOptionPosition (child, count);
					child.gameObject.SetActive (i < count);
				}
			}
		}

		// The open animation restarts from time 0 unless the popup's scale is already 1.
		if(resetUIStyle && transform.localScale != new Vector3(1f, 1f, 1f)){
			transform.FindChild("Menu").animation["OpenPopUp"].time = 0f;
			transform.FindChild("Menu").animation.Play ("OpenPopUp");
		}

	}

	void SetButtonOptionPosition(Transform button, int count) {

		// Badge offsets shrink in three tiers by the number of filled slots: under 2, 2 to 3, and
		// 4 or more.
		button.FindChild("New").localPosition = count < 2 ? new Vector3(60f, -70f, -2f) : count < 4 ? new Vector3(50f, -60f, -2f) : new Vector3(30f, -40f, -2f);
		button.FindChild("Check").localPosition = count < 2 ? new Vector3(60f, -70f, -2f) : count < 4 ? new Vector3(50f, -60f, -2f) : new Vector3(30f, -40f, -2f);
		button.FindChild("Batsu").localPosition = count < 2 ? new Vector3(-60f, 90f, -2f) : count < 4 ? new Vector3(-50f, 80f, -2f) : new Vector3(-40f, 60f, -2f);

	}

	void _TapRodButton (FacilityButton button) {
		Tutorial_FishingEquipRod.OnTapRod ();
		Tutorial_FishingRepairRod.OnTapRod (button.GetItem());
		FishingController.sInstance.m_RodList [button.GetItem ().ToString ()].hasTapped = true;
		button.transform.FindChild ("New").gameObject.SetActive (false);
		// Selection toggles: tapping the selected button deselects it, and tapping another button
		// moves the selection there.
		if (m_SelectingButton == null) {
			button.ButtonSelect();
			m_SelectingButton = button;
			m_SelectingRod = FishingController.sInstance.m_RodList[button.GetItem().ToString()];
		} else if (m_SelectingButton == button) {
			button.ButtonUnSelect();
			m_SelectingButton = null;
			m_SelectingRod = null;
		} else {
			button.ButtonSelect();
			m_SelectingButton.ButtonUnSelect();
			m_SelectingButton = button;
			m_SelectingRod = FishingController.sInstance.m_RodList[button.GetItem().ToString()];
		}

		// The Info panel opens, closes or changes layout to match the new selection.
		SetInfoDialog ();
	
	}

	void _TapEquipButton () {

		ItemList rod = GetSelectedRod();
		// GetSelectedRod reads m_SelectingButton, so this relies on a rod being selected.
		if (rod != ItemList.NONE) {
			FishingController.EquipRod (rod);
			// Clears the Check mark on every slot so only the newly equipped rod shows it.
			foreach(Transform child in sInstance.transform.FindChild("Menu/FrontPage")){
				child.FindChild("Check").gameObject.SetActive(false);
			}
			m_SelectingButton.transform.FindChild("Check").gameObject.SetActive(true);
			m_SelectingButton.transform.FindChild("Check").animation.Play("OpenPopUp");



		}

	}

	void _TapRepairButton() {
		ItemList rod = GetSelectedRod();
		
		// A repair already in progress blocks a new one here; a caution dialog naming both rods
		// opens instead.
		if(FishingController.IsRepairingRodExist())
			UIController.OpenCautionDialogOfExistRepair(GetSelectedRod(), FishingController.GetRepairingRod());
		else{
			// Repair starts only if a free cat was sent to the rod box; otherwise SummonCat has
			// already shown the no-cat dialog.
			if( FishingRodBox.SummonCat(false) ){
				FishingController.StartRepairRod(rod);
				SetInfoDialog ();
			}
		}
	}

	void SetInfoDialog(){
		
		Transform infomation = sInstance.transform.FindChild("Info");
		// Info counts as closed when its scale is within 0.1 of the collapsed (0,0,1) set by
		// SetDialog.
		bool isClosed = Vector3.Distance(infomation.localScale, new Vector3(0f, 0f, 1f) ) < 0.1f;

		if (m_SelectingButton != null) {
			
			string rodname = GetSelectedRod().ToString();
			int leftCount = FishingController.GetRodCount(rodname);
			bool brokedOrNot = FishingController.IsRodBroken(rodname);
			bool isRepairing = FishingController.IsRodRepairing(rodname);

			TextMeshHelper name = infomation.FindChild("Name").GetComponent<TextMeshHelper>();
			name.SetTextByKeyString(m_SelectingButton.GetItem().ToString(), true, string.Empty);

			// A rod reported as repairing but not broken matches no branch and keeps its current
			// layout.
			if (!brokedOrNot && !isRepairing) {
				SetUpDetailInfo(DetailInfoMode.NORMAL);
			} else if (brokedOrNot && !isRepairing) {
				SetUpDetailInfo(DetailInfoMode.BROKEN);
			} else if (brokedOrNot && isRepairing) {
				SetUpDetailInfo(DetailInfoMode.REPAIRING);
			}


			// Animations are not restarted while they are already playing.
			if (isClosed && !infomation.animation.IsPlaying("OpenDialog")) {
				infomation.animation.Play("OpenDialog");
			}
		} else if (!isClosed && !infomation.animation.IsPlaying("CloseDialog")) {
			infomation.animation.Play("CloseDialog");
		}

	}

	/// <summary>
	/// Shows one control set per mode: NORMAL offers equip with stats and uses left, BROKEN offers
	/// repair with its duration, and REPAIRING shows the countdown meter, skip button and duration.
	/// </summary>
	void SetUpDetailInfo(DetailInfoMode mode) {

		Transform EquipButton = sInstance.transform.FindChild("Info/EquipButton");
		Transform RepairButton = sInstance.transform.FindChild("Info/RepairButton");
		Transform Status = sInstance.transform.FindChild("Info/Status");
		Transform BrokenText = sInstance.transform.FindChild("Info/BrokenText");
		Transform TimeMeter = sInstance.transform.FindChild("Info/TimeMeter");
		Transform Counter = sInstance.transform.FindChild("Info/Count");
		Transform RepairTime = sInstance.transform.FindChild("Info/RepairTime");
		
		switch (mode) {
		case DetailInfoMode.NORMAL:
			EquipButton.gameObject.SetActive(true);
			RepairButton.gameObject.SetActive(false);
			Status.gameObject.SetActive(true);
			BrokenText.gameObject.SetActive(false);
			TimeMeter.gameObject.SetActive(false);
			Counter.gameObject.SetActive(true);
			RepairTime.gameObject.SetActive(false);

			Transform EquipText = sInstance.transform.FindChild("Info/EquipButton/Text");
			// The Equip label position is reset each time NORMAL is shown.
			EquipText.localPosition = new Vector3(0f, -35f, -1f);

			RodStatus rodStatus = Status.GetComponent<RodStatus>();
			rodStatus.Init(FishingController.GetRodParam(GetSelectedRod()));
			SetRodCountFont(GetSelectedRod().ToString());


			break;
		case DetailInfoMode.BROKEN:
			EquipButton.gameObject.SetActive(false);
			RepairButton.gameObject.SetActive(true);
			Status.gameObject.SetActive(false);
			BrokenText.gameObject.SetActive(true);
			TimeMeter.gameObject.SetActive(false);
			Counter.gameObject.SetActive(false);
			RepairTime.gameObject.SetActive(true);
			SetRepairTimeFont(GetSelectedRod());
			break;
		case DetailInfoMode.REPAIRING:
			EquipButton.gameObject.SetActive(false);
			RepairButton.gameObject.SetActive(false);
			Status.gameObject.SetActive(false);
			BrokenText.gameObject.SetActive(false);
			TimeMeter.gameObject.SetActive(true);
			Counter.gameObject.SetActive(false);
			RepairTime.gameObject.SetActive(true);
			SetRepairTimeFont(GetSelectedRod());
			SetTimer(GetSelectedRod().ToString());
			break;
		}

		
	}

	void SetRodCountFont(string selectingRod) {
		TextMeshHelper counter = transform.FindChild ("Info/Count/CounterFont").GetComponent<TextMeshHelper > ();
		string count = FishingController.GetRodCount(selectingRod).ToString ();
		// The localized template receives the count wrapped in a red color tag.
		string counterText = string.Format (GameString.GetString ("FISHINGROD_DIALOG_COUNTER", false, true), "<color='#ff0000'>" + count + "</color>");
		counter.SetText (counterText);
	}
	
	void SetRepairTimeFont (ItemList rodItem) {
		TextMeshHelper repairTime = transform.FindChild ("Info/RepairTime/CounterFont").GetComponent<TextMeshHelper> ();
		// Looks up the item row by ObjectName; its WaitTime is the full repair duration.
		ItemListParam.InnerClass rodParam = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectName == rodItem);
		
		string time = UIUtility.ConvertTime ((int)rodParam.WaitTime, true);
		repairTime.SetText (time);
		
	}
	
	void SetTimer(string rodName) {
		// The rod's time field holds the finish timestamp as a string.
		m_FinishTime = long.Parse (FishingController.sInstance.m_RodList [rodName].time);
		ItemListParam.InnerClass itemParam = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectName == GameController.GetItemNameByName(rodName));
		m_RodRepairFullTime = (long)itemParam.WaitTime;
		// Initial ruby cost from the difference to the finish time; UpdateRepairTime refreshes it
		// every frame.
		m_ShortageRubyCount = GameController.getShortageRubyCount (GameController.GetDiffTime (m_FinishTime));
		m_ShortageRubyCountText.SetText (m_ShortageRubyCount.ToString ());
	}
	
	void UpdateRepairTime() {
		// Negated so that diffTime is the time left, which is positive while the repair runs.
		long diffTime = -GameController.GetDiffTime (m_FinishTime);
		m_TimeCounter.SetText(UIUtility.ConvertTime( (int)diffTime, false ) );
		// The meter fills as time passes: with 600 s in total and 150 s left, the scale is 1 -
		// 150/600 = 0.75.
		m_TimerMeter.scale = new Vector2 (1.0f - (float)diffTime / (float)m_RodRepairFullTime, 1.0f);
		m_ShortageRubyCount = GameController.getShortageRubyCount (diffTime);
		m_ShortageRubyCountText.SetText ( m_ShortageRubyCount.ToString() );

	}

	/// <summary>
	/// Time left on the current repair, with the same sign as in UpdateRepairTime.
	/// </summary>
	public long GetDiffTime() {
		return -GameController.GetDiffTime (m_FinishTime);
	}
	
	public long GetRepairFullTime() {
		return m_RodRepairFullTime;
	}
	
	public void SkipTime(ItemList rod) {
		FishingController.SkipRepairTime(rod);
	}
	
	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby, ItemList rod) {	
		int itemNum = 1;	
		string action = rod.ToString();
		// Logged as one item, with the rod name as the action.
		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_fishingrod.ToString(), action, string.Empty, itemNum, useRuby);
	}

	/// <summary>
	/// Dereferences m_SelectingButton, so callers need an active selection.
	/// </summary>
	public ItemList GetSelectedRod() {
		return m_SelectingButton.GetItem ();
	}
}
