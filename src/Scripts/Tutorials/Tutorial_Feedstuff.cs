/*
 * Teaches feeding the chickens in the coop. The coop, the chickens and their AnimalManagers are
 * cached on start or resume, then arrows lead from the coop to its popup item and to each unfed
 * chicken. OnFeed and FEED_END loop back to FEED until every chicken counts as fed, after which
 * the EGG dialog and a speech follow. IsAbort ends the run at two eggs.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_Feedstuff : TutorialBase2<Tutorial_Feedstuff>
{
	enum StateList
	{
		START,
		MSG0,
		MSG1,
		COOP,
		WHEAT_POPUP,
		FEED,
		FEED_END,
		WAIT0,
		MSG2,
		WAIT1,
		MSG3,
	}

	private Transform coop;
	private Transform[] chickens;
	private AnimalManager[] managers;
	
	public Tutorial_Feedstuff() {}

	public void START()
	{
		int count = _GetFeedCount();
		// 8 is the index of MSG2, so a coop that is already fully fed skips straight to the egg
		// explanation.
		if( count == chickens.Length ) { MoveTutorial(8); return; }
		
		NextTutorial();
	}
	
	public void MSG0()
	{
		SaveProgress();
		Speech( SpeechCatType.CAT, 3 );
	}

	public void MSG1()
	{
		OpenDialog(
			"FEEDTUTORIALTITLE1",
			"FEEDTUTORIALCOMMENT1",
			line.Controller.m_animeFeedstuffPrefab,
			"Tutorial_Feedstuff",
			true
		);
	}

	public void COOP()
	{
		// ペットが全部餌やり済みならスキップ
		if ( _GetFeedCount() == chickens.Length)
		{
			MoveTutorial(8);
		}
		else
		{
			// コープ紹介
			MoveCamera( coop.position + Vector3.up * 3f, 6f );
			ActiveArrowAndWaitPopupOpen( PopupType.ANIMAL, coop.transform, new Vector3(0,3f,-5) );
			ActiveGhostHand( coop.position + Vector3.up * 3f, "GhostTap" );
		}
		
	}

	public void WHEAT_POPUP()
	{
		ActiveArrowOnPopupItemAndWait( PopupType.ANIMAL, "UI" );
		ActiveGhostHand( coop.position + Vector3.up * 3f, "GhostHandSeedAnimal" );
	}

	public void FEED()
	{
		for( int i = 0; i < chickens.Length; i++ )
		{
			// managers[i] belongs to chickens[i], so the arrow goes to the first chicken whose
			// manager is still in the NONE state.
			if( managers[i].m_State != AnimalManager.AnimalState.NONE ) continue;
			
			ActiveGameArrow( chickens[i].transform, Vector3.up * 3f );
			return;
		}
		DeactiveGhostHand();
		NextTutorial();
	}

	public void FEED_END()
	{
		SaveProgress();
		
		int count = _GetFeedCount();
		// If all are fed, the run goes on to WAIT0; otherwise it returns to FEED, which points at
		// the next unfed chicken.
		if( count == chickens.Length ) { NextTutorial(); DeactiveGhostHand(); }
		else { MoveTutorial( (int)StateList.FEED ); }
	}

	public void WAIT0()
	{
		SaveProgress();
		NextTutorial( 1f );
	}
	
	public void MSG2()
	{
		OpenDialog(
			"EGGTUTORIALTITLE1",
			"EGGTUTORIALCOMMENT1",
			line.Controller.m_feedstuff2Prefab
		);
	}

	public void WAIT1()
	{
		SaveProgress();
		NextTutorial( 2f );
	}

	public void MSG3()
	{
		Speech( SpeechCatType.CAT, 4 );
	}
	
	public override void OnFeed( AnimalManager animal )
	{
		base.OnFeed( animal );
		if(
			animal.m_AnimalType == AnimalManager.AnimalType.CHICKEN &&
			(int)StateList.COOP <= Progress && Progress <= (int)StateList.FEED
		)
		{
			// Feeding any chicken from COOP through FEED jumps to FEED_END, which decides whether
			// more feeding is needed.
			MoveTutorial( (int)StateList.FEED_END );
		}
	}

	private int _GetFeedCount()
	{
		int count = 0;
		foreach( AnimalManager m in managers )
		{
			// Only GROWING and FINISH count as fed here, while FEED's arrow skips every chicken
			// whose state is not NONE.
			if( m.m_State == AnimalManager.AnimalState.GROWING || m.m_State == AnimalManager.AnimalState.FINISH ) count ++;
		}
		return count;
	}

	//チュートリアルを中止するか？
	public override bool IsAbort()
	{
		return PlayerController.GetItemCount(ItemList.EGG) >= 2;
	}
	
	
	public override void OnTutorialStart() { _Initialize(); }
	public override void OnTutorialResume( int progress ) { _Initialize(); }
	private void _Initialize()
	{
		coop = TutorialUtility.GetChickenCoop();
		chickens = TutorialUtility.GetChickensInCoop();
		managers = new AnimalManager[ chickens.Length ];
		
		// Swaps the first two chickens, so the arrow order starts with the second entry that
		// GetChickensInCoop returned; this needs at least two chickens.
		Transform t = chickens[0];
		chickens[0] = chickens[1];
		chickens[1] = t;
		
		for( int i = 0; i < chickens.Length; i++ )
		{
			managers[i] = chickens[i].gameObject.GetComponent<AnimalManager>();
		}
	}
	
	public override void OnTutorialQuit()
	{
		base.OnTutorialQuit();
		DeactiveGhostHand();
	}
	
	public static void DebugSkip()
	{
		// Three eggs meet IsAbort's threshold of two.
		PlayerController.AddItemCount( ItemList.EGG, 3 );
	}
}
