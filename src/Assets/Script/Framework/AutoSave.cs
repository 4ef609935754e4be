/*
 * Folds any number of save requests within a frame into one SaveDataManager.Save on the next
 * frame; the first request creates a host object kept across scene loads.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// セーブ要求を次のフレームでの一度のセーブにまとめる。
/// </summary>
public class AutoSave : MonoBehaviour
{
	private static AutoSave sInstance;

	private bool m_SaveRequested = false;

	public static void SaveWhenNextFrame()
	{
		if (sInstance == null) {
			GameObject obj = new GameObject("AutoSave");
			DontDestroyOnLoad(obj);
			sInstance = obj.AddComponent<AutoSave>();
		}
		if (!sInstance.m_SaveRequested) {
			sInstance.m_SaveRequested = true;
			sInstance.StartCoroutine(sInstance._SaveNextFrame());
		}
	}

	private IEnumerator _SaveNextFrame()
	{
		yield return null;
		m_SaveRequested = false;
		SaveDataManager.Save();
	}
}
