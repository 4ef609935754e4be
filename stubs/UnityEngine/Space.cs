// Stands in for the Unity engine: the space a Transform moves or turns in.
namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}
}
