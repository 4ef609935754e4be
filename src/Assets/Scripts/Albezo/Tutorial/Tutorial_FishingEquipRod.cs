/*
 * Walks the player through equipping a second fishing rod as a run of steps indexed by StateList,
 * with Progress holding the current step's int value. Update checks the waiting steps and calls
 * NextTutorial once their condition holds. The methods named after the steps show speech, a
 * dialog, camera moves and arrows. Tap handlers called from outside set static flags, and each
 * flag is cleared by the step method just before the step that polls it, so only a tap made after
 * that point counts.
 */
using UnityEngine;

public class Tutorial_FishingEquipRod : TutorialBase2<Tutorial_FishingEquipRod> {

	public enum StateList {
		WAIT_TUTORIAL_OF_LETS_FISHING,			//釣りの導入チュートリアルが終わるのを待つ
		WAIT_BUY_SECOND_ROD,					//２本目のロッドを購入するのを待つ
		SPEECH22,								//アキンドさんがロッドを交換する方法を教えてくがあなた
		SHOW_DIALOG,							//ロッド交換方法ダイアログ
		WAIT_TAP_ROD_BUTTON,					//「ロッドをつける」ボタンを操作するのを待つ
		WAIT_TAP_ROD,							//操作するロッドボタンを操作するのを待つ
		WAIT_TAP_EQUIP_ROD,						//ロッドを装備ボタンを操作するのを待つ
	};

	//========================================//
	//	処理部 Start
	//========================================//

	void WAIT_TUTORIAL_OF_LETS_FISHING() {}

	void WAIT_BUY_SECOND_ROD() {}

	void SPEECH22() {
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 22, 0f, true);
	}

	void SHOW_DIALOG() {
		//ダイアログを表示
		OpenDialog("FISHINGRODTUTORIALTITLE1",
				   "FISHINGRODTUTORIALCOMMENT1",
				   line.Controller.m_animeEquipRodPrefab,
				   "Tutorial_EquipRod",
				   true);
		// Cleared here, before WAIT_TAP_ROD_BUTTON starts polling it, so a tap on the rod button
		// made earlier in play does not skip the arrow step.
		HasTappedRodButton = false;
	}

	void WAIT_TAP_ROD_BUTTON() {
		SaveProgress();
		// The path must match the hierarchy under the Game object, because the position of RodBox
		// is read directly on the next line.
		Transform	pTrans		= GameObject.Find("Game").transform.FindChild("FishingPointLocater/FishingPoint/RodBox");
		// The camera aims 2 units above the rod box itself.
		Vector3		mTarget		= pTrans.position + new Vector3(0.0f,2.0f,0.0f);
		GameCamera.Move(mTarget, -1);
		Vector3		mPosition	= new Vector3(0.0f,3.0f,-1.0f);
		line.ActiveGameArrow(mPosition,pTrans);
		HasTappedRod = false;
	}

	void WAIT_TAP_ROD() {
		SaveProgress();

		Transform	pTrans		= GameObject.Find("UI").transform.FindChild("FishingRodPopUp/Menu/FrontPage/Button_1");
		Vector3		mPosition	= new Vector3(0.0f,-130.0f,-1.0f);
		line.ActiveUIArrow(mPosition,Quaternion.Euler(new Vector3(0.0f,0.0f,180.0f)),pTrans);
		HasTappedEquipRod = false;
	}

	void WAIT_TAP_EQUIP_ROD() {
		SaveProgress();
		Transform	pTrans		= GameObject.Find("UI").transform.FindChild("FishingRodPopUp/Info/EquipButton");
		Vector3		mPosition	= new Vector3(0.0f,210.0f,-1.0f);
		line.ActiveUIArrow(mPosition,Quaternion.Euler(new Vector3(0.0f,0.0f,0.0f)),pTrans);
	}

	//========================================//
	//	処理部 End
	//========================================//
	
	//========================================//
	//	アップデート部 Start
	//========================================//
	protected override void Update () {
		base.Update();

		// SPEECH22 and SHOW_DIALOG have no case here, so Update never advances them.
		switch(Progress) {
			case (int)StateList.WAIT_TUTORIAL_OF_LETS_FISHING :
				if(TutorialController.IsTutorialEnd("LetsFishing")) NextTutorial();
				break;
			case (int)StateList.WAIT_BUY_SECOND_ROD :
				// Passes once the rod list holds two or more entries, so a player who already owns
				// two rods gets through this step on the first frame it is checked.
				if(FishingController.sInstance.m_RodList.Count >= 2) NextTutorial();
				break;
			case (int)StateList.WAIT_TAP_ROD_BUTTON :
				if(HasTappedRodButton) NextTutorial();
				break;
			case (int)StateList.WAIT_TAP_ROD :
				if(HasTappedRod) NextTutorial();
				break;
			case (int)StateList.WAIT_TAP_EQUIP_ROD :
				if(HasTappedEquipRod) NextTutorial();
				break;
		}
	}
	//========================================//
	//	アップデート部 End
	//========================================//

	private static bool HasTappedRodButton		= false;
	private static bool HasTappedRod			= false;
	private static bool HasTappedEquipRod		= false;

	/// <summary>
	/// Only records the tap; Update acts on it while Progress is WAIT_TAP_ROD_BUTTON.
	/// </summary>
	public static void OnTapRodButton() {
		HasTappedRodButton		= true;
	}

	public static void OnTapRod() {
		HasTappedRod			= true;
	}
	public static void OnTapEquipRod() {
		HasTappedEquipRod		= true;
	}

};
