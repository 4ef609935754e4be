/*
 * Saves progress and waits, polling in Update, until OnTapFWIcon sets the static HasTappedFWIcon
 * flag, then opens the fireworks dialog.
 */
using System;
using UnityEngine;
using ex2D;

public class Tutorial_SuggestDecoration : TutorialBase2<Tutorial_SuggestDecoration>
{
	public enum StateList
	{
		WAIT_TAP_FW,
		SHOW_DIALOG,
	}

	private static bool HasTappedFavorite = false;
	private static bool HasTappedFWIcon = false;

	public void WAIT_TAP_FW()
	{
		this.SaveProgress();
	}
	
	public void SHOW_DIALOG()
	{
		OpenDialog("FIREWORKSTUTORIALTITLE1", "FIREWORKSTUTORIALCOMMENT1", line.Controller.m_FireworksPrefab, string.Empty, false);
	}

	protected override void Update()
	{
		base.Update();

		if(Progress == (int)StateList.WAIT_TAP_FW)
		{
			if(HasTappedFWIcon)
			{
				NextTutorial(0f);
			}
		}
	}

	/// <summary>
	/// The flag is static, so a tap before this tutorial starts still counts.
	/// </summary>
	public static void OnTapFWIcon()
	{
		HasTappedFWIcon = true;;
	}
}
