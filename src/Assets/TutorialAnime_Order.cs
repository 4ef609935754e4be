/*
 * Runs an order-memo tutorial. A reset sets both counters to 3 and shows the label instead of the
 * icon. ActiveIcon swaps in the icon with a sound, and DeactiveIcon swaps it back and lowers the
 * counters to 2. SetCounter also refreshes the title from its string key.
 */
using UnityEngine;

public class TutorialAnime_Order : TutorialAnimeBase
{
#region debug editor
    public GameObject m_icon;
    public GameObject m_label;

    public TextMesh counter1;
    public TextMesh counter2;
    public TextMeshHelper title;
#endregion

  void SetCounter(int n)
  {
    string s = string.Empty + n;
    counter2.text = s; counter1.text = s;
    title.SetTextByKeyString("NORMAL_MEMO_TITLE");
  }

  protected override void ResetAnimation()
  {
    base.ResetAnimation();
    SetCounter(3);
    m_icon.SetActive(false);
    m_label.SetActive(true);
  }


  void ActiveIcon()
  {
    m_icon.SetActive(true);
    m_label.SetActive(false);
    SoundManager.GetInstance().Play(SoundManager.SE.PopUpTap);
  }
  void DeactiveIcon()
  {
    m_icon.SetActive(false);
    m_label.SetActive(true);
    SetCounter(2);
  }

  void PlayBasketSE()
  {
    SoundManager.GetInstance().Play(SoundManager.SE.BasketTap);
  }
  
}
