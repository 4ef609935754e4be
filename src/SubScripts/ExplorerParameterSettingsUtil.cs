/*
 * A lazily created singleton that reads per-tool values from ExplorerParameterSettings and draws
 * weighted random results. A weighted draw expands each weight into that many table slots and then
 * picks one slot index uniformly.
 */
using System.Collections.Generic;

public class ExplorerParameterSettingsUtil
{
	static Dictionary<ItemList, Dictionary<int, ItemList>> m_CacheMineralLot	= new Dictionary<ItemList, Dictionary<int, ItemList>>();
	Dictionary<int, Pair<ItemList, int>> m_CacheOrderScoopLot;

	private static ExplorerParameterSettingsUtil m_Instance = null;

	private ExplorerParameterSettingsUtil(){}

	public static ExplorerParameterSettingsUtil I
	{
		get { return GetInstance(); }
	}

	private static ExplorerParameterSettingsUtil GetInstance()
	{
		if(m_Instance == null)
		{
			m_Instance = new ExplorerParameterSettingsUtil();
		}
		return m_Instance;
	}

	public float SetExploringTime(ItemList tool)
	{
		// These lookups throw for a tool that has no entry, such as ItemList.NONE.
		return ExplorerParameterSettings.EXPLORING_TIME[tool];
	}

	public int SetExploringMinDeliverablesAtOneTime(ItemList tool)
	{
		return ExplorerParameterSettings.EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME[tool];
	}

	public int SetExploringMaxDeliverablesAtOneTime(ItemList tool)
	{
		return ExplorerParameterSettings.EXPLORING_MAX_DELIVERABLES_AT_ONE_TIME[tool];
	}

	public ItemList LotMineral(ItemList tool)
	{
		// Clearing first rebuilds the table from the current MINERAL_POP_RATE on every call, so
		// the ContainsKey check below always finds the key absent.
		m_CacheMineralLot.Clear();
		if(!m_CacheMineralLot.ContainsKey(tool))
		{
			m_CacheMineralLot.Add(tool, new Dictionary<int, ItemList>());
			int												i				= 0;
			foreach(var mineralRate in ExplorerParameterSettings.MINERAL_POP_RATE[tool])
			{
				for(int j = 0; j<mineralRate.Value; ++j)
				{
					m_CacheMineralLot[tool].Add(i, mineralRate.Key);
					i++;
				}
			}
		}
		// With the plain scoop defaults, slots 0–779 are silver, 780–939 gold and 940–999 diamond,
		// and one of the 1000 is picked; if every weight is zero the table is empty and the lookup
		// throws.
		return m_CacheMineralLot[tool][UnityEngine.Random.Range(0, m_CacheMineralLot[tool].Count)];
	}

	public Pair<ItemList, int> LotOrderScoop()
	{
		// Built once per instance and then kept, so later parameter changes do not reach this
		// table.
		if(m_CacheOrderScoopLot == null)
		{
			m_CacheOrderScoopLot = new Dictionary<int, Pair<ItemList, int>>();
			int							i	= 0;
			foreach(var scoopRate in ExplorerParameterSettings.ORDER_SCOOP_TYPE_RATE)
			{
				for(int j = 0; j<scoopRate.Per; ++j)
				{
					m_CacheOrderScoopLot.Add(i, new Pair<ItemList, int>(scoopRate.Item, scoopRate.Qua));
					i++;
				}
			}
		}
		// Returns the item and quantity of the chosen slot; with the defaults there are 3000
		// slots.
		return m_CacheOrderScoopLot[UnityEngine.Random.Range(0, m_CacheOrderScoopLot.Count)];
	}

}
