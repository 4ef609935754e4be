// The decoration part: the island deco shop, placing and moving parts, and cats playing on every kind of decoration part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DecoTests
{
	// Cats on the island's parts, played from the start: a cat goes to a part by itself within half a minute, and a tap on a pink flower
	// (a rafflesia) calls a cat that waters it in the rafflesia's own state and leaves.
	[Fact]
	public void CatsGoToPartsByThemselvesAndWhenAPartIsTapped()
	{
		using (GameRun run = GameRun.NewDevice()) {
			string log = run.Play(GameRun.FirstPlay.Concat(new[] { "wait 30", "drag 700 500 100 100", "drag 700 500 100 100", "drag 700 300 100 300",
				"wait 3", "drag 700 300 400 300", "wait 3", "tap 640 360", "wait 30" }).ToArray());
			string[] lines = log.Split('\n');
			int tap = Array.FindIndex(lines, l => l.StartsWith("> tap 640 360"));
			Assert.Contains(lines.Take(tap), l => l.Contains(": Decoparts_"));
			Assert.Contains("the point is on Game/FLOWERPINK", lines[tap + 1]);
			Assert.Contains(lines.Skip(tap), l => l.Contains(": Decoparts_Rafflesia"));
			Assert.Contains(lines.Skip(tap), l => l.Contains(": leaves the part, Walk"));
			Assert.DoesNotContain("Exception", log);
		}
	}

	// The island deco shop, opened by the deco button of my island's menu: two decos bought for coins, which the server keeps as the
	// island's; one that costs more than the coins left is refused with the shortage caution, and nothing is sent.
	[Fact]
	public void IslandDecoShopSellsDecosForCoinsAndRefusesOneTooDear()
	{
		var seen = new List<string>();
		string caution = null;
		using (GameRun device = GameRun.Saved(save => save["user"]["money"] = 1000))
			InStart(new StringWriter(), device.Data, GameRun.NextPlay, () => {
				UIController.OpenDialog("DialogMyIslandMenu", null);
				Frames(30);
				// Fireworks1 for 5 coins, Fireworks2 for 800, Fireworks0 for 500.
				foreach (string item in new[] { "480 380", "730 380", "230 380" }) {
					Tap("180 90");
					Frames(30);
					Tap(item);
					Frames(15);
					seen.Add(Front());
					Tap("360 120");
					Frames(30);
					ServerUser user = GameServer.Users[0];
					seen.Add(PlayerController.GetMoney() + " " + Front() + " " + (user.DecoEnd > DateTime.Now ? "deco " + user.DecoType : "no deco"));
					if (Front() != "DialogCaution") continue;
					caution = Words();
					Tap("780 520");
				}
			});
		Assert.Equal(new[] { "DialogPreviewIslandDeco", "995 DialogMyIslandMenu deco 1", "DialogPreviewIslandDeco", "195 DialogMyIslandMenu deco 2",
			"DialogPreviewIslandDeco", "195 DialogCaution deco 2" }, seen);
		Assert.Contains("コインが305枚たりません", caution);
	}

	// A white bench bought as the SHOP's item button buys it: where it first stands it can't be put ("ここに置こう"); dragged to an open spot,
	// turned and decided, it is paid for and a cat comes to sit on it (the next bench that the shop offers to place is cancelled); later a
	// held press lifts it, which sends the cat off, and it is put elsewhere, paid once.
	[Fact]
	public void DecorationBoughtIsPlacedTurnedAndMovedWithAHeldPress()
	{
		var seen = new List<string>();
		using (GameRun device = GameRun.Saved(save => { save["user"]["lv"] = 9; save["user"]["money"] = 1000; }))
			InStart(new StringWriter(), device.Data, GameRun.NextPlay, () => {
				UIController.OpenDialog("DialogSHOP", null);
				Frames(30);
				ObjectManager bench = GameController.sInstance.ItemPurchase(ItemList.WHITEBENCH);
				UIController.CloseDialog("DialogSHOP");
				Frames(30);
				Assist("DecideButton");
				seen.Add(bench.m_MapId + " " + Says() + " " + PlayerController.GetMoney());
				Drag(Screen(bench.transform.position), Screen(MapController.m_MapGrid[220].m_MapPoint));
				Assist("TurnButton");
				Assist("DecideButton");
				Assist("CancelButton");
				UIController.CloseDialog("DialogSHOP");
				seen.Add(bench.m_MapId + " " + bench.TurnFlag + " " + bench.IsFixed() + " " + PlayerController.GetMoney());
				Character cat = null;
				// A tap on the bench calls a cat to it.
				for (int i = 0; i < 900 && cat == null; i++) {
					if (i % 90 == 0) Tap(Screen(bench.transform.position));
					Frames(1);
					cat = Cats().FirstOrDefault(c => c.State == CharacterState.Decoparts_WhiteBench);
				}
				Hold(Screen(bench.transform.position), 1f, Screen(MapController.m_MapGrid[250].m_MapPoint));
				seen.Add(cat == null ? "no cat" : cat.State == CharacterState.Decoparts_WhiteBench ? "the cat stays" : "the cat left");
				Assist("DecideButton");
				seen.Add(bench.m_MapId + " " + bench.IsFixed() + " " + PlayerController.GetMoney());
			});
		Assert.Equal(new[] { "191 ここに置こう 1000", "220 True True 900", "the cat left", "250 True 900" }, seen);
	}

	// A button of the move assist (the shop part's), pressed as its tap would.
	static void Assist(string button)
	{
		GameObject go = (GameObject)typeof(AssistButtons).GetField("m_" + button).GetValue(AssistButtons.sInstance);
		AssistButtons.sInstance.ButtonReleased(go.GetComponent<ButtonManager>());
		Frames(1);
	}

	static Vector2 Screen(Vector3 world)
	{
		return GameController.sInstance.m_MainCamera.WorldToScreenPoint(world);
	}

	// A drag as the start types it: pressed, moved in ten steps, released.
	static void Drag(Vector2 from, Vector2 to)
	{
		Engine.Press(from);
		for (int i = 1; i <= 10; i++) Engine.Press(Vector2.Lerp(from, to, i / 10f));
		Engine.Release(to);
		Frames(14);
	}

	static void Hold(Vector2 at, float seconds, Vector2 to)
	{
		Engine.Press(at);
		Frames((int)Math.Ceiling(seconds / Engine.FrameTime));
		Drag(at, to);
	}

	// The words shown on the island (a field caution).
	static string Says()
	{
		return string.Join(" ", GameController.sInstance.m_GameTextBox.GetComponentsInChildren<FieldText>()
			.Select(t => SceneBuilder.Get<TextMeshHelper>(t, "m_Text").GetComponent<TextMesh>().text));
	}

	// Every decoration part class, placed in turn on the start's island as its blank prefab makes it: a cat called to it enters
	// the part's own state and leaves it. Runs in this process, on the start program's scene after a first play.
	[Fact]
	public void EveryPartTakesACalledCatThatPlaysItsRoutineAndLeaves()
	{
		var failed = new List<string>();
		StringWriter log = new StringWriter();
		InStart(log, () => {
			// A tenth of a second a frame: the parts keep a cat for a minute or two.
			Engine.FrameTime = 0.1f;
			int mapId = FreeGrid();
			foreach (Type part in typeof(DecopartsManager).Assembly.GetTypes().Where(t => typeof(DecopartsManager).IsAssignableFrom(t) && !t.IsAbstract
				&& t != typeof(DecopartsManager) && !(Environment.GetEnvironmentVariable("DECO_SKIP") ?? "").Split(',').Contains(t.Name) && (Environment.GetEnvironmentVariable("DECO_ONLY") == null || Environment.GetEnvironmentVariable("DECO_ONLY").Split(',').Contains(t.Name))).OrderBy(t => Lasting.Contains(t.Name)).ThenBy(t => t.Name)) {
				int from = log.GetStringBuilder().Length;
				File.AppendAllText("/tmp/deco-progress.txt", part.Name + "\n");
				DateTime started = DateTime.Now;
				string fault;
				try {
					fault = CatPlays(part, mapId);
				} catch (Exception e) {
					fault = e.GetType().Name + " " + e.StackTrace.Split('\n')[0].Trim();
				}
				string text = log.ToString().Substring(from);
				int exception = text.IndexOf("Exception");
				if (exception >= 0) fault = (fault != null ? fault + " after " : "") + text.Substring(exception, Math.Min(300, text.Length - exception)).Split('\n')[0] + " " + text.Substring(exception).Split('\n').Skip(1).FirstOrDefault()?.Trim();
				if (fault != null) failed.Add(part.Name + ": " + fault);
				File.AppendAllText("/tmp/deco-progress.txt", (fault ?? "ok") + " [" + (DateTime.Now - started).TotalSeconds.ToString("F0") + " s]\n");
			}
		});
		File.WriteAllText(Path.Combine(Path.GetTempPath(), "deco-parts.txt"), string.Join("\n", failed));
		Assert.True(failed.Count == 0, failed.Count + " parts fail:\n" + string.Join("\n", failed));
	}

	// A typed tap at a screen point, "X Y", and the frames it takes.
	static void Tap(string point)
	{
		string[] p = point.Split(' ');
		Tap(new Vector2(float.Parse(p[0]), float.Parse(p[1])));
	}

	static void Tap(Vector2 point)
	{
		Engine.Tap(point);
		Frames(4);
	}

	// The window in front.
	static string Front()
	{
		DialogBase front = Singleton<DialogManager>.I.ForefrontPanel;
		return front != null ? front.name : "none";
	}

	// The words that the window in front shows.
	static string Words()
	{
		DialogBase front = Singleton<DialogManager>.I.ForefrontPanel;
		string[] words = front == null ? new string[0] : front.GetComponentsInChildren<TextMesh>().Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)).ToArray();
		return words.Length > 0 ? " (" + string.Join(" | ", words) + ")" : "";
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) {
			Engine.WaitForRequests(TimeSpan.FromSeconds(10));
			Engine.RunFrames(1);
			SceneBuilder.Complete();
		}
	}

	// The parts that leave a game running on the island when they are put away: tried last.
	static readonly string[] Lasting = { "BallTossGame", "CoffeeCup" };

	// The part placed on the grid, a free cat called to it; null when a cat entered the part's state and left it.
	static string CatPlays(Type part, int mapId)
	{
		// A cat that an earlier part kept gives its place to a new one.
		foreach (Character c in Cats())
			if (c.State == CharacterState.GotoDecoparts || c.State.ToString().StartsWith("Decoparts_")) {
				UnityEngine.Object.Destroy(c.gameObject);
				CatController.SetNewCatsRandomPosition(1);
			}
		Engine.RunFrames(2);
		// The prefab of its item, or one of its own for a class that no item names.
		string item = Enum.GetNames(typeof(ItemList)).FirstOrDefault(n => Scenes.PartClass(n) == part);
		GameObject prefab = (GameObject)UnityEngine.Resources.Load(item ?? "start/part-" + part.Name);
		if (prefab.GetComponents<ObjectManager>().Length == 0) {
			Scenes.DecoPart(prefab, part);
			prefab.GetComponent<ObjectManager>();
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.transform.parent = GameController.sInstance.m_ConnectDecoPart.transform;
		ObjectManager om = go.GetComponent<ObjectManager>();
		DecopartsManager decoparts = (DecopartsManager)go.GetComponent(part);
		om.SpriteLoad(false);
		om.SetOnMap(mapId, (int)(item != null ? Enum.Parse<ItemList>(item) : ItemList.WHITEBENCH));
		string fault = null;
		Character cat = null;
		// A part whose class takes no cat (it has no IsUsable) only plays its own action when tapped.
		if (part.GetMethod("IsUsable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).DeclaringType == typeof(DecopartsManager)) {
			decoparts.TapAction();
			Engine.RunFrames(90);
			om.ObjectPutAway();
			Engine.RunFrames(30);
			return null;
		}
		for (int frame = 0; cat == null && frame < 300; frame++) {
			if (frame % 20 == 0) CatController.GotoFreeCatToDecoparts(om, false, 1);
			Engine.RunFrames(1);
			if (frame % 30 == 0) Trace();
			cat = Cats().FirstOrDefault(c => c.LastUseDecoparts == decoparts && c.State.ToString().StartsWith("Decoparts_"));
		}
		if (cat == null) {
			fault = "no cat entered (" + string.Join(", ", Cats().Select(c => c.State)) + ")";
		} else {
			string state = cat.State.ToString();
			int frame = 0;
			for (; frame < 2400 && Playing(cat, decoparts); frame++) { Engine.RunFrames(1); if (frame % 30 == 0) Trace(); }
			if (Playing(cat, decoparts)) fault = "the cat stays in " + cat.State + " (entered " + state + ") at " + Routines(cat);
		}
		om.ObjectPutAway();
		Engine.RunFrames(30);
		return fault;
	}

	// Where the cat's routines wait: each routine of its stack, at its step.
	static string Routines(Character cat)
	{
		var stack = (System.Collections.IEnumerable)typeof(Character).GetField("contextStack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(cat);
		var at = new List<string>();
		foreach (object context in stack) {
			object routine = context.GetType().GetField("routine").GetValue(context);
			var step = routine.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).FirstOrDefault(f => f.Name.EndsWith("__state"));
			at.Add(routine.GetType().FullName.Replace("+<", ".").Split('>')[0] + ":" + step?.GetValue(routine));
		}
		return string.Join(" < ", at);
	}

	static bool Playing(Character cat, DecopartsManager decoparts)
	{
		return cat != null && cat.LastUseDecoparts == decoparts && cat.State.ToString().StartsWith("Decoparts_");
	}

	static void Trace()
	{
		if (Environment.GetEnvironmentVariable("DECO_ONLY") != null)
			File.AppendAllText("/tmp/deco-progress.txt", "  " + string.Join(" | ", Cats().Select(c => c.name + " " + c.State + " " + c.transform.localPosition + " " + c.LastUseDecoparts?.GetType().Name)) + "\n");
	}

	static Character[] Cats()
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(Character)).Cast<Character>().ToArray();
	}

	// An open grid of the island whose neighbours are open too, away from the shop's door.
	static int FreeGrid()
	{
		MapGridController[] grid = MapController.m_MapGrid;
		foreach (int id in new[] { 168, 138, 198, 108, 169 }) {
			bool free = true;
			foreach (int d in new[] { 0, 1, -1, 30, -30, 31, -31, 29, -29 })
				free &= grid[id + d].m_IsExtended && grid[id + d].m_ObjectType == -1;
			if (free) return id;
		}
		File.WriteAllText("/tmp/deco-grid.txt", string.Join("\n", grid.Where(g => g.m_IsExtended).Select(g => g.m_MapId + " " + g.m_ObjectType + " " + g.m_TileType)));
		throw new InvalidOperationException("no open grid");
	}

	// The start program in this process, on a new device: its first play, then the check, then quit.
	static void InStart(StringWriter log, Action check)
	{
		using (GameRun device = GameRun.NewDevice()) InStart(log, device.Data, GameRun.FirstPlay, check);
	}

	static void InStart(StringWriter log, string data, string[] lines, Action check)
	{
		TextReader input = Console.In;
		TextWriter output = Console.Out;
		string[] settings = { "START_UNPACED", "UNITY_PERSISTENT_DATA_PATH", "UNITY_RESOURCES_PATH", "GAME_SERVER_DATA", "UNITY_PLACEHOLDER_PREFABS" };
		string[] before = settings.Select(Environment.GetEnvironmentVariable).ToArray();
		Environment.SetEnvironmentVariable("START_UNPACED", "1");
		Environment.SetEnvironmentVariable("GAME_SERVER_DATA", null);
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Resources());
		try {
			Console.SetIn(new Player(lines, check));
			Console.SetOut(log);
			StartProgram.Main(new[] { data });
		} finally {
			Console.SetIn(input);
			Console.SetOut(output);
			for (int i = 0; i < settings.Length; i++) Environment.SetEnvironmentVariable(settings[i], before[i]);
			Engine.Reset();
		}
	}

	static string Resources([System.Runtime.CompilerServices.CallerFilePath] string path = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "..", "src", "Resources"));
	}

	// The typed lines, then the check run between them and the end of the input.
	sealed class Player : TextReader
	{
		readonly Queue<string> m_Lines;
		Action m_Then;

		public Player(IEnumerable<string> lines, Action then)
		{
			m_Lines = new Queue<string>(lines);
			m_Then = then;
		}

		public override string ReadLine()
		{
			if (m_Lines.Count > 0) return m_Lines.Dequeue();
			Action then = m_Then;
			m_Then = null;
			then?.Invoke();
			return null;
		}
	}
}
