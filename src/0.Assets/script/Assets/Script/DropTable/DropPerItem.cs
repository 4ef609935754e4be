/// <summary>
/// Mutable data holder pairing an item with a per value and a quantity, exposed as Qua. The
/// parameterless constructor leaves all three at their defaults.
/// </summary>
public class DropPerItem
{
	int per;
	ItemList item;
	int quantity;

	public DropPerItem(){
		
	}

	public DropPerItem(int per, ItemList item, int quantity){
		this.per = per;
		this.item = item;
		this.quantity = quantity;
	}

	public int Per{
		get {
			return per;
		}
		set {
			per = value;
		}
	}

	public ItemList Item{
		get {
			return this.item;
		}
		set {
			item = value;
		}
	}

	public int Qua{
		get {
			return this.quantity;
		}
		set {
			quantity = value;
		}
	}

}
