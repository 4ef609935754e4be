/*
 * One-state tutorial that opens the twice-crop dialog with its title and comment texts.
 */
using UnityEngine;
using ex2D;

public class Tutorial_TwiceCrop : TutorialBase2<Tutorial_TwiceCrop>
{
	private enum StateList
	{
		MSG0,
	}

	public void MSG0()
	{
		OpenDialog("TWICECROPTUTORIALTITLE1", "TWICECROPTUTORIALCOMMENT1", line.Controller.m_twiceCropPrefab);
	}
}
