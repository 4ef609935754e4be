/*
 * Waits until the trampoline has been used, then calls MoveTutorial with 2 to reach GO_TO_REVIEW,
 * which calls Native.goReview and quits.
 */
using UnityEngine;

public class Tutorial_GoToReview : TutorialBase2<Tutorial_GoToReview> {

	private enum StateList{
		WAIT,
		GO_TO_REVIEW
	}
	
	void WAIT() {
	}
	
	void GO_TO_REVIEW() {
		Debug.Log("!!! Review !!!");
		Native.goReview();
		QuitTutorial();
	}
	
	protected override void Update () {

		base.Update();

		if(CharacterState_Decoparts_Trampoline.Used && Progress == (int)StateList.WAIT) {
			MoveTutorial((int)StateList.GO_TO_REVIEW, 2F);
		}
	}	
}
