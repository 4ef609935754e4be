/*
 * Draws one island icon in a friend list: a name label with a background sized to the text, a shop
 * icon for the friend's shop level, an optional fireworks effect and a tap collider. Awake creates
 * the shop icon first. Every Setup overload funnels into _Setup, which stores the friend info and
 * applies name, scale, fireworks, shop level and collider. For the player's own island, Update
 * keeps the name and fireworks in step with PlayerController's model each frame. PlayOpenAnimation
 * hides the graphics at zero scale and plays OpenIsland, optionally after a random wait.
 */
using UnityEngine;
using System.Collections;

public class FriendIslandIcon : MonoBehaviour {
    [SerializeField]
    private GameObject shopIconPrefab;

    [SerializeField]
    private Transform shopIconParent;

    /// <summary>
    /// このアイコンオブジェクトの親になるIslandBox
    /// </summary>
    private IslandBox parentIslandBox;

	private ExtendShopIconManager shopIconManager;

	private FriendListInfoModel info;
    public FriendListDetailModel DetailInfo
    {
        get
        {
            // Unlike userId and islandName below, this reads info without a null check, so it
            // needs a prior Setup call.
            return info.friendDetail;
        }
    }
    public int userId
    {
        get
        {
            if (info != null)
            {
                return info.friendDetail.userId;
            }
            return -1;
        }
    }
    public string islandName
    {
        get
        {
            if (info != null)
            {
                return info.friendDetail.name;
            }
            return string.Empty;
        }
    }

    private bool myIsland;
    public bool MyIsland
    {
        get
        {
            return myIsland;
        }
    }

    [SerializeField]
    private Transform fireworksParent;

    [SerializeField]
    private GameObject button;

    [SerializeField]
    private Transform graphics;

    [SerializeField]
    private float minWaitTime = 0.5f;
    [SerializeField]
    private float maxWaitTime = 1.5f;

    [SerializeField]
    private GameObject nameObject;
    [SerializeField]
    private TextMesh nameText;

    private string beforeSetName = string.Empty;
    private float beforeSetWidth = -1;

    [SerializeField]
    private Transform islandScale;

    [SerializeField]
    private exSpriteBorder textBackGround;

    public void PlayOpenAnimation(bool delay)
    {
        // Zero x and y scale keeps the island hidden until the OpenIsland clip starts;
        // ResetOpenAnimation restores full scale.
        graphics.localScale = new Vector3(0.0f, 0.0f, 1.0f);
        StartCoroutine(_PlayOpenIslandAnimation(delay));
    }
    public void ResetOpenAnimation()
    {
        graphics.localScale = Vector3.one;
    }

    private IEnumerator _PlayOpenIslandAnimation(bool delay)
    {
        if (delay)
        {
            // With the default fields this waits 0.5 to 1.5 seconds, spreading out the openings of
            // several icons.
            float time = Random.Range(minWaitTime, maxWaitTime);
            yield return new WaitForSeconds(time);
        }

        graphics.animation.Play("OpenIsland");
    }

    public void ShowName(bool show)
    {
        nameObject.SetActive(show);
    }

    private void _SetNameText(string name)
    {
        nameText.text = name;

        _UpdateTextBackGround();
    }
    private void _UpdateTextBackGround()
    {
        // Dividing by the lossy x scale gives the text width in this icon's local units, so the
        // background follows the text, not any parent scaling.
        float width = nameText.renderer.bounds.size.x / transform.lossyScale.x;
        // Skips the resize when the width moved by less than 0.001; beforeSetWidth starts at -1,
        // so the first call always sets it.
        if (Mathf.Abs(beforeSetWidth - width) < 0.001f)
        {
            return;
        }

        beforeSetWidth = width;
        // For example, a text width of 100 gives a background of 100 × 1.8 + 30 = 210.
        textBackGround.width = width * 1.8f + 30;
    }

    // Update is called once per frame
    void Update () {
        // Only the player's own island follows live data; friends' icons keep what _Setup gave
        // them.
        if (myIsland)
        {
            _UpdateMyIsland();
        }

        _UpdateTextBackGround();
    }

    /// <summary>
    /// 自分の島のボタンを更新
    /// </summary>
    private void _UpdateMyIsland()
    {
        if (PlayerController.sInstance == null)
        {
            return;
        }

        FriendListInfoModel myInfo = PlayerController.sInstance.m_MyIslandInfo;
        if (myInfo != null && myInfo.friendDetail != null)
        {
            string name = myInfo.friendDetail.name;
            // Rebuilds the label only when the name differs from the last one set here.
            if (beforeSetName != name)
            {
                _SetNameText(name);
                beforeSetName = name;
            }
        }

        FireworksInfoModel fires = FriendIslandController.GetMyIslandFireworks();
        // Acts only when the model's on flag and the presence of spawned fireworks disagree, so a
        // running effect is not rebuilt every frame.
        if (fires != null && fires.on != _IsEnabledFireworks())
        {
            if (fires.on) {
                _SetFireworks( fires );
            } else {
                _StopFireworks();
            }
        }
    }

    public void DisableFireworksTrail()
    {
        foreach (Transform t in fireworksParent)
        {
            Fireworks fire = t.GetComponent<Fireworks>();
            if (fire != null)
            {
                fire.DisableTrail();
            }
        }
    }

