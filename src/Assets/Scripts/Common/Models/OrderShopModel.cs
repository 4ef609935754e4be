/*
 * Stores order shop state: shop exp and an opened flag, a maximum level, counts keyed by int or
 * string, waiting time strings, and the visitor and funa entries. Visitors and funa each keep a
 * position as three floats plus a list of SpecialPresent items. SpecialPresent pairs an item id
 * and count with a flag that hides its icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OrderShopModel
{
	[Serializable]
	public class VisitorData
	{
		public int OrderId;
		public float x;
		public float y;
		public float z;
		/// <summary>
		/// default(Color) has all components at zero, so both colors start as transparent black
		/// until set.
		/// </summary>
		public Color CatColor = default(Color);
		public List<string> OptionList = new List<string>();
		public Color FlowerColor = default(Color);
		public List<SpecialPresent> SpecialItems = new List<SpecialPresent>();
	}

	[Serializable]
	public class SpecialPresent
	{
		public int ItemId;
		public int ItemCount;
		public bool HideIcon;
	}

	[Serializable]
	public class Funa
	{
		public int id;
		public float x;
		public float y;
		public float z;
		public List<SpecialPresent> specialItems = new List<SpecialPresent>();
	}

	public int shop_exp = 0;
	public bool opened = false;
	/// <summary>
	/// Starts at -1 rather than 0.
	/// </summary>
	public int max_shop_lv = -1;
	public Dictionary<int, int> yet_count_item = new Dictionary<int, int>();
	public Dictionary<string, int> yet_count_item2 = new Dictionary<string, int>();
	public string special_order_visit_date = string.Empty;
	public List<string> wait_time_list = new List<string>();
	public List<string> wft = new List<string>();
	public List<string> wfm = new List<string>();
	public List<VisitorData> visitor_data = new List<VisitorData>();
	public List<Funa> funa = new List<Funa>();
}
