/*
 * No-connection dialog. StartOpen sets its texts from string keys, and SetDialog chooses which one
 * of three feature panels (ruby, login bonus or Twitter) is visible. Closing clears both tutorial
 * pause flags before hiding the dialog.
 */
using UnityEngine;


public class NetworkNoConnectionDialog : DialogBase
{
	public TextMeshHelper m_MainText;

	public GameObject m_RubyObject;
	public GameObject m_LoginBonusObject;
	public GameObject m_TwitterObject;

	public TextMeshHelper m_RubyText;
	public TextMeshHelper m_LoginBonusText;
	public TextMeshHelper m_TwitterText;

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

	/// <summary>
	/// Every text is read again from its key on each open.
	/// </summary>
	protected override void StartOpen()
	{
		m_MainText.SetTextByKeyString( "NETWORK_NO_CONNECTION" );

		m_RubyText.SetTextByKeyString( "NETWORK_NO_CONNECTION_ADDRUBY" );
		m_LoginBonusText.SetTextByKeyString( "NETWORK_NO_CONNECTION_LOGINBONUS" );
		m_TwitterText.SetTextByKeyString( "NETWORK_NO_CONNECTION_TWITTER" );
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
		// 確認のためにここに出す
		TutorialLine.StopTutorial = false;
		// Both flags are cleared, so the tutorial can resume whether this dialog or the news
		// paused it.
		TutorialLine.StopTutorialByNews = false;

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Each known type turns its own panel on and the other two off. Any other string leaves the
	/// panels as they were.
	/// </summary>
	public void SetDialog( string type )
	{
		switch( type )
		{
			case "Ruby":
				m_RubyObject.SetActive( true );
				m_LoginBonusObject.SetActive( false );
				m_TwitterObject.SetActive( false );
				break;

			case "LoginBonus":
				m_RubyObject.SetActive( false );
				m_LoginBonusObject.SetActive( true );
				m_TwitterObject.SetActive( false );
				break;

			case "Twitter":
				m_RubyObject.SetActive( false );
				m_LoginBonusObject.SetActive( false );
				m_TwitterObject.SetActive( true );
				break;
		}
	}

    public override bool IsMoneyEnable()
    {
		return false;
	}
}
