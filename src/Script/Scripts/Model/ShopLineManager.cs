/*
 * Runs the line of customer characters at the order shop. Awake collects cat and event-character
 * children into lists; each character then moves between a waiting list and a visiting list.
 * Update calls OneSecTimerAction about once a second. That method keeps m_CatWaitTimeList sized to
 * the free visitor slots and sends in a cat when one of the scheduled times has passed; it keeps a
 * one-slot schedule for event characters while their event runs. A visitor gets a path to its slot
 * and an order id from m_ShopOrderManager. SetClearCat and ByeBye walk a character out and book
 * its return, and UpformLine moves the rest forward. ClearCat puts the selected character back on
 * the waiting list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// CatOrderの行列処理を記述

public class ShopLineSettings
{
    /// <summary>
    /// The REVISIT_TIME values are passed to GameController.GetAfterTime when a return is booked:
    /// the spacing of the initial fill, the delay after a character leaves unserved, and the delay
    /// after a cleared order.
    /// </summary>
    public const long MAX_REVIST_TIME = 300;
    public const long REVISIT_TIME_DEFAULT = 3L;
    public const long REVISIT_TIME_BYEBYE = 300L;
    public const long REVISIT_TIME_CLEAR = 3L;
}

public class ShopLineManager : MonoBehaviour
{
    /// <summary>
    /// Chance of a fishing order when at least one fishing customer is already visiting.
    /// </summary>
    private const float FISH_ORDER_RATE = 0.5f;
    // Manager取得用
    public static ShopLineManager sInstance;

    public ShopOrderManager m_ShopOrderManager;

    /// <summary>
    /// m_LineStartBox is the middle waypoint on both the way in and the way out; m_SpownerBox is
    /// where departing characters end and where reset event characters are placed.
    /// </summary>
    public Transform m_LineStartBox;
    public Transform m_SpownerBox;
    public Transform m_Mat;

    public List<OrderShopCatManager> m_AllCats;

    public List<GameObject> m_WaitCats;

    public List<GameObject> m_VisitCats;

    /// <summary>
    /// Slot i of these lists belongs to the visitor at index i of m_VisitCats. The number of slots
    /// caps how many cats _SetVisitor will admit.
    /// </summary>
    [SerializeField]
    private List<Vector3> m_VisitorPosition = new List<Vector3>();

    [SerializeField]
    private List<Vector3> m_VisitorPrePosition = new List<Vector3>();

    /// <summary>
    /// Times at which a cat may arrive. OneSecTimerAction keeps the count of entries equal to the
    /// number of free slots.
    /// </summary>
    public List<long> m_CatWaitTimeList = new List<long>();

    public List<OrderShopFunassyiManager> m_AllFunas;

    public List<GameObject> m_WaitFunas = new List<GameObject>();

    public List<GameObject> m_VisitFunas = new List<GameObject>();

    [SerializeField]
    private List<Vector3> m_FunaVisitorPosition = new List<Vector3>();

    [SerializeField]
    private List<Vector3> m_FunaVisitorPrePosition = new List<Vector3>();

    //清算中フナッシー次の訪問&帰還予定リスト
    public List<Pair<long, long>> m_FunaWaitTimeList = new List<Pair<long, long>>();

    /// <summary>
    /// The character whose order is being cleared. SetClearCat and ClearCat compare it by reference
    /// against both character lists.
    /// </summary>
    public OrderShopCharaManager m_SelectCat = null;

    public GameObject m_ExpObj;
    public GameObject m_MoneyObj;

    private float m_DeltaTime = 0f;
    /// <summary>
    /// Set by SetClearCat before CreateExp, which copies it into the spawned star.
    /// </summary>
    private int m_ClearOrderId = 0;

    // 同時訪問可能人数
    private int[] m_MaxNormalVisitorCount = new int[] { 3, 5, 7, 9, 11 };
    
    // 子オブジェクトから猫とイベントキャラを収集します.
    private void Awake()
    {
        sInstance = this;
        // Only children whose names start with "Cat_" or "Event_" are collected. Each goes into
        // its waiting list and its matching manager goes into the full list.
        foreach (Transform child in transform)
        {
            if (child.name.IndexOf("Cat_") == 0)
            {
                m_WaitCats.Add(child.gameObject);
                m_AllCats.Add(child.GetComponent<OrderShopCatManager>());
            }
            else if (child.name.IndexOf("Event_") == 0)
            {
                m_WaitFunas.Add(child.gameObject);
                m_AllFunas.Add(child.GetComponent<OrderShopFunassyiManager>());
            }
        }
    }

    private void Update()
    {
        m_DeltaTime += Time.deltaTime;
        // The counter is reset to zero rather than reduced by one second, so time past the
        // threshold is not carried into the next tick.
        if (1f < m_DeltaTime)
        {
            m_DeltaTime = 0f;
            OneSecTimerAction();
        }
    }

    public static int MaxVisitorCount()
    {
        // Once the fishing tutorial is done or the fishing level is at least 4, the fishing order
        // limit is added. For example, shop level 1 with a limit of 2 gives 5 + 2 = 7. A shop
        // level of -1 is not a valid index here.
        if (TutorialController.IsTutorialEnd("FishingOrderComplete") || 4 <= FishingController.GetLevel())
        {
            return sInstance.m_MaxNormalVisitorCount[ShopLevelController.GetShopLevel()] + FishingController.GetFishingOrderLimit();
        }
        return sInstance.m_MaxNormalVisitorCount[ShopLevelController.GetShopLevel()];
    }

    //訪問可能かどうか
    private bool _HasVisitorUnlocked()
    {
        // Needs a player level of 5 or more and an opened shop, which GetShopLevel reports as a
        // level of 0 or more.
        return
            PlayerController.GetLevel() >= 5 &&
            !(ShopLevelController.GetShopLevel() < 0);
    }

    // スペース1秒に一度更新用
    private void OneSecTimerAction()
    {
        // _HasVisitorUnlocked is checked first, so MaxVisitorCount only runs once the shop level
        // is a valid index.
        if (_HasVisitorUnlocked() && m_VisitCats.Count < MaxVisitorCount())
        {
            // num is the number of free slots. When the schedule already matches it, at most one
            // cat is admitted per tick, and only after GetDiffTime reports a positive value for
            // some entry.
            int num = MaxVisitorCount() - m_VisitCats.Count;
            if (num == m_CatWaitTimeList.Count)
            {
                for (int i = 0; i < m_CatWaitTimeList.Count; i++)
                {
                    if (0 < GameController.GetDiffTime(m_CatWaitTimeList[i]))
                    {
                        SetVisitor();
                        break;
                    }
                }
            }
            else if (num > m_CatWaitTimeList.Count)
            {
                for (int i = m_CatWaitTimeList.Count; i < num; i++)
                {
                    // Missing entries are spaced by REVISIT_TIME_DEFAULT times their index. For
                    // example, num 3 on an empty list books offsets 0, 3 and 6.
                    m_CatWaitTimeList.Add(GameController.GetAfterTime(ShopLineSettings.REVISIT_TIME_DEFAULT * i));
                }
            }
            else
            {
                int c = 0;
                while (num < m_CatWaitTimeList.Count)
                {
                    // Extra entries are trimmed from the end when slots shrink, with at most
                    // m_AllCats.Count + 1 removals per tick.
                    m_CatWaitTimeList.RemoveAt(m_CatWaitTimeList.Count - 1);
                    c += 1;
                    if (c > m_AllCats.Count)
                    {
                        break;
                    }
                }
            }
        }
        if (EventController.IsFunassyiOrderEventEnable())
        {
            for (int i = 0; i < m_AllFunas.Count; i++)
            {
                // Event characters stay active while the event runs; after it ends they are all
                // deactivated below.
                m_AllFunas[i].gameObject.SetActive(true);
            }
            if (m_VisitFunas.Count < 1)
            {
                // Event characters have exactly one visiting slot, so num is 1 whenever none is
                // visiting.
                int num = 1 - m_VisitFunas.Count;
                if (num == m_FunaWaitTimeList.Count)
                {
                    for (int i = 0; i < m_FunaWaitTimeList.Count; i++)
                    {
                        if (0 < GameController.GetDiffTime(m_FunaWaitTimeList[i].Key))
                        {
                            _SetUpFunassyManager(null);
                            break;
                        }
                    }
                }
                else if (num > m_FunaWaitTimeList.Count)
                {
                    for (int i = m_FunaWaitTimeList.Count; i < num; i++)
                    {
                        // The first visit is delayed by the clear time, and the stay is also the
                        // clear time.
                        long nextRevisit = FunassyiSettings.I.GetClearTime();
                        long staying = FunassyiSettings.I.GetClearTime();
                        m_FunaWaitTimeList.Add(new Pair<long, long>(GameController.GetAfterTime(nextRevisit), staying));
                    }
                }
                else
                {
                    int c = 0;
                    while (num < m_FunaWaitTimeList.Count)
                    {
                        m_FunaWaitTimeList.RemoveAt(m_FunaWaitTimeList.Count - 1);
                        c += 1;
                        if (c > m_AllFunas.Count)
                        {
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            // When the event's time is up, every event character is put back at the spawner in
            // WAITDEFAULT and moved from the visiting list to the waiting list.
            if (EventController.IsFunassyiOrderEventTimeUp())
            {
                List<Vector3> fromList = new List<Vector3>();
                fromList.Add(m_SpownerBox.localPosition);
                foreach (OrderShopFunassyiManager m in m_AllFunas)
                {
                    m.m_CharaState = OrderShopCharaManager.State.WAITDEFAULT;
                    m.transform.localPosition = fromList[0];
                    if (m_VisitFunas.Contains(m.gameObject))
                    {
                        m_VisitFunas.Remove(m.gameObject);
                        m_WaitFunas.Add(m.gameObject);
                    }
                }
            }
            for (int i = 0; i < m_AllFunas.Count; i++)
            {
                m_AllFunas[i].gameObject.SetActive(false);
            }
        }
    }

    //猫の飛来セット
    private OrderShopCatManager _SetVisitor(Vector3? startPos = null, int orderId = -1, bool skipLineStart = false
        , CatLooks looks = null, List<OrderShopModel.SpecialPresent> specialPresents = null)
    {
        // Returns null when every visitor slot is taken or no waiting cat is in WAITDEFAULT.
        // Otherwise the first such cat is moved into m_VisitCats and returned.
        if (m_VisitorPosition.Count <= m_VisitCats.Count)
        {
            return null;
        }
        foreach (GameObject cat in m_WaitCats)
        {
            OrderShopCatManager oscm = cat.GetComponent<OrderShopCatManager>();
            if (null == oscm) continue;
            if (OrderShopCharaManager.State.WAITDEFAULT != oscm.CharaState) continue;
            m_VisitCats.Add(cat);
            // Changing m_WaitCats inside the foreach is followed by a return in the same pass, so
            // enumeration does not continue after the change.
            m_WaitCats.Remove(cat);
            if (startPos != null)
            {
                cat.transform.localPosition = startPos.Value;
            }
            List<Vector3> posList = new List<Vector3>();
            posList.Add(cat.transform.localPosition);
            if (!skipLineStart) {
                posList.Add(m_LineStartBox.localPosition);
            }
            // The cat was just added, so Count - 1 is its slot. The path runs from the current
            // position, through line start unless skipped, then the pre-position, then the slot.
            posList.Add(m_VisitorPrePosition[m_VisitCats.Count - 1]);
            posList.Add(m_VisitorPosition[m_VisitCats.Count - 1]);
            // Order id priority: an explicit orderId of 0 or more, then a fishing order, then a
            // flower-bed order, then a normal order.
            if (-1 < orderId)
            {
                oscm.SetCatParam(orderId, OrderShopCharaManager.State.MOVESTART, posList, looks, specialPresents);
            }
            else if (IsFishingOrder())
            {
                oscm.SetCatParam(m_ShopOrderManager.GetFishOrderId(), OrderShopCharaManager.State.MOVESTART, posList, looks, specialPresents);
            }
            else if (IsFlowerBedOrder())
            {
                oscm.SetCatParam(m_ShopOrderManager.GetReceptionFlowerBedOrderId(), OrderShopCharaManager.State.MOVESTART, posList, looks, specialPresents);
            }
            else
            {
                oscm.SetCatParam(m_ShopOrderManager.GetOrderId(), OrderShopCharaManager.State.MOVESTART, posList, looks, specialPresents);
            }
            // Spends the earliest booked arrival, since a cat has just come in.
            if (0 < m_CatWaitTimeList.Count)
            {
                // Minを持つ物をRemove、同じMINがあればすべて削除されます
                m_CatWaitTimeList = m_CatWaitTimeList
                    .Where(c => c != m_CatWaitTimeList.Min())
                    .ToList();
            }
            return oscm;
        }
        return null;
    }

    /// <summary>
    /// These overloads forward to _SetVisitor and leave the parameters they omit at the defaults.
    /// </summary>
    public OrderShopCatManager SetVisitor()
    {
        return _SetVisitor();
    }
    public OrderShopCatManager SetVisitor(Vector3 startPos)
    {
        return _SetVisitor(startPos);
    }
    public OrderShopCatManager SetVisitor(int orderId)
    {
        return _SetVisitor(null, orderId);
    }
    public OrderShopCatManager SetVisitor(Vector3 startPos, int orderId)
    {
        return _SetVisitor(startPos, orderId);
    }
    public OrderShopCatManager SetVisitor(Vector3 startPos, int orderId,bool skipLineStart,CatLooks looks,List<OrderShopModel.SpecialPresent> specialPresents)
    {
        return _SetVisitor(startPos, orderId,skipLineStart,looks,specialPresents);
    }

    public OrderShopFunassyiManager SetFunassy(Vector3 startPos, int orderId, bool skipLineStart, List<OrderShopModel.SpecialPresent> specialPresents)
    {
        return _SetUpFunassyManager(startPos, orderId, skipLineStart, specialPresents);
    }

    private OrderShopFunassyiManager _SetUpFunassyManager(Vector3? startPos, int orderId = -1, bool skipLineStart = false
        , List<OrderShopModel.SpecialPresent> specialPresents = null)
    {
        // Same admission as _SetVisitor but uses the event positions. It has no separate slot
        // check; the caller's single-slot rule keeps the index in range.
        foreach (GameObject funa in m_WaitFunas)
        {
            OrderShopFunassyiManager oscm = funa.GetComponent<OrderShopFunassyiManager>();
            if (null == oscm) continue;
            if (OrderShopCharaManager.State.WAITDEFAULT != oscm.CharaState) continue;
            m_VisitFunas.Add(funa);
            m_WaitFunas.Remove(funa);
            if (startPos != null)
            {
                funa.transform.localPosition = startPos.Value;
            }
            List<Vector3> posList = new List<Vector3>();
            posList.Add(funa.transform.localPosition);
            if (!skipLineStart)
            {
                posList.Add(m_LineStartBox.localPosition);
            }
            posList.Add(m_FunaVisitorPrePosition[m_VisitFunas.Count - 1]);
            posList.Add(m_FunaVisitorPosition[m_VisitFunas.Count - 1]);
            // With no explicit id, a random order from the current event is chosen.
            if (orderId == -1)
            {
                orderId = m_ShopOrderManager.GetRandomEventOrderId(FunassyiSettings.I.GetEventID());
            }
            oscm.SetFunaParam(orderId, OrderShopCharaManager.State.MOVESTART, posList, specialPresents);

            if (0 < m_FunaWaitTimeList.Count)
            {
                // Minを持つ物をRemove、同じMINがあっても一つのみ削除されます
                m_FunaWaitTimeList = m_FunaWaitTimeList
                    .Where(c => c != m_FunaWaitTimeList.Min())
                    .ToList();
            }
            return oscm;
        }
        return null;
    }

    public void SetClearCat(int expNum, int orderId)
    {
        OrderShopCharaManager oscm = null;
        OrderShopCatManager oscmCat = null;
        OrderShopFunassyiManager oscmFuna = null;
        // Finds m_SelectCat among the cats, then among the event characters, and records which
        // kind it is for the booking steps below.
        foreach (OrderShopCatManager cat in m_AllCats)
        {
            if (cat == m_SelectCat)
            {
                oscm = cat;
                oscmCat = cat;
                break;
            }
        }
        foreach (OrderShopFunassyiManager funa in m_AllFunas)
        {
            if (funa == m_SelectCat)
            {
                oscm = funa;
                oscmFuna = funa;
                break;
            }
        }
        if (oscm != null)
        {
            // Offsets the character by (+1, -1, -1) before its exit path through line start to the
            // spawner.
            oscm.transform.localPosition = new Vector3(oscm.transform.localPosition.x + 1f, oscm.transform.localPosition.y - 1f, oscm.transform.localPosition.z - 1f);
            List<Vector3> fromList = new List<Vector3>();
            fromList.Add(oscm.transform.localPosition);
            fromList.Add(m_LineStartBox.localPosition);
            fromList.Add(m_SpownerBox.localPosition);
            oscm.SetCharaParam(OrderShopCharaManager.State.CLEARMOTION, fromList);

            // The order id is stored before CreateExp so the star carries this order.
            m_ClearOrderId = orderId;
            CreateExp(expNum,oscm.transform);
        }
        UpformLine();

        // 列を清算する際に待機時間を設定するのは一ヶ所に留めますので修正をする場合一度あわせて確認の程
        if (oscmCat != null)
        {
            // The leaving cat is still in m_VisitCats here, because this method does not remove
            // it; ClearCat does. A return is booked only while visitors plus bookings stay under
            // the maximum.
            int currentVisitCount = sInstance.m_VisitCats.Count + sInstance.m_CatWaitTimeList.Count;
            if (currentVisitCount < MaxVisitorCount())
            {
                m_CatWaitTimeList.Add(GameController.GetAfterTime(ShopLineSettings.REVISIT_TIME_CLEAR));
            }
        }
        if (oscmFuna != null)
        {
            // For event characters, a booking is added only when none is visiting and none is
            // booked.
            if (sInstance.m_VisitFunas.Count + sInstance.m_FunaWaitTimeList.Count < 1)
            {
                long nextRevisit = FunassyiSettings.I.GetClearTime();
                long staying = FunassyiSettings.I.GetClearTime();
                m_FunaWaitTimeList.Add(new Pair<long, long>(GameController.GetAfterTime(nextRevisit), staying));
            }
        }
    }

    public void ClearCat()
    {
        foreach (OrderShopCatManager cat in m_AllCats)
        {
            if (cat == m_SelectCat)
            {
                m_WaitCats.Add(cat.gameObject);
                m_VisitCats.Remove(cat.gameObject);
                return;
            }
        }
        foreach (OrderShopFunassyiManager funa in m_AllFunas)
        {
            if (funa == m_SelectCat)
            {
                m_WaitFunas.Add(funa.gameObject);
                m_VisitFunas.Remove(funa.gameObject);
                return;
            }
        }
    }


    public void ByeBye(OrderShopCharaManager manager)
    {
        OrderShopCatManager oscmCat = null;
        OrderShopFunassyiManager oscmFuna = null;
        GameObject target = null;
        // Matches the departing character by object name against cats and then event characters; a
        // name found in neither list ends the call without changes.
        foreach (OrderShopCatManager cat in m_AllCats)
        {
            if (cat.name == manager.name)
            {
                target = cat.gameObject;
                oscmCat = cat;
                break;
            }
        }
        foreach (OrderShopFunassyiManager funa in m_AllFunas)
        {
            if (funa.name == manager.name)
            {
                target = funa.gameObject;
                oscmFuna = funa;
                break;
            }
        }
        if (target == null) return;

        target.transform.localPosition = new Vector3(target.transform.localPosition.x + 1f, target.transform.localPosition.y - 1f, target.transform.localPosition.z - 1f);
        List<Vector3> fromList = new List<Vector3>();
        fromList.Add(target.transform.localPosition);
        fromList.Add(m_LineStartBox.localPosition);
        fromList.Add(m_SpownerBox.localPosition);
        // Uses the same offset and exit path as a cleared order, but with BYEBYEMOTION.
        manager.SetCharaParam(OrderShopCharaManager.State.BYEBYEMOTION, fromList);
        // byebyeした子の目線を訪問可能フラグの設定
        if (oscmCat != null)
        {
            // Unlike SetClearCat, the cat moves to the waiting list at once, so the count below no
            // longer includes it. Its return uses REVISIT_TIME_BYEBYE, which is longer than the
            // clear delay.
            m_WaitCats.Add(target);
            m_VisitCats.Remove(target);

            // 現在の人数（訪問中 + 訪問待機中）
            int currentVisitCount = sInstance.m_VisitCats.Count + sInstance.m_CatWaitTimeList.Count;

            // 最大人数以下であれば待機予約時間を設けます
            if (currentVisitCount < MaxVisitorCount())
            {
                m_CatWaitTimeList.Add(GameController.GetAfterTime(ShopLineSettings.REVISIT_TIME_BYEBYE));
            }
        }
        if (oscmFuna != null)
        {
            m_WaitFunas.Add(target);
            m_VisitFunas.Remove(target);

            if (sInstance.m_VisitFunas.Count + sInstance.m_FunaWaitTimeList.Count < 1)
            {
                // An event character that leaves unserved returns after the bye-bye time instead
                // of the clear time.
                long nextRevisit = FunassyiSettings.I.GetByeByeTime();
                long staying = FunassyiSettings.I.GetByeByeTime();
                m_FunaWaitTimeList.Add(new Pair<long, long>(GameController.GetAfterTime(nextRevisit), staying));
            }
        }
        UpformLine();
    }

    public void ByeByeAllCat()
    {
        // Relies on each ByeBye call taking the first entry out of m_VisitCats for the loop to
        // advance.
        while (0 < m_VisitCats.Count)
        {
            GameObject target = m_VisitCats[0];
            ByeBye(target.GetComponent<OrderShopCharaManager>());
        }
    }


    // パスを更新
    public void UpformLine()
    {
        // Moves the visitor at index i toward slot i, so after a removal everyone behind shifts
        // forward by one slot.
        for (int i = 0; i < m_VisitCats.Count; i++)
        {
            List<Vector3> fromList = new List<Vector3>();
            OrderShopCharaManager oscm = m_VisitCats[i].GetComponent<OrderShopCharaManager>();
            if (oscm.CharaState == OrderShopCharaManager.State.WAITSHOP)
            {
                // A waiting cat that is already in its slot is skipped; otherwise it gets a fresh
                // two-point path starting at MOVESTART.
                if (oscm.transform.localPosition == m_VisitorPosition[i]) continue;
                fromList.Add(oscm.transform.localPosition);
                fromList.Add(m_VisitorPosition[i]);
                oscm.SetCharaParam(OrderShopCharaManager.State.MOVESTART, fromList);
            }
            else
            {
                // A cat that is still moving keeps its path and has the new slot added as a
                // target.
                oscm.AddTargetPos(m_VisitorPosition[i], true);
            }
        }
    }

    // 注文観客の清算時に経験値を発生させます。
    public void CreateExp(int num, Transform cat)
    {
        // The star is parented under the experience gauge on the UI.
        GameObject star = Instantiate(m_ExpObj) as GameObject;
        star.transform.parent = UIController.sInstance.m_ExperienceGauge.transform;

        // Maps the character's world position to screen space with the main camera, then back into
        // world space with the UI camera, so the star appears over the character.
        Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(cat.position);

        star.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
        // 綺麗にカメラの後ろに
        star.transform.localPosition = new Vector3(star.transform.localPosition.x, star.transform.localPosition.y, -6f);
        // The star carries the points, the order flag and m_ClearOrderId, so the caller must set
        // m_ClearOrderId before calling.
        star.GetComponent<UIExpStarAnimation>().m_AddExpPoint = num;
        star.GetComponent<UIExpStarAnimation>().m_OrderFlag = true;
        star.GetComponent<UIExpStarAnimation>().m_OrderId = m_ClearOrderId;
    }

    // フィッシュイベント中かを判定し混ざった確率でフィッシュイベントの列追加を行うかを返します
    private bool IsFishingOrder()
    {
        // Fishing orders are possible only after the fishing tutorial is done or at fishing level
        // 4 or higher.
        if (!TutorialController.IsTutorialEnd("FishingOrderComplete") && FishingController.GetLevel() < 4)
        {
            return false;
        }
        int fishingVisitCount = 0;

        foreach (GameObject go in m_VisitCats)
        {
            OrderShopCharaManager oscm = go.GetComponent<OrderShopCharaManager>();

            if (GameController.sInstance.m_OrderList.IsFishingOrder(oscm.m_OrderId))
            {
                fishingVisitCount++;
                // Returns false as soon as the fishing customers visiting reach the fishing order
                // limit.
                if (fishingVisitCount >= FishingController.GetFishingOrderLimit())
                {
                    return false;
                }
            }
        }
        // 現在の訪問数が0の場合のみフィッシング確定
        if (fishingVisitCount == 0)
        {
            // With no fishing customer visiting, a fishing order is certain.
            return true;
        }

        // 訪問客が存在する場合0.5fで判定
        return (UnityEngine.Random.value < FISH_ORDER_RATE);
    }

    private bool IsFlowerBedOrder()
    {
        // The player level must lie within the inclusive range from ORDER_UNLOCK_MIN_LEVEL to
        // ORDER_UNLOCK_MAX_LEVEL.
        if (PlayerController.GetLevel() < FlowerBedSettings.ORDER_UNLOCK_MIN_LEVEL ||
            FlowerBedSettings.ORDER_UNLOCK_MAX_LEVEL < PlayerController.GetLevel())
        {
            return false;
        }

        int FlowerBedVisitCount = 0;

        foreach (GameObject go in m_VisitCats)
        {
            OrderShopCharaManager oscm = go.GetComponent<OrderShopCharaManager>();

            if (GameController.sInstance.m_OrderList.IsFlowerBedOrder(oscm.m_OrderId))
            {
                FlowerBedVisitCount++;
                // Same pattern as IsFishingOrder: the answer is false once ORDER_MAX_CAT_COUNT
                // flower-bed customers are visiting, true when none are, and otherwise decided at
                // random using ORDER_RATE.
                if (FlowerBedVisitCount >= FlowerBedSettings.ORDER_MAX_CAT_COUNT)
                {
                    return false;
                }
            }
        }

        // 現在の訪問数が0の場合のみ花壇確定
        if (FlowerBedVisitCount == 0)
        {
            return true;
        }

        // 訪問客が存在する場合FlowerBedSettings.ORDER_RATEの確率か判定
        return (UnityEngine.Random.value < FlowerBedSettings.ORDER_RATE);
    }

}
