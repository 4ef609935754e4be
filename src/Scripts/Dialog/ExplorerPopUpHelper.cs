/*
 * Lays out explorer-tool icons on a background in one of three fixed layouts chosen by how many
 * tools are unlocked. GetEnableCount counts EXPLORERTOOL items whose unlock level is at or below
 * the player's level. It returns 1 during an early stage of the LetsExplorer tutorial. SetUI hides
 * all icons, then shows that many in the chosen positions and notifies the tutorial.
 */
using System.Collections.Generic;
using UnityEngine;


public class ExplorerPopUpHelper : MonoBehaviour
{


	public exSprite[] m_Icons;
	public exSprite m_Bg;
	private Vector2[] m_BgScaleList = new Vector2[]
	{
		new Vector2(1f, 1f),
		new Vector2(1.5f, 1.5f),
		new Vector2(2f, 2f)
	};
	private Vector3[] m_IconPositionList1 = new Vector3[]
	{
		new Vector3(-100f, 200f, -1f),
		new Vector3(-225f, 100f, -1f)
	};
	private Vector3[] m_IconPositionList2 = new Vector3[]
	{
		new Vector3(-100f, 275f, -1f),
		new Vector3(-230f, 200f, -1f),
		new Vector3(-330f, 90f, -1f),
		new Vector3(-240f, 330f, -1f),
		new Vector3(-360f, 215f, -1f)
	};
	private Vector3[] m_IconPositionList3 = new Vector3[]
	{
		new Vector3(-75f, 360f, -1f),
		new Vector3(-180f, 315f, -1f),
		new Vector3(-280f, 240f, -1f),
		new Vector3(-390f, 170f, -1f),
		new Vector3(-460f, 85f, -1f),
		new Vector3(-120f, 465f, -1f),
		new Vector3(-245f, 405f, -1f),
		new Vector3(-345f, 345f, -1f),
		new Vector3(-445f, 270f, -1f),
		new Vector3(-545f, 185f, -1f),
		new Vector3(-215f, 510f, -1f)
	};

	public void SetUI()
	{
		int enableCount;
		int i;
		int j;
		int k;
		int n;
		enableCount = GetEnableCount();
		for (i = 0; i < m_Icons.Length; i++)
		{
			m_Icons[i].gameObject.SetActive(false);
		}
		m_Bg.gameObject.SetActive(true);
		// More than 5 icons uses the largest layout with a 2x background, 3 to 5 the middle layout
		// at 1.5x, and 0 to 2 the smallest at 1x. For example, 4 icons uses the middle layout. The
		// count must fit both m_Icons and the chosen position list, which holds at most 11.
		if (m_IconPositionList2.Length < enableCount)
		{
			m_Bg.scale = m_BgScaleList[2];
			for (j = 0; j < enableCount; j++)
			{
				m_Icons[j].gameObject.SetActive(true);
				m_Icons[j].transform.localScale = new Vector3(1f, 1f, 1f);
				// Only this largest layout also resets the sprite's own scale.
				m_Icons[j].scale = new Vector2(1f, 1f);
				m_Icons[j].transform.localPosition = m_IconPositionList3[j];
			}
		}
		else if (m_IconPositionList1.Length < enableCount)
		{
			m_Bg.scale = m_BgScaleList[1];
			for (k = 0; k < enableCount; k++)
			{
				m_Icons[k].gameObject.SetActive(true);
				m_Icons[k].transform.localScale = new Vector3(1f, 1f, 1f);
				m_Icons[k].transform.localPosition = m_IconPositionList2[k];
			}
		}
		else
		{
			m_Bg.scale = m_BgScaleList[0];
			for (n = 0; n < enableCount; n++)
			{
				m_Icons[n].gameObject.SetActive(true);
				m_Icons[n].transform.localScale = new Vector3(1f, 1f, 1f);
				m_Icons[n].transform.localPosition = m_IconPositionList1[n];
			}
		}
		if (!TutorialController.IsTutorialEnd("LetsExplorer"))
		{
			Tutorial_LetsExplorer.OnTapExplorerCave();
		}
	}

	public int GetEnableCount()
	{
		// This branch applies only while the tutorial is unfinished, exploring is unfinished and
		// no explorer tool exists.
		if (!TutorialController.IsTutorialEnd("LetsExplorer") && !Tutorial_LetsExplorer.IsFinishExploring() && !Tutorial_LetsExplorer.IsExistExplorerTool())
		{
			return 1;
		}
		ItemListParam itemList = GameController.sInstance.m_ItemList;
		List<int> list = new List<int>();
		int count = 0;
		for (int i = 0; i < itemList.Param.Length; i++)
		{
			if (itemList.Param[i].ShopType == ShopType.EXPLORERTOOL)
			{
				list.Add(itemList.Param[i].UnLockLevel);
			}
		}
		// Unlock levels 1, 5 and 10 at player level 6 count 2.
		for (int j = 0; j < list.Count; j++)
		{
			if (list[j] <= PlayerController.GetLevel())
			{
				count++;
			}
		}
		return count;
	}
}
