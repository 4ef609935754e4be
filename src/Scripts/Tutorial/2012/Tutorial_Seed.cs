/*
 * Teaches wheat planting on the fields listed in INIT_FIELD_ID. A speech and a tutorial animation
 * come first, then a camera move to the first field, then arrows and a ghost hand lead from an
 * empty field to the harvest popup's WHEAT item. FIELD and GOTO_FIELD form a loop: FIELD re-points
 * at the next empty field, and a reopened harvest popup returns to POPUP1. The loop ends when no
 * field is empty and WAIT_AND_QUIT saves progress. The fields are looked up again on both start
 * and resume.
 */
using UnityEngine;
using System;

public class Tutorial_Seed : TutorialBase2<Tutorial_Seed>
{
	private enum StateList
	{
		MSG0,
		ANIME0,
		MOVE,
		POPUP0,
		POPUP1,
		FIELD,
		GOTO_FIELD,
		WAIT_AND_QUIT,
		MSG_TWICE_CROP,
	}

	private FieldManager[] fields;

	private void _Initialize()
	{
		this.fields = TutorialUtility.GetFieldsByID(INIT_FIELD_ID);
	}

	public override void OnTutorialStart()
	{
		this._Initialize();
	}

	public override void OnTutorialResume(int progress)
	{
		this._Initialize();
	}

	public void MSG0()
	{
		Speech(Tutorial.SpeechCatType.CAT, 2);
	}

	public void ANIME0()
	{
		OpenDialog("SEEDTUTORIALTITLE1", "SEEDTUTORIALCOMMENT1", line.Controller.m_animeSeedPrefab, "Tutorial_Seed");
	}

	public void MOVE()
	{
		if(this.fields[0] == null)
		{
			this._Quit();
			return;
		}

		this.MoveCamera(this.fields[0].transform.position);
		this.NextTutorial(0f);
	}

	public void POPUP0()
	{
		// The first field still in state NONE gets the arrow; if every field is already planted,
		// the tutorial jumps to WAIT_AND_QUIT.
		for(int i=0; i<INIT_FIELD_ID.Length; i++)
		{
			if(this.fields[i].m_State != FieldManager.FieldState.NONE)
				continue;

			this.ActiveArrowAndWaitPopupOpen(Tutorial.PopupType.HARVEST, this.fields[i].transform);
			this.ActiveGhostHand(this.fields[i].transform.position, "GhostTap");
			return;
		}

		this._Quit();
		this.DeactiveGhostHand();
	}

	public void POPUP1()
	{
		this.ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.HARVEST, "WHEAT");
		// The seed-drag ghost hand shows only while the first field is still empty.
		if(this.fields[0].m_State != FieldManager.FieldState.NONE)
			this.DeactiveGhostHand();
		else
			this.ActiveGhostHand(this.fields[0].transform.position, "GhostHandSeed");
	}

	public void FIELD()
	{
		this._ShowArrowOnField();
	}

	public void GOTO_FIELD()
	{
		MoveTutorial(StateList.FIELD);
	}

	public void WAIT_AND_QUIT()
	{
		this.SaveProgress();
		this.NextTutorial(2f);
	}

	public void MSG_TWICE_CROP()
	{
		OpenDialog("TWICECROPTUTORIALTITLE1", "TWICECROPTUTORIALCOMMENT1", line.Controller.m_twiceCropPrefab);
	}

	private void _Quit()
	{
		MoveTutorial(StateList.WAIT_AND_QUIT);
	}

	private void _ShowArrowOnField()
	{
		for(int i=0; i<this.fields.Length; i++)
		{
			var field = this.fields[i];
			if(field.m_State != FieldManager.FieldState.NONE)
				continue;

			this.ActiveArrowOnField(field.transform);
			this.DeactiveGhostHand();
			return;
		}

		MoveTutorial(StateList.WAIT_AND_QUIT);
	}

	public override void OnPopUpOpen(Tutorial.PopupType type, string name)
	{
		base.OnPopUpOpen(type, name);

		if(type == Tutorial.PopupType.HARVEST && this.Progress == (int)StateList.FIELD)
		{
			MoveTutorial(StateList.POPUP1);
		}
	}

	public override void OnSeed(FieldManager field, ItemList item)
	{
		int fID = field.m_FieldId;

		// Only wheat planted on one of the tutorial fields while in FIELD advances the tutorial;
		// other seeds or fields are ignored.
		if(item != ItemList.WHEAT)
			return;

		if(Array.IndexOf(INIT_FIELD_ID, fID) == -1)
			return;

		if(this.Progress == (int)StateList.FIELD)
		{
			this.NextTutorial(0f);
			return;
		}
	}

	public static void DebugSkip()
	{
		PlayerController.AddItemCount(ItemList.WHEAT, -4);
	}

	public override bool IsAbort()
	{
		// Aborts once the player holds three or more eggs.
		return PlayerController.GetItemCount(ItemList.EGG) >= 3;
	}
}
