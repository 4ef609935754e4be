/*
 * Shows a seed pickup using the item's sprite. After a short delay it adds the stored count to the
 * inventory, plays the UI crop animation and destroys itself. sInstance points at the most
 * recently awakened instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class FlowerSeed : MonoBehaviour 
{
	public static FlowerSeed sInstance;
	public FlowerSeedAnimationManager m_AnimeManager;
	[SerializeField] private List<exSprite> m_Sprites;
	bool isTouched = false;
	private int m_Count = 0;
	private ItemList m_Item = ItemList.NONE;

	void Awake()
	{
		sInstance = this;
	}
	
	public void SetItem(ItemList item ,int count)
	{
		m_Item = item;
		m_Count = count;
		foreach (var sprite in m_Sprites) 
		{		
			int itemId = GameController.GetItemParam(item).ObjectId;
			string itemIdName = string.Format ("{0:D4}",itemId);
			// Both spellings are set in turn, e.g. ObjectId 12 gives Item0012_single and then
			// item0012_single.
			var itemNames = new[] { "Item"+itemIdName,"item"+itemIdName};
			foreach (var itemName in itemNames) {
				SpriteUtility.SetSpriteFromName(sprite, itemName + "_single", ItemMaterialType.Default);
			}
		}
	}

	public void StartToShutterAnimation(Pair<ItemList, int> seed)
	{
		StartCoroutine (
			_DelaySetUICrops (
				seed,
				() => {
					Destroy(gameObject);
				}
			)
		);
	}

	IEnumerator _DelaySetUICrops(Pair<ItemList, int> seed, Action onFinish) {
		yield return new WaitForSeconds (0.6f);
		// Adds the count stored by SetItem under seed.Key; one more frame passes before onFinish
		// destroys the object.
		PlayerController.AddItemCount (seed.Key, m_Count);
		m_AnimeManager.SetUICrops (seed.Key);
		yield return null;
		onFinish.Invoke ();
	}
}
