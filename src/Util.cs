/*
 * Small shared helpers for random choices and for finding the nearest of several points.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 乱数と位置の共通処理。
/// </summary>
public static class Util
{
	// percent % の確率で true
	public static bool Percent(float percent)
	{
		// Float Random.Range includes 100, so Percent(100) is very rarely false, and Percent(0) is
		// never true.
		return Random.Range(0f, 100f) < percent;
	}

	public static bool RandomBool()
	{
		return Random.Range(0, 2) == 0;
	}

	public static T SelectRandom<T>(params T[] values)
	{
		// Integer Range excludes the max, so each value is equally likely; an empty array throws.
		return values[Random.Range(0, values.Length)];
	}

	// points のうち position に一番近い点
	public static Vector3 GetNearPoint(Vector3 position, IEnumerable<Vector3> points)
	{
		List<Vector3> list = new List<Vector3>(points);
		return list[GetNearPointIndex(position, list)];
	}

	public static int GetNearPointIndex(Vector3 position, IList<Vector3> points)
	{
		// Starting at 0 means an empty list returns 0, and the strict compare lets the earlier
		// point win ties.
		int nearIndex = 0;
		for (int i = 1; i < points.Count; i++) {
			if ((points[i] - position).sqrMagnitude < (points[nearIndex] - position).sqrMagnitude) {
				nearIndex = i;
			}
		}
		return nearIndex;
	}
}
