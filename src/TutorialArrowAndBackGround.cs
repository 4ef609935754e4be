/*
 * TutorialArrowObject shows its renderer only while the static Show flag is set; arrows marked
 * OnShopButton also need ShowOnShopButton, and both are re-checked every frame. TutorialBackGround
 * is the tutorial's backdrop dialog. Opening it blocks touches and hides the close button,
 * finishing the open notifies TutorialController, and finishing the close deactivates the object.
 */
using UnityEngine;

public class TutorialArrowObject : MonoBehaviour
{
	public void Reset()
	{
		this.OnShopButton = false;
	}

	private void Update()
	{
		bool enabled = TutorialArrowObject.Show;
		if (this.OnShopButton)
		{
			enabled &= TutorialArrowObject.ShowOnShopButton;
		}
		base.renderer.enabled = enabled;
	}

	public static bool Show = true;

	public static bool ShowOnShopButton = true;

	public bool OnShopButton;
}

public class TutorialBackGround : DialogBase
{
	protected override void StartOpen()
	{
		this.OpenAnimetionStart();
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
		this.OpenAnimetionFinish();
	}

	protected override void Opened()
	{
		this.CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		this.CloseAnimetionFinish();
		base.gameObject.SetActive(false);
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		// Close presses are forwarded to the controller only while the close button is visible.
		if (iButton.name == "CloseButton" && this.m_CloseButton.gameObject.activeSelf)
		{
			this.m_TutorialController.ButtonReleased(iButton);
		}
	}

	public void OpenAnimetionStart()
	{
		TouchController.m_TouchableFlag = false;
		this.m_CloseButton.gameObject.SetActive(false);
	}

	public void OpenAnimetionFinish()
	{
		TutorialController.OnFinishBGOpen();
	}

	public void CloseAnimetionStart()
	{
	}

	public void CloseAnimetionFinish()
	{
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	public static TutorialBackGround sInstance;

	public Transform m_TutorialHandParent;

	public TutorialHand m_TutorialHand;

	public GameObject m_CloseButton;

	public TutorialController m_TutorialController;
}
