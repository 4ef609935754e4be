/*
 * Slides a ruby panel and a coin panel 270 units left and back again, with the coin trailing the
 * ruby. Start saves the scene positions, shifts both panels left and waits. SwitchParam picks the
 * next move, and Update runs one animation step per frame.
 */
using UnityEngine;

public class RubyCoinUIManager : MonoBehaviour {

	public Transform m_RubyObj;
	public Transform m_CoinObj;

	private Vector3 m_ClosedRubyObjPos;
	private Vector3 m_ClosedCoinObjPos;
	private float m_OpenDeltatime = 0.0f;
	private float m_CloseDeltaTime = 0.0f;

	private enum UIParam{
		NONE = -1,
		OPEN,
		WAIT,
		CLOSE
	}

	private UIParam m_UIParam = UIParam.NONE;

	// Use this for initialization
	void Start () {
		m_ClosedRubyObjPos = m_RubyObj.localPosition;
		m_ClosedCoinObjPos = m_CoinObj.localPosition;
		m_RubyObj.localPosition = new Vector3(m_ClosedRubyObjPos.x - 270,m_ClosedRubyObjPos.y,m_ClosedRubyObjPos.z);
		m_CoinObj.localPosition = new Vector3(m_ClosedCoinObjPos.x - 270,m_ClosedCoinObjPos.y,m_ClosedCoinObjPos.z);
		m_UIParam = UIParam.WAIT;
	}
	
	// Update is called once per frame
	void Update () {
		switch(m_UIParam){
			case UIParam.OPEN :
				OpenAnimation();
			break;
			case UIParam.WAIT :

			break;
			case UIParam.CLOSE :
				CloseAnimation();
			break;
		}
	}

	public void SwitchParam(){
		switch(m_UIParam){
			case UIParam.WAIT:
			case UIParam.OPEN:
				// WAIT and OPEN both lead to CLOSE, while NONE and CLOSE lead to OPEN, so
				// successive toggles alternate after the first.
				m_UIParam = UIParam.CLOSE;
			break;
			default:
				m_UIParam = UIParam.OPEN;
			break;

		}
	}

	private void OpenAnimation(){
		// t grows by 0.2 per frame and Lerp clamps it to 0–1. The ruby arrives on frame 5; the
		// coin, offset by 0.5, starts moving after frame 3 and arrives when the state ends on
		// frame 8 (t = 1.6).
		m_OpenDeltatime += 0.2f;
		m_RubyObj.localPosition = Vector3.Lerp(m_ClosedRubyObjPos,new Vector3(m_ClosedRubyObjPos.x - 270,m_ClosedRubyObjPos.y,m_ClosedRubyObjPos.z),m_OpenDeltatime);
		m_CoinObj.localPosition = Vector3.Lerp(m_ClosedCoinObjPos,new Vector3(m_ClosedCoinObjPos.x - 270,m_ClosedCoinObjPos.y,m_ClosedCoinObjPos.z),m_OpenDeltatime - 0.5f);
		if(m_OpenDeltatime >= 1.5f){
			m_UIParam = UIParam.WAIT;
			m_OpenDeltatime = 0.0f;
		}
	}

	private void CloseAnimation(){
		m_CloseDeltaTime += 0.2f;
		// Runs the open path in reverse, returning both panels to their saved scene positions with
		// the same timing.
		m_RubyObj.localPosition = Vector3.Lerp(new Vector3(m_ClosedRubyObjPos.x - 270,m_ClosedRubyObjPos.y,m_ClosedRubyObjPos.z),m_ClosedRubyObjPos,m_CloseDeltaTime);
		m_CoinObj.localPosition = Vector3.Lerp(new Vector3(m_ClosedCoinObjPos.x - 270,m_ClosedCoinObjPos.y,m_ClosedCoinObjPos.z),m_ClosedCoinObjPos,m_CloseDeltaTime - 0.5f);
		if(m_CloseDeltaTime >= 1.5f){
			m_UIParam = UIParam.NONE;
			m_CloseDeltaTime = 0.0f;
		}
	}
}
