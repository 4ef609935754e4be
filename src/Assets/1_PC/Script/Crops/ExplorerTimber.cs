/*
 * Shows an item icon above a harvest and, once started, waits 0.6 seconds, passes the seed's item
 * to the shared animation manager, then destroys its own object. SetItem fills the sprites, and
 * StartToShutterAnimation runs the delayed handoff.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 収穫物の上で「！」が出る奴の制御
/// </summary>
public class ExplorerTimber : MonoBehaviour
{
	public static ExplorerTimber sInstance;
	public FlowerSeedAnimationManager m_AnimeManager;
	[SerializeField] List<exSprite> m_Sprites;

	bool isTouched = false;

	int m_Count = 0;

	ItemList m_Item = ItemList.NONE;

	void Awake()
	{
		sInstance = this;
	}

	public void SetItem(ItemList item, int count)
	{
		m_Item = item;
		m_Count = count;
		foreach ( exSprite __UV__ in m_Sprites )
		{
			int __id__ = (int)GameController.GetItemParam ( item ).ObjectId;
			// Zero-pads the object id to four digits. For id 7 the names tried are
			// "Item0007_single" and then "item0007_single", in that order, on every sprite in the
			// list.
			string __f2__ = string.Format ( "{0:D4}", __id__ );
			string[] __empty__ = new string[]{ "Item" + __f2__, "item" + __f2__ };
			foreach ( string __v__ in __empty__ )
			{
				SpriteUtility.SetSpriteFromName ( __UV__, __v__ + "_single", ItemMaterialType.Default );
			}
		}
	}

	/// <summary>
	/// 開始処理
	/// </summary>
	public void StartToShutterAnimation ( Pair<ItemList, int> seed )
	{
		StartCoroutine ( _DelaySetUICrops ( seed, () =>
		{
			Destroy ( this.gameObject );
		} ) );
	}

	private IEnumerator _DelaySetUICrops(Pair<ItemList, int> seed, System.Action onFinish)
	{
		yield return new WaitForSeconds ( 0.6f );
		m_AnimeManager.SetUICrops ( seed.Key );
		// One extra frame passes after the handoff before onFinish destroys this object.
		yield return null;
		onFinish ();
	}
}
