/*
 * Tracks the shop's experience and level in two parallel tracks, and counts items the player has
 * yet to obtain. The real track is totalExperience, shopLevel and maxShopLevel. The display track
 * is the dummy fields, which AddDummyShopExperience advances on its own and which raises the
 * level-up callback. A level is found by subtracting the per-level requirements from param in
 * turn. Every static method goes through sInstance, which Awake sets, so Awake must run before any
 * static call. Initialize loads saved values and then _Reset copies the real track into the dummy
 * fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class ShopLevelController : MonoBehaviour
{
    //----------------------------------------------
    // 定数
    // ---------------------------------------------
    public const int MAX_LEVEL_EXPERIENCE = -1;

    /*---------*/
    /* メンバ  */
    /*---------*/

    // レベル設定パラメータ
    [SerializeField] private ShopLevelParam param;
    // レベル
    private int shopLevel;
    /// <summary>
    /// Display-side copies of level and experience. They may run ahead of the real values until
    /// _SetExperience or _Reset pulls them back; dummyMaxShopLevel keeps the highest dummy level
    /// ever reached.
    /// </summary>
    private int dummyShopLevel;
    private int dummyMaxShopLevel;
    private int dummyTotalExperience;

    // 最大のレベル
    private int maxShopLevel;

    // 経験値
    private int totalExperience;

    // 獲得待ちアイテムと数
    private Dictionary<ItemList, int> yetCountItems = new Dictionary<ItemList, int>();
    // 開放してるか
    private bool opened = false;

    //--------------------
    // シングルトン.
    //--------------------
    private static ShopLevelController sInstance;



    //--------------------
    // Public Static Interface.
    //--------------------
    public static string GetRankTitleKeyString()
    {
        int level = GetDummyShopLevel();
        // The key is one-based: dummy level 0 gives "RANKTITLE1", and an unopened shop (level -1)
        // gives "RANKTITLE0".
        string key = "RANKTITLE" + (level + 1).ToString();
        return key;
    }

    // 表示上の店レベル上限
    public static int GetLimitLevel()
    {
        return sInstance.param.GetLimitLevel();
    }

    // 獲得できなかったアイテムの追加
    public static void AddYetCountItem(ItemList key,int n=1)
    {
        // Counts accumulate per item, so adding n=2 to an existing count of 3 stores 5.
        Dictionary<ItemList, int> dic = sInstance.yetCountItems;

        int value;
        if (!dic.TryGetValue(key,out value)) {
            dic.Add(key,n);
        } else {
            dic[key] = value + n;
        }
    }

    public static Dictionary<ItemList,int> GetYetCountItems()
    {
        // Returns the live dictionary itself, so changes made by the caller also change the
        // controller's own counts.
        return sInstance.yetCountItems;
    }

    // 未獲得アイテムの減少
    // @retval true : アイテムを減らした.
    // @retval false : アイテムがなかった.
    public static bool DecrimentIfYetCount(ItemList key)
    {
        Dictionary<ItemList, int> dic = sInstance.yetCountItems;

        int value;
        if (!dic.TryGetValue(key, out value))
        {
            return false;
        }
        // The entry is removed once its count drops to zero or below, so a stored item always has
        // a positive count unless a non-positive n was added.
        value = value - 1;
        if (value <= 0) {
            dic.Remove(key);
        }else{
            dic[key] = value;
        }
        return true;
    }

    // 店の経験値増加ポイント.
    public static int GetExperiencePointByItem(ItemList item)
    {
        ItemListParam.InnerClass[] items = GameController.sInstance.m_ItemList.Param;
        // The enum value is used directly as an index into the item parameter table; out-of-range
        // values give 0 points instead of throwing.
        int index = (int)item;
        if (index < 0 || items.Length <= index) return 0;
        return (int)items[index].ShopExperiencePoint;
    }

    // 加算
    public static void AddDummyShopExperience(int point)
    {
        Debug.Log("adddummy:" + point);
        sInstance._AddDummyShopExperience(point);
    }
    public static void AddShopExperience(int point)
    {
        // The total is raised before _SetExperience gets it, so there pullExp is zero and only
        // shopLevel and maxShopLevel are recomputed; the dummy track is not advanced here.
        sInstance.totalExperience += point;
        sInstance._SetExperience(sInstance.totalExperience);
    }

    // レベルアップ演出用, レベルアップしたときに呼び出されます.
    private static void _OnDummyLevelUp(int level)
    {
        TutorialController.OnLevelUp();
    }



    // アクセス
    public static int GetShopLevel()
    {
        // -1 marks a shop that is not opened yet; callers that index by level must check for it
        // first.
        return sInstance.opened ? sInstance.shopLevel : -1;
    }
    public static int GetDummyShopLevel()
    {
        return sInstance.opened ? sInstance.dummyShopLevel : -1;
    }
    public static int GetRemainExperienceToNextLevel()
    {
        // Works from the dummy track; -1 means the dummy level is at the limit from param.
        if (sInstance.dummyShopLevel == sInstance.param.GetLimitLevel()){
            return -1;
        }
        return sInstance._GetRemainExperience(sInstance.dummyShopLevel, sInstance.dummyTotalExperience);
    }
    public static int GetDummyTotalExperience()
    {
        return sInstance.dummyTotalExperience;
    }

    public static int GetMaxShopLevel()
    {
        // Returns the highest dummy level, not maxShopLevel.
        return sInstance.dummyMaxShopLevel;
    }
    public static int GetTotalExpByOrder()
    {
        return sInstance.totalExperience;
    }

    // 開放してるか取得.
    public static bool IsOpened()
    {
        return sInstance.opened;
    }

    // 初期化.
    public static void Initialize(int maxLevel, bool opened, int totalExp,
         Dictionary<int, int> yetCount, Dictionary<string, int> yetCount2)
    {
        sInstance.maxShopLevel = maxLevel;
        sInstance.totalExperience = totalExp;
        // レベル２がアンロック条件
        sInstance.opened = opened || !(PlayerController.GetLevel() < 3);
        sInstance.yetCountItems = new Dictionary<ItemList, int>();

        // 初期にセーブされていたValueあり
        if (yetCount != null && yetCount.Count > 0)
        {
            // Integer keys are cast straight to ItemList. This set takes precedence: yetCount2 is
            // read only when yetCount is null or empty.
            foreach (KeyValuePair<int, int> p in yetCount)
            {
                sInstance.yetCountItems.Add((ItemList)p.Key, p.Value);
            }
        }else if(yetCount2 != null && yetCount2.Count > 0)
        {
            foreach (KeyValuePair<string, int> p in yetCount2)
            {
                try
                {
                    // String keys are item names parsed back into the enum. A name that doesn't
                    // parse, or a duplicate that makes Add throw, is skipped by the catch.
                    ItemList key = (ItemList)Enum.Parse(typeof(ItemList), p.Key);
                    sInstance.yetCountItems.Add(key, p.Value);
                }
                catch (Exception)
                {
                    // 判定できないキーなら無効で終わり
                }
            }
        }

        // _Reset must follow the field assignments so that the dummy track starts from the loaded
        // real values.
        sInstance._Reset();
        OrderShopPositionManager.sInstance.SetShop(true);
    }

    public static void Initialize()
    {
        // Fresh start: level 0, not opened, no pending items, with the starting experience summed
        // from the objects on the map.
        Initialize(0, false,
            sInstance._CalculateExperiencePointByMap(),
            new Dictionary<int, int>(), new Dictionary<string, int>());
    }

    public static void Open()
    {
        sInstance.opened = true;
    }

    public static int GetExperience()
    {
        return sInstance._GetExperience();
    }
    public static int GetNextLevelExperience()
    {
        return sInstance.param.GetNeedLevelUpExperience(sInstance.shopLevel);
    }
    public static float GetExperiencePersent()
    {
        // Progress inside the current real level, for example 15 of the 20 needed gives 0.75,
        // clamped to 0..1.
        return Mathf.Clamp01((float)GetExperience() / GetNextLevelExperience());
    }

    private int _GetExperience()
    {
        // Subtracts the requirements of every level already passed. For example, with needs [10,
        // 20], a total of 25 and level 1, it returns 25 - 10 = 15.
        int e = totalExperience;
        for(int i = 0; i < shopLevel ; i++)
        {
            e -= param.GetNeedLevelUpExperience(i);
        }
        return e;
    }

    //----------------------------------------------
    // 店経験値関連
    //----------------------------------------------
    private void _AddDummyShopExperience( int point )
    {
        dummyTotalExperience += point;
        int nextLevel = _GetLevelByTotalExperience(dummyTotalExperience);
        // Nothing more changes while the dummy level stays the same.
        if (dummyShopLevel == nextLevel) return;

        int oldMax = dummyMaxShopLevel;
        // The dummy level can drop when point is negative, but dummyMaxShopLevel only grows.
        dummyMaxShopLevel = Mathf.Max(dummyMaxShopLevel, nextLevel);
        dummyShopLevel = nextLevel;
        
        // The callback fires only when the new level is above every earlier dummy level, so
        // falling back and regaining a level does not fire it again.
        if (nextLevel > oldMax)
        {
            _OnDummyLevelUp(nextLevel);
        }
    }

    private int _GetLevelByTotalExperience(int e)
    {
        int i = 0;
        // Subtracts each level's requirement until the rest is short. For example, with needs [10,
        // 20] and e = 25: 25 ≥ 10 leaves 15, and 15 < 20 returns 1. If every requirement is met,
        // the result is the limit level.
        for (; i < param.GetLimitLevel(); i++)
        {
            var need = param.GetNeedLevelUpExperience(i);
            if (e < need)
            {
                return i;
            }
            e -= need;
        }
        return i;
    }

    // 次レベルに必要な経験値を獲得
    private int _GetRemainExperience(int level, int total)
    {
        if (level == param.GetLimitLevel()){
            return MAX_LEVEL_EXPERIENCE;
        }
        // Sums the requirements up to and including level, then negates the rest. For example,
        // with needs [10, 20], level 1 and a total of 25: 25 - 10 - 20 = -5, which returns 5.
        for(int i = 0; i <= level; i++)
        {
            var need = param.GetNeedLevelUpExperience(i);
            total -= need;
        }
        return -total;
    }

    private void _SetExperience(int e)
    {
        // pullExp is the change from the previously stored total; it must be computed before the
        // field is overwritten.
        var pullExp = e - totalExperience;
        totalExperience = e;
        if (shopLevel >= 0)
        {
            shopLevel = _GetLevelByTotalExperience(totalExperience);
            maxShopLevel = Mathf.Max(maxShopLevel, shopLevel);
        }
        // Only a lower total reaches the dummy track, which is reduced by the same amount; a gain
        // is left for AddDummyShopExperience.
        if(pullExp < 0) { dummyTotalExperience += pullExp; }
    }

    // 店経験値の取得.
    private int _CalculateExperiencePointByMap()
    {
        int totalExp = 0;
        // MapGrid情報クラス
        foreach ( MapGridController Grid in MapController.m_MapGrid ){
            // Each grid's object type is read as an ItemList and scored through
            // GetExperiencePointByItem.
            int itemType = Grid.m_ObjectType;
            totalExp += GetExperiencePointByItem((ItemList)itemType);
        }
        return totalExp;
    }

    private void _Reset()
    {
        // Called with the current total, so pullExp is zero; this only recomputes shopLevel and
        // maxShopLevel before they are copied into the dummy fields.
        _SetExperience(totalExperience);
        dummyTotalExperience = totalExperience;
        dummyMaxShopLevel = maxShopLevel;
        dummyShopLevel = shopLevel;
    }

    public static void DebugAddShopLevel()
    {
        AddShopLevel();
    }



    public static void AddShopLevel()
    {
        // The amount comes from the dummy track and is then applied to both tracks, so each one
        // reaches the next level boundary.
        int remainExp = GetRemainExperienceToNextLevel();
        AddShopExperience(remainExp);
        AddDummyShopExperience(remainExp);

        // 実績
        AchievementController.sInstance.Overwrite("EXTEND_SHOP_HOUSE", GetShopLevel());
    }


    //=========================
    // unity method
    //=========================
    private void Awake()
    {
        // Sets the singleton that every static method relies on.
        sInstance = this;
    }
    
}
