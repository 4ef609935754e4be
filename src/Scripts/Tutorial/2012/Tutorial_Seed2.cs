/*
 * Teaches planting astragalus by walking the fields in the fixed order 6, 7, 5, 4, 2, 3, 1, 0 and
 * pointing at the first empty one until FEEDS fields hold astragalus. POPUP0 and FIELD both stop
 * early through _Quit once that count is reached or no field is empty. Any seed planted from
 * POPUP0 up to, but not including, WAIT_AND_QUIT advances the tutorial.
 */
using UnityEngine;
using System;

public class Tutorial_Seed2 : TutorialBase2<Tutorial_Seed2>
{
	private const int FEEDS = 4;

	private enum StateList
	{
		ANIME0,
		MOVE,
		POPUP0,
		POPUP1,
		FIELD,
		GOTO_FIELD,
		WAIT_AND_QUIT,
	}

	private FieldManager[] fields;

	public void ANIME0()
	{
		OpenDialog("ASTRAGALUSSEEDTUTORIALTITLE1", "ASTRAGALUSSEEDTUTORIALCOMMENT1", line.Controller.m_animeSeed2Prefab, "Tutorial_Seed2");
	}

	public void MOVE()
	{
		MoveCamera(this.fields[0].transform.position);
		this.NextTutorial(0f);
	}

	public void POPUP0()
	{
		this.SaveProgress();

		if(this._GetAstragalusOnField() >= FEEDS)
		{
			this._Quit();
			return;
		}

		for(int i=0; i<this.fields.Length; i++)
		{
			var field = this.fields[i];
			if(field.m_State != FieldManager.FieldState.NONE)
				continue;

			this.ActiveArrowAndWaitPopupOpen(Tutorial.PopupType.HARVEST, field.transform);
			return;
		}

		this._Quit();
	}

	public void POPUP1()
	{
		this.ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.HARVEST, "ASTRAGALUS");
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

	private void _Quit()
	{
		MoveTutorial(StateList.WAIT_AND_QUIT);
	}

	private void _ShowArrowOnField()
	{
		if(this._GetAstragalusOnField() >= FEEDS)
		{
			this._Quit();
			return;
		}

		for(int i=0; i<this.fields.Length; i++)
		{
			var field = this.fields[i];
			if(field.m_State != FieldManager.FieldState.NONE)
				continue;

			this.ActiveArrowOnField(field.transform);
			return;
		}

		this._Quit();
	}

	public override void OnPopUpOpen(Tutorial.PopupType type, string name)
	{
		base.OnPopUpOpen(type, name);

		if(type == Tutorial.PopupType.HARVEST && this.Progress == (int)StateList.FIELD)
		{
			// Opening the harvest popup while in FIELD moves to POPUP1, so the arrow shifts to the
			// astragalus item.
			MoveTutorial(StateList.POPUP1);
		}
	}

	public override void OnSeed(FieldManager field, ItemList item)
	{
		if((int)StateList.POPUP0 <= Progress && Progress < (int)StateList.WAIT_AND_QUIT)
		{
			NextTutorial(0f);
		}
	}

	/// <summary>
	/// Counts fields whose grow item is astragalus and whose state is NONE or FINISH; e.g. three
	/// such fields keep the loop going, and a fourth reaches FEEDS and ends it.
	/// </summary>
	private int _GetAstragalusOnField()
	{
		int cnt = 0;
		foreach(var f in this.fields)
		{
			if(f.m_GrowItem == ItemList.ASTRAGALUS)
			{
				if(f.m_State == FieldManager.FieldState.NONE || f.m_State == FieldManager.FieldState.FINISH)
				{
					cnt++;
				}
			}
		}

		return cnt;
	}

	public static void DebugSkip()
	{
		// Adds four astragalus to the inventory.
		PlayerController.AddItemCount(ItemList.ASTRAGALUS, 4);
	}

	private void _Initialized()
	{
		this.fields = TutorialUtility.GetFieldsByID(new int[] { 6, 7, 5, 4, 2, 3, 1, 0 });
	}

	public override void OnTutorialStart()
	{
		this._Initialized();
	}

	public override void OnTutorialResume(int progress)
	{
		this._Initialized();
	}

	public override bool IsAbort()
	{
		// Aborts whenever move mode is active.
		return PlayerController.IsMoveModeActived();
	}
}
