using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// public な enum の定数名とインデックスを結びつける役割
/// テーブルジェネレータで使用
/// </summary>
public class EnumPropertyAttribute
	: PropertyAttribute
{
	public readonly System.Type enumType;
	/// <summary>
	/// 名前からインデックスを正引きする辞書
	/// </summary>
	public readonly Dictionary<string, int> name2index;
	/// <summary>
	/// インデックスから名前を逆引きする配列
	/// </summary>
	public readonly string[] index2name;

	/// <summary>
	/// public な enum の定数名とインデックスを結びつける役割
	/// 特定のEnumを確実に処理する用
	/// </summary>
	/// <param name="enumTypeName">Enum type name(Ex:MapData/SetObjectType)</param>
	public EnumPropertyAttribute( string enumTypeName )
	{
		// Nested enums are written with '/', but Type.GetType expects '+'. An unresolved name
		// leaves enumType null.
		this.enumType = System.Type.GetType(enumTypeName.Replace('/', '+'));
		this.name2index = new Dictionary<string, int>();
		var index2nameList = new List<string>();

		foreach (var value in Enum.GetValues(this.enumType))
		{
			var name = value.ToString();
			// The index is the position in GetValues order, not the constant's numeric value.
			this.name2index.Add(name, index2nameList.Count);
			index2nameList.Add(name);
		}

		this.index2name = index2nameList.ToArray();
	}
}