	public void SetFireworks( FireworksInfoModel info ) {
		_SetFireworks( info );
	}

	private bool _IsEnabledFireworks() {
		// Counts children under fireworksParent; _StopFireworks leaves them in place, and only
		// _DestroyFireworks removes them.
		return fireworksParent.childCount > 0;
	}

	private void _StopFireworks() {
		foreach (Transform t in fireworksParent)
		{
			Fireworks fire = t.GetComponent<Fireworks>();
			if (fire != null)
			{
				fire.Stop();
			}
		}
	}
	private void _DestroyFireworks() {
		foreach (Transform t in fireworksParent)
		{
			// Destroying children while iterating the parent works because Destroy takes effect at
			// the end of the frame.
			Destroy(t.gameObject);
		}
	}
	private void _SetFireworks( FireworksInfoModel info ) {
		// Any earlier effect is removed first, so a null or switched-off info simply clears the
		// icon.
		_DestroyFireworks();

		if (info == null || !info.on) {
			return;
		}

        GameObject[] prefabs = FriendIslandController.GetFireworkPrefabs();
		int typeId = info.typeId;

		// typeId picks a prefab by index. An index out of range spawns nothing, and so does the
		// empty array returned when no controller exists.
		if (typeId < 0 || prefabs.Length <= typeId)
		{
			return;
		}

		GameObject fireworkObj = (GameObject)Instantiate(prefabs[typeId]);
		Transform fireworkTransform = fireworkObj.transform;
        fireworkObj.GetComponent<Fireworks>().SetExtraShootingInterval(1.0f);
		fireworkTransform.parent = fireworksParent;
		fireworkTransform.localPosition = Vector3.zero;
		fireworkTransform.localRotation = Quaternion.identity;
		fireworkTransform.localScale = Vector3.one;
	}

    /// <summary>
    /// アパート入場処理
    /// </summary>
    private void PushIsland() {

        // ダイアログ操作中じゃなかったら
        if( MoveFriendIslandDialog.IsOpeningDialog == false ) {

            // 自分のアパートなら自分用の操作方法
            if( this.myIsland == true ) {
                // 自分のアパートの窓押した時の操作方法
                UIController.OpenDialog("DialogMyIslandMenu", null);

            } else {    // 友達の家だったら
                // ここに来たってことはdetailは取ってきている
                this.parentIslandBox.Visit( this );

			    // Logs the visit with the friend's id and firework type taken from the info stored
			    // by _Setup.
			    WebRequest.sInstance.sendViewFriendIslandActionLog( this.info.friendDetail.userId, this.info.fireworks.typeId );
            }
        }
    }

	public void SetupIconOnly(
			FriendListInfoModel	info,
			bool				myisland)
	{
		// Icon-only use: no IslandBox, unit scale, no name, no fireworks, and the tap collider
		// off.
		_Setup(null, info, myisland, Vector2.one, false, false, true);
	}
    public void Setup(IslandBox islandBox,
                        FriendListInfoModel info,
                        bool myIsland,
                        Vector2 scale,
                        bool disableButton = false)
    {
        // The short overload always shows the name and fireworks.
        _Setup(islandBox, info, myIsland, scale, true, true, disableButton);
    }
    public void Setup(IslandBox islandBox,
                        FriendListInfoModel info,
                        bool myIsland,
                        Vector2 scale,
                        bool enableName,
                        bool enableFirework,
                        bool disableButton = false) {
        _Setup(islandBox, info, myIsland, scale, enableName, enableFirework, disableButton);
    }
    private void _Setup(IslandBox islandBox,
                        FriendListInfoModel info,
                        bool myIsland,
                        Vector2 scale,
                        bool enableName,
                        bool enableFirework,
                        bool disableButton)
    {
        this.parentIslandBox = islandBox;
        this.info = info;
        this.myIsland = myIsland;

        if (enableName) {
            // The text is set only when the name is shown, so a hidden label keeps its previous
            // text.
            _SetNameText(info.friendDetail.name);
        }
        ShowName(enableName);

        // Only x and y come from scale; z stays 1.
        islandScale.transform.localScale = new Vector3(scale.x, scale.y, 1.0f);

        if (enableFirework) {
            _SetFireworks( info.fireworks );
        } else {
            // Null goes through the same path and just removes any existing effect.
            _SetFireworks( null );
        }

		// 宇宙船のアパート表示用のアイコン
		shopIconManager.SetIcon(info.friendDetail.shopLv);

        // ボタンのアクティブ、非アクティブをスクリプト側から
        button.GetComponent<BoxCollider>().enabled = !disableButton;
    }

	private void _SetShopIcon() {
		GameObject shopIconObject = (GameObject)Instantiate(shopIconPrefab);

		shopIconManager = shopIconObject.GetComponent<ExtendShopIconManager>();
		shopIconManager.DissableButton();

		shopIconObject.transform.parent = shopIconParent;
		shopIconObject.transform.localPosition = Vector3.zero;
		shopIconObject.transform.localScale = Vector3.one;
	}

	void Awake() {
		// _Setup calls shopIconManager.SetIcon, so the shop icon is created here in Awake, before
		// any Setup can run.
		_SetShopIcon();
	}
}
