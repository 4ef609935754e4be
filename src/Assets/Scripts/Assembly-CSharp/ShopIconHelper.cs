/*
 * Sets up the extra overlay sprites drawn in front of or behind a shop item's icon.
 * ItemIconOptionCheck maps an ItemList value to a short list of OptionIcon entries (texture name,
 * depth side, tint) and passes them to SetIconOptions. SetIconOptions fills the caller's overlay
 * slots in order and hides any left over. A few cases then adjust the first slot's position or
 * scale after the fill, so that step must come second. Items without a case get every overlay
 * hidden, and both methods are protected, so only this class or a subclass calls them.
 */
using System;
using UnityEngine;

public class ShopIconHelper : MonoBehaviour
{
	/// <summary>
	/// Pairs slot i of itemIconOptions with infos[i]. Slots beyond infos.Length are deactivated,
	/// and extra infos beyond the slot count are ignored. With three slots and one info, slot 0 is
	/// shown and slots 1 and 2 are hidden.
	/// </summary>
	protected void SetIconOptions(exSprite[] itemIconOptions, exSprite itemIcon, params ShopIconHelper.OptionIcon[] infos)
	{
		int num = 0;
		foreach (exSprite exSprite in itemIconOptions)
		{
			if (num < infos.Length)
			{
				exSprite.gameObject.SetActive(true);
				// A slot can be reused from one item to the next. Any earlier load is cancelled
				// before the new sprite name is set, and the dynamic load is started again with
				// PRIOR priority.
				exSprite.CancelLoad();
				SpriteUtility.SetSpriteFromName(exSprite, infos[num].textureName, ItemMaterialType.Default);
				exSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.PRIOR);
				exSprite.color = infos[num].color;
				// The overlay takes the base icon's scale so it lines up with it. Callers that
				// need another size set it after this method returns.
				exSprite.scale = itemIcon.scale;
				if (infos[num].isFront)
				{
					// Assigning localPosition resets x and y to zero. For a front entry z is -1 -
					// 0.1*num, so slot 0 gets z -1 and slot 1 gets z -1.1, and each later entry
					// sits one step further out from the icon.
					exSprite.transform.localPosition = Vector3.back + Vector3.back * ((float)num * 0.1f);
				}
				else
				{
					// A back entry mirrors the front case with positive z. Slot 0 gets z 1 and
					// slot 1 gets z 1.1.
					exSprite.transform.localPosition = Vector3.forward + Vector3.forward * ((float)num * 0.1f);
				}
			}
			else
			{
				exSprite.gameObject.SetActive(false);
			}
			num++;
		}
	}

	/// <summary>
	/// The super argument is only read in the CANDLEGHOST case, where its runtime type picks a
	/// vertical offset. Every other case ignores it.
	/// </summary>
	protected void ItemIconOptionCheck(exSprite[] itemOptions, exSprite iconTexture, ItemList item, UnityEngine.Object super)
	{
		switch (item)
		{
		case ItemList.HALLOWEENHOUSE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("HALLOWEENHOUSE_Close")
			});
			break;
		case ItemList.MUSHROOMHOUSE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("mushHouse_Close")
			});
			break;
		case ItemList.BRICKHOUSE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("house_brick_close")
			});
			break;
		case ItemList.PINWHEELYELLOW:
		case ItemList.PINWHEELORANGE:
		case ItemList.PINWHEELRED:
		case ItemList.PINWHEELPINK:
		case ItemList.PINWHEELLIGHTPINK:
		case ItemList.PINWHEELPURPLE:
		case ItemList.PINWHEELBLUE:
		case ItemList.PINWHEELLIGHTBLUE:
		case ItemList.PINWHEELGREEN:
		case ItemList.PINWHEELWHITE:
			// All ten pinwheel colours share one overlay. Passing false puts it behind the icon
			// instead of in front.
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("pinwheel_00", false)
			});
			break;
		case ItemList.TIREYELLOW:
		case ItemList.TIREPINK:
		case ItemList.TIREBLUE:
		case ItemList.TIRERED:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("tire")
			});
			break;
		case ItemList.BALLOONARCH:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("BaloonArch_02")
			});
			break;
		case ItemList.STRAWHOUSE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("StrawHouse_floor")
			});
			break;
		case ItemList.WOODHOUSE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("WoodHouse_door_close")
			});
			break;
		case ItemList.CANDLEGHOST:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("campfire01")
			});
			// This step runs after SetIconOptions and overwrites the position it set. Here x and y
			// are non-zero and z is -0.01 instead of -1. The y value is 80 when super is a
			// ShopAkindo and 120 for any other caller. It indexes itemOptions[0] directly, so the
			// caller must supply at least one slot.
			if (super is ShopAkindo)
			{
				itemOptions[0].transform.localPosition = new Vector3(-12f, 80f, -0.01f);
			}
			else
			{
				itemOptions[0].transform.localPosition = new Vector3(-12f, 120f, -0.01f);
			}
			// Replaces the scale copied from the icon with unit scale, so the campfire overlay
			// does not follow the icon's size.
			itemOptions[0].scale = Vector2.one;
			break;
		case ItemList.PARKFENCEPINK:
		case ItemList.PARKFENCERED:
		case ItemList.PARKFENCEPURPLE:
		case ItemList.PARKFENCEBLUE:
		case ItemList.PARKFENCEGREEN:
		case ItemList.PARKFENCEWHITE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("parkfence_04")
			});
			break;
		case ItemList.HALLOWEENGAZEBO:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("gazebo_halloween_02")
			});
			break;
		case ItemList.HALLOWEENHOUSE2:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("house_pumpkin_door_close")
			});
			break;
		case ItemList.EUROPEANHOUSE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("european_house_door_close")
			});
			break;
		case ItemList.CASTLE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("castle_door_close")
			});
			break;
		// The four ball-toss colours share the "tamaire_front" texture and differ only by tint.
		// They read GameController.sInstance.BALLTOSSGAMECOLOR at indices 0 to 3 in the order
		// white, red, yellow, blue. This needs the controller instance to exist and the array to
		// hold at least four entries.
		case ItemList.BALLTOSSGAMEWHITE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("tamaire_front", GameController.sInstance.BALLTOSSGAMECOLOR[0])
			});
			break;
		case ItemList.BALLTOSSGAMERED:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("tamaire_front", GameController.sInstance.BALLTOSSGAMECOLOR[1])
			});
			break;
		case ItemList.BALLTOSSGAMEYELLOW:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("tamaire_front", GameController.sInstance.BALLTOSSGAMECOLOR[2])
			});
			break;
		case ItemList.BALLTOSSGAMEBLUE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("tamaire_front", GameController.sInstance.BALLTOSSGAMECOLOR[3])
			});
			break;
		case ItemList.MUSHROOMHOUSEAUTUMN:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("mushhouse_autumn_close")
			});
			break;
		case ItemList.REDLEAVESPOND:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("REDLEAVESPOND02")
			});
			// Overrides the copied icon scale with 0.8 on both axes, again after the fill, and
			// again on slot 0 only.
			itemOptions[0].scale = new Vector2(0.8f, 0.8f);
			break;
		case ItemList.GRAMOPHONE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("gramophone_02")
			});
			break;
		case ItemList.PUMPKINWAGON:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("carriage_pumpkin1_doorClo")
			});
			break;
		case ItemList.STUFFEDNYANKOPINK:
			// Two entries fill two slots. The doll front goes in slot 0 at z -1 and the ribbon in
			// slot 1 at z -1.1, so the ribbon sits one step further forward. If only one slot is
			// supplied, the ribbon is dropped.
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("nyankoDollFront"),
				new ShopIconHelper.OptionIcon("nyankoDollRibbonPink")
			});
			break;
		case ItemList.STUFFEDNYANKOPURPLE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("nyankoDollFront"),
				new ShopIconHelper.OptionIcon("nyankoDollRibbonPurple")
			});
			break;
		case ItemList.STUFFEDNYANKOBLUE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("nyankoDollFront"),
				new ShopIconHelper.OptionIcon("nyankoDollRibbonBlue")
			});
			break;
		case ItemList.TORII:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("torii1")
			});
			break;
		case ItemList.SPA:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("spa_front")
			});
			break;
		case ItemList.HINOKIBATH:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("hinokibath_front")
			});
			break;
		// Like the pinwheels, the snowman base is placed behind the icon.
		case ItemList.SNOWMAN2:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("SNOWMAN2_base", false)
			});
			break;
		case ItemList.SNOWHARE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("snowwhare_front")
			});
			break;
		case ItemList.CHRISTMASWREATHARCH:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("arch_wreath_02")
			});
			break;
		case ItemList.NYANKOMODELHOUSE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("house_neko_door_close")
			});
			break;
		case ItemList.SWEETSHOUSE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("house_sweets2_door_close")
			});
			break;
		case ItemList.SNOOPYSNOWMANBLUE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("SNOOPYSNOWMAN_blue")
			});
			break;
		case ItemList.SNOOPYSNOWMANPURPLE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("SNOOPYSNOWMAN_PURPLE")
			});
			break;
		case ItemList.SNOOPYSNOWMANPINK:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("SNOOPYSNOWMAN_pink")
			});
			break;
		case ItemList.EASTEREGGHOUSE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("house_egg_door_close")
			});
			break;
		case ItemList.EASTEREGGINTHEBAG:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("easter_basket_mask")
			});
			break;
		case ItemList.EASTEREGGARCH:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("arch_easter_01")
			});
			break;
		case ItemList.FLOWERARCH:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("arch_handmaid_flower_02")
			});
			break;
		case ItemList.FLOWERHOUSE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("flower_house_door_close")
			});
			break;
		case ItemList.SCHOOLBLACKBOARD:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("platform")
			});
			break;
		case ItemList.SCHOOLFLAGPOLE:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("flag_top1")
			});
			break;
		case ItemList.SCHOOLPIPECHAIRBACK:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("school_pipe_chair_back_01")
			});
			break;
		case ItemList.WEDDINGCHAIRBACK:
			this.SetIconOptions(itemOptions, iconTexture, new ShopIconHelper.OptionIcon[]
			{
				new ShopIconHelper.OptionIcon("WEDDINGCHAIRBACK_back01")
			});
			break;
		default:
			// Items with no overlay are hidden slot by slot without any texture being set or
			// loaded. This keeps sprites from the previous item from staying visible.
			foreach (exSprite exSprite in itemOptions)
			{
				exSprite.gameObject.SetActive(false);
			}
			break;
		}
	}

	/// <summary>
	/// Describes one overlay for SetIconOptions. By default it sits in front and is untinted. Each
	/// constructor changes at most one of isFront or color, so no constructor sets both a back
	/// placement and a tint.
	/// </summary>
	protected class OptionIcon
	{
		public OptionIcon(string textureName)
		{
			this.textureName = textureName;
		}

		public OptionIcon(string textureName, bool isFront)
		{
			this.textureName = textureName;
			this.isFront = isFront;
		}

		public OptionIcon(string textureName, Color color)
		{
			this.textureName = textureName;
			this.color = color;
		}

		public string textureName;

		/// <summary>
		/// Read by SetIconOptions to choose the sign of the z offset: true gives negative z, false
		/// gives positive z.
		/// </summary>
		public bool isFront = true;

		/// <summary>
		/// Assigned directly to the sprite's color. White leaves the texture's own colours
		/// unchanged.
		/// </summary>
		public Color color = Color.white;
	}
}
