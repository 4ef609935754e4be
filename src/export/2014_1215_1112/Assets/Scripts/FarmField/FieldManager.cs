/*
 * Runs one farm plot through empty, growing and finished states. CheckType either plants a seed
 * named by a string or harvests a finished crop, and Update drives Growth from the stored plant
 * time. A harvest hands out items, crop animations and experience stars. A static map from each
 * item to the plots still growing it is filled on seeding and by ReloadFieldList, and emptied per
 * plot when growth finishes, so GetGrowingField can report the live plots for a crop. The map is
 * shared by all instances, and only ResetStaticValues clears it as a whole.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FieldManager : MonoBehaviour {
	public enum FieldState {
		NONE               = -1,
		GROWING            = 0,
		FINISH             = 1,
	}
	
	public FieldState		m_State;
	public exSprite 		m_Texture;	
	public GameObject       m_Harvest;
	public int 				m_FieldId;
	private int               m_Index;
	public float              m_GrowTime;
	public bool               m_GrowFlag;
	public float              m_DeltaTime;
	public float              m_FixedTime;
	/// <summary>
	/// Number of growth stages shown since the stage-00 sprite; Growth finishes the crop when this
	/// reaches 3 and sets it back to 0.
	/// </summary>
	private int               m_GrowCount;	
	private float         m_LuckyExpRate = 0.1f;
	private float         m_CheckAnimationTime;
	private float         m_StarAnimationTime;
	private float         m_ParticleRate = 0.2f;
	public ItemList   m_GrowItem;
	public ParticleEmitter   m_StarEmitter;
	public GameObject[] m_ExpStarList;
	private bool               m_FirstActiveFlag;
	private bool               m_EmittionFlag;	
	public long               m_PlantTime;
	
	/// <summary>
	/// Maps an item to the plots currently growing it; it is shared by every instance and lives
	/// until ResetStaticValues.
	/// </summary>
	private static Dictionary<ItemList, HashSet<FieldManager>> item2growingFieldSet = new Dictionary<ItemList, HashSet<FieldManager>>();

	// Use this for initialization
	void Start () {
		// StartSet marks a pre-grown plot with this flag so the restore below cannot overwrite its
		// finished state.
		if(m_FirstActiveFlag) {
			return;
		}
		
		// A plot loaded with a plant time and a crop restarts from the stage-00 sprite; Growth
		// then catches up from the real elapsed time, one stage per frame.
		if(m_PlantTime != 0 && m_GrowItem != ItemList.NONE) {
			ItemListParam itemParam = GameController.sInstance.m_ItemList;
			m_GrowTime = itemParam.Param[(int)m_GrowItem].WaitTime;
			m_GrowFlag = true;
			m_Index = m_Texture.atlas.GetIndexByName ("farm_"+ m_GrowItem.ToString()+"00");
			m_Texture.gameObject.SetActive(true);
			m_Texture.SetSprite(m_Texture.atlas, m_Index);
			m_State = FieldState.GROWING;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(m_GrowFlag) {
			Growth();
		}
		if(m_State == FieldState.FINISH) {
			Animate();
		}
		if(m_EmittionFlag) {
			EmitterTimer();
		}
	}

	/// <summary>
	/// name is either "HARVEST" or an ItemList member name to plant; when the plot is empty, any
	/// other string reaches Enum.Parse, which throws for unknown names.
	/// </summary>
	public void CheckType(string name) {
		switch(name) {
		case "HARVEST":
			if(m_State == FieldState.FINISH) {
				// A harvest yields two of the grown item. If AddItemCount returns false, the plot
				// stays finished, but the tutorial below is still notified.
				if (PlayerController.AddItemCount(m_GrowItem,2)){
					ItemListParam itemParam = GameController.sInstance.m_ItemList;
					m_State = FieldState.NONE;
					m_Texture.transform.gameObject.SetActive(false);
					m_FixedTime = 0.0f;
					m_PlantTime = 0;
					m_Index++;
					// Looks up children by name, Crop_0 to Crop_{childCount-1}, and skips missing
					// names.
					for(int i = 0;i<m_Harvest.transform.childCount;i++) {
						Transform cropItem = m_Harvest.transform.FindChild("Crop_"+i);
						if(cropItem != null) {
							cropItem.GetComponent<CropsAnimationManager>().SetUICrops(m_GrowItem);
						}
					}
					// Bonus path, taken 10% of the time by m_LuckyExpRate and only from level 10:
					// the fountain gets every star and the player gains ExperiencePoint times the
					// star count, e.g. 5 XP with 4 stars gives 20.
					if(UnityEngine.Random.value < m_LuckyExpRate && PlayerController.GetLevel() >= 10) {				
						GameObject fountain = m_Harvest.transform.FindChild("fountain").gameObject;					
						if(fountain != null) {
							CropFountainManager cropFountain = fountain.GetComponent<CropFountainManager>();
							cropFountain.m_StarList = m_ExpStarList;
							cropFountain.m_GrowItem = m_GrowItem;	
							fountain.SetActive(true);
							PlayerController.AddExperience(itemParam.Param[(int)m_GrowItem].ExperiencePoint * m_ExpStarList.Length);
						}
					}else {
						// Random.Range with int bounds excludes the upper bound, so the index is 0
						// to 3 and m_ExpStarList needs at least four entries; the player gains
						// ExperiencePoint once.
						int starDrawLot = UnityEngine.Random.Range(0, 4);
						m_ExpStarList[starDrawLot].SetActive(true);
						m_ExpStarList[starDrawLot].GetComponent<ExperienceStar>().m_GrowItem = (ItemListProperty)m_GrowItem;
						PlayerController.AddExperience(itemParam.Param[(int)m_GrowItem].ExperiencePoint);
					}
					// Cleared only after the crops, fountain and star have read the item.
					m_GrowItem = ItemList.NONE;
					
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchHarvesting, -1);
				}
				
				TutorialController.OnHarvest(this);
			}
			break;
		default:
			if(m_State == FieldState.NONE) {
				ItemListParam itemParam = GameController.sInstance.m_ItemList;
				m_State = FieldState.GROWING;
				m_GrowItem = (ItemList)Enum.Parse( typeof(ItemList), name );
				// Consumes one seed of the planted item and refreshes its count in the UI.
				PlayerController.AddItemCount(m_GrowItem,-1);
				UIController.SetHarvestItemCount(m_GrowItem);
				m_Texture.transform.gameObject.SetActive(true);
				m_Index = m_Texture.atlas.GetIndexByName ("farm_"+name+"00");
				m_Texture.SetSprite(m_Texture.atlas, m_Index);
				m_GrowTime = itemParam.Param[(int)m_GrowItem].WaitTime;
				m_GrowFlag = true;
				// Growth measures all progress from this timestamp, and Start restores a reloaded
				// plot from it.
				m_PlantTime = GameController.GetNowTime();
				
				// Registers this plot as growing the item and notifies CatController.
				_OnSeed();
				
				TutorialController.OnSeed(this, m_GrowItem);
			}
			break;
		}
	}
	
	public void Growth() {
		m_DeltaTime = GameController.GetDiffTime(m_PlantTime);
		m_FixedTime = GameController.GetDiffTime(m_PlantTime);
		// A negative diff means the plant time lies ahead of now. It is pulled back to now so that
		// later frames count from the present; this frame advances nothing.
		if(m_DeltaTime < 0) {
			m_PlantTime = GameController.GetNowTime();
		}
		// Each call advances at most one stage, reached when elapsed time exceeds
		// GrowTime/3*(stage+1). With GrowTime 90, passing 30 shows sprite 01, passing 60 shows 02,
		// and passing 90 shows 03 and finishes.
		if(m_DeltaTime > (m_GrowTime/3)  * (m_GrowCount+1)) {
			// Steps to the next atlas index, so the stage sprites must follow farm_<item>00
			// consecutively in the atlas.
			m_Index++;
			m_Texture.SetSprite(m_Texture.atlas, m_Index);
			m_GrowCount++;
			if(m_GrowCount == 3){
				m_GrowFlag = false;
				m_State = FieldState.FINISH;
				m_DeltaTime = 0.0f;
				m_GrowCount = 0; 
				
				// Removes this plot from the growing set, which is still keyed by the unchanged
				// m_GrowItem.
				_OnFinishedGrowth();
			}
		}
	}

	/// <summary>
	/// Moves m_PlantTime back by the item's WaitTime scaled by 10000000, so the following Growth
	/// calls see the full wait as elapsed; plots that are not growing are left alone.
	/// </summary>
	public void SkipTime(){
		if(!m_GrowFlag){
			return;
		}
		
		ItemListParam itemParam = GameController.sInstance.m_ItemList;
		m_PlantTime =GameController.GetNowTime() - 10000000 * (long)itemParam.Param[(int)m_GrowItem].WaitTime;
	}
	
	public void SkipTimeAll(){
		//現在生長中の子と同じアイテムを植えたことがある土地に対し、処理を行う
		foreach (Transform child in GameController.sInstance.m_FieldBox.transform) {
			FieldManager tmpField = child.GetComponent<FieldManager>();
			if(tmpField!=null){
				if(tmpField.m_GrowItem.ToString() == m_GrowItem.ToString()){
					tmpField.SkipTime();
				}
			}
		}
	}
	
	public void SendSkipTimeActionLog(bool isSkipAll,string useRuby){
		//log送信
		int skipCount=0;
		
		// A bulk skip counts the same-item plots that still have positive remaining time; a single
		// skip reports 1.
		if(isSkipAll == true){
			foreach (Transform child in GameController.sInstance.m_FieldBox.transform) {
				FieldManager tmpField = child.GetComponent<FieldManager>();
				if(tmpField!=null){
					if(m_GrowItem.ToString() == tmpField.m_GrowItem.ToString()){
						int tmpRemainTime = tmpField.GetRemainingTime();
						if(tmpRemainTime > 0){
							skipCount++;
						}
					}
				}
			}
		} else {
			skipCount = 1;
		}
			
		string item = m_GrowItem.ToString();
		string item_farm = ItemList.FIELD.ToString();
		
		WebRequest.sInstance.sendSkiptimeActionLog(UseRubyType.skiptime_crops.ToString(),
			item,
			item_farm,
			skipCount,
			useRuby);
	}
	
	/***********************************************************
	アイテム残り時間取得
	***********************************************************/
	public int GetRemainingTime(){
		if(m_State != FieldState.NONE){//現在何か育成中なら啓示
			// m_FixedTime is refreshed only by Growth, so this reflects the last frame; e.g.
			// GrowTime 90 with 30.5 elapsed gives 59 after truncation.
			int RemainingTime = (int)( m_GrowTime - m_FixedTime);
			return RemainingTime;
		} else {
			return 0;
		}
	}
	
	/// <summary>
	/// Rolls once per accumulated second. One random value drives both effects, so with both rates
	/// at 0.2, a roll below 0.2 sways the crop and, unless easy-draw is on, also starts the star
	/// emitter.
	/// </summary>
	public void Animate() {
		m_CheckAnimationTime += Time.deltaTime;
		if(m_CheckAnimationTime > 1.0f) {
			m_CheckAnimationTime = 0;
			var random = UnityEngine.Random.value;
			if(random < 0.2f) {
				transform.FindChild("Texture").animation.Play("MoveCrops_0");
			}
			if(random < m_ParticleRate && !PrefsAccessor.GetEasyDraw()) {
				m_EmittionFlag = true;
				m_StarEmitter.emit = true;
				m_StarEmitter.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// The emitter emits for 3 seconds and stays active until 5, then hides and lets Animate start
	/// it again; in easy-draw mode an active emitter is hidden at once.
	/// </summary>
	public void EmitterTimer() {
		if(!PrefsAccessor.GetEasyDraw()) {
			m_StarAnimationTime += Time.deltaTime;
			if(m_StarAnimationTime >= 3.0f && m_StarEmitter.emit) {
				m_StarEmitter.emit = false;
			}else if(m_StarAnimationTime >= 5.0f) {
				m_EmittionFlag = false;
				m_StarAnimationTime = 0;
				m_StarEmitter.gameObject.SetActive(false);
			}
		}else if(m_StarEmitter.gameObject.activeInHierarchy) {
			m_EmittionFlag = false;
			m_StarAnimationTime = 0;
			m_StarEmitter.gameObject.SetActive(false);			
		}
	}
	
	public void NotActiveHarvest() {
		transform.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Puts the plot straight into FINISH with wheat at sprite 03 and a backdated plant time.
	/// m_GrowFlag is not set, so Growth never runs for this plot, and m_FirstActiveFlag keeps Start
	/// from resetting it.
	/// </summary>
	public void StartSet() {
		m_State = FieldState.FINISH;
		m_GrowItem = ItemList.WHEAT;
		m_PlantTime = GameController.GetNowTime() - 600000000;
		m_Texture.transform.gameObject.SetActive(true);
		m_Index = m_Texture.atlas.GetIndexByName ("farm_"+ m_GrowItem.ToString()+"03");
		m_Texture.SetSprite(m_Texture.atlas, m_Index);
		m_FirstActiveFlag = true;		
	}
	
	public static void ResetStaticValues() {
		item2growingFieldSet.Clear();
	}
	
	private void _OnSeed() {
		_OnSeed(this);
	}

	private static void _RegisterFieldManager(FieldManager field) {
		var item = field.m_GrowItem;
		HashSet<FieldManager> growingFieldSet;
		// Creates the item's set on first use. Because it is a HashSet, registering the same plot
		// again adds nothing, which matters because ReloadFieldList re-registers without clearing.
		if (!item2growingFieldSet.TryGetValue(item, out growingFieldSet)) {
			growingFieldSet = new HashSet<FieldManager>();
			item2growingFieldSet.Add(item, growingFieldSet);
		}
		growingFieldSet.Add(field);
	}
	
	private static void _OnSeed(FieldManager field) {
		_RegisterFieldManager(field);
		CatController.Farm(field.transform.localPosition, field.m_GrowItem);
	}

	public static void ReloadFieldList()
	{
		var itemSet = new HashSet<ItemList>();
		
		foreach (Transform child in GameController.sInstance.m_FieldBox.transform) {
			var field = child.GetComponent<FieldManager>();
			var itemParam = GameController.sInstance.m_ItemList;
			var index = (int)field.m_GrowItem;
			// Skips NONE (-1) and any value past the end of the parameter table.
			if(index < 0 || itemParam.Param.Length <= index){
				continue;
			}

			// Only plots whose elapsed time is still under the item's wait count as growing.
			if (GameController.GetDiffTime(field.m_PlantTime) < itemParam.Param[index].WaitTime) {
				_RegisterFieldManager(field);
				//生育中の作物のisGrowingStatus更新
				itemSet.Add(field.m_GrowItem);
			}
		}
		
		// 各アイテムの強制enumを全ての箇所のフィールドに対し更新
		if (!FriendIslandController.In()) {
			// Resumes care once per distinct growing item, and not when
			// FriendIslandController.In() is true.
			foreach(var item in itemSet)
			{
				CatController.ResumeFarmCare(item);
			}
		}
	}

	private void _OnFinishedGrowth() {
		var item = m_GrowItem;
		HashSet<FieldManager> growingFieldSet;
		// A plot never registered for this item has nothing to remove.
		if (!item2growingFieldSet.TryGetValue(item, out growingFieldSet)) {
			return;
		}
		growingFieldSet.Remove(this);
	}

	/// <summary>
	/// Returns null for an item never registered; otherwise returns the shared live set, which may
	/// be empty and changes as plots seed and finish.
	/// </summary>
	public static HashSet<FieldManager> GetGrowingField(ItemList type) {
		HashSet<FieldManager> ret;
		if (!item2growingFieldSet.TryGetValue(type, out ret)) {
			return null;
		}
		return ret;
	}
}
