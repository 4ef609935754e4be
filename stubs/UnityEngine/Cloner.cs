// Stands in for the Unity engine: the copying done by Instantiate, with references inside the copied tree pointing into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (go == null)
			{
				Object copy = original.ShallowCopy();
				copy.Renew(original.name + "(Clone)");
				return copy;
			}
			GameObject root = Tree(go, null, map);
			root.name = go.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			if (root.activeInHierarchy) Engine.ActivationChanged(root, true);
			return (Object)map[original];
		}

		// Makes the objects and components of the tree, without their fields and without waking them.
		static GameObject Tree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject dst = new GameObject(src.name);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.m_Active = src.m_Active;
			dst.m_Placeholder = src.m_Placeholder;
			Transform t = dst.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			t.m_Parent = parent;
			if (parent != null) parent.m_Children.Add(t);
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = dst;
				Behaviour b = copy as Behaviour;
				if (b != null) b.m_Enabled = ((Behaviour)c).m_Enabled;
				dst.m_Components.Add(copy);
				Engine.s_Version++;
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_Children) Tree(child.gameObject, t, map);
			return dst;
		}

		// Copies the fields declared below the engine's base classes; fields of kinds that Unity does not copy keep the copy's own value.
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					// Unlike Unity's Instantiate, which copies only serialized fields, this also
					// copies private fields without [SerializeField], readonly fields of value
					// types, and value-type fields whose struct is not marked [Serializable],
					// since Copy takes every value type as it is; Unity leaves such fields at the
					// values the new instance starts with.
					if (f.IsNotSerialized || f.IsInitOnly && !f.FieldType.IsValueType) continue;
					object value;
					if (Copy(f.GetValue(src), map, out value)) f.SetValue(dst, value);
				}
		}

		static bool Copy(object v, Dictionary<object, object> map, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsValueType) return true;
			object mapped;
			if (map.TryGetValue(v, out mapped)) { result = mapped; return true; }
			if (v is Object) return true;
			Type type = v.GetType();
			if (v is Array)
			{
				Array src = (Array)v;
				Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
				map[v] = dst;
				for (int i = 0; i < src.Length; i++)
				{
					object e;
					if (Copy(src.GetValue(i), map, out e)) dst.SetValue(e, i);
				}
				result = dst;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList dst = (IList)Activator.CreateInstance(type);
				map[v] = dst;
				foreach (object item in (IList)v)
				{
					object e;
					dst.Add(Copy(item, map, out e) ? e : null);
				}
				result = dst;
				return true;
			}
			// Unity copies no dictionary.
			if (type.IsSerializable && !(v is Delegate) && !(v is IDictionary))
			{
				object dst = RuntimeHelpers.GetUninitializedObject(type);
				map[v] = dst;
				CopyFields(v, dst, map);
				result = dst;
				return true;
			}
			return false;
		}
	}
}
