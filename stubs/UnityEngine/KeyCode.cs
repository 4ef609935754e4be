// Stands in for the Unity engine: the keys that the game reads.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32
	}
}
