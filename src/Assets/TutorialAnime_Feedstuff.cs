/*
 * Runs a chicken-feeding tutorial. Awake only registers each chicken as a jump target. A reset
 * puts the first chicken in its wait animation and the rest in hungry, and sets the counter to 4.
 * Action(i) shows chicken i waiting, makes it jump, counts down and spawns a wheat item effect.
 * ActiveWheatIcon swaps the popup icon for the wheat icon.
 */
using UnityEngine;

public class TutorialAnime_Feedstuff : TutorialAnimeBase
{
  public exSpriteAnimation[] chickens;
  public GameObject wheatIcon;
  public TextMesh counter1;
  public TextMesh counter2;
  public GameObject popupIcon;

  int counter = 8;
  readonly string hungry = "chicken_hungry";
  readonly string wait   = "chicken_wait";

  protected override void Awake() {
    for (int i = 0; i < chickens.Length; i++) {
      AddAnimalJumpTarget(chickens[i].gameObject);
    }
  }

  protected override void ResetAnimation() {
    base.ResetAnimation();
    counter = 4;
    counter1.text = counter2.text = "4";
    chickens[0].Play(wait);
    for (int i = 1; i < chickens.Length; i++) {
      chickens[i].Play(hungry);
    }
    wheatIcon.SetActive(false);
    popupIcon.SetActive(true);
  }

  void Action(int i)
  {
    chickens[i].Play(wait);
    JumpAnimal(i);

    // With the counter reset to 4, the first Action shows 3, then 2, on both text meshes.
    counter2.text = (--counter).ToString();
    counter1.text = counter2.text;

    CreateUseItemAnimation(chickens[i].transform.position, ItemList.WHEAT, this.transform);
  }

  void ActiveWheatIcon()
  {
    popupIcon.SetActive(false);
    wheatIcon.SetActive(true);
    SoundManager.GetInstance().Play(SoundManager.SE.PopUpTap);
  }
}
