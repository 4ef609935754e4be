/*
 * Keeps the farm map as one static array of 30 × 57 grid cells, indexed as column + row × 30, and
 * edits each cell's object type, tile type, object id and extended flag. Awake registers the
 * singleton and builds the cells. SetUpDefaultMap, the cliff-top setup methods and the OpenArea
 * methods then mark which row bands and column bands are blocked, pre-filled or opened, and
 * OpenAreaCheck wakes up the scene objects in newly opened cells. SetObjectType and IsSpaced
 * place, clear and test multi-cell footprints, while IsMovable and IsThroughObject decide whether
 * a walker may move between neighbouring grid points. The remaining static helpers convert between
 * map ids, grid coordinates and world positions, and collect free cells and neighbours.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

/// <summary>
/// Map の自動拡張とかそういうのを扱うやつ
/// </summary>
public class MapController : MonoBehaviour
{
    /// <summary>
    /// The grid is 30 columns by 57 rows, 1710 cells in all. GetMapId packs a cell as column + row
    /// × 30, so row 2, column 5 is id 65.
    /// </summary>
    public const int m_MaxMapColumn = 30;
    public const int m_MaxMapRow = 57;
    /// <summary>
    /// Row bands used by the setup and OpenArea methods: rows 0–11 are the starting side (ids
    /// 0–359), rows 12–14 hold only the bridge, rows 15–28 are the far side, row 30 holds the
    /// slope, and rows 32–55 are the upper level opened by OpenArea5, 9 and 10.
    /// </summary>
    private const int HEIGHT_TO_RIVER = 12;
    private const int HEIGHT_TO_OTHER_SIDE = 15;
    private const int HEIGHT_TO_PRECIPICE = 29;
    private const int HEIGHT_ON_PRECIPICE = 32;
    /// <summary>
    /// Columns 14 and 15 form the walkway. SetUpDefaultMap marks them CATWALK in rows 0–11,
    /// OpenArea4 does the same in rows 15–28, and bridge cells fill the rows in between.
    /// </summary>
    private const int CATWALK_LEFT = 14;
    private const int CATWALK_RIGHT = 15;
    /// <summary>
    /// Columns 10–20 lie strictly between the two borders and start opened. The left-hand OpenArea
    /// methods grow from column 9 downward and the right-hand ones from column 21 upward, two
    /// columns per phase.
    /// </summary>
    private const int EXTEND_BORDER_LEFT = 9;
    private const int EXTEND_BORDER_RIGHT = 21;
    private const int OPEN_PANEL_NUM = 2;
    /// <summary>
    /// Cell id that OpenArea4 leaves untouched while it lays the walkway.
    /// </summary>
    private const int ROCKSTAR_POSITION = 0x2fc;

    /// <summary>
    /// ObjectId written to cleared cells. SetObjectType draws new ids starting from int.MinValue +
    /// 1, so a placed object never receives this value.
    /// </summary>
    public const int CLEAR_OBJ_ID = int.MinValue;

    private const float adjustEps = 0.15f;

    /// <summary>
    /// 固定オブジェクトのオフセット計算
    /// </summary>
    private UnityEngine.Vector3 m_BushLineLeftDefPos = new UnityEngine.Vector3(-13f, 5f, 0f);
    private UnityEngine.Vector3 m_BushLineRightDefPos = new UnityEngine.Vector3(-1*(32f - 2.6f), 12f + 1.3f, 8.0f);
    
    /// <summary>
    /// マップの境界位置
    /// </summary>
    public enum AREA
    {
        /// <summary>
        /// GetArea returns SEA_SIDE, RIVER_SIDE or UPPER according to the row band of an id, and
        /// ANOTHER for ids outside 0–1709.
        /// </summary>
        NONE = 0,
        COMPLETE = 1,
        ANOTHER = 2,
        SEA_SIDE,
        RIVER_SIDE,
        UPPER,
        NUM,
    }

    /// <summary>
    /// マップ自動拡張からのオフセット位置を返す
    /// </summary>
    public enum MAP_DIRECTION
    {
        /// <summary>
        /// Names the four edge neighbours of a cell as GetNeighborEmptyMapId and GetDirection use
        /// them: RIGHT_UP is +30 (next row), RIGHT_DOWN is +1, LEFT_DOWN is −30 and LEFT_UP is −1.
        /// </summary>
        NONE = 0,
        LEFT_UP = 1,
        LEFT_DOWN = 2,
        RIGHT_UP = 3,
        RIGHT_DOWN = 4,
    }

    /// <summary>
    /// これ！Singleton だからな！
    /// </summary>
    public static MapController sInstance;

    /// <summary>
    /// マップデータを何かと受け渡すのでコンポーネントじゃなくて GameObject を持つ必要あり
    /// </summary>
    public GameObject m_GameObj;

    /// <summary>
    /// マップのデータ（これが本体！）
    /// </summary>
    public static MapGridController[] m_MapGrid
        = new MapGridController[m_MaxMapColumn * m_MaxMapRow];

    /// <summary>
    /// Cache of empty cell ids filled by SetEmptyMapId. It stays null until that method first runs,
    /// and GetEmptyMapId hands out this same list.
    /// </summary>
    public static List<int> m_EmptyMapId;

    /// <summary>
    /// マップの拡張を制御するデータ
    /// </summary>
    public ExtendFieldManager[] m_KanbanList;

    /// <summary>
    /// GetLvOfExtendedField counts one extra level while this object is active.
    /// </summary>
    public GameObject m_CompleteBridge;
    // 川の向こう側の拡張データ
    public ExtendFieldManager m_BrokenBridge;
    public GameObject m_CompleteStaircase;
    // 川の向こう側の拡張データ
    public ExtendFieldManager m_BrokenStaircase;
    public GameObject m_OverBridgeField;

    public GameObject LoadingCloud;

    [SerializeField]
    private GameObject slopePrefab;

    /// <summary>
    /// Item types looked up by IsFenceObject. IsThroughObject reports jump when the two cells
    /// beside a walked edge hold the same fence type.
    /// </summary>
    private static HashSet<ItemList> fenceObjectTable = new HashSet<ItemList>();
    /// <summary>
    /// Lookup set for IsHighFenceObject. Every one of its entries also appears in fenceObjectTable.
    /// </summary>
    private static HashSet<ItemList> highFenceObjectTable = new HashSet<ItemList>();
    /// <summary>
    /// Lookup set for IsNotJumpFenceObject, whose result IsThroughObject passes out as highcost.
    /// Its single entry is also in fenceObjectTable.
    /// </summary>
    private static HashSet<ItemList> notJumpFenceObjectTable = new HashSet<ItemList>();

    /// <summary>
    /// World-space nudges used by GetAdjustGrid: ±0.15 in x and ±0.15 in y. The z part is dropped
    /// when _GetMapId converts the point to a Vector2, so a point near a cell boundary also yields
    /// the cells on the other side.
    /// </summary>
    private static readonly Vector3[] adjustOffsets
        = { new Vector3(-0.15f, 0.0f, 0.0f)
          , new Vector3(0.0f, -0.15f, -0.15f)
          , new Vector3( 0.15f, 0.0f, 0.0f)
          , new Vector3(0.0f,  0.15f, 0.15f)
          };
    private bool complete = false;

    public static float progress;

    public static int loadCont;

    public static MapController.AREA area = MapController.AREA.SEA_SIDE;

    public static bool editorFlag = true;

    /// <summary>
    /// Runs once before the class is first used and fills the three fence lookup tables. They are
    /// HashSets, so Contains costs about the same however many items are listed.
    /// </summary>
    static MapController()
    {
        MapController.fenceObjectTable.Add(ItemList.HEDGE);
        MapController.fenceObjectTable.Add(ItemList.SMALLHEDGE);
        MapController.fenceObjectTable.Add(ItemList.WOODFENCE);
        MapController.fenceObjectTable.Add(ItemList.BLACKFENCE);
        MapController.fenceObjectTable.Add(ItemList.BROWNFENCE);
        MapController.fenceObjectTable.Add(ItemList.REDFENCE);
        MapController.fenceObjectTable.Add(ItemList.YELLOWFENCE);
        MapController.fenceObjectTable.Add(ItemList.BLUEFENCE);
        MapController.fenceObjectTable.Add(ItemList.PINKFENCE);
        MapController.fenceObjectTable.Add(ItemList.PURPLEFENCE);
        MapController.fenceObjectTable.Add(ItemList.DARKBLUEFENCE);
        MapController.fenceObjectTable.Add(ItemList.GREENFENCE);
        MapController.fenceObjectTable.Add(ItemList.ORANGEFENCE);
        MapController.fenceObjectTable.Add(ItemList.BRICKWALL);
        MapController.fenceObjectTable.Add(ItemList.IRONFENCEWHITE);
        MapController.fenceObjectTable.Add(ItemList.IRONFENCEBLACK);
        MapController.fenceObjectTable.Add(ItemList.IRONFENCEPINK);
        MapController.fenceObjectTable.Add(ItemList.BAMBOOFENCE);
        MapController.fenceObjectTable.Add(ItemList.LOGFENCE);
        MapController.fenceObjectTable.Add(ItemList.BRICKFLOWER);
        MapController.fenceObjectTable.Add(ItemList.SUNFLOWERBED);
        MapController.fenceObjectTable.Add(ItemList.STONEWALL);
        MapController.fenceObjectTable.Add(ItemList.GROUNDCHERRYFENCE);
        MapController.fenceObjectTable.Add(ItemList.HALLOWEENFENCE);
        MapController.fenceObjectTable.Add(ItemList.GOTHICFENCEWHITE);
        MapController.fenceObjectTable.Add(ItemList.GOTHICFENCEPINK);
        MapController.fenceObjectTable.Add(ItemList.GOTHICFENCEBROWN);
        MapController.fenceObjectTable.Add(ItemList.GOTHICFENCEDDARKBROWN);
        MapController.fenceObjectTable.Add(ItemList.PARKFENCEPINK);
        MapController.fenceObjectTable.Add(ItemList.PARKFENCERED);
        MapController.fenceObjectTable.Add(ItemList.PARKFENCEPURPLE);
        MapController.fenceObjectTable.Add(ItemList.PARKFENCEBLUE);
        MapController.fenceObjectTable.Add(ItemList.PARKFENCEGREEN);
        MapController.fenceObjectTable.Add(ItemList.PARKFENCEWHITE);
        MapController.fenceObjectTable.Add(ItemList.PYLONRED);
        MapController.fenceObjectTable.Add(ItemList.PYLONBLUE);
        MapController.fenceObjectTable.Add(ItemList.PYLONYELLOW);
        MapController.fenceObjectTable.Add(ItemList.PYLONWHITE);
        MapController.fenceObjectTable.Add(ItemList.COSMOSBED);
        MapController.fenceObjectTable.Add(ItemList.PENCILPFENCE);
        MapController.fenceObjectTable.Add(ItemList.CASTLEWALL);
        MapController.fenceObjectTable.Add(ItemList.IVYCOVEREDFENCE);
        MapController.fenceObjectTable.Add(ItemList.IVYCOVEREDBRICKWALL);
        MapController.fenceObjectTable.Add(ItemList.STARFENCE);
        MapController.fenceObjectTable.Add(ItemList.ILLUMINATIONFENCE);
        MapController.fenceObjectTable.Add(ItemList.CHRISTMASFENCE);
        MapController.fenceObjectTable.Add(ItemList.CHRISTMASFENCE2);
        MapController.fenceObjectTable.Add(ItemList.SNOWCRYSTALFENCE);
        MapController.fenceObjectTable.Add(ItemList.ALICEHEDGE);
        MapController.fenceObjectTable.Add(ItemList.CHRISTMASHEDGE);
        MapController.fenceObjectTable.Add(ItemList.CHRISTMASHEDGESMALL);
        MapController.fenceObjectTable.Add(ItemList.CARDSOLDIERSFENCE);
        MapController.fenceObjectTable.Add(ItemList.REDANDWHITECURTAIN);
        MapController.fenceObjectTable.Add(ItemList.SNOWHEDGE);
        MapController.fenceObjectTable.Add(ItemList.GARLANDFENCE);
        MapController.fenceObjectTable.Add(ItemList.CHOCOLATEFENCE);
        MapController.fenceObjectTable.Add(ItemList.HEARTSWEETSFENCE);
        MapController.fenceObjectTable.Add(ItemList.CANDYFENCE);
        MapController.fenceObjectTable.Add(ItemList.HEARTFENCE);
        MapController.fenceObjectTable.Add(ItemList.HEARTFENCEHOTPINK);
        MapController.fenceObjectTable.Add(ItemList.HEARTFENCEDEEPPINK);
        MapController.fenceObjectTable.Add(ItemList.HEARTFENCEORANGE);
        MapController.fenceObjectTable.Add(ItemList.HEARTFENCEBROWN);
        MapController.fenceObjectTable.Add(ItemList.HEARTFENCEDARKBROWN);
        MapController.fenceObjectTable.Add(ItemList.CAMELLIAHEDGE);
        MapController.fenceObjectTable.Add(ItemList.BAMBOOWALL);
        MapController.fenceObjectTable.Add(ItemList.TILEFENCE);
        MapController.fenceObjectTable.Add(ItemList.IVYBRAIDFENCE);
        MapController.fenceObjectTable.Add(ItemList.SCHOOLFENCE);
        MapController.fenceObjectTable.Add(ItemList.TULIPBED);
        MapController.fenceObjectTable.Add(ItemList.PLANTINGFENCE);
        MapController.fenceObjectTable.Add(ItemList.FLOWERFENCE);
        MapController.fenceObjectTable.Add(ItemList.FLOWERFENCEBIG);
        MapController.fenceObjectTable.Add(ItemList.PANSYFENCEMIX);
        MapController.fenceObjectTable.Add(ItemList.PANSYFENCEPURPLE);
        MapController.fenceObjectTable.Add(ItemList.PANSYFENCEYELLOW);
        MapController.fenceObjectTable.Add(ItemList.CLOVERFENCE);
        MapController.fenceObjectTable.Add(ItemList.KINDERGARDENFENCE);

        MapController.highFenceObjectTable.Add(ItemList.HEDGE);
        MapController.highFenceObjectTable.Add(ItemList.STONEWALL);
        MapController.highFenceObjectTable.Add(ItemList.GOTHICFENCEWHITE);
        MapController.highFenceObjectTable.Add(ItemList.GOTHICFENCEPINK);
        MapController.highFenceObjectTable.Add(ItemList.GOTHICFENCEBROWN);
        MapController.highFenceObjectTable.Add(ItemList.GOTHICFENCEDDARKBROWN);
        MapController.highFenceObjectTable.Add(ItemList.CASTLEWALL);
        MapController.highFenceObjectTable.Add(ItemList.ILLUMINATIONFENCE);
        MapController.highFenceObjectTable.Add(ItemList.SNOWCRYSTALFENCE);
        MapController.highFenceObjectTable.Add(ItemList.ALICEHEDGE);
        MapController.highFenceObjectTable.Add(ItemList.CHRISTMASHEDGE);
        MapController.highFenceObjectTable.Add(ItemList.REDANDWHITECURTAIN);
        MapController.highFenceObjectTable.Add(ItemList.HEARTFENCE);
        MapController.highFenceObjectTable.Add(ItemList.HEARTFENCEHOTPINK);
        MapController.highFenceObjectTable.Add(ItemList.HEARTFENCEDEEPPINK);
        MapController.highFenceObjectTable.Add(ItemList.HEARTFENCEORANGE);
        MapController.highFenceObjectTable.Add(ItemList.HEARTFENCEBROWN);
        MapController.highFenceObjectTable.Add(ItemList.HEARTFENCEDARKBROWN);
        MapController.highFenceObjectTable.Add(ItemList.CAMELLIAHEDGE);
        MapController.highFenceObjectTable.Add(ItemList.BAMBOOWALL);
        MapController.highFenceObjectTable.Add(ItemList.TILEFENCE);
        MapController.highFenceObjectTable.Add(ItemList.SCHOOLFENCE);

        MapController.notJumpFenceObjectTable.Add(ItemList.ALICEHEDGE);
    }

    /// <summary>
    /// Registers this component as the shared instance before building the cells. Static helpers
    /// such as SetExtendView, the OpenArea methods and SetObjectType read sInstance, so they must
    /// not run before this Awake.
    /// </summary>
    void Awake()
    {
        sInstance = this;

        MapPointCreate();
    }

    /// <summary>
    /// マップの各グリッドを生成して座標を割り当てる
    /// </summary>
    public void MapPointCreate()
    {
        // Replaces every cell with a fresh one whose object and tile types are −1 (empty) and
        // whose m_MapId equals its array index. SetEmptyMapId and GetMapItemParamsToString rely on
        // that equality.
        for (int y = 0; y < m_MaxMapRow; y++) {
            for (int x = 0; x < m_MaxMapColumn; x++) {
                int mapID = GetMapId(y, x);
                m_MapGrid[mapID] = new MapGridController();
                m_MapGrid[mapID].m_MapId = mapID;
                m_MapGrid[mapID].m_ObjectType = -1;
                m_MapGrid[mapID].m_TileType = -1;
                // Isometric layout: a step in either column or row moves 2 world units in x, a row
                // step moves +1 in y and a column step moves −1 in y. The fixed term is 15 × 4 =
                // 60, so row 0, column 0 sits at (−60, 0) from the origin and row 1, column 0 at
                // (−58, 1).
                float posX = (y + x) * 2 - Mathf.Floor(m_MaxMapColumn / 2) * 4f;
                float posY = y - x;
                Vector3 origin = m_GameObj.transform.position;
                m_MapGrid[mapID].m_MapPoint = new Vector3(posX + origin.x, posY + origin.y, 0f);
                // The walk point is 2 units to the left of the cell position. If m_GameObj sits at
                // the world origin, WorldPosition2GridPosition maps it to the grid point (column,
                // row), the cell's lower corner, instead of the centre (column + 0.5, row + 0.5).
                m_MapGrid[mapID].m_CharaWalkPoint = new Vector3(posX + origin.x - 2f, posY + origin.y, 0f);
            }
        }
    }

    /// <summary>
    /// 配置済みのオブジェクトを "マップID:オブジェクトタイプ" のカンマ区切りで返す
    /// </summary>
    public static string GetMapItemParamsToString()
    {
        // Every cell whose object type is not −1 adds "id:type," in id order. This includes the
        // negated types on secondary footprint cells and system marks such as UNDEVELOPED.
        string result = string.Empty;
        foreach (MapGridController grid in m_MapGrid) {
            if (grid.m_ObjectType != -1) {
                result += grid.m_MapId + ":" + grid.m_ObjectType + ",";
            }
        }
        // Drops the trailing comma. With no occupied cell the result is null, not an empty string.
        if (result.Length > 0) {
            return result.Substring(0, result.Length - 1);
        }
        return null;
    }

    /// <summary>
    /// 四辺に何も設置できない壁を作る
    /// </summary>
    static public void SetNotGrid()
    {
        // Marks the last column (column 29) of every row: ids 29, 59, and so on up to 1709.
        for (int i = 0; i < MapController.m_MaxMapRow; i++)
        {
            m_MapGrid[((i + 1) * MapController.m_MaxMapColumn) - 1].m_ObjectType = MAP_ID.NOT_GRID;
            m_MapGrid[((i + 1) * MapController.m_MaxMapColumn) - 1].m_TileType = MAP_ID.NOT_TILE_GRID;
        }
        for (int i = 0; i < MapController.m_MaxMapColumn; i++)
        {
            // Marks every column of the last row (row 56): ids 1709 down to 1680.
            m_MapGrid[((MapController.m_MaxMapColumn-1)-i) + MapController.m_MaxMapColumn * (MapController.m_MaxMapRow-1)].m_ObjectType = MAP_ID.NOT_GRID;
            m_MapGrid[((MapController.m_MaxMapColumn-1)-i) + MapController.m_MaxMapColumn * (MapController.m_MaxMapRow-1)].m_TileType = MAP_ID.NOT_TILE_GRID;

        }
    }
    public static void SetExtendView() {
        // Resets every kanban field plus the broken bridge and broken staircase fields. It reads
        // sInstance, so Awake must have run first.
        for (int i = 0; i < sInstance.m_KanbanList.Length; i++) {
            sInstance.m_KanbanList[i].ResetExtendField();
        }
        sInstance.m_BrokenBridge.ResetExtendField();
        sInstance.m_BrokenStaircase.ResetExtendField();
    }

    /// <summary>
    /// デフォルト通りのマップシーンに初期化する
    /// </summary>
    public static void SetUpDefaultMap()
    {
        //飼育エリア、花壇エリアと川の境界を作る
        for (int y = 0; y < HEIGHT_TO_RIVER; y++) {
            // In rows 0–11, columns 14 and 15 become walkway, columns 10–20 are flagged as
            // extended, and all other columns become UNDEVELOPED with no tile. Cells in columns
            // 10–20 keep whatever object and tile types they already hold; only the walkway cells
            // among them are overwritten.
            for (int x = 0; x < m_MaxMapColumn; x++) {
                int mapID = GetMapId(y, x);
                if (x == CATWALK_LEFT || x == CATWALK_RIGHT) {
                    m_MapGrid[mapID].m_ObjectType = MAP_ID.CATWALK;
                    m_MapGrid[mapID].m_TileType = MAP_ID.NOT_TILE_GRID;
                }
                // x runs from 10 to 20 here. The walkway columns fall inside that range, so they
                // end up both CATWALK and extended.
                if (x > EXTEND_BORDER_LEFT && x < EXTEND_BORDER_RIGHT) {
                    m_MapGrid[mapID].m_IsExtended = true;
                } else {
                    m_MapGrid[mapID].m_ObjectType = MAP_ID.UNDEVELOPED;
                    m_MapGrid[mapID].m_TileType = MAP_ID.NOT_TILE_GRID;
                }
            }
        }
        //川と海の境界内を作る
        for (int y = HEIGHT_TO_RIVER; y < m_MaxMapRow; y++) {
            // Every cell from row 12 to the top row becomes UNDEVELOPED. SetNotGrid has to run
            // after these loops: they also write UNDEVELOPED into the last column and the last row
            // and would otherwise overwrite the border.
            for (int x = 0; x < m_MaxMapColumn; x++) {
                m_MapGrid[GetMapId(y, x)].m_ObjectType = MAP_ID.UNDEVELOPED;
                m_MapGrid[GetMapId(y, x)].m_TileType = MAP_ID.NOT_TILE_GRID;
            }
        }

        //ロープ
        m_MapGrid[130].m_ObjectType = MAP_ID.CATHOUSE;
        // Together with id 130, the cells 130–133, 160–163 and 190–193 are columns 10–13 of rows
        // 4, 5 and 6. This 4 × 3 block is marked CATHOUSE and, in the lines that follow, loses its
        // tile slot.
        m_MapGrid[131].m_ObjectType = MAP_ID.CATHOUSE;
        m_MapGrid[132].m_ObjectType = MAP_ID.CATHOUSE;
        m_MapGrid[133].m_ObjectType = MAP_ID.CATHOUSE;
        m_MapGrid[160].m_ObjectType = MAP_ID.CATHOUSE;
        m_MapGrid[161].m_ObjectType = MAP_ID.CATHOUSE;
        m_MapGrid[162].m_ObjectType = MAP_ID.CATHOUSE;
        m_MapGrid[163].m_ObjectType = MAP_ID.CATHOUSE;
        m_MapGrid[190].m_ObjectType = MAP_ID.CATHOUSE;
        m_MapGrid[191].m_ObjectType = MAP_ID.CATHOUSE;
        m_MapGrid[192].m_ObjectType = MAP_ID.CATHOUSE;
        m_MapGrid[193].m_ObjectType = MAP_ID.CATHOUSE;
        m_MapGrid[130].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[131].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[132].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[133].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[160].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[161].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[162].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[163].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[190].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[191].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[192].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[193].m_TileType = MAP_ID.NOT_TILE_GRID;

        //四辺に何も設置できない壁を作る
        SetNotGrid();
        SetExtendView();
    }
    /// <summary>
    /// 確認対象のエリアに配置されているプレハブに対応したスクリプトのコンポーネントを有効化する
    /// </summary>
    /// <param name="mapId"></param>
    void OpenAreaCheck(int mapId)
    {
        // Opening a cell always sets its extended flag. An UNDEVELOPED cell becomes fully empty
        // (−1, −1). A cell holding a rock, tree, pink flower, star rock, goddess statue or slope
        // keeps its type, and the matching scene object gets its collider or script enabled. Any
        // other type is left as it is apart from the flag.
        int objectType = m_MapGrid[mapId].m_ObjectType;
        m_MapGrid[mapId].m_IsExtended = true;

        if (objectType == MAP_ID.UNDEVELOPED) {
            m_MapGrid[mapId].m_ObjectType = -1;
            m_MapGrid[mapId].m_TileType = -1;
        } else if (objectType == (int)ItemList.ROCK) { // 岩
            // Searches the rock container for the child whose ObjectManager carries this map id
            // and stops at the first match. If no child matches, nothing is enabled.
            foreach (Transform child in GameController.sInstance.m_RockBox.transform) {
                ObjectManager obj_man = child.GetComponent<ObjectManager>();
                if (obj_man != null && obj_man.m_MapId == mapId) {
                    child.GetComponent<MeshCollider>().enabled = true;
                    break;
                }
            }
        } else if (objectType == (int)ItemList.TREE1 || objectType == (int)ItemList.TREE2 || objectType == (int)ItemList.TREE3) { // 木
            foreach (Transform child in GameController.sInstance.m_TreeBox.transform) {
                ObjectManager obj_man = child.GetComponent<ObjectManager>();
                if (obj_man != null && obj_man.m_MapId == mapId) {
                    child.GetComponent<MeshCollider>().enabled = true;
                    break;
                }
            }
        } else if (objectType == (int)ItemList.FLOWERPINK) { // ピンクのお花
            // Pink flowers sit directly under the game root. Once the matching object is found,
            // the cell's tile slot is also freed (−1).
            foreach (Transform child in GameController.sInstance.m_Game.transform) {
                ObjectManager obj_man = child.GetComponent<ObjectManager>();
                if (obj_man != null && obj_man.m_MapId == mapId) {
                    child.GetComponent<MeshCollider>().enabled = true;
                    m_MapGrid[mapId].m_TileType = -1;
                    break;
                }
            }
        } else if (objectType == (int)ItemList.ROCKSTAR) { // 星の岩
            foreach (Transform child in GameController.sInstance.m_StarRockBox.transform) {
                ObjectManager obj_man = child.GetComponent<ObjectManager>();
                if (obj_man != null && obj_man.m_MapId == mapId) {
                    child.GetComponent<MeshCollider>().enabled = true;
                    break;
                }
            }
        } else if (objectType == (int)ItemList.GODDESSSTATUES) { // 女神
            // The goddess statue is looked up by name under the "Game" object. Its collider and
            // RockStarGenerator are enabled only when that object's map id equals this cell.
            Transform child = GameObject.Find("Game").transform.Find("GODDESSSTATUES");
            if (child != null) {
                ObjectManager obj_man = child.GetComponent<ObjectManager>();
                if (obj_man != null && obj_man.m_MapId == mapId) {
                    child.GetComponent<MeshCollider>().enabled = true;
                    child.GetComponent<RockStarGenerator>().enabled = true;
                    m_MapGrid[mapId].m_TileType = -1;
                }
            }
        } else if (objectType == (int)ItemList.SLOPE) {
            // The slope object is found by name and its Slope script is enabled without any map id
            // check. An empty tile slot is then marked NOT_TILE_GRID, so no tile can be laid on
            // the slope cell.
            Transform child = GameObject.Find("Game").transform.Find("SLOPE");
            if (child != null) {
                child.GetComponent<Slope>().enabled = true;
            }

            if (m_MapGrid[mapId].m_TileType == -1) {
                m_MapGrid[mapId].m_TileType = MAP_ID.NOT_TILE_GRID;
            }
        }
    }

    /// <summary>
    /// 拡張可能区域２かめん
    /// フェーズに応じて拡張するブロックを選択する
    /// </summary>
    public static void OpenArea0(int phase)
    {
        // Opens 2 × phase columns counting down from column 9 in rows 0–11: phase 1 gives columns
        // 9–8, phase 3 gives 9–4, and phase 0 opens nothing. Each call starts again at column 9,
        // so columns from earlier phases are revisited. Revisiting only sets the flag again and
        // re-enables the same colliders.
        int limitX = EXTEND_BORDER_LEFT - phase*2;
        for (int y = 0; y < HEIGHT_TO_RIVER; y++) {
            for (int x = EXTEND_BORDER_LEFT; limitX < x; x--) {
                sInstance.OpenAreaCheck(GetMapId(y, x));
            }
        }
    }
    /// <summary>
    /// 拡張可能区域２みぎ
    /// フェーズに応じて拡張するブロックを選択する
    /// </summary>
    public static void OpenArea1(int phase)
    {
        // Mirror of OpenArea0 on the right: 2 × phase columns from column 21 upward in rows 0–11,
        // so phase 2 opens columns 21–24.
        int limitX = EXTEND_BORDER_RIGHT + phase * 2;
        for (int y = 0; y < HEIGHT_TO_RIVER; y++) {
            for (int x = EXTEND_BORDER_RIGHT; x < limitX; x++) {
                sInstance.OpenAreaCheck(GetMapId(y, x));
            }
        }
    }
    /// <summary>
    /// 拡張可能区域１かめん
    /// フェーズに応じて拡張するブロックを選択する
    /// </summary>
    public static void OpenArea2(int phase)
    {
        // Same column rule as OpenArea0, applied to rows 15–28 on the far side.
        int limitX = EXTEND_BORDER_LEFT - phase*2;
        for (int y = HEIGHT_TO_OTHER_SIDE; y < HEIGHT_TO_PRECIPICE; y++) {
            for (int x = EXTEND_BORDER_LEFT; limitX < x; x--) {
                sInstance.OpenAreaCheck(GetMapId(y, x));
            }
        }
    }
    /// <summary>
    /// 拡張可能区域１みぎ
    /// フェーズに応じて拡張するブロックを選択する
    /// </summary>
    public static void OpenArea3(int phase)
    {
        // Same column rule as OpenArea1, applied to rows 15–28.
        int limitX = EXTEND_BORDER_RIGHT + phase * 2;
        for (int y = HEIGHT_TO_OTHER_SIDE; y < HEIGHT_TO_PRECIPICE; y++) {
            for (int x = EXTEND_BORDER_RIGHT; x < limitX; x++) {
                sInstance.OpenAreaCheck(GetMapId(y, x));
            }
        }
    }
    /// <summary>
    /// 川面超え
    /// </summary>
    public static void OpenArea4()
    {
        // Opens the central columns 10–20 of rows 15–28, then lays the bridge in rows 12–14, which
        // this loop does not reach.
        for (int y = HEIGHT_TO_OTHER_SIDE; y < HEIGHT_TO_PRECIPICE; y++) {
            for (int x = 10; x < EXTEND_BORDER_RIGHT; x++) {
                sInstance.OpenAreaCheck(GetMapId(y, x));
            }
        }
        // Ids 374/375, 404/405 and 434/435 are columns 14 and 15 of rows 12, 13 and 14. The left
        // column gets ObjectId 0 and the right column 1. A row-changing step along the line
        // between the two columns flanks one cell of each (ids 0 and 1), so IsThroughObject allows
        // it. A column-changing step inside the bridge flanks two cells of one column, so it is
        // refused.
        m_MapGrid[374].m_ObjectType = MAP_ID.BRIDGE;
        m_MapGrid[374].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[374].m_ObjectId = 0;
        m_MapGrid[374].m_IsExtended = true;
        m_MapGrid[375].m_ObjectType = MAP_ID.BRIDGE;
        m_MapGrid[375].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[375].m_ObjectId = 1;
        m_MapGrid[375].m_IsExtended = true;

        m_MapGrid[404].m_ObjectType = MAP_ID.BRIDGE;
        m_MapGrid[404].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[404].m_ObjectId = 0;
        m_MapGrid[404].m_IsExtended = true;
        m_MapGrid[405].m_ObjectType = MAP_ID.BRIDGE;
        m_MapGrid[405].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[405].m_ObjectId = 1;
        m_MapGrid[405].m_IsExtended = true;

        m_MapGrid[434].m_ObjectType = MAP_ID.BRIDGE;
        m_MapGrid[434].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[434].m_ObjectId = 0;
        m_MapGrid[434].m_IsExtended = true;
        m_MapGrid[435].m_ObjectType = MAP_ID.BRIDGE;
        m_MapGrid[435].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[435].m_ObjectId = 1;
        m_MapGrid[435].m_IsExtended = true;

        // 通路
        for (int y = HEIGHT_TO_RIVER+3; y < HEIGHT_TO_PRECIPICE; y++) {
            for (int x = CATWALK_LEFT; x < CATWALK_RIGHT+1; x++) {
                int mapID = GetMapId(y, x);
                // ROCKSTAR_POSITION is skipped, so whatever occupies that cell keeps its type.
                if (mapID != ROCKSTAR_POSITION) {
                    m_MapGrid[mapID].m_ObjectType = MAP_ID.CATWALK;
                    m_MapGrid[mapID].m_TileType = MAP_ID.NOT_TILE_GRID;
                }
            }
        }
    }

    /// <summary>
    /// 崖の上を全部空っぽにする
    /// </summary>
    public static void InitCliffTop() {
        // Resets rows 29–55 to UNDEVELOPED, tile-less and unextended; row 56 is left to
        // SetNotGrid. PlantCliffTop and SetSlope write into this band, so calling them before this
        // method would lose their changes.
        for (int y = HEIGHT_TO_PRECIPICE; y < m_MaxMapRow - 1; y++) {
            for (int x = 0; x < m_MaxMapColumn; x++) {
                int mapID = GetMapId(y, x);
                m_MapGrid[mapID].m_ObjectType = MAP_ID.UNDEVELOPED;
                m_MapGrid[mapID].m_TileType = MAP_ID.NOT_TILE_GRID;
                m_MapGrid[mapID].m_IsExtended = false;
            }
        }
    }
    /// <summary>
    /// デフォルトの崖の上のオブジェクトを配置する
    /// </summary>
    public static void PlantCliffTop() {
        // For each item prefab named ROCK, TREE1, TREE2, TREE3 or FLOWERPINK, the hard-coded ids
        // below get that object type and are flagged unextended. OpenAreaCheck later enables their
        // colliders when an OpenArea pass reaches them. Tile types are not touched, and prefabs
        // with other names add no ids.
        List<KeyValuePair<string, GameObject>> list = GameController.sInstance.GetItemPrefabList();
        foreach (KeyValuePair<string, GameObject> obj in list) {
            GameObject g = obj.Value;
            int objectType = 0;
            List<int> mapIdList = new List<int>();
            switch (g.transform.name) {
                case "ROCK":
                objectType = (int)ItemList.ROCK;
                mapIdList.AddRange(new int[]{963, 969, 991, 994, 1025, 1088, 1116, 1171, 1179, 1266, 1299, 1353, 1380, 1384, 1387, 1471, 1503, 1506, 1530, 1534, 1562, 1599, 1625, 1651, 1658,
                1009, 1032, 1124, 1187, 1190, 1211, 1271, 1309, 1362, 1395, 1399, 1451, 1458, 1513, 1575, 1632, 1637,
                980, 986, 1014, 1048, 1102, 1135, 1138, 1164, 1227, 1281, 1314, 1348, 1376, 1402, 1434, 1438, 1496, 1522, 1527, 1554, 1585, 1588, 1641, 1644, 1677
                });
                break;

                case "TREE1":
                objectType = (int)ItemList.TREE1;
                mapIdList.AddRange(new int[]{984, 999, 1011, 1018, 1038, 1055, 1104, 1108, 1165, 1204, 1206, 
                    1389, 1391, 1397, 1436, 1459, 1462, 1528, 1551, 1569, 1572, 1610, 1634, 1636, 1650, 1661, 1671, 1676});
                break;

                case "TREE2":
                objectType = (int)ItemList.TREE2;
                mapIdList.AddRange(new int[]{961, 972, 993, 995, 1016, 1027, 1061, 1110, 1143, 1156, 1160, 1192, 1197, 1249, 1310, 
                    1378, 1382, 1385, 1404, 1424, 1507, 1524, 1535, 1548, 1556, 1617, 1652});
                break;

                case "TREE3":
                objectType = (int)ItemList.TREE3;
                mapIdList.AddRange(new int[]{1072, 1082, 1094, 1117, 1149, 1209, 1231, 1245, 1254, 1258, 1272, 1335, 1350, 1357, 1372, 1470, 1473, 1482, 1509, 1515, 1561, 1595, 1614, 1657});
                break;

                case "FLOWERPINK":
                objectType = (int)ItemList.FLOWERPINK;
                mapIdList.AddRange(new int[]{1004, 1033, 1035, 1064});
                break;
            }
            // Each id is used directly as an array index. All the listed ids fall in rows 32–55.
            for (int i = 0; i < mapIdList.Count; i++) {
                MapGridController grid = m_MapGrid[mapIdList[i]];
                grid.m_ObjectType = objectType;
                grid.m_IsExtended = false;
            }
        }
    }

    /// <summary>
    /// 女神像の設置
    /// </summary>
    public static void SetGoddessStatues() {
        // Writes the statue into cell GameController.GODDESSSTATUES_MAP_ID only when the returned
        // prefab has exactly that name. The cell gets no tile slot and stays unextended until an
        // OpenArea pass reaches it.
        GameObject g = GameController.sInstance.GetItemPrefab("GODDESSSTATUES");
        if (g.transform.name == "GODDESSSTATUES") {
            MapGridController grid = m_MapGrid[GameController.GODDESSSTATUES_MAP_ID];
            grid.m_ObjectType = (int)ItemList.GODDESSSTATUES;
            grid.m_TileType = MAP_ID.NOT_TILE_GRID;
            grid.m_IsExtended = false;
        }
    }

    /// <summary>
    /// スロープの設置
    /// </summary>
    public static void SetSlope() {
        // The slope sits at row 30, column 15 (id 915). That row lies in the cliff rows 29–31,
        // which no OpenArea loop covers, so OpenArea5 opens this cell explicitly.
        int mapId = GetMapId(30, 15);
        m_MapGrid[mapId].m_ObjectType = (int)ItemList.SLOPE;
        m_MapGrid[mapId].m_TileType = MAP_ID.NOT_TILE_GRID;
        m_MapGrid[mapId].m_IsExtended = false;
    }

    /// <summary>
    /// もう一つ上の段
    /// </summary>
    public static void OpenArea5()
    {
        // Opens columns 10–20 of rows 32–55, then opens the slope cell separately because row 30
        // lies outside this loop.
        for (int y = HEIGHT_ON_PRECIPICE; y < m_MaxMapRow -1; y++) {
            for (int x = 10; x < EXTEND_BORDER_RIGHT; x++) {
                sInstance.OpenAreaCheck(GetMapId(y, x));
            }
        }

        // The slope cell is marked SLOPE again and flagged extended before OpenAreaCheck runs.
        // OpenAreaCheck then enables the Slope script and turns an empty tile slot into
        // NOT_TILE_GRID.
        int mapId = GetMapId(30, 15);
        m_MapGrid[mapId].m_ObjectType = (int)ItemList.SLOPE;
        if (m_MapGrid[mapId].m_TileType == MAP_ID.NOT_TILE_GRID) {
            m_MapGrid[mapId].m_TileType = MAP_ID.NOT_TILE_GRID;
        }
        m_MapGrid[mapId].m_IsExtended = true;
        sInstance.OpenAreaCheck(mapId);
    }
    /// <summary>
    /// 拡張可能区域３かめん
    /// フェーズに応じて拡張するブロックを選択する
    /// </summary>
    public static void OpenArea9(int phase)
    {
        // Same column rule as OpenArea0 (2 × phase columns from column 9 downward), applied to
        // rows 32–55.
        int limitX = EXTEND_BORDER_LEFT - phase * 2;
        for (int y = HEIGHT_ON_PRECIPICE; y < m_MaxMapRow - 1; y++) {
            for (int x = EXTEND_BORDER_LEFT; limitX < x; x--) {
                sInstance.OpenAreaCheck(GetMapId(y, x));
            }
        }
    }
    /// <summary>
    /// 拡張可能区域３みぎ
    /// フェーズに応じて拡張するブロックを選択する
    /// </summary>
    public static void OpenArea10(int phase)
    {
        // Same column rule as OpenArea1 (2 × phase columns from column 21 upward), applied to rows
        // 32–55.
        int limitX = EXTEND_BORDER_RIGHT + phase * 2;
        for (int y = HEIGHT_ON_PRECIPICE; y < m_MaxMapRow - 1; y++) {
            for (int x = EXTEND_BORDER_RIGHT; x < limitX; x++) {
                sInstance.OpenAreaCheck(GetMapId(y, x));
            }
        }
    }


    /// <summary>
    /// 空マップがどれかを計算してメンバに詰める
    /// </summary>
    public static void SetEmptyMapId() {
        // Rebuilds the shared list in place, so any reference obtained from GetEmptyMapId sees the
        // new contents.
        if (m_EmptyMapId == null) {
            m_EmptyMapId = new List<int>();
        }
        m_EmptyMapId.Clear();
        // 特殊な地面を除外する
        int[] ignoreList = new int[]{ 189, 218, 219, 220, 221, 247, 248, 249, 250, 278 };
        // The skip list is read with a single cursor, so it must stay in ascending order. When i
        // reaches the next listed id, the cursor advances and that cell is skipped. An id out of
        // order would never be matched, and neither would any id after it.
        int indexOfIgnoreList = 0;
        // 最初の地面の位置を調べる
        for (int i = 0; i < m_MapGrid.Length; i++) {
            if (indexOfIgnoreList < ignoreList.Length && ignoreList[indexOfIgnoreList] == i) {
                indexOfIgnoreList += 1;
                continue;
            }
            // A cell counts as empty only when both its object type and its tile type are −1.
            if (m_MapGrid[i].m_ObjectType == -1 && m_MapGrid[i].m_TileType == -1) {
                m_EmptyMapId.Add(m_MapGrid[i].m_MapId);
            }
        }
    }

    /// <summary>
    /// 空マップの位置が入った配列を返す
    /// </summary>
    public static List<int> GetEmptyMapId()
    {
        // Returns the cached list itself, or null if SetEmptyMapId has not yet run.
        return m_EmptyMapId;
    }

    public static List<int> GetEmptyMapIdForTile(int mapId = -1) {
        // Lists up to four edge neighbours whose tile slot is −1, checked in the order +30 (next
        // row), +1, −30, −1. A mapId of −1 gives an empty list.
        if (mapId == -1) {
            return new List<int>();
        }
        List<int> emptyMapId = new List<int>();
        if (mapId + m_MaxMapColumn < m_MapGrid.Length) {
            if (m_MapGrid[mapId + m_MaxMapColumn].m_TileType == -1) {
                emptyMapId.Add(mapId + m_MaxMapColumn);
            }
        }
        // Column 29 has no +1 neighbour and column 0 has no −1 neighbour, which keeps the search
        // from wrapping into the next or previous row. For example, the +1 check is skipped for id
        // 59 (row 1, column 29).
        if ((mapId + 1) % m_MaxMapColumn != 0) {
            if (m_MapGrid[mapId + 1].m_TileType == -1) {
                emptyMapId.Add(mapId + 1);
            }
        }
        if ((0 < mapId - m_MaxMapColumn)) {
            if (m_MapGrid[mapId - m_MaxMapColumn].m_TileType == -1) {
                emptyMapId.Add(mapId - m_MaxMapColumn);
            }
        }
        if (mapId % m_MaxMapColumn != 0) {
            if (m_MapGrid[mapId - 1].m_TileType == -1) {
                emptyMapId.Add(mapId - 1);
            }
        }
        return emptyMapId;
    }

    public static List<int> GetEmptyMapIdForDecoparts(int mapId = -1) {
        // Same neighbour walk as GetEmptyMapIdForTile, but it tests the object slot. A neighbour
        // that has a tile but no object therefore still counts as free.
        if (mapId == -1) {
            return new List<int>();
        }
        List<int> emptyMapId = new List<int>();
        if (mapId + m_MaxMapColumn < m_MapGrid.Length) {
            if (m_MapGrid[mapId + m_MaxMapColumn].m_ObjectType == -1) {
                emptyMapId.Add(mapId + m_MaxMapColumn);
            }
        }
        if ((mapId + 1) % m_MaxMapColumn != 0) {
            if (m_MapGrid[mapId + 1].m_ObjectType == -1) {
                emptyMapId.Add(mapId + 1);
            }
        }
        if ((0 < mapId - m_MaxMapColumn)) {
            if (m_MapGrid[mapId - m_MaxMapColumn].m_ObjectType == -1) {
                emptyMapId.Add(mapId - m_MaxMapColumn);
            }
        }
        if (mapId % m_MaxMapColumn != 0) {
            if (m_MapGrid[mapId - 1].m_ObjectType == -1) {
                emptyMapId.Add(mapId - 1);
            }
        }
        return emptyMapId;
    }

    public static DIRECTION GetSameMapIdForDecoparts(int mapId, int objectType) {
        // Builds a flag set of the neighbours that hold exactly this object type: +30 adds
        // RIGHT_UP, +1 RIGHT_DOWN, −30 LEFT_DOWN and −1 LEFT_UP, and the result stays NONE when
        // none match. Secondary footprint cells carry the negated type, so they never match a
        // positive objectType.
        DIRECTION direction = DIRECTION.NONE;
        if (mapId + m_MaxMapColumn < m_MapGrid.Length) {
            if (m_MapGrid[mapId + m_MaxMapColumn].m_ObjectType == objectType) {
                direction |= DIRECTION.RIGHT_UP;
            }
        }
        if ((mapId + 1) % m_MaxMapColumn != 0) {
            if (m_MapGrid[mapId + 1].m_ObjectType == objectType) {
                direction |= DIRECTION.RIGHT_DOWN;
            }
        }
        if ((0 <= mapId - m_MaxMapColumn)) {
            if (m_MapGrid[mapId - m_MaxMapColumn].m_ObjectType == objectType) {
                direction |= DIRECTION.LEFT_DOWN;
            }
        }
        if (mapId % m_MaxMapColumn != 0) {
            if (m_MapGrid[mapId - 1].m_ObjectType == objectType) {
                direction |= DIRECTION.LEFT_UP;
            }
        }
        return direction;
        
    }

    /// <summary>
    ///  下の段も同じタイプのobjecttypeかどうかを調べる
    /// </summary>
    public static bool IsSameObjectTypeUnder(int mapId, int objectType) {
        // Compares the cell at mapId − 29, one row lower and one column higher. For id 65 (row 2,
        // column 5) that is id 36 (row 1, column 6). Ids below 29 have no such cell and return
        // false.
        if ((mapId % m_MaxMapColumn <= m_MaxMapColumn) && (0 <= mapId - m_MaxMapColumn + 1) && m_MapGrid[mapId - m_MaxMapColumn + 1].m_ObjectType == objectType) {
            return true;
        }
        return false;
    }
    public int GetLvOfExtendedField() {
        // Counts each kanban whose area is fully extended, plus one while the complete bridge is
        // active. The result therefore runs from 0 to the kanban count + 1.
        int fieldLv = 0;
        for (int i = 0; i < m_KanbanList.Length; i++) {
            if (m_KanbanList[i].HasAllExtended()) {
                fieldLv++;
            }
        }
        if (m_CompleteBridge.gameObject.activeSelf) {
            fieldLv++;
        }
        return fieldLv;
    }

    public bool HasExtendedArea(int areaID) {
        // areaID indexes m_KanbanList directly, so it must lie between 0 and the list length − 1.
        return m_KanbanList[areaID].HasAllExtended();
    }

    private static int[] _GetGridOffsets()
    {
        // グリッドの位置計算
        int w = m_MaxMapColumn;
        // Footprint offsets for square objects, with w = 30. The first size² entries cover a size
        // × size block that grows toward lower columns and higher rows from the anchor, and each
        // larger block contains the smaller one. Size 2 uses 0, −1, 29 and 30: the anchor, its
        // left cell and the two cells in the next row. Size 4 uses all 16 entries, the largest
        // size the table covers.
        int w2 = w + w;
        int w3 = 3 * w;
        int[] offsets = new int[]{0, -1, w-1, w, //2x2
                                    -2, w-2, w2-2, w2-1, w2,  //3x3
                                    -3, w-3, w2-3, w3-3, w3-2, w3-1, w3    //4x4 
        };
        return offsets;
    }


    /// <summary>
    ///  グリッド取得処理
    /// 
    ///  ３軸のうち、地面=>currentを使用
    ///                sizeは横をカバーする範囲。
    ///                objectTypeは真ん中のみをそのオブジェクトにし、ほかは-objectTypeとする。
    /// </summary>
    /// <param name="gridId">グリッドの座標</param>
    /// <param name="size">グリッドサイズ</param>
    public static void SetObjectType(int gridId, int size, int objectType, ObjectManager obj, string objName = "", ItemList item=ItemList.NONE, bool isTile = false)
    {
        // objectType −1 clears size² cells. A normal object writes its type to the anchor and the
        // negated type to the other cells, all sharing one random ObjectId. A tile sets only the
        // anchor's tile type.
        int[] offsets = _GetGridOffsets();

        MapGridController[] grid = m_MapGrid;
        bool isRock = false;
        bool isTree = false;
        // When a component is passed, its DecoPartTile decides isTile and overrides the argument.
        // Its name and item fill objName and item only if those were left at their defaults.
        if (obj != null) {
            isTile = (obj.GetComponent<DecoPartTile>() != null);
            isRock = (obj.GetComponent<RockManager>() != null);
            isTree = (obj.GetComponent<ObstacleTreeManager>() != null);
            if (string.IsNullOrEmpty(objName)) {
                objName = obj.name;
            }
            if (item == ItemList.NONE) {
                item = obj.m_Item;
            }
        }

        // size becomes the cell count: 2 gives 4 offsets, 3 gives 9 and 4 gives 16.
        size *= size;
        if (objectType == -1)
        {
            //近傍のグリッドのみを破棄する
            for(int i = 0;i < size;++i)
            {
                // Clearing resets the cell's object to −1 with CLEAR_OBJ_ID. The six field-like
                // names (FIELD, CHICKENCOOP, APIARY, COWPASTURE, PIGPEN, FLOWERBED) also free the
                // tile slot they blocked when placed.
                int index = gridId + offsets[i];
                if (isTile == false) {
                    grid[index].m_ObjectType = -1;
                    grid[index].m_ObjectId = MapController.CLEAR_OBJ_ID;
                    switch (objName) {
                        case "FIELD":
                        case "CHICKENCOOP":
                        case "APIARY":
                        case "COWPASTURE":
                        case "PIGPEN":
                        case "FLOWERBED":
                            grid[index].m_TileType = -1;
                            break;
                        default:
                            
                            break;
                    }

                    // The cell's starting ground is then restored. m_FirstGround applies first,
                    // then m_SecondGround and m_ThirdGround when m_BrokenStaircase reports
                    // HasOpenedBridge or HasOpenedStaircase. Each later table overwrites the
                    // earlier one for the same id.
                    if (MapDefaultTypes.m_FirstGround.ContainsKey(index)) {
                        grid[index].m_ObjectType = MapDefaultTypes.m_FirstGround[index];
                    }
                    if (sInstance.m_BrokenStaircase.HasOpenedBridge() && MapDefaultTypes.m_SecondGround.ContainsKey(index)) {
                        grid[index].m_ObjectType = MapDefaultTypes.m_SecondGround[index];
                    }
                    if (sInstance.m_BrokenStaircase.HasOpenedStaircase() && MapDefaultTypes.m_ThirdGround.ContainsKey(index)) {
                        grid[index].m_ObjectType = MapDefaultTypes.m_ThirdGround[index];
                    }
                    // A restored system ground type whose tile slot is still empty is made
                    // NOT_TILE_GRID, so tiles cannot be laid there.
                    if (grid[index].m_TileType == -1) {
                        if (MAP_ID.IsSystemGrid(grid[index].m_ObjectType)) {
                            grid[index].m_TileType = MAP_ID.NOT_TILE_GRID;
                        }
                    }

                } else { 
                    // Clearing a tile frees only the tile slot. It blocks the slot again when the
                    // object beneath is a system ground type.
                    grid[index].m_TileType = -1;
                    if (MAP_ID.IsSystemGrid(grid[index].m_ObjectType)) {
                        grid[index].m_TileType = MAP_ID.NOT_TILE_GRID;
                    }
                }
                // Rocks and trees blocked their tile slot when placed, so clearing them frees it
                // again. This check matches on item, while placement matches on objName.
                if (isRock || isTree) {
                    switch (item) {
                        case ItemList.ROCK:
                        case ItemList.TREE1:
                        case ItemList.TREE2:
                        case ItemList.TREE3:
                            grid[index].m_TileType = -1;
                            break;
                        default:

                            break;
                    }
                }
            }
        }else if (isTile == false) {
            //新規binding
            int oid = UnityEngine.Random.Range(int.MinValue + 1, int.MaxValue);
            
            // The anchor takes the positive type and a random ObjectId. Random.Range with ints
            // excludes its upper bound, so ids run from int.MinValue + 1 to int.MaxValue − 1 and
            // never equal CLEAR_OBJ_ID. IsThroughObject uses the shared id to stop a walker
            // passing between two cells of one object.
            grid[gridId].m_ObjectType = objectType;
            grid[gridId].m_ObjectId = oid;
            switch (objName) {
                case "FLOWERBED":
                case "FIELD":
                case "CHICKENCOOP":
                case "APIARY":
                case "COWPASTURE":
                case "PIGPEN":
                    grid[gridId].m_TileType = MAP_ID.NOT_TILE_GRID;
                    break;
                default:

                    break;
            }
            if (isRock || isTree) {

                switch (objName) {
                    case "ROCK":
                    case "TREE1":
                    case "TREE2":
                    case "TREE3":
                        grid[gridId].m_TileType = MAP_ID.NOT_TILE_GRID;
                        break;
                    default:

                        break;
                }
            }
            // Placing over a cell destroys any mole standing on it. This happens for the anchor
            // here and for each secondary cell in the loop below.
            RemoveMole(gridId);
            // Secondary cells get −objectType and the same ObjectId. IsSetUp and
            // GetSameMapIdForDecoparts compare exact types, so they see only the anchor, while
            // IsThroughObject compares absolute values.
            for (int i = 1; i < size; ++i)
            {
                int index = gridId + offsets[i];
                grid[index].m_ObjectType = -objectType;
                grid[index].m_ObjectId = oid;
                switch (objName) {
                    case "FIELD":
                    case "CHICKENCOOP":
                    case "APIARY":
                    case "COWPASTURE":
                    case "PIGPEN":
                    case "FLOWERBED":
                        grid[index].m_TileType = MAP_ID.NOT_TILE_GRID;
                        break;
                    default:

                        break;
                }
                RemoveMole(index);
            }
        }
        else
        {
            // Tile placement ignores size and touches only the anchor's tile type.
            grid[gridId].m_TileType = objectType;
        }
    }


    /// <summary>
    /// 指定した地点に spaceを考慮した space間隔で空きがないか検知
    /// </summary> 
    public static bool IsSpaced(int gridId, int size, ObjectManager obj)
    {
        // Returns true only if every cell of the size × size footprint lies inside the array and
        // is free. For objects the object slot must be −1, and field-like objects also need an
        // empty tile slot; tiles need only an empty tile slot. obj must not be null, and unlike
        // SetObjectType this method reads the name from obj itself.
        int[] offsets = _GetGridOffsets();

        size *= size;

        MapGridController[] grid = m_MapGrid;

        DecoPartTile tile = obj.GetComponent<DecoPartTile>();
        bool isField = false;
        switch (obj.name) {
            case "FIELD":
            case "CHICKENCOOP":
            case "APIARY":
            case "COWPASTURE":
            case "PIGPEN":
            case "FLOWERBED":
                isField = true;
                break;
            default:

                break;
        }
        if (tile == null) {
            for (int i = 0; i < size; ++i) {
                int id = gridId + offsets[i];
                if (id < 0 || grid.Length <= id || grid[id].m_ObjectType != -1) {
                    return false;
                }
                if (isField) {
                    if (grid[id].m_TileType != -1) {
                        return false;
                    }
                }
            }
        } else {
            for (int i = 0; i < size; ++i) {
                int id = gridId + offsets[i];
                if (id < 0 || grid.Length <= id || grid[gridId + offsets[i]].m_TileType != -1) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 道のオブジェクトかどうか
    /// </summary>
    public static bool IsRoadObject(ItemList type)
    {
        // Returns false for every type, so IsThroughObjectType depends only on its two fixed
        // values.
        return false;

    }

    /// <summary>
    /// 指定オブジェクトが道かどうか
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsThroughObjectType(int type) {
        // Compares absolute values, so an empty cell (−1) and type 1 both count as passable. So do
        // type 1002 and the negated type on its secondary cells.
        type = Mathf.Abs(type);
        return type == Mathf.Abs(-1) || type == Mathf.Abs(-1002) || IsRoadObject((ItemList)type);
    }
    public static bool IsThroughObject(MapGridController grid) {
        // Single-cell check that IsMovable uses for diagonal steps. The cell must be extended and
        // not a slope, and its type must then pass IsThroughObjectType.
        if (grid.m_IsExtended == false) {
            return false;
        }
        if (grid.m_ObjectType == (int)ItemList.SLOPE) {
            return false;
        }
        return IsThroughObjectType(grid.m_ObjectType);
    }

    /// <summary>
    /// 指定したオブジェクトがジャンプ不可オブジェクトかどうか
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static bool IsFenceObject(int id) {
        // Casts the raw id, so a negated secondary-cell id finds no fence. IsThroughObject passes
        // absolute values instead.
        return fenceObjectTable.Contains((ItemList)id);
    }

    public static bool IsHighFenceObject(int id) {
        return highFenceObjectTable.Contains((ItemList)id);
    }

    public static bool IsNotJumpFenceObject(int id) {
        return notJumpFenceObjectTable.Contains((ItemList)id);
    }

    public static bool IsFenceObject(MapGridController grid) {
        // The grid overloads return false for null and test the cell's raw type, so only the
        // anchor cell of a fence matches.
        return grid != null && IsFenceObject(grid.m_ObjectType);
    }

    public static bool IsHighFenceObject(MapGridController grid) {
        return grid != null && IsHighFenceObject(grid.m_ObjectType);
    }

    public static bool IsNotJumpFenceObject(MapGridController grid) {
        return grid != null && IsNotJumpFenceObject(grid.m_ObjectType);
    }

    public static bool IsThroughObject(MapGridController a, MapGridController b) {
        bool jump, higtcost;
        return IsThroughObject(a, b, out jump, out higtcost);
    }

    public static bool IsThroughObject(MapGridController a, MapGridController b, out bool jump, out bool highcost) {
        // a and b are the two cells flanking the edge a walker moves along. A side is null when it
        // lies off the map, and when both are null the move is refused.
        if (a == null && b == null)
        {
            jump = false;
            highcost = false;
            return false;
        }

        if (a != null && b != null) {
            int ta = a.m_ObjectType;
            int tb = b.m_ObjectType;

            // Two bridge cells pass only when their ObjectIds differ, which OpenArea4 sets up
            // between column 14 (id 0) and column 15 (id 1).
            if (ta == MAP_ID.BRIDGE && tb == MAP_ID.BRIDGE) {
                jump = false;
                highcost = false;
                return a.m_ObjectId != b.m_ObjectId;

            } else if (ta == MAP_ID.BRIDGE && tb == MAP_ID.CATWALK || tb == MAP_ID.BRIDGE && ta == MAP_ID.CATWALK) {
                // && binds tighter than ||, so this branch takes a bridge beside a walkway in
                // either order. Such edges are always open.
                jump = false;
                highcost = false;
                return true;
            } else if (ta == MAP_ID.BRIDGE && tb == MAP_ID.UNDEVELOPED || ta == MAP_ID.UNDEVELOPED && tb == MAP_ID.BRIDGE) { //柵と海の境界
                // A bridge beside undeveloped ground is closed. So is any edge where both cells
                // are unextended or either cell is a slope. The checks run in this order, so a
                // bridge beside an unextended walkway cell is still open.
                jump = false;
                highcost = false;
                return false;
            } else if (a.m_IsExtended == false && b.m_IsExtended == false) {//どちらも未拡張
                jump = false;
                highcost = false;
                return false;
            } else if (ta == (int)ItemList.SLOPE || tb == (int)ItemList.SLOPE) {//スロープ
                jump = false;
                highcost = false;
                return false;
            } else {
                // Types are compared by absolute value, so an anchor and its own secondary cells
                // count as the same type. Equal types report jump when the type is a fence and
                // highcost when it is in notJumpFenceObjectTable. The edge is closed only if both
                // cells share one ObjectId and the type is not passable. Two cells of one placed 2
                // × 2 object therefore block the edge between them, while two separately placed
                // fences of the same type leave it open but report jump.
                int ga = Mathf.Abs(ta);
                int gb = Mathf.Abs(tb);

                if (ga == gb) {
                    jump = IsFenceObject(ga);
                    highcost = IsNotJumpFenceObject(ga);
                    if (a.m_ObjectId == b.m_ObjectId && ! IsThroughObjectType(ga)) {
                        return false;
                    }
                } else {
                    // Different types leave the edge open and raise no flags.
                    jump = false;
                    highcost = false;
                }
            }
        } else {
            // With one side off the map, the edge is open only along an extended cell that is not
            // UNDEVELOPED.
            var target = a != null ? a : b;
            jump = false;
            highcost = false;
            if (target.m_ObjectType == MAP_ID.UNDEVELOPED || target.m_IsExtended == false) {
                return false;
            }
        }

        return true;
    }

    public static Vector2Int GetCoordinateByMapId(int mapId)
    {
        // Returns (column, row): id 65 gives (5, 2).
        return new Vector2Int(mapId % m_MaxMapColumn, mapId / m_MaxMapColumn);
    }

    public static int GetMapId(Vector2Int p)
    {
        // Inverse of GetCoordinateByMapId, with no range check. GetGrid or Inside keep the result
        // on the map.
        return p.x + p.y * m_MaxMapColumn;
    }

    public static MapGridController GetGrid(Vector2Int p)
    {
        // Returns null for coordinates outside the 30 × 57 grid instead of wrapping into another
        // row.
        return Inside(p) ? m_MapGrid[GetMapId(p)] : null;
    }

    public static MapGridController GetGrid(Vector3 p) {
        // Maps a world point to the cell containing it through _GetMapId, or returns null when the
        // point falls outside the grid.
        int id = _GetMapId(p);
        return id < 0 ? null : m_MapGrid[id];
    }

    /// <summary>
    /// マップ内にあるかどうか判定
    /// </summary>
    public static bool Inside(Vector2Int v)
    {
        int w = m_MaxMapColumn;
        int h = m_MaxMapRow;
        return 0 <= v.x && v.x < w && 0 <= v.y && v.y < h;
    }
    /// <summary>
    /// 座標変換
    /// </summary>
    /// <returns></returns>
    public static Vector2 WorldPosition2GridPosition(Vector2 p) {
        // Reverses the isometric layout of MapPointCreate. After x is shifted by 62, gridX =
        // 0.25·x − 0.5·y and gridY = 0.25·x + 0.5·y. With m_GameObj at the world origin, row 1,
        // column 0 at (−58, 1) becomes (0.5, 1.5), the centre of that cell, so flooring recovers
        // the cell.
        p = p - new Vector2(-62, 0);
        var u = new Vector2(0.25f, -0.50f);
        var v = new Vector2(0.25f, 0.50f);
        return new Vector2(Vector2.Dot(p, u), Vector2.Dot(p, v));
    }

    /// <summary>
    /// マップ内にあるかどうか判定
    /// </summary>
    public static bool Inside(Vector2 p) {
        // Tests a world point in grid units, accepting up to 0.1 beyond each edge. It includes the
        // far edges at 30 and 57, so a point on the outer border still counts as inside.
        p = WorldPosition2GridPosition(p);
        const float eps = 0.1f;
        return -eps <= p.x && p.x <= m_MaxMapColumn + eps && -eps <= p.y && p.y <= m_MaxMapRow + eps;
    }

    /// <summary>
    /// 現在位置から次の位置に移動可能化どうか判定する．
    /// ジャンプ禁止オブジェクト隣接地点から移動する場合は jump が
    /// 立つ．
    /// </summary>
    public static bool IsMovable(int cur, int next, out bool jump, out bool higtcost) {
        MapGridController[] grids = m_MapGrid;

        // 外部の可能性．
        int w = m_MaxMapColumn;
        // cur and next are grid points numbered like cells. The uint cast turns negative ids into
        // huge values, so one comparison rejects both ends of the range.
        if ((uint)cur >= grids.Length || (uint)next >= grids.Length) {
            jump = false;
            higtcost = false;
            return false;
        }

        
        int diff = next - cur;
        // 移動ベクトルは次の二方向しかない
        int dv = diff / (w - 1);
        // Dividing by 29 instead of 30 splits a one-step move into a row step dv and a column step
        // du, written (dv, du). +1 gives (0, +1), +30 gives (+1, 0), +31 gives (+1, +1), +29 gives
        // (+1, −1) and −29 gives (−1, +1), because integer division truncates toward zero. The
        // split is exact only for steps of at most one row and one column.
        int du = diff - dv * w;
        // 左右に移動する場合は端の列にいるか確認する
        if ((cur % w == 0 && du < 0) || ((cur + 1) % w == 0 && du > 0)) {
            // A column step off column 0 or column 29 would wrap into another row, so it is
            // refused.
            jump = false;
            higtcost = false;
            return false;
        }

        // Straight step: lead and follar are the two cells on either side of the segment walked.
        // Moving +1 from grid point (x, y) checks cur and cur − 30, which are cells (x, y) and (x,
        // y − 1). Moving +30 checks cur − 1 and cur, which are cells (x − 1, y) and (x, y). A cell
        // outside the array is passed as null.
        if (Mathf.Abs(du) + Mathf.Abs(dv) == 1) {
            int offsetCur = -dv + du;
            int offsetNext = du + dv;
            int lead = cur + ((offsetCur < 0) ? -1 : 0) + ((offsetNext < 0) ? -w : 0);
            int follar = lead - du * w + dv;
            MapGridController l = ((uint)lead < grids.Length) ? grids[lead] : null;
            MapGridController f = ((uint)follar < grids.Length) ? grids[follar] : null;
            if ( ! IsThroughObject(l, f, out jump, out higtcost)) {
                return false;
            }
        } else {
            jump = false;
            higtcost = false;

            // Diagonal step: only the one cell whose diagonal is walked is checked, cur itself for
            // +31 and cur − 31 for −31. The earlier bounds and edge-column checks keep this index
            // inside the array.
            int follar = ((du > 0) ? 0 : -1) + ((dv > 0) ? 0 : -w);
            if ( ! IsThroughObject(grids[cur + follar])) {
                return false;
            }
        }
        return true;
    }
        
    /// <summary>
    /// IDからその位置のX座標とY座標を返す
    /// </summary>
    public static Vector3 GetPositionByMapID(int mapid)
    {
        return m_MapGrid[mapid].m_MapPoint;
    }

    public static Vector3 GetPosition(Vector2Int p) {
        return GetPositionByMapID(GetMapId(p));
    }

    /// <summary>
    /// 対象の番号からキャラの歩行座標を返す
    /// </summary>
    public static Vector3 GetCharaWalkPositionByMapID(int mapid) 
    {
        // Same cell lookup as GetPositionByMapID, but it returns the walk point passed through
        // CharacterStateBase.NormalizePosition.
        return CharacterStateBase.NormalizePosition(m_MapGrid[mapid].m_CharaWalkPoint);
    }

    /// <summary>
    /// 座標から近場のマップのIDを返す
    /// 基本的には開拓エリアで使用する
    /// </summary>
    public static int Position2NearMapId(Vector3 pos) {
        // Uses a shift of 64 instead of 62, which adds 0.5 to both grid coordinates before
        // flooring. The result therefore equals GetNearMapId's: the nearest grid point, clamped
        // into the map rather than rejected.
        var p = (Vector2)pos;
        p = p - new Vector2(-64, 0);
        var u = new Vector2(0.25f, -0.50f);
        var v = new Vector2(0.25f, 0.50f);
        int ui = Mathf.FloorToInt(Vector2.Dot(p, u));
        int vi = Mathf.FloorToInt(Vector2.Dot(p, v));
        ui = Mathf.Clamp(ui, 0, m_MaxMapColumn - 1);
        vi = Mathf.Clamp(vi, 0, m_MaxMapRow - 1);
        // GetMapId takes the row first, so vi is the row and ui the column.
        return MapController.GetMapId(vi, ui);
    }


    /// <summary>
    /// offsetsで指定された8近傍を含む重なっているセルのユニークなグリッドIDのリストを返す
    /// </summary>
    public static int[] GetUniqueGrid(Vector3 p, Vector3[] offsets) {
        // Converts each offset point to a cell id and keeps only the first occurrence of each id,
        // in order. Points off the map contribute −1 once.
        List<int> indices = new List<int>();        
        foreach(var off in offsets) {
            int index = _GetMapId(p + off);
            if (indices.IndexOf(index) == -1) {
                indices.Add(index);
            }
        }
        return indices.ToArray();
    }

    /// <summary>
    /// 調整して留まるグリッドを求める
    /// </summary>
    public static int[] GetAdjustGrid(Vector3 p) {
        // Returns one to four ids. More than one appears only when the point lies within about
        // 0.075 grid units of a cell boundary.
        return GetUniqueGrid(p, adjustOffsets);
    }
    /// <summary>
    /// 土地拡張実行時の一時置き場用マップIDを配列で返す
    /// </summary>
    public Dictionary<MapController.MAP_DIRECTION, int> GetNeighborEmptyMapId(bool isTile, int mapId)
    {
        // Labels the free neighbours with MAP_DIRECTION keys. When isTile is set, a neighbour is
        // free if its tile slot is empty; otherwise its object slot is checked. A neighbour enters
        // the dictionary only if the helper listed it.
        List<int> resultMapIdList = isTile ? GetEmptyMapIdForTile(mapId) :  GetEmptyMapIdForDecoparts(mapId);
        Dictionary<MapController.MAP_DIRECTION, int> directionDictionary = new Dictionary<MapController.MAP_DIRECTION, int>();

        if (mapId + m_MaxMapColumn < m_MapGrid.Length) {
            if (resultMapIdList.Contains(mapId + m_MaxMapColumn)) {
                directionDictionary.Add(MapController.MAP_DIRECTION.RIGHT_UP, mapId + m_MaxMapColumn);
            }
        }
        if ((mapId + 1) % m_MaxMapColumn != 0) {
            if (resultMapIdList.Contains(mapId + 1)) {
                directionDictionary.Add(MapController.MAP_DIRECTION.RIGHT_DOWN, mapId + 1);
            }
        }
        if ((0 < mapId - m_MaxMapColumn)) {
            if (resultMapIdList.Contains(mapId - m_MaxMapColumn)) {
                directionDictionary.Add(MapController.MAP_DIRECTION.LEFT_DOWN, mapId - m_MaxMapColumn);
            }
        }
        if (mapId % m_MaxMapColumn != 0) {
            if (resultMapIdList.Contains(mapId - 1)) {
                directionDictionary.Add(MapController.MAP_DIRECTION.LEFT_UP, mapId - 1);
            }
        }
        return directionDictionary;
    }

    /// <summary>
    /// 前のマスから現在地への方向を返す
    /// </summary>
    /// <param name="beforeMapId">前の１マス</param>
    /// <param name="currentMapId">現在地</param>
    /// <returns></returns>
    MAP_DIRECTION GetDirection(int beforeMapId, int currentMapId) {
        // Returns the direction of travel from the previous cell into the current one, using the
        // labels of GetNeighborEmptyMapId. Coming from current − 1 means the walker moved +1, so
        // the result is RIGHT_DOWN. Cells that are not edge neighbours give NONE.
        if (beforeMapId == currentMapId - 1) {
            return MapController.MAP_DIRECTION.RIGHT_DOWN;
        }
        if (beforeMapId == currentMapId + m_MaxMapColumn) {
            return MapController.MAP_DIRECTION.LEFT_DOWN;

        }
        if (beforeMapId == currentMapId - m_MaxMapColumn) {
            return MapController.MAP_DIRECTION.RIGHT_UP;
        }
        if (beforeMapId == currentMapId + 1) {
            return MapController.MAP_DIRECTION.LEFT_UP;
        }
        return MapController.MAP_DIRECTION.NONE; 
    }
    public int GetSuccessionNextMapId(bool isTile, int beforeMapId, int currentMapId) {
        // Continues in the direction just travelled when that neighbour is free. Otherwise it
        // takes the first free neighbour the dictionary enumerates, and it returns −1 when none is
        // free. For example, before 100 and current 101 give RIGHT_DOWN, so 102 is chosen if it is
        // free.
        MAP_DIRECTION mapDirection = GetDirection(beforeMapId, currentMapId);
        int nextMapId = -1;
        var emptyMapList = GetNeighborEmptyMapId(isTile, currentMapId);
        if (mapDirection != MAP_DIRECTION.NONE && emptyMapList.ContainsKey(mapDirection)) {
            nextMapId = emptyMapList[mapDirection];
        } else if (0 < emptyMapList.Count) {
            nextMapId = emptyMapList.First().Value;
        }
        return nextMapId;
    }

    /// <summary>
    /// グリッド取得処理
    /// </summary>
    static int _GetMapId(Vector3 p)
    {
        // Floors the grid coordinates to the containing cell and returns −1 outside the grid.
        // Unlike GetNearMapId, it never clamps.
        var v = MapController.WorldPosition2GridPosition(p); 
        int w = m_MaxMapColumn;
        int x = Mathf.FloorToInt(v.x);
        int y = Mathf.FloorToInt(v.y);
        return MapController.Inside(new Vector2Int(x, y)) ? x + y * w : -1;
    }

    /// <summary>
    /// isoのdotにより前と後のx, yからなるのを格子に直してインデックスを返す
    /// </summary>
    /// <param name="p">iso状態({0.25,-0.5}&{0.25,0.5}のベクトルdot)のグリッド計算</param>
    public static int GetNearMapId(Vector3 p) {
        // Rounds to the nearest grid point by adding 0.5 before flooring, then clamps into the
        // map, so it never returns −1. For example, grid (4.6, 2.3) gives column 5, row 2, which
        // is id 65.
        var v = MapController.WorldPosition2GridPosition(p); 
        int x = Mathf.Clamp(Mathf.FloorToInt(v.x + 0.5f), 0, m_MaxMapColumn - 1);
        int y = Mathf.Clamp(Mathf.FloorToInt(v.y + 0.5f), 0, m_MaxMapRow - 1);
        return x + y * m_MaxMapColumn;
    }
   

    /// <summary>
    /// 指定したマップIDにいるモグラを削除する
    /// </summary>
    public static void RemoveMole(int mapId) {
        // Destroys every mole whose map id matches, not just the first one. Unity defers
        // Object.Destroy to the end of the frame, so the children being iterated stay in place
        // during the loop.
        foreach(Transform child in AnimalController.sInstance.m_MoleBox) {
            var mole = child.GetComponent<MoleAnimationManager>();
            if (mole != null && mole.m_MapId == mapId) {
                GameObject.Destroy(mole.gameObject);
            }
        }
    }

    /// <summary>
    /// widthIndexとheightIndexを指定してmapIDを算出
    /// </summary>
    private static int GetMapId(int heightIndex, int widthIndex)
    {
        // The row comes first: GetMapId(2, 5) is 5 + 2 × 30 = 65.
        return widthIndex + heightIndex * m_MaxMapColumn;
    }


    /// <summary>
    /// マップが拡張中？
    /// </summary>
    public static bool IsNecessaryExtension()
    {
        // Ids 870 and 899 are the first and last columns of row 29. The result is true only when
        // both are NOT_GRID.
        return (m_MapGrid[870].m_ObjectType == MAP_ID.NOT_GRID && m_MapGrid[899].m_ObjectType == MAP_ID.NOT_GRID);
    }
    /// <summary>
    /// 引数に指定したアイテムがmapControlerに配置済みか
    /// </summary>
    public static bool IsSetUp(ItemList item) {
        // Only anchor cells hold the positive type, so an item counts as set up when any anchor
        // matches. The scan stops at the first match.
        foreach (MapGridController gc in m_MapGrid) {
            if (gc.m_ObjectType == (int)item) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// mapIDからマップのエリアをenumで返す
    /// </summary>
    public static MapController.AREA GetArea(int mapid)
    {
        // The bands follow whole rows: 0–359 are rows 0–11, 360–869 are rows 12–28 and 870–1709
        // are rows 29–56. Negative or larger ids give ANOTHER.
        if (mapid >= 0 && mapid <= 359)
        {
            return MapController.AREA.SEA_SIDE ;
        }
        else if (mapid >= 360 && mapid <= 869)
        {
            return MapController.AREA.RIVER_SIDE;
        }
        else if (mapid >= 870 && mapid <= 1709)
        {
            return MapController.AREA.UPPER;
        }
        return MapController.AREA.ANOTHER;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
