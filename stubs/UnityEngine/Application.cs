// Stands in for the Unity engine: the running application, its folders and scene loading through Engine.SceneLoader.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static string s_LoadedLevelName = "";

		// UNITY_PERSISTENT_DATA_PATH points it elsewhere; by default a folder under the temp folder.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-persistent-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; }
		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		/// <summary>
		/// A fixed value in this stub, whereas Unity reports the device's current network state.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static void LoadLevel(string name) { Engine.RequestLevel(name, false, null); }
		public static void LoadLevelAdditive(string name) { Engine.RequestLevel(name, true, null); }

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.RequestLevel(name, true, op);
			return op;
		}

		/// <summary>
		/// Only logs the URL here, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void Quit() { Engine.s_QuitAsked = true; }
	}
}
