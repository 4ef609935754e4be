/*
 * Opens a dialog that, while open, moves the cat through MoveFriendIslandDialog and resets it when
 * closing ends. Its start button plays a sound, opens DialogSearchMeowing and then closes this
 * dialog. Close and CloseButton only close it.
 */
using System;
using UnityEngine;



public class ConnectMethodMeowing : DialogBase
{


	// Update is called once per frame
	protected override void Update()
	{
		// Touch is checked every frame after the base update, including while the dialog is
		// opening or closing.
		base.Update();
		CheckTouch();
	}

	protected override void StartOpen()
	{
		MoveFriendIslandDialog.SetCatPosition(base.transform.position.z, -5f);
	}

	protected override void FinishClose()
	{
		MoveFriendIslandDialog.ResetCatPosition();
		base.gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch(((UnityEngine.Object)iButton).name)
		{
		case "Button_Start":
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectStart, -1);
			UIController.OpenDialog("DialogSearchMeowing", (Action)null);
			UIController.CloseDialog(base.name, (Action)null);
			break;
		case "Close":
			UIController.CloseDialog(base.name, (Action)null);
			break;
		case "CloseButton":
			UIController.CloseDialog(base.name, (Action)null);
			break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
