/*
 * Tracks every placed map object in a static list and the single object currently being carried.
 * SetOnMap places an object on a grid cell and records its footprint in MapController.
 * ObjectPutAway clears that footprint and destroys the object. OnDestroy takes it out of the list
 * and releases the carried slot. Awake collects the sprites that the tint, blink and
 * load-readiness code work on. Area-filtered SpriteLoad and IsReady let loading be done one map
 * area at a time.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// マップに配置するオブジェクト（デコパーツ、施設、岩など）
/// 配置位置(マップID)、反転、持ち上げ中の点滅などを扱う
/// </summary>
public class ObjectManager : MonoBehaviour
{
    /// <summary>
    /// 配置されている全オブジェクト
    /// </summary>
    public static List<ObjectManager> m_AllObject = new List<ObjectManager>();
    /// <summary>
    /// 移動中（持ち上げ中）のオブジェクト
    /// </summary>
    public static ObjectManager m_MovingObject;

    /// <summary>
    /// -1 means not yet placed; ObjectPutAway only clears map cells when this is 0 or more.
    /// </summary>
    public int m_MapId = -1;
    public int m_OldMapId = -1;
    public int m_ObjectType;
    public ItemList m_Item;
    /// <summary>
    /// 占有するひし形グリッドの数
    /// </summary>
    public int m_SideDiamond = 1;
    public bool TurnFlag;
    public bool m_MoveObjectFlag = true;
    public bool m_StartLifting;
    public bool m_IsBlink;
    public bool m_BlinkColorFlag;
    public List<exSprite> m_ObjectAllSprite;

    private const float BLINK_INTERVAL = 0.5f;
    private static readonly Color DARK_COLOR = new Color(0.5f, 0.5f, 0.5f, 1f);

    private bool m_Lifted;
    private bool m_Ready;
    private Vector3 m_DefaultScale = Vector3.one;
    private float m_BlinkTime;

    void Awake()
    {
        // Captured before any flip so SetDefaultScale can restore the size and reapply only the
        // turn.
        m_DefaultScale = transform.localScale;
        // true includes inactive children, so sprites hidden at start still get tinted.
        m_ObjectAllSprite = new List<exSprite>(GetComponentsInChildren<exSprite>(true));
        m_AllObject.Add(this);
    }

    void Update()
    {
        if (!m_IsBlink) {return;}

        m_BlinkTime += Time.deltaTime;
        var color = m_BlinkColorFlag ? Color.red : Color.white;
        // The alpha pulses between 0.5 and 1 with a 0.5 s period: at t=0 it is 1, at t=0.25
        // cos(π/2)=0 gives 0.5, and at t=0.5 |cos(π)|=1 gives 1 again.
        color.a = 0.5f + 0.5f * Mathf.Abs(Mathf.Cos(m_BlinkTime * Mathf.PI / BLINK_INTERVAL));
        _SetColor(color);
    }

    void OnDestroy()
    {
        m_AllObject.Remove(this);
        if (m_MovingObject == this) {
            m_MovingObject = null;
        }
    }

    /// <summary>
    /// Clears the statics, which outlive scenes; the list would otherwise keep references to
    /// destroyed objects.
    /// </summary>
    public static void ResetStaticValues()
    {
        m_AllObject.Clear();
        m_MovingObject = null;
    }

    /// <summary>
    /// 画像を読み込む（area指定時はそのエリアのオブジェクトだけ）
    /// </summary>
    /// <returns>読み込んだらtrue</returns>
    public bool SpriteLoad(bool cancel, MapController.AREA area = MapController.AREA.NONE)
    {
        if (!_IsInArea(area)) {return false;}

        // Drops sprites destroyed since Awake so later tinting only walks live ones.
        m_ObjectAllSprite.RemoveAll(s => s == null);
        m_Ready = !cancel;
        return m_Ready;
    }

    /// <summary>
    /// 画像の準備ができているか（area指定時はそのエリア外のオブジェクトは準備済み扱い）
    /// </summary>
    public bool IsReady(MapController.AREA area = MapController.AREA.NONE)
    {
        // With AREA.NONE every object counts as in the area, so only m_Ready decides.
        return m_Ready || !_IsInArea(area);
    }

    private bool _IsInArea(MapController.AREA area)
    {
        return area == MapController.AREA.NONE || MapController.GetArea(m_MapId) == area;
    }

    /// <summary>
    /// マップに置かれて動いていないか
    /// </summary>
    public bool IsFixed()
    {
        // A dropped object stays unfixed until SetOnMap clears m_Lifted and the carried slot.
        return !m_Lifted && m_MovingObject != this;
    }

    /// <summary>
    /// 持ち上げられた（配置から外れた）
    /// </summary>
    public void IsLifted()
    {
        m_Lifted = true;
    }

    public void SetOnMap(int mapId)
    {
        // Re-places the object with the type it already has, for example after being carried.
        SetOnMap(mapId, m_ObjectType);
    }

    /// <summary>
    /// マップIDの位置に置く
    /// </summary>
    public void SetOnMap(int mapId, int objectType)
    {
        m_ObjectType = objectType;
        // The object type number doubles as the ItemList value.
        m_Item = (ItemList)objectType;
        m_MapId = mapId;

        var p = MapController.m_MapGrid[mapId].m_MapPoint;
        // 奥行きは猫と同じ尺度（猫はz=y-0.01、入場座標(-2,1,1)がこのマスの猫の位置）
        transform.localPosition = CharacterStateBase.NormalizePosition(p.x, p.y - 1);
        // Marks every cell of the EdgeLength-by-EdgeLength footprint with this object and its
        // type.
        MapController.SetObjectType(mapId, EdgeLength(), objectType, this);

        m_Lifted = false;
        if (m_MovingObject == this) {
            m_MovingObject = null;
        }

        var decoparts = GetComponent<DecopartsManager>();
        if (decoparts != null) {
            decoparts.NotifyChangePosition();
        }
    }

    /// <summary>
    /// しまう（マップから外して破棄する）
    /// </summary>
    public void ObjectPutAway()
    {
        // An unplaced object (m_MapId -1) has no cells to clear and is only destroyed.
        if (m_MapId >= 0) {
            // Type -1 written over the footprint frees those cells.
            MapController.SetObjectType(m_MapId, EdgeLength(), -1, this);
        }
        Destroy();
    }

    public void Destroy()
    {
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// 一辺のグリッド数
    /// </summary>
    public int EdgeLength()
    {
        int len = 1;
        // Smallest side whose square covers m_SideDiamond: 1 gives 1, 4 gives 2, 5 gives 3, and 0
        // still gives 1.
        for (; len * len < m_SideDiamond; ++len) ;

        return len;
    }

    public Vector3 GetCenter()
    {
        return transform.localPosition;
    }

    /// <summary>
    /// 左右反転する
    /// </summary>
    public void ObjectTurn()
    {
        TurnFlag = !TurnFlag;
        var scale = transform.localScale;
        // Negating x mirrors the current scale, whatever its size, and two calls restore it.
        scale.x = -scale.x;
        transform.localScale = scale;

        var decoparts = GetComponent<DecopartsManager>();
        if (decoparts != null) {
            decoparts.NotifyChangeTurn();
        }
    }

    /// <summary>
    /// 購入時の選択中にする
    /// </summary>
    public void SetBuySelectFlag()
    {
        m_Lifted = true;
    }

    public void SetDefaultScale()
    {
        var scale = m_DefaultScale;
        if (TurnFlag) {
            // A turned object keeps its mirror when the scale is reset.
            scale.x = -scale.x;
        }
        transform.localScale = scale;
    }

    #region color
    public void TapWhite()
    {
        _SetColor(Color.white);
    }

    public void TapRed()
    {
        _SetColor(Color.red);
    }

    public void TapDark()
    {
        _SetColor(DARK_COLOR);
    }

    public void RemoveBlink()
    {
        m_IsBlink = false;
        // Resetting the clock makes the next blink start at full alpha.
        m_BlinkTime = 0f;
        _SetColor(Color.white);
    }

    private void _SetColor(Color color)
    {
        foreach (var sprite in m_ObjectAllSprite) {
            // Entries may have been destroyed since the last SpriteLoad cleanup.
            if (sprite != null) {
                sprite.color = color;
            }
        }
    }
    #endregion
}
