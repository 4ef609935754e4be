/*
 * Drives the game camera from touch and mouse input every frame, reading the shared flags below to
 * pick which handler runs. Update does nothing while the static m_TouchableFlag is false.
 * Otherwise it handles UI dragging, then object moves (by fishing or friend-island mode), then
 * pinch zoom, then one-finger slide panning with inertia. Pinch and slide turn screen points into
 * world points through the touch-assist camera and move the game camera by the difference. Both
 * keep the two cameras' orthographic sizes in step and clamp the position to a zoom-dependent
 * area. After a slide, the leftover velocity in m_Reverb_X/Y decays a little each frame.
 */
using UnityEngine;

public partial class TouchController : MonoBehaviour {
	private const float OFFSET_OF_ZORDER_FOR_MOVING_HITOBJECT = -9f;
	private const int DIAMOND_ONE = 1;
	private const int DIAMOND_SIDE_ONE = 1;
	private const int DIAMOND_FOUR = 4;
	private const int DIAMOND_SIDE_FOUR = 2;
	private const int DIAMOND_NINE = 9;
	private const int DIAMOND_SIDE_NINE = 3;
	private const int DIAMOND_SIXTEEN = 16;
	private const int DIAMOND_SIDE_SIXTEEN = 4;
	/// <summary>
	/// These four values set the pan area: half-width = 80 - 1.6 * orthographicSize and half-height
	/// = 68 - 1.6 * orthographicSize. The offsets shift the upper-right region by (40, 30).
	/// </summary>
	private const float CAMERA_X_LIMIT = 80f;
	private const float CAMERA_Y_LIMIT = 68f;
	private const float CAMERA_X_OFFSET = 40f;
	private const float CAMERA_Y_OFFSET = 30f;

