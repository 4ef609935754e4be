/*
 * Two one-state tutorials that each show a single cat speech, with speech ids 5 and 10.
 */
using UnityEngine;
using ex2D;

public class Tutorial_Speech5 : TutorialBase2<Tutorial_Speech5>
{
	private enum StateList
	{
		MSG0,
	}

	public void MSG0()
	{
		Speech(Tutorial.SpeechCatType.CAT, 5);
	}
}

public class Tutorial_Speech6 : TutorialBase2<Tutorial_Speech6>
{
	private enum StateList
	{
		MSG0,
	}

	public void MSG0()
	{
		Speech(Tutorial.SpeechCatType.CAT, 10);
	}
}
