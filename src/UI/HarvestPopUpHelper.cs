/*
 * Lays out a pop-up with one visible icon per shop-type-0 item that the player's level has
 * unlocked. SetUI counts those items and hides every icon. It then picks one of three background
 * scales and a matching position list, for up to 2, 3 to 5, or more than 5 icons.
 */
using System.Collections.Generic;
using UnityEngine;

public class HarvestPopUpHelper : MonoBehaviour
{
    public exSprite[] m_Icons;
    public exSprite m_Bg;

    Vector2[] m_BgScaleList = new Vector2[] { //背景スケール
        new Vector2(1f, 1f),
        new Vector2(1.5f, 1.5f),
        new Vector2(2f, 2f)
    };

    Vector3[] m_IconPositionList1 = new Vector3[] { //アイコンの座標(1つ~2つ) 背景小
        new Vector3(-100, 200, -1),
        new Vector3(-225, 100, -1)
    };

    Vector3[] m_IconPositionList2 = new Vector3[] { //アイコンの座標(3つ~5つ) 背景中
        new Vector3(-100, 275, -1),
        new Vector3(-230, 200, -1),
        new Vector3(-330, 90, -1),
        new Vector3(-240, 330, -1),
        new Vector3(-360, 215, -1)
    };

    Vector3[] m_IconPositionList3 = new Vector3[] { //アイコンの座標(6つ~11つ) 背景大
        new Vector3(-75, 360, -1),
        new Vector3(-180, 315, -1),
        new Vector3(-280, 240, -1),
        new Vector3(-390, 170, -1),
        new Vector3( -460, 85, -1),
        new Vector3(-120, 465, -1),
        new Vector3(-245, 405, -1),
        new Vector3(-345, 345, -1),
        new Vector3(-445, 270, -1),
        new Vector3(-545, 185, -1),
        new Vector3(-215, 510, -1)
    };





    // Use this for initialization
    void Start()
    {
    
    }
    
    // Update is called once per frame
    void Update()
    {
    
    }
    
    /// <summary>
    /// Count example: with unlock levels 1, 5 and 10 and player level 6, two items count. The small
    /// background and the first two positions of m_IconPositionList1 are then used.
    /// </summary>
    public void SetUI()
    {
        //7,500,11は全て先に汗クリックで取得できるアイテムが解放されるのでレベルで数管理
        int iPlayerLevel = PlayerController.GetLevel();

        ItemListParam iItemList = GameController.sInstance.m_ItemList;

        List<int> iUnLockLevels = new List<int>();

        int iUnLockItemCount = 0;

        // Only entries whose ShopType casts to 0 are collected. Duplicate unlock levels are each
        // counted separately.
        for (int i = 0; i < iItemList.Param.Length; i++)
        {
            if ((int)iItemList.Param[i].ShopType == 0)
            {
                iUnLockLevels.Add(iItemList.Param[i].UnLockLevel);
            }
        }


        //解禁されているアイテムを数える。禁止されている場合はアイテムを表示しない
        for (int i = 0; i < iUnLockLevels.Count; i++)
        {
            if (iUnLockLevels[i] <= iPlayerLevel)
            {
                iUnLockItemCount++;
            }
        }

        //全部初期化してから
        for (int i = 0; i < m_Icons.Length; i++)
        {
            m_Icons[i].gameObject.SetActive(false);
        }
        m_Bg.gameObject.SetActive(true);

        //背景サイズの変更、アイコン座標の変更、アイコンの描画
        if (iUnLockItemCount > 5)
        {
            m_Bg.scale = m_BgScaleList[2];

            // Position i is read from that range's list, so both m_Icons and the list need at
            // least iUnLockItemCount entries; m_IconPositionList3 holds 11.
            for (int i = 0; i < iUnLockItemCount; i++)
            {
                m_Icons[i].gameObject.SetActive(true);
                m_Icons[i].transform.localScale = new Vector3(1f, 1f, 1f);
                // Only this branch also resets the sprite scale.
                m_Icons[i].scale = new Vector2(1f, 1f);
                m_Icons[i].transform.localPosition = m_IconPositionList3[i];
            }
        }
        else if (iUnLockItemCount > 2)
        {
            m_Bg.scale = m_BgScaleList[1];

            for (int i = 0; i < iUnLockItemCount; i++)
            {
                m_Icons[i].gameObject.SetActive(true);
                m_Icons[i].transform.localScale = new Vector3(1f, 1f, 1f);
                m_Icons[i].transform.localPosition = m_IconPositionList2[i];
            }
        }
        else
        {
            m_Bg.scale = m_BgScaleList[0];

            for (int i = 0; i < iUnLockItemCount; i++)
            {
                m_Icons[i].gameObject.SetActive(true);
                m_Icons[i].transform.localScale = new Vector3(1f, 1f, 1f);
                m_Icons[i].transform.localPosition = m_IconPositionList1[i];
            }

        }
    }
}
