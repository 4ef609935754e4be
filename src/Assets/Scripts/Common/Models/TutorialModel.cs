/*
 * Stores tutorial state: two flags and per-name progress entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialModel
{
    [Serializable]
    public class Progress
    {
        public string name = string.Empty;
        /// <summary>
        /// Starts at -1, so a fresh Progress differs from any state 0 or above.
        /// </summary>
        public int subState = -1;
    }

    public bool catByeBye = false;

    public bool orderShopOpened = false;

	/// <summary>
	/// Keyed by string; the map starts empty.
	/// </summary>
	public Dictionary<string, TutorialModel.Progress> progress = new Dictionary<string, TutorialModel.Progress>();
}
