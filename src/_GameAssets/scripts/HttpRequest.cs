using System;
using Nyanko;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System.Text.RegularExpressions;

// 常に待機が必要なアセットアクセスのGrobal CoRoutine
[Serializable]
public class HTTPRequest
{
    /// <summary>
    /// Pause in seconds before each retry that follows a timeout or an unknown error.
    /// </summary>
    public const float m_RetryWait = 0.5f;
    public RequestStatus Status;
    public RequestType RequestFileType;
    public WWW www;
    public string error;
	/// <summary>
	/// Stall limit in seconds, not a limit on total time; the counter resets whenever progress
	/// changes.
	/// </summary>
	public float mTimeOut = 5f;
	public int mRetryCount = 30;
    public HTTPRequest()
    {
    }
	public void SetTimeOut(float timeout) {
		mTimeOut = timeout;
	}
	/// <summary>
	/// 通信をAbortする場合
	/// </summary>
	public void Abort() {
		www.Dispose();
	}
	/// <summary>
	/// Request処理です。
	/// </summary>
	/// <param name='URL'>
	/// 通信先URL
	/// </param>
	/// <param name='retryCount'>
	/// 通信失敗時の再挑戦数
	/// </param>
	/// <param name='postData'>
	/// POSTデータ
	/// </param>
	/// <param name='wwwProgressChanged'>
	/// 進行状態変更時の処理。
	/// </param>
	/// <param name='wwwResponce'>
	/// 成功した時の処理。
	/// </param>
	/// <param name='wwwJsonResponce'>
	/// 成功した時のJSON処理
	/// </param>
	/// <param name='wwwFailed'>
	/// 失敗した時の処理。
	/// </param>
    public IEnumerator Request<T>(string URL, int retryCount, object postData, WWWProgressChanged wwwProgressChanged, WWWResponce wwwResponce, WWWJSONResponce<T> wwwJsonResponce, WWWFailed wwwFailed) where T : new()
    {
        bool isCache = false;
        Status = RequestStatus.INIT;
        float time = 0f;
        float progress = 0f;
        // POST 処理
        WWWForm wwwForm;
        // Built once and reused by every attempt; null means the request is sent without a body.
        wwwForm = CreateRequestFormData(postData);
        // A failed attempt with retryCount above 0 loops back here, so retryCount 10 allows up to
        // 11 attempts; a failure at retryCount 0 ends with ERROR_TIMEOUTLIMIT.
        do
        {
            // 通信ステータスを通信開始としておきます
            Status = RequestStatus.CONNECTING;
            progress = 0f;
            time = 0f;
            Hashtable requestHeaders = new Hashtable();
            // Read again on each attempt, so a cookie set in between is picked up.
            requestHeaders.Add("Cookie", CookieManager.GetCookie());
            if (URL.Contains(".unity3d"))
            {
                // Asset bundle URLs wait for Unity's Caching system and never send postData.
                while (!Caching.ready)
                {
                    yield return null;
                }
                this.www = new WWW(URL, null, requestHeaders);
                this.RequestFileType = RequestType.ASSETBUNDLE;
            }
            else
            {
                if (URL.Contains(".jpg") || URL.Contains(".png"))
                {
					// A cached image is read from its local file URL and, after success, is not
					// written to the cache again.
					if(ImageCache.URLisCached(URL))
					{
						URL = ImageCache.URLToFileUrl(URL);
						isCache = true;
					}
                    this.RequestFileType = RequestType.IMAGE;
                }
                else
                {
                    this.RequestFileType = RequestType.GENERAL;
                }
                if (wwwForm == null)
                {
					this.www = new WWW(URL, null, requestHeaders);
                }
                else
                {
					this.www = new WWW(URL, wwwForm.data, requestHeaders);
                }
            }
            
			// ログ出力が有効なら出力します
            if (ResourceManager.IsLogEnable)
            {
                Debug.Log("URL:" + URL + " LEFT TRY:" + retryCount);
            }
            if (wwwProgressChanged != null)
            {
                wwwProgressChanged(0f);
            }
            // Polls once per frame until the download finishes, WWW reports an error, or the stall
            // check below sets TIMEOUT.
            while (!this.www.isDone && this.www.error == null && Status == RequestStatus.CONNECTING)
            {
                if (this.www.progress != progress)
                {
                    /*true::回線の状態が正常*/
                    time = 0f;
                    progress = this.www.progress;
                    // コールバック処理が設定されている場合は呼び出します
                    if (wwwProgressChanged != null)
                    {
                        wwwProgressChanged(progress);
                    }
                }
                else
                {
                    // Time accumulates only while progress is unchanged, e.g. with mTimeOut 5, a
                    // download stuck at 0.4 for just over 5 seconds times out.
                    time = time + Time.deltaTime;
                }
                if (this.mTimeOut < time)
                {
                    Status = RequestStatus.TIMEOUT;
                }
                yield return new WaitForEndOfFrame();
            }
            if (!string.IsNullOrEmpty(this.www.error) || Status == RequestStatus.TIMEOUT)
            {
                if (wwwProgressChanged != null)
                {
                    wwwProgressChanged(progress);
                }
                if (!string.IsNullOrEmpty(this.www.error))
                {
                    Debug.LogError(URL + " www request has got error. " + this.www.error);
                    // An error that still came with a loaded asset bundle is handed to wwwResponce
                    // as a result.
                    if (this.www.assetBundle != null)
                    {
                        wwwResponce(this.www, this.www.bytes);
                        yield break;
                    }
                }
				// エラー時の通知を行います
                string errorMessage = string.Empty;
                if (Status == RequestStatus.TIMEOUT)
                {
                    errorMessage = "timeout";
                    yield return new WaitForSeconds(m_RetryWait);
                }
                else 
				{
					// 404エラー等の致命的なのものは再接続を行わない風に設定
					if(this.www.error.Contains("404") || this.www.error.Contains("403") || this.www.error.Contains("500")) {
						// Error text containing 404, 403 or 500 calls wwwFailed, sets ERROR_FATAL
						// and ends with no retry.
						if( wwwFailed != null) {
							wwwFailed(this.www.error);
						}
						
						// エラー内容を記録
						this.error = this.www.error;
						
						// エラーを指定し通信の終了
						this.Status = RequestStatus.ERROR_FATAL;
						yield break;
					} else {
						errorMessage = this.www.error;
						Status = RequestStatus.ERROR_UNKNOWN;				
                    	yield return new WaitForSeconds(m_RetryWait);
					}
                }
                // The failed WWW is disposed before the request gives up or a new WWW is made on
                // the next attempt.
                this.www.Dispose();
                if (retryCount == 0)
                {
                    // Out of retries: the last error text, or "timeout", is reported, and error is
                    // recorded only when wwwFailed is set.
                    Status = RequestStatus.ERROR_TIMEOUTLIMIT;
                    if (wwwFailed != null)
                    {
                        // エラー内容を記録
                        this.error = errorMessage;
                        wwwFailed(errorMessage);
                    }
                    yield break;
                }
            }
            else
            {
                Status = RequestStatus.DONE;
                if (wwwProgressChanged != null)
                {
                    wwwProgressChanged(1f);
                }

				// cookie一致確認
                if (this.www.responseHeaders.ContainsKey("SET-COOKIE") && Singleton<CookieManager>.I.IsValidCookie(this.www.responseHeaders["SET-COOKIE"]))
                {
					// A Set-Cookie header replaces the stored cookie only if IsValidCookie accepts
					// its domain and expiry.
					CookieManager.SetCookie(this.www.responseHeaders["SET-COOKIE"]);
                }
				
                if (this.RequestFileType == RequestType.IMAGE && !isCache)
                {
					Debug.Log (this.www.bytes);
                	ImageCache.writeCache(URL, this.www.bytes, null);
                }
                // wwwResponce takes precedence; wwwJsonResponce runs only when wwwResponce is
                // null.
                if (wwwResponce != null)
                {
                    wwwResponce(this.www, this.www.bytes);
                    yield break;
                }
                else if (wwwJsonResponce != null)
                {
                    string responseString = Regex.Unescape(this.www.text);
                    // Escapes are undone before parsing. An empty JSON array gives default(T) for
                    // value types and new T() for reference types, whose default is null.
                    if (responseString == "[]")
                    {
                        wwwJsonResponce(this.www, (default(T) != null) ? default(T) : new T());
                    }
                    else
                    {
                        T data = JSONSerializer.Deserialize<T>(responseString);
                        wwwJsonResponce(this.www, data);
                    }
                    yield break;
                }
                yield break;
            }
        }
        while (0 < retryCount--);
    }
    public WWWForm CreateRequestFormData(object postData)
    {
        if (postData == null)
        {
            return null;
        }
        WWWForm wwwForm = new WWWForm();
        // Hashtable entries become form fields through ToString on key and value, and any other
        // object contributes each public field found by reflection; a null value makes ToString
        // throw.
        if (postData is Hashtable)
        {
            foreach (DictionaryEntry de in (Hashtable)postData)
            {
                string value = de.Value.ToString();
                wwwForm.AddField(de.Key.ToString(), value);
            }
        }
        else
        {
            FieldInfo[] fields = postData.GetType().GetFields();
            FieldInfo[] array = fields;
            for (int i = 0; i < array.Length; i++)
            {
                FieldInfo info = array[i];
                wwwForm.AddField(info.Name, info.GetValue(postData).ToString());
            }
        }
        return wwwForm;
    }
    public void ToDestroy()
    {
        // Disposes www and also clears it; Abort only disposes it.
        this.www.Dispose();
        this.www = null;
    }
    public float getProgerssValue()
    {
        // Only an in-flight, error-free download reports progress; a finished or failed one, or
        // one with www cleared, gives 0.
        if (this.www != null && this.www.isDone == false && this.www.error == null)
        {
            return this.www.progress;
        }
        return 0f;
    }
}
