/*
 * Drag-scrolls a vertical item list inside a clipping area and springs it back when it is released
 * beyond its range. A press records the offset between the pointer and the list, and each scroll
 * event moves the list so it follows the pointer. A release computes the scroll end and starts the
 * spring-back, which Opened keeps advancing through OverScrollCheck.
 */
using System;
using UnityEngine;

public class BarnStrageDialog : DialogBase {
	
	public exClipping m_Clipping;
	public GameObject m_ItemList;
	public exSprite m_MeterInner;

	/// <summary>
	/// Pointer position minus list position at the start of a drag, so later positions keep that
	/// offset.
	/// </summary>
	Vector3 m_InitMousePos;

	bool m_isOverScroll = false;
	float m_ScrollerEnd = 0f;

	bool m_PressFlag;



	//DIALOG OPEN
	protected override void StartOpen() {
	}

	//直接処理
	protected override void Open() {

		m_ItemList.transform.localPosition = new Vector3(0f, 0f, -10f);

	}

	protected override void FinishOpen() {
	}

	protected override void Opened() {
		CheckTouch();
		if (m_isOverScroll) {
			OverScrollCheck();
		}

		// While the list is not the last touched object, keep springing it back and refresh the
		// offset, so a scroll that arrives without a press starts from the current position.
		if (DialogBase.sInstance.m_LastTouchObj != m_ItemList) {
			OverScrollCheck();
			m_InitMousePos = (Input.mousePosition - m_ItemList.transform.localPosition);
		}
	}
	//===============================

	//直接処理
	protected override void StartClose() {
	}
	//直接処理
	protected override void Close() {
	}
	//直接処理
	protected override void FinishClose() {
	
	}
	//===============================

	//ダイアログ機能 -> CommonDialogOption
	public void ButtonPressed(ButtonManager iButton) {
		m_PressFlag = true;
		switch (iButton.name) {
			case "ItemList":
			m_InitMousePos = (Input.mousePosition - m_ItemList.transform.localPosition);
			break;
			default:
			break;
		}
	}

	//ダイアログ機能 -> CommonDialogOption
	public void ButtonScrolled(ButtonManager iButton) {
		switch (iButton.name) {
			case "ItemList":
			if(m_PressFlag){
			// y = pointer.y - (startPointer.y - startListY), so the list moves by as much as the
			// pointer has moved since the press; x stays 0 and z stays -10.
			m_ItemList.transform.localPosition = new Vector3(0f, -(m_InitMousePos - Input.mousePosition).y, -10f);
			}else{
			// Without a prior press, the first scroll event only records the offset; the next one
			// moves the list.
			m_InitMousePos = (Input.mousePosition - m_ItemList.transform.localPosition);
			m_PressFlag = true;
			}
			break;
			default:
			break;
		}
	}

	//ダイアログ機能 -> CommonDialogOption
	public override void ButtonReleased(ButtonManager iButton) {
		m_PressFlag = false;
		switch (iButton.name) {
			case "CloseButton":
			UIController.CloseDialog(name, (Action)null);
			break;
			case "ItemList":

			m_isOverScroll = true;
			// Furthest allowed y is the collider height minus the visible clipping height, for
			// example 800 - 500 = 300; a list shorter than the clip gives 0.
			m_ScrollerEnd = Mathf.Max(0f, m_ItemList.GetComponent<BoxCollider>().size.y - m_Clipping.height);
			OverScrollCheck();

			break;
			default:
			break;
		}
	}

	public void Clipping(GameObject clipping) {
		// Adds every exPlane below the given object, at any depth, to the clipping; the object's
		// own plane is not added.
		foreach (Transform child in clipping.transform) {
			var plane = child.GetComponent<exPlane>();
			if (plane != null) {
				m_Clipping.AddPlane(plane);
			}
			Clipping(child.gameObject);
		}
	}

	public void OverScrollCheck() {
		var pos = m_ItemList.transform.localPosition;
		if (pos.y < 0f) {
			// Moves 10% of the way back per call (y -50 becomes -45) and snaps exactly to the
			// bound once within 0.1.
			m_ItemList.transform.localPosition = Vector3.Lerp(pos, new Vector3(0f, 0f, -10f), pos.y > -0.1?1f:0.1f);
		} else if (pos.y > m_ScrollerEnd) {
			m_ItemList.transform.localPosition = Vector3.Lerp(pos, new Vector3(0f, m_ScrollerEnd, -10f), pos.y - m_ScrollerEnd < 0.1?1f:0.1f);
		} else if ((pos.y == 0f || pos.y == m_ScrollerEnd) && m_isOverScroll) {
			m_isOverScroll = false;
		}
	}
	public override bool IsMoneyEnable() {
		return false;
	}
}
