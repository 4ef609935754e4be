/*
 * Runs the object moving mode of the touch controller: showing and moving the placement assist,
 * deciding a placement, charging coins, event currency or rubies for a purchase, and resetting
 * state afterwards. It also holds helpers that spawn caution texts, ripples, item pop-ups,
 * purchase particles and cat animations. A decision usually flows from OnPushDecideButton into
 * MovingModeEnd, which reads the flags set by the setters here. Ruby purchases span two calls: the
 * first sends a check and returns, and the second enters through PurchaseRubyResult. The flags and
 * m_MovingObjInfo are shared state, often reached through the sInstance singleton, and must be set
 * before MovingModeEnd runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ゲーム内のタッチ管理
/// </summary>
public partial class TouchController : MonoBehaviour
{
    /// <summary>
    /// Starts the cat animation that matches the type string, acting on m_HitObj, so the touch
    /// handling must set m_HitObj first. A string that matches no case starts no animation, but the
    /// tutorial is still notified of it.
    /// </summary>
    public void GoCat(string type)
    {
        switch(type)
        {
        case "BUILDING":
            CatController.Build(m_HitObj);                      //建築アニメーション
            break;
        case "ROCK":
        case "ROCKSTAR":
            CatController.RockDestroy(m_HitObj);                //払うアニメーション
            break;
        case "TREEDESTROY":
            CatController.TreeDestroy(m_HitObj);                //伐採アニメーション
            break;
        case "FEEDMILL":
        case "BAKERY":
        case "DAIRY":
        case "FRYER":
        case "SMOKING":
        case "GRILL":
        case "BLENDER":
        case "POT":
        case "ICECREAMMAKER":
        case "KITCHEN":
        case "CAKEOVEN":
        case "TOFUFACTORY":
        case "STEAMER":
        case "HAMBURGERSHOP":
        case "PANCAKESHOP":
        case "SMOOTHIE":
        case "FISHBAITFACTORY":
        case "BREADFACTORY":
        case "BBQGRILL":
        case "SUSHISHOP":
        case "SANDWICHFACTORY":
        case "ODENSTAND":
        case "CHOCOLATEFACTORY":
        case "FLORIST":
        case "SCOOPFACTORY":
        case "JEWELRYSTUDIO":
            CatController.Facility(m_HitObj);                   //加工施設稼働アニメーション
            break;
        case "CHICKEN":
        case "BEE":
        case "COW":
        case "PIG":
            // An animal type may be hit on the animal itself or on its holder. When the hit object
            // has an AnimalManager, the cat is sent to the ObjectManager on that animal's parent;
            // otherwise the hit object's own ObjectManager is used. If neither yields one, no
            // animation starts.
            AnimalManager animal = m_HitObj.GetComponent<AnimalManager>();
            ObjectManager obj = null;
            if (animal != null)
            {
                obj = animal.m_Parent.transform.GetComponent<ObjectManager>();
            }
            else
            {
                obj = m_HitObj.GetComponent<ObjectManager>();
            }
            if (obj != null)
            {
                CatController.CareAnimal(obj.gameObject);       //動物配置施設稼働アニメーション
            }
            break;
        case "CHICKENCOOP":
        case "APIARY":
        case "COWPASTURE":
        case "PIGPEN":
            CatController.CareAnimal(m_HitObj);             //動物配置施設稼働アニメーション
            break;
        }
        TutorialController.OnGoCat(type);
    }
    /// <summary>
    /// 引数と現在触ってるオブジェクトの名前が一致してるかどうかを調べる
    /// </summary>
    public bool IsHittingUI(string name)
	{
		// Compares only against the most recent UI hit; with none recorded the answer is false
		// whatever name is passed.
		if (m_OldHitUI != null)
		{
			Debug.Log("m_OldHitUI:" + m_OldHitUI);
			return ( name == m_OldHitUI.name );
		}
		return false;
	}

    public void SetUITouch(bool flag)
    {
        this.m_UITouchFlag = flag;
    }

    public bool IsUITouch()
    {
        return m_UITouchFlag;
    }

	/// <summary>
	/// 決定ボタンが押されたときにフラグを建てる
	/// </summary>
	public void SetPushDisideButton( bool flag )
	{
		// MovingModeEnd reads this flag: while it is set, a decision proceeds without a touch
		// elsewhere, and m_OthersTouchFlag is cleared first.
		m_PushDisideButtonFlag = flag;
	}

	public bool GetPushDisideButton()
	{
		return m_PushDisideButtonFlag;
	}

	/// <summary>
	/// オブジェクト購入フラグのセッタとゲッタ
	/// </summary>
	public void SetPurchaseFlag( bool flag )
	{
		// While this is set, MovingModeEnd charges for the object and afterwards starts the
		// succession purchase coroutine.
		m_PurchaseFlag = flag;
	}

	public bool GetPurchaseFlag()
	{
		return m_PurchaseFlag;
	}
	/// <summary>
	/// 移動購入フラグのセッタとゲッタ
	/// </summary>
	public void SetRepositFlag( bool flag )
	{
		// While this is set, MovingModeEnd removes the item from the box list and starts the
		// reposit succession coroutine.
		m_RepositFlag = flag;
	}

	public bool GetRepositFlag()
	{
		return m_RepositFlag;
	}

	public GameObject GetMovingObject()
	{
		// Both accessors go through sInstance rather than this instance, so every caller shares
		// the singleton's moving object.
		return sInstance.m_MovingObjInfo;
	}

	public void SetMovingObject( GameObject gameobject )
	{
		sInstance.m_MovingObjInfo = gameobject;
	}

	/// <summary>
	/// オブジェクトアシストでのテキスト出現用
	/// </summary>
	public void CreateFieldCaution( Transform hitObj, string text, Color color, int iconCount)
	{
		// Destroys any caution already in the shared text box so that only the new one remains.
		// Destroy is deferred to the end of the frame, so the old text disappears after the new
		// one has been added.
		foreach (Transform child in GameController.sInstance.m_GameTextBox.transform)
		{
			Destroy(child.gameObject);
		}
		GameObject caution = (GameObject)Instantiate(m_FieldCautionText);
		caution.transform.parent = GameController.sInstance.m_GameTextBox.transform;
		// The text sits at the hit object's position shifted by -100 on z; a hit at (4, 2, 10)
		// puts it at (4, 2, -90).
		caution.transform.position = hitObj.position + new Vector3(0, 0, -100);
		caution.GetComponent<FieldText>().SetParam(text, color, iconCount, caution.transform.position);
	}

	public void CreateFieldCaution( Transform hitObj, string text, Color color, int iconCount , Vector3 textPos)
	{
		foreach (Transform child in GameController.sInstance.m_GameTextBox.transform)
		{
			Destroy(child.gameObject);
		}
		GameObject caution = (GameObject)Instantiate(m_FieldCautionText);
		caution.transform.parent = GameController.sInstance.m_GameTextBox.transform;
		// This overload takes x and y from textPos and sets z to one above the hit object's z;
		// textPos (1, 5, 0) with a hit at z 10 gives (1, 5, 11).
		caution.transform.position = new Vector3(textPos.x,textPos.y,hitObj.position.z + 1);
		caution.GetComponent<FieldText>().SetParam(text, color, iconCount, caution.transform.position);
	}

	/// <summary>
	/// UIでの注意表示用
	/// </summary>
	public void CreateUICaution( Transform parentObj, string text, Color color, Vector3 startPos)
	{
		foreach (Transform child in GameController.sInstance.m_UICautionTextBox.transform)
		{
			Destroy(child.gameObject);
		}
		GameObject caution = (GameObject)Instantiate(m_UICautionText);
		caution.transform.parent = GameController.sInstance.m_UICautionTextBox.transform;
		// The position is the parent's position plus startPos, shifted by -50 on z; a parent at
		// (0, 0, 0) and startPos (0, 2, 0) give (0, 2, -50).
		caution.transform.position = parentObj.position + new Vector3(0, 0, -50) + startPos;
		caution.GetComponent<UICautionText>().SetParam( text, color, caution.transform.position);
	}

	/// <summary>
	/// 波紋を作ります
	/// </summary>
    void CreateRipple( Transform hitObj, Vector3 pos, bool sound = true)
    {
        if (sound)
        {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
        }
        GameObject caution = (GameObject)Instantiate(m_Ripple);
        caution.transform.parent = hitObj;
        // The ripple sits one unit lower on z than its reference: the hit object's z when one is
        // given, otherwise pos.z. With no hit object, pos (2, 3, 10) gives (2, 3, 9). The x and y
        // values always come from pos.
        float z = (hitObj != null ? hitObj.position.z : pos.z)-1;
        caution.transform.position = new Vector3(pos.x, pos.y, z);
    }

    public static void CreateRipple(Vector3 pos,bool sound = true)
    {
        // This static entry point passes no hit object, so the ripple stays unparented and takes
        // its z from pos.
        sInstance.CreateRipple(null, pos, sound);
    }


	/// <summary>
	/// ツール使った時にアイテムが出現するやつ
	/// </summary>
    public static void CreateUseItems(Transform hitObj, ItemList itemName, Vector3? pos = null)
    {
        // Without an explicit offset the pop-up appears at (0, 3.5, -2) from the hit object, so a
        // hit at (10, 0, 5) puts it at (10, 3.5, 3). Parenting to hitObj makes it follow the
        // object and be destroyed along with it.
        Vector3 useToolPos = hitObj.position + ((pos != null) ? (Vector3)pos : new Vector3(0, 3.5f, -2f));
        UseItemAnimation obj = UseItemAnimation.Instantiate(sInstance.m_UseItemSprite.GetComponent<UseItemAnimation>(), itemName, useToolPos);
        obj.transform.parent = hitObj;
    }

    void CreateUseTool(Transform hitObj, string toolName, Vector3? pos = null){
        // Only the exact string "pickax" selects the pick. Any other tool name falls back to the
        // scythe.
        ItemList useItem = toolName == "pickax" ? ItemList.TOOLPICK01 : ItemList.TOOLSCYTHEWIND;
        Vector3 useToolPos = hitObj.position + ((pos != null) ? (Vector3)pos : new Vector3(0, 3.5f, -2f));
        UseItemAnimation obj = UseItemAnimation.Instantiate(m_UseItemSprite.GetComponent<UseItemAnimation>(), useItem, useToolPos);
        obj.transform.parent = hitObj;
    }

    public static bool GetTouchingFlag()
    {
        // Both getters return false before the singleton exists. SetMovingModeFlag has no such
        // guard and needs sInstance to be set.
        if (sInstance == null) return false;
        return sInstance.m_TouchingFlag;
    }

    public static void SetMovingModeFlag(bool flag)
    {
        sInstance.m_MovingModeFlag = flag;
    }

    public static bool GetMovingModeFlag()
    {
        if (sInstance == null) return false;
        return sInstance.m_MovingModeFlag;
    }

	IEnumerator CreateUseItemCoroutine(List<UseItems> useItemList){

		// Spawns each listed item at its default offset, waiting half a second between items. It
		// advances only when started with StartCoroutine, and an empty list ends at once.
		foreach (UseItems useItem in useItemList) {
			CreateUseItems(useItem.Obj, useItem.Item);
            yield return new WaitForSeconds(0.5f);
        }
    }

    private void OpenObjectMoveAssist(Vector3 position,int sideDiamond,GameObject targetObj, bool purchaseFlag)
    {
        //指定ノードのアシスト出現
        TutorialController.OnOpenObjectMoveAssist(targetObj);
		sInstance.m_ObjectMoveAssist.transform.position = new Vector3(position.x,position.y,position.z);
        sInstance.m_ObjectMoveAssist.gameObject.SetActive(true);
        //指定したスプライト以外を非表示
        int[] sideDiamondList = new int[] { 1, 4, 9, DIAMOND_SIXTEEN};
        // Shows the arrow child whose number equals sideDiamond and hides the others among 1, 4, 9
        // and DIAMOND_SIXTEEN. A missing child is skipped, and a sideDiamond outside the list
        // hides every arrow. For sideDiamond 4, Arrow4 is shown and the other three are hidden.
        for (int i = 0; i < sideDiamondList.Length; i++ )
        {
            Transform sidedialmond = sInstance.m_ObjectMoveAssist.transform.FindChild("Arrow" + sideDiamondList[i]);
            if (sidedialmond != null)
            {
                if (sideDiamondList[i] == sideDiamond)
                {
                    sidedialmond.gameObject.SetActive(true);
                }
                else
                {
                    sidedialmond.gameObject.SetActive(false);
                }
            }
        }
        //ポップしたアニメーションで出現
 		sInstance.m_ObjectMoveAssist.animation.Play("OpenPopUp");
        // The colour follows m_CanPutFlag, so the flag must already reflect the target spot before
        // the assist opens. The assist buttons then open at the same position.
        m_ObjectMoveAssist.ColorChange(m_CanPutFlag);

        UIController.OpenObjectMoveAssistButtons(position,sideDiamond, targetObj, purchaseFlag);
    }

    private void MoveObjectMoveAssist(Vector3 position)
    {
        sInstance.m_ObjectMoveAssist.transform.position = new Vector3(position.x, position.y, position.z);
        // Moving the assist also repaints it from m_CanPutFlag, so the caller has to update the
        // flag first.
        m_ObjectMoveAssist.ColorChange(m_CanPutFlag);

        UIController.MoveObjectMoveAssistButtons(position);
    }

    public void  CloseObjectMoveAssist()
    {
        sInstance.m_ObjectMoveAssist.gameObject.SetActive(false);
        UIController.CloseObjectMoveAssistButtons();
    }

	public void PushDecideButton()
    {
        // In the decide paths this runs after MovingModeEnd, so the UI touch flag is cleared only
        // once the placement has been processed.
        sInstance.m_UITouchFlag = false;
    }

    /// <summary>
    /// 移動モード終わらせて、オブジェクトを地面に落とす処理
    /// </summary>
    public void MovingModeEnd( bool forceDecide = false )
    {
        // obj stays null until a decision is accepted, and the cleanup near the end checks it
        // before touching the object.
        ObjectManager obj = null;

        //移動モードだったら
        if (m_MovingModeFlag)
        {
            // This flag is cleared on every call made in moving mode, including calls whose
            // decision is then rejected or returned from early.
            m_MovingObjFlag = false;

			//音が鳴らない処理
			if (m_PushDisideButtonFlag) {
				// A decide press clears m_OthersTouchFlag. This keeps the purchase guard below
				// from returning, so a purchase goes ahead only through the button or forceDecide.
				m_OthersTouchFlag = false;
			}
			//フィールドじゃないとこで離した
			if (forceDecide ||
				(m_OthersTouchFlag && AssistButtons.sInstance.m_DecideButton.activeSelf ) ||
				m_PushDisideButtonFlag )
			{
				// Reached only when the call is forced, when the touch ended elsewhere while the
				// decide button was showing, or after a decide press. m_MovingObjInfo must be set
				// here.
				obj = m_MovingObjInfo.GetComponent<ObjectManager>();

				//アシストでのオブジェクトが置けるかをチェック
				if ( m_CanPutFlag || forceDecide ) {

					//決定ボタンを押したら処理が実行されるので、フラグが建ってる時はマップタッチ写さないように
					if (m_RubyPurchaseFlag || m_PurchaseFlag )
					{
						if( m_OthersTouchFlag )
						{
							return;
						}
					}
					//ルビー購入フラグがたってたら
					if( m_RubyPurchaseFlag && !m_RubyPurchaseOKFlag && !m_RubyPurchaseTransmitting )
					{
						if (obj != null)
						{
							m_RubyPurchaseTransmitting = true;		//連続処理を制御するフラグ
							//パケット送る処理
							if( obj.m_Item == ItemList.CHICKENCOOP || obj.m_Item == ItemList.APIARY
								|| obj.m_Item == ItemList.COWPASTURE || obj.m_Item == ItemList.PIGPEN )
							{
                                // Animal enclosures are checked under the extend_animalbox type
                                // and every other item as shop decoparts, both at the fixed ruby
                                // price of m_ObjectType. The answer arrives later through
                                // PurchaseRubyResult or PurchaseRubyFailure.
                                WebRequest.sInstance.CheckRuby(UseRubyType.extend_animalbox.ToString(), GameController.GetRubyPriceAfterFixed((ItemList)obj.m_ObjectType).ToString(), (ItemList)obj.m_ObjectType, false);
							}
							else
							{
								WebRequest.sInstance.CheckRuby(UseRubyType.shopitem_decoparts.ToString(), GameController.GetRubyPriceAfterFixed((ItemList)obj.m_ObjectType).ToString(), (ItemList)obj.m_ObjectType, false);
							}
							//パケットを送ったら１回処理を抜ける
							return;
						}
					}
					//すでに一回パケットを送っていて、まだ購入するかどうかは帰ってきていなかったら
					else if (m_RubyPurchaseFlag && !m_RubyPurchaseOKFlag && m_RubyPurchaseTransmitting)
					{
						//また送らないように1回パケット送ったら処理を抜ける
						return;
					}
					//移動購入処理
					else if (m_RubyPurchaseFlag && m_RubyPurchaseOKFlag && !m_RubyPurchaseTransmitting)
					{
						// This branch runs only on the re-entry from PurchaseRubyResult.
						// Enclosures get particles, any other item sends a cat, and both then
						// continue into placement below.
						switch ((ItemList)obj.m_ObjectType)
						{
						//パーティクル作成
						case ItemList.CHICKENCOOP:
						case ItemList.APIARY:
						case ItemList.COWPASTURE:
						case ItemList.PIGPEN:
							CreateParticle(m_MovingObjInfo);
							break;
						//besidesはデコパーツ
						default:
							CatController.GotoFreeCatToDecoparts(obj);
							break;
						}
					}

					//マップタッチ時に位置がかぶるので新しくアイテムを置いた場所に変更
					obj.SetOnMap(obj.m_MapId);

					//オブジェクト配置布告
					bool enableSetUp = true;


					//購入時の処理
					if( m_PurchaseFlag )
					{
						//イベント通貨で購入します
						int eventId = GameController.GetEventId((ItemList)obj.m_ObjectType);
						// A positive event id means the item is paid for with event currency
						// instead of coins. Ids 1 and 2 are handled; any other positive id matches
						// no case, so nothing is charged and placement stays enabled.
						if( eventId > 0 )
						{
							int currencyPrice = GameController.GetEventCurrencyPrice((ItemList)obj.m_ObjectType);
							switch( eventId )
							{
							//野球で購入
							//2016/07/22 コイン消費にして簡易に
							case 1:
								// The check and the deduction both use the negated price. The log
								// that follows sends the price spent and the balance read after
								// the deduction.
								if(EventController.HasEventCurrency(eventId,-currencyPrice))
								{
                                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Casher, -1);
									
									//野球コインだけ減らします
									EventController.AddEventCurrency(eventId, -currencyPrice);
									UIController.SetEventCurrency(eventId);

									//パーティクル作成
									CreateParticle(m_MovingObjInfo);

                                    WebRequest.sInstance.sendUseEventCurrencyActionLog(eventId, obj.m_ObjectType, currencyPrice, EventController.GetEventCurrency(eventId));
								}
								else
								{
									//所持金が足りない通知
									Dictionary<string, int> lostMoneyList = new Dictionary<string, int>();
									// The shortfall is the absolute difference between balance and
									// price, so holding 30 with a price of 50 reports 20. The
									// object is then destroyed and enableSetUp is cleared, which
									// skips the camera, cat and tutorial steps below.
									lostMoneyList.Add("LostMoney", Mathf.Abs(EventController.GetEventCurrency(eventId) - currencyPrice));
									UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_EVENT_CURRENCY, lostMoneyList);

									//置けないから消します
									Destroy(obj.gameObject);
									UIController.CloseObjectMoveAssistButtons();
									enableSetUp = false;
								}
								break;
							//真珠ふにゃっしぃで購入
							case 2:
								// This id spends an item count rather than an event balance. The
								// >= check means an exact match is enough. Both logs send the
								// count after deduction together with the running total item.
								if( PlayerController.GetItemCount( ItemList.PEARFUNASSYI ) >= currencyPrice )
								{
                                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Casher, -1);
									
									//真珠ふにゃっしぃだけ減らします
									PlayerController.AddItemCount(ItemList.PEARFUNASSYI, -currencyPrice);
									UIController.SetEventCurrency(eventId);

									//パーティクル作成
									CreateParticle(m_MovingObjInfo);

                                    WebRequest.sInstance.sendUseEventCurrencyActionLog(eventId, obj.m_ObjectType, PlayerController.GetItemCount(ItemList.PEARFUNASSYI), PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL));
                                    WebRequest.sInstance.SendEventCurrencyStatus(eventId, obj.m_ObjectType, PlayerController.GetItemCount(ItemList.PEARFUNASSYI), PlayerController.GetItemCount(ItemList.PEARFUNASSYITOTAL));
								}
								else
								{
									//所持金が足りない通知
									Dictionary<string, int> lostMoneyList = new Dictionary<string, int>();
									lostMoneyList.Add("LostMoney", Mathf.Abs(PlayerController.GetItemCount( ItemList.PEARFUNASSYI ) - currencyPrice));
									UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_EVENT_CURRENCY, lostMoneyList);

									//置けないから消します
									Destroy(obj.gameObject);
									UIController.CloseObjectMoveAssistButtons();
									enableSetUp = false;
								}
								break;
							}

						}
						//通常通貨で購入します
						else
						{
							//所持金があるかどうかをチェック
							int price = GameController.GetCoinPriceAfterFixed((ItemList)obj.m_ObjectType);

//フィールドは点滅している時のみに支払いが行なわれるため、
//フィールドの場合のみ修正が必要
							if(m_FieldSoundCount > 0 || PlayerController.AddMoney(-price, false))
							{
								// When forced, a FIELD is charged and the register sound plays
								// only while the counter is zero. The counter then cycles 0, 1, 2,
								// 3 and back to 0, so one charge covers four forced placements.
								// Any other item, or an unforced decision, is charged every time.
								if (forceDecide)
								{
									switch (obj.m_Item)
									{
									case ItemList.FIELD:
										if (m_FieldSoundCount == 0)
										{
											PlayerController.AddDummyMoney(-price, true);
											EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Casher, -1);
										}

										m_FieldSoundCount++;
										if (m_FieldSoundCount == 4)
										{
											m_FieldSoundCount = 0;
										}

									break;
									default:
										PlayerController.AddDummyMoney(-price, true);
										EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Casher, -1);
										break;
									}
								}
								else
								{
									//お金をひく。処理は1回づつ
									PlayerController.AddDummyMoney(-price, true);
									EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Casher, -1);
								}

								//ろっぐ送信
								if( price != 0 )
								{
									if (obj.m_Item == ItemList.FIELD && forceDecide )
									{
										// A forced field placement logs a quarter of the price on
										// each call, so a price of 400 logs 100 four times,
										// matching the single charge per cycle. Integer division
										// drops the remainder, so 402 also logs 100.
										price /= 4;
										WebRequest.sInstance.sendUseMoneyActionLog(price, obj.m_Item.ToString());
									}
									else
									{
										WebRequest.sInstance.sendUseMoneyActionLog( price, obj.m_Item.ToString() );
									}

									//ログ計測（コインのみ）
									if(GameController.sInstance.m_ItemList.Param[(int)obj.m_Item].ShopType == ShopType.DECORATION ||
										GameController.sInstance.m_ItemList.Param[(int)obj.m_Item].ShopType == ShopType.SEASON ||
										GameController.sInstance.m_ItemList.Param[(int)obj.m_Item].ShopType == ShopType.NONSEASON)
									{
										Debug.Log("SendTrackPageView");
										Native.TrackPageView( "/USECOIN/"+obj.m_Item.ToString() );
									}

								}

								//パーティクル作成
								CreateParticle(m_MovingObjInfo);

								//稼働状態にする
								TreeManager tree = obj.GetComponent<TreeManager>();
								// A bought tree is put into its wait state, and a processing
								// facility is set to building with a build animation.
								if (tree != null)
								{
									tree.SetWait();
								}

								//加工施設の処理
								ProcessingFacilityManager facility = obj.GetComponent<ProcessingFacilityManager>();
								if (facility != null)
								{
									// GoCat acts on m_HitObj, not on obj, so the build animation
									// targets whatever object was last hit.
									GoCat("BUILDING");
									facility.SetBuilding();
								}
							}
							else
							{
								//所持金が足りない通知
								Dictionary<string, int> lostMoneyList = new Dictionary<string,int>();
								// This uses the same shortfall rule as above, measured against the
								// coin balance.
								lostMoneyList.Add("LostMoney", Mathf.Abs(PlayerController.GetMoney() - price));
								UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, lostMoneyList);

								//置けないから消します
								Destroy(obj.gameObject);
								UIController.CloseObjectMoveAssistButtons();
								enableSetUp = false;
							}
						}

						//配置可能だったら
						if (enableSetUp)
						{
							// The camera moves to a point 2 units above the object only when
							// IsMoveModeActived reports false. A false enableSetUp skips this
							// whole block.
							if (!PlayerController.IsMoveModeActived())
							{
								//カメラ移動処理
								GameCamera.Move(obj.transform.position + new Vector3(0, 2f, 0));
							}

							//お掃除ネコを向かわせる処理
							CatController.GotoFreeCatToDecoparts(obj);

							//加工への経験値
							_AddShopExperience(obj);

							//初登場オブジェクト発見トーストの表示
                            TutorialController.OnPurchaseObject(obj);
						}
					}

					//移動購入の場合だけ予約配置のデータ書き換えする
					if( m_RepositFlag )
					{
						// The flag is cleared first, so this block runs once per placement.
						m_RepositFlag = false;

						// The object's name must exactly match an ItemList member, or Enum.Parse
						// throws. The parsed item is removed from the box list.
						ItemList item = (ItemList)System.Enum.Parse( typeof(ItemList), obj.transform.name );
						PlayerController.RemoveBoxItemList(item);

						//テーブルにあればカウントを減らす
						if(ShopLevelController.DecrimentIfYetCount( (ItemList)obj.m_ObjectType ) )
						{
							// Experience is added and a cat is sent only when the shop level table
							// still held a count for this type to decrement.
							_AddShopExperience(obj);
							//お掃除ネコを向かわせる処理
							CatController.GotoFreeCatToDecoparts(obj);
						}

						//配置画面を有効にする
						StartCoroutine(_SuccessionReposit(obj));
					}

					//配置場所をクリア
					MapController.SetEmptyMapId();

					//アシストでのオブジェクトが置けるのと決定ボタンの変わりに
					//他のアイテムを触って、置くを出した時
					if (m_CanPutFlag && !forceDecide ) {
						//置いた後は新しくセットしてるので色を戻す処理
						AssistButtons.sInstance.ClearTargetObject();
					}

					// Placement ends by swapping the object back to a fresh MeshCollider.
					ColliderChange(obj, false);
				}
				//置けない場合
				else
				{
					// Every combination of the two flags lands in one of these three identical
					// branches. An unplaceable spot therefore always shows the FIELDCAUTION4 text
					// at the assist, clears the decide press and returns with moving mode still on
					// for another try.
					if (!m_PurchaseFlag && !m_RepositFlag)
					{
						m_PushDisideButtonFlag = false;

						string ErrorString = GameString.GetString("FIELDCAUTION4", false, true);
						CreateFieldCaution(m_ObjectMoveAssist.transform, ErrorString, Color.black, -1);
						return;
					}
					else if (m_PurchaseFlag)
					{
						m_PushDisideButtonFlag = false;

						string ErrorString = GameString.GetString("FIELDCAUTION4", false, true);
						CreateFieldCaution(m_ObjectMoveAssist.transform, ErrorString, Color.black, -1);
						return;
					}
				    else if (m_RepositFlag)
					{
						m_PushDisideButtonFlag = false;

						string ErrorString = GameString.GetString("FIELDCAUTION4", false, true);
						CreateFieldCaution(m_ObjectMoveAssist.transform, ErrorString, Color.black, -1);
						return;
					}
				}


				// This runs after a successful placement and also after a rejected payment, whose
				// object was queued for Destroy earlier in the same call.
				if (obj != null)
				{
					obj.m_BlinkColorFlag = false;
					obj.m_StartLifting = false;

					//点滅色をなくす処理
					obj.RemoveBlink();

					//スケール戻す
					obj.SetDefaultScale();
				}

				// An optional Focus child is hidden; objects without one are left as they are.
				Transform Focus = m_MovingObjInfo.transform.FindChild("Focus");
				if( Focus )
				{	
					Focus.gameObject.SetActive(false);
				}

				//モードを終わらせる & ガイドを終わらせる & オブジェクト移動中か
				m_OthersTouchFlag = false;
				// Clearing these flags and the shared ObjectManager.m_MovingObject ends moving
				// mode for this controller and for the objects alike.
				m_PushDisideButtonFlag = false;
				m_CanPutFlag = false;
				m_MovingModeFlag = false;
				ObjectManager.m_MovingObject = null;

				//オブジェクト情報リセット
				m_MovingObjInfo = null;

				//アシスト終了
				CloseObjectMoveAssist();

				//チュートリアルへアシスト決定の通知
				TutorialController.OnAssistButtonDecide( obj );

				//移動購入or購入(シリーズオブジェクト)なら
				if( ( m_RubyPurchaseFlag && m_RubyPurchaseOKFlag && !m_RubyPurchaseTransmitting ) || m_PurchaseFlag )
				{
					//連続購入テーブルがあったら、購入シークエンスに話しかける
					StartCoroutine(_SuccessionBuy(obj));
				}

				// m_PurchaseFlag is cleared only after the succession check above, which still
				// needs it.
				m_PurchaseFlag = false;
			}
        }

    }

	/// <summary>
	/// オブジェクトのタイプがショップアイテムなら経験値を加えます
	/// </summary>
	void _AddShopExperience( ObjectManager obj )
	{
	}

	/// <summary>
	/// おかしい位置だたら、もとの位置に戻す
	/// </summary>
	public void ReturnOldPosithin(ObjectManager obj)
	{
		// Restores the object to m_OldMapId and repeats the cleanup of a decided placement, but
		// charges nothing and starts no follow-up coroutine.
		obj.SetOnMap(obj.m_OldMapId);

		m_OthersTouchFlag = false;
		m_CanPutFlag = false;
		m_MovingModeFlag = false;
		m_MovingObjInfo = null;

		//点滅色をなくす処理
		obj.m_BlinkColorFlag = false;
		obj.m_StartLifting = false;
		obj.RemoveBlink();

		//スケール戻す
		obj.SetDefaultScale();

		//オブジェクト情報リセット
		ObjectManager.m_MovingObject = null;

		//アシスト終了
		CloseObjectMoveAssist();

		ColliderChange(obj, false);

		//注意説明を消す
		AssistButtons.sInstance.ClearTargetObject();
	}

	/// <summary>
	/// Switches the object's collider. True replaces a MeshCollider with a BoxCollider sized by
	/// m_SideDiamond; false removes both kinds and adds a new MeshCollider.
	/// </summary>
	public void ColliderChange(ObjectManager obj, bool meshTobox )
	{
		MeshCollider mesh = obj.GetComponent<MeshCollider>();
		BoxCollider box = obj.GetComponent<BoxCollider>();
		if (meshTobox)
		{
			if (mesh != null)
			{
				Destroy(mesh);
			}

			// A box is built only when none exists, so an existing box keeps its own size.
			if (box == null)
			{
                obj.gameObject.AddComponent<BoxCollider>();
				BoxCollider newBox = obj.GetComponent<BoxCollider>();

				if (newBox != null)
				{
					// Each box is centred at -500 on z with a depth of 0.2. Its width grows with
					// the footprint: 6, 8, 12 and 16 for 1, 4, 9 and 16. Any other value keeps the
					// default box.
					switch (obj.m_SideDiamond)
					{
					case 1:
						newBox.center = new Vector3(0, 2f, -500);
						newBox.size = new Vector3(6f, 6f, 0.2f);
						break;
					case 4:
						newBox.center = new Vector3(0, 4f, -500);
						newBox.size = new Vector3(8f, 8f, 0.2f);
						break;
					case 9:
						newBox.center = new Vector3(0, 4f, -500);
						newBox.size = new Vector3(12f, 8f, 0.2f);
						break;
                    case 16:
						newBox.center = new Vector3(0, 4f, -500);
						newBox.size = new Vector3(16f, 8f, 0.2f);
						break;
					}
				}
			}
		}
		else
		{
			if (box != null)
			{
				Destroy(box);
			}

			if (mesh != null)
			{
				Destroy(mesh);
			}

            // Destroy is deferred to the end of the frame, so the new MeshCollider briefly
            // coexists with the one being removed.
            obj.gameObject.AddComponent<MeshCollider>();
		}
	}

	void CreateParticle(GameObject moveobject)
	{
		ObjectManager obj = moveobject.GetComponent<ObjectManager>();

		// Collects one map id per covered cell, counting back from m_MapId by one and forward in
		// steps of 30. For m_SideDiamond 4 and m_MapId 100 the ids are 100, 99, 130 and 129. An
		// unlisted footprint or a missing ObjectManager produces no particles.
		List<int> mapIDs = new List<int>();

		if (obj != null)
		{
			switch (obj.m_SideDiamond) {
			case 1:
				mapIDs.Add(obj.m_MapId);
				break;
			case 4:
				mapIDs.Add(obj.m_MapId);
				mapIDs.Add(obj.m_MapId-1);
				mapIDs.Add(obj.m_MapId+30);
				mapIDs.Add(obj.m_MapId + 30 - 1);
				break;
			case 9:
				mapIDs.Add(obj.m_MapId);
				mapIDs.Add(obj.m_MapId-1);
				mapIDs.Add(obj.m_MapId-2);
				mapIDs.Add(obj.m_MapId+30);
				mapIDs.Add(obj.m_MapId + 30 - 1);
				mapIDs.Add(obj.m_MapId + 30 - 2);
				mapIDs.Add(obj.m_MapId + 60);
				mapIDs.Add(obj.m_MapId + 60 - 1);
				mapIDs.Add(obj.m_MapId + 60 - 2);
				break;
			case 16:
				mapIDs.Add(obj.m_MapId);
				mapIDs.Add(obj.m_MapId - 1);
				mapIDs.Add(obj.m_MapId - 2);
				mapIDs.Add(obj.m_MapId - 3);
				mapIDs.Add(obj.m_MapId + 30);
				mapIDs.Add(obj.m_MapId + 30 - 1);
				mapIDs.Add(obj.m_MapId + 30 - 2);
				mapIDs.Add(obj.m_MapId + 30 - 3);
				mapIDs.Add(obj.m_MapId + 60);
				mapIDs.Add(obj.m_MapId + 60 - 1);
				mapIDs.Add(obj.m_MapId + 60 - 2);
				mapIDs.Add(obj.m_MapId + 60 - 3);
				mapIDs.Add(obj.m_MapId + 90);
				mapIDs.Add(obj.m_MapId + 90 - 1);
				mapIDs.Add(obj.m_MapId + 90 - 2);
				mapIDs.Add(obj.m_MapId + 90 - 3);
				break;
			}


			for (int i = 0; i < mapIDs.Count; i++)
			{
				GameObject purchaseObj = (GameObject)Instantiate(m_PurchaseParticle);
				// Each particle sits 5 below its cell's z and is set to a single 1.8 shot when it
				// carries OneShot.
				purchaseObj.transform.position = new Vector3(MapController.GetPositionByMapID(mapIDs[i]).x, MapController.GetPositionByMapID(mapIDs[i]).y, MapController.GetPositionByMapID(mapIDs[i]).z - 5);
				OneShot topSky = purchaseObj.GetComponent<OneShot>();

				if (topSky != null)
				{
					topSky.SetOneShot(1.8f);
				}
			}
		}
	}
	/// <summary>
	/// desposit-receiveの結果返ってきたときのおブジェクトタッチの一連の制御フラグ
	/// （アシストの表示、マップタッチのオンオフ残留フラグ）
	/// </summary>
	public void PurchaseRubyResult()
	{
		//購入できた時、このフラグを建てる
		m_RubyPurchaseOKFlag = true;
		//ルビパケ明けフラグ
		m_RubyPurchaseTransmitting = false;
		//下の受け取った時に、本処理の方に進まないように
		m_PurchaseFlag = false;

		//購入決定処理に入る
		MovingModeEnd(false);

		//フラグの未初期化部分をうめる
		m_RubyPurchaseOKFlag = false;
		// Both flags are reset after the call, so the next ruby purchase starts again by sending a
		// fresh check.
		m_RubyPurchaseFlag = false;
	}

	//ルビーが保有されてなかったら
	public void PurchaseRubyFailure()
	{
		// After a failed ruby check, the transmit lock and the decide press are cleared. The next
		// decide therefore sends a new check while the object stays in moving mode.
		m_RubyPurchaseTransmitting = false;
		m_PushDisideButtonFlag = false;
	}

	public static void SetRubyRubyPurchaseFlag(bool flag)
	{
		// Writes the singleton's flag; setting it true routes the next decision into the ruby
		// check path of MovingModeEnd.
		sInstance.m_RubyPurchaseFlag = flag;
	}

    public void OnPushDecideButton()
    {
		//購入するのでなかったら、通常の決定処理をする
		if (!m_PurchaseFlag && !m_RubyPurchaseFlag && !m_RepositFlag)
		{
			// Plain moves go straight to the usual three steps: mark the press, run MovingModeEnd,
			// then clear the UI touch flag.
			sInstance.SetPushDisideButton(true);
			sInstance.MovingModeEnd();
			sInstance.PushDecideButton();
		}
		else
		{
			//移動購入じゃなくて、シリーズ購入テーブルがあったら連続購入シークエンスに移行する
			if( !m_RepositFlag && ShopDialog.sInstance.SuccessionInfo.Count > 0 && !ShopDialog.sInstance.HashSuccessionDialogShown )
			{
				// The succession dialog appears at most once until its decline callback clears
				// this flag. Buying through the dialog runs the same three-step decision;
				// declining only clears the flag, so the dialog can appear again on the next
				// press.
				ShopDialog.sInstance.HashSuccessionDialogShown = true;

				UIController.OpenSuccessionBuyDialog( m_MovingObjInfo.GetComponent<ObjectManager>().m_Item,
													 //購入する時のデリゲート
													 () => {
															sInstance.SetPushDisideButton(true);
															sInstance.MovingModeEnd();
															sInstance.PushDecideButton();
													 },
													 //連続購入はなしの時のデリゲート
													 ()=>{
														ShopDialog.sInstance.HashSuccessionDialogShown = false;
													 }
				);
			}
		    else
			{
				if( m_PurchaseFlag )
				{
					//パーリーファンニャシーの場合は所持金足りないかの判定スルー
					if( GameController.GetEventCurrencyPrice( m_MovingObjInfo.GetComponent<ObjectManager>().m_Item ) > 0 )
					{
						// An item with an event currency price skips the coin check here; its
						// balance is checked inside MovingModeEnd instead.
						sInstance.SetPushDisideButton(true);
						sInstance.MovingModeEnd();
						sInstance.PushDecideButton();
					}
					else
					{
						// The coin price is checked before the decision, so a shortage opens the
						// dialog without entering MovingModeEnd and leaves the object in moving
						// mode.
						int price = GameController.GetCoinPrice( m_MovingObjInfo.GetComponent<ObjectManager>().m_Item );
						//移動購入じゃない時のみ金額が足りてるかをチェック
						if( PlayerController.HasMoney( -price ) )
						{
							sInstance.SetPushDisideButton(true);
							sInstance.MovingModeEnd();
							sInstance.PushDecideButton();
						}
						else
						{
							// The shortfall is reported as an absolute value: holding 300 with a
							// price of 500 gives 200.
							int lostMoney = PlayerController.GetMoney() - price;
							//所持金が足りない通知
							Dictionary<string, int> lostMoneyList = new Dictionary<string, int>();
							lostMoneyList.Add("LostMoney", Mathf.Abs(lostMoney));
							UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_MONEY, lostMoneyList);

						}
					}
				}
				else
				{
					// Ruby purchases and repositions take the plain decision path here; the ruby
					// check itself happens inside MovingModeEnd.
					sInstance.SetPushDisideButton(true);
					sInstance.MovingModeEnd();
					sInstance.PushDecideButton();
				}
			}
		}
    }
}
