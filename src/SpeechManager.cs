/*
 * Shows one tutorial speech bubble. SetParam builds the text from GameString ids and positions it;
 * Update waits out the delay, reveals the background and starts the typed text, then shows the
 * next button and polls touches. Start and EndSpeech bracket the speech: they block touches, raise
 * the static m_SpeechingFlag and hold the atlas material. Escape or releasing ColliderBox first
 * completes the text, and a second time ends the speech and calls the callback.
 */
using System;
using UnityEngine;

public class SpeechManager : MonoBehaviour
{
	public static void ResetStaticValues()
	{
		SpeechManager.m_SpeechingFlag = false;
	}

	public void SetSpeechText(string speech)
	{
		this.m_SpeechText = speech;
	}

	public void ButtonReleased(ButtonManager iButton)
	{
		if (iButton.name == "ColliderBox")
		{
			this.OnEscape();
		}
	}

	private void Start()
	{
		TextureManager.Retain(this.m_ShopOrderAtlasMat);
		TouchController.m_TouchableFlag = false;
		SpeechManager.m_SpeechingFlag = true;
		GameController.m_Quit = false;
	}

	private void Update()
	{
		if (!this.m_DelayFlag)
		{
			// Until the timer exceeds m_DelayTime the bubble stays hidden; with a delay of 0 it
			// appears on the first frame with a positive deltaTime.
			this.m_Timer += Time.deltaTime;
			if (this.m_Timer > this.m_DelayTime)
			{
				this.m_SpeechBg.SetActive(true);
				this.m_SpeechTextMesh.SetText(this.m_SpeechText);
				this.m_SpeechTextMesh.m_SpeechFlag = true;
				this.m_DelayFlag = true;
			}
		}
		else
		{
			if (TextMeshHelper.m_IsFinished && !this.m_NextButton.activeSelf)
			{
				this.m_NextButton.SetActive(true);
			}
			this.CheckTouch();
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.OnEscape();
		}
	}

	public void SetParam(TutorialController.SpeechCallBack callback, string TextId, Camera UICamera, float delay = 0f, string key0 = "", string key1 = "", string key2 = "")
	{
		this.m_Callback = callback;
		// The number of non-empty keys picks the format arguments: none uses the text as is, key0
		// alone gives one argument, key0 and key1 give two, and all three give three. key2 without
		// key1 falls back to one argument.
		if (string.IsNullOrEmpty(key0))
		{
			this.m_SpeechText = GameString.GetString(TextId, false, true);
		}
		else if (!string.IsNullOrEmpty(key1) && !string.IsNullOrEmpty(key2))
		{
			this.m_SpeechText = string.Format(GameString.GetString(TextId, false, true), GameString.GetString(key0, false, true), GameString.GetString(key1, false, true), GameString.GetString(key2, false, true));
		}
		else if (!string.IsNullOrEmpty(key1))
		{
			this.m_SpeechText = string.Format(GameString.GetString(TextId, false, true), GameString.GetString(key0, false, true), GameString.GetString(key1, false, true));
		}
		else
		{
			this.m_SpeechText = string.Format(GameString.GetString(TextId, false, true), GameString.GetString(key0, false, true));
		}
		Vector3 localPosition = this.m_SpeechTextMesh.transform.localPosition;
		// The text's y follows its line count: 20 plus 30 per newline, e.g. two newlines give 80;
		// five or more newlines keep the current y.
		switch (this.CountChar(this.m_SpeechText, "\n"))
		{
		case 0:
			localPosition = new Vector3(localPosition.x, 20f, localPosition.z);
			break;
		case 1:
			localPosition = new Vector3(localPosition.x, 50f, localPosition.z);
			break;
		case 2:
			localPosition = new Vector3(localPosition.x, 80f, localPosition.z);
			break;
		case 3:
			localPosition = new Vector3(localPosition.x, 110f, localPosition.z);
			break;
		case 4:
			localPosition = new Vector3(localPosition.x, 140f, localPosition.z);
			break;
		}
		this.m_SpeechTextMesh.transform.localPosition = localPosition;
		this.m_UICamera = UICamera;
		this.m_DelayTime = delay;
		this.m_SpeechBg.SetActive(false);
		this.m_NextButton.SetActive(false);
	}

