/*
 * Holds the explorer parameters received from the server, and the flag saying whether they are in
 * use. The static fields start as the values ExplorerParameterSettings returns while IsEnable is
 * still false, which are the ExplorerParameterBase defaults. SetServerExplorerParameters converts
 * the server lists into the same dictionary and list shapes. If the model or any converted section
 * is missing, IsEnable ends false and ExplorerParameterSettings falls back to the defaults for
 * every value.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class ExplorerParameterModel
{
	/// <summary>
	/// Declared before the other fields, so it is already false when their initializers read
	/// ExplorerParameterSettings.
	/// </summary>
	static bool m_IsEnable = false;
	public static bool IsEnable {
		get { return m_IsEnable; }
		set { m_IsEnable = value; }
	}

	public static int DROP_TIMBER_COUNT = ExplorerParameterBase.DROP_TIMBER_COUNT;

	public static float ORDER_SCOOP_RATE = ExplorerParameterSettings.ORDER_SCOOP_RATE;
	public static List<DropPerItem> ORDER_SCOOP_TYPE_RATE = ExplorerParameterSettings.ORDER_SCOOP_TYPE_RATE;

	public static Dictionary<ItemList, int> EXPLORING_TIME = ExplorerParameterSettings.EXPLORING_TIME;
	public static Dictionary<ItemList, int> EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME = ExplorerParameterSettings.EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME;
	public static Dictionary<ItemList, int> EXPLORING_MAX_DELIVERABLES_AT_ONE_TIME = ExplorerParameterSettings.EXPLORING_MAX_DELIVERABLES_AT_ONE_TIME;

	public static Dictionary<ItemList, Dictionary<ItemList, int>> MINERAL_POP_RATE = ExplorerParameterSettings.MINERAL_POP_RATE;

	public static void SetServerExplorerParameters(ServerParameterModel param = null)
	{
		if(param == null)
		{
			Debug.LogError("SetExplorerParameters FAILURE");
			// The current field values are left untouched; only the flag changes.
			IsEnable = false;
			return;
		}else{
			Debug.Log("SetExplorerParameters SUCCESS");
          	// Set before converting, so any helper that meets a missing section can turn it back
          	// off.
          	IsEnable = true;
		}

		DROP_TIMBER_COUNT = param.DROP_TIMBER_COUNT;

		ORDER_SCOOP_RATE = param.ORDER_SCOOP_RATE;
		ORDER_SCOOP_TYPE_RATE = _SetDropPerItemList(param.ORDER_SCOOP_TYPE_RATE);

		EXPLORING_TIME = _SetExplorerParameter(param.EXPLORING_TIME);
		EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME = _SetExplorerParameter(param.EXPLORING_MIN_DELIVERABLES_AT_ONE_TIME);
		EXPLORING_MAX_DELIVERABLES_AT_ONE_TIME = _SetExplorerParameter(param.EXPLORING_MAX_DELIVERABLES_AT_ONE_TIME);
		MINERAL_POP_RATE = _SetMeneralPopRate(param.MINERAL_POP_RATE);
	}

	/// <summary>
	/// Builds an item-to-count map from the server rows; a repeated itemId makes Dictionary.Add
	/// throw.
	/// </summary>
	public static Dictionary<ItemList, int> _SetExplorerParameter(List<ExplorerParameterServerModel> param)
	{
		var tempParameter = new Dictionary<ItemList, int>();
		if(param != null)
		{
			foreach(var m in param)
			{
				tempParameter.Add(ItemUtility.GetItemListById(m.itemId), m.count);
			}
			return tempParameter;
		}

		// A missing list disables every server parameter, not just this one, and the field is then
		// set to null, which ExplorerParameterSettings does not return while the flag is off.
		m_IsEnable = false;
		Debug.Log("Explorer Parameter Not Found");
		return null;
	}

	public static List<DropPerItem> _SetDropPerItemList(List<DropPerItemModel> param)
	{
		var tempDropList = new List<DropPerItem>();
		if(param != null)
		{
			foreach(DropPerItemModel m in param)
			{
				// Copies weight, item and quantity into the DropPerItem shape that LotOrderScoop
				// reads.
				DropPerItem perItem = new DropPerItem();
				perItem.Per = m.per;
				perItem.Item = ItemUtility.GetItemListById(m.item);
				perItem.Qua = m.quantity;
				tempDropList.Add(perItem);
			}
			return tempDropList;
		}

		m_IsEnable = false;
		Debug.Log("Order Scoop Parameter Not Found");
		return null;

	}

	/// <summary>
	/// Turns per-tool rows of mineral weights into the nested map that LotMineral reads; a repeated
	/// tool or mineral id throws.
	/// </summary>
	public static Dictionary<ItemList,Dictionary<ItemList,int>> _SetMeneralPopRate(List<MineralPopRateModel> param)
	{
		var temp1 = new Dictionary<ItemList,Dictionary<ItemList,int>>();
		if(param != null)
		{
			foreach(MineralPopRateModel m1 in param)
			{
				var tool = ItemUtility.GetItemListById(m1.toolId);
				var temp2 = new Dictionary<ItemList,int>();
				foreach(MineralWeightModel m2 in m1.mineralWeight)
				{
					temp2.Add(ItemUtility.GetItemListById(m2.mineralId), m2.weight);
				}
				temp1.Add(tool, temp2);
			}
			return temp1;
		}

		m_IsEnable = false;
		Debug.Log("Mineral Pop Rate Parameter Not Found");
		return null;


	}
}
