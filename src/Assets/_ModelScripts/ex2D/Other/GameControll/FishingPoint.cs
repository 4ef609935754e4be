/*
 * Runs one fishing spot in the scene, from tapping the spot and picking a bait, through summoning
 * a cat, casting the float and waiting for a bite, to a fight handled by the fight controller and
 * the win or loss results. NotifyArrival starts the _Fishing coroutine once the summoned cat
 * arrives. That coroutine loops over waiting for a bait, waiting for a sea tap and the cast
 * animation, then watches the state field, which FishHit sets to Fighting and a tap on the fishing
 * collider sets to Cancel. The static CurrentFishingPoint holds the spot whose session is running,
 * and Quit and IsEnabledQuitButton reach it through that property. The abortFishing flag is set by
 * the return button, by AbortFishing, or by closing the bait popup without a choice; the loops
 * check it between steps, so they exit and the teardown at the end of _Fishing runs. Nearby free
 * cats are sent to watch, are told to cheer on a catch, and are released on teardown.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;

public class FishingPoint : MonoBehaviour
{
    /// <summary>
    /// Materials whose textures are retained through TextureManager when _Fishing begins, and
    /// released on teardown or in Initialize.
    /// </summary>
    [SerializeField] private Material[] usedMaterial;
    
    /// <summary>
    /// Set to this spot when _Fishing begins and cleared to null on teardown and in Initialize.
    /// Only the spot that started most recently is reachable through it.
    /// </summary>
    public static FishingPoint CurrentFishingPoint
    {
        get;
        private set;
    }

    /// <summary>
    /// True while any spot holds CurrentFishingPoint, not necessarily this one.
    /// </summary>
    public static bool IsActive
    {
        get { return CurrentFishingPoint != null; }
    }

    [SerializeField] public Vector3[] Routes;
    [SerializeField] private Float fishingFloat;
    [SerializeField] private FightController fightController;
    [SerializeField] private FishManager fishManager;
    [SerializeField] private FishingCircleController fishingCircle;
    [SerializeField] private exSprite fishingArea;
    [SerializeField] public float zOffset;
    private FishingPopup fishingPopup;
    [SerializeField] private Vector3 popupOffset;
    private string baitName;
    private Transform gameFieldTransform;
    [SerializeField] public GameObject bucket;
    [SerializeField] public GameObject rodBox;
    [SerializeField] public int EntryGrid = 300;
    /// <summary>
    /// Used in the XOR test in _WaitForFinishStartAnimation to decide which side of the rod tip
    /// counts as the far side for the float.
    /// </summary>
    [SerializeField] private bool throwLeft = true;
    [SerializeField] private Vector2 attentionCameraOffset = new Vector2(-2.0f, 1f);
    [SerializeField] private float cameraSize = 6.5f;
    /// <summary>
    /// Field camera size and position, recorded in OpenBaitPopUp before a cat is summoned and
    /// restored by _RepositCamera when the session ends.
    /// </summary>
    private int FieldCameraSize = 8;
    private Vector3 FieldCameraPosition = new Vector3(0f, 0f, 0f);
    [HideInInspector] public Character cat;
    private CharacterState_Fishing2 fishingCat;

    /// <summary>
    /// Time taken when a fight starts; its difference from the end of the fight is sent in the
    /// action log.
    /// </summary>
    private long m_ResumeTime;
    /// <summary>
    /// Counts losses since the last win: _FishingLose increments it and _FishingWin resets it to 0.
    /// </summary>
    private int m_LoseCount;

    /// <summary>
    /// None while idle, Fishing while the float waits for a bite, Fighting once FishHit runs, and
    /// Cancel after a tap on the collider with no tapAction set.
    /// </summary>
    public FishingPoint.State state;
    public Fish targetFish;
    private bool finishStartAnimation;
    private bool floatLanding;
    private bool abortFishing;
    private bool throwBait;
    /// <summary>
    /// When non-null, a tap on the fishing collider calls this instead of switching state to
    /// Cancel.
    /// </summary>
    private Action tapAction;
    private ButtonManager fishingCollider;
    /// <summary>
    /// True while _WaitThrowBait waits for a bait choice. IsEnabledQuitButton reads it.
    /// </summary>
    private bool waitThrowBait;
    /// <summary>
    /// World point where the float lands. Vector3.zero doubles as "no tap yet", so TapSea accepts
    /// only the first tap of each wait.
    /// </summary>
    private Vector3 fishingPoint;
    /// <summary>
    /// True while _WaitTapSea waits for a tap. IsEnabledQuitButton reads it.
    /// </summary>
    private bool waitTapSea;
    [SerializeField] private GameObject changeRodButton;
    /// <summary>
    /// Resource names of owned rods, rebuilt by _UpdateKeepFishingRod. selectRod indexes into this
    /// list.
    /// </summary>
    [SerializeField] private List<string> keepFishingRod;
    private FishingRod fishingRod;
    /// <summary>
    /// Index into keepFishingRod. A negative value makes _ActiveFishingRod leave the cat without a
    /// rod.
    /// </summary>
    private int selectRod;
    [SerializeField] private GameObject linePrefab;
    private FishingLine fishingLine;
    [SerializeField] private GameObject returnButton;
    [SerializeField] public WatchPoint[] watchPoint;
    [SerializeField] public float WatchPointRandomRadius;

    /// <summary>
    /// Finds the popup, the collider and the game field by object names under UI and Game. These
    /// must resolve before the popup or the session coroutine is used.
    /// </summary>
    void Start()
    {
        fishingPopup = GameObject.Find("UI").transform.Find("FishingPopUp").GetComponent<FishingPopup>();
        fishingCollider = GameObject.Find("UI").transform.Find("FishingCollider").GetComponent<ButtonManager>();
        gameFieldTransform = GameObject.Find("Game").transform;
        _HideReturnButton();
    }

    /// <summary>
    /// Tears a session down at once, without the coroutine. Most teardown steps run only when Start
    /// has already found the fishing collider; before that, the call only releases the watchers and
    /// closes the fight gauge.
    /// </summary>
    public void Initialize()
    {
        _WatcherBreakup();
        UIController.CloseFishingFightGauge();
        if (fishingCollider != null){
            _SetFishingCollider(false);
            _ShowDefaultUI();
            UIController.CloseFishingFightUI();
            _EndFishing(fishingCat);
            _UnloadTexture();
            CurrentFishingPoint = null;
            _Reset();
        }
    }

    /// <summary>
    /// Runs only when a fish is hooked, so a cancelled cast costs neither bait nor rod use. Each
    /// call removes one of the current bait.
    /// </summary>
    private void _UseItems()
    {
        if (fishingRod != null){
            FishingController.UseFishingRod(fishingRod.name);
        }
        PlayerController.AddItemCount(GameController.GetItemNameByName(baitName), -1);
    }

    /// <summary>
    /// Returns true only when a new cat was sent out. It refuses when a cat is already present (the
    /// tutorial is still notified), when no cat is free, or when the current rod has no uses left,
    /// opening a dialog in the last two cases. The rod list is refreshed before the count check, so
    /// selectRod points at the equipped rod before CatController.Fishing is called. Watchers are
    /// assigned after the cat.
    /// </summary>
    private bool _SummonCat(string baitName)
    {
        if (cat != null){
            Tutorial_LetsFishing.OnSummonedCat();
            return false;
        }

        if (PlayerController.GetFreeCatCount() <= 0){
            UIController.OpenCatEmptyDialog();
            return false;
        }

        _UpdateKeepFishingRod();
        if (FishingController.GetCurrentRodInfo().count <= 0){
            UIController.OpenCautionDialogOfEmptyRod(FishingController.sInstance.m_UsingRod);
            return false;
        }
        _SetFishingRod();

        this.baitName = baitName;
        cat = CatController.Fishing(this);
        Tutorial_LetsFishing.OnSummonedCat();
        _SetWatcher();

        return true;
    }

    /// <summary>
    /// Called when the summoned cat reaches the spot. StopAllCoroutines keeps an earlier _Fishing
    /// run on this component from running beside the new one. The session starts only if it was not
    /// aborted and nothing is being dragged; otherwise the cat leaves its fishing state and
    /// Initialize tears everything down.
    /// </summary>
    public void NotifyArrival()
    {
        StopAllCoroutines();
        if (!abortFishing && (TouchController.sInstance.GetMovingObject() == null)){
            _HideDefaultUI();
            UIController.OpenFishingFightUI();
            StartCoroutine(_Fishing());
            Tutorial_LetsFishing.OnArrivedCat();
        }else if (cat != null){
            var fishingCat = cat.GetStateClass<CharacterState_Fishing2>();
            fishingCat.EndFishing();
            _EndFishing(fishingCat);
            Initialize();
        }
    }

    /// <summary>
    /// Only sets the flag. The running coroutine sees it at its next check and runs its teardown.
    /// </summary>
    public void AbortFishing()
    {
        abortFishing = true;
    }

    /// <summary>
    /// Clears per-cast state but keeps baitName, so a cancelled cast can be recast with the same
    /// bait.
    /// </summary>
    private void _Reset()
    {
        state = State.None;
        finishStartAnimation = false;
        floatLanding = false;
        abortFishing = false;
        targetFish = null;
    }

    /// <summary>
    /// Reels the float back after a cancel. It waits for the cat's cancel animation to call back
    /// before removing the line, hiding the float and disabling the collider, so the cleanup never
    /// cuts the animation short.
    /// </summary>
    private IEnumerator _CancelFishing()
    {
        fishingFloat.ClearApproachFish();
        _AttentionToCat();
        fishingLine.Mode = FishingLine.MODE.Tight;
        fishingFloat.Catchup(fishingRod);
        var onComplete = false;
        fishingCat.CancelFishing(() =>
                                 {
                                     onComplete = true;
                                 });
        while (!onComplete){ yield return null; }
        _InactiveFishingLine();
        fishingFloat.gameObject.SetActive(false);
        _SetFishingCollider(false);
    }

    public bool IsFighting()
    {
        return (fightController != null) && fightController.IsFighting();
    }

    public bool HasCatSummoned()
    {
        return cat != null;
    }

    /// <summary>
    /// Main session coroutine. Each outer iteration uses one bait choice. The inner loop casts and
    /// waits, then either fights and breaks, or cancels and recasts with the same bait. After a
    /// fight baitName is cleared, so the next outer iteration asks for a bait again. The loops end
    /// only on abortFishing, and then the teardown runs and the field music returns.
    /// </summary>
    private IEnumerator _Fishing()
    {
        EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(0.5f, () =>
        {
            EL_Singleton<SoundManager>.GetInstance().StopAllSE();
            EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1.0f, BGMClips.BGM_Fishing_DL);
        });
        // Set here rather than in NotifyArrival, so Quit and IsEnabledQuitButton reach the session
        // only once it runs.
        CurrentFishingPoint = this;
        _LoadTexture();
        fishingCat = cat.GetStateClass<CharacterState_Fishing2>();
        while (true){
            _Reset();
            _AttentionToCat();
            // Returns early on abort, and the inner loop then breaks at once.
            yield return StartCoroutine(_WaitThrowBait());
            while (true){
                if (abortFishing){
                    break;
                }
                
                _ShowReturnButton();
                yield return StartCoroutine(_WaitTapSea());
                _HideReturnButton();

                if (abortFishing){
                    break;
                }

                // Set before the cast; the wait below spins until FishHit sets Fighting or a
                // collider tap sets Cancel.
                state = FishingPoint.State.Fishing;
                _PreStartFishing();
                // Waits for both the cat's start animation and the float landing before the ripple
                // and camera lock.
                yield return StartCoroutine(_WaitForFinishStartAnimation());
                _StartFishing();
                // The collider is enabled only after landing, so taps during the cast cannot
                // cancel it.
                _SetFishingCollider(true);

                while (state == FishingPoint.State.Fishing){ yield return null; }

                // Any state other than Fighting, which is Cancel here, falls through to
                // _CancelFishing below.
                if (state == FishingPoint.State.Fighting){
                    _UseItems();
                    fishManager.OtherFishEscape(targetFish, true);
                    targetFish.SetCenterToHead();
                    fightController.Setup(targetFish, cat, fishingCat, fishingCollider, fishingCircle, fishingRod);
                    // m_ResumeTime marks the start of the fight, so diffTime below is the fight's
                    // length.
                    m_ResumeTime = GameController.GetNowTime();
                    while (fightController.IsFighting()){
                        // Re-applied every frame while the fight runs, so the line stays tight for
                        // its whole length.
                        if (fishingLine != null){
                            fishingLine.Mode = FishingLine.MODE.Tight;
                        }
                        yield return null;
                    }
                    long diffTime = GameController.GetDiffTime(m_ResumeTime);
                    WebRequest.sInstance.sendPlayFishingActionLog(fightController.IsWin(), targetFish.GetItemList().ToString(),
                                                                  fishingRod.name, baitName, diffTime, FishingController.GetLevel());
                    if (fightController.IsWin()){
                        // isSuper is taken before the fish is added to the inventory and is passed
                        // to both the watchers and the cat's win animation.
                        var isSuper = FishListParam.IsSuperRare(targetFish.GetItemList());
                        _StartWatcherGlad(isSuper);
                        targetFish.SetCenterToHead();
                        PlayerController.AddItemCount(targetFish.GetItemList(), 1);
                        if (targetFish != null && FishListParam.IsSuperRare(targetFish.GetItemList())) {
                            FishingController.sInstance.RAREFISH_LATEST_GET_TIME = GameController.GetNowTime();
                            //黄金の魚チュートリアル中なら終了させる
                            if (Tutorial_FishingGoldenFish.IsGoldFishMode()) {
                                Tutorial_FishingGoldenFish.OnFinishGoldFishMode();
                            }
                        }
                        // The win animation, the level-up dialog and the broken-rod dialog run one
                        // after another, each waiting for the previous one to finish.
                        yield return StartCoroutine(_FishingWin(isSuper));
                        if (FishingController.GetLvUpFlag()){
                            yield return StartCoroutine(_ShowLevelUpDialog());
                        }
                        if(FishingController.IsCurrentRodBroken()){
                            yield return StartCoroutine(_ShowBrokenInfomation());
                        }
                        _EndWatcherGlad();
                        if(!TutorialController.IsTutorialEnd("FishingOrderStart")){
                            Tutorial_FishingOrderStart.UpdateGetFishes();
                        }
                        if(!TutorialController.IsTutorialEnd("FishingBuyBambooRod")){
                            Tutorial_FishingBuyBambooRod.OnFinishFishing();
                        }
                        if(!TutorialController.IsTutorialEnd("FishingCreateBait")){
                            Tutorial_FishingCreateBait.CheckFishingLevel();
                        }
                    }else{
                        yield return StartCoroutine(_FishingLose());
                        if(FishingController.IsCurrentRodBroken()){
                            yield return StartCoroutine(_ShowBrokenInfomation());
                        }
                        // Started without yield, so the loop goes on while the hint dialog is
                        // still open.
                        StartCoroutine(_HintDialog(targetFish.m_FishInfo.Name));
                    }
                    _SetFishingCollider(false);
                    // Ends the inner loop after any fight, won or lost, so the outer loop asks for
                    // a new bait.
                    break;
                }

                // Reached only after a cancel. The cast is retried with the same bait.
                yield return StartCoroutine(_CancelFishing());
                _Reset();
                _AttentionToCat();
            }

            // targetFish is non-null here only when the inner loop ended after a fight, because
            // every other path passes through _Reset first.
            if (targetFish != null){
                Destroy(targetFish.gameObject);
            }

            if (abortFishing){
                break;
            }

            baitName = null;
        }
        // Teardown mirrors the setup: the cat's state, the watchers, the UI, the visuals, the
        // camera, the textures, then the static pointer and the flags.
        fishingCat.EndFishing();
        _WatcherBreakup();
        UIController.CloseFishingFightGauge();
        _SetFishingCollider(false);
        _ShowDefaultUI();
        UIController.CloseFishingFightUI();
        _EndFishing(fishingCat);
        _RepositCamera();
        _UnloadTexture();
        CurrentFishingPoint = null;
        _Reset();
        EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1.0f, () =>
        {
            EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1.0f, BGMClips.BGM_Game_DL);
        });
    }

    /// <summary>
    /// Clearing cat sends the next OpenBaitPopUp down the summon path.
    /// </summary>
    public void QuitFishingFromCat()
    {
        cat = null;
        UIController.SetFishingUI(false, false);
    }

    /// <summary>
    /// Removes the line and rod objects, hides the float, stops camera tracking and sends all fish
    /// away.
    /// </summary>
    private void _EndFishing(CharacterState_Fishing2 fishingCat)
    {
        _InactiveFishingLine();
        _InactiveFishingRod();
        fishingFloat.gameObject.SetActive(false);
        _UnlockCamera();
        fishManager.AllFishEscape();
    }

    public bool IsFishing()
    {
        return state == State.Fishing;
    }

    /// <summary>
    /// The fish jumps to the cat's catch point while the line's end follows the fish image. After
    /// the jump the result UI opens, then the fish is hidden and the coroutine waits for the cat's
    /// glad animation. Each wait ends on a callback flag.
    /// </summary>
    private IEnumerator _FishingWin(bool isSuper)
    {
        targetFish.StopMove();
        EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.FishGet);
        fishingCat.StartCatch();
        yield return new WaitForSeconds(0.1f);
        var onFinished = false;
        GameCamera.StartTrackingWithDetail(cat.transform, new Vector2(5f, 2f), 5f, 5.5f);
        targetFish.JumpToCat(fishingCat.GetCatchupPosition(), ()=>
        {
            onFinished = true;
        });
        fishingLine.SetEndPoint(targetFish.GetFishImageTransform());
        fishingCat.WaitCatch();
        while (!onFinished){ yield return null; }
        fishingCat.WaitUIClose();
        yield return StartCoroutine(_OpenResultUI());
        _InactiveFishingLine();
        targetFish.gameObject.SetActive(false);
        onFinished = false;
        fishingCat.GladForWin(isSuper, () =>
        {
            onFinished = true;
        });
        while (!onFinished){ yield return null; }
        m_LoseCount = 0;
    }

    /// <summary>
    /// Removes the line and rod first, sends the fish away from the cat's position, and waits for
    /// the lose animation before counting the loss.
    /// </summary>
    private IEnumerator _FishingLose()
    {
        _InactiveFishingLine();
        _InactiveFishingRod();
        var onFinish = false;
        targetFish.Escape(cat.transform.position, true);
        fishingCat.FightLose(() =>
                             {
                                 onFinish = true;
                             });
        while (!onFinish){ yield return null; }
        ++m_LoseCount;
    }

    /// <summary>
    /// Saves the record with the fish's size and miss count before the result UI opens, then waits
    /// until the UI's close callback clears opend.
    /// </summary>
    private IEnumerator _OpenResultUI()
    {
        var size = targetFish.m_Size;
        FishingController.sInstance.SetFishRecord(targetFish.m_FishInfo, size, targetFish.m_MissCount);
        var opend = true;
        FishingResultUI.sInstance.gameObject.SetActive(true);
        FishingResultUI.sInstance.SetUp(targetFish, size, ()=>
        {
            opend = false;
        });
        while (opend){ yield return null; }
    }

    /// <summary>
    /// Runs only after a win, when FishingController reports a level-up.
    /// </summary>
    private IEnumerator _ShowLevelUpDialog()
    {
        // Dialog処理中でなければ、レベルアップダイアログを出す
        while (Singleton<DialogManager>.I.ForefrontPanel != null) yield return null;

        var isOpeningDialog = true;
        EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.LevelUp);
        UIController.OpenFishingLevelUpDialog(() =>{
            isOpeningDialog = false;
        });

        // 1Frame小休止
        yield return null;

        // ダイアログを閉じるまで待機
        while (isOpeningDialog){ yield return null; }

        // 1Frame小休止
        yield return null;
    }

    /// <summary>
    /// Chooses one hint after a loss: a rod the player can buy, then an owned rod the player can
    /// equip, then a general hint. Each passes the current rod id and fish id as ints. Only the
    /// first branch waits for its dialog to close before it informs the rod-buying tutorial.
    /// </summary>
    private IEnumerator _HintDialog(ItemList fishName)
    {
        if (FishingController.GetBuyableRod(true, true) != ItemList.NONE) {
            var IsOpening = true;
            var tmp = new Dictionary<string, int>();
            tmp.Add("ItemId", (int)FishingController.sInstance.m_UsingRod);
            tmp.Add("FishId", (int)fishName);
            UIController.OpenCautionDialog(CautionDialog.CautionType.HINT_BUYABLE_ROD, tmp, () =>
            {
                IsOpening = false;
            });
            while(IsOpening) yield return null;
            //釣りチュートリアル進行中なら、釣りのチュートリアルにInvoker
            if (!TutorialController.IsTutorialEnd("FishingBuyRod")) {
                Tutorial_FishingBuyRod.OnLose();
            }
        } else if (FishingController.GetSuperordinateRod() != ItemList.NONE) {
            var tmp = new Dictionary<string, int>();
            tmp.Add("ItemId", (int)FishingController.sInstance.m_UsingRod);
            tmp.Add("FishId", (int)fishName);
            UIController.OpenCautionDialog(CautionDialog.CautionType.HINT_EQUIPABLE_ROD, tmp, null);
        } else {
            var tmp = new Dictionary<string, int>();
            tmp.Add("ItemId", (int)FishingController.sInstance.m_UsingRod);
            tmp.Add("FishId", (int)fishName);
            UIController.OpenCautionDialog(CautionDialog.CautionType.HINT_LOSE_FISHING, tmp, null);
        }
    }

    private void TapBucket()
    {
        OpenBaitPopUp();
    }
    /// <summary>
    /// If no rod is equipped but rods are owned, the first entry of the rod list is equipped.
    /// Without a cat the popup opens in summon mode, the fishing UI is shown until it closes, and
    /// the field camera is recorded for the end of the session. With a cat and an idle running
    /// session, the camera moves to the bucket and closing the popup returns it to the cat unless
    /// the session is aborting. Otherwise no popup opens, though the tutorial is still notified.
    /// </summary>
    public void OpenBaitPopUp() {
        if (FishingController.sInstance.m_UsingRod == ItemList.NONE && FishingController.sInstance.m_RodList.Count != 0) {
            FishingController.EquipRod(GameController.GetItemNameByName(FishingController.sInstance.m_RodList.First().Key));
        }
        if (cat == null){
            UIController.SetFishingUI(true, false);
            fishingPopup.Open(transform.position + popupOffset, _TapBaitItem, () =>
                              {
                                  UIController.SetFishingUI(false, false);
                              },true);
            _SetFieldCameraParam((int)GameCamera.Get().orthographicSize, GameCamera.Get().transform.position);
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
        }else if ((state == State.None) && IsActive){
            _TrackPopUp();
            fishingPopup.Open(transform.position + popupOffset, _TapBaitItem, () =>
            {
                if (!abortFishing){
                    _AttentionToCat();
                }
            },false);
        }
        Tutorial_LetsFishing.OnTapFishPoint();
    }
    
    /// <summary>
    /// Popup callback that returns whether the bait was accepted. With a cat present, the current
    /// fish scatter and new ones are summoned for this bait. Without one, fish are summoned only if
    /// _SummonCat succeeds.
    /// </summary>
    private bool _TapBaitItem(string baitName)
    {
        var baitItem = GameController.GetItemNameByName(baitName);
        if (PlayerController.GetItemCount(baitItem) <= 0){
            UIController.OpenCautionDialogOfEmptyBait(baitItem);
            return false;
        }

        var baitImage = bucket.transform.FindChild("image");
        TouchController.CreateUseItems(baitImage, baitItem);
        this.baitName = baitName;
        if (cat != null){
            fishManager.AllFishEscape();
            fishManager.Summon(baitName);
            if (CurrentFishingPoint != null){
                _AttentionToCat();
            }
            return true;
        }
        else if (_SummonCat(baitName)){
            // Clears a flag left from an earlier session, so the new session does not stop at its
            // first check.
            abortFishing = false;
            fishManager.Summon(baitName);
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// True from FishHit until _Reset clears targetFish, except while state is Cancel.
    /// </summary>
    public bool IsAlreadyHiting()
    {
        return (targetFish != null) && (state != State.Cancel);
    }

    /// <summary>
    /// Setting Fighting releases the wait loop in _Fishing, which then hands the fish to the fight
    /// controller.
    /// </summary>
    public void FishHit(Fish fish)
    {
        targetFish = fish;
        targetFish.StopMove();
        fishingFloat.Hit();
        fishingLine.SetEndPoint(fish.GetFishingLinePoint());
        state = State.Fighting;
        fishingLine.Mode = FishingLine.MODE.Tight;
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, 0.4f);
    }

    /// <summary>
    /// Supplies one half of the condition that _WaitForFinishStartAnimation waits on; the float's
    /// landing callback supplies the other.
    /// </summary>
    public void NotifyFinishStartAnimation()
    {
        finishStartAnimation = true;
    }

    /// <summary>
    /// While waiting, the line switches to Dangle2 once the float is more than 0.5 units past the
    /// rod tip on the far side. With throwLeft true, float x -3 and tip x -1: the comparison is
    /// false, XOR true gives true, and the distance of 2 exceeds 0.5, so the mode changes. With
    /// float x -1.2 the distance is 0.2 and the mode stays.
    /// </summary>
    private IEnumerator _WaitForFinishStartAnimation()
    {
        while (!(finishStartAnimation && floatLanding)){
            var catchupPositionX = fishingFloat.transform.position.x;
            var floatLandingPointX = fishingRod.GetTopPointTransform().position.x;
            if ((fishingLine != null) && ((throwLeft ^ (catchupPositionX > floatLandingPointX)) && (Mathf.Abs(floatLandingPointX - catchupPositionX) > 0.5f))){
                fishingLine.Mode = FishingLine.MODE.Dangle2;
            }

            yield return null;
        }
    }

    /// <summary>
    /// The cat's start animation calls _ThrowFloat back, so the float leaves at the right moment of
    /// the throw.
    /// </summary>
    private void _PreStartFishing()
    {
        fishingCat.StartFishing(_ThrowFloat);
    }

    /// <summary>
    /// Throws from the rod tip toward fishingPoint; the landing callback sets floatLanding. The
    /// line is built from the rod tip, so a rod object must exist here.
    /// </summary>
    private void _ThrowFloat()
    {
        fishingFloat.Reset(this);
        fishingFloat.Throw(fishingRod.GetTopPointTransform().position, fishingPoint, ()=>
        {
            floatLanding = true;
        });
        _ActiveFishingLine();
    }

    /// <summary>
    /// Runs after landing: the splash, the ripple, the slack line mode and the camera following the
    /// float.
    /// </summary>
    private void _StartFishing()
    {
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.FishSplash);
        fishingFloat.CreateRipple();
        fishingLine.Mode = FishingLine.MODE.Dangle2To1;
        _LockCamera();
    }

    private void _HideDefaultUI()
    {
        FishingController.sInstance.SetDefaultUIView(false);
    }

    private void _ShowDefaultUI()
    {
        FishingController.sInstance.SetDefaultUIView(true);
    }

    /// <summary>
    /// ButtonManager calls this by the method name set in _SetFishingCollider.
    /// </summary>
    private void TapFishingCollider()
    {
        if (tapAction != null){
            tapAction();
        }else{
            state = FishingPoint.State.Cancel;
        }
    }

    /// <summary>
    /// Enabling sends the collider's taps to this object's TapFishingCollider by name; disabling
    /// clears that callback.
    /// </summary>
    private void _SetFishingCollider(bool active)
    {
        if (fishingCollider != null){
            fishingCollider.gameObject.SetActive(active);
        }
        if (active){
            fishingCollider.CallBackClass = gameObject;
            fishingCollider.MethodToInvoke = "TapFishingCollider";
        }else if (fishingCollider != null){
            fishingCollider.CallBackClass = null;
            fishingCollider.MethodToInvoke = string.Empty;
        }
    }

    /// <summary>
    /// Returns true, after showing the empty-bait dialog, when the player has none of this bait.
    /// </summary>
    private bool _IsBaitEmpty(string name)
    {
        var baitItem = GameController.GetItemNameByName(name);
        if (PlayerController.GetItemCount(baitItem) <= 0){
            UIController.OpenCautionDialogOfEmptyBait(baitItem);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Popup callback during a running session. It refuses an empty bait or a current rod with no
    /// uses left, while a null rod info passes. On success the assignment to baitName ends the wait
    /// in _WaitThrowBait, and fish are summoned for it.
    /// </summary>
    private bool _SelectBait(string baitName)
    {

        if (_IsBaitEmpty(baitName)){
            return false;
        }
        
        var currentRodInfo = FishingController.GetCurrentRodInfo();
        if (currentRodInfo != null && currentRodInfo.count <= 0){
            UIController.OpenCautionDialogOfEmptyRod(FishingController.sInstance.m_UsingRod);
            return false;
        }
        
        this.baitName = baitName;
        var baitImage = bucket.transform.FindChild("image");
        TouchController.CreateUseItems(baitImage, GameController.GetItemNameByName(baitName));
        fishManager.Summon(baitName);
        return true;
    }

    /// <summary>
    /// Closing the popup without a choice aborts the session; after a choice, closing does nothing.
    /// </summary>
    private void _CloseFishingPopup()
    {
        if (baitName == null){
            abortFishing = true;
        }
    }
    
    /// <summary>
    /// The popup opens only when baitName is null. On the first cast the bait was already set in
    /// _TapBaitItem before the cat arrived; after a fight it was cleared, so the popup opens. The
    /// rod object is created in the callback of the cat's throw animation.
    /// </summary>
    public IEnumerator _WaitThrowBait()
    {
        waitThrowBait = true;
        if (baitName == null) {
            fishingPopup.Open(transform.position + popupOffset, _SelectBait, _CloseFishingPopup,true);
            while (baitName == null && !abortFishing) {
                yield return null;
            }         
            if(abortFishing){
                fishingPopup.Close();
                yield break;
            }
        }
        waitThrowBait = false;

        var baitItem = GameController.GetItemNameByName(baitName);
        var onFinished = false;
        fishingCat.ThrowBait(()=>
        {
            _ActiveFishingRod();
            onFinished = true;
        });
        while (!onFinished){ yield return null; }
        _AttentionToCat();
    }

    /// <summary>
    /// Resets fishingPoint, then waits for TapSea or an abort. The tap is moved into the game
    /// field's local space, its y is copied into z so depth follows screen height, and it is moved
    /// back to world space. For example, local (2, -3, 0) becomes (2, -3, -3).
    /// </summary>
    public IEnumerator _WaitTapSea()
    {
        fishingPoint = Vector3.zero;
        waitTapSea = true;
        while (fishingPoint == Vector3.zero && !abortFishing){
            yield return null;
        }
        waitTapSea = false;
        if (!abortFishing){
            fishingPoint = gameFieldTransform.InverseTransformPoint(fishingPoint);
            fishingPoint.z = fishingPoint.y;
            fishingPoint = gameFieldTransform.TransformPoint(fishingPoint);
        }
    }
    
    /// <summary>
    /// Converts the screen touch through the game camera. It is ignored once a point is held, until
    /// _WaitTapSea resets it.
    /// </summary>
    private void TapSea(Vector3 touchPositionOnScreen)
    {
        if (fishingPoint == Vector3.zero){
            fishingPoint = GameCamera.Get().ScreenToWorldPoint(touchPositionOnScreen);
            Tutorial_LetsFishing.OnTapSea();
        }
    }

    private void TapBook()
    {
        UIController.OpenDialog("DialogFishDictionary");
    }

    /// <summary>
    /// Rewinds the area animation to time 0 so it plays from the start each time.
    /// </summary>
    private void _ActiveFishingArea()
    {
        fishingArea.gameObject.SetActive(true);
        var animation_Name = "FishingAreaAnimation";
        fishingArea.animation[animation_Name].time = 0f;
        fishingArea.animation.Play(animation_Name);
    }

    private void _InactiveFishingArea()
    {
        fishingArea.gameObject.SetActive(false);
    }

    /// <summary>
    /// Selects the equipped rod again and rebuilds the rod object for the cat.
    /// </summary>
    public void SetFishingRod()
    {
        _SetFishingRod();
        _ActiveFishingRod();
    }

    /// <summary>
    /// When the equipped rod is not in keepFishingRod, selectRod keeps its previous value.
    /// </summary>
    private void _SetFishingRod()
    {
        var equipRod = FishingController.sInstance.m_UsingRod;
        var index = keepFishingRod.IndexOf(equipRod.ToString());
        if (index == -1){
            return;
        }
        selectRod = index;
    }

    /// <summary>
    /// Keeps only rods that were bought and have uses left, then sorts them, so the same set of
    /// rods always gives the same indices.
    /// </summary>
    private void _UpdateKeepFishingRod()
    {
        keepFishingRod = FishingController.sInstance.m_RodList.Where(pair => pair.Value.count>0 && pair.Value.isBuy).Select(pair=>pair.Key).ToList();
        keepFishingRod.Sort();
    }

    /// <summary>
    /// Destroys any existing rod object first and does nothing more without a cat. The prefab is
    /// loaded from Resources by the selected name.
    /// </summary>
    private void _ActiveFishingRod()
    {
        if (fishingRod != null){
            Destroy(fishingRod.gameObject);
        }

        if (cat == null){
            return;
        }
        if (selectRod < 0){
            cat.GetStateClass<CharacterState_Fishing2>().Rod = null;
            return;
        }
        var fishingRodObject = (GameObject)Instantiate(Resources.Load(keepFishingRod[selectRod]));
        // Stripping "(Clone)" makes the object's name the rod name, which is passed to
        // FishingController.UseFishingRod and to the action log.
        fishingRodObject.name = fishingRodObject.name.Replace("(Clone)", string.Empty);
        fishingRod = fishingRodObject.GetComponent<FishingRod>();
        fishingRod.Setup(cat);
        cat.GetStateClass<CharacterState_Fishing2>().Rod = fishingRod;
    }

    private void _InactiveFishingRod()
    {
        if (fishingRod != null){
            Destroy(fishingRod.gameObject);
            fishingRod = null;
        }
    }

    /// <summary>
    /// Informs the rod tutorials, opens the rod dialog and refreshes the owned-rod list.
    /// </summary>
    public void _TapRodBox()
    {
        Tutorial_FishingEquipRod.OnTapRodButton();
        Tutorial_FishingRepairRod.OnTapRodRepairPoint();
        FishingRodDialog.sInstance.SetDialog(true);
        _UpdateKeepFishingRod();
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
    }

    /// <summary>
    /// Replaces any existing line with a tight one running from the rod tip to the float, and links
    /// it to the rod.
    /// </summary>
    private void _ActiveFishingLine()
    {
        if (fishingLine != null){
            Destroy(fishingLine.gameObject);
        }
        var fishingLineObject = (GameObject)Instantiate(linePrefab);
        fishingLine = fishingLineObject.GetComponent<FishingLine>();
        fishingLine.SetBeginPoint(fishingRod.GetTopPointTransform());
        fishingLine.SetEndPoint(fishingFloat.transform);
        fishingLine.Mode = FishingLine.MODE.Tight;
        fishingLine.Setup(cat);
        fishingRod.Line = fishingLine;
    }

    private void _InactiveFishingLine()
    {
        if (fishingLine != null){
            Destroy(fishingLine.gameObject);
            fishingLine = null;
        }
    }

    /// <summary>
    /// Only OpenBaitPopUp calls this, and it casts the camera size to int, so 7.6 is stored as 7.
    /// </summary>
    private void _SetFieldCameraParam(int size, Vector3 position)
    {
        FieldCameraSize = size;
        FieldCameraPosition = position;
    }
    
    /// <summary>
    /// Needs a non-null cat; it follows the cat with the offset and size set in the inspector.
    /// </summary>
    private void _AttentionToCat()
    {
	    GameCamera.StartTrackingWithDetail(cat.transform, attentionCameraOffset, 10f, cameraSize);
    }

    private void _TrackPopUp()
    {
	    // A fixed offset from the bucket that keeps the popup in view.
	    GameCamera.StartTrackingWithDetail(bucket.transform, new Vector2(-0.6568f, 2.11467f), 10f, cameraSize);
    }

    private void _LockCamera()
    {
        GameCamera.StartTrackingWithDetail(fishingFloat.transform, new Vector2(4f, 1f), 10f, cameraSize);
    }
    
    private void _UnlockCamera()
    {
        GameCamera.StopTracking();
    }
    
    private void _RepositCamera()
    {
        GameCamera.MoveHighSpeed(FieldCameraPosition,FieldCameraSize);
    }
    
    /// <summary>
    /// テクスチャヲロードスル
    /// </summary>
    protected void _LoadTexture()
    {
        // Each call retains each material once; _UnloadTexture releases the same list.
        foreach (var material in usedMaterial){
            TextureManager.Retain(material);
        }            
    }

    /// <summary>
    /// テクスチャヲ解放スル
    /// </summary>
    protected void _UnloadTexture()
    {
        foreach (var material in usedMaterial){
            TextureManager.Release(material);
        }            
    }

    /// <summary>
    /// Starts at zero scale so the OpenButton animation grows the button in.
    /// </summary>
    private void _ShowReturnButton()
    {
        returnButton.SetActive(true);
        returnButton.transform.localScale = Vector3.zero;
        returnButton.animation.Play("OpenButton");
    }

    private void _HideReturnButton()
    {
        returnButton.SetActive(false);
    }

    /// <summary>
    /// The waits in _WaitThrowBait and _WaitTapSea end on this flag.
    /// </summary>
    private void _PushReturnButton()
    {
        abortFishing = true;
    }
    
    /// <summary>
    /// Lets code without a reference to this spot end the running session. It does nothing when no
    /// session runs.
    /// </summary>
    public static void Quit()
    {
        if (CurrentFishingPoint != null){
            CurrentFishingPoint._PushReturnButton();
        }
    }
    
    /// <summary>
    /// Quitting is allowed only while waiting for a bait or a sea tap, not during a cast or a
    /// fight.
    /// </summary>
    public static bool IsEnabledQuitButton()
    {
        if (CurrentFishingPoint != null){
            return CurrentFishingPoint.waitTapSea || CurrentFishingPoint.waitThrowBait;
        }
        return false;
    }

    public enum State { None, Fishing, Fighting, Cancel };

    /// <summary>
    /// A set, so registering the same watcher twice has no effect.
    /// </summary>
    private HashSet<CharacterState_WatchFishing> watchers = new HashSet<CharacterState_WatchFishing>();
    public void RegisterWatcher(CharacterState_WatchFishing watcher)
    {
        watchers.Add(watcher);
    }

    public void UnregisterWatcher(CharacterState_WatchFishing watcher)
    {
        watchers.Remove(watcher);
    }

    private void _StartWatcherGlad(bool super)
    {
        foreach (var watcher in watchers){ watcher.StartGlad(super); }
    }

    private void _EndWatcherGlad()
    {
        foreach (var watcher in watchers){ watcher.EndGlad(); }
    }

    /// <summary>
    /// Aborts each watcher, then clears the set so none carries over to the next session.
    /// </summary>
    private void _WatcherBreakup()
    {
        foreach (var watcher in watchers){ watcher.Abort();}
        watchers.Clear();
    }

    /// <summary>
    /// The parent's local position, used as the origin for the watch point offsets.
    /// </summary>
    public Vector3 GetPosition()
    {
        return transform.parent.localPosition;
    }

    /// <summary>
    /// Requests as many nearby free cats as there are watch points. The watch points are shuffled
    /// so cats get random places, and each position is jittered within WatchPointRandomRadius.
    /// Positions and routes are offsets from GetPosition.
    /// </summary>
    private void _SetWatcher()
    {
        var position = GetPosition();
        var cats = CatController.GetNearFreeCat(position, watchPoint.Length);
        ArrayUtility_.Shuffle(watchPoint);
        for (int i = 0; i < cats.Length; ++i){
            var offset = new CharacterState_WatchFishing.WatchFishingInitOffset_t();
            var watchPoint = this.watchPoint[i];
            offset.position = watchPoint.position + position + (Vector3)(UnityEngine.Random.insideUnitCircle*WatchPointRandomRadius);
            offset.route = watchPoint.route + position;
            offset.direction = watchPoint.direction;
            offset.fishingPoint = this;
            CatController.WatchFishing(cats[i], offset);
        }
    }

    /// <summary>
    /// The point watchers look at, relative to the grandparent transform: the hooked fish, else the
    /// visible float, else the cat, else this spot.
    /// </summary>
    public Vector3 GetWatchPoint()
    {
        var parentTransform = transform.parent.parent;
        var parentPosition = parentTransform.position;
        if (targetFish != null){
            return targetFish.transform.position - parentPosition;
        }
        if ((fishingFloat != null) && fishingFloat.gameObject.activeSelf){
            return fishingFloat.transform.position - parentPosition;
        }
        if (cat != null){
            return cat.transform.position - parentPosition;
        }
        return transform.position - parentPosition;
    }
    
    /// <summary>
    /// position and route are offsets added to GetPosition in _SetWatcher; direction is the facing
    /// given to the watching cat.
    /// </summary>
    [Serializable]
    public class WatchPoint
    {
        public Vector3 position;
        public Vector3 route;
        public Character.DIRECTION direction;
    }

    /// <summary>
    /// Pauses half a second, then shows the broken-rod dialog for the current rod and waits for it
    /// to close.
    /// </summary>
    private IEnumerator _ShowBrokenInfomation()
    {
        yield return new WaitForSeconds( 0.5f );
        var isOpeningDialog = true;
        UIController.OpenFishingBrokenDialog(FishingController.sInstance.m_UsingRod, ()=>
                                             {
            isOpeningDialog = false;
        });

        // 1Frame小休止
        yield return null;

        // ダイアログを閉じるまで待機
        while (isOpeningDialog){ yield return null; }

        // 1Frame小休止
        yield return null;
    }
}
