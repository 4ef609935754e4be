/*
 * Keeps timed event and campaign state in static fields on a singleton component, along with a
 * table of event currency balances. Initialize publishes the instance and resets the campaign
 * fields to defaults. SetServerEventParameters then overwrites those fields from a server model
 * and refreshes the fishing signboard, shop badges, shop deco parts and point-event counters.
 * Every frame, Update counts the remaining-time fields down toward zero and then re-derives the
 * active flags from them, so a flag the server sent true turns false once its timer runs out. The
 * currency methods and the coroutine starters dereference sInstance, so they need Initialize to
 * have run first.
 */
using System;
using Nyanko;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Ionic.Zlib;
using ex2D;

public class EventController : EL_Singleton<EventController> {
	/// <summary>
	/// Assigned in Initialize; the static currency and UI helpers below go through it, so they
	/// throw if called before the singleton initializes.
	/// </summary>
	public static EventController sInstance;
	/// <summary>
	/// Stays null until InitCampaignParameter fills it with the default array, and is then replaced
	/// wholesale by the server array in SetServerEventParameters.
	/// </summary>
	public static int[] FISHING_EVENT_AIM_VALUE_ARRAY;
	
	// <object id, int count> イベントコインの残り枚数
	public Dictionary<int, int> m_CurrencyData = new Dictionary<int, int>();
	
	// <id, count>
	public Dictionary<string, int> m_NewCurrencyData = new Dictionary<string, int>();

	////// Coin Campaign /////////
	public static float COIN_INCREASE_MIN_RATE = 0;
	/// <summary>
	/// Both this rate and the minimum must be above zero before CheckCampaignFlag lets the coin
	/// campaign go active.
	/// </summary>
	public static float COIN_INCREASE_MAX_RATE = 0;
	/// <summary>
	/// CheckCampaignFlag recomputes this every frame, so any value written here, including the
	/// server one, only lasts until the next Update.
	/// </summary>
	public static bool IS_COIN_INCREASE_CAMPAIGN = false;
	/// <summary>
	/// Seconds left, decremented by frame time in Update; the coin campaign counts as live only
	/// while this is above zero.
	/// </summary>
	public static float CAMPAIGN_TIME_REMAINING = 0;
	/// <summary>
	/// Compared against the player level in CheckCampaignFlag; the default of 10 is restored by
	/// both reset methods.
	/// </summary>
	public static float LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN = 10;

	//// Fishing Event
	public static bool IS_FISHING_CAMPAIGN = false;
	/// <summary>
	/// Passed to FishingController.CheckFishingEventNumber whenever server parameters arrive.
	/// </summary>
	public static int FISHING_EVENT_VERSION = 1;			// デフォルトは１
	/// <summary>
	/// Counted down in Update; CheckFishingEventFlag needs it above zero and the fishing tutorial
	/// finished.
	/// </summary>
	public static float FISHING_EVENT_TIME_REMAINING = 0;		// 売り切りまでのセッション中の時間
	/// <summary>
	/// Not touched by either reset method, so it survives a campaign reset.
	/// </summary>
	public static int Fishing_Event_Score = 0;

	////// NEW YEAR ///////
	public static bool IS_ACTIVE_NEW_YEAR_DECOPARTS = false;
	////////////////////
	
	//// EVENT DECO PARTS ////
	public static bool IS_ACTIVE_SNOOPY_DECOPARTS = false;
	/// <summary>
	/// Seconds left, counted down each frame; at zero or below, CheckSnoopyDecopartsFlag also
	/// clears the coin campaign flag and hides the event currency UI.
	/// </summary>
	public static float SNOOPY_DECOPARTS_TIME_REMAINING = 0;
	/// <summary>
	/// Copied from the server and logged, but no logic in this class reads it.
	/// </summary>
	public static string SNOOPY_DECOPARTS_END_DATE = string.Empty;
	/// <summary>
	/// Null until the server supplies a list; the reset methods set it back to null.
	/// </summary>
	public static List<CampaignDecoPartsModel> SNOOPY_DECOPARTS_ITEM_LIST = null;


	/////// EVENT COIN ///////
	public static bool IS_SNOOPY_COIN_CAMPAIGN = false;
	/// <summary>
	/// Not reassigned by the reset methods or the server handler here.
	/// </summary>
	public static string SNOOPY_COIN_CAMPAIGN_END_DATE = "2015-03-09 16:00:00";
	/// <summary>
	/// Filled from the server's coin campaign id in SetServerEventParameters and zeroed on reset.
	/// </summary>
	public static int TICKET_EVENT_ID = 0;	// ticket_event_模類

	//// Funassyi EVENT DECO PARTS ////
	public static bool IS_ACTIVE_FUNASSYI_DECOPARTS = false;
	/// <summary>
	/// Counted down in Update; CheckFunassyiDecopartsFlag needs it above zero plus the level-10
	/// unlock.
	/// </summary>
	public static float FUNASSYI_DECOPARTS_TIME_REMAINING = 0;
	/// <summary>
	/// Copied from the server and logged only.
	/// </summary>
	public static string FUNASSYI_DECOPARTS_END_DATE = string.Empty;
	/// <summary>
	/// Null outside a server update; reset methods clear it.
	/// </summary>
	public static List<CampaignDecoPartsModel> FUNASSYI_DECOPARTS_ITEM_LIST = null;

	//// OrderReward Bonus Event ////
	public static FunassyiPearEventModel FUNASSYI_PEAR_EVENT = new FunassyiPearEventModel();
	/// <summary>
	/// Derived each frame purely from the remaining time below, whatever the server sent.
	/// </summary>
	public static bool IS_ORDER_REWARD_BONUS_EVENT = false;
	/// <summary>
	/// Seconds left for the order reward bonus, counted down in Update.
	/// </summary>
	public static float ORDER_REWARD_BONUS_EVENT_REMAINING = 0;
	/// <summary>
	/// Items checked by IsOrderRewardBonusEvent; null means no order qualifies.
	/// </summary>
	public static List<OrderItemModel> ORDER_REWARD_BONUS_TARGET_ITEMS = null;

	//// FlowerPoint Event ////
	public static FlowerPointEventModel FLOWER_POINT_EVENT = new FlowerPointEventModel();

