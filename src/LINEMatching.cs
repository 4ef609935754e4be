/*
 * Builds and reads invitation tokens. A user id is encrypted with Encryption.EncryptRJ256 and
 * appended to the scheme from HTTPRequest2.GetURLScheme. GetUserIdInScheme reverses this by
 * decrypting the text after the last k=…&v= marker. A partner token is read from and deleted in
 * PlayerPrefs under one fixed key.
 */
using UnityEngine;
using System;

public class LINEMatching : MonoBehaviour {
	// ディープリンク用URL
	public const string AppOpenURL = "http://links.example/r/h/e/";

	private const string PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN = "lt";

	/// <summary>
	/// 相手のライントークン
	/// </summary>
	public string m_UserId;

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// ディープリンクのURLを取得します
	/// </summary>
	public static string GetInvitationUrl(string userId) {
		string ltoken = Encryption.EncryptRJ256(userId);
		return HTTPRequest2.GetURLScheme() + ltoken;
	}

	/// <summary>
	/// 相手のライントークン
	/// </summary>
	public static string GetPartnerLineToken() {
		// GetString returns an empty string for an absent key, which CheckLineMatchingToken treats
		// as no token.
		return (string)PlayerPrefs.GetString(PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN);
	}

	public static void ClearPartnerLineToken() {
		PlayerPrefs.DeleteKey(PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN);
		// Save writes the deletion to disk immediately instead of waiting for application exit.
		PlayerPrefs.Save();
	}

	public static string GetUserIdInScheme(string scheme) {
		var i = scheme.LastIndexOf("k=" + PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN + "&v=");
		// Takes everything from just after the marker to the end of the string as the encrypted
		// value.
		return Encryption.DecryptRJ256(scheme.Substring(i + ("k=" + PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN + "&v=").Length));
	}

	/// <summary>
	/// ライントークンチェック
	/// </summary>
	public static bool CheckLineMatchingToken() {

		// LINEトークン取得、パラメータをPlayerPrefsから取得
		if(string.IsNullOrEmpty(GetPartnerLineToken()) == false)
		{
			return true;
		}

		return false;
	}

	public static void ActionLineMatching() {

	}
}
