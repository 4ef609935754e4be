/*
 * Lists every fish in the dictionary and opens the detail dialog for a tapped photo. Opening the
 * list swaps the game music for the dictionary music and turns the far camera off. Closing
 * reverses both and calls FishDictionaryObject.Check. Tapping a photo also clears the fish's saved
 * new flag and hides its "New" badge.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class FishDictionaryDialog : DialogBase
{
	public enum DialogState
	{
		NONE = -1,
		NORMAL_VIEW,
		DICTIONARY_VIEW,
		BAITSHOP_VIEW
	}

	public GameObject m_PhotoObject;

	private List<GameObject> m_ChachedPhotoList = new List<GameObject>();

	private Color PHOTO_BG_NORMAL = Color.white;

	private Color PHOTO_BG_COMPLEATE = new Color(1f, 0.9140625f, 0.265625f);

	public override void ButtonReleased(ButtonManager iButton)
	{
		string name = iButton.name;
		switch (name)
		{
		case "Photo":
		{
			ItemListParam.InnerClass innerClass;
			// The photo's parent object is named after the fish item, so that name is looked up to
			// identify the fish.
			if (GameController.TryGetItemByName(iButton.transform.parent.name, out innerClass))
			{
				UIController.OpenDialogFishDictionaryDetail(innerClass.ObjectName);
				FishingModel.FishRecord fishRecord = FishingController.GetFishRecord(innerClass.ObjectName);
				if (fishRecord != null)
				{
					fishRecord.isNew = false;
					FishingController.SetFishRecord(fishRecord, innerClass.ObjectName);
				}
				// The badge is hidden even when no record exists to update.
				iButton.transform.FindChild("New").gameObject.SetActive(false);
			}
			break;
		}
		case "CloseButton":
			UIController.CloseDialogNonAnimation(base.name, null);
			break;
		}
	}

	public void BeforeAction()
	{
	}

	protected override void StartOpen()
	{
		base.StartCoroutine(this.CreateDictionary());
		// Sounds change in order: the current music fades for one second, then all effects stop
		// and the dictionary music fades in.
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1f, delegate
		{
			EL_Singleton<SoundManager>.GetInstance().StopAllSE();
			EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1f, BGMClips.BGM_FishDictionary_DL, null);
		});
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
		GameController.CameraFarOff();
	}

	protected override void Opened()
	{
		base.CheckTouch();
		base.UpdateReverb();
		base.OverLimitCheck();
	}

	protected override void StartClose()
	{
		GameController.CameraFarOn();
		// Runs as closing starts, while the dictionary music is still fading out.
		FishDictionaryObject.Check();
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1f, delegate
		{
			EL_Singleton<SoundManager>.GetInstance().StopAllSE();
			EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1f, BGMClips.BGM_Game_DL, null);
		});
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
	}

	private void SetAchieveView(Transform target, bool view)
	{
		exSprite component = target.GetComponent<exSprite>();
		int indexByName = component.atlas.GetIndexByName((!view) ? "achieve_off" : "achieve_on");
		component.SetSprite(component.atlas, indexByName, false);
		target.transform.FindChild("Light").gameObject.SetActive(view);
	}

	private bool IsNew(FishingModel.FishRecord record)
	{
		// Unlike the detail dialog's check, the record's isNew flag alone is also enough to count
		// as new.
		return record != null && (record.achieve1_state == 1 || record.achieve1_state == 2 || record.achieve2_state == 1 || record.achieve2_state == 2 || record.achieve3_state == 1 || record.achieve3_state == 2 || record.isNew);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
