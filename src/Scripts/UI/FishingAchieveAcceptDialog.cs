/*
 * Result dialog for claiming a fishing achievement. SetUp takes one of three outcomes (accepted,
 * already claimed or network error), picks the matching message key, shows exactly one of three
 * child objects and plays a sound only on acceptance. The callback passed to SetUp runs in
 * FinishClose, after the close sequence, and then the object is deactivated.
 */
using System;
using UnityEngine;

public class FishingAchieveAcceptDialog : DialogBase
{
	private TextMeshHelper m_Text;
	private GameObject m_AcceptObject;
	private GameObject m_ExistObject;
	private GameObject m_NetworkErrorObject;

	/// <summary>
	/// Stays set after it runs, so it runs again on a later close unless SetUp replaces it.
	/// </summary>
	private System.Action m_AfterFunction;

	protected override void StartOpen()
	{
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
		if (this.m_AfterFunction != null)
		{
			this.m_AfterFunction();
		}
		base.gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		string name = iButton.name;
		if (name != null)
		{
			if (name == "CloseButton")
			{
				UIController.CloseDialog(base.name, null);
			}
		}
	}

	public enum AcceptType
	{
		Accept,
		Exist,
		NetworkError
	}

	public void SetUp(AcceptType type,System.Action afterAct)
	{
		this.m_AfterFunction = afterAct;
		if (m_Text == null)
		{
			// Children are looked up by name once and cached, so later SetUp calls reuse them.
			m_Text = this.transform.FindChild("MessageText").GetComponent<TextMeshHelper>();
		}
		// Anything other than Accept or Exist falls through to the error message key.
		m_Text.SetTextByKeyString(type == AcceptType.Accept? "FISHING_ACHIEVE_CLEAR" : ((type == AcceptType.Exist? "FISHING_ACHIEVE_EXIST":"FISHING_ACHIEVE_ERROR")), true, string.Empty);
		
		if (m_AcceptObject == null)
		{
			m_AcceptObject = this.transform.FindChild("AchieveAccept").gameObject;
		}
		
		if (m_ExistObject == null)
		{
			m_ExistObject = this.transform.FindChild("AchieveExist").gameObject;
		}

		if (m_NetworkErrorObject == null)
		{
			m_NetworkErrorObject = this.transform.FindChild("AchieveNetworkError").gameObject;
		}

		m_AcceptObject.SetActive(type == AcceptType.Accept);
		m_ExistObject.SetActive(type == AcceptType.Exist);
		m_NetworkErrorObject.SetActive(type == AcceptType.NetworkError);

		if (type == AcceptType.Accept) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RodGet,-1);
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
