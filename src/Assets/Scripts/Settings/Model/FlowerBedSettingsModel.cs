/*
 * Holds the live flower-bed parameters as static fields that start from FlowerBedSettingsBase and
 * can be replaced by values from a ServerParameterModel. SetServerFlowerParameters either marks
 * the settings disabled on null input, or sets IsEnable and overwrites the fields. It builds the
 * drop lists and the flower weight table through two helpers, which turn item ids into ItemList
 * values and reset the shared enable flag to false when their input is missing. A call that
 * completes ends by clearing the FlowerBedSettingsUtil cache.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 花壇情報保管クラス
/// </summary>
[System.Serializable]
public class FlowerBedSettingsModel
{
    #region プロパティ

    /// <summary>
    /// Starts false, so callers see the settings as disabled until server parameters arrive, even
    /// though the fields already hold the base defaults.
    /// </summary>
    private static bool m_IsEnable = false;
    public static bool IsEnable
    {
        get { return m_IsEnable; }
        set { m_IsEnable = value; }
    }
    #endregion
    #region パブリック変数

    // パラメータ変数
    // 受注
    public static float ORDER_SEED_RATE = FlowerBedSettingsBase.ORDER_SEED_RATE; // 受注種の確率
    // 受注時タネ種類排出確率
    public static List<DropPerItem> ORDER_SEED_TYPE_RATE = FlowerBedSettingsBase.ORDER_SEED_TYPE_RATE;
    /// <summary>
    /// These initialisers copy references: the list and dictionary fields are the same objects as
    /// in FlowerBedSettingsBase until SetServerFlowerParameters assigns new ones, so an in-place
    /// change made before then also alters the base table.
    /// </summary>
    public static float NORMAL_MOLE_SEED_RATE = FlowerBedSettingsBase.NORMAL_MOLE_SEED_RATE;
    public static List<DropPerItem> NORMAL_MOLE_PARAM = FlowerBedSettingsBase.NORMAL_MOLE_PARAM;
    // 大もぐら
    public static int BIG_MOLE_SEED_RATIO = FlowerBedSettingsBase.BIG_MOLE_SEED_RATIO;
    public static int BIG_MOLE_MAX_COUNT = FlowerBedSettingsBase.BIG_MOLE_MAX_COUNT; // バグ防止用最大出現数
    public static List<DropPerItem> BIG_MOLE_PARAM = FlowerBedSettingsBase.BIG_MOLE_PARAM;
    // カニ
    public static float NORMAL_CRAB_SEED_RATE = FlowerBedSettingsBase.NORMAL_CRAB_SEED_RATE;
    public static List<DropPerItem> NORMAL_CRAB_PARAM = FlowerBedSettingsBase.NORMAL_CRAB_PARAM;
    // 大蟹
    public static int BIG_CRAB_SEED_RATIO = FlowerBedSettingsBase.BIG_CRAB_SEED_RATIO;
    public static int BIG_CRAB_MAX_COUNT = FlowerBedSettingsBase.BIG_CRAB_MAX_COUNT; // バグ防止用最大出現数
    public static List<DropPerItem> BIG_CRAB_PARAM = FlowerBedSettingsBase.BIG_CRAB_PARAM;
    // 蝶
    public static float BUTTERFLY_APPER_RATE = FlowerBedSettingsBase.BUTTERFLY_APPER_RATE; // 蝶の出現確率
    // 蝶がロックしているタネ
    public static List<DropPerItem> NORMAL_BUTTERFLY_PARAM = FlowerBedSettingsBase.NORMAL_BUTTERFLY_PARAM;
    public static int BUTTERFLY_APPER_SEED_COUNT = FlowerBedSettingsBase.BUTTERFLY_APPER_SEED_COUNT; // ここで設置したタネ回数だけ蝶の抽選回数が増える
    public static int MAX_BUTTERFLY_COUNT = FlowerBedSettingsBase.MAX_BUTTERFLY_COUNT; // 現在蝶が出現している数（これ以下なら出現可能）
    public static int MAX_BUTTERFLY_COUNT_IN_TERM = FlowerBedSettingsBase.MAX_BUTTERFLY_COUNT_IN_TERM; // 記録リセットまで設定すると蝶が出現する数（これ以下なら出現可能）
    /// <summary>
    /// Copied from the base but never reassigned in SetServerFlowerParameters, unlike the other
    /// butterfly values.
    /// </summary>
    public static int BUTTERFLY_REAPPER_TIME = FlowerBedSettingsBase.BUTTERFLY_REAPPER_TIME; // ここで設定した分（例では10分）前に蝶がビリビリした場合のみERISに送信する

    /// <summary>
    /// 花排出箇所状態別排出アイテム比率
    /// </summary>
    public static Dictionary<ItemList, Dictionary<ItemList, int>> FLOWER_POP_RATE = FlowerBedSettingsBase.FLOWER_POP_RATE;

    #endregion

    #region set

    /// <summary>
    /// 花壇パラメータ情報を設定する
    /// </summary>
    /// <param name="param"></param>
    public static void SetServerFlowerParameters(ServerParameterModel param = null)
    {
        // パラメータの更新に失敗した場合、全設定を無効にする
        if (param == null)
        {
            Debug.Log("SetFlowerParameters FAILURE");
            // Only the flag changes here; every parameter keeps its earlier value, whether a base
            // default or a previous server set.
            IsEnable = false;
        }
        // 正しくパラメータの更新が完了した場合、全設定を反映し有効にする
        else
        {
            Debug.Log("SetFlowerParameters SUCCESS");
            // Set before the fields are filled because the helpers below may reset it to false;
            // one missing list therefore leaves the feature disabled while the other fields still
            // take the new values.
            IsEnable = true;
            // 受注
            ORDER_SEED_RATE = param.ORDER_SEED_RATE;
            // The helper returns null for a null server list, so this field becomes null instead
            // of keeping its previous list.
            ORDER_SEED_TYPE_RATE = _SetDropPerItemList(param.ORDER_SEED_TYPE_RATE);

            // モグラ
            NORMAL_MOLE_SEED_RATE = param.NORMAL_MOLE_SEED_RATE;
            NORMAL_MOLE_PARAM = _SetDropPerItemList(param.NORMAL_MOLE_PARAM);

            // 大もぐら
            BIG_MOLE_SEED_RATIO = param.BIG_MOLE_SEED_RATIO;
            BIG_MOLE_MAX_COUNT = param.BIG_MOLE_MAX_COUNT;
            BIG_MOLE_PARAM = _SetDropPerItemList(param.BIG_MOLE_PARAM);

            // カニ
            NORMAL_CRAB_SEED_RATE = param.NORMAL_CRAB_SEED_RATE;
            NORMAL_CRAB_PARAM = _SetDropPerItemList(param.NORMAL_CRAB_PARAM);

            // 大カニ
            BIG_CRAB_SEED_RATIO = param.BIG_CRAB_SEED_RATIO;
            BIG_CRAB_MAX_COUNT = param.BIG_CRAB_MAX_COUNT;
            BIG_CRAB_PARAM = _SetDropPerItemList(param.BIG_CRAB_PARAM);

            // 蝶
            BUTTERFLY_APPER_RATE = param.BUTTERFLY_APPER_RATE;
            NORMAL_BUTTERFLY_PARAM = _SetDropPerItemList(param.NORMAL_BUTTERFLY_PARAM);

            BUTTERFLY_APPER_SEED_COUNT = param.BUTTERFLY_APPER_SEED_COUNT;
            MAX_BUTTERFLY_COUNT = param.MAX_BUTTERFLY_COUNT;
            MAX_BUTTERFLY_COUNT_IN_TERM = param.MAX_BUTTERFLY_COUNT_IN_TERM;

            // Replaces the whole weight table; the helper uses Dictionary.Add, so two entries
            // resolving to the same ItemList throw ArgumentException, leaving the earlier fields
            // updated, IsEnable true and the cache not cleared.
            FLOWER_POP_RATE = _SetFlowerPopRate(param.FLOWER_POP_RATE);
        }

        // キャッシュをクリアする
        FlowerBedSettingsUtil.I.ClearCache();
    }

    /// <summary>
    /// パラメータ情報の作成
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    public static List<DropPerItem> _SetDropPerItemList(List<DropPerItemModel> param)
    {
        // A new list on each call, so the result shares no list with the server model or the
        // previous setting.
        var res = new List<DropPerItem>();
        if (param != null)
        {
            // ローカルの情報を設定する
            foreach (var drop in param)
            {
                var dropper = new DropPerItem();
                dropper.Per = drop.per;
                // The server sends numeric item ids, converted here to ItemList values.
                dropper.Item = ItemUtility.GetItemListById(drop.item);
                dropper.Qua = drop.quantity;
                res.Add(dropper);
            }
            return res;
        }
        // パラメータ情報が存在しないので無効に設定する
        else
        {
            // Writes the backing field directly, which runs even inside the success branch of
            // SetServerFlowerParameters and so overrides the IsEnable = true set there.
            m_IsEnable = false;
            Debug.LogError("Flower Parameter Not Found");
            return null;
        }
    }

    /// <summary>
    /// パラメータ情報の作成
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    public static Dictionary<ItemList, Dictionary<ItemList, int>> _SetFlowerPopRate(List<FlowerPopRateModel> param)
    {
        var res = new Dictionary<ItemList, Dictionary<ItemList, int>>();
        if (param != null)
        {
            foreach(var rate in param)
            {
                ItemList key = ItemUtility.GetItemListById(rate.seedId);
                Dictionary<ItemList,int> unit = new Dictionary<ItemList, int>();
                // Each FlowerPopRateModel becomes one seed entry whose flowerWeight list forms the
                // inner flower-to-weight table.
                foreach(var da in rate.flowerWeight)
                {
                    unit.Add(ItemUtility.GetItemListById(da.flowerId),da.weight);
                }
                res.Add(key, unit);
            }

            return res;
        }
        // パラメータ情報が存在しないので無効に設定する
        else
        {
            // Same failure handling as _SetDropPerItemList.
            m_IsEnable = false;
            Debug.LogError("Flower Parameter Not Found");
            return null;
        }
    }

    #endregion
}
