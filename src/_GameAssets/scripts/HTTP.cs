/*
 * Builds URLs for API calls, pages, asset bundles, streamed files and images from the host
 * selected by HttpHostType, and runs HTTP requests as coroutines on the singleton instance. Static
 * entry points forward to that instance, which creates an HTTPRequest, sets its timeout, starts
 * its Request coroutine and tracks it in RequestList; CheckNodeStatus prunes that list every
 * frame. Asset bundle loads go through CheckMultiRequestStatus instead, which waits for the single
 * node to settle and reports the result along with the LoadCommand. Start must run before any URL
 * builder, because HostName and AssetHostName stay empty until it copies them from the host
 * tables.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;

public class HTTP : Singleton<HTTP> {
    /// <summary>
    /// Its integer value indexes both host tables in Start, so each enum value must stay below
    /// their nine entries; a larger value throws IndexOutOfRangeException.
    /// </summary>
    public HTTP_HOST HttpHostType;
    // ホスト名
    private string[] m_HostList = new string[] {"localhost:8110", "test.game.example", "stg.game.example", "game.example", "stg.game.example", "a.game.example", "rc.game.example", "rc2.game.example", "stg2.game.example"};
    // AssetServer
	private string[] m_AssetHostList = new string[] {"localhost:8110", "test.game.example", "stg.game.example", "i.game.example", "stg.game.example", "i.game.example", "rc.game.example", "rc2.game.example", "stg2.game.example"};
    /// <summary>
    /// Each key is a regular expression tested against an asset name, and the first matching key
    /// picks the subdirectory. ".param" has an unescaped dot, so any character followed by "param"
    /// matches.
    /// </summary>
    private Dictionary<string, string> m_RoutingRules = new Dictionary<string, string>() {
        { "^BGM", "sound/bgm"},
        { "^SE", "sound/se"},
        { "^JIN", "sound/jingle"},
		{ ".param", "indispensable"},
		{ "^Item[0-9][0-9][0-9][0-9]", "undispensable"}
    };
    public float TimeOut = 5f;
	public WWWFatalHandler wwwFatalHandler;
    /// <summary>
    /// Used as the retry count only for asset bundle requests; the single and JSON request paths
    /// pass a literal 10 instead.
    /// </summary>
    public int TryCount = 5;
	
    public string HostName = string.Empty;
	public string Prefix = string.Empty;
	
	public string AssetHostName = string.Empty;
	public string AssetPrefix = "/assets";
	
	/// <summary>
	/// This is the fallback subdirectory when no routing rule matches. Because it is public and
	/// static, setting it to an empty string makes the bundle and stream builders put the asset
	/// directly under the base path.
	/// </summary>
	public static string RoutingRulesDef = "undispensable";
	
	public List<HTTPRequest> RequestList = new List<HTTPRequest>();
	
    protected override void Initialize() 
	{
	}
	
	public void Start() 
	{
        // Both hosts come from the same index, so the API host and the asset host always change
        // together.
        HostName = m_HostList[(int)HttpHostType];
        AssetHostName = m_AssetHostList[(int)HttpHostType];
        HTTP.SetTimeOut(TimeOut);
	}
	
	/// <summary>
	/// タイムアウトの設定を行うメソッド
	/// </summary>
	/// <param name='timeout'>
	/// タイムアウトにセットしたい値  
	/// </param>
	public static void SetTimeOut(float timeout) 
	{
		Singleton<HTTP>.GetInstance().TimeOut = timeout;
	}
	
	/// <summary>
	/// リクエスト処理
	/// </summary>
	/// <param name='URL'>
	/// 送信先URL。
	/// </param>
	/// <param name='postData'>
	/// POSTで送るデータ
	/// </param>
	/// <param name='wwwProgressChanged'>
	/// 進捗状況変更時に実行するコールバック
	/// </param>
	/// <param name='wwwResponce'>
	/// 正常終了時に呼ばれるコールバック
	/// </param>
	/// <param name='wwwFailed'>
	/// 失敗時に呼ばれるコールバック
	/// </param>
	private void m_Request(string URL, System.Object postData, WWWProgressChanged wwwProgressChanged, WWWResponce wwwResponce, WWWFailed wwwFailed) 
    {
        HTTPRequest newNode = new HTTPRequest();
		newNode.SetTimeOut(HTTP.GetInstance().TimeOut);
        // The request coroutine is started before the node is added to RequestList. Both happen in
        // the same frame, so CheckNodeStatus sees the node on its first pass.
        StartCoroutine(newNode.Request<object>(URL, 10, postData, wwwProgressChanged, wwwResponce, null, wwwFailed));
        RequestList.Add(newNode);
        // Every request starts its own pruning loop, so several loops can run at once over the
        // shared list. Each loop ends only when the list is empty.
        StartCoroutine(CheckNodeStatus());
    }
    public static void Request(string URL, System.Object postData, WWWProgressChanged wwwProgressChanged, WWWResponce wwwResponce, WWWFailed wwwFailed)
    {
		HTTP.GetInstance().m_Request(URL, postData, wwwProgressChanged, wwwResponce, wwwFailed);
    }
	
	/// <summary>
	/// JSONの要求処理
	/// </summary>
	/// <param name='apiName'>
	/// 呼び出すAPIの名前
	/// </param>
	/// <param name='isSecure'>
	/// Httpsかどうか
	/// </param>
	/// <param name='postData'>
	/// POSTで送るデータ
	/// </param>
	/// <param name='wwwProgressChanged'>
	/// 進捗状況変更時に実行するコールバック
	/// </param>
	/// <param name='wwwJSONResponce'>
	/// 正常終了時に呼ばれるコールバック
	/// </param>
	/// <param name='wwwFailed'>
	/// 失敗時に呼ばれるコールバック
	/// </param>
	/// <typeparam name="T">
	/// 読み込むJSONデータ型
	/// </typeparam>
    private void m_RequestJson<T>(string apiName, bool isSecure, System.Object postData, WWWProgressChanged wwwProgressChanged, WWWJSONResponce<T> wwwJSONResponce, WWWFailed wwwFailed) where T : new() 
    {
        HTTPRequest newNode = new HTTPRequest();
        // CreateURL returns apiName unchanged for "file:" or "http:" names; any other name gets
        // the scheme, HostName and Prefix added in front.
        string URL = CreateURL(isSecure, apiName);
		newNode.SetTimeOut(HTTP.GetInstance().TimeOut);
        StartCoroutine(newNode.Request<T>(URL, 10, postData, wwwProgressChanged, null, wwwJSONResponce, wwwFailed));
        RequestList.Add(newNode);
        StartCoroutine(CheckNodeStatus());
    }

    public static void RequestJson<T>(string URL, bool isSecure, System.Object postData, WWWProgressChanged wwwProgressChanged, WWWJSONResponce<T> wwwJSONResponce, WWWFailed wwwFailed) where T : new()
    {
		HTTP.GetInstance().m_RequestJson<T>(URL, isSecure, postData, wwwProgressChanged, wwwJSONResponce, wwwFailed);
    }
	
    private void m_RequestAssetBundles(string URLList, LoadCommand command, WWWRequestIndexChanged wwwRequestIndexChanged, WWWMultiRequestProgress wwwMultiRequestProgress, WWWAllRequestCompleted wwwAllRequestCompleted, float timeOut) 
    {
        
		// An empty URL or a missing command returns silently, so none of the callbacks fire.
		if (string.IsNullOrEmpty(URLList) || command == null) 
		{
            return;
		}
        
		HTTPRequest newNode = new HTTPRequest();
        // No callbacks are passed to the node; the outcome is read only by polling its Status in
        // CheckMultiRequestStatus. This node is never added to RequestList.
        HTTP.GetInstance().StartCoroutine(newNode.Request<object>(URLList, HTTP.GetInstance().TryCount, null, null, null, null, null));
        HTTP.GetInstance().StartCoroutine(CheckMultiRequestStatus(newNode, command, wwwRequestIndexChanged, wwwMultiRequestProgress, wwwAllRequestCompleted));

    }
    public static void RequestAssetBundles2(string URLList, LoadCommand command, WWWRequestIndexChanged wwwRequestIndexChanged, WWWMultiRequestProgress wwwMultiRequestProgress, WWWAllRequestCompleted wwwAllRequestCompleted, float timeOut) 
    {
        HTTP.GetInstance().m_RequestAssetBundles(URLList, command, wwwRequestIndexChanged, wwwMultiRequestProgress, wwwAllRequestCompleted, timeOut);
    }
    /// <summary>
    /// Adds up getProgerssValue over the list and skips null entries. For example, two requests
    /// reporting 0.5 and 1.0 give 1.5, so divide by the count if an average is needed.
    /// </summary>
    public float ListSum(ref List<HTTPRequest> list)
    {
        float ret = 0f;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null)
            {
                continue;
            }
            ret = ret + list[i].getProgerssValue();
        }
        return ret;
    }
    IEnumerator CheckNodeStatus()
    {
        while (RequestList.Count > 0)
        {
            // Only nodes whose Status is DONE are removed. A node that stays in any other status
            // keeps this loop polling once per frame.
            RequestList.RemoveAll((HTTPRequest r) => r.Status == RequestStatus.DONE);
            yield return new WaitForEndOfFrame();
        }
        yield break;
    }

    IEnumerator CheckMultiRequestStatus(HTTPRequest aNode, LoadCommand command, WWWRequestIndexChanged requestChanged, WWWMultiRequestProgress progressChanged, WWWAllRequestCompleted completed)
    {
        float totalProgress = 0f;
        List<WWW> succeededWWWs = new List<WWW>();
        
        while (true)
        {
            // These three error statuses end the wait with nothing recorded. Any status other than
            // these or DONE keeps the coroutine waiting.
            if (aNode.Status == RequestStatus.ERROR_FATAL
                || aNode.Status == RequestStatus.ERROR_UNKNOWN
                || aNode.Status == RequestStatus.ERROR_TIMEOUTLIMIT)
            {
                break;
            }
            else if (aNode.Status == RequestStatus.DONE)
            {
                // 完了したリクエストを記録
                succeededWWWs.Add(aNode.www);
                if (requestChanged != null)
                {
                    // リクエストの数を通知
                    requestChanged(succeededWWWs.Count);
                }
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        
        if (progressChanged != null)
        {
            // The value passed here is the totalProgress local, which is set only where it is
            // declared.
            progressChanged(totalProgress);
        }
        
        // 一連のリクエストが終わったらまとめて通知
        if (completed != null)
        {
            // The error code depends only on whether the list is non-empty: one completed node
            // gives NON_ERROR and an error status gives ERR_UNKNOWN. The command is passed through
            // unchanged so the caller can match the result to its load.
            completed(succeededWWWs, (succeededWWWs.Count > 0) ? ErrorCode.NON_ERROR : ErrorCode.ERR_UNKNOWN, command);
        }
    }

    /// <summary>
    /// 接続するホストを作成します。
    /// </summary>
    /// <param name='isSecure'>
    /// true:Httpsを利用する false:Httpを利用する
    /// </param>
    public static string CreateHost(bool isSecure) {
		string protocol = (isSecure) ?  "https://" : "http://";
        return protocol + HTTP.GetInstance().HostName;
    }
    /// <summary>
    /// 接続するURLを作成する
    /// </summary>
    /// <param name='isSecure'>
    /// Httpsかどうか
    /// </param>
    /// <param name='apiName'>
    /// 呼び出すAPIの名前。接頭辞はHTTP.Prefixが使用される
    /// </param>
    public static string CreateURL(bool isSecure, string apiName) 
	{
		if (apiName.StartsWith("file:"))
		{
			return apiName;
		}
		
		if (apiName.StartsWith("http:"))
		{
			return apiName;
		}
		
        string url = HTTP.CreateHost(isSecure);
		// Prefix and apiName are joined without adding a separator, so one of them must supply the
		// slash.
		url = url + HTTP.GetInstance().Prefix + apiName;
        return url;
    }

    
    /// <summary>
    /// ajax以外にアクセスするURLを作成する
    /// </summary>
    /// <param name='isSecure'>
    /// Httpsかどうか
    /// </param>
    /// <param name='pageName'>
    /// 呼び出すページの名前
    /// </param>
    public static string CreateNonAjaxURL(bool isSecure, string pageName) 
	{
		if (pageName.StartsWith("file:"))
		{
			return pageName;
		}
		
		if (pageName.StartsWith("http:"))
		{
			return pageName;
		}
		
        string url = HTTP.CreateHost(isSecure);
		url = url + pageName;
        return url;
    }
	
	/// <summary>
	/// AssteBundleのUrlを作ります。
	/// </summary>
	/// <returns>
	/// The asset bundle URL.
	/// </returns>
	/// <param name='assetName'>
	/// アセットの名前
	/// </param>
	/// <param name='version'>
	/// アセットのバージョン
	/// </param>
	public static string CreateAssetBundleURL(string assetName, float version, bool isStoreLocal) 
	{

		string platform = ".android";

		string key = RoutingRulesDef;
		// The first rule that matches wins. For example, "BGM_Title" with version 2 and
		// isStoreLocal false gives AssetBundleBasePath +
		// "/sound/bgm/BGM_Title.android.unity3d?v=2".
		foreach (string rulekey in Singleton<HTTP>.I.m_RoutingRules.Keys) {
			if(Regex.Match(assetName, rulekey).Success) {
				key = Singleton<HTTP>.I.m_RoutingRules[rulekey];
				break;
			}
		}

		// Reached only when the chosen rule value or RoutingRulesDef is null or empty; the
		// subdirectory segment is then left out.
		if(string.IsNullOrEmpty(key)) {
			if(!isStoreLocal) {
				return HTTP.AssetBundleBasePath + "/" + assetName + platform + ".unity3d?v=" + version;
			} else {
				// The store string from ResourceManager is placed directly in front of assetName,
				// so it must end with its own separator if one is needed.
				return HTTP.AssetBundleBasePath + "/"  + ResourceManager.GetStore() + assetName + platform + ".unity3d?v=" + version;
			}
		} else {
			if(!isStoreLocal) {
				return HTTP.AssetBundleBasePath + "/" + key + "/" + assetName + platform + ".unity3d?v=" + version;
			} else {
				return HTTP.AssetBundleBasePath + "/" + key + "/" + ResourceManager.GetStore() + assetName + platform + ".unity3d?v=" + version;
			}
		}
	}
	public static string CreateStreamURL(string assetName, float version, bool isStoreLocal) 
	{
		string platform = ".android";
		string key = RoutingRulesDef;
		// Uses the same rule matching as CreateAssetBundleURL, but the result has no version
		// query. These are streamed files, not cache-busted downloads.
		foreach (string rulekey in Singleton<HTTP>.I.m_RoutingRules.Keys) {
			if(Regex.Match(assetName, rulekey).Success) {
				key = Singleton<HTTP>.I.m_RoutingRules[rulekey];
				break;
			}
		}

		if(string.IsNullOrEmpty(key)) {
			if(!isStoreLocal) {
				return HTTP.StreamBasePath + "/" + assetName + platform + ".unity3d";
			} else {
				// Unlike the other branches, no "/" is inserted after StreamBasePath here.
				return HTTP.StreamBasePath + ResourceManager.GetStore() + assetName + platform + ".unity3d";
			}
		} else {
			if(!isStoreLocal) {
				return HTTP.StreamBasePath + "/" + key + "/" + assetName + platform + ".unity3d";
			} else {
				return HTTP.StreamBasePath + "/" + key + "/" + ResourceManager.GetStore() + assetName + platform + ".unity3d";
			}
		}
		
	}
	
	public static string Unity_Version {
		get {
			return "4.5";
		}
	}
	private static string AssetBundleBasePath
	{
		get
		{
			//テスト用
			if (Singleton<HTTP>.I.HttpHostType == HTTP_HOST.STG || Singleton<HTTP>.I.HttpHostType == HTTP_HOST.STG_US || Singleton<HTTP>.I.HttpHostType == HTTP_HOST.LOCALHOST) {
                return "http://" + Singleton<HTTP>.I.AssetHostName + Singleton<HTTP>.I.AssetPrefix + "/dev/" + HTTP.Unity_Version;
            } else {
                return "http://" + Singleton<HTTP>.I.AssetHostName + Singleton<HTTP>.I.AssetPrefix + "/" + HTTP.Unity_Version;
            }
		}
	}
	private static string StreamBasePath
	{
		get
		{
			Debug.Log(ResourceManager.GetStreamingDirectory () + Unity_Version);
			// The streaming directory and "4.5" are joined with nothing in between, so the
			// directory string must end with a separator.
			return ResourceManager.GetStreamingDirectory () + Unity_Version;
		}
	}

	/// <summary>
	/// アセットの画像URLを作る
	/// </summary>
	/// <returns>The asset image URL.</returns>
	/// <param name="assetName">Asset name.</param>
	public static string CreateAssetImageURL(string assetName) {
		string key = RoutingRulesDef;
		foreach (string rulekey in Singleton<HTTP>.I.m_RoutingRules.Keys) {
			// The keys are compared as literal prefixes here, not as regular expressions. An image
			// URL has no platform suffix and no version query.
			if(assetName.StartsWith(rulekey)) {
				key = Singleton<HTTP>.I.m_RoutingRules[rulekey];
				break;
			}
		}

		return "http://" + Singleton<HTTP>.I.AssetHostName + "/images/" + key + "/" + assetName + ".png";
	}

	/// <summary>
	/// アセットのURLからアセット名を取り出す
	/// </summary>
	/// <returns>
	/// アセットの名前。
	/// </returns>
	/// <param name='assetURL'>
	/// アセットのURL
	/// </param>
    public static string URLToAssetBundleName(string assetURL)
    {
		string platform = HTTP._GetPlatformExtension();
		Uri assetURI = new Uri(assetURL);
Debug.Log (assetURI.Segments [assetURI.Segments.Length - 1].Replace (platform + ".unity3d", string.Empty));
        // Uri.Segments excludes the query, so a URL whose last path segment is
        // "BGM_A.android.unity3d" with "?v=1" yields "BGM_A". A relative URL throws
        // UriFormatException in the Uri constructor.
        return assetURI.Segments[assetURI.Segments.Length - 1].Replace(platform + ".unity3d", string.Empty);
    }
	
	/// <summary>
	/// プラットフォームの拡張子を取得するプライベートメソッド
	/// </summary>
	/// <returns>
	/// The extension.
	/// </returns>
	private static string _GetPlatformExtension() {
		string platform = ".android";
		return platform;
	}
	
	/// <summary>
	/// 接続先のホスト名を取得するメソッド
	/// </summary>
	/// <returns>
	/// The host.
	/// </returns>
	public static string GetHost() 
	{
		return HTTP.GetInstance().HostName;
	}
	
	/// <summary>
	/// POSTで送るパラメータを作成する
	/// </summary>
	/// <param name='args'>
	/// postに送りたいデータ
	/// </param>
    public static Hashtable MakePostParams(params object[] args)
    {
        // Keys and values alternate, so ("id", 5, "name", "a") gives id→5 and name→"a". Capacity
        // is half the argument count.
        var hash = new Hashtable(args.Length / 2);
        // An odd count logs an error and returns null, so callers must check for null. A repeated
        // key makes Hashtable.Add throw ArgumentException.
        if (args.Length % 2 != 0) {
            Debug.LogError("Error: Hash requires an even number of arguments!");
            return null;
        } else {
            for (int i=0; i<args.Length-1; i+=2) {
                hash.Add(args[i], args[i+1]);
            }
        }
        return hash;
    }
    public static Dictionary<string, string> MakePostParams2(params string[] args)
    {
        var hash = new Dictionary<string, string>();
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Error: Hash requires an even number of arguments!");
            return null;
        }
        else
        {
            for (int i = 0; i < args.Length - 1; i += 2)
            {
                // Dictionary.Add throws ArgumentException on a repeated key and
                // ArgumentNullException on a null key. Unlike MakePostParams, every value must be
                // a string.
                hash.Add(args[i], args[i + 1]);
            }
        }
        return hash;
    }
}
