/*
 * Declares a MonoBehaviour component that adds no fields or methods of its own.
 */
using UnityEngine;

public class PrefabInstantiater : MonoBehaviour
{
}
