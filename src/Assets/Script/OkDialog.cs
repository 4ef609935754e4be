/*
 * Message dialog with a close button. An optional action set by SetAction runs after the dialog
 * hides in FinishClose.
 */
using UnityEngine;


public class OkDialog : DialogBase
{
	public TextMeshHelper Text;

	System.Action action;

    public void SetMessage(string message, bool autoLineFeed)
    {
        Text.text = autoLineFeed ? AutoLineFeed(message) : message;
    }

	public void SetAction(System.Action act)
	{
		action = act;
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":

				UIController.CloseDialog( this.name, null);
				break;

			default:
				break;
		}
	}

    protected override void Open()
    {
    }

    protected override void FinishOpen()
    {
    }

    protected override void Opened()
    {
		CheckTouch();
	}

	protected override void StartClose()
    {
    }

    protected override void Close()
    {
    }

	protected override void FinishClose()
	{
		gameObject.SetActive(false);

		if (null != action)
		{
			action();
		}
	}

	/// <summary>
	/// Inserts a newline every 12 characters in Japanese and every 24 in other languages, counting
	/// earlier inserted newlines in the offset. Japanese text of 30 characters gets breaks at 12
	/// and 25, then stops because 38 exceeds the new length of 32. If the length equals an
	/// insertion point, a trailing newline is added.
	/// </summary>
	string AutoLineFeed(string text)
	{
		int charaNum = 12;
		int count = 1;
		string inChar = "\n";
		if( Property.LanguageIndex != Property.LANGUAGES.JA )
		{
			charaNum *= 2;
		}

		while( true )
		{
			int checkNum = charaNum * count + ( count - 1 ) * inChar.Length;
			if( text.Length >= checkNum )
			{
				text = text.Insert( checkNum, inChar );
			}
			else
			{
				break;
			}
		
			++count;
		}

		return text;
	}
	
    public override bool IsMoneyEnable()
    {
		return false;
	}
}
