/*
 * Runs the scripted tutorial scenes: small demo scripts that plant seeds or harvest crops as an
 * animation calls into them, helpers that show the object for the current language and bind a
 * tutorial texture, and a series of step-driven tutorials built on TutorialBase2. Each step-driven
 * tutorial has one public method per step and a StateList enum whose values are the progress
 * indices passed to MoveTutorial. Steps move on through NextTutorial, MoveTutorial or
 * QuitTutorial, often after SaveProgress. Event overrides such as OnPurchaseNewCat, OnGoCat,
 * OnPopUpClose and OnGrowth jump the progress when the player acts, and IsAbort reports when the
 * game state makes a tutorial pointless.
 */
using UnityEngine;

/// <summary>
/// Plants one seed texture per Action call and spends one wheat from a displayed stock that starts
/// at 8.
/// </summary>
public class TutorialAnime_Seed : TutorialAnimeBase
{
	public GameObject[] m_Texture;
	public GameObject m_Popup;
	public GameObject m_WheatIcon;
	public GameObject m_PopupWheatIcon;
	public TextMesh m_WheatCounter1;
	public TextMesh m_WheatCounter2;

	[SerializeField]
	private GameObject useItemSpritePrefab;
	/// <summary>
	/// The stock is not clamped: after eight Action calls it shows 0, and a ninth call would show
	/// -1.
	/// </summary>
	int counter = 8;

	/// <summary>
	/// Returns the demo to its first frame: every slot texture is hidden, both counters read 8, the
	/// popup is hidden, and the popup's icon is shown in place of the field icon.
	/// </summary>
	protected override void ResetAnimation()
	{
		base.ResetAnimation();

		for (int i=0; i < m_Texture.Length; i++)
		{
			m_Texture[i].SetActive(false);
		}

		counter = 8;
		// Chained assignment gives both text meshes the same string.
		m_WheatCounter1.text = m_WheatCounter2.text = "" + counter;
		m_Popup.SetActive(false);
		m_WheatIcon.SetActive(false);
		m_PopupWheatIcon.SetActive(true);
	}

	/// <summary>
	/// Shows slot i and plays the item-use effect at that slot, parented to its transform. i must
	/// be a valid index into m_Texture.
	/// </summary>
	void Action(int i)
	{
		GameObject tObj = m_Texture[i];
		tObj.SetActive(true);

		CreateUseItemAnimation(tObj.transform.position, ItemList.WHEAT, tObj.transform);
		// Predecrement, so the shown number already counts the seed just used: from 8, the first
		// call shows 7.
		m_WheatCounter1.text = m_WheatCounter2.text = "" + --counter;
	}

	/// <summary>
	/// Swaps the popup icon for the field icon and plays the popup tap sound.
	/// </summary>
	void ActiveWheatIcon()
	{
		m_PopupWheatIcon.SetActive(false);
		m_WheatIcon.SetActive(true);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PopUpTap, -1);
	}
}
/// <summary>
/// Same flow as TutorialAnime_Seed, but with a stock of 4 and the ASTRAGALUS item. The counter and
/// method names still say wheat.
/// </summary>
public class TutorialAnime_Seed2 : TutorialAnimeBase
{
	public GameObject[] m_Texture;
	public GameObject m_Popup;
	public GameObject m_Icon;
	public GameObject m_PopupIcon;
	public TextMesh m_WheatCounter1;
	public TextMesh m_WheatCounter2;

	[SerializeField]
	private GameObject useItemSpritePrefab;
	/// <summary>
	/// Must match the value restored in ResetAnimation, so the first run and any replay both start
	/// from 4.
	/// </summary>
	int counter = 4;

	protected override void ResetAnimation()
	{
		base.ResetAnimation();

		for (int i=0; i < m_Texture.Length; i++)
		{
			m_Texture[i].SetActive(false);
		}

		counter = 4;
		m_WheatCounter1.text = m_WheatCounter2.text = "" + counter;
		m_Popup.SetActive(false);
		m_Icon.SetActive(false);
		m_PopupIcon.SetActive(true);
	}

	void Action(int i)
	{
		GameObject tObj = m_Texture[i];
		tObj.SetActive(true);

		CreateUseItemAnimation(tObj.transform.position, ItemList.ASTRAGALUS, tObj.transform);
		m_WheatCounter1.text = m_WheatCounter2.text = "" + --counter;
	}

	void ActiveWheatIcon()
	{
		m_Icon.SetActive(true);
		m_PopupIcon.SetActive(false);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PopUpTap, -1);

	}
}
/// <summary>
/// Harvest demo for four fields. Action_Start resets the scene, and Action_0 to Action_3 each
/// harvest one field.
/// </summary>
public class CutTutorial : MonoBehaviour {

	public Transform[] m_Filed;
	public GameObject[] m_Particle;

	public GameObject[] m_Crop_0;
	public GameObject[] m_Crop_1;

