// Stands in for the Unity engine: AnimationEvent, a message sent when a clip's time passes a point.
namespace UnityEngine
{
	public class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
		/// <summary>
		/// Only a string parameter here; Unity's event also carries float, int and object ones.
		/// </summary>
		public string stringParameter { get; set; }
	}
}
