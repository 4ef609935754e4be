/*
 * A slot in the shop-order dialog that accepts a dragged item. When a "UIObject" collider with the
 * matching item stays over an unfilled slot, it takes 1 or 10 units from that stack. The slot then
 * turns white, records the item with the order manager and adds a used-item icon. Setting
 * m_IsClear flies the slot toward the basket, then resets and deactivates it.
 */
using UnityEngine;

public class OrderChildHitCheck : MonoBehaviour
{

    public ShopOrderDialog m_Dialog;
    public int m_OrderId;
    public ItemList m_Item;
    public bool m_IsTen = false;
    public GameObject m_UseItemUISprite;
    public bool m_IsClear = false;
    public float m_AnimationTimer = 0.0f;
    public Transform m_Kago;

    /// <summary>
    /// Speed factor in [0.5, 1], so each cleared slot reaches the basket after 1 to 2 seconds.
    /// </summary>
    private float m_RandomValue;

    private ObjState m_ObjState;
    private exSprite m_ThisSprite;
    private Vector3 m_DefaultPosition;
    private Vector3 m_DefaultLocalPosition;

    void Awake()
    {
        // Kept for SetDefaultParam; the world position taken in Start is the flight's start point.
        m_DefaultLocalPosition = transform.localPosition;
    }

    void Start()
    {
        m_ThisSprite = GetComponent<exSprite>();
        m_RandomValue = Random.Range(0.5f, 1f);
        m_DefaultPosition = transform.position;
    }

    void Update()
    {
        if (m_IsClear)
        {
            ClearAnimation();
        }
    }

    public void SetDefaultParam()
    {
        transform.localPosition = m_DefaultLocalPosition;
        m_IsClear = false;
    }

    void ClearAnimation()
    {
        m_AnimationTimer += Time.deltaTime * m_RandomValue;

        // Target is the basket raised 40 units and moved 3 along z.
        transform.position = Vector3.Lerp(m_DefaultPosition, new Vector3(m_Kago.position.x, m_Kago.position.y + 40, m_Kago.position.z + 3), m_AnimationTimer);
        if (m_AnimationTimer >= 1f)
        {
            m_IsClear = false;
            m_AnimationTimer = 0.0f;
            transform.position = m_DefaultPosition;
            gameObject.SetActive(false);
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other != null)
        {
            if (other.tag == "UIObject")
            {
                OrderUserItem orderUserItem = other.GetComponent<OrderUserItem>();
                ItemList item = orderUserItem.m_Item;

                // White marks a filled slot, so it accepts only once until its color changes
                // elsewhere.
                if (item == m_Item && m_ThisSprite.color != Color.white)
                {
                    // The slot fills only if the stack could give the count; otherwise nothing
                    // changes.
                    if (other.GetComponent<OrderUserItem>().DecrementCount(m_IsTen ? 10 : 1))
                    {
                        m_ThisSprite.color = Color.white;
                        ShopOrderManager.sInstance.AddItem(m_OrderId, m_Item, m_IsTen ? 10 : 1);
                        CreateUseItems();
                    }
                }
            }
        }
    }

    void CreateUseItems()
    {
        // The icon is parented to this slot and tracked in the dialog's list.
        GameObject sprite = Instantiate(m_UseItemUISprite) as GameObject;
        exSprite sImage = sprite.GetComponent<exSprite>();
        sprite.transform.parent = transform;
        SpriteUtility.SetItemSprite(sImage, m_Item);
        sImage.scale = new Vector2(1, 1);
        m_Dialog.m_UseItemObjList.Add(sprite);
    }

    enum ObjState
    {
        NONE = -1,
        NOITEM,
    }
}