	public GameObject[] m_Texture;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Reset: shows every ground texture, stops and hides both crop sets, and turns the particles
	/// back on.
	/// </summary>
	public void Action_Start()
	{
		for (int i=0; i < m_Texture.Length; i++) {
			m_Texture[i].SetActive(true);
		}
		for (int i=0; i < m_Crop_0.Length; i++)
		{
			// Stops any harvest clip still playing before the crop is hidden.
			m_Crop_0[i].animation.Stop();
			m_Crop_0[i].SetActive(false);
		}
		for (int i=0; i < m_Crop_1.Length; i++)
		{
			m_Crop_1[i].animation.Stop();
			m_Crop_1[i].SetActive(false);
		}
		// The bound is m_Texture.Length but the index is into m_Particle, so m_Particle needs at
		// least as many entries as m_Texture.
		for (int i = 0; i < m_Texture.Length; i++) {
			m_Particle[i].SetActive (true);
		}
	}

	/// <summary>
	/// Hides field 0's ground texture, shows both crop pieces, plays their two clips, turns off
	/// that field's particle and plays the harvesting sound. Action_1 to Action_3 repeat this for
	/// indices 1 to 3, so every array needs at least four entries.
	/// </summary>
	public void Action_0()
	{
		m_Texture[0].SetActive(false);
		m_Crop_0[0].SetActive(true);
		m_Crop_1[0].SetActive(true);
		m_Crop_0[0].animation.Play("TutorialHarvestCrops_0");
		m_Crop_1[0].animation.Play("TutorialHarvestCrops_1");
		m_Particle[0].SetActive(false);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchHarvesting, -1);
	}
	public void Action_1()
	{
		m_Texture[1].SetActive(false);
		m_Crop_0[1].SetActive(true);
		m_Crop_1[1].SetActive(true);
		m_Crop_0[1].animation.Play("TutorialHarvestCrops_0");
		m_Crop_1[1].animation.Play("TutorialHarvestCrops_1");
		m_Particle[1].SetActive(false);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchHarvesting, -1);
	}
	public void Action_2()
	{
		m_Texture[2].SetActive(false);
		m_Crop_0[2].SetActive(true);
		m_Crop_1[2].SetActive(true);
		m_Crop_0[2].animation.Play("TutorialHarvestCrops_0");
		m_Crop_1[2].animation.Play("TutorialHarvestCrops_1");
		m_Particle[2].SetActive(false);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchHarvesting, -1);
	}	
	public void Action_3()
	{
		m_Texture[3].SetActive(false);
		m_Crop_0[3].SetActive(true);
		m_Crop_1[3].SetActive(true);
		m_Crop_0[3].animation.Play("TutorialHarvestCrops_0");
		m_Crop_1[3].animation.Play("TutorialHarvestCrops_1");
		m_Particle[3].SetActive(false);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchHarvesting, -1);
	}
}
public class LanguageSwitch : MonoBehaviour
{
	[SerializeField]
	private GameObject ObjectJP;

	[SerializeField]
	private GameObject ObjectEN;

	[SerializeField]
	private GameObject ObjectCN;

	[SerializeField]
	private GameObject ObjectKR;

	[HideInInspector]
	private GameObject CurrentLanguageObject;

	private void Awake()
	{
		// The order is JP, EN, KR, CN, which differs from the field order. Property.LanguageIndex
		// is used as an index into this array, so a value of 2 shows ObjectKR.
		GameObject[] array = new GameObject[]
		{
			this.ObjectJP,
			this.ObjectEN,
			this.ObjectKR,
			this.ObjectCN
		};
        int languageIndex = (int)Property.LanguageIndex;
		for(int i = 0; i < array.Length; i++)
        {
			// Unassigned slots are skipped. If the current language's slot is empty, no object is
			// shown and CurrentLanguageObject stays unset.
			if(array[i] == null)
            {
				continue;
            }
			// Activates the matching slot and deactivates every other assigned slot.
			array[i].SetActive(i == languageIndex);
			if(i == languageIndex)
            {
				this.CurrentLanguageObject = array[i];
            }
		}
	}
}
/// <summary>
/// Puts a tutorial texture on a shared material at start and releases it when the object is
/// destroyed.
/// </summary>
public class TutorialInit : MonoBehaviour {

	public Material CurrentMaterial;
	public Texture ResTexture;
	public string AssetName = string.Empty;

	// Use this for initialization
	void Start () {
		if (this.ResTexture == null) {
			// Loaded only when no texture was assigned. For example, AssetName "Seed" loads the
			// path "Tutorial/Seed".
			this.ResTexture = Resources.Load<Texture>(("Tutorial/" + this.AssetName));
		}
		if (this.CurrentMaterial != null) {
			this.CurrentMaterial.mainTexture = this.ResTexture;
		}
	}

	void OnDestroy()
	{
		if (this.CurrentMaterial != null) {
			// The material reference is cleared before the texture is unloaded, so the material
			// does not keep pointing at the released asset.
			this.CurrentMaterial.mainTexture = null;
		}

		if (this.ResTexture != null) {
			Resources.UnloadAsset (this.ResTexture);
			this.ResTexture = null; 
		}
	}

}
/// <summary>
/// キャットを追加
/// </summary>
public class Tutorial_AddCat : TutorialBase2<Tutorial_AddCat>
{	
	/// <summary>
	/// Latch that makes the camera-tracking exit run once, even though _TrackingCamera is called
	/// every frame.
	/// </summary>
	bool gotoMSG2 = false;
	/// <summary>
	/// The first cat bought during this tutorial. Later purchases are ignored.
	/// </summary>
	Character cat;

