/*
 * Moves decoration items between the SEASON and NONSEASON shop types by writing ShopType into
 * GameController.sInstance.m_ItemList.Param, indexed by an ItemList enum value or an item id. The
 * new-year tables are fixed in the static constructor. The two campaign tables start empty and are
 * rebuilt from EventController item lists by the two Check methods, which then apply SEASON or
 * NONSEASON according to EventController's matching active flag. All state is static, so a table
 * built by one call persists for later calls.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CampaignDecoPartsController : MonoBehaviour {

    /// <summary>
    /// Holds every new-year item. NewYearDecoPartsToNonSeason uses the full set, while the set on
    /// the next line lists the items made SEASON again.
    /// </summary>
    private static HashSet<ItemList> newYearDecoPartsTable = new HashSet<ItemList>();
    private static HashSet<ItemList> newYearDecoPartsLeftTable = new HashSet<ItemList>();
    // while snoopy campaign
    private static HashSet<ItemList> snoopyDecoPartsTable = new HashSet<ItemList>();
    // while funassyi campaign
    private static HashSet<ItemList> funassyiDecopartsTable = new HashSet<ItemList>();

    /// <summary>
    /// Fills the new-year tables once, when the class is first used; the campaign tables stay empty
    /// until a Check call fills them.
    /// </summary>
    static CampaignDecoPartsController() {
        newYearDecoPartsTable.Add(ItemList.FUJISAN);
        newYearDecoPartsTable.Add(ItemList.SHRINE);
        newYearDecoPartsTable.Add(ItemList.TURRET2);
        newYearDecoPartsTable.Add(ItemList.KADOMATSU);
        newYearDecoPartsTable.Add(ItemList.STUFFEDSHEEP);
        newYearDecoPartsTable.Add(ItemList.MORTARANDMALLET2);
        newYearDecoPartsTable.Add(ItemList.REDANDWHITECURTAIN);
        newYearDecoPartsTable.Add(ItemList.KOTATSU);
        newYearDecoPartsTable.Add(ItemList.TATAMI);
        newYearDecoPartsTable.Add(ItemList.TATAMI2);
        newYearDecoPartsTable.Add(ItemList.ROUNDRICECAKE);

        newYearDecoPartsLeftTable.Add(ItemList.FUJISAN);
        newYearDecoPartsLeftTable.Add(ItemList.TATAMI);
        newYearDecoPartsLeftTable.Add(ItemList.TATAMI2);
    }

    /// <summary>
    /// Returns the stored set itself rather than a copy.
    /// </summary>
    public static HashSet<ItemList> SnoopyDecoPartsTable {
        get { return CampaignDecoPartsController.snoopyDecoPartsTable; }
    }

    public static HashSet<ItemList> FunassyiDecoPartsTable {
        get { return CampaignDecoPartsController.funassyiDecopartsTable; }
    }

    // for new year
    public static void NewYearDecoPartsToSeason() {
        // Only the three items in the left table become SEASON. Param must be indexed so that each
        // ItemList value equals its position.
        ItemListParam itemListParam = GameController.sInstance.m_ItemList;
        foreach (var item in newYearDecoPartsLeftTable) {
            Debug.Log("SEASON:" + item);
            itemListParam.Param[(int)item].ShopType = ShopType.SEASON;
        }
    }

    // for new year
    public static void NewYearDecoPartsToNonSeason() {
        ItemListParam itemListParam = GameController.sInstance.m_ItemList;
        foreach (var item in newYearDecoPartsTable) {
            Debug.Log("NONSEASON:" + item);
            itemListParam.Param[(int)item].ShopType = ShopType.NONSEASON;
        }
    }

    // for snoopy campaign
    public static void SnoopyDecoPartsToSeason() {
        ItemListParam itemListParam = GameController.sInstance.m_ItemList;
        foreach (var item in snoopyDecoPartsTable) {
            Debug.Log("SEASON:" + item);
            itemListParam.Param[(int)item].ShopType = ShopType.SEASON;
        }
    }

    // for snoopy campaign
    public static void SnoopyDecoPartsToNonSeason() {
        ItemListParam itemListParam = GameController.sInstance.m_ItemList;
        foreach (var item in snoopyDecoPartsTable) {
            Debug.Log("NONSEASON:" + item);
            itemListParam.Param[(int)item].ShopType = ShopType.NONSEASON;
        }
    }

    // for funassyi campaign
    public static void FunassyiDecoPartsToSeason() {
        ItemListParam itemListParam = GameController.sInstance.m_ItemList;
        foreach (var item in funassyiDecopartsTable) {
            Debug.Log("SEASON:" + item);
            itemListParam.Param[(int)item].ShopType = ShopType.SEASON;
        }
    }

    // for funassyi campaign
    public static void FunassyiDecoPartsToNonSeason() {
        ItemListParam itemListParam = GameController.sInstance.m_ItemList;
        foreach (var item in funassyiDecopartsTable) {
            Debug.Log("NONSEASON:" + item);
            itemListParam.Param[(int)item].ShopType = ShopType.NONSEASON;
        }
    }

    /// <summary>
    /// itemId is used directly as the Param index.
    /// </summary>
    public static void ShopDecoPartsUpdate(int itemId, bool isSeason) {
        ItemListParam itemListParam = GameController.sInstance.m_ItemList;
        if (isSeason) {
            Debug.Log("SEASON:" + itemId);
            itemListParam.Param[itemId].ShopType = ShopType.SEASON;
        } else {
            Debug.Log("NONSEASON:" + itemId);
            itemListParam.Param[itemId].ShopType = ShopType.NONSEASON;
        }
    }

    public static void SaveDataCheck() {
    }

    /// <summary>
    /// Returns early when there is no event list and nothing was built before. A present list
    /// replaces the table; a null list reapplies the previous table. The table is then set to
    /// SEASON or NONSEASON according to the active flag.
    /// </summary>
    public static void CheckSnoopyDecoparts() {
        if (EventController.SNOOPY_DECOPARTS_ITEM_LIST == null && snoopyDecoPartsTable.Count == 0) {
            return;
        }

        if (EventController.SNOOPY_DECOPARTS_ITEM_LIST != null) {
            ItemListParam itemListParam = GameController.sInstance.m_ItemList;
            snoopyDecoPartsTable = new HashSet<ItemList>();
            foreach (CampaignDecoPartsModel model in EventController.SNOOPY_DECOPARTS_ITEM_LIST) {
                // Selects every Param entry whose ObjectId matches the model id and collects its
                // ObjectName; the HashSet collapses duplicates.
                foreach (var item in from c in itemListParam.Param where c.ObjectId == model.id select c.ObjectName) {
                    Debug.Log("item:" + item);
                    snoopyDecoPartsTable.Add(item);
                }
            }
        }

        Debug.Log("EventController.IS_ACTIVE_SNOOPY_DECOPARTS:" + EventController.IS_ACTIVE_SNOOPY_DECOPARTS);

        if (EventController.IS_ACTIVE_SNOOPY_DECOPARTS) {
            SnoopyDecoPartsToSeason();
        } else {
            SnoopyDecoPartsToNonSeason();
        }
    }

    /// <summary>
    /// Same flow as the check above, using EventController's second item list and active flag and
    /// the second campaign table.
    /// </summary>
    public static void CheckFunassyiDecoparts() {
        if (EventController.FUNASSYI_DECOPARTS_ITEM_LIST == null && funassyiDecopartsTable.Count == 0) {
            return;
        }

        if (EventController.FUNASSYI_DECOPARTS_ITEM_LIST != null) {
            ItemListParam itemListParam = GameController.sInstance.m_ItemList;
            funassyiDecopartsTable = new HashSet<ItemList>();
            foreach (CampaignDecoPartsModel model in EventController.FUNASSYI_DECOPARTS_ITEM_LIST) {
                foreach (var item in from c in itemListParam.Param where c.ObjectId == model.id select c.ObjectName) {
                    Debug.Log("item:" + item);
                    funassyiDecopartsTable.Add(item);
                }
            }
        }

        Debug.Log("EventController.IS_ACTIVE_FUNASSYI_DECOPARTS:" + EventController.IS_ACTIVE_FUNASSYI_DECOPARTS);

        if (EventController.IS_ACTIVE_FUNASSYI_DECOPARTS) {
            FunassyiDecoPartsToSeason();
        } else {
            FunassyiDecoPartsToNonSeason();
        }
    }
}
