/*
 * Shows five flower-seed animations at once, each with its own clip, ApperFlowerSeed1 to
 * ApperFlowerSeed5. It hides them again after seedTimeDistance seconds. The array needs at least
 * five entries. The hide runs in a coroutine on this behaviour, so the base reset's
 * StopAllCoroutines cancels a hide still pending.
 */
using UnityEngine;
using System.Collections;

public class TutorialAnime_HowToButterfly : TutorialAnimeBase
{
[SerializeField] Transform hand = null;

[SerializeField] Animation[] tutorialSeeds = null;			//!< チュートリアルの種

/// <summary>
/// Seconds between showing the seeds and hiding them again.
/// </summary>
[SerializeField] float seedTimeDistance = 0.2f;

  protected override void Awake()
  {
    base.Awake();
  }


  protected override void ResetAnimation()
  {
    base.ResetAnimation();
  }

  public void ActiveFlowerSeeds()
  {
    StartCoroutine(_ActiveFlowerSeeds());
  }
  
  public IEnumerator _ActiveFlowerSeeds()
  {
    tutorialSeeds[0].gameObject.SetActive(true);
    tutorialSeeds[1].gameObject.SetActive(true);
    tutorialSeeds[2].gameObject.SetActive(true);
    tutorialSeeds[3].gameObject.SetActive(true);
    tutorialSeeds[4].gameObject.SetActive(true);
    tutorialSeeds[0].Play("ApperFlowerSeed1");
    tutorialSeeds[1].Play("ApperFlowerSeed2");
    tutorialSeeds[2].Play("ApperFlowerSeed3");
    tutorialSeeds[3].Play("ApperFlowerSeed4");
    tutorialSeeds[4].Play("ApperFlowerSeed5");
    yield return new WaitForSeconds(seedTimeDistance);
    tutorialSeeds[0].gameObject.SetActive(false);
    tutorialSeeds[1].gameObject.SetActive(false);
    tutorialSeeds[2].gameObject.SetActive(false);
    tutorialSeeds[3].gameObject.SetActive(false);
    tutorialSeeds[4].gameObject.SetActive(false);
  }

}
