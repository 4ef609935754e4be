/*
 * Drives an account registration dialog built from six sibling panels, and each UISet method
 * leaves exactly one of them active. On opening, the dialog either shows the encourage panel when
 * the static flag is set, or asks the server for the account status and lets ScondStart choose the
 * panel. ScondStart picks the first-choice panel, or the registered panel for a user type "3"
 * account. Button releases are routed by GameObject name: input buttons open their Keyboard,
 * question buttons set the pulldown choice, and entry and password buttons validate the fields
 * before calling the server. Fields such as m_Email are filled either from the server status or
 * from the keyboards just before validation.
 */
using System;
using UnityEngine;

public class AdvancedDialog : DialogBase {
	
	/// <summary>
	/// Holds the keyboard opened most recently. It is set just before Open and reset to null when
	/// that keyboard reports its result.
	/// </summary>
	Keyboard m_CurrentKeyboard;
	public Keyboard m_MailInputButton;
	public Keyboard m_PassWordInputButton;
	public Keyboard m_RePassWordInputButton;

	public Keyboard m_QuestionAnswerInputButton;


	public GameObject m_First;
	public GameObject m_Encourage;
	public GameObject m_NyankoEntry;
	public GameObject m_GoogleEntry;
	public GameObject m_NyankoRegistered;
	public GameObject m_ChangePassword;


	public string m_Email;
	public string m_Password;
	public string m_ConfirmPassword;
	public string m_SecretQuestionType;
	public string m_SecretQuestionAnswer;
	public string m_UserType;

	/// <summary>
	/// Static, so it keeps its value between openings and between dialog instances. When it is
	/// true, the next StartOpen shows the encourage panel without a server request, and
	/// EncourageUISet then clears it.
	/// </summary>
	public static bool m_EncourageFlag;


	/// <summary>
	/// Heights for m_QuestionButton: index 0 (250) while the question pulldown is open, and index 1
	/// (35) after it closes.
	/// </summary>
	private readonly float[] m_BorderVal = {
		250.0f,
		35.0f
	};

	public TextMeshHelper m_QuestionText;

	public GameObject m_Questions;

	public exSpriteBorder m_QuestionButton;

	/// <summary>
	/// Index of the chosen secret question, 0 to 3 for Question1 to Question4. NyankoEntryUISet
	/// sets it to -1 to mean no choice, and AdvancedCheck rejects that value through its string
	/// form "-1".
	/// </summary>
	private int m_QuestionsNum;


	public Keyboard m_NewPassWordInputButton;
	public Keyboard m_OldPassWordInputButton;
	public Keyboard m_ChangePasswordRePassWordInputButton;

	public TextMeshHelper m_RegisteredMailAddressTitleTextText;




	//DIALOG OPEN
	protected override void StartOpen()
	{

		//テキストの適応
		TextSet ();
		
		// Hide every panel first, so nothing from an earlier opening stays visible while the
		// status request is pending.
		m_First.SetActive (false);
		m_Encourage.SetActive (false);
		m_NyankoEntry.SetActive (false);
		m_GoogleEntry.SetActive (false);
		m_NyankoRegistered.SetActive (false);
		m_ChangePassword.SetActive (false);

		if (m_EncourageFlag) {
			EncourageUISet ();
			return;
			} else {
			// The status arrives asynchronously, and ScondStart picks the panel only when the
			// callback runs, so until then no panel is active.
			WebRequest.sInstance.GetAdvancedStatus((AdvancedModel advancedModel) => {

				//投げる情報
				ScondStart(advancedModel);
			},true);
		}
	}


	protected override void Open()
	{
	
	}

	protected override void FinishOpen()
	{
	
	}

	protected override void Opened() {
		CheckTouch ();

	}



	//DIALOG CLOSE
	protected override void StartClose()
	{
	
	}

	protected override void Close()
	{
	
	}

	protected override void FinishClose()
	{
	// Deactivate the dialog object once closing finishes; StartOpen rebuilds the panel state on
	// the next open.
	gameObject.SetActive(false);

	}


	
	//===========================================================================
	// Button Control
	//===========================================================================
	public override void ButtonReleased(ButtonManager iButton) {
	
	// Cases match the released button's GameObject name, so renaming an object in the scene
	// disconnects its handler without any error. Names with no matching case are ignored.
	switch (iButton.name) {
		
			case "CloseButton":
			UIController.CloseDialog(name, (Action)null);
			break;

			case "NyankoEntryButton":
			NyankoEntryUISet();
			break;

			case "GoogleEntryButton":
			GoogleEntryUISet();
			break;

			//================================

			case "MailInputButton":
			// The typed text is not copied into a field here; AdvancedCheck reads it back later
			// with GetText, so the text stays in the keyboard until NyankoEntryUISet clears it.
			m_CurrentKeyboard = m_MailInputButton.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)	{
				if (result == Keyboard.RESULT.SUCCESS) {
				}
				m_CurrentKeyboard = null;
			});
			break;

