/*
 * Drives the fishing screen's panel, which shows the player's fishing level, experience and rank,
 * plus a fight gauge. OpenUI refreshes the level, experience and rank display, retains the listed
 * materials' textures, and shows the experience panel with the gauge hidden. CloseUI releases
 * those textures and hides the panel. OpenFightGauge and CloseFightGauge show or hide the gauge,
 * and both clear any icons under FishGauge/CatIcon. Every frame, Update matches the close button
 * to FishingPoint.IsEnabledQuitButton.
 */
using UnityEngine;

public class FishingFightUI : MonoBehaviour {
	public static FishingFightUI _sInstance;
	
	public static FishingFightUI sInstance
	{
		get
		{
			if(_sInstance == null )
			{
				// The lookup runs only while the cache is null. GameObject.Find needs "UI" to be
				// active, but Transform.Find also reaches "UIFishingFight" when that child is
				// inactive.
				_sInstance = GameObject.Find("UI").transform.Find("UIFishingFight").GetComponent<FishingFightUI>();
			}
			return _sInstance;
		}
	}
	
	/// <summary>
	/// Each material here gets one TextureManager.Retain in OpenUI and one Release in CloseUI.
	/// </summary>
	public Material[] m_usedMaterial;
		
	[SerializeField]
	private GameObject closeButton;
	
	
	private float m_AttackTimer = 0.0f;			// 光線に攻撃する間隔（秒）
	private float m_AllAttackPointBefore = 1.0f;	// 攻撃前の合計攻撃ポイント
	private float m_AllAttackPointAfter = 1.0f;		// 攻撃後の合計攻撃ポイント
	private float m_AttackPointBase = 0.05f;		// 攻撃，攻撃ポイントの加算値
	
	// ゲージ
	private exSpriteBorder m_FishGauge;
	
	//レベル系
	[SerializeField]
	private TextMeshHelper levelText;

	[SerializeField]
	private TextMeshHelper expText;

	[SerializeField]
	private TextMeshHelper rankText;

	[SerializeField]
	private exSpriteBorder meterSprite;
	
	void Awake()
	{
		// The fill sprite is cached once because OpenFightGauge recolors it. The path is relative
		// to this object.
		m_FishGauge = transform.Find("FishGauge/MeterInner").GetComponent<exSpriteBorder>();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		_SetEnableCloseButton();
	}
	
	private void _SetEnableCloseButton()
	{
		bool bIsEnable =  FishingPoint.IsEnabledQuitButton();
		// The XOR is true only when the button's current state differs from the wanted one, so
		// SetActive runs only on a change.
		if( closeButton.activeSelf ^ bIsEnable )
		{
			closeButton.SetActive(bIsEnable);
		}
	}
	
	// フィッシングUIを開く
	public void OpenUI()
	{
		// 提示ランクの更新
		SetUpUI();
		_LoadTexture();
		gameObject.SetActive(true);
		transform.FindChild("FishingExp").gameObject.SetActive(true);
		transform.FindChild("FishGauge").gameObject.SetActive(false);
	}
	
	// フィッシングUIを閉じる
	public void CloseUI()
	{
		// This guard means a CloseUI on an already hidden panel does not call Release again.
		if( this.gameObject.activeSelf )
		{
			_UnloadTexture();
			gameObject.SetActive(false);
		}
	}
	
	// フィッシングゲージを開く
	public void OpenFightGauge()
	{
		transform.FindChild("FishGauge").gameObject.SetActive(true);
		// The gauge fill is reset to yellow every time the gauge opens.
		m_FishGauge.color = Color.yellow;
		
		//反撃モードのアイコン削除
		Transform parent = transform.Find("FishGauge/CatIcon");
		if(parent != null)
		{
			// Every child under CatIcon is destroyed. Unity defers Destroy until the end of the
			// frame, so the child list does not shrink during the loop.
			foreach(Transform child in transform.Find("FishGauge/CatIcon"))
			{
				Destroy( child.gameObject );
			}
		}
	}
	
	// フィッシングゲージを閉じる
	public void CloseFightGauge()
	{
		//反撃モードのアイコン削除
		Transform parent = transform.Find("FishGauge/CatIcon");
		if (parent != null) {
			foreach(Transform child in transform.Find("FishGauge/CatIcon"))
			{
				Destroy( child.gameObject );
			}
		}
		//ゲージ消える
		transform.FindChild("FishGauge").gameObject.SetActive(false);
	}
	
	// マテリアルから、本UI内で使用しているテクスチャを全て読み込む
	protected void _LoadTexture()
	{
		foreach(Material mat in m_usedMaterial)
		{
			TextureManager.Retain(mat);
		}
	}
	
	// マテリアルから、本UI内で使用しているテクスチャを全て消す
	protected void _UnloadTexture()
	{
		foreach(Material mat in m_usedMaterial)
		{
			TextureManager.Release(mat);
		}
	}
	
	public void ButtonReleased(ButtonManager iButton )
	{
		switch(iButton.name)
		{
		// Only a button named "CloseButton" does anything; every other name falls through.
		case "CloseButton":	FishingPoint.Quit();		break;
		}
	}
	
	// UIに反映する
	public void SetUpUI()
	{
		int lv = FishingController.GetLevel();
		int exp = FishingController.GetExp();
		// The current level's Exp value is the goal. It is shown after the slash and divides the
		// meter.
		int endExp = FishingController.GetFishingLevelParam(lv).Exp;
		string rank = FishingController.GetFishingLevelParam(lv).Rank;
		
		Transform root = GameObject.Find("UI").transform.FindChild("UIFishingFight/FishingExp");
		levelText.SetText(lv.ToString());
		
		if( FishingController.IsExpCounterStop() )
		{
			// When the counter is stopped, "Max" replaces the numbers, but the meter below is
			// still scaled by exp/endExp.
			string maxExp = "<color='#7cff66'><size='55'>Max</size></color>";
			expText.SetText(maxExp);
		}
		else{
			string expString = "<color='#7cff66'><size='55'>" + exp + "</size></color><size='55'>/</size>" + endExp;
			expText.SetText(expString);
		}
		// メーターが増えるぞーーー。
		meterSprite.scale = new Vector2((float)exp/(float)endExp,1f);
		
		
		string rankText_ = GameString.GetString( rank, false, true );
		// If the rank key resolves to null, the previous rank text stays on screen.
		if( rankText_ != null )
		{
			rankText.SetText( rankText_ );	
		}
	}
}
