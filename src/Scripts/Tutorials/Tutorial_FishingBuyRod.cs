/*
 * Follows the same waits as the bamboo-rod flow, but then waits for the player to need a rod.
 * OnLose and OnNeedAnotherRod set the static WasNeed and IsLoseMode flags, Update advances from
 * WAIT_NEED once WasNeed is set, and SPEECH picks speech 23 or 24 by IsLoseMode.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_FishingBuyRod : TutorialBase2<Tutorial_FishingBuyRod>
{
	public enum StateList
	{
		WAIT_TUTORIAL_OF_LETS_FISHING,
		WAIT_FISHING_LEVEL,
		WAIT_NEED,
		SPEECH,
		SHOP0,
		SHOP1,
	}

	//--------------------------------------------------
	//制御系
	private ItemList BuyableRod = ItemList.NONE;
	static bool WasNeed = false;
	static bool IsLoseMode;


	//--------------------------------------------------
	//MonoBehaviourからの呼び出し系

	public void WAIT_TUTORIAL_OF_LETS_FISHING() { }
	public void WAIT_FISHING_LEVEL()
	{
		SaveProgress();
	}

	public void WAIT_NEED() { }
	public void SPEECH()
	{
		SaveProgress();

		if( IsLoseMode )
		{
			Speech( SpeechCatType.AKINDO, 23 );
		}
		else
		{
			Speech( SpeechCatType.AKINDO, 24 );
		}
	}
	public void SHOP0()
	{
		SaveProgress();
		SetArrowOnShopButtonAndWait( ShopType.FISH );
	}
	public void SHOP1()
	{
		// The rod is chosen when this step runs and kept in BuyableRod, so Update can check the
		// rod list for that same name.
		BuyableRod = FishingController.GetBuyableRod( true, true );
		SetArrowOnShopItemAndWait( BuyableRod.ToString(), false );
	}

	protected override void Update()
	{
		base.Update();

		switch( Progress )
		{
			case (int)StateList.WAIT_TUTORIAL_OF_LETS_FISHING:
				if( TutorialController.IsTutorialEnd( "LetsFishing" ) )
				{
					NextTutorial();
				}
				break;
			case (int)StateList.WAIT_FISHING_LEVEL:
				if( FishingController.sInstance.m_TutorialParam.NewRodLevel <= FishingController.GetLevel() )
				{
					// Cleared here, so a need reported before the level was reached does not skip
					// WAIT_NEED.
					WasNeed = false;
					NextTutorial();
				}
				break;
			case (int)StateList.WAIT_NEED:
				if( WasNeed )
				{
					FishingPoint.Quit();
					NextTutorial();
				}
				break;
			case (int)StateList.SHOP1:
				if( FishingController.sInstance.m_RodList.ContainsKey(BuyableRod.ToString()) )
				{
					NextTutorial();
				}
				break;
		}
	}

	//--------------------------------------------------
	//外部呼び出し用

	//釣り竿が壊れた時
	public static void OnLose()
	{
		WasNeed = true;
		IsLoseMode = true;
	}

	//完全に釣り竿を使い切ったとき
	public static void OnNeedAnotherRod()
	{
		// Sets WasNeed only when no rod is equippable and GetBuyableRod returns something other
		// than NONE; IsLoseMode false then selects speech 24.
		if( !FishingController.HasEquipableRod() )
		{
			if( FishingController.GetBuyableRod( true, true ) != ItemList.NONE )
			{
				WasNeed = true;
				IsLoseMode = false;
			}
		}
	}
}
