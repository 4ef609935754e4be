/*
 * Animation helper on a child of a rock object. Start finds the parent's RockManager, and
 * NormalAnimation plays the clip named "RockStar" plus this object's name. AddItemEffect spawns
 * the get-item UI effect for the rock's item and hides the item shown on the rock.
 */
using UnityEngine;

public class RockStarGetItemAnimationHelper : MonoBehaviour
{
    RockManager m_RockStar;   //自分のロック鉱石

    void Start()
    {
        this.m_RockStar = this.transform.parent.GetComponent<RockManager>();
    }

    void Update()
    {
    }

    private void NormalAnimation()
    {
        this.animation.Play("RockStar" + this.name);
    }

    private void AddItemEffect()
    {
        if (this.m_RockStar != null)
        {
            Transform target = null;

            ItemListParam ilp = GameController.sInstance.m_ItemList;
            // Items whose shop type is DECORATION, NONSEASON or SEASON fly to the shop icon; all
            // others go to the shutter icon.
            if (
                ilp.Param[(int)this.m_RockStar.m_RockStarItem].ShopType == ShopType.DECORATION ||
                ilp.Param[(int)this.m_RockStar.m_RockStarItem].ShopType == ShopType.NONSEASON ||
                ilp.Param[(int)this.m_RockStar.m_RockStarItem].ShopType == ShopType.SEASON
            )
            {
                //コーデだったら
                target = UIController.sInstance.m_ShopIcon.transform;
            }
            else
            {
                //他だったら
                target = UIController.sInstance.m_ShutterIcon.transform;
            }

            GameObject effectobj = (GameObject)GameObject.Instantiate(this.m_RockStar.m_GetUIItem);
            effectobj.transform.parent = target;
            Vector3 effectpos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(this.m_RockStar.m_LocalItem.transform.position);
            // The main-camera world position is mapped to screen space and into UI camera space
            // with z 0; the next line then sets local z to 1 under the target icon.
            effectobj.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(effectpos.x, effectpos.y, 0.0f));
            effectobj.transform.localPosition = new Vector3(effectobj.transform.localPosition.x, effectobj.transform.localPosition.y, 1.0f);
            effectobj.GetComponent<UIGetItemAnimation>().SetItemSprite(this.m_RockStar.m_RockStarItem);

            //非表示
            this.m_RockStar.m_LocalItem.gameObject.SetActive(false);
        }
        else
        {
            // Without a RockManager on the parent, this helper removes its own object.
            Destroy(this.gameObject);
        }
    }
}
