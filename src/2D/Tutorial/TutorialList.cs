/*
 * Serialized data asset listing the entries of one tutorial line, each with a name, unlock levels,
 * a delay and an AkindoShopOpen value, exposed read-only through Param.
 */
using UnityEngine;
using System;

/// <summary>
/// TutorialList
/// </summary>
public class TutorialList : DataClassBase
{
	[Serializable]
	public class InnerClass
	{
		public string Name;
		public int UnlockLevel;
		public int UnlockShopLevel;
		public float Delay;
		public int AkindoShopOpen;
	}

	[SerializeField]
	private TutorialList.InnerClass[] m_Param;

	public TutorialList.InnerClass[] Param
	{
		get { return m_Param; }
	}
}
