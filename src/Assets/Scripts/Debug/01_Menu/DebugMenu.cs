/*
 * Draws a developer-only IMGUI panel that edits live game state through the game's static
 * controllers and web requests; Awake removes the object unless Property.debugMenu is set. Each
 * OnGUI pass scales to a virtual screen 320 units tall and handles the hidden corner toggles, the
 * screenshot countdown and the time-skip timer. It then draws either a closed top bar with
 * DebugMenu and Skip buttons, or a scrolling panel of labelled rows whose buttons act in the same
 * pass that detects the click. The static InputEnabled counter rises when the panel opens and
 * falls on every close, and SetEnabledInput turns the cameras' box colliders on while it is above
 * zero. The open button calls itemset, which must fill the sorted item names before the item grid
 * draws.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class DebugMenu : MonoBehaviour {
	/// <summary>
	/// True while the scrolling panel is drawn; opening sets it and raises InputEnabled, and every
	/// close path clears it and lowers InputEnabled, so the two must always change together.
	/// </summary>
	private bool openDebugMenu = false;
	/// <summary>
	/// Index into the sorted texts array chosen in the item grid, not an ItemList value; it is kept
	/// when the panel is closed and reopened.
	/// </summary>
	private int selected=0;
	/// <summary>
	/// Sorted item object names filled by itemset when the panel opens; it stays null until the
	/// first open, and the item grid reads it.
	/// </summary>
	private string[] texts;
	private Vector2 debugMenuScroll;
	/// <summary>
	/// Text buffer for the ADD button's amount; it is parsed only when ADD is pressed.
	/// </summary>
	private string countString = string.Empty;
	/// <summary>
	/// Static toggle flipped by the Name Plate button; this class only writes it.
	/// </summary>
	public static bool IsFishNamePlateEnabled;
	
	/// <summary>
	/// Text buffers kept between OnGUI calls, because an IMGUI text field only holds what the
	/// caller stores back from each call.
	/// </summary>
	string orderID = string.Empty;
	Vector2 scrollViewVector = Vector2.zero;
	string followUID = string.Empty;
	string friendUID = string.Empty;
	string URL = string.Empty;
	
	/// <summary>
	/// Position and size of the floating SS button, in the scaled 320-unit-high GUI space set at
	/// the top of OnGUI, not in screen pixels.
	/// </summary>
	[SerializeField]
	private Vector2 ssButtonPosition = new Vector2(510, 100);
	
	[SerializeField]
	private Vector2 ssButtonSize     = new Vector2(100, 150);
	
	/// <summary>
	/// Countdown of OnGUI calls for a pending screenshot; while it is above zero the whole GUI is
	/// hidden, and the capture happens when it reaches 5.
	/// </summary>
	private int screenshotCount = 0;
	private bool enableScreenShotButton = false;
	
	/// <summary>
	/// Flipped by the hidden bottom-left button; while false, OnGUI returns before input handling,
	/// the screenshot countdown and the skip timer run.
	/// </summary>
	private	bool show = true;
	
	/// <summary>
	/// Remaining skip budget in scaled game seconds, and the time scale to restore when it runs
	/// out; beforeTimeScale is recorded only when a new skip starts.
	/// </summary>
	private float skipTime = 0;
	private float beforeTimeScale = 1.0f;
	
	/// <summary>
	/// Count of open panels; it keeps its value across scene loads until ResetStaticValues zeroes
	/// it, and SetEnabledInput reads it.
	/// </summary>
	public static int InputEnabled = 0;
	
	void Awake() {
		// Removes the menu object at startup when Property.debugMenu is off, so none of the OnGUI
		// code runs in that case.
		if (!Property.debugMenu) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Sets InputEnabled back to zero, so a count left by a panel that was open does not carry over
	/// after a reload.
	/// </summary>
	public static void ResetStaticValues(){
		InputEnabled = 0;
	}
	
	//ボタンを押したらメニューを閉じる
	private bool ButtonAndCloseMenu(string label){
		// Returns the GUILayout.Button result; on a click it also clears openDebugMenu and lowers
		// InputEnabled, so the rest of the panel is still drawn in this pass but not in the next.
		bool result = GUILayout.Button (label);
		if (result) {
			openDebugMenu = false;
			InputEnabled--;
		}
		return result;
	}
	
	/// <summary>
	/// Sets the first BoxCollider under each of the touch controller's two cameras: enabled while
	/// InputEnabled is above zero, disabled at zero or below, so enable names the opposite of the
	/// collider state. It returns without change when the game controller or touch controller is
	/// missing, which lets OnGUI call it on every pass.
	/// </summary>
	public static void SetEnabledInput(){
		bool enable = (InputEnabled <= 0);
		
		GameController nowGC = GameController.sInstance;
		if (nowGC == null) {
			return;
		}
		TouchController tch = nowGC.m_TouchController;
		if (tch == null) {
			return;
		}
		
		_SetEnableBoxCollider(tch.m_UICamera, !enable);
		_SetEnableBoxCollider(tch.m_GameCamera, !enable);
	}
	
	/// <summary>
	/// Only the first BoxCollider found on the camera or its children is touched; a null camera or
	/// no collider leaves everything unchanged.
	/// </summary>
	private static void _SetEnableBoxCollider(Camera camera, bool enable){
		if (camera == null) {
			return;
		}
		BoxCollider bc = camera.GetComponentInChildren<BoxCollider>();
		if (bc) {
			bc.enabled = enable;
		}
	}
	
	
	/// <summary>
	/// Copies the whole current screen into a new ARGB texture, encodes it as PNG and writes it
	/// under a timestamped name to a fixed external storage folder. It runs while the countdown has
	/// hidden the GUI, so the menu is not in the picture.
	/// </summary>
	private void _ScreenShot(){
		//ファイル名を生成
		string fileName = "Screenshot_" + System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".png";
		
		//スクリーンの片を取得.
		int width  = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D(width,height,TextureFormat.ARGB32,false);
		
		//画面全体を画像にする
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		
		//pngにする
		//適用
		tex.Apply();
		
		byte[] bytes = tex.EncodeToPNG();
		string path = "/sdcard/Pictures/Screenshots/" + fileName;
		FileStream file = File.OpenWrite(path);
		// The finally block disposes the stream even when Write throws.
		try {
			file.Write(bytes, 0, bytes.Length);
		}
		finally {
			((System.IDisposable)file).Dispose();
		}
	}

	void OnGUI()
	{
		bool DEBUG = true;
		// All GUI coordinates below are in a space 320 units tall: on a 1080-pixel-high screen
		// scale is 3.375, so a 50-unit button covers about 169 pixels.
		float scale = Screen.height / 320.0f;
		GUI.matrix=Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale,scale,1));
		
		Vector3 pos = GameCamera.Position;
		// Two unlabeled buttons in the bottom-left corner (at y 270 and 220, 50 tall) exist only
		// while the game camera is below -50 on x and -25 on y; they are drawn before the show
		// check so a hidden panel can be brought back.
		if( pos.x < -50.0f && pos.y < -25.0f){
			if (GUI.Button(new Rect(0, 270, 50, 50), string.Empty)) {
				// DEBUG is always true, so this XOR simply flips show.
				show ^= DEBUG;
			}
			
			if (GUI.Button(new Rect(0, 220, 50, 50), string.Empty)) {
				// Toggles the active state of the UI camera's object, hiding or showing the game
				// UI.
				GameObject g = UICamera.Get().gameObject;
				g.SetActive(!g.activeSelf);
			}
		}
		
		if (!show) {
			return;
		}

		// Called on every visible pass, so the camera colliders follow InputEnabled, including
		// changes made by button clicks in an earlier pass.
		SetEnabledInput();
	
		//スクリーンショット前
		if (screenshotCount > 0) {
			// Counting happens per OnGUI call, which can occur several times in a frame: after SS
			// sets 10, calls decrement it to 9 down to 0, the capture fires on the call that
			// reaches 5, and drawing resumes on the first call that finds 0.
			screenshotCount--;
			if (screenshotCount == 5) {
				//実際にスクリーンショットを撮るところ
				_ScreenShot();
			}
			return; //スクリーンショットを撮ったらメニューは表示しない
		}
		
		//ボタンが消えてるかどうか
		Rect PosTest = new Rect (216.666f, 0, 100, 20);
		if (enableScreenShotButton) {
			Rect ssButtonPos = new Rect (ssButtonPosition.x, ssButtonPosition.y, ssButtonSize.x, ssButtonSize.y);
			//ここからスクリーンショットを撮る流れへ
			if (GUI.Button (ssButtonPos, "SS") || Input.GetKeyDown ("space")) {
				screenshotCount = 10;
				return; //スクリーンショットを撮ったらメニューは表示しない
			}
		}
	
		//スキップ中なら時間を戻す
		if (skipTime > 0.0f) {
			skipTime -= Time.deltaTime;
			if (skipTime <= 0.0f) {
				// Restores the scale saved when the skip began, undoing the x100 set by the Skip
				// button.
				Time.timeScale = beforeTimeScale;
			}
		}
	
		float label_width = 75.0f;
		
		if (openDebugMenu) {
			//ボタンが消えてるかどうか
			if (GUI.Button (PosTest, "Close")) {
				openDebugMenu = false;
				// Mirrors the increment made when opening; without it InputEnabled would stay
				// raised and the colliders would stay enabled.
				InputEnabled--;
			}
		
			float rate = Camera.main.pixelWidth / Camera.main.pixelHeight;
			float space = 10;
			
			// The panel area starts 10 units in and 30 down and is 270 tall, leaving the top bar
			// clear; outbox is the same area grown by 10 on every side.
			Rect outer = new Rect (space, 30, 320.0f * rate - space - space, 270.0f); 
			Rect outbox = new Rect (outer.x - space, outer.y - space, outer.width + (space * 2), outer.height + (space * 2));
			GUI.Box(outbox, string.Empty); //画面を暗くしてボタンを見やすくする
			GUI.Box(outbox, string.Empty); //ボタンの縁取りを見やすくする
			GUILayout.BeginArea(outer);
		
			debugMenuScroll = GUILayout.BeginScrollView(debugMenuScroll, GUILayout.Width(outer.width), GUILayout.Height(outer.height));
			
			//システム
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Time",GUILayout.MaxWidth(label_width));
			// time is in seconds and stays 0 unless a button was clicked in this pass.
			long time = 0;
			if( ButtonAndCloseMenu("+1m" ) ){time = 60;}
			if( ButtonAndCloseMenu("+10m") ){time = 600;}
			if( ButtonAndCloseMenu("+1h" ) ){time = 3600;}
			if( ButtonAndCloseMenu("+10h") ){time = 36000;}
			if( ButtonAndCloseMenu("+1d" ) ){time = 86400;}
			if( ButtonAndCloseMenu("+2d" ) ){time = 172800;}
			if (time > 0) {
				// Seconds are multiplied by 10,000,000 in long arithmetic: +1h gives
				// 36,000,000,000, which would overflow int without the L suffixes.
				GameController.sInstance.m_DeltaTime	+= time*1000L*1000L*10L;
			}
			GUILayout.EndHorizontal ();

			GUILayout.BeginHorizontal ();
			GUILayout.Label ("TimeScale",GUILayout.MaxWidth(label_width));
			if( ButtonAndCloseMenu("x0.1") ){Time.timeScale = 0.1f;}
			if( ButtonAndCloseMenu("x1") ){Time.timeScale = 1.0f;}
			if( ButtonAndCloseMenu("x10") ){Time.timeScale = 10.0f;}
			if( ButtonAndCloseMenu("x100") ){Time.timeScale = 100.0f;}
			// + and - step Time.timeScale by one from its current value.
			if( ButtonAndCloseMenu("+") ){Time.timeScale++;}
			if( ButtonAndCloseMenu("-") ){Time.timeScale--;}
			GUILayout.EndHorizontal ();

			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Money",GUILayout.MaxWidth(label_width));
			// add stays 0 on passes with no click; =0 adds the negative of the current money, so a
			// balance of 2500 gets -2500. The same amount goes to both the real and the dummy
			// money.
			int add = 0;
			if( ButtonAndCloseMenu("=0") ){	add = -PlayerController.GetMoney();}
			if( ButtonAndCloseMenu("1000") ){add = 1000;}
			if( ButtonAndCloseMenu("10000") ){add = 10000;}
			if( ButtonAndCloseMenu("100000000") ){add = 100000000;}
			if (add != 0) {
				PlayerController.AddMoney(add, false);
				PlayerController.AddDummyMoney(add, true);
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Ruby",GUILayout.MaxWidth(label_width));
			if( ButtonAndCloseMenu("=0") ){
				PlayerController.GetRuby();
				// Passes the current ruby count as the amount, under the buy_money usage type.
				WebRequest.sInstance.CheckRuby(UseRubyType.buy_money.ToString(), PlayerController.GetRuby().ToString(),ItemList.NONE ,false);
			}
			// Amounts are passed to AddRuby as strings.
			if( ButtonAndCloseMenu("10") ){		WebRequest.sInstance.AddRuby( "10", false);}
			if( ButtonAndCloseMenu("1000") ){	WebRequest.sInstance.AddRuby( "1000", false);}
			if( ButtonAndCloseMenu("100000") ){	WebRequest.sInstance.AddRuby( "100000", false);}
			GUILayout.EndHorizontal ();

			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Level",GUILayout.MaxWidth(label_width));
			// -1 marks no click; only a positive value reaches DeBugAddLevel.
			add = -1;
			if( ButtonAndCloseMenu("+1") ){add = 1;}
			if( ButtonAndCloseMenu("+3") ){add = 3;}
			if( ButtonAndCloseMenu("+5") ){add = 5;}
			if( ButtonAndCloseMenu("+10") ){add = 10;}
			if( ButtonAndCloseMenu("+30") ){add = 30;}
			if( ButtonAndCloseMenu("+40") ){add = 40;}
			if( ButtonAndCloseMenu("+100") ){add = 100;}
			if (add > 0)
			{
				GameController.DeBugAddLevel(add);
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("ShopLevel",GUILayout.MaxWidth(label_width));
			add = -1;
			if( ButtonAndCloseMenu("+1") ){add = 1;}
			// A click calls DebugAddShopLevel once; the value in add only gates the call and is
			// not passed on.
			if (add > 0)
			{
				ShopLevelController.DebugAddShopLevel();
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("FacilityCheck",GUILayout.MaxWidth(label_width));
			add = -1;
			if( ButtonAndCloseMenu("+1") ){
				// Logs three facility lookups, by facility id, by ItemList value and by name, so
				// their results can be compared in the console.
				GetFacilityInfoInFacilityId byFacilityId = new GetFacilityInfoInFacilityId(12);
				Debug.Log (byFacilityId.GetItemList());
				Debug.Log (byFacilityId.GetName());
				GetFacilityInfoInItemList byItemList = new GetFacilityInfoInItemList(ItemList.TOFUFACTORY);
				Debug.Log (byItemList.GetFacilityId());
				Debug.Log (byItemList.GetName());
				GetFacilityInfoInName byName = new GetFacilityInfoInName("TOFUFACTORY");
				Debug.Log (byName.GetItemList());
				Debug.Log (byName.GetFacilityId());
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Exp",GUILayout.MaxWidth(label_width));
			if( ButtonAndCloseMenu("+100") ){
				PlayerController.AddExperience( 100);
				PlayerController.AddDummyExperience( 100);
			}
			if( ButtonAndCloseMenu("+500") ){
				PlayerController.AddExperience( 500);
				PlayerController.AddDummyExperience( 500);
			}
			if( ButtonAndCloseMenu("+1000") ){
				PlayerController.AddExperience( 1000);
				PlayerController.AddDummyExperience( 1000);
			}
			if( ButtonAndCloseMenu("+next-1") ){
				// Adds the gap to the next level minus one, leaving the player one point short:
				// with next 500 and current 320 it adds 179. The dummy experience is adjusted the
				// same way from its own values.
				PlayerController.AddExperience( PlayerController.GetNextLevelExperience() - PlayerController.GetExperience() - 1);
				PlayerController.AddDummyExperience( PlayerController.GetDummyNextLevelExperience() - PlayerController.GetDummyExperience() - 1);
			}
			GUILayout.EndHorizontal ();

			GUILayout.BeginHorizontal ();
			GUILayout.Label ("FishingExp",GUILayout.MaxWidth(label_width));
			if( ButtonAndCloseMenu("Next") ){
				// Uses the Exp of the current level's parameters as the target: with target 200
				// and 150 held it adds 50, and Next-1 adds 49.
				int exp = FishingController.GetFishingLevelParam( FishingController.GetLevel()).Exp;
				int before = FishingController.GetExp();
				FishingController.AddExp(exp-before);
			}
			if( ButtonAndCloseMenu("Next-1") ){
				int exp = FishingController.GetFishingLevelParam( FishingController.GetLevel()).Exp;
				int before = FishingController.GetExp();
				FishingController.AddExp(exp-before-1);
			}
			if( ButtonAndCloseMenu("+100") ){		FishingController.AddExp(100);}
			if( ButtonAndCloseMenu("+1000") ){	FishingController.AddExp(1000);}
			// Sums Exp for the current level and each following level until GetFishingLevelParam
			// returns null, then adds the total in one call: levels with 100, 200 and 300 add 600.
			// Experience already held is not subtracted.
			if( ButtonAndCloseMenu("Max") ){
				int now_lv = FishingController.GetLevel();
				int exp_sum = 0;
				
				for(;;){
					FishingLevelParam.Param lv_param= FishingController.GetFishingLevelParam( now_lv);
					if( lv_param == null)
						break;
					exp_sum += lv_param.Exp;
					now_lv++;
				}
				FishingController.AddExp( exp_sum);
			}
			GUILayout.EndHorizontal ();
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Rod All",GUILayout.MaxWidth(label_width));
			if( ButtonAndCloseMenu("Break") ){
				foreach(KeyValuePair<string, FishingModel.RodInfo> t in FishingController.sInstance.m_RodList)
				{
					// The count is read once before the loop, so a rod with count 3 gets three
					// UseFishingRod calls; Break-1 makes two, and a rod with count 1 gets none.
					int num = t.Value.count;
					for (int i = 0; i < num; i++)
					{
						FishingController.UseFishingRod(t.Key);
					}
				}
			}
			if( ButtonAndCloseMenu("Break-1") ){
				foreach(KeyValuePair<string, FishingModel.RodInfo> t in FishingController.sInstance.m_RodList)
				{
					int num = t.Value.count;
					for (int i = 0; i < num-1; i++)
					{
						FishingController.UseFishingRod(t.Key);
					}
				}
			}
			if( ButtonAndCloseMenu("Repair") ){
				//Repair
				foreach(FishingRodParam.Param param in FishingController.sInstance.fishRodParam.Params)
				{
					// Only rods already in m_RodList are reset, each to its parameter's MaxCount;
					// rods not owned stay absent.
					if (FishingController.sInstance.m_RodList.ContainsKey(param.Name.ToString()))
					{
						FishingController.sInstance.m_RodList[param.Name.ToString()].count = param.MaxCount;
					}
				}
			}
			if( ButtonAndCloseMenu("Buy All") ){
				foreach(FishingRodParam.Param param in FishingController.sInstance.fishRodParam.Params)
				{
					string itemName = param.Name.ToString();
					// Buys only rods missing from m_RodList, keyed by the parameter name string,
					// so owned rods are not bought again.
					if (!FishingController.sInstance.m_RodList.ContainsKey(itemName))
					{
						FishingController.BuyRod(itemName);
					}
				}
			}
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Bait All",GUILayout.MaxWidth(label_width));
			if( ButtonAndCloseMenu("+99") ){
				foreach(FishingBaitParam.Param param in FishingController.sInstance.fishBaitParam.Params)
				{
					string itemName = param.Name.ToString();
					// Bait parameter names are turned into ItemList values by GetItemNameByName,
					// and the count changes on the player's items.
					ItemList fishItem = GameController.GetItemNameByName(itemName);
					PlayerController.AddItemCount( fishItem, 99);
				}
			}
			if( ButtonAndCloseMenu("Lost") ){
				foreach(FishingBaitParam.Param param in FishingController.sInstance.fishBaitParam.Params)
				{
					string itemName = param.Name.ToString();
					ItemList fishItem = GameController.GetItemNameByName(itemName);
					// Adding the negated current count takes each bait to zero.
					PlayerController.AddItemCount( fishItem, PlayerController.GetItemCount(fishItem)*-1);
				}
			}
			if( ButtonAndCloseMenu("Name Plate") ){
				if(IsFishNamePlateEnabled == true){
					IsFishNamePlateEnabled = false;
				}
				else{
					IsFishNamePlateEnabled = true;
				}
			}
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Fish cm",GUILayout.MaxWidth(label_width));
			// fish_cm_enable records whether any button was clicked; a click adds its length to
			// the current fishing event model, which is then written back through
			// SetFishingEventModel.
			bool fish_cm_enable = false;
			int fish_cm_num = 0;
			if(ButtonAndCloseMenu("+999") ){
				fish_cm_enable = true;
				fish_cm_num = 999;
			}
			if(ButtonAndCloseMenu("+1000") ){
				fish_cm_enable = true;
				fish_cm_num = 1000;
			}
			if(ButtonAndCloseMenu("+5000") ){
				fish_cm_enable = true;
				fish_cm_num = 5000;
			}
			if(ButtonAndCloseMenu("+10000") ){
				fish_cm_enable = true;
				fish_cm_num = 10000;
			}
			if(fish_cm_enable == true){
				fish_cm_enable = false;
				FishingModel.Event eventModel = FishingController.GetFishingEventModel();
				eventModel.length += fish_cm_num;
				FishingController.SetFishingEventModel( eventModel);
			}
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("FishDictionary",GUILayout.MaxWidth(label_width));
			if(ButtonAndCloseMenu("Delete") )
			{
				// Replaces the record dictionary with an empty one, clearing every caught-fish
				// record.
				FishingController.sInstance.m_FishRecordList = new Dictionary<string, FishingModel.FishRecord>();
			}
			if(ButtonAndCloseMenu("Fish Compleate") )
			{
				// Starts from an empty dictionary, then adds one record for each FISH shop item,
				// keyed by its object name, with size 10, count 1 and marked new.
				FishingController.sInstance.m_FishRecordList = new Dictionary<string, FishingModel.FishRecord>();

				List<ItemListParam.InnerClass> itemList = GameController.GetItemsByShopType(ShopType.FISH);
				foreach ( ItemListParam.InnerClass item in itemList ){
					FishingModel.FishRecord		record = new FishingModel.FishRecord();
					record.size		= 10;
					record.count	= 1;
					record.isNew	= true;
					FishingController.sInstance.m_FishRecordList[item.ObjectName.ToString()] = record;
				}
			}
			if(ButtonAndCloseMenu("Achieve Compleate") )
			{
				// Same rebuild as Fish Compleate, with all three achievement states also set to 1.
				FishingController.sInstance.m_FishRecordList = new Dictionary<string, FishingModel.FishRecord>();
				
				List<ItemListParam.InnerClass> itemList = GameController.GetItemsByShopType(ShopType.FISH);
				foreach ( ItemListParam.InnerClass item in itemList ){
					FishingModel.FishRecord		record = new FishingModel.FishRecord();
					record.size		= 10;
					record.count	= 1;
					record.achieve1_state	= 1;
					record.achieve2_state	= 1;
					record.achieve3_state	= 1;
					record.isNew	= true;
					FishingController.sInstance.m_FishRecordList[item.ObjectName.ToString()] = record;
				}
			}
			GUILayout.EndHorizontal ();
			
			// Event rows appear only while their event is active, so their buttons cannot be
			// clicked outside it.
			if( EventController.IS_SNOOPY_COIN_CAMPAIGN){
				GUILayout.BeginHorizontal ();
				GUILayout.Label ("Snoopy C",GUILayout.MaxWidth(label_width));
				bool is_add = false;
				int add_point = 0;
				if( ButtonAndCloseMenu("=0") ){
					is_add = true;
					add_point = 0;
				}
				if(ButtonAndCloseMenu("+99") ){
					is_add = true;
					add_point = 99;
				}
				if(ButtonAndCloseMenu("+100") ){
					is_add = true;
					add_point = 100;
				}
				if(ButtonAndCloseMenu("+99999") ){
					is_add = true;
					add_point = 99999;
				}
				if(is_add == true){
					is_add = false;
					
					int eventId	= GameController.GetEventId(ItemList.SNOOPYFOUNTAIN);
					// 0 is handled as a reset: subtracting the current currency brings it to zero
					// instead of adding nothing.
					if( add_point == 0){
						EventController.AddEventCurrency( eventId, -EventController.GetEventCurrency( eventId));
					}
					else{
						EventController.AddEventCurrency( eventId, add_point);
					}
				}
				GUILayout.EndHorizontal ();
			}
			
			if( EventController.IsFlowerPointEventEnable()){
				GUILayout.BeginHorizontal ();
				GUILayout.Label ("Flower P",GUILayout.MaxWidth(label_width));
				bool is_add = false;
				int add_point = 0;
				if( ButtonAndCloseMenu("0") ){
					is_add = true;
					add_point = 0;
				}
				if(ButtonAndCloseMenu("+1") ){
					is_add = true;
					add_point = 1;
				}
				if(ButtonAndCloseMenu("+99") ){
					is_add = true;
					add_point = 99;
				}
				if(ButtonAndCloseMenu("+100") ){
					is_add = true;
					add_point = 100;
				}
				if(ButtonAndCloseMenu("+200") ){
					is_add = true;
					add_point = 200;
				}
				if(ButtonAndCloseMenu("+300") ){
					is_add = true;
					add_point = 300;
				}
				if(ButtonAndCloseMenu("+500") ){
					is_add = true;
					add_point = 500;
				}
				if(ButtonAndCloseMenu("+1000") ){
					is_add = true;
					add_point = 1000;
				}
				if(is_add == true){
					is_add = false;
					
					// 0 reinitializes the controller with the event key instead of subtracting;
					// any other amount is added to point, count rises by one per click whatever
					// the amount, and the on-screen counter is refreshed.
					if( add_point == 0){
						FlowerPointEventController.I.Initialize( EventController.FLOWER_POINT_EVENT.key);
					}
					else{
						FlowerPointEventController.I.m_SaveData.point += add_point;
						FlowerPointEventController.I.m_SaveData.count ++;
						
						EventCurrencyCounterManager.sInstance.SetEventCurrencyText(FlowerPointEventController.I.m_SaveData.point.ToString());
					}
				}
				GUILayout.EndHorizontal ();
			}
			
			if( EventController.IsExplorerPointEventEnable()){
				GUILayout.BeginHorizontal ();
				GUILayout.Label ("Explorer P",GUILayout.MaxWidth(label_width));
				bool is_add = false;
				int add_point = 0;
				if( ButtonAndCloseMenu("0") ){
					is_add = true;
					add_point = 0;
				}
				if(ButtonAndCloseMenu("+1") ){
					is_add = true;
					add_point = 1;
				}
				if(ButtonAndCloseMenu("+99") ){
					is_add = true;
					add_point = 99;
				}
				if(ButtonAndCloseMenu("+100") ){
					is_add = true;
					add_point = 100;
				}
				if(ButtonAndCloseMenu("+200") ){
					is_add = true;
					add_point = 200;
				}
				if(ButtonAndCloseMenu("+300") ){
					is_add = true;
					add_point = 300;
				}
				if(ButtonAndCloseMenu("+500") ){
					is_add = true;
					add_point = 500;
				}
				if(ButtonAndCloseMenu("+1000") ){
					is_add = true;
					add_point = 1000;
				}
				if(is_add == true){
					is_add = false;
					
					if( add_point == 0){
						ExplorerPointEventController.I.Initialize( EventController.EXPLORER_POINT_EVENT.key);
					}
					else{
						// Same handling as the flower row, on the explorer controller's save data.
						ExplorerPointEventController.I.m_SaveData.point += add_point;
						ExplorerPointEventController.I.m_SaveData.count ++;
						
						EventCurrencyCounterManager.sInstance.SetEventCurrencyText(ExplorerPointEventController.I.m_SaveData.point.ToString());
					}
				}
				GUILayout.EndHorizontal ();
			}

			if( EventController.IsFunassyiPearEventEnable()){
				GUILayout.BeginHorizontal ();
				GUILayout.Label ("Funashi C",GUILayout.MaxWidth(label_width));
				bool is_add = false;
				int add_point = 0;
				if( ButtonAndCloseMenu("=0") ){
					is_add = true;
					add_point = 0;
				}
				if(ButtonAndCloseMenu("+99") ){
					is_add = true;
					add_point = 99;
				}
				if(ButtonAndCloseMenu("+100") ){
					is_add = true;
					add_point = 100;
				}
				if(ButtonAndCloseMenu("+99999") ){
					is_add = true;
					add_point = 99999;
				}
				if(is_add == true){
					is_add = false;
					
					int eventId	= GameController.GetEventId(ItemList.PEARFUNASSYI);
					// 0 subtracts the held item count; other amounts go to both the item and its
					// running total item, so a reset leaves the total untouched. The counter text
					// is refreshed in both cases.
					if( add_point == 0){
						PlayerController.AddItemCount( ItemList.PEARFUNASSYI, -PlayerController.GetItemCount(ItemList.PEARFUNASSYI));
					}
					else{
						PlayerController.AddItemCount( ItemList.PEARFUNASSYI, add_point);
						PlayerController.AddItemCount( ItemList.PEARFUNASSYITOTAL, add_point);
					}
					EventCurrencyCounterManager.sInstance.SetEventCurrencyText(PlayerController.GetItemCount(ItemList.PEARFUNASSYI).ToString());
				}
				GUILayout.EndHorizontal ();
			}

			
			GUILayout.BeginHorizontal ();
		    GUILayout.Label ("Summon Order",GUILayout.MaxWidth(label_width));
			orderID = GUILayout.TextField(orderID);
			if( ButtonAndCloseMenu("Summon") )
			{
				// int.Parse throws FormatException on empty or non-numeric text, so the field must
				// hold a number before Summon is pressed.
				ShopLineManager.sInstance.SetVisitor( int.Parse(orderID));
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginVertical();
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Cat Add",GUILayout.MaxWidth(label_width));
			int catCount = 0;
			if( ButtonAndCloseMenu("+1") ){ catCount = 1;}
			if( ButtonAndCloseMenu("+10") ){ catCount = 10;}
			if( ButtonAndCloseMenu("+50") ){ catCount = 50;}
			//座標はカメラの坐標
			Vector3 catPos = CharacterStateBase.NormalizePosition(GameCamera.Position);
			for(int i=0; i<catCount; i++){
				var cat = CatController.PurchaseNewCat();
				cat.transform.localPosition = catPos;
			}
			if( ButtonAndCloseMenu("Neet Cat Leave") ){ CatController.DebugRemoveNeetCat();}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Cat Jump To Center");
			int jumpCount = 0;
			if( ButtonAndCloseMenu("x1") ){ jumpCount = 1;}
			if( ButtonAndCloseMenu("x5") ){ jumpCount = 5;}
			if( ButtonAndCloseMenu("xAllFreeCat") ){ jumpCount = -1;}	// 全ての自由行動猫
			if (jumpCount != 0)
			{
				//座標はカメラの坐標
				CatController.JumpFreeCat(jumpCount, GameCamera.Position);
			}
			GUILayout.EndHorizontal();
			
			GUILayout.EndVertical();
			
			GUILayout.BeginVertical();
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Other");
			if( ButtonAndCloseMenu("Deco +100") ){
				ItemList deco = ItemList.SUNFLOWERSHOWER;
				int id = (int)deco;
				// The int round trip yields the same enum name; the prefab is looked up by that
				// name.
				string itemObjectName = ((ItemList)id).ToString();
				GameObject itemPrefab = GameController.sInstance.GetItemPrefab(itemObjectName);
				for(int i=0;i<100;i++){
					var g = (GameObject)Instantiate(itemPrefab);
					// Unity appends (Clone) to instantiated names; stripping it makes the object
					// name equal the item name.
					g.transform.name = g.transform.name.Replace("(Clone)", string.Empty);
					// FirstOrDefault yields 0 when no empty map id remains, which ends the loop,
					// so fewer than 100 may be placed.
					int mapId = MapController.GetEmptyMapId().FirstOrDefault();
					if(mapId == 0){
						break;
					}
					int mapId_id = mapId;
					
					g.transform.parent	= GameObject.Find("Game").transform;
					var gridController = g.GetComponent<ObjectManager>();
					if (gridController != null) {
						gridController.m_MapId = mapId_id;
						gridController.m_Item = deco;
						gridController.m_ObjectType = (int)deco;
						gridController.m_OldMapId = -1;
						// SetEmptyMapId runs after each placement and before the next lookup of an
						// empty id.
						gridController.SetOnMap(mapId_id);
						MapController.SetEmptyMapId();
					}
				}
			}

			if( ButtonAndCloseMenu("Field + 100") ){
				// Same placement loop as Deco +100, using the FIELD item.
				ItemList deco = ItemList.FIELD;
				int id = (int)deco;
				string itemObjectName = ((ItemList)id).ToString();
				GameObject itemPrefab = GameController.sInstance.GetItemPrefab(itemObjectName);
				for(int i=0;i<100;i++){
					var g = (GameObject)Instantiate(itemPrefab);
					g.transform.name = g.transform.name.Replace("(Clone)", string.Empty);
					int mapId = MapController.GetEmptyMapId().FirstOrDefault();
					if(mapId == 0){
						break;
					}
					int mapId_id = mapId;
					
					g.transform.parent	= GameObject.Find("Game").transform;
					var gridController = g.GetComponent<ObjectManager>();
					if (gridController != null) {
						gridController.m_MapId = mapId_id;
						gridController.m_Item = deco;
						gridController.m_ObjectType = (int)deco;
						gridController.m_OldMapId = -1;
						gridController.SetOnMap(mapId_id);
						MapController.SetEmptyMapId();
					}
				}
			}

			if( ButtonAndCloseMenu("All Extend") ){
				ExtendFieldManager fieldManager;
				fieldManager = GameObject.Find("BackGround").transform.Find("BrokenBridgeBase").GetComponent<ExtendFieldManager>();
				// The bridge and staircase are extended only if active; each call pair starts the
				// extension and skips its waiting time.
				if(fieldManager.gameObject.activeInHierarchy){
					fieldManager.StartExtend();
					fieldManager.SkipTime();
				}
				fieldManager = GameObject.Find("BackGround").transform.Find("BrokenStaircaseBase").GetComponent<ExtendFieldManager>();
				if(fieldManager.gameObject.activeInHierarchy){
					fieldManager.StartExtend();
					fieldManager.SkipTime();
				}
				for(int i=0; i<6; i++){
					string tit = "Kanban_"+i;
					fieldManager = GameObject.Find("Game").transform.Find("BushBox/"+tit).GetComponent<ExtendFieldManager>();
					// Each sign is extended again and again until its object is no longer active
					// in the hierarchy.
					while(fieldManager.gameObject.activeInHierarchy){
						fieldManager.StartExtend();
						fieldManager.SkipTime();
					}
				}
				BrokenFishingObject broken_fishing_point;
				ExtendBuildingObject fishing_building;
				// The fishing point building is extended without an active check.
				broken_fishing_point = GameObject.Find("Game").transform.Find("FishingPointLocater/BrokenFishingPoint").GetComponent<BrokenFishingObject>();
				fishing_building = broken_fishing_point.GetComponent<ExtendBuildingObject>();
				fishing_building.StartExtend();
				fishing_building.SkipTime();
			}
			
			if( ButtonAndCloseMenu("Tree Rock") ){
				Transform Tree_contents;
				Transform Rock_contents;
				Tree_contents = GameObject.Find("Game").transform.Find("TreeBox");
				// Every child of TreeBox and RockBox is processed; each is reserved for
				// destruction before its chop or break effect starts.
				foreach(Transform tree_P in Tree_contents){
					ObstacleTreeManager	Tree = tree_P.GetComponent<ObstacleTreeManager>();
					Tree.DestroyReserve();
					Tree.SetChopAction();
					Tree.SetFallsDownAction(true);
				}
				Rock_contents = GameObject.Find("Game").transform.Find("RockBox");
				foreach(Transform rock_P in Rock_contents){
					RockManager Rock = rock_P.GetComponent<RockManager>();
					Rock.DestroyReserve();
					Rock.CreateParticle();
					Rock.DestroyStart();
				}
			}
			
			if( ButtonAndCloseMenu("All Cat ByeBye!") ){
				ShopLineManager.sInstance.ByeByeAllCat();
				// Adds 600 seconds at the same 10,000,000 scale as the Time row.
				GameController.sInstance.m_DeltaTime	+= 10*60*1000L*1000L*10L;
			}
			
			//アイテムの設定
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();

			//フレンド島
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Friend Island");
			followUID = GUILayout.TextField(followUID);
			if( GUILayout.Button("Follow") )
			{
				int userId = int.Parse (followUID);
			}
			if( GUILayout.Button("be Followed") )
			{
				// Asks the server to make the entered user follow this player; the results are
				// only logged.
				int userId = int.Parse (followUID);
				WebRequest.sInstance.FriendForceFollow (userId, delegate (FriendFollowModel model) {
					Debug.Log ("Force Follow Success");
				}, delegate (FriendFollowModel model) {
					Debug.Log ("Force Follow Error");
				}, null);
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Item");
			// Single-column grid of the sorted names; selected is an index into texts, so the name
			// is parsed back to ItemList below, because sorted order differs from enum order.
			scrollViewVector = GUILayout.BeginScrollView (scrollViewVector, GUILayout.Width(200), GUILayout.Height(150));
    		selected = GUILayout.SelectionGrid (selected, texts, 1);//アイテム名指定してp数分追加
			GUILayout.EndScrollView();
			
			GUILayout.BeginVertical ();
			countString = GUILayout.TextField(countString);
			// +5, +10 and ADD use plain buttons, so the panel stays open for repeated additions.
			if( GUILayout.Button("+5") )
			{
				//デバック用
				ItemList key		= (ItemList) System.Enum.Parse(typeof (ItemList), texts[selected]);
				PlayerController.AddItemCount(key, 5);
				// Param is indexed by the enum value; decoration, non-season and season items also
				// get the same amount added to the box list.
				if( GameController.sInstance.m_ItemList.Param[(int)key].ShopType == ShopType.DECORATION
				  ||GameController.sInstance.m_ItemList.Param[(int)key].ShopType == ShopType.NONSEASON
				  ||GameController.sInstance.m_ItemList.Param[(int)key].ShopType == ShopType.SEASON){
					PlayerController.AddBoxItemList( key, 5);
				}
			}
			if( GUILayout.Button("+10") )
			{
				// こっちもデバック用
				ItemList key		= (ItemList) System.Enum.Parse(typeof (ItemList), texts[selected]);
				PlayerController.AddItemCount(key, 10);
				if( GameController.sInstance.m_ItemList.Param[(int)key].ShopType == ShopType.DECORATION
				   ||GameController.sInstance.m_ItemList.Param[(int)key].ShopType == ShopType.NONSEASON
				   ||GameController.sInstance.m_ItemList.Param[(int)key].ShopType == ShopType.SEASON){
					PlayerController.AddBoxItemList( key, 10);
				}
			}
			GUILayout.EndVertical();

			GUILayout.BeginVertical();
			if( GUILayout.Button("ADD") )
			{
				//観覧のデバック用
				int Getnum			= int.Parse (countString);
				ItemList key		= (ItemList) System.Enum.Parse(typeof (ItemList), texts[selected]);
				PlayerController.AddItemCount(key, Getnum);
				if( GameController.sInstance.m_ItemList.Param[(int)key].ShopType == ShopType.DECORATION
				   ||GameController.sInstance.m_ItemList.Param[(int)key].ShopType == ShopType.NONSEASON
				   ||GameController.sInstance.m_ItemList.Param[(int)key].ShopType == ShopType.SEASON){
					PlayerController.AddBoxItemList( key, 1);
				}
			}
			if( ButtonAndCloseMenu("All Item +99") )
			{
				// 全アイテム、+99
				foreach (ItemList item in Enum.GetValues(typeof(ItemList))){
					// NONE is skipped; READYDECORATION entries in the loaded item table are
					// switched to NONSEASON first, so they pass the box check and stay NONSEASON
					// afterwards.
					if( item == ItemList.NONE){
						continue;
					}
					if( GameController.sInstance.m_ItemList.Param[(int)item].ShopType == ShopType.READYDECORATION ){
						GameController.sInstance.m_ItemList.Param[(int)item].ShopType = ShopType.NONSEASON;
					}
					
					PlayerController.AddItemCount( item, 99);
					if( GameController.sInstance.m_ItemList.Param[(int)item].ShopType == ShopType.DECORATION
					   ||GameController.sInstance.m_ItemList.Param[(int)item].ShopType == ShopType.SEASON
					   ||GameController.sInstance.m_ItemList.Param[(int)item].ShopType == ShopType.NONSEASON){
						PlayerController.AddBoxItemList( item, 99);
					}
				}
			}
			if( ButtonAndCloseMenu("All Item Delete") )
			{
				foreach (ItemList item in Enum.GetValues(typeof(ItemList))){
					if( item == ItemList.NONE){
						continue;
					}
					
					// Each count is taken to zero by adding its negative, and box-type items are
					// also removed from the box.
					int now_item_count = PlayerController.GetItemCount( item);
					PlayerController.AddItemCount( item, -now_item_count);
					if( GameController.sInstance.m_ItemList.Param[(int)item].ShopType == ShopType.DECORATION
					   ||GameController.sInstance.m_ItemList.Param[(int)item].ShopType == ShopType.SEASON
					   ||GameController.sInstance.m_ItemList.Param[(int)item].ShopType == ShopType.NONSEASON){
						PlayerController.GetBox().Remove( item);
					}
				}
			}
			if( ButtonAndCloseMenu("PICK&AX 999") )
			{
				// 木と石を速攻で取る
				PlayerController.AddItemCount( ItemList.PICKAX, 999);
				PlayerController.AddItemCount( ItemList.AX, 999);
			}
			if( ButtonAndCloseMenu("SEED 99") ){
				// 全ての種
				PlayerController.AddItemCount( ItemList.FLORISTSEEDSPRINGNORMAL, 99);
				PlayerController.AddItemCount( ItemList.FLORISTSEEDSPRINGGOOD, 99);
				PlayerController.AddItemCount( ItemList.FLORISTSEEDSPRINGBEST, 99);
			}
			if( ButtonAndCloseMenu("SCOOP 999") ){
				PlayerController.AddItemCount( ItemList.EXPLORERSCOOP, 999);
				PlayerController.AddItemCount( ItemList.EXPLORERSCOOPGOOD, 999);
				PlayerController.AddItemCount( ItemList.EXPLORERSCOOPBEST,999);
			}
			GUILayout.EndVertical();
			
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("MapPoint",GUILayout.MaxWidth(label_width));
			MapGridController[] grid = MapController.m_MapGrid;
			if( ButtonAndCloseMenu("Start") ){
				// Random.Range with ints excludes its max, so ids fall from Int32.MinValue+1 to
				// Int32.MaxValue-1; each cell in the three ground tables gets its table's object
				// type and a fresh id.
				foreach(KeyValuePair<int, int> kvp in MapDefaultTypes.m_FirstGround){
					int uniqueId = UnityEngine.Random.Range (Int32.MinValue+1, Int32.MaxValue); // マップ上のふわふわアイテムに被らないように、個数が増えすぎないように注意
					grid[kvp.Key].m_ObjectType = 442;
					grid[kvp.Key].m_ObjectId = uniqueId;
				}
				foreach(KeyValuePair<int, int> kvp in MapDefaultTypes.m_SecondGround){
					int uniqueId = UnityEngine.Random.Range (Int32.MinValue+1, Int32.MaxValue); // マップ上のふわふわアイテムに被らないように、個数が増えすぎないように注意
					grid[kvp.Key].m_ObjectType = 1133;
					grid[kvp.Key].m_ObjectId = uniqueId;
				}
				foreach(KeyValuePair<int, int> kvp in MapDefaultTypes.m_ThirdGround){
					int uniqueId = UnityEngine.Random.Range (Int32.MinValue+1, Int32.MaxValue); // マップ上のふわふわアイテムに被らないように、個数が増えすぎないように注意
					grid[kvp.Key].m_ObjectType = 1173;
					grid[kvp.Key].m_ObjectId = uniqueId;
				}
			}
			GUILayout.EndHorizontal ();
			
			// Time.time is scaled game time since start, so this clock runs faster under a raised
			// time scale; 3725 seconds shows 1h 2m 5s.
			int cpu_timer = (int)Time.time;
			int cpu_timer_h = cpu_timer/(60*60);
			int cpu_timer_m = (cpu_timer - cpu_timer_h*60*60)/60;
			int cpu_timer_s = cpu_timer - cpu_timer_h*60*60 - cpu_timer_m*60;
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Time");
			GUILayout.Label (cpu_timer_h+"h  "+cpu_timer_m+"m  "+cpu_timer_s+"s");
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Web");
			// Web rows use plain buttons and leave the panel open; results are logged or
			// discarded.
			if(GUILayout.Button("My") ){
				WebRequest.sInstance.GetUserData();
			}
			if(GUILayout.Button("Age") ){
				WebRequest.sInstance.GetUserAge(
					delegate(UserAgeMyModel UserAgeMyModel) {
						Debug.Log ("success");
					},
					delegate() {
						Debug.Log ("failed");
				});
			}
			if(GUILayout.Button("SetAge") ){
				WebRequest.sInstance.UpdateUserAge(1990,1,
					delegate(UserAgeUpdateBirthdayModel UserAgeUpdateBirthdayModel) {
						Debug.Log ("success");
					},
					delegate() {
						Debug.Log ("failed");
				});
			}
			if(GUILayout.Button("WebView") ){
				UIController.OpenWebView("/help/terms");
			}
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Web2");
			if(GUILayout.Button("ErrorCookie") ){
				WebRequest.sInstance.ErrorCookie();
			}
			if(GUILayout.Button("Advanced") ){
				WebRequest.sInstance.GetAdvancedStatus();
			}
			if(GUILayout.Button("SetIslandDeco") ){
				WebRequest.sInstance.SetIslandDeco(1,"1000",0);
			}
			if(GUILayout.Button("IslandName") ){
				WebRequest.sInstance.ChangeIslandName( "test:"+UnityEngine.Random.Range(0,1000).ToString());
			}
			if(GUILayout.Button("getisland") ){
				WebRequest.sInstance.GetFriendIslandData(150,delegate(FriendIslandFromUserIdModel result) {
					
				},  delegate() {
					
				});
			}
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("UserId:"+PlayerController.GetUserId().ToString());
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Cookie:"+CookieManager.GetCookie().ToString());
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("SendLINEMessage");
			if(GUILayout.Button("LINE") ){
				Encryption.EncryptionCheck("zalbetix");
				
				Debug.Log ( LINEMatching.GetInvitationUrl("123456789"));
				Native.PostLine(LINEMatching.GetInvitationUrl("123456789") + "------http://share.example/r/h/e/");
			}
			
			if(GUILayout.Button("BootInLine") ){
				// ランダムな値を暗号化
				int intTest = UnityEngine.Random.Range(1,PlayerController.GetUserId());
				Debug.Log("random_int:" + intTest);
				Encryption.EncryptionCheck(intTest.ToString());
				
				
				// レンダリングした値暗号化
				string randeremedCrypt = Encryption.EncryptRJ256("467710");
				// 保存用の文字列をPlayerPrefsに保持
				PlayerPrefs.SetString("lt", randeremedCrypt);
			}
			
			if(GUILayout.Button("BootInLineMyIsland") ){
				// 自身のisland
				
				// レンダリングした値暗号化
				string mineProfileCrypt = Encryption.EncryptRJ256(PlayerController.GetUserId().ToString());
				// Both boot buttons write the same lt key, so the later press replaces the earlier
				// value.
				PlayerPrefs.SetString("lt", mineProfileCrypt);
			}
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("URLCheck");
			URL = GUILayout.TextField(URL);
			if(GUILayout.Button("Check") ){
				Debug.Log ("URL:"+ URL);
				// Decrypts whatever was typed and logs the result as a user id.
				string candidate = Encryption.DecryptRJ256(URL);	// url-htmlの復号化
				Debug.Log ("UserId:" + candidate);
				
			}
			GUILayout.EndHorizontal ();
			
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("ShowLoginBonus",GUILayout.MaxWidth(label_width));
			if(ButtonAndCloseMenu("ShowLoginBonus") ){
				WebRequest.sInstance.StartLoginBonus("1",false);
			}
			GUILayout.EndHorizontal();
			
			//スクリーンショットボタン!
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("ScreenShotButton",GUILayout.Width(label_width));
			// The button shows the action: OFF while the SS button is enabled, ON while it is
			// disabled; XOR with DEBUG flips the flag.
			if (enableScreenShotButton)
			{
				if (GUILayout.Button("  OFF  "))
				{
					enableScreenShotButton ^= DEBUG;
				}
			}
			else
			{
				if (GUILayout.Button("   ON  "))
				{
					enableScreenShotButton ^= DEBUG;
				}
			}
			GUILayout.EndHorizontal();
			
			//実験用
			GUILayout.BeginHorizontal ();
			GUILayout.Label ("！！！触るな危険！！！",GUILayout.Width(label_width));
			
			//プロセスキル テスト
			if(GUILayout.Button("Process Kill")){
				Native.ProcessKillCommit();
			}
			if(GUILayout.Button("Break Save & Process Kill")){
				// Overwrites one map cell's object type, saves everything, then ends the process,
				// so the next launch loads the altered save.
				MapController.m_MapGrid[899].m_ObjectType = 19;
				GameController.SaveAll();
				Native.ProcessKillCommit();
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal ();
			GUILayout.Label ("Move Island");
			friendUID = GUILayout.TextField(friendUID);
			if( GUILayout.Button("Move") ){
				// Builds a placeholder friend model from fixed fields and the typed user id;
				// int.Parse throws on non-numeric text.
				FriendListDetailModel model = new FriendListDetailModel();
				model.userId = int.Parse(friendUID);
				model.name = "Sample";
				model.likeCount = 0;
				model.lv = 100;
				model.shopLv = 5;
				model.extendFieldLv = 6;
				model.address = string.Empty;
				FriendIslandController.MoveIsland(friendUID, model);
			}
			GUILayout.EndHorizontal();
			GUILayout.EndScrollView();
			GUILayout.EndArea();
		} else
		{
			//ボタンが消えてるかどうか
			if(GUI.Button (PosTest, "DebugMenu"))
			{
				// Opening raises InputEnabled and rebuilds texts before the panel first draws on
				// the next pass, which the item grid depends on.
				openDebugMenu = true;
				InputEnabled ++;
				itemset();
			}

			Rect skipPos = PosTest;
			// Skip sits right after the top-bar rectangle and is 50 units wide.
			skipPos.x += skipPos.width;
			skipPos.width = 50;
			if (GUI.Button(skipPos, "Skip")) {
				// A new skip saves the current scale and runs at x100 for 30; pressing during a
				// skip only adds 30 more, so the saved scale is not overwritten with 100.
				if (skipTime <= 0.0f) {
					skipTime = 30;
					beforeTimeScale = Time.timeScale;
					Time.timeScale = 100.0f;
				} else {
					skipTime += 30;
				}
			}
		}
	}
	
	/// <summary>
	/// Fills texts with every item object name from the loaded item table and sorts it
	/// alphabetically, so grid order is by name; it runs each time the panel opens, and selected
	/// keeps its old index into the new array.
	/// </summary>
	public void itemset()
	{
		ItemListParam item_list = GameController.sInstance.m_ItemList;
		texts = new string[item_list.Param.Length];
		//配列数だけ記憶を使う
		for(int i=0; i<item_list.Param.Length; i++)
		{
			texts[i] = item_list.Param[i].ObjectName.ToString();
		}
		System.Array.Sort(texts);
	}
}
