/*
 * Fades the flower out and spawns crop icons on the UI at the flower's on-screen position.
 */
using UnityEngine;

public class FlowerAnimationManager : MonoBehaviour {
  public Transform m_Harvest;
  private EX2D_AlphaAnimation m_AlphaScript;

  public GameObject m_UICropObj;
  public ItemList m_GrowItem;
  public bool m_IsSetCrops = true;

	void StartAlphaAnimation () {
    exSprite sprite = GetComponent<exSprite>();
    m_AlphaScript = GetComponent<EX2D_AlphaAnimation>();
    // A step of 0.2 per frame ends the fade after about five frames; this needs
    // EX2D_AlphaAnimation on the same object.
    m_AlphaScript.SetAnimation(sprite, EX2D_AlphaAnimation.AnimationType.FADE_OUT, 0.2f);
	}

  public void SetUIFlower( ItemList item ){
    if( !m_IsSetCrops ){
      return;
    }

    GameObject obj = (GameObject)Instantiate(m_UICropObj);
    obj.transform.parent = UIController.sInstance.m_ShutterIcon;

    // Going main-camera world to screen, then to UI-camera world, puts the icon over the flower;
    // local z is then set to 1 under the shutter icon parent.
    Vector3 mPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint( transform.position );
    obj.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(mPos.x, mPos.y, 0));
    obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, 1);

    obj.GetComponent<UICropAnimation>().SetCropItemSprite(item);
  }
}
