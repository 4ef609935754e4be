/*
 * Controls one fish in the fishing game through its mover components, shadow, jump and shake
 * helpers. Setup places the fish on a path under FishMover2, fades it in and picks its size.
 * ApproachFloat hands control to FishMover5. Behave switches to the fight mover. JumpToCat
 * replaces the shadow with the caught-fish sprite and jumps it to the target. Escape moves the
 * fish away while fading it out; ResumeEscape puts it back on its path and fades it in.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// 魚のビヘイビア
/// </summary>
public class Fish : MonoBehaviour
{
	[SerializeField]
	private exSprite body;
    /// <summary>
    /// 魚の影
    /// </summary>
	[SerializeField]
	public FishShadow shadow;
	[SerializeField]
	private FishJump jump;
	[SerializeField]
	private FishShake shake;

	/// <summary>
	/// These components are looked up on the same GameObject in Awake.
	/// </summary>
	private FishMover2 mover2;
	private FishMover7 fightMover;
	private FishMover5 mover5;
	private LookToFront lookToFront;

	[SerializeField]
	private float defaultSize;
    /// <summary>
    /// 波紋
    /// </summary>
    [SerializeField]
    private GameObject ripple;

    /// <summary>
    /// 魚の情報
    /// </summary>
    public FishListParam.InnerClass m_FishInfo;
    /// <summary>
    /// 魚の大きさ
    /// </summary>
    public float m_Size;
    /// <summary>
    /// 乱数抽選で外した回数
    /// </summary>
    public int m_MissCount;

    /// <summary>
    /// キャラへの参照
    /// </summary>
    public Character Cat;
    
    /// <summary>
    /// どこの釣りポイントかのシーンデータ
    /// </summary>
    private FishingPoint point;

    [System.Serializable]
    public class AnchorDef
    {
        public ItemList item;
        public Vector2 anchor = new Vector2(0.5f, 0);
        public float rotate = 270;
    }

	/// <summary>
	/// Escape sets this flag and ResumeEscape clears it. ResumeEscape does nothing unless the flag
	/// is set.
	/// </summary>
	private bool escape = false;
	public bool IsEscaping
	{
		get { return escape; }
	}

	private bool escapeAfterDestroy = false;


	public void Hide()
	{
		body.enabled = false;
		shadow.enabled = false;
		ripple.SetActive(false);
	}

	private void Awake()
	{
		mover2 = GetComponent<FishMover2>();
		fightMover = GetComponent<FishMover7>();
		mover5 = GetComponent<FishMover5>();
		lookToFront = GetComponent<LookToFront>();
	}

	// --------------------------
	//	シーンからのメソッド
	// --------------------------

	private void Start()
	{
		FishHead.Create(this, shadow.HeadTransform.gameObject);
	}

	public void SetCenterToHead()
	{
		shadow.SetCenterToHead();
	}

    public void StopMove()
    {
        mover2.enabled = false;
        fightMover.enabled = false;
        mover5.enabled = false;
        // Stopping iTween cancels any fade or move still running on this object.
        iTween.Stop(gameObject);
    }

	public void Setup(FishingPoint point, FishListParam.InnerClass info, Transform parent, FishPath path)
	{
		this.point = point;
		m_FishInfo = info;
		if (parent != null)
		{
			transform.parent = parent;
		}
		shadow.Setup ();

        // 大きさは平均値に限りなく近い事
		m_Size = GetFishSize((m_FishInfo.MaxSize + m_FishInfo.MinSize) / 2f, (m_FishInfo.MaxSize - m_FishInfo.MinSize) / 2f);


		var mover = GetComponent<FishMover2>();
		mover.Setup(path, m_FishInfo);

		lookToFront.enabled = false;

		mover5.SetParam(info);

		SetAnime(FishShadow.AnimeType.stay);
		// The shadow starts fully transparent and fades to opaque over 1 second through
		// _SetImageAlpha.
		_SetImageAlpha(0.0f);
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0f,
			"to", 1f,
			"onupdatetarget", gameObject,
			"onupdate", "_SetImageAlpha",
			"time", 1f
			));

		var namePlate = transform.FindChild("NamePlate").GetComponent<TextMeshHelper>();
		namePlate.SetText(GameString.GetString(m_FishInfo.Name.ToString(), false, true));

        // インスペクタで変更しないと表示されない設定
        if (DebugMenu.IsFishNamePlateEnabled)
        {
            namePlate.gameObject.SetActive(true);
            return;
        }

        namePlate.gameObject.SetActive(false);
	}

	public void SetAnime(FishShadow.AnimeType type)
	{
		shadow.SetAnime(type);

	}

	public void Escape(Vector3 escapePoint, bool afterDestroy = false)
	{
		iTween.Stop(gameObject);
		escape = true;
		lookToFront.limitRotate = false;
		lookToFront.enabled = true;
		escapeAfterDestroy = afterDestroy;

		Vector3 localStartPos = transform.position;
		// The direction points away from escapePoint, is flattened to z = 0, normalized and
		// multiplied by escapeSpeed. For example, a fish at (3,4) escaping from the origin with
		// speed 5 moves to (6,8).
		Vector3 localEndPos = localStartPos - escapePoint;
		localEndPos.z = 0f;
		localEndPos.Normalize();
		localEndPos = localEndPos * escapeSpeed + localStartPos;

		iTween.MoveTo(gameObject, iTween.Hash(
			"position", localEndPos,
			"time", escapeFadeTime
			));

		// The fade starts from the shadow's current alpha, so an interrupted fade carries on
		// without jumping.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", shadow.color.a,
			"to", 0f,
			"onupdatetarget", gameObject,
			"onupdate", "_SetImageAlpha",
			"oncomplete", "_OnCompleteEscape",
			"time", escapeFadeTime
			));
	}

	private void _OnCompleteEscape()
	{
		if (escapeAfterDestroy)
		{
			// Destroy takes effect at the end of the frame, so the deactivation below still runs.
			Destroy(gameObject);
		}
		gameObject.SetActive(false);
	}

	public void ResumeEscape()
	{
		if (!escape) return;
        gameObject.SetActive(true);
		iTween.Stop(gameObject);
		escape = false;
		mover2.enabled = true;
		fightMover.enabled = false;
		mover5.enabled = false;
		lookToFront.limitRotate = true;

		// The fade back in also starts from the current alpha.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", shadow.color.a,
			"to", 1f,
			"onupdatetarget", gameObject,
			"onupdate", "_SetImageAlpha",
			"time", escapeFadeTime
			));
	}

	private void _SetImageAlpha(float a)
	{
		// Only alpha varies; the color channels stay white.
		shadow.color = new Color(1f, 1f, 1f, a);
	}

	private void _SetBody()
	{
		SpriteUtility.SetItemSprite(body, m_FishInfo.Name, ItemMaterialType.Default);
		var anchorDef = defaultAnchor;
		// The first entry whose item matches the fish is used.
		foreach (var cur in anchorDefines)
		{
			if (cur.item == m_FishInfo.Name)
			{
				anchorDef = cur;
				break;
			}
		}
		// The offset is the scaled sprite size times the anchor. For example, a 40x20 sprite at
		// scale 1 with anchor (0.5, 0) gets offset (20, 0).
		body.offset = Vector2.Scale(Vector2.Scale(body.scale, new Vector2(body.width, body.height)), anchorDef.anchor);
		body.anchor = exPlane.Anchor.MidCenter;
		body.transform.localRotation = Quaternion.Euler(0f, 0f, anchorDef.rotate);
		// An ImageScale of 20 gives a local scale of 1.
		body.transform.localScale = Vector3.one * (m_FishInfo.ImageScale / 20.0f);
		body.gameObject.SetActive(true);
	}

    /// <summary>
    /// 魚のイメージを釣れた魚に変更
    /// </summary>
	public void JumpToCat(Vector3 targetPosition, System.Action onFinishJump)
	{
		shadow.gameObject.SetActive(false);
	    ripple.gameObject.SetActive(false);
		_SetBody();
		mover2.enabled = false;
		fightMover.enabled = false;
		mover5.enabled = false;
		lookToFront.enabled = true;
		lookToFront.limitRotate = false;
		jump.Setup(targetPosition, onFinishJump);
	}

    /// <summary>
    /// 魚のイメージを参照
    /// </summary>
	public Transform GetFishImageTransform()
	{
		return body.transform;
	}

    /// <summary>
    /// 跳ねるまでにかかった時間を返す
    /// </summary>
	public float GetJumpTime()
	{
		return jump.jumpTime;
	}

    /// <summary>
    /// ジャンプの進行具合を返す
    /// </summary>
	public float GetJumpProgress()
	{
		return jump.JumpProgress;
	}

    /// <summary>
    /// 魚のイメージを振動させる
    /// </summary>
	public void StartShake()
	{
		shake.enabled = true;
	}

	public void ApproachFloat(bool enter, Float fishingFloat = null, FishingPoint fishingPoint = null)
	{
		//モード切り替え、レンジ、ウキの位置記録
		mover5.ApproachFloat(enter, fishingFloat, fishingPoint);
	}

	public void Behave(FishingCircleController circle, FishingRod rod)
	{
        ripple.gameObject.SetActive(true);
		fightMover.Setup(point, circle, m_FishInfo.FightTypes, Cat, rod);
		mover2.enabled = false;
		fightMover.enabled = true;
		mover5.enabled = false;
	}

	public Transform GetHeadTransform()
	{
		return shadow.HeadTransform;
	}

	public Transform GetFishingLinePoint()
	{
		return shadow.FishingLinePoint;
	}

	public ItemList GetItemList()
	{
		var id = m_FishInfo.Name;
		// Finds the entry in the game's item list whose ObjectName equals the fish's name and
		// returns that name.
		var info = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectName == id);
		return info.ObjectName;
	}

	[SerializeField]
	private AnchorDef[] anchorDefines;
	[SerializeField]
	private AnchorDef defaultAnchor = new AnchorDef { anchor = new Vector2(0.5f, 0f), rotate = 270f };

	[SerializeField]
	private float escapeFadeTime = 1f;
	[SerializeField]
	private float escapeSpeed = 5f;

	//--------------------------
	//	その他メソッド
	//--------------------------

	public void CollideBlock()
	{
		// Block hits are ignored unless the fight mover is active.
		if (fightMover.enabled)
		{
			fightMover.CollideBlock();
		}
	}

    public int GetFishSize(float def,float rnd)
    {
        float rand1 = Random.value;
        float rand2 = Random.value;
        // Box-Muller transform: two uniform random values give one value from a standard normal
        // distribution.
        float gauss = Mathf.Sqrt(-2 * Mathf.Log(rand1)) * Mathf.Sin(2 * Mathf.PI * rand2);
        // Dividing by 3 puts three standard deviations at the edge of the range, and the cast to
        // int cuts off the fraction toward zero. For example, def 20, rnd 10 and gauss 1.5 give
        // 25.
        int Size = (int)(def + rnd * gauss / 3f);

        // Rare values beyond the range are clamped; for example, gauss 9 would give 50, which
        // becomes 30.
        if (Size > def + rnd)
        {
            return (int)(def + rnd);
        }
        else if (Size < def - rnd)
        {
            return (int)(def - rnd);
        }

        return Size;
    }

}
