/*
 * Lazily created singleton that counts how many of each ItemList item have been obtained, keyed by
 * the enum member's name. Entries in the int-keyed Record map are moved into NEW_Recoard by
 * ConvertRecord. AddTotalCount and IsFirstGet read and write only NEW_Recoard, so int-keyed counts
 * are not seen until ConvertRecord has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlowerBedController
{
	private FlowerBedController(){}
	private static FlowerBedController m_Instance = null;
	public static FlowerBedController I { get { return GetInstance(); } }

    [SerializeField]
    private Dictionary<int, FlowerBedModel.FlowerRecord> m_Record = new Dictionary<int, FlowerBedModel.FlowerRecord>();

    [SerializeField]
    private Dictionary<string, FlowerBedModel.FlowerRecord> m_NewRecord = new Dictionary<string, FlowerBedModel.FlowerRecord>();

    private static FlowerBedController GetInstance()
    {
        if (m_Instance == null)
			m_Instance = new FlowerBedController();
				
        return m_Instance;
    }

	public Dictionary<int, FlowerBedModel.FlowerRecord> Record
	{
        get { return m_Record; }
        set { m_Record = value; }
	}

	public Dictionary<string, FlowerBedModel.FlowerRecord> NEW_Recoard
	{
        get { return m_NewRecord; }
        set { m_NewRecord = value; }
	}

    /// <summary>
    /// Casts each int key to ItemList and uses its name as the new key, e.g. key 3 becomes the name
    /// of that member. An existing string entry wins and the int entry is dropped. The int map is
    /// then replaced with an empty one.
    /// </summary>
    public void ConvertRecord()
    {
        foreach (var m_Data in m_Record)
        {
            var m_IL = (ItemList)m_Data.Key;
            if (!m_NewRecord.ContainsKey(m_IL.ToString()))
            {
                m_NewRecord.Add(m_IL.ToString(), m_Data.Value);
            }
        }
        m_Record = new Dictionary<int, FlowerBedModel.FlowerRecord>();
    }

    /// <summary>
    /// 物の数を加算する
    /// </summary>
    public void AddTotalCount(ItemList item, int count = 1)
    {
        if (m_NewRecord.ContainsKey(item.ToString()))
        {
            m_NewRecord[item.ToString()].count += count;
        }
        else
        {
            var m_Data = new FlowerBedModel.FlowerRecord();
            m_Data.count = count;
            m_NewRecord.Add(item.ToString(), m_Data);
        }
    }

    /// <summary>
    /// Returns true both for an item with no record and for a record whose count is 0.
    /// </summary>
    public bool IsFirstGet(ItemList item)
    {
        if (m_NewRecord.ContainsKey(item.ToString()))
        {
            return m_NewRecord[item.ToString()].count == 0;
        }
        return true;
    }

}
