/*
 * Spins the object about z without stopping. The timer advances m_SpeedRate turns per second, so
 * the default 0.3 completes a turn in about 3.3 s before the timer wraps to 0.
 */
using UnityEngine;

public class BackLightAnimation : MonoBehaviour 
{
    private float m_DeltaTime;
    private float m_SpeedRate = 0.3f;

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        Animate();

	}



    private void Animate()
    {
        m_DeltaTime += Time.deltaTime*m_SpeedRate;

        transform.localEulerAngles = Vector3.Lerp(Vector3.zero,new Vector3(0f,0f,360f), m_DeltaTime);

        if(m_DeltaTime 
            >= 1f)
        {
            m_DeltaTime = 0f;
        }
    }

    public void SetSpeedRate(float rate)
    {
        m_SpeedRate = rate;
    }
}
