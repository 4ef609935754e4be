/*
 * Stores explorer state: an exploring record and a broken-state extension record. Both nested
 * objects are created with the instance, so they are not null on a new object.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ExplorerModel
{
	[Serializable]
	public class ExploringInfo
	{
		public bool isExploring;
        public string item = string.Empty;
        public string time = string.Empty;
		public List<string> deliverables = new List<string>();
	}
	
	[Serializable]
	public class BrokenInfo
	{
		public bool hasExtended;
		/// <summary>
		/// Starts as the string "0", not as an empty string.
		/// </summary>
		public string extendStartTime = "0";
	}

	public ExploringInfo exploringInfo = new ExploringInfo();
	public BrokenInfo brokenInfo = new BrokenInfo();
}
