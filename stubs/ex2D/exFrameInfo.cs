// Stands in for the ex2D sprite plug-in: one frame of a sprite animation clip (atlas element and its length).
namespace ex2D
{
	public class exFrameInfo
	{
		public exAtlas atlas;
		public int index;
		public float length;
	}
}
