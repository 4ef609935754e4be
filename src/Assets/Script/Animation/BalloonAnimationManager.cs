/*
 * Handles a tapped balloon: TouchBalloon hides its sprite, line and light, starts star particles,
 * speeds up the linked cat and plays the balloon sound if asked. A coroutine then destroys the
 * object one second later.
 */
using UnityEngine;
using System.Collections;

public class BalloonAnimationManager : MonoBehaviour 
{
    public CatBalloonAnimationManager m_CatBalloonManager;

    public GameObject m_Line;
    public GameObject m_Light;
    public ParticleEmitter m_StarParticle;



	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    /// <summary>
    /// 風船をタッチしたとき
    /// </summary>
    public void TouchBalloon(bool isSoundOn)
    {
        GetComponent<exSprite>().enabled = false;
        m_Line.gameObject.SetActive(false);
        m_Light.gameObject.SetActive(false);

        m_StarParticle.gameObject.SetActive(true);
        m_StarParticle.emit = true;

        //ねこを走らせる
        m_CatBalloonManager.SpeedUp();

        if(isSoundOn)
        {
            SoundManager.GetInstance().Play(SoundManager.SE.BALLOON, -1);
        }
        StartCoroutine(DestroyDelay());
    }

    private IEnumerator DestroyDelay()
    {
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }
}
