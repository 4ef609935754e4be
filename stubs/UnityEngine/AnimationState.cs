// Stands in for the Unity engine: AnimationState, one clip's playback in an Animation, moved on by game time.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationState
	{
		internal Animation m_Animation;
		internal AnimationClip m_Clip;
		internal string m_Name;
		internal float m_Time, m_Speed = 1f;
		internal bool m_Enabled;

		public string name { get { return m_Name; } }
		public float length { get { return m_Clip.length; } }
		public WrapMode wrapMode { get; set; }
		public float time { get { m_Animation.Sync(); return m_Time; } set { m_Animation.Sync(); m_Time = value; } }
		public float speed { get { return m_Speed; } set { m_Animation.Sync(); m_Speed = value; } }
		public bool enabled { get { m_Animation.Sync(); return m_Enabled; } set { m_Animation.Sync(); m_Enabled = value; } }
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		// Moves the time on by dt; sends the events passed; a clip played once stops at its end.
		internal void Advance(float dt)
		{
			float from = m_Time;
			m_Time += dt * m_Speed;
			WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : m_Clip.wrapMode;
			bool once = mode == WrapMode.Default || mode == WrapMode.Once;
			float len = m_Clip.length;
			foreach (AnimationEvent e in m_Clip.m_Events.ToArray()) {
				bool passed = once || mode == WrapMode.ClampForever || len <= 0f
					? e.time > from && e.time <= m_Time || from == 0f && e.time == 0f && m_Time > 0f
					: Mathf.Floor((m_Time - e.time) / len) > Mathf.Floor((from - e.time) / len);
				if (passed) m_Animation.gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
			}
			if (once && (m_Speed >= 0f ? m_Time >= len : m_Time <= 0f)) {
				m_Enabled = false;
				m_Time = 0f;
			} else if (mode == WrapMode.ClampForever) {
				m_Time = Mathf.Clamp(m_Time, 0f, len);
			}
		}
	}
}
