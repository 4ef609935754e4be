/*
 * Guides feeding every bee near the apiary: the bees and the apiary are cached on start or resume,
 * then arrows lead from the apiary to its popup item and to each unfed bee until all are fed.
 * OnFeed and OnPopUpOpen move Progress between BEE1, BEE2 and BEE3 from outside the step methods,
 * and IsAbort ends the run once any honey is owned.
 */
using System;
using UnityEngine;
using static Tutorial;

public class Tutorial_Bee : TutorialBase2<Tutorial_Bee>
{
	public enum StateList
	{
		SKIP0,
		MSG0,
		BEE0,
		BEE1,
		BEE2,
		BEE3,
		WAIT0,
		MSG1,
		WAIT1,
		MSG2,
	}
	
	Transform apiary;
	
	AnimalManager[] bees;
	public override void OnTutorialStart()	{ _Initialize(); }
	public override void OnTutorialResume( int progress )	{ _Initialize(); }
	/// <summary>
	/// Runs on resume as well as on start, since SKIP0 and the later steps read bees and apiary.
	/// </summary>
	private void _Initialize()
	{
		Transform[] inTransforms = TutorialUtility.GetBee();
		this.bees = Array.ConvertAll( inTransforms, trans => trans.GetComponent<AnimalManager>() );
		this.apiary = TutorialUtility.GetApiary();
	}
	
	public void SKIP0()
	{
		// With no bees, or with all of them already fed, there is nothing left to teach.
		if( bees.Length == 0 ) { QuitTutorial(); return; }
		if( _GetFeedCount() == bees.Length ) { QuitTutorial(); return; }
		
		NextTutorial( 2f );
	}
	
	public void MSG0()
	{
		OpenDialog(
			"BEEFEEDTUTORIALTITLE1",
			"BEEFEEDTUTORIALCOMMENT1",
			line.Controller.m_animeBeekeepingPrefab,
			"Tutorial_Beekeeping",
			true
		);
	}

	public void BEE0()
	{
		SaveProgress();
	
		if( _GetFeedCount() == bees.Length ) { QuitTutorial(); return; }
		
		MoveCamera( apiary.position + Vector3.up * 3f, 6f );
		ActiveArrowAndWaitPopupOpen( PopupType.ANIMAL, apiary.transform, Vector3.up * 3f );
	}
	
	public void BEE1()
	{
		if( _GetFeedCount() == bees.Length ) { QuitTutorial(); return; }
		
		ActiveArrowOnPopupItemAndWait( PopupType.ANIMAL, "UI" );
	}
	
	public void BEE2()
	{
		for( int i = 0; i < bees.Length; i++ )
		{
			// Only the first bee still in the NONE state gets the arrow.
			if( bees[i].m_State != AnimalManager.AnimalState.NONE ) continue;
			
			ActiveGameArrow( bees[i].transform.position + Vector3.up * 3f );
			break;
		}
	}
	
	public void BEE3()
	{
		// With 3 bees and 2 fed, the count is 2, so PrevTutorial is called and the arrow points at
		// the remaining bee.
		if( _GetFeedCount() == bees.Length ) { NextTutorial(); return; }
		
		PrevTutorial();
	}

	public void WAIT0()
	{
		NextTutorial( 3f );
		SaveProgress();
	}
	
	public void MSG1()
	{
		OpenDialog(
			"BEETUTORIALTITLE1",
			"BEETUTORIALCOMMENT1",
			line.Controller.m_bee2Prefab
		);
	}
	
	public void WAIT1()
	{
		NextTutorial( 3f );
		SaveProgress();
	}
	
	public void MSG2()
	{
		SaveProgress();
		Speech( SpeechCatType.AKINDO, 7 );
	}
	
	public override void OnFeed( AnimalManager animal )
	{
		base.OnFeed( animal );
		if( bees == null ) return;
		
		if( Progress == (int)StateList.BEE2 )
		{
			NextTutorial();
		}
	}
	
	public override void OnPopUpOpen( PopupType type, string name )
	{
		base.OnPopUpOpen( type, name );
		if( type == PopupType.ANIMAL )
		{
			if( name == "BEE" || name == "APIARY" )
			{
				// Reopening the bee or apiary popup during BEE2 sends the run back to BEE1, so the
				// arrow points at the popup item again.
				if( Progress == (int)StateList.BEE2 )
				{
					MoveTutorial( (int)StateList.BEE1 );
				}
			}
		}
	}
	
	public override bool IsAbort()
	{
		// チュートリアル中に蜂蜜が手に入っていたら強制終了する
		return PlayerController.GetItemCount(ItemList.HONEY) > 0;
	}
	
	private int _GetFeedCount()
	{
		int count = 0;
		foreach( AnimalManager m in bees )
		{
			if( m.m_State != AnimalManager.AnimalState.NONE )
				count ++;
		}
		return count;
	}
}
