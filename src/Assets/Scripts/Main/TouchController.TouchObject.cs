/*
 * Applies a dragged UI item (m_HitUI) to the world objects under the pointer, and also routes
 * button touch phases, tests touches against sprite pixels and starts placement mode for an
 * object. CheckTouchObj sweeps a capsule from the previous pointer world position to the current
 * one. For each tagged hit it picks a handler by component (field, flower bed, roaming pet,
 * explorer or other), then runs the pickax, ax and watering-can checks. Every action checks item
 * stock and free cats through PlayerController; on a shortage it opens a dialog, snaps the UI back
 * to m_MoveUIBeganPos and clears m_UITouchFlag, m_TouchableFlag and m_MoveUIFlag. CapsulePos1 and
 * CapsulePos2 carry over between calls, so consecutive calls form one continuous swept path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class TouchController : MonoBehaviour
{
	/// <summary>
	/// Handles one step of a drag. m_HitObj is the object the drag is aimed at and m_HitUI is the
	/// dragged item. Most actions need the hit to equal m_HitObj, except seed planting once
	/// m_SeedsFlag or m_IsFlowerBedSeed is set. Those flags let one drag plant on every empty plot
	/// it passes over.
	/// </summary>
	public void CheckTouchObj ()
	{
		// Cleared on every call, so it ends up true only if this sweep touches m_HitObj in the
		// generic branch below.
		m_FacilityTouchFlag = false;
		Ray ray = m_GameCamera.ScreenPointToRay (Input.mousePosition);

		// Vector3.zero means there is no previous point, so the first call starts the capsule at
		// the current pointer. Later calls start from the last end point, so the capsule covers
		// the whole movement since the previous call.
		if (CapsulePos1 == Vector3.zero) {
			CapsulePos1 = m_GameCamera.ScreenToWorldPoint (Input.mousePosition);
		} else {
			CapsulePos1 = CapsulePos2;
		}

		CapsulePos2 = m_GameCamera.ScreenToWorldPoint (Input.mousePosition);

		// The radius is orthographicSize squared divided by m_PinchMax squared, so the hit area
		// grows with zoom. Example: size 10 and pinch max 20 give 100 / 400 = 0.25.
		float RADIUS = (1 / Mathf.Pow (m_PinchMax, 2)) * Mathf.Pow (m_GameCamera.orthographicSize, 2);

		// No distance is passed, so the sweep uses Unity's default infinite length along the
		// camera ray's direction.
		RaycastHit[] hitObjects = Physics.CapsuleCastAll (CapsulePos1, CapsulePos2, RADIUS, ray.direction);

		foreach (RaycastHit hitObj in hitObjects) {
			// Hits without one of these two tags are ignored entirely, including by the tool
			// checks further down.
			if (hitObj.transform.tag == "GameObject" || hitObj.transform.tag == "NonColorChangGameObject") {
				// The else-if order below decides which role wins when one object carries several
				// of these components: field, then flower bed, then animal, then explorer.
				FieldManager fieldManager = hitObj.transform.GetComponent<FieldManager> ();
				FlowerBedManager flowerManager = hitObj.transform.GetComponent<FlowerBedManager> ();
				ExplorerManager explorerManager = hitObj.transform.GetComponent<ExplorerManager> ();
				AnimalManager animalManager = hitObj.transform.GetComponent<AnimalManager> ();

				if (fieldManager != null) {

					// The field must be empty (NONE). It must also be the drag target, unless a
					// seed drag has already begun, which lets the sweep keep planting on other
					// empty fields.
					if ((hitObj.transform.gameObject == m_HitObj || m_SeedsFlag) &&
						hitObj.transform.GetComponent<FieldManager> ().m_State == FieldManager.FieldState.NONE) {
						m_SeedsFlag = true;
						if (m_HitUI != null) {
							string ItemName = m_HitUI.transform.name;

							// The dragged UI object's name must exactly match an ItemList member,
							// because Enum.Parse throws otherwise.
							ItemList item = (ItemList)(int)Enum.Parse (typeof(ItemList), ItemName);
			
							//　既に栽培中かどうかを見る
							m_AlreadyFarmingFlag = CatController.IsAlreadyWorking (item);

							// 所持アイテムの数 0以下か、猫の空き状態がない場合
							// 栽培をキャンセルして、元の場所に戻す
							Transform fieldFocus = m_HitObj.transform.FindChild ("Focus");
							// The focus marker on the target field is hidden before the stock
							// checks, so it disappears whether or not planting goes ahead.
							if (fieldFocus != null) {
								fieldFocus.gameObject.SetActive (false);
							}

							// Planting is cancelled when the player holds none of the seed, or
							// when no cat is free and none is already farming this crop.
							if (PlayerController.GetItemCount (item) < 1 ||
								(PlayerController.GetFreeCatCount () < 1 && !m_AlreadyFarmingFlag)) {
								UIController.HarvestPopUpClose ();

								if (PlayerController.GetItemCount (item) < 1 && !m_SeedsFlag) {
									UIController.OpenCautionDialogOfEmptyCrops (item);
									UIController.HarvestPopUpClose ();
						
									// ドラッグしたときの位置に戻す
									m_HitUI.transform.localPosition = m_MoveUIBeganPos;
									if (m_HitUI.animation != null && m_HitUI.animation ["ReleaseObjectAnimation"] != null) {
										m_HitUI.animation.Play ("ReleaseObjectAnimation");
									}
									//タッチ状態のフラグをリセット
									m_UITouchFlag = false;
									m_TouchableFlag = false;
									m_MoveUIFlag = false;
									m_SeedsFlag = false;

									// m_HitUIのnullの場合の例外を防ぐ.
									if (m_HitUI != null) {
										m_HitUI = null;
									}
									if (!Property.release) {
										Debug.Log ("Species is not enough!!");
									}
								} else if (PlayerController.GetFreeCatCount () < 1 && !m_AlreadyFarmingFlag) {
									// 猫が働ける状態にない場合はダイアログを表示する
									UIController.OpenCatEmptyDialog ();
									//タッチ状態のフラグをリセット
									m_UITouchFlag = false;
									m_TouchableFlag = false;
									m_MoveUIFlag = false;
									if (!Property.release) {
										Debug.Log ("Free cat is not enough!!");
									}
								}
							
								// 栽培地の上に置いたボタンがNONEでタップできなくなるのを防止
								if (!m_SeedsFlag) {
									//なにも（ボタン以外）もタップできない状態になるのを防ぐ処理
									m_TouchableFlag = false;
								}
								// Returning here stops processing of every remaining hit in this
								// sweep, not just this field.
								return;
							}

							// 栽培地の状態を、植える種の種類をもとにセットする
							fieldManager.CheckType (m_HitUI.transform.name);
							// CheckType has already set the field's state from the seed name. The
							// popup entry is then deactivated and the effect is spawned with a
							// null offset, so no depth adjustment is applied.
							UIController.HarvestPopUpPartActiveNon (m_HitUI.gameObject);

							// 栽培地に栽培中のエフェクトを表示する
							// エフェクトの奥行き調整は不要
							CreateUseItems (hitObj.transform, (ItemList)(int)Enum.Parse (typeof(ItemList), m_HitUI.name), null);
						}
					}

				} else if (flowerManager != null) {
				
					// 花壇
					if ((hitObj.transform.gameObject == m_HitObj || m_IsFlowerBedSeed) &&
						hitObj.transform.GetComponent<FlowerBedManager> ().m_GrowState == FlowerBedManager.GrowState.NONE) {
						// This mirrors the field path above, using m_IsFlowerBedSeed so one drag
						// can plant on several empty flower beds.
						m_IsFlowerBedSeed = true;
						if (m_HitUI != null) {
							// 花の種の名前となる
							string seedName = m_HitUI.transform.name;

							// As with fields, the UI object's name must parse as an ItemList
							// value, or Enum.Parse throws.
							ItemList item = (ItemList)(int)Enum.Parse (typeof(ItemList), seedName);
				
							//　既に栽培中かどうかを見る
							m_AlreadyFarmingFlag = CatController.IsAlreadyWorking (item);

							// 所持アイテムの数 0以下か、猫の空き状態がない場合
							// 栽培をキャンセルして、元の場所に戻す
							Transform flowerFocus = m_HitObj.transform.FindChild ("Focus");
							if (flowerFocus != null) {
								flowerFocus.gameObject.SetActive (false);
							}

							// The cancel rule is the same as for fields: no seeds in stock, or no
							// free cat and none already growing this flower.
							if (PlayerController.GetItemCount (item) < 1 ||
								(PlayerController.GetFreeCatCount () < 1 && !m_AlreadyFarmingFlag)) {
								UIController.FlowerBedPopUpClose ();
								if (PlayerController.GetItemCount (item) < 1 && !m_IsFlowerBedSeed) {

									UIController.OpenCautionDialogOfEmptyFlowerSeed (item);
									UIController.FlowerBedPopUpClose ();
						
									// ドラッグしたときの位置に戻す
									m_HitUI.transform.localPosition = m_MoveUIBeganPos;
									if (m_HitUI.animation != null && m_HitUI.animation ["ReleaseObjectAnimation"] != null) {
										m_HitUI.animation.Play ("ReleaseObjectAnimation");
									}
									//タッチ状態のフラグをリセット
									m_UITouchFlag = false;
									m_TouchableFlag = false;
									m_MoveUIFlag = false;
									m_IsFlowerBedSeed = false;

									// m_HitUIのnullの場合の例外を防ぐ.
									if (m_HitUI != null) {
										m_HitUI = null;
									}

									if (!Property.release) {
										Debug.Log ("Species is not enough!!");
									}
								} else if (PlayerController.GetFreeCatCount () < 1 && !m_AlreadyFarmingFlag) {
									// 猫が働ける状態にない場合はダイアログを表示する
									UIController.OpenCatEmptyDialog ();
									//タッチ状態のフラグをリセット
									m_UITouchFlag = false;
									m_TouchableFlag = false;
									m_MoveUIFlag = false;
									if (!Property.release) {
										Debug.Log ("Free cat is not enough!!");
									}
								}
							
								// 栽培地の上に置いたボタンがNONEでタップできなくなるのを防止
								if (!m_IsFlowerBedSeed) {
									//なにも（ボタン以外）もタップできない状態になるのを防ぐ処理
									m_TouchableFlag = false;
								}
								// This return ends the whole sweep, so beds later in the hit list
								// are not planted in this call.
								return;
							}

							// 花壇の状態を、植える種の種類をもとにセットする
							flowerManager.PlantFlowerSeed (m_HitUI.transform.name);
							// After PlantFlowerSeed sets the bed's growth from the seed name, the
							// popup entry is deactivated. The effect is offset to (0, 3.5, -7) so
							// it sits correctly over the bed.
							UIController.FlowerBedPopUpPartActiveNon (m_HitUI.gameObject);

							// 栽培地に栽培中のエフェクトを表示する
							// エフェクトの奥行き調整 yは10でちょうどよいが、花壇の位置によって変わってくるため変更
							CreateUseItems (hitObj.transform, (ItemList)(int)Enum.Parse (typeof(ItemList), m_HitUI.name), new Vector3 (0f, 3.5f, -7f));
						}
					}
				} else if (animalManager != null) {
					// 転がりペット
					if (animalManager.m_State == AnimalManager.AnimalState.NONE
						&& m_HitUI != null
						&& m_HitUI.transform.name != "WateringCan"
						&& m_HitUI.transform.parent == UIController.sInstance.m_AnimalPopUp.transform) {

						// Unlike the other branches, the item comes from the sprite's texture name
						// rather than the UI object's name. The dragged item must therefore have
						// an exSprite component.
						exSprite spriteRenderer = m_HitUI.GetComponent<exSprite> ();
						//必要個数確認
						ItemList item = SpriteUtility.GetItemFromSpriteName (spriteRenderer.textureName);
						// The popup the item was dragged from is its parent. The parent check in
						// the condition above guarantees that parent is the animal popup.
						AnimalPopUp animalPopUp = m_HitUI.transform.parent.GetComponent<AnimalPopUp> ();

                        // ドームペットのオブジェクトを取得する
                        DomesticAnimalManager domesticAnimalManager = hitObj.transform.parent.parent.GetComponent<DomesticAnimalManager>();
                        // Feeding needs three things: the animal accepts this item, the hit's
                        // grandparent carries a DomesticAnimalManager, and the popup belongs to
                        // that same dome pet. The grandparent lookup assumes the hit sits at least
                        // two levels deep in the hierarchy.
                        if (animalManager.CheckAnimal(item.ToString()) && domesticAnimalManager != null && animalPopUp.IsSameObject(domesticAnimalManager)) {
							
							//　既に栽培中かどうかを見る
							m_AlreadyAimalCareFlag = CatController.IsAlreadyWorking (animalManager.m_Parent.gameObject);

							// Unlike the seed paths, the animal path has no drag-over flag, so
							// each cancel decision applies to this pet alone.
							if (PlayerController.GetItemCount (item) < 1 || (PlayerController.GetFreeCatCount () < 1 && !m_AlreadyAimalCareFlag)) {
								
								UIController.AnimalPopUpClose ();

								if (PlayerController.GetItemCount (item) < 1) {
									
									UIController.OpenCautionDialogOfEmptyCrops (item);
									UIController.AnimalPopUpClose ();
									
									// ドラッグしたときの位置に戻す
                                    m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                                    m_HitUI.animation.Play ("ReleaseObjectAnimation");

									//タッチ状態のフラグをリセット
									m_UITouchFlag = false;
									m_TouchableFlag = false;
									m_MoveUIFlag = false;
						
									// m_HitUIのnullの場合の例外を防ぐ.
									if (m_HitUI != null) {
										m_HitUI = null;
									}
									if (!Property.release) {
										Debug.Log ("Species is not enough!!");
									}
								} else if (PlayerController.GetFreeCatCount () < 1 && !m_AlreadyAimalCareFlag) {
									
									// 猫が働ける状態にない場合はダイアログを表示する
									UIController.OpenCatEmptyDialog ();
									UIController.AnimalPopUpClose ();
									// ドラッグしたときの位置に戻す
									m_HitUI.transform.localPosition = m_MoveUIBeganPos;
									m_HitUI.animation.Play ("ReleaseObjectAnimation");

									//タッチ状態のフラグをリセット
									m_UITouchFlag = false;
									m_TouchableFlag = false;
									m_MoveUIFlag = false;

									// m_HitUIのnullの場合の例外を防ぐ.
									if (m_HitUI != null) {
										m_HitUI = null;
									}

									if (!Property.release) {
										Debug.Log ("Free cat is not enough!!");
									}
								}
                                // Unlike the seed paths, m_TouchableFlag is cleared here on every
                                // cancel.
                                m_TouchableFlag = false;

								return;
							}
							// The item is converted back to its enum name so
							// AnimalManager.CheckType can compare it as a string.
							string itemName = item.ToString ();
                            
                            // ちゃんとエサをやっていたかを、転がりペット側でチェックし、あっていたら変数を変える
							if (hitObj.transform.GetComponent<AnimalManager> ().CheckType (itemName)) {
								// The flag, the effect at offset (1, 3, -1), the popup update and
								// m_LastHitAnimal are set only when CheckType confirms the food
								// suits this pet.
								m_CareAnimalFlag = true;
								CreateUseItems (hitObj.transform, (ItemList)(int)Enum.Parse (typeof(ItemList), itemName), new Vector3 (1f, 3f, -1f));
								UIController.AnimalPopUpPartActiveNon (m_HitUI);
								m_LastHitAnimal = hitObj.transform.gameObject;
							}
						}
					}
				} else if (explorerManager != null) {
					// Explorer(オブジェクトを掘る)
					if ((hitObj.transform.gameObject == m_HitObj) &&
					    hitObj.transform.GetComponent<ExplorerManager> ().m_ExplorerState == ExplorerManager.ExplorerState.NONE &&
						!explorerManager.IsWorkingCat &&
					    m_HitUI != null) {

						// The explorer path accepts only the exact target object, only when it is
						// idle and no cat is already working on it. So unlike fields it never
						// chains across several objects in one drag.
						ItemList item = (ItemList)(int)Enum.Parse (typeof(ItemList), m_HitUI.transform.name);
                        
						// 所持アイテムの数 0以下か、猫の空き状態がない場合
						// Explore作業中止して、元に戻す
						if (PlayerController.GetItemCount (item) < 1 || PlayerController.GetFreeCatCount () < 1) {
							
							// This free-cat check ignores cats already working, which differs from
							// the field, flower and animal paths.
							UIController.ExplorerPopUpClose ();

							if (PlayerController.GetItemCount (item) < 1) {
								
								UIController.OpenCautionDialogOfEmptyExplorerScoop (item);
								UIController.ExplorerPopUpClose ();
								
								// ドラッグしたときの位置に戻す
								m_HitUI.transform.localPosition = m_MoveUIBeganPos;
								if (m_HitUI.animation != null && m_HitUI.animation ["ReleaseObjectAnimation"] != null) {
									m_HitUI.animation.Play ("ReleaseObjectAnimation");
								}

								//タッチ状態のフラグをリセット
								m_UITouchFlag = false;
								m_TouchableFlag = false;
								m_MoveUIFlag = false;
					
								// m_HitUIのnullの場合の例外を防ぐ.
								if (m_HitUI != null) {
									m_HitUI = null;
								}
								if (!Property.release) {
									Debug.Log ("Species is not enough!!");
								}
							} else if (PlayerController.GetFreeCatCount () < 1) {
								
								// 猫が働ける状態にない場合はダイアログを表示する
								UIController.OpenCatEmptyDialog ();
								//タッチ状態のフラグをリセット
								m_UITouchFlag = false;
								m_TouchableFlag = false;
								m_MoveUIFlag = false;
								if (!Property.release) {
									Debug.Log ("Free cat is not enough!!");
								}
							}
							return;
						}

						// StartExploring receives the dragged item's name. The popup entry is then
						// deactivated and the effect is spawned with the same offset used for
						// flower beds.
						explorerManager.StartExploring (m_HitUI.transform.name);
						UIController.ExplorerPopUpPartActiveNon (m_HitUI.gameObject);

						// EXplayer上にExplorer中のエフェクトを表示する
						// エフェクトの奥行き調整 yは10でちょうどよいが、EXplorerの位置によって変わってくるため変更
						CreateUseItems (hitObj.transform, (ItemList)(int)Enum.Parse (typeof(ItemList), m_HitUI.name), new Vector3 (0f, 3.5f, -7f));
					}
				} else {
					// 他のオブジェクト
					if (m_HitUI.transform.name == "FRUITBASKET") {
						// The fruit basket uses the tree from m_HitObj, not from the hit. A hit
						// named Fruit_0 through Fruit_7 is cut only when it has a FruitManager and
						// m_HitObj has a TreeManager.
						TreeManager hitTree = m_HitObj.GetComponent<TreeManager> ();
						for (int i = 0; i < 8; i++) {
							if (hitObj.transform.name == "Fruit_" + i) {
								// 成長状態である果物かどうかをチェック
								FruitManager fruit = hitObj.transform.GetComponent<FruitManager> ();

								// 木のタップが確保されていない時点で狩り取るのを抑止
								if (fruit != null && hitTree != null) {
									// CheckFruit runs after FruitCut, so the tree re-evaluates its
									// fruit once this one is removed.
									m_FruitTouchFlag = true;
									fruit.FruitCut ();
									hitTree.CheckFruit ();
									UIController.TreePopUpPartActiveNon (m_HitUI);
								}
							}
						}
					}

					//　施設にちょこっと触れた時
					if (hitObj.transform.gameObject == m_HitObj) {
						// Brushing the target object records it as a facility touch for use after
						// this method returns.
						m_FacilityTouchFlag = true;
						m_FacilityTouchObj = m_HitObj;
					}
				}

				//つるはしで岩を壊す処理
				if (m_HitUI.transform.name == "PICKAX" && m_HitObj == hitObj.transform.gameObject) {
					// The pickax acts only on the target object, and only when that object is a
					// rock in state NONE.
					RockManager hitRock = hitObj.transform.GetComponent<RockManager> ();

					if (hitRock != null && hitRock.GetState () == RockManager.RockState.NONE) {
						// One pickax is consumed and a cat is sent, using the rock's name as the
						// job key.
						if (PlayerController.GetItemCount (ItemList.PICKAX) > 0 && PlayerController.GetFreeCatCount () > 0) {
							PlayerController.AddItemCount (ItemList.PICKAX, -1);

							hitRock.SetDestroy ();
							GoCat (hitRock.name);
							
							CreateUseTool (hitObj.transform, "pickax");
							m_HitUI.animation.Play ("ReleaseObjectAnimation");
							m_HitUI.transform.localPosition = m_MoveUIBeganPos;
							UIController.PickaxPopUpClose ();
						} else if (PlayerController.GetItemCount (ItemList.PICKAX) < 1) {
                            // The caution dialog reads the short tool from the "ItemId" key,
                            // stored as the ItemList value cast to int.
                            var args = new Dictionary<String, int> {
                                {"ItemId",(int)ItemList.PICKAX
                                }
                            };
                            UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_TOOL, args);
							// This shortage path does not return, so the loop moves on to the
							// remaining hits and tool checks.
							m_UITouchFlag = false;
							m_TouchableFlag = false;
							m_MoveUIFlag = false;
							
							m_HitUI.animation.Play ("ReleaseObjectAnimation");
							m_HitUI.transform.localPosition = m_MoveUIBeganPos;
							UIController.PickaxPopUpClose ();
						} else if (PlayerController.GetFreeCatCount () < 1) {
							UIController.OpenCatEmptyDialog ();
							// ドラッグしたときの位置に戻す
							m_HitUI.transform.localPosition = m_MoveUIBeganPos;
							m_HitUI.animation.Play ("ReleaseObjectAnimation");

							//タッチ状態のフラグをリセット
							m_UITouchFlag = false;
							m_TouchableFlag = false;
							m_MoveUIFlag = false;
							UIController.PickaxPopUpClose ();

							// m_HitUIのnullの場合の例外を防ぐ.
							if (m_HitUI != null) {
								m_HitUI = null;
							}
							if (!Property.release) {
								Debug.Log ("Free cat is not enough!!");
							}
							// Only the no-free-cat case returns early. Here m_HitUI is cleared,
							// and any later tool check that reads m_HitUI.transform would fail if
							// the loop went on.
							return;
						}
					}
				}

				//斧で木を切る処理
				if (m_HitUI.transform.name == "AX" && m_HitObj == hitObj.transform.gameObject && !m_CutTreeFlag) {
					// The flag is set before any check, so the ax block runs at most once while it
					// stays true. Nothing in this method clears it.
					m_CutTreeFlag = true;
					TreeManager catchTree = hitObj.transform.GetComponent<TreeManager> ();
					ObstacleTreeManager catchObstacleTree = hitObj.transform.GetComponent<ObstacleTreeManager> ();

					if (PlayerController.GetItemCount (ItemList.AX) > 0 && PlayerController.GetFreeCatCount () > 0) {
						
						if (catchTree != null && hitObj.transform.gameObject == m_HitObj) {
							
							//DIE状態の時だけ斧を使える
							if (catchTree.m_State == TreeManager.TreeState.DIE) {
								// Only a dead tree can be cut. Its state goes back to NONE and its
								// mesh collider is disabled, so the same tree is not hit again.
								catchTree.m_State = TreeManager.TreeState.NONE;
								
								// The collider helper's auto-resize is turned off together with
								// disabling the collider.
								MeshCollider object1Collider = catchTree.GetComponent<MeshCollider> ();
								if (object1Collider != null) {
									object1Collider.enabled = false;
									exCollisionHelper ch = catchTree.GetComponent<exCollisionHelper> ();
									if (ch != null) {
										ch.autoResizeCollision = false;
									}
								}
								GoCat ("TREEDESTROY");
								CreateUseItems (catchTree.transform, ItemList.AX);
								PlayerController.AddItemCount (ItemList.AX, -1);
								
								m_HitUI.animation.Play ("ReleaseObjectAnimation");
								m_HitUI.transform.localPosition = m_MoveUIBeganPos;
								UIController.AXPopUpClose ();
							}
						} else if (catchTree == null && catchObstacleTree != null) {
							//　切り株のコライダーを先に無効化しないと、処理が2回通りすさまじい勢いで枝を壊していく
							MeshCollider obstacleCollider = catchObstacleTree.GetComponent<MeshCollider> ();
							
							// Because the collider is disabled right after this check, a second
							// hit on the same stump in this sweep finds it disabled and does
							// nothing.
							if (obstacleCollider != null && obstacleCollider.enabled) {
								obstacleCollider.enabled = false;
								exCollisionHelper ch = catchObstacleTree.GetComponent<exCollisionHelper> ();
								if (ch != null) {
									ch.autoResizeCollision = false;
								}
								// Stump removal spends one ax and sends a cat with the same
								// "TREEDESTROY" job key used for dead trees.
								CreateUseItems (catchObstacleTree.transform, ItemList.AX);
								PlayerController.AddItemCount (ItemList.AX, -1);
								GoCat ("TREEDESTROY");
								
								m_HitUI.animation.Play ("ReleaseObjectAnimation");
								m_HitUI.transform.localPosition = m_MoveUIBeganPos;
								UIController.AXPopUpClose ();
							}
						}

					} else if (PlayerController.GetItemCount (ItemList.AX) < 1) {

                        // This is the same tool-shortage dialog as for the pickax, keyed by the
                        // ax's ItemList value.
                        var args = new Dictionary<String, int> {
                            {"ItemId",(int)ItemList.AX
                            }
                        };
                        UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_TOOL, args);
						// With the ax out of stock, the touch flags are cleared but the loop
						// carries on over later hits.
						m_UITouchFlag = false;
						m_TouchableFlag = false;
						m_MoveUIFlag = false;
						
						m_HitUI.animation.Play ("ReleaseObjectAnimation");
						m_HitUI.transform.localPosition = m_MoveUIBeganPos;
						UIController.AXPopUpClose ();
					} else if (PlayerController.GetFreeCatCount () < 1) {

						UIController.OpenCatEmptyDialog ();
						// ドラッグしたときの位置に戻す
						m_HitUI.transform.localPosition = m_MoveUIBeganPos;
						m_HitUI.animation.Play ("ReleaseObjectAnimation");
						//タッチ状態のフラグをリセット
						m_UITouchFlag = false;
						m_TouchableFlag = false;
						m_MoveUIFlag = false;
						UIController.AXPopUpClose ();

						// m_HitUIのnullの場合の例外を防ぐ.
						if (m_HitUI != null) {
							m_HitUI = null;
						}
						if (!Property.release) {
							Debug.Log ("Free cat is not enough!!");
						}
						return;
					}
				}

				//じょうろで木を成長させる処理
				if (m_HitUI.transform.name == "WateringCan" && m_HitObj == hitObj.transform.gameObject) {
					// The watering can acts only on the target object.
					TreeManager catchTree = hitObj.transform.GetComponent<TreeManager> ();

					// Watering proceeds if a cat is free, or if a cat is already working on the
					// tree's grow item. m_GrowItem is cast to ItemList for that check.
					if (PlayerController.GetFreeCatCount () > 0 || (catchTree != null && CatController.IsAlreadyWorking ((ItemList)catchTree.m_GrowItem))) {
						
						if (catchTree != null && hitObj.transform.gameObject == m_HitObj) {
							//WAIT状態の時だけつぼみ状態になる
							if (catchTree.m_State == TreeManager.TreeState.WAIT || catchTree.m_State == TreeManager.TreeState.NONE) {
								// Growth starts from either WAIT or NONE. In any other state
								// nothing happens and the can stays where it was dropped.
								catchTree.SetGrowStart ();

								m_HitUI.animation.Play ("ReleaseObjectAnimation");
								m_HitUI.transform.localPosition = m_MoveUIBeganPos;
								UIController.TreePopUpClose ();
							}
						}
					} else {

						// This runs only when no cat is free and none is already on the tree's
						// grow item. Unlike the tool paths it does not return, so the loop keeps
						// going with m_HitUI cleared.
						UIController.OpenCatEmptyDialog ();
						// ドラッグしたときの位置に戻す
						m_HitUI.transform.localPosition = m_MoveUIBeganPos;
						m_HitUI.animation.Play ("ReleaseObjectAnimation");
						//タッチ状態のフラグをリセット
						m_UITouchFlag = false;
						m_TouchableFlag = false;
						m_MoveUIFlag = false;
						UIController.TreePopUpClose ();

						// m_HitUIのnullの場合の例外を防ぐ.
						if (m_HitUI != null) {
							m_HitUI = null;
						}
						if (!Property.release) {
							Debug.Log ("Free cat is not enough!!");
						}
					}
				}
			}
		}
		// Reached after every hit has been processed without an early cancel.
		return;
	}

	// タッチ状態をすべてリセットする
	public void ResetUITouchFlags ()
	{
		// Clears the same three flags that the cancel paths above clear inline.
		m_UITouchFlag = false;
		m_TouchableFlag = false;
		m_MoveUIFlag = false;
	}

	/// <summary>
	/// touchType must be exactly "Began", "Moved", "Ended" or "EndedObj"; any other string, or a
	/// hit without a ButtonManager, does nothing. Each callback fires only when its delegate is
	/// set. "EndedObj" fires the end callback without playing the release animation.
	/// </summary>
	public void ButtonCheck (GameObject hitObj, string touchType)
	{
		ButtonManager button = hitObj.GetComponent<ButtonManager> ();

		if (button != null) {
            switch (touchType) {
            case "Began":
                if (button.MethodToInvoke != null ) {
                    button.OnTouchBeganCallBack ();
                }

                button.StartAnimation ("Press");
                break;
            case "Moved":
                if (button.MethodToMoved != null ) {
                    button.OnTouchMoveCallBack ();
                }
                
                button.StartAnimation ("Release");
                break;
            case "Ended":
                if (button.MethodToEnded != null) {
                    button.OnTouchEndCallBack ();
                }
                
                button.StartAnimation ("Release");
                break;
            case "EndedObj":
                if (button.MethodToEnded != null) {
                    button.OnTouchEndCallBack ();
                }
                break;
            }
		}
	}

	/// <summary>
	/// Plain board objects with a BoxCollider always count as touched. Any other collider goes
	/// through the per-pixel alpha test.
	/// </summary>
	public bool TextureAlphaCheck (RaycastHit hitObj)
	{
		BoxCollider boardCollider = hitObj.collider as BoxCollider;

		if (boardCollider != null) { //オブジェクトの画像を含んでないただの板ポリゴンの時
			return true;
            
		} else { //通常（オブジェクトの画像を元にしたコライダー
			return _IsTouchObject (hitObj);
		}
	}

	/// <summary>
	/// Returns false unless the hit has an ObjectManager and an exSprite, and its MeshCollider is
	/// either absent or enabled. It then tests the alpha of the pixel at the hit's texture
	/// coordinate.
	/// </summary>
	bool _IsTouchObject (RaycastHit hit)
	{
		if (hit.transform.GetComponent<ObjectManager> () == null) {
			return false;
		}

		exSprite spriteRenderer = hit.transform.GetComponent<exSprite> ();

		if (spriteRenderer == null) {
			return false;
		}

		MeshCollider collider = hit.transform.GetComponent<MeshCollider> ();
		if (collider != null && !collider.enabled) {
			return false;
		}

		// The atlas touch texture takes priority. It must be readable on the CPU for GetPixel to
		// work.
		if (spriteRenderer.atlas != null && spriteRenderer.atlas.touchTexture != null) {

			// Get Image from exSprite
			Texture2D image = spriteRenderer.atlas.touchTexture;
			
			//hitしたポジション
			Vector2 pixelUV = hit.textureCoord;
			
			//Pos Pixel
			int x = Mathf.Clamp (Mathf.RoundToInt (image.width * pixelUV.x), 0, image.width - 1);
			// The UV is scaled to pixels and clamped to the last index. Example: width 256 with u
			// = 0.5 gives 128, while u = 1.0 gives 256, which is clamped to 255.
			int y = Mathf.Clamp (Mathf.RoundToInt (image.height * pixelUV.y), 0, image.height - 1);
    
			// Any alpha above zero counts as a touch, so even a nearly transparent edge pixel is
			// hit.
			return (image.GetPixel (x, y).a != 0);
		}

		//通常の処理
		Renderer renderer = spriteRenderer.renderer;
		
		if (renderer != null && renderer.sharedMaterial != null) {
			Texture image = renderer.sharedMaterial.mainTexture;
			
			// The fallback reads only RenderTextures. It makes the render texture active, copies
			// one pixel into a temporary 1x1 texture and restores the previous active target. Any
			// other texture type returns false.
			if (image != null && image is RenderTexture) {
				RenderTexture oldRenderTexture = RenderTexture.active;
				Texture2D tex = new Texture2D (1, 1, TextureFormat.ARGB32, false);
				RenderTexture.active = image as RenderTexture;

				//hitしたポジション
				Vector2 pixelUV = hit.textureCoord;
				
				//Pos Pixel
				int x = Mathf.Clamp (Mathf.RoundToInt (image.width * pixelUV.x), 0, image.width - 1);
				int y = Mathf.Clamp (Mathf.RoundToInt (image.height * pixelUV.y), 0, image.height - 1);

				tex.ReadPixels (new Rect (x, y, 1, 1), 0, 0);
				bool isTouchObject = tex.GetPixel (0, 0).a > 0;
				// The temporary texture is destroyed before the active render target is restored,
				// so nothing is left over per call.
				DestroyImmediate (tex);
				RenderTexture.active = oldRenderTexture;
				return isTouchObject;
			}
		}
		// Reached when the sprite has no touch texture and no readable RenderTexture, so the hit
		// is treated as not touching.
		return false;
	}

	/// <summary>
	/// A null list counts as touchable. The result is false only when the hit is one of the two
	/// named background colliders, the list holds more than one hit, and at least one hit has a
	/// MeshCollider. Example: BushCollider plus a tree with a mesh collider gives false, so the
	/// tree takes the touch.
	/// </summary>
	public bool UnImportantBoxColliderCheck (RaycastHit hitObj, RaycastHit[] hitObjects)
	{
		if(hitObjects == null) {
			return true;
		}
		switch (hitObj.transform.name) {
		case "Bg_Wavegradetion":
		case "BushCollider":
			{
                // ボックスコライダーしかないもの以外は押せないようにする
                bool otherObjectFlag = false;
				foreach (RaycastHit hit in hitObjects) { 
					if (hit.transform.GetComponent<MeshCollider>() != null) {
                        otherObjectFlag = true;
                        break;
                    }
				}
				if (hitObjects.Length > 1 && otherObjectFlag) {
					return false;
				}
				break;
			}
		}
		return true;
	}

	/// <summary>
	/// Enters placement mode for an object being bought or moved. The flags are set first, so they
	/// change even when the item has no ObjectManager.
	/// </summary>
	public void ItemDisposition (GameObject item, bool purchaseFlag ,bool ruby)
	{
		m_MovingObjFlag = false;
		m_MovingModeFlag = true;
		m_OthersTouchFlag = false;
		m_ObjTouchFlag = false;

		// Purchase and reposition are mutually exclusive: exactly one of m_PurchaseFlag and
		// m_RepositFlag ends up true.
		if (purchaseFlag) {
			m_PurchaseFlag = true;
			m_RepositFlag = false;
		} else {
			m_PurchaseFlag = false;
			m_RepositFlag = true;
		}
		m_RubyPurchaseFlag = ruby;
		m_RubyPurchaseOKFlag = false;

		m_HitObj = item;
		m_MovingObjInfo = item;
		exSprite spriteRenderer = m_HitObj.GetComponent<exSprite> ();
		ObjectManager objectManager = m_HitObj.GetComponent<ObjectManager> ();
		// Everything that colours, checks or opens the move assist needs an ObjectManager. Without
		// one, only the flags above and m_HitObj change.
		if (objectManager != null) { //１：壁紙、床, 4:小屋,牧草地、　9：木、岩、町の看板
			objectManager.m_IsBlink = true;
			ObjectManager.m_MovingObject = objectManager;

			// m_SideDiamond to diamondSize
			int diamondSize = -1;
			// m_SideDiamond must be 1, 4, 9 or DIAMOND_SIXTEEN. Any other value logs an error and
			// keeps -1, which later marks the object red and unplaceable.
			if (objectManager.m_SideDiamond == 1) {
				diamondSize = (int)DiamondSize.ONE;
			} else if (objectManager.m_SideDiamond == 4) {
				diamondSize = (int)DiamondSize.FOUR;
			} else if (objectManager.m_SideDiamond == 9) {
				diamondSize = (int)DiamondSize.NINE;
			} else if (objectManager.m_SideDiamond == DIAMOND_SIXTEEN) {
				diamondSize = (int)DiamondSize.SIXTEEN;
			} else {
				Debug.LogError (objectManager.name + "'s sideDiamond is invalid. " + objectManager.m_SideDiamond);
			}

			// The object is white and placeable only when its size is valid and MapController
			// reports enough free space at its map id.
			if(diamondSize != -1 && MapController.IsSpaced(objectManager.m_MapId, diamondSize,  objectManager)) {
				//設置可能なら白色
				objectManager.TapWhite ();
				objectManager.m_BlinkColorFlag = false;
				m_CanPutFlag = true;

			} else {
				objectManager.TapRed ();
				objectManager.m_BlinkColorFlag = true;
				m_CanPutFlag = false;
			}

            int forceMapID;
            // For a forced disposition, the forced map id is assigned, the move is treated as a
            // purchase and moving mode ends at once. The move assist and collider change are
            // skipped.
            if (!ForceDispositionManager.IsForceDisposition(objectManager, out forceMapID))
            {
                OpenObjectMoveAssist(objectManager.transform.position, objectManager.m_SideDiamond, 
                objectManager.gameObject, m_PurchaseFlag);
                ColliderChange (objectManager, true);
            }
            else
            {
                objectManager.m_MapId = forceMapID;
                m_PurchaseFlag = true;
                sInstance.MovingModeEnd(true);
            }
		}
	}
}
