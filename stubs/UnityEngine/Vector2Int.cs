// Stands in for the Unity engine: Vector2Int, a point on an integer grid.
namespace UnityEngine
{
	public struct Vector2Int
	{
		public int x;
		public int y;

		public Vector2Int(int x, int y) { this.x = x; this.y = y; }

		public static int Dot(Vector2Int a, Vector2Int b) { return a.x * b.x + a.y * b.y; }

		public static Vector2Int operator +(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x + b.x, a.y + b.y); }
		public static Vector2Int operator -(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x - b.x, a.y - b.y); }
		public static Vector2Int operator *(Vector2Int a, int d) { return new Vector2Int(a.x * d, a.y * d); }
		public static bool operator ==(Vector2Int a, Vector2Int b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(Vector2Int a, Vector2Int b) { return !(a == b); }

		public override bool Equals(object o) { return o is Vector2Int && this == (Vector2Int)o; }
		public override int GetHashCode() { return x ^ (y << 16); }
		public override string ToString() { return string.Format("({0}, {1})", x, y); }
	}
}
