/*
 * Drives the main heads-up display and serves as the central, mostly static entry point for
 * opening and closing dialogs and field popups. A single scene instance is published in sInstance
 * during Awake, and most static methods reach their serialized UI objects through it without a
 * check, so they only work while that instance exists. Dialogs are looked up by GameObject name in
 * a static registry, then as a child of the object named "UI", then as a prefab under Resources
 * "Dialog/"; each one found is registered for later lookups. Update runs a queued camera glide
 * that ends by placing a popup, and about once a second it drains queues of pending reward
 * dialogs. Start picks home or friend island mode, which decides which counters, buttons and event
 * currency parts are visible.
 */
using System.Linq;
using DynamicAtlas;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Most static methods below dereference it without a check, so they only work
	/// while a controller exists in the loaded scene.
	/// </summary>
	public static UIController sInstance;

	/// <summary>
	/// Turns screen positions into world positions so popups and assist buttons can be placed over
	/// the field.
	/// </summary>
	public Camera m_UICamera;
    public GameObject m_ExperienceNum;
    /// <summary>
    /// Scaled on X by the ratio of current to next-level experience in SetExperience.
    /// </summary>
    public exSpriteBorder m_ExperienceMeter;
    /// <summary>
    /// Tinted by SetCatCount depending on whether any free cats remain.
    /// </summary>
    public exSpriteBorder m_CatCountBg;

    public TextMeshHelper Level;
    public TextMeshHelper Experience;
    public TextMeshHelper ExperienceNow;
    public TextMeshHelper CatCount;
    public TextMeshHelper MoneyCount;
    public TextMeshHelper RubyCount;

    /// <summary>
    /// Field popups shown at a touch position. Each has its own Open method that activates it,
    /// fills item counts and plays its animation, and a Close method that hides it.
    /// </summary>
    public GameObject m_HarvestPopUp;
    public GameObject m_FlowerBedPopUp;
    public GameObject m_ExplorerPopUp;
    public GameObject m_AnimalPopUp;
    public GameObject m_TreePopUp;
    public GameObject m_AXPopUp;
    public GameObject m_PickaxPopUp;
    public GameObject m_BoatOrderPopUp;
    /// <summary>
    /// One grow meter shared by every GrowMeterActiveOn overload, so only one target can show its
    /// progress at a time.
    /// </summary>
    public GrowMeter m_GrowMeter;
    public GameObject m_OrderBoardUI;
    public GameObject m_ExperienceGauge;
    public GameObject m_CoinIcon;
    public GameObject m_RubyIcon;
    public GameObject m_FacilityPopUp;
    public GameObject m_ShopIcon;
    public GameObject m_PresentIcon;
    public GameObject m_OrderLineButton;

    /// <summary>
    /// Frame and icon of the event currency counter. SetEventCurrencyUI picks the icon and its
    /// scale from whichever event is active.
    /// </summary>
    public exSpriteBorder m_EventCurrency;
    public exSprite m_EventCurrencyIcon;

    private Dictionary<string, Vector3> m_CropsPositionList = new Dictionary<string, Vector3>();
    /// <summary>
    /// Objects shown only on a friend island. EnableFriendIslandUI activates all of them, and
    /// DisableFriendIslandUI hides the ones that are active.
    /// </summary>
    public List<GameObject> m_FriendIslandUIs = new List<GameObject>();
    /// <summary>
    /// Items waiting for a new flower dialog. Each entry is added one second after its request and
    /// removed one per check, only while no dialog is showing.
    /// </summary>
    private Queue<ItemList> m_NewFlowerQueue = new Queue<ItemList>();
    /// <summary>
    /// Each entry only counts one pending flower point event dialog; the dequeued value is
    /// discarded.
    /// </summary>
    private Queue<int> m_FlowerPointEventQueue = new Queue<int>();
    private Queue<int> m_ExplorerPointEventQueue = new Queue<int>();

    /// <summary>
    /// Dialogs assigned in the inspector; Awake copies them into the static registry.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_DialogList;

    static private readonly Vector3		INITIAL_ITEM_POS = new Vector3( 40.0f, -30.0f, -10.0f );
    static public readonly float		m_ColSpan = -180.0f;
    static public readonly float		m_RowSpan =  190.0f;

    [SerializeField]
    private static List<GameObject> m_DialogListInternal = new List<GameObject>();
    /// <summary>
    /// Appends without a duplicate check, so a dialog can be registered twice; name and type
    /// lookups return the first match.
    /// </summary>
    public static void AddDialog(GameObject obj)
    {
       m_DialogListInternal.Add(obj);
    }

    /// <summary>
    /// Prunes destroyed entries in place and returns the live list, so callers that add to or
    /// change the result change the registry itself.
    /// </summary>
    static public List<GameObject> DialogList
    {
        get
        {
            // The index only moves past entries that are kept, so runs of destroyed dialogs are
            // removed. For [A, null, null, B]: i=0 keeps A, i=1 removes twice to leave [A, B],
            // then i=1 keeps B and the loop ends at 2.
            int i = 0;
            while (i< m_DialogListInternal.Count)
            {
                // Unity's overloaded equality makes destroyed objects compare equal to null, so
                // this removes dialogs destroyed by a scene change as well as empty slots.
                if(m_DialogListInternal[i] == null)
                {
                    m_DialogListInternal.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            return m_DialogListInternal;
        }
    }

    /// <summary>
    /// Arms the camera glide that MoveCamera runs from Update: the popup to show at the end, the
    /// two camera positions and the first step size. The glide only finishes if t is above 0.08,
    /// because the steps t, 0.9t, 0.81t … add up to less than 10t and the end test needs more than
    /// 0.8.
    /// </summary>
    static void SetMoveCameraInfo(GameObject popup, Vector3 startPos, Vector3 goalPos, float t = 0.1f)
	{
		m_OpenPopup = popup;
		m_CameraStartPos = startPos;
		m_CameraGoalPos = goalPos;

		m_AddTime = t;
		m_MoveCameraFlag = true;
	}

	/// <summary>
	/// Set by SetMoveCameraInfo and cleared by MoveCamera when the glide completes. While it is
	/// true, Update calls MoveCamera every frame.
	/// </summary>
	public static bool									m_MoveCameraFlag = false;

	/// <summary>
	/// Interpolation factor built up over frames. It goes back to zero when a glide ends.
	/// </summary>
	static float													m_CameraDeltaTime = 0.0f;
	/// <summary>
	/// Amount added to the factor each frame. It shrinks by 10% after every use.
	/// </summary>
	static float													m_AddTime = 0.0f;
	static Vector3												m_CameraStartPos = Vector3.zero;
	static Vector3												m_CameraGoalPos = Vector3.zero;

	/// <summary>
	/// MoveCamera places the popup over this object's position, so it must refer to a live object
	/// by the time a glide ends.
	/// </summary>
	static GameObject											m_SelectedObj = null;
	static GameObject											m_OpenPopup = null;

    /// <summary>
    /// Adds up frame time so Update can run the dialog queue checks about once per second.
    /// </summary>
    private float m_OneSecTimer;


    public GameObject m_ShutterParent;
	public GameObject m_Shutter;
    public Transform m_ShutterIcon;
	/// <summary>
	/// Stored by AnimalPopUpOpen. MoveCamera applies it to the BASKET child when it opens a popup.
	/// </summary>
	bool m_HarvestFlag = false;

    public AssistButtons m_ObjectMoveAssistButtons;
    public GameObject m_MoveFriendIslandButton;
    public GameObject m_NetworkConnectPanel;
    public ProcessingFacilityUI2 m_ProcessingFacilityUI;
    public GameObject m_FbButton;

	/// <summary>
	/// Clears the camera-glide state, which is static and would otherwise carry over into the next
	/// scene. The dialog registry and the like, friend and present flags are left as they are.
	/// </summary>
	public static void ResetStaticValues()
	{
        m_MoveCameraFlag = false;
        m_CameraDeltaTime = 0.0f;
        m_AddTime = 0.0f;
        m_CameraStartPos = m_CameraGoalPos = Vector3.zero;
        m_SelectedObj = null;
        m_OpenPopup = null;
	}


	/// <summary>
	/// Publishes the instance and merges the inspector list into the static registry before any
	/// lookup runs. It then moves each registered dialog under the scene's "UI" object. Dialogs
	/// whose parent is named DialogInvite keep their parent. The registry can still hold entries
	/// from an earlier scene; reading DialogList drops the destroyed ones.
	/// </summary>
	void Awake()
	{
		sInstance = this;
	    m_DialogListInternal.AddRange(m_DialogList);
		// Looked up once so every dialog is compared against the same parent.
		var ui = GameObject.Find("UI");
		foreach (var obj in DialogList)
		{
			if(obj.transform.parent != null && obj.transform.parent.name == "DialogInvite")
			{
				continue;
			}
			if (obj.transform.parent != ui.transform)
			{
				obj.transform.parent = ui.transform;
			}
		}
	}

	/// <summary>
	/// Chooses the UI mode once per scene. A friend island hides home-only controls and shows
	/// visitor controls. Otherwise the home layout and event currency are set up.
	/// </summary>
	void Start()
	{
		if (FriendIslandController.In())
		{
			_SetFriendIslandUI();
		}
		else
		{
			_SetHomeIslandUI();
            SetEventCurrencyUI();
		}

        m_FbButton.SetActive(true);
	}

    private void _SetFriendIslandUI()
    {
        // The shutter, shop and order line controls are hidden for visitors.
        m_ShutterParent.SetActive(false);
        m_ShopIcon.transform.parent.gameObject.SetActive(false);
        m_OrderLineButton.SetActive(false);
        foreach (Transform child in m_ExperienceGauge.transform)
        {
            child.gameObject.SetActive(false);
        }
        // The gauge's own renderer is hidden as well, so only the two children turned back on
        // below stay visible.
        m_ExperienceGauge.renderer.enabled = false;
        m_ExperienceGauge.transform.FindChild("Experience").gameObject.SetActive(true);
        m_ExperienceGauge.transform.FindChild("FriendIslandBG").gameObject.SetActive(true);

        // Only English widens the name plate. Names of up to 10 characters keep a width of 517,
        // and each extra character adds 44.6: a 12-character name gives 517 + 2 × 44.6 = 606.2.
        if (Property.LanguageIndex == Property.LANGUAGES.EN)
        {
            exSpriteBorder spriteBorder = m_ExperienceGauge.transform.FindChild("FriendIslandBG").GetComponent<exSpriteBorder>();
            if (spriteBorder != null)
            {
                string name = FriendIslandController.GetFriendIslandName();
                if (name.Length > 10)
                {
                    spriteBorder.width = 517f + (name.Length - 10) * 44.6f;
                }
                else
                {
                    spriteBorder.width = 517f;
                }
            }
        }

        // The name, address and like count are filled in before the visitor controls are turned
        // on.
        SetFriendIslandName();
        SetFriendIslandAddress();
        SetFriendIslandLike();

        EnableFriendIslandUI();
    }

    /// <summary>
    /// Shows the visitor controls, syncs the like and follow icons from the static flags, and hides
    /// the home currency counters, event currency and present icon.
    /// </summary>
    private void EnableFriendIslandUI()
    {
        foreach (GameObject obj in m_FriendIslandUIs)
        {
            obj.SetActive(true);
        }

        // Returning here also skips the favorite button setup and the hiding of the coin, ruby,
        // event currency and present parts below.
        if (m_LikeButton == null)
        {
            return;  // いいね！は存在しない可能性がある
        }

        m_LikeButton.SetActive(true);
        // Brings the like icons in line with the static m_bAlreadyLike flag.
        ChangeLikeMark(m_bAlreadyLike);
        // As with the like button, an early return here leaves the currency counters and present
        // icon untouched.
        if (m_FavoriteButton == null)
        {
            return; // ともだち可能性がある
        }
        m_FavoriteButton.SetActive(true);
        ChangeFriendMark(m_bAlreadyFriend);
        m_FriendAddress.SetActive(false);
        m_RubyIcon.transform.parent.gameObject.SetActive(false);
        m_CoinIcon.transform.parent.gameObject.SetActive(false);
        DisableEventCurrencyUI();
        m_EventCurrency.gameObject.SetActive(false);
        m_PresentIcon.SetActive(false);
    }

    private void SetFriendIslandName()
    {
        string name = FriendIslandController.GetFriendIslandName();
        // The label sits at a fixed path under the gauge. That path must exist, or FindChild
        // returns null and GetComponent throws.
        TextMeshHelper friendName = m_ExperienceGauge.transform.FindChild("FriendIslandBG/FriendName").GetComponent<TextMeshHelper>();
        friendName.SetText(name);
    }

    private void SetFriendIslandAddress()
    {
        string address = FriendIslandController.GetFriendIslandAddress();
        var friendAddress = m_FriendAddress.GetComponent<TextMeshHelper>();
        friendAddress.SetText(address);
    }

    /// <summary>
    /// Does nothing until a detail model is loaded. The like plate widens by 30 for each digit
    /// after the first: a count of 125 has three digits and gives 60 + 2 × 30 = 120.
    /// </summary>
    private void SetFriendIslandLike()
    {
        FriendListDetailModel friendInfo = FriendIslandController.FriendIslandDetail;
        if (friendInfo != null)
        {
            string likeNum = friendInfo.likeCount.ToString();
            var likeCount = m_LikeCount.GetComponent<TextMeshHelper>();
            likeCount.SetText(likeNum);
            exSpriteBorder spriteBorder = m_LikeButton.transform.FindChild("Bg").GetComponent<exSpriteBorder>();
            spriteBorder.width = 60 + (likeNum.Length - 1) * 30;
        }
    }

    /// <summary>
    /// The home layout only turns the friend island parts off and restores the currency counters.
    /// </summary>
    private void _SetHomeIslandUI()
    {
        DisableFriendIslandUI();
    }

    /// <summary>
    /// Skips empty slots and objects already hidden. The like and favorite buttons are optional,
    /// but the address, coin and ruby objects must be assigned.
    /// </summary>
    private void DisableFriendIslandUI()
    {
        foreach (GameObject obj in m_FriendIslandUIs)
        {
            if (obj == null) continue;
            if (!obj.activeSelf) continue;
            obj.SetActive(false);
        }

        if (m_LikeButton != null)
        {
            m_LikeButton.SetActive(false);
        }

        if (m_FavoriteButton != null)
        {
            m_FavoriteButton.SetActive(false);
        }

        m_FriendAddress.SetActive(false);

        m_RubyIcon.transform.parent.gameObject.SetActive(true);
        m_CoinIcon.transform.parent.gameObject.SetActive(true);
        SetEventCurrencyUI();
    }

    void Update()
    {
        // The glide runs every frame, independent of the one-second timer.
        m_OneSecTimer += Time.deltaTime;
        if (m_MoveCameraFlag)
		{
			MoveCamera();
		}
        // The timer is reset to zero, not reduced by one, so any time past a full second is
        // dropped. The new flower check runs first. The two event checks then wait while any new
        // flower entry is still queued.
        if(m_OneSecTimer >= 1.0f)
        {
            m_OneSecTimer = 0.0f;
            CheckNewFlowerQueue();
            CheckFlowerPointEventQueue();
            CheckExplorerPointEventQueue();
        }
    }

    public static void SetLevel()
	{
		// Shows the value from PlayerController.GetDummyLevel as plain text.
		sInstance.Level.SetText( PlayerController.GetDummyLevel().ToString() );
    }

    public static void SetExperience()
	{
		// The current value is wrapped in a color tag, and the next-level total follows with a
		// leading slash.
		sInstance.ExperienceNow.SetText( "<color='#50ffff'>" + PlayerController.GetDummyExperience().ToString() + "</color>" );
		sInstance.Experience.SetText( "/" + PlayerController.GetNextLevelExperience().ToString() );

        sInstance.m_ExperienceNum.animation.Play("AddExperience");
        exSpriteBorder exSprite = sInstance.m_ExperienceMeter;
        // Both values are cast to float so integer division doesn't truncate the ratio: 30 of 120
        // experience gives an X scale of 0.25.
        exSprite.scale = new Vector2(((float)PlayerController.GetDummyExperience() / (float)PlayerController.GetNextLevelExperience()), 1f);
    }

	public static void SetCatCount()
	{
        // With free cats the background stays white and the number gets the darker tint. At zero
        // the colors swap to a reddish background with white text.
        if(PlayerController.GetFreeCatCount() > 0)
        {
            sInstance.m_CatCountBg.color = Color.white;
            sInstance.CatCount.Color = new Color(0.7f, 0.51f, 0f);
        }
        else
        {
            sInstance.m_CatCountBg.color = new Color(0.95f, 0.35f, 0.2f);
            sInstance.CatCount.Color = Color.white;
        }
        sInstance.CatCount.SetText(PlayerController.GetFreeCatCount().ToString());
	}

    public static void SetMoney(bool sound = true)
    {
        // The money counter is always asked to animate; the parameter only decides whether the
        // coin sound plays.
        MoneyCounterManager.sInstance.SetMoney(true);
        
        if (sound)
        {
            SoundManager.GetInstance().Play(SoundManager.SE.CoinEnter);
        }
    }

    public static void SetRuby(bool sound = true)
    {
        // The number is written first, then replaced with "---" when the count is the -1 marker.
        sInstance.RubyCount.SetText(PlayerController.GetRuby().ToString());

        // ルビー数が不明な場合は"---"を表示する
        if (PlayerController.GetRuby() == -1)
        {
            sInstance.RubyCount.SetText("---");
        }

        if (sound)
        {
            SoundManager.GetInstance().Play(SoundManager.SE.RubyEnter);
        }
    }

    public static void SetEventCurrency(int id)
    {
        // Ignored when no event currency counter exists in the scene.
        if (EventCurrencyCounterManager.sInstance != null)
        {
            EventCurrencyCounterManager.sInstance.SetEventCurrency(id, true);
        }
    }

    public static void SetItemCount(ItemList itemKind, bool farmItem)
	{
        // Farm items find their counter through a child named after the ItemList value, which must
        // have Counter/Count beneath it. Animal items use the single fixed counter, and unlike
        // SetAnimalItemCount this branch leaves its width unchanged.
        if (farmItem)
        {
            TextMeshHelper stock = sInstance.m_HarvestPopUp.transform.FindChild(itemKind.ToString() + "/Counter/Count").GetComponent<TextMeshHelper>();
            int num = PlayerController.GetItemCount(itemKind);
            stock.SetText(GetItemCountText(num));
            exSpriteBorder counter = sInstance.m_HarvestPopUp.transform.FindChild(itemKind.ToString() + "/Counter").GetComponent<exSpriteBorder>();
            // The counter width steps with the count: up to 99 gives 70, 100 to 999 gives 90, and
            // above 999 gives 100, to fit the longer "999+" text. For example, 150 items give 90.
            counter.width = (num > 999) ? 100 : (num > 99) ? 90 : 70;
        }
        else
        {
            TextMeshHelper stock = sInstance.m_AnimalPopUp.transform.FindChild("UI/Counter/Count").GetComponent<TextMeshHelper>();
            int num = PlayerController.GetItemCount(itemKind);
            stock.SetText(GetItemCountText(num));
        }
    }

    public static void SetHarvestItemCount(ItemList itemKind)
    {
        // Same lookup and sizing as the farm branch of SetItemCount. A child named after the item
        // must exist under the harvest popup.
        TextMeshHelper stock = sInstance.m_HarvestPopUp.transform.FindChild(itemKind.ToString() + "/Counter/Count").GetComponent<TextMeshHelper>();
        int num = PlayerController.GetItemCount(itemKind);
        stock.SetText(GetItemCountText(num));

        exSpriteBorder counter = sInstance.m_HarvestPopUp.transform.FindChild(itemKind.ToString() + "/Counter").GetComponent<exSpriteBorder>();
        counter.width = (num > 999) ? 100 : (num > 99) ? 90 : 70;
    }

    public static void SetAnimalItemCount(ItemList itemKind)
    {
        // Uses the fixed UI/Counter path, so it shows the count of whichever feed was passed last.
        TextMeshHelper stock = sInstance.m_AnimalPopUp.transform.FindChild("UI/Counter/Count").GetComponent<TextMeshHelper>();
        int num = PlayerController.GetItemCount(itemKind);
        stock.SetText(GetItemCountText(num));

        exSpriteBorder counter = sInstance.m_AnimalPopUp.transform.FindChild("UI/Counter").GetComponent<exSpriteBorder>();
        counter.width = (num > 999) ? 100 : (num > 99) ? 90 : 70;
    }

    public static void SetFlowerBedItemCount(ItemList itemKind)
    {
        // Same rules as SetHarvestItemCount, applied to the flower bed popup.
        TextMeshHelper stock = sInstance.m_FlowerBedPopUp.transform.FindChild(itemKind.ToString() + "/Counter/Count").GetComponent<TextMeshHelper>();
        int num = PlayerController.GetItemCount(itemKind);
        stock.SetText(GetItemCountText(num));

        exSpriteBorder counter = sInstance.m_FlowerBedPopUp.transform.FindChild(itemKind.ToString() + "/Counter").GetComponent<exSpriteBorder>();
        counter.width = (num > 999) ? 100 : (num > 99) ? 90 : 70;
    }

    public static void SetExplorerToolItemCount(ItemList itemKind)
    {
        // Same rules as SetHarvestItemCount, applied to the explorer tool popup.
        TextMeshHelper stock = sInstance.m_ExplorerPopUp.transform.FindChild(itemKind.ToString() + "/Counter/Count").GetComponent<TextMeshHelper>();
        int num = PlayerController.GetItemCount(itemKind);
        stock.SetText(GetItemCountText(num));

        exSpriteBorder counter = sInstance.m_ExplorerPopUp.transform.FindChild(itemKind.ToString() + "/Counter").GetComponent<exSpriteBorder>();
        counter.width = (num > 999) ? 100 : (num > 99) ? 90 : 70;
    }

    //ボタンから開く
    public void Open(ButtonManager iButton)
    {
		// Button entry point that turns a button's name into a dialog name. It does nothing while
		// objects are being moved, or when the UI camera is missing and no boot block is set.
		if( TouchController.GetMovingModeFlag() )
		{
			return;
		}

        var mb = iButton.name;

        //ゲーム開始が動画でブロックされている状態
        if(BootController.startGameBlocked)
        {
            //UICameraをみてチュートリアルが起動しているかを確認
            if(GameObject.Find("UICamera") != null)
            {
                // Finding UICamera lifts the block for later presses, but the SHOP check below
                // still applies to this press.
                BootController.startGameBlocked = false;
            }
            //それでも開けないもの一覧
            if(mb.Equals("SHOP")) return;
        }//ゲーム開始が動画でブロックされていない状態
        else
        {
            //UICameraがみつからなかったらなにもせずリターン
            if(GameObject.Find("UICamera") == null) return;
        }

        // All field popups, the meter, the facility panel and the shutter are closed first, so
        // none of them stays open under the dialog.
        AllPopUpClose ();

        // "Friend" opens DialogCheckInviteMode. Any other name gets a "Dialog" prefix, so a button
        // named SHOP opens DialogSHOP.
        switch (mb)
        {
            case "Friend":
                OpenDialog("DialogCheckInviteMode", null);
                break;
            default:
                OpenDialog("Dialog" + mb);
                break;
        }
	}

	public void Close(ButtonManager iButton)
	{
		Debug.Log( "Button:" + iButton );
		// Closes the dialog named "Dialog" plus the button name, the same naming that Open uses.
		CloseDialog("Dialog" + iButton.name);
	}

	public static void OpenDialog(string dialogName, object param = null)
	{
		// Opens a dialog by name, with rules for each name about which dialog may already be in
		// front. Most names open only when DialogManager reports no forefront panel, so a request
		// made while another dialog is up is dropped, not queued. Nothing happens if the dialog
		// can't be found or has no DialogBase. Only the charge protection, birth and friend island
		// move cases read param.
		GameObject obj = _GetDialog(dialogName);
		if( obj != null )
		{
			DialogBase panel = obj.GetComponent<DialogBase>();
			if( panel != null )
			{
				switch( dialogName )
				{
				case "DialogAddMoney":	// コインパーソンズへのリンク
                    // Allowed on a clear screen, or over the shop, caution and island decoration
                    // preview dialogs.
                    if (Singleton<DialogManager>.I.ForefrontPanel == null
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogSHOP"
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogCaution"
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogPreviewIslandDeco")
                    {
                        panel.gameObject.SetActive(true);
                        panel.PlayOpenAnimation("OpenDialog", panel);
                    }
					break;
				case "DialogAddRuby":		// ルビー購入
                    // The ruby dialog is not opened here. It becomes the next panel of the charge
                    // protection dialog, which is opened instead through the ChargeProtection case
                    // below. If that dialog can't be found, nothing opens.
                    ChargeProtectionDialog charge = GetDialog<ChargeProtectionDialog>("DialogChargeProtection");
                    Debug.Log("charge:" + charge);
                    if (charge != null)
                    {
                        charge.m_NextPanel = panel;
                        OpenDialog("DialogChargeProtection");
                    }
                    break;
				case "DialogChargeProtection":
				case "DialogBirth":
                    // Both names share this list of allowed forefront dialogs, which includes the
                    // ruby purchase dialog that routes its request through here.
                    if (Singleton<DialogManager>.I.ForefrontPanel == null
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogCaution"
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogSHOP"
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogAddRuby"
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogPassword"
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogPreviewIslandDeco"
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogModelChange"
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogIslandName"
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogMoveFriendIsland"
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogScreenShot"
                        )
                    {
						panel.gameObject.SetActive(true);
						panel.PlayOpenAnimation("OpenDialog", panel);
                        
                        // Only the charge protection dialog takes a callback. An Action passed as
                        // param is registered to run on its success; other param values are
                        // ignored.
                        ChargeProtectionDialog charge2 = panel.GetComponent<ChargeProtectionDialog>();
                        if(charge2 != null && param != null && param as Action != null)
                        {
                            charge2.RegisterOnSuccess(param as Action);
                        }
                    }
					break;
				case "DialogOrderLine":
                    // Opens on a clear screen, or over the shop order dialog after calling that
                    // dialog's TouchShopOrderButton.
                    if (Singleton<DialogManager>.I.ForefrontPanel == null)
                    {
                        panel.gameObject.SetActive(true);
                        panel.PlayOpenAnimation("OpenDialog", panel);
					}
                    if (Singleton<DialogManager>.I.ForefrontPanel.name == "DialogShopOrder")
                    {
						panel.gameObject.SetActive(true);
                        Singleton<DialogManager>.I.ForefrontPanel.GetComponent<ShopOrderDialog>().TouchShopOrderButton();
						panel.PlayOpenAnimation("OpenDialog", panel);
					}
					break;
				case "DialogAchievementComplete":
                    // Uses the level-up opening animation and may open over the achievement list.
                    if (Singleton<DialogManager>.I.ForefrontPanel == null
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogAchievement")
                    {
						panel.gameObject.SetActive(true);
						panel.PlayOpenAnimation("OpenLevelUpDialog", panel);
					}
				    break;
                case "DialogLevelUp":
                    if (Singleton<DialogManager>.I.ForefrontPanel == null)
                    {
                        panel.gameObject.SetActive(true);
                        panel.PlayOpenAnimation("OpenLevelUpDialog", panel);
                    }
                    break;
                case "DialogLoginBonus":
                    if (Singleton<DialogManager>.I.ForefrontPanel == null)
                    {
						panel.gameObject.SetActive(true);
						panel.PlayOpenAnimation("OpenLoginBonusDialog", panel);
					}
					break;
				case "DialogPresentBox":
                    // The forefront check is made when the request is sent. The dialog is
                    // activated only after the server returns the present list; if the request
                    // fails, the network error dialog opens instead.
                    if (Singleton<DialogManager>.I.ForefrontPanel == null
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogConfig")
                    {
                        // 常にサーバーから読み込む。
                        WebRequest.sInstance.GetPresentList((result) =>
                        {
                            panel.gameObject.SetActive(true);
                            panel.PlayOpenAnimation("OpenDialog", panel);
                        },
                        () =>
                        {
                            OpenNetworkErrorDialog();
                        });
					}
					break;
                
				case "DialogNetworkError":
                case "DialogNetworkNoConnection":
                    // Error and no-connection dialogs open whatever is in front.
                    panel.gameObject.SetActive(true);
                    panel.PlayOpenAnimation("OpenDialog", panel);
					break;
				case "DialogSerialInput":		// ふっかつのじゅもん
				case "DialogAdvanced":			// 詳細設定
					panel.gameObject.SetActive(true);
					panel.PlayOpenAnimation("OpenDialog", panel);
					break;
                case "DialogShopLevel":
                    if (Singleton<DialogManager>.I.ForefrontPanel == null
                        || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogShopOrder")
                    {
                        panel.gameObject.SetActive(true);
                        panel.PlayOpenAnimation("OpenDialog", panel);
                    }
                    break;
                case "DialogMoveFriendIsland":
                    // Plays a placeholder animation name and hands the rest to the dialog's own
                    // OpenDialog. A non-null param must be a boxed bool or the cast throws; null
                    // counts as false.
                    MoveFriendIslandDialog moveFriendIslandDialog = panel.GetComponent<MoveFriendIslandDialog>();
                    panel.PlayOpenAnimation("DummyOpenAnime", panel);
                    if (moveFriendIslandDialog != null)
                    {
                        bool isAlreadyShowingPasswordDialog = param != null ? (bool)param : false;
                        moveFriendIslandDialog.OpenDialog(sInstance, isAlreadyShowingPasswordDialog);
                    }
                    break;
                case "DialogMyIslandMenu":
                case "DialogIslandDecoShop":
                case "DialogIslandName":
                case "DialogFriendIslandMenu":
                case "DialogLineMatchingMenu":
                case "DialogConnectMethodSelect":
                case "DialogFishingBaitShop":
                case "DialogAchievement":
                    // These dialogs open whatever is in front.
                    panel.gameObject.SetActive(true);
                    panel.PlayOpenAnimation("OpenDialog", panel);
                    break;
                case "DialogSearchMeowing":
                    Debug.Log("cdjncjdcnd");
                    panel.gameObject.SetActive(true);
                    panel.PlayOpenAnimation("OpenDialog", panel);
                    break;
				default:
                    // Any name not listed opens only when nothing is in front.
                    if (Singleton<DialogManager>.I.ForefrontPanel == null)
                    {
						panel.gameObject.SetActive(true);
						panel.PlayOpenAnimation("OpenDialog", panel);
					}
					break;
				}
			}
		}
	}

	public static void CloseDialog(string dialogName, Action afterAct = null)
	{
        // The default close uses the "CloseDialog" animation.
        CloseDialog(dialogName, "CloseDialog", afterAct);
    }

    public static void CloseDialog(string dialogName, string animName, Action afterAct = null)
    {
        GameObject dialog = _GetDialog(dialogName);
        
        if (dialog != null)
        {
            // The shop order, level-up, fishing level-up and login bonus dialogs close without
            // animation whatever animName says. afterAct is passed on in both paths, and a dialog
            // that can't be found is ignored.
            switch(dialogName)
            {
                case "DialogShopOrder":
				case "DialogLevelUp":
				case "DialogFishingLevelUp":
                case "DialogLoginBonus":
                    dialog.GetComponent<DialogBase>().CloseNonAnimation(afterAct);
                    break;
                default:
                    dialog.GetComponent<DialogBase>().PlayCloseAnimation(animName, afterAct);
                    break;
            }
        }
    }

    public static void CloseDialog(DialogBase panel, string animationName = "CloseDialog") {
        // Closes a panel the caller already holds, with no name lookup and none of the
        // no-animation cases.
        if (panel != null) {
            panel.PlayCloseAnimation(animationName);
        }
    }

	public static void CloseDialogNonAnimation(string dialogName, Action afterAct = null)
	{
		GameObject dialog = _GetDialog(dialogName);
		if (dialog != null)
		{
            dialog.GetComponent<DialogBase>().CloseNonAnimation(afterAct);
		}
	}

    public static void OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType type, Action afterFunc = null)
	{
		GameObject panel = _GetDialog("DialogFishingAchieveAccept");
		if( panel != null )
		{
            FishingAchieveAcceptDialog fish = panel.GetComponent<FishingAchieveAcceptDialog> ();

            // The accept type and callback are set before the dialog is activated and animated.
            fish.SetUp( type, afterFunc);
			panel.gameObject.SetActive(true);
			fish.PlayOpenAnimation("OpenDialog", fish);
		}
    }

    public static void OpenRockStarItemDialog(RockManager rockStar)
    {
        GameObject panel = _GetDialog("DialogRockStarItem");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            // Uses its own opening animation name and fills the item info from the given rock
            // manager.
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenRockStarItemDialog", panel.GetComponent<DialogBase>());
            panel.GetComponent<RockStarItemDialog>().SetItemInfo(rockStar);
        }
    }

    public static void OpenNekocanDialog(CatfoodGetItemModel result)
    {
        GameObject panel = _GetDialog("DialogNekocan");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            // Fills the dialog from the result model after the opening animation starts.
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenNekocanItemDialog", panel.GetComponent<DialogBase>());
            panel.GetComponent<NekocanItemDialog>().SetItemInfo(result);
        }
    }

    public static void OpenExtendFieldDialog(ExtendFieldManager extend)
    {
        GameObject panel = _GetDialog("DialogExtendField");
        if(panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
            panel.GetComponent<ExtendFieldDialog>().SetManager(extend);
        }
    }

    public static void OpenFishingExtendDialog(ExtendBuildingObject extend)
    {
        GameObject panel = _GetDialog("DialogBuildingExtend");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
            // The description text comes from the FISHINGSCRIPTION string key; the cave version
            // below uses EXPLORERCAVESCRIPTION.
            panel.GetComponent<ExtendBuildingDialog>().SetObject(GameString.GetString("FISHINGSCRIPTION"), extend);
        }
    }

    public static void OpenShopOrderDialog(OrderShopCharaManager cat)
    {
        GameObject panel = _GetDialog("DialogShopOrder");
        if (panel != null)
		{
            // The order is selected before SetOrder fills the dialog, and the cat is recorded on
            // the shop line only after the dialog is set up.
            ShopOrderManager.sInstance.SelectOrder( cat.m_OrderId );
			panel.gameObject.SetActive(true);
            panel.GetComponent<ShopOrderDialog>().SetOrder( cat );
			panel.GetComponent<DialogBase>().PlayOpenAnimation ("OpenDialog", panel.GetComponent<DialogBase>());
            ShopLineManager.sInstance.m_SelectCat = cat;
		}
    }

    public static void OpenFishingLevelUpDialog(Action callback)
    {
        GameObject panel = _GetDialog("DialogFishingLevelUp");
        // Dropped when another dialog is in front, so the callback is registered and the jingle
        // plays only if the dialog actually opens.
        if (panel != null && Singleton<DialogManager>.I.ForefrontPanel == null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenFishingLevelUpDialog", panel.GetComponent<DialogBase>());
            panel.GetComponent<LvUpFishingDialog>().SetUp(callback);
            SoundManager.GetInstance().PlayJingle(SoundManager.JINGLE.LevelUp);
        }
    }

    public static void OpenFishingBrokenDialog(ItemList rodItem, Action callback)
    {
        GameObject panel = _GetDialog("DialogFishingBroken");
        // A NONE rod opens nothing. The sound is read from the dialog after SetUp, so it can
        // depend on the rod passed in.
        if (panel != null && rodItem != ItemList.NONE)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
            panel.GetComponent<FishingBrokenDialog>().SetUp(rodItem, callback);
            SoundManager.SE se = panel.GetComponent<FishingBrokenDialog>().GetSE();
            SoundManager.GetInstance().Play(se);
        }
    }

	public static void OpenCautionDialog( CautionDialog.CautionType type,Dictionary<string,int> data=null, Action callback = null)
	{
		GameObject panel = _GetDialog("DialogCaution");
		if( panel != null )
		{
			// CautionType.NONE skips SetDialogType, so the dialog reopens with its previous setup.
			// The warning sound plays whenever the dialog is found.
			if( type != CautionDialog.CautionType.NONE )
			{
				if(data!=null)
				{
					panel.GetComponent<CautionDialog>().SetDialogType( type,data,callback);
				}
				else
				{
					panel.GetComponent<CautionDialog>().SetDialogType( type, null, callback);
				}
			}
			panel.gameObject.SetActive(true);
			panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
            SoundManager.GetInstance().Play(SoundManager.SE.NotEnough);
		}
	}

    //空に収穫しようとした作物で起動するエラーダイアログ
	public static void OpenCautionDialogOfEmptyCrops(ItemList item)
	{
		// Caution data carries the item as its integer enum value under the "ItemId" key.
		Dictionary<string,int> data=new Dictionary<string, int>();
		data.Add("ItemId",(int)item);
        OpenCautionDialog(CautionDialog.CautionType.EMPTY_CROPS, data);
	}

    //空に収穫しようとした花で起動するエラーダイアログ
    public static void OpenCautionDialogOfEmptyFlowerSeed(ItemList item)
    {
        Dictionary<string, int> data = new Dictionary<string, int>();
        data.Add("ItemId", (int)item);
        OpenCautionDialog(CautionDialog.CautionType.EMPTY_FLOWER_SEED, data);
    }

    //探索道具が足りないときに起動するエラーダイアログ
    public static void OpenCautionDialogOfEmptyExplorerScoop(ItemList item)
    {
        Dictionary<string, int> data = new Dictionary<string, int>();
        data.Add("ItemId", (int)item);
        OpenCautionDialog(CautionDialog.CautionType.EMPTY_EXPLORER_SCOOP, data);
    }

    //エサがからで
    public static void OpenCautionDialogOfEmptyBait(ItemList item)
    {
        Dictionary<string, int> data = new Dictionary<string, int>();
        data.Add("ItemId", (int)item);
        OpenCautionDialog(CautionDialog.CautionType.EMPTY_BAIT, data);
    }

    //竿が死んでいる
    public static void OpenCautionDialogOfEmptyRod(ItemList item)
    {
        Dictionary<string, int> data = new Dictionary<string, int>();
        data.Add("ItemId", (int)item);
        OpenCautionDialog(CautionDialog.CautionType.BROKEN_ROD, data);
    }

    //竿が直しすぎ
    public static void OpenCautionDialogOfExistRepair(ItemList item, ItemList repairingItem)
    {
        // Carries both items: the rod under "ItemId" and the one being repaired under
        // "RepairingItemId".
        Dictionary<string, int> data = new Dictionary<string, int>();
        data.Add("ItemId", (int)item);
        data.Add("RepairingItemId", (int)repairingItem);
        OpenCautionDialog(CautionDialog.CautionType.EXIST_REPAIR_ROD, data);
    }

    public static void OpenCatEmptyDialog()
    {
        // Picks the buy message when the shop sells cats and its cat count is higher than the cats
        // owned, otherwise the wait message. Looking up the shop dialog can load it from Resources
        // if it isn't registered yet.
        if (PlayerController.CheckShopLineItem(ItemList.NYANKO) &&
            GetDialog<ShopDialog>("DialogSHOP").NyankoCount() > PlayerController.GetAllCatCount())
        {
            OpenCautionDialog(CautionDialog.CautionType.EMPTY_CATS_BUY);
        }
        else
        {
            OpenCautionDialog(CautionDialog.CautionType.EMPTY_CATS_WAIT);
        }
    }

    public static void OpenUseRubyDialog(int rubyCount, GameObject mngObject, string type, int coin_count = 0)
    {
        GameObject panel = _GetDialog("DialogUseRuby");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());

            // With a manager object the dialog is set up from that object; without one, coin_count
            // is passed instead.
            if (mngObject != null)
            {
                panel.GetComponent<UseRubyDialog>().SetDialog(rubyCount, mngObject, type);
            }
            else
            {
                panel.GetComponent<UseRubyDialog>().SetDialog(rubyCount, type, coin_count);
            }
        }
    }

	public static void OpenOkDialogStartCoroutine (string title, string message, Action act = null, DialogBase nextPanel = null, bool autoLineFeed = false)
	{
	    // In the game scene the dialog opens through a coroutine that can wait for nextPanel.
	    // Without a controller, as during boot, it opens at once and nextPanel is ignored.
	    if (sInstance != null)
	    {
	        sInstance.StartCoroutine(OpenOkDialog(title, message, act, nextPanel, autoLineFeed));
	    }
	    else
	    {
            OpenOkDialogInBoot(title, message,act, autoLineFeed);
	    }
	}

    public static void OpenOkDialogInBoot(string title, string message, Action act, bool autoLineFeed)
    {
        // Opens the OK dialog at once, with the message, action and warning sound.
        GameObject panel = _GetDialog("DialogOk");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());

            panel.GetComponent<OkDialog>().SetMessage(message, autoLineFeed);
            panel.GetComponent<OkDialog>().SetAction(act);

            SoundManager.GetInstance().Play(SoundManager.SE.NotEnough);
        }
    }

    public static IEnumerator OpenOkDialog(string title, string message, Action act = null, DialogBase nextPanel = null, bool autoLineFeed = false)
    {
        // Checks once per frame while nextPanel stays active, so the OK dialog appears only after
        // that panel is hidden.
        if (nextPanel != null)
        {
            while (nextPanel.gameObject.activeSelf)
            {
                yield return null;
            }
        }

        GameObject panel = _GetDialog("DialogOk");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());

            panel.GetComponent<OkDialog>().SetMessage(message, autoLineFeed);
            panel.GetComponent<OkDialog>().SetAction(act);

            SoundManager.GetInstance().Play(SoundManager.SE.NotEnough);
        }
    }

    public static void OpenYesNoDialog(string title, string message, Action actYes, Action actNo)
	{
		GameObject panel = _GetDialog("DialogYesNo");
		if( panel != null )
		{
			panel.gameObject.SetActive(true);
			panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());

			// The message is set before the yes and no actions, and the warning sound plays once
			// the dialog is found.
			panel.GetComponent<YesNoDialog>().SetMessage(message);
			panel.GetComponent<YesNoDialog>().SetAction(actYes, actNo);

			SoundManager.GetInstance ().Play (SoundManager.SE.NotEnough);
		}
    }

	public static void OpenYesBackDialog( string message, string yesText ,string backText, Action actYes, Action actBack )
	{
		GameObject panel = _GetDialog("DialogYesBack");
		if( panel != null )
		{
			panel.SetActive(true);
			panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>() );

			// The back text is passed to SetMessage before the yes text, which is the order
			// YesBackDialog takes them in.
			panel.GetComponent<YesBackDialog>().SetMessage(message,backText,yesText);
			panel.GetComponent<YesBackDialog>().SetAction(actYes, actBack);
		}
    }

    public static IEnumerator OpenExplorerItemDialog(ExplorerManager explorer)
    {
        // After the LetsExplorer tutorial has ended, this waits frame by frame until
        // ExplorerController's request finishes. During the tutorial the dialog opens at once.
        if (TutorialController.IsTutorialEnd("LetsExplorer"))
        {
            while (!ExplorerController.GetRequestFinished())
            {
                yield return null;
            }
        }

        GameObject panel = _GetDialog("DialogExplorerItem");
    	if (panel != null)
    	{
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenExplorerItemDialog", panel.GetComponent<DialogBase>());
            panel.GetComponent<ExplorerItemDialog>().SetItemInfo(explorer);
        }
    }

    // NewFlowerGetDialog
    public void OpenNewFlowerDialogRequest(ItemList item)
    {
        // Queues the flower after a one-second wait in a coroutine on this instance. The Update
        // check then opens it.
        StartCoroutine(_OpenNewFlowerDialogRequest(item));
    }

    // NewFlowerGetDialog
    private IEnumerator _OpenNewFlowerDialogRequest(ItemList item)
    {
        // The wait runs before the enqueue, so requests made within the same second keep their
        // call order in the queue.
        yield return new WaitForSeconds(1.0f);
        m_NewFlowerQueue.Enqueue(item);
    }

    // NewFlowerGetDialog
    private static void OpenNewFlowerDialog(ItemList item, Action onClose)
    {
        GameObject panel = _GetDialog("DialogNewFlower");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
            panel.GetComponent<NewFlowerDialog>().SetItem(item);
            panel.GetComponent<NewFlowerDialog>().SetCallback(onClose);
        }
    }

    // NewFlowerGetDialog
    private void CheckNewFlowerQueue()
    {
        // Opens at most one queued flower per call, and only while no dialog is showing. The close
        // callback calls this again, so the next queued flower can follow without waiting for the
        // next timer tick.
        GameObject dialog = _GetDialog("DialogNewFlower");
        if (dialog != null && !Singleton<DialogManager>.I.IsShowingDialog())
        {
			if(m_NewFlowerQueue.Count>0)
			{
	            OpenNewFlowerDialog(m_NewFlowerQueue.Dequeue(), () => {
					UIController.sInstance.CheckNewFlowerQueue();
				});
			}
        }
    }

    // FlowerPointEventDialog
    public void OpenFlowerPointEventDialogRequest()
    {
        // Only the number of entries matters: three requests lead to three dialogs, opened one per
        // check.
        m_FlowerPointEventQueue.Enqueue(0);
    }

    // FlowerPointEventDialogチェック
    private void CheckFlowerPointEventQueue()
    {
        // Waits until no dialog is showing and the new flower queue is empty, so new flower
        // dialogs open first.
        if (!Singleton<DialogManager>.I.IsShowingDialog())
        {
            if (m_NewFlowerQueue.Count == 0 && m_FlowerPointEventQueue.Count > 0)
            {
                m_FlowerPointEventQueue.Dequeue();
                OpenFlowerPointEventDialog();
            }
        }
    }

    // FlowerPointEventDialog
    private static void OpenFlowerPointEventDialog()
    {
        GameObject panel = _GetDialog("DialogFlowerPointEvent");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
        }
    }

    // ExplorerPointEventDialog
    public void OpenExplorerPointEventDialogRequest()
    {
        m_ExplorerPointEventQueue.Enqueue(0);
    }

    // ExplorerPointEventDialogチェック
    private void CheckExplorerPointEventQueue()
    {
        // Same rules as the flower point check, applied to the explorer point queue.
        if (!Singleton<DialogManager>.I.IsShowingDialog())
        {
            if (m_NewFlowerQueue.Count == 0 && m_ExplorerPointEventQueue.Count > 0)
            {
                m_ExplorerPointEventQueue.Dequeue();
                OpenExplorerPointEventDialog();
            }
        }
    }

    // ExplorerPointEventDialog
    private static void OpenExplorerPointEventDialog()
    {
        GameObject panel = _GetDialog("DialogExplorerPointEvent");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
        }
    }

    public static void OpenPasswordDialog(Action act)
	{
		// Plays the warning sound after the action is registered.
		GameObject panel = _GetDialog("DialogPassword");
		if( panel != null )
		{
			panel.gameObject.SetActive(true);
			panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
			panel.GetComponent<PasswordDialog>().SetAction(act);

			SoundManager.GetInstance ().Play (SoundManager.SE.NotEnough);
		}
	}

	public static void OpenPreviewIslandDecoDialog(int index, IslandDecoShopList.InnerClass param, Action actYes, Action actNo)
	{
		GameObject panel = _GetDialog("DialogPreviewIslandDeco");
		if( panel != null )
		{
			panel.gameObject.SetActive(true);
			panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
			// The index is set before SetUp, and the yes and no actions last.
			panel.GetComponent<PreviewIslandDeco>().SetIndex(index);
			panel.GetComponent<PreviewIslandDeco>().SetUp(param);
			panel.GetComponent<PreviewIslandDeco>().SetAction(actYes, actNo);
		}
	}

    public static void OpenHardProtectionDialog(string message, int chargeLimit)
    {
		// This query is lazy and runs at the foreach below, after GetDialog. A dialog that
		// GetDialog has just loaded and registered is therefore included.
		var overlayDialogs = from p in DialogList where p.name == "DialogHardProtection" select p.gameObject;
        HardProtectionDialog charge = GetDialog<HardProtectionDialog>("DialogHardProtection");

        foreach (var obj in overlayDialogs)
        {
            DialogBase panel = obj.GetComponent<DialogBase>();
            if (panel != null)
            {
                // Opens only on a clear screen or over the ruby purchase dialog. The current
                // forefront panel, null or the ruby dialog, becomes its next panel.
                if (Singleton<DialogManager>.I.ForefrontPanel == null || Singleton<DialogManager>.I.ForefrontPanel.name == "DialogAddRuby")
                {
                    if (charge != null)
                    {
                        charge.SetCautionMessage(message);
                        charge.SetChargeLimit(chargeLimit);
                        charge.m_NextPanel = Singleton<DialogManager>.I.ForefrontPanel;
                        panel.gameObject.SetActive(true);
                        panel.PlayOpenAnimation("OpenDialog", panel);
                        
                    }
                }
			}
		}
    }

    public static void OpenExplorerExtendDialog(ExtendBuildingObject extend)
    {
        GameObject panel = _GetDialog("DialogExtendCave");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
            panel.GetComponent<ExtendBuildingDialog>().SetObject(GameString.GetString("EXPLORERCAVESCRIPTION"), extend);
        }
    }

	public static void OpenNetworkErrorDialog( List<string> errorLog = null, Action callback = null )
	{
		NetworkErrorDialog panel = GetDialog<NetworkErrorDialog>("DialogNetworkError");
		if (panel != null)
		{
			// Ignored while the dialog is already showing, so a second error doesn't replace the
			// first text or callback.
			if (panel.gameObject.activeSelf == false)
			{
				panel.gameObject.SetActive(true);
				panel.PlayOpenAnimation("OpenDialog", panel);
				panel.SetErrorText(errorLog);
				panel.SetCallback(callback);
				SoundManager.GetInstance().Play(SoundManager.SE.NotEnough);
			}
		}
	}

	public static void OpenErrorDialog( string errorLog = null, Action callback = null )
	{
		// Same as OpenNetworkErrorDialog, but the error text is a single string.
		NetworkErrorDialog panel = GetDialog<NetworkErrorDialog>("DialogNetworkError");
		if (panel != null)
		{
			if (panel.gameObject.activeSelf == false)
			{
				panel.gameObject.SetActive(true);
				panel.PlayOpenAnimation("OpenDialog", panel);
				panel.SetErrorText(errorLog);
				panel.SetCallback(callback);
				SoundManager.GetInstance ().Play (SoundManager.SE.NotEnough);
			}
		}
	}

	public static void OpenWebView( string url )
	{
		WebViewDialog panel = GetDialog<WebViewDialog>("DialogWebView");
		if (panel != null)
		{
			if ( panel != null )
			{
				panel.gameObject.SetActive(true);
				panel.GetComponent<WebViewDialog>().SetURL( url );
				panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel );
			}
		}
	}
    
	public void OpenNewsDialog()
    {
		// Server status is refreshed unless the coin increase campaign flag is set. If the news
		// dialog can't be found, TutorialLine.StopTutorialByNews is cleared.
		if (ServerStatusController.sInstance != null &&  !EventController.IS_COIN_INCREASE_CAMPAIGN)
        {
            ServerStatusController.sInstance.SetServerStatus();
        }


		NewsDialog panel = GetDialog<NewsDialog>("DialogNews");
		if (panel != null)
		{
			panel.gameObject.SetActive(true);
            panel.GetComponent<NewsDialog>().SetURL("/news/show");
			panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel);
		}
        else
        {
            TutorialLine.StopTutorialByNews = false;
        }
	}

    public void OpenFacebook()
    {
        if(GameController.IsInGameScene())
        {
            // In the game scene an ad click is logged as a one-element JSON array before the page
            // view is tracked, the reward is requested and the external page is opened.
            string jsonString = "[" + LogController.GenerateLogDataJson(LogController.LOGTYPE.ADCLICK,(int)FarmController.AD.FACEBOOK, 0, "/facebook") + "]";
            WebRequest.sInstance.sendLogData(jsonString);
        }
        Native.TrackPageView("/facebook");
        WebRequest.sInstance.FacebookReward();

        Native.OpenURL("https://www.facebook.com/example.game.page");
    }


    public void OpenEventNewsDialog()
    {
        EventNewsDialog panel = GetDialog<EventNewsDialog>("DialogEventNews");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            // The overload without a path opens the fishing event news path; the one below takes
            // any path.
            panel.GetComponent<EventNewsDialog>().SetURL("/eventnews/showfishingevent");
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel);
        }
    }
    public void OpenEventNewsDialog(string url)
    {
        EventNewsDialog panel = GetDialog<EventNewsDialog>("DialogEventNews");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<EventNewsDialog>().SetURL(url);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel);
        }
    }

    public static void OpenPresentGetDialog(List<PresentBoxDialog.AcceptedItem> itemInfoList)
    {
        PresentGetDialog panel = GetDialog<PresentGetDialog>("DialogPresentGet");
        if( panel != null || Singleton<DialogManager>.I.ForefrontPanel.name != panel.name)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
            panel.SetItemText (itemInfoList);
        }

    }

    public static void OpenNetworkNoConnection(string type)
    {
        NetworkNoConnectionDialog panel = GetDialog<NetworkNoConnectionDialog>("DialogNetworkNoConnection");
        if (panel != null || Singleton<DialogManager>.I.ForefrontPanel.name != panel.name)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
            panel.SetDialog(type);
        }
    }

	public static void OpenSailorYesNoDialog (string message, string yes, string no, Action actionYes, Action actionNo)
	{
		// Creates a new copy of the sailor prefab on every call, at local z 100 under
		// GameController's UI. The copy is not added to the dialog registry, so name lookups won't
		// find it.
		GameObject obj = (GameObject)Instantiate (sInstance.m_SailorSpeechYesNo);
        obj.transform.parent = GameController.sInstance.m_UI.transform;
		obj.transform.localPosition = new Vector3( 0, 0, 100 );
        SailorYesNoDialog yesNo =  obj.GetComponent<SailorYesNoDialog>();
		yesNo.SetMessage (message, yes, no);
        yesNo.SetAction(actionYes,actionNo);
		DialogBase yesNoPanel =  yesNo.GetComponent<DialogBase>();
		obj.GetComponent<DialogBase>().PlayOpenAnimation(null, yesNoPanel);
	}

	/// <summary>
	/// 簡易招き猫用
	/// </summary>
	public static void OpenInviteDialogStartCoroutine (string title, string message = "", Action act = null, DialogBase nextPanel = null, bool autoLineFeed = false)
	{
		// Same split as the OK dialog: a coroutine when the controller exists, an immediate open
		// during boot.
		if (sInstance != null)
		{
			sInstance.StartCoroutine(OpenInviteDialog(title, message, act, nextPanel, autoLineFeed));
		}
		else
		{
			OpenInviteDialogInBoot(title, message,act, autoLineFeed);
		}
	}

	public static void OpenInviteDialogInBoot(string title, string message, Action act, bool autoLineFeed)
	{
		// Here title is the dialog's object name. An empty message leaves the dialog's own text,
		// and the action and message are applied only when a DialogTimeoutRetry component is
		// present.
		GameObject panel = _GetDialog(title);
		if (panel != null)
		{
			panel.gameObject.SetActive(true);
			panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());

			DialogTimeoutRetry dialog = panel.GetComponent<DialogTimeoutRetry>();
			if (dialog != null)
			{
				dialog.SetAction(act);
			}

			if (message != string.Empty && dialog != null)
			{
				dialog.SetMessage(message, autoLineFeed);
			}

			SoundManager.GetInstance().Play(SoundManager.SE.NotEnough);
		}
	}

	public static IEnumerator OpenInviteDialog(string title, string message, Action act, DialogBase nextPanel = null, bool autoLineFeed = false)
	{
		// Same as the boot path, but it first waits frame by frame for nextPanel to be hidden.
		if (nextPanel != null)
		{
			while (nextPanel.gameObject.activeSelf)
			{
				yield return null;
			}
		}

		GameObject panel = _GetDialog(title);
		if (panel != null)
		{
			panel.gameObject.SetActive(true);
			panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());

			DialogTimeoutRetry dialog = panel.GetComponent<DialogTimeoutRetry>();
			if (dialog != null)
			{
				dialog.SetAction(act);
			}

			if (message != string.Empty && dialog != null)
			{
				dialog.SetMessage(message, autoLineFeed);
			}

			SoundManager.GetInstance().Play(SoundManager.SE.NotEnough);
		}
	}
	
	public static void OpenScreenShotDialog(Texture2D texture)
	{
		GameObject panel = _GetDialog("DialogScreenShot");
		if (panel != null)
		{
			// The texture is set up before the open animation is started and the dialog activated.
			panel.GetComponent<ScreenShotDialog>().SetUp(texture);
            DialogBase db = panel.GetComponent<DialogBase>();
            db.PlayOpenAnimation(null, db);
			panel.gameObject.SetActive(true);
		}
    }

    public static void OpenSuccessionBuyDialog( ItemList item, Action onPurchased, Action onCancel )
    {
		GameObject panel = _GetDialog("DialogSuccessionBuy");
		if ( panel != null )
		{
			panel.gameObject.SetActive(true);
			panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
            // Item, purchase and cancel actions are handed over after the open animation starts.
            panel.GetComponent<SuccessionBuyDialog>().SetUI(item, onPurchased, onCancel );
		}
    }

    public static void OpenChargeProtectionWithCallback(Action callback)
    {
        // A null callback opens nothing. Otherwise the callback is passed as param, so the charge
        // protection case registers it.
        if(callback != null)
        {
            OpenDialog("DialogChargeProtection",callback);
        }
    }

    public static void SetOrderLineList()
    {
        // Refreshes the order line dialog's list from the current ShopLineManager without opening
        // it.
        GameObject panel = _GetDialog("DialogOrderLine");
        if (panel != null)
        {
            panel.GetComponent<OrderLineDialog>().SetOrderLineDialog(ShopLineManager.sInstance);
        }
    }

    void MoveCamera()
    {
        // Each frame adds a step that shrinks by 10%. With the default step of 0.1 the factor
        // after n frames is 1 − 0.9^n, which first passes 0.8 at n = 16 (0.815). The glide
        // therefore takes 16 frames, and the camera stops just past four fifths of the way to the
        // goal.
        m_CameraDeltaTime += m_AddTime;
        m_AddTime *= 0.9f;
        GameController.sInstance.m_MainCamera.transform.localPosition = Vector3.Lerp(m_CameraStartPos, m_CameraGoalPos, m_CameraDeltaTime);

        if (m_CameraDeltaTime > 0.8f)
        {
            m_MoveCameraFlag = false;
            m_CameraDeltaTime = 0.0f;
            m_AddTime = 0.0f;

            // Projects the selected object to the screen with the main camera and back into the UI
            // camera's world. The popup is then placed 150 units to its left at z -500.
            Vector3 uiPos = sInstance.m_UICamera.ScreenToWorldPoint(GameController.sInstance.m_MainCamera.WorldToScreenPoint(m_SelectedObj.transform.position));
            GameObject popup = m_OpenPopup;
            popup.SetActive(true);
            popup.transform.position = new Vector3(uiPos.x - 150.0f, uiPos.y, -500.0f);
            popup.animation.Play("OpenPopUp");

            // Every child is turned back on to undo an earlier PartActiveNon call. BASKET then
            // follows m_HarvestFlag.
            foreach (Transform child in popup.transform)
            {
                child.gameObject.SetActive(true);
                if (child.name == "BASKET")
                {
                    child.gameObject.SetActive(sInstance.m_HarvestFlag);
                }
                // For popups other than these four, every child except Bg must be named after an
                // ItemList value, because Enum.Parse throws on any other name.
                if (m_OpenPopup.name != "SicklePopUp"
                    && m_OpenPopup.name != "TreePopUp"
                    && m_OpenPopup.name != "AnimalPopUp"
                    && m_OpenPopup.name != "PickaxPopUp"
                    && child.name != "Bg")
                {
                    SetHarvestItemCount((ItemList)Enum.Parse(typeof(ItemList), child.name));
                }
            }
        }
    }

    public static void OpenShutter(bool afterPermit = false)
    {
        // Opens the shutter in normal mode with no callbacks.
        ShutterParentManager.sInstance.AutoOpen(afterPermit, ShutterParentManager.ShutterType.NORMAL, null, null);
    }

    public static void CloseShutter(bool afterPermit = true)
    {
        // Skipped while the processing facility popup is showing or when no controller exists.
        if (sInstance != null && !sInstance.m_FacilityPopUp.activeSelf)
        {
            ShutterParentManager.sInstance.AutoClose(afterPermit);
        }
    }

    public static void HarvestPopUpOpen(Vector3 position)
    {
        GameObject popup = sInstance.m_HarvestPopUp;
        // The helper rebuilds the layout, each child named after a known item gets its count, and
        // the popup moves to the touch point but keeps its own z.
        popup.SetActive(true);

        HarvestPopUpHelper helper = popup.GetComponent<HarvestPopUpHelper>();
        if (helper != null)
        {
            helper.SetUI();
        }

        foreach (Transform child in popup.transform)
        {
            ItemListParam.InnerClass item;
            // Children whose names aren't items, such as backgrounds, are left alone.
            if (GameController.TryGetItemByName(child.name, out item))
            {
                SetHarvestItemCount(item.ObjectName);
            }
        }

        // ScreenToWorldPoint reads the z of the screen position as a distance from the camera, but
        // only x and y are kept.
        Vector3 pos = sInstance.m_UICamera.ScreenToWorldPoint(position);
        popup.transform.position = new Vector3(pos.x, pos.y, popup.transform.position.z);
        popup.animation.Play("OpenPopUp");
        TutorialController.OnPopUpOpen(Tutorial.PopupType.HARVEST, null);
    }

    public static void HarvestPopUpClose()
    {
        sInstance.m_HarvestPopUp.SetActive(false);
        TutorialController.OnPopUpClose(Tutorial.PopupType.HARVEST);
    }

    public static void FlowerBedPopUpOpen(Vector3 position)
    {
        GameObject popup = sInstance.m_FlowerBedPopUp;
        // Same flow as the harvest popup, but the counts come from SetFlowerBedItemCount and no
        // tutorial event is sent.
        popup.SetActive(true);

        FlowerBedPopUpHelper helper = popup.GetComponent<FlowerBedPopUpHelper>();
        if (helper != null)
        {
            helper.SetUI();
        }

        foreach (Transform child in popup.transform)
        {
            ItemListParam.InnerClass item;
            if (GameController.TryGetItemByName(child.name, out item))
            {
                SetFlowerBedItemCount(item.ObjectName);
            }
        }

        Vector3 pos = sInstance.m_UICamera.ScreenToWorldPoint(position);
        popup.transform.position = new Vector3(pos.x, pos.y, popup.transform.position.z);
        popup.animation.Play("OpenPopUp");
    }

    public static void FlowerBedPopUpClose()
    {
        sInstance.m_FlowerBedPopUp.SetActive(false);
    }

    public static void ExplorerPopUpOpen(Vector3 position)
    {
        GameObject popup = sInstance.m_ExplorerPopUp;
        // Same flow as the flower bed popup, with counts from SetExplorerToolItemCount.
        popup.SetActive(true);

        ExplorerPopUpHelper helper = popup.GetComponent<ExplorerPopUpHelper>();
        if (helper != null)
        {
            helper.SetUI();
        }

        foreach (Transform child in popup.transform)
        {
            ItemListParam.InnerClass item;
            if (GameController.TryGetItemByName(child.name, out item))
            {
                SetExplorerToolItemCount(item.ObjectName);
            }
        }

        Vector3 pos = sInstance.m_UICamera.ScreenToWorldPoint(position);
        popup.transform.position = new Vector3(pos.x, pos.y, popup.transform.position.z);
        popup.animation.Play("OpenPopUp");
    }

    public static void ExplorerPopUpClose()
    {
        sInstance.m_ExplorerPopUp.SetActive(false);
    }

    public static void AnimalPopUpOpen(Vector3 position, bool harvest, int domesticId, GameObject hitObj)
    {
        GameObject popup = sInstance.m_AnimalPopUp;
        popup.SetActive(true);
        // Every child is turned back on first, undoing an earlier AnimalPopUpPartActiveNon call.
        foreach (Transform child in popup.transform)
        {
            child.gameObject.SetActive(true);
        }

        Transform ui = popup.transform.FindChild("UI");
        Transform count = popup.transform.FindChild("UI/Counter/Count");
        if (ui != null && count != null)
        {
            exSprite icon = ui.GetComponent<exSprite>();
            TextMeshHelper countText = count.GetComponent<TextMeshHelper>();
            AnimalPopUp animalPopUp = popup.GetComponent<AnimalPopUp>();
            if (icon != null && countText != null)
            {
                ItemList feed = ItemList.NONE;
                // For a tapped animal the manager sits two levels up the hierarchy; a tapped
                // building holds it itself. Each animal and its building share one feed item. For
                // any other name the feed stays NONE, and the icon and count are left as they
                // were.
                switch (hitObj.name)
                {
                    case "CHICKEN":
                        animalPopUp.m_DomesticAnimalManager = hitObj.transform.parent.parent.GetComponent<DomesticAnimalManager>();
                        feed = ItemList.WHEAT;
                        break;
                    case "CHICKENCOOP":
                        animalPopUp.m_DomesticAnimalManager = hitObj.transform.GetComponent<DomesticAnimalManager>();
                        feed = ItemList.WHEAT;
                        break;
                    case "BEE":
                        animalPopUp.m_DomesticAnimalManager = hitObj.transform.parent.parent.GetComponent<DomesticAnimalManager>();
                        feed = ItemList.ASTRAGALUS;
                        break;
                    case "APIARY":
                        animalPopUp.m_DomesticAnimalManager = hitObj.transform.GetComponent<DomesticAnimalManager>();
                        feed = ItemList.ASTRAGALUS;
                        break;
                    case "COW":
                        animalPopUp.m_DomesticAnimalManager = hitObj.transform.parent.parent.GetComponent<DomesticAnimalManager>();
                        feed = ItemList.CORN;
                        break;
                    case "COWPASTURE":
                        animalPopUp.m_DomesticAnimalManager = hitObj.transform.GetComponent<DomesticAnimalManager>();
                        feed = ItemList.CORN;
                        break;
                    case "PIG":
                        animalPopUp.m_DomesticAnimalManager = hitObj.transform.parent.parent.GetComponent<DomesticAnimalManager>();
                        feed = ItemList.CARROT;
                        break;
                    case "PIGPEN":
                        animalPopUp.m_DomesticAnimalManager = hitObj.transform.GetComponent<DomesticAnimalManager>();
                        feed = ItemList.CARROT;
                        break;
                }

                if (feed != ItemList.NONE)
                {
                    // The raw count is written first, then SetAnimalItemCount replaces it with the
                    // capped text and resizes the counter.
                    countText.SetText(PlayerController.GetItemCount(feed).ToString());
                    SetAnimalItemCount(feed);
                    SpriteUtility.SetItemSprite(icon, feed);
                    icon.LoadDynamicSprite(ResourceLoader.PRIORITY.MEDIUM);
                }
            }
        }

        // The icon's position and scale are restored every time the popup opens.
        ui.localPosition = new Vector3(-110f, 110f, -1f);
        ui.localScale = Vector3.one;
        Vector3 pos = sInstance.m_UICamera.ScreenToWorldPoint(position);
        popup.transform.position = new Vector3(pos.x, pos.y, popup.transform.position.z);
        popup.animation.Play("OpenPopUp");
        // Stored for MoveCamera, which shows or hides the BASKET child based on it.
        sInstance.m_HarvestFlag = harvest;
        TutorialController.OnPopUpOpen(Tutorial.PopupType.ANIMAL, hitObj.name);
    }

    public static void AnimalPopUpClose()
    {
        sInstance.m_AnimalPopUp.SetActive(false);
        TutorialController.OnPopUpClose(Tutorial.PopupType.ANIMAL);
    }

    public static void AnimalPopUpPartActiveNon(GameObject hitobj)
    {
        // Hides every child except the touched one. AnimalPopUpOpen turns them all back on.
        foreach (Transform child in sInstance.m_AnimalPopUp.transform)
        {
            if (child.gameObject != hitobj)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    public static void HarvestPopUpPartActiveNon(GameObject hitobj)
    {
        // Hides every child of the harvest popup except the touched one; MoveCamera turns them
        // back on when it opens a popup.
        foreach (Transform child in sInstance.m_HarvestPopUp.transform)
        {
            if (child.gameObject != hitobj)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    public static void FlowerBedPopUpPartActiveNon(GameObject hitobj)
    {
        // Hides every flower bed popup child except the touched one.
        foreach (Transform child in sInstance.m_FlowerBedPopUp.transform)
        {
            if (child.gameObject != hitobj)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    public static void ExplorerPopUpPartActiveNon(GameObject hitobj)
    {
        // Hides every explorer popup child except the touched one.
        foreach (Transform child in sInstance.m_ExplorerPopUp.transform)
        {
            if (child.gameObject != hitobj)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    public static void TreePopUpOpen(Vector3 position)
    {
        // Only placement, animation and the tutorial event; the tree popup has no counters to
        // fill.
        GameObject popup = sInstance.m_TreePopUp;
        popup.SetActive(true);
        Vector3 pos = sInstance.m_UICamera.ScreenToWorldPoint(position);
        popup.transform.position = new Vector3(pos.x, pos.y, popup.transform.position.z);
        popup.animation.Play("OpenPopUp");
        TutorialController.OnPopUpOpen(Tutorial.PopupType.TREE, null);
    }

    public static void TreePopUpClose()
    {
        // Hiding also puts the watering can back at (-150, 140, -1) at unit scale.
        sInstance.m_TreePopUp.SetActive(false);
        Transform wateringCan = sInstance.m_TreePopUp.transform.FindChild("WateringCan");
        if (wateringCan != null)
        {
            wateringCan.localPosition = new Vector3(-150f, 140f, -1f);
            wateringCan.localScale = Vector3.one;
        }
        TutorialController.OnPopUpClose(Tutorial.PopupType.TREE);
    }

    public static void TreePopUpPartActiveNon(GameObject hitobj)
    {
        // Hides every tree popup child except the touched one.
        foreach (Transform child in sInstance.m_TreePopUp.transform)
        {
            if (child.gameObject != hitobj)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    public static void AXPopUpOpen(Vector3 position)
    {
        GameObject popup = sInstance.m_AXPopUp;
        // The count is refreshed and the AX scale restored before the popup is placed.
        popup.SetActive(true);
        SetAXCount();
        popup.transform.FindChild("AX").localScale = Vector3.one;
        Vector3 pos = sInstance.m_UICamera.ScreenToWorldPoint(position);
        popup.transform.position = new Vector3(pos.x, pos.y, popup.transform.position.z);
        popup.animation.Play("OpenPopUp");
        TutorialController.OnPopUpOpen(Tutorial.PopupType.AX, null);
    }

    public static void SetAXCount()
    {
        TextMeshHelper stock = sInstance.m_AXPopUp.transform.FindChild("AX/Counter/Count").GetComponent<TextMeshHelper>();
        int num = PlayerController.GetItemCount(ItemList.AX);
        stock.SetText(GetItemCountText(num));

        exSpriteBorder counter = sInstance.m_AXPopUp.transform.FindChild("AX/Counter").GetComponent<exSpriteBorder>();
        // Same width steps as the other counters: 70, 90 or 100 depending on the count.
        counter.width = (num > 999) ? 100 : (num > 99) ? 90 : 70;
    }

    public static void AXPopUpClose()
    {
        // Hiding also puts the AX back at (-140, 130, -1) at unit scale.
        sInstance.m_AXPopUp.SetActive(false);
        Transform ax = sInstance.m_AXPopUp.transform.FindChild("AX");
        if (ax != null)
        {
            ax.localPosition = new Vector3(-140f, 130f, -1f);
            ax.localScale = Vector3.one;
        }
        TutorialController.OnPopUpClose(Tutorial.PopupType.AX);
    }

    public static void AXPopUpPartActiveNon(GameObject hitobj)
    {
        foreach (Transform child in sInstance.m_AXPopUp.transform)
        {
            if (child.gameObject != hitobj)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    public static void PickaxPopUpOpen(Vector3 position)
    {
        GameObject popup = sInstance.m_PickaxPopUp;
        // The count is refreshed and the PICKAX scale restored before placement.
        popup.SetActive(true);
        SetPickaxCount();
        popup.transform.FindChild("PICKAX").localScale = Vector3.one;
        Vector3 pos = sInstance.m_UICamera.ScreenToWorldPoint(position);
        popup.transform.position = new Vector3(pos.x, pos.y, popup.transform.position.z);
        popup.animation.Play("OpenPopUp");
        TutorialController.OnPopUpOpen(Tutorial.PopupType.PICKAXE, null);
    }

    public static void SetPickaxCount()
    {
        TextMeshHelper stock = sInstance.m_PickaxPopUp.transform.FindChild("PICKAX/Counter/Count").GetComponent<TextMeshHelper>();
        int num = PlayerController.GetItemCount(ItemList.PICKAX);
        stock.SetText(GetItemCountText(num));

        exSpriteBorder counter = sInstance.m_PickaxPopUp.transform.FindChild("PICKAX/Counter").GetComponent<exSpriteBorder>();
        counter.width = (num > 999) ? 100 : (num > 99) ? 90 : 70;
    }

    public static void PickaxPopUpClose()
    {
        sInstance.m_PickaxPopUp.SetActive(false);
        TutorialController.OnPopUpClose(Tutorial.PopupType.PICKAXE);
    }

    public static void PickaxPopUpPartActiveNon(GameObject hitobj)
    {
        foreach (Transform child in sInstance.m_PickaxPopUp.transform)
        {
            if (child.gameObject != hitobj)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    public static void FishingBaitPopUpOpen(Vector3 position)
    {
        // The bait popup is found through the dialog lookup, so it must carry a DialogBase;
        // otherwise popup is null and SetActive throws. Children tagged UIObject go back to unit
        // scale.
        GameObject popup = _GetDialog("FishingBaitPopUp");
        popup.SetActive(true);
        SetBaitCount();
        foreach (Transform child in popup.transform)
        {
            if (child.tag == "UIObject")
            {
                child.localScale = Vector3.one;
            }
        }
        Vector3 pos = sInstance.m_UICamera.ScreenToWorldPoint(position);
        popup.transform.position = new Vector3(pos.x, pos.y, popup.transform.position.z);
        popup.animation.Play("OpenPopUp");
    }

    public static void OpenConnectMethodMeowing()
    {
        GameObject panel = _GetDialog("DialogConnectMethodMeowing");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
        }
    }

    public static void OpenConnectMethodLINE()
    {
        GameObject panel = _GetDialog("DialogConnectMethodLINE");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
        }
    }

    public static void SetBaitCount()
    {
    }

    public static void FishingBaitPopUpClose()
    {
        GameObject popup = _GetDialog("FishingBaitPopUp");
        // Only hides the popup when the lookup finds it.
        if (popup != null)
        {
            popup.SetActive(false);
        }
    }

    public static void GrowMeterActiveOn(FieldManager farm, Vector3 position)
    {
        // The shared meter is moved, its fill reset to zero width, and ResetManager called before
        // the new target is set. The item icon is then fitted to 75 units.
        GrowMeter meter = sInstance.m_GrowMeter;
        meter.transform.position = position;
        meter.m_Meter.scale = new Vector2(0f, 1f);
        meter.ResetManager();
        meter.Farm = farm;
        meter.gameObject.SetActive(true);
        meter.CountFlag = true;
        meter.Apply(farm.m_GrowItem, 75f);
        meter.m_TargetItem = farm.m_GrowItem;
    }

    public static void GrowMeterActiveOn(FlowerBedManager flowerBed, Vector3 position)
    {
        GrowMeter meter = sInstance.m_GrowMeter;
        meter.transform.position = position;
        meter.m_Meter.scale = new Vector2(0f, 1f);
        meter.ResetManager();
        meter.m_FlowerBed = flowerBed;
        meter.gameObject.SetActive(true);
        meter.CountFlag = true;
        meter.Apply(flowerBed.m_GrowItem, 75f);
        meter.m_TargetItem = flowerBed.m_GrowItem;
    }

    public static void GrowMeterActiveOn(ExplorerManager explorer, Vector3 position)
    {
        GrowMeter meter = sInstance.m_GrowMeter;
        meter.transform.position = position;
        meter.m_Meter.scale = new Vector2(0f, 1f);
        meter.ResetManager();
        meter.m_Explorer = explorer;
        meter.gameObject.SetActive(true);
        meter.CountFlag = true;
        // The explorer target fits the meter's image directly through SetItemSpriteAutoScale
        // instead of Apply.
        SetItemSpriteAutoScale(meter.m_CropImages, explorer.m_ExplorerItem, 75f);
        meter.m_TargetItem = explorer.m_ExplorerItem;
    }

    public static void GrowMeterActiveOn(AnimalManager animal, Vector3 position, string state)
    {
        GrowMeter meter = sInstance.m_GrowMeter;
        meter.transform.position = position;
        meter.m_Meter.scale = new Vector2(0f, 1f);
        meter.ResetManager();
        meter.Animal = animal;
        meter.gameObject.SetActive(true);
        meter.CountFlag = true;
        // "NONE" hides the meter right after it was shown, and "FINISH" replaces the timer text.
        // In both cases the icon and target item are still set.
        if (state == "NONE")
        {
            meter.gameObject.SetActive(false);
        }
        else if (state == "FINISH")
        {
            meter.m_Timer.text = "READY TO COLLECT";
        }
        meter.Apply((ItemList)animal.m_GrowItem, 75f);
        meter.m_TargetItem = (ItemList)animal.m_GrowItem;
    }

    public static void GrowMeterActiveOn(TreeManager tree, Vector3 position)
    {
        GrowMeter meter = sInstance.m_GrowMeter;
        meter.transform.position = position;
        meter.m_Meter.scale = new Vector2(0f, 1f);
        meter.ResetManager();
        meter.Tree = tree;
        meter.gameObject.SetActive(true);
        meter.CountFlag = true;
        meter.Apply((ItemList)tree.m_GrowItem, 75f);
        meter.m_TargetItem = (ItemList)tree.m_GrowItem;
    }

    public static void GrowMeterActiveOn(ProcessingFacilityManager facility, Vector3 position)
    {
        GrowMeter meter = sInstance.m_GrowMeter;
        meter.transform.position = position;
        meter.m_Meter.scale = new Vector2(0f, 1f);
        meter.ResetManager();
        meter.Facility = facility;
        meter.gameObject.SetActive(true);
        meter.CountFlag = true;
        // The item comes from the facility object's name, which must match an ItemList value or
        // Enum.Parse throws.
        ItemList item = (ItemList)Enum.Parse(typeof(ItemList), facility.name);
        meter.Apply(item, 75f);
        meter.m_TargetItem = item;
    }

    public static void GrowMeterActiveOn(ExtendFieldManager extend, Vector3 position)
    {
        GrowMeter meter = sInstance.m_GrowMeter;
        meter.transform.position = position;
        meter.m_Meter.scale = new Vector2(0f, 1f);
        meter.ResetManager();
        meter.Extend = extend;
        meter.gameObject.SetActive(true);
        meter.CountFlag = true;
        // Expansion targets show a fixed sprite name instead of an item icon.
        meter.Apply("kanban", 75f);
    }

    public static void GrowMeterActiveOn(ExtendBuildingObject extendBuilding, Vector3 position)
    {
        GrowMeter meter = sInstance.m_GrowMeter;
        meter.transform.position = position;
        meter.m_Meter.scale = new Vector2(0f, 1f);
        meter.ResetManager();
        meter.ExtendBuilding = extendBuilding;
        meter.gameObject.SetActive(true);
        meter.CountFlag = true;
        meter.Apply("kanban", 75f);
    }

    public static void GrowMeterActiveOff()
    {
        sInstance.m_GrowMeter.gameObject.SetActive(false);
    }

	public static void SetFacility(ProcessingFacilityManager facility)
	{
		// The tutorial is told which facility opened, by its object name.
		sInstance.m_FacilityPopUp.GetComponent<ProcessingFacilityUI2> ().OpenUI(facility);
        TutorialController.OnPopUpOpen(Tutorial.PopupType.FACILITY, facility.name);
    }

    public static void CloseFacility()
    {
        sInstance.m_FacilityPopUp.GetComponent<ProcessingFacilityUI2>().CloseUI();
    }

    public static void CloseMineFacilityUI(ProcessingFacilityManager facility)
    {
        var ui = sInstance.m_FacilityPopUp.GetComponent<ProcessingFacilityUI2>();
        // Closes only when the panel is showing this facility, so another facility's panel stays
        // open.
        if (ui.m_FacilityManager == facility)
        {
            ui.CloseUI();
        }
    }

    public static void SetFacilityReserve(List<ItemList> items, ProcessingFacilityManager manager)
    {
        var ui = sInstance.m_FacilityPopUp.GetComponent<ProcessingFacilityUI2>();
        // Reserve slots change only for the facility on display.
        if (manager == ui.m_FacilityManager)
        {
            ui.SetReserveSpace(items);
        }
    }

    public static void OpenFishingFightUI()
    {
		FishingFightUI.sInstance.OpenUI ();
	}
    
    public static void SetFishingUI(bool enable, bool ignoreShutter = false)
    {
        // The fight UI and the default view are switched in opposite directions: enabling the
        // fight hides the default view.
        if (enable)
        {
            OpenFishingFightUI();
        }
        else
        {
            CloseFishingFightUI();
        }
        FishingController.sInstance.SetDefaultUIView(!enable, ignoreShutter);
    }
    
    public static void CloseFishingFightUI()
    {
		FishingFightUI.sInstance.CloseUI ();
	}

    public static void OpenFishingFightGauge()
    {
		FishingFightUI.sInstance.OpenFightGauge();
	}

    public static void CloseFishingFightGauge()
    {
		FishingFightUI.sInstance.CloseFightGauge();
	}

    public static void CloseFishingResult()
    {
        FishingResultUI.sInstance.CloseUI();
    }
    public static void CloseFishingRodPopup()
    {
		FishingRodDialog.sInstance.CloseUI();
	}

    public static void OpenGetFishingRodDialog(ItemList item)
    {
        GameObject panel = _GetDialog("DialogGetFishingRod");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenGetFishingRodDialog", panel.GetComponent<DialogBase>());
            panel.GetComponent<GetFishingRodDialog>().SetUp(item);
        }
    }

    public static void OpenDialogRodHint(RodHintType type)
    {
        GameObject panel = _GetDialog("DialogRodHint");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
            panel.GetComponent<RodHintDialog>().Setup(type);
        }
    }

    public static void OpenDialogFishDictionaryDetail(ItemList item)
    {
        GameObject panel = _GetDialog("DialogFishDictionaryDetail");
        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.GetComponent<DialogBase>().PlayOpenAnimation("OpenDialog", panel.GetComponent<DialogBase>());
            panel.GetComponent<FishDictionaryDetailDialog>().Setup(item);
        }
    }

    public static void AllPopUpClose()
    {
        // Closes the field popups, grow meter, facility panel, shutter and fishing panels, then
        // each registered Popup. Every step before the last uses sInstance or another singleton
        // without a check.
        HarvestPopUpClose();
        FlowerBedPopUpClose();
        ExplorerPopUpClose();
        GrowMeterActiveOff();
        CloseFacility();
        AnimalPopUpClose();
        TreePopUpClose();
        PickaxPopUpClose();
        AXPopUpClose();
		CloseShutter(true);
        CloseFishingResult();
        CloseFishingRodPopup();
        if(sInstance != null)
        {
            sInstance._ClosePopups();
        }
    }

    //ネットワーク検知用画像を表示
    public static void SetNetworkConnectPanel(bool visible)
	{
        // In the game scene the controller's own panel is used; before it exists, the boot
        // controller's icon is used. Both change only while WebRequest allows the connecting panel
        // to show.
        if (sInstance != null)
        {
            if (WebRequest.sInstance.m_VisibleConnectingPanel)
            {
                sInstance.m_NetworkConnectPanel.SetActive(visible);
            }
        }
        else if (BootController.sInstance != null && BootController.sInstance.NetWorkIcon != null)
        {
            if(WebRequest.sInstance.m_VisibleConnectingPanel) BootController.sInstance.NetWorkIcon.SetActive(visible);
        }
    }

    public static void OpenObjectMoveAssistButtons(Vector3 position, int sideDiamond, GameObject targetObj, bool purchaseFlag)
    {
        // The buttons are placed over the object first. The button set then depends on the
        // purchase state and the object's shop type.
        MoveObjectMoveAssistButtons(position);
        sInstance.m_ObjectMoveAssistButtons.gameObject.SetActive(true);
        int objectID = 0;
        ItemListParam param = GameController.sInstance.m_ItemList;
        ObjectManager obj = targetObj.GetComponent<ObjectManager>();
        if (obj != null)
        {
            objectID = obj.m_ObjectType;
            
            sInstance.m_ObjectMoveAssistButtons.SetTargetObject(targetObj);
            // Purchases and repositioning use the purchase pattern whatever the shop type.
            if (purchaseFlag || TouchController.sInstance.GetRepositFlag())
            {
                sInstance.m_ObjectMoveAssistButtons.PurchasePattern();
            }
            else
            {

                // Decoration and both season shop types get the decoration pattern.
                if (param.Param[objectID].ShopType == ShopType.DECORATION
                    || (param.Param[objectID].ShopType == ShopType.SEASON
                    || param.Param[objectID].ShopType == ShopType.NONSEASON))
                {
                    sInstance.m_ObjectMoveAssistButtons.MoveDecoPattern();
                }
                else
                {
                    // Only other shop types reach this branch, and the test holds for them, so
                    // they get the non-decoration pattern.
                    if ((param.Param[objectID].ShopType != ShopType.DECORATION
                        && param.Param[objectID].ShopType != ShopType.SEASON)
                        || (param.Param[objectID].ShopType != ShopType.NONSEASON)
                        )
                    {
                        sInstance.m_ObjectMoveAssistButtons.MoveNonDecoPattern();
                    }
                }
            }
        }

        // sideDiamond values 1, 4 and 9 lower the buttons by 50 units; any other value keeps them
        // at 0. Targets without ObjectManager are positioned but get no button pattern.
        Transform buttonsParent = sInstance.m_ObjectMoveAssistButtons.transform.FindChild("ButtonsParent");
        if (buttonsParent != null)
        {
            float pos = 0f;
            switch (sideDiamond)
            {
                case 1: pos = -50f; break;
                case 4: pos = -50f; break;
                case 9: pos = -50f; break;
            }

            buttonsParent.transform.localPosition = new Vector3(0f, pos, 0f);
        }

        sInstance.m_ObjectMoveAssistButtons.animation.Play("OpenPopUp");
    }

    public static void CloseObjectMoveAssistButtons()
    {
            sInstance.m_ObjectMoveAssistButtons.gameObject.SetActive(false);
    }

    public static void MoveObjectMoveAssistButtons(Vector3 position)
    {
        // Goes from world to screen with the main camera and back into the UI camera's world.
        // Storing the result in a Vector2 drops z, so the buttons keep their own z.
        Vector2 temp = GameController.sInstance.m_MainCamera.WorldToScreenPoint(position);
        Vector2 pos = sInstance.m_UICamera.ScreenToWorldPoint(temp);
        sInstance.m_ObjectMoveAssistButtons.transform.position = new Vector3(pos.x, pos.y, sInstance.m_ObjectMoveAssistButtons.transform.position.z);
    }

    /// <summary>
    /// Pairs a shop badge sprite with its label.
    /// </summary>
    [Serializable]
    public class BadgeContainer
    {
        public exSprite badge;
        public TextMeshHelper text;
    }
    /// <summary>
    /// These values are also indexes into m_ShopBadges, so the array must list badges in this order
    /// and have one entry for each value.
    /// </summary>
    public enum BadgeType
    {
        NORMAL,
        FISHING,
        SNOOPY,
        FUNASSYI,
    }

    /// <summary>
    /// The first visible badge goes in the high position and any later ones in the low one.
    /// </summary>
    private Vector3 BADGE_POSITION_HIGH = new Vector3(-220f, 55f, -1f);
    private Vector3 BADGE_POSITION_LOW = new Vector3(-220f, -30f, -1f);

    [SerializeField]
    public BadgeContainer[] m_ShopBadges;
    public static void ShopBadgeOn(int val, BadgeType type = BadgeType.NORMAL)
    {
        // Passes the number on as text to the string overload.
        ShopBadgeOn(val.ToString(), type);
    }

    public static void ShopSnoopyBadgeOn()
    {
        // Hides every badge, then shows only this one, without text, in the high position.
        foreach(BadgeContainer b in sInstance.m_ShopBadges)
        {
            b.badge.gameObject.SetActive(false);
        }
        sInstance.m_ShopBadges[(int)BadgeType.SNOOPY].badge.gameObject.SetActive(true);
        sInstance.m_ShopBadges[(int)BadgeType.SNOOPY].text.gameObject.SetActive(false);
        sInstance.m_ShopBadges[(int)BadgeType.SNOOPY].badge.transform.localPosition = sInstance.BADGE_POSITION_HIGH;

    }

    public static void ShopFunassyiBadgeOn() {
        // Same as the method above, but for the other character badge.
        foreach (BadgeContainer b in sInstance.m_ShopBadges) {
            b.badge.gameObject.SetActive(false);
        }
        sInstance.m_ShopBadges[(int)BadgeType.FUNASSYI].badge.gameObject.SetActive(true);
        sInstance.m_ShopBadges[(int)BadgeType.FUNASSYI].text.gameObject.SetActive(false);
        sInstance.m_ShopBadges[(int)BadgeType.FUNASSYI].badge.transform.localPosition = sInstance.BADGE_POSITION_HIGH;

    }

    public static void ShopBadgeOn(string text, BadgeType type = BadgeType.NORMAL)
    {
        // Turns on the chosen badge with its text, then places every badge in enum order: high if
        // no earlier badge is visible, low otherwise. For example, with NORMAL already visible and
        // FISHING requested, NORMAL stays high and FISHING goes low. Nothing is hidden here, so
        // earlier badges stay on.
        int activeCount = 0;
        for(int i = 0; i < Enum.GetNames(typeof(BadgeType)).Length; i++)
        {
            if(i == (int)type)
            {
                sInstance.m_ShopBadges[i].badge.gameObject.SetActive(true);
                sInstance.m_ShopBadges[i].text.SetText(text);
            }
            if (activeCount > 0)
            {
                sInstance.m_ShopBadges[i].badge.transform.localPosition = sInstance.BADGE_POSITION_LOW;
            }
            else
            {
                sInstance.m_ShopBadges[i].badge.transform.localPosition = sInstance.BADGE_POSITION_HIGH;
            }
            if (sInstance.m_ShopBadges[i].badge.gameObject.activeSelf)
            {
                ++activeCount;
            }
        }
    }

    public static void ShopBadgeOff(BadgeType type = BadgeType.NORMAL)
    {
        // Hides every badge in the array.
        foreach(BadgeContainer b in sInstance.m_ShopBadges)
        {
            b.badge.gameObject.SetActive(false);
        }
    }


    public static void SetPresentIconVisibility(bool visibility = false)
    {
        // Keeps the flag in the static m_HasPresent and shows or hides the icon to match.
        m_HasPresent = visibility;
        if(m_HasPresent)
        {
            sInstance.m_PresentIcon.SetActive(true);
        }
        else
        {
            sInstance.m_PresentIcon.SetActive(false);
        }
    }


    public static void InstantiateParticle(GameObject prefab, Transform parent, Vector3 pos, float lifeTime)
    {
        GameObject particle = (GameObject)Instantiate(prefab);
        // The parent is set before the local position, so pos is relative to the parent. The
        // lifetime applies only if the prefab has a OneShot.
        particle.transform.parent = parent.transform;
        particle.transform.localPosition = pos;

        OneShot oneShot = particle.GetComponent<OneShot>();
        if (oneShot != null)
        {
            oneShot.SetOneShot(lifeTime);
        }
    }

    public Transform m_Crackers;
    public GameObject m_ColorfulStarParticle;
    Vector3 ClackerDefaultPosition = new Vector3(0, -40f, -110f);

    public void ShowClackerParticle(Transform obj = null)
    {
        // The crackers go to their default position, or to a fixed x and y with the z of obj's
        // local position. Emission is then turned on for each child emitter.
        m_Crackers.transform.localPosition = (obj == null) ? ClackerDefaultPosition : new Vector3(0, -40, obj.localPosition.z);
        m_Crackers.gameObject.SetActive(true);
        foreach (Transform t in m_Crackers)
        {
            ParticleEmitter pE = t.GetComponent<ParticleEmitter>();
            if (pE != null)
            {
                pE.emit = true;
            }
        }
    }

    public void HideClackerParticle()
    {
        // Emission stops at once, but the object stays active for six more seconds before it is
        // reset and deactivated, so particles already emitted can finish.
        foreach (Transform t in m_Crackers)
        {
            ParticleEmitter pE = t.GetComponent<ParticleEmitter>();
            if (pE != null)
            {
                pE.emit = false;
            }
        }
        StartCoroutine(DelayHideClackerParticle());
    }

    IEnumerator DelayHideClackerParticle()
    {
        yield return new WaitForSeconds(6);
        m_Crackers.transform.localPosition = ClackerDefaultPosition;
        m_Crackers.gameObject.SetActive(false);
    }


    public static bool IsParticleEmitting()
    {
        // Returns false without a controller. GetComponentsInChildren without arguments skips
        // inactive children, so a hidden crackers object reports false.
        if (sInstance == null)
        {
            return false;
        }
        foreach (ParticleEmitter e in sInstance.m_Crackers.GetComponentsInChildren<ParticleEmitter>())
        {
            if (e.emit == true)
            {
                return true;
            }
        }
        return false;
    }


    public void SetSpriteAutoScale(exSprite img, string guid, float scaleRate, exAtlas atlas = null)
    {
        // The sprite's own atlas is used unless another one is passed.
        img.SetSprite(atlas == null ? img.atlas : atlas, guid, false);
        _SetSpriteScale(img,scaleRate);
    }

    public void SetSpriteAutoScale(exSprite img, int index, float scaleRate, exAtlas atlas = null)
    {
        img.SetSprite(atlas == null ? img.atlas : atlas, index, false);
        _SetSpriteScale(img, scaleRate);
    }
    static void _SetSpriteScale(exSprite sprite, float scaleRate)
    {
        // Fits the longer side to scaleRate and keeps the aspect ratio: a 150×100 sprite with a
        // rate of 75 gets 75 / 150 = 0.5 on both axes.
        float scale = scaleRate / Mathf.Max(sprite.width, sprite.height);
        sprite.scale = new Vector2(scale, scale);
    }

    public static void SetItemSpriteAutoScale(exSprite img, ItemList item, float scaleRate)
    {
        // Switches to asynchronous loading with auto-load off and cancels any load still pending,
        // so the new sprite can be set and scaled before the load is started at medium priority.
        img.loadAsync = true;
        img.dynamicAtlasAutoLoad = false;
        img.CancelLoad();
        SpriteUtility.SetItemSprite(img, item);
        _SetSpriteScale(img, scaleRate);
        img.LoadDynamicSprite(ResourceLoader.PRIORITY.MEDIUM);
    }

    public static void SetItemSpriteAutoScaleFromName(exSprite img, string name, float scaleRate)
    {
        // Same order as SetItemSpriteAutoScale, but the sprite is chosen by name.
        img.loadAsync = true;
        img.dynamicAtlasAutoLoad = false;
        img.CancelLoad();
        SpriteUtility.SetSpriteFromName(img, name);
        _SetSpriteScale(img, scaleRate);
        img.LoadDynamicSprite(ResourceLoader.PRIORITY.MEDIUM);
    }



    static public string	GetItemCountText( int count )
	{
		// Counts above 999 become "999" with a plus sign inside a size tag; smaller counts print
		// as they are.
		return ( count > 999 ) ? "999<size='24'>+</size>" : count.ToString();
	}


    public static void SetCountText(TextMeshHelper text, float time, float startPoint, float endPoint, Action onComplete = null, Action onPlaying = null, float threshould = 0)
    {
        // The counter runs on the controller, so it stops if the controller is destroyed or its
        // object is deactivated.
        sInstance.StartCoroutine(sInstance.Counter(text, time, startPoint, endPoint, onComplete, onPlaying, threshould));
    }



    IEnumerator Counter(TextMeshHelper text, float time, float startPoint,float endPoint, Action onComplete = null, Action onPlaying = null, float threshould = 0)
    {
        // Counts in 20 steps of time / 20. For a start of 0, an end of 100 and a time of 1, the
        // step is 0.05 and the text shows 0, 5, 10 … 95, then 100 after the loop.
        float addTime = time / 20;
        float timer = 0;
        bool alreadyPlaying = false;
        while (true)
        {
            text.SetText(Mathf.CeilToInt(startPoint + (endPoint - startPoint) * (timer / time)).ToString());
            // onPlaying fires once, on the first step, and only when time is greater than
            // threshould.
            if (onPlaying != null && alreadyPlaying == false && time > threshould)
            {
                onPlaying();
                alreadyPlaying = true;
            }
            timer += addTime;
            if (time <= timer)
            {
                break;
            }
            // Yielding a plain number waits one frame in Unity, so the count lasts 20 frames
            // whatever time is; time only sets the step.
            yield return addTime;
        }

        // The final text is endPoint's own string, so a value such as 100.5 keeps its fraction,
        // even though the steps were rounded up.
        text.SetText(endPoint.ToString());
        if (onComplete != null)
        {
            onComplete();
        }
    }

    static public T GetDialog<T>(string dialogName) where T : DialogBase
    {
        // Matches by exact component type, so subclasses of T don't match. dialogName is used only
        // when loading from Resources.
        var dialog = DialogList.Where(che =>
        {
            if (che != null)
            {
                DialogBase dialogBase = che.GetComponent<DialogBase>();
                if (dialogBase != null)
                {
                    return dialogBase.GetType() == typeof(T);
                }
                Debug.Log("has not DialogBase : " + che.name);
            }
            return false;
        });
        
        // Each ToList call runs the filter again; the first registered match is returned.
        if(dialog.ToList().Count>0 && dialog.ToList()[0] != null)
        {
            return dialog.ToList()[0].GetComponent<T>();
        }
        else
        {
            var window = GameObject.Find("UI");
            if(window == null) return null;
            // GetComponentInChildren skips inactive objects by default, so an inactive dialog
            // under UI isn't found here and the prefab is loaded instead.
            T t = window.transform.GetComponentInChildren<T>();
            if (t != null)
            {
                m_DialogListInternal.Add(t.gameObject);
                return t;
            }

            T u = null;

            UnityEngine.Object prefObj = null;
			// The prefab path is "Dialog/" plus the name, for example Dialog/DialogNews.
			prefObj = Resources.Load("Dialog/" + dialogName);
            if (prefObj == null) return null;
            
            GameObject obj = Instantiate(prefObj) as GameObject;
            u = obj.GetComponent<T>();
            if (u == null)
            {
                return null;
            }

            u.name = dialogName;
            // The local position is saved before reparenting because assigning transform.parent
            // keeps the world position. Restoring it keeps the prefab's layout relative to UI.
            Vector3 pos = u.transform.localPosition;
            u.transform.parent = GameObject.Find("UI").transform;
            u.transform.localPosition = pos;
            m_DialogListInternal.Add(u.gameObject);
            return u;
        }

    }

    static public GameObject _GetDialog(string dialogName)
    {
        // Looks in the registry, then for a child of UI with this name, then loads the Resources
        // prefab. Only objects with a DialogBase are returned and registered. DialogList prunes
        // destroyed entries first, so obj.name is only read on live objects.
        GameObject dialog = DialogList.Find(obj => obj.name == dialogName);
        if( dialog != null )
		{
			return dialog;
        }

        Transform trans = null;
		var window = GameObject.Find("UI");
		if(window == null) return null;
        // Transform.Find matches a direct child, or a slash-separated path, including inactive
        // ones, unlike GameObject.Find.
        trans = window.transform.Find(dialogName);

        if (trans == null)
	    {
            UnityEngine.Object prefObj = null;
		    prefObj = Resources.Load("Dialog/" + dialogName);
		    if (prefObj == null) return null;

		    GameObject obj = Instantiate(prefObj) as GameObject;
            if (obj == null) return null;

            obj.name = dialogName;
            Vector3 pos = obj.transform.localPosition;
            obj.transform.parent = window.transform;
            trans = obj.transform;
            trans.localPosition	 = pos;
        }

        // A match without DialogBase gives null and isn't registered.
        if (trans.GetComponent<DialogBase>() == null) return null;

        dialog = trans.gameObject;
        m_DialogListInternal.Add(dialog);
        return dialog;
    }

    public static bool IsPopupOpened()
    {
        // Covers the seven field popups; the bait popup, facility panel and grow meter are not
        // counted.
        return sInstance.m_HarvestPopUp.activeSelf
                    || sInstance.m_AnimalPopUp.activeSelf
                    || sInstance.m_TreePopUp.activeSelf
                    || sInstance.m_AXPopUp.activeSelf
                    || sInstance.m_PickaxPopUp.activeSelf
                    || sInstance.m_FlowerBedPopUp.activeSelf
                    || sInstance.m_ExplorerPopUp.activeSelf;
    }

    public static bool IsOpenProcessingFacilityUI()
    {
        return sInstance.m_ProcessingFacilityUI.gameObject.activeSelf;
    }

    #region カード招き猫で必要なメソッド
    /// <summary>
    /// Set by CanInviteSccess, which also shows the friend button.
    /// </summary>
    static public bool m_CanInviteFlag = false;
    public GameObject m_FriendButton;
    public static void CanInviteSccess()
    {
        m_CanInviteFlag = true;
        FiendButtonOn();
    }

    public static void FiendButtonOff()
    {
        Debug.Log("FiendButtonOff");
        sInstance.m_FriendButton.SetActive(false);
    }

    public static void FiendButtonOn()
    {
        Debug.Log("FiendButtonOn");
        sInstance.m_FriendButton.SetActive(true);
    }
    #endregion

    public void ReturnHome(ButtonManager iButton)
    {
        // Does nothing on the home island.
        if (!FriendIslandController.In())
        {
            return;
        }
        FriendIslandController.BackToHome(false);
    }

    //------------ここからともだち島用-------------
    public GameObject m_FriendAddress;
    public GameObject m_LikeButton;
    public GameObject m_FavoriteButton;
    public GameObject m_LikeCount;
    public GameObject m_LikeEffect;
    public GameObject m_SailorSpeechYesNo;

    //FriendIslandController.FriendListDetail.isLikedByMeでは正常に表示ができなかったため
    private static bool m_bAlreadyLike = false;
    /// <summary>
    /// Follow state shown by the favorite button, kept static like the like flag.
    /// </summary>
    private static bool m_bAlreadyFriend = false;
    public static bool m_HasPresent = false;
    public void PushLikeButton(ButtonManager iButton)
    {
        // A negative user id means no friend is loaded, and nothing happens. A repeat like only
        // shows a caution and plays the sound. Otherwise the like goes to the server, and on
        // success the icon flips, the count refreshes and an effect spawns under the button.
        int userId = FriendIslandController.GetFriendUserId();
        if (userId < 0)
        {
            return;
        }


        if (m_bAlreadyLike == true)
        {
            TouchController.sInstance.CreateUICaution(m_LikeButton.transform, GameString.GetString("LIKE_LIMIT_NYANKO_TEXT"), new Color(0.11f,0.32f,0.36f), new Vector3(-70,50,0));
            SoundManager.GetInstance().Play(SoundManager.SE.Like);
            return;
        }
        
        WebRequest.sInstance.AddLikeCount(userId, () =>
        {
            ChangeLikeMark(true);
            SetFriendIslandLike();
            GameObject effect = (GameObject)Instantiate(m_LikeEffect);
            effect.transform.parent = m_LikeButton.transform;
            effect.transform.localPosition = new Vector3(0f,0f,-10f);
            Transform like = m_LikeButton.transform.Find("Bg");
            like.animation.Play("LikeCount");
            SoundManager.GetInstance().Play(SoundManager.SE.Like);
            return;
        });

    }

    private void ChangeLikeMark(bool alreadyLike)
    {
        // Keeps the before and after icons exclusive and saves the state in the static flag.
        if (m_LikeButton == null)
        {
            return; // ともだち島可能性がある
        }
        m_LikeButton.transform.FindChild("Like_After_Icon").gameObject.SetActive(alreadyLike);
        m_LikeButton.transform.FindChild("Like_Before_Icon").gameObject.SetActive(!alreadyLike);
        SetAlreadyLike(alreadyLike);
    }

    public void SetAlreadyLike(bool alreadyLike)
    {
        m_bAlreadyLike = alreadyLike;
    }

    public void PushFriendButton(ButtonManager iButton)
    {
        // Follow and unfollow each need a confirmation, and the icon changes only in the server's
        // success callback. The no and back actions do nothing.
        int id = FriendIslandController.GetFriendUserId();
        if (id < 0)
        {
            return;
        }

        if (m_bAlreadyFriend == false)
        {
            OpenSailorYesNoDialog(GameString.GetString("SPEECH_SAILOR_FRIEND_CONFIRM"), GameString.GetString("FRIEND_FOLLOW_YES"), GameString.GetString("FRIEND_FOLLOW_NO"),
            () =>
            {
                WebRequest.sInstance.FriendFollow(id, (FriendFollowModel result) =>
                {
                    ChangeFriendMark(true);
                });
            },
            () =>
            {
            });
            return;
        }
        else
        {
            OpenYesBackDialog(GameString.GetString("FRIEND_UNFOLLOW_TEXT"), GameString.GetString("FRIEND_UNFOLLOW_YES"), GameString.GetString("FRIEND_UNFOLLOW_NO"),
            () =>
            {
                WebRequest.sInstance.FriendUnfollow(id, (FriendUnfollowModel result) =>
                {
                    ChangeFriendMark(false);
				});
            },
            () =>
            {
            });
            return;
        }
    }

    private void ChangeFriendMark(bool alreadyFriend)
    {
        if (m_FavoriteButton == null)
        {
            return; // ともだち可能性がある
        }
        m_FavoriteButton.transform.FindChild("Friend_After_Icon").gameObject.SetActive(alreadyFriend);
        m_FavoriteButton.transform.FindChild("Friend_Before_Icon").gameObject.SetActive(!alreadyFriend);
        SetAlreadyFriend(alreadyFriend);
    }

    public void SetAlreadyFriend(bool alreadyFriend)
    {
        m_bAlreadyFriend = alreadyFriend;
    }


    public void SetEventCurrencyUI()
    {
        // Shows the first active event in a fixed order: the coin campaign flag, the flower point
        // event, the explorer point event, then the pear trade. Any active event moves the present
        // icon to screen y -370 and shows the counter; with none the icon goes back to -280 and
        // the counter is hidden.
        if (EventController.IS_SNOOPY_COIN_CAMPAIGN)
        {
            ScreenPlacement placement = m_PresentIcon.GetComponent<ScreenPlacement>();
            if (placement != null)
            {
                placement.m_ScreenPosition.y = -370f;
                placement.Reposition();
            }
            m_EventCurrency.gameObject.SetActive(true);
            m_EventCurrency.color = Color.white;
            m_EventCurrencyIcon.scale = new Vector2(0.6f, 0.6f);
            // The coin campaign icon is drawn at 0.6 scale and sets no counter text here. The
            // other events write their point total or item count.
            m_EventCurrencyIcon.SetSprite(m_EventCurrencyIcon.atlas, m_EventCurrencyIcon.atlas.GetIndexByName("snoopy_coin"), false);

        }
        else if (EventController.IsFlowerPointEventEnable())
        {
            ScreenPlacement placement = m_PresentIcon.GetComponent<ScreenPlacement>();
            if (placement != null)
            {
                placement.m_ScreenPosition.y = -370f;
                placement.Reposition();
            }
            m_EventCurrency.gameObject.SetActive(true);
            m_EventCurrency.color = Color.white;
            m_EventCurrencyIcon.scale = new Vector2(1f, 1f);
            m_EventCurrencyIcon.SetSprite(m_EventCurrencyIcon.atlas, m_EventCurrencyIcon.atlas.GetIndexByName("flower_event_ui_picon"), false);

            if (EventCurrencyCounterManager.sInstance != null)
            {
                EventCurrencyCounterManager.sInstance.SetEventCurrencyText(FlowerPointEventController.I.m_SaveData.point.ToString());
            }
        }
        else if (EventController.IsExplorerPointEventEnable())
        {
            ScreenPlacement placement = m_PresentIcon.GetComponent<ScreenPlacement>();
            if (placement != null)
            {
                placement.m_ScreenPosition.y = -370f;
                placement.Reposition();
            }
            m_EventCurrency.gameObject.SetActive(true);
            m_EventCurrency.color = Color.white;
            m_EventCurrencyIcon.scale = new Vector2(1f, 1f);
            m_EventCurrencyIcon.SetSprite(m_EventCurrencyIcon.atlas, m_EventCurrencyIcon.atlas.GetIndexByName("tansaku_event_ui_picon"), false);

            if (EventCurrencyCounterManager.sInstance != null)
            {
                EventCurrencyCounterManager.sInstance.SetEventCurrencyText(ExplorerPointEventController.I.m_SaveData.point.ToString());
            }
        }
        else if (EventController.IsFunassyiPearTradeEnable()) {
            ScreenPlacement placement = m_PresentIcon.GetComponent<ScreenPlacement>();
            if (placement != null) {
                placement.m_ScreenPosition.y = -370f;
                placement.Reposition();
            }
            m_EventCurrency.gameObject.SetActive(true);
            m_EventCurrency.color = Color.white;
            m_EventCurrencyIcon.scale = new Vector2(1f, 1f);
            SpriteUtility.SetItemSprite(m_EventCurrencyIcon, ItemList.PEARFUNASSYI);
            if (EventCurrencyCounterManager.sInstance != null) {
                EventCurrencyCounterManager.sInstance.SetEventCurrencyText(PlayerController.GetItemCount(ItemList.PEARFUNASSYI).ToString());
            }
        }
        else
        {
            ScreenPlacement placement = m_PresentIcon.GetComponent<ScreenPlacement>();
            if (placement != null)
            {
                placement.m_ScreenPosition.y = -280f;
                placement.Reposition();
            }
            m_EventCurrency.gameObject.SetActive(false);
            m_EventCurrency.color = Color.white;
        }
    }

    public void DisableEventCurrencyUI()
    {
        // Hides the counter only when no event is active; with an event running it is left as it
        // is.
        if (!EventController.IS_SNOOPY_COIN_CAMPAIGN && !EventController.IsFlowerPointEventEnable() && !EventController.IsExplorerPointEventEnable() && !EventController.IsFunassyiPearTradeEnable())
        {
            m_EventCurrency.gameObject.SetActive(false);
            m_EventCurrency.color = Color.white;
        }
    }

    public void SetVisible(bool visible)
    {
        // Hiding applies to every assigned element. Showing skips the order line button while
        // TutorialController.ButtonFlag2 is set and the shop while ButtonFlag1 is set. The shutter
        // switch acts on the shutter parent's own parent.
        if (CatCount != null)
        {
            CatCount.gameObject.SetActive(visible);
        }
        if (Experience != null)
        {
            Experience.gameObject.SetActive(visible);
        }
        if (m_OrderLineButton != null)
        {
            if (visible)
            {
                if (!TutorialController.ButtonFlag2)
                {
                    m_OrderLineButton.gameObject.SetActive(visible);
                }
            }
            else
            {
                m_OrderLineButton.gameObject.SetActive(visible);
            }
        }
        if (RubyCount != null)
        {
            RubyCount.gameObject.SetActive(visible);
        }
        if (m_ShopIcon != null)
        {
            if (visible)
            {
                if (!TutorialController.ButtonFlag1)
                {
                    m_ShopIcon.transform.parent.gameObject.SetActive(visible);
                }
            }
            else
            {
                m_ShopIcon.transform.parent.gameObject.SetActive(visible);
            }
            
        }
        if (m_ShutterParent != null)
        {
            m_ShutterParent.transform.parent.gameObject.SetActive(visible);
        }
    }

    /// <summary>
    /// Popups registered here are closed together by AllPopUpClose through _ClosePopups. Entries
    /// are only ever added, never removed.
    /// </summary>
    List<Popup> popupList = new List<Popup>();
    public void RegisterPopup(Popup popup)
    {
        popupList.Add(popup);
    }

    void _ClosePopups()
    {
        foreach (var popup in popupList)
        {
            popup.Close();
        }
    }
}
