/*
 * Dialog for the player's own island. On open it places a fresh island icon from a prefab under a
 * locator, and for a non-zero language index it swaps the like label sprite. Each frame it mirrors
 * the island name and like count from `PlayerController`'s island info and widens `m_FukidashiBg`
 * to fit the count's digits. `FinishClose` destroys the icon, so every open builds a new one.
 * Buttons close the dialog or open the deco shop or island-name dialogs.
 */
using UnityEngine;

public class MyIslandMenuDialog : DialogBase
{
	[SerializeField]
	private FriendIslandIcon m_FriendIslandIcon_Prefab;

	[SerializeField]
	private Transform m_IslandIconLocater;

	[SerializeField]
	private TextMeshHelper m_LikeTextHelper;

	[SerializeField]
	private TextMeshHelper m_IslandNameTextHelper;

	[SerializeField]
	private exSpriteBorder m_FukidashiBg;

	[SerializeField]
	private Transform m_LikeObject;

	public exAtlas m_FriendAtlas;

	public exSprite m_LikeSprite;

	private FriendIslandIcon m_FriendIslandIcon;

	/// <summary>
	/// Starts at -1, which no real count matches, so the first `Update` always writes the text and
	/// lays out the background.
	/// </summary>
	private int m_CachedLikeCount = -1;

	protected virtual void Update()
	{
		base.Update();
		// Missing island info or detail blanks the name; otherwise the text is reassigned only
		// when it differs.
		if (PlayerController.sInstance.m_MyIslandInfo == null || PlayerController.sInstance.m_MyIslandInfo.friendDetail == null)
		{
			m_IslandNameTextHelper.text = string.Empty;
		}
		else if (m_IslandNameTextHelper.text != PlayerController.sInstance.m_MyIslandInfo.friendDetail.name)
		{
			m_IslandNameTextHelper.text = PlayerController.sInstance.m_MyIslandInfo.friendDetail.name;
		}
		// Missing info counts as 0 likes, so the label shows "0" rather than staying stale.
		int likeCount = (PlayerController.sInstance.m_MyIslandInfo == null || PlayerController.sInstance.m_MyIslandInfo.friendDetail == null) ? 0 : PlayerController.sInstance.m_MyIslandInfo.friendDetail.likeCount;
		if (m_CachedLikeCount != likeCount)
		{
			m_CachedLikeCount = likeCount;
			m_LikeTextHelper.text = likeCount.ToString();
			int length = likeCount.ToString().Length;
			// Width grows 25 per digit above a 275 floor. For example, 3 digits gives 250, so 275
			// is used; 5 digits (12345) gives 300. The like object's x follows the same way: 3
			// digits gives 120 from the floor, 5 digits gives 145.
			m_FukidashiBg.width = Mathf.Max(275, 25 * length + 175);
			m_LikeObject.transform.localPosition = new Vector3(Mathf.Max(120, 25 * length + 20), 0f, -0.2f);
		}
	}

	protected override void StartOpen()
	{
		SetUpMyIslandIcon();
		if (Property.LanguageIndex != 0 && m_FriendAtlas != null && m_LikeSprite != null)
		{
			m_LikeSprite.SetSprite(m_FriendAtlas, m_FriendAtlas.GetIndexByName("like_text_yoko_en"));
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
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
		if (m_FriendIslandIcon != null)
		{
			Object.Destroy(m_FriendIslandIcon.gameObject);
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(base.name);
			break;
		case "DecoButton":
			UIController.OpenDialog("DialogIslandDecoShop");
			break;
		case "ChangeNameButton":
			UIController.OpenDialog("DialogIslandName");
			break;
		}
	}

	private void SetUpMyIslandIcon()
	{
		// Paired with the destroy in `FinishClose`; opening again without closing would leave the
		// earlier icon in place.
		m_FriendIslandIcon = (FriendIslandIcon)Object.Instantiate(m_FriendIslandIcon_Prefab);
		m_FriendIslandIcon.transform.parent = m_IslandIconLocater;
		m_FriendIslandIcon.transform.localPosition = Vector3.zero;
		m_FriendIslandIcon.transform.localScale = Vector3.one;
		m_FriendIslandIcon.SetupIconOnly(PlayerController.sInstance.m_MyIslandInfo, true);
		m_FriendIslandIcon.gameObject.SetActive(true);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
