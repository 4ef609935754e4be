// Stands in for the Unity engine: AnimationClip, a named length with its events (no curves but an end scale).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		internal List<AnimationEvent> m_Events = new List<AnimationEvent>();

		/// <summary>
		/// Settable here; read-only in Unity, which takes it from the clip's curves.
		/// </summary>
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		// The scale the clip leaves its object at (a part that opens or closes by scaling), posed when it starts to play; null: none.
		public Vector3? endScale { get; set; }

		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
	}
}
