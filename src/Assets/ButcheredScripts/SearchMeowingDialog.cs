/*
 * Runs a dialog that finds nearby players by device location and lists them so the user can visit
 * one. StartOpen resets the view state and the list, starts a looping search sound, makes sure a
 * LocationManager exists and primes the button effect. Pressing search plays an effect and starts
 * one location fetch; when it finishes, m_AfterSearching picks the next step by the resulting
 * status. A COMPLETE status sends the coordinates to the server, waits one second, then requests
 * nearby users. A non-empty reply fills the list and switches to the list view. CState owns which
 * panel is visible and m_bSearchFlag blocks overlapping searches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections;
using System.Linq;
using UnityEngine;

public class SearchMeowingDialog : DialogBase
{
    /// <summary>
    /// Holds the panels shown for each stage, and switches which one is visible along with the
    /// close button and the name labels.
    /// </summary>
    [Serializable]
    internal class CState
    {
        /// <summary>
        /// Indexed by the SearchMeowingState value, so entries must sit in enum order and there
        /// must be at least four of them (Search through LocationError).
        /// </summary>
        [SerializeField]
        List<GameObject> m_ChangeGameObject;

        [SerializeField]
        CCloseButton m_CloseButton;

        [SerializeField]
        CRequestingName m_RequestName;

        SearchMeowingState m_SearchMeowingState;

        internal SearchMeowingState STATE { get { return m_SearchMeowingState; } }

        internal void Init()
        {
            ChangeDialogState(SearchMeowingState.Search);
        }

        void Reset()
        {
            foreach (GameObject selectGo in m_ChangeGameObject)
            {
                selectGo.SetActive(false);
            }
        }

        /// <summary>
        /// Hides every panel and then shows only the one for type, so exactly one stage panel stays
        /// active. It also turns the close button back on and blanks both name labels. Callers that
        /// need a different close-button state or names, such as ChangeRequestState, set them after
        /// this returns.
        /// </summary>
        internal SearchMeowingState ChangeDialogState(SearchMeowingState type)
        {
            Reset();
            m_SearchMeowingState = type;

            m_ChangeGameObject[(int)m_SearchMeowingState].SetActive(true);
            m_CloseButton.On();
            m_RequestName.ResetName();
            return m_SearchMeowingState;
        }

        internal void ChangeRequestState(string friendName)
        {
            // The state change re-enables the close button and clears the names, so hiding the
            // button and filling in the names must happen afterwards.
            ChangeDialogState(SearchMeowingState.Request);
            m_CloseButton.Off();
            m_RequestName.SetName(friendName);
        }

        /// <summary>
        /// Plays the failure sound and shows the location-error panel with the close button hidden,
        /// so closing has to happen some other way.
        /// </summary>
        internal void ChangeLocation()
        {
            SoundManager.GetInstance().Play(SoundManager.SE.MeowConnectFailed);
            ChangeDialogState(SearchMeowingState.LocationError);
            m_CloseButton.Off();
        }

        internal enum SearchMeowingState
        {
            Search,        //GPS検索する
            ShowList,    //みんなのいるところ
            Request,     //申請中
            LocationError,  //位置情報未取得
            /// <summary>
            /// Marks the count of real states and has no panel of its own.
            /// </summary>
            Max,
        }

        internal void ChangeLocationError()
        {
            SoundManager.GetInstance().Play(SoundManager.SE.MeowConnectFailed);
            ChangeDialogState(SearchMeowingState.LocationError);
            m_CloseButton.Off();
        }
    }

    [Serializable]
    internal class CCloseButton
    {
        [SerializeField]
        GameObject m_CloseButton;

        /// <summary>
        /// Returns early when the button is already active in the hierarchy. Otherwise it activates
        /// the button itself.
        /// </summary>
        public void On()
        {
            if (m_CloseButton.activeInHierarchy)
            {
                return;
            }
            m_CloseButton.SetActive(true);
        }

        public void Off()
        {
            m_CloseButton.SetActive(false);
        }
    }

    [Serializable]
    internal class CRequestingName
    {
        [SerializeField]
        TextMeshHelper m_MyName;
        
        [SerializeField]
        TextMeshHelper m_FriendName;

        /// <summary>
        /// Shows the friend's name next to the player's own island name, read from
        /// PlayerController.
        /// </summary>
        public void SetName(string friendName)
        {
            m_FriendName.SetText(friendName);
            //自分の名前
            string myName = PlayerController.sInstance.m_MyIslandInfo.friendDetail.name;
            m_MyName.SetText(myName);
        }

        public void ResetName()
        {
            m_MyName.SetText(string.Empty);
            m_FriendName.SetText(string.Empty);
        }
    }

    /// <summary>
    /// Builds the result list as a two-column grid of cells under m_listRoot.
    /// </summary>
    [Serializable]
    internal class CCreatelist
    {
        /// <summary>
        /// Starting cell position. The x sign flips on every cell and y drops by deltaY after every
        /// second cell.
        /// </summary>
        const float startX = -210f;
        const float startY = 90f;
        const float startZ = -2f;
        const float deltaY = -75f;

        [SerializeField]
        Transform m_listRoot;

        [SerializeField]
        UnityEngine.Object m_PrefabCell;

        int index;

        Vector3 mVec = Vector3.zero;

        /// <summary>
        /// Destroy is deferred to the end of the frame, so childCount does not shrink during the
        /// loop and every existing child is visited.
        /// </summary>
        internal void Init()
        {
            //下位要素をDestroy();
            for (int i = 0; i < m_listRoot.childCount; ++i)
            {
                Transform selectedChild = m_listRoot.GetChild(i);
                GameObject.Destroy(selectedChild.gameObject);
            }
        }

        /// <summary>
        /// Each call restarts the position at the top-left and numbers cells from 0.
        /// </summary>
        internal void Create(List<FriendListInfoModel> list)
        {
            mVec = new Vector3(startX, startY, startZ);
            index = 0;
            foreach (FriendListInfoModel selectFriends in list)
            {
                GameObject selectGameObject = CreateGameObject();
                selectGameObject.GetComponent<MeowingFriendList>().SetParam(selectFriends);
                NextPos();
            }
        }

        GameObject CreateGameObject()
        {
            GameObject createGO = Instantiate(m_PrefabCell) as GameObject;
            createGO.SetParent(m_listRoot);
            createGO.SetlocalPosition(mVec);
            // A clone of a prefab named "Cell" becomes "Cell_0", "Cell_1" and so on.
            // ButtonReleased relies on the "Cell_" part to recognise these cells.
            createGO.name = createGO.name.Replace("(Clone)", "_" + index);
            return createGO;
        }

        /// <summary>
        /// Worked example: cell 0 is at (-210, 90). NextPos sets x to 210 and index to 1, which is
        /// odd, so cell 1 is at (210, 90). Next, x is -210 and index is 2, which is even, so y
        /// drops to 15 for cell 2 at (-210, 15). Cell 3 is at (210, 15) and cell 4 at (-210, -60).
        /// </summary>
        void NextPos()
        {
            mVec.x *= -1;
            mVec.y = (++index) % 2 == 0 ? mVec.y += deltaY : mVec.y;
        }
    }

    /// <summary>
    /// Drives the feedback for the search button: a sound that steps through a sequence and a burst
    /// effect in a random colour.
    /// </summary>
    [Serializable]
    internal class CMeowingButtonEffect
    {
        [SerializeField]
        Transform m_Root;

        [SerializeField]
        UnityEngine.Object m_PrefabMeowing;

        [SerializeField]
        List<Color> m_Colors;

        [SerializeField]
        Animation m_Pointer;

        int m_SEIdx;
        /// <summary>
        /// Measures the time between presses, so rapid presses advance through the sound sequence
        /// while a pause restarts it.
        /// </summary>
        Stopwatch m_StopWatch = new Stopwatch();
        List<SoundManager.SE> m_SEList = new List<SoundManager.SE>();
        internal void Init()
        {
            m_SEIdx = 0;
            m_SEList.Clear();
            m_SEList.Add(SoundManager.SE.MeowConnect1);
            m_SEList.Add(SoundManager.SE.MeowConnect2);
            m_SEList.Add(SoundManager.SE.MeowConnect3);
            m_SEList.Add(SoundManager.SE.MeowConnect4);
            m_SEList.Add(SoundManager.SE.MeowConnect5);
            // The stopwatch starts here, so the first press is timed from when the dialog opened.
            m_StopWatch.Start();
            InitPointerZ();
        }

        /// <summary>
        /// Pushes the pointer's parent to z = -5 so it sorts in front of other elements.
        /// </summary>
        void InitPointerZ()
        {
            Transform selectParent = m_Pointer.transform.parent;
            Vector3 vec = selectParent.localPosition;
            vec.z = -5f;
            selectParent.localPosition = vec;
        }

        internal void Destroy()
        {
            m_StopWatch.Stop();
        }

        internal void CreateEffect()
        {
            SoundManager.GetInstance().Play(SetSE());
            CreateMeowingEffect();
        }

        /// <summary>
        /// Falls back to MeowConnect1 if the list is empty. Otherwise it restarts at index 0 when
        /// more than 3000 ms have passed since the last press, and then restarts the stopwatch. For
        /// example, five presses one second apart play MeowConnect1 to 5, and a sixth press plays
        /// MeowConnect1 again because of the modulo. A press after a 4-second pause also plays
        /// MeowConnect1.
        /// </summary>
        SoundManager.SE SetSE()
        {
            if (m_SEList == null || m_SEList.Count == 0)
            {
                return SoundManager.SE.MeowConnect1;
            }

            m_StopWatch.Stop();
            m_SEIdx = m_StopWatch.ElapsedMilliseconds > 3000 ? 0 : m_SEIdx;
            m_StopWatch.Reset();
            m_StopWatch.Start();

            int idx = m_SEIdx++;
            m_SEIdx %= m_SEList.Count;
            return m_SEList[idx];
        }

        /// <summary>
        /// Skips the effect when no prefab is set. Otherwise it spawns the effect under m_Root at
        /// unit scale and z = -9, so it draws in front of the pointer at -5.
        /// </summary>
        void CreateMeowingEffect()
        {
            if (m_PrefabMeowing == null)
            {
                return;
            }
            GameObject selectedGO = Instantiate(m_PrefabMeowing) as GameObject;
            selectedGO.SetParent(m_Root);
            selectedGO.SetlocalOneScale();
            selectedGO.SetlocalPosition(new Vector3(0, 0, -9));
            selectedGO.GetComponent<MeowingEffect>().SetData(SetColor());
        }

        /// <summary>
        /// The integer overload of Random.Range excludes its upper bound, so every list entry can
        /// be picked. An empty list yields white.
        /// </summary>
        Color SetColor()
        {
            if (m_Colors == null || m_Colors.Count == 0)
            {
                return Color.white;
            }
            int idx = UnityEngine.Random.Range(0, m_Colors.Count);
            return m_Colors[idx];
        }
    }

    const string m_cSearchButton = "Button_Search";
    const string m_cCloseButton = "CloseButton";
    const string m_cCellButton = "Cell_";

    [SerializeField]
    UnityEngine.Object m_PrefabLocationManager;

    [SerializeField]
    CState m_CState = new CState();

    [SerializeField]
    CCreatelist m_List = new CCreatelist();

    [SerializeField]
    CMeowingButtonEffect m_MeowingButton = new CMeowingButtonEffect();
    /// <summary>
    /// True while a location fetch is in progress. It stops GPSSearch from starting a second fetch.
    /// </summary>
    bool m_bSearchFlag;
    /// <summary>
    /// Ends the SoundEffectLoop coroutine once it is set.
    /// </summary>
    private bool m_LoopSEStop;
    /// <summary>
    /// Maps the final LocationManager status to what runs next. Statuses without an entry do
    /// nothing.
    /// </summary>
    Dictionary<LocationManager.STATUS, System.Action> m_AfterSearching;

    Vector3 InitPos { get { return new Vector3(0, 0, -380);} }

    /// <summary>
    /// Places the dialog at z = -380 so it sits in front of the scene.
    /// </summary>
    void Awake()
    {
        transform.localPosition = InitPos;
    }

    protected override void StartOpen()
    {
        // Registers the status handlers and clears the search flag before anything else can start
        // a search.
        RegistSeachingAfter();
        StateInit();
        CreateLocationManager();
        m_MeowingButton.Init();

    }

    private void StateInit()
    {
        m_CState.Init();
        m_List.Init();

        StartCoroutine(SoundEffectLoop());
    }

    //GPSサーチが終わったあとの処理を登録しておく
    void RegistSeachingAfter()
    {
        // The map is cleared and refilled on every open, so reopening never stacks old handlers.
        if (m_AfterSearching == null)
        {
            m_AfterSearching = new Dictionary<LocationManager.STATUS, System.Action>();
        }
        m_AfterSearching.Clear();
        m_AfterSearching[LocationManager.STATUS.FAILED] = m_CState.ChangeLocationError;
        m_AfterSearching[LocationManager.STATUS.TIME_OUT] = m_CState.ChangeLocationError;
        m_AfterSearching[LocationManager.STATUS.COMPLETE] = GEORequest;
        m_bSearchFlag = false;
    }

    void CreateLocationManager()
    {
        // Instantiating the prefab is expected to make LocationManager.I available for the
        // InitStatus call that follows.
        if(LocationManager.I == null)
        {
            GameObject.Instantiate(m_PrefabLocationManager, Vector3.zero, Quaternion.identity);
        }
        LocationManager.I.InitStatus();
    }

    protected override void Opened()
    {
        CheckTouch();
    }

    public override void ButtonReleased(ButtonManager iButton)
    {
        base.ButtonReleased(iButton);

        // Checked before the switch because cell names carry a running number that no case label
        // can match.
        if (iButton.name.Contains(m_cCellButton))
        {
            FriendRequest(iButton.gameObject);
            return;
        }
        
        switch (iButton.name)
        {
            case m_cSearchButton:
                GPSSearch();
                break;

            case m_cCloseButton:
                CloseDialog();
                break;
        }
    }

    /// <summary>
    /// The effect and sound play on every press. The fetch starts only when no fetch is running and
    /// no location has been obtained yet.
    /// </summary>
    void GPSSearch()
    {
        m_MeowingButton.CreateEffect();
        if (m_bSearchFlag || LocationManager.I.CurrentStatus == LocationManager.STATUS.COMPLETE)
        {
            return;
        }

        m_bSearchFlag = true;
        //位置情報取得開始
        StartCoroutine(LocationManager.I.StartAcquiringLocation());
        //取得するまでまつ
        StartCoroutine(Searching());
    }

    void GPSSearchTimeOut()
    {
        m_bSearchFlag = false;
    }

    /// <summary>
    /// GPS検索完了まで
    /// </summary>
    /// <returns></returns>
    IEnumerator Searching()
    {
        // Waits on whatever LocationManager.IsCompleted yields, then clears the flag so a failed
        // or timed-out search can be retried.
        yield return LocationManager.I.IsCompleted();
        m_bSearchFlag = false;
        if(!m_AfterSearching.ContainsKey(LocationManager.I.CurrentStatus))
        {
            yield break;
        }
        m_AfterSearching[LocationManager.I.CurrentStatus].Invoke();
    }

    void GEORequest()
    {
        // Sends the current coordinates and LocationManager's data hash. On success,
        // OnSuccessGEORequest runs.
        WebRequest.sInstance.createGeoHash(LocationManager.I.Latitude, LocationManager.I.Longitude, LocationManager.I.GenerateLocationDataHash(), OnSuccessGEORequest);
    }

    void OnSuccessGEORequest(GeoCreateFriendModel result)
    {
        // An error code or an unsuccessful result leaves the dialog in its current state, with no
        // list request.
        if (result.GetErrorCode() != ErrorCode.NONE)
        {
            return;
        }

        if (result.success)
        {
            StartCoroutine(ChangeListWaitTimer());
        }
    }

    /// <summary>
    /// Waits about one second of frame time after the location is registered before requesting
    /// nearby users.
    /// </summary>
    IEnumerator ChangeListWaitTimer()
    {
        float timer = 0;
        while (timer < 1f)
        {
            yield return null;
            timer += UnityEngine.Time.deltaTime;
        }

        WebRequest.sInstance.searchGeoHash(LocationManager.I.Latitude, LocationManager.I.Longitude, LocationManager.I.GenerateLocationDataHash(), OnSuccessNearList);
    }

    void OnSuccessNearList(GeoSearchFriendModel result)
    {
        if (result.GetErrorCode() != ErrorCode.NONE)
        {
            return;
        }

        // A null or empty user list leaves the dialog on the search panel, with the search sound
        // still looping.
        if (result.userList != null && result.userList.Count != 0)
        {
            m_List.Create(result.userList);
            ShowList();
        }
    }

    void ShowList()
    {
        // Stops the waiting sound before the list panel is shown.
        m_LoopSEStop = true;
        m_CState.ChangeDialogState(CState.SearchMeowingState.ShowList);
    }

    void FriendRequest(GameObject button)
    {
        MeowingFriendList mfl = button.GetComponent<MeowingFriendList>();
        // Moves to the island of the friend stored on that cell, keyed by the string form of its
        // user ID.
        FriendIslandController.MoveIsland(mfl.FriendModel.friendDetail.userId.ToString(), mfl.FriendModel.friendDetail);
    }

    /// <summary>
    /// Plays MeowConnect roughly every two seconds of frame time until m_LoopSEStop is set or the
    /// dialog's coroutines are stopped.
    /// </summary>
    IEnumerator SoundEffectLoop()
    {
        float timer = 0;
        m_LoopSEStop = false;

        while (!m_LoopSEStop)
        {
            yield return null;
            timer += UnityEngine.Time.deltaTime;
            if (timer > 2f)
            {
                timer = 0;
                SoundManager.GetInstance().Play(SoundManager.SE.MeowConnect);
            }
        }
    }

    void CloseDialog()
    {
        // Stops both the location fetch and this dialog's loops (the search wait, the list timer
        // and the sound loop) before closing.
        LocationManager.I.StopAllCoroutines();
        this.StopAllCoroutines();

        UIController.CloseDialog(this.name, null);
        m_MeowingButton.Destroy();
        // A failed location fetch sends the user to the device's location settings after closing.
        if (LocationManager.I.CurrentStatus == LocationManager.STATUS.FAILED)
        {
            Native.openLocationSettings();
        }
    }

    protected override void FinishClose()
    {
        gameObject.SetActive(false);
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }
}