	//// ExplorerPoint Event ////　@@Exploring
	public static ExplorerPointEventModel EXPLORER_POINT_EVENT = new ExplorerPointEventModel();

	//// FunassyiOrder Event ////
	public static FunassyiOrderEventModel FUNASSYIORDER_EVENT = new FunassyiOrderEventModel();

	//// ボード系イベント ////
	// ** ボード系イベント起動を起動するマスターフラグ
	public static bool IS_EVENT_BOARD_ENABLE = false;
	/// <summary>
	/// Copied from the server and cleared on reset; nothing in this class reads it.
	/// </summary>
	public static bool IS_EVENT_BALLOON_ENABLE = false;
	//////////////////////

	
	public static int[] getDefaultAimValueArray() {
		// A new five-element array is built on every call, so a reset never hands out an array
		// another caller may have changed.
		int[] dummy = {1000000000,1000000000,1000000000,1000000000,1000000000};
		return dummy;
	}
	
	/// <summary>
	/// The dictionary stores running totals keyed by the id as a string. For example, with a
	/// balance of 3 and a count of -2, lCount is 1, which overwrites the entry. When the key is
	/// absent, GetEventCurrency returned 0, so storing count equals storing lCount.
	/// </summary>
	public static void AddEventCurrency(int id, int count)
	{
		var key		= id.ToString();
		var lCount	= count + GetEventCurrency(id);

		// Updates in place when the id is known; otherwise it adds a new entry.
		if (sInstance.m_NewCurrencyData.ContainsKey(key)) sInstance.m_NewCurrencyData[key] = lCount;
		else sInstance.m_NewCurrencyData.Add(key, count);

		// Refreshes the on-screen counter for this id after the balance changes.
		UIController.SetEventCurrency(id);

		// 残り枚数、使っちゃった場合
		if (count < 0)
			AutoSave.SaveWhenNextFrame();
	}
	
	/// <summary>
	/// Reads only the new string-keyed table, so balances left in the old int-keyed table show as 0
	/// until ConvertRecord merges them.
	/// </summary>
	public static int GetEventCurrency(int id)
	{
		// Unknown ids report 0 rather than throwing.
		string key = id.ToString();
		if(sInstance.m_NewCurrencyData.ContainsKey(key))
			return sInstance.m_NewCurrencyData[key];
		else
			return 0;
	}
	
	// 使える金額がある場合はtrue
	// price:減る金額（マイナス値）
	// return:可能ならtrue　不可能ならfalse
	public static bool HasEventCurrency(int id, int price)
	{
		// price is expected as a negative delta. With a balance of 5, a price of -3 leaves 2 and
		// returns true, while -6 leaves -1 and returns false.
		string key = id.ToString();
		if(sInstance.m_NewCurrencyData.ContainsKey(key)) {
			// An id with no entry returns false even for a price of 0, because this check is never
			// reached.
			return 0 <= (sInstance.m_NewCurrencyData[key] + price);
		}
		// Reached only when the id has no entry at all.
		return false;
	}
	
	/// <summary>
	/// Replaces the old-format table with the model's data; ConvertRecord can then fold it into the
	/// new table.
	/// </summary>
	public static void SetEventCurrencyModel(EventCurrencyModel model)
	{
		sInstance.m_CurrencyData	= model.data;
	}
	
	/// <summary>
	/// Wraps the current old-format table in a fresh model for saving.
	/// </summary>
	public static EventCurrencyModel GetEventCurrencyModel()
	{
		EventCurrencyModel model	= new EventCurrencyModel();
		model.data					= sInstance.m_CurrencyData;
		return model;
	}
	
	/// <summary>
	/// Replaces the whole string-keyed balance table, discarding entries that are not in the model.
	/// </summary>
	public static void SetNewEventCurrencyModel(NewEventCurrencyModel model)
	{
		sInstance.m_NewCurrencyData	= model.data;
	}
	
	/// <summary>
	/// Wraps the live string-keyed table in a fresh model for saving.
	/// </summary>
	public static NewEventCurrencyModel GetNewEventCurrencyModel()
	{
		NewEventCurrencyModel model	= new NewEventCurrencyModel ();
		model.data					= sInstance.m_NewCurrencyData;
		
		return model;
	}
	
	// 古い形式を、新形式に変換
	public static void ConvertRecord()
	{

		// Merges old int-keyed balances into the string-keyed table. Where both have an entry for
		// an id, the existing new entry wins and the old value is dropped.
		foreach (KeyValuePair<int, int> pair in sInstance.m_CurrencyData) {
			if (!sInstance.m_NewCurrencyData.ContainsKey(pair.Key.ToString()))
				sInstance.m_NewCurrencyData.Add(pair.Key.ToString(), pair.Value);
		}

		// Emptying the old table afterwards means a second call merges nothing and saves no stale
		// data.
		sInstance.m_CurrencyData = new Dictionary<int, int>();
	}

	// イベント用のdefault引数の値を設定
	public void InitCampaignParameter() {
		// Restores every campaign field to its idle default; Initialize calls this before any
		// server data exists.
		COIN_INCREASE_MIN_RATE = 0;
		COIN_INCREASE_MAX_RATE = 0;
		IS_COIN_INCREASE_CAMPAIGN = false;
		CAMPAIGN_TIME_REMAINING = 0;
		LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN = 10;

		IS_FISHING_CAMPAIGN = false;
		FISHING_EVENT_VERSION = 1;
		FISHING_EVENT_TIME_REMAINING = 0;
		// A fresh copy of the default array, never the server array.
		FISHING_EVENT_AIM_VALUE_ARRAY = getDefaultAimValueArray(); 

		IS_ACTIVE_SNOOPY_DECOPARTS = false;
		SNOOPY_DECOPARTS_TIME_REMAINING = 0;
		SNOOPY_DECOPARTS_END_DATE = string.Empty;
		SNOOPY_DECOPARTS_ITEM_LIST = null;
		
		IS_SNOOPY_COIN_CAMPAIGN = false;
		TICKET_EVENT_ID = 0;

		IS_ACTIVE_FUNASSYI_DECOPARTS = false;
		FUNASSYI_DECOPARTS_TIME_REMAINING = 0;
		FUNASSYI_DECOPARTS_END_DATE = string.Empty;
		FUNASSYI_DECOPARTS_ITEM_LIST = null;

		// Runs after the deco-parts fields above have been cleared, so the controller sees the
		// idle state.
		CampaignDecoPartsController.CheckFunassyiDecoparts ();

		IS_ORDER_REWARD_BONUS_EVENT = false;
		ORDER_REWARD_BONUS_EVENT_REMAINING = 0;

		CampaignDecoPartsController.CheckSnoopyDecoparts();

		// Also switches off the flower bed settings flag, which lives outside this class.
		FlowerBedSettingsModel.IsEnable = false;

		ORDER_REWARD_BONUS_TARGET_ITEMS = null;

		// The event models are recreated rather than set to null, so the static checks that read
		// their remaining-time fields do not hit a null model after a reset.
		FLOWER_POINT_EVENT = new FlowerPointEventModel ();

		EXPLORER_POINT_EVENT = new ExplorerPointEventModel ();

		FUNASSYIORDER_EVENT = new FunassyiOrderEventModel ();

		FUNASSYI_PEAR_EVENT = new FunassyiPearEventModel ();

		IS_EVENT_BOARD_ENABLE = false;

		IS_EVENT_BALLOON_ENABLE = false;
	}

