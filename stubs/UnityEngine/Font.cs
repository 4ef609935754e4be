// Stands in for the Unity engine: Font, holds the material its letters are drawn with.
namespace UnityEngine
{
	public class Font : Object
	{
		public Material material { get; set; }
	}
}
