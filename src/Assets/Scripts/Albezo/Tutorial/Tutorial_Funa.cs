/*
 * Shows three speeches, each after Update sees EventController.IsFunassyiOrderEventEnable return
 * true in the matching wait step. On the first pass it also overwrites the first entry of the
 * shop's Funa wait-time list with the pair (3, 3).
 */
using UnityEngine;

public class Tutorial_Funa : TutorialBase2<Tutorial_Funa> {

	public enum StateList {
		WAIT_ENABLE_EVENT1,				//フナッシーのオーダーのイベントが有効になるのを待つ（1回目）
		FUNASSYISPEECH1,				//フナッシーが「わたすは大きいのでたくさん食べるです。」と言う
		WAIT_ENABLE_EVENT2,				//フナッシーのオーダーのイベントが有効になるのを待つ（2回目）
		SPEECH37,						//「あなた」はフナッシー専用のお客スペースで対応することを頼まれたと言う
		WAIT_ENABLE_EVENT3,				//フナッシーのオーダーのイベントが有効になるのを待つ（3回目）
		FUNASSYISPEECH2,				//フナッシーが「普通のオーダーは無理です。」と言う
	};

	void WAIT_ENABLE_EVENT1() { SaveProgress(); }

	void FUNASSYISPEECH1() {
		Speech(Tutorial.SpeechCatType.FUNASSYI, 1, 0f, true);
	}

	void WAIT_ENABLE_EVENT2() { SaveProgress(); }

	void SPEECH37() {
		Speech(Tutorial.SpeechCatType.CAT, 37, 0f, true);
	}

	void WAIT_ENABLE_EVENT3() {
		SaveProgress();
	}

	void FUNASSYISPEECH2() {
		Speech(Tutorial.SpeechCatType.FUNASSYI, 2, 0f, true);
	}

	//========================================//
	//	アップデート部 Start
	//========================================//
	protected override void Update () {
		base.Update();
		if(Progress == (int)StateList.WAIT_ENABLE_EVENT1) {
			if(EventController.IsFunassyiOrderEventEnable()) {
				
				if(0 < ShopLineManager.sInstance.m_FunaWaitTimeList.Count)
				{
					// Only the first entry is changed, and only when the list is not empty.
					ShopLineManager.sInstance.m_FunaWaitTimeList[0] = new Pair<long,long>(3L,3L);
				}
				
				NextTutorial();
			}
		} else if(Progress == (int)StateList.WAIT_ENABLE_EVENT2) {
			// The same check as the first wait, with no change to the list.
			if(EventController.IsFunassyiOrderEventEnable()) NextTutorial();
		} else if(Progress == (int)StateList.WAIT_ENABLE_EVENT3) {
			if(EventController.IsFunassyiOrderEventEnable()) NextTutorial();
		} 
	}
	//========================================//
	//	アップデート部 End
	//========================================//

}
