/*
 * Runs a fishing-battle tutorial. The comment text switches between two localized strings. Each
 * hit-effect method clones a template from Field/HitEffectObjects and places the clone at the
 * fish, one unit nearer in z. The clone is parented under Field/HitEffectBox and tweened 100 units
 * up while rotating. DestroyHitEffect empties that box. On each reset the fish is shown again and
 * the first comment is restored.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialAnime_FightFish : TutorialAnimeBase
{

[SerializeField] Transform m_Hand = null;
[SerializeField] GameObject m_TutorialFish = null;
[SerializeField] TextMeshHelper m_CommentText = null;

  protected override void Awake()
  {
    base.Awake();

    m_CommentText.text = GameString.GetString("FISHINGBATTLETUTORIALCOMMENT1");
  }


  protected override void ResetAnimation()
  {
    base.ResetAnimation();

    m_TutorialFish.SetActive(true);
    m_CommentText.text = GameString.GetString("FISHINGBATTLETUTORIALCOMMENT1");
  }

  public void ShowText1()
  {
    m_CommentText.text = GameString.GetString("FISHINGBATTLETUTORIALCOMMENT1");
  }
  public void ShowText2()
  {
    m_CommentText.text = GameString.GetString("FISHINGBATTLETUTORIALCOMMENT2");
  }

  public void CreateBigHitEffect()
  {
    // エフェクトの生成
    GameObject hitEffect = null;
    List<GameObject> list = new List<GameObject>();
    List<Vector3> hitEffectEPositionList = new List<Vector3>();

    Vector3 fishHitEffectCPos = m_TutorialFish.transform.position + new Vector3(0,0,-1);
    // The big star turns to z 361 and the cross effect to 360.
    float targetRot = 361;

    hitEffect = transform.FindChild("Field/HitEffectObjects/StarBig").gameObject;
    list.Add((GameObject)Instantiate(hitEffect));
    // End positions are paired with clones by index in the loop below, so both lists must grow
    // together.
    hitEffectEPositionList.Add(fishHitEffectCPos + new Vector3(0, 100, 0));


    for(int i=0; i < list.Count; i++){
      list[i].transform.position = fishHitEffectCPos;
      list[i].SetParent( transform.FindChild("Field/HitEffectBox") );
      list[i].transform.localScale = Vector3.one;
      _SetMoveAnimation(list[i], hitEffectEPositionList[i], targetRot);
    }
  }

  public void CreateBatsuHitEffect()
  {
    // エフェクトの生成
    GameObject hitEffect = null;
    List<GameObject> list = new List<GameObject>();
    List<Vector3> hitEffectEPositionList = new List<Vector3>();

    Vector3 fishHitEffectCPos = m_TutorialFish.transform.position + new Vector3(0,0,-1);
    float targetRot = 360;

    hitEffect = transform.FindChild("Field/HitEffectObjects/Batsu").gameObject;
    list.Add((GameObject)Instantiate(hitEffect));
    hitEffectEPositionList.Add(fishHitEffectCPos + new Vector3(0, 100, 0));


    for(int i=0; i < list.Count; i++){
      list[i].transform.position = fishHitEffectCPos;
      list[i].SetParent( transform.FindChild("Field/HitEffectBox") );
      list[i].transform.localScale = Vector3.one;
      _SetMoveAnimation(list[i], hitEffectEPositionList[i], targetRot);
    }
  }




  public void DestroyHitEffect()
  {
    // Unity defers Destroy to the end of the frame, so destroying children while enumerating the
    // transform does not disturb the loop.
    foreach (Transform t in transform.FindChild("Field/HitEffectBox")) {
      Destroy(t.gameObject);
    }
  }
  
  void _SetMoveAnimation( GameObject obj, Vector3 endPos, float deg, float delay = 0)
  {
    // The move lasts 0.3 seconds with an elastic ease-out. The rotation below uses the same time
    // and delay.
    iTween.MoveTo(obj, iTween.Hash(
        "position", endPos,
        "time", 0.3f,
        "delay", delay,
        "easetype", "easeOutElastic"
        ));
    GameObject star = null;
    // When there are several FishingStarAnimation children, the last one found becomes the star.
    foreach (FishingStarAnimation fsa in obj.GetComponentsInChildren <FishingStarAnimation>(true)) {
      star = fsa.gameObject;
    }
     
    // The completion message goes to this tutorial object. It is _SetUIStar with the star object
    // when one exists; otherwise it is _FadeOutStar with the effect itself.
    if (star != null) {
      iTween.RotateTo(obj, iTween.Hash(
          "z", deg,
          "time", 0.3f,
          "delay", delay,
          "easetype", "easeOutBack",
          "oncomplete", "_SetUIStar",
          "oncompletetarget", base.gameObject,
          "oncompleteparams", star
          ));
    }
    else {
      iTween.RotateTo(obj, iTween.Hash(
          "z", deg,
          "time", 0.3f,
          "delay", delay,
          "easetype", "easeOutBack",
          "oncomplete", "_FadeOutStar",
          "oncompletetarget", base.gameObject,
          "oncompleteparams", obj
          ));
    }
  }
}
