/*
 * Rock star reward with a type and count. GetItemType maps type 1 to RUBY, 2 to COIN and every
 * other type to NONE.
 */
using System;

using System.Linq.Expressions;

[Serializable]
public class RockstarGetItemModel : BaseModel<RockstarGetItemModel> {
	public int type;
	public int count;
	
	public RockstarGetItemModel() {}

	public ItemList GetItemType()
	{
		if (type == 1)
		{
			return ItemList.RUBY;
		}
		else if (type == 2)
		{
			return ItemList.COIN;
		}

		return ItemList.NONE;
	}
	
}
