/*
 * Draws random results for flower-bed play from one shared instance: the flower a seed grows into,
 * seed orders, mole, crab and butterfly catches, and the owned flowers used for an arranged goods
 * item. Each weighted draw turns a weight table from FlowerBedSettings into a dictionary with one
 * slot per weight point, caches it, then picks a slot uniformly with UnityEngine.Random.Range. The
 * shop item sets and the per-variety flower lists are also built on first use from game data.
 * Butterfly catch counts live in PrefsAccessor under a key made of the date and a time-of-day
 * bucket, and reset when that key changes. ClearCache drops the seed and drop tables so they are
 * rebuilt from current settings on the next draw.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class FlowerBedSettingsUtil {

    /// <summary>
    /// Per seed, maps slot index to the flower in that slot; LotFlower fills one seed's table on
    /// first draw, and only ClearCache removes them.
    /// </summary>
    private Dictionary<ItemList, Dictionary<int, ItemList>> m_CacheSeedLot = new Dictionary<ItemList, Dictionary<int, ItemList>>();
    /// <summary>
    /// Built from the item master on first access; ClearCache does not reset this or the seed set.
    /// </summary>
    private HashSet<ItemList> m_CacheFlowerList;
    private HashSet<ItemList> m_CacheFlowerSeedList;
    /// <summary>
    /// Drop tables keyed 0..N-1 with one slot per weight point; each is null until its first draw
    /// and again after ClearCache.
    /// </summary>
    private Dictionary<int, Pair<ItemList, int>> m_CacheOrderSeedLot;
    private Dictionary<int, Pair<ItemList, int>> m_CacheMoleLot;
    private Dictionary<int, Pair<ItemList, int>> m_CacheBigMoleLot;
    private Dictionary<int, Pair<ItemList, int>> m_CacheNormalCrabLot;
    private Dictionary<int, Pair<ItemList, int>> m_CacheBigCrabLot;
    private Dictionary<int, Pair<ItemList, int>> m_CacheButterflyLot;
    /// <summary>
    /// Minute of day (0..1439) to time-bucket string; built once and never cleared.
    /// </summary>
    private Dictionary<int, string> m_CacheTerm;

    /// <summary>
    /// Flower items per variety, filled lazily by GetTargetVariety and kept across ClearCache.
    /// </summary>
    private Dictionary<FlowerBedSettingsBase.VARIETY, List<ItemList>> m_Variety2Flower = new Dictionary<FlowerBedSettingsBase.VARIETY, List<ItemList>>();

    /// <summary>
    /// Last saved arrangement draw per goods item; the dictionary passed to SaveLotFloristGoods is
    /// stored by reference, so later changes to it show here.
    /// </summary>
    private Dictionary<ItemList, Dictionary<ItemList, int>> m_LotData = new Dictionary<ItemList, Dictionary<ItemList, int>>();

    /// <summary>
    /// Private so instances come only through I.
    /// </summary>
    private FlowerBedSettingsUtil() {
    }

    private static FlowerBedSettingsUtil m_Instance = null;
    public static FlowerBedSettingsUtil I {
        get {
            return GetInstance();
        }
    }
    /// <summary>
    /// The first access creates the instance, and every later call returns that same object, so all
    /// caches are shared program-wide.
    /// </summary>
    private static FlowerBedSettingsUtil GetInstance() {
        if(m_Instance == null) {
            m_Instance = new FlowerBedSettingsUtil();
        }
        return m_Instance;
    }

    //================================================================
    /*
     * @brief キャッシュクリア
     */
    public void ClearCache() {
        // Only the seed table and the drop tables are reset; the shop item sets, variety lists,
        // term buckets and saved arrangement draws stay as they were.
        m_CacheSeedLot = new Dictionary<ItemList, Dictionary<int, ItemList>>();
        m_CacheOrderSeedLot = null;
        m_CacheMoleLot = null;
        m_CacheBigMoleLot = null;
        m_CacheNormalCrabLot = null;
        m_CacheBigCrabLot = null;
        m_CacheButterflyLot = null;
    }

    //================================================================
    /*
     * @brief 花店の花アイテムリスト
     */
    public HashSet<ItemList> FlowerList {
        get {
            // Only the first call scans the item master, so item data changed later is not
            // reflected until this set is rebuilt.
            if(m_CacheFlowerList == null) {
                m_CacheFlowerList = new HashSet<ItemList>();
                foreach(ItemListParam.InnerClass param in
                    GameController.sInstance.m_ItemList.Param) {
                    // Entries whose shop type is FLOWER are kept, and the HashSet collapses any
                    // duplicate object names.
                    if(param.ShopType == ShopType.FLOWER) {
                        m_CacheFlowerList.Add(param.ObjectName);
                    }
                }
            }
            return m_CacheFlowerList;
        }

    }

    //================================================================
    /*
     * @brief 花店の花の種アイテムリスト
     */
    public HashSet<ItemList> FlowerSeedList {
        get {
            // Same single scan as FlowerList, keeping FLOWERSEED entries instead.
            if(m_CacheFlowerSeedList == null) {
                m_CacheFlowerSeedList = new HashSet<ItemList>();
                foreach(ItemListParam.InnerClass param in
                    GameController.sInstance.m_ItemList.Param) {
                    if(param.ShopType == ShopType.FLOWERSEED) {
                        m_CacheFlowerSeedList.Add(param.ObjectName);
                    }
                }
            }
            return m_CacheFlowerSeedList;
        }

    }

    //================================================================
    /*
     * @brief 花の抽選
     * @param seed アイテム名
     * @retval   花アイテム名
     */
    public ItemList LotFlower(ItemList seed) {
        // Example: FLOWER_POP_RATE[seed] = {A:30, B:70} fills slots 0..29 with A and 30..99 with
        // B, so A comes up 30 times in 100. A zero weight adds no slot, so the seed needs an entry
        // with at least one positive weight for the lookup below to find a slot.
        if(!m_CacheSeedLot.ContainsKey(seed)) {
            m_CacheSeedLot.Add(seed, new Dictionary<int, ItemList>());
            int dic_counter = 0;
            // 花の種から生成されるアイテムの抽選％から、抽選テーブルを作成する
            foreach(KeyValuePair<ItemList, int> pair in
                FlowerBedSettings.FLOWER_POP_RATE[seed] ) {
                for(int i = 0; i < pair.Value;i++) {
                    m_CacheSeedLot[seed].Add(dic_counter, pair.Key);
                    dic_counter++;
                }
            }
        }

        // The integer Range excludes its upper bound, so the index runs from 0 to Count-1 and
        // every slot is equally likely.
        return m_CacheSeedLot[seed][UnityEngine.Random.Range(0,m_CacheSeedLot[seed].Count)];
    }

    //================================================================
    /*
     * @brief 発注用花の種の抽選
     * @param なし
     * @retval    アイテム名,アイテム個数
     */
    public Pair<ItemList, int> LotOrderSeed() {
        // Per is the weight and Qua the quantity returned with the item. With two entries of Per 5
        // and Per 15, the first is drawn 25% of the time.
        if(m_CacheOrderSeedLot == null) {
            m_CacheOrderSeedLot = new Dictionary<int, Pair<ItemList, int>>();
            int dic_counter = 0;
            // 発注用の花の種抽選テーブルを作成する
            foreach(DropPerItem pair in FlowerBedSettings.ORDER_SEED_TYPE_RATE) {
                for(int i = 0;i < pair.Per;i++) {
                    m_CacheOrderSeedLot.Add(dic_counter, new Pair<ItemList, int>(pair.Item, pair.Qua));
                    dic_counter++;
                }
            }
        } 
        // Returns the shared Pair held in the table, the same instance on every hit of that slot.
        return m_CacheOrderSeedLot[UnityEngine.Random.Range(0, m_CacheOrderSeedLot.Count)];
    }

    //================================================================
    /*
     * @brief 通常モル捕獲の抽選
     * @param なし
     * @retval    アイテム名,アイテム個数
     */
    public Pair<ItemList, int>  LotNormalMole() {
        // Same slot-table draw as LotOrderSeed, built from NORMAL_MOLE_PARAM.
        if(m_CacheMoleLot == null) {
            m_CacheMoleLot = new Dictionary<int, Pair<ItemList, int>>();
            int dic_counter = 0;
            // 抽選テーブルを作成
            foreach(DropPerItem pair in FlowerBedSettings.NORMAL_MOLE_PARAM) {
                for(int i = 0;i < pair.Per;i++) {
                    m_CacheMoleLot.Add(dic_counter, new Pair<ItemList, int>(pair.Item, pair.Qua));
                    dic_counter++;
                }
            }

        }
       return m_CacheMoleLot[UnityEngine.Random.Range(0, m_CacheMoleLot.Count)];
    }

    //================================================================
    /*
     * @brief 大モル捕獲の抽選
     * @param なし
     * @retval    アイテム名,アイテム個数
     */
   public Pair<ItemList, int> LotBigMole() 
    {
        // Same slot-table draw, built from BIG_MOLE_PARAM.
        if(m_CacheBigMoleLot == null) {
            m_CacheBigMoleLot = new Dictionary<int, Pair<ItemList, int>>();
            int dic_counter = 0;
            // 抽選テーブルを作成
            foreach(DropPerItem pair in FlowerBedSettings.BIG_MOLE_PARAM) {
                for(int i = 0;i < pair.Per;i++) {
                    m_CacheBigMoleLot.Add(dic_counter, new Pair<ItemList, int>(pair.Item, pair.Qua));
                    dic_counter++;
                }
            }
        }

        return m_CacheBigMoleLot[UnityEngine.Random.Range(0, m_CacheBigMoleLot.Count)];
   }


    //================================================================
    /*
     * @brief 通常蟹捕獲の抽選
     * @param なし
     * @retval    アイテム名,アイテム個数
     */
    public Pair<ItemList, int>  LotNormalCrab() {
        // Same slot-table draw, built from NORMAL_CRAB_PARAM.
        if(m_CacheNormalCrabLot == null) {
            m_CacheNormalCrabLot = new Dictionary<int, Pair<ItemList, int>>();
            int dic_counter = 0;
            // 抽選テーブルを作成
            foreach(DropPerItem pair in FlowerBedSettings.NORMAL_CRAB_PARAM) {
                for(int i = 0;i < pair.Per;i++) {
                    m_CacheNormalCrabLot.Add(dic_counter, new Pair<ItemList, int>(pair.Item, pair.Qua));
                    dic_counter++;
                }
            }
        }
        return m_CacheNormalCrabLot[UnityEngine.Random.Range(0, m_CacheNormalCrabLot.Count)];
    }

    //================================================================
    /*
     * @brief 大蟹捕獲の抽選
     * @param なし
     * @retval    アイテム名,アイテム個数
     */
    public Pair<ItemList, int> LotBigCrab() {
        // Same slot-table draw, built from BIG_CRAB_PARAM.
        if(m_CacheBigCrabLot == null) {
            m_CacheBigCrabLot = new Dictionary<int, Pair<ItemList, int>>();
            int dic_counter = 0;
            // 抽選テーブルを作成
            foreach(DropPerItem pair in FlowerBedSettings.BIG_CRAB_PARAM) {
                for(int i = 0;i < pair.Per;i++) {
                    m_CacheBigCrabLot.Add(dic_counter, new Pair<ItemList, int>(pair.Item, pair.Qua));
                    dic_counter++;
                }
            }
        }
        return m_CacheBigCrabLot[UnityEngine.Random.Range(0, m_CacheBigCrabLot.Count)];
    }

    //================================================================
    /*
     * @brief 蝶捕獲の抽選
     * @param なし
     * @retval    アイテム名,アイテム個数
     */
    public Pair<ItemList, int> LotNormalButterfly() {
        // Same slot-table draw, built from NORMAL_BUTTERFLY_PARAM.
        if(m_CacheButterflyLot == null) {
            m_CacheButterflyLot = new Dictionary<int, Pair<ItemList, int>>();
            int dic_counter = 0;
            // 抽選テーブルを作成
            foreach(DropPerItem pair in FlowerBedSettings.NORMAL_BUTTERFLY_PARAM) {
                for(int i = 0;i < pair.Per;i++) {
                    m_CacheButterflyLot.Add(dic_counter, new Pair<ItemList, int>(pair.Item, pair.Qua));
                    dic_counter++;
                }
            }
        }
        return m_CacheButterflyLot[UnityEngine.Random.Range(0, m_CacheButterflyLot.Count)];
    }

    //================================================================
    /*
     * @brief 蝶捕獲の回数取得
     * @param なし
     * @retval    回数
     */
    public int GetButterflyDayCount() {
        // The key is the yyyyMMdd date followed by the bucket number. When it differs from the
        // stored term, the stored count is set to 0 first, so each bucket of each day starts from
        // zero catches.
        string now_term = this.GetDate() + this.GetTerm();
        if(now_term != PrefsAccessor.GetButterflyTerm()) {
            PrefsAccessor.SetButterflyTerm(this.GetDate(), this.GetTerm());
            PrefsAccessor.SetButterflyCount(0);
        }
        // Returns the stored count, which is 0 right after a term change.
        return PrefsAccessor.GetButterflyCount();
    }

    //================================================================
    /*
     * @brief 蝶捕獲の回数保存
     * @param count 回数
     */
    public void SetButterflyTermCount(int count) {
        // Moves the stored term to the current bucket before writing, so the saved count belongs
        // to the bucket it was written in.
        string now_term = this.GetDate() + this.GetTerm();
        if(now_term != PrefsAccessor.GetButterflyTerm()) {
            PrefsAccessor.SetButterflyTerm(this.GetDate(), this.GetTerm());
            PrefsAccessor.SetButterflyCount(0);
        }
        PrefsAccessor.SetButterflyCount(count);
    }

    //================================================================
    /*
     * @brief 蝶捕獲の回数保存用の期間取得
     * @param なし
     * @retval    期間
     */
    private string GetTerm() {
        // Integer division buckets each minute of the day. Example: if BUTTERFLY_TERM_OF_MIN were
        // 60, 14:35 is minute 875 and gives "14". Buckets restart at midnight, and the date part
        // of the key keeps days apart.
        if(m_CacheTerm == null) {
            m_CacheTerm = new Dictionary<int, string>();
            for(int hour = 0;hour < 24;hour++) {
                for(int min = 0;min < 60;min++) {
                    int cast_min = hour * 60 + min;
                    m_CacheTerm.Add(cast_min, (cast_min / FlowerBedSettings.BUTTERFLY_TERM_OF_MIN).ToString());
                }
            }
        }
        // Local hour and minute give the index hour*60+minute, which always falls within the
        // 0..1439 table.
        int now_hour = int.Parse(System.DateTime.Now.ToString("HH"));
        int now_min = int.Parse(System.DateTime.Now.ToString("mm"));
        return m_CacheTerm[now_hour * 60 + now_min];
    }

    //================================================================
    /*
     * @brief 蝶捕獲の回数保存用の日付取得
     * @param なし
     * @retval    日付
     */
    private string GetDate() {
        // Local date; together with GetTerm it forms the butterfly term key.
        return System.DateTime.Now.ToString("yyyyMMdd");
    }

    //================================================================
    /*
     * @brief 品種別の花アイテム取得
     * @param variety 品種
     * @retval    花アイテム名
     */
    public List<ItemList> GetTargetVariety(FlowerBedSettingsBase.VARIETY variety) {
        // Each supported variety filters FLOWER_MATERIAL by its Variety field once, caches the
        // matching keys, and returns the same List on later calls. Any other value, NONE included,
        // logs an error and returns null.
        switch(variety) {
            case FlowerBedSettingsBase.VARIETY.FLORIST_ROSE:
                if(!m_Variety2Flower.ContainsKey(FlowerBedSettingsBase.VARIETY.FLORIST_ROSE)) {
                    m_Variety2Flower.Add(
                        FlowerBedSettingsBase.VARIETY.FLORIST_ROSE,
                        FlowerBedSettings.FLOWER_MATERIAL.Where(c => c.Value.Variety == FlowerBedSettingsBase.VARIETY.FLORIST_ROSE).Select(c => c.Key).ToList()
                    );
                }
                return m_Variety2Flower[FlowerBedSettingsBase.VARIETY.FLORIST_ROSE];
            case FlowerBedSettingsBase.VARIETY.FLORIST_TULIP:
                if(!m_Variety2Flower.ContainsKey(FlowerBedSettingsBase.VARIETY.FLORIST_TULIP)) {
                    m_Variety2Flower.Add(
                        FlowerBedSettingsBase.VARIETY.FLORIST_TULIP,
                        FlowerBedSettings.FLOWER_MATERIAL.Where(c => c.Value.Variety == FlowerBedSettingsBase.VARIETY.FLORIST_TULIP).Select(c => c.Key).ToList()
                    );
                }
                return m_Variety2Flower[FlowerBedSettingsBase.VARIETY.FLORIST_TULIP];
            case FlowerBedSettingsBase.VARIETY.FLORIST_PANSY:
                if(!m_Variety2Flower.ContainsKey(FlowerBedSettingsBase.VARIETY.FLORIST_PANSY)) {
                    m_Variety2Flower.Add(
                        FlowerBedSettingsBase.VARIETY.FLORIST_PANSY,
                        FlowerBedSettings.FLOWER_MATERIAL.Where(c => c.Value.Variety == FlowerBedSettingsBase.VARIETY.FLORIST_PANSY).Select(c => c.Key).ToList()
                    );
                }
                return m_Variety2Flower[FlowerBedSettingsBase.VARIETY.FLORIST_PANSY];
            case FlowerBedSettingsBase.VARIETY.FLORIST_VIOLET:
                if(!m_Variety2Flower.ContainsKey(FlowerBedSettingsBase.VARIETY.FLORIST_VIOLET)) {
                    m_Variety2Flower.Add(
                        FlowerBedSettingsBase.VARIETY.FLORIST_VIOLET,
                        FlowerBedSettings.FLOWER_MATERIAL.Where(c => c.Value.Variety == FlowerBedSettingsBase.VARIETY.FLORIST_VIOLET).Select(c => c.Key).ToList()
                    );
                }
                return m_Variety2Flower[FlowerBedSettingsBase.VARIETY.FLORIST_VIOLET];
            case FlowerBedSettingsBase.VARIETY.FLORIST_SWEETPEA:
                if(!m_Variety2Flower.ContainsKey(FlowerBedSettingsBase.VARIETY.FLORIST_SWEETPEA)) {
                    m_Variety2Flower.Add(
                        FlowerBedSettingsBase.VARIETY.FLORIST_SWEETPEA,
                        FlowerBedSettings.FLOWER_MATERIAL.Where(c => c.Value.Variety == FlowerBedSettingsBase.VARIETY.FLORIST_SWEETPEA).Select(c => c.Key).ToList()
                    );
                }
                return m_Variety2Flower[FlowerBedSettingsBase.VARIETY.FLORIST_SWEETPEA];
            case FlowerBedSettingsBase.VARIETY.FLORIST_NARCISSUS:
                if(!m_Variety2Flower.ContainsKey(FlowerBedSettingsBase.VARIETY.FLORIST_NARCISSUS)) {
                    m_Variety2Flower.Add(
                        FlowerBedSettingsBase.VARIETY.FLORIST_NARCISSUS,
                        FlowerBedSettings.FLOWER_MATERIAL.Where(c => c.Value.Variety == FlowerBedSettingsBase.VARIETY.FLORIST_NARCISSUS).Select(c => c.Key).ToList()
                    );
                }
                return m_Variety2Flower[FlowerBedSettingsBase.VARIETY.FLORIST_NARCISSUS];
            default:
                Debug.LogError("Invalid Rank.");
                break;
        }
        return null;
    }

    //================================================================
    /*
     * @brief 生け花を作成する段階で引き当てた花の情報を保存する
     * @param goods 生け花のアイテム
     * @param lotInfo 生け花の素材として引いた花の情報
     */
    public void SaveLotFloristGoods(ItemList goods,Dictionary<ItemList, int> lotInfo) {
        // Overwrites any earlier draw saved for the same goods item.
        if(m_LotData.ContainsKey(goods)) {
            m_LotData[goods] = lotInfo;
		} else {
			m_LotData.Add(goods, lotInfo);
		}

    }

    //================================================================
    /*
     * @brief 生け花を作成する段階で引き当てた花の情報を取得する
     * @param goods 生け花のアイテム
     * @retval 生け花の素材として引いた花の情報
     */
     public Dictionary<ItemList, int> LoadLotFloristGoods(ItemList goods) {
        // Throws KeyNotFoundException when nothing was saved for goods.
        return m_LotData[goods];
     }

    //================================================================
    /*
     * @brief 生け花を作成するときのロット作成
     * @param goods 生け花のアイテム
     * @retval 生け花の素材として引いた花の情報
     */
     public Dictionary<ItemList, int> LotFloristGoods(ItemList goods) {
        // Picks actual flowers for every material slot of goods. It takes a snapshot of the
        // player's flower counts per variety, then for each material draws Count times, choosing
        // uniformly among flowers with a positive count left and decrementing only the snapshot.
        // When none are left it uses that variety's white flower. The result maps each chosen
        // flower to how many times it was drawn.
        Dictionary<ItemList, int> lotInfo = new Dictionary<ItemList, int>();

        // Local copies of the held counts, so decrements during this draw never touch the player's
        // inventory.
        Dictionary<ItemList, int> lotRose = new Dictionary<ItemList, int>();
        foreach(ItemList list in this.GetTargetVariety(FlowerBedSettingsBase.VARIETY.FLORIST_ROSE)) {
            lotRose.Add(list, PlayerController.GetItemCount(list));
        }
        Dictionary<ItemList, int> lotTulip = new Dictionary<ItemList, int>();
        foreach(ItemList list in this.GetTargetVariety(FlowerBedSettingsBase.VARIETY.FLORIST_TULIP)) {
            lotTulip.Add(list, PlayerController.GetItemCount(list));
        }
        Dictionary<ItemList, int> lotPansy = new Dictionary<ItemList, int>();
        foreach(ItemList list in this.GetTargetVariety(FlowerBedSettingsBase.VARIETY.FLORIST_PANSY)) {
            lotPansy.Add( list, PlayerController.GetItemCount(list));
        }
        Dictionary<ItemList, int> lotViolet = new Dictionary<ItemList, int>();
        foreach(ItemList list in this.GetTargetVariety(FlowerBedSettingsBase.VARIETY.FLORIST_VIOLET)) {
            lotViolet.Add(list, PlayerController.GetItemCount(list));
        }
        Dictionary<ItemList, int> lotSweetPea = new Dictionary<ItemList, int>();
        foreach(ItemList list in this.GetTargetVariety(FlowerBedSettingsBase.VARIETY.FLORIST_SWEETPEA)) {
            lotSweetPea.Add(list, PlayerController.GetItemCount(list));
        }
        Dictionary<ItemList, int> lotNarcissus = new Dictionary<ItemList, int>();
        foreach(ItemList list in this.GetTargetVariety(FlowerBedSettingsBase.VARIETY.FLORIST_NARCISSUS)) {
            lotNarcissus.Add(list, PlayerController.GetItemCount(list));
        }
        // goods must have an entry in FLORIST_GOODS_MATERIAL, or the indexer throws.
        foreach(FlowerBedSettingsBase.GoodsMaterial goodsMaterial in FlowerBedSettings.FLORIST_GOODS_MATERIAL[goods]) {
            for(int i = 0;i < goodsMaterial.Count;i++) {
                // A variety with no case below leaves value as NONE, which is then tallied once
                // per Count.
                ItemList value = ItemList.NONE;
                switch(goodsMaterial.Variety) {
                    case FlowerBedSettingsBase.VARIETY.NONE:
                        // continue moves to the next iteration of the for loop, so NONE is
                        // recorded only once, with a count of 1, whatever Count says.
                        if(lotInfo.ContainsKey(ItemList.NONE)) {
                            continue;
                        }
                        value = ItemList.NONE;
                        break;
                    case FlowerBedSettingsBase.VARIETY.FLORIST_ROSE:
                        // Example: rose A held 1 and rose B held 0, with Count 2. The first draw
                        // can only be A, which drops to 0; the second finds none left and falls
                        // back to FLORISTROSEWHITE, giving {A:1, FLORISTROSEWHITE:1}.
                        List<ItemList> have_rose_able_list = new List<ItemList>();
                        foreach(KeyValuePair<ItemList,int> pair in lotRose) {
                            if(0 < pair.Value) {
                                have_rose_able_list.Add(pair.Key);
                            }
                        }
                        if(0 < have_rose_able_list.Count) {
                            // Uniform over the flowers still held, not weighted by how many of
                            // each the player has.
                            value = have_rose_able_list[UnityEngine.Random.Range(0,have_rose_able_list.Count)];
                            lotRose[value]--;
                        } else {
                            // This fallback is used even when the player holds no white rose.
                            value = ItemList.FLORISTROSEWHITE;
                        }
                        break;
                    // Same draw-and-decrement with a white fallback as roses, using tulip counts.
                    case FlowerBedSettingsBase.VARIETY.FLORIST_TULIP:
                        List<ItemList> have_tulip_able_list = new List<ItemList>();
                        foreach(KeyValuePair<ItemList,int> pair in lotTulip) {
                            if(0 < pair.Value) {
                                have_tulip_able_list.Add(pair.Key);
                            }
                        }
                        if(0 < have_tulip_able_list.Count) {
                            value = have_tulip_able_list[UnityEngine.Random.Range(0,have_tulip_able_list.Count)];
                            lotTulip[value]--;
                        } else {
                            value = ItemList.FLORISTTULIPWHITE;
                        }
                        break;
                    // Same pattern, using pansy counts.
                    case FlowerBedSettingsBase.VARIETY.FLORIST_PANSY:
                        List<ItemList> have_pansy_able_list = new List<ItemList>();
                        foreach(KeyValuePair<ItemList,int> pair in lotPansy) {
                            if(0 < pair.Value) {
                                have_pansy_able_list.Add(pair.Key);
                            }
                        }
                        if(0 < have_pansy_able_list.Count) {
                            value = have_pansy_able_list[UnityEngine.Random.Range(0,have_pansy_able_list.Count)];
                            lotPansy[value]--;
                        } else {
                            value = ItemList.FLORISTPANSYWHITE;
                        }
                        break;
                    // Same pattern, using violet counts.
                    case FlowerBedSettingsBase.VARIETY.FLORIST_VIOLET:
                        List<ItemList> have_violet_able_list = new List<ItemList>();
                        foreach(KeyValuePair<ItemList,int> pair in lotViolet) {
                            if(0 < pair.Value) {
                                have_violet_able_list.Add(pair.Key);
                            }
                        }
                        if(0 < have_violet_able_list.Count) {
                            value = have_violet_able_list[UnityEngine.Random.Range(0,have_violet_able_list.Count)];
                            lotViolet[value]--;
                        } else {
                            value = ItemList.FLORISTVIOLETWHITE;
                        }
                        break;
                    // Same pattern, using sweet pea counts.
                    case FlowerBedSettingsBase.VARIETY.FLORIST_SWEETPEA:
                        List<ItemList> have_sweetpea_able_list = new List<ItemList>();
                        foreach(KeyValuePair<ItemList,int> pair in lotSweetPea) {
                            if(0 < pair.Value) {
                                have_sweetpea_able_list.Add(pair.Key);
                            }
                        }
                        if(0 < have_sweetpea_able_list.Count) {
                            value = have_sweetpea_able_list[UnityEngine.Random.Range(0,have_sweetpea_able_list.Count)];
                            lotSweetPea[value]--;
                        } else {
                            value = ItemList.FLORISTSWEETPEAWHITE;
                        }
                        break;
                    // Same pattern, using narcissus counts.
                    case FlowerBedSettingsBase.VARIETY.FLORIST_NARCISSUS:
                        List<ItemList> have_narcissus_able_list = new List<ItemList>();
                        foreach(KeyValuePair<ItemList,int> pair in lotNarcissus) {
                            if(0 < pair.Value) {
                                have_narcissus_able_list.Add(pair.Key);
                            }
                        }
                        if(0 < have_narcissus_able_list.Count) {
                            value = have_narcissus_able_list[UnityEngine.Random.Range(0,have_narcissus_able_list.Count)];
                            lotNarcissus[value]--;
                        } else {
                            value = ItemList.FLORISTNARCISSUSWHITE;
                        }
                        break;
                }


                // Tallies the drawn flower, so repeated picks of one item add up to a single
                // entry.
                if(lotInfo.ContainsKey(value)) {
                    lotInfo[value]++;
                } else {
                    lotInfo.Add(value,1);
                }
            }
        }
        // Returns a new dictionary; callers can keep it with SaveLotFloristGoods for later lookup.
        return lotInfo;
     }

}
