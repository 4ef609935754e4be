/*
 * Waits for a fishing order to finish, which OnFinishFishingOrder reports by setting a static flag
 * that Update checks. It aborts once FishingController.GetLevel returns 4 or more.
 */
using UnityEngine;

public class Tutorial_FishingOrderComplete : TutorialBase2<Tutorial_FishingOrderComplete> {

	public enum StateList {
		WAIT_FINISH_FISHING_ORDER,		//釣りのオーダーが完了するのを待つ
	};

	void WAIT_FINISH_FISHING_ORDER() {}

	//========================================//
	//	アップデート部 Start
	//========================================//
	protected override void Update () {
		base.Update();

		switch(Progress) {
			case (int)StateList.WAIT_FINISH_FISHING_ORDER :
				if(HasOrderFinish) NextTutorial();
				break;
		}
	}
	//========================================//
	//	アップデート部 End
	//========================================//

	private static bool HasOrderFinish		= false;

	public static void OnFinishFishingOrder() {
		HasOrderFinish = true;
	}

	// レベル４になったら中止
	public override bool IsAbort(){
		// Level 3 keeps the tutorial running; level 4 or higher aborts it.
		return (FishingController.GetLevel() >= 4);
	}
};
