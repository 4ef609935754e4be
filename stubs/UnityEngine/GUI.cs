// Stands in for the Unity engine: GUI, immediate-mode controls; draws nothing; a button is clicked when the host clicks its label (Engine.ClickGUI).
namespace UnityEngine
{
	public static class GUI
	{
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static bool Button(Rect position, string text) { return GUILayout.Clicked(text); }
		public static void Box(Rect position, string text) { }
	}
}
