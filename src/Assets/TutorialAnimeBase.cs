/*
 * Drives a looping tutorial animation on the required Animation component. Play looks up the named
 * clip and records the hand's starting transform. It then adds an event at the clip's end that
 * calls OnFinishAnimation, resets the scene and starts playback. Each time the clip ends,
 * OnFinishAnimation enables the tutorial close button the first time only, resets and replays the
 * same state, so the clip loops. Play must run before any reset or finish handling, because both
 * use the stored AnimationState. Subclasses extend Awake and ResetAnimation and expose methods
 * that the clips call as animation events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Animation))]
public class TutorialAnimeBase : MonoBehaviour {

	[SerializeField] protected GameObject handImage = null;
	[SerializeField] protected GameObject popup = null;
	[SerializeField] protected GameObject itemIcon = null;
	[SerializeField] protected GameObject itemIconOnpopup = null;

  TutorialBase tutorialBase;
  AnimationState animeState;

  Vector3 defaultHandPosition = Vector3.zero;
  Vector3 defaultHandScale = Vector3.one;
  Quaternion defaultHandRotate = Quaternion.identity;

  List<GameObject> deleteObjectWhenReset = new List<GameObject>();

  List<GameObject> animalList = new List<GameObject>();
  List<Vector3> animalStartPosition = new List<Vector3>();

  // アイテム獲得演出
  [SerializeField] UseItemAnimation useItemAnimePrefab = null;
  protected void CreateUseItemAnimation(Vector3 position, ItemList item, Transform parent)
  {
    // The effect is raised 218.75 units and pulled 2 units nearer in z from the given world
    // position before it is placed.
    position += new Vector3(0, 218.75f, -2);

    // アイテム獲得画面生成
    UseItemAnimation anime = UseItemAnimation.Instantiate(useItemAnimePrefab, item, Vector3.zero);
    anime.transform.parent = parent;
    anime.transform.position = position;
    // m_lastPositionY is set 156.25 units below the local y that results from the world placement
    // above.
    anime.m_lastPositionY = anime.transform.localPosition.y - 156.25f;

    // Registering the effect here lets ResetAnimation destroy it when the loop restarts.
    deleteObjectWhenReset.Add(anime.gameObject);
  }

  /// <summary>
  /// Set on the first completed pass, so ActiveCloseButton runs once however many times the clip
  /// loops.
  /// </summary>
  bool alreadyFinished = false;


  // Use this for initialization
  protected virtual void Awake() {
    // The popup starts hidden and at zero scale, and stays collapsed until OpenPopup plays its
    // opening animation.
    if(popup){
      popup.SetActive(false);
      popup.transform.localScale = Vector3.zero;
    }
    if(handImage){
      // Every sibling of the hand under the shared parent is hidden, leaving the hand as the only
      // visible child of that parent.
      foreach(Transform t in handImage.transform.parent){
        if(t != handImage.transform){
          t.gameObject.SetActive(false);
        }
      }
      handImage.transform.parent.gameObject.SetActive(true);
    }

    if(itemIcon){
      itemIcon.SetActive(false);
    }
    // The icon drawn on the popup starts visible and the standalone icon hidden; ShowItemIcon
    // swaps the two.
    if (itemIconOnpopup) {
      itemIconOnpopup.SetActive(true);
    }
  }

  /// <summary>
  /// Reached through the animation event that Play places at the clip's end, then replays the
  /// stored state so the clip runs again.
  /// </summary>
  protected virtual void OnFinishAnimation() {
    if (alreadyFinished == false) {
      alreadyFinished = true;
      TutorialController.ActiveCloseButton();
    }
    ResetAnimation();
    animation.Play(animeState.name);
  }

  protected virtual void ResetAnimation()
  {
    if (popup != null) {
      popup.SetActive(false);
    }
    if(itemIcon != null){
      itemIcon.SetActive(false);
    }
    if (itemIconOnpopup) {
      itemIconOnpopup.SetActive(true);
    }
    // Rewinding the stored state keeps a replay from starting mid-clip.
    animeState.time = 0;
    if (handImage) {
      Transform t = handImage.transform;
      t.localPosition = defaultHandPosition;
      t.localScale = defaultHandScale;
      t.localRotation = defaultHandRotate;
    }
    // Destroys everything spawned through CreateUseItemAnimation during the last pass, then
    // empties the list so nothing is destroyed twice.
    foreach (GameObject o in deleteObjectWhenReset) {
      Destroy(o);
    }
    deleteObjectWhenReset.Clear();
    ResetAnimalPosition();
  }

  /// <summary>
  /// The hand's transform is captured here rather than in Awake, so resets return it to its pose at
  /// the moment Play is called.
  /// </summary>
  public void Play(TutorialBase tutorial, string animeName)
  {
    tutorialBase = tutorial;
    var anime = animation[animeName];
    animeState = anime;
    if (anime == null) {
      Debug.LogError("チュートリアル演出'" + animeName + "'が存在しない");
    }
    if (handImage)
    {
      Transform hand = handImage.transform;
      defaultHandPosition = hand.localPosition;
      defaultHandScale = hand.transform.localScale;
      defaultHandRotate = hand.transform.localRotation;
    }

    // The event sits at the clip's length, so OnFinishAnimation fires on the clip's last frame.
    AnimationEvent evt = new AnimationEvent();
    evt.time = anime.length;
    evt.stringParameter = "OnFinishAnimation";
    evt.functionName = "OnFinishAnimation";
    animation.GetClip(animeName).AddEvent(evt);

    ResetAnimation();
    animation.Play(animeName);
  }

  /// <summary>
  /// Positions are stored at registration, and ResetAnimalPosition matches them to objects by
  /// index.
  /// </summary>
  protected void AddAnimalJumpTarget(GameObject obj) {
    animalList.Add(obj);
    animalStartPosition.Add(obj.transform.localPosition);
  }

  private void ResetAnimalPosition() {
    for (int i = 0; i < animalList.Count; i++) {
      animalList[i].transform.localPosition = animalStartPosition[i];
    }
    // This stops any jump still running so it cannot move an animal after the reset. It also stops
    // every other coroutine on this behaviour.
    StopAllCoroutines();
  }

  protected void JumpAnimal(int i) {
    StartCoroutine(_JumpAnimal(i));
  }
  /// <summary>
  /// delta rises by 3 per second, so a jump lasts about a third of a second. At delta 0.25 the
  /// object is 0.5 units up, at 0.5 it is 1 unit up, and at 0.75 it is back to 0.5. A jump starts
  /// from the object's current position, not from its registered one.
  /// </summary>
  private IEnumerator _JumpAnimal(int i) {
    float delta = 0;
    Transform trans = animalList[i].transform;
    Vector3 startPos = trans.localPosition;
    Vector3 endPos = startPos + Vector3.up;
    while (delta < 1) {
      delta += Time.deltaTime * 3;
      if (delta < 0.5f) {
        trans.localPosition = Vector3.Lerp(startPos, endPos, delta + delta);
      } else {
        trans.localPosition = Vector3.Lerp(endPos, startPos, (delta - 0.5f) * 2);
      }
      // A zero-second wait resumes on a later frame, so each loop step is one frame.
      yield return new WaitForSeconds(0);
    }
    trans.localPosition = startPos;
  }

  public void Tap() {
    // Tap plays the hand's Tap clip forward from its start, and UnTap plays the same clip backward
    // from its end to reverse the press.
    var tapAnime = handImage.animation["Tap"];
    tapAnime.speed = 1;
    tapAnime.normalizedTime = 0;
    handImage.animation.Play("Tap");
  }
  public void UnTap() {
    var tapAnime = handImage.animation["Tap"];
    tapAnime.speed = -1;
    tapAnime.normalizedTime = 1;
    handImage.animation.Play("Tap");
  }

  public void OpenPopup() {
    popup.SetActive(true);
    popup.animation.Play("OpenPopUp");
    // Sampling applies the first frame of the opening clip at once, before the next animation
    // update.
    popup.animation.Sample();
    SoundManager.GetInstance().Play(SoundManager.SE.BarnEnter);
    SoundManager.GetInstance().Play(SoundManager.SE.PatchTap);
  }
  public void ClosePopup() {
    popup.SetActive(false);
  }

  public void ShowItemIcon() {
    if(itemIcon){
      itemIcon.SetActive(true);
    }
    if (itemIconOnpopup) {
      itemIconOnpopup.SetActive(false);
    }
    SoundManager.GetInstance().Play(SoundManager.SE.PopUpTap);
  }
  public void HideItemIcon() {
    itemIcon.SetActive(false);
  }

}
