// Stands in for the Unity engine: Random, the engine's shared random numbers.
namespace UnityEngine
{
	public static class Random
	{
		static int sSeed = System.Environment.TickCount;
		static System.Random sRandom = new System.Random(sSeed);

		public static int seed
		{
			get { return sSeed; }
			set { sSeed = value; sRandom = new System.Random(value); }
		}

		// 0..1, both ends included.
		public static float value { get { return (float)(sRandom.Next(0x1000001) / (double)0x1000000); } }

		// Float range includes max; int range excludes max (min when max <= min).
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max) { return max <= min ? min : sRandom.Next(min, max); }

		public static Vector2 insideUnitCircle
		{
			get
			{
				float a = value * 2f * Mathf.PI, r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
			}
		}
		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do {
					v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				} while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}
