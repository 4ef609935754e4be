/*
 * Groups game parameters into one object: campaign and event switches with remaining times, drop
 * and spawn rates, weighted item lists and nested event models. Plain fields start at C# defaults.
 * Several rates start from FlowerBedSettings or ExplorerParameterSettings constants, and the four
 * event models are created with the instance. Most list fields have no initializer and stay null
 * until filled. GetDefaultItemList is static and builds a fresh list on each call; nothing in this
 * class assigns its result to LotItemList.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ServerParameterModel : BaseModel<ServerParameterModel>
{
	/// <summary>
	/// One entry of LotItemList: item id, count and rate, each defaulting to zero when an
	/// initializer leaves it out.
	/// </summary>
	public class LotItem
	{
		public int itemId;
		public int count;
		public float rate;
	}
	
	/// <summary>
	/// Returns a new list on every call, so a caller may edit or keep it without touching another
	/// caller's copy.
	/// </summary>
	public static List<LotItem> GetDefaultItemList()
	{
		// The first entry sets no itemId and so carries 0. Every entry uses rate 1f and count 1,
		// except ids 895 to 899 and 922 to 924, which use count 3. Ids are listed in ascending
		// order.
		return new List<LotItem>
		{
			new LotItem(){ count = 1, rate = 1f },
			new LotItem(){ itemId = 1, count = 1, rate = 1f },
			new LotItem(){ itemId = 2, count = 1, rate = 1f },
			new LotItem(){ itemId = 3, count = 1, rate = 1f },
			new LotItem(){ itemId = 4, count = 1, rate = 1f },
			new LotItem(){ itemId = 5, count = 1, rate = 1f },
			new LotItem(){ itemId = 6, count = 1, rate = 1f },
			new LotItem(){ itemId = 7, count = 1, rate = 1f },
			new LotItem(){ itemId = 8, count = 1, rate = 1f },
			new LotItem(){ itemId = 9, count = 1, rate = 1f },
			new LotItem(){ itemId = 403, count = 1, rate = 1f },
			new LotItem(){ itemId = 404, count = 1, rate = 1f },
			new LotItem(){ itemId = 500, count = 1, rate = 1f },
			new LotItem(){ itemId = 501, count = 1, rate = 1f },
			new LotItem(){ itemId = 502, count = 1, rate = 1f },
			new LotItem(){ itemId = 503, count = 1, rate = 1f },
			new LotItem(){ itemId = 504, count = 1, rate = 1f },
			new LotItem(){ itemId = 505, count = 1, rate = 1f },
			new LotItem(){ itemId = 506, count = 1, rate = 1f },
			new LotItem(){ itemId = 511, count = 1, rate = 1f },
			new LotItem(){ itemId = 512, count = 1, rate = 1f },
			new LotItem(){ itemId = 513, count = 1, rate = 1f },
			new LotItem(){ itemId = 514, count = 1, rate = 1f },
			new LotItem(){ itemId = 515, count = 1, rate = 1f },
			new LotItem(){ itemId = 516, count = 1, rate = 1f },
			new LotItem(){ itemId = 517, count = 1, rate = 1f },
			new LotItem(){ itemId = 518, count = 1, rate = 1f },
			new LotItem(){ itemId = 519, count = 1, rate = 1f },
			new LotItem(){ itemId = 520, count = 1, rate = 1f },
			new LotItem(){ itemId = 521, count = 1, rate = 1f },
			new LotItem(){ itemId = 522, count = 1, rate = 1f },
			new LotItem(){ itemId = 523, count = 1, rate = 1f },
			new LotItem(){ itemId = 524, count = 1, rate = 1f },
			new LotItem(){ itemId = 525, count = 1, rate = 1f },
			new LotItem(){ itemId = 526, count = 1, rate = 1f },
			new LotItem(){ itemId = 527, count = 1, rate = 1f },
			new LotItem(){ itemId = 528, count = 1, rate = 1f },
			new LotItem(){ itemId = 529, count = 1, rate = 1f },
			new LotItem(){ itemId = 530, count = 1, rate = 1f },
			new LotItem(){ itemId = 531, count = 1, rate = 1f },
			new LotItem(){ itemId = 532, count = 1, rate = 1f },
			new LotItem(){ itemId = 533, count = 1, rate = 1f },
			new LotItem(){ itemId = 534, count = 1, rate = 1f },
			new LotItem(){ itemId = 535, count = 1, rate = 1f },
			new LotItem(){ itemId = 536, count = 1, rate = 1f },
			new LotItem(){ itemId = 537, count = 1, rate = 1f },
			new LotItem(){ itemId = 538, count = 1, rate = 1f },
			new LotItem(){ itemId = 539, count = 1, rate = 1f },
			new LotItem(){ itemId = 540, count = 1, rate = 1f },
			new LotItem(){ itemId = 541, count = 1, rate = 1f },
			new LotItem(){ itemId = 542, count = 1, rate = 1f },
			new LotItem(){ itemId = 543, count = 1, rate = 1f },
			new LotItem(){ itemId = 544, count = 1, rate = 1f },
			new LotItem(){ itemId = 545, count = 1, rate = 1f },
			new LotItem(){ itemId = 546, count = 1, rate = 1f },
			new LotItem(){ itemId = 547, count = 1, rate = 1f },
			new LotItem(){ itemId = 548, count = 1, rate = 1f },
			new LotItem(){ itemId = 549, count = 1, rate = 1f },
			new LotItem(){ itemId = 550, count = 1, rate = 1f },
			new LotItem(){ itemId = 551, count = 1, rate = 1f },
			new LotItem(){ itemId = 552, count = 1, rate = 1f },
			new LotItem(){ itemId = 553, count = 1, rate = 1f },
			new LotItem(){ itemId = 554, count = 1, rate = 1f },
			new LotItem(){ itemId = 555, count = 1, rate = 1f },
			new LotItem(){ itemId = 556, count = 1, rate = 1f },
			new LotItem(){ itemId = 557, count = 1, rate = 1f },
			new LotItem(){ itemId = 558, count = 1, rate = 1f },
			new LotItem(){ itemId = 559, count = 1, rate = 1f },
			new LotItem(){ itemId = 560, count = 1, rate = 1f },
			new LotItem(){ itemId = 561, count = 1, rate = 1f },
			new LotItem(){ itemId = 820, count = 1, rate = 1f },
			new LotItem(){ itemId = 821, count = 1, rate = 1f },
			new LotItem(){ itemId = 822, count = 1, rate = 1f },
			new LotItem(){ itemId = 823, count = 1, rate = 1f },
			new LotItem(){ itemId = 830, count = 1, rate = 1f },
			new LotItem(){ itemId = 831, count = 1, rate = 1f },
			new LotItem(){ itemId = 832, count = 1, rate = 1f },
			new LotItem(){ itemId = 837, count = 1, rate = 1f },
			new LotItem(){ itemId = 838, count = 1, rate = 1f },
			new LotItem(){ itemId = 839, count = 1, rate = 1f },
			new LotItem(){ itemId = 840, count = 1, rate = 1f },
			new LotItem(){ itemId = 841, count = 1, rate = 1f },
			new LotItem(){ itemId = 848, count = 1, rate = 1f },
			new LotItem(){ itemId = 849, count = 1, rate = 1f },
			new LotItem(){ itemId = 850, count = 1, rate = 1f },
			new LotItem(){ itemId = 851, count = 1, rate = 1f },
			new LotItem(){ itemId = 852, count = 1, rate = 1f },
			new LotItem(){ itemId = 853, count = 1, rate = 1f },
			new LotItem(){ itemId = 856, count = 1, rate = 1f },
			new LotItem(){ itemId = 857, count = 1, rate = 1f },
			new LotItem(){ itemId = 858, count = 1, rate = 1f },
			new LotItem(){ itemId = 859, count = 1, rate = 1f },
			new LotItem(){ itemId = 895, count = 3, rate = 1f },
			new LotItem(){ itemId = 896, count = 3, rate = 1f },
			new LotItem(){ itemId = 897, count = 3, rate = 1f },
			new LotItem(){ itemId = 898, count = 3, rate = 1f },
			new LotItem(){ itemId = 899, count = 3, rate = 1f },
			new LotItem(){ itemId = 922, count = 3, rate = 1f },
			new LotItem(){ itemId = 923, count = 3, rate = 1f },
			new LotItem(){ itemId = 924, count = 3, rate = 1f },
			new LotItem(){ itemId = 932, count = 1, rate = 1f },
			new LotItem(){ itemId = 933, count = 1, rate = 1f },
			new LotItem(){ itemId = 934, count = 1, rate = 1f },
		};
	}
	
	/// <summary>
	/// Defaults to 10f; the campaign flags and times that follow default to false and 0.
	/// </summary>
	public float LEVEL_ENABLE_TO_PARTICIPATE_CAMPAIGN = 10f;
	
	/// <summary>
	/// RareFishInterval and both LotRate fields start at 0; LotItemList starts null, not filled
	/// with GetDefaultItemList's contents.
	/// </summary>
	public int RareFishInterval;
	public List<LotItem> LotItemList;
	public float LotRate_1;
	public float LotRate_2;
	/// <summary>
	/// IS_CAMPAIGN, TIME_REMAINING, MIN_RATE and MAX_RATE default to false and zeros; nothing here
	/// keeps MIN_RATE at or below MAX_RATE.
	/// </summary>
	public bool IS_CAMPAIGN;
	public float TIME_REMAINING;
	public float MIN_RATE;
	public float MAX_RATE;
	
	public bool IS_FISHING_CAMPAIGN;
	public float FISHING_EVENT_TIME_REMAINING;
	/// <summary>
	/// The version starts at 1 rather than 0.
	/// </summary>
	public int FISHING_EVENT_VERSION = 1;
	/// <summary>
	/// A new instance holds five entries, the first 1000000000 and the rest 0; replacing the array
	/// can change its length.
	/// </summary>
	public int[] FISHING_EVENT_AIM_VALUE_ARRAY = new int[]{ 1000000000, 0, 0, 0, 0 };
	
	public bool IS_ACTIVE_NEW_YEAR_DECOPARTS;
	
	/// <summary>
	/// The SNOOPY deco-parts, SNOOPY coin and FUNASSYI deco-parts groups each pair a flag and a
	/// remaining time with an item list that is null until assigned; the end-date strings start
	/// empty rather than null.
	/// </summary>
	public bool IS_ACTIVE_SNOOPY_DECOPARTS;
	public float SNOOPY_DECOPARTS_TIME_REMAINING;
	public string SNOOPY_DECOPARTS_END_DATE = string.Empty;
	public List<CampaignDecoPartsModel> SNOOPY_DECOPARTS_ITEM_LIST;
	
	public bool IS_SNOOPY_COIN_CAMPAIGN;
	public int SNOOPY_COIN_CAMPAIGN_ID;
	public float SNOOPY_COIN_CAMPAIGN_TIME_REMAINING;
	public List<CampaignDecoPartsModel> SNOOPY_COIN_CAMPAIGN_ITEM_LIST;
	
	public bool IS_ACTIVE_FUNASSYI_DECOPARTS;
	public float FUNASSYI_DECOPARTS_TIME_REMAINING;
	public string FUNASSYI_DECOPARTS_END_DATE = string.Empty;
	public List<CampaignDecoPartsModel> FUNASSYI_DECOPARTS_ITEM_LIST;
	
	/// <summary>
	/// Each drop rate here pairs with a list of DropPerItemModel entries; those lists start null.
	/// </summary>
	public float PEARTREE_BEAR_PEARFUNASSYI_RATE;
	public List<DropPerItemModel> PEARTREE_BEAR_PEARFUNASSYI_TYPE_RATE;
	
	/// <summary>
	/// The FUNASSYIMOLE spawn counts, re-appearance time and rates start at 0. The butterfly
	/// counterparts below start from FlowerBedSettings instead.
	/// </summary>
	public float FUNASSYIMOLE_APPER_RATE;
	public int MAX_FUNASSYIMOLE_COUNT;
	public int MAX_FUNASSYIMOLE_COUNT_IN_TERM;
	public int FUNASSYIMOLE_REAPPER_TIME;
	public float FUNASSYIMOLE_DROP_PEARFUNASSYI_RATE;
	public List<DropPerItemModel> FUNASSYIMOLE_DROP_PEARFUNASSYI_TYPE_RATE;
	
	public float FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_RATE;
	public int FUNASSYIBIGMOLE_PEARFUNASSYI_RATIO;
	public int FUNASSYIBIGMOLE_MAX_COUNT;
	public List<DropPerItemModel> FUNASSYIBIGMOLE_DROP_PEARFUNASSYI_TYPE_RATE;
	
	public float ORDER_PEARFUNASSYI_RATE;
	public List<DropPerItemModel> ORDER_PEARFUNASSYI_TYPE_RATE;
	
	/// <summary>
	/// ORDER_REWARD_BONUS_TARGET_ITEMS holds OrderItemModel ids and is null until assigned.
	/// </summary>
	public bool IS_ORDER_REWARD_BONUS_EVENT;
	public float ORDER_REWARD_BONUS_EVENT_REMAINING;
	public List<OrderItemModel> ORDER_REWARD_BONUS_TARGET_ITEMS;
	
	/// <summary>
	/// These initializers copy FlowerBedSettings values when an instance is created, so a new
	/// object starts with them. Because the values are ints and floats, later changes here do not
	/// write back to FlowerBedSettings.
	/// </summary>
	public float ORDER_SEED_RATE = FlowerBedSettings.ORDER_SEED_RATE;
	public float NORMAL_MOLE_SEED_RATE = FlowerBedSettings.NORMAL_MOLE_SEED_RATE;
	public int BIG_MOLE_SEED_RATIO = FlowerBedSettings.BIG_MOLE_SEED_RATIO;
	public int BIG_MOLE_MAX_COUNT = FlowerBedSettings.BIG_MOLE_MAX_COUNT;
	public float NORMAL_CRAB_SEED_RATE = FlowerBedSettings.NORMAL_CRAB_SEED_RATE;
	public int BIG_CRAB_SEED_RATIO = FlowerBedSettings.BIG_CRAB_SEED_RATIO;
	public int BIG_CRAB_MAX_COUNT = FlowerBedSettings.BIG_CRAB_MAX_COUNT;
	public float BUTTERFLY_APPER_RATE = FlowerBedSettings.BUTTERFLY_APPER_RATE;
	public int BUTTERFLY_APPER_SEED_COUNT = FlowerBedSettings.BUTTERFLY_APPER_SEED_COUNT;
	public int MAX_BUTTERFLY_COUNT = FlowerBedSettings.MAX_BUTTERFLY_COUNT;
	public int MAX_BUTTERFLY_COUNT_IN_TERM = FlowerBedSettings.MAX_BUTTERFLY_COUNT_IN_TERM;
	public int BUTTERFLY_REAPPER_TIME = FlowerBedSettings.BUTTERFLY_REAPPER_TIME;
	
	/// <summary>
	/// These flower drop and pop lists start null; each FLOWER_POP_RATE entry gives a seed id with
	/// weighted flower ids.
	/// </summary>
	public List<DropPerItemModel> ORDER_SEED_TYPE_RATE;
	public List<DropPerItemModel> NORMAL_MOLE_PARAM;
	public List<DropPerItemModel> BIG_MOLE_PARAM;
	public List<DropPerItemModel> NORMAL_CRAB_PARAM;
	public List<DropPerItemModel> BIG_CRAB_PARAM;
	public List<DropPerItemModel> NORMAL_BUTTERFLY_PARAM;
	public List<FlowerPopRateModel> FLOWER_POP_RATE;
	
	/// <summary>
	/// These two explorer values start from ExplorerParameterSettings in the same way; the explorer
	/// lists that follow start null.
	/// </summary>
	public int DROP_TIMBER_COUNT = ExplorerParameterSettings.DROP_TIMBER_COUNT;
	public float ORDER_SCOOP_RATE = ExplorerParameterSettings.ORDER_SCOOP_RATE;
	/// <summary>
	/// Minimum and maximum deliverables are separate lists of itemId and count pairs; nothing here
	/// checks that a minimum does not exceed its maximum.
	/// </summary>
	public List<ExplorerParameterServerModel> EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME;
	public List<ExplorerParameterServerModel> EXPLORING_MAX_DELIVERABLES_AT_ONE_TIME;
	public List<ExplorerParameterServerModel> EXPLORING_TIME;
	public List<MineralPopRateModel> MINERAL_POP_RATE;
	public List<DropPerItemModel> ORDER_SCOOP_TYPE_RATE;
	
	/// <summary>
	/// Each entry carries an id and an isSeason flag; the list starts null.
	/// </summary>
	public List<ShopDecoPartsModel> SHOP_DECOPARTS;
	
	/// <summary>
	/// The four event models are created with the instance, so they are non-null on a new object
	/// even when no event data is set.
	/// </summary>
	public FlowerPointEventModel FLOWER_POINT_EVENT = new FlowerPointEventModel();
	public ExplorerPointEventModel EXPLORER_POINT_EVENT = new ExplorerPointEventModel();
	public FunassyiOrderEventModel FUNASSYI_ORDER_EVENT = new FunassyiOrderEventModel();
	public FunassyiPearEventModel FUNASSYI_PEAR_EVENT = new FunassyiPearEventModel();
	
	/// <summary>
	/// Both flags default to false, while EventObjectsSaveModel starts its board hand flag at true.
	/// </summary>
	public bool IS_EVENT_BOARD_ENABLE;
	public bool IS_EVENT_BALLOON_ENABLE;
}
