/*
 * Maps string keys to bool flags; the map starts empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FunctionNoteSaveModel
{
	public Dictionary<string, bool> data = new Dictionary<string, bool>();
}
