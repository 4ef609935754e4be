/*
 * Defines a set of step-driven tutorials, each a TutorialBase2 subclass whose StateList enum lists
 * its steps and whose public methods carry the same names as those members. Step methods call
 * NextTutorial (sometimes with a delay), MoveTutorial to jump to a given step, SaveProgress or
 * QuitTutorial. Waits that depend on game state are polled in Update by comparing Progress with
 * the enum's int values. The order tutorials spawn a visiting cat through ShopLineManager, follow
 * it with the camera while touch is off, and wait for an order to be cleared, while IsAbort and
 * the handler overrides let game events end or redirect a run. Because Progress is a plain int,
 * reordering enum members changes which step a value means.
 */
using UnityEngine;

/// <summary>
/// Runs the first order walkthrough: a visitor is spawned with order id 0 and tracked to the shop,
/// then the player is guided through the order shop, a message, a dialog, an item pick and clearing
/// the order. The visitor's transform is the state shared by the camera step, the arrival check in
/// Update and the quit guard.
/// </summary>
public class Tutorial_Order : TutorialBase2<Tutorial_Order>
{
	/// <summary>
	/// Set in WAIT0 or rebuilt in OnTutorialResume; while it is null, the camera and shop steps
	/// quit the tutorial through _IfQuitFromVisitorCat.
	/// </summary>
	private Transform visitorCatTransform;

	/// <summary>
	/// Values run from 0 to 11 (WAIT1 = 2, MOVECAMERA0 = 3, VISITOR0 = 4, CAT0 = 5, SHOP_OPEN_WAIT
	/// = 6, MSG1 = 7, WAIT_AND_QUIT = 11); Progress, OnTutorialResume and IsAbort compare against
	/// these numbers.
	/// </summary>
	public enum StateList
	{
		MSG0,
		WAIT0,
		WAIT1,
		MOVECAMERA0,
		VISITOR0,
		CAT0,
		SHOP_OPEN_WAIT,

		MSG1,
		DIALOG0,
		SHOP0,
		CLEAR_ORDER_WAIT,
		WAIT_AND_QUIT,
	};

	/// <summary>
	/// Only progress is passed in, so on a resume at WAIT1 (2) or later the transform is taken from
	/// the first cat in m_VisitCats. If that list is empty it stays null, and the next camera step
	/// quits. Before WAIT1 nothing is done, because WAIT0 spawns the cat again.
	/// </summary>
	public override void OnTutorialResume(int progress)
	{
		if(progress >= (int)StateList.WAIT1)
		{
			System.Collections.Generic.List<GameObject> list = ShopLineManager.sInstance.m_VisitCats;
			if(list.Count > 0)visitorCatTransform = list[0].transform;
		}
	}

	public void MSG0()
	{
		Speech(Tutorial.SpeechCatType.CAT,7,0.0f);
	}

	public void WAIT0()
	{
		// A null result ends the tutorial at once, since every later camera and shop step needs
		// this cat.
		OrderShopCharaManager cat = ShopLineManager.sInstance.SetVisitor(ShopLineManager.sInstance.m_LineStartBox.localPosition,0);
		if(cat == null){
			QuitTutorial();
			return;
		}
		visitorCatTransform = cat.transform;
		NextTutorial();
	}

	public void WAIT1()
	{
		SaveProgress();
		NextTutorial(1.0f);
	}

	public void MOVECAMERA0()
	{
		if(_IfQuitFromVisitorCat())return;

		// The camera follows the cat with a 1.5 vertical offset while touch is off. Touch comes
		// back in Update once the cat reaches the shop, or in IsAbort.
		StartCameraTracking(visitorCatTransform,new Vector2(0.0f,1.5f));
		TouchController.m_TouchableFlag	= false;
		NextTutorial(2.0f);
	}

	/// <summary>
	/// Does not advance by itself: Update moves on once IsAdjustShop reports the cat at the shop.
	/// </summary>
	public void VISITOR0()
	{
		if(_IfQuitFromVisitorCat())return;
		SaveProgress();
	}

	public void CAT0()
	{
		if(_IfQuitFromVisitorCat())return;
		SaveProgress();
		SetArrowOnShop();
	}

	public void SHOP_OPEN_WAIT()
	{
		WaitOrderShopOpened();
	}

	/// <summary>
	/// If the order shop finishes opening before SHOP_OPEN_WAIT (6), for example during CAT0 (5),
	/// the run jumps to MSG1 (7) after 0.5 seconds. At SHOP_OPEN_WAIT or later, no jump is made
	/// here.
	/// </summary>
	public override void OnOrderShopFinishOpen(OrderShopCharaManager cat)
	{
		base.OnOrderShopFinishOpen(cat);
		if(Progress < (int)StateList.SHOP_OPEN_WAIT){
			MoveTutorial((int)StateList.MSG1,0.5f);
		}
	}

