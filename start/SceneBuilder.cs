// The host's part of a Unity scene: makes its objects with the project's components and sets their fields as the scene file would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public class SceneBuilder
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly Assembly s_Game = typeof(GameController).Assembly;
	// Every component the scenes made, so that a field of a project type gets the scene's one.
	static readonly List<Component> s_Made = new List<Component>();
	// The objects that stand for what the scene file wires and nobody set here.
	static readonly HashSet<GameObject> s_Blank = new HashSet<GameObject>();
	static readonly FieldInfo s_Placeholder = typeof(GameObject).GetField("m_Placeholder", Fields);
	readonly List<GameObject> m_Roots = new List<GameObject>();
	// Prefabs made with the scene: wired as its objects are, never woken.
	readonly List<GameObject> m_Prefabs = new List<GameObject>();
	// The prefabs that a scene built: the engine hands back the same object for a path at each build of a scene, and it is built once.
	static readonly HashSet<GameObject> s_Built = new HashSet<GameObject>();

	// A component that a blank object's GetComponent added gets its fields set as well.
	static SceneBuilder()
	{
		SceneBuilder late = new SceneBuilder();
		GameObject.PlaceholderAdds = Kind;
		GameObject.PlaceholderAdded = c => {
			s_Made.Add(c);
			Blank(c);
			if (c.GetType().Assembly == s_Game) late.Wire(c, 1);
		};
	}

	// A root object, inactive until Activate, or a child of parent.
	public GameObject Obj(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent == null) {
			go.SetActive(false);
			m_Roots.Add(go);
		} else {
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
		}
		return With(go, components);
	}

	// The components made on an object (one made here, or a prefab's own root).
	public GameObject With(GameObject go, params Type[] components)
	{
		foreach (Type t in components) {
			Component c = go.AddComponent(t);
			s_Made.Add(c);
			Blank(c);
		}
		// Objects that are not touched are blank ones: what the code asks of them, they have.
		s_Placeholder.SetValue(go, go.GetComponent<Collider>() == null);
		return go;
	}

	// An object that holds what it was made with only: what the code asks of it and it lacks, it has not.
	public static void Whole(GameObject go)
	{
		s_Placeholder.SetValue(go, false);
	}

	// A root object made so far, by its name.
	public GameObject Root(string name)
	{
		return m_Roots.Find(go => go.name == name);
	}

	public GameObject Prefab(GameObject prefab)
	{
		if (!m_Prefabs.Contains(prefab)) m_Prefabs.Add(prefab);
		return prefab;
	}

	// Whether an earlier build of a scene built this prefab (else it is built now).
	public static bool Built(GameObject prefab)
	{
		return !s_Built.Add(prefab);
	}

	public T Add<T>(string name, Transform parent) where T : Component
	{
		return Obj(name, parent, typeof(T)).GetComponent<T>();
	}

	// A button as the game's are made: a collider at a point of its camera's plane, sending method(button) to target when touched.
	public ButtonManager Button(string name, Transform parent, GameObject target, Vector3 position, Vector2 size, string tag = "Button")
	{
		GameObject go = Obj(name, parent);
		go.transform.position = position;
		return Button(go, target, size, tag);
	}

	// The same parts on an object made already (a prefab's own root).
	public ButtonManager Button(GameObject go, GameObject target, Vector2 size, string tag = "Button")
	{
		With(go, typeof(BoxCollider), typeof(ButtonManager));
		go.tag = tag;
		go.GetComponent<BoxCollider>().size = new Vector3(size.x, size.y, 1f);
		ButtonManager button = go.GetComponent<ButtonManager>();
		button.CallBackClass = target;
		button.MethodToEnded = "ButtonReleased";
		return button;
	}

	public static void Set(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(field, Fields);
			if (f != null) {
				f.SetValue(target, value);
				return;
			}
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	public static T Get<T>(object target, string field)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(field, Fields);
			if (f != null) {
				return (T)f.GetValue(target);
			}
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	// Sets what the scene file sets and nobody set above: serialized fields left empty get the scene's object of their type,
	// or a blank child object holding it; arrays, lists and strings get empty ones, as Unity deserializes them.
	public void WireAll()
	{
		for (int i = 0; i < s_Made.Count; i++) {
			Component c = s_Made[i];
			if (c != null && c.GetType().Assembly == s_Game && (m_Roots.Contains(c.transform.root.gameObject) || m_Prefabs.Contains(c.transform.root.gameObject))) {
				Wire(c, Depth(c));
			}
		}
	}

	static int Depth(Component c)
	{
		int depth = 0;
		for (Transform t = c.transform; t != null; t = t.parent) {
			if (s_Blank.Contains(t.gameObject)) depth++;
		}
		return depth;
	}

	void Wire(Component c, int depth) { Wire(c, c.transform, depth); }

	// The fields of a component, or of an inner class of one held at the object at.
	public void Wire(object target, Transform at, int depth)
	{
		for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(Fields)) {
				if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.GetCustomAttribute<HideInInspector>() != null
					|| !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
				Array items = f.GetValue(target) as Array;
				if (items != null && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType())) {
					for (int i = 0; i < items.Length; i++)
						if (items.GetValue(i) == null) items.SetValue(Make(f.FieldType.GetElementType(), f.Name + i, at, depth), i);
				}
				if (f.GetValue(target) != null) continue;
				object value = Make(f.FieldType, f.Name, at, depth);
				if (value != null) f.SetValue(target, value);
			}
		}
	}

	object Make(Type type, string name, Transform parent, int depth)
	{
		if (type == typeof(string)) return "";
		if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
		if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType) return Activator.CreateInstance(type);
		// A table is the asset of the resources named after its class, or a blank one.
		if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) {
			object table = Resources.Load(type.Name + ".param", type);
			if (table != null) return table;
			object data = typeof(ScriptableObject).GetMethod("CreateInstance").MakeGenericMethod(type).Invoke(null, null);
			Defaults(data);
			return data;
		}
		// Art that is not here is blank: an atlas without elements, a texture, a clip.
		if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)
			&& type.GetConstructor(Type.EmptyTypes) != null) {
			return Activator.CreateInstance(type);
		}
		// A prefab is an asset, not an object of the scene: a blank one.
		if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))) {
			return Resources.Load("start/" + name, type);
		}
		string child = name.StartsWith("m_") ? name.Substring(2) : name;
		if (type == typeof(GameObject)) return Blank(Obj(child, parent));
		if (type == typeof(Transform)) return Blank(Obj(child, parent)).transform;
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) {
			if (typeof(Object).IsAssignableFrom(type) || !type.IsClass || (type.Attributes & TypeAttributes.Serializable) == 0 || type.GetConstructor(Type.EmptyTypes) == null) return null;
			// An inner class of the component's data, filled as the component's own fields are, on an object of its name.
			object inner = Activator.CreateInstance(type);
			if (depth < 2) Wire(inner, Blank(Obj(child, parent)).transform, depth + 1);
			return inner;
		}
		if (type.Assembly == s_Game || type == typeof(Camera)) {
			// The scene's one of a kind (a controller, a window, a camera) or its object of the field's name in the same window; else the component's own part.
			Component found = s_Made.Find(m => m != null && type.IsInstanceOfType(m) && (Unique(type)
				|| string.Equals(m.name, child, StringComparison.OrdinalIgnoreCase) && Window(m.transform) == Window(parent)));
			if (found != null) return found;
			if (depth >= 2) return null;
		}
		return Blank(Obj(child, parent, type)).GetComponent(type);
	}

	// The window that an object stands in, if any.
	static Transform Window(Transform t)
	{
		while (t != null && t.GetComponents<DialogBase>().Length == 0) t = t.parent;
		return t;
	}

	// A class of which a scene holds one: a camera, a window, or one that keeps its instance (sInstance, Singleton<T>).
	static bool Unique(Type type)
	{
		if (type == typeof(Camera) || typeof(DialogBase).IsAssignableFrom(type)) return true;
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (f.FieldType == type) return true;
		}
		return false;
	}

	static GameObject Blank(GameObject go)
	{
		s_Blank.Add(go);
		return go;
	}

	// Classes that the game asks of every object of the island to learn its kind: an object has one only if its name says so.
	static readonly string[] s_Kinds = { "RockManager:ROCK", "DecoPartTile:TILE", "ObstacleTreeManager:TREE", "DecopartsManager:" };
	// An item placed on the island (it holds an ObjectManager) has the kind classes that its prefab was given (Scenes.ItemKind), no other.
	static readonly Type[] s_ItemKinds = { typeof(FieldManager), typeof(FlowerBedManager), typeof(DomesticAnimalManager), typeof(TreeManager),
		typeof(ProcessingFacilityManager), typeof(DecoPartConnect), typeof(DecoPartTile), typeof(DecopartsManager), typeof(RockManager), typeof(ObstacleTreeManager) };

	static bool Kind(GameObject go, Type type)
	{
		if (go.GetComponents<ObjectManager>().Length > 0 && Array.Exists(s_ItemKinds, k => k.IsAssignableFrom(type))) return false;
		foreach (string kind in s_Kinds) {
			string[] k = kind.Split(':');
			if (type.Name == k[0]) return k[1].Length > 0 && go.name.Contains(k[1]);
		}
		return true;
	}

	// A sprite shows its atlas: a blank one.
	static void Blank(Component c)
	{
		exSprite sprite = c as exSprite;
		if (sprite != null && sprite.atlas == null) sprite.atlas = new exAtlas();
	}

	// Unity's values for the serialized fields of data that nobody set: empty arrays, lists and strings, inner classes.
	static void Defaults(object data)
	{
		for (Type t = data.GetType(); t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(Fields)) {
				if (f.IsInitOnly || f.GetValue(data) != null || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
				Type ft = f.FieldType;
				if (ft == typeof(string)) f.SetValue(data, "");
				else if (ft.IsArray) f.SetValue(data, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && typeof(IList).IsAssignableFrom(ft)) f.SetValue(data, Activator.CreateInstance(ft));
			}
		}
	}

	// A blank object that the game touches (one tagged) is complete once the frame that made it is over: touching it then asks what it is,
	// and it must answer with what it has.
	public static void Complete()
	{
		foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
			if (go.tag != "Untagged" && (bool)s_Placeholder.GetValue(go)) s_Placeholder.SetValue(go, false);
	}

	// Wakes the roots in the order they were made, as the scene's objects are woken on load.
	public void Activate()
	{
		foreach (GameObject go in m_Roots) {
			go.SetActive(true);
		}
		m_Roots.Clear();
	}
}
