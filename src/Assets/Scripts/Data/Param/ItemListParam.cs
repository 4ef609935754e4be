/*
 * Holds the serialized item table and answers lookups and price queries on it. Each InnerClass row
 * describes one item: its prices, unlock level, shop and deco type, production timing and up to
 * five material/count pairs. OnEnable copies every row into paramTable, keyed by ObjectName.
 * GetParamByName, GetPrice(ItemList) and GetEventCurrencyPrice(ItemList) all read that dictionary,
 * so they work only after OnEnable has run and only for names present in the data. The InnerClass
 * overloads skip the dictionary and build their result objects straight from the row they are
 * given. IsUnlocked on a row decides fishing bait and rods through FishingController and every
 * other item by the player's level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemListParam : DataClassBase
{
	/// <summary>
	/// Marked serializable so Unity can store each row's private fields inside the m_Param array.
	/// </summary>
	[System.Serializable]
	public class InnerClass
	{
		[SerializeField]
		private int m_ObjectId = default(int);
		[SerializeField]
		private ItemList m_ObjectName = default(ItemList);
		[SerializeField]
		private int m_BuyMoney = default(int);
		[SerializeField]
		private int m_SellMoney = default(int);
		[SerializeField]
		private int m_Ruby = default(int);
		[SerializeField]
		private int m_EventCurrency = default(int);
		[SerializeField]
		private int m_EventId = default(int);
		[SerializeField]
		private int m_ExperiencePoint = default(int);
		[SerializeField]
		private int m_UnLockLevel = default(int);
		/// <summary>
		/// ShopType defaults to NONE, and a row left at NONE falls through to the level check in
		/// IsUnlocked.
		/// </summary>
		[SerializeField]
		private ShopType m_ShopType = ShopType.NONE;
		[SerializeField]
		private DecoType m_DecoType = DecoType.NONE;
		[SerializeField]
		private float m_GachaPercent = default(float);
		[SerializeField]
		private bool m_IsNetwork = default(bool);
		[SerializeField]
		private bool m_IsBarnItem = default(bool);
		[SerializeField]
		private bool m_IsSiloItem = default(bool);
		/// <summary>
		/// FacilityId and NewFacilityId start at -1 instead of the int default of 0, so a stored 0
		/// comes from the data rather than from an unset field.
		/// </summary>
		[SerializeField]
		private int m_FacilityId = -1;
		[SerializeField]
		private int m_NewFacilityId = -1;
		[SerializeField]
		private ShopType m_AnyThingShopType = ShopType.NONE;
		[SerializeField]
		private int m_AnyThingShopTypeCount = -1;
		[SerializeField]
		private float m_WaitTime = default(float);
		[SerializeField]
		private float m_NewWaitTime = default(float);
		/// <summary>
		/// Material_n and MaterialCount_n with the same n form one slot, and there are five slots,
		/// numbered 0 to 4.
		/// </summary>
		[SerializeField]
		private ItemList m_Material_0 = default(ItemList);
		[SerializeField]
		private int m_MaterialCount_0 = default(int);
		[SerializeField]
		private ItemList m_Material_1 = default(ItemList);
		[SerializeField]
		private int m_MaterialCount_1 = default(int);
		[SerializeField]
		private ItemList m_Material_2 = default(ItemList);
		[SerializeField]
		private int m_MaterialCount_2 = default(int);
		[SerializeField]
		private ItemList m_Material_3 = default(ItemList);
		[SerializeField]
		private int m_MaterialCount_3 = default(int);
		[SerializeField]
		private ItemList m_Material_4 = default(ItemList);
		[SerializeField]
		private int m_MaterialCount_4 = default(int);
		[SerializeField]
		private int m_DiamondSide = default(int);
		[SerializeField]
		private bool m_InvolvedWithCatFalg = default(bool);
		[SerializeField]
		private bool m_SoundDecoPartsFalg = default(bool);
		[SerializeField]
		private bool m_TileDecoPartsFlag = default(bool);
		[SerializeField]
		private float m_ShopExperiencePoint = default(float);
		[SerializeField]
		private float m_AddCoinPoint = default(float);
		[SerializeField]
		private float m_AddExpPoint = default(float);
		/// <summary>
		/// FacilityItemCount starts at 1 rather than 0 when the data does not set it.
		/// </summary>
		[SerializeField]
		private int m_FacilityItemCount = 1;
		/// <summary>
		/// Stored as an int although NewFlag exposes it as a bool; see the conversion in that
		/// property.
		/// </summary>
		[SerializeField]
		private int m_NewFlag = default(int);
		[SerializeField]
		private CopyRightType m_CopyRightType = default(CopyRightType);
		[SerializeField]
		private bool m_IsFloristItem = default(bool);
		[SerializeField]
		private FunctionType m_FunctionType = default(FunctionType);

		public int ObjectId {
			set {
				m_ObjectId = value;
			}

			get {
				return m_ObjectId;
			}
		}
		public ItemList ObjectName {
			set {
				m_ObjectName = value;
			}
			
			get {
				return m_ObjectName;
			}
		}
		public int BuyMoney {
			set {
				m_BuyMoney = value;
			}

			get {
				return m_BuyMoney;
			}
		}
		public int SellMoney {
			set {
				m_SellMoney = value;
			}
			
			get {
				return m_SellMoney;
			}
		}
		public int Ruby {
			set {
				m_Ruby = value;
			}
			
			get {
				return m_Ruby;
			}
		}

		public int EventCurrency {
			set {
				m_EventCurrency = value;
			}

			get {
				return m_EventCurrency;
			}
		}

		public int EventId {
			set {
				m_EventId = value;
			}
			
			get {
				return m_EventId;
			}
		}

		public int ExperiencePoint {
			set {
				m_ExperiencePoint = value;
			}
			
			get {
				return m_ExperiencePoint;
			}
		}

		public int UnLockLevel {
			set {
				m_UnLockLevel = value;
			}

			get {
				return m_UnLockLevel;
			}
		}
		public ShopType ShopType {
			set {
				m_ShopType = value;
			}
			
			get {
				return m_ShopType;
			}
		}
		public DecoType DecoType {
			set {
				m_DecoType = value;
			}
			
			get {
				return m_DecoType;
			}
		}
		public float GachaPercent {
			set {
				m_GachaPercent = value;
			}
			
			get {
				return m_GachaPercent;
			}
		}

		public bool IsNetwork {
			set {
				m_IsNetwork = value;
			}

			get {
				return m_IsNetwork;
			}
		}

		public bool IsBarnItem {
			set {
				m_IsBarnItem = value;
			}

			get {
				return m_IsBarnItem;
			}
		}

		public bool IsSiloItem {
			set {
				m_IsSiloItem = value;
			}

			get {
				return m_IsSiloItem;
			}
		}

		public int FacilityId {
			set {
				m_FacilityId = value;
			}

			get {
				return m_FacilityId;
			}
		}

		public int NewFacilityId {
			set {
				m_NewFacilityId = value;
			}

			get {
				return m_NewFacilityId;
			}
		}

		public ShopType AnyThingShopType {
			set {
				m_AnyThingShopType = value;
			}

			get {
				return m_AnyThingShopType;
			}
		}

		public float WaitTime {
			set {
				m_WaitTime = value;
			}
			
			get {
				return m_WaitTime;
			}
		}

		public float NewWaitTime {
			set {
				m_NewWaitTime = value;
			}

			get {
				return m_NewWaitTime;
			}
		}
		
		public ItemList Material_0 {
			set {
				m_Material_0 = value;
			}
			
			get {
				return m_Material_0;
			}
		}
		public int MaterialCount_0 {
			set {
				m_MaterialCount_0 = value;
			}
			
			get {
				return m_MaterialCount_0;
			}
		}
		public ItemList Material_1 {
			set {
				m_Material_1 = value;
			}
			
			get {
				return m_Material_1;
			}
		}
		public int MaterialCount_1 {
			set {
				m_MaterialCount_1 = value;
			}
			
			get {
				return m_MaterialCount_1;
			}
		}
		public ItemList Material_2 {
			set {
				m_Material_2 = value;
			}
			
			get {
				return m_Material_2;
			}
		}
		public int MaterialCount_2 {
			set {
				m_MaterialCount_2 = value;
			}
			
			get {
				return m_MaterialCount_2;
			}
		}
		public ItemList Material_3 {
			set {
				m_Material_3 = value;
			}
			
			get {
				return m_Material_3;
			}
		}
		public int MaterialCount_3 {
			set {
				m_MaterialCount_3 = value;
			}
			
			get {
				return m_MaterialCount_3;
			}
		}
		public ItemList Material_4 {
			set {
				m_Material_4 = value;
			}
			
			get {
				return m_Material_4;
			}
		}
		public int MaterialCount_4 {
			set {
				m_MaterialCount_4 = value;
			}
			
			get {
				return m_MaterialCount_4;
			}
		}
		public int DiamondSide {
			set {
				m_DiamondSide = value;
			}
			
			get {
				return m_DiamondSide;
			}
		}
		public bool InvolvedWithCatFalg {
			set {
				m_InvolvedWithCatFalg = value;
			}
			
			get {
				return m_InvolvedWithCatFalg;
			}
		}

		public bool SoundDecoPartsFalg {
			set {
				m_SoundDecoPartsFalg = value;
			}
			
			get {
				return m_SoundDecoPartsFalg;
			}
		}
		public bool TileDecoPartsFlag {
			set {
				m_TileDecoPartsFlag = value;
			}
			
			get {
				return m_TileDecoPartsFlag;
			}
		}

		public float ShopExperiencePoint {
			set {
				m_ShopExperiencePoint = value;
			}
			
			get {
				return m_ShopExperiencePoint;
			}
		}

		public float AddCoinPoint {
			set {
				m_AddCoinPoint = value;
			}
			
			get {
				return m_AddCoinPoint;
			}
		}
		
		public float AddExpPoint {
			set {
				m_AddExpPoint = value;
			}
			
			get {
				return m_AddExpPoint;
			}
		}

		public int FacilityItemCount {
			set {
				m_FacilityItemCount = value;
			}

			get {
				return m_FacilityItemCount;
			}
		}

		/// <summary>
		/// The setter writes only 0 or 1. The getter is true only for exactly 1, so a serialized 2
		/// or -1 reads as false.
		/// </summary>
		public bool NewFlag {
			set {
				m_NewFlag = value ? 1 : 0;
			}

			get {
				return 1 == m_NewFlag;
			}
		}

		public CopyRightType CopyRightType {
			set {
				m_CopyRightType = value;
			}

			get {
				return m_CopyRightType;
			}
		}

		public bool IsFloristItem {
			set {
				m_IsFloristItem = value;
			}

			get {
				return m_IsFloristItem;
			}
		}

		public FunctionType FunctionType {
			set {
				m_FunctionType = value;
			}

			get {
				return m_FunctionType;
			}
		}

		/// <summary>
		/// 解禁されているかを返す
		/// </summary>
		/// <returns></returns>
		public bool IsUnlocked()
		{
			// Fishing bait and rods ignore UnLockLevel entirely. Their unlock state comes from
			// FishingController, looked up by this row's ObjectName.
			switch ( ShopType )
			{
			case ShopType.FISHINGBAIT:
				return FishingController.IsUnlockBait( ObjectName );

			case ShopType.FISHINGROD:
				return FishingController.IsUnlockRod( ObjectName );
			}

			// Every other shop type, NONE included, unlocks once the player's level reaches
			// UnLockLevel. For example, UnLockLevel 5 is locked at player level 4 and unlocked at
			// 5. UnLockLevel 0 counts as unlocked at any level of 0 or more.
			return UnLockLevel <= PlayerController.GetLevel();
		}
	}
	/// <summary>
	/// Param returns this same array, not a copy. Changing a row's properties is therefore also
	/// seen through paramTable, but replacing array slots after OnEnable is not.
	/// </summary>
	[SerializeField]
	private InnerClass[] m_Param;
	public InnerClass[] Param
	{
		get { return m_Param; }
	}

	[SerializeField]
	private bool ReadServerParam;

	public ItemList minItem;
	public ItemList maxItem;

	/// <summary>
	/// Filled by OnEnable and null before it runs, so the name-based lookups throw
	/// NullReferenceException if called earlier.
	/// </summary>
	private Dictionary<ItemList, InnerClass> paramTable;

	private void OnEnable()
	{
		// Building a fresh dictionary means a second OnEnable rebuilds the table rather than
		// re-adding keys that Add would reject.
		paramTable = new Dictionary<ItemList, InnerClass>();
		// A null Param leaves the table empty, and every name lookup then throws
		// KeyNotFoundException.
		if( Param != null ) foreach( var param in Param )
		{
			// Add throws ArgumentException if two rows share an ObjectName, which stops the build
			// partway through.
			paramTable.Add( param.ObjectName, param );
		}
	}

	/// <summary>
	/// 名前から取得
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	public InnerClass GetParamByName( ItemList name )
	{
		// The indexer throws KeyNotFoundException for a name that has no row; it never returns
		// null.
		return paramTable[ name ];
	}

	#region PriceParam

	/// <summary>
	/// isRuby tells the caller which currency count is measured in.
	/// </summary>
	public class PriceParam
	{
		public bool isRuby;
		public int count;
	}

	/// <summary>
	/// 指定したアイテムの価格を取得
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	public PriceParam GetPrice( ItemList name )
	{
		// Follows the same lookup rules as GetParamByName: OnEnable must have run and the name
		// must exist.
		var targetParam = paramTable[ name ];
		return _GetPrice( targetParam );
	}

	/// <summary>
	/// 指定したアイテムの価格を取得
	/// </summary>
	/// <param name="item"></param>
	/// <returns></returns>
	public PriceParam GetPrice( InnerClass item )
	{
		// Does no dictionary lookup, so it also works for a row that is not in paramTable.
		return _GetPrice( item );
	}

	/// <summary>
	/// 指定したアイテムの価格を取得
	/// </summary>
	/// <param name="item"></param>
	/// <returns></returns>
	public PriceParam _GetPrice( InnerClass item )
	{
		// A positive Ruby wins. Ruby 5 with BuyMoney 300 gives isRuby true and count 5, while Ruby
		// 0 gives isRuby false and count 300. A zero or negative Ruby counts as no ruby price, and
		// a null item throws NullReferenceException.
		return new PriceParam()
		{
			isRuby = 0 < item.Ruby,
			count = 0 < item.Ruby ? item.Ruby : item.BuyMoney,
		};
	}
	#endregion PriceParam

	#region EventCurrencyPriceParam

	/// <summary>
	/// Pairs the id of the event whose currency is charged with the amount charged.
	/// </summary>
	public class EventCurrencyPriceParam
	{
		public int eventId;
		public int count;
	}

	/// <summary>
	/// 指定したアイテムの価格を取得
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	public EventCurrencyPriceParam GetEventCurrencyPrice( ItemList name )
	{
		// Follows the same lookup rules as GetParamByName.
		var targetParam = paramTable[name];
		return _GetEventCurrencyPrice( targetParam );
	}

	/// <summary>
	/// 指定したアイテムの価格を取得
	/// </summary>
	/// <param name="item"></param>
	/// <returns></returns>
	public EventCurrencyPriceParam GetEventCurrencyPrice( InnerClass item )
	{
		return _GetEventCurrencyPrice( item );
	}

	/// <summary>
	/// 指定したアイテムの価格を取得
	/// </summary>
	/// <param name="item"></param>
	/// <returns></returns>
	public EventCurrencyPriceParam _GetEventCurrencyPrice( InnerClass item )
	{
		// Copies both values unchecked, so a row whose data leaves them at the int default yields
		// eventId 0 and count 0.
		return new EventCurrencyPriceParam()
		{
			eventId = item.EventId,
			count = item.EventCurrency,
		};
	}
	#endregion EventCurrencyPriceParam

}
