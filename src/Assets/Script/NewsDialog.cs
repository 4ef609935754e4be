/*
 * News dialog that animates itself open and closed with iTween and shows a web page in a native
 * web view only after the open animation completes. OpenURL stores the address and starts opening.
 * StartOpen runs two value tweens on child hosts that are created on first use, and the completion
 * of the last tween calls LoadWebPage. StartClose destroys the web view, runs the close tweens and
 * sets a flag that DialogBase reads through IsCloseAnimationPlaying until a timed Invoke clears
 * it. Page events of the form OpenURL::address open that address outside the app.
 */
using UnityEngine;


public class NewsDialog : DialogBase
{
	const float TWEEN_TIME1 = 0.4f;
	const float TWEEN_TIME2 = 0.7f;
	const float TWEEN_DELAY2 = 0.4f;
	const float CLOSE_ANIM_TIME = 0.2f;

	public WebViewObject m_WebViewObject;
	public MarginSet m_WebViewViewportLandscape;

	string m_Url;

	GameObject _tweenHost1;
	GameObject _tweenHost2;

	bool _isCloseAnimationPlaying = false;

	/// <summary>
	/// DialogBase's own open and close animations are switched off; the tweens below replace them.
	/// </summary>
	protected override bool DontPlayOpenAnimation { get { return true; } }
	protected override bool DontPlayCloseAnimation { get { return true; } }
	protected override bool IsCloseAnimationPlaying { get { return _isCloseAnimationPlaying; } }

	/// <summary>
	/// Each tween runs on its own child host, so iTween.Stop on one host cancels only that tween
	/// and leaves the other running.
	/// </summary>
	GameObject tweenHost1
	{
		get
		{
			if (!_tweenHost1)
			{
				_tweenHost1 = new GameObject("TweenHost1");
				_tweenHost1.transform.parent = transform;
			}
			return _tweenHost1;
		}
	}

	GameObject tweenHost2
	{
		get
		{
			if (!_tweenHost2)
			{
				_tweenHost2 = new GameObject("TweenHost2");
				_tweenHost2.transform.parent = transform;
			}
			return _tweenHost2;
		}
	}

	public void OpenURL( string url )
	{
		m_Url = url;
		PlayOpenAnimation( "OpenDialog", this );
	}

	public void SetURL( string url )
	{
		m_Url = url;
	}

	protected override void StartOpen()
	{
		// An open requested while the close animation is still running is ignored.
		if ( _isCloseAnimationPlaying)
		{
			return;
		}

		float z = transform.localPosition.z;
		// Starts 1000 units below centre; OpenTween1 then slides it up to 0 while scaling it from
		// 0 to 0.7.
		transform.localPosition = new Vector3( 0f, -1000f, z );

		iTween.Stop( tweenHost1 );
		iTween.ValueTo( tweenHost1, iTween.Hash(
			"from", 0f,
			"to", 1f,
			"onupdatetarget", gameObject,
			"onupdate", "OpenTween1",
			"time", TWEEN_TIME1,
			"easetype", iTween.EaseType.easeInQuad ) );
		// The star burst comes at 0.3 s, three quarters of the way through the 0.4 s slide.
		Invoke( "PlayStarParticles", TWEEN_TIME1 * 0.75f );

		iTween.Stop( tweenHost2 );
		// The elastic scale from 0.7 to 1 begins at 0.4 s, as the slide ends, and lasts 0.7 s, so
		// the page loads about 1.1 s after opening starts.
		iTween.ValueTo( tweenHost2, iTween.Hash(
			"from", new Vector3( 0.7f, 0.7f, 1f ),
			"to", new Vector3( 1f, 1f, 1f ),
			"onupdatetarget", gameObject,
			"onupdate", "OpenTween2",
			"oncompletetarget", gameObject,
			"oncomplete", "OpenTween2Complete",
			"delay", TWEEN_DELAY2,
			"time", TWEEN_TIME2,
			"easetype", iTween.EaseType.easeOutElastic ) );
	}

