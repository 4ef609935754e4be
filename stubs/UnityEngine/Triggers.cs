// Stands in for the Unity engine: trigger events between overlapping colliders' world bounds, once a frame after FixedUpdate.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Triggers
	{
		static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		// A pair counts when one side is a trigger and one side has a Rigidbody (on its object or a parent).
		internal static void Step()
		{
			List<Collider> colliders = new List<Collider>();
			List<Bounds> bounds = new List<Bounds>();
			foreach (GameObject go in Engine.s_GameObjects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
				{
					Collider col = c as Collider;
					Vector3 min, max;
					if (col == null || !col.enabled || !col.WorldBox(out min, out max)) continue;
					colliders.Add(col);
					bounds.Add(new Bounds((min + max) * 0.5f, max - min));
				}
			}
			HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if ((a.isTrigger || b.isTrigger) && (HasBody(a) || HasBody(b)) && Overlap(bounds[i], bounds[j]))
						touching.Add(s_Touching.Contains((b, a)) ? (b, a) : (a, b));
				}
			HashSet<(Collider, Collider)> before = s_Touching;
			s_Touching = touching;
			foreach ((Collider a, Collider b) in before)
				if (!touching.Contains((a, b))) SendBoth("OnTriggerExit", a, b);
			foreach ((Collider a, Collider b) in touching)
				SendBoth(before.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter", a, b);
		}

		static bool HasBody(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
				if (t.GetComponent<Rigidbody>() != null) return true;
			return false;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			for (int i = 0; i < 3; i++)
				if (a.min[i] > b.max[i] || b.min[i] > a.max[i]) return false;
			return true;
		}

		static void SendBoth(string message, Collider a, Collider b)
		{
			Send(message, a, b);
			Send(message, b, a);
		}

		// To the MonoBehaviours of the collider's object, enabled or not, while the object is live.
		static void Send(string message, Collider to, Collider other)
		{
			GameObject go = to.m_GameObject;
			if (to.m_Destroyed || go == null || !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed) Engine.Send((MonoBehaviour)c, message, other);
		}
	}
}
