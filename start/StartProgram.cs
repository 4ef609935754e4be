// The start: the host's part of running the game on the engine stand-in. Starts the game server stand-in, builds the
// boot scene and, when the game loads it, the game scene, then runs frames and feeds the player's typed input.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public static class StartProgram
{
	const int ScreenWidth = 960, ScreenHeight = 640;
	const int FramesWithoutInput = 600;

	public static int Main(string[] args)
	{
		string repo = FindRepo();
		Default("UNITY_RESOURCES_PATH", Path.Combine(repo, "src", "Resources"));
		// A new device each run, as the server stand-in starts empty; a folder given as argument keeps the player's data.
		Default("UNITY_PERSISTENT_DATA_PATH", args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "cat-island-start", Environment.ProcessId.ToString()));
		Default("UNITY_PLACEHOLDER_PREFABS", "1");
		Directory.CreateDirectory(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"));
		try {
			Console.WriteLine("[start] game server stand-in at " + GameServer.Start());
		} catch (System.Net.HttpListenerException e) {
			Console.WriteLine("[start] game server stand-in not started (" + e.Message + "): the game talks to the one already at its port");
		}

		Engine.SetScreenSize(ScreenWidth, ScreenHeight);
		Engine.SceneLoader = name => {
			Console.WriteLine("[start] loading scene " + name);
			if (name == "Boot") Scenes.Boot();
			if (name == "game") Scenes.Game();
		};
		Application.LoadLevel("Boot");
		Run(2);

		bool typed = false;
		string line;
		while (!Engine.HasQuit && (line = Console.ReadLine()) != null) {
			typed = true;
			string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			Console.WriteLine("> " + string.Join(" ", w));
			try {
				DialogBase before = Singleton<DialogManager>.I.ForefrontPanel;
				int[] items = PlayerController.sInstance != null ? (int[])PlayerController.sInstance.m_ItemCount?.Clone() : null;
				var said = new HashSet<FieldText>(Says());
				Command(w);
				DialogBase after = Singleton<DialogManager>.I.ForefrontPanel;
				if (after != before) Console.WriteLine("[start] window in front: " + (after != null ? after.name : "none"));
				foreach (FieldText t in Says())
					if (!said.Contains(t)) Console.WriteLine("[start] the island says: " + SceneBuilder.Get<TextMeshHelper>(t, "m_Text")?.GetComponent<TextMesh>()?.text);
				// What the player got or spent.
				for (int i = 0; items != null && PlayerController.sInstance != null && i < items.Length; i++)
					if (PlayerController.sInstance.m_ItemCount[i] != items[i])
						Console.WriteLine("[start] " + (ItemList)i + ": " + items[i] + " -> " + PlayerController.sInstance.m_ItemCount[i]);
			} catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException) {
				Console.WriteLine("[start] bad command: " + line + " (help lists them)");
			}
		}
		if (!typed) Run(FramesWithoutInput);
		if (!Engine.HasQuit) Engine.Quit();
		GameServer.Stop();
		return 0;
	}

	static void Command(string[] w)
	{
		Func<int, float> f = i => float.Parse(w[i], System.Globalization.CultureInfo.InvariantCulture);
		switch (w[0]) {
		case "tap":
			Touched(new Vector2(f(1), f(2)));
			Engine.Tap(new Vector2(f(1), f(2)));
			Run(4);
			break;
		case "drag":
			Vector2 from = new Vector2(f(1), f(2)), to = new Vector2(f(3), f(4));
			Engine.Press(from);
			for (int i = 1; i <= 10; i++) Engine.Press(Vector2.Lerp(from, to, i / 10f));
			Engine.Release(to);
			Run(14);
			break;
		case "key":
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
			Engine.PressKey(key);
			Engine.ReleaseKey(key);
			Run(4);
			break;
		case "frames":
			Run(int.Parse(w[1]));
			break;
		case "wait":
			Run((int)Math.Ceiling(f(1) / Engine.FrameTime));
			break;
		case "quit":
			Engine.Quit();
			break;
		case "help":
			Console.WriteLine("tap X Y | drag X1 Y1 X2 Y2 | key NAME (a KeyCode, e.g. Escape) | frames N | wait SECONDS | quit"
				+ " -- screen points in pixels from the bottom left of " + ScreenWidth + "x" + ScreenHeight);
			break;
		default:
			throw new FormatException();
		}
	}

	// Says what lies under a screen point: the interface first, then the island.
	static void Touched(Vector2 point)
	{
		foreach (string camera in new[] { "UICamera", "TitleCamera", "GameCamera" }) {
			GameObject go = GameObject.Find(camera);
			RaycastHit hit;
			if (go == null || !Physics.Raycast(go.GetComponent<Camera>().ScreenPointToRay(point), out hit)) continue;
			string path = hit.transform.name;
			for (Transform t = hit.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			Console.WriteLine("[start] the point is on " + path);
			return;
		}
	}

	// The words shown on the island (a field caution).
	static FieldText[] Says()
	{
		GameController gc = GameController.sInstance;
		return gc != null && gc.m_GameTextBox != null ? gc.m_GameTextBox.GetComponentsInChildren<FieldText>() : new FieldText[0];
	}

	// What the cats do at the decoration parts.
	static readonly Dictionary<Character, CharacterState> s_CatStates = new Dictionary<Character, CharacterState>();

	static void Cats()
	{
		foreach (Character cat in Object.FindObjectsOfType(typeof(Character))) {
			CharacterState was;
			s_CatStates.TryGetValue(cat, out was);
			bool part = cat.State.ToString().Contains("Decoparts");
			if (cat.State != was && (part || was.ToString().Contains("Decoparts")))
				Console.WriteLine("[start] cat " + cat.name + ": " + (part ? cat.State.ToString() : "leaves the part, " + cat.State));
			s_CatStates[cat] = cat.State;
		}
	}

	// Frames run at the pace of the game's clock, so that the server's answers come in the game's time as on a device.
	static void Run(int frames)
	{
		DateTime start = DateTime.UtcNow;
		for (int i = 1; i <= frames && !Engine.HasQuit; i++) {
			Engine.RunFrames(1);
			SceneBuilder.Complete();
			Cats();
			TimeSpan ahead = start.AddSeconds(i * Engine.FrameTime) - DateTime.UtcNow;
			if (ahead > TimeSpan.Zero) System.Threading.Thread.Sleep(ahead);
		}
	}

	static void Default(string name, string value)
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name))) Environment.SetEnvironmentVariable(name, value);
	}

	static string FindRepo()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return d.FullName;
		return Directory.GetCurrentDirectory();
	}
}
