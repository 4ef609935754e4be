using System.IO;
using UnityEngine;

/// <summary>
/// 取った画像の端末キャッシュ。URL ごとに一つのファイル (名前は URL の MD5)。
/// </summary>
public static class ImageCache
{
	public static string CACHE_PATH
	{
		get { return Path.Combine(Application.persistentDataPath, "ImageCache"); }
	}

	public static bool URLisCached(string url)
	{
		return File.Exists(CachePath(url));
	}

	// キャッシュしたファイルを WWW で読む URL
	public static string URLToFileUrl(string url)
	{
		return "file://" + CachePath(url);
	}

	public static void writeCache(string url, byte[] bytes, System.Action onWritten)
	{
		// Creates the folder on first write and does nothing if it already exists.
		Directory.CreateDirectory(CACHE_PATH);
		File.WriteAllBytes(CachePath(url), bytes);
		if (onWritten != null) {
			onWritten();
		}
	}

	private static string CachePath(string url)
	{
		// The query is cut before the extension is taken, so a.png?x=1 keeps .png, while the hash
		// covers the whole URL.
		return Path.Combine(CACHE_PATH, MD5.GenerateHash(url) + Path.GetExtension(url.Split('?')[0]));
	}
}
