/*
 * Builds and lays out the grid of storage boxes. Start clones the ADZUKI box for every barn or
 * silo item that has no box yet. SetInnerShutter then refreshes each box, and SortBoxes puts
 * first-dictionary items first, then second-dictionary items, then the rest. The boxes are placed
 * three per row, 185 apart horizontally and 145 apart vertically. Finally the code sets the shelf
 * background, header, highlight frames and scroll limit on ShutterParentManager.sInstance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ShutterNormalManager : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake, so it points to the most recently awakened instance.
	/// </summary>
	public static ShutterNormalManager sInstance;

    public GameObject m_ShutterBoxPrefab;

    public Transform m_ItemListObject;

    public Transform m_ShutterTanaBg;

    public GameObject m_ShutterTanaHeader;

    public List<ItemList> m_SortItems;

    List<ShutterNormalBoxManager> m_Boxes = new List<ShutterNormalBoxManager>();

	void Awake()
	{
		sInstance = this;
	}

    void Start () 
	{
        CreateAllShutterItem();
	}

    void Update () 
	{
	}

    public void ButtonReleased(ButtonManager iButton)
    {
        switch ( iButton.name )
        {

        default:
            break;
        }
    }

    private void CreateAllShutterItem()
    {
        // The ADZUKI box is the clone template; if it is missing under Clip/ItemList, reading
        // .gameObject on the null result throws.
        GameObject boxBase = this.transform.Find("Clip/ItemList/ADZUKI").gameObject;

        // The array includes inactive boxes and is taken before cloning starts.
        ShutterNormalBoxManager[] boxManagers = m_ItemListObject.GetComponentsInChildren<ShutterNormalBoxManager>(true);

        foreach (ItemListParam.InnerClass item in GameController.sInstance.m_ItemList.Param)
        {
            if (!item.IsBarnItem && !item.IsSiloItem)
            {
                continue;
            }

            if (!boxManagers.Any((c) => { return c.m_ItemName == item.ObjectName;})) 
            {
                // Each clone is named after its item, so the box's own Start parses that name back
                // to the enum. The clone starts inactive with a count of zero.
                GameObject obj = (GameObject)Object.Instantiate(boxBase); 
                obj.transform.parent = this.transform.Find("Clip/ItemList");
                obj.GetComponent<ShutterNormalBoxManager>().m_Count = 0;
                obj.GetComponent<ShutterNormalBoxManager>().m_ItemName = item.ObjectName;
                obj.name = item.ObjectName.ToString();
                obj.gameObject.SetActive(false);
            }
        }

        SetInnerShutter();
    }

    public void SetInnerShutter(Dictionary<ItemList, int> SortItems = null, Dictionary<ItemList, int> SecondSortItems = null)
    {
        // The list is rebuilt from the current children on every call, so it picks up newly cloned
        // boxes.
        m_Boxes.Clear();
        foreach (Transform t in m_ItemListObject)
        {
            ShutterNormalBoxManager box = t.GetComponent<ShutterNormalBoxManager>();
            if (box != null)
            {
                box.SetSpriteScale();
                box.SetSpriteOffset();
                box.SetShutterBoxParam(SortItems, SecondSortItems);
                m_Boxes.Add(box);
            }
        }
        SortBoxes(SortItems, SecondSortItems);
    }

    // アイテムの並び替え
    public void SortBoxes(Dictionary<ItemList, int> SortItems, Dictionary<ItemList, int> SecondSortItems)
    {
        if (SortItems != null)
        {
            List<ShutterNormalBoxManager> SortBoxes = new List<ShutterNormalBoxManager>();
            List<ShutterNormalBoxManager> SecondSortBoxes = new List<ShutterNormalBoxManager>();
            // These two lists keep the children's order from before the sort, and that is the
            // order they end up in at the front.
            foreach (ShutterNormalBoxManager bm in m_Boxes)
            {
                if (SortItems.ContainsKey(bm.m_ItemName))
                {
                    SortBoxes.Add(bm);
                }
                if (SecondSortItems != null && SecondSortItems.ContainsKey(bm.m_ItemName))
                {
                    SecondSortBoxes.Add(bm);
                }
            }
            // 持っている数でソート
            m_Boxes.Sort(new BoxesCompare());
            // 後半を前に
            List<ShutterNormalBoxManager> SecondBefore = new List<ShutterNormalBoxManager>();
            // Boxes in the second dictionary are moved to the front, and then boxes in the first
            // dictionary go in front of them. With children A, B, C, D, SortItems {C} and
            // SecondSortItems {A}, the order is C, A, then B and D by count. An item in both
            // dictionaries stays only in the first group.
            foreach (ShutterNormalBoxManager b in m_Boxes)
            {
                if (!SecondSortBoxes.Contains(b))
                {
                    SecondBefore.Add(b);
                }
            }
            m_Boxes = SecondBefore;
            if (SecondSortBoxes.Count > 0)
            {
                m_Boxes.InsertRange(0, SecondSortBoxes);
            }
            // 前半を前に
            List<ShutterNormalBoxManager> FirstBefore = new List<ShutterNormalBoxManager>();
            foreach (ShutterNormalBoxManager c in m_Boxes)
            {
                if (!SortBoxes.Contains(c))
                {
                    FirstBefore.Add(c);
                }
            }
            m_Boxes = FirstBefore;
            if (SortBoxes.Count > 0)
            {
                m_Boxes.InsertRange(0, SortBoxes);
            }
            
            // 表示するやつ分先に色変え
            for (int i = 0; i < ShutterParentManager.sInstance.m_SortFrames.Length; i++)
            {
                // Frame i is shown only while there are more than i first-dictionary boxes: two
                // such boxes and four frames show frames 0 and 1.
                ShutterParentManager.sInstance.m_SortFrames[i].gameObject.SetActive(SortBoxes.Count > i);
            }
        }
        else
        {
            // 並び替え
            m_Boxes.Sort(new BoxesCompare());
            // 先頭色変え消し
            foreach (Transform sp in ShutterParentManager.sInstance.m_SortFrames)
            {
                // Without a sort request, every highlight frame is hidden.
                sp.gameObject.SetActive(false);
            }
        }
        // 空白部分の設定
        if (ShutterParentManager.sInstance != null)
        {
            // This counts the same boxes that the box's own SetShutterBoxParam leaves active.
            int holderCount = SortItems != null ? m_Boxes.Count(c => c.m_Count > 0 || SortItems.ContainsKey(c.m_ItemName) || (SecondSortItems != null && SecondSortItems.ContainsKey(c.m_ItemName))) : m_Boxes.Count(c => c.m_Count > 0);
            if (holderCount > 0)
            {
                m_ShutterTanaHeader.SetActive(true);
                m_ShutterTanaBg.gameObject.SetActive(true);

                // rowCount is the number of full rows of three.
                int rowCount = holderCount / 3;
                
                // 制限値設定
                if (holderCount % 3 == 0)
                {
                    // For an exact multiple of three, 15 boxes give rowCount 5, limit 146*1+40 =
                    // 186 and background y -580.
                    ShutterParentManager.sInstance.SetLimit(146f * (rowCount > 3 ? rowCount - 4 : 0) + 40f);
                    m_ShutterTanaBg.localPosition = new Vector3(185f, (rowCount - 1) * (-145f), 6.9f);
                }
                else
                {
                    // With a partial row, 14 boxes give rowCount 4, limit 186 and background y
                    // -580; 7 boxes give limit 186 until the override below.
                    ShutterParentManager.sInstance.SetLimit(146f * (rowCount > 3 ? rowCount - 3 : 1) + 40f);
                    m_ShutterTanaBg.localPosition = new Vector3(185f, (rowCount) * (-145f), 6.9f);
                }

                // 表示サイズより小さいならスクロールしない(3列まで表示)
                if (holderCount <= 9)
                {
                    // Up to nine boxes, the limit becomes 0, and from 10 to 12 it becomes 60,
                    // replacing the value set above.
                    ShutterParentManager.sInstance.SetLimit(0);
                }
                else if (holderCount <= 12)
                {
                    ShutterParentManager.sInstance.SetLimit(60);
                }
            }
            else
            {
                // If no box would be shown, the header and background are hidden.
                m_ShutterTanaHeader.SetActive(false);
                m_ShutterTanaBg.gameObject.SetActive(false);
            }
        }

        int b_cnt = 0;
        for (int i = 0; i < m_Boxes.Count; i++)
        {
            // Column is i%3 and the row advances after each third box, so i=4 lands at x 185, y
            // -145.
            int x_cnt = i % 3;
            
            m_Boxes[i].transform.localPosition = new Vector3(x_cnt * 185f, b_cnt * (-145f), 6f);
            if (x_cnt == 2) b_cnt++;
        }
    }

    private class BoxesCompare : Comparer<ShutterNormalBoxManager>
    {
        /// <summary>
        /// Higher counts come first, and equal counts fall back to ascending enum value. For
        /// example, counts 5 and 3 give 3-5 = -2, so the 5 sorts first.
        /// </summary>
        public override int Compare(ShutterNormalBoxManager x, ShutterNormalBoxManager y)
        {
            if (x.m_Count != y.m_Count)
            {
                // 所持品の１位はまず所持数順
                return y.m_Count - x.m_Count;
            }
            return (int)x.m_ItemName - (int)y.m_ItemName;
        }
    }
}
