/*
 * Stores serialized harvest rows, each with an object name, experience points, money and a float
 * wait time, read and written through properties over private fields.
 */
using System;
using UnityEngine;/// <summary>
/// 収穫アイテムリストのデータ格納クラス
/// </summary>
public class HarvestItemList:DataClassBase
{
  [SerializeField]
  private InnerClass[] m_Param;
  
  /// <summary>
  /// Returns the loaded array itself rather than a copy, so edits through it change the shared
  /// data.
  /// </summary>
  public InnerClass[] Param {
    get { return this.m_Param; }
  }
  
  [Serializable]
  public class InnerClass
  {
    [SerializeField]
    private int m_ExperiencePoint;
    
    [SerializeField]
    private int m_Money;
    
    [SerializeField]
    private float m_WaitTime;

	[SerializeField]
	private string m_ObjectName = string.Empty; 

	public string ObjectName
	{
	  get {return this.m_ObjectName;}
	  set{ this.m_ObjectName = value;}
	  
	}
	
    public int ExperiencePoint
    {
      get { return this.m_ExperiencePoint; }
      set{ this.m_ExperiencePoint = value;}
    }
    
    public int Money
    {
      get { return this.m_Money; }
      set{ this.m_Money = value;}
    }
    
    public float WaitTime
    {
      get { return this.m_WaitTime; }
      set{ this.m_WaitTime = value;}
    }
  }
}
