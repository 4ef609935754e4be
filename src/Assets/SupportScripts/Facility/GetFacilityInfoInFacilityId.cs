/*
 * Maps a facility id to a name by indexing FacilityNames, and to an ItemList value by parsing that
 * name. Id 0 and ids out of range give an empty name and ItemList.NONE.
 */
using System;

/// <summary>
/// 加工施設のIDから、施設のアイテムと名前を得る
/// </summary>
public class GetFacilityInfoInFacilityId
{
	// 加工施設のID順の名前 (SaveDataManagerの施設の復元と同じ並び)
	public static readonly string[] FacilityNames = {
		"", "BAKERY", "DAIRY", "FRYER", "SMOKING", "GRILL", "BLENDER", "POT", "ICECREAMMAKER", "KITCHEN",
		"CAKEOVEN", "TOFUFACTORY", "STEAMER", "HAMBURGERSHOP", "PANCAKESHOP", "SMOOTHIE", "FISHBAITFACTORY",
		"BREADFACTORY", "BBQGRILL", "SUSHISHOP", "SANDWICHFACTORY", "ODENSTAND", "CHOCOLATEFACTORY", "FLORIST",
		"SCOOPFACTORY", "JEWELRYSTUDIO"
	};

	private int m_FacilityId;

	public GetFacilityInfoInFacilityId(int facilityId)
	{
		m_FacilityId = facilityId;
	}

	public string GetName()
	{
		return (0 < m_FacilityId && m_FacilityId < FacilityNames.Length) ? FacilityNames[m_FacilityId] : string.Empty;
	}

	public ItemList GetItemList()
	{
		string name = GetName();
		// Enum.Parse throws when the name has no ItemList member with that exact spelling.
		return (name.Length > 0) ? (ItemList)Enum.Parse(typeof(ItemList), name) : ItemList.NONE;
	}
}
