/*
 * Drives the golden-fish step of the fishing tutorial. Update waits for the introductory fishing
 * tutorial to end, then for the fishing level, and then the fishing experience, to reach
 * thresholds held in m_TutorialParam, and then for golden-fish mode to finish. WAIT_FISH_GOLDFISH
 * turns on the static mode flag that IsGoldFishMode reports. FINISH_GOLDFISH_MODE turns that flag
 * off and quits the tutorial.
 */
using UnityEngine;

public class Tutorial_FishingGoldenFish : TutorialBase2<Tutorial_FishingGoldenFish> {

	public enum StateList {
		WAIT_TUTORIAL_OF_LETS_FISHING,			//釣りの導入チュートリアルが終わるのを待つ
		WAIT_OVER_FISHING_LEVEL,				//釣りレベルが一定レベルになるのを待つ
		WAIT_OVER_FISHING_EXP,					//釣り経験値が一定数になるのを待つ
		WAIT_FISH_GOLDFISH,						//黄金の魚を釣り上げるのを待つ
		FINISH_GOLDFISH_MODE,					//黄金モードが終わるまで待つ
	};

	//========================================//
	//	処理部 Start
	//========================================//
	void WAIT_TUTORIAL_OF_LETS_FISHING(){}

	void WAIT_OVER_FISHING_LEVEL(){}

	void WAIT_OVER_FISHING_EXP(){}

	void WAIT_FISH_GOLDFISH(){
		SaveProgress();
		m_IsGoldFishMode		= true;
	}

	void FINISH_GOLDFISH_MODE(){
		m_IsGoldFishMode		= false;
		QuitTutorial();
	}
	//========================================//
	//	処理部 End
	//========================================//
	//========================================//
	//	アップデート部 Start
	//========================================//
	protected override void Update () {
		base.Update();

		switch(Progress) {
			case (int)StateList.WAIT_TUTORIAL_OF_LETS_FISHING :
				if(TutorialController.IsTutorialEnd("LetsFishing")) NextTutorial();
				break;
			case (int)StateList.WAIT_OVER_FISHING_LEVEL :
				// Uses <=, so reaching the threshold exactly is enough: with GoldFishLevel 5, the
				// step passes as soon as m_FishingLevel is 5.
				if(FishingController.sInstance.m_TutorialParam.GoldFishLevel <= FishingController.sInstance.m_FishingLevel) NextTutorial();
				break;
			case (int)StateList.WAIT_OVER_FISHING_EXP :
				if(FishingController.sInstance.m_TutorialParam.GoldFishExp <= FishingController.sInstance.m_FishingExp) NextTutorial();
				break;
			case (int)StateList.WAIT_FISH_GOLDFISH : 
				// m_HasGoldFishModeFinished is set only by OnFinishGoldFishMode and is never
				// cleared in this class, so once that handler has run this step passes on its
				// first check.
				if(m_HasGoldFishModeFinished) NextTutorial();
				break;
		}
	}
	//========================================//
	//	アップデート部 End
	//========================================//

	private static bool m_IsGoldFishMode			= false;
	private static bool m_HasGoldFishModeFinished	= false;
	
	/// <summary>
	/// Reads the flag set by WAIT_FISH_GOLDFISH and cleared by FINISH_GOLDFISH_MODE.
	/// </summary>
	public static bool IsGoldFishMode() {
		return m_IsGoldFishMode;
	}
	
	public static void OnFinishGoldFishMode() {
		m_HasGoldFishModeFinished = true;
	}	

};
