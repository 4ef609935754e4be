/*
 * Maps int keys to int values; the map starts empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EventCurrencyModel
{
	public Dictionary<int, int> data = new Dictionary<int, int>();
}
