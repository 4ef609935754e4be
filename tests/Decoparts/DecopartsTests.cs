// Tests of the rules a decopart's job rests on (its jobs are played from the start in tests/Deco).
using System;
using System.IO;
using System.Reflection;
using ex2D;
using UnityEngine;
using Xunit;

// The island of the main scene as the decoparts need it: the land opened and CatController with its boxes.
public abstract class DecopartsIsland : IDisposable
{
	static Transform s_FreeBox;
	readonly TextWriter m_Out = Console.Out;
	readonly StringWriter m_Log = new StringWriter();

	protected DecopartsIsland()
	{
		Console.SetOut(m_Log);
		UnityEngine.Engine.Reset();
		UnityEngine.Engine.FrameTime = 0.1f;
		GameObject map = new GameObject("MapController");
		map.SetActive(false);
		map.AddComponent<MapController>().m_GameObj = map;
		map.SetActive(true);
		foreach (MapGridController grid in MapController.m_MapGrid) grid.m_IsExtended = true;
		GameObject animals = new GameObject("AnimalController");
		animals.SetActive(false);
		AnimalController.sInstance = animals.AddComponent<AnimalController>();
		AnimalController.sInstance.m_MoleBox = new GameObject("MoleBox").transform;
		GameObject cats = new GameObject("CatController");
		cats.SetActive(false);
		CatController controller = cats.AddComponent<CatController>();
		Set(controller, "freeBox", s_FreeBox = new GameObject("FreeBox").transform);
		Set(controller, "workingBox", new GameObject("WorkingBox").transform);
		cats.SetActive(true);
	}

	// No exception in the game's code while the frames ran.
	public void Dispose()
	{
		Console.SetOut(m_Out);
		Assert.DoesNotContain("Exception", m_Log.ToString());
	}

	// A serialized field, set as the prefab would.
	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	// A decoration part as GameController places it: ObjectManager and the part on one GameObject, its sprites loaded, set on the map.
	public static T Place<T>(int mapId, ItemList item, params (string field, object value)[] serialized) where T : DecopartsManager
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		ObjectManager objManager = go.AddComponent<ObjectManager>();
		T part = go.AddComponent<T>();
		foreach (var (field, value) in serialized) Set(part, field, value);
		go.SetActive(true);
		objManager.SpriteLoad(false);
		objManager.m_OldMapId = -1;
		objManager.SetOnMap(mapId, (int)item);
		return part;
	}

	// A free cat as the cat prefab has it: sprite clips, CharacterAnimeManager and Character, on the grid given.
	public static Character Cat(int mapId)
	{
		GameObject go = new GameObject("cat");
		go.tag = "Chara";
		go.SetActive(false);
		go.transform.parent = s_FreeBox;
		exSpriteAnimation anime = go.AddComponent<exSpriteAnimation>();
		foreach (string name in new[] { "walk", "backwalk", "eyewalk", "waitflont", "waitback", "runFlont", "runBack", "glad", "angry", "surprise",
			"sitdown", "sit", "situp", "farmCare", "watering", "wateringlong", "wateringrepeat" })
		{
			exSpriteAnimClip clip = new exSpriteAnimClip { name = name };
			clip.frameInfos.Add(new exFrameInfo { length = 0.2f });
			anime.animations.Add(clip);
		}
		CharacterAnimeManager manager = go.AddComponent<CharacterAnimeManager>();
		manager.shadow = Child(go, "Shadow").AddComponent<exSprite>().gameObject;
		Set(manager, "mabuta", Child(go, "Mabuta").AddComponent<exSprite>());
		Set(manager, "nail", Child(go, "Nail").AddComponent<exSprite>());
		Set(manager, "jidandaParticle", Child(go, "Jidanda").AddComponent<ParticleEmitter>());
		Character cat = go.GetComponent<Character>();
		cat.Param = new CatParam { AngryInNouseDecoparts = 100 };
		cat.UseDecopartsInterval = int.MaxValue;
		cat.SetPositionByMapID(mapId);
		go.AddComponent<BoxCollider>();
		go.SetActive(true);
		return cat;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// Runs frames until the condition holds; false if it does not within the frames given.
	public static bool RunUntil(Func<bool> condition, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			if (condition()) return true;
			UnityEngine.Engine.RunFrames(1);
		}
		return condition();
	}
}

