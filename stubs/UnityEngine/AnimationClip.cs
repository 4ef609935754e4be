// Stands in for the Unity engine: AnimationClip, a named length with its events (no curves).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		internal List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public float length { get; set; }
		public WrapMode wrapMode { get; set; }

		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
	}
}
