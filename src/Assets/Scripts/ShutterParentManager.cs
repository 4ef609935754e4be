/*
 * Drives a sliding shutter panel in the UI: dragging or tapping its "Grip" slides it along x
 * between its closed position and an open position, and while it is open a child object scrolls
 * with touch, inertia and a pull back at its bounds. Update runs CheckTouch, UpdateReverb and
 * OverLimitCheck only while the state is OPEN. It then runs ShutterCheck, which finishes a
 * released half-dragged slide, and then advances any open or close started by AutoOpen or
 * AutoClose. CheckTouch records the touched object in m_HitObj and the drag start points that the
 * other methods read. OpenShutter and CloseShutter share m_DeltaTime as lerp progress, which must
 * be zero before a new slide starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShutterParentManager : MonoBehaviour {

	public enum ShutterType : int
	{
		NONE = 0,         // 無効値
		NORMAL,           // 通常シャッター
		SPECIAL,          // 特殊シャッター
	};

	public enum ShutterState : int
	{
		NONE = 0,         // 無効値
		OPEN,             // 開いていれば
		CLOSE,            // 閉じていれば
	};

	/// <summary>
	/// Set in Awake to the instance that awoke last; other scripts reach the shutter through it.
	/// </summary>
	public static ShutterParentManager sInstance;
	/// <summary>
	/// Chooses the axis along which drag scrolling, UpdateReverb and OverLimitCheck move
	/// m_ScrollObj; only HEIGHT and WIDTH are acted on.
	/// </summary>
	public ScrollState m_ScrollState = new ScrollState ();
	public GameObject m_ScrollObj = null;	//修理等で使うオブジェクトを一時的に格納する用
	/// <summary>
	/// NONE while a released shutter is sliding to an end, OPEN once OpenShutter has run, CLOSE
	/// after CloseShutter or when it rests at its closed position.
	/// </summary>
	public ShutterState m_ShutterState = new ShutterState();

	/// <summary>
	/// Object hit when the current touch began, or the Grip picked up mid-drag; it is null between
	/// touches, which stops dragging and item info.
	/// </summary>
	public GameObject m_HitObj = null;

	Camera m_UICamera;                    // UIカメラ
	/// <summary>
	/// Closed position, read from localPosition in Start; the shutter's x is clamped between this
	/// and m_ShutterOpenXPos.
	/// </summary>
	Vector3 m_DefaultShutterPosition;     // デフォルト位置
	Vector3 m_FirstShutterPosition;       // 離したときの位置
	Vector3 m_DefaultMousePosition;       // 基準位置
	Vector3 m_NowMousePosition;
	/// <summary>
	/// True from the moment a Grip touch is seen until the shutter rests at either end after
	/// release.
	/// </summary>
	bool m_MovingFlag = false;            // 動いてるかどうか
	/// <summary>
	/// Start point of the OpenShutter and CloseShutter lerps: where the user let go, or the far end
	/// for automatic moves.
	/// </summary>
	Vector3 m_ReleasePosition;            // 離したときの位置
	Vector3 m_TabReleasePosition;         // 離したときの位置

	float m_GoalPos;                      // 終着点
	float m_TabGoalPos;                   // 終着点

	float m_LastMouseX;                   // 最後のスワイプ位置

	/// <summary>
	/// Progress of the current open or close lerp; it grows three times faster than real time, so a
	/// full slide takes about a third of a second.
	/// </summary>
	float m_DeltaTime = 0.0f;

	/// <summary>
	/// UpdateReverb multiplies the inertia speed by this each frame, so a speed of 30 becomes 27,
	/// then 24.3, adding about 300 units in total.
	/// </summary>
	float m_ReverbRate = 0.9f;  //慣性の効き
	/// <summary>
	/// Set to m_ShutterNormalLimitMax in Start and again by SwitchShutterType.
	/// </summary>
	float m_ShutterOpenXPos;			//開いた時の位置 Config等で変更する可能性がある

	//ノーマルのシャッターリミット x限界位置  y限界位置
	float m_ShutterNormalLimitMax;
	float m_ShutterNormalLimitMin;

	//イベント商品などのシャッターリミット x限界位置  y限界位置
	float m_ShutterSpecialLimitMax;
	float m_ShutterSpecialLimitMin;

	/// <summary>
	/// Shutter x when the grip drag began; it is added to the drag offset so the shutter follows
	/// the finger from where it was.
	/// </summary>
	float m_ShutterBeganPosX;

	/// <summary>
	/// Mouse position at the last button press; later mouse frames count as Stationary while the
	/// pointer is still there and as Moved otherwise.
	/// </summary>
	Vector3 m_PrevInputPosition = new Vector3();
	Vector3 m_ScrollTouchBeganPos;
	Vector3 m_ScrollTouchNowPos;
	Vector3 m_TouchObjBeganPos;
	Vector3 m_ScrollTouchOldNowPos;

	/// <summary>
	/// Inertia speeds in world units per frame, set on release and decayed by UpdateReverb.
	/// </summary>
	float m_Reverb_X;
	float m_Reverb_Y;

	/// <summary>
	/// Frames of movement in the current drag, with 1000 added for each near-still frame, so a drag
	/// that ends in a pause yields almost no inertia.
	/// </summary>
	int m_TouchMoveCount;
	int m_TouchStayCount;
	/// <summary>
	/// Far scroll bound set through SetLimit; OverLimitCheck pulls m_ScrollObj back when it passes
	/// this.
	/// </summary>
	float m_Limit;

	/// <summary>
	/// True once the finger has strayed more than 5 world units from the press point; a release
	/// then does not count as a tap on the Grip.
	/// </summary>
	bool m_ScrollFlag;

	/// <summary>
	/// When false, ShutterCheck is skipped, so a released shutter is not slid to an end.
	/// </summary>
	bool m_PermitSlide = true;

	float m_ScrollLimitTop;

	/// <summary>
	/// Set by AutoOpen and AutoClose and cleared by Update when the lerp completes; Update acts on
	/// only one of them per frame, open first.
	/// </summary>
	bool m_OpenAuto;
	bool m_CloseAuto;
	/// <summary>
	/// Slide permission to apply when an automatic move finishes; grip dragging and grip taps also
	/// require it.
	/// </summary>
	bool m_AfterPermit = false;

	public bool m_Touchable = true;


	public GameObject m_NormalShutter;
	public GameObject m_NormalScrolleObj;

	Vector3 m_ShutterItemBeganPos = new Vector3();
	Vector3 m_MoveUITouchNowPos = new Vector3();
	Vector3 m_MoveUIBeganPos = new Vector3();

	GameObject m_ShutterItemParent;

	bool m_PermitHeightScroll = false;
	bool m_PermitWidthScroll = false;

	public exAtlas					m_MainAtlas;
	public Transform				m_ItemInformation;
	public Transform[]				m_SortFrames;

	public exSpriteBorder			m_WakuBorder;
	public BoxCollider				m_ClipCollider;

	
	
	/// <summary>
	/// Registers the singleton in Awake, which runs before any Start, so other scripts can use
	/// sInstance in their Start.
	/// </summary>
	void Awake()
	{
		sInstance = this;
	}

	// Use this for initialization
	void Start ()
	{
		// Caches the UI camera and the closed position, derives both open limits from it (600 and
		// 300 units to the right), and fits the frame to the screen height.
		m_UICamera = TouchController.sInstance.m_UICamera;
		m_DefaultShutterPosition = transform.localPosition;
		m_ShutterNormalLimitMax = m_DefaultShutterPosition.x + 600.0f;
		m_ShutterSpecialLimitMax = m_DefaultShutterPosition.x + 300.0f;
		m_ShutterOpenXPos = m_ShutterNormalLimitMax;
		m_ScrollObj = m_NormalScrolleObj;

		// With orthographicSize 400, yPos is 550, so the border is 550 tall and the inner shutter
		// moves by 550 - 580 = -30.
		float yPos = m_UICamera.orthographicSize * 1.5f - 50;
		m_WakuBorder.height = yPos;
		ShutterNormalManager.sInstance.transform.localPosition += new Vector3(0, yPos - 580, 0);

		// Growing the size by diffY while shifting the center down by half of it keeps the
		// collider's top edge fixed and extends only its bottom.
		float diffY = yPos / 1.5f - m_ClipCollider.transform.localPosition.y;
		m_ClipCollider.center += new Vector3 (0, -(diffY / 2), 0);
		m_ClipCollider.size += new Vector3 (0, diffY, 0);
	}

	// Update is called once per frame
	void Update ()
	{
		// Touch handling, inertia and the pull back at the bounds run only while the shutter is
		// open.
		if (m_ShutterState == ShutterState.OPEN) {
			// メッセージの更新処理
			CheckTouch();

			UpdateReverb();
			OverLimitCheck();
		}

		if (m_PermitSlide)
		{
			ShutterCheck();
		}

		if (m_OpenAuto)
		{
			OpenShutter();
			// Once progress reaches 1 the shutter sits at the open position; the scroll content is
			// then put at its top bound and the stored permission applied.
			if(m_DeltaTime >= 1.0f)
			{
				m_OpenAuto = false;
				m_DeltaTime = 0.0f;
				m_ScrollObj.transform.localPosition = new Vector3(m_ScrollObj.transform.localPosition.x, m_ScrollLimitTop, m_ScrollObj.transform.localPosition.z);

				SetSlideParam(m_AfterPermit);
			}
		}
		else if (m_CloseAuto)
		{
			CloseShutter();
			if(m_DeltaTime >= 1.0f)
			{
				m_CloseAuto = false;
				m_DeltaTime = 0.0f;

				// Global touch is turned back on only if no dialog is in front.
				if (Singleton<DialogManager>.I.ForefrontPanel == null)
					TouchController.m_TouchableFlag = true;

				SetSlideParam(m_AfterPermit);
				ShutterNormalManager.sInstance.m_SortItems = null;		//シャッターを閉じるたびにアイテムをReLoadする
				ShutterNormalManager.sInstance.SetInnerShutter(null,null);
			}
		}
	}


	/// <summary>
	/// Dispatches button releases by name; only "Config" does anything.
	/// </summary>
	public void ButtonReleased( ButtonManager iButton )
	{
		switch( iButton.name )
		{
			case "Config": UIController.OpenDialog( "DialogConfig", null ); break; //コンフィグの起動
			default:
				break;
		}
	}


	/// <summary>
	/// Turns the current touch, or the mouse when there is no touch, into one TouchPhase and acts
	/// on it. The hit branch starts, scrolls, drags and ends touches, while the miss branch only
	/// carries on a drag that already holds m_HitObj. The ray is cast from the mouse position even
	/// for touch input.
	/// </summary>
	void CheckTouch()
	{
		Ray ray = m_UICamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit))
		{
			TouchPhase touchPhase = TouchPhase.Canceled;

			//タッチ位置の確認
			Vector3 pos = Vector3.zero;

			// For mouse input, pos stays zero on Began, and any later held frame where the pointer
			// differs from the press point is Moved.
			if (Input.touchCount > 0)
			{
				touchPhase = Input.GetTouch(0).phase;
				pos = Input.GetTouch(0).position;
			}
			else if (Input.GetMouseButtonDown(0))
			{
				touchPhase = TouchPhase.Began;
				m_PrevInputPosition = Input.mousePosition;
			}
			else if ((m_PrevInputPosition == Input.mousePosition) && Input.GetMouseButton(0))
			{
				touchPhase = TouchPhase.Stationary;
				pos = Input.mousePosition;
			}
			else if ((m_PrevInputPosition != Input.mousePosition) && Input.GetMouseButton(0))
			{
				touchPhase = TouchPhase.Moved;
				pos = Input.mousePosition;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				touchPhase = TouchPhase.Ended;
			}



			//PhraseOnTouchBegan
			if ( touchPhase == TouchPhase.Began )
			{
				// Began stores every start point that Moved frames measure from: the press point
				// in world space, the scroll object's position, the shutter x and the hit object's
				// position; it also clears the counters and inertia.
				m_HitObj = hit.transform.gameObject;
				ButtonManager pressButton = hit.transform.GetComponent<ButtonManager>();

				// For touch input, pos holds the press point; for mouse input it was stored above.
				if (Input.touchCount > 0)
				{
					m_PrevInputPosition = pos;
				}

				m_ScrollTouchBeganPos = m_UICamera.ScreenToWorldPoint(m_PrevInputPosition);
				m_TouchObjBeganPos = m_ScrollObj.transform.localPosition;
				m_ShutterBeganPosX = transform.localPosition.x;

				switch (m_HitObj.transform.tag) 
				{
				case "Button":
				case "ScrollerButton":
					if (pressButton != null )
					{
					}
					break;
				// Only TransparentButton gets its began callback at press; Button and
				// ScrollerButton get none here.
				case "TransparentButton":
					if (pressButton != null )
					{
						pressButton.OnTouchBeganCallBack();
					}
					break;
				default:
					break;
				}

				m_MoveUIBeganPos = m_HitObj.transform.localPosition;
				m_PermitHeightScroll = true;
				m_PermitWidthScroll = false;
				m_TouchMoveCount = 0;
				m_TouchStayCount = 0;
				m_Reverb_X = 0.0f;
				m_Reverb_Y = 0.0f;

				m_ScrollFlag = false;

				SetItemInfo(false);
			}
			else if (touchPhase == TouchPhase.Stationary)
			{
				//Ｗモーダル対策で↓の判定を追加
				if(m_HitObj != null)
				{
					// Shows item info for a held box; a hit object without ShutterNormalBoxManager
					// passes null, and nothing is shown.
					SetItemInfo(true, m_HitObj.GetComponent<ShutterNormalBoxManager>());
				}
			}
			//PhraseOnTouchMoved
			else if ( touchPhase == TouchPhase.Moved )
			{
				if (m_HitObj != null)
				{
					ButtonManager moveButton = m_HitObj.transform.GetComponent<ButtonManager>();
					
					
					
					m_ScrollTouchNowPos = m_UICamera.ScreenToWorldPoint(pos);
					// tempNow and diff both measure the drag offset from the press point.
					Vector2 tempNow = m_ScrollTouchNowPos - m_ScrollTouchBeganPos;
					
					m_MoveUITouchNowPos = m_UICamera.ScreenToWorldPoint(pos);
					Vector3 diff = m_MoveUITouchNowPos - m_ScrollTouchBeganPos;
					
					// Target position for the hit object itself: its start position plus the drag
					// offset.
					float xPoint = diff.x + m_MoveUIBeganPos.x;
					float yPoint = diff.y + m_MoveUIBeganPos.y;
					
					//こっちに入ると スクロール
					if (m_HitObj.transform.tag == "Scroller" || m_HitObj.transform.tag == "ScrollerButton"
					    || m_HitObj.transform.tag == "ShutterItem" || (m_HitObj.transform.tag == "UIObject" && m_PermitHeightScroll))
					{
						if (moveButton != null )
						{
							// If the pointer has slid onto another collider, the old object gets
							// its end callback and the new one becomes m_HitObj.
							if (m_HitObj != ((GameObject)hit.transform.gameObject))
							{
								if (m_HitObj != null)
								{
									ButtonManager endButton = m_HitObj.GetComponent<ButtonManager>();
									if (endButton != null)
									{
										endButton.OnTouchEndCallBack();
									}
								}
								m_HitObj = hit.transform.gameObject;
							}
							
							moveButton.OnTouchMoveCallBack();      // ムーブイベントの呼び出し
						}

						//Ｗモーダル対策で↓の判定を追加
						if(m_HitObj != null)
						{
							SetItemInfo(true, m_HitObj.GetComponent<ShutterNormalBoxManager>());
						}

						// Height scrolling moves the content by the vertical drag only: a start y
						// of 100 and a 40-unit upward drag put it at 140.
						if(m_ScrollState == ScrollState.HEIGHT)
						{
							yPoint = tempNow.y + m_TouchObjBeganPos.y;

							m_ScrollObj.transform.localPosition = new Vector3 (m_ScrollObj.transform.localPosition.x, yPoint, m_ScrollObj.transform.localPosition.z);
						}
					}
					else
					{
						switch (m_HitObj.transform.name)
						{
						case "Grip":
							// The Grip moves the whole shutter: the grip's start x plus the drag
							// plus the shutter's start x, clamped between closed and open; with
							// closed 0, open 600, grip at 0 and a 700 drag, x is 600.
							if (m_AfterPermit)
							{
								xPoint += m_ShutterBeganPosX;

								// 引っ張った時の処理
								if (xPoint < m_DefaultShutterPosition.x)
								{
									xPoint = m_DefaultShutterPosition.x;
								}
								else if (xPoint > m_ShutterOpenXPos)
								{
									xPoint = m_ShutterOpenXPos;
								}
								
								transform.localPosition = new Vector3(xPoint, m_DefaultShutterPosition.y, m_DefaultShutterPosition.z);
							}
							break;
							
						default:
							break;
						}
					}

					m_TouchMoveCount++;

					// With 5 moving frames and then one still frame the count is 1006, so a
					// 300-unit drag released then gets an inertia of about 0.3 per frame.
					if (Vector2.Distance(m_ScrollTouchOldNowPos, m_ScrollTouchNowPos) < 0.3f)
					{
						m_TouchMoveCount += 1000;
						m_TouchStayCount++;
					}
					
					// When movement picks up again after a pause, the count falls back to the
					// number of still frames, so inertia comes mostly from the new motion.
					if (Vector2.Distance(m_ScrollTouchOldNowPos, m_ScrollTouchNowPos) > 1.0f && m_TouchMoveCount > 1000 )
					{
						m_TouchMoveCount = m_TouchStayCount;
					}
					
					if (Vector2.Distance(m_ScrollTouchBeganPos, m_ScrollTouchNowPos) > 5.0f)
					{
						m_ScrollFlag = true;
					}

					m_ScrollTouchOldNowPos = m_ScrollTouchNowPos;
				}
				else if (hit.transform != null && hit.transform.name == "Grip")
				{
					// Reached when a move has no hit object but the pointer is over the Grip; the
					// grip drag starts here with its own start points.
					m_HitObj = hit.transform.gameObject;
					m_ShutterBeganPosX = transform.localPosition.x;
					m_MoveUIBeganPos = m_HitObj.transform.localPosition;
					m_ScrollTouchBeganPos = m_UICamera.ScreenToWorldPoint(pos);
				}
			}
			
			//PhraseOnTouchEnded
			else if ( touchPhase == TouchPhase.Ended )
			{
				// Releasing ends UI touch and height scrolling for every object.
				TouchController.sInstance.SetUITouch(false);
				m_PermitHeightScroll = false;
				m_PermitWidthScroll = false;
				
				if (m_ShutterItemParent != null)
				{
					m_ShutterItemParent = null;
				}
				
				// A release counts as a Grip tap only if the drag stayed within 5 units; a tap at
				// the closed end opens the normal shutter and one at the open end closes it.
				// Positions in between are left to ShutterCheck.
				if (m_ScrollFlag == false && m_AfterPermit) 
				{
					if ((m_HitObj != null && m_HitObj.name == "Grip") || (hit.transform != null && hit.transform.name == "Grip"))
					{
						if (transform.localPosition.x == m_DefaultShutterPosition.x)
						{
							AutoOpen (true,ShutterType.NORMAL,null,null);
						}
						else if(transform.localPosition.x == m_ShutterOpenXPos)
						{
							AutoClose (true);
						}
					}
				}

				// Inertia is the average displacement per frame: 300 units over 10 frames gives
				// 30. The nonzero count check keeps the division away from zero.
				if (m_TouchMoveCount != 0 && m_HitObj != null
				    && (m_HitObj.tag == "Scroller" || m_HitObj.tag == "UIObject" || m_HitObj.tag == "ShutterItem"))
				{
					m_Reverb_X = (m_ScrollTouchNowPos.x - m_ScrollTouchBeganPos.x) / m_TouchMoveCount;
					m_Reverb_Y = (m_ScrollTouchNowPos.y - m_ScrollTouchBeganPos.y) / m_TouchMoveCount;
				}


				//TouchEnd時に何かしら触ったオブジェクトがあった場合にはすべて説明文を消す
				if(m_HitObj != null)
					SetItemInfo(false);

				// Clearing the hit object ends the touch; the next Began must set it again.
				m_HitObj = null;
			}
		}
		else
		{
			// With no collider under the pointer, only a touch that already holds m_HitObj is
			// processed, so a finger that slides off the Grip keeps dragging the shutter.
			if (m_HitObj != null)
			{	//"UIObjectフラグ"の入ってるオブジェクトにはタッチ判定が無いから、ここに入ると"UIObject"は移動しない(以前はこの後UIObjectで個別対応をしていた）
				TouchPhase touchPhase = TouchPhase.Canceled;
				
				//タッチ位置の確認
				Vector3 pos = Vector3.zero;
				
				if (Input.touchCount > 0)
				{
					touchPhase = Input.GetTouch(0).phase;
					pos = Input.GetTouch(0).position;
				}
				else if (Input.GetMouseButtonDown(0))
				{
					touchPhase = TouchPhase.Began;
					m_PrevInputPosition = Input.mousePosition;
				}
				else if ((m_PrevInputPosition == Input.mousePosition) && Input.GetMouseButton(0))
				{
					touchPhase = TouchPhase.Stationary;
					pos = Input.mousePosition;
				}
				else if ((m_PrevInputPosition != Input.mousePosition) && Input.GetMouseButton(0))
				{
					touchPhase = TouchPhase.Moved;
					pos = Input.mousePosition;
				}
				else if (Input.GetMouseButtonUp(0))
				{
					touchPhase = TouchPhase.Ended;
				}


				if ( touchPhase == TouchPhase.Began )
				{
					m_ShutterBeganPosX = transform.localPosition.x;
					SetItemInfo(false);
				}
				//PhraseOnTouchMoved
				else if ( touchPhase == TouchPhase.Moved || touchPhase == TouchPhase.Stationary )
				{
					m_MoveUITouchNowPos = m_UICamera.ScreenToWorldPoint(pos);
					Vector3 diff = m_MoveUITouchNowPos - m_ScrollTouchBeganPos;
					
					float xPoint = diff.x + m_MoveUIBeganPos.x;				
					// The 30-unit y offset does not affect the Grip, which uses only xPoint.
					float yPoint = diff.y + m_MoveUIBeganPos.y + 30.0f;
					

					if(m_HitObj != null)
					{
						switch (m_HitObj.transform.name)
						{
						case "Grip":
							if (m_AfterPermit)
							{
								xPoint += m_ShutterBeganPosX;
								
								// 引っ張った時の処理
								if (xPoint < m_DefaultShutterPosition.x)
								{
									xPoint = m_DefaultShutterPosition.x;
								}
								else if (xPoint > m_ShutterOpenXPos)
								{
									xPoint = m_ShutterOpenXPos;
								}
								
								transform.localPosition = new Vector3(xPoint, m_DefaultShutterPosition.y, m_DefaultShutterPosition.z);
							}
							break;
							
						default:
							break;
						}

					}

				}
				//PhraseOnTouchEnded
				else if ( touchPhase == TouchPhase.Ended )
				{
					// Ending off-collider hides item info directly instead of going through
					// SetItemInfo.
					m_ItemInformation.gameObject.SetActive(false);

					m_PermitHeightScroll = false;
					m_PermitWidthScroll = false;
					
					m_HitObj = null;
				}
			}
			else
			{	//タッチがなくて、ドラッグしてない時

			}
			
			if (m_ShutterItemParent != null)
			{
				m_ShutterItemParent = null;
			}
		}

	}

	// 慣性の更新
	protected void UpdateReverb()
	{
		// Moves the scroll object by the inertia speed along its axis and then decays that speed;
		// after Began the speed is zero, so nothing drifts while the finger is down.
		float x = 0.0f;
		float y = 0.0f;
		
		if(m_ScrollState == ScrollState.WIDTH)
		{
			x = m_ScrollObj.transform.localPosition.x + m_Reverb_X;
			
			m_ScrollObj.transform.localPosition = new Vector3(x, m_ScrollObj.transform.localPosition.y, m_ScrollObj.transform.localPosition.z);
			
			m_Reverb_X *= m_ReverbRate;
		}
		else if(m_ScrollState == ScrollState.HEIGHT)
		{
			y = m_ScrollObj.transform.localPosition.y + m_Reverb_Y;
			
			m_ScrollObj.transform.localPosition = new Vector3(m_ScrollObj.transform.localPosition.x, y, m_ScrollObj.transform.localPosition.z);
			
			m_Reverb_Y *= m_ReverbRate;
		}
	}

	public void SetLimit( float limit )
	{
		// ShutterSpecialManager passes 200 * (item count - 4) here.
		m_Limit = limit;
	}
	
	// 限界チェック
	protected void OverLimitCheck()
	{
		// Pulls the scroll object back inside its bounds by closing 30% of the gap each frame: a y
		// 100 past m_Limit is 70 past on the next frame, then 49.
		Vector3 currentPos = m_ScrollObj.transform.localPosition;
		Vector3 goal = Vector3.zero;

		float limitLeftUP = 0.0f;
		float limitRightDown = 0.0f;
		
		if (m_ScrollState == ScrollState.WIDTH)
		{
			// Width scrolling is kept between m_Limit and 0.
			limitRightDown = m_Limit;
			if (m_ScrollObj.transform.localPosition.x > 0.1f)
			{
				goal = new Vector3(0.0f, currentPos.y, currentPos.z);
				m_ScrollObj.transform.localPosition = Vector3.Lerp(currentPos , goal, currentPos.x < 0.1f ? 1.0f : 0.3f);
			}
			else if (m_ScrollObj.transform.localPosition.x < limitRightDown)
			{
				goal = new Vector3(limitRightDown, currentPos.y, currentPos.z);
				m_ScrollObj.transform.localPosition = Vector3.Lerp(currentPos , goal, currentPos.x > limitRightDown ? 1.0f : 0.3f);
			}
		}
		else if (m_ScrollState == ScrollState.HEIGHT)
		{
			// Height scrolling is kept between m_ScrollLimitTop, the lower y bound, and m_Limit.
			limitLeftUP = m_ScrollLimitTop;							//最大から現在のリミットまで
			limitRightDown = m_Limit;
			if (m_ScrollObj.transform.localPosition.y < limitLeftUP)
			{
				goal = new Vector3(currentPos.x, limitLeftUP, currentPos.z);
				m_ScrollObj.transform.localPosition = Vector3.Lerp(currentPos , goal, currentPos.y > limitLeftUP ? 1.0f : 0.3f);
			}
			else if (m_ScrollObj.transform.localPosition.y > limitRightDown)
			{
				goal = new Vector3(currentPos.x, limitRightDown, currentPos.z);
				m_ScrollObj.transform.localPosition = Vector3.Lerp(currentPos , goal, currentPos.y < limitRightDown ? 1.0f : 0.3f);
			}
		}
	}
	/// <summary>
	/// Sends a touch stage named by touchType to the button: each stage calls its callback only if
	/// one is set, then plays "Press" on Began and "Release" otherwise. A null button or an unknown
	/// stage does nothing.
	/// </summary>
	public void ButtonCheck( ButtonManager button, string touchType )
	{
		if( button != null )
		{
			switch( touchType )
			{
		//オーナー達用
		case "Began" :
			if( button.MethodToInvoke != null )        // ボタンが押された時の処理があれば
			{
				button.OnTouchBeganCallBack();          // タッチイベントの呼び出し
			}
			button.StartAnimation( "Press" );
			break;
		case "Moved" :
			if( button.MethodToMoved != null )         // ボタンが押された時の処理があれば
			{
				button.OnTouchMoveCallBack();           // ムーブイベントの呼び出し
			}
			button.StartAnimation( "Release" );
			break;
		case "Ended" :
			if( button.MethodToEnded != null )         // ボタンが押された時の処理があれば
			{
				button.OnTouchEndCallBack();
			}
			button.StartAnimation( "Release" );
			break;
			
		default :
			break;
    	}
  	}
	}
	
	/// <summary>
	/// Only turns ShutterCheck's sliding on or off.
	/// </summary>
	public void SetSlideParam( bool permition )
	{
		m_PermitSlide = permition;
	}

	/// <summary>
	/// Starts an animated open from the closed position and cancels any automatic close; if the
	/// shutter is already open, it only applies afterPermit. The items go to the inner shutter
	/// either way.
	/// </summary>
	public void AutoOpen(bool afterPermit, ShutterType type,Dictionary<ItemList,int> Items = null,Dictionary<ItemList,int> SecondSoratItems = null)
	{
		if (m_CloseAuto) 
			m_CloseAuto = false;

		m_AfterPermit = afterPermit;
		
		m_ReleasePosition = m_DefaultShutterPosition;
		
		if (transform.localPosition.x == m_ShutterOpenXPos)
		{
			SetSlideParam(m_AfterPermit);
		}
		else
		{
			m_OpenAuto = true;
		}

		SwitchShutterType (type, Items, SecondSoratItems);
	}

	/// <summary>
	/// Hides item info and starts an animated close from the open position; if the shutter is
	/// already closed, it only applies afterPermit.
	/// </summary>
	public void AutoClose(bool afterPermit)
	{
		m_AfterPermit = afterPermit;

		SetItemInfo(false);

		m_ReleasePosition = new Vector3 (m_ShutterOpenXPos, m_DefaultShutterPosition.y, m_DefaultShutterPosition.z);
		
		if (transform.localPosition.x == m_DefaultShutterPosition.x)
		{
			SetSlideParam(m_AfterPermit);
		}
		else
			m_CloseAuto = true;

	}

	/// <summary>
	/// Only NORMAL is handled; NONE and SPECIAL leave the open position, scroll object and items
	/// unchanged.
	/// </summary>
	public void SwitchShutterType(ShutterType type ,Dictionary<ItemList,int> Items = null, Dictionary<ItemList,int> SecondSort = null)
	{
		switch (type) 
		{
			case ShutterType.NORMAL:
				
				m_ShutterOpenXPos = m_ShutterNormalLimitMax;
				m_ScrollObj = m_NormalScrolleObj;
				m_NormalShutter.SetActive(true);
				ShutterNormalManager.sInstance.SetInnerShutter(Items, SecondSort);
				break;
		}
	}

	/// <summary>
	/// A two-stage check on m_MovingFlag: a UI touch on the Grip arms it. After the touch lifts, it
	/// calls OpenShutter or CloseShutter each frame until the shutter sits at an end, then disarms.
	/// </summary>
	void ShutterCheck()
	{
		// 押したかどうかの判定
		if (m_MovingFlag == false )
		{
			if (TouchController.sInstance.IsUITouch() 
			    && m_HitObj != null
			    && m_HitObj.transform.name == "Grip")
			{
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter);
				
				m_DefaultMousePosition = Input.mousePosition;
				m_FirstShutterPosition = transform.localPosition;
				m_MovingFlag = true;
				
				ShutterNormalManager.sInstance.SetInnerShutter(null, null);					//シャッターを開いた時にsetする
			}
		}
		else
		{
			if (!TouchController.sInstance.IsUITouch())
			{
				if (transform.localPosition.x != m_ShutterOpenXPos && transform.localPosition.x != m_DefaultShutterPosition.x)
				{
					// The release point is captured only on the first frame, while progress is
					// still zero, so the lerp runs from where the user let go.
					if (m_DeltaTime == 0.0f )
					{
						m_ReleasePosition = transform.localPosition;
						m_ShutterState = ShutterState.NONE;
					}
					
					// The side is chosen by comparing x with half the closed x; a closed x of -600
					// puts the threshold at -300.
					if (transform.localPosition.x > m_DefaultShutterPosition.x / 2)
					{
						OpenShutter();
					}
					else
					{
						CloseShutter();
					}
				}
				else
				{
					// Only resting at the closed position sets CLOSE; resting open keeps the OPEN
					// that OpenShutter set.
					if (transform.localPosition == m_DefaultShutterPosition)
					{
						m_ShutterState = ShutterState.CLOSE;
					}
					
					m_ScrollFlag = false;
					
					m_DeltaTime = 0.0f;
					m_MovingFlag = false;
				}
			}
		}
	}
	
	// 開く処理
	public void OpenShutter()
	{
		// Vector3.Lerp clamps its factor to 1, so once progress passes 1 the shutter sits exactly
		// at the open x until the caller resets m_DeltaTime; at 60 frames a second that takes 20
		// frames.
		m_DeltaTime += Time.deltaTime * 3.0f;
		m_ShutterState = ShutterState.OPEN;
		transform.localPosition = Vector3.Lerp (m_ReleasePosition, new Vector3 (m_ShutterOpenXPos, m_DefaultShutterPosition.y,m_DefaultShutterPosition.z), m_DeltaTime);
	}
	
	// 閉じる処理
	public void CloseShutter()
	{
		// Uses the same timing as OpenShutter but heads to the closed position.
		m_DeltaTime += Time.deltaTime * 3.0f;
		m_ShutterState = ShutterState.CLOSE;
		transform.localPosition = Vector3.Lerp (m_ReleasePosition, m_DefaultShutterPosition, m_DeltaTime);
	}
	
	/// <summary>
	/// クリッピングのセット
	/// </summary>
	/// <param name="clipObj">Clip object.</param>
	/// <param name="clipping">Clipping.</param>
	void Clipping(exClipping clipObj, Transform clipping)
	{
		// Walks the hierarchy depth first and adds every exPlane except those tagged UIObject to
		// clipObj; children of a UIObject are still visited.
		foreach( Transform t in clipping )
		{
			exPlane plane = t.GetComponent<exPlane>();
			if(plane != null && t.tag != "UIObject")
				clipObj.AddPlane( plane );
			Clipping(clipObj, t);
		}
	}

	void SetItemInfo(bool visibility, ShutterNormalBoxManager box = null)
	{
		// The early return makes the pop animation play only on the change from hidden to shown; a
		// null box leaves the panel hidden.
		if(m_ItemInformation.gameObject.activeSelf == visibility)
			return;

		if (visibility)
		{
			//if box is not Null switch ItemInfo By their itemtype
			if(box != null)
			{
				// Fills the panel's children by name from the box's item and count.
				ItemList name = box.m_ItemName;
				
				foreach(Transform t in m_ItemInformation)
				{
					switch (t.name) 
					{
					case "ItemCount":
						t.GetComponent<TextMeshHelper>().SetText((UIController.GetItemCountText(box.m_Count)));
						break;
					case "ItemName":
						// Prefers the "_r" display string; nameLength is the length at which the
						// text shrinks: 7, or 14 in English.
						string name_r = GameString.GetString (name.ToString() + "_r", false, true);		//ライトウインドウ用表示名がある商品
						int nameLength = Property.LanguageIndex != Property.LANGUAGES.EN ? 7 : 14;	//英語は商品名の長さが違うから、別の数字で判定する
						
						if(name_r != null)
						{
							int indexNum = 0;
							// In Japanese, a line break and a size tag go before the first "(",
							// and the text shrinks only if that "(" is at index 7 or later; a name
							// without "(" gives -1 and keeps size 8.
							if(Property.LanguageIndex == Property.LANGUAGES.JP)
							{
								indexNum = name_r.IndexOf("(");																					//( の位置を出して
								if(indexNum >= 0)
								{
									name_r = name_r.Insert(indexNum, "<size='24'>\n") + "</size>";												////で全角2文字の大きさ戻す
								}									
							}
							else
							{
								indexNum = name_r.Length;
							}
							
							t.GetComponent<TextMesh> ().characterSize = indexNum < nameLength ? 8 : 6;
						}
						else
						{
							// Without a "_r" string, the plain string is used, or else the enum
							// name, sized by its full length: a 10-character name in English keeps
							// size 8.
							name_r = GameString.GetString (name.ToString(), false, true);
							if(name_r == null)
							  name_r = name.ToString();
							
							t.GetComponent<TextMesh> ().characterSize = name_r.Length < nameLength ? 8 : 6;
						}
						
						t.GetComponent<TextMeshHelper>().SetText(name_r);
						
						break;
					case "ItemIcon":																		//ItemIconは英語でも日本語でも共通
						t.GetComponent<ItemIconSprite> ().SetSprite(name);
						break;
					}
				}

				//Active true
				m_ItemInformation.gameObject.SetActive(true);
				// The pop animation runs each time the panel goes from hidden to shown.
				m_ItemInformation.animation.Play("PopItemInformation");
			}
		}
		else
		{
			m_ItemInformation.gameObject.SetActive(false);
		}
	}
}
