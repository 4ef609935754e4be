/*
 * Holds the default flower-bed tuning: unlock levels, order and seed-drop rates, drop tables for
 * moles, crabs and butterflies, the flower recipes for finished goods, and per-seed weights for
 * which flower a seed yields. Nothing here computes anything. The const values are fixed at
 * compile time, while the static numbers, lists and dictionaries can be reassigned and serve as
 * the starting values of FlowerBedSettingsModel. The model copies references, so its lists and
 * dictionaries are these same objects until server parameters replace them. FLOWER_MATERIAL ties
 * each flower to a variety, rank and seed, and FLOWER_POP_RATE is keyed by those same three seeds.
 */
using System;
using System.Collections.Generic;


/// <summary>
/// 花壇情報保管クラス
/// </summary>
public static class FlowerBedSettingsBase
{
    #region 定義


    /// <summary>
    /// Same value as ORDER_UNLOCK_MIN_LEVEL below; as a const it has no copy in
    /// FlowerBedSettingsModel, so server parameters cannot change it.
    /// </summary>
    public const int FLOWERBED_UNLOCK_LV = 25;

    /// <summary>
    /// Rank of a flower material; NONE is -1, so the real ranks run from 0 (NORMAL 0, HIGH_NORMAL
    /// 1, RARE 2). In FLOWER_MATERIAL each rank pairs with one seed grade: NORMAL with the normal
    /// seed, HIGH_NORMAL with the good seed and RARE with the best seed.
    /// </summary>
    [System.Serializable]
    public enum RANK
    {
        NONE = -1,
        NORMAL,
        HIGH_NORMAL,
        /// <summary>
        /// Only the roses carry this rank in FLOWER_MATERIAL.
        /// </summary>
        RARE
    }
    /// <summary>
    /// Flower kind shared by recipes and materials; NONE (-1) marks an empty recipe slot in
    /// FLORIST_GOODS_MATERIAL, and the real kinds number 0 to 5 in declaration order.
    /// </summary>
    [System.Serializable]
    public enum VARIETY
    {
        NONE = -1,
        FLORIST_ROSE,
        FLORIST_TULIP,
        FLORIST_PANSY,
        FLORIST_VIOLET,
        FLORIST_SWEETPEA,
        FLORIST_NARCISSUS,
    }

    // 受注開放条件
    public const int ORDER_UNLOCK_MIN_LEVEL = 25;
    /// <summary>
    /// Together with ORDER_UNLOCK_MIN_LEVEL this bounds the order-unlock level range 25..31.
    /// </summary>
    public const int ORDER_UNLOCK_MAX_LEVEL = 31;
    // 受注数
    public const int ORDER_MAX_CAT_COUNT = 1; // 3匹の猫中1匹しか受注しない
    /// <summary>
    /// Unlike ORDER_SEED_RATE below, this rate is const and FlowerBedSettingsModel keeps no copy of
    /// it, so server parameters never change it.
    /// </summary>
    public const float ORDER_RATE = 0.1f; // 受注確率
    /// <summary>
    /// A fraction, so 0.05 is 5%; FlowerBedSettingsModel starts from it and
    /// SetServerFlowerParameters may replace it. The seed-type table that follows repeats the same
    /// three seeds with the numbers 759, 184 and 57, which add to 1000, once for each last argument
    /// 1, 2 and 3, so the three seed grades get identical numbers at every value of that argument.
    /// </summary>
    public const float ORDER_SEED_RATE = 0.05f; // 受注確率
    // 受注時タネ種類排出確率
    public static List<DropPerItem> ORDER_SEED_TYPE_RATE = new List<DropPerItem>()
    {
        new DropPerItem(759,ItemList.FLORISTSEEDSPRINGNORMAL,1),
        new DropPerItem(184,ItemList.FLORISTSEEDSPRINGGOOD,1),
        new DropPerItem(57,ItemList.FLORISTSEEDSPRINGBEST,1),
        new DropPerItem(759,ItemList.FLORISTSEEDSPRINGNORMAL,2),
        new DropPerItem(184,ItemList.FLORISTSEEDSPRINGGOOD,2),
        new DropPerItem(57,ItemList.FLORISTSEEDSPRINGBEST,2),
        new DropPerItem(759,ItemList.FLORISTSEEDSPRINGNORMAL,3),
        new DropPerItem(184,ItemList.FLORISTSEEDSPRINGGOOD,3),
        new DropPerItem(57,ItemList.FLORISTSEEDSPRINGBEST,3),
    };

