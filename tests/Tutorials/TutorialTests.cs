// The tutorials part: TutorialController starting its line's steps by name, a step from its speech to the next
// step, the line's progress kept across a restart, and a step that the server's skip note marks done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TutorialTests : IDisposable
{
	const string LINE = "MainLine";
	readonly string m_Dir = Path.Combine(Path.GetTempPath(), "tutorial-tests-" + Guid.NewGuid());

	public TutorialTests()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", m_Dir);
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", Path.Combine(SrcDir(), "Resources"));
		UnityEngine.Engine.Reset();
		UnityEngine.Engine.FrameTime = 0.1f;
		UnityEngine.Engine.SetScreenSize(640, 960);
		NewProcess();
	}

	// What a new start of the game begins with: the statics as the island switch resets them, no tutorial data loaded.
	static void NewProcess()
	{
		TutorialBase.ResetStaticValues();
		TutorialLine.ResetStaticValues();
		TutorialLine.StopTutorialByNews = false;
		SpeechManager.ResetStaticValues();
		TutorialSaveManager.SetSaveData(new TutorialModel());
	}

	public void Dispose()
	{
		UnityEngine.Engine.Reset();
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", null);
		if (Directory.Exists(m_Dir)) Directory.Delete(m_Dir, true);
	}

	static string SrcDir([CallerFilePath] string path = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "..", "src"));
	}

	// What the scene's inspector would have set.
	static void Set(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType) {
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static GameObject Inactive(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	// The main scene's parts that the tutorial touches, and the controller with one line of the given steps.
	static TutorialLine StartLine(params string[] steps)
	{
		new GameObject("WebRequest").AddComponent<WebRequest>();
		UIController.sInstance = Inactive("UI").AddComponent<UIController>();
		foreach (string popup in new[] { "m_FacilityPopUp", "m_HarvestPopUp", "m_AnimalPopUp", "m_TreePopUp", "m_AXPopUp", "m_PickaxPopUp", "m_FlowerBedPopUp", "m_ExplorerPopUp" })
			Set(UIController.sInstance, popup, Inactive(popup));
		UIController.sInstance.m_Crackers = new GameObject("Crackers").transform;
		TouchController.sInstance = Inactive("TouchController").AddComponent<TouchController>();
		PlayerController.sInstance = Inactive("Player").AddComponent<PlayerController>();
		PlayerController.sInstance.m_Level = PlayerController.sInstance.m_DummyLevel = 1;
		new GameObject("ShopLevel").AddComponent<ShopLevelController>();
		ShipController ship = Inactive("ShipController").AddComponent<ShipController>();
		SailorCatLoopAnimation sailor = Child(ship.gameObject, "Sailor").AddComponent<SailorCatLoopAnimation>();
		sailor.m_CatAnimation = Child(sailor.gameObject, "Cat").AddComponent<exSpriteAnimation>();
		Set(sailor, "m_SailorFuku", Child(sailor.gameObject, "Fuku").AddComponent<exSpriteAnimation>());
		Set(sailor, "m_SailorHat", Child(sailor.gameObject, "Hat").AddComponent<exSpriteAnimation>());
		Set(ship, "m_ShipObject", Child(ship.gameObject, "Ship"));
		Set(ship, "m_SailorCat", sailor);
		ship.gameObject.AddComponent<Animation>();
		ship.gameObject.SetActive(true);

		Camera uiCamera = new GameObject("UICamera").AddComponent<Camera>();
		uiCamera.orthographic = true;
		uiCamera.orthographicSize = 480f;
		uiCamera.transform.position = new Vector3(0f, 0f, -100f);

		// Prefabs: under an inactive holder, out of the running scene.
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		GameObject speech = Child(prefabs, "SpeechCat");
		SpeechManager speechManager = speech.AddComponent<SpeechManager>();
		speechManager.m_SpeechBg = Child(speech, "SpeechBg");
		GameObject text = Child(speechManager.m_SpeechBg, "SpeechText");
		text.AddComponent<TextMesh>();
		speechManager.m_SpeechTextMesh = text.AddComponent<TextMeshHelper>();
		speechManager.m_NextButton = Child(speech, "NextButton");
		// The stand-in has no Shader to make a material from: a blank one copied.
		speechManager.m_ShopOrderAtlasMat = new Material((Material)RuntimeHelpers.GetUninitializedObject(typeof(Material)));
		GameObject box = Child(speech, "ColliderBox");
		box.AddComponent<BoxCollider>().size = new Vector3(640f, 960f, 1f);
		ButtonManager button = box.AddComponent<ButtonManager>();
		button.CallBackClass = speech;
		button.MethodToEnded = "ButtonReleased";
		button.m_SoundType = ButtonManager.SoundType.NONE;
		GameObject arrow = Child(prefabs, "Arrow");
		arrow.AddComponent<MeshRenderer>();
		arrow.AddComponent<TutorialArrowObject>();

		TutorialList list = ScriptableObject.CreateInstance<TutorialList>();
		list.name = LINE;
		Set(list, "m_Param", steps.Select(name => new TutorialList.InnerClass { Name = name, UnlockShopLevel = -1, AkindoShopOpen = -1 }).ToArray());

		GameObject root = new GameObject("TutorialController");
		root.SetActive(false);
		TutorialController controller = root.AddComponent<TutorialController>();
		controller.m_BgPaper = Child(root, "BgPaper").AddComponent<exSpriteBorder>();
		controller.m_BgBlack = Child(root, "BgBlack").AddComponent<TutorialBlackBackGround>();
		controller.m_BgBlack.m_BackGround = controller.m_BgBlack.gameObject.AddComponent<exSprite>();
		controller.m_ShopButton = Child(root, "ShopButton");
		controller.m_OrderLineButton = Child(root, "OrderLineButton");
		controller.m_UICamera = uiCamera;
		controller.m_SpeechCat = speech;
		TutorialLine line = root.AddComponent<TutorialLine>();
		line.tutorialList = list;
		Set(line, "uiArrowPrefab", arrow);
		Set(line, "gameArrowPrefab", arrow);
		root.SetActive(true);
		UnityEngine.Engine.RunFrames(1);
		return line;
	}

	// Runs frames until a speech has shown its whole text and its next button; returns it.
	static SpeechManager ShownSpeech(string key)
	{
		for (int i = 0; i < 200; i++) {
			SpeechManager speech = (SpeechManager)UnityEngine.Object.FindObjectOfType(typeof(SpeechManager));
			if (speech != null && speech.m_NextButton.activeSelf) {
				Assert.Equal(GameString.GetString(key, false, true), speech.m_SpeechTextMesh.GetComponent<TextMesh>().text);
				return speech;
			}
			UnityEngine.Engine.RunFrames(1);
		}
		throw new Xunit.Sdk.XunitException("no speech " + key);
	}

	[Fact]
	public void ControllerStartsTheLinesFirstStepByName()
	{
		TutorialLine line = StartLine("Opening", "Speech5");
		Assert.IsType<Tutorial_Opening>(line.CurrentTutorial);
		Assert.Equal("Opening", TutorialSaveManager.GetCurrentTutorialName(LINE));
		Assert.False(TutorialController.IsTutorialEnd("Opening"));
		Assert.False(TutorialController.IsEnded());

		Assert.True(ShownSpeech("SPEECH1").m_SpeechBg.activeSelf);
		Assert.Equal(TutorialBase.State.RUNNING, line.CurrentTutorial.CurrentState);
	}

	[Fact]
	public void TappedSpeechHandsOnToTheNextStep()
	{
		TutorialLine line = StartLine("Opening", "Speech5");
		SpeechManager speech = ShownSpeech("SPEECH1");
		UnityEngine.Engine.Tap(new Vector2(320f, 480f));
		UnityEngine.Engine.RunFrames(10);
		Assert.True(speech == null);
		Assert.IsType<Tutorial_Speech5>(line.CurrentTutorial);
		Assert.Equal(TutorialBase.State.RUNNING, line.CurrentTutorial.CurrentState);
		Assert.True(TutorialController.IsTutorialEnd("Opening"));
		Assert.False(TutorialController.IsTutorialEnd("Speech5"));
		Assert.Equal("Speech5", TutorialSaveManager.GetCurrentTutorialName(LINE));
		ShownSpeech("SPEECH5");
	}

	[Fact]
	public void ProgressKeptAcrossRestart()
	{
		StartLine("Opening", "Speech5");
		ShownSpeech("SPEECH1");
		UnityEngine.Engine.Tap(new Vector2(320f, 480f));
		UnityEngine.Engine.RunFrames(10);
		SaveDataModel data = new SaveDataModel();
		data.tutorial = TutorialSaveManager.GetSaveData();
		SaveDataManager.write(data);
		PlayerPrefs.Save();

		UnityEngine.Engine.Reset();
		NewProcess();
		TutorialSaveManager.SetSaveData(SaveDataManager.read().tutorial);
		TutorialLine line = StartLine("Opening", "Speech5");
		Assert.IsType<Tutorial_Speech5>(line.CurrentTutorial);
		Assert.True(TutorialController.IsTutorialEnd("Opening"));
		ShownSpeech("SPEECH5");
	}

	[Fact]
	public void StepOnTheServersSkipNoteIsMarkedDone()
	{
		TutorialSkipController skip = TutorialSkipController.I;
		skip.m_SkipLists.Add("Opening", new HashSet<int> { -99999 });
		skip.m_HasServerParamLoaded = skip.m_IsServerRequestSuccess = true;

		TutorialLine line = StartLine("Opening", "Speech5");
		ShownSpeech("SPEECH5");
		Assert.IsType<Tutorial_Speech5>(line.CurrentTutorial);
		Assert.True(TutorialController.IsTutorialEnd("Opening"));
		Assert.Equal("Speech5", TutorialSaveManager.GetCurrentTutorialName(LINE));
	}
}
