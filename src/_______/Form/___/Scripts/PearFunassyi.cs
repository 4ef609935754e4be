/*
 * Shows a pear event item in the world. SetItem stores the item and count and points every listed
 * sprite at the item's single image. StartToShutterAnimation waits 0.6 s, spawns a UI copy under
 * the event currency display at the same screen spot, and then destroys this object. sInstance
 * holds the last instance to awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PearFunassyi : MonoBehaviour
{
    public static PearFunassyi sInstance;

    [SerializeField]
    private UIFlowerEventAnimation m_UIPearFunassyi;

	[SerializeField]
	private List<exSprite> m_Sprites;

    private bool isTouched;

    private int m_Count = 0;
    private ItemList m_Item = ItemList.NONE;

    private void Awake()
    {
        sInstance = this;
    }

    public void SetItem(ItemList item, int count)
    {
		m_Item = item;
		m_Count = count;
		foreach (exSprite sprite in m_Sprites)
        {
			int objId = GameController.GetItemParam(item).ObjectId;
			string str = string.Format ("{0:D4}", objId);
			string[] candidateFileNameList = new string[] {"Item" + str, "item" + str };
			foreach (string candidateFileName in candidateFileNameList) {
				// Each candidate name is passed in turn for the same sprite.
				SpriteUtility.SetSpriteFromName (sprite, candidateFileName + "_single", ItemMaterialType.Default);				
			}
		}
    }

    public void StartToShutterAnimation(Pair<ItemList, int> pear)
    {
        // The object is destroyed only after the coroutine has spawned the UI icon and waited one
        // more frame.
        this.StartCoroutine(_DelaySetUICrops(pear, () =>
        {
            Destroy(this.gameObject);
        }));
    }

    private IEnumerator _DelaySetUICrops(Pair<ItemList, int> pear, System.Action onFinish)
    {
        yield return new WaitForSeconds(0.6f);

        UIFlowerEventAnimation uiIcon = (UIFlowerEventAnimation)Instantiate(m_UIPearFunassyi);
        uiIcon.transform.parent = UIController.sInstance.m_EventCurrency.transform;

        var screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(transform.position);
        // Converts the world position through screen space into the UI camera's space so the icon
        // appears where this object was drawn.
        uiIcon.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
        uiIcon.transform.localPosition = new Vector3(uiIcon.transform.localPosition.x, uiIcon.transform.localPosition.y, 1);
        // When the icon's callback fires, the currency text is refreshed from the player's current
        // PEARFUNASSYI count.
        uiIcon.RegisterCallback(pear.Key, (item) =>
        {
            EventCurrencyCounterManager.sInstance.SetEventCurrencyText(PlayerController.GetItemCount(ItemList.PEARFUNASSYI).ToString());
        });

        yield return null;

        onFinish();
    }
}
