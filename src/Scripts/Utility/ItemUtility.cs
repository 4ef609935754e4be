/*
 * Converts an item id to its ItemList value, or NONE when it has no parameters, and credits items:
 * coins add money, items with a decoration, season or non-season shop type go to the box list, and
 * all others go to item counts.
 */
using UnityEngine;

public static class ItemUtility
{
	public static ItemList GetItemListById(int itemId)
	{
		ItemListParam.InnerClass param = GameController.GetItemParamByObjectId (itemId);
		if (param == null) {
			return ItemList.NONE;
		}

		return param.ObjectName;
	}

	public static void AddItem(ItemList item, int count)
	{
		switch (item)
		{
		case ItemList.COIN:
			PlayerController.AddMoney(count);
			break;
		default:
			if (IsDecopart(item)) {
				PlayerController.AddBoxItemList(item, count);
			} else {
				PlayerController.AddItemCount(item, count);
			}
			break;
		}
	}

	public static bool IsDecopart(ItemList item)
	{
		ItemListParam.InnerClass param = GameController.GetItemParam(item);
		
		ShopType type = param.ShopType;

		return type == ShopType.DECORATION ||
			type == ShopType.SEASON ||
			type == ShopType.NONSEASON;
	}
}
