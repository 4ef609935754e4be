/*
 * Animates a speech balloon that cycles through up to four ordered items. While opened by
 * SetOpenParam, Update bobs it vertically and steps a state machine: scale up, show items in turn,
 * scale down, wait hidden, then reopen. Timers advance by fixed amounts per frame rather than by
 * elapsed time, so the pace follows the frame rate.
 */
using UnityEngine;

public class OrderCatPopupManager : MonoBehaviour {
	public exSprite	m_ItemSprite;
	private exAtlas m_ItemAtlas;
	private float m_CloseWateTime	= 20.0f;
	private float m_ChangeItemTime	= 10.0f;

	private bool	m_OpenParam			= false;
	private int		m_ViewItemNum		= 0;
	private float	m_OpenAnimDeltaTime	= 0.0f;
	/// <summary>
	/// Slot 0 is shown first, and NONE marks an empty slot. SetOpenParam replaces the whole array,
	/// and indices up to 3 are read, so it needs at least four entries.
	/// </summary>
	private ItemList[] m_Items = new ItemList[4];
	private PopupState m_PopupState	= PopupState.NONE;

	private float	m_WaitDeltaTime;
	private float	m_AlwaysAnimationDeltaTime;
	private bool	m_AlwaysAnimationSwitcher	= false;

	void Start () {
		m_ItemAtlas			= m_ItemSprite.atlas;
		transform.localScale	= Vector3.zero;
	}

	// Update is called once per frame
	void Update () {
		if(m_OpenParam){
			AlwaysAnimation();
			switch(m_PopupState){
//				バルーンポップアップ
			case PopupState.OPEN:		OpenPopup();		break;
			case PopupState.OPENED:		OpenedPopup();		break;
			case PopupState.CLOSE:		ClosePopup();		break;
			case PopupState.CLOSED:		ClosedPopup();		break;
			default:													break;
			}
		}
	}

	public void AlwaysAnimation () {
		// Moves 0.05 per frame, so one sweep between the low and high positions takes 20 frames.
		// Vector3.Lerp clamps, so small overshoots past 0 or 1 stay at the ends.
		m_AlwaysAnimationDeltaTime += (m_AlwaysAnimationSwitcher) ? 0.05f : -0.05f;
		transform.localPosition = Vector3.Lerp(new Vector3(-0.9f, 2.0f, 0.0f), new Vector3(-0.9f, 2.1f, 0.0f), m_AlwaysAnimationDeltaTime);

		if(m_AlwaysAnimationSwitcher && m_AlwaysAnimationDeltaTime >= 1.0f){
			m_AlwaysAnimationSwitcher = false;
		}else if(!m_AlwaysAnimationSwitcher && m_AlwaysAnimationDeltaTime <= 0.0f){
			m_AlwaysAnimationSwitcher = true;
		}
	}

	/// <summary>
	/// State moves from NONE to OPEN only on the first open; later opens resume the current cycle.
	/// Closing only deactivates the object and keeps the state.
	/// </summary>
	public void SetOpenParam (bool param, ItemList[] items) {
		m_OpenParam = param;
		m_Items	= items;

		if(m_OpenParam){
			if(m_PopupState == PopupState.NONE){
				m_PopupState = PopupState.OPEN;
			}
			gameObject.SetActive(true);
		}else{
			gameObject.SetActive(false);
		}
	}

	void OpenPopup () {
		// Steps of 0.2 reach full scale in five frames.
		m_OpenAnimDeltaTime += 0.2f;
		transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, m_OpenAnimDeltaTime);
		if(m_OpenAnimDeltaTime >= 1.0f){
			m_OpenAnimDeltaTime = 0.0f;
			m_PopupState = PopupState.OPENED;
		}
	}

	/// <summary>
	/// The wait grows 0.1 per frame, and m_ChangeItemTime is 10, so each slot shows for 100 frames.
	/// Slots 1, 2 and 3 start at 10, 20 and 30, and the balloon closes at 40. An empty slot leaves
	/// the previous sprite on screen.
	/// </summary>
	void OpenedPopup () {
		m_WaitDeltaTime += 0.1f;

		if(m_WaitDeltaTime >= m_ChangeItemTime * 4){
			m_PopupState = PopupState.CLOSE;
			m_ViewItemNum = 0;
			m_WaitDeltaTime = 0.0f;
		}else if(m_WaitDeltaTime >= m_ChangeItemTime * 3){
			if(m_Items[3] != ItemList.NONE && m_ViewItemNum != 3){
				m_ViewItemNum = 3;
    		    SpriteUtility.SetItemSprite(m_ItemSprite, m_Items[3]);
			}
		}else if(m_WaitDeltaTime >= m_ChangeItemTime * 2){
			if(m_Items[2] != ItemList.NONE && m_ViewItemNum != 2){
				m_ViewItemNum = 2;
    		    SpriteUtility.SetItemSprite(m_ItemSprite, m_Items[2]);
			}
		}else if(m_WaitDeltaTime >= m_ChangeItemTime){
			if(m_Items[1] != ItemList.NONE && m_ViewItemNum != 1){
				m_ViewItemNum = 1;
    		    SpriteUtility.SetItemSprite(m_ItemSprite, m_Items[1]);
			}
		}else if(m_WaitDeltaTime >= 0.0f && m_Items[0] != ItemList.NONE){
			m_ViewItemNum = 0;
    		SpriteUtility.SetItemSprite(m_ItemSprite, m_Items[0]);
		}
	}

	void ClosePopup () {
		m_OpenAnimDeltaTime += 0.2f;
		transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, m_OpenAnimDeltaTime);
		if(m_OpenAnimDeltaTime >= 1.0f){
			m_OpenAnimDeltaTime	= 0.0f;
			m_PopupState	= PopupState.CLOSED;
			// Resets the sprite to the first item so the next opening starts from it.
			SpriteUtility.SetItemSprite(m_ItemSprite, m_Items[0]);
		}
	}

	void ClosedPopup () {
		m_WaitDeltaTime += 0.1f;
		// With m_CloseWateTime at 20, the balloon stays hidden for 200 frames before reopening.
		if(m_WaitDeltaTime >= m_CloseWateTime){
			m_WaitDeltaTime = 0.0f;
			m_PopupState = PopupState.OPEN;
		}
	}

	enum PopupState {
		NONE = -1,
		OPEN,
		OPENED,
		CLOSE,
		CLOSED,
	}
}