    // モグラ
    public static float NORMAL_MOLE_SEED_RATE = 0.05f; // もぐら種排出抽選用の確率
    // もぐら種排出内容
    public static List<DropPerItem> NORMAL_MOLE_PARAM = new List<DropPerItem>()
    {
        new DropPerItem(759,ItemList.FLORISTSEEDSPRINGNORMAL,1),
        new DropPerItem(184,ItemList.FLORISTSEEDSPRINGGOOD,1),
        new DropPerItem(57,ItemList.FLORISTSEEDSPRINGBEST,1),
    };

    // 大もぐら
    public const int BIG_MOLE_SEED_RATIO = 10;
    /// <summary>
    /// The cap is a const here, but FlowerBedSettingsModel copies it into a writable field that
    /// server parameters overwrite, so code reading the model may see a different limit. The ratio
    /// just above is an int, unlike the float rates used for normal moles and crabs.
    /// </summary>
    public const int BIG_MOLE_MAX_COUNT = 1; // バグ防止用最大出現数
    /// <summary>
    /// Same three entries and numbers as NORMAL_MOLE_PARAM, but a separate list object, so editing
    /// or replacing one does not affect the other.
    /// </summary>
    public static List<DropPerItem> BIG_MOLE_PARAM = new List<DropPerItem>()
    {
        new DropPerItem(759,ItemList.FLORISTSEEDSPRINGNORMAL,1),
        new DropPerItem(184,ItemList.FLORISTSEEDSPRINGGOOD,1),
        new DropPerItem(57,ItemList.FLORISTSEEDSPRINGBEST,1),
    };

    // カニ
    public static float NORMAL_CRAB_SEED_RATE = 0.05f; // カニ種排出抽選用の確率

    // カニ種排出内容
    public static List<DropPerItem> NORMAL_CRAB_PARAM = new List<DropPerItem>()
    {
        new DropPerItem(759,ItemList.FLORISTSEEDSPRINGNORMAL,1),
        new DropPerItem(184,ItemList.FLORISTSEEDSPRINGGOOD,1),
        new DropPerItem(57,ItemList.FLORISTSEEDSPRINGBEST,1),
    };

    // 大カニ
    public const int BIG_CRAB_SEED_RATIO = 10;
    /// <summary>
    /// Mirrors BIG_MOLE_MAX_COUNT; the model copies it and server parameters can replace it.
    /// </summary>
    public const int BIG_CRAB_MAX_COUNT = 1; // バグ防止用最大出現数
    /// <summary>
    /// Holds the same three entries as NORMAL_CRAB_PARAM and the mole lists, each in its own list
    /// instance.
    /// </summary>
    public static List<DropPerItem> BIG_CRAB_PARAM = new List<DropPerItem>()
    {
        new DropPerItem(759,ItemList.FLORISTSEEDSPRINGNORMAL,1),
        new DropPerItem(184,ItemList.FLORISTSEEDSPRINGGOOD,1),
        new DropPerItem(57,ItemList.FLORISTSEEDSPRINGBEST,1),
    };

    // 蝶
    public static float BUTTERFLY_APPER_RATE = 0.00555f; // 蝶出現確率

