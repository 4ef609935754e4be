/*
 * Holds an event key, a url, two remaining times and target ids.
 */
using System;

[Serializable]
public class FlowerPointEventModel
{
	public string key;
    public string url;
    public float e_remaining;
	public float b_remaining;
    public int[] targets;
}
