// The boot scene, and the title's and the game's settings windows.
using System;
using System.Collections.Generic;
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
		Dialogs(b, null, "ChargeProtection Config Friend NetworkError NetworkNoConnection Ok SerialInput WebView Advanced TextureDownloadError");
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
	}

	static void SettingsWired(SceneBuilder b, GameObject island, GameObject ui)
	{
	}
}
