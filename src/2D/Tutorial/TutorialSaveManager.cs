/*
 * Holds tutorial progress in one static TutorialModel: flags for the cat farewell and for shop
 * opening, plus a name and sub-state for each tutorial line key. Every setter returns without
 * change while on a friend's island, and GetSaveData returns null there. The getters first move
 * any matching PlayerPrefs value into the model and delete that key. After that the PlayerPrefs
 * value is gone and only the model is read.
 */
using UnityEngine;

public class TutorialSaveManager
{
	private static TutorialModel saveData = new TutorialModel();

    public static TutorialModel GetSaveData( ) 
	{
		// 友達の島では返さない
		if(FriendIslandController.In() == true) return null;

		return saveData;
	}
	
	public static void SetSaveData(TutorialModel saveData_)
	{
		// Not saved while on a friend's island.
		if(FriendIslandController.In() == true) return;

		saveData = saveData_;
	}
	
	public static void SetCatByebye()
	{
		if(FriendIslandController.In() == true) return;
		saveData.catByeBye = true;
	}

	public static bool GetCatByebye()
	{
		string key = "Tutorial_CatByebye";
		if (PlayerPrefs.HasKey(key))
		{
			saveData.catByeBye = (PlayerPrefs.GetInt(key, 0) != 0);
			PlayerPrefs.DeleteKey(key);
		}
		return saveData.catByeBye;
	}
	
	public static void SetShopOpenData()
	{
		if(FriendIslandController.In() == true) return;
		saveData.orderShopOpened = true;
	}
	
	public static bool GetShopOpenData()
	{
		// The key includes the save version, so a value stored under another version is not picked
		// up.
		string key = "ShopOpenData" + Property.SaveVersion();
		if (PlayerPrefs.HasKey(key))
		{
			saveData.orderShopOpened = (PlayerPrefs.GetInt(key, 0) != 0);
			PlayerPrefs.DeleteKey(key);
		}
		return saveData.orderShopOpened;
	}

	public static string GetCurrentTutorialName(string key)
	{
		_LoadProgressFromPlayerPrefs(key);
		
		TutorialModel.Progress progress;
		if (!saveData.progress.TryGetValue(key, out progress))
		{
			return null;
		}
		return progress.name;
	}
	public static void SetCurrentTutorialName(string key, string name)
    {
        // Not saved while on a friend's island.
		if(FriendIslandController.In() == true) return;

		TutorialModel.Progress progress;
		if (!saveData.progress.TryGetValue(key, out progress))
		{
			progress = new TutorialModel.Progress();
			// A new entry gets sub-state -1, the same value GetCurrentTutorialSubState returns for
			// a key with no entry.
			progress.subState = -1;
			saveData.progress.Add(key, progress);
		}
		progress.name = name;
	}

	private static void _LoadProgressFromPlayerPrefs(string key)
	{
		string currentTutorialNameKey = _GetCurrentTutorialNameKey(key);
		if (!PlayerPrefs.HasKey(currentTutorialNameKey))
		{
			return;
		}
		
		string name = PlayerPrefs.GetString(currentTutorialNameKey);
		PlayerPrefs.DeleteKey(currentTutorialNameKey);
		
		string key2 = _GetCurrentTutorialSubStateKey(key);
		// If no sub-state was stored, the moved entry gets -1.
		int subState = -1;
		if (PlayerPrefs.HasKey(key2))
		{
			subState = PlayerPrefs.GetInt(key2);
			PlayerPrefs.DeleteKey(key2);
		}

		TutorialModel.Progress progress = new TutorialModel.Progress();
		progress.name = name;
		progress.subState = subState;
		// This runs at most once per stored name key, since that key is deleted above.
		saveData.progress.Add(key, progress);
	}

	public static int GetCurrentTutorialSubState(string key)
	{
		_LoadProgressFromPlayerPrefs(key);
	
		TutorialModel.Progress progress;
		if (!saveData.progress.TryGetValue(key, out progress))
		{
			return -1;
		}
		return progress.subState;
	}

	public static void SetCurrentTutorialSubState(string key, int subState)
    {
        // Not saved while on a friend's island.
		if(FriendIslandController.In() == true) return;

		TutorialModel.Progress progress;
		if (!saveData.progress.TryGetValue(key, out progress))
		{
			progress = new TutorialModel.Progress();
			progress.name = null;
			saveData.progress.Add(key, progress);
		}
		progress.subState = subState;
	}
	
	private static string _GetCurrentTutorialNameKey(string key)
	{
		// The two key formats differ: the sub-state key has an underscore before the save version.
		// For example, key "A" with version "2" gives CurrentTutorial_A2 and TutorialSubState_A_2.
		return "CurrentTutorial_" + key + Property.SaveVersion();
	}
	
	private static string _GetCurrentTutorialSubStateKey(string name)
	{
		return "TutorialSubState_" + name + "_" + Property.SaveVersion();
	}
}
