// Stands in for the Unity engine: assets loaded by path from the folder that UNITY_RESOURCES_PATH names, as text assets; sounds are blank clips.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// Placeholder behaviour: a prefab that is not here loads as a blank GameObject outside the scene, one per path,
		// whose GetComponent adds the asked component on first ask (set UNITY_PLACEHOLDER_PREFABS to use it).
		static readonly Dictionary<string, GameObject> s_Placeholders = new Dictionary<string, GameObject>();
		// Likewise the game's sounds (paths under Sound/): each is a blank clip of its name, one per path.
		static readonly Dictionary<string, AudioClip> s_Sounds = new Dictionary<string, AudioClip>();

		public static Object Load(string path, Type type)
		{
			Object found = AssetFile.Load(path, type) ?? LoadText(path, type);
			if (found != null || Environment.GetEnvironmentVariable("UNITY_PLACEHOLDER_PREFABS") == null) return found;
			if (path.StartsWith("Sound/") && type.IsAssignableFrom(typeof(AudioClip)))
			{
				AudioClip clip;
				if (!s_Sounds.TryGetValue(path, out clip)) s_Sounds[path] = clip = AudioClip.Blank(Path.GetFileName(path));
				return clip;
			}
			if (type != typeof(Object) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;
			GameObject go;
			if (!s_Placeholders.TryGetValue(path, out go))
			{
				go = new GameObject(Path.GetFileName(path));
				Engine.s_GameObjects.Remove(go);
				Engine.s_Version++;
				go.m_Placeholder = true;
				s_Placeholders[path] = go;
			}
			return typeof(Component).IsAssignableFrom(type) ? (Object)go.GetComponent(type) : go;
		}

		static Object LoadText(string path, Type type)
		{
			string root = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
			if (string.IsNullOrEmpty(root) || !type.IsAssignableFrom(typeof(TextAsset))) return null;
			string dir = Path.GetDirectoryName(Path.Combine(root, path));
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(path);
			foreach (string file in Directory.GetFiles(dir))
				if (Path.GetFileName(file) == name || Path.GetFileNameWithoutExtension(file) == name)
				{
					TextAsset asset = new TextAsset();
					asset.name = name;
					asset.m_Bytes = File.ReadAllBytes(file);
					return asset;
				}
			return null;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		/// <summary>
		/// This does nothing here, while Unity frees the asset's memory and reloads it from disk on
		/// its next use.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
