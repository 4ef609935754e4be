/*
 * Runs the main island scene as a single scene-wide instance. Awake publishes sInstance and builds
 * the item lookup tables. Start loads or creates the save data, rebuilds the map, and starts
 * network and UI work. Update drains a queue of deferred object creations, drives the camera
 * tweens and polls a periodic save. Map objects come from ItemPurchase, ItemReposit, MapSet,
 * FirstObjectSet and the star rock spawners; each instantiates a cached prefab, parents it under a
 * container chosen by kind and registers its ObjectManager in m_FieldList. Pause, resume and quit
 * hooks save through SaveAll only after SaveDataManager reports a finished load.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Nyanko;

/// <summary>
/// Most static members read sInstance, so they require an instance whose Awake has already run in
/// the current scene.
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// Cache of prefabs loaded from Resources, keyed by path. Only GetItemPrefab fills it, and only
    /// with non-null results.
    /// </summary>
    private Dictionary<string, GameObject> m_ItemPrefabs = new Dictionary<string, GameObject>();

    public static GameController sInstance;
    public Camera m_MainCamera = null;
    public TouchController m_TouchController;

    /// <summary>
    /// Containers that created objects are parented under, by kind. Their child counts also serve
    /// as ids and price tiers: fields and flower beds take the current count as their id, and shed
    /// counts select shed prices.
    /// </summary>
    public GameObject m_FieldObj = null;
    public GameObject m_FieldBox = null;
    public GameObject m_FlowerBedBox = null;
    public GameObject m_FlowerSeedBox = null;
    public GameObject m_DropEventItemBox = null;

    public GameObject m_TileBox = null;
    public GameObject m_RockBox = null;
    public GameObject m_BushBox = null;
    public GameObject m_ChickenCoopBox = null;
    public GameObject m_ApiaryBox = null;
    public GameObject m_CowPastureBox = null;
    public GameObject m_PigPenBox = null;

    public GameObject m_GameTextBox = null;
    public GameObject m_UICautionTextBox = null;
    public GameObject m_FacilityBox = null;
    
    public EventBoard m_EventBoard;

    /// <summary>
    /// Item master table. GetItemParam, the price helpers and MapSet index Param by the integer
    /// value of ItemList, which assumes the entry order follows the enum values.
    /// </summary>
    public ItemListParam m_ItemList = null;
    public ItemPriceList m_ItemPriceListParam = null;

    /// <summary>
    /// Price tiers per item, rebuilt from m_ItemPriceListParam in Awake. It is static so the static
    /// price helpers can read it. The Coin and Ruby arrays are indexed by how many of the item
    /// already exist.
    /// </summary>
    public static Dictionary<ItemList, ItemPriceList.InnerClass> m_ItemPriceList;

    public LevelController m_LevelController = null;

    public OrderList m_OrderList = null;

    public SpecialPresentRateParam m_SpecialPresentRateList = null;

    public FishListParam m_FishList = null;

    public GameObject m_Tree = null;
    public GameObject m_TreeBox = null;

    public GameObject m_Game = null;
    public GameObject m_UI = null;

    /// <summary>
    /// Seconds accumulated by ServerRequestCheck toward its 300-second save interval.
    /// </summary>
    float m_ServerRequestTimer = 0;

    /// <summary>
    /// Interpolation factor for the camera position tween. It grows by Time.deltaTime each frame
    /// until it reaches 1, then resets to 0.
    /// </summary>
    float m_CameraMoveDeltaTime = 0.0f;

    float m_CameraMoveRate = 0.0f;

    /// <summary>
    /// Interpolation factor for the orthographic size tween, handled like m_CameraMoveDeltaTime.
    /// </summary>
    float m_CameraSizeDeltaTime = 0.0f;

    /// <summary>
    /// Target orthographic size for CameraSize; SetCameraSize overwrites it.
    /// </summary>
    public float m_ApproachCameraSize = 5.0f;

    public Vector2 m_Screen;

    public Transform m_FocusObject;

    /// <summary>
    /// Debug time offset in ticks, added by GetNowTime only when Property.debugMenu is on.
    /// </summary>
    public long m_DeltaTime = 0;

    public GameObject m_ValuableTreeBox = null;
    public GameObject m_BalloonCat = null;
    public GameObject m_StarRockBox = null;
    /// <summary>
    /// Ticks at the last Start or resume. Pause and destroy report the whole seconds elapsed since
    /// this value.
    /// </summary>
    public long m_ResumeTime = 0;

    public GameObject m_ShopExpParticle;
    public GameObject m_ShopExpHitParticle;
    public GameObject m_ShopLevelUpEffect;
    public GameObject m_ShopExpItemParticle;
    public GameObject m_ShopExpItemPoint;
    public GameObject m_OpenEffectsPrefab;

    private Vector3 m_ToCameraPos;
    private Vector3 m_FromCameraPos;
    /// <summary>
    /// While true, Update lerps the main camera toward m_ToCameraPos.
    /// </summary>
    public bool m_CameraMoveFlag = false;

    /// <summary>
    /// While true, Update lerps the orthographic size toward m_ApproachCameraSize. When that tween
    /// completes, a position move starts automatically.
    /// </summary>
    public bool m_CameraSizeFlag = false;

    /// <summary>
    /// Camera position minus its tween target, set by the static SetCameraPositionDiff. It is zero
    /// when no move was needed.
    /// </summary>
    public static Vector3 m_DiffCameraPosition;

    /// <summary>
    /// Makes the first Update call SecondStart exactly once, instead of calling it from Start.
    /// </summary>
    private bool m_SecondStartFlag = true;

    public DecoPartConnectManager m_ConnectDecoPart;
    public DecoPartConnectManager m_UnderConnectDecoPart;

    /// <summary>
    /// Ticks of the last star rock spawn. Zero means no time has been recorded, and in that case
    /// CreateStarRock spawns nothing.
    /// </summary>
    private long m_CreateStarRockTime = 0L;

    /// <summary>
    /// Next id given to a star rock. It is incremented after each rock that FirstObjectSet or
    /// SetUpStarRock creates.
    /// </summary>
    public int m_RockStarUniqueId = 0;

    public GameObject m_RockStar;
    public GameObject m_CatFood;
    public GameObject m_FlowerSeed;
    public GameObject m_ExpStar;

    /// <summary>
    /// Every ObjectManager created by this class, kept without duplicates. FieldLoad and
    /// IsFieldComplete walk it to drive and measure sprite loading.
    /// </summary>
    private List<ObjectManager> m_FieldList = new List<ObjectManager>();

    /// <summary>
    /// True from AdvancedBackup until the callback of the dialog shown by _BackupRoutine runs.
    /// </summary>
    public static bool InAdvancedBackup
    {
        get;
        private set;
    }

    public GameObject m_FieldTree1 = null;
    public GameObject m_FieldTree2 = null;
    public GameObject m_FieldTree3 = null;
    public GameObject m_FieldRock = null;

    /// <summary>
    /// Set once Start has finished its core loading. While it is true, Update turns the Escape key
    /// into an application quit.
    /// </summary>
    public static bool m_Quit;

    public LocalNotificationManageer m_LocalNotification;

    public exAtlas[] itemAtlasList;
    public Material[] itemSimpleColorMaterialList;

    /// <summary>
    /// Clears m_Quit, so the back key stays inactive until the next Start reaches the point where
    /// it sets the flag again.
    /// </summary>
    public static void ResetStaticValues()
    {
        m_Quit = false;
    }

    /// <summary>
    /// Marks the next backup as an advanced one, then returns to the home island. _BackupRoutine
    /// then waits a shorter time and reports the result in a dialog.
    /// </summary>
    public static void AdvancedBackup()
    {
        InAdvancedBackup = true;
        FriendIslandController.BackToHome(false);
    }

    /// <summary>
    /// Downloads the island save for userId and stores it locally. A transport failure calls
    /// onFaild with null, and a server error or an exception while storing calls it with the
    /// server's error list. Both callbacks may be null.
    /// </summary>
    public static void Restore(string userId, System.Action onSuccessed, System.Action<List<string>> onFaild)
    {
        Debug.Log("restore");
        Singleton<HTTPRequest2>.I.RequestAPI<FriendIslandGetIslandModel>("/friendisland/getisland",HTTP.MakePostParams2("id", userId), (result) =>
        {
            var isSucceed = false;
            if (result.GetErrorCode() == ErrorCode.Success)
            {
                try
                {
                    // The data is deserialized only to validate it, and the resulting model is
                    // discarded. Malformed data throws into the empty catch, which leaves
                    // isSucceed false, so nothing is stored.
                    JSONSerializer.Deserialize<SaveDataModel>(result.saveData);
                    // The same string goes to both the main key and the backup key.
                    PlayerPrefs.SetString("savedata", result.saveData);
                    PlayerPrefs.SetString("savedata_backup", result.saveData);
                    // Raising the first-active flag makes the next Start take the branch that
                    // resets to defaults, loads the save and runs FirstObjectSet.
                    PrefsAccessor.SetFirstActive(true);
                    PlayerPrefs.Save();
                    isSucceed = true;
                }
                catch (Exception){}
            }
            if (isSucceed)
            {
                if (onSuccessed != null)
                {
                    onSuccessed();
                }
            }
            else
            {
                if (onFaild != null)
                {
                    onFaild(result.error);
                }
            }
        }, () =>
            {
                if (onFaild != null)
                {
                    onFaild(null);
                }
            }, null, true);
    }

    /// <summary>
    /// Registers an account with the given credentials. On success onSuccessed is invoked directly,
    /// so it must not be null. A server error opens the network error dialog, and a transport
    /// failure is only logged.
    /// </summary>
    public static void CreateAdvancedAccount(string email,string password,string confirmPassword,string secretQuestionType,string secretQuestionAnswer,System.Action onSuccessed)
    {
        Singleton<HTTPRequest2>.I.RequestAPI<RegisterModel>("/register/createnyankoaccount", HTTP.MakePostParams2("email", email, "password", password, "confirmPassword", confirmPassword, "secretQuestionType", secretQuestionType,
        "secretQuestionAnswer", secretQuestionAnswer), (result) =>
        {
            if (result.GetErrorCode() == ErrorCode.Success)
            {
                onSuccessed();
            }
            else
            {
                UIController.OpenNetworkErrorDialog(result.error);

            }
        }, () =>
            {
                Debug.LogError("SaveBackup. Request Error");
                
            }, null, true);
    }

    /// <summary>
    /// Authenticates with the email, the password and this device's unique id. On success it chains
    /// into Restore with the returned user id, so the callbacks report the restore's outcome rather
    /// than the login's. A login the server rejects opens the error dialog and calls neither
    /// callback.
    /// </summary>
    public static void AuthAdvancedAccount(string email,string password,System.Action onSuccessed,System.Action<List<string>> onFaild)
    {
        string deviceId = NetworkNative.getUniqueDeviceId();
        Singleton<HTTPRequest2>.I.RequestAPI<RegisterModel>("/register/authnyanko", HTTP.MakePostParams2("email",email,"password",password,"uniqueId",deviceId), (result) =>
        {
            if (result.GetErrorCode() == ErrorCode.Success)
            {
                Restore(result.userId.ToString(), onSuccessed, onFaild);
            }
            else
            {
                UIController.OpenNetworkErrorDialog(result.error);

            }
        }, () =>
            {
                Debug.LogError("SaveBackup. Request Error");
            }, null, true);
    }

    /// <summary>
    /// Coroutine that uploads the save JSON its caller captured, after a delay of one second
    /// normally or 0.2 seconds during an advanced backup.
    /// </summary>
    private IEnumerator _BackupRoutine(string jsonData)
    {
        float delay = (!InAdvancedBackup) ? 1f : 0.2f;
        // The countdown uses frame time, so it lasts for frames rather than a fixed clock: at 30
        // fps the one-second delay takes about 30 frames.
        while (delay > 0f)
        {
            delay -= Time.deltaTime;
            yield return null;
        }

        if (!InAdvancedBackup)
        {
            SaveDataManager.Backup(jsonData,null,false);
        }
        else
        {
           
            // In the advanced branch a dialog is shown for either outcome. InAdvancedBackup is
            // cleared only through the callback handed to that dialog.
            SaveDataManager.Backup(jsonData, (suucess) =>
           {
               Action callback = () =>
                  {
                      InAdvancedBackup = false;
                  };
               if (suucess)
               {
                   UIController.OpenOkDialogStartCoroutine("hoge","ok",callback,null,false);
               }
               else
               {
                   UIController.OpenOkDialogStartCoroutine("huge","error",callback,null,false);
               }
           },false);
        }
    }

    /// <summary>
    /// Uploads the save JSON together with the error text, then kills the process. finished is set
    /// by either request callback or by a synchronous exception. The loop gives up after 30 seconds
    /// of frame time, so the process is killed even if no reply arrives.
    /// </summary>
    private IEnumerator _SendErrorAndProcessKill(string jsonData,string errMsg)
    {
        bool finished = false;
        try
        {
            Singleton<HTTPRequest2>.I.RequestAPI<EmptyModel>("/save/errorbackuplog", HTTP.MakePostParams2("data", jsonData, "msg", errMsg), (result) =>
            {
                finished = true;
            }, () =>
                {
                    finished = true;
                }, null, true);
        }
        catch (Exception)
        {
            finished = true;
        }

        float timeout = 30f;
        while (!finished && timeout > 0f)
        {
            timeout -= Time.deltaTime;
            yield return null;
        }

        Native.ProcessKillCommit();
    }

    /// <summary>
    /// Publishes the singleton and builds the lookup tables before any Start runs, so Start methods
    /// in the scene can already use the static item and price helpers.
    /// </summary>
    private  void Awake()
    {
        sInstance = this;
        // Caps rendering at 30 frames per second, which also sets the pace of the frame-counted
        // waits in this class.
        Application.targetFrameRate = 30;
        m_Screen = new Vector2(Screen.width, Screen.height);

        // Must run before any static lookup by name or object id. Duplicate names or ObjectIds in
        // m_ItemList make Dictionary.Add throw, which aborts the rest of Awake.
        _InitializeItemTable();

		// The static dictionary is replaced rather than cleared on each Awake. Add throws if two
		// price entries share an ObjectName.
		m_ItemPriceList = new Dictionary<ItemList, ItemPriceList.InnerClass>();
        foreach (ItemPriceList.InnerClass data in m_ItemPriceListParam.Param)
        {
            m_ItemPriceList.Add(data.ObjectName, data);
        }

        try
        {
            // Pending local notifications are cancelled while the game is in the foreground.
            // OnApplicationPause schedules them again when the app goes to the background.
            LocalNotificationPlugin.CancelAll();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        
        
    }
    ///タイトルから始まるかどうか
    public static bool IsStartBoot()
    {
        return Application.loadedLevelName == "Boot";
    }

    /// <summary>
    /// Starts the scene in a fixed order: music, save load, friend-island pickups, star rocks, the
    /// empty-cell refresh, cats and forced placement, then network work, logs and dialogs. Most
    /// steps sit in their own try block, so a failure is logged without stopping later steps. A
    /// save-load failure is the exception and ends Start early.
    /// </summary>
    void Start()
    {
        try
        {
            // Scene music is handled here only when the scene was not entered from Boot.
            if (!IsStartBoot())
            {
                SoundManager.GetInstance().StopBGM();
                // When returning home with the move-friend-island dialog still to open, the game
                // track is not started here.
                if (!BackToHome || DontOpenMoveFriendIslandDialog)
                {
                    SoundManager.GetInstance().PlayBGM(BGMClips.BGM_Game_DL);
                }
                SoundManager.GetInstance().SetBGMVolume(SoundManager.DefaultBGMVolume);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        try
        {
            // A set first-active flag means: reset the save data to defaults, load it, then place
            // the starting layout. FirstObjectSet saves that layout itself.
            if (PrefsAccessor.GetFirstActive())
            {
                SaveDataManager.Default();
                SaveDataManager.Load();
                FirstObjectSet();
                PrefsAccessor.SetFirstActive(true);
            }
            else
            {
                SaveDataManager.Load();
            }
        }
        catch(Exception e)
        {
            // On a load failure a friend island is abandoned for home. On the home island the load
            // is marked unfinished, which makes the pause and quit handlers skip saving; then the
            // current save data and the exception are uploaded and _SendErrorAndProcessKill kills
            // the process.
            Debug.LogError("errorSaveData!!   " + e);
            if (FriendIslandController.In())
            {
                FriendIslandController.BackToHome(true);
                return;
            }
            SaveDataManager.LoadFinishFlag = false;
            //エラーバックアップ開始
            StartCoroutine(_SendErrorAndProcessKill(SaveDataManager.GetSaveData(),e.ToString()));
            SaveDataManager.SetDirty();
            return;
        }

        try
        {
            // On a friend island visit, cat food and a butterfly may be placed when the matching
            // FriendIslandController flags are set.
            if (FriendIslandController.In() && FriendIslandController.IsCatFood)
            {
                CreateCatFood();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        try
        {
            if (FriendIslandController.In() && FriendIslandController.IsButterfly)
            {
                CreateFlowerSeed();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        try
        {
            // Spawns the star rocks owed since the last recorded spawn. CreateStarRock itself
            // returns early on friend islands.
            CreateStarRock();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        try
        {
            // Refreshes the empty-cell list after loading, before CatCreate places cats on it.
            MapController.SetEmptyMapId();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        try
        {
            // Positions the cats that are not working, now that the map is loaded.
            CatCreate();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        try
        {
            ForceDispositionManager.Apply();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        // From this point on, the Escape key quits through Update.
        m_Quit = true;

        // Network polling, the present box and the server status run only on the home island.
        if (!FriendIslandController.In())
        {
            try{
                WebRequest.sInstance.WebRequestStart();
            }
            catch(Exception e){ Debug.LogError(e); }

            try
            {
                CheckPresentBox();
            }
            catch (Exception e) { Debug.LogError(e); }

            try
            {
                SetServerStatus();
            }
            catch (Exception e) { Debug.LogError(e); }
        }

        if (FriendIslandController.In())
        {
            // Friend islands start with the camera jumped straight to the seaside position.
            GameCamera.InstantMove(GameCamera.POSITION_SEASIDE, 10f);
        }

        try
        {
            AddPointManager.CountAddPointDecoparts();
        }
        catch (Exception e) { Debug.LogError(e); }

        // The backup and the start logs are skipped on friend islands and when returning home.
        if (!FriendIslandController.In() && !BackToHome)
        {
            // The save JSON is captured now. _BackupRoutine uploads this snapshot after its delay,
            // even if the data changes in the meantime.
            StartCoroutine(_BackupRoutine(SaveDataManager.GetSaveData()));

            //ゲームスタートログ
            WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(0, 0, 0, "/Start") + "]");
            WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson(7, 0, 0, "/BootStartButton/Lv" + PlayerController.GetLevel()) + "]");
        }

        if (FriendIslandController.In())
        {
            // Tells the function unlock logic whether the friend's save data or the player's own
            // is now loaded.
            FunctionController.I.OnFriendSaveDataLoaded();
        }
        else
        {
            FunctionController.I.OnSaveDataLoaded();
        }

        //バージョンアップチェック
        VersionUpCheck();

        // BackToHome is consumed here: the dialog opens unless suppressed, both tutorial stop
        // flags are cleared and the flag is reset.
        if (BackToHome)
        {
            if (!DontOpenMoveFriendIslandDialog)
            {
                UIController.OpenDialog("DialogMoveFriendIsland", true);
            }
            TutorialLine.StopTutorial = false;
            TutorialLine.StopTutorialByNews = false;
            BackToHome = false;
        }

        if (DontOpenMoveFriendIslandDialog)
        {
            DontOpenMoveFriendIslandDialog = false;
        }

        // Retains or releases the friend island atlas when the island type changed since the
        // previous scene.
        _ManageFriendAtlas();


        // Starts the foreground timer that NativeOnPause and NativeOnDestroy report.
        m_ResumeTime = GetNowTime();

        Singleton<GameService>.I.AutoLogInGameService();
        AchievementController.sInstance.ResentUnlockAchievements();

        //プッシュ通知
        if (!FriendIslandController.In())
        {
            NetworkNative.createRegistrationId();
        }
        
        // The fishing point is initialised only on the home island.
        if (!FriendIslandController.In())
        {
            FishingController.sInstance.m_FishingPoint.Initialize();
        }
        
        bool finish;
        // When the download list check returns false, the download of the version dictionary
        // starts.
        if (!ResourceManager.CheckDownLoadList(out finish))
        {
            Singleton<ResourceManager>.I.DownloadVersionDicStart();
        }
    }

    /// <summary>
    /// Read by Start to pick music, to skip the backup and logs, and to open the move dialog; Start
    /// then clears it.
    /// </summary>
    public static bool BackToHome = false;
    public static bool DontOpenMoveFriendIslandDialog = false;


    /// <summary>
    /// Deferred creation settings: at most LATE_ACT_CNT queued actions run per batch, and a batch
    /// runs every LATE_ACT_FRAME frames. With both at 2, ten queued objects are created in five
    /// batches over about ten frames.
    /// </summary>
    static readonly int LATE_ACT_CNT = 2;
    static readonly int LATE_ACT_FRAME = 2;

    /// <summary>
    /// Queue filled by MapSet. Update runs entries from the front and, once the queue empties,
    /// re-checks all connected decoration parts.
    /// </summary>
    List<LateAction> m_lateAction = new List<LateAction>();
    int m_lateActionTime = LATE_ACT_FRAME;
    /// <summary>
    /// One deferred call: func is invoked with argv. argv carries the map index, so the lambda does
    /// not capture the shared for-loop variable.
    /// </summary>
    private class LateAction
    {
        public Action<object> func;
        public object argv;
    }

    /// <summary>
    /// Does nothing on friend islands. The debug flag sends "1" instead of "0" with the login bonus
    /// request.
    /// </summary>
    public static void OpenLogInBonus(bool isResume = false)
    {
        if (FriendIslandController.In())
        {
            return;
        }
        WebRequest.sInstance.StartLoginBonus(Property.debugDaylyBonus ? "1" : "0", isResume);
    }

    /// <summary>
    /// Does nothing on friend islands. Otherwise resets the campaign parameters when an
    /// EventController exists, then refreshes the server status.
    /// </summary>
    public static void SetServerStatus()
    {
        if (FriendIslandController.In())
        {
            return;
        }
        if (EventController.sInstance != null)
        {
            EventController.sInstance.ResetCampaignParameter();
        }
        ServerStatusController.sInstance.SetServerStatus();
    }

    /// <summary>
    /// Shows the present icon only when the fetched list is non-empty. No failure handler is
    /// passed.
    /// </summary>
    public void CheckPresentBox()
    {
        if (FriendIslandController.In())
        {
            return;
        }
        WebRequest.sInstance.GetPresentList((result) =>
        {
            UIController.SetPresentIconVisibility(result.list.Count > 0);
        }, null);
    }

    /// <summary>
    /// Runs once from the first Update. It checks both connected decoration layers, the under layer
    /// first, and starts CheckLineMatching if a matching token is stored.
    /// </summary>
    public void SecondStart()
    {
        m_UnderConnectDecoPart.AllDecoPartCheck();
        m_ConnectDecoPart.AllDecoPartCheck();
        if (LINEMatching.CheckLineMatchingToken())
        {
            StartCoroutine(CheckLineMatching());
        }
    }

    /// <summary>
    /// Returns true when some other fishing rod whose fishing level requirement is already met has
    /// a larger WaitTime than rod. rod must appear in m_ItemList, because tmp is dereferenced.
    /// </summary>
    public bool checkRod1(ItemList rod)
    {
        ItemListParam.InnerClass[] itemList = sInstance.m_ItemList.Param;
        var list = itemList.Where(c => c.ShopType == ShopType.FISHINGROD).ToList();
        var tmp = itemList.FirstOrDefault(c => c.ObjectName == rod);

        for (int i = 0; i < list.Count; i++)
        {
            FishingRodParam.Param fishingRodParam = FishingController.GetRodParam(list[i].ObjectName);
            if (fishingRodParam != null && fishingRodParam.UnlockFishingLevel <= FishingController.GetLevel() && rod != list[i].ObjectName && tmp.WaitTime < list[i].WaitTime)
            {
                return true;
            }
        }
        return false;

    }
    /// <summary>
    /// Like checkRod1, but considers only rods the player has bought and applies no fishing level
    /// test.
    /// </summary>
    public bool checkRod2(ItemList rod)
    {
        ItemListParam.InnerClass[] itemList = sInstance.m_ItemList.Param;
        var list = itemList.Where(c => c.ShopType == ShopType.FISHINGROD).ToList();
        var tmp = itemList.FirstOrDefault(c => c.ObjectName == rod);

        for (int i = 0; i < list.Count; i++)
        {
            if (FishingController.GetRodBuyStatus(list[i].ObjectName.ToString()) && rod != list[i].ObjectName)
            {
                FishingRodParam.Param fishingRodParam = FishingController.GetRodParam(list[i].ObjectName);
                if (fishingRodParam != null && tmp.WaitTime < list[i].WaitTime)
                {
                    return true;
                }
            }
        }
        return false;
    }

     /// <summary>
     /// Guards CheckLineMatching so that at most one GetMyIsland request is in flight, even when
     /// several of these coroutines run after repeated resumes.
     /// </summary>
     bool isGetMyIslandAccess = false;                    //  GetMyIsland通信中ならtrue

    /// <summary>
    /// リンク先から戻ってきた時に自分のidを確認してwebにリンク解除処理を送っているかの確認
    /// </summary>
    /// <returns></returns>
    public  IEnumerator CheckLineMatching()
    {
        // Loops once per frame while a matching token exists. A request is sent only when no
        // dialog is at the front, no request is pending and, if a BootController exists, its
        // opening is null. The loop ends only when the token is cleared, for example by
        // FriendQuickPermitSuccessInGameScene.
        yield return new WaitForSeconds(1f);             //  起動した直後は誰か来ている可能性があるので、1秒待ってから起動
        while (LINEMatching.CheckLineMatchingToken())   //  トークンがあれば繋がりが確定するので、ウィンドウを作成する
        {
            if (BootController.sInstance != null)      
            {
                if (BootController.sInstance.m_opening == null && Singleton<DialogManager>.I.ForefrontPanel == null && !isGetMyIslandAccess)
                {                                                                 //  ボードコンテンツが表示中でなくウィンドウが表示されていないならつながり解除できる
                    isGetMyIslandAccess = true;  
                    WebRequest.sInstance.GetMyIsland((result) => { GetMyIslandSuccess(); },
                        () => { GetMyIslandfailed(); }, true);
                }
            }
            else
            {
                if (Singleton<DialogManager>.I.ForefrontPanel == null && !isGetMyIslandAccess)
                {                                                                 //  ボードコンテンツが表示中でなくウィンドウが表示されていないならつながり解除できる
                    isGetMyIslandAccess = true;
                    WebRequest.sInstance.GetMyIsland((result) => { GetMyIslandSuccess(); },
                        () => { GetMyIslandfailed(); }, true);
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// リンク先に遷移後、割り込み等でウィンドウを消しているのでここでウィンドウを再作成する
    /// </summary>
    public void GetMyIslandSuccess()
    {
        // Reopens the matching menu and releases the request guard. If the token is still present,
        // the loop may request again once no dialog is at the front.
        UIController.OpenDialog("DialogLineMatchingMenu");
        isGetMyIslandAccess = false;
    }

    /// <summary>
    /// 繋がりの確認ができなかった場合のウィンドウ
    /// </summary>
    public void GetMyIslandfailed()
    {
        // Shows the error dialog and releases the request guard for the polling loop.
        Debug.Log("GetMyIslandfailedError");
        UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("INVITE_MYISLAND_ERROR_TEXT1"), null, null, false);
        isGetMyIslandAccess = false;
    }
    
    /// <summary>
    /// Per-frame order: deferred creations, the one-time SecondStart, the save timer, the position
    /// tween, the size tween, the back key, then the level-up dialog.
    /// </summary>
    void Update()
    {
        if (m_lateAction.Count > 0)
        {
            // The frame countdown runs only while the queue is non-empty. Starting from 2, the
            // first batch therefore runs on the second frame after MapSet fills the queue.
            m_lateActionTime--;
            if (m_lateActionTime <= 0)
            {
                // フレームが来たので処理
                List<LateAction> done = new List<LateAction>();
                // Runs the first two entries by position. They are collected in done and removed
                // after the loop, so indexing stays stable while the actions run.
                for (int i = 0; i < LATE_ACT_CNT && i < m_lateAction.Count; ++i)
                {
                    // i番目をテーブルから参照して処理
                    m_lateAction[i].func(m_lateAction[i].argv);
                    done.Add(m_lateAction[i]);
                }

                // 終了チェック
                foreach (var x in done)
                {
                    m_lateAction.Remove(x);
                }
                // Once the last deferred object exists, connected decoration parts are recomputed
                // with every piece present.
                if (m_lateAction.Count <= 0)
                {
                    m_UnderConnectDecoPart.AllDecoPartCheck();
                    m_ConnectDecoPart.AllDecoPartCheck();
                }
                // タイマー更新
                m_lateActionTime = LATE_ACT_FRAME;
            }
        }

        if(m_SecondStartFlag)
        {
            SecondStart();
            m_SecondStartFlag = false;
        }
        
        ServerRequestCheck();

        // m_CameraMoveDeltaTime is both the elapsed time and the Lerp factor. Each frame the
        // camera covers that fraction of the remaining distance: about 3% at first at 30 fps, a
        // growing share later. It lands exactly on the target once the factor is clamped to 1
        // after one second.
        if (m_CameraMoveFlag)
        {
            m_CameraMoveDeltaTime += Time.deltaTime;
            if (m_CameraMoveDeltaTime >= 1.0f)
            {
                m_CameraMoveDeltaTime = 1.0f;
                m_CameraMoveFlag = false;
            }
            CameraMove();
            // The factor is reset only after that final snap, so the next move starts from zero.
            if (m_CameraMoveDeltaTime == 1.0f)
            {
                m_CameraMoveDeltaTime = 0.0f;
            }
        }

        // The size tween works the same way. On completion it immediately starts a position move
        // toward whatever m_ToCameraPos holds, which SetCameraMoveOrder fills.
        if (m_CameraSizeFlag)
        {
            m_CameraSizeDeltaTime += Time.deltaTime;
            if (m_CameraSizeDeltaTime >= 1.0f)
            {
                m_CameraSizeDeltaTime = 1.0f;
                m_CameraSizeFlag = false;
            }
            CameraSize();
            if (m_CameraSizeDeltaTime == 1.0f)
            {
                m_CameraSizeDeltaTime = 0.0f;
                m_CameraMoveRate = 1.0f;
                m_CameraMoveFlag = true;
            }
        }

        // Escape quits only when no dialog is at the front and the processing facility UI is
        // closed. A purchase in progress during moving mode is cancelled first.
        if (m_Quit)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (Singleton<DialogManager>.I.ForefrontPanel == null && !UIController.IsOpenProcessingFacilityUI())
                {
                    if (TouchController.GetMovingModeFlag() && TouchController.sInstance.GetPurchaseFlag())
                    {
                        TouchController.sInstance.SetPurchaseFlag(false);
                        TouchController.SetRubyRubyPurchaseFlag(false);
                    }
                    Native.applicationQuit();
                }
            }
        }

        //レベルアップ
        if (PlayerController.GetLvUpFlag() && IsTouchFree())
        {
            UIController.OpenDialog("DialogLevelUp");
            SoundManager.GetInstance().PlayJingle(SoundManager.JINGLE.LevelUp);
        }
    }

    /// <summary>
    /// Every 300 seconds of accumulated frame time on the home island, the user parameters are sent
    /// to the server. On friend islands the timer does not advance.
    /// </summary>
    private void ServerRequestCheck()
    {
        if (FriendIslandController.In())
        {
            return;
        }

        m_ServerRequestTimer += Time.deltaTime;
        if (m_ServerRequestTimer > 300)
        {
           WebRequest.sInstance.SaveUserParamater();
            m_ServerRequestTimer = 0;
        }
    }

    public int GetBeachOrder(){
    	return 0;
    }

    // prefabLoad.
    public GameObject GetItemPrefab(string prefabName)
    {
        // Returns the prefab at Resources path prefabName and caches hits. A missing prefab is not
        // cached, so every later call retries Resources.Load and returns null again.
        if (m_ItemPrefabs.ContainsKey(prefabName))
        {
            return m_ItemPrefabs[prefabName];
        }
        GameObject prefab = Resources.Load(prefabName) as GameObject;

        if (prefab != null)
        {
            this.m_ItemPrefabs.Add(prefabName, prefab);
        }

        return prefab;
    }

    /// <summary>
    /// Returns a snapshot of the cache as a new list, so callers can iterate it while GetItemPrefab
    /// adds entries.
    /// </summary>
    public List<KeyValuePair<string, GameObject>> GetItemPrefabList()
    {
        List<KeyValuePair<string, GameObject>> prefabList = new List<KeyValuePair<string, GameObject>>();

        foreach (KeyValuePair<string, GameObject> pair in m_ItemPrefabs)
        {
            prefabList.Add(pair);
        }

        return prefabList;
    }

    /// <summary>
    /// Instantiates a purchased item, parents it by kind, places it on a cell and hands it to
    /// TouchController.ItemDisposition. The cell is initMapId, or, when that is -1, the grid cell
    /// whose point equals the point nearest the camera. Returns the object's ObjectManager, which
    /// is null if the prefab has none; returns null with an error log when the prefab cannot be
    /// loaded.
    /// </summary>
    public ObjectManager ItemPurchase(ItemList item, bool ruby = false, bool hasTurned = false, int initMapId = -1)
    {
        string itemName = item.ToString();
        bool isFieldCountOver = false;
        int fbCnt = 0;
        // Preloads the shed, field and fruit tree prefabs. The loop below runs once per cached
        // entry, which also bounds how often the FIELD repeat can run.
        GetItemPrefab(ItemList.FIELD.ToString());
        GetItemPrefab(ItemList.FLOWERBED.ToString());
        GetItemPrefab(ItemList.CHICKENCOOP.ToString());
        GetItemPrefab(ItemList.APIARY.ToString());
        GetItemPrefab(ItemList.COWPASTURE.ToString());
        GetItemPrefab(ItemList.PIGPEN.ToString());
        GetItemPrefab(ItemList.BANANATREE.ToString());
        GetItemPrefab(ItemList.APPLETREE.ToString());
        GetItemPrefab(ItemList.CACAOTREE.ToString());
        GetItemPrefab(ItemList.COCONUTTREE.ToString());
        GetItemPrefab(ItemList.FIELD.ToString());
        GetItemPrefab(ItemList.PEARTREE.ToString());

        List<KeyValuePair<string, GameObject>> prefabList = GetItemPrefabList();

        // Each pass looks up the item's prefab again. The first successful pass returns, unless
        // the FIELD repeat below applies.
        for (int cnt = 0; cnt < prefabList.Count; cnt++)
        {
            GameObject prefab = GetItemPrefab(itemName);
            if (prefab != null)
            {
                isFieldCountOver = true;
                Debug.Log("m_ItemPrefabs:" + prefab);

                GameObject obj = (GameObject)Instantiate(prefab);
                obj.transform.name = obj.transform.name.Replace("(Clone)", string.Empty);
                DecoPartConnect deco = obj.GetComponent<DecoPartConnect>();
                DecoPartTile tile = obj.GetComponent<DecoPartTile>();
                // Fields and flower beds take as id the number of siblings before them, so ids run
                // 0, 1, 2 in creation order. Animal sheds number themselves the same way through
                // m_DomesticAnimalProperId.
                if (item == ItemList.FIELD)
                {
                    FieldManager field = obj.GetComponent<FieldManager>();
                    if (field != null)
                    {
                        field.m_State = FieldManager.FieldState.NONE;
                        field.m_FieldId = m_FieldBox.transform.childCount;
                        field.m_GrowItem = ItemList.NONE;
                    }
                    obj.transform.parent = m_FieldBox.transform;
                }
                else if (item == ItemList.FLOWERBED)
                {
                    FlowerBedManager flowerBed = obj.GetComponent<FlowerBedManager>();
                    if (flowerBed != null)
                    {
                        flowerBed.m_GrowState = FlowerBedManager.GrowState.NONE;
                        flowerBed.m_FieldId = m_FlowerBedBox.transform.childCount;
                        flowerBed.m_GrowItem = ItemList.NONE;
                    }
                    obj.transform.parent = m_FlowerBedBox.transform;
                }
                else if (item == ItemList.CHICKENCOOP)
                {
                    DomesticAnimalManager domesticAnimal = obj.GetComponent<DomesticAnimalManager>();
                    if (domesticAnimal != null)
                    {
                        domesticAnimal.m_DomesticAnimalProperId = m_ChickenCoopBox.transform.childCount;
                        domesticAnimal.transform.parent = m_ChickenCoopBox.transform;
                    }
                }
                else if (item == ItemList.APIARY)
                {
                    DomesticAnimalManager domesticAnimal = obj.GetComponent<DomesticAnimalManager>();
                    if (domesticAnimal != null)
                    {
                        domesticAnimal.m_DomesticAnimalProperId = m_ApiaryBox.transform.childCount;
                        domesticAnimal.transform.parent = m_ApiaryBox.transform;
                    }
                }
                else if (item == ItemList.COWPASTURE)
                {
                    DomesticAnimalManager domesticAnimal = obj.GetComponent<DomesticAnimalManager>();
                    if (domesticAnimal != null)
                    {
                        domesticAnimal.m_DomesticAnimalProperId = m_CowPastureBox.transform.childCount;
                        domesticAnimal.transform.parent = m_CowPastureBox.transform;
                    }
                }
                else if (item == ItemList.PIGPEN)
                {
                    DomesticAnimalManager domesticAnimal = obj.GetComponent<DomesticAnimalManager>();
                    if (domesticAnimal != null)
                    {
                        domesticAnimal.m_DomesticAnimalProperId = m_PigPenBox.transform.childCount;
                        domesticAnimal.transform.parent = m_PigPenBox.transform;
                    }
                }
                else if (item == ItemList.BANANATREE
                        || item == ItemList.APPLETREE
                        || item == ItemList.CACAOTREE
                        || item == ItemList.COCONUTTREE
                        || item == ItemList.PEARTREE)
                {
                    obj.transform.parent = m_ValuableTreeBox.transform;
                }
                else if (deco != null)
                {
                    obj.transform.parent = m_ConnectDecoPart.transform;
                    if (MapController.IsRoadObject(item))
                    {
                        obj.transform.parent = m_UnderConnectDecoPart.transform;
                    }
                }
                else if (tile != null)
                {
                    obj.transform.parent = m_TileBox.transform;
                }
                else
                {
                    obj.transform.parent = m_Game.transform;
                }

                // Processing facilities are moved under m_FacilityBox, overriding whichever parent
                // was chosen above.
                ProcessingFacilityManager processingFacility = obj.GetComponent<ProcessingFacilityManager>();
                if (processingFacility != null)
                {
                    processingFacility.PurchaseSet();
                    processingFacility.transform.parent = m_FacilityBox.transform;
                }

                int mapId = -1;
                if (initMapId == -1)
                {
                    Vector3 nearPoint = m_TouchController.CheckNearPoint(m_MainCamera.transform.position);

                    // Scans every cell. If several cells share the point, the last one wins; if
                    // none matches, mapId stays -1.
                    for (int mapCnt = 0; mapCnt < MapController.m_MapGrid.Length; mapCnt++)
                    {
                        if (MapController.m_MapGrid[mapCnt].m_MapPoint == nearPoint)
                        {
                            mapId = mapCnt;
                        }
                    }
                }
                else
                {
                    mapId = initMapId;
                }

                ObjectManager om = obj.GetComponent<ObjectManager>();
                if (om != null)
                {
                    om.SpriteLoad(false);

                    om.m_MapId = mapId;
                    om.m_Item = item;
                    om.m_ObjectType = (int)item;

                    om.m_OldMapId = -1;

                    if (hasTurned)
                    {
                        om.ObjectTurn();
                    }

                    // The local position is the cell point lowered by one unit, with z derived
                    // from the cell's y so that depth follows vertical position. A cell at y 20
                    // gives y 19 and z 10.
                    obj.transform.localPosition = new Vector3(MapController.m_MapGrid[om.m_MapId].m_MapPoint.x, MapController.m_MapGrid[om.m_MapId].m_MapPoint.y - 1, MapController.m_MapGrid[om.m_MapId].m_MapPoint.y - 10);
                    if (!m_FieldList.Contains(om))
                    {
                        m_FieldList.Add(om);
                    }
                }

                // Placement mode is passed as true; ruby is passed through unchanged.
                TouchController.sInstance.ItemDisposition(obj, true, ruby);
                // Before forced placement ends, a FIELD purchase repeats: cnt is decremented so
                // the loop runs again, and fbCnt stops it after three repeats. That gives four
                // fields per call, and the last field's ObjectManager is returned. GetCoinPrice
                // charges four times BuyMoney for FIELD in the same phase.
                if (item == ItemList.FIELD && fbCnt < 3 && !ForceDispositionManager.IsEnded)
                {
                    cnt--;
                    fbCnt++;
                }
                else
                {
                    return om;
                }
            }
        }
        Debug.LogError("Not found " + itemName + " prefab in GameController's prefab list.");
        return null;
    }

    /// <summary>
    /// Recreates an item being re-placed. Instancing and cell lookup match ItemPurchase, but the
    /// object is flagged as a buy selection and parented only by name or decoration component. It
    /// is handed to ItemDisposition with both flags false. Returns null when the prefab cannot be
    /// loaded.
    /// </summary>
    public ObjectManager ItemReposit(ItemList item, bool hasTurned = false, int initMapId = -1)
    {
        string itemName = item.ToString();

        GameObject prefab = GetItemPrefab(itemName);
        if (prefab != null)
        {
            Debug.LogError("ItemPrefabs Exist");

            
            GameObject obj = (GameObject)Instantiate(prefab);		            
            obj.transform.name = obj.transform.name.Replace("(Clone)", string.Empty);

            DecoPartConnect deco = obj.GetComponent<DecoPartConnect>();
            DecoPartTile tile = obj.GetComponent<DecoPartTile>();

            int mapId = -1;
            if (initMapId == -1)
            {
                Vector3 nearPoint = m_TouchController.CheckNearPoint(m_MainCamera.transform.position);

                for (int mapCnt = 0; mapCnt < MapController.m_MapGrid.Length; mapCnt++)
                {
                    if (MapController.m_MapGrid[mapCnt].m_MapPoint == nearPoint)
                    {
                        mapId = mapCnt;
                    }
                }
            }
            else
            {
                mapId = initMapId;
            }

            // The parent defaults to m_Game. The FIELD and FLOWERBED names override it, and a
            // decoration or tile component overrides it after that.
            obj.transform.parent = m_Game.transform;
            if (obj.name == "FIELD")
            {
                obj.transform.parent = m_FieldBox.transform;
            }

            if (obj.name == "FLOWERBED")
            {
                obj.transform.parent = m_FlowerBedBox.transform;
            }


            if (deco != null)
            {
                obj.transform.parent = m_ConnectDecoPart.transform;
                if (MapController.IsRoadObject(item))
                {
                    obj.transform.parent = m_UnderConnectDecoPart.transform;
                }
            }
            else if (tile != null)
            {
                obj.transform.parent = m_TileBox.transform;
            }

            ObjectManager om = obj.GetComponent<ObjectManager>();
            if (om != null)
            {
                om.SetBuySelectFlag();
                om.SpriteLoad(false);
                
                om.m_MapId = mapId;
                om.m_Item = item;
                om.m_ObjectType = (int)item;

                om.m_OldMapId = -1;

                if (hasTurned)
                {
                    om.ObjectTurn();
                }
                

                if (!m_FieldList.Contains(om))
                {
                    m_FieldList.Add(om);
                }

                // Positioned after registration, using the same cell-based formula as
                // ItemPurchase.
                obj.transform.localPosition = new Vector3(MapController.m_MapGrid[om.m_MapId].m_MapPoint.x, MapController.m_MapGrid[om.m_MapId].m_MapPoint.y - 1, MapController.m_MapGrid[om.m_MapId].m_MapPoint.y - 10);
            }

			TouchController.sInstance.ItemDisposition(obj,false,false);
            return om;
        }
        return null;
    }

	/// <summary>
	/// Spawns a balloon cat under m_Game, with no map placement.
	/// </summary>
	public void NyankoPurchase(){
		GameObject obj = (GameObject)Instantiate(m_BalloonCat);
		obj.transform.parent = m_Game.transform;
	}

    public void ShopExtendPurchase()
    {
        StartCoroutine(ExtendShopAnimation(TutorialController.sInstance.m_CatHouse.transform));
    }

    /// <summary>
    /// Plays a roughly seven-second sequence with touches disabled. The camera moves above the
    /// shop, and an opening effect and a drumroll play for five seconds while the shop is offset by
    /// -300 on local z. The offset is then undone, the shop state updated, stars play for two
    /// seconds and the level-up effect is tweened to zero scale. Touch comes back and the effect is
    /// destroyed only at the end.
    /// </summary>
    private IEnumerator ExtendShopAnimation(Transform shop)
    {
        TouchController.m_TouchableFlag = false;

        TutorialController.sInstance.SetMoveCamera(shop.position + new Vector3(0f, 6f, 0f), 8f);
        UIController.sInstance.ShowClackerParticle();

        shop.localPosition += new Vector3(0f, 0f, -300f);
        GameObject effect = (GameObject)Instantiate(GameController.sInstance.m_OpenEffectsPrefab);
        effect.transform.parent = shop;
        effect.transform.position = shop.position + new Vector3(0f, 3f, 3f);
        SoundManager.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);
        yield return new WaitForSeconds(5f);
        OrderShopPositionManager.sInstance.SetShop(false);
        shop.localPosition += new Vector3(0f, 0f, 300f);
        UIController.InstantiateParticle(UIController.sInstance.m_ColorfulStarParticle, shop, new Vector3(0f, 0f, 5f), 1.5f);
        yield return new WaitForSeconds(2f);
        iTween.ScaleTo(m_ShopLevelUpEffect, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "easetype", "easeInBack", "oncompleate", "ShopLevelEffectOnCompleate", "oncompleatetarget", gameObject));
        UIController.sInstance.HideClackerParticle();

        ShopDialog.m_BuyExtendShop = false;

        TouchController.m_TouchableFlag = true;
        Destroy(effect);
    }

    private void ShopLevelEffectOnStart()
    {
        m_ShopLevelUpEffect.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Hides the level-up effect and leaves its scale at zero.
    /// </summary>
    private void ShopLevelEffectOnCompleate()
    {
        m_ShopLevelUpEffect.SetActive(false);
        m_ShopLevelUpEffect.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Last shed chosen by ActivateAnimal. It is kept between calls and read by AnimalPurchaseWait.
    /// </summary>
    private Transform m_TargetAnimal;

    /// <summary>
    /// Picks a shed of the given animal kind whose proper id lies within 0..childCount-1 and that
    /// still has room. It moves the camera above that shed and activates an animal once the move
    /// ends. When several sheds qualify, the last in child order wins, because break only leaves
    /// the inner loop.
    /// </summary>
    public void ActivateAnimal(ItemList itemList)
    {
        Transform animalBox = null;
        switch (itemList)
        {
            case ItemList.CHICKEN:
                animalBox = m_ChickenCoopBox.transform;
                break;
            case ItemList.BEE:
                animalBox = m_ApiaryBox.transform;
                break;
            case ItemList.COW:
                animalBox = m_CowPastureBox.transform;
                break;
            case ItemList.PIG:
                animalBox = m_PigPenBox.transform;
                break;
            default:
                break;

        }
        Debug.Log("animalBox:" + animalBox);

        foreach (Transform childObj in animalBox)
        {

            DomesticAnimalManager domesticAnimal = childObj.GetComponent<DomesticAnimalManager>();
            if (domesticAnimal != null)
            {
                for (int cnt = 0; cnt < animalBox.childCount; cnt++)
                {
                    if (domesticAnimal.m_DomesticAnimalProperId == cnt && !domesticAnimal.IsActiveAnimalFull())
                    {
                        m_TargetAnimal = domesticAnimal.transform;
                        Debug.Log("properId:" + cnt);
                        break;
                    }
                }
            }
        }
        // When no shed qualifies this time, m_TargetAnimal keeps the value from an earlier call.
        if (m_TargetAnimal != null)
        {
            _SetCameraMove(m_TargetAnimal.transform.position + new Vector3(0, 3, 0), 5f);
            StartCoroutine(AnimalPurchaseWait());
        }
    }

    /// <summary>
    /// Starts a position tween from the current camera position to the x and y of to, keeping the
    /// camera's z.
    /// </summary>
    private void _SetCameraMove(Vector3 to, float moveRate = 5f)
    {
        m_CameraMoveRate = moveRate;
        m_CameraMoveFlag = true;
        m_FromCameraPos = m_MainCamera.transform.position;
        m_ToCameraPos = new Vector3(to.x, to.y, m_FromCameraPos.z);
    }

    /// <summary>
    /// Polls each frame until the position tween clears m_CameraMoveFlag, then activates an animal
    /// in the target shed.
    /// </summary>
    private IEnumerator AnimalPurchaseWait()
    {
        while (m_CameraMoveFlag)
        {
            yield return null;
        }

        DomesticAnimalManager domesticAnimal = m_TargetAnimal.GetComponent<DomesticAnimalManager>();
        if (domesticAnimal != null)
        {
            domesticAnimal.ActivateAnimal();
        }
    }

    /// <summary>
    /// Rebuilds the loaded map in three steps: normalises each cell's tile type, creates objects
    /// for cells whose type indexes m_ItemList, then creates wall tiles. Decorations and tile parts
    /// are queued in m_lateAction and created a few per frame by Update, while SetTempMapData
    /// reserves their cells immediately. Other objects are instantiated at once. Ends by refreshing
    /// the empty-cell list.
    /// </summary>
    public void MapSet(AnimalShedModel animalShedModel)
    {
        // Captured before the tile loop, so object creation works from the object types as loaded.
        List<int> firstObjectTypes = new List<int>();
        List<int> tileTypes = new List<int>();

        for (int index = 0; index < MapController.m_MapGrid.Length; index++)
        {
            firstObjectTypes.Add(MapController.m_MapGrid[index].m_ObjectType);
        }

        // Object types that keep a cell's NOT_TILE_GRID marking in the loop below. Each cell's
        // type is compared after Math.Abs.
        List<int> dPartList = new List<int>();  //特殊配置物

        dPartList.Add(13);
        dPartList.Add(14);
        dPartList.Add(15);
        dPartList.Add(16);
        dPartList.Add(17);
        dPartList.Add((int)ItemList.ROCK);
        dPartList.Add((int)ItemList.TREE1);
        dPartList.Add((int)ItemList.TREE2);
        dPartList.Add((int)ItemList.TREE3);
        dPartList.Add((int)ItemList.SLOPE);

        // Every path adds exactly one tileTypes entry per cell, so tileTypes[index] stays aligned
        // with m_MapGrid[index].
        for (int index = 0; index < MapController.m_MapGrid.Length; index++)
        {
            // Cell 764, where FirstObjectSet puts the first star rock, is not left with tile type
            // -1.
            if (index == 764 && MapController.m_MapGrid[index].m_TileType == -1)
            {
                MapController.m_MapGrid[index].m_TileType = MAP_ID.NOT_TILE_GRID;
            }

            // These five cells are FirstObjectSet's four FLOWERPINK cells plus
            // GODDESSSTATUES_MAP_ID. Once the staircase is open, a NOT_TILE_GRID marking on them
            // goes back to -1; before that, a -1 becomes NOT_TILE_GRID.
            if (MapController.sInstance.m_BrokenStaircase.HasOpenedStaircase())
            {
                switch (index)
                {
                    case 1033:
                    case 1034:
                    case 1035:
                    case 1004:
                    case 1064:
                        if (MapController.m_MapGrid[index].m_TileType == MAP_ID.NOT_TILE_GRID)
                        {
                            MapController.m_MapGrid[index].m_TileType = -1;
                        }
                        break;
                }
            }
            else
            {
                switch (index)
                {
                    case 1033:
                    case 1034:
                    case 1035:
                    case 1004:
                    case 1064:
                        if (MapController.m_MapGrid[index].m_TileType == -1)
                        {
                            MapController.m_MapGrid[index].m_TileType = MAP_ID.NOT_TILE_GRID;
                        }
                        break;
                }
            }

            // An untiled cell holding one of these structures gets a -1100 entry and is marked
            // NOT_TILE_GRID. The tile pass skips -1100 because it is negative.
            if (MapController.m_MapGrid[index].m_TileType == -1)
            {
                if (MapController.m_MapGrid[index].m_ObjectType == MAP_ID.UNDEVELOPED ||
                        MapController.m_MapGrid[index].m_ObjectType == MAP_ID.CATHOUSE ||
                        MapController.m_MapGrid[index].m_ObjectType == MAP_ID.CATWALK ||
                        MapController.m_MapGrid[index].m_ObjectType == MAP_ID.BRIDGE ||
                        MapController.m_MapGrid[index].m_ObjectType == MAP_ID.RESERVE_REMOVED ||
                        MapController.m_MapGrid[index].m_ObjectType == MAP_ID.NOT_GRID ||
                        MapController.m_MapGrid[index].m_ObjectType == (int)ItemList.SLOPE)
                {
                    tileTypes.Add(-1100);
                    MapController.m_MapGrid[index].m_TileType = MAP_ID.NOT_TILE_GRID;
                    continue;   //InitialTileの型を検索後無視
                }
            }

            tileTypes.Add(MapController.m_MapGrid[index].m_TileType);

            // Any other NOT_TILE_GRID cell goes back to -1, unless it holds a listed or structural
            // object type or is one of the six fixed cells handled above.
            if (!dPartList.Contains(Math.Abs(MapController.m_MapGrid[index].m_ObjectType)) &&
                MapController.m_MapGrid[index].m_TileType == MAP_ID.NOT_TILE_GRID &&
                MapController.m_MapGrid[index].m_ObjectType != MAP_ID.UNDEVELOPED &&
                MapController.m_MapGrid[index].m_ObjectType != MAP_ID.CATHOUSE &&
                MapController.m_MapGrid[index].m_ObjectType != MAP_ID.CATWALK &&
                MapController.m_MapGrid[index].m_ObjectType != MAP_ID.BRIDGE &&
                MapController.m_MapGrid[index].m_ObjectType != MAP_ID.RESERVE_REMOVED &&
                MapController.m_MapGrid[index].m_ObjectType != MAP_ID.NOT_GRID &&
                index != 764 &&
                index != 1004 &&
                index != 1033 &&
                index != 1035 &&
                index != 1064 &&
                index != 1034)
            {
                MapController.m_MapGrid[index].m_TileType = -1;
            }
        }

        // Tracks which processing facility types have been seen. Only the first cell holding each
        // type creates an object; later cells with the same type are cleared to -1.
        Dictionary<ItemList, bool> expectItemTypes = new Dictionary<ItemList, bool>();
        expectItemTypes.Add(ItemList.BAKERY, false);
        expectItemTypes.Add(ItemList.DAIRY, false);
        expectItemTypes.Add(ItemList.FRYER, false);
        expectItemTypes.Add(ItemList.SMOKING, false);
        expectItemTypes.Add(ItemList.GRILL, false);
        expectItemTypes.Add(ItemList.BLENDER, false);
        expectItemTypes.Add(ItemList.POT, false);
        expectItemTypes.Add(ItemList.ICECREAMMAKER, false);
        expectItemTypes.Add(ItemList.KITCHEN, false);
        expectItemTypes.Add(ItemList.CAKEOVEN, false);
        expectItemTypes.Add(ItemList.TOFUFACTORY, false);
        expectItemTypes.Add(ItemList.STEAMER, false);
        expectItemTypes.Add(ItemList.HAMBURGERSHOP, false);
        expectItemTypes.Add(ItemList.PANCAKESHOP, false);
        expectItemTypes.Add(ItemList.SMOOTHIE, false);
        expectItemTypes.Add(ItemList.BREADFACTORY, false);
        expectItemTypes.Add(ItemList.BBQGRILL, false);
        expectItemTypes.Add(ItemList.SUSHISHOP, false);
        expectItemTypes.Add(ItemList.SANDWICHFACTORY, false);
        expectItemTypes.Add(ItemList.ODENSTAND, false);

        for (int index = 0; index < firstObjectTypes.Count; index++)
        {
            int itemId = firstObjectTypes[index];
            // Only non-negative ids inside the item table, other than CATWALK, create objects.
            if (0 <= itemId && itemId < m_ItemList.Param.Length && itemId != MAP_ID.CATWALK)
            {

                if (expectItemTypes.ContainsKey((ItemList)itemId))
                {
                    if (expectItemTypes[(ItemList)itemId])
                    {
                        MapController.m_MapGrid[index].m_ObjectType = -1;
                        continue;
                    }
                    else
                    {
                        expectItemTypes[(ItemList)itemId] = true;
                    }
                }

                string itemName = m_ItemList.Param[itemId].ObjectName.ToString();
                bool isWallDPart = m_ItemList.Param[itemId].TileDecoPartsFlag;
                GameObject itemObj = GetItemPrefab(itemName);

                // Wall decoration parts move from the object layer to the tile layer: the cell's
                // object type is cleared and the id is stored in tileTypes for the second pass.
                if (isWallDPart && itemObj != null)
                {
                    MapController.m_MapGrid[index].m_ObjectType = -1;
                    tileTypes[index] = itemId;
                    continue;
                }

                if (!isWallDPart && itemObj != null)
                {
                    if (m_ItemList.Param[itemId].ShopType == ShopType.DECORATION ||
                        m_ItemList.Param[itemId].ShopType == ShopType.SEASON ||
                        m_ItemList.Param[itemId].ShopType == ShopType.NONSEASON)
                    {
                        // Deferred creation. The lambda captures the per-iteration locals itemObj,
                        // itemId and itemName, while the map index travels in argv.
                        m_lateAction.Add(new LateAction
                        {
                            argv = index,
                            func = (o) =>
                            {
                                int i = (int)o;
                                CreateItemObject(itemObj, itemId, i, itemName);
                            },
                        });
                        // Reserves the cells now, so later code sees them occupied before the
                        // deferred object exists.
                        SetTempMapData(itemId, index, itemName);
                    }
                    else
                    {
                        CreateItemObject(itemObj, itemId, index, itemName);
                    }
                }
            }
        }

        // Second pass: queues wall tiles from tileTypes, including the ids the first pass moved
        // there.
        for (int index = 0; index < tileTypes.Count; index++)
        {
            int itemId = tileTypes[index];
            if (0 <= itemId && itemId < m_ItemList.Param.Length && itemId != MAP_ID.CATWALK)
            {
                string itemName = m_ItemList.Param[itemId].ObjectName.ToString();
                GameObject itemPrefab = GetItemPrefab(itemName);
                bool isWallDPart = m_ItemList.Param[itemId].TileDecoPartsFlag;

                if (isWallDPart && itemPrefab != null)
                {
                    m_lateAction.Add(new LateAction
                    {
                        argv = index,
                        func = (o) =>
                        {
                            int i = (int)o;
                            CreateTileObject(itemPrefab, itemId, i);
                        },
                    });
                    SetTempMapData(itemId, index, itemName, true);
                }
            }
        }
        MapController.SetEmptyMapId();

    }

    /// <summary>
    /// Instantiates a saved object on mapId, with its parent chosen from the item name. For ROCK,
    /// ROCKSTAR, the statue, FLOWERPINK and the trees the collider is enabled, and for SLOPE the
    /// Slope component, only when the cell's m_IsExtended is set. A facility or decoration
    /// component then overrides the parent, and objects whose cell is in the player's turned list
    /// are mirrored.
    /// </summary>
    private void CreateItemObject(GameObject itemObj, int itemId, int mapId, string itemName)
    {

        GameObject childObj = (GameObject)Instantiate(itemObj);
        childObj.transform.name = childObj.transform.name.Replace("(Clone)", string.Empty);

        switch (itemName)
        {
            case "FIELD":
                FieldManager fieldManager = childObj.GetComponent<FieldManager>();
                if (fieldManager != null)
                {
                    fieldManager.m_FieldId = m_FieldBox.transform.childCount;
                    fieldManager.transform.parent = m_FieldBox.transform;
                }
                break;
            case "FLOWERBED":
                FlowerBedManager flowerBedManager = childObj.GetComponent<FlowerBedManager>();
                if (flowerBedManager != null)
                {
                    flowerBedManager.m_FieldId = m_FlowerBedBox.transform.childCount;
                    flowerBedManager.transform.parent = m_FlowerBedBox.transform;
                }
                break;
            case "CHICKENCOOP":
                DomesticAnimalManager access_chicken = childObj.GetComponent<DomesticAnimalManager>();
                if (access_chicken != null)
                {
                    access_chicken.transform.parent = m_ChickenCoopBox.transform;
                }
                break;
            case "APIARY":
                DomesticAnimalManager access_be = childObj.GetComponent<DomesticAnimalManager>();
                if (access_be != null)
                {
                    access_be.transform.parent = m_ApiaryBox.transform;
                }
                break;
            case "COWPASTURE":
                DomesticAnimalManager access_cow = childObj.GetComponent<DomesticAnimalManager>();
                if (access_cow != null)
                {
                    access_cow.transform.parent = m_CowPastureBox.transform;
                }
                break;
            case "PIGPEN":
                DomesticAnimalManager access_pig = childObj.GetComponent<DomesticAnimalManager>();
                if (access_pig != null)
                {
                    access_pig.transform.parent = m_PigPenBox.transform;
                }
                break;
            case "BANANATREE":
            case "APPLETREE":
            case "CACAOTREE":
            case "COCONUTTREE":
            case "PEARTREE":
                TreeManager access_valuableTree = childObj.GetComponent<TreeManager>();
                if (access_valuableTree != null)
                {
                    access_valuableTree.transform.parent = m_ValuableTreeBox.transform;
                }
                break;
            case "ROCK":
                childObj.transform.parent = m_RockBox.transform;
                childObj.GetComponent<MeshCollider>().enabled = MapController.m_MapGrid[mapId].m_IsExtended;
                break;
            case "ROCKSTAR":
                childObj.transform.parent = m_StarRockBox.transform;
                childObj.GetComponent<MeshCollider>().enabled = MapController.m_MapGrid[mapId].m_IsExtended;
                break;
            case "GODDESSSTATUES":
                childObj.transform.parent = m_Game.transform;
                childObj.GetComponent<MeshCollider>().enabled = MapController.m_MapGrid[mapId].m_IsExtended;
                break;
            case "FLOWERPINK":
                childObj.transform.parent = m_Game.transform;
                childObj.GetComponent<MeshCollider>().enabled = MapController.m_MapGrid[mapId].m_IsExtended;
                break;
            case "TREE1":
            case "TREE2":
            case "TREE3":
                childObj.transform.parent = m_TreeBox.transform;
                childObj.GetComponent<MeshCollider>().enabled = MapController.m_MapGrid[mapId].m_IsExtended;
                break;
            case "SLOPE":
                childObj.transform.parent = m_Game.transform;
                childObj.GetComponent<Slope>().enabled = MapController.m_MapGrid[mapId].m_IsExtended;
                break;
            default:
                childObj.transform.parent = m_Game.transform;
                break;
        }

        ProcessingFacilityManager processingFacility = childObj.GetComponent<ProcessingFacilityManager>();
        if (processingFacility != null)
        {
            processingFacility.transform.parent = m_FacilityBox.transform;
        }

        DecoPartConnect deco = childObj.GetComponent<DecoPartConnect>();
        if (deco != null)
        {
            childObj.transform.parent = m_ConnectDecoPart.transform;
            if (MapController.IsRoadObject((ItemList)itemId))
            {
                childObj.transform.parent = m_UnderConnectDecoPart.transform;
            }
        }

        ObjectManager objManager = childObj.GetComponent<ObjectManager>();
        if (objManager != null)
        {
            objManager.SpriteLoad(false);

            objManager.m_OldMapId = -1;

            objManager.SetOnMap(mapId, itemId);

            if (PlayerController.GetTurnObjectMapId().Contains((int)objManager.m_MapId))
            {
                objManager.ObjectTurn();
            }
            if (!m_FieldList.Contains(objManager))
            {
                m_FieldList.Add(objManager);
            }
        }
    }

    /// <summary>
    /// Instantiates a wall tile under m_TileBox. An instance without a DecoPartTile is left as
    /// created, unnamed and unregistered. Tiles are mirrored according to the separate turned-tile
    /// list.
    /// </summary>
    private void CreateTileObject(GameObject itemPrefab, int itemId, int mapId)
    {
        GameObject childObj = (GameObject)Instantiate(itemPrefab);

        DecoPartTile dPartTile = childObj.GetComponent<DecoPartTile>();
        if (dPartTile != null)
        {
            childObj.transform.name = childObj.transform.name.Replace("(Clone)", string.Empty);
            childObj.transform.parent = m_TileBox.transform;

            ObjectManager objManager = childObj.GetComponent<ObjectManager>();
            if (objManager != null)
            {
                objManager.SpriteLoad(false);

                objManager.m_OldMapId = -1;

                objManager.SetOnMap(mapId, itemId);

                if (PlayerController.GetTurnTileMapId().Contains((int)objManager.m_MapId))
                {
                    objManager.ObjectTurn();

                }
                if (!m_FieldList.Contains(objManager))
                {
                    m_FieldList.Add(objManager);
                }
            }
        }

    }

    /// <summary>
    /// Registers objType on the grid without an object. The footprint side comes from the item's
    /// DiamondSide through EdgeLength.
    /// </summary>
    private void SetTempMapData(int objType, int mapId, string objName, bool isTile = false)
    {
        ItemList kind = (ItemList)objType;
        int sides = EdgeLength(GetDiamondSide(kind));

        MapController.SetObjectType(mapId, sides, objType, null, objName, kind, isTile);
    }

    /// <summary>
    /// Returns the smallest side whose square covers diamondSize: 1 gives 1, 4 gives 2, 5 and 9
    /// give 3, and 0 or negative values give 1.
    /// </summary>
    private int EdgeLength(int diamondSize)
    {
        int len = 1;
        for (; len * len < diamondSize; ++len) ;

        return len;
    }

    /// <summary>
    /// Places every cat that is not working at random positions.
    /// </summary>
    public void CatCreate()
    {
        int createCat = PlayerController.GetAllCatCount() - PlayerController.GetWarkingCatCount();
        CatController.SetNewCatsRandomPosition(createCat);
    }

    /// <summary>
    /// Builds the starting island. It loads the needed prefabs, then walks the cache and places
    /// each known prefab on fixed cells: four fields, a coop, rocks, three tree kinds, the statue,
    /// FLOWERPINK, a slope and a star rock. Cached names not handled here are ignored. Afterwards
    /// it refreshes the empty cells, initialises the shop level and saves.
    /// </summary>
    public void FirstObjectSet()
    {
        int mapId = 0;
        int ojectType = 0;

        GetItemPrefab("FIELD");
        GetItemPrefab("CHICKENCOOP");
        GetItemPrefab("ROCK");
        GetItemPrefab("TREE1");
        GetItemPrefab("TREE2");
        GetItemPrefab("TREE3");
        GetItemPrefab("GODDESSSTATUES");
        GetItemPrefab("FLOWERPINK");
        GetItemPrefab("SLOPE");
        GetItemPrefab("ROCKSTAR");

        List<KeyValuePair<string, GameObject>> prefabList = GetItemPrefabList();
        foreach (KeyValuePair<string, GameObject> pair in prefabList)
        {
            GameObject prefab = pair.Value;
            // Looks the prefab up by its own name, which equals its cache key for the names loaded
            // above.
            prefab = GetItemPrefab(prefab.transform.name);
            if (prefab == null)
            {
                continue;
            }

            if (prefab.transform.name == "FIELD")
            {
                ojectType = (int)ItemList.FIELD;

                // Four fields on fixed cells, with field ids 0 to 3, each started with StartSet.
                for (int fieldCount = 0; fieldCount < 4; fieldCount++)
                {
                    GameObject childObj = (GameObject)Instantiate(prefab);

                    switch (fieldCount)
                    {
                        case 0:
                            mapId = 72;
                            break;
                        case 1:
                            mapId = 73;
                            break;
                        case 2:
                            mapId = 102;
                            break;
                        case 3:
                            mapId = 103;
                            break;
                        default:
                            break;
                    }

                    childObj.transform.parent = m_FieldBox.transform;
                    childObj.transform.name = childObj.transform.name.Replace("(Clone)", string.Empty);
                    ObjectManager objManager = childObj.GetComponent<ObjectManager>();
                    if (objManager != null)
                    {
                        objManager.SpriteLoad(false);

                        objManager.SetOnMap(mapId, ojectType);
                        if (!m_FieldList.Contains(objManager))
                        {
                            m_FieldList.Add(objManager);
                        }
                    }

                    FieldManager field = childObj.GetComponent<FieldManager>();
                    if (field != null)
                    {
                        field.m_FieldId = fieldCount;
                        field.StartSet();
                    }
                }
            }
            if (prefab.transform.name == "CHICKENCOOP")
            {
                ojectType = (int)ItemList.CHICKENCOOP;
                mapId = 252;

                GameObject childObj = (GameObject)Instantiate(prefab);
                childObj.transform.parent = m_ChickenCoopBox.transform;
                childObj.transform.name = childObj.transform.name.Replace("(Clone)", string.Empty);
                ObjectManager objManager = childObj.GetComponent<ObjectManager>();
                if (objManager != null)
                {
                    objManager.SpriteLoad(false);

                    objManager.SetOnMap(mapId, ojectType);
                    if (!m_FieldList.Contains(objManager))
                    {
                        m_FieldList.Add(objManager);
                    }
                }
                DomesticAnimalManager domesticAnimalManager = childObj.GetComponent<DomesticAnimalManager>();
                if (domesticAnimalManager)
                {
                    domesticAnimalManager.FirstStartSet();
                }
            }
            if (prefab.transform.name == "ROCK")
            {
                ojectType = (int)ItemList.ROCK;
                int[] mapIds = new int[]{
					26,28,62,64,90,123,145,156,173,177,
					181,212,215,247,266,298,354,450,455,474,
					477,483,492,498,517,535,541,550,553,589,
					605,617,621,638,652,655,665,678,710,716,
					722,730,732,736,747,756,773,780,798,817,
					822,838,844,849,856,862,963,969,991,994,
					1025,1088,1116,1171,1179,1266,1299,1353,1380,1384,
					1387,1471,1503,1506,1530,1534,1562,1599,1625,1651,
					1658,1009,1032,1124,1187,1190,1211,1271,1309,1362,
					1395,1399,1451,1458,1513,1575,1632,1637,980,986,
					1014,1048,1102,1135,1138,1164,1227,1281,1314,1348,
					1376,1402,1434,1438,1496,1522,1527,1554,1585,1588,
					1641,1644,1677,229};
                // Cell 229, the last entry in the rock list, is marked extended before the loop.
                MapController.m_MapGrid[229].m_IsExtended = true;

                for (int index = 0; index < mapIds.Length; index++)
                {
                    mapId = mapIds[index];

                    GameObject childObj = (GameObject)Instantiate(prefab);

                    childObj.transform.parent = m_RockBox.transform;
                    childObj.transform.name = childObj.transform.name.Replace("(Clone)", string.Empty);
                    // The collider is enabled only if the cell's object type reads -1 when the
                    // rock is created, before SetOnMap is called.
                    childObj.GetComponent<MeshCollider>().enabled = MapController.m_MapGrid[mapId].m_ObjectType == -1;
                    ObjectManager objManager = childObj.GetComponent<ObjectManager>();
                    if (objManager != null)
                    {
                        objManager.SpriteLoad(false);

                        objManager.SetOnMap(mapId, ojectType);
                        if (!m_FieldList.Contains(objManager))
                        {
                            m_FieldList.Add(objManager);
                        }
                    }
                }
            }
            if (prefab.transform.name == "TREE1" || prefab.transform.name == "TREE2" || prefab.transform.name == "TREE3")
            {
                // The tree's object type comes from parsing the prefab name as an ItemList member.
                ojectType = Convert.ToInt32(Enum.Parse(typeof(ItemList), prefab.transform.name));

                List<int> mapIds = new List<int>();
                if (prefab.transform.name == "TREE1")
                {
                    mapIds.AddRange(new int[]{ 
						2,  37, 91, 213,268,324,337,451,456,475,
						488,514,538,549,575,596,618,691,713,757,
						776,784,818,850,865,226,984,999,1011,1018,
						1038,1055,1104,1108,1165,1204,1206,1389,1391,1397,
						1436,1459,1462,1528,1551,1569,1572,1610,1634,1636,
						1650,1661,1671,1676
					});
                }
                else if (prefab.transform.name == "TREE2"){
                    mapIds.AddRange(new int[] { 
						5,85,205,246,270,331,352,467,478,490,
						522,540,561,582,643,697,717,733,767,778,
						799,837,859,961,972,993,995,1016,1027,1061,
						1110,1143,1156,1160,1192,1197,1249,1310,1378,1382,
						1385,1404,1424,1507,1524,1535,1548,1556,1617,1652
					});
                }
                else if (prefab.transform.name == "TREE3")
                {
                    mapIds.AddRange(new int[] { 
						27,  53, 88, 95,210,263,303,335,357,472,
						499, 533, 542, 594, 679, 695, 700,723,750,774,
						782, 802, 843, 863, 1072, 1082, 1094, 1117,1149,1209,
						1231, 1245, 1254, 1258, 1272,1335, 1350, 1357, 1372, 1470,
						1473, 1482, 1509, 1515, 1561, 1595, 1614, 1657
					});
                }
                
                for (int index = 0; index < mapIds.Count; index++)
                {
                    mapId = mapIds[index];
                
                    GameObject childObj = (GameObject)Instantiate(prefab);
                    childObj.transform.parent = m_TreeBox.transform;
                    childObj.transform.name = childObj.transform.name.Replace("(Clone)", string.Empty);
                    childObj.GetComponent<MeshCollider>().enabled = MapController.m_MapGrid[mapId].m_ObjectType == -1;
                    ObjectManager objManager = childObj.GetComponent<ObjectManager>();
                    if (objManager != null)
                    {
                        objManager.SpriteLoad(false);
                        objManager.SetOnMap(mapId, ojectType);
                        if (!m_FieldList.Contains(objManager))
                        {
                            m_FieldList.Add(objManager);
                        }
                    }
                }
            }
            if (prefab.transform.name == "GODDESSSTATUES")
            {
                ojectType = (int)ItemList.GODDESSSTATUES;
                mapId = GODDESSSTATUES_MAP_ID;
                GameObject childObj = (GameObject)Instantiate(prefab);
                childObj.transform.parent = m_Game.transform;
                childObj.transform.name = childObj.name.Replace("(Clone)", string.Empty);
                // Both the statue's RockStarGenerator and its collider follow the cell's object
                // type at creation. The statue is always mirrored.
                childObj.GetComponent<RockStarGenerator>().enabled = MapController.m_MapGrid[mapId].m_ObjectType == -1;
                childObj.GetComponent<MeshCollider>().enabled = MapController.m_MapGrid[mapId].m_ObjectType == -1;
                ObjectManager objManager = childObj.GetComponent<ObjectManager>();
                objManager.SpriteLoad(false);
                objManager.SetOnMap(mapId, ojectType);
                objManager.ObjectTurn();
                if (!m_FieldList.Contains(objManager))
                {
                    m_FieldList.Add(objManager);
                }
            }
            if (prefab.transform.name == "FLOWERPINK")
            {
                ojectType = (int)ItemList.FLOWERPINK;
                int[] mapIds = new int[] { 1004, 1033, 1035, 1064 };
                for (int index = 0; index < mapIds.Length; index++)
                {
                    mapId = mapIds[index];
                    GameObject childObj = (GameObject)Instantiate(prefab);
                    childObj.transform.parent = m_Game.transform;
                    childObj.transform.name = childObj.transform.name.Replace("(Clone)", string.Empty);
                    childObj.GetComponent<MeshCollider>().enabled = MapController.m_MapGrid[mapId].m_ObjectType == -1;
                    childObj.GetComponent<ObjectManager>().SpriteLoad(false);
                    childObj.GetComponent<ObjectManager>().SetOnMap(mapIds[index], ojectType);
                    if (!m_FieldList.Contains(childObj.GetComponent<ObjectManager>()))
                    {
                        m_FieldList.Add(childObj.GetComponent<ObjectManager>());
                    }
                }
            }

            // The slope goes on grid coordinate (15, 30) with its Slope component disabled. It
            // gets no SpriteLoad and is not added to m_FieldList.
            if (prefab.transform.name == "SLOPE")
            {
                ojectType = (int)ItemList.SLOPE;
                mapId = MapController.GetMapId(new Vector2Int(15, 30));
                GameObject childObj = (GameObject)Instantiate(prefab);
                childObj.transform.parent = m_Game.transform;
                childObj.transform.name = childObj.name.Replace("(Clone)", string.Empty);
                childObj.GetComponent<Slope>().enabled = false;
                childObj.GetComponent<ObjectManager>().SetOnMap(mapId, ojectType);
            }


            if (prefab.transform.name == "ROCKSTAR")
            {
                ojectType = (int)ItemList.ROCKSTAR;
                // The first star rock takes the current m_RockStarUniqueId, and then the counter
                // advances.
                mapId = 764;

                GameObject childObj = (GameObject)Instantiate(prefab);
                childObj.transform.parent = m_StarRockBox.transform;
                childObj.transform.name = childObj.transform.name.Replace("(Clone)", string.Empty);
                childObj.GetComponent<MeshCollider>().enabled = MapController.m_MapGrid[mapId].m_ObjectType == -1;

                ObjectManager objManager = childObj.GetComponent<ObjectManager>();
                if (objManager != null)
                {
                    objManager.SpriteLoad(false);

                    objManager.SetOnMap(mapId, ojectType);
                    if (!m_FieldList.Contains(objManager))
                    {
                        m_FieldList.Add(objManager);
                    }
                }

                RockManager rockManager = childObj.GetComponent<RockManager>();

                if (rockManager != null)
                {
                    rockManager.m_RockStarId = m_RockStarUniqueId;
                }
                m_RockStarUniqueId++;
            }
        }

        MapController.SetEmptyMapId();
        ShopLevelController.Initialize();
        // SaveAll stores the new layout immediately.
        SaveAll();
    }

    /// <summary>
    /// Defaults that CreateStarRock overwrites with server values. The respawn time is in hours.
    /// </summary>
    public int ROCKSTAR_MAX_COUNT = 3;
    public int ROCKSTAR_RESPAWN_TIME = 12;

	/// <summary>
	/// Whether the previous scene was a friend island. It is static so it survives scene reloads
	/// for _ManageFriendAtlas.
	/// </summary>
	private static bool beforeIslandIsFriend = false;

    [SerializeField]
    private Material friendIslandAtlas;

    /// <summary>
    /// Tint colours for variant items, set in the inspector and applied by ColorVariationDeco.
    /// </summary>
    public Color BLACK = Color.white;
    public Color BLACK2 = Color.white;
    public Color BROWN = Color.white;
    public Color RED = Color.white;
    public Color BLUE = Color.white;
    public Color YELLOW = Color.white;
    public Color PINK = Color.white;
    public Color PURPLE = Color.white;
    public Color DARKBLUE = Color.white;
    public Color GREEN = Color.white;
    public Color ORANGEFENCE = Color.white;
    public Color WHITETILE = Color.white;
    public Color PINKTILE = Color.white;
    public Color SAKURATILE = Color.white;
    public Color REDTILE = Color.white;
    public Color BROWNTILE = Color.white;
    public Color YELLOWTILE = Color.white;
    public Color ORANGETILE = Color.white;
    public Color BLUETILE = Color.white;
    public Color PURPLETILE = Color.white;
    public Color LIGHTBLUETILE = Color.white;
    public Color MINTTILE = Color.white;
    /// <summary>
    /// Indexed by ColorVariationDeco, which needs these lengths: PINWHEELCOLOR 10, TIRECOLOR 4,
    /// GOTHICFENCECOLOR 4, PARKFENCECOLOR 6, BALLTOSSGAMECOLOR 4, HEARTFENCECOLOR 6 and
    /// JAPANESETILE 4.
    /// </summary>
    [SerializeField]
    public Color[] PINWHEELCOLOR = null;
    [SerializeField]
    public Color[] TIRECOLOR = null;
    [SerializeField]
    public Color[] GOTHICFENCECOLOR = null;
    [SerializeField]
    public Color[] PARKFENCECOLOR = null;
    [SerializeField]
    public Color[] BALLTOSSGAMECOLOR = null;
    [SerializeField]
    public Color[] HEARTFENCECOLOR = null;
    [SerializeField]
    public Color[] JAPANESETILE = null;



    /// <summary>
    /// Puts the far clip plane 0.01 beyond the near plane, leaving almost no depth to render.
    /// </summary>
    public static void CameraFarOff(){
    	sInstance.m_MainCamera.farClipPlane = sInstance.m_MainCamera.nearClipPlane + 0.01f;
    }

    /// <summary>
    /// Restores a fixed far clip distance of 2000.
    /// </summary>
    public static void CameraFarOn(){
    	sInstance.m_MainCamera.farClipPlane = 2000f;
    }

    /// <summary>
    /// Saves and reports foreground time through NativeOnDestroy, then kills the process.
    /// </summary>
    public static void ApplicationTerminate(){
        sInstance.NativeOnDestroy();
        Native.ProcessKillCommit();
    }

    public static void AllLocalNotificationSend()
    {
        // Schedules all local notifications, but only if the scene instance and its notification
        // manager exist.
        if (sInstance != null && sInstance.m_LocalNotification != null)
        {
            sInstance.m_LocalNotification.AllLocalNotificationSend();
        }
    }
    
	///アプリケーションが終了したら呼ばれる（最後にメモリに保存される）
    void OnApplicationQuit()
    {
        // When loading has not finished, as after a load error in Start, nothing is saved.
        if (!SaveDataManager.GetLoadFinishFlag())
        {
            return;
        }
		NativeOnDestroy();
    }

	///アプリケーションが一時停止したら呼ばれる
	///@pause true:ページを離れた時点 false ページに戻った時
	void OnApplicationPause(bool pause)
	{
        // Same load guard as on quit. Pausing saves and schedules notifications; resuming
        // refreshes server-driven state and cancels the notifications.
        if (!SaveDataManager.GetLoadFinishFlag())
        {
            return;
        }
		if (pause)
		{
        	if(!Property.release)Debug.Log("UnityPause");
			NativeOnPause();
            AllLocalNotificationSend();

		}
		else
		{
			if(!Property.release)Debug.Log("UnityResume");
			NativeOnResume();
            LocalNotificationPlugin.CancelAll();
		}
	}

	/// <summary>
	/// SceneのLoad直後に呼び出す
	/// </summary>
	void NativeOnStart()
	{
    	
	}

	/// <summary>
	/// アプリがバックグラウンドから復帰した際
	/// </summary>
	void NativeOnResume()
	{
        // Resuming refreshes timed and server-driven state: owed star rocks, the login bonus in
        // resume mode, the present box, the server status and a new matching check. It then
        // restarts the foreground timer.
        CreateStarRock();

        OpenLogInBonus(true);
        CheckPresentBox();
        SetServerStatus();

        //繋がり中
        StartCoroutine(CheckLineMatching());
        
        m_ResumeTime = GetNowTime();
	}

	/// <summary>
	/// アプリがバックグラウンドに行った際
	/// </summary>
	void NativeOnPause()
	{
        // Clears WebRequest's ruby-checking flag before saving.
        WebRequest.m_CheckingRubyFlag = false;

        SaveAll();
        // This backup passes true as its last argument, while the start-up backup passes false.
        SaveDataManager.Backup(SaveDataManager.GetSaveData(),null,true);

        // Whole seconds spent in the foreground since the last start or resume.
        long time = GetDiffTime(m_ResumeTime);
        WebRequest.sInstance.sendGoBackgroundActionLog((int)time);
	}

    /// <summary>
    /// アプリが終了する時に呼ばれる
    /// ※ 絶対にタイムアウトがないスタンスで
    /// </summary>
    void NativeOnDestroy()
    {
        // Called on quit and from ApplicationTerminate: saves, then reports the foreground
        // seconds.
        SaveAll();

        long time = GetDiffTime(m_ResumeTime);
        WebRequest.sInstance.sendGoBackgroundActionLog((int)time);
    }
    
    /// <summary>
    /// SavePrepare runs first, so a moving object is put back or removed before the model is built.
    /// PlayerPrefs.Save then flushes to disk after SaveDataManager.Save.
    /// </summary>
    public static SaveDataModel SaveAll()
    {
        SavePrepare();
        SaveDataModel model = SaveDataManager.Save();
        PlayerPrefs.Save();
        return model;
    }

    /// <summary>
    /// Asks every registered object to load its sprite for area, counting those whose SpriteLoad
    /// returns true. Returns false only when nothing is registered.
    /// </summary>
    public bool FieldLoad(bool cancel, out int count, MapController.AREA area = default(MapController.AREA))
    {

        count = 0;

        if (m_FieldList.Count <= 0)
        {
            return false;
        }
        foreach (var field in m_FieldList)
        {

            if (field.SpriteLoad(cancel, area))
            {
                count++;
            }

        }

        return true;
    }

    /// <summary>
    /// Reports whether every registered object is ready for area and writes progress as loadcount /
    /// (loadMax + 1), counting from 1. With loadMax 9 and four objects ready before the first
    /// unready one, prog is 5 / 10 = 0.5. With nine objects all ready, prog is 10 / 10 = 1.
    /// </summary>
    public bool IsFieldComplete(MapController.AREA area, int loadMax,out float prog)
    {
        int loadcount = 1;
        loadMax++;

        foreach (var field in m_FieldList)
        {

            if (!field.IsReady(area))
            {
                prog = (float)loadcount / (float)loadMax;
                return false;
            }

            loadcount++;
        }

        prog = (float)loadcount / (float)loadMax;
        return true;
    }

    #region カメラ位置を中央に寄せる処理

    /// <summary>
    /// 選択したアイテムと画面中心との差分を取得
    /// </summary>
    /// <param name="position">選択したオブジェクトの座標</param>
    /// <param name="hitObject">選択したオブジェクト</param>
    public static void SetCameraPositionDiff(Vector3 position, Transform hitObject)
    {
        // Pans the camera so a tapped object sits inside a box of viewport coordinates. An animal
        // is replaced by its parent and that parent's position. The object must pass
        // IsMoveCameraPermitted, is raised by a lift that depends on its footprint and is
        // converted to viewport space. Only axes that fall outside the box chosen for its
        // footprint and type move.
        AnimalManager animalManager = hitObject.GetComponent<AnimalManager>();
        if (animalManager != null)
        {
            hitObject = animalManager.m_Parent;
            position = hitObject.position;
        }

        if (!IsMoveCameraPermitted(hitObject))
        {
            return;
        }

        sInstance.m_FocusObject = hitObject;
        float diff = 0.0f;
        int sideDiamond = 0;

        ObjectManager obj = hitObject.GetComponent<ObjectManager>();  
        if (obj != null)
        {
            sideDiamond = obj.m_SideDiamond; //対象の当たり判定の大きさ（クリック可能範囲）
        }
        else
        {
            ExplorerManager explorer = hitObject.GetComponent<ExplorerManager>();
            if (explorer != null)
            {
                sideDiamond = explorer.GetSideDiamond();
            }
            else
            {
                Debug.LogError("Invalid object specified. " + hitObject.name);
                return;
            }
        }

        // Vertical lift in world units by footprint: 2 for one cell, 5 for fruit trees, 8 for
        // plain trees, 4 for 2x2, 6 for 3x3 and 8 for 4x4. Any other size logs an error and uses
        // 0.
        switch (sideDiamond)
        {
            case 1:
                diff = 2f;
                if (hitObject.name == "TREE1" || hitObject.name == "TREE2" || hitObject.name == "TREE3")
                {
                    diff = 8f;
                }
                else if(hitObject.name == "APPLETREE"  || hitObject.name == "BANANATREE"  || 
                        hitObject.name == "CACAOTREE"  || hitObject.name == "COCONUTTREE" || 
                        hitObject.name == "PEARTREE" )
                {
                    diff = 5f;
                }
                break;
            case 4: //菜園など2×2個分の面を占有
                diff = 4f;
                break;
            case 9: //家畜小屋や銅像など外見が立体的なものが3×3個分の面を占有
                diff = 6f;
                break;
            case 16:
                diff = 8f;
                break; //加工施設など外見が立体的かつ大きいものが4×4個分の面を占有
            default:
                Debug.LogError("Invalid diamond side specified.");
                break;
        }

        position = new Vector3(position.x, position.y + diff, position.z);
        Vector2 v2 = Vector2.zero;
        v2 = (Vector2)sInstance.m_MainCamera.WorldToViewportPoint(position);  //カメラ位置と画面中心の差分を取得

        sInstance.m_CameraMoveRate = 1.0f;
        sInstance.m_CameraMoveFlag = true;

        bool xFlag = false;                //カメラ位置が対象位置より左右に寄っていない場合移動しない
        bool yFlag = false;                //カメラ位置が対象位置より上下に寄っていない場合移動しない
        float positionX = 0.0f;            //移動先の左右座標
        float positionY = 0.0f;            //移動先の上下座標
        float xMax = 0.0f;                 //いい感じの位置まで移動させるために使う最大値（数字デカいと右より位置に寄りよくなる）
        float xMin = 0.0f;                 //いい感じの位置まで移動させるために使う最小値（数字デカいと左より位置に寄りよくなる）
        float yMax = 0.0f;                 //いい感じの位置まで移動させるために使う最大値（数字デカいと上寄りより位置に寄りよくなる）
        float yMin = 0.0f;                 //いい感じの位置まで移動させるために使う最小値（数字デカいと下寄りより位置に寄りよくなる）

        // The box is in viewport units, 0 to 1 across the screen. For fields and flower beds it
        // narrows as more crops or seeds unlock. Counts outside 1 to 11 are logged and leave every
        // bound at zero.
        switch (sideDiamond)
        {
            case 1:
                if (hitObject.name == "FIELD")
                {
                    switch (HarvestActiveCount())
                    {
                        case 1:
                        case 2:
                            xMax = 0.9f;
                            xMin = 0.3f;
                            yMax = 0.6f;
                            yMin = 0.2f;
                            break;
                        case 3:
                        case 4:
                        case 5:
                            xMax = 0.9f;
                            xMin = 0.4f;
                            yMax = 0.4f;
                            yMin = 0.2f;
                            break;
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                            xMax = 0.9f;
                            xMin = 0.5f;
                            yMax = 0.3f;
                            yMin = 0.2f;
                            break;
                        default:
                            Debug.Log("Invalid number specified.");
                            break;
                    }
                }
                else if (hitObject.name == "FLOWERBED")
                {
                    switch (GetActiveFlowerBedCount())
                    {
                        case 1:
                        case 2:
                            xMax = 0.9f;
                            xMin = 0.3f;
                            yMax = 0.6f;
                            yMin = 0.2f;
                            break;
                        case 3:
                        case 4:
                        case 5:
                            xMax = 0.9f;
                            xMin = 0.4f;
                            yMax = 0.4f;
                            yMin = 0.2f;
                            break;
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                            xMax = 0.9f;
                            xMin = 0.5f;
                            yMax = 0.3f;
                            yMin = 0.2f;
                            break;
                        default:
                            Debug.Log("Invalid number specified.");
                            break;
                    }
                }
                else if (hitObject.name == "TREE1" || hitObject.name == "TREE2" || hitObject.name == "TREE3" ||
                    hitObject.name == "APPLETREE" || hitObject.name == "BANANATREE" ||
                    hitObject.name == "CACAOTREE" || hitObject.name == "COCONUTTREE" || hitObject.name == "PEARTREE")
                {
                    xMax = 0.8f;
                    xMin = 0.3f;
                    yMax = 0.7f;
                    yMin = 0.3f;
                }
                else
                {
                    xMax = 0.9f;
                    xMin = 0.3f;
                    yMax = 0.7f;
                    yMin = 0.2f;
                }
                break;
            case 4: //菜園など2×2個分の面を占有
                xMax = 0.9f;
                xMin = 0.1f;
                yMax = 0.7f;
                yMin = 0.3f;
                break;
            case 9: //家畜小屋や銅像など外見が立体的なものが3×3個分の面を占有
                xMax = 0.8f;
                xMin = 0.2f;
                yMax = 0.7f;
                yMin = 0.4f;
                break;
            case 16: //加工施設など外見が立体的かつ大きいものが4×4個分の面を占有
                xMax = 0.7f;
                xMin = 0.3f;
                yMax = 0.7f;
                yMin = 0.5f;
                break;
            default:
                Debug.LogError("Invalid diamond side specified.");
                break;
        }


        // Processing facilities always move on both axes, so the facility ends at viewport x 0.7
        // and y 0.1 plus offset. With orthographic size 10, offset is 10 / 25 * 0.2 = 0.08, so the
        // facility ends near y 0.18.
        ProcessingFacilityManager processingFacility = hitObject.GetComponent<ProcessingFacilityManager>();
        if (processingFacility != null)
        {

            float offset = sInstance.m_MainCamera.orthographicSize / 25 * 0.2f;
            xFlag = true;
            yFlag = true;
            positionX = v2.x - 0.7f + 0.5f;
            positionY = v2.y - 0.1f - offset + 0.5f;
        }
        else
        {
            // Otherwise the camera centre shifts by the overshoot. Example: v2.x 0.95 with xMax
            // 0.9 gives positionX 0.55, and centring on that viewport point puts the object at x
            // 0.9, on the box edge.
            if (v2.x < xMin)
            {
                positionX = 0.5f - (xMin - v2.x);
                xFlag = true;
            }
            else if (v2.x > xMax)
            {
                positionX = 0.5f + (v2.x - xMax);
                xFlag = true;
            }

            if (v2.y > yMax)
            {
                positionY = 0.5f + (v2.y - yMax);
                yFlag = true;
            }
            else if (v2.y < yMin)
            {
                positionY = 0.5f - (yMin - v2.y);
                yFlag = true;
            }
        }

        v2 = new Vector2(positionX, positionY);
        sInstance.m_FromCameraPos = sInstance.m_MainCamera.transform.position;
        // The target viewport point becomes the new camera position. The branches below keep the
        // current x, y or both where no move is needed, and always keep the current z.
        sInstance.m_ToCameraPos = sInstance.m_MainCamera.ViewportToWorldPoint(v2);

        if (xFlag && yFlag)
        {
            sInstance.m_ToCameraPos = new Vector3(sInstance.m_ToCameraPos.x, sInstance.m_ToCameraPos.y, sInstance.m_MainCamera.transform.position.z);
            sInstance.m_CameraMoveFlag = true;
            m_DiffCameraPosition = sInstance.m_MainCamera.transform.position - sInstance.m_ToCameraPos;
        }
        else if (xFlag && !yFlag)
        {
            sInstance.m_ToCameraPos = new Vector3(sInstance.m_ToCameraPos.x, sInstance.m_MainCamera.transform.position.y, sInstance.m_MainCamera.transform.position.z);
            sInstance.m_CameraMoveFlag = true;
            m_DiffCameraPosition = sInstance.m_MainCamera.transform.position - sInstance.m_ToCameraPos;
        }
        else if (!xFlag && yFlag)
        {
            sInstance.m_ToCameraPos = new Vector3(sInstance.m_MainCamera.transform.position.x, sInstance.m_ToCameraPos.y, sInstance.m_MainCamera.transform.position.z);
            sInstance.m_CameraMoveFlag = true;
            m_DiffCameraPosition = sInstance.m_MainCamera.transform.position - sInstance.m_ToCameraPos;
        }
        else if (!xFlag && !yFlag)
        {
            sInstance.m_CameraMoveFlag = false;
            m_DiffCameraPosition = Vector3.zero;
        }

        sInstance.m_CameraMoveRate = 1.0f;
    }

    /// <summary>
    /// カメラを表示位置に移動してよいオブジェクトか調べる
    /// </summary>
    /// <param name="hitObj"></param>
    /// <returns></returns>
    private static bool IsMoveCameraPermitted(Transform hitObj)
    {
		// The checks run in order and the first match decides. Blocked collider names and
		// menu-opening components refuse; idle fields, flower beds and explorers allow. A facility
		// still building or with nothing completed refuses; other facilities fall through to the
		// later checks. Sheds with nothing completed and not all animals growing allow, and
		// animals allow only when idle. Idle or waiting trees, fruit on such trees, obstacle trees
		// and rocks allow; anything else refuses.
		ExtendFieldManager ExtendField = hitObj.GetComponent<ExtendFieldManager>();
		FieldCautionSpawner FieldCautionSpawner = hitObj.GetComponent<FieldCautionSpawner>();
		BalloonAnimationManager balloonAnimationManager = hitObj.GetComponent<BalloonAnimationManager>();
        switch (hitObj.name)
        {
            case "OverBridgeFieldCollider":
            case "BushCollider":
            case "Bg_Wavegradetion":
            case "TutorialCover":
                return false;
            default:
                break;
        }

        //大体何かしらオブジェクトクリック時にメニューを開くモノ
        if (ExtendField != null)
        {
            return false;
        }

        if (FieldCautionSpawner != null)
        {
            return false;
        }

	    if (balloonAnimationManager != null)
	    {
	        return false;
	    }
        //畑
        FieldManager field = hitObj.GetComponent<FieldManager>();
        if (field != null && field.m_State == FieldManager.FieldState.NONE)
        {
            return true;
        }

        //花壇
        FlowerBedManager flowerBed = hitObj.GetComponent<FlowerBedManager>();
        if (flowerBed != null && flowerBed.m_GrowState == FlowerBedManager.GrowState.NONE)
        {
            return true;
        }

        //探検家
        ExplorerManager explorer = hitObj.GetComponent<ExplorerManager>();
        if (explorer != null && explorer.m_ExplorerState == ExplorerManager.ExplorerState.NONE)
        {
            return true;
        }

        //加工施設
        ProcessingFacilityManager processingFacility = hitObj.GetComponent<ProcessingFacilityManager>();
        if (processingFacility != null)
        {
            if (!processingFacility.CheckBuildingCompletionFlag() ||
                    processingFacility.GetCompletionItemCount() == 0)
            {
                return false;
            }
        }

        //家畜小屋
        DomesticAnimalManager domesticAnimal = hitObj.GetComponent<DomesticAnimalManager>();
        if (domesticAnimal != null)
        {
            if (domesticAnimal.GetCompletionItemCount() == 0
                    && !domesticAnimal.ActiveAnimalAllGrowing())
            {
                return true;
            }
        }

        //家畜
        AnimalManager animal = hitObj.GetComponent<AnimalManager>();
        if (animal != null)
        {
            if (animal.m_State == AnimalManager.AnimalState.NONE)
            {
                return true;
            }
            return false;
        }

        //果実用の木
        FruitManager fruit = hitObj.GetComponent<FruitManager>();
        if (fruit != null)
        {
            TreeManager tree = fruit.transform.parent.GetComponent<TreeManager>();
            if (tree != null)
            {
                if (tree.m_State == TreeManager.TreeState.NONE || tree.m_State == TreeManager.TreeState.WAIT)
                {
                    return true;
                }
            }
        }

        //木
        TreeManager gameObjectTree = hitObj.GetComponent<TreeManager>();
        if (gameObjectTree != null)
        {
            if (gameObjectTree.m_State == TreeManager.TreeState.NONE || gameObjectTree.m_State == TreeManager.TreeState.WAIT)
            {
                return true;
            }
        }

        //果実がそもそも生えていない木
        ObstacleTreeManager obstacleTree = hitObj.GetComponent<ObstacleTreeManager>();
        if (obstacleTree != null)
        {
            return true;
        }

        //岩
        RockManager rock = hitObj.GetComponent<RockManager>();
        if (rock != null)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// 対象の位置からカメラの移動先を決め、カメラサイズ変更を開始する
    /// </summary>
	/// <param name="position">Position.</param>
	/// <param name="hitObject">Hit object.</param>
    public static void SetCameraMoveOrder(Vector3 position, Transform hitObject)
    {

		// Sets the zoom first: the size tween starts now, and when it completes Update starts the
		// position move to m_ToCameraPos. The target viewport point mirrors the object about (0.8,
		// 0.2): each coordinate becomes 2v minus the anchor, rounded to 0.1. Example: an object at
		// (0.6, 0.5) gives (0.4, 0.8).
		sInstance.m_FocusObject = hitObject;

		Vector2 v2 = Vector2.zero;
		v2 = (Vector2)sInstance.m_MainCamera.WorldToViewportPoint(position);  //カメラ位置と画面中心の差分を取得

        bool xFlag = false;
        bool yFlag = false;
        float diffX = v2.x - 0.8f; //x座標の差分をとってみる→足してみる 
        float diffY = v2.y - 0.2f; //y座標の差分をとってみる→足してみる 
        float vx = v2.x + diffX;
        float vy = v2.y + diffY;
        vx = Mathf.Round(vx * 10) / 10;   // 0.1単位で調整処理
        vy = Mathf.Round(vy * 10) / 10;   // 0.1単位で調整処理
        v2 = new Vector2(vx, vy);

		sInstance.m_FromCameraPos = sInstance.m_MainCamera.transform.position;
		sInstance.m_ToCameraPos = sInstance.m_MainCamera.ViewportToWorldPoint(v2);
        sInstance.m_CameraSizeFlag = true;

	}

    /// <summary>
    /// カメラを指定の位置まで滑らかに移動(Updateで呼ぶ)
    /// </summary>
    private void CameraMove()
    {
        // Lerps from the current position rather than from m_FromCameraPos, so the growing factor
        // compounds from frame to frame.
        this.m_MainCamera.transform.position = Vector3.Lerp(this.m_MainCamera.transform.position, this.m_ToCameraPos, m_CameraMoveDeltaTime);
    }

    /// <summary>
    /// Tweens the main camera and the touch assist camera toward the same size in step.
    /// </summary>
    private void CameraSize()
    {
        sInstance.m_MainCamera.orthographicSize = Mathf.Lerp(sInstance.m_MainCamera.orthographicSize, m_ApproachCameraSize, m_CameraSizeDeltaTime);
        sInstance.m_TouchController.m_TouchAssistCamera.orthographicSize = Mathf.Lerp(sInstance.m_TouchController.m_TouchAssistCamera.orthographicSize, m_ApproachCameraSize, m_CameraSizeDeltaTime);
    }

    /// <summary>
    /// カメラ移動時の座標を指定
    /// </summary>
    /// <param name="toPosition"></param>
    public void SetCameraPositionDiff(Vector3 toPosition)
    {
        // Instance overload: starts a move to toPosition exactly as given, including its z,
        // without updating m_FromCameraPos or m_DiffCameraPosition.
        m_CameraMoveFlag = true;
        m_ToCameraPos = toPosition;
    }

    /// <summary>
    /// カメラサイズを指定
    /// </summary>
    /// <param name="toSize"></param>
    public void SetCameraSize(float toSize)
    {
        // Starts a size tween. On completion, Update chains a position move to the current
        // m_ToCameraPos.
        m_CameraSizeFlag = true;
        m_ApproachCameraSize = toSize;
    }

    /// <summary>
    /// Stops both tweens and zeroes their factors, leaving the camera where it is.
    /// </summary>
    public static void TouchCameraMoveReset()
    {
        sInstance.m_CameraSizeFlag = false;
        sInstance.m_CameraSizeDeltaTime = 0.0f;
        sInstance.m_CameraMoveFlag = false;
        sInstance.m_CameraMoveDeltaTime = 0.0f;
    }

    #endregion

    #region その他便利関数群

    /// <summary>
    /// Debug level-up by level steps from the current level L. Unlock rows L+1 through L+level-1
    /// are applied: each slot whose function is unlocked grants its count and, if the item has a
    /// shop type, joins the new-shop, shop-line and colour-variation lists. Then m_Level becomes
    /// L+level-1 and AddLevel is called; the dummy level is handled the same way. Example: L 5 and
    /// level 3 apply rows 6 and 7, then set 7 before AddLevel.
    /// </summary>
    public static void DeBugAddLevel(int level)
    {

        LevelController levelController = sInstance.m_LevelController;
        ItemListParam itemListParam = sInstance.m_ItemList;
        int tmpCnt = 0;
        List<ItemList> tmpItem = new List<ItemList>();

        // The shop button is activated when the target level L+level reaches 2, and the order-line
        // button when it reaches 5.
        if ((PlayerController.GetLevel() + level) >= 2)
        {
            TutorialController.sInstance.ActiveShopButton();
        }

        if ((PlayerController.GetLevel() + level) >= 5)
        {
            TutorialController.sInstance.ActiveOrderLineButton();
        }

        for (int levelCnt = PlayerController.GetLevel() + 1; levelCnt < (PlayerController.GetLevel() + level); levelCnt++)
        {
            if (levelController.Param[levelCnt].LevelUnLockItem_0 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_0].FunctionType))
            {
                tmpItem.Add(levelController.Param[levelCnt].LevelUnLockItem_0);
                if(0 < levelController.Param[levelCnt].LevelUnLockItemCount_0){
                    PlayerController.AddItemCount(levelController.Param[levelCnt].LevelUnLockItem_0, levelController.Param[levelCnt].LevelUnLockItemCount_0);
                }
                if (itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_0].ShopType != ShopType.NONE && (int)itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_0].ShopType != 0)
                {
                    tmpCnt++;
                    PlayerController.AddNewShopItemList(levelController.Param[levelCnt].LevelUnLockItem_0);

					PlayerController.AddShopLineItemList(levelController.Param[levelCnt].LevelUnLockItem_0);
                    PlayerController.ColorVariationDecoAdd(levelController.Param[levelCnt].LevelUnLockItem_0);

                }
			}
            if (levelController.Param[levelCnt].LevelUnLockItem_1 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_1].FunctionType))
            {
                tmpItem.Add(levelController.Param[levelCnt].LevelUnLockItem_1);
                if(0 < levelController.Param[levelCnt].LevelUnLockItemCount_1){
                    PlayerController.AddItemCount(levelController.Param[levelCnt].LevelUnLockItem_1, levelController.Param[levelCnt].LevelUnLockItemCount_1);
                }
                if (itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_1].ShopType != ShopType.NONE && (int)itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_1].ShopType != 0)
                {
                    tmpCnt++;
                    PlayerController.AddNewShopItemList(levelController.Param[levelCnt].LevelUnLockItem_1);

					PlayerController.AddShopLineItemList(levelController.Param[levelCnt].LevelUnLockItem_1);
                    PlayerController.ColorVariationDecoAdd(levelController.Param[levelCnt].LevelUnLockItem_1);

                }
			}
            if (levelController.Param[levelCnt].LevelUnLockItem_2 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_2].FunctionType))
            {
                tmpItem.Add(levelController.Param[levelCnt].LevelUnLockItem_2);
                if(0 < levelController.Param[levelCnt].LevelUnLockItemCount_2){
                    PlayerController.AddItemCount(levelController.Param[levelCnt].LevelUnLockItem_2, levelController.Param[levelCnt].LevelUnLockItemCount_2);
                }
                if (itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_2].ShopType != ShopType.NONE && (int)itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_2].ShopType != 0)
                {
                    tmpCnt++;
                    PlayerController.AddNewShopItemList(levelController.Param[levelCnt].LevelUnLockItem_2);

					PlayerController.AddShopLineItemList(levelController.Param[levelCnt].LevelUnLockItem_2);
                    PlayerController.ColorVariationDecoAdd(levelController.Param[levelCnt].LevelUnLockItem_2);
                }
			}
            if (levelController.Param[levelCnt].LevelUnLockItem_3 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_3].FunctionType))
            {
                tmpItem.Add(levelController.Param[levelCnt].LevelUnLockItem_3);
                if(0 < levelController.Param[levelCnt].LevelUnLockItemCount_3){
                    PlayerController.AddItemCount(levelController.Param[levelCnt].LevelUnLockItem_3, levelController.Param[levelCnt].LevelUnLockItemCount_3);
                }
                if (itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_3].ShopType != ShopType.NONE && (int)itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_3].ShopType != 0)
                {
                    tmpCnt++;
                    PlayerController.AddNewShopItemList(levelController.Param[levelCnt].LevelUnLockItem_3);

					PlayerController.AddShopLineItemList(levelController.Param[levelCnt].LevelUnLockItem_3);
                    PlayerController.ColorVariationDecoAdd(levelController.Param[levelCnt].LevelUnLockItem_3);
                }
			}
            if (levelController.Param[levelCnt].LevelUnLockItem_4 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_4].FunctionType))
            {
                tmpItem.Add(levelController.Param[levelCnt].LevelUnLockItem_4);
                if(0 < levelController.Param[levelCnt].LevelUnLockItemCount_4){
                    PlayerController.AddItemCount(levelController.Param[levelCnt].LevelUnLockItem_4, levelController.Param[levelCnt].LevelUnLockItemCount_4);
                }
                if (itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_4].ShopType != ShopType.NONE && (int)itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_4].ShopType != 0)
                {
                    tmpCnt++;
                    PlayerController.AddNewShopItemList(levelController.Param[levelCnt].LevelUnLockItem_4);

					PlayerController.AddShopLineItemList(levelController.Param[levelCnt].LevelUnLockItem_4);
                    PlayerController.ColorVariationDecoAdd(levelController.Param[levelCnt].LevelUnLockItem_4);
                }

			}
            if (levelController.Param[levelCnt].LevelUnLockItem_5 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_5].FunctionType))
            {
                tmpItem.Add(levelController.Param[levelCnt].LevelUnLockItem_5);
                if(0 < levelController.Param[levelCnt].LevelUnLockItemCount_5){
                    PlayerController.AddItemCount(levelController.Param[levelCnt].LevelUnLockItem_5, levelController.Param[levelCnt].LevelUnLockItemCount_5);
                }
                if (itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_5].ShopType != ShopType.NONE && (int)itemListParam.Param[(int)levelController.Param[levelCnt].LevelUnLockItem_5].ShopType != 0)
                {
                    tmpCnt++;
                    PlayerController.AddNewShopItemList(levelController.Param[levelCnt].LevelUnLockItem_5);

					PlayerController.AddShopLineItemList(levelController.Param[levelCnt].LevelUnLockItem_5);
                    PlayerController.ColorVariationDecoAdd(levelController.Param[levelCnt].LevelUnLockItem_5);
                }
			}
        }
        PlayerController.sInstance.m_Level = PlayerController.GetLevel() + level - 1;
        PlayerController.sInstance.m_DummyLevel = PlayerController.GetDummyLevel() + level - 1;
        PlayerController.AddLevel();
        PlayerController.AddDummyLevel();
    }

    /// <summary>
    /// Counts copies of item currently in production: fields growing it when its shop type is 0,
    /// living fruit trees growing one of the five fruits, and active animals under the named shed
    /// path for the four animal kinds.
    /// </summary>
    public static int GetFieldItemCount(ItemList item)
    {
        ItemListParam itemListParam = sInstance.m_ItemList;
        int fieldItemCount = 0;

        if ((int)itemListParam.Param[(int)item].ShopType == 0)
        {
            foreach (Transform childObj in sInstance.m_FieldBox.transform)
            {
                FieldManager field = childObj.GetComponent<FieldManager>();
                if (field != null && field.m_State != FieldManager.FieldState.NONE)
                {
                    if (field.m_GrowItem == item)
                    {
                        fieldItemCount++;
                    }
                }
            }
        }

        if (item == ItemList.BANANA
             || item == ItemList.APPLE
             || item == ItemList.CACAO
             || item == ItemList.COCONUT
             || item == ItemList.PEAR)
        {
            // Found by child name under m_Game rather than through m_ValuableTreeBox.
            Transform valuableTreeBox = sInstance.m_Game.transform.FindChild("ValuableTreeBox");
            if (valuableTreeBox != null)
            {
                foreach (Transform childObj in valuableTreeBox)
                {
                    TreeManager tree = childObj.GetComponent<TreeManager>();
                    if (tree != null)
                    {
                        if (tree.m_State != TreeManager.TreeState.DIE && tree.m_State != TreeManager.TreeState.NONE)
                        {
                            if ((ItemList)tree.m_GrowItem == item)
                            {
                                fieldItemCount++;
                            }
                        }
                    }
                }
            }
        }

        if (item == ItemList.CHICKEN ||
            item == ItemList.BEE ||
            item == ItemList.COW ||
            item == ItemList.PIG)
        {
            string animalName = string.Empty;
            string parentName = string.Empty;

            switch (item)
            {
                case ItemList.CHICKEN:
                    animalName = "ChickenCoopBox";
                    parentName = "CHICKENCOOP/GameObject";
                    break;
                case ItemList.BEE:
                    animalName = "ApiaryBox";
                    parentName = "APIARY/GameObject";
                    break;
                case ItemList.COW:
                    animalName = "CowPastureBox";
                    parentName = "COWPASTURE/GameObject";
                    break;
                case ItemList.PIG:
                    animalName = "PigPenBox";
                    parentName = "PIGPEN/GameObject";
                    break;
                default:
                    break;
            }

            // Scans the direct children of m_Game by name and counts the active objects under the
            // fixed child path.
            foreach (Transform obj in sInstance.m_Game.transform)
            {
                if (obj.name == animalName)
                {
                    Transform box = obj.FindChild(parentName);
                    if (box != null)
                    {
                        foreach (Transform childObj in box)
                        {
                            if (childObj.gameObject.activeSelf)
                            {
                                fieldItemCount++;
                            }
                        }
                    }
                }
            }

        }

        return fieldItemCount;
    }

    /// <summary>
    /// Returns null for NONE. Any other value indexes Param directly.
    /// </summary>
    public static ItemListParam.InnerClass GetItemParam(ItemList item)
    {
        if (item == ItemList.NONE)
        {
            return null;
        }
        return sInstance.m_ItemList.Param[(int)item];
    }

    public static ItemListParam.InnerClass GetItemParamByObjectId(int id)
    {
        // Looks up by ObjectId in the table built in Awake. An unknown id throws
        // KeyNotFoundException.
        return sInstance.objectId2item[id];
    }

    public static int GetEnumCountByObjectId(int id)
    {
        return (int)sInstance.objectId2item[id].ObjectName;
    }

    // Itemの名前ベースで引けるようにDictionary等を保持
    private Dictionary<string, ItemListParam.InnerClass> name2item = new Dictionary<string, ItemListParam.InnerClass>();
    /// <summary>
    /// Keyed by ObjectId. Both tables are filled together by _InitializeItemTable.
    /// </summary>
    private Dictionary<int, ItemListParam.InnerClass> objectId2item = new Dictionary<int, ItemListParam.InnerClass>();
    private void _InitializeItemTable()
    {
        foreach (var item in m_ItemList.Param)
        {
            name2item.Add(item.ObjectName.ToString(), item);
            objectId2item.Add(item.ObjectId, item);
        }
    }

    public static bool IsExistItem(string name)
    {
        return sInstance.name2item.ContainsKey(name);
    }

    public static bool TryGetItemByName(string name, out ItemListParam.InnerClass item)
    {
        return sInstance.name2item.TryGetValue(name, out item);
    }

    public static ItemList GetItemNameByName(string name)
    {
        // Throws KeyNotFoundException for an unknown name; TryGetItemByName covers the case where
        // the name may be absent.
        return sInstance.name2item[name].ObjectName;
    }

    /// <summary>
    /// Filters all table entries by shop type. The result follows the dictionary's enumeration
    /// order.
    /// </summary>
    public static List<ItemListParam.InnerClass> GetItemsByShopType(ShopType type)
    {
        return sInstance.name2item.Where(c => c.Value.ShopType == type).Select(c => c.Value).ToList();
    }
    #region 時間関係

    /// <summary>
    /// 現在時刻のTicksを取得 特別な場合以外、Nowでいいと思うのでしね。
    /// </summary>
    /// <returns></returns>
    public static long GetNowTime()
    {
        // Local wall-clock time in ticks, 10,000,000 per second. When the debug menu is enabled,
        // m_DeltaTime shifts the game's idea of now.
        long time = System.DateTime.Now.Ticks;

        if (Property.debugMenu)
        {
			time += sInstance.m_DeltaTime;
        }
        return time;
    }

    /// <summary>
    /// Whole seconds from time to now, truncated by integer division; negative when time lies in
    /// the future.
    /// </summary>
    public static long GetDiffTime(long time)
    {
        long nowTime = GetNowTime();
        long diff = (nowTime - time) / System.TimeSpan.TicksPerSecond;
        return diff;
    }

    /// <summary>
    /// 現在時刻+毎秒で数え上げたsecond後のTicksを取得
    /// </summary>
    public static long GetAfterTime(long time)
    {
        // time is in seconds, and 1000 * 1000 * 10 converts it to ticks: 60 adds 600,000,000.
        long nowTime = GetNowTime();
        long diff = nowTime + time * 1000 * 1000 * 10;
        return diff;
    }
    /// <summary>
    /// 現在時刻+毎秒で数え上げたsecond後のTicksを取得
    /// </summary>
    public static long GetAfterTime(float time)
    {
        // Same conversion for fractional seconds, truncated to whole ticks: 1.5 adds 15,000,000.
        long nowTime = GetNowTime();
        long diff = nowTime + ((long)(time * 10000000));
        return diff;
    }

    /// <summary>
    /// Ruby count for time seconds: 1 up to 60 seconds; otherwise round(sqrt(5 * minutes + 20) / 5)
    /// with the minutes truncated. One hour gives sqrt(320) / 5 = 3.58, rounded to 4. Two minutes
    /// give sqrt(30) / 5 = 1.10, rounded to 1.
    /// </summary>
    public static int getShortageRubyCount(long time)
    {
        return time > 60 ? (int)System.Math.Round(Mathf.Sqrt(5 * (time / 60) + 20) / 5) : 1;
    }

    /// <summary>
    /// Formats seconds as mm:ss below an hour and as hh:mm:ss from an hour on, padding single
    /// digits with a zero. 5 gives 00:05, 75 gives 01:15 and 3725 gives 01:02:05. Hours of 100 or
    /// more print three digits.
    /// </summary>
    public string ConvertTimer(int second)
    {
        Converter<int, string> convert = null;
        convert = (int num) =>
        {
            if (num < 10)
            {
                return "0" + num.ToString();
            }
            else return num.ToString();
        };

        int min = second / 60;
        if (second < 60)
        {
            return "00:" + convert(second);
        }
        else if (second < 3600)
        {
            return convert(min) + ":" + convert(second - 60 * min);
        }
        else
        {
            int hour = min / 60;
            min -= 60 * hour;
            return convert(hour) + ":" + convert(min) + ":" + convert(second - 60 * 60 * hour - 60 * min);
        }
    }

    #endregion

    [SerializeField]
    private GameObject m_FieldText = null;

    /// <summary>
    /// Friend island pickup: puts one cat food on a random empty cell under m_StarRockBox, where it
    /// counts toward that box's child total, then refreshes the empty-cell list. Does nothing when
    /// no cell is empty.
    /// </summary>
    private void CreateCatFood()
    {
        List<int> emptyMapIds = MapController.GetEmptyMapId();
        if (emptyMapIds.Count <= 0)
        {
            return;
        }
        int emptyMapId = emptyMapIds[UnityEngine.Random.Range(0, emptyMapIds.Count)];
        GameObject creatingItem = (GameObject)Instantiate(m_CatFood);
        creatingItem.transform.parent = m_StarRockBox.transform;
        creatingItem.transform.name = creatingItem.transform.name.Replace("(Clone)", string.Empty);
        ObjectManager objectManager = creatingItem.GetComponent<ObjectManager>();
        objectManager.SetOnMap(emptyMapId, (int)ItemList.CATFOOD);
        MapController.SetEmptyMapId();
    }

    
    /// <summary>
    /// Friend island pickup: asks AnimalController for a butterfly only when the visitor's own
    /// island level reaches the flower bed unlock level and at least one cell has object type 1135.
    /// </summary>
    private void CreateFlowerSeed()
    {
        //花壇購入フラグを持っていない場合花の種が出現しない
        if (FriendIslandController.GetLevelFromMyIsland() < FlowerBedSettings.FLOWERBED_UNLOCK_LV)
        {
            return;
        }

        int max = MapController.m_MapGrid.Count(c => c.m_ObjectType == 1135);
        if (max == 0)
        {
            return;
        }
        ButterflyAnimationManager firstIslandFlowerSeedPrincipal = AnimalController.sInstance.AppearButterflyInFriendIsland();
    }

    /// <summary>
    /// Keeps only one field text. Existing children of m_GameTextBox are destroyed, which Unity
    /// carries out at the end of the frame. The new text is placed at hitObj's position shifted by
    /// -100 on z.
    /// </summary>
    public void CreateFieldText(Transform hitObj, string text, Color color, FieldText.IconType iconType)
    {
        foreach (Transform childObj in sInstance.m_GameTextBox.transform)
        {
            UnityEngine.Object.Destroy(childObj.gameObject);
        }

        GameObject fieldText = (GameObject)Instantiate(m_FieldText);
        fieldText.transform.parent = sInstance.m_GameTextBox.transform;
        fieldText.transform.position = hitObj.position + new Vector3(0.0f, 0.0f, -100f);
        fieldText.GetComponent<FieldText>().SetParam(text, color, iconType, fieldText.transform.position);
    }

    /// <summary>
    /// Home island only. Fetches the server's star rock limit and interval, then spawns one rock
    /// per full interval elapsed since the recorded time, capped by free slots. Example: a 12-hour
    /// interval and 30 elapsed hours give 2; with a limit of 3 and 2 present, only 1 spawns. The
    /// recorded time then becomes now, so any partial interval starts over.
    /// </summary>
    public void CreateStarRock()
    {
        if (FriendIslandController.In())
        {
            return;
        }

        WebRequest.sInstance.GetRockstarParam((result) =>
        {
            ROCKSTAR_MAX_COUNT = result.maxStarNum;
            ROCKSTAR_RESPAWN_TIME = result.interval;

            int rockStarCount = m_StarRockBox.transform.childCount;

            if (rockStarCount >= ROCKSTAR_MAX_COUNT)
            {
                return;
            }

            System.Collections.Generic.List<int> emptyMapIDs = MapController.GetEmptyMapId();

            if (emptyMapIDs.Count == 0)
            {
                return;
            }

            long beforetime = GetStarRockTime();
            if (beforetime == 0)
            {
                return;
            }
            long elapsedTime = GetDiffTime(beforetime);
            int elapsedTimeHours = (int)(elapsedTime / 3600);
            int pulledTimeMultiple = elapsedTimeHours / ROCKSTAR_RESPAWN_TIME;
            int spawnableSpace = ROCKSTAR_MAX_COUNT - rockStarCount;
            pulledTimeMultiple = spawnableSpace > pulledTimeMultiple
                                    ? pulledTimeMultiple : spawnableSpace;

            if (pulledTimeMultiple <= 0)
            {
                return;
            }
            Debug.Log("ROCKSTAR_RESPAWN_TIME:" + ROCKSTAR_RESPAWN_TIME);

            SetUpStarRock(emptyMapIDs, pulledTimeMultiple, result);

            SetStarRockTime(GetNowTime());
        }, () =>
        {
            return;
        });
    }

    /// <summary>
    /// Creates count star rocks on distinct cells drawn at random from emptyMapIDs and removes each
    /// chosen id from the caller's list. count must not exceed emptyMapIDs.Count. Each rock
    /// receives model and the next unique id. Returns the chosen ids in order.
    /// </summary>
    public List<int> SetUpStarRock(List<int> emptyMapIDs, int count, RockstarMasterModel model)
    {
        System.Collections.Generic.List<int> newMapIDs = new List<int>();

        for (int cnt = 0; cnt < count; cnt++)
        {
            int i = UnityEngine.Random.Range(0, emptyMapIDs.Count);
            int ResultID = emptyMapIDs[i];
            newMapIDs.Add(ResultID);
            emptyMapIDs.RemoveAt(i);

            GameObject creatingItem = (GameObject)Instantiate(m_RockStar);
            creatingItem.transform.parent = m_StarRockBox.transform;
            creatingItem.transform.name = creatingItem.transform.name.Replace("(Clone)", string.Empty);

            ObjectManager objectManager = creatingItem.GetComponent<ObjectManager>();
            if (objectManager != null)
            {
                objectManager.SetOnMap(ResultID, (int)ItemList.ROCKSTAR);
            }
            RockManager rockManager = creatingItem.GetComponent<RockManager>();
            if (rockManager != null)
            {
                rockManager.SetItem(model,m_RockStarUniqueId);
            }
            m_RockStarUniqueId++;
        }

        return newMapIDs;
    }

    /// <summary>
    /// True when m_StarRockBox has at least the server limit of children, cat food included.
    /// </summary>
    public static bool IsStarRockMax()
    {
        return (sInstance.ROCKSTAR_MAX_COUNT <= sInstance.m_StarRockBox.transform.childCount);
    }

    /// <summary>
    /// True while no star rock time has been recorded, that is while m_CreateStarRockTime is 0.
    /// </summary>
    public static bool IsFirstStarRockExisting()
    {
        return sInstance.m_CreateStarRockTime == 0L;
    }

    public static void SetStarRockTime(long time)
    {
        sInstance.m_CreateStarRockTime = time;
    }

    public static long GetStarRockTime()
    {
        return sInstance.m_CreateStarRockTime;
    }

    /// <summary>
    /// Spawns an experience star under parentObj, playing ExpStar_0 to ExpStar_3 at random, then
    /// grants experience. The clone name decides fixed amounts: 1 for moles and butterflies, 2 for
    /// crabs, 3 for fish. Any other parent gives the ExperiencePoint of growItem, which must index
    /// m_ItemList.
    /// </summary>
    public static void CreateExpStar(GameObject parentObj, ItemList growItem = default(ItemList))
    {


        GameObject expStar = (GameObject)Instantiate(sInstance.m_ExpStar);
        expStar.transform.parent = parentObj.transform;
        expStar.transform.localPosition = Vector3.zero;
        expStar.animation.Play("ExpStar_" + UnityEngine.Random.Range(0, 4).ToString());
        expStar.GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)growItem;
        expStar.GetComponent<ExperienceStar>().m_DestroySelfFlag = true;


        bool isSpecialAddExp = false;
        int expValue = 0;

        if (parentObj != null)
        {
            string otherName = parentObj.name;
            switch (otherName)
			{
				case "Mole(Clone)":
				case "BigMole(Clone)":
                case "Butterfly(Clone)":

					isSpecialAddExp = true;
					expValue = 1;
					break;
				case "Crab(Clone)":
				case "BigCrab(Clone)":
					isSpecialAddExp = true;
					expValue = 2;
					break;
				case "Fish(Clone)":
				case "BigFish(Clone)":
					isSpecialAddExp = true;
					expValue = 3;
					break;
				default:
					break;
			}
            if (isSpecialAddExp)
            {
                PlayerController.AddExperience(expValue);
            }
            else
            {
                PlayerController.AddExperience(sInstance.m_ItemList.Param[(int)growItem].ExperiencePoint);
            }
        }
        else
        {
            PlayerController.AddExperience(sInstance.m_ItemList.Param[(int)growItem].ExperiencePoint);
        }
    }

    /// <summary>
    /// Orders items by SellMoney, highest first, by subtracting x's price from y's.
    /// </summary>
    private class ProductItemCompare : Comparer<ItemList>
    {
        public override int Compare(ItemList x, ItemList y)
        {
            ItemListParam.InnerClass[] items = GameController.sInstance.m_ItemList.Param;
            return items[(int)y].SellMoney - items[(int)x].SellMoney;
        }
    }

    /// <summary>
    /// Coins for a present: 50 per level plus level squared times a random factor from 0 to 1,
    /// truncated. Level 10 with a factor of 0.5 gives 500 + 50 = 550.
    /// </summary>
    public static int PresentCoinCount()
    {
        int coinCount = 0;

        int level = PlayerController.GetLevel();
        float random = UnityEngine.Random.value;

        coinCount = level * 50 + (int)(Mathf.Pow(level, 2) * random);
        
        return coinCount;
    }

    /// <summary>
    /// Always returns 100 experience.
    /// </summary>
    public static int PresentExpCount()
    {
        int expCount = 0;

        float random = UnityEngine.Random.value;

        expCount = 100;

        return expCount;
    }

    /// <summary>
    /// Picks a random reward among the ten best-selling unlocked barn or silo products, or among
    /// all of them when fewer than ten exist. With none, it returns WHEAT. Random.Range with int
    /// bounds excludes its maximum, so the index is 0 to 9.
    /// </summary>
    public static ItemList PresentProductItem()
    {
        ItemListParam.InnerClass[] items = sInstance.m_ItemList.Param;
        List<ItemList> productList = new List<ItemList>();

        int level = PlayerController.GetLevel();
        for (int index = 0; index < items.Length; index++)
        {
            if (items[index].UnLockLevel <= level)
            {
                if (items[index].IsBarnItem || items[index].IsSiloItem)
                {
                    productList.Add(items[index].ObjectName);
                }
            }
        }

        productList.Sort(new ProductItemCompare());
        if (productList.Count == 0)
        {
            productList.Add(ItemList.WHEAT);
        }
        int addItemIndex = UnityEngine.Random.Range(0, Math.Min(10,productList.Count));

        return productList[addItemIndex];
    }

    /// <summary>
    /// Weighted draw among unlocked decorations whose DecoType is ROCKSTAR. GachaPercent weights
    /// are summed in the dictionary's enumeration order, and the first running total above
    /// Random.value wins. Example: weights 0.2 and 0.3 with a draw of 0.4 pick the second. When no
    /// total exceeds the draw, or no item qualifies, the result is PINKTILE.
    /// </summary>
    public static ItemList PresentDecoPart()
    {
        ItemListParam itemList = sInstance.m_ItemList;
        List<ItemList> decoList = new List<ItemList>();
        Dictionary<ItemList, float> itemlistDecoDic = new Dictionary<ItemList, float>();

        int level = PlayerController.GetLevel();
        
        for (int index = 0; index < itemList.Param.Length; index++)
        {
            if (itemList.Param[index].UnLockLevel <= level && itemList.Param[index].DecoType == DecoType.ROCKSTAR)
            {
                itemlistDecoDic.Add(itemList.Param[index].ObjectName, itemList.Param[index].GachaPercent);
            }
        }

        if (itemlistDecoDic.Count == 0)
        {
            itemlistDecoDic.Add(ItemList.PINKTILE, 100f);
        }
        
        ItemList gacha_item = ItemList.NONE;
        float random_p = UnityEngine.Random.value;
        float total_p = 0;
        gacha_item = ItemList.NONE;
        
        foreach (KeyValuePair<ItemList, float> item in itemlistDecoDic.Select(c => c))
        {
            total_p = total_p + item.Value;
            if (random_p < total_p)
            {
                gacha_item = item.Key;
                break;
            }
        }
        if (gacha_item == ItemList.NONE)
        {
            // 落選したら強制ですねえ。
            gacha_item = ItemList.PINKTILE;
        }
        return gacha_item;
    }

    /// <summary>
    /// Number of unlocked items with shop type 0. SetCameraPositionDiff uses it to size the box for
    /// fields.
    /// </summary>
    public static int HarvestActiveCount()
    {
        int count = 0;
        int level = PlayerController.GetLevel();
        ItemListParam itemList = sInstance.m_ItemList;
        for (int index = 0; index < itemList.Param.Length; index++)
        {
            if (itemList.Param[index].UnLockLevel <= level && (int)itemList.Param[index].ShopType == 0)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Number of unlocked flower seeds. SetCameraPositionDiff uses it to size the box for flower
    /// beds.
    /// </summary>
    public static int GetActiveFlowerBedCount()
    {
        int count = 0;
        int level = PlayerController.GetLevel();
        ItemListParam itemList = sInstance.m_ItemList;
        for (int index = 0; index < itemList.Param.Length; index++)
        {
            if (itemList.Param[index].UnLockLevel <= level && itemList.Param[index].ShopType == ShopType.FLOWERSEED)
            {
                count++;
            }
        }
        return count;
    }

    public static List<ItemList> NotTurnObjectList()
    {
        // Returns a new list on every call.
        return new List<ItemList>() { ItemList.WOODFENCE, ItemList.HEDGE, ItemList.SMALLHEDGE };
    }

    /// <summary> セーブ処理前の処理をまとめた処理。
    /// とりあえずその他の細かい処理をここで行う。
    /// </summary>
    public static void SavePrepare(){
        if (TouchController.GetMovingModeFlag() && TouchController.sInstance.GetPurchaseFlag())//建物移動中の購入は、購入をキャンセルして座標をもとに戻す処理
        {
            TouchController.sInstance.SetPurchaseFlag(false);
            TouchController.SetRubyRubyPurchaseFlag(false);
        }

        if (ObjectManager.m_MovingObject != null)//移動中のオブジェクトは、非設置状態であるため、位置をもとに戻す処理
        {
            // An object that came from a cell goes back to it. A new object that was never placed
            // is destroyed and moving mode is closed.
            if (ObjectManager.m_MovingObject.m_OldMapId != -1)
            {
                TouchController.sInstance.ReturnOldPosithin(ObjectManager.m_MovingObject);
            }
            else
            {
                ObjectManager.m_MovingObject.Destroy();
                TouchController.sInstance.CloseObjectMoveAssist();
                TouchController.sInstance.SetMovingObject(null);
                TouchController.SetMovingModeFlag(false);
            }
        }
        //ここにセーブ以外に保存される処理をやっておいてください。
    }
    #region ItemList参照用の定義
    /// <summary>
    /// Footprint area of item from the table. Ids outside the table give 0.
    /// </summary>
    public static int GetDiamondSide(ItemList item)
    {
        ItemListParam.InnerClass[] itemList = sInstance.m_ItemList.Param;
        int i = (int)item;
        if(i < 0 || itemList.Length <= i){
            return 0;
        }
        return itemList[i].DiamondSide;
    }

    /// <summary>
    /// Side of the item's square footprint, computed like EdgeLength: DiamondSide 9 gives 3.
    /// </summary>
    public static int GetSidesLength(ItemList item){
        int side = GetDiamondSide(item);
        int len = 1;
        for (; len * len < side; ++len) ;

        return len;
    }

    #endregion ItemList参照用の定義

  

    /// <summary>
    /// Applies colour variants in two steps. First the sprite is swapped to the family's shared
    /// base variant, then it is tinted with the colour assigned to the specific item. Items missing
    /// from a switch keep their current sprite or colour, and a few families get only the sprite
    /// swap.
    /// </summary>
    public static void ColorVariationDeco(ItemList item, exSprite sprite)
    {
        switch (item)
        {
            //フェンス
            case ItemList.BLACKFENCE:
            case ItemList.BROWNFENCE:
            case ItemList.REDFENCE:
            case ItemList.YELLOWFENCE:
            case ItemList.BLUEFENCE:
            case ItemList.PINKFENCE:
            case ItemList.PURPLEFENCE:
            case ItemList.DARKBLUEFENCE:
            case ItemList.GREENFENCE:
            case ItemList.ORANGEFENCE:
                SpriteUtility.SetItemSprite(sprite, ItemList.WOODFENCE, ItemMaterialType.Default);
                break;
            //木のベンチ
            case ItemList.BLACKBENCH:
            case ItemList.BROWNBENCH:
            case ItemList.REDBENCH:
            case ItemList.YELLOWBENCH:
            case ItemList.BLUEBENCH:
                SpriteUtility.SetItemSprite(sprite, ItemList.WHITEBENCH, ItemMaterialType.Default);
                break;
            case ItemList.CHAIRBLACK:
            case ItemList.CHAIRBROWN:
            case ItemList.CHAIRRED:
            case ItemList.CHAIRYELLOW:
            case ItemList.CHAIRBLUE:
                SpriteUtility.SetItemSprite(sprite, ItemList.CHAIRWHITE, ItemMaterialType.Default);
                break;
            //アイアンフェンス
            case ItemList.IRONFENCEPINK:
            case ItemList.IRONFENCEBLACK:
                SpriteUtility.SetItemSprite(sprite, ItemList.IRONFENCEWHITE, ItemMaterialType.Default);
                break;

            //床材
            case ItemList.WHITETILE:
            case ItemList.PINKTILE:
            case ItemList.SAKURATILE:
            case ItemList.REDTILE:
            case ItemList.BROWNTILE:
            case ItemList.YELLOWTILE:
            case ItemList.ORANGETILE:
            case ItemList.BLUETILE:
            case ItemList.PURPLETILE:
            case ItemList.LIGHTBLUETILE:
            case ItemList.MINTTILE:
            case ItemList.WHITETILE2:
            case ItemList.BLACKTILE:
                SpriteUtility.SetItemSprite(sprite, ItemList.WHITETILE, ItemMaterialType.Default);
                break;

            //椅子
            case ItemList.WHITESTOOL:
            case ItemList.BLACKSTOOL:
            case ItemList.BROWNSTOOL:
            case ItemList.REDSTOOL:
            case ItemList.YELLOWSTOOL:
            case ItemList.BLUESTOOL:
                SpriteUtility.SetItemSprite(sprite, ItemList.WHITESTOOL, ItemMaterialType.Default);
                break;

            //風車
            case ItemList.PINWHEELYELLOW:
            case ItemList.PINWHEELORANGE:
            case ItemList.PINWHEELRED:
            case ItemList.PINWHEELPINK:
            case ItemList.PINWHEELLIGHTPINK:
            case ItemList.PINWHEELPURPLE:
            case ItemList.PINWHEELBLUE:
            case ItemList.PINWHEELLIGHTBLUE:
            case ItemList.PINWHEELGREEN:
            case ItemList.PINWHEELWHITE:
                SpriteUtility.SetItemSprite(sprite, ItemList.PINWHEELYELLOW, ItemMaterialType.Default);
                break;

            //タイヤ
            case ItemList.TIRERED:
            case ItemList.TIREYELLOW:
            case ItemList.TIREBLUE:
            case ItemList.TIREPINK:
                SpriteUtility.SetItemSprite(sprite, ItemList.TIREPINK, ItemMaterialType.Default);
                break;

            //テーブル
            case ItemList.TABLEWHITE:
            case ItemList.TABLEDARKBROWN:
            case ItemList.TABLERED:
            case ItemList.TABLEYELLOW:
            case ItemList.TABLELIGHTBLUE:
            case ItemList.TABLEBROWN:
                SpriteUtility.SetItemSprite(sprite, ItemList.TABLEBROWN, ItemMaterialType.Default);
                break;
            case ItemList.GOTHICFENCEWHITE:
            case ItemList.GOTHICFENCEPINK:
            case ItemList.GOTHICFENCEBROWN:
            case ItemList.GOTHICFENCEDDARKBROWN:
                SpriteUtility.SetItemSprite(sprite, ItemList.GOTHICFENCEWHITE, ItemMaterialType.Default);
                break;
            case ItemList.PARKFENCEPINK:
            case ItemList.PARKFENCERED:
            case ItemList.PARKFENCEPURPLE:
            case ItemList.PARKFENCEBLUE:
            case ItemList.PARKFENCEGREEN:
            case ItemList.PARKFENCEWHITE:
                SpriteUtility.SetItemSprite(sprite, ItemList.PARKFENCEPINK, ItemMaterialType.Default);
                break;
            case ItemList.BALLTOSSGAMEYELLOW:
            case ItemList.BALLTOSSGAMEBLUE:
            case ItemList.BALLTOSSGAMERED:
                SpriteUtility.SetItemSprite(sprite, ItemList.BALLTOSSGAMEWHITE, ItemMaterialType.Default);
                break;
            case ItemList.STUFFEDNYANKOPINK:
            case ItemList.STUFFEDNYANKOBLUE:
            case ItemList.STUFFEDNYANKOPURPLE:
                SpriteUtility.SetItemSprite(sprite, ItemList.STUFFEDNYANKORED, ItemMaterialType.Default);
                break;
            case ItemList.HEARTFENCEHOTPINK:
            case ItemList.HEARTFENCEDEEPPINK:
            case ItemList.HEARTFENCEORANGE:
            case ItemList.HEARTFENCEBROWN:
            case ItemList.HEARTFENCEDARKBROWN:
            case ItemList.HEARTFENCE:
            SpriteUtility.SetItemSprite(sprite, ItemList.HEARTFENCE, ItemMaterialType.Default);
                break;
            case ItemList.JAPANESETILEGRAY:
            case ItemList.JAPANESETILEBEIGE:
            case ItemList.JAPANESETILEGREEN:
                SpriteUtility.SetItemSprite(sprite, ItemList.JAPANESETILE, ItemMaterialType.Default);
                break;
            case ItemList.SNOOPYSNOWMANBLUE:
            case ItemList.SNOOPYSNOWMANPURPLE:
                SpriteUtility.SetItemSprite(sprite, ItemList.SNOOPYSNOWMANPINK, ItemMaterialType.Default);
                break;
        }

        // Several furniture families share the fence colours, so BLACKBENCH and BLACKFENCE get the
        // same tint.
        switch (item)
        {
            //フェンス
            case ItemList.BLACKFENCE:
            case ItemList.BLACKBENCH:
            case ItemList.CHAIRBLACK:
            case ItemList.TABLEDARKBROWN:
            case ItemList.BLACKSTOOL:
                sprite.color = sInstance.BLACK;
                break;
            case ItemList.IRONFENCEBLACK:
                sprite.color = sInstance.BLACK2;
                break;
            case ItemList.BLUEFENCE:
            case ItemList.BLUEBENCH:
            case ItemList.CHAIRBLUE:
            case ItemList.TABLELIGHTBLUE:
            case ItemList.BLUESTOOL:
                sprite.color = sInstance.BLUE;
                break;
            case ItemList.BROWNFENCE:
            case ItemList.BROWNBENCH:
            case ItemList.CHAIRBROWN:
            case ItemList.TABLEBROWN:
            case ItemList.BROWNSTOOL:
                sprite.color = sInstance.BROWN;
                break;
            case ItemList.REDFENCE:
            case ItemList.REDBENCH:
            case ItemList.CHAIRRED:
            case ItemList.TABLERED:
            case ItemList.REDSTOOL:
                sprite.color = sInstance.RED;
                break;
            case ItemList.YELLOWFENCE:
            case ItemList.YELLOWBENCH:
            case ItemList.CHAIRYELLOW:
            case ItemList.TABLEYELLOW:
            case ItemList.YELLOWSTOOL:
                sprite.color = sInstance.YELLOW;
                break;
            case ItemList.IRONFENCEPINK:
            case ItemList.PINKFENCE:
                sprite.color = sInstance.PINK;
                break;
            case ItemList.PURPLEFENCE:
                sprite.color = sInstance.PURPLE;
                break;
            case ItemList.DARKBLUEFENCE:
                sprite.color = sInstance.DARKBLUE;
                break;
            case ItemList.GREENFENCE:
                sprite.color = sInstance.GREEN;
                break;
            case ItemList.ORANGEFENCE:
                sprite.color = sInstance.ORANGEFENCE;
                break;

            //床材
            case ItemList.WHITETILE:
            case ItemList.TABLEWHITE:
            case ItemList.WHITETILE2:
            case ItemList.WHITEBENCH:
            case ItemList.WHITESTOOL:
                sprite.color = sInstance.WHITETILE;
                break;
            case ItemList.PINKTILE:
                sprite.color = sInstance.PINKTILE;
                break;
            case ItemList.SAKURATILE:
                sprite.color = sInstance.SAKURATILE;
                break;
            case ItemList.REDTILE:
                sprite.color = sInstance.REDTILE;
                break;
            case ItemList.BROWNTILE:
                sprite.color = sInstance.BROWNTILE;
                break;
            case ItemList.YELLOWTILE:
                sprite.color = sInstance.YELLOWTILE;
                break;
            case ItemList.ORANGETILE:
                sprite.color = sInstance.ORANGETILE;
                break;
            case ItemList.BLUETILE:
                sprite.color = sInstance.BLUETILE;
                break;
            case ItemList.PURPLETILE:
                sprite.color = sInstance.PURPLETILE;
                break;
            case ItemList.LIGHTBLUETILE:
                sprite.color = sInstance.LIGHTBLUETILE;
                break;
            case ItemList.MINTTILE:
                sprite.color = sInstance.MINTTILE;
                break;
            case ItemList.BLACKTILE:
                sprite.color = sInstance.BLACK;
                break;
            
            //風車
            case ItemList.PINWHEELYELLOW:
                sprite.color = sInstance.PINWHEELCOLOR[0];
                break;
            case ItemList.PINWHEELORANGE:
                sprite.color = sInstance.PINWHEELCOLOR[1];
                break;
            case ItemList.PINWHEELRED:
                sprite.color = sInstance.PINWHEELCOLOR[2];
                break;
            case ItemList.PINWHEELPINK:
                sprite.color = sInstance.PINWHEELCOLOR[3];
                break;
            case ItemList.PINWHEELLIGHTPINK:
                sprite.color = sInstance.PINWHEELCOLOR[4];
                break;
            case ItemList.PINWHEELPURPLE:
                sprite.color = sInstance.PINWHEELCOLOR[5];
                break;
            case ItemList.PINWHEELBLUE:
                sprite.color = sInstance.PINWHEELCOLOR[6];
                break;
            case ItemList.PINWHEELLIGHTBLUE:
                sprite.color = sInstance.PINWHEELCOLOR[7];
                break;
            case ItemList.PINWHEELGREEN:
                sprite.color = sInstance.PINWHEELCOLOR[8];
                break;
            case ItemList.PINWHEELWHITE:
                sprite.color = sInstance.PINWHEELCOLOR[9];
                break;
            
            //タイヤ
            case ItemList.TIREPINK:
                sprite.color = sInstance.TIRECOLOR[0];
                break;
            case ItemList.TIRERED:
                sprite.color = sInstance.TIRECOLOR[1];
                break;
            case ItemList.TIREYELLOW:
                sprite.color = sInstance.TIRECOLOR[2];
                break;
            case ItemList.TIREBLUE:
                sprite.color = sInstance.TIRECOLOR[3];
                break;

            //ゴシックフェンス
            case ItemList.GOTHICFENCEWHITE:
                sprite.color = sInstance.GOTHICFENCECOLOR[0];
                break;
            case ItemList.GOTHICFENCEPINK:
                sprite.color = sInstance.GOTHICFENCECOLOR[1];
                break;
            case ItemList.GOTHICFENCEBROWN:
                sprite.color = sInstance.GOTHICFENCECOLOR[2];
                break;
            case ItemList.GOTHICFENCEDDARKBROWN:
                sprite.color = sInstance.GOTHICFENCECOLOR[3];
                break;
            case ItemList.PARKFENCEPINK:
                sprite.color = sInstance.PARKFENCECOLOR[0];
                break;
            case ItemList.PARKFENCERED:
                sprite.color = sInstance.PARKFENCECOLOR[1];
                break;
            case ItemList.PARKFENCEPURPLE:
                sprite.color = sInstance.PARKFENCECOLOR[2];
                break;
            case ItemList.PARKFENCEBLUE:
                sprite.color = sInstance.PARKFENCECOLOR[3];
                break;
            case ItemList.PARKFENCEGREEN:
                sprite.color = sInstance.PARKFENCECOLOR[4];
                break;
            case ItemList.PARKFENCEWHITE:
                sprite.color = sInstance.PARKFENCECOLOR[5];
                break;
            case ItemList.BALLTOSSGAMEWHITE:
                sprite.color = sInstance.BALLTOSSGAMECOLOR[0];
                break;
            case ItemList.BALLTOSSGAMERED:
                sprite.color = sInstance.BALLTOSSGAMECOLOR[1];
                break;
            case ItemList.BALLTOSSGAMEYELLOW:
                sprite.color = sInstance.BALLTOSSGAMECOLOR[2];
                break;
            case ItemList.BALLTOSSGAMEBLUE:
                sprite.color = sInstance.BALLTOSSGAMECOLOR[3];
                break;
            case ItemList.HEARTFENCE:
                sprite.color = sInstance.HEARTFENCECOLOR[0];
                break;
            case ItemList.HEARTFENCEHOTPINK:
                sprite.color = sInstance.HEARTFENCECOLOR[1];
                break;
            case ItemList.HEARTFENCEDEEPPINK:
                sprite.color = sInstance.HEARTFENCECOLOR[2];
                break;
            case ItemList.HEARTFENCEORANGE:
                sprite.color = sInstance.HEARTFENCECOLOR[3];
                break;
            case ItemList.HEARTFENCEBROWN:
                sprite.color = sInstance.HEARTFENCECOLOR[4];
                break;
            case ItemList.HEARTFENCEDARKBROWN:
                sprite.color = sInstance.HEARTFENCECOLOR[5];
                break;
            case ItemList.JAPANESETILEBEIGE:
                sprite.color = sInstance.JAPANESETILE[0];
                break;
            case ItemList.JAPANESETILEGREEN:
                sprite.color = sInstance.JAPANESETILE[1];
                break;
            case ItemList.JAPANESETILEGRAY:
                sprite.color = sInstance.JAPANESETILE[2];
                break;
            case ItemList.JAPANESETILE:
                sprite.color = sInstance.JAPANESETILE[3];
                break;
        }
    }

    public bool IsTouchFree()
    {
        // True when no touch is active, touch input is enabled and no dialog is at the front.
        return !TouchController.GetTouchingFlag() && TouchController.m_TouchableFlag && Singleton<DialogManager>.I.ForefrontPanel == null;
    }

    /// <summary>
    /// ゲームSceneであることを判定する
    /// </summary>
    /// <returns></returns>
    public static bool IsInGameScene()
    {
        // Treats a set singleton as the sign that the game scene has run Awake.
        if (sInstance != null)
        {
            return true;
        }
        return false;
    }

    #endregion

    /// <summary>
    /// Cell of the goddess statue placed by FirstObjectSet. MapSet treats it together with the four
    /// FLOWERPINK cells.
    /// </summary>
    public static int GODDESSSTATUES_MAP_ID = 1034;

    /// <summary>
    /// 選択したアイテムのコインでの値段を取得(積み木はこっちで値段を可変に)
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public static int GetCoinPrice(ItemList item)
    {
        // The base price is BuyMoney. FIELD costs four times that before forced placement ends;
        // animals and sheds use tiered prices by current count; cats and shop extensions use their
        // own tables. Other items keep BuyMoney.
        ItemListParam.InnerClass itemList = sInstance.m_ItemList.Param[(int)item];
        int coin = itemList.BuyMoney;

        if (!ForceDispositionManager.IsEnded && item == ItemList.FIELD)
        {
            coin *= 4;
        }
        else if (item == ItemList.CHICKEN ||
            item == ItemList.BEE ||
            item == ItemList.COW ||
            item == ItemList.PIG)
        {
            coin = GetAnimalCoinPrice(item);
        }
        else if (item == ItemList.CHICKENCOOP ||
                    item == ItemList.APIARY ||
                    item == ItemList.COWPASTURE ||
                    item == ItemList.PIGPEN)
        {
            coin = GetAnimalShedCoinPrice(item);
        }
        else if (item == ItemList.NYANKO)
        {
            coin = NyankoPrice();
        }
        else if (item == ItemList.EXTENDSHOP)
        {
            coin = ShopPrice();
        }
        return coin;
    }

    /// <summary>
    /// 建物購入時の処理が終わった後にコインの値段を取得
    /// </summary>
    /// <returns></returns>
    public static int GetCoinPriceAfterFixed(ItemList item)
    {
        // Same rules as GetCoinPrice, for use after the purchased object already exists: the tier
        // counts get an offset of -1, so the price matches the tier before purchase. Example: with
        // two coops present after placing one, the price comes from tier index 1.
        ItemListParam.InnerClass itemList = sInstance.m_ItemList.Param[(int)item];
        int coin = itemList.BuyMoney;

        if (!ForceDispositionManager.IsEnded && item == ItemList.FIELD)
        {
            coin *= 4;
        }
        else if (item == ItemList.CHICKEN ||
            item == ItemList.BEE ||
            item == ItemList.COW ||
            item == ItemList.PIG)
        {
            coin = GetAnimalCoinPrice(item, -1);
        }
        else if (item == ItemList.CHICKENCOOP ||
                    item == ItemList.APIARY ||
                    item == ItemList.COWPASTURE ||
                    item == ItemList.PIGPEN)
        {
            coin = GetAnimalShedCoinPrice(item, -1);
        }
        else if (item == ItemList.NYANKO)
        {
            coin = NyankoPrice();
        }
        else if (item == ItemList.EXTENDSHOP)
        {
            coin = ShopPrice();
        }
        return coin;
    }

    /// <summary>
    /// 選択したアイテムのルビーでの値段を取得　
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public static int GetRubyPrice(ItemList item)
    {
        // Ruby price from the table, with tiered prices for animals and sheds. Other items have no
        // special cases.
        ItemListParam.InnerClass itemList = sInstance.m_ItemList.Param[(int)item];
        int ruby = itemList.Ruby;

        if (item == ItemList.CHICKEN ||
            item == ItemList.BEE ||
            item == ItemList.COW ||
            item == ItemList.PIG)
        {
            ruby = GetAnimalRubyPrice(item);
        }
        else if (item == ItemList.CHICKENCOOP ||
                 item == ItemList.APIARY ||
                 item == ItemList.COWPASTURE ||
                 item == ItemList.PIGPEN)
        {
            ruby = GetAnimalShedRubyPrice(item);
        }

        return ruby;
    }

    /// <summary>
    /// 建物購入時の処理が終わった後にルビーの値段を取得
    /// </summary>
    /// <returns></returns>
    public static int GetRubyPriceAfterFixed(ItemList item)
    {
        // Ruby counterpart of GetCoinPriceAfterFixed, with the same -1 offset on the tiers.
        ItemListParam.InnerClass itemList = sInstance.m_ItemList.Param[(int)item];
        int ruby = itemList.Ruby;

        if (item == ItemList.CHICKEN ||
           item == ItemList.BEE ||
           item == ItemList.COW ||
           item == ItemList.PIG)
        {
            ruby = GetAnimalRubyPrice(item, -1);
        }
        else if (item == ItemList.CHICKENCOOP ||
                 item == ItemList.APIARY ||
                 item == ItemList.COWPASTURE ||
                 item == ItemList.PIGPEN)
        {
            ruby = GetAnimalShedRubyPrice(item, -1);
        }
        return ruby;
    }
    /// <summary>
    /// CLOWN shares its integer value with a member of EventCurrencyCounterManager.EventId.
    /// </summary>
    public enum EventId { CLOWN = (int)EventCurrencyCounterManager.EventId.PEARFUNASSYI }
    public static int GetEventId(ItemList item)
    {
        ItemListParam.InnerClass itemList = sInstance.m_ItemList.Param[(int)item];
        int eventId = itemList.EventId;
        return eventId;
    }
    public static int GetEventCurrencyPrice(ItemList item)
    {
        ItemListParam.InnerClass itemList = sInstance.m_ItemList.Param[(int)item];
        int eventCurrency = itemList.EventCurrency;
        return eventCurrency;
    }
    /// <summary>
    /// ★統合するらしい→GetAnimalRubyPrice
    /// 動物のアイテムのコインの値段を取得アイテムの設置数に応じて値段が変動する
    /// </summary>
    /// <param name="itemName"></param>
    /// <returns></returns>
    private static int GetAnimalCoinPrice(ItemList item, int countOffset = 0)
    {
        // The tier index is the number of active animals summed over every shed of the kind, plus
        // countOffset. An index past the tier array gives price 0. Example: coops with 3 and 1
        // active chickens give index 4, or 3 with offset -1. item must be one of the four animals.
        Transform animalBox = null;

        switch (item)
        {
            case ItemList.CHICKEN:
                animalBox = sInstance.m_ChickenCoopBox.transform;
                break;
            case ItemList.BEE:
                animalBox = sInstance.m_ApiaryBox.transform;
                break;
            case ItemList.COW:
                animalBox = sInstance.m_CowPastureBox.transform;
                break;
            case ItemList.PIG:
                animalBox = sInstance.m_PigPenBox.transform;
                break;

        }

        int activeAnimalCount = countOffset;
        foreach (Transform childObj in animalBox)
        {
            DomesticAnimalManager domesticAnimal = childObj.GetComponent<DomesticAnimalManager>();
            if (domesticAnimal != null)
            {
                activeAnimalCount += domesticAnimal.GetActiveAnimalCount();
            }
        }

        int coin = 0;

        if (activeAnimalCount < m_ItemPriceList[item].Coin.Length)
        {
            coin = m_ItemPriceList[item].Coin[activeAnimalCount];
        }

        return coin;
    }

    /// <summary>
    /// ★統合するらしい→GetAnimalCoinPrice
    /// 動物のアイテムのルビーの値段を取得アイテムの設置数に応じて値段が変動する
    /// </summary>
    /// <param name="itemName"></param>
    /// <returns></returns>
    private static int GetAnimalRubyPrice(ItemList item, int countOffset = 0)
    {
        // Same tiering as the coin version, reading the Ruby array.
        Transform animalBox = null;

        switch (item)
        {
            case ItemList.CHICKEN:
                animalBox = sInstance.m_ChickenCoopBox.transform;
                break;
            case ItemList.BEE:
                animalBox = sInstance.m_ApiaryBox.transform;
                break;
            case ItemList.COW:
                animalBox = sInstance.m_CowPastureBox.transform;
                break;
            case ItemList.PIG:
                animalBox = sInstance.m_PigPenBox.transform;
                break;
        }

        int activeAnimalCount = countOffset;
        foreach (Transform childObj in animalBox)
        {
            DomesticAnimalManager domesticAnimal = childObj.GetComponent<DomesticAnimalManager>();
            if (domesticAnimal != null)
            {
                activeAnimalCount += domesticAnimal.GetActiveAnimalCount();
            }
        }

        int ruby = 0;

        if (activeAnimalCount < m_ItemPriceList[item].Ruby.Length)
        {
            ruby = m_ItemPriceList[item].Ruby[activeAnimalCount];
        }

        return ruby;
    }

    /// <summary>
    /// 動物の建物のコインの値段を取得建物の設置数に応じて値段が変動する
    /// </summary>
    /// <param name="itemName"></param>
    /// <returns></returns>
    private static int GetAnimalShedCoinPrice(ItemList item, int countOffset = 0)
    {
        // The tier index is the number of sheds of the kind plus countOffset. Past the array, the
        // price is 0.
        int animalShedCount = countOffset;
        switch (item)
        {
            case ItemList.CHICKENCOOP:
                animalShedCount += sInstance.m_ChickenCoopBox.transform.childCount;
                break;
            case ItemList.APIARY:
                animalShedCount += sInstance.m_ApiaryBox.transform.childCount;
                break;
            case ItemList.COWPASTURE:
                animalShedCount += sInstance.m_CowPastureBox.transform.childCount;
                break;
            case ItemList.PIGPEN:
                animalShedCount += sInstance.m_PigPenBox.transform.childCount;
                break;
        }

        int coin = 0;

        if (animalShedCount < m_ItemPriceList[item].Coin.Length)
        {
            coin = m_ItemPriceList[item].Coin[animalShedCount];
        }

        return coin;
    }

    /// <summary>
    /// 動物の建物のルビーの値段を取得
    /// 建物の設置数に応じて値段が変動する
    /// </summary>
    /// <param name="itemName"></param>
    /// <returns></returns>
    private static int GetAnimalShedRubyPrice(ItemList item, int countOffset = 0)
    {
        int animalShedCount = countOffset;
        switch (item)
        {
            case ItemList.CHICKENCOOP:
                animalShedCount += sInstance.m_ChickenCoopBox.transform.childCount;
                break;
            case ItemList.APIARY:
                animalShedCount += sInstance.m_ApiaryBox.transform.childCount;
                break;
            case ItemList.COWPASTURE:
                animalShedCount += sInstance.m_CowPastureBox.transform.childCount;
                break;
            case ItemList.PIGPEN:
                animalShedCount += sInstance.m_PigPenBox.transform.childCount;
                break;
        }

        int ruby = 0;

        if (animalShedCount < m_ItemPriceList[item].Ruby.Length)
        {
            ruby = m_ItemPriceList[item].Ruby[animalShedCount];
        }

        return ruby;
    }

    /// <summary>
    /// ショップを建設する際の値段を取得
    /// シェアとかで変動するかもしれない
    /// </summary>
    /// <returns></returns>
    public static int ShopPrice()
    {
        // Price of the next shop level, which is the current level plus 1. Level 1 costs 1000 when
        // Property.LanguageIndex is 0 and 500 otherwise. Levels 2 to 4 have fixed prices, and any
        // other level costs 0.
        int shopLevel = ShopLevelController.GetShopLevel() + 1;
        int coin = 0;
        switch (shopLevel)
        {
            case 1:
                if ((int)Property.LanguageIndex != 0)
                {
                    coin = 500;
                }
                else
                {
                    coin = 1000;
                }
                break;
            case 2:
                coin = 100000;
                break;
            case 3:
                coin = 500000;
                break;
            case 4:
                coin = 1000000;
                break;
        }
        return coin;
    }

    /// <summary>
    /// シェアとかで変動するかもしれないので持っておく
    /// </summary>
    /// <returns></returns>
    public static int NyankoPrice()
    {
        // Price of the next cat, by current cat count. Counts 4 and 5 depend on the language
        // index, as in ShopPrice. Past the table the price grows by 100000 per cat: 13 cats cost
        // (13 - 11) * 100000 = 200000.
        int catCount = PlayerController.GetAllCatCount();
        int price = 0;
        switch (catCount)
        {
            case 3:
                price = 100;
                break;
            case 4:
                if ((int)Property.LanguageIndex != 0)
                {
                    price = 200;
                }
                else
                {
                    price = 300;
                }
                break;
            case 5:
                if ((int)Property.LanguageIndex != 0)
                {
                    price = 400;
                }
                else
                {
                    price = 500;
                }
                break;
            case 6:
                price = 1000;
                break;
            case 7:
                price = 2000;
                break;
            case 8:
                price = 3000;
                break;
            case 9:
                price = 5000;
                break;
            case 10:
                price = 10000;
                break;
            case 11:
                price = 50000;
                break;
            case 12:
                price = 100000;
                break;
            default:
                price = (catCount - 11) * 100000;
                break;
        }
        return price;
    }

    /// <summary>
    /// @が入っているかチェック
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static bool isAtMarkCheck(string str)
    {
        // Any occurrence of @ counts, including one at position 0.
        if(str.IndexOf("@") >= 0)
        {
            return true;
        }
        return false;
    }


	/// <summary>
	/// ゲームシーン上でのマイアイランド承諾成功
	/// </summary>
	/// <param name="result">Result.</param>
	public static void FriendQuickPermitSuccessInGameScene(FriendQuickPermitModel result){

		// Closes the dialog at the front and clears the partner token in either branch. If the
		// move-friend-island dialog is already open, it is the one closed; otherwise that dialog
		// opens once the close completes. Clearing the token also ends any CheckLineMatching loop.
		DialogBase moveFriendIslandDialog = UIController.GetDialog<MoveFriendIslandDialog>("DialogMoveFriendIsland");
		DialogBase lineMatchingMenuDialog = UIController.GetDialog<LineMatchingMenuDialog>("DialogLineMatchingMenu");

        if (Singleton<DialogManager>.I.HasOpenedDialog(moveFriendIslandDialog))
		{
            UIController.CloseDialog(Singleton<DialogManager>.I.ForefrontPanel.name);
            LINEMatching.ClearPartnerLineToken();

            Debug.Log("InFriendDialog");
		}
		else
		{
            UIController.CloseDialog(Singleton<DialogManager>.I.ForefrontPanel.name, () =>
            {
                UIController.OpenDialog("DialogMoveFriendIsland", false);
            });
            LINEMatching.ClearPartnerLineToken();
            Debug.Log("InOtherDialog");

        }
	}

    //Rod,Axを販売させてくれないユーザがいるので、設置に変えている
    //3.4とか使った人だけ
    public static void AXandPICKAXSell()
    {
        // Adds the axe and pickaxe shop entries from level 6 on; below that nothing changes.
        if (PlayerController.GetLevel() < 6)
        {
            return;
        }

        PlayerController.AddShopLineItemList(ItemList.AX);
        PlayerController.AddShopLineItemList(ItemList.AX10);
        PlayerController.AddShopLineItemList(ItemList.PICKAX);
        PlayerController.AddShopLineItemList(ItemList.PICKAX10);
    }

    /// <summary>
    /// Runs on every Start. It re-adds shop entries unlocked by level or fishing level and
    /// refreshes the colour variations. For each level row from 0 through the current level, an
    /// unlocked item with a shop type is granted its count only when AddShopLineItemList returns
    /// true. The &amp;&amp; chain calls it last, so it runs only for items that pass the earlier
    /// tests.
    /// </summary>
    private void VersionUpCheck()
    {
        LevelController levelController = m_LevelController;
        ItemListParam itemListParam = m_ItemList;
        //レベル6以上で斧とツルハシを購入可能に
        if(PlayerController.GetLevel() >= 6)
        {
            AXandPICKAXSell();
        }
        
        if(PlayerController.GetLevel() >= 10){
            PlayerController.sInstance.SeasenDecoAdd();
        }

        if (FishingController.sInstance.m_FishingLevel >= 7)
        {
            PlayerController.AddShopLineItemList(ItemList.SUSHISHOP);
        }
        
        PlayerController.ColorVariationDecoAddUpDate();

		for(int tmpCnt = 0; tmpCnt <= PlayerController.GetLevel() ;tmpCnt++)
		{
			if(levelController.Param[tmpCnt].LevelUnLockItem_0 != ItemList.NONE && itemListParam.Param[(int)levelController.Param[tmpCnt].LevelUnLockItem_0].ShopType != ShopType.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[tmpCnt].LevelUnLockItem_0].FunctionType) && PlayerController.AddShopLineItemList(levelController.Param[tmpCnt].LevelUnLockItem_0))
			{
                PlayerController.AddItemCount(levelController.Param[tmpCnt].LevelUnLockItem_0, levelController.Param[tmpCnt].LevelUnLockItemCount_0);
			}
			if(levelController.Param[tmpCnt].LevelUnLockItem_1 != ItemList.NONE && itemListParam.Param[(int)levelController.Param[tmpCnt].LevelUnLockItem_1].ShopType != ShopType.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[tmpCnt].LevelUnLockItem_1].FunctionType) && PlayerController.AddShopLineItemList(levelController.Param[tmpCnt].LevelUnLockItem_1))
			{
				PlayerController.AddItemCount(levelController.Param[tmpCnt].LevelUnLockItem_1, levelController.Param[tmpCnt].LevelUnLockItemCount_1);
			}
			if(levelController.Param[tmpCnt].LevelUnLockItem_2 != ItemList.NONE && itemListParam.Param[(int)levelController.Param[tmpCnt].LevelUnLockItem_2].ShopType != ShopType.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[tmpCnt].LevelUnLockItem_2].FunctionType) && PlayerController.AddShopLineItemList(levelController.Param[tmpCnt].LevelUnLockItem_2))
			{
				PlayerController.AddItemCount(levelController.Param[tmpCnt].LevelUnLockItem_2, levelController.Param[tmpCnt].LevelUnLockItemCount_2);
			}
			if(levelController.Param[tmpCnt].LevelUnLockItem_3 != ItemList.NONE && itemListParam.Param[(int)levelController.Param[tmpCnt].LevelUnLockItem_3].ShopType != ShopType.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[tmpCnt].LevelUnLockItem_3].FunctionType) && PlayerController.AddShopLineItemList(levelController.Param[tmpCnt].LevelUnLockItem_3))
			{
				PlayerController.AddItemCount(levelController.Param[tmpCnt].LevelUnLockItem_3, levelController.Param[tmpCnt].LevelUnLockItemCount_3);
			}
			if(levelController.Param[tmpCnt].LevelUnLockItem_4 != ItemList.NONE && itemListParam.Param[(int)levelController.Param[tmpCnt].LevelUnLockItem_4].ShopType != ShopType.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[tmpCnt].LevelUnLockItem_4].FunctionType) && PlayerController.AddShopLineItemList(levelController.Param[tmpCnt].LevelUnLockItem_4))
			{
				PlayerController.AddItemCount(levelController.Param[tmpCnt].LevelUnLockItem_4, levelController.Param[tmpCnt].LevelUnLockItemCount_4);
			}
			if(levelController.Param[tmpCnt].LevelUnLockItem_5 != ItemList.NONE && itemListParam.Param[(int)levelController.Param[tmpCnt].LevelUnLockItem_5].ShopType != ShopType.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[tmpCnt].LevelUnLockItem_5].FunctionType) && PlayerController.AddShopLineItemList(levelController.Param[tmpCnt].LevelUnLockItem_5))
			{
				PlayerController.AddItemCount(levelController.Param[tmpCnt].LevelUnLockItem_5, levelController.Param[tmpCnt].LevelUnLockItemCount_5);
			}
		}
    }

    private void _ManageFriendAtlas()
    {
        // Atlas reference counting follows island changes: entering a friend island retains the
        // atlas, leaving one releases it, and staying on the same kind of island does nothing.
        var isFriend = FriendIslandController.In();
        if (beforeIslandIsFriend != isFriend)
        {
            if (isFriend)
            {
                TextureManager.Retain(friendIslandAtlas);
            }
            else
            {
                TextureManager.Release(friendIslandAtlas);
            }
        }
        beforeIslandIsFriend = isFriend;
    }

    public static Transform GetFacilityTransform(string name)
    {
	    // Two facility names resolve through their own controllers. Any other name is searched
	    // only among the direct children of m_FacilityBox, and null is returned if it is not
	    // there.
	    if (name == "FISHBAITFACTORY")
	    {
		    return FishingController.GetBaitFactory();
	    }
	    if (name == "SCOOPFACTORY")
	    {
		    return ExplorerController.GetScoopFactory();
	    }
        return sInstance.m_FacilityBox.transform.FindChild(name);
    }

    public static IEnumerable<Transform> GetFacilityTransforms()
    {
        // Lazily yields each child of m_FacilityBox, then the bait factory and the scoop factory.
        foreach (Transform child in sInstance.m_FacilityBox.transform)
        {
            yield return child;
        }
        yield return FishingController.GetBaitFactory();
        yield return ExplorerController.GetScoopFactory();
    }
}
