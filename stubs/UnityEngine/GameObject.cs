// Stands in for the Unity engine: an object of the scene holding a Transform and components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_Active = true;
		// Placeholder behaviour (see Resources.Load): GetComponent adds a missing concrete component, unless the host's
		// PlaceholderAdds says the object is not of that kind, and hands it to PlaceholderAdded, for the host to set its fields.
		internal bool m_Placeholder;
		public static Func<GameObject, Type, bool> PlaceholderAdds;
		public static Action<Component> PlaceholderAdded;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.s_GameObjects.Add(this);
			Engine.s_Version++;
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return m_Active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_Active) return false;
				return true;
			}
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			bool was = activeInHierarchy;
			m_Active = value;
			Engine.s_Version++;
			if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
		}


		public Component AddComponent(Type type)
		{
			Component c = Attach(type);
			if (c is MonoBehaviour && activeInHierarchy && Engine.s_GameObjects.Contains(this)) ((MonoBehaviour)c).Activate();
			return c;
		}

		Component Attach(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			// Placed before its required components are added, so that two components requiring each other are added once.
			m_Components.Add(c);
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { r.m_Type0, r.m_Type1 })
					if (req != null && Has(req) == null) AddComponent(req);
			m_Components.Remove(c);
			m_Components.Add(c);
			Engine.s_Version++;
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			Component c = Has(type);
			if (c != null) return c;
			// Unity's GetComponent never adds a component, but this stub adds one to a placeholder
			// object when the type is a concrete Component and the host's check does not refuse
			// it. A new MonoBehaviour is activated only after PlaceholderAdded has seen it.
			if (!m_Placeholder || type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) return null;
			if (PlaceholderAdds != null && !PlaceholderAdds(this, type)) return null;
			Component added = Attach(type);
			if (PlaceholderAdded != null) PlaceholderAdded(added);
			if (added is MonoBehaviour && activeInHierarchy && Engine.s_GameObjects.Contains(this)) ((MonoBehaviour)added).Activate();
			return added;
		}

		Component Has(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }


		public T[] GetComponents<T>() { return Cast<T>(Collect(typeof(T), false, false)); }

		public Component GetComponentInChildren(Type type)
		{
			List<Component> all = Collect(type, true, false);
			return all.Count > 0 ? all[0] : null;
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public T[] GetComponentsInChildren<T>() { return Cast<T>(Collect(typeof(T), true, false)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(Collect(typeof(T), true, includeInactive)); }

		List<Component> Collect(Type type, bool children, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(type, children, includeInactive, found, true);
			return found;
		}

		void Collect(Type type, bool children, bool includeInactive, List<Component> found, bool top)
		{
			if (!top && !includeInactive && !m_Active) return;
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) found.Add(c);
			if (children)
				foreach (Transform t in m_Transform.m_Children)
					t.m_GameObject.Collect(type, true, includeInactive, found, false);
		}

		static T[] Cast<T>(List<Component> list) { return list.ConvertAll(c => (T)(object)c).ToArray(); }


		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// The message is delivered even when this object is inactive, whereas Unity sends no
			// messages to inactive objects.
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}


		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool got = false;
			foreach (GameObject go in Array.ConvertAll(Collect(typeof(Transform), true, false).ToArray(), c => c.gameObject))
				got |= go.Deliver(methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// Calls methodName on every MonoBehaviour of this object, with value when the method takes one argument.
		bool Deliver(string methodName, object value)
		{
			bool got = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
				MethodInfo m = Engine.FindMethod(c.GetType(), methodName);
				if (m == null) continue;
				got = true;
				Engine.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			return got;
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Engine.s_GameObjects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy || go.name != parts[0]) continue;
				if (parts.Length == 1) return go;
				Transform t = go.transform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

	}
}
