/// <summary>
/// Confirmation dialog for extending the field or building a bridge or stairs. SetManager chooses
/// the description and button texts from the manager's kind, either bridge, staircase or plain
/// field, and shows its price. Pressing Consume asks the manager to start the extension, and the
/// dialog closes only when StartExtend returns true; otherwise it stays open. Closing either way
/// drops the manager reference, so SetManager must be called again before the next use.
/// </summary>
public class ExtendFieldDialog : DialogBase
{
	private ExtendFieldManager m_ExtendFieldManager;
	public TextMeshHelper m_PriceFont;
	public TextMeshHelper m_TitleFont;
	public TextMeshHelper m_DescriptionFont;
	public TextMeshHelper m_OKButtonFont;
	public TextMeshHelper m_NGButtonFont;

	protected override void StartOpen()
	{
		// The title is the same for every kind of extension, so it is set on open rather than in
		// SetManager.
		this.m_TitleFont.SetTextByKeyString("EXTENDTITLE", true, string.Empty);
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
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		// Hides the dialog object once the close sequence has finished.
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
				this.m_ExtendFieldManager = null;
			}
			else if (name == "ConsumeButton")
			{
				// The null check makes a second Consume press after the manager was dropped do
				// nothing.
				if (this.m_ExtendFieldManager != null && this.m_ExtendFieldManager.StartExtend())
				{
					UIController.CloseDialog(base.name, null);
					this.m_ExtendFieldManager = null;
				}
			}
		}
	}
	public void SetManager(ExtendFieldManager mng)
	{
		m_ExtendFieldManager = mng;
		// The bridge check comes before the staircase check, so a manager reporting both gets the
		// bridge texts.
		if(m_ExtendFieldManager.IsBridge() == true) {
			this.m_DescriptionFont.SetTextByKeyString("BRIDGESCRIPTION", true, string.Empty);
			this.m_OKButtonFont.SetTextByKeyString("EXTEND_BUILDING_YES", true, string.Empty);
			this.m_NGButtonFont.SetTextByKeyString("EXTEND_BUILDING_NO", true, string.Empty);
		}else if(m_ExtendFieldManager.IsStaircase() == true) {
			this.m_DescriptionFont.SetTextByKeyString("STEPSSCRIOTION", true, string.Empty);
			this.m_OKButtonFont.SetTextByKeyString("EXTEND_BUILDING2_YES", true, string.Empty);
			this.m_NGButtonFont.SetTextByKeyString("EXTEND_BUILDING_NO", true, string.Empty);
		}else {
			this.m_DescriptionFont.SetTextByKeyString("EXTENDDESCRIPTION", true, string.Empty);
			this.m_OKButtonFont.SetTextByKeyString("EXTEND_FIELD_OK", true, string.Empty);
			this.m_NGButtonFont.SetTextByKeyString("EXTEND_FIELD_NG", true, string.Empty);
		}
		this.m_PriceFont.SetText(m_ExtendFieldManager.GetPrice().ToString());
	}
	public override bool IsMoneyEnable()
	{
		return false;
	}
}
