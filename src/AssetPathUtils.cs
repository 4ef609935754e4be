/*
 * Joins path pieces with '/'; Trim removes every leading and trailing slash, so "//a//" becomes
 * "a", while inner slashes stay.
 */
using System.Collections.Generic;

/// <summary>
/// アセットのパス処理。
/// </summary>
public static class AssetPathUtils
{
	// "a/", "/b" → "a/b" ('/' 区切り、空の要素は飛ばす)
	public static string CombinePaths(string[] paths)
	{
		List<string> parts = new List<string>();
		foreach (string path in paths) {
			string part = path.Trim('/');
			if (part.Length > 0) {
				parts.Add(part);
			}
		}
		return string.Join("/", parts.ToArray());
	}
}
