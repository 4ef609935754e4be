/*
 * Plays the gift box sequence for an item the player receives. SetItem loads the item's sprite
 * dynamically with the renderer hidden, sizes the count badge, starts box, lid and item animations
 * chosen by animationType, and grants event currency. Update shows the sprite once its load
 * completes. PlaySound, when invoked, either credits a pending coin amount once or plays the barn
 * sound.
 */
using UnityEngine;
using DynamicAtlas;

public class UISpecialItemManager : MonoBehaviour
{
  public exSprite m_GetItem;
  public exSpriteBorder m_CounterBase;
  public TextMeshHelper m_ItemCountText;
  public bool m_AddDummyMoneyFlag;
  public int m_MoneyCount = -1;

  // Use this for initialization
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {
    // Runs every frame while the load is complete, so the notify call and the renderer enable
    // repeat each frame until the object is destroyed.
    if (m_GetItem != null && m_GetItem.IsLoadComplete())
    {
      DynamicSpriteManager.NotifyBlitComplete(m_GetItem);
      m_GetItem.renderer.enabled = true;
    }
  }

  public void SetItem(ItemList item, int itemCount, int animationType)
  {
    // We must always set dynamic sprite to UISpecialItemManager
    m_GetItem.CancelLoad();

    SpriteUtility.SetItemSprite(m_GetItem, item, ItemMaterialType.Default);
    m_GetItem.LoadDynamicSprite((ResourceLoader.PRIORITY)ResourceLoader.PRIORITY.SUB_CHARACTER);

    // Sprites from a non-dynamic atlas get an empty mesh if their filter has none.
    if (m_GetItem.atlas != null && !m_GetItem.atlas.dynamic)
    {
      if (m_GetItem.meshFilter.mesh == null)
      {
        m_GetItem.meshFilter.mesh = new Mesh();
      }
    }

    m_GetItem.renderer.enabled = false;

    var ip = GameController.sInstance.m_ItemList.Param[(int)item];

    int eventId = ip.EventId;
    if (eventId > 0 && !EventController.IS_SNOOPY_COIN_CAMPAIGN && !EventController.IsFunassyiPearEventEnable()) //もう使ってないがとりあえず処理残しておく
    {
      Debug.Log("Animation Skip");
      DestroyThis();
      return;
    }

    if (itemCount > 1)
    {
      m_CounterBase.gameObject.SetActive(true);

      // Width grows by 20 for each digit beyond three. For example, 12345 has 5 digits, so keta is
      // 2 and the width is 160; counts up to 999 keep 120.
      int keta = itemCount.ToString().Length - 3;
      m_CounterBase.width = 120f + (keta > 0 ? keta * 20f : 0);

      m_ItemCountText.SetText(itemCount.ToString());
    }
    else
    {
      m_CounterBase.gameObject.SetActive(false);
    }

    // Box流し込み
    animation.Play("GetSpecialItemBox_" + animationType);

    // 箱の蓋流し込み
    transform.FindChild("PresentFuta").animation.Play("GetSpecialItemFuta_" + animationType);

    if (eventId > 0) // コインとジェムは手紙を出さない
    {
      // Only coins (id 1) are added to the player's event currency and shown in the UI. Both kinds
      // send an action log and hide the counter.
      switch (eventId)
      {
        case 1: // コイン
          m_CounterBase.gameObject.SetActive(false);
          transform.FindChild("Item").animation.Play("GetEventCurrency_" + animationType);
          EventController.AddEventCurrency(eventId, itemCount);
          UIController.SetEventCurrency(eventId);
          WebRequest.sInstance.sendGetEventCurrencyActionLog(eventId, itemCount);
          break;
        case 2: // ジェム
          m_CounterBase.gameObject.SetActive(false);
          transform.FindChild("Item").animation.Play("GetEventCurrency_" + animationType);
          WebRequest.sInstance.sendGetEventCurrencyActionLog(eventId, itemCount);
          break;
      }
    }
    else
    {
      // Flower seeds hide the counter; both branches play the same item animation.
      if (FlowerBedSettingsUtil.I.FlowerSeedList.Contains(item))
      {
        m_CounterBase.gameObject.SetActive(false);

        // 箱から花生えーる
        transform.FindChild("Item").animation.Play("GetSpecialItem_" + animationType);
      }
      else
      {
        // 手紙出ーる
        transform.FindChild("Item").animation.Play("GetSpecialItem_" + animationType);
      }
    }

    // Recording the coin count makes PlaySound credit coins instead of playing the barn sound.
    if (item == ItemList.COIN)
    {
      m_MoneyCount = itemCount;
    }
  }

  public void PlaySound()
  {
    if (m_MoneyCount > 0)
    {
      // The flag keeps the dummy money from being added more than once if PlaySound runs again.
      if (!m_AddDummyMoneyFlag)
      {
        m_AddDummyMoneyFlag = true;
        PlayerController.AddDummyMoney(m_MoneyCount, true);
      }
    }
    else
    {
      EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter);
    }
  }

  public void DestroyThis()
  {
    Destroy(gameObject);
  }
}
