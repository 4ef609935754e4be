/*
 * Uses AnimalAction unchanged, with clip names taken from its lowercased object name.
 */
using UnityEngine;

public class Pig : AnimalAction 
{
}
