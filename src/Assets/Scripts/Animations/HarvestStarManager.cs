/*
 * Fires a star particle burst at random: every two seconds of idle time it draws against
 * m_ParticleRate, and a started burst is switched off after three seconds. The easy-draw
 * preference suppresses both.
 */
using UnityEngine;

public class HarvestStarManager : MonoBehaviour
{
	float m_CheckAnimationTime = 0;
	float m_LastAnimatedTime = 0;
	float m_StarAnimationTime = 0;
	ParticleEmitter m_StarEmitter;
	public float m_ParticleRate = 0.5f;
	
	void Start()
	{
		m_StarEmitter = GetComponent<ParticleEmitter>();
	}
	
	void Update()
	{
		if(!m_StarEmitter.emit)
		{
			//発生
			Animate();
		}
		else
		{
			//発生中
			EmitterTimer();
		}
	}
	
	public void Animate()
	{
		if(!PrefsAccessor.GetEasyDraw())
		{
			m_CheckAnimationTime += Time.deltaTime;
			
			// Fires once per even whole second, such as 2, 4 and 6 s. Second 0 is skipped because
			// m_LastAnimatedTime starts at 0, and this clock pauses while the emitter runs.
			if((int)m_CheckAnimationTime % 2 == 0 && m_LastAnimatedTime != (int)m_CheckAnimationTime)
			{
				//二秒単位で確率抽選
				m_LastAnimatedTime = (int)m_CheckAnimationTime;
				
				var value = Random.value;
				if(value < m_ParticleRate)
				{
					m_StarEmitter.emit = true;
				}
			}
		}
	}
	
	public void EmitterTimer()
	{
		if (!PrefsAccessor.GetEasyDraw())
		{
			m_StarAnimationTime += Time.deltaTime;
			//3秒カウントしたら発生させない
			if (m_StarAnimationTime >= 3f)
			{
				m_StarAnimationTime = 0;
				m_StarEmitter.emit = false;
			}
		}
		else if (m_StarEmitter.emit)
		{
			m_StarAnimationTime = 0;
			m_StarEmitter.emit = false;
		}
	}
}
