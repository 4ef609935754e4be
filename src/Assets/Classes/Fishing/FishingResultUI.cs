/*
 * Shows the result panel after a fish is caught. SetUp fills the photo, name, tip, size text,
 * rarity stars and three achievement slots from the fish and its stored record. It then starts
 * coroutines that shake the panel, send a fish icon flying and play a sound once the panel's
 * animation ends. During a fishing campaign the shake coroutine also adds the catch to the event
 * totals and may open the achievement dialog. CloseUI hides the panel only after its animation
 * stops, releases the textures retained in SetUp, spawns the item-get effect and runs the close
 * callback.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


public class FishingResultUI : MonoBehaviour {

	public exAtlas m_FishAtlas = null;
	public Material[] m_usedMaterial;
	public TextMeshHelper m_AccountText;
	public static FishingResultUI _sInstance;

	/// <summary>
	/// Set by SetUp and read later by ShakeDialog and CreateUIFish, so both act on whichever fish
	/// the most recent SetUp supplied.
	/// </summary>
	private Fish m_targetFish = null;

	[SerializeField] public GameObject m_UIFishPrefab;
	[SerializeField] public GameObject m_GameFishPrefab;
	[SerializeField] public GameObject m_GameEventFishPrefab;

	/// <summary>
	/// Icon N always shows achievement N, found by child name in Awake.
	/// </summary>
	private exSprite m_AchieveIcon_1;
	private exSprite m_AchieveIcon_2;
	private exSprite m_AchieveIcon_3;

	/// <summary>
	/// Detail slots are filled in the order achievements are newly gained, not by achievement
	/// number.
	/// </summary>
	private Transform m_AchieveDetail_1;
	private Transform m_AchieveDetail_2;
	private Transform m_AchieveDetail_3;

	[SerializeField] private GameObject m_AcheivementDialog;
	[SerializeField] private GameObject m_EventParticle;

	/// <summary>
	/// Callback run at most once: SetUp runs a pending one before replacing it, and CloseUI clears
	/// it before invoking it.
	/// </summary>
	private Action onFinishClose;

	public static FishingResultUI sInstance 
	{
		get
		{	
			// The path lookup runs only while the cache is null, for example on first use or after
			// the cached object has been destroyed.
			if( _sInstance == null )
			{
				_sInstance = GameObject.Find("UI").transform.Find("UIFishingResult").GetComponent<FishingResultUI>();
			}
			
			return _sInstance;
		}
	}

	void Awake()
	{
		m_AchieveIcon_1 = transform.FindChild("Achieve_1").GetComponent<exSprite>();
		m_AchieveIcon_2 = transform.FindChild("Achieve_2").GetComponent<exSprite>();
		m_AchieveIcon_3 = transform.FindChild("Achieve_3").GetComponent<exSprite>();

		m_AchieveDetail_1 = transform.FindChild("AchieveDetail_1");
		m_AchieveDetail_2 = transform.FindChild("AchieveDetail_2");
		m_AchieveDetail_3 = transform.FindChild("AchieveDetail_3");
	}

	void Start () 
	{
		if( m_AccountText != null )
		{
			// Centres the tip text horizontally by zeroing local x while keeping y and z.
			Vector3 pos = m_AccountText.transform.localPosition;
			pos.x = 0;
			m_AccountText.transform.localPosition = pos;
		}
	}
	
	void Update () {
	
	}

	public void ButtonReleased( ButtonManager iButton )
	{

		// Dispatches on the pressed button's GameObject name; only "CloseButton" has an effect.
		switch( iButton.name )
		{
		case "CloseButton":
			CloseUI();
			break;
			
		default:
			break;
		}
	}

	public void SetUp(Fish targetFish, float size, Action onFinishClose)
	{
		m_targetFish = targetFish;
		FishListParam.InnerClass fishInfo = m_targetFish.m_FishInfo;

		// Runs a callback left by an earlier SetUp that was never closed, so it is not lost when a
		// new result replaces it.
		if ( this.onFinishClose != null ) this.onFinishClose();
		this.onFinishClose = onFinishClose;

		// Retains the materials' textures; CloseUI releases them through _UnloadTexture.
		_LoadTexture();

		//魚の画像を設定する
		Transform photoTransform = transform.Find("PhotoContents/Photo/Fish");
		Transform nameTransform = transform.Find("DetailContents/FishName");

		
		exSprite photoSprite = photoTransform.GetComponent<exSprite>();
		// Cancels any dynamic load still pending from the previous fish before assigning the new
		// sprite and starting a fresh load.
		photoSprite.CancelLoad();

		SpriteUtility.SetItemSprite(photoSprite, m_targetFish.m_FishInfo.Name);

		photoSprite.LoadDynamicSprite();
		string fishName = GameString.GetString( fishInfo.Name.ToString(), false, true );
		// The size is reset to 10 first because the same TextMesh is reused; a 9-character name
		// then drops to 8, while an 8-character name stays at 10.
		nameTransform.GetComponent<TextMesh>().characterSize = 10;
		if( fishName.Length > 8 ) nameTransform.GetComponent<TextMesh>().characterSize = 8;

		nameTransform.GetComponent<TextMeshHelper>().SetText(fishName);

		SetRareStarStyle(targetFish);


		// The tip key is the fish name plus "_TIPS"; the text stays hidden until ShakeDialog shows
		// it one second later.
		string tips = GameString.GetString( fishInfo.Name.ToString() + "_TIPS", false, true );
		
		m_AccountText.SetText(tips);
		m_AccountText.gameObject.SetActive(false);


		// Fills the localized "Centimeter" format string with the fish's m_Size.
		transform.FindChild("RecordSizeBaseText/RecordSizeText").GetComponent<TextMeshHelper>().SetText(string.Format(GameString.GetString("Centimeter", false, true), m_targetFish.m_Size));

		// The particle is off by default and turned back on only in campaign mode, which also uses
		// a reddish colour and a pulse animation instead of brown.
		m_EventParticle.SetActive(false);

		if( EventController.IS_FISHING_CAMPAIGN )
		{
			transform.FindChild("RecordSizeBaseText/RecordSizeText").GetComponent<TextMeshHelper>().SetColor(new Color(1.0f, .3f, .3f, 1.0f));
			transform.FindChild("RecordSizeBaseText/RecordSizeText").GetComponent<Animation>().Play("FishingEventUIAnimation");
			m_EventParticle.SetActive(true);
		}
		else
		{
			transform.FindChild("RecordSizeBaseText/RecordSizeText").GetComponent<TextMeshHelper>().SetColor(new Color(.56f, .25f, 0.0f, 1.0f));
		}

		FishingModel.FishRecord fishRecord = FishingController.GetFishRecord(fishInfo.Name);

		{
			// Resets all three slots on every call so nothing from a previous result shows. Each
			// detail is turned edge-on (90° around Y), its light is hidden, and "ClearText" is
			// swapped for "ClearText_us" at a fixed position. Icon animations are turned off and
			// leftover "CloneParticle" emitters are destroyed.
			m_AchieveDetail_1.localEulerAngles = new Vector3(0, 90, 0);
			m_AchieveDetail_1.FindChild("Light").gameObject.SetActive(false);
			
			m_AchieveDetail_2.localEulerAngles = new Vector3(0, 90, 0);
			m_AchieveDetail_2.FindChild("Light").gameObject.SetActive(false);
			
			m_AchieveDetail_3.localEulerAngles = new Vector3(0, 90, 0);
			m_AchieveDetail_3.FindChild("Light").gameObject.SetActive(false);
			
			m_AchieveDetail_1.FindChild("ClearText_us").gameObject.SetActive(false);
			m_AchieveDetail_2.FindChild("ClearText_us").gameObject.SetActive(false);
			m_AchieveDetail_3.FindChild("ClearText_us").gameObject.SetActive(false);

			m_AchieveDetail_1.FindChild("ClearText").gameObject.SetActive(false);
			m_AchieveDetail_1.FindChild("ClearText_us").gameObject.SetActive(true);
			m_AchieveDetail_1.FindChild("ClearText_us").gameObject.transform.localPosition = new Vector3(260.0f, 15.0f, -2.0f);
			
			m_AchieveDetail_2.FindChild("ClearText").gameObject.SetActive(false);
			m_AchieveDetail_2.FindChild("ClearText_us").gameObject.SetActive(true);
			m_AchieveDetail_2.FindChild("ClearText_us").gameObject.transform.localPosition = new Vector3(260.0f, 15.0f, -2.0f);
			
			m_AchieveDetail_3.FindChild("ClearText").gameObject.SetActive(false);
			m_AchieveDetail_3.FindChild("ClearText_us").gameObject.SetActive(true);
			m_AchieveDetail_3.FindChild("ClearText_us").gameObject.transform.localPosition = new Vector3(260.0f, 15.0f, -2.0f);
			
			m_AchieveIcon_1.transform.FindChild("AnimIcon").gameObject.SetActive(false);
			m_AchieveIcon_2.transform.FindChild("AnimIcon").gameObject.SetActive(false);
			m_AchieveIcon_3.transform.FindChild("AnimIcon").gameObject.SetActive(false);
			
			DestroyCloneParticle(m_AchieveIcon_1.transform);
			DestroyCloneParticle(m_AchieveIcon_2.transform);
			DestroyCloneParticle(m_AchieveIcon_3.transform);
		}

		// Without a record, the achievement icons keep their previous sprites and the New/Get
		// markers are left unchanged.
		if( fishRecord != null )
		{
			// Index of the next free detail slot. If only achievements 2 and 3 are newly set,
			// achievement 2 uses AchieveDetail_1 and achievement 3 uses AchieveDetail_2.
			int count = 1;

			// State 0 shows the off icon. State 1 plays the detail animation, keeps the icon off
			// until SetAchieveIcon runs, and sets the state to 2. Any other positive state shows
			// the on icon.
			if( fishRecord.achieve1_state > 0 )
			{	
				if( fishRecord.achieve1_state == 1 )
				{
					Transform detail = transform.FindChild("AchieveDetail_"+count);
					TextMeshHelper textHelper = detail.FindChild("AchieveText").GetComponent<TextMeshHelper>();
					textHelper.SetText(FishingAchievement.GetAchievementText(fishInfo.Name, 1));
					// Plays the clip named after the detail object itself, e.g. "AchieveDetail_1".
					detail.GetComponent<Animation>().Play(detail.name);
					
					SetAchieveView(m_AchieveIcon_1, false);
					
					StartCoroutine(SetAchieveIcon(detail.GetComponent<Animation>(), m_AchieveIcon_1.transform));
					
					count++;
					
					// Once stored as 2, later results for this fish show the icon as on without
					// replaying the announcement.
					fishRecord.achieve1_state = 2;
				}
				else
				{
					SetAchieveView(m_AchieveIcon_1, true);
				}
			}
			else
			{
				SetAchieveView(m_AchieveIcon_1, false);
			}
			
			if( fishRecord.achieve2_state > 0 )
			{
				if( fishRecord.achieve2_state == 1 )
				{
					Transform detail = transform.FindChild("AchieveDetail_"+count);
					TextMeshHelper textHelper = detail.FindChild("AchieveText").GetComponent<TextMeshHelper>();
					textHelper.SetText(FishingAchievement.GetAchievementText(fishInfo.Name, 2));
					detail.GetComponent<Animation>().Play(detail.name);
					
					SetAchieveView(m_AchieveIcon_2, false);
					
					StartCoroutine(SetAchieveIcon(detail.GetComponent<Animation>(), m_AchieveIcon_2.transform));
					
					count++;
					
					fishRecord.achieve2_state = 2;
				}
				else
				{
					SetAchieveView(m_AchieveIcon_2, true);
				}
			}
			else
			{
				SetAchieveView(m_AchieveIcon_2, false);
			}
			
			if( fishRecord.achieve3_state > 0 )
			{
				if( fishRecord.achieve3_state == 1 )
				{
					Transform detail = transform.FindChild("AchieveDetail_"+count);
					TextMeshHelper textHelper = detail.FindChild("AchieveText").GetComponent<TextMeshHelper>();
					textHelper.SetText(FishingAchievement.GetAchievementText(fishInfo.Name, 3));
					detail.GetComponent<Animation>().Play(detail.name);
					
					SetAchieveView(m_AchieveIcon_3, false);
					
					StartCoroutine(SetAchieveIcon(detail.GetComponent<Animation>(), m_AchieveIcon_3.transform));
					
					// count is not incremented here because no slot follows the third achievement.
					fishRecord.achieve3_state = 2;
				}
				else
				{
					SetAchieveView(m_AchieveIcon_3, true);
				}
			}
			else
			{
				SetAchieveView(m_AchieveIcon_3, false);
			}

			FishDictionaryObject.Check();

			// Writes the updated states back after every achievement branch has run, so the
			// changes from 1 to 2 persist.
			FishingController.SetFishRecord(fishRecord, fishInfo.Name);
			
			// "New" appears when the record's count is exactly 1; otherwise "Get" appears.
			transform.FindChild("PhotoContents/New").gameObject.SetActive(fishRecord.count == 1);
			transform.FindChild("PhotoContents/Get").gameObject.SetActive(fishRecord.count != 1);
		}

		StartCoroutine(ShakeDialog());
		// PlaySound waits on this panel's own Animation component, so the sound plays when the
		// opening animation finishes.
		StartCoroutine(PlaySound(animation));
	}

	private void SetRareStarStyle(Fish targetFish)
	{
		Transform star = transform.Find("DetailContents/Stars");
		Transform contents = transform.Find("DetailContents");
		Transform bg = transform.Find("Bg");
		Transform rareLight = transform.Find("RareLight");

		// Star children minus Rare. For example, 5 stars and Rare 1 give 4, which picks the third
		// tier (rare_star_3, emission 20–50, white background).
		int noneStarCount = star.childCount - (int)targetFish.m_FishInfo.Rare;
		string spName = "rare_star_1";
		float minEm = 0;
		float maxEm = 0;

		// Tiers: below 3 is "low", 3 is "mid", 4 is "high", and 5 or more is "high" with a yellow
		// background and stronger emission.
		if( noneStarCount < 3 )
		{
			bg.GetComponent<exSpriteBorder>().color = Color.white;
			contents.animation.Play("ResultDetailContents_low");
		}
		else if( noneStarCount < 4 )
		{
			spName = "rare_star_2";
			bg.GetComponent<exSpriteBorder>().color = Color.white;
			contents.animation.Play("ResultDetailContents_mid");
		}		
		else if( noneStarCount < 5 )
		{
			spName = "rare_star_3";
			minEm = 20f;
			maxEm = 50f;
			bg.GetComponent<exSpriteBorder>().color = Color.white;
			contents.animation.Play("ResultDetailContents_high");
		}
		else
		{
			spName = "rare_star_3";
			minEm = 100f;
			maxEm = 200f;
			bg.GetComponent<exSpriteBorder>().color = Color.yellow;
			contents.animation.Play("ResultDetailContents_high");
		}

		foreach(Transform childStar in star)
		{
			// Child names must be "star_" followed by an integer, otherwise int.Parse throws a
			// FormatException.
			int num = int.Parse(childStar.name.Replace("star_", string.Empty));
			exSprite childSp = childStar.GetComponent<exSprite>();
			childSp.SetSprite(childSp.atlas, childSp.atlas.GetIndexByName(spName), false);
			// Stars numbered below noneStarCount are lit. With a value of 3, star_0 to star_2 are
			// white and higher numbers are dimmed brown.
			if( num < noneStarCount )
			{
				childSp.color = Color.white;
			}
			else
			{
				childSp.color = new Color(0.35f, 0.22f, 0.05f, 1f);
			}
			
		}

		// The rare light runs only for values of 4 or more, using the emission range chosen above.
		if( noneStarCount > 3 ) 
		{
			rareLight.GetComponent<ParticleEmitter>().minEmission = minEm;
			rareLight.GetComponent<ParticleEmitter>().maxEmission = maxEm;
			rareLight.gameObject.SetActive(true);
		}
		else
		{
			rareLight.gameObject.SetActive(false);
		}
	}

	private IEnumerator ShakeDialog()
	{
		// Waits one second before revealing the tip and launching the fish icon.
		yield return new WaitForSeconds(1f);

		m_AccountText.gameObject.SetActive(true);

		GameObject UIFish = Instantiate(m_UIFishPrefab) as GameObject;
		// Maps the caught fish from the main camera's screen into UI-camera world space at depth
		// 0, so the icon starts over the fish; z is then fixed at -6.
		Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(m_targetFish.transform.position);

		UIFish.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
		UIFish.transform.localPosition = new Vector3(UIFish.transform.localPosition.x, UIFish.transform.localPosition.y, -6.0f);

		Transform parent = GameObject.Find("UI").transform.FindChild("UIFishingFight/FishingExp/FishIcon");
		UIFish.SetParent(parent);
		UIFish.GetComponent<UIExpFishingAnimation>().SetFish(m_targetFish);

		if(EventController.IS_FISHING_CAMPAIGN)
		{
			// The signboard is enabled only after the "LetsFishing" tutorial and while the event
			// length is still 0, which is checked before this catch is added.
			if(TutorialController.IsTutorialEnd("LetsFishing") && FishingController.GetFishingEventModel().length == 0)
			{
				Transform signBoardTransform = FishingController.GetSignBoard();
				if( signBoardTransform != null )
				{
					SignboardController sign = signBoardTransform.GetComponent<SignboardController>();
					if( sign != null )
					{
						sign.SetEnabledAllChildren(true);
						sign.SetEnabledParticle(false);
					}
					else
					{
						Debug.Log("sign is Null");
					}
				}
				else
				{
					Debug.Log("FishingController.GetSignBoard is Null");
				}
			}
			FishingController.AddEventLength(m_targetFish.m_Size);
			FishingController.AddEventCount();

			FishingModel.Event model = FishingController.GetFishingEventModel();
			// Passes the event length before and after this catch, truncated to int. For example,
			// 105.7 after a 10.2 catch gives 95 and 105.
			if(FishingController.isReachToAchievement((int) (model.length - m_targetFish.m_Size), (int) model.length))
			{
				Debug.Log("Open");
				m_AcheivementDialog.SetActive(true);
				SignboardController.sInstance.SetEnableAchievementObject(true);
			}
			// The event fish starts on the size text, and its goal is the signboard's main-camera
			// viewport position converted into UI-camera world space.
			GameObject GameEventFish = Instantiate(m_GameEventFishPrefab) as GameObject;
			Transform text = transform.FindChild("RecordSizeBaseText/RecordSizeText");
			GameEventFish.SetParent(text);
			GameEventFish.transform.localPosition = new Vector3(0, 0, -1f);

			Transform signBoard = GameObject.Find("Game").transform.FindChild ("FishingPointLocater/FishingPoint/Signboard");

			Vector3 textScreenPoint = UIController.sInstance.m_UICamera.WorldToViewportPoint(text.position);
			
			Vector3 signBoardScreenPoint = GameController.sInstance.m_MainCamera.WorldToViewportPoint(signBoard.position);
			Vector3 signBoardWorldPoint = UIController.sInstance.m_UICamera.ViewportToWorldPoint(signBoardScreenPoint);

			GameEventFish.GetComponent<EventExpFishingAnimation>().SetGoalPosition(signBoardWorldPoint, signBoard);
		}
		else
		{
			// Outside a campaign, every signboard child is disabled.
			SignboardController.sInstance.SetEnabledAllChildren(false);
		}

		// Shakes the whole panel by up to 50 units in x and y for 0.3 seconds.
		iTween.ShakePosition(gameObject, iTween.Hash("amount", new Vector3(50f, 50f, 0f), "time", 0.3f));

		Debug.Log("aaa");
	}

	private IEnumerator PlaySound(Animation anim)
	{
		while(anim.isPlaying)
		{
			yield return null;	
		}

		SoundManager.GetInstance().Play(SoundManager.SE.FishJan);
	}

	private void SetAchieveView(exSprite targetSprite, bool view)
	{
		// Swaps between the "achieve_on" and "achieve_off" frames of the sprite's own atlas.
		int index = targetSprite.atlas.GetIndexByName(view ? "achieve_on" : "achieve_off");
		
		targetSprite.SetSprite(targetSprite.atlas, index, false);
	}

	private IEnumerator SetAchieveIcon(Animation anim, Transform achieveIcon)
	{
		// Holds the icon's get animation until the slot's detail animation has finished.
		while(anim.isPlaying)
		{
			yield return null;	
		}
		achieveIcon.animation.Play("AchieveIconGetAnim");
	}

	public void CloseUI()
	{
		// Ignored while the panel animation plays or after the panel is inactive, so repeated
		// presses do not close it twice.
		if(!animation.isPlaying && gameObject.activeSelf)
		{
			m_AcheivementDialog.SetActive(false);
			gameObject.SetActive(false);
			_UnloadTexture();

			//魚ができたときのパーティクル
			CreateUIFish();

			if( onFinishClose != null ) 
			{
				// Clears the field before invoking, so a callback that calls SetUp or CloseUI does
				// not run itself again.
				Action action = onFinishClose;
				onFinishClose = null;
				action();
			}
		}
	}

	private void CreateUIFish()
	{
		if(m_targetFish != null)
		{
			// Clones the caught fish's "UIGetItem" child into the UI. It is placed over the fish
			// with the same camera mapping as ShakeDialog, nudged one unit back in z, and given
			// the fish's item list.
			GameObject UIGetItem = Instantiate(m_targetFish.transform.Find("UIGetItem").gameObject) as GameObject;
			UIGetItem.SetActive(true);
			UIGetItem.transform.parent = GameObject.Find("UI").transform.Find("ShutterEntryPoint");
			UIGetItem.layer = LayerMask.NameToLayer("Nyanko UI");

			Vector3 screenPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(m_targetFish.transform.position);
			UIGetItem.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
			UIGetItem.transform.localPosition += new Vector3(0, 0, 1);
			UIGetItem.AddComponent<UIGetItemAnimation>();
			UIGetItem.GetComponent<UIGetItemAnimation>().SetItemSprite(m_targetFish.GetItemList());
		}
	}

	private void DestroyCloneParticle(Transform target)
	{
		// Only children that both have a ParticleEmitter and are named "CloneParticle" are
		// destroyed.
		foreach( Transform child in target )
		{
			ParticleEmitter emi = child.GetComponent<ParticleEmitter>();

			if( emi != null )
			{
				if( child.name == "CloneParticle" )
				{
					Destroy(child.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Each listed material is retained here and released once in _UnloadTexture.
	/// </summary>
	protected void _LoadTexture () { foreach(Material m in m_usedMaterial) TextureManager.Retain(m); }
	protected void _UnloadTexture () { foreach(Material m in m_usedMaterial) TextureManager.Release(m); }
}
