/*
 * Keeps per-rod tuning rows, covering unlock level, counts and timing, movement and tap values,
 * display numbers and image keys, and indexes them by ItemList name when the asset is enabled.
 * GetParamByName returns null for a rod missing from that table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class FishingRodParam : DataClassBase
{
  [Serializable]
  public class Param : ICloneable
  {
    public ItemList Name;

    public int UnlockFishingLevel;

    public int MaxCount;

    public int RepairTime;

    public int[] Ratio;

    public float MinSpeedOffset;

    public float MoveRadiusScale;

    public float DodgeCenter;

    public float GaugeDec;

    public float TapA;

    public float TapB;

    public float TapC;

    public float TapBad;

	public int TextAttack;

	public int TextDeffence;

    public int TextSpeed;

    public float MinSpeed;

    public float MaxSpeed;

    public string FloatImageKey;

    public string WaterImageKey;

    public string BreakImageKey;
    
    public object Clone()
    {
      // The copy is shallow: the clone and the original share one Ratio array.
      return MemberwiseClone();
    }
  }
  
  public Param[] Params;
  
  Dictionary<ItemList, Param> paramTable;
  
  void _CreateTable()
  {
    paramTable = new Dictionary<ItemList, Param>();
    if (Params != null) {
      foreach (var param in Params) {
        // A duplicate Name makes Add throw, leaving the table only partly filled.
        paramTable.Add(param.Name, param);
      }
    }
  }

  void OnEnable()
  {
    _CreateTable();
  }
  
  public Param GetParamByName(ItemList name)
  {
    if (!paramTable.ContainsKey(name))
    {
      return null;
    }
    return paramTable[name];
  }
}
