/*
 * Error dialog for failed network calls. An overload of SetErrorText fills the message line and
 * the error-code line. The callback given to SetCallback runs after the dialog is hidden in
 * FinishClose. The waiting icon animation restarts whenever the dialog finishes opening and it is
 * not already playing.
 */
using UnityEngine;

using System.Collections.Generic;

public class NetworkErrorDialog : DialogBase
{
	public TextMeshHelper m_MainText;
	public TextMeshHelper m_ErrorCordText;
	public exSpriteAnimation m_IconAnimation;
	System.Action m_Callback;
    private const string IconAnimationName = "waitflont";

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
			case "CloseButton":
				UIController.CloseDialog(this.name, null);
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

		if(!m_IconAnimation.IsPlaying(IconAnimationName))
		{
			m_IconAnimation.Play(IconAnimationName);
		}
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

		// The callback is kept rather than cleared, so it runs again on a later close unless
		// SetCallback replaces it.
		if(null != m_Callback)
			m_Callback();
	}

    /// <summary>
    /// Index 1 holds the message and index 0 the code. A null list or a null entry falls back to
    /// the fatal-error text and code 1001.
    /// </summary>
    public void SetErrorText(List<string> errorLog = null)
    {
		if( errorLog == null || errorLog[ 1 ] == null )
		{
			m_MainText.SetTextByKeyString( "NETWORK_ERROR_FATAL" );
		}
		else
		{
			// Server messages carry escaped line breaks, and AutoLineFeed turns them into real
			// ones.
			m_MainText.SetText( AutoLineFeed( errorLog[ 1 ] ) );
		}

		if( errorLog == null || errorLog[ 0 ] == null )
		{
			m_ErrorCordText.SetText( GameString.GetString( "NETWORK_ERRORCODE" ) + "1001" );
		}
		else
		{
			m_ErrorCordText.SetText( GameString.GetString( "NETWORK_ERRORCODE" ) + errorLog[ 0 ] );
		}
    }

    /// <summary>
    /// Plain-text variant: a null message becomes empty, and the code line is always cleared.
    /// </summary>
    public void SetErrorText(string errorText)
    {
        if (errorText != null)
        {
            m_MainText.SetText(errorText);
        }
        else
        {
            m_MainText.SetText( string.Empty );
        }

        m_ErrorCordText.SetText(string.Empty);
    }

    public void SetCallback(System.Action callback)
    {
        m_Callback = callback;
    }

	/// <summary>
	/// Splits on the four-character text backslash, r, backslash, n and rejoins with a real
	/// newline, so the literal text A\r\nB becomes two lines.
	/// </summary>
	string AutoLineFeed( string text )
	{
		string[] resultList = text.Split( new string[] { "\\r\\n" }, System.StringSplitOptions.None );
		string result = string.Empty;
		result = string.Join( "\n", resultList );

		return result;
	}
    public override bool IsMoneyEnable()
    {
		return false;
	}
}
