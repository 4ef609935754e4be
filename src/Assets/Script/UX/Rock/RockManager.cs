/*
 * Runs a map rock through its break and removal. DestroyReserve records the break: obstacles
 * update their map object, and star rocks set m_IsBroken and count an achievement. SetDestroy then
 * marks the rock as destroying and turns off its mesh collider. DestroyStart plays the star burst,
 * the sprite swap and the sound, and removes obstacles at once. Star rocks keep a present on show
 * until GetRockStarSpecialItem calls RemoveRock. RemoveRock clears the map object and, one second
 * later, sets m_DestroyFlag so Update fades the sprite out and destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RockManager : MonoBehaviour {

	public enum RockState{
		NONE,
		DESTROING
	}

	public enum RockType{
		OBSTRACLE,
		STAR
	}

	private RockState m_RockState;
	private bool m_DestroyFlag;
	private PresentItemType m_PresentType;
	private Dictionary<PresentItemType,float> m_PresentRate = new Dictionary<PresentItemType, float>(){
		{PresentItemType.SPECIALPRESENT,0.0f},
		{PresentItemType.PRODUCT,0.0f},
		{PresentItemType.DECOPART,1.0f}
	}; 
	public ObjectManager m_ObjectManager;
	public exSprite m_ThisSprite;
	public GameObject m_Particle;
	public GameObject m_NetworkPresent;
	public GameObject m_LocalPresent;
	public ItemIconSprite m_LocalItem;
	public RockType m_RockType;
	public GameObject m_RockStarGetItem;
	public ItemList m_RockStarItem = ItemList.YELLOWTILE;
	public int m_RockStarId;
	public bool m_IsBroken;
	public bool m_IsNetworkPresent;
	public int m_RockStarItemCount;
	public GameObject m_GetUIItem;
	public GameObject m_GetUICoin;
	public ItemList m_PresentItem;
	public int m_PresentItemCount;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Each frame alpha moves 10% of the way to zero, so from 1 it goes 0.9, then 0.81, and so
		// on, falling under 0.01 on about the 44th frame; the fade speed therefore depends on
		// frame rate.
		if(m_DestroyFlag){
			m_ThisSprite.color = new Color(m_ThisSprite.color.r,m_ThisSprite.color.g,m_ThisSprite.color.b,Mathf.Lerp(m_ThisSprite.color.a,0,0.1f));
			if(m_ThisSprite.color.a<0.01f){
				// Touch input is switched back on just before the object is destroyed.
				TouchController.m_TouchableFlag = true;
				Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Reapplies the broken look only when m_IsBroken is set: the broken sprite, then either the
	/// network or the local present object, and for a local present a white, disabled icon of
	/// m_RockStarItem.
	/// </summary>
	public void SettingRockStar(){
		if(m_IsBroken){
			m_ThisSprite.SetSprite(m_ThisSprite.atlas,m_ThisSprite.atlas.GetIndexByName("field_starInseki01"));
			m_NetworkPresent.SetActive(m_IsNetworkPresent);
			m_LocalPresent.SetActive(!m_IsNetworkPresent);
			if(!m_IsNetworkPresent){
				m_LocalItem.GetComponent<exSprite>().color = Color.white;
				m_LocalItem.SetSprite(m_RockStarItem);
				m_LocalItem.SetEnabled(false);
			}
		}
	}

	/// <summary>
	/// The icon is refreshed only when the weighted pick left an item other than NONE.
	/// </summary>
	public void SetItem(RockstarMasterModel result,int uniqueId){
		m_RockStarId = uniqueId;
		ChooseItem(result.itemList);
		if(m_RockStarItem != ItemList.NONE){
			m_LocalItem.GetComponent<exSprite>().color = Color.white;
			m_LocalItem.SetSprite(m_RockStarItem);
			m_LocalItem.SetEnabled(false);
		}
	}

	/// <summary>
	/// Weighted pick: weights 2, 3 and 5 give a sum of 10, and a roll of 4 passes 2 but is below 5,
	/// so the second entry wins. An empty list chooses nothing and leaves the item and count
	/// unchanged.
	/// </summary>
	private void ChooseItem(List<RockstarItemModel> itemList){
		int sum = 0;
		foreach(RockstarItemModel item in itemList){
			sum += item.weight;
		}
		int rand = Random.Range(0,sum);
		int weight = 0;
		foreach(RockstarItemModel rockstarItem in itemList){
			weight += rockstarItem.weight;
			if(rand < weight){
				ItemListParam itemParam = GameController.sInstance.m_ItemList;
				// Maps the entry's id to an ItemList through ObjectId. If several rows match, the
				// last one wins; if none match, the item stays as it was, but the count is still
				// taken from the entry.
				foreach(ItemList v in itemParam.Param.Where(c=>c.ObjectId == rockstarItem.id).Select(c=>c.ObjectName)){
					Debug.Log(v);
					m_RockStarItem = v;
				}
				m_RockStarItemCount = rockstarItem.count;
				break;
			}
		}
	}


	public void DestroyReserve(){
		if(m_RockType != RockType.STAR){
			MapController.SetObjectType(m_ObjectManager.m_MapId,1,-1004,m_ObjectManager,string.Empty);
		}else{
			m_IsBroken = true;
			AchievementController.sInstance.CountUp("TOTAL_DESTORY_STAR_METEO",1);
		}
	}

	public void DestroyStart(){
		StartCoroutine(CreateExpStar());
		ChangeSprite();
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RockRemove,-1);
		// Star rocks are not removed here, so their present stays clickable.
		if(m_RockType != RockType.STAR)RemoveRock();
	}

	public void SetDestroy(){
		SetState(RockState.DESTROING);
		var collider = transform.GetComponent<MeshCollider>();
		if(collider != null){
			collider.enabled = false;
		}
		if(m_RockType == RockType.STAR){
			GameController.SetStarRockTime(GameController.GetNowTime());
		}
	}

	/// <summary>
	/// The map object is cleared at once, and the fade starts only after DestroyFlagSet's
	/// one-second wait.
	/// </summary>
	public void RemoveRock(){
		int id = 0;
		id = m_ObjectManager.m_MapId;
		MapController.SetObjectType(id,1,-1,m_ObjectManager,string.Empty);
		StartCoroutine(DestroyFlagSet());
	}

	private void SetState(RockState state){
		m_RockState = state;
	}

	public RockState GetState(){
		return m_RockState;
	}

	public void ChangeSprite(){
		if(m_RockType == RockType.OBSTRACLE){
			m_ThisSprite.SetSprite(m_ThisSprite.atlas,m_ThisSprite.atlas.GetIndexByName("bg_rock_break02"));
		}else if(m_RockType == RockType.STAR){
			m_ThisSprite.SetSprite(m_ThisSprite.atlas,m_ThisSprite.atlas.GetIndexByName("field_starInseki01"));
			m_NetworkPresent.SetActive(m_IsNetworkPresent);
			m_LocalPresent.SetActive(!m_IsNetworkPresent);
		}
	}
	
	public void CreateParticle(){
		GameObject particle = (GameObject)Instantiate(m_Particle);
		particle.transform.parent = m_ThisSprite.transform;
		particle.transform.localPosition = new Vector3(0,1,-1);					
	}

	private IEnumerator DestroyFlagSet(){
		yield return new WaitForSeconds(1);
		m_DestroyFlag = true;
	}

	private IEnumerator CreateExpStar(){
		// Spawns five exp stars 0.1 seconds apart, using ROCK for obstacles and STARINSEKI for
		// star rocks.
		for(int i=0; i<5; i++){
			yield return new WaitForSeconds(0.1f);
			GameController.CreateExpStar(gameObject,m_RockType == RockType.OBSTRACLE ? ItemList.ROCK : ItemList.STARINSEKI);
		}
	}

	public void GetRockStarItem(){
		ItemListParam itemList = GameController.sInstance.m_ItemList;
		// Fallback roll: below 0.3 gives OTENKITL_98 (30%), 0.3 to 0.6 gives HYOKITL_98 (30%), and
		// the rest gives SERASTTILE214 (40%), always with a count of 1.
		if(m_RockStarItem == ItemList.NONE){
			float r = Random.value;
			m_RockStarItem = r < 0.3f ? ItemList.OTENKITL_98 : r < 0.6f ? ItemList.HYOKITL_98 : ItemList.SERASTTILE214;
			m_RockStarItemCount = 1;
			PlayerController.AddBoxItemList(m_RockStarItem,m_RockStarItemCount);
		}else{
			// The chosen item is kept only with a nonzero count and a DECORATION, NONSEASON or
			// SEASON shop type. Param is indexed by the ItemList value, so its row order must
			// match the enum.
			if(m_RockStarItemCount != 0 &&
				(itemList.Param[(int)m_RockStarItem].ShopType == ShopType.DECORATION || itemList.Param[(int)m_RockStarItem].ShopType == ShopType.NONSEASON ||
				itemList.Param[(int)m_RockStarItem].ShopType == ShopType.SEASON)){
				PlayerController.AddBoxItemList(m_RockStarItem,m_RockStarItemCount);
			}else{
				float r = Random.value;
				m_RockStarItem = r < 0.3f ? ItemList.OTENKITL_98 : r < 0.6f ? ItemList.HYOKITL_98 : ItemList.SERASTTILE214;
				m_RockStarItemCount = 1;
				PlayerController.AddBoxItemList(m_RockStarItem,m_RockStarItemCount);
			}
		}
		ItemListParam.InnerClass param = GameController.GetItemParam(m_RockStarItem);
		WebRequest.sInstance.sendRockStarActionLog(param.ObjectId,m_RockStarItemCount);
		GetRockStarSpecialItem(m_RockStarItem,1);
	}

	public PresentItemType GetPresentType(){
		return m_PresentType;
	}

	/// <summary>
	/// The dialog gets this manager and reads m_PresentItem and m_PresentItemCount from it, so
	/// these must be set before it opens.
	/// </summary>
	public void GetRockStarSpecialItem(ItemList getItem,int getCount){
		m_NetworkPresent.gameObject.SetActive(false);
		m_PresentItem = getItem;
		m_PresentItemCount = getCount;
		UIController.OpenRockStarItemDialog(this);
		RemoveRock();
		m_LocalPresent.gameObject.SetActive(false);
		m_NetworkPresent.gameObject.SetActive(false);
	}
}
