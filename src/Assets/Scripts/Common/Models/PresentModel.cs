/*
 * Stores present ids in a list that starts empty.
 */
using System.Collections.Generic;

[System.Serializable]
public class PresentModel
{
	public List<int> presentIds = new List<int>();
}
