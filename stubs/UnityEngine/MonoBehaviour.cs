// Stands in for the Unity engine: a script component, its player-loop messages, coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_OnEnableCalled;

		public static void print(object message) { Debug.Log(message); }

		// The object became active in the hierarchy: Awake once, then OnEnable when enabled.
		internal void Activate()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				Engine.Send(this, "Awake");
				if (m_Destroyed || !m_GameObject.activeInHierarchy) return;
			}
			if (m_Enabled && !m_OnEnableCalled)
			{
				m_OnEnableCalled = true;
				Engine.Send(this, "OnEnable");
			}
		}

		internal void Deactivate()
		{
			if (m_OnEnableCalled)
			{
				m_OnEnableCalled = false;
				Engine.Send(this, "OnDisable");
			}
			StopAllCoroutines();
		}

		internal void EnabledChanged()
		{
			if (m_GameObject == null || !m_GameObject.activeInHierarchy || !m_Awoken) return;
			if (m_Enabled && !m_OnEnableCalled)
			{
				m_OnEnableCalled = true;
				Engine.Send(this, "OnEnable");
			}
			else if (!m_Enabled && m_OnEnableCalled)
			{
				m_OnEnableCalled = false;
				Engine.Send(this, "OnDisable");
			}
		}

		/// <summary>
		/// These overloads start a coroutine even when the object is inactive, whereas Unity logs
		/// an error and does not start it.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			System.Reflection.MethodInfo m = Engine.FindMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.m_MethodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.m_Routines.Count > 0 && c.m_Routines.ToArray()[c.m_Routines.Count - 1] == routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
	}
}
