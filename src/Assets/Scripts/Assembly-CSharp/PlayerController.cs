/*
 * Keeps the player's game state in one scene component that is reached through a static instance.
 * The state covers level, experience, coins, rubies, cat counts, per-item inventory, facility
 * counts, box contents, shop unlock sets and various IDs. Nearly every member is a static wrapper
 * that reads or writes a field of sInstance, so Awake must run before any of them is called.
 * Level, experience and money each have a "dummy" display copy, which has its own setters and UI
 * refresh and is kept apart from the real value. Gaining experience leads through AddExperience to
 * AddLevel, which resets experience, grants the level table's unlocks via AddLevelItemSet and
 * sends logs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A serializable wrapper around an ItemList value. Equality and hash code use only the enum, so
/// two wrappers of the same item match as dictionary or set keys. enumValueString is written once,
/// in the constructor, and no member here reads it.
/// </summary>
[System.Serializable]
public class ItemListProperty
{
    [SerializeField]
    private string enumValueString;		// シリアライズして確認するためだけに使う

    [SerializeField]
    private ItemList enumValue;

    /// <summary>
    /// The readable name is captured here only, so it always reflects the value given at
    /// construction.
    /// </summary>
    public ItemListProperty(ItemList value)
    {
        enumValue       = value;
        enumValueString = value.ToString();
    }

    public override string ToString()
    {
        return this.enumValue.ToString();
    }

    public override int GetHashCode()
    {
        return this.enumValue.GetHashCode();
    }

    /// <summary>
    /// Returns false for null or for any object that is not an ItemListProperty. Otherwise it
    /// compares only the enum values, which keeps it consistent with GetHashCode.
    /// </summary>
    public override bool Equals(object obj)
    {
        ItemListProperty id = obj as ItemListProperty;
        return id != null && this.enumValue == id.enumValue;
    }

    // implicit operators
    public static implicit operator ItemList(ItemListProperty property)
    {
        // There is no null check, so converting a null wrapper throws a NullReferenceException.
        return property.enumValue;
    }

    public static implicit operator ItemListProperty(ItemList value)
    {
        // Each conversion from ItemList allocates a new wrapper, so two converted values are never
        // the same reference; compare them with Equals.
        return new ItemListProperty(value);
    }

    public static implicit operator int(ItemListProperty property)
    {
        // Yields the enum's underlying integer, the same index form that m_ItemCount and the item
        // parameter table are read with.
        return (int)property.enumValue;
    }
}

/// <summary>
/// Awake overwrites sInstance, so if more than one component exists, the last one to wake is the
/// one every static member uses.
/// </summary>
public class PlayerController : MonoBehaviour
{
    // 建物の個数
    public const int FACILITIES = 26;

    // モードが解放のレベル
    public const int UNLOCK_MOVE_MODE_LEVEL = 9;

	/// <summary>
	/// Assigned in Awake and dereferenced without null checks by the static members below.
	/// </summary>
	public static PlayerController sInstance;

	public ItemListParam			m_ItemList;
	/// <summary>
	/// Read by GetNextLevelExperience and GetDummyNextLevelExperience; AddLevelItemSet instead
	/// reads GameController's level controller.
	/// </summary>
	public LevelController			m_LvController;
	/// <summary>
	/// Static, so it is shared by every instance; SetUserId only writes it while the stored value
	/// is zero or negative.
	/// </summary>
	public static int				m_UserId;
	public int						m_Level;
	public int						m_DummyLevel;		// 設備解放の表示用ダミー
	public int						m_Money;
	public int						m_DummyMoney;
	public int						m_AllUseMoney;
	public int						m_AllGetMoney;
	public int						m_AllCatCount;
	public int						m_WorkingCatCount;
	public int						m_FreeCatCount;
	public int						m_Ruby;
	public int						m_Experience;
	public int						m_DummyExperience;	// 経験値バーの表示用ダミー
	public int						m_NextLevelExperience;
	/// <summary>
	/// Holds one slot per ItemList value, indexed by the enum cast to int and sized in Awake.
	/// </summary>
	public int[]					m_ItemCount;
	public int						m_MaxBarnCount;
	public int						m_MaxSiloCount;
	public bool						m_LvUpFlag = false;
	/// <summary>
	/// Indexed by facility id and replaced as a whole by SetFacilityCount, which pads short lists
	/// to FACILITIES entries.
	/// </summary>
	public int[]					m_FacilityCount;
	public bool						m_LoodFinishingFlag = false;
	public long						m_SpecialOrderVisitDate;
	public List<int>				m_AcceptedPresentIds;
	public int						m_LatestNewsId = 0;
	public FriendListInfoModel				m_MyIslandInfo;		// 自分のアイランド情報(友達の島でのみ使用)

	// ボックスにあるグッズ
	public Dictionary<ItemList, int> m_BoxItemList2 = new Dictionary< ItemList, int >();

	// カフェで売っている商品（購入している商品）
	public HashSet<ItemList>		m_UnlockedShopItemList = new HashSet<ItemList>();

	// 新しく+で売っている商品
	public HashSet<ItemList>		m_NewShopItemList = new HashSet<ItemList>();

	//　置いてある装飾の紐付いている敷物
	public HashSet<int>				m_TurnObjectMapId = new HashSet<int>();

	// 置いてある敷物の紐付いている装飾
	public HashSet<int>				m_TurnTileMapId = new HashSet<int>();

	// UIText
	public TextMeshHelper			m_UserIdText;
	public TextMeshHelper			m_MoneyText;

	void Awake()
	{
		sInstance			= this;
		// m_ItemList must already be assigned in the inspector, because it is dereferenced here.
		// The array length follows the item table so every item index has a slot.
		m_ItemCount			= new int[ m_ItemList.Param.Length ];
	}

	void Start()
	{
	}

	void Update()
	{
	}

	public static bool LoodFinishing()
	{
		return sInstance.m_LoodFinishingFlag;
	}

	// ID設定
	public static void SetUserId( int id )
	{
		Debug.Log( "id:" + id );
		// Once a positive id is stored, later calls are ignored: SetUserId(5) then SetUserId(7)
		// leaves 5. Debug.Log runs before this check, so ignored ids are still logged.
		if ( 0 < m_UserId ) { return; }

		m_UserId = id;
	}

	// ID取得
	public static int GetUserId()
	{
		return m_UserId;
	}

	// Level追加
	public static void AddLevel()
	{
		// The level is incremented first because AddLevelItemSet reads the table row for the new
		// level. Experience is reset to 0 here, and AddExperience then re-adds any carried-over
		// amount.
		sInstance.m_Level		  += 1;
		Native.TrackPageView( "/Level/" + sInstance.m_Level );
		SetExperience( 0 );
		AddLevelItemSet();

		EventController.sInstance.UpdateEventUI();

		// From level 10 on, every level-up reruns SeasenDecoAdd. Set semantics make the repeated
		// unlocks harmless.
		if ( 10 <= sInstance.m_Level ) {
			sInstance.SeasenDecoAdd();
		}

		//ログデータの送信
		WebRequest.sInstance.sendLogData( "[" + LogController.GenerateLogDataJson( 1, 0, GetLevel(), string.Empty ) + "]" );
		//アクションログの送信
		WebRequest.sInstance.sendUserLevelUpActionLog();
	}

	public static void AddDummyLevel()
	{
		// Only the display level changes here. m_LvUpFlag is set whether or not the dialog opens
		// below.
		sInstance.m_DummyLevel++;
		SetDummyExperience( 0 );

		sInstance.m_LvUpFlag = true;

		// The level-up dialog and jingle are skipped while the screen is being touched, while
		// touch input is disabled, or while another dialog panel is in front.
		if (!TouchController.GetTouchingFlag() && TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null) {  // タッチ中だった場合解放アニメは開かない
			UIController.OpenDialog( "DialogLevelUp", null );
			SoundManager.GetInstance().PlayJingle( SoundManager.JINGLE.LevelUp );
		}

		UIController.SetLevel();
	}

	// DummyLevel取得
	public static int GetDummyLevel()
	{
		return sInstance.m_DummyLevel;
	}

	// Level取得
	public static int GetLevel()
	{
		return sInstance.m_Level;
	}

	// DummyLvをリアルの値に設定
	public static void SyncDummyLevel()
	{
		sInstance.m_DummyLevel = sInstance.m_Level;
	}

	// Level設定
	public static void SetLevel( int lv )
	{
		// Setting both copies keeps the display level equal to the real one.
		sInstance.m_Level      = lv;
		sInstance.m_DummyLevel = lv;

		UIController.SetLevel();
	}

	// 所持コイン追加内部処理
	public static bool AddMoneyInternal(int addMoney, ref int money, ref int allGetMoney)
	{
		// Rejects any change that would make the balance negative, returning false and leaving
		// both references unchanged. With money 100 and addMoney -150, it returns false.
		if ( money + addMoney < 0 ) {
			return false;
		}

		// allGetMoney grows by the absolute amount in both branches, so gains and spends both add
		// to it. For money 100 and addMoney +50: money becomes 150, allGetMoney rises by 50,
		// TOTAL_GET_COIN is counted up by 50 and TOTAL_COIN is overwritten with 150.
		money          = money + addMoney;
		if ( 0 < addMoney ) {
			allGetMoney = allGetMoney + addMoney;
		}
		else {
			allGetMoney = allGetMoney + Mathf.Abs( addMoney );
		}
		
		// アチーブメント
		if( 0 < addMoney && AchievementController.sInstance != null ) {
			AchievementController.sInstance.CountUp( "TOTAL_GET_COIN", addMoney );                  // コインを足す
			AchievementController.sInstance.Overwrite( "TOTAL_COIN", money );
		}

		return true;
	}

	// 所持コイン追加
	public static bool AddMoney( int addMoney, bool sound = false )
	{
		// A save is scheduled for any negative amount before the balance check, so it is requested
		// even when the spend is then refused.
		if(addMoney < 0){
			AutoSave.SaveWhenNextFrame();
		}
		// On a friend's island the change goes to the player's own island through
		// FriendIslandController. Otherwise it applies to m_Money, with m_AllUseMoney passed in as
		// the running total.
		if ( !FriendIslandController.In() ) {
			return AddMoneyInternal( addMoney, ref sInstance.m_Money, ref sInstance.m_AllUseMoney );
		} else {
			return FriendIslandController.AddMoneyToMyIsland( addMoney );
		}
	}

	// Dummy所持コイン追加
	public static void AddDummyMoney( int addMoney, bool sound = true )
	{
		// The display balance has no lower bound and is not checked against the real balance.
		sInstance.m_DummyMoney += addMoney;

		UIController.SetMoney( sound );
	}

	// 所持コイン取得
	public static bool HasMoney( int price )
	{
		// The price is added, not subtracted, so callers pass costs as negative numbers: money 100
		// with price -120 gives false. It reads m_Money directly, with no friend-island branch,
		// unlike GetMoney.
		return 0 <= sInstance.m_Money + price;
	}
	
	// 所持コイン取得
	public static int GetMoney()
	{
		return !FriendIslandController.In() ? sInstance.m_Money
										 : FriendIslandController.GetMoneyFromMyIsland();
	}

	// Dummy所持コイン取得
	public static int GetDummyMoney()
	{
		return sInstance.m_DummyMoney;
	}

	// 所持コイン設定
	public static void SetMoney( int money )
	{
		// A direct overwrite: it skips the negative check, the running totals and the achievements
		// that AddMoney applies.
		sInstance.m_Money = money;

		UIController.SetMoney( false );
	}

	// 所持コイン設定
	public static void SetDummyMoney( int money, bool sound = true )
	{
		sInstance.m_DummyMoney = money;

		UIController.SetMoney( sound );
	}

	// 累計使用コイン取得
	public static int GetAllUseMoney()
	{
		return sInstance.m_AllUseMoney;
	}

	// 累計使用コイン設定
	public static void SetAllUseMoney( int count )
	{
		sInstance.m_AllUseMoney = count;
	}

	// 累計獲得コイン取得
	public static int GetAllGetMoney()
	{
		return sInstance.m_AllGetMoney;
	}

	// 累計獲得コイン設定
	public static void SetAllGetMoney( int count )
	{
		sInstance.m_AllGetMoney = count;
	}

	// 累計屈指ネコ数追加
	public static void AddAllCatCount( int addAllCatCount )
	{
		// Unlike AddMoneyInternal, this uses AchievementController.sInstance without a null check,
		// so that controller must exist when this is called.
		sInstance.m_AllCatCount += addAllCatCount;

		UIController.SetCatCount();

		// アチーブメント
		AchievementController.sInstance.Overwrite( "TOTAL_WORK_NYANKO", sInstance.m_AllCatCount );	// 採掘ネコ数
	}

	// 作業中ネコ数追加
	public static void AddWorkingCatCount( int addWorkingCatCount )
	{
		sInstance.m_WorkingCatCount += addWorkingCatCount;

		UIController.SetCatCount();
	}

	// 累計採用ネコ数取得
	public static int GetAllCatCount()
	{
		return sInstance.m_AllCatCount;
	}

	// 累計採用ネコ数設定
	public static void SetAllCatCount( int count )
	{
		sInstance.m_AllCatCount = count;

		UIController.SetCatCount();
	}

	// 作業中ネコ数取得
	public static int GetWarkingCatCount()
	{
		return sInstance.m_WorkingCatCount;
	}

	// お散歩中ネコ数を除いた採用ネコ数取得
	public static int GetFreeCatCount()
	{
		// Derived from the two stored counts, for example 12 total and 5 working give 7; the
		// m_FreeCatCount field is not consulted.
		int freeCatCount = GetAllCatCount() - GetWarkingCatCount();
		return freeCatCount;
	}

	// Ruby更新
	public static bool UpdateRuby( int count, bool sound = true )
	{
		// A negative count is rejected and m_Ruby is kept, but the UI refresh runs in both
		// branches.
		if( 0 <= count ) {
			sInstance.m_Ruby = count;

			UIController.SetRuby( sound );

			return true;
		}

		UIController.SetRuby( sound );

		return false;
	}

	// Ruby取得
	public static int GetRuby()
	{
		return sInstance.m_Ruby;
	}

	// Experience追加
	public static void AddExperience( int addExperience )
	{
		// Level-ups cascade through recursion. Example: at level 3 with a threshold of 100 and 90
		// experience, adding 130 gives 220. The overflow of 120 is kept, AddLevel resets
		// experience to 0 and moves to level 4, and AddExperience(120) then tests the level-4
		// threshold.
		sInstance.m_Experience += addExperience;

		if( GetExperience() >= GetNextLevelExperience() ) {
			int nextExp = GetExperience() - GetNextLevelExperience();
			AddLevel();
			AddExperience( nextExp );
		}
	}

	// Dummyパラメータ Experience追加
	public static void AddDummyExperience( int addExperience )
	{
		// Mirrors AddExperience on the display copies. The UI refresh and sound run at each
		// recursion depth, so gaining two levels at once plays the sound three times.
		sInstance.m_DummyExperience += addExperience;

		if( GetDummyExperience() >= GetDummyNextLevelExperience() ) {
			int nextExp = GetDummyExperience() - GetDummyNextLevelExperience();
			AddDummyLevel();
			AddDummyExperience( nextExp );
		}

		UIController.SetExperience();

		SoundManager.GetInstance().Play( SoundManager.SE.ExperienceEnter );
	}

	// Experience取得
	public static int GetExperience()
	{
		return sInstance.m_Experience;
	}

	// Dummyパラメータ Experience取得
	public static int GetDummyExperience()
	{
		return sInstance.m_DummyExperience;
	}

	// Experience設定
	public static void SetExperience( int exp )
	{
		sInstance.m_Experience = exp;
	}

	// DummyパラメータExperience設定
	public static void SetDummyExperience( int exp )
	{
		sInstance.m_DummyExperience = exp;

		UIController.SetExperience();
	}

	// NextLevelExperience取得
	public static int GetNextLevelExperience()
	{
		int lv = GetLevel();
		// Param[lv] holds the experience needed to leave level lv, so the table must have a row
		// for every reachable level. m_NextLevelExperience is not read here.
		int nextLevelExp = sInstance.m_LvController.Param[ lv ].Experience;
		return nextLevelExp;
	}

	// DummyパラメータNextLevelExperience取得
	public static int GetDummyNextLevelExperience()
	{
		int lv = GetDummyLevel();
		int nextLevelExp = sInstance.m_LvController.Param[ lv ].Experience;
		return nextLevelExp;
	}

	// NextLevelExperience設定
	public static void SetNextLevelExperience( int exp )
	{
		// Stores the value and refreshes the UI, but the level-up checks read the table through
		// GetNextLevelExperience, not this field.
		sInstance.m_NextLevelExperience = exp;

		UIController.SetExperience();
	}


	// アイテム個数追加
	public static bool AddItemCount( ItemList addItemKind, int addItemCount )
	{
		// NONE is refused. Any other kind indexes the array directly, without the range check
		// GetItemCount has, and a negative count can take the total below zero.
		if ( addItemKind == ItemList.NONE ) { return false; }
		sInstance.m_ItemCount[ (int)addItemKind ] += addItemCount;

		//ほっぺた倉庫のローカル通知
		if(ShutterNormalManager.sInstance != null){
			ShutterNormalManager.sInstance.SetInnerShutter(null,null);
		}
		
		// Tutorial
		TutorialController.OnGetItem( addItemKind, addItemCount );

		// アチーブメント
		if ( 0 < addItemCount ) {
			AchievementController.sInstance.CountUpItem( addItemKind, addItemCount );
		}


		return true;
	}

	// アイテム個数取得
	public static int GetItemCount( ItemList ItemKind )
	{
		int kind = (int)ItemKind;
		// Out-of-range kinds, negative or beyond the array, read as 0 instead of throwing.
		if ( kind < 0 || sInstance.m_ItemCount.Length <= kind ) { return 0; }

		return sInstance.m_ItemCount[ kind ];
	}

	// アイテム個数設定
	public static void SetItemCount( int[] itemlist )
	{
		// Copies the shorter of the two lengths. A shorter saved array leaves the trailing counts
		// unchanged, and a longer one is truncated.
		System.Array.Copy( itemlist, sInstance.m_ItemCount, 
				Mathf.Min( itemlist.Length, sInstance.m_ItemCount.Length ) ); 
	}

	// 倉庫の最大数追加
	public static void AddMaxBarnCount( int addCount )
	{
		sInstance.m_MaxBarnCount += addCount;
	}

	// 倉庫の最大数取得
	public static int GetMaxBarnCount()
	{
		return sInstance.m_MaxBarnCount;
	}

	// サイロの最大数追加
	public static void AddMaxSiloCount( int addCount )
	{
		sInstance.m_MaxSiloCount += addCount;

		if ( UIController.sInstance != null ) {
		}
	}

	// サイロの最大数取得
	public static int GetMaxSiloCount()
	{
		return sInstance.m_MaxSiloCount;
	}

	// レベルアップフラグ設定
	public static void SetLvUpFlag( bool flag )
	{
		sInstance.m_LvUpFlag = flag;
	}

	// レベルアップフラグ
	public static bool GetLvUpFlag()
	{
		return sInstance.m_LvUpFlag;
	}

	// 設備の数一覧取得
	public static int GetFacilityCount( int facilityId ) {
	    // There is no range check; facilityId must be below the length of the array last set by
	    // SetFacilityCount.
	    return sInstance.m_FacilityCount[facilityId];
	}

	// 設備の数一覧設定
	public static void SetFacilityCount( int[] list )
	{
		var l = list;
		// A list shorter than FACILITIES is copied into a new array whose missing entries become
		// 3; a 24-entry list gets indices 24 and 25 set to 3. A list of FACILITIES or more entries
		// is stored as the same array, so later increments change the caller's array.
		if( list.Length < FACILITIES ) {
			l = new int[FACILITIES];
			for( int i = 0; i < list.Length; i++ ) {
				l[i] = list[i];
			}
			for( int i = list.Length; i < l.Length; i++ ) {
				l[i] = 3;
			}
		}

		sInstance.m_FacilityCount = l;
	}

	// 設備の数追加
	public static void AddFacilityCount( int facilityId )
	{
		sInstance.m_FacilityCount[facilityId]++;
	}

	// 特注品の最終閲覧日時取得
	public static long GetSpecialOrderVisitDate()
	{
		return sInstance.m_SpecialOrderVisitDate;
	}

	// 特注品の最終閲覧日時設定
	public static void SetSpecialOrderVisitDate( long date )
	{
		sInstance.m_SpecialOrderVisitDate = date;
	}

	// ボックスにあるアイテム追加
	public static void AddBoxItemList( ItemList item, int n = 1 )
	{
		var box = sInstance.m_BoxItemList2;
		int current;
		// Adds n to an existing count or creates the entry with n; n itself is not validated.
		if ( box.TryGetValue( item, out current ) ) {
			box[item] = current + n;
		} else {
			box.Add( item, n );
		}
	}

	// ボックスにあるアイテム削除
	public static void RemoveBoxItemList( ItemList item )
	{
		var box = sInstance.m_BoxItemList2;
		int n;
		if ( box.TryGetValue( item, out n ) ) {
			// Decrements by one and removes the key once the count reaches zero or below. Items
			// that are not present are ignored.
			if ( --n <= 0 ) {
				box.Remove( item );
			} else {
				box[ item ] = n;
			}
		}
	}

	// ボックスにあるかチェック
	public static bool InBox( ItemList item )
	{
		// Presence of a key is the test, so this stays true only while the entry exists;
		// RemoveBoxItemList deletes it at zero.
		return sInstance.m_BoxItemList2.ContainsKey( item );
	}

	// ボックスにある個数
	public static int GetCountInBox( ItemList item )
	{
		int n;
		if ( sInstance.m_BoxItemList2.TryGetValue( item, out n ) ) {
			return n;
		}

		return 0;
	}

	// ボックスにあるアイテム取得
	public static Dictionary<ItemList, int> GetBox()
	{
		// Returns the live dictionary, so changes made by callers alter the player's box directly.
		return sInstance.m_BoxItemList2;
	}

	// カフェでNEWシールが付いている商品
	public static void SetNewShopItemList( HashSet<ItemList> list )
	{
		// Replaces the set by reference; later Add and Remove calls act on the caller's set.
		sInstance.m_NewShopItemList = list;
	}

	// カフェでNEWシールが付いている商品をリストを取得
	public static HashSet<ItemList> GetNewShopItemList()
	{
		return sInstance.m_NewShopItemList;
	}

	// カフェでNEWシールが付いている商品追加
	public static void AddNewShopItemList( ItemList item )
	{
		sInstance.m_NewShopItemList.Add( item );
	}

	// カフェでNEWシールが付いている商品削除
	public static void RemoveNewShopItemList( ItemList item )
	{
		if ( sInstance.m_NewShopItemList.Contains( item ) ) {
			sInstance.m_NewShopItemList.Remove( item );
		}
	}

	// 指定した商品がカフェでNEWシールが付いているか
	public static bool CheckNewShopItemList( ItemList item )
	{
		return sInstance.m_NewShopItemList.Contains( item );
	}

	// カフェで購入した商品
	public static bool AddShopLineItemList( ItemList item )
	{
		// HashSet.Add returns false when the item was already unlocked.
		return sInstance.m_UnlockedShopItemList.Add( item );
	}

	// カフェで購入した商品削除
	public static void RemoveShopLineItemList( ItemList item )
	{
		if ( sInstance.m_UnlockedShopItemList.Contains( item ) ) {
			sInstance.m_UnlockedShopItemList.Remove( item );
		}
	}

	// カフェで購入した商品
	public static HashSet<ItemList> GetUnlockedShopLineItemList()
	{
		return sInstance.m_UnlockedShopItemList;
	}

	// カフェで購入した商品
	public static void SetUnlockedShopLineItemList( HashSet<ItemList> list )
	{
		sInstance.m_UnlockedShopItemList = list;
	}

	// 指定した商品はカフェで購入しているか
	public static bool CheckShopLineItem( ItemList item )
	{
		return sInstance.m_UnlockedShopItemList.Contains( item );
	}

	// 装飾と紐付いているタイル
	public static HashSet<int> GetTurnObjectMapId()
	{
		return sInstance.m_TurnObjectMapId;
	}

	public static void SetTurnObjectMapId( HashSet<int> turnMapId )
	{
		sInstance.m_TurnObjectMapId = turnMapId;
	}

	// タイルと紐付いている装飾
	public static HashSet<int> GetTurnTileMapId()
	{
		return sInstance.m_TurnTileMapId;
	}

	public static void SetTurnTileMapId( HashSet<int> turnMapId )
	{
		sInstance.m_TurnTileMapId = turnMapId;
	}

	// 移動モードが解禁されたか
	public static bool IsMoveModeActived() {
		// True from level 9 onward, the value of UNLOCK_MOVE_MODE_LEVEL.
		return UNLOCK_MOVE_MODE_LEVEL <= PlayerController.GetLevel();
	}

	// レベルアップで解放するアイテムを取得
	public static void AddLevelItemSet()
	{
		// 新しく解放するアイテム
		int intLv = PlayerController.GetLevel();
		// Processes the six unlock slots of the new level's table row the same way, each only when
		// its item is not NONE and its function type is unlocked. getCoin is assigned, not summed,
		// so if several slots hold COIN, the last such slot decides the amount granted.
		int getCoin = 0;
		// 設備解放
		LevelController lvController = GameController.sInstance.m_LevelController;
		// ショップ
		ItemListParam itemList = GameController.sInstance.m_ItemList;
		// 解放演出用
		List<ItemList> showList = new List<ItemList>();

		// Slot pattern: record the item for display, add it to the inventory unless it is COIN or
		// its count is zero or less, and if its shop type is neither NONE nor DECORATION, mark it
		// new, unlock it and unlock its color variants.
		if ( lvController.Param[ intLv ].LevelUnLockItem_0 != ItemList.NONE
		  && FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)lvController.Param[intLv].LevelUnLockItem_0].FunctionType) ) {
			showList.Add( lvController.Param[ intLv ].LevelUnLockItem_0 );
			if ( 0 < lvController.Param[ intLv ].LevelUnLockItemCount_0
			  && lvController.Param[ intLv ].LevelUnLockItem_0 != ItemList.COIN ) {
				AddItemCount( (ItemList)lvController.Param[intLv].LevelUnLockItem_0, lvController.Param[intLv].LevelUnLockItemCount_0 );
			}
			if( lvController.Param[ intLv ].LevelUnLockItem_0 != ItemList.NONE ) {
				// 解放アイテムがショップで売っているものか
				if ( itemList.Param[ (int)lvController.Param[ intLv ].LevelUnLockItem_0 ].ShopType != ShopType.NONE && itemList.Param[ (int)lvController.Param[ intLv ].LevelUnLockItem_0 ].ShopType != ShopType.DECORATION ) {
					AddNewShopItemList( lvController.Param[ intLv ].LevelUnLockItem_0 );                //  新規でカフェに解放されるアイテムを追加
					AddShopLineItemList( lvController.Param[ intLv ].LevelUnLockItem_0 );				// 購入なしでカフェに表示されるようにする
					ColorVariationDecoAdd( lvController.Param[ intLv ].LevelUnLockItem_0 );				// つづきのカラーを解放したら他のカラーを表示するようにする
				}else if( lvController.Param[ intLv ].LevelUnLockItem_0 == ItemList.COIN ) {
					getCoin = lvController.Param[ intLv ].LevelUnLockItemCount_0;
				}
			}
		}
		if ( lvController.Param[ intLv ].LevelUnLockItem_1 != ItemList.NONE
		  && FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)lvController.Param[intLv].LevelUnLockItem_1].FunctionType) ) {
			showList.Add( lvController.Param[ intLv ].LevelUnLockItem_1 );
			if ( 0 < lvController.Param[ intLv ].LevelUnLockItemCount_1
			  && lvController.Param[ intLv ].LevelUnLockItem_1 != ItemList.COIN ) {
				AddItemCount( (ItemList)lvController.Param[intLv].LevelUnLockItem_1, lvController.Param[intLv].LevelUnLockItemCount_1 );
			}
			if( lvController.Param[ intLv ].LevelUnLockItem_1 != ItemList.NONE ) {
				// 解放アイテムがショップで売っているものか
				if ( itemList.Param[ (int)lvController.Param[ intLv ].LevelUnLockItem_1 ].ShopType != ShopType.NONE && itemList.Param[ (int)lvController.Param[ intLv ].LevelUnLockItem_1 ].ShopType != ShopType.DECORATION ) {
					AddNewShopItemList( lvController.Param[ intLv ].LevelUnLockItem_1 );
					AddShopLineItemList( lvController.Param[ intLv ].LevelUnLockItem_1 );
					ColorVariationDecoAdd( lvController.Param[ intLv ].LevelUnLockItem_1 );
				}else if( lvController.Param[ intLv ].LevelUnLockItem_1 == ItemList.COIN ) {
					getCoin = lvController.Param[ intLv ].LevelUnLockItemCount_1;
				}
			}
		}
		if ( lvController.Param[ intLv ].LevelUnLockItem_2 != ItemList.NONE
		  && FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)lvController.Param[intLv].LevelUnLockItem_2].FunctionType) ) {
			showList.Add( lvController.Param[ intLv ].LevelUnLockItem_2 );
			if ( 0 < lvController.Param[ intLv ].LevelUnLockItemCount_2
			  && lvController.Param[ intLv ].LevelUnLockItem_2 != ItemList.COIN ) {
				AddItemCount( (ItemList)lvController.Param[intLv].LevelUnLockItem_2, lvController.Param[intLv].LevelUnLockItemCount_2 );
			}
			if( lvController.Param[ intLv ].LevelUnLockItem_2 != ItemList.NONE ) {
				// 解放アイテムがショップで売っているものか
				if ( itemList.Param[ (int)lvController.Param[ intLv ].LevelUnLockItem_2 ].ShopType != ShopType.NONE && itemList.Param[ (int)lvController.Param[ intLv ].LevelUnLockItem_2 ].ShopType != ShopType.DECORATION ) {
					AddNewShopItemList( lvController.Param[ intLv ].LevelUnLockItem_2 );
					AddShopLineItemList( lvController.Param[ intLv ].LevelUnLockItem_2 );
					ColorVariationDecoAdd( lvController.Param[ intLv ].LevelUnLockItem_2 );
				}else if( lvController.Param[ intLv ].LevelUnLockItem_2 == ItemList.COIN ) {
					getCoin = lvController.Param[ intLv ].LevelUnLockItemCount_2;
				}
			}
		}
		if ( lvController.Param[ intLv ].LevelUnLockItem_3 != ItemList.NONE
		  && FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)lvController.Param[intLv].LevelUnLockItem_3].FunctionType) ) {
			showList.Add( lvController.Param[ intLv ].LevelUnLockItem_3 );
			if ( 0 < lvController.Param[ intLv ].LevelUnLockItemCount_3
			  && lvController.Param[ intLv ].LevelUnLockItem_3 != ItemList.COIN ) {
				AddItemCount( (ItemList)lvController.Param[intLv].LevelUnLockItem_3, lvController.Param[intLv].LevelUnLockItemCount_3 );
			}
			if( lvController.Param[ intLv ].LevelUnLockItem_3 != ItemList.NONE ) {
				// 解放アイテムがショップで売っているものか
				if ( itemList.Param[ (int)lvController.Param[ intLv ].LevelUnLockItem_3 ].ShopType != ShopType.NONE && itemList.Param[ (int)lvController.Param[ intLv ].LevelUnLockItem_3 ].ShopType != ShopType.DECORATION ) {
					AddNewShopItemList( lvController.Param[ intLv ].LevelUnLockItem_3 );
					AddShopLineItemList( lvController.Param[ intLv ].LevelUnLockItem_3 );
					ColorVariationDecoAdd( lvController.Param[ intLv ].LevelUnLockItem_3 );
					// Only in slot 3, CHICKENCOOP has its NEW mark removed right after it is
					// added, so it is unlocked without the mark.
					if ( lvController.Param[ intLv ].LevelUnLockItem_3 == ItemList.CHICKENCOOP ) {
						RemoveNewShopItemList( lvController.Param[ intLv ].LevelUnLockItem_3 );
					}
				}else if( lvController.Param[ intLv ].LevelUnLockItem_3 == ItemList.COIN ) {
					getCoin = lvController.Param[ intLv ].LevelUnLockItemCount_3;
				}
			}
		}
		if ( lvController.Param[ intLv ].LevelUnLockItem_4 != ItemList.NONE
		  && FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)lvController.Param[intLv].LevelUnLockItem_4].FunctionType) ) {
			showList.Add( lvController.Param[ intLv ].LevelUnLockItem_4 );
			if ( 0 < lvController.Param[ intLv ].LevelUnLockItemCount_4
			  && lvController.Param[ intLv ].LevelUnLockItem_4 != ItemList.COIN ) {
				AddItemCount( (ItemList)lvController.Param[intLv].LevelUnLockItem_4, lvController.Param[intLv].LevelUnLockItemCount_4 );
			}
			if( lvController.Param[ intLv ].LevelUnLockItem_4 != ItemList.NONE ) {
				// 解放アイテムがショップで売っているものか
				if ( itemList.Param[ (int)lvController.Param[ intLv ].LevelUnLockItem_4 ].ShopType != ShopType.NONE && itemList.Param[ (int)lvController.Param[ intLv ].LevelUnLockItem_4 ].ShopType != ShopType.DECORATION ) {
					AddNewShopItemList( lvController.Param[ intLv ].LevelUnLockItem_4 );
					AddShopLineItemList( lvController.Param[ intLv ].LevelUnLockItem_4 );
					ColorVariationDecoAdd( lvController.Param[ intLv ].LevelUnLockItem_4 );
				}else if( lvController.Param[ intLv ].LevelUnLockItem_4 == ItemList.COIN ) {
					getCoin = lvController.Param[ intLv ].LevelUnLockItemCount_4;
				}
			}
		}
		if ( lvController.Param[ intLv ].LevelUnLockItem_5 != ItemList.NONE
		  && FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)lvController.Param[intLv].LevelUnLockItem_5].FunctionType) ) {
			showList.Add( lvController.Param[ intLv ].LevelUnLockItem_5 );
			if ( 0 < lvController.Param[ intLv ].LevelUnLockItemCount_5
			  && lvController.Param[ intLv ].LevelUnLockItem_5 != ItemList.COIN ) {
				AddItemCount( (ItemList)lvController.Param[intLv].LevelUnLockItem_5, lvController.Param[intLv].LevelUnLockItemCount_5 );
			}
			if( lvController.Param[ intLv ].LevelUnLockItem_5 != ItemList.NONE ) {
				// 解放アイテムがショップで売っているものか
				if ( itemList.Param[ (int)lvController.Param[ intLv ].LevelUnLockItem_5 ].ShopType != ShopType.NONE && itemList.Param[ (int)lvController.Param[ intLv ].LevelUnLockItem_5 ].ShopType != ShopType.DECORATION ) {
					AddNewShopItemList( lvController.Param[ intLv ].LevelUnLockItem_5 );
					AddShopLineItemList( lvController.Param[ intLv ].LevelUnLockItem_5 );
					ColorVariationDecoAdd( lvController.Param[ intLv ].LevelUnLockItem_5 );
				}else if( lvController.Param[ intLv ].LevelUnLockItem_5 == ItemList.COIN ) {
					getCoin = lvController.Param[ intLv ].LevelUnLockItemCount_5;
				}
			}
		}
		// Always called, even with 0, which AddMoneyInternal accepts. The action log is sent only
		// for a nonzero amount.
		AddMoney( getCoin );
		if ( getCoin != 0 ) {
			WebRequest.sInstance.sendGetMoneyActionLog( getCoin, "LevelUp", "none" );
		}

		// 花壇のバグ対応のため、6レベルになったら斧、ツルハシを無限に配布する
		if( intLv == 6 ) {
			GameController.AXandPICKAXSell();
		}
	}

	// カラバリ装飾解放
	public static void ColorVariationDecoAdd( ItemList item )
	{
		// Maps a base decoration to its color variants, and each variant is both marked new and
		// unlocked. Items without a case produce an empty list and change nothing.
		List<ItemList> addList = new List<ItemList>();
		switch ( item ) {
			case ItemList.FLOWERRED:
			addList.Add( ItemList.FLOWERLIGHTBLUE );
			addList.Add( ItemList.FLOWERWHITE );
			addList.Add( ItemList.FLOWERPINK );
			addList.Add( ItemList.FLOWERYELLOW );
			addList.Add( ItemList.FLOWERPURPLE );
			break;

			case ItemList.CHAIRBROWN:
			addList.Add( ItemList.CHAIRWHITE );
			addList.Add( ItemList.CHAIRBLACK );
			addList.Add( ItemList.CHAIRRED );
			addList.Add( ItemList.CHAIRYELLOW );
			addList.Add( ItemList.CHAIRBLUE );
			break;

			case ItemList.WOODFENCE:
			addList.Add(ItemList.BLACKFENCE);
			addList.Add(ItemList.BROWNFENCE);
			addList.Add(ItemList.REDFENCE);
			addList.Add(ItemList.YELLOWFENCE);
			addList.Add(ItemList.BLUEFENCE);
			addList.Add(ItemList.PINKFENCE);
			addList.Add(ItemList.PURPLEFENCE);
			addList.Add(ItemList.DARKBLUEFENCE);
			addList.Add(ItemList.GREENFENCE);
			addList.Add(ItemList.ORANGEFENCE);
			break;

			case ItemList.TULIP:
			addList.Add(ItemList.TULIPWHITE);
			addList.Add(ItemList.TULIPYELLOW);
			break;

			case ItemList.CATCUSHION:
			addList.Add( ItemList.BLUECUSHION );
			addList.Add( ItemList.YELLOWCUSHION );
			break;

			case ItemList.ROSERED:
			addList.Add( ItemList.ROSE );
			addList.Add( ItemList.ROSEBLUE );
			break;

			case ItemList.WHITEBENCH:
			addList.Add( ItemList.BLACKBENCH );
			addList.Add( ItemList.BROWNBENCH );
			addList.Add( ItemList.REDBENCH );
			addList.Add( ItemList.YELLOWBENCH );
			addList.Add( ItemList.BLUEBENCH );
			break;

			case ItemList.HYDRANGEA:
			addList.Add( ItemList.HYDRANGEARED );
			break;
		}

		for ( int n = 0; n < addList.Count; n++ ) {
			AddNewShopItemList( addList[n] );	
			AddShopLineItemList( addList[n] );
		}
	}

	// 購入済みカラバリ商品を表示対象に追加
	public static void ColorVariationDecoAddUpDate()
	{
		// Rebuilds variant unlocks from the bases already unlocked, without NEW marks, and is
		// harmless to repeat. The base-to-variant mapping repeats the one in
		// ColorVariationDecoAdd, so a variant listed in only one of the two is unlocked by only
		// that path.
		List<ItemList> addList = new List<ItemList>();
		if ( GetUnlockedShopLineItemList().Contains( ItemList.FLOWERRED ) ) {
			addList.Add( ItemList.FLOWERLIGHTBLUE );
			addList.Add( ItemList.FLOWERWHITE );
			addList.Add( ItemList.FLOWERPINK );
			addList.Add( ItemList.FLOWERYELLOW );
			addList.Add( ItemList.FLOWERPURPLE );
		}
		if ( GetUnlockedShopLineItemList().Contains( ItemList.CHAIRBROWN ) ) {
			addList.Add( ItemList.CHAIRWHITE );
			addList.Add( ItemList.CHAIRBLACK );
			addList.Add( ItemList.CHAIRRED );
			addList.Add( ItemList.CHAIRYELLOW );
			addList.Add( ItemList.CHAIRBLUE );
		}
		if ( GetUnlockedShopLineItemList().Contains( ItemList.WOODFENCE ) ) {
			addList.Add(ItemList.BLACKFENCE);
			addList.Add(ItemList.BROWNFENCE);
			addList.Add(ItemList.REDFENCE);
			addList.Add(ItemList.YELLOWFENCE);
			addList.Add(ItemList.BLUEFENCE);
			addList.Add(ItemList.PINKFENCE);
			addList.Add(ItemList.PURPLEFENCE);
			addList.Add(ItemList.DARKBLUEFENCE);
			addList.Add(ItemList.GREENFENCE);
			addList.Add(ItemList.ORANGEFENCE);
		}
		if ( GetUnlockedShopLineItemList().Contains( ItemList.TULIP ) ) {
			addList.Add(ItemList.TULIPWHITE);
			addList.Add(ItemList.TULIPYELLOW);
		}
		if ( GetUnlockedShopLineItemList().Contains( ItemList.CATCUSHION ) ) {
			addList.Add( ItemList.BLUECUSHION );
			addList.Add( ItemList.YELLOWCUSHION );
		}
		if ( GetUnlockedShopLineItemList().Contains( ItemList.ROSERED ) ) {
			addList.Add( ItemList.ROSE );
			addList.Add( ItemList.ROSEBLUE );
		}
		if ( GetUnlockedShopLineItemList().Contains( ItemList.WHITEBENCH ) ) {
			addList.Add( ItemList.BLACKBENCH );
			addList.Add( ItemList.BROWNBENCH );
			addList.Add( ItemList.REDBENCH );
			addList.Add( ItemList.YELLOWBENCH );
			addList.Add( ItemList.BLUEBENCH );
		}
		if ( GetUnlockedShopLineItemList().Contains( ItemList.HYDRANGEA ) ) {
			addList.Add( ItemList.HYDRANGEARED );
		}

		for ( int n = 0; n < addList.Count; n++ ) {
			AddShopLineItemList( addList[n] );	
		}
	}

	// シーズンになっている時のアイテムは解放する
	public void SeasenDecoAdd()
	{
		// Instance method over this component's item table. SEASON and NONSEASON items are
		// unlocked at any level, and DECORATION items once UnLockLevel is at or below the current
		// level. None of them get NEW marks.
		for ( int i = 0; i < m_ItemList.Param.Length; i ++ ) {
			if ( m_ItemList.Param[ i ].ShopType == ShopType.SEASON || m_ItemList.Param[ i ].ShopType == ShopType.NONSEASON ) {
				AddShopLineItemList( m_ItemList.Param[ i ].ObjectName );
			}
			if ( m_ItemList.Param[ i ].ShopType == ShopType.DECORATION && m_ItemList.Param[ i ].UnLockLevel <= PlayerController.GetLevel() ) {
				AddShopLineItemList( m_ItemList.Param[ i ].ObjectName );
			}
		}
	}

	//プレゼントIDを引数に追加
	public static void AddPresentId(int id){
		// A List, so the same id can be stored twice; RemovePresentId removes only the first
		// occurrence.
		sInstance.m_AcceptedPresentIds.Add(id);
	}

	//プレゼントIDを引数から削除
	public static void RemovePresentId(int id){
		if(sInstance.m_AcceptedPresentIds.Contains(id)){
			sInstance.m_AcceptedPresentIds.Remove(id);
		}
	}

	// 受け取ったプレゼントのIDをリストで取得
	public static List<int> GetPresentIds(){
		// Returns the live list, not a copy.
		return sInstance.m_AcceptedPresentIds;
	}

	//最新のニュースIDをセット
	public static void SetLatestNewsId(int id){
		sInstance.m_LatestNewsId = id;
	}
	//最新のニュースIDをゲット
	public static int GetLatestNewsId(){
		return sInstance.m_LatestNewsId;
	}

	// 所持しているタネの総数
	public static int GetSeedCount() {
		// Sums the inventory counts of the flower seed kinds; kinds outside the inventory array
		// add 0 through GetItemCount.
		var n = 0;

		var list = FlowerBedSettingsUtil.I.FlowerSeedList;
		foreach( var item in list ) {
			n += GetItemCount( item );
		}

		return n;
	}
}
