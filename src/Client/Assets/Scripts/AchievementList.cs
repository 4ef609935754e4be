/*
 * Holds a serialized table of achievement rows, each pairing a numeric ID, a display name, an
 * unlock-support flag, an increment count and a string achievement ID. Unity fills the private
 * fields from the asset, and the InnerClass properties read and overwrite them.
 */
using System;
using UnityEngine;/// <summary>
/// できました のデータ格納クラス
/// </summary>
public class AchievementList:DataClassBase
{
  [SerializeField]
  private InnerClass[] m_Param;
  
  /// <summary>
  /// Returns the serialized array itself, so changes made through it alter the loaded data for
  /// every reader.
  /// </summary>
  public InnerClass[] Param {
    get { return this.m_Param; }
  }
  
  [Serializable]
  public class InnerClass
  {
  	[SerializeField]
  	private int m_ID;
  	
  	[SerializeField]
  	private string m_AchievementName = string.Empty; 
    [SerializeField]
    private bool m_IsSupportsUnlock;
    
    /// <summary>
    /// インクリメント時に使うカウント
    /// </summary>
    [SerializeField]
    private int m_Count;
  	
  	[SerializeField]
  	private string m_AchievementID = string.Empty;  
  	

  	
  	public int ID
  	{
      get { return this.m_ID; }
      set{ this.m_ID = value;}  	
  	}
  	
  	public string AchievementName
  	{
  	  get{ return this.m_AchievementName; }
  	  set{ this.m_AchievementName = value;}
  	  
  	}
  	
    public bool IsSupportsUnlock
    {
      get { return this.m_IsSupportsUnlock; }
      set{ this.m_IsSupportsUnlock = value;}    
    }
    
    /// <summary>
    /// インクリメント時に使うカウント
    /// </summary>
    public int Count
    {
      get { return this.m_Count; }
      set{ this.m_Count = value;}    
    }
  	
  	public string AchievementID
  	{
  	  get{ return this.m_AchievementID; }
  	  set{ this.m_AchievementID = value;}
  	}
  	

  }
}
