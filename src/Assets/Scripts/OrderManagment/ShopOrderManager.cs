/*
 * Picks order ids for cats visiting the shop counter, and settles an order once enough items have
 * been placed in it. The Get*OrderId methods read the visiting cats from ShopLineManager and
 * filter rows of the shared OrderList by player, fishing or flower-bed level, item unlocks and
 * event. Each filtered list is cached in a static field until the value it was built from changes.
 * SelectOrder records which order the dialog is filling; AddItem then counts items per slot and,
 * when every slot is met, removes the items, grants presents, experience and coins, and sends
 * logs. The singleton is set in Awake and the order list in Start, so the lookups need both to
 * have run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
public class ShopOrderManager : MonoBehaviour {

    //念のためのメモ
    //注文書のId=ID = OrderList.IDと注文書の番号=_OrderId != 別の注文書IDです。 混同しないよう注意してください

    const long SPECIAL_ORDER_TIME_SPAN = 43200L;//12時間を秒で表現
    /// <summary>
    /// Order ids of the two gold-fish orders; GetSpecialFishOrderId returns them, and the
    /// fish-order cache leaves them out so they only come through that path.
    /// </summary>
    const int FishFishGold1_OrderId = 3748;
    const int FishFishGold2_OrderId = 3749;
    /// <summary>
    /// Number of item slots AddItem tracks per order, which is also the size of m_SetItemCount.
    /// </summary>
    const int MAX_ADD_ORDER = 4;
    /// <summary>
    /// Share of demanded slots the player must already stock for a flower-bed order to be
    /// preferred; see GetReceptionFlowerBedOrderId.
    /// </summary>
    const float HAS_ITEM_ORDER_SATISFIED_RATIO = 0.5f;
    /// <summary>
    /// AddPresent returns the base time when no present is granted, and base plus extend (8
    /// seconds) when at least one is.
    /// </summary>
    const float BASE_SPRITE_FLOAT_TIME = 4.0f;
    const float EXTEND_SPRITE_FLOAT_TIME = 4.0f;

    public ShopLineManager m_ShopLineManager;

    private OrderList m_OrderList;
    private ShopOrderDialog m_ShopOrderDialog;
    /// <summary>
    /// Order id the dialog is currently filling; AddItem, the money getters and
    /// ClearOrderFieldAction all index OrderList.Param with it, so SelectOrder must be called
    /// first.
    /// </summary>
    public int m_SelectOrderId;

    /// <summary>
    /// Static cache keys and lists: they are shared by every instance and outlive any one
    /// component. Each list is rebuilt only when its key (player level, fishing level, flower-bed
    /// level or event id) differs from the stored one.
    /// </summary>
    private static int m_CachedPlayerLv;
    private static int m_CachedPlayerFishingLv;
    private static int m_CachedPlayerFishingLvFromNormalOrder;
    private static int m_CachedFlowerBedLv;
    private static int m_CachedEventId;
    private static List<OrderList.InnerClass> m_CachedOrders;
    private static List<OrderList.InnerClass> m_CachedFishOrders;
    private static List<OrderList.InnerClass> m_CachedFlowerBedOrders;
    private static List<OrderList.InnerClass> m_CachedEventOrders;

    /// <summary>
    /// Items placed so far in each of the four slots of the selected order; ResetItemCount clears
    /// it after a completed order.
    /// </summary>
    private int[] m_SetItemCount = new int[MAX_ADD_ORDER];
    //シングルトン
    public static ShopOrderManager sInstance = null;

    private void Awake() {
        sInstance = this;
    }

    private void Start() {
        m_OrderList = GameController.sInstance.m_OrderList;
    }


    /// <summary>
    /// Looks the dialog up by name on first use and reuses the cached component afterwards.
    /// </summary>
    public ShopOrderDialog GetShopOrderDialog() {
        if (m_ShopOrderDialog == null) {
            m_ShopOrderDialog = UIController._GetDialog("DialogShopOrder").GetComponent<ShopOrderDialog>();
        }
        return m_ShopOrderDialog;
    }

    /// <summary>
    /// Only the "CATHOUSE" button is handled. It opens the order dialog for the first cat in line
    /// when that cat is waiting at the shop, and otherwise shows a caution above the button.
    /// </summary>
    public void ButtonReleased(ButtonManager iButton) {
        List<GameObject> counterCats = m_ShopLineManager.m_VisitCats;

        switch (iButton.name) {
        case "CATHOUSE":
            if (counterCats.Count > 0 && counterCats[0].GetComponent<OrderShopCharaManager>().m_CharaState == OrderShopCharaManager.State.WAITSHOP) {
                UIController.OpenShopOrderDialog(counterCats[0].GetComponent<OrderShopCharaManager>());
                SoundManager.GetInstance().Play(SoundManager.SE.CommonTap, -1);
            }
            else {
                TouchController.sInstance.CreateFieldCaution(iButton.transform, GameString.GetString("CAUTION4"), Color.black, -1,iButton.transform.position + new Vector3(0, 6, 0));
            }
             break;

        }
    }

    //===========================================
    //猫小屋オープン時の演出
    public void OpenShop() {
        // Saves the opened state and notifies level and tutorial code before the animated sequence
        // starts.
        TutorialSaveManager.SetShopOpenData();
        ShopLevelController.Open();

        TutorialController.OnPreOpenPlayerShop();

        StartCoroutine(_OpenShop());
    }
    /// <summary>
    /// Blocks touches for the whole sequence and re-enables them only at the end, after about 7
    /// seconds in total, so the player cannot act mid-animation.
    /// </summary>
    IEnumerator _OpenShop() {
        //タッチ禁止
        TouchController.m_TouchableFlag = false;

        // カメラ移動
        TutorialController.sInstance.SetMoveCamera(this.transform.position + new Vector3(0, 3.5f, 0), 8.0f);

        UIController.sInstance.ShowClackerParticle(null);
        // Pushes the shop 300 units back on z while the rising effect plays; the matching +300
        // after the 5 second wait puts it back.
        this.transform.localPosition += new Vector3(0, 0, -300);
        // 猫小屋がせり上がってるときのパーティクル再生
        GameObject effect = (GameObject)Instantiate(GameController.sInstance.m_OpenEffectsPrefab);
        effect.transform.parent = this.transform;
        effect.transform.position = this.transform.position + new Vector3(0, 3.0f, 3);
        SoundManager.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);
        OrderShopPositionManager.sInstance.GladShopCat();

        yield return new WaitForSeconds(5.0f);
        OrderShopPositionManager.sInstance.SetShop(false);
        TutorialController.OnOpenPlayerShop();
        this.transform.localPosition += new Vector3(0, 0, 300);
        UIController.InstantiateParticle(UIController.sInstance.m_ColorfulStarParticle,
            transform, new Vector3(0, 0, 5), 1.5f);
        yield return new WaitForSeconds(2.0f);
        UIController.sInstance.HideClackerParticle();
        ShopDialog.m_BuyExtendShop = false;
        TouchController.m_TouchableFlag = true;
        // The rising effect was parented to the shop, so it is destroyed only once the sequence is
        // over.
        Destroy(effect);
    }

    /// <summary>
    /// Returns 0 on a friend's island. Otherwise it picks a normal order that differs from what the
    /// visiting cats already want: first by difficulty, then by item set.
    /// </summary>
    public int GetOrderId() {
        if (FriendIslandController.In()) {
            return 0;
        }
        // Cats playing the clear or bye-bye motion are leaving, so their orders do not block new
        // ones.
        List<int> visitorOrderIdList = ShopLineManager.sInstance.m_VisitCats
            .Select(g => g.GetComponent<OrderShopCharaManager>())
            .Where(cat => cat.m_CharaState != OrderShopCharaManager.State.CLEARMOTION && cat.m_CharaState != OrderShopCharaManager.State.BYEBYEMOTION)
            .Select(cat => cat.m_OrderId).ToList();

        Debug.Log("Visitor count:" + visitorOrderIdList.Count);

        // visitorのdifficultyを取り出す
        var difficultyList = visitorOrderIdList.Select(id => m_OrderList.Param[id].Difficulty).Distinct().ToList();

        int playerLv = PlayerController.GetLevel();
        int fishingLv = FishingController.GetLevel();
        // The cache is keyed on both player level and fishing level, since an order can require
        // either range. An order with OrderFishMinLevel 0 ignores the fishing range.
        if (playerLv != m_CachedPlayerLv || fishingLv != m_CachedPlayerFishingLvFromNormalOrder) {
            m_CachedOrders = (from c in m_OrderList.Param
                              where c.OrderMinLevel <= playerLv && playerLv <= c.OrderMaxLevel &&
                                  (c.OrderFishMinLevel == 0 ||
                                      c.OrderFishMinLevel <= fishingLv && fishingLv <= c.OrderFishMaxLevel) &&
                                  IsOrderItemFunctionEnable(c)
                              select c).ToList();
            m_CachedPlayerLv = playerLv;
            m_CachedPlayerFishingLvFromNormalOrder = fishingLv;
        }

        var orders = m_CachedOrders;

        // If every cached order shares a visitor's difficulty, otherOrders is empty and the full
        // cached list is used instead.
        var otherOrders = (from c in m_CachedOrders where !difficultyList.Contains(c.Difficulty) select c).ToList();
        if (otherOrders.Count > 0) {
            orders = otherOrders;
        }

        // visitorのdifficulty以外からランダムで取出す
        List<OrderList.InnerClass> notSameOrders = GetNotSameOrders(orders, visitorOrderIdList);

        // 同じものが取り出せなかったら諦める
        if (notSameOrders.Count == 0) {
            // Fallback when every remaining order has the same item set as some visitor's: any
            // order from the list is allowed. Random.Range with ints excludes the upper bound.
            int index1 = UnityEngine.Random.Range(0, orders.Count);
            return orders[index1].OrderId;
        }

        // ランダムに取り出す
        int index2 = UnityEngine.Random.Range(0, notSameOrders.Count);
        return notSameOrders[index2].OrderId;
    }

    /// <summary>
    /// An order is usable only if the function type of each filled item slot (0 to 5) is unlocked.
    /// Slots set to ItemList.NONE are skipped, so an order with no items passes.
    /// </summary>
    private bool IsOrderItemFunctionEnable(OrderList.InnerClass order) {
        ItemListParam itemList = GameController.sInstance.m_ItemList;

        if (order.Order_0 != ItemList.NONE) {
            if (!FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)order.Order_0].FunctionType)) {
                return false;
            }
        }
        if (order.Order_1 != ItemList.NONE) {
            if (!FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)order.Order_1].FunctionType)) {
                return false;
            }
        }
        if (order.Order_2 != ItemList.NONE) {
            if (!FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)order.Order_2].FunctionType)) {
                return false;
            }
        }
        if (order.Order_3 != ItemList.NONE) {
            if (!FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)order.Order_3].FunctionType)) {
                return false;
            }
        }
        if (order.Order_4 != ItemList.NONE) {
            if (!FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)order.Order_4].FunctionType)) {
                return false;
            }
        }
        if (order.Order_5 != ItemList.NONE) {
            if (!FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)order.Order_5].FunctionType)) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Before the fishing feature is extended this falls back to a normal order. After it is
    /// extended, a gold-fish order the player can fill takes priority over a random fish order.
    /// </summary>
    public int GetFishOrderId() {
        if (FriendIslandController.In()) {
            return 0;
        }
        if (FishingController.sInstance.HasExtended()) {
            List<int> visitorOrderIdList = ShopLineManager.sInstance.m_VisitCats
                .Select(g => g.GetComponent<OrderShopCharaManager>())
                .Where(cat => cat.m_CharaState != OrderShopCharaManager.State.CLEARMOTION && cat.m_CharaState != OrderShopCharaManager.State.BYEBYEMOTION)
                .Select(cat => cat.m_OrderId).ToList();
            int specialId = GetSpecialFishOrderId(visitorOrderIdList);
            if (0 < specialId) {
                return specialId;
            }
            if (m_CachedPlayerFishingLv != FishingController.GetLevel()) {
                // Fish orders are the rows whose OrderMinLevel is 999 and whose fishing range
                // contains the current fishing level, minus the two gold-fish orders.
                m_CachedFishOrders = (from c in m_OrderList.Param
                                      where c.OrderFishMinLevel <= FishingController.GetLevel() &&
                                      c.OrderFishMaxLevel >= FishingController.GetLevel() &&
                                      c.OrderMinLevel == 999 &&
                                      c.OrderId != FishFishGold1_OrderId &&
                                      c.OrderId != FishFishGold2_OrderId
                                      select c).ToList();
                m_CachedPlayerFishingLv = FishingController.GetLevel();
            }

            var orders = m_CachedFishOrders;

            int index1 = UnityEngine.Random.Range(0, orders.Count);
            return orders[index1].OrderId;
        }
        else {
            return GetOrderId();
        }
    }

    /// <summary>
    /// Outside the flower-bed level window this returns a normal order. Inside it, a gold-fish
    /// order wins if available; otherwise flower-bed orders the player can mostly fill already are
    /// preferred.
    /// </summary>
    public int GetReceptionFlowerBedOrderId() {
        if (FriendIslandController.In()) {
            return 0;
        }

        // 条件を満しているか判定する
        if (PlayerController.GetLevel() < FlowerBedSettings.ORDER_UNLOCK_MIN_LEVEL ||
            FlowerBedSettings.ORDER_UNLOCK_MAX_LEVEL < PlayerController.GetLevel()) {
            return GetOrderId();
        }
        List<int> visitorOrderIdList = ShopLineManager.sInstance.m_VisitCats
            .Select(g => g.GetComponent<OrderShopCharaManager>())
            .Where(cat => cat.m_CharaState != OrderShopCharaManager.State.CLEARMOTION && cat.m_CharaState != OrderShopCharaManager.State.BYEBYEMOTION)
            .Select(cat => cat.m_OrderId).ToList();
        int specialId = GetSpecialFishOrderId(visitorOrderIdList);
        if (0 < specialId) {
            return specialId;
        }
        List<OrderList.InnerClass> flowerBedOrderCandidates = ExtractionFlowerBedOrder();
        List<OrderList.InnerClass> hasItemOrders = new List<OrderList.InnerClass>();
        // For each candidate, counts the demanded slots among the first four and how many of them
        // the player holds enough of.
        foreach (OrderList.InnerClass order in flowerBedOrderCandidates) {
            int demandOrderType = 0;
            int suppliedOrderItem = 0;
            if (order.Order_0 != ItemList.NONE) {
                demandOrderType++;
                if (order.OrderCount_0 <= PlayerController.GetItemCount(order.Order_0)) {
                    suppliedOrderItem++;
                }
            }
            if (order.Order_1 != ItemList.NONE) {
                demandOrderType++;
                if (order.OrderCount_1 <= PlayerController.GetItemCount(order.Order_1)) {
                    suppliedOrderItem++;
                }
            }
            if (order.Order_2 != ItemList.NONE) {
                demandOrderType++;
                if (order.OrderCount_2 <= PlayerController.GetItemCount(order.Order_2)) {
                    suppliedOrderItem++;
                }
            }
            if (order.Order_3 != ItemList.NONE) {
                demandOrderType++;
                if (order.OrderCount_3 <= PlayerController.GetItemCount(order.Order_3)) {
                    suppliedOrderItem++;
                }
            }
            // 50%以上要求を満していたら、要求アイテムのみの納品で依頼完了とする
            if (HAS_ITEM_ORDER_SATISFIED_RATIO <= (float)suppliedOrderItem / (float)demandOrderType) {
                hasItemOrders.Add(order);
            }
        }

        // 要求アイテムのみの納品で依頼完了できるものがなかったら
        if (hasItemOrders.Count == 0) {
            // 花畑依頼から抽出してランダムに返却する
            return flowerBedOrderCandidates[UnityEngine.Random.Range(0, flowerBedOrderCandidates.Count)].OrderId;
        }
        else {
            // 要求アイテムのみで依頼が完了する依頼からランダムに返却する
            return hasItemOrders[UnityEngine.Random.Range(0, hasItemOrders.Count)].OrderId;
        }
    }

    /// <summary>
    /// Rows with OrderMinLevel 999 whose flower-bed level range contains the player level, cached
    /// per player level. An empty result is logged but still returned.
    /// </summary>
    private List<OrderList.InnerClass> ExtractionFlowerBedOrder() {
        int playerLv = PlayerController.GetLevel();
        if (m_CachedFlowerBedLv != playerLv) {
            m_CachedFlowerBedLv = playerLv;
            m_CachedFlowerBedOrders = (from c in m_OrderList.Param
                                       where c.OrderFlowerBedMinLevel <= playerLv && playerLv <= c.OrderFlowerBedMaxLevel && c.OrderMinLevel == 999
                                       select c).ToList();
        }

        if (m_CachedFlowerBedOrders.Count == 0) {
            Debug.LogError("Order list is invalid.");
        }

        return m_CachedFlowerBedOrders;
    }

    /// <summary>
    /// The cache is rebuilt only when it is missing or the event id changes, so its level filter
    /// uses the level at the time of building. An empty list falls back to GetOrderId.
    /// </summary>
    public int GetRandomEventOrderId(int eventId) {
        if (FriendIslandController.In()) {
            return 0;
        }
        int nowLv = PlayerController.GetLevel();
        if (m_CachedEventOrders == null || m_CachedEventId != eventId) {
            m_CachedEventOrders = (from c in m_OrderList.Param
                                  where c.EventId == eventId &&
                                        c.OrderMinLevel <= nowLv &&
                                        nowLv <= c.OrderMaxLevel
                                  select c).ToList();
            m_CachedEventId = eventId;
        }
        if (m_CachedEventOrders.Count == 0) {
            Debug.LogError("Event order count is 0.");
            return GetOrderId();
        }

        return m_CachedEventOrders[UnityEngine.Random.Range(0, m_CachedEventOrders.Count)].OrderId;
    }

    /// <summary>
    /// An order counts as special when any row with that OrderId has a difficulty of at least 1000.
    /// It reads through the singleton, so it needs an instance that has run Start.
    /// </summary>
    public static bool IsSpecialOrder(int orderId) {
        bool isSpecial = false;
        var difficulties = from c in sInstance.m_OrderList.Param
                           where c.OrderId == orderId
                           select c.Difficulty;
        foreach (var diff in difficulties) {
            if (1000 <= diff) {
                isSpecial = true;
            }
        }
        return isSpecial;
    }
    public void SelectOrder(int id) {
        m_SelectOrderId = id;
    }

    /// <summary>
    /// Adds count items to slot orderNum of the selected order and returns false only when that
    /// slot already holds its requested count. A single call may push a slot past its count.
    /// Returns true whether or not the order completed.
    /// </summary>
    public bool AddItem(int orderNum, ItemList item, int count = 1) {
        OrderList.InnerClass selectOrder = GameController.sInstance.m_OrderList.Param[m_SelectOrderId];

        switch (orderNum) {
        case 0:
            if (selectOrder.OrderCount_0 <= m_SetItemCount[orderNum]) {
                return false;
            }
            break;
        case 1:
            if (selectOrder.OrderCount_1 <= m_SetItemCount[orderNum]) {
                return false;
            }
            break;
        case 2:
            if (selectOrder.OrderCount_2 <= m_SetItemCount[orderNum]) {
                return false;
            }
            break;
        case 3:
            if (selectOrder.OrderCount_3 <= m_SetItemCount[orderNum]) {
                return false;
            }
            break;
        default:
            break;
        }

        m_SetItemCount[orderNum] += count;
        // The dialog is told the new running total for the slot, not the amount just added.
        GetShopOrderDialog().AddItemCount(orderNum, m_SetItemCount[orderNum]);

        // Once every slot is met, the requested amounts (not the placed totals) are taken from the
        // player's stock, and the counters are cleared before presents and rewards are handled.
        if (IsCompleate(selectOrder)) {
            if (selectOrder.Order_0 != ItemList.NONE) {
                PlayerController.AddItemCount(selectOrder.Order_0, -selectOrder.OrderCount_0);
            }
            if (selectOrder.Order_1 != ItemList.NONE) {
                PlayerController.AddItemCount(selectOrder.Order_1, -selectOrder.OrderCount_1);
            }
            if (selectOrder.Order_2 != ItemList.NONE) {
                PlayerController.AddItemCount(selectOrder.Order_2, -selectOrder.OrderCount_2);
            }
            if (selectOrder.Order_3 != ItemList.NONE) {
                PlayerController.AddItemCount(selectOrder.Order_3, -selectOrder.OrderCount_3);
            }
            ResetItemCount();

            float sendSpriteFloatTime = AddPresent();

            // The float time from AddPresent lets the clear animation run longer when presents
            // were granted.
            GetShopOrderDialog().SetClearAnimation(sendSpriteFloatTime, m_SelectOrderId);

            AchievementController.sInstance.CountUp("TOTAL_CLEAR_ORDER", 1);

            //収支ログ処理――――――――――――
            int exp = selectOrder.ExperiencePoint;
            PlayerController.AddExperience(exp);

            // Money source, in order of priority: a coin-increase campaign, then an order-reward
            // bonus event that covers this order, then the special guest character, then the
            // order's base money.
            int orderMoney;
            if (EventController.IS_COIN_INCREASE_CAMPAIGN) {
                orderMoney = GetCampaignOrderMoney();
            } else if (EventController.IS_ORDER_REWARD_BONUS_EVENT && EventController.IsOrderRewardBonusEvent(m_SelectOrderId)) {
                orderMoney = GetCampaignOrderMoney();
            } else if (ShopOrderDialog.sInstance.IsOrderCharaFunassyi()) {
                orderMoney = GetSpecialGuestOrderMoney();
                SoundManager.GetInstance().Play(FunassyiSettings.I.GetSEClearOrder());
            } else {
                orderMoney = GetOrderMoney();
            }
            Debug.Log("Not dummy " + orderMoney);
			PlayerController.AddMoney(orderMoney, false);
			// Coins are always added, but the money log is sent only when the order's base Money
			// is non-zero. It is tagged with the guest event name or "none".
			if (selectOrder.Money != 0) {
				if (ShopOrderDialog.sInstance.IsOrderCharaFunassyi()) {
					WebRequest.sInstance.sendGetMoneyActionLog(orderMoney, "OrderId:" + m_SelectOrderId, FunassyiSettings.I.GetEventName());
				}
				else {
					WebRequest.sInstance.sendGetMoneyActionLog(orderMoney, "OrderId:" + m_SelectOrderId, "none");
				}
			}
            //収支ログ処理――――――――――――

            m_ShopLineManager.ClearCat();

            TutorialController.OnClearOrder(ShopLineManager.sInstance.m_SelectCat);

            // 釣りの依頼を完了したことを記録
            if (GameController.sInstance.m_OrderList.IsFishingOrder(m_SelectOrderId)) {
                Tutorial_FishingOrderComplete.OnFinishFishingOrder();
            }
            WebRequest.sInstance.sendLogData("[" + LogController.GenerateLogDataJson((int)Log.Convert.ClearOrder, m_SelectOrderId) + "]");
        }

        return true;
    }

    /// <summary>
    /// True only when every one of the four slots holds at least its requested count; a slot
    /// requesting 0 is met from the start.
    /// </summary>
    private bool IsCompleate(OrderList.InnerClass selectOrder) {

        bool isCompleate = true;

        if (selectOrder.OrderCount_0 > m_SetItemCount[0] || selectOrder.OrderCount_1 > m_SetItemCount[1] ||
           selectOrder.OrderCount_2 > m_SetItemCount[2] || selectOrder.OrderCount_3 > m_SetItemCount[3]) {
            isCompleate = false;
        }

        return isCompleate;
    }

    public void ResetItemCount() {
        for(int i = 0; i < m_SetItemCount.Length; i++) {
            m_SetItemCount[i] = 0;
        }
    }

    /// <summary>
    /// スペシャルプレゼント
    /// </summary>
    private float AddPresent() {

        int addItemCount = 0;//プレゼントボックスから出てくるアイテム数
        float spriteFloatTime = BASE_SPRITE_FLOAT_TIME;//出てくるプレゼントが飛んでいく時間

        List<Pair<ItemList, int>> getSpecialItemList = new List<Pair<ItemList, int>>();//XML確認用にプレゼントを格納しておくリスト

        OrderShopCharaManager shopChara = ShopLineManager.sInstance.m_SelectCat.GetComponent<OrderShopCharaManager>();
        foreach (OrderShopModel.SpecialPresent special in shopChara.m_SpecialItemList) {

            // While this static flag is set, two fixed items are granted in place of the cat's
            // list. The flag is cleared and the loop ends, so the flag is used once and the list's
            // own presents are skipped that time.
            if (OrderShopCharaManager.m_certainlyGetSpecialItem) {//MTを適応する
                for (int i = 0; i < 2; i++) {

                    ItemList userItem = (i == 0) ? ItemList.HIREHIRELEAF : ItemList.CHIRICHIRIRIBBON;

                    GameObject newItem = (GameObject)Instantiate(GetShopOrderDialog().m_GetSpecialItemObj);
                    newItem.transform.parent = GetShopOrderDialog().transform;
                    newItem.transform.localPosition = Vector3.zero;
                    newItem.GetComponent<UISpecialItemManager>().SetItem(userItem, 1, i);
                    GetShopOrderDialog().m_SpecialItems.Add(newItem);

                    ItemUtility.AddItem(userItem, 1);//アイテムの内容を増やす

                }

                spriteFloatTime = BASE_SPRITE_FLOAT_TIME + EXTEND_SPRITE_FLOAT_TIME;
                OrderShopCharaManager.m_certainlyGetSpecialItem = false;
                break;
            }
            // Entries that are null or have ItemId -1 grant nothing. addItemCount gives each
            // granted present its own index in the dialog.
            if (special != null && special.ItemId != -1) {

                ItemList userItem = GameController.sInstance.m_ItemList.Param[special.ItemId].ObjectName;
                int addSpecialCount = special.ItemCount;
                GameObject newItem = (GameObject)Instantiate(GetShopOrderDialog().m_GetSpecialItemObj);
                newItem.transform.parent = GetShopOrderDialog().transform;
                newItem.transform.localPosition = Vector3.zero;
                newItem.GetComponent<UISpecialItemManager>().SetItem(userItem, addSpecialCount, addItemCount);
                GetShopOrderDialog().m_SpecialItems.Add(newItem);

                int itemEventId = GameController.GetEventId(userItem);
				// Items of the CLOWN event also raise a running total item and refresh the event
				// currency counter; all other items go through ItemUtility.AddItem.
				switch (itemEventId) {
					case (int)GameController.EventId.CLOWN:
						// ピエロの見習いポイントの場合は所有しているイベント通貨にの総数を加算する
						Debug.Log("Item: " + userItem + " Count: " + addSpecialCount);
						PlayerController.AddItemCount(userItem, addSpecialCount);
						PlayerController.AddItemCount(ItemList.PEARFUNASSYITOTAL, addSpecialCount);
						EventCurrencyCounterManager.sInstance.SetEventCurrencyText(PlayerController.GetItemCount(ItemList.PEARFUNASSYI).ToString());
						break;
					default:
						// 通常のアイテムは所有数を加算する
						ItemUtility.AddItem(userItem, addSpecialCount);
						break;
				}
					
				getSpecialItemList.Add(new Pair<ItemList, int>(userItem, addSpecialCount));
                spriteFloatTime = BASE_SPRITE_FLOAT_TIME + EXTEND_SPRITE_FLOAT_TIME;
                addItemCount++;

            }
        }

        return spriteFloatTime;
    }

    /// <summary>
    /// クリア注文書を出したNPCを消す際の追加演出
    /// </summary>
    public void ClearOrderFieldAction() {
        OrderList orderList = GameController.sInstance.m_OrderList;
        // Passes this order's experience and id to the line manager for the departing cat's field
        // effect.
        int exp = orderList.Param[m_SelectOrderId].ExperiencePoint;//Param配列は丁度ID番を持ったものが入ってるので、Idとしてつかう
        m_ShopLineManager.SetClearCat(exp, m_SelectOrderId);
    }

    public int GetOrderMoney() {
        return GameController.sInstance.m_OrderList.Param[m_SelectOrderId].Money;
    }

    public int GetOrderMoney(int orderId) {
        return GameController.sInstance.m_OrderList.Param[orderId].Money;
    }

    /// <summary>
    /// Reseeding with the cat's stored seed makes the same cat yield the same rate each time.
    /// Example: base 100 and a rate of 0.3 give 100 + ceil(30) = 130.
    /// </summary>
    public int GetCampaignOrderMoney() {
        OrderList orderList = GameController.sInstance.m_OrderList;
        OrderShopCharaManager shopChara = ShopOrderDialog.sInstance.GetOrderCat();
        UnityEngine.Random.seed = shopChara.m_RndSeed;
        float Rnd = UnityEngine.Random.Range(EventController.COIN_INCREASE_MIN_RATE, EventController.COIN_INCREASE_MAX_RATE);
        int baseMoney = GetOrderMoney();
        return baseMoney + Mathf.CeilToInt((baseMoney * Rnd));
    }

    /// <summary>
    /// The range has equal bounds, so the rate is always 1.74. Example: base 100 gives 100 +
    /// ceil(174) = 274.
    /// </summary>
    public int GetSpecialGuestOrderMoney() {
        int money = GetOrderMoney();
        float bonusRate = 0;
        OrderShopCharaManager shopChara = ShopOrderDialog.sInstance.GetOrderCat();
        UnityEngine.Random.seed = shopChara.m_RndSeed;
        bonusRate = UnityEngine.Random.Range(1.74f, 1.74f);
        return money + Mathf.CeilToInt(money * bonusRate);
    }

    public int GetOrderDifficulty(int orderId) {
        return GameController.sInstance.m_OrderList.Param[orderId].Difficulty;
    }
    /// <summary>
    /// byeby用フィールドアクション
    /// </summary>
    public void ByeByeFieldAction() {
    }

    // 注文を一意に定める値を返す
	static ulong _GenerateOrderHash(OrderList.InnerClass order) {
        // Sorting the four slot items makes the value independent of slot order. Each item is
        // folded in as result*1360 + item; for sorted values 0, 0, 2, 5 that gives 2*1360 + 5 =
        // 2725.
        var items = new ItemList[] { order.Order_0, order.Order_1, order.Order_2, order.Order_3 };
        Array.Sort(items);
        ulong result = 0UL;
        foreach (var item in items) {
            result = (ulong)(int)item + (result * 1360UL);
        }
        return result;
    }
    // visitorOrderList以外のを返す
    List<OrderList.InnerClass> GetNotSameOrders(List<OrderList.InnerClass> orders, List<int> visitorOrderIdList) {
        // Keeps only the orders whose item-set value matches no visitor's, so two cats are not
        // given the same set of items under different order ids.
        List<OrderList.InnerClass> result = new List<OrderList.InnerClass>();

        var hashSet = new HashSet<ulong>();
        foreach (var visitorOrderId in visitorOrderIdList) {
            hashSet.Add(_GenerateOrderHash(m_OrderList.Param[visitorOrderId]));
        }

        foreach (var order in orders) {
            if (!hashSet.Contains(_GenerateOrderHash(order))) {
                result.Add(order);
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the first gold-fish order if the player holds that fish, or else the second if that
    /// fish is held. It returns -1 when neither is held or when a visitor already has the matching
    /// order, so at most one cat carries each.
    /// </summary>
    public int GetSpecialFishOrderId(List<int> visitorOrderIdList) {
        if (PlayerController.GetItemCount(ItemList.FISHFISHGOLD1) > 0) {
            foreach (var specialOrderId in visitorOrderIdList) {
                if (specialOrderId == FishFishGold1_OrderId) {
                    return -1;
                }
            }
            return FishFishGold1_OrderId;
        }
        else if (PlayerController.GetItemCount(ItemList.FISHFISHGOLD2) > 0) {
            foreach (var specialOrderId in visitorOrderIdList) {
                if (specialOrderId == FishFishGold2_OrderId) {
                    return -1;
                }
            }
            return FishFishGold2_OrderId;
        }
        return -1;
    }
}