	private void OnEvent(string msg)
	{
		Debug.Log("*** WebView OnEvent : " + msg);

		// The message is split on "::". For "OpenURL::address", part 1 is passed to
		// Application.OpenURL; other commands are ignored.
		string[] paramaters = msg.Split(new string[] { "::" }, System.StringSplitOptions.None);
		if (paramaters.Length == 0)
		{
			return;
		}

		switch (paramaters[0])
		{
			case "OpenURL":
				Debug.Log( "OpenURL:" + paramaters[ 1 ] );
				Application.OpenURL(paramaters[1]);
				break;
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
		// The web view is native and drawn over the scene, so it is hidden and destroyed first to
		// keep it from covering the close animation.
		if (m_WebViewObject != null)
		{
			m_WebViewObject.SetVisibility(false);

			Destroy( m_WebViewObject );
			Destroy( m_WebViewObject.gameObject );
			m_WebViewObject = null;
		}

		_isCloseAnimationPlaying = true;

		iTween.Stop( tweenHost1 );
		// Stretches the dialog to 0.9 by 1.4 over 0.2 s; the second tween then drops it to -1000
		// during the next 0.2 s.
		iTween.ValueTo( tweenHost1, iTween.Hash(
			"from", Vector3.one,
			"to", new Vector3( 0.9f, 1.4f, 1f ),
			"onupdatetarget", gameObject,
			"onupdate", "CloseTween1",
			"time", CLOSE_ANIM_TIME,
			"easetype", iTween.EaseType.easeOutCubic ) );

		float z = transform.localPosition.z;
		iTween.Stop( tweenHost2 );
		iTween.ValueTo( tweenHost2, iTween.Hash(
			"from", new Vector3( 0f, 0f, z ),
			"to", new Vector3( 0f, -1000f, z ),
			"onupdatetarget", gameObject,
			"onupdate", "CloseTween2",
			"delay", CLOSE_ANIM_TIME,
			"time", CLOSE_ANIM_TIME,
			"easetype", iTween.EaseType.easeInCubic) );

		Invoke( "PlayStarParticles", CLOSE_ANIM_TIME );
		// The flag clears at 0.3 s, after which a new open can start.
		Invoke( "OnCloseAnimationStop", CLOSE_ANIM_TIME + 0.1f );

		// The present list is requested again each time the news closes.
		WebRequest.sInstance.GetPresentList( null, null );
    }

    protected override void Close()
    {
    }

    protected override void FinishClose()
	{
		// 確認のためにここに出す
		TutorialLine.StopTutorialByNews = false;

		gameObject.SetActive(false);
	}

	public void ButtonPressed(ButtonManager iButton)
	{
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch(iButton.name){
			case "CloseButton":
				UIController.CloseDialog( this.name, null);
				break;

			default:
				break;
		}
	}

	void OnEnable()
    {
		// Zero scale keeps the dialog invisible until the open tween grows it.
		transform.localScale = new Vector3(0f, 0f, 1f);
    }

	void LoadWebPage()
	{
		m_WebViewObject = new GameObject( "WebViewObject" ).AddComponent<WebViewObject>();
		m_WebViewObject.Init(OnEvent);
		// The margins are screen fractions from the inspector, converted to pixels for the current
		// resolution.
		m_WebViewObject.SetMargins(
			(int)(m_WebViewViewportLandscape.left * Screen.width),
			(int)(m_WebViewViewportLandscape.top * Screen.height),
			(int)(m_WebViewViewportLandscape.right * Screen.width),
			(int)(m_WebViewViewportLandscape.bottom * Screen.height));
		// The session cookie goes to the web view only when one exists; the app version cookie is
		// always set.
		if( CookieManager.HasCookie() )
		{
			m_WebViewObject.SetCookie( HTTP.GetHost(), Singleton<CookieManager>.I.getPtCookieName(), Singleton<CookieManager>.I.GetPtCookieValue() );
		}
		m_WebViewObject.SetCookie( HTTP.GetHost(), "X-Apv", NetworkNative.getNativeVersionCode().ToString() );
		m_WebViewObject.LoadURL( HTTP.CreateNonAjaxURL( false, m_Url ) );
		m_WebViewObject.SetVisibility(true);
	}

	private void OpenTween1( float t )
	{
		float z = transform.localPosition.z;
		transform.localPosition = Vector3.Lerp( new Vector3( 0f, -1000f, z ), new Vector3( 0f, 0f, z ), t );
		transform.localScale = Vector3.Lerp( new Vector3( 0f, 0f, 1f ), new Vector3( 0.7f, 0.7f, 1f ), t );
	}

	private void OpenTween2( Vector3 scale )
	{
		transform.localScale = scale;
	}

	private void OpenTween2Complete()
	{
		LoadWebPage();
	}

	private void CloseTween1( Vector3 scale )
	{
		transform.localScale = scale;
	}

	private void CloseTween2( Vector3 pos )
	{
		transform.localPosition = pos;
	}

	private void OnCloseAnimationStop()
	{
		_isCloseAnimationPlaying = false;
	}

	private void PlayStarParticles()
	{
		// Each burst is a fresh instance that is destroyed after 2 s.
		ParticleSystem particle = (ParticleSystem)Instantiate( Resources.Load( "Prefabs/DialogNewsStarParticles", typeof( ParticleSystem ) ) );
		particle.Play();
		Destroy( particle.gameObject, 2f );
	}

    public override bool IsMoneyEnable()
    {
		return false;
	}
}
