// Stands in for the Unity engine: GUILayout, laid-out immediate-mode controls; draws nothing, nothing is typed. A control is clicked
// when the host clicks its label for a frame (Engine.ClickGUI): "LABEL", or "ROW/LABEL" where ROW is the first label of its horizontal row.
namespace UnityEngine
{
	public static class GUILayout
	{
		// The label clicked in this frame's GUI pass, until a control has it; whether one had it.
		internal static string s_Click;
		internal static bool s_Clicked;
		static string s_Row;

		internal static bool Clicked(string text)
		{
			if (s_Click == null || (s_Click != text && s_Click != s_Row + "/" + text)) return false;
			s_Click = null;
			s_Clicked = true;
			return true;
		}

		// The end of a frame's GUI pass: a click that no control had is lost.
		internal static void EndPass()
		{
			s_Click = null;
			s_Row = null;
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }

		public static void Label(string text, params GUILayoutOption[] options)
		{
			if (s_Row == null) s_Row = text;
		}

		public static bool Button(string text, params GUILayoutOption[] options) { return Clicked(text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }

		// A grid of choices: clicking one's label selects it.
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
		{
			for (int i = 0; texts != null && i < texts.Length; i++)
				if (Clicked(texts[i])) return i;
			return selected;
		}

		public static void Space(float pixels) { }

		public static void BeginHorizontal(params GUILayoutOption[] options) { s_Row = null; }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