	private int CountChar(string s, string target)
	{
		// Returns the occurrences times the target's length, which for the one-character newline
		// equals the count.
		return s.Length - s.Replace(target, string.Empty).Length;
	}

	private void EndSpeech()
	{
		// Touch is re-enabled only when DialogManager reports no forefront panel.
		if (Singleton<DialogManager>.I.ForefrontPanel == null)
		{
			TouchController.m_TouchableFlag = true;
		}
		TextureManager.Release(this.m_ShopOrderAtlasMat);
		this.m_Callback(base.gameObject);
		SpeechManager.m_SpeechingFlag = false;
		GameController.m_Quit = true;
	}

	public void CheckTouch()
	{
		Ray ray = this.m_UICamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit raycastHit;
		if (Physics.Raycast(ray, out raycastHit))
		{
			TouchPhase touchPhase = TouchPhase.Canceled;
			Vector3 vector = Vector3.zero;
			// A real touch takes precedence; otherwise the mouse button state is mapped to touch
			// phases. m_PrevInputPosition is set only on press, so once the pointer has left the
			// press point, every later held frame counts as Moved.
			if (Input.touchCount > 0)
			{
				touchPhase = Input.GetTouch(0).phase;
				vector = Input.GetTouch(0).position;
			}
			else if (Input.GetMouseButtonDown(0))
			{
				touchPhase = TouchPhase.Began;
				this.m_PrevInputPosition = Input.mousePosition;
			}
			else if (this.m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton(0))
			{
				touchPhase = TouchPhase.Stationary;
				vector = Input.mousePosition;
			}
			else if (this.m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0))
			{
				touchPhase = TouchPhase.Moved;
				vector = Input.mousePosition;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				touchPhase = TouchPhase.Ended;
			}
			// Only Began, Moved and Ended reach ButtonCheck; Stationary and the default Canceled
			// are dropped.
			if (touchPhase == TouchPhase.Began)
			{
				this.ButtonCheck(raycastHit, "Began");
			}
			else if (touchPhase != TouchPhase.Stationary)
			{
				if (touchPhase == TouchPhase.Moved)
				{
					this.ButtonCheck(raycastHit, "Moved");
				}
				else if (touchPhase == TouchPhase.Ended)
				{
					this.ButtonCheck(raycastHit, "Ended");
				}
			}
		}
	}

	public void ButtonCheck(RaycastHit hitObj, string touchType)
	{
		// Each phase calls its ButtonManager callback only when the matching delegate is set; hits
		// without a ButtonManager are ignored.
		ButtonManager component = hitObj.transform.GetComponent<ButtonManager>();
		if (component != null)
		{
			string text = touchType;
			switch (text)
			{
			case "Began":
				if (component.MethodToInvoke != null)
				{
					component.OnTouchBeganCallBack();
				}
				break;
			case "Moved":
				if (component.MethodToMoved != null)
				{
					component.OnTouchMoveCallBack();
				}
				break;
			case "Ended":
				if (component.MethodToEnded != null)
				{
					component.OnTouchEndCallBack();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Two-step close: the first call finishes the typed text, and the next one ends the speech.
	/// </summary>
	private void OnEscape()
	{
		if (!TextMeshHelper.m_IsFinished)
		{
			this.m_SpeechTextMesh.SpeechFinish();
		}
		else
		{
			this.EndSpeech();
		}
	}

	public TextMeshHelper m_SpeechTextMesh;

	public GameObject m_SpeechBg;

	public GameObject m_NextButton;

	public static bool m_SpeechingFlag = false;

	private Camera m_UICamera;

	private Vector3 m_PrevInputPosition;

	private TutorialController.SpeechCallBack m_Callback;

	private string m_SpeechText;

	private float m_Timer;

	private bool m_DelayFlag;

	private float m_DelayTime;

	private bool m_TextAnimationFlag;

	public Material m_ShopOrderAtlasMat;
}
