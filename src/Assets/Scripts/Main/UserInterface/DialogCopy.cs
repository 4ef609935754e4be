/*
 * A dialog that shows one localized line when it starts opening and closes itself on any button
 * release. Once it has opened it calls CheckTouch, and when closing finishes it deactivates its
 * own GameObject.
 */
using UnityEngine;

public class DialogCopy : DialogBase 
{
	public TextMeshHelper m_MainText;

	public override void ButtonReleased( ButtonManager iButton )
	{
		// Every branch makes the same call, so any button name, known or not, closes this dialog
		// with no follow-up action.
		switch( iButton.name )
		{
			case "CloseButton":
				UIController.CloseDialog( name, null );
				break;
			case "OkButton":
				UIController.CloseDialog( name, null );
				break;
			default:
				UIController.CloseDialog( name, null );
				break;
		}
		return;
	}

	public override bool IsMoneyEnable() 
	{
		return false;
	}

	protected override void StartOpen()
	{
		// The text comes from a localization key, so m_MainText must be assigned in the scene
		// before the dialog opens.
		m_MainText.SetTextByKeyString( "NEW_FRIEND_INVITE_COPY_TEXT" );
	}

	public void initComplete()
	{
		
	}

	override protected void Open(){}
	override protected void FinishOpen(){}
	override protected void Opened()
	{
		CheckTouch();
	}
	override protected void StartClose(){}
	override protected void Close(){}
	override protected void FinishClose()
	{
		this.gameObject.SetActive(false);
	}
}
