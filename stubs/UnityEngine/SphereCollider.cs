// Stands in for the Unity engine: a sphere-shaped collider, hit by the box around it.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		internal override bool WorldBox(out Vector3 min, out Vector3 max) { return BoxAround(center, Vector3.one * radius, out min, out max); }
	}
}
