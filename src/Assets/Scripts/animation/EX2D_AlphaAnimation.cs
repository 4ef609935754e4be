/*
 * Fades one or more exSprites between transparent white and opaque white by a fixed step each
 * frame. SetAnimation chooses the sprites, direction and step and raises m_AnimateFlag. Update
 * then advances progress and calls FadeIn or FadeOut until progress passes 1, when it stops and
 * clears the type.
 */
using UnityEngine;
using System.Collections.Generic;

public class EX2D_AlphaAnimation : MonoBehaviour {

  public enum AnimationType{
    NONE = 0,
    FADE_IN = 1,
    FADE_OUT = 2,
  };

  //Property
  public float m_AddTime;
  private float m_DeltaTime;
  private bool m_AnimateFlag;
  private AnimationType m_AnimationType;
  public List<exSprite> m_SpriteList = new List<exSprite>();

  void Start () {

  }

  void Update () {
    if(!m_AnimateFlag){
      return;
    }

    // Progress counts frames, not seconds: with the default step 0.01 a fade takes about 100
    // frames, and with 0.2 about 5.
    m_DeltaTime += m_AddTime;

    switch(m_AnimationType){
    case AnimationType.FADE_IN:
      FadeIn();
      break;
    case AnimationType.FADE_OUT:
      FadeOut();
      break;
    default:
      break;
    }

    // The final color is written on the frame progress passes 1, and Lerp clamps it, so sprites
    // end fully opaque or fully transparent.
    if(m_DeltaTime > 1.0f){
      m_DeltaTime = 0.0f;
      m_AnimateFlag = false;
      m_AnimationType = AnimationType.NONE;
    }
  }

  public bool IsAnimate(){
    return m_AnimateFlag;
  }

  public void SetAnimation(exSprite sprite, AnimationType type, float addTime = 0.01f){
    if(sprite == null || type == AnimationType.NONE){
      return;
    }

    // Replaces any sprites from an earlier call and reactivates hidden objects. m_DeltaTime is not
    // reset here, so a call during a running fade continues from its current progress.
    m_SpriteList.Clear();
    sprite.gameObject.SetActive(true);
    m_SpriteList.Add(sprite);

    m_AnimationType = type;
    m_AddTime = addTime;
    m_AnimateFlag = true;
  }

  public void SetAnimation(exSprite[] spriteList, AnimationType type, float addTime = 0.01f){
    // An empty array or NONE leaves the current animation untouched.
    if(spriteList.Length <= 0 || type == AnimationType.NONE){
      return;
    }

    m_SpriteList.Clear();
    foreach(exSprite sprite in spriteList){
      sprite.gameObject.SetActive(true);
      m_SpriteList.Add(sprite);
    }

    m_AnimationType = type;
    m_AddTime = addTime;
    m_AnimateFlag = true;
  }

  public void FadeIn(){
    foreach(exSprite sprite in m_SpriteList){
      // Overwrites the whole color, so any tint other than white is lost.
      sprite.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white, m_DeltaTime);
    }
  }

  public void FadeOut(){
    foreach(exSprite sprite in m_SpriteList){
      sprite.color = Color.Lerp(Color.white, new Color(1f, 1f, 1f, 0f), m_DeltaTime);
    }
  }
}
