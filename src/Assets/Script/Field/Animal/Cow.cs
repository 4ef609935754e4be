using UnityEngine;
using DayOff;

public class Cow : AnimalAction 
{
}
