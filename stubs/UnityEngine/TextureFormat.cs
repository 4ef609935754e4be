// Stands in for the Unity engine: TextureFormat, how a texture keeps its pixels.
namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5
	}
}
