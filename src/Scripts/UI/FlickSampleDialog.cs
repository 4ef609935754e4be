/*
 * Paged instruction dialog that the player flicks through or steps with the left and right
 * buttons. Each frame it shows the current page against the page total, and on open it applies the
 * serialized slide limit.
 */
using UnityEngine;

public class FlickSampleDialog : DialogBase
{
	[SerializeField]
	private TextMeshHelper m_PageIndexText;

	[SerializeField]
	private float m_SlideLimit = -3000;

	protected override void Update() {
		base.Update();
		// Rewritten every frame, so the counter follows flicks as well as button presses.
		m_PageIndexText.text = GetPageIndex() + "/" + m_Flick.m_MaxPageNum;
	}

	protected override void StartOpen()
	{
		SetLimit(m_SlideLimit);
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		base.CheckTouch();
		UpdateReverb();
		OverLimitCheck();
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
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		string name = iButton.name;
		if (name != null)
		{
			if (name == "CloseButton")
			{
				UIController.CloseDialog(base.name, null);
			}else if(name == "LeftButton")
			{
				PrevPage();
			}else if(name == "RightButton")
			{
				NextPage();
			}
		}
	}
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
