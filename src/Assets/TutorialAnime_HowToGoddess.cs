using UnityEngine;

public class TutorialAnime_HowToGoddess : TutorialAnimeBase
{
  [SerializeField] Transform hand = null;
  [SerializeField] TextMeshHelper m_CounterHelper = null;
  [SerializeField] TextMesh m_CounterMesh = null;

  private int m_TouchCount = 0;
  private int m_TapLimitCount = 10;


  protected override void Awake()
  {
    base.Awake();
  }

  protected override void ResetAnimation()
  {
    base.ResetAnimation();

    m_TouchCount = 0;
    m_CounterHelper.gameObject.SetActive(false);
  }

  /// <summary>
  /// Each call raises the touch count and shows the taps left, restarting the Counter animation.
  /// Starting from a reset, the third call shows 10 − 3 = 7.
  /// </summary>
  public void CountDown()
  {
    m_TouchCount ++; 

    m_CounterMesh.characterSize = 0.2f;
    m_CounterHelper.Color = Color.white;
    m_CounterHelper.SetText((m_TapLimitCount - m_TouchCount).ToString());
    
    m_CounterHelper.animation.Play("Counter");
    m_CounterHelper.gameObject.SetActive(true);
  }

}
