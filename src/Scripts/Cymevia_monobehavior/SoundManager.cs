/*
 * Plays and tracks background music, jingles and sound effects as child objects of one manager,
 * and loads downloadable clips before they are used. Update drives a small state machine that
 * starts SoundAsyncLoadExec. That coroutine fetches the user's sound asset list, checks or
 * downloads the asset bundles, then prepares the non-builtin clips through PrepareBGM into
 * prepared_bgm. Each play call turns an enum value into a clip-table name. It takes the clip from
 * Resources when the table marks it builtin, otherwise from prepared_bgm or ResourceManager, and
 * uses the table's fall_back entry when nothing loads. BGM volume is shared state: jingles duck
 * it, fades and a mute request counter move it, and SetBGMVolume is where it reaches the
 * AudioSource.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Reached through EL_Singleton&lt;SoundManager&gt;.GetInstance(); the static loader methods below
/// all go through that instance.
/// </summary>
public class SoundManager : EL_Singleton<SoundManager>
{
	/// <summary>
	/// Public, static and writable, so a change affects every later fade; the fades below run
	/// between these fixed levels rather than from the current volume.
	/// </summary>
	public static float DefaultBGMVolume = 1.0f;
	public static float LowBGMVolume = 0.2f;
	/// <summary>
	/// Used only by DefaultVolumeSE; the play calls default to their own 0.8 literal instead.
	/// </summary>
	public static float DefaultSEVolume = 0.8f;
	/// <summary>
	/// Starts at READY because READY is 0 and fields default to zero; Update advances it one step
	/// per frame.
	/// </summary>
	ASSET_STATE m_AssetState;
	/// <summary>
	/// Set to null by DownLoadSoundList while a request is in flight, and left null when the server
	/// answers with an error, so readers must check for null.
	/// </summary>
	public List<AssetBundleModel> DownloadSoundAssetList
	{
		get {
			return m_DownloadSoundAssetList;
		}
		set {
			m_DownloadSoundAssetList = value;
		}
	}
	private List<AssetBundleModel> m_DownloadSoundAssetList = new List<AssetBundleModel>();
	/// <summary>
	/// Holds the enum name of the playing clip, or the resource path for the string overload, and
	/// is compared to skip repeat requests; StopBGM clears it so the same clip can be restarted.
	/// </summary>
	string currentBGMFile = string.Empty;
	AudioSource currentBGM = null;
    /// <summary>
    /// Last requested BGM volume, kept even when there is no BGM object and possibly outside 0..1;
    /// the AudioSource only gets the clamped value.
    /// </summary>
    float currentBGMVolume = 1.0f;

    /// <summary>
    /// Number of outstanding low-volume requests from FadeToLowVolumeBGM; the fade back up starts
    /// only when it returns to zero, and the full fade-in and fade-out reset it.
    /// </summary>
    int m_MuteRequestCount = 0;
    /// <summary>
    /// Only the fade-out's enumerator is kept, so FadeinBGM can stop it before its completion stops
    /// the new BGM.
    /// </summary>
    IEnumerator fadeOutRoutine = null;

	// bgm index memory
	int mLastBgmIndex = -1;

	/// <summary>
	/// Holds the JINGLE name while a jingle plays, so the same jingle is not restarted until
	/// OnCompleteJingle clears it.
	/// </summary>
	string currentJingleFile = string.Empty;
	GameObject currentJingle = null;
    /// <summary>
    /// True while a jingle that replaced another one is playing, so the volume saved by the first
    /// jingle is kept.
    /// </summary>
    bool isBGMVolumeResume = false;
    /// <summary>
    /// BGM volume from before the first jingle of a chain; each jingle ducks relative to it and the
    /// last one's end restores it.
    /// </summary>
    float jingleResumeBGMVolume = 1.0f;

    /// <summary>
    /// A single slot, invoked once after a jingle finishes and then cleared; a later
    /// setJingleCallback replaces a callback that has not fired yet.
    /// </summary>
    System.Action callBackJingle;

	/// <summary>
	/// One slot per SE member, indexed by (int)SE, which works because the members run from 0
	/// without gaps (172 slots for 0..171). A newer play of the same SE overwrites the slot,
	/// leaving the older object untracked but still a child of this manager.
	/// </summary>
	GameObject[] playingSEList = new GameObject[Enum.GetValues(typeof(SE)).Length];

    /// <summary>
    /// Each state takes a frame. The loader coroutine starts on the second Update, and FINISH is
    /// reached on the first frame after SoundAsyncLoadFinish becomes true. FINISH does nothing
    /// further.
    /// </summary>
    void Update()
    {
        switch (m_AssetState)
        {
        case ASSET_STATE.READY:
            m_AssetState = ASSET_STATE.SOUND_EXEC;
            break;
        case ASSET_STATE.SOUND_EXEC:
            // Started once; moving to SOUND_WAIT on the same frame keeps it from starting again.
            this.StartCoroutine(SoundAsyncLoadExec());
            m_AssetState = ASSET_STATE.SOUND_WAIT;
            break;
        case ASSET_STATE.SOUND_WAIT:
            if (SoundAsyncLoadFinish)
            {
                m_AssetState = ASSET_STATE.FINISH;
            }
            break;
        default : break;
        }
        return;
    }
    public void setJingleCallback(System.Action act){
        this.callBackJingle = act;
        return;
    }

	public enum ASSET_STATE
	{
		READY = 0,
		SOUND_EXEC,
		SOUND_WAIT,
		FINISH,
	};

	void Start()
	{
	}

	public enum BGM
	{
		BackBGM,
		OP,
		TitleBack,
		FriendIsland,
		Fishing,
		FishFight,
		FishDictionary,
        StarQuest,
	}

	/// <summary>
	/// PlayJingle formats these values into clip names, e.g. FishGet = 2 gives JIN002_DL, which
	/// must exist in JingleClips or Enum.Parse throws.
	/// </summary>
	public enum JINGLE
	{
        LevelUp = 0,
        DailyBonus = 1,
        FishGet = 2,
	}
	
	/// <summary>
	/// PlaySE formats each value into an SEClips name (Cow = 24 gives SE024_DL), and the same value
	/// indexes playingSEList, so the values must stay contiguous from 0 and match existing SEClips
	/// members.
	/// </summary>
	public enum SE
	{
		CatVoice1 = 0,
		CatVoice2 = 1,
		CatVoice3 = 2,
		CatVoice4 = 3,
		CatVoice5 = 4,

		/*
		 *  以下5音はFacebook PJにあったもの
		 */
		
		// 『ダッダッ』（走る音的なの）	
		nouse_Run = 5,
		// 『（何かを）クリック』
		nouse_Click = 6,
		// 『つめめめ』	
		nouse_Tree = 7,
		// 『…シャキン』（木を切り倒す時の斧）	
		TreeRemove = 8,
		// 『つるん』（岩が転がる時の音）	
		Rock = 9,
		// 『…ザシ』（岩に両足が当たった音）	
		RockRemove = 10,

		// 『キィ…』（小屋、倉庫に入る音）	
		BarnEnter = 11,
		// (別iPhoneアプリより)
		BarnEnter2 = 12,

		// 『フォン…』（店舗から出る音）	
		CoinEnter = 13,
		nouse_CoinEnter2 = 14,
		nouse_CoinEnter3 = 15,

		// 『。』(レジ音)	
		Casher = 16,

		// 『ポフン』（畑タッチ時）	
		PatchTap = 17,
		// 『ぴ』（種播き時の音）	
		Seeding = 18,
		// 『スィッ』（鎌で草刈りする時の音）	
		SickleTap = 19,
		// 『しゅば』（畑から収穫時）	
		PatchHarvesting = 20,
		// 『ぼふん』（カゴタッチ時）	
		BasketTap = 21,
		nouse_TreeHarvesting = 22,
		// 『ぱたぱた』（鶏）	
		Chicken = 23,
		// 『もー』（牛）	
		Cow = 24,
		// 『ぶー』（豚）	
		Pig = 25,
		// 『ブンブン』（ハチ）	
		Bee = 26,
		// 『ココココココ…』（鶏がキレてる時の音）	
		nouse_ChickenAngry = 27,
		// 『もももももも…』（牛がキレてる時の音）	
		nouse_CowAngry = 28,
		// 『ぶぶぶぶぶぶ…』（豚がキレてる時の音）	
		nouse_PigAngry = 29,
		// 『キーキーキー』（ハチがキレてる時の音）	
		nouse_BeeAngry = 30,

		// ドラム
		DrumTap = 31,
		// 「シャッ」	カーテン音
		nouse_CartainTap = 32,
		// 「ボコッ」
		Basket2Tap = 33,
		//「ブーン」　ハチ音
		nouse_BeeTap = 34,
		//プロセシング。
		nouse_Processing = 35,
		//コレクティング
		nouse_Collecting = 36,
		nouse_DecoPartsTap = 37,

		// 走る
		Running = 38,
		
		Sprinkling = 39,
		
        //建築。
        nouse_Building=40,
        //建築２。
        nouse_Building2=41,

		RockBreak = 42,
		CommonTap = 43,
		CommonClose = 44,
		CommonDecide = 45,
		NotEnough = 46,
		nouse_StorageExtend = 47,
		ExperienceEnter = 48,
		RubyEnter = 49,
		PopUpTap = 50,
		CatTap = 51,
		CatTapAngry = 52,
		DRUMROLL = 53,
		BALLOON = 54,
		QuizCorrect = 55,
		QuizUncorrect = 56,
		Ripple = 57,
		ShopExperience = 58,
		FireWorks1 = 59,
		FireWorks2 = 60,
		MeowConnectStart = 61,
		MeowConnect = 62,
		MeowConnectFailed = 63,
		nouse_MoewConnectSuccess = 64,
		MeowConnect1 = 65,
		MeowConnect2 = 66,
		MeowConnect3 = 67,
		MeowConnect4 = 68,
		MeowConnect5 = 69,
		MeowFireWorks = 70,
		// みんなが仲間！音
		MakeFriend = 71,
        //「おーい」
        SailorVoice = 72,
        //「トン」ハートマーク
        Like = 73,
        //「プアーン」船着場からの出港（BGMに重ねて）
        EnterPort = 74,

		DRUMROLLSHORT = 75,

		// フィッシング関係
		FishRating1 = 76,
		FishRating2 = 77,
		FishRating3 = 78,
		FishRating4 = 79,
		FishRating5 = 80,
		FishCast = 81,
		FishSplashDown = 82,
		FishSplashUp = 83,
		FishSplash = 84,
		FishJan = 85,
		Drum = 86,
		FishRodBroken = 87,
		RodGet = 88,

		Shishiodoshi = 89,

		FishAchievement1 = 90,
		FishAchievement2 = 91,
		RareFishGet = 92,

		GoddessTap = 93,
		Goddess10Tap = 94,
		StarDrop = 95,

		FishAchievementSuccess = 96,
		
		Drum2 = 97,

		Piano = 98,
		Session = 99,

		Vocal = 100,
		Stage = 101,
		Audience = 102,
		Screenshot = 103,
		Phonograph = 104,
		Stage2 = 105,
		Stage3 = 106,
		Wear = 107,

		MerryGoRound = 108,
		BallPool = 109,
		ClockTower = 110,
		CoinUp = 111,	//stage1
		CoffeeCup = 112,	//stage1
		MerryGoRound2 = 113,	//stage2
		ChurchHouse = 114,	//stage2
		ClockTower2 = 115,	//stage2
		JoyanoKane = 116,	//stage2
		Shrine = 117,	//stage2
		Torret2 = 118,	//stage2
		Piano2 = 119,	//stage2

		IceStage1 = 120,
		IceStage2 = 121,
		IceStage3 = 122,
		RoundStage1 = 123,
		RoundStage2 = 124,
		RoundStage3 = 125,
		EasterStage1 = 126,
		EasterStage2 = 127,
		EasterStage3 = 128,
        ExplorerCave = 129,
        ExplorerTimber = 130,
        CoffeeCupFlower = 131,
        HugeTree = 132,

        Funassyi01 = 133,
        Funassyi02 = 134,
        Funassyi03 = 135,
        Funassyi04 = 136,
        Funassyi05 = 137,
        Funassyi06 = 138,
        Funassyi07 = 139,
        Funassyi08 = 140,
        Funassyi09 = 141,
        Funassyi10 = 142,
        Funassyi11 = 143,
        Funassyi12 = 144,
        Funassyi13 = 145,
        Funassyi14 = 146,
        Funassyi15 = 147,
        Funassyi16 = 148,
        Funassyi17 = 149,
        Funassyi18 = 150,
        Funassyi19 = 151,
        Funassyi20 = 152,
        Funassyi21 = 153,
        Funassyi22 = 154,
        Funassyi23 = 155,
        Funassyi24 = 156,
        Funassyi25 = 157,
        Funassyi26 = 158,
        Funassyi27 = 159,
        Funassyi28 = 160,
        Funassyi29 = 161,
        Funassyi30 = 162,
        Funassyi31 = 163,

        DEPTMERRYGOROUND = 164,
        DEPTFERRIS = 165,
        MERRY = 166,
        NYANKOCAR = 167,
        WEDDINGGLASSTOWER = 168,
        WEDDINGPIANO = 169,
        WEDDINGARCH = 170,
        WEDDINGPLACE = 171,
	}

	/// <summary>
	/// Ducks the BGM to a quarter of its pre-jingle volume while the jingle plays, and restores it
	/// from the jingle's completion delegate.
	/// </summary>
	public void PlayJingle(JINGLE index)
    {
        JingleClips jinFile = JingleClips.ERROR;
        // Returns without restarting when the same jingle is still playing.
        if (currentJingleFile.Equals(index.ToString()))
        {
            return;
        }
        // The {0,0:D3} format pads the value to three digits with zeros, so DailyBonus = 1 becomes
        // JIN001_DL.
        string play_se_id = string.Format("JIN{0,0:D3}_DL", (int)index);
        jinFile = (JingleClips)System.Enum.Parse(typeof(JingleClips), play_se_id);

		AudioClip sound = null;

        // Builtin clips ship under Resources; others must come from prepared_bgm, which PrepareBGM
        // fills, or from ResourceManager.
        if (JingleClipPair.TABLE[(int)jinFile].is_builtin)
        {
            sound = Resources.Load("Sound/Jingle/" + jinFile.ToString()) as AudioClip;
        }
        else
        {
            string SEkey = jinFile.ToString();
            if (prepared_bgm.ContainsKey(SEkey))
            {
                sound = prepared_bgm[SEkey];
            }
            else
            {
                ResourceHolder resource = ResourceManager.I.GetResource(SEkey);
                if (resource != null && resource.Resource != null)
                {
                    sound = resource.Resource as AudioClip;
                }
            }
        }

        if (sound == null)
        {
            // When no clip loads, the table's fall_back row is used. Playback is skipped when
            // currentJingleFile already holds that row's name, and the clip loaded from Resources
            // is the fall_back named in that row.
            jinFile = JingleClipPair.TABLE[(int)jinFile].fall_back;
            if (currentJingleFile.Equals(jinFile.ToString()))
            {
                return;
            }
            sound = Resources.Load("Sound/Jingle/" + JingleClipPair.TABLE[(int)jinFile].fall_back.ToString()) as AudioClip;
        }
		// When even the fallback fails, nothing plays and the BGM volume stays as it was.
		if (sound == null) {
			return;
		}

        // When a jingle interrupts another, the old object is destroyed and jingleResumeBGMVolume
        // keeps the level from before the first jingle. Ducking therefore does not compound: a
        // base of 1.0 gives 0.25, not 0.0625.
        if (currentJingle != null)
        {
            isBGMVolumeResume = true;

            Destroy(currentJingle);
            currentJingle = null;
        }
        else
        {
            isBGMVolumeResume = false;
            jingleResumeBGMVolume = this.currentBGMVolume;
        }

        currentJingleFile = index.ToString();

        // The jingle is a child of this manager and carries the OneShotSE that StopAllSE looks
        // for, so StopAllSE destroys it too.
        currentJingle = Instantiate(Resources.Load("Prefabs/Sound/Jingle")) as GameObject;
        currentJingle.transform.parent = this.transform;

        OneShotSE oneshotSE = currentJingle.GetComponent<OneShotSE>();
        oneshotSE.SE = sound;

        float oldBgmVolume = this.jingleResumeBGMVolume;

        SetBGMVolume(oldBgmVolume * 0.25f);

		GameObject jingleObj = currentJingle;
		// The identity check ignores completion from a jingle that was replaced. Clearing
		// isBGMVolumeResume first makes OnCompleteJingle restore oldBgmVolume and fire
		// callBackJingle.
		oneshotSE.SetCompleteDelegate(() => { if (currentJingle == jingleObj) { isBGMVolumeResume = false; OnCompleteJingle(oldBgmVolume); } });

        // Applies the SE on/off preference to the jingle as well.
        SE_Config_Controll(currentJingle);

		return;
	}
	
	public bool Play(SE index, int sub_index = -1)
	{
		return _Play(index, false, sub_index);
	}

    public bool Play(SE index, float volume, int sub_index = -1)
    {
        return _Play(index, false, sub_index, volume);
    }

	public bool PlayLoop(SE index, int sub_index = -1)
	{
		return _Play(index, true, sub_index);
	}

    /// <summary>
    /// Records the new object in the SE's slot only when playback started; returns false when no
    /// clip could be loaded, fallback included.
    /// </summary>
    public bool _Play(SE index, bool loop, int sub_index, float volume = 0.8f)
	{
		GameObject se = PlaySE(index, sub_index, false, loop, volume);
		if(se != null)
		{
			playingSEList[(int)index] = se;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Slots are not cleared here. Once Unity destroys the objects at the end of the frame, they
	/// compare equal to null, and IsPlayingSE reports false from then on.
	/// </summary>
	public void StopAllSE()
	{
		for(int i=0; i<playingSEList.Length; i++)
		{
			if(playingSEList[i] != null)
			{
				GameObject.Destroy(playingSEList[i]);
			}
		}

		// Also catches untracked objects: older plays of an SE whose slot was overwritten,
		// PitchChangePlay sounds, and the jingle.
		foreach (Transform child in this.transform)
        {
            OneShotSE oneshotSE = child.GetComponent<OneShotSE>();
            if (oneshotSE != null)
            {
                GameObject.Destroy(oneshotSE.gameObject);
            }
		}
	}

	/// <summary>
	/// Clears the slot before destroying, so IsPlayingSE is false immediately rather than only
	/// after the end-of-frame destroy.
	/// </summary>
	public void StopSE(SE index)
	{
		GameObject se = playingSEList[(int)index];
		playingSEList[(int)index] = null;
		if(se == null)
		{
			return;
		}
		GameObject.Destroy(se);
	}

	/// <summary>
	/// Matches by object name. PlaySE appends _sub_index to the clone name Unity gives the SE
	/// prefab, so sub_index 3 matches SE(Clone)_3 in any slot. Matching slots are not cleared.
	/// </summary>
	public void StopSE(int sub_index)
	{
		for(int i=0; i<playingSEList.Length; i++)
		{
			if(playingSEList[i] != null && playingSEList[i].name == _GetSEObjName(sub_index))
			{
				GameObject.Destroy(playingSEList[i]);
			}
		}
	}

	/// <summary>
	/// Silences the tracked object without stopping it. DefaultVolumeSE brings it back, but to
	/// DefaultSEVolume rather than the volume it was started with.
	/// </summary>
	public void MuteSE(SE index)
	{
		GameObject se = playingSEList[(int)index];
		if(se == null)
		{
			return;
		}
		se.audio.volume = 0.0f;
	}

	public void DefaultVolumeSE(SE index)
	{
		GameObject se = playingSEList[(int)index];
		if(se == null)
		{
			return;
		}
		se.audio.volume = DefaultSEVolume;
	}
	
	/// <summary>
	/// Returns object names, so entries started with a sub_index carry the _sub_index suffix.
	/// </summary>
	public List<string> GetSEListName()
	{
		List<string> res = new List<string>();
		for(int i=0; i<playingSEList.Length; i++)
		{
			if(playingSEList[i] != null)
			{
				res.Add(playingSEList[i].name);
			}
		}
		return res;
	}
	
	private string _GetSEObjName(int sub_index)
	{
		return "SE(Clone)_" + sub_index;
	}
	
	/// <summary>
	/// True from the moment the SE is stored until StopSE clears its slot or its object is
	/// destroyed.
	/// </summary>
	public bool IsPlayingSE(SE id)
	{
		return playingSEList[(int)id] != null;
	}
	
	/// <summary>
	/// Looks at the clips of every OneShotSE child rather than the slots. Cow = 24 gives SE024, and
	/// any child whose clip name starts with it counts, untracked instances included.
	/// </summary>
	public bool IsSEAlive(SE id)
	{
		string file = string.Format("SE{0,0:D3}", (int)id);
		foreach (Transform child in this.transform)
		{
			OneShotSE oneshotSE = child.GetComponent<OneShotSE>();
			if (oneshotSE != null)
			{
				if(oneshotSE.SE.name.IndexOf(file)==0)
                {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// True only when the tracked object for this SE was started with the same sub_index.
	/// </summary>
	public bool IsPlayingSE(SE id, int sub_index)
	{
		GameObject se = playingSEList[(int)id];
		if(se!=null)
			return (_GetSEObjName(sub_index)==se.name);
		return false;
	}
	
	public bool IsPlayingBGM()
    {
		return currentBGM != null;
    }

	/// <summary>
	/// Plays with a random pitch and does not store the object in playingSEList, so StopSE and
	/// IsPlayingSE do not see it; StopAllSE and IsSEAlive do.
	/// </summary>
	public void PitchChangePlay(SE index)
	{
		PlaySE(index, -1, true, false);
	}

    /// <summary>
    /// Emptying currentBGMFile lets the next PlayBGM of the same clip start again.
    /// </summary>
    public void StopBGM()
    {
        if (currentBGM != null)
        {
            GameObject.Destroy(currentBGM.gameObject);
            currentBGM = null;
        }
        currentBGMFile = "";
	}

	/// <summary>
	/// Plays a clip from a Resources path and uses the path itself as currentBGMFile.
	/// </summary>
	void PlayBGM(string path)
	{
		if(currentBGMFile.Equals(path)==true)
		{
			// 同じBGMが呼ばれたら抜ける
			return;
		}

		AudioClip sound = Resources.Load(path) as AudioClip;
		if (sound == null)
        {
			return;
        }

        // The previous clip is unloaded and its object destroyed before the new one is created, so
        // only one BGM object exists at a time.
        if (currentBGM != null)
		{
            if (currentBGM.clip != null)
            {
                Resources.UnloadAsset(currentBGM.clip);
                currentBGM.clip = null;
            }

            GameObject.Destroy(currentBGM.gameObject);
			currentBGM = null;
		}

        if (Property.release == false)
        {
            Debug.Log("Play" + path);
        }

        currentBGMFile = path;
        GameObject doc = Instantiate(Resources.Load("Prefabs/Sound/BGM")) as GameObject;
        currentBGM = doc.GetComponent<AudioSource>();
        currentBGM.transform.parent = this.transform;

        currentBGM.clip = sound;

        currentBGM.Play();

        // Reapplies the stored volume to the fresh AudioSource, so a ducked or faded level carries
        // over to the new track.
        SetBGMVolume(currentBGMVolume);

        // Applies the BGM on/off preference, so a disabled BGM still plays but muted.
        BGM_Config_Controll();

	}
    /// <summary>
    /// BGMの再生（クリップを指定する型）
    /// </summary>
    /// <param name="clipIndex"></param>
	public void PlayBGM(BGMClips clipIndex)
	{
        if (currentBGMFile.Equals(clipIndex.ToString()))
        {
            // 同じBGMが呼ばれたら抜ける
            return;
        }

		AudioClip sound = null; 

        if (BGMClipPair.TABLE[(int)clipIndex].is_builtin)
        {
            sound = Resources.Load("Sound/BGM/" + clipIndex.ToString()) as AudioClip;
        }
        else
        {
            string BGMkey = clipIndex.ToString();
            if (prepared_bgm.ContainsKey(BGMkey))
            {
                sound = prepared_bgm[BGMkey];
            }
            else
            {
                ResourceHolder resource = ResourceManager.I.GetResource(BGMkey);
                if (resource != null && resource.Resource != null)
                {
                    sound = resource.Resource as AudioClip;
                }
            }
        }

        // When no clip loads, the fall_back row replaces clipIndex and is skipped if it is already
        // playing; the clip loaded is the fall_back named in that row.
        if (sound == null)
        {
            clipIndex = BGMClipPair.TABLE[(int)clipIndex].fall_back;
            if (currentBGMFile.Equals(clipIndex.ToString()))
            {
                return;
            }
            sound = Resources.Load("Sound/BGM/" + BGMClipPair.TABLE[(int)clipIndex].fall_back.ToString()) as AudioClip;
        }

        if (currentBGM != null)
        {
            if (currentBGM.clip != null)
            {
                Resources.UnloadAsset(currentBGM.clip);
                currentBGM.clip = null;
            }

            GameObject.Destroy(currentBGM.gameObject);
            currentBGM = null;
        }

        // When the fallback was used, this holds the fallback row's name, so a later request for
        // the original clip is not treated as a repeat.
        currentBGMFile = clipIndex.ToString();
        GameObject doc = Instantiate(Resources.Load("Prefabs/Sound/BGM")) as GameObject;
        currentBGM = doc.GetComponent<AudioSource>();
        currentBGM.transform.parent = this.transform;

        currentBGM.clip = sound;

        currentBGM.Play();

        SetBGMVolume( currentBGMVolume );

        BGM_Config_Controll();
	}

    /// <summary>
    /// Example: 1.3 is stored and returned by GetBGMVolume, while the AudioSource gets 1.0. With no
    /// BGM playing, the value is only stored, and the next PlayBGM applies it.
    /// </summary>
    public void SetBGMVolume(float _volume)
    {
		currentBGMVolume = _volume;
		if( currentBGM != null ){
        	currentBGM.volume = Mathf.Clamp01(currentBGMVolume);
		}
    }

    public float GetBGMVolume()
    {
        return this.currentBGMVolume;
    }

    /// <summary>
    /// Restores the pre-jingle volume unless another jingle took over. It then clears the jingle
    /// state so the same jingle can play again. The callback fires only when no takeover is
    /// pending.
    /// </summary>
    private void OnCompleteJingle( float oldBgmVolume)
    {
        if (!isBGMVolumeResume)
        {
            SetBGMVolume(oldBgmVolume);
        }
        else
        {
            isBGMVolumeResume = false;
        }

        currentJingle = null;
        currentJingleFile = string.Empty;

        if (this.callBackJingle != null && !isBGMVolumeResume)
        {
            this.callBackJingle();
            this.callBackJingle = null;
        }

    }
	
	/// <summary>
	/// Example: SE.Cow = 24 becomes SE024_DL and is looked up in SEClipPair.TABLE. Builtin rows
	/// load from Sound/SE, others from prepared_bgm or ResourceManager, and then the row's
	/// fall_back is tried.
	/// </summary>
	private GameObject PlaySE(SE index, int sub_index = -1, bool PitchChange = false, bool loop = false, float volume = 0.8f)
	{
		AudioClip sound = null;
		SEClips seFile = SEClips.ERROR;
		string play_se_id = string.Format("SE{0,0:D3}_DL", (int)index);
        seFile = (SEClips)System.Enum.Parse(typeof(SEClips), play_se_id);

        if (SEClipPair.TABLE[(int)seFile].is_builtin)
        {
            sound = Resources.Load("Sound/SE/" + seFile.ToString()) as AudioClip;
        }
        else
        {
            string SEkey = seFile.ToString();
            if (prepared_bgm.ContainsKey(SEkey))
            {
                sound = prepared_bgm[SEkey];
            }
            else
            {
                ResourceHolder resource = ResourceManager.I.GetResource(SEkey);
                if (resource != null && resource.Resource != null)
                {
                    sound = resource.Resource as AudioClip;
                }
            }
        }

        // Unlike jingles and BGM, sound effects have no repeat check, so the same SE can overlap
        // itself.
        if (sound == null)
        {
            seFile = SEClipPair.TABLE[(int)seFile].fall_back;
            sound = Resources.Load("Sound/SE/" + SEClipPair.TABLE[(int)seFile].fall_back.ToString()) as AudioClip;
        }

		
		if (sound == null) {
			return null;
		}
		
		// Each call creates a new object under this manager, and StopAllSE and IsSEAlive walk
		// those children.
		GameObject se = Instantiate(Resources.Load("Prefabs/Sound/SE")) as GameObject;
		se.gameObject.transform.parent = this.transform;
		
		OneShotSE oneshotSE = se.GetComponent<OneShotSE>();
		oneshotSE.SE = sound;
		
		if(sub_index >= 0)
		{
			se.transform.name += "_" + sub_index;
		}
		
		se.audio.loop = loop;
		
		AudioSource source = se.GetComponent<AudioSource>();
		if(source!=null)
			source.volume = volume;
		
		SE_Config_Controll(se);

        // Pitch is reset to 1 first so that only PitchChangePlay sounds get a random pitch.
        SE_Pitch_Reset(se);
        if (PitchChange == true)
        {
            SE_RandomPitch_Controll(se);
        }
        
		return se;
	}
	
    /// <summary>
    /// 現在のBGMオブジェクト取得。呼び出し側で再生、停止処理を行ってください。
    /// </summary>
    /// <returns></returns>
    public GameObject getCurrentBGM()
    {
        GameObject go = null;
        if (currentBGM != null)
        {
            go = currentBGM.gameObject;
        }
        return go;
    }
    /// <summary>
    /// BGMのコンフィグに応じた設定Setを行う
    /// </summary>
    public void BGM_Config_Controll()
    {
        //BGMのConfigがONならばミュートを解除する
        if (PrefsAccessor.GetUseBGM() == true)
        {
            if (currentBGM != null)
            {
                currentBGM.mute = false;
            }

        }
        //BGMのConfigがOFFならばミュートをかける。
        else
        {
            if (currentBGM != null)
            {
                currentBGM.mute = true;
            }

        }

        return;
    }
    /// <summary>
    /// ボタンやカットインなどのSEのコンフィグ設定
    /// </summary>
    /// <param name="in_obj"></param>
    private void SE_Config_Controll(GameObject in_obj)
	{
		//SEのConfigがONならばミュートを解除する
		if(PrefsAccessor.GetUseSE() == true)
        {
			if( in_obj != null )
			{
				in_obj.audio.mute = false;
			}
				
        }
        //SEのConfigがOFFならばミュートをかける
        else
        {
			if( in_obj != null )
			{
				in_obj.audio.mute = true;
			}

        }
	
		return;
	}

    //ピッチの値をもとに戻す
    private void SE_Pitch_Reset(GameObject in_obj)
    {
        if (in_obj != null)
        {
            in_obj.audio.pitch = 1.0f;
        }
    }

    //ランダムで音の高さを変える
    private void SE_RandomPitch_Controll(GameObject in_obj)
    {
        if (in_obj != null)
        {
            // 変化するピッチ
            float randomPitch;
            // 0.95～1.15でランダムにピッチ変更する
            randomPitch = UnityEngine.Random.Range(0.95f, 1.15f);
            Debug.Log("floatval:" + randomPitch);
            in_obj.audio.pitch = randomPitch;
        }

    }

    /// <summary>
    /// Overrides EL_Singleton's Initialize. It collects the non-builtin entries of the three clip
    /// tables into the UI lists that PrepareUIBGM and UnloadUIBGM use, and empties the static
    /// ClipDict cache.
    /// </summary>
    protected override void Initialize()
    {
        foreach (BGMClipPair bgmPair in BGMClipPair.TABLE)
        {
            if (!bgmPair.is_builtin)
            {
                m_UIBGMList.Add(bgmPair.main);
            }
        }
        foreach (SEClipPair sePair in SEClipPair.TABLE)
        {
            if (!sePair.is_builtin)
            {
                m_UISEList.Add(sePair.main);
            }
        }
        foreach (JingleClipPair jinglePair in JingleClipPair.TABLE)
        {
            if (!jinglePair.is_builtin)
            {
                m_UIJingleList.Add(jinglePair.main);
            }
        }
        ClipDict.Clear();
    }

    /// <summary>
    /// Queues loads for every non-builtin clip collected by Initialize. oncomplete runs once they
    /// are in prepared_bgm, or at once when nothing needs loading.
    /// </summary>
    public void PrepareUIBGM(bool firstFlag, System.Action oncomplete)
    {
        PrepareBGM(firstFlag, ref m_UIBGMList, ref m_UISEList, ref m_UIJingleList, oncomplete);
    }

    /// <summary>
    /// Only drops the clips from prepared_bgm; the UnLoad methods skip builtin entries, and playing
    /// objects keep the clips they already hold.
    /// </summary>
    public void UnloadUIBGM()
    {
        //ここでは音の削除のみ可する。
        foreach (BGMClips clip in m_UIBGMList)
        {
            UnLoadBGM(clip);
        }
        foreach (SEClips clip in m_UISEList)
        {
            UnLoadSE(clip);
        }
        foreach (JingleClips clip in m_UIJingleList)
        {
            UnLoadJingle(clip);
        }
    }

    /// <summary>
    /// Loader progress divided by the number of commands in the current batch, e.g. 3 of 12 gives
    /// 0.25; reset to 0 when a batch starts.
    /// </summary>
    public float PrepareBGMPer = 0.0f;


    /// <summary>
    /// The ref lists are only read. Builtin clips and clips already in prepared_bgm produce no
    /// command, so repeated calls only load what is missing.
    /// </summary>
    public void PrepareBGM(bool firstFlag, ref List<BGMClips> bgmClipIndex, ref List<SEClips> seClipIndex, ref List<JingleClips> jingleClipIndex,System.Action oncomplete = null)
    {
        List<LoadCommand> commands = new List<LoadCommand>();

        PrepareBGMPer = 0.0f;
        
        DynamicAtlas.ResourceLoader.PRIORITY priority = DynamicAtlas.ResourceLoader.PRIORITY.MAX;


        LoadCommandSet(firstFlag, priority, ref commands, ref bgmClipIndex, ref seClipIndex, ref jingleClipIndex);


        // With nothing to load, oncomplete runs synchronously before returning.
        if (commands.Count == 0)
        {
            if (oncomplete != null)
            {
                oncomplete();
            }
            return;
        }

        ResourceManager.I.Load(commands,
            (holders) =>
            {
                //登録したものをがちゃんと入っていればここが動いているはず
                foreach (KeyValuePair<string, ResourceHolder> clip in holders)
                {
                    // The play methods look clips up by enum name, so only holders whose key
                    // equals that name become reachable. Keys already present and null holders are
                    // skipped, and a resource that is not an AudioClip is stored as null.
                    if (!prepared_bgm.ContainsKey(clip.Key) && clip.Value != null)
                    {
                        prepared_bgm.Add(clip.Key, clip.Value.Resource as AudioClip);
                    }
                }
                if (oncomplete != null)
                {
                    oncomplete();
                }

                return;
            }
            , (int load_progress) =>
            {
                // Avoids dividing when nothing was queued or no progress was reported yet.
                if ((load_progress == 0) || (commands.Count == 0))
                {
                    PrepareBGMPer = 0.0f;
                }
                else
                {
                    PrepareBGMPer = (float)load_progress / commands.Count;
                }
                return;
            }
        );
    }

    /// <summary>
    /// Builtin clips never enter prepared_bgm and are skipped; removing a key that is absent
    /// changes nothing.
    /// </summary>
    public void UnLoadBGM(BGMClips clipindex){
        if (BGMClipPair.TABLE[(int)clipindex].is_builtin)
        {
            return;
        }
        string BGMkey = clipindex.ToString();
        if ( prepared_bgm.ContainsKey(BGMkey) )
        {
            prepared_bgm.Remove( BGMkey );
        }
        return;
    }

    public void UnLoadSE(SEClips clipindex){
        if (SEClipPair.TABLE[(int)clipindex].is_builtin)
        {
            return;
        }
        string SEkey = clipindex.ToString();
        if ( prepared_bgm.ContainsKey(SEkey) )
        {
            prepared_bgm.Remove( SEkey );
        }
        return;

    }
    public void UnLoadJingle(JingleClips clipindex){
        if (JingleClipPair.TABLE[(int)clipindex].is_builtin)
        {
            return;
        }
        string ChuKey = clipindex.ToString();
        if ( prepared_bgm.ContainsKey(ChuKey) )
        {
            prepared_bgm.Remove( ChuKey );
        }
        return;


    }

    /// <summary>
    /// Initialize fills these from the clip tables. The getters expose the live lists, so callers
    /// can change what PrepareUIBGM loads.
    /// </summary>
    private List<BGMClips> m_UIBGMList = new List<BGMClips>();
    public List<BGMClips> UIBGMList
    {
        get { return m_UIBGMList; }
    }

    private List<SEClips> m_UISEList = new List<SEClips>();
    public List<SEClips> UISEList
    {
        get { return m_UISEList; }
    }

    private List<JingleClips> m_UIJingleList = new List<JingleClips>();
    public List<JingleClips> UIJingleList
    {
        get { return m_UIJingleList; }
    }
	
	/// <summary>
	/// Appends one command per non-builtin clip not yet in prepared_bgm, first BGM, then SE, then
	/// jingles. A clip already present locally gets the short command with a version; any other
	/// clip gets the full command with firstFlag and checkonly false.
	/// </summary>
	public void LoadCommandSet(bool firstFlag, DynamicAtlas.ResourceLoader.PRIORITY priority
        , ref List<LoadCommand> commands
        , ref List<BGMClips> bgmClipIndex
        , ref List<SEClips> seClipIndex
        , ref List<JingleClips> jingleClipIndex
     )
	{


        foreach (BGMClips clip in bgmClipIndex)
        {
            if( BGMClipPair.TABLE[(int)clip].is_builtin ) {
                continue ;

            }

            // A linear scan of prepared_bgm by key, with the same result as ContainsKey.
            if (prepared_bgm.Where(bgm => bgm.Key == clip.ToString()).Count() > 0)
            {
                continue;
            }
            if (ResourceManager.I.CheckFileExists(clip.ToString()))
            {
            	// When PlayerPrefs holds an int under the clip name, it wins over the table's
            	// version.
            	int resourceVer = BGMClipPair.TABLE[(int)clip].version;
            	if( PlayerPrefs.HasKey( clip.ToString() ) == true ) 
				{
	            	resourceVer = PlayerPrefs.GetInt( clip.ToString() );
				}
                commands.Add(new LoadCommand(
                    clip.ToString(),
                    priority,
                    resourceVer
                ));
            }
            else
            {
                commands.Add(new LoadCommand(
                    clip.ToString(),
                    null,null,
                    priority,
                    firstFlag,
                    false,	// checkonly
                    0	// Commondirectory
                ));
            }
        }
        foreach (SEClips clip in seClipIndex)
        {
            if( SEClipPair.TABLE[(int)clip].is_builtin ) {
                continue ;

            }

            if (prepared_bgm.Where(bgm => bgm.Key == clip.ToString()).Count() > 0)
            {
                continue;
            }
            if (ResourceManager.I.CheckFileExists(clip.ToString()))
            {
            	int resourceVer = SEClipPair.TABLE[(int)clip].version;
            	if( PlayerPrefs.HasKey( clip.ToString() ) == true ) 
				{
	            	resourceVer = PlayerPrefs.GetInt( clip.ToString() );
				}
                commands.Add(new LoadCommand(
                    clip.ToString(),
                    priority,
                    resourceVer
                ));
            }
            else
            {
                commands.Add(new LoadCommand(
                    clip.ToString(),
                    null,null,
                    priority,
                    firstFlag,
                    false,	// checkonly
                    0	// Commondirectory
                ));
            }
        }
        foreach (JingleClips clip in jingleClipIndex)
        {
            if( JingleClipPair.TABLE[(int)clip].is_builtin ) {
                continue ;

            }

            if (prepared_bgm.Where(bgm => bgm.Key == clip.ToString()).Count() > 0)
            {
                continue;
            }
            if (ResourceManager.I.CheckFileExists(clip.ToString()))
            {
            	int resourceVer = JingleClipPair.TABLE[(int)clip].version;
            	if( PlayerPrefs.HasKey( clip.ToString() ) == true ) 
				{
	            	resourceVer = PlayerPrefs.GetInt( clip.ToString() );
				}
                commands.Add(new LoadCommand(
                    clip.ToString(),
                    priority,
                    resourceVer
                ));
            }
            else
            {
                commands.Add(new LoadCommand(
                    clip.ToString(),
                    null,null,
                    priority,
                    firstFlag,
                    false,	// checkonly
                    0	// Commondirectory
                ));
            }
        }
	}

    /// <summary>
    /// Fades from DefaultBGMVolume, not the current level, down to 0, then stops the BGM. Resetting
    /// the counter means pending low-volume requests no longer hold the level down.
    /// </summary>
    public void FadeoutBGM(float time,System.Action onComplete = null)
    {
        m_MuteRequestCount = 0;
        StartCoroutine(fadeOutRoutine = FadeBGMVolume(time, DefaultBGMVolume, 0.0f, () =>
            {
                SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
                sm.StopBGM();
                if (onComplete != null)
                {
                    onComplete();
                }
            }));
    }

    public void FadeinBGM(float time, BGMClips bgm, System.Action onComplete = null)
    {
        m_MuteRequestCount = 0;
        // Cancels a running fade-out so its completion does not stop the BGM started next. Other
        // fades still running are not stopped and keep setting the volume each frame.
        if (fadeOutRoutine != null)
        {
            StopCoroutine(fadeOutRoutine);
            fadeOutRoutine = null;
        }
        // If this BGM is already playing, PlayBGM returns early, and the existing track is faded
        // up from 0.
        EL_Singleton<SoundManager>.GetInstance().PlayBGM(bgm);
        StartCoroutine(FadeBGMVolume(time, 0.0f, DefaultBGMVolume, onComplete));
    }

    /// <summary>
    /// A counted request: only the call that raises the counter from 0 to 1 starts a fade from
    /// DefaultBGMVolume to LowBGMVolume; later calls only raise the count.
    /// </summary>
    public void FadeToLowVolumeBGM(float time,System.Action onComplete = null)
    {
        m_MuteRequestCount++;
        if (m_MuteRequestCount == 1)
        {
            StartCoroutine(FadeBGMVolume(time, DefaultBGMVolume, LowBGMVolume, () =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }));
        }
    }

    /// <summary>
    /// ミュートリクエストをゼロにして、時間切れでデフォルト音量にすることが出来る
    /// 0.0fにすると即デフォルト音量になる
    /// </summary>
    /// <param name="time"></param>
    /// <param name="isForce"></param>
    /// <param name="onComplete"></param>
    public void FadeToDefaultVolumeBGM(float time,bool isForce = false,System.Action onComplete = null)
    {
        m_MuteRequestCount = Mathf.Clamp( m_MuteRequestCount - 1, 0, int.MaxValue );
        if (isForce)
            m_MuteRequestCount = 0;
        if (m_MuteRequestCount == 0)
        {
            StartCoroutine(FadeBGMVolume(time,LowBGMVolume,DefaultBGMVolume,()=>
                {
                if (onComplete != null)
                {
                    onComplete();
                }
                }));
        }
    }

    /// <summary>
    /// Each frame adds Time.deltaTime and sets the lerped volume: time 2, begin 1.0, end 0.2 gives
    /// 0.6 after one second. With time 0 or less the loop is skipped and end is set at once.
    /// Time.deltaTime follows Time.timeScale, so a timeScale of 0 holds the fade.
    /// </summary>
    public static IEnumerator FadeBGMVolume(float time, float begin, float end, System.Action onComplete = null)
    {
        SoundManager sm = EL_Singleton<SoundManager>.GetInstance();

        float t = 0;

        while (t < time)
        {
            t += Time.deltaTime;
            float parcent = Mathf.Clamp01(t / time);
            sm.SetBGMVolume(Mathf.Lerp(begin, end, parcent));
            yield return null;
        }

        sm.SetBGMVolume(end);

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Looks only under Sound/SE with the plain SE### name (Cow = 24 gives Sound/SE/SE024), not the
    /// _DL names PlaySE uses; -1 means no such Resources clip.
    /// </summary>
    public float GetSELength(SE index)
    {
        string file = string.Format("Sound/SE/SE{0,0:D3}", (int)index);
        AudioClip clip = Resources.Load(file) as AudioClip;
        if(clip == null)
        {
            return -1.0f;
        }
        return clip.length;
    }

    /// <summary>
    /// A static, lazily created cache keyed by path, shared by GetClipOnlyResources and GetClip;
    /// Initialize empties it.
    /// </summary>
    public static Dictionary<string,AudioClip> ClipDict{
        get{
            if( m_ClipDict == null ){
                m_ClipDict = new Dictionary<string, AudioClip>();
            }
            return m_ClipDict;
        }
    }
    private static Dictionary<string,AudioClip> m_ClipDict;
    public static bool SoundAsyncLoadFinish = false;
    /// <summary>
    /// Only successful loads are cached, so a missing path goes back to Resources.Load on every
    /// call.
    /// </summary>
    public static AudioClip GetClipOnlyResources(string path)
    {
        AudioClip clip = null ;

        if( ClipDict.TryGetValue(path, out clip) == true ){
            return clip;
        }
        clip = Resources.Load(path) as AudioClip;
        if(clip != null){
            ClipDict.Add(path, clip);
        }
        return clip;
    }

    /// <summary>
    /// A cached path is returned even when param is null; otherwise the clip comes from param and
    /// is cached when found.
    /// </summary>
    public static AudioClip GetClip( SEParameter param, string path )
    {
        AudioClip clip = null ;

        if( ClipDict.TryGetValue(path, out clip) == true ){
            return clip;
        }
        if( param == null ){
            return null ;
        }

        clip = param.GetClip(path);
        if(clip != null){
            ClipDict.Add(path, clip);
        }
        return clip;
    }

    /// <summary>
    /// Holds downloaded BGM, SE and jingle clips alike, keyed by their clip enum names. PrepareBGM
    /// fills it and the UnLoad methods empty it.
    /// </summary>
    private Dictionary<string, AudioClip> prepared_bgm = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Completion flags that SoundAsyncLoadExec polls; each starter method resets its flag and its
    /// callback sets it.
    /// </summary>
    static bool m_CheckAndDownloadAssetBundle = false;
    static bool m_SoundPrepareUIBGM = false;
    static bool m_DownLoadSoundList = false;
    static bool m_DownLoadSoundListFailed = false;
    /// <summary>
    /// Waits at least one frame, and until the singleton exists, then fetches the asset list. On
    /// success it runs the bundle check when a list arrived and prepares with firstFlag false. When
    /// the request failed, it builds the list from the clip tables and prepares with firstFlag
    /// true. SoundAsyncLoadFinish, which Update waits for, is set only after preparation.
    /// </summary>
    public static IEnumerator SoundAsyncLoadExec()
    {
        Debug.LogWarning("SoundAsyncLoadExec 1");

        do
        {
            yield return null;
        } while (EL_Singleton<SoundManager>.GetInstance() == null);
        DownLoadSoundList();
        do
        {
            yield return null;
        } while (m_DownLoadSoundList == false && m_DownLoadSoundListFailed == false);
        // A server reply that reports an error is not a failure here: the list stays null, the
        // bundle check is skipped, and preparation still runs.
        if( !m_DownLoadSoundListFailed ){
            if (EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList != null)
            {
                Debug.LogWarning("SoundAsyncLoadExec 2");

                CheckAndDownloadAssetBundle();

                do
                {
                    yield return null;
                } while (m_CheckAndDownloadAssetBundle == false);
            }
            Debug.LogWarning("SoundAsyncLoadExec 3");

            SoundPrepareUIBGM(false);
        }
        else
        {
            SetStreamingAssetList();
            SoundPrepareUIBGM(true);
        }

        do
        {
            yield return null;
        } while (m_SoundPrepareUIBGM == false);

        Debug.LogWarning("SoundAsyncLoadExec 4");

        SoundAsyncLoadFinish = true;
    }

    public static void SoundPrepareUIBGM(bool firstFlag)
    {
        // Clearing the flag before starting makes SoundAsyncLoadExec wait for this call's
        // completion, not an earlier one.
        m_SoundPrepareUIBGM = false;
        EL_Singleton<SoundManager>.GetInstance().PrepareUIBGM(firstFlag, () =>
        {
            Debug.LogWarning("SoundPrepareUIBGM");

            m_SoundPrepareUIBGM = true;
        });
    }

    public static void CheckAndDownloadAssetBundle()
    {
        m_CheckAndDownloadAssetBundle = false;
        // Checks the same list DownLoadSoundList filled, at MAX priority.
        ResourceManager.I.CheckAndDownloadAssetBundle(DynamicAtlas.ResourceLoader.PRIORITY.MAX, EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList, () =>
        {

            m_CheckAndDownloadAssetBundle = true;
        }, true);
    }

    /// <summary>
    /// Both callbacks set m_DownLoadSoundList, so that flag alone ends the wait in
    /// SoundAsyncLoadExec; m_DownLoadSoundListFailed tells the two endings apart.
    /// </summary>
    public static void DownLoadSoundList()
    {

        m_DownLoadSoundList = false;
        m_DownLoadSoundListFailed = false;

        Debug.LogWarning("ResourceManager.I.DownloadSoundAssetList "+EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList);

        if( EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList != null )
        {
            Debug.LogWarning("ResourceManager.I.DownloadSoundAssetList "+EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList.Count);
        }
        // Cleared before the request, so a list from an earlier run is never reused.
        EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList = null;

        HTTPRequest2.I.RequestAPI("/user/assetlist", (UserAssetListModel userAssetList) =>
            {
                if (!userAssetList.IsError())
                {
                    EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList = userAssetList.downloadSoundList;
                }
                m_DownLoadSoundList = true;
                m_DownLoadSoundListFailed = false;

            }, () =>
            {
                m_DownLoadSoundList = true;
                m_DownLoadSoundListFailed = true;
            });
    }

    /// <summary>
    /// Builds the download list locally from the first 13 BGM, 304 SE and 6 jingle table rows. Each
    /// non-builtin row is added under its enum name with version 0, so the tables must have at
    /// least those many rows.
    /// </summary>
    public static void SetStreamingAssetList()
    {
        AssetBundleModel AssetBundle = null;
        EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList = new List<AssetBundleModel>();

        // BGMデータリスト
        for (int i = 0; i < 13; i++)
        {
            BGMClipPair clip = BGMClipPair.TABLE[i];
            if (!clip.is_builtin)
            {
                AssetBundle = new AssetBundleModel();
                AssetBundle.name = ((BGMClips)i).ToString();
                AssetBundle.version = 0;
                EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList.Add(AssetBundle);
            }
        }

        // SEデータリスト
        for (int i = 0; i < 304; i++)
        {
            SEClipPair clip = SEClipPair.TABLE[i];
            if (!clip.is_builtin)
            {
                AssetBundle = new AssetBundleModel();
                AssetBundle.name = ((SEClips)i).ToString();
                AssetBundle.version = 0;
                EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList.Add(AssetBundle);
            }
        }

        // Jinglenデータリスト
        for (int i = 0; i < 6; i++)
        {
            JingleClipPair clip = JingleClipPair.TABLE[i];
            if (!clip.is_builtin)
            {
                AssetBundle = new AssetBundleModel();
                AssetBundle.name = ((JingleClips)i).ToString();
                AssetBundle.version = 0;
                EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList.Add(AssetBundle);
            }
        }
    }

    /// <summary>
    /// Returns false as soon as ResourceManager.CheckResource is true for any listed name. It
    /// returns true when CheckResource is false for all names or the list is empty; the list must
    /// not be null.
    /// </summary>
    public static bool CheckStreamingAssetList()
    {
        foreach (AssetBundleModel AssetBundle in EL_Singleton<SoundManager>.GetInstance().DownloadSoundAssetList)
        {
            if (ResourceManager.I.CheckResource(AssetBundle.name))
            {
                return false;
            }
        }
        return true;
    }
}
