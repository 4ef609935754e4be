// Stands in for the Unity engine: the state of the device's location service.
namespace UnityEngine
{
	public enum LocationServiceStatus
	{
		Stopped,
		Initializing,
		Running,
		Failed
	}
}