			case "PassWordInputButton":
			m_CurrentKeyboard = m_PassWordInputButton.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text) {
				if (result == Keyboard.RESULT.SUCCESS) {
				}
				m_CurrentKeyboard = null;
			});
			break;

			case "RePassWordInputButton":
			m_CurrentKeyboard = m_RePassWordInputButton.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)	{
				if (result == Keyboard.RESULT.SUCCESS) {
				}
				m_CurrentKeyboard = null;
			});
			break;

			//===========================================


			case "QuestionButton":
			// Opens the four-choice question list; picking Question1 to Question4 closes it again
			// through PulldownOff.
			PulldownOn();
			break;


			case "QuestionAnswerInputButton":
			m_CurrentKeyboard = m_QuestionAnswerInputButton.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text) {
				if (result == Keyboard.RESULT.SUCCESS) {
				}
				m_CurrentKeyboard = null;
			});
			break;


			//========================

			case "Question1":
			// Stores the zero-based index that AdvancedCheck sends as the secret question type,
			// and shows the matching question text on the pulldown button.
			m_QuestionsNum = 0;
			m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q1", true, string.Empty);
			PulldownOff();
			break;

			case "Question2":
			m_QuestionsNum = 1;
			m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q2", true, string.Empty);
			PulldownOff();
			break;

			case "Question3":
			m_QuestionsNum = 2;
			m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q3", true, string.Empty);
			PulldownOff();
			break;

			case "Question4":
			m_QuestionsNum = 3;
			m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_Q4", true, string.Empty);
			PulldownOff();
			break;


			case "EntryButton":
			AdvancedCheck();
			break;

			case "ChangePasswordButton":
			ChangePassWordUISet();
			break;

			case "ChangeSecretQuestionButton":
			ChangeSecretQuestionUISet();
			break;


			//=======================================


			case "OldPassWordInputButton":
			// Same pattern as the registration inputs: CheckChangePassWord reads these three
			// keyboards with GetText when the register button is released.
			m_CurrentKeyboard = m_OldPassWordInputButton.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text) {
				if (result == Keyboard.RESULT.SUCCESS) {
				}
				m_CurrentKeyboard = null;
			});
			break;

			case "NewPassWordInputButton":
			m_CurrentKeyboard = m_NewPassWordInputButton.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)	{
				if (result == Keyboard.RESULT.SUCCESS) {
				}
				m_CurrentKeyboard = null;
			});
			break;

			case "ChangePasswordRePassWordInputButton":
			m_CurrentKeyboard = m_ChangePasswordRePassWordInputButton.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open(delegate(Keyboard.RESULT result, string text)	{
				if (result == Keyboard.RESULT.SUCCESS) {
				}
				m_CurrentKeyboard = null;
			});
			break;

			// The case string must match the scene object's name exactly as it is written here.
			case "RegistrerPassWordButton":
			CheckChangePassWord();
			break;

			// From the encourage panel, the user moves on to the first-choice panel.
			case "EncourageEntryButton":
			FirstUISet();
			break;


		}
	}





	//移動=============================================================================





	public void ScondStart(AdvancedModel result) {
		
		//ユーザーデータがnullか
		if (result.guestUser != null) {
			//登録されている時
			SetAdvansdState(result);

			// A non-null guestUser is treated as an existing registration, so the local advanced
			// flag is stored as true as well.
			PrefsAccessor.SetAdvanced(true);

			} else {
			//登録されてない時
			FirstUISet();
		}
	}






	//First画面の設定
	public void FirstUISet() {
		
		m_First.SetActive(true);
		m_Encourage.SetActive(false);
		m_NyankoEntry.SetActive(false);
		m_GoogleEntry.SetActive(false);
		m_NyankoRegistered.SetActive(false);
		m_ChangePassword.SetActive(false);
	}



	//誘導画面の設定
	public void EncourageUISet() {

		m_First.SetActive(false);
		m_Encourage.SetActive(true);
		m_NyankoEntry.SetActive(false);
		m_GoogleEntry.SetActive(false);
		m_NyankoRegistered.SetActive(false);
		m_ChangePassword.SetActive(false);

		// Clearing the static flag means the encourage panel appears only for the one opening that
		// found it set.
		m_EncourageFlag = false;
	}

	//にゃんこID登録入力画面
	public void NyankoEntryUISet() {
		
		m_First.SetActive(false);
		m_Encourage.SetActive(false);
		m_NyankoEntry.SetActive(true);
		m_GoogleEntry.SetActive(false);
		m_NyankoRegistered.SetActive(false);
		m_ChangePassword.SetActive(false);

		// Empty every field and the question label, so a new registration starts blank; -1 then
		// marks that no question has been chosen.
		m_MailInputButton.Clear();
		m_PassWordInputButton.Clear();
		m_RePassWordInputButton.Clear();
		m_QuestionText.SetText(string.Empty);
		m_QuestionAnswerInputButton.Clear();

		m_QuestionsNum = -1;


	}

	//にゃんこID登録された時
	public void NyankoRegisteredUISet() {
		

		// Shows the email that SetAdvansdState copied from the server status.
		m_RegisteredMailAddressTitleTextText.SetText(m_Email);


		m_First.SetActive(false);
		m_Encourage.SetActive(false);
		m_NyankoEntry.SetActive(false);
		m_GoogleEntry.SetActive(false);
		m_NyankoRegistered.SetActive(true);
		m_ChangePassword.SetActive(false);
	

	}

	//パスワード変更の時
	public void ChangePassWordUISet() {

		m_First.SetActive(false);
		m_Encourage.SetActive(false);
		m_NyankoEntry.SetActive(false);
		m_GoogleEntry.SetActive(false);
		m_NyankoRegistered.SetActive(false);
		m_ChangePassword.SetActive(true);

		// Clears all three password keyboards, so CheckChangePassWord never sees earlier input.
		m_NewPassWordInputButton.Clear();
		m_OldPassWordInputButton.Clear();
		m_ChangePasswordRePassWordInputButton.Clear();



	}

	//秘密の質問を変更する時
	public void ChangeSecretQuestionUISet() {

		m_First.SetActive(false);
		m_Encourage.SetActive(false);
		m_NyankoEntry.SetActive(false);
		m_GoogleEntry.SetActive(false);
		m_NyankoRegistered.SetActive(false);
		// Activates the same panel as ChangePassWordUISet, but leaves its password fields as they
		// are.
		m_ChangePassword.SetActive(true);
	

	}


	//Google登録画面の設定
	public void GoogleEntryUISet() {

		m_First.SetActive(false);
		m_Encourage.SetActive(false);
		m_NyankoEntry.SetActive(false);
		m_GoogleEntry.SetActive(true);
		m_NyankoRegistered.SetActive(false);
		m_ChangePassword.SetActive(false);
	}

	public void TextSet() {
	}



	//ダイアログの選択肢の画面の処理
	public void PulldownOn() {
	
		Debug.Log("pulldown");
		// Shows the question list and replaces the button label with a prompt until a question is
		// picked.
		m_Questions.SetActive(true);

		m_QuestionText.SetTextByKeyString("ADVANCED_SECRET_TITLE_2", true, string.Empty);

			// The sprite border needs a render camera: inside the game scene it uses the UI
			// camera, otherwise the camera on the object named "TitleCamera", which must exist in
			// that scene.
			var camera = null as Camera;
			if (GameController.IsInGameScene()) {
				camera = UIController.sInstance.m_UICamera;
			} else {
				camera = GameObject.Find("TitleCamera").camera;
			}
		
		m_QuestionButton.renderCamera = camera;
		//画像の拡張
		m_QuestionButton.height = m_BorderVal[0];



	
	}
	//ダイアログの選択肢の画面の処理
	public void PulldownOff() {
	
		m_Questions.SetActive(false);
		// Shrink the button back to its collapsed height after a choice.
		m_QuestionButton.height = m_BorderVal[1];
	}




	//ニャンこID作成ボタンの処理

	public void AdvancedCheck() {
	
		// All inputs are read at the moment of the tap; after a failed check the fields keep these
		// values until the next tap.
		m_Email = m_MailInputButton.GetText();
		m_Password = m_PassWordInputButton.GetText();
		m_ConfirmPassword = m_RePassWordInputButton.GetText();
		m_SecretQuestionType = m_QuestionsNum.ToString();
		m_SecretQuestionAnswer = m_QuestionAnswerInputButton.GetText();


		
		Debug.Log("email:" + m_Email);
		Debug.Log("secretQuestionType:" + m_SecretQuestionType);



		// Checks run in a fixed order and stop at the first failure, which shows one OK dialog
		// with that rule's message key. For example, an email that passes both email checks
		// combined with the password "abc12" stops at the length check.
		if (string.IsNullOrEmpty(m_Email)) {
			StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_MAIL", false, true), null, null, false));
			return;
		}

		if (!GameController.isAtMarkCheck(m_Email)) {
			StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_MAIL", false, true), null, null, false));
			return;
		}

		if (string.IsNullOrEmpty(m_Password)) {
			StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD_0001", false, true), null, null, false));
			return;
		}

		// Six characters is the minimum: "abc12" (5 characters) fails, and "abc123" (6 characters)
		// passes.
		if (m_Password.Length < 6) {
			StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD", false, true), null, null, false));
			return;
		}

		// An exact, case-sensitive comparison with the confirmation field.
		if (m_Password != m_ConfirmPassword) {
			StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD_COMPARE", false, true), null, null, false));
			return;
		}

		// "-1" means no question has been picked since NyankoEntryUISet reset the index.
		if (m_SecretQuestionType == "-1") {
			StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_SECRET_Q", false, true), null, null, false));
			return;
		}

		if (string.IsNullOrEmpty(m_SecretQuestionAnswer)) {

			StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_SECRET_A", false, true), null, null, false));
			return;
		}

		// The account is created only when every check passes. SuccessdAction runs from the
		// callback, and no panel change happens on that path.
		GameController.CreateAdvancedAccount(m_Email, m_Password, m_ConfirmPassword, m_SecretQuestionType, m_SecretQuestionAnswer, delegate() {
			
			SuccessdAction();

		});
	
	}



	//成功したときの処理
	public void SuccessdAction() {
		
		//advanceフラグtrue
		PrefsAccessor.SetAdvanced(true);
	
		// The local advanced flag is already set before this message appears.
		StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_OK", false, true), null, null, false));

		}