	// イベント用のdefault引数の値を設定
	public void ResetCampaignParameter() {
		// Same defaults as InitCampaignParameter, except that the order-event model
		// (FUNASSYIORDER_EVENT) is left as it is instead of being recreated.
		COIN_INCREASE_MIN_RATE = 0;
		COIN_INCREASE_MAX_RATE = 0;
		IS_COIN_INCREASE_CAMPAIGN = false;
		CAMPAIGN_TIME_REMAINING = 0;
		LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN = 10;

		IS_FISHING_CAMPAIGN = false;
		FISHING_EVENT_VERSION = 1;
		FISHING_EVENT_TIME_REMAINING = 0;
		FISHING_EVENT_AIM_VALUE_ARRAY = getDefaultAimValueArray(); 

		IS_ACTIVE_SNOOPY_DECOPARTS = false;
		SNOOPY_DECOPARTS_TIME_REMAINING = 0;
		SNOOPY_DECOPARTS_END_DATE = string.Empty;
		SNOOPY_DECOPARTS_ITEM_LIST = null;
		
		IS_SNOOPY_COIN_CAMPAIGN = false;
		TICKET_EVENT_ID = 0;

		IS_ACTIVE_FUNASSYI_DECOPARTS = false;
		FUNASSYI_DECOPARTS_TIME_REMAINING = 0;
		FUNASSYI_DECOPARTS_END_DATE = string.Empty;
		FUNASSYI_DECOPARTS_ITEM_LIST = null;
		
		CampaignDecoPartsController.CheckFunassyiDecoparts ();
		
		IS_ORDER_REWARD_BONUS_EVENT = false;
		ORDER_REWARD_BONUS_EVENT_REMAINING = 0;

		CampaignDecoPartsController.CheckSnoopyDecoparts();
	
		FlowerBedSettingsModel.IsEnable = false;

		ORDER_REWARD_BONUS_TARGET_ITEMS = null;

		FLOWER_POINT_EVENT = new FlowerPointEventModel ();
		
		EXPLORER_POINT_EVENT = new ExplorerPointEventModel ();

		FUNASSYI_PEAR_EVENT = new FunassyiPearEventModel ();

		IS_EVENT_BOARD_ENABLE = false;

		IS_EVENT_BALLOON_ENABLE = false;
	}
	
