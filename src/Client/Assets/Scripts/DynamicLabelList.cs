/*
 * Stores serialized rows that tie a texture name to a set of label names and a pre-install flag,
 * exposed through read-write properties.
 */
using System;
using UnityEngine;/// <summary>
/// 動的ラベルのデータ格納クラス
/// </summary>
public class DynamicLabelList:DataClassBase
{
  [SerializeField]
  private InnerClass[] m_Param;
  
  public InnerClass[] Param {
    get { return this.m_Param; }
  }
  
  [Serializable]
  public class InnerClass
  {
    [SerializeField]
    private string m_TextureName = string.Empty;

    [SerializeField]
    private string[] m_LabelName = new string[13];

    [SerializeField]
    private bool m_PreInstall;

    public string TextureName
    {
      get { return m_TextureName;}
      set { this.m_TextureName = value;}
    }

    public string[] LabelNames
    {
      get { return m_LabelName;}
      set { this.m_LabelName = value; }
    }

    public bool IsPreInstall
    {
      get { return m_PreInstall; }
      set { m_PreInstall = value; }
    }
  }
}
