// scratch (decoparts-states helper), removed after use
using System.Collections.Generic;
using ex2D;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ScratchDsTests : DecopartsIsland
{
	static Vector3 V(float x, float y) { return new Vector3(x, y, -0.01f); }
	static GameObject G() { return new GameObject("g"); }
	static Character C()
	{
		Character cat = Cat(855);
		var anime = cat.GetComponent<exSpriteAnimation>();
		foreach (string name in new[] { "sleepChairBegin", "sleepChairEnd", "sleeping", "tumbleFront1", "tumbleFront2", "tumbleback1", "tumbleback2", "lieprone", "jumpfront1", "jumpfront2", "jumpfront3", "jumpback2" })
		{
			var clip = new exSpriteAnimClip { name = name };
			clip.frameInfos.Add(new exFrameInfo { length = 0.2f });
			anime.animations.Add(clip);
		}
		return cat;
	}

	void Run<T>(T part, CharacterState state) where T : DecopartsManager
	{
		part.gameObject.AddComponent<Animation>();
		Character cat = C();
		UnityEngine.Engine.RunFrames(1);
		CatController.GotoFreeCatToDecoparts(part.GetComponent<ObjectManager>(), true);
		Assert.True(RunUntil(() => cat.State == state, 300), "reach " + cat.State);
		Assert.True(RunUntil(() => cat.State == CharacterState.Walk, 600), "leave " + cat.State);
		Assert.False(part.IsBusy());
	}

	[Fact] public void Carriage() { Run(Place<BabyCarriage>(857, ItemList.FLOWERHOUSE, ("entryPoint", V(-2, 1)), ("sitPoint", V(-1, 1.3f)), ("sleepPoint", V(-1, 1.3f)), ("minSleepTime", 1f), ("maxSleepTime", 1f), ("closeBlindObject", G()), ("openBlindObject", G())), CharacterState.Decoparts_BabyCarriage); }
	[Fact] public void Cradle() { Run(Place<BabyCradle>(857, ItemList.FLOWERHOUSE, ("entryPoint", V(-2, 1)), ("sitPoint", V(-1, 1.3f)), ("sleepPoint", V(-1, 1.3f)), ("minSleepTime", 1f), ("maxSleepTime", 1f), ("cradle", G())), CharacterState.Decoparts_BabyCradle); }
	[Theory, InlineData(0), InlineData(1), InlineData(2), InlineData(3), InlineData(4), InlineData(5)]
	public void Deck(int seed)
	{
		Random.seed = seed;
		var route = new DeckHouse.ActionRoute { entryPoint = V(-2, 1), actionPoint = new List<Vector3> { V(-1.5f, 1.3f), V(-1, 1.6f) }, exitPoint = V(2, 1) };
		Run(Place<DeckHouse>(857, ItemList.FLOWERHOUSE, ("actionRoute", new List<DeckHouse.ActionRoute> { route }), ("m_closeDoor", G()), ("m_openDoor", G()), ("m_closeDeckDoor", G()), ("m_openDeckDoor", G())), CharacterState.Decoparts_DeckHouse);
	}
	static HouseWithWindow W(int near)
	{
		var pts = new List<Vector3>(); for (int i = 0; i < 5; i++) pts.Add(i == near ? V(-2, 1) : V(6, 5));
		return Place<HouseWithWindow>(857, ItemList.FLOWERHOUSE, ("m_EntryPoints", pts),
			("m_EnteringAndWindowParam", new HouseWithWindow.EnteringAndWindow { thresholdPoint = V(-1.5f, 1.3f), stayPoint = V(-1, 1.6f), windowFromPoint = V(-0.5f, 1.6f), windowThresholdPoint = V(0, 1.6f), windowToPoint = V(0, 1.4f), minViewSec = 1, maxViewSec = 1 }),
			("m_EnteringParam", new HouseWithWindow.Entering { thresholdPoint = V(-1.5f, 1.3f), stayPoint = V(-1, 1.6f), minStaySec = 1, maxStaySec = 1 }),
			("m_RidingParam", new HouseWithWindow.Riding { landingPoints = new[] { V(-1, 2), V(0, 2), V(1, 2) }, sleepPoint = V(0, 2.2f), minSleepSec = 1, maxSleepSec = 1 }),
			("m_CloseDoorObjects", new List<GameObject>()), ("m_OpenDoorObjects", new List<GameObject>()), ("m_LightOnObjects", new List<GameObject>()), ("m_LightOffObjects", new List<GameObject>()),
			("m_SmokeParticles", new List<ParticleEmitter>()), ("m_CloseWindowObjects", new List<GameObject>()), ("m_OpenWindowObjects", new List<GameObject>()));
	}
	[Theory, InlineData(0), InlineData(1), InlineData(4)] public void Window(int near) { Run(W(near), CharacterState.Decoparts_HouseWithWindow); }
	[Theory, InlineData(0), InlineData(1)]
	public void Window2(int near)
	{
		var pts = new List<Vector3>(); for (int i = 0; i < 3; i++) pts.Add(i == near ? V(-2, 1) : V(6, 5));
		Run(Place<HouseWithWindow2>(857, ItemList.FLOWERHOUSE, ("m_EntryPoints", pts),
			("m_EnteringAndWindowParam", new HouseWithWindow2.EnteringAndWindow { toDoorPoints = new List<Vector3> { V(-1.8f, 1.1f) }, thresholdPoints = new List<Vector3> { V(-1.5f, 1.3f) }, stayPoint = V(-1, 1.6f), windowFromPoint = V(-0.5f, 1.6f), windowThresholdPoint = V(0, 1.6f), windowToPoint = V(0, 1.4f), isLieProne = true, minViewSec = 1, maxViewSec = 1 }),
			("m_EnteringParam", new HouseWithWindow2.Entering { toDoorPoints = new List<Vector3>(), thresholdPoints = new List<Vector3> { V(-1.5f, 1.3f) }, stayPoint = V(-1, 1.6f), minStaySec = 1, maxStaySec = 1 }),
			("m_CloseDoorObjects", new List<GameObject>()), ("m_OpenDoorObjects", new List<GameObject>()), ("m_LightOnObjects", new List<GameObject>()), ("m_LightOffObjects", new List<GameObject>()),
			("m_SmokeParticles", new List<ParticleEmitter>()), ("m_CloseWindowObjects", new List<GameObject>()), ("m_OpenWindowObjects", new List<GameObject>())), CharacterState.Decoparts_HouseWithWindow2);
	}
	[Theory, InlineData(0), InlineData(1)]
	public void Rink(int action)
	{
		IceRink rink = Place<IceRink>(857, ItemList.FLOWERHOUSE, ("m_EntryPoints", new List<Vector3>()), ("m_ExitPoints", new List<Vector3>()), ("m_WalkEntryPoints", new List<Vector3>()), ("m_MaxWalkIndex", 3));
		Character cat = C();
		UnityEngine.Engine.RunFrames(1);
		Vector3 from = cat.transform.localPosition;
		var p = new IceRink.RoutineParam { useMask = 1, action = (IceRink.Action)action, fromPoint = from, toPoint = from + new Vector3(4, 0, 0), toPointLength = 2, minActionTime = 1, maxActionTime = 1, maxWalkIndex = 3 };
		cat.ChangeState(CharacterState.Decoparts_IceRink, new DecopartsManager.Param(rink, p, CharacterState.Decoparts_IceRink));
		Assert.True(RunUntil(() => cat.State == CharacterState.Decoparts_IceRink, 5), "reach " + cat.State);
		Assert.True(RunUntil(() => cat.State == CharacterState.Walk, 600), "leave " + cat.State);
	}
}
