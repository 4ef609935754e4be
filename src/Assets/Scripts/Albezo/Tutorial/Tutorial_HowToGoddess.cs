/*
 * Once the broken staircase has been opened, shows speech and a how-to dialog. It then points the
 * camera, and after that a game arrow, at the GODDESSSTATUES object, and waits for
 * OnTapGoddessStatues to set the static tap flag.
 */
using UnityEngine;

public class Tutorial_HowToGoddess : TutorialBase2<Tutorial_HowToGoddess> {

	private enum StateList {
		WAIT_REPAIR_SLOPE,			// 坂が直るのを待つ
		MSG1,						// 女神像は３人いるらしいと言う
		HOW_TO_DIALOG,				// やってほしい項目ダイアログ
		MOVECAMERA,					// 女神像を映す
		ARROW						// 女神像の上にナビ矢印を表示
	};

	/// <summary>
	/// Never reset in this class, so a tap made before the ARROW step also counts.
	/// </summary>
	private static bool m_HasTappedGoddessStatues		= false;
	
	void WAIT_REPAIR_SLOPE() {
	}

	void MSG1() {
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 26, 0f, true);
	}

	void HOW_TO_DIALOG() {
		OpenDialog("STARDROPTUTORIALTITLE1",
				   "STARDROPTUTORIALCOMMENT1",
				   line.Controller.m_animeHowToGoddessPrefab,
				   "Tutorial_HowToGoddess",
				   true);
	}

	void MOVECAMERA() {


		Transform mObj		= GameObject.Find("Game").transform.Find("GODDESSSTATUES");
		// If the statue object is missing, the tutorial quits instead of moving the camera.
		if(mObj == null) {
			QuitTutorial();
		} else {
			// The camera aims 3.5 units above the statues, while the arrow in ARROW sits 6 units
			// up and 5 toward negative Z.
			MoveCamera(mObj.position + new Vector3(0.0f,3.5f,0.0f),8.0f);
			NextTutorial();
		}
	}

	void ARROW() {
		SaveProgress();

		Transform mGysoju			= GameObject.Find("Game").transform.Find("GODDESSSTATUES");
		if(mGysoju == null) {
			QuitTutorial();
		} else {
			ActiveGameArrow(mGysoju.position + new Vector3(0.0f,6.0f,-5.0f));
		}
	}

	private void Update() {
		base.Update();
		switch(Progress) {
		case (int)StateList.WAIT_REPAIR_SLOPE :
			if(MapController.sInstance.m_BrokenStaircase.HasOpenedStaircase()) NextTutorial();
			break;
		case (int)StateList.ARROW :
			if(m_HasTappedGoddessStatues) NextTutorial();
			break;
		}
	}

	public static void OnTapGoddessStatues() {
		m_HasTappedGoddessStatues	= true;
	}
}
