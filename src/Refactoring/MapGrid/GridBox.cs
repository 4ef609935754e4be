/*
 * Fills this transform with height rows of width mapGridParts instances laid out on a diagonal
 * lattice, and labels each instance with a sequential map id.
 */
using UnityEngine;

public class GridBox : MonoBehaviour
{
    [SerializeField]
    private GameObject mapGridParts;

    private int DEFAULT_START_POS_X = -1 * 30* 2 ;
    private int DEFAULT_START_POS_Y ;
    [SerializeField]
    private int width = 30;
    [SerializeField]
    private int height = 63;

    private int m_WidthWeight = 2;
    private int m_HeightWeight = -1;

    public void GenerateGrid()
    {
        int mapId = 0;
        for (int i = 0; i < height; i++)
        {
            // With the defaults, row i starts at (-60 + 2i, i), because the -1 height weight is
            // negated. Each row therefore begins 2 right and 1 up from the previous one.
            Vector2 startPos = new Vector2(DEFAULT_START_POS_X + (i * m_WidthWeight), DEFAULT_START_POS_Y + (i * m_HeightWeight * (-1)));
            for (int j = 0; j < width; j++)
            {
                GameObject gridPartObj = (GameObject)Instantiate(mapGridParts);
                gridPartObj.transform.parent = transform;
                // Within a row each cell steps 2 right and 1 down, so cell j of row i sits at (-60
                // + 2i + 2j, i - j). Its z is mapId/100; for example, id 150 gets z 1.5.
                gridPartObj.transform.localPosition = new Vector3(startPos.x+(m_WidthWeight*j), startPos.y + (m_HeightWeight * j), mapId / 100f);
                //ここでマップIDを簡単な文字列で表現ここから
                MapGridParts gridParts = gridPartObj.GetComponent<MapGridParts>();
                gridParts.SetText(mapId.ToString());
                //ここでマップIDを簡単な文字列で表現ここまで
                mapId++;
            }
        }
    }
}
