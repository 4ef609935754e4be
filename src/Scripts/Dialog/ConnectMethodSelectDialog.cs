/*
 * Opens a dialog for choosing how to connect, which moves the cat while it is open and resets it
 * when closing ends. VoiceButton opens the meowing dialog and closes this one. LineButton adds a
 * speech-line object as a child and leaves this dialog open.
 */
using System;
using UnityEngine;



public class ConnectMethodSelect : DialogBase
{


	[SerializeField]
	private GameObject speechLinePrefab;

	// Update is called once per frame
	protected override void Update()
	{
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
		case "VoiceButton":
			UIController.OpenConnectMethodMeowing();
			UIController.CloseDialog(base.name, (Action)null);
			break;
		case "LineButton":
			OpenSpeechLine();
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

	public void OpenSpeechLine()
	{
		Debug.Log("LineCreate");
		Transform t = base.transform;
		// Each press creates another instance. Nothing here removes earlier ones, so repeated
		// presses stack copies under this dialog.
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(speechLinePrefab);
		gameObject.transform.parent = t.transform;
		// The child's local position is copied from this dialog's own local position, with only z
		// changed to -10.
		Vector3 localPosition = t.transform.localPosition;
		localPosition.z = -10f;
		gameObject.transform.localPosition = localPosition;
	}
}
