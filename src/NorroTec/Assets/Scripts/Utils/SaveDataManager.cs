/*
 * Saves and restores the whole game state as one JSON string in Unity PlayerPrefs, and sends
 * copies of it to a server. CreateSaveDataModel walks the live controllers and scene boxes of
 * placed objects to build a SaveDataModel. Save hands that model to write, which stores it under
 * SAVE_DATA_KEY. Load reads it back, pushes each section into the same controllers, and sets
 * LoadFinishFlag only after the full pass. Default writes a starting model in the same shape, and
 * Backup keeps a second copy under BACKUP_SAVE_DATA_KEY and uploads it; SetDirty copies that
 * backup over the main save. While FriendIslandController.In() is true, backups are skipped and
 * Save and Load use friend island data instead of the main key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using Nyanko;


/// <summary>
/// Every member except the empty constructor and Start is static, so callers use the class without
/// an instance. The model layout must stay in step across CreateSaveDataModel, Default and Load:
/// several sections are comma-joined strings that Load reads by field position.
/// </summary>
public class SaveDataManager
    : MonoBehaviour
{
    public SaveDataManager()
    {
    }

    /// <summary>
    /// 読み込み終了フラグ
    /// </summary>
    public static bool LoadFinishFlag = false;

    /// <summary>
    /// Only the last line of Load sets this to true, and nothing in this class sets it back to
    /// false. If Load throws earlier on an unguarded parse, the flag stays false.
    /// </summary>
    public static bool GetLoadFinishFlag()
    {
        return LoadFinishFlag;
    }

    #region const

    private const string PATH = "savedata.txt";

    /// <summary>
    /// セーブデータのキー
    /// </summary>
    public const string SAVE_DATA_KEY = "savedata";
    /// <summary>
    /// バックアップデータキー
    /// </summary>
    public const string BACKUP_SAVE_DATA_KEY = "savedata_backup";

    #endregion

    #region public method

    /// <summary>
    /// セーブデータ上書き
    /// </summary>
    public static void SetDirty()
    {
        // Replaces the main save with the JSON last stored by Backup and flushes PlayerPrefs at
        // once, so the next read or Load sees that backup.
        PlayerPrefs.SetString(SAVE_DATA_KEY, PlayerPrefs.GetString(BACKUP_SAVE_DATA_KEY));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// バックアップ
    /// </summary>
    /// <param name="jsonData">json</param>
    public static void Backup(string jsonData, Action<bool> onFinished = null, bool nonseed = false)
    {
        // On a friend's island nothing is stored locally or uploaded, but the callback still
        // reports success so the caller carries on.
        if (FriendIslandController.In())
        {
            if (onFinished != null)
            {
                onFinished(true);
            }
            return;
        }
        //ローカルにJSON文字列を保存する
        PlayerPrefs.SetString(BACKUP_SAVE_DATA_KEY, jsonData);
        // The flush runs before any upload starts, so the local backup is on disk even if the
        // server call later fails.
        PlayerPrefs.Save();

        Debug.Log(jsonData);

        // The default path asks the server for a seed and signs the JSON with it. With nonseed,
        // the JSON is sent in one step with an empty hash and mode 1.
        if (nonseed)
        {
            //サーバーにJSON文字列を保存する
            _BackupToServerNonSeed(jsonData, onFinished);
        }
        else
        {
            //サーバーにJSON文字列を保存する
            _BackupToServer(jsonData, onFinished);
        }
    }

    /// <summary>
    /// セーブデータゲット
    /// </summary>
    /// <returns>セーブデータ</returns>
    public static string GetSaveData()
    {
        // Returns the raw JSON string under the main key without deserializing it; read is the
        // typed counterpart.
        string saveData = PlayerPrefs.GetString(SAVE_DATA_KEY);

        return saveData;
    }

    #endregion

    #region private method

    /// <summary>
    /// サーバーにBackupを保存する
    /// </summary>
    /// <param name="jsonData"></param>
    private static void _BackupToServer(string jsonData, Action<bool> onFinished)
    {
        if (FriendIslandController.In())
        {
            if (onFinished != null)
            {
                onFinished(true);
            }
            return;
        }
        // Two-step upload. SaveBackupPre's success callback joins the returned seed to the JSON as
        // "seed:json", hashes it, and sends the JSON with that hash and mode 0. Its failure
        // callback reports false without uploading, and the local copy that Backup already wrote
        // stays in place.
        WebRequest.sInstance.SaveBackupPre(result =>
        {
            string seed = result.seed;
            // For example, seed "abc" and JSON "{...}" hash the UTF-8 bytes of the string
            // "abc:{...}".
            string hash = GetSHA512(seed + ":" + jsonData);

            WebRequest.sInstance.SaveBackup(jsonData, hash, 0);

            // Success is reported right after SaveBackup is called; this callback does not wait on
            // any result from SaveBackup itself.
            if (onFinished != null)
            {
                onFinished(true);
            }
            return;
        },
        () =>
        {
            if (onFinished != null)
            {
                onFinished(false);
            }
            return;
        });
    }

    private static void _BackupToServerNonSeed(string jsonData, Action<bool> onFinished)
    {
        if (FriendIslandController.In())
        {
            if (onFinished != null)
            {
                onFinished(true);
            }
            return;
        }
        // Unlike the seeded path, no server round trip comes first: an empty hash goes out with
        // mode 1 and success is reported right after the call.
        string hash = string.Empty;
        WebRequest.sInstance.SaveBackup(jsonData, hash, 1);

        if (onFinished != null)
        {
            onFinished(true);
        }
    }

    /// <summary>
    /// 文字列からSHA512ハッシュ値を求める
    /// </summary>
    /// <param name="str">元文字列</param>
    /// <returns>SHA512ハッシュ値</returns>
    private static string GetSHA512(string str)
    {
        // Hashes the UTF-8 bytes with SHA-512, giving 64 bytes, which the loop turns into 128
        // lowercase hex characters, two per byte. For example, byte 0x0A becomes "0a" and 0xFF
        // becomes "ff".
        System.Text.UTF8Encoding oEncoding = new System.Text.UTF8Encoding();

        //文字列をbyte型配列に変換する
        byte[] bytes;
        byte[] srcBytes = oEncoding.GetBytes(str);

        //SHA512Managedオブジェクトを作成する
        System.Security.Cryptography.SHA512Managed sha512 =
            new System.Security.Cryptography.SHA512Managed();

        //ハッシュ値を求める
        bytes = sha512.ComputeHash(srcBytes);

        string hashString = string.Empty;

        foreach (byte b in bytes)
        {
            // The x2 format pads each byte to two digits, so the string length is always twice the
            // hash length.
            hashString += string.Format("{0:x2}", b);
        }

        return hashString;
    }

    void Start()
    {

    }

    #endregion

    /// <summary>
    /// 保存
    /// </summary>
    /// <param name="data">データ</param>
    public static void write(SaveDataModel data)
    {
        // Only sets the PlayerPrefs string and does not call PlayerPrefs.Save. The data reaches
        // disk on a later PlayerPrefs.Save, as in SetDirty or Backup, or when Unity flushes prefs
        // on quit.
        string json = JSONSerializer.Serialize(data);

        PlayerPrefs.SetString(SAVE_DATA_KEY, json);
    }

    /// <summary>
    /// 読み込み
    /// </summary>
    /// <returns>データ</returns>
    public static SaveDataModel read()
    {
        // Reads the same key that write sets; the empty-string default is used only when nothing
        // is stored yet.
        string json = PlayerPrefs.GetString(SAVE_DATA_KEY, string.Empty);

        return JSONSerializer.Deserialize<SaveDataModel>(json);
    }

    public static void DebugMethod()
    {
        // Round-trip check: writes a minimal model with a fixed test user, reads it back and logs
        // the user fields. The write replaces whatever save is stored under the main key.
        SaveDataModel data = new SaveDataModel();
        UserModel user = new UserModel();
        MapModel map = new MapModel();
        OrderShopModel ordershop = new OrderShopModel();
        AkindoShopModel akindoshop = new AkindoShopModel();

        user.id = 1;
        user.lv = 1;
        user.money = 100;
        user.name = "TEST";

        data.user = user;
        data.map = map;
        data.ordershop = ordershop;
        data.akindoshop = akindoshop;
        data.version = Property.SAVE_DATA_VERSION;

        write(data);

        SaveDataModel data2 = read();
        Debug.Log("USERID : " + data2.user.id);
        Debug.Log("USERLV : " + data2.user.lv);
        Debug.Log("USERNAME : " + data2.user.name);
        Debug.Log("USERMONEY : " + data2.user.money);
    }

    public static MapGridsSaveData CreateGridSaveData()
    {
        // Encodes the live map as parallel lists. Each kept grid adds its map id to
        // mapIdAndExtended, negated when the grid is not extended, and its object type at the same
        // index to type. For example, extended grid 12 of type 5 adds 12 and 5, while the same
        // grid unextended adds -12 and 5. Load recovers the flag as 0 < value and the id with
        // Mathf.Abs.
        MapGridsSaveData mapgrid2 = new MapGridsSaveData();
        for (int i = 0; i < MapController.m_MapGrid.Length; i++)
        {
            MapGridController m_MapGrid = MapController.m_MapGrid[i];
            int type = m_MapGrid.m_ObjectType;
            int id = m_MapGrid.m_MapId;
            bool extended = m_MapGrid.m_IsExtended;

            // Empty grids (-1) and RESERVE_REMOVED are dropped. Other negative types are kept only
            // when MAP_ID.IsKeepOut accepts them, and any other non-negative type is kept.
            if (type == -1
                || type == MAP_ID.RESERVE_REMOVED)
            {
                continue;
            }

            if (type < 0)
            {
                if (!MAP_ID.IsKeepOut(type))
                {
                    continue;
                }
            }

            mapgrid2.mapIdAndExtended.Add(extended ? id : -id);
            mapgrid2.type.Add(type);
        }
        // Tiles get their own pass into tilemapIdAndExtended and tiletype with the same sign
        // encoding, skipping only -1. Both passes append in array order; Load's pass that marks
        // unlisted grids expects mapIdAndExtended in that ascending order.
        for (int i = 0; i < MapController.m_MapGrid.Length; i++)
        {
            MapGridController m_MapGrid = MapController.m_MapGrid[i];
            int tileType = m_MapGrid.m_TileType;
            int id = m_MapGrid.m_MapId;
            bool extended = m_MapGrid.m_IsExtended;

            if (tileType == -1)
            {
                continue;
            }

            mapgrid2.tilemapIdAndExtended.Add(extended ? id : -id);
            mapgrid2.tiletype.Add(tileType);
        }
        return mapgrid2;
    }

    /// <summary>
    /// セーブデータ作成（※時間以外）
    /// </summary>
    /// <returns></returns>
    public static SaveDataModel CreateSaveDataModel()
    {
        // Collects every section from live controllers and scene boxes into fresh model objects
        // and assigns them to data at the end. Nothing is stored here; Save passes the result to
        // write. Times are kept as strings, which Load turns back with long.Parse.
        ItemListParam itemListParam = GameController.sInstance.m_ItemList;
        SaveDataModel data = new SaveDataModel();
        UserModel user = new UserModel();
        MapModel map = new MapModel();
        OrderShopModel ordershop = new OrderShopModel();
        AkindoShopModel akindoshop = new AkindoShopModel();
        FieldModel field = new FieldModel();
        FlowerBedModel flowerBed = new FlowerBedModel();
        AnimalModel animal = new AnimalModel();
        AnimalShedModel animalShed = new AnimalShedModel();
        FacilityModel facility = new FacilityModel();
        TreeModel tree = new TreeModel();
        ObjectModel obj = new ObjectModel();
        RockStarModel rockstar = new RockStarModel();
        PresentModel present = new PresentModel();
        NewsModel news = new NewsModel();
        FishingModel fishing = new FishingModel();
        EventCurrencyModel eventCurrency = new EventCurrencyModel();
        FlowerPointEventSaveModel flowerPointEvent = new FlowerPointEventSaveModel();
        ExplorerModel explorer = new ExplorerModel();

        //UserModel
        user.id = PlayerController.GetUserId();
        user.lv = PlayerController.GetLevel();
        user.money = PlayerController.GetMoney();
        user.all_use_money = PlayerController.GetAllUseMoney();
        user.all_get_money = PlayerController.GetAllGetMoney();
        user.money = PlayerController.GetMoney();
        user.name = string.Empty;
        user.exp = PlayerController.GetExperience();
        user.next_exp = PlayerController.GetNextLevelExperience();
        user.all_cat = PlayerController.GetAllCatCount();
        // itemcount keeps its model-defined length. Each slot that has a matching entry in
        // m_ItemList holds the count for the item at that index, and slots past the item list keep
        // their default.
        for (int i = 0; i < user.itemcount.Length; i++)
        {
            if (0 <= i && i < itemListParam.Param.Length)
            {
                user.itemcount[i] = PlayerController.GetItemCount(itemListParam.Param[i].ObjectName);
            }
        }
        user.delta_time = GameController.sInstance.m_DeltaTime.ToString();
        user.starrock_create_time = GameController.GetStarRockTime().ToString();

        //MapModel
        map.grid = new MapGridController[0];

        // The legacy grid array stays empty, which makes Load skip its MapGridController[] branch
        // and rebuild the map from grid2.
        map.grid2 = CreateGridSaveData();

        //ObjectModel
        obj.object_turn = new List<int>();
        // Only objects with TurnFlag set are recorded. Those carrying a DecoPartTile go to
        // tile_turn and the rest to object_turn, matching the two turn sets Load hands to
        // PlayerController.
        foreach (var v in ObjectManager.m_AllObject)
        {
            if (v != null)
            {
                DecoPartTile decopart = v.GetComponent<DecoPartTile>();
                if (v.TurnFlag && decopart == null)
                {
                    obj.object_turn.Add(v.m_MapId);
                }
                else if (v.TurnFlag && decopart != null)
                {
                    obj.tile_turn.Add(v.m_MapId);
                }
            }
        }

        //拡張エリアフラグを追加  
        map.extend_area = ExtendFieldManager.m_ExtendedFieldIds;
        // One extend start time is stored per kanban, in list order. Load restores them by the
        // same index, and its offset fix treats slots 0/1, 2/3 and 4/5 as belonging to the area
        // groups that start at 0, 10 and 20.
        for (int i = 0; i < MapController.sInstance.m_KanbanList.Length; i++)
        {
            map.extend_time.Add(MapController.sInstance.m_KanbanList[i].GetExtendStartTime().ToString());
        }
        map.extend_bridge_time = MapController.sInstance.m_BrokenBridge.GetExtendStartTime().ToString();
        map.extend_staircase_time = MapController.sInstance.m_BrokenStaircase.GetExtendStartTime().ToString();

        //OrderShopModel
        ordershop.max_shop_lv = ShopLevelController.GetMaxShopLevel();
        ordershop.shop_exp = ShopLevelController.GetTotalExpByOrder();
        ordershop.opened = ShopLevelController.IsOpened();
        var tmpDict = new Dictionary<string, int>();
        foreach (var item in ShopLevelController.GetYetCountItems())
        {
            // Keys are turned into strings so the dictionary survives the JSON round trip; Load
            // passes yet_count_item2 to ShopLevelController.Initialize.
            tmpDict.Add(item.Key.ToString(), item.Value);
        }
        ordershop.yet_count_item2 = tmpDict;
        ordershop.special_order_visit_date = PlayerController.GetSpecialOrderVisitDate().ToString();
        ordershop.wait_time_list = ShopLineManager.sInstance.m_CatWaitTimeList.Select(i => i.ToString()).ToList();
        // Each funa wait pair is split into two string lists, keys in wft and values in wfm, at
        // matching indexes; Load zips them back into pairs by index.
        ordershop.wft = ShopLineManager.sInstance.m_FunaWaitTimeList.Select(i => i.Key.ToString()).ToList();
        ordershop.wfm = ShopLineManager.sInstance.m_FunaWaitTimeList.Select(i => i.Value.ToString()).ToList();
        List<OrderShopModel.VisitorData> visitor_data = new List<OrderShopModel.VisitorData>();
        foreach (GameObject i in ShopLineManager.sInstance.m_VisitCats)
        {
            visitor_data.Add(i.GetComponent<OrderShopCatManager>().GetSaveData());
        }
        ordershop.visitor_data = visitor_data;
        List<OrderShopModel.Funa> funa = new List<OrderShopModel.Funa>();
        foreach (GameObject i in ShopLineManager.sInstance.m_VisitFunas)
        {
            OrderShopFunassyiManager f = i.GetComponent<OrderShopFunassyiManager>();
            // Funa objects without an OrderShopFunassyiManager are left out.
            if (f != null)
            {
                funa.Add(f.GetSaveData());
            }
        }
        ordershop.funa = funa;

        //AkindoShopModel
        akindoshop.box_item_list = null;
        // Both older box formats are nulled and only box_item_list3, keyed by the ItemList name,
        // is written. Load tries the older formats first and falls through to this one when they
        // are null or empty.
        akindoshop.box_item_list2 = null;
        var tmpBoxDict = new Dictionary<string, int>();
        foreach (var item in PlayerController.GetBox())
        {
            tmpBoxDict.Add(item.Key.ToString(), item.Value);
        }
        akindoshop.box_item_list3 = tmpBoxDict;
        akindoshop.unlocked_shop_item_list = new List<int>();
        foreach (ItemList unlockedItem in PlayerController.GetUnlockedShopLineItemList())
        {
            akindoshop.unlocked_shop_item_list.Add((int)unlockedItem);
        }
        akindoshop.new_shop_item_list = new List<int>();
        foreach (ItemList newItem in PlayerController.GetNewShopItemList())
        {
            akindoshop.new_shop_item_list.Add((int)newItem);
        }

        //FieldModel
        field.map_id = new List<int>();
        field.time = new List<string>();
        field.item = new List<int>();
        // Only children carrying both ObjectManager and FieldManager are saved. The three lists
        // stay index-aligned: entry i of map_id, time and item describes the same field.
        foreach (Transform child in GameController.sInstance.m_FieldBox.transform)
        {
            ObjectManager thisObj = child.GetComponent<ObjectManager>();
            FieldManager fieldManager = child.GetComponent<FieldManager>();
            if (thisObj != null && fieldManager != null)
            {
                //MapID
                field.map_id.Add(thisObj.m_MapId);
                //時間を保存しします
                field.time.Add(fieldManager.m_PlantTime.ToString());
                //栽培中の草花を保存します
                field.item.Add((int)fieldManager.m_GrowItem);
            }
        }

        //FlowerBedModel
        flowerBed.map_id = new List<int>();
        flowerBed.time = new List<string>();
        flowerBed.item = new List<int>();
        flowerBed.rese = new List<int>();
        // Same alignment as fields, plus rese for the reserved item at the same index.
        foreach (Transform child in GameController.sInstance.m_FlowerBedBox.transform)
        {
            ObjectManager thisObj = child.GetComponent<ObjectManager>();
            FlowerBedManager flowerBedManager = child.GetComponent<FlowerBedManager>();
            if (thisObj != null && flowerBedManager != null)
            {
                //MapID
                flowerBed.map_id.Add(thisObj.m_MapId);
                //時間を保存しします
                flowerBed.time.Add(flowerBedManager.m_PlantTime.ToString());
                //栽培中の草花を保存します
                flowerBed.item.Add((int)flowerBedManager.m_GrowItem);
                //予約してある草花を保存します
                flowerBed.rese.Add((int)flowerBedManager.m_ReserveItem);
            }
        }
        // ConvertRecord runs before Record and NEW_Recoard are read, so the saved values reflect
        // its result. Load calls it again after restoring both.
        FlowerBedController.I.ConvertRecord();
        flowerBed.record = FlowerBedController.I.Record;
        flowerBed.n_record = FlowerBedController.I.NEW_Recoard;

        //AnimalModel
        animal.time = new List<string>();
        Transform childobj = null;
        Transform childobj2 = null;
        // Index 0 to 3 selects the chicken coop, apiary, cow pasture and pig pen boxes and becomes
        // field 0, so Load can find the same box. Each animal is saved as
        // "box,shedProperId,animalProperId,active,careTime". For example, "2,7,3,1,1234" is an
        // active animal with proper id 3 in pasture shed 7. Inactive animals are saved too, with
        // flag 0.
        for (int i = 0; i < 4; i++)
        {
            switch (i)
            {
                case 0:
                    childobj = GameController.sInstance.m_ChickenCoopBox.transform;
                    break;
                case 1:
                    childobj = GameController.sInstance.m_ApiaryBox.transform;
                    break;
                case 2:
                    childobj = GameController.sInstance.m_CowPastureBox.transform;
                    break;
                case 3:
                    childobj = GameController.sInstance.m_PigPenBox.transform;
                    break;
            }
            foreach (Transform child in childobj)
            {
                DomesticAnimalManager domesticAnimalManager = child.GetComponent<DomesticAnimalManager>();
                if (domesticAnimalManager != null)
                {
                    childobj2 = domesticAnimalManager.m_AnimalsObject.transform;
                    AnimalManager animalsmanager = null;

                    foreach (Transform childz in childobj2)
                    {
                        animalsmanager = childz.GetComponent<AnimalManager>();
                        if (animalsmanager != null)
                        {
                            if (animalsmanager.gameObject.activeSelf)
                            {
                                animal.time.Add(i + "," + domesticAnimalManager.m_DomesticAnimalProperId + "," + animalsmanager.m_ProperId + ",1," + animalsmanager.m_CareTime);
                            }
                            else
                            {
                                animal.time.Add(i + "," + domesticAnimalManager.m_DomesticAnimalProperId + "," + animalsmanager.m_ProperId + ",0," + animalsmanager.m_CareTime);
                            }
                        }
                    }
                }
            }
        }

        //AnimalShedModel
        animalShed.map_id = new List<int>();
        animalShed.id = new List<int>();
        animalShed.proper_id = new List<int>();
        childobj = null;
        // Walks the same four boxes in the same order. Each shed with both components adds map id,
        // m_DomesticAnimalId and proper id at matching indexes.
        for (int i = 0; i < 4; i++)
        {
            switch (i)
            {
                case 0:
                    childobj = GameController.sInstance.m_ChickenCoopBox.transform;
                    break;
                case 1:
                    childobj = GameController.sInstance.m_ApiaryBox.transform;
                    break;
                case 2:
                    childobj = GameController.sInstance.m_CowPastureBox.transform;
                    break;
                case 3:
                    childobj = GameController.sInstance.m_PigPenBox.transform;
                    break;
            }
            foreach (Transform child in childobj)
            {
                DomesticAnimalManager domesticAnimalManager = child.GetComponent<DomesticAnimalManager>();
                ObjectManager thisObj = child.GetComponent<ObjectManager>();
                if (domesticAnimalManager != null && thisObj != null)
                {
                    animalShed.map_id.Add(thisObj.m_MapId);
                    animalShed.id.Add(domesticAnimalManager.m_DomesticAnimalId);
                    animalShed.proper_id.Add(domesticAnimalManager.m_DomesticAnimalProperId);
                }
            }
        }

        //FacilityModel
        facility.time = new List<string>();
        facility.item = new List<string>();
        facility.completion_item = new List<string>();
        ProcessingFacilityManager processingFacilityManager = null;
        ObjectManager thisObject = null;
        foreach (Transform child in GameController.GetFacilityTransforms())
        {
            processingFacilityManager = child.GetComponent<ProcessingFacilityManager>();
            thisObject = child.GetComponent<ObjectManager>();

            // The object currently being moved is left out of the facility data entirely.
            if (thisObject != null
                && thisObject == ObjectManager.m_MovingObject)
            {
            }
            else if (processingFacilityManager != null)
            {
                // A facility under construction saves only its header string, with flag 1 and
                // m_BuildingStartTime. Waiting and completed items are written only in the other
                // branch.
                if (processingFacilityManager.IsBuilding)
                {
                    //BuildingID[1],CookingFlag[0],BuildingStartTime
                    int cookingflag = 1;
                    facility.time.Add(
                        processingFacilityManager.m_ProcessingFacilityId + ","
                        + cookingflag + ","
                        + processingFacilityManager.GetBuildingCompletionFlag() + ","
                        + processingFacilityManager.m_BuildingStartTime
                    );
                }
                else
                {
                    //CookingFacilityID[n],CookingFlag[0],CookingStartTime
                    int cookingflag = 0;
                    facility.time.Add(
                        processingFacilityManager.m_ProcessingFacilityId + ","
                        + cookingflag + ","
                        + processingFacilityManager.GetBuildingCompletionFlag() + ","
                        + processingFacilityManager.m_CookingStartTime
                    );

                    //CookingFaliltyID[n],0,WaitItemList
                    for (int j = 0; j < processingFacilityManager.GetWaitItemList().Count; j++)
                    {
                        // Each waiting item is saved as "facilityId,slot,itemIndex", with slot j;
                        // Load passes that slot back to AddWaitItemList.
                        facility.item.Add(
                            processingFacilityManager.m_ProcessingFacilityId + ","
                            + j + ","
                            + (int)processingFacilityManager.GetWaitItemList()[j]
                        );
                    }

                    //CookingFaliltyID[n],CompletionItemID[n],...
                    for (int j = 0; j < processingFacilityManager.GetCompletionItemList().Count; j++)
                    {
                        // Each completed item gets its own "facilityId,item" string, although Load
                        // also accepts several items after the id.
                        facility.completion_item.Add(
                            processingFacilityManager.m_ProcessingFacilityId + "," +
                            (int)processingFacilityManager.GetCompletionItemList()[j]
                        );
                    }
                }
            }
        }
        // One frame count per index, taken from PlayerController; Default fills the same array
        // with 3.
        for (int i = 0; i < facility.frame_count.Length; i++)
        {
            facility.frame_count[i] = PlayerController.GetFacilityCount(i);
        }
        
        //TreeModel
        tree.tree_time = new List<string>();
        TreeManager treeManager = null;
        Transform trans = null;
        int[] index = new int[8];
        string remf = string.Empty;
        int harv = 0;
        string time = string.Empty;
        int event_bony = 0;
        // Each tree is saved as "mapId,harvestCount,plantTime,fruits...,eventCount". With eight
        // fruit values that makes twelve fields, for example "57,3,T,0,1,0,0,2,0,0,0,1" for map id
        // 57, harvest count 3, plant time T and event count 1. Load reads the fruits only when at
        // least 11 fields exist, and the event count only at 12.
        foreach (Transform child in GameController.sInstance.m_ValuableTreeBox.transform)
        {
            remf = string.Empty;
            treeManager = child.GetComponent<TreeManager>();
            if (treeManager != null)
            {
                harv = treeManager.m_HarvestCount;
                index = treeManager.m_RemainingFruits;
                for (int i = 0; i < index.Length; i++)
                {
                    remf = remf + index[i] + ",";
                }
                // Every value is appended with a comma after it, so only the final trailing comma
                // is trimmed.
                remf = remf.TrimEnd(',');
                time = treeManager.m_PlantTime.ToString();
                event_bony = treeManager.m_EventFruitCount;
                tree.tree_time.Add(treeManager.m_ThisObjectManager.m_MapId + "," + harv + "," + time + "," + remf + "," + event_bony);
            }
        }

        //RockStarModel
        rockstar.rock_star_unique_id = GameController.sInstance.m_RockStarUniqueId;
        RockManager rockManager = null;
        ObjectManager rockObjectManager = null;
        // Only children with both RockManager and ObjectManager are saved. Each entry carries its
        // map id, which Load uses to find the rock again.
        foreach (Transform rockChild in GameController.sInstance.m_StarRockBox.transform)
        {
            rockManager = rockChild.GetComponent<RockManager>();
            rockObjectManager = rockChild.GetComponent<ObjectManager>();
            if (rockManager != null && rockObjectManager != null)
            {
              rockstar.rock_star_list.Add(new RockStarModel.RockStarData { 
                  id = rockManager.m_RockStarId, 
                  mapId = rockObjectManager.m_MapId, 
                  isBroken = rockManager.m_IsBroken,
                  isPresent = rockManager.m_IsNetworkPresent,
                  itemId = (int)rockManager.m_RockStarItem,
                  itemCount = rockManager.m_RockStarItemCount
              });
            }
        }

        //PresentModel
        present.presentIds = PlayerController.GetPresentIds();

        //NewsModel
        news.latestNewsId = PlayerController.GetLatestNewsId();

        //FishingModel
        fishing.rod = new Dictionary<string, FishingModel.RodInfo>(FishingController.sInstance.m_RodList);
        // Level, experience, the equipped rod name and timing data are copied as they stand. Load
        // checks the rod name against known items before equipping it.
        fishing.level = FishingController.sInstance.m_FishingLevel;
        fishing.exp = FishingController.sInstance.m_FishingExp;
        fishing.useRod = FishingController.sInstance.m_UsingRod.ToString();
        fishing.brokenInfo = FishingController.sInstance.GetBrokenInfo();
        fishing.rareFishLastTime = FishingController.sInstance.RAREFISH_LATEST_GET_TIME;
        fishing.record = FishingController.sInstance.m_FishRecordList;
        fishing.fishevent = FishingController.GetFishingEventModel();
        
        //ExplorerModel
        explorer.exploringInfo = ExplorerController.sInstance.GetExploringInfo();
        explorer.brokenInfo = ExplorerController.sInstance.GetBrokenInfo();

        data.user = user;
        data.map = map;
        data.ordershop = ordershop;
        data.akindoshop = akindoshop;
        data.field = field;
        data.flowerBed = flowerBed;
        data.animal = animal;
        data.animalShed = animalShed;
        data.facility = facility;
        data.tree = tree;
        data.obj = obj;
        data.rockstar = rockstar;
        data.present = present;
        // Records whether the forced event has ended; Load passes this to
        // ForceDispositionManager.Init.
        data.quitForceDisposition = ForceDispositionManager.IsEnded;
        data.tutorial = TutorialSaveManager.GetSaveData();
        data.news = news;
        data.friendIsland = FriendIslandController.GetFriendIslandSaveData();
        data.achievement = AchievementController.GetSaveData();
        data.gameService = GameService.I.GetSaveData();
        // Stamps the current Property.SAVE_DATA_VERSION on every save built here, as Default does.
        data.version = Property.SAVE_DATA_VERSION;
        data.fishing = fishing;
        // EventController.ConvertRecord runs before the two currency models are read, mirroring
        // the call Load makes right after setting them.
        EventController.ConvertRecord();
        data.eventCurrency = EventController.GetEventCurrencyModel();
        data.newEventCurrency = EventController.GetNewEventCurrencyModel();
        data.flowerPointEvent = FlowerPointEventController.I.m_SaveData;
        data.explorerPointEvent = ExplorerPointEventController.I.m_SaveData;
        data.eventObjects = EventObjectsController.I.m_SaveData;
        data.explorer = explorer;
        data.functionNote = FunctionController.I.m_FunctionNoteSaveData;
        
        return data;
    }

    /// <summary>
    /// セーブ
    /// </summary>
    public static SaveDataModel Save()
    {
        SaveDataModel saveData;
        // On a friend's island, FriendIslandController.SaveMyIsland supplies the player's own
        // island data and nothing is written under the main key here. In either case the model is
        // returned to the caller.
        if (FriendIslandController.In() == false)
        {
            saveData = CreateSaveDataModel();

            Save(saveData);
        }
        else
        {
            saveData = FriendIslandController.SaveMyIsland();
        }

        return saveData;
    }

    /// <summary>
    /// saveに保存する
    /// </summary>
    /// <param name="saveData"></param>
    public static void Save(SaveDataModel saveData)
    {
        // Only stores the JSON string; flushing to disk happens on a later PlayerPrefs.Save.
        write(saveData);
    }

    /// <summary>
    /// ロード
    /// </summary>
    public static void Load()
    {
        // Restores sections in this order: shop box and item lists, user stats, map grids and
        // extensions, turn data, extension times, shop visitors, fields, flower beds, sheds and
        // animals, facilities, trees, star rocks, presents, fishing, tutorial, other controllers
        // and exploring. Only some sections are wrapped in try blocks, so a malformed value
        // elsewhere stops the load before LoadFinishFlag is set.
        ItemListParam itemListParam = GameController.sInstance.m_ItemList;
        SaveDataModel data;

        //UserData
        if (FriendIslandController.In() == false)
        {
            // On a friend's island the friend's data is loaded instead, while money below still
            // comes from the player's own island.
            data = read();
        }
        else
        {
            data = FriendIslandController.GetFriendIslandData();
        }

        // Three box formats are tried in order, and only the first that holds data is used. The
        // first is a list of item indexes, each added once with count 1; the second is a
        // dictionary of index to count; the third is a dictionary of ItemList names to count. For
        // example, box_item_list [4, 4] calls AddBoxItemList twice for index 4 with count 1, while
        // box_item_list2 {4: 2} calls it once with count 2.
        if (data.akindoshop != null)
        {
            //購入済みアイテムリスト
            if (data.akindoshop.box_item_list != null
                && 0 < data.akindoshop.box_item_list.Count)
            {
                //以前のフォーマット
                foreach (int id in data.akindoshop.box_item_list)
                {
                    if (0 <= id && id < itemListParam.Param.Length)
                    {
                        PlayerController.AddBoxItemList(itemListParam.Param[id].ObjectName, 1);
                    }
                }
            }
            else if (data.akindoshop.box_item_list2 != null
                && 0 < data.akindoshop.box_item_list2.Count)
            {
                foreach (KeyValuePair<int, int> kvp in data.akindoshop.box_item_list2)
                {
                    int id = kvp.Key;
                    if (0 <= id && id < itemListParam.Param.Length)
                    {
                        ItemList name = itemListParam.Param[id].ObjectName;
                        PlayerController.AddBoxItemList(name, kvp.Value);
                    }
                }
            }
            else if (data.akindoshop.box_item_list3 != null)
            {
                foreach (KeyValuePair<string, int> item in data.akindoshop.box_item_list3)
                {
                    try
                    {
                        // A key that does not parse as an ItemList is skipped silently instead of
                        // stopping the load.
                        ItemList itemName = (ItemList)Enum.Parse(typeof(ItemList), item.Key);
                        PlayerController.AddBoxItemList(itemName, item.Value);
                    }
                    catch (Exception)
                    { }
                }
            }


            //解放済みの商品リスト
            foreach (int id in data.akindoshop.unlocked_shop_item_list)
            {
                // Indexes outside m_ItemList are ignored in both shop item lists.
                if (0 <= id && id < itemListParam.Param.Length)
                {
                    PlayerController.AddShopLineItemList(itemListParam.Param[id].ObjectName);
                }
            }

            //新商品のリスト
            foreach (int id in data.akindoshop.new_shop_item_list)
            {
                if (0 <= id && id < itemListParam.Param.Length)
                {
                    PlayerController.AddNewShopItemList(itemListParam.Param[id].ObjectName);
                }
            }
        }

        PlayerController.SetUserId(data.user.id);
        PlayerController.SetLevel(data.user.lv);
        // Money on a friend's island comes from the player's own island, not from the loaded
        // friend data; both the real and dummy money get the same value.
        int money = !FriendIslandController.In() ? data.user.money : FriendIslandController.GetMoneyFromMyIsland();
        PlayerController.SetItemCount(data.user.itemcount);
        PlayerController.SetMoney(money);
        PlayerController.SetDummyMoney(money, false);
        PlayerController.SetAllGetMoney(data.user.all_get_money);
        PlayerController.SetAllUseMoney(data.user.all_use_money);
        PlayerController.SetExperience(data.user.exp);
        PlayerController.SetDummyExperience(data.user.exp);
        PlayerController.SetNextLevelExperience(data.user.next_exp);
        //ユーザー取得ネコ数
        PlayerController.SetAllCatCount(data.user.all_cat);

        //最後に確認したお知らせIDを設定する
        PlayerController.SetLatestNewsId(data.news.latestNewsId);

        //ゲームが最後に切れた時間をいれます
        GameController.sInstance.m_DeltaTime = long.Parse(data.user.delta_time);
        // Both time fields must be numeric strings for long.Parse; Default stores "0" so a fresh
        // save parses.
        GameController.SetStarRockTime(long.Parse(data.user.starrock_create_time));

        //マップ情報をいれます
        if (data.map.grid != null
            && 0 < data.map.grid.Length)
        {
            //先はMapGridController[]でsave
            for (int i = 0; i < data.map.grid.Length; i++)
            {
                // The legacy format copies grid controllers wholesale by index. Saves made by
                // CreateSaveDataModel or Default store an empty grid, so they take the grid2
                // branch.
                MapController.m_MapGrid[i] = data.map.grid[i];
            }
        }
        else
        {
            //後MapGridsSaveDataでsave
            MapGridsSaveData mapgrid2 = data.map.grid2;
            // Each saved value indexes m_MapGrid directly: its absolute value is the index and its
            // sign the extended flag. For example, -12 with type 5 sets grid 12 to type 5 and not
            // extended.
            for (int i = 0; i < mapgrid2.mapIdAndExtended.Count; i++)
            {
                int mapIdAndExtended = mapgrid2.mapIdAndExtended[i];
                bool extended = 0 < mapIdAndExtended;
                mapIdAndExtended = Mathf.Abs(mapIdAndExtended);

                int type = mapgrid2.type[i];

                MapGridController mapGrid = MapController.m_MapGrid[mapIdAndExtended];
                mapGrid.m_ObjectType = type;
                mapGrid.m_IsExtended = extended;
            }

            // Grids missing from the saved list are marked extended. j advances through
            // mapIdAndExtended alongside i, which works only while the list is in ascending index
            // order, as CreateGridSaveData writes it. For example, with saved values 3 and -5,
            // grids 3 and 5 keep the flags set above and every other index becomes extended.
            for (int i = 0, j = 0; i < MapController.m_MapGrid.Length; i++)
            {
                if (j < mapgrid2.mapIdAndExtended.Count
                    && Mathf.Abs(mapgrid2.mapIdAndExtended[j]) == i)
                {
                    j++;
                }
                else
                {
                    MapController.m_MapGrid[i].m_IsExtended = true;
                }
            }

            // Tiles use the same sign encoding, but only the tile type is restored here.
            for (int i = 0; i < mapgrid2.tilemapIdAndExtended.Count; i++)
            {
                int tilemapIdAndExtended = mapgrid2.tilemapIdAndExtended[i];
                bool extended = 0 < tilemapIdAndExtended;
                tilemapIdAndExtended = Mathf.Abs(tilemapIdAndExtended);

                int tiletype = mapgrid2.tiletype[i];

                MapGridController mapGrid = MapController.m_MapGrid[tilemapIdAndExtended];
                mapGrid.m_TileType = tiletype;
            }
        }

        // The result is kept because the goddess statue's turn entry below is added only when this
        // extension ran.
        bool isNecessaryExtension = MapController.IsNecessaryExtension();
        if (isNecessaryExtension)
        {
            //崖上を作る
            MapController.InitCliffTop();
            //崖上の植物を配置する
            MapController.PlantCliffTop();
            //女神像を設置
            MapController.SetGoddessStatues();
            //マップにスロープを作る
            MapController.SetSlope();
            //マップに平地なしを作る
            MapController.SetNotGrid();
        }

        //回転数をいれます
        try
        {
            // Duplicate ids collapse in the HashSets. If either saved list is null or anything
            // here throws, both turn sets are reset to empty and the error is logged, so the load
            // continues.
            HashSet<int> turndata = new HashSet<int>();
            for (int i = 0; i < data.obj.object_turn.Count; i++)
            {
                turndata.Add(data.obj.object_turn[i]);
            }
            if (isNecessaryExtension)
            {
                //ゴッド像の回転情報を追加する
                turndata.Add(GameController.GODDESSSTATUES_MAP_ID);
            }
            PlayerController.SetTurnObjectMapId(turndata);

            HashSet<int> tileturndata = new HashSet<int>();
            for (int i = 0; i < data.obj.tile_turn.Count; i++)
            {
                tileturndata.Add(data.obj.tile_turn[i]);
            }
            PlayerController.SetTurnTileMapId(tileturndata);
        }
        catch (Exception ex)
        {
            PlayerController.SetTurnObjectMapId(new HashSet<int>());
            PlayerController.SetTurnTileMapId(new HashSet<int>());

            Debug.LogError(ex);
        }


        //拡張エリアフラグを追加
        ExtendFieldManager.m_ExtendedFieldIds = data.map.extend_area;
        // Extended areas are set before SetExtendView and before the offset fix below reads them.
        MapController.SetExtendView();

        // exindexs holds the first area id of three groups of five areas, and eidxs the
        // extend_time slot paired with each group. For example, at j = 1, if areas 10 to 14 are
        // all extended, extend_time[2] is "600" and extend_time[3] is "0", the two become "0" and
        // "600".
        int[] exindexs = new int[] { 0, 10, 20 };
        int[] eidxs = new int[] { 0, 2, 4 };
        for (int j = 0; j < exindexs.Length; j++)
        {
            int extendIdx = exindexs[j];
            int eIdx = eidxs[j];
            int cnt = 0;
            for (int i = extendIdx; i < extendIdx + 5; i++)
            {
                if (data.map.extend_area.Contains(i))
                {
                    cnt++;
                }
            }
            var list = data.map.extend_time;
            if (cnt == 5
                && list != null
                && list.Count > eIdx + 1
                && list[eIdx] != "0"
                && list[eIdx + 1] == "0")
            {
                //以前の拡張秒数が１伸ばされた時の対応
                //拡張済み、かつ下の段が０（下の段に前の秒数が入るはず）
                list[eIdx + 1] = list[eIdx];
                list[eIdx] = "0";
            }
        }

        // Each time goes to the kanban at the same index, after the fix above has moved any
        // shifted value.
        for (int i = 0; i < data.map.extend_time.Count; i++)
        {
            MapController.sInstance.m_KanbanList[i].SetExtendStartTime(long.Parse(data.map.extend_time[i]));
        }
        // Bridge and staircase times are single strings and need to parse as longs just like the
        // kanban times.
        MapController.sInstance.m_BrokenBridge.SetExtendStartTime(long.Parse(data.map.extend_bridge_time));
        MapController.sInstance.m_BrokenStaircase.SetExtendStartTime(long.Parse(data.map.extend_staircase_time));

        //強制イベントの終了記録を再現する
        ForceDispositionManager.Init(data.quitForceDisposition);

        Dictionary<int, KeyValuePair<int, int>> idToBreedId = new Dictionary<int, KeyValuePair<int, int>>();

        //動物小屋IDと成体IDしかセーブしてないので、動物小屋IDをもとに画像セット
        GameController.sInstance.MapSet(data.animalShed);

        //店込み順位ネム
        ShopLevelController.Initialize(data.ordershop.max_shop_lv, data.ordershop.opened, data.ordershop.shop_exp, data.ordershop.yet_count_item, data.ordershop.yet_count_item2);

        //待ち時間を再現します

        //店舗特別注文の最終来店情報を再現
        PlayerController.SetSpecialOrderVisitDate(long.Parse(data.ordershop.special_order_visit_date));

        //お客の待ち時間を再現
        ShopLineManager.sInstance.m_CatWaitTimeList = data.ordershop.wait_time_list.ConvertAll<long>(i => long.Parse(i));

        //指定された時間にセットします
        List<long> wft = data.ordershop.wft.ConvertAll<long>(i => long.Parse(i));
        // wft's count drives the loop, so wfm needs at least as many entries. CreateSaveDataModel
        // writes both lists from the same pairs, so their lengths match.
        List<long> wfm = data.ordershop.wfm.ConvertAll<long>(i => long.Parse(i));
        ShopLineManager.sInstance.m_FunaWaitTimeList = new List<Pair<long, long>>();
        for (int i = 0; i < wft.Count; i++)
        {
            ShopLineManager.sInstance.m_FunaWaitTimeList.Add(new Pair<long, long>(wft[i], wfm[i]));
        }

        //お客のオーダーを再現します
        foreach (OrderShopModel.VisitorData visitor in data.ordershop.visitor_data)
        {
            // Visitors whose order id falls outside m_OrderList are dropped.
            if (visitor.OrderId < 0 || GameController.sInstance.m_OrderList.Param.Length <= visitor.OrderId)
            {
                continue;
            }
            // A colour with alpha at or below 0.0001 counts as unset and is replaced by a random
            // cat colour before the visitor is placed.
            if (visitor.CatColor.a <= 0.0001f)
            {
                Color newColor = CatLooks.GetRandomCatColor();
                visitor.CatColor = new Color(newColor.r, newColor.g, newColor.b, newColor.a);
            }
            ShopLineManager.sInstance.SetVisitor(new Vector3(visitor.x, visitor.y, visitor.z), visitor.OrderId, true, new CatLooks(visitor.CatColor, visitor.OptionList, visitor.FlowerColor), visitor.SpecialItems);
        }
        // funa
        foreach (OrderShopModel.Funa fnsy in data.ordershop.funa)
        {
            // Funa ids are checked against the same order list as cat visitors.
            if (fnsy.id < 0 || GameController.sInstance.m_OrderList.Param.Length <= fnsy.id)
            {
                continue;
            }
            ShopLineManager.sInstance.SetFunassy(new Vector3(fnsy.x, fnsy.y, fnsy.z), fnsy.id, true, fnsy.specialItems);
        }


        //畑を再現します
        foreach (Transform child in GameController.sInstance.m_FieldBox.transform)
        {

            ObjectManager objectManager = child.GetComponent<ObjectManager>();
            FieldManager fieldManager = child.GetComponent<FieldManager>();

            if (objectManager != null && fieldManager != null)
            {
                // Each field object scans every saved entry, and the matching index i becomes
                // m_FieldId. If a map id appears twice, the last match wins.
                for (int i = 0; i < data.field.map_id.Count; i++)
                {
                    if (objectManager.m_MapId == data.field.map_id[i])
                    {
                        fieldManager.m_FieldId = i;
                        //畑リストにアイテム名をつける
                        try
                        {
                            // A zero time or item -1 leaves the field unplanted, and an item index
                            // outside m_ItemList falls back to index 0. Any parse failure clears
                            // the plant time and the grow item.
                            if (long.Parse(data.field.time[i]) != 0 && data.field.item[i] != -1)
                            {
                                fieldManager.m_PlantTime = long.Parse(data.field.time[i]);
                                int itemNum = data.field.item[i];
                                if (itemNum < 0 || itemListParam.Param.Length <= itemNum)
                                {
                                    itemNum = 0;
                                }
                                ItemListParam.InnerClass item = itemListParam.Param[itemNum];
                                fieldManager.m_GrowItem = item.ObjectName;
                            }
                        }
                        catch (Exception)
                        {
                            fieldManager.m_PlantTime = 0;
                            fieldManager.m_GrowItem = ItemList.NONE;
                        }
                    }
                }
            }
        }
        // The field list is reloaded only after every field has been assigned.
        FieldManager.ReloadFieldList();

        //花壇を再現します
        foreach (Transform child in GameController.sInstance.m_FlowerBedBox.transform)
        {

            ObjectManager objectManager = child.GetComponent<ObjectManager>();
            FlowerBedManager flowerBedManager = child.GetComponent<FlowerBedManager>();

            if (objectManager != null && flowerBedManager != null)
            {
                for (int i = 0; i < data.flowerBed.map_id.Count; i++)
                {
                    if (objectManager.m_MapId == data.flowerBed.map_id[i])
                    {
                        flowerBedManager.m_FieldId = i;
                        //畑リストにアイテム名をつける
                        try
                        {
                            // Same rules as fields, except that an out-of-range grow item falls
                            // back to index 1141 and the reserved item is set whenever it is not
                            // -1. An exception anywhere in the block, including a reserve index
                            // outside m_ItemList, clears the time, grow item and reserve item.
                            if (long.Parse(data.flowerBed.time[i]) != 0 && data.flowerBed.item[i] != -1)
                            {
                                flowerBedManager.m_PlantTime = long.Parse(data.flowerBed.time[i]);
                                int itemNum = data.flowerBed.item[i];
                                if (itemNum < 0 || itemListParam.Param.Length <= itemNum)
                                {
                                    itemNum = 1141;
                                }
                                ItemListParam.InnerClass item = itemListParam.Param[itemNum];
                                flowerBedManager.m_GrowItem = item.ObjectName;
                                int reserveNum = data.flowerBed.rese[i];
                                if (reserveNum != -1)
                                {
                                    flowerBedManager.m_ReserveItem = itemListParam.Param[reserveNum].ObjectName;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            flowerBedManager.m_PlantTime = 0;
                            flowerBedManager.m_GrowItem = ItemList.NONE;
                            flowerBedManager.m_ReserveItem = ItemList.NONE;
                        }
                    }
                }
            }
        }
        FlowerBedManager.ReloadFieldList();
        // Records are restored after ReloadFieldList and then converted, the same ConvertRecord
        // call CreateSaveDataModel makes before saving them.
        FlowerBedController.I.Record = data.flowerBed.record;
        FlowerBedController.I.NEW_Recoard = data.flowerBed.n_record;
        FlowerBedController.I.ConvertRecord();

        //飼い主を再現します
        Transform childobj = null;
        // A saved shed entry applies only when its stored id equals the box index i (0 chicken
        // coop, 1 apiary, 2 cow pasture, 3 pig pen) and its map id matches this child. These
        // proper ids must be set before the animal strings below, which find sheds by proper id.
        for (int i = 0; i < 4; i++)
        {
            switch (i)
            {
                case 0:
                    childobj = GameController.sInstance.m_ChickenCoopBox.transform;
                    break;
                case 1:
                    childobj = GameController.sInstance.m_ApiaryBox.transform;
                    break;
                case 2:
                    childobj = GameController.sInstance.m_CowPastureBox.transform;
                    break;
                case 3:
                    childobj = GameController.sInstance.m_PigPenBox.transform;
                    break;
            }
            foreach (Transform child in childobj)
            {
                DomesticAnimalManager manager = child.GetComponent<DomesticAnimalManager>();
                ObjectManager objectManager = child.GetComponent<ObjectManager>();
                for (int k = 0; k < data.animalShed.id.Count; k++)
                {
                    if (i == data.animalShed.id[k] && objectManager.m_MapId == data.animalShed.map_id[k])
                    {
                        manager.m_DomesticAnimalProperId = data.animalShed.proper_id[k];
                    }
                }
            }
        }


        //動物を再現します
        HashSet<GameObject> animalsList = new HashSet<GameObject>();
        childobj = null;
        Transform childobj3 = null;
        // Field 0 picks the box, field 1 the shed by proper id and field 2 the animal by proper
        // id. Field 3 equal to 1 activates the animal, any other value deactivates it, and field 4
        // is its care time. For example, "2,7,3,1,1234" activates animal 3 in pasture shed 7 with
        // care time 1234.
        foreach (string i in data.animal.time)
        {
            string[] indice = i.Split(',');
            switch (int.Parse(indice[0]))
            {
                case 0:
                    childobj = GameController.sInstance.m_ChickenCoopBox.transform;
                    break;
                case 1:
                    childobj = GameController.sInstance.m_ApiaryBox.transform;
                    break;
                case 2:
                    childobj = GameController.sInstance.m_CowPastureBox.transform;
                    break;
                case 3:
                    childobj = GameController.sInstance.m_PigPenBox.transform;
                    break;
            }
            foreach (Transform child in childobj)
            {
                DomesticAnimalManager manager = child.GetComponent<DomesticAnimalManager>();
                bool hasGrownUp = false;

                if (manager != null && manager.m_DomesticAnimalProperId == int.Parse(indice[1]))
                {
                    childobj3 = manager.m_AnimalsObject.transform;
                    AnimalManager animalsmanager = null;

                    foreach (Transform childz in childobj3)
                    {
                        animalsmanager = childz.GetComponent<AnimalManager>();
                        if (animalsmanager != null && animalsmanager.m_ProperId == int.Parse(indice[2]))
                        {
                            if (int.Parse(indice[3]) == 1)
                            {
                                animalsmanager.gameObject.SetActive(true);
                                animalsmanager.m_CareTime = long.Parse(indice[4]);

                                if (GameController.GetDiffTime(animalsmanager.m_CareTime) < animalsmanager.GrowTime)
                                {
                                    // Only active animals still short of GrowTime since their care
                                    // time are collected. The HashSet holds their shed objects, so
                                    // a shed with several such animals is resumed once.
                                    animalsList.Add(manager.gameObject);
                                }
                            }
                            else
                            {
                                animalsmanager.gameObject.SetActive(false);
                                animalsmanager.m_CareTime = long.Parse(indice[4]);
                            }
                        }
                    }
                }
            }
        }
        // Cats are not sent to animals while on a friend's island.
        if (!FriendIslandController.In())
        {
            foreach (GameObject animal in animalsList)
            {
                //アニマルクエストの動物を、アニマルキャットかき集めます
                CatController.ResumeAnimal(animal);
            }
        }

        //加工施設を再現します
        ProcessingFacilityManager proficilitymanager = null;
        string facilityName = string.Empty;
        // Field 0 maps to a facility box name. The HashSet keeps only the first string per name,
        // so repeats are skipped. An id outside 1 to 25 leaves facilityName at its previous value,
        // so after the first entry such a string is skipped as a repeat.
        HashSet<string> facility = new HashSet<string>();
        foreach (string i in data.facility.time)
        {
            string[] indice = i.Split(',');
            switch (int.Parse(indice[0]))
            {
                case 1:
                    facilityName = "BAKERY";
                    break;
                case 2:
                    facilityName = "DAIRY";
                    break;
                case 3:
                    facilityName = "FRYER";
                    break;
                case 4:
                    facilityName = "SMOKING";
                    break;
                case 5:
                    facilityName = "GRILL";
                    break;
                case 6:
                    facilityName = "BLENDER";
                    break;
                case 7:
                    facilityName = "POT";
                    break;
                case 8:
                    facilityName = "ICECREAMMAKER";
                    break;
                case 9:
                    facilityName = "KITCHEN";
                    break;
                case 10:
                    facilityName = "CAKEOVEN";
                    break;
                case 11:
                    facilityName = "TOFUFACTORY";
                    break;
                case 12:
                    facilityName = "STEAMER";
                    break;
                case 13:
                    facilityName = "HAMBURGERSHOP";
                    break;
                case 14:
                    facilityName = "PANCAKESHOP";
                    break;
                case 15:
                    facilityName = "SMOOTHIE";
                    break;
                case 16:
                    facilityName = "FISHBAITFACTORY";
                    break;
                case 17:
                    facilityName = "BREADFACTORY";
                    break;
                case 18:
                    facilityName = "BBQGRILL";
                    break;
                case 19:
                    facilityName = "SUSHISHOP";
                    break;
                case 20:
                    facilityName = "SANDWICHFACTORY";
                    break;
                case 21:
                    facilityName = "ODENSTAND";
                    break;
                case 22:
                    facilityName = "CHOCOLATEFACTORY";
                    break;
                case 23:
                    facilityName = "FLORIST";
                    break;
                case 24:
                    facilityName = "SCOOPFACTORY";
                    break;
                case 25:
                    facilityName = "JEWELRYSTUDIO";
                    break;
                default:
                    break;
            }
            if (facility.Contains(facilityName))
            {
                continue;
            }
            facility.Add(facilityName);

            Transform facilityBox = GameController.GetFacilityTransform(facilityName);
            // Names with no facility box in the scene are skipped.
            if (facilityBox == null)
            {
                continue;
            }
            proficilitymanager = facilityBox.GetComponent<ProcessingFacilityManager>();
            if (proficilitymanager != null)
            {

                //完成時間をいれます
                try
                {
                    // When field 1 equals CookingFlag.Wait, the cooking start time, completion
                    // flag and item lists are restored; otherwise field 3 is taken as the building
                    // start time. A parse failure sets the cooking time to 0 and the completion
                    // flag to true. StartSet runs after either path.
                    if (int.Parse(indice[1]) == (int)ProcessingFacilityManager.CookingFlag.Wait)
                    {
                        //作成時間を保存します
                        proficilitymanager.m_CookingStartTime = long.Parse(indice[3]);
                        proficilitymanager.SetBuildingCompletionFlag(bool.Parse(indice[2]));

                        //素材リストを保存します
                        foreach (string j in data.facility.item)
                        {
                            string[] jndice = j.Split(',');
                            // Waiting items are "facilityId,slot,itemIndex". Only entries for this
                            // facility whose item index lies inside m_ItemList are added, each at
                            // its saved slot.
                            if (int.Parse(jndice[0]) == proficilitymanager.m_ProcessingFacilityId)
                            {
                                int itemNum = int.Parse(jndice[2]);
                                if (0 <= itemNum && itemListParam.Param.Length > itemNum)
                                {
                                    proficilitymanager.AddWaitItemList(int.Parse(jndice[1]), itemListParam.Param[itemNum].ObjectName);
                                }
                            }
                        }
                        //完成内容を保存します
                        foreach (string j in data.facility.completion_item)
                        {
                            string[] jndice = j.Split(',');
                            if (int.Parse(jndice[0]) == proficilitymanager.m_ProcessingFacilityId)
                            {
                                // Every value after the id is a completed item, so a string
                                // "9,12,40" would set items 12 and 40 for facility 9.
                                for (int k = 0; k < jndice.Length - 1; k++)
                                {
                                    int itemNum = int.Parse(jndice[1 + k]);
                                    if (0 <= itemNum && itemListParam.Param.Length > itemNum)
                                    {
                                        proficilitymanager.SetCompletionItem(itemListParam.Param[itemNum].ObjectName);
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        proficilitymanager.m_BuildingStartTime = long.Parse(indice[3]);
                    }
                }
                catch (Exception)
                {
                    proficilitymanager.m_CookingStartTime = 0;
                    proficilitymanager.SetBuildingCompletionFlag(true);
                }
                proficilitymanager.StartSet();
            }
        }
        // Frame counts are restored as a whole array, independent of which facility strings
        // loaded.
        PlayerController.SetFacilityCount(data.facility.frame_count);

        //エディブル再現
        try
        {
            // Trees are indexed by map id first. A duplicate map id, or a child without a
            // TreeManager, throws here, and the outer catch then skips restoring every tree for
            // this load.
            Dictionary<int, TreeManager> treedict = new Dictionary<int, TreeManager>();
            foreach (Transform childji in GameController.sInstance.m_ValuableTreeBox.transform)
            {
                TreeManager treemanager = childji.GetComponent<TreeManager>();
                treedict.Add(treemanager.m_ThisObjectManager.m_MapId, treemanager);
            }

            foreach (string i in data.tree.tree_time)
            {
                TreeManager treemanager = null;
                try
                {
                    string[] indices = i.Split(',');
                    int mapId = int.Parse(indices[0]);
                    // Saved trees with no matching object in the scene are ignored.
                    if(!treedict.TryGetValue(mapId, out treemanager))
                    {
                        continue;
                    }
                    treemanager.m_HarvestCount = int.Parse(indices[1]);
                    treemanager.m_PlantTime = long.Parse(indices[2]);
                    treemanager.m_RemainingFruits = new int[8];
                    // Eleven fields are needed for the eight fruit counts that start at field 3,
                    // and a twelfth carries the event fruit count. Shorter strings keep zero
                    // fruits and leave the event count unchanged.
                    if (indices.Length >= 11)
                    {
                        for (int j = 0; j < treemanager.m_RemainingFruits.Length; j++)
                        {
                            treemanager.m_RemainingFruits[j] = int.Parse(indices[3 + j]);
                        }
                    }
                    if (indices.Length >= 12)
                    {
                        treemanager.m_EventFruitCount = int.Parse(indices[11]);
                    }
                }
                catch (Exception ex)
                {
                    // A failed string resets that one tree to a fresh planting at the current time
                    // and logs the error; the remaining strings still load.
                    if (treemanager != null)
                    {
                        treemanager.m_HarvestCount = 0;
                        treemanager.m_PlantTime = GameController.GetNowTime();
                        treemanager.m_RemainingFruits = new int[8];
                        treemanager.m_EventFruitCount = 0;
                    }
                    Debug.LogError(ex);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
        try
        {
            // Guarded on its own, so a failure in reloading the tree list does not stop the rest
            // of the load.
            TreeManager.ReloadTreeList();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }

        //スタールックを再現
        GameController.sInstance.m_RockStarUniqueId = data.rockstar.rock_star_unique_id;
        RockManager rockManager = null;
        ObjectManager rockObject = null;
        foreach (Transform childj in GameController.sInstance.m_StarRockBox.transform)
        {
            rockManager = childj.GetComponent<RockManager>();
            rockObject = childj.GetComponent<ObjectManager>();
            // Only STAR rocks are restored. Every saved entry with this map id is applied in list
            // order, so with duplicates the last one wins, and SettingRockStar runs even when no
            // entry matched.
            if (rockManager == null || rockObject == null
                || rockManager.m_RockType != RockManager.RockType.STAR)
            {
                continue;
            }

            foreach (var item in data.rockstar.rock_star_list.Where(c => c.mapId == rockObject.m_MapId))
            {
                rockManager.m_RockStarId = item.id;
                rockManager.m_IsBroken = item.isBroken;
                rockManager.m_IsNetworkPresent = item.isPresent;
                // The stored integer is turned back into the ItemList value it was cast from in
                // CreateSaveDataModel.
                rockManager.m_RockStarItem = (ItemList)Enum.ToObject(typeof(ItemList), item.itemId);
                rockManager.m_RockStarItemCount = item.itemCount;
            }

            rockManager.SettingRockStar();
        }

        //プレゼント情報を再現
        foreach(var id in data.present.presentIds)
        {
            // Each saved present id is added one by one to PlayerController.
            PlayerController.AddPresentId(id);
        }

        //釣り
        FishingController.sInstance.m_RodList = new SortedDictionary<string, FishingModel.RodInfo>(data.fishing.rod);
        // The rod list is now a SortedDictionary, so its entries are kept in key order from here
        // on.
        FishingController.sInstance.m_FishingLevel = data.fishing.level;
        FishingController.sInstance.m_FishingExp = data.fishing.exp;
        // A saved rod name that is not a known item leaves no rod equipped (ItemList.NONE).
        if (GameController.IsExistItem(data.fishing.useRod))
        {
            FishingController.sInstance.m_UsingRod = GameController.GetItemNameByName(data.fishing.useRod);
        }
        else
        {
            FishingController.sInstance.m_UsingRod = ItemList.NONE;
        }
        // The broken-state start time must parse as a long; it is restored before rod repairs are
        // resumed.
        FishingController.sInstance.SetSaveDataToBroken(long.Parse(data.fishing.brokenInfo.extendStartTime), data.fishing.brokenInfo.hasExtended);
        FishingController.ResumeRodRepaier();
        // A cat is summoned only when a rod repair is still in progress after ResumeRodRepaier.
        if (FishingController.IsRepairingRodExist())
        {
            FishingRodBox.SummonCat(true);
        }
        FishingController.sInstance.RAREFISH_LATEST_GET_TIME = data.fishing.rareFishLastTime;
        FishingController.sInstance.m_FishRecordList = data.fishing.record;
        FishingController.SetFishingEventModel(data.fishing.fishevent);

        //チュートリアルの再現
        try
        {
            // A failure while restoring the tutorial is logged and the load continues.
            TutorialSaveManager.SetSaveData(data.tutorial);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }

        FriendIslandController.SetFriendIslandSaveData(data.friendIsland);
        AchievementController.SetSaveData(data.achievement);
        GameService.I.SetSaveData(data.gameService);
        EventController.SetEventCurrencyModel(data.eventCurrency);
        EventController.SetNewEventCurrencyModel(data.newEventCurrency);
        // ConvertRecord runs after both currency models are set, matching the order
        // CreateSaveDataModel uses before reading them.
        EventController.ConvertRecord();
        FlowerPointEventController.I.m_SaveData = data.flowerPointEvent;
        ExplorerPointEventController.I.m_SaveData = data.explorerPointEvent;
        EventObjectsController.I.m_SaveData = data.eventObjects;
        FunctionController.I.m_FunctionNoteSaveData = data.functionNote;
        QuizController.LoadSaveData(null);

        //探検
        try
        {
            // Exploring data is restored in its own try block, so a bad value is logged and
            // LoadFinishFlag is still set below.
            ExplorerController.sInstance.SetSaveDataToBroken(long.Parse(data.explorer.brokenInfo.extendStartTime), data.explorer.brokenInfo.hasExtended);
            ExplorerController.sInstance.SetSaveDataToExploring(data.explorer.exploringInfo.item, data.explorer.exploringInfo.time, data.explorer.exploringInfo.deliverables, data.explorer.exploringInfo.isExploring);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }

        Debug.Log("LoadFinish!!!");
        // Reached only when every unguarded step above has succeeded.
        LoadFinishFlag = true;

    }


    /// <summary>
    /// デフォルトセーブ
    /// </summary>
    public static void Default()
    {
        // Builds a starting save in the same shape Load expects and writes it under the main key.
        // It uses user id -1, level 1, money 500, all_cat 3, times "0", a facility frame count of
        // 3 for every slot and rock star unique id 1.
        SaveDataModel data = new SaveDataModel();
        UserModel user = new UserModel();
        MapModel map = new MapModel();
        OrderShopModel ordershop = new OrderShopModel();
        AkindoShopModel akindoshop = new AkindoShopModel();
        FieldModel field = new FieldModel();
        FlowerBedModel flowerBed = new FlowerBedModel();
        AnimalModel animal = new AnimalModel();
        AnimalShedModel animalShed = new AnimalShedModel();
        FacilityModel facility = new FacilityModel();
        TreeModel tree = new TreeModel();
        ObjectModel obj = new ObjectModel();
        RockStarModel rockstarModel = new RockStarModel();
        PresentModel present = new PresentModel();
        FishingModel fishingModel = new FishingModel();
        NewsModel news = new NewsModel();
        EventCurrencyModel eventCurrency = new EventCurrencyModel();
        NewEventCurrencyModel newEventCurrency = new NewEventCurrencyModel();
        ExplorerModel explorerModel = new ExplorerModel();

        //ユーザーのデフォルト設定
        user.id = -1;
        user.lv = 1;
        user.money = 500;
        user.name = string.Empty;
        user.exp = 0;
        user.next_exp = 0;
        user.all_cat = 3;
        for (int i = 0; i < user.itemcount.Length; i++)
        {
            user.itemcount[i] = 0;
        }
        user.delta_time = "0";
        user.starrock_create_time = "0";

        //マップのデフォルト設定
        MapController.SetUpDefaultMap();
        // After the default map is set up, grids with object type 0 are set to -1, so
        // CreateGridSaveData skips them and grid2 lists only the remaining objects.
        for (int i = 0; i < MapController.m_MapGrid.Length; i++)
        {
            if (MapController.m_MapGrid[i].m_ObjectType == 0)
            {
                MapController.m_MapGrid[i].m_ObjectType = -1;
            }
        }
        // As in CreateSaveDataModel, the empty legacy grid sends Load down the grid2 path.
        map.grid = new MapGridController[0];
        map.grid2 = CreateGridSaveData();
        map.extend_area = new List<int>();
        map.extend_time = new List<string>();

        //店舗のデフォルト設定
        ordershop.max_shop_lv = -1;
        // "-1" still parses as a long when Load restores the special order visit date.
        ordershop.special_order_visit_date = "-1";
        ordershop.wait_time_list = new List<string>();
        ordershop.visitor_data = new List<OrderShopModel.VisitorData>();
        ordershop.wft = new List<string>();
        ordershop.wfm = new List<string>();
        ordershop.funa = new List<OrderShopModel.Funa>();

        akindoshop.box_item_list = null;
        // box_item_list is null and box_item_list2 is empty, so Load skips both older box formats.
        akindoshop.box_item_list2 = new Dictionary<int, int>();
        akindoshop.unlocked_shop_item_list = new List<int>();
        akindoshop.new_shop_item_list = new List<int>();

        //畑のデフォルト設定
        field.map_id = new List<int>();
        field.time = new List<string>();
        field.item = new List<int>();
        //花壇のデフォルト設定
        flowerBed.map_id = new List<int>();
        flowerBed.time = new List<string>();
        flowerBed.item = new List<int>();
        flowerBed.rese = new List<int>();
        //動物のデフォルト設定
        animal.time = new List<string>();

        //動物小屋のデフォルト設定
        animalShed.map_id = new List<int>();
        animalShed.id = new List<int>();
        animalShed.proper_id = new List<int>();

        //加工施設
        facility.time = new List<string>();
        facility.item = new List<string>();
        for (int i = 0; i < facility.frame_count.Length; i++)
        {
            // Every facility slot starts with a frame count of 3.
            facility.frame_count[i] = 3;
        }

        //栽培のデフォルト設定
        tree.tree_time = new List<string>();
        obj.object_turn = new List<int>();
        obj.tile_turn = new List<int>();

        // Both the unique id counter and an empty rock list are set, so Load's rock loop finds no
        // entries to apply.
        rockstarModel.rock_star_unique_id = 1;
        rockstarModel.rock_star_list = new List<RockStarModel.RockStarData>();

        present.presentIds = new List<int>();

        //news
        news.latestNewsId = 0;

        //event currency
        eventCurrency.data = new Dictionary<int, int>();
        newEventCurrency.data = new Dictionary<string, int>();

        //釣り
        fishingModel.rod = new Dictionary<string, FishingModel.RodInfo>();
        fishingModel.level = 1;
        fishingModel.exp = 0;
        fishingModel.useRod = string.Empty;
        fishingModel.brokenInfo = new FishingModel.BrokenInfo();
        fishingModel.rareFishLastTime = 0;
        fishingModel.record = new Dictionary<string, FishingModel.FishRecord>();
        fishingModel.fishevent = new FishingModel.Event();

        //探検
        explorerModel.exploringInfo = new ExplorerModel.ExploringInfo();
        explorerModel.brokenInfo = new ExplorerModel.BrokenInfo();

        data.user = user;
        data.map = map;
        data.ordershop = ordershop;
        data.akindoshop = akindoshop;
        data.field = field;
        data.flowerBed = flowerBed;
        data.animal = animal;
        data.animalShed = animalShed;
        data.facility = facility;
        data.tree = tree;
        data.obj = obj;
        data.rockstar = rockstarModel;
        data.present = present;
        data.fishing = fishingModel;
        data.friendIsland = new FriendIslandModel();
        data.achievement = new AchievementSaveData();
        data.gameService = new GameServiceModel();
        data.version = Property.SAVE_DATA_VERSION;
        data.eventCurrency = eventCurrency;
        data.newEventCurrency = newEventCurrency;
        data.flowerPointEvent = new FlowerPointEventSaveModel();
        data.explorerPointEvent = new ExplorerPointEventSaveModel();
        data.eventObjects = new EventObjectsSaveModel();
        data.explorer = explorerModel;
        data.functionNote = new FunctionNoteSaveModel();

        // The starting model is only set as a string here; like write elsewhere, it reaches disk
        // on the next PlayerPrefs.Save.
        write(data);
    }
}
