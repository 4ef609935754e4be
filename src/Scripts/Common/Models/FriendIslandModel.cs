/*
 * Stores friend island paging: a page count, per-key index and page, and box types.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FriendIslandModel
{
	[Serializable]
	public class IslandInfo
	{
		public int index;
		public int page;
	}

	[Serializable]
	public class IslandBoxInfo
	{
		public int type;
	}

	public int maxPages = 0;
	public Dictionary<string, IslandInfo> islandInfoTable = new Dictionary<string, IslandInfo>();
	/// <summary>
	/// Starts as an empty array rather than null.
	/// </summary>
	public IslandBoxInfo[] islandBoxList = new IslandBoxInfo[0];
	public bool hasRegisterFinished = false;
}
