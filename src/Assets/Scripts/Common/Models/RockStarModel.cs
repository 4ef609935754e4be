/*
 * Stores rock entries with map, broken, present and item data, plus an id counter.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RockStarModel
{
	[Serializable]
	public class RockStarData
	{
		public int id;
		public int mapId;
		public bool isBroken;
		public bool isPresent;
		public int itemId;
		public int itemCount;
	}
	
	/// <summary>
	/// Starts at 1, not 0.
	/// </summary>
	public int rock_star_unique_id = 1;
	public List<RockStarData> rock_star_list = new List<RockStarData>();
}