    // 蝶がロックしているタネ
    public static List<DropPerItem> NORMAL_BUTTERFLY_PARAM = new List<DropPerItem>()
    {
        new DropPerItem(253,ItemList.FLORISTSEEDSPRINGNORMAL,1),
        new DropPerItem(61,ItemList.FLORISTSEEDSPRINGGOOD,1),
        new DropPerItem(19,ItemList.FLORISTSEEDSPRINGBEST,1),
        new DropPerItem(380,ItemList.FLORISTSEEDSPRINGNORMAL,2),
        new DropPerItem(92,ItemList.FLORISTSEEDSPRINGGOOD,2),
        new DropPerItem(29,ItemList.FLORISTSEEDSPRINGBEST,2),
        new DropPerItem(759,ItemList.FLORISTSEEDSPRINGNORMAL,3),
        new DropPerItem(184,ItemList.FLORISTSEEDSPRINGGOOD,3),
        new DropPerItem(57,ItemList.FLORISTSEEDSPRINGBEST,3),
        new DropPerItem(380,ItemList.FLORISTSEEDSPRINGNORMAL,4),
        new DropPerItem(92,ItemList.FLORISTSEEDSPRINGGOOD,4),
        new DropPerItem(29,ItemList.FLORISTSEEDSPRINGBEST,4),
        new DropPerItem(253,ItemList.FLORISTSEEDSPRINGNORMAL,5),
        new DropPerItem(61,ItemList.FLORISTSEEDSPRINGGOOD,5),
        new DropPerItem(19,ItemList.FLORISTSEEDSPRINGBEST,5)
    };

    /// <summary>
    /// The butterfly table above has five groups keyed by last argument 1 to 5; their numbers add
    /// to 333, 501, 1000, 501 and 333 (for example 253+61+19 = 333), so group 3 is heaviest and the
    /// table is symmetric around it. Within each group the normal, good and best seeds keep nearly
    /// the same proportions, about 76%, 18% and 6%.
    /// </summary>
    public static int BUTTERFLY_APPER_SEED_COUNT = 10; // ここで設置したタネ回数だけ蝶の抽選回数が増える
    public static int MAX_BUTTERFLY_COUNT = 1; // 現在蝶が出現している数（これ以下なら出現可能）
    public static int MAX_BUTTERFLY_COUNT_IN_TERM = 7; // 記録リセットまで設定すると蝶が出現する数（これ以下なら出現可能）
    /// <summary>
    /// Only kept here: FlowerBedSettingsModel has no copy of this 144-minute term, so server
    /// parameters cannot change it.
    /// </summary>
    public static int BUTTERFLY_TERM_OF_MIN = 144; // （蝶出現を設定する上限）ログアウトしてから何分で記録リセットするか
    /// <summary>
    /// The model copies this default, but SetServerFlowerParameters never assigns it, so the
    /// 10-minute value stays in force after a server update.
    /// </summary>
    public static int BUTTERFLY_REAPPER_TIME = 10; // ここで設定した分（例では10分）前に蝶がビリビリした場合のみERISに送信する

    #endregion

    #region 花壇用アイテム情報


    /// <summary>
    /// One material slot of a finished good: a flower Variety and how many of it are needed. Every
    /// recipe in FLORIST_GOODS_MATERIAL has exactly four slots, with unused ones padded as
    /// VARIETY.NONE and Count 0. For example, the rose bouquet needs two roses plus three padding
    /// slots, and the picnic hamper is the only recipe that fills all four.
    /// </summary>
    public class GoodsMaterial
    {
        public VARIETY Variety { get; set; }
        /// <summary>
        /// Number of flowers of Variety needed; 0 appears only in padding slots.
        /// </summary>
        public int Count { get; set; }
    }
    /// <summary>
    /// 完成品
    /// </summary>
    public static Dictionary<ItemList, List<GoodsMaterial>> FLORIST_GOODS_MATERIAL = new Dictionary<ItemList, List<GoodsMaterial>>()
    {
        {ItemList.FLORISTCORONAL,new List<GoodsMaterial>() 
        {
            new GoodsMaterial(){Variety=VARIETY.FLORIST_PANSY,Count=2},
            new GoodsMaterial(){Variety=VARIETY.FLORIST_VIOLET,Count=2},
            new GoodsMaterial(){Variety=VARIETY.NONE,Count=0},
            new GoodsMaterial(){Variety=VARIETY.NONE,Count=0},
        } },
        {ItemList.FLORISTBOUQUET,new List<GoodsMaterial>()
        {
            new GoodsMaterial(){Variety=VARIETY.FLORIST_TULIP,Count=2},
            new GoodsMaterial(){Variety=VARIETY.FLORIST_SWEETPEA,Count=2},
            new GoodsMaterial(){Variety=VARIETY.NONE,Count=0},
            new GoodsMaterial(){Variety=VARIETY.NONE,Count=0},
        } },
        {ItemList.FLORISTFLOWERPICNICHAMPER,new List<GoodsMaterial>()
        {
            new GoodsMaterial(){Variety=VARIETY.FLORIST_NARCISSUS,Count=2},
            new GoodsMaterial(){Variety=VARIETY.FLORIST_PANSY,Count=2},
            new GoodsMaterial(){Variety=VARIETY.FLORIST_VIOLET,Count=2},
            new GoodsMaterial(){Variety=VARIETY.FLORIST_SWEETPEA,Count=2},
        } },
        {ItemList.FLORISTROSEBOUQUET,new List<GoodsMaterial>()
        {
            new GoodsMaterial(){Variety=VARIETY.FLORIST_ROSE,Count=2},
            new GoodsMaterial(){Variety=VARIETY.NONE,Count=0},
            new GoodsMaterial(){Variety=VARIETY.NONE,Count=0},
            new GoodsMaterial(){Variety=VARIETY.NONE,Count=0},
        } },
    };