	/// <summary>
	/// The indices run from MSG1 = 0 to DELAY = 6. IsAbort compares Progress against the raw
	/// numbers 2 and 4.
	/// </summary>
	enum StateList
	{
		MSG1,
		SHOP0,
		SHOP1,
		WAIT,
		TRACKING,
		MSG2,
		DELAY,
	}

	public void WAIT0() { }

	public void MSG1()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 3);
	}

	public void SHOP0()
	{
		SetArrowOnShopButtonAndWait(ShopType.NYANKO);
	}

	public void SHOP1()
	{
		SetArrowOnShopItemAndWait("NYANKO");
	}

	public void WAIT() { }

	/// <summary>
	/// Only the first purchase is kept and moves the tutorial to TRACKING.
	/// </summary>
	public override void OnPurchaseNewCat(Character chara)
	{
		if (cat == null) {
			cat = chara;
			MoveTutorial((int)StateList.TRACKING, 0.1f);
		}
	}

	public void TRACKING()
	{
		if (cat == null)
			return;

		SaveProgress();
        // Follows the cat's balloon when one exists, otherwise the cat itself.
        Transform tTransform = TutorialUtility.GetCatBalloon();
        if (tTransform == null)
        {
            tTransform = cat.transform;
        }
        StartCameraTracking(tTransform, Vector2.zero);
	}

	/// <summary>
	/// Runs only during TRACKING. Touch stays disabled until the purchased cat's object becomes
	/// active. Then touch is restored, tracking stops and MSG2 is scheduled with 2.0f. Balloon taps
	/// are handled on every frame the method gets past its guards.
	/// </summary>
	void _TrackingCamera()
	{
		if (cat == null || Progress != (int)StateList.TRACKING)
			return;

		if (gotoMSG2)
			return;

		// Reset to false on each call, so touch is re-enabled only on the frame the cat becomes
		// active.
		TouchController.m_TouchableFlag = false;
		if (cat.gameObject.activeSelf) {
			TouchController.m_TouchableFlag = true;
			gotoMSG2 = true;
			StopCameraTracking();
			MoveTutorial((int)StateList.MSG2, 2.0f);
		}
		_BreakBallon ();
	}

	protected override void Update ()
	{
		base.Update ();
		_TrackingCamera ();

	}

	/// <summary>
	/// Takes the first touch, or a left-click press as a touch in its Began phase, and reacts only
	/// to Began. It raycasts from the game camera and pops the first balloon hit found in array
	/// order. Physics.RaycastAll does not sort hits by distance.
	/// </summary>
	void _BreakBallon()
	{
		Vector3 touchPosition;
		TouchPhase touchPhase;

		if (Input.touchCount > 0){
			Touch touch = Input.GetTouch(0);
			touchPhase = touch.phase;
			touchPosition = touch.position;
		}else if (Input.GetMouseButtonDown(0)){
			touchPhase = TouchPhase.Began;
			touchPosition = Input.mousePosition;
		}else{
			return;
		}
		
		if (touchPhase != TouchPhase.Began)
			return;

		foreach (RaycastHit hit in Physics.RaycastAll(GameCamera.GetRay(touchPosition))) {
			BalloonAnimationManager BAM = hit.transform.gameObject.GetComponent<BalloonAnimationManager> ();
			if (BAM == null)
				continue;

			BAM.TouchBalloon (true);
			break;
		}
	}

	public void MSG2()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.CAT, 9);
	}

	public void DELAY()
	{
		SaveProgress();
		NextTutorial(1.0f);
	}

	/// <summary>
	/// Progress 0 to 2 covers MSG1, SHOP0 and SHOP1. For example, at progress 1 with four cats
	/// already owned, the tutorial aborts. From TRACKING (4) onward, losing the reference to the
	/// bought cat aborts it.
	/// </summary>
	public override bool IsAbort()
	{
		if (Progress <= 2 && PlayerController.GetAllCatCount() >= 4) return true;

		// 追加したねこを消した場合
		if (Progress >= 4 && cat == null) return true;

		return false;
	}

	/// <summary>
	/// Adds one to the total cat count.
	/// </summary>
	public static void DebugSkip()
	{
		PlayerController.AddAllCatCount(1);
	}
}

/// <summary>
/// Puts one trampoline in the box, then points the player to it through the shop's CROP tab.
/// </summary>
public class Tutorial_AddDecoParts : TutorialBase2<Tutorial_AddDecoParts>
{
	public static readonly ItemList targetDecoparts = ItemList.TRAMPOLINE;
	enum StateList
	{
		ADD_DECOPARTS,
		MSG0,
		SHOP0,
		SHOP1,
	}

	public void ADD_DECOPARTS()
	{
		// Grants the item and bumps its count before any progress is saved.
		PlayerController.AddBoxItemList(targetDecoparts, 1);
		ShopLevelController.AddYetCountItem(targetDecoparts, 1);
		NextTutorial(0.0f);
	}
	
