/*
 * SetOrder keeps a static reference to a visiting cat whose special items include SHEEP. As soon
 * as that reference is set, Update moves from WAIT to MSG, the cat's speech.
 */
using UnityEngine;
using static Tutorial;

/*******
 * 空いてるスロットに
 * 猫を誘導するチュートリアル
 *******/
public class Tutorial_ExtendsOrder : TutorialBase2<Tutorial_ExtendsOrder>
{
	public enum StateList
	{
		WAIT,
		MSG,
	}

	static OrderShopCharaManager orderCat = null;

	/*==============================
	 * 猫チュートリアル
	 *==============================*/
	public void WAIT() {}
	public void MSG()
	{
		Speech(SpeechCatType.VISITOR_CAT,21,1.4f,false);
	}

	protected override void Update()
	{
		base.Update();
		if(orderCat != null && Progress == (int)StateList.WAIT )
        {
			MoveTutorial((int)StateList.MSG);
		}
	}

	/********************************
	 * 猫に依頼されたかチェック
	 ********************************/
	public static void SetOrder(OrderShopCharaManager cat)
    {
		// On a friend island, the earlier reference is kept unchanged.
		if(FriendIslandController.In()) return;
		foreach( OrderShopModel.SpecialPresent present in cat.m_SpecialItemList )
		{
			if(present.ItemId == (int)ItemList.SHEEP)
            {
				orderCat = cat;
				return;
            }
		}
		// A cat without SHEEP clears any earlier match.
		orderCat = null;
    }
}
