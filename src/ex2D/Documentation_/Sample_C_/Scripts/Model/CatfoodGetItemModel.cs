/*
 * Cat food reward with a type, item id and count. GetItemType maps type 1 to RUBY and 2 to COIN.
 * Any other type returns the ObjectName of the item master entry whose ObjectId equals itemId.
 */
using System;

using System.Linq;
using System.Linq.Expressions;

[Serializable]
public class CatfoodGetItemModel : BaseModel<CatfoodGetItemModel> {
	public int type;
	public int itemId;
	public int count;
	
	public CatfoodGetItemModel() {}
	
	public ItemList GetItemType()
	{
		// NOTE: ネコ缶では ItemList.POINT に相当するタイプを返す仕様はない
		if (type == 1)
		{
			return ItemList.RUBY;
		}
		else if (type == 2)
		{
			return ItemList.COIN;
		}

		ItemListParam.InnerClass data = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectId == itemId);
		return data.ObjectName;
	}
	
}
