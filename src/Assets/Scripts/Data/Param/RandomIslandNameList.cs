/*
 * Stores serialized rows that pair an int index with a string key. StringKey defaults to an empty
 * string, and the class offers no lookup beyond exposing the array.
 */
using UnityEngine;

public class RandomIslandNameList : DataClassBase
{
	[System.Serializable]
	public class InnerClass
	{
		[SerializeField]
		private int m_KeyIndex = default(int);
		[SerializeField]
		private string m_StringKey = string.Empty;

		public int KeyIndex
		{
			set
			{
				m_KeyIndex = value;
			}

			get
			{
				return m_KeyIndex;
			}
		}

		public string StringKey
		{
			set
			{
				m_StringKey = value;
			}

			get
			{
				return m_StringKey;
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