[Collection("Engine")]
public class DecopartsTests : DecopartsIsland
{
	// A bench with one seat (its points at the cats' depth, z as y), the cat always sitting (never diving) for one second.
	static Bench PlaceBench()
	{
		return Place<Bench>(857, ItemList.WHITEBENCH,
			("entryPoints", new[] { new Vector3(-2f, 1f, 1f) }), ("actionPoints", new[] { new Vector3(-1f, 1.2f, 1.2f) }),
			("divePro", 0), ("minSitTime", 1f), ("maxSitTime", 1f));
	}

	// The rules the job rests on: a busy part turns a second cat away; a part lifted while a cat plays on it sends the cat off.
	[Fact]
	public void BusyPartRefusesSecondCatAndMovedPartSendsCatOff()
	{
		Bench bench = PlaceBench();
		ObjectManager objManager = bench.GetComponent<ObjectManager>();
		Character first = Cat(855);
		UnityEngine.Engine.RunFrames(1);
		CatController.GotoFreeCatToDecoparts(objManager, true);
		Assert.True(RunUntil(() => first.State == CharacterState.Decoparts_Bench, 300));

		Character second = Cat(859);
		UnityEngine.Engine.RunFrames(1);
		CatController.GotoFreeCatToDecoparts(objManager, true);
		Assert.True(RunUntil(() => second.State == CharacterState.GotoDecoparts, 5));
		Assert.True(RunUntil(() => second.State != CharacterState.GotoDecoparts, 50));
		Assert.NotEqual(CharacterState.Decoparts_Bench, second.State);
		Assert.Equal(CharacterState.Decoparts_Bench, first.State);

		ObjectManager.m_MovingObject = objManager;
		Assert.True(RunUntil(() => first.GetComponent<CharacterAnimeManager>().CurrentAnime == CharaAnime.Surprise, 5));
		Assert.True(RunUntil(() => first.State == CharacterState.Walk, 20));
		Assert.False(bench.IsBusy());
	}

	// A ball toss game's counter while its referee counts down: the game stands in COUNTDOWN (BallTossGame.Update), and the counter
	// shows the seconds left from 3.
	[Fact]
	public void BallTossCounterShowsTheCountdown()
	{
		GameObject referee = new GameObject("BallTossGameManager");
		referee.SetActive(false);
		Set(referee.AddComponent<BallTossGameManager>(), "m_Entered", new System.Collections.Generic.List<BallTossGame>());
		referee.SetActive(true);
		BallTossGameManager.I.m_State = BallTossGameManagerState.COUNTDOWN;
		Set(BallTossGameManager.I, "m_StartCountDown", 2.5f);
		GameObject game = new GameObject("BallTossGame");
		game.SetActive(false);
		BallTossGame part = game.AddComponent<BallTossGame>();
		part.m_State = BallTossGameState.COUNTDOWN;
		GameObject text = new GameObject("Counter");
		text.SetActive(false);
		text.AddComponent<TextMesh>();
		text.AddComponent<Animation>();
		BallTossGameBallCounter counter = text.AddComponent<BallTossGameBallCounter>();
		Set(counter, "m_Decoparts", part);
		Set(counter, "m_CounterMesh", text.GetComponent<TextMesh>());
		Set(counter, "m_CounterHelper", text.AddComponent<TextMeshHelper>());
		text.SetActive(true);
		UnityEngine.Engine.RunFrames(1);
		Assert.Equal("2", text.GetComponent<TextMesh>().text);
	}

	// A part held up in the frame a cat starts to play on it: the cat leaves it before its routine has taken the part, and walks on.
	[Fact]
	public void CatWhosePartIsHeldUpAsItStartsLeavesIt()
	{
		Shrine2 shrine = Place<Shrine2>(857, ItemList.WHITEBENCH, ("m_Routes", new Shrine2.Route[0]));
		NyankoCupidStatue statue = Place<NyankoCupidStatue>(917, ItemList.WHITEBENCH, ("m_EntryPoints", new Vector3[2]),
			("m_HeartAnimation", new GameObject("Heart").AddComponent<Animation>()));
		foreach (var (part, state, param) in new (DecopartsManager, CharacterState, object)[] {
			(shrine, CharacterState.Decoparts_Shrine2, new Shrine2.RoutineParam()),
			(statue, CharacterState.Decoparts_NyankoCupidStatue, new NyankoCupidStatue.RoutineParam()) })
		{
			Character cat = Cat(855);
			UnityEngine.Engine.RunFrames(1);
			ObjectManager.m_MovingObject = part.GetComponent<ObjectManager>();
			cat.ChangeState(state, new DecopartsManager.Param(part, param, state));
			Assert.True(RunUntil(() => cat.State == CharacterState.Walk, 20), part.name + " " + cat.State);
			ObjectManager.m_MovingObject = null;
		}
	}
}
