/*
 * Reports tutorial start and end events to the server, with param 0 for a start and 1 for an end.
 * The two waiting tutorials named in _IsTutorialEnabled are never reported.
 */
using UnityEngine;

public class TutorialLog : MonoBehaviour {
	[System.Serializable]
	private struct DATA
	{
		public string name;
		public int param;
		public string date;
		
		public DATA(string name, int param, string date)
		{
			this.name = name;
			this.param = param;
			this.date = date;
		}
	}

	private static bool _IsTutorialEnabled(string name)
	{
		return (name != "WaitAkindoShopOpen" && name != "WaitShopOpen");
	}
	
	public static void StartTutorial(string name) {
		if (!_IsTutorialEnabled(name))
		{
			return;
		}

		DATA data = new DATA(name, 0, LogController.GetUnixTime());
		_SendData(data);
	}

	public static void EndTutorial(string name) {
		if (!_IsTutorialEnabled(name))
		{
			return;
		}

		DATA data = new DATA(name, 1, LogController.GetUnixTime());
		_SendData(data);
	}
	private static void _SendData(DATA data) {
		// The single entry is wrapped in brackets so the posted body is a JSON array.
		string logDataJson = "[" + LogController.GenerateLogDataJson(6, data.param, 0, data.name, null) + "]";
		
		//データをサーバにPOSTする		
		WebRequest.sInstance.sendLogData(logDataJson);
	}
}
