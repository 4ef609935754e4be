/*
 * Error dialog whose only action is closing itself when CloseButton is released. Opened calls
 * CheckTouch, the other lifecycle hooks do nothing, and IsMoneyEnable returns false.
 */
using UnityEngine;

public class TextureDownloadErrorDialog : DialogBase
{
    #region Event
    public override void ButtonReleased( ButtonManager iButton )
	{
        switch( iButton.name ){
		case "CloseButton":
            UIController.CloseDialog( this.name );
			break;
		}
	}

	protected override void StartOpen()
	{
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
	}

	#endregion
	public override bool IsMoneyEnable () { return false; }
}
