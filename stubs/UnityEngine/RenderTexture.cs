// Stands in for the Unity engine: RenderTexture, a texture drawn into (nothing is drawn here).
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
	}
}
