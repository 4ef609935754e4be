// エサの名前。ItemListのエサと同じ名前 (FishingBaitParam.GetItemList)
public enum BaitName
{
	FISHBAIT1,
}
