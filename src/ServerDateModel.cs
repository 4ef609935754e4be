/*
 * Estimates the current server Unix time as the constructor's server time plus the whole seconds
 * of device UTC time since the last Updated call. Until Updated runs, CurrentUnixTime logs an
 * error and returns int.MinValue. For example, a server time of 1000 and 30.7 device seconds later
 * gives 1030.
 */
using System;
using UnityEngine;

[Serializable]
public class ServerDateModel {

	int serverUnixTime = int.MaxValue;
	DateTime lastUpdatedDeviceDateTime = DateTime.MinValue;


	public ServerDateModel(int serverUnixTime) {
		this.serverUnixTime = serverUnixTime;
	}

	/// <summary>
	/// デバイス時刻を基準に差分時間計算を行うのでサーバ通信後は必ず呼んでください。
	/// </summary>
	public void Updated() {
		lastUpdatedDeviceDateTime = GetCurrentDeviceTime();
	}
		
	/// <summary>
	/// 現在のサーバUnix時間を返す (端末の時刻設定がめちゃくちゃになると差は大きく広がる)
	/// </summary>
	/// <returns>現在のサーバUnix時間</returns>
	public int CurrentUnixTime() {

		if (lastUpdatedDeviceDateTime.Equals(DateTime.MinValue)) {
			Debug.LogError("[ServerDateModel] please call Updated() before.");
			return int.MinValue;
		}

		var deviceTimeDiff = GetCurrentDeviceTime() - lastUpdatedDeviceDateTime;
		return serverUnixTime + (int)(deviceTimeDiff.TotalSeconds);
	}

	public int ElapsedSeconds(int basisUnixTime) {
		return CurrentUnixTime() - basisUnixTime;
	}

	private DateTime GetCurrentDeviceTime() {
		return DateTime.Now.ToUniversalTime();
	}
}
