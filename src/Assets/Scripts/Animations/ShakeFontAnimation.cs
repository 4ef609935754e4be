/*
 * Shows a text object briefly. StartShakeAnimation activates it and adds to a running count, a
 * step value rises to 1 and falls back to 0 over four frames, and then a frame-counted timer hides
 * it again and clears the count.
 */
using UnityEngine;

public class ShakeFontAnimation : MonoBehaviour
{
	int m_AddNumberCounter;	
	Vector2 m_FontDefScale;
	Vector2 m_FontDefOffset;
	Color m_FontDefColor;
	bool m_AnimateFlag;
	bool m_ShakeVectorSwitcher;
	float m_AnimationDeltaTime;
	float m_DisableTimer;
	bool m_DisableWaitFlag;
	
	void Start()
	{
		gameObject.SetActive(false);
	}
	
	void Update()
	{
		if(m_AnimateFlag)
		{
			Animate();
		}
		else if(m_DisableWaitFlag)
		{
			DisableWait();
		}
	}
	
	void Animate()
	{
		// Steps of 0.5 per frame go 0.5, 1.0 (turn), 0.5, 0.0 (end), so the shake lasts four
		// frames.
		m_AnimationDeltaTime += (!m_ShakeVectorSwitcher ? 0.5f : -0.5f);
		
		if(!m_ShakeVectorSwitcher && m_AnimationDeltaTime >= 1.0f)
		{
			m_ShakeVectorSwitcher = true;
		}
		else if(m_ShakeVectorSwitcher && m_AnimationDeltaTime <= 0.0f)
		{
			m_ShakeVectorSwitcher = false;
			m_AnimationDeltaTime = 0;
			m_DisableWaitFlag = true;
			m_AnimateFlag = false;
		}
	}
	
	void DisableWait()
	{
		// Adds 0.05 per frame, so the object hides after about 60 frames; a new
		// StartShakeAnimation resets this timer and keeps the text visible.
		m_DisableTimer += 0.05f;
		
		if(m_DisableTimer >= 3.0f)
		{
			m_DisableTimer = 0;
			m_AddNumberCounter = 0;
			m_DisableWaitFlag = false;
			gameObject.SetActive(false);
		}
		else if(m_DisableTimer >= 2.0f)
		{
		}
	}

	public void StartShakeAnimation(int count)
	{
		gameObject.SetActive(true);
		m_DisableTimer = 0;
		m_AddNumberCounter += count;
		m_AnimateFlag = true;
	}	
}
