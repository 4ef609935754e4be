// Stands in for the Unity engine: MeshFilter, holds a mesh.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh m_Mesh;

		// As in Unity, asking for the mesh of an empty filter gives it a new one.
		public Mesh mesh { get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; } set { m_Mesh = value; } }
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
	}
}
