/*
 * Holds serialized rows that pair an item name with three float lists: rates, minimum counts and
 * maximum counts. Nothing here reads, checks or aligns those lists, so their lengths and meaning
 * come from the data and from the callers.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialPresentRateParam : DataClassBase
{
	[System.Serializable]
	public class InnerClass
	{
		[SerializeField]
		private List<float> m_RateList;
		[SerializeField]
		private List<float> m_MinCountList;
		[SerializeField]
		private List<float> m_MaxCountList;
		/// <summary>
		/// Defaults to ItemList.NONE rather than the enum's default value.
		/// </summary>
		[SerializeField]
		private ItemList m_ItemName = ItemList.NONE;

		public ItemList ItemName {
			set {
				m_ItemName = value;
			}

			get {
				return m_ItemName;
			}
		}

		public List<float> RateList {
			set {
				m_RateList = value;
			}

			get {
				return m_RateList;
			}
		}

		public List<float> MinCountList {
			set {
				m_MinCountList = value;
			}

			get {
				return m_MinCountList;
			}
		}

		public List<float> MaxCountList {
			set {
				m_MaxCountList = value;
			}

			get {
				return m_MaxCountList;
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
