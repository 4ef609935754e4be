/*
 * On opening, clears the level-up flag, shows the current level and its rank title, adds each
 * level present to the player's items and queues a save for the next frame. CloseButton closes the
 * dialog; on finishing the close it runs the callback from SetUp once, then hides itself.
 */
using UnityEngine;

// 漁師Lvアップダイアログ: 新しいLvと称号を出し、Lvのプレゼントを渡す
public class LvUpFishingDialog : DialogBase
{
	[SerializeField] TextMeshHelper m_LevelText;
	[SerializeField] TextMeshHelper m_RankText;

	System.Action m_Callback;

	protected override void StartOpen()
	{
		FishingController.SetLvUpFlag(false);
		int level = FishingController.GetLevel();
		FishingLevelParam.Param param = FishingController.GetFishingLevelParam(level);
		m_LevelText.SetText(level.ToString());
		m_RankText.SetText(GameString.GetString(param.Rank, false, true));
		// Present and PresentCount share the index, so PresentCount must be at least as long as
		// Present.
		for (int i = 0; param.Present != null && i < param.Present.Length; i++)
		{
			PlayerController.AddItemCount(param.Present[i], param.PresentCount[i]);
		}
		AutoSave.SaveWhenNextFrame();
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
		if (m_Callback != null)
		{
			m_Callback();
			m_Callback = null;
		}
		gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog(this.name);
				break;
		}
	}

	public void SetUp(System.Action callback)
	{
		m_Callback = callback;
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
