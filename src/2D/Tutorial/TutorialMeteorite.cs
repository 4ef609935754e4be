/*
 * Plays a scripted meteorite sequence for a tutorial. StartAnimation starts a coroutine that moves
 * this object toward the map position of the first rock ID while two emitters run. The coroutine
 * then stops the emitters, spawns smoke at each smoke map ID, waits, places a rock item at every
 * rock map ID and waits again. GetAnimationTime only reports the serialized m_AnimationTime and is
 * not computed from the travel and wait times.
 */
using UnityEngine;
using System.Collections;

public class TutorialMeteorite : MonoBehaviour {
	[SerializeField]
	private GameObject m_RockObject;
	[SerializeField]
	private GameObject m_SmokeParticle;
	[SerializeField]
	private ParticleEmitter m_GusParticle;
	[SerializeField]
	private ParticleEmitter m_CenterParticle;

	[SerializeField]
	private int[] m_RockMapIDs;
	[SerializeField]      
	private int[] m_SmokeMapIDs;
	
	[SerializeField] //星が着くまでの時間
	private float m_ToStarTime;
	[SerializeField]
	private float m_WaitSmokeTime;
	

	public float m_AnimationTime = 5.0f;
	//チュートリアルから呼ぶ


	public void StartAnimation()
	{
		StartCoroutine(_Animation());
	}

	public float GetAnimationTime()
	{
		return m_AnimationTime;
	}
	IEnumerator _Animation()
	{
		float deltaTime = 0;
		float limitTime  = m_ToStarTime;
		m_GusParticle.emit = true;
		m_CenterParticle.emit = true;
	
		Vector3 fromPos = transform.localPosition;
		// m_RockMapIDs needs at least one entry, and its first entry is the landing target.
		Vector3 _starPos = MapController.GetPositionByMapID(m_RockMapIDs[0]);  
		// The target z is taken from the star's y minus one. For example, a star at (4, 7, z)
		// gives a target of (4, 7, 6).
		Vector3 toPos = new Vector3(_starPos.x , _starPos.y , _starPos.y - 1);

		while(deltaTime < limitTime)
		{
			deltaTime += Time.deltaTime;

			// On the last frame the fraction can exceed 1, but Vector3.Lerp clamps it, so the
			// object stops on toPos. With m_ToStarTime at zero the loop is skipped and the object
			// does not move.
			transform.localPosition = Vector3.Lerp(fromPos,toPos,deltaTime / limitTime);
			yield return null;
		}
		
		m_GusParticle.emit = false;
		m_CenterParticle.emit = false;

		OneShotSmokeParticle();
		
		yield return new WaitForSeconds(m_WaitSmokeTime);
		GenerateRock();
		yield return new WaitForSeconds(m_WaitSmokeTime);
	}
	
	private void GenerateRock()
	{
		string itemName = ItemList.ROCK.ToString();
		GameObject prefab = GameController.sInstance.GetItemPrefab(itemName);
		
		//岩のprefabを生成して、マップに配置する
		for (int i=0; i<m_RockMapIDs.Length; i++) {
			// Stripping the clone suffix leaves each rock with the prefab's own name.
			GameObject obj =      (GameObject)Instantiate(prefab);
			obj.transform.name = obj.transform.name.Replace("(Clone)", string.Empty);
			
			int mapID = m_RockMapIDs[i];
						
			// Assumes a "Game" object with a "RockBox" child exists in the scene.
			obj.transform.parent = GameObject.Find("Game").transform.Find("RockBox");
			ObjectManager objManager = obj.GetComponent<ObjectManager>();
			if (objManager != null) {
				objManager.m_MapId = mapID;
				objManager.m_Item = ItemList.ROCK;
				objManager.m_ObjectType = (int)ItemList.ROCK;
				objManager.m_OldMapId = -1;
				objManager.SetOnMap(mapID);
				MapController.SetEmptyMapId();
			}		
			
	
			// The collider is turned off whether or not an ObjectManager was found.
			obj.GetComponent<MeshCollider>().enabled = false;
		}
	}
	
	private void OneShotSmokeParticle()
	{
		for (int i=0; i<m_SmokeMapIDs.Length; i++)
		{
			GameObject smoke = (GameObject)Instantiate(m_SmokeParticle);
			smoke.transform.position = MapController.GetPositionByMapID(m_SmokeMapIDs[i]);	
			OneShot oneShot = smoke.GetComponent<OneShot>();
			if(oneShot != null)
			{
				oneShot.SetOneShot(1.8f);
			}
		}
	}
}
