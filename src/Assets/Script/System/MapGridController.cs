/*
 * Holds one map grid cell's state: object ID, object and tile types, map ID, an extended flag, and
 * two positions that are excluded from serialization.
 */
using UnityEngine;

public class MapGridController
{
	public int m_ObjectId = int.MinValue;
	/// <summary>
	/// namoalabbata.png上のグリッドの座標.
	/// </summary>
	[System.NonSerialized]
	public Vector3 m_MapPoint;
	/// <summary>
	///  現在の座標ではなく、キャラが「配置」される位置。
	/// </summary>
	[System.NonSerialized]
	public Vector3 m_CharaWalkPoint;
	public int m_ObjectType;
	public int m_TileType;
	public int m_MapId;
	public bool m_IsExtended = false;
}
