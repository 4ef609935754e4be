/*
 * Asks the player to confirm spending coins on an extension. SetObject stores the
 * ExtendBuildingObject and shows its description and price. The consume button then either reports
 * the missing amount or starts the extension and closes the dialog. SetObject has to run before
 * the consume button is pressed, because both the price check and StartExtend read the stored
 * object.
 */
using System.Collections.Generic;

public class ExtendBuildingDialog : DialogBase {
	public override void ButtonReleased(ButtonManager iButton) {
		switch (iButton.name) {
		case "CloseButton":
			UIController.CloseDialog(base.name, null);
			// Dropping the reference means the next opening needs a fresh SetObject call.
			m_ExtendBuildingObject = null;
			break;
		case "ConsumeButton":
			// The shortfall passed as LostMoney is price minus money held, so a price of 500 with
			// 320 coins held gives 180.
			if (PlayerController.GetMoney() < m_ExtendBuildingObject.Price) {
				Dictionary<string, int> parameters = new Dictionary<string, int>
				{
					{
						"LostMoney",
						m_ExtendBuildingObject.Price - PlayerController.GetMoney()
					}
				};
				UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, parameters, null);
			}
			else if ((m_ExtendBuildingObject != null) && m_ExtendBuildingObject.StartExtend()) {
				UIController.CloseDialog(base.name, null);
				m_ExtendBuildingObject = null;
			}
			break;
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	protected override void Open() {
	}

	protected override void FinishClose() {
		base.gameObject.SetActive(false);
	}

	protected override void Opened() {
		this.CheckTouch();
	}

	protected override void StartOpen() {
		// Title and button labels are set from text keys each time opening starts.
		this.m_TitleFont.SetTextByKeyString("EXTENDTITLE", true, string.Empty);
		this.m_OKButtonFont.SetTextByKeyString("EXTEND_BUILDING_YES", true, string.Empty);
		this.m_NGButtonFont.SetTextByKeyString("EXTEND_BUILDING_NO", true, string.Empty);
	}

	protected override void Close()
	{
	}

	protected override void StartClose()
	{
	}

	protected override void FinishOpen() {
	}

	public void SetObject(string description, ExtendBuildingObject obj) {
		this.m_ExtendBuildingObject = obj;
		this.m_DescriptionFont.text = description;
		this.m_PriceFont.SetText(this.m_ExtendBuildingObject.Price.ToString());
	}
	
	public TextMeshHelper m_PriceFont;
	public TextMeshHelper m_TitleFont;
	public TextMeshHelper m_DescriptionFont;
	public TextMeshHelper m_OKButtonFont;

	public TextMeshHelper m_NGButtonFont;
	private ExtendBuildingObject m_ExtendBuildingObject;
}
