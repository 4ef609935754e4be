/*
 * Pulses an icon sprite's scale over four frames when StartShake is called, and shows or hides
 * m_Batsu depending on the rate passed to SetIconType.
 */
using UnityEngine;

public class StrageIconAnimation : MonoBehaviour {

	public exSprite m_Sprite;
	public GameObject m_Batsu;

	private bool m_IsShake;
	private float m_DeltaTime;
	private bool m_ReturnFlag;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if( m_IsShake ){
			ShakeAnimation();
		}
	}

	public void StartShake(){
			if( !m_IsShake ){
				m_IsShake = true;
			}
	}

	private void ShakeAnimation(){
		// Steps of 0.5 per frame give scales of 1.6, 2.0, 1.6 and 1.2. After that the shake flag
		// clears, so a later StartShake is accepted again while earlier ones are ignored.
		m_DeltaTime += m_ReturnFlag ? -0.5f : 0.5f;
		m_Sprite.scale = Vector2.Lerp(new Vector2(1.2f,1.2f),new Vector2(2f,2f),m_DeltaTime);
		if( m_DeltaTime >= 1f && !m_ReturnFlag ){
			m_ReturnFlag = true;
		}
		else if( m_ReturnFlag && m_DeltaTime <= 0f ){
			m_DeltaTime = 0f;
			m_ReturnFlag = false;
			m_IsShake = false;
		}
	}

	public void SetIconType(float rate){
		if( rate >= 1f){
			//通常
			m_Batsu.SetActive(true);
		}
		else{
			//育成中
			m_Batsu.SetActive(false);
		}
	}

}
