// The friends' part of the game scene: invites, the friend list, friends' islands, the present box and news.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	// The invite windows stand in "DialogInvite", which holds what they share (InviteDialogManager); the code finds them there.
	const string InviteDialogs = "CheckInviteMode OutputSimple Input Copy ErrorMessage TimeoutRetry";
	// The island icon that the map, the island menus and the LINE window show: its button visits the island, or opens the player's own menu.
	static GameObject s_IslandIcon;
	static GameObject s_SpeechLine;

	static void Friends(SceneBuilder b, GameObject island, GameObject ui)
	{
		UIController uic = ui.GetComponent<UIController>();
		// The interface's icons: friends (UIController.Open opens DialogCheckInviteMode), the present box, the islands' map.
		uic.m_FriendButton = UIButton(b, ui, "Friend", -400f, 250f, "Open");
		uic.m_PresentIcon = UIButton(b, ui, "PresentBox", -300f, 250f, "Open");
		uic.m_MoveFriendIslandButton = UIButton(b, ui, "MoveFriendIsland", -200f, 250f, "Open");
		// On a friend's island: home, like, favourite; the shop, coins and rubies are hidden there (their icons' parents).
		uic.m_FriendIslandUIs.Add(UIButton(b, ui, "ReturnHome", -400f, 150f, "ReturnHome"));
		uic.m_LikeButton = UIButton(b, ui, "LikeButton", -300f, 150f, "PushLikeButton");
		uic.m_FavoriteButton = UIButton(b, ui, "FavoriteButton", -200f, 150f, "PushFriendButton");
		Clips(b.Obj("Bg", uic.m_LikeButton.transform, typeof(exSpriteBorder), typeof(Animation)), 0.3f, "LikeCount");
		uic.m_LikeCount = b.Obj("LikeCount", uic.m_LikeButton.transform, typeof(TextMesh), typeof(TextMeshHelper));
		uic.m_ShopIcon = uic.m_ShopIcon ?? b.Obj("ShopIcon", ui.transform.Find("SHOP")).gameObject;
		uic.m_RubyIcon = uic.m_RubyIcon ?? b.Obj("RubyIcon", ui.transform.Find("Ruby"));
		uic.m_CoinIcon = uic.m_CoinIcon ?? b.Obj("CoinIcon", ui.transform.Find("Money"));
		uic.m_SailorSpeechYesNo = SailorYesNo(b);

		Invites(b, ui);
		Presents(b, ui.transform.Find("DialogPresentBox"));
		s_IslandIcon = IslandIcon(b);
		IslandMap(b, ui.transform.Find("DialogMoveFriendIsland"));
		Buttons(b, ui.transform.Find("DialogMyIslandMenu"), -200f, "DecoButton", "ChangeNameButton");
		Transform line = ui.transform.Find("DialogLineMatchingMenu");
		Buttons(b, line, -200f, "FriendOKButton", "RetryButton");
		SceneBuilder.Set(line.GetComponent<LineMatchingMenuDialog>(), "m_ErrorText", b.Obj("ErrorText", b.Obj("FailureObject", line).transform,
			typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>());
		SceneBuilder.Set(line.GetComponent<LineMatchingMenuDialog>(), "FailureObject", line.Find("FailureObject").gameObject);
		foreach (string name in new[] { "DialogMyIslandMenu", "DialogFriendIslandMenu", "DialogLineMatchingMenu" })
			SceneBuilder.Set(ui.transform.Find(name).GetComponent<DialogBase>(), "m_FriendIslandIcon_Prefab", s_IslandIcon.GetComponent<FriendIslandIcon>());
		Meowing(b, ui);
	}

	static void FriendsWired(SceneBuilder b, GameObject island, GameObject ui)
	{
		PopupPaths(b, ui.GetComponent<UIController>(), "m_FavoriteButton:Friend_After_Icon:Friend_Before_Icon",
			"m_LikeButton:Like_After_Icon:Like_Before_Icon");
		SceneBuilder.Set(SceneBuilder.Get<Discovery>(ui.transform.Find("DialogMoveFriendIsland").GetComponent<MoveFriendIslandDialog>(), "discovery"),
			"islandIconPrefab", s_IslandIcon);
		// The favourite's confirmation asks again before an island is taken off the favourites.
		Transform yesBack = ui.transform.Find("DialogYesBack");
		if (yesBack.Find("ButtonOK") == null) Buttons(b, yesBack, -200f, "ButtonOK", "ButtonByeBye");
		// The words that rise from an icon (a like already given) are a prefab whose text is its own.
		GameObject caution = Prefab(b, "UICautionText", typeof(UICautionText), typeof(TextMesh), typeof(TextMeshHelper));
		caution.GetComponent<UICautionText>().m_TextMeshHelper = caution.GetComponent<TextMeshHelper>();
		Scene().Find(go => go.name == "GameController" && go.transform.parent == null).GetComponent<TouchController>().m_UICautionText = caution;
		foreach (GameObject prefab in s_Prefabs) OffScene(prefab);
		s_Prefabs.Clear();
	}

	// The invite windows: the mode (invite, or be invited), the code to give with its copy, the code to enter, and their messages.
	static void Invites(SceneBuilder b, GameObject ui)
	{
		GameObject invite = b.Obj("DialogInvite", ui.transform, typeof(InviteDialogManager));
		foreach (string name in InviteDialogs.Split(' ')) ui.transform.Find("Dialog" + name).parent = invite.transform;
		Transform mode = invite.transform.Find("DialogCheckInviteMode");
		DialogInvite modeDialog = mode.GetComponent<DialogInvite>();
		modeDialog.m_InviteButton = Buttons(b, mode, -200f, "InviteButton", "BeInvitedButton")[0].gameObject;
		modeDialog.m_IsInvitedButton = mode.Find("BeInvitedButton").gameObject;
		foreach (GameObject button in new[] { modeDialog.m_InviteButton, modeDialog.m_IsInvitedButton }) button.AddComponent<exSpriteBorder>();
		invite.transform.Find("DialogOutputSimple").GetComponent<FriendNormalOutput>().m_CopyButton =
			Buttons(b, invite.transform.Find("DialogOutputSimple"), -200f, "CopyButton", "BackButton")[0].gameObject;
		Transform input = invite.transform.Find("DialogInput");
		FriendNormalInput inputDialog = input.GetComponent<FriendNormalInput>();
		Keyboard keyboard = Buttons(b, input, -200f, "InputButton", "OkButton", "BackButton")[0].gameObject.AddComponent<Keyboard>();
		keyboard.gameObject.AddComponent<TextMesh>();
		keyboard.info = new Keyboard.OpenInfo { text_length_max = 8 };
		inputDialog.m_InputButton = keyboard;
		inputDialog.m_AlreadyInputSerialGameObject = b.Obj("AlreadyInputSerial", input);
		inputDialog.m_AlreadyInputText = b.Obj("AlreadyInputText", inputDialog.m_AlreadyInputSerialGameObject.transform, typeof(TextMesh), typeof(TextMeshHelper))
			.GetComponent<TextMeshHelper>();
		inputDialog.m_FailureText = b.Obj("FailureText", input, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>();
		inputDialog.m_FailureText.gameObject.SetActive(false);
		Buttons(b, invite.transform.Find("DialogCopy"), -200f, "OkButton");
		// The copy window holds its own class only: no DialogTimeoutRetry (OpenInviteDialog asks for one), whose default button would queue
		// the island's window.
		SceneBuilder.Whole(invite.transform.Find("DialogCopy").gameObject);
		Buttons(b, invite.transform.Find("DialogErrorMessage"), -200f, "OkButton");
	}

	// The present box: four presents a page, each a button with its name, words and icon.
	static void Presents(SceneBuilder b, Transform box)
	{
		PresentBoxDialog presents = box.GetComponent<PresentBoxDialog>();
		presents.m_ButtonList = new GameObject[4];
		for (int i = 0; i < presents.m_ButtonList.Length; i++) {
			GameObject present = b.Button("Present" + i, box, box.gameObject, UI(-240f + 160f * i, 50f), new Vector2(140f, 120f)).gameObject;
			present.AddComponent<PresentDetail>();
			Parts(b, present.transform, "PresentName:TextMeshHelper", "PresentDetail:TextMeshHelper", "PresentIcon:ItemIconSprite");
			presents.m_ButtonList[i] = present;
		}
		ButtonManager[] pages = Buttons(b, box, -200f, "AcceptMultiple", "PagePrev", "PageNext");
		presents.m_AcceptAllButton = pages[0].gameObject;
		presents.m_PagePrevButton = pages[1].gameObject;
		presents.m_PageNextButton = pages[2].gameObject;
	}

	// The islands' map: its modes (recommended, fans, favourites), six islands a page in two rows, the pages' arrows, and the way to connect.
	static void IslandMap(SceneBuilder b, Transform map)
	{
		MoveFriendIslandDialog dialog = map.GetComponent<MoveFriendIslandDialog>();
		ButtonManager[] modes = Buttons(b, map, -200f, "RecommendButton", "FanButton", "FavoriteButton", "ConnectButton");
		SceneBuilder.Set(dialog, "modeSelectButtons", new[] { modes[0].gameObject, modes[1].gameObject, modes[2].gameObject });
		SceneBuilder.Set(dialog, "modeTitles", new[] { b.Obj("RecommendTitle", map), b.Obj("FanTitle", map), b.Obj("FavoriteTitle", map) });
		SceneBuilder.Set(dialog, "sideButtons", new[] { b.Button("LeftArrow", map, map.gameObject, UI(-420f, 0f), new Vector2(80f, 120f)).gameObject,
			b.Button("RightArrow", map, map.gameObject, UI(420f, 0f), new Vector2(80f, 120f)).gameObject });
		IslandBox box = b.Obj("IslandBox", map, typeof(IslandBox)).GetComponent<IslandBox>();
		SceneBuilder.Set(box, "islandParent", b.Obj("Islands", box.transform).transform);
		SceneBuilder.Set(box, "islandIconPrefab", s_IslandIcon);
		SceneBuilder.Set(box, "islandScale", new[] { Vector3.one, Vector3.one, Vector3.one, Vector3.one, Vector3.one, Vector3.one });
		b.Obj("Group", box.transform, typeof(IslandGroup)).GetComponent<IslandGroup>().positions = new[] {
			new Vector2(-240f, 100f), new Vector2(0f, 100f), new Vector2(240f, 100f), new Vector2(-240f, -50f), new Vector2(0f, -50f), new Vector2(240f, -50f) };
		SceneBuilder.Set(dialog, "islandBox", box);
	}

	// An island's icon (a prefab): its name, its size, its shop, its fireworks, and the button that visits it.
	static GameObject IslandIcon(SceneBuilder b)
	{
		GameObject icon = Prefab(b, "FriendIslandIcon", typeof(FriendIslandIcon));
		FriendIslandIcon fi = icon.GetComponent<FriendIslandIcon>();
		ButtonManager button = b.Button("Button", icon.transform, icon, Vector3.zero, new Vector2(150f, 100f));
		button.MethodToEnded = "PushIsland";
		SceneBuilder.Set(fi, "button", button.gameObject);
		GameObject graphics = b.Obj("Graphics", icon.transform, typeof(Animation));
		Clips(graphics, 0.3f, "OpenIsland");
		SceneBuilder.Set(fi, "graphics", graphics.transform);
		GameObject name = b.Obj("Name", icon.transform);
		SceneBuilder.Set(fi, "nameObject", name);
		SceneBuilder.Set(fi, "nameText", b.Obj("NameText", name.transform, typeof(TextMesh), typeof(MeshRenderer)).GetComponent<TextMesh>());
		SceneBuilder.Set(fi, "textBackGround", b.Obj("TextBackGround", name.transform, typeof(exSpriteBorder)).GetComponent<exSpriteBorder>());
		return icon;
	}

	// The windows that connect with other players: by voice (Meowing, which searches where the players are) or by LINE.
	static void Meowing(SceneBuilder b, GameObject ui)
	{
		Transform select = ui.transform.Find("DialogConnectMethodSelect");
		Buttons(b, select, -200f, "VoiceButton", "LineButton");
		Buttons(b, ui.transform.Find("DialogConnectMethodMeowing"), -200f, "Button_Start", "Close");
		// The LINE invitation that the captain says (a prefab): send it by LINE, copy it, or try again for the user's id.
		s_SpeechLine = Prefab(b, "SpeechCaptainLine", typeof(SpeechCaptainLine), typeof(Animation));
		Clips(s_SpeechLine, 0.3f, "OpenDialog", "CloseDialog");
		SpeechCaptainLine speech = s_SpeechLine.GetComponent<SpeechCaptainLine>();
		speech.LineObjects = b.Obj("LineObjects", s_SpeechLine.transform);
		speech.RetryObjects = b.Obj("RetryObjects", s_SpeechLine.transform);
		speech.m_LineButton = Buttons(b, speech.LineObjects.transform, s_SpeechLine, -100f, "LINEButton", "CopyButton")[0].gameObject;
		Buttons(b, speech.RetryObjects.transform, s_SpeechLine, -100f, "RetryButton");
		SceneBuilder.Set(select.GetComponent<ConnectMethodSelect>(), "speechLinePrefab", s_SpeechLine);

		// The search: its four views (search, the players found, the request, the location's error), each with its own close button.
		Transform search = ui.transform.Find("DialogSearchMeowing");
		SearchMeowingDialog dialog = search.GetComponent<SearchMeowingDialog>();
		var views = new List<GameObject>();
		foreach (string view in new[] { "Search", "ShowList", "Request", "LocationError" }) views.Add(b.Obj(view, search));
		Buttons(b, views[0].transform, search.gameObject, -200f, "Button_Search");
		Buttons(b, views[3].transform, search.gameObject, -200f, "CloseButton");
		// Its inner parts (made with the window, so not wired as empty ones are): the views, the close button, the list, the meows.
		object state = SceneBuilder.Get<object>(dialog, "m_CState");
		SceneBuilder.Set(state, "m_ChangeGameObject", views);
		object close = Activator.CreateInstance(state.GetType().Assembly.GetType("SearchMeowingDialog+CCloseButton"), true);
		SceneBuilder.Set(close, "m_CloseButton", search.Find("CloseButton").gameObject);
		SceneBuilder.Set(state, "m_CloseButton", close);
		b.Wire(state, search, 0);
		SceneBuilder.Set(SceneBuilder.Get<object>(dialog, "m_List"), "m_listRoot", b.Obj("List", views[1].transform).transform);
		object meows = SceneBuilder.Get<object>(dialog, "m_MeowingButton");
		SceneBuilder.Set(meows, "m_PrefabMeowing", Prefab(b, "MeowingEffect", typeof(MeowingEffect), typeof(exSprite)));
		SceneBuilder.Set(meows, "m_Pointer", b.Obj("Pointer", b.Obj("PointerParent", views[0].transform).transform, typeof(Animation)).GetComponent<Animation>());
		b.Wire(meows, search, 0);
	}

	// The sailor's yes-or-no question (a prefab): the favourite's confirmation.
	static GameObject SailorYesNo(SceneBuilder b)
	{
		GameObject speech = Prefab(b, "SailorSpeechYesNo", typeof(SailorYesNoDialog), typeof(Animation));
		Buttons(b, speech.transform, -200f, "ButtonOK", "ButtonNG");
		return speech;
	}

	// A prefab made here: built and wired as the scene's objects are, asleep, then kept out of the scene (OffScene).
	static readonly List<GameObject> s_Prefabs = new List<GameObject>();

	static GameObject Prefab(SceneBuilder b, string name, params Type[] components)
	{
		GameObject prefab = b.Obj(name, null, components);
		s_Prefabs.Add(prefab);
		return prefab;
	}

	// As Unity keeps a prefab: an asset outside the scene, whose objects are neither woken, updated nor touched; copies of it are.
	static void OffScene(GameObject prefab)
	{
		foreach (Transform t in prefab.GetComponentsInChildren<Transform>(true)) Scene().Remove(t.gameObject);
		typeof(GameObject).GetField("m_Active", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(prefab, true);
	}

	// The objects of the scene, as the engine stand-in keeps them.
	static List<GameObject> Scene()
	{
		return (List<GameObject>)typeof(Engine).GetField("s_GameObjects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	}

	// An icon of the interface that sends its method to UIController when touched.
	static GameObject UIButton(SceneBuilder b, GameObject ui, string name, float x, float y, string method)
	{
		ButtonManager button = b.Button(name, ui.transform, ui, UI(x, y), new Vector2(90f, 90f));
		button.MethodToEnded = method;
		return button.gameObject;
	}

	// A window's buttons in a row at height y, left to right from x = -240, 160 apart (screen points 240, 400, 560, 720).
	static ButtonManager[] Buttons(SceneBuilder b, Transform window, float y, params string[] names)
	{
		return Buttons(b, window, window.gameObject, y, names);
	}

	// The same, in a part of a window, sending to the window.
	static ButtonManager[] Buttons(SceneBuilder b, Transform parent, GameObject window, float y, params string[] names)
	{
		ButtonManager[] buttons = new ButtonManager[names.Length];
		for (int i = 0; i < names.Length; i++) {
			buttons[i] = b.Button(names[i], parent, window, UI(-240f + 160f * i, y), new Vector2(140f, 60f));
			buttons[i].transform.localPosition = new Vector3(-240f + 160f * i, y, 0f);
		}
		return buttons;
	}

	// The scene between two islands: it loads the game scene again with the island to visit, or the player's own.
	public static void SwitchFriendIsland()
	{
		SceneBuilder b = new SceneBuilder();
		b.Obj("FriendIslandSwitch", null, typeof(FriendIslandSwitch));
		b.WireAll();
		b.Activate();
	}
}
