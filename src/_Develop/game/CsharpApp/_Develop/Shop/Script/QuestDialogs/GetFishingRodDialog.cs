/*
 * Shows a dialog when a fishing rod is obtained. Opening shows the clacker particle effect and
 * plays the rod sound; closing first hands off to the shop's equip speech dialog, then hides the
 * particles and deactivates the dialog. SetUp fills the item icon and the name text from the given
 * item, and only the button named CloseButton reacts.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetFishingRodDialog : DialogBase
{
	private static Dictionary<string, int> bse;

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog(base.transform.name, "CloseGetFishingRodDialog");
				break;
		}
	}

	protected override void StartOpen()
	{
		UIController.sInstance.ShowClackerParticle(base.transform);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RodGet);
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
		ShopDialog.sInstance.OpenEquipSpeechDialog();
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		UIController.sInstance.HideClackerParticle();
		base.gameObject.SetActive(false);
	}

	public void SetUp(ItemList item)
	{
		Debug.LogError("SetUp");
		base.transform.FindChild("Item").GetComponent<ItemIconSprite>().SetSprite(item);
		// The name text is looked up using the item enum's string as its key.
		base.transform.FindChild("Name").GetComponent<TextMeshHelper>().SetTextByKeyString(item.ToString(), true, string.Empty);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
