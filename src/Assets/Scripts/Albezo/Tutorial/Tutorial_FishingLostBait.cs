/*
 * Guides the player from running out of bait to making more at the bait factory. Update waits for
 * the introductory fishing tutorial and then for the caution dialog to close. SPEECH19 ends
 * fishing and plays speech after a delay, and MOVE_CAMERA pans to the factory and advances at
 * once. The later steps point arrows at the factory, a popup button and the cook button. The
 * factory and caution events arrive through the static On... handlers.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_FishingLostBait : TutorialBase2<Tutorial_FishingLostBait> {

	public enum StateList {
		WAIT_TUTORIAL_OF_LETS_FISHING,		//釣りの導入チュートリアルが終わるのを待つ
		WAIT_CLOSE_CAUTION,					//注意ダイアログを閉じるのを待つ
		SPEECH19,							//アキンドさんが餌が無くなってしまったと言う
		MOVE_CAMERA,						//カメラ移動
		WAIT_TAP_BAIT_FACTORY,				//エサ工房ボタンを押すのを待つ
		WAIT_TAP_BUTTON_0,					//ボタン０を押してもらう
		WAIT_TAP_CREATE_BUTTON,				//作成ボタンを押すのを待つ
	};

	//========================================//
	//	処理部 Start
	//========================================//

	void WAIT_TUTORIAL_OF_LETS_FISHING() {	}

	void WAIT_CLOSE_CAUTION() {}

	void SPEECH19() {
		SaveProgress();

		// The speech runs from a coroutine, so it starts 0.8 seconds later, after
		// FishingPoint.Quit below has already run this frame.
		StartCoroutine(DelayStart(0.8f));
		FishingPoint.Quit();
		// Cleared before WAIT_TAP_BAIT_FACTORY, so only a factory tap made after this point
		// counts.
		HasTappedBaitFactory	= false;
	}

	IEnumerator DelayStart(float Delay){
		yield return new WaitForSeconds(Delay);
		Speech(Tutorial.SpeechCatType.AKINDO, 19, 0f, false);
	}

	void MOVE_CAMERA() {
		Transform pTrans		= FishingController.GetBaitFactory();
		Vector3 mTarget			= pTrans.position + new Vector3(0.0f,2.0f,0.0f);
		GameCamera.Move(mTarget, -1);

		// This step waits for nothing, so it advances straight after starting the camera move.
		NextTutorial();
	}

	void WAIT_TAP_BAIT_FACTORY() {
		SaveProgress();
		Transform	pTrans		= FishingController.GetBaitFactory();
		Vector3		mPosition	= new Vector3(0.5f, 6.0f, -1.0f);
		line.ActiveGameArrow(mPosition, pTrans);
	}

	void WAIT_TAP_BUTTON_0() {
		// This step and the next have no case in Update below.
		ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.FACILITY,"Button_0");
	}

	void WAIT_TAP_CREATE_BUTTON() {
		ActiveArrowAndWaitTapButton(Tutorial.ButtonType.FACILITY_COOK);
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
			case (int)StateList.WAIT_CLOSE_CAUTION :
				if(HasClosedCaution) NextTutorial();
				break;
			case (int)StateList.WAIT_TAP_BAIT_FACTORY :
				// Unlike HasClosedCaution, this flag is cleared when it is consumed.
				if(HasTappedBaitFactory) {	
					HasTappedBaitFactory = false;			
					NextTutorial();
				}
				break;
		}
	}
	//========================================//
	//	アップデート部 End
	//========================================//

	private static bool HasClosedCaution		= false;
	private static bool HasTappedBaitFactory	= false;

	public static void OnTapBaitFactory() {
		HasTappedBaitFactory = true;
	}

	public static void OnCloseCaution() {
		// HasClosedCaution is never reset in this class, so a caution closed earlier still lets
		// WAIT_CLOSE_CAUTION pass.
		HasClosedCaution = true;
	}

	//========================================//
	//  ポップアップが閉じたのを検知する
	//========================================//
	public override void OnPopUpClose(Tutorial.PopupType type) {
		base.OnPopUpClose(type);
	}

};
