/*
 * Indexes the level rows by Level when the asset is enabled; GetParamByLevel returns null for a
 * level with no row, and duplicate levels make OnEnable throw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class FishingLevelParam : DataClassBase
{
  [Serializable]
  public class Param
  {
    public int Level;

	public int Exp;

	public string Rank;

    public ItemList[] Present;

    public int[] PresentCount;
  }
  
  public Param[] Params;
  
  Dictionary<int, Param> paramTable;
  
  void OnEnable()
  {
    paramTable = new Dictionary<int, Param>();
    if (Params != null) {
      foreach (var param in Params) {
        paramTable.Add(param.Level, param);
      }
    }
  }
  
  public Param GetParamByLevel(int level)
  {
    if (paramTable.ContainsKey(level)) {
      return paramTable[level];
    } else {
      return null;
    }
  }
}