	public void MSG1()
	{
		Speech(Tutorial.SpeechCatType.VISITOR_CAT,8,1.4f,false);
	}

	public void DIALOG0()
	{
		OpenDialog("ORDERTUTORIALTITLE1","ORDERTUTORIALCOMMENT1",line.Controller.m_animeOrderPrefab,"Tutorial_Order",false);
	}

	public void SHOP0()
	{
		// Subtracting each offset from its step's value gives CAT0 in both steps: SHOP0 is 9 and 9
		// − 4 = 5, and CLEAR_ORDER_WAIT is 10 and 10 − 5 = 5. Reordering the enum changes these
		// results.
		PrevTutorialOffset = 4;
		ActiveArrowOnPlayerShopItemAndWait("Item");
	}

	public void CLEAR_ORDER_WAIT()
	{
		PrevTutorialOffset = 5;
		WaitClearOrder();
	}

	/// <summary>
	/// The cleared check in IsAbort exempts this step, so after the order is cleared this
	/// three-second delay can still run out.
	/// </summary>
	public void WAIT_AND_QUIT()
	{
		SaveProgress();
		NextTutorial(3.0f);
	}

	/// <summary>
	/// Polls only during VISITOR0. When the cat is in place, it restores touch, stops camera
	/// tracking and advances, undoing what MOVECAMERA0 set up.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if(Progress == (int)StateList.VISITOR0)
		{
			if(visitorCatTransform != null && TutorialUtility.IsAdjustShop(visitorCatTransform)){
				TouchController.m_TouchableFlag	= true;
				StopCameraTracking();
				NextTutorial();
			}

		}
	}

	/// <summary>
	/// Guard for the steps that use the cat: it quits when the transform is null and tells the
	/// caller to return. A destroyed cat also compares equal to null through Unity's overloaded ==,
	/// so that case is caught as well.
	/// </summary>
	private bool _IfQuitFromVisitorCat()
	{
		if(visitorCatTransform == null){
			QuitTutorial();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checks run in order. Once the order is cleared, every step except WAIT_AND_QUIT aborts.
	/// Otherwise a dummy level under 5 keeps the run going, and at level 5 or more it aborts at any
	/// step. Example: at level 6 during VISITOR0 it aborts and first turns touch back on, because
	/// MOVECAMERA0 turned it off.
	/// </summary>
	public override bool IsAbort()
	{
		if(cleared == true && Progress != (int)StateList.WAIT_AND_QUIT)return true;
		if(PlayerController.GetDummyLevel() < 5)return false;

		if(Progress == (int)StateList.VISITOR0 || Progress == (int)StateList.MOVECAMERA0)
		{
			TouchController.m_TouchableFlag	= true;
		}
		return true;
	}

	/// <summary>
	/// Set only by OnClearOrder and never reset in this class; IsAbort reads it.
	/// </summary>
	bool cleared = false;

	public override void OnClearOrder(OrderShopCharaManager cat)
	{
		base.OnClearOrder(cat);
		cleared = true;
	}
}



/// <summary>
/// This and the next three classes differ only in the order id they hand to SetVisitor through
/// _GetOrderId.
/// </summary>
public class Tutorial_Order2 : Tutorial_OrderBase
{
	protected override int _GetOrderId()
	{
		return 1;
	}
}


public class Tutorial_Order3 : Tutorial_OrderBase
{
	protected override int _GetOrderId()
	{
		return 0;
	}
}


public class Tutorial_Order_ID0 : Tutorial_OrderBase
{
	protected override int _GetOrderId()
	{
		return 0;
	}
}

public class Tutorial_Order_ID1 : Tutorial_OrderBase
{
	protected override int _GetOrderId()
{
		return 5;
	}
}

/// <summary>
/// Shorter order walkthrough with no shop-open, message or dialog steps. It spawns a visitor with
/// the id from _GetOrderId, tracks it to the shop, points at the shop and waits for the order to
/// clear. Closing the order dialog before clearing sends the run back to CAT0.
/// </summary>
public class Tutorial_OrderBase : TutorialBase2<Tutorial_OrderBase>
{
	private Transform visitorCatTransform;

	/// <summary>
	/// Subclasses override this to choose the order; if it is not overridden, -1 is passed to
	/// SetVisitor.
	/// </summary>
	protected virtual int _GetOrderId(){
		return -1;
	}

	/// <summary>
	/// Values run from 0 to 6 (WAIT1 = 1, MOVECAMERA0 = 2, VISITOR0 = 3, CAT0 = 4, WAIT_AND_QUIT =
	/// 6); these differ from Tutorial_Order's numbers for the same names.
	/// </summary>
	private enum StateList
	{
		WAIT0,
		WAIT1,
		MOVECAMERA0,
		VISITOR0,
		CAT0,
		CLEAR_ORDER_WAIT,
		WAIT_AND_QUIT
	};

	/// <summary>
	/// Rebuilds the visitor transform on a resume at WAIT1 (1) or later, as Tutorial_Order does.
	/// The threshold is 1 here because this enum has no leading message step.
	/// </summary>
	public override void OnTutorialResume(int progress)
	{
		if(progress >= (int)StateList.WAIT1)
		{
			System.Collections.Generic.List<GameObject> list = ShopLineManager.sInstance.m_VisitCats;
			if(list.Count > 0)visitorCatTransform = list[0].transform;
		}
	}

	public void WAIT0()
	{
		ShopLineManager lineManager = ShopLineManager.sInstance;
		OrderShopCharaManager cat  = lineManager.SetVisitor(lineManager.m_LineStartBox.localPosition,_GetOrderId());
		if(cat == null){
			QuitTutorial();
			return;
		}
		visitorCatTransform = cat.transform;
		NextTutorial();
	}

	public void WAIT1()
	{
		SaveProgress();
		// Waits 0.1 seconds before the camera step, where Tutorial_Order waits 1.0.
		NextTutorial(0.1f);
	}

	public void MOVECAMERA0()
	{
		if(_IfQuitFromVisitorCat())return;
		StartCameraTracking(visitorCatTransform,new Vector2(0.0f,1.5f));
		TouchController.m_TouchableFlag	= false;
		NextTutorial(2.0f);
	}

	public void VISITOR0()
	{
		if(_IfQuitFromVisitorCat())return;
		SaveProgress();
	}

	public void CAT0()
	{
		if(_IfQuitFromVisitorCat())return;
		SaveProgress();
		SetArrowOnShop();
	}

	public void CLEAR_ORDER_WAIT()
	{
		WaitClearOrder();
	}

	public void WAIT_AND_QUIT()
	{
		SaveProgress();
		NextTutorial(3.0f);
	}

	/// <summary>
	/// Marks the order cleared, so OnCloseShopOrderDialog stops sending the run back and IsAbort
	/// ends any step other than WAIT_AND_QUIT.
	/// </summary>
	public override void OnClearOrder(OrderShopCharaManager cat)
	{
		base.OnClearOrder(null);
		cleared = true;
	}

	/// <summary>
	/// Closing the order dialog before the order is cleared returns to CAT0 (4) with no delay,
	/// which saves progress and points the arrow at the shop again. After clearing, the close
	/// changes nothing here.
	/// </summary>
	public override void OnCloseShopOrderDialog()
	{
		base.OnCloseShopOrderDialog();
		if(cleared == false)
		{
			MoveTutorial((int)StateList.CAT0,0.0f);
		}
	}

	/// <summary>
	/// Uses the same arrival check as Tutorial_Order; here camera tracking stops before touch is
	/// restored, and both happen before NextTutorial.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if(Progress == (int)StateList.VISITOR0)
		{
			if(visitorCatTransform != null && TutorialUtility.IsAdjustShop(visitorCatTransform)){
				StopCameraTracking();
				TouchController.m_TouchableFlag	= true;
				NextTutorial();
			}
		}
	}

	private bool _IfQuitFromVisitorCat()
	{
		if(visitorCatTransform == null){
			QuitTutorial();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Uses the same three rules as Tutorial_Order.IsAbort, read against this class's values:
	/// WAIT_AND_QUIT = 6, MOVECAMERA0 = 2 and VISITOR0 = 3.
	/// </summary>
	public override bool IsAbort()
	{
		if(cleared == true && Progress != (int)StateList.WAIT_AND_QUIT)return true;
		if(PlayerController.GetDummyLevel() < 5)return false;

		if(Progress == (int)StateList.VISITOR0 || Progress == (int)StateList.MOVECAMERA0)
		{
			TouchController.m_TouchableFlag	= true;
		}
		return true;
	}
	
	/// <summary>
	/// Set only by OnClearOrder; read by OnCloseShopOrderDialog and IsAbort.
	/// </summary>
	bool cleared = false;
}



/// <summary>
/// One-step tutorial: it saves, enables the order line button through TutorialController, and
/// quits.
/// </summary>
public class Tutorial_UnlockOrderFormButton : TutorialBase2<Tutorial_UnlockOrderFormButton>
{
	private enum StateList
	{
		UNLOCK,
	};

	public void UNLOCK()
	{
		SaveProgress();
		TutorialController.sInstance.ActiveOrderLineButton();
		QuitTutorial();
	}
}

/// <summary>
/// Waits for the shop to open and then adds two visitors with a two-second gap. Once a visitor
/// stands at the mat, it points at the order line button, shows two speech lines and a dialog, and
/// advances past WAIT_CLOSE_DIALOG when no dialog is showing.
/// </summary>
public class Tutorial_OrderForm : TutorialBase2<Tutorial_OrderForm>
{
	private enum StateList
	{
		WAIT_SHOPOPEN,
		ADDCAT0,
		WAIT0,
		ADDCAT1,
		WAIT1,
		MSG0,
		BUTTON,
		MSG1,
		DIALOG0,
		WAIT_CLOSE_DIALOG,
		
	};

	
	/// <summary>
	/// Empty step. Update advances it, and IsAbort ends the run here when GetCatByebye is true.
	/// </summary>
	public void WAIT_SHOPOPEN()
	{}
	
	public void ADDCAT0()
	{
		_AddCat();
	}
	
	public void WAIT0()
	{
		SaveProgress();
		NextTutorial(2.0f);
	}
	
	public void ADDCAT1()
	{
		_AddCat();
	}
	
	/// <summary>
	/// Only saves; Update advances once _IsAdjustedShop finds a visitor at the mat.
	/// </summary>
	public void WAIT1()
	{
		SaveProgress();
	}
	
	public void MSG0()
	{
		Speech(Tutorial.SpeechCatType.CAT,14,0.0f);
	}
	
	/// <summary>
	/// The UI arrow sits 100 units above the order line button, and the step waits for the
	/// DialogOrderLine dialog to finish opening.
	/// </summary>
	public void BUTTON()
	{
		Transform tf = line.Controller.m_OrderLineButton.transform;
		ActiveUIArrow(new Vector3(0.0f,100.0f,0.0f),tf);
		WaitFinishOpenDialog("DialogOrderLine");
	}
	
	public void MSG1()
	{
		Speech(Tutorial.SpeechCatType.CAT,15,0.1f,false);
	}
	
	public void DIALOG0()
	{
		OpenDialog("PARTINGTUTORIALTITLE1","PARTINGTUTORIALCOMMENT1",line.Controller.m_orderFormPrefab,string.Empty);
	}
	
	/// <summary>
	/// Empty step; Update advances it once DialogManager reports that no dialog is showing.
	/// </summary>
	public void WAIT_CLOSE_DIALOG()
	{}
	
	/// <summary>
	/// Shared by ADDCAT0 and ADDCAT1: it saves, adds a visitor through the parameterless SetVisitor
	/// and advances with no delay.
	/// </summary>
	private void _AddCat()
	{
		SaveProgress();
		ShopLineManager.sInstance.SetVisitor();
		NextTutorial();
	}

	/// <summary>
	/// Checks go from the highest state to the lowest. So even if NextTutorial changes Progress at
	/// once, one frame cannot pass two of these waits.
	/// </summary>
	protected override void Update()
	{
		base.Update();


		if(Progress == (int)StateList.WAIT_CLOSE_DIALOG)
		{
			if(Singleton<DialogManager>.I.IsShowingDialog() == false){
				NextTutorial();
			}
		}

		if(Progress == (int)StateList.WAIT1)
		{
			if(_IsAdjustedShop()){
				NextTutorial();
			}
		}

		if(Progress == (int)StateList.WAIT_SHOPOPEN)
		{
			// Advances two seconds after the shop opens. While GetCatByebye is true the step stays
			// here, and IsAbort ends the run instead.
			if(IsShopOpend() == true && TutorialSaveManager.GetCatByebye() == false)
			{
				NextTutorial(2.0f);
			}
		}

	}

	/// <summary>
	/// Compares visitor positions with the mat in 2D, dropping z; a squared distance under 1 means
	/// closer than one unit. Example: an offset of (0.6, 0.7) gives 0.36 + 0.49 = 0.85 and counts,
	/// while (0.8, 0.7) gives 1.13 and does not. An empty visitor list returns false.
	/// </summary>
	private bool _IsAdjustedShop()
	{
		Vector2 pos = ShopLineManager.sInstance.m_Mat.transform.position;
		foreach(var cat in ShopLineManager.sInstance.m_VisitCats){
			Vector2 d = (Vector2)cat.transform.position - pos;
			
			if(d.sqrMagnitude < 1.0f){
				return true;
			}
		}
		return false;
	}



	/// <summary>
	/// Aborts only in WAIT_SHOPOPEN with GetCatByebye set; after that wait has passed, nothing here
	/// ends the run.
	/// </summary>
	public override bool IsAbort()
	{
		if(Progress == (int)StateList.WAIT_SHOPOPEN && TutorialSaveManager.GetCatByebye())
			return true;

		return false;
	}
}



/// <summary>
/// Alternates 29 wait steps with 29 speech steps, each using a CAT or FUNASSYI line. Each wait step
/// saves progress and is advanced by Update once the event is enabled, and some waits also need a
/// minimum PEARFUNASSYITOTAL item count. Speech steps have no advance of their own in this class.
/// </summary>
public class Tutorial_PearFunassyi : TutorialBase2<Tutorial_PearFunassyi>
{
	/// <summary>
	/// WAIT_ENABLE_EVENTn has value 2 × (n − 1) and the speech after it has 2n − 1, so even
	/// Progress values are waits; for example, WAIT_ENABLE_EVENT4 = 6 and SPEECH53 = 57.
	/// </summary>
	public enum StateList
	{
		WAIT_ENABLE_EVENT1,
		SPEECH38,
		WAIT_ENABLE_EVENT2,
		FUNASSYISPEECH3,
		WAIT_ENABLE_EVENT3,
		SPEECH39,
		WAIT_ENABLE_EVENT4,
		FUNASSYISPEECH4,
		WAIT_ENABLE_EVENT5,
		SPEECH40,
		WAIT_ENABLE_EVENT6,
		FUNASSYISPEECH5,
		WAIT_ENABLE_EVENT7,
		SPEECH41,
		WAIT_ENABLE_EVENT8,
		FUNASSYISPEECH6,
		WAIT_ENABLE_EVENT9,
		SPEECH42,
		WAIT_ENABLE_EVENT10,
		FUNASSYISPEECH7,
		WAIT_ENABLE_EVENT11,
		SPEECH43,
		WAIT_ENABLE_EVENT12,
		SPEECH44,
		WAIT_ENABLE_EVENT13,
		FUNASSYISPEECH8,
		WAIT_ENABLE_EVENT14,
		SPEECH45,
		WAIT_ENABLE_EVENT15,
		SPEECH46,
		WAIT_ENABLE_EVENT16,
		FUNASSYISPEECH9,
		WAIT_ENABLE_EVENT17,
		SPEECH47,
		WAIT_ENABLE_EVENT18,
		SPEECH48,
		WAIT_ENABLE_EVENT19,
		FUNASSYISPEECH10,
		WAIT_ENABLE_EVENT20,
		SPEECH49,
		WAIT_ENABLE_EVENT21,
		FUNASSYISPEECH11,
		WAIT_ENABLE_EVENT22,
		FUNASSYISPEECH12,
		WAIT_ENABLE_EVENT23,
		SPEECH50,
		WAIT_ENABLE_EVENT24,
		FUNASSYISPEECH13,
		WAIT_ENABLE_EVENT25,
		SPEECH51,
		WAIT_ENABLE_EVENT26,
		FUNASSYISPEECH14,
		WAIT_ENABLE_EVENT27,
		SPEECH52,
		WAIT_ENABLE_EVENT28,
		FUNASSYISPEECH15,
		WAIT_ENABLE_EVENT29,
		SPEECH53,
	};

	/// <summary>
	/// Every wait step saves like this one; no speech step in this class saves.
	/// </summary>
	public void WAIT_ENABLE_EVENT1()
	{
		SaveProgress();
	}
	public void SPEECH38()
	{
		Speech(Tutorial.SpeechCatType.CAT,38,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT2()
	{
		SaveProgress();
	}
	public void FUNASSYISPEECH3()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI,3,0.0f);
	}

	public void WAIT_ENABLE_EVENT3()
	{
		SaveProgress();
	}
	public void SPEECH39()
	{
		Speech(Tutorial.SpeechCatType.CAT,39,0.0f);
	}

	public void WAIT_ENABLE_EVENT4()
	{
		SaveProgress();
	}
	public void FUNASSYISPEECH4()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI,4,0.0f);
	}

	public void WAIT_ENABLE_EVENT5()
	{
		SaveProgress();
	}
	public void SPEECH40()
	{
		Speech(Tutorial.SpeechCatType.CAT,40,0.0f);
	}

	public void WAIT_ENABLE_EVENT6()
	{
		SaveProgress();
	}
	public void FUNASSYISPEECH5()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI,5,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT7()
	{
		SaveProgress();
	}
	public void SPEECH41()
	{
		Speech(Tutorial.SpeechCatType.CAT,41,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT8()
	{
		SaveProgress();
	}
	public void FUNASSYISPEECH6()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI,6,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT9()
	{
		SaveProgress();
	}
	public void SPEECH42()
	{
		Speech(Tutorial.SpeechCatType.CAT,42,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT10()
	{
		SaveProgress();
	}
	public void FUNASSYISPEECH7()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI,7,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT11()
	{
		SaveProgress();
	}
	public void SPEECH43()
	{
		Speech(Tutorial.SpeechCatType.CAT,43,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT12()
	{
		SaveProgress();
	}
	public void SPEECH44()
	{
		Speech(Tutorial.SpeechCatType.CAT,44,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT13()
	{
		SaveProgress();
	}
	public void FUNASSYISPEECH8()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI,8,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT14()
	{
		SaveProgress();
	}
	public void SPEECH45()
	{
		Speech(Tutorial.SpeechCatType.CAT,45,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT15()
	{
		SaveProgress();
	}
	public void SPEECH46()
	{
		Speech(Tutorial.SpeechCatType.CAT,46,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT16()
	{
		SaveProgress();
	}
	public void FUNASSYISPEECH9()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI,9,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT17()
	{
		SaveProgress();
	}
	public void SPEECH47()
	{
		Speech(Tutorial.SpeechCatType.CAT,47,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT18()
	{
		SaveProgress();
	}
	public void SPEECH48()
	{
		Speech(Tutorial.SpeechCatType.CAT,48,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT19()
	{
		SaveProgress();
	}
	public void FUNASSYISPEECH10()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI,10,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT20()
	{
		SaveProgress();
	}
	public void SPEECH49()
	{
		Speech(Tutorial.SpeechCatType.CAT,49,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT21()
	{
		SaveProgress();
	}
	public void FUNASSYISPEECH11()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI,11,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT22()
	{
		SaveProgress();
	}
	public void FUNASSYISPEECH12()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI,12,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT23()
	{
		SaveProgress();
	}
	public void SPEECH50()
	{
		Speech(Tutorial.SpeechCatType.CAT,50,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT24()
	{
		SaveProgress();
	}
	public void FUNASSYISPEECH13()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI,13,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT25()
	{
		SaveProgress();
	}
	public void SPEECH51()
	{
		Speech(Tutorial.SpeechCatType.CAT,51,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT26()
	{
		SaveProgress();
	}
	public void FUNASSYISPEECH14()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI,14,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT27()
	{
		SaveProgress();
	}
	public void SPEECH52()
	{
		Speech(Tutorial.SpeechCatType.CAT,52,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT28()
	{
		SaveProgress();
	}
	public void FUNASSYISPEECH15()
	{
		Speech(Tutorial.SpeechCatType.FUNASSYI,15,0.0f);
	}
	
	public void WAIT_ENABLE_EVENT29()
	{
		SaveProgress();
	}
	public void SPEECH53()
	{
		Speech(Tutorial.SpeechCatType.CAT,53,0.0f);
	}

	/// <summary>
	/// Item thresholds rise along the chain: EVENT1 needs more than 0, EVENT4 100, EVENT8 274,
	/// EVENT12 500, EVENT15 1000, EVENT18 1500, EVENT22 2000 and EVENT26 2740. Every other wait
	/// needs only the event. The count is read each frame, so a player holding 300 passes EVENT4
	/// and EVENT8 when each is reached but stops at EVENT12 until reaching 500. If the event is not
	/// enabled, every wait stalls.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if(Progress == (int)StateList.WAIT_ENABLE_EVENT1)
		{
			if(EventController.IsFunassyiPearEventEnable() && PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) > 0)
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT2)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT3)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT4)
		{
			if(EventController.IsFunassyiPearEventEnable() && PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) >= 100)
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT5)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT6)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT7)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT8)
		{
			if(EventController.IsFunassyiPearEventEnable() && PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) >= 274)
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT9)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT10)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT11)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT12)
		{
			if(EventController.IsFunassyiPearEventEnable() && PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) >= 500)
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT13)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT14)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT15)
		{
			if(EventController.IsFunassyiPearEventEnable() && PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) >= 1000)
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT16)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT17)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT18)
		{
			if(EventController.IsFunassyiPearEventEnable() && PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) >= 1500)
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT19)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT20)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT21)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT22)
		{
			if(EventController.IsFunassyiPearEventEnable() && PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) >= 2000)
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT23)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT24)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT25)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT26)
		{
			if(EventController.IsFunassyiPearEventEnable() && PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL) >= 2740)
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT27)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT28)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
		else if(Progress == (int)StateList.WAIT_ENABLE_EVENT29)
		{
			if(EventController.IsFunassyiPearEventEnable()  )
			{
				NextTutorial();
			}
		}
	}
}


