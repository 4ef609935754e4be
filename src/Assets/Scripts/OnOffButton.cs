/*
 * A two-state switch: On and Off move the knob to its inspector position, show one group and hide
 * the other, and record the state in m_IsOn, which toggle reads to pick the opposite call. Start
 * applies the inspector type, and SetButtonType swaps the icon sprite by atlas name.
 */
using UnityEngine;

public class OnOffButton : UnityEngine.MonoBehaviour {

	public exSprite m_Button;			// ボタン本体
	public exSprite m_Icon;				// ボタンのアイコン
	public GameObject m_OffGroup;		// 各効果音 off の際に表示させておくもの
	public GameObject m_OnGroup;		// on の際に表示させておくもの
	public Vector3 m_OnPosition;		// on の際のボタンの座標
	public Vector3 m_OffPosition;		// off の際のボタンの座標
	public bool m_IsOn;					// 効果音が on か Off か
	public enum ButtonType
	{
		SE,
		BGM,
		PUSH,
		STOPPER,
		SECURITY,
		NONE
	}

	public ButtonType m_ButtonType;		// ボタンのタイプ　アイコン表示変更で使用

	public const string SEICON	= "set_switchIcon_1";
	public const string BGMICON = "set_switchIcon_2";
	public const string PUSHICON = "set_switchIcon_3";

	// Use this for initialization
	void Start () {
		SetButtonType(m_ButtonType);
	}
	
	// タイプの設定を行う
	public void SetButtonType(ButtonType type)
	{
		int iconNo = 0;
		switch(type)
		{
		case ButtonType.SE:
			iconNo = m_Icon.atlas.GetIndexByName(SEICON);
			break;
		case ButtonType.BGM:
			iconNo = m_Icon.atlas.GetIndexByName(BGMICON);
			break;
		case ButtonType.PUSH:
			iconNo = m_Icon.atlas.GetIndexByName(PUSHICON);
			break;
		case ButtonType.STOPPER:
			break;
		case ButtonType.SECURITY:
			break;
		}
		// STOPPER, SECURITY and NONE keep whatever icon the sprite already has; only SE, BGM and
		// PUSH set one.
		if(type != ButtonType.NONE && type != ButtonType.SECURITY && type != ButtonType.STOPPER)
		{
			m_Icon.SetSprite(m_Icon.atlas,iconNo);
			m_Icon.Commit();
		}
	}

	// on/off の変更
	public void On()
	{
		m_Button.gameObject.transform.localPosition = m_OnPosition;
		m_OnGroup.SetActive(true);
		m_OffGroup.SetActive(false);
		m_IsOn = true;
	}

	public void Off()
	{
		m_Button.gameObject.transform.localPosition = m_OffPosition;
		m_OffGroup.SetActive(true);
		m_OnGroup.SetActive(false);
		m_IsOn = false;
	}

	public void toggle()
	{
		if(m_IsOn)
		{
			Off();
		}
		else if(!m_IsOn)
		{
			On();
		}
	}
}
