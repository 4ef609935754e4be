/*
 * Sets up one shop item button from its GameObject name. The name is parsed as an ItemList value,
 * which picks the icon sprite and indexes the item parameter table for the unlock level and object
 * id. The icon is then scaled by the item's DiamondSide value and, within that, by item kind.
 */
using UnityEngine;

public class BoxItemManager : MonoBehaviour
{
	public exSpriteBorder    m_ShopItemButton;
	public exSprite			 m_ItemIcon;
	public ItemList			 m_ItemList;
	public BoxCollider		 m_BoxCollider;
	public int				 m_UnLockLevel;
	public int				 m_ObjectId;
	
	
	// Use this for initialization
	void Start ()
	{
		// The GameObject name must match an ItemList member exactly, because Enum.Parse throws
		// otherwise. The parsed value is also the index into ir.Param.
		ItemListParam ir = GameController.sInstance.m_ItemList;
		
		//形をそろえる
		m_ItemList = (ItemList)System.Enum.Parse(typeof(ItemList), name);
		SpriteUtility.SetItemSprite (m_ItemIcon, m_ItemList, ItemMaterialType.Default);
		m_UnLockLevel = ir.Param [(int)m_ItemList].UnLockLevel;
		m_ObjectId = ir.Param [(int)m_ItemList].ObjectId;
		
		//特定のアイテムはサイズを調整する
    var ip = GameController.sInstance.m_ItemList.Param[(int)m_ItemList];
		int diamondSide = 0; 
		diamondSide = ip.DiamondSide;
		// A DiamondSide of 0 or 1 gives 2.5 for the listed trees and 2.0 otherwise. A DiamondSide
		// of 4 gives 2.5 for the listed production buildings and 1.0 otherwise. Any other value
		// leaves the sprite's scale unchanged.
		if (diamondSide == 1 || diamondSide == 0) //TREEはDiamondSideがなくてmap再構成避けるためにゼロが返される
		{
			switch (m_ItemList)
			{
			case ItemList.BANANATREE:
			case ItemList.APPLETREE:
			case ItemList.CACAOTREE:
			case ItemList.COCONUTTREE:
			case ItemList.PEARTREE:
				m_ItemIcon.scale = new Vector2 (2.5f, 2.5f);
				break;
			default:
				m_ItemIcon.scale = new Vector2 (2.0f, 2.0f);
				break;
			}
		}
		else if (diamondSide == 4)
		{
		  switch(m_ItemList)
		  {
			case ItemList.FEEDMILL:
			case ItemList.BAKERY:
			case ItemList.DAIRY:
			case ItemList.FRYER:
			case ItemList.SMOKING:
			case ItemList.GRILL:
			case ItemList.BLENDER:
			case ItemList.POT:
			case ItemList.ICECREAMMAKER:
			case ItemList.KITCHEN:
			case ItemList.CAKEOVEN:
			case ItemList.TOFUFACTORY:
			case ItemList.STEAMER:
			case ItemList.HAMBURGERSHOP:
			case ItemList.PANCAKESHOP:
			case ItemList.SMOOTHIE:
			case ItemList.BREADFACTORY:
			case ItemList.BBQGRILL:
			case ItemList.SUSHISHOP:
			case ItemList.SANDWICHFACTORY:
			case ItemList.ODENSTAND:
			case ItemList.CHOCOLATEFACTORY:
				m_ItemIcon.scale = new Vector2 (2.5f, 2.5f);
				break;
			default:
				m_ItemIcon.scale = new Vector2 (1.0f, 1.0f);
				break;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void SetNyankoStatus ()
	{
	}
}
