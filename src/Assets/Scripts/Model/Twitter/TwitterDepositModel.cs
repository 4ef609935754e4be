/*
 * Serializable record of a Twitter-linked deposit: GetItemType maps type 1 to RUBY, type 2 to
 * COIN, and any other type to the name of the ItemList entry whose ObjectId equals itemId.
 */
using System;
using System.Linq;

[Serializable]
public class TwitterDepositModel : BaseModel<TwitterDepositModel> {

    public int type;
    public int itemId;
    public int count;

    public ItemList GetItemType() {
        if (type == 1) {
            return ItemList.RUBY;
        } else if (type == 2) {
            return ItemList.COIN;
        } else {
            ItemListParam.InnerClass p = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectId == itemId);
            return p.ObjectName;
        }
    }
}
