using UnityEngine;
using DayOff;

public class Pig : AnimalAction 
{
}
