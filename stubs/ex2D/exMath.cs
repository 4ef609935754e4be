// Stands in for the ex2D sprite plug-in: its time helper for clips that loop or play once.
namespace ex2D.Math
{
	public static class exMath
	{
		public static float Wrap(float time, float length, bool loop)
		{
			if (!loop || length <= 0f) return System.Math.Clamp(time, 0f, length);
			time %= length;
			return time < 0f ? time + length : time;
		}
	}
}
