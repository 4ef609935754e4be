/*
 * Teaches making bait at the bait factory once the fishing level allows it. CheckFishingLevel and
 * OnTapBaitFactory set static flags that Update polls. HasOverLevel releases the level wait into
 * the speech, camera move and arrow steps, and HasUsedBaitFactory ends the run early when the
 * factory is already baking.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_FishingCreateBait : TutorialBase2<Tutorial_FishingCreateBait>
{
	public enum StateList
	{
		WAIT_TUTORIAL_OF_LETS_FISHING,
		WAIT_FISHING_LEVEL,
		SPEECH21,
		MOVE_CAMERA,
		WAIT_TAP_BAIT_FACTORY,
		WAIT_TAP_BUTTON_0,
		WAIT_TAP_CREATE_BUTTON,
	}

	//--------------------------------------------------
	//制御系
	static bool HasTappedBaitFactory = false;
	static bool HasOverLevel;
	static bool HasUsedBaitFactory;


	//--------------------------------------------------
	//MonoBehaviourからの呼び出し系

	public void WAIT_TUTORIAL_OF_LETS_FISHING() { }
	public void WAIT_FISHING_LEVEL() { }
	public void SPEECH21()
	{
		SaveProgress();
		Speech( SpeechCatType.AKINDO, 21, 0f, false );
		// Reset as the speech starts, so a factory tap made earlier does not pass
		// WAIT_TAP_BAIT_FACTORY.
		HasTappedBaitFactory = false;
	}
	public void MOVE_CAMERA()
	{
		Transform baitFactory = FishingController.GetBaitFactory();
		Vector3 position = baitFactory.position + new Vector3( 0f, 2f, 0f );
		GameCamera.Move( position );
		NextTutorial();
	}
	public void WAIT_TAP_BAIT_FACTORY()
	{
		SaveProgress();

		Transform baitFactory = FishingController.GetBaitFactory();
		Vector3 offset = new Vector3( 0.5f, 6f, -1f );
		line.ActiveGameArrow( offset, baitFactory );
	}
	public void WAIT_TAP_BUTTON_0()
	{
		ActiveArrowOnPopupItemAndWait( PopupType.FACILITY, "Button_0" );
	}
	public void WAIT_TAP_CREATE_BUTTON()
	{
		SaveProgress();
		ActiveArrowAndWaitTapButton( ButtonType.FACILITY_COOK );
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
				if( HasUsedBaitFactory )
					QuitTutorial();
				if( HasOverLevel )
				{
					FishingPoint.Quit();
					NextTutorial(1f);
				}
				break;
			case (int)StateList.WAIT_TAP_BAIT_FACTORY:
				if( HasTappedBaitFactory )
				{
					// Cleared before advancing, so a single tap passes the step only once.
					HasTappedBaitFactory = false;
					NextTutorial();
				}
				break;
		}
	}

	//--------------------------------------------------
	//外部呼び出し用

	//餌製造機を開いたとき
	public static void OnTapBaitFactory()
	{
		HasTappedBaitFactory = true;
	}

	//釣りレベルをトップに送るとき
	public static void CheckFishingLevel()
	{
		// The level flag is set once the level reaches CreateBaitLevel; for example, with
		// CreateBaitLevel 5, level 5 or higher sets it.
		if( FishingController.sInstance.m_TutorialParam.CreateBaitLevel <= FishingController.GetLevel() )
		{
			HasOverLevel = true;
		}

		ProcessingFacilityManager baitFactory = FishingController.GetBaitFactory().GetComponent<ProcessingFacilityManager>();
		// If the factory's component is missing, only the level check applies.
		if( baitFactory != null && baitFactory.IsBaking )
		{
			HasUsedBaitFactory = true;
		}
	}


	public override void OnPopUpClose( PopupType type )
	{
		base.OnPopUpClose( type );
	}
}
