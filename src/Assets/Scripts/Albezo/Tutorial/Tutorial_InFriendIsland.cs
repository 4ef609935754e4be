/*
 * Runs when the player visits a friend's island. It waits for FriendIslandController.In, plays
 * three sailor-cat speeches and points an arrow at the ship. A ship tap, reported through
 * OnTapShip, quits the tutorial at any step while the state is RUNNING.
 */
using UnityEngine;

public class Tutorial_InFriendIsland : TutorialBase2<Tutorial_InFriendIsland> {

	public enum StateList {
		WAIT_VISIT_ISLAND,			//他人の島を訪れるのを待つ
		SPEECH4,					//助手猫が「ＴＵＴＯＲＩＡＬ　ＩＳ　人島」と言う
		SPEECH9,					//助手猫がアイテムを使ってお客さんを呼び寄せる方法を教えてくれるときは話しかけてと言う
		SPEECH10,					//アイテム配置を通常に戻したり、離れてたお客さんを帰ってくるのはアサトウさんのところ行って話しかけてと言う
		WAIT_TAP_SHIP,				//船を押すのを待つ
	};

	void WAIT_VISIT_ISLAND() {
		SaveProgress();
	}

	void SPEECH4() {
		Speech(Tutorial.SpeechCatType.SAILOR_CAT, 4, 0f, false);
	}

	void SPEECH9() {
		Speech(Tutorial.SpeechCatType.SAILOR_CAT, 9, 0f, false);
	}

	void SPEECH10() {
		Speech(Tutorial.SpeechCatType.SAILOR_CAT, 10, 0f, false);
	}

	void WAIT_TAP_SHIP() {
		// The arrow is placed 5 units along X from the ship and turned 270 degrees about Z.
		line.ActiveGameArrow(new Vector3(5.0f,0.0f,-2.0f),Quaternion.Euler(0.0f,0.0f,270.0f),Singleton<ShipController>.I.transform);
	}

	//========================================//
	//	アップデート部 Start
	//========================================//
	protected override void Update () {
		base.Update();

		// Checked before the step switch, so a ship tap ends the tutorial even before
		// WAIT_TAP_SHIP is reached; HasTappedShip is not reset in this class.
		if(HasTappedShip && CurrentState == TutorialBase.State.RUNNING) {
			QuitTutorial();
		} else {
			switch(Progress) {
				case (int)StateList.WAIT_VISIT_ISLAND :
					if(FriendIslandController.In()) NextTutorial();
					break;
				case (int)StateList.WAIT_TAP_SHIP :
					if(HasTappedShip) QuitTutorial();
					break;
			}
		}
	}
	//========================================//
	//	アップデート部 End
	//========================================//

	private static bool HasTappedShip		= false;

	public static void OnTapShip() {
		HasTappedShip = true;
	}

};
