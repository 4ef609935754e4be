/*
 * Route made of points, each pairing a position with whether it is walked, run or jumped.
 */
using System;

/// <summary>
/// 移動経路
/// </summary>
public class MovePath
{
	public enum Type
	{
		Walk,
		Running,
		Jump,
	}

	public class Point
	{
		public UnityEngine.Vector3 position;
		public MovePath.Type type;

		public Point(UnityEngine.Vector3 p, MovePath.Type t)
		{
			position = p;
			type = t;
		}
	}

	public Point[] points;
}
