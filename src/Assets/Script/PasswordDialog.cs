/*
 * Password prompt. StartOpen clears the keyboard field, and the OK button sends its text to the
 * server for checking. On success the dialog closes and runs the action from SetAction. A wrong
 * password shows an error OK dialog and leaves this one open. Both outcomes are recorded as a page
 * view and a system log entry, and a failed request opens the network error dialog.
 */
using UnityEngine;

public class PasswordDialog : DialogBase
{
	public Keyboard m_Password;

    /// <summary>
    /// Not cleared after it runs, so it stays for later successes until it is replaced.
    /// </summary>
    System.Action action;

	public void SetAction(System.Action act)
	{
		action = act;
	}

    protected override void StartOpen()
    {
		m_Password.Clear();
    }
    
	public override void ButtonReleased(ButtonManager iButton)
    {
        Debug.Log("RELEASED BUTTON : " + iButton.name);
        
		switch(iButton.name)
        {
			case "CloseButton":

				UIController.CloseDialog( this.name, null);
				break;

			case "InputPassword":

				// The keyboard result is not acted on here; the text is read from m_Password when
				// OK is pressed.
				m_Password.Open((Keyboard.RESULT result, string text) =>
				{
					if(result == Keyboard.RESULT.SUCCESS)
					{
					}
				});
				break;

			case "OKButton":

				CheckPassword();
				break;

            default:

                break;
        }
    }
    
	private void CheckPassword()
	{
        Singleton<HTTPRequest2>.I.RequestAPI<UserSettingCheckPasswordModel>(
            "/usersetting/checkpassword",
            HTTP.MakePostParams2("nowpassword", m_Password.GetText()), 
            (UserSettingCheckPasswordModel result) => {
                Debug.Log("result:" + result);
                // Only an exact "OK" status counts as success.
                if(result.status.CompareTo("OK") == 0)
                {
                    Native.TrackPageView("/InputPasswordSccess");
                    WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson((int) Consts.LogCategoryIDs.SYSTEM, 0, 0, "/InputPasswordSccess") + "]");
                    CheckSuccess();
                }
                else
                {
                    UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("SAFETY_ERROR_PASSWORD_COMPARE"));
                    Native.TrackPageView("/InputPasswordFailure");
                    WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson((int) Consts.LogCategoryIDs.SYSTEM, 0, 0, "/InputPasswordFailure") + "]");
                }
            },
            () => {
                UIController.OpenNetworkErrorDialog();
            }
        );
	}

	private void CheckSuccess()
	{
		// The action runs right after the close is requested, not from FinishClose, so it may run
		// before the dialog has finished hiding.
		UIController.CloseDialog(this.name, null);

		if (action != null)
		{
			action();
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
	}
    
    public override bool IsMoneyEnable()
    {
		return false;
	}
}
