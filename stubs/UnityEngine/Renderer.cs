// Stands in for the Unity engine: Renderer, the drawable part of a GameObject (holds its material, draws nothing).
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_Material;

		public bool enabled { get; set; } = true;
		public Material material { get { return m_Material; } set { m_Material = value; } }
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

		// Nothing is culled here: an enabled renderer of an active object counts as seen.
		public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

		// The mesh's box moved into the world, or a point at the object without a mesh.
		public Bounds bounds
		{
			get
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds local = mf.sharedMesh.bounds;
				return new Bounds(transform.TransformPoint(local.center), Vector3.Scale(local.size, transform.lossyScale));
			}
		}
	}
}
