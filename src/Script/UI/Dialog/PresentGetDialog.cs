/*
 * Popup that lists the rewards PresentBoxDialog gathered from an accept response; SetItemText
 * fills it, and it closes on its close button.
 */
using UnityEngine;
using System.Collections.Generic;

public class PresentGetDialog : DialogBase
{
	public TextMeshHelper m_ItemText;
	public TextMeshHelper m_GetText;
	
	public override void ButtonReleased(ButtonManager iButton)
	{
		switch(iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(this.name);
			break;
		default:
			break;
		}
	}
	
	protected override void Open()
	{	
	}
	protected override void FinishOpen()
	{	
	}
	protected override void Opened()
	{
		this.CheckTouch();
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
		return;
		
	}
	
	public override bool IsMoneyEnable ()
	{
		return false;
	}
	
	/// <summary>
	/// Writes one line per item and stops after 5; reaching 5 switches the heading to the "many"
	/// key, so exactly 5 items also count as many.
	/// </summary>
	public void SetItemText(List<PresentBoxDialog.AcceptedItem> itemInfoList)
	{
		string itemText = string.Empty;
		int loopMax = 0;
		foreach(PresentBoxDialog.AcceptedItem itemInfo in itemInfoList)
		{
			var itemName = GameString.GetString(itemInfo.item.ToString());
			itemText = itemText + this.GetItemCountText(itemName, itemInfo.count) + "\n";
			loopMax++;
			if(loopMax >= 5)
			{
				break;
			}
		}
		this.m_ItemText.SetText(itemText);
		if(loopMax >= 5)
		{
			m_GetText.SetTextByKeyString("PRESENT_GET_MANY");
		}
		else
		{
			m_GetText.SetTextByKeyString("PRESENT_GET_LITTLE");
		}
	}
	
	/// <summary>
	/// Adds " xN" only for counts above 1, e.g. 3 gives "Name x3" and 1 gives "Name".
	/// </summary>
	private string GetItemCountText(string itemText, int count)
	{
		string countText = count > 1 ? " x" + count.ToString() : string.Empty;
		return itemText + countText;
	}
}
