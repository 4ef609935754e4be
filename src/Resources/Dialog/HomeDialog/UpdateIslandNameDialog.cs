/*
 * Lets the player type an island name or generate one, checks it, and sends it to the server as a
 * first-time registration or as a rename. Awake sets the length limit from the language, loads the
 * word lists used for random names, and recreates the static callback tables, so AddCallback works
 * only after Awake. SetUp picks sign-up mode before opening, and FinishClose resets it and clears
 * the callbacks. When the request succeeds, the static OnSuccessUpdateIslandName coroutine passes
 * the stored name to the callbacks and closes the dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class UpdateIslandNameDialog : DialogBase
{
	public delegate void OnCloseDialog();
	public delegate void OnUpdateIslandName( string newName );

	public const int JP_NAME_MAX_LENGTH = 10;
	public const int US_NAME_MAX_LENGTH = 15;

	/// <summary>
	/// Overwritten in Awake: 10 for Japanese and 15 for any other language.
	/// </summary>
	private int NAME_MAX_LENGTH = JP_NAME_MAX_LENGTH;

	public static Dictionary<string, OnCloseDialog> sm_OnCloseDialog;
	public static Dictionary<string, OnUpdateIslandName> sm_OnUpdateIslandName;

	private static bool m_IsSignUpMode;
	[SerializeField] GameObject m_RegisterNameObject;
	[SerializeField] Keyboard m_NameInputKeyboard;
	[SerializeField] TextMeshHelper m_Hint1Text;
	[SerializeField] GameObject m_CloseButtonObject;

	private Keyboard m_CurrentKeyboard;

	/// <summary>
	/// Static so the static success coroutine can read the name taken when Register was pressed.
	/// </summary>
	private static string m_HasInputName = string.Empty;
	private List<string> m_RandomKeywordHeadList = new List<string>();
	private List<string> m_RandomKeywordTailList = new List<string>();
	private static string m_NameTag = "DialogIslandName";

	/// <summary>
	/// True while the field holds a generated name, so the first tap on the field clears it before
	/// typing starts.
	/// </summary>
	public bool isRandomName = false;

	protected void Awake()
	{	
		if (Property.LanguageIndex != Property.LANGUAGES.JP)
		{
			NAME_MAX_LENGTH = US_NAME_MAX_LENGTH;
		}
		else
		{
			NAME_MAX_LENGTH = JP_NAME_MAX_LENGTH;
		}
		
		if (m_NameInputKeyboard != null)
		{
			// Skipped when no keyboard is assigned. IsValidName still checks the same limit.
			m_NameInputKeyboard.info.text_length_max = NAME_MAX_LENGTH;
		}

		base.Awake();

		LoadRandomKeyword();

		sm_OnCloseDialog = new Dictionary<string, OnCloseDialog>();
		sm_OnUpdateIslandName = new Dictionary<string, OnUpdateIslandName>();
	}

	public static void SetUp(bool IsSignUpMode)
	{
		m_IsSignUpMode = IsSignUpMode;
	}

	protected override void StartOpen()
	{
		// 名前欄に表示する文字を生成
		m_NameInputKeyboard.Clear();
		string tmpText = GetRandomName();
		m_NameInputKeyboard.SetText(tmpText);
		m_NameInputKeyboard.InputText = tmpText;
		isRandomName = true;

		m_RegisterNameObject.SetActive( true );
		m_CloseButtonObject.SetActive( true );

		m_Hint1Text.text = string.Format(GameString.GetString("UPDATE_ISLAND_NAME_HINT2"), NAME_MAX_LENGTH.ToString());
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
		gameObject.SetActive( false );
		sm_OnCloseDialog.Clear();
		sm_OnUpdateIslandName.Clear();
		m_IsSignUpMode = false;
	}

	public override void ButtonReleased ( ButtonManager iButton )
	{
		switch( iButton.name ){
		case "CloseButton":
			// Only this button runs the close callbacks. On the success path they are cleared
			// instead of being called.
			foreach( OnCloseDialog onCloseDialog in sm_OnCloseDialog.Values ){
				onCloseDialog();
			}
			UIController.CloseDialog( this.name );
			break;
		case "NameInputButton":
			m_CurrentKeyboard = m_NameInputKeyboard.GetComponent<Keyboard>();
			if (isRandomName)
			{
				m_CurrentKeyboard.Clear();
				isRandomName = false;
			}
			m_CurrentKeyboard.Open(
				(Keyboard.RESULT result, string text) =>
				{
					m_CurrentKeyboard = null;
				});
			break;
		case "RegisterButton":
			// Nothing is sent if validation fails, because IsValidName has already shown the
			// error.
			m_HasInputName = m_NameInputKeyboard.GetText();
			if( IsValidName( m_HasInputName ) ){
				StartWebRequest( m_HasInputName );
			}
			break;
			
			case "RandomButton":
			// 名前欄に表示する文字を生成
			m_NameInputKeyboard.Clear();
			string tmpText = GetRandomName();
			m_NameInputKeyboard.SetText(tmpText);
			m_NameInputKeyboard.InputText = tmpText;
			isRandomName = true;
			break;
		}
	}

	private void StartWebRequest( string name )
	{
		//新規登録：鳥の初期設定で起動する場合
		if(m_IsSignUpMode)
		{
			// Sign-up also sends the current shop level and the extended-field level, both as
			// strings.
			WebRequest.sInstance.SetIslandName( name, ShopLevelController.GetShopLevel().ToString(), MapController.sInstance.GetLvOfExtendedField().ToString() );
		}
		//島の名前の変更を行う場合
		else
		{
			WebRequest.sInstance.ChangeIslandName( name );
		}
	}

	public static IEnumerator OnSuccessUpdateIslandName()
	{
		yield return new WaitForSeconds( 0.01f );

		// Close callbacks are dropped, not run. Each update callback receives the name stored when
		// Register was pressed.
		sm_OnCloseDialog.Clear();
		foreach( OnUpdateIslandName callback in sm_OnUpdateIslandName.Values ){
			callback( m_HasInputName );
		}

		PlayerController.sInstance.m_MyIslandInfo.friendDetail.name = m_HasInputName;

		UIController.CloseDialog( m_NameTag );
	}

	public static void AddCallback( string key, OnCloseDialog onCloseDialog, OnUpdateIslandName onUpdateIslandName )
	{
		// Dictionary.Add throws ArgumentException when the key is already present, so each key can
		// be registered only once until FinishClose clears both tables.
		sm_OnCloseDialog.Add( key, onCloseDialog );
		sm_OnUpdateIslandName.Add( key, onUpdateIslandName );
	}

	private bool IsValidName( string name )
	{
		char[] INVAILD_CHARS = new char[1]{'\"'};	//配列の整理、追加などは不許可文字を示すGameString.INVALID_NAME_EXCLUDE_WORDと合わせて調整して下さい。※ダブルクォーテーション
		int index = -1;
		int lengthMax = NAME_MAX_LENGTH;

		// Checks run in this order: empty, too long, forbidden character. The first failure opens
		// an OK dialog and returns false. For example, Blue"Bay passes the length check at 8
		// characters but fails on the quote at index 4.
		if( String.IsNullOrEmpty( name ) ){
			StartCoroutine( UIController.OpenOkDialog( "", GameString.GetString("ERROR_INPUT_EMPTY") ) );
			return false;
		}
		
		if( name.Length > lengthMax ){
			StartCoroutine( UIController.OpenOkDialog( "", string.Format( GameString.GetString("ERROR_INPUT_LENGTH_OVER"), lengthMax ) ) );
			return false;
		}
	
		if( ( index = name.IndexOfAny( INVAILD_CHARS ) ) != -1 ){
			StartCoroutine( UIController.OpenOkDialog( "", string.Format( GameString.GetString("ERROR_INPUT_INVALID_CHARA"), name[index] ) ) );
			return false;
		}
	
		return true;
	}

	private void LoadRandomKeyword()
	{
		RandomIslandNameList param = (RandomIslandNameList)Resources.Load( "RandomIslandNameList.param" );

		foreach (RandomIslandNameList.InnerClass InnerClass in param.Param)
		{
			// Rows with KeyIndex 0 become heads, and any other value becomes a tail. The lists
			// hold string keys, which are resolved through GameString only when a name is built.
			if (InnerClass.KeyIndex == 0)
			{
				m_RandomKeywordHeadList.Add(InnerClass.StringKey);
			}
			else
			{
				m_RandomKeywordTailList.Add(InnerClass.StringKey);
			}
		}
	}

	private string GetRandomName()
	{
		string sHeadText = string.Empty;
		string sTailText = string.Empty;
	
		if (Property.LanguageIndex != Property.LANGUAGES.JP)
		{
			List<string> tempList = new List<string>();

			if (UnityEngine.Random.Range(0, 1) <= 0) {
				// Picks a random head, then keeps only the tails that fit the room left under 15
				// characters. A 9-character head allows tails of up to 6 characters, and if none
				// fit, the head is used alone.
				sHeadText = GameString.GetString(m_RandomKeywordHeadList[UnityEngine.Random.Range(0, m_RandomKeywordHeadList.Count)]);

				//Head部分単語の長さを取得して国際版の長さに満たない場合はTail部分を取得
				for (int i = 0; i < m_RandomKeywordTailList.Count; i++)
				{
					string compareString = GameString.GetString(m_RandomKeywordTailList[i]);
					if (compareString.Length <= US_NAME_MAX_LENGTH - sHeadText.Length)
					{
						tempList.Add(compareString);
					}
				}

				if (tempList.Count > 0)
				{
					sTailText = tempList[UnityEngine.Random.Range(0, tempList.Count)];
				}
			}
			else
			{
				// Mirror case: the tail is chosen first, and heads are filtered by the room left.
				sTailText = GameString.GetString(m_RandomKeywordTailList[UnityEngine.Random.Range(0, m_RandomKeywordTailList.Count)]);

				//Tail部分単語の長さを取得して国際版の長さに満たない場合はHead部分を取得
				for( int j = 0; j < m_RandomKeywordHeadList.Count; j++)
				{
					string compareString = GameString.GetString(m_RandomKeywordHeadList[j]);
					if(compareString.Length <= US_NAME_MAX_LENGTH - sTailText.Length)
					{
						tempList.Add(compareString);
					}
				}

				if (tempList.Count > 0)
				{
					sHeadText = tempList[UnityEngine.Random.Range(0, tempList.Count)];
				}
			}
		} 
		
		//国内版は前・後で必ず一つ
		else
		{
			// Japanese names always join one random head and one random tail. Both lists must be
			// non-empty.
			sHeadText = GameString.GetString(m_RandomKeywordHeadList[UnityEngine.Random.Range(0, m_RandomKeywordHeadList.Count)]);
			sTailText = GameString.GetString(m_RandomKeywordTailList[UnityEngine.Random.Range(0, m_RandomKeywordTailList.Count)]);
		}
		
		return sHeadText + sTailText;
	}
		
	public override bool IsMoneyEnable () { return false; }
}
