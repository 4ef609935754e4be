// Stands in for the Unity engine: Animation, plays its clips' states by game time (poses nothing).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();
		List<string> m_Queue = new List<string>();
		AnimationClip m_Clip;
		float m_LastTime = -1f;
		// The animations playing a clip: the engine moves them on every frame, so that their events come on time.
		internal static readonly HashSet<Animation> s_Playing = new HashSet<Animation>();

		// The default clip plays when the object becomes active.
		public bool playAutomatically = true;

		// The default clip; setting it also adds its state.
		public AnimationClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; if (value != null && Find(value.name) == null) AddClip(value, value.name); }
		}

		public AnimationState this[string name] { get { Sync(); return Find(name); } }

		public bool isPlaying { get { Sync(); return m_States.Exists(s => s.m_Enabled); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = new AnimationState();
			s.m_Animation = this;
			s.m_Clip = clip;
			s.m_Name = newName;
			m_States.Add(s);
		}

		public AnimationClip GetClip(string name) { AnimationState s = Find(name); return s != null ? s.m_Clip : null; }
		public int GetClipCount() { return m_States.Count; }

		public bool Play() { return m_Clip != null && Play(m_Clip.name); }

		// Stops the other states and plays this one (from where it is if it already plays).
		public bool Play(string name)
		{
			Sync();
			AnimationState s = Find(name);
			if (s == null) return false;
			foreach (AnimationState o in m_States) {
				if (o != s) { o.m_Enabled = false; o.m_Time = 0f; }
			}
			s.m_Enabled = true;
			s_Playing.Add(this);
			if (s.m_Clip.endScale.HasValue) transform.localScale = s.m_Clip.endScale.Value;
			return true;
		}

		internal void Activated() { if (playAutomatically && m_Clip != null) Play(m_Clip.name); }

		internal static void Step()
		{
			foreach (Animation a in new List<Animation>(s_Playing))
			{
				a.Sync();
				if (a.m_Destroyed || !a.m_States.Exists(s => s.m_Enabled)) s_Playing.Remove(a);
			}
		}

		public void Blend(string name, float targetWeight)
		{
			Sync();
			AnimationState s = Find(name);
			if (s != null) s.m_Enabled = true;
		}

		// Plays after the states playing now have ended.
		public AnimationState PlayQueued(string name)
		{
			if (!isPlaying) Play(name);
			else m_Queue.Add(name);
			return Find(name);
		}

		public bool IsPlaying(string name)
		{
			Sync();
			AnimationState s = Find(name);
			return s != null && s.m_Enabled;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States) { s.m_Enabled = false; s.m_Time = 0f; }
			m_Queue.Clear();
		}

		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null) { s.m_Enabled = false; s.m_Time = 0f; }
		}

		public void Sample() { }

		public IEnumerator GetEnumerator() { Sync(); return m_States.ToArray().GetEnumerator(); }

		AnimationState Find(string name) { return m_States.Find(s => s.m_Name == name); }

		// Moves the playing states on by the game time gone since the last look.
		internal void Sync()
		{
			float now = Time.time, dt = now - m_LastTime;
			m_LastTime = now;
			if (dt <= 0f || !isActiveAndEnabled) return;
			foreach (AnimationState s in m_States.ToArray()) {
				if (s.m_Enabled) s.Advance(dt);
			}
			if (m_Queue.Count > 0 && !m_States.Exists(s => s.m_Enabled)) {
				string next = m_Queue[0];
				m_Queue.RemoveAt(0);
				Play(next);
			}
		}
	}
}
