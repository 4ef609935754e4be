/*
 * Stores serialized shop rows for island decorations, each naming a prefab and a sprite, two text
 * keys, an integer price, an IsRubby flag and an integer TimeMin. The private fields are filled
 * from the asset and exposed through read-write properties.
 */
using System;
using UnityEngine;/// <summary>
/// 島デコショップリストのデータ格納クラス
/// </summary>
public class IslandDecoShopList:DataClassBase
{
  [SerializeField]
  private InnerClass[] m_Param;
  
  /// <summary>
  /// Hands out the loaded array itself, so changes through it reach every reader.
  /// </summary>
  public InnerClass[] Param {
    get { return this.m_Param; }
  }
  
  [Serializable]
  public class InnerClass
  {
	[SerializeField]
	private string m_DecoPrefabName = string.Empty;

	[SerializeField]
	private string m_DecoSpriteName = string.Empty;

	[SerializeField]
	private string m_NameKey = string.Empty;

	[SerializeField]
	private string m_DescriptionKey = string.Empty;

    [SerializeField]
    private int m_Price;

    [SerializeField]
    private bool m_IsRubby;
    
    [SerializeField]
    private int m_TimeMin;

	public string DecoPrefabName
	{
	  get { return this.m_DecoPrefabName; }
	  set{ this.m_DecoPrefabName = value;}
	}
	
	public string DecoSpriteName
	{
	  get { return this.m_DecoSpriteName; }
	  set{ this.m_DecoSpriteName = value;}
	}
	
	public string NameKey
	{
	  get { return this.m_NameKey; }
	  set{ this.m_NameKey = value;}
	}
	
	public string DescriptionKey
	{
	  get { return this.m_DescriptionKey; }
	  set{ this.m_DescriptionKey = value;}
	}
	
    public int Price
    {
      get { return this.m_Price; }
      set{ this.m_Price = value;}
    }
    
    public bool IsRubby
    {
      get { return this.m_IsRubby; }
      set{ this.m_IsRubby = value;}
    }
    
    public int TimeMin
    {
      get { return this.m_TimeMin; }
      set{ this.m_TimeMin = value;}
    }
  }
}
