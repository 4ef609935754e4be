/*
 * Runs one tutorial as a chain of numbered steps: TutorialParts must declare a nested StateList
 * enum whose value names match instance methods, and Setup collects those methods by reflection
 * into an array indexed by enum value, with Progress as the index. A step method typically arms
 * one or more wait fields, such as a popup type, button type, shop item or building type. The
 * overridden TutorialBase callbacks compare each incoming event with those fields and call
 * NextTutorial or PrevTutorial. Every transition goes through _SetTutorial, which runs _Clear
 * first, so a step must re-arm its waits each time it is entered. While the state is RUNNING,
 * Update keeps the shop item arrow placed, checks for abort and scales the advertise target up and
 * down; quitting clears the waits, saves Progress, notifies line and destroys the GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using System;

// 実装側が追加するクラス
public class TutorialBase2<TutorialParts> : TutorialBase
{
	// 進捗（一つ進めるごとに1増える。）
	[SerializeField]
	int m_progress = -1;

	// 前のチュートリアルに戻る際に戻すステップ数
	protected int PrevTutorialOffset = 1;

	// リフレクション用の配列
	MethodInfo[] tutorials;

	// チュートリアルを終了したらtrue
	bool quit = false;

	// チュートリアル移行フラグ(演出の都合上bool)
	bool ___delay = false;

	// popupのオープンを待つ場合のタイプ
	Tutorial.PopupType waitPopupType = Tutorial.PopupType.NONE;

	// popupのオープンを待つ場合のポップアップの名前
	string waitPopupTypeTarget;

	// ショップが開くのを待つ場合true
	bool nextByOpenShopDialog = false;

	// なんちゃらを手に入れると進むフラグ
	string nextByShopItem = string.Empty;

	// アイテムを押すと購入ダイアログが開く場合
	bool shopItemPurchase = true;

	// ショップの赤い点を出す場合true
	bool activeShopButton = false;

	// ショップのアイテムのTransform
	Transform shopItem;

	// ショップのあけぼので購入ボタンを表示したらtrue
	bool opendShopAkindo = false;

	// ダイアログが開いたらtrue(閉じたら元に戻す)
	bool openedDialog = false;

	// ダイアログにも一緒に表示するプレハブ
	GameObject dialogObject = null;

	// ダイアログが閉じきるのを待つ場合上にフラグを戻す
	bool lockingDialog = false;

	// BGが終了し次第アニメーション再生
	string playAnimeOnFinishBGOpen = null;

	// タップ可能になる建築物のタイプ
	Tutorial.BuildingType waitBuildingType;

	// 決定ボタンのタップを待つ場合のボタンの名前
	string waitDecideButton = string.Empty;

	// 猫のセリフを一度表示したらtrueにする
	HashSet<string> alreadySpeech = new HashSet<string>();

	// キャラを動かす場合にその変数を応答するオブジェクトの座標に合わせていく
	Vector3 beforeObjectPosition = Vector3.zero;

	// ダイアログを一度表示したらtrueにする
	HashSet<string> alreadyDialog = new HashSet<string>();

	// ポップアップアイテムを表示したらここに上げて、タップされたらクリア
	string waitTapPopupItem = string.Empty;

	// ボタンのタップを待つ
	Tutorial.ButtonType waitButtonType = Tutorial.ButtonType.NONE;

	// 拡張フィールドのタップを待つ
	int waitExtendFieldId = -1;

	// アイテムを取得するまで待つ
	ItemList waitGetItem = ItemList.NONE;

	// ダイアログを開き終わるまで待つ
	string waitFinishOpenDialog = string.Empty;

	// オブジェクトの購入を終えるまで待つ
	string waitPurchaseObject = string.Empty;

	// 拡大するTransformのオリジナルメモ
	Vector3 advertiseBeginScale = Vector3.one;

	// あげぼの拡大時の矢印のオフセット
	Vector3 advertiseTutorialArrowOffset = Vector3.zero;

	// あげぼの拡大時の矢印
	Transform adverticeTutorialArrow;

	// あげぼの拡大のアニメーションに使う時間を記録
	float advertiseTimer = 0;

	// 拡大するTranform(nullの場合拡大しない)
	Transform adverticeScaleTarget = null;

	// 拡大するTranformに掛ける値
	float adverticeScale = 1f;

	// 拡大するTranformに掛ける最大値
	float maxAdvertiseScale = 1f;

	// 注文が完了するのを待つ
	bool waitOrderShopOpened = false;

	// 注文が受け取り完了するのを待つ
	bool waitClearOrder = false;

	// オブジェクトをただ追跡するか(GameCamera)
	bool cameraTracking = false;

	// 進捗
	public int Progress
	{
		// Progress is the index of the step last entered; Setup sets it one below the step to run,
		// because NextTutorial adds one before moving.
		get { return m_progress; }
		private set { m_progress = value; }
	}

	// 初期化
	void _Reset()
	{
		// Unlike _Clear, this also resets nextByOpenShopDialog, nextByShopItem and
		// activeShopButton, and it leaves arrowCountOnShopButton and the arrows untouched.
		nextByOpenShopDialog = false;
		nextByShopItem = string.Empty;
		openedDialog = false;
		playAnimeOnFinishBGOpen = null;
		waitTapPopupItem = string.Empty;
		waitClearOrder = false;
		waitPopupType = Tutorial.PopupType.NONE;
		waitBuildingType = Tutorial.BuildingType.NONE;
		waitButtonType = Tutorial.ButtonType.NONE;
		shopItem = null;
		waitOrderShopOpened = false;
		opendShopAkindo = false;
		waitDecideButton = string.Empty;
		waitExtendFieldId = -1;
		activeShopButton = false;
		waitFinishOpenDialog = string.Empty;
		waitGetItem = ItemList.NONE;
		waitPurchaseObject = string.Empty;
		shopItemPurchase = true;

		ResetAdvertise();
		waitPopupTypeTarget = null;

		// Back to the default, so PrevTutorial steps back by exactly one.
		PrevTutorialOffset = 1;

		_DestroyDialog();

		// Setup overwrites this straight away, except on the skip path, where SaveProgress then
		// stores 0.
		Progress = 0;
	}

	// ステート列挙体
	static Type _GetStateListType()
	{
		// For TutorialParts "Foo" with AssemblyQualifiedName "Foo, Asm, ...", inserting at
		// Name.Length gives "Foo+StateList, Asm, ...", the runtime name of a nested type. The
		// insert point is right only when the full name starts with the simple name, meaning no
		// namespace and no enclosing type. If nothing matches, Type.GetType returns null.
		Type t = typeof(TutorialParts);
		string name = t.AssemblyQualifiedName;
		name = name.Insert(t.Name.Length, "+StateList");
		return Type.GetType(name);
	}

	// メソッドリストの初期化
	void _SetupMethodList()
	{
		Type t = typeof(TutorialParts);
		Type s_type = _GetStateListType();
		// The array length is the count of enum values and each method is stored at (int)value, so
		// StateList values must run 0..N-1 with no gaps.
		Array names = Enum.GetValues(s_type);
		tutorials = new MethodInfo[names.Length];
		foreach (object value in names)
		{
			string s = Enum.GetName(s_type, value);
			// Each enum name must match exactly one public or non-public instance method; when
			// nothing matches, GetMethod returns null and that slot stays null until _SetTutorial
			// invokes it.
			MethodInfo m = t.GetMethod(s, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			tutorials[(int)value] = m;
		}
	}

	// CSVがパースされた後に追加フィールドにまつわる初期化
	public override void Setup(int progress)
	{
		// _Reset and the method list must be in place before any step runs, and the state must be
		// RUNNING, because _SetTutorial does nothing otherwise.
		_Reset();
		_SetupMethodList();
		CurrentState = State.RUNNING;

		if (TutorialSkipController.I.IsTutorialSkip(Name, PlayerController.GetUserId()))
		{
			// A server-side skip runs the skip hook and quits at once, so no step method is
			// invoked.
			OnTutorialSkipFromServer();
			QuitTutorial();
		}
		else
		{
			// Worked cases with 10 steps: progress 0 or less gives Progress -1 and step 0 runs;
			// progress 3 gives Progress 2 and step 3 runs; progress 12 gives Progress 9,
			// NextTutorial moves to 10, and _SetTutorial quits.
			if (progress <= 0)
			{
				TutorialLog.StartTutorial(Name);

				OnTutorialStart();

				Progress = -1;
			}
			else if (progress < tutorials.Length)
			{
				OnTutorialResume(progress);
				Progress = progress - 1;
			}
			else
			{
				Progress = tutorials.Length - 1;
			}

			NextTutorial();
		}
	}

	// 進捗をセーブする
	protected void SaveProgress()
	{
		// Stores Progress under this line's name. Quitting calls it, and subclasses may call it
		// mid-tutorial to persist a resume point.
		TutorialSaveManager.SetCurrentTutorialSubState(line.GetLineName(), Progress);
	}

	// ゲームオブジェクトが破棄されたときにそのコンポーネントを停止する
	void OnDisable()
	{
		// The component destroys itself when disabled, so a disabled tutorial never runs Update or
		// callbacks again, even if re-enabled.
		Destroy(this);
	}

	// ステートの推移
	void _SetTutorial(int num)
	{
		// Outside RUNNING the call is ignored, but Progress may already have been moved by
		// NextTutorial or PrevTutorial.
		if (!Running())
		{
			return;
		}
		// The previous step's waits, arrows and scaling are torn down before the new index is set,
		// so nothing leaks from one step into the next.
		_Clear();

		Progress = num;
		// Going past the last index means every step has run, so the tutorial ends without
		// invoking a method.
		if (Progress >= tutorials.Length)
		{
			QuitTutorial();
			return;
		}

		// 途中でショップが開くリフレッシュして欲しくない
		if (Progress >= AkindoShopOpen && AkindoShopOpen >= 0)
		{
			// AkindoShopOpen is a step index, and a negative value turns this off. Each transition
			// at or beyond that index calls ActiveShopButton again.
			line.Controller.ActiveShopButton();
		}

		// ステート遷移
		tutorials[Progress].Invoke(this, new object[] { });
	}

	// ステート遷移時にクリア必須な情報
	void _Clear()
	{
		// Runs on every transition and on quit. It leaves nextByShopItem and nextByOpenShopDialog
		// alone; the shop callbacks clear those themselves.
		_IfUnlock();

		openedDialog = false;
		playAnimeOnFinishBGOpen = null;
		waitTapPopupItem = string.Empty;
		waitClearOrder = false;
		waitPopupType = Tutorial.PopupType.NONE;
		shopItem = null;
		waitBuildingType = Tutorial.BuildingType.NONE;
		waitButtonType = Tutorial.ButtonType.NONE;
		waitOrderShopOpened = false;
		opendShopAkindo = false;
		waitDecideButton = string.Empty;
		waitExtendFieldId = -1;
		waitFinishOpenDialog = string.Empty;
		waitGetItem = ItemList.NONE;
		waitPurchaseObject = string.Empty;
		shopItemPurchase = true;

		ResetAdvertise();
		waitPopupTypeTarget = null;
		waitTapToShop = false;

		// The shared cat-shop arrow flag is only reset when this instance set it in
		// SetArrowOnShop.
		if (arrowOnCatShop)
		{
			activeArrowOnCatShop = false;
			arrowOnCatShop = false;
		}

		// This undoes the increment made by SetArrowOnShopButtonAndWait for this step, keeping
		// arrowCountOnShopButton balanced.
		if (activeShopButton)
		{
			arrowCountOnShopButton--;
			activeShopButton = false;
		}

		// A step that raises PrevTutorialOffset affects only PrevTutorial calls made while that
		// step is current.
		PrevTutorialOffset = 1;

		_DestroyDialog();

		line.DeactiveUIArrow();
		line.DeactiveGameArrow();
	}

	// 指定した秒数待ってから指定したステートへ遷移する
	IEnumerator _MoveTutorial(int num, float delay)
	{
		// Cancelled by StopAllCoroutines in QuitTutorial. Until it fires, ___delay stays true and
		// the old step's wait fields stay set, because _Clear only runs inside _SetTutorial.
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		___delay = false;
		_SetTutorial(num);
	} 

	// チュートリアルを移行する
	protected void MoveTutorial(int num, float nextTutorialDelay = 0.0f)
	{
		// Once the tutorial has quit, every further move is ignored, including moves from late
		// callbacks.
		if (quit)
		{
			return;
		}
		if (nextTutorialDelay > 0f)
		{
			TutorialController.sInstance.UpdateResource(Name);
			___delay = true;
			StartCoroutine(_MoveTutorial(num, nextTutorialDelay));
		}
		else
		{
			TutorialController.sInstance.UpdateResource(Name);
			_SetTutorial(num);
		}
	}
	/// <summary>
	/// Lets a step pass a StateList value; Convert.ToInt32 yields its underlying number, which is
	/// also its array index.
	/// </summary>
	protected void MoveTutorial(Enum num, float nextTutorialDelay = 0.0f) { MoveTutorial(Convert.ToInt32(num), nextTutorialDelay); }

	// 次のチュートリアル
	protected void NextTutorial(float nextTutorialDelay = 0.0f)
	{
		int i;

		// Example: from Progress 2, Progress becomes 3 right away, even when the move is delayed,
		// and the step at index 3 runs.
		Progress = i = Progress + 1;
		MoveTutorial(i, nextTutorialDelay);
	}

	// 前のチュートリアル
	protected void PrevTutorial(float nextTutorialDelay = 0.0f)
	{
		// Example: in step 5 with the default offset, step 4 runs again from its start. Progress
		// must stay at least PrevTutorialOffset, because _SetTutorial only checks the upper bound.
		Progress -= PrevTutorialOffset;
		MoveTutorial(Progress, nextTutorialDelay);
	}

	// チュートリアルを中止する
	protected void QuitTutorial()
	{
		// The quit flag makes repeated calls harmless. StopAllCoroutines cancels delayed moves,
		// pending speech and dialog waits, and camera tracking that has not yet started.
		if (quit) return;
		StopAllCoroutines();

		_Clear();
		_QuitTutorialInternal();

		quit = true;
	}

	// チュートリアルの本当の終了処理
	void _QuitTutorialInternal()
	{
		// Order: log, shop button, subclass hook, save, notify the line, then destroy the
		// GameObject this tutorial sits on.
		TutorialLog.EndTutorial(Name);

		if (AkindoShopOpen >= 0)
		{
			line.Controller.ActiveShopButton();
		}
		// This class's own override stops camera tracking, so a subclass override needs to call
		// base to keep that.
		OnTutorialQuit();

		SaveProgress();
		line.CompleteTutorial(this);

		Destroy(gameObject);
	}

	// フィールド矢印を置いた代理
	public void ActiveArrowOnField(Transform trans)
	{
		// Besides placing the field arrow, it makes the target the advertise scaling target.
		ActiveArrowOnField(trans, Vector3.zero);
	}

	// フィールド矢印を置いた代理
	public void ActiveArrowOnField(Transform trans, Vector3 offset)
	{
		line.ActiveArrowOnField(trans, offset);
		SetAdvertiseTarget(trans);
	}

	// ゲーム中矢印を配置する
	public void ActiveGameArrow(Vector3 position)
	{
		// The position-only overload sets no scaling target, because there is no Transform to
		// scale.
		line.ActiveGameArrow(position, Quaternion.identity, null);
	}

	// ゲーム中矢印を配置する
	public void ActiveGameArrow(Transform trans, Vector3 offset)
	{
		// The arrow is placed at a fixed world position with no parent, so it does not follow
		// trans if trans moves later, although trans is still scaled.
		line.ActiveGameArrow(trans.position + offset, Quaternion.identity, null);
		SetAdvertiseTarget(trans);
	}

	// UI矢印を配置する
	public void ActiveUIArrow(Vector3 position, Transform parent = null)
	{
		// With a null parent, SetAdvertiseTarget only stops any current scaling and sets no new
		// target.
		line.ActiveUIArrow(position, Quaternion.identity, parent);
		SetAdvertiseTarget(parent);
	}

	// UI矢印を配置する
	public void ActiveUIArrow(Vector3 position, Quaternion rotate, Transform parent = null)
	{
		line.ActiveUIArrow(position, rotate, parent);
		SetAdvertiseTarget(parent);
	}

	// UI矢印を削除する
	public void DeactiveUIArrow()
	{
		line.DeactiveUIArrow();
	}

	// ゲーム中矢印を削除する
	public void DeactiveGameArrow()
	{
		line.DeactiveGameArrow();
	}

	// 手の画像を配置する
	public void ActiveGhostHand(Vector3 pos, string animation_name)
	{
		line.Controller.ActiveGhostHand(pos, animation_name);
	}

	// 手の画像を削除する
	public void DeactiveGhostHand()
	{
		line.Controller.DeactiveGhostHand();
	}

	// ポップアップオープンを待つ
	public void ActiveArrowAndWaitPopupOpen(Tutorial.PopupType type, Transform target)
	{
		ActiveArrowAndWaitPopupOpen(type, target, Vector3.zero, null);
	}

	// ポップアップオープンを待つ
	public void ActiveArrowAndWaitPopupOpen(
		Tutorial.PopupType type, Transform target, Vector3 offset, string targetName = null)
	{
		// Subtracting (0,0,-0.5) adds 0.5 to z; with a zero offset the arrow sits at (0,0,0.5)
		// relative to the target. ANIMAL popups get the arrow but no scaling.
		line.ActiveArrowOnField(target, offset - new Vector3(0f, 0f, -0.5f));
		if (type != Tutorial.PopupType.ANIMAL)
		{
			SetAdvertiseTarget(target);
		}
		waitPopupType = type;
		// A null targetName makes any popup of this type count; otherwise the popup name must
		// match too.
		waitPopupTypeTarget = targetName;
	}

	// ショップアイテム矢印を置く
	public override void OnOpenShopDialog()
	{
		// Advances only when SetArrowOnShopButtonAndWait armed the wait; the flag is cleared after
		// NextTutorial returns.
		if (nextByOpenShopDialog)
		{
			NextTutorial();
			nextByOpenShopDialog = false;
		}
	}

	// ショップが開くのを待って矢印を置く
	protected void SetArrowOnShopButtonAndWait(ShopType openTab)
	{
		// 既に開いている場合
		if (ShopDialog.sInstance != null && ShopDialog.sInstance.IsShowing())
		{
			// If the shop is already open, no arrow or counter is touched and the step advances
			// immediately.
			nextByOpenShopDialog = false;
			NextTutorial();
		}
		else
		{
			// ショップダイアログを開く
			ShopDialog.SetNextOpenTab(openTab);
			nextByOpenShopDialog = true;

			// 既に矢印がみじくものー位置にあったら無視
			if (arrowCountOnShopButton <= 0)
			{
				// Only the first outstanding request places the arrow, so several requests share
				// one arrow and one scaling target.
				Transform trans = line.ActiveArrowOnShopButton();
				SetAdvertiseTarget(trans);
			}

			// 矢印が置かれる回数を一回増やす
			arrowCountOnShopButton += 1;
			// Tells _Clear that this step holds one count to give back.
			activeShopButton = true;
		}
	}

	// ショップが開くのを待って品目に矢印を置く
	protected void SetArrowOnShopItemAndWait(string itemName, bool purchase = true)
	{
		// GetItemOnShop may find nothing. SetAdvertiseTarget(null) then just stops scaling and no
		// scrolling happens, but the wait on itemName is still armed.
		shopItem = TutorialUtility.GetItemOnShop(itemName);
		SetAdvertiseTarget(shopItem);
		if (shopItem != null)
		{
			_SetShopScroolPositionOnItem(shopItem);
		}
		nextByShopItem = itemName;
		// When purchase is false, OnShopButtonReleased also advances on a PurchaseButton release
		// for this item.
		shopItemPurchase = purchase;
	}

	// ショップアイテムの場所までスクロールする
	void _SetShopScroolPositionOnItem(Transform itemTransform)
	{
		// Auto-scroll only applies while the player's dummy level is at or below
		// m_ShopScrollLvMax.
		if (TutorialController.sInstance.m_ShopScrollLvMax < PlayerController.GetDummyLevel())
		{
			return;
		}
		ShopDialog.sInstance.SetScrollPosition(itemTransform.parent.localPosition.y);
	}

	// ショップアイテムの場所に矢印を置く
	void _UpdateShopItemArrow()
	{
		// Re-placed every frame so the arrow follows scrolling; it stops once the buy arrow is
		// shown.
		if (shopItem == null || opendShopAkindo)
		{
			return;
		}

		Transform itemTrans = shopItem;
		Transform scroll = ShopDialog.sInstance.m_ScrollObj.transform;
		Vector3 initScrollPos = scroll.transform.localPosition;
		Vector3 advScrollPos = itemTrans.position - scroll.position;

		Vector3 newpos = advScrollPos + initScrollPos;
		Camera camera = UICamera.Get();
		// The visible band depends on camera size: with orthographicSize 320, items whose y lies
		// between -420 and 100 count as on screen.
		float scrollMax = camera.orthographicSize - 220f;
		float scrollMin = -100f - camera.orthographicSize;
		float itemY = newpos.y;
		if (scrollMin <= itemY && itemY <= scrollMax)
		{
			float itemOffset = 0f;
			ShopItemManager item = itemTrans.GetComponent<ShopItemManager>();
			if (item)
			{
				Bounds bounds = item.m_BoxCollider.bounds;
				Vector3 feed = bounds.max - itemTrans.transform.position;
				itemOffset = feed.y;
			}
			// The arrow is a child of the item, so the collider-height part is divided by the
			// current scale to keep the arrow at the same apparent gap while the item grows; the
			// arrow sits 40 units above that.
			Vector3 arrowPos = new Vector3(0, itemOffset / adverticeScale + 40f, -5);
			GameObject obj = line.ActiveUIArrow(arrowPos, shopItem);
			// Registering the arrow lets _UpdateAdvertise counter-scale it together with the item.
			if (adverticeScaleTarget == shopItem)
			{
				adverticeTutorialArrow = obj.transform;
				advertiseTutorialArrowOffset = arrowPos;
			}
		}
		else
		{
			Quaternion rotate;
			// Off screen, the arrow is parented to the scroll and pinned near the top or bottom
			// edge, rotated 180 degrees when the item lies above. Subtracting the scroll's own
			// local position cancels its offset. Example: scroll y 50 with size 320 and an item
			// above gives local y -50 + 100 + 160 = 210.
			if (itemY > 0f)
			{
				rotate = Quaternion.Euler(0f, 0f, 180f);
				initScrollPos -= new Vector3(0f, scrollMax + 160f, -7);
			}
			else
			{
				rotate = Quaternion.identity;
				initScrollPos -= new Vector3(0f, scrollMin + 150f, -7);
			}
			// After the negation below, the arrow's x equals the item's horizontal offset from the
			// scroll.
			initScrollPos.x = -advScrollPos.x;
			line.ActiveUIArrow(-initScrollPos, rotate, scroll);

			// The edge arrow is not a child of the scaling target, so it must not be
			// counter-scaled.
			adverticeTutorialArrow = null;
		}
	}

	// あけぼのの購入矢印を置く
	void SetArrowShopAkindBuyButton()
	{
		// The arrow is placed 100 units below the buy button, rotated 180 degrees and parented to
		// it, and the buy button becomes the scaling target.
		ShopAkindo controller = ShopDialog.sInstance.m_AkindoSpeech;
		line.ActiveUIArrow(
			new Vector3(0f, -100f, 0f),
			Quaternion.Euler(0f, 0f, 180f),
			controller.m_BuyButton.transform);
		SetAdvertiseTarget(controller.m_BuyButton.transform);
	}

	// 購入を検知して、なんちゃらを手に入れるとステート遷移
	public override void OnShopButtonReleased(string buttonName, string name, bool purchase)
	{
		// Ignored unless a shop item wait is armed. Tapping the awaited item's icon moves to the
		// buy arrow; NonPurchaseButton in that state re-enters the current step; a purchase, or a
		// PurchaseButton release when shopItemPurchase is false, advances.
		if (string.IsNullOrEmpty(nextByShopItem))
		{
			return;
		}
		if (opendShopAkindo && buttonName == "NonPurchaseButton")
		{
			_SetTutorial(Progress);
		}
		else if (name == nextByShopItem)
		{
			if (buttonName == "ShopItemIcon" || buttonName == "ExtendShopIcon")
			{
				opendShopAkindo = true;
				SetArrowShopAkindBuyButton();
			}
			else if (purchase || (!shopItemPurchase && buttonName == "PurchaseButton"))
			{
				nextByShopItem = string.Empty;
				NextTutorial();
			}
		}
	}

	// ショップが閉じたら次のステート
	public override void OnCloseShopDialog()
	{
		// The value is captured before clearing, so that closing the shop with an item wait still
		// armed steps back once.
		string was = nextByShopItem;
		nextByShopItem = string.Empty;
		nextByOpenShopDialog = false;
		if (was != string.Empty)
		{
			PrevTutorial();
		}
	}

	// 押下待ちDecideButtonに矢印を配置する
	public void ActiveArrowOnAssistButtonDecide()
	{
		line.ActiveArrowOnAssistButtonDecide();
	}

	// Decideボタンのタップを待つ場合のデリゲート
	public void WaitDecideButton(string name)
	{
		// The tap counts only when the ObjectManager's GameObject name equals this string; empty
		// means no wait.
		waitDecideButton = name;
	}

	// Decideを命令どおりタップでステートチェンジ
	public override void OnAssistButtonDecide(ObjectManager target)
	{
		if (waitDecideButton == target.name)
		{
			waitDecideButton = string.Empty;
			NextTutorial();
		}
	}

	// Decide待ちの間にキャンセルされたら戻す
	public override void OnAssistButtonCancel(ObjectManager target)
	{
		// Any cancel while a decide wait is armed steps back, whatever the target.
		if (waitDecideButton != string.Empty)
		{
			waitDecideButton = string.Empty;
			PrevTutorial();
		}
	}

	/// <summary>
	/// Armed by SetArrowOnShop and consumed by OnTapOrderChara.
	/// </summary>
	bool waitTapToShop;
	/// <summary>
	/// Marks that this instance raised activeArrowOnCatShop, so that only this instance resets it
	/// in _Clear.
	/// </summary>
	bool arrowOnCatShop;

	protected void SetArrowOnShop()
	{
		// The arrow is only placed if none is active yet, but the tap wait is armed either way.
		if (!activeArrowOnCatShop)
		{
			ActiveGameArrow(TutorialUtility.GetPositionByMapID(162) + new Vector3(-1.5f, 5f, -10f));
			arrowOnCatShop = true;
			activeArrowOnCatShop = true;
		}
		waitTapToShop = true;
	}

	// 配置物タップの待ち
	void _Speech(GameObject catPprefab, string key, float delay, bool waitAnotherDialogClose)
	{
		// Each key runs at most once per instance; a repeated key skips straight to the next step.
		// The empty key from an unknown type is also recorded, and a null prefab advances without
		// showing anything.
		if (alreadySpeech.Contains(key))
		{
			NextTutorial();
			return;
		}

		// 登録
		alreadySpeech.Add(key);

		// No speech prefab
		if (catPprefab == null)
		{
			NextTutorial();
		}
		else
		{
			// These three prefabs show no black background, so it is neither opened nor closed for
			// them.
			bool enableBg = (catPprefab != line.Controller.m_SpeechNoBgCat) &&
				(catPprefab != line.Controller.m_SpeechVisitorCat) &&
				(catPprefab != line.Controller.m_SpeechSailorCatNoImg);
			// When the speech completes, the background is closed, the speech object is destroyed
			// and the step advances; the step itself does not move until then.
			TutorialController.SpeechCallBack callback = (GameObject obj) =>
			{
				if (enableBg)
				{
					line.Controller.m_BgBlack.SetCloseAnima();
				}
				Destroy(obj);
				NextTutorial();
			};
			StartCoroutine(_SpeechInternal(catPprefab, callback, key, delay, enableBg, waitAnotherDialogClose));
		}
	}

	// 配置物タップの待ち
	protected void Speech(Tutorial.SpeechCatType type, string id, float delay = 0f, bool waitAnotherDialogClose = true)
	{
		// CAT, NOBG_CAT and VISITOR_CAT share the "SPEECH" prefix. For example, Speech(CAT, "3")
		// followed by Speech(NOBG_CAT, "3") skips the second call.
		string key;
		GameObject prefab = null;
		switch (type)
		{
			case Tutorial.SpeechCatType.CAT:
				key = "SPEECH" + id;
				prefab = line.Controller.m_SpeechCat;
				break;

			case Tutorial.SpeechCatType.NOBG_CAT:
				key = "SPEECH" + id;
				prefab = line.Controller.m_SpeechNoBgCat;
				break;

			case Tutorial.SpeechCatType.AKINDO:
				key = "AKINDOSPEECH" + id;
				prefab = line.Controller.m_SpeechAkindoCat;
				break;

			case Tutorial.SpeechCatType.VISITOR_CAT:
				key = "SPEECH" + id;
				prefab = line.Controller.m_SpeechVisitorCat;
				break;

			case Tutorial.SpeechCatType.SAILOR_CAT:
				key = "CAPTAINSPEECH" + id;
				prefab = line.Controller.m_SpeechSailorCat;
				break;

			case Tutorial.SpeechCatType.SAILOR_CAT_NO_IMG:
				key = "CAPTAINSPEECH" + id;
				prefab = line.Controller.m_SpeechSailorCatNoImg;
				break;

			case Tutorial.SpeechCatType.FUNASSYI:
				key = "FUNASSYISPEECH" + id;
				prefab = line.Controller.m_SpeechFunassyi;
				break;

			default:
				key = string.Empty;
				Debug.Log("unknown cat type.");
				break;
		}
		_Speech(prefab, key, delay, waitAnotherDialogClose);
	}

	// 配置物タップの待ち
	protected void Speech(Tutorial.SpeechCatType type, int id, float delay = 0f, bool waitAnotherDialogClose = true)
	{
		// Builds the same keys as the string overload, so id 3 here and "3" there both give
		// "SPEECH3" and count as one speech.
		GameObject prefab = null;
		string key;
		switch (type)
		{
			case Tutorial.SpeechCatType.CAT:
				key = "SPEECH" + id;
				prefab = line.Controller.m_SpeechCat;
				break;

			case Tutorial.SpeechCatType.NOBG_CAT:
				key = "SPEECH" + id;
				prefab = line.Controller.m_SpeechNoBgCat;
				break;

			case Tutorial.SpeechCatType.AKINDO:
				key = "AKINDOSPEECH" + id;
				prefab = line.Controller.m_SpeechAkindoCat;
				break;

			case Tutorial.SpeechCatType.VISITOR_CAT:
				key = "SPEECH" + id;
				prefab = line.Controller.m_SpeechVisitorCat;
				break;

			case Tutorial.SpeechCatType.SAILOR_CAT:
				key = "CAPTAINSPEECH" + id;
				prefab = line.Controller.m_SpeechSailorCat;
				break;

			case Tutorial.SpeechCatType.SAILOR_CAT_NO_IMG:
				key = "CAPTAINSPEECH" + id;
				prefab = line.Controller.m_SpeechSailorCatNoImg;
				break;

			case Tutorial.SpeechCatType.FUNASSYI:
				key = "FUNASSYISPEECH" + id;
				prefab = line.Controller.m_SpeechFunassyi;
				break;

			default:
				key = string.Empty;
				Debug.Log("unknown cat type.");
				break;
		}
		_Speech(prefab, key, delay, waitAnotherDialogClose);
	}

	// 猫の吹き出し
	protected IEnumerator _SpeechInternal(
		GameObject prefab,
		TutorialController.SpeechCallBack onCompleted,
		string key,
		float delay,
		bool enableBg,
		bool waitAnotherDialogClose)
	{
		// Optionally waits until other dialogs and busy states settle, then opens the background
		// before handing the prefab and key to SetSpeech.
		if (waitAnotherDialogClose)
		{
			yield return StartCoroutine(_WaitCloseDialog());
		}
		if (enableBg)
		{
			line.Controller.m_BgBlack.SetOpenAnima();
		}
		line.Controller.SetSpeech(prefab, onCompleted, key, delay, string.Empty, string.Empty, string.Empty);
	}

	// 矢印を置いたオブジェクトが動いていたらキャラ等の目線を再設定させる
	void _UpdateMoveObject()
	{
		// Calls OnMoveTargetObject whenever the assist-button target's position changes between
		// frames. The stored position starts at zero, so the first frame with a target away from
		// the origin also counts as a move.
		AssistButtons ab = AssistButtons.sInstance;
		if (ab == null)
		{
			return;
		}
		ObjectManager targetObject = ab.TargetObject;
		if (targetObject == null)
		{
			return;
		}
		Vector3 position = targetObject.transform.position;
		if (position != beforeObjectPosition)
		{
			OnMoveTargetObject(targetObject);
		}
		beforeObjectPosition = position;
	}

	// チュートリアル用Updateは終了して、キャラクター移動だけできるようにUpdateを行う
	void _UpdateAbortCheck()
	{
		// When the base reports an abort, pending coroutines stop and the tutorial quits with the
		// normal save and cleanup.
		if (IsAbort())
		{
			StopAllCoroutines();
			QuitTutorial();
		}
	}

	/* チュートリアル関連それぞれのUpate */
	protected bool Running()
	{
		return CurrentState == State.RUNNING;
	}
	/// <summary>
	/// The order is move check, shop arrow, abort check, then scaling; subclasses that override
	/// Update need to call base to keep these.
	/// </summary>
	protected virtual void Update()
	{
		if (!Running())
		{
			return;
		}
		_UpdateMoveObject();
		_UpdateShopItemArrow();
		_UpdateAbortCheck();
		_UpdateAdvertise();
	}

	// ダイアログとセットで表示した物を消す
	void _DestroyDialog()
	{
		// Removes the prefab instance shown with the dialog; a null dialogObject makes this a
		// no-op.
		if (dialogObject == null)
		{
			return;
		}
		Destroy(dialogObject);
		dialogObject = null;
	}

	// 何らかのダイアログが閉じられた場合に復旧する
	public override void OnCloseButtonOnPanel()
	{
		// Any panel close removes the dialog object, but only a dialog opened by this tutorial
		// advances the step, after 0.5 s.
		_DestroyDialog();
		if (openedDialog)
		{
			openedDialog = false;
			NextTutorial(0.5f);
		}
	}

	// ダイアログを開かせる
	protected void OpenDialog(string title, string text, GameObject obj, string anime = "", bool waitAnotherDialog = true)
	{
		// The key joins title and text with no separator, so ("ab","c") and ("a","bc") count as
		// the same dialog and the second is skipped.
		string temp = title + text;
		if (alreadyDialog.Contains(temp))
		{
			NextTutorial();
			return;
		}
		alreadyDialog.Add(temp);

		StartCoroutine(_OpenDialogInternal(title, text, obj, anime, waitAnotherDialog));
	}

	// 他のダイアログが閉じたらOpenDialogの本体を開始する
	IEnumerator _WaitCloseDialog()
	{
		// First waits while _IsLocked() holds, with lockingDialog set so OnFinishBGOpen is
		// ignored, then takes the lock. It then waits until no busy condition has held for 0.1 s
		// in a row: at about 60 fps that is 6 quiet frames, and any busy frame resets the count to
		// 0.
		float unvisible = 0f;
		float limit = 0.1f;
		lockingDialog = true;
		while (_IsLocked())
		{
			yield return new WaitForSeconds(0f);
		}
		lockingDialog = false;

		_Lock();

		while (unvisible < limit)
		{
			if (Singleton<DialogManager>.I.IsShowingDialog() ||
				SpeechManager.m_SpeechingFlag ||
				UIController.IsParticleEmitting() ||
				GameCamera.IsMoved() ||
				UIController.IsPopupOpened() ||
				TouchController.sInstance.Holds ||
				TutorialLine.StopTutorialByNews)
			{
				unvisible = 0f;
			}
			else
			{
				unvisible += Time.deltaTime;
			}
			yield return new WaitForSeconds(0f);
		}
	}

	// ダイアログを開かせる(ダイアログを表示する系のメソッドから呼ばれるべき)
	IEnumerator _OpenDialogInternal(
		string title, string text, GameObject obj, string anime, bool waitAnotherDialog)
	{
		// openedDialog makes the next panel close advance the step. obj is instantiated under
		// m_BgPaper, with its prefab world position reused as the local position and its scale set
		// to one.
		if (waitAnotherDialog)
		{
			yield return StartCoroutine(_WaitCloseDialog());
		}

		// ダイアログを出す
		line.Controller.SetDialog(title, text);
		openedDialog = true;

		// 動かす
		if (obj != null)
		{
			Transform parent = line.Controller.m_BgPaper.transform;
			dialogObject = Instantiate(obj) as GameObject;
			Vector3 pos = dialogObject.transform.position;
			dialogObject.transform.parent = parent;
			dialogObject.transform.localPosition = pos;
			dialogObject.transform.localScale = Vector3.one;
		}

		// Set last, so OnFinishBGOpen only acts once the dialog is set up; null means no dialog
		// pending, and empty means no animation.
		playAnimeOnFinishBGOpen = anime;
	}

	// ダイアログが完全に開いたらアニメーション
	public override void OnFinishBGOpen()
	{
		// A non-empty anime requires that OpenDialog was given obj and that it carries a
		// TutorialAnimeBase; an empty anime shows the close button instead.
		if (lockingDialog)
		{
			return;
		}
		if (playAnimeOnFinishBGOpen == null)
		{
			return;
		}
		if (playAnimeOnFinishBGOpen != string.Empty)
		{
			dialogObject.transform.localScale = Vector3.one;
			TutorialAnimeBase anime = dialogObject.GetComponent<TutorialAnimeBase>();
			anime.Play(this, playAnimeOnFinishBGOpen);
		}
		else
		{
			// 何もアニメーションが無い場合はスルーが押せない
			TutorialController.ActiveCloseButton();
		}
	}

	// （ショップのポップアップ）ショップ製品のポップアップの指定アイテムに矢印を置く
	protected void ActiveArrowOnPopupItemAndWait(Tutorial.PopupType type, string itemName)
	{
		// The tap must report this exact itemName to advance.
		Transform trans = line.ActiveArrowOnPopupItem(type, itemName);
		waitTapPopupItem = itemName;
		SetAdvertiseTarget(trans);
	}

	// （ショップのポップアップ）ショップ注文中製品のアイテムに矢印を配置する
	protected void ActiveArrowOnPlayerShopItemAndWait(string itemName)
	{
		// The arrow sits 60 units above the parent of the current order item, and that parent is
		// what gets scaled.
		Transform trans = TutorialUtility.GetShopOrderItem().parent;
		Vector3 localPos = new Vector3(0f, 60f, -2f);
		line.ActiveUIArrow(localPos, trans);
		SetAdvertiseTarget(trans);
		waitTapPopupItem = itemName;
	}

	// ポップアップ関連
	public override void OnPopUpClose(Tutorial.PopupType type)
	{
		// Each armed wait causes its own PrevTutorial, so a popup closed before the awaited tap
		// sends the tutorial back.
		if (waitTapPopupItem != string.Empty)
		{
			waitTapPopupItem = string.Empty;
			PrevTutorial();
		}
		if (waitButtonType != Tutorial.ButtonType.NONE)
		{
			waitButtonType = Tutorial.ButtonType.NONE;
			PrevTutorial();
		}
	}
	public override void OnPopUpOpen(Tutorial.PopupType type, string name)
	{
		// Type must match; the name check is skipped when no target name was given.
		if (waitPopupType != type)
		{
			return;
		}
		if (waitPopupTypeTarget == null || waitPopupTypeTarget == name)
		{
			waitPopupType = Tutorial.PopupType.NONE;
			NextTutorial();
		}
	}
	public override void OnTapPopupItem(string itemName)
	{
		// Only the awaited item advances; other taps are ignored.
		if (waitTapPopupItem != itemName)
		{
			return;
		}
		waitTapPopupItem = string.Empty;
		NextTutorial();
	}

	// 注文を受け取った場合に先に進む
	public override void OnTapOrderChara()
	{
		// Armed by SetArrowOnShop; any order-character tap while armed advances.
		if (waitTapToShop)
		{
			waitTapToShop = false;
			NextTutorial();
		}
	}

	// 建築物のタイプを指定し、そいつが配置されたら先に進むようにセット
	protected void WaitBuildCompletion(Tutorial.BuildingType type)
	{
		waitBuildingType = type;
	}

	// 建築物配置完了のコールバック
	public override void OnBuildCompletion(Tutorial.BuildingType type)
	{
		// The wait is not cleared here; the transition's _Clear resets it.
		if (type != waitBuildingType)
		{
			return;
		}
		NextTutorial();
	}

	// 条件付きでボタンのタップを待つ
	public override void OnTapButton(Tutorial.ButtonType type)
	{
		// While a button wait is armed, tapping any other button type steps back instead.
		if (waitButtonType == type)
		{
			waitButtonType = Tutorial.ButtonType.NONE;
			NextTutorial();
		}
		else if (waitButtonType != Tutorial.ButtonType.NONE)
		{
			PrevTutorial();
		}
	}

	// 指定したボタンタイプに矢印を配置し、コールバックが来るとステートチェンジできるようにする
	protected void ActiveArrowAndWaitTapButton(Tutorial.ButtonType type)
	{
		waitButtonType = type;

		// Only FACILITY_COOK gets an arrow here; other types just arm the wait.
		if (type == Tutorial.ButtonType.FACILITY_COOK)
		{
		   line.ActiveArrowOnFacilityPopupCookButton();
		}
	}

	// 拡張をタップすると遷移
	protected void WaitTapExtend(int id)
	{
		waitExtendFieldId = id;
	}
	public override void OnTapExtendField(ExtendFieldManager extends)
	{
		// Compared with the signboard id; -1 means no wait is armed.
		if (waitExtendFieldId == extends.m_SignboardId)
		{
			NextTutorial();
		}
	}

	// アイテムを手にいれた
	protected void WaitGetItem(ItemList item)
	{
		waitGetItem = item;
	}
	public override void OnGetItem(ItemList type, int count)
	{
		// Only the item type matters; the count is ignored.
		if (type == waitGetItem)
		{
			NextTutorial();
		}
	}

	// ダイアログを完全に開いた
	public void WaitFinishOpenDialog(string name)
	{
		waitFinishOpenDialog = name;
	}
	public override void OnFinishOpenDialog(string name)
	{
		// An empty string means no wait is armed.
		if (name == waitFinishOpenDialog)
		{
			NextTutorial();
		}
	}

	// オブジェクトの購入を待つ
	protected void WaitPurchaseObject(string name)
	{
		waitPurchaseObject = name;
	}
	protected void WaitPurchaseObjectIfEndForceDisposition(string name)
	{
		// While forced placement has not ended, the purchase wait is skipped and the step advances
		// at once.
		if (ForceDispositionManager.IsEnded)
		{
			WaitPurchaseObject(name);
		}
		else
		{
			NextTutorial();
		}
	}
	public override void OnPurchaseObject(ObjectManager obj)
	{
		// Matched against the purchased object's GameObject name.
		if (obj.name != waitPurchaseObject)
		{
			return;
		}
		NextTutorial();
	}

	// あげぼの拡大する対象をセット
	protected void SetAdvertiseTarget(Transform target)
	{
		// Repeating the same target returns early, so the timer is not restarted. Scaling is
		// skipped at or above m_AdvertiseLimitLevel, for a null target and on a friend's island.
		if (adverticeScaleTarget == target)
		{
			return;
		}
		ResetAdvertise();
		if (line.Controller.m_AdvertiseLimitLevel <= PlayerController.GetDummyLevel() ||
			target == null)
		{
			return;
		}
		if (FriendIslandController.In())
		{
			return;
		}

		adverticeScaleTarget = target;
		// An arrow that is a direct child of the target is registered so that its scale can be
		// cancelled out.
		if (target == line.GetUIArrow().arrow.transform.parent)
		{
			adverticeTutorialArrow = line.GetUIArrow().arrow.transform;
		}
		else if (target == line.GetGameArrow().arrow.transform.parent)
		{
			adverticeTutorialArrow = line.GetGameArrow().arrow.transform;
		}
		if (adverticeTutorialArrow != null)
		{
			advertiseTutorialArrowOffset = adverticeTutorialArrow.localPosition;
		}

		exSprite[] spritesInTarget = target.GetComponentsInChildren<exSprite>(true);
		float border = 1f;
		foreach (exSprite sprite in spritesInTarget)
		{
			border = Mathf.Max(Mathf.Max(sprite.width, sprite.height), border);
		}
		// The largest sprite side, at least 1, sets the peak. Example: a 200-pixel sprite with 20
		// zoom pixels gives (200 + 20) / 200 = 1.1, so that sprite grows by about 20 pixels.
		maxAdvertiseScale = (border + line.Controller.m_AdvertiseZoomPixel) / border;

		// Remembered so that ResetAdvertise can restore the target's original scale.
		advertiseBeginScale = target.localScale;
		advertiseTimer = 0;
	}

	// あげぼの矢印をリセットする
	protected void ResetAdvertise()
	{
		// Restores the target's scale and the arrow's scale, then forgets both, so the next
		// SetAdvertiseTarget starts fresh.
		if (adverticeScaleTarget == null)
		{
			return;
		}
		adverticeScaleTarget.localScale = advertiseBeginScale;
		if (adverticeTutorialArrow != null)
		{
			adverticeTutorialArrow.localScale = Vector3.one;
		}

		adverticeScaleTarget = null;
		adverticeTutorialArrow = null;
		adverticeScale = 1f;
		maxAdvertiseScale = 1f;
	}

	// エフェクト開始
	public override void OnStartEffect()
	{
		base.OnStartEffect();

		// Hiding the arrows also freezes scaling at the original size; see _UpdateAdvertise.
		TutorialArrowObject.Show = false;
	}

	// エフェクト終了
	public override void OnStopEffect()
	{
		base.OnStopEffect();

		TutorialArrowObject.Show = true;
	}

	// あげぼのアニメーション
	void _UpdateAdvertise()
	{
		// Each cycle is a rest of m_AdvertiseZoomInterval at scale 1, then a zoom window of
		// m_AdvertiseZoomTime holding two pulses. The zero-length guard avoids a modulo by zero.
		if (adverticeScaleTarget == null)
		{
			return;
		}
		if (TutorialArrowObject.Show)
		{
			float interval = line.Controller.m_AdvertiseZoomInterval;
			float delta = line.Controller.m_AdvertiseZoomTime;
			float loop = interval + delta;
			if (loop == 0f)
			{
				return;
			}
			advertiseTimer = (advertiseTimer + Time.deltaTime) % loop;
			if (advertiseTimer < interval)
			{
				adverticeScale = 1f;
			}
			else
			{
				// Example with interval 1 and zoom time 0.4: at timer 1.1, f = 0.25, doubling mod
				// 1 gives 0.5, mapped to 1 (peak); at 1.2 it returns to 0; at 1.3 it peaks again.
				float f = (advertiseTimer - interval) / delta;
				f = f * 2f % 1f;
				if (f < 0.5f)
				{
					f = f + f;
				}
				else
				{
					f = 2f - f - f;
				}
				adverticeScale = Tween.easeOutCubic(1, maxAdvertiseScale, f);
			}

			// The scale always multiplies the remembered starting scale, so errors never build up
			// from frame to frame.
			adverticeScaleTarget.localScale = adverticeScale * advertiseBeginScale;
			if (adverticeTutorialArrow != null)
			{
				_SetAdvertiseInverse(adverticeTutorialArrow, advertiseTutorialArrowOffset);
			}
		}
		else
		{
			adverticeScaleTarget.localScale = advertiseBeginScale;
			if (adverticeTutorialArrow != null)
			{
				adverticeTutorialArrow.localScale = Vector3.one;
			}
		}
	}

	// あげぼの拡大率の逆を計算するのを隠蔽
	void _SetAdvertiseInverse(Transform trans, Vector3 offset)
	{
		// A child arrow inherits its parent's scale. Dividing keeps it unchanged: at scale 1.1, an
		// offset of 40 becomes 36.36 locally, which is still 40 after scaling.
		trans.localScale = Vector3.one / adverticeScale;
		trans.localPosition = offset / adverticeScale;
	}

	/* 注文受け取りのコールバック */
	public override void OnOrderShopFinishOpen(OrderShopCharaManager cat)
	{
		// Advances 0.5 s after the order shop finishes opening, only while armed.
		if (waitOrderShopOpened)
		{
			waitOrderShopOpened = false;
			NextTutorial(0.5f);
		}
	}
	protected void WaitOrderShopOpened()
	{
		waitOrderShopOpened = true;
	}
	public override void OnClearOrder(OrderShopCharaManager cat)
	{
		// A cleared order advances after 1 s if awaited; if a popup-item tap was awaited instead,
		// the step goes back.
		if (waitClearOrder)
		{
			waitClearOrder = false;
			NextTutorial(1f);
		}
		if (waitTapPopupItem != string.Empty)
		{
			waitTapPopupItem = string.Empty;
			PrevTutorial();
		}
	}
	public override void OnCancelOrder(OrderShopCharaManager cat)
	{
	}
	protected void WaitClearOrder()
	{
		waitClearOrder = true;
	}
	public override void OnCloseShopOrderDialog()
	{
		// Closing the order dialog with either wait armed steps back, once for each armed wait.
		if (waitClearOrder)
		{
			waitClearOrder = false;
			PrevTutorial();
		}
		if (waitTapPopupItem != string.Empty)
		{
			waitTapPopupItem = string.Empty;
			PrevTutorial();
		}
	}

	// 終了コールバック
	public override void OnTutorialQuit()
	{
		// Stops camera tracking only if this class started it.
		if (cameraTracking)
		{
			StopCameraTracking();
		}
	}

	// カメラトラッキングを開始する
	protected void StartCameraTracking(Transform target, Vector2 offset, bool highSpeed=false)
	{
		// The flag is set before the coroutine starts, so OnTutorialQuit and StopCameraTracking
		// know that tracking belongs to this tutorial.
		cameraTracking = true;
		StartCoroutine(_StartCameraTracking(target, offset, highSpeed));
	}

	// エフェクト終了を待ってカメラトラッキングを開始する
	IEnumerator _StartCameraTracking(Transform target, Vector2 offset, bool highSpeed=false)
	{
		if (!cameraTracking)
		{
			yield break;
		}
		// Checked once per frame; tracking starts only after particle effects stop.
		while (UIController.IsParticleEmitting())
		{
			yield return null;
		}
		if (highSpeed)
		{
			GameCamera.StartTrackingHighSpeed(target, offset);
		}
		else
		{
			GameCamera.StartTracking(target, offset);
		}
	}

	// カメラトラッキングを停止する
	protected void StopCameraTracking()
	{
		// Only stops camera tracking that this instance started.
		if (cameraTracking)
		{
			cameraTracking = false;
			GameCamera.StopTracking();
		}
	}

	// カメラを移動する
	protected void MoveCamera(Vector3 pos, float cameraSize = -1f)
	{
		StartCoroutine(_MoveCamera(pos, cameraSize));
	}

	// エフェクト終了を待ってカメラを移動する
	protected IEnumerator _MoveCamera(Vector3 pos, float cameraSize)
	{
		// Waits for particle effects to stop, closes every popup, then moves the camera.
		while (UIController.IsParticleEmitting())
		{
			yield return null;
		}
		UIController.AllPopUpClose();
		line.Controller.SetMoveCamera(pos, cameraSize);
	}

	// ネコ小屋にズームする
	public void MoveCameraOnCatHouse()
	{
		// Targets a point 3.5 units above the cat house with camera size 8.
		Vector3 pos = line.Controller.m_CatHouse.transform.position;
		MoveCamera(pos + new Vector3(0f, 3.5f, 0f), 8f);
	}

	// マップのIDを指定してフィールドの中心付近にズームする
	public void MoveCameraOnField(int mapId, float cameraSize = -1f)
	{
		// Targets one unit above the map point of the grid cell; cameraSize is passed on
		// unchanged.
		Vector3 pos = MapController.m_MapGrid[mapId].m_MapPoint + Vector3.up;
		MoveCamera(pos, cameraSize);
	}

	// ショップが開いていたらtrue
	protected bool IsShopOpend()
	{
		// A shop level of 0 or more counts as open.
		return ShopLevelController.GetShopLevel() >= 0;
	}
}
