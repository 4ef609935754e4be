// The side, in grids, of an object's diamond (1, 4, 9 or 16 grids); MapController.IsSpaced takes the side.
public enum DiamondSize
{
	ONE = 1,
	FOUR = 2,
	NINE = 3,
	SIXTEEN = 4,
}
