/*
 * Bézier curves are stored as power-basis coefficients, so a point is a + x·t + y·t² + z·t³,
 * evaluated in Horner form. The quadratic curve also estimates its arc length.
 */
using UnityEngine;

public class Bezier3
{
	private Vector3 a;
	private Vector3 x;
	private Vector3 y;
	private Vector3 z;

	public Bezier3(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
	{
		this.a = a;
		x = -3f * a + 3f * b;
		y = 3f * a - 6f * b + 3f * c;
		z = -a + 3f * b - 3f * c + d;
	}

	public Vector3 GetPointAtTime(float t)
	{
		return a + (x + (y + z * t) * t) * t;
	}
}

public class Bezier2
{
	private Vector3 a;
	private Vector3 x;
	private Vector3 y;

	public Bezier2(Vector3 a, Vector3 b, Vector3 c)
	{
		this.a = a;
		x = -a - a + b + b;
		y = a - b - b + c;
	}

	public Vector3 GetPointAtTime(float t)
	{
		return a + (x + y * t) * t;
	}

	// 曲線を分割して長さを近似する
	public float GetLength()
	{
		Vector3 prev = Vector3.zero;
		Vector3 current;
		float length = 0f;
		float step = 0.03125f;
		float t = step;
		while (t <= 1f)
		{
			// Sums 32 chords with t running from 1/32 to 1. Points are taken relative to a, which
			// leaves each chord unchanged, so prev can start at zero.
			current = (x + y * t) * t;
			length += (current - prev).magnitude;
			prev = current;
			t += step;
		}
		return length;
	}
}