	public void MSG0()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 9);
	}
	
	public void SHOP0()
	{
		SetArrowOnShopButtonAndWait(ShopType.CROP);
		SaveProgress();
	}
	
	public void SHOP1()
	{
		// The shop item is looked up by the enum name, "TRAMPOLINE".
		SetArrowOnShopItemAndWait(targetDecoparts.ToString());
	}
}

public class Tutorial_SettingMoveObject : TutorialBase2<Tutorial_SettingMoveObject>
{
	enum StateList
	{
		WAIT,
		MSG1,
		DIALOG,
	}

	public void WAIT() {}

	/// <summary>
	/// Reacts only while in WAIT. Later openings of the move assist do not change progress.
	/// </summary>
	public override void OnOpenObjectMoveAssist(GameObject obj)
	{
		if (Progress == (int)StateList.WAIT) {
			MoveTutorial((int)StateList.MSG1);
		}
	}

	public void MSG1()
	{
		SaveProgress();
		Speech(Tutorial.SpeechCatType.AKINDO, 10);
	}

	public void DIALOG()
	{
		// Passes the trampoline prefab and the name "Tutorial_AddDecoParts" as strings and
		// objects, along with a true flag.
		OpenDialog(
			"MOVETUTORIALTITLE1",
			"MOVETUTORIALCOMMENT1",
			line.Controller.m_animeAddDecoPartsPrefab,
            "Tutorial_AddDecoParts",
            true
			);
	}
}

public class Tutorial_Decoparts : TutorialBase2<Tutorial_Decoparts>
{
	private DecopartsManager decoparts;
	enum StateList
	{
		WAIT,
		SHOW_ARROW,
	}
	
	/// <summary>
	/// Every purchase overwrites decoparts. Objects that are not decoparts, or cannot be used yet,
	/// are ignored, and the tutorial advances to SHOW_ARROW only from WAIT.
	/// </summary>
	public override void OnPurchaseObject(ObjectManager obj)
	{
		base.OnPurchaseObject(obj);
		this.decoparts = obj.GetComponent<DecopartsManager>();
		if (this.decoparts == null || !this.decoparts.CanUsing())
		{
			return;
		}
		if (base.Progress == 0)
		{
			base.MoveTutorial(1);
		}
	}
	public void WAIT()
	{
	}
	public void SHOW_ARROW()
	{
		// Relies on decoparts having been set by OnPurchaseObject before this step runs.
		base.ActiveGameArrow(this.decoparts.transform, Vector3.zero);
	}
	public void GO_CAT_DECOPARTS()
	{
		this._GoCatToDecoparts();
		base.NextTutorial(0f);
	}
	public void DELAY()
	{
		base.SaveProgress();
		base.NextTutorial(3f);
	}
	
	//レビュー促進のため追加
	public void DELAY2()
	{
		base.SaveProgress();
		base.NextTutorial(0f);
	}
	public void GOTO_REVIEW()
	{
		Debug.Log("!!! Review !!!");
		Native.goReview();
		base.NextTutorial(0f);
	}
	
	/// <summary>
	/// Finds the child of the game root named after Tutorial_AddDecoParts.targetDecoparts
	/// ("TRAMPOLINE") and sends a free cat to it. If that child is missing, nothing happens.
	/// </summary>
	private void _GoCatToDecoparts()
	{
		Transform transform = GameController.sInstance.m_Game.transform.Find(Tutorial_AddDecoParts.targetDecoparts.ToString());
		if (transform == null)
		{
			return;
		}
		CatController.GotoFreeCatToDecoparts(transform.GetComponent<ObjectManager>(), true, null);
	}
}
public class Tutorial_AddDecoParts2 : TutorialBase2<Tutorial_AddDecoParts2>
{
	/// <summary>
	/// Same steps as Tutorial_AddDecoParts with the STREETLIGHT item, except that MSG0 does not
	/// save progress.
	/// </summary>
	public static readonly ItemList targetDecoparts = ItemList.STREETLIGHT;
	enum StateList
	{
		ADD_DECOPARTS,
		MSG0,
		SHOP0,
		SHOP1,
	}
	
	public void ADD_DECOPARTS()
	{
		PlayerController.AddBoxItemList(targetDecoparts, 1);
		ShopLevelController.AddYetCountItem(targetDecoparts, 1);
		NextTutorial(0.0f);
	}
	
	public void MSG0()
	{
		Speech(Tutorial.SpeechCatType.AKINDO, 16);
	}
	
	public void SHOP0()
	{
		SetArrowOnShopButtonAndWait(ShopType.CROP);
		SaveProgress();
	}
	
	public void SHOP1()
	{
		SetArrowOnShopItemAndWait(targetDecoparts.ToString());
	}
}
public class Tutorial_Ax : TutorialBase2<Tutorial_Ax>
{
	public const int RockId = 229;
	public const int TreeId = 226;
	/// <summary>
	/// Indices: WAIT_GET_AX 0, MSG0 1, AX0 2, AX1 3, AX2 4, WAIT 5, PICKAXE0 6, PICKAXE1 7,
	/// PICKAXE2 8. OnGoCat and OnPopUpClose use these as raw numbers.
	/// </summary>
	enum StateList
	{
		WAIT_GET_AX,
		MSG0,
		AX0, AX1, AX2, WAIT,
		
