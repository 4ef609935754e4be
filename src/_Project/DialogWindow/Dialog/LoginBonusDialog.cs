/*
 * Runs the daily login-bonus dialog. On opening it clones a row of thirty day sheets and sets each
 * one up as a past, current or future day by comparing it with LoginBonusModel.mark and itemList.
 * It then plays a chain of tweens: the sheet scrolls to today, the cat runs there, the chest
 * opens, and the item detail pops up. Each step starts the next through iTween oncomplete
 * callbacks that call a method on this object by name. Only the last step sets m_TouchFlag, which
 * lets Opened begin handling touch and scrolling. Closing gives the player today's item, may open
 * the news dialog, and destroys the cloned sheets so the next opening builds them again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LoginBonusDialog : DialogBase
{
		/// <summary>
		/// Values 1 to 6 are the fixed reward kinds. SetPresentSprite, GetSpriteIndex, GetItemName
		/// and SetLoginBonusItem also accept ids of 1000 or more, read as 1000 plus an ObjectId in
		/// GameController's item list.
		/// </summary>
		public enum ItemType
		{
				RUBYID = 1,
				EXPID,
				COINID,
				AXID,
				PICKELID,
				CATID,
		}

		public enum PageType
		{
				TOP,
				POPUP,
				NONE
		}

		public const string		HATENAIMG = "dialog_hatena";
		public const string		RUBYIMG = "Item0400";
		public const string		EXPIMG = "ExpStar";
		public const string		COINIMG = "Item0401";
		public const string		AXIMG = "Item0403";
		public const string		PICKELIMG = "Item0404";
		public const string		CATIMG = "";
		public const string		DECOIMG = "";
		public const string		CAT_WAIT = "waitflont";
		public const string		CAT_RUN = "runFlont";
		public const string		CAT_GLAD = "glad";
		private const float		SCROLLLIMIT = -7500f;
		private const float		SHEET1POSITION = 4550f;
		private const float		SHEET2POSITION = 3500f;
		private const float		SHEET3POSITION = 2550f;
		/// <summary>
		/// Number of day sheets: SetDialog clones days 3 up to this value, and SetPresentView walks
		/// days 1 up to it.
		/// </summary>
		private const int		POINTCOUNT = 30;
		private const float		ITEM_SINGLE_X_POS = -310f;
		private const float		ITEM_DOUBLE_X_POS = -340f;
		/// <summary>
		/// Holds the sheets cloned by SetDialog; FinishClose destroys them so the next opening does
		/// not add a second set.
		/// </summary>
		private List<GameObject>	m_InstantiateObjects = new List<GameObject>();
		/// <summary>
		/// Animation last requested for the cat; empty means none has been chosen yet, and
		/// SetCatAnim then falls back to CAT_WAIT.
		/// </summary>
		private string		m_CatAnimName = string.Empty;
		public PageType		m_PageType;
		public LoginBonusModel	m_LoginBonusModel;
		public GameObject	m_CatObject;
		public exAtlas		m_MainAtlas;
		public exAtlas		m_UIAtlas;
		public GameObject	m_SheetObject;
		public GameObject	m_Scroller;
		public GameObject	m_CloseButton;
		public GameObject	m_Cat;
		public GameObject	m_Star;
		public Transform	m_StarParticle;
		public GameObject	m_ItemDetailPopup;
		public TextMeshHelper	m_StartText;
		public TextMeshHelper	m_StarComment;
		public exSprite		m_TitleSprite;
		/// <summary>
		/// Stays false until ShowPresentDetail, so the touch, reverb and limit checks in Opened
		/// wait for the reveal to finish; FinishClose clears it again.
		/// </summary>
		private bool		m_TouchFlag;
		/// <summary>
		/// Sheet for the current day (Bonus_ plus mark), set in SetDialog and used as the scroll,
		/// cat and chest target.
		/// </summary>
		private GameObject	m_TodayTarget;

		/// <summary>
		/// SetDialog has to run here, because the animation started from FinishOpen reads
		/// m_TodayTarget.
		/// </summary>
		protected override void StartOpen()
		{
				m_StartText.SetTextByKeyString("LOGINBONUS_START", true, string.Empty);
				m_StarComment.SetTextByKeyString("LOGINBONUS_COMMENT", true, string.Empty);
				m_CloseButton.SetActive(false);
				m_Scroller.SetActive(false);
				SetLimit(SCROLLLIMIT);
				SetDialog();
				SoundManager.GetInstance().PlayJingle(SoundManager.JINGLE.DailyBonus);
				// Englishならタイトル画像差し替え
				if (Property.LANGUAGES.JP != Property.LanguageIndex) {
						// Any language other than JP gets the bonus_logo_en sprite, not only
						// English.
						m_TitleSprite.SetSprite( m_UIAtlas, m_UIAtlas.GetIndexByName("bonus_logo_en"), true );
				}
		}

		protected override void Open()
		{
		}

		protected override void FinishOpen()
		{
				StartLoginAnimation();
		}

		protected override void Opened()
		{
				if (m_TouchFlag == true) {
						CheckTouch();
						UpdateReverb();
						OverLimitCheck();
				}
				// Called without a name, SetCatAnim replays the current cat animation only once it
				// has stopped, which keeps the cat looping. The star below follows the sheet at
				// 1/16 of its offset: with the sheet at x -1120 the star sits at 450 + 70 = 520.
				SetCatAnim();
				
				// 星の位置を司会の左端に設定
				m_StarParticle.transform.localPosition = new Vector3(
						450f - m_SheetObject.transform.localPosition.x / 16f, // 縮小後の位置
						0,
						-1.5f
				);
		}

		protected override void StartClose()
		{
		}

		protected override void Close()
		{
		}

		/// <summary>
		/// Today's reward is given through SetLoginBonusItem. The news dialog opens only when the
		/// model's latestNewsId is newer than the player's and the player is above level 1;
		/// otherwise the news tutorial block is lifted.
		/// </summary>
		protected override void FinishClose()
		{
				ItemType itemType = (ItemType)m_LoginBonusModel.itemList[m_LoginBonusModel.mark-1].id;
				int num = m_LoginBonusModel.itemList[m_LoginBonusModel.mark-1].count;
				SetLoginBonusItem();
				// 未読のニュースがあれば、それを表示
				if (PlayerController.GetLatestNewsId() < m_LoginBonusModel.latestNewsId && 1 < PlayerController.GetLevel()) {
						// OpenNewsDialog is called by name through Invoke, so renaming it breaks
						// this call.
						Invoke ("OpenNewsDialog", 0.1f); // 少しディレイ
				} else {
						TutorialLine.StopTutorialByNews = false;
				}
				m_TouchFlag = false;
				m_CatAnimName = string.Empty;
				// StartLoginAnimation uses a relative MoveBy, so the sheet must start from zero
				// again for today's sheet to land at x 280.
				m_SheetObject.transform.localPosition = Vector3.zero;
				// Scale zero keeps ClosePresentDetail from playing the close animation until the
				// popup has fully opened again.
				m_ItemDetailPopup.transform.localScale = new Vector3(0f, 0f, 1f);
				foreach (GameObject current in m_InstantiateObjects) {
						Object.Destroy(current);
				}
				TutorialLine.StopTutorial = false;
				WebRequest.sInstance.SendSeedCounts();
				gameObject.SetActive(false);
		}

		// 今回開こうとしているニュースをすでに読んでいるかどうか
		bool HasCurrentNewsRead {
				get {
						return false;
				}
		}

		private void OpenNewsDialog ()
		{
				WebRequest.sInstance.OpenNewsDialogCoroutine(m_LoginBonusModel.latestNewsId);
		}

		public void ButtonPressed (ButtonManager iButton)
		{
		}

		public override void ButtonReleased (ButtonManager iButton)
		{
			// Buttons are matched by their GameObject name, so renaming one in the scene stops its
			// case from running.
			switch (iButton.name) {
			case "BackButton":
				BackButtonLogic();
				break;
			case "CloseButton":
				UIController.CloseDialog(gameObject.name);
				break;
			case "Stamp":
				LoginBonusPopupDialog dialog = UIController.GetDialog<LoginBonusPopupDialog>("DialogLoginBonusPopup");
				if(dialog != null)
				{
					dialog.m_LoginBonusModel = this.m_LoginBonusModel;
					// The stamp's visible number is the 1-based day, so day 4 reads itemList[3].
					// The popup receives that item's atlas index, not its type.
					int num = int.Parse(iButton.transform.FindChild("StampNumberText").GetComponent<TextMesh>().text);
					LoginBonusDialog.ItemType itemType = (LoginBonusDialog.ItemType)this.m_LoginBonusModel.itemList[num - 1].id;
					dialog.m_IconSpriteIndex = this.GetSpriteIndex(itemType);
					UIController.OpenDialog("DialogLoginBonusPopup");
				}
				break;
			case "Star":
					ClosePresentDetail();
					break;
			}
		}

		private void SetDialog()
		{
				// ソース画像＝ベースシート配置
				GameObject source1 = m_SheetObject.transform.FindChild("Base1").gameObject;
				GameObject source2 = m_SheetObject.transform.FindChild("Base2").gameObject;
				// 本数分のシートを配置
				for (int i = 3; i <= POINTCOUNT; i++) {
						// isEven is true for odd days, so day 3 clones Base1 at y -120 and day 4
						// clones Base2 at y -50. The x position is the day times 280, e.g. day 3
						// at 840.
						bool isEven = 0 < i % 2;
						GameObject obj = (GameObject)Object.Instantiate(isEven ? source1 : source2);
						obj.SetActive(true);
						obj.name = "Bonus_" + i;
						obj.transform.parent = m_SheetObject.transform;
						obj.transform.localPosition = new Vector3((i * 280), isEven ? -120 : -50, -1f);
						obj.transform.localScale = Vector3.one;
						obj.transform.FindChild("Number").GetComponent<TextMeshHelper>().SetText(i.ToString());
						// No sheet follows the last day, so its border is hidden.
						if (i == POINTCOUNT) obj.transform.FindChild("border").gameObject.SetActive(false);
						m_InstantiateObjects.Add(obj);
				}
				// 当日のシートを取得
				m_TodayTarget = m_SheetObject.transform.FindChild("Bonus_" + m_LoginBonusModel.mark).gameObject;
				
				// 猫配置
				Vector3 basePos = m_SheetObject.transform.FindChild("Bonus_" + (m_LoginBonusModel.mark-1) ).localPosition;
				// The cat starts under the previous day's sheet; MoveCat later runs it to today's.
				m_Cat.transform.localPosition = basePos+new Vector3( 0, -70f,-4f );
				
				// プレゼントビュー管理
				SetPresentView();
		}

		private void SetPresentView()
		{
				// 本数分のシート配下を取得
				var objs = m_SheetObject.GetComponentsInChildren<Transform>().Where(c => c.name.Contains("Bonus_") );
				
				// Each day falls into one of three cases by comparing its number with mark.
				// Earlier days show an opened chest with no item. The current day shows a closed
				// chest with its item hidden at scale zero, for OpenPresent to grow. Later days
				// show a closed chest with their item floating above it.
				for (int i = 1; i <= POINTCOUNT; i++) {
						// 履歴から用紙を探す
						Transform sheet = m_SheetObject.transform.FindChild("Bonus_" + i);
						// 履歴の取得本数で比較
						if (i < m_LoginBonusModel.mark) {
								// 宝箱以外をすべて非表示
								foreach (Transform c in sheet) {
										switch (c.name) {
										case "GetItem":
												c.gameObject.SetActive(false);
												break;
										case "Present":
												// 宝箱移動
												c.localPosition = new Vector3(20f, -30f, -1f);
												// フタ
												Transform lid = c.FindChild("Futa");
												// Together with the chest shifted 20 to the right,
												// moving the lid aside and tilting it 20 degrees
												// draws the chest as already opened.
												lid.localPosition = new Vector3(-50f, -50f, -0.1f);
												lid.localEulerAngles = new Vector3(0f, 0f, 20f);
												break;
										}
								}
								continue;
						} // その日の処理
						if (i == m_LoginBonusModel.mark) {
								ItemType itemType = (ItemType)m_LoginBonusModel.itemList[i - 1].id;
								foreach (Transform c in sheet) {
										switch (c.name) {
										case "GetItem":
												SetPresentSprite(c.GetComponent<ItemIconSprite>(), itemType);

												// Scale zero hides the item until OpenPresent scales
												// it back up to one.
												c.localScale = Vector3.zero;
												c.gameObject.SetActive(true);
												
												// アイテム個数の配置
												int count = m_LoginBonusModel.itemList[i - 1].count;
												SetItemCountText(itemType, count, c.FindChild("ItemCount").GetComponent<TextMeshHelper>());
												// 外光の表示
												c.FindChild("BackLight").gameObject.SetActive(true);
												break;
										case "Present":
												// 宝箱移動
												c.localPosition = new Vector3(0f, -30f, -1f);
												// フタ
												Transform lid = c.FindChild("Futa");
												lid.localPosition = new Vector3(0f, 0f, -0.1f);
												lid.localEulerAngles = Vector3.zero;
												break;
										}
								}
								// The detail popup is filled in now, so ShowPresentDetail only has
								// to play its open animation.
								foreach (Transform child in m_ItemDetailPopup.transform) {
										switch (child.name) {
										case "Item":
												child.GetComponent<exSprite>().color = Color.white;
												child.GetComponent<exSprite>().CancelLoad();
												child.GetComponent<ItemIconSprite>().SetSprite2(GetItemName(itemType));
												int itemCount = m_LoginBonusModel.itemList[i-1].count;
												// The x position depends on the count, e.g. a count
												// of 3 uses -340 and a count of 1 uses -310.
												float xOffset = 1 < itemCount ? ITEM_DOUBLE_X_POS : ITEM_SINGLE_X_POS;
												child.localPosition = new Vector3(xOffset, 170f, -1f);
												SetItemCountText(itemType, itemCount, child.FindChild("ItemCount").GetComponent<TextMeshHelper>());
												child.FindChild("ItemName").GetComponent<TextMeshHelper>().SetTextByKeyString(GetItemName(itemType).ToString(), true, string.Empty);
												break;
										}
								}
								continue;
						} // その日ではない未来日の処理
						foreach (Transform c in sheet) {
								switch (c.name) {
								case "GetItem":
										// アイテム内容取得
										ItemType itemType = (ItemType)m_LoginBonusModel.itemList[i - 1].id;
										// スプライト設定
										ItemIconSprite iis = c.GetComponent<ItemIconSprite>();
										// もしアイテム画像があったら初期化
										if(null != iis) iis.InitColor(); 
										SetPresentSprite(iis, itemType);
										// アイテム個数の配置
										int count = m_LoginBonusModel.itemList[i-1].count;
										SetItemCountText(itemType, count, c.FindChild("ItemCount").GetComponent<TextMeshHelper>());
										// 外光の非表示
										c.FindChild("BackLight").gameObject.SetActive(false);
										// ふわふわアニメ実行開始
										c.gameObject.SetActive(true);
										// A random delay of 0 to 1 second puts each future item's
										// 2-second ping-pong float out of step with the others.
										float wait = UnityEngine.Random.value;
										iTween.MoveBy(c.gameObject, iTween.Hash("y", 10f, "time", 2f, "delay", wait, "easetype", "easeInOutQuad", "looptype", "pingpong"));
										break;
								case "Present":
										// 宝箱移動
										c.localPosition = new Vector3(0f, -30f, -1f);
										// フタ
										Transform lid = c.FindChild("Futa");
										lid.localPosition = new Vector3(0f, 0f, -0.1f);
										lid.localEulerAngles = Vector3.zero;
										break;
								}
						}
				}
		}

		// 取得個数の表示
		private void SetItemCountText (ItemType item, int count, TextMeshHelper text)
		{
				// 円とルビーは常時表示
				if (item == ItemType.COINID || item == ItemType.RUBYID) {
						text.SetText(count.ToString());
				} else if (1 < count) {
						// Other items show a count only when it is above 1: an axe count of 3
						// reads x3 and a count of 1 shows nothing, while 1 coin still reads 1.
						text.SetText("x" + count);
				} else {
						text.SetText(string.Empty);
				}
		}

		private void BackButtonLogic()
		{
				if (m_PageType == PageType.TOP) {
				} else if (m_PageType == PageType.POPUP) {
				}
		}

		// 内容物のスプライトを設定
		private void SetPresentSprite (ItemIconSprite sprite, ItemType itemType)
		{
				if (itemType == ItemType.RUBYID) {
						sprite.SetSprite2(ItemList.RUBY, new Vector2(90, 90));
				} else if (itemType == ItemType.COINID) {
						sprite.SetSprite2(ItemList.COIN, new Vector2(100, 100));
				} else if (itemType == ItemType.AXID) {
						sprite.SetSprite2(ItemList.AX, new Vector2(150, 150));
				} else if (itemType == ItemType.PICKELID) {
						sprite.SetSprite2(ItemList.PICKAX, new Vector2(150, 150));
				} else {
                        ItemListParam lParam = GameController.sInstance.m_ItemList;
                        // Ids from 1000 up name an item-list entry by ObjectId, e.g. 1012 selects
                        // ObjectId 12, drawn at 180 by 180. Every match is applied in turn, so the
                        // last one wins. With no match, or with an id below 1000 such as EXPID or
                        // CATID, the sprite is left unchanged.
                        if ((int)itemType >= 1000) {
                            // Index変換
                            int itemId = (int)itemType - 1000;
                            foreach (var param in lParam.Param.Where(c=>c.ObjectId == itemId)) {
                                sprite.SetSprite2(param.ObjectName, new Vector2(180, 180));
                            }
                        }
				}
		}
		// 用紙に取得させるスプライト
		private int GetSpriteIndex (ItemType itemType)
		{
				if (itemType == ItemType.RUBYID) {
						return m_MainAtlas.GetIndexByName(RUBYIMG);
				}
				if (itemType == ItemType.COINID) {
						return m_MainAtlas.GetIndexByName(COINIMG);
				}
				if (itemType == ItemType.AXID) {
					return m_MainAtlas.GetIndexByName (AXIMG);
				} 
				if (itemType == ItemType.PICKELID) {
						return m_MainAtlas.GetIndexByName(PICKELIMG);
				}
                // For example, 1012 looks up the atlas sprite named Item12; kinds not handled here
                // return -1.
                if((int)itemType >= 1000) {
                    // Index変換
                    int itemId = (int)itemType - 1000;
                    return m_MainAtlas.GetIndexByName("Item"+itemId);
                }
				return -1;
		}

		private ItemList GetItemName(ItemType itemType) {
			if (itemType == ItemType.RUBYID) {
				return ItemList.RUBY;
			}
			if (itemType == ItemType.COINID) {
				return ItemList.COIN;
			}
			if (itemType == ItemType.AXID) {
				return ItemList.AX;
			} 
			if (itemType == ItemType.PICKELID) {
				return ItemList.PICKAX;
			}
			if((int)itemType >= 1000) {
				// Index変換
				int itemId = (int)itemType-1000;
				// Returns the name of the first matching entry; with no match the method falls
				// through to ItemList.NONE.
				foreach(var itemList in GameController.sInstance.m_ItemList.Param.Where(c=>c.ObjectId==itemId).Select(c=>c.ObjectName)) {
						return itemList;
				}
			}
			return ItemList.NONE;
		}

		// 猫を指定の座標に生成
		private void CreateCat (Vector3 iPos,Transform iParent)
		{
				// The clone is placed at local position iPos under iParent and is not added to
				// m_InstantiateObjects.
				GameObject obj = (GameObject)Object.Instantiate(m_CatObject);
				obj.transform.parent = iParent;
				obj.transform.localPosition = iPos;
		}
		// ダイアログが開いた時のアニメーション
		private void StartLoginAnimation ()
		{
				// Shifts the sheet so today's sheet ends at local x 280, assuming the sheet starts
				// at zero. For mark 5 (at x 1400) the sheet moves by -1120.
				float moveX = -m_TodayTarget.transform.localPosition.x + 280;
				// When this one-second move ends, iTween calls MoveCat by name on this object.
				iTween.MoveBy(m_SheetObject, iTween.Hash(
						"x", moveX,
						"time", 1f,
						"easetype", "easeInOutQuart",
						"oncomplete", "MoveCat",
						"oncompletetarget", gameObject));
		}

		private void MoveCat ()
		{
			SetCatAnim(CAT_RUN);
			// The target is in world space, read from today's sheet after the scroll has finished:
			// 80 to the left of it and 70 below.
			Vector3 target = m_TodayTarget.transform.position + new Vector3(-80f, -70f, -5f);
			iTween.MoveTo(m_Cat,
						iTween.Hash(
								"position", target,
								"time", 1f,
								"easetype", "linear",
								"oncomplete", "OpenPresent",
								"oncompletetarget", gameObject));
		}

		// プレゼントを開く
		private void OpenPresent ()
		{
				// 開始位置はディレイ系を開始に合わせておく

				SetCatAnim(CAT_WAIT);
				// delayTime adds up each tween's length so the steps play in order on one
				// timeline. The shake runs from 0 to 0.5 s, the stretch to 0.8 and the shrink to
				// 1.0. The lid starts at 0.9, 0.1 s early so it overlaps the shrink, and the item
				// rises and grows from 1.0 to 1.3.
				float delayTime = 0f;
				float time = 0f;
				// シェイク
				time = 0.5f;
				iTween.ShakePosition(m_TodayTarget.transform.FindChild("Present").gameObject, iTween.Hash("amount", new Vector3(10f, 10f, 0f), "time", time, "delay", delayTime));
				delayTime += time;
				// 拡大(引き延ばし)
				time = 0.3f;
				iTween.ScaleTo(m_TodayTarget.transform.FindChild("Present").gameObject, iTween.Hash("x", 1.5f, "y", 0.5f, "time", time, "delay", delayTime));
				delayTime += time;
				// 拡大(収縮)
				time = 0.2f;
				iTween.ScaleTo(m_TodayTarget.transform.FindChild("Present").gameObject, iTween.Hash("x", 1f, "y", 1f, "time", time, "delay", delayTime));
				delayTime += time;
				// フタ移動
				Vector3 tempFuta = m_TodayTarget.transform.FindChild("Present/Futa").position;
				Vector3[] pathFuta = new Vector3[2];
				pathFuta[0] = new Vector3(tempFuta.x - 20, tempFuta.y + 80, tempFuta.z);
				pathFuta[1] = new Vector3(tempFuta.x - 40, tempFuta.y - 50, tempFuta.z);
				time = 0.3f;
				iTween.MoveTo(m_TodayTarget.transform.FindChild("Present/Futa").gameObject, iTween.Hash("path", pathFuta, "time", time, "delay", delayTime - 0.1f, "easetype", "linear"));
				iTween.RotateTo(m_TodayTarget.transform.FindChild("Present/Futa").gameObject, iTween.Hash("z", 15f, "time", time, "delay", delayTime - 0.1f, "easetype", "linear"));
				// オブジェクト移動
				GameObject temp = m_TodayTarget.transform.FindChild("GetItem").gameObject;
				Vector3[] path = new Vector3[2];
				// The item rises from 100 units below its resting place while scaling up from the
				// zero scale set in SetPresentView.
				path[0] = temp.transform.position + new Vector3(0, -100, 0);
				path[1] = temp.transform.position;

				// Only the scale tween that follows has an oncomplete, which calls
				// ShowPresentDetail.
				iTween.MoveTo(temp, iTween.Hash("path", path, "time", time, "delay", delayTime, "easetype", "linear"));
				// 拡大
				iTween.ScaleTo(temp, iTween.Hash("scale", Vector3.one, "time", time, "delay", delayTime, "easetype", "linear", "oncomplete", "ShowPresentDetail", "oncompletetarget", gameObject));

				delayTime += time;
		}

		// プレゼントの中身を表示
		private void ShowPresentDetail ()
		{
				SetCatAnim(CAT_GLAD);

				m_TouchFlag = true;
				m_Star.GetComponent<exSpriteAnimation>().Play("StarAnime");
				m_Star.GetComponent<Star>().EnabledTap = true;

				// ポップアップ開く
				m_ItemDetailPopup.animation.Play("OpenDialog");
				// 閉じるボタン表示
				m_CloseButton.SetActive(true);
				// うごーく
				iTween.MoveBy(m_ItemDetailPopup, iTween.Hash("y", 10f, "time", 2f, "easetype", "easeInOutQuad", "looptype", "pingpong"));
		}
		// プレゼントの中身を隠す
		private void ClosePresentDetail ()
		{
				// The exact comparison with scale one means the close animation plays only once
				// the popup has fully opened. It does not play mid-animation or after FinishClose
				// has shrunk the popup.
				if (Vector3.Distance(m_ItemDetailPopup.transform.localScale, Vector3.one) == 0) {
						m_ItemDetailPopup.animation.Play("CloseDialog");
				}
		}
		
		// アニメーション切り替えで音再生
		private void SetCatAnim (string animName = "")
		{
				exSpriteAnimation anim = m_Cat.GetComponent<exSpriteAnimation>();
		
				// Passing a name switches to that animation and plays it at once. With no name,
				// the stored animation is replayed only if it has stopped, defaulting to CAT_WAIT
				// when none has been chosen.
				if (animName != string.Empty) {
						m_CatAnimName = animName;
				} else {
						if (anim.IsPlaying(m_CatAnimName)) return;
						if (m_CatAnimName == string.Empty)
								m_CatAnimName = CAT_WAIT;
				}
				anim.Play(m_CatAnimName);
		}

		// ログインボーナスのアイテムを取得
		public void SetLoginBonusItem ()
		{
				// Reads the same day entry (mark-1) that the dialog revealed, so the reward given
				// matches the one shown.
				ItemType itemType = (ItemType)this.m_LoginBonusModel.itemList[this.m_LoginBonusModel.mark-1].id;
				int count = this.m_LoginBonusModel.itemList[this.m_LoginBonusModel.mark-1].count;
				if (itemType == ItemType.RUBYID) {
				} else if (itemType == ItemType.COINID) {
						// コイン取得
						PlayerController.AddMoney(count);
				} else if (itemType == ItemType.AXID) {
					// おの取得
					PlayerController.AddItemCount (ItemList.AX, count);
				} else if (itemType == ItemType.PICKELID) {
						// つるはし取得
						PlayerController.AddItemCount(ItemList.PICKAX, count);
				} else if ((int)itemType >= 1000) {
                        // Index変換
                        int itemId = (int)itemType - 1000;
                        ItemListParam lParam = GameController.sInstance.m_ItemList;
                        // Only the first matching entry is given, once per count: a count of 3
                        // adds it three times to both the box list and the shop's yet-count list.
                        foreach (var itemList in lParam.Param.Where(c=>c.ObjectId==itemId).Select(c=>c.ObjectName)) {
                            // 所持数初期化
                            for(int i=0;i<count;i++) {
                                PlayerController.AddBoxItemList(itemList);
                                // ショップ用に購入したアイテム情報を持っておく
                                ShopLevelController.AddYetCountItem(itemList);
                            }
                            break;
                        }
				}
		}

		public override bool IsMoneyEnable ()
		{
				return false;
		}
}
