/*
 * Brings a rose-order customer to the shop. Update waits for the player to hold a red rose, then
 * for room in the visitor line, and then spawns the customer with ORDER_ID. After the cat's
 * speech, the camera follows the customer until it reaches a waiting, clear or goodbye state.
 */
using UnityEngine;

public class Tutorial_FlowerOrder : TutorialBase2<Tutorial_FlowerOrder> {

	public enum StateList {
		WAIT_GET_RED_ROSE,				//赤い薔薇を入手を待つ
		WAIT_VISITOR_SPACE,				//来客スペースが空くのを待つ
		SPEECH28,						//「ねこ」が「答えるまで待つ」
		START_TRACKING,					//追跡モードの開始
		STOP_TRACKING,					//追跡モードの終了
	};

	private int ORDER_ID					= 6004;		// バラの注文ＩＤ
	private OrderShopCharaManager m_Cat		= null;		// 猫

	void WAIT_GET_RED_ROSE() { }

	void WAIT_VISITOR_SPACE(){ SaveProgress();}

	void SPEECH28() {
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 28, 0f, true);
	}

	void START_TRACKING() {

		SaveProgress();

		if(m_Cat != null) {
			GameCamera.StartTrackingToDefaultSizeHighSpeed(m_Cat.transform, Vector2.zero);
		}

		// START_TRACKING waits for nothing, so it advances right after starting the camera.
		NextTutorial();
	}

	void STOP_TRACKING() {
		// With no customer held there is nothing to follow, so the step advances at once.
		if(m_Cat == null) {
			NextTutorial();
			return;
		}
	}

	//========================================//
	//	アップデート部 Start
	//========================================//
	protected override void Update () {
		base.Update();

		if(Progress == (int)StateList.WAIT_GET_RED_ROSE) {
			if(0 < PlayerController.GetItemCount(ItemList.FLORISTROSERED)) NextTutorial();
		} else if(Progress == (int)StateList.WAIT_VISITOR_SPACE) {
			// Needs a free visitor slot and no customer already held; if SetVisitor returns null,
			// the step stays and tries again on the next frame.
			if(ShopLineManager.sInstance.m_VisitCats.Count < ShopLineManager.MaxVisitorCount() && m_Cat == null) {
				m_Cat		= ShopLineManager.sInstance.SetVisitor(ShopLineManager.sInstance.m_LineStartBox.localPosition, ORDER_ID);
				if(m_Cat != null) NextTutorial();
			}
		} else if(Progress == (int)StateList.STOP_TRACKING) {
			// Any of these three states ends the follow; in any other state the camera keeps
			// tracking.
			if(m_Cat.m_CharaState == OrderShopCharaManager.State.WAITSHOP ||
			   m_Cat.m_CharaState == OrderShopCharaManager.State.CLEARMOTION ||
			   m_Cat.m_CharaState == OrderShopCharaManager.State.BYEBYEMOTION
			   ) {
				GameCamera.StopTracking();
				NextTutorial();
			}
		}
	}
	//========================================//
	//	アップデート部 End
	//========================================//

}
