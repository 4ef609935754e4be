/*
 * Uses the base tutorial loop unchanged; its Awake and ResetAnimation only call the base versions.
 */
using UnityEngine;

public class TutorialAnime_EquipRod : TutorialAnimeBase
{
[SerializeField] Transform hand = null;


  protected override void Awake()
  {
    base.Awake();
  }

  protected override void ResetAnimation()
  {
    base.ResetAnimation();
  }

}
