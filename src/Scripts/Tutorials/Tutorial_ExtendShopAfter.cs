/*
 * Advances with an argument of 1f, then saves progress and plays speech 15.
 */
using UnityEngine;
using static Tutorial;

public class Tutorial_ExtendShopAfter : TutorialBase2<Tutorial_ExtendShopAfter>
{
	enum StateList
	{
		DELAY,
		MSG0,
	}

	public void DELAY()
	{
		NextTutorial(1f);
	}

	public void MSG0()
	{
		SaveProgress();
		Speech(SpeechCatType.AKINDO, 15);
	}
}