		PICKAXE0, PICKAXE1, PICKAXE2,
	}
	Transform tree;
	Transform rock;
	public void WAIT_GET_AX()
	{
		// Makes the special item certain to drop, then waits until an AX is obtained.
		OrderShopCharaManager.SetCertainlyGetSpecialItem();
		WaitGetItem(ItemList.AX);
	}
	public void MSG0()
	{
		SaveProgress();
		// The cat speaks only while the shop dialog is opening. Otherwise this step passes
		// straight on.
		if (TutorialUtility.IsOpeningShopDialog())
		{
			Speech(Tutorial.SpeechCatType.CAT, 13);
		}
		else
		{
			NextTutorial(0.0f);
		}
	}
	public void AX0()
	{
		SaveProgress();
		
		tree = TutorialUtility.GetTree();
		if (PlayerController.GetItemCount(ItemList.AX) <= 0 || tree == null)
		{
			// 斧を所持していないか、木が存在しなければスキップ次へ
			MoveTutorial((int)StateList.PICKAXE0);
			return;
		}
		
		// Moves the camera to a point 5 units above the tree, at the near zoom.
		MoveCamera(tree.position + new Vector3(0, 5f, 0), TutorialBase.NEAR_CAMERA_SIZE);
		ActiveArrowAndWaitPopupOpen(Tutorial.PopupType.AX, tree, new Vector3(0f, 5f, -1f));
	}
	
	public void AX1()
	{
		ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.AX, "AX");
	}
	
	public void AX2()
	{
		ActiveArrowOnField(tree, new Vector3(0f, 5f, -1f));
	}
	
	public void WAIT()
	{
		SaveProgress();
		NextTutorial(1.0f);
	}
	
	public void PICKAXE0()
	{
		SaveProgress();
		
		rock = TutorialUtility.GetRock();
		if (PlayerController.GetItemCount(ItemList.PICKAX) <= 0 || rock == null)
		{
			// つるはしを所持していないか、岩が存在しなければチュートリアル中断
			QuitTutorial();
			return;
		}
		
		MoveCamera(rock.position, TutorialBase.NEAR_CAMERA_SIZE);
		ActiveArrowAndWaitPopupOpen(Tutorial.PopupType.PICKAXE, rock);
	}
	
	public void PICKAXE1()
	{
		ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.PICKAXE, "PICKAX");
	}
	
	public void PICKAXE2()
	{
		ActiveArrowOnField(rock);
	}
	
	/// <summary>
	/// Felling the tree during AX0 to AX2 jumps to WAIT, which then advances to PICKAXE0. Breaking
	/// the rock during PICKAXE0 to PICKAXE2 ends the tutorial.
	/// </summary>
	public override void OnGoCat(string type)
	{
		base.OnGoCat(type);
		if (type == "TREEDESTROY" && 2 <= Progress && Progress <= 4)
		{
			MoveTutorial((int)StateList.WAIT);
		}
		else if (type == "ROCK" && 6 <= Progress && Progress <= 8)
		{
			QuitTutorial();
		}
	}
	
	/// <summary>
	/// Closing the popup at AX1 or AX2 (3 or 4) sends the player back to AX0 to be pointed at the
	/// tree again. The lower bound is strict, so progress 2, when the popup is not yet open, is
	/// excluded. The pickaxe branch does the same for 7 and 8.
	/// </summary>
	public override void OnPopUpClose(Tutorial.PopupType type)
	{
		base.OnPopUpClose(type);
		if (type == Tutorial.PopupType.AX)
		{
			if (2 < Progress && Progress <= 4)
			{
				MoveTutorial((int)StateList.AX0);
			}
		}
		else if (type == Tutorial.PopupType.PICKAXE)
		{
			if (6 < Progress && Progress <= 8)
			{
				MoveTutorial((int)StateList.PICKAXE0);
			}
		}
	}
	
	/// <summary>
	/// From MSG0 onward, owning neither an ax nor a pickaxe ends the tutorial.
	/// </summary>
	public override bool IsAbort()
	{
		if (1 <= Progress && PlayerController.GetItemCount(ItemList.AX) == 0 && PlayerController.GetItemCount(ItemList.PICKAX) == 0) return true;
		
		return false;
	}
}

/// <summary>
/// パン屋の配置誘導
/// </summary>
public class Tutorial_Bakery : TutorialBase2<Tutorial_Bakery>
{
	public enum StateList
	{
		START0,
		MSG0,
		SHOP0,
		SHOP1,
		WAIT_PURCHASE,
	}
	
	public void START0()
	{
		// Ends at once if a bakery has already been placed.
		if (TutorialUtility.GetBakery() != null)
		{
			QuitTutorial();
		}
		else
		{
			NextTutorial(0.0f);
		}
	}
	
	public void MSG0()
	{
		Speech(Tutorial.SpeechCatType.AKINDO, 8);
	}
	
	public void SHOP0()
	{
		SetArrowOnShopButtonAndWait(ShopType.BUILDING);
	}
	
	public void SHOP1()
	{
		SetArrowOnShopItemAndWait("BAKERY");
	}

