// The game function an item belongs to (ItemListParam), unlocked by FunctionController; NONE is the default of items of no function.
public enum FunctionType
{
	NONE = 0,
	EXPLORER,
}
