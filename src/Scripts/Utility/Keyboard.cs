/*
 * Opens the iPhone keyboard with the current InputText, checks at each end of frame until it
 * reports done, then passes the text to Close. Close trims the text, drops surrogate pairs, caps
 * the length, stores the result in InputText, shows it on a child TextMesh (masked when secure,
 * shortened with an ellipsis when over text_trimming_size) and calls the handler once. The check
 * methods read the displayed TextMesh text, not InputText.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 名前入力キーボード表示コンポーネント
/// </summary>
public class Keyboard : MonoBehaviour
{
    public enum RESULT
    {
        SUCCESS = 1,

        ERROR_SPACE_ONLY = -1,
    }

    public OpenInfo info;

    public string InputText;

    private System.Action<RESULT, string> m_OnCompleteHandle;

	private TextMesh m_cachedTextMesh;

	public void Start()
	{
		m_cachedTextMesh = GetComponentInChildren<TextMesh>();
	}

    /// <summary>
    /// キーボード表示開始
    /// </summary>
    public void Open(System.Action<RESULT, string> onCompleteHandle)
    {
        m_OnCompleteHandle = onCompleteHandle;
        StartCoroutine(InputInviteCode());
    }

    /// <summary>
    /// キーボード表示 コルーチン
    /// </summary>
    System.Collections.IEnumerator InputInviteCode()
    {
		iPhoneKeyboard key = iPhoneKeyboard.Open(InputText, info.type, false, false, info.secure);

        while (!key.done)
        {
            yield return new WaitForEndOfFrame();
        }
        
        Close(key.text);
    }

	/// <summary>
	/// Replaces the two characters of the first surrogate pair with newValue and restarts from the
	/// beginning, once per pair. With an empty newValue, "a", a pair and "b" become "ab".
	/// </summary>
	string ReplaceSurrogateChar(string source, string newValue)
	{
		for (int i = 0; i < source.Length; ++i)
		{
			if (char.IsSurrogate(source, i))
			{
				source = source.Remove(i, 2);
				source = source.Insert(i, newValue);
				return ReplaceSurrogateChar(source, newValue);
			}
		}
		
		return source;
	}

    // キーボード閉じる処理 コールバック
    public void Close(string text)
    {
        // INPUT : 入力文字

        // 前後の空白を削除
        text = text.Trim();

		text = ReplaceSurrogateChar (text, string.Empty);
        
        // max文字数以上入力していればカットする
        text = text.Substring(0, Mathf.Min(text.Length, info.text_length_max));

        RESULT result = RESULT.SUCCESS;
        InputText = text;

		if (m_cachedTextMesh != null)
		{
			// 表示用文字
			m_cachedTextMesh.text = (info.secure ? new string('*', text.Length) : InputText);
		}

        // キーボード表示文字制限設定あり、
        // かつ入力された文字が制限超えならカット
        if (0 < info.text_trimming_size && info.text_trimming_size < text.Length)
        {
            // Only the display is shortened: with a size of 5, "abcdefgh" shows as "abcd…", while
            // InputText and the handler still get all eight characters.
            m_cachedTextMesh.text = m_cachedTextMesh.text.Substring(0, info.text_trimming_size - 1);
			m_cachedTextMesh.text += "…";
        }

        // 終了後コールバック
        if (m_OnCompleteHandle != null)
        {
            m_OnCompleteHandle(result, text);
            // Cleared so that one Open produces at most one callback.
            m_OnCompleteHandle = null;
        }
    }

    public bool IsEmpty()
    {
        if (m_cachedTextMesh.text.Length == 0) return true;
        return false; 
    }

    public bool IsCheckLength()
    {
        if (m_cachedTextMesh.text.Length == 0) return true;
        return false;
    }

    /// 文字数チェック 範囲外ならTRUE
    public bool CheckLength(int min, int max = -1)
    {
        // Returns true when the length is out of range. Without max the length must equal min, so
        // min 3 accepts exactly three characters.
        if (max == -1) max = min;
        return ( min<=m_cachedTextMesh.text.Length && m_cachedTextMesh.text.Length <= max) ? false : true;
    }

    /// 半角英数字でチェック アルファベットと数字ならtrue
    public bool CheckAlpabet()
    {
        // Empty text also matches because of the * quantifier.
        return  System.Text.RegularExpressions.Regex.IsMatch(m_cachedTextMesh.text, @"^[a-zA-Z0-9_]*$");
    }

    public string GetText()
    {
        return InputText;
    }

    public void SetText(string text)
    {
		m_cachedTextMesh.text = text;
    }


    public void Clear()
    {
        TextMesh mesh = GetComponentInChildren<TextMesh>();
        if (mesh != null) mesh.text = string.Empty;
        InputText = string.Empty;
    }


    [System.Serializable]
    public class OpenInfo
    {
        // テキストサイズチェック w/ secure
        public int text_length_max = 1;
        // 入力タイプ
        public iPhoneKeyboardType type;
        // 入力文字隠す
        public bool secure;
        // 入力文字切る
        public int text_trimming_size;
    }
}
