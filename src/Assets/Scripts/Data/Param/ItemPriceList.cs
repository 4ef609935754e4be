/*
 * Holds a serialized table of price rows per item. Each row carries coin, ruby and event-currency
 * price arrays plus a phase-price switch and a count. The class only stores and exposes these rows
 * and has no lookup of its own.
 */
using UnityEngine;

// 個数ができるアイテムの値段をリストに格納したデータクラス
public class ItemPriceList : DataClassBase {
	[System.Serializable]
	public class InnerClass
	{
		[SerializeField]
		private int m_ObjectId = default(int);
		[SerializeField]
		private ItemList m_ObjectName = default(ItemList);
		[SerializeField]
		private bool m_EnablePhasePrice = default(bool);
		[SerializeField]
		private int m_EnablePriceCount = default(int);
		/// <summary>
		/// All three arrays start null and stay null for a row whose data does not fill them, so
		/// readers must handle a missing array.
		/// </summary>
		[SerializeField]
		private int[] m_Coin = default(int[]);
		[SerializeField]
		private int[] m_Ruby = default(int[]);
		[SerializeField]
		private int[] m_EventCurrency = default(int[]);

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

		public bool EnablePhasePrice {
			set {
				m_EnablePhasePrice = value;
			}

			get {
				return m_EnablePhasePrice;
			}
		}

		public int EnablePriceCount {
			set {
				m_EnablePriceCount = value;
			}

			get {
				return m_EnablePriceCount;
			}
		}

		public int[] Coin {
			set {
				m_Coin = value;
			}

			get {
				return m_Coin;
			}
		}

		public int[] Ruby {
			set {
				m_Ruby = value;
			}

			get {
				return m_Ruby;
			}
		}

		public int[] EventCurrency {
			set {
				m_EventCurrency = value;
			}

			get {
				return m_EventCurrency;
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
}
