/*
 * Stores field state as map ids, time strings and item ids.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FieldModel
{
	public List<int> map_id = new List<int>();
	public List<string> time = new List<string>();
	public List<int> item = new List<int>();
}
