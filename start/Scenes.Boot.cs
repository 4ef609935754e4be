// The boot scene, and the title's and the game's settings windows.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	public static void Boot()
	{
		SceneBuilder b = new SceneBuilder();
		// The server's host of its host list, as the scene holds it, before the boot's Awake sends its first requests.
		HTTP http = b.Obj("HTTP", null, typeof(HTTP)).GetComponent<HTTP>();
		http.HostName = SceneBuilder.Get<string[]>(http, "m_HostList")[(int)http.HttpHostType];
		http.AssetHostName = SceneBuilder.Get<string[]>(http, "m_AssetHostList")[(int)http.HttpHostType];
		UnityEngine.Object.DontDestroyOnLoad(http);
		b.Obj("WebRequest", null, typeof(WebRequest));
		// The boot scene asks the server which tutorial steps to skip; the controller stays for the game scene.
		UnityEngine.Object.DontDestroyOnLoad(b.Obj("TutorialSkipController", null, typeof(TutorialSkipController)));
		Camera titleCamera = Cam(b, "TitleCamera", UIOrigin + new Vector3(0f, 0f, -1000f), UIHalfHeight, typeof(TitleCamera));
		Camera openingCamera = Cam(b, "OpeningCamera", UIOrigin + new Vector3(0f, 0f, -1000f), UIHalfHeight);

		GameObject title = b.Obj("Title", null, typeof(Title));
		GameObject titleUI = b.Obj("TitleUI", title.transform);
		GameObject anchor = b.Obj("RightBottomAnchor", titleUI.transform);
		anchor.transform.position = UI(480f, -320f);
		b.Button("PlayMovie", anchor.transform, title, UI(380f, -260f), new Vector2(80f, 60f));
		b.Button("Config", anchor.transform, title, UI(300f, -260f), new Vector2(80f, 60f));
		b.Button("Start", titleUI.transform, title, UI(0f, -200f), new Vector2(300f, 80f));
		SceneBuilder.Set(title.GetComponent<Title>(), "startupObjects", new[] { titleUI });

		GameObject opening = b.Obj("Opening", null, typeof(Opening), typeof(Animation));
		Opening op = opening.GetComponent<Opening>();
		Clips(opening, 3f, "Fall", "Fall2");
		SceneBuilder.Set(op, "openingCamera", openingCamera);
		GameObject storyBox = b.Obj("StoryBox", opening.transform);
		SceneBuilder.Set(op, "storyBox", storyBox.transform);
		Transform[] stories = new Transform[3];
		for (int i = 0; i < stories.Length; i++) stories[i] = b.Obj("Story" + i, storyBox.transform, typeof(exSprite)).transform;
		SceneBuilder.Set(op, "stories", stories);
		SceneBuilder.Set(op, "colorTable", new Color32[2 * stories.Length]);
		SceneBuilder.Set(op, "textKeys", new[] { "GAME_TITLE", "GAME_TITLE", "GAME_TITLE" });
		MeshFilter sky = b.Obj("Bg", opening.transform, typeof(MeshFilter)).GetComponent<MeshFilter>();
		sky.sharedMesh = new Mesh { vertices = new Vector3[4] };
		SceneBuilder.Set(op, "bgMeshFilter", sky);
		GameObject star = b.Obj("Star", opening.transform, typeof(Animation), typeof(Star));
		b.Obj("starDustParticle", star.transform, typeof(ParticleEmitter));
		SceneBuilder.Set(op, "star", star.transform);
		GameObject loading = b.Obj("Loading", null);

		GameObject agreement = b.Obj("DialogAgreement", null, typeof(AgreementDialog), typeof(Animation));
		agreement.transform.position = UI(0f, 0f);
		AgreementDialog ad = agreement.GetComponent<AgreementDialog>();
		b.Button("CheckBox", agreement.transform, agreement, UI(0f, -60f), new Vector2(300f, 60f));
		ButtonManager agree = b.Button("AgreeButton", agreement.transform, agreement, UI(0f, -140f), new Vector2(300f, 60f));
		ad.AgreeButton = agree.gameObject.AddComponent<exSpriteBorder>();
		ad.AgreeButtonBoxCollider = agree.GetComponent<BoxCollider>();

		// The boot's UI, where the windows that the boot opens (BootController._InactiveDialog names them) come from their prefabs.
		GameObject ui = b.Obj("UI", null);
		ui.transform.position = UIOrigin;
		Parts(b, ui.transform, "Ruby", "Money", "EventCurrency", "BackGround:BackGroundAnimation");
		SettingsWindows(b, Dialogs(b, null, "ChargeProtection Config Friend NetworkError NetworkNoConnection Ok SerialInput WebView Advanced TextureDownloadError"));
		GameObject boot = b.Obj("BootController", null, typeof(BootController));
		BootController bc = boot.GetComponent<BootController>();
		SceneBuilder.Set(bc, "m_Title", title.GetComponent<Title>());
		SceneBuilder.Set(bc, "titleCamera", titleCamera);
		bc.openingCamera = openingCamera;
		bc.m_opening = opening.GetComponent<Opening>();
		bc.Opening = opening;
		bc.Loading = loading;
		bc.m_AgreementDialog = ad;
		b.WireAll();
		b.Activate();
	}

	static void Settings(SceneBuilder b, GameObject island, GameObject ui)
	{
		// The menu's Config button, on the shutter at the bottom left corner.
		Transform shutter = ui.transform.Find("ShutterParent");
		// The shutter stands closed, with its parts (its ClipCollider), 600 to the left of where ShutterParentManager.Start opens it;
		// UIController's m_ShutterParent is this one.
		shutter.localPosition = new Vector3(-600f, 0f, 0f);
		ui.GetComponent<UIController>().m_ShutterParent = shutter.gameObject;
		b.Button("Config", shutter, shutter.gameObject, UI(-430f, -290f), new Vector2(80f, 60f));
		var windows = new List<GameObject>();
		foreach (Transform window in ui.transform) windows.Add(window.gameObject);
		SettingsWindows(b, windows);
	}

	static void SettingsWired(SceneBuilder b, GameObject island, GameObject ui)
	{
	}

	// The parts of the settings windows, the same in the game's UI and in the boot's prefabs. Each window's buttons stand at points
	// of the window, in pixels from its centre (the screen's centre when open, 480 320).
	static void SettingsWindows(SceneBuilder b, List<GameObject> windows)
	{
		foreach (GameObject window in windows) {
			if (Array.IndexOf(SettingsWindowNames.Split(' '), window.name) < 0) continue;
			OwnTexts(window.GetComponent<DialogBase>());
			switch (window.name) {
			case "DialogConfig": ConfigWindow(b, window); break;
			case "DialogAdvanced": AdvancedWindow(b, window); break;
			case "DialogSerialInput":
				window.GetComponent<SerialInputDialog>().m_InputButton = Field(b, "InputButton", window.transform, window, -60f, 40f, 16);
				At(b, "OkButton", window.transform, window, 150f, 40f);
				break;
			case "DialogPassword":
				window.GetComponent<PasswordDialog>().m_Password = Field(b, "InputPassword", window.transform, window, -60f, 40f, 16, true);
				At(b, "OKButton", window.transform, window, 150f, 40f);
				break;
			case "DialogBirth": BirthWindow(b, window); break;
			case "DialogNetworkNoConnection":
				// The words of each reason stand in a group of their own, shown for that reason only.
				foreach (string reason in new[] { "Ruby", "LoginBonus", "Twitter" }) {
					GameObject group = b.Obj(reason + "Object", window.transform);
					SceneBuilder.Set(window.GetComponent<NetworkNoConnectionDialog>(), "m_" + reason + "Object", group);
					SceneBuilder.Get<TextMeshHelper>(window.GetComponent<NetworkNoConnectionDialog>(), "m_" + reason + "Text").transform.parent = group.transform;
				}
				break;
			case "DialogIslandName": IslandNameWindow(b, window); break;
			case "DialogTimeoutRetry": At(b, "RetryButton", window.transform, window, 0f, -100f); break;
			case "DialogLoginBonus": LoginBonusWindow(b, window); break;
			}
		}
	}

	const string SettingsWindowNames = "DialogOk DialogConfig DialogAdvanced DialogSerialInput DialogPassword DialogBirth DialogIslandName DialogLoginBonus "
		+ "DialogLoginBonusPopup DialogNetworkError DialogNetworkNoConnection DialogTimeoutRetry";

	// A window's words are its own: each of its text fields gets a child named after it (the scene's wiring shares a text of one name
	// between windows).
	static void OwnTexts(DialogBase window)
	{
		foreach (FieldInfo f in window.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			if (f.FieldType == typeof(TextMeshHelper)) f.SetValue(window, Own(f.Name.Substring(2), window.transform, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMeshHelper>());
	}

	// A part that only its window holds: made outside the scene's wiring, so that no other window's field of its name takes it.
	static GameObject Own(string name, Transform parent, params Type[] components)
	{
		GameObject part = new GameObject(name);
		part.transform.parent = parent;
		part.transform.localPosition = Vector3.zero;
		foreach (Type t in components) part.AddComponent(t);
		if (part.GetComponent<exSprite>() != null) part.GetComponent<exSprite>().atlas = new exAtlas();
		return part;
	}

	// The config window: its switches, the pages of the spending stopper and of the password, the links and the other windows' buttons.
	static void ConfigWindow(SceneBuilder b, GameObject window)
	{
		ConfigDialog config = window.GetComponent<ConfigDialog>();
		Transform top = Group(b, "TopGroup", window.transform), us = Group(b, "TopGroupUS", window.transform);
		config.m_TopGroup = top.gameObject;
		config.m_TopGroupUS = us.gameObject;
		config.m_BGMButton = Switch(b, "BGMButton", top, window, -240f, 120f, OnOffButton.ButtonType.BGM);
		config.m_SEButton = Switch(b, "SEButton", top, window, -100f, 120f, OnOffButton.ButtonType.SE);
		config.m_PushButton = Switch(b, "PushButton", top, window, 40f, 120f, OnOffButton.ButtonType.PUSH);
		config.m_StopperButton = Switch(b, "StopperButton", top, window, -240f, 50f, OnOffButton.ButtonType.STOPPER);
		config.m_SecurityButton = Switch(b, "SecurityButton", top, window, -100f, 50f, OnOffButton.ButtonType.SECURITY);
		config.m_BGMButtonUS = Switch(b, "BGMButton", us, window, -240f, 120f, OnOffButton.ButtonType.BGM);
		config.m_SEButtonUS = Switch(b, "SEButton", us, window, -100f, 120f, OnOffButton.ButtonType.SE);
		config.m_PushButtonUS = Switch(b, "PushButton", us, window, 40f, 120f, OnOffButton.ButtonType.PUSH);
		config.m_AchievementButton = At(b, "AchievementButton", top, window, 180f, 120f).gameObject;
		// The serial and advanced buttons show when the server says they are open.
		config.m_SerialButton = At(b, "SerialButton", top, window, 40f, 50f).gameObject;
		config.m_AdvancedButton = At(b, "AdvancedButton", top, window, 180f, 50f).gameObject;
		config.m_AdvancedButtonUS = At(b, "AdvancedButton", us, window, 180f, 50f).gameObject;
		config.m_SerialButton.SetActive(false);
		config.m_AdvancedButton.SetActive(false);
		config.m_AdvancedButtonUS.SetActive(false);
		config.m_PresentBoxButton = At(b, "PresentBoxButton", top, window, -240f, -20f).gameObject;
		config.m_PresentBoxButtonUS = At(b, "PresentBoxButton", us, window, -240f, -20f).gameObject;
		string[] links = { "UseButton", "RubyButton", "PrivacyButton", "TokuteiButton", "ShikinButton", "HelpButton", "LicenseButton", "ItemizeButton" };
		for (int i = 0; i < links.Length; i++) At(b, links[i], top, window, -240f + 140f * ((i + 1) % 4), -20f - 70f * ((i + 1) / 4));
		config.m_BackButton = At(b, "BackButton", window.transform, window, -300f, 200f, 80f, 80f).gameObject;
		config.m_StopperOnMessage = Label(b, "StopperOnMessage", window.transform, "Stopper on");
		config.m_StopperOffMessage = Label(b, "StopperOffMessage", window.transform, "Stopper off");
		// The password page: a new password set twice, or the password that turns it off.
		Transform security = Group(b, "SecurityGroup", window.transform);
		config.m_SecurityGroup = security.gameObject;
		Transform set = Group(b, "SetPasswordGroup", security), input = Group(b, "InputPasswordGroup", security);
		config.m_SetPasswordGroup = set.gameObject;
		config.m_InputPasswordGroup = input.gameObject;
		config.m_NewPassword = Field(b, "NewPassword", set, window, -100f, 100f, 16, true);
		config.m_ConfirmPassword = Field(b, "ConfirmPassword", set, window, -100f, 30f, 16, true);
		At(b, "SetPasswordButton", set, window, 150f, 30f);
		config.m_InputPassword = Field(b, "InputPassword", input, window, -100f, 100f, 16, true);
		At(b, "OKButton", input, window, 150f, 100f);
		config.m_SecurityOnMessage = Label(b, "SecurityOnMessage", security, "Password on");
		config.m_SecurityOffMessage = Label(b, "SecurityOffMessage", security, "Password off");
	}

	// The advanced settings: the first page, the account's entry, the registered account and its password change.
	static void AdvancedWindow(SceneBuilder b, GameObject window)
	{
		AdvancedDialog advanced = window.GetComponent<AdvancedDialog>();
		Transform first = Group(b, "First", window.transform), encourage = Group(b, "Encourage", window.transform);
		Transform entry = Group(b, "NyankoEntry", window.transform), registered = Group(b, "NyankoRegistered", window.transform);
		Transform change = Group(b, "ChangePassword", window.transform);
		advanced.m_First = first.gameObject;
		advanced.m_Encourage = encourage.gameObject;
		advanced.m_NyankoEntry = entry.gameObject;
		advanced.m_NyankoRegistered = registered.gameObject;
		advanced.m_ChangePassword = change.gameObject;
		At(b, "NyankoEntryButton", first, window, -100f, 40f);
		At(b, "GoogleEntryButton", first, window, 100f, 40f);
		At(b, "EncourageEntryButton", encourage, window, 0f, 40f);
		advanced.m_MailInputButton = Field(b, "MailInputButton", entry, window, -60f, 130f, 64);
		advanced.m_PassWordInputButton = Field(b, "PassWordInputButton", entry, window, -60f, 70f, 16, true);
		advanced.m_RePassWordInputButton = Field(b, "RePassWordInputButton", entry, window, -60f, 10f, 16, true);
		ButtonManager question = At(b, "QuestionButton", entry, window, -60f, -50f, 240f, 50f);
		advanced.m_QuestionButton = question.gameObject.AddComponent<exSpriteBorder>();
		advanced.m_QuestionText.transform.parent = question.transform;
		advanced.m_QuestionAnswerInputButton = Field(b, "QuestionAnswerInputButton", entry, window, -60f, -110f, 32);
		At(b, "EntryButton", entry, window, 180f, -110f);
		Transform questions = Group(b, "Questions", entry);
		advanced.m_Questions = questions.gameObject;
		for (int i = 1; i <= 4; i++) At(b, "Question" + i, questions, window, 180f, 190f - 60f * i);
		questions.gameObject.SetActive(false);
		advanced.m_RegisteredMailAddressTitleTextText.transform.parent = registered;
		At(b, "ChangePasswordButton", registered, window, -100f, 0f);
		At(b, "ChangeSecretQuestionButton", registered, window, 100f, 0f);
		advanced.m_OldPassWordInputButton = Field(b, "OldPassWordInputButton", change, window, -60f, 100f, 16, true);
		advanced.m_NewPassWordInputButton = Field(b, "NewPassWordInputButton", change, window, -60f, 40f, 16, true);
		advanced.m_ChangePasswordRePassWordInputButton = Field(b, "ChangePasswordRePassWordInputButton", change, window, -60f, -20f, 16, true);
		At(b, "RegistrerPassWordButton", change, window, 150f, -20f);
	}

	// The birthday asked before a ruby purchase: a year and a month, each in its own place (moved per language).
	static void BirthWindow(SceneBuilder b, GameObject window)
	{
		BirthDialog birth = window.GetComponent<BirthDialog>();
		birth.m_YearObject = Group(b, "Year", window.transform).gameObject;
		birth.m_MonthObject = Group(b, "Month", window.transform).gameObject;
		birth.m_BirthYear = Field(b, "InputYear", birth.m_YearObject.transform, window, 0f, 0f, 4);
		birth.m_BirthMonth = Field(b, "InputMonth", birth.m_MonthObject.transform, window, 0f, 0f, 2);
		At(b, "OKButton", window.transform, window, 0f, -150f);
	}

	// The island's name: the name field (a random name first), another random name, and register.
	static void IslandNameWindow(SceneBuilder b, GameObject window)
	{
		UpdateIslandNameDialog name = window.GetComponent<UpdateIslandNameDialog>();
		Transform register = Group(b, "RegisterNameObject", window.transform);
		SceneBuilder.Set(name, "m_RegisterNameObject", register.gameObject);
		SceneBuilder.Set(name, "m_NameInputKeyboard", Field(b, "NameInputButton", register, window, -60f, 40f, UpdateIslandNameDialog.JP_NAME_MAX_LENGTH));
		At(b, "RandomButton", register, window, 150f, 40f);
		At(b, "RegisterButton", register, window, 0f, -60f);
		SceneBuilder.Set(name, "m_CloseButtonObject", window.transform.Find("CloseButton").gameObject);
	}

	// The login bonus: a sheet of thirty days (the start, two days and the two sheets the rest are copied from), the cat walking to
	// today's present, the star, and the popup of today's item.
	static void LoginBonusWindow(SceneBuilder b, GameObject window)
	{
		LoginBonusDialog bonus = window.GetComponent<LoginBonusDialog>();
		Transform sheet = Group(b, "SheetObject", window.transform);
		bonus.m_SheetObject = sheet.gameObject;
		foreach (string name in new[] { "Bonus_0", "Bonus_1", "Bonus_2", "Base1", "Base2" }) {
			Transform day = Group(b, name, sheet);
			int n = name.StartsWith("Bonus_") ? int.Parse(name.Substring(6)) : 0;
			day.localPosition = new Vector3(n * 280f, n % 2 == 1 ? -120f : -50f, -1f);
			Own("Number", day, typeof(TextMesh), typeof(TextMeshHelper)).GetComponent<TextMesh>().text = n > 0 ? n.ToString() : "";
			b.Obj("border", day);
			Transform item = Own("GetItem", day, typeof(exSprite), typeof(ItemIconSprite)).transform;
			Own("ItemCount", item, typeof(TextMesh), typeof(TextMeshHelper));
			b.Obj("BackLight", item);
			b.Obj("Futa", b.Obj("Present", day).transform);
			if (name.StartsWith("Base")) day.gameObject.SetActive(false);
		}
		bonus.m_CloseButton = window.transform.Find("CloseButton").gameObject;
		// The star: tapped once today's present is shown, it puts the present's popup away.
		ButtonManager star = At(b, "Star", window.transform, window, -300f, 150f, 80f, 80f);
		bonus.m_Star = star.gameObject;
		star.gameObject.AddComponent<exSpriteAnimation>();
		// Its taps are seen by the camera that draws the interface.
		Star tapped = star.gameObject.AddComponent<Star>();
		SceneBuilder.Set(tapped, "mainCamera", b.Root("UICamera").GetComponent<Camera>());
		b.Wire(tapped, star.transform, 1);
		Transform popup = Group(b, "ItemDetailPopup", window.transform);
		bonus.m_ItemDetailPopup = popup.gameObject;
		Transform detail = Own("Item", popup, typeof(exSprite), typeof(ItemIconSprite)).transform;
		Own("ItemCount", detail, typeof(TextMesh), typeof(TextMeshHelper));
		Own("ItemName", detail, typeof(TextMesh), typeof(TextMeshHelper));
	}

	static Transform Group(SceneBuilder b, string name, Transform parent)
	{
		return b.Obj(name, parent).transform;
	}

	// A button of a window, at a point of the window.
	static ButtonManager At(SceneBuilder b, string name, Transform parent, GameObject window, float x, float y, float width = 120f, float height = 60f)
	{
		ButtonManager button = b.Button(name, parent, window, UI(x, y), new Vector2(width, height));
		button.transform.localPosition = new Vector3(x, y, 0f);
		return button;
	}

	// A field of a window that opens the on-screen keyboard and shows what was typed (stars for a password).
	static Keyboard Field(SceneBuilder b, string name, Transform parent, GameObject window, float x, float y, int length, bool secure = false)
	{
		ButtonManager button = At(b, name, parent, window, x, y, 240f, 50f);
		button.gameObject.AddComponent<TextMesh>();
		Keyboard field = button.gameObject.AddComponent<Keyboard>();
		field.info = new Keyboard.OpenInfo { text_length_max = length, secure = secure };
		return field;
	}

	// Words of a window, as its art shows them.
	static GameObject Label(SceneBuilder b, string name, Transform parent, string text)
	{
		GameObject label = b.Obj(name, parent, typeof(TextMesh));
		label.GetComponent<TextMesh>().text = text;
		return label;
	}

	// A switch of the config window: its knob moves to its on or off place, and its face says which.
	static OnOffButton Switch(SceneBuilder b, string name, Transform parent, GameObject window, float x, float y, OnOffButton.ButtonType type)
	{
		OnOffButton button = At(b, name, parent, window, x, y).gameObject.AddComponent<OnOffButton>();
		button.m_ButtonType = type;
		button.m_Button = b.Add<exSprite>("Knob", button.transform);
		button.m_Icon = b.Add<exSprite>("Icon", button.transform);
		button.m_OnGroup = Label(b, "OnGroup", button.transform, type + " on");
		button.m_OffGroup = Label(b, "OffGroup", button.transform, type + " off");
		button.m_OnPosition = new Vector3(20f, 0f, -1f);
		button.m_OffPosition = new Vector3(-20f, 0f, -1f);
		return button;
	}
}
