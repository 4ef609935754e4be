// Stands in for the Unity engine: assets loaded by path from the folder that UNITY_RESOURCES_PATH names, as text assets.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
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

		public static void UnloadAsset(Object assetToUnload) { }
	}
}
