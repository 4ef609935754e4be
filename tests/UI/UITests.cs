// The ui part: dialogs opened through UIController/DialogManager as the game opens them and closed by their
// buttons, tapped through the UI camera on the engine stand-in.
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class UITests : IDisposable
{
	Transform m_UI;

	public UITests()
	{
		UnityEngine.Engine.Reset();
		UnityEngine.Engine.FrameTime = 0.1f;
		UnityEngine.Engine.SetScreenSize(640, 960);
		DialogManager.I.ResetStaticValues();
		UIController.ResetStaticValues();
		GameObject cam = new GameObject("UICamera");
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 480f;
		cam.transform.position = new Vector3(0f, 0f, -1000f);
		cam.AddComponent<UICamera>();
		m_UI = new GameObject("UI").transform;
		foreach (string name in new[] { "Ruby", "Money", "EventCurrency" })
			new GameObject(name).transform.parent = m_UI;
		GameObject bg = new GameObject("BackGround");
		bg.AddComponent<MeshRenderer>();
		exSpriteBorder border = new GameObject("Bg").AddComponent<exSpriteBorder>();
		border.gameObject.AddComponent<BoxCollider>();
		border.transform.parent = bg.transform;
		Wire(bg.AddComponent<BackGroundAnimation>(), "m_BackGround", border);
	}

	public void Dispose()
	{
		BackGroundAnimation.sInstance = null;
		UnityEngine.Engine.Reset();
	}

	// A serialized field of a prefab, set as the scene file would.
	static void Wire(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	// A dialog prefab in the UI root, inactive until opened, as the scene holds it.
	T AddDialog<T>(string name) where T : DialogBase
	{
		GameObject go = new GameObject(name);
		go.transform.parent = m_UI;
		go.AddComponent<Animation>();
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
		return go.AddComponent<TextMeshHelper>();
	}

	// A button of the dialog at a screen point: a collider tagged Button whose release calls ButtonReleased.
	static Vector2 AddButton(DialogBase dialog, string name, float x)
	{
		GameObject go = new GameObject(name);
		go.tag = "Button";
		go.transform.parent = dialog.transform;
		go.transform.localPosition = new Vector3(x, 0f, 0f);
		go.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
		ButtonManager button = go.AddComponent<ButtonManager>();
		button.CallBackClass = dialog.gameObject;
		button.MethodToEnded = "ButtonReleased";
		return new Vector2(320f + x, 480f);
	}

	static void Frames(int n = 5)
	{
		UnityEngine.Engine.RunFrames(n);
	}

	[Fact]
	public void YesNoDialogOpensThroughUIControllerAndClosesWithItsYesButton()
	{
		YesNoDialog dialog = AddDialog<YesNoDialog>("DialogYesNo");
		dialog.Text = AddText(dialog, "Text");
		Vector2 yes = AddButton(dialog, "ButtonOK", -150f);
		AddButton(dialog, "ButtonByeBye", 150f);
		int yesCount = 0, noCount = 0;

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
}
