/*
 * Login bonus reply: the bonus item list, the added item, a mark, an isAdd flag, player state and
 * the latest news id. ItemModel pairs an item id with its count.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class LoginBonusModel : BaseModel<LoginBonusModel> {
	public List<ItemModel> itemList;
	public ItemModel addItem;
	public int mark;
	public bool isAdd;
	public MyModel my;
	public int latestNewsId;
}

[Serializable]
public class ItemModel {
	public int id;
	public int count;
}
