/*
 * Wraps one int id; the parameterless constructor leaves it 0.
 */
using System;

[Serializable]
public class OrderItemModel
{
	public OrderItemModel(){}
	public OrderItemModel(int id){ this.id = id; }
	
	public int id;
}
