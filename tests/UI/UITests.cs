// The ui part: dialogs opened through UIController/DialogManager as the game opens them and closed by their
// buttons, tapped through the UI camera on the engine stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// In xUnit's Engine collection, these tests run one at a time with the other classes of that
/// collection. Each test resets and refills the engine's static scene, DialogManager and
/// UIController, so two of them must not run at once.
/// </summary>
[Collection("Engine")]
public class UITests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own persistent data
	/// directory, named by a fresh Guid and deleted in Dispose.
	/// </summary>
	readonly string m_DataDir = Path.Combine(Path.GetTempPath(), "ui-tests-" + Guid.NewGuid());
	/// <summary>
	/// The UI root that AddDialog parents every dialog to; it stays at the world origin, which the
	/// screen points of the buttons rely on.
	/// </summary>
	Transform m_UI;

	/// <summary>
	/// Runs before each test: it points the engine at a clean data directory and the source
	/// Resources, then resets the engine and the dialog statics before building the UI camera, the
	/// UI root and the background.
	/// </summary>
	public UITests()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_DataDir);
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(SrcDir(), "Resources"));
		UnityEngine.Engine.Reset();
		// With a frame time of 0.1, the ten frames that Frames runs by default add up to 1.0. That
		// is more than the 0.3 length of each dialog's open and close clips.
		UnityEngine.Engine.FrameTime = 0.1f;
		// A 640 by 960 screen with an orthographic size of 480 (half the height) gives one world
		// unit per pixel. With the camera on the origin, the screen point (320, 480) is world (0,
		// 0).
		UnityEngine.Engine.SetScreenSize(640, 960);
		DialogManager.I.ResetStaticValues();
		UIController.ResetStaticValues();
		GameObject cam = new GameObject("UICamera");
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 480f;
		// Placed at z -1000, in front of the button colliders at z 0.
		cam.transform.position = new Vector3(0f, 0f, -1000f);
		cam.AddComponent<UICamera>();
		m_UI = new GameObject("UI").transform;
		// Empty Ruby, Money and EventCurrency children under the UI root, where the scene has
		// them.
		foreach (string name in new[] { "Ruby", "Money", "EventCurrency" })
			new GameObject(name).transform.parent = m_UI;
		GameObject bg = new GameObject("BackGround");
		bg.AddComponent<MeshRenderer>();
		// The background's border sprite gets a BoxCollider and is wired into
		// BackGroundAnimation's m_BackGround field. Dispose clears BackGroundAnimation.sInstance
		// between tests.
		exSpriteBorder border = new GameObject("Bg").AddComponent<exSpriteBorder>();
		border.gameObject.AddComponent<BoxCollider>();
		border.transform.parent = bg.transform;
		Wire(bg.AddComponent<BackGroundAnimation>(), "m_BackGround", border);
	}

	/// <summary>
	/// Runs after each test, whether or not it went online: it stops the server, clears the
	/// background's static instance, resets the engine, unsets both paths and removes the data
	/// directory with all it holds.
	/// </summary>
	public void Dispose()
	{
		GameServer.Stop();
		BackGroundAnimation.sInstance = null;
		UnityEngine.Engine.Reset();
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
		// A test may save nothing, in which case the directory was never made.
		if (Directory.Exists(m_DataDir)) Directory.Delete(m_DataDir, true);
	}

	/// <summary>
	/// CallerFilePath fills in this source file's path at compile time. From tests/UI/UITests.cs,
	/// the directory tests/UI plus ".." twice reaches the root, so the result is root/src.
	/// </summary>
	static string SrcDir([CallerFilePath] string path = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "..", "src"));
	}

	// The game scene's UIController, the shutter it closes, and a user made on the server stand-in.
	static ServerUser Online()
	{
		// The server is started before HTTP is pointed at localhost and started, so the first
		// request has something to answer it.
		GameServer.Start();
		Singleton<HTTP>.I.HttpHostType = HTTP_HOST.LOCALHOST;
		Singleton<HTTP>.I.Start();
		GameObject holder = new GameObject("UIController");
		// The holder stays inactive for the whole test; UIController and ShutterParentManager are
		// reached through the sInstance fields set here.
		holder.SetActive(false);
		UIController.sInstance = holder.AddComponent<UIController>();
		UIController.sInstance.m_NetworkConnectPanel = new GameObject("NetworkConnectPanel");
		UIController.sInstance.m_FacilityPopUp = new GameObject("FacilityPopUp");
		UIController.sInstance.m_FacilityPopUp.SetActive(false);
		UIController.sInstance.m_PresentIcon = new GameObject("PresentIcon");
		UIController.sInstance.RubyCount = new GameObject("RubyCount").AddComponent<TextMeshHelper>();
		UIController.sInstance.RubyCount.gameObject.AddComponent<TextMesh>();
		ShutterParentManager.sInstance = holder.AddComponent<ShutterParentManager>();
		ShutterParentManager.sInstance.m_ItemInformation = new GameObject("ItemInformation").transform;
		ShutterParentManager.sInstance.m_ItemInformation.gameObject.SetActive(false);
		ShutterParentManager.sInstance.m_SortFrames = new Transform[0];
		ProcessingFacilityUI2 facility = UIController.sInstance.m_FacilityPopUp.AddComponent<ProcessingFacilityUI2>();
		facility.m_ReserveAnimation = facility.gameObject.AddComponent<FacilityReserveAnimation>();
		facility.m_Infos = new List<ProcessingFacilityUI2.Informations>();
		// Four Informations slots, each with its own GoodsInformation object.
		for (int i = 0; i < 4; i++)
			facility.m_Infos.Add(new ProcessingFacilityUI2.Informations { m_GoodsInfromation = new GameObject("GoodsInformation") });
		WebRequest web = new GameObject("WebRequest").AddComponent<WebRequest>();
		// The create request is answered asynchronously, so the player loop runs until
		// m_CreateFlag is set. The new user is then the last in GameServer.Users, provided no
		// other user was made in between.
		web.CreateUserData();
		RunUntil(() => web.m_CreateFlag);
		return GameServer.Users.Last();
	}

	// The game scene's GameController and PlayerController with the item table from Resources.
	static void Game()
	{
		// One item table, loaded once and shared by GameController and PlayerController.
		ItemListParam items = Resources.Load<ItemListParam>("ItemListParam.param");
		GameObject holder = new GameObject("GameController");
		holder.SetActive(false);
		GameController.sInstance = holder.AddComponent<GameController>();
		GameController.sInstance.m_ItemList = items;
		GameController.sInstance.itemAtlasList = new exAtlas[0];
		GameObject player = new GameObject("PlayerController");
		player.SetActive(false);
		PlayerController controller = player.AddComponent<PlayerController>();
		controller.m_ItemList = items;
		controller.m_AcceptedPresentIds = new List<int>();
		// The chained assignment gives PlayerController and GameController the same
		// LevelController object.
		controller.m_LvController = GameController.sInstance.m_LevelController = Resources.Load<LevelController>("LevelController.param");
		// Activated only after its item list, present ids and level controller are set, so
		// whatever PlayerController does on activation finds them in place.
		player.SetActive(true);
	}

	// Runs the player loop until the server's answer has been handled.
	static void RunUntil(Func<bool> done)
	{
		// At most 300 frames, with a 5 ms sleep after each to give the server's reply time to
		// arrive. The assert checks done once more and fails the test if it never came true.
		for (int i = 0; i < 300 && !done(); i++) {
			UnityEngine.Engine.RunFrames(1);
			Thread.Sleep(5);
		}
		Assert.True(done());
	}

	// A serialized field of a prefab, set as the scene file would.
	static void Wire(object target, string field, object value)
	{
		// Finds a public or non-public instance field by name. A misspelled name makes GetField
		// return null, and SetValue then throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	// A dialog prefab in the UI root, inactive until opened, in UIController's dialog list as the scene holds it.
	T AddDialog<T>(string name) where T : DialogBase
	{
		GameObject go = new GameObject(name);
		go.transform.parent = m_UI;
		// Registered with UIController before any component is added, so UIController.OpenDialog
		// and the Open… helpers can find the dialog by its object name.
		UIController.AddDialog(go);
		Animation animation = go.AddComponent<Animation>();
		// Clips of length 0.3 under the names OpenDialog and CloseDialog; a default Frames call
		// runs past either one.
		animation.AddClip(new AnimationClip { length = 0.3f }, "OpenDialog");
		animation.AddClip(new AnimationClip { length = 0.3f }, "CloseDialog");
		// Made inactive before T is added, so the dialog starts closed and its fields below are
		// set while it is inactive.
		go.SetActive(false);
		T dialog = go.AddComponent<T>();
		dialog.m_usedMaterial = new Material[0];
		dialog.m_Flick = new DialogBase.FlickerParam();
		return dialog;
	}

	static TextMeshHelper AddText(DialogBase dialog, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = dialog.transform;
		go.AddComponent<TextMesh>();
		// Text reads the TextMesh, not this helper.
		return go.AddComponent<TextMeshHelper>();
	}

	// A button of the dialog at a screen point: a collider tagged Button whose release calls ButtonReleased.
	static Vector2 AddButton(DialogBase dialog, string name, float x)
	{
		return AddButtonTo(new GameObject(name), dialog, x);
	}

	static Vector2 AddButtonTo(GameObject go, DialogBase dialog, float x)
	{
		go.tag = "Button";
		go.transform.parent = dialog.transform;
		go.transform.localPosition = new Vector3(x, 0f, 0f);
		// A 100 by 100 collider, so a tap on the returned centre point hits it. Buttons placed 150
		// apart, as in these tests, don't overlap.
		go.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
		ButtonManager button = go.AddComponent<ButtonManager>();
		button.CallBackClass = dialog.gameObject;
		button.MethodToEnded = "ButtonReleased";
		// The dialog sits at the origin under the UI root, so local x maps to screen x + 320 at
		// screen y 480. For example, x = -150 gives the tap point (170, 480).
		return new Vector2(320f + x, 480f);
	}

	static void Frames(int n = 10)
	{
		UnityEngine.Engine.RunFrames(n);
	}

	static string Text(TextMeshHelper text)
	{
		return text.GetComponent<TextMesh>().text;
	}

	// A field that opens the device keyboard, which gives back what is typed.
	static Keyboard AddKeyboard(DialogBase dialog, string name, float x, bool secure)
	{
		Keyboard keyboard = AddText(dialog, name).gameObject.AddComponent<Keyboard>();
		// With secure set, typed text shows as stars; the password test expects "****" for "9999".
		// A field holds at most 16 characters.
		keyboard.info = new Keyboard.OpenInfo { text_length_max = 16, secure = secure };
		// The keyboard's own object is made a button, so a tap on it opens the keyboard.
		AddButtonTo(keyboard.gameObject, dialog, x);
		return keyboard;
	}

	OkDialog AddOkDialog()
	{
		OkDialog ok = AddDialog<OkDialog>("DialogOk");
		ok.Text = AddText(ok, "Text");
		// Found again later by its name, CloseButton, through transform.Find and Screen.
		AddButton(ok, "CloseButton", 250f);
		return ok;
	}

	/// <summary>
	/// Taps the field to open the keyboard, then types and lets frames run so the dialog sees the
	/// text. An empty string is typed as it stands.
	/// </summary>
	static void Type(Keyboard keyboard, string text)
	{
		UnityEngine.Engine.Tap(Screen(keyboard.transform));
		Frames();
		UnityEngine.Engine.Type(text);
		Frames();
	}

	static void Tap(Vector2 at)
	{
		UnityEngine.Engine.Tap(at);
		Frames();
	}

	static Vector2 Screen(Transform button)
	{
		// The same mapping as AddButtonTo, for buttons looked up by name rather than kept from
		// AddButton.
		return new Vector2(320f + button.localPosition.x, 480f);
	}

	[Fact]
	public void YesNoDialogOpensThroughUIControllerAndClosesWithItsYesButton()
	{
		YesNoDialog dialog = AddDialog<YesNoDialog>("DialogYesNo");
		dialog.Text = AddText(dialog, "Text");
		Vector2 yes = AddButton(dialog, "ButtonOK", -150f);
		AddButton(dialog, "ButtonByeBye", 150f);
		int yesCount = 0, noCount = 0;

		// Only the yes callback may run, and only once; the counters check both.
		UIController.OpenYesNoDialog("", "Sell it?", () => yesCount++, () => noCount++);
		Frames();
		Assert.True(dialog.gameObject.activeSelf);
		Assert.Equal(PanelState.OPENED, dialog.GetState());
		Assert.True(DialogManager.I.IsForefront(dialog));
		Assert.Equal("Sell it?", dialog.Text.GetComponent<TextMesh>().text);

		UnityEngine.Engine.Tap(yes);
		Frames();
		Assert.False(dialog.gameObject.activeSelf);
		Assert.False(DialogManager.I.IsShowingDialog());
		Assert.Equal(1, yesCount);
		Assert.Equal(0, noCount);
	}

	[Fact]
	public void PasswordIsCheckedByTheServerAndAWrongOneShowsItsError()
	{
		ServerUser user = Online();
		// The server user's password; "9999" and an empty field are refused, and "1234" passes.
		user.SettingPassword = "1234";
		PasswordDialog dialog = AddDialog<PasswordDialog>("DialogPassword");
		dialog.m_Password = AddKeyboard(dialog, "InputPassword", -200f, true);
		Vector2 ok = AddButton(dialog, "OKButton", 0f);
		OkDialog error = AddOkDialog();
		int passed = 0;

		UIController.OpenPasswordDialog(() => passed++);
		Frames();
		Type(dialog.m_Password, "9999");
		Assert.Equal("****", dialog.m_Password.GetComponent<TextMesh>().text);
		Tap(ok);
		// The refusal comes from the server's reply, so frames run until the error dialog has
		// finished opening.
		RunUntil(() => error.GetState() == PanelState.OPENED);
		Assert.Equal(GameString.GetString("SAFETY_ERROR_PASSWORD_COMPARE"), Text(error.Text));
		Assert.True(DialogManager.I.IsForefront(error));
		Assert.Equal(0, passed);

		Tap(Screen(error.transform.Find("CloseButton")));
		Assert.False(error.gameObject.activeSelf);
		// Closing the error gives the front back to the password dialog, which stays open for the
		// next try.
		Assert.True(DialogManager.I.IsForefront(dialog));
		Type(dialog.m_Password, "");
		Tap(ok);
		RunUntil(() => error.GetState() == PanelState.OPENED);
		Assert.Equal(0, passed);

		Tap(Screen(error.transform.Find("CloseButton")));
		Type(dialog.m_Password, "1234");
		Tap(ok);
		// The callback runs once the server accepts; the extra frames let the password dialog
		// finish closing.
		RunUntil(() => passed == 1);
		Frames();
		Assert.False(dialog.gameObject.activeSelf);
		Assert.False(DialogManager.I.IsShowingDialog());
	}

	static GameObject Child(DialogBase dialog, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = dialog.transform;
		return go;
	}

	[Fact]
	public void BirthDialogRejectsAnInvalidBirthdayAndSendsAValidOne()
	{
		ServerUser user = Online();
		BirthDialog birth = AddDialog<BirthDialog>("DialogBirth");
		birth.m_BirthYear = AddKeyboard(birth, "InputYear", -200f, false);
		birth.m_BirthMonth = AddKeyboard(birth, "InputMonth", -50f, false);
		birth.m_OKText = AddText(birth, "OKText");
		birth.m_BirthTitle = AddText(birth, "Title");
		birth.m_BirthSubTitle = AddText(birth, "SubTitle");
		birth.m_FailureText = AddText(birth, "Failure");
		birth.m_YearText = AddText(birth, "YearText");
		birth.m_MonthText = AddText(birth, "MonthText");
		birth.m_YearObject = Child(birth, "Year");
		birth.m_MonthObject = Child(birth, "Month");
		Vector2 ok = AddButton(birth, "OKButton", 100f);
		OkDialog done = AddOkDialog();

		UIController.OpenDialog("DialogBirth");
		Frames();
		Assert.Equal(PanelState.OPENED, birth.GetState());
		Assert.False(birth.m_FailureText.gameObject.activeSelf);

		// Four refused inputs: a year of 1899, month 13, an empty month and a year that is not a
		// number. Each shows the failure text, empties the year field and leaves the dialog open.
		foreach (string[] input in new[] { new[] { "1899", "5" }, new[] { "2000", "13" }, new[] { "2000", "" }, new[] { "year", "4" } }) {
			Type(birth.m_BirthYear, input[0]);
			Type(birth.m_BirthMonth, input[1]);
			Tap(ok);
			Assert.True(birth.m_FailureText.gameObject.activeSelf);
			Assert.Equal("", birth.m_BirthYear.GetText());
			Assert.True(birth.gameObject.activeSelf);
		}
		// Nothing refused reached the server, so the user has no birthday yet.
		Assert.Null(user.Birthday);

		Type(birth.m_BirthYear, "2000");
		Type(birth.m_BirthMonth, "4");
		Tap(ok);
		RunUntil(() => done.GetState() == PanelState.OPENED);
		Assert.False(birth.gameObject.activeSelf);
		// Year 2000 and month 4 are stored as 2000-04-01, with the day set to 1.
		Assert.StartsWith("2000-04-01", user.Birthday);
		Assert.Equal(GameString.GetString("PURCHASE_AGE_AUTH_OK_BODY", false, true), Text(done.Text));
	}

	[Fact]
	public void RubyPurchaseGoesToTheStoreAndStaysUnpaid()
	{
		ServerUser user = Online();
		Game();
		AddRubyDialog shop = AddDialog<AddRubyDialog>("DialogAddRuby");
		shop.m_PanalProtect2 = Child(shop, "Protect");
		shop.m_PanalProtect2.SetActive(false);
		// Ten rubies for a price of 120, under a product id built from the bundle identifier.
		PurchaseItemModel item = new PurchaseItemModel { productId = Property.BundleIdentifier + ".ruby10", goldCount = 10, priceTaxInclude = 120 };
		// Property.release is static, so the finally block sets it back and later tests don't see
		// it.
		Property.release = true;
		try {
			AddRubyDialog.Purchase(item);
			// The protect panel shows at once, before any frame runs.
			Assert.True(shop.m_PanalProtect2.activeSelf);
			Frames(30);
		}
		finally {
			Property.release = false;
		}
		// After 30 frames neither the player nor the server user has any rubies: the purchase went
		// out but nothing was paid in.
		Assert.Equal(0, PlayerController.GetRuby());
		Assert.Equal(0, user.Gold);
	}

	[Fact]
	public void EffectsPlayAndEnd()
	{
		Online();
		GameObject rubyIcon = new GameObject("RubyIcon");
		rubyIcon.AddComponent<Animation>().AddClip(new AnimationClip { length = 0.5f }, "CoinShake");
		UIController.sInstance.m_RubyIcon = rubyIcon;
		GameObject ruby = new GameObject("GetRuby");
		exSprite sprite = ruby.AddComponent<exSprite>();
		ruby.AddComponent<UIGetRubyAnimation>().m_AddRubyCount = 100;
		ruby.transform.localPosition = new Vector3(3f, 3f, 0f);
		Frames(2);
		// Two frames in, the ruby sprite is at scale 1.5 and has left its starting place, while
		// the icon has not started shaking yet.
		Assert.Equal(new Vector2(1.5f, 1.5f), sprite.scale);
		Assert.NotEqual(new Vector3(3f, 3f, 0f), ruby.transform.localPosition);
		Assert.False(rubyIcon.animation.isPlaying);
		// Up to 20 single frames, stopping on the first frame the icon's animation plays.
		for (int i = 0; i < 20 && !rubyIcon.animation.isPlaying; i++) UnityEngine.Engine.RunFrames(1);
		Assert.True(rubyIcon.animation.IsPlaying("CoinShake"));
		Assert.Equal(Color.clear, sprite.color);
		Frames(20);
		// UnityEngine.Object overloads ==, so a destroyed object equals null even while this
		// reference still holds it.
		Assert.True(ruby == null);

		ShakeFontAnimation shake = new GameObject("AddNumber").AddComponent<ShakeFontAnimation>();
		Frames(1);
		// The shake text hides itself after one frame and shows only once StartShakeAnimation is
		// called.
		Assert.False(shake.gameObject.activeSelf);
		shake.StartShakeAnimation(3);
		Frames(30);
		Assert.True(shake.gameObject.activeSelf);
		Frames(40);
		Assert.False(shake.gameObject.activeSelf);
	}

	[Fact]
	public void CoinsAreBoughtInTheCoinShopWithRubies()
	{
		ServerUser user = Online();
		Game();
		// The server user starts with 30 rubies, of which the 10-ruby pack takes 10.
		user.Gold = 30;
		TextMeshHelper hud = new GameObject("MoneyCount").AddComponent<TextMeshHelper>();
		hud.gameObject.AddComponent<TextMesh>();
		hud.gameObject.AddComponent<MoneyCounterManager>();
		AddMoneyDialog shop = AddDialog<AddMoneyDialog>("DialogAddMoney");
		for (int i = 0; i < 6; i++) {
			shop.m_CoinCountText[i] = AddText(shop, "Coin" + i);
			shop.m_RubyCountText[i] = AddText(shop, "Ruby" + i);
		}
		shop.m_TitleText = AddText(shop, "Title");
		Vector2 item01 = AddButton(shop, "Button_money01", -200f);
		UseRubyDialog use = AddDialog<UseRubyDialog>("DialogUseRuby");
		use.m_DescriptionFont = AddText(use, "Description");
		use.m_DescriptionFont.gameObject.AddComponent<MeshRenderer>();
		use.m_NormalCountFont = AddText(use, "Count");
		use.m_CoinCountText = AddText(use, "CoinCount");
		use.m_TextRubyIcon = Child(use, "TextRubyIcon").transform;
		use.m_UISprite = Child(use, "Icon").AddComponent<exSprite>();
		use.m_NormalButtonList = Child(use, "NormalButtons");
		// These two fields are set through Wire rather than directly.
		Wire(use, "m_SkipTimeButtonList", Child(use, "SkipTimeButtons"));
		Wire(use, "m_SkipTimeSingleButtonList", Child(use, "SkipTimeSingleButtons"));
		use.m_GrowMeter = Child(use, "GrowMeter");
		use.m_ShortageItemSprites = Child(use, "ShortageItems");
		use.m_TargetItemList = new List<ItemList>();
		Vector2 ok = AddButton(use, "ButtonOK", 200f);

		UIController.OpenDialog("DialogAddMoney");
		Frames();
		Assert.Equal("10000", Text(shop.m_CoinCountText[0]));
		Assert.Equal("10", Text(shop.m_RubyCountText[0]));
		Tap(item01);
		Assert.Equal(PanelState.OPENED, use.GetState());
		// The ruby confirmation opens over the coin shop, which stays open beneath it.
		Assert.True(DialogManager.I.HasOpenedDialog(shop));
		Assert.Equal(string.Format(GameString.GetString("USE_RUBY_TEXT_6"), "10"), Text(use.m_DescriptionFont));
		Assert.Equal("10000 " + GameString.GetString("COIN_COUNT"), Text(use.m_CoinCountText));

		Tap(ok);
		// 30 minus the 10 rubies leaves 20 on the server once the purchase is answered.
		RunUntil(() => user.Gold == 20);
		Assert.Equal(10000, PlayerController.GetMoney());
		Frames(15);
		// The money counter needs the extra frames to reach 10000.
		Assert.Equal("10000", Text(hud));
		Assert.False(use.gameObject.activeSelf);
		// With the confirmation closed, the coin shop is in front again.
		Assert.True(DialogManager.I.IsForefront(shop));
	}

	// The caution dialog that tells what is missing, as the scene holds it.
	CautionDialog AddCautionDialog()
	{
		CautionDialog caution = AddDialog<CautionDialog>("DialogCaution");
		caution.m_InformationMain = Child(caution, "InformationMain").transform;
		caution.m_FacilityMaterialItems = Child(caution, "FacilityMaterialItems").transform;
		caution.m_UseRubyButton = Child(caution, "UseRubyButton");
		caution.m_AddRubyButton = Child(caution, "AddRubyButton");
		caution.m_HintIcon = Child(caution, "HintIcon");
		caution.m_HintSprite = Child(caution, "HintSprite").AddComponent<exSprite>();
		caution.m_UIAtlas = new exAtlas();
		caution.m_CautionText = AddText(caution, "CautionText");
		caution.m_HintText = AddText(caution, "HintText");
		GameObject target = Child(caution, "TargetItem");
		target.AddComponent<exSprite>();
		caution.m_TargetItemSprite = target.AddComponent<ItemIconSprite>();
		GameObject counter = Child(caution, "Counter");
		caution.m_TargetItemCounterBorder = counter.AddComponent<exSpriteBorder>();
		caution.m_TargetItemCount = AddText(caution, "Count");
		caution.m_TargetItemCount.transform.parent = counter.transform;
		// ShutterParentManager is disabled here and its object becomes UIController's shutter
		// parent.
		ShutterParentManager.sInstance.enabled = false;
		UIController.sInstance.m_ShutterParent = ShutterParentManager.sInstance.gameObject;
		return caution;
	}

	[Fact]
	public void CornIsBoughtInTheShopWithMoneyAndAShortageIsShown()
	{
		Online();
		Game();
		TextMeshHelper hud = new GameObject("MoneyCount").AddComponent<TextMeshHelper>();
		hud.gameObject.AddComponent<TextMesh>();
		hud.gameObject.AddComponent<MoneyCounterManager>();
		UIController.sInstance.m_ShutterIcon = new GameObject("ShutterIcon").transform;
		AchievementList achievements = ScriptableObject.CreateInstance<AchievementList>();
		// An achievement list with no entries, wired in while the controller's object is still
		// inactive.
		Wire(achievements, "m_Param", new AchievementList.InnerClass[0]);
		GameObject counter = new GameObject("AchievementController");
		counter.SetActive(false);
		Wire(counter.AddComponent<AchievementController>(), "m_AchievementList", achievements);
		counter.SetActive(true);
		GameObject touch = new GameObject("TouchController");
		touch.SetActive(false);
		// The camera is found by the name the constructor gave it. The controller is disabled
		// before its object is activated.
		touch.AddComponent<TouchController>().m_UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
		touch.GetComponent<TouchController>().enabled = false;
		touch.SetActive(true);
		ShopDialog shop = AddDialog<ShopDialog>("DialogSHOP");
		// The prefab of the "item got" effect, kept under an inactive holder.
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		GameObject getItem = new GameObject("GetItem");
		getItem.transform.parent = prefabs.transform;
		getItem.AddComponent<exSprite>();
		getItem.AddComponent<ItemIconSprite>();
		foreach (string part in new[] { "UIGetItemOption", "BackLight" }) {
			GameObject child = new GameObject(part);
			child.transform.parent = getItem.transform;
			child.AddComponent<exSprite>();
		}
		new GameObject("Particle").transform.parent = getItem.transform;
		getItem.AddComponent<UIGetItemAnimation>();
		shop.m_GetItem = getItem;
		CautionDialog caution = AddCautionDialog();
		// The corn of the shelf chosen, then its buy button.
		Wire(shop, "m_SelectItem", ItemList.CORN);
		ButtonManager buy = Child(shop, "PurchaseButton").AddComponent<ButtonManager>();
		int price = GameController.GetCoinPrice(ItemList.CORN);
		// Money of price + 1 allows exactly one buy. The first leaves 1, and the second finds
		// price - 1 missing.
		PlayerController.sInstance.m_Money = price + 1;

		// Called directly with the buy button, so no tap is needed.
		shop.ButtonReleased(buy);
		Assert.Equal(1, PlayerController.GetMoney());
		Assert.Equal(3, PlayerController.GetItemCount(ItemList.CORN));
		Assert.False(caution.gameObject.activeSelf);

		// Not enough money left for more: nothing is taken, the caution tells what is missing.
		Wire(shop, "m_SelectItem", ItemList.CORN);
		shop.ButtonReleased(buy);
		Assert.Equal(1, PlayerController.GetMoney());
		Assert.Equal(3, PlayerController.GetItemCount(ItemList.CORN));
		Assert.True(caution.gameObject.activeSelf);
		// CAUTION5 is formatted with the amount missing, price - 1, which the target count also
		// shows.
		Assert.Equal(string.Format(GameString.GetString("CAUTION5"), price - 1), Text(caution.m_CautionText));
		Assert.Equal((price - 1).ToString(), Text(caution.m_TargetItemCount));
	}
}
