/*
 * Shows a popup with a clock and an item's grow time while its button is pressed or dragged, and
 * hides it on release or when something else is touched. The button callbacks read the touch or
 * mouse position, pick an offset toward the roomier side of the screen and move the popup there,
 * while Start fills in the time text once.
 */
using UnityEngine;

public class ItemPopup : MonoBehaviour {
	
	public static ItemPopup sInstance;
	Vector3 aInputPosition;

	Vector3 m_InitMousePos;
	exSpriteBorder m_Border;
	float m_DialogPos_X;
	float m_DialogPos_Y;
	float m_ScreenWidth;
	float m_ScreenHeight;
	public exSpriteFont m_GrowTime;
	public exSprite m_Clock;

	void Awake() {
		sInstance = this;
	}
	// Use this for initialization
	void Start () {
		m_Border = gameObject.GetComponent<exSpriteBorder>();
		SetGrowTime();

		m_ScreenWidth = Screen.width;
		m_ScreenHeight = Screen.height;
	}
	
	// Update is called once per frame
	void Update () {
		// Hides the popup as soon as DialogBase's last touched object is anything other than this
		// popup's parent.
		if (m_Border.enabled == true && DialogBase.sInstance.m_LastTouchObj != transform.parent.gameObject) SwitchVisibility(false);
	}

	void SetTouchPos () {
		if(Input.touchCount > 0) {
			aInputPosition = Input.GetTouch(0).position;
		} else if(Input.GetMouseButton(0)) {
			aInputPosition = Input.mousePosition;
		}
	}

	/// <summary>
	/// Maps the input position, as a fraction of the screen size cached in Start, to fixed offsets.
	/// For example, a touch at (200, 900) on a 1000x1000 screen gives (330, -200).
	/// </summary>
	void SetDialogPos () {
		// 0.4 for Test on PC
		if( ( aInputPosition.x / m_ScreenWidth ) < 0.4f ) m_DialogPos_X = 330;
		else m_DialogPos_X = -150;

		if( ( aInputPosition.y / m_ScreenHeight ) < 0.3f ) {
			m_DialogPos_Y = 220f;
		}
		else if( ( aInputPosition.y / m_ScreenHeight ) < 0.7f ) {
			m_DialogPos_Y = 0f;
		}
		else {
			m_DialogPos_Y = -200f;
		}
	}

	public void ButtonPressed( ButtonManager iButton ){
		SetTouchPos();
		SetDialogPos();
		SwitchVisibility(true);
		m_InitMousePos = aInputPosition;
		
		transform.localPosition = new Vector3 (m_DialogPos_X, m_DialogPos_Y, -30f);
	}

	public void ButtonScrolled( ButtonManager iButton ) {
		SetTouchPos();
		SetDialogPos();
		
		// While the popup is visible, it keeps the freshly chosen offset and shifts by the drag
		// since it appeared, so dragging from (500,300) to (520,310) moves it by +20, +10.
		if (m_Border.enabled == false) {
			m_InitMousePos = Input.mousePosition;
			transform.localPosition = new Vector3 (m_DialogPos_X, m_DialogPos_Y, -30f);
			
			SwitchVisibility(true);
		} else {
			// And, just move that
			transform.localPosition = (new Vector3 (m_DialogPos_X, m_DialogPos_Y, -30f)) - (m_InitMousePos - aInputPosition);
		}
	}

	public void ButtonReleased( ButtonManager iButton ){
		SwitchVisibility(false);
	}

	void SetGrowTime() {
		ItemListParam list = GameController.sInstance.m_ItemList;
		// Parses the parent object's name as an ItemList member and uses it as the index into the
		// item table, then formats WaitTime as seconds.
		m_GrowTime.text = ConvertTimer ( (int)list.Param[(int)System.Enum.Parse ( typeof(ItemList) , transform.parent.name)].WaitTime );
	}

	/// <summary>
	/// Gives mm:ss below an hour and hh:mm:ss from an hour up: 45 gives "00:45", 125 gives "02:05"
	/// and 3725 gives "01:02:05".
	/// </summary>
	string ConvertTimer(int s) {
		int m = s/60;
		
		// Under 1 min
		if (s < 60) {
			return "00:" + ZeroCheck(s);
		}
		// Under 1 hour
		else if (s < 60 * 60) {
			return ZeroCheck(m) + ":" + ZeroCheck(s-60*m);
		}
		// Over 1 hour
		else {
			int h = m/60;
			m -= 60*h;
			return ZeroCheck(h) + ":" + ZeroCheck(m) + ":" + ZeroCheck(s % 60);
		}
	}
	
	string ZeroCheck(int num) {
		
		if(num < 10) {
			return "0" + num;
		} else {
			return num.ToString();
		}
	}

	/// <summary>
	/// m_Border.enabled doubles as the visibility flag that Update and ButtonScrolled check.
	/// </summary>
	void SwitchVisibility (bool e) {
		m_Border.enabled = e;
		m_GrowTime.enabled = e;
		m_Clock.enabled = e;
	}
}
