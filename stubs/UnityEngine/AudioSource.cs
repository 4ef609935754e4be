// Stands in for the Unity engine: AudioSource, holds its clip and settings; playing says so in the log (no sound).
using System;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }

		/// <summary>
		/// Logs even when disabled; Unity then warns and plays nothing.
		/// </summary>
		public void Play() { Played(clip); }
		public void PlayOneShot(AudioClip clip) { Played(clip); }

		void Played(AudioClip played)
		{
			Console.WriteLine("[sound] " + gameObject.name + " plays " + (played != null ? played.name : "no clip") + (mute ? " (muted)" : ""));
		}
	}
}
