/*
 * Update drives every step: it waits for the LetsFishing tutorial to end, for the fishing level to
 * reach the tutorial's NewRodLevel, and for a fishing session to finish. A speech and arrows then
 * lead to buying FISHROD2. OnFinishFishing sets the static flag that the third wait polls.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_FishingBuyBambooRod : TutorialBase2<Tutorial_FishingBuyBambooRod>
{
	public enum StateList
	{
		WAIT_TUTORIAL_OF_LETS_FISHING,
		WAIT_FISHING_LEVEL,
		WAIT_FINISH_FISHING,
		SPEECH,
		SHOP0,
		SHOP1,
	}

	//--------------------------------------------------
	//制御系
	static bool m_HasFishingFinish = false;


	//--------------------------------------------------
	//MonoBehaviourからの呼び出し系

	public void WAIT_TUTORIAL_OF_LETS_FISHING() { }
	public void WAIT_FISHING_LEVEL()
	{
		SaveProgress();
	}

	public void WAIT_FINISH_FISHING()
	{
		// Clears the flag on entry, so only a session that finishes after this point counts.
		m_HasFishingFinish = false;
	}
	public void SPEECH()
	{
		SaveProgress();
		Speech( SpeechCatType.AKINDO, 25 );
	}
	public void SHOP0()
	{
		SaveProgress();
		SetArrowOnShopButtonAndWait( ShopType.FISH );
	}
	public void SHOP1()
	{
		SetArrowOnShopItemAndWait( ItemList.FISHROD2.ToString(), false );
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
					NextTutorial();
				}
				break;
			case (int)StateList.WAIT_FINISH_FISHING:
				if( m_HasFishingFinish )
				{
					FishingPoint.Quit();
					NextTutorial( 0.5f );
				}
				break;
			case (int)StateList.SHOP1:
				// Once the rod list, keyed by item name, holds FISHROD2, the tutorial ends.
				if( FishingController.sInstance.m_RodList.ContainsKey(ItemList.FISHROD2.ToString()) )
				{
					QuitTutorial();
				}
				break;
		}
	}

	//--------------------------------------------------
	//外部呼び出し用

	//釣り終了時
	public static void OnFinishFishing()
	{
		m_HasFishingFinish = true;
	}
}
