// Stands in for the Unity engine: AudioClip, a sound's name and length (no samples).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>
		/// Settable here; read-only in Unity, where it comes from the samples.
		/// </summary>
		public float length { get; set; }

		// A sound that is not here: a blank clip of its name, a second of silence.
		internal static AudioClip Blank(string name)
		{
			return new AudioClip { name = name, length = 1f };
		}
	}
}
