// Stands in for the Unity engine: the device's location service, which the user has not enabled here.
namespace UnityEngine
{
	public sealed class LocationService
	{
		public bool isEnabledByUser { get { return false; } }
		public LocationServiceStatus status { get; private set; }
	}
}
