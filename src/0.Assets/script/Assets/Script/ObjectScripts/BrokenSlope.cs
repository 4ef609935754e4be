/*
 * Makes the slope sprite opaque white once the FallOfMeteorite tutorial has ended, if the sprite
 * is fully transparent.
 */
using UnityEngine;

public class BrokenSlope : MonoBehaviour
{
	[SerializeField]
	private exSprite m_SlopeSprite;
	
	private void Update()
	{
		if (m_SlopeSprite.color.a == 0 && TutorialController.IsTutorialEnd("FallOfMeteorite"))
		{
			m_SlopeSprite.color = new Color(1,1,1,1);
		}
	}
}
