/*
 * Stores tree time strings in a list that starts empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TreeModel
{
	public List<string> tree_time = new List<string>();
}
