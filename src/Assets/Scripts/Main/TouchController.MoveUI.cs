/*
 * Turns pointer input into drag-and-drop of UI items onto game objects, and adds helpers that snap
 * a point to the map grid and react to taps on decoration parts. CheckMoveUIObj runs a small state
 * machine on each call. It maps the first touch, or the left mouse button, onto a TouchPhase. On
 * Began it records the drag origin and the item hit, on Stationary or Moved it moves that item
 * with the pointer, and on release it acts on whatever manager component m_HitObj carries. Fields
 * set on Began (m_MoveUIFlag, m_UITouchFlag, m_HitUI, m_OldHitUI) are read on later calls and
 * cleared together at the end of the release step.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class TouchController : MonoBehaviour {

	public void CheckMoveUIObj()
	{
		Vector3 touchPosition = Vector3.zero;
		// Canceled is the idle default: with no touch and no mouse event the phase stays Canceled,
		// and only the release branch can still pick that up, through m_MoveUIObjectBeganFlag.
		TouchPhase touchPhaseState = TouchPhase.Canceled;

		if (Input.touchCount > 0) {

			// Only the first touch is followed; any further touches are ignored.
			Touch touch = Input.GetTouch(0);
			touchPosition = touch.position;

			Touch touchPhase = Input.GetTouch(0);
			touchPhaseState = touchPhase.phase;
		} else {

			// For the mouse, m_PrevInputPosition is written only on the press. So Stationary means
			// the cursor is exactly at the press point, and any offset from that point, rather
			// than from the previous frame, counts as Moved.
			if (Input.GetMouseButtonDown (0)) {
				touchPhaseState = TouchPhase.Began;
				m_PrevInputPosition = Input.mousePosition;
			} else if (m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton (0)) {
				touchPhaseState = TouchPhase.Stationary;
				touchPosition = Input.mousePosition;
			} else if (m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton (0)) {
				touchPhaseState = TouchPhase.Moved;
				touchPosition = Input.mousePosition;
			} else if (Input.GetMouseButtonUp (0)) {
				// touchPosition stays Vector3.zero on release; the release branch does not read
				// it.
				touchPhaseState = TouchPhase.Ended;
			}
		}

		if (touchPhaseState == TouchPhase.Began) {

			// This flag makes the release branch run on a later call even without an Ended phase,
			// for example when the next call sees no touch and no mouse state and the phase stays
			// Canceled.
			m_MoveUIObjectBeganFlag	= true;

			// Per-gesture counters and offsets are zeroed on every press.
			m_TouchMoveCount		= 0;
			m_Reverb_X				= 0;
			m_Reverb_Y				= 0;
			m_TouchingFlag			= true;
			CapsulePos1 = Vector3.zero;
			GameController.TouchCameraMoveReset();

			// For the mouse the press position was already stored above; for a touch it is copied
			// here, so both inputs share one origin.
			if (Input.touchCount > 0) {
				m_PrevInputPosition = touchPosition;
			}

			// The drag origin in UI-camera world space; every later item position is computed as
			// an offset from it.
			m_MoveUITouchBeganPos = m_UICamera.ScreenToWorldPoint(m_PrevInputPosition);

			Ray ray = m_UICamera.ScreenPointToRay(m_PrevInputPosition);
			RaycastHit hit;

			// Only the first collider hit decides the action. The tag chooses between dragging an
			// item, opening a shutter and pressing a button; any other hit leaves m_HitUI and
			// m_OldHitUI unset, so later moves do nothing.
			if (Physics.Raycast(ray, out hit)) {

				// Draggable item: it and its starting local position are remembered so the item
				// can be moved and later put back.
				if (hit.transform.tag == "UIObject") {
					m_MoveUIFlag = true;
					m_HitUI = hit.transform.gameObject;
					m_MoveUIBeganPos = m_HitUI.transform.localPosition;
					m_HitUI.animation.Play("SelectObjectAnimation");

					// The tap sound is chosen by object name; names not listed fall back to the
					// generic pop-up sound.
					switch (hit.transform.name)
					{
					case "PICKAX":
						EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SickleTap, -1);
						break;
					case "BASKET":
						EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DrumTap, -1);
						break;
					default:
						EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PopUpTap, -1);
						break;
					}

					// チュートリアル処理
					TutorialController.OnTapPopupItem(hit.transform.name);
				} else if (hit.transform.tag == "UI" || hit.transform.tag == "Scroller" || hit.transform.tag == "ShutterItem") {
					m_UITouchFlag = true;
					// The shutter opens only when the hit object's parent has a
					// ShutterParentManager; otherwise only m_UITouchFlag is set.
					ShutterParentManager m_ShutterPM = hit.transform.parent.GetComponent<ShutterParentManager>();
					if (m_ShutterPM != null) {
						m_ShutterPM.m_ShutterState = ShutterParentManager.ShutterState.OPEN;
					}
				} else if (hit.transform.tag == "Button") {
					m_UITouchFlag = true;
					// m_OldHitUI remembers the pressed button, so a later Moved phase or the
					// release can report back to ButtonCheck for it.
					ButtonCheck(hit.transform.gameObject, "Began");
					m_OldHitUI = hit.transform.gameObject;
				}
			}
		} else if (touchPhaseState == TouchPhase.Stationary) {

			m_MoveUITouchNowPos = m_UICamera.ScreenToWorldPoint(touchPosition);
			Vector3 worldVector = m_MoveUITouchNowPos - m_MoveUITouchBeganPos;
			float new_Position_X = worldVector.x + m_MoveUIBeganPos.x;
			// Example: an item that began at local (10, 20, 5) while the pointer moves from world
			// (0, 0) to (3, -2) gets local (13, 18 + CAMERA_Y_OFFSET, 5); z never changes.
			float new_Position_Y = worldVector.y + m_MoveUIBeganPos.y + CAMERA_Y_OFFSET;
			// With no dragged item, as with a button press, the position is computed but nothing
			// moves.
			if (m_HitUI != null) {
				m_HitUI.transform.localPosition = new Vector3(new_Position_X, new_Position_Y, m_MoveUIBeganPos.z);
			}
		} else if (touchPhaseState == TouchPhase.Moved) {

			m_MoveUITouchNowPos = m_UICamera.ScreenToWorldPoint(touchPosition);
			Vector3 worldVector = m_MoveUITouchNowPos - m_MoveUITouchBeganPos;
			float new_Position_X = worldVector.x + m_MoveUIBeganPos.x;
			float new_Position_Y = worldVector.y + m_MoveUIBeganPos.y + CAMERA_Y_OFFSET;
			if (m_HitUI != null) {
				m_HitUI.transform.localPosition = new Vector3(new_Position_X, new_Position_Y, m_MoveUIBeganPos.z);
			}

			// Leaving the pressed button, whether onto another collider or onto nothing, reports
			// Moved once and drops the button, so the release step will not also report Ended for
			// it.
			if (m_OldHitUI) {
				Ray ray = m_UICamera.ScreenPointToRay(touchPosition);
				RaycastHit hit;

				if (Physics.Raycast(ray, out hit)) {
					if (m_OldHitUI != hit.transform.gameObject) { 
						ButtonCheck(m_OldHitUI, "Moved");
						m_OldHitUI = null;
					}
				} else {
					ButtonCheck(m_OldHitUI, "Moved");
					m_OldHitUI = null;
				}
			}

			// Set on every Moved frame; this method never resets it.
			m_IsMoved = true;
		} else if (touchPhaseState == TouchPhase.Ended || m_MoveUIObjectBeganFlag) {

			// Release step. Clearing the flag first makes it run once per press, unless another
			// explicit Ended phase arrives.
			m_MoveUIObjectBeganFlag = false;

			// Drop handling applies only to a dragged item. The first manager found on m_HitObj
			// decides the action, in the order field, flower bed, tree or obstacle, rock, animal,
			// explorer.
			if (m_MoveUIFlag && m_HitUI != null) {

				if(m_HitObj != null) {
					FieldManager fManager = m_HitObj.transform.GetComponent<FieldManager>();
					FlowerBedManager fbManager = m_HitObj.transform.GetComponent<FlowerBedManager>();
					TreeManager tManager = m_HitObj.transform.GetComponent<TreeManager>();
					ObstacleTreeManager otManager = m_HitObj.transform.GetComponent<ObstacleTreeManager>();
					RockManager rManager = m_HitObj.transform.GetComponent<RockManager>();
					DomesticAnimalManager dManager = m_HitObj.GetComponent<DomesticAnimalManager>();
					AnimalManager aManager = m_HitObj.GetComponent<AnimalManager>();
					ExplorerManager exManager = m_HitObj.transform.GetComponent<ExplorerManager>();

					if (fManager != null) {
						if (fManager.m_State == FieldManager.FieldState.NONE) {
							// Enum.Parse throws if the item object's name is not an ItemList
							// member, so names of droppable items must match enum names.
							ItemList item = (ItemList)System.Enum.Parse(typeof(ItemList), m_HitUI.transform.name);

							// A cat already working with this item lets the drop go ahead even
							// when no cat is free.
							m_AlreadyFarmingFlag	= CatController.IsAlreadyWorking(item);

							Transform focus = m_HitObj.transform.FindChild("Focus");
							if (focus != null) {
								focus.gameObject.SetActive (false);
							}

							// Checks run in order: a missing item first, then a missing cat. Only
							// when both pass is a cat sent and the field set up; in every case the
							// popup closes and the item returns to its start.
							if (PlayerController.GetItemCount(item) < 1) {
								UIController.OpenCautionDialogOfEmptyCrops(item);
							} else if (PlayerController.GetFreeCatCount() < 1 && !m_AlreadyFarmingFlag) {
								UIController.OpenCatEmptyDialog();
							} else {
								// ネコの生成
								GoCat(m_HitObj.transform.name);
								fManager.CheckType(m_HitUI.transform.name);

								// 利用作物オブジェクトを生成
								CreateUseItems(m_HitObj.transform, item);
							}
							//ふきだしを下げる
							UIController.HarvestPopUpClose();

							m_HitUI.transform.localPosition = m_MoveUIBeganPos;
							m_HitUI.animation.Play("ReleaseObjectAnimation");
						}
						
						//野菜を育てて収穫、または育成中の野菜をタッチしたとき
						else if(fManager.m_State != FieldManager.FieldState.NONE) {

							// Field already in use: nothing is planted; the highlight is cleared
							// and the item goes back.
							Transform focus = m_HitObj.transform.FindChild("Focus");
							if (focus != null) {
								focus.gameObject.SetActive (false);
							}

							m_HitUI.transform.localPosition = m_MoveUIBeganPos;
							m_HitUI.animation.Play("ReleaseObjectAnimation");

							//ふきだしを下げる
							UIController.HarvestPopUpClose();
						}
					}

					// 花壇・種をドラッグしたとき
					else if (fbManager != null) {
						if (fbManager.m_GrowState == FlowerBedManager.GrowState.NONE) {
							// Same pattern as the field, with flower seeds and a seed-specific
							// dialog, and the used item is spawned at an offset of (0, 3.5, -7)
							// from the bed.
							ItemList item = (ItemList)System.Enum.Parse(typeof(ItemList), m_HitUI.transform.name);
							
							m_AlreadyFarmingFlag = CatController.IsAlreadyWorking(item);

							Transform focus = m_HitObj.transform.FindChild("Focus");
							if (focus != null) {
								focus.gameObject.SetActive (false);
							}

							if (PlayerController.GetItemCount(item) < 1) {
								UIController.OpenCautionDialogOfEmptyFlowerSeed(item);
							} else if (PlayerController.GetFreeCatCount() < 1 && !m_AlreadyFarmingFlag) {
								UIController.OpenCatEmptyDialog();
							} else {
								// ネコの生成
								GoCat(m_HitObj.transform.name);
								fbManager.PlantFlowerSeed(m_HitUI.transform.name);

								// 利用道具オブジェクトを生成
								CreateUseItems(m_HitObj.transform, item, new Vector3(0, 3.5f, -7));
							}
							// Closes the flower bed popup whatever the check outcome was.
							UIController.FlowerBedPopUpClose();

							m_HitUI.transform.localPosition = m_MoveUIBeganPos;
							m_HitUI.animation.Play("ReleaseObjectAnimation");
						}
						//育成中の花壇をタッチしたとき
						else if(fbManager.m_GrowState != FlowerBedManager.GrowState.NONE) {
							
							Transform focus = m_HitObj.transform.FindChild("Focus");
							if (focus != null) {
								focus.gameObject.SetActive (false);
							}
							
							m_HitUI.transform.localPosition = m_MoveUIBeganPos;
							m_HitUI.animation.Play("ReleaseObjectAnimation");
							
							//ふきだしを下げる
							UIController.FlowerBedPopUpClose();
						}
					}

					// 木・障害物をドラッグしたとき
					else if(tManager != null || otManager != null) {
						//斧のときだけ
						if(m_HitUI.transform.name == "AX" && !m_FruitTouchFlag && !m_CutTreeFlag) {
							// m_CutTreeFlag blocks further axe drops until the release step clears
							// it. The item is put back before any resource check.
							m_CutTreeFlag = true;
							m_HitUI.transform.localPosition = m_MoveUIBeganPos;

							m_HitUI.animation.Play("ReleaseObjectAnimation");
							
							// An axe and a free cat are both required. When both are missing, the
							// tool shortage dialog is shown, because it is tested first.
							if(((PlayerController.GetItemCount(ItemList.AX)) > 0) &&
								(PlayerController.GetFreeCatCount() > 0)) {
								
								// 木の場合
								if (otManager == null) {
									// 木消滅直後のオブジェクトを削除
									if (tManager.m_State == TreeManager.TreeState.DIE) {
										// Only a tree in DIE state is acted on; any other tree
										// state spends nothing. Setting NONE and disabling the
										// collider and its auto-resize stops the tree from being
										// targeted again.
										tManager.m_State = TreeManager.TreeState.NONE;
										
										MeshCollider mCollider = tManager.GetComponent<MeshCollider>();
										if (mCollider != null) {
											mCollider.enabled = false;
											
											exCollisionHelper helper = tManager.GetComponent<exCollisionHelper>();
											if (helper != null) {
												helper.autoResizeCollision = false;
											}
										}
										
										// ネコの生成
										GoCat("TREEDESTROY");
										
										// 利用道具オブジェクトを生成
										CreateUseItems(m_HitObj.transform, ItemList.AX);
										
										// One axe is consumed for each target acted on.
										PlayerController.AddItemCount(ItemList.AX, -1);
										
										m_HitUI.animation.Play("ReleaseObjectAnimation");
										m_HitUI.transform.localPosition = m_MoveUIBeganPos;
										
										UIController.AXPopUpClose();
									}
								}
								//障害物の場合
								else if (otManager != null) {
									// コライダー消滅
									MeshCollider col = otManager.GetComponent<MeshCollider>();
									// An obstacle counts as available only while its collider is
									// enabled. Disabling it here is what marks it as taken, so a
									// second drop finds it disabled and does nothing.
									if (col != null && col.enabled == true) {
										col.enabled = false;

										exCollisionHelper helper = otManager.GetComponent<exCollisionHelper>();
										if (helper != null) {
											helper.autoResizeCollision = false;
										}

										// 利用道具オブジェクトを生成
										CreateUseItems(m_HitObj.transform, ItemList.AX);
										
										PlayerController.AddItemCount(ItemList.AX, -1);
										
										// ネコの生成
										GoCat("TREEDESTROY");
										
										m_HitUI.animation.Play("ReleaseObjectAnimation");
										m_HitUI.transform.localPosition = m_MoveUIBeganPos;
										
										UIController.AXPopUpClose();
									}
								}
							} else if (PlayerController.GetItemCount(ItemList.AX) < 1) {
								Dictionary<string, int> input = new Dictionary<string, int> { { "ItemId", (int)ItemList.AX } };
								UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_TOOL, input);

								// m_TouchableFlag is set false here along with the drag flags and
								// is not restored in this method.
								m_UITouchFlag	= false;
								m_TouchableFlag	= false;
								m_MoveUIFlag	= false;
								
								m_HitUI.animation.Play("ReleaseObjectAnimation");
								m_HitUI.transform.localPosition = m_MoveUIBeganPos;
								
								UIController.AXPopUpClose();
							} else if (PlayerController.GetFreeCatCount() < 1) {
								UIController.OpenCatEmptyDialog();

								m_HitUI.transform.localPosition = m_MoveUIBeganPos;
								m_HitUI.animation.Play("ReleaseObjectAnimation");

								m_UITouchFlag	= false;
								m_TouchableFlag	= false;
								m_MoveUIFlag	= false;

								UIController.AXPopUpClose();

								if(m_HitUI != null) {
									m_HitUI		= null;
								}
								
								if (!Property.release) {
									Debug.Log("Free cat is not enough!!");
								}
							}
						}
						// ジョウロのとき
						else if(m_HitUI.transform.name == "WateringCan" && tManager != null) {
							// Watering needs a free cat, or a cat already working with the tree's
							// grow item; the tree starts growing only from WAIT or NONE.
							if((PlayerController.GetFreeCatCount() > 0) || CatController.IsAlreadyWorking((ItemList)tManager.m_GrowItem)) {
								if(tManager.m_State == TreeManager.TreeState.WAIT || tManager.m_State == TreeManager.TreeState.NONE) {
									tManager.SetGrowStart();
									
									m_HitUI.animation.Play("ReleaseObjectAnimation");
									m_HitUI.transform.localPosition = m_MoveUIBeganPos;
									
									UIController.TreePopUpClose();
								}
							}
							// ジョウロを持ったネコが足りないとき
							else {
								UIController.OpenCatEmptyDialog();
								
								m_HitUI.transform.localPosition = m_MoveUIBeganPos;
								m_HitUI.animation.Play("ReleaseObjectAnimation");
								
								m_UITouchFlag	= false;
								m_TouchableFlag	= false;
								m_MoveUIFlag	= false;
								
								UIController.TreePopUpClose();
								
								if(m_HitUI != null) {
									m_HitUI		= null;
								}
								
								if (!Property.release) {
									Debug.Log("Free cat is not enough!!");
								}
							}
						}
						
						else if(m_FruitTouchFlag) {
							// A pending fruit touch is consumed here: the flag is cleared, the
							// popup closes and the item returns without the release animation.
							m_FruitTouchFlag = false;
							UIController.TreePopUpClose();
							m_HitUI.transform.localPosition = m_MoveUIBeganPos;
						}
					}

					// 岩を移動させる（つるはし）
					else if (rManager != null)
					{
						// Only the pickaxe acts on rocks, and only on a rock in NONE state. The
						// item is put back first, so every outcome leaves it at its start.
						if (m_HitUI.transform.name == "PICKAX")
						{
							m_HitUI.transform.localPosition = m_MoveUIBeganPos;
							m_HitUI.animation.Play("ReleaseObjectAnimation");

							if (rManager.GetState() == RockManager.RockState.NONE)
							{
								// Same resource order as the axe: the tool count is tested before
								// free cats.
								if (PlayerController.GetItemCount(ItemList.PICKAX) > 0 &&
									PlayerController.GetFreeCatCount() > 0)
								{
									PlayerController.AddItemCount(ItemList.PICKAX, -1);
									// The pickaxe is spent before the rock is told to break.
									rManager.SetDestroy();

									// ネコの生成
									GoCat(rManager.name);
									
									// 利用道具オブジェクトを生成
									CreateUseTool(m_HitObj.transform, "pickax");
									
									m_HitUI.animation.Play("ReleaseObjectAnimation");
									m_HitUI.transform.localPosition = m_MoveUIBeganPos;
									
									UIController.PickaxPopUpClose();
								}
								else if (PlayerController.GetItemCount(ItemList.PICKAX) < 1)
								{
									Dictionary<string, int> input = new Dictionary<string, int> { { "ItemId", (int)ItemList.PICKAX } };
									UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_TOOL, input);

									m_UITouchFlag = false;
									m_TouchableFlag = false;
									m_MoveUIFlag = false;
									
									m_HitUI.animation.Play("ReleaseObjectAnimation");
									m_HitUI.transform.localPosition = m_MoveUIBeganPos;
									
									UIController.PickaxPopUpClose();
								}
								else if (PlayerController.GetFreeCatCount() < 1)
								{
									UIController.OpenCatEmptyDialog();

									m_HitUI.transform.localPosition = m_MoveUIBeganPos;
									m_HitUI.animation.Play("ReleaseObjectAnimation");

									m_UITouchFlag	= false;
									m_TouchableFlag	= false;
									m_MoveUIFlag	= false;

									UIController.PickaxPopUpClose();

									if(m_HitUI != null) {
										m_HitUI		= null;
									}
									
									if (!Property.release) {
										Debug.Log("Free cat is not enough!!");
									}
								}
							}
						}
					}
					// 動物をドラッグしたとき
					else if(dManager != null || aManager != null) {

						AnimalManager m_TargetAnimal = null;

						if(dManager != null) {
							if(m_CareAnimalFlag == false) {
								// Maps the animal's product to the feed it eats: EGG takes WHEAT,
								// HONEY takes ASTRAGALUS, MILK takes CORN, PORK takes CARROT. Any
								// other product leaves NONE, which is then checked as the item to
								// pay.
								ItemList item		= (ItemList)dManager.m_GrowItem;
								ItemList useItem	= ItemList.NONE;
								
								switch(item) {
								case ItemList.EGG		: useItem = ItemList.WHEAT;		break;
								case ItemList.HONEY		: useItem = ItemList.ASTRAGALUS;	break;
								case ItemList.MILK		: useItem = ItemList.CORN;		break;
								case ItemList.PORK		: useItem = ItemList.CARROT;		break;
								}
								
								// The check uses the pen object rather than an item, so a cat
								// already caring for this pen skips the free-cat check.
								m_AlreadyAimalCareFlag	= CatController.IsAlreadyWorking(dManager.gameObject);
								
								if (PlayerController.GetItemCount(useItem) < 1) {
									UIController.OpenCautionDialogOfEmptyCrops(useItem);
								} else if (PlayerController.GetFreeCatCount() < 1 && !m_AlreadyAimalCareFlag) {
									UIController.OpenCatEmptyDialog();
								} else {
									// Feeds at most one animal per drop: the first child that is
									// active, in NONE state and accepts the feed, after which the
									// break stops the loop. If no child qualifies, nothing is
									// spent and m_TargetAnimal stays null.
									foreach (Transform childObj in dManager.m_AnimalsObject.transform) {
										
										AnimalManager _manager = childObj.GetComponent<AnimalManager>();
										
										if (_manager != null) {
											if (_manager.gameObject.activeSelf == true) {
												if (_manager.m_State == AnimalManager.AnimalState.NONE) {
													if (_manager.CheckType(useItem.ToString())) {
						
														// 利用食材オブジェクトを生成
														CreateUseItems(_manager.transform, useItem, new Vector3(1, 3, -1));
														
														m_TargetAnimal = _manager;
														
														// ネコの生成
														GoCat(m_TargetAnimal.name);
														
														break;
													}
												}
											}
										}
									}
								}
							}

							// Feed items go to a fixed spot, (-110, 110, -1), rather than back to
							// m_MoveUIBeganPos; this happens whatever m_CareAnimalFlag is.
							m_HitUI.transform.localPosition = new Vector3(-110, 110, -1);
							m_HitUI.animation.Play("ReleaseObjectAnimation");

							if (m_TargetAnimal != null) {
								// Projects the animal from game-camera world space to the screen,
								// then into UI-camera world space, with z fixed at -50, so the
								// meter follows the animal's on-screen position.
								Vector3 pos = m_TargetAnimal.transform.position;
								Vector3 pos2 = m_GameCamera.WorldToScreenPoint(pos);
								Vector3 pos3 = m_UICamera.ScreenToWorldPoint(pos2);
								Vector3 pos4 = new Vector3(pos3.x, pos3.y, -50f);
								
								UIController.GrowMeterActiveOn(m_TargetAnimal, pos4, m_TargetAnimal.m_State.ToString());
							}
						}
						else if(aManager != null) {
							// Dropping on a single animal resolves its parent's
							// DomesticAnimalManager and then follows the same steps. Here the item
							// reset and the grow meter happen only when m_CareAnimalFlag is false.
							dManager = aManager.m_Parent.GetComponent<DomesticAnimalManager>();
							
							if(m_CareAnimalFlag == false) {
								ItemList item		= (ItemList)dManager.m_GrowItem;
								ItemList useItem	= ItemList.NONE;
								
								switch(item) {
								case ItemList.EGG		: useItem = ItemList.WHEAT;		break;
								case ItemList.HONEY		: useItem = ItemList.ASTRAGALUS;	break;
								case ItemList.MILK		: useItem = ItemList.CORN;		break;
								case ItemList.PORK		: useItem = ItemList.CARROT;		break;
								}
								
								m_AlreadyAimalCareFlag	= CatController.IsAlreadyWorking(dManager.gameObject);
								
								if (PlayerController.GetItemCount(useItem) < 1) {
									UIController.OpenCautionDialogOfEmptyCrops(useItem);
								} else if (PlayerController.GetFreeCatCount() < 1 && !m_AlreadyAimalCareFlag) {
									UIController.OpenCatEmptyDialog();
								} else {
									
									foreach (Transform childObj in dManager.m_AnimalsObject.transform) {
										
										AnimalManager _manager = childObj.GetComponent<AnimalManager>();
										
										if (_manager != null) {
											if (_manager.gameObject.activeSelf == true) {
												if (_manager.m_State == AnimalManager.AnimalState.NONE) {
													if (_manager.CheckType(useItem.ToString())) {
						
														// 利用食材オブジェクトを生成
														CreateUseItems(_manager.transform, useItem, new Vector3(1, 3, -1));
														
														m_TargetAnimal = _manager;
														
														// ネコの生成
														GoCat(m_TargetAnimal.name);
														
														break;
													}
												}
											}
										}
									}
								}
								
								m_HitUI.transform.localPosition = new Vector3(-110, 110, -1);
								m_HitUI.animation.Play("ReleaseObjectAnimation");

								if (m_TargetAnimal != null) {
									Vector3 pos = m_TargetAnimal.transform.position;
									Vector3 pos2 = m_GameCamera.WorldToScreenPoint(pos);
									Vector3 pos3 = m_UICamera.ScreenToWorldPoint(pos2);
									Vector3 pos4 = new Vector3(pos3.x, pos3.y, -50f);
									
									UIController.GrowMeterActiveOn(m_TargetAnimal, pos4, m_TargetAnimal.m_State.ToString());
								}
							}
						}
					}
					
					else if(exManager != null) {
						// Starting needs an idle explorer with no cat assigned. Unlike the field,
						// there is no already-working exemption, so a free cat is always required.
						if(exManager.m_ExplorerState == ExplorerManager.ExplorerState.NONE && !exManager.IsWorkingCat) {
					
							ItemList item = (ItemList)System.Enum.Parse(typeof(ItemList), m_HitUI.transform.name);

							if (PlayerController.GetItemCount(item) < 1) {
								UIController.OpenCautionDialogOfEmptyExplorerScoop(item);
							} else if (PlayerController.GetFreeCatCount() < 1) {
								UIController.OpenCatEmptyDialog();
							} else {
								// ネコの生成
								GoCat(m_HitObj.transform.name);
								// The explorer is started with the dragged item's name, the same
								// string parsed into ItemList above.
								exManager.StartExploring(m_HitUI.transform.name);
								
								// 利用道具オブジェクトを生成
								CreateUseItems(m_HitObj.transform, item, new Vector3(0, 3.5f, -7));
							}
							//ふきだしを下げる
							UIController.ExplorerPopUpClose();
							m_HitUI.transform.localPosition = m_MoveUIBeganPos;
							m_HitUI.animation.Play("ReleaseObjectAnimation");
						}
						else if(exManager.m_ExplorerState == ExplorerManager.ExplorerState.FINISH) {
							// A finished explorer handles the tap itself, and only when no dialog
							// panel is at the front.
							if (Singleton<DialogManager>.I.ForefrontPanel == null) {
								exManager.OnTap();
							}
						}
						else if(exManager.m_ExplorerState == ExplorerManager.ExplorerState.EXPLORING) {
							if(m_HitUI != null) {
								m_HitUI.transform.localPosition = m_MoveUIBeganPos;
								m_HitUI.animation.Play("ReleaseObjectAnimation");
							}

							//ふきだしを下げる
							UIController.ExplorerPopUpClose();
						}
					}
				} else {
					// No target under the drop: the release animation plays only if the item
					// actually moved from its start, and the item is not repositioned here.
					if(m_HitUI.transform.localPosition != m_MoveUIBeganPos) {
						m_HitUI.animation.Play("ReleaseObjectAnimation");
					}
				}
			}
				
			// 種をドラッグしたとき
			if(m_SeedsFlag || m_IsFlowerBedSeed) {
			
				// ネコの生成
				GoCat(m_HitObj.transform.name);

			}
			// 動物をドラッグしたとき
			if(m_CareAnimalFlag) { 
				// Care-animal path: sends a cat to m_HitObj, parks the item at the fixed animal
				// spot, closes the popup and shows the grow meter for m_LastHitAnimal.
				GoCat(m_HitObj.transform.name);
				
				// 動物育成時
				if(m_HitUI != null) {
					m_HitUI.transform.localPosition = new Vector3(-110, 110, -1);
				}
				
				UIController.AnimalPopUpClose();
				
				// タッチしたオブジェクトの時間ゲージ裏にフレームを表示
				
				if(m_LastHitAnimal != null) {
					AnimalManager m_TargetAnimal = m_LastHitAnimal.GetComponent<AnimalManager>();
					
					if (m_TargetAnimal != null) {
						Vector3 pos = m_TargetAnimal.transform.position;
						Vector3 pos2 = m_GameCamera.WorldToScreenPoint(pos);
						Vector3 pos3 = m_UICamera.ScreenToWorldPoint(pos2);
						Vector3 pos4 = new Vector3(pos3.x, pos3.y, -50f);
						
						UIController.GrowMeterActiveOn(m_TargetAnimal, pos4, m_TargetAnimal.m_State.ToString());
					}
					
					// Cleared so that a later release does not show the meter for the same animal
					// again.
					m_LastHitAnimal	= null;
				}
			}

			// The gesture flags are cleared together so the next Began starts fresh; m_IsMoved and
			// m_TouchableFlag are not among them.
			m_UITouchFlag		= false;
			m_MoveUIFlag		= false;
			m_SeedsFlag			= false;
			m_IsFlowerBedSeed	= false;
			m_CutTreeFlag		= false;
			m_CareAnimalFlag	= false;
			
			if (m_OldHitUI != null) {
				// A button still held at release gets its Ended report; a button left during Moved
				// was already cleared.
				ButtonCheck(m_OldHitUI, "Ended");
				m_OldHitUI = null;
			}

			if (m_HitUI != null) {
				// Hides any child named Detail on the dragged item before the reference is
				// dropped.
				foreach (Transform child in m_HitUI.transform) {
					if (child != null && child.name == "Detail") {
						child.gameObject.SetActive(false);
					}
				}

				m_HitUI = null;
			}

			// Ends the gesture that Began opened by setting m_TouchingFlag.
			m_TouchingFlag = false;
		}
	}

		/// <summary>
		/// Returns the map point of the grid cell nearest to touchPoint in the x/y plane and stores
		/// that cell's index in this.id. It scans every cell; squared distances avoid a square
		/// root, and the strict comparison keeps the first cell on a tie. If every cell is skipped,
		/// it returns Vector3.zero with id at 0.
		/// </summary>
		public Vector3 CheckNearPoint(Vector3 touchPoint)
		{
			id = 0;
			// Drops z so that only the x and y distances count.
			touchPoint = new Vector3(touchPoint.x,touchPoint.y,0);
			Vector3 hitPos = Vector3.zero;
			float nearLength = float.MaxValue;
			for (int i = 0; i < MapController.m_MapGrid.Length; i++) {
				int id = -1;
				if(MapController.GetGrid(MapController.GetCoordinateByMapId(i)).m_ObjectType == MAP_ID.NOT_GRID){
					continue;
				}
				// While an object is being moved, a cell qualifies only if the object's opposite
				// footprint corner also lands on a valid cell. Example: EdgeLength 3 gives an
				// offset of (-2, 2), so cell (5, 5) also needs (3, 7) to be inside the map and not
				// NOT_GRID.
				if(GetMovingObject() != null){
					ObjectManager objM  = GetMovingObject().GetComponent<ObjectManager>();
					int edgeLength = objM.EdgeLength() - 1;
					Vector2Int moveObjBottomCoord = MapController.GetCoordinateByMapId(i) + new Vector2Int(-edgeLength,edgeLength);
					if(!MapController.Inside(moveObjBottomCoord) || MapController.GetGrid(moveObjBottomCoord).m_ObjectType == MAP_ID.NOT_GRID){
						continue;
					}
					// With no moving object the local id stays -1, and the plain cell distance
					// below is used.
					id = MapController.GetMapId(MapController.GetCoordinateByMapId(i));
				}
				//横に飛ばすときは、配置しようとするオブジェクトの左側ギリギリだったら右に吸着する
				float sqrMagnitude = 0f;
				// For a negative touch x and an id in range, the distance is measured to the point
				// of cell id, while the stored result is still cell i's point.
				if(touchPoint.x<0f && id >= 0 && id < 1710){
					sqrMagnitude = (touchPoint - MapController.m_MapGrid[id].m_MapPoint).sqrMagnitude;
				}else{
					sqrMagnitude = (touchPoint - MapController.m_MapGrid[i].m_MapPoint).sqrMagnitude;
				}
				if(nearLength > sqrMagnitude){
					nearLength = sqrMagnitude;
					// hitPos and this.id always come from cell i, even when the distance used cell
					// id.
					hitPos = MapController.m_MapGrid[i].m_MapPoint;
					this.id = i;
				}
			}

			return hitPos;
		}

	/// <summary>
	/// Plays tap clips only when the object has an Animation component that is idle. Each listed
	/// clip that exists is played in turn; Animation.Play by default stops other clips on the same
	/// layer, so when both exist the second one is the one that keeps playing.
	/// </summary>
	private void _PlayDecopartsTapAnime(GameObject obj)
	{
		Animation anim = obj.animation;
		if(anim != null && anim.isPlaying == false){
			string[] animeNames = new string[]{ "DecopartsTap", "DecopartsTap2" };
			
			foreach (string _animeName in animeNames) {
				AnimationClip _animeClip = anim.GetClip(_animeName);
				if (_animeClip == null) {
					continue;
				}
				
				anim.Play(_animeName);
			}
		}
	}

	/// <summary>
	/// Taps a decoration. With a DecopartsManager, a free cat is sent and the tap animation plays
	/// only when the part is usable and not already animating, while TapAction runs on every tap;
	/// without one, only the tap animation is tried. A DecoPond on the same object ripples in
	/// either case.
	/// </summary>
	private void _TapDecoparts(ObjectManager obj)
	{
		DecopartsManager m_DecopartsMNG = obj.GetComponent<DecopartsManager>();
		if(m_DecopartsMNG != null){
			if(m_DecopartsMNG.CanUsing() && !m_DecopartsMNG.IsPlayingAnimation()){
				CatController.GotoFreeCatToDecoparts(obj , false);
				if(m_DecopartsMNG.IsAnimationEnable()){
					// タップ時のアニメーションを再生
					_PlayDecopartsTapAnime(obj.gameObject);
				}
			}

			// デコパーツ毎のタップ時の動作
			m_DecopartsMNG.TapAction();
		}else{
			// 「DecopartsTap」というアニメーション名で再生する
			_PlayDecopartsTapAnime(obj.gameObject);
		}

		// 池の波紋
		DecoPond decoPond = obj.GetComponent<DecoPond>();
		if(decoPond != null){
			decoPond.PlayRipple();
		}
	}
}