	public void WAIT_PURCHASE()
	{
		WaitPurchaseObjectIfEndForceDisposition("BAKERY");
	}
	
	public override bool IsAbort()
	{
		// A bakery appearing during any step other than WAIT_PURCHASE aborts the tutorial. The
		// bakery placed in the final step is therefore not counted.
		if (Progress != (int)StateList.WAIT_PURCHASE && TutorialUtility.GetBakery() != null) return true;
		
		return false;
	}
}

/// <summary>
/// パン屋の作成（パンかハチミツトーストを作成させる）
/// </summary>
public class Tutorial_CreateBread : TutorialBase2<Tutorial_CreateBread>
{
	public enum StateList
	{
		SKIP0,
		WAIT_BUILD,
		MSG1,
		WAIT_OPEN_POPUP,
		MSG2,
		FACILITY0, FACILITY1,
		WAIT2,
		MSG3,
	}
	
	Transform bakeryTransform;
	ProcessingFacilityManager manager;
	
	public override void OnTutorialStart()
	{
		_Initialize();
	}
	
	public override void OnTutorialResume(int progress)
	{
		_Initialize();
	}
	
	/// <summary>
	/// Called on both start and resume, because the bakery reference is not kept when progress is
	/// saved.
	/// </summary>
	void _Initialize()
	{
		bakeryTransform = TutorialUtility.GetBakery();
	}
	
	/// <summary>
	/// Decision order: with no bakery, quit. While it is being built, wait for it. If bread or
	/// honey toast already exists, or the bakery is baking or holds a finished item, quit. An idle,
	/// empty bakery goes on to MSG1.
	/// </summary>
	public void SKIP0()
	{
		if (bakeryTransform == null)
		{
			QuitTutorial();
		}
		else
		{
			manager = bakeryTransform.GetComponent<ProcessingFacilityManager>();
			if (manager.IsBuilding)
			{
				// 工房が建設中
				MoveTutorial((int)StateList.WAIT_BUILD);
			}
			else
			{
				if (manager.IsBaking || manager.HasCompletedItem || PlayerController.GetItemCount(ItemList.BREAD) > 0 || PlayerController.GetItemCount(ItemList.HONEYTOAST) > 0)
				{
					// すでにパンがあったり、工房が作成中なら終了
					QuitTutorial();
				}
				else
				{
					MoveTutorial((int)StateList.MSG1);
				}
			}
		}
	}
	
	public void WAIT_BUILD()
	{
		WaitBuildCompletion(Tutorial.BuildingType.FACILITY);
	}
	
	public void MSG1()
	{
		Speech(Tutorial.SpeechCatType.CAT, 12);
	}
	
	public void WAIT_OPEN_POPUP()
	{
		_MoveCamera();
		// Points the arrow above and in front of the bakery and waits for its FACILITY popup to
		// open.
		ActiveArrowAndWaitPopupOpen(Tutorial.PopupType.FACILITY, bakeryTransform.transform, new Vector3(0f, 3.5f, 4f), "BAKERY");
	}
	
	public void MSG2()
	{
		OpenDialog(
			"PROCESSTUTORIALTITLE1",
			"PROCESSTUTORIALCOMMENT1",
			line.Controller.m_bakeryPrefab,
			string.Empty
			);
	}
	
	public void FACILITY0()
	{
		PrevTutorialOffset = 2;	// ステップ戻った時に何回ステップを戻すか
		ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.FACILITY, "Button_0");
	}
	
	public void FACILITY1()
	{
		ActiveArrowAndWaitTapButton(Tutorial.ButtonType.FACILITY_COOK);
	}
	
	public void WAIT2()
	{
		NextTutorial(2);
	}
	
	public void MSG3()
	{
		Speech(Tutorial.SpeechCatType.CAT, 11);
	}
	
	void _MoveCamera()
	{
		MoveCamera(bakeryTransform.transform.localPosition + new Vector3(0f, 4f, 0f), TutorialBase.NEAR_CAMERA_SIZE);
	}
}

/// <summary>
/// バナナの木の配置誘導
/// </summary>
public class Tutorial_Banana : TutorialBase2<Tutorial_Banana>
{
	enum StateList
	{
		SKIP0,
		MSG0,
		SHOP0, SHOP1, SHOP2,
	}
	/// <summary>
	/// Tutorial_Banana ends through quit, which any call to OnTreeGrowStart sets.
	/// </summary>
	TreeManager bananaTree;
	bool quit;
	
	public void SKIP0()
	{
		// Any existing banana tree ends the tutorial. Only an empty field goes on to the shop
		// guidance.
		TreeManager ctrl = TutorialUtility.GetMostGrowthBananaTree();
		if (ctrl == null)
		{
			// バナナの木がなければ配置を誘導
			MoveTutorial((int)StateList.MSG0);
		}
		else
		{
			QuitTutorial();
		}
	}
	
	public void MSG0()
	{
		// Uses the speech key "TREE1" rather than a numeric index.
		Speech(Tutorial.SpeechCatType.AKINDO, "TREE1");
	}
	
	public void SHOP0()
	{
		SaveProgress();
		SetArrowOnShopButtonAndWait(ShopType.CROP);
	}
	
