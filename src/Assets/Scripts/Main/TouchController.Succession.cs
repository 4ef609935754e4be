/*
 * Coroutines that, one frame after being started, place another copy of a connected decoration or
 * tile next to the given object, continuing a chain of placements. Each coroutine stores the
 * object's nearest map id minus one in ShopDialog's SuccessionInfo under the next 1-based key. It
 * then picks the next map id from the last two entries, or from the first empty neighbour when
 * only one entry exists. _SuccessionBuy always purchases, while _SuccessionReposit uses a boxed
 * copy when one exists. The camera then jumps to the new object.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public partial class TouchController : MonoBehaviour
{
	public enum TouchState
	{
		Ready,
		Pinch,
		Slide
	}

	public class UseItems
	{
		public UseItems() { }

		public Transform Obj { get; set; }
		public ItemList Item { get; set; }
	}

	IEnumerator _SuccessionBuy(ObjectManager obj)
	{
		// Waits one frame first; Unity's null check below also treats an object destroyed in that
		// frame as null.
		yield return null;

		if (obj == null)
			yield break;

		var deco = obj.GetComponent<DecoPartConnect>();
		var tile = obj.GetComponent<DecoPartTile>();
		if (deco != null || tile != null)
		{
			// An object carrying both components is handled as a connector, not a tile.
			bool isTile = (deco == null);

			var coinPrice = GameController.GetCoinPrice(obj.m_Item);
			var rubyPrice = GameController.GetRubyPrice(obj.m_Item);
			// A coin price of -1 marks an item that can only be bought with rubies.
			var isRubyItem = (coinPrice == -1);

			if (ShopDialog.sInstance.HashSuccessionDialogShown)
			{
				var textColor = new Color32(0x1d, 0x52, 0x5b, 0xff);
				if (isRubyItem)
					GameController.sInstance.CreateFieldText(m_ObjectMoveAssist.transform, (rubyPrice *= -1).ToString(), textColor, FieldText.IconType.RUBY);
				else
					GameController.sInstance.CreateFieldText(m_ObjectMoveAssist.transform, (coinPrice *= -1).ToString(), textColor, FieldText.IconType.COIN);
			}

			// Keys run 1, 2, 3…, so Count always equals the newest key; with two entries, [1] and
			// [2] are read below.
			ShopDialog.sInstance.SuccessionInfo.Add(ShopDialog.sInstance.SuccessionInfo.Count + 1, MapController.Position2NearMapId(obj.transform.localPosition) - 1);
			int nextMapId = -1;
			int count = ShopDialog.sInstance.SuccessionInfo.Count;
			// If no neighbour is empty, nextMapId stays -1 and is passed on unchanged.
			if (2 <= count)
				nextMapId = MapController.sInstance.GetSuccessionNextMapId(isTile, ShopDialog.sInstance.SuccessionInfo[count-1], ShopDialog.sInstance.SuccessionInfo[count]);
			else 
			{
				var choices = MapController.sInstance.GetNeighborEmptyMapId(isTile, ShopDialog.sInstance.SuccessionInfo[count]);
				if (0 != choices.Count)
					nextMapId = choices.First().Value;
			}

			var newObject = GameController.sInstance.ItemPurchase((ItemList)obj.m_ObjectType, isRubyItem, obj.TurnFlag, nextMapId);
			GameCamera.MoveHighSpeed(newObject.transform.localPosition, -1f);
		}
	}

	IEnumerator _SuccessionReposit(ObjectManager obj)
	{
		yield return null;

		if (obj == null)
			yield break;
		
		var deco = obj.GetComponent<DecoPartConnect>();
		var tile = obj.GetComponent<DecoPartTile>();
		if (deco != null || tile != null)
		{
			bool isTile = (deco == null);

			// An empty box means a new copy has to be bought.
			if (0 == PlayerController.GetCountInBox(obj.m_Item))
			{
				// For NONSEASON items nothing is placed and SuccessionInfo is left unchanged.
				if (GameController.sInstance.m_ItemList.Param[obj.m_ObjectType].ShopType != ShopType.NONSEASON)
				{
					var coinPrice = GameController.GetCoinPrice(obj.m_Item);
					var rubyPrice = GameController.GetRubyPrice(obj.m_Item);
					var isRubyItem = (coinPrice == -1);

					ShopDialog.sInstance.SuccessionInfo.Add(ShopDialog.sInstance.SuccessionInfo.Count + 1, MapController.Position2NearMapId(obj.transform.localPosition) - 1);
					int nextMapId = -1;
					int count = ShopDialog.sInstance.SuccessionInfo.Count;
					if (2 <= count)
						nextMapId = MapController.sInstance.GetSuccessionNextMapId(isTile, ShopDialog.sInstance.SuccessionInfo[count-1], ShopDialog.sInstance.SuccessionInfo[count]);
					else 
					{
						var choices = MapController.sInstance.GetNeighborEmptyMapId(isTile, ShopDialog.sInstance.SuccessionInfo[count]);
						if (0 != choices.Count)
							nextMapId = choices.First().Value;
					}

					var newObject = GameController.sInstance.ItemPurchase((ItemList)obj.m_ObjectType, isRubyItem, obj.TurnFlag, nextMapId);
					GameCamera.MoveHighSpeed(newObject.transform.localPosition, -1f);
				}
			}
			else 
			{
				ShopDialog.sInstance.SuccessionInfo.Add(ShopDialog.sInstance.SuccessionInfo.Count + 1, MapController.Position2NearMapId(obj.transform.localPosition) - 1);
				int nextMapId = -1;
				int count = ShopDialog.sInstance.SuccessionInfo.Count;
				if (2 <= count)
					nextMapId = MapController.sInstance.GetSuccessionNextMapId(isTile, ShopDialog.sInstance.SuccessionInfo[count-1], ShopDialog.sInstance.SuccessionInfo[count]);
				else 
				{
					var choices = MapController.sInstance.GetNeighborEmptyMapId(isTile, ShopDialog.sInstance.SuccessionInfo[count]);
					if (0 != choices.Count)
						nextMapId = choices.First().Value;
				}

				// A copy from the box is placed without showing any price text.
				var newObject = GameController.sInstance.ItemReposit((ItemList)obj.m_ObjectType, obj.TurnFlag, nextMapId);
				GameCamera.MoveHighSpeed(newObject.transform.localPosition, -1f);
			}

		}
	}
}
