/*
 * Loads a tab-separated text resource once into a key-to-row table and answers text lookups by key
 * and language. Find is the single lookup: it reads column languageIndex + 1 and treats a missing
 * row or an empty cell as absent. The public getters differ only in their fallback (the key or
 * null) and in post-processing such as changing the case of the first letter.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// キーと言語で引く文言。Resources の "GameString" (タブ区切り: キー, JP, EN, KR, CN の列。先頭行は見出し) から読む。
/// 言語は Property.LanguageIndex。
/// </summary>
public static class GameString
{
	private const string RESOURCE_PATH = "GameString";

	private static Dictionary<string, string[]> sTable;

	private static Dictionary<string, string[]> Table
	{
		get {
			// Loaded once. On a missing asset the empty table is still kept, so later calls return
			// nothing without trying to load again.
			if (sTable == null) {
				sTable = new Dictionary<string, string[]>();
				TextAsset asset = Resources.Load(RESOURCE_PATH) as TextAsset;
				if (asset == null) {
					Debug.LogError("GameString: " + RESOURCE_PATH + " is not found");
					return sTable;
				}
				string[] lines = asset.text.Replace("\r", string.Empty).Split('\n');
				// 一行一文言のファイルなので、改行は "\n" の文字で書かれている: 読む時に改行にする
				for (int i = 1; i < lines.Length; i++) {
					string[] columns = lines[i].Replace("\\n", "\n").Split('\t');
					// Rows without a translation column or with an empty key are skipped. A
					// repeated key keeps its last row.
					if (columns.Length > 1 && columns[0].Length > 0) {
						sTable[columns[0]] = columns;
					}
				}
			}
			return sTable;
		}
	}

	// key の文言。無い時は isReturnKey で key か null を返す。isLineFeed で "\n" の文字を改行にする
	public static string GetString(string key, bool isReturnKey = true, bool isLineFeed = false)
	{
		string text = Find(key, (int)Property.LanguageIndex);
		if (text == null) {
			return isReturnKey ? key : null;
		}
		// The real newlines from load pass through; only any literal "\n" still left is replaced.
		return isLineFeed ? text.Replace("\\n", "\n") : text;
	}

	// 文中に入れる名前: 英語などは先頭を小文字に (isHead で文頭なら大文字に)
	public static string GetStringInSentence(string key, bool isHead = false)
	{
		string text = GetString(key);
		if (string.IsNullOrEmpty(text)) {
			// null or "" is returned unchanged, so Substring never runs on an empty string.
			return text;
		}
		string head = text.Substring(0, 1);
		// The key fallback from GetString is also recased: "Cat" becomes "cat", or "Cat" again
		// with isHead.
		return (isHead ? head.ToUpperInvariant() : head.ToLowerInvariant()) + text.Substring(1);
	}

	public static string GetJpString(string key)
	{
		// Falls back to the key itself, so GetStringLength on an unknown key gives the key's
		// length.
		return Find(key, (int)Property.LANGUAGES.JP) ?? key;
	}

	// 元の (日本語の) 文言の長さ
	public static int GetStringLength(string key)
	{
		return GetJpString(key).Length;
	}

	// 今の言語の全文言をつなげたもの (フォントの文字を揃える用)
	public static string GetAllString()
	{
		StringBuilder builder = new StringBuilder();
		foreach (string key in Table.Keys) {
			// A key with no text in the current language adds nothing, because a null Append is
			// ignored.
			builder.Append(Find(key, (int)Property.LanguageIndex));
		}
		return builder.ToString();
	}

	private static string Find(string key, int languageIndex)
	{
		string[] columns;
		// Column 0 holds the key, so languageIndex 0 reads columns[1]. Short rows and empty cells
		// both count as not found.
		if (key == null || !Table.TryGetValue(key, out columns) || columns.Length <= languageIndex + 1 || columns[languageIndex + 1].Length == 0) {
			return null;
		}
		return columns[languageIndex + 1];
	}
}
