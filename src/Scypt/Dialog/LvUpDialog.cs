/*
 * Shows the level-up result dialog: when it opens, it reads the table row for the player's
 * displayed level, decides which of six unlock slots to show, counts shop-badge items and the coin
 * reward, fills and lays out the icons, sets the level-up message and plays the entry animations.
 * Slot positions are kept in the list built in StartOpen, with NONE marking each empty slot. An
 * animal facility at slot 0 replaces slots 0–2 with a single pedestal, and m_AnimalGetFlag carries
 * that choice into SetIconPos and UIAnimation, so StartOpen fills the slots before calling them.
 * The coin amount is stored at open and paid out only in FinishClose. FixedUpdate reports the
 * pedestal's async sprite loads as they finish.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class LvUpDialog : DialogBase {

	[SerializeField] public TextMeshHelper		m_LevelFont;
	[SerializeField] public Transform			m_Crackers;
	[SerializeField] public BackLightAnimation	m_LevelBackLight;
	/// <summary>
	/// Up to six icon slots, matched by index to the unlock list. Slot 0's parent is the container
	/// that SetIconPos moves and resizes. StartOpen reads unlockItems[i] for every index here, and
	/// that list always holds exactly six entries, so this array must not be longer than six.
	/// </summary>
	[SerializeField] public Transform[]			m_UnlockItemList;
	/// <summary>
	/// Pedestal that takes the place of slots 0–2 when an animal facility is the first visible
	/// unlock; its children are found by the names "MainItem", "SubItem_0", "SubItem_1", "New",
	/// "BackLight" and "Name".
	/// </summary>
	[SerializeField] public Transform			m_AnimalBox;
	[SerializeField] public TextMeshHelper		m_LevelUpText;
	[SerializeField] public Animation			m_AnimalSubItem0;
	[SerializeField] public Animation			m_AnimalSubItem1;
	[SerializeField] public Transform			m_CloseButton;
	
	/// <summary>
	/// Coin reward for this level: set in StartOpen, shown on a coin slot's label, and added to the
	/// player's money in FinishClose when it is above zero.
	/// </summary>
	private int			m_CoinCounter = 0;
	private List<int>	m_NewItemNum = new List<int>();
	/// <summary>
	/// Set to true once the pedestal is filled. After that, every later slot goes through the
	/// animal branch, and the layout and animation code switch to their pedestal variants.
	/// </summary>
	private bool		m_AnimalGetFlag = false;
	private float		m_DeltaTime = 0f;
	/// <summary>
	/// Pedestal sprites whose async loads FixedUpdate watches; they stay null unless the pedestal
	/// branch runs.
	/// </summary>
	private exSprite	m_Animal1 = null;
	private exSprite	m_Animal2 = null;
	private exSprite	m_Animal3 = null;

	// ダイアログ開始
	protected override void StartOpen() {
		// Clears the player's level-up flag at the start of opening, before anything is built.
		PlayerController.SetLvUpFlag(false);
		// The displayed level selects the level table row and is compared with each item's
		// UnLockLevel to decide whether the "New" marks show.
		int level = PlayerController.GetDummyLevel();
		// Counts unlocks that belong to a shop other than NONE or DECORATION; the total becomes
		// the shop badge number below.
		int bagde = 0;
		int coin = 0;
		m_LevelFont.SetText(level.ToString());	// レベルに変更があるので見ためレベルの生成
		m_LevelBackLight.SetSpeedRate(0.1f);
		m_CloseButton.GetComponent<ButtonManager>().SetDisableCollider();
		LevelController				levelController	= GameController.sInstance.m_LevelController;
		ItemListParam				itemController	= GameController.sInstance.m_ItemList;
		List<ItemList>				unlockItems		= new List<ItemList>();
		// Each of the six blocks follows the same pattern: slot k adds its item only if it is set
		// and its FunctionType is unlocked, and adds NONE otherwise. This keeps the list at six
		// entries, in slot order. A COIN slot sets the coin value rather than adding to it, so a
		// later COIN slot wins: COIN 50 in slot 1 and COIN 100 in slot 4 gives coin = 100.
		if( levelController.Param[level].LevelUnLockItem_0 != ItemList.NONE
		 	&& FunctionController.I.IsFunctionUnlocked(itemController.Param[(int)levelController.Param[level].LevelUnLockItem_0].FunctionType) ) {
			unlockItems.Add( levelController.Param[level].LevelUnLockItem_0 );
			if( levelController.Param[level].LevelUnLockItem_0 != ItemList.NONE ) {
				if( itemController.Param[(int)levelController.Param[level].LevelUnLockItem_0].ShopType != ShopType.NONE &&
					itemController.Param[(int)levelController.Param[level].LevelUnLockItem_0].ShopType != ShopType.DECORATION ) {
					bagde++;
				}
				else if( levelController.Param[level].LevelUnLockItem_0 == ItemList.COIN ) {
					coin = levelController.Param[level].LevelUnLockItemCount_0;
				}
			}
		}
		else {
			unlockItems.Add( ItemList.NONE );
		}
		if( levelController.Param[level].LevelUnLockItem_1 != ItemList.NONE
		 	&& FunctionController.I.IsFunctionUnlocked(itemController.Param[(int)levelController.Param[level].LevelUnLockItem_1].FunctionType) ) {
			unlockItems.Add( levelController.Param[level].LevelUnLockItem_1 );
			if( levelController.Param[level].LevelUnLockItem_1 != ItemList.NONE ) {
				if( itemController.Param[(int)levelController.Param[level].LevelUnLockItem_1].ShopType != ShopType.NONE &&
					itemController.Param[(int)levelController.Param[level].LevelUnLockItem_1].ShopType != ShopType.DECORATION ) {
					bagde++;
				}
				else if( levelController.Param[level].LevelUnLockItem_1 == ItemList.COIN ) {
					coin = levelController.Param[level].LevelUnLockItemCount_1;
				}
			}
		}
		else {
			unlockItems.Add( ItemList.NONE );
		}
		if( levelController.Param[level].LevelUnLockItem_2 != ItemList.NONE
		 	&& FunctionController.I.IsFunctionUnlocked(itemController.Param[(int)levelController.Param[level].LevelUnLockItem_2].FunctionType) ) {
			unlockItems.Add( levelController.Param[level].LevelUnLockItem_2 );
			if( levelController.Param[level].LevelUnLockItem_2 != ItemList.NONE ) {
				if( itemController.Param[(int)levelController.Param[level].LevelUnLockItem_2].ShopType != ShopType.NONE &&
					itemController.Param[(int)levelController.Param[level].LevelUnLockItem_2].ShopType != ShopType.DECORATION ) {
					bagde++;
				}
				else if( levelController.Param[level].LevelUnLockItem_2 == ItemList.COIN ) {
					coin = levelController.Param[level].LevelUnLockItemCount_2;
				}
			}
		}
		else {
			unlockItems.Add( ItemList.NONE );
		}
		if( levelController.Param[level].LevelUnLockItem_3 != ItemList.NONE
		 	&& FunctionController.I.IsFunctionUnlocked(itemController.Param[(int)levelController.Param[level].LevelUnLockItem_3].FunctionType) ) {
			unlockItems.Add( levelController.Param[level].LevelUnLockItem_3 );
			if( levelController.Param[level].LevelUnLockItem_3 != ItemList.NONE ) {
				if( itemController.Param[(int)levelController.Param[level].LevelUnLockItem_3].ShopType != ShopType.NONE &&
					itemController.Param[(int)levelController.Param[level].LevelUnLockItem_3].ShopType != ShopType.DECORATION ) {
					bagde++;
					// Slot 3 is the only block that removes its item from the player's new shop
					// item list, and only when that item is CHICKENCOOP.
					if( levelController.Param[level].LevelUnLockItem_3 == ItemList.CHICKENCOOP ) { // 鶏小屋の買い替えによる再登場があったので削除
						PlayerController.RemoveNewShopItemList( levelController.Param[level].LevelUnLockItem_3 );
					}
				}
				else if( levelController.Param[level].LevelUnLockItem_3 == ItemList.COIN ) {
					coin = levelController.Param[level].LevelUnLockItemCount_3;
				}
			}
		}
		else {
			unlockItems.Add( ItemList.NONE );
		}
		if( levelController.Param[level].LevelUnLockItem_4 != ItemList.NONE
		 	&& FunctionController.I.IsFunctionUnlocked(itemController.Param[(int)levelController.Param[level].LevelUnLockItem_4].FunctionType) ) {
			unlockItems.Add( levelController.Param[level].LevelUnLockItem_4 );
			if( levelController.Param[level].LevelUnLockItem_4 != ItemList.NONE ) {
				if( itemController.Param[(int)levelController.Param[level].LevelUnLockItem_4].ShopType != ShopType.NONE &&
					itemController.Param[(int)levelController.Param[level].LevelUnLockItem_4].ShopType != ShopType.DECORATION ) {
					bagde++;
				}
				else if( levelController.Param[level].LevelUnLockItem_4 == ItemList.COIN ) {
					coin = levelController.Param[level].LevelUnLockItemCount_4;
				}
			}
		}
		else {
			unlockItems.Add( ItemList.NONE );
		}
		if( levelController.Param[level].LevelUnLockItem_5 != ItemList.NONE
		 	&& FunctionController.I.IsFunctionUnlocked(itemController.Param[(int)levelController.Param[level].LevelUnLockItem_5].FunctionType) ) {
			unlockItems.Add( levelController.Param[level].LevelUnLockItem_5 );
			if( levelController.Param[level].LevelUnLockItem_5 != ItemList.NONE ) {
				if( itemController.Param[(int)levelController.Param[level].LevelUnLockItem_5].ShopType != ShopType.NONE &&
					itemController.Param[(int)levelController.Param[level].LevelUnLockItem_5].ShopType != ShopType.DECORATION ) {
					bagde++;
				}
				else if( levelController.Param[level].LevelUnLockItem_5 == ItemList.COIN ) {
					coin = levelController.Param[level].LevelUnLockItemCount_5;
				}
			}
		}
		else {
			unlockItems.Add( ItemList.NONE );
		}
		// Removes the first CHICKENCOOP and appends NONE, so the list keeps six entries but later
		// items shift one slot left: [A, CHICKENCOOP, B, NONE, NONE, NONE] becomes [A, B, NONE,
		// NONE, NONE, NONE].
		if( unlockItems.Any(c => c == ItemList.CHICKENCOOP) ) {
			unlockItems.Remove(ItemList.CHICKENCOOP);
			unlockItems.Add(ItemList.NONE);
		}
		// The badge is shown only for a positive count. At level 4 one is taken off first, so a
		// count of 1 there becomes 0 and is still passed to ShopBadgeOn.
		if( bagde > 0 ) {
			if( level == 4 ) { // Lv.4は牧場チュートリアルで買い物機能を解放するので1減らす
				bagde--;
			}
			UIController.ShopBadgeOn(bagde, UIController.BadgeType.NORMAL);
		}
		// Each event badge is shown at most once per saved prefs state. It needs the player to be
		// off the friend island, an actual level (GetLevel, not the displayed level) of at least
		// 10, and an active event. The prefs flag is set before the badge is turned on.
		if( !FriendIslandController.In() && 10 <= PlayerController.GetLevel() && EventController.IS_ACTIVE_SNOOPY_DECOPARTS && !PrefsAccessor.HasSnoopyBadgeShown() ) {
			PrefsAccessor.EnableSnoopyBadgeShown();
			UIController.ShopSnoopyBadgeOn();
		}
		if( !FriendIslandController.In() && 10 <= PlayerController.GetLevel() && EventController.IS_ACTIVE_FUNASSYI_DECOPARTS && !PrefsAccessor.HasFunassyiBadgeShown() ) {
			PrefsAccessor.EnableFunassyiBadgeShown();
			UIController.ShopFunassyiBadgeOn();
		}

		// Kept in a field so the coin label below and FinishClose both see the same amount.
		m_CoinCounter = coin;

		ItemListParam param = GameController.sInstance.m_ItemList;
		int iconCounter = 0;
		m_AnimalGetFlag = false;
		exAtlas atlas = m_AnimalBox.FindChild("MainItem").GetComponent<exSprite>().atlas;

		// Each slot takes one of three paths: NONE or EXTENDSHOP hides it; an animal facility, or
		// any item once the pedestal is in use, takes the animal branch; anything else becomes a
		// plain icon. iconCounter counts the pedestal as three.
		for( int i = 0; i < m_UnlockItemList.Length; i++ ) {
			if( unlockItems[i] == ItemList.NONE ) {
				// アイテムなし
				m_UnlockItemList[i].gameObject.SetActive(false);
			}
			else if( unlockItems[ i ] == ItemList.EXTENDSHOP ) {
				// 解放アイテム画面では商品棚を解放しない
				m_UnlockItemList[i].gameObject.SetActive(false);
			}
			else
			if( m_AnimalGetFlag ||
				unlockItems[ i ] == ItemList.CHICKENCOOP ||
				unlockItems[ i ] == ItemList.COWPASTURE ||
				unlockItems[ i ] == ItemList.APIARY ||
				unlockItems[ i ] == ItemList.PIGPEN ) {
				// 家畜台座
				if( i == 0 ) {
					// Pedestal setup happens only when the animal item is in slot 0. The main
					// sprite takes unlockItems[0], while both sub sprites and the name label take
					// unlockItems[2].
					foreach( Transform t in m_AnimalBox ) {
						exSprite sprite = t.GetComponent<exSprite>();

						switch( t.name ) {
							case "MainItem":
								m_Animal1 = sprite;
							// リソースをロードしておく
								sprite.dynamicAtlasAutoLoad = false;
								// Load order for each pedestal sprite: turn off auto-load, switch
								// to async, cancel any pending load, assign the item sprite, then
								// request a high-priority load. FixedUpdate reports completion
								// afterwards.
								sprite.loadAsync = true;
								sprite.CancelLoad();
								SpriteUtility.SetItemSprite(sprite, unlockItems[0], ItemMaterialType.Default);
								sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
							break;
							case "SubItem_0":
								m_Animal2 = sprite;
							// リソースをロードしておく
								sprite.dynamicAtlasAutoLoad = false;
								sprite.loadAsync = true;
								sprite.CancelLoad();
								SpriteUtility.SetItemSprite(sprite, unlockItems[2], ItemMaterialType.Default);
								sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);

								// Sizes the sub sprite so its longer side is 150 units (see
								// GetSpriteAutoScale).
								sprite.scale	= GetSpriteAutoScale(sprite);
							break;
							case "SubItem_1":
								m_Animal3 = sprite;
							// リソースをロードしておく
								sprite.dynamicAtlasAutoLoad = false;
								sprite.loadAsync = true;
								sprite.CancelLoad();
								SpriteUtility.SetItemSprite(sprite, unlockItems[2], ItemMaterialType.Default);
								sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);

								sprite.scale	= GetSpriteAutoScale(sprite);
							break;
							case "New":
							case "BackLight":
								t.gameObject.SetActive(true);
							break;
							case "Name":
								string itemName = GameString.GetString(unlockItems[2].ToString());
								t.GetComponent<TextMesh>().characterSize = GetCharacterSize(itemName.Length, Property.LanguageIndex);
								t.GetComponent<TextMeshHelper>().SetText(itemName);
							break;
						}
					}
					// Slots 0–2 give way to the pedestal. i += 2, together with the loop's own
					// i++, moves on to slot 3, and iconCounter grows by 3, which SetIconPos and
					// UIAnimation take back off.
					m_UnlockItemList[0].gameObject.SetActive(false);
					m_UnlockItemList[1].gameObject.SetActive(false);
					m_UnlockItemList[2].gameObject.SetActive(false);
					m_AnimalBox.gameObject.SetActive(true);
					m_AnimalGetFlag = true;
					i += 2;
					iconCounter += 3;
				}
				else {
					// Reached for an animal item outside slot 0, or for any item after the
					// pedestal. It uses a normal slot, but unlike the plain branch it neither
					// resets the icon colour nor puts the coin count in front of the name.
					foreach( Transform t in m_UnlockItemList[i] ) {
						switch( t.name ) {
							case "Item":
								t.GetComponent<ItemIconSprite>().SetSprite( unlockItems[i] );
							break;
							case "New":
							case "BackLight":
								// "New" and its back light show only for items whose UnLockLevel
								// equals the displayed level.
								if( param.Param[(int)unlockItems[ i ]].UnLockLevel == level ) {
									t.gameObject.SetActive(true);
								} else {
									t.gameObject.SetActive(false);
								}
							break;
							case "Name":
								string itemName = GameString.GetString(unlockItems[i].ToString());
								// The label size comes from the name length and the language; for
								// example, a 9-character non-English name gets 6.
								t.GetComponent<TextMesh>().characterSize = GetCharacterSize(itemName.Length, Property.LanguageIndex);
								t.GetComponent<TextMeshHelper>().SetText(itemName);
							break;
						}
					}
					m_UnlockItemList[i].gameObject.SetActive(true);
					iconCounter++;
				}
			}
			else {
				foreach( Transform t in m_UnlockItemList[i] ) {
					switch( t.name ) {
						case "Item":
							t.GetComponent<exSprite>().color = Color.white;
							t.GetComponent<ItemIconSprite>().SetSprite( unlockItems[i] );
						break;
						case "New":
						case "BackLight":
							if( param.Param[(int)unlockItems[ i ]].UnLockLevel == level ) {
								t.gameObject.SetActive(true);
							} else {
								t.gameObject.SetActive(false);
							}
						break;
						case "Name":
							string itemName = GameString.GetString(unlockItems[i].ToString());
							t.GetComponent<TextMesh>().characterSize = GetCharacterSize(itemName.Length, Property.LanguageIndex);
							if( unlockItems[i] == ItemList.COIN ) {
								// A coin slot shows the amount before the name, e.g. "100 "
								// followed by the localized name.
								t.GetComponent<TextMeshHelper>().SetText(m_CoinCounter.ToString() + " " + itemName);
							}
							else {
								t.GetComponent<TextMeshHelper>().SetText(itemName);
							}
						break;
					}
				}
				m_UnlockItemList[i].gameObject.SetActive(true);
				// This branch runs only while m_AnimalGetFlag is false, since a true flag sends
				// every later slot to the animal branch, so it never hides a pedestal that is
				// already shown.
				m_AnimalBox.gameObject.SetActive(false);
				iconCounter++;
			}
		}

		// レベルアップ時のメッセージ
		m_LevelUpText.SetText( GetLevelUpText( levelController, level, unlockItems ) );

		// アイテムアイコンの配置
		SetIconPos( iconCounter );

		// Receives the raw iconCounter; UIAnimation makes its own pedestal adjustment.
		UIAnimation(	"start", iconCounter );

		// The save is deferred to the next frame rather than done during dialog setup.
		AutoSave.SaveWhenNextFrame();
	}

	/// <summary>
	/// English names longer than 14 characters get 6, and all shorter ones get 8, since both lower
	/// branches return 8. Other languages get 5 above 10 characters, 6 for 8–10, and 8 otherwise.
	/// </summary>
	private int GetCharacterSize( int charCount, Property.LANGUAGES languageIndex ) {
		switch( languageIndex ) {
			case Property.LANGUAGES.EN:
				if( 14 < charCount ) {
					return 6;
				}
				else if( 10 < charCount ) {
					return 8;
				}
				else {
					return 8;
				}
			default :
				if( 10	< charCount ) {
					return 5;
				}
				else if( 7 < charCount ) {
					return 6;
				}
				else {
					return 8;
				}
		}
	}

	// ダイアログ開く演出
	protected override void Open() {
	}

	// ダイアログ開く演出完了
	protected override void FinishOpen() {
	}

	// ダイアログ開いてる状態
	protected override void Opened() {
		// While the dialog is open, input polling is handed to CheckTouch.
		CheckTouch();
	}

	// ダイアログ閉じる演出開始
	protected override void StartClose() {

	}

	// ダイアログ閉じる演出
	protected override void Close() {

	}

	// ダイアログ閉じる演出完了
	protected override void FinishClose() {
		// Tutorial and quiz are notified only after the close animation, then the stored coin
		// reward is paid, and finally the dialog object is turned off.
		TutorialController.OnLevelUp();
		QuizController.OnLevelUp();
		if( m_CoinCounter > 0 ) {
			PlayerController.AddDummyMoney(m_CoinCounter, true);
		}
		gameObject.SetActive(false);
	}

	// ボタンを離したときのコールバック
	public override void ButtonReleased( ButtonManager iButton ) {
		// A release on the close button closes the dialog and stops the cracker particles;
		// ButtonPressed does the same on press.
		switch (iButton.name) {
		case "CloseButton":
			UIController.CloseDialog(this.name);
			HideClackerParticle();
			break;
		}
	}

	//　ボタンを押したときのコールバック
	public void ButtonPressed( ButtonManager iButton ) {
		// Presses on other buttons look for an ItemIconBox child with the same name as the button;
		// Stop before Play restarts the tap animation from its first frame.
		switch (iButton.name) {
		case "CloseButton":
			UIController.CloseDialog(this.name);
			HideClackerParticle();
			break;
		default:
			Transform t = transform.FindChild("ItemIconBox");
			if( t != null ) {
				foreach( Transform child in t ) {
					if( child.name == iButton.name ) {
						child.animation.Stop();
						child.animation.Play("TapLevelUpIcon");
					}
				}
			}
			break;
		}
	}

	private void SetIconPos( int count ) {
		// iconCounter counted the pedestal as three, so subtracting 2 counts it as one: a pedestal
		// plus two items is 5 and becomes 3.
		count = m_AnimalGetFlag ? count - 2 : count;
		// Fewer than three visible entries use the narrow frame (630), otherwise the wide one
		// (750); the background and close button follow the same threshold.
		GetComponent<exSpriteBorder>().width = count < 3 ? 630f : 750f;

		foreach( Transform child in transform ) {
			switch ( child.name ) {
				case "Bg":
					child.GetComponent<exSpriteBorder>().width = count < 3 ? 290f : 350f;
				break;
				case "CloseButton":
					child.localPosition = count < 3 ? new Vector3(430f, 300f, -75) : new Vector3(540f, 300f, -75f);
				break;
				// The star and message move up for the two-row layout, which starts at 4 entries
				// with a pedestal and at 5 without.
				case "Star":
					if( m_AnimalGetFlag ) {
						child.localPosition = count < 4 ? new Vector3(0f, 190f, -3f) : new Vector3(-440f, 200f, -3f);
					}
					else {
						child.localPosition = count < 5 ? new Vector3(0f, 190f, -3f) : new Vector3(-440f, 200f, -3f);
					}
				break;
				case "LevelUpText":
					if( m_AnimalGetFlag ) {
						child.localPosition = count < 4 ? new Vector3(0f, 60f, -5f) : new Vector3(0f, 175f, -5f);
					}
					else {
						child.localPosition = count < 5 ? new Vector3(0f, 60f, -5f) : new Vector3(0f, 175f, -5f);
					}
				break;
			}
		}

		for( int i = 0; i < m_UnlockItemList.Length; i++ ) {
			float itemWidth = 0f, itemHeight = 0f;
			Vector3 newPosition		= Vector3.zero;
			Vector3 namePosition	= Vector3.zero;
			Vector3 nameSpanPosition= Vector3.zero;
			Vector3 itemPosition	= Vector3.zero;

			// Size tiers for each slot: one entry gets the large cell, up to four entries without
			// a pedestal get the medium cell, and everything else gets the compact cell.
			if( count < 2 ) {
				itemWidth		= 220f;
				itemHeight		= 220f;
				newPosition		= new Vector3(0f, 125f, -3f);
				namePosition	= new Vector3(0f, -90f, -5f);
				nameSpanPosition= new Vector3(0f, -120f, -5f);
				itemPosition	= new Vector3(0f, -2f, -2f);
			}
			else if( count < 5 && !m_AnimalGetFlag ) {
				itemWidth		= 170f;
				itemHeight		= 220f;
				newPosition		= new Vector3(0f, 125f, -3f);
				namePosition	= new Vector3(0f, -90f, -5f);
				nameSpanPosition= new Vector3(0f, -120f, -5f);
				itemPosition	= new Vector3(0f, -2f, -2f);
			}
			else {
				itemWidth		= 160f;
				itemHeight		= 150f;
				newPosition		= new Vector3(0f, 85f, -3f);
				namePosition	= new Vector3(0f, -80f, -5f);
				itemPosition	= new Vector3(0f, 5f, -2f);
			}

			// Slot 0's border belongs to its parent container, so that is the one resized for
			// index 0.
			Transform t = ( i == 0 ) ? m_UnlockItemList[i].parent : m_UnlockItemList[i] ;
			exSpriteBorder border = t.GetComponent<exSpriteBorder>();

			// With a pedestal, heights and child positions come only from the 4-entry threshold,
			// and slot 0 sizes the pedestal box to 320 wide. Here the main sprite's scale is set
			// again to 2 or 1.5, replacing any earlier scale.
			if( m_AnimalGetFlag ) {
				itemHeight		= count < 4 ? 220f : 150f;
				newPosition		= count < 4 ? new Vector3(0f, 140f, -3f) : new Vector3(0f, 85f, -3f);
				namePosition	= count < 4 ? new Vector3(0f, -130f, -5f) : new Vector3(0f, -80f, -5f);
				itemPosition	= count < 4 ? new Vector3(0f, -2f, -2f) : new Vector3(0f, 5f, -2f);

				border.height = itemHeight;

				if( i == 0 ) {
					border.width = 320f;
					m_AnimalBox.FindChild("New").transform.localPosition = newPosition;
					m_AnimalBox.FindChild("Name").transform.localPosition = namePosition;
					m_AnimalBox.FindChild("MainItem").transform.localPosition = itemPosition;
					m_AnimalBox.FindChild("MainItem").GetComponent<exSprite>().scale = count < 4 ? new Vector2(2f, 2f) : new Vector2(1.5f, 1.5f);
				} else {
					border.width = itemWidth;
					m_UnlockItemList[i].FindChild("New").transform.localPosition = newPosition;
					m_UnlockItemList[i].FindChild("Name").transform.localPosition = namePosition;
					m_UnlockItemList[i].FindChild("Item").transform.localPosition = itemPosition;
				}
			}
			else {
				border.width = itemWidth;
				border.height = itemHeight;
				m_UnlockItemList[i].FindChild("New").transform.localPosition = newPosition;
				m_UnlockItemList[i].FindChild("Name").transform.localPosition = namePosition;
				m_UnlockItemList[i].FindChild("Item").transform.localPosition = itemPosition;
			}
		}
		// Positions are assigned by slot index (slot 0's container first). With a pedestal, the
		// cases cover 2–4 entries, placing slots 3–5 beside it; a pedestal alone (count 1) matches
		// no case and keeps its current position. Example: pedestal plus two items gives a
		// pedestal at x −250 and slots 3 and 4 at 125 and 375.
		if( m_AnimalGetFlag ) {
			switch( count ) {
				case 2:
					m_UnlockItemList[0].parent.localPosition 	= new Vector3(-140f, -170f, 1f);
					m_UnlockItemList[3].localPosition 			= new Vector3( 250f, -170f, 1f);
				break;
				case 3:
					m_UnlockItemList[0].parent.localPosition 	= new Vector3(-250f, -170f, 1f);
					m_UnlockItemList[3].localPosition 			= new Vector3( 125f, -170f, 1f);
					m_UnlockItemList[4].localPosition 			= new Vector3( 375f, -170f, 1f);
				break;
				case 4:
					m_UnlockItemList[0].parent.localPosition 	= new Vector3(-120f, 0f, 0f);
					m_UnlockItemList[3].localPosition 			= new Vector3( 250f, 0f, 0f);
					m_UnlockItemList[4].localPosition 			= new Vector3(-125f, -235f, 0f);
					m_UnlockItemList[5].localPosition 			= new Vector3( 125f, -235f, 0f);
				break;
			}
		}
		else {
			// Without a pedestal, up to four entries sit in one row at y −170; five or six wrap
			// into a top row of three and a lower row at y −235.
			switch( count ) {
				case 1:
					m_UnlockItemList[0].parent.localPosition 	= new Vector3(0f, -170f, 1f);
				break;
				case 2:
					m_UnlockItemList[0].parent.localPosition 	= new Vector3(-125f, -170f, 1f);
					m_UnlockItemList[1].localPosition 			= new Vector3( 125f, -170f, 1f);
				break;
				case 3:
					m_UnlockItemList[0].parent.localPosition 	= new Vector3(-250f, -170f, 1f);
					m_UnlockItemList[1].localPosition 			= new Vector3(   0f, -170f, 1f);
					m_UnlockItemList[2].localPosition 			= new Vector3( 250f, -170f, 1f);
				break;
				case 4:
					m_UnlockItemList[0].parent.localPosition 	= new Vector3(-375f, -170f, 1f);
					m_UnlockItemList[1].localPosition 			= new Vector3(-125f, -170f, 1f);
					m_UnlockItemList[2].localPosition 			= new Vector3( 125f, -170f, 1f);
					m_UnlockItemList[3].localPosition 			= new Vector3( 375f, -170f, 1f);
				break;
				case 5:
					m_UnlockItemList[0].parent.localPosition 	= new Vector3(-250f, 0f, 0f);
					m_UnlockItemList[1].localPosition 			= new Vector3(   0f, 0f, 0f);
					m_UnlockItemList[2].localPosition 			= new Vector3( 250f, 0f, 0f);
					m_UnlockItemList[3].localPosition 			= new Vector3(-125f, -235f, 0f);
					m_UnlockItemList[4].localPosition 			= new Vector3( 125f, -235f, 0f);
				break;
				case 6:
					m_UnlockItemList[0].parent.localPosition 	= new Vector3(-250f, 0f, 0f);
					m_UnlockItemList[1].localPosition 			= new Vector3(   0f, 0f, 0f);
					m_UnlockItemList[2].localPosition 			= new Vector3( 250f, 0f, 0f);
					m_UnlockItemList[3].localPosition 			= new Vector3(-250f, -235f, 0f);
					m_UnlockItemList[4].localPosition 			= new Vector3(   0f, -235f, 0f);
					m_UnlockItemList[5].localPosition 			= new Vector3( 250f, -235f, 0f);
				break;
			}
		}
	}

	//　アニメーションを再生する
	private void UIAnimation( string type, int itemCount = 0 ) {
		// The pedestal is counted as two here (three minus one). Pedestal plus two items gives 5,
		// then 4, and keeps the one-row animations; pedestal plus three gives 6, then 5, and picks
		// the two-row set, matching the thresholds in SetIconPos.
		if( m_AnimalGetFlag ) {
			itemCount--;
			m_AnimalSubItem0.Play("SubItem0Animation");
			m_AnimalSubItem1.Play("SubItem1Animation");
		}
		m_CloseButton.animation.Play("CloseButtonAnimation");
		if( 4 < itemCount ) {
			foreach( Transform t in transform ) {
				// Each child first tries "<name>_<type>2Animation", e.g. "Star_start2Animation",
				// and falls back to "<name>_<type>Animation" when that clip is missing.
				string animationName = t.name + "_" + type + "2Animation";
				if( t.animation != null ) {
					if( t.animation[animationName] != null ) {
						t.animation.Play(animationName);
					} else {
						animationName = t.name + "_" + type + "Animation";
						if( t.animation[animationName] != null ) {
							t.animation.Play(animationName);
						}
					}
				}
				// Children of ItemIconBox animate only when they are active and have the named
				// clip, so hidden slots are skipped.
				if( t.name == "ItemIconBox" ) {
					foreach( Transform child in t ) {
						animationName = child.name + "_" + type + "Animation";
						if( child.animation != null && child.gameObject.activeSelf && child.animation[animationName] != null ) {
							child.animation.Play(animationName);
						}
					}
				}
			}
		}
		else {
			foreach( Transform t in transform ) {
				string animationName = t.name + "_" + type + "Animation";
				if( t.animation != null && t.animation[animationName] != null ) {
					t.animation.Play(animationName);
				}
				if( t.name == "ItemIconBox" ) {
					foreach( Transform child in t ) {
						animationName = child.name + "_" + type + "Animation";
						if( child.animation != null && child.gameObject.activeSelf && child.animation[animationName] != null ) {
							child.animation.Play(animationName);
						}
					}
				}
			}
		}
	}

	//　レベルアップ時に獲得するアイテムよりレベルアップ専用のおしゃべりに変更
	private string	GetLevelUpText( LevelController param, int level, List<ItemList> unlockItems ) {
		ItemListParam	itemParam	= GameController.sInstance.m_ItemList;
		string			text		= string.Empty;

		// Comment types other than COMMENT0 and COMMENT24 give just their localized string. Those
		// two build a list of unlocked names instead: buildings, barn and silo items for COMMENT0,
		// decorations for COMMENT24.
		string levelUpComment = param.Param[level].CommentType;
		if ( levelUpComment != "COMMENT0" && levelUpComment != "COMMENT24" ) {
			text = GameString.GetString(levelUpComment); // レベルアップのコメント
		}

		// LvUp時に新規オープンする建物か家畜か装飾アイテムがあれば表示
		if( levelUpComment == "COMMENT0" ) {
			// Only one name is listed when more than four slots are filled, otherwise up to two,
			// and the loop stops once that many names are added.
			int	maxUnlockedItemsCount	= unlockItems.Count(c => c != ItemList.NONE) > 4 ? 1 : 2;
			int	unlockedItemsCount		= 0;
			foreach( ItemList i in unlockItems ) {
				if( i != ItemList.NONE ) {
					if( itemParam.Param[(int)i].IsBarnItem ||
						itemParam.Param[(int)i].IsSiloItem ||
						itemParam.Param[(int)i].ShopType == ShopType.BUILDING ) {
						if( text == string.Empty ) {
							// Outside English the names come first, joined by " CONNECTION0 ",
							// with the comment appended last. In English the comment comes first,
							// followed by " A" + CONNECTION0 + " B". When nothing matches, the
							// result is just the comment string.
							if( Property.LanguageIndex != Property.LANGUAGES.EN ) {
								text += GameString.GetStringInSentence( i.ToString() );
							}
							else {
								text += " " + GameString.GetStringInSentence( i.ToString() );
							}
						} else {
							if( Property.LanguageIndex != Property.LANGUAGES.EN ) {
								text = text + " " + GameString.GetString("CONNECTION0") + " " + GameString.GetStringInSentence( i.ToString() );
							}
							else {
								text = text + GameString.GetString("CONNECTION0") + " " + GameString.GetStringInSentence( i.ToString() );
							}
						}
						unlockedItemsCount++;
					}
				}
				if( unlockedItemsCount >= maxUnlockedItemsCount ) {
					break;
				}
			}
			if( Property.LanguageIndex != Property.LANGUAGES.EN ) {
				text += GameString.GetString("COMMENT0");
			}
			else {
				text = GameString.GetString("COMMENT0") + text;
			}
		}
		else
			// LvUP時に新規オープンする装飾アイテムがあれば表示
			if( levelUpComment == "COMMENT24" ) {
				// This repeats the COMMENT0 logic, but only decoration-shop items are counted as
				// matches.
				int	maxUnlockedItemsCount	= unlockItems.Count(c => c != ItemList.NONE) > 4 ? 1 : 2;
				int	unlockedItemsCount		= 0;
				foreach( ItemList i in unlockItems ) {
					if( i != ItemList.NONE && itemParam.Param[(int)i].ShopType == ShopType.DECORATION ) {
						if( text == string.Empty ) {
							if( Property.LanguageIndex != Property.LANGUAGES.EN ) {
								text += GameString.GetStringInSentence( i.ToString() );
							}
							else {
								text += " " + GameString.GetStringInSentence( i.ToString() );
							}
						} else {
							if( Property.LanguageIndex != Property.LANGUAGES.EN ) {
								text = text + " " + GameString.GetString("CONNECTION0") + " " + GameString.GetStringInSentence( i.ToString() );
							}
							else {
								text = text + GameString.GetString("CONNECTION0") + " " + GameString.GetStringInSentence( i.ToString() );
							}
						}
						unlockedItemsCount++;
					}
					if( unlockedItemsCount >= maxUnlockedItemsCount ) {
						break;
					}
				}
				if( Property.LanguageIndex != Property.LANGUAGES.EN ) {
					text += GameString.GetString("COMMENT24");
				}
				else {
					text = GameString.GetString("COMMENT24") + text;
				}
			}
		return text;
	}

	//　クラッカーのパーティクル表示
	private void ShowClackerParticle() {
		foreach(Transform t in m_Crackers) {
			ParticleEmitter p = t.GetComponent<ParticleEmitter>();
			if (p != null) {
				p.emit = true;
			}
		}
	}

	//　クラッカーのパーティクル非表示
	private void HideClackerParticle() {
		// Stops emission on every cracker child that has a ParticleEmitter; children without one
		// are skipped.
		foreach(Transform t in m_Crackers) {
			ParticleEmitter p = t.GetComponent<ParticleEmitter>();
			if (p != null) {
				p.emit = false;
			}
		}
	}

	//　画像の自動サイズ調整
	private Vector2 GetSpriteAutoScale(exSprite sprite, float rate = 150f) {
		// The longer side (height when it is greater, else width) is scaled to rate: a 300×200
		// sprite with rate 150 gives 0.5. A sprite of zero width and height divides by zero,
		// giving an infinite float scale.
		float standard = 0f;
		float scale = 0f;
		
		if (sprite.width - sprite.height < 0) {
			standard = sprite.height;
		} else {
			standard = sprite.width;
		}
		scale = rate / standard;
		return new Vector2(scale, scale);
	}

	/// <summary>
	/// Returns false to the base dialog's money query for this dialog.
	/// </summary>
	public override bool	IsMoneyEnable() {
		return false;
	}

	// テクスチャのロード
	private void FixedUpdate() {
		// Each pedestal sprite whose load has finished is reported to the sprite manager. Nothing
		// here clears the fields, so the report repeats on every fixed step after loading.
		if ( m_Animal1 != null ){
			if ( m_Animal1.IsLoadComplete() ){
				DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_Animal1);
			}
		}
		if ( m_Animal2 != null ){
			if ( m_Animal2.IsLoadComplete() ){
				DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_Animal2);
			}
		}
		if ( m_Animal3 != null ){
			if ( m_Animal3.IsLoadComplete() ){
				DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_Animal3);
			}
		}
	}
}
