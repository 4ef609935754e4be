// Stands in for the Unity engine: the cache of downloaded asset bundles.
namespace UnityEngine
{
	public static class Caching
	{
		/// <summary>
		/// Always true here; in Unity it is false until the cache is ready.
		/// </summary>
		public static bool ready { get { return true; } }
	}
}