	/// <summary>
	/// Set in Awake; the static setters read it, so they throw if called before any instance has
	/// woken.
	/// </summary>
	public static TouchController sInstance;
	public MapController m_MapController;
	public GameController m_GameController;
	public Camera m_GameCamera;
	public Camera m_UICamera;
	public Camera m_TouchAssistCamera;
	private int m_MapRow;
	private int m_MapCol;
	private float m_SelectPointX;
	private float m_SelectPointY;
	/// <summary>
	/// Slide or Pinch while a gesture is in progress, Ready after a pinch ends; CheckSlide
	/// re-anchors whenever this is not Slide.
	/// </summary>
	private TouchState m_state;
	private ItemList m_HitObjectItem;
	private float m_CameraCenterPos;
	/// <summary>
	/// Finger distance in pixels from the previous pinch step, floored at 1, so each Moved step
	/// zooms only by the change since the last frame.
	/// </summary>
	private float backDist;
	private float downSize;
	private float m_Distance;
	private Vector2 m_SlideTouchBeganPos;
	private Vector2 m_SlideTouchNowPos;
	private Vector2 m_SlideTouchOldNowPos;
	private Vector3 m_CameraTouchBeganPos;
	private Vector3 m_CameraTouchNowPos;
	private Vector3 m_SlideMouseBeganPos;
	private Vector3 m_SlideMouseNowPos;
	private Vector3 m_CameraMouseBeganPos;
	private Vector3 m_CameraMouseNowPos;
	private float m_NowCameraSize;
	private bool m_ScrollFlag;
	private bool m_ObjTouchFlag;
	private bool m_UITouchFlag;
	private bool m_PinchFlag;
	private bool m_SlideFlag;
	/// <summary>
	/// True from the start of a slide until one frame moves more than 1 world unit; if still true
	/// on release, no inertia is applied.
	/// </summary>
	private bool m_OthersTouchFlag;
	private bool m_AlreadyFarmingFlag;
	private bool m_AlreadyAimalCareFlag;
	public GameObject m_GameObj;
	public GameObject m_GrowMeter;
	/// <summary>
	/// Per-frame camera velocity left after a slide, in world units; UpdateReverb adds it and
	/// multiplies it by m_ReverbRate.
	/// </summary>
	private float m_Reverb_X;
	private float m_Reverb_Y;
	public float m_ReverbRate;
	/// <summary>
	/// Frames counted for the slide velocity divisor; each near-still frame adds 1000, so a paused
	/// drag gives almost no fling.
	/// </summary>
	private int m_TouchMoveCount;
	private int m_TouchStayCount;
	private Vector3 m_PrevInputPosition;
	/// <summary>
	/// Static gate read first in Update; while false no touch handling runs at all.
	/// </summary>
	public static bool m_TouchableFlag;
	private bool m_ReverbPositiveFlag_X;
	private bool m_ReverbPositiveFlag_Y;
	private GameObject m_HitObj;
	private GameObject m_OldHitObj;
	private float m_Deltatime;
	private Vector3 m_MoveMouseBeganPos;
	private Vector3 m_MoveMouseNowPos;
	private Vector3 m_MoveTouchBeganPos;
	private Vector3 m_MoveTouchNowsPos;
	private Vector3 m_MoveTouachNowsPos;
	private GameObject m_MovingObjInfo;
	private bool m_MovingModeFlag;
	private bool m_MovingObjFlag;
	private bool m_MoveGameObjectBeganFlag;
	private GameObject m_HitUI;
	private GameObject m_OldHitUI;
	private bool m_MoveUIFlag;
	private Vector3 m_MoveUIMouseBeganPos;
	private Vector3 m_MoveUIMouseNowPos;
	private Vector3 m_MoveUITouchBeganPos;
	private Vector3 m_MoveUITouchNowPos;
	private Vector3 m_MoveUIBeganPos;
	private bool m_MoveUIObjectBeganFlag;
	public GameObject m_SpriteCharaBox;
	public GameObject m_SmoothMovesCharaBox;
	private bool m_CanPutFlag;
	private int m_ChoiceObjectMapId;
	private int m_HitObjOldId;
	private bool m_ObjButtonTouchFlag;
	public exAtlas m_MainAtlas;
	private bool m_PurchaseFlag;
	private bool m_RubyPurchaseFlag;
	private bool m_RubyPurchaseOKFlag;
	private bool m_RubyPurchaseTransmitting;
	private bool m_RepositFlag;
	private bool m_FacilityTouchFlag;
	private GameObject m_FacilityTouchObj;
	private bool m_FruitTouchFlag;
	public GameObject m_UseItemSprite;
	public bool m_IsMoved;
	public bool m_TouchingFlag;
	private float m_OldTransZ;
	public GameObject m_FieldCautionText;
	public GameObject m_UICautionText;
	public GameObject m_Ripple;
	public AssistArrow m_ObjectMoveAssist;
	private bool m_StartHarvest;
	private bool m_SelectOrderCat;
	private bool m_PushDisideButtonFlag;
	private bool m_CareAnimalFlag;
	private GameObject m_LastHitAnimal;
	private bool m_AreaFlag;
	private bool m_AreaTapMoveFlag;
	private GameObject m_AreaObject;
	private bool m_CutTreeFlag;
	public GameObject m_PurchaseParticle;
	public int id;
	private Vector3 beganDistancePos;
	private Vector3 moveDistancePos;
	private Vector3 moveOldDistancePos;
	private Vector3 moveCameraPos;
	private Vector3 beganCameraPos;
	private bool m_SeedsFlag;
	private bool m_IsFlowerBedSeed;
	private Vector3 CapsulePos2;
	private int m_FieldSoundCount;
	/// <summary>
	/// Zoom range for orthographicSize; pinch may overshoot to m_PinchMax + 5 or m_PinchMin - 1
	/// before PinchOverLimitCheck eases it back.
	/// </summary>
	private float m_PinchMax = 14f;
	private float m_PinchMin = 5f;
	/// <summary>
	/// Divisor turning a pixel change in finger spread into a size change: 30 pixels give 1 unit.
	/// </summary>
	private float m_PinchSmooth = 30f;
	private Vector3 CapsulePos1 = Vector3.zero;

