/*
 * Stores two int lists, object_turn and tile_turn, both starting empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ObjectModel
{
	public List<int> object_turn = new List<int>();
	public List<int> tile_turn = new List<int>();
}