/// <summary>
/// Three steps: a speech, an arrow on the CROP shop button, then an arrow on the ASTRAGALUS item.
/// No step saves progress, and there is no Update or IsAbort override here.
/// </summary>
public class Tutorial_PurchaseAstragalus : TutorialBase2<Tutorial_PurchaseAstragalus>
{
	public enum StateList
	{
		MSG0,
		SHOP0,
		SHOP1
	};

	public void MSG0()
	{
		Speech(Tutorial.SpeechCatType.AKINDO,4,0.0f);
	}

	public void SHOP0()
	{
		SetArrowOnShopButtonAndWait(ShopType.CROP);
	}

	public void SHOP1()
	{
		SetArrowOnShopItemAndWait("ASTRAGALUS",true);
	}



}



/// <summary>
/// Guides two purchases of FIELD from the CROP shop, with a speech before each and a wait after
/// each. MSG0, WAIT_SHOP2, MSG1, SHOP_B1 and WAIT_SHOPB3 save progress.
/// </summary>
public class Tutorial_PurchaseField : TutorialBase2<Tutorial_PurchaseField>
{
	public enum StateList
	{
		MSG0,
		SHOP0,
		SHOP2,
		WAIT_SHOP2,
		MSG1,
		SHOP_B1,
		SHOP_B3,
		WAIT_SHOPB3
	};

