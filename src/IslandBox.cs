/*
 * Lays out friend island icons inside islandParent, one per slot, and can zoom the view toward one
 * of them before handing off a visit. SetIslands sizes islandArray to its input and fills each
 * non-null entry through _SetIsland. _SetIsland takes an icon from the cacheIslands stack or
 * instantiates the prefab, places it at the slot position from the IslandGroup chosen by
 * PositionIndex, and records it in islandArray. Cleared icons are deactivated and pushed back on
 * the stack for reuse. SetNewFriendIsland and GetGameObjectFromUserId index islandArray, so
 * SetIslands must have run first.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class IslandBox : MonoBehaviour {
	[SerializeField]
	private Vector3[] islandScale;
	[SerializeField]
	private GameObject islandIconPrefab;
	[SerializeField]
	private Transform islandParent;

	private Dictionary<int, GameObject> id2island = new Dictionary<int, GameObject>();

	/// <summary>
	/// Pool of deactivated icon objects. _ReleaseIsland pushes onto it and _GetIsland pops from it,
	/// so icons are reused across SetIslands calls.
	/// </summary>
	private Stack<GameObject> cacheIslands = new Stack<GameObject>();

	/// <summary>
	/// Maps slot index to icon object, with null marking a free slot. Its length equals that of the
	/// array last passed to SetIslands.
	/// </summary>
	private GameObject[] islandArray;
	private IslandGroup[] groups;

	/// <summary>
	/// Finds the groups once, including inactive children, and caches them. index must be within
	/// the length of that cached array.
	/// </summary>
	private IslandGroup _GetGroup(int index) {
		if(this.groups == null) {
			this.groups = this.transform.GetComponentsInChildren<IslandGroup>(true);
		}
		return this.groups[index];
	}

	public int PositionIndex;

	/// <summary>
	/// Set by Visit. Nothing in this class clears it, so only the first Visit starts a zoom.
	/// </summary>
	private bool processingVisit;

	[SerializeField]
	private float visitZoom = 3f;
	[SerializeField]
	private float visitZoomTime = 1f;

	public void Visit(FriendIslandIcon icon) {
		if(this.processingVisit == true) {
			return;
		}
		this.processingVisit = true;
		StartCoroutine(_ZoomRoutine(icon));
	}

	/// <summary>
	/// 島の位置とスケールを初期化します
	/// </summary>
	private void _ResetPositionAndScale() {
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
	}

	private IEnumerator _ZoomRoutine(FriendIslandIcon icon) {
		// 訪問先位置
		var offset = (icon.transform.localPosition + new Vector3(0, -40, 0)) * -visitZoom;

		// BGMフェードアウト
		EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(this.visitZoomTime,null);

		// 花火トレイルOFF
		DisableFireworkTrail();

		// Interpolates position and x/y scale from rest toward the target over visitZoomTime
		// seconds, keeping z scale at 1. The loop exits before p reaches 1, so the last frame
		// drawn is just short of the target.
		float t =0f;
		while(t < visitZoomTime) {
			float p = t/visitZoomTime;
			transform.localPosition = Vector3.Lerp(Vector3.zero, offset, p);
			var scale = Vector3.one * Mathf.Lerp(1f, visitZoom, p);
			scale.z = 1f;
			transform.localScale = scale;
			yield return null;
			t += Time.deltaTime;
		}

		// Runs only after the full zoom time has elapsed.
		FriendIslandController.MoveIsland(icon.userId.ToString(), icon.DetailInfo);
	}

	/// <summary>
	/// Lazily yields direct children that carry a FriendIslandIcon, including pooled inactive ones.
	/// </summary>
	private IEnumerable<FriendIslandIcon> _GetIslands() {
		foreach(Transform island in this.islandParent) {
			var icon = island.GetComponent<FriendIslandIcon>();
			if(icon != null) {
				yield return icon;
			}
		}
	}

	public void ShowIslandName(bool show) {
		foreach(var island in this._GetIslands()) {
			island.ShowName(show);
		}
	}

	public void DisableFireworkTrail() {
		foreach(var island in this._GetIslands()) {
			island.DisableFireworksTrail();
		}
	}

	/// <summary>
	/// Linear scan that skips empty slots and returns null when no icon has the id.
	/// </summary>
	public GameObject GetGameObjectFromUserId(int userId)
	{
		for (int i = 0; i < this.islandArray.Length; i++)
		{
			if (this.islandArray[i] == null)
				continue;
			var icon = this.islandArray[i].GetComponent<FriendIslandIcon>();
			if (icon.userId == userId)
				return icon.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Picks a random free slot and returns -1 when every slot is taken. The index is returned even
	/// if _SetIsland declines a null info or friendDetail.
	/// </summary>
	public int SetNewFriendIsland(FriendListInfoModel info, bool delay)
	{
		var	emptyIndex = new List<int>();
		for (int i = 0; i < islandArray.Length; i++)
		{
			if (islandArray[i] == null)
				emptyIndex.Add (i);
		}
		if (emptyIndex.Count == 0)
			return -1;
		var index = emptyIndex[UnityEngine.Random.Range (0, emptyIndex.Count)];
		_SetIsland (info, index, false, delay);
		return index;
	}

	private void _SetIsland(FriendListInfoModel info, int index, bool my, bool openAnimeDelay) {
		// Null info or detail, or an occupied slot, leaves islandArray unchanged.
		if(info == null || info.friendDetail == null) {
			return;
		}

		var userId = info.friendDetail.userId;

		if(this.islandArray[index] != null) {
			return;
		}

		var islandObj = _GetIsland();
		var island = islandObj.GetComponent<FriendIslandIcon>();

		int shopLevel = info.friendDetail.shopLv;
		int fieldLevel = info.friendDetail.extendFieldLv;
		// Size comes from islandScale indexed by extendFieldLv clamped to the table, so higher
		// levels use the last entry. For example, level 7 with 5 entries uses index 4.
		island.Setup(this, info, my,(Vector2)this.islandScale[Mathf.Clamp(fieldLevel, 0, this.islandScale.Length - 1)],false);

		var islandTransform = islandObj.transform;
		// 親を設定
		islandTransform.parent = islandParent;
		// 場所決め
		islandTransform.localPosition = (Vector3)this._GetGroup(PositionIndex).GetPosition(index);
		islandTransform.localScale = Vector3.one;
		// 名前表示
		island.ShowName(true);

		this.islandArray[index] = island.gameObject;

		// The player's own island starts in its reset state, while others play the open animation,
		// delayed if requested.
		if(my) {
			island.ResetOpenAnimation();
		} else {
			island.PlayOpenAnimation(openAnimeDelay);
		}

	}

	/// <summary>
	/// Slots are emptied first, then only active children are pooled, so icons already in the pool
	/// are not pushed twice.
	/// </summary>
	private void _ClearIslands() {
		if(this.islandArray != null) {
			for(int i = 0; i < islandArray.Length; i++) {
				islandArray[i] = null;
			}
		}
		foreach(Transform transform in islandParent) {
			if(transform.gameObject.activeSelf) {
				_ReleaseIsland(transform.gameObject);
			}
		}
	}

	private void _ReleaseIsland(GameObject island) {
		island.SetActive(false);
		this.cacheIslands.Push(island);
	}

	private GameObject _GetIsland() {
		if(this.cacheIslands.Count > 0) {
			var ret = this.cacheIslands.Pop();
			ret.SetActive(true);
			return ret;
		} else {
			return (GameObject)Instantiate(islandIconPrefab);
		}
	}

	/// <summary>
	/// Also undoes any zoom left by _ZoomRoutine.
	/// </summary>
	public void ClearIslands() {
		this._ResetPositionAndScale();
		this._ClearIslands();
	}

	/// <summary>
	/// myIslandIndex marks the player's own slot, which gets no open animation. Every other slot
	/// gets a delayed one, and the default -1 matches no slot.
	/// </summary>
	public void SetIslands(FriendListInfoModel[] islands, int myIslandIndex = -1) {
		if(islands == null) {
			return;
		}
		if(this.islandArray != null) {
			_ClearIslands();
		}
		this.islandArray = new GameObject[islands.Length];
		for(int i = 0; i < islands.Length; i++) {
			if(islands[i] == null) {
				continue;
			}
			var my = myIslandIndex == i;
			_SetIsland(islands[i], i, my, !my);
		}
	}

	public FriendIslandIcon GetMyIsland() {
		foreach(var island in this._GetIslands()) {
			// activeSelf is checked because pooled inactive icons stay under islandParent.
			if(island.gameObject.activeSelf && island.MyIsland) {
				return island;
			}
		}
		return null;
	}

}
