/*
 * Stores the experience each shop level needs in an array indexed by level, and the last index is
 * the highest level.
 */
using UnityEngine;

/// <summary>
/// ショップのレベルパラメータ
/// </summary>
public class ShopLevelParam : DataClassBase
{
	[SerializeField]
	private int[] NeedExperience;

	public int GetNeedLevelUpExperience( int level )
	{
		return NeedExperience[level];
	}

	public int GetLimitLevel()
	{
		return NeedExperience.Length - 1;
	}
}
