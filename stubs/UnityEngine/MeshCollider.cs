// Stands in for the Unity engine: a collider shaped as a mesh, hit by the box of its mesh's bounds (with no mesh, the unit box) around its object.
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		internal override bool WorldBox(out Vector3 min, out Vector3 max)
		{
			if (sharedMesh != null) return BoxAround(sharedMesh.bounds.center, sharedMesh.bounds.extents, out min, out max);
			return BoxAround(Vector3.zero, Vector3.one * 0.5f, out min, out max);
		}
	}
}
