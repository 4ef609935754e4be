/*
 * Static helpers for dynamic atlas sprites; NotifyBlitComplete reports whether a sprite has
 * finished loading.
 */
using System.Collections.Generic;

namespace DynamicAtlas
{
	/// <summary>
	/// 動的アトラスのスプライトの読み込み完了の確認と、テクスチャのバージョン
	/// </summary>
	public static class DynamicSpriteManager
	{
		public static void SetVersionDic(Dictionary<string, int> versionDic)
		{
		}

		/// <summary>
		/// スプライトの読み込みが終わって描けるかどうか
		/// </summary>
		public static bool NotifyBlitComplete(exSprite sprite, string textureName = null)
		{
			// A null sprite counts as not loaded.
			return sprite != null && sprite.IsLoadComplete();
		}
	}
}
