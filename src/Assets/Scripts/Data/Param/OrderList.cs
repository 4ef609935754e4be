/*
 * Holds the serialized order table. Each row has an order id, level ranges for general, fishing
 * and flower-bed orders, an event id, reward experience and money, a difficulty, and up to six
 * requested items with counts. IsFishingOrder and IsFlowerBedOrder classify an order by id by
 * scanning m_Param directly, with no cached index, so any change to the array is seen on the next
 * call.
 */
using UnityEngine;

public class OrderList : DataClassBase
{
	[System.Serializable]
	public class InnerClass
	{
		[SerializeField]
		private int m_OrderId = default(int);
		/// <summary>
		/// Each Min/Max level pair is stored as given; nothing here checks that the minimum does
		/// not exceed the maximum.
		/// </summary>
		[SerializeField]
		private int m_OrderMinLevel = default(int);
		[SerializeField]
		private int m_OrderMaxLevel = default(int);
		[SerializeField]
		private int m_OrderFishMinLevel = default(int);
		[SerializeField]
		private int m_OrderFishMaxLevel = default(int);
		[SerializeField]
		private int m_OrderFlowerBedMinLevel = default(int);
		[SerializeField]
		private int m_OrderFlowerBedMaxLevel = default(int);
		/// <summary>
		/// The backing field is spelled with "ID" while the property uses "Id". Unity serializes by
		/// field name, so renaming this field would stop existing data from loading into it.
		/// </summary>
		[SerializeField]
		private int m_EventID = default(int);
		[SerializeField]
		private int m_ExperiencePoint = default(int);
		[SerializeField]
		private int m_Money = default(int);
		[SerializeField]
		private int m_Difficulty = default(int);
		/// <summary>
		/// Order_n and OrderCount_n with the same n form one requested-item slot, and there are six
		/// slots, numbered 0 to 5.
		/// </summary>
		[SerializeField]
		private ItemList m_Order_0 = default(ItemList);
		[SerializeField]
		private int m_OrderCount_0 = default(int);
		[SerializeField]
		private ItemList m_Order_1 = default(ItemList);
		[SerializeField]
		private int m_OrderCount_1 = default(int);
		[SerializeField]
		private ItemList m_Order_2 = default(ItemList);
		[SerializeField]
		private int m_OrderCount_2 = default(int);
		[SerializeField]
		private ItemList m_Order_3 = default(ItemList);
		[SerializeField]
		private int m_OrderCount_3 = default(int);
		[SerializeField]
		private ItemList m_Order_4 = default(ItemList);
		[SerializeField]
		private int m_OrderCount_4 = default(int);
		[SerializeField]
		private ItemList m_Order_5 = default(ItemList);
		[SerializeField]
		private int m_OrderCount_5 = default(int);

		public int OrderId {
			set {
				m_OrderId = value;
			}

			get {
				return m_OrderId;
			}
		}
		public int OrderMinLevel {
			set {
				m_OrderMinLevel = value;
			}
			
			get {
				return m_OrderMinLevel;
			}
		}
		public int OrderMaxLevel {
			set {
				m_OrderMaxLevel = value;
			}
			
			get {
				return m_OrderMaxLevel;
			}
		}
		public int OrderFishMinLevel {
			set {
				m_OrderFishMinLevel = value;
			}

			get {
				return m_OrderFishMinLevel;
			}
		}
		public int OrderFishMaxLevel {
			set {
				m_OrderFishMaxLevel = value;
			}

			get {
				return m_OrderFishMaxLevel;
			}
		}
		public int OrderFlowerBedMinLevel
		{
			set {
				m_OrderFlowerBedMinLevel = value;
			}

			get {
				return m_OrderFlowerBedMinLevel;
			}
		}
		public int OrderFlowerBedMaxLevel
		{
			set {
				m_OrderFlowerBedMaxLevel = value;
			}

			get {
				return m_OrderFlowerBedMaxLevel;
			}
		}
		public int EventId {
			set {
				m_EventID = value;
			}
			
			get {
				return m_EventID;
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
		public int Money {
			set {
				m_Money = value;
			}
			
			get {
				return m_Money;
			}
		}
		public int Difficulty {
			set {
				m_Difficulty = value;
			}
			
			get {
				return m_Difficulty;
			}
		}
		public ItemList Order_0 {
			set {
				m_Order_0 = value;
			}
			
			get {
				return m_Order_0;
			}
		}
		public int OrderCount_0 {
			set {
				m_OrderCount_0 = value;
			}
			
			get {
				return m_OrderCount_0;
			}
		}
		public ItemList Order_1 {
			set {
				m_Order_1 = value;
			}
			
			get {
				return m_Order_1;
			}
		}
		public int OrderCount_1 {
			set {
				m_OrderCount_1 = value;
			}
			
			get {
				return m_OrderCount_1;
			}
		}
		public ItemList Order_2 {
			set {
				m_Order_2 = value;
			}
			
			get {
				return m_Order_2;
			}
		}
		public int OrderCount_2 {
			set {
				m_OrderCount_2 = value;
			}
			
			get {
				return m_OrderCount_2;
			}
		}
		public ItemList Order_3 {
			set {
				m_Order_3 = value;
			}
			
			get {
				return m_Order_3;
			}
		}
		public int OrderCount_3 {
			set {
				m_OrderCount_3 = value;
			}
			
			get {
				return m_OrderCount_3;
			}
		}
		public ItemList Order_4 {
			set {
				m_Order_4 = value;
			}
			
			get {
				return m_Order_4;
			}
		}
		public int OrderCount_4 {
			set {
				m_OrderCount_4 = value;
			}
			
			get {
				return m_OrderCount_4;
			}
		}
		public ItemList Order_5 {
			set {
				m_Order_5 = value;
			}
			
			get {
				return m_Order_5;
			}
		}
		public int OrderCount_5 {
			set {
				m_OrderCount_5 = value;
			}
			
			get {
				return m_OrderCount_5;
			}
		}
	}
	[SerializeField]
	private InnerClass[] m_Param;
	public InnerClass[] Param
	{
		get
		{
			return m_Param;
		}
	}

	/// <summary>
	/// A linear scan in which the first row whose OrderId matches decides, so rows with a duplicate
	/// id further on are ignored. A fishing minimum level above zero marks a fishing order: 3 gives
	/// true and 0 gives false. A null m_Param makes the foreach throw NullReferenceException.
	/// </summary>
	public bool IsFishingOrder(int orderId)
	{
		foreach (var order in m_Param)
		{
			if (order.OrderId == orderId)
			{
				return order.OrderFishMinLevel > 0;
			}
		}
		// Reached only when no row has this id, so an unknown order is treated as a non-fishing
		// order.
		return false;
	}

	/// <summary>
	/// Uses the same scan and first-match rule, keyed on OrderFlowerBedMinLevel. This check is
	/// independent of IsFishingOrder, so a row with both minimum levels positive answers true to
	/// both.
	/// </summary>
	public bool IsFlowerBedOrder(int orderId)
	{
		foreach (var order in m_Param)
		{
			if (order.OrderId == orderId)
			{
				return 0 < order.OrderFlowerBedMinLevel;
			}
		}
		return false;
	}
}
