/*
 * Runs the tutorials listed in one TutorialList asset, one at a time in list order. TutorialStart
 * reads the line's saved tutorial name and then quits, starts at the first entry, or resumes at
 * the saved entry and sub-state. _NextTutorial advances the index, saves progress and creates the
 * tutorial. It then either starts it through a coroutine that waits for news, boot, delay and
 * dialogs, or holds it until OnLevelUp finds it unlocked. Running past the last entry saves
 * "[Quit]" and destroys this component, which also creates UI and in-game arrows on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// チュートリアルラインです。
/// </summary>
public class TutorialLine : MonoBehaviour
{
	/// <summary>
	/// Saved as the line's current name once every entry has run, so TutorialStart ends the line at
	/// once.
	/// </summary>
	private const string QUIT_TUTORIAL = "[Quit]";
	
	[SerializeField]
	public TutorialList tutorialList;
	[SerializeField]
	public bool IsEnableInFriendIsland;
	[SerializeField]
	private GameObject uiArrowPrefab;
	[SerializeField]
	private GameObject gameArrowPrefab;
	private TutorialArrow uiArrow;
	private TutorialArrow gameArrow;
	
	private TutorialBase currentTutorial;
	private int currentTutorialIndex;
	//開始と終了処理を呼ぶ用
	private TutorialController controller;
	/// <summary>
	/// Shared by every line and restored to these defaults by ResetStaticValues.
	/// </summary>
	public static bool StopTutorial = false;
	public static bool StopTutorialByNews = true;
	public TutorialBase CurrentTutorial
	{
		get { return currentTutorial; }
	}

	public TutorialController Controller
	{
		get { return controller; }
	}
	
	/// <summary>
	/// Arrows are created on first use with this object as their default parent, and OnDestroy
	/// destroys them.
	/// </summary>
	public TutorialArrow GetUIArrow()
	{
		if (uiArrow == null)
		{
			uiArrow = TutorialArrow.Create(transform, uiArrowPrefab);
		}
		return uiArrow;
	}

	public TutorialArrow GetGameArrow()
	{
		if (gameArrow == null)
		{
			gameArrow = TutorialArrow.Create(transform, gameArrowPrefab);
		}
		return gameArrow;
	}
	
	public GameObject ActiveUIArrow(Vector3 pos, Quaternion rotate, Transform parent = null)
	{
		return GetUIArrow().Active(pos, rotate, parent);
	}

	public GameObject ActiveUIArrow(Vector3 pos, Transform parent = null)
	{
		return GetUIArrow().Active(pos, Quaternion.identity, parent);
	}
	
	public void DeactiveUIArrow()
	{
		GetUIArrow().Deactive();
	}

	public void ActiveGameArrow(Vector3 pos, Quaternion rotate, Transform parent = null)
	{
		GetGameArrow().Active(pos, rotate, parent);
	}

	public void ActiveGameArrow(Vector3 pos, Transform parent = null)
	{
		GetGameArrow().Active(pos, Quaternion.identity, parent);
	}

	public void DeactiveGameArrow()
	{
		GetGameArrow().Deactive();
	}

	/// <summary>
	/// ショップボタンの親に矢印をつけます。
	/// </summary>
	public Transform ActiveArrowOnShopButton()
	{
		// Uses the first shop badge: the arrow goes under the badge's parent at local offset
		// (-120, 120, -2), and that parent is returned.
		GameObject shopButton = UIController.sInstance.m_ShopBadges [0].badge.gameObject;
		GameObject arrow = ActiveUIArrow(
			new Vector3(-120, 120, -2),
			shopButton.transform.parent
		);
		TutorialArrowObject arrowObject = arrow.GetComponentInChildren<TutorialArrowObject>();
		if (arrowObject != null)
		{
			arrowObject.OnShopButton = true;
		}
		return shopButton.transform.parent;
	}

	/// <summary>
	/// フィールド上に矢印をつけます。
	/// </summary>
	public void ActiveArrowOnField(Vector3 position)
	{
		// Offset (0, 3, -5) from a world position; the overload below adds the same offset to
		// offset in the parent's local space.
		ActiveGameArrow(position + new Vector3(0, 3, -5));
	}

	public void ActiveArrowOnField(Transform parent, Vector3 offset)
	{
		ActiveGameArrow(new Vector3(0, 3, -5) + offset, parent);
	}

	/// <summary>
	/// 種類に対応するポップアップを返します。
	/// </summary>
	public GameObject _GetPopup(Tutorial.PopupType type)
	{
		switch (type)
		{
			case Tutorial.PopupType.HARVEST: return UIController.sInstance.m_HarvestPopUp;
			case Tutorial.PopupType.ANIMAL: return UIController.sInstance.m_AnimalPopUp;
			case Tutorial.PopupType.TREE: return UIController.sInstance.m_TreePopUp;
			case Tutorial.PopupType.AX: return UIController.sInstance.m_AXPopUp;
			case Tutorial.PopupType.PICKAXE: return UIController.sInstance.m_PickaxPopUp;
			case Tutorial.PopupType.FLOWERBED: return UIController.sInstance.m_FlowerBedPopUp;
            case Tutorial.PopupType.EXPLORER: return UIController.sInstance.m_ExplorerPopUp;
			default: return null;
		}
	}
	
	public Transform ActiveArrowOnPopupItem(Tutorial.PopupType type, string itemName)
	{
		// FACILITY items are found through TutorialUtility. Other types look for a child named
		// itemName in the popup from _GetPopup and return null if the popup or the child is
		// missing.
		if (type == Tutorial.PopupType.FACILITY)
		{
			Transform facilityItem = TutorialUtility.GetFacilityItem(itemName);
			ActiveUIArrow(Vector3.up * 110.0f, facilityItem);
			return facilityItem;
		}
		return _ActiveArrowOnPopupItem(_GetPopup(type), itemName);
	}

	public void ActiveArrowOnFacilityPopupCookButton()
	{
		ProcessingFacilityUI2 ui = UIController.sInstance.m_FacilityPopUp.GetComponent<ProcessingFacilityUI2>();
		// Assumes the facility popup has a ProcessingFacilityUI2 whose first info entry holds a
		// CookButton child.
		var cookButton = ui.m_Infos[0].m_GoodsInfromation.transform.FindChild("CookButton");
		ActiveUIArrow(Vector3.up * 110.0f, cookButton);
	}
	
	private Transform _ActiveArrowOnPopupItem(GameObject popup, string itemName)
	{
		if (popup == null) return null;
		Transform t = popup.transform.Find(itemName);
		if (t == null) return null;
		
		ActiveUIArrow(new Vector3(0, 100, -5), t);
		return t;
	}


	
	public void ActiveArrowOnAssistButtonDecide()
	{
		//ProcessingFacilityPopUpTutorialで使われているので、nullチェックをいれておきます。
		if (UIController.sInstance == null) return;
		Transform decideButton = UIController.sInstance.m_ObjectMoveAssistButtons.m_DecideButton.transform;
		// Turned 180 degrees about z and placed 100 units below the button in the button's local
		// space.
		ActiveUIArrow(new Vector3(0, -100, -0.5f), Quaternion.Euler(0, 0, 180), decideButton);
	}
	
	public TutorialArrow InstantiateUIArrow(Transform defaultParent)
	{
		return TutorialArrow.Create(defaultParent, uiArrowPrefab);
	}

	#region プログラム
	static Type _GetTutorialType(string name)
	{
		Type type = UnityEngine.Types.GetType("Tutorial_" + name, "Assembly-CSharp");
		return type;
	}
	
	/// <summary>
	/// The quit path returns true and a fresh start returns false. The resume path returns true
	/// only if an entry checked before the match (every entry if none matches) has AkindoShopOpen
	/// of 0 or more.
	/// </summary>
	public bool TutorialStart(TutorialController controller)
	{
		this.controller = controller;
		TutorialList.InnerClass[] tutorialList = this.tutorialList.Param;
		//チュートリアルが保存されていない
		string currentTutorialName = TutorialSaveManager.GetCurrentTutorialName(this.GetLineName());
		
		//各チュートリアルインスタンスを生成して、初期化してから、始める
		if (currentTutorialName == QUIT_TUTORIAL)
		{
			currentTutorialIndex = tutorialList.Length;
			_Quit();
			return true;
		}
		else if (string.IsNullOrEmpty(currentTutorialName))
		{
			_StartFirstTutorial();
		}		
		else
		{
			bool isAkindoTutorial = false;
			
			int currentTutorialSubState = 0;
			currentTutorialIndex = -1;
			for (int i = 0; i < tutorialList.Length; i++)
			{
				TutorialList.InnerClass param = tutorialList[i];
				isAkindoTutorial |= param.AkindoShopOpen >= 0;
				
				if (param.Name == currentTutorialName)
				{
					// Set one before the match because _NextTutorial increments it first; a match
					// at 2 sets 1 and resumes entry 2. With no match the index stays -1, so the
					// line restarts from entry 0 at sub-state 0.
					currentTutorialIndex = i - 1; //cause nexttutorial calling
					currentTutorialSubState = TutorialSaveManager.GetCurrentTutorialSubState(GetLineName());
					break;
				}
			}
			_NextTutorial(currentTutorialSubState);

			return isAkindoTutorial;
		}
		return false;
	}
	
	private IEnumerator DebugStartTutorial(TutorialBase tutorial)
	{
		currentTutorial = tutorial;
		currentTutorial.Initialize(this);
		yield return new WaitForSeconds(1);
		currentTutorial.Setup(0);
	}
	
	private void _StartFirstTutorial()
	{
		currentTutorialIndex = -1;
		_NextTutorial(0);
	}
	
	/// <summary>
	/// Clears the current tutorial and moves to the next entry at sub-state 0.
	/// </summary>
	public void CompleteTutorial(TutorialBase tutorial)
	{
		currentTutorial = null;
		_NextTutorial(0);
	}
	
	private void _Quit()
	{
		// The component is removed after 0.2 seconds; OnDestroy then unregisters the line and
		// destroys any arrows.
		Destroy(this, 0.2f);
	}

	void OnDestroy()
	{
		TutorialController.QuitTutorialLine(this);

		if (uiArrow != null)
		{
			Destroy(uiArrow.arrow);
		}
		if (gameArrow != null)
		{
			Destroy(gameArrow.arrow);
		}
	}

	private void _NextTutorial(int progress)
	{
		TutorialList.InnerClass[] tutorialList = this.tutorialList.Param;
		//NextTutorialが呼ばれて、次のチュートリアルがない場合は、終了
		if (currentTutorialIndex + 1 >= tutorialList.Length)
		{
			TutorialSaveManager.SetCurrentTutorialName(GetLineName(), QUIT_TUTORIAL);
			_Quit();
			return;
		}

		// チュートリアルの実行
		currentTutorialIndex++;
		TutorialList.InnerClass param = tutorialList[currentTutorialIndex];
		// The saved sub-state goes back to 0 even when resuming; the restored value reaches the
		// tutorial only as the progress argument to Setup.
		TutorialSaveManager.SetCurrentTutorialSubState(GetLineName(), 0);
		TutorialSaveManager.SetCurrentTutorialName(GetLineName(), param.Name);
		currentTutorial = TutorialBase.CreateFromParam(param);
		currentTutorial.transform.parent = transform;
		currentTutorial.Initialize(this);
		// If the player or shop level is below the entry's unlock levels, the tutorial is created
		// but held in WAITING_LVUP until OnLevelUp.
		if (_Unlocked())
		{
			print("param GetLineName " +GetLineName());
			print("param.Name " +"[" + param.Name +"]");
			TutorialController.sInstance.UpdateResource(param.Name);
			_StartTutorial(progress);
		}
		else
		{
			currentTutorial.CurrentState = TutorialBase.State.WAITING_LVUP;
		}
	}
	
	private bool _Unlocked()
	{
		// Both checks must pass. For example, UnlockLevel 5 against level 4 stays locked whatever
		// the shop level is.
		return (currentTutorial.UnlockLevel <= PlayerController.GetDummyLevel()
		        && currentTutorial.UnlockShopLevel <= ShopLevelController.GetDummyShopLevel());
	}
	private void _StartTutorial(int progress)
	{
		StartCoroutine(_StartTutorialInternal(progress));
	}

	public static void ResetStaticValues()
	{
		StopTutorial = false;
		StopTutorialByNews = true;
	}
	
	private IEnumerator _StartTutorialInternal(int progress)
	{
		// 友達の島以外では、ニュースによる停止中は待機
		while (StopTutorialByNews && FriendIslandController.In() == false)
		{
			yield return null;
		}
		
		// Time counts only after boot has finished; past 5 seconds StopTutorial is forced off so
		// the wait can end.
		float abortCount = 0;
		// unactiveな状態で待機
		while (StopTutorial || !BootController.QuitBootScene)
		{
			if (BootController.QuitBootScene)
			{
				abortCount += Time.deltaTime;
			}
			if (abortCount > 5f)
			{
				StopTutorial = false;
			}
			yield return null;
		}
		
		// 特定のチュートリアルは遅延することがある
		if (currentTutorial.Delay > 0)
		{
			yield return new WaitForSeconds(currentTutorial.Delay);
		}
		
		// These two tutorials skip the wait for dialogs.
		if (currentTutorial.Name == "VisitFriendIsland" ||
			currentTutorial.Name == "SuggestDecoration")
		{
		}
		else
		{
			// ダイアログが表示されていない状態が続くまで待機
			float unvisible = 0;
			float limit     = 0.3f;
			// Needs 0.3 seconds in a row with no dialog shown; any dialog resets the count to
			// zero.
			while(unvisible < limit)
			{
				if(Singleton<DialogManager>.I.IsShowingDialog())
				{
					unvisible = 0;
				}
				else
				{
					unvisible += Time.deltaTime;
				}
				yield return new WaitForSeconds(0);
			}
		}

		currentTutorial.Setup(progress);
	}
	#endregion
	
	#region 公開メソッド
	public string GetLineName()
	{
		// The asset's name is also the key under which this line's progress is saved.
		return tutorialList.name;
	}
	public bool IsTutorialEnd(string tutorialName)
	{
		if (IsEnded())
		{
			return true;
		}
		
		TutorialList.InnerClass[] tutorialList = this.tutorialList.Param;
		// Returns false if the name is the current entry or any later one; earlier names, or names
		// not in the list, count as ended.
		if (tutorialList[currentTutorialIndex].Name == tutorialName)
			return false;
		
		for (int i = currentTutorialIndex + 1; i < tutorialList.Length; i++)
		{
			TutorialList.InnerClass param = tutorialList[i];
			if (param.Name == tutorialName)
				return false;
		}
		
		return true;
	}
	public bool IsEnded()
	{
		// True only once the last entry has completed and cleared currentTutorial; while the last
		// entry is still running this is false.
		return currentTutorialIndex + 1 >= tutorialList.Param.Length
			&& currentTutorial == null;
	}
	
	public void OnLevelUp()
	{
		// Only a tutorial held in WAITING_LVUP whose levels are now met is started, and it starts
		// at sub-state 0.
		if (currentTutorial == null) return;
		if (currentTutorial.CurrentState != TutorialBase.State.WAITING_LVUP)
		{
			return;
		}
		if (!_Unlocked())
		{
			return;
		}
		
		currentTutorial.CurrentState = TutorialBase.State.INITIALIZED;
		Debug.Log("Error currentTutorial.Name " + currentTutorial.Name);
		_StartTutorial(0);
	}
	#endregion
}
