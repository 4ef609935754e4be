/// <summary>
/// Single-state tutorial whose one step shows cat speech number 1.
/// </summary>
public class Tutorial_Opening : TutorialBase2<Tutorial_Opening>
{
	private enum StateList
	{
		MSG0
	}

	public void MSG0()
	{
		Speech(Tutorial.SpeechCatType.CAT, 1);
	}
}
