using UnityEngine;

/// <summary>
/// パラメータ表の基底。表はResourcesのアセット (ScriptableObject) として読む。
/// </summary>
public class DataClassBase : ScriptableObject
{
}
