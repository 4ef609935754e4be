/*
 * After a speech, arrows lead to the animal shop button and then to its EXTENDSHOP item; reaching
 * shop level 1 aborts the run.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_ExtendShop : TutorialBase2<Tutorial_ExtendShop>
{
	enum StateList
	{
		MSG0,
		SHOP0,
		SHOP1,
	}

	public void MSG0()
	{
		Speech(SpeechCatType.AKINDO, 12);
	}

	public void SHOP0()
	{
		SetArrowOnShopButtonAndWait(ShopType.ANIMAL);
	}

	public void SHOP1()
	{
		SetArrowOnShopItemAndWait("EXTENDSHOP", false);
	}

	//チュートリアルを中止するか？
	public override bool IsAbort()
	{
		return ShopLevelController.GetShopLevel() >= 1;
	}
}
