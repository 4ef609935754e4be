/*
 * When the deco is placed, decides which ribbon side to show on a fence. The choice depends on
 * which fence side pieces are active and whether objects of the same type sit in neighbouring map
 * cells.
 */
using UnityEngine;


/// <summary>
/// フェンスデコにリボンをつけるデコパーツ
/// このデコパーツはワールドデコ属性が必要となっています
/// </summary>
public class ChristmasFenceRibbon : DecoPartConnect
{
	[SerializeField] private GameObject Fence_R;
	[SerializeField] private GameObject Fence_L;
	[SerializeField] private GameObject Ribbon_R;
	[SerializeField] private GameObject Ribbon_L;

	/// <summary>
	/// デコ配置時に実行される
	/// </summary>
	public override void ConnectAction()
	{
		ObjectManager objManager = this.GetComponent<ObjectManager>();
		int objType = objManager.m_ObjectType;
		int mapId = objManager.m_MapId;

		// The right check reads cell mapId - 30 and the left check reads mapId + 1.
		// IsBottomLeftCorner skips the right check for ids below 30, where the minus-30 cell would
		// be negative.
		bool bRightConnected = false;
		bool bLeftConnected = false;

		//右デコ設置チェック
		if (IsBottomLeftCorner(mapId) == false && MapController.m_MapGrid[mapId - 30].m_ObjectType == objType)
		{
			bRightConnected = true;
		}

		//左デコ設置チェック
		if (MapController.m_MapGrid[mapId + 1].m_ObjectType == objType)
		{
			bLeftConnected = true;
		}

		//リボンつける向きをフェンスデコの向きから調整する
		if (Fence_R.activeSelf || bRightConnected)
		{
			Ribbon_L.SetActive(false);
			Ribbon_R.SetActive(true);
		}
		// The checks run in order and later ones win. With both fence sides active but only a
		// right neighbour, this block still leaves the left ribbon showing.
		if (Fence_L.activeSelf || bLeftConnected)
		{
			Ribbon_L.SetActive(true);
			Ribbon_R.SetActive(false);
		}
		if (Fence_R.activeSelf && Fence_L.activeSelf && bRightConnected && bLeftConnected)
		{
			Ribbon_L.SetActive(true);
			Ribbon_R.SetActive(false);
		}
		// With no active side and no neighbour, the left ribbon is the default.
		if (!Fence_R.activeSelf && !Fence_L.activeSelf && !bRightConnected && !bLeftConnected)
		{
			Ribbon_L.SetActive(true);
			Ribbon_R.SetActive(false);
		}
	}

	public bool IsBottomLeftCorner(int mapId)
	{
		return mapId < 30;
	}
}
