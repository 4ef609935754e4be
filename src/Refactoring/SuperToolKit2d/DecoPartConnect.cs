/*
 * Shows or hides a decoration part's left and right connector pieces. A piece is shown when the
 * grid cell one edge length away in that direction holds the same object type, or when the part
 * being moved sits at that cell with the same type. ConnectAction runs after the pieces are
 * updated so subclasses can react.
 */
using UnityEngine;

public class DecoPartConnect : MonoBehaviour
{
	public GameObject m_LeftPart;
	public GameObject m_RightPart;
    public ObjectManager objManager;

    void Awake()
    {
        objManager = GetComponent<ObjectManager>();
    }
    /// <summary>
    /// 接続をチェックして、結果をアニメーションに反映する。
    /// </summary>
    /// <param name="movingConnect">動かしているパーツへの接続。</param>
    public void CheckConnect(DecoPartConnect movingConnect)
	{
        if (objManager == null) return;
        int type = objManager.m_ObjectType;

        int edgeLength = objManager.EdgeLength();

        Vector2Int coord = MapController.GetCoordinateByMapId(objManager.m_MapId);
        // Index 0 checks to the left on x and index 1 checks upward on y. For example, edge length
        // 2 at (5,5) checks (3,5) and (5,7). Cells outside the map are skipped.
        Vector2Int[] offsets = new Vector2Int[] { new Vector2Int(-1, 0) * edgeLength, new Vector2Int(0, 1) * edgeLength };
        int connectFlags = 0;
        for (int i = 0; i < 2; ++i)
        {
            Vector2Int searchingCoord = coord + offsets[i];
            if (!MapController.Inside(searchingCoord))
            {
                continue;
            }

            var searchingId = MapController.GetMapId(searchingCoord);
            var grid = MapController.GetGrid(searchingCoord);
            // A neighbour counts if its grid object has the same type. It also counts if
            // movingConnect's manager is at that map id with the same type, so a part still being
            // dragged can connect.
            if ((grid == null || grid.m_ObjectType != type) && (movingConnect == null || movingConnect.objManager == null || movingConnect.objManager.m_MapId != searchingId || movingConnect.objManager.m_ObjectType != type))
            {
                continue;
            }

            // Bit 0 marks the left match and bit 1 the right match, and these drive m_LeftPart and
            // m_RightPart below.
            connectFlags |= 1 << (i & 31);
        }

        m_LeftPart.SetActive((connectFlags & 1) != 0);
        m_RightPart.SetActive((connectFlags & 2) != 0);

        ConnectAction();
	}

	/// <summary>
	/// CheckConnectで参照されるイベント関数。
	/// </summary>
	public virtual void ConnectAction()
	{
	}
}
