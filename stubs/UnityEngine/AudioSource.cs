// Stands in for the Unity engine: AudioSource, holds its clip and settings and whether it plays (no sound).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		float m_StartTime;
		bool m_Playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }

		// Playing from Play until Stop, or until the clip's length has gone by when not looping.
		public bool isPlaying
		{
			get { return m_Playing && clip != null && (loop || (Time.time - m_StartTime) * pitch < clip.length); }
		}

		public void Play() { m_Playing = true; m_StartTime = Time.time; }
		public void Stop() { m_Playing = false; }
		public void PlayOneShot(AudioClip clip) { }
	}
}