	public void SHOP1()
	{
		SetArrowOnShopItemAndWait("BANANATREE");
	}
	
	public void SHOP2()
	{
		WaitDecideButton("BANANATREE");
	}
	
	static bool _IsWatered(TreeManager tree)
	{
		return tree.m_State != TreeManager.TreeState.NONE && tree.m_State != TreeManager.TreeState.WAIT || tree.m_HarvestCount > 0;
	}
	
	public override bool IsAbort()
	{
		return quit;
	}
	
	bool _IfQuit()
	{
		if (quit)
			QuitTutorial();
		return quit;
	}
	
	/// <summary>
	/// Sets quit for any tree, without checking which one started growing.
	/// </summary>
	public override void OnTreeGrowStart(TreeManager tree)
	{
		// 作成したバナナの木が水をやったら終了
		quit = true;
	}
}

/// <summary>
/// バナナの木に水を撒く誘導
/// </summary>
public class Tutorial_BananaWatering : TutorialBase2<Tutorial_BananaWatering>
{
	/// <summary>
	/// Indices: SKIP0 0, ANIME0 1, WATERING0 2, WATERING1 3, WATERING2 4, WAIT 5.
	/// </summary>
	enum StateList
	{
		SKIP0,
		ANIME0,
		WATERING0, WATERING1, WATERING2,
		WAIT,
	}
	TreeManager bananaTree;
	bool quit;
	
	public override void OnTutorialStart()
	{
		_Initialize();
	}
	
	public override void OnTutorialResume(int progress)
	{
		_Initialize();
	}
	
	void _Initialize()
	{
		bananaTree = TutorialUtility.GetMostGrowthBananaTree();
	}
	
	/// <summary>
	/// &amp;&amp; binds tighter than ||, so this reads (state is neither NONE nor WAIT) or
	/// (harvested at least once). A WAIT tree with zero harvests counts as unwatered.
	/// </summary>
	static bool _IsWatered(TreeManager tree)
	{
		return tree.m_State != TreeManager.TreeState.NONE && tree.m_State != TreeManager.TreeState.WAIT || tree.m_HarvestCount > 0;
	}
	
	public void SKIP0()
	{
		if (bananaTree == null)
		{
			QuitTutorial();
		}
		else
		{
			if (_IsWatered(bananaTree))
			{
				QuitTutorial();
			}
			else
			{
				MoveTutorial((int)StateList.ANIME0);
			}
		}
	}
	
	public void ANIME0()
	{
		// Each step checks quit first, so a watering done while a step is active ends the tutorial
		// at the next step.
		if (_IfQuit()) return;
		
		MoveCamera(bananaTree.transform.position, -1);
		OpenDialog(
			"WATERINGTUTORIALTITLE1",
			"WATERINGTUTORIALCOMMENT1",
			line.Controller.m_animeBananaPrefab,
            "Tutorial_Banana",
            true
			);
	}
	
	public void WATERING0()
	{
		SaveProgress();
		
		if (_IfQuit()) return;
		
		ActiveArrowAndWaitPopupOpen(Tutorial.PopupType.TREE, bananaTree.transform, new Vector3(0f, 1.5f, 0f));
	}

	public void WATERING1()
	{
		if (_IfQuit()) return;
		
		ActiveArrowOnPopupItemAndWait(Tutorial.PopupType.TREE, "WateringCan");
	}
	
	public void WATERING2()
	{
		if (_IfQuit()) return;
		
		ActiveArrowOnField(bananaTree.transform);
	}
	
	public void WAIT()
	{
	}
	
	/// <summary>
	/// When the opened popup belongs to a TreeManager named BANANATREE, that tree becomes the
	/// target, so the arrow follows the tree the player tapped.
	/// </summary>
	public override void OnPopUpOpen(Tutorial.PopupType type, string name)
	{
		base.OnPopUpOpen (type, name);
		GameObject HitObject = TouchController.sInstance.HitObj;
		if (HitObject)
		{
			TreeManager component = HitObject.GetComponent<TreeManager>();
			if (component != null)
			{
				if (component.name == "BANANATREE")
				{
					this.bananaTree = component;
				}
			}
		}
	}
	/// <summary>
	/// Closing a popup at WATERING1 or WATERING2 returns to WATERING0 (2), which points at the tree
	/// again.
	/// </summary>
	public override void OnPopUpClose(Tutorial.PopupType type)
	{
		base.OnPopUpClose(type);
		if (this.Progress == 3
		    || this.Progress == 4)
		{
			base.MoveTutorial(2);
		}
	}
	
	public override bool IsAbort()
	{
		return quit;
	}
	
	bool _IfQuit()
	{
		if (quit)
			QuitTutorial();
		return quit;
	}
	
	public override void OnTreeGrowStart(TreeManager tree)
	{
		// 作成したバナナの木が水をやったら終了
		quit = true;
	}
}

/// <summary>
/// バナナの木に水を撒いて、実を完成させる誘導
/// </summary>
public class Tutorial_BananaComplete : TutorialBase2<Tutorial_BananaComplete>
{
	/// <summary>
	/// Indices: START 0, WAIT_GROWTH 1, MOVECAMERA_AND_WAIT 2, SHOW_ARROW 3, MSG0 4.
	/// </summary>
	enum StateList
	{
		START,
		WAIT_GROWTH,
		MOVECAMERA_AND_WAIT,
		SHOW_ARROW,
		MSG0,
	}
	TreeManager bananaTree;
	bool alreadyMoved_ShowArrow = false;
	bool alreadyMoved_MoveCamera = false;
	
