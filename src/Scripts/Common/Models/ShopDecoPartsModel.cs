/// <summary>
/// Wraps an id and a season flag; the parameterless constructor leaves both default.
/// </summary>
[System.Serializable]
public class ShopDecoPartsModel
{
	public ShopDecoPartsModel(){}
	public ShopDecoPartsModel(int id, bool isSeason){ this.id = id; this.isSeason = isSeason; }
	
	public int id;
	public bool isSeason;
}
