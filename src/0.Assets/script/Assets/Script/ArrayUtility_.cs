/*
 * List helpers built on UnityEngine.Random: an in-place Fisher–Yates shuffle and a uniform pick of
 * one element.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ArrayUtility_
{
	public static void Shuffle<T>(this IList<T> list)
	{
		int count = list.Count;
		for (int i = 0; i < count - 1; i++)
		{
			// The int overload excludes its maximum, so j lies in i..count-1 and i may swap with
			// itself.
			int j = Random.Range(i, count);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}

	public static T RandomElement<T>(this IList<T> list)
	{
		return list[Random.Range(0, list.Count)];
	}
}
