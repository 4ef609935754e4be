/// <summary>
/// 加工施設のアイテムから、施設のIDと名前を得る
/// </summary>
public class GetFacilityInfoInItemList
{
	private GetFacilityInfoInName m_ByName;

	public GetFacilityInfoInItemList(ItemList item)
	{
		// The item's enum name is looked up as a facility name; items not in the table give id -1.
		m_ByName = new GetFacilityInfoInName(item.ToString());
	}

	public int GetFacilityId()
	{
		return m_ByName.GetFacilityId();
	}

	public string GetName()
	{
		// The name comes back via the id, so an unknown item yields an empty string.
		return new GetFacilityInfoInFacilityId(GetFacilityId()).GetName();
	}
}
