// Stands in for the Unity engine: memory figures of the profiler.
namespace UnityEngine
{
	public static class Profiler
	{
		public static uint usedHeapSize { get { return (uint)System.GC.GetTotalMemory(false); } }
	}
}
