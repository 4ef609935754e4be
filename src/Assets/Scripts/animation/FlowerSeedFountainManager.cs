/*
 * Runs a seed fountain in two frame-counted phases. Animate keeps the emitter on until progress
 * passes 1. AfterAnimTimer then releases up to five ExperienceStar objects at half-unit steps,
 * stops emission, and once progress passes 8 deactivates this object. The flag is cleared at the
 * end, so the next activation starts at Animate again.
 */
using UnityEngine;

public class FlowerSeedFountainManager : MonoBehaviour {

  private float m_DeltaTime;
  private float m_AddTime = 0.1f;
  public ParticleEmitter m_Emitter;
  private bool m_FountainAnimFlag;

  public GameObject[] m_StarList;
  /// <summary>
  /// One entry per star; m_StarList needs at least five entries, each with an ExperienceStar.
  /// </summary>
  private bool[] m_StarAnimatedFlag = new bool[5];

  public ItemList m_GrowItem;

  public int m_RandomStarCount;

	// Update is called once per frame
	void Update () {
    if(!m_FountainAnimFlag){
      Animate();
    }else{
      AfterAnimTimer();
    }
	}

  public void Animate(){
    m_Emitter.emit = true;
    // Advances 0.1 per frame, so this phase lasts about ten frames.
    m_DeltaTime += m_AddTime;
    
    if(m_DeltaTime > 1.0f){
      // A downward force pulls the particles back while the stars are released.
      GetComponent<ParticleAnimator>().force = new Vector3(0,-30,0);
      // Set to 5 here, so both conditional stars below are released.
      m_RandomStarCount = 5;
      m_FountainAnimFlag = true;
      m_StarAnimatedFlag = new bool[5];
      m_DeltaTime = 0.0f;
    }
  }

  public void AfterAnimTimer(){
    m_DeltaTime += m_AddTime;

    // Each star fires once, roughly five frames apart at 0.1 per frame, and receives the growing
    // item.
    if(m_DeltaTime > 0.5f
     && !m_StarAnimatedFlag[0]){
      m_StarAnimatedFlag[0] = true;
      m_StarList[0].SetActive(true);
      m_StarList[0].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)m_GrowItem;
    }
    if(m_DeltaTime > 1.0f
     && !m_StarAnimatedFlag[1]){
      m_StarAnimatedFlag[1] = true;
      m_StarList[1].SetActive(true);
      m_StarList[1].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)m_GrowItem;
    }
    if(m_DeltaTime > 1.5f
       && !m_StarAnimatedFlag[2]){
      m_StarAnimatedFlag[2] = true;
      m_StarList[2].SetActive(true);
      m_StarList[2].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)m_GrowItem;
    }
    if(m_DeltaTime > 2.0f
      && !m_StarAnimatedFlag[3]){
        if(m_RandomStarCount > 3){
        m_StarAnimatedFlag[3] = true;
        m_StarList[3].SetActive(true);
        m_StarList[3].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)m_GrowItem;
      }else{
        // With fewer stars, emission stops early.
        m_Emitter.emit = false;
      }
    }
    if(m_DeltaTime > 2.5f
      && !m_StarAnimatedFlag[4]){
      if(m_RandomStarCount > 4){
        m_StarAnimatedFlag[4] = true;
        m_StarList[4].SetActive(true);
        m_StarList[4].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)m_GrowItem;
      }else{
        m_Emitter.emit = false;
      }
    }

    if(m_DeltaTime > 3.0f){
      m_Emitter.emit = false;
    }

    // After about 80 frames the force is cleared and the object disabled, with m_DeltaTime and the
    // flag reset for reuse.
    if(m_DeltaTime > 8.0f){
      GetComponent<ParticleAnimator>().force = Vector3.zero;
      m_DeltaTime = 0.0f;
      m_FountainAnimFlag = false;
      gameObject.SetActive(false);
    }
  }

}
