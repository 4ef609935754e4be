// The explorers' and events' part of the game scene: the explorer cave and its scoop factory, the events, the quiz and the ship.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// The explorer cave stands on the precipice across the bridge, by the map's cells 880-912 where its opening's particles burst.
	static readonly Vector3 CavePosition = new Vector3(21f, 18f, 9f);

	static void Explorer(SceneBuilder b, GameObject island, GameObject ui)
	{
		GameObject locater = b.Obj("ExplorerLocater", island.transform);
		locater.transform.position = CavePosition;
		// The cave: touching it opens the scoop popup, or shows how far the explorer is, or gives the finds.
		GameObject cave = b.Obj("ExplorerCave", locater.transform, typeof(BoxCollider), typeof(ExplorerManager), typeof(Animation));
		cave.tag = "GameObject";
		// Its default clip plays as the explorer comes out of it, and the clip of that name and "_Off" after (CharacterState_Explorer).
		cave.animation.clip = new AnimationClip { name = "ExplorerCave", length = 1f };
		Clips(cave, 1f, "ExplorerCave_Off");
		cave.GetComponent<BoxCollider>().size = new Vector3(5f, 4f, 1f);
		ExplorerManager explorer = cave.GetComponent<ExplorerManager>();
		explorer.m_SandbagParent = b.Obj("SandbagParent", b.Obj("box", b.Obj("cave", cave.transform).transform).transform, typeof(Animation));
		Clips(explorer.m_SandbagParent, 1f, "SandbagParent_Working", "SandbagParent_Finish");
		explorer.m_Deliverables = new exSprite[0];
		// The truck the explorer rides into the cave, with its sandbag.
		GameObject truck = b.Obj("TruckParent", cave.transform, typeof(ExplorerTruck), typeof(exSprite), typeof(exSpriteAnimation));
		// (Each of its parts has the clips into the cave and out of it, which ExplorerTruck plays by their index.)
		truck.GetComponent<exSpriteAnimation>().animations.Add(new exSpriteAnimClip { name = "TruckMove" });
		truck.GetComponent<exSpriteAnimation>().animations.Add(new exSpriteAnimClip { name = "TruckMoveBack" });
		foreach (string part in new[] { "truck_front", "truck_wheel" }) {
			List<exSpriteAnimClip> clips = b.Obj(part, truck.transform, typeof(exSprite), typeof(exSpriteAnimation)).GetComponent<exSpriteAnimation>().animations;
			clips.Add(new exSpriteAnimClip { name = part + "_Move" });
			clips.Add(new exSpriteAnimClip { name = part + "_MoveBack" });
		}
		truck.GetComponent<ExplorerTruck>().sandbag = b.Obj("sandbag", truck.transform, typeof(Animation));
		// (It holds what it was made with only, as the tagged objects do: it has no clips of the truck's.)
		truck.GetComponent<ExplorerTruck>().sandbag.tag = "NonColorChangGameObject";
		truck.GetComponent<ExplorerTruck>().roundTime = 2f;
		truck.GetComponent<ExplorerTruck>().truckSpeed = 1f;
		// The scoop factory beside it: a facility.
		GameObject factory = b.Obj("SCOOPFACTORY", cave.transform, typeof(ProcessingFacilityManager), typeof(ObjectManager), typeof(BoxCollider));
		factory.GetComponent<BoxCollider>().size = new Vector3(3f, 3f, 1f);
		factory.tag = "GameObject";
		factory.transform.localPosition = new Vector3(5f, -1f, 0f);
		factory.GetComponent<ProcessingFacilityManager>().m_ProcessingFacilityId = 24;
		factory.GetComponent<ProcessingFacilityManager>().m_GetItem = GetItemEffect(b);
		// The scoops made wait there hidden, until the player takes them.
		Transform made = b.Obj("Completion", factory.transform).transform;
		exSprite[] scoops = factory.GetComponent<ProcessingFacilityManager>().m_CompletionItem;
		for (int i = 0; i < scoops.Length; i++) {
			scoops[i] = b.Obj("Item" + i, made, typeof(exSprite)).GetComponent<exSprite>();
			scoops[i].gameObject.SetActive(false);
		}
		// Until it is rebuilt, the broken cave stands there instead: touching it calls its OnTap.
		GameObject broken = b.Obj("BrokenCave", locater.transform, typeof(ExtendBuildingObject), typeof(BrokenExplorerCave));
		Touched(b, broken, "OnTap").GetComponent<BoxCollider>().size = new Vector3(5f, 4f, 1f);
		SceneBuilder.Set(broken.GetComponent<ExtendBuildingObject>(), "m_Price", 10000);
		SceneBuilder.Set(broken.GetComponent<ExtendBuildingObject>(), "m_BuildTime", 3600);
		// The cats that rebuild it come over the bridge to four places before it, and go back the same way.
		Vector3 front = CavePosition + new Vector3(0f, -3f, 0f);
		SceneBuilder.Set(broken.GetComponent<ExtendBuildingObject>(), "m_ToCheckPoints", new[] { front });
		SceneBuilder.Set(broken.GetComponent<ExtendBuildingObject>(), "m_BackCheckPoints", new[] { front });
		SceneBuilder.Set(broken.GetComponent<ExtendBuildingObject>(), "m_WorkPoints",
			new[] { front + Vector3.left * 2f, front + Vector3.right * 2f, front + Vector3.left * 4f, front + Vector3.right * 4f });
		ExplorerController explorers = island.transform.Find("ExplorerController").GetComponent<ExplorerController>();
		SceneBuilder.Set(explorers, "m_ExplorerLocater", locater);
		explorers.m_ExplorerCave = cave;
		explorers.m_BrokenExplorerCave = broken.GetComponent<ExtendBuildingObject>();
		explorers.m_ExplorerManager = explorer;

		Quiz(b, island, ui);
		EventObjects(b, island);
		// The Funassyi moles that come up while the pear event runs: touched, they drop a pear.
		AnimalController animals = island.transform.Find("AnimalController").GetComponent<AnimalController>();
		animals.m_FunassyiMole = MolePrefab<FunassyiMoleAnimationManager>(b, "FunassyiMole", false);
		animals.m_BigFunassyiMole = MolePrefab<FunassyiMoleAnimationManager>(b, "BigFunassyiMole", true);
		// The moles that come up on the island's empty ground: touched, they drop a flower seed.
		animals.m_Mole = MolePrefab<MoleAnimationManager>(b, "Mole", false);
		animals.m_BigMole = MolePrefab<MoleAnimationManager>(b, "BigMole", true);
		// The crabs that come up out of the sea onto the beach: touched, they turn over (DESTROY_CRAB) and may drop a flower seed. A crab
		// comes up at (-2 (f + 2), f) from the beach's background, f from 20 to 40, and walks 5 to the right: with the background at
		// (28, -46), that is along the shore of the map's first row (its cells at (2c - 60, -c)), columns 25 to 5, from two cells out at
		// sea onto the sand; the seaside (GameCamera.POSITION_SEASIDE) looks at its middle.
		animals.m_BeachBg = b.Obj("BeachBg", island.transform).transform;
		animals.m_BeachBg.position = new Vector3(28f, -46f, 0f);
		animals.m_Crab = CrabPrefab(b, "Crab", false);
		animals.m_BigCrab = CrabPrefab(b, "BigCrab", true);

		// The ship anchors at the seaside (GameCamera.POSITION_SEASIDE looks at it), its hull to the right of where it stands: touching it sets sail.
		GameObject ship = island.transform.Find("Ship").gameObject;
		ship.tag = "NonColorChangGameObject";
		ship.AddComponent<BoxCollider>();
		ship.GetComponent<BoxCollider>().center = new Vector3(3f, 1f, 0f);
		ship.GetComponent<BoxCollider>().size = new Vector3(8f, 5f, 1f);
		ship.AddComponent<Animation>();
		Clips(ship, 2f, "ShipEnterPort", "ShipStartVoyage");
		ship.animation.GetClip("ShipEnterPort").AddEvent(new AnimationEvent { time = 2f, functionName = "OnFinishEnterPort" });
		ship.animation.GetClip("ShipStartVoyage").AddEvent(new AnimationEvent { time = 1f, functionName = "OnReachRelayPointVoyage" });
		ship.animation.GetClip("ShipStartVoyage").AddEvent(new AnimationEvent { time = 2f, functionName = "OnFinishStartVoyage" });

		var dialogs = SceneBuilder.Get<List<GameObject>>(ui.GetComponent<UIController>(), "m_DialogList");
		dialogs.AddRange(Dialogs(b, ui.transform, "ExtendCave"));
		// Its button pays for the rebuilding.
		GameObject extend = ui.transform.Find("DialogExtendCave").gameObject;
		b.Button("ConsumeButton", extend.transform, extend, UI(0f, -150f), new Vector2(200f, 80f));
		// The finds' and the cat food's windows close by their close button once their show is over.
		ExplorerItemDialog finds = ui.transform.Find("DialogExplorerItem").GetComponent<ExplorerItemDialog>();
		finds.m_CloseButton = finds.transform.Find("CloseButton").GetComponent<BoxCollider>();
		NekocanItemDialog nekocan = ui.transform.Find("DialogNekocan").GetComponent<NekocanItemDialog>();
		nekocan.m_CloseButton = nekocan.transform.Find("CloseButton").GetComponent<BoxCollider>();
		Transform can = b.Obj("NekocanBase", nekocan.transform, typeof(Animation)).transform;
		Clips(can.gameObject, 1f, "NekocanAnimation");
		Paths(b, can, "Item/Coin");
	}

	static void ExplorerWired(SceneBuilder b, GameObject island, GameObject ui)
	{
		UIController uic = ui.GetComponent<UIController>();
		// The scoop factory comes with the cave: it is never built, so it has no building cover.
		island.transform.Find("ExplorerLocater/ExplorerCave/SCOOPFACTORY").GetComponent<ProcessingFacilityManager>().m_BuildingCover = null;
		// The cats that rebuild the broken cave are the island's cats.
		SceneBuilder.Set(island.transform.Find("ExplorerLocater/BrokenCave").GetComponent<ExtendBuildingObject>(), "m_GateNyan_Prefab",
			SceneBuilder.Get<GameObject>(island.transform.Find("CatController").GetComponent<CatController>(), "characterPrefab"));
		// The scoops' popup: each scoop an icon to touch, with its count.
		GameObject popup = uic.m_ExplorerPopUp;
		var icons = new List<exSprite>();
		foreach (string scoop in new[] { "EXPLORERSCOOP", "EXPLORERSCOOPGOOD", "EXPLORERSCOOPBEST" }) {
			GameObject icon = b.Obj(scoop, popup.transform, typeof(BoxCollider), typeof(exSprite), typeof(Animation));
			icon.tag = "UIObject";
			icon.GetComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
			Clips(icon, 0.2f, "SelectObjectAnimation", "ReleaseObjectAnimation");
			b.Obj("Count", b.Obj("Counter", icon.transform, typeof(exSpriteBorder)).transform, typeof(TextMesh), typeof(TextMeshHelper));
			icons.Add(icon.GetComponent<exSprite>());
		}
		ExplorerPopUpHelper helper = popup.AddComponent<ExplorerPopUpHelper>();
		helper.m_Icons = icons.ToArray();
		helper.m_Bg = b.Obj("Bg", popup.transform, typeof(exSprite)).GetComponent<exSprite>();

		// The finds' window shows up to eight finds and the rubies the lottery gave; its close button works once the finds are shown.
		ExplorerItemDialog finds = ui.transform.Find("DialogExplorerItem").GetComponent<ExplorerItemDialog>();
		for (int i = 0; i < 8; i++) {
			finds.m_ItemSprites.Add(b.Obj("Item" + i, finds.transform, typeof(exSprite), typeof(ItemIconSprite)).GetComponent<ItemIconSprite>());
			finds.m_ItemCountFonts.Add(b.Obj("Count" + i, finds.transform, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>());
			finds.m_ItemCountBgs.Add(b.Obj("CountBg" + i, finds.transform, typeof(exSpriteBorder)).GetComponent<exSpriteBorder>());
		}
		Clips(finds.gameObject, 1f, "OpenExplorerItemDialog");
		finds.animation.GetClip("OpenExplorerItemDialog").AddEvent(new AnimationEvent { time = 1f, functionName = "FinishEffects" });
		Animate(finds.transform);
		GameObject nekocan = ui.transform.Find("DialogNekocan").gameObject;
		Clips(nekocan, 1f, "OpenNekocanItemDialog", "CloseNekocanItemDialog");
		nekocan.animation.GetClip("OpenNekocanItemDialog").AddEvent(new AnimationEvent { time = 1f, functionName = "FinishEffects" });
	}

	// The point events' board and balloon (which EventController shows while an event runs): touching either sends the explorer points
	// and opens the event news.
	static void EventObjects(SceneBuilder b, GameObject island)
	{
		GameObject board = b.Obj("EventBoard", island.transform, typeof(EventBoard), typeof(Animation));
		board.transform.position = new Vector3(-33f, 0f, -9f);
		Clips(board, 1f, "EventBoardLoop");
		SceneBuilder.Set(board.GetComponent<EventBoard>(), "m_Collider", Touched(b, board, "TapAction"));
		GameObject balloon = b.Obj("EventBalloon", island.transform, typeof(EventBalloon));
		balloon.transform.position = new Vector3(-30f, 2f, -7f);
		SceneBuilder.Set(balloon.GetComponent<EventBalloon>(), "m_Collider", Touched(b, balloon, "TapAction"));
		// Where the balloon floats over the order shop, for each of the shop's levels.
		SceneBuilder.Set(balloon.GetComponent<EventBalloon>(), "m_ShopLevelOffsets", new List<Vector3>(new Vector3[10]));
	}

	// A collider on the island that calls method of target when touched.
	static GameObject Touched(SceneBuilder b, GameObject target, string method)
	{
		GameObject go = b.Obj("Collider", target.transform, typeof(BoxCollider), typeof(ButtonOnGame));
		go.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		SceneBuilder.Set(go.GetComponent<ButtonOnGame>(), "callbackObject", target);
		SceneBuilder.Set(go.GetComponent<ButtonOnGame>(), "method", method);
		go.GetComponent<ButtonOnGame>().touchType = ButtonOnGame.TouchType.Begin;
		return go;
	}

	// The quiz: a window of the house where a question comes now and then, and the panel that asks it with four answers.
	static void Quiz(SceneBuilder b, GameObject island, GameObject ui)
	{
		GameObject panel = b.Obj("QuizPanel", ui.transform, typeof(QuizPanel), typeof(Animation));
		panel.SetActive(false);
		b.Button("CloseButton", panel.transform, panel, UI(300f, 200f), new Vector2(80f, 80f));
		// Its background, behind the answers, closes it once the question is answered.
		b.Button("Bg", panel.transform, panel, UI(0f, 0f) + new Vector3(0f, 0f, 10f), new Vector2(800f, 560f));
		var answers = new QuizSelectButton[4];
		for (int i = 0; i < answers.Length; i++) {
			GameObject answer = b.Button("Select" + i, panel.transform, panel, UI(i % 2 == 0 ? -150f : 150f, i < 2 ? 50f : -100f), new Vector2(250f, 100f)).gameObject;
			answers[i] = answer.AddComponent<QuizSelectButton>();
			SceneBuilder.Set(answers[i], "icon", b.Obj("Icon", answer.transform, typeof(exSprite), typeof(ItemIconSprite)).GetComponent<ItemIconSprite>());
			SceneBuilder.Set(answers[i], "name", b.Obj("Name", answer.transform, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>());
		}
		SceneBuilder.Set(panel.GetComponent<QuizPanel>(), "SelectButton4", answers);
		SceneBuilder.Get<List<GameObject>>(ui.GetComponent<UIController>(), "m_DialogList").Add(panel);
		b.Obj("QuizController", island.transform, typeof(QuizController));
		// The window stands by the house, to the upper right of the first screen.
		GameObject window = b.Obj("QuizWindow", island.transform, typeof(BoxCollider), typeof(QuizWindow));
		window.tag = "GameObject";
		window.transform.position = new Vector3(-24f, -1f, -10f);
		window.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		SceneBuilder.Set(window.GetComponent<QuizWindow>(), "collider", window.GetComponent<BoxCollider>());
	}

	static T MolePrefab<T>(SceneBuilder b, string name, bool big) where T : Component
	{
		GameObject mole = b.Prefab((GameObject)Resources.Load("start/" + name));
		mole.tag = "FieldAnimal";
		mole.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		SceneBuilder.Set(mole.GetComponent<T>(), "m_IsBigAnimal", big);
		mole.GetComponent<ScreenPlace>().m_What = name;
		return mole.GetComponent<T>();
	}

	// A crab holds its sprite (turned over when touched, standing back at its height after) and its shadow, both faded in and out, and the
	// counter of its touches with its clip (the big one's); it drops the moles' flower seed (the wiring's m_FlowerSeedPrefab).
	static CrabAnimationManager CrabPrefab(SceneBuilder b, string name, bool big)
	{
		GameObject go = b.Prefab((GameObject)Resources.Load("start/" + name));
		if (SceneBuilder.Built(go)) return go.GetComponent<CrabAnimationManager>();
		go.tag = "FieldAnimal";
		b.With(go, typeof(BoxCollider), typeof(CrabAnimationManager), typeof(CrabPlace));
		go.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		CrabAnimationManager crab = go.GetComponent<CrabAnimationManager>();
		crab.m_IsBigAnimal = big;
		crab.m_CrabSprite = b.Add<exSprite>("Sprite", go.transform);
		crab.m_CrabSprite.transform.localPosition = new Vector3(0f, big ? 1.1f : 0.27f, 0f);
		crab.m_CrabShadow = b.Add<exSprite>("Shadow", go.transform);
		crab.m_Counter = b.Obj("Counter", go.transform, typeof(TextMesh), typeof(TextMeshHelper), typeof(Animation)).GetComponent<TextMeshHelper>();
		Clips(crab.m_Counter.gameObject, 0.5f, "Counter");
		return crab;
	}

	// The cat food that appears on a friend's island: touched (its tag), it gives what the server draws (DialogNekocan).
	static GameObject CatFoodPrefab()
	{
		GameObject food = (GameObject)Resources.Load("start/CatFood");
		food.tag = "CATFOOD";
		food.GetComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 1f);
		food.GetComponent<CatFood>();
		food.GetComponent<ObjectManager>();
		food.GetComponent<ScreenPlace>().m_What = "cat food";
		return food;
	}

	// The parts of a window that its code plays: each has a clip of a fifth of a second (the art is not here).
	static void Animate(Transform window)
	{
		foreach (Transform part in window.GetComponentsInChildren<Transform>(true)) {
			if (part == window || part.GetComponents<Collider>().Length > 0 || part.GetComponents<Animation>().Length > 0) continue;
			part.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = part.name, length = 0.2f };
		}
	}
}
