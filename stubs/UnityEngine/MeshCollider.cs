// Stands in for the Unity engine: a collider shaped as a mesh, hit by the unit box around its object.
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		internal override bool WorldBox(out Vector3 min, out Vector3 max)
		{
			return BoxAround(Vector3.zero, Vector3.one * 0.5f, out min, out max);
		}
	}
}
