/*
 * Teaches how to repair a rod. After the introductory fishing tutorial ends, Update waits for the
 * broken-rod dialog to close and ends fishing. It then steps through speech and arrows on the rod
 * box, on the button of the rod in use and on the repair button. Each step is driven by a static
 * flag set through the public On... handlers. Each tap flag is cleared by the step method just
 * before the step that polls it.
 */
using UnityEngine;

public class Tutorial_FishingRepairRod : TutorialBase2<Tutorial_FishingRepairRod> {

	public enum StateList {
		WAIT_TUTORIAL_OF_LETS_FISHING,			//釣りの導入チュートリアルが終わるのを待つ
		WAIT_BROKEN_DIALOG,						//故障ダイアログを閉じるのを待つ
		SPEECH20,								//アキンドさんがロッドを修理する方法を教えてくがあなた
		WAIT_TAP_ROD_REPAIR_POINT,				//「ロッドを直す」ボタンを操作してもらうのを待つ
		WAIT_TAP_ROD,							//操作してるロッドボタンを操作するのを待つ
		WAIT_TAP_REPAIR_BUTTON,					//修理ボタンを操作するのを待つ
	};

	//========================================//
	//	処理部 Start
	//========================================//

	void WAIT_TUTORIAL_OF_LETS_FISHING() {}

	void WAIT_BROKEN_DIALOG() {}

	void SPEECH20() {
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 20, 0f, false);
		HasTappedRodRepairPoint		= false;
	}

	void WAIT_TAP_ROD_REPAIR_POINT() {
		SaveProgress();
		Transform	pTrans		= GameObject.Find("Game").transform.FindChild("FishingPointLocater/FishingPoint/RodBox");
		Vector3		mPosition	= new Vector3(0.0f,3.0f,-1.0f);
		line.ActiveGameArrow(mPosition,pTrans);
		HasTappedCurrentRod		= false;
	}

	void WAIT_TAP_ROD() {
		SaveProgress();
		// The arrow targets the button of the rod in use: with index 2, the path becomes
		// FishingRodPopUp/Menu/FrontPage/Button_2.
		int			index		= FishingController.GetUsingRodIndex();
		Transform	pTrans		= GameObject.Find("UI").transform.FindChild("FishingRodPopUp/Menu/FrontPage/Button_" + index);
		Vector3		mPosition	= new Vector3(0.0f,-100.0f,-1.0f);
		line.ActiveUIArrow(mPosition,Quaternion.Euler(new Vector3(0.0f,0.0f,180.0f)),pTrans);
		HasTappedRepairButton	= false;
	}

	void WAIT_TAP_REPAIR_BUTTON() {
		Transform	pTrans		= GameObject.Find("UI").transform.FindChild("FishingRodPopUp/Info/RepairButton");
		Vector3		mPosition	= new Vector3(0.0f,160.0f,-1.0f);
		// This call passes no rotation, unlike the earlier UI arrow calls.
		line.ActiveUIArrow(mPosition,pTrans);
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
			case (int)StateList.WAIT_BROKEN_DIALOG :
				if(HasClosedBrokenDialog) {
					// Fishing is ended when the dialog closes, before the speech step begins.
					FishingPoint.Quit();
					NextTutorial(1.0f);
				}
				break;
			case (int)StateList.WAIT_TAP_ROD_REPAIR_POINT :
				if(HasTappedRodRepairPoint) NextTutorial();
				break;
			case (int)StateList.WAIT_TAP_ROD :
				if(HasTappedCurrentRod) NextTutorial();
				break;
			case (int)StateList.WAIT_TAP_REPAIR_BUTTON :
				if(HasTappedRepairButton) NextTutorial();
				break;
		}
	}
	//========================================//
	//	アップデート部 End
	//========================================//

	private static bool HasClosedBrokenDialog		= false;
	private static bool HasTappedRodRepairPoint		= false;
	private static bool HasTappedCurrentRod			= false;
	private static bool HasTappedRepairButton		= false;

	/// <summary>
	/// Despite its name, this handler sets the broken-dialog flag of this class.
	/// </summary>
	public static void OnCloseCaution() {
		HasClosedBrokenDialog = true;
	}

	public static void OnTapRodRepairPoint() {
		HasTappedRodRepairPoint = true;
	}

	public static void OnTapRod(ItemList itemList) {
		// Only a tap on the rod currently in use counts; taps on other rods leave the flag false.
		if(itemList == FishingController.sInstance.m_UsingRod) HasTappedCurrentRod = true;
	}

	public static void OnTapRepairButton() {
		HasTappedRepairButton = true;
	}

};
