/*
 * Code-entry dialog: key, paste and delete buttons fill a fixed-width text mesh whose unfilled
 * slots show dashes, and NumberLength counts the filled slots and is the next write index. The OK
 * button's collider and colour are enabled only when NumberLength reaches MAX_TEXT_LENGTH, and
 * every delete disables them. Clear empties the text, so each write first calls initializeCodeView
 * to restore the dashed placeholder. Writes need the shown text to be at least MAX_TEXT_LENGTH
 * characters long, and DEFAULT_TEXT holds eight.
 */
using UnityEngine;

/// <summary>
/// ビジュアル表示を想定した NumberCode クラス
///   - NumberCode を Singleton.
///     インスタンスは ConnectScene にあるのでこのスクリプトのインスタンスにセットをお願いしますm(_ _)m
/// </summary>
public class NumberCode : DialogBase
{
	/// <summary>プロパティ参照</summary>
	const string DEFAULT_TEXT = "--------";

	public static NumberCode sdInstance;
	[SerializeField] private int MAX_TEXT_LENGTH;
	[SerializeField] private GameObject AlphabetKey;
	[SerializeField] private GameObject NumberKey;
	[SerializeField] private GameObject m_OkButton;
	[SerializeField] private GameObject m_FriendNoticeText;
	[SerializeField] private TextMeshHelper m_SwitchButtonText;

	private TextMeshHelper m_cachedTextMesh;
	private int NumberLength;
	private string DefaultText;
	private bool m_AlreadyInactiveNoticeText = false;

	private readonly Color DISABLED_COLOR = new Color(0.901960814f, 0.901960814f, 0.901960814f, 1.0f);
	private readonly Color ENABLED_COLOR = new Color(0.250980407f, 0.8117647f, 0.0509803928f, 1.0f);
	private bool switchKeyboard = true;

	private UnityEngine.Camera m_UICamera {
		// Casting to Object makes the comparison use Unity's null check, so a missing or destroyed
		// UICamera falls back to the title camera.
		get {return (Object)UICamera.Get () == (Object)null ? TitleCamera.Get () : UICamera.Get ();}}

	//////////////////////////////////////////////////////////////////////////
	//ここから
	//内部処理
	//等々

	public void Start() {
		initCode();
	}

	public void initCode() {
		/// <summary>テキストメッシュを取得してキャッシュする</summary>
		m_cachedTextMesh = GetComponentInChildren<TextMeshHelper>();

		NumberLength = 0;
		// OK starts unclickable and greyed until a full code is entered.
		m_OkButton.GetComponent<BoxCollider>().enabled = false;
		m_OkButton.GetComponent<exSpriteBorder>().color = DISABLED_COLOR;
		Clear();
	}

	public override bool IsMoneyEnable() { return false; }

	//////////////////////////////////////////////////////////////////////////
	//ここから
	//コールバック関数
	//Button等の押したときの処理とか

