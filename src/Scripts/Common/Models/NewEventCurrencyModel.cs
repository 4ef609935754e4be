/*
 * Maps string keys to int values; the map starts empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NewEventCurrencyModel
{
	public Dictionary<string, int> data = new Dictionary<string, int>();
}
