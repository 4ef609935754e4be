// Stands in for the Unity engine: GUI, immediate-mode controls; draws nothing and no control is ever clicked.
namespace UnityEngine
{
	public static class GUI
	{
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static bool Button(Rect position, string text) { return false; }
		public static void Box(Rect position, string text) { }
	}
}
