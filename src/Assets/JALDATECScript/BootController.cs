/*
 * Runs the boot scene, from the title screen up to hand-off to the additively loaded "game" scene.
 * Awake hides the loading and dialog objects, and Start launches the LoadingStart coroutine, which
 * waits for m_Title.m_StartGame. On a first play that wait comes after the agreement dialog and
 * before an opening picture story, during which the scene loads asynchronously. On later plays it
 * is followed by a one-time texture download (see _WaitLoadGameScene) and a synchronous load,
 * retried until it succeeds. StartGame then eases the game camera from an offset pose back to its
 * scene pose once the opening fall clears startGameBlocked, reveals the UI camera and destroys the
 * boot objects. The static flags let other code see this progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BootController : MonoBehaviour {
    public const bool IS_ALL_DOWNLOAD_ENABLE = true;

    #region static properties
    /// <summary>
    /// Assigned in Awake to the most recently awakened controller.
    /// </summary>
    public static BootController sInstance;
    /// <summary>
    /// Holds StartGame's camera ease at its offset pose. LoadingStart sets it true just before
    /// starting StartGame and clears it once the opening fall passes its threshold fraction or
    /// ends.
    /// </summary>
    public static bool startGameBlocked = true;

    /// <summary>
    /// Set false in Start and true at the end of StartGame, so it reads false while the boot
    /// sequence is running.
    /// </summary>
    public static bool QuitBootScene = true;
    #endregion

    #region properties for editor
    /// <summary>
    /// Compared against m_opening.FallingProgress. On a first play the camera ease may begin once
    /// the fall is more than this fraction done; startMoveCameraPersent2 is the value used on later
    /// plays.
    /// </summary>
    [SerializeField]
    private float startMoveCameraPersent = 0.8f;
    [SerializeField]
    private float gameCameraMoveTime = 2f;
    /// <summary>
    /// Offset added to the game camera's scene position to get the pose the camera starts from. The
    /// camera then eases back to the scene position.
    /// </summary>
    [SerializeField]
    private Vector3 gameCameraMove = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Added to the camera's orthographic size for the starting pose. With a scene size of 10, the
    /// camera starts at 25 and eases down to 10.
    /// </summary>
    [SerializeField]
    private float gameCameraSize = 15f;

    [SerializeField]
    private float startMoveCameraPersent2 = 0.6f;
    [SerializeField]
    private float gameCameraMoveTime2 = 2f;
    [SerializeField]
    private Vector3 gameCameraMove2 = new Vector3(0f, 25f, 0f);
    [SerializeField]
    private float gameCameraSize2 = 15f;

    /// <summary>
    /// Duration of the elastic UI-camera zoom in StartGame. The zoom is skipped when the game was
    /// started through GameStartLineMatching.
    /// </summary>
    [SerializeField]
    private float uiFadeinTime = 3f;

    [SerializeField]
    private float firstPlayTitleFadeoutTime = 2f;
    [SerializeField]
    private float secondPlayTitleFadeoutTime = 1f;
    /// <summary>
    /// When true, LoadingStart waits for the later-play title fade-out before playing the fall;
    /// when false, the fade runs alongside the fall.
    /// </summary>
    [SerializeField]
    private bool syncSecondFadeout = true;
    [SerializeField]
    private iTween.EaseType cameraPositionEase = iTween.EaseType.linear;
    [SerializeField]
    private iTween.EaseType cameraSizeEase = iTween.EaseType.linear;

    #endregion

    #region references for editor
    public TextMeshHelper m_LoadingPercentText;
    public GameObject m_LoadingBg;
    public GameObject m_LoadingMeter;
    public GameObject m_LoadingString;
    public GameObject m_DownloadingString;
    public exSpriteBorder m_Meter;
    public Opening m_opening;
    /// <summary>
    /// Set by GameStartLineMatching. It makes StartGame turn the UI camera on immediately without
    /// the zoom-in.
    /// </summary>
    private bool m_InLineMatching;
    [SerializeField]
    private Title m_Title;
    public GameObject m_whiteBg;
    public exSprite titleBg;
    [SerializeField]
    private Camera titleCamera;
    public Camera openingCamera;
    public GameObject Loading;
    public GameObject Opening;
    /// <summary>
    /// Mouse position at the last button-down. CheckTouch compares against it to tell a stationary
    /// hold from a drag.
    /// </summary>
    private Vector3 m_PrevInputPosition;

    #endregion

    public AgreementDialog m_AgreementDialog;

    public GameObject NetWorkIcon;
    public GameObject m_FriendButton;

    /// <summary>
    /// Read from PrefsAccessor in Awake. It selects the first-play branch and the first-play tuning
    /// values throughout the sequence.
    /// </summary>
    public static bool m_IsFirstPlay = false;
    private float timeOut;
    private AsyncOperation m_LoadingAsyncOperation;
    /// <summary>
    /// PlayerPrefs key read by _WaitLoadGameScene. A value of 0, which is also GetInt's default for
    /// an unset key, means textures have not been downloaded yet; it is set to 1 after a full
    /// download.
    /// </summary>
    private readonly string IS_FIRST_LOADING = "GameIsFirstLoading";
    /// <summary>
    /// Set true only when a scene load completes. LoadingStart retries loading while it stays
    /// false.
    /// </summary>
    private bool m_HasLoadGameSceneSucceed;

    /// <summary>
    /// Retained in Awake and released in _Quit, so these materials stay loaded for the boot scene's
    /// lifetime.
    /// </summary>
    [SerializeField]
    private Material[] useMaterials;

    /// <summary>
    /// Runs before Start, so every object LoadingStart later reveals begins hidden. On later plays
    /// it also asks the server whether to suggest an advanced account.
    /// </summary>
    private void Awake() {
        sInstance = this;

        TextureManager.Retains(useMaterials);

        Opening.SetActive(false);
        NetWorkIcon.SetActive(false);
        m_AgreementDialog.gameObject.SetActive(false);

        m_IsFirstPlay = PrefsAccessor.GetFirstActive();
        m_LoadingMeter.SetActive(false);
        m_LoadingString.SetActive(false);
        m_DownloadingString.SetActive(false);

        // On a first play the title stays hidden behind the white background until LoadingStart
        // removes it.
        if (m_IsFirstPlay) {
            m_Title.SetEnabledObject(false);
            m_whiteBg.SetActive(true);
        } else {
            WebRequest.sInstance.CheckAdvancedAccount((result) => {
                OpenAdvancedDialogEncourage(result);
            });
        }
    }

    private void Start() {
        TutorialLine.StopTutorial = true;
        StartCoroutine(LoadingStart());
        QuitBootScene = false;
    }

    /// <summary>
    /// Polls m_Title.m_StartGame each frame and waits one more frame after it turns true. It ends
    /// immediately if the title is gone.
    /// </summary>
    private IEnumerator _WaitStartGame() {
        if (m_Title == null) { yield break; }
        while (m_Title.m_StartGame == false) { yield return null; }
        yield return null;
    }

    /// <summary>
    /// Main boot sequence. The first-play path shows the agreement dialog when no user has been
    /// created, then plays the picture story while the scene loads asynchronously. The later-play
    /// path shows the title and meter, then downloads and loads. Both paths end by starting
    /// StartGame and playing the fall animation.
    /// </summary>
    private IEnumerator LoadingStart() {
        m_Title.CloseUI();
        TouchController.m_TouchableFlag = false;
        if (m_IsFirstPlay) {
            // When the referrer check returns true, the sequence waits one extra frame before
            // continuing.
            if (Native.CheckReferrerSendToAppBrowser() == true) {
                yield return null;
            }
            m_whiteBg.SetActive(false);
            yield return null;
            m_Title.PlayBGM();
            if (!PrefsAccessor.GetUserCreateSccess()) {
                m_AgreementDialog.gameObject.SetActive(true);
                m_AgreementDialog.OpenAnimation();
                // Keeps the agreement dialog open until WebRequest reports the user as created,
                // then waits for the close animation before deactivating the dialog.
                while(WebRequest.sInstance.m_CreateFlag == false) {
                    yield return null;
                }
                m_AgreementDialog.CloseAnimation();
                while (m_AgreementDialog.animation.IsPlaying("CloseDialog")) {
                    yield return null;
                }
                m_AgreementDialog.gameObject.SetActive(false);
                yield return new WaitForSeconds(0.5f);
            }

            m_Title.SetEnabledObject(true);
            yield return new WaitForSeconds(1.5f);
            if (m_Title != null) {
                m_Title.OpenUI();
            }

            if (m_IsFirstPlay) {
                GameController.OpenLogInBonus(false);
                m_opening.SetupPictureStory();
                yield return StartCoroutine(_WaitStartGame());
                Loading.SetActive(true);
                Opening.SetActive(true);
                Singleton<ResourceManager>.I.DownloadVersionDicStart();
                // Starts the async load of "game" but holds activation until the picture story has
                // played. _WaitLoadGameSceneForFirstPlay releases it.
                if (m_LoadingAsyncOperation == null) {
                    m_LoadingAsyncOperation = Application.LoadLevelAdditiveAsync("game");
                }
                m_LoadingAsyncOperation.allowSceneActivation = false;
                m_Title.StopShootingStarEmit();
                m_LoadingMeter.SetActive(false);
                var sprites = m_LoadingBg.GetComponentsInChildren<exSprite>();
                // Fades the title out together with the loading background sprites before the
                // story starts.
                yield return StartCoroutine(m_Title.Fadeout(firstPlayTitleFadeoutTime, sprites));
                m_opening.PlayPictureStory();
                while(m_opening.IsPictureStoryPlaying) {
                    yield return null;
                }

                // Closes any dialogs left open so they do not carry over into the game scene.
                _InactiveDialog();

                yield return StartCoroutine(_WaitLoadGameSceneForFirstPlay());
            } else {
                GameController.OpenLogInBonus(false);
                m_LoadingBg.SetActive(true);
                m_opening.SetupFall();
                yield return null;
                Loading.SetActive(true);
                Opening.SetActive(true);
                Singleton<ResourceManager>.I.DownloadVersionDicStart();

                m_Title.PlayBGM();
                m_Title.SetEnabledObject(true);
                yield return new WaitForSeconds(1f);
                if (m_Title != null){
                    m_Title.OpenUI();
                }
                yield return new WaitForSeconds(1f);

                m_LoadingMeter.SetActive(true);
                yield return StartCoroutine(_WaitStartGame());

                _InactiveDialog();

                // Retry loop. On failure it shows the download error dialog, resets the start
                // button and loading UI, clears m_StartGame and waits for another press before
                // trying again.
                while (true) {
                    yield return StartCoroutine(_WaitLoadGameScene());
                    if(m_HasLoadGameSceneSucceed) {
                        break;
                    }
                    UIController.OpenDialog("DialogTextureDownloadError", null);
                    m_Title.RestoreStartButton();
                    m_LoadingMeter.SetActive(false);
                    m_LoadingString.SetActive(false);
                    m_DownloadingString.SetActive(false);
                    m_Title.m_StartGame = false;
                    yield return StartCoroutine(_WaitStartGame());
                }
            }
        } else {
            GameController.OpenLogInBonus(false);
            m_LoadingBg.SetActive(true);
            m_opening.SetupFall();
            yield return null;
            Loading.SetActive(true);
            Opening.SetActive(true);
            Singleton<ResourceManager>.I.DownloadVersionDicStart();

            m_Title.PlayBGM();
            m_Title.SetEnabledObject(true);
            yield return new WaitForSeconds(1f);
            if (m_Title != null){
                m_Title.OpenUI();
            }
            yield return new WaitForSeconds(1f);

            m_LoadingMeter.SetActive(true);
            yield return StartCoroutine(_WaitStartGame());

            _InactiveDialog();

            while (true) {
                yield return StartCoroutine(_WaitLoadGameScene());
                if (m_HasLoadGameSceneSucceed) {
                    break;
                }
                UIController.OpenDialog("DialogTextureDownloadError", null);
                m_Title.RestoreStartButton();
                m_LoadingMeter.SetActive(false);
                m_LoadingString.SetActive(false);
                m_DownloadingString.SetActive(false);
                m_Title.m_StartGame = false;
                yield return StartCoroutine(_WaitStartGame());
            }
        }

        // Holds the camera at its offset pose until the fall animation below releases it.
        startGameBlocked = true;
        if(m_InLineMatching) {
            StartCoroutine(StartGame(m_IsFirstPlay == true ? gameCameraMoveTime : gameCameraMoveTime2, true));
        } else {
            StartCoroutine(StartGame(m_IsFirstPlay == true ? gameCameraMoveTime : gameCameraMoveTime2, false));
        }
        if (!m_IsFirstPlay) {
            var routine = m_Title.Fadeout(secondPlayTitleFadeoutTime, m_LoadingBg.GetComponentsInChildren<exSprite>());
            if (syncSecondFadeout) {
                yield return StartCoroutine(routine);
            } else {
                StartCoroutine(routine);
            }
        }
        // Lets the camera ease start mid-fall. For example, with startMoveCameraPersent 0.8 on a
        // first play, the ease starts once FallingProgress exceeds 0.8. It is released
        // unconditionally after the fall ends.
        m_opening.PlayFall(m_IsFirstPlay);
        while(m_opening.IsFalling) {
            float progress = m_opening.FallingProgress;
            if (progress > (m_IsFirstPlay == true ? startMoveCameraPersent : startMoveCameraPersent2)) {
                startGameBlocked = false;
            }
            yield return null;
        }
        startGameBlocked = false;
    }

    /// <summary>
    /// Sets the meter's vertical scale to per, which runs from 0 to 1, and shows the truncated
    /// percentage; 0.857 shows "85".
    /// </summary>
    private void _UpdateLoadingParsent(float per) {
        m_Meter.scale = new Vector2(1f, per);
        m_LoadingPercentText.SetText(((int)(per * 100)).ToString());
    }

    public void HideLoading2() {
        m_LoadingMeter.SetActive(false);
        m_LoadingString.SetActive(false);
        m_DownloadingString.SetActive(false);
    }
    public void ProgressLoading2(float per) {
        _UpdateLoadingParsent(per);
    }
    private IEnumerator _DownloadTextureData() {
        yield return null;
    }
    /// <summary>
    /// Finishes the first-play async load. The meter runs from 0.85 to 1 as AsyncOperation.progress
    /// runs from 0 to 1; a progress of 0.5 shows Lerp(0.85, 1, 0.5) = 0.925.
    /// </summary>
    private IEnumerator _WaitLoadGameSceneForFirstPlay() {
        if (m_LoadingAsyncOperation == null) { yield break; }
        _UpdateLoadingParsent(END_GET_TEXTURE_AND_STORE_CACHE);

        m_LoadingAsyncOperation.allowSceneActivation = true;
        while (!m_LoadingAsyncOperation.isDone) {
            _UpdateLoadingParsent(Mathf.Lerp(END_GET_TEXTURE_AND_STORE_CACHE, 1.0f, m_LoadingAsyncOperation.progress));
            yield return null;
        }
        _UpdateLoadingParsent(0.99f);

        // Holds at 99% until the server parameters have loaded.
        while (!FunctionCheckState.m_HasServerParamLoaded) { yield return null; }

        // Hides the UI controller for one frame, then shows it again after the loading UI is
        // hidden.
        UIController.sInstance.SetVisible(false);
        yield return null;

        _UpdateLoadingParsent(1.0f);

        m_LoadingMeter.SetActive(false);
        m_LoadingString.SetActive(false);
        m_DownloadingString.SetActive(false);
        UIController.sInstance.SetVisible(true);
        
        m_HasLoadGameSceneSucceed = true;
        yield break;
    }
    /// <summary>
    /// Meter breakpoints: fetching the download list ends at 5%, and downloading and caching end at
    /// 85%.
    /// </summary>
    private const float END_GET_TEXTURE_LIST = 0.05f;
    private const float END_GET_TEXTURE_AND_STORE_CACHE = 0.85f;
    private const float END_LOAD_GAME_SCENE = 1.0f;
    private const float END_LOAD_FIRST_OBJECT_TEXTURE = 1.0f;
    /// <summary>
    /// Later-play load. Only while IS_FIRST_LOADING is 0 does it first fetch the texture list and
    /// download. On any failure it returns without setting m_HasLoadGameSceneSucceed, so
    /// LoadingStart retries.
    /// </summary>
    private IEnumerator _WaitLoadGameScene() {
        if (PlayerPrefs.GetInt(IS_FIRST_LOADING) == 0) {
            bool isFinish = false;
            bool isSuccess = false;
            // The first callback marks success and the second marks failure; both end the wait.
            Singleton<TextureDownloader>.I.GetDownLoadList(() => {
                isFinish = true;
                isSuccess = true;
            }, () => {
                isFinish = true;
            });
            while (!isFinish) {
                yield return null;
            }
            if (!isSuccess) {
                Debug.LogError("Failed method of GetDownLoadList.");
                yield break;
            }
            _UpdateLoadingParsent(END_GET_TEXTURE_LIST);

            Singleton<TextureDownloader>.I.PrePareDownload();
            m_LoadingMeter.SetActive(true);
            // Shows the "loading" label when every texture is already downloaded, otherwise the
            // "downloading" label.
            if (Singleton<TextureDownloader>.I.HasAllTextureDownloaded()) {
                m_LoadingString.SetActive(true);
            } else {
                m_DownloadingString.SetActive(true);
            }
            IEnumerator downloadRoutine = Singleton<TextureDownloader>.I._StartDownload();
            StartCoroutine(downloadRoutine);
            // On a download error the download coroutine is stopped and this routine returns
            // early. IS_FIRST_LOADING stays 0, so the next attempt downloads again.
            while (!Singleton<TextureDownloader>.I.IsDone()) {
                if (Singleton<TextureDownloader>.I.HasErrorOccured()) {
                    StopCoroutine(downloadRoutine);
                    yield break;
                }
                // Maps download progress onto the 5%–85% range; a progress of 0.5 gives 0.45.
                _UpdateLoadingParsent(Mathf.Lerp(END_GET_TEXTURE_LIST, END_GET_TEXTURE_AND_STORE_CACHE, Singleton<TextureDownloader>.I.Progress()));
                yield return null;
            }

            // Marks textures as downloaded so later boots skip the download.
            PlayerPrefs.SetInt(IS_FIRST_LOADING, 1);
        }
        _UpdateLoadingParsent(0.99f);

        // Synchronous additive load. The yield gives the new scene a frame before it is used.
        Application.LoadLevelAdditive("game");
        yield return null;

        while (!FunctionCheckState.m_HasServerParamLoaded) { yield return null; }

        UIController.sInstance.SetVisible(false);
        yield return null;

        _UpdateLoadingParsent(1.0f);

        m_LoadingMeter.SetActive(false);
        m_LoadingString.SetActive(false);
        m_DownloadingString.SetActive(false);
        UIController.sInstance.SetVisible(true);
        
        m_HasLoadGameSceneSucceed = true;

        yield break;
    }

    private void _DestoryTitleObject() {
        if (m_Title != null) {
            Destroy(m_Title.gameObject);
        }
    }

    /// <summary>
    /// Finds the UI and game cameras by name and moves the game camera to its offset pose. It waits
    /// for startGameBlocked to clear, then eases the camera back over the given time. Afterwards it
    /// zooms the UI camera in, enables touch, retargets the background border to the UI camera and
    /// tears down the boot objects.
    /// </summary>
    private IEnumerator StartGame(float time, bool immdiateUIEnable) {
        GameObject uiCamera = GameObject.Find("UICamera");
        GameObject gameCamera = GameObject.Find("GameCamera");
        // The UI camera stays off during the camera ease unless line matching asked for the UI to
        // be enabled immediately.
        if(immdiateUIEnable == false) {
            uiCamera.SetActive(false);
        }

        if (titleCamera != null) {
            Destroy(titleCamera.gameObject);
        }

        var endPosition = gameCamera.transform.position;
        var beginPosition = endPosition + (m_IsFirstPlay == true ? gameCameraMove : gameCameraMove2);

        var endCameraSize = gameCamera.camera.orthographicSize;
        var beginCameraSize = endCameraSize + (m_IsFirstPlay == true ? gameCameraSize : gameCameraSize2);

        var positionEaseFunction = Tween.GetEasingFunctionVector3(cameraPositionEase);
        var sizeEaseFunction = Tween.GetEasingFunction(cameraSizeEase);

        gameCamera.transform.position = beginPosition;
        gameCamera.camera.orthographicSize = beginCameraSize;

        while (startGameBlocked == true) {
            yield return null;
        }

        float t = 0.0f;
        // percent can pass 1 on the last frame; for example, time 2 with frames of 0.7 gives 0.35,
        // 0.7 and 1.05. The assignments after the loop snap the camera to its exact end values.
        while(t < time) {
            t += Time.deltaTime;
            var percent = t / time;
            gameCamera.transform.position = positionEaseFunction(beginPosition, endPosition, percent);
            gameCamera.camera.orthographicSize = sizeEaseFunction(beginCameraSize, endCameraSize, percent);
            yield return null;
        }
        gameCamera.transform.position = endPosition;
        gameCamera.camera.orthographicSize = endCameraSize;

        uiCamera.SetActive(true);

        // Starts the UI camera far wider than its scene size so easeOutElastic zooms it in with
        // overshoot.
        float uiCameraSizeBegin = 150f; // for elastic fade-in animation
        float uiCameraSizeEnd = uiCamera.camera.orthographicSize;
        uiCamera.camera.orthographicSize = uiCameraSizeBegin;

        if(immdiateUIEnable == false) {
            t = 0.0f;
            while(t < uiFadeinTime) {
                // percent is taken before t advances, so the first frame uses 0 and the last frame
                // stays below 1; the assignment after the loop sets the final size.
                float percent = Mathf.Clamp01(t / uiFadeinTime);
                t += Time.deltaTime;
                uiCamera.camera.orthographicSize = Tween.easeOutElastic(uiCameraSizeBegin, uiCameraSizeEnd, percent);
                yield return null;
            }
        }
        uiCamera.camera.orthographicSize = uiCameraSizeEnd;

        TouchController.m_TouchableFlag = true;

        var bg = GameObject.Find("BgParent");
        // The true argument includes inactive children; the first exSpriteBorder found is made to
        // render through the UI camera.
        var bg_spriteBorder  = bg.GetComponentsInChildren<exSpriteBorder>(true);
        bg_spriteBorder[0].renderCamera = uiCamera.camera;
        _DestoryTitleObject();

        QuitBootScene = true;
        _Quit();
    }

    /// <summary>
    /// Destroys the boot-scene objects and this controller's GameObject, and releases the materials
    /// retained in Awake. Destroying the GameObject also stops any coroutines running on this
    /// component.
    /// </summary>
    private void _Quit() {
        Destroy(this.Loading);
        Destroy(this.Opening);

        Destroy(NetWorkIcon);
        Destroy(m_AgreementDialog.gameObject);
        TextureManager.Releases(useMaterials);

        Destroy(this.gameObject);
    }

    private void _InactiveDialog() {
        string[] dialogs = new string[] {
            "DialogAgreement",
            "DialogChargeProtection",
            "DialogConfig",
            "DialogFriend",
            "DialogNetworkError",
            "DialogNetworkNoConnection",
            "DialogOk",
            "DialogSerialInput",
            "DialogWebView"
        };

        // GameObject.Find returns only active objects, so dialogs that were never opened are
        // skipped. DialogBase's static state is reset afterwards.
        foreach (var name in dialogs) {
            GameObject go = GameObject.Find(name);
            if (go == null || !go.activeSelf) { continue; }
            go.SetActive(false);
        }
        DialogBase.ResetStaticValues();
    }

    /// <summary>
    /// Boot Scene touch check
    /// </summary>
    public void CheckTouch() {

        // Casts a ray from openingCamera through the mouse position and acts only when it hits a
        // collider. It then works out a touch phase and dispatches on the hit object's tag.
        Ray ray = openingCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit rayHit;

        if (Physics.Raycast(ray, out rayHit)) {
            TouchPhase touchPhase = TouchPhase.Canceled;
            Vector3 touchPos = Vector3.zero;
            // A real touch uses the first touch's phase and position.
            if (Input.touchCount > 0) {
                touchPhase = Input.GetTouch(0).phase;
                touchPos = Input.GetTouch(0).position;
            } else {
                // Without touches, mouse state is mapped to phases: button-down is Began and
                // records the position; held at that position is Stationary, held elsewhere is
                // Moved, and release is Ended.
                if (Input.GetMouseButtonDown(0)) {
                    touchPhase = TouchPhase.Began;
                    m_PrevInputPosition = Input.mousePosition;
                } else if(m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton(0)) {
                    touchPhase = TouchPhase.Stationary;
                    touchPos = Input.mousePosition;
                } else if(m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0)) {
                    touchPhase = TouchPhase.Moved;
                    touchPos = Input.mousePosition;
                } else if (Input.GetMouseButtonUp(0)) {
                    touchPhase = TouchPhase.Ended;
                }
            }

            // Button and ScrollerButton get the press animation, NonAnimButton does not, and
            // TransparentButton calls its began callback directly. UIObject and other tags do
            // nothing.
            if (touchPhase == TouchPhase.Began) {
                ButtonManager toucheManager = rayHit.transform.GetComponent<ButtonManager>();
                if (Input.touchCount > 0) {
                    m_PrevInputPosition = touchPos;
                }
                switch (rayHit.transform.tag) {
                    case "Button":
                    case "ScrollerButton":
                        if (toucheManager != null) {
                            ButtonCheck(toucheManager, "Began");
                        }
                        break;
                    case "NonAnimButton":
                        if (toucheManager != null) {
                            ButtonCheck(toucheManager, "Began", true);
                        }
                        break;
                    case "TransparentButton":
                        if (toucheManager != null) {
                            toucheManager.OnTouchBeganCallBack();
                        }
                        break;
                    case "UIObject":
                        break;
                }
            } else if (touchPhase == TouchPhase.Ended) {
                // Only Began and Ended are dispatched; Stationary and Moved phases do nothing
                // here. A null manager passed to ButtonCheck is ignored.
                ButtonManager toucheManager = rayHit.transform.GetComponent<ButtonManager>();
                switch (rayHit.transform.tag) {
                    case "Button":
                        if (toucheManager != null) {
                            ButtonCheck(toucheManager, "Ended");
                        }
                        break;
                    case "NonAnimButton":
                        if (toucheManager != null) {
                            ButtonCheck(toucheManager, "Ended", true);
                        }
                        break;
                    case "ScrollerButton":
                        this.ButtonCheck(toucheManager, "Ended");
                        break;
                    case "TransparentButton":
                        if (toucheManager != null) {
                            toucheManager.OnTouchEndCallBack();
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Button check
    /// </summary>
    public void ButtonCheck(ButtonManager button, string touchType, bool nonAnim = false) {
        // Calls the callback that matches touchType only when its method is set, and plays Press
        // or Release unless nonAnim is true. Any other touchType does nothing.
        if (button != null) {
            switch (touchType) {
                case "Began":       // tap
                    if (button.MethodToInvoke != null) {
                        button.OnTouchBeganCallBack();
                    }
                    if (nonAnim == false) {
                        button.StartAnimation("Press");
                    }
                    break;
                case "Moved":       // scrollbar
                    if (button.MethodToMoved != null) {
                        button.OnTouchMoveCallBack();
                    }
                    if (nonAnim == false) {
                        button.StartAnimation("Release");
                    }
                    break;
                case "Ended":       // tap
                    if (button.MethodToEnded != null) {
                        button.OnTouchEndCallBack();
                    }
                    if (nonAnim == false) {
                        button.StartAnimation("Release");
                    }
                    break;
            }
        }
    }

    public void CanInviteSccess() {
       FrindButtonOn();
    }

    public void FrindButtonOn() {
        m_FriendButton.SetActive(true);
    }

    public void FrindButtonOff() {
        m_FriendButton.SetActive(false);
    }

    /// <summary>
    /// Opens the advanced-account dialog, with its encourage flag set, only when the server
    /// recommends it.
    /// </summary>
    public void OpenAdvancedDialogEncourage(RegisterModel result) {
        if (result.isRecommendedAdvancedUser == true) {
            AdvancedDialog.m_EncourageFlag = true;
            UIController.OpenDialog("DialogAdvanced", null);
        }
    }

    /// <summary>
    /// Setting m_StartGame lets _WaitStartGame finish without a button press. m_InLineMatching
    /// makes StartGame enable the UI immediately.
    /// </summary>
    public void GameStartLineMatching(string userId, FriendListDetailModel detail) {
        m_InLineMatching = true;
        m_Title.m_StartGame = true;

        FriendIslandController.MoveIsland(userId, detail);
    }
}
