/*
 * Converts text to a URL-safe token and back by passing its UTF-8 bytes through AES with a fixed
 * key and reshaping standard Base64.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// URL に載せる文字列の暗号化 (LINE 招待のユーザーID など)。AES 256bit 鍵、URL で使える Base64。
/// </summary>
public static class Encryption
{
	private const string KEY = "CatIsland.LineMatching.Token";

	public static string EncryptRJ256(string text)
	{
		byte[] data = AES.Encrypt(Encoding.UTF8.GetBytes(text), KEY);
		// Makes Base64 URL-safe: '+' becomes '-', '/' becomes '_', and trailing '=' padding is
		// dropped.
		return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
	}

	public static string DecryptRJ256(string token)
	{
		string base64 = token.Replace('-', '+').Replace('_', '/');
		// Restores padding to a multiple of four. A 10-character token gets two '=' (12 in all); a
		// 12-character token gets none.
		base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
		return Encoding.UTF8.GetString(AES.Decrypt(Convert.FromBase64String(base64), KEY));
	}

	// 暗号化して戻せるかをログに出す (デバッグメニュー用)
	public static bool EncryptionCheck(string text)
	{
		string token = EncryptRJ256(text);
		string decrypted = DecryptRJ256(token);
		Debug.Log("EncryptionCheck: " + text + " -> " + token + " -> " + decrypted);
		// True only when the round trip returns exactly the input.
		return decrypted == text;
	}
}
