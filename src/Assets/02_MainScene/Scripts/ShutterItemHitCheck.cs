/*
 * Holds one item and its count for a slot and shows the count in a sprite font. It turns the
 * slot's BoxCollider off once the count is zero or less. DecrementCount also sends the new count
 * to the ShutterItemManager on the grandparent. OnTriggerStay stores the last collider seen in
 * m_HitObj.
 */
using UnityEngine;

public class ShutterItemHitCheck : MonoBehaviour 
{
    public GameObject m_HitObj;
    public GameObject m_ItemCountBase;
    public exSpriteFont m_ItemCountFont;

    public ItemList m_Item;
    public int m_ItemCount = 0;

    private ShutterItemManager m_ShutterItemMng;


    void Start () {
        // DecrementCount depends on this reference, so the grandparent must carry a
        // ShutterItemManager before anything decrements.
        m_ShutterItemMng = transform.parent.parent.GetComponent<ShutterItemManager>();
    }

    void Update () {
    }

    void OnTriggerStay(Collider other)
    {
        m_HitObj = other.gameObject;
    }

    public void SetItem( ItemList item)
    {
        this.m_Item = item;
    }

    public void SetCount( int num )
    {
        this.m_ItemCount = num;
        this.m_ItemCountFont.text = m_ItemCount.ToString();

        m_ItemCountBase.SetActive( true );

        // The collider is on only for a positive count, so an empty slot stops receiving trigger
        // events.
        GetComponent<BoxCollider>().enabled =  m_ItemCount > 0;
    }

    public void DecrementCount(int num = 1)
    {
        this.m_ItemCount -= num;
        this.m_ItemCountFont.text = m_ItemCount.ToString();
        // Passing true keeps the manager visible even when the count reaches zero.
        m_ShutterItemMng.SetItemCount( m_ItemCount, true );
        
        if(m_ItemCount <= 0)
        {
            this.m_ItemCountFont.topColor = Color.red;
            this.m_ItemCountFont.botColor = Color.red;

            GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            this.m_ItemCountFont.topColor = Color.black;
            this.m_ItemCountFont.botColor = Color.black;
        }
    }
}
