// Stands in for the Unity engine: AudioClip, a sound's name and length (no samples).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}
}
