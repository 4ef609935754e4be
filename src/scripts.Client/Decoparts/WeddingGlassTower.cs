/*
 * Toggles a glass tower between a pouring animation with sound and a reset animation on each tap.
 */
using UnityEngine;

public class WeddingGlassTower : DecopartsManager
{		
	[SerializeField]
	private Animation m_Animation;
	private bool m_IsPouring;	//	アニメーション再生中のフラグ
		
	public override void TapAction(){
		if (m_IsPouring == false) {
			m_IsPouring = true;
			m_Animation.Play ("GlassTower");
			SoundManager.GetInstance().Play(SoundManager.SE.WEDDINGGLASSTOWER,-1);
		} else {
			m_IsPouring = false;
			m_Animation.Stop ();
			m_Animation.Play ("GlassTowerReset");
		}
	}
	
	protected override void Update()
	{
		base.Update();
		// While the tower is not fixed, each frame clears the flag and replays the reset, so the
		// next tap pours.
		if (objManager.IsFixed() == true) {
		} else {
			m_IsPouring = false;
			m_Animation.Stop ();
			m_Animation.Play ("GlassTowerReset");
		}
	}
}
