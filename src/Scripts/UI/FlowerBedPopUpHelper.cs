/*
 * Sizes and lays out the flower bed popup by how many flower seeds the player can use.
 * GetEnableCount counts the seed items whose unlock level the player has reached, or returns 1
 * while the LetsFlower tutorial is running. SetUI then chooses one of three background scales and
 * position tables from that count.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlowerBedPopUpHelper : MonoBehaviour
{
	public exSprite[] m_Icons;
	public exSprite m_Bg;

	/// <summary>
	/// Background scales for the small, medium and large layouts; index 2 is the largest.
	/// </summary>
	private Vector2[] m_BgScaleList = new Vector2[3] {
			new Vector2(1,1),
			new Vector2(1.5f,1.5f),
			new Vector2(2,2),
	};

	private Vector3[] m_IconPositionList1 = new Vector3[2] {
			new Vector3(-100,200,-1),
			new Vector3(-225,100,-1),
	};

	private Vector3[] m_IconPositionList2 = new Vector3[5] {
			new Vector3(-100,275,-1),
			new Vector3(-230,200,-1),
			new Vector3(-330,90,-1),
			new Vector3(-240,330,-1),
			new Vector3(-360,215,-1),
	};

	private Vector3[] m_IconPositionList3 = new Vector3[11] {
			new Vector3(-75,360,-1),
			new Vector3(-180,315,-1),
			new Vector3(-280,240,-1),
			new Vector3(-390,170,-1),
			new Vector3(-460,85,-1),
			new Vector3(-120,465,-1),
			new Vector3(-245,405,-1),
			new Vector3(-345,345,-1),
			new Vector3(-445,270,-1),
			new Vector3(-545,185,-1),
			new Vector3(-215,510,-1),
	};
	/// <summary>
	/// Every icon is hidden first, so icons from a previous larger layout don't stay visible.
	/// </summary>
	public void SetUI()
	{
		var count = GetEnableCount();
		for (int i=0; i < m_Icons.Length; i++) {
			m_Icons[i].gameObject.SetActive(false);
		}
		m_Bg.gameObject.SetActive(true);
		// More than 5 uses the largest layout, 3 to 5 the medium one, and 0 to 2 the smallest; for
		// example a count of 4 gives scale 1.5 and the five-position table.
		if (m_IconPositionList2.Length < count) {
			m_Bg.scale = m_BgScaleList[2];
			for (int i=0; i < count; i++) {
				m_Icons[i].gameObject.SetActive(true);
				m_Icons[i].transform.localScale = new Vector3(1f,1f,1f);
				// Only the largest layout resets the sprite scale.
				m_Icons[i].scale = new Vector2(1,1);
				m_Icons[i].transform.localPosition = m_IconPositionList3[i];
			}
		}else if(m_IconPositionList1.Length < count){
			m_Bg.scale = m_BgScaleList[1];
			for (int i=0; i < count; i++) {
				m_Icons[i].gameObject.SetActive(true);
				m_Icons[i].transform.localScale = new Vector3(1f,1f,1f);
				m_Icons[i].transform.localPosition = m_IconPositionList2[i];
			}
		}else {
			m_Bg.scale = m_BgScaleList[0];
			for (int i=0; i < count; i++) {
				m_Icons[i].gameObject.SetActive(true);
				m_Icons[i].transform.localScale = new Vector3(1f,1f,1f);
				m_Icons[i].transform.localPosition = m_IconPositionList1[i];
			}
		}
		if (!TutorialController.IsTutorialEnd("LetsFlower")) {
			// Opening the popup during the tutorial records that the flower bed was tapped.
			Tutorial_LetsFlower.HasTappedFlowerBed = true;
		}
	}

	private int GetEnableCount()
	{
		if (!TutorialController.IsTutorialEnd("LetsFlower")) {
			return 1;
		}

		var item = GameController.sInstance.m_ItemList;
		var list = new List<int>();
		var count = 0;
		for (int i=0; i < item.Param.Length; i++) {
			if (item.Param[i].ShopType == ShopType.FLOWERSEED) {
				list.Add(item.Param[i].UnLockLevel);
			}
		}
		// For example, unlock levels 1, 3 and 8 with the player at level 5 give 2.
		for (int i=0; i < list.Count; i++) {
			if (list[i] <= PlayerController.GetLevel()) {
				count++;
			}
		}
		return count;
	}
}
