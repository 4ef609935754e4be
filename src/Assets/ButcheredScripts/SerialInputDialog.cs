/*
 * Runs a dialog for entering a serial code. Each open sets its localised labels and clears the
 * previous input. The input button opens a keyboard. The OK button sends the typed text with
 * campaign ID 1 to WebRequest.InputSerialCode, and both callbacks return right away. Close hands
 * the dialog back to UIController.
 */
using UnityEngine;

public class SerialInputDialog : DialogBase
{
    //キャンペーン種別ID：限定アイテム登録
	const int CAMPAIGN_ADVANCED_REGISTRATION = 1;

    public TextMeshHelper m_SerialTitle;
    public TextMeshHelper m_InputSubTitle;
    public TextMeshHelper m_FailureText;

    public TextMeshHelper m_InputText;
    public TextMeshHelper m_InstructionsText;	// 注意事項

    /// <summary>
    /// Both opens the on-screen keyboard and holds the typed text that InputCheck sends.
    /// </summary>
    public Keyboard m_InputButton;

    private Keyboard m_CurrentKeyboard;

    public override void ButtonReleased(ButtonManager iButton)
    {
        switch (iButton.name)
        {
            case "CloseButton":
                UIController.CloseDialog(base.name, null);
                break;

            case "OkButton":
                InputCheck();
                break;
            case "InputButton":
                // Kept only while the keyboard is open. The callback clears it whatever the result
                // is.
                m_CurrentKeyboard = m_InputButton.GetComponent<Keyboard>();
                m_CurrentKeyboard.Open((Keyboard.RESULT result, string text) =>
                {
                    if (result == Keyboard.RESULT.SUCCESS)
                    {
                    }
                    m_CurrentKeyboard = null;
                });
                break;

        }
    }

    protected override void StartOpen()
    {
        SetText();
        // Clears the text from a previous open so an old code is not sent again.
        m_InputButton.Clear();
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

    private void SetText()
    {
        // Each label is filled from a localisation key.
        m_SerialTitle.SetTextByKeyString("INPUT_SERIAL_TITLE", true, string.Empty);
        m_InputSubTitle.SetTextByKeyString("INPUT_SERIAL_SUBTITLE", true, string.Empty);
        m_InputText.SetTextByKeyString("INPUT", true, string.Empty);
        m_InstructionsText.SetTextByKeyString("INPUT_SERIAL_ATTENTION", true, string.Empty);
    }

    private void InputCheck()
    {
        // Sends whatever text the keyboard holds, including an empty one, because nothing here
        // checks it first.
        WebRequest.sInstance.InputSerialCode(CAMPAIGN_ADVANCED_REGISTRATION, m_InputButton.GetText(), 
            () =>
            {
                return;
            } , () =>
            {
                return;
            }
            );
    }
    
    private void InputSccess()
    {
    }
    
    public override bool IsMoneyEnable()
    {
        return false;
    }
}