	// サーバから来たパラメータを代入する
	public static void SetServerEventParameters(ServerParameterModel parameters) {
		// Copies the server values into the static fields. Flags set here are recomputed by Update
		// on the next frame from the timers and player level.
		EventController.COIN_INCREASE_MIN_RATE = parameters.MIN_RATE;
		EventController.COIN_INCREASE_MAX_RATE = parameters.MAX_RATE;
		EventController.LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN = parameters.LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN;
		EventController.CAMPAIGN_TIME_REMAINING = parameters.TIME_REMAINING;
		Debug.Log("[Coin Order Event]Time Remaining:"+EventController.CAMPAIGN_TIME_REMAINING+"[sec]");
		
		EventController.IS_COIN_INCREASE_CAMPAIGN = parameters.IS_CAMPAIGN;
		EventController.IS_FISHING_CAMPAIGN = parameters.IS_FISHING_CAMPAIGN;
		EventController.FISHING_EVENT_VERSION = parameters.FISHING_EVENT_VERSION;
		EventController.FISHING_EVENT_TIME_REMAINING = parameters.FISHING_EVENT_TIME_REMAINING;
		EventController.FISHING_EVENT_AIM_VALUE_ARRAY = parameters.FISHING_EVENT_AIM_VALUE_ARRAY;

		// Lets the fishing controller act on the version number just stored.
		FishingController.CheckFishingEventNumber (FISHING_EVENT_VERSION);

		//看板エフェクト終了処理
		if (parameters.IS_FISHING_CAMPAIGN && TutorialController.IsTutorialEnd("LetsFishing"))
		{
			// The signboard handling reads the incoming server flag, not the recomputed one. With
			// fishing on and the tutorial finished, the signboard's children are shown, its
			// particles are stopped and the camera moves to it.
			Transform trans =FishingController.GetSignBoard();
			
			if(trans != null)
			{
				SignboardController ctrl = trans.GetComponent<SignboardController>();
				if(ctrl != null)
				{
					ctrl.SetEnabledAllChildren(true);

					ctrl.SetEnabledParticle(false);

					FishingController.EventMoveCamera();
				}else{
					Debug.Log ("sign is Null");
				}
			}else{
				Debug.Log("FishingController.GetSignBoard is Null");
			}
		}else{
			// In every other case the signboard's children are hidden; a missing signboard or
			// component is skipped without logging.
			Transform trans =FishingController.GetSignBoard();
			if(trans != null)
			{
				SignboardController ctrl = trans.GetComponent<SignboardController>();
				if(ctrl != null)
				{
					ctrl.SetEnabledAllChildren(false);
				}
			}
		}

		Debug.Log("[Fishing Event]Time Remaining:"+EventController.CAMPAIGN_TIME_REMAINING+"[sec]");
		
		// Moves the new-year deco parts out of season and then back into season, in that order.
		CampaignDecoPartsController.NewYearDecoPartsToNonSeason ();
		CampaignDecoPartsController.NewYearDecoPartsToSeason ();
		
		EventController.IS_ACTIVE_SNOOPY_DECOPARTS = parameters.IS_ACTIVE_SNOOPY_DECOPARTS;
		Debug.Log ("IS_ACTIVE_SNOOPY_DECOPARTS:" + EventController.IS_ACTIVE_SNOOPY_DECOPARTS);
		EventController.SNOOPY_DECOPARTS_TIME_REMAINING = parameters.SNOOPY_DECOPARTS_TIME_REMAINING;
		Debug.Log ("SNOOPY_DECOPARTS_TIME_REMAINING:" + EventController.SNOOPY_DECOPARTS_TIME_REMAINING);
		EventController.SNOOPY_DECOPARTS_END_DATE = parameters.SNOOPY_DECOPARTS_END_DATE;
		Debug.Log ("SNOOPY_DECOPARTS_END_DATE:" + EventController.SNOOPY_DECOPARTS_END_DATE);
		EventController.SNOOPY_DECOPARTS_ITEM_LIST = parameters.SNOOPY_DECOPARTS_ITEM_LIST;
		
		EventController.IS_SNOOPY_COIN_CAMPAIGN = parameters.IS_SNOOPY_COIN_CAMPAIGN;
		Debug.Log ("IS_SNOOPY_COIN_CAMPAIGN:" + EventController.IS_SNOOPY_COIN_CAMPAIGN);
		EventController.TICKET_EVENT_ID = parameters.SNOOPY_COIN_CAMPAIGN_ID;
		Debug.Log ("TICKET_EVENT_ID:" + EventController.TICKET_EVENT_ID);
		
		// バッジ表示（初回のみ
		if (!FriendIslandController.In ()) {
			if (PlayerController.GetLevel() >= (int)ConfigRoom.UNLOCK_LEVEL._10 && EventController.IS_ACTIVE_SNOOPY_DECOPARTS) {
				if(!PrefsAccessor.HasSnoopyBadgeShown()) {
					PrefsAccessor.EnableSnoopyBadgeShown();
					UIController.ShopSnoopyBadgeOn();
				}
			}
		}
		
				
		EventController.IS_ACTIVE_FUNASSYI_DECOPARTS = parameters.IS_ACTIVE_FUNASSYI_DECOPARTS;
		Debug.Log ("IS_ACTIVE_SNOOPY_DECOPARTS:" + EventController.IS_ACTIVE_FUNASSYI_DECOPARTS);
		EventController.FUNASSYI_DECOPARTS_TIME_REMAINING = parameters.FUNASSYI_DECOPARTS_TIME_REMAINING;
		Debug.Log ("FUNASSYI_DECOPARTS_TIME_REMAINING:" + EventController.FUNASSYI_DECOPARTS_TIME_REMAINING);
		EventController.FUNASSYI_DECOPARTS_END_DATE = parameters.FUNASSYI_DECOPARTS_END_DATE;
		Debug.Log ("FUNASSYI_DECOPARTS_END_DATE:" + EventController.FUNASSYI_DECOPARTS_END_DATE);
		EventController.FUNASSYI_DECOPARTS_ITEM_LIST = parameters.FUNASSYI_DECOPARTS_ITEM_LIST;
		
		// バッジ表示（初回のみ
		if (!FriendIslandController.In ()) {
			if (PlayerController.GetLevel() >= (int)ConfigRoom.UNLOCK_LEVEL._10 && EventController.IS_ACTIVE_FUNASSYI_DECOPARTS) {
				if(!PrefsAccessor.HasFunassyiBadgeShown()) {
					PrefsAccessor.EnableFunassyiBadgeShown();
					UIController.ShopFunassyiBadgeOn();
				}
			}
		}

		EventController.IS_ORDER_REWARD_BONUS_EVENT = parameters.IS_ORDER_REWARD_BONUS_EVENT;
		EventController.ORDER_REWARD_BONUS_EVENT_REMAINING = parameters.ORDER_REWARD_BONUS_EVENT_REMAINING;
		EventController.ORDER_REWARD_BONUS_TARGET_ITEMS = parameters.ORDER_REWARD_BONUS_TARGET_ITEMS;

		// Applies each shop deco part and keeps its JSON form. The JSON strings are joined with
		// commas and stored in prefs so ShopDecoPartsUpdateForOffline can replay them; a null list
		// stores an empty string.
		List<ShopDecoPartsModel> shop  = parameters.SHOP_DECOPARTS;
		var saveList = new List<string>();
		if(shop != null){
			foreach (ShopDecoPartsModel data in shop) {
				CampaignDecoPartsController.ShopDecoPartsUpdate(data.id, data.isSeason);
				saveList.Add( JSONSerializer.Serialize(data) );
			}
		}
		PrefsAccessor.SetShopDecoPartsList (string.Join(",", saveList.ToArray()));


		EventController.FLOWER_POINT_EVENT = parameters.FLOWER_POINT_EVENT;

		EventController.EXPLORER_POINT_EVENT = parameters.EXPLORER_POINT_EVENT;

		EventController.FUNASSYIORDER_EVENT = parameters.FUNASSYI_ORDER_EVENT;
		// Marks the order-event model as filled from the server; IsFunassyiOrderEventTimeUp
		// reports false until this is set.
		EventController.FUNASSYIORDER_EVENT.isConnected = true;

		EventController.FUNASSYI_PEAR_EVENT = parameters.FUNASSYI_PEAR_EVENT;

		IS_EVENT_BOARD_ENABLE = parameters.IS_EVENT_BOARD_ENABLE;

		IS_EVENT_BALLOON_ENABLE = parameters.IS_EVENT_BALLOON_ENABLE;

		// The point-event objects and counters are refreshed only after all the models above are
		// assigned, because these methods read them.
		sInstance.UpdateFlowerPointEventObjects();
		sInstance.UpdateExplorerPointEventObjects();
		sInstance.UpdateFunassyiPearEventObjects ();

		if(!FriendIslandController.In())
			UIController.sInstance.SetEventCurrencyUI();
	}

