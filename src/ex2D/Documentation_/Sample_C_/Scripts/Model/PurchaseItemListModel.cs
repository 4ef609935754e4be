/*
 * List of purchasable gold items, each with product id, gold count, price with and without tax,
 * and an exchange rate.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class PurchaseItemListModel : BaseModel<PurchaseItemListModel> {
	public List<PurchaseItemModel> goldItems;
}

[Serializable]
public class PurchaseItemModel {
	public string productId;
	public int goldCount;
	public int price;
	public int priceTaxInclude;
	public int exchangeRate;
}
