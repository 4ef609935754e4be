/*
 * Runs a dialog whose close button closes it. A callback stored by SetCallback runs once, after
 * the object is deactivated when closing ends, and is then cleared, so each SetCallback fires at
 * most once.
 */
using System;
using UnityEngine;



public class ExplorerPointEventDialog : DialogBase
{


	public Action m_OnClose;

	public void SetCallback(Action onClose)
	{
		m_OnClose = onClose;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		string name;
		name = ((UnityEngine.Object)iButton).name;
		if (name != null && name == "CloseButton")
		{
			UIController.CloseDialog(base.name, (Action)null);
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
		base.gameObject.SetActive(false);
		if (m_OnClose != null)
		{
			m_OnClose();
			m_OnClose = null;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