	public bool CanPut {
		get { return m_CanPutFlag; }
	}

	public static void ResetStaticValues() {
		m_TouchableFlag = true;
	}

	public GameObject HitObj {
		get { return m_HitObj; }
	}

	public bool Holds {
		get { return m_MoveUIFlag; }
	}

	private void Awake() {
		sInstance = this;
	}

	private void Start() {
		if (!GameController.IsStartBoot()) {
			m_TouchableFlag = true;
		}
	}

	private void Update() {
		bool inFriendIsland = FriendIslandController.In();
		bool fishing = FishingPoint.IsActive;
		if (!m_TouchableFlag) {
			return;
		}
		CheckMoveUIObj();
		// Object dragging is skipped while a UI element is touched or being dragged, so one touch
		// never moves both.
		if (!m_UITouchFlag && !m_MoveUIFlag) {
			if (fishing) {
				CheckMoveGameObjInFishing();
			} else if (inFriendIsland) {
				CheckMoveGameObjInFriendIsland();
			} else {
				CheckMoveGameObj();
			}
		}
		CheckPinch();
		// Easing back into the zoom range waits until the fingers lift, so the overshoot stays
		// visible during the pinch.
		if (!m_PinchFlag) {
			PinchOverLimitCheck();
		}
		// Panning and inertia run only when no object, UI or pinch gesture owns the input.
		if (!m_ObjTouchFlag && !m_UITouchFlag && !m_PinchFlag && !m_MoveUIFlag) {
			CheckSlide();
			UpdateReverb();
		}
		if (!inFriendIsland && m_MoveUIFlag) {
			CheckTouchObj();
		}
	}

	public static void SetPinchVal(float min, float max) {
		sInstance.m_PinchMin = min;
		sInstance.m_PinchMax = max;
	}

	public static void SetCameraCenterPos(float center) {
		sInstance.m_CameraCenterPos = center;
	}

	public void CheckPinch() {
		// Pinch is active with exactly two touches or while Fire2 is held; any other case clears
		// m_PinchFlag and leaves the cameras alone.
		if (Input.touchCount != 2 && !Input.GetButton("Fire2")) {
			m_PinchFlag = false;
			return;
		}
		m_PinchFlag = true;

		TouchPhase phase = TouchPhase.Canceled;
		Vector3 firstPos = Vector3.zero;
		Vector3 secondPos = Vector3.zero;

		if (Input.touchCount > 0) {
			TouchPhase firstPhase = Input.GetTouch(0).phase;
			TouchPhase secondPhase = Input.GetTouch(1).phase;
			// Began outranks Ended, which outranks Moved; if both fingers are stationary the phase
			// stays Canceled and nothing happens this frame.
			if (firstPhase == TouchPhase.Began || secondPhase == TouchPhase.Began) {
				phase = TouchPhase.Began;
			} else if (firstPhase == TouchPhase.Ended || secondPhase == TouchPhase.Ended) {
				phase = TouchPhase.Ended;
			} else if (firstPhase == TouchPhase.Moved || secondPhase == TouchPhase.Moved) {
				phase = TouchPhase.Moved;
			}
			firstPos = Input.GetTouch(0).position;
			secondPos = Input.GetTouch(1).position;
		} else {
			if (Input.GetMouseButtonDown(0)) {
				phase = TouchPhase.Began;
				m_PrevInputPosition = Input.mousePosition;
			} else if (m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0)) {
				phase = TouchPhase.Moved;
			} else if (Input.GetMouseButtonUp(0) || Input.GetButtonUp("Fire2")) {
				phase = TouchPhase.Ended;
			}
			// With a mouse, the pinch runs from screen center to the cursor, so moving the cursor
			// toward the center zooms out.
			firstPos = new Vector3(Screen.width / 2f, Screen.height / 2f);
			secondPos = Input.mousePosition;
		}

