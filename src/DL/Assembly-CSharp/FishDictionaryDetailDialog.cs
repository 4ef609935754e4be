/*
 * Fills in and animates the detail page for one fish in the fish dictionary. Awake caches the
 * child texts, sprites and stamps once by path. Setup then fills them from the fish's parameters
 * and the player's saved record, where a null record means the fish was never caught and hidden
 * text is shown. Setup ends by starting AfterOpenDialog, which waits for the dialog animation to
 * finish. It then may send newly met achievements to the server through AchieveRequest and shows
 * the matching stamp. FinishOpen clones the bubble children and FinishClose destroys them again,
 * so the bubble set is rebuilt on every showing.
 */
using DynamicAtlas;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FishDictionaryDetailDialog : DialogBase
{
	public enum DialogState
	{
		NONE = -1,
		NORMAL_VIEW,
		DICTIONARY_VIEW,
		BAITSHOP_VIEW
	}

	[SerializeField]
	private Vector3[] m_LureTextPos;

	private TextMeshHelper m_NumberText;

	private TextMeshHelper m_NameText;

	private TextMeshHelper m_TipsText;

	private TextMeshHelper m_RecordSizeText;

	private TextMeshHelper m_RecordCountText;

	private TextMeshHelper m_Achieve1Text;

	private TextMeshHelper m_Achieve2Text;

	private TextMeshHelper m_Achieve3Text;

	private exSprite m_Achieve1Sprite;

	private exSprite m_Achieve2Sprite;

	private exSprite m_Achieve3Sprite;

	private GameObject m_AchieveStamp1;

	private GameObject m_AchieveStamp2;

	private GameObject m_AchieveStamp3;

	private Transform m_Stars;

	private exSpriteBorder m_DialogBg;

	private SortedList<string, exSprite> m_LureList = new SortedList<string, exSprite>();

	private Transform m_FishObject;

	private Transform m_LureText;

	private exSprite m_FishShadowSprite;

	/// <summary>
	/// Background tint used only when all three achievements of the shown fish are held (see the
	/// end of Setup).
	/// </summary>
	private Color BG_COLOR_CLEAR = new Color(1f, 0.9140625f, 0.265625f);

	private Transform m_BubbleParent;

	private Transform m_LuresObject;

	protected void Awake()
	{
		base.Awake();
		this.m_FishObject = base.transform.FindChild("PhotoBg/FishSprite");
		this.m_FishShadowSprite = base.transform.FindChild("PhotoBg/FishShadow").GetComponent<exSprite>();
		this.m_NumberText = base.transform.FindChild("NumberText").GetComponent<TextMeshHelper>();
		this.m_NameText = base.transform.FindChild("PhotoBg/NameBg/NameText").GetComponent<TextMeshHelper>();
		this.m_TipsText = base.transform.FindChild("DetailBg/TipsText").GetComponent<TextMeshHelper>();
		this.m_RecordSizeText = base.transform.FindChild("RecordBg/RecordSizeTitleText/RecordSizeText").GetComponent<TextMeshHelper>();
		this.m_RecordCountText = base.transform.FindChild("RecordBg/RecordCountTitleText/RecordCountText").GetComponent<TextMeshHelper>();
		this.m_Achieve1Text = base.transform.FindChild("AchieveBg/Achieve_1/AchieveText").GetComponent<TextMeshHelper>();
		this.m_Achieve2Text = base.transform.FindChild("AchieveBg/Achieve_2/AchieveText").GetComponent<TextMeshHelper>();
		this.m_Achieve3Text = base.transform.FindChild("AchieveBg/Achieve_3/AchieveText").GetComponent<TextMeshHelper>();
		this.m_Achieve1Sprite = base.transform.FindChild("AchieveBg/Achieve_1").GetComponent<exSprite>();
		this.m_Achieve2Sprite = base.transform.FindChild("AchieveBg/Achieve_2").GetComponent<exSprite>();
		this.m_Achieve3Sprite = base.transform.FindChild("AchieveBg/Achieve_3").GetComponent<exSprite>();
		this.m_AchieveStamp1 = base.transform.FindChild("AchieveBg/AchieveStamp_1_us").gameObject;
		this.m_AchieveStamp2 = base.transform.FindChild("AchieveBg/AchieveStamp_2_us").gameObject;
		this.m_AchieveStamp3 = base.transform.FindChild("AchieveBg/AchieveStamp_3_us").gameObject;
		// These stamp objects stay hidden; the "_us" variants cached above are the ones SetStamp
		// shows.
		base.transform.FindChild("AchieveBg/AchieveStamp_1").gameObject.SetActive(false);
		base.transform.FindChild("AchieveBg/AchieveStamp_2").gameObject.SetActive(false);
		base.transform.FindChild("AchieveBg/AchieveStamp_3").gameObject.SetActive(false);
		this.m_LureText = base.transform.FindChild("DetailBg/LureText");
		this.m_Stars = base.transform.FindChild("PhotoBg/Stars");
		this.m_DialogBg = base.GetComponent<exSpriteBorder>();
		// Children are keyed by name, so two lure children with the same name make Add throw. The
		// SortedList order decides which slot gets which bait in SetLureView.
		foreach (Transform transform in base.transform.FindChild("DetailBg/Lures"))
		{
			this.m_LureList.Add(transform.name, transform.GetComponent<exSprite>());
		}
		base.transform.FindChild("RecordBg/RecordSizeTitleText").GetComponent<TextMeshHelper>().SetTextByKeyString("BEST_RECORD", true, string.Empty);
		base.transform.FindChild("RecordBg/RecordCountTitleText").GetComponent<TextMeshHelper>().SetTextByKeyString("FISHING_COUNT", true, string.Empty);
		this.m_BubbleParent = base.transform.FindChild("PhotoBg/Bubbles");
	}

	public void ButtonTap(ButtonManager iButton)
	{
		string name = iButton.name;
		switch (name)
		{
		case "FishSprite":
			break;
		case "AchieveStamp_1":
		case "AchieveStamp_2":
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.FishRating4, -1);
			// A stamp tapped again mid-animation plays the sound but does not restart TapStamp.
			if (!iButton.animation.isPlaying)
			{
				iButton.animation.Play("TapStamp");
			}
			break;
		case "AchieveStamp_3":
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.FishRating1, -1);
			if (!iButton.animation.isPlaying)
			{
				iButton.animation.Play("TapStamp");
			}
			break;
		}
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		string name = iButton.name;
		if (name == "CloseButton")
		{
			UIController.CloseDialogNonAnimation(base.name, null);
		}
	}

	protected override void StartOpen()
	{
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
		// The children are copied into a list first because instantiating under m_BubbleParent
		// while enumerating it would change the set being walked.
		List<GameObject> bubbles = new List<GameObject>();
		foreach (Transform transform in this.m_BubbleParent)
		{
			bubbles.Add(transform.gameObject);
		}
		foreach (GameObject bubble in bubbles)
		{
			GameObject copy = UnityEngine.Object.Instantiate(bubble) as GameObject;
			copy.SetParent(this.m_BubbleParent);
			copy.SetlocalPosition(bubble.transform.localPosition);
			copy.SetlocalOneScale();
			copy.SetActive(true);
		}
	}

	protected override void Opened()
	{
		base.CheckTouch();
		base.UpdateReverb();
		base.OverLimitCheck();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		// Only active children are destroyed. Clones are activated on creation, so children kept
		// inactive remain under the parent to be cloned again on the next open.
		foreach (Transform transform in this.m_BubbleParent)
		{
			if (transform.gameObject.activeSelf)
			{
				UnityEngine.Object.Destroy(transform.gameObject);
			}
		}
		base.gameObject.SetActive(false);
	}

	public void Setup(ItemList fish)
	{
		// A null fishRecord marks an uncaught fish; every field below picks secret text or
		// placeholders in that case.
		FishListParam.InnerClass fishParam = FishingController.GetFishParam(fish);
		FishingModel.FishRecord fishRecord = FishingController.GetFishRecord(fish);
		// The number is zero-padded to three digits, e.g. Id 7 shows as "007".
		this.m_NumberText.SetText("<size='28'>" + GameString.GetString("FISHNUMBER", false, true) + " </size>" + string.Format("{0:D3}", fishParam.Id));
		string text = GameString.GetString((fishRecord == null) ? "SECRETTEXT1" : fishParam.Name.ToString(), false, true);
		// Names longer than 10 characters drop from size 10 to 8 so they fit the name plate.
		this.m_NameText.GetComponent<TextMesh>().characterSize = (text.Length <= 10) ? 10 : 8;
		this.m_NameText.SetText(text);
		this.SetStarView(fishParam);
		this.m_TipsText.SetText(GameString.GetString((fishRecord != null) ? (fishParam.Name.ToString() + "_TIPS") : "SECRETTEXT2", false, true));
		this.m_TipsText.GetComponent<TextMesh>().characterSize = 7f;
		this.m_NumberText.GetComponent<TextMesh>().characterSize = 7f;
		this.m_RecordSizeText.SetText((fishRecord != null) ? string.Format(GameString.GetString("Centimeter", false, true), "<color='#ed7d2a'>" + fishRecord.size + "</color>") : "---");
		this.m_RecordCountText.SetText(string.Format(GameString.GetString("FISHCOUNT", false, true), "<color='#ed7d2a'>" + ((fishRecord == null) ? "0" : fishRecord.count.ToString()) + "</color>"));
		this.SetLureView(fishParam);
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(fish);
		if (itemParam != null)
		{
			this.m_FishObject.GetComponent<exSprite>().CancelLoad();
			SpriteUtility.SetItemSprite(this.m_FishObject.GetComponent<exSprite>(), fish, ItemMaterialType.Default);
			this.m_FishObject.GetComponent<exSprite>().LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.TIMING_ACTIVE);
			// The longer side of the sprite is scaled to 200 units. For example, width 100 and
			// height 50 give len 100 and a scale of 2. The values are the ones the sprite holds
			// right after LoadDynamicSprite returns.
			float len = 0f;
			float fishScale = 0f;
			if (this.m_FishObject.GetComponent<exSprite>().width - this.m_FishObject.GetComponent<exSprite>().height < 0f)
			{
				len = this.m_FishObject.GetComponent<exSprite>().height;
			}
			else
			{
				len = this.m_FishObject.GetComponent<exSprite>().width;
			}
			// Guards the division below when the sprite reports zero size.
			if (len == 0f)
			{
				len = 1f;
			}
			fishScale = 200f / len;
			this.m_FishObject.GetComponent<exSprite>().scale = new Vector2(fishScale, fishScale);
			// The sprite is shifted down by half its height and moved to z -10, in front of the
			// photo background.
			this.m_FishObject.localPosition = new Vector3(0f, -this.m_FishObject.GetComponent<exSprite>().height / 2f, -10f);
			this.m_FishShadowSprite.CancelLoad();
			SpriteUtility.SetItemSprite(this.m_FishShadowSprite, fish, ItemMaterialType.SimpleColor);
			this.m_FishShadowSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.TIMING_ACTIVE);
			this.m_FishShadowSprite.color = new Color(0.24f, 0.24f, 0.24f);
			this.m_FishShadowSprite.transform.localScale = Vector3.one * fishParam.DictionarySizeRate;
			// A caught fish shows its real sprite; an uncaught one shows only the dark shadow,
			// sized by DictionarySizeRate instead of the 200-unit fit.
			this.m_FishObject.gameObject.SetActive(fishRecord != null);
			this.m_FishShadowSprite.gameObject.SetActive(fishRecord == null);
			// Removes a tween left from an earlier showing, so the bob that AfterOpenDialog starts
			// does not run alongside an old one.
			iTween tween = this.m_FishObject.GetComponent<iTween>();
			if (tween != null)
			{
				UnityEngine.Object.Destroy(tween);
			}
		}
		this.m_Achieve1Text.SetText((fishRecord != null) ? FishingAchievement.GetAchievementText(fish, 1) : GameString.GetString("SECRETTEXT3", false, true));
		this.m_Achieve2Text.SetText((fishRecord != null) ? FishingAchievement.GetAchievementText(fish, 2) : GameString.GetString("SECRETTEXT3", false, true));
		this.m_Achieve3Text.SetText((fishRecord != null) ? FishingAchievement.GetAchievementText(fish, 3) : GameString.GetString("SECRETTEXT3", false, true));
		// Counts achievements whose state is above zero. This count picks the stamp later, and
		// only a count of 3 switches the background to BG_COLOR_CLEAR.
		int achieved = 0;
		if (fishRecord != null)
		{
			if (fishRecord.achieve1_state > 0)
			{
				this.SetAchieve(this.m_Achieve1Sprite, true);
				achieved++;
			}
			else
			{
				this.SetAchieve(this.m_Achieve1Sprite, false);
			}
			if (fishRecord.achieve2_state > 0)
			{
				this.SetAchieve(this.m_Achieve2Sprite, true);
				achieved++;
			}
			else
			{
				this.SetAchieve(this.m_Achieve2Sprite, false);
			}
			if (fishRecord.achieve3_state > 0)
			{
				this.SetAchieve(this.m_Achieve3Sprite, true);
				achieved++;
			}
			else
			{
				this.SetAchieve(this.m_Achieve3Sprite, false);
			}
		}
		else
		{
			this.SetAchieve(this.m_Achieve1Sprite, false);
			this.SetAchieve(this.m_Achieve2Sprite, false);
			this.SetAchieve(this.m_Achieve3Sprite, false);
		}
		// All stamps are hidden until AfterOpenDialog or the server reply decides which one to
		// show.
		this.SetStamp(0, false);
		this.m_DialogBg.color = ((achieved != 3) ? Color.white : this.BG_COLOR_CLEAR);
		base.StartCoroutine(this.AfterOpenDialog(fishParam.Name, fishRecord, achieved));
	}

	private void SetAchieve(exSprite targetSprite, bool unlocked)
	{
		// Swaps between the on and off frames of the same atlas and shows the "Light" child only
		// when unlocked.
		int indexByName = targetSprite.atlas.GetIndexByName((!unlocked) ? "achieve_off" : "achieve_on");
		targetSprite.SetSprite(targetSprite.atlas, indexByName, false);
		targetSprite.transform.FindChild("Light").gameObject.SetActive(unlocked);
	}

	private void SetStamp(int count, bool isAnimate = false)
	{
		// Every stamp is reset to scale 1.5 and zero rotation before one is shown, so a stamp left
		// mid-animation starts clean. A count of 0 or above 3 hides all three.
		this.m_AchieveStamp1.GetComponent<exSprite>().scale = new Vector2(1.5f, 1.5f);
		this.m_AchieveStamp1.transform.localEulerAngles = Vector3.zero;
		this.m_AchieveStamp1.SetActive(count == 1);
		this.m_AchieveStamp2.GetComponent<exSprite>().scale = new Vector2(1.5f, 1.5f);
		this.m_AchieveStamp2.transform.localEulerAngles = Vector3.zero;
		this.m_AchieveStamp2.SetActive(count == 2);
		this.m_AchieveStamp3.GetComponent<exSprite>().scale = new Vector2(1.5f, 1.5f);
		this.m_AchieveStamp3.transform.localEulerAngles = Vector3.zero;
		this.m_AchieveStamp3.SetActive(count == 3);
		if (isAnimate)
		{
			if (count == 1)
			{
				this.m_AchieveStamp1.animation.Play("FishAchieveStamp");
			}
			else if (count == 2)
			{
				this.m_AchieveStamp2.animation.Play("FishAchieveStamp");
			}
			else if (count == 3)
			{
				// The third stamp uses its own animation clip.
				this.m_AchieveStamp3.animation.Play("FishAchieveStampSpecial");
			}
		}
	}

	private void SetStarView(FishListParam.InnerClass fishInfo)
	{
		// The lit star count is the number of star children minus Rare. With 5 stars and Rare 2,
		// litStars is 3, which selects "rare_star_2" and lights the stars numbered 0, 1 and 2.
		int litStars = this.m_Stars.childCount - (int)fishInfo.Rare;
		string name = "rare_star_1";
		if (litStars < 3)
		{
			name = "rare_star_1";
		}
		else if (litStars < 4)
		{
			name = "rare_star_2";
		}
		else
		{
			name = "rare_star_3";
		}
		foreach (Transform transform in this.m_Stars)
		{
			// Each star's number is parsed from a name of the form "star_N". A child named
			// otherwise makes int.Parse throw.
			int starIndex = int.Parse(transform.name.Replace("star_", string.Empty));
			exSprite star = transform.GetComponent<exSprite>();
			star.SetSprite(star.atlas, star.atlas.GetIndexByName(name), false);
			star.color = ((starIndex >= litStars) ? new Color(0.26f, 0.26f, 0.26f, 1f) : Color.white);
		}
	}

	private void SetLureView(FishListParam.InnerClass fishInfo)
	{
		int baitIndex = 0;
		int shownBaits = 0;
		// The i-th lure slot in name order gets Bait[i]. Slots beyond the bait count are hidden,
		// and baits beyond the slot count are not shown.
		foreach (KeyValuePair<string, exSprite> keyValuePair in this.m_LureList)
		{
			if (baitIndex < fishInfo.Bait.Length)
			{
				keyValuePair.Value.CancelLoad();
				SpriteUtility.SetItemSprite(keyValuePair.Value, GameController.GetItemNameByName(fishInfo.Bait[baitIndex].ToString()), ItemMaterialType.Default);
				keyValuePair.Value.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.TIMING_ACTIVE);
				keyValuePair.Value.gameObject.SetActive(true);
				shownBaits++;
			}
			else
			{
				keyValuePair.Value.gameObject.SetActive(false);
			}
			baitIndex++;
		}
		// The lure container is found and placed once, then reused on later Setup calls.
		this.m_LureText.localPosition = new Vector3(-180f, -90f, -9f);
		if (this.m_LuresObject == null)
		{
			this.m_LuresObject = base.transform.FindChild("DetailBg/Lures");
			this.m_LuresObject.localPosition = new Vector3(0f, -85f, 0f);
		}
		// Four or more baits shrink the lure row to 70% so it fits.
		if (shownBaits > 3)
		{
			this.m_LuresObject.localScale = new Vector3(0.7f, 0.7f, 1f);
		}
		else
		{
			this.m_LuresObject.localScale = new Vector3(1f, 1f, 1f);
		}
	}

	private IEnumerator AfterOpenDialog(ItemList fish, FishingModel.FishRecord record, int stampCount)
	{
		// Achievements that need no server round trip get their stamp right away. Only the
		// three-achievement stamp animates here.
		if (!this.IsNew(record))
		{
			this.SetStamp(stampCount, stampCount >= 3);
		}
		while (base.animation.isPlaying)
		{
			yield return null;
		}
		// Runs only after the dialog's own animation stops, so any accept dialog appears over a
		// fully open page.
		this.AchieveRequest(fish, record, stampCount);
		if (record != null)
		{
			// Caught fish bob 15 units up and back in a 3-second ping-pong loop until the tween is
			// removed.
			iTween.MoveBy(this.m_FishObject.gameObject, iTween.Hash(new object[]
			{
				"y",
				15f,
				"time",
				3f,
				"easetype",
				"easeInOutQuad",
				"looptype",
				"pingpong"
			}));
		}
		yield break;
	}

	private void AchieveRequest(ItemList fish, FishingModel.FishRecord record, int stampCount)
	{
		// The stamp count was taken from the record before this request, and the server result
		// updates the record only afterward.
		List<int> modifiedList = new List<int>();
		if (this.IsNew(record))
		{
			ItemListParam.InnerClass itemParam = GameController.GetItemParam(fish);
			WebRequest.sInstance.setFishingAchievement(itemParam.ObjectId, record, delegate(FishingAchievementModel result)
			{
				if (result.acceptCount > 0)
				{
					// With newly accepted achievements, the stamp animates only once the accept
					// dialog invokes its callback.
					UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.Accept, delegate
					{
						this.SetStamp(stampCount, true);
					});
				}
				else
				{
					UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.Exist, null);
					this.SetStamp(stampCount, false);
				}
				// The server's achievement states replace the local ones and are saved. The
				// network-error path below leaves the record unchanged.
				record.achieve1_state = result.achieve1;
				record.achieve2_state = result.achieve2;
				record.achieve3_state = result.achieve3;
				FishingController.SetFishRecord(record, fish);
			}, delegate
			{
				UIController.OpenFishingAchieveAcceptDialog(FishingAchieveAcceptDialog.AcceptType.NetworkError, null);
				this.SetStamp(stampCount, false);
			});
		}
	}

	private bool IsNew(FishingModel.FishRecord record)
	{
		// State 1 or 2 on any achievement counts as pending. A null record or other values count
		// as not new.
		return record != null && (record.achieve1_state == 1 || record.achieve1_state == 2 || record.achieve2_state == 1 || record.achieve2_state == 2 || record.achieve3_state == 1 || record.achieve3_state == 2);
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
