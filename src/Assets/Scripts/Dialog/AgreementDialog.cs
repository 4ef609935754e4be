/*
 * Consent screen: the agree button stays gray with its collider off until the check box is ticked,
 * and only then can it trigger user creation. Start also asks the server for the advanced status
 * and reveals the advanced button only when the reply's isNotOpen is false. Touch input is polled
 * every frame through BootController.
 */
using UnityEngine;


//==========================
//利用規約同意ダイアログ
//==========================
public class AgreementDialog : MonoBehaviour
{

	public TextMeshHelper m_TitleText;
	public TextMeshHelper m_AgreementText;
	public TextMeshHelper m_AgreeText;
	public TextMeshHelper m_CheckText;
	public TextMeshHelper m_AdvancedText;

	public GameObject CheckIcon;
	public exSpriteBorder AgreeButton;
	public BoxCollider AgreeButtonBoxCollider;

	

	/// <summary>
	/// Whether the consent box is ticked; Start sets it to false, and each CheckBox release toggles
	/// it.
	/// </summary>
	bool m_CheckFlag;

	public GameObject m_AdvancedButton;


	void Start ()
	{
		m_CheckFlag = false;
		CheckIcon.SetActive (false);
		AgreeButtonSet ();
		TextSet ();
		WebRequest.sInstance.GetAdvancedStatus((AdvancedModel advancedModel) => {
			//投げる情報
			AdvancedButtonCheck(advancedModel);
		},false);

	}

	void Update ()
	{
		BootController.sInstance.CheckTouch ();
	}

	public void ButtonReleased (ButtonManager iButton)
	{
		switch (iButton.name) {
		case "AgreementTextButton":

			UIController.OpenWebView ("/help/terms");

			break;

		case "AgreeButton":

			// AgreeButtonSet enables this button's collider only while the box is ticked.
			WebRequest.sInstance.CreateUserData ();

			break;

		case "CheckBox":

			m_CheckFlag = !m_CheckFlag;
			CheckIcon.SetActive (m_CheckFlag);
			// Re-applies the button color and the collider state after each toggle.
			AgreeButtonSet ();

			break;

		case "AdvancedButton":

			UIController.OpenDialog ("DialogModelChange", null);
			break;
		}
	}

	void TextSet ()
	{
		m_TitleText.SetTextByKeyString ("PROTECTION_TITLE", true, string.Empty);
		m_AgreementText.SetTextByKeyString ("TERMS_CONSENT", true, string.Empty);
		m_AgreeText.SetTextByKeyString ("TERMS_AGREE", true, string.Empty);
		m_CheckText.SetTextByKeyString ("TERMS_MESSAGE", true, string.Empty);

	}

	public void AgreeButtonSet ()
	{
		// Ticked: green (0.25, 0.8, 0.05) with the collider on. Unticked: gray with the collider
		// off.
		if (m_CheckFlag) {
			
			AgreeButton.color = new Color (0.25f, 0.8f, 0.05f, 1.0f);
			AgreeButtonBoxCollider.enabled = true;

		} else {
		
			AgreeButton.color = Color.gray;
			AgreeButtonBoxCollider.enabled = false;


		}
	}

	public void OpenAnimation ()
	{
		animation.Play ("OpenDialog");
	}

	public void CloseAnimation ()
	{
		animation.Play ("CloseDialog");
	}

public void AdvancedButtonCheck(AdvancedModel advancedModel) {
	
		// Nothing happens when isNotOpen is true, so the button keeps its scene state.
		if (!advancedModel.isNotOpen) {
		AdvancedButtonOn();
		}
	}

	public void AdvancedButtonOn() {
	
		m_AdvancedButton.SetActive(true);
	
	}

}
