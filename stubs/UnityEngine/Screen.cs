// Stands in for the Unity engine: the screen size, set by the host through Engine.SetScreenSize.
namespace UnityEngine
{
	public static class Screen
	{
		internal static int s_Width = 640, s_Height = 960;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
	}
}
