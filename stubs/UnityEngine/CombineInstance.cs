// Stands in for the Unity engine: CombineInstance, one mesh to combine with its matrix.
namespace UnityEngine
{
	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}
}
