/*
 * Flies this sprite from where it spawned to a goal set by SetGoalPosition. On arrival it hides
 * the sprite, plays a sound and triggers a signboard animation, then destroys the object. The goal
 * stays at Vector3.zero until SetGoalPosition is called.
 */
using UnityEngine;


public class EventExpFishingAnimation : MonoBehaviour {
  //Property
  private float m_DeltaTime;
  [SerializeField]
  private float m_Speed = 0.2f;
  private float m_AddTime = 0.001f;
  private float m_AddTimeLimit;
  //startpos, goalpos
  private Vector3 m_UIStarFirstPos;
  private Vector3 m_UIStarGoalPos;

  private bool m_DisableFlag;

  private Transform m_Target;

  public ParticleEmitter m_Spark1;

//--------------------------------------------

  private void Start(){
    m_UIStarFirstPos = transform.position;

    Debug.Log("StartPos" + m_UIStarFirstPos);

    m_AddTimeLimit = 0.02f;

    // With the easy-draw preference on, the spark particles are switched off.
    if(m_Spark1 != null && PrefsAccessor.GetEasyDraw()){
      m_Spark1.emit = false;
    }
  }

  private void Update(){
    StarAnimation();
  }

  //Fly Each Star
  public void StarAnimation(){
    // Past 10% progress, the extra per-frame step grows 1.3× each frame from 0.001 up to the 0.02
    // cap, reached after about a dozen frames, so the flight speeds up toward the end.
    if(m_DeltaTime > 0.1f){
      m_AddTime *= 1.3f;
    }
    if(m_AddTime > m_AddTimeLimit){
      m_AddTime = m_AddTimeLimit;
    }

    m_DeltaTime += Time.deltaTime * m_Speed + m_AddTime;
    //Vector3.Lerpだと前半が急激に移動するので、Slerpを使用
    Vector3 mid = Vector3.Slerp(m_UIStarFirstPos, m_UIStarGoalPos, m_DeltaTime);
    // Slerp clamps at the goal once progress passes 1; z is forced to -550 regardless of start and
    // goal.
    transform.position = new Vector3(mid.x, mid.y, -550.0f);

    // m_DisableFlag makes the arrival actions run once, and the signboard is not restarted while
    // its loop clip plays. The object then lingers invisibly until progress passes 2 before it is
    // destroyed.
    if(m_DeltaTime > 1.0f && !m_DisableFlag){
      m_DisableFlag = true;
      GetComponent<exSprite>().color = Color.clear;
      EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ExperienceEnter, -1);
      if(m_Target != null
       && !m_Target.animation.IsPlaying("FishingSignboradLoop")){
        m_Target.animation.Play("FishingSignborad");
      }
    }
    //DestroyThis
    else if(m_DeltaTime > 2.0f){
      m_DeltaTime = 0.0f;
      DestroyThis();
    }

  }

  private void DestroyThis(){
    Destroy(gameObject);
  }

  public void SetGoalPosition(Vector3 pos, Transform target){
    m_UIStarGoalPos = pos;
    m_Target = target;
  }
}
