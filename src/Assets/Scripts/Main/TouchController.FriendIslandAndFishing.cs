/*
 * Turns one frame of touch or left-mouse input into a TouchPhase and uses it to drive tapping and
 * dragging in two scenes, the friend island and fishing. The work goes through fields shared with
 * the rest of the partial TouchController. On Began, both methods store the press position, reset
 * the per-gesture flags and raycast from the game camera to choose a tapped object into m_HitObj.
 * On Moved, a slide longer than 0.3 units cancels the tap, and on release they act on m_HitObj.
 * The fishing variant also turns a held drag into move mode after 0.4 seconds and ends move mode
 * on release, while IsObjectDecoParts classifies an object by its item-list shop type.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class TouchController : MonoBehaviour
{
	// メソッド //

	// カメラ等でゲーム関係のオブジェクトを動かす場合（planet内）の処理 //
	public void CheckMoveGameObjInFriendIsland()
    {
		// Canceled is the default, so a frame with no touch and no mouse activity matches none of
		// the phase branches below, apart from the release check driven by
		// m_MoveGameObjectBeganFlag.
		Vector3 touchPosition = Vector3.zero;
		TouchPhase phase = TouchPhase.Canceled;

        // Touch input takes priority over the mouse, and only the first touch is read.
        if (Input.touchCount > 0)
        {
			touchPosition = Input.GetTouch(0).position;
			phase = Input.GetTouch(0).phase;
        }
		else if (Input.GetMouseButtonDown(0))
		{
			// On a mouse press, touchPosition stays zero and the press point is kept in
			// m_PrevInputPosition, which the Began branch uses for its raycast.
			phase = TouchPhase.Began;
			m_PrevInputPosition = Input.mousePosition;
		}
		else if(m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton(0))
		{
			phase = TouchPhase.Stationary;
			touchPosition = Input.mousePosition;
		}
		else if (m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0))
		{
			phase = TouchPhase.Moved;
			touchPosition = Input.mousePosition;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			phase = TouchPhase.Ended;
			touchPosition = Input.mousePosition;
		}

        if (phase == TouchPhase.Began)
        {
			// m_MoveGameObjectBeganFlag marks a touch gesture, so the release branch can still run
			// when touchCount falls to zero without an Ended phase being seen.
			if (Input.touchCount > 0)
			{
				m_PrevInputPosition = touchPosition;
				m_MoveGameObjectBeganFlag = true;
	        }

			// This world point from the assist camera is the origin that the 0.3 slide threshold
			// in the Moved branch measures against.
			m_SlideTouchBeganPos = m_TouchAssistCamera.ScreenToWorldPoint(m_PrevInputPosition);
    	    m_CameraTouchBeganPos = m_GameCamera.transform.position;
	        m_TouchMoveCount = 0;
    	    m_Reverb_X = 0.0f;
        	m_Reverb_Y = 0.0f;
	        m_ObjTouchFlag = false;
			m_AreaTapMoveFlag = false;
			m_OthersTouchFlag = true;
            m_StartHarvest = false;
			m_SelectOrderCat = false;
	        m_Deltatime = 0.0f;

			bool UnImportantColliderFlag = false;
			List<GameObject> HitObjList = new List<GameObject>();

        	Ray ray = m_GameCamera.ScreenPointToRay(m_PrevInputPosition);
			if (!m_MovingModeFlag)
			{
				// RaycastAll returns hits in no guaranteed order, so the selection below depends
				// on array order.
				RaycastHit[] hitInfoAll = Physics.RaycastAll(ray);
				foreach(RaycastHit hitObj in hitInfoAll)
				{
					Debug.Log("hitObj: " + hitObj.transform.tag);
					ObjectManager objectManager = hitObj.transform.GetComponent<ObjectManager>();
					// Object-like tags pass the alpha and box-collider checks and are only
					// collected here; the other tags react at once.
					if(hitObj.transform.tag == "GameObject" || hitObj.transform.tag == "NonColorChangGameObject" || hitObj.transform.tag == "CATFOOD") 
					{
						if((TextureAlphaCheck(hitObj) && !UnImportantColliderFlag) || objectManager == null)
						{
							if(UnImportantBoxColliderCheck(hitObj, hitInfoAll))
							{
								HitObjList.Add(hitObj.transform.gameObject);
							}
						}
					}
					else if(hitObj.transform.tag == "Chara") 
					{
						Character chara = hitObj.transform.GetComponent<Character>();
						if(chara != null)
						{
							chara.TapReaction();
						}
					}
					else if(hitObj.transform.tag == "FieldAnimal") 
					{
						ButterflyAnimationManager animal = hitObj.transform.GetComponent<ButterflyAnimationManager>();
						if(animal != null)
						{
							animal.TouchAnimal();
						}
					}
					else if(hitObj.transform.tag == "OrderChara") 
					{
						Debug.Log("hitObj: " + hitObj.transform.name);
						Debug.Log("IsFunassyi: " + FriendIslandController.IsFunassyi);
						OrderShopFunassyiManager orderChara = hitObj.transform.GetComponent<OrderShopFunassyiManager>();
						// An OrderChara hit reacts only when both the island flag and the event
						// check are true.
						if(orderChara != null && FriendIslandController.IsFunassyi && EventController.IsFunassyiPearEventEnable())
						{
							orderChara.TapFunassyi();
						}
					}
				}
				bool cahtHouseTouched = false;
				// Each surviving entry overwrites m_HitObj, so after the reverse the last one
				// written is the earliest collected hit that passes the filters.
				HitObjList.Reverse();
				foreach(GameObject obj in HitObjList)
				{
					if (obj == null)
						continue;
					DecoPartTile decoPart = obj.GetComponent<DecoPartTile>();
					// With several hits, CATHOUSE is never chosen itself. DecoPartTile objects are
					// skipped unless a CATHOUSE is among the hits, so [CATHOUSE, tile] picks the
					// tile and [tile, tree] picks the tree. A single hit is always chosen.
					foreach(GameObject o in HitObjList)
					{
						if(HitObjList.Count > 1 && o.name == "CATHOUSE")
						{
							cahtHouseTouched = true;
						}
					}
					if(HitObjList.Count > 1 && obj.name == "CATHOUSE")
					{
						continue;
					}
					if(decoPart != null && !cahtHouseTouched && HitObjList.Count > 1)
					{
						continue;
					}

					UnImportantColliderFlag = true;
					// m_OldHitObj keeps the previous selection before m_HitObj is replaced.
					if (m_OldHitObj != m_HitObj){
						m_OldHitObj = m_HitObj;
					}
					if(m_HitObj != obj.transform.gameObject)
					{
						m_HitObj = obj.transform.gameObject;
					}
					m_ObjTouchFlag = true;
					m_ObjButtonTouchFlag = true;
				}
			}
			// Every press closes all popups, including presses in moving mode.
			UIController.AllPopUpClose();
        }
        else if (phase == TouchPhase.Moved)
        {
	        m_SlideTouchNowPos = m_TouchAssistCamera.ScreenToWorldPoint(touchPosition);
			// Once the slide passes 0.3 world units, the tap is cancelled for the rest of the
			// gesture, because nothing sets m_ObjTouchFlag back until the next Began.
			if(Vector2.Distance(m_SlideTouchBeganPos, m_SlideTouchNowPos) > 0.3f)
			{
				m_ObjTouchFlag = false;
				m_AreaTapMoveFlag = true;
				m_Deltatime = 0.0f;
			}
        }
        else if (phase == TouchPhase.Ended || (m_MoveGameObjectBeganFlag == true && Input.touchCount == 0))
        {
			// Clearing the flag makes this release handling run once per touch gesture.
			m_MoveGameObjectBeganFlag = false;
			// m_HitObj survives between gestures, so m_ObjTouchFlag is what ties it to the current
			// one.
			if (m_ObjTouchFlag && !m_MovingModeFlag && m_HitObj != null)
			{
				ShipController shipController = m_HitObj.GetComponent<ShipController>();
				if(shipController != null)
				{
					shipController.OnPushShip();
				}
				// IsObjectDecoParts returns false when there is no ObjectManager, so objectManager
				// is non-null inside this block.
				if(this.IsObjectDecoParts(m_HitObj))
				{
					ObjectManager objectManager = m_HitObj.GetComponent<ObjectManager>();
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap,-1);
					objectManager.m_BlinkColorFlag = false;
					objectManager.m_StartLifting = false;
					objectManager.RemoveBlink();
					objectManager.SetDefaultScale();
					_TapDecoparts(objectManager);	
				}
				// The ship, decoration and cat food checks are independent, so an object with
				// several of these components triggers each one.
				CatFood catFood = m_HitObj.GetComponent<CatFood>();
				if(catFood != null)
				{
					catFood.Tap();
				}
			}
		}
	}

	public void CheckMoveGameObjInFishing()
    {
		Vector3 touchPosition = Vector3.zero;
		TouchPhase phase = TouchPhase.Canceled;

        if (Input.touchCount > 0)
        {
			touchPosition = Input.GetTouch(0).position;
			phase = Input.GetTouch(0).phase;
        }
		else if (Input.GetMouseButtonDown(0))
		{
			phase = TouchPhase.Began;
			m_PrevInputPosition = Input.mousePosition;
		}
		else if(m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton(0))
		{
			phase = TouchPhase.Stationary;
			touchPosition = Input.mousePosition;
		}
		else if (m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0))
		{
			phase = TouchPhase.Moved;
			touchPosition = Input.mousePosition;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			phase = TouchPhase.Ended;
			touchPosition = Input.mousePosition;
		}

        if (phase == TouchPhase.Began)
        {
			if (Input.touchCount > 0)
			{
				m_PrevInputPosition = touchPosition;
				m_MoveGameObjectBeganFlag = true;
	        }

			m_SlideTouchBeganPos = m_TouchAssistCamera.ScreenToWorldPoint(m_PrevInputPosition);
    	    m_CameraTouchBeganPos = m_GameCamera.transform.position;
	        m_TouchMoveCount = 0;
    	    m_Reverb_X = 0.0f;
        	m_Reverb_Y = 0.0f;
	        m_ObjTouchFlag = false;
			m_AreaTapMoveFlag = false;
			m_OthersTouchFlag = true;
            m_StartHarvest = false;
			m_SelectOrderCat = false;
	        m_Deltatime = 0.0f;

			// In the fishing scene, the first hit that passes the alpha check sets this flag.
			// Later hits can then replace m_HitObj only if they have no ObjectManager.
			bool UnImportantColliderFlag = false;

        	Ray ray = m_GameCamera.ScreenPointToRay(m_PrevInputPosition);
			if (!m_MovingModeFlag)
			{
				RaycastHit[] hitInfoAll = Physics.RaycastAll(ray);
				foreach(RaycastHit hitObj in hitInfoAll)
				{
					ObjectManager objectManager = hitObj.transform.GetComponent<ObjectManager>();
					if(hitObj.transform.tag == "GameObject" || hitObj.transform.tag == "OrderChara" || hitObj.transform.tag == "NonColorChangGameObject") 
					{
						if((TextureAlphaCheck(hitObj) && !UnImportantColliderFlag) || objectManager == null)
						{
							if(UnImportantBoxColliderCheck(hitObj, hitInfoAll))
							{
								UnImportantColliderFlag = true;
								if (m_OldHitObj != m_HitObj){
									m_OldHitObj = m_HitObj;
								}
								if(m_HitObj != hitObj.transform.gameObject)
								{
									m_HitObj = hitObj.transform.gameObject;
								}
								// Choosing a new object hides the Focus child of the previously
								// chosen one.
								if (m_OldHitObj != null)
								{
	                				Transform objFocus = m_OldHitObj.transform.FindChild("Focus");
	                				if (objFocus != null && !m_MovingModeFlag)
	                				{
		                				objFocus.gameObject.SetActive (false);
									}
								}
								// Pressing the object that is already being moved marks it to be
								// dragged again.
								if(m_MovingObjInfo != null && m_HitObj == m_MovingObjInfo)
								{
									m_MovingObjFlag = true;
								}
								m_ObjTouchFlag = true;
								m_ObjButtonTouchFlag = true;
							}
						}
					}
					else if(hitObj.transform.tag == "Chara") 
					{
						Character chara = hitObj.transform.GetComponent<Character>();
						if(chara != null)
						{
							chara.TapReaction();
						}
					}
					else if(hitObj.transform.tag == "AreaCollider" || hitObj.transform.tag == "AreaObstacleCollider")
					{
						m_AreaObject = hitObj.transform.gameObject;
						m_AreaFlag = true;
						if(hitObj.transform.tag == "AreaObstacleCollider")
						{
							m_AreaObject = null;
							m_AreaFlag = false;
						}
					}
                    // Begin-type ButtonOnGame components fire on press for any hit, whatever its
                    // tag.
                    ButtonOnGame button = hitObj.transform.GetComponent<ButtonOnGame>();
                    if (button != null && button.touchType == ButtonOnGame.TouchType.Begin)
                    {
                        button.Touch(touchPosition);
			        }

				}
			}
			else	// 配置してる所に置けるか
			{
				// In moving mode only the nearest hit is tested, and only a press on the moving
				// object itself restarts the drag.
				RaycastHit hitInfo;
				if (Physics.Raycast(ray, out hitInfo))
				{
					ObjectManager objectManager = hitInfo.transform.GetComponent<ObjectManager>();
					if(hitInfo.transform.tag == "GameObject" || hitInfo.transform.tag == "OrderChara" || hitInfo.transform.tag == "NonColorChangGameObject") 
					{
						if(TextureAlphaCheck(hitInfo) || objectManager == null)
						{
							if(m_MovingObjInfo != null && hitInfo.transform.gameObject == m_MovingObjInfo)
							{
								m_MovingObjFlag = true;
								m_ObjTouchFlag = true;
							}
						}
					}
				}
			}
			UIController.AllPopUpClose();
        }
        else if (phase == TouchPhase.Moved)
        {
	        m_SlideTouchNowPos = m_TouchAssistCamera.ScreenToWorldPoint(touchPosition);

			// 移動モードでないとき
			if (!m_MovingModeFlag)
			{
				// Every Moved frame raycasts again, so the hold timer advances only while the
				// pointer is still over m_HitObj.
				Ray ray = m_GameCamera.ScreenPointToRay(touchPosition);
				RaycastHit[] hitInfoAll = Physics.RaycastAll(ray);
				foreach(RaycastHit hitObj in hitInfoAll)
				{
					if(m_HitObj == hitObj.transform.gameObject)
					{
						ObjectManager	objectManager = null;
						
						if (m_HitObj != null)
						{
							objectManager = m_HitObj.GetComponent<ObjectManager>();
						}

						// 移動モードへの移行の条件
						if (hitObj.transform.tag == "GameObject" || hitObj.transform.tag == "NonColorChangGameObject")
						{
							if (objectManager != null && objectManager.m_MoveObjectFlag && !m_StartHarvest && !m_SelectOrderCat)
							{
								// Only Moved frames add time, so a finger reported as Stationary
								// does not build toward move mode. At 60 fps, about 25 Moved
								// frames of 0.0167 s pass 0.4. The timer resets on any frame where
								// PlayerController says move mode is inactive.
								m_Deltatime += Time.deltaTime;
								if (!PlayerController.IsMoveModeActived())
								{
									m_Deltatime = 0.0f;
								}
								if (m_Deltatime > 0.4f)
								{
									// Entering move mode lifts the object, swaps its collider and
									// rewrites its map cells. It stores m_OldMapId and the static
									// ObjectManager.m_MovingObject for the placement logic.
									m_MovingObjInfo = m_HitObj;
									m_MovingModeFlag = true;
									m_MovingObjFlag = true;
									m_OthersTouchFlag = false;
									UIController.AllPopUpClose();
									ColliderChange(objectManager, true);
									if (m_HitObj != null)
									{
										objectManager.IsLifted();
										objectManager.m_IsBlink = true;
										Transform objFocus = m_HitObj.transform.FindChild("Focus");
										if (objFocus != null)
										{
											objFocus.gameObject.SetActive(false);
										}
										MapController.SetObjectType(objectManager.m_MapId, m_HitObj.GetComponent<ObjectManager>().EdgeLength(), -1, objectManager, string.Empty, ItemList.NONE, false);
										m_CanPutFlag = true;
										int DiamondFlag = GameController.GetDiamondSide(m_HitObjectItem);
										OpenObjectMoveAssist(m_MovingObjInfo.transform.position, DiamondFlag, m_MovingObjInfo, m_PurchaseFlag);
			                			objectManager.m_OldMapId = objectManager.m_MapId;
                						ObjectManager.m_MovingObject = objectManager;
								    }
								}
							}
						}
					}
				}
			}
			// The slide does not cancel the tap during harvest or order selection. In move mode it
			// only clears m_OthersTouchFlag.
			if (Vector2.Distance(m_SlideTouchBeganPos, m_SlideTouchNowPos) > 0.3f && !m_StartHarvest && !m_SelectOrderCat)
			{
				if (!m_MovingModeFlag)
				{
					// Undoes the lift visuals that were started on press, since the tap is no
					// longer a tap.
					if (m_HitObj != null && m_ObjTouchFlag)
					{
						ObjectManager	objectManager = m_HitObj.GetComponent<ObjectManager>();

						if(objectManager != null)
						{
							objectManager.m_StartLifting = false;
							objectManager.TapWhite();
							objectManager.SetDefaultScale();
						}
					}
					m_ObjTouchFlag = false;
					m_AreaTapMoveFlag = true;
					m_Deltatime = 0.0f;

				}
				else
				{
					m_OthersTouchFlag = false;
				}
			}
		}
        else if (phase == TouchPhase.Ended || (m_MoveGameObjectBeganFlag == true && Input.touchCount == 0))
        {
			m_MoveGameObjectBeganFlag = false;
			// changeColorFlag is never changed in this method, so the sprite branch depends only
			// on whether an exSprite exists.
			bool changeColorFlag = true;
			if (m_ObjTouchFlag && !m_MovingModeFlag && m_HitObj != null)
			{
				Vector3 screenPos = m_GameCamera.WorldToScreenPoint(m_HitObj.transform.position);
				Vector3 newUIPos = m_UICamera.ScreenToWorldPoint(screenPos);
				UIController.AllPopUpClose();
				// The camera is not recentred on the object during harvest.
				if(!m_StartHarvest)
				{
					GameController.SetCameraPositionDiff(m_HitObj.transform.position, m_HitObj.transform);
				}

				FacilityCharaManager fcManager = m_HitObj.GetComponent<FacilityCharaManager>();
				if(fcManager != null && fcManager.GetParentFacility() != null)
				{
					fcManager.GetParentFacility().OnTap();
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap,-1);
				}
				// The wave background spawns a ripple at the touch point instead of acting as a
				// button.
				if(m_HitObj.name == "Bg_Wavegradetion")
				{
					CreateRipple(m_HitObj.transform, m_GameCamera.ScreenToWorldPoint(touchPosition), true);

				}
				// m_ObjButtonTouchFlag is set when an object is chosen, so ButtonCheck runs at
				// most once per choice.
				if (m_ObjButtonTouchFlag)
				{
					m_ObjButtonTouchFlag = false;
					ButtonCheck(m_HitObj, "EndedObj");
				}
				ObjectManager obj = m_HitObj.GetComponent<ObjectManager>();
				exSprite s = m_HitObj.transform.GetComponent<exSprite>();

				if(obj != null && m_ObjTouchFlag)
				{
					// The tap sound plays only for decoration items that are not mid-lift, and
					// m_ObjectType is used directly as the index into the item list.
					if(!obj.m_StartLifting && GameController.sInstance.m_ItemList.Param[obj.m_ObjectType].ShopType == ShopType.DECORATION)
					{
						EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap,-1);
					}
					obj.m_BlinkColorFlag = false;
					obj.m_StartLifting = false;
					obj.RemoveBlink();
					obj.SetDefaultScale();
					_TapDecoparts(obj);
				}
				else if(s != null && changeColorFlag)
				{
					s.color = Color.white;
				}
				// End-type buttons fire only on release and only on the tapped object.
				ButtonOnGame touchbutton = m_HitObj.GetComponent<ButtonOnGame>();
				if(touchbutton != null && touchbutton.touchType == ButtonOnGame.TouchType.Ended)
				{
					touchbutton.Touch(touchPosition);;
				}
			}
			// 移動後のものでボタン連打することを防ぐ
			if(!m_PushDisideButtonFlag)
			{
				// Every release ends move mode unless m_PushDisideButtonFlag is set.
				MovingModeEnd(false);
			}
			// Resets the tap and the hold timer so the next gesture starts clean.
			m_ObjTouchFlag = false;
			m_Deltatime = 0.0f;
		}
	}
	/// <summary>
	/// Returns true for the DECORATION, SEASON and NONSEASON shop types, and false when the object
	/// has no ObjectManager.
	/// </summary>
	bool IsObjectDecoParts(GameObject _object)
	{
				ObjectManager objectManager = _object.GetComponent<ObjectManager>();
				if(objectManager != null)
				{
					ShopType objectType = GameController.sInstance.m_ItemList.Param[objectManager.m_ObjectType].ShopType;
					if(objectType == ShopType.DECORATION || objectType == ShopType.SEASON || objectType == ShopType.NONSEASON)
					{
						return true;
					}
				}
				return false;
	}
}
