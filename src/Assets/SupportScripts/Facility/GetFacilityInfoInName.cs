/*
 * Finds the name's index in FacilityNames. Index 0 and names not in the table both give -1, and
 * GetItemList then yields ItemList.NONE.
 */
using System;

/// <summary>
/// 加工施設の名前から、施設のIDとアイテムを得る
/// </summary>
public class GetFacilityInfoInName
{
	private string m_Name;

	public GetFacilityInfoInName(string name)
	{
		m_Name = name;
	}

	public int GetFacilityId()
	{
		int id = Array.IndexOf(GetFacilityInfoInFacilityId.FacilityNames, m_Name);
		return (0 < id) ? id : -1;
	}

	public ItemList GetItemList()
	{
		return new GetFacilityInfoInFacilityId(GetFacilityId()).GetItemList();
	}
}
