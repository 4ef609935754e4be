/// <summary>
/// Closes itself when any button is released, logs its name on opening, and deactivates its
/// GameObject when closing finishes. Opened calls CheckTouch, and IsMoneyEnable returns false.
/// </summary>
public class SimpleDialog : DialogBase 
{
    #region Event
    public override void ButtonReleased( ButtonManager iButton )
	{
        switch( iButton.name ){
		default:
            UIController.CloseDialog( this.name );
			break;
		}
	}

	protected override void Open()
	{
        UnityEngine.Debug.Log( "Open " + name );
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
		gameObject.SetActive( false );
	}

	#endregion
	public override bool IsMoneyEnable () { return false; }
}
