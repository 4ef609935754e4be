/*
 * Runs a flower bed through empty, growing and finished states using dynamically loaded sprites.
 * PlantFlowerSeed starts a seed, and Update drives Growing through two timed steps. On blooming, a
 * seed is replaced by a reserved or randomly drawn flower before HarvestFlower pays out the
 * flower, event points and experience. Sprite loads are asynchronous, so the bloom sprite stays
 * hidden until Update sees the load complete. A static item-to-beds map tracks the beds still
 * growing each item; seeding and ReloadFieldList fill it, and each bed leaves it when it blooms.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FlowerBedManager : MonoBehaviour 
{
	public enum GrowState
	{
		NONE               = -1,
		GROWING            = 0,
		FINISH             = 1,
	}
	
	/// <summary>
	/// Values double as m_GrowCount stages, as indices into m_TextureOffsets and as the sprout
	/// sprite suffix.
	/// </summary>
	private enum GrowGrade
	{
		SPROUT = 0,
		LEAVES = 1,
		FLOWER = 2,
	}

	public int m_FieldId;
	public GrowState		m_GrowState;
	[SerializeField] private exSprite 		    m_Texture;	
	[SerializeField] private GameObject         m_Harvest;
	[SerializeField] private GameObject[]       m_ExpStarList;
	/// <summary>
	/// Holds one offset per GrowGrade: indices 0 and 1 for the sprout sprites and 2 for the bloom,
	/// so at least three entries are needed.
	/// </summary>
	[SerializeField] private Vector2[]          m_TextureOffsets;
	[SerializeField] private ParticleEmitter    m_NormalEmitter;
	[SerializeField] private ParticleEmitter    m_HiNormalEmitter;
	[SerializeField] private ParticleEmitter    m_RareEmitter;
	[SerializeField] private UIFlowerEventAnimation    m_UIFlowerEvent;
	/// <summary>
	/// When set, a blooming seed becomes this flower instead of a random draw; harvesting clears
	/// it.
	/// </summary>
	public ItemList   m_ReserveItem = ItemList.NONE;
	public ItemList   m_GrowItem;
	public float      m_GrowTime;
	public long       m_PlantTime;
	public float      m_ElapsedTime;
	/// <summary>
	/// GetNowTime value at the moment of blooming, and 0 after a new planting; GetInfluenceSeed
	/// measures from it.
	/// </summary>
	public long       m_BloomTime;
	
	private bool      m_GrowFlag;
	private float     m_DeltaTime;
	private int       m_GrowCount;

	private float         m_LuckyExpRate = 0.1f;
	private float         m_DrawLotTime;
	private float         m_ParticleEmitterTime;
	/// <summary>
	/// Sprout sprites are this prefix plus the stage as two digits, e.g. florist_FLORISTSEED00 and
	/// florist_FLORISTSEED01.
	/// </summary>
	private static readonly string SEED_SPROUT_NAME = "florist_FLORISTSEED";
	
	private const float DRAW_LOT_TIME = 1.0f;
	private const float ANIMATE_MOVE_LATE = 0.2f;
	private const float ANIMATE_PARTICLE_LATE = 0.2f;

	private static readonly int GETTABLE_FLOWER_COUT = 1;
	private static readonly int INFLUENCE_MAX_100_NANO_TIME = 600000000; //蕾になったユーザーの影響は10分間継続する。
	
	private bool      m_FirstActiveFlag;
	private bool      m_IsEmitterEnable;

	/// <summary>
	/// Maps an item to the beds still growing it; it is shared by every instance and lives until
	/// ResetStaticValues.
	/// </summary>
	private static Dictionary<ItemList, HashSet<FlowerBedManager>> m_Item2growingFieldSet = new Dictionary<ItemList, HashSet<FlowerBedManager>>();

	void Start () 
	{
		// Set only by code outside this class's shown methods; when true, the saved-state restore
		// below is skipped.
		if (m_FirstActiveFlag) 
		{
			return;
		}
		
		// A bed loaded with a plant time and an item restarts from the stage-00 sprout; Growing
		// then catches up from the real elapsed time, one step per frame.
		if(m_PlantTime != 0 && m_GrowItem != ItemList.NONE) 
		{
			ItemListParam itemParam = GameController.sInstance.m_ItemList;
			m_GrowTime = itemParam.Param[(int)m_GrowItem].WaitTime;
			m_GrowFlag = true;
			m_Texture.gameObject.SetActive(true);
			// Every sprite change here follows the same order: cancel the pending load, name the
			// new sprite, then start a high-priority load.
			m_Texture.CancelLoad();
			SpriteUtility.SetSpriteFromName(m_Texture, SEED_SPROUT_NAME + "00", ItemMaterialType.Default);
			m_Texture.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
			m_Texture.transform.localPosition = new Vector3(
				m_TextureOffsets[0].x,
				m_TextureOffsets[0].y,
				m_Texture.transform.localPosition.z);
			m_GrowState = GrowState.GROWING;
		}
	}
	
	void Update () 
	{
		if (m_GrowFlag) 
		{
			Growing();
		}
		if (m_GrowState == GrowState.FINISH)
		{
			DrawLotAnimations();
		}
		if (m_IsEmitterEnable)
		{
			UpdateParticleEmitter();
		}

		// Once the dynamic sprite reports loaded, the blit is acknowledged and the renderer
		// enabled. This reveals the bloom sprite hidden in OnFinishedGrowth, and it repeats every
		// frame while the load stays complete.
		if (m_Texture != null && m_Texture.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_Texture);
			m_Texture.renderer.enabled = true;
		}
	}

	public void HarvestFlower()
	{
		if(m_GrowState == GrowState.FINISH)
		{
			// A harvest gives one flower. If AddItemCount returns false, nothing else happens and
			// the bed stays in FINISH.
			if (PlayerController.AddItemCount(m_GrowItem, GETTABLE_FLOWER_COUT))
			{
				/* 生育情報更新 */
				if (FlowerBedController.I.IsFirstGet(m_GrowItem))
				{
					UIController.sInstance.OpenNewFlowerDialogRequest(m_GrowItem);
				}
				// The first-get check above runs before this harvest is added to the total count.
				FlowerBedController.I.AddTotalCount(m_GrowItem, 1);

				if (EventController.IsFlowerPointEventEnable())
				{
					// A new event key has its saved progress initialised before any points are
					// added.
					if (FlowerPointEventController.I.IsNewEvent(EventController.FLOWER_POINT_EVENT.key))
					{
						FlowerPointEventController.I.Initialize(EventController.FLOWER_POINT_EVENT.key);
					}

					// The floating point animation is parented under the event-currency UI and
					// placed where the bed appears. The position goes world to screen through the
					// main camera, then screen to world through the UI camera, and local z is
					// forced to 1.
					UIFlowerEventAnimation uiFlowerEvent = (UIFlowerEventAnimation)Instantiate(m_UIFlowerEvent);
					uiFlowerEvent.transform.parent = UIController.sInstance.m_EventCurrency.transform;
					Vector3 pos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(transform.position);
					uiFlowerEvent.transform.position = 
						UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0f));
					uiFlowerEvent.transform.localPosition = new Vector3(
						uiFlowerEvent.transform.localPosition.x,
						uiFlowerEvent.transform.localPosition.y,
						1f);

					// Points are added only when the animation fires this callback, not at harvest
					// time. Reaching an achievement opens the dialog and activates the event board
					// and its balloon.
					uiFlowerEvent.RegisterCallback(m_GrowItem, (item) => {
						FlowerPointEventController.I.AddFlowerPoint(EventController.FLOWER_POINT_EVENT.key, item);
						EventCurrencyCounterManager.sInstance.SetEventCurrencyText(FlowerPointEventController.I.m_SaveData.point.ToString());

						if (FlowerPointEventController.I.IsReachToAchievement(item))
						{
							UIController.sInstance.OpenFlowerPointEventDialogRequest();
							EventObjectsController.I.EnableBoardAction();
							EventObjectsController.I.ShowBalloon();
						}
					} );
				}

				ItemListParam itemParam = GameController.sInstance.m_ItemList;
				m_GrowState = GrowState.NONE;
				m_Texture.transform.gameObject.SetActive(false);
				m_ElapsedTime = 0.0f;
				m_PlantTime = 0;
				m_GrowTime = 0f;
				// The reservation applies to one bloom only and does not carry over to the next
				// planting.
				m_ReserveItem = ItemList.NONE;
				
				//花を収穫
				for (int i = 0; i < m_Harvest.transform.childCount; i++)
				{
					// Looks up children by name, Crop_0 to Crop_{childCount-1}, and skips missing
					// names.
					Transform flowerItem = m_Harvest.transform.FindChild("Crop_" + i);
					if (flowerItem != null)
					{
						flowerItem.GetComponent<FlowerAnimationManager>().SetUIFlower(m_GrowItem);
					}
				}
				// Bonus path, taken 10% of the time and only from level 10: all stars go to the
				// fountain, and the experience gained is ExperiencePoint times the star count.
				if (UnityEngine.Random.value < m_LuckyExpRate && PlayerController.GetLevel() >= 10)
				{
					GameObject fountain = m_Harvest.transform.FindChild("fountain").gameObject;
					if (fountain != null)
					{
						FlowerSeedFountainManager flowerSeedFountain = fountain.GetComponent<FlowerSeedFountainManager>();
						flowerSeedFountain.m_StarList = m_ExpStarList;
						flowerSeedFountain.m_GrowItem = m_GrowItem;	
						fountain.SetActive(true);
						PlayerController.AddExperience(itemParam.Param[(int)m_GrowItem].ExperiencePoint * m_ExpStarList.Length);
					}
				}
				else
				{
					// The index is 0 to 3 because the int Range excludes its upper bound, so
					// m_ExpStarList needs at least four entries.
					int starDrawLot = UnityEngine.Random.Range(0, 4);
					m_ExpStarList[starDrawLot].SetActive(true);
					m_ExpStarList[starDrawLot].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)m_GrowItem;
					PlayerController.AddExperience(itemParam.Param[(int)m_GrowItem].ExperiencePoint);
				}
				// Cleared only after the flowers, fountain and star have read the item.
				m_GrowItem = ItemList.NONE;
				
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchHarvesting, -1);
			}
		}
	}

	public void PlantFlowerSeed(string seedName)
	{
		// Ignored unless the bed is empty; seedName must be an ItemList member name, or Enum.Parse
		// throws.
		if (m_GrowState == GrowState.NONE)
		{
			ItemListParam itemParam = GameController.sInstance.m_ItemList;
			m_GrowState = GrowState.GROWING;
			m_GrowItem = (ItemList)Enum.Parse(typeof(ItemList), seedName);
			PlayerController.AddItemCount(m_GrowItem, -1);
			UIController.SetFlowerBedItemCount(m_GrowItem);
			m_Texture.transform.gameObject.SetActive(true);
			m_Texture.CancelLoad();
			SpriteUtility.SetSpriteFromName(m_Texture, SEED_SPROUT_NAME + "00", ItemMaterialType.Default);
			m_Texture.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
			m_Texture.transform.localPosition = new Vector3(
				m_TextureOffsets[0].x,
				m_TextureOffsets[0].y,
				m_Texture.transform.localPosition.z);
			
			m_GrowTime = itemParam.Param[(int)m_GrowItem].WaitTime;
			m_GrowFlag = true;
			m_PlantTime = GameController.GetNowTime();
			// Stays 0 until the next bloom sets it.
			m_BloomTime = 0;
			
			_OnSeed();
		}
	}
	
	private void Growing() 
	{
		m_DeltaTime = GameController.GetDiffTime(m_PlantTime);
		m_ElapsedTime = GameController.GetDiffTime(m_PlantTime);
		// A negative diff means the plant time is ahead of now. It is reset to now so that later
		// frames count from the present; this frame advances nothing.
		if(m_DeltaTime < 0) 
		{
			m_PlantTime = GameController.GetNowTime();
		}
		// Uses two steps of GrowTime/2 and advances at most one step per frame. With GrowTime 100,
		// passing 50 gives count 1 (LEAVES, sprite 01, offset 1), and passing 100 gives count 2
		// (FLOWER), which blooms instead of loading a sprout.
		if (m_DeltaTime > (m_GrowTime / 2) * (m_GrowCount + 1)) 
		{
			m_GrowCount++;
			if (IsFlowering(m_GrowCount))
			{
				OnFinishedGrowth();
			}
			else
			{
				m_Texture.CancelLoad();
				SpriteUtility.SetSpriteFromName(m_Texture, SEED_SPROUT_NAME + string.Format("{0:D2}", m_GrowCount), ItemMaterialType.Default);
				m_Texture.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
				m_Texture.transform.localPosition = new Vector3(
					m_TextureOffsets[m_GrowCount].x,
					m_TextureOffsets[m_GrowCount].y,
					m_Texture.transform.localPosition.z);
			}
		}
	}

	void OnFinishedGrowth()
	{
		m_GrowFlag = false;
		m_GrowState = GrowState.FINISH;
		m_DeltaTime = 0.0f;
		m_GrowCount = 0; 
		m_BloomTime = GameController.GetNowTime();
		// Must run while m_GrowItem still holds the planted item: the growing set is keyed by it,
		// and the lines below may swap it for a flower.
		_OnFinishedGrowth();

		// Only items in FlowerSeedList change here, taking the reserved flower first or else a
		// flower drawn by LotFlower for that seed. Any other item blooms as itself.
		if (FlowerBedSettingsUtil.I.FlowerSeedList.Contains(m_GrowItem))
		{
			if (m_ReserveItem == ItemList.NONE)
			{
				m_GrowItem = FlowerBedSettingsUtil.I.LotFlower(m_GrowItem);
			}
			else
			{
				m_GrowItem = m_ReserveItem;
			}
		}

		m_Texture.CancelLoad();
		SpriteUtility.SetItemSprite(m_Texture, m_GrowItem, ItemMaterialType.Default);
		m_Texture.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
		// Stays hidden until the new sprite finishes loading; Update then enables the renderer.
		m_Texture.renderer.enabled = false;
		m_Texture.transform.localPosition = new Vector3(
			m_TextureOffsets[2].x,
			m_TextureOffsets[2].y,
			m_Texture.transform.localPosition.z);
	}

	private void _OnFinishedGrowth() {
		var item = m_GrowItem;
		HashSet<FlowerBedManager> growingFieldSet;
		if (!m_Item2growingFieldSet.TryGetValue(item, out growingFieldSet)) {
			return;
		}
		growingFieldSet.Remove(this);
	}

	/**
	 * @brief
	 * 		returns ItemList.NONE when there is no influencing flower
	 */
	private ItemList GetInfluenceSeed(ItemList seed)
	{
		// Scans beds in child order and returns the first that is in bloom, bloomed less than
		// INFLUENCE_MAX_100_NANO_TIME ago by GetNowTime, and holds an item from FlowerList.
		foreach (Transform child in GameController.sInstance.m_FlowerBedBox.transform)
		{
			var fieldBed = child.GetComponent<FlowerBedManager>();
			
			if (null != fieldBed 
				&& fieldBed.m_GrowState == GrowState.FINISH 
				&& GameController.GetNowTime() - fieldBed.m_BloomTime < INFLUENCE_MAX_100_NANO_TIME
				&& FlowerBedSettingsUtil.I.FlowerList.Contains(fieldBed.m_GrowItem))
			{
				return fieldBed.m_GrowItem;
			}
		}
		
		return ItemList.NONE;
	}
	
	public void SkipTime()
	{
		if(!m_GrowFlag)
		{
			return;
		}
		
		ItemListParam itemParam = GameController.sInstance.m_ItemList;
		// Moves the plant time back by WaitTime scaled by 10000000, so the following Growing calls
		// see the full wait as elapsed.
		m_PlantTime =GameController.GetNowTime() - 10000000 * (long)itemParam.Param[(int)m_GrowItem].WaitTime;
	}
	
	public void SkipTimeAll()
	{
		// Includes this bed itself; a matching bed that is not growing returns early inside
		// SkipTime.
		foreach (Transform child in GameController.sInstance.m_FlowerBedBox.transform)
		{
			FlowerBedManager tmpField = child.GetComponent<FlowerBedManager>();
			if(tmpField!=null)
			{
				if(tmpField.m_GrowItem.ToString() == m_GrowItem.ToString())
				{
					tmpField.SkipTime();
				}
			}
		}
	}
	
	public void SendSkipTimeActionLog(bool isSkipAll,string useRuby)
	{
		//log送信
		int skipCount = 0;
		
		// A bulk skip counts the same-item beds that still have positive remaining time; a single
		// skip reports 1.
		if(isSkipAll == true)
		{
			foreach (Transform child in GameController.sInstance.m_FlowerBedBox.transform)
			{
				FlowerBedManager tmpField = child.GetComponent<FlowerBedManager>();
				if(tmpField!=null)
				{
					if(m_GrowItem.ToString() == tmpField.m_GrowItem.ToString())
					{
						int tmpRemainTime = tmpField.GetRemainingTime();
						if(tmpRemainTime > 0)
						{
							skipCount++;
						}
					}
				}
			}
		} 
		else 
		{
			skipCount = 1;
		}
			
		string item = m_GrowItem.ToString();
		string item_farm = ItemList.FLOWERBED.ToString();
		
		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_flowers.ToString(),
			item,
			item_farm,
			skipCount,
			useRuby);
	}
	
	public int GetRemainingTime()
	{	
		if(m_GrowState == GrowState.NONE)
		{
			return 0;
		}
		// Truncates the difference between grow time and the elapsed time last stored by Growing;
		// e.g. 100 and 49.7 give 50.
		return (int)(m_GrowTime - m_ElapsedTime);
	}
	
	private void DrawLotAnimations() 
	{
		m_DrawLotTime += Time.deltaTime;
		// Rolls once per accumulated second. The same roll below 0.2 both sways the flower and
		// starts the emitter for the flower's rank, restarting the shared emitter timer.
		if (DRAW_LOT_TIME < m_DrawLotTime) 
		{
			m_DrawLotTime = 0.0f;
			var random = UnityEngine.Random.value;
			if(random < 0.2f) 
			{
				transform.FindChild("Texture").animation.Play("MoveCrops_0");
			}
			if(random < ANIMATE_PARTICLE_LATE) 
			{
				m_IsEmitterEnable = true;
				m_ParticleEmitterTime = 0.0f;
				switch (FlowerBedSettings.FLOWER_MATERIAL[m_GrowItem].Rank)
				{
				case FlowerBedSettingsBase.RANK.NORMAL:
					m_NormalEmitter.emit = true;
					break;
					
				case FlowerBedSettingsBase.RANK.HIGH_NORMAL:
					m_HiNormalEmitter.emit = true;
					break;
					
				case FlowerBedSettingsBase.RANK.RARE:
					m_RareEmitter.emit = true;
					break;
				}
			}
		}
	}
	
	private void UpdateParticleEmitter()
	{
		// Stops each emitter after its rank's duration: normal at 3 s, high-normal at 5 s and rare
		// at 10 s, when updates also stop. Because a new roll resets the timer to 0, any emitter
		// still running keeps going longer.
		m_ParticleEmitterTime += Time.deltaTime;
		
		if (3.0f <= m_ParticleEmitterTime) 
		{
			m_NormalEmitter.emit = false;
		}
		if (5.0f <= m_ParticleEmitterTime) 
		{
			m_HiNormalEmitter.emit = false;
		}
		if (10.0f <= m_ParticleEmitterTime) 
		{
			m_RareEmitter.emit = false;
			m_IsEmitterEnable = false;
		}
	}
	
	public void NotActiveHarvest() 
	{
		transform.gameObject.SetActive(false);
	}
	
	public static void ResetStaticValues() {
		m_Item2growingFieldSet.Clear();
	}
	
	private void _OnSeed() {
		_OnSeed(this);
	}
	
	private static void _RegisterFieldManager(FlowerBedManager field) {
		var item = field.m_GrowItem;
		HashSet<FlowerBedManager> growingFieldSet;
		// Creates the item's set on first use. Being a HashSet, it ignores repeated registration,
		// which ReloadFieldList depends on since it does not clear first.
		if (!m_Item2growingFieldSet.TryGetValue(item, out growingFieldSet)) {
			growingFieldSet = new HashSet<FlowerBedManager>();
			m_Item2growingFieldSet.Add(item, growingFieldSet);
		}
		growingFieldSet.Add(field);
	}
	
	private static void _OnSeed(FlowerBedManager field) {
		_RegisterFieldManager(field);
		CatController.FlowerBedGrow(field.transform.localPosition, field.m_GrowItem);
	}

	public static void ReloadFieldList()
	{
		var itemSet = new HashSet<ItemList>();
		
		foreach (Transform child in GameController.sInstance.m_FlowerBedBox.transform) {
			var field = child.GetComponent<FlowerBedManager>();
			var itemParam = GameController.sInstance.m_ItemList;
			var index = (int)field.m_GrowItem;
			// Skips NONE (-1) and any value past the end of the parameter table.
			if(index < 0 || itemParam.Param.Length <= index){
				continue;
			}
			
			// Only beds whose elapsed time is still under the wait count as growing.
			if (GameController.GetDiffTime(field.m_PlantTime) < itemParam.Param[index].WaitTime) {
				_RegisterFieldManager(field);
				//生育中の作物のisGrowingStatus更新
				itemSet.Add(field.m_GrowItem);
			}
		}
		
		// 各アイテムの強制enumを全ての箇所のフィールドに対し更新
		if (!FriendIslandController.In()) {
			// Resumes growth care once per distinct item, and not when FriendIslandController.In()
			// is true.
			foreach(var item in itemSet)
			{
				CatController.ResumeFlowerBedGrow(item);
			}
		}
	}

	/// <summary>
	/// Returns null for an item never registered; otherwise returns the shared live set, which may
	/// be empty.
	/// </summary>
	public static HashSet<FlowerBedManager> GetGrowingField(ItemList type) {
		HashSet<FlowerBedManager> ret;
		if (!m_Item2growingFieldSet.TryGetValue(type, out ret)) {
			return null;
		}
		return ret;
	}
	
	/// <summary>
	/// True once the stage count reaches FLOWER (2); Growing then blooms instead of loading a
	/// sprout sprite.
	/// </summary>
	private bool IsFlowering(int growCount) {
		return growCount == (int)GrowGrade.FLOWER;
	}
}
