/*
 * Drives the title screen: fading its sprites, playing the UI intro animations, handling button
 * releases and starting the game when Start is pressed. Awake registers a static instance, sets up
 * tap detection, shows debug version text and pauses the editor when the HTTP host settings
 * disagree. OpenUI plays the intro animations and enables button input after the longest one
 * finishes. Start (through ButtonReleased or PushStartButton) plays the fall animations, fades the
 * start button and then sets m_StartGame, which RestoreStartButton undoes. While m_PushedGameStart
 * is set, all button releases are ignored.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using DynamicAtlas;

public class Title : DialogBase {

	[Serializable]
	public class FallObjectInfo		//title一式
	{
		public GameObject obj;			//gameobject
		public AnimationClip clip;		//animation
	}

	/// <summary>
	/// Set in Awake, so the last Title to wake is the one referenced.
	/// </summary>
	public static Title sInstance;

	/// <summary>
	/// Set true when the start sequence finishes and back to false by _EnableTitleObjects.
	/// </summary>
	public bool m_StartGame		= false;
	
	public GameObject DebugVersion;
	public TextMesh DebugVersionText;

	[SerializeField]
	exSprite gameStartButtonSprite;						//title画面　「GameStart」sprite
	[SerializeField]
	float gameStartButtonFadeoutTime;					//GameStartテキスト(2点の点滅)
	[SerializeField] 
	FallObjectInfo[] fallObjectsWhenGameStart;			//title画面ランサックス表示className
	[SerializeField]
	GameObject[] startupObjects;						//class付属のgameobject	
	

	exSprite[] exSpriteArray;
	/// <summary>
	/// Filled lazily on the first _SetAlpha call, holding each child sprite's alpha at that moment.
	/// Later fades scale from these values rather than from 1.
	/// </summary>
	float[] firstAlpha;

	[SerializeField]
	ParticleEmitter emittor;							//particle
	[SerializeField]
	ShootingStarManager shootingStart;					//流れ星

	[SerializeField]
	Animation[] openUIAnimations;						//Animation
	[SerializeField]
	string openUIAnime;									//Anime名
	
	bool enableUI = false;								//UIをtouchできるか

	[SerializeField]
	Camera nyankoTouchCamera;						//tap猫
	SimpleTapUtility tapUtility;	

	bool m_PushedGameStart = false; 
	
	void _SetAlpha ( float a) 
	{
		if ( exSpriteArray == null ) 
		{
			exSpriteArray = GetComponentsInChildren<exSprite>();
			firstAlpha = Array.ConvertAll( exSpriteArray, s => s.color.a);		//色の設定
		}
		for (int i = 0; i < exSpriteArray.Length; i++) 
		{
			if ( exSpriteArray[i] == null ) continue;
			Color color = exSpriteArray[i].color;
			// For example, an original alpha of 0.6 with a = 0.5 gives 0.3.
			color.a = firstAlpha[i] * a;
			exSpriteArray[i].color = color;
		}
	}

	public System.Collections.IEnumerator Fadeout ( float time, exSprite[] sprites ) 
	{
		if( emittor != null ) emittor.emit = false;

		if( shootingStart != null )
		{
			shootingStart.emit = false;
			shootingStart.AllStarTap ();
		}

		// Colors are captured once, so each frame scales the original alpha instead of
		// compounding.
		Color[] beginColor = sprites != null ? Array.ConvertAll( sprites, sprite=> sprite.color ) : null;
		float alpha = 1.0f;
		float _t = 0f;
		while( _t < time )
		{
			// For example, with time 2 and _t 0.5, alpha is 0.75.
			alpha = Mathf.Clamp01 ( 1 - _t / time );
			if ( sprites != null ) 
			{
				for ( int i = 0; i < sprites.Length; i++ ) 
				{
					exSprite sprite = sprites [ i ];
					Color color = beginColor [ i ];
					color.a *= alpha;
					sprite.color = color;
				}
			}
			_SetAlpha ( alpha );
			yield return null;

			_t += Time.deltaTime;
		}

		if ( sprites != null )  
		{
			// The final color also resets RGB to white, not just alpha.
			foreach ( exSprite sprite in sprites )
				sprite.color = new Color ( 1f, 1f, 1f, 0f );
		}
		_SetAlpha ( 0f );
	}
	
	public void StopShootingStarEmit () 		//流れ星の生産を終了する
	{
		shootingStart.emit = false;
	}
	
	public void SetEnabledObject ( bool enable ) 
	{
		foreach ( GameObject obj in startupObjects ) 
		{
			if ( obj == null ) continue;
			obj.SetActive ( enable );
		}

		// Runs whatever enable is: PlayMovie is hidden and Config is moved each time. This needs
		// startupObjects[0] and both child paths to exist.
		startupObjects[ 0 ].transform.FindChild ( "RightBottomAnchor/PlayMovie" ).gameObject.SetActive ( false );
		startupObjects[ 0 ].transform.FindChild ( "RightBottomAnchor/Config" ).transform.localPosition = new Vector3 ( -110, 120, -0.5f );
	}
	
	public void PlayBGM () 
	{
		float		fadeTime	= 0.0f;
		SoundManager.GetInstance().FadeinBGM( fadeTime, BGMClips.BGM_MainTitle, null );		//bgmを流す
	}
	
	public void OpenUI () 			//タイトル時に下エリアを表示する
	{
		float animFinishTime = 0.0f;
		
		foreach ( Animation anime in openUIAnimations ) 
		{
			if ( anime == null ) continue;
			
			float speed = 0.8f;
			// The speed is set on the state of the default clip, and the finish time is its length
			// divided by that speed. For example, a 2 s clip gives 2.5 s.
			anime[ anime.clip.name ].speed = speed;
			anime.Play ( openUIAnime );		//タイトルObjectの立ち上がりAnimation
			
			animFinishTime = Mathf.Max ( animFinishTime, anime.clip.length / speed );
			ButtonManager b = anime.GetComponent < ButtonManager > ();
			if ( b != null ) b.SetDefaultScale ( Vector3.one );
		}
		
		// Button input stays disabled until the slowest intro animation has finished.
		StartCoroutine ( _EnableUI ( animFinishTime ) );
	}
	
	System.Collections.IEnumerator _EnableUI ( float time ) 
	{
		yield return new WaitForSeconds ( time );
		enableUI = true;
	}

	public void CloseUI () 
	{
		foreach ( Animation  anime in openUIAnimations ) 
		{
			if ( anime == null ) continue;
			// Setting the scale to zero hides the objects without deactivating them.
			anime.gameObject.transform.localScale = Vector3.zero;
		}
	}
	
	void Awake () 
	{
		sInstance = this;
		
        tapUtility = new SimpleTapUtility();
        tapUtility.AddCamera( nyankoTouchCamera );

        // The debug branch runs in non-release builds or when the debug menu is on.
        if (Property.release == false || Property.debugMenu == true)
        {
            if (DebugVersion != null)
                DebugVersion.SetActive(true);

            if (DebugVersionText != null)
                DebugVersionText.text = "Ver " + Native.getVersion() + " " + Singleton<HTTP>.I.HttpHostType.ToString();

            // Compares the two singletons' host settings as ints. A mismatch shows error text and
            // Debug.Break pauses the editor.
            if ((int)Singleton<HTTPRequest2>.I.GetEnv() != (int)Singleton<HTTP>.I.HttpHostType) 
            {
                DebugVersionText.text = "!!!!!HTTP ERROR!!!!!";
                Debug.LogError("!!!!!HTTP ERROR!!!!!");
                Debug.Break();
            }

            if (Singleton<HTTP>.I.HttpHostType == HTTP_HOST.PROD || Singleton<HTTP>.I.HttpHostType == HTTP_HOST.STG)
            {
                DebugVersionText.text = "!!!!!AMERICAN ONLY!!!!!";
                Debug.LogError("!!!!!AMERICAN ONLY!!!!!");
                Debug.Break();
            }
        }
        else
        {
            // The release branch runs the same checks without touching the debug text.
            if (Singleton<HTTP>.I.HttpHostType == HTTP_HOST.PROD || Singleton<HTTP>.I.HttpHostType == HTTP_HOST.STG)
            {
                Debug.LogError("!!!!!AMERICAN ONLY!!!!!");
                Debug.Break();
            }

            if ((int)Singleton<HTTPRequest2>.I.GetEnv() != (int)Singleton<HTTP>.I.HttpHostType)
            {
                Debug.LogError("!!!!!HTTP ERROR!!!!!");
                Debug.Break();
            }
        }
    }

	// Update is called once per frame
	void Update () 
	{
		CheckTouch();

        tapUtility.CheckTouch();

        if (Property.debugMenu)
        {
            // The heap size in bytes divided by 1048576 gives MB. For example, 52428800 bytes
            // shows 50.
            DebugVersionText.text = "Ver " + Native.getVersion()
                + " " + Singleton<HTTP>.I.HttpHostType.ToString()
                + "\n" + UnityEngine.Profiler.usedHeapSize / 1048576u + " / " + SystemInfo.systemMemorySize + " MB";
        }
	}
	
	IEnumerator _DisableTitleObjects () 
	{
    	float time = 0;
        foreach(FallObjectInfo info in fallObjectsWhenGameStart )
        {		
        	// time ends as the longest fall clip, which sets the total wait before m_StartGame is
        	// raised.
        	time = Mathf.Max(info.clip.length, time);
        	
        	Animation anime = info.obj.animation;
        	anime.Play(info.clip.name);
        }
        {
        	float        _t = 0;
        	while(_t < gameStartButtonFadeoutTime)
        	{
        		gameStartButtonSprite.color = new Color(1f, 1f, 1f, 1f - Mathf.Clamp01(_t/gameStartButtonFadeoutTime));
        		yield return null;
        		_t+= Time.deltaTime;
        	}
        	gameStartButtonSprite.color = new Color(1f, 1f, 1f, 0f);

            BootController.sInstance.ProgressLoading2(0);

			yield return null;
		}

        // Waits out the rest of the longest clip. For example, a 3 s clip with a 1 s fade waits 2
        // s more.
        yield return new WaitForSeconds(time - gameStartButtonFadeoutTime);
        
        m_StartGame = true;
	}
	
	IEnumerator _EnableTitleObjects () 
	{
        foreach(FallObjectInfo info in fallObjectsWhenGameStart)
        {
        	// Stops each fall animation and puts the known objects back by name. Objects with
        	// other names keep their current positions.
        	info.obj.animation.Stop(); 
        	switch(info.obj.name)
        	{
        		case "Config":
        			info.obj.transform.localPosition = new Vector3(0,0,0);
        			break;
        		case "Friend":
        			info.obj.transform.localPosition = new Vector3(0,0,0);
        			break;
        		case "PlayMovie":
        			info.obj.transform.localPosition = new Vector3(0,0,0);
					break;
				case "neko1offset":
					info.obj.transform.localPosition = new Vector3(-321.4194f, -106.0708f, 0);
					break;
				case "neko2offset":
					info.obj.transform.localPosition = new Vector3(318.2354f, -108.6318f, 0);
					break;
        		case "AdvancedText":
        			info.obj.transform.localPosition = new Vector3(0,2.399996f,-1);
        			break;
        		default:
        			break;
        	}
        }
        
        gameStartButtonSprite.color = new Color(1f, 1f, 1f, 1f);
        BootController.sInstance.HideLoading2();
        BootController.sInstance.ProgressLoading2(0);
	  	yield return null;
        
        m_StartGame = false;
	}

	
	public override void ButtonReleased( ButtonManager iButton )
	{
        // A pressed Start blocks all buttons before the enableUI check is reached.
        if (m_PushedGameStart == true) return;

		if ( enableUI == false ) return;

		switch ( iButton.name )
		{
			case "PlayMovie":
				StartCoroutine(PlayOpeningMovie());
				break;
			case "Start":
				WebRequest.sInstance.sendPushStartActionLog();		//gameアンケート

                m_PushedGameStart = true;
                StartCoroutine(_DisableTitleObjects());

				break;
			
			case "Config":
				UIController.OpenDialog( "DialogConfig", null );
				break;
			case "Friend":
				UIController.OpenDialog( "DialogCheckInviteMode", null );
				break;
			
			case "CacheClear":
				SaveDataManager.LoadFinishFlag = false;		//load失敗したときのdialogを出力する
				Application.LoadLevel ( "CacheClear" );

				UIController.OpenYesNoDialog( null, "Cache Clear", delegate() {return;}, delegate() {return;} );
				break;
		}
	}

    //再生ボタンを押した時
	public static System.Collections.IEnumerator PlayOpeningMovie () 
	{
		Handheld.PlayFullScreenMovie("op.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
		yield return new WaitForEndOfFrame();
	}
	
	public override bool IsMoneyEnable()
	{
		return false;
	}


    //title画面「GameStart」
    void PushStartButton()
    {
        // Same path as the Start button, but without the enableUI or m_PushedGameStart checks.
        WebRequest.sInstance.sendPushStartActionLog();		//gameアンケート

        m_PushedGameStart = true;
        StartCoroutine(_DisableTitleObjects());
    }

    /// <summary>
    /// Clears the pressed flag at once. _EnableTitleObjects restores positions and the button
    /// alpha, then clears m_StartGame one frame later.
    /// </summary>
    public void RestoreStartButton()
    {
        m_PushedGameStart = false;
        StartCoroutine(_EnableTitleObjects());

    }

}
