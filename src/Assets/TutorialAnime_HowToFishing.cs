/*
 * Forwards SummonCat and StartFishing to a TutorialFishingPoint; every reset also resets that
 * point and reactivates each object in tutorialFishes.
 */
using UnityEngine;

public class TutorialAnime_HowToFishing : TutorialAnimeBase
{
  [SerializeField] Transform hand = null;
  [SerializeField] TutorialFishingPoint tutorialFishingPoint = null;
  [SerializeField] GameObject[] tutorialFishes = null;

  protected override void Awake()
  {
    base.Awake();
  }


  protected override void ResetAnimation()
  {
    base.ResetAnimation();
    tutorialFishingPoint.Reset();

    foreach(GameObject p in tutorialFishes){
      p.SetActive(true);
    }
  }

  public void SummonCat()
  {
    tutorialFishingPoint.SummonCat();
  }
  public void StartFishing()
  {
    tutorialFishingPoint.StartFishing();
  }
}
