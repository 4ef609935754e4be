/*
 * Keeps one session cookie string in memory, backed by PlayerPrefs under COOKIE_STORE_KEY, and
 * answers questions about it. GetCookie loads the stored string only when the in-memory one is
 * empty, and it re-extracts MainToken on every call. SetCookie replaces the cookie and persists it
 * at once. GenerateCookieDictionary splits a cookie into name/value pairs for both IsValidCookie,
 * which checks a candidate Set-Cookie header, and GetCookieValue, which reads the current cookie
 * through a static cache that each assignment to Cookie empties.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class CookieManager : Singleton<CookieManager>
{
	// Cookie保存用のキー
	public const string COOKIE_STORE_KEY = "COOKIE_STORE";
	
	// Cookieドメインを参照するためのキー
	private const string COOKIE_KEY_DOMAIN = "domain";
	
	// Cookie有効期限を参照するためのキー
	private const string COOKIE_KEY_EXPIRES = "expires";

	// Cookieのパスを参照するためのキー
	private const string COOKIE_KEY_PATH = "path";
	
	// Cookieに保存するPtカウントのキー
	private const string COOKIE_KEY_PT = "nyankouspt";
	
	// Cookieのドメイン
	private const string DOMAIN_KEY_PT = "game.example";
	
	// Cookieのprivate変数
    private string m_Cookie = string.Empty;
	
	// Cookieから抽出したMainToken
	public string MainToken = string.Empty;
	
	/// <summary>
	/// Cookieのアクセッサ
	/// </summary>
	public string Cookie 
	{
		get
		{
			return m_Cookie;
		}
		private set
		{
			m_Cookie = value;
			// A new cookie string invalidates the parsed pairs; because the dictionary is then
			// empty, GetCookieValue rebuilds it on its next call.
			cookieDictionary.Clear();
		}
	}
	
	// キャッシュ用
	private static Dictionary<string, string> cookieDictionary = new Dictionary<string, string>();
	
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize() 
	{
		// Loads the PlayerPrefs copy into memory at startup and fills MainToken from it.
		CookieManager.GetCookie();
	}
	
	/// <summary>
	/// Cookieが正しいかどうかの確認を行う
	/// </summary>
	/// <param name='rawCookie'>
	/// 生で取得できるCookieのデータ
	/// </param>
	public bool IsValidCookie(string rawCookie) 
	{
		// Cookieデータを展開する
		Dictionary<string, string> dic = new Dictionary<string, string>();
		// Parses into a fresh local dictionary, so a rejected header never touches the shared
		// cache.
		CookieManager.GenerateCookieDictionary(rawCookie, dic);
		
		// ドメインの確認を行う
		if (!(dic.ContainsKey(COOKIE_KEY_DOMAIN))) 
		{
			Debug.LogError("CookieManager IsValidCookie Error domain is null");
			return false;
		}
		else if (!(Singleton<CookieManager>.I.GetCookieDomain().Equals(dic[COOKIE_KEY_DOMAIN]))) 
		{
			Debug.LogError("CookieManager IsValidCookie Error domain is inValid\trowCookieDomain=" + dic[COOKIE_KEY_DOMAIN] + "\tcorrectCookie=" + Singleton<CookieManager>.I.GetCookieDomain());
			return false;
		}
		else 
		{
			// ドメインが正常に取得できた場合のみ、有効期限を見る
			DateTime rowCookieDateTime;
			
			// 有効期限が正しいかを確認する
			if ((dic.ContainsKey(COOKIE_KEY_EXPIRES)) && (DateTime.TryParse(dic[COOKIE_KEY_EXPIRES], out rowCookieDateTime)) && DateTime.Now > rowCookieDateTime) 
			{
				// An expires value that is missing or that DateTime.TryParse can't read passes;
				// only a parsed date earlier than local DateTime.Now rejects the cookie.
				Debug.LogError("CookieManager Error expires over rowCookieExpired=" + rowCookieDateTime.ToString() + "\tcurrentDateTime=" + DateTime.Now.ToString());
				return false;
			}
		}
		
		// 特に例外が発生しなかった場合
		return true;
	}
	
	/// <summary>
	/// Cookieを辞書データに変換する
	/// </summary>
	/// <param name='rawCookie'>
	/// Cookieの生のデータ
	/// </param>
	/// <param name='dic'>
	/// 取得できたCookieの情報が入った辞書
	/// </param>
	private static void GenerateCookieDictionary(string rawCookie, Dictionary<string, string> dic) 
	{
		// Pairs are separated by ';' and split on '='. Only the first two pieces count, so "a=b=c"
		// yields a→b, and a token without '=' is dropped. Keys and values are trimmed, and a name
		// that appears twice makes Dictionary.Add throw.
		foreach (string token in rawCookie.Split(';')) 
		{
			if (string.IsNullOrEmpty(token)) 
			{
				continue;
			}
			
			string[] rowCookieArray = token.Split('=');
			if (2 <= rowCookieArray.Length) 
			{
				dic.Add(rowCookieArray[0].Trim(), rowCookieArray[1].Trim());
			}
		}
	}
	
	/// <summary>
	/// クッキーに格納されているドメインを取得する
	/// </summary>
	/// <returns>
	/// ドメインのテキスト
	/// </returns>
	private string GetCookieDomain() 
	{
		//テスト用の場合
		if (Singleton<HTTP>.I.HttpHostType == HTTP_HOST.LOCALHOST) 
		{
			// Under the LOCALHOST host type, only a cookie whose domain attribute is "localhost"
			// is accepted.
			return "localhost";
		}
		else 
		{
			return DOMAIN_KEY_PT;
		}
	}
	
	/// <summary>
	/// MainTokenを取得する
	/// </summary>
	public static string ExtractMainToken() 
	{
		// The greedy group runs from the first '=' to the last "%3A" (percent-encoded ':') on the
		// line, e.g. "a=1; t=abc%3Ax" gives "1; t=abc". The last non-empty match becomes
		// MainToken, and with no match MainToken keeps its old value.
		MatchCollection matchCollection = Regex.Matches(Singleton<CookieManager>.I.Cookie, "=(?<mainToken>.+)%3A");
		
		foreach (Match match in matchCollection) 
		{
			string key = match.Groups["mainToken"].Value;
			if (!string.IsNullOrEmpty(key)) 
			{
				Singleton<CookieManager>.I.MainToken = key;
			}
		}
		
		// The result lives only in MainToken; callers get null back.
		return null;
	}
    
	/// <summary>
	/// Cookieをセットする
	/// </summary>
	/// <param name='cookie'>
	/// セットしたいCookie
	/// </param>
    public static void SetCookie(string cookie)
    {
    	Singleton<CookieManager>.I.Cookie = cookie;
        // Saved straight away, so the cookie persists even if OnApplicationQuit never runs.
        PlayerPrefs.SetString(CookieManager.COOKIE_STORE_KEY, cookie);
        PlayerPrefs.Save();
    }
	
	/// <summary>
	/// Cookieの値を取得する
	/// </summary>
	/// <returns>
	/// 引数に渡した名前により検索を行い、取得できた結果を返す
	/// </returns>
	public string GetCookieValue(string name)
	{
		// Parsing is lazy; a cookie with no name=value pairs leaves the cache empty and is
		// re-parsed on every call.
		if (cookieDictionary.Count <= 0) 
		{
			CookieManager.GenerateCookieDictionary(Singleton<CookieManager>.I.Cookie, cookieDictionary);
		}
		
		if (!(cookieDictionary.ContainsKey(name))) 
		{
			return null;
		}
		
		return cookieDictionary[name];
	}
	
	public string getPtCookieName() 
	{
		return CookieManager.COOKIE_KEY_PT;
	}
	
	/// <summary>
	/// PtのCookie値を取得する
	/// </summary>
	public string GetPtCookieValue() 
	{
		return GetCookieValue(CookieManager.COOKIE_KEY_PT);
	}
	
	public static bool HasCookie() 
	{
		// Goes through GetCookie, so it also loads from PlayerPrefs and re-extracts MainToken.
		return 0 < CookieManager.GetCookie().Length;
	}
    
	/// <summary>
	/// Cookieを取得する
	/// </summary>
    public static string GetCookie()
    {
		// PlayerPrefs is read only when the in-memory cookie is null or empty; a non-empty value
		// is never refreshed from storage here.
		if (string.IsNullOrEmpty(Singleton<CookieManager>.I.Cookie)) 
		{
        	Singleton<CookieManager>.I.Cookie = PlayerPrefs.GetString(CookieManager.COOKIE_STORE_KEY, string.Empty);
		}
		
		// Runs on every call, including each attempt made by HTTPRequest.Request.
		ExtractMainToken();
        return Singleton<CookieManager>.I.Cookie;
    }
	
	/// <summary>
	/// アプリケーション終了時の処理
	/// </summary>
	public void OnApplicationQuit() 
	{
		PlayerPrefs.SetString(CookieManager.COOKIE_STORE_KEY, Singleton<CookieManager>.I.Cookie);
		PlayerPrefs.Save();
	}
}
