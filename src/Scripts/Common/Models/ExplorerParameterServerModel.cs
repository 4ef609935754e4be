/*
 * Pairs an item id with a count for explorer parameter lists.
 */
using System;

[Serializable]
public class ExplorerParameterServerModel
{
	public int itemId;
	public int count;
}
