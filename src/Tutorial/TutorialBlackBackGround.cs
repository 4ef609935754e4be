/*
 * Fades a background sprite in or out over several frames. SetOpenAnima activates the object and
 * blends the sprite toward white at 0.8 alpha. SetCloseAnima blends it toward transparent black
 * and deactivates the object at the end. Each fade starts from the sprite's current color and
 * lasts half a second, since the timer grows at twice deltaTime up to 1.
 */
using UnityEngine;

public class TutorialBlackBackGround : MonoBehaviour {
	public exSprite m_BackGround;

	private Color m_NowBgColor;
	private bool m_IsDark;
	private bool m_OpenFlag;
	private bool m_CloseFlag;
	private float m_AlphaTimer;
	private float m_SpeedRate = 2.0f;
	// Use this for initialization
	void Awake() {	
		
	}
	void Start () {	}
	
	// Update is called once per frame
	void Update () {
		if(m_OpenFlag){
			OpenAnimate();
		}
		else if(m_CloseFlag){
			CloseAnimate();
		}
	}
	public void SetOpenAnima(){
		m_OpenFlag = true;
		m_CloseFlag = false;
		m_NowBgColor = m_BackGround.color;
		gameObject.SetActive(true);
	}
	public void SetCloseAnima(){
		m_OpenFlag = false;
		m_CloseFlag = true;
		m_NowBgColor = m_BackGround.color;
	}

	void OpenAnimate(){
		// Both fades share m_AlphaTimer, and it is reset only when a fade completes. Switching
		// fades partway through therefore continues from the partial timer value.
		m_AlphaTimer += Time.deltaTime * m_SpeedRate;
		Color From_Color = m_NowBgColor;
		Color To_Color = new Color(1,1,1,0.8f);
		m_BackGround.color = Color.Lerp(From_Color,To_Color,m_AlphaTimer);
		if(m_AlphaTimer >= 1.0f){
			m_OpenFlag = false;
			m_AlphaTimer = 0;
		}
	}
	void CloseAnimate(){
		m_AlphaTimer += Time.deltaTime * m_SpeedRate;
		Color From_Color = m_NowBgColor;
		Color To_Color = new Color(0,0,0,0);
		m_BackGround.color = Color.Lerp(From_Color,To_Color,m_AlphaTimer);
		if(m_AlphaTimer >= 1.0f){
			m_CloseFlag = false;
			m_AlphaTimer = 0;
			gameObject.SetActive(false);
		}
	}
}