	public void MSG0()
	{
		Speech(Tutorial.SpeechCatType.AKINDO,1,0.0f);
		SaveProgress();
	}
	
	public void SHOP0()
	{
		SetArrowOnShopButtonAndWait(ShopType.CROP);
	}
	
	public void SHOP2()
	{
		SetArrowOnShopItemAndWait("FIELD",true);
	}

	public void WAIT_SHOP2()
	{
		SaveProgress();
		NextTutorial(1.0f);
	}

	public void MSG1()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO,2,0.0f);
	}
	
	public void SHOP_B1()
	{
		SetArrowOnShopButtonAndWait(ShopType.CROP);
		SaveProgress();
	}
	
	public void SHOP_B3()
	{
		SetArrowOnShopItemAndWait("FIELD",true);
	}

	public void WAIT_SHOPB3()
	{
		SaveProgress();
		NextTutorial(2.0f);
	}

	/// <summary>
	/// Counts how many of the fields with IDs 4 to 7 are found, treating a null entry as missing;
	/// for example, finding fields 4 and 6 gives 2.
	/// </summary>
	private int _GetNewFields()
	{
		FieldManager[] fields = TutorialUtility.GetFieldsByID(new int[]{4,5,6,7});
		int result = 0;
		foreach(var f in fields)
		{
			if(f != null)result++;
		}
		return result;
	}
	
	/// <summary>
	/// Aborts when two or more of those fields exist, except during the final WAIT_SHOPB3 (7) step,
	/// and at any step while move mode is active.
	/// </summary>
	public override bool IsAbort()
	{
		return (_GetNewFields() >= 2 && Progress != (int)StateList.WAIT_SHOPB3) || PlayerController.IsMoveModeActived() ;
	}
}



