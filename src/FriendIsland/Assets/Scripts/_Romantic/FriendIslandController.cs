/*
 * Holds, in static fields, the state of a visit to a friend's island and of the return home, and
 * drives the scene switch between them. MoveIsland records the target and raises moveIsland. On
 * the next Update, the live instance saves the player's own data if the player is not already
 * visiting, then loads the SwitchFriendIsland scene. OnStartLoadIsland then copies the pending
 * destination into inFriendIsland. BackToHome and CancelMoveIsland clear that state and set
 * GameController.BackToHome. The same instance also ticks down the player's fireworks once per
 * second and formats the friend's address, so helpers that use sInstance need an instance that has
 * run Awake.
 */
using UnityEngine;

public class FriendIslandController : MonoBehaviour
{
    private static FriendIslandController sInstance;

	private static bool inFriendIsland;
	public static bool In() {
		return inFriendIsland;
	}

    private static bool moveIsland;
    private static bool moveFriendIsland;
    public static string MoveIslandUserId;
    public static FriendListDetailModel FriendIslandDetail
    {
        get;
        private set;
    }

	[SerializeField]
	private GameObject[] fireworksPrefab;

	private float countTime;

    private static string friendIslandName = string.Empty;
    public static string GetFriendIslandName() {
        return friendIslandName;
    }
    public static void SetFriendIslandName(string name) {
        friendIslandName = name;
    }

    private static string friendIslandAddress = string.Empty;
    public static string GetFriendIslandAddress() {
        return sInstance.FormatAddress(friendIslandAddress);
    }
    public static void SetFriendIslandAddress(string address) {
        friendIslandAddress = address;
    }
    private string FormatAddress(string address) {
        string result = string.Empty;
        // Only a 13-character address is formatted, split 4-3-3-3 after the localized ADDRESS
        // label: 1234567890123 gives label:1234-567-890-123. Null or any other length returns an
        // empty string.
        if (address != null && address.Length == 13)
        {
            result = string.Format("{0}:{1}-{2}-{3}-{4}",
                GameString.GetString("ADDRESS", false, true),
                address.Substring(0, 4),
                address.Substring(4, 3),
                address.Substring(7, 3),
                address.Substring(10, 3)
            );
        }
        return result;
    }

    private static SaveDataModel friendIslandSaveData;
    private static SaveDataModel mySaveData;
    private static bool modifiedMySaveData;

    public static bool IsCatFood;       // 外部連携猫じゃらし
    public static bool IsButterfly;     // Lineスタンプ連携みかん畑　みつばち再生
    public static bool IsFunassyi;      // フナッシー

	public static bool FaildLoad;

	public static bool HasRegisterFinished;

	private void Awake() {
		sInstance = this;
	}

    private void Update()
    {
        // MoveIsland only raises this flag; the scene load waits for the next Update here. The
        // flag is cleared first so the load runs once per request.
        if (moveIsland)
        {
            moveIsland = false;
            _StartGotoFriendIsland();
        }

		// 炎の時間減らしていくかの判定
		_CountdownFireworks ();
    }

    private void _StartGotoFriendIsland()
    {
        // Own save data is captured only when leaving home; when hopping from one friend's island
        // to another, the copy taken at home is kept.
        if (!inFriendIsland)
        {
            mySaveData = GameController.SaveAll();
        }

        moveFriendIsland = true;

        _LoadIsland();
    }

    public static void OnStartLoadIsland() {
		// inFriendIsland changes only when the load begins, taking the destination set by the last
		// _StartGotoFriendIsland (true) or _BackToHome (false).
		inFriendIsland = moveFriendIsland;
    }
    public static void CancelMoveIsland() {
        mySaveData = null;
		inFriendIsland = false;
        GameController.BackToHome = true;
    }

    private void _BackToHome()
    {
        // Clearing the visit state before the load means later reads see no friend, and
        // GetFriendUserId returns -1.
        mySaveData = null;
        FriendIslandDetail = null;
        MoveIslandUserId = null;
        moveFriendIsland = false;

        GameController.BackToHome = true;

        _LoadIsland();
    }

    public static void BackToHome(bool faildLoad = false)
    {
        // With no live instance this call does nothing, and FaildLoad is not set either.
        if (sInstance != null)
		{
			FaildLoad = faildLoad;
            sInstance._BackToHome();
		}
    }

    private void _LoadIsland()
    {
        // Cleared so the next island starts without the previous friend's data;
        // SetFriendIslandSaveData refills it.
        friendIslandSaveData = null;

        SaveDataManager.LoadFinishFlag = false;
        Application.LoadLevel("SwitchFriendIsland");
    }

