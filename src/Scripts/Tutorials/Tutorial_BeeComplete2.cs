/*
 * Waits for the "Bee" tutorial to end, then for a bee to grow, then points at the apiary until
 * honey is collected. Update polls the first wait, and OnGrowth and OnCompletionItem advance the
 * later ones.
 */
using UnityEngine;

public class Tutorial_BeeComplete2 : TutorialBase2<Tutorial_BeeComplete2>
{
	enum StateList
	{
		WAIT_START,
		START,
		WAIT_GROW,
		END,
		WAIT_AND_QUIT,
	}
	
	Transform apiary;
	
	public override void OnTutorialStart()
	{
		_SetApiary();
	}
	public override void OnTutorialResume( int progress )
	{
		_SetApiary();
	}
	private void _SetApiary()
	{
		apiary = TutorialUtility.GetApiary();
	}
	
	public void WAIT_START() {}
	protected override void Update ()
	{
		if( Progress != (int)StateList.WAIT_START ) return;
		if( TutorialController.IsTutorialEnd( "Bee" ) )
		{
			MoveTutorial( (int)StateList.START );
		}
	}
	
	public void START()
	{
		// If honey is already owned, the lesson has nothing left to show.
		if( PlayerController.GetItemCount( ItemList.HONEY ) > 0 ) { QuitTutorial(); return; }
		
		_SetApiary();
		NextTutorial();
	}
	
	public void WAIT_GROW() {}
	
	public void END()
	{
		SaveProgress();
		
		MoveCamera( apiary.position + Vector3.up * 3f, 6f );
		ActiveGameArrow( apiary.transform.position + Vector3.up * 3f );
	}
	
	public void WAIT_AND_QUIT()
	{
		SaveProgress();
		NextTutorial(3f);
	}
	
	public override void OnGrowth( AnimalManager animal )
	{
		if( animal.name == "BEE" && Progress == (int)StateList.WAIT_GROW )
		{
			NextTutorial();
		}
	}
	
	public override void OnCompletionItem( ItemList item )
	{
		if( item == ItemList.HONEY && Progress == (int)StateList.END )
		{
			NextTutorial();
		}
	}
	
	public override bool IsAbort()
	{
		// Honey has just been collected when this step is reached, so the honey check must not
		// abort the closing wait.
		if( Progress == (int)StateList.WAIT_AND_QUIT ) return false;
		return PlayerController.GetItemCount(ItemList.HONEY) >= 1;
	}
	
	
	public static void DebugSkip()
	{
		// Adding 2 honey meets IsAbort's threshold of 1 in every step except WAIT_AND_QUIT.
		PlayerController.AddItemCount( ItemList.HONEY, 2 );
	}
}
