// Stands in for the Unity engine: facts about the device, here the machine running the game.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static int systemMemorySize { get { return (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / 1048576); } }
	}
}
