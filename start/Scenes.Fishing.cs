// The fishing part of the game scene: the fishing point and its broken one, the rod box, the bait, the fight, the result,
// the fish dictionary and the shop's fishing counter.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static void Fishing(SceneBuilder b, GameObject island, GameObject ui)
	{
		GameObject locater = b.Obj("FishingPointLocater", island.transform);
		// The fishing point stands at the sea to the left of the fields.
		locater.transform.position = new Vector3(-37f, -8f, -17f);
		GameObject point = b.Obj("FishingPoint", locater.transform, typeof(FishingPoint));
		FishingPoint fishing = point.GetComponent<FishingPoint>();
		// The cat comes to the grid beside the point and walks to the water's edge, its back to the sea on the left.
		fishing.EntryGrid = 70;
		fishing.Routes = new[] { new Vector3(1f, 0f, 0f) };
		b.Obj("Signboard", point.transform, typeof(SignboardController));
		// The things of the point that a touch sends to it: the bait bucket opens the bait popup, the sea takes the float where it is
		// touched, the rod box opens the rod dialog, the book the fish dictionary.
		SceneBuilder.Set(fishing, "bucket", Touched(b, point, "Bucket", new Vector3(2f, -1f, 0f), new Vector2(2f, 2f), "TapBucket"));
		b.Obj("image", point.transform.Find("Bucket"));
		Touched(b, point, "SeaCollider", new Vector3(-6f, -1f, 0f), new Vector2(8f, 6f), "TapSea");
		GameObject rodBox = Touched(b, point, "RodBox", new Vector3(4f, 0f, 0f), new Vector2(2f, 2f), "PushRodBox", typeof(FishingRodBox));
		SceneBuilder.Set(rodBox.GetComponent<ButtonOnGame>(), "callbackObject", rodBox);
		rodBox.GetComponent<FishingRodBox>().ExtendGoPath = new[] { new Vector3(-1f, -1f, 0f) };
		SceneBuilder.Set(fishing, "rodBox", rodBox);
		Touched(b, point, "FishDictionary", new Vector3(4f, 2f, 0f), new Vector2(2f, 2f), "TapBook", typeof(FishDictionaryObject));
		// The bait factory beside the point, a facility touched as the island's are.
		GameObject factory = b.Obj("FISHBAITFACTORY", point.transform, typeof(BoxCollider), typeof(ProcessingFacilityManager), typeof(ObjectManager));
		factory.tag = "GameObject";
		factory.transform.localPosition = new Vector3(6f, 1f, 0f);
		factory.GetComponent<BoxCollider>().size = new Vector3(3f, 2f, 1f);
		factory.GetComponent<ProcessingFacilityManager>().m_ProcessingFacilityId = 16;
		factory.GetComponent<ProcessingFacilityManager>().m_GetItem = GetItemEffect(b);
		// The goods made, shown when done: hidden, and below a holder (the restore shows the facility's own children).
		Transform made = b.Obj("CompletionItems", factory.transform).transform;
		for (int i = 0; i < 9; i++) {
			factory.GetComponent<ProcessingFacilityManager>().m_CompletionItem[i] = b.Add<exSprite>("CompletionItem" + i, made);
			made.GetChild(i).gameObject.SetActive(false);
		}

		// The float: its ring, where the fish notice it, a trigger as in the float prefab, deep as the fish swim at z = y + 100.
		GameObject fishingFloat = b.Obj("Float", point.transform, typeof(BoxCollider), typeof(Float));
		fishingFloat.GetComponent<BoxCollider>().isTrigger = true;
		fishingFloat.GetComponent<BoxCollider>().size = new Vector3(10f, 10f, 1000f);
		Paths(b, fishingFloat.transform, "image", "water");
		fishingFloat.GetComponent<Float>().floatList = new Float.FloatImage[0];
		SceneBuilder.Set(fishingFloat.GetComponent<Float>(), "throwSpeed", 10f);
		SceneBuilder.Set(fishingFloat.GetComponent<Float>(), "littleRipple", Resources.Load("start/littleRipple"));
		SceneBuilder.Set(fishing, "fishingFloat", fishingFloat.GetComponent<Float>());
		fishingFloat.SetActive(false);
		SceneBuilder.Set(fishing, "fightController", b.Add<FightController>("FightController", point.transform));
		FishManager fishes = b.Add<FishManager>("FishManager", point.transform);
		fishes.gameObject.AddComponent<FishPath>().Points = new[] { new Vector3(-7f, -1f, 0f), new Vector3(-5f, -2f, 0f) };
		SceneBuilder.Set(fishes, "point", fishing);
		SceneBuilder.Set(fishing, "fishManager", fishes);
		GameObject returnButton = b.Obj("ReturnButton", point.transform, typeof(Animation));
		Clips(returnButton, 0.2f, "OpenButton");
		SceneBuilder.Set(fishing, "returnButton", returnButton);
		FishingPrefabs(b, fishing, fishes);

		// Until it is rebuilt, the broken fishing point stands there instead: touching it calls its OnTap. Builder cats rebuild it.
		GameObject broken = Touched(b, locater, "BrokenFishingPoint", Vector3.zero, new Vector2(2f, 2f), "OnTap", typeof(ExtendBuildingObject), typeof(BrokenFishingObject));
		SceneBuilder.Set(broken.GetComponent<ButtonOnGame>(), "callbackObject", broken);
		ExtendBuildingObject rebuild = broken.GetComponent<ExtendBuildingObject>();
		SceneBuilder.Set(rebuild, "m_Price", 10000);
		SceneBuilder.Set(rebuild, "m_BuildTime", 60);
		SceneBuilder.Set(rebuild, "m_UseRubyTextKey", "USE_RUBY_TEXT_FISHINGPOINT");
		SceneBuilder.Set(rebuild, "m_ToCheckPoints", new[] { new Vector3(-44f, -5f, 0f) });
		SceneBuilder.Set(rebuild, "m_WorkPoints", new[] { new Vector3(-38f, -7f, 0f), new Vector3(-36f, -7f, 0f), new Vector3(-38f, -9f, 0f), new Vector3(-36f, -9f, 0f) });
		SceneBuilder.Set(rebuild, "m_BackCheckPoints", new[] { new Vector3(-44f, -5f, 0f), new Vector3(-67f, -3f, 0f) });

		FishingUI(b, ui);
		// The rebuild's dialog: its button that starts the rebuild.
		Transform extend = ui.transform.Find("DialogBuildingExtend");
		b.Button("ConsumeButton", extend, extend.gameObject, UI(0f, -150f), new Vector2(200f, 70f));
	}

	// A thing of the fishing point that a touch sends method to the point: the sea on press, with the point touched; the others when the touch
	// ends, as the island's objects, so that the end of the touch does not close the popup they open.
	static GameObject Touched(SceneBuilder b, GameObject point, string name, Vector3 at, Vector2 size, string method, params Type[] more)
	{
		var types = new List<Type> { typeof(BoxCollider), typeof(ButtonOnGame) };
		types.AddRange(more);
		GameObject go = b.Obj(name, point.transform, types.ToArray());
		go.transform.localPosition = at;
		go.GetComponent<BoxCollider>().size = new Vector3(size.x, size.y, 1f);
		ButtonOnGame button = go.GetComponent<ButtonOnGame>();
		SceneBuilder.Set(button, "callbackObject", point);
		SceneBuilder.Set(button, "method", method);
		button.touchType = name == "SeaCollider" ? ButtonOnGame.TouchType.Begin : ButtonOnGame.TouchType.Ended;
		if (button.touchType == ButtonOnGame.TouchType.Ended) go.tag = "NonColorChangGameObject";
		return go;
	}

	// The point's prefabs: the fish the bait brings, the hit circle of the fight and its star, kept in a holder that is not woken.
	static void FishingPrefabs(SceneBuilder b, FishingPoint point, FishManager fishes)
	{
		GameObject holder = new GameObject("FishingPrefabs");
		holder.SetActive(false);
		// The fish: its shadow with its bones (the head, where the float is noticed, and the line's point), body, ripple, name plate and movers.
		GameObject fish = b.Obj("Fish", holder.transform);
		GameObject shadow = b.Obj("Shadow", fish.transform, typeof(MeshFilter), typeof(FishShadowAnimeSprite), typeof(FishShadow));
		SceneBuilder.Set(shadow.GetComponent<FishShadowAnimeSprite>(), "atlas", Atlas("shadow"));
		SceneBuilder.Set(shadow.GetComponent<FishShadowAnimeSprite>(), "textureName", "shadow");
		SceneBuilder.Set(shadow.GetComponent<FishShadowAnimeSprite>(), "widthPartition", 1);
		SceneBuilder.Set(shadow.GetComponent<FishShadowAnimeSprite>(), "heightPartition", 4);
		b.Obj("Body", fish.transform, typeof(exSprite));
		GameObject ripple = b.Obj("Ripple", fish.transform, typeof(ParticleEmitter));
		GameObject icon = b.Obj("UIGetItem", fish.transform, typeof(exSprite), typeof(ItemIconSprite));
		icon.SetActive(false);
		Paths(b, icon.transform, "UIGetItemOption", "BackLight", "Particle");
		b.Obj("NamePlate", fish.transform, typeof(TextMesh), typeof(TextMeshHelper));
		fish.AddComponent<FishMover2>();
		FishMover7 fight = fish.AddComponent<FishMover7>();
		SceneBuilder.Set(fight, "rippleParticle", ripple.GetComponent<ParticleEmitter>());
		fight.enabled = false;
		FishMover5 bite = fish.AddComponent<FishMover5>();
		SceneBuilder.Set(bite, "discoveryRadius", 100f);
		bite.enabled = false;
		// The fish faces up, as FishMover2 moves it.
		SceneBuilder.Set(fish.AddComponent<LookToFront>(), "baseDirection", Vector2.up);
		Fish f = fish.AddComponent<Fish>();
		SceneBuilder.Set(f, "body", fish.transform.Find("Body").GetComponent<exSprite>());
		SceneBuilder.Set(f, "shadow", shadow.GetComponent<FishShadow>());
		SceneBuilder.Set(f, "jump", fish.AddComponent<FishJump>());
		SceneBuilder.Set(f, "shake", fish.AddComponent<FishShake>());
		SceneBuilder.Set(f, "ripple", ripple);
		SceneBuilder.Set(f, "anchorDefines", new Fish.AnchorDef[0]);
		SceneBuilder.Set(fishes, "fishPrefab", fish);

		// The hit circle: its rings, the star points in it, and the star that flies to the gauge.
		GameObject circle = b.Obj("FishingCircle", holder.transform, typeof(FishingCircleController));
		GameObject rings = b.Obj("CircleList", circle.transform, typeof(Animation));
		Clips(rings, 0.5f, "FishingCircle_Default", "FishingCircle_Hit_Mid", "FishingCircle_Hit_High");
		Paths(b, rings.transform, "Ring0", "Ring1", "Ring2");
		b.Obj("HitParticle", circle.transform, typeof(ParticleEmitter));
		b.Obj("Circle", circle.transform);
		GameObject points = b.Obj("Points", circle.transform);
		Paths(b, points.transform, "Point0", "Point1", "Point2");
		GameObject star = b.Obj("Star", holder.transform, typeof(PointAnimation));
		b.Obj("StarParticle", star.transform, typeof(ParticleEmitter));
		b.Obj("Point", star.transform, typeof(exSprite));
		FishingCircleController controller = circle.GetComponent<FishingCircleController>();
		SceneBuilder.Set(controller, "Points", points.transform);
		SceneBuilder.Set(controller, "PointObject", star.GetComponent<PointAnimation>());
		Type difficult = typeof(FishingCircleController).GetNestedType("FishDifficult", System.Reflection.BindingFlags.NonPublic);
		Array difficults = Array.CreateInstance(difficult, 1);
		difficults.SetValue(Activator.CreateInstance(difficult, true), 0);
		SceneBuilder.Set(controller, "difficults", difficults);
		controller.extendPointArea = new Vector3[0];
		SceneBuilder.Set(point, "fishingCircle", controller);
		SceneBuilder.Set(point, "linePrefab", Resources.Load("start/FishingLine"));
		b.Prefab(holder);
	}

	// An atlas with the one element of the art that a mesh is cut from.
	static exAtlas Atlas(string name)
	{
		exAtlas atlas = new exAtlas();
		atlas.elements.Add(new exAtlas.Element { name = name, coords = new Rect(0f, 0f, 1f, 1f) });
		return atlas;
	}

	// The fishing parts of the interface: the bait popup, the fight's gauge and experience, the result, the rod dialog.
	static void FishingUI(SceneBuilder b, GameObject ui)
	{
		Paths(b, ui.transform, "UIFishingFight/FishGauge/CatIcon", "UIFishingFight/FishGauge/MeterInner",
			"UIFishingFight/FishGauge/FishIcon", "UIFishingFight/FishingExp/FishIcon", "UIFishingResult/PhotoContents/Photo/Fish",
			"UIFishingResult/PhotoContents/New", "UIFishingResult/PhotoContents/Get", "UIFishingResult/DetailContents/FishName", "UIFishingResult/DetailContents/Stars",
			"UIFishingResult/Bg", "UIFishingResult/RareLight", "UIFishingResult/RecordSizeBaseText/RecordSizeText", "ShutterEntryPoint");
		for (int i = 1; i <= 3; i++) {
			Paths(b, ui.transform.Find("UIFishingResult"), "Achieve_" + i + "/AnimIcon", "AchieveDetail_" + i + "/Light",
				"AchieveDetail_" + i + "/ClearText", "AchieveDetail_" + i + "/ClearText_us", "AchieveDetail_" + i + "/AchieveText");
			Paths(b, ui.transform.Find("UIFishingResult/DetailContents/Stars"), "star_" + (i - 1), "star_" + (i + 2));
		}
		Transform result = ui.transform.Find("UIFishingResult");
		b.Button("CloseButton", result, result.gameObject, UI(200f, -250f), new Vector2(80f, 80f));
		result.gameObject.SetActive(false);
		Transform fight = ui.transform.Find("UIFishingFight");
		b.Button("CloseButton", fight, fight.gameObject, UI(-400f, 250f), new Vector2(80f, 80f));
		SceneBuilder.Set(fight.GetComponent<FishingFightUI>(), "closeButton", fight.Find("CloseButton").gameObject);
		fight.gameObject.SetActive(false);
		// The fishing collider covers the screen in front of the fight: each tap on it is a tap of the fight.
		Transform collider = ui.transform.Find("FishingCollider");
		collider.tag = "Button";
		collider.gameObject.AddComponent<BoxCollider>().size = new Vector3(960f, 640f, 1f);
		collider.position = UI(0f, 0f) + new Vector3(0f, 0f, 100f);
		collider.gameObject.SetActive(false);

		// The bait popup: its one bait, the icon a button that sends TapStart and TapEnd to the popup, its count on a border.
		Transform popup = ui.transform.Find("FishingPopUp");
		Clips(popup.gameObject, 0.2f, "OpenPopUp");
		Paths(b, popup, "SizeLocater/Bg");
		ButtonManager bait = b.Button("FISHBAIT1", popup, popup.gameObject, UI(0f, 0f), new Vector2(100f, 100f));
		bait.MethodToInvoke = "TapStart";
		bait.MethodToEnded = "TapEnd";
		Paths(b, bait.transform, "CountBg/Count");
		Type baitType = typeof(FishingPopup).GetNestedType("BaitObject", System.Reflection.BindingFlags.NonPublic);
		object baitObject = Activator.CreateInstance(baitType, true);
		SceneBuilder.Set(baitObject, "icon", bait.gameObject);
		SceneBuilder.Set(baitObject, "count", bait.transform.Find("CountBg/Count").gameObject.AddComponent<TextMeshHelper>());
		Array baits = Array.CreateInstance(baitType, 1);
		baits.SetValue(baitObject, 0);
		SceneBuilder.Set(popup.GetComponent<FishingPopup>(), "m_BaitObjects", baits);
		SceneBuilder.Set(popup.GetComponent<FishingPopup>(), "m_Icons", new[] { new FishingPopup.IconList {
			m_Styles = new[] { new FishingPopup.IconStyle { position = new Vector3(0f, 60f, -1f), scale = Vector3.one } }, m_BgScale = Vector2.one } });
		popup.gameObject.SetActive(false);

		// The rod dialog: a button a rod (FacilityButton, placed by the count shown), its pages, and the rod's details that open by scaling
		// (the stand-in clip leaves them at their end scale), with its equip, repair and ruby buttons.
		GameObject rods = b.Obj("FishingRodPopUp", ui.transform, typeof(FishingRodDialog));
		Transform menu = b.Obj("Menu", rods.transform, typeof(Animation)).transform;
		Clips(menu.gameObject, 0.2f, "OpenPopUp");
		Transform page = b.Obj("FrontPage", menu).transform;
		for (int i = 0; i < 4; i++) {
			ButtonManager rod = b.Button("Button_" + i, page, rods, UI(0f, 215f), new Vector2(110f, 140f));
			rod.MethodToInvoke = "ButtonPressed";
			rod.gameObject.AddComponent<exSpriteBorder>();
			rod.gameObject.AddComponent<Animation>();
			Clips(rod.gameObject, 0.2f, "ButtonSelect", "ButtonUnSelect");
			rod.gameObject.AddComponent<FacilityButton>();
			Paths(b, rod.transform, "Check", "Batsu", "Bg", "New", "Item");
			Clips(rod.transform.Find("Check").gameObject, 0.2f, "OpenPopUp");
		}
		b.Button("DegPage", menu, rods, UI(-330f, 215f), new Vector2(60f, 80f));
		b.Button("AddPage", menu, rods, UI(330f, 215f), new Vector2(60f, 80f));
		Transform info = b.Obj("Info", rods.transform, typeof(Animation)).transform;
		info.GetComponent<Animation>().AddClip(new AnimationClip { name = "OpenDialog", length = 0.2f, endScale = Vector3.one }, "OpenDialog");
		info.GetComponent<Animation>().AddClip(new AnimationClip { name = "CloseDialog", length = 0.2f, endScale = new Vector3(0f, 0f, 1f) }, "CloseDialog");
		b.Button("EquipButton", info, rods, UI(0f, -150f), new Vector2(200f, 70f));
		b.Button("RepairButton", info, rods, UI(0f, -150f), new Vector2(200f, 70f));
		Transform meter = b.Obj("TimeMeter", info).transform;
		b.Button("ShortTimeBtn", meter, rods, UI(150f, -230f), new Vector2(120f, 70f));
		Paths(b, info, "Name", "BrokenText", "Count/CounterFont", "EquipButton/Text", "RepairTime/CounterFont", "Status/Attack/ParamText",
			"Status/Deffence/ParamText", "Status/Speed/ParamText", "TimeMeter/MeterBtm/Count",
			"TimeMeter/MeterBtm/MeterMid", "TimeMeter/ShortTimeBtn/RubyBase/Number");
		b.Button("CloseButton", rods.transform, rods, UI(300f, 250f), new Vector2(80f, 80f));
		// In front of the interface that it leaves shown (the shutter); a part of the interface (tagged), not a blank object that has
		// whatever is asked of it: the ruby dialog asks it what it is.
		rods.transform.localPosition = new Vector3(0f, 0f, -10f);
		rods.tag = "UI";
		rods.SetActive(false);
	}

	static void FishingWired(SceneBuilder b, GameObject island, GameObject ui)
	{
		// What the game sets while it plays, empty in the scene: the fish on the line, the cat at the rod box, the cat a fish fights.
		Transform point = island.transform.Find("FishingPointLocater/FishingPoint");
		Unwire(point.GetComponent<FishingPoint>(), "targetFish");
		Unwire(point.Find("RodBox").GetComponent<FishingRodBox>(), "workingCat");
		Unwire(SceneBuilder.Get<GameObject>(point.Find("FishManager").GetComponent<FishManager>(), "fishPrefab").GetComponent<Fish>(), "Cat");
		GameObject cat = SceneBuilder.Get<GameObject>(island.transform.Find("CatController").GetComponent<CatController>(), "characterPrefab");
		SceneBuilder.Set(point.parent.Find("BrokenFishingPoint").GetComponent<ExtendBuildingObject>(), "m_GateNyan_Prefab", cat);
		FishingCat(b, cat);
		// The rods the cat holds (Resources/<rod>): a bending mesh cut from the rod's art, its top where the line begins.
		foreach (string rod in new[] { "FISHROD1", "FISHROD2" }) {
			GameObject prefab = (GameObject)Resources.Load(rod);
			prefab.GetComponent<BoxCollider>().enabled = false;
			RodAnimeSprite sprite = prefab.GetComponent<RodAnimeSprite>();
			SceneBuilder.Set(sprite, "atlas", Atlas("rod"));
			SceneBuilder.Set(sprite, "textureName", "rod");
			SceneBuilder.Set(sprite, "widthPartition", 1);
			SceneBuilder.Set(sprite, "heightPartition", 4);
		}
		UseRubyOK(b, ui.transform);
		FishingCounter(b, ui.transform);
		FishDictionary(b, ui.transform);
		// The bait factory's building cover, that its restore hides.
		Paths(b, point.Find("FISHBAITFACTORY").GetComponent<ProcessingFacilityManager>().m_BuildingCover.transform,
			"CoverLeft/Panel/BuildingIcon", "isPresent", "Cat", "isBuilding");
	}

	// The shop's fishing counter: a rod's details with its buy button, the equip question after the rod is bought, and the dialog of the new rod.
	static void FishingCounter(SceneBuilder b, Transform ui)
	{
		Transform shop = ui.Find("DialogSHOP");
		Transform speech = b.Obj("FishingShopSpeech", shop).transform;
		b.Button("FishingBuyButton", b.Obj("Info", speech).transform, shop.gameObject, UI(-100f, -200f), new Vector2(160f, 70f));
		b.Button("FishingBackButton", speech.Find("Info"), shop.gameObject, UI(100f, -200f), new Vector2(160f, 70f));
		Paths(b, speech, "Info/TipsText", "Info/ItemIcon", "Info/CounterText", "Info/ItemName", "Info/PriceIcon/PriceText", "Info/FishingBuyButton/Text",
			"Info/FishingBackButton/Text", "Info/Status");
		// The rod's speech opens over the clerk's (ShopDialog leaves the clerk's open): it lies in front of the clerk's and its buttons.
		speech.localPosition = new Vector3(0f, 0f, -20f);
		speech.gameObject.SetActive(false);
		Transform equip = b.Obj("FishingEquipSpeech", shop).transform;
		b.Button("FishingEquipButton", b.Obj("Info", equip).transform, shop.gameObject, UI(-100f, -200f), new Vector2(160f, 70f));
		b.Button("FishingNonEquipButton", equip.Find("Info"), shop.gameObject, UI(100f, -200f), new Vector2(160f, 70f));
		Paths(b, equip, "Info/ItemIcon", "Info/ItemName");
		equip.localPosition = new Vector3(0f, 0f, -20f);
		equip.gameObject.SetActive(false);
		// Each speech's backdrop, behind its buttons and in front of the clerk's, takes the taps that fall on the speech (not the clerk's buttons).
		foreach (Transform at in new[] { speech, equip }) {
			GameObject backdrop = b.Obj("Backdrop", at, typeof(BoxCollider));
			backdrop.tag = "UI";
			backdrop.transform.localPosition = new Vector3(0f, 0f, 1f);
			backdrop.GetComponent<BoxCollider>().size = new Vector3(960f, 640f, 1f);
		}
		Paths(b, ui.Find("DialogGetFishingRod"), "Item", "Name");
		// A shelf item's button (unless the shop part made it), that shows a rod at the counter.
		Transform item = SceneBuilder.Get<ShopItemManager>(shop.GetComponent<ShopDialog>(), "m_ShopItemObj").transform;
		if (item.Find("ShopItemIcon") == null) b.Button("ShopItemIcon", item, shop.gameObject, item.position, new Vector2(120f, 120f));
	}

	// The fish dictionary: a photo a fish (its button shows the fish's details) with its three achievements; the details' parts; the
	// window that tells what the server said of a fish's new achievements.
	static void FishDictionary(SceneBuilder b, Transform ui)
	{
		Transform dictionary = ui.Find("DialogFishDictionary");
		GameObject photo = SceneBuilder.Get<GameObject>(dictionary.GetComponent<FishDictionaryDialog>(), "m_PhotoObject");
		photo.transform.localPosition = new Vector3(-320f, 150f, -1f);
		b.Button("Photo", photo.transform, dictionary.gameObject, photo.transform.position, new Vector2(140f, 180f)).gameObject.AddComponent<exSpriteBorder>();
		Paths(b, photo.transform, "Photo/New", "Photo/Fish", "Achieve_1/Light", "Achieve_2/Light", "Achieve_3/Light");
		photo.SetActive(false);
		Paths(b, ui.Find("DialogFishDictionaryDetail"), "PhotoBg/FishSprite", "PhotoBg/FishShadow", "PhotoBg/NameBg/NameText", "PhotoBg/Bubbles", "NumberText",
			"DetailBg/TipsText", "DetailBg/LureText", "DetailBg/Lures/Lure0", "DetailBg/Lures/Lure1", "DetailBg/Lures/Lure2",
			"RecordBg/RecordSizeTitleText/RecordSizeText", "RecordBg/RecordCountTitleText/RecordCountText");
		for (int i = 0; i < 5; i++) Paths(b, ui.Find("DialogFishDictionaryDetail"), "PhotoBg/Stars/star_" + i);
		for (int i = 1; i <= 3; i++)
			Paths(b, ui.Find("DialogFishDictionaryDetail"), "AchieveBg/Achieve_" + i + "/AchieveText", "AchieveBg/Achieve_" + i + "/Light",
				"AchieveBg/AchieveStamp_" + i, "AchieveBg/AchieveStamp_" + i + "_us");
		Paths(b, ui.Find("DialogFishingAchieveAccept"), "MessageText", "AchieveAccept", "AchieveExist", "AchieveNetworkError");
	}

	// The ruby dialog's OK button (that shortens a rod's repair), unless another part of the scene made it.
	static void UseRubyOK(SceneBuilder b, Transform ui)
	{
		Transform dialog = ui.Find("DialogUseRuby");
		if (dialog.GetComponentsInChildren<ButtonManager>(true).All(button => button.name != "ButtonOK"))
			b.Button("ButtonOK", dialog, dialog.gameObject, UI(0f, -150f), new Vector2(200f, 70f));
	}

	// The cat's part in fishing and in the rebuild: the hand that holds the rod, the cast, which throws the float at its fifth frame.
	static void FishingCat(SceneBuilder b, GameObject cat)
	{
		// Its anime manager and its character as the prefab holds them, with their parts (the nail that the builder cats hammer); each
		// adds the other unwired.
		cat.GetComponent<CharacterAnimeManager>();
		b.Wire(cat.GetComponent<Character>(), cat.transform, 1);
		b.Obj("FishingRod", cat.transform);
		cat.GetComponent<exSpriteAnimation>().animations.Insert(0, EventClip("FishingStart", 6, 0.1f));
	}

	// A field that the scene leaves empty and the wiring filled: emptied again, its blank object gone.
	static void Unwire(Component c, string field)
	{
		object value = SceneBuilder.Get<object>(c, field);
		if (value is Component) UnityEngine.Object.DestroyImmediate(((Component)value).gameObject);
		SceneBuilder.Set(c, field, null);
	}
}
