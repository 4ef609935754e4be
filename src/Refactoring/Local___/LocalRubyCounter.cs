/*
 * Totals the rubies represented by the current map and storage. Priced items with a qualifying
 * shop type count once per map grid cell and by quantity in the box list. Facility spaces beyond
 * the third are added for a fixed list of crafting facilities. _GetLocalRubyHistory builds a fresh
 * Histroy on every call and routes each item through UpdateHistroy. In detail mode it also records
 * one element per entry, with decoration entries sorted. GetLocalRubyUsed takes the non-detail
 * path and returns only the total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocalRubyCounter
{
	public enum HistoryType
	{
		Decoparts,
		FacilityFrame,
	}
	public class HistoryElement
	{
		public string text;
		public int useRuby;
		public int count;
	}

	public class Histroy
	{
		public int totalRubyCount;
		public Dictionary<HistoryType, List<HistoryElement>> histories = new Dictionary<HistoryType, List<HistoryElement>>();
	}

	public static int GetLocalRubyUsed()
	{
		return _GetLocalRubyHistory(false).totalRubyCount;
	}
	public static Histroy GetLocalRubyHistory()
	{
		return _GetLocalRubyHistory(true);
	}

	/// <summary>
	/// Skips, without touching the total, any item whose index is outside the item table's min..max
	/// range, whose ruby price is zero or less, or whose shop type is not DECORATION, NONSEASON or
	/// SEASON. Detail entries from both the map and storage go into the Decoparts list.
	/// </summary>
	private static void UpdateHistroy(Histroy history, bool detail, ItemList item, int count, bool inbox)
	{
		ItemListParam itemList = GameController.sInstance.m_ItemList;
		ItemListParam.InnerClass[] inner = itemList.Param;
		int max = (int)itemList.maxItem;
		int min = (int)itemList.minItem;
		int index_ = (int)item;
		if (index_ < min || max < index_)
		{
			return;
		}

		int price = GameController.GetRubyPrice(item);
		if (price <= 0)
		{
			return;
		}

		ItemListParam.InnerClass data = inner[index_];
		if (data.ShopType != ShopType.DECORATION && data.ShopType != ShopType.NONSEASON && data.ShopType != ShopType.SEASON)
		{
			return;
		}

		if (detail)
		{
			HistoryElement elem = new HistoryElement();
			// If the ObjectName lookup returns null, the DecoType name is used instead. The raw
			// ObjectName is then appended in parentheses, and storage entries get a " in box"
			// suffix.
			string itemName = GameString.GetString(data.ObjectName.ToString(), false, true);
			if (itemName == null)
			{
				itemName = GameString.GetString(data.DecoType.ToString(), false, true);
			}
			itemName = itemName + "(" + data.ObjectName + ")";
			if (inbox)
			{
				itemName += " in box";
			}
			elem.text = itemName;
			elem.useRuby = price;
			elem.count = count;
			history.histories[HistoryType.Decoparts].Add(elem);
		}
		// The total is added whether or not detail is on. For example, price 30 with 4 items in
		// the box adds 120.
		history.totalRubyCount += price * count;
	}

	private static Histroy _GetLocalRubyHistory(bool detail)
	{
		Histroy ret = new Histroy();
		List<HistoryElement> decopartsHistories = new List<HistoryElement>();
		List<HistoryElement> facilityFrameHistories = new List<HistoryElement>();
		ret.histories.Add(HistoryType.Decoparts, decopartsHistories);
		ret.histories.Add(HistoryType.FacilityFrame, facilityFrameHistories);
		ret.totalRubyCount = 0;

		var craftfacilitys = new ItemList[] {
			ItemList.FEEDMILL,
			ItemList.BAKERY,
			ItemList.DAIRY,
			ItemList.FRYER,
			ItemList.SMOKING,
			ItemList.GRILL,
			ItemList.BLENDER,
			ItemList.POT,
			ItemList.ICECREAMMAKER,
			ItemList.KITCHEN,
			ItemList.CAKEOVEN,
			ItemList.TOFUFACTORY,
			ItemList.STEAMER,
			ItemList.HAMBURGERSHOP,
			ItemList.PANCAKESHOP,
			ItemList.SMOOTHIE,
			ItemList.FISHBAITFACTORY,
			ItemList.BREADFACTORY,
			ItemList.BBQGRILL,
			ItemList.SUSHISHOP,
			ItemList.SANDWICHFACTORY,
			ItemList.ODENSTAND,
			ItemList.CHOCOLATEFACTORY,
			ItemList.FLORIST,
			ItemList.SCOOPFACTORY,
			ItemList.JEWELRYSTUDIO,
		};

		// 装飾パーツ
		foreach (var mapgrid in MapController.m_MapGrid)
		{
			// Each grid cell counts as one item, with its object type cast to an ItemList value.
			UpdateHistroy(ret, detail, (ItemList)mapgrid.m_ObjectType, 1, false);
		}

		//ストレージ格納分のルビーカウントを追加
		foreach (var kv in PlayerController.sInstance.m_BoxItemList2)
		{
			UpdateHistroy(ret, detail, kv.Key, kv.Value, true);
		}

		// Only decoration entries are sorted. The facility entries added below keep loop order.
		decopartsHistories.Sort(new HistoryElementCompareByUseRuby());

		// 施設フレーム
		for (int i=0; i<craftfacilitys.Length; i++)
		{
			// The count is requested by array position i, while the name comes from
			// craftfacilitys[i], so the array order is what pairs each name with its count.
			int facilityCount = PlayerController.GetFacilityCount(i);
			string objname = GameString.GetString(craftfacilitys[i].ToString(), false, true);
			// Starting at j = 3 leaves the first three spaces uncharged. A facility with 5 spaces
			// adds NeedRubyCountAtAddSpace(3) plus NeedRubyCountAtAddSpace(4).
			for (int j=3; j<facilityCount; j++)
			{
				//スペースの追加にかかる料金
				int price = ProcessingFacilityUI2.NeedRubyCountAtAddSpace(j);
				if (detail)
				{
					HistoryElement elem = new HistoryElement();
					elem.useRuby = price;
					elem.text = objname;
					elem.count = 1;
					facilityFrameHistories.Add(elem);
				}
				ret.totalRubyCount += price;
			}
		}

		return ret;
	}

	private class HistoryElementCompareByUseRuby : Comparer<HistoryElement>
	{
		/// <summary>
		/// Orders by useRuby ascending, then by String.Compare on text, which is culture-sensitive,
		/// then by count.
		/// </summary>
		public override int Compare(HistoryElement x, HistoryElement y)
		{
			if (x.useRuby != y.useRuby)
			{
				return x.useRuby - y.useRuby;
			}

			int ret = String.Compare(x.text, y.text);
			if (ret != 0)
			{
				return ret;
			}

			return x.count - y.count;
		}
	}
}
