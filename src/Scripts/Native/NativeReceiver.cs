/*
 * Receives callbacks from the native side, each as a method taking a string. A push registration
 * id is posted to the server together with the session token and the native version code.
 * Achievement results are deserialized and forwarded to AchievementController, and sign-in results
 * are passed on to GameService without their payload being read.
 */
using UnityEngine;
using System.Collections.Generic;
using Nyanko;
using System;

/// <summary>
/// Nativeから送受信するクラス
/// </summary>
public class NativeReceiver : Singleton<NativeReceiver> {
	
    protected override void Initialize () {
    }

    //プッシュデバイスID格納
    public void setGCMRegistrationId( string RegistrationId ){
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// Without a main token, the registration id is dropped and nothing is sent.
		if(Singleton<CookieManager>.I.MainToken == null){ return; }
		string clientVer = null;

        clientVer = NetworkNative.getNativeVersionCode().ToString();

		parameters["mainToken"] = Singleton<CookieManager>.I.MainToken;
		parameters["clientVer"] = clientVer;
		parameters["deviceToken"] = RegistrationId;
		Singleton<HTTPRequest2>.I.RequestAPI<NotificationDeviceModel>( "/pushnotification/device/post", parameters, notification => {
            Debug.Log(string.Empty);
            Debug.Log("PUSH DEVICE Token was registered:" + RegistrationId);
		});
    }

    // 実績アップデート
    public void onAchievementUpdated(string resultJson) {
        Debug.Log("onAchievementUpdate. " + resultJson);
        // If no AchievementController exists, the result is parsed but discarded.
        AchievementResult result = Nyanko.JSONSerializer.Deserialize<AchievementResult>(resultJson);
        if (AchievementController.sInstance != null) {
            Debug.Log("Deserialized...");
            AchievementController.sInstance.OnReportAchievement(result.achievementId, result.statusCode, result.percent );
        }
    }

    //実績サイン失敗
    public void onSignInFailed(string resultJson) {
        Singleton<GameService>.I.OnSignInFailed();
    }
    //実績サイン成功
    public void onSignInSucceeded(string resultJson) {
        Singleton<GameService>.I.OnSignInSucceeded();
    }


    [Serializable]
    public class AchievementResult {
        public string achievementId;
        public int statusCode;
        public int percent;
    }
}