    /// <summary>
    /// 花素材情報
    /// </summary>
    public class FlowerMaterial
    {
        /// <summary>
        /// Used by every FLOWER_MATERIAL entry; it only stores its arguments and does not check
        /// that Seed agrees with the rank.
        /// </summary>
        public FlowerMaterial(VARIETY v,RANK r,ItemList seed)
        {
            Variety = v;
            Rank = r;
            Seed = seed;
        }

        /// <summary>
        /// Same VARIETY enum as GoodsMaterial, so a material can be related to recipe slots through
        /// this value.
        /// </summary>
        public VARIETY Variety { get; set; }
        public RANK Rank { get; set; }
        /// <summary>
        /// Seed grade of this flower; these three seed items are also the keys of FLOWER_POP_RATE,
        /// whose inner tables each list the same 26 flowers. Each seed's weights favour its own
        /// flowers: for the best seed the five roses hold 300+4×2300 = 9500 of 10001, for the good
        /// seed tulips and narcissus hold 6×733+2×2200 = 8798 of 9998, and for the normal seed
        /// pansies, violets and sweet peas hold 5×607+8×758 = 9099 of 9997.
        /// </summary>
        public ItemList Seed { get; set; }
    }

    /// <summary>
    /// 花素材情報リスト
    /// </summary>
    public static Dictionary<ItemList, FlowerMaterial> FLOWER_MATERIAL = new Dictionary<ItemList, FlowerMaterial>()
    {
        { ItemList.FLORISTROSEBLUE, new FlowerMaterial(VARIETY.FLORIST_ROSE, RANK.RARE, ItemList.FLORISTSEEDSPRINGBEST) },
        { ItemList.FLORISTROSERED, new FlowerMaterial(VARIETY.FLORIST_ROSE, RANK.RARE, ItemList.FLORISTSEEDSPRINGBEST) },
        { ItemList.FLORISTROSEYELLOW, new FlowerMaterial(VARIETY.FLORIST_ROSE, RANK.RARE, ItemList.FLORISTSEEDSPRINGBEST) },
        { ItemList.FLORISTROSEWHITE, new FlowerMaterial(VARIETY.FLORIST_ROSE, RANK.RARE, ItemList.FLORISTSEEDSPRINGBEST) },
        { ItemList.FLORISTROSEPINK, new FlowerMaterial(VARIETY.FLORIST_ROSE, RANK.RARE, ItemList.FLORISTSEEDSPRINGBEST) },
        { ItemList.FLORISTTULIPRED, new FlowerMaterial(VARIETY.FLORIST_TULIP, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
        { ItemList.FLORISTTULIPPINK, new FlowerMaterial(VARIETY.FLORIST_TULIP, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
        { ItemList.FLORISTTULIPYELLOW, new FlowerMaterial(VARIETY.FLORIST_TULIP, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
        { ItemList.FLORISTTULIPORANGE, new FlowerMaterial(VARIETY.FLORIST_TULIP, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
        { ItemList.FLORISTTULIPWHITE, new FlowerMaterial(VARIETY.FLORIST_TULIP, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
        { ItemList.FLORISTTULIPPURPLE, new FlowerMaterial(VARIETY.FLORIST_TULIP, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
        { ItemList.FLORISTPANSYORANGE, new FlowerMaterial(VARIETY.FLORIST_PANSY, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
        { ItemList.FLORISTPANSYRED, new FlowerMaterial(VARIETY.FLORIST_PANSY, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
        { ItemList.FLORISTPANSYPURPLE, new FlowerMaterial(VARIETY.FLORIST_PANSY, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
        { ItemList.FLORISTPANSYYELLOW, new FlowerMaterial(VARIETY.FLORIST_PANSY, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
        { ItemList.FLORISTPANSYWHITE, new FlowerMaterial(VARIETY.FLORIST_PANSY, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
        { ItemList.FLORISTVIOLETPURPLE, new FlowerMaterial(VARIETY.FLORIST_VIOLET, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
        { ItemList.FLORISTVIOLETWHITE, new FlowerMaterial(VARIETY.FLORIST_VIOLET, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
        { ItemList.FLORISTVIOLETYELLOW, new FlowerMaterial(VARIETY.FLORIST_VIOLET, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
        { ItemList.FLORISTVIOLETBLUE, new FlowerMaterial(VARIETY.FLORIST_VIOLET, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
        { ItemList.FLORISTSWEETPEARED, new FlowerMaterial(VARIETY.FLORIST_SWEETPEA, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
        { ItemList.FLORISTSWEETPEAWHITE, new FlowerMaterial(VARIETY.FLORIST_SWEETPEA, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
        { ItemList.FLORISTSWEETPEAPINK, new FlowerMaterial(VARIETY.FLORIST_SWEETPEA, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
        { ItemList.FLORISTSWEETPEAPURPLE, new FlowerMaterial(VARIETY.FLORIST_SWEETPEA, RANK.NORMAL, ItemList.FLORISTSEEDSPRINGNORMAL) },
        { ItemList.FLORISTNARCISSUSWHITE, new FlowerMaterial(VARIETY.FLORIST_NARCISSUS, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) },
        { ItemList.FLORISTNARCISSUSYELLOW, new FlowerMaterial(VARIETY.FLORIST_NARCISSUS, RANK.HIGH_NORMAL, ItemList.FLORISTSEEDSPRINGGOOD) }
    };

    /// <summary>
    /// 花排出箇所状態別排出アイテム比率
    /// </summary>
    public static Dictionary<ItemList, Dictionary<ItemList, int>> FLOWER_POP_RATE = new Dictionary<ItemList, Dictionary<ItemList, int>>
    {
        { ItemList.FLORISTSEEDSPRINGNORMAL, new Dictionary<ItemList, int>()
            {
                {ItemList.FLORISTROSEBLUE,20},
                {ItemList.FLORISTROSERED,60},
                {ItemList.FLORISTROSEYELLOW,60},
                {ItemList.FLORISTROSEWHITE,60},
                {ItemList.FLORISTROSEPINK,60},
                {ItemList.FLORISTTULIPRED,53},
                {ItemList.FLORISTTULIPPINK,53},
                {ItemList.FLORISTTULIPYELLOW,53},
                {ItemList.FLORISTTULIPORANGE,53},
                {ItemList.FLORISTTULIPWHITE,53},
                {ItemList.FLORISTTULIPPURPLE,53},
                {ItemList.FLORISTPANSYORANGE,607},
                {ItemList.FLORISTPANSYRED,607},
                {ItemList.FLORISTPANSYPURPLE,607},
                {ItemList.FLORISTPANSYYELLOW,607},
                {ItemList.FLORISTPANSYWHITE,607},
                {ItemList.FLORISTVIOLETPURPLE,758},
                {ItemList.FLORISTVIOLETWHITE,758},
                {ItemList.FLORISTVIOLETYELLOW,758},
                {ItemList.FLORISTVIOLETBLUE,758},
                {ItemList.FLORISTSWEETPEARED,758},
                {ItemList.FLORISTSWEETPEAWHITE,758},
                {ItemList.FLORISTSWEETPEAPINK,758},
                {ItemList.FLORISTSWEETPEAPURPLE,758},
                {ItemList.FLORISTNARCISSUSWHITE,160},
                {ItemList.FLORISTNARCISSUSYELLOW,160}
            }
        },
        { ItemList.FLORISTSEEDSPRINGGOOD, new Dictionary<ItemList, int>()
            {
                {ItemList.FLORISTROSEBLUE,20},
                {ItemList.FLORISTROSERED,100},
                {ItemList.FLORISTROSEYELLOW,100},
                {ItemList.FLORISTROSEWHITE,100},
                {ItemList.FLORISTROSEPINK,100},
                {ItemList.FLORISTTULIPRED,733},
                {ItemList.FLORISTTULIPPINK,733},
                {ItemList.FLORISTTULIPYELLOW,733},
                {ItemList.FLORISTTULIPORANGE,733},
                {ItemList.FLORISTTULIPWHITE,733},
                {ItemList.FLORISTTULIPPURPLE,733},
                {ItemList.FLORISTPANSYORANGE,52},
                {ItemList.FLORISTPANSYRED,52},
                {ItemList.FLORISTPANSYPURPLE,52},
                {ItemList.FLORISTPANSYYELLOW,52},
                {ItemList.FLORISTPANSYWHITE,52},
                {ItemList.FLORISTVIOLETPURPLE,65},
                {ItemList.FLORISTVIOLETWHITE,65},
                {ItemList.FLORISTVIOLETYELLOW,65},
                {ItemList.FLORISTVIOLETBLUE,65},
                {ItemList.FLORISTSWEETPEARED,65},
                {ItemList.FLORISTSWEETPEAWHITE,65},
                {ItemList.FLORISTSWEETPEAPINK,65},
                {ItemList.FLORISTSWEETPEAPURPLE,65},
                {ItemList.FLORISTNARCISSUSWHITE,2200},
                {ItemList.FLORISTNARCISSUSYELLOW,2200}
            }
        },
        { ItemList.FLORISTSEEDSPRINGBEST, new Dictionary<ItemList, int>()
            {
                {ItemList.FLORISTROSEBLUE,300},
                {ItemList.FLORISTROSERED,2300},
                {ItemList.FLORISTROSEYELLOW,2300},
                {ItemList.FLORISTROSEWHITE,2300},
                {ItemList.FLORISTROSEPINK,2300},
                {ItemList.FLORISTTULIPRED,20},
                {ItemList.FLORISTTULIPPINK,20},
                {ItemList.FLORISTTULIPYELLOW,20},
                {ItemList.FLORISTTULIPORANGE,20},
                {ItemList.FLORISTTULIPWHITE,20},
                {ItemList.FLORISTTULIPPURPLE,20},
                {ItemList.FLORISTPANSYORANGE,17},
                {ItemList.FLORISTPANSYRED,17},
                {ItemList.FLORISTPANSYPURPLE,17},
                {ItemList.FLORISTPANSYYELLOW,17},
                {ItemList.FLORISTPANSYWHITE,17},
                {ItemList.FLORISTVIOLETPURPLE,22},
                {ItemList.FLORISTVIOLETWHITE,22},
                {ItemList.FLORISTVIOLETYELLOW,22},
                {ItemList.FLORISTVIOLETBLUE,22},
                {ItemList.FLORISTSWEETPEARED,22},
                {ItemList.FLORISTSWEETPEAWHITE,22},
                {ItemList.FLORISTSWEETPEAPINK,22},
                {ItemList.FLORISTSWEETPEAPURPLE,22},
                {ItemList.FLORISTNARCISSUSWHITE,60},
                {ItemList.FLORISTNARCISSUSYELLOW,60}
            }
        }
    };




    #endregion
}
