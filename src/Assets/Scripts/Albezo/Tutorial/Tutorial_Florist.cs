/*
 * Shows a speech, waits until HasOpenFloristMenu is set from outside, then shows a second speech.
 * Only the waiting step has a case in Update.
 */
using UnityEngine;

public class Tutorial_Florist : TutorialBase2<Tutorial_Florist> {

	/// <summary>
	/// A public static property set outside this class; Update advances from WAIT_OPEN_FLORST_MENU
	/// as soon as it is true.
	/// </summary>
	public static bool HasOpenFloristMenu {get;set;}

	public enum StateList {
		NYASPEECH33,				//「ねこ」はスキル人間に高額で花束を売りつけられてしまったと言う。
		WAIT_OPEN_FLORST_MENU,		//花屋を開くまで待つ
		SPEECH29,					//「あなた」は花を売らないと叱られると言う
	};

	void NYASPEECH33() {
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 33, 0f, true);
	}

	void WAIT_OPEN_FLORST_MENU() {
		SaveProgress();
	}

	void SPEECH29() {
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 29, 0f, false);
	}

	//========================================//
	//	アップデート部 Start
	//========================================//
	protected override void Update () {
		base.Update();
		switch(Progress) {
			case (int)StateList.WAIT_OPEN_FLORST_MENU :
			if(HasOpenFloristMenu) NextTutorial();
			break;
		}
	}
	//========================================//
	//	アップデート部 End
	//========================================//
}
