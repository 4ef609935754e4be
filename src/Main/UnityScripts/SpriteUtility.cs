/*
 * Resolves item sprites and named sprites to an atlas and index in the game controller's item
 * atlas list, then applies them to exSprite components. Lookups scan the atlases in list order,
 * take the first match and store it in one of two static caches, keyed by item or by name. Lookups
 * that find nothing are not stored, so they are scanned again on later calls. For the SimpleColor
 * type the renderer gets the material named after the atlas plus "_SimpleColor", otherwise the
 * atlas's own material. Dynamic-atlas sprites stay inactive until loading completes, then are
 * activated and reported to the dynamic sprite manager.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

// textureはいったんここに集約する
public static class SpriteUtility
{
	public class SpriteInfo
	{
		public exAtlas atlas;
		public int index;
	}

	/// <summary>
	/// Filled only by SetItemSprite, and no entry is ever removed here.
	/// </summary>
	private static Dictionary<ItemList, SpriteInfo> spriteInfoCache = new Dictionary<ItemList, SpriteInfo>();
	/// <summary>
	/// Filled only by SearchAtlas, and no entry is ever removed here.
	/// </summary>
	private static Dictionary<string, SpriteInfo> spriteInfoCacheFromName = new Dictionary<string, SpriteInfo>();

	public static SpriteInfo SearchAtlas(string name)
	{
		SpriteInfo spriteInfo = null;
		
		// On a miss, the first atlas that contains the name wins, and null is returned if no atlas
		// does.
		if (!spriteInfoCacheFromName.TryGetValue(name, out spriteInfo))
		{
			foreach (var atlas in GameController.sInstance.itemAtlasList)
			{
				var index = atlas.GetIndexByName(name);
				if (index == -1) continue;

				spriteInfo = new SpriteInfo();
				spriteInfo.atlas = atlas;
				spriteInfo.index = index;

				spriteInfoCacheFromName.Add(name, spriteInfo);

				break;
			}
		}

		return spriteInfo;
	}

	public static ItemList GetItemFromSpriteName(string name)
	{
		if (string.IsNullOrEmpty(name)) return ItemList.NONE;

		// Example: "Item0012" gives i = 0, and the text from i + 4 is "0012", which parses to 12;
		// int.Parse throws if that text is not an integer.
		var i = name.IndexOf("Item");
		if (i == -1) return ItemList.NONE;

		var objectId = int.Parse(name.Substring(i + 4));
		return GameController.GetItemParamByObjectId(objectId).ObjectName;
	}

	public static void SetSpriteFromName3(exSprite sprite, string name, ItemMaterialType materialType = ItemMaterialType.Default)
	{
		sprite.SetSprite(sprite.atlas, sprite.atlas.GetGUIDByName(name), false);
	}

	public static void SetSpriteFromName(exSprite sprite, string name, ItemMaterialType materialType = ItemMaterialType.Default)
	{
		var spriteInfo = SearchAtlas(name);
		if (spriteInfo != null)
		{
			var renderer = sprite.GetComponent<MeshRenderer>();
			if (renderer != null)
			{
				Material material = null;
				
				switch (materialType)
				{
				case ItemMaterialType.SimpleColor:
					material = GameController.sInstance.itemSimpleColorMaterialList.FirstOrDefault(c => c.name == spriteInfo.atlas.name + "_SimpleColor");
					break;
				}

				// Falls back to the atlas's own material for the Default type, or when no matching
				// SimpleColor material exists.
				renderer.material = material != null ? material : spriteInfo.atlas.material;
			}
			sprite.SetSprite(spriteInfo.atlas, spriteInfo.atlas.GetGUIDByName(name), false);
		}
		else
		{
			// Names found in no item atlas are looked up in the sprite's own atlas instead, and
			// that is applied only if the atlas is dynamic.
			SetSpriteFromName2(sprite, name);
		}
	}

	public static void SetItemSprite2(exSprite sprite, ItemList item, ItemMaterialType materialType = ItemMaterialType.Default)
	{
		if (item == ItemList.NONE) return;

		var objectId = GameController.GetItemParam(item).ObjectId;
		// Pads to at least four digits, so 12 becomes "0012" and 12345 stays "12345".
		var exceptZeroId = string.Format("{0:D4}", objectId);
		
		var candidateNameList = new string[] 
		{
			"Item" + exceptZeroId,
			"item" + exceptZeroId,
		};

		var index = sprite.atlas.GetIndexByName(candidateNameList[0]);
		if (index != -1)
		{
			sprite.SetSprite(sprite.atlas, index, false);
		}
			
		// This check runs after the capitalised name, so if both names exist the lowercase one
		// ends up set.
		index = sprite.atlas.GetIndexByName(candidateNameList[1]);
		if (index != -1)
		{
			sprite.SetSprite(sprite.atlas, index, false);
		}	
	}

	public static void SetItemSprite(exSprite sprite, ItemList item, ItemMaterialType materialType = ItemMaterialType.Default)
	{
		if (item == ItemList.NONE) return;

		SpriteInfo spriteInfo = null;
		if (!spriteInfoCache.TryGetValue(item, out spriteInfo))
		{
			var objectId = GameController.GetItemParam(item).ObjectId;
			var exceptZeroId = string.Format("{0:D4}", objectId);

			var candidateNameList = new string[] 
			{
				"Item" + exceptZeroId,
				"item" + exceptZeroId,
			};

			// The capitalised name is tried in every atlas before the lowercase one, so it takes
			// priority over an earlier atlas that holds only the lowercase name.
			foreach (var candidateName in candidateNameList)
			{
				foreach (var atlas in GameController.sInstance.itemAtlasList)
				{
					var index = atlas.GetIndexByName(candidateName);
					if (index == -1) continue;
				
					spriteInfo = new SpriteInfo();
					spriteInfo.atlas = atlas;
					spriteInfo.index = index;
				
					spriteInfoCache.Add(item, spriteInfo);
				
					break;
				}

				if (spriteInfo != null) break;
			}
		}

		if (spriteInfo != null)
		{
			sprite.SetSprite(spriteInfo.atlas, spriteInfo.index, false);

			if (sprite != null)
			{
				var renderer = sprite.GetComponent<MeshRenderer>();
				if (renderer != null)
				{
					Material material = null;

					switch (materialType)
					{
					case ItemMaterialType.SimpleColor:
						material = GameController.sInstance.itemSimpleColorMaterialList.FirstOrDefault(c => c.name == spriteInfo.atlas.name + "_SimpleColor");
						break;
					}

					// Sprites on dynamic atlases keep the renderer's current material.
					if (!spriteInfo.atlas.dynamic)
					{
						renderer.material = material != null ? material : spriteInfo.atlas.material;
					}
				}
			}
		}
	}

	public static void SetItemDynamicSprite(exSprite sprite, ItemList item, DynamicAtlas.ResourceLoader.PRIORITY priority = DynamicAtlas.ResourceLoader.PRIORITY.HIGH)
	{
		if (!sprite.IsDynamicAtlas())
		{
			SetItemSprite(sprite, item);
			return;
		}
		
		// Any pending load is cancelled before the item changes, and then a new load starts at the
		// given priority; the object stays hidden until IsLoadComplete reports true.
		sprite.CancelLoad();
		
		SetItemSprite(sprite, item);
		
		sprite.LoadDynamicSprite(priority);
		
		sprite.gameObject.SetActive(sprite.IsLoadComplete());
	}

	public static void RendererEnabledIfLoadCompleted(IList<exSprite> sprites)
	{
		foreach (var sprite in sprites)
		{
			RendererEnabledIfLoadCompleted(sprite);
		}
	}

	public static void RendererEnabledIfLoadCompleted(exSprite sprite)
	{
		var gameObject = sprite.gameObject;
		// Only inactive objects are checked, so a sprite that was already activated is skipped on
		// later calls.
		if (gameObject.activeInHierarchy) return;
		
		if (sprite.IsLoadComplete())
		{
			sprite.gameObject.SetActive(true);
			
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite);
		}
	}

	/**
	 * 画像読み込みが、非同期描画対応である場合
	 */
	public static void SetSpriteFromName2(exSprite sprite, string name)
	{
		if (sprite == null) return;
		if (sprite.atlas == null) return;

		// Sprites on non-dynamic atlases are left unchanged.
		if (!sprite.atlas.dynamic) return;

		sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(name), false);

		DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite, sprite.textureName);
	}
}
