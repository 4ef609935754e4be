/*
 * Flies a ruby sprite toward a random x between -0.8 and 0 at y -2. Once progress passes 1, it
 * hides the ruby and plays "CoinShake" on the ruby icon, and it is destroyed after progress passes
 * 2.
 */
using UnityEngine;


public class UIGetRubyAnimation : MonoBehaviour {
	
	private float m_DeltaTime;
	private float m_AddTimeLimit;
	private Vector3 m_UICoinFirstPos;
	private Vector3 m_UICoinGoalPos;
	private bool m_DisableFlag;
	private float m_RandomX;
	private float m_RandomSpeed;
	public int m_AddRubyCount;
	private float m_AddTime = 0.001f;
	
	void Start () {
		m_UICoinFirstPos = this.transform.localPosition;
		m_RandomX = UnityEngine.Random.Range(-0.8f,0f);
		m_UICoinGoalPos = new Vector3(m_RandomX,-2f,0);
		m_RandomSpeed = UnityEngine.Random.Range(0.01f,0.03f);
		m_AddTimeLimit = 0.02f;
		
		// m_AddRubyCount has to be set before Start runs. A count of 100 gives a 1.5 scale; every
		// other count, 10 included, gives 1.
		switch( m_AddRubyCount ){
			case 100:
				this.GetComponent<exSprite>().scale = new Vector2(1.5f,1.5f);
				break;
			case 10:
				this.GetComponent<exSprite>().scale = new Vector2(1f,1f);
				break;
			default:
				this.GetComponent<exSprite>().scale = new Vector2(1f,1f);
				break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		CoinAnimation();
	}
	
	public void CoinAnimation(){
		if( m_DeltaTime > 0.1f )m_AddTime *= 1.3f;
		if( m_AddTime > m_AddTimeLimit)m_AddTime = m_AddTimeLimit;
		// Like the coin effect, progress advances by Time.deltaTime times 1.2 plus the growing
		// bonus. The bonus is added per frame, not per second, so higher frame rates finish the
		// flight sooner.
		m_DeltaTime += Time.deltaTime * 1.2f + m_AddTime;
		this.transform.localPosition = Vector3.Slerp(m_UICoinFirstPos,m_UICoinGoalPos,m_DeltaTime);
		if(m_DeltaTime > 1f && !m_DisableFlag){
			m_DisableFlag = true;
			this.GetComponent<exSprite>().color = Color.clear;
			
			Transform t = UIController.sInstance.m_RubyIcon.transform;
			t.animation.Play("CoinShake");
			
		}else if(m_DeltaTime >  2f ){
			m_DeltaTime = 0f;
			DestroyThis();
		}
	}
	
	private void DestroyThis(){
		Destroy(this.gameObject);
	}
}
