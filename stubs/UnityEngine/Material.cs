// Stands in for the Unity engine: Material, holds its texture (draws nothing).
namespace UnityEngine
{
	public class Material : Object
	{
		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
		}

		public Texture mainTexture { get; set; }
	}
}