	/// <summary>
	/// Replays the shop deco parts saved by SetServerEventParameters when no server data is
	/// available. The split pattern only breaks at a comma directly after a closing brace, so
	/// commas inside each JSON object stay intact.
	/// </summary>
	public void ShopDecoPartsUpdateForOffline() {
		// An empty saved string splits into a single empty element, which the loop below skips.
		List<string> shoppingModels =  new List<string>( System.Text.RegularExpressions.Regex.Split(PrefsAccessor.GetShopDecoPartsList(), "(?<=}),") );
		List<ShopDecoPartsModel> shop = new List<ShopDecoPartsModel>();;
		if (shoppingModels != null && shoppingModels.Count > 0) {
			foreach (string str in shoppingModels) {
				if (str != null && str != string.Empty)
					shop.Add (JSONSerializer.Deserialize<ShopDecoPartsModel> (str));
			}
		}

		if (shop != null) {
			foreach (ShopDecoPartsModel data in shop) {
				Debug.Log ("[ShopDecoParts]:" + data);
				CampaignDecoPartsController.ShopDecoPartsUpdate(data.id, data.isSeason);
			}
		}
	}
	
	// イベント系のタイマー処理
	private void Update() {
	
		// timerの更新
		CountDownTimer(ref EventController.CAMPAIGN_TIME_REMAINING);
		// Each timer loses the frame time; the flag checks that follow then see the updated values
		// in the same frame.
		CountDownTimer(ref EventController.FISHING_EVENT_TIME_REMAINING);
		CountDownTimer(ref EventController.SNOOPY_DECOPARTS_TIME_REMAINING);
		CountDownTimer(ref EventController.ORDER_REWARD_BONUS_EVENT_REMAINING);
		CountDownTimer(ref EventController.FLOWER_POINT_EVENT.e_remaining);
		CountDownTimer(ref EventController.FLOWER_POINT_EVENT.b_remaining);
		CountDownTimer(ref EventController.EXPLORER_POINT_EVENT.e_remaining);
		CountDownTimer(ref EventController.EXPLORER_POINT_EVENT.b_remaining);
		CountDownTimer(ref EventController.FUNASSYIORDER_EVENT.e_remaining);
		CountDownTimer(ref EventController.FUNASSYI_DECOPARTS_TIME_REMAINING);
		CountDownTimer (ref EventController.FUNASSYI_PEAR_EVENT.e_remaining);
		
		
		CheckCampaignFlag();
		CheckFishingEventFlag();
		CheckSnoopyDecopartsFlag();
		CheckOrderRewardBonusEventFlag();
		CheckFlowerPointEventFlag();
		CheckExplorerPointEventFlag();
		CheckFunassyiOrderEventFlag ();
		CheckFunassyiDecopartsFlag();
	}
		
	// カウンタの更新処理
	public void CountDownTimer( ref float timer ) 
	{
		// A timer at 0.01 with a frame time of 0.016 becomes -0.006 for one frame and is then
		// clamped to 0 on the next call. The checks treat anything not above zero as expired.
		if(0 <= timer)
			timer -= Time.deltaTime;
		else
			timer = 0;
	}
	
	/// <summary>
	/// Runs from the singleton base. Publishing the instance before resetting parameters keeps
	/// sInstance available to anything those resets reach.
	/// </summary>
	protected override void Initialize()
	{
		// 静的インスタンスを初期化する
		EventController.sInstance = (EventController)this;
		
		// コインキャンペーンのパラメータを初期化する
		this.InitCampaignParameter ();
	}
	
	// コインキャンペーンを適応させるかどうかフラグチェックを行う
	public void CheckCampaignFlag () 
	{
		// 0より大きい場合のみキャンペーン開始検証が必要となるため初期値falseを設定する
		EventController.IS_COIN_INCREASE_CAMPAIGN = false;
		
		// 最大値と最小値がより大きい数場合のみキャンペーン開始検証が必要となるため初期値falseを設定する
		if( EventController.COIN_INCREASE_MIN_RATE > 0 && EventController.COIN_INCREASE_MAX_RATE > 0 ) {
			// Each condition either keeps the flag true and falls through, or clears it and
			// returns. The campaign is active only when both rates are above 0, the level is at
			// least the threshold and time remains. For example, rates 1.2 and 1.5 at level 12
			// with 30 seconds left give true; level 9 gives false.
			EventController.IS_COIN_INCREASE_CAMPAIGN = true;
		} else {
			EventController.IS_COIN_INCREASE_CAMPAIGN = false;
			return;
		}
		
		// レベルが一定以上の場合のみキャンペーン開始検証が必要となるため初期値falseを設定する
		if(PlayerController.GetLevel() >= LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN ) {
			EventController.IS_COIN_INCREASE_CAMPAIGN = true;
		} else {
			EventController.IS_COIN_INCREASE_CAMPAIGN = false;
			return;
		}
		
		// 時間が0より大きい場合のみキャンペーン開始検証が必要となるため初期値falseを設定する
		if( EventController.CAMPAIGN_TIME_REMAINING > 0 ) {
			EventController.IS_COIN_INCREASE_CAMPAIGN = true;
		} else {
			EventController.IS_COIN_INCREASE_CAMPAIGN = false;
			return;
		}
	}
	
	// 釣りイベントを適応させるかどうかフラグチェックを行う
	public void CheckFishingEventFlag () 
	{
		// True only while fishing time remains and the fishing tutorial has ended.
		EventController.IS_FISHING_CAMPAIGN = false;
		if(EventController.FISHING_EVENT_TIME_REMAINING > 0  && TutorialController.IsTutorialEnd("LetsFishing")){
			EventController.IS_FISHING_CAMPAIGN = true;
		} 
	}

	// オーダー報酬配布アップイベントを適応させるかどうかフラグチェックを行う
	public void CheckOrderRewardBonusEventFlag () 
	{
		// Depends only on the remaining time; the target item list is checked separately in
		// IsOrderRewardBonusEvent.
		EventController.IS_ORDER_REWARD_BONUS_EVENT = false;

		if(EventController.ORDER_REWARD_BONUS_EVENT_REMAINING > 0  ){
			EventController.IS_ORDER_REWARD_BONUS_EVENT = true;
		}
	}

