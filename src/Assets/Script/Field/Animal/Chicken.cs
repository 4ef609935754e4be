using UnityEngine;
using DayOff;

public class Chicken : AnimalAction 
{
}