	/// <summary>
	/// With no banana tree, or one that has been harvested, the tutorial quits. Ripe fruit (FINISH)
	/// goes to MOVECAMERA_AND_WAIT. NONE, Step2 and Step3 wait for growth, and any other state
	/// quits.
	/// </summary>
	public void START()
	{
		TreeManager ctrl = TutorialUtility.GetMostGrowthBananaTree();
		if (ctrl == null)
		{
			QuitTutorial();
			return;
		}
		
		if (ctrl.m_HarvestCount > 0)
		{
			// すでに実を収穫したことがあれば終了
			QuitTutorial();
			return;
		}
		
		bananaTree = ctrl;
		if (ctrl.m_State == TreeManager.TreeState.FINISH)
		{
			// すでに実がなったら次へ
			MoveTutorial((int)StateList.MOVECAMERA_AND_WAIT);
		}
		else
		{
			TreeManager.TreeState treeState = ctrl.m_State;
			if (treeState == TreeManager.TreeState.NONE
			    || treeState == TreeManager.TreeState.Step2
			    || treeState == TreeManager.TreeState.Step3
			    )
			{
				// 実ができる前であれば、成長を待つ
				MoveTutorial((int)StateList.WAIT_GROWTH);
			}
			else
			{
				QuitTutorial();
			}
		}
	}
	
	public void WAIT_GROWTH() { }
	
	/// <summary>
	/// True only for the most grown banana tree when it has been harvested at least once and is in
	/// one of the listed states. With no tree, it returns false.
	/// </summary>
	bool _IsWatered()
	{
		TreeManager ctrl = TutorialUtility.GetMostGrowthBananaTree();
		if (ctrl == null)
		{
			return false;
		}
		else
		{
			return ctrl.m_HarvestCount > 0 && (
				ctrl.m_State == TreeManager.TreeState.NONE ||
				ctrl.m_State == TreeManager.TreeState.Step2 ||
				ctrl.m_State == TreeManager.TreeState.Step3 ||
				ctrl.m_State == TreeManager.TreeState.FINISH ||
				ctrl.m_State == TreeManager.TreeState.DIE
				);
		}
	}
	
	/// <summary>
	/// Shows the arrow 2 units above the tree unless the fruit has already been taken, in which
	/// case the tutorial moves on at once.
	/// </summary>
	public void MOVECAMERA_AND_WAIT()
	{
		MoveCamera(bananaTree.transform.position + Vector3.up * 2, -1f);

			if (!this._IsWatered())
			{
				base.ActiveArrowOnField(this.bananaTree.transform, Vector3.up * 2f);
			}
			else
			{
				base.NextTutorial(0f);
			}
	}
	
	public void SHOW_ARROW()
	{
		NextTutorial(0f);
	}
	
	public void MSG0()
	{
		OpenDialog(
			"WATERINGTUTORIALTITLE2",
			"WATERINGTUTORIALCOMMENT2",
			line.Controller.m_animeBananaPrefab,
            "Tutorial_Banana",
            false
			);
	}
	
	/// <summary>
	/// During MOVECAMERA_AND_WAIT, the tree is fetched again every frame and the tutorial quits if
	/// it is gone. When the tree reaches WAIT, which is the state after a harvest, the tutorial
	/// moves to SHOW_ARROW with a 1f argument. The flag keeps this to one call.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		
		if (bananaTree == null)
			return;
		
		if (Progress == (int)StateList.MOVECAMERA_AND_WAIT)
		{
			TreeManager ctrl = TutorialUtility.GetMostGrowthBananaTree();
			if (ctrl == null)
			{
				QuitTutorial();
				return;
			}
			
			if (ctrl.m_State == TreeManager.TreeState.WAIT && !alreadyMoved_ShowArrow)
			{
				alreadyMoved_ShowArrow = true;
				MoveTutorial((int)StateList.SHOW_ARROW, 1f);
			}
		}
	}
	
	/// <summary>
	/// Reacts only in WAIT_GROWTH and only to a tree named BANANATREE. The flag keeps the jump to a
	/// single call.
	/// </summary>
	public override void OnGrowth(TreeManager tree)
	{
		if (Progress == (int)StateList.WAIT_GROWTH && tree.name == "BANANATREE")
		{
			bananaTree = tree;
			
			if (!alreadyMoved_MoveCamera)
			{
				alreadyMoved_MoveCamera = true;
				MoveTutorial((int)StateList.MOVECAMERA_AND_WAIT);
			}
		}
	}
	
	public override bool IsAbort()
	{
		// 実を採取したら終了
		TreeManager ctrl = TutorialUtility.GetMostGrowthBananaTree();
		// The threshold is more than one harvest, so a harvest count of 1 does not abort but 2
		// does.
		if (ctrl != null && ctrl.m_HarvestCount > 1)
		{
			return true;
		}
		return false;
	}
}
