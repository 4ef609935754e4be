/*
 * Moves an effect object along a Slerp arc from its start position to a point about 5 units up.
 * Once progress passes 1, it stops the particles of its direct children, runs the callback given
 * to SetCallback and plays a sound. Progress grows each frame by Time.deltaTime times m_Speed plus
 * a bonus, and the object destroys itself once progress passes 5.
 */
using UnityEngine;
using System;


public class ShopExpAnimation : MonoBehaviour
{

	private float m_DeltaTime;
	public float   m_AddTime;
	public float   m_AddTimeLimit;
	private Vector3 m_FirstPos;
	private Vector3 m_GoalPos;
	private bool 	m_DisableFlag;
	private float 	m_RandomY;
	public float 	m_Speed;
	private Action 	m_AfterAct = null;
	private bool 	m_WaitAnimationFlag = false;
	void Start () {
		m_FirstPos = this.transform.localPosition;
		m_RandomY = UnityEngine.Random.Range(-0.1f, 0.1f);
		m_GoalPos = new Vector3(0,5 + m_RandomY ,0);
	}
	
	// Update is called once per frame
	void Update () {
		Animate();
	}
	
	public void Animate(){

		// After progress passes 0.1 the bonus grows 30% per frame until it reaches m_AddTimeLimit.
		// The bonus is added per frame rather than per second, so higher frame rates finish the
		// flight sooner.
		if( m_DeltaTime > 0.1f )m_AddTime *= 1.3f;
		if( m_AddTime > m_AddTimeLimit)m_AddTime = m_AddTimeLimit;
		m_DeltaTime +=Time.deltaTime * m_Speed + m_AddTime;
		this.transform.localPosition  = Vector3.Slerp(m_FirstPos,m_GoalPos,m_DeltaTime);
		if(m_DeltaTime > 1f && !m_DisableFlag  ){
			m_DisableFlag = true;

			foreach( Transform child in this.transform){
				ParticleEmitter pe = child.GetComponent<ParticleEmitter>();
				if( pe != null) pe.emit = false;
			}

			if (m_AfterAct != null) {
				m_AfterAct();
			}
			SoundManager.GetInstance().Play(SoundManager.SE.ShopExperience, -1);

		}else if(m_DeltaTime >  5f ){
			m_DeltaTime = 0f;
			DestroyThis();
		}
	}
	
	private void DestroyThis(){
		Destroy(this.gameObject);
	}
	
	public void SetCallback(Action afterAct){
		m_AfterAct = afterAct;
	}
	
}
