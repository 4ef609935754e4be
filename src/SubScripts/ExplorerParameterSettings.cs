/*
 * Acts as the single read point for explorer tuning. Each property checks
 * ExplorerParameterModel.IsEnable at the moment it is read, returning the server value when
 * enabled and the ExplorerParameterBase default otherwise. Nothing is cached here, so toggling
 * IsEnable takes effect on the next read, though a caller that keeps a returned list or dictionary
 * keeps that object.
 */
using System.Collections.Generic;

public class ExplorerParameterSettings
{
	public static int EXPLORER_UNLOCK_LV
	{
		get
		{
			// The unlock level always comes from the built-in default, never from the server
			// model.
			return ExplorerParameterBase.EXPLORER_UNLOCK_LV;
		}
	}

	public static int DROP_TIMBER_COUNT
	{
		get
		{
			return ExplorerParameterModel.IsEnable ? 
						ExplorerParameterModel.DROP_TIMBER_COUNT : 
						ExplorerParameterBase.DROP_TIMBER_COUNT;
		}
	}

	public static float ORDER_SCOOP_RATE
	{
		get
		{
			return ExplorerParameterModel.IsEnable ? 
						ExplorerParameterModel.ORDER_SCOOP_RATE : 
						ExplorerParameterBase.ORDER_SCOOP_RATE;
		}
	}

	public static List<DropPerItem> ORDER_SCOOP_TYPE_RATE
	{
		get
		{
			// LotOrderScoop reads this only once and caches its table, so a later switch does not
			// reach it.
			return ExplorerParameterModel.IsEnable ? 
						ExplorerParameterModel.ORDER_SCOOP_TYPE_RATE : 
						ExplorerParameterBase.ORDER_SCOOP_TYPE_RATE;
		}
	}

	public static Dictionary<ItemList, int> EXPLORING_TIME
	{
		get
		{
			return ExplorerParameterModel.IsEnable ? 
						ExplorerParameterModel.EXPLORING_TIME : 
						ExplorerParameterBase.EXPLORING_TIME;
		}
	}

	public static Dictionary<ItemList, int> EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME
	{
		get
		{
			return ExplorerParameterModel.IsEnable ? 
						ExplorerParameterModel.EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME : 
						ExplorerParameterBase.EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME;
		}
	}

	public static Dictionary<ItemList, int> EXPLORING_MAX_DELIVERABLES_AT_ONE_TIME
	{
		get
		{
			return ExplorerParameterModel.IsEnable ? 
						ExplorerParameterModel.EXPLORING_MAX_DELIVERABLES_AT_ONE_TIME : 
						ExplorerParameterBase.EXPLORING_MAX_DELIVERABLES_AT_ONE_TIME;
		}
	}

	public static Dictionary<ItemList, Dictionary<ItemList, int>> MINERAL_POP_RATE
	{
		get
		{
			return ExplorerParameterModel.IsEnable ? 
						ExplorerParameterModel.MINERAL_POP_RATE : 
						ExplorerParameterBase.MINERAL_POP_RATE;
		}
	}
}
