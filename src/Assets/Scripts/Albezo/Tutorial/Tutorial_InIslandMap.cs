/*
 * Guides the first visit to the island map. Update waits until the friend-island move dialog is
 * frontmost, has finished opening and reports a successful request. It then shows speech and two
 * UI arrows, one on the recommend button and one on the connect button. A tap on either, reported
 * through the static handlers, advances to DESTORY_OBJECT, which destroys both arrows and quits.
 */
using UnityEngine;

public class Tutorial_InIslandMap : TutorialBase2<Tutorial_InIslandMap> {

	public enum StateList {
		WAIT_SHOW_DIALOG,			//島移動ダイアログが表示されるのを待つ
		SPEECH3,					//助手ダイアログを表示
		WAIT_TAP_RECOMMEND,			//オススメボタンを押してもらう
		DESTORY_OBJECT,				//チュートリアル終了処理
	};

	/// <summary>
	/// Created in WAIT_TAP_RECOMMEND and read in DESTORY_OBJECT, which destroys only their arrow
	/// objects.
	/// </summary>
	private static TutorialArrow RecommendArrow;// おすすめボタン押してくださいの矢印
	private static TutorialArrow ConnectArrow;// ともだち申請ボタン押してくださいの矢印


	void WAIT_SHOW_DIALOG() {
	}

	void SPEECH3() { 
		SaveProgress();
		Speech(Tutorial.SpeechCatType.SAILOR_CAT_NO_IMG, 3, 2, false);
	}

	void WAIT_TAP_RECOMMEND() {
		
		SaveProgress();
		
		GameObject recommendButton = line.Controller.GetRecommendButton();
		RecommendArrow = line.InstantiateUIArrow(recommendButton.transform);
		// Placed 130 below the recommend button and turned 180 degrees, while the connect arrow
		// sits 130 above its own button without rotation.
		RecommendArrow.Active(new Vector3(0.0f,-130.0f,-5.0f),Quaternion.Euler(0.0f,0.0f,180.0f), recommendButton.transform);

		GameObject connectButton = line.Controller.GetConnectButton();
		ConnectArrow = line.InstantiateUIArrow(connectButton.transform);
		ConnectArrow.Active(new Vector3(0.0f,130.0f,-5.0f),Quaternion.Euler(0.0f,0.0f,0.0f), connectButton.transform);
		
	}

	void DESTORY_OBJECT() {
		// The null checks let DESTORY_OBJECT run even if WAIT_TAP_RECOMMEND never created the
		// arrows.
		if (RecommendArrow != null) {
			Destroy(RecommendArrow.arrow);
		}
		if (ConnectArrow != null) {
			Destroy(ConnectArrow.arrow);
		}
		
		QuitTutorial();
	}
	//========================================//
	//	アップデート部 Start
	//========================================//
	protected override void Update () {
		base.Update();

		if(Progress == (int)StateList.WAIT_SHOW_DIALOG) {
			if(IsShowingMMoveFriendIslandDialog() && !MoveFriendIslandDialog.IsOpeningDialog && MoveFriendIslandDialog.IsRequestSuccessed()) NextTutorial();
		}

		if(Progress == (int)StateList.WAIT_TAP_RECOMMEND && HasTappedArrow) {
			NextTutorial();
		}
	}
	//========================================//
	//	アップデート部 End
	//========================================//

	/// <summary>
	/// MoveFriendIslandDialogObjectが表示中かどうかを返す
	/// </summary>
	private bool IsShowingMMoveFriendIslandDialog() {
		// The null check comes first, so the panel name is read only when a panel is in front.
		return Singleton<DialogManager>.I.ForefrontPanel != null && Singleton<DialogManager>.I.ForefrontPanel.name == "DialogMoveFriendIsland";
	}

	private static bool HasTappedArrow		= false;

	/// <summary>
	/// Both handlers set the same flag, so a tap on either button advances the tutorial.
	/// </summary>
	public static void OnTapConnectFriend() {
		HasTappedArrow = true;
	}

	public static void OnTapRecommend() {
		HasTappedArrow = true;
	}

};
