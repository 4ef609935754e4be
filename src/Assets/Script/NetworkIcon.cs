/*
 * Connecting indicator: it sets the connecting message once in Start and restarts the running
 * animation whenever it stops, so the animation loops while the object is active.
 */
using UnityEngine;


public class NetworkIcon : MonoBehaviour
{
	public TextMeshHelper m_NetworkingText;
	public exSpriteAnimation m_IconAnimation;
    private const string IconAnimationName = "runFlont";

	void Start()
	{
		m_NetworkingText.SetTextByKeyString( "CONNECTING_MESSAGE", false, string.Empty );
	}

	void Update()
	{
		if(!m_IconAnimation.IsPlaying(IconAnimationName))
		{
			m_IconAnimation.Play(IconAnimationName);
		}
	}
}
