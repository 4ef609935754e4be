using System;
using System.Collections.Generic;
using UnityEngine;
public class FishMoveParam : DataClassBase
{
  [Serializable]
  public class Param: ICloneable
  {
    /// <summary>
    /// パラメーターID
    /// </summary>
    public string Name;

    /// <summary>
    /// 移動速度の最小
    /// </summary>
    public float MinSpeed;

    /// <summary>
    /// 移動速度の最大
    /// </summary>
    public float MaxSpeed;

    /// <summary>
    /// 次の移動までの時間（最小値）
    /// </summary>
    public float MinMoveInterval = 0.0f;

    /// <summary>
    /// 次の移動までの時間（最大値）
    /// </summary>
    public float MaxMoveInterval = 0.0f;

    /// <summary>
    /// 移動距離（最小）
    /// </summary>
    public float MinMoveLength = 0.0f;

    /// <summary>
    /// 移動距離（最大）
    /// </summary>
    public float MaxMoveLength = 0.0f;

    /// <summary>
    /// 向きを変える際の角度制限
    /// </summary>
    public float RotateLimit = 0.0f;

    /// <summary>
    /// 向きを変える際の角度制限に影響を与えるパラメーター
    /// </summary>
    public float RotateLimitTimeParam = 0.0f;

    /// <summary>
    /// 視界
    /// </summary>
    public float Vision = 0.0f;

    public object Clone()
    {
      // A shallow copy is enough: every field is a value type or an immutable string.
      return MemberwiseClone();
    }
  }

  public Param[] Params;
  
  Dictionary<string, Param> paramTable;
  
  void OnEnable()
  {
    // The table is built only here, so rows added to Params later are not found until the next
    // OnEnable.
    paramTable = new Dictionary<string, Param>();
    if (Params != null) {
      foreach (var param in Params) {
        // Add throws ArgumentException if two rows share a Name.
        paramTable.Add(param.Name, param);
      }
    }
  }
  
  public Param GetParamByName(string name)
  {
    // An unknown name throws KeyNotFoundException rather than returning null.
    return paramTable[name];
  }
}
