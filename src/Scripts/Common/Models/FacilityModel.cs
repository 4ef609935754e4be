/*
 * Stores facility time and item strings and frame counts.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FacilityModel
{
	public List<string> time = new List<string>();
	public List<string> item = new List<string>();
	public List<string> completion_item = new List<string>();
    /// <summary>
    /// A new instance holds 26 zeros; replacing the array can change its length.
    /// </summary>
    public int[] frame_count = new int[26];
}
