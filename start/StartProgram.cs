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
	const string Commands = "tap X Y | drag X1 Y1 X2 Y2 | hold X Y SECONDS [X2 Y2] | pinch X Y FROM TO | type TEXT | key NAME (a KeyCode, e.g. Escape)"
		+ " | press LABEL (an on-screen GUI control, e.g. DebugMenu, or ROW/LABEL, e.g. Level/+10) | frames N | wait SECONDS | pause | resume | quit";

	// Frames run at the pace of the game's clock, so that the server's answers come in the game's time as on a device; unpaced
	// (START_UNPACED, as the tests run it), each frame waits for the answers on their way instead.
	static readonly bool Paced = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("START_UNPACED"));
	static readonly string[] Counts = { "m_Level", "m_Experience", "m_Money", "m_Ruby" };

	public static int Main(string[] args)
	{
		Boot(args.Length > 0 ? args[0] : null);
		bool typed = false;
		string line;
		while (!Engine.HasQuit && (line = Console.ReadLine()) != null) {
			typed = true;
			Do(line);
		}
		if (!typed) Run(FramesWithoutInput);
		Quit();
		return 0;
	}

	// Starts the server stand-in and the game on a device whose data is in the folder given (a new one when none is), up to the boot scene.
	static void Boot(string dataFolder)
	{
		string repo = FindRepo();
		Default("UNITY_RESOURCES_PATH", Path.Combine(repo, "src", "Resources"));
		// A new device each run; a folder given as argument keeps the player's data, and the server stand-in's (GameServer.json).
		if (dataFolder != null) Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataFolder);
		Default("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "cat-island-start", Environment.ProcessId.ToString()));
		string data = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
		Default("GAME_SERVER_DATA", Path.Combine(data, "GameServer.json"));
		Default("UNITY_PLACEHOLDER_PREFABS", "1");
		// A development build (START_DEVELOPMENT_BUILD=1) has the game's debug menu.
		Property.debugMenu = Environment.GetEnvironmentVariable("START_DEVELOPMENT_BUILD") == "1";
		Directory.CreateDirectory(data);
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
			if (name == "SwitchFriendIsland") Scenes.SwitchFriendIsland();
		};
		Application.LoadLevel("Boot");
		Run(2);
	}

	static void Quit()
	{
		if (!Engine.HasQuit) Engine.Quit();
		GameServer.Stop();
	}

	// One typed line: the command, then what it changed (the window in front and its words, the island's words, the items, coins,
	// rubies, experience and level gained or spent).
	static void Do(string line)
	{
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		Console.WriteLine("> " + string.Join(" ", w));
		try {
			DialogBase before = Singleton<DialogManager>.I.ForefrontPanel;
			string wordsBefore = before != null ? Words(before.gameObject) : null;
			PlayerController player = PlayerController.sInstance;
			int[] items = player != null ? (int[])player.m_ItemCount?.Clone() : null;
			int[] counts = Array.ConvertAll(Counts, c => player != null ? SceneBuilder.Get<int>(player, c) : 0);
			var said = new HashSet<FieldText>(Says());
			var cautioned = new HashSet<UICautionText>(Cautions());
			Command(w, line.Trim());
			DialogBase after = Singleton<DialogManager>.I.ForefrontPanel;
			if (after != before || after != null && Words(after.gameObject) != wordsBefore) Console.WriteLine("[start] window in front: " + (after != null ? after.name + Words(after.gameObject) : "none"));
			// The item that a caution opened shows as the one missing.
			CautionDialog caution = after != before ? after as CautionDialog : null;
			if (caution != null && caution.m_TargetItemSprite.gameObject.activeSelf) Console.WriteLine("[start] the caution shows the item " + SceneBuilder.Get<ItemList>(caution.m_TargetItemSprite, "Type"));
			foreach (FieldText t in Says())
				if (!said.Contains(t)) Console.WriteLine("[start] the island says: " + SceneBuilder.Get<TextMeshHelper>(t, "m_Text")?.GetComponent<TextMesh>()?.text);
			foreach (UICautionText t in Cautions())
				if (!cautioned.Contains(t)) Console.WriteLine("[start] the interface says: " + t.m_TextMeshHelper?.GetComponent<TextMesh>()?.text);
			Tutorial();
			// What the player got or spent.
			for (int i = 0; items != null && player == PlayerController.sInstance && i < items.Length; i++)
				if (player.m_ItemCount[i] != items[i])
					Console.WriteLine("[start] " + (ItemList)i + ": " + items[i] + " -> " + player.m_ItemCount[i]);
			for (int i = 0; player != null && player == PlayerController.sInstance && i < Counts.Length; i++)
				if (SceneBuilder.Get<int>(player, Counts[i]) != counts[i])
					Console.WriteLine("[start] " + Counts[i].Substring(2).ToLower() + ": " + counts[i] + " -> " + SceneBuilder.Get<int>(player, Counts[i]));
		} catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException) {
			Console.WriteLine("[start] bad command: " + line + " (help lists them)");
		}
	}

	static void Command(string[] w, string line)
	{
		Func<int, float> f = i => float.Parse(w[i], System.Globalization.CultureInfo.InvariantCulture);
		switch (w[0]) {
		case "tap":
			Touched(new Vector2(f(1), f(2)));
			Engine.Tap(new Vector2(f(1), f(2)));
			Run(4);
			break;
		case "drag":
			Drag(new Vector2(f(1), f(2)), new Vector2(f(3), f(4)));
			break;
		case "hold":
			// A press held in place for some seconds (picking up a placed object), then moved to a second point if one is given.
			Vector2 at = new Vector2(f(1), f(2));
			Touched(at);
			Engine.Press(at);
			Run((int)Math.Ceiling(f(3) / Engine.FrameTime));
			if (w.Length > 5) Drag(at, new Vector2(f(4), f(5)));
			else {
				Engine.Release(at);
				Run(4);
			}
			break;
		case "pinch":
			// Two fingers about a point, from one distance apart to another: apart zooms in, together zooms out.
			Vector2 centre = new Vector2(f(1), f(2)), half = new Vector2(0.5f, 0f);
			for (int i = 0; i <= 10; i++) {
				float d = f(3) + (f(4) - f(3)) * i / 10f;
				Engine.Touch2(centre - half * d, centre + half * d, true);
			}
			Engine.Touch2(centre - half * f(4), centre + half * f(4), false);
			Run(16);
			Console.WriteLine("[start] camera size: " + GameObject.Find("GameCamera")?.GetComponent<Camera>().orthographicSize);
			break;
		case "press":
			// The on-screen GUI control of this label (the debug menu's), clicked in the next frame.
			string label = line.Substring(6).Trim();
			Engine.ClickGUI(label);
			Run(4);
			Console.WriteLine(Engine.GUIClicked ? "[start] pressed " + label : "[start] no control " + label + " on the screen");
			break;
		case "type":
			// The text for the on-screen keyboard that is open.
			string text = line.Length > 5 ? line.Substring(5) : "";
			Console.WriteLine(Engine.Type(text) ? "[start] typed: " + text : "[start] no keyboard is open");
			Run(4);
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
		case "pause":
		case "resume":
			// The application goes to the background, or comes back (OnApplicationPause).
			Engine.Pause(w[0] == "pause");
			Run(4);
			break;
		case "quit":
			Engine.Quit();
			break;
		case "help":
			Console.WriteLine(Commands + " -- screen points in pixels from the bottom left of " + ScreenWidth + "x" + ScreenHeight);
			break;
		default:
			throw new FormatException();
		}
	}

	static void Drag(Vector2 from, Vector2 to)
	{
		Engine.Press(from);
		for (int i = 1; i <= 10; i++) Engine.Press(Vector2.Lerp(from, to, i / 10f));
		Engine.Release(to);
		Run(14);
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

	// The words that a window shows.
	static string Words(GameObject window)
	{
		var words = new List<string>();
		foreach (TextMesh text in window.GetComponentsInChildren<TextMesh>())
			if (!string.IsNullOrEmpty(text.text)) words.Add(text.text);
		return words.Count > 0 ? " (" + string.Join(" | ", words) + ")" : "";
	}

	// The words shown by an icon of the interface (a like already given).
	static UICautionText[] Cautions()
	{
		GameController gc = GameController.sInstance;
		return gc != null && gc.m_UICautionTextBox != null ? gc.m_UICautionTextBox.GetComponentsInChildren<UICautionText>() : new UICautionText[0];
	}

	// The words shown on the island (a field caution).
	static FieldText[] Says()
	{
		GameController gc = GameController.sInstance;
		return gc != null && gc.m_GameTextBox != null ? gc.m_GameTextBox.GetComponentsInChildren<FieldText>() : new FieldText[0];
	}

	// What the tutorial's cat says (each speech once), and where its arrow points when that changes.
	static readonly HashSet<SpeechManager> s_Spoken = new HashSet<SpeechManager>();
	static string s_Pointed;

	static void Tutorial()
	{
		foreach (SpeechManager speech in Object.FindObjectsOfType(typeof(SpeechManager)))
			if (speech.m_SpeechBg.activeSelf && s_Spoken.Add(speech))
				Console.WriteLine("[start] the tutorial says: " + SceneBuilder.Get<string>(speech, "m_SpeechText")?.Replace("\n", " "));
		string pointed = null;
		foreach (TutorialArrowObject arrow in Object.FindObjectsOfType(typeof(TutorialArrowObject))) {
			// On a part it points at (its parent's parent), or placed on the island (under the tutorial's line).
			Transform at = arrow.transform.parent.parent;
			Camera camera = GameObject.Find(arrow.transform.root.name == "UI" ? "UICamera" : "GameCamera").GetComponent<Camera>();
			Vector3 point = camera.WorldToScreenPoint(arrow.transform.position);
			pointed = (at.GetComponent<TutorialLine>() == null ? at.name : "the island") + ", at " + (int)point.x + " " + (int)point.y;
		}
		if (pointed != s_Pointed && pointed != null) Console.WriteLine("[start] the tutorial points at " + pointed);
		s_Pointed = pointed;
	}

	// What the cats do at the decoration parts, and their moods (where they are on the screen).
	static readonly Dictionary<Character, CharacterState> s_CatStates = new Dictionary<Character, CharacterState>();
	static readonly Dictionary<Character, CharaAnime> s_CatMoods = new Dictionary<Character, CharaAnime>();
	static readonly CharaAnime[] Moods = { CharaAnime.Tumble, CharaAnime.SleepBegin, CharaAnime.Wait, CharaAnime.Glad, CharaAnime.Angry, CharaAnime.Surprise };

	static void Cats()
	{
		foreach (Character cat in Object.FindObjectsOfType(typeof(Character))) {
			CharacterState was;
			s_CatStates.TryGetValue(cat, out was);
			bool part = cat.State.ToString().Contains("Decoparts");
			if (cat.State != was && (part || was.ToString().Contains("Decoparts")))
				Console.WriteLine("[start] cat " + cat.name + ": " + (part ? cat.State.ToString() : "leaves the part, " + cat.State));
			s_CatStates[cat] = cat.State;
			CharaAnime mood = cat.GetComponent<CharacterAnimeManager>().CurrentAnime, before;
			s_CatMoods.TryGetValue(cat, out before);
			GameObject camera = GameObject.Find("GameCamera");
			Vector3 at = camera != null ? camera.GetComponent<Camera>().WorldToScreenPoint(cat.transform.position) : Vector3.zero;
			if (mood != before && Array.IndexOf(Moods, mood) >= 0) Console.WriteLine("[start] cat " + cat.name + ": " + mood + ", at " + (int)at.x + " " + (int)at.y);
			// A cat that the debug menu made jump: where it comes down.
			if (was == CharacterState.DebugJump && cat.State != was) Console.WriteLine("[start] cat " + cat.name + ": comes down, at " + (int)at.x + " " + (int)at.y);
			s_CatMoods[cat] = mood;
		}
	}

	static void Run(int frames)
	{
		DateTime start = DateTime.UtcNow;
		for (int i = 1; i <= frames && !Engine.HasQuit; i++) {
			if (!Paced) Engine.WaitForRequests(TimeSpan.FromSeconds(10));
			Engine.RunFrames(1);
			SceneBuilder.Complete();
			Closed();
			Cats();
			TimeSpan ahead = start.AddSeconds(i * Engine.FrameTime) - DateTime.UtcNow;
			if (Paced && ahead > TimeSpan.Zero) System.Threading.Thread.Sleep(ahead);
		}
	}

	// A window that has closed, or is closing behind the one in front (no longer stacked), has played its close clip, which in the game
	// scales it away: it is no longer touched.
	static void Closed()
	{
		DialogManager dialogs = Singleton<DialogManager>.I;
		foreach (DialogBase window in Object.FindObjectsOfType(typeof(DialogBase)))
			if (window.GetState() >= PanelState.START_CLOSE && dialogs.ForefrontPanel != window && !dialogs.HasOpenedDialog(window)) window.gameObject.SetActive(false);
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
