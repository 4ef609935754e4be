/*
 * Island browser listing other islands in three modes (recommend, fan, favorite), six per page.
 * The current mode, per-mode offsets and totals, and the fetched lists are static, so they survive
 * reopening. `OpenDialog` starts a web request and a coroutine that plays the zoom and fade-in,
 * waits for `isRequestFinished`, then fills `IslandBox` or closes on failure. Mode and page
 * changes back up the lists first, and failure callbacks restore them. The recommend list is
 * fetched once and paged locally; fans are paged by the server; favorites arrive whole with the
 * player's island at index 0. Buttons are ignored while opening or while a request is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class MoveFriendIslandDialog : DialogBase
{
	protected enum MODE
	{
		RECOMMEND = 0,
		FAN = 1,
		FAVORITE = 2,
		NUM = 3
	}

	private enum SideButtonTypes
	{
		Left = 1,
		Right = 2,
		Both = 3
	}

	/// <summary>
	/// Every offset is a multiple of this page size; `_MovePage` and `_SetPageInfo` both round to
	/// it.
	/// </summary>
	private const int islandPerPage = 6;

	private const int pageCount = 10;

	private static MoveFriendIslandDialog sInstance;

	[SerializeField]
	private exSprite bgSprite;

	[SerializeField]
	private Discovery discovery;

	[SerializeField]
	private GameObject ship;

	[SerializeField]
	private IslandBox islandBox;

	[SerializeField]
	private GameObject speechPrefab;

	[SerializeField]
	private GameObject[] sideButtons;

	[SerializeField]
	private TextMeshHelper pageText;

	[SerializeField]
	private GameObject catParent;

	[SerializeField]
	private GameObject[] modeSelectButtons;

	[SerializeField]
	private GameObject[] modeTitles;

	private IslandDecoShopList m_IslandDecoShopList;

	private bool firstChange = true;

	private bool openingDialog;

	private bool isRequestFinished;

	private static MODE currentMode = MODE.FAVORITE;

	private static int oldModeOffset = 0;

	private static int oldModeTotal = 0;

	/// <summary>
	/// Indexed by `(int)MODE`; the length 3 matches `MODE.NUM`.
	/// </summary>
	private static int[] islandOffset = new int[3];

	private static int[] islandTotalCount = new int[3];

	/// <summary>
	/// Mode of the most recently started request; `_IsRequestSuccessed` checks the list belonging
	/// to this mode, not `currentMode`.
	/// </summary>
	private static MODE requestMode = currentMode;

	private static List<FriendListInfoModel> recommendFriendList = null;

	private static List<FriendListInfoModel> favoriteList = null;

	private static FriendFollowerListModel fanList = null;

	private static List<FriendListInfoModel> oldRecommendFriendList = null;

	private static List<FriendListInfoModel> oldFavoriteList = null;

	private static FriendFollowerListModel oldFanList = null;

	[SerializeField]
	private iTween.EaseType setModeEaseType = iTween.EaseType.easeOutElastic;

	[SerializeField]
	private float setModeTime = 1f;

	[SerializeField]
	private iTween.EaseType setModeButtonEaseType = iTween.EaseType.easeOutElastic;

	[SerializeField]
	private float setModeButtonTime = 1f;

	[SerializeField]
	private Vector3 setModeActiveButtonScale = new Vector3(0.8f, 0.8f, 1f);

	[SerializeField]
	private Vector3 setModeInactiveButtonScale = Vector3.one;

	[SerializeField]
	private float uiFadeoutDelay = 0.5f;

	[SerializeField]
	private float uiFadeoutTime = 1f;

	[SerializeField]
	private float uiFadeoutMoveLength = 200f;

	[SerializeField]
	private iTween.EaseType uiFadeoutEaseType = iTween.EaseType.easeOutElastic;

	[SerializeField]
	private float gameCameraMoveLength = 25f;

	[SerializeField]
	private iTween.EaseType gameCameraFadeoutEaseType = iTween.EaseType.linear;

	private static float m_CatParentThickness = -5f;

	[SerializeField]
	private float bgAlpha = 1f;

	private float beforeUICameraSize = 200f;

	private Vector2 beforeBgSpriteScale = Vector2.one;

	private Vector3 beforeBgSpritePosition = Vector3.zero;

	public static bool IsOpeningDialog
	{
		get
		{
			return sInstance.openingDialog;
		}
	}

	/// <summary>
	/// Hidden titles are set to scale zero so that when selected again they tween up from nothing.
	/// The active button tweens to the active scale and the others to the inactive scale.
	/// </summary>
	private void _SetModeView(MODE mode)
	{
		currentMode = mode;
		int modeIndex = (int)mode;
		for (int i = 0; i < modeTitles.Length; i++)
		{
			modeTitles[i].SetActive(i == modeIndex);
			if (i != modeIndex)
			{
				modeTitles[i].transform.localScale = Vector3.zero;
			}
			iTween.ScaleTo(modeSelectButtons[i].gameObject, iTween.Hash("scale", (modeIndex != i) ? setModeInactiveButtonScale : setModeActiveButtonScale, "time", setModeButtonTime, "easetype", setModeButtonEaseType));
		}
		iTween.ScaleTo(modeTitles[modeIndex].gameObject, iTween.Hash("scale", Vector3.one, "time", setModeTime, "easetype", setModeEaseType));
	}

	private void _SetMode(MODE mode, bool getData = true)
	{
		// Passing `getData` false forces a view refresh even for the current mode without
		// fetching; `OpenDialog` uses this to sync titles and buttons.
		if (currentMode != mode || !getData)
		{
			// The backup must precede the request, because each fetch nulls its list; the failure
			// callback's `_Restore` puts the old lists back.
			_BackupList();
			if (getData)
			{
				_StartWebRequest(mode, islandOffset[_GetModeIndex(mode)], delegate
				{
					_SetModeView(mode);
					_SetIslands(mode);
				}, delegate
				{
					_Restore();
				});
			}
			else
			{
				_SetModeView(mode);
			}
		}
	}

	private void Awake()
	{
		sInstance = this;
		if (m_IslandDecoShopList == null)
		{
			m_IslandDecoShopList = (IslandDecoShopList)Resources.Load("IslandDecoShopList.param");
		}
	}

	protected override void StartClose()
	{
		islandBox.DisableFireworkTrail();
		islandBox.ShowIslandName(false);
		GameController.CameraFarOn();
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1f, delegate
		{
			EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1f, BGMClips.BGM_Game_DL);
		});
	}

	public void OpenDialog(MonoBehaviour dummy, bool immdiate = false)
	{
		// The coroutine runs on the caller-supplied behaviour, so Unity stops it if that
		// behaviour's object is disabled or destroyed.
		_SetMode(currentMode, false);
		// Outside a friend island the game is saved and the save data backed up before browsing.
		if (!FriendIslandController.In())
		{
			GameController.SaveAll();
			SaveDataManager.Backup(SaveDataManager.GetSaveData());
		}
		base.gameObject.SetActive(true);
		// Callbacks are empty; `OpenDialogRoutine` polls `isRequestFinished` and fills the islands
		// itself.
		_StartWebRequest(currentMode, islandOffset[_GetModeIndex(currentMode)], delegate
		{
		}, delegate
		{
		});
		dummy.StartCoroutine(OpenDialogRoutine(currentMode, immdiate));
	}

	private void _UpdateBgAlpha(float a)
	{
		bgAlpha = a;
	}

	private IEnumerator OpenDialogRoutine(MODE mode, bool immdiate)
	{
		// Guards re-entry while an opening is already running.
		if (openingDialog)
		{
			yield break;
		}
		islandBox.ClearIslands();
		openingDialog = true;
		if (!immdiate)
		{
			Camera uiCamera = UICamera.Get();
			Camera gameCamera = GameCamera.Get();
			beforeUICameraSize = uiCamera.orthographicSize;
			beforeBgSpriteScale = bgSprite.scale;
			beforeBgSpritePosition = bgSprite.transform.localPosition;
			float lastCameraSizeScale = (beforeUICameraSize - uiFadeoutMoveLength) / beforeUICameraSize;
			// Starts at double scale and shrinks to 1 over twice the fade time after the delay.
			// The background alpha is driven by `ValueTo` through `_UpdateBgAlpha` and applied in
			// `Update`. With defaults (delay 0.5, fade 1), the coroutine waits 1.5s while the
			// scale settles at 2.5s.
			base.transform.localScale = new Vector3(2f, 2f, 1f);
			iTween.ScaleTo(base.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", uiFadeoutTime + uiFadeoutTime, "delay", uiFadeoutDelay, "easetype", uiFadeoutEaseType));
			bgSprite.gameObject.SetActive(true);
			_SetBgAlpha(bgAlpha = 0f);
			iTween.ValueTo(base.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", uiFadeoutTime, "delay", uiFadeoutDelay, "onupdate", "_UpdateBgAlpha"));
			yield return new WaitForSeconds(uiFadeoutTime + uiFadeoutDelay);
		}
		else
		{
			base.transform.localScale = Vector3.one;
			bgSprite.gameObject.SetActive(true);
			_SetBgAlpha(bgAlpha = 1f);
		}
		while (!_IsRequestFinished())
		{
			yield return null;
		}
		if (_IsRequestSuccessed())
		{
			_SetIslands(mode);
		}
		else
		{
			// On failure, waits until any other active dialog in front, such as an error prompt,
			// is gone before closing this one.
			while (DialogManager.I.IsShowingDialog() && DialogManager.I.ForefrontPanel != this && DialogManager.I.ForefrontPanel.gameObject.activeSelf)
			{
				yield return null;
			}
			UIController.CloseDialog(base.name);
		}
		openingDialog = false;
	}

	/// <summary>
	/// Spawns a speech object under the ship at z -10 and waits until its finish callback sets the
	/// flag and destroys it.
	/// </summary>
	private IEnumerator _SpeechDiscovery()
	{
		bool onFinish = false;
		GameObject speech = (GameObject)Object.Instantiate(speechPrefab);
		speech.transform.parent = ship.transform;
		Vector3 pos = speech.transform.localPosition;
		pos.z = -10f;
		speech.transform.localPosition = pos;
		speech.GetComponent<SpeechManager>().SetParam(delegate(GameObject speechManager)
		{
			onFinish = true;
			Object.Destroy(speechManager);
		}, "CAPTAINSPEECH7", UICamera.Get(), 0f, string.Empty, string.Empty, string.Empty);
		while (!onFinish)
		{
			yield return null;
		}
	}

	protected override void StartOpen()
	{
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(0.5f, delegate
		{
			EL_Singleton<SoundManager>.GetInstance().StopAllSE();
			EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1f, BGMClips.BGM_FriendIsland_DL);
		});
	}

	protected override void FinishOpen()
	{
		GameController.CameraFarOff();
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void FinishClose()
	{
		islandBox.ClearIslands();
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Applies white tinted by the alpha to the background and to every `exSprite` under
	/// `m_ScrollObj`.
	/// </summary>
	private void _SetBgAlpha(float a)
	{
		Color color = new Color(1f, 1f, 1f, a);
		bgSprite.color = color;
		exSprite[] componentsInChildren = m_ScrollObj.GetComponentsInChildren<exSprite>();
		foreach (exSprite exSprite2 in componentsInChildren)
		{
			exSprite2.color = color;
		}
	}

	protected override void Update()
	{
		base.Update();
		// Reapplied every frame so the tweened `bgAlpha` and the page text stay current.
		_SetBgAlpha(bgAlpha);
		_UpdatePageIndex();
	}

	/// <summary>
	/// Recommend and favorite lists are held in full locally, so paging only moves the offset; fan
	/// pages are fetched from the server.
	/// </summary>
	private void _SetOffset(MODE mode, int offset)
	{
		_BackupList();
		if (mode == MODE.RECOMMEND || mode == MODE.FAVORITE)
		{
			_SetIslandOffset(mode, offset);
			_SetIslands(mode);
		}
		else
		{
			_StartWebRequest(currentMode, offset, delegate
			{
				_SetIslands(mode);
			}, delegate
			{
				_Restore();
			});
		}
	}

	/// <summary>
	/// Wraps around the page-rounded total. For example, total 14 gives pagedTotal 18; Right from
	/// offset 12 gives (12+6+18)%18 = 0, the first page, and Left from 0 gives 12, the last page.
	/// </summary>
	private void _MovePage(SideButtonTypes button)
	{
		int modeIndex = _GetModeIndex(currentMode);
		int step = ((button == SideButtonTypes.Left) ? (-islandPerPage) : islandPerPage);
		int offset = islandOffset[modeIndex];
		int totalIslands = _GetTotalIslands(currentMode);
		int pagedTotal = (totalIslands + islandPerPage - 1) / islandPerPage * islandPerPage;
		offset = (offset + step + pagedTotal) % pagedTotal;
		offset = offset / islandPerPage * islandPerPage;
		_SetOffset(currentMode, offset);
	}

	private void _SetIslandOffset(MODE mode, int offset)
	{
		islandOffset[_GetModeIndex(mode)] = offset;
	}

	/// <summary>
	/// Stores the total, then clamps the offset to the last page. For example, offset 18 with total
	/// 14 is page 3 of 3 pages, so it is clamped to page 2 and offset 12. Arrows show only with
	/// more than one page.
	/// </summary>
	private void _SetPageInfo(MODE mode, int total)
	{
		int modeIndex = (int)mode;
		islandTotalCount[modeIndex] = total;
		int totalPage = _GetTotalPage(mode);
		int page = islandOffset[modeIndex] / islandPerPage;
		islandOffset[modeIndex] = Mathf.Clamp(page, 0, totalPage - 1) * islandPerPage;
		_ShowSideButton(totalPage > 1);
	}

	private void _UpdatePageIndex()
	{
		int totalPage = _GetTotalPage(currentMode);
		if (totalPage > 0)
		{
			int totalIslands = _GetTotalIslands(currentMode);
			// The favorite list holds the player's own island at index 0, so the shown count
			// excludes it.
			if (currentMode == MODE.FAVORITE)
			{
				totalIslands--;
			}
			string text = string.Empty;
			if (Property.LanguageIndex != 0)
			{
				text = totalIslands + " " + GameString.GetString("MEN") + "(" + _GetCurPage(currentMode) + "/" + totalPage + GameString.GetString("PAGE") + ")";
			}
			else
			{
				text = totalIslands + GameString.GetString("MEN") + "(" + _GetCurPage(currentMode) + "/" + totalPage + GameString.GetString("PAGE") + ")";
			}
			pageText.gameObject.SetActive(true);
			pageText.SetText(text);
		}
		else
		{
			pageText.gameObject.SetActive(false);
		}
	}

	private static int _GetModeIndex(MODE mode)
	{
		return (int)mode;
	}

	private static int _GetTotalIslands(MODE mode)
	{
		return islandTotalCount[_GetModeIndex(mode)];
	}

	private static int _GetCurPage(MODE mode)
	{
		return islandOffset[_GetModeIndex(mode)] / islandPerPage + 1;
	}

	/// <summary>
	/// Rounds up with a floor of 1: total 14 gives 3 pages, total 0 gives 1.
	/// </summary>
	private static int _GetTotalPage(MODE mode)
	{
		return Mathf.Max((islandTotalCount[_GetModeIndex(mode)] + islandPerPage - 1) / islandPerPage, 1);
	}

	/// <summary>
	/// Builds the array `IslandBox` shows. Fan uses the whole server page; favorite copies up to
	/// six from the offset into a fixed six-slot array, leaving unused slots null; recommend copies
	/// exactly the remaining count.
	/// </summary>
	protected void _SetIslands(MODE mode)
	{
		FriendListInfoModel[] islands = null;
		int myIslandIndex = -1;
		islands = new FriendListInfoModel[islandPerPage];
		int modeIndex = _GetModeIndex(mode);
		int offset = islandOffset[modeIndex];
		switch (mode)
		{
		case MODE.FAN:
			islands = fanList.friends.ToArray();
			break;
		case MODE.FAVORITE:
		{
			// For example, 8 favorites at offset 6 copies 2 and leaves 4 null slots. Offset 0
			// marks slot 0 as the player's island.
			int count = Mathf.Min(islands.Length, favoriteList.Count - offset);
			favoriteList.CopyTo(offset, islands, 0, count);
			myIslandIndex = ((offset == 0) ? 0 : (-1));
			break;
		}
		case MODE.RECOMMEND:
		{
			int count = Mathf.Min(_GetTotalIslands(mode) - islandOffset[modeIndex], islandPerPage);
			islands = new FriendListInfoModel[count];
			if (count > 0)
			{
				recommendFriendList.CopyTo(offset, islands, 0, count);
			}
			break;
		}
		}
		islandBox.SetIslands(islands, myIslandIndex);
	}

	/// <summary>
	/// `type` is a bitmask over array indices: Left (1) is `sideButtons[0]`, Right (2) is `[1]`,
	/// Both (3) is both. Shown buttons replay their animation.
	/// </summary>
	private void _ShowSideButton(bool show, SideButtonTypes type = SideButtonTypes.Both)
	{
		for (int i = 0; i < sideButtons.Length; i++)
		{
			if (((int)type & (1 << i)) == 0)
			{
				continue;
			}
			GameObject gameObject = sideButtons[i];
			gameObject.SetActive(show);
			if (show)
			{
				Animation componentInChildren = gameObject.GetComponentInChildren<Animation>();
				if (componentInChildren != null)
				{
					componentInChildren.Play();
				}
			}
		}
	}

	private void _BackupList()
	{
		oldRecommendFriendList = recommendFriendList;
		oldFavoriteList = favoriteList;
		oldFanList = fanList;
	}

	private void _ClearBackupList()
	{
		oldRecommendFriendList = null;
		oldFavoriteList = null;
		oldFanList = null;
	}

	private void _RestoreList()
	{
		recommendFriendList = oldRecommendFriendList;
		favoriteList = oldFavoriteList;
		fanList = oldFanList;
	}

	/// <summary>
	/// Restores the backed-up lists and re-clamps paging with the stored total. Islands are redrawn
	/// only if the restored list for `requestMode` is non-null.
	/// </summary>
	private void _Restore()
	{
		MODE mODE = currentMode;
		_RestoreList();
		_SetPageInfo(mODE, islandTotalCount[_GetModeIndex(mODE)]);
		if (_IsRequestSuccessed())
		{
			_SetIslands(mODE);
		}
	}

	private bool _IsRequestFinished()
	{
		return isRequestFinished;
	}

	public static bool IsRequestSuccessed()
	{
		return sInstance != null && sInstance._IsRequestSuccessed();
	}

	/// <summary>
	/// Correct only because each fetch nulls its list at start and assigns it only on a valid
	/// response.
	/// </summary>
	private bool _IsRequestSuccessed()
	{
		switch (requestMode)
		{
		case MODE.FAN:
			return fanList != null;
		case MODE.FAVORITE:
			return favoriteList != null;
		case MODE.RECOMMEND:
			return recommendFriendList != null;
		default:
			return false;
		}
	}

	/// <summary>
	/// A cached recommend list is reused synchronously, marking the request finished at once.
	/// Otherwise the arrows are hidden and the flag cleared until the fetch's callback sets it.
	/// </summary>
	private void _StartWebRequest(MODE mode, int offset, Action onSuccess, Action onFailed)
	{
		requestMode = mode;
		if (requestMode == MODE.RECOMMEND && recommendFriendList != null)
		{
			isRequestFinished = true;
			_SetOffset(mode, offset);
			_SetPageInfo(mode, recommendFriendList.Count);
			if (onSuccess != null)
			{
				onSuccess();
			}
		}
		else
		{
			_ShowSideButton(false);
			isRequestFinished = false;
			switch (requestMode)
			{
			case MODE.FAN:
				_StartGetFanList(onSuccess, onFailed, offset, islandPerPage);
				break;
			case MODE.FAVORITE:
				_StartGetFavoriteList(offset, onSuccess, onFailed);
				break;
			case MODE.RECOMMEND:
				_StartGetRecommend(offset, onSuccess, onFailed);
				break;
			}
		}
	}

	private void _StartGetFanList(Action onSuccess, Action onFailed, int offset, int limit)
	{
		fanList = null;
		WebRequest.sInstance.GetFriendFollowerList(offset, limit, delegate(FriendFollowerListModel model)
		{
			fanList = model;
			_SetIslandOffset(MODE.FAN, offset);
			_SetPageInfo(MODE.FAN, fanList.followerCount);
			if (onSuccess != null)
			{
				onSuccess();
			}
			// Set after `onSuccess`, so a waiting coroutine never sees finished before the lists
			// and paging are updated.
			isRequestFinished = true;
		}, delegate
		{
			if (onFailed != null)
			{
				onFailed();
			}
			isRequestFinished = true;
		});
	}

	public static void ClearRecommendIsland()
	{
		recommendFriendList = null;
	}

	/// <summary>
	/// Fetches 60 users (ten pages of six), merges random and top users, and shuffles them. The
	/// result is kept until `ClearRecommendIsland` or the next recommend fetch.
	/// </summary>
	private void _StartGetRecommend(int offset, Action onSuccess, Action onFailed)
	{
		ClearRecommendIsland();
		WebRequest.sInstance.GetRecommendUserList(60, delegate(RecommendUserListModel model)
		{
			List<FriendListInfoModel> list = new List<FriendListInfoModel>();
			list.AddRange(model.randomUsers);
			list.AddRange(model.topUsers);
			ArrayUtility_.Shuffle(list);
			recommendFriendList = list;
			_SetIslandOffset(MODE.RECOMMEND, offset);
			_SetPageInfo(MODE.RECOMMEND, recommendFriendList.Count);
			if (onSuccess != null)
			{
				onSuccess();
			}
			isRequestFinished = true;
		}, delegate
		{
			if (onFailed != null)
			{
				onFailed();
			}
			isRequestFinished = true;
		});
	}

	/// <summary>
	/// Shop and extended-field levels are sent only from the player's own island; on a friend
	/// island both stay -1.
	/// </summary>
	private void _StartGetFavoriteList(int offset, Action onSuccess, Action onFailed)
	{
		favoriteList = null;
		int shopLevel = -1;
		int extendedFieldLevel = -1;
		if (!FriendIslandController.In())
		{
			shopLevel = ShopLevelController.GetShopLevel();
			extendedFieldLevel = MapController.sInstance.GetLvOfExtendedField();
		}
		WebRequest.sInstance.GetFriendFollowList(delegate(FriendFollowListModel model)
		{
			if (_ValidateFavoriteList(model))
			{
				favoriteList = new List<FriendListInfoModel>();
				favoriteList.Add(model.myIsland);
				favoriteList.AddRange(model.friends);
				_SetIslandOffset(MODE.FAVORITE, offset);
				_SetPageInfo(MODE.FAVORITE, favoriteList.Count);
                // Updates the shared island info that `MyIslandMenuDialog` reads each frame.
                PlayerController.sInstance.m_MyIslandInfo = model.myIsland;
				if (onSuccess != null)
				{
					onSuccess();
				}
				isRequestFinished = true;
			}
			else
			{
				// An invalid model shows an error prompt; failure handling and the finished flag
				// wait until it is dismissed.
				UIController.OpenOkDialogStartCoroutine(null, GameString.GetString("FRIEND_ISLAND_DATAFAILED1"), delegate
				{
					if (onFailed != null)
					{
						onFailed();
					}
					isRequestFinished = true;
				});
			}
		}, delegate
		{
			if (onFailed != null)
			{
				onFailed();
			}
			isRequestFinished = true;
		}, shopLevel, extendedFieldLevel);
	}

	private static bool _ValidateFavoriteList(FriendFollowListModel model)
	{
		return model != null && model.myIsland != null && model.myIsland.friendDetail != null && model.friends != null;
	}

	private bool _IsButtonEnabled()
	{
		return !openingDialog && isRequestFinished;
	}
	
    /// <summary>
    /// `CloseButton` closes normally at home; on a friend island it sets
    /// `DontOpenMoveFriendIslandDialog` and returns home instead.
    /// </summary>
    public override void ButtonReleased(ButtonManager iButton)
	{
		if (!_IsButtonEnabled())
		{
			return;
		}
		switch (iButton.name)
		{
		case "CloseButton":
			if (!FriendIslandController.In())
			{
				UIController.CloseDialog(base.name);
			}
			else
			{
				GameController.DontOpenMoveFriendIslandDialog = true;
				FriendIslandController.BackToHome();
			}
			break;
		case "CatParent":
		{
			Akindo component = iButton.GetComponent<Akindo>();
			if ((bool)component)
			{
				component.TapAction();
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SailorVoice, -1);
			}
			break;
		}
		case "Fireworks":
			// Until the `SuggestDecoration` tutorial ends, the shop opens only after that tutorial
			// completes.
			if (!TutorialController.IsTutorialEnd("SuggestDecoration"))
			{
				StartCoroutine(WaitCloseTutorialDialog());
			}
			else
			{
				UIController.OpenDialog("DialogIslandDecoShop");
			}
			break;
		case "ConnectButton":
			UIController.OpenDialog("DialogConnectMethodSelect");
			Tutorial_InIslandMap.OnTapConnectFriend();
			break;
		case "FanButton":
			_SetMode(MODE.FAN);
			break;
		case "FavoriteButton":
			_SetMode(MODE.FAVORITE);
			break;
		case "RecommendButton":
			_SetMode(MODE.RECOMMEND);
			Tutorial_InIslandMap.OnTapRecommend();
			break;
		case "LeftArrow":
			_MovePage(SideButtonTypes.Left);
			break;
		case "RightArrow":
			_MovePage(SideButtonTypes.Right);
			break;
		}
	}

	private IEnumerator WaitCloseTutorialDialog()
	{
		Tutorial_SuggestDecoration.OnTapFWIcon();
		while (!TutorialController.IsTutorialEnd("SuggestDecoration"))
		{
			yield return null;
		}
		UIController.OpenDialog("DialogIslandDecoShop");
	}

	public static void SetFriendListInBootScene(FriendListModel model)
	{
	}

	public static void DiscoveryNewFriendIsland(FriendListInfoModel info)
	{
		if (sInstance != null)
		{
			sInstance.StartCoroutine(sInstance._DiscoveryNewFriendIsland(info));
		}
	}

	/// <summary>
	/// Opens the discovery panel and waits for it, holds 1 second, closes it and waits again, then
	/// adds the island to the box.
	/// </summary>
	public IEnumerator _DiscoveryNewFriendIsland(FriendListInfoModel info)
	{
		bool onFinished = false;
		discovery.Open(info, delegate
		{
			onFinished = true;
		});
		while (!onFinished)
		{
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		onFinished = false;
		discovery.Close(delegate
		{
			onFinished = true;
		});
		while (!onFinished)
		{
			yield return null;
		}
		islandBox.SetNewFriendIsland(info, false);
	}

	public static FriendIslandIcon GetMyIsland()
	{
		if (sInstance == null)
		{
			return null;
		}
		return sInstance.islandBox.GetMyIsland();
	}

	public static void SaveFavorite(FriendIslandModel model)
	{
	}

	public static void LoadFavorite(FriendIslandModel model)
	{
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}

	/// <summary>
	/// Resets only the cat parent's local z, to the shared thickness constant.
	/// </summary>
	public static void ResetCatPosition()
	{
		if (sInstance != null)
		{
			Vector3 localPosition = sInstance.catParent.transform.localPosition;
			sInstance.catParent.transform.localPosition = new Vector3(localPosition.x, localPosition.y, m_CatParentThickness);
		}
	}

	/// <summary>
	/// Sets world-space z to `toZ + offset`, keeping x and y.
	/// </summary>
	public static void SetCatPosition(float toZ, float offset)
	{
		if (sInstance != null)
		{
			Vector3 position = sInstance.catParent.transform.position;
			sInstance.catParent.transform.position = new Vector3(position.x, position.y, toZ + offset);
		}
	}
}