    public static void MoveIsland(string userId
        , FriendListDetailModel detail
        )
    {
        // Local notifications are sent only when leaving the player's own island.
        if (!FriendIslandController.In())
        {
            GameController.AllLocalNotificationSend();
        }

        FriendIslandDetail = detail;
        MoveIslandUserId = userId;

        FaildLoad = false;

        // A null detail leaves the previous name and address in place.
        if (detail != null)
        {
            SetFriendIslandName(detail.name);
            string address = detail.address;
            SetFriendIslandAddress(address);
        }

        moveIsland = true;
    }

    public static void SetFriendIslandDetail(FriendListDetailModel detail)
    {
        FriendIslandDetail = detail;
    }

    public static int GetFriendUserId()
    {
        int result;
        // TryParse fails on a null or non-numeric id, so with no visit target this returns -1.
        if (int.TryParse(MoveIslandUserId, out result))
        {
            return result;
        }

        return -1;
    }

	public static GameObject[] GetFireworkPrefabs() {
		if (sInstance == null) {
			// An empty array lets callers bounds-check typeId without a null test.
			return new GameObject[0];
		}

		return sInstance.fireworksPrefab;
	}

	public static FireworksInfoModel GetMyIslandFireworks() {
		PlayerController p = PlayerController.sInstance;
		if (p == null) {
			return null;
		}

		FriendListInfoModel model = p.m_MyIslandInfo;
		if (model == null) {
			return null;
		}

		FireworksInfoModel fireworks = model.fireworks;
		if (fireworks == null) {
			return null;
		}

		return fireworks;
	}

	private void _CountdownFireworks() {
		FireworksInfoModel fireworks = GetMyIslandFireworks();

		if (fireworks == null || !fireworks.on) {
			return;
		}

		countTime += Time.deltaTime;

		// The strict > consumes a whole second only once more than one second has built up, and
		// the remainder carries over: frames of 0.4 s give 0.4, 0.8, 1.2, which is one tick with
		// 0.2 left.
		if (countTime > 1.0f) {
			countTime -= 1.0f;

			fireworks.limit -= 1;
			// A limit of zero or below switches the fireworks off, which also ends the countdown
			// here.
			if (fireworks.limit <= 0) {
				fireworks.on = false;
			}
		}
	}

    public static bool SetFriendIslandSaveData(string json, out int version)
    {
        // Both outputs are reset first, so a parse failure leaves no data and version -1.
        friendIslandSaveData = null;
        version = -1;

        try
        {
            friendIslandSaveData = Nyanko.JSONSerializer.Deserialize<SaveDataModel>(json);
        }
        catch (System.Exception)
        {
            return false;
        }

        version = friendIslandSaveData.version;

        return true;
    }

    public static SaveDataModel GetFriendIslandData()
    {
        return friendIslandSaveData;
    }

	/// <summary>
	/// 離島編エラー回避
	/// </summary>
	public static SaveDataModel SaveMyIsland(){
		// mySaveData holds a value only from leaving home until CancelMoveIsland or _BackToHome
		// clears it, so these my-island helpers work on the home copy during a visit.
		SaveDataManager.Save( mySaveData );
		return mySaveData;
	}

	/// <summary>
	/// 離島編エラー回避
	/// </summary>
	public static bool AddMoneyToMyIsland(int addMoney){
		// Passes refs to the home copy's money and total-used fields, so AddMoneyInternal edits
		// that copy directly.
		return PlayerController.AddMoneyInternal( addMoney, ref mySaveData.user.money, ref mySaveData.user.all_use_money );
	}

	/// <summary>
	/// 離島編エラー回避
	/// </summary>
	public static int GetMoneyFromMyIsland() {
		return mySaveData.user.money;
	}

	/// <summary>
	/// 離島編エラー回避
	/// </summary>
	public static int GetLevelFromMyIsland() {
		return mySaveData.user.lv;
	}

    public static FriendIslandModel GetFriendIslandSaveData() {
        FriendIslandModel result = new FriendIslandModel();

        // Packs the registration flag and, through MoveFriendIslandDialog, the favorites into a
        // new model; the FriendIslandModel overload of SetFriendIslandSaveData unpacks the same
        // two parts.
        result.hasRegisterFinished = HasRegisterFinished;
        MoveFriendIslandDialog.SaveFavorite(result);

        return result;
    }
    public static void SetFriendIslandSaveData(FriendIslandModel data) {
        HasRegisterFinished = data.hasRegisterFinished;
        MoveFriendIslandDialog.LoadFavorite(data);
    }

    public static void OpenMoveFriendDialogInBootScene(FriendListModel friendList)
    {
        MoveFriendIslandDialog.SetFriendListInBootScene(friendList);
        // The list goes to the dialog, and the same BackToHome flag that the return-home paths set
        // is raised.
        GameController.BackToHome = true;
    }
}
