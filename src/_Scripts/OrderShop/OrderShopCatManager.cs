/*
 * Configures a customer cat from an order row and exports its state for saving. SetCatParam sets
 * looks, colour and the waypoint path. When no saved list is given, it calls SetSpecialItem, which
 * fills a list of at most two special presents. SetSpecialItem first rolls tools, event coins,
 * seeds and scoops, then runs a weighted prize-ball lottery over the shared LotItemList for fish
 * orders. SetLotItemList fills that static list and the static LOT weights for all cats, and
 * SetSpecialItem loads the default list itself if it is still null.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class OrderShopCatManager : OrderShopCharaManager
{
	/// <summary>
	/// Every roll after the two tool rolls checks this cap; the tool rolls add at most two to an
	/// empty list, so the list never grows past this count.
	/// </summary>
	private const int SPECIAL_ITEM_MAX_COUNT = 2;   ///<Cat客一体が持つ特別プレゼント最大数

    public OrderShopModel.VisitorData GetSaveData()
    {
        OrderShopModel.VisitorData visitorData = new OrderShopModel.VisitorData();

        visitorData.OrderId = m_OrderId;
        // The saved position is the local position, and SetCatParam reads it back from the same
        // local space.
        Vector3 worldPos = transform.localPosition;
        visitorData.x = worldPos.x;    
        visitorData.y = worldPos.y;    
        visitorData.z = worldPos.z;    

        // Without looks, the colour, option and flower fields keep the VisitorData defaults.
        if (m_CatLooks != null)
        {
            visitorData.CatColor = m_CatLooks.m_Color;
            visitorData.OptionList = m_CatLooks.m_OptionList;
            visitorData.FlowerColor = m_CatLooks.m_FlowerColor;
        }

        visitorData.SpecialItems = this.m_SpecialItemList;

        return visitorData;
    }

    /// <summary>
    /// Order matters here: m_OrderId must be set before the order row lookup, and m_CatLooks before
    /// its colour is applied. positions must hold at least one entry; its first element becomes the
    /// current target and is removed, so the caller's list is consumed as the cat walks.
    /// </summary>
    public void SetCatParam( int orderId
                           , State state
                           , List<Vector3> positions
                           , CatLooks looks
                           , List<OrderShopModel.SpecialPresent> specialPresents = null
                           )
    {
        m_OrderId = orderId;

        // The order table is indexed directly by the id, so the id must be a valid index.
        OrderList.InnerClass orderItem = GameController.sInstance.m_OrderList.Param[m_OrderId];

        m_IsFishOrder = _IsFishOrder( orderItem );
		m_IsFlowerOrder = _IsFlowerOrder( orderItem );

        if (looks != null)
        {
            m_CatLooks = looks;
            m_CatLooks.SetLooks(m_OptionList);
        }
        else
        {
            m_CatLooks = new CatLooks(this);
        }

        // Clearing gives the roll an empty list to start from. A non-null specialPresents, such as
        // one restored from a save, replaces the list object instead, and nothing is rolled.
        this.m_SpecialItemList.Clear();

        if (specialPresents == null)
        {
            SetSpecialItem();
        }
        else
        {
            this.m_SpecialItemList = specialPresents;
        }

        //色変更動作
        m_Sprite.color = m_CatLooks.m_Color;
        // The MABUTA option child must exist; it is tinted with the body colour.
        m_OptionList.FindChild( "MABUTA" ).GetComponent< exSprite >().color = m_CatLooks.m_Color;

        //キャラテーブルデータ
        SetCharaState( state );
        m_LastPos = transform.localPosition;
        m_TargetPosList = positions;
        m_TargetPos = m_TargetPosList[0];
        m_TargetPosList.RemoveAt( 0 );
        // After the last waypoint the cat switches to WAITSHOP.
        base.m_AfterMoveState = State.WAITSHOP;

        // Random.value lies in [0,1], so the seed ranges from 0 to 1000; for example 0.4213 gives
        // 421.3, rounded up to 422.
        m_RndSeed = Mathf.CeilToInt( 1000f * Random.value );
    }

    /// <summary>
    /// 景品ボールの抽選リストをサーバーから取得したものを使用する
    /// </summary>
    /// <param name="presentInfo"></param>
    public static void SetLotItemList( ServerParameterModel presentInfo = null )
    {
        if (presentInfo == null)
        {
            // 景品ボール抽選リストにアイテム追加
            LotItemList = ServerParameterModel.GetDefaultItemList();
        }
        else
        {
            if (presentInfo.LotItemList != null)
            {
                List<ServerParameterModel.LotItem> items = new List<ServerParameterModel.LotItem>();
                foreach (var lotItem in presentInfo.LotItemList)
                {
                    // パラメータが存在しないアイテムを除外する
                    if (ItemUtility.GetItemListById(lotItem.itemId) == ItemList.NONE)
                    {
                        continue;
                    }

                    items.Add(lotItem);
                }

                LotItemList = items;
            }

            // 抽選レートをセットする
            LOT_1_WHEIGHT = presentInfo.LotRate_1;
            LOT_2_WHEIGHT = presentInfo.LotRate_2;
        }
    }

    /// <summary>
    /// Rolls run in a fixed order: ax, pickax, event coin, flower seed, scoop, then the prize-ball
    /// lottery. Earlier hits use up the two slots, so later rewards are possible only while fewer
    /// than two have been won. Each roll draws its own Random.value.
    /// </summary>
    private void SetSpecialItem()
    {
        OrderList.InnerClass orderItem = GameController.sInstance.m_OrderList.Param[m_OrderId];

        // Ax and pickax need no cap check, because the list is empty on entry and they add at most
        // two.
        if( Random.value < GetAxRate() )
        {
            // ax
            this.m_SpecialItemList.Add( 
                new OrderShopModel.SpecialPresent(){ ItemId = (int)ItemList.AX, ItemCount = 1 } 
            );
        }

        if( Random.value < _GetPickaxeRate() )
        {
            // PickAx
            this.m_SpecialItemList.Add(
                new OrderShopModel.SpecialPresent() { ItemId = (int)ItemList.PICKAX, ItemCount = 1 }
                );
        }

        // ないとは思うが一応最大数に達していないかのチェックを入れる。
        if (EventController.IS_SNOOPY_COIN_CAMPAIGN &&
            this.m_SpecialItemList.Count < SPECIAL_ITEM_MAX_COUNT &&
            Random.value < _GetEventCurrencyRate()
            )
        {
            // スヌーピーコイン
            this.m_SpecialItemList.Add(
                new OrderShopModel.SpecialPresent() { ItemId = (int)ItemList.SNOOPYCOIN, ItemCount = (int)_GetEventCurrencyCount() }
                );
        }
        // Seeds need the LetsFlower tutorial finished; the item and its count come from the flower
        // bed settings lottery.
        if( this.m_SpecialItemList.Count < SPECIAL_ITEM_MAX_COUNT &&
            TutorialController.IsTutorialEnd( "LetsFlower" ) && 
            Random.value < _GetFlowerSeedRate() )
        {
            Pair<ItemList, int> itemInfo = FlowerBedSettingsUtil.I.LotOrderSeed();

            this.m_SpecialItemList.Add(
                new OrderShopModel.SpecialPresent() { ItemId = (int)itemInfo.Key, ItemCount = itemInfo.Value }
                );
        }
        // Scoops need the LetsExplorer tutorial finished; the item and count come from the
        // explorer settings lottery.
        if (this.m_SpecialItemList.Count < SPECIAL_ITEM_MAX_COUNT &&
            TutorialController.IsTutorialEnd("LetsExplorer") &&
            Random.value < _GetExplorerScoopRate())
        {
            Pair<ItemList, int> itemInfo = ExplorerParameterSettingsUtil.I.LotOrderScoop();

            this.m_SpecialItemList.Add(
                new OrderShopModel.SpecialPresent() { ItemId = (int)itemInfo.Key, ItemCount = itemInfo.Value }
                );
        }

        int orderPrice = 1000;      //オーダー代金
        if( m_OrderId > 0 )
        {
            orderPrice = orderItem.Money;
        }

        int shopLevel = ShopLevelController.GetShopLevel();

        // Only fish orders at shop level 0 or higher enter the prize-ball lottery.
        if( 0 <= shopLevel &&
            _IsFishOrder( orderItem ) )
        {
            // Fills the default list on demand, so a roll can happen before server data has been
            // applied.
            if (OrderShopCharaManager.LotItemList == null)
            {
                SetLotItemList();
            }

            //解放済みのアイテムだけに絞り込む
            var localLotItemList
                = OrderShopCharaManager.LotItemList.Where(lot =>
                {
                    var itemParam = GameController.sInstance.m_ItemList.Param[GameController.GetEnumCountByObjectId(lot.itemId)];
                    if (itemParam == null) return false;
                    return itemParam.IsUnlocked();
                })
                .ToList();

            //レートの合計を取得
            float wheightTotal = 0.0f;
            foreach (var lotItem in localLotItemList)
            {
                wheightTotal += lotItem.rate;
            }

            // Drawing from [0, total/weight) makes lot1 < total with a probability equal to the
            // weight, when the weight is at most 1. For example, total 40 and LOT_1 0.25 give the
            // range [0,160), a hit one time in four. A weight of 0 sets the lot to twice the
            // total, which can never hit.
            float lot1 = (LOT_1_WHEIGHT > 0.0f)
                ? Random.Range(0.0f, wheightTotal / LOT_1_WHEIGHT)
                : (wheightTotal * 2.0f);
            // lot2 starts at lot1, so its pick can only land on the same item or a later one.
            float lot2 = (LOT_2_WHEIGHT > 0.0f)
                ? Random.Range(lot1, wheightTotal / LOT_2_WHEIGHT)
                : (wheightTotal * 2.0f);

            if (lot1 < wheightTotal || lot2 < wheightTotal)
            {
                float wheight = 0.0f;
                bool lot1Flag = false;

                // Cumulative walk: an item is chosen when a lot falls below the running total.
                // With rates A 10 and B 30, lot1 = 25 skips A (total 10) and picks B (total 40);
                // lot2 = 30 also falls below 40 in the same pass, so B is added twice.
                foreach (var topItem in localLotItemList)
                {
                    wheight += topItem.rate;

                    if (2 <= this.m_SpecialItemList.Count)
                        break;

                    if (this.m_SpecialItemList.Count < SPECIAL_ITEM_MAX_COUNT &&
                        lot1 < wheight &&
                        lot1Flag == false)
                    {
                        this.m_SpecialItemList.Add(
                            new OrderShopModel.SpecialPresent() { ItemId = GameController.GetEnumCountByObjectId(topItem.itemId), ItemCount = topItem.count, HideIcon = true }
                        );
                        lot1Flag = true;
                    }

                    if (this.m_SpecialItemList.Count < SPECIAL_ITEM_MAX_COUNT &&
                        lot2 < wheight &&
                        lot1Flag == true)
                    {
                        this.m_SpecialItemList.Add(
                            new OrderShopModel.SpecialPresent() { ItemId = GameController.GetEnumCountByObjectId(topItem.itemId), ItemCount = topItem.count, HideIcon = true }
                        );
                    }
                }
            }
        }

        // A -1 placeholder keeps the list from ever being empty.
        if( m_SpecialItemList.Count == 0 )
        {
            this.m_SpecialItemList.Add(
                new OrderShopModel.SpecialPresent() { ItemId = -1 }
                );
        }
    }

    /// <summary>
    /// Both getters return 0 until the Ax tutorial is finished, which blocks ax, pickax and event
    /// coins early on.
    /// </summary>
    private float _GetSpecialItemGetRate( ItemList item )
    {
        if( TutorialController.IsTutorialEnd( "Ax" ) == false )
        {
            return 0.0f;
        }
        return GetItemRate(item);
    }

    private float _GetSpecialItemGetCount(ItemList item)
    {
        if (TutorialController.IsTutorialEnd("Ax") == false)
        {
            return 0.0f;
        }
        return GetItemCount(item);
    }

	/// <summary>
	/// アイテムの取得確率を返す
	/// </summary>
	/// <param name="item">該当のアイテム</param>
	/// <returns>該当アイテムの取得確率</returns>
	private float GetItemRate( ItemList item )
	{
		int shopLv = ShopLevelController.GetShopLevel();
		if (shopLv < 0) {
			return 0.0f;
		}


		// The table needs exactly one row per item: SingleOrDefault throws on duplicates, and the
		// returned row is dereferenced. RateList is indexed by shop level, so level 2 reads
		// RateList[2].
		SpecialPresentRateParam listData = GameController.sInstance.m_SpecialPresentRateList;
		SpecialPresentRateParam.InnerClass dataItem
			= listData.Param.SingleOrDefault(c => c.ItemName == item);

		return dataItem.RateList[shopLv];
	}

	private float GetItemCount( ItemList item )
	{
		int shopLv = ShopLevelController.GetShopLevel();
		if( shopLv < 0 ) {
			return 0.0f;
		}


		SpecialPresentRateParam listData = GameController.sInstance.m_SpecialPresentRateList;
		SpecialPresentRateParam.InnerClass dataItem
			= listData.Param.SingleOrDefault( c => c.ItemName == item );

		// Reads this level's min and max counts from the same row and draws a count between them.
		return Random.Range( dataItem.MinCountList[ shopLv ], dataItem.MaxCountList[ shopLv ] );
	}

    private float GetAxRate()
    {
        return _GetSpecialItemGetRate(ItemList.AX);
    }

    private float _GetPickaxeRate()
    {
        return _GetSpecialItemGetRate(ItemList.PICKAX);
    }

    /// <summary>
    /// Seed and scoop chances are fixed constants, independent of shop level and the Ax tutorial.
    /// </summary>
    private float _GetFlowerSeedRate()
    {
        return FlowerBedSettings.ORDER_SEED_RATE;
    }

    private float _GetExplorerScoopRate()
    {
        return ExplorerParameterSettings.ORDER_SCOOP_RATE;
    }

    private float _GetEventCurrencyRate()
    {
        return _GetSpecialItemGetRate(ItemList.SNOOPYCOIN);
    }

    private float _GetEventCurrencyCount()
    {
        return _GetSpecialItemGetCount(ItemList.SNOOPYCOIN);
    }

    /// <summary>
    /// True when any of the six order slots names an item whose parameter row has ShopType FISH;
    /// slots whose names do not resolve are skipped.
    /// </summary>
    private bool _IsFishOrder( OrderList.InnerClass order )
    {
        List<ItemList> itemList = new List<ItemList>();
        itemList.Add( order.Order_0 );
        itemList.Add( order.Order_1 );
        itemList.Add( order.Order_2 );
        itemList.Add( order.Order_3 );
        itemList.Add( order.Order_4 );
        itemList.Add( order.Order_5 );

        foreach( ItemList item in itemList )
        {
            ItemListParam.InnerClass itemInfo;

            if( GameController.TryGetItemByName( item.ToString(), out itemInfo )
                &&  itemInfo.ShopType == ShopType.FISH )
            {
                return true;
            }
        }

        return false;
    }

	/// <summary>
	/// Same scan as _IsFishOrder, matching FLOWER instead.
	/// </summary>
	private bool _IsFlowerOrder( OrderList.InnerClass order )
	{
		List<ItemList> itemList = new List<ItemList>();
		itemList.Add( order.Order_0 );
		itemList.Add( order.Order_1 );
		itemList.Add( order.Order_2 );
		itemList.Add( order.Order_3 );
		itemList.Add( order.Order_4 );
		itemList.Add( order.Order_5 );

		foreach( ItemList item in itemList )
		{
			ItemListParam.InnerClass itemInfo;

			if( GameController.TryGetItemByName( item.ToString(), out itemInfo )
				&&  itemInfo.ShopType == ShopType.FLOWER )
			{
				return true;
			}
		}

		return false;
	}

    /// <summary>
    /// Shared by all cats and 0 by default, so the prize-ball lottery never hits until
    /// SetLotItemList sets positive rates.
    /// </summary>
    public static float LOT_1_WHEIGHT = 0.0f;
    public static float LOT_2_WHEIGHT = 0.0f;
}
