/*
 * Spawns a crop icon on the UI at this seed's on-screen position, the same way
 * FlowerAnimationManager.SetUIFlower does.
 */
using UnityEngine;

public class FlowerSeedAnimationManager : MonoBehaviour {
  private EX2D_AlphaAnimation m_AlphaScript;

  public GameObject m_UICropObj;
  public FlowerSeed m_FlowerSeed;
  public bool m_IsSetCrops = true;

	void StartAlphaAnimation () {

  }

  public void SetUICrops( ItemList item ){
    // Clearing m_IsSetCrops turns icon spawning off.
    if( !m_IsSetCrops ){
      return;
    }

    GameObject obj = (GameObject)Instantiate(m_UICropObj);
    obj.transform.parent = UIController.sInstance.m_ShutterIcon;

    // Converts through screen space so the icon lands over the seed as seen by the UI camera.
    Vector3 mPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(transform.position);
    obj.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(mPos.x, mPos.y, 0));
    obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, 1);

    obj.GetComponent<UICropAnimation>().SetCropItemSprite(item);
  }
}
