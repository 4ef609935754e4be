// The core of the game scene: the cats, the butterfly, the experience gauge, the tutorial and the debug menu.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// The speeches of the tutorial's cats (TutorialController's prefabs), one layout each.
	static readonly string[] Speeches = { "m_SpeechCat", "m_SpeechNoBgCat", "m_SpeechAkindoCat", "m_SpeechVisitorCat", "m_SpeechSailorCat",
		"m_SpeechSailorCatNoImg", "m_SpeechFunassyi" };
	// The tutorial's lines (Resources/Tutorial/<Line>), each a TutorialLine on the controller's object; "Line:friend" runs on a friend's
	// island too (TutorialLine.IsEnableInFriendIsland).
	const string TutorialLines = "MainLine AnimalLine BeeLine RubyLine BananaLine IslandLine FlowerLine ExplorerLine FriendLine:friend OrderLine LetsFishing "
		+ "FishingLostBait FishingRepairRod FishingCreateBait FishingEquipRod FishingBuyRod FishingBuyBambooRod FishingOrder FishingGoldenFish Funassyi";

	// The tutorial: its controller's lines of steps (TutorialLines), the cats' speeches, the explaining window with its
	// close button, the dark background, the guiding hand and arrows; the prefabs lie under an inactive holder, out of the running scene.
	static void Core(SceneBuilder b, GameObject island, GameObject ui)
	{
		TutorialController tc = b.Root("Managers").transform.Find("TutorialController").GetComponent<TutorialController>();
		// The tutorial starts its line once the game has loaded the save that holds its progress (the project's script execution order).
		Engine.ExecutionOrder[typeof(TutorialController)] = 100;
		// The tutorial's speeches and window are in the interface, where the controller stands, in front of the windows (DialogManager stacks them from z -600; a speech over the
		// order window takes the tap that puts it away).
		tc.transform.position = UIOrigin + new Vector3(0f, 0f, -900f);
		tc.m_UICamera = b.Root("UICamera").GetComponent<Camera>();
		tc.m_ShopButton = ui.transform.Find("SHOP")?.gameObject;
		tc.m_OrderLineButton = ui.transform.Find("OrderLine").gameObject;
		// The order list's button (UIController.Open: DialogOrderLine), at the bottom right, shown once the tutorial unlocks it.
		tc.m_OrderLineButton.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
		tc.m_OrderLineButton.tag = "Button";
		tc.m_OrderLineButton.transform.position = UI(400f, -220f);
		ButtonManager orderLine = tc.m_OrderLineButton.AddComponent<ButtonManager>();
		orderLine.CallBackClass = ui;
		orderLine.MethodToEnded = "Open";
		// The order shop's mat, where the first visitor stands at the counter (ShopLineManager's m_VisitorPosition[0]): the order form's step
		// waits for a visitor on it.
		ShopLineManager shopLine = b.Root("Managers").transform.Find("ShopLineManager").GetComponent<ShopLineManager>();
		shopLine.m_Mat = b.Obj("Mat", shopLine.transform).transform;
		shopLine.m_Mat.localPosition = new Vector3(-23f, -9f, -19f);
		// The first play's placing of bought fields and buildings on their preset places (SaveDataManager inits it, its Awake keeps it).
		b.Obj("ForceDispositionManager", tc.transform.parent, typeof(ForceDispositionManager));

		GameObject prefabs = new GameObject("TutorialPrefabs");
		prefabs.SetActive(false);
		b.Prefab(prefabs);
		// The stand-in has no shader to make a material from: the speeches' atlas material is a blank one.
		Material atlas = (Material)Activator.CreateInstance(typeof(Material), true);
		foreach (string field in Speeches) {
			GameObject speech = b.Obj(field.Substring(2), prefabs.transform, typeof(SpeechManager));
			SpeechManager sm = speech.GetComponent<SpeechManager>();
			sm.m_SpeechBg = b.Obj("SpeechBg", speech.transform);
			sm.m_SpeechTextMesh = b.Obj("SpeechText", sm.m_SpeechBg.transform, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>();
			sm.m_NextButton = b.Obj("NextButton", speech.transform);
			sm.m_ShopOrderAtlasMat = atlas;
			// A tap anywhere on the screen goes on with the speech.
			ButtonManager next = b.Button("ColliderBox", speech.transform, speech, Vector3.zero, new Vector2(960f, 640f));
			next.m_SoundType = ButtonManager.SoundType.NONE;
			SceneBuilder.Set(tc, field, speech);
		}
		GameObject arrow = b.Obj("Arrow", prefabs.transform);
		b.Obj("Image", arrow.transform, typeof(MeshRenderer), typeof(TutorialArrowObject));
		foreach (string name in TutorialLines.Split(' ')) {
			TutorialLine line = tc.gameObject.AddComponent<TutorialLine>();
			line.tutorialList = Resources.Load<TutorialList>("Tutorial/" + name.Split(':')[0]);
			line.IsEnableInFriendIsland = name.EndsWith(":friend");
			SceneBuilder.Set(line, "uiArrowPrefab", arrow);
			SceneBuilder.Set(line, "gameArrowPrefab", arrow);
		}

		// The window that explains a step, closed by its button once the step's demonstration has played.
		GameObject paper = b.Obj("TutorialPaper", ui.transform, typeof(exSpriteBorder), typeof(TutorialBackGround), typeof(Animation));
		paper.transform.localPosition = new Vector3(0f, 0f, -20f);
		tc.m_BgPaper = paper.GetComponent<exSpriteBorder>();
		tc.m_TutoDialogTitle = b.Obj("Title", b.Obj("TitleBg", paper.transform).transform, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>();
		tc.m_TutoDialogComment = b.Obj("CommentText", paper.transform, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>();
		ButtonManager close = b.Button("CloseButton", paper.transform, paper, UI(300f, 200f), new Vector2(80f, 80f));
		close.gameObject.AddComponent<Animation>();
		tc.m_CloseButton = close.gameObject.AddComponent<exSprite>();
		paper.GetComponent<TutorialBackGround>().m_CloseButton = close.gameObject;
		tc.m_BgBlack = b.Obj("TutorialBlack", ui.transform, typeof(TutorialBlackBackGround)).GetComponent<TutorialBlackBackGround>();
		tc.m_BgBlack.m_BackGround = tc.m_BgBlack.gameObject.AddComponent<exSprite>();
		tc.m_BgBlack.gameObject.SetActive(false);

		// A step's demonstration (m_animeXPrefab) holds its TutorialAnime_X, whose clip Tutorial_X lasts three seconds.
		foreach (System.Reflection.FieldInfo f in typeof(TutorialController).GetFields()) {
			Type anime = typeof(TutorialController).Assembly.GetType("TutorialAnime_" + f.Name.Replace("m_anime", "").Replace("Prefab", ""));
			if (!f.Name.StartsWith("m_anime") || anime == null) continue;
			GameObject demo = b.Obj(f.Name.Substring(2), prefabs.transform, anime, typeof(Animation));
			demo.GetComponent<Animation>().clip = new AnimationClip { name = "Tutorial_" + anime.Name.Substring("TutorialAnime_".Length), length = 3f };
			f.SetValue(tc, demo);
		}
		// The main line's windows show a still picture: blank art.
		foreach (string picture in new[] { "m_twiceCropPrefab", "m_bakeryPrefab", "m_orderFormPrefab" })
			SceneBuilder.Set(tc, picture, b.Obj(picture.Substring(2), prefabs.transform));
		TutorialFishing(b, ui);
		TutorialOtherLines(b, tc, prefabs, atlas, ui);
		MoveDemo(b, tc.m_animeAddDecoPartsPrefab);
		s_BalloonCat = BalloonCat(b, prefabs.transform);
	}

	// The fishing tutorials' arrows find the bait popup's bait by its path under the popup's size holder (Tutorial_LetsFishing.WAIT_TAP_BAIT),
	// and a facility's goods as Button_0, Button_1, ... of the facility popup's front page (TutorialUtility.GetFacilityItem), the name that
	// the popup's ButtonPressed tells the tutorial (Tutorial_FishingLostBait.WAIT_TAP_BUTTON_0).
	static void TutorialFishing(SceneBuilder b, GameObject ui)
	{
		Transform popup = ui.transform.Find("FishingPopUp");
		popup.Find("FISHBAIT1").parent = popup.Find("SizeLocater");
		ProcessingFacilityUI2 facility = SceneBuilder.Get<GameObject>(ui.GetComponent<UIController>(), "m_FacilityPopUp").GetComponent<ProcessingFacilityUI2>();
		facility.m_FrontPage = b.Obj("FrontPage", facility.transform);
		for (int i = 0; i < facility.m_MenuItemButton.Length; i++) {
			facility.m_MenuItemButton[i].name = "Button_" + i;
			facility.m_MenuItemButton[i].transform.parent = facility.m_FrontPage.transform;
		}
	}

	// The other lines' steps: the meteorite that falls on the cliff top (FallOfMeteorite, the camera's map 1248) and leaves a rock there,
	// the materials whose pictures the bee, egg and fireworks steps change (TutorialController.UpdateResource), and the islands' map's
	// recommended and connect buttons where the controller finds them for the arrows of InIslandMap (they keep their places).
	static void TutorialOtherLines(SceneBuilder b, TutorialController tc, GameObject prefabs, Material atlas, GameObject ui)
	{
		Transform map = ui.transform.Find("DialogMoveFriendIsland");
		Paths(b, map, "CenterTopAnchor/Title/Buttons", "LeftBottomAnchor");
		map.Find("RecommendButton").parent = map.Find("CenterTopAnchor/Title/Buttons");
		map.Find("ConnectButton").parent = map.Find("LeftBottomAnchor");
		GameObject meteorite = b.Obj("Meteorite", prefabs.transform, typeof(TutorialMeteorite));
		TutorialMeteorite met = meteorite.GetComponent<TutorialMeteorite>();
		SceneBuilder.Set(met, "m_GusParticle", b.Obj("GusParticle", meteorite.transform, typeof(ParticleEmitter)).GetComponent<ParticleEmitter>());
		SceneBuilder.Set(met, "m_CenterParticle", b.Obj("CenterParticle", meteorite.transform, typeof(ParticleEmitter)).GetComponent<ParticleEmitter>());
		SceneBuilder.Set(met, "m_SmokeParticle", b.Obj("Smoke", prefabs.transform));
		SceneBuilder.Set(met, "m_RockMapIDs", new[] { 1248 });
		SceneBuilder.Set(met, "m_SmokeMapIDs", new[] { 1248 });
		SceneBuilder.Set(met, "m_ToStarTime", 2f);
		SceneBuilder.Set(met, "m_WaitSmokeTime", 1f);
		tc.m_animeMeteorite = meteorite;
		// The feeding's demonstration: the player's wheat counter, the popup's and the wheat's icons, and five hens, the first fed, each
		// with its hungry and waiting clips.
		TutorialAnime_Feedstuff feed = tc.m_animeFeedstuffPrefab.GetComponent<TutorialAnime_Feedstuff>();
		feed.chickens = new exSpriteAnimation[5];
		for (int i = 0; i < feed.chickens.Length; i++) {
			feed.chickens[i] = b.Obj("Chicken" + i, feed.transform, typeof(exSprite), typeof(exSpriteAnimation)).GetComponent<exSpriteAnimation>();
			foreach (string clip in new[] { "chicken_hungry", "chicken_wait" }) {
				exSpriteAnimClip anime = new exSpriteAnimClip { name = clip };
				anime.frameInfos.Add(new ex2D.exFrameInfo { length = 0.2f });
				feed.chickens[i].animations.Add(anime);
			}
		}
		feed.wheatIcon = b.Obj("WheatIcon", feed.transform);
		feed.popupIcon = b.Obj("PopupIcon", feed.transform);
		feed.counter1 = b.Obj("Counter1", feed.transform, typeof(TextMesh)).GetComponent<TextMesh>();
		feed.counter2 = b.Obj("Counter2", feed.transform, typeof(TextMesh)).GetComponent<TextMesh>();
		tc.m_HachimtsuKanseiMaterial = tc.m_HachimtsuKanseiMaterial ?? atlas;
		tc.m_TamagoKanseiMaterial = tc.m_TamagoKanseiMaterial ?? atlas;
		tc.m_HanabiTutorialMaterial = tc.m_HanabiTutorialMaterial ?? atlas;
	}

	// The island name's and the SHOP's windows wake with the scene: the tutorial adds its callbacks to the lists that
	// UpdateIslandNameDialog.Awake makes before it first opens the window (InputIslandName), and looks for an item on the SHOP's shelves
	// (ShopDialog.sInstance) before the player opens it (LetsFlower).
	static void CoreAwake(GameObject ui)
	{
		foreach (string name in new[] { "DialogIslandName", "DialogSHOP" }) {
			GameObject window = ui.transform.Find(name).gameObject;
			window.SetActive(true);
			window.SetActive(false);
		}
	}

	// The cat bought at the SHOP comes down under balloons (GameController.NyankoPurchase): the balloon, its cat and shadow sprites and
	// its balloons (under "Cat/BalloonList"), which burst when it lands or is tapped.
	static GameObject s_BalloonCat;

	static GameObject BalloonCat(SceneBuilder b, Transform prefabs)
	{
		GameObject balloon = b.Obj("CatBalloon", prefabs, typeof(CatBalloonAnimationManager));
		CatBalloonAnimationManager manager = balloon.GetComponent<CatBalloonAnimationManager>();
		manager.m_CatSprite = b.Obj("Cat", balloon.transform, typeof(exSprite)).GetComponent<exSprite>();
		manager.m_Shadow = b.Obj("Shadow", balloon.transform, typeof(exSprite)).GetComponent<exSprite>();
		GameObject one = b.Obj("Balloon", b.Obj("BalloonList", manager.m_CatSprite.transform).transform, typeof(BalloonAnimationManager));
		one.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		one.GetComponent<BalloonAnimationManager>().m_CatBalloonManager = manager;
		return balloon;
	}

	// The moving's demonstration (SettingMoveObject's window): a part dragged by a hand past a rock, and the move-assist's buttons and
	// arrows, which open with their "OpenPopUp" clip.
	static void MoveDemo(SceneBuilder b, GameObject demo)
	{
		TutorialAnime_AddDecoParts anime = demo.GetComponent<TutorialAnime_AddDecoParts>();
		foreach (string part in new[] { "assistButtons", "assistArrows" }) {
			GameObject ui = b.Obj(part, demo.transform, typeof(Animation));
			Clips(ui, 0.3f, "OpenPopUp");
			SceneBuilder.Set(anime, part, ui.transform);
		}
		GameObject deco = b.Obj("decoparts", demo.transform, typeof(exSprite));
		SceneBuilder.Set(anime, "decoparts", deco.transform);
		SceneBuilder.Set(anime, "decopartsSprite", deco.GetComponent<exSprite>());
		SceneBuilder.Set(anime, "hand", b.Obj("hand", demo.transform).transform);
		SceneBuilder.Set(anime, "rock", b.Obj("rock", demo.transform).transform);
	}

	// The butterfly that appears on the island is a prefab: it flies between twelve points.
	static void Butterfly(SceneBuilder b, GameObject island)
	{
		ButterflyAnimationManager butterfly = (ButterflyAnimationManager)Resources.Load("start/Butterfly", typeof(ButterflyAnimationManager));
		var points = new List<Transform>();
		for (int i = 0; i < 12; i++) points.Add(b.Obj("Point" + i, butterfly.transform).transform);
		SceneBuilder.Set(butterfly, "m_EntryPoints", points);
		SceneBuilder.Set(butterfly, "m_TurnPoints", points);
		SceneBuilder.Set(butterfly, "m_WingColorSamples", new List<Color> { Color.white });
		// It flies as its Sprite (the base that the tutorial's arrow follows), and is touched by its own collider (FieldAnimal).
		SceneBuilder.Set(butterfly, "m_BaseTransform", butterfly.transform.Find("Sprite") ?? b.Obj("Sprite", butterfly.transform).transform);
		butterfly.tag = "FieldAnimal";
		butterfly.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 1f);
		SceneBuilder.Set(butterfly, "m_Collider", butterfly.GetComponent<BoxCollider>());
		butterfly.GetComponent<ScreenPlace>().m_What = "butterfly";
		AnimalController animals = island.transform.Find("AnimalController").GetComponent<AnimalController>();
		animals.m_Butterfly = butterfly;
		// It comes over one of the island's flower beds, which stand in GameController's box.
		animals.m_FlowerBedBox = island.transform.Find("FlowerBedBox");
	}

	// The cats' sprite animations are art that is not here: each clip that a cat plays (CharacterAnimeManager's names) lasts a fifth of a second.
	static void CatClips(GameObject cat)
	{
		exSpriteAnimation anime = cat.GetComponent<exSpriteAnimation>();
		var names = (Dictionary<CharaAnime, string[]>)typeof(CharacterAnimeManager)
			.GetField("anime2names", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		foreach (string[] pair in names.Values)
			foreach (string name in pair) {
				exSpriteAnimClip clip = new exSpriteAnimClip { name = name };
				clip.frameInfos.Add(new ex2D.exFrameInfo { length = 0.2f });
				anime.animations.Add(clip);
			}
	}

	static void CoreWired(SceneBuilder b, GameObject island, GameObject ui)
	{
		b.Root("GameController").GetComponent<GameController>().m_BalloonCat = s_BalloonCat;
		GameObject cat = SceneBuilder.Get<GameObject>(island.transform.Find("CatController").GetComponent<CatController>(), "characterPrefab");
		CatClips(cat);
		// A cat is touched as TouchController checks it: tagged Chara, with a collider of its size.
		cat.tag = "Chara";
		cat.GetComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1f);
		// Its shadow stays on the ground when it jumps.
		Paths(b, cat.transform, "Shadow");
		UIController uic = ui.GetComponent<UIController>();
		PopupPaths(b, uic, "m_ExperienceGauge:Experience:FriendIslandBG/FriendName");
		// The level-up window (the debug menu's levels open it) shows the unlocked animal's picture.
		Paths(b, ui.transform, "DialogLevelUp/AnimalBox/MainItem");
		// The shop's icon holds a badge of each kind (UIController.BadgeType: a level-up's unlocked items, the events' parts; the tutorial's
		// arrow points at their parent).
		if (uic.m_ShopBadges.Length == 0) {
			Transform shop = ui.transform.Find("SHOP") ?? ui.transform;
			uic.m_ShopBadges = new UIController.BadgeContainer[Enum.GetNames(typeof(UIController.BadgeType)).Length];
			for (int i = 0; i < uic.m_ShopBadges.Length; i++) {
				GameObject badge = b.Obj("Badge" + (UIController.BadgeType)i, shop, typeof(exSprite));
				badge.GetComponent<exSprite>().width = badge.GetComponent<exSprite>().height = 40f;
				TextMeshHelper text = b.Obj("Text", badge.transform, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>();
				b.Wire(text, text.transform, 1);
				uic.m_ShopBadges[i] = new UIController.BadgeContainer { badge = badge.GetComponent<exSprite>(), text = text };
				badge.SetActive(false);
			}
		}
	}
}
