// Stands in for the Unity engine: a physics body; nothing is simulated here.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
	}
}