/// <summary>
/// Speaks, moves the camera close to map cell 375 and places a game arrow there. It follows the
/// same steps as Tutorial_RestoreSlope, with a different cell and speech line.
/// </summary>
public class Tutorial_RestoreBridge : TutorialBase2<Tutorial_RestoreBridge>
{
	private const int MAPID = 375;
	private enum StateList
	{
		DELAY,
		MSG1,
		MOVECAMERA,
		ARROW,
	};
	
	public void DELAY()
	{
		NextTutorial(0.0f);
	}
	
	public void MSG1()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO,14,0.0f);
	}
	
	public void MOVECAMERA()
	{
		MoveCameraOnField(MAPID,TutorialBase.NEAR_CAMERA_SIZE);
		NextTutorial(0.0f);
	}
	
	public void ARROW()
	{
		SaveProgress();
		// The arrow is placed 3 units up and −5 on z from the cell's position, using the same
		// offset as in Tutorial_RestoreSlope.
		ActiveGameArrow(TutorialUtility.GetPositionByMapID(MAPID) + new Vector3(0.0f,3.0f,-5.0f));
		WaitTapExtend(4);
	}
}


/// <summary>
/// Plays a scripted meteorite fall. After a speech, the camera moves fast to map cell 1248, and the
/// meteorite prefab is spawned at the top-right of the view and tracked while its animation runs.
/// Afterwards the broken staircase sprites are set to opaque white.
/// </summary>
public class Tutorial_FallOfMeteorite : TutorialBase2<Tutorial_FallOfMeteorite>
{
	private enum StateList
	{
		DELAY,
		MSG,
		START_MOVE_CAMERA,
		WAIT_MOVE_CAMERA,
		FALL_OF_METEORITE,
		FINISH_ANIMATION
	};

