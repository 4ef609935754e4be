/*
 * Drives the island-naming tutorial as a sequence of states, each run by the method named after
 * it: the ship enters port under camera tracking, speeches play, then the name dialog opens with
 * callbacks registered under this class's name. Update watches Progress, whose values follow
 * StateList order (4 is WAIT_OPEN_DIALOG, 5 is WAIT_INPUT_NAME), and the dialog and ship callbacks
 * move it forward or back. The ship-push hook registered in WAIT_PUSH_BUTTON is removed again in
 * UNREGIST_CALLBACK.
 */
using UnityEngine;

public class Tutorial_InputIslandName : TutorialBase2<Tutorial_InputIslandName>
{
	public enum StateList
	{
		ENTER_PORT,
		EP_SPEECH22,
		SPEECH1,
		OPEN_DIALOG,
		WAIT_OPEN_DIALOG,
		WAIT_INPUT_NAME,
		SPEECH2,
		SPEECH8,
		WAIT_PUSH_BUTTON,
		UNREGIST_CALLBACK
	}

	private static string TAG = "Tutorial_InputIslandName";

	public void ENTER_PORT()
	{
		Singleton<ShipController>.I.StartEnterPort(delegate
		{
			StopCameraTracking();
			TouchController.m_TouchableFlag = true;
			NextTutorial(1f);
		});
		// Touch stays off while the ship enters port; the completion callback turns it back on and
		// advances one second later.
		TouchController.m_TouchableFlag = false;
		StartCameraTracking(Singleton<ShipController>.I.transform, new Vector2(0f, 0f), true);
	}

	public void EP_SPEECH22()
	{
		Speech(Tutorial.SpeechCatType.CAT, 22);
	}

	public void SPEECH1()
	{
		Speech(Tutorial.SpeechCatType.SAILOR_CAT, 1);
	}

	public void OPEN_DIALOG()
	{
		OpenDialogOfInputIslandName();
		NextTutorial(0f);
	}

	public void WAIT_OPEN_DIALOG()
	{
		SaveProgress();
		Singleton<ShipController>.I.SetEnableShip(true);
	}

	public void WAIT_INPUT_NAME()
	{
	}

	protected override void Update()
	{
		base.Update();
		// Moves on to WAIT_INPUT_NAME only once the name dialog is the topmost panel.
		if (Progress == 4 && Singleton<DialogManager>.I.ForefrontPanel != null && Singleton<DialogManager>.I.ForefrontPanel.name == "DialogIslandName")
		{
			MoveTutorial(5, 0.1f);
		}
		if (Progress == 9)
		{
			NextTutorial(0f);
		}
	}

	public void OnCloseDialog()
	{
		// Closing the dialog without a name sends the tutorial back to waiting for the dialog.
		if (Progress == 5)
		{
			MoveTutorial(4, 0.1f);
		}
	}

	public void OnUpdateIslandName(string name)
	{
		if (Progress == 5)
		{
			FriendIslandController.HasRegisterFinished = true;
			MoveTutorial(6, 0f);
		}
	}

	public void OpenDialogOfInputIslandName()
	{
		UpdateIslandNameDialog.AddCallback("Tutorial_InputIslandName", OnCloseDialog, OnUpdateIslandName);
		UpdateIslandNameDialog.SetUp(true);
		UIController.OpenDialog("DialogIslandName");
	}

	public void ResumeInputIslandName()
	{
		OpenDialogOfInputIslandName();
	}

	public void SPEECH2()
	{
		SaveProgress();
		AutoSave.SaveWhenNextFrame();
		Singleton<ShipController>.I.SetEnableShip(true);
		Speech(Tutorial.SpeechCatType.SAILOR_CAT, 2);
	}

	public void SPEECH8()
	{
		Speech(Tutorial.SpeechCatType.SAILOR_CAT, 8);
	}

	public void WAIT_PUSH_BUTTON()
	{
		SaveProgress();
		Singleton<ShipController>.I.SetEnableShip(true);
		ShipController.RegisterOnPushShip(TAG, OnPushShipCallback);
		line.ActiveGameArrow(new Vector3(5f, 0f, -2f), Quaternion.Euler(0f, 0f, 270f), Singleton<ShipController>.I.transform);
	}

	public void OnPushShipCallback()
	{
		if (Progress == 8)
		{
			NextTutorial(0f);
		}
	}

	public void UNREGIST_CALLBACK()
	{
		ShipController.UnregisterOnPushShip(TAG);
	}
}
