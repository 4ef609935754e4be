/*
 * Stores flower bed state as several parallel-typed lists, plus flower counts kept twice.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FlowerBedModel
{
	[Serializable]
	public class FlowerRecord
	{
		public int count;
	}

	public List<int> map_id = new List<int>();
	public List<string> time = new List<string>();
	public List<int> item = new List<int>();
	public List<int> rese = new List<int>();
	/// <summary>
	/// record keys counts by int and n_record by string; each starts empty, and each value is a
	/// FlowerRecord holding one count.
	/// </summary>
	public Dictionary<int, FlowerRecord> record = new Dictionary<int, FlowerRecord>();
	public Dictionary<string, FlowerRecord> n_record = new Dictionary<string, FlowerRecord>();
}
