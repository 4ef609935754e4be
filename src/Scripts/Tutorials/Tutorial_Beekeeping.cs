/*
 * Teaches buying an apiary and then a bee from the animal shop, skipping whatever part the island
 * already has. SKIP0, SKIP1 and Update jump to SKIP2 once an apiary exists, and SKIP2 and SKIP3
 * jump to SKIP4, which quits, once a bee exists. IsAbort ends the run when any honey is owned.
 */
using System;
using UnityEngine;
using static Tutorial;

public class Tutorial_Beekeeping : TutorialBase2<Tutorial_Beekeeping>
{
	public enum StateList
	{
		SKIP0,
		MSG0,
		SKIP1,
		SHOP_A1,
		SHOP_A2,
		SHOP_A3,
		WAIT_SHOP_A3,
		SKIP2,
		MSG1,
		SKIP3,
		SHOP_B1,
		SHOP_B2,
		SKIP4,
		
	}
	
	Transform apiary;
	Transform[] bee;
	
	public void SKIP0()
	{
		apiary = TutorialUtility.GetApiary();
		if( apiary != null )
		{
			// An apiary that is already placed skips the whole purchase part, from SHOP_A1 through
			// WAIT_SHOP_A3.
			MoveTutorial( (int)StateList.SKIP2 );
			return;
		}
		NextTutorial();
	}
	
	public void MSG0()
	{
		Speech( SpeechCatType.AKINDO, 4 );
	}
	
	public void SKIP1()
	{
		apiary = TutorialUtility.GetApiary();
		if( apiary != null )
		{
			MoveTutorial( (int)StateList.SKIP2 );
			return;
		}
		NextTutorial();
	}
	
	public void SHOP_A1()
	{
		SetArrowOnShopButtonAndWait( ShopType.ANIMAL );
	}
	
	public void SHOP_A2()
	{
		SetArrowOnShopItemAndWait( "APIARY", true );
	}
	
	public void SHOP_A3()
	{
		WaitPurchaseObjectIfEndForceDisposition( "APIARY" );
	}

	public void WAIT_SHOP_A3()
	{
		NextTutorial(3f);
	}
	
	public void SKIP2()
	{
		apiary = TutorialUtility.GetApiary();
		// One bee is enough to finish; with none, the flow goes on to MSG1 and the bee purchase.
		if( _GetBeeCount() >= 1 )
		{
			MoveTutorial( (int)StateList.SKIP4 );
			return;
		}
		NextTutorial();
	}
	
	public void MSG1()
	{
		Speech( SpeechCatType.AKINDO, 5 );
	}
	
	public void SKIP3()
	{
		// Repeats the bee check after the speech, so a bee bought in the meantime still skips the
		// shop steps.
		SKIP2();
	}
	
	public void SHOP_B1()
	{
		SetArrowOnShopButtonAndWait( ShopType.ANIMAL );
	}
	
	public void SHOP_B2()
	{
		SetArrowOnShopItemAndWait( "BEE", true );
	}
	
	public void SKIP4()
	{
		QuitTutorial();
	}

	public void MSG2()
	{
		bee = TutorialUtility.GetBee();
		Speech( SpeechCatType.AKINDO, 6 );
	}
	
	public void SKIP5()
	{
		SKIP4();
	}
	
	public void SHOP_C1()
	{
		SetArrowOnShopButtonAndWait( ShopType.ANIMAL );
	}
	
	public void SHOP_C2()
	{
		SetArrowOnShopItemAndWait( "BEE", true );
	}
	
	private int _GetBeeCount()
	{
		if( apiary == null ) { apiary = TutorialUtility.GetApiary(); }
		bee = TutorialUtility.GetBee();
		// A null result from GetBee counts as zero bees.
		return bee == null ? 0 : bee.Length;
	}
	
	protected override void Update()
	{
		base.Update();
		// Catches an apiary placed while the shop arrows are up, covering SHOP_A1 and SHOP_A2 but
		// not SHOP_A3.
		if( (int)StateList.SHOP_A1 <= Progress && Progress <= (int)StateList.SHOP_A2 )
		{
			if( TutorialUtility.GetApiary() != null )
			{
				MoveTutorial( (int)StateList.SKIP2 );
			}
		}
	}
	
	public override bool IsAbort()
	{
		// チュートリアル中に蜂蜜が手に入っていたら強制終了する
		return PlayerController.GetItemCount(ItemList.HONEY) > 0;
	}
}
