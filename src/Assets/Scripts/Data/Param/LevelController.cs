/*
 * Holds the serialized per-level table. Each row gives a level number, an experience value, up to
 * six unlocked items with their counts, a ruby present count and a comment type string. The class
 * only stores rows and offers no lookup by level, so callers search or index Param themselves.
 */
using UnityEngine;

public class LevelController : DataClassBase
{
	[System.Serializable]
	public class InnerClass
	{
		/// <summary>
		/// The level number is stored in the row rather than implied by its array index. Nothing
		/// here checks that Param[i].Level matches i or that the rows are sorted.
		/// </summary>
		[SerializeField]
		private int m_Level = default(int);
		[SerializeField]
		private int m_Experience = default(int);
		/// <summary>
		/// LevelUnLockItem_n and LevelUnLockItemCount_n with the same n form one slot, and there
		/// are six slots, numbered 0 to 5.
		/// </summary>
		[SerializeField]
		private ItemList m_LevelUnLockItem_0 = default(ItemList);
		[SerializeField]
		private int m_LevelUnLockItemCount_0 = default(int);
		[SerializeField]
		private ItemList m_LevelUnLockItem_1 = default(ItemList);
		[SerializeField]
		private int m_LevelUnLockItemCount_1 = default(int);
		[SerializeField]
		private ItemList m_LevelUnLockItem_2 = default(ItemList);
		[SerializeField]
		private int m_LevelUnLockItemCount_2 = default(int);
		[SerializeField]
		private ItemList m_LevelUnLockItem_3 = default(ItemList);
		[SerializeField]
		private int m_LevelUnLockItemCount_3 = default(int);
		[SerializeField]
		private ItemList m_LevelUnLockItem_4 = default(ItemList);
		[SerializeField]
		private int m_LevelUnLockItemCount_4 = default(int);
		[SerializeField]
		private ItemList m_LevelUnLockItem_5 = default(ItemList);
		[SerializeField]
		private int m_LevelUnLockItemCount_5 = default(int);
		[SerializeField]
		private int m_PresentRubyCount = default(int);
		/// <summary>
		/// Starts as "COMMENT0" instead of null, so a row created without data still carries a
		/// non-null string.
		/// </summary>
		[SerializeField]
		private string m_CommentType = "COMMENT0";

		public int Level {
			set {
				m_Level = value;
			}

			get {
				return m_Level;
			}
		}

		public int Experience {
			set {
				m_Experience = value;
			}

			get {
				return m_Experience;
			}
		}
		public ItemList LevelUnLockItem_0 {
			set {
				m_LevelUnLockItem_0 = value;
			}
			
			get {
				return m_LevelUnLockItem_0;
			}
		}
		public int LevelUnLockItemCount_0 {
			set {
				m_LevelUnLockItemCount_0 = value;
			}

			get {
				return m_LevelUnLockItemCount_0;
			}
		}
		public ItemList LevelUnLockItem_1 {
			set {
				m_LevelUnLockItem_1 = value;
			}
			
			get {
				return m_LevelUnLockItem_1;
			}
		}
		public int LevelUnLockItemCount_1 {
			set {
				m_LevelUnLockItemCount_1 = value;
			}
			
			get {
				return m_LevelUnLockItemCount_1;
			}
		}
		public ItemList LevelUnLockItem_2 {
			set {
				m_LevelUnLockItem_2 = value;
			}
			
			get {
				return m_LevelUnLockItem_2;
			}
		}
		public int LevelUnLockItemCount_2 {
			set {
				m_LevelUnLockItemCount_2 = value;
			}
			
			get {
				return m_LevelUnLockItemCount_2;
			}
		}
		public ItemList LevelUnLockItem_3 {
			set {
				m_LevelUnLockItem_3 = value;
			}
			
			get {
				return m_LevelUnLockItem_3;
			}
		}
		public int LevelUnLockItemCount_3 {
			set {
				m_LevelUnLockItemCount_3 = value;
			}
			
			get {
				return m_LevelUnLockItemCount_3;
			}
		}
		public ItemList LevelUnLockItem_4 {
			set {
				m_LevelUnLockItem_4 = value;
			}
			
			get {
				return m_LevelUnLockItem_4;
			}
		}
		public int LevelUnLockItemCount_4 {
			set {
				m_LevelUnLockItemCount_4 = value;
			}
			
			get {
				return m_LevelUnLockItemCount_4;
			}
		}
		public ItemList LevelUnLockItem_5 {
			set {
				m_LevelUnLockItem_5 = value;
			}
			
			get {
				return m_LevelUnLockItem_5;
			}
		}
		public int LevelUnLockItemCount_5 {
			set {
				m_LevelUnLockItemCount_5 = value;
			}
			
			get {
				return m_LevelUnLockItemCount_5;
			}
		}
		public int PresentRubyCount {
			set {
				m_PresentRubyCount = value;
			}
			
			get {
				return m_PresentRubyCount;
			}
		}
		public string CommentType {
			set {
				m_CommentType = value;
			}

			get {
				return m_CommentType;
			}
		}
	}

	/// <summary>
	/// Param returns this same array, so edits made through it change the stored table directly.
	/// </summary>
	[SerializeField]
	private InnerClass[] m_Param;

	/// <summary>
	/// パラメータ配列
	/// </summary>
	public InnerClass[] Param {
		get {
			return m_Param;
		}
	}
}
