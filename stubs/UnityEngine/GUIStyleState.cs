// Stands in for the Unity engine: GUIStyleState, holds a style's text colour.
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}
}
