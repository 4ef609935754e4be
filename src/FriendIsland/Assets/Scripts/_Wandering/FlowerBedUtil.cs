/*
 * Provides flower-bed helpers through a lazily created single instance. It ranks the player's held
 * count of each flower material and chooses the color-variant sprite name for a flower variety.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 花壇関連Util
/// </summary>
public class FlowerBedUtil {

    /// <summary>
    /// int型比較関数
    /// </summary>
    private static System.Comparison<KeyValuePair<ItemList, int>> compIntAsc
        = (a, b) => { return b.Value - a.Value; };

    /// <summary>
    /// コンストラクタ
    /// </summary>
    private FlowerBedUtil() {}
    private static FlowerBedUtil m_Instance = null;
    public static FlowerBedUtil I {
        get {
            return GetInstance();
        }
    }
    private static FlowerBedUtil GetInstance() {
        if( m_Instance == null ) {
            m_Instance = new FlowerBedUtil();
        }
        return m_Instance;
    }


    /// <summary>
    /// アイテム所持数を降順で取得する
    /// </summary>
    public Dictionary<ItemList, int> GetDecreasingOrder() {
        // 戻り値
        Dictionary<ItemList, int> destList = new Dictionary<ItemList, int>();

        // 一旦ソート用のリストに突っ込む
        List<KeyValuePair<ItemList, int>> sortList = new List<KeyValuePair<ItemList, int>>();
        // One entry per material in FlowerList with its current held count. A material listed
        // twice would make the Add below throw for a duplicate key.
        foreach( ItemList flowerMaterial in FlowerBedSettingsUtil.I.FlowerList ) {
            KeyValuePair<ItemList, int> tempKeyValue
                = new KeyValuePair<ItemList, int>(
                    flowerMaterial,
                    PlayerController.GetItemCount( flowerMaterial ) );
            sortList.Add( tempKeyValue );
        }

        // 降順にソート
        sortList.Sort( compIntAsc );

        // Dictionaryに詰め替える
        foreach( KeyValuePair<ItemList, int> kv in sortList ) {
            // Entries are added in sorted order. compIntAsc returns b.Value minus a.Value, so
            // larger counts come first: comparing 3 with 7 gives 4, which places 7 ahead.
            destList.Add( kv.Key, kv.Value );
        }

        return destList;
    }

    /// <summary>
    /// アイテムモデルからアイコンスプライト名を返す
    /// </summary>
    public string GetFacilitySprite( ItemList item ) {
        // Maps the item to its variety through FLOWER_MATERIAL, then uses the variety overload.
        return GetFacilitySprite(
            FlowerBedSettings.FLOWER_MATERIAL[ item ].Variety );
    }

    /// <summary>
    /// 色違い識別子からアイコンスプライト名を返す
    /// </summary>
    public string GetFacilitySprite(
        FlowerBedSettingsBase.VARIETY variety
    ) {
        // Each of the six florist varieties has its own variant sprite name. Any other variety
        // logs an error and falls back to item1733, so callers still get a sprite name.
        switch( variety ) {
        case FlowerBedSettingsBase.VARIETY.FLORIST_ROSE:
            return "COLORVARI_ROSE";
        case FlowerBedSettingsBase.VARIETY.FLORIST_TULIP:
            return "COLORVARI_TURIP";
        case FlowerBedSettingsBase.VARIETY.FLORIST_PANSY:
            return "COLORVARI_PANSY";
        case FlowerBedSettingsBase.VARIETY.FLORIST_VIOLET:
            return "COLORVARI_VIOLET";
        case FlowerBedSettingsBase.VARIETY.FLORIST_SWEETPEA:
            return "COLORVARI_SWEETPEA";
        case FlowerBedSettingsBase.VARIETY.FLORIST_NARCISSUS:
            return "COLORVARI_NARCISSUS";
        default:
            Debug.LogError( variety.ToString() + " is not registered." );
            return "item1733";
        }
    }
}
