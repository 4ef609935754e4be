/*
 * Maps string keys to bool flags; the map starts empty.
 */
using System.Collections.Generic;

public class GameServiceModel
{
	public Dictionary<string, bool> hasTracked = new Dictionary<string, bool>();
}
