/*
 * Collects a birth year and month through two keyboards, checks them, and sends them to the
 * server. OK parses both texts and passes anything unparsable or out of range to InputFailure.
 * Otherwise it calls UpdateUserAge: the success callback closes this dialog and shows a
 * confirmation, and the error callback shows a network error. The year and month fields swap sides
 * depending on the language.
 */
using System;
using UnityEngine;

public class BirthDialog : DialogBase
{
	public Keyboard m_BirthYear;
	public Keyboard m_BirthMonth;

	public TextMeshHelper m_OKText;
	public TextMeshHelper m_BirthTitle;
	public TextMeshHelper m_BirthSubTitle;
	public TextMeshHelper m_FailureText;
	public TextMeshHelper m_YearText;
	public TextMeshHelper m_MonthText;

	public GameObject m_YearObject;
	public GameObject m_MonthObject;

	/// <summary>
	/// Index 0 is for Japanese and 1 for English. Japanese puts the year on the left (-140) with
	/// the month at 100; English puts the month on the left (-180) with the year at 100.
	/// </summary>
	private readonly Vector3[] m_YearObjectPosition = new Vector3[] {
		new Vector3 (-140f, -50f, -1f),
		new Vector3 (100f, -50f, -1f)
	};

	private readonly Vector3[] m_MonthObjectPosition = new Vector3[] {
		new Vector3 (100f, -50f, -1f),
		new Vector3 (-180f, -50f, -1f)
	};


	//DIALOG OPEN
	protected override void StartOpen ()
	{
		// Clear both inputs on every open, so a previous entry never carries over.
		m_BirthYear.Clear ();
		m_BirthMonth.Clear ();
		TextSet ();
		StartUISet ();
	}

	public override void ButtonReleased (ButtonManager iButton)
	{
		Debug.Log ("RELEASED BUTTON : " + iButton.name);
		switch (iButton.name) {
		case "CloseButton":
			UIController.CloseDialog (name, (Action)null);
			break;

		case "InputYear":
			m_BirthYear.Open (delegate(Keyboard.RESULT result, string text) {
				if (result == Keyboard.RESULT.SUCCESS) {
				}
			});
			break;

		case "InputMonth":
			m_BirthMonth.Open (delegate(Keyboard.RESULT result, string text) {
				if (result == Keyboard.RESULT.SUCCESS) {
				}
			});
			break;

		case "OKButton":
			SetBirthday ();
			break;
		}
	}

	/// <summary>
	/// Inclusive bounds: 1900 and 2030 pass, while 1899 and 2031 fail.
	/// </summary>
	private bool isValidYear (int year)
	{

		//年に1900未満,2031~の数字が入力されたら、不正表示

		return (1900 <= year && year <= 2030);
	}

	/// <summary>
	/// Inclusive from 1 to 12, so 0 and 13 fail.
	/// </summary>
	private bool isValidMonth (int month)
	{
		//月に1未満,12以降の数字が入力されたら、不正表示
		return (1 <= month && month <= 12);
	}

	private void SetBirthday ()
	{
		int birthYear = 0;
		int birthMonth = 0;

		// Empty or non-numeric text fails TryParse; because || short-circuits, the month is parsed
		// only after the year parses.
		if (!int.TryParse (m_BirthYear.GetText (), out birthYear) || !int.TryParse (m_BirthMonth.GetText (), out birthMonth)) {
		
			InputFailure ();
			return;
		}

		// Both values must be in range; for example, 2000 with month 13 fails on the month.
		if (!isValidYear (birthYear) || !isValidMonth (birthMonth)) {
			InputFailure ();
			return;
		}


		// Only validated values reach the server. On success this dialog closes first, then the
		// confirmation opens with this dialog passed as its DialogBase.
		WebRequest.sInstance.UpdateUserAge (birthYear, birthMonth, delegate (UserAgeUpdateBirthdayModel model) {
			UIController.CloseDialog (name, (Action)null);
			UIController.OpenOkDialogStartCoroutine (null, GameString.GetString ("PURCHASE_AGE_AUTH_OK_BODY", false, true), null, GetComponent<DialogBase> (), false);

			Native.TrackPageView("/InputBirthSccess");
			},delegate() {
		
		// A failed request leaves this dialog open with the entered values still in place.
		UIController.OpenNetworkErrorDialog(null,null);
		});
	}

	protected override void Open ()
	{

	}

	protected override void FinishOpen ()
	{

	}

	protected override void Opened ()
	{
		CheckTouch ();
	}




	protected override void StartClose ()
	{
	
	}

	protected override void Close ()
	{
	
	}

	protected override void FinishClose ()
	{
		gameObject.SetActive (false);
	}

	//テキストのセット
	private void TextSet ()
	{
		m_BirthTitle.SetTextByKeyString ("PROTECTION_TITLE", true, string.Empty);
		m_BirthSubTitle.SetTextByKeyString ("PURCHASE_AGE_AUTH_BODY", true, string.Empty);

		m_FailureText.SetTextByKeyString ("TUTORIAL_AGE_ERROR", true, string.Empty);
		m_YearText.SetTextByKeyString ("TUTORIAL_AGE_YEAR", true, string.Empty);
		m_MonthText.SetTextByKeyString ("TUTORIAL_AGE_MONTH", true, string.Empty);
		m_OKText.SetTextByKeyString ("OPTION_BTN_OK", true, string.Empty);
	}

	//言語毎のUIの変更
	private void StartUISet ()
	{
		m_FailureText.gameObject.SetActive (false);

		// Languages other than JAPAN and EN keep the positions set in the scene.
		if (Property.LanguageIndex == Property.LANGUAGES.JAPAN) {
	
			m_YearObject.transform.localPosition = m_YearObjectPosition [0];
			m_MonthObject.transform.localPosition = m_MonthObjectPosition [0];

		} else if (Property.LanguageIndex == Property.LANGUAGES.EN) {

			m_YearObject.transform.localPosition = m_YearObjectPosition [1];
			m_MonthObject.transform.localPosition = m_MonthObjectPosition [1];

		}
	
	}

	//間違った入力をしたとき
	private void InputFailure ()
	{
		// Shows the error line and clears both fields, so the user retypes both even if only one
		// was wrong.
		m_FailureText.gameObject.SetActive (true);

		m_BirthYear.Clear ();
		m_BirthMonth.Clear ();

		Native.TrackPageView("/InputBirthFailure");

		// The single log entry is wrapped in square brackets, so it is sent as a one-element list.
		WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/InputBirthFailure", null) + "]");
	}

	public override bool IsMoneyEnable ()
	{
		return false;
	}
}