		Vector3 screenCenter = new Vector3((firstPos.x + secondPos.x) / 2f, (firstPos.y + secondPos.y) / 2f, 0f);

		switch (phase) {
		case TouchPhase.Began: {
			m_state = TouchState.Pinch;
			// Flooring at 1 keeps later steps finite when both points coincide.
			backDist = Vector2.Distance(firstPos, secondPos);
			if (backDist < 1f) {
				backDist = 1f;
			}
			// World point under the midpoint at the start; panning keeps this point under the
			// fingers as the camera moves.
			beganDistancePos = m_TouchAssistCamera.ScreenToWorldPoint(screenCenter);
			beganCameraPos = m_GameCamera.transform.position;
			if (!m_UITouchFlag) {
				UIController.AllPopUpClose();
				if (m_HitObj != null && !m_MovingModeFlag) {
					Transform focus = m_HitObj.transform.FindChild("Focus");
					if (focus != null) {
						focus.gameObject.SetActive(false);
						UIController.CloseShutter(true);
					}
				}
			}
			break;
		}
		case TouchPhase.Moved: {
			float dist = Vector2.Distance(firstPos, secondPos);
			if (dist < 1f) {
				dist = 1f;
			}
			// Example: fingers close from 300 to 240 px, so step = 60 / 30 = 2 and the target size
			// grows by 2; the half-way lerp applies only 1 this frame.
			float zoomStep = (backDist - dist) / m_PinchSmooth;
			if (zoomStep != 0f) {
				float newSize = m_GameCamera.orthographicSize + zoomStep;
				m_GameCamera.orthographicSize = Mathf.Lerp(m_GameCamera.orthographicSize, newSize, 0.5f);
				m_TouchAssistCamera.orthographicSize = Mathf.Lerp(m_TouchAssistCamera.orthographicSize, newSize, 0.5f);
				// Hard stop: with defaults the size cannot pass 19 or go below 4 (assist camera
				// 3.5) while pinching.
				if (newSize >= m_PinchMax + 5f) {
					m_GameCamera.orthographicSize = m_PinchMax + 5f;
					m_TouchAssistCamera.orthographicSize = m_PinchMax + 5f;
				} else if (m_PinchMin - 1f >= newSize) {
					m_GameCamera.orthographicSize = m_PinchMin - 1f;
					m_TouchAssistCamera.orthographicSize = m_PinchMin - 1.5f;
				}
				backDist = dist;
				m_OldTransZ = zoomStep;
			}

			moveDistancePos = m_TouchAssistCamera.ScreenToWorldPoint(screenCenter);
			// Offset between the starting anchor and the point now under the midpoint; adding it
			// to the starting camera position holds the pinched spot still.
			Vector3 shift = new Vector3(beganDistancePos.x - moveDistancePos.x, beganDistancePos.y - moveDistancePos.y, beganDistancePos.z - moveDistancePos.z);
			Vector3 target = new Vector3(beganCameraPos.x + shift.x, beganCameraPos.y + shift.y, beganCameraPos.z);
			float x = target.x;
			float y = target.y;
			// Same region rules as MoveCameraInBounds, but the early returns here skip only the
			// move and leave the zoom already applied.
			float limitX = CAMERA_X_LIMIT - 1.6f * m_GameCamera.orthographicSize;
			float limitY = CAMERA_Y_LIMIT - 1.6f * m_GameCamera.orthographicSize;

			if (x > 0f && y < 0f) {
				limitY = limitY / (limitX + CAMERA_X_OFFSET) * x - limitY;
				limitX = (limitX + CAMERA_X_OFFSET) / limitY * (y + limitY);
				if (x > limitX + m_CameraCenterPos) {
					x = limitX + m_CameraCenterPos;
				}
				if (y < limitY / 2f) {
					y = limitY / 2f;
				}
				if (y >= 0f) {
					return;
				}
			} else if (x < 0f && y > 0f) {
				limitY = (limitY + CAMERA_Y_OFFSET) * x / limitX + (limitY + CAMERA_Y_OFFSET);
				float ratio = 1f - (y + CAMERA_Y_OFFSET) / (limitY + CAMERA_Y_OFFSET);
				if (ratio <= 0f) {
					limitX = -(CAMERA_X_LIMIT - 1.6f * m_GameCamera.orthographicSize);
				} else {
					limitX = x / ratio;
				}
				if (x < limitX + m_CameraCenterPos) {
					x = limitX + m_CameraCenterPos;
				}
				if (y > (limitY + CAMERA_Y_OFFSET) / 2f) {
					y = (limitY + CAMERA_Y_OFFSET) / 2f;
				}
				if (y <= 0f) {
					return;
				}
			} else if (x > 0f && y > 0f) {
				x = Mathf.Clamp(x, -limitX + CAMERA_X_OFFSET + m_CameraCenterPos, limitX + CAMERA_X_OFFSET + m_CameraCenterPos);
				if (y > CAMERA_Y_OFFSET) {
					y = Mathf.Clamp(y, -limitY / 2f + CAMERA_Y_OFFSET, limitY / 2f + CAMERA_Y_OFFSET);
				}
			} else {
				if (x > limitX + m_CameraCenterPos) {
					x = limitX + m_CameraCenterPos;
				} else if (x < -limitX + m_CameraCenterPos) {
					x = -limitX + m_CameraCenterPos;
				}
				if (y > limitY / 2f) {
					y = limitY / 2f;
				} else if (y < -limitY / 2f) {
					y = -limitY / 2f;
				}
			}
			target = new Vector3(x, y, target.z);
			// Lerping half-way each frame smooths the pan instead of snapping to the target.
			m_GameCamera.transform.position = Vector3.Lerp(m_GameCamera.transform.position, target, 0.5f);

			if (m_MovingObjInfo != null) {
				UIController.MoveObjectMoveAssistButtons(m_MovingObjInfo.transform.position);
			}
			break;
		}
		case TouchPhase.Ended:
			m_state = TouchState.Ready;
			m_PinchFlag = false;
			// Clearing velocity stops a pinch from leaving slide inertia behind.
			m_Reverb_X = 0f;
			m_Reverb_Y = 0f;
			break;
		}
	}

	private void PinchOverLimitCheck() {
		// While the shop experience effect plays, the camera size is left as that effect sets it.
		if (GameCamera.IsPlayingShopExpEffect()) {
			return;
		}
		if (m_GameCamera.orthographicSize < m_PinchMin) {
			// Moves 20% of the remaining gap each frame: size 19 with max 14 becomes 18, then
			// 17.2, approaching 14 without overshoot.
			m_GameCamera.orthographicSize = Mathf.Lerp(m_GameCamera.orthographicSize, m_PinchMin, 0.2f);
			m_TouchAssistCamera.orthographicSize = Mathf.Lerp(m_TouchAssistCamera.orthographicSize, m_PinchMin, 0.2f);
		} else if (m_GameCamera.orthographicSize > m_PinchMax) {
			m_GameCamera.orthographicSize = Mathf.Lerp(m_GameCamera.orthographicSize, m_PinchMax, 0.2f);
			m_TouchAssistCamera.orthographicSize = Mathf.Lerp(m_TouchAssistCamera.orthographicSize, m_PinchMax, 0.2f);
		}
	}

	public void CheckSlide() {
		if (Input.touchCount > 1) {
			return;
		}
		Vector3 touchPos = Vector3.zero;
		Vector3 secondTouchPos = Vector3.zero;
		TouchPhase phase = TouchPhase.Canceled;

		if (Input.touchCount > 0) {
			// Any touch seen while not already sliding counts as Began, so the first frame after a
			// pinch re-anchors instead of jumping.
			phase = m_state != TouchState.Slide ? TouchPhase.Began : Input.GetTouch(0).phase;
			touchPos = Input.GetTouch(0).position;
			if (Input.touchCount == 2) {
				secondTouchPos = Input.GetTouch(1).position;
			}
		} else if (Input.GetMouseButtonDown(0) || m_state != TouchState.Slide) {
			phase = TouchPhase.Began;
		} else if (Input.GetMouseButton(0)) {
			phase = TouchPhase.Moved;
			touchPos = Input.mousePosition;
		} else if (Input.GetMouseButtonUp(0)) {
			phase = TouchPhase.Ended;
		}

		if (phase == TouchPhase.Began) {
			if (Input.touchCount > 0) {
				m_PrevInputPosition = touchPos;
			} else {
				m_PrevInputPosition = Input.mousePosition;
			}
			// Anchors the drag in world space together with the camera position, and resets
			// counters and velocity for the new gesture.
			m_SlideTouchBeganPos = m_TouchAssistCamera.ScreenToWorldPoint(m_PrevInputPosition);
			m_CameraTouchBeganPos = m_GameCamera.transform.position;
			if (!m_UITouchFlag) {
				UIController.AllPopUpClose();
				if (m_HitObj != null) {
					Transform focus = m_HitObj.transform.FindChild("Focus");
					if (focus != null && !m_MovingModeFlag) {
						focus.gameObject.SetActive(false);
					}
				}
			}
			m_OthersTouchFlag = true;
			m_TouchMoveCount = 0;
			m_TouchStayCount = 0;
			m_Reverb_X = 0f;
			m_Reverb_Y = 0f;
			m_state = TouchState.Slide;
		} else if (phase == TouchPhase.Moved) {
			m_SlideTouchNowPos = m_TouchAssistCamera.ScreenToWorldPoint(touchPos);
			Vector2 shift = m_SlideTouchBeganPos - m_SlideTouchNowPos;
			float x = shift.x + m_CameraTouchBeganPos.x;
			float y = shift.y + m_CameraTouchBeganPos.y;
			// When the bounds check rejects the point, the frame is not counted and the previous
			// position is kept.
			if (!MoveCameraInBounds(x, y)) {
				return;
			}
			if (m_MovingObjInfo != null) {
				UIController.MoveObjectMoveAssistButtons(m_MovingObjInfo.transform.position);
			}
			m_TouchMoveCount++;
			// World distance moved since the last frame: under 0.3 counts as still, over 1 counts
			// as a real drag.
			float moved = Vector2.Distance(m_SlideTouchOldNowPos, m_SlideTouchNowPos);
			if (moved < 0.3f) {
				m_TouchMoveCount += 1000;
				m_TouchStayCount++;
			}
			if (moved > 1f) {
				m_OthersTouchFlag = false;
				// A fast frame after a pause swaps the inflated count for the number of still
				// frames, so a quick flick at the end still flings.
				if (m_TouchMoveCount > 1000) {
					m_TouchMoveCount = m_TouchStayCount;
				}
			}
			m_SlideTouchOldNowPos = m_SlideTouchNowPos;
		} else if (phase == TouchPhase.Ended) {
			if (m_TouchMoveCount != 0) {
				// Average movement per counted frame: dragging 6 units over 3 frames gives a
				// velocity of 2 per frame, opposite to the finger direction.
				m_Reverb_X = (m_SlideTouchBeganPos.x - m_SlideTouchNowPos.x) / m_TouchMoveCount;
				m_Reverb_Y = (m_SlideTouchBeganPos.y - m_SlideTouchNowPos.y) / m_TouchMoveCount;
			}
			m_ReverbPositiveFlag_X = m_SlideTouchBeganPos.x - m_SlideTouchNowPos.x > 0f;
			m_ReverbPositiveFlag_Y = m_SlideTouchBeganPos.y - m_SlideTouchNowPos.y > 0f;
			if (m_OthersTouchFlag) {
				m_Reverb_X = 0f;
				m_Reverb_Y = 0f;
			}
		}
	}

	public void UpdateReverb() {
		// Starts from the camera's current local position, so the velocity continues from wherever
		// the slide left the camera.
		float x = m_GameCamera.transform.localPosition.x + m_Reverb_X;
		float y = m_GameCamera.transform.localPosition.y + m_Reverb_Y;
		if (!MoveCameraInBounds(x, y)) {
			return;
		}
		if (m_MovingObjInfo != null) {
			UIController.MoveObjectMoveAssistButtons(m_MovingObjInfo.transform.position);
		}
		// Geometric decay: with a rate of 0.9, a velocity of 2 becomes 1.8, then 1.62. A rejected
		// position returns before this and keeps the velocity unchanged.
		m_Reverb_X *= m_ReverbRate;
		m_Reverb_Y *= m_ReverbRate;
	}

	/// <summary>
	/// Clamps (x, y) to a region that shrinks as the camera zooms out and applies it. It returns
	/// false without moving when a slanted-edge case lands on the wrong side of y = 0. The region
	/// has slanted edges in the lower-right and upper-left quadrants and a box shifted by the
	/// offsets in the upper-right.
	/// </summary>
	private bool MoveCameraInBounds(float x, float y) {
		float limitX = CAMERA_X_LIMIT - 1.6f * m_GameCamera.orthographicSize;
		float limitY = CAMERA_Y_LIMIT - 1.6f * m_GameCamera.orthographicSize;

		if (y < 0f && 0f < x) {
			// Lower-right: the y limit is a line in x and the x limit follows from that y limit,
			// so the allowed edge is diagonal.
			limitY = limitY / (limitX + CAMERA_X_OFFSET) * x - limitY;
			limitX = (limitX + CAMERA_X_OFFSET) / limitY * (y + limitY);
			if (x > limitX + m_CameraCenterPos) {
				x = limitX + m_CameraCenterPos;
			}
			if (y < limitY / 2f) {
				y = limitY / 2f;
			}
			if (y >= 0f) {
				return false;
			}
		} else if (x < 0f && y > 0f) {
			limitY = (limitY + CAMERA_Y_OFFSET) * x / limitX + (limitY + CAMERA_Y_OFFSET);
			float ratio = 1f - (y + CAMERA_Y_OFFSET) / (limitY + CAMERA_Y_OFFSET);
			// A non-positive ratio means y is at or past the slanted top edge, so the full
			// half-width is used instead of dividing by it.
			if (ratio <= 0f) {
				limitX = -(CAMERA_X_LIMIT - 1.6f * m_GameCamera.orthographicSize);
			} else {
				limitX = x / ratio;
			}
			if (x < limitX + m_CameraCenterPos) {
				x = limitX + m_CameraCenterPos;
			}
			if (y > (limitY + CAMERA_Y_OFFSET) / 2f) {
				y = (limitY + CAMERA_Y_OFFSET) / 2f;
			}
			if (y <= 0f) {
				return false;
			}
		} else if (x > 0f && y > 0f) {
			x = Mathf.Clamp(x, -limitX + CAMERA_X_OFFSET + m_CameraCenterPos, limitX + CAMERA_X_OFFSET + m_CameraCenterPos);
			// Here y is clamped only above 30, and x is limited to a band centered 40 to the right
			// of m_CameraCenterPos.
			if (y > CAMERA_Y_OFFSET) {
				y = Mathf.Clamp(y, -limitY / 2f + CAMERA_Y_OFFSET, limitY / 2f + CAMERA_Y_OFFSET);
			}
		} else {
			// Lower-left and points on an axis use a plain box: at size 10, x lies within
			// m_CameraCenterPos ± 64 and y within ±26.
			x = Mathf.Clamp(x, -limitX + m_CameraCenterPos, limitX + m_CameraCenterPos);
			y = Mathf.Clamp(y, -limitY / 2f, limitY / 2f);
		}
		// Depth comes from the camera position saved when the last slide began, so panning never
		// changes z.
		m_GameCamera.transform.position = new Vector3(x, y, m_CameraTouchBeganPos.z);
		return true;
	}
}
