// Stands in for the Unity engine: a box-shaped collider.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool WorldBox(out Vector3 min, out Vector3 max) { return BoxAround(center, size * 0.5f, out min, out max); }
	}
}
