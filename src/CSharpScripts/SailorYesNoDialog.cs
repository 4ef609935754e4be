/*
 * Yes/no prompt whose message, button labels and callbacks come from the caller through SetMessage
 * and SetAction. ButtonOK records a yes before closing and ButtonNG closes without one. The close
 * sequence ends in FinishClose, which re-enables touch, runs the matching callback and destroys
 * the dialog object.
 */
using UnityEngine;
using System;
using ex2D;

public class SailorYesNoDialog : DialogBase
{
	public TextMeshHelper Text;
	public TextMeshHelper YesText;
	public TextMeshHelper NoText;

	System.Action actionYes;
	System.Action actionNo;

	bool isPressedYes;

	public void SetMessage(string message, string yes, string no)
	{
		Text.SetText(message);
		YesText.SetText(yes);
		NoText.SetText(no);
	}

	public void SetAction(System.Action actYes, System.Action actNo)
	{
		actionYes = actYes;
		actionNo = actNo;
	}
	
	protected override void StartOpen()
	{
		isPressedYes = false;
	}
	
	protected override void Open()
	{
		
	}
	
	protected override void FinishOpen()
	{

	}
	
	protected override void Opened()
	{
		CheckTouch();
	}
	
	protected override void StartClose()
	{
		
	}
	
	protected override void Close()
	{
		
	}
	
	protected override void FinishClose()
	{
		gameObject.SetActive(false);

		TouchController.m_TouchableFlag = true;

		// Any close that did not come through ButtonOK counts as no, because StartOpen cleared the
		// flag; if the matching callback is null, the object is just destroyed.
		if(!isPressedYes && actionNo != null)
		{
			actionNo();
			UnityEngine.GameObject.Destroy(gameObject);
		}
		else if(isPressedYes && actionYes != null)
		{
			actionYes();
			UnityEngine.GameObject.Destroy(gameObject);
		}
		else
		{
			UnityEngine.GameObject.Destroy(gameObject);
		}
		
	}
	
	public void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "ButtonOK":
			isPressedYes = true;
			UIController.CloseDialog(this);
			break;
		case "ButtonNG":
			UIController.CloseDialog(this);
			break;
		}
	}
	
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
