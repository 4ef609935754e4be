/*
 * Dialog that shows the broken-state image of a given fishing rod and runs a caller-supplied
 * action once when it finishes closing. SetUp stores the action, and FinishClose invokes it,
 * clears it and deactivates the dialog; the close button also notifies the rod-repair tutorial
 * while that tutorial is unfinished.
 */
using UnityEngine;

public class FishingBrokenDialog : DialogBase
{
	[SerializeField] exSprite m_RodIcon;
	[SerializeField] TextMeshHelper m_Price;
	[SerializeField] SoundManager.SE m_OpenSE;
	[SerializeField] exAtlas m_Atlas;

	ItemList m_RodItem = ItemList.NONE;

	System.Action m_Callback;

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
		// Resets the rod and clears the callback after invoking it, so one SetUp produces at most
		// one callback.
		m_RodItem = ItemList.NONE;

		if (m_Callback != null)
		{
			m_Callback();
			m_Callback = null;
		}

		gameObject.SetActive(false);
	}

	/* ボタン操作 */
	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog(this.name);

				if (!TutorialController.IsTutorialEnd("FishingRepairRod"))
				{
					Tutorial_FishingRepairRod.OnCloseCaution();
				}
			break;
		}
	}

	// 釣竿をセットアップ
	public void SetUp(ItemList rod, System.Action callback)
	{
		// When the rod is NONE, the icon is left unchanged, but the callback is still stored.
		if (rod != ItemList.NONE)
		{
			SpriteUtility.SetSpriteFromName(m_RodIcon, FishingController.GetRodParam(rod).BreakImageKey, ItemMaterialType.Default);
		}

		m_Callback = callback;
	}

	public SoundManager.SE GetSE()
	{
		return m_OpenSE;
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