	/// <summary>
	/// Looks up the order by id and returns true if any of its six output slots matches the id of
	/// any bonus target item.
	/// </summary>
	public static bool IsOrderRewardBonusEvent(int orderId) {

		if (ORDER_REWARD_BONUS_TARGET_ITEMS == null) 
			return false;

		// 完成予定品リストの取得
		OrderList.InnerClass order = GameController.sInstance.m_OrderList.Param [orderId];
		
		ItemListParam items = GameController.sInstance.m_ItemList;

		// 完成予定品リストにボーナス対象アイテムが含まれるかチェック
		foreach (OrderItemModel itemModel in EventController.ORDER_REWARD_BONUS_TARGET_ITEMS) {
			if (
				(int)order.Order_0 == itemModel.id ||
				(int)order.Order_1 == itemModel.id ||
				(int)order.Order_2 == itemModel.id ||
				(int)order.Order_3 == itemModel.id ||
				(int)order.Order_4 == itemModel.id ||
				(int)order.Order_5 == itemModel.id
			) {
				return true;
			}
		}
		return false;
	}
	
	// スヌーピーイベントを適応させるかどうかフラグチェックを行う
	public void CheckSnoopyDecopartsFlag () 
	{
		// Called every frame. When inactive, it also clears the coin campaign flag and hides the
		// event currency UI, except on a friend's island.
		EventController.IS_ACTIVE_SNOOPY_DECOPARTS = false;
		// レベルが一定以上の場合
		if( EventController.SNOOPY_DECOPARTS_TIME_REMAINING > 0 && PlayerController.GetLevel() >= (int)ConfigRoom.UNLOCK_LEVEL._10) {
			EventController.IS_ACTIVE_SNOOPY_DECOPARTS = true;
		} else {
			EventController.IS_SNOOPY_COIN_CAMPAIGN = false;
			if(!FriendIslandController.In())
				UIController.sInstance.DisableEventCurrencyUI ();
			return;
		}		
	}
	
	// ファナッシーイベントを適応させるかどうかフラグチェックを行う
	public void CheckFunassyiDecopartsFlag () 
	{
		// Active only while time remains and the player has reached the level-10 unlock; inactive
		// has no other side effect.
		EventController.IS_ACTIVE_FUNASSYI_DECOPARTS = false;
		if( EventController.FUNASSYI_DECOPARTS_TIME_REMAINING > 0 && PlayerController.GetLevel() >= (int)ConfigRoom.UNLOCK_LEVEL._10) {
			EventController.IS_ACTIVE_FUNASSYI_DECOPARTS = true;
		} else {
			return;
		}		
	}

