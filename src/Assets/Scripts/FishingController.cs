/*
 * Holds fishing progress and looks up the fishing parameter tables as a singleton. It covers the
 * fishing level and experience, owned rods and their remaining uses, per-fish catch records, a
 * bait-parameter cache and fishing-event counters. Awake sets sInstance, caches bait parameters by
 * name, collects the UI objects to hide during fishing and finds the fishing-point objects.
 * Because the static accessors all go through sInstance, Awake must run first. Rod-repair queries
 * are handed to m_RodRepairer, and repair completion is passed to callbacks registered by class
 * name. Event progress is kept in separate fields and copied to and from a FishingModel.Event as a
 * whole.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class FishingController : MonoBehaviour
{
	public static FishingController sInstance;
	#region 釣りプレイ(状態で扱う)
		public static Fish					m_TargetFish;
		public          int                 m_FishingLevel;
		public          int                 m_FishingExp;
		public          ItemList            m_UsingRod;
		public          bool                m_LvUpFlag;
		public          int                 m_DummyLevel;
		[HideInInspector]
		public FishingPoint              	m_FishingPoint;
		[HideInInspector]
		public ExtendBuildingObject      	m_BrokenFishingPoint;
		[HideInInspector]
		public GameObject		 		 	m_FishingRepairPoint;
		[HideInInspector]
		public GameObject					m_LureShop;
	#endregion
	
	#region 保存データ
	[SerializeField]
	public Dictionary<string, float> m_FishDictionaryList = new Dictionary<string, float>();
	[SerializeField]
	public Dictionary<string, FishingModel.FishRecord> m_FishRecordList = new Dictionary<string,FishingModel.FishRecord>();
	/// <summary>
	/// Keyed by rod item name. SortedDictionary orders the keys as strings, so "FISHROD10" comes
	/// before "FISHROD2".
	/// </summary>
	[SerializeField]
	public SortedDictionary<string, FishingModel.RodInfo> m_RodList = new SortedDictionary<string, FishingModel.RodInfo>();
    public Dictionary<string, FishingModel.RodInfo> m_RodListIndexSorted 
    { 
        get	
        { 
            // Adds the owned rods in parameter-table order using the names FISHROD1..n, instead of
            // the string-sorted order of m_RodList.
            var rodList = new Dictionary<string, FishingModel.RodInfo>(); 
            for (int paramIndex = 0; paramIndex < this.fishRodParam.Params.Count(); ++paramIndex) {
                var rodname = "FISHROD" + (paramIndex + 1); // ItemListの順番と一緒なので
                if(m_RodList != null && m_RodList.ContainsKey(rodname)) {
                    rodList.Add(rodname, m_RodList[rodname]);
                }
            }
            return rodList;
        } 
    }
        /// <summary>
        /// 86400 seconds is one day. IsSpawnRareFish compares this against
        /// GameController.GetDiffTime of the last rare-fish time.
        /// </summary>
        public long RAREFISH_SPAWN_INTERVAL = 86400; // レアフィッシュ出現条件の時間間隔(秒)
        public long RAREFISH_LATEST_GET_TIME;        // 前回レアフィッシュに引っかかった時刻(ゲーム内時刻)
    #endregion

        // 釣竿修理システム
        [SerializeField] FishingRodRepairer m_RodRepairer;

        #region ギミック
	    public int m_EventNumber;
	    public int m_EventCount = 0;
	    public float m_EventLength = 0.0f;
		public int m_EventGetPresentNum = 0;
	    private bool m_FinishCameraMove = false;
	    private bool m_FinishTouch = false;
        #endregion

        #region ゲームデータ
	    [SerializeField] private FishMoveParam fishMoveParam;
        [SerializeField] private FishFightParam fishFightParam;
        [SerializeField] public FishingBaitParam fishBaitParam;
        [SerializeField] public FishListParam fishParams;
        [SerializeField] public FishingRodParam fishRodParam;
        [SerializeField] public FishingLevelParam fishingLevelParam;
        #endregion

        [Serializable]
		public class TutorialParam {
			public int UnlockLevel = 30;
			public ItemList PresentRod = ItemList.FISHROD1;
			public ItemList PresentBait = ItemList.FISHBAIT1;
			public int PresentBaitNum = 10;
			
			public int CreateBaitLevel = 3;
			public int NewRodLevel = 2;

			public int OrderLimitLevel = 3;
			public int OrderLimitExp = 100;

            public int GoldFishLevel = 2;
            public int GoldFishExp = 15;
		}
		
		#region チュートリアル用パラメータ
		[SerializeField]
		public TutorialParam m_TutorialParam = new TutorialParam();
        #endregion
		
        /// <summary>
        /// Keyed by caller class name; a second registration under the same name is ignored.
        /// </summary>
        Dictionary<string, Action<ItemList>> m_RepairFinishNotifies = new Dictionary<string, Action<ItemList>>();

		// 釣りイベントモデル
		[SerializeField]
		public FishingModel.Event m_Event = new FishingModel.Event();

		// エサのパラメータキャッシュ
		Dictionary<string, FishingBaitParam.Param> m_CachedFishBaitParam = new Dictionary<string, FishingBaitParam.Param>();

		// 除外するUI
		List<GameObject>					m_HideUIList = new List<GameObject>();

        #region 制限
	    public float LimitMinSpeed = 7.0f;	    // 影がはみ出ないための速度制限
	    public float LimitMaxSpeed = 14.0f;
	    public float LimitGaugeDec = 0.001f;    // ゲージの減少の限界
        #endregion




	    void Awake()
		{
			sInstance = this;
			
			foreach( FishingBaitParam.Param param in fishBaitParam.Params ) {
				// Dictionary.Add throws on a duplicate key, so bait names in the table must be
				// unique.
				m_CachedFishBaitParam.Add( param.Name.ToString(), param );
			}

			_CollectHideUIObject();
			_SetUpGameObjects();
		}
		

		
		// 除外するUIを収集
		void _CollectHideUIObject()
		{
            var ui = GameObject.Find("UI").transform;
            var paths = new string[]{
                "Experience",
                "ShutterParent",
                "CatCount",
                "Ruby",
                "Money",
                "SHOP",
                "PresentBox",
                "OrderLine",
                "EventCurrency"
            };
            foreach(var path in paths) {
                var child = ui.Find(path);
                // UI children that are not found are skipped, so SetDefaultUIView only toggles the
                // ones that exist.
                if(child != null) m_HideUIList.Add(child.gameObject);
            }

		}

		void _SetUpGameObjects() {
            // FishingPoint
            var pointTransform = GameObject.Find("Game").transform
                .FindChild("FishingPointLocater/FishingPoint");
			// The lookups need a "Game" object in the scene; a missing point leaves its field
			// unassigned.
			if(pointTransform != null) {
                m_FishingPoint = pointTransform.GetComponent<FishingPoint>();
            }
            var brokenPointTransform = GameObject.Find("Game").transform
                .FindChild("FishingPointLocater/BrokenFishingPoint");
			if(brokenPointTransform != null) {
                m_BrokenFishingPoint = brokenPointTransform.GetComponent<ExtendBuildingObject>();
			}
		}

		void Start()
		{
		}
        void Update() {
        }
        
		#region データ
		// レコード入力(数え、大きさ)
		public void SetFishRecord( FishListParam.InnerClass fishInfo, float fishSize, int missCount )
		{
			FishingModel.FishRecord record = new FishingModel.FishRecord();
			
			// 値が入っていなかった場合
			if( m_FishRecordList.TryGetValue( fishInfo.Name.ToString(), out record ) )
			{
				if( fishSize > record.size )
				{
					m_FishRecordList[ fishInfo.Name.ToString() ].size = fishSize;
				}
			}
			else
			{
				// A first catch creates a record flagged as new with the caught size.
				record = new FishingModel.FishRecord() {
                    size = fishSize,
                    isNew = true,
                };
				m_FishRecordList.Add( fishInfo.Name.ToString(), record );
			}
			
			// The count goes up for both new and existing records; the achievement check then
			// replaces the stored record with its result.
			m_FishRecordList[ fishInfo.Name.ToString() ].count++;
			m_FishRecordList[ fishInfo.Name.ToString() ]
                = FishingAchievement.CheckAchievement( m_FishRecordList[ fishInfo.Name.ToString() ], fishInfo, GetEquipRod(), missCount );
		}
		
		public static void SetFishRecord( FishingModel.FishRecord record, ItemList fishName )
		{		
			// Only replaces records that already exist; a fish with no record is ignored.
			if( sInstance.m_FishRecordList.Any( c => c.Key == fishName.ToString() ) )
			{
				sInstance.m_FishRecordList[ fishName.ToString() ] = record;
			}
		}

		// record取得(一応nullを送らないように)
		public static FishingModel.FishRecord GetFishRecord( ItemList fish )
		{
			FishingModel.FishRecord record = new FishingModel.FishRecord();
			
			if( sInstance.m_FishRecordList.TryGetValue( fish.ToString(), out record ) )
			{
				return record;
			}
			// Returns null when the fish has no record, so callers must check.
			return null;
		}

		// デフォルトのUI状況に戻す
		public void SetDefaultUIView(bool isOn, bool isShutterIgnored = false)
		{
			foreach(GameObject obj in m_HideUIList)
			{
				if(obj.name == "EventCurrency")
				{
					// EventCurrency is shown only when isOn is true and one of the listed events
					// is running; otherwise it is hidden.
					if(isOn)
					{
						if(EventController.IS_SNOOPY_COIN_CAMPAIGN || EventController.IsFlowerPointEventEnable()
							|| EventController.IsExplorerPointEventEnable() || EventController.IsFunassyiPearTradeEnable())
						{
							obj.SetActive( true );
						}
						else
						{
							obj.SetActive( false );
						}

					}
					else
					{
						obj.SetActive( false );
					}
				}
				else if(obj.name == "ShutterParent")
				{
					// Leaves the shutter as it is when the caller asks to ignore it.
					if(isShutterIgnored)
						continue;
					obj.SetActive(isOn);
				}
				else if(obj.name == "PresentBox")
				{
					// With no present pending, the box is neither shown nor hidden.
					if( UIController.m_HasPresent == false ) continue;
					obj.SetActive(isOn);
				}
				else
				{
					obj.SetActive(isOn);
				}
			}
		}
		
		// 魚のエサのカウント加算(未使用)
		public static void AddBaitCount(string baitName, int count)
		{
		}
		
		// FishMoveParam.Param取得
		public static FishMoveParam.Param GetFishMoveParam( string name )
		{
		    var prm = sInstance.fishMoveParam.GetParamByName(name);
		    // Returns a clone so callers can change it without changing the shared table.
		    return (FishMoveParam.Param)prm.Clone();
		}
		
		// FishFightParam.Param取得
		public static FishFightParam.Param GetFishFightParam( string name )
		{
		    var prm = sInstance.fishFightParam.GetParamByName(name);
		    return (FishFightParam.Param)prm.Clone();
		}
		
		// 使用するエサのパラメータ取得
		public static FishingBaitParam.Param GetBaitParam( string name )
		{
			if( sInstance.m_CachedFishBaitParam.ContainsKey( name ) )
				return sInstance.m_CachedFishBaitParam[ name ];
			// Unknown bait names give null, and IsUnlockBait treats that as unlocked.
			return null;
		}
		
		// 魚名取得
		public static FishListParam.InnerClass[] GetFishParam( FishRare rare, BaitName baitName )
		{
			// Keeps the fish of the given rarity whose Bait list contains the bait; the result is
			// empty if none match.
			return sInstance.fishParams.Param.Where( param =>
				param.Rare == rare && 0 <= Array.IndexOf( param.Bait, baitName )
			).ToArray();		
		}
		
		// 魚情報取得
		public static FishListParam.InnerClass GetFishParam( ItemList item )
		{
			int index = 0;
			for( ; index < sInstance.fishParams.Param.Length; ++index )
			{
				if( sInstance.fishParams.Param[ index ].Name == item )
				{
					return sInstance.fishParams.Param[ index ];
				}
			}
			return null;
		}
		
		// 使用できる竿のパラメータ取得
		public static FishingRodParam.Param GetRodParam( ItemList name )
		{
			return sInstance.fishRodParam.GetParamByName( name );
		}
		
		// 現在の漁師Lvのパラメータを取得
		public static FishingLevelParam.Param GetFishingLevelParam( int level )
		{
			return sInstance.fishingLevelParam.GetParamByLevel( level );
		}
		
		// アンロックに必要なポイントを満たしているかどうか
		public static bool IsUnlockBait( ItemList bait )
		{
			FishingBaitParam.Param param = GetBaitParam( bait.ToString() );
			if( param == null ) return true;
			return ( param.UnlockLevel <= GetLevel() );
		}

		// 竿を購入
		public static void BuyRod(string rodName)
		{
			ItemListParam.InnerClass item;
			if(GameController.TryGetItemByName(rodName, out item))
			{
                var rodData = GetRodParam( item.ObjectName );
				// The new rod starts with its full MaxCount uses. SortedDictionary.Add throws if
				// the name is already owned, so a rod must not be bought twice.
				sInstance.m_RodList.Add(rodName, new FishingModel.RodInfo(){isBuy = true, count = rodData.MaxCount, time = string.Empty});
			}
		}

		// 竿を買ったかどうか
		public static bool GetRodBuyStatus(string rodName)
		{
			if(!sInstance.m_RodList.ContainsKey(rodName))
				return false;
			return sInstance.m_RodList[rodName].isBuy;
		}

		// 竿の残り使用回数
		public static int GetRodCount(string rodName)
		{
			if(!sInstance.m_RodList.ContainsKey(rodName))
				return 0;
			return sInstance.m_RodList[rodName].count;
		}

		// 竿を修理する
		public static void StartRepairRod(ItemList rodItem)
		{
            sInstance.m_RodRepairer.StartRepair(rodItem);
		}

		// 修理時間
		public static string GetRepairTime(string rodName)
		{
			var rodItem = GameController.GetItemNameByName(rodName);
			return sInstance.m_RodRepairer.GetRepairFinishTime(rodItem);
		}

		// 修理中か
		public static bool IsRodRepairing(string rodName)
		{
			var rodItem = GameController.GetItemNameByName(rodName);
            return sInstance.m_RodRepairer.IsRepairering(rodItem);
		}

		// どれか竿が修理中か
		public static bool IsRepairingRodExist()
		{
			return sInstance.m_RodRepairer.IsExistRepairingRod();
		}

		// 壊れてるか
		public static bool IsRodBroken(string rodName)
		{
			var rodItem = GameController.GetItemNameByName(rodName);
			return sInstance.m_RodRepairer.IsRodBroken(rodItem);
		}

		// 竿を何か持っているか
		public static bool HasEquipableRod()
		{
			foreach(FishingModel.RodInfo info in sInstance.m_RodList.Values) {
				// Any rod with a nonzero remaining count counts as equipable.
				if(info.count != 0)	return true;
			}
			return false;
		}

		// 現在装備している竿が壊れているか
        public static bool IsCurrentRodBroken() {
			return sInstance.m_RodRepairer.IsRodBroken(sInstance.m_UsingRod);
        }

		// 使用中の竿のインデックス
		public static int GetUsingRodIndex()
		{
			int index = 0;
			// Gives the equipped rod's position in m_RodList's sorted key order. If it is not
			// owned, the result equals the number of rods.
			foreach(string rod in sInstance.m_RodList.Keys)
			{
				if(sInstance.m_UsingRod.ToString() == rod)
					break;
				index++;
			}
			Debug.Log("GetUsingRodIndex " + index);
			return index;
		}

		// 修理中の竿を取得
		public static ItemList GetRepairingRod()
		{
			return sInstance.m_RodRepairer.GetRepairingRod();
		}

        // 修理を無料で終了
        public static void SkipRepairTime(ItemList rodItem) {
            sInstance.m_RodRepairer.FinishRepairRod(rodItem);
        }

        // 起動時に修理を再開
        public static void ResumeRodRepaier() {
            sInstance.m_RodRepairer.ResumeRepair();
        }
		
		// 釣り状態の放棄
		public static void AbortFishing()
		{
			sInstance.m_FishingPoint.AbortFishing();
		}


		// 新しい竿が上位か
		public static FishingRodParam.Param GetSuperordinateRod( FishingRodParam.Param a, FishingRodParam.Param b )
		{
			ItemListParam.InnerClass aItem = GameController.sInstance.m_ItemList.Param[ (int)a.Name ];
			ItemListParam.InnerClass bItem = GameController.sInstance.m_ItemList.Param[ (int)b.Name ];

			// Item entries are indexed by the enum's integer value. b is returned only when its
			// WaitTime is strictly greater, so ties keep a; a wait of 10 against 20 returns b.
			if( aItem.WaitTime < bItem.WaitTime )
				return b;
			else
				return a;
		}
		
		// 購入可能な竿を検索
		public static ItemList GetBuyableRod( bool isCoinOnly = true, bool isSuperordinateOnly = true )
		{
			FishingRodParam.Param comparison = GetRodParam( sInstance.m_UsingRod );
			// Returns the first rod in table order that passes every filter, or NONE.
			foreach( FishingRodParam.Param param in sInstance.fishRodParam.Params ) {
				// コインで購入できない竿は外す
				if(isCoinOnly && 0 < GameController.GetRubyPrice( param.Name ) )
					continue;
				
				// 漁師Lvがアンロックに届かない竿を外す
				if(sInstance.m_FishingLevel < param.UnlockFishingLevel)
					continue;

				// 買い替えの場合、今の竿より下位の物は外す
				if( isSuperordinateOnly && GetSuperordinateRod( comparison, param ) == comparison )
					continue;
				
                // 購入済み竿を検索にかけると、未購入竿が出てこない
				if( sInstance.m_RodList.ContainsKey( param.Name.ToString() ) )
					continue;
				
				return param.Name;
			}
			return ItemList.NONE;
		}

		// アップグレードの際の新規の竿の情報
		public static ItemList GetSuperordinateRod()
		{
			FishingRodParam.Param comparison = GetRodParam( sInstance.m_UsingRod );
            // Returns the first owned rod, in sorted key order, whose WaitTime is greater than the
            // equipped rod's.
            foreach(var rodname in sInstance.m_RodList.Keys) {
                var rod = GetRodParam(GameController.GetItemNameByName(rodname));
                if(GetSuperordinateRod( comparison, rod ) != comparison)
                    return rod.Name;
            }
			return ItemList.NONE;
		}
		
		// 竿使用
		public static void UseFishingRod( string rodName )
		{
			if( !sInstance.m_RodList.ContainsKey( rodName ) )
				return;
			sInstance.m_RodList[ rodName ].count--;
		}
		
		// 使う竿を設定
		public static void EquipRod( ItemList rod )
		{
            // The field is set before the fishing point refreshes its rod.
            sInstance.m_UsingRod = rod;
            sInstance.m_FishingPoint.GetComponent<FishingPoint>().SetFishingRod();
		}
		
		// 使用中の竿を取得
		public static ItemList GetEquipRod()
		{
			return sInstance.m_UsingRod;
		}

        public static FishingModel.RodInfo GetCurrentRodInfo() {
            if(sInstance.m_UsingRod == ItemList.NONE) return null;
            // The equipped rod must be in m_RodList, or the indexer throws.
            return sInstance.m_RodList[ sInstance.m_UsingRod.ToString() ];
        }
		
		// パラメータで使えるかを指定(現在の漁師Lvが指定のLv以上か)
		public static bool IsUnlockRod( ItemList rod )
		{
			FishingRodParam.Param rodParam = GetRodParam( rod );
			return ( rodParam.UnlockFishingLevel <= GetLevel() );
		}
		
		// Lv増加
		public static void AddLevel()
		{
			sInstance.m_FishingLevel++;
		}
		
		// Lv取得
		public static int GetLevel()
		{
			return sInstance.m_FishingLevel;
		}
		
		// 経験値加算チェック
		public static void AddExp( int exp )
		{
			// 上がったらフラグON
            int addExp = exp + GetExp();
			while( true ) {
				FishingLevelParam.Param param = GetFishingLevelParam( GetLevel() );
				
				// 規定Exp以上になってた場合、Lvを上げる必要がある
				if( param.Exp <= addExp ) {
					// 経験値の上限値に達したら加算しない ... [補正
					if( GetFishingLevelParam( GetLevel() + 1 ) == null ) {
						// At the top level the experience is held at one below the requirement,
						// which is the value IsExpCounterStop looks for.
						sInstance.m_FishingExp = param.Exp - 1;
						break;
					}
					else {
						sInstance.m_LvUpFlag = true;
						AddLevel();
						// 太り過ぎると余剰が消えるので、減算で冗長性を持たす...
						addExp -= param.Exp;
						
						// 魚LvUp通知
						WebRequest.sInstance.sendFishingLevelUpActionLog( GetLevel() );
					}
				}
				else {
					sInstance.m_FishingExp = addExp;
					break;
				}
			}
			// The UI is refreshed after the final level and experience are stored.
			FishingFightUI.sInstance.SetUpUI();
		}
		
		// Exp取得
		public static int GetExp()
		{
			return sInstance.m_FishingExp;
		}
		
		// 現在レベルと次のレベルを比較
		public static bool IsExpCounterStop()
		{
			FishingLevelParam.Param param = GetFishingLevelParam( GetLevel() );
			FishingLevelParam.Param nextParam = GetFishingLevelParam( GetLevel() + 1 );
			// True only at the last level with experience held at its cap.
			return ( nextParam == null && sInstance.m_FishingExp == param.Exp - 1 );
		}

		// セーブデータ読み込みと今の時間を比較して再建をどうするか
		public void SetSaveDataToBroken(long startTime, bool hasExtended)
		{
			m_BrokenFishingPoint.SetSaveData(startTime, hasExtended);
            // The broken point gets the saved state first, then exactly one of the two point
            // objects is made active.
            if(hasExtended) {
    			UnlockFishing();
            }
            else {
    			LockFishing();
            }
		}

		// 保存データ用に保存する
		public FishingModel.BrokenInfo GetBrokenInfo()
		{
			return new FishingModel.BrokenInfo(){extendStartTime = m_BrokenFishingPoint.GetExtendStartTime().ToString(), hasExtended = m_BrokenFishingPoint.HasExtended()};
		}

		// 釣り場が壊れている状態に戻す
		public void LockFishing()
		{
			m_BrokenFishingPoint.gameObject.SetActive(true);
			m_FishingPoint.gameObject.SetActive(false);
		}
		
		// 釣り場をアンロックする
		public void UnlockFishing()
		{
			m_BrokenFishingPoint.gameObject.SetActive(false);
			m_FishingPoint.gameObject.SetActive(true);
		}

		// 再建が始まっているか
		public bool HasExtended()
		{
			return m_BrokenFishingPoint.HasExtended();
		}
		
		// LvUpフラグをON/OFF
		public static void SetLvUpFlag(bool flag)
		{
			sInstance.m_LvUpFlag = flag;
		}
		
		// LvUpフラグを取得
		public static bool GetLvUpFlag()
		{
			return sInstance.m_LvUpFlag;
		}
		#endregion
		
		//////////////////////////
		///  チュートリアル的な
		//////////////////////////
		#region チュートリアル
		public static Transform GetBaitFactory()
		{
			return GameObject.Find("Game").transform.FindChild("FishingPointLocater/FishingPoint/FISHBAITFACTORY");
		}
		
		public static Transform GetSignBoard()
		{
			return GameObject.Find("Game").transform.FindChild("FishingPointLocater/FishingPoint/Signboard");
		}
        public void RegisterFinishRepairingRod(string className, Action<ItemList> callback)
        {
            if (!m_RepairFinishNotifies.ContainsKey(className)) {
                m_RepairFinishNotifies.Add(className, callback);
            }
        }

        public void OnFinishRepairingRod(ItemList rodItem)
        {
            foreach(var action in m_RepairFinishNotifies.Values) {
                action(rodItem);
            }
        }

		#endregion
		
		
		//////////////////////////
		///  モード毎に挙動を変えたい
		//////////////////////////
		#region GameMode
		public static bool IsModeFishing()
		{
			// Fishing, Fighting and Cancel count as fishing mode; every other state does not.
			switch( sInstance.m_FishingPoint.state )
			{
				case FishingPoint.State.Fishing:
				case FishingPoint.State.Fighting:
				case FishingPoint.State.Cancel:
				{
					return true;
				}
			}
			return false;
		}
		#endregion
		
		//////////////////////////
		////  超レア魚出現条件の時
		//////////////////////////
		#region 超レア魚出現
		// 現在時刻から判定
		public bool IsSpawnRareFish()
		{
			// Equal to the interval does not count; only a larger difference does.
			return GameController.GetDiffTime( RAREFISH_LATEST_GET_TIME ) > RAREFISH_SPAWN_INTERVAL;
		}
		#endregion
		
		//////////////////////////
		////  漁師Lv毎の釣り人数上限変更
		//////////////////////////
		#region 漁師Lv毎の釣り人数上限変更
		// 出現上限数を取得(釣り人数が同時にどれだけ収まっているか)
		public static int[] m_FishOrderVisitorCountOffset = { 2, 3 };	// LvLine
		public static int GetFishingOrderLimit()
		{
			// Below level 6 the limit is 2; from level 6 on it is 3.
			return ( GetLevel() < 6 ) ? m_FishOrderVisitorCountOffset[ 0 ] : m_FishOrderVisitorCountOffset[ 1 ];
		}
		#endregion
		
		
		//////////////////////////
		///  釣りイベント用
		//////////////////////////
		#region 釣りイベント専用
		// 釣りイベントモデル入力(現在時刻との比較が適切に行われ、パラメータ指定されれば機能する)
		public static void SetFishingEventModel(FishingModel.Event model)
		{
			sInstance.m_Event = model;

		    // Event progress is kept in separate fields so the counters can be updated without
		    // going through the model.
		    sInstance.m_EventNumber = model.number;
		    sInstance.m_EventCount = model.count;
		    sInstance.m_EventLength = model.length;
			sInstance.m_EventGetPresentNum = model.getPresentNum;
		    sInstance.m_FinishCameraMove = model.finishTutorialCameraMove;
		    sInstance.m_FinishTouch = model.finishTutorialTouch;
		}

		// 釣りイベントモデル取得
		public static FishingModel.Event GetFishingEventModel()
		{
			// Builds a new model each time, so edits to it have no effect until it is passed back
			// to SetFishingEventModel.
			return new FishingModel.Event()
			{
				number = sInstance.m_EventNumber,
				count = sInstance.m_EventCount,
				length = sInstance.m_EventLength,
				getPresentNum = sInstance.m_EventGetPresentNum,
				finishTutorialCameraMove = sInstance.m_FinishCameraMove,
				finishTutorialTouch = sInstance.m_FinishTouch
			};
		}

		// バージョンidの一致チェック
		public static bool CheckFishingEventNumber(int num)
		{
			FishingModel.Event fishingClass = GetFishingEventModel();
			if (fishingClass != null) {
				if (num == fishingClass.number)
					return true;
				
				// イベントが飛びは調整する気はありません
				Debug.Log( "New FishingEvent" );
				// On a new event number the counters reset to that number, so the first call
				// returns false and later calls with the same number return true.
				ResetEventCountAndLength(num);
				return false;
			}
			Debug.Log("Model is Null");
			return false;
		}
		
		// idが一致しなかった場合にリセット
		public static void ResetEventCountAndLength(int versionId)
		{
			Debug.Log( "ResetEventCountAndLength" );
			FishingModel.Event fishingClass = GetFishingEventModel();
			if (fishingClass != null) {
				// The tutorial flags are kept; only the number, count, length and present count
				// are reset.
				fishingClass.number = versionId;
				fishingClass.count = 0;
				fishingClass.length = 0.0f;
				fishingClass.getPresentNum = 0;
				SetFishingEventModel(fishingClass);
			}
		}
		
		// 魚を獲った時のイベントのメソッド量を加算する用
		public static void AddEventLength(float length)
		{
			sInstance.m_EventLength += length;
			Debug.Log(string.Format("SumLength:" + sInstance.m_EventLength));
		}

		public static void AddEventCount()
		{
			sInstance.m_EventCount += 1;
			Debug.Log(string.Format("SumCount:" + sInstance.m_EventCount));
		}

		public static void UpdateGetPresentNum(int count )
		{
			sInstance.m_EventGetPresentNum = count;
			Debug.Log(string.Format("SumCount:" + sInstance.m_EventGetPresentNum));
		}

		public static int GetGetPresentNum()
		{
			return sInstance.m_EventGetPresentNum;
		}

		public static bool isReachToAchievement(float oldLength, float newLength)
		{
			int[] tLengthArray = EventController.FISHING_EVENT_AIM_VALUE_ARRAY;
			for(int i=0; i<tLengthArray.Length; i++)
			{
				// True when any target lies in the range above oldLength up to and including
				// newLength. With targets {10, 50}, 8 to 12 is true, but 10 to 12 is false.
				if(oldLength < tLengthArray[i] && tLengthArray[i] <= newLength)
				{
					return true;
				}
			}
			return false;
		}

		// カメラ移動チェック
		public static void FinishEventCameraMove()
		{
			sInstance.m_FinishCameraMove = true;
		}

		// 看板移動チェック
		public static void FinishEventTouchSignBoard()
		{
			sInstance.m_FinishTouch = true;
		}
		
		// カメラ移動
		public static void EventMoveCamera()
		{
			if(sInstance.m_FinishCameraMove)
				return;
			
			// The move is marked finished only when the sign board exists, so it is tried again on
			// a later call otherwise.
			if(GetSignBoard() != null)
			{
				GameController.sInstance.SetCameraPositionDiff(GetSignBoard().position);
				FinishEventCameraMove();
			}
		}
		#endregion
}
