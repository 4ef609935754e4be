/*
 * Runs the explorer tutorial: cave repair, digging with a granted scoop, buying a jewelry studio
 * and crafting a scoop. Static flags are set by the static On* hooks from gameplay code and are
 * only ever set to true here; Update polls them for the current Progress, which follows StateList
 * order, and advances. Many later steps save progress and call OnFinishExploring, so a session
 * resumed past exploring still reports exploring as done. Each jewelry or scoop step also advances
 * when the item already exists or when a skip was signalled.
 */
using UnityEngine;

public class Tutorial_LetsExplorer : TutorialBase2<Tutorial_LetsExplorer>
{
	public enum StateList
	{
		WAIT_UNLOCK_EXPLORER,
		AKINDOSPEECH34,
		WAIT_TAP_BROKEN_EXPLORER_CAVE,
		WAIT_REPAIR_BROKEN_EXPLORER_CAVE,
		AKINDOSPEECH35,
		ADD_ITEM_SCOOP,
		WAIT_TAP_EXPLORER_CAVE,
		WAIT_TAP_USE_SCOOP,
		FINISH_EXPLORING,
		WAIT_TAP_SANDBAG,
		AKINDOSPEECH36,
		SHOP0,
		WAIT_PURCHASE,
		CLOSE_JEWELRYSTUDIO,
		SPEECH34,
		SPEECH35,
		ADD_ITEM_TIMBER,
		WAIT_TAP_SCOOPFACTORY,
		WAIT_TAP_CREATE_SCOOP
	}

	/// <summary>
	/// Being static, these flags are shared by every instance of this tutorial.
	/// </summary>
	private static bool HasTappedBrokenExplorerCave = false;

	private static bool HasTappedExplorerCave;

	private static bool HasTappedUseScoop;

	private static bool HasFinishedExploring;

	private static bool HasTappedSandbag;

	private static bool HasClosedJewelryStudio;

	private static bool HasTappedScoopFactory;

	private static bool HasTappedCreateScoop;

	/// <summary>
	/// Set by OnTutorialSkip; lets the tap-waiting steps advance without the player's action.
	/// </summary>
	private static bool IsTutorialSkip;

	public void WAIT_UNLOCK_EXPLORER()
	{
	}

