/*
 * Stores a list of time strings that starts empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AnimalModel
{
	public List<string> time = new List<string>();
}
