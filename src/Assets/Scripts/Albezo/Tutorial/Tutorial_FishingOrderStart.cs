/*
 * Brings the first fishing-order customer to the shop. The public static UpdateGetFishes records
 * which fish species the player has held as bits in m_GetFishes and picks an order whose required
 * fish are all present. Update waits for the introductory fishing tutorial, then for a nonzero
 * m_OrderId, and then ends fishing. After the cat speaks, SUMMON_CAT spawns a customer carrying
 * that order, disables touch and makes the camera follow it. When the customer reaches the shop,
 * Update re-enables touch, and OPEN_SHOP_DIALOG opens the order dialog and quits.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial_FishingOrderStart : TutorialBase2<Tutorial_FishingOrderStart> {

	public enum StateList {
		WAIT_TUTORIAL_OF_LETS_FISHING,		//釣りの導入チュートリアルが終わるのを待つ
		WAIT_AVAILABLE_RESPOND,				//対応可能なオーダーができるのを待つ
		SPEECH25,							//お客が来ることを告げる
		SUMMON_CAT,							//猫を召喚
		RESUME_ESCAPER,						//逃走猫を再起動
		OPEN_SHOP_DIALOG,					//交渉ダイアログオープン
	};

	//========================================//
	//	処理部 Start
	//========================================//

	void WAIT_TUTORIAL_OF_LETS_FISHING() {	}

	void WAIT_AVAILABLE_RESPOND() {	}

	void SPEECH25() {
		//お客がやって来る
		Speech(Tutorial.SpeechCatType.CAT, 25, 0f, true);
	}

	void SUMMON_CAT() {
		// Touch stays disabled until Update sees the customer arrive in the RESUME_ESCAPER case.
		TouchController.m_TouchableFlag = false;

		// Spawns the customer at the start of the shop line with the chosen order; a null result
		// means no customer was placed, and the tutorial quits.
		m_VisitorCatManager		= ShopLineManager.sInstance.SetVisitor(ShopLineManager.sInstance.m_LineStartBox.localPosition, m_OrderId);
		if (m_VisitorCatManager == null ){
			QuitTutorial();
			return;
		}

		// The camera follows the customer with no offset until Update calls StopTracking.
		GameCamera.StartTrackingToDefaultSizeHighSpeed(m_VisitorCatManager.transform, Vector2.zero);
		NextTutorial();
	}

	void RESUME_ESCAPER() {
		SaveProgress();
	}

	void OPEN_SHOP_DIALOG() {
		// With no manager held the dialog is skipped, but the tutorial quits either way.
		if (m_VisitorCatManager != null) {
			UIController.OpenShopOrderDialog(m_VisitorCatManager);
		}

		QuitTutorial();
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
			case (int)StateList.WAIT_AVAILABLE_RESPOND :
				// m_OrderId stays 0 until UpdateGetFishes finds an order the recorded fish can
				// fill.
				if(0 != m_OrderId) {
					
					FishingPoint.Quit();
					NextTutorial(1.0f);
				}
				break;
			case (int)StateList.RESUME_ESCAPER :
				// Quits if the customer manager is gone; otherwise it waits until
				// TutorialUtility.IsAdjustShop returns true for the customer's transform, then
				// releases the camera and touch.
				if (m_VisitorCatManager == null) {
					QuitTutorial();
				}
				else if(TutorialUtility.IsAdjustShop(m_VisitorCatManager.transform)) {
					
					GameCamera.StopTracking();
					TouchController.m_TouchableFlag = true;
					NextTutorial();
				}
				break;
		}
	}
	//========================================//
	//	アップデート部 End
	//========================================//

	public static void UpdateGetFishes() {
		// Each check sets a species bit once the player holds at least one of that item. Bits are
		// only ever added with |=, so a fish that later leaves the inventory still counts.
		if (0 < PlayerController.GetItemCount(ItemList.FISHFISHHAKOFUGU) && (m_GetFishes & FISHFISHHAKOFUGU) == 0) {
			m_GetFishes |= FISHFISHHAKOFUGU;
		}
		if (0 < PlayerController.GetItemCount(ItemList.FISHFISHSABA) && (m_GetFishes & FISHFISHSABA) == 0) {
			m_GetFishes |= FISHFISHSABA;
		}
		if (0 < PlayerController.GetItemCount(ItemList.FISHFISHKATAKUCHIIWASHI) && (m_GetFishes & FISHFISHKATAKUCHIIWASHI) == 0) {
			m_GetFishes |= FISHFISHKATAKUCHIIWASHI;
		}
		if (0 < PlayerController.GetItemCount(ItemList.FISHFISHIIDAKO) && (m_GetFishes & FISHFISHIIDAKO) == 0) {
			m_GetFishes |= FISHFISHIIDAKO;
		}
		if (0 < PlayerController.GetItemCount(ItemList.FISHFISHYARIIKA) && (m_GetFishes & FISHFISHYARIIKA) == 0) {
			m_GetFishes |= FISHFISHYARIIKA;
		}
		if (0 < PlayerController.GetItemCount(ItemList.FISHFISHSURUMEIKA) && (m_GetFishes & FISHFISHSURUMEIKA) == 0) {
			m_GetFishes |= FISHFISHSURUMEIKA;
		}
		if (0 < PlayerController.GetItemCount(ItemList.FISHFISHSANMA) && (m_GetFishes & FISHFISHSANMA) == 0) {
			m_GetFishes |= FISHFISHSANMA;
		}
		if (0 < PlayerController.GetItemCount(ItemList.FISHFISHMAIWASHI) && (m_GetFishes & FISHFISHMAIWASHI) == 0) {
			m_GetFishes |= FISHFISHMAIWASHI;
		}
		if (0 < PlayerController.GetItemCount(ItemList.FISHFISHSHISHAMO) && (m_GetFishes & FISHFISHSHISHAMO) == 0) {
			m_GetFishes |= FISHFISHSHISHAMO;
		}

		// The first fully covered order in dictionary enumeration order wins. Example: holding
		// HAKOFUGU, SABA and KATAKUCHIIWASHI gives m_GetFishes 1|2|4 = 7, and order 3750's mask is
		// 7, so (7 & 7) == 7 selects it.
		foreach (int orderId in m_AvailableFishingOrder.Keys) {
			int bitMask = m_AvailableFishingOrder[orderId];
			if ((m_GetFishes & bitMask) == bitMask) {
				m_OrderId = orderId;
				break;
			}
		}

		// Only when no full three-fish order matched, and only once both the fishing level and the
		// experience reach OrderLimitLevel and OrderLimitExp, is one fish enough. Example: holding
		// only SHISHAMO (bit 8, value 256) matches order 3751's fallback mask of 256.
		if (m_OrderId == 0){
			if (FishingController.sInstance.m_TutorialParam.OrderLimitLevel <= FishingController.sInstance.m_FishingLevel &&
				FishingController.sInstance.m_TutorialParam.OrderLimitExp <= FishingController.sInstance.m_FishingExp) {

				foreach (int orderId in m_AvailableFishingOrderAttend.Keys) {
					int bitMask = m_AvailableFishingOrderAttend[orderId];
					if ((m_GetFishes & bitMask) == bitMask) {
						m_OrderId = orderId;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// One bit per species, bits 0 to 8, so all nine fit in an int and any set of fish is the OR of
	/// its bits.
	/// </summary>
	private static	int FISHFISHHAKOFUGU		= 1 << 0;	
	private static	int FISHFISHSABA			= 1 << 1;
	private static	int FISHFISHKATAKUCHIIWASHI	= 1 << 2;
	private static	int FISHFISHIIDAKO			= 1 << 3;
	private static	int FISHFISHYARIIKA			= 1 << 4;
	private static	int FISHFISHSURUMEIKA		= 1 << 5;
	private static	int FISHFISHSANMA			= 1 << 6;
	private static	int FISHFISHMAIWASHI		= 1 << 7;
	private static	int FISHFISHSHISHAMO		= 1 << 8;

	/// <summary>
	/// Maps each order ID to the mask of the three species that order requires.
	/// </summary>
	private static Dictionary<int,int> m_AvailableFishingOrder = new Dictionary<int, int>() {
		{ 3750, FISHFISHHAKOFUGU | FISHFISHSABA | FISHFISHKATAKUCHIIWASHI },
		{ 3751, FISHFISHHAKOFUGU | FISHFISHIIDAKO | FISHFISHSHISHAMO },
		{ 3752, FISHFISHHAKOFUGU | FISHFISHYARIIKA | FISHFISHSURUMEIKA },
		{ 3753, FISHFISHHAKOFUGU | FISHFISHMAIWASHI | FISHFISHSANMA },
		{ 3754, FISHFISHSABA | FISHFISHIIDAKO | FISHFISHKATAKUCHIIWASHI },
		{ 3755, FISHFISHSABA | FISHFISHYARIIKA | FISHFISHSHISHAMO },
		{ 3756, FISHFISHSABA | FISHFISHMAIWASHI | FISHFISHSURUMEIKA },
		{ 3757, FISHFISHIIDAKO | FISHFISHYARIIKA | FISHFISHSANMA },
		{ 3758, FISHFISHIIDAKO | FISHFISHMAIWASHI | FISHFISHKATAKUCHIIWASHI },
		{ 3759, FISHFISHYARIIKA | FISHFISHMAIWASHI | FISHFISHSHISHAMO }
	};
	/// <summary>
	/// Fallback masks for orders 3750 to 3753; each needs just one of the species that the same
	/// order lists in m_AvailableFishingOrder.
	/// </summary>
	private static Dictionary<int,int> m_AvailableFishingOrderAttend = new Dictionary<int, int>() {
		{ 3750, FISHFISHKATAKUCHIIWASHI },
		{ 3751, FISHFISHSHISHAMO },
		{ 3752, FISHFISHSURUMEIKA },
		{ 3753, FISHFISHSANMA }
	};


	/// <summary>
	/// Accumulated species bits; static and never cleared in this class.
	/// </summary>
	private static int m_GetFishes	= 0;
	/// <summary>
	/// 0 means no order has been chosen; every ID in the tables is 3750 or above, so a chosen ID is
	/// never 0.
	/// </summary>
	private static int m_OrderId	= 0;

	/// <summary>
	/// Set by SUMMON_CAT, then read by the RESUME_ESCAPER case of Update and by OPEN_SHOP_DIALOG.
	/// </summary>
	private OrderShopCharaManager m_VisitorCatManager;		// お客猫マネージャ		
	
	// レベル４になったら中止
	public override bool IsAbort(){
		// The same cutoff as Tutorial_FishingOrderComplete: a fishing level of 4 or more aborts.
		return (FishingController.GetLevel() >= 4);
	}
};
