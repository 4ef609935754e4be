// Whose copyright an item carries (ItemListParam); NONE is the default of items without one.
public enum CopyRightType
{
	NONE = 0,
	SNOOPY,
	FUNASSYI,
}
