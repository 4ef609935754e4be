/*
 * Teaches harvesting the initial fields: the fields matching INIT_FIELD_ID are cached on start or
 * resume, and the FIELD step points an arrow and a ghost hand at the first ready field. Each
 * harvest of one of those fields during FIELD advances to GOTO_FIELD, which loops straight back to
 * FIELD to pick the next ready field, until none is ready.
 */
using System;
using UnityEngine;

public class Tutorial_Cut : TutorialBase2<Tutorial_Cut>
{
	enum StateList
	{
		MSG0,
		MOVE,
		FIELD,
		GOTO_FIELD,
		WAIT_AND_QUIT,
	}
	
	FieldManager[] fields;

	public void MSG0()
	{
		OpenDialog(
			"CUTTUTORIALTITLE1",
			"CUTTUTORIALCOMMENT1",
			line.Controller.m_animeCutPrefab,
			"Tutorial_Cut",
			true
		);
	}

	public void MOVE()
	{
		MoveCamera( fields[0].transform.position, -1f );
		NextTutorial();
	}
	
	public void FIELD()
	{
		_ShowArrowOnField();
	}
	
	public void GOTO_FIELD()
	{
		MoveTutorial( (int)StateList.FIELD );
	}
	
	public void WAIT_AND_QUIT()
	{
		SaveProgress();
		NextTutorial(2f);
	}

	
	private void _ShowArrowOnField()
	{
		for( int i = 0; i < fields.Length; i++ )
		{
			FieldManager field = fields[i];
			if( field.m_State != FieldManager.FieldState.FINISH ) continue;
			
			ActiveArrowOnField( field.transform );
			ActiveGhostHand( field.transform.position, "GhostHandCut" );
			return;
		}
		// No field is left in the FINISH state, so the hand is hidden and the run moves to
		// WAIT_AND_QUIT.
		DeactiveGhostHand();
		
		MoveTutorial( (int)StateList.WAIT_AND_QUIT );
	}
	
	
	public override void OnHarvest( FieldManager field )
	{
		int id = field.m_FieldId;
		int index = Array.IndexOf( TutorialBase.INIT_FIELD_ID, id );
		// Harvests of fields outside the initial set are ignored.
		if( index == -1 ) return;
		
		if( Progress == (int)StateList.FIELD )
		{
			NextTutorial();
		}
	}
	
	
	public static void DebugSkip()
	{
		PlayerController.AddItemCount( ItemList.WHEAT, 8 );
	}
	
	public override bool IsAbort()
	{
		// 卵を入手しちゃったら強制終了
		return PlayerController.GetItemCount( ItemList.EGG ) >= 3;
	}
	
	
	public override void OnTutorialStart() { _Initialize(); }
	public override void OnTutorialResume( int progress ) { _Initialize(); }
	private void _Initialize()
	{
		fields = TutorialUtility.GetFieldsByID( INIT_FIELD_ID );
	}
}
