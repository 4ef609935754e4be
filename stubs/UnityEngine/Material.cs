// Stands in for the Unity engine: Material, holds its texture (draws nothing).
namespace UnityEngine
{
	public class Material : Object
	{
		// A blank material, for the host's art that is not here.
		internal Material() { }

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
		}

		public Texture mainTexture { get; set; }
	}
}