//================================================================================================================================

	//登録情報をセットする
	public void SetAdvansdState(AdvancedModel result) {
	
		// Copies the account fields from the status model; guestUser is dereferenced below, and
		// ScondStart calls this only after checking that guestUser is non-null.
		m_Email = result.account.email;
		m_Password = result.account.password;
		m_SecretQuestionType = result.account.secretQuestionType.ToString();
		m_SecretQuestionAnswer = result.account.secretQuestionAnswer;
		m_UserType = result.guestUser.userType.ToString();
	
		Debug.Log("setstate");
		Debug.Log("email:" + m_Email);
		Debug.Log("secretQuestionType:" + m_SecretQuestionType);
		Debug.Log("userType:" + m_UserType);

		// User type is compared as text: "3" leads to the registered panel with the email, and the
		// "4" branch takes no action.
		if (m_UserType == "3") {

			NyankoRegisteredUISet();
			
			} else if (m_UserType == "4") {

		}
	}

	//パスワード変更ボタン
	public void CheckChangePassWord() {

		// Applies the same rules as AdvancedCheck to both the old and the new password, stopping
		// at the first failing rule.
		string old = m_OldPassWordInputButton.GetText();
		string new1 = m_NewPassWordInputButton.GetText();
		string new2 = m_ChangePasswordRePassWordInputButton.GetText();


		if (string.IsNullOrEmpty(old)) {
			StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD_0001", false, true), null, null, false));
			return;
		}
		
		if (old.Length < 6) {
			StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD", false, true), null, null, false));
			return;
		}

		if (string.IsNullOrEmpty(new1)) {
			StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD_0001", false, true), null, null, false));
			return;
		}

		if (new1.Length < 6) {
			StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD", false, true), null, null, false));
			return;
		}

		if (new1 != new2) {
			StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("ADVANCED_ERROR_PASSWORD_COMPARE", false, true), null, null, false));
			return;
		}
		

		// Both copies of the new password are sent to the server; no result callback is passed, so
		// this dialog does not change panels afterwards.
		WebRequest.sInstance.ChangeAdvancedPassWord(old, new1, new2);
	}

	public override bool IsMoneyEnable() {
		return false;
	}

}
