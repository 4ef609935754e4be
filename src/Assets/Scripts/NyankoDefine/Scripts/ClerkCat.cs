/*
 * Plays each part's tap clip, named "<default clip name>" plus m_TapActionName, when TapAction is
 * called. Update then waits until the check target's tap clip stops and returns every part to its
 * default clip.
 */
using UnityEngine;

public class ClerkCat : MonoBehaviour {

	public Animation[] m_AnimationParts;
    public Animation m_TapFinishCheckTarget;
    /// <summary>
    /// Set by TapAction and cleared in Update once the check target's tap clip has stopped.
    /// </summary>
    private bool      m_TapActionFlag = false;
    public string     m_TapActionName = "Tap";

	void Start () 
	{
	
	}

    void Update()
    {
        if (m_TapActionFlag)
        {
            // The tap clip name is the target's default clip name plus m_TapActionName, so "Walk"
            // with the default suffix looks for "WalkTap".
            if (! m_TapFinishCheckTarget.IsPlaying(m_TapFinishCheckTarget.clip.name + m_TapActionName))
            {
                m_TapActionFlag = false;
                for (int i = 0; i < m_AnimationParts.Length; i++)
                {
                    m_AnimationParts[i].Play(m_AnimationParts[i].clip.name);
                }
            }
        }
    }

	public void TapAction()
	{
        m_TapActionFlag = true;

		for (int i = 0; i < m_AnimationParts.Length; i++)
		{
			// Each part needs a clip named its default clip name plus the suffix.
			m_AnimationParts[ i ].Play(m_AnimationParts[ i ].clip.name + m_TapActionName);
		}
	}
}
