/*
 * Sends API calls and returns parsed response models. RequestAPI builds an HTTPRequest with the
 * timeout and try count from the HTTP singleton and runs it as a coroutine on this object. A
 * parsed response, error or not, goes to onSuccess, and a transport failure goes to onFailed.
 * Server errors are only logged here, so callers check the model themselves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// APIを呼び出し、応答のJSONをモデルにして返す。HTTP/HTTPRequestを通して送る。
/// </summary>
public class HTTPRequest2 : Singleton<HTTPRequest2>
{
	protected override void Initialize()
	{
	}

	/// <summary>
	/// 招待用ディープリンクの前半 (LINEMatching.GetUserIdInSchemeが読む形)
	/// </summary>
	public static string GetURLScheme()
	{
		return LINEMatching.AppOpenURL + "?k=lt&v=";
	}

	/// <summary>
	/// 接続先の環境
	/// </summary>
	public HTTP_HOST GetEnv()
	{
		return Singleton<HTTP>.I.HttpHostType;
	}

	public void RequestAPI<T>(string apiName, Action<T> onSuccess, Action onFailed = null, WWWProgressChanged progressChanged = null, bool retry = true) where T : IErrorResponseModel, new()
	{
		// The full overload with no POST parameters.
		RequestAPI<T>(apiName, null, onSuccess, onFailed, progressChanged, retry);
	}

	/// <summary>
	/// APIを呼ぶ。サーバーの応答はエラーを含めてonSuccessに、通信の失敗はonFailedに渡す。retryがfalseなら失敗しても送り直さない。
	/// </summary>
	public void RequestAPI<T>(string apiName, Dictionary<string, string> postParams, Action<T> onSuccess, Action onFailed = null, WWWProgressChanged progressChanged = null, bool retry = true) where T : IErrorResponseModel, new()
	{
		HTTPRequest request = new HTTPRequest();
		request.SetTimeOut(Singleton<HTTP>.I.TimeOut);
		// Copies the parameters into the Hashtable the request takes; null stays null.
		Hashtable postData = (postParams == null) ? null : new Hashtable(postParams);
		// When retry is false, the try count passed is 0; otherwise it is HTTP's TryCount.
		StartCoroutine(request.Request<T>(HTTP.CreateURL(false, apiName), retry ? Singleton<HTTP>.I.TryCount : 0, postData, progressChanged, null, (WWW www, T model) => {
			// A server error still reaches onSuccess after this warning.
			if (model.IsError()) {
				Debug.LogWarning(apiName + " error " + model.GetErrorNumber());
			}
			if (onSuccess != null) {
				onSuccess(model);
			}
		}, (string error) => {
			Debug.LogWarning(apiName + " failed " + error);
			if (onFailed != null) {
				onFailed();
			}
		}));
	}
}
