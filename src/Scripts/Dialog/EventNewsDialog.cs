/*
 * Runs a news dialog that animates itself in with two iTween value tweens. After the second tween
 * ends, it waits up to 15 seconds for EnableLoadWebPage. It then builds a WebViewObject, sets
 * cookies and loads m_Url; on timeout it closes. The URL must be set through OpenURL or SetURL
 * before that wait ends. Closing destroys the web view, plays a squash-and-drop animation and asks
 * for the present list. Each tween sequence has its own lazily made host object, so stopping one
 * never cancels the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class EventNewsDialog : DialogBase
{


	//! This is a dialog which connects a web view.
	public WebViewObject m_WebViewObject;
	/// <summary>
	/// Each side is a fraction of the screen. For example, left 0.1 on a 1080-pixel-wide screen
	/// gives a 108-pixel margin.
	/// </summary>
	public MarginSet m_WebViewViewportLandscape;
	private string m_Url;
	private GameObject _tweenHost1;
	private GameObject _tweenHost2;
	/// <summary>
	/// This is true from StartClose until OnCloseAnimationStop runs 0.3 s later. A reopen in that
	/// window makes StartOpen skip every open tween.
	/// </summary>
	private bool _isCloseAnimationPlaying;
	/// <summary>
	/// StartOpen clears this, EnableLoadWebPage sets it and WaitUntilReturnRequest polls it.
	/// </summary>
	private bool enableLoad;

	protected override bool DontPlayOpenAnimation
	{
		get
		{
			return true;
		}
	}

	protected override bool DontPlayCloseAnimation
	{
		get
		{
			return true;
		}
	}

	protected override bool IsCloseAnimationPlaying
	{
		get
		{
			return _isCloseAnimationPlaying;
		}
	}

	private GameObject tweenHost1
	{
		get
		{
			// Unity's overloaded bool test is false for a destroyed object too, so a destroyed
			// host is rebuilt here.
			if (!_tweenHost1)
			{
				_tweenHost1 = new GameObject("TweenHost1");
				_tweenHost1.transform.parent = base.transform;
			}
			return _tweenHost1;
		}
	}

	private GameObject tweenHost2
	{
		get
		{
			if (!_tweenHost2)
			{
				_tweenHost2 = new GameObject("TweenHost2");
				_tweenHost2.transform.parent = base.transform;
			}
			return _tweenHost2;
		}
	}

	//! Open URL by web view
	public void OpenURL(string url)
	{
		m_Url = url;
		PlayOpenAnimation("OpenDialog", this);
	}

	public void SetURL(string url)
	{
		m_Url = url;
	}

	protected override void StartOpen()
	{
		// The flag is cleared before the early return, so a value left from an earlier open never
		// starts a load.
		enableLoad = false;
		if (_isCloseAnimationPlaying)
		{
			return;
		}
		Vector3 localPosition;
		float z;
		localPosition = base.transform.localPosition;
		z = localPosition.z;
		// The dialog starts 1000 units below centre, and OnEnable has already set its scale to
		// zero.
		base.transform.localPosition = new Vector3(0f, -1000f, z);
		iTween.Stop(tweenHost1);
		// The first phase drives OpenTween1 from 0 to 1 over 0.4 s.
		iTween.ValueTo(tweenHost1, new Hashtable
		{
			{
				"from",
				0f
			},
			{
				"to",
				1f
			},
			{
				"onupdatetarget",
				base.gameObject
			},
			{
				"onupdate",
				"OpenTween1"
			},
			{
				"time",
				0.4f
			},
			{
				"easetype",
				iTween.EaseType.easeInQuad
			}
		});
		base.Invoke("PlayStarParticles", 0.3f);
		iTween.Stop(tweenHost2);
		// The second phase waits 0.4 s, until the first has ended, then springs the scale from 0.7
		// to 1 over 0.7 s. It finishes about 1.1 s after opening starts and calls
		// OpenTween2Complete.
		iTween.ValueTo(tweenHost2, new Hashtable
		{
			{
				"from",
				new Vector3(0.7f, 0.7f, 1f)
			},
			{
				"to",
				new Vector3(1f, 1f, 1f)
			},
			{
				"onupdatetarget",
				base.gameObject
			},
			{
				"onupdate",
				"OpenTween2"
			},
			{
				"oncompletetarget",
				base.gameObject
			},
			{
				"oncomplete",
				"OpenTween2Complete"
			},
			{
				"delay",
				0.4f
			},
			{
				"time",
				0.7f
			},
			{
				"easetype",
				iTween.EaseType.easeOutElastic
			}
		});
	}

	/// <summary>
	/// Messages are split on "::". For "OpenURL::x" the parts are "OpenURL" and "x", and x is
	/// handed to Application.OpenURL. Any other command is only logged.
	/// </summary>
	private void OnEvent(string msg)
	{
		Debug.Log("*** WebView OnEvent : " + msg);
		string[] array = msg.Split(new string[]
		{
			"::"
		}, StringSplitOptions.None);
		if (array.Length == 0)
		{
			return;
		}
		string text = array[0];
		if (text != null && text == "OpenURL")
		{
			Debug.Log("OpenURL:" + array[1]);
			Application.OpenURL(array[1]);
		}
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void StartClose()
	{
		// The web view is hidden and destroyed before the close tweens start. Nulling the field
		// keeps a second close from touching it again.
		if (m_WebViewObject != null)
		{
			m_WebViewObject.SetVisibility(false);
			UnityEngine.Object.Destroy(m_WebViewObject);
			UnityEngine.Object.Destroy(m_WebViewObject.gameObject);
			m_WebViewObject = null;
		}
		_isCloseAnimationPlaying = true;
		iTween.Stop(tweenHost1);
		// The squash runs from 0 to 0.2 s, and the drop to y -1000 runs from 0.2 to 0.4 s.
		iTween.ValueTo(tweenHost1, new Hashtable
		{
			{
				"from",
				Vector3.one
			},
			{
				"to",
				new Vector3(0.9f, 1.4f, 1f)
			},
			{
				"onupdatetarget",
				base.gameObject
			},
			{
				"onupdate",
				"CloseTween1"
			},
			{
				"time",
				0.2f
			},
			{
				"easetype",
				iTween.EaseType.easeOutCubic
			}
		});
		float z = base.transform.localPosition.z;
		iTween.Stop(tweenHost2);
		iTween.ValueTo(tweenHost2, new Hashtable
		{
			{
				"from",
				new Vector3(0f, 0f, z)
			},
			{
				"to",
				new Vector3(0f, -1000f, z)
			},
			{
				"onupdatetarget",
				base.gameObject
			},
			{
				"onupdate",
				"CloseTween2"
			},
			{
				"delay",
				0.2f
			},
			{
				"time",
				0.2f
			},
			{
				"easetype",
				iTween.EaseType.easeInCubic
			}
		});
		base.Invoke("PlayStarParticles", 0.2f);
		base.Invoke("OnCloseAnimationStop", 0.3f);
		// The present list is requested on every close, whether or not a page was loaded.
		WebRequest.sInstance.GetPresentList(null, null);
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		TutorialLine.StopTutorialByNews = false;
		base.gameObject.SetActive(false);
	}

	public void ButtonPressed(ButtonManager iButton)
	{
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		string text;
		text = ((UnityEngine.Object)iButton).name;
		if (text != null && text == "CloseButton")
		{
			UIController.CloseDialog(base.name, (Action)null);
		}
	}

	private void OnEnable()
	{
		// Zero scale keeps the dialog invisible until OpenTween1 grows it.
		base.transform.localScale = new Vector3(0f, 0f, 1f);
	}

	public void LoadWebPage()
	{
		m_WebViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
		m_WebViewObject.Init(new Action<string>(OnEvent), string.Empty, string.Empty, string.Empty);
		// The margin fractions become pixels using the current screen size.
		m_WebViewObject.SetMargins((int)(m_WebViewViewportLandscape.left * (float)Screen.width), (int)(m_WebViewViewportLandscape.top * (float)Screen.height), (int)(m_WebViewViewportLandscape.right * (float)Screen.width), (int)(m_WebViewViewportLandscape.bottom * (float)Screen.height));
		if (CookieManager.HasCookie())
		{
			// The session cookie is set only when CookieManager reports one. The X-Apv version
			// cookie is always set.
			m_WebViewObject.SetCookie(HTTP.GetHost(), Singleton<CookieManager>.I.getPtCookieName(), Singleton<CookieManager>.I.GetPtCookieValue());
		}
		m_WebViewObject.SetCookie(HTTP.GetHost(), "X-Apv", NetworkNative.getNativeVersionCode().ToString());
		m_WebViewObject.LoadURL(HTTP.CreateNonAjaxURL(false, m_Url));
		m_WebViewObject.SetVisibility(true);
	}

	private void OpenTween1(float t)
	{
		float z = base.transform.localPosition.z;
		// At t = 0.5, y is -500 and the scale is 0.35. The scale ends at 0.7, which is where
		// OpenTween2 starts.
		base.transform.localPosition = Vector3.Lerp(new Vector3(0f, -1000f, z), new Vector3(0f, 0f, z), t);
		base.transform.localScale = Vector3.Lerp(new Vector3(0f, 0f, 1f), new Vector3(0.7f, 0.7f, 1f), t);
	}

	private void OpenTween2(Vector3 scale)
	{
		base.transform.localScale = scale;
	}

	private void OpenTween2Complete()
	{
		base.StartCoroutine(WaitUntilReturnRequest());
	}

	private IEnumerator WaitUntilReturnRequest()
	{
		float t = 0f;
		float TimeOut = 15f;
		
		// t adds up each frame's deltaTime. The loop stops when the flag is set or 15 s have
		// passed.
		while (t < TimeOut && !enableLoad)
		{
			t += Time.deltaTime;
			yield return null;
		}

		// If the flag was set on the same frame that t reached 15, this branch still takes the
		// timeout path and closes.
		if (TimeOut <= t)
		{
			Debug.Log("Time Out !!");
			UIController.CloseDialog(base.name, (Action)null);
		}
		else
		{
			Debug.Log("Success Return request. So Load Page!!");
			LoadWebPage();
		}
	}

	private void CloseTween1(Vector3 scale)
	{
		base.transform.localScale = scale;
	}

	private void CloseTween2(Vector3 pos)
	{
		base.transform.localPosition = pos;
	}

	private void OnCloseAnimationStop()
	{
		_isCloseAnimationPlaying = false;
	}

	private void PlayStarParticles()
	{
		var paricle = (ParticleSystem)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/DialogNewsStarParticles", typeof(ParticleSystem)));
		paricle.Play();
		// Each particle instance is destroyed 2 s after it starts.
		UnityEngine.Object.Destroy(paricle.gameObject, 2f);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	public void EnableLoadWebPage()
	{
		enableLoad = true;
		Debug.Log("Let enable to load web page");
	}
}
