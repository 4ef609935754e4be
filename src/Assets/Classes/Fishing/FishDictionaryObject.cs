/*
 * Awake registers the latest instance so the static Check can refresh the mark from anywhere;
 * Check returns early until then, and an empty record list hides the mark.
 */
using UnityEngine;
using System.Linq;

// 釣り場の魚図鑑: 未確認の魚や実績があればNewマークを出す
public class FishDictionaryObject : MonoBehaviour
{
	static FishDictionaryObject sInstance;

	[SerializeField] GameObject m_NewMark;

	void Awake()
	{
		sInstance = this;
	}

	void Start()
	{
		Check();
	}

	public static void Check()
	{
		if (sInstance == null)
		{
			return;
		}
		sInstance.m_NewMark.SetActive(FishingController.sInstance.m_FishRecordList.Values.Any(record =>
			record.isNew || record.achieve1_state is 1 or 2 || record.achieve2_state is 1 or 2 || record.achieve3_state is 1 or 2));
	}
}