	/// <summary>ButtonReleased メッセージとして送られる</summary>
	public override void ButtonReleased(ButtonManager iButton) {
		switch(iButton.name) {
		case "ClearButton":
			Delete1char();
			break;
		case "PasteButton":
			var _str = Native.PasteText();
			initializeCodeView();

			// Empty pasted text, or text longer than MAX_TEXT_LENGTH, is ignored; otherwise
			// characters fill from the current position until the code is full.
			if ( 0 < _str.Length && _str.Length <= MAX_TEXT_LENGTH ) {
				var list = m_cachedTextMesh.text.ToCharArray();
				for ( int i = 0; i < _str.Length; i++ ) {
					if (MAX_TEXT_LENGTH <= NumberLength) {
						break;
					}
					list [ NumberLength ] = _str.ToCharArray () [ i ];
					m_cachedTextMesh.SetText(new string ( list ));
					NumberLength++;
				}
				if (NumberLength == MAX_TEXT_LENGTH) {
					m_OkButton.GetComponent<BoxCollider>().enabled = true;
					m_OkButton.GetComponent<exSpriteBorder>().renderCamera = m_UICamera;
					m_OkButton.GetComponent<exSpriteBorder>().color = ENABLED_COLOR;
				}
			}
			break;
		case "SwitchButton":
			if (switchKeyboard) {
				AlphabetKey.SetActive(true);
				NumberKey.SetActive(false);
				// The label names the layout that the next press switches to.
				m_SwitchButtonText.SetText("123");
				switchKeyboard = !switchKeyboard;
			}else {
				AlphabetKey.SetActive(false);
				NumberKey.SetActive(true);
				m_SwitchButtonText.SetText("ABC");
				switchKeyboard = !switchKeyboard;
			}
			break;
		case "InputButton":
			// Shows the dashed placeholder only while nothing has been entered.
			if ( 0 < NumberLength) {
				break;
			}
			m_FriendNoticeText.SetActive(false);
			m_AlreadyInactiveNoticeText = true;
			m_cachedTextMesh.SetText(DEFAULT_TEXT);
			break;
		default:
			if (m_cachedTextMesh!=null &&NumberLength < MAX_TEXT_LENGTH) {
				initializeCodeView();
				var list = m_cachedTextMesh.text.ToCharArray();
				// Key buttons are named by the character they type, so the first letter of the
				// name is written; with a MAX_TEXT_LENGTH of 8, pressing A then 7 shows A7------
				// and leaves NumberLength at 2.
				list [ NumberLength ] = iButton.name.ToCharArray () [ 0 ];
				m_cachedTextMesh.SetText(new string ( list ));
				NumberLength++;
			}
			if (NumberLength == MAX_TEXT_LENGTH) {
				m_OkButton.GetComponent<BoxCollider>().enabled = true;
				m_OkButton.GetComponent<exSpriteBorder>().renderCamera = m_UICamera;
				m_OkButton.GetComponent<exSpriteBorder>().color = ENABLED_COLOR;
			}
			break;
		}
	}

	public string GetText() {
		if (NumberLength == 0) {
			return string.Empty;
		}
		// Returns only the filled prefix and drops the trailing dashes.
		var strResult = m_cachedTextMesh.text.Substring(0, NumberLength);
		return strResult;
	}

	public void Delete1char() {
		// OK is disabled before the empty check, so every delete leaves it unclickable.
		m_OkButton.GetComponent<BoxCollider>().enabled = false;
		m_OkButton.GetComponent<exSpriteBorder>().renderCamera = m_UICamera;
		m_OkButton.GetComponent<exSpriteBorder>().color = DISABLED_COLOR;
		if(NumberLength < 1 ) {
			return;
		}

		var list = m_cachedTextMesh.text.ToCharArray();
		NumberLength--;
		// The freed slot reverts to a dash, so A7------ becomes A-------.
		list[NumberLength] = '-';
		m_cachedTextMesh.SetText(new string ( list ));
	}

	void initializeCodeView() {
		// 1文字目が入力されて初めて TextMesh を表示.
		if ( NumberLength < 1 ) {
			m_cachedTextMesh.SetText ( DEFAULT_TEXT );
		}

		if ( !m_AlreadyInactiveNoticeText ) {
			m_FriendNoticeText.SetActive ( false );
			m_AlreadyInactiveNoticeText = true;
		}
		GetComponentInChildren<TextMesh> ().fontSize = 33;
	}

	/// <summary>外部から呼ぶ用のリセット処理</summary>
	public void Clear() {

		NumberLength = 0;
		m_cachedTextMesh.SetText(string.Empty);
		m_FriendNoticeText.GetComponent<TextMeshHelper>().SetTextByKeyString("NEW_FRIEND_NUMBERINVITED_TEXT", true, string.Empty );
		m_FriendNoticeText.SetActive(true);
		m_AlreadyInactiveNoticeText = false;
	}
}
