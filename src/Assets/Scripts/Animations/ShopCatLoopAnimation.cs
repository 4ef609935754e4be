/*
 * Restarts the cat's "waitflont" clip and the matching apron clip together whenever
 * m_Animation.IsPlaying("") returns false.
 */
using UnityEngine;

public class ShopCatLoopAnimation : MonoBehaviour
{
	public exSpriteAnimation m_Animation;

	public exSpriteAnimation m_ApronAnimation;
	
	void Start()
	{
	
	}

	void Update()
	{
		if(!m_Animation.IsPlaying(""))
		{
			m_Animation.Play("waitflont");
			m_ApronAnimation.Play("APRON_waitfront");
		}
	}
}
