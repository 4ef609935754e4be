/*
 * Turns the first touch into a touch phase each frame, or the left mouse button when no touch is
 * present, and runs the matching stage of a tap, long-press and drag interaction with objects in
 * the game world. Began raycasts under the press point, picks one object into m_HitObj and fires
 * immediate reactions such as harvesting. Stationary and Moved count hold time until that object
 * is lifted into moving mode, and Moved also drags a lifted object across the map grid. Ended
 * hands the tap to whichever components the object carries. The stages share state mainly through
 * TouchController fields, so later phases act on what the last Began frame recorded.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class TouchController : MonoBehaviour
{
        /// <summary>
        /// Hold timing adds Time.deltaTime on each call, so the timings below assume one call per
        /// frame. Each call runs at most one of the four phase branches. Several paths return
        /// early, which skips the shared cleanup that follows them.
        /// </summary>
        public void CheckMoveGameObj()
        {
                // With no input, touchPos stays zero and the phase stays Canceled, which matches
                // none of the first three branches. Only a pending m_MoveGameObjectBeganFlag can
                // still send such a frame to the end branch.
                Vector3 touchPos = Vector3.zero;
                TouchPhase touchPhase = TouchPhase.Canceled;
                // A real touch always takes precedence over the mouse. Only finger 0 is read, so
                // extra fingers don't affect this logic.
                if (Input.touchCount > 0) {
                        touchPos = Input.GetTouch(0).position;
                        touchPhase = Input.GetTouch(0).phase;
                }
                else {
                        // On the mouse press frame, m_PrevInputPosition is recorded but touchPos
                        // is left at zero. This is why the Began branch raycasts from
                        // m_PrevInputPosition rather than from touchPos.
                        if (Input.GetMouseButtonDown(0)) {
                                touchPhase = TouchPhase.Began;
                                m_PrevInputPosition = Input.mousePosition;
                        }
                        else if ((m_PrevInputPosition == Input.mousePosition) && (Input.GetMouseButton(0))) {
                                touchPhase = TouchPhase.Stationary;
                                touchPos = Input.mousePosition;
                        }
                        else if ((m_PrevInputPosition != Input.mousePosition) && (Input.GetMouseButton(0))) {
                                touchPhase = TouchPhase.Moved;
                                touchPos = Input.mousePosition;
                        }
                        else if (Input.GetMouseButtonUp(0)) {
                                // The release frame reports Ended with the cursor position. A
                                // frame with no button activity keeps the Canceled default.
                                touchPhase = TouchPhase.Ended;
                                touchPos = Input.mousePosition;
                        }
                }
                // Began resets the per-touch state, reacts to everything under the press point,
                // and decides which object, if any, this touch is about.
                if (touchPhase == TouchPhase.Began) {
                        // For a real touch, the press position is copied here so that this raycast
                        // and the later Stationary raycast both use it. m_MoveGameObjectBeganFlag
                        // makes the end branch run once for the touch even if it never reports
                        // Ended, for example when the finger disappears and the phase falls back
                        // to Canceled.
                        if (Input.touchCount > 0) {
                                m_PrevInputPosition = touchPos;
                                m_MoveGameObjectBeganFlag = true;
                        }
                        // The slide start is converted through m_TouchAssistCamera, the same
                        // camera Moved uses for the current position. The 0.3 slide threshold
                        // there is therefore measured in that camera's world units.
                        m_SlideTouchBeganPos = m_TouchAssistCamera.ScreenToWorldPoint(m_PrevInputPosition);
                        m_CameraTouchBeganPos = this.m_GameCamera.transform.position;
                        m_TouchMoveCount = 0;
                        m_Reverb_X = 0f;
                        m_Reverb_Y = 0f;
                        // These flags describe one touch and are reset so state from the previous
                        // touch can't leak in. m_ObjTouchFlag means an object was accepted.
                        // m_AreaTapMoveFlag means the touch turned into a slide. m_StartHarvest
                        // means a harvest began on press.
                        m_ObjTouchFlag = false;
                        m_AreaTapMoveFlag = false;
                        m_OthersTouchFlag = true;
                        m_StartHarvest = false;
                        m_SelectOrderCat = false;
                        // m_Deltatime is the hold timer for lifting. Starting it at zero makes the
                        // 0.1 and 0.4 second thresholds count from this press.
                        m_Deltatime = 0f;
                        RaycastHit hitGameObj;
                        bool selectObj = false;
                        // Candidates are collected first and chosen afterwards, because the choice
                        // depends on how many candidates the ray found in total.
                        List<GameObject> touchGameObjectList = new List<GameObject>();
                        Ray ray = this.m_GameCamera.ScreenPointToRay(m_PrevInputPosition);
                        // Moving mode already has a lifted object. In that mode only the nearest
                        // hit is tested, to see whether the finger landed back on that object, and
                        // no new selection is made.
                        if (!m_MovingModeFlag) {
                                // RaycastAll returns every collider along the ray without sorting
                                // by distance. Both the per-tag reactions and the candidate order
                                // follow the order Unity returns them in.
                                RaycastHit[] hitArray = Physics.RaycastAll(ray);
                                foreach (RaycastHit hit in hitArray) {
                                        ObjectManager objectManager = hit.transform.GetComponent<ObjectManager>();
                                        // Only these three tags can become the selected object. An
                                        // object with an ObjectManager must also pass
                                        // TextureAlphaCheck, so a tap on a transparent part of its
                                        // sprite doesn't select it. An object without one is
                                        // accepted on its collider alone. Every candidate must
                                        // also pass UnImportantBoxColliderCheck against the full
                                        // hit list.
                                        if (hit.transform.tag == "GameObject" || hit.transform.tag == "OrderChara" || hit.transform.tag == "NonColorChangGameObject") {
                                                if ((TextureAlphaCheck(hit) && !selectObj) || objectManager == null) {
                                                        if (this.UnImportantBoxColliderCheck(hit, hitArray))
                                                                touchGameObjectList.Add(hit.transform.gameObject);
                                                }
                                        }
                                        else if (hit.transform.tag == "Chara") {
                                                Character charaScript = hit.transform.GetComponent<Character>();
                                                if (charaScript != null) {
                                                        charaScript.TapReaction();
                                                }
                                        }
                                        else if (hit.transform.tag == "FieldAnimal") {
                                                // The field animal managers are tried in a fixed
                                                // order: mole, crab, butterfly, then the second mole
                                                // type. Only the first component found is touched.
                                                MoleAnimationManager mole = hit.transform.GetComponent<MoleAnimationManager>();
                                                if (mole != null) {
                                                        mole.TouchAnimal();
                                                }
                                                else {
                                                        CrabAnimationManager crab = hit.transform.GetComponent<CrabAnimationManager>();
                                                        if (crab != null) {
                                                                crab.TouchAnimal();
                                                        }
                                                        else {
                                                                ButterflyAnimationManager butterfly = hit.transform.GetComponent<ButterflyAnimationManager>();
                                                                if (butterfly != null) {
                                                                        butterfly.TouchAnimal();
                                                                }
                                                                else {
                                                                        FunassyiMoleAnimationManager funassyiMole = hit.transform.GetComponent<FunassyiMoleAnimationManager>();
                                                                        if (funassyiMole != null) {
                                                                                funassyiMole.TouchAnimal();
                                                                        }
                                                                }
                                                        }
                                                }
                                                // A field animal hit ends the whole call. The
                                                // candidate list is dropped, and m_HitObj is cleared
                                                // so the later phases and the end branch have no
                                                // object. The popup closing and item lookup below
                                                // are skipped. Hits that came earlier in the array
                                                // have already had their reactions applied.
                                                m_HitObj = null;
                                                return;
                                        }
                                        else if (hit.transform.tag == "AreaCollider" || hit.transform.tag == "AreaObstacleCollider") {
                                                // Area colliders record the area that was touched,
                                                // and an obstacle collider clears that record.
                                                // Whichever area-type hit comes last in the array
                                                // decides the result. The record is cleared again at
                                                // the end of the touch unless the touch became a
                                                // slide.
                                                m_AreaObject = hit.transform.gameObject;
                                                m_AreaFlag = true;
                                                if (hit.transform.tag == "AreaObstacleCollider") {
                                                        m_AreaObject = null;
                                                        m_AreaFlag = false;
                                                }
                                        }
                                        if (hit.transform.name == "NetworkItem" || hit.transform.name == "LocalItem") {
                                                // These items hang under a rock, so the RockManager
                                                // is looked up on the parent. Collection is refused
                                                // while any dialog panel is in front.
                                                RockManager rm = hit.transform.parent.GetComponent<RockManager>();
                                                if (rm != null && Singleton<DialogManager>.I.ForefrontPanel == null) {
                                                        rm.GetRockStarItem();
                                                }
                                        }
                                        // Buttons of type Begin fire on press from this loop,
                                        // whatever their tag. Buttons of type Ended are handled in
                                        // the end branch instead.
                                        ButtonOnGame button = hit.transform.GetComponent<ButtonOnGame>();
                                        if ((button != null) && (button.touchType == ButtonOnGame.TouchType.Begin)) {
                                                button.Touch(touchPos);
                                        }
                                }
                                // isExtendField becomes true when more than one candidate was
                                // found and one of them is named CATHOUSE. Once set during this
                                // loop, it never returns to false.
                                bool isExtendField = false;
                                // The list is reversed, and each accepted candidate overwrites
                                // m_HitObj. After the loop, the selection is the accepted
                                // candidate that came earliest in the hit array.
                                touchGameObjectList.Reverse();
                                foreach (GameObject added in touchGameObjectList) {
                                        // Unity objects compare equal to null once their
                                        // GameObject has been destroyed, so such entries are
                                        // passed over.
                                        if (added == null) {
                                        } else {
                                                DecoPartTile tile = added.GetComponent<DecoPartTile>();
                                                foreach (GameObject duplicated in touchGameObjectList) {
                                                        if (touchGameObjectList.Count > 1 && duplicated.name == "CATHOUSE") {
                                                                isExtendField = true;
                                                        }
                                                }
                                                // With several candidates, a CATHOUSE is never
                                                // chosen, and a DecoPartTile is chosen only when a
                                                // CATHOUSE is also among them. Example: a tile plus
                                                // any other object selects the other object; a tile
                                                // plus a CATHOUSE selects the tile. A lone tile or a
                                                // lone CATHOUSE is chosen because the count is 1.
                                                if (touchGameObjectList.Count > 1 && added.name == "CATHOUSE") {
                                                        continue;
                                                }
                                                if (tile != null && !isExtendField && touchGameObjectList.Count > 1) {
                                                        continue;
                                                }
                                                selectObj = true;
                                                // m_OldHitObj keeps the previous selection so that
                                                // its Focus child can be hidden. When this loop
                                                // accepts several candidates, it ends up holding the
                                                // one accepted just before the final choice.
                                                if (m_OldHitObj != m_HitObj) {
                                                        m_OldHitObj = m_HitObj;
                                                }
                                                if (m_HitObj != added.transform.gameObject) {
                                                        m_HitObj = added.transform.gameObject;
                                                }
                                                if (m_OldHitObj != null) {
                                                        // Focus is hidden here only outside moving mode. The
                                                        // end branch shows Focus on the new selection once
                                                        // the tap completes.
                                                        Transform focus = m_OldHitObj.transform.FindChild("Focus");
                                                        if (focus != null && !m_MovingModeFlag) {
                                                                focus.gameObject.SetActive(false);
                                                        }
                                                }
                                                // Pressing again on the object that was lifted
                                                // earlier marks it as being dragged, which lets the
                                                // drag code in Moved move it.
                                                if (m_MovingObjInfo != null && m_HitObj == m_MovingObjInfo) {
                                                        m_MovingObjFlag = true;
                                                }
                                                m_ObjTouchFlag = true;
                                                // m_ObjButtonTouchFlag arms the single ButtonCheck
                                                // call that the end branch makes for this object.
                                                m_ObjButtonTouchFlag = true;
                                        }
                                }
                        }
                        else {
                                // In moving mode only the closest hit counts, under the same tag
                                // and alpha rules as above. On a match, m_HitObj is left unchanged
                                // and the lifted object becomes draggable again.
                                if (Physics.Raycast(ray, out hitGameObj, Mathf.Infinity)) {
                                        RaycastHit hit = hitGameObj;
                                        ObjectManager objectManager = hit.transform.GetComponent<ObjectManager>();
                                        if (hit.transform.tag == "GameObject" || hit.transform.tag == "OrderChara" || hit.transform.tag == "NonColorChangGameObject") {
                                                if (TextureAlphaCheck(hit) || objectManager == null) {
                                                        if (m_MovingObjInfo != null && hit.transform.gameObject == m_MovingObjInfo) {
                                                                m_MovingObjFlag = true;
                                                                m_ObjTouchFlag = true;
                                                        }
                                                }
                                        }
                                }
                        }
                        // Every press that reaches this point closes open popups, before the
                        // tapped object can open a new one on release.
                        UIController.AllPopUpClose();
                        // Immediate harvesting on press applies only to an object accepted by this
                        // touch outside moving mode. Components are tested in the order field,
                        // tree, flower bed, then an object named APIARY, and only the first one
                        // present acts. TapDark runs for any object with an ObjectManager, whether
                        // or not it harvested.
                        if (m_HitObj != null && !m_MovingModeFlag && m_ObjTouchFlag) {
                                ObjectManager objectMan = m_HitObj.GetComponent<ObjectManager>();
                                if (objectMan != null) {
                                        FieldManager FMan = m_HitObj.GetComponent<FieldManager>();
                                        FlowerBedManager FDMan = m_HitObj.GetComponent<FlowerBedManager>();
                                        TreeManager TMan = m_HitObj.GetComponent<TreeManager>();
                                        if (FMan != null) {
                                                // A finished field is harvested at once, and
                                                // m_StartHarvest is set. For the rest of this touch
                                                // that flag blocks lifting, the slide check, and the
                                                // field, flower bed and animal popups on release. It
                                                // also lets Moved harvest further finished plots
                                                // swept under the finger.
                                                if (FMan.m_State == FieldManager.FieldState.FINISH) {
                                                        m_StartHarvest = true;
                                                        FMan.CheckType("HARVEST");
                                                        SoundManager.GetInstance().Play(SoundManager.SE.PatchTap);
                                                }
                                        }
                                        else if (TMan != null) {
                                                if (TMan.m_State == TreeManager.TreeState.FINISH) {
                                                        // Only one fruit is cut per press: the loop stops at
                                                        // the first active fruit sprite that carries a
                                                        // FruitManager. This path leaves m_StartHarvest
                                                        // unchanged.
                                                        foreach (exSprite it in TMan.m_Fruits) {
                                                                if (it.gameObject.activeSelf) {
                                                                        FruitManager fruits = it.GetComponent<FruitManager>();
                                                                        if (fruits != null) {
                                                                                fruits.FruitCut();
                                                                                TMan.CheckFruit();
                                                                                break;
                                                                        }
                                                                }
                                                        }
                                                }
                                        }
                                        else if (FDMan != null) {
                                                if (FDMan.m_GrowState == FlowerBedManager.GrowState.FINISH) {
                                                        m_StartHarvest = true;
                                                        FDMan.HarvestFlower();
                                                        SoundManager.GetInstance().Play(SoundManager.SE.PatchTap);
                                                }
                                        }
                                        else if (m_HitObj.name == "APIARY") {
                                                // The apiary's bee is reached by a child path, and
                                                // its harvest starts only in the FINISH state.
                                                AnimalManager bee = m_HitObj.transform.FindChild("GameObject/BEE").GetComponent<AnimalManager>();
                                                if (bee != null) {
                                                        if (bee.m_State == AnimalManager.AnimalState.FINISH) {
                                                                bee.CheckType("HARVEST");
                                                        }
                                                }
                                        }
                                        objectMan.TapDark();
                                }
                                // A fruit or a balloon can also be the selection, whether or not
                                // it carries an ObjectManager. Tapping a fruit directly on a
                                // finished tree harvests it and, unlike the tree path above, sets
                                // m_StartHarvest.
                                FruitManager fruit = m_HitObj.GetComponent<FruitManager>();
                                BalloonAnimationManager balloon = m_HitObj.GetComponent<BalloonAnimationManager>();
                                if (fruit != null) {
                                        TreeManager TMan = fruit.transform.parent.GetComponent<TreeManager>();
                                        if (TMan != null) {
                                                if (TMan.m_State == TreeManager.TreeState.FINISH) {
                                                        m_StartHarvest = true;
                                                        fruit.FruitCut();
                                                        TMan.CheckFruit();
                                                }
                                        }
                                }
                                else {
                                        if (balloon != null) {
                                                // A balloon tap returns at once, so the item lookup
                                                // below doesn't run for it.
                                                balloon.TouchBalloon(true);
                                                return;
                                        }
                                }
                        }
                        if (m_HitObj != null) {
                                // The object's name is read as an ItemList value only when
                                // GameController knows it as an item; Enum.Parse throws on unknown
                                // names. Otherwise m_HitObjectItem keeps its earlier value. That
                                // value supplies the diamond side used when the object is lifted.
                                if (GameController.IsExistItem(m_HitObj.transform.name)) {
                                        m_HitObjectItem = (ItemList)System.Enum.Parse(typeof(ItemList), m_HitObj.transform.name);
                                }
                        }
                }
                else if (touchPhase == TouchPhase.Stationary) {
                        // Stationary only advances the hold timer. It raycasts again from
                        // m_PrevInputPosition, the press point, which for a touch that hasn't
                        // moved is where the finger still is.
                        if (!m_MovingModeFlag && m_ObjTouchFlag) {
                                Ray ray = this.m_GameCamera.ScreenPointToRay(m_PrevInputPosition);
                                RaycastHit[] hitArray = Physics.RaycastAll(ray);
                                foreach (RaycastHit hit in hitArray) {
                                        // Only hits on the object already selected count, so
                                        // holding over anything else never lifts it.
                                        if (m_HitObj == hit.transform.gameObject) {
                                                ObjectManager objectManager = m_HitObj.GetComponent<ObjectManager>();
                                                if (hit.transform.tag == "GameObject" || hit.transform.tag == "NonColorChangGameObject") {
                                                        // Lifting needs a movable object (m_MoveObjectFlag)
                                                        // and no harvest or order-character selection
                                                        // started during this touch.
                                                        if (objectManager != null && objectManager.m_MoveObjectFlag && !m_StartHarvest && !m_SelectOrderCat) {
                                                                m_Deltatime += Time.deltaTime;
                                                                // While PlayerController reports move mode as
                                                                // inactive, the timer is pinned at zero every frame,
                                                                // so lifting can't happen.
                                                                if (!PlayerController.IsMoveModeActived()) {
                                                                        m_Deltatime = 0.0f;
                                                                }
                                                                // At 60 frames per second deltaTime is about 0.0167.
                                                                // The lift cue therefore starts after about 7 held
                                                                // frames (over 0.1 s), and moving mode begins after
                                                                // about 25 (over 0.4 s).
                                                                if (m_Deltatime > 0.4f) {
                                                                        // Entering moving mode makes this object the moving
                                                                        // object. Later presses only test this object, and
                                                                        // m_OthersTouchFlag is cleared to mark that other
                                                                        // touch handling is off.
                                                                        m_MovingObjInfo = m_HitObj;
                                                                        m_MovingModeFlag = true;
                                                                        m_MovingObjFlag = true;
                                                                        m_OthersTouchFlag = false;
                                                                        UIController.AllPopUpClose();
                                                                        // ColliderChange is applied with true to the lifted
                                                                        // object before it is marked lifted and blinking.
                                                                        this.ColliderChange(objectManager, true);
                                                                        if (m_HitObj != null) {
                                                                                objectManager.IsLifted();
                                                                                objectManager.m_IsBlink = true;
                                                                                Transform focus = m_HitObj.transform.FindChild("Focus");
                                                                                if (focus != null) {
                                                                                        focus.gameObject.SetActive(false);
                                                                                }
                                                                                // The object's current map id and edge length are
                                                                                // passed to MapController with -1 and ItemList.NONE
                                                                                // before any drag. m_CanPutFlag starts true because
                                                                                // the object still sits on its own cell.
                                                                                MapController.SetObjectType(objectManager.m_MapId, m_HitObj.GetComponent<ObjectManager>().EdgeLength(), -1, objectManager, string.Empty, ItemList.NONE, false);
                                                                                m_CanPutFlag = true;
                                                                                // The side comes from m_HitObjectItem, which the
                                                                                // Began item lookup set for this touch or left from
                                                                                // an earlier one.
                                                                                int side = GameController.GetDiamondSide(m_HitObjectItem);
                                                                                this.OpenObjectMoveAssist(m_MovingObjInfo.transform.position, side, m_MovingObjInfo, m_PurchaseFlag);
                                                                                // m_OldMapId stores the cell the object was lifted
                                                                                // from; drag frames then overwrite m_MapId. The
                                                                                // static ObjectManager.m_MovingObject exposes the
                                                                                // lifted object outside this class.
                                                                                objectManager.m_OldMapId = objectManager.m_MapId;
                                                                                ObjectManager.m_MovingObject = objectManager;
                                                                        }
                                                                }
                                                                else if (m_Deltatime > 0.1f) {
                                                                        if (objectManager.m_MoveObjectFlag) {
                                                                                objectManager.m_StartLifting = true;
                                                                        }
                                                                }
                                                        }
                                                }
                                        }
                                }
                        }
                }
                else if (touchPhase == TouchPhase.Moved) {
                        // Moved first updates the slide position. It then advances the hold timer
                        // or drag-harvests, checks whether the touch has become a slide, and
                        // finally drags a lifted object.
                        m_SlideTouchNowPos = m_TouchAssistCamera.ScreenToWorldPoint(touchPos);
                        if (!m_MovingModeFlag) {
                                // Unlike Stationary, this raycast uses the current finger
                                // position, so the hold timer advances only while the finger stays
                                // over the selected object.
                                Ray ray = this.m_GameCamera.ScreenPointToRay(touchPos);
                                RaycastHit[] hitArray = Physics.RaycastAll(ray);
                                foreach (RaycastHit hit in hitArray) {
                                        // This repeats the Stationary lift logic, so a small
                                        // wobble under the 0.3 slide limit doesn't interrupt a
                                        // long press.
                                        if (m_HitObj == hit.transform.gameObject) {
                                                ObjectManager objectManager = null;
                                                if (m_HitObj != null) {
                                                        objectManager = m_HitObj.GetComponent<ObjectManager>();
                                                }
                                                if (hit.transform.tag == "GameObject" || hit.transform.tag == "NonColorChangGameObject") {
                                                        if (objectManager != null && objectManager.m_MoveObjectFlag && !m_StartHarvest && !m_SelectOrderCat) {
                                                                m_Deltatime += Time.deltaTime;
                                                                if (!PlayerController.IsMoveModeActived()) {
                                                                        m_Deltatime = 0.0f;
                                                                }
                                                                if (m_Deltatime > 0.4f) {
                                                                        m_MovingObjInfo = m_HitObj;
                                                                        m_MovingModeFlag = true;
                                                                        m_MovingObjFlag = true;
                                                                        m_OthersTouchFlag = false;
                                                                        UIController.AllPopUpClose();
                                                                        this.ColliderChange(objectManager, true);
                                                                        if (m_HitObj != null) {
                                                                                objectManager.IsLifted();
                                                                                objectManager.m_IsBlink = true;
                                                                                Transform focus = m_HitObj.transform.FindChild("Focus");
                                                                                if (focus != null) {
                                                                                        focus.gameObject.SetActive(false);
                                                                                }
                                                                                MapController.SetObjectType(objectManager.m_MapId, m_HitObj.GetComponent<ObjectManager>().EdgeLength(), -1, objectManager, string.Empty, ItemList.NONE, false);
                                                                                m_CanPutFlag = true;
                                                                                int side = GameController.GetDiamondSide(m_HitObjectItem);
                                                                                this.OpenObjectMoveAssist(m_MovingObjInfo.transform.position, side, m_MovingObjInfo, m_PurchaseFlag);
                                                                                objectManager.m_OldMapId = objectManager.m_MapId;
                                                                                ObjectManager.m_MovingObject = objectManager;
                                                                        }
                                                                }
                                                        }
                                                }
                                        }
                                        else {
                                                // Drag harvesting: after a press that started a
                                                // harvest, each other finished field, fruit or
                                                // flower bed under the finger is harvested too, one
                                                // per hit per frame.
                                                if (m_StartHarvest) {
                                                        FieldManager FMan = hit.transform.GetComponent<FieldManager>();
                                                        FlowerBedManager FDMan = hit.transform.GetComponent<FlowerBedManager>();
                                                        FruitManager fruit = hit.transform.GetComponent<FruitManager>();
                                                        if (FMan != null) {
                                                                if (FMan.m_State == FieldManager.FieldState.FINISH) {
                                                                        FMan.CheckType("HARVEST");
                                                                        SoundManager.GetInstance().Play(SoundManager.SE.PatchTap);
                                                                }
                                                        }
                                                        else if (fruit != null) {
                                                                TreeManager TMan = fruit.transform.parent.GetComponent<TreeManager>();
                                                                if (TMan != null) {
                                                                        if (TMan.m_State == TreeManager.TreeState.FINISH) {
                                                                                m_StartHarvest = true;
                                                                                fruit.FruitCut();
                                                                                TMan.CheckFruit();
                                                                        }
                                                                }
                                                        }
                                                        else if (FDMan != null) {
                                                                if (FDMan.m_GrowState == FlowerBedManager.GrowState.FINISH) {
                                                                        FDMan.HarvestFlower();
                                                                        SoundManager.GetInstance().Play(SoundManager.SE.PatchTap);
                                                                }
                                                        }
                                                }
                                        }
                                }
                        }
                        // Vector2.Distance drops the z of both world points. Beyond 0.3 units of
                        // slide outside moving mode, the touch turns into a pan: the lift cue is
                        // undone, no tap popup opens on release, and the hold timer resets. In
                        // moving mode the slide only clears m_OthersTouchFlag.
                        if (Vector2.Distance(m_SlideTouchBeganPos, m_SlideTouchNowPos) > 0.3f && !m_StartHarvest && !m_SelectOrderCat) {
                                if (!m_MovingModeFlag) {
                                        if (m_HitObj != null && m_ObjTouchFlag) {
                                                // The lift cue is undone on the selected object:
                                                // lifting is cancelled, its tint returns to white
                                                // and its scale to default.
                                                ObjectManager objectManager = m_HitObj.GetComponent<ObjectManager>();
                                                if (objectManager != null) {
                                                        objectManager.m_StartLifting = false;
                                                        objectManager.TapWhite();
                                                        objectManager.SetDefaultScale();
                                                }
                                        }
                                        // ここでタップが必須になってしまっているので、防ぐ
                                        {
                                                m_ObjTouchFlag = false;
                                        }
                                        // m_AreaTapMoveFlag keeps the area recorded on press from
                                        // being cleared at the end of the touch.
                                        m_AreaTapMoveFlag = true;
                                        m_Deltatime = 0.0f;
                                }
                                else {
                                        m_OthersTouchFlag = false;
                                }
                        }
                        // Drag step: the finger's world point is passed through CheckNearPoint,
                        // and the object is placed relative to the returned point every Moved
                        // frame.
                        if (m_MovingModeFlag && m_MovingObjFlag && !m_StartHarvest && !m_SelectOrderCat) {
                                Vector3 touch = CheckNearPoint(this.m_GameCamera.ScreenToWorldPoint(touchPos));
                                ObjectManager objectManager = m_HitObj.GetComponent<ObjectManager>();
                                if (objectManager != null) {
                                        // m_SideDiamond is treated as a cell count whose square
                                        // root is the footprint width passed to IsSpaced. A side
                                        // of 4 gives a width of 2.
                                        int side = m_HitObj.GetComponent<ObjectManager>().m_SideDiamond;
                                        // z is derived from y, so an object placed higher sits at
                                        // a larger z. Example: a point of (3, 5) with m_GameObj at
                                        // z 0 gives (3, 4, -4).
                                        m_HitObj.transform.position = new Vector3(touch.x, touch.y - 1.0f, touch.y + m_GameObj.transform.position.z - 9.0f);
                                        // The move assist follows the object's new position.
                                        MoveObjectMoveAssist(m_HitObj.transform.position);
                                        objectManager.m_MapId = id;
                                        // Placement is tested every drag frame. A blocked spot
                                        // tints the object red, makes it blink and clears
                                        // m_CanPutFlag. A free spot restores white, stops the
                                        // blink and sets the flag.
                                        if (!MapController.IsSpaced(id, (int)Mathf.Sqrt(side), objectManager)) {
                                                objectManager.TapRed();
                                                objectManager.m_BlinkColorFlag = true;
                                                m_CanPutFlag = false;
                                        }
                                        else {
                                                objectManager.TapWhite();
                                                objectManager.m_BlinkColorFlag = false;
                                                m_CanPutFlag = true;
                                        }
                                }
                        }
                }
                else if ((touchPhase == TouchPhase.Ended) || (m_MoveGameObjectBeganFlag)) {
                        // The end branch runs on release, or on the first later frame after a
                        // touch Began that is not Began, Stationary or Moved. Clearing the flag
                        // here limits it to one run per touch.
                        m_MoveGameObjectBeganFlag = false;
                        // Targets that show their own feedback clear noActiveColored, which skips
                        // the white sprite reset further down.
                        bool noActiveColored = true;
                        // Tap dispatch happens only if this touch is still an object tap, meaning
                        // it wasn't turned into a pan and it isn't in moving mode. Each check
                        // below runs on its own, so an object carrying several components gets
                        // every matching reaction.
                        if (m_ObjTouchFlag && !m_MovingModeFlag && m_HitObj != null) {
                                // pos is the object's screen position, and popPos is that point in
                                // the UI camera's world space. Grow meters are anchored on popPos.
                                Vector3 pos = this.m_GameCamera.WorldToScreenPoint(m_HitObj.transform.position);
                                Vector3 popPos = m_UICamera.ScreenToWorldPoint(pos);
                                UIController.AllPopUpClose();
                                if (!m_StartHarvest) {
                                        GameController.SetCameraPositionDiff(m_HitObj.transform.position, m_HitObj.transform);
                                }
                                FieldManager field = m_HitObj.GetComponent<FieldManager>();
                                if (field != null && !m_StartHarvest) {
                                        if (field.m_State == FieldManager.FieldState.NONE) {
                                                // The empty-field popup opens one unit above the
                                                // object. m_DiffCameraPosition is added to the world
                                                // point before it is converted to screen space.
                                                Vector3 addPos = this.m_GameCamera.WorldToScreenPoint(new Vector3(m_HitObj.transform.position.x, m_HitObj.transform.position.y + 1f, m_HitObj.transform.position.z) + GameController.m_DiffCameraPosition);
                                                UIController.HarvestPopUpOpen(addPos);
                                        }
                                        else {
                                                // Grow meters are raised by 50 * (20 /
                                                // orthographicSize) UI units: 50 at size 20 and 100
                                                // at size 10. The offset grows as the camera zooms
                                                // in.
                                                Vector3 addPos = new Vector3(popPos.x, (popPos.y + (50f * (20f / this.m_GameCamera.orthographicSize))), -50f);
                                                UIController.GrowMeterActiveOn(field, addPos);
                                        }
                                        SoundManager.GetInstance().Play(SoundManager.SE.PatchTap);
                                        // The tutorial is told about every field tap that reaches
                                        // here, whichever popup opened.
                                        TutorialController.OnTapField(field);
                                }
                                // Focus is shown on the new selection, and the previous one's
                                // Focus is hidden, so only one marker stays visible.
                                if (m_HitObj != null && !m_StartHarvest && !m_SelectOrderCat) {
                                        Transform focus = m_HitObj.transform.FindChild("Focus");
                                        if (focus != null) {
                                                focus.gameObject.SetActive(true);
                                                if ((m_OldHitObj != null) && (m_HitObj != m_OldHitObj)) {
                                                        Transform beforeFocus = m_OldHitObj.transform.FindChild("Focus");
                                                        if (beforeFocus != null) {
                                                                beforeFocus.gameObject.SetActive(false);
                                                        }
                                                }
                                        }
                                }
                                // Flower beds follow the same pattern as fields: a popup when
                                // empty, otherwise the grow meter.
                                FlowerBedManager flowerBed = m_HitObj.GetComponent<FlowerBedManager>();
                                if (flowerBed != null && !m_StartHarvest) {
                                        if (flowerBed.m_GrowState == FlowerBedManager.GrowState.NONE) {
                                                Vector3 addPos = this.m_GameCamera.WorldToScreenPoint(new Vector3(m_HitObj.transform.position.x, m_HitObj.transform.position.y + 1f, m_HitObj.transform.position.z) + GameController.m_DiffCameraPosition);
                                                UIController.FlowerBedPopUpOpen(addPos);
                                        }
                                        else {
                                                Vector3 addPos = new Vector3(popPos.x, (popPos.y + (50f * (20f / this.m_GameCamera.orthographicSize))), -50f);
                                                UIController.GrowMeterActiveOn(flowerBed, addPos);
                                        }
                                        SoundManager.GetInstance().Play(SoundManager.SE.PatchTap);
                                }
                                ExplorerManager explorer = m_HitObj.GetComponent<ExplorerManager>();
                                if (explorer != null) {
                                        // An explorer that is already a working cat gets no popup.
                                        // The tap sound still plays in every explorer state.
                                        if (explorer.m_ExplorerState == ExplorerManager.ExplorerState.NONE && !explorer.IsWorkingCat) {
                                                Vector3 addPos = this.m_GameCamera.WorldToScreenPoint(new Vector3(m_HitObj.transform.position.x, m_HitObj.transform.position.y + 1f, m_HitObj.transform.position.z) + GameController.m_DiffCameraPosition);
                                                UIController.ExplorerPopUpOpen(addPos);
                                        }
                                        else if (explorer.m_ExplorerState == ExplorerManager.ExplorerState.FINISH) {
                                                explorer.OnTap();
                                        }
                                        else if (explorer.m_ExplorerState == ExplorerManager.ExplorerState.EXPLORING) {
                                                Vector3 addPos = new Vector3(popPos.x, (popPos.y + (50f * (20f / this.m_GameCamera.orthographicSize))), -50f);
                                                UIController.GrowMeterActiveOn(explorer, addPos);
                                        }
                                        SoundManager.GetInstance().Play(SoundManager.SE.PatchTap);
                                }
                                FacilityCharaManager facilityChara = m_HitObj.GetComponent<FacilityCharaManager>();
                                // A facility character passes the tap to the facility it belongs
                                // to.
                                if (facilityChara != null && facilityChara.GetParentFacility() != null) {
                                        facilityChara.GetParentFacility().OnTap();
                                        SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
                                }
                                ProcessingFacilityManager processingFacility = m_HitObj.GetComponent<ProcessingFacilityManager>();
                                if (processingFacility != null) {
                                        if (processingFacility.IsBuilding) {
                                                // This meter offset is ((-7 * orthographicSize) +
                                                // 215) / 2, which is 37.5 at size 20 and 72.5 at
                                                // size 10.
                                                Vector3 addPos = new Vector3(popPos.x, (popPos.y + (((-7f * m_GameCamera.orthographicSize) + 215f) / 2)), -50f);
                                                UIController.GrowMeterActiveOn(processingFacility, addPos);
                                        }
                                        else {
                                                processingFacility.OnTap();
                                                // The tutorial is notified only for SCOOPFACTORY
                                                // while that tutorial is unfinished. It is skipped
                                                // outright when an explorer tool already exists.
                                                if (processingFacility.name == "SCOOPFACTORY" && !TutorialController.IsTutorialEnd("LetsExplorer")) {
                                                        Tutorial_LetsExplorer.OnTapScoopFactory();
                                                        if (Tutorial_LetsExplorer.IsExistExplorerTool()) {
                                                                Tutorial_LetsExplorer.OnTutorialSkip();
                                                        }
                                                }
                                        }
                                        SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
                                }
                                ShipController ship = m_HitObj.GetComponent<ShipController>();
                                if (ship != null) {
                                        ship.OnPushShip();
                                }
                                DomesticAnimalManager domesticAnimal = m_HitObj.GetComponent<DomesticAnimalManager>();
                                if (domesticAnimal != null) {
                                        Vector3 animalPos = Vector3.zero;
                                        // The popup anchor is offset in local space by animal
                                        // type: chicken and bee by 6 units, cow and pig by 8. Any
                                        // other type keeps zero.
                                        switch (domesticAnimal.m_AnimalType) {
                                                case DomesticAnimalManager.AnimalType.CHICKEN:
                                                        animalPos = domesticAnimal.transform.localPosition + new Vector3(0, 6f, 0);
                                                        break;
                                                case DomesticAnimalManager.AnimalType.BEE:
                                                        animalPos = domesticAnimal.transform.localPosition + new Vector3(0f, 6f, 0f);
                                                        break;
                                                case DomesticAnimalManager.AnimalType.COW:
                                                        animalPos = domesticAnimal.transform.localPosition + new Vector3(0f, 8f, 0f);
                                                        break;
                                                case DomesticAnimalManager.AnimalType.PIG:
                                                        animalPos = domesticAnimal.transform.localPosition + new Vector3(0f, 8f, 0f);
                                                        break;
                                        }
                                        int animalObj = domesticAnimal.m_DomesticAnimalId;
                                        // With nothing to collect, empty slots (state NONE) lead
                                        // to the animal popup. Otherwise the meter shows a growing
                                        // animal; when several are growing, the last one in child
                                        // order is shown. With items ready, the tap collects them
                                        // instead.
                                        if (domesticAnimal.GetCompletionItemCount() == 0) {
                                                int empty = 0;
                                                AnimalManager incomplete = null;
                                                // Only active children that carry an AnimalManager
                                                // are counted.
                                                foreach (Transform animal in domesticAnimal.m_AnimalsObject.transform) {
                                                        AnimalManager aniManager = animal.GetComponent<AnimalManager>();
                                                        if (aniManager != null && aniManager.gameObject.activeSelf) {
                                                                if (aniManager.m_State == AnimalManager.AnimalState.NONE) {
                                                                        empty++;
                                                                }
                                                                else if (aniManager.m_State == AnimalManager.AnimalState.GROWING) {
                                                                        incomplete = aniManager;
                                                                }
                                                        }
                                                }
                                                if (empty > 0) {
                                                        animalPos = m_GameCamera.WorldToScreenPoint(animalPos + GameController.m_DiffCameraPosition);
                                                        UIController.AnimalPopUpOpen(animalPos, true, animalObj, m_HitObj);
                                                        domesticAnimal.PopUpOpen();
                                                }
                                                else {
                                                        // With no empty slot and no growing animal, this
                                                        // branch shows nothing beyond the tap sound.
                                                        animalPos = new Vector3(popPos.x, (popPos.y + (((-7f * m_GameCamera.orthographicSize) + 215f) / 2)), -50f);
                                                        if (incomplete != null) {
                                                                UIController.GrowMeterActiveOn(incomplete, animalPos, incomplete.m_State.ToString());
                                                        }
                                                }
                                        }
                                        else if (domesticAnimal.GetCompletionItemCount() > 0) {
                                                domesticAnimal.GetCompletionItem();
                                        }
                                        SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
                                }
                                AnimalManager animalMan = m_HitObj.GetComponent<AnimalManager>();
                                if (animalMan != null && !m_StartHarvest) {
                                        // Tapping one animal routes through its parent pen. It is
                                        // ignored when a harvest began on this touch.
                                        DomesticAnimalManager domesticMan = animalMan.m_Parent.GetComponent<DomesticAnimalManager>();
                                        if (domesticMan != null) {
                                                Vector3 animalPos = Vector3.zero;
                                                switch (domesticMan.m_AnimalType) {
                                                        case DomesticAnimalManager.AnimalType.CHICKEN:
                                                                animalPos = domesticMan.transform.localPosition + new Vector3(0, 6f, 0);
                                                                break;
                                                        case DomesticAnimalManager.AnimalType.BEE:
                                                                animalPos = domesticMan.transform.localPosition + new Vector3(0f, 6f, 0f);
                                                                break;
                                                        case DomesticAnimalManager.AnimalType.COW:
                                                                animalPos = domesticMan.transform.localPosition + new Vector3(0f, 8f, 0f);
                                                                break;
                                                        case DomesticAnimalManager.AnimalType.PIG:
                                                                animalPos = domesticMan.transform.localPosition + new Vector3(0f, 8f, 0f);
                                                                break;
                                                }
                                                int animalObj = domesticMan.m_DomesticAnimalId;
                                                if (domesticMan.GetCompletionItemCount() == 0) {
                                                        // NONE or FINISH opens the pen popup, and any other
                                                        // state shows that animal's meter.
                                                        if (animalMan.m_State == AnimalManager.AnimalState.NONE || animalMan.m_State == AnimalManager.AnimalState.FINISH) {
                                                                animalPos = m_GameCamera.WorldToScreenPoint(animalPos + GameController.m_DiffCameraPosition);
                                                                UIController.AnimalPopUpOpen(animalPos, true, animalObj, m_HitObj);
                                                                domesticMan.PopUpOpen();
                                                        }
                                                        else {
                                                                animalPos = new Vector3(popPos.x, (popPos.y + (((-7f * m_GameCamera.orthographicSize) + 215f) / 2)), -50f);
                                                                UIController.GrowMeterActiveOn(animalMan, animalPos, animalMan.m_State.ToString());
                                                        }
                                                        // The animal's call plays by its name, and only when
                                                        // the pen has nothing ready to collect.
                                                        switch (animalMan.name) {
                                                                case "CHICKEN": SoundManager.GetInstance().Play(SoundManager.SE.Chicken); break;
                                                                case "BEE": SoundManager.GetInstance().Play(SoundManager.SE.Bee); break;
                                                                case "COW": SoundManager.GetInstance().Play(SoundManager.SE.Cow); break;
                                                                case "PIG": SoundManager.GetInstance().Play(SoundManager.SE.Pig); break;
                                                        }
                                                }
                                                else if (domesticMan.GetCompletionItemCount() > 0) {
                                                        domesticMan.GetCompletionItem();
                                                }
                                        }
                                }
                                TreeManager tree = m_HitObj.GetComponent<TreeManager>();
                                if (tree != null) {
                                        // Tree states: NONE opens the tree popup 2 units up,
                                        // growing states show the meter, WAIT opens the tree popup
                                        // 3 units up, and DIE opens the axe popup. FINISH falls
                                        // through with only the sound.
                                        if (tree.m_State == TreeManager.TreeState.NONE) {
                                                Vector3 addPos = tree.transform.localPosition + new Vector3(0f, 2f, 0f);
                                                addPos = m_GameCamera.WorldToScreenPoint(addPos + GameController.m_DiffCameraPosition);
                                                UIController.TreePopUpOpen(addPos);
                                        }
                                        else if (tree.m_State != TreeManager.TreeState.FINISH && tree.m_State != TreeManager.TreeState.NONE && tree.m_State != TreeManager.TreeState.WAIT && tree.m_State != TreeManager.TreeState.DIE) {
                                                Vector3 addPos = new Vector3(popPos.x, (popPos.y + (((-7f * m_GameCamera.orthographicSize) + 215f) / 2)), -50f);
                                                UIController.GrowMeterActiveOn(tree, addPos);
                                        }
                                        else if (tree.m_State == TreeManager.TreeState.WAIT) {
                                                Vector3 addPos = tree.transform.localPosition + new Vector3(0f, 3f, 0f);
                                                addPos = m_GameCamera.WorldToScreenPoint(addPos + GameController.m_DiffCameraPosition);
                                                UIController.TreePopUpOpen(addPos);
                                        }
                                        else if (tree.m_State == TreeManager.TreeState.DIE) {
                                                Vector3 addPos = tree.transform.localPosition + new Vector3(0f, 3f, 0f);
                                                addPos = m_GameCamera.WorldToScreenPoint(addPos + GameController.m_DiffCameraPosition);
                                                UIController.AXPopUpOpen(addPos);
                                        }
                                        SoundManager.GetInstance().Play(SoundManager.SE.Seeding);
                                }
                                FruitManager fruit = m_HitObj.GetComponent<FruitManager>();
                                if (fruit != null) {
                                        TreeManager tree2 = fruit.transform.parent.GetComponent<TreeManager>();
                                        // A fruit passes the tap to its tree by replacing
                                        // m_HitObj. Every later check in this branch, including
                                        // the ObjectManager handling at the end, sees the tree
                                        // rather than the fruit.
                                        exSprite fruitSprite = fruit.transform.GetComponent<exSprite>();
                                        if (tree2 != null) {
                                                m_HitObj = tree2.gameObject;
                                                Vector3 pos2 = m_GameCamera.WorldToScreenPoint(tree2.transform.position);
                                                Vector3 popPos2 = m_UICamera.ScreenToWorldPoint(pos2);
                                                // The tree's meter is placed 100 units left of and
                                                // 20 below the tree's UI point.
                                                Vector3 makePos = new Vector3(popPos2.x - 100f, popPos2.y - 20f, -50f);
                                                // NONE and FINISH trees reached through a fruit open
                                                // nothing.
                                                if (tree2.m_State == TreeManager.TreeState.NONE) {
                                                }
                                                else if (tree2.m_State != TreeManager.TreeState.FINISH && tree2.m_State != TreeManager.TreeState.NONE && tree2.m_State != TreeManager.TreeState.WAIT && tree2.m_State != TreeManager.TreeState.DIE) {
                                                        UIController.GrowMeterActiveOn(tree2, makePos);
                                                }
                                                else if (tree2.m_State == TreeManager.TreeState.WAIT) {
                                                        Vector3 addPos = m_GameCamera.WorldToScreenPoint(new Vector3(tree2.transform.position.x, tree2.transform.position.y + 5f, tree2.transform.position.z) + GameController.m_DiffCameraPosition);
                                                        UIController.TreePopUpOpen(addPos);
                                                        if (fruitSprite != null) {
                                                                // The fruit's tint is reset to white when a popup
                                                                // opens for a waiting or dead tree.
                                                                fruitSprite.color = Color.white;
                                                        }
                                                }
                                                else if (tree2.m_State == TreeManager.TreeState.DIE) {
                                                        Vector3 addPos = m_GameCamera.WorldToScreenPoint(new Vector3(tree2.transform.position.x, tree2.transform.position.y + 5f, tree2.transform.position.z) + GameController.m_DiffCameraPosition);
                                                        UIController.AXPopUpOpen(addPos);
                                                        if (fruitSprite != null) {
                                                                fruitSprite.color = Color.white;
                                                        }
                                                }
                                        }
                                        SoundManager.GetInstance().Play(SoundManager.SE.Seeding);
                                }
                                RockManager RMan = m_HitObj.GetComponent<RockManager>();
                                if (RMan != null) {
                                        // An unbroken rock plays its sound and opens the pickaxe
                                        // popup one unit above it. A broken rock does nothing
                                        // here.
                                        if (!RMan.m_IsBroken) {
                                                SoundManager.GetInstance().Play(SoundManager.SE.Rock);
                                                Vector3 addPos = m_GameCamera.WorldToScreenPoint(new Vector3(m_HitObj.transform.position.x, m_HitObj.transform.position.y + 1f, m_HitObj.transform.position.z) + GameController.m_DiffCameraPosition);
                                                UIController.PickaxPopUpOpen(addPos);
                                        }
                                }
                                // TREE1 to TREE3, identified by name alone, open the axe popup 7
                                // units above, whatever components they carry.
                                if (m_HitObj.name == "TREE1" || m_HitObj.name == "TREE2" || m_HitObj.name == "TREE3") {
                                        SoundManager.GetInstance().Play(SoundManager.SE.Seeding);
                                        Vector3 addPos = m_HitObj.transform.localPosition + new Vector3(0f, 7f, 0f);
                                        addPos = m_GameCamera.WorldToScreenPoint(addPos + GameController.m_DiffCameraPosition);
                                        UIController.AXPopUpOpen(addPos);
                                }
                                ExtendFieldManager extendField = m_HitObj.GetComponent<ExtendFieldManager>();
                                // A bush collider is matched to the signboard whose next extension
                                // falls in the signboard's block of five ids and whose bush list
                                // parent name matches. Example: signboard 2 covers ids 10 to 14;
                                // with next id 12, the bush must sit under BushList12. A match
                                // replaces m_HitObj with the signboard.
                                if (m_HitObj.name == "BushCollider") {
                                        foreach (ExtendFieldManager extend in MapController.sInstance.m_KanbanList) {
                                                int signboardId = extend.m_SignboardId;
                                                int nextExtendId = extend.GetNextExtendId();
                                                if (((signboardId * 5) <= nextExtendId) && (nextExtendId < ((signboardId * 5) + 5))) {
                                                        if (m_HitObj.transform.parent.name == ("BushList" + nextExtendId)) {
                                                                extendField = extend;
                                                                m_HitObj = extendField.gameObject;
                                                                break;
                                                        }
                                                }
                                        }
                                        // みつからなかったら
                                        if (extendField == null) {
                                                // Without a match, existing cautions under every
                                                // bush are destroyed before one new caution is made
                                                // at the touch point. Unity names instantiated
                                                // copies with a "(Clone)" suffix, which is how they
                                                // are found.
                                                foreach (Transform bush in GameController.sInstance.m_BushBox.transform) {
                                                        Transform caution = bush.FindChild("BushCollider/" + m_FieldCautionText.name + "(Clone)");
                                                        if (caution != null) {
                                                                GameObject.Destroy(caution.gameObject);
                                                        }
                                                }
                                                CreateFieldCaution(m_HitObj.transform, GameString.GetString("FIELDCAUTION2"), Color.black, -1, m_GameCamera.ScreenToWorldPoint(touchPos));
                                        }
                                        SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
                                }
                                if (extendField != null) {
                                        TutorialController.OnTapExtendField(extendField);
                                        // Checks run in order. The level lock comes first and its
                                        // caution shows the unlock level. Bridge or staircase
                                        // requirements come next. The field then starts extending
                                        // if it isn't already; otherwise the extension meter opens
                                        // at the touch point.
                                        if (PlayerController.GetLevel() < extendField.GetUnlockLevel()) {
                                                CreateFieldCaution(extendField.transform, string.Format(GameString.GetString("FIELDCAUTION0"), extendField.GetUnlockLevel().ToString()), Color.black, 1, m_GameCamera.ScreenToWorldPoint(touchPos));
                                        }
                                        else if ((((extendField.m_SignboardId == 2) || (extendField.m_SignboardId == 3) || extendField.IsStaircase()) && !extendField.HasOpenedBridge())
                                                || ((((extendField.m_SignboardId == 5) || (extendField.m_SignboardId == 6)) && !extendField.HasOpenedStaircase()))) {
                                                // Signboards 2 and 3 and staircases need an opened
                                                // bridge. Signboards 5 and 6 need an opened
                                                // staircase.
                                                CreateFieldCaution(extendField.transform, string.Format(GameString.GetString("FIELDCAUTION2"), extendField.GetExtendLimit().ToString()), Color.black, -1, m_GameCamera.ScreenToWorldPoint(touchPos));
                                        }
                                        else if (!extendField.m_IsExtending) {
                                                extendField.SetExtendParam();
                                        }
                                        else {
                                                // This meter is anchored on the touch point in UI
                                                // space, not on the object.
                                                Vector3 pos3 = m_UICamera.ScreenToWorldPoint(touchPos);
                                                Vector3 makePos = new Vector3(pos3.x - 100f, pos3.y - 20f, -50f);
                                                UIController.GrowMeterActiveOn(extendField, makePos);
                                        }
                                        SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
                                }
                                BrokenSlopeCautionCollider brokenSlopeCaution = m_HitObj.GetComponent<BrokenSlopeCautionCollider>();
                                if (brokenSlopeCaution != null) {
                                        // The caution text and icon count come from the collider
                                        // component itself.
                                        CreateFieldCaution(brokenSlopeCaution.transform, brokenSlopeCaution.GetCautionText(), Color.black, brokenSlopeCaution.GetCautionIconCount(), m_GameCamera.ScreenToWorldPoint(touchPos));
                                }
                                if (m_HitObj.name == "Bg_Wavegradetion") {
                                        // The wave background answers a tap with a ripple at the
                                        // touch point.
                                        CreateRipple(m_HitObj.transform, m_GameCamera.ScreenToWorldPoint(touchPos), true);
                                }
                                FieldCautionSpawner spawner = m_HitObj.GetComponent<FieldCautionSpawner>();
                                if (spawner != null) {
                                        // The spawner shows its own caution, so the white tint
                                        // reset is skipped.
                                        noActiveColored = false;
                                        spawner.CreateFieldCaution(spawner.transform, GameString.GetString("FIELDCAUTION2"), Color.black, -1);
                                }
                                RockStarGenerator starGenerator = m_HitObj.GetComponent<RockStarGenerator>();
                                if (starGenerator != null) {
                                        starGenerator.OnTap();
                                }
                                // Order characters open the shop order dialog only in WAITSHOP; in
                                // other states only a sound plays. Both kinds of order character
                                // skip the white tint reset.
                                if (m_HitObj.transform.tag == "OrderChara") {
                                        noActiveColored = false;
                                        OrderShopFunassyiManager order = m_HitObj.transform.GetComponent<OrderShopFunassyiManager>();
                                        OrderShopCharaManager orderChara = m_HitObj.transform.GetComponent<OrderShopCharaManager>();
                                        if (order != null) {
                                                // 受け取り待ち
                                                if (order.CharaState == OrderShopCharaManager.State.WAITSHOP) {
                                                        SoundManager.GetInstance().Play(FunassyiSettings.I.GetSEOpenOrderDialog());
                                                        UIController.OpenShopOrderDialog(order);
                                                }
                                                // 待機中
                                                else {
                                                        SoundManager.GetInstance().Play(FunassyiSettings.I.GetTapSEOutOrderDialog());
                                                }
                                        }
                                        else if (orderChara != null) {
                                                // The tutorial is told about every order character
                                                // tap, whatever the character's state.
                                                TutorialController.OnTapOrderChara();
                                                SoundManager.GetInstance().Play(orderChara.VoidId);
                                                if (orderChara.CharaState == OrderShopCharaManager.State.WAITSHOP) {
                                                        UIController.OpenShopOrderDialog(orderChara);
                                                }
                                        }
                                }
                                // The quiz window is given every tapped object to check.
                                QuizWindow.CheckTap(m_HitObj);
                                // The flag was armed when Began accepted the object, so
                                // ButtonCheck runs once per tap.
                                if (m_ObjButtonTouchFlag) {
                                        m_ObjButtonTouchFlag = false;
                                        ButtonCheck(m_HitObj, "EndedObj");
                                }
                                ObjectManager objectMan = m_HitObj.GetComponent<ObjectManager>();
                                exSprite sprite = m_HitObj.transform.GetComponent<exSprite>();
                                // For an object with an ObjectManager, the release ends the lift
                                // cue: blink, lift state and scale are reset. The decoration sound
                                // plays only if the object wasn't lifting, so a hold released
                                // between 0.1 and 0.4 seconds stays silent.
                                if (objectMan != null && m_ObjTouchFlag) {
                                        if (!objectMan.m_StartLifting) {
                                                if (GameController.sInstance.m_ItemList.Param[objectMan.m_ObjectType].ShopType == ShopType.DECORATION) {
                                                        SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
                                                }
                                        }
                                        objectMan.m_BlinkColorFlag = false;
                                        objectMan.m_StartLifting = false;
                                        objectMan.RemoveBlink();
                                        objectMan.SetDefaultScale();
                                        _TapDecoparts(objectMan);
                                }
                                // 有効じゃないのにタップした時の表示
                                else if (sprite != null && noActiveColored) {
                                        sprite.color = Color.white;
                                }
                                ButtonOnGame button = m_HitObj.GetComponent<ButtonOnGame>();
                                // Buttons of type Ended fire on release with the release position.
                                if ((button != null) && (button.touchType == ButtonOnGame.TouchType.Ended)) {
                                        button.Touch(touchPos);
                                }
                        }
                        // Unless the decide button was pressed, moving mode is ended with false
                        // when the touch finishes.
                        if (!m_PushDisideButtonFlag) {
                                MovingModeEnd(false);
                        }
                        // Clearing the tap flag and timer means later Stationary or Moved frames
                        // can't lift or tap anything until a new Began.
                        m_ObjTouchFlag = false;
                        m_Deltatime = 0.0f;
                        // A tap without sliding releases the recorded area. After a slide, the
                        // area recorded on press is kept.
                        if (!m_AreaTapMoveFlag && m_AreaFlag) {
                                if (m_AreaObject != null) {
                                        m_AreaFlag = false;
                                        m_AreaObject = null;
                                }
                        }
                }
        }
}
