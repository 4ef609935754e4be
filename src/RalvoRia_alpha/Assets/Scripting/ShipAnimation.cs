/*
 * Bobs the ship sprite every frame. m_DeltaTime climbs by 0.01 to about 1 and then falls back to
 * 0, so the offset moves between (0,0) and (0,0.2) over roughly 100 frames each way.
 */
using UnityEngine;

public class ShipAnimation : MonoBehaviour {

    public exSprite m_Ship;
    bool m_DownFlag = false;
    float m_DeltaTime = 0;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        IdlingAnimation();
	}

    void IdlingAnimation()
    {
        if (this.m_DeltaTime < 1.0f && m_DownFlag == false)
        {
            this.m_DeltaTime += 0.01f;
        }
        else if (this.m_DeltaTime > 0.0f)
        {
            this.m_DownFlag = true;
            this.m_DeltaTime -= 0.01f;
        }
        else
        {
            this.m_DownFlag = false;
        }
        this.m_Ship.offset = Vector2.Lerp(Vector2.zero, new Vector2(0.0f, 0.2f), this.m_DeltaTime);
    }
}