	public void AKINDOSPEECH34()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 34);
	}

	public void WAIT_TAP_BROKEN_EXPLORER_CAVE()
	{
		SaveProgress();
		Transform transform = GameObject.Find("Game").transform.FindChild("ExplorerLocater/BrokenCave");
		// Centres the camera on the broken cave and points an arrow 3 units above it; Update
		// advances on the tap.
		GameCamera.Move(transform.position);
		Vector3 position = new Vector3(0f, 3f, -1f);
		line.ActiveGameArrow(position, transform);
	}

	public void WAIT_REPAIR_BROKEN_EXPLORER_CAVE()
	{
		SaveProgress();
	}

	public void AKINDOSPEECH35()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 35);
	}

	public void ADD_ITEM_SCOOP()
	{
		// Grants the one scoop that WAIT_TAP_USE_SCOOP asks the player to use, then moves straight
		// on.
		PlayerController.AddItemCount(ItemList.EXPLORERSCOOP, 1);
		NextTutorial(0f);
	}

	public void WAIT_TAP_EXPLORER_CAVE()
	{
		SaveProgress();
		Transform transform = GameObject.Find("Game").transform.FindChild("ExplorerLocater/ExplorerCave");
		GameCamera.Move(transform.position);
		Vector3 position = new Vector3(0f, 3f, -1f);
		line.ActiveGameArrow(position, transform);
	}

	public void WAIT_TAP_USE_SCOOP()
	{
		SaveProgress();
		// The UI arrow sits 110 units above the scoop slot in the explorer popup.
		Vector3 position = new Vector3(0f, 110f, -5f);
		line.ActiveUIArrow(position, GameObject.Find("UI").transform.FindChild("ExplorerPopUp/EXPLORERSCOOP"));
	}

	public void FINISH_EXPLORING()
	{
		SaveProgress();
	}

	public void WAIT_TAP_SANDBAG()
	{
		SaveProgress();
		Transform transform = GameObject.Find("Game").transform.FindChild("ExplorerLocater/ExplorerCave/cave/box/SandbagParent");
		GameCamera.Move(transform.position);
		Vector3 position = new Vector3(0f, 3f, -1f);
		line.ActiveGameArrow(position, transform);
	}

	public void AKINDOSPEECH36()
	{
		// Skips the speech if the studio was already closed or any jewelry is owned, so resuming
		// after the purchase does not repeat it; SHOP0 and WAIT_PURCHASE use the same check.
		if (HasClosedJewelryStudio)
		{
			NextTutorial(0f);
		}
		else if (IsExistJewelryItem())
		{
			NextTutorial(0f);
		}
		else
		{
			SaveProgress();
			OnFinishExploring();
			Speech(Tutorial.SpeechCatType.AKINDO, 36);
		}
	}

	public void SHOP0()
	{
		if (HasClosedJewelryStudio)
		{
			NextTutorial(0f);
		}
		else if (IsExistJewelryItem())
		{
			NextTutorial(0f);
		}
		else
		{
			SaveProgress();
			OnFinishExploring();
			SetArrowOnShopButtonAndWait(ShopType.BUILDING);
		}
	}

	public void WAIT_PURCHASE()
	{
		Debug.LogError("WAIT_PURCHASE");
		if (HasClosedJewelryStudio)
		{
			NextTutorial(0f);
		}
		else if (IsExistJewelryItem())
		{
			NextTutorial(0f);
		}
		else
		{
			SaveProgress();
			OnFinishExploring();
			WaitPurchaseObjectIfEndForceDisposition("JEWELRYSTUDIO");
		}
	}

	public void CLOSE_JEWELRYSTUDIO()
	{
		Debug.LogError("CLOSE_JEWELRYSTUDIO");
		SaveProgress();
		OnFinishExploring();
	}

	public void SPEECH34()
	{
		Debug.LogError("SPEECH34");
		SaveProgress();
		OnFinishExploring();
		Speech(Tutorial.SpeechCatType.CAT, 34);
	}

	public void SPEECH35()
	{
		Debug.LogError("SPEECH35");
		SaveProgress();
		OnFinishExploring();
		Speech(Tutorial.SpeechCatType.CAT, 35);
	}

	public void ADD_ITEM_TIMBER()
	{
		Debug.LogError("ADD_ITEM_TIMBER");
		// Two timbers are granted, the same amount OnTutorialSkipFromServer grants when the
		// tutorial is skipped.
		PlayerController.AddItemCount(ItemList.EXPLORERTIMBER, 2);
		NextTutorial(0f);
	}

	public void WAIT_TAP_SCOOPFACTORY()
	{
		Debug.LogError("WAIT_TAP_SCOOPFACTORY");
		SaveProgress();
		OnFinishExploring();
		Transform transform = GameObject.Find("Game").transform.FindChild("ExplorerLocater/ExplorerCave/SCOOPFACTORY");
		GameCamera.Move(transform.position);
		Vector3 position = new Vector3(0f, 3f, -1f);
		line.ActiveGameArrow(position, transform);
	}

	public void WAIT_TAP_CREATE_SCOOP()
	{
		Debug.LogError("WAIT_TAP_CREATE_SCOOP");
		SaveProgress();
		OnFinishExploring();
		// Points at the facility popup's Button_0 and waits; Update checks HasTappedCreateScoop
		// for this state.
		ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.FACILITY, "Button_0");
	}

	protected override void Update()
	{
		base.Update();
		switch (Progress)
		{
		// WAIT_UNLOCK_EXPLORER has no action of its own; it advances on the first Update.
		case 0:
			NextTutorial(0f);
			break;
		case 2:
			if (HasTappedBrokenExplorerCave)
			{
				NextTutorial(0f);
			}
			else if (IsTutorialSkip)
			{
				NextTutorial(0f);
			}
			break;
		case 3:
			// The repair step ends when the explorer area reports it has been extended.
			if (ExplorerController.sInstance.HasExtended())
			{
				NextTutorial(0f);
			}
			break;
		case 6:
			if (HasTappedExplorerCave)
			{
				NextTutorial(0f);
			}
			else if (IsTutorialSkip)
			{
				NextTutorial(0f);
			}
			break;
		case 7:
			if (HasTappedUseScoop)
			{
				NextTutorial(0f);
			}
			break;
		case 8:
			if (HasFinishedExploring)
			{
				NextTutorial(0f);
			}
			else if (IsTutorialSkip)
			{
				NextTutorial(0f);
			}
			break;
		case 9:
			if (HasTappedSandbag)
			{
				NextTutorial(0f);
			}
			else if (IsTutorialSkip)
			{
				NextTutorial(0f);
			}
			break;
		// Closing the studio, owning jewelry or skipping each end the CLOSE_JEWELRYSTUDIO step.
		case 13:
			if (HasClosedJewelryStudio)
			{
				NextTutorial(0f);
			}
			else if (IsExistJewelryItem())
			{
				NextTutorial(0f);
			}
			else if (IsTutorialSkip)
			{
				NextTutorial(0f);
			}
			break;
		// The scoop steps also end once a crafted scoop exists, so a player who already made one
		// is not held here.
		case 17:
			if (HasTappedScoopFactory)
			{
				NextTutorial(0f);
			}
			else if (IsExistExplorerTool())
			{
				NextTutorial(0f);
			}
			else if (IsTutorialSkip)
			{
				NextTutorial(0f);
			}
			break;
		case 18:
			if (HasTappedCreateScoop)
			{
				NextTutorial(0f);
			}
			else if (IsExistExplorerTool())
			{
				NextTutorial(0f);
			}
			else if (IsTutorialSkip)
			{
				NextTutorial(0f);
			}
			break;
		}
	}

	public static void OnTapBrokenExplorerCave()
	{
		HasTappedBrokenExplorerCave = true;
	}

	public static void OnTapExplorerCave()
	{
		HasTappedExplorerCave = true;
	}

	public static void OnTapUseScoop()
	{
		HasTappedUseScoop = true;
	}

	public static void OnFinishExploring()
	{
		HasFinishedExploring = true;
	}

	public static void OnTapSandbag()
	{
		HasTappedSandbag = true;
	}

	public static void OnColseJewelryStudio()
	{
		HasClosedJewelryStudio = true;
	}

	public static void OnTapScoopFactory()
	{
		HasTappedScoopFactory = true;
	}

	public static void OnTapCreateScoop()
	{
		HasTappedCreateScoop = true;
	}

	public static void OnTutorialSkip()
	{
		IsTutorialSkip = true;
	}

	public override void OnTutorialSkipFromServer()
	{
		// Hands over the scoop and two timbers that the skipped states would have granted.
		base.OnTutorialSkipFromServer();
		PlayerController.AddItemCount(ItemList.EXPLORERSCOOP, 1);
		PlayerController.AddItemCount(ItemList.EXPLORERTIMBER, 2);
	}

	public static bool IsFinishExploring()
	{
		return HasFinishedExploring;
	}

	public static bool IsOnCloseJewelryStudioUI()
	{
		return HasClosedJewelryStudio;
	}

	public static bool IsTapScoopFactory()
	{
		return HasTappedScoopFactory;
	}

	/// <summary>
	/// True when any of the four jewelry items has a count above zero.
	/// </summary>
	public static bool IsExistJewelryItem()
	{
		if (PlayerController.GetItemCount(ItemList.EXPLORERBROOCH) > 0)
		{
			return true;
		}
		if (PlayerController.GetItemCount(ItemList.EXPLORERNECKLACE) > 0)
		{
			return true;
		}
		if (PlayerController.GetItemCount(ItemList.EXPLORERSILVERRING) > 0)
		{
			return true;
		}
		if (PlayerController.GetItemCount(ItemList.EXPLORERGOLDRING) > 0)
		{
			return true;
		}
		return false;
	}

	public static bool IsExistExplorerTool()
	{
		// More than one scoop is needed because ADD_ITEM_SCOOP grants one: with a count of 1 the
		// check fails, with 2 it passes; any good or best scoop also counts.
		if (PlayerController.GetItemCount(ItemList.EXPLORERSCOOP) > 1)
		{
			return true;
		}
		if (PlayerController.GetItemCount(ItemList.EXPLORERSCOOPGOOD) > 0)
		{
			return true;
		}
		if (PlayerController.GetItemCount(ItemList.EXPLORERSCOOPBEST) > 0)
		{
			return true;
		}
		return false;
	}
}
