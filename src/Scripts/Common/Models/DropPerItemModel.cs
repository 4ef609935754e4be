/*
 * Holds three ints (per, item, quantity) for the drop-rate lists.
 */
using System;

[Serializable]
public class DropPerItemModel
{
	public int per;
	public int item;
	public int quantity;
}