	/// <summary>
	/// True when at least one of the order's six slots is a fish or sushi item; the OR stops at the
	/// first match.
	/// </summary>
	public static bool isFishSushiOrder(int OrderId) {
		// オーダー完成アイテムのリストを取得
		OrderList.InnerClass order = GameController.sInstance.m_OrderList.Param [OrderId];

		if( CheckFishSushiOrder( order.Order_0 ) ||
		    CheckFishSushiOrder( order.Order_1 ) ||
		    CheckFishSushiOrder( order.Order_2 ) ||
		    CheckFishSushiOrder( order.Order_3 ) ||
		    CheckFishSushiOrder( order.Order_4 ) ||
		    CheckFishSushiOrder( order.Order_5 ) ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Logs every item checked, then classifies it with a switch; any item not listed falls to the
	/// default and returns false.
	/// </summary>
	public static bool CheckFishSushiOrder(ItemList item) {
		// 魚 or すし
		bool flg = false;
		Debug.Log("Check FIsh or Sushi:" + item );
		// Fish and sushi cases share the same result and are kept as two case groups.
		switch( item ) {
		// Fish
		case ItemList.FISHFISHAORIIKA:	//アオリイカ
		case ItemList.FISHFISHAKAIKA:	//アカイカ
		case ItemList.FISHFISHAKAEI:	//アカエイ
		case ItemList.FISHFISHAKIKAN:	//アキカン
		case ItemList.FISHFISHIIDAKO:	//イイダコ
		case ItemList.FISHFISHINDOMAGURO:	//インドマグロ
		case ItemList.FISHFISHUTSUBO:	//ウツボ
		case ItemList.FISHFISHOKAMIUO:	//オカミウオ
		case ItemList.FISHFISHONIBE:	//オニベ
		case ItemList.FISHFISHOMEJIROZAME:	//オメジロザメ
		case ItemList.FISHFISHOJISAN:	//オジサン
		case ItemList.FISHFISHONIKAMASU:	//オニカマス
		case ItemList.FISHFISHOBIBUDAI:	//オビブダイ
		case ItemList.FISHFISHOHYO:	//オヒョウ
		case ItemList.FISHFISHKAJIKI:	//カジキ
		case ItemList.FISHFISHKATAKUCHIIWASHI:	//カタクチイワシ
		case ItemList.FISHFISHKATSUO:	//カツオ
		case ItemList.FISHFISHKANPACHI:	//カンパチ
		case ItemList.FISHFISHKINKI:	//キンキ
		case ItemList.FISHFISHKOIKA:	//コイカ
		case ItemList.FISHFISHSABA:	//サバ
		case ItemList.FISHFISHSANMA:	//サンマ
		case ItemList.FISHFISHSHIIRA:	//シイラ
		case ItemList.FISHFISHSHISHAMO:	//シシャモ
		case ItemList.FISHFISHSUKETODARA:	//スケトウダラ
		case ItemList.FISHFISHSURUMEIKA:	//スルメイカ
		case ItemList.FISHFISHZUWAIGANI:	//ズワイガニ
		case ItemList.FISHFISHDAIOIKA:	//ダイオウイカ
		case ItemList.FISHFISHTATSUNOTOSHIGO:	//タツノオトシゴ
		case ItemList.FISHFISHTARABAGANI:	//タラバガニ
		case ItemList.FISHFISHTEPPOUO:	//テッポウウオ
		case ItemList.FISHFISHDENKIUNAGI:	//デンキウナギ
		case ItemList.FISHFISHTORAFUGU:	//トラフグ
		case ItemList.FISHFISHNAGAGUTSU:	//ナガグツ
		case ItemList.FISHFISHNAPOREONFISSHU:	//ナポレオンフィッシュ
		case ItemList.FISHFISHNOKOGIRIZAME:	//ノコギリザメ
		case ItemList.FISHFISHHAIGYO:	//ハイギョ
		case ItemList.FISHFISHHAKOFUGU:	//ハコフグ
		case ItemList.FISHFISHBURI:	//ブリ
		case ItemList.FISHFISHMAIWASHI:	//マイワシ
		case ItemList.FISHFISHMANBO:	//マンボウ
		case ItemList.FISHFISHMUTSU:	//ムツ
		case ItemList.FISHFISHMEBARU:	//メバル
		case ItemList.FISHFISHYARIIKA:	//ヤリイカ
		case ItemList.FISHFISHANKO:	//アンコウ
		case ItemList.FISHFISHISHIDAI:	//イシダイ
		case ItemList.FISHFISHKASAGO:	//カサゴ
		case ItemList.FISHFISHKAREI:	//カレイ
		case ItemList.FISHFISHKUE:	//クエ
		case ItemList.FISHFISHSAKE:	//サケ
		case ItemList.FISHFISHSAYORI:	//サヨリ
		case ItemList.FISHFISHHATAHATA:	//ハタハタ
		case ItemList.FISHFISHHIRAME:	//ヒラメ
		case ItemList.FISHFISHHOKKE:	//ホッケ
		case ItemList.FISHFISHMEJINA:	//メジナ
		case ItemList.FISHFISHGOLD1:	//ゴールド・ランタンフィッシュ
		case ItemList.FISHFISHGOLD2:	//ゴールドラッシュ
		case ItemList.FISHFISHKINGUSAMON:	//ギンガサムラエソ
		case ItemList.FISHFISHSHIRUBASAAMON:	//シルバーラッシュ
		case ItemList.FISHFISHAKAHATA:	//アカハタ
		case ItemList.FISHFISHITOHIKIAJI:	//イトヒキアジ
		case ItemList.FISHFISHKUROMAGURO:	//クロマグロ
		case ItemList.FISHFISHDATSU:	//ダツ
		case ItemList.FISHFISHTENGUDAI:	//テングダイ
		case ItemList.FISHFISHNISHIN:	//ニシン
		case ItemList.FISHFISHHAMO:	//ハモ
		case ItemList.FISHFISHHIRAMASA:	//ヒラマサ
		case ItemList.FISHFISHHOSHIGISU:	//ホシギス
		case ItemList.FISHFISHMADARA:	//マダラ
		case ItemList.FISHFISHMINAMIKURODAI:	//ミナミクロダイ
		case ItemList.FISHFISHMEBACHIMAGURO:	//メバチマグロ
		case ItemList.FISHFISHREDDOSAMON:	//レッドランターン
			// Every listed fish item lands here.
			flg = true;	
			break;
			
		// Sushi
		case ItemList.SUSHISABA:	//しめサバ(仮
		// The four sushi items listed also count.
		case ItemList.SUSHITAMAGO:	//たまご巻き
		case ItemList.SUSHIIKA:		//イカ
		case ItemList.SUSHIBURI:		//ブリ
			flg = true;
			break;
		// Every other item, including empty order slots, is not fish or sushi.
		default:
			flg = false;
			break;
		}
		return flg;
	}

	// フラワーポイントイベント発生中か
	public static bool IsFlowerPointEventEnable()
	{
		// LVチェック
		if(FlowerBedSettings.FLOWERBED_UNLOCK_LV > PlayerController.GetLevel())
			return false;

		// Also requires a non-empty event key and event time above zero, after the flower bed
		// unlock level check.
		if(EventController.FLOWER_POINT_EVENT == null)
			return false;

		if(string.IsNullOrEmpty(FLOWER_POINT_EVENT.key))
			return false;

		if (EventController.FLOWER_POINT_EVENT.e_remaining <= 0)
			return false;

		return true;
	}
	
	// フラワーポイント看板
	//	- 時間切れしててもポイント報酬が交換できるときはありプレゼントボックスを開けられるようにしておくため。
	public static bool IsFlowerPointEventBoardEnable()
	{
		// LVチェック
		if(FlowerBedSettings.FLOWERBED_UNLOCK_LV > PlayerController.GetLevel())
			return false;
		
		// Uses the board timer b_remaining instead of the event timer, so the board can stay up
		// after the event itself has ended.
		if(EventController.FLOWER_POINT_EVENT == null)
			return false;
		
		if(string.IsNullOrEmpty(FLOWER_POINT_EVENT.key))
			return false;
		
		if (EventController.FLOWER_POINT_EVENT.b_remaining <= 0)
			return false;
		
		return true;
	}

	//Exploring イベント開催中か
	public static bool IsExplorerPointEventEnable()
	{
		// LVチェック
		if(ExplorerParameterSettings.EXPLORER_UNLOCK_LV > PlayerController.GetLevel())
			return false;
		
		// Same pattern as the flower check, using the explorer unlock level and the explorer
		// model.
		if(EventController.EXPLORER_POINT_EVENT == null)
			return false;
		
		if(string.IsNullOrEmpty(EXPLORER_POINT_EVENT.key))
			return false;
		
		if (EventController.EXPLORER_POINT_EVENT.e_remaining <= 0)
			return false;
		
		return true;
	}
	
	//Exploring 看板
	//	- 時間切れしててもポイント報酬が交換できるときはありプレゼントボックスを開けられるようにしておくため。
	public static bool IsExplorerPointEventBoardEnable()
	{
		// LVチェック
		if(ExplorerParameterSettings.EXPLORER_UNLOCK_LV > PlayerController.GetLevel())
			return false;
		
		// The explorer board follows its own b_remaining timer.
		if(EventController.EXPLORER_POINT_EVENT == null)
			return false;
		
		if(string.IsNullOrEmpty(EXPLORER_POINT_EVENT.key))
			return false;
		
		if (EventController.EXPLORER_POINT_EVENT.b_remaining <= 0)
			return false;
		
		return true;
	}
	
	//////////////////////////////////////////
	//　ファナシーオーダーイベント
	public static bool IsFunassyiOrderEventTimeUp()
	{
		// Reports false before server data has arrived, even though a fresh model's remaining time
		// would otherwise read as expired.
		if (!EventController.FUNASSYIORDER_EVENT.isConnected )
			return false;

		if (EventController.FUNASSYIORDER_EVENT.e_remaining <= 0)
			return true;

		return false;
	}
	//　ファナシーオーダーイベント
	public static bool IsFunassyiOrderEventEnable()
	{
		// Needs remaining time and player level 27 or higher; the level check comes last.
		if(EventController.FUNASSYIORDER_EVENT == null)
			return false;

		if (EventController.FUNASSYIORDER_EVENT.e_remaining <= 0)
			return false;

		// LVチェック
		if(27 > PlayerController.GetLevel()) 
			return false;

		return true;
	}
	//////////////////////////////////////////
	//　ファナシー梨イベント
	public static bool IsFunassyiPearEventTimeUp()
	{
		// Zero or negative remaining time counts as ended.
		if (EventController.FUNASSYI_PEAR_EVENT.e_remaining <= 0)
			return true;
		
		return false;
	}
	//　ファナシー梨イベント
	public static bool IsFunassyiPearEventEnable()
	{
		// Enabled while the pear event timer is above zero.
		if(EventController.FUNASSYI_PEAR_EVENT == null)
			return false;

		if(EventController.FUNASSYI_PEAR_EVENT.e_remaining <= 0)
			return false;

		return true;
	}
	/// <summary>
	/// Trading depends on t_remaining, which Update does not count down; it changes only when a new
	/// model is assigned.
	/// </summary>
	public static bool IsFunassyiPearTradeEnable()
	{
		if(EventController.FUNASSYI_PEAR_EVENT == null)
			return false;
		
		if(EventController.FUNASSYI_PEAR_EVENT.t_remaining <= 0)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Only the disabled branch acts: it hides the event currency UI, except on a friend's island.
	/// </summary>
	public void CheckFlowerPointEventFlag () 
	{
		if(IsFlowerPointEventEnable())
		{
		}
		else
		{
			if(!FriendIslandController.In())
				UIController.sInstance.DisableEventCurrencyUI();
		}
	}

	/// <summary>
	/// Same as the flower check, but keyed on the explorer event.
	/// </summary>
	public void CheckExplorerPointEventFlag () 
	{
		if(IsExplorerPointEventEnable())
		{
		}
		else
		{
			if(!FriendIslandController.In())
				UIController.sInstance.DisableEventCurrencyUI();
		}
	}
	
	/// <summary>
	/// Both branches are empty, so this has no effect.
	/// </summary>
	public void CheckFunassyiOrderEventFlag () 
	{
		if(!IsFunassyiOrderEventEnable())
		{
			if(!FriendIslandController.In())
			{
			}
		}
	}

	/// <summary>
	/// Hides the event currency UI when the pear event is not enabled.
	/// </summary>
	public void CheckFunassyiPearEventFlag () 
	{
		if(IsFunassyiPearEventEnable())
		{
		}
		else
		{
			if(!FriendIslandController.In())
				UIController.sInstance.DisableEventCurrencyUI();
		}
	}

	/// <summary>
	/// Polls every half second until the counter manager exists, then shows the flower point total.
	/// </summary>
	IEnumerator _ReSetFlowerEventCurrencyText() {
		while (EventCurrencyCounterManager.sInstance == null){
			yield return new WaitForSeconds(0.5f);
		}

		EventCurrencyCounterManager.sInstance.SetEventCurrencyText (
			FlowerPointEventController.I.m_SaveData.point.ToString());
		
		yield return null;
	}

	/// <summary>
	/// Same wait, then shows the explorer point total.
	/// </summary>
	IEnumerator _ReSetExplorerEventCurrencyText() {
		while (EventCurrencyCounterManager.sInstance == null){
			yield return new WaitForSeconds(0.5f);
		}
		
		EventCurrencyCounterManager.sInstance.SetEventCurrencyText (
			ExplorerPointEventController.I.m_SaveData.point.ToString());
		
		yield return null;
	}

	/// <summary>
	/// Same wait, then shows how many pear items the player holds.
	/// </summary>
	IEnumerator _ReSetFunassyiPearEventCurrencyText() {
		while (EventCurrencyCounterManager.sInstance == null){
			yield return new WaitForSeconds(0.5f);
		}
		
		EventCurrencyCounterManager.sInstance.SetEventCurrencyText (
			PlayerController.GetItemCount(ItemList.PEARFUNASSYI).ToString ()
		);
		
		yield return null;
	}

	/// <summary>
	/// For an enabled event whose key the controller does not yet know, the point controller is
	/// re-initialized for that key before the counter text is refreshed.
	/// </summary>
	void UpdateFlowerPointEventObjects ()
	{
		if(IsFlowerPointEventEnable()) {

			if (FlowerPointEventController.I.IsNewEvent (EventController.FLOWER_POINT_EVENT.key)) {
				FlowerPointEventController.I.Initialize(EventController.FLOWER_POINT_EVENT.key);
			}

			sInstance.StartCoroutine(sInstance._ReSetFlowerEventCurrencyText());
		}
	}

	/// <summary>
	/// Same flow for the explorer event and its controller.
	/// </summary>
	void UpdateExplorerPointEventObjects ()
	{
		if(IsExplorerPointEventEnable()) {
			
			if (ExplorerPointEventController.I.IsNewEvent (EventController.EXPLORER_POINT_EVENT.key)) {
				ExplorerPointEventController.I.Initialize(EventController.EXPLORER_POINT_EVENT.key);
			}
			
			sInstance.StartCoroutine(sInstance._ReSetExplorerEventCurrencyText());
		}
	}

	/// <summary>
	/// Driven by the trade timer rather than the event timer, so the counter keeps updating while
	/// trading stays open.
	/// </summary>
	void UpdateFunassyiPearEventObjects()
	{
		if(IsFunassyiPearTradeEnable ()) {
			sInstance.StartCoroutine(sInstance._ReSetFunassyiPearEventCurrencyText());
		}
	}

	/// <summary>
	/// Re-runs the three refreshes and then, unless on a friend's island, updates the event
	/// currency UI.
	/// </summary>
	public void UpdateEventUI()
	{
		UpdateFlowerPointEventObjects ();
		UpdateExplorerPointEventObjects ();
		UpdateFunassyiPearEventObjects ();

		if(!FriendIslandController.In())
			UIController.sInstance.SetEventCurrencyUI ();
	}
}
