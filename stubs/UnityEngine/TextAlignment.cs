// Stands in for the Unity engine: TextAlignment, how lines of text line up.
namespace UnityEngine
{
	public enum TextAlignment
	{
		Left, Center, Right
	}
}
