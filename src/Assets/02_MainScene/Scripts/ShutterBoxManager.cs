/*
 * Shows one item's stock as a row of icons and two count labels, and shows a sold-out object when
 * the count is zero or less. The item-and-count overload switches every sprite to the given item
 * and renames the moving sprite after it. The count-only overload just refreshes icon visibility,
 * colours and labels, then plays the "ItemCounter" animation. Both overloads map the count to
 * icons the same way, so call the item overload whenever the item changes and the count-only
 * overload for later updates.
 */
using UnityEngine;

public class ShutterBoxManager : MonoBehaviour 
{
    public ItemList m_ItemName;
    public exSprite[] m_ItemSpriteList;
    public TextMeshHelper m_ItemCountText;
    public int m_Count;

    public exSprite m_MoveItemSprite;
    public TextMeshHelper m_MoveItemCount;
    public GameObject m_SoldOutObj;
    public exSprite m_SoldOutSprite;

    public Animation m_CounterBaseAnimation;


    void Start () {
    }

    void Update () {
    }

    public void SetShutterBoxParam(ItemList item, int count)
    {
        this.m_Count = count;
        this.m_ItemName = item;
        exAtlas atlas = m_ItemSpriteList [0].atlas;
        // The icon count is count/10 clamped to 0..9, but any positive count shows at least one
        // icon: 5 gives 1, 37 gives 3, 250 gives 9, and 0 or a negative count gives 0.
        int iCount = m_Count / 10;
        if(iCount <= 0) 
        {
            iCount = (m_Count <= 0) ? 0 : 1;
        }
        else if(iCount >= 9) 
        {
            iCount = 9;
        }

        for(int i = 0; i < m_ItemSpriteList.Length; i++)
        {
            SpriteUtility.SetItemSprite(m_ItemSpriteList[i], item, ItemMaterialType.Default);
            // Icons at index iCount and above are hidden, so entries past the ninth are never
            // shown.
            m_ItemSpriteList[i].gameObject.SetActive((i < iCount));
        }
        SpriteUtility.SetItemSprite(m_MoveItemSprite, item, ItemMaterialType.Default);
        SpriteUtility.SetItemSprite(m_SoldOutSprite,  item, ItemMaterialType.Default);
       
        // Positive stock turns both labels black, hides the sold-out object and shows the moving
        // sprite; zero or negative stock does the reverse with red labels.
        if(m_Count > 0){

            m_MoveItemCount.Color = Color.black;
            m_ItemCountText.Color = Color.black;
            m_SoldOutObj.SetActive(false);
            m_MoveItemSprite.gameObject.SetActive(true);

        }else{

            m_MoveItemCount.Color = Color.red;
            m_ItemCountText.Color = Color.red;

            m_SoldOutObj.SetActive(true);
            m_MoveItemSprite.gameObject.SetActive(false);
        }

        m_MoveItemCount.SetText(m_Count.ToString());
        m_ItemCountText.SetText(m_Count.ToString());

        // The moving sprite's GameObject takes the enum name of the item, for example ADZUKI.
        m_MoveItemSprite.transform.name = m_ItemName.ToString();
    }

    public void SetShutterBoxParam(int count)
    {
        this.m_Count = count;

        // Same mapping as the item overload: 0 gives 0 icons, 1 to 19 give 1, and 90 or more give
        // 9.
        int iCount = m_Count / 10;
        if(iCount <= 0) 
        {
            iCount = (m_Count <= 0) ? 0 : 1;
        }
        else if(iCount >= 9) 
        {
            iCount = 9;
        }

        for(int i = 0; i < m_ItemSpriteList.Length; i++)
        {
            m_ItemSpriteList[i].gameObject.SetActive((i < iCount));
        }

        if(m_Count > 0){

            m_MoveItemCount.Color = Color.black;
            m_ItemCountText.Color = Color.black;
            m_SoldOutObj.SetActive(false);
            m_MoveItemSprite.gameObject.SetActive(true);
        }else{
            m_MoveItemCount.Color = Color.red;
            m_ItemCountText.Color = Color.red;
            m_SoldOutObj.SetActive(true);
            m_MoveItemSprite.gameObject.SetActive(false);
        }

        m_MoveItemCount.SetText(m_Count.ToString());
        m_ItemCountText.SetText(m_Count.ToString());

        // Only this count-only overload plays the counter animation.
        m_CounterBaseAnimation.Play("ItemCounter");
    }
}
