/*
 * Runs one processing facility: its construction countdown and opening reveal, a queue of items
 * being made, the finished-item icons the player taps to collect, and the cat that travels to the
 * workstation and back. StartSet restores state on load by branching on the building and cooking
 * timestamps. Update then ticks both countdowns and moves the cat, and OnTap routes a tap to the
 * reveal, the facility menu or collection. m_WaitItemList and m_WaitTimeList form a parallel queue
 * whose head is the item in progress; finished items move to m_CompletionItemList, which
 * m_CompletionItem sprites mirror. Countdowns and cat movement are skipped while
 * FriendIslandController.In() is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DynamicAtlas;
using System.Linq;

public class ProcessingFacilityManager : MonoBehaviour {
	public enum CookingFlag { Wait }
	public exSprite m_ThisSprite;
	public List<ItemList> m_ItemMenuList = new List<ItemList>();
	public int m_ProcessingFacilityId;
	public float m_DeltaTime;
	public float m_FixedTime;
	public float m_WaitTime;
	/// <summary>
	/// Wait time for the entry of m_WaitItemList at the same index, so both lists must be added to
	/// and removed from together; entry 0 is the one counting down and is copied into m_WaitTime.
	/// </summary>
	public List<float> m_WaitTimeList = new List<float>();
	/// <summary>
	/// Set by SetItem and StartSet to let Update call ItemCountDown each frame; cleared while an
	/// item completes and set again only if more entries remain.
	/// </summary>
	private bool m_CountDownStartFlag;
	/// <summary>
	/// When set, ItemCountDown finishes the head item on its next call regardless of elapsed time;
	/// it is cleared after that one item unless m_ShortTimeAllFlag is also set.
	/// </summary>
	private bool m_ShortTimeFlag;
	/// <summary>
	/// Keeps m_ShortTimeFlag set across completions so every queued item finishes on consecutive
	/// ticks; both flags are cleared once the queue empties.
	/// </summary>
	private bool m_ShortTimeAllFlag;
	private List<ItemList> m_WaitItemList = new List<ItemList>();
	/// <summary>
	/// Icon slots for finished items; the number of active slots is what GetCompletionItemCount
	/// reports, and SetCompletionItem stops adding at 9 entries.
	/// </summary>
	public exSprite[] m_CompletionItem = new exSprite[9];
	private int m_CompletionItemCount;
	private List<ItemList> m_CompletionItemList = new List<ItemList>();
	/// <summary>
	/// Pool of star objects; GetCompletionItem uses the first inactive one to grant experience.
	/// </summary>
	public GameObject[] m_ExpStarList = new GameObject[9];
	public FacilityCharaManager m_FacilityChara;
	public GameObject m_GetItem;
	public string m_SpriteName;
	public List<GameObject> m_WorkObjects;
	public List<GameObject> m_WorkNonActiveObjects;
	/// <summary>
	/// Character that EndFacilityWorking is called on once the cat has walked back; null when
	/// resumed on a friend's island.
	/// </summary>
	private Character m_WaitingChara;
	private bool m_BuildingFlag;
	private bool m_BuildingCompletionFlag;
	public float m_BuildingFixedTime;
	public float m_BuildingDeltaTime;
	public float m_BuildingTime;
	/// <summary>
	/// Building start stamp; nonzero means construction was started, which StartSet uses to rebuild
	/// the building state on load.
	/// </summary>
	public long m_BuildingStartTime;
	public GameObject m_BuildingCover;
	public CatBuildingAnimationManager m_BuildingCat;
	/// <summary>
	/// One local position per m_AnimationObjects entry, filled by
	/// SetAnimationObjectsDefoultPosition.
	/// </summary>
	private Vector3[] m_AnimationObjectsDefoultPosition;
	public exSpriteAnimation m_BaseAnimation;
	public exSpriteAnimation m_BaseAnimation2;
	/// <summary>
	/// Stamp the head item's countdown is measured from; FinishWorkingCat resets it to 0 so a later
	/// StartSet does not take the resume-cooking branch.
	/// </summary>
	public long m_CookingStartTime;
	public List<Animation> m_AnimationObjects = new List<Animation>();
	public Vector3 m_NewWorkPoint = Vector3.zero;
	/// <summary>
	/// Objects switched on by ChildObjectAllActive when the facility is revealed.
	/// </summary>
	[SerializeField]
	private GameObject[] activateWhenOpen;

	public bool IsBuilding {
		get { return m_BuildingFlag; }
	}
	public bool IsBaking
	{
		// True while anything is queued; Update uses it to decide whether the arriving cat starts
		// working or turns back.
		get { return m_WaitItemList.Count > 0; }
	}
	public bool HasCompletedItem{
		get { return m_CompletionItemList.Count > 0; }
	}
	public int FacilityItemListId {
		get {
			// Looks up this facility id's row and casts its item list value to int.
			GetFacilityInfoInFacilityId getId = new GetFacilityInfoInFacilityId(m_ProcessingFacilityId);
			return (int)getId.GetItemList();
		}
	}

	//==============================================================
	// RUN
	//==============================================================
	public Vector3[] ExtendGoPath;
	public Transform m_RunStartPoint;
	public Transform m_RunFinishPoint;
	public Transform m_WorkPoint;
	private bool m_GoRunFlag;
	private bool m_GoJumpFlag;
	private bool m_BackRunFlag;
	private bool m_BackJumpFlag;
	private bool m_WalkFalg;
	private Vector3 m_FromPosition;
	private Vector3 m_MoveNormalized;
	/// <summary>
	/// Movement speed in local units per second; each frame moves min(m_Remain, m_Speed *
	/// deltaTime).
	/// </summary>
	private float m_Speed = 4.0f;
	private float m_Remain;
	private bool m_FrontFlag;
	private exSprite m_BuildingIcon;
	public float m_JumpVecter = 1.0f;
	public CharaAnime[] m_workAnimes;
	public bool m_jump;

	public Vector3 GoCatTarget
	{
		// Start point of the cat's run, mirrored on x when this facility is flipped.
		get { return _TurnPosition(m_RunStartPoint); }
	}

	private Vector3 _TurnPosition(Transform trans)
	{
		// A missing transform yields Vector3.zero instead of throwing.
		if(trans == null)
		{
			return Vector3.zero;
		}
		var pos = trans.localPosition;
		// A negative x scale means the facility is mirrored, so the point is mirrored too:
		// localPosition (2, 1, 0) becomes (-2, 1, 0).
		if(transform.localScale.x < 0f)
		{
			pos = Vector3.Scale(pos, new Vector3(-1f, 1f, 1f));
		}
		return pos;
	}

	/// <summary>
	/// Caches the building icon sprite so Update can reveal it once its dynamic sprite has loaded.
	/// </summary>
	void Start () {
		if(m_BuildingCover != null)
		{
			Transform t = m_BuildingCover.transform.FindChild("CoverLeft/Panel/BuildingIcon");
			if(t != null)
			{
				m_BuildingIcon = t.GetComponent<exSprite>();
			}
		}
	}

	/// <summary>
	/// Restores state on load in three cases: construction started or awaiting the completion tap,
	/// cooking in progress with a queued item, or idle.
	/// </summary>
	public void StartSet(){
		if(m_BuildingStartTime != 0 || GetBuildingCompletionFlag()){
			PurchaseSet();
			ItemListParam itemList = GameController.sInstance.m_ItemList;
			ItemList searchItemList = ItemList.NONE;
			// Finds the item-table row whose ObjectName text equals this GameObject's name; the
			// last match wins, and with no match the row at ItemList.NONE's index is used.
			for(int i = 0; i < itemList.Param.Length; i++){
				if(itemList.Param[i].ObjectName.ToString() == name)
				{
					searchItemList = itemList.Param[i].ObjectName;
				}
			}
			m_BuildingTime = itemList.Param[(int)searchItemList].WaitTime;
			m_BuildingFlag = true;
			SetBuildingCover(true);
			// The hammering cat and build resume only run on the player's own island; a finished
			// build waiting for its tap is not resumed.
			if(!FriendIslandController.In())
			{
				m_BuildingCat.SetHammerAnimation();
				if(!GetBuildingCompletionFlag())
				{
					CatController.ResumeBuild(gameObject);
				}
			}
		}else if(m_CookingStartTime != 0 && m_WaitItemList.Count > 0){
			// Re-enables every child, since PurchaseSet hides most of them while building.
			foreach(Transform trans in transform){
				trans.gameObject.SetActive(true);
			}
			m_ThisSprite.SetSprite(m_ThisSprite.atlas, m_ThisSprite.atlas.GetIndexByName(m_SpriteName), false);
			StopWorking();
			StopWorkingCat();
			ItemListParam itemList = GameController.sInstance.m_ItemList;
			// Rebuilds the wait times from the restored queue, choosing NewWaitTime when this
			// facility is the item's new facility; one time is added per queued item, so index 0
			// exists below.
			for(int i = 0; i < m_WaitItemList.Count; i++)
			{
				if(itemList.Param[(int)GetWaitItemList()[i]].NewFacilityId == m_ProcessingFacilityId)
				{
					m_WaitTimeList.Add(itemList.Param[(int)GetWaitItemList()[i]].NewWaitTime);
				}else{
					m_WaitTimeList.Add(itemList.Param[(int)GetWaitItemList()[i]].WaitTime);
				}
			}
			m_WaitTime =  m_WaitTimeList[0];
			m_CountDownStartFlag = true;
			SetBuildingCover(false);
			if(FriendIslandController.In())
			{
				m_WaitingChara = null;
			}else{
				// The cat that was working here is recovered from CatController and stored so it
				// can be released when work ends.
				Character chara = CatController.ResumeFacility(gameObject);
				m_WaitingChara = chara;
			}
			// Puts the cat straight at the work point and starts the work animations instead of
			// replaying the run in.
			StopRunAnimation();
		}else{
			foreach(Transform trans in transform){
				trans.gameObject.SetActive(true);
			}
			SpriteUtility.SetSpriteFromName(m_ThisSprite, m_SpriteName, ItemMaterialType.Default);
			StopWorking();
			StopWorkingCat();
			SetBuildingCover(false);
		}
	}
	
	//==============================================================
	// Update
	//==============================================================
	void Update(){
		// Shows the building icon only after its dynamic atlas load finishes, notifying
		// DynamicSpriteManager first.
		if(m_BuildingCover != null && m_BuildingIcon != null && m_BuildingCover.activeInHierarchy && m_BuildingIcon.IsLoadComplete())
		{
			DynamicSpriteManager.NotifyBlitComplete(m_BuildingIcon);
			m_BuildingIcon.renderer.enabled = true;
		}

		// Same reveal for each active completion icon; every slot in m_CompletionItem must be
		// assigned or this loop throws.
		foreach(exSprite item in m_CompletionItem)
		{
			if(item.enabled == true && item.gameObject.activeInHierarchy)
			{
				if(item.IsLoadComplete())
				{
					DynamicSpriteManager.NotifyBlitComplete(item);
					item.renderer.enabled = true;
				}
			}
		}

		// On a friend's island only sprite loading is handled; timers and movement stay paused.
		if(FriendIslandController.In())
		{
			return;
		}

		if(m_CountDownStartFlag){
			ItemCountDown();
		}
		if(m_BuildingFlag){
			BuildingCountDown();
		}
		if(m_GoRunFlag){
			if(m_FrontFlag)
			{
				LoopRunFrontAnimation();
			}else{
				LoopRunBackAnimation();
			}
			float deltaTime = Time.deltaTime;
			// With speed 4, a 0.02 s frame and 0.1 remaining, frames move 0.08 then 0.02; the
			// third frame moves 0 and sees m_Remain at 0, because the check runs before the
			// subtraction.
			float d = Mathf.Min(m_Remain, m_Speed * deltaTime);
			m_FromPosition = (m_FromPosition + m_MoveNormalized * d);
			m_FacilityChara.transform.localPosition = m_FromPosition;
			if(m_Remain <= 0f){
				// If something is queued the cat starts working; otherwise it turns back at once
				// through FinishWorkingCat.
				if(IsBaking)
				{
					StopRunAnimation();
				}else{
					FinishWorkingCat();
					m_GoRunFlag = false;
				}
			}
			m_Remain -= d;
		}

		if(m_BackRunFlag){
			if(m_FrontFlag)
			{
				LoopWalkAnimation();
			}else{
				LoopBackWalkAnimation();
			}
			float deltaTime = Time.deltaTime;
			float d = Mathf.Min(m_Remain, m_Speed * deltaTime);
			m_FromPosition = (m_FromPosition + m_MoveNormalized * d);
			m_FacilityChara.transform.localPosition = m_FromPosition;
			// On arrival back at the start the cat is released, unless new items were queued
			// meanwhile, in which case it runs back to work.
			if(m_Remain <= 0){
				if(!IsBaking)
				{
					FinishGoBack();
				}else{
					PlayWalkAnimation(m_WaitingChara);
					m_BackRunFlag = false;
				}
			}
			m_Remain -= d;
		}
	}
	
	//==============================================================
	// メイン画面でタップ
	//==============================================================
	public void OnTap(){
		// A finished build waiting for its tap takes priority; otherwise the menu opens when no
		// finished items are shown, and each further tap collects one item.
		if(CheckBuildingCompletionFlag())
		{
			CheckCompletion();
		}else if(GetCompletionItemCount() == 0){
			SetFacilityUI();
		}else{
			GetCompletionItem();
		}
	}

	/// <summary>
	/// SetItemMenu must run before UIController.SetFacility so the UI sees the current menu.
	/// </summary>
	private void SetFacilityUI(){
		SetItemMenu();
		UIController.SetFacility(this);
		// Tutorial speeches are gated by prefs flags that are set right after showing, so each
		// flag lets its speech appear once.
		if(PrefsAccessor.GetMovePancakeFinish() == false)
		{
			GetFacilityInfoInItemList getInfo = new GetFacilityInfoInItemList(ItemList.PANCAKESHOP);
			if(m_ProcessingFacilityId == getInfo.GetFacilityId())
			{
				TutorialController.SpeechCallBack buttonAction = (GameObject obj)=>{
					GameObject.Destroy(obj);
				};
				TutorialController.sInstance.SetSpeech(TutorialController.sInstance.m_SpeechCat, buttonAction, "SPEECH23", 0f, "PANCAKE", "PANCAKESHOP", string.Empty);
				PrefsAccessor.SetMovePancakeFinish(true);
			}
		}
		if(PrefsAccessor.GetMoveBreadFinish() == false)
		{
			GetFacilityInfoInItemList getInfo = new GetFacilityInfoInItemList(ItemList.BREADFACTORY);
			if(m_ProcessingFacilityId == getInfo.GetFacilityId())
			{
				TutorialController.SpeechCallBack buttonAction = (GameObject obj)=>{
					GameObject.Destroy(obj);
				};
				TutorialController.sInstance.SetSpeech(TutorialController.sInstance.m_SpeechCat, buttonAction, "SPEECH24", 0f, "BREAD", "ANKOBREAD", "BREADFACTORY");
				PrefsAccessor.SetMoveBreadFinish(true);
			}
		}
		if(PrefsAccessor.GetMovePancakeFinish() == false)
		{
			GetFacilityInfoInItemList getInfo = new GetFacilityInfoInItemList(ItemList.SANDWICHFACTORY);
			if(m_ProcessingFacilityId == getInfo.GetFacilityId())
			{
				TutorialController.SpeechCallBack buttonAction = (GameObject obj)=>{
					GameObject.Destroy(obj);
				};
				TutorialController.sInstance.SetSpeech(TutorialController.sInstance.m_SpeechCat, buttonAction, "SPEECH23", 0f, "SANDWICHES", "SANDWICHFACTORY", string.Empty);
				PrefsAccessor.SetMovePancakeFinish(true);
			}
		}

		//チュートリアル:ルアー紛失
		if (!TutorialController.IsTutorialEnd("FishingLostBait"))
		{
			// The lost-bait tutorial reacts only while that tutorial is unfinished and this is the
			// bait factory.
			GetFacilityInfoInItemList getInfo = new GetFacilityInfoInItemList(ItemList.FISHBAITFACTORY);
			if (m_ProcessingFacilityId == getInfo.GetFacilityId())
			{
				Tutorial_FishingLostBait.OnTapBaitFactory();
			}
		}

		//チュートリアル:ルアー作る
		{
			// The bait-making tutorial hook is called on every bait factory tap; no completion
			// check is made here.
			GetFacilityInfoInItemList getInfo = new GetFacilityInfoInItemList(ItemList.FISHBAITFACTORY);
			if (m_ProcessingFacilityId == getInfo.GetFacilityId())
			{
				Tutorial_FishingCreateBait.OnTapBaitFactory();
			}
		}

		// Only reacts once the jewelry studio UI has been closed during the explore tutorial.
		if ( !TutorialController.IsTutorialEnd("LetsExplorer") && Tutorial_LetsExplorer.IsOnCloseJewelryStudioUI())
		{
			Tutorial_LetsExplorer.OnTapCreateScoop();
		}
	}

	public bool IsBaitFactory()
	{
		GetFacilityInfoInItemList getInfo = new GetFacilityInfoInItemList(ItemList.FISHBAITFACTORY);
		if(m_ProcessingFacilityId == getInfo.GetFacilityId())
		{
			return true;
		}
		return false;
	}
	
	//==============================================================
	// アイテムリスト
	//==============================================================
	public void SetItemMenu(){
		// Rebuilds the menu from scratch: every item whose FacilityId or NewFacilityId is this
		// facility, then sorted.
		m_ItemMenuList = new List<ItemList>();
		ItemListParam itemList = GameController.sInstance.m_ItemList;
		foreach(ItemList item in System.Enum.GetValues(typeof(ItemList))){
			if(item != ItemList.NONE){
				if(itemList.Param[(int)item].FacilityId == m_ProcessingFacilityId || itemList.Param[(int)item].NewFacilityId == m_ProcessingFacilityId){
					m_ItemMenuList.Add(item);
					// An item that has moved to another facility is dropped from this menu when
					// that facility exists in the scene and its manager reports neither building
					// nor awaiting its completion tap, so it is offered there instead.
					if(itemList.Param[(int)item].NewFacilityId != -1 && itemList.Param[(int)item].NewFacilityId != m_ProcessingFacilityId){
						GetFacilityInfoInFacilityId getInfo = new GetFacilityInfoInFacilityId(itemList.Param[(int)item].NewFacilityId);
						string facilityName = getInfo.GetName();
						foreach(Transform trans in GameController.GetFacilityTransforms()){
							if(trans.name == facilityName){
								ProcessingFacilityManager manager = trans.GetComponent<ProcessingFacilityManager>();
								if(manager != null && !manager.GetBuildingFlag() && !manager.GetBuildingCompletionFlag()){
									m_ItemMenuList.Remove(item);
								}
							}
						}
					}
				}
			}
		}
		m_ItemMenuList.Sort(new ItemMenuComparer());
	}
	
	private class ItemMenuComparer : Comparer<ItemList> {
		/// <summary>
		/// Orders by UnLockLevel, then ObjectId: levels 3 and 5 give -2, so the level 3 item comes
		/// first; equal levels fall back to ObjectId.
		/// </summary>
		public override int Compare(ItemList x, ItemList y) {
			ItemListParam itemList = GameController.sInstance.m_ItemList;
			if(itemList.Param[(int)x].UnLockLevel == itemList.Param[(int)y].UnLockLevel){
				return itemList.Param[(int)x].ObjectId - itemList.Param[(int)y].ObjectId;
			}
			return itemList.Param[(int)x].UnLockLevel - itemList.Param[(int)y].UnLockLevel;
		}
	}

	//==============================================================
	// アイテムの設定・カウントダウン
	//==============================================================
	public bool SetItem(int itemIndex){
		// Spends the recipe's materials, shows the shutter with what was spent and what remains,
		// and on success queues the item and starts its countdown; returns whether the materials
		// could be spent.
		ItemListParam itemList = GameController.sInstance.m_ItemList;
		bool itemSetEnable = true;
		Dictionary<ItemList, int> eraseItemList = new Dictionary<ItemList, int>();
		Dictionary<ItemList, int> existItemList = new Dictionary<ItemList, int>();

		// Ordinary recipes list up to four material slots; each is charged only while the earlier
		// ones succeeded, and a recipe must not name the same item twice because Dictionary.Add
		// throws on a repeated key.
		if(itemList.Param[itemIndex].AnyThingShopType == ShopType.NONE){
			if(itemList.Param[itemIndex].Material_0 != ItemList.NONE){
				itemSetEnable = PlayerController.AddItemCount(itemList.Param[itemIndex].Material_0, -(itemList.Param[itemIndex].MaterialCount_0));
				eraseItemList.Add(itemList.Param[itemIndex].Material_0, itemList.Param[itemIndex].MaterialCount_0);
			}
			
			if(itemSetEnable){
				if(itemList.Param[itemIndex].Material_1 != ItemList.NONE){
					itemSetEnable = PlayerController.AddItemCount(itemList.Param[itemIndex].Material_1, -(itemList.Param[itemIndex].MaterialCount_1));
					eraseItemList.Add(itemList.Param[itemIndex].Material_1, itemList.Param[itemIndex].MaterialCount_1);
				}
			}
			
			if(itemSetEnable){
				if(itemList.Param[itemIndex].Material_2 != ItemList.NONE){
					itemSetEnable = PlayerController.AddItemCount(itemList.Param[itemIndex].Material_2, -(itemList.Param[itemIndex].MaterialCount_2));
					eraseItemList.Add(itemList.Param[itemIndex].Material_2, itemList.Param[itemIndex].MaterialCount_2);
				}
			}
			
			if(itemSetEnable){
				if(itemList.Param[itemIndex].Material_3 != ItemList.NONE){
					itemSetEnable = PlayerController.AddItemCount(itemList.Param[itemIndex].Material_3, -(itemList.Param[itemIndex].MaterialCount_3));
					eraseItemList.Add(itemList.Param[itemIndex].Material_3, itemList.Param[itemIndex].MaterialCount_3);
				}
			}
		}else if(itemList.Param[itemIndex].AnyThingShopType == ShopType.FLOWER){
			// Flower-shop goods take their parts from FlowerBedSettingsUtil instead of the
			// material slots, one negative count per part.
			ItemList anythingItem = (ItemList)itemIndex;
			Dictionary<ItemList, int> flowerParts = FlowerBedSettingsUtil.I.LoadLotFloristGoods(anythingItem);
			foreach (var part in flowerParts) {
				if( itemSetEnable && part.Key != ItemList.NONE){
					itemSetEnable = PlayerController.AddItemCount(part.Key, -1 * part.Value);
					eraseItemList.Add(part.Key, part.Value);
				}
			}
		}
		
		// Collects each menu item the player can currently make, by level and, for bait, by
		// fishing unlock, with its current stock for the shutter.
		for(int i = 0; i < m_ItemMenuList.Count; i++){
			if(itemList.Param[(int)m_ItemMenuList[i]].UnLockLevel <= PlayerController.GetLevel() && FishingController.IsUnlockBait(m_ItemMenuList[i])){ //レベルを満たしているかつ、釣りのアイテムだったら釣りレベルも満たしているか
				existItemList.Add(m_ItemMenuList[i], PlayerController.GetItemCount(m_ItemMenuList[i]));
			}
		}
		ShutterNormalManager.sInstance.SetInnerShutter(eraseItemList, existItemList);
		
		if(itemSetEnable){
			// The cooking stamp is taken only when the queue was empty; a busy facility keeps
			// timing its head item.
			if(m_WaitItemList.Count == 0)
			{
				m_CookingStartTime = GameController.GetNowTime();
			}
			m_WaitItemList.Add((ItemList)itemIndex);
			UIController.SetFacilityReserve(m_WaitItemList, this);

			if(itemList.Param[itemIndex].NewFacilityId == m_ProcessingFacilityId){
				m_WaitTimeList.Add(itemList.Param[itemIndex].NewWaitTime);
			}else{
				m_WaitTimeList.Add(itemList.Param[itemIndex].WaitTime);
			}
			// Re-reads the head time each call, so adding to a busy queue leaves the current
			// countdown unchanged.
			m_WaitTime = m_WaitTimeList[0];
			m_CountDownStartFlag = true;

			return true;
		}else{
			return false;
		}
	}
	
	/// <summary>
	/// Returns the live queue, not a copy; callers that modify it must keep m_WaitTimeList aligned.
	/// </summary>
	public List<ItemList> GetWaitItemList(){
		return m_WaitItemList;
	}
	public void AddWaitItemList(int framecount, ItemList item){
		// Caps the queue at 9 entries; the index must lie between 0 and Count or Insert throws.
		if(m_WaitItemList.Count < 9)
		{
			m_WaitItemList.Insert(framecount, item);
		}
	}

	public void ItemCountDown(){
		// Elapsed time since the cooking stamp; a negative value means the clock went backwards,
		// so the stamp is reset to now.
		m_DeltaTime = GameController.GetDiffTime(m_CookingStartTime);
		m_FixedTime = GameController.GetDiffTime(m_CookingStartTime);
		if(m_DeltaTime < 0){
			m_CookingStartTime = GameController.GetNowTime();
		}
		// Completes the head item when its time has elapsed or a time skip was requested.
		if(m_DeltaTime >= m_WaitTime || m_ShortTimeFlag){
			m_CountDownStartFlag = false;
			m_DeltaTime = 0;
			// Tells the ruby dialog its timer has finished.
			UseRubyDialog dialog = UIController.GetDialog<UseRubyDialog>("DialogUseRuby");
			dialog.m_FinishTimerFlag = true;
			SetCompletionItem(m_WaitItemList[0]);
			m_WaitItemList.Remove(m_WaitItemList[0]);
			UIController.SetFacilityReserve(m_WaitItemList, this);
			m_WaitTimeList.Remove(m_WaitTimeList[0]);
			// When the last entry is done the cat finishes and heads back.
			if(m_WaitTimeList.Count == 0)
			{
				FinishWorkingCat();
			}
			if(m_WaitItemList.Count > 0 && m_WaitTimeList.Count > 0){
				m_CountDownStartFlag = true;
				// The next start is the previous start plus the finished wait, scaled by
				// 10,000,000 per second, so overshoot carries over: start T with a 30 s wait makes
				// the next item start at T plus 30 s. A skip restarts from now instead.
				m_CookingStartTime = m_ShortTimeFlag ? GameController.GetNowTime() : (m_CookingStartTime + (long)(m_WaitTime * 1000 * 1000 * 10));
				m_WaitTime = m_WaitTimeList[0];
				if(!m_ShortTimeAllFlag)
				{
					m_ShortTimeFlag = false;
				}
			}else{
				m_ShortTimeFlag = false;
				m_ShortTimeAllFlag = false;
			}
		}
	}
	
	//==============================================================
	// 施設数
	//==============================================================
	public int GetFacilityCount(){
		// Both calls pass through to PlayerController with this facility id.
		return PlayerController.GetFacilityCount(m_ProcessingFacilityId);
	}
	public void AddFacilityCount(){
		PlayerController.AddFacilityCount(m_ProcessingFacilityId);
	}
	
	//==============================================================
	// 短縮時間
	//==============================================================
	public void SetShortTimeFlag() {
		// Finishes only the current head item on the next countdown tick.
		m_ShortTimeFlag = true;
	}
	/// <summary>
	/// Finishes the whole queue, one item per tick.
	/// </summary>
	public void SetShortTimeAllFlag() {
		m_ShortTimeFlag = true;
		m_ShortTimeAllFlag = true;
	}
	
	//==============================================================
	// 完成アイテムリスト
	//==============================================================
	public void SetCompletionItem(ItemList item){
		// Finished items beyond 9 are dropped, matching the nine icon slots.
		if(m_CompletionItemList.Count >= 9)
		{
			return;
		}
		m_CompletionItemList.Add(item);
		SetCompletionItemIcon();
		UIController.CloseMineFacilityUI(this);
	}

	public List<ItemList> GetCompletionItemList()
	{
		return m_CompletionItemList;
	}

	/// <summary>
	/// Hides every slot, then shows and reloads one per finished item in list order; CancelLoad
	/// stops a pending load before the slot's sprite changes.
	/// </summary>
	public void SetCompletionItemIcon(){
		for(int i = 0; i < m_CompletionItem.Length; i++){
			m_CompletionItem[i].gameObject.SetActive(false);
		}
		for(int i=0; i<m_CompletionItemList.Count; ++i)
		{
			m_CompletionItem[i].gameObject.SetActive(true);
			m_CompletionItem[i].CancelLoad();
			SpriteUtility.SetItemSprite(m_CompletionItem[i], m_CompletionItemList[i], ItemMaterialType.Default);
			m_CompletionItem[i].LoadDynamicSprite(ResourceLoader.PRIORITY.PRIORITY_FACILITY_BACKGROUND);
		}
		// With every slot filled the facility UI is closed.
		if(GetCompletionItemCount() == m_CompletionItem.Length){
			UIController.CloseFacility();
		}
	}

	private void GetCompletionItem()
	{
		ItemList itemName = m_CompletionItemList[0];
		ItemListParam.InnerClass param = GameController.sInstance.m_ItemList.Param[(int)(m_CompletionItemList[0])];
		// A FacilityItemCount of 0 or 1 still yields one item.
		int itemCount = param.FacilityItemCount > 1 ? param.FacilityItemCount : 1;
		// The item leaves the finished list only when the player can receive it; otherwise the tap
		// does nothing.
		if(PlayerController.AddItemCount(m_CompletionItemList[0], itemCount))
		{
			AchievementController.sInstance.CountUpFacility(name, itemCount);
			m_CompletionItemList.Remove(m_CompletionItemList[0]);
			SetCompletionItemIcon();
			StartCoroutine(CreateGetItem(itemName, itemCount));
			// Bait gives no experience; other items use the first inactive star, and if all stars
			// are active no experience is granted for this tap.
			if(param.ShopType != ShopType.FISHINGBAIT)
			{
				for(int i = 0; i < m_ExpStarList.Length; ++i){
					if(!m_ExpStarList[i].activeSelf){
						m_ExpStarList[i].SetActive(true);
						m_ExpStarList[i].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)param.ObjectName;
						PlayerController.AddExperience(param.ExperiencePoint);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Spawns one flying icon per received unit, 0.1 s apart.
	/// </summary>
	private IEnumerator CreateGetItem(ItemList itemName, int count){
		int i = 0;
		while(i < count){
			GameObject item = (GameObject)Instantiate(m_GetItem);
			item.transform.parent = UIController.sInstance.m_ShutterIcon;
			// Converts the first icon slot's world position to screen space, then into the UI
			// camera's world space; z is then set to 1 in the shutter's local space.
			Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(m_CompletionItem[0].transform.position);
			item.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
			item.transform.localPosition = new Vector3(item.transform.localPosition.x,item.transform.localPosition.y,1f);
			item.GetComponent<UIGetItemAnimation>().SetItemSprite(itemName);
			yield return new WaitForSeconds(0.1f);
			i++;
		}
	}

	/// <summary>
	/// Counts active icon slots rather than reading m_CompletionItemList.
	/// </summary>
	public int GetCompletionItemCount(){
		int i = 0;
		for(int j = 0; j < m_CompletionItem.Length; j++){
			if(m_CompletionItem[j].gameObject.activeSelf){
				i++;
			}
		}
		return i;
	}

	//==============================================================
	// 建築中
	//==============================================================
	public void SetBuilding(){
		// Starts construction now, with the build time from the item row matching this
		// GameObject's name, as in StartSet.
		ItemListParam itemList = GameController.sInstance.m_ItemList;
		ItemList searchItemList = ItemList.NONE;
		for(int i = 0; i < itemList.Param.Length; i++){
			if(itemList.Param[i].ObjectName.ToString() == name)
			{
				searchItemList = itemList.Param[i].ObjectName;
			}
		}
		m_BuildingStartTime = GameController.GetNowTime();
		m_BuildingTime = itemList.Param[(int)searchItemList].WaitTime;
		m_BuildingFlag = true;
	}
	
	/// <summary>
	/// Same timing rule as ItemCountDown, applied to construction: a negative elapsed time resets
	/// the start to now.
	/// </summary>
	private void BuildingCountDown(){
		m_BuildingDeltaTime = GameController.GetDiffTime(m_BuildingStartTime);
		m_BuildingFixedTime = GameController.GetDiffTime(m_BuildingStartTime);
		if(m_BuildingDeltaTime < 0){
			m_BuildingStartTime = GameController.GetNowTime();
		}
		if(m_BuildingDeltaTime >= m_BuildingTime){
			BuildingCompletion();
		}
	}
	
	//==============================================================
	// 建築中の残り時間
	//==============================================================
	public int GetBuildingRemainingTime(){
		// Truncates to int; 0 when not building. For a 600 s build with 250.7 s elapsed it returns
		// 349.
		int remainingTime = 0;
		if(m_BuildingFlag){
			remainingTime = (int)(m_BuildingTime - m_BuildingFixedTime);
		}
		return remainingTime;
	}
	
	//==============================================================
	// 残り時間
	//==============================================================
	public int GetRemainingTime(){
		// Adds every queued wait time in full, truncating each: 30.5 and 60 give 90.
		int remainingTime = 0;
		if(m_WaitTimeList.Count > 0){
			for(int i = 0; i < m_WaitTimeList.Count; i++){
				remainingTime += (int)m_WaitTimeList[i];
			}
		}
		return remainingTime;
	}

	//==============================================================
	// 時間経過
	//==============================================================
	public void SkipTime(){
		// Moves the build start back by the whole build time so the next BuildingCountDown
		// completes it.
		if(!m_BuildingFlag){
			return ;
		}
		m_BuildingStartTime = GameController.GetNowTime () - ((long)m_BuildingTime * 10000000);
	}

	/// <summary>
	/// Sends the ruby-skip action log: for a building, one entry under the building's name; for
	/// cooking, the head item, or with isSkipAll one entry per distinct queued item.
	/// </summary>
	public void SendSkipTimeActionLog(bool isSkipAll, string useRuby, UseRubyType useRubyType)
	{
		if(!m_BuildingFlag){
			if (isSkipAll) // まとめて完成
			{
				List<ItemList> itemlist = new List<ItemList>();
				List<int> counts = new List<int>();
				List<int> rubyCounts = new List<int>();
				// Groups by item, using the wait time at the same index: queue A(30), A(60), B(10)
				// sends A with count 2 and rubies for 30 plus 60, and B with count 1. Entries with
				// no item or a time under 1 are skipped.
				for (int i = 0; i < m_WaitItemList.Count; i++)
				{
					ItemList item = m_WaitItemList[i];
					if (item == ItemList.NONE)
					{
						continue;
					}
					float time = m_WaitTimeList[i];
					if (((int)time) <= 0)
					{
						continue;
					}
					bool isExist = false;
					for (int j = 0; j < itemlist.Count; j++)
					{
						ItemList target = itemlist[j];
						if (target == item)
						{
							counts[j] = counts[j] + 1;
							rubyCounts[j] = rubyCounts[j] + GameController.getShortageRubyCount((long)time);
							isExist = true;
							break;
						}
					}
					if (!isExist)
					{
						itemlist.Add(item);
						counts.Add(1);
						rubyCounts.Add(GameController.getShortageRubyCount((long)time));
					}
				}
				for (int i = 0; i < itemlist.Count; i++)
				{
					SendLog(itemlist[i], rubyCounts[i].ToString(), counts[i], useRubyType);
				}
			}
			else
			{
				// Single skip logs only the head item with the ruby amount passed in.
				ItemList item = m_WaitItemList[0];
				if (item != ItemList.NONE)
				{
					SendLog(item, useRuby, 1, useRubyType);
				}
			}
		}
		else
		{
			SendLog(ItemList.NONE, useRuby, 1, useRubyType);
		}
	}

	/// <summary>
	/// For an item, logs its enum text and this facility's name; for a building, uses the
	/// GameObject name and leaves the machine name empty.
	/// </summary>
	private void SendLog(ItemList itemList, string useRuby, int count, UseRubyType useRubyType)
	{
		UseRubyType type = useRubyType;
		string itemName = string.Empty;
		string machineName = string.Empty;
		if (itemList != ItemList.NONE)
		{
			itemName = itemList.ToString();
			GetFacilityInfoInFacilityId getId = new GetFacilityInfoInFacilityId(m_ProcessingFacilityId);
			machineName = getId.GetName();
		}
		else
		{
			itemName = name;
		}
		WebRequest.sInstance.sendSkiptimeActionLog(type.ToString(), itemName, machineName, count, useRuby);
	}

	public void SendAddFacilityCountActionLog(string useRuby)
	{
		GetFacilityInfoInFacilityId getId = new GetFacilityInfoInFacilityId(m_ProcessingFacilityId);
		string machineName = getId.GetName();
		// Reports the count the facility will have after this purchase, hence the plus one.
		int facilityCount = PlayerController.sInstance.m_FacilityCount[m_ProcessingFacilityId] + 1;
		WebRequest.sInstance.sendAddFacillityCountActionLog(machineName, facilityCount, useRuby);
	}
	
	//==============================================================
	// 完成
	//==============================================================
	private void BuildingCompletion(){
		// Construction is done but the facility stays covered, now showing the present state,
		// until the player taps it.
		m_BuildingDeltaTime = 0;
		m_BuildingFixedTime = 0;
		m_BuildingFlag = false;
		m_BuildingCompletionFlag = true;
		SetBuildingCover(true, true);
		TutorialController.OnBuildCompletion(Tutorial.BuildingType.FACILITY);
	}

	public bool CheckBuildingCompletionFlag(){
		return m_BuildingCompletionFlag;
	}

	private void CheckCompletion(){
		ItemListParam itemList = GameController.sInstance.m_ItemList;
		// The GameObject name must parse as an ItemList member or Enum.Parse throws; the reward is
		// ten times the row's experience.
		ItemList searchItemList = (ItemList)System.Enum.Parse(typeof(ItemList),name);
		PlayerController.AddExperience(itemList.Param[(int)searchItemList].ExperiencePoint * 10);
		m_BuildingCompletionFlag = false;
		StartCoroutine(OpenFacility());
	}

	//==============================================================
	// 施設解放
	//==============================================================
	private IEnumerator OpenFacility()
	{
		// Reveal sequence: touch is disabled, the camera moves in and the effect plays for 5 s,
		// the facility is swapped to its normal state, then after 2 more seconds touch and effects
		// are restored.
		TutorialController.OnStartEffect();
		TouchController.m_TouchableFlag = false;
		// 解放施設にカメラを移動し拡大
		TutorialController.sInstance.SetMoveCamera(transform.position + new Vector3(0, 3.5f, 0), 8.0f);
		UIController.sInstance.ShowClackerParticle (null);
		// Pulls the facility 300 units toward the camera for the effect; the matching +300 below
		// restores it.
		transform.localPosition += new Vector3(0f, 0f, -300f);
		// 開閉演出を出現させる
		GameObject effect = (GameObject)Instantiate(GameController.sInstance.m_OpenEffectsPrefab);
		effect.transform.parent = transform;
		effect.transform.position = transform.position + new Vector3(0, 3, 3);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);
		// 演出終了まで待つ
		yield return new WaitForSeconds(5);
		// 施設に貼り付いてる白いカバーを外す
		SetBuildingCover(false);
		// 施設を通常テクスチャーに置き換える
		m_ThisSprite.SetSprite(m_ThisSprite.atlas, m_ThisSprite.atlas.GetIndexByName(m_SpriteName), false);
		// 子オブジェクトのコライダーをアクティブにする
		ChildObjectAllActive();
		// アイテム完成アイコンを全てオフ
		for(int i = 0; i < m_CompletionItem.Length; i++){
			m_CompletionItem[i].gameObject.SetActive(false);
		}
		// 猫を戻す
		StopWorking();
		StopWorkingCat();
		transform.localPosition += new Vector3(0f, 0f, 300f);
		UIController.InstantiateParticle(UIController.sInstance.m_ColorfulStarParticle, transform, new Vector3(0, 0, 5.0f), 1.5f);
		// Hides only the first child named Bg so the rest of the effect can finish.
		foreach (Transform child in effect.transform) 
		{
			if (child.name == "Bg")
			{
				child.gameObject.SetActive (false);
				break;
			}
		}
		yield return new WaitForSeconds(2f);
		UIController.sInstance.HideClackerParticle ();
		TouchController.m_TouchableFlag = true;
		Destroy(effect);
		TutorialController.OnStopEffect();
	}

	//==============================================================
	// 加工中 猫 アニメーション
	//==============================================================
	private void StartWorking(){
		// Shows the cat at the work point, then sets facing, work objects and animations.
		m_FacilityChara.gameObject.SetActive(true);
		m_FacilityChara.AllMaterialActiveOnOff(true);
		m_FacilityChara.transform.localPosition = m_WorkPoint.localPosition;
		SetWorkingCat();
		SetWorking();
		SetWorkingAnimation();
	}

	/// <summary>
	/// m_WorkObjects show during work and m_WorkNonActiveObjects hide; StopWorking reverses both.
	/// </summary>
	private void SetWorking(){
		for(int i = 0; i < m_WorkObjects.Count; i++){
			m_WorkObjects[i].SetActive(true);
		}
		for(int i = 0; i < m_WorkNonActiveObjects.Count; i++){
			m_WorkNonActiveObjects[i].SetActive(false);
		}
	}
	private void StopWorking(){
		for(int i = 0; i < m_WorkObjects.Count; i++){
			m_WorkObjects[i].SetActive(false);
		}
		for(int i = 0; i < m_WorkNonActiveObjects.Count; i++){
			m_WorkNonActiveObjects[i].SetActive(true);
		}
	}

	private void SetWorkingCat(){
		ObjectManager objectManager = GetComponent<ObjectManager>();
		
		// Picks the cat's facing from the facility id group and its turn state; ids not listed
		// keep the current flip.
		switch(m_ProcessingFacilityId){
		case 0:
		case 1:
		case 3:
		case 4:
		case 5:
		case 6:
		case 7:
		case 8:
		case 9:
		case 10:
		case 11:
		case 13:
		case 14:
		case 15:
		case 16:
		case 17:
		case 18:
		case 22:
			if(objectManager.TurnFlag)
			{
				LFlip();
			}
			else
			{
				RFlip();
			}
			break;
		case 2:
		case 12:
		case 19:
		case 20:
			if(objectManager.TurnFlag)
			{
				RFlip();
			}
			else
			{
				LFlip();
			}
			break;
		}

		m_FacilityChara.PlayAnimation(m_ProcessingFacilityId);
		Debug.Log("m_ProcessingFacilityId:" + m_ProcessingFacilityId);
		if(m_BaseAnimation != null)
		{
			m_BaseAnimation.PlayDefault();
		}
		if(m_BaseAnimation2 != null)
		{
			m_BaseAnimation2.PlayDefault();
		}
	}
	private void StopWorkingCat(){
		m_FacilityChara.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clip-name suffix chosen by the facility's turn state, used by SetWorkingAnimation and
	/// ObjectTurn.
	/// </summary>
	private string _GetAnimePostfix()
	{
		return GetComponent<ObjectManager>().TurnFlag ? "_animation___turn" : "_animation";
	}
	
	/// <summary>
	/// Plays each object's clip named after the object plus the suffix, for example a turned object
	/// uses its name followed by "_animation___turn".
	/// </summary>
	private void SetWorkingAnimation(){
		// 回転中なら回転アニメ、否なら通常アニメ。遅延するのでStartからFixedUpdateの間で処理
		string postfix = _GetAnimePostfix();

		foreach(var anime in m_AnimationObjects)
		{
			_PlayAndReset(anime, anime.name + postfix);
		}
	}
	
	private void StopWorkingAnimation(){
		foreach(var anime in m_AnimationObjects)
		{
			anime.Stop();
		}
	}

	/// <summary>
	/// Objects without the requested clip are left as they are.
	/// </summary>
	private void _PlayAndReset(Animation anime, string clipName)
	{
		var clip = anime.GetClip(clipName);
		// リソースがなければ何もしない
		if(clip == null)
		{
			return;
		}
		// 一応、TransformまでSampleしておく
		anime.clip = clip;
		// Without a ReStartAnimation component the clip is rewound to time 0; with one, that
		// component prepares the restart.
		var restart = anime.GetComponent<ReStartAnimation>();
		if(restart == null)
		{
			// アニメをリセットする
			anime[clipName].time = 0;
		}else{
			restart.PreStart(clipName);
		}
		anime.Play(clipName);
		// Sample applies the first pose at once, before the next frame's update.
		anime.Sample();
		m_FacilityChara.PlayAnimation(m_ProcessingFacilityId);
	}

	/// <summary>
	/// Re-applies the turn state to the building cat and to playing work animations, then switches
	/// each child Animation's clip between its plain name and its "___turn" name.
	/// </summary>
	public void ObjectTurn()
	{
		string postfix = _GetAnimePostfix();
		m_BuildingCat.Turn();
		if(!IsBuilding)
		{
			foreach(var anime in m_AnimationObjects)
			{
				if(!anime.isPlaying)
					continue;
				_PlayAndReset(anime, anime.name + postfix);
			}
		}
		var turnFlag = GetComponent<ObjectManager>().TurnFlag;
		// Includes inactive children; a playing clip is restarted under the new name, an idle one
		// only has its pose sampled if that clip exists.
		foreach(var anime in GetComponentsInChildren<Animation>(true))
		{
			var currentClip = anime.clip;
			if(currentClip == null)
				continue;
			// 回転中ならアニメクリップ名に"___turn"を付け加えて、そうでないなら"___turn"を取る
			string animName = turnFlag ? currentClip.name + "___turn"
					: currentClip.name.Replace("___turn", string.Empty);
			// 再生中かどうかで分ける
			if(anime.isPlaying)
			{
				_PlayAndReset(anime, animName);
			}else{
				currentClip = anime.GetClip(animName);
				if(currentClip != null)
				{
					anime.clip = currentClip;
					anime.Sample();
				}
			}

		}
	}

	/// <summary>
	/// Must be called after m_AnimationObjects is filled; the array size follows its count at that
	/// moment.
	/// </summary>
	public void SetAnimationObjectsDefoultPosition()
	{
		m_AnimationObjectsDefoultPosition = new Vector3[m_AnimationObjects.Count];
		for(int i=0; i<m_AnimationObjects.Count; ++i)
		{
			m_AnimationObjectsDefoultPosition[i] = m_AnimationObjects[i].transform.localPosition;
		}
	}

	/// <summary>
	/// Re-enables every non-null sprite object listed by ObjectManager, then each object in
	/// activateWhenOpen.
	/// </summary>
	private void ChildObjectAllActive(){
		ObjectManager objectManager = GetComponent<ObjectManager>();
		if((objectManager != null)){
			for(int i = 0; i < objectManager.m_ObjectAllSprite.Count; i++){
				if(objectManager.m_ObjectAllSprite[i] != null){
					objectManager.m_ObjectAllSprite[i].gameObject.SetActive(true);
				}
			}
		}

		foreach(var obj in activateWhenOpen)
		{
			obj.SetActive(true);
		}
	}

	public bool GetBuildingFlag()
	{
		return m_BuildingFlag;
	}

	public void SetBuildingFlag(bool flag)
	{
		m_BuildingFlag = flag;
	}

	public bool GetBuildingCompletionFlag()
	{
		return m_BuildingCompletionFlag;
	}

	public void SetBuildingCompletionFlag(bool flag)
	{
		m_BuildingCompletionFlag = flag;
	}

	/// <summary>
	/// Covers the facility and hides every child except CompletionItems and BuildingCover.
	/// </summary>
	public void PurchaseSet()
	{
		SetBuildingCover(true);
		foreach(Transform trans in transform){
			if(trans.name != "CompletionItems" && trans.name != "BuildingCover"){
				trans.gameObject.SetActive(false);
			}
		}
	}

	private Character GetWaitingChara(){
		return m_WaitingChara;
	}

	/// <summary>
	/// Starts the cat's trip from the run start to the run finish point; moving right faces right,
	/// moving up uses the back-facing run.
	/// </summary>
	public void PlayWalkAnimation(Character chara){
		m_WaitingChara = chara;
		m_FacilityChara.gameObject.SetActive(true);
		m_FacilityChara.AllMaterialActiveOnOff(false);
		m_FacilityChara.transform.localPosition = m_RunStartPoint.transform.localPosition;
		m_FromPosition = m_FacilityChara.transform.localPosition;
		m_MoveNormalized = m_RunFinishPoint.transform.localPosition - m_RunStartPoint.transform.localPosition;
		if(m_MoveNormalized.x >= 0){
			RFlip();
		}else{
			LFlip();
		}
		if(m_MoveNormalized.y >= 0){
			m_FrontFlag = false;
			// Facilities 11, 15 and 19 travel by a jump coroutine; the others are moved by Update.
			if(m_ProcessingFacilityId == 11 || m_ProcessingFacilityId == 15 || m_ProcessingFacilityId == 19)
			{
				StartCoroutine(JumpFrontAnimation()); //任意のタイミングで開始する
			}else{
				LoopRunBackAnimation();
				// Normalises the direction and keeps the distance: a path of (3, 4) gives m_Remain
				// 5 and direction (0.6, 0.8).
				m_Remain = m_MoveNormalized.magnitude;
				m_MoveNormalized /= m_Remain;
				m_GoRunFlag = true;
			}
		}else{
			m_FrontFlag = true;
			if(m_ProcessingFacilityId == 11 || m_ProcessingFacilityId == 15 || m_ProcessingFacilityId == 19)
			{
				StartCoroutine(JumpFrontAnimation()); //任意のタイミングで開始する
			}else{
				LoopRunFrontAnimation();
				m_Remain = m_MoveNormalized.magnitude;
				m_MoveNormalized /= m_Remain;
				m_GoRunFlag = true;
			}
		}
	}

	/// <summary>
	/// Stops the run and starts the work state at the work point.
	/// </summary>
	public void StopRunAnimation(){
		m_GoRunFlag = false;
		StartWorking();
	}

	/// <summary>
	/// Stops all work visuals, clears the cooking stamp and sends the cat back from its current
	/// spot to the run start, reversing the inbound direction.
	/// </summary>
	private void FinishWorkingCat(){
		StopWorking();
		StopWorkingAnimation();
		if(m_BaseAnimation != null){
			m_BaseAnimation.Stop();
			m_BaseAnimation.SetDefaultSprite();
		}
		if(m_BaseAnimation2 != null){
			m_BaseAnimation2.Stop();
			m_BaseAnimation2.SetDefaultSprite();
		}
		m_CookingStartTime = 0;
		m_FacilityChara.AllMaterialActiveOnOff(false);
		m_FromPosition = m_FacilityChara.transform.localPosition;
		m_MoveNormalized = m_RunStartPoint.transform.localPosition - m_RunFinishPoint.transform.localPosition;
		if(m_MoveNormalized.x >= 0){
			RFlip();
		}else{
			LFlip();
		}
		if(m_MoveNormalized.y >= 0){
			m_FrontFlag = false;
			if(m_ProcessingFacilityId == 11 || m_ProcessingFacilityId == 15 || m_ProcessingFacilityId == 19)
			{
				StartCoroutine(JumpFrontStandUpToBackJumpAnimation());//任意のタイミングで開始する
			}
		}else{
			m_FrontFlag = true;
			if(m_ProcessingFacilityId == 11 || m_ProcessingFacilityId == 15 || m_ProcessingFacilityId == 19)
			{
				StartCoroutine(JumpFrontStandUpToBackJumpAnimation());//任意のタイミングで開始する
			}
		}
		// Non-jump facilities walk back through Update; jump facilities return inside the
		// coroutine started above.
		if(m_ProcessingFacilityId != 11 && m_ProcessingFacilityId != 15 && m_ProcessingFacilityId != 19)
		{
			m_Remain = m_MoveNormalized.magnitude;
			m_MoveNormalized /= m_Remain;
			m_BackRunFlag = true;
		}
	}

	/// <summary>
	/// Snaps the cat to the run start, hides it and releases the waiting character.
	/// </summary>
	private void FinishGoBack(){
		m_BackRunFlag = false;
		m_FacilityChara.transform.localPosition = m_RunStartPoint.transform.localPosition;
		StopWorkingCat();
		if(GetWaitingChara() != null){
			GetWaitingChara().EndFacilityWorking();
		}
	}

	// 遊びに来た用
	private void LoopRunBackAnimation(){
		if(!m_FacilityChara.m_ThisAnimation.IsPlaying("runBack")) m_FacilityChara.m_ThisAnimation.Play("runBack");
	}
	private void LoopRunFrontAnimation(){
		if(!m_FacilityChara.m_ThisAnimation.IsPlaying("runFlont")) m_FacilityChara.m_ThisAnimation.Play("runFlont");
	}
	/// <summary>
	/// Jump in three stages: take-off clip "1", an airborne clip "2" that moves the cat along a
	/// curve from start to finish lifted at the midpoint by Character.JumpVector times
	/// m_JumpVecter, then work starts.
	/// </summary>
	private IEnumerator JumpFrontAnimation(){
		var bezier = new Bezier2(
			m_RunStartPoint.transform.localPosition,
			((m_RunStartPoint.transform.localPosition + m_RunFinishPoint.transform.localPosition) * 0.5f) + (Character.JumpVector * m_JumpVecter),
			m_RunFinishPoint.transform.localPosition);
		// Uses "jumpfront" when the start is not lower than the finish, else "jumpback";
		// facilities 11 and 15 always use "jumpfront".
		string animName = m_RunStartPoint.transform.localPosition.y - m_RunFinishPoint.transform.localPosition.y >= 0 ? "jumpfront" : "jumpback";
		switch(m_ProcessingFacilityId)
		{
		case 11: case 15: animName = "jumpfront"; break;
		}
		m_FacilityChara.m_ThisAnimation.Play(animName + "1");
		while(m_FacilityChara.m_ThisAnimation.IsPlaying(animName + "1"))
		{
			yield return null;
		}
		m_FacilityChara.m_ThisAnimation.Play(animName + "2");
		var time = m_FacilityChara.m_ThisAnimation.GetCurrentAnimation().length;
		var t = 0f;
		while(m_FacilityChara.m_ThisAnimation.IsPlaying(animName + "2"))
		{
			// Progress is elapsed time over the clip length, clamped to 0..1, so the cat reaches
			// the end even if the clip runs long.
			var a = Mathf.Clamp01(t / time);
			m_FacilityChara.transform.localPosition = bezier.GetPointAtTime(a);
			t += Time.deltaTime;
			yield return null;
		}
		StartWorking();
	}

	/// <summary>
	/// Return jump: starts at the work point shifted by m_NewWorkPoint, lands on the run start,
	/// plays a landing clip "3", then releases the cat through FinishGoBack.
	/// </summary>
	private IEnumerator JumpFrontStandUpToBackJumpAnimation(){
		var newWorkPoint = m_WorkPoint.localPosition + m_NewWorkPoint;
		var bezier = new Bezier2(
			newWorkPoint, 
			((newWorkPoint + m_RunFinishPoint.transform.localPosition) * 0.5f) + (Character.JumpVector * m_JumpVecter),
			m_RunStartPoint.transform.localPosition);
		// Direction choice is the reverse of the outbound jump; facilities 11 and 15 always use
		// "jumpback".
		var animName = m_RunStartPoint.transform.localPosition.y - m_RunFinishPoint.transform.localPosition.y >= 0 ? "jumpback" : "jumpfront";
		switch(m_ProcessingFacilityId)
		{
		case 11: case 15: animName = "jumpback"; break;
		}
		m_FacilityChara.transform.localPosition = newWorkPoint;
		m_FacilityChara.m_ThisAnimation.Play(animName + "1");

		while(m_FacilityChara.m_ThisAnimation.IsPlaying(animName + "1")){
			yield return null;
		}
		m_FacilityChara.m_ThisAnimation.Play(animName + "2");
		var time = m_FacilityChara.m_ThisAnimation.GetCurrentAnimation().length;
		var t = 0f;
		while(m_FacilityChara.m_ThisAnimation.IsPlaying(animName + "2")){
			var a = Mathf.Clamp01(t / time);
			m_FacilityChara.transform.localPosition = bezier.GetPointAtTime(a);
			t += Time.deltaTime;
			yield return null;
		}
		m_FacilityChara.m_ThisAnimation.Play(animName + "3");
		while(m_FacilityChara.m_ThisAnimation.IsPlaying(animName + "3")){
			yield return null;
		}

		FinishGoBack();
	}

	// 帰っていく用
	private void LoopWalkAnimation(){
		if(!m_FacilityChara.m_ThisAnimation.IsPlaying("walk")) m_FacilityChara.m_ThisAnimation.Play("walk");
	}
	private void LoopBackWalkAnimation(){
		if(!m_FacilityChara.m_ThisAnimation.IsPlaying("backwalk")) m_FacilityChara.m_ThisAnimation.Play("backwalk");
	}

	private void RFlip()
	{
		_SetFlip(1f);
	}
	private void LFlip()
	{
		_SetFlip(-1f);
	}

	/// <summary>
	/// Sets each child sprite's x scale to the given sign while keeping its size, so repeated flips
	/// never shrink it.
	/// </summary>
	private void _SetFlip(float xScale)
	{
		foreach(var spr in m_FacilityChara.GetComponentsInChildren<exSprite>())
		{
			var scale = spr.scale;
			spr.scale = new Vector2(xScale * Mathf.Abs(scale.x), scale.y);
		}
	}

	private void StopAnimation(){
		m_FacilityChara.m_ThisAnimation.Stop();
	}

	/// <summary>
	/// -1 when the facility is turned, else 1; used to mirror the facility sprite's scale.
	/// </summary>
	private float _GetXScale()
	{
		var om = GetComponent<ObjectManager>();
		return om.TurnFlag ? -1f : 1f;
	}

	/// <summary>
	/// Shows or hides the cover; isPresent swaps the cat and building markers for the present
	/// marker, and the cover, Cat, isBuilding and isPresent children must all exist when the cover
	/// is set.
	/// </summary>
	public void SetBuildingCover(bool visibility, bool isPresent = false)
	{
		if(m_BuildingCover != null)
		{
			m_BuildingCover.SetActive(visibility);
			m_BuildingCover.transform.FindChild("CoverLeft/Panel/BuildingIcon").renderer.enabled = visibility;
			m_BuildingCover.transform.FindChild("isPresent").gameObject.SetActive(isPresent);
			m_BuildingCover.transform.FindChild("Cat").gameObject.SetActive(!isPresent);
			m_BuildingCover.transform.FindChild("isBuilding").gameObject.SetActive(!isPresent);
		}

		var flip = _GetXScale();
		if(visibility)
		{
			// The covered sprite uses a fixed 0.18 scale; the uncovered one uses a per-facility
			// scale, 0.025 for id 16, 0.026 for id 24 and 0.0315 otherwise, signed by the turn
			// state.
			m_ThisSprite.scale = new Vector2(Mathf.Abs(0.18f) * flip, 0.18f);
			SpriteUtility.SetSpriteFromName(m_ThisSprite, "BuildingCoverCollider", ItemMaterialType.Default);
		}
		else
		{
			if(m_ProcessingFacilityId == 16){
				m_ThisSprite.scale = new Vector2(Mathf.Abs(0.025f) * flip, 0.025f);
			}
			else if( m_ProcessingFacilityId == 24 )
			{
				m_ThisSprite.scale = new Vector2(Mathf.Abs(0.026f) * flip, 0.026f);
			}
			else
			{
				m_ThisSprite.scale = new Vector2(Mathf.Abs(0.0315f) * flip, 0.0315f);
			}
			SpriteUtility.SetSpriteFromName(m_ThisSprite, m_SpriteName, ItemMaterialType.Default);
		}
	}

	public void SetBuildingCat()
	{
		m_BuildingCat.SetAnimationFlag();
	}
}
