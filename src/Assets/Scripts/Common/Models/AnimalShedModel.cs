/*
 * Stores three int lists: map_id, id and proper_id, all starting empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AnimalShedModel
{
	public List<int> map_id = new List<int>();
	public List<int> id = new List<int>();
	public List<int> proper_id = new List<int>();
}
