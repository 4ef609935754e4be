// Stands in for the Unity engine: SkinnedMeshRenderer, holds its mesh and bones (draws nothing).
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; }
		public Transform rootBone { get; set; }
	}
}
