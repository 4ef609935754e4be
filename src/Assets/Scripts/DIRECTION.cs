// Which neighbouring map grids hold the same object (flags, MapController.GetSameMapIdForDecoparts);
// the combined names are the cases that FlowerBedConnect and its fences draw.
[System.Flags]
public enum DIRECTION
{
    NONE = 0,
    RIGHT_UP = 1,
    RIGHT_DOWN = 2,
    LEFT_DOWN = 4,
    LEFT_UP = 8,

    LEFT_ALL = LEFT_UP | LEFT_DOWN,
    UP_ALL = LEFT_UP | RIGHT_UP,
    DOWN_ALL = LEFT_DOWN | RIGHT_DOWN,
    RIGHT_ALL = RIGHT_UP | RIGHT_DOWN,
    LEFT_UP_SYM = LEFT_UP | RIGHT_DOWN,
    RIGHT_UP_SYM = RIGHT_UP | LEFT_DOWN,

    NON_LEFT_UP = RIGHT_UP | RIGHT_DOWN | LEFT_DOWN,
    NON_LEFT_DOWN = RIGHT_UP | RIGHT_DOWN | LEFT_UP,
    NON_RIGH_UP = RIGHT_DOWN | LEFT_DOWN | LEFT_UP,
    NON_RIGH_DOWN = RIGHT_UP | LEFT_DOWN | LEFT_UP,
    ALL = RIGHT_UP | RIGHT_DOWN | LEFT_DOWN | LEFT_UP,
}
