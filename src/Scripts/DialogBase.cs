/*
 * Base behaviour for dialogs. It opens and closes them through a per-frame state machine in
 * Update, and handles their touch input. PlayOpenAnimation, PlayCloseAnimation and
 * CloseNonAnimation only set a START state. Update then advances the state each frame, but only
 * while DialogManager reports this dialog as forefront, and it waits for the named animation to
 * stop before finishing. Subclasses call CheckTouch every frame. It raycasts from the UI camera,
 * turns touch or mouse input into phases, sends them to ButtonManager components by tag, drags
 * "UIObject" items and scrolls m_ScrollObj. On release it records inertia or a flick page target,
 * which UpdateReverb applies and OverLimitCheck pulls back into range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class DialogBase : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so it holds whichever dialog woke most recently.
    /// </summary>
    public static DialogBase sInstance;
    private bool m_DialogEnable = false;
    private bool m_MoveUIFlag = false;

    /// <summary>
    /// Decay factor applied to the inertia each UpdateReverb call, e.g. 10 → 9 → 8.1.
    /// </summary>
    private float m_ReverbRate = 0.9f;
    private Vector3 m_TargetPos = Vector3.zero;
    private Vector3 m_MoveUIBeganPos;
    private Vector3 m_MoveUITouchNowPos;
    private bool m_IsAutoScrolling = false;
    public GameObject m_LastTouchObj;
    /// <summary>
    /// Used as bit flags: WIDTH and HEIGHT are tested with &amp; so a dialog can scroll on either
    /// or both axes.
    /// </summary>
    public ScrollState m_ScrollState = ScrollState.NULL;
    public GameObject m_ScrollObj;
    /// <summary>
    /// Paging settings; when m_IsFlickEnable is set, a release snaps m_ScrollObj to a page instead
    /// of applying free inertia.
    /// </summary>
    public FlickerParam m_Flick;
    public bool m_TutorialFlag = false;
    /// <summary>
    /// Each material is retained when the dialog starts opening and released at FINISH_CLOSE, so
    /// one Retain and one Release happen per open/close cycle.
    /// </summary>
    public Material[] m_usedMaterial;
    #region ダイアログ開閉関連

    protected DialogBase() {
    }
    /// <summary>
    /// 現在のカメラ
    /// </summary>
    private Camera m_UICamera {
	// Falls back to TitleCamera whenever UICamera.Get() returns null, so touch rays and world
	// conversions still work on screens without a UI camera.
	get {
	    return UICamera.Get() == null ? TitleCamera.Get() : UICamera.Get();
	}
    }

    public static void ResetStaticValues() {
    }

    public bool IsShowing() {
	return DialogManager.I.IsForefront(this);
    }

    /// <summary>
    /// Passed to DialogManager.StartOpenDialog when the dialog enters START_OPEN.
    /// </summary>
    public abstract bool IsMoneyEnable();
    public virtual bool IsPanelStackEnable {
	get {
	    return true;
	}
    }
    /// <summary>
    /// アニメーション再生なしフラグ。
    /// 呼び出されたときにtrueを返せばアニメーションを再生しない
    /// </summary>
    protected virtual bool DontPlayOpenAnimation {
	get {
	    return false;
	}
    }
    /// <summary>
    /// アニメーション再生なしフラグ。
    /// 呼び出されたときにtrueを返せばアニメーションを再生しない
    /// </summary>
    protected virtual bool DontPlayCloseAnimation {
	get {
	    return false;
	}
    }

    /// <summary>
    /// Checks the name last stored by PlayOpenAnimation or PlayCloseAnimation; the CLOSE state
    /// waits on it.
    /// </summary>
    protected virtual bool IsCloseAnimationPlaying {
	get {
	    return animation.IsPlaying( m_NowPlayAnimName );
	}
    }

    protected void Awake() {
	DialogBase.sInstance = this;
    }
    PanelState m_State;

    protected virtual void Start() {
	// Creates a child "CloseButton" whose ButtonManager calls back into this dialog; OnEscape
	// hands it to ButtonReleased so the back key goes down the same path as a button release.
	this.dummyBackKeyButton = new GameObject( "CloseButton" );
	ButtonManager button = this.dummyBackKeyButton.AddComponent<ButtonManager>();
	button.CallBackClass = gameObject;
	this.dummyBackKeyButton.transform.parent = gameObject.transform;
    }
    protected virtual void Update() {
	// A dialog that is not forefront stays frozen in its current state until it becomes forefront
	// again.
	if ( ! DialogManager.I.IsForefront( this ) )
	    return;

	switch( this.m_State )
	{
	    // Global touch is switched off here and switched back on only in FINISH_CLOSE. START_OPEN
	    // runs once and then moves straight to OPEN.
	    case PanelState.START_OPEN:		// 開始
		DialogManager.I.StartOpenDialog( IsMoneyEnable() );
		UIController.CloseShutter( true );
		TouchController.m_TouchableFlag = false;;
		this.StartOpen();
		this.ResetReverb();
		this.SetState( PanelState.OPEN );
		break;

	    case PanelState.OPEN:				// 開いている
		this.Open();
		// Waits until the animation stops; with no Animation component, or when
		// DontPlayOpenAnimation kept it from starting, it advances on the next frame.
		if ( this.animation == null || !this.animation.IsPlaying( this.m_NowPlayAnimName ) ) {
		    SetState( PanelState.FINISH_OPEN );
		}
		break;

	    case PanelState.FINISH_OPEN:			// 開いた
		this.FinishOpen();
		this.SetState( PanelState.OPENED );
		// FINISH_OPEN runs once; OPENED then calls Opened on every forefront frame until a close
		// is requested.
		TutorialController.OnFinishOpenDialog( gameObject.name );
		break;
	    case PanelState.OPENED:				// 開いた
		this.Opened();
		break;
	    case PanelState.START_CLOSE:			// 閉じ開始
		StartClose();
		DialogManager.I.StartCloseDialog();
		this.SetState( PanelState.CLOSE );
		break;
	    case PanelState.CLOSE:				// 閉じている
		this.Close();
		// Same wait as OPEN, but through IsCloseAnimationPlaying so subclasses can extend the
		// check.
		if ( this.animation == null || !IsCloseAnimationPlaying ) {
		    SetState( PanelState.FINISH_CLOSE );
		}
		break;
	    case PanelState.FINISH_CLOSE:			// 閉じた

		// Touch is re-enabled only when no speech is running and ShopDialog.m_BuyExtendShop is not
		// set.
		if ( !SpeechManager.m_SpeechingFlag && !ShopDialog.m_BuyExtendShop ) {
		    TouchController.m_TouchableFlag = true;
		}
		FinishClose();
		DialogManager.I.FinishCloseDialog();
		this._UnloadTexture();
		// The after-close action is cleared after its call. The state stays FINISH_CLOSE, so this
		// branch runs again on any later forefront frame, but the action only runs once.
		if ( this.m_AfterCloseAction != null ) {
		    this.m_AfterCloseAction();
		    this.m_AfterCloseAction = null;
		}
		break;
	}
    }

    /// <summary>
    /// Hooks called from Update; StartOpen, FinishOpen and StartClose run once per cycle, while
    /// Open, Opened and Close run every frame of their state.
    /// </summary>
    protected virtual void StartOpen() { }
    protected virtual void Open() { }
    protected virtual void FinishOpen() { }
    protected virtual void Opened() { }
    protected virtual void StartClose() { }
    protected virtual void Close() { }
    protected virtual void FinishClose() { }
    public virtual void ButtonReleased( ButtonManager iButton ) { }

    public void SetState( PanelState state ) {
	m_State = state;
    }
    public PanelState GetState() {
	return this.m_State;
    }

    public void PlayOpenAnimation( string animationName, DialogBase panel ) {
	// Materials are retained before any branch, so every open path is matched by the release in
	// FINISH_CLOSE.
	this._LoadTexture();
	// A null name, or a panel named "DialogShopOrder", opens through DialogManager.ReplaceOpen
	// without playing an animation; both paths set START_OPEN.
	if ( animationName == null ) {
	    ReplaceOpenWithNoneAnime( panel );
	}
	else if ( panel.name == "DialogShopOrder" ) {
	    ReplaceOpenWithNoneAnime( panel );
	}
	else {
	    this.Open( animationName, panel );
	}
    }

    private void ReplaceOpenWithNoneAnime( DialogBase panel ) {
	DialogManager.I.ReplaceOpen( panel );
	this.SetState( PanelState.START_OPEN );
    }

    private void Open( string animationName, DialogBase panel ) {
	// The name is stored even when DontPlayOpenAnimation skips playback, so the OPEN state checks
	// it and finds it not playing.
	this.m_NowPlayAnimName = animationName;
	if ( !this.DontPlayOpenAnimation ) {
	    animation.Play( m_NowPlayAnimName );
	}
	DialogManager.I.Open( panel );
	this.SetState( PanelState.START_OPEN );
    }

    public void PlayCloseAnimation( string animationName, Action afterAct = null ) {
	// A null afterAct keeps any action stored earlier instead of clearing it.
	if ( afterAct != null ) {
	    this.m_AfterCloseAction = afterAct;
	}
	// With a null name, m_NowPlayAnimName keeps its previous value, so CLOSE waits on that
	// animation if it is still playing.
	if ( animationName != null ) {
	    this.m_NowPlayAnimName = animationName;
	    if ( !DontPlayCloseAnimation ) {
		animation.Play( this.m_NowPlayAnimName );
	    }
	}
	SetState( PanelState.START_CLOSE );
    }

    public void CloseNonAnimation(Action afterAct = null) {
	if ( afterAct != null ) {
	    this.m_AfterCloseAction = afterAct;
	}
	SetState( PanelState.START_CLOSE );
	// Besides starting the close, this hides the shared background; the current animation name is
	// left unchanged.
	BackGroundAnimation.sInstance.SetBg( false );
    }
    #endregion ダイアログ開閉関連


    /// <summary>
    /// 現在の再生しているanimation名。
    /// 閉じアニメーション再生中を検出してダイアログを閉じるのに使う
    /// </summary>
    private string m_NowPlayAnimName;

    private Action m_AfterCloseAction = null;

    private exSpriteBorder uiSpriteBorder;

    /// <summary>
    /// αブレンドにかけるためのタイマー
    /// </summary>
    private float m_AlphaTimer = 0f;

    protected void CheckTouch() {
	// Input, including the Escape check at the end, is ignored while a StartAutoScroll tween is
	// running.
	if ( this.m_IsAutoScrolling )
	    return;

	Ray ray = m_UICamera.ScreenPointToRay( Input.mousePosition );
	RaycastHit hit;

	// Phases are only handled when the ray hits a collider; a release over empty space is never
	// seen.
	if ( Physics.Raycast( ray, out hit ) ) {
	    TouchPhase phase = TouchPhase.Canceled;
	    Vector3 touchPos = Vector3.zero;

	    // A touch takes priority over the mouse. For the mouse, phases are derived by comparing
	    // the cursor with the position stored at press time. Example: press at (100,200); next
	    // frame still at (100,200) gives Stationary; at (105,200) gives Moved, and it stays Moved
	    // even if the cursor then rests there.
	    if ( Input.touchCount > 0 ) {
		phase = Input.GetTouch( 0 ).phase;
		touchPos = Input.GetTouch( 0 ).position;
	    }
	    else if ( Input.GetMouseButtonDown( 0 ) ) {
		phase = TouchPhase.Began;
		this.m_PrevInputPosition = Input.mousePosition;
	    }
	    else if ( this.m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton( 0 ) ) {
		phase = TouchPhase.Stationary;
		touchPos = Input.mousePosition;
	    }
	    else if ( this.m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton( 0 ) ) {
		phase = TouchPhase.Moved;
		touchPos = Input.mousePosition;
	    }
	    else if ( Input.GetMouseButtonUp( 0 ) ) {
		phase = TouchPhase.Ended;
	    }

	    // Press: records the touched object, the start position in world space and the scroll
	    // object's start position, then dispatches by tag and resets every per-gesture counter.
	    if ( phase == TouchPhase.Began ) {	// ボタンが押下
		ButtonManager button = hit.transform.GetComponent<ButtonManager>();
		this.m_LastTouchObj = hit.transform.gameObject;

		if ( Input.touchCount > 0 ) {
		    this.m_PrevInputPosition = touchPos;
		}
		// After the touch branch, m_PrevInputPosition holds the press position for both input
		// types, so one conversion serves both.
		this.m_ScrollTouchBeganPos = this.m_UICamera.ScreenToWorldPoint( this.m_PrevInputPosition );
		if ( this.m_ScrollState != ScrollState.NULL && this.m_ScrollObj != null )
		    this.m_TouchObjBeganPos = m_ScrollObj.transform.localPosition;

		switch( hit.transform.tag ) {
		    case "Button":
		    case "ScrollerButton":
			if ( button != null ) {
			    ButtonCheck( button, "Began" );
			}
			break;
		    case "NonAnimButton":
			if ( button != null ) {
			    ButtonCheck( button, "Began", true );
			}
			break;
		    case "TransparentButton":
			if ( button != null ) {
			    button.OnTouchBeganCallBack();
			}
			break;
		    // Starts a drag of the touched object unless the order tutorial is playing; the drag
		    // is handled by the Moved and Ended branches.
		    case "UIObject":					// ドラッグできるオブジェクト
			if ( !TutorialController.PlayingOrderTutorial() ) {
			    this.m_MoveUIFlag = true;
			    this.m_MoveUIBeganPos = this.m_LastTouchObj.transform.localPosition;
			    this.m_LastTouchObj.animation.Play( "SelectObjectAnimation" );
			    OrderUserItem item = hit.transform.GetComponent<OrderUserItem>();
			    if ( item != null ) {
				item.SetVisiblity( true );
			    }
			}
			break;
		}
		this.m_TouchMoveCount = 0;
		this.m_TouchStayCount = 0;
		this.m_Reverb_X = 0;
		this.m_Reverb_Y = 0;
		this.m_ScrollFlag = false;
		this.m_LongTouchUIObjectTimer = 0f;
		// Seeded at 0.1 so the first automatic add needs more than 0.2 s of holding.
		this.m_LastAddUIObjectTime = 0.1f;
		// Stops any page lerp in UpdateReverb while the finger is down.
		this.ResetFlick();
	    }
	    else if ( phase == TouchPhase.Moved || phase == TouchPhase.Stationary ) {

		// Dragging: the object follows the finger's world offset from the press point, raised by
		// 30 units. While it stays within 100 units of the press point, AddItemSingle fires each
		// time the hold timer passes the last add time plus 0.1. For example, adds happen past 0.2
		// s, then past about 0.31 s if the first add happened at 0.21 s.
		if ( this.m_MoveUIFlag ) {
		    if ( this.m_LastTouchObj.tag != "UIObject" ) {
			this.m_MoveUIFlag = false;
		    }
		    else {
			this.m_MoveUITouchNowPos = this.m_UICamera.ScreenToWorldPoint( touchPos );
			Vector3 posSub = this.m_MoveUITouchNowPos - this.m_ScrollTouchBeganPos;
			float x = posSub.x + this.m_MoveUIBeganPos.x;
			float y = posSub.y + this.m_MoveUIBeganPos.y + 30f;
			if ( this.m_LastTouchObj != null ) {
			    this.m_LongTouchUIObjectTimer += Time.deltaTime;
			    this.m_LastTouchObj.transform.localPosition = new Vector3( x, y, this.m_MoveUIBeganPos.z );
			    if ( Vector3.Distance( this.m_MoveUITouchNowPos, this.m_ScrollTouchBeganPos ) < 100f &&
				this.m_LongTouchUIObjectTimer > ( this.m_LastAddUIObjectTime + 0.1f ) ) {
				OrderUserItem item = this.m_LastTouchObj.GetComponent<OrderUserItem>();
				if ( item != null ) {
				    item.AddItemSingle();
				}
				this.m_LastAddUIObjectTime = this.m_LongTouchUIObjectTimer;
			    }
			}
		    }
		}
		else {
		    ButtonManager button = hit.transform.GetComponent<ButtonManager>();
		    this.m_ScrollTouchNowPos = this.m_UICamera.ScreenToWorldPoint( touchPos );
		    // World-space offset of the finger from the press point, used for both axes of
		    // scrolling.
		    Vector2 posSub = this.m_ScrollTouchNowPos - this.m_ScrollTouchBeganPos;
		    if ( hit.transform.tag == "Scroller" || hit.transform.tag == "ScrollerButton" ) {
			if ( button != null ) {
			    // Sliding from one scroller button onto another plays Release on the old one and
			    // makes the new one current.
			    if ( this.m_LastTouchObj != hit.transform.gameObject ) {
				if ( this.m_LastTouchObj != null ) {
				    ButtonManager lastButton = this.m_LastTouchObj.GetComponent<ButtonManager>();
				    if ( lastButton != null ) {
					lastButton.StartAnimation( "Release" );
				    }
				}
				this.m_LastTouchObj = hit.transform.gameObject;
			    }
			    button.OnTouchMoveCallBack();
			}

			if ( ( this.m_ScrollState & ScrollState.WIDTH ) != ScrollState.NULL && this.m_ScrollObj != null ) {	// ドラッグできるオブジェクトが X方向にスクロールできる
			    // The scroll object follows the finger from where it was at press time.
			    float x = posSub.x + this.m_TouchObjBeganPos.x;
			    this.m_ScrollObj.transform.localPosition = new Vector3( x, this.m_ScrollObj.transform.localPosition.y, this.m_ScrollObj.transform.localPosition.z );
			    if ( this.m_Flick.m_IsFlickEnable ) {
				// Nearest page from the position. Example: page size 640, x = -1000; 1000 % 640 =
				// 360 > 320, so the index is floor(1.5625) + 1 = 2, then clamped to [0,
				// MaxPageNum-1]. Any x ≥ 0 gives page 0.
				if ( x < 0 ) {
				    float sub = Mathf.Abs( x ) % Mathf.Abs( this.m_Flick.m_PageSize );
				    if ( sub > Mathf.Abs( this.m_Flick.m_PageSize ) / 2f ) {
					this.m_Flick.m_PageIndex = Mathf.FloorToInt( Mathf.Abs( x ) / Mathf.Abs( this.m_Flick.m_PageSize ) );
					this.m_Flick.m_PageIndex += 1;
				    }
				    else {
					this.m_Flick.m_PageIndex = Mathf.FloorToInt( Mathf.Abs( x ) / Mathf.Abs( this.m_Flick.m_PageSize ) );
				    }
				    if ( this.m_Flick.m_PageIndex < 0 ) {
					this.m_Flick.m_PageIndex = 0;
				    }
				    if ( this.m_Flick.m_MaxPageNum <= this.m_Flick.m_PageIndex ) {
					this.m_Flick.m_PageIndex = this.m_Flick.m_MaxPageNum - 1;
				    }
				}
				else {
				    this.m_Flick.m_PageIndex = 0;
				}
			    }
			}
			if ( ( this.m_ScrollState & ScrollState.HEIGHT ) != ScrollState.NULL && this.m_ScrollObj != null ) {	// ドラッグできるオブジェクトが Y方向にスクロールできる
			    float y = posSub.y + this.m_TouchObjBeganPos.y;
			    this.m_ScrollObj.transform.localPosition = new Vector3( this.m_ScrollObj.transform.localPosition.x, y, this.m_ScrollObj.transform.localPosition.z );
			}
		    }
		    else {
			// When the finger leaves the pressed object, it is dropped as current. If its button
			// has FocusOutIsReleaseFlag set, it gets a "Moved" check, which plays Release unless
			// it is a NonAnimButton.
			if ( this.m_LastTouchObj != hit.transform.gameObject ) {
			    if ( this.m_LastTouchObj != null ) {
				ButtonManager lastButton = this.m_LastTouchObj.GetComponent<ButtonManager>();
				if ( lastButton != null ) {
				    this.m_LastTouchObj = null;
				    if ( lastButton.FocusOutIsReleaseFlag ) {
					ButtonCheck( lastButton, "Moved", lastButton.tag == "NonAnimButton" );
				    }
				}
			    }
			}
		    }

		    // Counts move frames for the inertia divisor. A frame that moves less than 0.3 adds
		    // 1000 and counts a stay, and the next real move (>1) resets the count to the stay
		    // count. Example: 5 moves, 2 pauses → 2007; next move → 2.
		    this.m_TouchMoveCount++;
		    if ( Vector2.Distance( this.m_ScrollTouchOldNowPos, this.m_ScrollTouchNowPos ) < 0.3f ) {
			this.m_TouchMoveCount += 1000;
			this.m_TouchStayCount += 1;
		    }
		    if ( Vector2.Distance( this.m_ScrollTouchOldNowPos, this.m_ScrollTouchNowPos ) > 1f &&
			this.m_TouchMoveCount > 1000 ) {
			this.m_TouchMoveCount = this.m_TouchStayCount;
		    }

		    // Moving more than 100 world units from the press point marks the gesture as a scroll,
		    // which stops ScrollerButton and TransparentButton from firing on release.
		    if ( Vector2.Distance( this.m_ScrollTouchBeganPos, this.m_ScrollTouchNowPos ) > 100f ) {
			this.m_ScrollFlag = true;
		    }
		    this.m_ScrollTouchOldNowPos = this.m_ScrollTouchNowPos;
		}
	    }
	    else if ( phase == TouchPhase.Ended ) {				// ボタンの押下離し

		// Releasing a dragged item adds one more unit, snaps it back and plays the release
		// animation.
		if ( this.m_MoveUIFlag ) {
		    if ( this.m_LastTouchObj != null ) {
			OrderUserItem item = this.m_LastTouchObj.GetComponent<OrderUserItem>();
			if ( item != null ) {
			    item.AddItemSingle();
			    item.ResetPosition();
			    this.m_LastTouchObj.animation.Play( "ReleaseObjectAnimation" );
			}
		    }
		    this.m_MoveUIFlag = false;
		}
		else {
		    ButtonManager button = hit.transform.GetComponent<ButtonManager>();
		    // Without a scroll, Button and NonAnimButton fire only if the press began on the same
		    // object, while ScrollerButton fires wherever it began. After a scroll, only Button,
		    // NonAnimButton and UIObject are handled.
		    if ( !this.m_ScrollFlag ) {
			switch( hit.transform.tag ) {
			    case "Button":
				if ( button != null && this.m_LastTouchObj != null && this.m_LastTouchObj == hit.transform.gameObject ) {
				    this.m_LastTouchObj = null;
				    ButtonCheck( button, "Ended" );
				}
				break;
			    case "NonAnimButton":
				if ( button != null && this.m_LastTouchObj != null && this.m_LastTouchObj == hit.transform.gameObject ) {
				    this.m_LastTouchObj = null;
				    ButtonCheck( button, "Ended", true );
				}
				break;
			    case "ScrollerButton":
				if ( button != null ) {
				    this.m_LastTouchObj = null;
				    ButtonCheck( button, "Ended" );
				}
				break;
			    case "TransparentButton":
				if ( button != null ) {
				    button.OnTouchEndCallBack();
				}
				break;
			    case "UIObject":
				if ( this.m_LastTouchObj != null ) {
				    OrderUserItem item = this.m_LastTouchObj.GetComponent<OrderUserItem>();
				    if ( item != null ) {
					item.ResetPosition();
				    }
				}
				break;
			}
		    }
		    else {
			switch( hit.transform.tag ) {
			    case "Button":
				if ( button != null && this.m_LastTouchObj != null && this.m_LastTouchObj == hit.transform.gameObject ) {
				    this.m_LastTouchObj = null;
				    ButtonCheck( button, "Ended" );
				}
				break;
			    case "NonAnimButton":
				if ( button != null && this.m_LastTouchObj != null && this.m_LastTouchObj == hit.transform.gameObject ) {
				    this.m_LastTouchObj = null;
				    ButtonCheck( button, "Ended", true );
				}
				break;
			    case "UIObject":
				if ( this.m_LastTouchObj != null ) {
				    OrderUserItem item = this.m_LastTouchObj.GetComponent<OrderUserItem>();
				    if ( item != null ) {
					item.ResetPosition();
				    }
				}
				break;
			}
		    }
		    // Any object still marked as pressed is restored to unit scale.
		    if ( this.m_LastTouchObj != null ) {
			this.m_LastTouchObj.transform.localScale = Vector3.one;
			this.m_LastTouchObj = null;
		    }

		    // A count of zero means no move frame was seen, so neither flick nor inertia is set.
		    if ( this.m_TouchMoveCount != 0 ) {
			if ( this.m_Flick.m_IsFlickEnable ) {
			    // A quick gesture (fewer move frames than m_EnableFlickCount) can turn a page.
			    // Example: page size -640, index 1, x = -800: sub = -800 + 640 = -160, larger than
			    // a travel of 100, so the index becomes 2. Slower gestures just settle on the
			    // nearest page found while moving.
			    if ( this.m_TouchMoveCount < this.m_Flick.m_EnableFlickCount ) {
				float sub = this.m_ScrollObj.transform.localPosition.x - ( this.m_Flick.m_PageIndex * this.m_Flick.m_PageSize );
				if ( sub < 0f && Mathf.Abs( sub ) > this.m_Flick.m_EnableFlickTravel ) {
				    this.m_Flick.m_PageIndex += 1;
				}
				else if ( sub > 0f && Mathf.Abs( sub ) > this.m_Flick.m_EnableFlickTravel ) {
				    this.m_Flick.m_PageIndex -= 1;
				}
				if ( this.m_Flick.m_PageIndex < 0 ) {
				    this.m_Flick.m_PageIndex = 0;
				}
				if ( this.m_Flick.m_MaxPageNum <= this.m_Flick.m_PageIndex ) {
				    this.m_Flick.m_PageIndex = this.m_Flick.m_MaxPageNum - 1;
				}
			    }
			    // Resetting the elapsed time starts UpdateReverb's lerp toward the page.
			    this.m_Flick.m_TargetPos = this.m_Flick.m_PageIndex * this.m_Flick.m_PageSize;
			    this.m_Flick.m_StoreTime = 0f;
			}
			else {
			    // Inertia per frame is the total travel divided by the move count; e.g. 300 units
			    // over 10 frames gives 30 per frame. A pause before release inflates the count and
			    // almost cancels the inertia.
			    this.m_Reverb_X = ( this.m_ScrollTouchNowPos.x - this.m_ScrollTouchBeganPos.x ) / m_TouchMoveCount;
			    this.m_Reverb_Y = ( this.m_ScrollTouchNowPos.y - this.m_ScrollTouchBeganPos.y ) / m_TouchMoveCount;
			}
		    }
		}
	    }
	}
	if ( Input.GetKeyDown( KeyCode.Escape ) ) {
	    this.OnEscape();
	}
    }

    #region タッチ関連

    /// <summary>
    /// スクロールボタンのタッチ前の位置
    /// </summary>
    private Vector3 m_ScrollTouchBeganPos;
    /// <summary>
    /// スクロールボタンの、現在のタッチ位置
    /// </summary>
    private Vector3 m_ScrollTouchNowPos;
    /// <summary>
    /// スクロールボタンの、オブジェクトのタッチ前の位置
    /// </summary>
    private Vector3 m_TouchObjBeganPos;
    /// <summary>
    /// スクロールボタンの、前回のタッチ位置
    /// </summary>
    private Vector3 m_ScrollTouchOldNowPos;
    /// <summary>
    /// 慣性（X方向）
    /// </summary>
    private float m_Reverb_X;
    /// <summary>
    /// 慣性（Y方向）
    /// </summary>
    private float m_Reverb_Y;
    /// <summary>
    /// 慣性計算用の移動回数
    /// </summary>
    private int m_TouchMoveCount;
    /// <summary>
    /// 慣性計算用の同じ位置カウント数
    /// </summary>
    private int m_TouchStayCount;
    /// <summary>
    /// タッチ可能範囲
    /// </summary>
    private float m_Limit;
    /// <summary>
    /// タッチ位置を移動させたかどうか
    /// </summary>
    private bool m_ScrollFlag = false;
    /// <summary>
    /// 背景を表示するかどうか
    /// </summary>
    private bool m_ShowBg = false;
    #endregion タッチ関連

    private Vector3 m_PrevInputPosition;

    /// <summary>
    /// Serializable so the values can be set per dialog in the Inspector. m_PageSize keeps its sign
    /// and page positions are index × size; m_ExcursionTime is the lerp duration in seconds and
    /// m_StoreTime the elapsed part.
    /// </summary>
    [Serializable]
    public class FlickerParam {
	public bool m_IsFlickEnable = false;
	public float m_EnableFlickCount = 10f;
	public float m_EnableFlickTravel = 100f;
	public int m_MaxPageNum = 0;
	public float m_PageSize = 0f;
	public int m_PageIndex = 0;
	public float m_TargetPos = 0f;
	public float m_ExcursionTime = 1f;
	public float m_StoreTime = 0f;
    }

    /// <summary>
    /// Hold time of the current drag and the hold time at the last automatic add.
    /// </summary>
    private float m_LongTouchUIObjectTimer;
    private float m_LastAddUIObjectTime;

    protected void ResetReverb() {
	m_Reverb_X = 0f;
	m_Reverb_Y = 0f;
	return;
    }

    private GameObject dummyBackKeyButton;
    #region ランキング用

    private static Dictionary<string, int> sRankingTable1;
    private static Dictionary<string, int> sRankingTable2;
    private static Dictionary<string, int> sRankingTable3;
    private static Dictionary<string, int> sRankingTable4;
    #endregion


    #region ローカルメソッド

    /// <summary>
    /// ボタンのイベントコールを行います
    /// </summary>
    /// <param name="button"></param>
    /// <param name="touchType"></param>
    public void ButtonCheck( ButtonManager button, string touchType, bool nonAnim = false ) {
	// Each callback runs only if its method is set. Began plays Press, while Moved and Ended play
	// Release unless nonAnim is true; other touch types do nothing.
	if ( button != null ) {
	    switch( touchType ) {
		case "Began":
		    if ( button.MethodToInvoke != null ) {
			button.OnTouchBeganCallBack();
		    }
		    if ( !nonAnim ) {
			button.StartAnimation( "Press" );
		    }
		    break;

		case "Moved":
		    if ( button.MethodToMoved != null ) {
			button.OnTouchMoveCallBack();
		    }
		    if ( !nonAnim ) {
			button.StartAnimation( "Release" );
		    }
		    break;

		case "Ended":
		    if ( button.MethodToEnded != null ) {
			button.OnTouchEndCallBack();
		    }
		    if ( !nonAnim ) {
			button.StartAnimation( "Release" );
		    }
		    break;
		default:
		    break;
	    }
	}
    }
    #endregion

    #region protected

    protected void UpdateReverb() {
	// Flick mode lerps from the current position by elapsed/duration each frame, so it closes in
	// faster than linear and reaches the target once the ratio hits 1.
	if ( this.m_Flick.m_IsFlickEnable ) {
	    if ( this.m_Flick.m_StoreTime < this.m_Flick.m_ExcursionTime ) {
		this.m_Flick.m_StoreTime += Time.deltaTime;
		Vector3 pos = this.m_ScrollObj.transform.localPosition;
		Vector3 startPos = pos;
		Vector3 endPos = new Vector3( this.m_Flick.m_TargetPos, pos.y, pos.z );
		this.m_ScrollObj.transform.localPosition = Vector3.Lerp( startPos, endPos, this.m_Flick.m_StoreTime / this.m_Flick.m_ExcursionTime );
	    }
	}
	else {
	    // Free inertia adds the velocity and decays it by m_ReverbRate; 30 per frame at 0.9
	    // travels about 30 / (1 - 0.9) = 300 units in total.
	    float x = 0f, y = 0f;
	    if ( ( this.m_ScrollState & ScrollState.WIDTH ) != ScrollState.NULL && this.m_ScrollObj != null ) {
		x = this.m_ScrollObj.transform.localPosition.x + this.m_Reverb_X;
		this.m_ScrollObj.transform.localPosition = new Vector3( x, this.m_ScrollObj.transform.localPosition.y, this.m_ScrollObj.transform.localPosition.z );
		this.m_Reverb_X = this.m_Reverb_X * this.m_ReverbRate;
	    }
	    if ( ( this.m_ScrollState & ScrollState.HEIGHT ) != ScrollState.NULL && this.m_ScrollObj != null ) {
		y = this.m_ScrollObj.transform.localPosition.y + this.m_Reverb_Y;
		this.m_ScrollObj.transform.localPosition = new Vector3( this.m_ScrollObj.transform.localPosition.x, y, this.m_ScrollObj.transform.localPosition.z );
		this.m_Reverb_Y = this.m_Reverb_Y * this.m_ReverbRate;
	    }
	}
    }

    protected void ResetFlick() {
	this.m_Flick.m_TargetPos = 0f;
	// MaxValue keeps the flick lerp from running until a release or SetPageIndex sets the time
	// back to 0.
	this.m_Flick.m_StoreTime = float.MaxValue;
    }

    protected int GetPageIndex() {
	if ( this.m_Flick.m_IsFlickEnable ) {
	    // One-based when paging is on; 0 means paging is off.
	    return this.m_Flick.m_PageIndex + 1;
	}
	return 0;
    }
    protected void PrevPage() {
	if ( this.m_Flick.m_IsFlickEnable ) {
	    // Steps the stored index; SetPageIndex clamps it and starts the move.
	    this.m_Flick.m_PageIndex--;
	    this.SetPageIndex( this.m_Flick.m_PageIndex );
	}
    }
    protected void NextPage() {
	if ( this.m_Flick.m_IsFlickEnable ) {
	    this.m_Flick.m_PageIndex++;
	    this.SetPageIndex( this.m_Flick.m_PageIndex );
	}
    }

    /// <summary>
    /// Clamps m_Flick.m_PageIndex to [0, MaxPageNum-1] and starts a lerp to its position; with
    /// MaxPageNum 0 the index ends at -1.
    /// </summary>
    protected void SetPageIndex( int index ) {
	if ( this.m_Flick.m_IsFlickEnable ) {
	    if ( this.m_Flick.m_PageIndex < 0 ) {
		this.m_Flick.m_PageIndex = 0;
	    }
	    if ( this.m_Flick.m_MaxPageNum <= this.m_Flick.m_PageIndex ) {
		this.m_Flick.m_PageIndex = this.m_Flick.m_MaxPageNum - 1;
	    }
	    this.m_Flick.m_TargetPos = this.m_Flick.m_PageIndex * this.m_Flick.m_PageSize;
	    this.m_Flick.m_StoreTime = 0f;
	}
    }

    /// <summary>
    /// リミットを設定する
    /// </summary>
    /// <param name="limit"></param>
    protected void SetLimit( float limit ) {
	// One limit shared by both axes in OverLimitCheck.
	this.m_Limit = limit;
    }

    /// <summary>
    /// Each call pulls an out-of-range scroll object 30% of the way back, so it eases in over
    /// several frames.
    /// </summary>
    protected void OverLimitCheck() {
	if ( this.m_ScrollObj != null ) {
	    Vector3 startPos = this.m_ScrollObj.transform.localPosition;
	    Vector3 endPos = Vector3.zero;
	    float nowX = 0f, nowY = 0f;

	    // The X range is [limit, 0]. Example: x = 100 → 70 → 49 toward 0.
	    if ( ( this.m_ScrollState & ScrollState.WIDTH ) != ScrollState.NULL ) {
		nowX = this.m_Limit;
		if ( this.m_ScrollObj.transform.localPosition.x > 0.1f ) {
		    endPos = new Vector3( 0f, startPos.y, startPos.z );
		    this.m_ScrollObj.transform.localPosition = Vector3.Lerp( startPos, endPos, ( startPos.x < 0.1f ? 1f : 0.3f ) );
		}
		else if ( this.m_ScrollObj.transform.localPosition.x < nowX ) {
		    endPos = new Vector3( nowX, startPos.y, startPos.z );
		    this.m_ScrollObj.transform.localPosition = Vector3.Lerp( startPos, endPos, ( startPos.x > nowX ? 1f : 0.3f ) );
		}
	    }

	    // The Y range is [0, limit]. Example: limit 500, y = 600 → 570.
	    if ( ( this.m_ScrollState & ScrollState.HEIGHT ) != ScrollState.NULL ) {
		nowY = this.m_Limit;
		if ( this.m_ScrollObj.transform.localPosition.y < -0.1f ) {
		    endPos = new Vector3( startPos.x, 0f, startPos.z );
		    this.m_ScrollObj.transform.localPosition = Vector3.Lerp( startPos, endPos, ( startPos.y > -0.1 ? 1f : 0.3f ) );
		}
		else if ( this.m_ScrollObj.transform.localPosition.y > nowY ) {
		    endPos = new Vector3( startPos.x, nowY, startPos.z );
		    this.m_ScrollObj.transform.localPosition = Vector3.Lerp( startPos, endPos, ( startPos.y < nowY ? 1f : 0.3f ) );
		}
	    }
	}
    }

    /// <summary>
    /// クリッピング関連
    /// </summary>
    /// <param name="clipping"></param>
    protected void Clipping( exClipping clipObj, Transform clipping ) {
	// Walks the whole subtree depth-first and registers every exPlane except those whose name
	// starts with "Tutorial". Children of skipped planes are still visited.
	foreach( Transform child in clipping ) {
	    exPlane plane = child.GetComponent<exPlane>();
	    if ( plane != null ) {
		if ( plane.name.IndexOf( "Tutorial" ) != 0 ) {
		    clipObj.AddPlane( plane );
		}
	    }
	    this.Clipping( clipObj, child );
	}
    }


    public void StartAutoScroll( Vector3 targetPos, float offset, Action callback ) {
	// Only a single-axis state starts a tween. It moves the scroll object by the amount that
	// brings the target to the camera position plus offset over one second. Example: target y 300,
	// camera y 0, offset 50 gives a move of -250.
	if ( this.m_ScrollObj != null && this.m_ScrollState != ScrollState.NULL ) {
	    this.m_IsAutoScrolling = true;
	    if ( this.m_ScrollState == ScrollState.HEIGHT ) {
		iTween.MoveBy( this.m_ScrollObj, iTween.Hash(
		    "y", -( targetPos.y - this.m_UICamera.transform.position.y - offset ),
		    "time", 1.0f,
		    "easetype", "easeOutCubic",
		    "oncomplete", "OnCompleteAutoScroll",
		    "oncompletetarget", gameObject,
		    "oncompleteparams", callback
		) );
	    }
	    else if ( this.m_ScrollState == ScrollState.WIDTH ) {
		iTween.MoveBy( this.m_ScrollObj, iTween.Hash(
		    "x", -( targetPos.x - this.m_UICamera.transform.position.x - offset ),
		    "time", 1.0f,
		    "easetype", "easeOutCubic",
		    "oncomplete", "OnCompleteAutoScroll",
		    "oncompletetarget", gameObject,
		    "oncompleteparams", callback
		) );
	    }
	}
    }

    public void OnCompleteAutoScroll( Action callback ) {
	// Clearing the flag lets CheckTouch handle input again before the caller's callback runs.
	this.m_IsAutoScrolling = false;
	if ( callback != null ) {
	    callback();
	}
    }

    /// <summary>
    /// このダイアログでしか使用されないマテリアルはここで確保します
    /// </summary>
    protected void _LoadTexture() {
	foreach( Material m in this.m_usedMaterial ) {
	    TextureManager.Retain( m );
	}
    }
    /// <summary>
    /// このダイアログでしか使用されないマテリアルはここで解放します
    /// </summary>
    protected void _UnloadTexture() {
	foreach( Material m in this.m_usedMaterial ) {
	    TextureManager.Release( m );
	}
    }
    #endregion

    public virtual void OnEscape() {
	// ButtonReleased receives the ButtonManager on the child named "CloseButton" made in Start.
	if ( this.dummyBackKeyButton != null ) {
	    this.ButtonReleased( this.dummyBackKeyButton.GetComponent<ButtonManager>() );
	}
    }
}
