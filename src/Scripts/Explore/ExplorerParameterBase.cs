/*
 * Holds the built-in default tuning for the explorer, which ExplorerParameterSettings returns
 * whenever server parameters are not enabled. The tables are keyed by scoop tool, and their
 * weights are relative counts that ExplorerParameterSettingsUtil expands into lottery tables.
 */
using System.Collections.Generic;

public static class ExplorerParameterBase
{
	public const int EXPLORER_UNLOCK_LV = 35;
	public const int DROP_TIMBER_COUNT = 1;

	public const float ORDER_SCOOP_RATE = .0f;
	/// <summary>
	/// The weights sum to 1000 for each quantity from 1 to 3, so LotOrderScoop's table has 3000
	/// entries; for example, a plain scoop with quantity 1 is drawn 759 times in 3000, about 25.3%.
	/// </summary>
	public static List<DropPerItem> ORDER_SCOOP_TYPE_RATE = new List<DropPerItem> {
		new DropPerItem(759, ItemList.EXPLORERSCOOP, 1),
		new DropPerItem(184, ItemList.EXPLORERSCOOPGOOD, 1),
		new DropPerItem(57, ItemList.EXPLORERSCOOPBEST, 1),
		
		new DropPerItem(759, ItemList.EXPLORERSCOOP, 2),
		new DropPerItem(184, ItemList.EXPLORERSCOOPGOOD, 2),
		new DropPerItem(57, ItemList.EXPLORERSCOOPBEST, 2),
		
		new DropPerItem(759, ItemList.EXPLORERSCOOP, 3),
		new DropPerItem(184, ItemList.EXPLORERSCOOPGOOD, 3),
		new DropPerItem(57, ItemList.EXPLORERSCOOPBEST, 3),
		
	};

	/// <summary>
	/// Trip length per tool, compared in ExplorerManager.Exploring against GetDiffTime of the start
	/// time.
	/// </summary>
	public static Dictionary<ItemList, int> EXPLORING_TIME = new Dictionary<ItemList, int> {
		{ItemList.EXPLORERSCOOP, 3600},
		{ItemList.EXPLORERSCOOPGOOD, 7200},
		{ItemList.EXPLORERSCOOPBEST, 10800},
	};

	/// <summary>
	/// Because min equals max in these tables, the number of minerals per trip is fixed at 6, 7 or
	/// 8.
	/// </summary>
	public static Dictionary<ItemList, int> EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME = new Dictionary<ItemList, int> {
		{ItemList.EXPLORERSCOOP, 6},
		{ItemList.EXPLORERSCOOPGOOD, 7},
		{ItemList.EXPLORERSCOOPBEST, 8},
	};

	public static Dictionary<ItemList, int> EXPLORING_MAX_DELIVERABLES_AT_ONE_TIME = new Dictionary<ItemList, int> {
		{ItemList.EXPLORERSCOOP, 6},
		{ItemList.EXPLORERSCOOPGOOD, 7},
		{ItemList.EXPLORERSCOOPBEST, 8},
	};

	/// <summary>
	/// Mineral weights per tool, each row summing to 1000; with a plain scoop each mineral is
	/// silver 78%, gold 16% or diamond 6%.
	/// </summary>
	public static Dictionary<ItemList, Dictionary<ItemList, int>> MINERAL_POP_RATE = new Dictionary<ItemList, Dictionary<ItemList, int>> {
		{ItemList.EXPLORERSCOOP, new Dictionary<ItemList, int> {
				{ItemList.EXPLORERSILVER, 780},
				{ItemList.EXPLORERGOLD, 160},
				{ItemList.EXPLORERDIAMOND, 60},
			}
		},
		{ItemList.EXPLORERSCOOPGOOD, new Dictionary<ItemList, int> {
				{ItemList.EXPLORERSILVER, 500},
				{ItemList.EXPLORERGOLD, 400},
				{ItemList.EXPLORERDIAMOND, 100},
			}
		},
		{ItemList.EXPLORERSCOOPBEST, new Dictionary<ItemList, int> {
				{ItemList.EXPLORERSILVER, 230},
				{ItemList.EXPLORERGOLD, 650},
				{ItemList.EXPLORERDIAMOND, 120} ,
			}
		}
	};
}
