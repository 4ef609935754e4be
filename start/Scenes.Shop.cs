// The shop's part of the game scene: the SHOP window, animals, the order shop, the facilities, coins and rubies.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static void Shop(SceneBuilder b, GameObject island, GameObject ui)
	{
		// The shop's icon opens the shop window (UIController.Open opens "Dialog" + the button's name).
		b.Button("SHOP", ui.transform, ui, UI(400f, 250f), new Vector2(100f, 100f)).MethodToEnded = "Open";
		GameObject facility = b.Obj("FacilityPopUp", ui.transform, typeof(ProcessingFacilityUI2));
		SceneBuilder.Set(ui.GetComponent<UIController>(), "m_FacilityPopUp", facility);
		FacilityPopUp(b, facility.GetComponent<ProcessingFacilityUI2>());
		// The caution's ruby buttons (pay the shortage in rubies, or buy rubies) and the materials a facility lacks, each with its count.
		CautionDialog caution = ui.transform.Find("DialogCaution").GetComponent<CautionDialog>();
		caution.m_UseRubyButton = b.Button("RubyButton", caution.transform, caution.gameObject, UI(0f, -150f), new Vector2(200f, 80f)).gameObject;
		caution.m_AddRubyButton = b.Button("AddRuby", caution.transform, caution.gameObject, UI(0f, -150f), new Vector2(200f, 80f)).gameObject;
		Paths(b, caution.m_AddRubyButton.transform, "RubyText");
		caution.m_FacilityMaterialItems = b.Obj("FacilityMaterialItems", caution.transform).transform;
		// Four material rows, Item_0 to Item_3, each with its count text.
		for (int i = 0; i < 4; i++) Paths(b, caution.m_FacilityMaterialItems, "Item_" + i + "/CounterBorder/CounterText");
		ShopWindow(b, ui.transform.Find("DialogSHOP").GetComponent<ShopDialog>());
		Coins(b, ui);
		OrderShop(b, island, ui);
		// One facility prefab per space-separated name.
		foreach (string name in Facilities.Split(' ')) FacilityPrefab(b, name);
		// The buttons that place, turn, put away or take back what is moved or bought; AssistButtons lays them out about the object.
		AssistButtons assist = ui.transform.Find("AssistButtons").GetComponent<AssistButtons>();
		Transform buttons = b.Obj("ButtonsParent", assist.transform).transform;
		assist.m_DecideButton = b.Button("DecideButton", buttons, assist.gameObject, UI(0f, 0f), new Vector2(90f, 90f)).gameObject;
		assist.m_CancelButton = b.Button("CancelButton", buttons, assist.gameObject, UI(0f, 0f), new Vector2(90f, 90f)).gameObject;
		assist.m_TurnButton = b.Button("TurnButton", buttons, assist.gameObject, UI(0f, 0f), new Vector2(90f, 90f)).gameObject;
		assist.m_InBoxButton = b.Button("InBoxButton", buttons, assist.gameObject, UI(0f, 0f), new Vector2(90f, 90f)).gameObject;
		// Hidden until an object is moved (UIController.OpenObjectMoveAssistButtons).
		assist.gameObject.SetActive(false);
		// Each house gets its animal type, the good it yields and the component that drives its
		// animals.
		AnimalHouse(b, "CHICKENCOOP", DomesticAnimalManager.AnimalType.CHICKEN, ItemList.EGG, typeof(Chicken));
		AnimalHouse(b, "APIARY", DomesticAnimalManager.AnimalType.BEE, ItemList.HONEY, typeof(Bee));
		AnimalHouse(b, "COWPASTURE", DomesticAnimalManager.AnimalType.COW, ItemList.MILK, typeof(Cow));
		AnimalHouse(b, "PIGPEN", DomesticAnimalManager.AnimalType.PIG, ItemList.PORK, typeof(Pig));
	}

	// The order shop (the cat house, whose clerk waits at the map's point 193) stands below the chicken coop; its visitors are cats that
	// walk from the spawner by the line's start to the places before its counter, the first of which is served when the house or the
	// cat is touched.
	static void OrderShop(SceneBuilder b, GameObject island, GameObject ui)
	{
		Transform shop = island.transform.Find("OrderShop"), managers = b.Root("Managers").transform;
		// The shop's own origin. The line's boxes and places below are set on the line manager,
		// not under the shop.
		shop.localPosition = new Vector3(-22f, -7f, -17f);
		GameObject house = b.Obj("CATHOUSE", shop, typeof(MeshCollider), typeof(ButtonManager));
		house.tag = "GameObject";
		house.transform.localScale = new Vector3(3f, 2f, 1f);
		ButtonManager button = house.GetComponent<ButtonManager>();
		// A touch on the house is handled by ShopOrderManager.ButtonReleased.
		button.CallBackClass = managers.Find("ShopOrderManager").gameObject;
		button.MethodToEnded = "ButtonReleased";
		shop.GetComponent<OrderShopPositionManager>().m_Collider = house.GetComponent<MeshCollider>();
		managers.Find("TutorialController").GetComponent<TutorialController>().m_CatHouse = house;
		// The line: the visitors wait below the shop, one behind the other; the cats wait at the spawner until they come. Places and cats
		// for the most visitors ShopLineManager.MaxVisitorCount gives: 11 at the shop's last level and 3 fish customers from fishing level 6.
		ShopLineManager line = managers.Find("ShopLineManager").GetComponent<ShopLineManager>();
		line.m_SpownerBox = b.Obj("SpownerBox", line.transform).transform;
		// The spawner sits furthest down the line; every visitor starts here (Visitor).
		line.m_SpownerBox.localPosition = new Vector3(-34f, -14f, -24f);
		line.m_LineStartBox = b.Obj("LineStartBox", line.transform).transform;
		line.m_LineStartBox.localPosition = new Vector3(-29f, -12f, -22f);
		var places = new List<Vector3>();
		var before = new List<Vector3>();
		// 14 places: the 11 visitors plus 3 fish customers named above.
		for (int i = 0; i < 14; i++) {
			// Each place steps 1 back on x and 0.5 down on y and z. Place 0 is (-23, -9, -19) and
			// place 1 is (-24, -9.5, -19.5). Place 0's before-point is (-23.5, -9.5, -19.5).
			places.Add(new Vector3(-23f - i, -9f - 0.5f * i, -19f - 0.5f * i));
			before.Add(places[i] + new Vector3(-0.5f, -0.5f, -0.5f));
		}
		SceneBuilder.Set(line, "m_VisitorPosition", places);
		SceneBuilder.Set(line, "m_VisitorPrePosition", before);
		// One cat per place, Cat_0 to Cat_13, each wearing the MABUTA part.
		for (int i = 0; i < places.Count; i++) {
			OrderShopCharaManager cat = Visitor(b, line, "Cat_" + i, typeof(OrderShopCatManager));
			b.Obj("MABUTA", cat.m_OptionList, typeof(exSprite), typeof(CatOptionManager)).GetComponent<CatOptionManager>().m_OptionType = CatOptionManager.PartType.SPECIAL;
		}
		// The Funassyi, the order event's visitor (FunassyiSettings.MAX_VISITOR_COUNT: one, ShopLineManager lets no second come), waits
		// there too until its time, then walks to its own place beside the cats' first; it wears none of the cats' parts, and its waiting
		// asks whether it is seen (its renderer).
		Vector3 place = new Vector3(-21f, -10f, -19f);
		// Its before-point is (-21.5, -10.5, -19.5), the same offset the cats' places use.
		SceneBuilder.Set(line, "m_FunaVisitorPosition", new List<Vector3> { place });
		SceneBuilder.Set(line, "m_FunaVisitorPrePosition", new List<Vector3> { place + new Vector3(-0.5f, -0.5f, -0.5f) });
		Visitor(b, line, "Event_0", typeof(OrderShopFunassyiManager), typeof(MeshRenderer), typeof(FunassyiPlace));
		ShopOrderWindow(b, ui.transform.Find("DialogShopOrder").GetComponent<ShopOrderDialog>());
		// One order row per place, so the list matches the line's 14.
		OrderList(b, ui.transform.Find("DialogOrderLine").GetComponent<OrderLineDialog>(), places.Count);
	}

	// A visitor of the order shop (its manager the first of parts), waiting at the spawner, touched as the shop's visitors are, with its
	// holder of the looks' parts.
	static OrderShopCharaManager Visitor(SceneBuilder b, ShopLineManager line, string name, params Type[] parts)
	{
		// The collider and sprites come first, then the given parts. GetComponent finds the
		// manager among them.
		GameObject chara = b.Obj(name, line.transform, new[] { typeof(BoxCollider), typeof(exSprite), typeof(exSpriteAnimation) }.Concat(parts).ToArray());
		chara.tag = "OrderChara";
		// Every visitor starts at the spawner, waiting.
		chara.transform.localPosition = line.m_SpownerBox.localPosition;
		chara.GetComponent<BoxCollider>().size = new Vector3(1.2f, 1.5f, 1f);
		OrderShopCharaManager visitor = chara.GetComponent<OrderShopCharaManager>();
		visitor.m_CharaState = OrderShopCharaManager.State.WAITDEFAULT;
		visitor.m_OrderId = 0;
		visitor.m_OptionList = b.Obj("Options", chara.transform).transform;
		return visitor;
	}

	// The order list: a row for each visitor and waiting visitor the shop can have (as many as its places) and the Funassyi's row,
	// side by side in "StartPoint/ScrollObj" (SetOrderLineDialog lays them 380 apart, three in view), which scrolls sideways.
	static void OrderList(SceneBuilder b, OrderLineDialog list, int rows)
	{
		Transform start = b.Obj("StartPoint", list.transform).transform;
		// With the rows 380 apart from here, the first three sit at x -380, 0 and 380.
		start.localPosition = new Vector3(-380f, 0f, 5f);
		list.m_ScrollObj = b.Obj("ScrollObj", start);
		list.m_ScrollState = ScrollState.WIDTH;
		// The Scroller lies at z 10, deeper than the rows, as the shelves lie behind the window's
		// buttons.
		b.Button("Scroller", list.transform, list.gameObject, UI(0f, 0f), new Vector2(960f, 640f), "Scroller").transform.localPosition = new Vector3(0f, 0f, 10f);
		list.m_NormalOrder = new List<OrderLineMenuCat>();
		// All cat rows play "waitflont" and wear MABUTA. The Funassyi row has its own clip and no
		// parts.
		for (int i = 0; i < rows; i++) list.m_NormalOrder.Add(OrderRow<OrderLineMenuCat>(b, list.m_ScrollObj.transform, OrderLineSettings.NORMAL_LINE_NAME, "waitflont", "MABUTA"));
		list.m_FunaOrder = OrderRow<OrderLineMenuFunassyi>(b, list.m_ScrollObj.transform, OrderLineSettings.FUNASSYI_LINE_NAME, "FunassyiWaitFrontTurn");
		// The marks of the Funassyi's wait that the pear decorations cut (FunassyiSettings.MAX_SKIP_COUT).
		for (int i = 0; i < FunassyiSettings.MAX_SKIP_COUT; i++) list.m_FunaOrder.m_CutTimeObjects.Add(b.Obj("CutTime" + i, list.m_FunaOrder.transform.Find("Timer")));
		// A memo's tap shrinks the list to nothing before its order opens (OrderLineMenuCat, OrderLineMenuFunassyi): opened again, it
		// scales up to its full size.
		list.GetComponent<Animation>().AddClip(new AnimationClip { name = "OpenDialog", length = 0.2f, endScale = Vector3.one }, "OpenDialog");
	}

	// A row of the order list, a memo touched as a button (a visitor's opens its order, a waiting one's the ruby dialog): the order's goods
	// with their counts and checks, its experience, coins and presents, the visitor's picture with its looks, the OK and bye-bye buttons;
	// for a waiting visitor, the timer with its meter and the ShortageButton that calls it now for rubies.
	static T OrderRow<T>(SceneBuilder b, Transform scroll, string name, string clip, params string[] options) where T : OrderLineMenu
	{
		GameObject row = b.Obj(name, scroll, typeof(exSpriteBorder), typeof(T));
		T menu = row.GetComponent<T>();
		// The whole memo, 340 by 440, is the row's button.
		b.Button(row, row, new Vector2(340f, 440f), "ScrollerButton");
		Transform at = row.transform;
		b.Obj("Title", at, typeof(TextMesh), typeof(TextMeshHelper)).transform.localPosition = new Vector3(0f, 190f, -1f);
		Paths(b, at, "MemoTitle", "Lines");
		for (int i = 0; i < 4; i++) {
			GameObject item = b.Obj("Item_" + i, at, typeof(exSprite), typeof(ItemIconSprite));
			// The four goods sit at x -120, -40, 40 and 120.
			item.transform.localPosition = new Vector3(-120f + 80f * i, 100f, -1f);
			b.Obj("Count", item.transform, typeof(TextMesh), typeof(TextMeshHelper));
			b.Obj("Check", item.transform);
		}
		foreach (string label in new[] { "Exp", "Money" }) b.Obj("Text", b.Obj(label, at).transform, typeof(TextMesh), typeof(TextMeshHelper));
		Transform presents = b.Obj("SpecialItems", at).transform;
		for (int i = 0; i < 2; i++) {
			GameObject present = b.Obj("Item_" + i, presents, typeof(exSprite));
			b.Obj("Item", present.transform, typeof(exSprite), typeof(ItemIconSprite));
			b.Obj("Item_Coin", present.transform);
		}
		menu.m_CatAnimation = b.Obj("CatAnimation", b.Obj("CatParent", at).transform, typeof(exSprite), typeof(exSpriteAnimation)).GetComponent<exSpriteAnimation>();
		OrderRowClip(menu.m_CatAnimation, clip);
		menu.m_CatOptionList = b.Obj("Option", menu.m_CatAnimation.transform).transform;
		foreach (string option in options) {
			GameObject part = b.Obj(option, menu.m_CatOptionList, typeof(exSprite), typeof(exSpriteAnimation), typeof(CatOptionAnimationManager));
			part.GetComponent<CatOptionAnimationManager>().m_SpriteAnimation = part.GetComponent<exSpriteAnimation>();
			// Each part plays its own clip named after it, such as "MABUTA_waitflont_Animation".
			OrderRowClip(part.GetComponent<exSpriteAnimation>(), option + "_waitflont_Animation");
		}
		b.Button("ButtonOK", at, row, UI(0f, 0f), new Vector2(140f, 70f), "ScrollerButton").transform.localPosition = new Vector3(80f, -170f, -1f);
		b.Button("ButtonByeBye", at, row, UI(0f, 0f), new Vector2(140f, 70f), "ScrollerButton").transform.localPosition = new Vector3(-80f, -170f, -1f);
		Transform timer = b.Obj("Timer", at).transform;
		// These fields are filled by name through SceneBuilder.Set.
		SceneBuilder.Set(menu, "m_TimerTextMesh", b.Obj("Text", timer, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>());
		SceneBuilder.Set(menu, "m_TimerMeter", b.Obj("Meter", timer, typeof(exSpriteBorder)).GetComponent<exSpriteBorder>());
		GameObject shortage = b.Button("ShortageButton", timer, row, UI(0f, 0f), new Vector2(200f, 70f), "ScrollerButton").gameObject;
		shortage.transform.localPosition = new Vector3(0f, -170f, -1f);
		SceneBuilder.Set(menu, "m_ShortageButton", shortage);
		return menu;
	}

	// The clip that a row's picture plays while it is shown (art that is not here: a frame of a second).
	static void OrderRowClip(exSpriteAnimation anime, string name)
	{
		exSpriteAnimClip clip = new exSpriteAnimClip { name = name };
		// The single frame lasts one second.
		clip.frameInfos.Add(new ex2D.exFrameInfo { length = 1f });
		anime.animations.Add(clip);
	}

	// The order window: the goods the visitor orders (with their counts), and below, the player's goods that fill it, one at a touch (or
	// a hint button that tells where a missing good comes from); its hurt button shows the shop's level.
	static void ShopOrderWindow(SceneBuilder b, ShopOrderDialog order)
	{
		Transform at = order.transform;
		b.Button("HurtButton", at, order.gameObject, UI(-300f, 200f), new Vector2(100f, 80f));
		order.m_GetSpecialItemObj = SpecialItemPrefab(b);
		order.m_KagoCollider = b.Obj("KagoCollider", at).transform;
		// Four slots each, one per order line, filled in the loop below.
		order.m_OrderSpriteBase = new Transform[4];
		order.m_OrderCountFont = new TextMeshHelper[4];
		order.m_OrderAddCounter = new Transform[4];
		order.m_ItemCheckMark = new GameObject[4];
		order.m_ShopItemSprite = new exSprite[4];
		order.m_SoldOutItemSprite = new exSprite[4];
		order.m_ShopItemCount = new OrderUserItem[4];
		for (int i = 0; i < 4; i++) {
			Transform line = b.Obj("Order" + i, at).transform;
			order.m_OrderSpriteBase[i] = b.Obj("SpriteBase", line).transform;
			order.m_OrderCountFont[i] = b.Obj("CountFont", line, typeof(TextMeshHelper)).GetComponent<TextMeshHelper>();
			order.m_OrderAddCounter[i] = b.Obj("AddCounter", line).transform;
			Paths(b, order.m_OrderAddCounter[i], "Count");
			order.m_ItemCheckMark[i] = b.Obj("CheckMark", line);
			// The player's good: touched, it goes to the order.
			Transform slot = b.Obj("ShopItem" + i, at).transform;
			// The player's goods sit at x -300, -100, 100 and 300.
			slot.localPosition = new Vector3(-300f + 200f * i, -200f, 0f);
			GameObject good = b.Obj("Item", slot, typeof(BoxCollider), typeof(exSprite), typeof(ItemIconSprite), typeof(Animation), typeof(OrderUserItem));
			good.tag = "UIObject";
			good.GetComponent<BoxCollider>().size = new Vector3(150f, 150f, 1f);
			// The icon's size: the tutorial's arrow enlarges the good by a few pixels of it (TutorialBase2.SetAdvertiseTarget).
			good.GetComponent<exSprite>().width = good.GetComponent<exSprite>().height = 150f;
			Clips(good, 0.2f, "SelectObjectAnimation", "ReleaseObjectAnimation");
			OrderUserItem item = good.GetComponent<OrderUserItem>();
			order.m_ShopItemSprite[i] = item.m_ThisSprite = good.GetComponent<exSprite>();
			order.m_ShopItemCount[i] = item;
			order.m_SoldOutItemSprite[i] = b.Obj("SoldOutItem", slot, typeof(exSprite)).GetComponent<exSprite>();
			item.m_Counter = b.Obj("Counter", slot, typeof(TextMeshHelper)).GetComponent<TextMeshHelper>();
			item.m_SoldOut = b.Obj("SoldOut", slot);
			item.m_HatenaIconSprite = b.Obj("HatenaIcon", slot, typeof(exSprite)).GetComponent<exSprite>();
			item.m_HintIconSprite = b.Obj("HintIcon", slot, typeof(exSprite)).GetComponent<exSprite>();
			// The hint button's local position is reset to 5 in front of its good, at the good's
			// place.
			item.m_HintButton = b.Button("HintButton", slot, good, UI(-300f + 200f * i, -200f) + Vector3.back * 5f, new Vector2(100f, 100f)).gameObject;
			item.m_HintButton.transform.localPosition = new Vector3(0f, 0f, -5f);
			// All four goods drop into the same basket collider.
			item.m_BagCollider = order.m_KagoCollider;
		}
	}

	// The present box that a filled order's special items come out of (UISpecialItemManager): its lid "PresentFuta" and its "Item", each
	// with the clips of the items' places (OrderShopCatManager.SPECIAL_ITEM_MAX_COUNT, and the axes', at most), and the counter of the items.
	static GameObject SpecialItemPrefab(SceneBuilder b)
	{
		GameObject box = b.Prefab((GameObject)Resources.Load("start/GetSpecialItem"));
		// A prefab already built by an earlier scene is returned as is, so its parts are not added
		// twice.
		if (SceneBuilder.Built(box)) return box;
		box.AddComponent<Animation>();
		UISpecialItemManager manager = box.AddComponent<UISpecialItemManager>();
		GameObject lid = b.Obj("PresentFuta", box.transform, typeof(Animation));
		GameObject item = b.Obj("Item", box.transform, typeof(Animation), typeof(exSprite));
		manager.m_GetItem = item.GetComponent<exSprite>();
		manager.m_GetItem.atlas = new exAtlas();
		manager.m_CounterBase = b.Obj("CounterBase", box.transform, typeof(exSpriteBorder)).GetComponent<exSpriteBorder>();
		manager.m_ItemCountText = b.Obj("Count", manager.m_CounterBase.transform, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>();
		// Three of each clip, indexes 0 to 2.
		for (int i = 0; i < 3; i++) {
			Clips(box, 1f, "GetSpecialItemBox_" + i);
			Clips(lid, 1f, "GetSpecialItemFuta_" + i);
			Clips(item, 1f, "GetSpecialItem_" + i, "GetEventCurrency_" + i);
		}
		return box;
	}

	// The coins' and the rubies' counters: their add buttons open the coin shop, and the ruby shop behind its parental gate. The coin
	// shop sells coins for rubies, which DialogUseRuby spends (or makes a good now, or adds a reserve frame); the ruby shop's items
	// go to the store.
	static void Coins(SceneBuilder b, GameObject ui)
	{
		b.Button("AddMoney", ui.transform.Find("Money"), ui, UI(-30f, 280f), new Vector2(80f, 60f)).MethodToEnded = "Open";
		b.Button("AddRuby", ui.transform.Find("Ruby"), ui, UI(-130f, 280f), new Vector2(80f, 60f)).MethodToEnded = "Open";
		Transform money = ui.transform.Find("DialogAddMoney"), ruby = ui.transform.Find("DialogAddRuby");
		for (int i = 0; i < 6; i++) {
			// A grid of 3 by 2. Columns are at x -250, 0 and 250 (i % 3); rows are at y 60 and
			// -120 (i / 3). The names run from 01 to 06.
			Vector3 at = UI(-250f + 250f * (i % 3), 60f - 180f * (i / 3));
			b.Button("Button_money0" + (i + 1), money, money.gameObject, at, new Vector2(200f, 150f));
			b.Button("Button_item0" + (i + 1), ruby, ruby.gameObject, at, new Vector2(200f, 150f));
		}
		UseRubyDialog use = ui.transform.Find("DialogUseRuby").GetComponent<UseRubyDialog>();
		use.m_NormalButtonList = b.Obj("NormalButtonList", use.transform);
		b.Button("ButtonOK", use.m_NormalButtonList.transform, use.gameObject, UI(0f, -150f), new Vector2(200f, 80f));
		GameObject skip = b.Obj("SkipTimeButtonList", use.transform), single = b.Obj("SkipTimeSingleButtonList", use.transform);
		// (The skip buttons show the goods they finish: one, or all that wait.)
		Paths(b, b.Button("ButtonOK", skip.transform, use.gameObject, UI(-150f, -150f), new Vector2(200f, 80f)).transform, "ItemSprite");
		Paths(b, b.Button("ButtonOKAll", skip.transform, use.gameObject, UI(150f, -150f), new Vector2(200f, 80f)).transform,
			"Items/Item0", "Items/Item1", "Items/Item2");
		Paths(b, b.Button("ButtonOK", single.transform, use.gameObject, UI(0f, -150f), new Vector2(200f, 80f)).transform, "ItemSprite");
		SceneBuilder.Set(use, "m_SkipTimeButtonList", skip);
		SceneBuilder.Set(use, "m_SkipTimeSingleButtonList", single);
		// The parental gate: the answer is typed on the keyboard that its field opens (two digits at most), then checked.
		Transform gate = ui.transform.Find("DialogChargeProtection");
		GameObject answer = b.Button("InputAnswer", gate, gate.gameObject, UI(0f, -50f), new Vector2(300f, 80f)).gameObject;
		Keyboard keyboard = answer.AddComponent<Keyboard>();
		// Two characters at most.
		keyboard.info = new Keyboard.OpenInfo { text_length_max = 2 };
		b.Obj("Text", answer.transform, typeof(TextMesh));
		gate.GetComponent<ChargeProtectionDialog>().m_InputAnswer = keyboard;
		b.Button("OKButton", gate, gate.gameObject, UI(0f, -170f), new Vector2(200f, 80f));
	}

	// The facility popup: the goods of its menu (chosen on press), the buttons that make the chosen good (one for each goods'
	// information, ShopWired), and below, the reserve: the frames of the goods waiting to be made, the timer of the first, the ruby
	// buttons that make it now or add a frame.
	static void FacilityPopUp(SceneBuilder b, ProcessingFacilityUI2 popup)
	{
		Transform at = popup.transform;
		// A part of the interface, it holds what it was made with only (DialogUseRuby asks it which manager it is).
		popup.tag = "UI";
		b.Button("CloseButton", at, popup.gameObject, UI(300f, 200f), new Vector2(80f, 80f));
		// Eight goods in the menu.
		popup.m_MenuItemButton = new GameObject[8];
		for (int i = 0; i < popup.m_MenuItemButton.Length; i++) {
			ButtonManager menu = b.Button("MenuItem" + i, at, popup.gameObject, UI(0f, 0f), new Vector2(120f, 120f));
			menu.MethodToInvoke = "ButtonPressed";
			menu.gameObject.AddComponent<exSpriteBorder>();
			menu.gameObject.AddComponent<Animation>();
			menu.gameObject.AddComponent<FacilityButton>();
			Paths(b, menu.transform, "Item", "Key/Star/Level", "Key/Fish/Level", "ItemCount", "Bg");
			popup.m_MenuItemButton[i] = menu.gameObject;
		}
		// All four buttons share the name CookButton. ShopWired moves them one by one into the
		// four informations, so the count here must match theirs.
		for (int i = 0; i < 4; i++) {
			ButtonManager cook = b.Button("CookButton", at, popup.gameObject, UI(0f, -150f), new Vector2(200f, 80f));
			cook.MethodToInvoke = "ButtonPressed";
			cook.MethodToMoved = "ButtonMoved";
			cook.gameObject.AddComponent<CookButtonAnimationManager>().m_ButtonSprite = cook.gameObject.AddComponent<exSprite>();
		}
		GameObject reserve = b.Obj("ReserveAnimation", at, typeof(FacilityReserveAnimation));
		reserve.transform.localPosition = new Vector3(0f, -240f, 0f);
		popup.m_ReserveAnimation = reserve.GetComponent<FacilityReserveAnimation>();
		popup.m_ReserveFrameList = new GameObject[9];
		popup.m_ReserveItemList = new exSprite[9];
		for (int i = 0; i < popup.m_ReserveFrameList.Length; i++) {
			popup.m_ReserveFrameList[i] = b.Obj("Frame" + i, reserve.transform);
			// Nine frames 80 apart, from x -320 to 320, centred under the popup.
			popup.m_ReserveFrameList[i].transform.localPosition = new Vector3(-320f + 80f * i, 0f, 0f);
			popup.m_ReserveItemList[i] = b.Obj("ReserveItem", popup.m_ReserveFrameList[i].transform, typeof(exSprite), typeof(Animation)).GetComponent<exSprite>();
		}
		popup.m_ReserveGrowMeter = b.Obj("GrowMeter", b.Obj("Meter", reserve.transform).transform, typeof(exSpriteBorder)).GetComponent<exSpriteBorder>();
		popup.m_ReserveShortTimeBtn = b.Button("ShortTimeBtn", reserve.transform, popup.gameObject, UI(380f, -180f), new Vector2(100f, 80f)).gameObject;
		popup.m_ReserveAddSpace = b.Button("AddSpace", reserve.transform, popup.gameObject, UI(0f, -240f), new Vector2(80f, 80f)).gameObject;
		popup.m_ReserveAddSpaceRubyFont = b.Obj("RubyCount", b.Obj("RubyBase", popup.m_ReserveAddSpace.transform).transform, typeof(TextMeshHelper))
			.GetComponent<TextMeshHelper>();
	}

	// The shelves that ShopDialog.SetShelf lays out from the top, in its order.
	static readonly string[] ShopShelves = { "m_BuildingShelf0", "m_BuildingShelf1", "m_BuildingShelf2", "m_BuildingShelf3", "m_BuildingShelf4",
		"m_BuildingShelf5", "m_BuildingShelf6", "m_BuildingShelf7", "m_BuildingShelf8", "m_AnimalShelf0", "m_AnimalShelf1", "m_TreeShelf",
		"m_ToolShelf", "m_NyankoShelf" };

	// The SHOP window: its shelves scroll up and down; an item of a shelf is a copy of the shop item prefab, whose icon is the button
	// that chooses it; the clerk's speech then offers it with the purchase button.
	static void ShopWindow(SceneBuilder b, ShopDialog shop)
	{
		// The shelves lie right of the window's middle, the first two in view, behind the window's buttons.
		GameObject scroll = b.Obj("ScrollObj", b.Obj("Shelves", shop.transform).transform);
		scroll.transform.parent.localPosition = new Vector3(100f, 150f, 5f);
		shop.m_ScrollObj = scroll;
		shop.m_ScrollState = ScrollState.HEIGHT;
		b.Button("Scroller", shop.transform, shop.gameObject, UI(0f, 0f), new Vector2(960f, 640f), "Scroller").transform.localPosition = new Vector3(0f, 0f, 10f);
		// Substring(2) drops the "m_": "m_TreeShelf" becomes "TreeShelf". m_Shelfs keeps
		// ShopShelves' order, so index i names the same shelf in the next line.
		shop.m_Shelfs = Array.ConvertAll(ShopShelves, name => b.Obj(name.Substring(2), scroll.transform));
		for (int i = 0; i < ShopShelves.Length; i++) SceneBuilder.Set(shop, ShopShelves[i], shop.m_Shelfs[i]);
		foreach (string name in new[] { "m_DecoPartShelf", "m_SeasonShelf", "m_FishingShelf", "m_SnoopyShelf", "m_FunassyiShelf" })
			SceneBuilder.Set(shop, name, b.Obj(name.Substring(2), scroll.transform));
		GameObject item = b.Prefab((GameObject)Resources.Load("start/ShopItem"));
		if (SceneBuilder.Built(item)) {
			// Built by an earlier scene: its buttons call this scene's window.
			foreach (ButtonManager button in item.GetComponentsInChildren<ButtonManager>(true)) button.CallBackClass = shop.gameObject;
			// Both fields hold the same manager, as in ShopItemPrefab.
			shop.m_ShopItemObj = shop.m_ShopItem = item.GetComponent<ShopItemManager>();
		} else {
			ShopItemPrefab(b, shop, item);
		}
		shop.m_GetItem = GetItemEffect(b);
		GameObject speech = b.Obj("AkindoSpeech", shop.transform, typeof(ShopAkindo));
		speech.transform.localPosition = new Vector3(0f, 0f, -10f);
		speech.SetActive(false);
		ShopAkindo akindo = speech.GetComponent<ShopAkindo>();
		shop.m_AkindoSpeech = akindo;
		// z -11 puts the buttons in front of the speech, which sits at -10.
		akindo.m_BuyButton = b.Button("PurchaseButton", speech.transform, shop.gameObject, UI(150f, -205f) + Vector3.back * 11f, new Vector2(200f, 80f)).gameObject;
		akindo.m_NotBuyButton = b.Button("NonPurchaseButton", speech.transform, shop.gameObject, UI(-150f, -205f) + Vector3.back * 11f, new Vector2(200f, 80f)).gameObject;
	}

	// The shop item prefab: its icon, and the extension of the shop's own icon.
	static void ShopItemPrefab(SceneBuilder b, ShopDialog shop, GameObject item)
	{
		ShopItemManager manager = item.AddComponent<ShopItemManager>();
		// (The icon stays inactive in the prefab, where it could be touched, until a copy's SetUI shows it.)
		ButtonManager icon = b.Button("ShopItemIcon", item.transform, shop.gameObject, Vector3.zero, new Vector2(200f, 200f), "ScrollerButton");
		icon.gameObject.SetActive(false);
		manager.m_ItemIcon = icon.gameObject.AddComponent<exSprite>();
		manager.m_ItemIcon.atlas = new exAtlas();
		manager.m_BoxCollider = icon.GetComponent<BoxCollider>();
		// The extension of the shop shows as its own icon, a prefab of its own that ShopUISet copies onto the EXTENDSHOP item only.
		GameObject extend = b.Prefab((GameObject)Resources.Load("start/ExtendShopIcon"));
		b.Button(extend, shop.gameObject, new Vector2(200f, 200f), "ScrollerButton");
		extend.AddComponent<exSprite>().atlas = new exAtlas();
		manager.m_ExtendShop = extend.AddComponent<ExtendShopIconManager>();
		b.Wire(manager.m_ExtendShop, extend.transform, 1);
		b.Wire(manager, item.transform, 1);
		shop.m_ShopItemObj = shop.m_ShopItem = manager;
		// (The prefab lies far away, where its buttons are never touched; its copies lie on the shelves.)
		item.transform.position = new Vector3(0f, 100000f, 0f);
	}

	// An animal house's prefab holds its animals (inactive until bought or restored) under "GameObject", the places they walk
	// to, the marks of its goods and the experience stars that collecting them shows.
	static void AnimalHouse(SceneBuilder b, string name, DomesticAnimalManager.AnimalType type, ItemList good, Type action)
	{
		GameObject house = b.Prefab((GameObject)Resources.Load(name));
		// A house built by an earlier scene is left as it is.
		if (SceneBuilder.Built(house)) return;
		DomesticAnimalManager manager = house.AddComponent<DomesticAnimalManager>();
		manager.m_AnimalType = type;
		// The house's kind, which the save keeps with its place: 0 the coop, 1 the apiary, 2 the cow pasture, 3 the pig pen.
		manager.m_DomesticAnimalId = (int)type;
		manager.m_GrowItem = (ItemListProperty)good;
		manager.m_AnimalsObject = b.Obj("GameObject", house.transform);
		manager.m_GetItem = GetItemEffect(b);
		// The house's animal count comes from m_AnimalMax, indexed by the type's value.
		int count = manager.m_AnimalMax[(int)type];
		// There are count + 3 points spread evenly from x -1.2 to 1.2 at y 0.5. For count 5, 8
		// points lie 2.4 / 7 apart, about 0.34. The length is at least 3, so the divisor is never
		// 0.
		Vector2[] points = new Vector2[count + 3];
		for (int i = 0; i < points.Length; i++) points[i] = new Vector2(-1.2f + 2.4f * i / (points.Length - 1), 0.5f);
		SceneBuilder.Set(manager, "points", points);
		manager.m_CompletionItem = new GameObject[count];
		manager.m_ExpStarList = ExpStars(b, house.transform, count);
		for (int i = 0; i < count; i++) {
			manager.m_CompletionItem[i] = b.Obj("CompletionItem" + i, house.transform);
			manager.m_CompletionItem[i].SetActive(false);
			// The animals, touched as the island's objects are.
			// (Made inactive, so that they wake in the copies only.)
			GameObject animal = b.Obj(type.ToString(), manager.m_AnimalsObject.transform);
			animal.SetActive(false);
			foreach (Type t in new[] { typeof(BoxCollider), typeof(exSprite), typeof(exSpriteAnimation), typeof(AnimalManager), action }) animal.AddComponent(t);
			animal.tag = "GameObject";
			animal.GetComponent<exSprite>().atlas = new exAtlas();
			// The bees fly about their hive, which fills with honey.
			if (type == DomesticAnimalManager.AnimalType.BEE) Paths(b, animal.transform, "Honey", "BEE_A", "BEE_B", "BEE_C");
			animal.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 1f);
			// Animal i starts on point i. The last three points hold no animal at the start.
			animal.transform.localPosition = points[i];
			AnimalManager am = animal.GetComponent<AnimalManager>();
			am.m_Parent = house.transform;
			// This cast takes the value of DomesticAnimalManager's type as the matching
			// AnimalManager type.
			am.m_AnimalType = (AnimalManager.AnimalType)type;
			am.m_GrowItem = (ItemListProperty)good;
			am.m_ProperId = i;
			am.m_State = AnimalManager.AnimalState.NONE;
			am.m_ChildBoxCollider = animal.GetComponent<BoxCollider>();
			b.Wire(am, animal.transform, 1);
		}
		b.Wire(manager, house.transform, 1);
	}

	// A facility's prefab: its id, its sprite, the marks of the goods it made (under "CompletionItems", which PurchaseSet keeps shown),
	// their stars, and the cover it wears while it is built.
	static void FacilityPrefab(SceneBuilder b, string name)
	{
		GameObject prefab = b.Prefab((GameObject)Resources.Load(name));
		if (SceneBuilder.Built(prefab)) return;
		ProcessingFacilityManager facility = prefab.AddComponent<ProcessingFacilityManager>();
		// The id comes from the prefab's name.
		facility.m_ProcessingFacilityId = new GetFacilityInfoInName(name).GetFacilityId();
		facility.m_ThisSprite = prefab.AddComponent<exSprite>();
		facility.m_ThisSprite.atlas = new exAtlas();
		Transform marks = b.Obj("CompletionItems", prefab.transform).transform;
		// The component's own array sizes set how many marks and stars are made.
		for (int i = 0; i < facility.m_CompletionItem.Length; i++) {
			GameObject mark = b.Obj("CompletionItem" + i, marks);
			mark.SetActive(false);
			facility.m_CompletionItem[i] = mark.AddComponent<exSprite>();
			facility.m_CompletionItem[i].atlas = new exAtlas();
		}
		facility.m_ExpStarList = ExpStars(b, prefab.transform, facility.m_ExpStarList.Length);
		facility.m_GetItem = GetItemEffect(b);
		facility.m_BuildingCover = b.Obj("BuildingCover", prefab.transform);
		Paths(b, facility.m_BuildingCover.transform, "CoverLeft/Panel/BuildingIcon", "isPresent", "Cat", "isBuilding");
		// The cat that hammers on the cover, and the one that works the facility: each facility's own.
		GameObject cat = facility.m_BuildingCover.transform.Find("Cat").gameObject;
		cat.AddComponent<exSprite>().atlas = new exAtlas();
		cat.AddComponent<exSpriteAnimation>();
		facility.m_BuildingCat = cat.AddComponent<CatBuildingAnimationManager>();
		GameObject worker = b.Obj("FacilityChara", prefab.transform);
		facility.m_FacilityChara = worker.AddComponent<FacilityCharaManager>();
		facility.m_FacilityChara.m_ThisAnimation = worker.AddComponent<exSpriteAnimation>();
		// The worker that jumps between its points (facilities 11, 15 and 19, ProcessingFacilityManager.PlayWalkAnimation and
		// FinishWorkingCat) holds its jumps' clips, each played once: out, jumpfront1 and 2; home, jumpback1, 2 and 3 (its points lie
		// level); the code times the flight by the second one's length.
		if (facility.m_ProcessingFacilityId == 11 || facility.m_ProcessingFacilityId == 15 || facility.m_ProcessingFacilityId == 19) {
			foreach (string jump in new[] { "jumpfront1", "jumpfront2", "jumpback1", "jumpback2", "jumpback3" }) {
				exSpriteAnimClip clip = new exSpriteAnimClip { name = jump };
				// Each jump clip is a single frame of 0.2 seconds.
				clip.frameInfos.Add(new ex2D.exFrameInfo { length = 0.2f });
				facility.m_FacilityChara.m_ThisAnimation.animations.Add(clip);
			}
		}
		// The field is named as it stands and set by name.
		SceneBuilder.Set(facility.m_FacilityChara, "m_ParentFalicity", facility);
		b.Wire(facility, prefab.transform, 1);
	}

	// Experience stars, shown when a good is collected (kept together, so that showing all of a facility's parts shows none of them).
	static GameObject[] ExpStars(SceneBuilder b, Transform parent, int count)
	{
		GameObject[] stars = new GameObject[count];
		Transform box = b.Obj("ExpStars", parent).transform;
		for (int i = 0; i < count; i++) {
			stars[i] = b.Obj("ExpStar" + i, box, typeof(ExperienceStar));
			stars[i].SetActive(false);
		}
		return stars;
	}

	// The effect of an item flying to the storage (UIGetItemAnimation): a prefab with the parts that it finds.
	static GameObject GetItemEffect(SceneBuilder b)
	{
		GameObject effect = b.Prefab((GameObject)Resources.Load("start/GetItem"));
		Paths(b, effect.transform, "UIGetItemOption", "BackLight", "Particle");
		return effect;
	}

	static void ShopWired(SceneBuilder b, GameObject island, GameObject ui)
	{
		UIController uic = ui.GetComponent<UIController>();
		// Each entry is "field:path", the path under that popup.
		PopupPaths(b, uic, "m_AnimalPopUp:UI/Counter/Count", "m_ObjectMoveAssistButtons:ButtonsParent", "m_OrderLineButton:Icon");
		// The feed of the animal popup is dragged to the animals; the popup keeps the house it was opened on.
		uic.m_AnimalPopUp.AddComponent<AnimalPopUp>();
		GameObject feed = uic.m_AnimalPopUp.transform.Find("UI").gameObject;
		// Tagged UIObject, as the order window's goods are, so it can be picked up and dragged.
		feed.tag = "UIObject";
		feed.AddComponent<exSprite>().atlas = new exAtlas();
		feed.AddComponent<BoxCollider>().size = new Vector3(80f, 80f, 1f);
		Clips(feed, 0.2f, "SelectObjectAnimation", "ReleaseObjectAnimation");
		// The facility window shows four goods, each with the four materials it takes and their numbers; it stays closed until a facility opens it.
		GameObject facility = SceneBuilder.Get<GameObject>(uic, "m_FacilityPopUp");
		var infos = new List<ProcessingFacilityUI2.Informations>();
		// Four informations with four materials each, named Info0 to Info3 and Material0 to
		// Material3.
		for (int i = 0; i < 4; i++) {
			infos.Add(new ProcessingFacilityUI2.Informations());
			Transform info = b.Obj("Info" + i, facility.transform).transform;
			infos[i].m_Material = new ItemIconSprite[4];
			for (int j = 0; j < 4; j++) {
				Transform material = b.Obj("Material" + j, info, typeof(exSprite), typeof(ItemIconSprite)).transform;
				Paths(b, material, "Number");
				infos[i].m_Material[j] = material.GetComponent<ItemIconSprite>();
			}
			b.Wire(infos[i], info, 1);
			// A good chosen opens its information (scaled up from closed), chosen again closes it; the popup closed leaves it closed.
			Animation goods = infos[i].m_GoodsInfromation.AddComponent<Animation>();
			goods.AddClip(new AnimationClip { name = "OpenDialog", length = 0.2f, endScale = Vector3.one }, "OpenDialog");
			goods.AddClip(new AnimationClip { name = "CloseDialog", length = 0.2f, endScale = new Vector3(0f, 0f, 1f) }, "CloseDialog");
			// Each information holds its CookButton (the tutorial's arrow finds the first one's, ActiveArrowOnFacilityPopupCookButton)
			// and stands closed until the code opens it.
			facility.transform.Find("CookButton").parent = infos[i].m_GoodsInfromation.transform;
			// The scale CloseDialog ends at, so the information starts closed.
			infos[i].m_GoodsInfromation.transform.localScale = new Vector3(0f, 0f, 1f);
		}
		facility.GetComponent<ProcessingFacilityUI2>().m_Infos = infos;
		// Built while active, then closed until a facility opens it.
		facility.SetActive(false);
	}
}
