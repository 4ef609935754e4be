/*
 * Shows the player's stock of one item, with a count label and up to nine child icons. The item is
 * chosen by parsing this GameObject's name as an ItemList value. Start reads the count and sets
 * all the sprites; SetItemCount refreshes the count later.
 */
using UnityEngine;

public class ShutterItemManager : MonoBehaviour 
{

    public exSpriteFont m_CountFont;
    public exSprite m_ItemIcon;
	public exSprite[] m_ItemChildIcon = new exSprite[9];
	public ItemList m_ItemList;
	public int m_Count;

	void Start () 
    {
        ItemListParam itemScript = GameController.sInstance.m_ItemList;
        // Enum.Parse throws if the object name is not an ItemList member.
        m_ItemList = (ItemList)System.Enum.Parse(typeof(ItemList), this.name);
		m_Count = PlayerController.GetItemCount( m_ItemList );

        SetItemCount(m_Count);
        SpriteUtility.SetItemSprite(m_ItemIcon, m_ItemList, ItemMaterialType.Default); 

        foreach (exSprite icon in m_ItemChildIcon)
        {
			SpriteUtility.SetItemSprite( icon, m_ItemList, ItemMaterialType.Default ); 
        } 
	}

	void Update () 
    {
	}

    public void SetItemCount(int count , bool active = false)
    {
        m_Count = count;
        // With active false, a count of zero or less hides the object and returns early, so the
        // label and icons are left unchanged.
        if(m_Count <= 0 && !active) {

            this.gameObject.SetActive(false);
            return;

        }else{

            this.gameObject.SetActive(true);
        }

		this.m_CountFont.text = m_Count.ToString(); 

		// One icon per ten items, clamped to 1..9 for positive counts: 25 gives 2 and 3 gives 1.
		int iCount = m_Count / 10;
		if(iCount <= 0) 
		{
			iCount = (m_Count <= 0) ? 0 : 1;
		}
		else if(iCount >= 9) 
		{
			iCount = 9;
		}

		for(int i = 0; i < m_ItemChildIcon.Length; i++)
		{
			m_ItemChildIcon[i].gameObject.SetActive((i < iCount));
		} 
    }
}
