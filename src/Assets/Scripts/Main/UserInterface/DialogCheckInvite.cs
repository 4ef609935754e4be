/*
 * A dialog that hides the money display and ignores every button release; of its lifecycle steps,
 * only finishing a close does anything, logging the object's name.
 */
using UnityEngine;

public class DialogCheckInvite : DialogBase
{

	public override bool IsMoneyEnable() 
	{
		return false;
	}

	virtual protected void StartOpen(){}
	virtual protected void Open(){}
	virtual protected void FinishOpen(){}
	virtual protected void Opened(){}
	virtual protected void StartClose(){}
	virtual protected void Close(){}
	virtual protected void FinishClose(){ Debug.Log( name + "is closed" ); }

	public override void ButtonReleased( ButtonManager iButton ) { return; }
}