	public void DELAY()
	{
		NextTutorial(0.0f);
	}

	public void MSG()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT,27,0.0f);
	}
	
	public void START_MOVE_CAMERA()
	{
		Vector3 pos = MapController.GetPositionByMapID(1248);

		// Touch stays off until FINISH_ANIMATION turns it back on.
		TouchController.m_TouchableFlag	= false;
		GameCamera.MoveHighSpeed(pos,GameCamera.DEFAULT_SIZE);
		NextTutorial(0.1f);
	}

	/// <summary>
	/// Empty step; Update advances it once GameCamera.IsMoved returns false.
	/// </summary>
	public void WAIT_MOVE_CAMERA()
	{}

	/// <summary>
	/// Held so that FINISH_ANIMATION can destroy the instance.
	/// </summary>
	private GameObject m_animeMeteorite;
	
	public void FALL_OF_METEORITE()
	{
		m_animeMeteorite = (GameObject)GameObject.Instantiate(line.Controller.m_animeMeteorite);
		// Strips the "(Clone)" suffix that Unity adds to the names of instantiated objects.
		m_animeMeteorite.transform.name = m_animeMeteorite.transform.name.Replace("(Clone)",string.Empty);
		m_animeMeteorite.transform.parent = GameObject.Find("Game").transform;
		// Viewport (1, 1) is the top-right corner of the camera view, so the meteorite starts
		// there.
		m_animeMeteorite.transform.localPosition = GameCamera.Get().ViewportToWorldPoint(new Vector3(1.0f,1.0f,0.0f));

		GameCamera.StartTrackingHighSpeed(m_animeMeteorite.transform,Vector2.zero);

		TutorialMeteorite met = m_animeMeteorite.GetComponent<TutorialMeteorite>();
		met.StartAnimation();
		// The next step is delayed by the meteorite's own animation length, so the camera keeps
		// tracking it until the animation ends.
		NextTutorial(met.GetAnimationTime());
	}
	
	public void FINISH_ANIMATION()
	{
		SaveProgress();
		GameCamera.StopTracking();
		TouchController.m_TouchableFlag	= true;
		if(m_animeMeteorite != null)Destroy(m_animeMeteorite);

		// Iterating a Transform visits its direct children only; each child that has an exSprite
		// is set to fully opaque white.
		foreach(Transform t in MapController.sInstance.m_BrokenStaircase.transform)
		{
			exSprite sp = t.GetComponent<exSprite>();
			if(sp != null){
				sp.color = new Color(1.0f,1.0f,1.0f,1.0f);
			}
		}

		NextTutorial(0.0f);
	}
	
	/// <summary>
	/// Polls only in WAIT_MOVE_CAMERA and advances once the fast camera move has stopped.
	/// </summary>
	private void Update()
	{
		base.Update();
		
		if(Progress == (int)StateList.WAIT_MOVE_CAMERA)
		{
			if(GameCamera.IsMoved() == false){
				NextTutorial(0.0f);
			}
		}
	}
}


public class Tutorial_RestoreSlope : TutorialBase2<Tutorial_RestoreSlope>
{
	private const int MAPID = 914;
	private enum StateList
	{
		DELAY,
		MSG1,
		MOVECAMERA,
		ARROW,
	};
	
	public void DELAY()
	{
		NextTutorial(0.0f);
	}
	
	public void MSG1()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO,26,0.0f);
	}
	
	public void MOVECAMERA()
	{
		MoveCameraOnField(MAPID,TutorialBase.NEAR_CAMERA_SIZE);
		NextTutorial(0.0f);
	}
	
	public void ARROW()
	{
		SaveProgress();
		ActiveGameArrow(TutorialUtility.GetPositionByMapID(MAPID) + new Vector3(0.0f,3.0f,-5.0f));
		WaitTapExtend(4);
	}
}
