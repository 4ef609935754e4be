/*
 * Moves one fish shadow along a looping path from a FishAnimalController. Over its lifetime the
 * shadow fades in, holds and fades out while turning to face its motion, and then the object is
 * destroyed. Setup must be called before Start, which reads the controller's path.
 */
using UnityEngine;

public class FishAnimationManager : MonoBehaviour {
  //Property
  [SerializeField]
  private float m_minSpeed;
  [SerializeField]
  private float m_maxSpeed;
  [SerializeField]
  private float m_fadeTime;
  [SerializeField]
  private float m_aliveTime;
  private float m_Timer;

  [SerializeField]
  private exSprite m_shadow;
  [SerializeField]
  private GameObject m_fish;
  public exSprite m_FishSprite;
  public bool m_IsBigAnimal;

  private bool m_IsTouched = false;

  private FishAnimalController m_fishController;
  private Vector3 beforePosition = Vector3.zero;
  
  public void Setup( FishAnimalController controller )
  {
    m_fishController = controller;
  }

	// Use this for initialization
  void Awake()
  {
    // The shadow starts transparent and the fish object starts hidden.
    m_shadow.color = new Color(1f, 1f, 1f, 0f);

    m_fish.gameObject.SetActive(false);
  }

  void Start()
  {
    float speed = Random.Range( m_minSpeed, m_maxSpeed );
    // The requested path length equals the distance covered in the lifetime at the chosen speed,
    // e.g. speed 2 and aliveTime 10 ask for 20 units.
    float addLength = m_aliveTime * speed;
    Vector3[] path = m_fishController.GetPath( addLength );
    // Mirrors path[1] through path[0] so the first frame's heading matches the first segment;
    // path[0] (0,0) and path[1] (1,0) give (-1,0). The path needs at least two points.
    beforePosition = path[0] + path[0] - path[1];
    transform.position = path[0];

    iTween.MoveTo(gameObject, iTween.Hash(
      "path", path,
      "speed", speed,
      "easetype", iTween.EaseType.linear,
      "looptype", iTween.LoopType.loop
      ));
  }
  
	// Update is called once per frame
	void Update () {
    m_Timer += Time.deltaTime;
    _SetShadow();
	}

  private void _SetShadow()
  {
    // With the shadow inactive this returns before the rotation and the lifetime check, so the
    // object is not destroyed.
    if( !m_shadow.gameObject.activeSelf )
      return;

    //徐々に現れる
    if( m_Timer < m_fadeTime ){
      // With fadeTime 1 and aliveTime 10, 0–1 s fades in, 1–9 s stays white and 9–10 s fades out.
      float t = 1.0f/m_fadeTime * m_Timer;
      t = Mathf.Clamp01( t );
      m_shadow.color = Color.Lerp(new Color(1f, 1f, 1f, 0f),Color.white, t );
    }
    //通常
    else if( m_Timer < m_aliveTime - m_fadeTime ){
      m_shadow.color = Color.white;
    }
    //徐々に消える
    else{
      float startTimer = m_aliveTime - m_fadeTime;
      float t = 1.0f/m_fadeTime * (m_Timer-startTimer);
      t = Mathf.Clamp01( t );
      m_shadow.color = Color.Lerp(Color.white,new Color(1f, 1f, 1f, 0f), t );
    }

    Vector3 localVec = transform.position - beforePosition;
    // Atan2 gives the heading in degrees from +x; subtracting 90 points the sprite's up axis along
    // the motion.
    transform.localRotation = Quaternion.Euler( 0, 0, Mathf.Atan2( localVec.y, localVec.x ) * Mathf.Rad2Deg - 90f);
    beforePosition = transform.position;

    //生存時間が終了したら、消去する
    if( m_Timer > m_aliveTime && !m_IsTouched ){
      Destroy(gameObject);
    }
  }

  public void TouchAnimal()
  {
  }
}
