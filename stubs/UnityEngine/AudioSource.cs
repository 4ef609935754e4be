// Stands in for the Unity engine: AudioSource, holds its clip and settings (no sound).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }

		public void Play() { }
		public void PlayOneShot(AudioClip clip) { }
	}
}
