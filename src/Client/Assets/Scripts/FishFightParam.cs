/*
 * Indexes the serialized fight parameter sets by Name when the asset is enabled, so GetParamByName
 * is a dictionary lookup that throws for an unknown name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class FishFightParam : DataClassBase
{

  [Serializable]
  public class Param: ICloneable
  {
    /// <summary>
    /// Param name
    /// </summary>
    public string Name;

    public int[] Ratio;

    public int SumRatio;

    public float QuickTurnFreq;

    public float MinSpeedOffset;

    public float MoveRadiusScale;

    public float DodgeCenter;

    public object Clone()
    {
      Param param = (Param)MemberwiseClone();
      // MemberwiseClone shares arrays, so Ratio is copied separately to let callers edit the
      // clone's ratios without touching the asset; Ratio must not be null here.
      param.Ratio = (int[])param.Ratio.Clone();
      return param;
    }
  }

  public Param[] Params;
  
  Dictionary<string, Param> paramTable;
  
  void OnEnable()
  {
    paramTable = new Dictionary<string, Param>();
    if (Params != null) {
      foreach (var param in Params) {
        // A duplicate or null Name makes Add throw.
        paramTable.Add(param.Name, param);
      }
    }
  }
  
  public Param GetParamByName(string name)
  {
    return paramTable[name];
  }
}
