/*
 * Leads the player to collect the first egg. SKIP quits if an egg is already owned, and jumps to
 * SHOW_ARROW if the coop already has an item ready; otherwise the run waits in WAIT until OnGrowth
 * reports a chicken.
 */
using System;
using UnityEngine;

public class Tutorial_EggComplete : TutorialBase2<Tutorial_EggComplete>
{
	enum StateList
	{
		SKIP,
		WAIT,
		SHOW_ARROW,
	}
	
	public void SKIP()
	{
		if( PlayerController.GetItemCount( ItemList.EGG ) > 0 ) { QuitTutorial(); return; }
		
		Transform coop = TutorialUtility.GetChickenCoop();
		DomesticAnimalManager manager = coop.GetComponent<DomesticAnimalManager>();
		if( manager.HasCompletionItem ) { MoveTutorial( (int)StateList.SHOW_ARROW ); return; }
		
		NextTutorial();
	}
	
	public void WAIT()
	{
		
	}
	
	public void SHOW_ARROW()
	{
		SaveProgress();
		
		Transform coop = TutorialUtility.GetChickenCoop();
		MoveCamera( coop.position + Vector3.up * 3f, 6f );
		// The arrow stays over the coop until IsAbort sees an egg in the item count.
		ActiveGameArrow( coop.transform.position + Vector3.up * 3f );
	}
	
	
	public override void OnGrowth( AnimalManager animal )
	{
		if( animal.m_AnimalType != AnimalManager.AnimalType.CHICKEN ) return;
		if( Progress == (int)StateList.WAIT )
		{
			NextTutorial();
		}
	}
	
	//チュートリアルを中止するか？
	public override bool IsAbort()
	{
		return PlayerController.GetItemCount(ItemList.EGG) > 0;
	}
}
